/*
 * Builds and charts area histograms for a set of images: for each image and selected colour
 * channel, the share of pixels whose value falls into each of a fixed number of equal-width
 * clusters. Setting the images, channels, mode or cluster count calls UpdateDataNow unless Pause
 * is set. UpdateDataNow calls HistogramData, which reads every pixel through Values, picks one
 * common value range, bins and normalises, and returns the cluster centres plus one series per
 * image and channel. UpdateDataNow then hands each series, with a label, to the embedded chart.
 * Modes, fixed range and cluster count are saved and restored through the recursive serialization
 * methods; images and channels are not.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Area histograms of several images (the first is the reference): per image and colour
    /// channel, the fraction of the image area whose values fall into each value cluster,
    /// differential or cumulative.
    /// </summary>
    public class BitmapManagedArrayAreaHistorgramWinCtrl : BaseControl, IRecurSerializable, IPausable, IGraphicsContentControl
    {
        /// <summary>
        /// Written under key 0 by GetObjectData; SetObjectData reads it back but does not act on
        /// it.
        /// </summary>
        private const int ClassVersion = 0;

        public enum HistogramModes
        {
            DifferentialPerImage,
            DifferentialPerReference,
            CumulativeIncreasing,
            CumulativeDecreasing,
        }

        public enum RangeModes
        {
            AutoRangeEnvelope,
            AutoRangeIntersection,
            FixedRange,
        }

        private UnitNumberChartWinCtrl unc_Chart;

        public BitmapManagedArrayAreaHistorgramWinCtrl()
        {
            unc_Chart = new UnitNumberChartWinCtrl();
            ButtonBarWinCtrl = new ControlArrayWinCtrl(Orientation.Horizontal, new Control[0]);
            unc_Chart.BaseControlLabelledChart.LabelCounterControl = ButtonBarWinCtrl;
            Controls_Add(unc_Chart);
            // Keeps the chart filling the client area on every resize.
            SizeChanged += (ss, ee) => unc_Chart.Size = ClientSize;
            unc_Chart.ContextMenuStrip_Chart_Opening += unc_Chart_ContextMenuStrip_Chart_Opening;
        }

        #region Data

        private BitmapManaged[] BitmapManagedArray_;
        /// <summary>
        /// The images; the first is the reference.
        /// </summary>
        public BitmapManaged[] BitmapManagedArray
        {
            get { return BitmapManagedArray_; }
            // Any assignment, even of the same array, recomputes unless paused.
            set { BitmapManagedArray_ = value; if (!Pause) UpdateDataNow(); }
        }

        private ArrayReadOnlyScalar<ColorChannel> Colors_ = new ColorChannel[] { ColorChannel.R };
        public ArrayReadOnlyScalar<ColorChannel> Colors
        {
            get { return Colors_; }
            set
            {
                // A null channel list becomes an empty one, for which HistogramData returns no
                // series and the chart is cleared.
                if (value == null) value = new ColorChannel[0];
                Colors_ = value;
                ColorsChanged?.Invoke(this, EventArgs.Empty);
                if (!Pause) UpdateDataNow();
            }
        }
        public event EventHandler ColorsChanged;

        private HistogramModes HistogramMode_ = HistogramModes.DifferentialPerImage;
        public HistogramModes HistogramMode
        {
            get { return HistogramMode_; }
            // Unlike the images and channels, assigning the current mode returns early and does
            // not recompute.
            set { if (HistogramMode_ == value) return; HistogramMode_ = value; if (!Pause) UpdateDataNow(); }
        }

        private RangeModes RangeMode_ = RangeModes.AutoRangeEnvelope;
        public RangeModes RangeMode
        {
            get { return RangeMode_; }
            set { if (RangeMode_ == value) return; RangeMode_ = value; if (!Pause) UpdateDataNow(); }
        }

        /// <summary>
        /// Value range of <see cref="RangeModes.FixedRange"/>.
        /// </summary>
        public IRangeScalar FixedRange { get; set; } = RangeScalar.Zero2One;

        private int NumberOfClusters_ = 50;
        public int NumberOfClusters
        {
            get { return NumberOfClusters_; }
            // Values below 1 are raised to 1, so the cluster width division and the centre array
            // always have at least one cluster.
            set { NumberOfClusters_ = Math.Max(1, value); if (!Pause) UpdateDataNow(); }
        }

        /// <summary>
        /// Values (in the units of the image value range) of a channel of an image.
        /// </summary>
        private static double[] Values(BitmapManaged bm, ColorChannel cc)
        {
            IBitmapF b = bm.BitmapF;
            IRangeScalar rs = bm.ImageContext.ImageInfo.Range != null ? bm.ImageContext.ImageInfo.Range[cc] : null;
            // Maps the stored channel value into the image's value range as Min + value × (Max −
            // Min); with range 10..20 a stored 0.25 becomes 12.5. Without a range the stored value
            // passes through unchanged.
            double Min = rs != null ? rs.Min : 0, Width = rs != null ? rs.Max - rs.Min : 1;
            Size S = b.Size;
            double[] v = new double[S.Width * S.Height];
            int k = 0;
            for (int y = 0; y < S.Height; y++)
                for (int x = 0; x < S.Width; x++)
                {
                    ColorF c = b[x, y];
                    // Any channel other than G or B reads the red component.
                    v[k++] = Min + (cc == ColorChannel.G ? c.G : cc == ColorChannel.B ? c.B : c.R) * Width;
                }
            return v;
        }

        /// <summary>
        /// Cluster centres [0] and, per image and channel, the area fractions [1..] (in the
        /// order images × channels).
        /// </summary>
        public double[][] HistogramData()
        {
            // Null or empty images are dropped, so index 0 is the first remaining image, which
            // acts as the reference.
            BitmapManaged[] bms = BitmapManagedArray_.LengthSafe() > 0 ? BitmapManagedArray_.Filter(bmx => bmx.IsNotNullOrEmpty()) : new BitmapManaged[0];
            ColorChannel[] cc = ~Colors_;
            if (bms.Length == 0 || cc.Length == 0) return new double[0][];
            double[][][] v = bms.Convert(bmx => cc.Convert(ccx => Values(bmx, ccx)));
            // lo/hi collect the envelope (smallest minimum, largest maximum over all images) and
            // loI/hiI the intersection (largest minimum, smallest maximum); each image's extremes
            // span all its selected channels.
            double lo = double.MaxValue, hi = double.MinValue, loI = double.MinValue, hiI = double.MaxValue;
            foreach (double[][] vi in v)
            {
                double l = double.MaxValue, h = double.MinValue;
                foreach (double[] vc in vi) foreach (double d in vc) { l = Math.Min(l, d); h = Math.Max(h, d); }
                lo = Math.Min(lo, l); hi = Math.Max(hi, h); loI = Math.Max(loI, l); hiI = Math.Min(hiI, h);
            }
            // Example: image A spans 0..5 and B spans 2..8, so the envelope is 0..8 and the
            // intersection 2..5; if the intersection is empty (loI not below hiI), the envelope is
            // used instead.
            IRangeScalar R = RangeMode == RangeModes.FixedRange ? FixedRange : RangeMode == RangeModes.AutoRangeIntersection && loI < hiI ? new RangeScalar(loI, hiI) : new RangeScalar(lo, hi);
            int n = NumberOfClusters_;
            // If every value is equal, the range width is 0 and clusters of width 1 starting at
            // the range minimum are used, so the division stays finite.
            double w = R.Width > 0 ? R.Width / n : 1;
            double[][] r = new double[1 + v.Length * cc.Length][];
            r[0] = new double[n];
            // Centres sit half a cluster in; for range 0..1 with 50 clusters, w is 0.02 and the
            // first centre is 0.01.
            for (int i = 0; i < n; i++) r[0][i] = R.Min + (i + 0.5) * w;
            // Pixel count of the reference image, the common denominator in
            // DifferentialPerReference.
            double RefPixels = v[0][0].Length;
            for (int b = 0; b < v.Length; b++)
                for (int c = 0; c < cc.Length; c++)
                {
                    double[] count = new double[n];
                    foreach (double d in v[b][c])
                    {
                        // For range 0..1 and w 0.02, a value of 0.31 gives floor(15.5) = 15.
                        int i = (int)Math.Floor((d - R.Min) / w);
                        // A value exactly at the range maximum would land one past the last
                        // cluster; it is folded into the last one.
                        if (i == n && d <= R.Max) i = n - 1;
                        // Values outside the range, possible with the intersection or a fixed
                        // range, are not counted, so an image's fractions can sum to less than 1.
                        if (i >= 0 && i < n) count[i]++;
                    }
                    // In DifferentialPerReference every image is divided by the reference's pixel
                    // count, so a larger image can total more than 1; the other modes divide by
                    // the image's own count.
                    double norm = HistogramMode == HistogramModes.DifferentialPerReference ? RefPixels : v[b][c].Length;
                    double acc = 0;
                    double[] y = new double[n];
                    for (int i = 0; i < n; i++)
                    {
                        double p = norm > 0 ? count[i] / norm : 0;
                        acc += p;
                        // 1 − acc + p is the share at or above cluster i. For fractions 0.2, 0.5,
                        // 0.3, increasing gives 0.2, 0.7, 1.0 and decreasing gives 1.0, 0.8, 0.3.
                        y[i] = HistogramMode == HistogramModes.CumulativeIncreasing ? acc : HistogramMode == HistogramModes.CumulativeDecreasing ? 1 - acc + p : p;
                    }
                    // Series are laid out image by image with channels inner; with two channels,
                    // image 1 channel 0 lands at index 3.
                    r[1 + b * cc.Length + c] = y;
                }
            return r;
        }

        /// <summary>
        /// Recomputes and charts the histograms.
        /// </summary>
        public void UpdateDataNow()
        {
            try
            {
                double[][] d = HistogramData();
                unc_Chart.DataSource_Clear();
                // With no data the chart is still updated, so it shows the cleared state.
                if (d.Length == 0) { unc_Chart.DataSource_Update(); return; }
                ColorChannel[] cc = ~Colors_;
                BitmapManaged[] bms = BitmapManagedArray_.Filter(bmx => bmx.IsNotNullOrEmpty());
                for (int k = 1; k < d.Length; k++)
                {
                    // Reverses the layout of HistogramData: with two channels, k = 3 gives image
                    // 1, channel 0.
                    int b = (k - 1) / cc.Length, c = (k - 1) % cc.Length;
                    // The first image is labelled "reference" whatever its name.
                    unc_Chart.DataSource_Value((b == 0 ? "reference" : bms[b].Name) + " " + cc[c].DisplayName(), d[0], d[k]);
                }
                unc_Chart.DataSource_Update();
            }
            catch (Exception e) { ExceptionRequest(GetType().Name + ".UpdateDataNow: Exception computing area histograms.", e); }
        }

        #endregion

        #region Chart

        public BaseControlLabelled BaseControlLabelledChart => unc_Chart.BaseControlLabelledChart;
        public ControlArrayWinCtrl ButtonBarWinCtrl { get; private set; }

        public event CancelEventHandler ContextMenuStrip_Chart_Opening;

        private void unc_Chart_ContextMenuStrip_Chart_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip)?.Items;
            if (tsic != null)
            {
                foreach (HistogramModes m in Enum.GetValues(typeof(HistogramModes)))
                {
                    HistogramModes mx = m;
                    // Adds one item per histogram mode each time the menu opens, checked for the
                    // current mode; mx is a per-iteration copy, so each click handler sets its own
                    // mode.
                    tsic.Add(ToolStripMenuItemNew(mx.ToIconBitmap(ToolStripMenuItemIconSize), mx.DisplayName(), (ss, ee) => HistogramMode = mx, HistogramMode == mx, true, mx.Description()));
                }
            }
            // Forwards the event after the mode items are added, so owners can append their own
            // items.
            ContextMenuStrip_Chart_Opening?.Invoke(sender, e);
        }

        public Size ContentSize => ClientSize;
        public Size SizeFromContentSize(Size ContentSize) => SizeFromClientSize(ContentSize);
        public void DrawContentToBitmap(Bitmap Bitmap, Rectangle BitmapTargetBound)
        {
            // Renders the whole control at its current size, at least 1×1 since a Bitmap cannot
            // have zero size, then scales that image into the target rectangle of the given
            // bitmap.
            using (Bitmap b = new Bitmap(Math.Max(1, Width), Math.Max(1, Height)))
            {
                DrawToBitmap(b, new Rectangle(Point.Empty, b.Size));
                using (Graphics g = Graphics.FromImage(Bitmap)) g.DrawImage(b, BitmapTargetBound);
            }
        }

        #endregion

        #region IPausable

        private bool Pause_ = false;
        public bool Pause
        {
            get { return Pause_; }
            // Only a real change raises PauseChanged; leaving pause recomputes once, so changes
            // made while paused show up.
            set { if (Pause_ == value) return; Pause_ = value; PauseChanged?.Invoke(this, EventArgs.Empty); if (!Pause_) UpdateDataNow(); }
        }
        public event EventHandler PauseChanged;

        #endregion

        #region IRecurSerializable

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // Keys are the prefix plus "_" and an index 0..5, with the chart state nested under
            // index 5; SetObjectData reads the same indices with the same meaning.
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            info.AddValue(prefix + 1.ToString(), (int)HistogramMode);
            info.AddValue(prefix + 2.ToString(), (int)RangeMode);
            info.AddValue(prefix + 3.ToString(), FixedRange);
            info.AddValue(prefix + 4.ToString(), NumberOfClusters);
            unc_Chart.GetObjectData(prefix + 5.ToString(), info, context);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + 0.ToString());
            // Each value is restored through its property setter, so unless paused a recompute can
            // run after each step.
            HistogramMode = (HistogramModes)info.GetInt32(prefix + 1.ToString());
            RangeMode = (RangeModes)info.GetInt32(prefix + 2.ToString());
            // A null or non-range value falls back to the 0..1 range.
            FixedRange = info.GetValue(prefix + 3.ToString(), typeof(IRangeScalar)) as IRangeScalar ?? RangeScalar.Zero2One;
            NumberOfClusters = info.GetInt32(prefix + 4.ToString());
            unc_Chart.SetObjectData(prefix + 5.ToString(), info, context);
        }

        #endregion
    }
}
