/*
 * Adds seeded noise of increasing strength to the registered client, compares each noisy copy with
 * the reference, and charts a comparison result per colour channel. Evaluate walks the working
 * points of NoiseRange and calls NoiseAdded with a new seed per point. It then runs the comparer
 * mapping and measures the noise actually present with NoiseEstimated, keeping each point's
 * results in a BitmapNoiseDataSet stored in Results. UpdateChart only reads Results, so changing
 * the function or the x axis redraws without comparing again, while changing the noise type
 * recomputes. Settings are persisted through numbered keys under the given prefix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Basics;
using Numerics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Noise analysis of the comparison: noise of increasing level is added to the registered
    /// client, and a comparison result (passing rate, ...) is charted against the added or the
    /// estimated noise.
    /// </summary>
    [DisplayName("Noise analysis")]
    public class BitmapManagedComparerNoiseWinCtrl : BitmapManagedComparerBaseWinCtrl
    {
        /// <summary>
        /// Written with the settings but read back and discarded on restore.
        /// </summary>
        private const int ClassVersion = 0;

        /// <summary>
        /// Results charted; the first ones have the values of
        /// <see cref="BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes"/>.
        /// </summary>
        public enum FunctionTypes
        {
            PassingRate = BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.PassingRate,
            Mean = BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.Mean,
            StdDev = BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.StdDev,
            FailingRate = BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRate,
            FailingRatePos = BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRatePos,
            FailingRateNeg = BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRateNeg,
            PassedPixels = BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.PassedPixels,
            FailedPixels = BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailedPixels,
            /// <summary>
            /// These two sit far above the shared values 0 to 7, so they never collide with a value
            /// taken from the other enum.
            /// </summary>
            NoiseAdded = 100,
            NoiseEstimated = 101,
        }

        /// <summary>
        /// The x axis: the noise added, or the noise estimated in the noisy client.
        /// </summary>
        public enum ParameterTypes
        {
            AddedNoise,
            EstimatedNoise,
        }

        public enum ImageTypes
        {
            Reference,
            Client,
            Client_Smoothed,
            Client_NoiseAdded,
            ComparisonMap,
            ComparisonMap_Smoothed,
            ComparisonMap_NoiseAdded,
            Noise_Client,
        }

        /// <summary>
        /// Distribution of the added noise (normal, or equal within ±√3 σ) and its reference:
        /// the maximum of the image (global) or the local value.
        /// </summary>
        public enum NoiseTypes
        {
            NormalDistributedGlobal,
            NormalDistributedLocal,
            EquiDistributedGlobal,
            EquiDistributedLocal,
        }

        public enum DisplayModes
        {
            None,
            Histogram,
            IsoMap,
            IsoMapAndHistogram,
        }

        /// <summary>
        /// The comparison of one noise level and the noise estimated in the noisy client.
        /// </summary>
        public class BitmapNoiseDataSet
        {
            public BitmapComparerData ComparisonData;
            /// <summary>
            /// Relative standard deviation of the added noise.
            /// </summary>
            public double NoiseRelativeMaxAdded;
            /// <summary>
            /// Estimated noise per colour channel, filled for R, G and B by Evaluate. Here it is
            /// relative to the image maximum; in NoiseLocal it is relative to the local mean.
            /// </summary>
            internal ArrayOfAnyType<ColorChannel, ArrayStatistics> NoiseGlobal = new ArrayOfAnyType<ColorChannel, ArrayStatistics>();
            internal ArrayOfAnyType<ColorChannel, ArrayStatistics> NoiseLocal = new ArrayOfAnyType<ColorChannel, ArrayStatistics>();

            /// <summary>
            /// Statistics of the estimated relative noise of a channel: relative to the image
            /// maximum (global) or to the local mean.
            /// </summary>
            public ArrayStatistics Noise(ColorChannel ColorChannel, bool Global)
            {
                return Global ? NoiseGlobal[ColorChannel] : NoiseLocal[ColorChannel];
            }
        }

        /// <summary>
        /// Convolution filters offered for smoothing: one instance of each filter type of this
        /// assembly that can be created without arguments.
        /// </summary>
        public static IBitmapFConvolution[] ConvolutionFilterAvailable =>
            typeof(IBitmapFConvolution).Assembly.GetTypes()
                .Where(tx => !tx.IsAbstract && typeof(IBitmapFConvolution).IsAssignableFrom(tx) && tx.GetConstructor(Type.EmptyTypes) != null)
                .Select(tx => Activator.CreateInstance(tx) as IBitmapFConvolution).ToArray();

        /// <summary>
        /// Holds one series per selected colour channel; cleared and refilled by UpdateChart.
        /// </summary>
        private UnitNumberChartWinCtrl unc_Chart;

        public BitmapManagedComparerNoiseWinCtrl()
        {
            unc_Chart = new UnitNumberChartWinCtrl();
            BaseControl bc_Panel = new BaseControl();
            bc_Panel.Controls_Add(unc_Chart);
            // Keeps the chart filling the panel whenever the panel is resized.
            bc_Panel.SizeChanged += (ss, ee) => unc_Chart.Size = bc_Panel.ClientSize;
            unc_Chart.ContextMenuStrip_Chart_Opening += unc_Chart_ContextMenuStrip_Chart_Opening;
            Assign(bc_Panel, unc_Chart.BaseControlLabelledChart);
            // Subscribed before Colors is set, so any ColorsChanged raised by that assignment
            // already redraws the chart.
            ColorsChanged += (ss, ee) => UpdateChart();
            Colors = ColorsRGB.Rxx;
        }

        #region Settings

        private NoiseTypes NoiseType_ = NoiseTypes.NormalDistributedLocal;
        public NoiseTypes NoiseType
        {
            get { return NoiseType_; }
            // The noise type changes the added noise itself, so the whole evaluation reruns unless
            // Pause is set. Assigning the current value does nothing.
            set { if (NoiseType_ == value) return; NoiseType_ = value; if (!Pause) UpdateData(); }
        }

        private FunctionTypes FunctionType_ = FunctionTypes.PassingRate;
        public FunctionTypes FunctionType
        {
            get { return FunctionType_; }
            // Only the plotted values change, so the chart is rebuilt from the stored Results
            // without comparing again.
            set { if (FunctionType_ == value) return; FunctionType_ = value; UpdateChart(); }
        }

        private ParameterTypes ParameterType_ = ParameterTypes.AddedNoise;
        public ParameterTypes ParameterType
        {
            get { return ParameterType_; }
            set { if (ParameterType_ == value) return; ParameterType_ = value; UpdateChart(); }
        }

        private DisplayModes DisplayMode_ = DisplayModes.None;
        public DisplayModes DisplayMode
        {
            get { return DisplayMode_; }
            set { DisplayMode_ = value; }
        }

        /// <summary>
        /// Range of the relative standard deviation of the added noise.
        /// </summary>
        public IRangeScalar NoiseRange { get; set; } = new RangeScalar(0.0, 0.05);
        /// <summary>
        /// Neither NoiseRange nor NoisePoints starts an evaluation; new values take effect at the
        /// next UpdateData. The defaults, 0 to 0.05 with 6 points, give the levels 0, 0.01, 0.02,
        /// 0.03, 0.04 and 0.05.
        /// </summary>
        public int NoisePoints { get; set; } = 6;

        #endregion

        #region Noise

        /// <summary>
        /// Copy of Bitmap with noise of relative standard deviation Level added (seeded, so the
        /// same settings give the same noise).
        /// </summary>
        public static IBitmapF NoiseAdded(IBitmapF Bitmap, double Level, NoiseTypes NoiseType, int Seed)
        {
            // The same seed, image size and level always give the same noise. Pixels are visited
            // in a fixed order (x outer, y inner), and the channels draw in the order R, G, B.
            Random rnd = new Random(Seed);
            bool normal = NoiseType == NoiseTypes.NormalDistributedGlobal || NoiseType == NoiseTypes.NormalDistributedLocal;
            // Global mode scales each channel's noise by that channel's image maximum; local mode
            // scales it by the pixel's own value. With level 0.02, a global maximum of 200 gives a
            // standard deviation of 4. In local mode a pixel of 50 gives 1, and a pixel of 0 stays
            // 0.
            bool global = NoiseType == NoiseTypes.NormalDistributedGlobal || NoiseType == NoiseTypes.EquiDistributedGlobal;
            Size S = Bitmap.Size;
            // Maxima start at 0, so negative values never raise them. A channel with no positive
            // value gets no global noise.
            float[] max = new float[3];
            if (global)
                for (int x = 0; x < S.Width; x++)
                    for (int y = 0; y < S.Height; y++)
                    {
                        ColorF c = Bitmap[x, y];
                        max[0] = Math.Max(max[0], c.R); max[1] = Math.Max(max[1], c.G); max[2] = Math.Max(max[2], c.B);
                    }
            // The normal case is the Box–Muller transform, using two uniform draws per sample; 1 -
            // NextDouble keeps the logarithm's argument in (0, 1], so it never sees 0. The uniform
            // case spans ±√3, which also has unit standard deviation, so in both cases Level is
            // the relative standard deviation.
            Func<double> r = normal
                ? (Func<double>)(() => Math.Sqrt(-2 * Math.Log(1 - rnd.NextDouble())) * Math.Cos(2 * Math.PI * rnd.NextDouble()))
                : () => (2 * rnd.NextDouble() - 1) * Math.Sqrt(3);
            // A new image of the same size and resolution; the source is only read. Alpha is
            // copied unchanged and results are not clamped, so noisy values can fall below 0 or
            // exceed the maximum.
            IBitmapF To = new BitmapFloatARGB(S, Bitmap.Resolution);
            for (int x = 0; x < S.Width; x++)
                for (int y = 0; y < S.Height; y++)
                {
                    ColorF c = Bitmap[x, y];
                    To[x, y] = ColorF.FromArgb(c.A,
                        (float)(c.R + Level * (global ? max[0] : c.R) * r()),
                        (float)(c.G + Level * (global ? max[1] : c.G) * r()),
                        (float)(c.B + Level * (global ? max[2] : c.B) * r()));
                }
            return To;
        }

        /// <summary>
        /// Statistics of the relative noise of a channel, estimated from the difference of each
        /// pixel to the mean of its 3×3 neighbourhood, relative to the image maximum (global) or
        /// to that mean (local).
        /// </summary>
        public static ArrayStatistics NoiseEstimated(IBitmapF Bitmap, ColorChannel ColorChannel, bool Global)
        {
            Size S = Bitmap.Size;
            // Any channel other than G or B reads R.
            Func<int, int, float> v = (x, y) => { ColorF c = Bitmap[x, y]; return ColorChannel == ColorChannel.G ? c.G : ColorChannel == ColorChannel.B ? c.B : c.R; };
            double max = 0;
            // As in NoiseAdded, the maximum starts at 0, so a channel without positive values has
            // maximum 0.
            for (int x = 0; x < S.Width; x++) for (int y = 0; y < S.Height; y++) max = Math.Max(max, v(x, y));
            List<double> n = new List<double>();
            // Border pixels lack a full 3×3 neighbourhood and are skipped. An image less than 3
            // pixels wide or high gives no samples at all.
            for (int x = 1; x + 1 < S.Width; x++)
                for (int y = 1; y + 1 < S.Height; y++)
                {
                    double m = 0;
                    for (int i = -1; i <= 1; i++) for (int j = -1; j <= 1; j++) m += v(x + i, y + j);
                    m /= 9;
                    // A zero reference is skipped rather than divided by. In global mode every
                    // sample is dropped when the channel maximum is 0; in local mode only pixels
                    // whose neighbourhood mean is 0 are dropped.
                    double reference = Global ? max : m;
                    // The mean contains the pixel itself: the factor 9/8 makes the difference an
                    // estimate of the pixel's own deviation.
                    if (reference != 0) n.Add((v(x, y) - m) * 9.0 / 8.0 / reference);
                }
            return n.ToArray().Statistics();
        }

        /// <summary>
        /// One data set per working point of <see cref="NoiseRange"/>.
        /// </summary>
        public BitmapNoiseDataSet[] Evaluate()
        {
            List<BitmapNoiseDataSet> r = new List<BitmapNoiseDataSet>();
            // Without a mapping, or with an empty reference or client, the result is an empty
            // array, which UpdateChart shows as an empty chart.
            if (BitmapComparerMapping == null || Reference.IsNullOrEmpty() || ClientRegistered.IsNullOrEmpty()) return r.ToArray();
            ArrayOfAnyType<ColorChannel, IRangeScalar> ReferenceRange = Reference.ImageContext.ImageInfo.Range;
            ArrayOfAnyType<ColorChannel, IRangeScalar> ClientRange = ClientRegistered.ImageContext.ImageInfo.Range;
            // Pre-incremented for each point, so the points use seeds 1, 2, 3, and so on. Each
            // level gets its own noise, and a rerun with the same settings repeats it exactly.
            int seed = 0;
            // Ascending, bounds included. Level 0 multiplies the noise by zero and yields an
            // unchanged copy of the client.
            foreach (double p in BitmapManagedComparerPassingRateVsParameterWinCtrl.WorkingSequence(NoiseRange, NoisePoints, true, true))
            {
                IBitmapF Client = NoiseAdded(ClientRegistered.BitmapF, p, NoiseType, ++seed);
                BitmapComparerData d = BitmapComparerMapping.Map(Reference.BitmapF, ReferenceRange, Client, ClientRange, Reference_Frame, null);
                // A point whose mapping yields no data is dropped, so Results can hold fewer
                // entries than NoisePoints.
                if (d == null) continue;
                d.ComparisonNoiseRelativeAdded = p;
                BitmapNoiseDataSet ds = new BitmapNoiseDataSet { ComparisonData = d, NoiseRelativeMaxAdded = p };
                // Both the global and the local estimate are stored for R, G and B whatever the
                // noise type, so the chart can read either one without another pass.
                foreach (ColorChannel cc in new ColorChannel[] { ColorChannel.R, ColorChannel.G, ColorChannel.B })
                {
                    ds.NoiseGlobal[cc] = NoiseEstimated(Client, cc, true);
                    ds.NoiseLocal[cc] = NoiseEstimated(Client, cc, false);
                }
                r.Add(ds);
            }
            return r.ToArray();
        }

        public BitmapNoiseDataSet[] Results { get; private set; }

        protected override void UpdateData()
        {
            try
            {
                // If Evaluate throws, the assignment does not happen: Results keeps its previous
                // value, the chart is not redrawn, and the exception goes to ExceptionRequest.
                Results = Evaluate();
                UpdateChart();
            }
            catch (Exception e) { ExceptionRequest(GetType().Name + ".UpdateData: Exception in noise analysis.", e); }
        }

        /// <summary>
        /// Decides whether the chart reads the global or the local noise estimate, matching the
        /// reference used when the noise was added.
        /// </summary>
        private bool NoiseIsGlobal => NoiseType_ == NoiseTypes.NormalDistributedGlobal || NoiseType_ == NoiseTypes.EquiDistributedGlobal;

        private void UpdateChart()
        {
            // The chart is cleared first and updated at the end even without results, so old
            // series never stay visible.
            unc_Chart.DataSource_Clear();
            if (Results.LengthSafe() > 0)
                foreach (ColorChannel cc in ClassExtensions.ToColorChannels(Colors))
                {
                    ColorChannel ccx = cc;
                    // x is either the added level, which is the same for all channels, or the
                    // standard deviation of the noise estimated in this channel.
                    double[] x = Results.Convert(dsx => ParameterType_ == ParameterTypes.AddedNoise ? dsx.NoiseRelativeMaxAdded : dsx.Noise(ccx, NoiseIsGlobal).StdDev);
                    double[] y = Results.Convert(dsx => FunctionType_.ValueGet(dsx, ccx, NoiseIsGlobal, ArrayStatistics.DataTypes.StdDev));
                    unc_Chart.DataSource_Value(ccx.DisplayName(), x, y);
                }
            unc_Chart.DataSource_Update();
        }

        private void unc_Chart_ContextMenuStrip_Chart_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip)?.Items;
            if (tsic == null) return;
            // Items are inserted at the top of the chart's context menu, noise types first and
            // then x-axis types, each checked when it is the current choice. Choosing a noise type
            // re-evaluates; choosing an axis only redraws.
            int pos = 0;
            foreach (NoiseTypes n in Enum.GetValues(typeof(NoiseTypes)))
            {
                NoiseTypes nx = n;
                tsic.Insert(pos++, ToolStripMenuItemNew(nx.ToIconBitmap(ToolStripMenuItemIconSize), nx.DisplayName(), (ss, ee) => NoiseType = nx, NoiseType == nx, true, nx.Description()));
            }
            foreach (ParameterTypes p in Enum.GetValues(typeof(ParameterTypes)))
            {
                ParameterTypes px = p;
                tsic.Insert(pos++, ToolStripMenuItemNew(px.ToIconBitmap(ToolStripMenuItemIconSize), px.DisplayName(), (ss, ee) => ParameterType = px, ParameterType == px, true, px.Description()));
            }
        }

        #endregion

        #region IRecurSerializable

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            info.AddValue(prefix + 1.ToString(), ClassVersion);
            // Enums are stored as integers, so the numeric values of their members must stay
            // stable for saved settings to load.
            info.AddValue(prefix + 2.ToString(), (int)NoiseType);
            info.AddValue(prefix + 3.ToString(), (int)FunctionType);
            info.AddValue(prefix + 4.ToString(), (int)ParameterType);
            info.AddValue(prefix + 5.ToString(), NoiseRange);
            info.AddValue(prefix + 6.ToString(), NoisePoints);
            unc_Chart.GetObjectData(prefix + 7.ToString(), info, context);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            // The version is read to consume its key; its value is not used.
            info.GetInt32(prefix + 1.ToString());
            NoiseType = (NoiseTypes)info.GetInt32(prefix + 2.ToString());
            FunctionType = (FunctionTypes)info.GetInt32(prefix + 3.ToString());
            ParameterType = (ParameterTypes)info.GetInt32(prefix + 4.ToString());
            // A missing range, or a stored value that is not a range, falls back to the default 0
            // to 0.05.
            NoiseRange = info.GetValue(prefix + 5.ToString(), typeof(IRangeScalar)) as IRangeScalar ?? new RangeScalar(0.0, 0.05);
            NoisePoints = info.GetInt32(prefix + 6.ToString());
            unc_Chart.SetObjectData(prefix + 7.ToString(), info, context);
        }

        #endregion
    }
}
