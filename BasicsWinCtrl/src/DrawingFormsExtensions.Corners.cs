/*
 * Converts between corner, alignment and icon-size values, recolours an image through a colour
 * matrix, moves pixel points through rotations and flips, and measures a point's distance to a
 * polygon's sides. The corner and alignment helpers are pure switches or bit arithmetic. Width and
 * Height both return the single edge length from ToInt. Transform returns a new bitmap and leaves
 * the source image unchanged.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    public static partial class DrawingFormsExtensions
    {
        /// <summary>
        /// The content alignment of the corner.
        /// </summary>
        public static ContentAlignment ContentAlignment(this AlignmentDiagonal Corner)
        {
            // TopLeft and any value not listed fall to the default case.
            switch (Corner)
            {
                case AlignmentDiagonal.TopRight: return System.Drawing.ContentAlignment.TopRight;
                case AlignmentDiagonal.BottomLeft: return System.Drawing.ContentAlignment.BottomLeft;
                case AlignmentDiagonal.BottomRight: return System.Drawing.ContentAlignment.BottomRight;
                default: return System.Drawing.ContentAlignment.TopLeft;
            }
        }

        /// <summary>
        /// The diagonally opposite corner.
        /// </summary>
        public static AlignmentDiagonal Opposite(this AlignmentDiagonal Corner)
        {
            // Each corner maps to its diagonal opposite, so applying Opposite twice returns the
            // input; TopLeft and unlisted values give BottomRight.
            switch (Corner)
            {
                case AlignmentDiagonal.TopRight: return AlignmentDiagonal.BottomLeft;
                case AlignmentDiagonal.BottomLeft: return AlignmentDiagonal.TopRight;
                case AlignmentDiagonal.BottomRight: return AlignmentDiagonal.TopLeft;
                default: return AlignmentDiagonal.BottomRight;
            }
        }

        /// <summary>The content alignment combining the horizontal with the vertical alignment.</summary>
        public static ContentAlignment ContentAlignment(this HorizontalAlignment HorizontalAlignment, VerticalAlignment VerticalAlignment)
        {
            // Any horizontal value other than Left or Center counts as column 2 (right). For
            // example, Center with Bottom gives col 1 and row 2, so 1 << 9 = 512, which is
            // BottomCenter.
            int col = HorizontalAlignment == System.Windows.Forms.HorizontalAlignment.Left ? 0 : HorizontalAlignment == System.Windows.Forms.HorizontalAlignment.Center ? 1 : 2;
            int row = VerticalAlignment == BasicsWinCtrl.VerticalAlignment.Top ? 0 : VerticalAlignment == BasicsWinCtrl.VerticalAlignment.Middle ? 1 : 2;
            // ContentAlignment values are 1, 2, 4 (top), 16, 32, 64 (middle), 256, 512, 1024 (bottom).
            return (ContentAlignment)(1 << (4 * row + col));
        }

        /// <summary>Edge length of the icon size in pixels.</summary>
        public static int Width(this IconSize Size) { return Size.ToInt(); }

        /// <summary>Edge length of the icon size in pixels.</summary>
        public static int Height(this IconSize Size) { return Size.ToInt(); }

        /// <summary>A copy of the image with its colours transformed by the colour matrix.</summary>
        public static Image Transform(this Image Image, ColorMatrix ColorMatrix)
        {
            // The new bitmap is owned by the caller, who must dispose it.
            var bmp = new Bitmap(Image.Width, Image.Height, PixelFormat.Format32bppArgb);
            using (var ia = new ImageAttributes())
            using (var gr = Graphics.FromImage(bmp))
            {
                ia.SetColorMatrix(ColorMatrix);
                // Source and target have the same pixel size, so the full source maps one to one
                // and only the colour matrix changes the pixels.
                gr.DrawImage(Image, new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, Image.Width, Image.Height, GraphicsUnit.Pixel, ia);
            }
            return bmp;
        }

        /// <summary>
        /// The maximum is taken per coordinate, so the result may match neither input: (1,5) and
        /// (3,2) give (3,5).
        /// </summary>
        public static System.Drawing.Point Max(this System.Drawing.Point pt1, System.Drawing.Point pt2) { return new System.Drawing.Point(Math.Max(pt1.X, pt2.X), Math.Max(pt1.Y, pt2.Y)); }

        /// <summary>The pixel position after <see cref="Image.RotateFlip"/> of an image of the given size.</summary>
        public static System.Drawing.Point RotateFlip(this System.Drawing.Point pt, RotateFlipType RotateFlipType, Size Size)
        {
            // The image rectangle is (0,0,Width,Height), and the float result is rounded back to
            // whole pixels.
            System.Drawing.PointF p = new System.Drawing.PointF(pt.X, pt.Y).RotateFlip(RotateFlipType, new RectangleF(0, 0, Size.Width, Size.Height));
            // Math.Round rounds .5 to the even neighbour, so 2.5 becomes 2 and 3.5 becomes 4.
            return new System.Drawing.Point((int)Math.Round(p.X), (int)Math.Round(p.Y));
        }

        /// <summary>The relative position (0..1) after <see cref="Image.RotateFlip"/>.</summary>
        public static System.Drawing.PointF RotateFlipRelative(this System.Drawing.PointF pt, RotateFlipType RotateFlipType) { return pt.RotateFlip(RotateFlipType, new RectangleF(0, 0, 1, 1)); }

        /// <summary>
        /// Each axis is converted on its own, and the double results are narrowed to float.
        /// </summary>
        public static SizeF ToSI(this SizeF sz, IUnitCast UnitCast) { return new SizeF((float)UnitCast.ToSI(sz.Width), (float)UnitCast.ToSI(sz.Height)); }

        public static SizeF FromSI(this SizeF sz, IUnitCast UnitCast) { return new SizeF((float)UnitCast.FromSI(sz.Width), (float)UnitCast.FromSI(sz.Height)); }

        /// <summary>Euclidean distance of the point from the nearest side of the polygon.</summary>
        public static float NormDistanceToBorder(this PolygonF Polygon, System.Drawing.PointF ptF)
        {
            // With no sides the loop never runs and the result stays positive infinity.
            float d = float.PositiveInfinity;
            foreach (LineF lx in ~Polygon.Lines)
            {
                double vx = lx.p2.X - lx.p1.X, vy = lx.p2.Y - lx.p1.Y, l2 = vx * vx + vy * vy;
                // tt is the projection of the point onto the side, clamped to 0..1 so the nearest
                // point stays on the segment. A zero-length side uses p1.
                double tt = l2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((ptF.X - lx.p1.X) * vx + (ptF.Y - lx.p1.Y) * vy) / l2));
                // For the side (0,0)-(10,0) and the point (15,3), tt = 150/100 is clamped to 1, so
                // dx = -5 and dy = -3, giving a distance of √34 ≈ 5.83.
                double dx = lx.p1.X + tt * vx - ptF.X, dy = lx.p1.Y + tt * vy - ptF.Y;
                d = Math.Min(d, (float)Math.Sqrt(dx * dx + dy * dy));
            }
            return d;
        }
    }
}
