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
    [DisplayIcon("ConvolutionFilter")]
    [Description("Filters the image with a predefined filter, e.g. Gaussian blur.")]
    [ImageToolBitmapManagedProvider]
    public class BitmapManagedTool_BitmapFilter : BitmapManagedToolBase, IBitmapManagedTool
    {
        public BitmapManagedTool_BitmapFilter() { }
        public BitmapManagedTool_BitmapFilter(BitmapManagedTool_BitmapFilter From) { }

        /// <summary>
        /// Filters offered to the user.
        /// </summary>
        public static BitmapFilter[] FiltersAvailable => new BitmapFilter[] { BitmapFilter.GaussianBlur33, BitmapFilter.GaussianBlur55, BitmapFilter.GaussianBlur77, BitmapFilter.GaussianBlur99 };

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
