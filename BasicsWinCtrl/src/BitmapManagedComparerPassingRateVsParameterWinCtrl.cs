/*
 * Charts a comparison result per colour channel against one parameter stepped over a range.
 * Evaluate clones the comparer mapping. For each working point from WorkingSequence it either adds
 * noise to a copy of the registered client or writes the value into the clone's parameter. It then
 * runs the comparison and tags the result with a ParameterData. UpdateChart reads the x values
 * back from those tags and the y values from the results. Changing the function therefore only
 * redraws, while changing the parameter, range or point count reruns Evaluate unless Pause is set.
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
    /// Chart of a result of the comparison (passing rate, mean, ...) as function of a parameter
    /// varied over a range (tolerance, distance, thresholds, added client noise).
    /// </summary>
    [DisplayName("Passing rate vs parameter")]
    public class BitmapManagedComparerPassingRateVsParameterWinCtrl : BitmapManagedComparerBaseWinCtrl
    {
        /// <summary>
        /// Written with the settings but read back and discarded on restore.
        /// </summary>
        private const int ClassVersion = 0;

        /// <summary>
        /// Results of a comparison that can be charted.
        /// </summary>
        public enum FunctionTypes
        {
            /// <summary>
            /// The noise analysis view reuses these numeric values 0 to 7 in its own function enum,
            /// so they must not change.
            /// </summary>
            PassingRate,
            Mean,
            StdDev,
            FailingRate,
            FailingRatePos,
            FailingRateNeg,
            PassedPixels,
            FailedPixels,
        }

        /// <summary>
        /// Varied parameters; the values match <see cref="BitmapManagedComparerSensitivityData.SensitivityDependencyTypes"/>.
        /// </summary>
        public enum ParameterTypes
        {
            /// <summary>
            /// Persisted as integers and matched to the sensitivity dependency types, so these
            /// values must not be renumbered.
            /// </summary>
            undefined = -1,
            Tolerance = 0,
            Distance = 1,
            ReferenceMappingRangeAbsoluteMin = 2,
            ReferenceMappingRangeRelativeMin = 3,
            ReferenceResolution = 4,
            ClientNoiseAbsolute = 5,
            ClientNoiseRelative = 6,
            ClientResolution = 7,
            ClientSmoothing = 8,
            ReferenceMappedValueAbsolute = 9,
            ReferenceMappedValueRelative = 10,
        }

        /// <summary>
        /// Which parameter a comparison result was made with (kept in <see cref="BitmapComparerData.Tag"/>).
        /// </summary>
        public struct ParameterData
        {
            /// <summary>
            /// UpdateChart unboxes every result's Tag as this struct, so a result without it would
            /// make that cast throw.
            /// </summary>
            public ParameterTypes ParameterType;
            public double Value;
        }

        /// <summary>
        /// Points equidistant in Range (with or without its bounds). Not ordered: coarse to
        /// fine (the bounds, then the middle, then the quarters, ...), so that a run that is
        /// stopped early still spans the range.
        /// </summary>
        public static double[] WorkingSequence(IRangeScalar Range, int Points, bool includeBounds, bool Ordered)
        {
            // Any count below 1 is treated as 1.
            Points = Math.Max(1, Points);
            double[] v = new double[Points];
            for (int i = 0; i < Points; i++)
            {
                // With bounds the fractions are i/(Points-1), and a single point sits in the
                // middle. Without bounds each point is the centre of one of Points equal cells: 4
                // points in 0..1 give 0.125, 0.375, 0.625 and 0.875.
                double f = includeBounds ? (Points > 1 ? (double)i / (Points - 1) : 0.5) : (i + 0.5) / Points;
                v[i] = Range.Min + f * (Range.Max - Range.Min);
            }
            // Ascending order is returned when requested, and also for at most two points, where
            // reordering would change nothing.
            if (Ordered || Points <= 2) return v;
            List<int> order = new List<int> { 0, Points - 1 };
            bool[] used = new bool[Points];
            used[0] = used[Points - 1] = true;
            // Each pass halves the step and takes the unused indices at its midpoints; for 9
            // points the order is 0, 8, 4, 2, 6, 1, 3, 5, 7. The step never drops below 1, and a
            // pass at step 1 visits every index, so the loop ends.
            for (int step = Points - 1; order.Count < Points; step = Math.Max(1, step / 2))
                for (int i = step / 2; i < Points; i += Math.Max(1, step))
                    if (!used[i]) { used[i] = true; order.Add(i); }
            return order.ConvertAll(ix => v[ix]).ToArray();
        }

        private UnitNumberChartWinCtrl unc_Chart;
        private BaseControl bc_Panel;

        public BitmapManagedComparerPassingRateVsParameterWinCtrl()
        {
            unc_Chart = new UnitNumberChartWinCtrl();
            bc_Panel = new BaseControl();
            bc_Panel.Controls_Add(unc_Chart);
            bc_Panel.SizeChanged += (ss, ee) => unc_Chart.Size = bc_Panel.ClientSize;
            unc_Chart.ContextMenuStrip_Chart_Opening += unc_Chart_ContextMenuStrip_Chart_Opening;
            // Colour changes redraw from the stored results without re-evaluating.
            ColorsChanged += (ss, ee) => UpdateChart();
            Assign(bc_Panel, unc_Chart.BaseControlLabelledChart);
            Colors = ColorsRGB.Rxx;
        }

        #region Settings

        private ParameterTypes ParameterType_ = ParameterTypes.Tolerance;
        public ParameterTypes ParameterType
        {
            get { return ParameterType_; }
            // A new parameter always replaces the range with its default. The range setter then
            // clears Results and re-evaluates unless Pause is set.
            set { if (ParameterType_ == value) return; ParameterType_ = value; ParameterRange = ParameterRangeDefault(value); }
        }

        private FunctionTypes FunctionType_ = FunctionTypes.PassingRate;
        public FunctionTypes FunctionType
        {
            get { return FunctionType_; }
            // Only the plotted values change, so the chart is rebuilt from the stored Results.
            set { if (FunctionType_ == value) return; FunctionType_ = value; UpdateChart(); }
        }

        private IRangeScalar ParameterRange_ = new RangeScalar(0.01, 0.05);
        public IRangeScalar ParameterRange
        {
            get { return ParameterRange_; }
            // There is no equality check: every assignment clears Results and, unless Pause is
            // set, re-evaluates. Null stands for the default of the current parameter. While
            // paused, Results stays null, and the next chart update shows an empty chart.
            set { ParameterRange_ = value ?? ParameterRangeDefault(ParameterType); Results = null; if (!Pause) UpdateData(); }
        }

        private int ParameterPoints_ = 9;
        public int ParameterPoints
        {
            get { return ParameterPoints_; }
            // Values below 2 are stored as 2, so 0 and 1 both become 2. Assigning the stored count
            // again does nothing.
            set { value = Math.Max(2, value); if (ParameterPoints_ == value) return; ParameterPoints_ = value; Results = null; if (!Pause) UpdateData(); }
        }

        private static IRangeScalar ParameterRangeDefault(ParameterTypes Type)
        {
            // Relative parameters get a range inside 0..1 that keeps clear of its ends. Every type
            // not listed here, tolerance included, gets 0.01 to 0.05.
            switch (Type)
            {
                case ParameterTypes.Distance: return new RangeScalar(0.0005, 0.004);
                case ParameterTypes.ClientNoiseAbsolute:
                case ParameterTypes.ClientNoiseRelative: return new RangeScalar(0.0, 0.05);
                case ParameterTypes.ReferenceMappingRangeRelativeMin:
                case ParameterTypes.ReferenceMappedValueRelative: return new RangeScalar(0.05, 0.95);
                default: return new RangeScalar(0.01, 0.05);
            }
        }

        #endregion

        #region Evaluation

        /// <summary>
        /// The comparisons of the current images, one per working point of the parameter range;
        /// each result carries its <see cref="ParameterData"/> in Tag. Parameters of the images
        /// other than the added noise are not varied here (empty result).
        /// </summary>
        public BitmapComparerData[] Evaluate()
        {
            List<BitmapComparerData> r = new List<BitmapComparerData>();
            // Without a mapping, or with an empty reference or client, the result is an empty
            // array.
            if (BitmapComparerMapping == null || Reference.IsNullOrEmpty() || ClientRegistered.IsNullOrEmpty()) return r.ToArray();
            switch (ParameterType)
            {
                // These types are not stepped here, so they are reported through ExceptionRequest
                // and produce no results.
                case ParameterTypes.ReferenceResolution:
                case ParameterTypes.ClientResolution:
                case ParameterTypes.ClientSmoothing:
                case ParameterTypes.undefined:
                    ExceptionRequest(GetType().Name + ".Evaluate: Parameter '" + ParameterType.DisplayName(null) + "' is not varied in this view.");
                    return r.ToArray();
            }
            // The stepped values are written into this clone, so the mapping in
            // BitmapComparerMapping keeps its own parameter values.
            IBitmapComparerMapping Mapping = BitmapComparerMapping.Clone() as IBitmapComparerMapping;
            if (!ParameterType.IsValidParameter(Mapping.Parameter))
            {
                ExceptionRequest(GetType().Name + ".Evaluate: Parameter '" + ParameterType.DisplayName(null) + "' does not apply to the comparison '" + Mapping.DisplayName + "'.");
                return r.ToArray();
            }
            ArrayOfAnyType<ColorChannel, IRangeScalar> ReferenceRange = Reference.ImageContext.ImageInfo.Range;
            ArrayOfAnyType<ColorChannel, IRangeScalar> ClientRange = ClientRegistered.ImageContext.ImageInfo.Range;
            // The reference's R-channel range is handed to ParameterSet as the full range. It is
            // null when the reference has no ranges.
            IRangeScalar FullRange = ReferenceRange != null ? ReferenceRange[ColorChannel.R] : null;
            foreach (double v in WorkingSequence(ParameterRange, ParameterPoints, true, true))
            {
                // Every point starts from the unchanged registered client, so noise from earlier
                // points never accumulates.
                IBitmapF Client = ClientRegistered.BitmapF;
                double NoiseAdded = 0;
                if (ParameterType == ParameterTypes.ClientNoiseAbsolute || ParameterType == ParameterTypes.ClientNoiseRelative)
                {
                    // Noise is added to a copy, so the registered client itself stays unchanged.
                    Client = Client.CloneSmart();
                    if (ParameterType == ParameterTypes.ClientNoiseAbsolute) Client.AddNoiseAbsolute(v.ToFloat());
                    else Client.AddNoiseRelative(v.ToFloat());
                    NoiseAdded = v;
                }
                else ParameterType.ParameterSet(Mapping.Parameter, null, v, FullRange);
                // Each point overwrites the same parameter of the clone before mapping, so the
                // previous point's value is replaced.
                BitmapComparerData d = Mapping.Map(Reference.BitmapF, ReferenceRange, Client, ClientRange, Reference_Frame, null);
                // Points without comparison data are dropped, so Results can be shorter than
                // ParameterPoints.
                if (d == null) continue;
                // Zero for every parameter other than the two client noise types.
                d.ComparisonNoiseRelativeAdded = NoiseAdded;
                d.Tag = new ParameterData { ParameterType = ParameterType, Value = v };
                r.Add(d);
            }
            return r.ToArray();
        }

        /// <summary>
        /// Results of the last evaluation.
        /// </summary>
        public BitmapComparerData[] Results { get; private set; }

        protected override void UpdateData()
        {
            try
            {
                Results = Evaluate();
                UpdateChart();
            }
            catch (Exception e) { ExceptionRequest(GetType().Name + ".UpdateData: Exception evaluating comparisons.", e); }
        }

        private void UpdateChart()
        {
            // Null Results means no evaluation has run since the last range or point change. The
            // chart is then cleared instead of reading tags.
            if (Results == null) { unc_Chart.DataSource_Clear(); return; }
            double[] x = Results.Convert(dx => ((ParameterData)dx.Tag).Value);
            // The units of both axes depend on the current mapping's parameter, or on none when no
            // mapping is set.
            IUnitId uy = FunctionType.ToUnitId(BitmapComparerMapping != null ? BitmapComparerMapping.Parameter : null);
            IUnitId ux = ParameterType.ToUnitId(BitmapComparerMapping != null ? BitmapComparerMapping.Parameter : null);
            unc_Chart.DataSource_Clear();
            // The title is the results' display name, or "no data" when there are none. The
            // function name is resolved for the mapping type of the first result.
            unc_Chart.DataSource_Label(Results.LengthSafe() > 0 ? Results.DisplayName(UnitSystem, ClientUnregistered) : "no data", UnitSystem[ux], UnitSystem[uy], ParameterType.DisplayName(null), FunctionType.DisplayName(Results.LengthSafe() > 0 ? Results[0].BitmapComparerMappingType : null), "x", "y");
            foreach (ColorChannel cc in ClassExtensions.ToColorChannels(Colors))
            {
                ColorChannel ccx = cc;
                unc_Chart.DataSource_Value(ccx.DisplayName(), x, Results.Convert(dx => FunctionType.ValueGet(dx, ccx)));
            }
            unc_Chart.DataSource_Update();
        }

        private void unc_Chart_ContextMenuStrip_Chart_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip)?.Items;
            if (tsic == null) return;
            // Two submenus, Parameter and Function, are inserted at the top of the chart's context
            // menu, with the current choices checked.
            ToolStripMenuItem mp = ToolStripMenuItemNew(ParameterType.ToIconBitmap(ToolStripMenuItemIconSize, null), "Parameter");
            foreach (ParameterTypes p in Enum.GetValues(typeof(ParameterTypes)))
            {
                // Resolutions and smoothing are not varied by Evaluate, so they are not offered.
                if (p == ParameterTypes.undefined || p == ParameterTypes.ReferenceResolution || p == ParameterTypes.ClientResolution || p == ParameterTypes.ClientSmoothing) continue;
                ParameterTypes px = p;
                // The choice goes through the setter, so it also resets the range to that
                // parameter's default.
                mp.DropDownItems.Add(ToolStripMenuItemNew(px.ToIconBitmap(ToolStripMenuItemIconSize, null), px.DisplayName(null), (ss, ee) => ParameterType = px, ParameterType == px, true, px.Description(null)));
            }
            ToolStripMenuItem mf = ToolStripMenuItemNew(FunctionType.ToIconBitmap(ToolStripMenuItemIconSize), "Function");
            foreach (FunctionTypes f in Enum.GetValues(typeof(FunctionTypes)))
            {
                FunctionTypes fx = f;
                mf.DropDownItems.Add(ToolStripMenuItemNew(fx.ToIconBitmap(ToolStripMenuItemIconSize), fx.DisplayName(null), (ss, ee) => FunctionType = fx, FunctionType == fx, true, fx.Description()));
            }
            tsic.Insert(0, mp);
            tsic.Insert(1, mf);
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
            info.AddValue(prefix + 2.ToString(), (int)ParameterType);
            info.AddValue(prefix + 3.ToString(), (int)FunctionType);
            info.AddValue(prefix + 4.ToString(), ParameterRange);
            info.AddValue(prefix + 5.ToString(), ParameterPoints);
            unc_Chart.GetObjectData(prefix + 6.ToString(), info, context);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            info.GetInt32(prefix + 1.ToString());
            // The parameter type is restored first because its setter resets the range. The stored
            // range is then applied over that default, and a missing range falls back to the
            // default again through the setter.
            ParameterType = (ParameterTypes)info.GetInt32(prefix + 2.ToString());
            FunctionType = (FunctionTypes)info.GetInt32(prefix + 3.ToString());
            ParameterRange = info.GetValue(prefix + 4.ToString(), typeof(IRangeScalar)) as IRangeScalar;
            ParameterPoints = info.GetInt32(prefix + 5.ToString());
            unc_Chart.SetObjectData(prefix + 6.ToString(), info, context);
        }

        #endregion
    }
}
