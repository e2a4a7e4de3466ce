/*
 * Crops the image to its first frame, offered as one toolbar button. Apply replaces the image only
 * when there is an image, the tool is unlocked, at least one frame exists and Crop returns a
 * bitmap.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Crops the image to its first frame.
    /// </summary>
    [DisplayName("Crop")]
    [DisplayIconName("FrameShapeRectangleFlip")]
    [Description("Crops the image to the first frame.")]
    [ImageToolBitmapManagedProvider]
    public class BitmapManagedTool_Crop : BitmapManagedToolBase, IBitmapManagedTool
    {
        public BitmapManagedTool_Crop() { }
        public BitmapManagedTool_Crop(BitmapManagedTool_Crop From) { }

        /// <summary>
        /// Replaces the image by its part inside the first frame.
        /// </summary>
        public void Apply()
        {
            if (BitmapManaged.IsNullOrEmpty() || Lock || BitmapManaged.Frames.LengthSafe() == 0) return;
            BitmapManaged bm = BitmapManaged.Crop(BitmapManaged.Frames[0]);
            // A null result from Crop leaves the image unchanged and reports nothing.
            if (bm == null) return;
            BitmapManaged = bm;
            ProgressStatusRequest("Image cropped to " + ToStringConverter_Size(bm.Size) + ".");
        }

        public override ToolStripItem[] ToolStripBarItems(IconSize ImageSize)
        {
            ToolStripButton tsb = new ToolStripButton(Resources.Icons.PreDef.FrameShapeRectangleFlip.ToBitmap(ImageSize)) { ToolTipText = "Crop image to first frame." };
            tsb.Click += (ss, ee) => Apply();
            // The button is re-enabled or disabled on every image, frame and lock change, and once
            // right away so that a new button starts in the correct state.
            EventHandler enable = (ss, ee) => tsb.Enabled = BitmapManaged.IsNotNullOrEmpty() && BitmapManaged.Frames.LengthSafe() > 0 && !Lock;
            BitmapManagedChanged += enable;
            FramesChanged += enable;
            LockChanged += enable;
            enable(this, EventArgs.Empty);
            return new ToolStripItem[] { tsb };
        }
    }
}
