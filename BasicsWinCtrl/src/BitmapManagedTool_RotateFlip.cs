/*
 * Rotates and flips images in quarter turns. The static RotateFlip builds a new float ARGB bitmap
 * by mapping each source pixel to its target position. Apply replaces the tool's image with a copy
 * carrying the turned pixels, and the tool-bar menu calls Apply with one of five RotateFlipType
 * values. The class declares no fields; the image and Lock come from the base tool.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Rotates the image by multiples of 90° and flips it horizontally or vertically.
    /// </summary>
    [DisplayName("Rotate and flip")]
    [DisplayIconName("RotateFlip")]
    [Description("Rotates the image by 90° steps and flips it horizontally or vertically.")]
    [ImageToolBitmapManagedProvider]
    public class BitmapManagedTool_RotateFlip : BitmapManagedToolBase, IBitmapManagedTool
    {
        public BitmapManagedTool_RotateFlip() { }
        /// <summary>
        /// With no fields of its own, the copy constructor has nothing to take from From.
        /// </summary>
        public BitmapManagedTool_RotateFlip(BitmapManagedTool_RotateFlip From) { }

        /// <summary>
        /// The image rotated and flipped as RotateFlipType says (as <see cref="Image.RotateFlip"/>:
        /// rotation clockwise, then flip).
        /// </summary>
        public static IBitmapF RotateFlip(IBitmapF From, RotateFlipType RotateFlipType)
        {
            // Decodes the enum into quarter turns and a mirror. RotateNoneFlipY shares its value
            // with Rotate180FlipX, so a vertical flip lands in that case (half turn, then
            // horizontal mirror). Any value without its own case is taken as Rotate270FlipX.
            int rot;    // quarter turns clockwise
            bool flipX;
            switch (RotateFlipType)
            {
                case RotateFlipType.RotateNoneFlipNone: rot = 0; flipX = false; break;
                case RotateFlipType.Rotate90FlipNone: rot = 1; flipX = false; break;
                case RotateFlipType.Rotate180FlipNone: rot = 2; flipX = false; break;
                case RotateFlipType.Rotate270FlipNone: rot = 3; flipX = false; break;
                case RotateFlipType.RotateNoneFlipX: rot = 0; flipX = true; break;
                case RotateFlipType.Rotate90FlipX: rot = 1; flipX = true; break;
                case RotateFlipType.Rotate180FlipX: rot = 2; flipX = true; break;
                default: rot = 3; flipX = true; break; // Rotate270FlipX
            }
            Size s = From.Size;
            // An odd number of quarter turns swaps width and height, and with them the horizontal
            // and vertical resolution.
            bool swap = (rot & 1) == 1;
            Size t = swap ? new Size(s.Height, s.Width) : s;
            PointF res = swap ? new PointF(From.Resolution.Y, From.Resolution.X) : From.Resolution;
            IBitmapF To = new BitmapFloatARGB(t, res);
            for (int x = 0; x < s.Width; x++)
                for (int y = 0; y < s.Height; y++)
                {
                    int X, Y;
                    switch (rot)
                    {
                        case 0: X = x; Y = y; break;
                        // Clockwise quarter turn: source column x becomes target row x, and source
                        // row y becomes column H-1-y. For a 4×3 image the target is 3×4, and pixel
                        // (0,0) moves to (2,0), the top-right corner.
                        case 1: X = s.Height - 1 - y; Y = x; break;
                        case 2: X = s.Width - 1 - x; Y = s.Height - 1 - y; break;
                        default: X = y; Y = s.Width - 1 - x; break;
                    }
                    // The mirror applies after the turn, within the target width. For
                    // Rotate180FlipX, X = W-1-x is mirrored back to x while Y stays H-1-y, which
                    // gives the vertical flip.
                    if (flipX) X = t.Width - 1 - X;
                    To[X, Y] = From[x, y];
                }
            return To;
        }

        /// <summary>
        /// Rotates and flips the edited image.
        /// </summary>
        public void Apply(RotateFlipType RotateFlipType)
        {
            if (BitmapManaged.IsNullOrEmpty() || Lock) return;
            try
            {
                // The image is replaced only after RotateFlip succeeds, so an exception leaves the
                // tool's image unchanged and is passed to ExceptionRequest.
                BitmapManaged bm = BitmapManaged.CloneSmart();
                bm.BitmapF = RotateFlip(BitmapManaged.BitmapF, RotateFlipType);
                BitmapManaged = bm;
                ProgressStatusRequest("Image " + RotateFlipType.ToString() + ".");
            }
            catch (Exception e) { ExceptionRequest(GetType().Name + ".Apply: Exception rotating image.", e); }
        }

        public override ToolStripItem[] ToolStripBarItems(IconSize ImageSize)
        {
            ToolStripMenuItem mi = new ToolStripMenuItem(Resources.Icons.PreDef.RotateFlip.ToBitmap(ImageSize)) { ToolTipText = "Rotate and flip the image." };
            // Rotating left is done as a clockwise turn of 270°.
            mi.DropDownItems.Add(new ToolStripMenuItem("Rotate left 90°", Resources.Icons.PreDef.RotateLeft90.ToBitmap(ToolStripMenuItemIconSize), (ss, ee) => Apply(RotateFlipType.Rotate270FlipNone)));
            mi.DropDownItems.Add(new ToolStripMenuItem("Rotate right 90°", Resources.Icons.PreDef.RotateRight90.ToBitmap(ToolStripMenuItemIconSize), (ss, ee) => Apply(RotateFlipType.Rotate90FlipNone)));
            mi.DropDownItems.Add(new ToolStripMenuItem("Rotate 180°", Resources.Icons.PreDef.RotateFull.ToBitmap(ToolStripMenuItemIconSize), (ss, ee) => Apply(RotateFlipType.Rotate180FlipNone)));
            mi.DropDownItems.Add(new ToolStripMenuItem("Flip horizontal", Resources.Icons.PreDef.FlipHorizontal.ToBitmap(ToolStripMenuItemIconSize), (ss, ee) => Apply(RotateFlipType.RotateNoneFlipX)));
            mi.DropDownItems.Add(new ToolStripMenuItem("Flip vertical", Resources.Icons.PreDef.FlipVertical.ToBitmap(ToolStripMenuItemIconSize), (ss, ee) => Apply(RotateFlipType.RotateNoneFlipY)));
            // The enabled state is refreshed each time the menu opens, since the image and Lock
            // may change after the items were built.
            mi.DropDownOpening += (ss, ee) => { foreach (ToolStripItem tsi in mi.DropDownItems) tsi.Enabled = BitmapManaged.IsNotNullOrEmpty() && !Lock; };
            return new ToolStripItem[] { mi };
        }
    }
}
