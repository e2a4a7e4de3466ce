/*
 * Lays the nine content alignments out as a 3 x 3 grid stored row by row, so index i is row i / 3
 * and column i % 3. The icon, the rotation and the mirror then work on row and column instead of a
 * case for each alignment. Rotate and Flip return an alignment they do not find in the grid
 * unchanged.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace BasicsWinCtrl
{
    public static partial class DrawingFormsExtensions
    {
        /// <summary>
        /// The order is the grid: rows top, middle, bottom and, within each, left, centre, right;
        /// the index arithmetic below depends on it.
        /// </summary>
        static readonly System.Drawing.ContentAlignment[] AlignmentGrid = new System.Drawing.ContentAlignment[]
        {
            System.Drawing.ContentAlignment.TopLeft, System.Drawing.ContentAlignment.TopCenter, System.Drawing.ContentAlignment.TopRight,
            System.Drawing.ContentAlignment.MiddleLeft, System.Drawing.ContentAlignment.MiddleCenter, System.Drawing.ContentAlignment.MiddleRight,
            System.Drawing.ContentAlignment.BottomLeft, System.Drawing.ContentAlignment.BottomCenter, System.Drawing.ContentAlignment.BottomRight,
        };

        /// <summary>Icon of the nine alignments as a 3 x 3 grid of dots; the alignments of the array are filled.</summary>
        public static Image IconBitmap(System.Drawing.ContentAlignment[] Alignments, IconSize Size)
        {
            int n = Size.ToInt();
            var bmp = new Bitmap(n, n, PixelFormat.Format32bppArgb);
            // Each dot is 60 % of its cell and centred in it: with n = 30 the cell is 10, the dot
            // 6 and its offset (10 - 6) / 2 = 2.
            float cell = n / 3f, d = 0.6f * cell;
            using (var gr = Graphics.FromImage(bmp))
            using (var pen = new Pen(System.Drawing.Color.DimGray, Math.Max(1f, n / 32f)))
            using (var brush = new SolidBrush(System.Drawing.Color.RoyalBlue))
            {
                gr.SmoothingMode = SmoothingMode.AntiAlias;
                for (int i = 0; i < 9; i++)
                {
                    var r = new RectangleF((i % 3) * cell + 0.5f * (cell - d), (i / 3) * cell + 0.5f * (cell - d), d, d);
                    // A null array fills no dot; every dot gets its outline whether filled or not.
                    if (Alignments != null && Array.IndexOf(Alignments, AlignmentGrid[i]) >= 0) gr.FillEllipse(brush, r);
                    gr.DrawEllipse(pen, r);
                }
            }
            return bmp;
        }

        /// <summary>A copy of the image scaled to the size.</summary>
        public static Bitmap ToBitmap(this Image Image, Size Size) { return new Bitmap(Image, Size); }

        /// <summary>The alignment turned clockwise by the rotation: top left turned by 90 degree becomes top right.</summary>
        public static System.Drawing.ContentAlignment Rotate(System.Drawing.ContentAlignment Align, RotateType Rotate)
        {
            int i = Array.IndexOf(AlignmentGrid, Align);
            if (i < 0) return Align;
            int row = i / 3, col = i % 3;
            // Each quarter turn clockwise maps (row, col) to (col, 2 - row): TopLeft (0, 0)
            // becomes (0, 2), TopRight, and a second turn makes it (2, 2), BottomRight.
            for (int k = 0; k < (int)Rotate; k++) { int c = 2 - row; row = col; col = c; }
            return AlignmentGrid[3 * row + col];
        }

        /// <summary>The alignment mirrored: FlipX exchanges left and right, FlipY top and bottom.</summary>
        public static System.Drawing.ContentAlignment Flip(System.Drawing.ContentAlignment Align, FlipType Flip)
        {
            int i = Array.IndexOf(AlignmentGrid, Align);
            if (i < 0) return Align;
            int row = i / 3, col = i % 3;
            // Mirroring reflects a coordinate about the middle: MiddleLeft (1, 0) with FlipX
            // becomes (1, 2), MiddleRight.
            if (Flip.FlipsX()) col = 2 - col;
            if (Flip.FlipsY()) row = 2 - row;
            return AlignmentGrid[3 * row + col];
        }
    }
}
