/*
 * Shows a value profile of the managed image along a straight line that passes through a centre
 * point at a given angle and runs from border to border. Line clips that line to the box of pixel
 * centres. The static Profile samples one colour channel along it once per pixel of distance with
 * bilinear interpolation. The panel on the tab page draws the R, G and B profiles scaled to fit. A
 * left click on the client control moves the centre, and menu entries rotate the angle by the
 * Angles values or reset the centre to the image middle. Centre and angle changes repaint both the
 * chart and the client control. Only the angle is serialised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Value profile of the image along a straight line through a centre point at a given angle,
    /// sampled once per pixel step with bilinear interpolation. A click on the image moves the
    /// centre; the angle is turned in 45° steps.
    /// </summary>
    [DisplayName("Profiler")]
    [DisplayIconName("DoseProfile")]
    [Description("Value profile of the image along a line through a point at a given angle.")]
    [ImageToolExclusive]
    [ImageToolReadOnly]
    public class BitmapManagedTool_Profiler : BitmapManagedToolBase, IBitmapManagedTool, IImageToolWithTabPage
    {
        /// <summary>
        /// Written first by GetObjectData; SetObjectData reads it but does not act on it.
        /// </summary>
        private const int ClassVersion = 0;

        /// <summary>
        /// Turns of the profile line, m: clockwise (negative), p: counter clockwise.
        /// </summary>
        public enum Angles
        {
            m045, m090, m135, m180,
            p045, p090, p135, p180,
        }

        /// <summary>
        /// NaN means no centre has been chosen; the Center getter then returns the image middle,
        /// which follows size changes.
        /// </summary>
        private PointF Center_ = new PointF(float.NaN, float.NaN);
        /// <summary>
        /// The AngleDeg setter keeps this in [0, 360).
        /// </summary>
        private float AngleDeg_ = 0f;

        public BitmapManagedTool_Profiler()
        {
            BitmapManagedChanged += (ss, ee) => UpdateChart();
            BitmapManagedContentChanged += (ss, ee) => UpdateChart();
        }
        public BitmapManagedTool_Profiler(BitmapManagedTool_Profiler From) : this()
        {
            // Only the angle is copied, so the copy starts with its centre at the image middle.
            AngleDeg_ = From.AngleDeg_;
        }

        #region Profile line

        /// <summary>
        /// Point the profile line passes through (pixel coordinates); NaN: the image centre.
        /// </summary>
        public PointF Center
        {
            get
            {
                // A chosen centre is returned as is. Without an image the NaN is returned, but
                // Line never uses it because it returns first on an empty image.
                if (!float.IsNaN(Center_.X) || BitmapManaged.IsNullOrEmpty()) return Center_;
                // This is the middle of the pixel-centre range; for example, a 100 x 50 image
                // gives (49.5, 24.5).
                return new PointF(0.5f * (BitmapManaged.Size.Width - 1), 0.5f * (BitmapManaged.Size.Height - 1));
            }
            // The setter has no equality check, so a repeated click still repaints and raises
            // ProfileChanged.
            set { Center_ = value; UpdateChart(); ProfileChanged?.Invoke(this, EventArgs.Empty); }
        }

        /// <summary>
        /// Angle of the profile line against the x axis in degrees (0: along x).
        /// </summary>
        public float AngleDeg
        {
            get { return AngleDeg_; }
            set
            {
                // Normalises into [0, 360). For example, -90 % 360 is -90 in C#, and adding 360
                // gives 270; likewise 450 becomes 90.
                value %= 360f;
                if (value < 0) value += 360f;
                // Comparing after normalising means 360 and 0 count as the same angle.
                if (AngleDeg_ == value) return;
                AngleDeg_ = value;
                UpdateChart();
                ProfileChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler ProfileChanged;

        public void Rotate(Angles Angle)
        {
            // The member's value is added through the setter, which normalises the angle, repaints
            // and raises ProfileChanged.
            AngleDeg += Angle.ToValue();
        }

        /// <summary>
        /// Start and end of the profile line: where the line through <see cref="Center"/> at
        /// <see cref="AngleDeg"/> leaves the image.
        /// </summary>
        public PointF[] Line()
        {
            if (BitmapManaged.IsNullOrEmpty()) return new PointF[0];
            Size S = BitmapManaged.Size;
            PointF c = Center;
            double a = AngleDeg * Math.PI / 180.0;
            double dx = Math.Cos(a), dy = Math.Sin(a);
            // Floating error leaves cos 90° at about 6e-17; zeroing such values makes the line
            // exactly vertical or horizontal and skips the division for that axis.
            if (Math.Abs(dx) < 1e-9) dx = 0;
            if (Math.Abs(dy) < 1e-9) dy = 0;
            // Parameters t at which the line crosses the borders of [0, W-1] x [0, H-1].
            double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
            // Each axis gives an interval of t that lies inside the image, and the line is their
            // intersection. For example, centre (49.5, 24.5) at angle 0 on a 100 x 50 image gives
            // t from -49.5 to 49.5, so the line runs from (0, 24.5) to (99, 24.5).
            if (dx != 0) { double t1 = (0 - c.X) / dx, t2 = (S.Width - 1 - c.X) / dx; tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2)); }
            if (dy != 0) { double t1 = (0 - c.Y) / dy, t2 = (S.Height - 1 - c.Y) / dy; tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2)); }
            // An empty intersection means the line misses the image, for example when the centre
            // lies outside it.
            if (tmin > tmax) return new PointF[0];
            return new PointF[] { new PointF((float)(c.X + tmin * dx), (float)(c.Y + tmin * dy)), new PointF((float)(c.X + tmax * dx), (float)(c.Y + tmax * dy)) };
        }

        /// <summary>
        /// Profile of one colour channel from Start to End: X is the distance from Start in
        /// pixels, Y the (bilinearly interpolated) value in the units of Range (null: stored
        /// value 0..1). One sample per pixel step, the last one at End.
        /// </summary>
        public static PointF[] Profile(IBitmapF Bitmap, PointF Start, PointF End, ColorChannel ColorChannel, IRangeScalar Range)
        {
            double len = Math.Sqrt((End.X - Start.X) * (End.X - Start.X) + (End.Y - Start.Y) * (End.Y - Start.Y));
            // The 1e-6 slack lets a length such as 98.9999999 count as 99. A length of 99 gives n
            // = 100 samples at distances 0..99. A length of 10.5 gives n = 11, with samples at
            // 0..10 plus one more at 10.5.
            int n = (int)Math.Floor(len + 1e-6) + 1;
            List<PointF> r = new List<PointF>(n + 1);
            Size S = Bitmap.Size;
            double Min = Range != null ? Range.Min : 0, Width = Range != null ? Range.Max - Range.Min : 1;
            for (int k = 0; k <= n; k++)
            {
                // Samples at every whole pixel distance, plus End when the length is not whole.
                double d = k < n ? k : len;
                // When the length is whole, sample n - 1 already sits at End, so the extra sample
                // would repeat it. A zero-length line therefore yields the single sample at Start.
                if (k == n && n > 0 && len - (n - 1) < 1e-6) break;
                double f = len > 0 ? d / len : 0;
                double x = Start.X + f * (End.X - Start.X), y = Start.Y + f * (End.Y - Start.Y);
                int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
                double fx = x - x0, fy = y - y0;
                // Neighbours are clamped to the last column and row. A point on the right border,
                // such as x = 99 in a 100 wide image with fx = 0, reads pixel 99 for both
                // neighbours instead of reading past the edge.
                int x1 = Math.Min(x0 + 1, S.Width - 1), y1 = Math.Min(y0 + 1, S.Height - 1);
                x0 = Math.Max(0, Math.Min(x0, S.Width - 1)); y0 = Math.Max(0, Math.Min(y0, S.Height - 1));
                // The four bilinear weights sum to 1; for example, fx = 0.25 and fy = 0 give 0.75
                // of the left pixel and 0.25 of the right.
                double v = (1 - fx) * (1 - fy) * Channel(Bitmap[x0, y0], ColorChannel) + fx * (1 - fy) * Channel(Bitmap[x1, y0], ColorChannel)
                         + (1 - fx) * fy * Channel(Bitmap[x0, y1], ColorChannel) + fx * fy * Channel(Bitmap[x1, y1], ColorChannel);
                // X is the distance along the line, not an image coordinate.
                r.Add(new PointF((float)d, (float)(Min + v * Width)));
            }
            return r.ToArray();
        }

        private static float Channel(ColorF c, ColorChannel cc)
        {
            switch (cc)
            {
                case ColorChannel.G: return c.G;
                case ColorChannel.B: return c.B;
                case ColorChannel.A: return c.A;
                // Any channel not listed, R included, reads the red value.
                default: return c.R;
            }
        }

        /// <summary>
        /// Profile of the edited image along the current line.
        /// </summary>
        public PointF[] Profile(ColorChannel ColorChannel)
        {
            PointF[] l = Line();
            // No line, because there is no image or the line misses it, gives an empty profile.
            if (l.Length < 2) return new PointF[0];
            ArrayOfAnyType<ColorChannel, IRangeScalar> Range = BitmapManaged.ImageContext.ImageInfo.Range;
            // The requested channel's own range is used, so its values are in that channel's
            // units.
            return Profile(BitmapManaged.BitmapF, l[0], l[1], ColorChannel, Range != null ? Range[ColorChannel] : null);
        }

        #endregion

        #region Chart

        private Panel pn_Chart;
        private TabPageWinCtrl tp_Profile;
        private TabPageWinCtrl[] TabPages_;

        public TabPageWinCtrl[] TabPages(IconSize ImageSize)
        {
            // The panel is built once, on the first call; later calls only refresh the icon for
            // the requested size.
            if (TabPages_ == null)
            {
                pn_Chart = new Panel { BackColor = Color.White };
                pn_Chart.Paint += pn_Chart_Paint;
                // The panel is repainted on resize because the chart scales to the panel size.
                pn_Chart.SizeChanged += (ss, ee) => pn_Chart.Invalidate();
                tp_Profile = new TabPageWinCtrl { Text = "profile", ClientControl = pn_Chart };
                TabPages_ = new TabPageWinCtrl[] { tp_Profile };
                TabPagesChanged?.Invoke(this, new EventArgsWithObjReplacement<TabPageWinCtrl[]> { OldData = null, NewData = TabPages_ });
            }
            tp_Profile.Image = Resources.Icons.PreDef.DoseProfile.ToBitmap(ImageSize);
            return TabPages_;
        }
        public event EventHandlerWithObjReplacement<TabPageWinCtrl[]> TabPagesChanged;

        private void UpdateChart()
        {
            // Nothing is computed here; the profiles are sampled anew at paint time.
            if (pn_Chart != null) pn_Chart.Invalidate();
            if (ClientControl_ != null) ClientControl_.Invalidate();
        }

        private void pn_Chart_Paint(object sender, PaintEventArgs e)
        {
            if (BitmapManaged.IsNullOrEmpty()) return;
            // Leaves a 4-pixel margin inside the panel.
            Rectangle rc = Rectangle.Inflate(pn_Chart.ClientRectangle, -4, -4);
            ColorChannel[] cc = new ColorChannel[] { ColorChannel.R, ColorChannel.G, ColorChannel.B };
            Color[] col = new Color[] { Color.Red, Color.Green, Color.Blue };
            PointF[][] p = cc.Convert(ccx => Profile(ccx));
            float xmax = 0, ymin = float.MaxValue, ymax = float.MinValue;
            // One scale is shared by all channels: xmax is the longest distance, while ymin and
            // ymax span every value.
            foreach (PointF[] px in p) foreach (PointF q in px) { xmax = Math.Max(xmax, q.X); ymin = Math.Min(ymin, q.Y); ymax = Math.Max(ymax, q.Y); }
            // Nothing is drawn when every profile is empty or has zero length.
            if (xmax <= 0 || ymax < ymin) return;
            // A flat profile would divide by zero below, so the value range is widened to 1 around
            // it.
            if (ymax == ymin) { ymax += 0.5f; ymin -= 0.5f; }
            for (int c = 0; c < p.Length; c++)
            {
                // DrawLines needs at least two points.
                if (p[c].Length < 2) continue;
                // Distance 0..xmax maps from left to right and values ymin..ymax from bottom to
                // top. For example, with rc 200 high, ymin 0 and ymax 100, a value of 25 is drawn
                // 50 pixels above rc.Bottom.
                PointF[] s = p[c].Convert(q => new PointF(rc.Left + q.X / xmax * rc.Width, rc.Bottom - (q.Y - ymin) / (ymax - ymin) * rc.Height));
                using (Pen pen = new Pen(col[c])) e.Graphics.DrawLines(pen, s);
            }
        }

        #endregion

        #region Client control and tool strip

        private Control ClientControl_;
        public override Control ClientControl
        {
            get { return ClientControl_; }
            set
            {
                // The early return prevents a double subscription, and the old control stops
                // moving the centre once it is replaced.
                if (ClientControl_ == value) return;
                if (ClientControl_ != null) ClientControl_.MouseClick -= ClientControl_MouseClick;
                ClientControl_ = value;
                if (ClientControl_ != null) ClientControl_.MouseClick += ClientControl_MouseClick;
                ClientControlChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public override event EventHandler ClientControlChanged;

        private void ClientControl_MouseClick(object sender, MouseEventArgs e)
        {
            // Only left clicks on an IImageHitTest control count, and Lock stops the centre from
            // moving.
            if (Lock || e.Button != MouseButtons.Left || !(ClientControl_ is IImageHitTest)) return;
            ImageHitTestInfo hti = (ClientControl_ as IImageHitTest).ImageHitTest(e.Location);
            // The new centre goes through the setter, which repaints and raises ProfileChanged.
            if (hti.Valid) Center = hti.ImageLocation;
        }

        public override ToolStripItem[] ToolStripBarItems(IconSize ImageSize)
        {
            ToolStripMenuItem mi = new ToolStripSelectorItem(Resources.Icons.PreDef.DoseProfile.ToBitmap(ImageSize));
            mi.ToolTipText = "Profiler" + "\n" + "Click into the image to set the profile centre." + "\n" + ToolTipText_RightClick;
            foreach (Angles a in Enum.GetValues(typeof(Angles)))
            {
                Angles ax = a;
                mi.DropDownItems.Add(new ToolStripMenuItem("Rotate profile " + ax.ToValue().ToString("0") + "°", ax.ToIcon().ToBitmap(ToolStripMenuItemIconSize), (ss, ee) => Rotate(ax)));
            }
            // Setting NaN sends the Center getter back to the image middle.
            mi.DropDownItems.Add(new ToolStripMenuItem("Profile through image centre", null, (ss, ee) => Center = new PointF(float.NaN, float.NaN)));
            return new ToolStripItem[] { mi };
        }

        #endregion

        #region IRecurSerializable

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            // Only the angle is stored, as a double; the centre is not persisted.
            info.AddValue(prefix + 1.ToString(), (double)AngleDeg);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // The class version is read but not used.
            info.GetInt32(prefix + 0.ToString());
            // The setter normalises the restored angle and repaints.
            AngleDeg = (float)info.GetDouble(prefix + 1.ToString());
        }

        #endregion
    }
}
