/*
 * Recolours the managed image by multiplying each pixel's (R, G, B, A, 1) vector with a 5x5 colour
 * matrix, producing a new float ARGB bitmap. Static matrices give inversion, equal-weight grey and
 * single-channel copies. Apply clones the current managed bitmap, swaps in the transformed pixels
 * and assigns it back, reporting success or an exception through the base class requests. It does
 * nothing when there is no image or Lock is set. The toolbar drop-down wires each entry to Apply
 * and enables entries only while an image is present and unlocked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Transforms the pixel values of the image by a colour matrix (as <see cref="ColorMatrix"/>:
    /// the colour (R, G, B, A, 1) as row vector times the matrix): inverts, greys or selects
    /// channels.
    /// </summary>
    [DisplayName("Image color matrix")]
    [DisplayIconName("ColorConeRGB")]
    [Description("Transforms the pixel values with a color matrix: invert, gray, single channel.")]
    [ImageToolBitmapManagedProvider]
    public class BitmapManagedTool_BitmapColorMatrix : BitmapManagedToolBase, IBitmapManagedTool
    {
        public BitmapManagedTool_BitmapColorMatrix() { }
        public BitmapManagedTool_BitmapColorMatrix(BitmapManagedTool_BitmapColorMatrix From) { }

        /// <summary>
        /// The bitmap with every pixel transformed by Matrix.
        /// </summary>
        public static IBitmapF Transform(IBitmapF From, ColorMatrix Matrix)
        {
            Size s = From.Size;
            // The result keeps the source size and resolution but is always a float ARGB bitmap,
            // whatever the source type.
            IBitmapF To = new BitmapFloatARGB(s, From.Resolution);
            for (int x = 0; x < s.Width; x++)
                for (int y = 0; y < s.Height; y++)
                {
                    ColorF c = From[x, y];
                    float[] v = new float[] { c.R, c.G, c.B, c.A, 1f };
                    float[] o = new float[4];
                    // Output channel j is the dot product of v with matrix column j; row 4,
                    // multiplied by the constant 1, acts as an offset, and column 4 is never read.
                    for (int j = 0; j < 4; j++)
                        for (int i = 0; i < 5; i++)
                            o[j] += v[i] * Matrix[i, j];
                    // o holds R, G, B, A in that order, so alpha o[3] is passed first to FromArgb.
                    To[x, y] = ColorF.FromArgb(o[3], o[0], o[1], o[2]);
                }
            return To;
        }

        /// <summary>
        /// Each getter builds a new matrix per call; red 0.2 becomes -1*0.2 + 1*1 = 0.8 through the
        /// offset row, while alpha passes unchanged.
        /// </summary>
        public static ColorMatrix Inverted => new ColorMatrix(new float[][]
        {
            new float[] { -1, 0, 0, 0, 0 }, new float[] { 0, -1, 0, 0, 0 }, new float[] { 0, 0, -1, 0, 0 }, new float[] { 0, 0, 0, 1, 0 }, new float[] { 1, 1, 1, 0, 1 },
        });

        /// <summary>
        /// Each output colour channel is the mean of R, G and B, so (0.3, 0.6, 0.9) gives 0.6 in
        /// all three; alpha is kept.
        /// </summary>
        public static ColorMatrix Gray => new ColorMatrix(new float[][]
        {
            new float[] { 1f / 3, 1f / 3, 1f / 3, 0, 0 }, new float[] { 1f / 3, 1f / 3, 1f / 3, 0, 0 }, new float[] { 1f / 3, 1f / 3, 1f / 3, 0, 0 }, new float[] { 0, 0, 0, 1, 0 }, new float[] { 0, 0, 0, 0, 1 },
        });

        /// <summary>
        /// Every channel takes the value of the given channel.
        /// </summary>
        public static ColorMatrix ChannelOnly(ColorChannel ColorChannel)
        {
            // Any channel other than G or B, R included, selects row 0.
            int i = ColorChannel == ColorChannel.G ? 1 : ColorChannel == ColorChannel.B ? 2 : 0;
            float[][] m = new float[][] { new float[5], new float[5], new float[5], new float[] { 0, 0, 0, 1, 0 }, new float[] { 0, 0, 0, 0, 1 } };
            // Filling row i with ones copies input channel i into output R, G and B, while the
            // alpha row stays identity and the offset row stays zero.
            m[i][0] = m[i][1] = m[i][2] = 1;
            return new ColorMatrix(m);
        }

        /// <summary>
        /// Replaces the image by its transformed copy.
        /// </summary>
        public void Apply(ColorMatrix Matrix, string Name)
        {
            if (BitmapManaged.IsNullOrEmpty() || Lock) return;
            try
            {
                // Building a clone and assigning it only at the end means an exception in
                // Transform leaves the current image unchanged.
                BitmapManaged bm = BitmapManaged.CloneSmart();
                bm.BitmapF = Transform(BitmapManaged.BitmapF, Matrix);
                BitmapManaged = bm;
                ProgressStatusRequest("Color matrix '" + Name + "' applied.");
            }
            catch (Exception e) { ExceptionRequest(GetType().Name + ".Apply: Exception applying color matrix.", e); }
        }

        public override ToolStripItem[] ToolStripBarItems(IconSize ImageSize)
        {
            ToolStripMenuItem mi = new ToolStripMenuItem(Resources.Icons.PreDef.ColorConeRGB.ToBitmap(ImageSize)) { ToolTipText = "Transform the pixel values by a color matrix." };
            mi.DropDownItems.Add(new ToolStripMenuItem("Invert", null, (ss, ee) => Apply(Inverted, "invert")));
            mi.DropDownItems.Add(new ToolStripMenuItem("Gray", Resources.Icons.PreDef.ColorMergeGray.ToBitmap(ToolStripMenuItemIconSize), (ss, ee) => Apply(Gray, "gray")));
            foreach (ColorChannel cc in new ColorChannel[] { ColorChannel.R, ColorChannel.G, ColorChannel.B })
            {
                // Each menu lambda captures this per-iteration copy, so it applies the channel of
                // its own entry.
                ColorChannel ccx = cc;
                mi.DropDownItems.Add(new ToolStripMenuItem(ccx.DisplayName() + " only", null, (ss, ee) => Apply(ChannelOnly(ccx), ccx.DisplayName() + " only")));
            }
            // Enabled state is re-evaluated every time the menu opens, because the image and Lock
            // can change after the items are built.
            mi.DropDownOpening += (ss, ee) => { foreach (ToolStripItem tsi in mi.DropDownItems) tsi.Enabled = BitmapManaged.IsNotNullOrEmpty() && !Lock; };
            return new ToolStripItem[] { mi };
        }
    }
}
