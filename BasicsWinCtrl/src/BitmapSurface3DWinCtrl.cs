/*
 * Charts one colour channel of a managed bitmap as up to RowsMax row profiles inside an embedded
 * UnitNumberChartWinCtrl. SurfaceData picks evenly spaced rows, converts x positions to the axis
 * unit and pixel values to the image's value range, and UpdateChart feeds one curve per row to the
 * chart. Charting runs on load and whenever the bitmap, channel or axis unit is set, but is
 * skipped before load unless UpdateChartWhenNotLoaded is set. For image export the chart is
 * refreshed, drawn into a temporary bitmap and scaled into the target. Serialization stores a
 * class version, the channel, the axis unit and the chart's own state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Surface of one colour channel of an image, charted as a family of row profiles (every
    /// n-th image row one curve over x).
    /// </summary>
    public class BitmapSurface3DWinCtrl : BaseControl, IRecurSerializable, IGraphicsContentControl, IAxisUnitMode
    {
        private const int ClassVersion = 0;
        /// <summary>
        /// Upper bound on the number of charted rows. Taller images are sampled at a step so that
        /// the count stays at or below it.
        /// </summary>
        private const int RowsMax = 20;

        private ControlArrayWinCtrl ca_ButtonBar;

        public BitmapSurface3DWinCtrl()
        {
            UnitNumberChartWinCtrl = new UnitNumberChartWinCtrl();
            // The button bar is created empty and handed to the chart as its label counter
            // control, so its visibility is controlled through ButtonBarVisible.
            ca_ButtonBar = new ControlArrayWinCtrl(Orientation.Horizontal, new Control[0]);
            UnitNumberChartWinCtrl.BaseControlLabelledChart.LabelCounterControl = ca_ButtonBar;
            Controls_Add(UnitNumberChartWinCtrl);
            // The chart is kept the size of the client area, so it fills the control.
            SizeChanged += (ss, ee) => UnitNumberChartWinCtrl.Size = ClientSize;
            // The first chart is built on load, because UpdateChart does nothing before that
            // unless UpdateChartWhenNotLoaded is set.
            Load += (ss, ee) => UpdateChart();
        }

        public UnitNumberChartWinCtrl UnitNumberChartWinCtrl { get; private set; }
        public Label Label => UnitNumberChartWinCtrl.LabelChart;

        public bool ButtonBarVisible
        {
            get { return ca_ButtonBar.Visible; }
            set { ca_ButtonBar.Visible = value; }
        }

        /// <summary>
        /// Charts also while the control is not loaded (to take an image of it).
        /// </summary>
        public bool UpdateChartWhenNotLoaded { get; set; }

        private BitmapManaged BitmapManaged_;
        public BitmapManaged BitmapManaged
        {
            get { return BitmapManaged_; }
            // There is no equality check, so assigning the same bitmap again recharts it, for
            // example after its pixels have changed.
            set { BitmapManaged_ = value; UpdateChart(); }
        }

        private ColorChannel ColorChannel_ = ColorChannel.R;
        public ColorChannel ColorChannel
        {
            get { return ColorChannel_; }
            set { if (ColorChannel_ == value) return; ColorChannel_ = value; UpdateChart(); }
        }

        private AxisUnitModes AxisUnitMode_ = AxisUnitModes.Pixel;
        public AxisUnitModes AxisUnitMode
        {
            get { return AxisUnitMode_; }
            // The chart is rebuilt before AxisUnitModeChanged is raised, so handlers already see
            // the chart in the new unit.
            set { if (AxisUnitMode_ == value) return; AxisUnitMode_ = value; UpdateChart(); AxisUnitModeChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler AxisUnitModeChanged;

        /// <summary>
        /// The charted rows: [0] the x positions (in the axis unit), then one value array per
        /// charted row (values in the units of the image value range).
        /// </summary>
        public double[][] SurfaceData(out int[] Rows)
        {
            Rows = new int[0];
            // An empty or missing bitmap gives an empty array of arrays and an empty Rows array,
            // so the chart is simply cleared.
            if (BitmapManaged_.IsNullOrEmpty()) return new double[0][];
            IBitmapF b = BitmapManaged_.BitmapF;
            Size S = b.Size;
            // Without a value range, Min is 0 and Width is 1, so the charted values stay as the
            // normalised channel values.
            IRangeScalar rs = BitmapManaged_.ImageContext.ImageInfo.Range != null ? BitmapManaged_.ImageContext.ImageInfo.Range[ColorChannel_] : null;
            double Min = rs != null ? rs.Min : 0, Width = rs != null ? rs.Max - rs.Min : 1;
            // The step is rounded up so that no more than RowsMax rows are charted. A height of 45
            // gives step 3 and n = 15 rows (0, 3, ..., 42). A height of 10 gives step 1 and all 10
            // rows.
            int step = Math.Max(1, (int)Math.Ceiling((double)S.Height / RowsMax));
            int n = (S.Height + step - 1) / step;
            Rows = new int[n];
            double[][] r = new double[n + 1][];
            r[0] = new double[S.Width];
            PointF res = b.Resolution;
            for (int x = 0; x < S.Width; x++)
                r[0][x] = AxisUnitMode_ == AxisUnitModes.Relative ? (double)x / S.Width : AxisUnitMode_ == AxisUnitModes.Length && res.X > 0 ? x / res.X * 0.0254 : x;
            for (int k = 0; k < n; k++)
            {
                int y = k * step;
                Rows[k] = y;
                r[k + 1] = new double[S.Width];
                for (int x = 0; x < S.Width; x++)
                {
                    ColorF c = b[x, y];
                    // G and B select their channels, and any other channel reads R. The value is
                    // mapped linearly into the range: with range 0..4095, a value of 0.5 gives
                    // 2047.5.
                    r[k + 1][x] = Min + (ColorChannel_ == ColorChannel.G ? c.G : ColorChannel_ == ColorChannel.B ? c.B : c.R) * Width;
                }
            }
            return r;
        }

        private void UpdateChart()
        {
            // Before load nothing is charted, so setting properties during construction does not
            // touch the chart.
            if (!Loaded && !UpdateChartWhenNotLoaded) return;
            try
            {
                int[] Rows;
                double[][] d = SurfaceData(out Rows);
                UnitNumberChartWinCtrl.DataSource_Clear();
                // d[0] holds the x positions, so the curves start at index 1 and take their row
                // label from Rows[k - 1].
                for (int k = 1; k < d.Length; k++)
                    UnitNumberChartWinCtrl.DataSource_Value("row " + Rows[k - 1], d[0], d[k]);
                UnitNumberChartWinCtrl.DataSource_Update();
            }
            catch (Exception e) { ExceptionRequest(GetType().Name + ".UpdateChart: Exception charting surface.", e); }
        }

        public Size ContentSize => ClientSize;
        public Size SizeFromContentSize(Size ContentSize) => SizeFromClientSize(ContentSize);
        /// <summary>
        /// The chart is refreshed first, because it may never have been built while the control was
        /// not loaded. The temporary bitmap is at least 1x1 so that a zero-sized control can still
        /// be drawn, and it is scaled into BitmapTargetBound.
        /// </summary>
        public void DrawContentToBitmap(Bitmap Bitmap, Rectangle BitmapTargetBound)
        {
            UpdateChart();
            using (Bitmap b = new Bitmap(Math.Max(1, Width), Math.Max(1, Height)))
            {
                DrawToBitmap(b, new Rectangle(Point.Empty, b.Size));
                using (Graphics g = Graphics.FromImage(Bitmap)) g.DrawImage(b, BitmapTargetBound);
            }
        }

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // The class version is written first, so readers can tell which layout follows. The
            // chart's state is nested under its own prefix, key "_3".
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            info.AddValue(prefix + 1.ToString(), (int)ColorChannel);
            info.AddValue(prefix + 2.ToString(), (int)AxisUnitMode);
            UnitNumberChartWinCtrl.GetObjectData(prefix + 3.ToString(), info, context);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // The version is read but not used, because only version 0 exists.
            info.GetInt32(prefix + 0.ToString());
            // Setting the channel and axis unit through their properties recharts, and the event
            // fires if the unit changed, before the chart's own state is restored.
            ColorChannel = (ColorChannel)info.GetInt32(prefix + 1.ToString());
            AxisUnitMode = (AxisUnitModes)info.GetInt32(prefix + 2.ToString());
            UnitNumberChartWinCtrl.SetObjectData(prefix + 3.ToString(), info, context);
        }
    }
}
