/*
 * Draws the iso-lines of one colour channel of a managed bitmap. Values converts the chosen
 * channel into a grid of values scaled to the image's value range. UpdateLevels picks the
 * iso-levels: the user palette if one is set, otherwise levels spread between the grid's minimum
 * and maximum. Each paint recomputes the grid, traces every level with IsoLine, scales the
 * segments uniformly into the target rectangle and draws them, optionally flipped. Setting the
 * image or channel, or calling UpdateDataNow, refreshes the levels before the redraw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Iso-lines (contours) of one colour channel of an image at the limit values of a contour
    /// palette, found by marching squares on the pixel grid and drawn on a
    /// <see cref="UnitNumberContour2DWinCtrl"/>.
    /// </summary>
    public class BitmapContour2DWinCtrl : BaseControl, IRecurSerializable, IGraphicsContentControl
    {
        /// <summary>
        /// Written as entry 0 by GetObjectData; SetObjectData reads it back but does not use it.
        /// </summary>
        private const int ClassVersion = 0;

        private BaseControlLabelled bcl_Chart;
        private ControlArrayWinCtrl ca_ButtonBar;

        public BitmapContour2DWinCtrl()
        {
            // The chart keeps the labelled frame sized to the client area through SizeChanged, and
            // its Paint event draws the iso-lines.
            UnitNumberContour2DWinCtrl = new UnitNumberContour2DWinCtrl { BackColor = Color.White };
            ca_ButtonBar = new ControlArrayWinCtrl(Orientation.Horizontal, new Control[0]);
            bcl_Chart = new BaseControlLabelled(UnitNumberContour2DWinCtrl, ca_ButtonBar) { Text = "iso-lines" };
            Controls_Add(bcl_Chart);
            SizeChanged += (ss, ee) => bcl_Chart.Size = ClientSize;
            UnitNumberContour2DWinCtrl.Paint += UnitNumberContour2DWinCtrl_Paint;
        }

        #region Data

        public UnitNumberContour2DWinCtrl UnitNumberContour2DWinCtrl { get; private set; }
        public Label Label => bcl_Chart.Label;

        public bool ButtonBarVisible
        {
            get { return ca_ButtonBar.Visible; }
            set { ca_ButtonBar.Visible = value; }
        }

        /// <summary>
        /// Image row 0 at the bottom.
        /// </summary>
        public bool FlipVertically
        {
            get { return UnitNumberContour2DWinCtrl.FlipType == FlipType.FlipY; }
            set { UnitNumberContour2DWinCtrl.FlipType = value ? FlipType.FlipY : FlipType.FlipNone; }
        }

        private BitmapManaged BitmapManaged_;
        public BitmapManaged BitmapManaged
        {
            get { return BitmapManaged_; }
            set { BitmapManaged_ = value; UpdateLevels(); UnitNumberContour2DWinCtrl.Invalidate(); }
        }

        private ColorChannel ColorChannel_ = ColorChannel.R;
        public ColorChannel ColorChannel
        {
            get { return ColorChannel_; }
            set { if (ColorChannel_ == value) return; ColorChannel_ = value; UpdateLevels(); UnitNumberContour2DWinCtrl.Invalidate(); }
        }

        /// <summary>
        /// Limit values (iso-levels) and their colours; null: ten levels spread over the value
        /// range of the image.
        /// </summary>
        public ContourLevelPalette Palette { get; set; }
        /// <summary>
        /// Levels actually drawn: either Palette or an automatic palette, or null when there is
        /// nothing to draw. It is refreshed only by UpdateLevels, so a new Palette takes effect
        /// when the image or channel is set or UpdateDataNow is called.
        /// </summary>
        private ContourLevelPalette PaletteUsed;

        private void UpdateLevels()
        {
            // A user palette is used as is, without scanning the image.
            if (Palette != null) { PaletteUsed = Palette; return; }
            double[,] v = Values();
            if (v == null) { PaletteUsed = null; return; }
            double lo = double.MaxValue, hi = double.MinValue;
            foreach (double d in v) { lo = Math.Min(lo, d); hi = Math.Max(hi, d); }
            // A flat image (hi equal to lo) or an empty one gives no palette, and DrawContent then
            // draws nothing. Otherwise the default number of levels is spread over lo to hi, for
            // example over 0 to 255 for a channel spanning that range.
            PaletteUsed = hi > lo ? new ContourLevelPalette(ContourLevelPalette.LimitValueArray(ContourLevelPalette.LengthDefault, new RangeScalar(lo, hi)), null) : null;
        }

        /// <summary>
        /// Values [x, y] of the channel in the units of the image value range; null without image.
        /// </summary>
        public double[,] Values()
        {
            // A null or empty bitmap gives null, which UpdateLevels and DrawContent treat as
            // nothing to draw.
            if (BitmapManaged_.IsNullOrEmpty()) return null;
            IBitmapF b = BitmapManaged_.BitmapF;
            IRangeScalar rs = BitmapManaged_.ImageContext.ImageInfo.Range != null ? BitmapManaged_.ImageContext.ImageInfo.Range[ColorChannel_] : null;
            // Without range information the scale is 0 to 1, so the values are the raw channel
            // fractions.
            double Min = rs != null ? rs.Min : 0, Width = rs != null ? rs.Max - rs.Min : 1;
            Size S = b.Size;
            double[,] v = new double[S.Width, S.Height];
            for (int x = 0; x < S.Width; x++)
                for (int y = 0; y < S.Height; y++)
                {
                    ColorF c = b[x, y];
                    // Any channel other than G or B reads R. Example: with a range of 0 to 255, a
                    // channel fraction of 0.5 gives 127.5.
                    v[x, y] = Min + (ColorChannel_ == ColorChannel.G ? c.G : ColorChannel_ == ColorChannel.B ? c.B : c.R) * Width;
                }
            return v;
        }

        /// <summary>
        /// Segments (pairs of pixel coordinates) of the iso-line at Level of the values v [x, y]
        /// (marching squares with linear interpolation along the cell edges).
        /// </summary>
        public static PointF[][] IsoLine(double[,] v, double Level)
        {
            List<PointF[]> r = new List<PointF[]>();
            int W = v.GetLength(0), H = v.GetLength(1);
            PointF[] p = new PointF[4];
            // Each cell spans pixel centres (x, y) to (x + 1, y + 1), so a W x H grid has (W - 1)
            // x (H - 1) cells, and a grid with a single row or column yields no segments.
            for (int x = 0; x + 1 < W; x++)
                for (int y = 0; y + 1 < H; y++)
                {
                    double a = v[x, y], b = v[x + 1, y], c = v[x + 1, y + 1], d = v[x, y + 1];
                    // An edge is crossed when exactly one of its ends is below Level; a value
                    // equal to Level counts as not below. The crossing is interpolated linearly,
                    // for example a = 0, b = 10 and Level = 4 give x + 0.4. Both ends differ on a
                    // crossed edge, so the divisor is never zero.
                    int n = 0;
                    // Edges in order: top (a-b), right (b-c), bottom (d-c), left (a-d).
                    if ((a < Level) != (b < Level)) p[n++] = new PointF((float)(x + (Level - a) / (b - a)), y);
                    if ((b < Level) != (c < Level)) p[n++] = new PointF(x + 1, (float)(y + (Level - b) / (c - b)));
                    if ((d < Level) != (c < Level)) p[n++] = new PointF((float)(x + (Level - d) / (c - d)), y + 1);
                    if ((a < Level) != (d < Level)) p[n++] = new PointF(x, (float)(y + (Level - a) / (d - a)));
                    // Going around the cell, the number of crossings is 0, 2 or 4. In the
                    // four-crossing saddle case, top is paired with right and bottom with left, a
                    // fixed choice.
                    if (n >= 2) r.Add(new PointF[] { p[0], p[1] });
                    if (n == 4) r.Add(new PointF[] { p[2], p[3] });
                }
            return r.ToArray();
        }

        /// <summary>
        /// Recomputes the levels and redraws.
        /// </summary>
        public void UpdateDataNow()
        {
            UpdateLevels();
            UnitNumberContour2DWinCtrl.Invalidate();
        }

        #endregion

        #region Drawing

        private void UnitNumberContour2DWinCtrl_Paint(object sender, PaintEventArgs e)
        {
            DrawContent(e.Graphics, UnitNumberContour2DWinCtrl.ClientRectangle);
        }

        private void DrawContent(Graphics g, Rectangle rc)
        {
            double[,] v = Values();
            if (v == null || PaletteUsed == null) return;
            int W = v.GetLength(0), H = v.GetLength(1);
            // The scale is uniform, so the grid keeps its aspect ratio. Example: 101 x 51 pixels
            // in a 400 x 300 rectangle give min(400 / 100, 300 / 50) = 4. Math.Max avoids division
            // by zero for a single row or column.
            float s = Math.Min((float)rc.Width / Math.Max(1, W - 1), (float)rc.Height / Math.Max(1, H - 1));
            bool flip = FlipVertically;
            // When flipped, grid row y is drawn at H - 1 - y, so row 0 appears at the bottom.
            Func<PointF, PointF> map = q => new PointF(rc.Left + q.X * s, flip ? rc.Top + (H - 1 - q.Y) * s : rc.Top + q.Y * s);
            // One pen per level, in that level's palette colour, disposed after its segments are
            // drawn.
            for (int i = 0; i < PaletteUsed.Length; i++)
                using (Pen pen = new Pen(PaletteUsed.Color(i)))
                    foreach (PointF[] seg in IsoLine(v, PaletteUsed.LimitValue(i)))
                        g.DrawLine(pen, map(seg[0]), map(seg[1]));
        }

        #endregion

        #region IGraphicsContentControl

        public Size ContentSize => ClientSize;
        public Size SizeFromContentSize(Size ContentSize) => SizeFromClientSize(ContentSize);
        public void DrawContentToBitmap(Bitmap Bitmap, Rectangle BitmapTargetBound)
        {
            using (Graphics g = Graphics.FromImage(Bitmap))
            {
                // The target area is cleared to white first, so the exported lines sit on the same
                // background as the on-screen chart.
                g.FillRectangle(Brushes.White, BitmapTargetBound);
                DrawContent(g, BitmapTargetBound);
            }
        }

        #endregion

        #region IRecurSerializable

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            info.AddValue(prefix + 1.ToString(), (int)ColorChannel);
            info.AddValue(prefix + 2.ToString(), FlipVertically);
            // Only the user palette is stored, which is null when the levels are automatic; the
            // automatic palette is rebuilt from the image.
            info.AddValue(prefix + 3.ToString(), Palette);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + 0.ToString());
            // The setter recomputes the levels and redraws only when the channel actually changes.
            ColorChannel = (ColorChannel)info.GetInt32(prefix + 1.ToString());
            FlipVertically = info.GetBoolean(prefix + 2.ToString());
            Palette = info.GetValue(prefix + 3.ToString(), typeof(ContourLevelPalette)) as ContourLevelPalette;
        }

        #endregion
    }
}
