using System;
using System.ComponentModel;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Filters (smoothes) the image with one of the predefined bitmap filters.
    /// </summary>
    [DisplayName("Image filter")]
    [DisplayIconName("ConvolutionFilter")]
    [Description("Filters the image with a predefined filter, e.g. Gaussian blur.")]
    [ImageToolBitmapManagedProvider]
    public class BitmapManagedTool_BitmapFilter : BitmapManagedToolBase, IBitmapManagedTool
    {
        public BitmapManagedTool_BitmapFilter() { }
        public BitmapManagedTool_BitmapFilter(BitmapManagedTool_BitmapFilter From) { }

        /// <summary>
        /// Filters offered to the user: Gaussian blurs whose width grows with the kernel,
        /// sigma = 0.3 ((n - 1) / 2 - 1) + 0.8 for a kernel of n x n.
        /// </summary>
        public static BitmapFilter[] FiltersAvailable => new BitmapFilter[] { BitmapFilter.GaussianBlur33(0.8), BitmapFilter.GaussianBlur55(1.1), BitmapFilter.GaussianBlur77(1.4), BitmapFilter.GaussianBlur99(1.7) };

        /// <summary>
        /// Replaces the image by its filtered copy.
        /// </summary>
        public void Apply(BitmapFilter Filter)
        {
            if (BitmapManaged.IsNullOrEmpty() || Lock || Filter == null || Filter.IsIdentity) return;
            try
            {
                BitmapManaged bm = BitmapManaged.CloneSmart();
                BitmapFiltering.Filter(bm.Bitmap64, Filter);
                BitmapManaged = bm;
                ProgressStatusRequest("Image filtered with '" + Filter.Name + "'.");
            }
            catch (Exception e) { ExceptionRequest(GetType().Name + ".Apply: Exception filtering image.", e); }
        }

        public override ToolStripItem[] ToolStripBarItems(IconSize ImageSize)
        {
            ToolStripMenuItem mi = new ToolStripMenuItem(Resources.Icons.PreDef.ConvolutionFilter.ToBitmap(ImageSize)) { ToolTipText = "Filter the image." };
            foreach (BitmapFilter f in FiltersAvailable)
            {
                BitmapFilter fx = f;
                mi.DropDownItems.Add(new ToolStripMenuItem(fx.Name, null, (ss, ee) => Apply(fx)));
            }
            mi.DropDownOpening += (ss, ee) => { foreach (ToolStripItem tsi in mi.DropDownItems) tsi.Enabled = BitmapManaged.IsNotNullOrEmpty() && !Lock; };
            return new ToolStripItem[] { mi };
        }
    }
}
