/*
 * Holds the result of a bitmap comparison: the comparison map, the frame and parameters used,
 * per-channel pixel counts, passing and failing rates, means and standard deviations, and the
 * sizes and resolutions involved. Each per-channel value lives in separate R, G and B properties
 * and is read by channel through Select. Clone goes through the copy constructor. GetObjectData
 * and SetObjectData write and read the same numbered keys under prefix + "_" in the same layout,
 * and DataChanged raises DataChangedChanged only when its value changes.
 */
using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Result of a bitmap comparison: the comparison map and, per colour channel, the number of
    /// compared pixels, the passing and failing rates and the mean and standard deviation of the
    /// map values; plus the conditions the comparison was made under.
    /// </summary>
    public class BitmapComparerData : IChangeable, IRecurSerializable, ICloneable
    {
        private const int ClassVersion = 0;

        /// <summary>
        /// Result of a comparison that could not be made.
        /// </summary>
        public static BitmapComparerData Empty { get { return new BitmapComparerData(); } }

        public BitmapComparerData() { }

        public BitmapComparerData(BitmapComparerData From)
        {
            // Parameter is cloned when present; the map, frame, convolution and tag are assigned
            // as they are.
            BitmapF = From.BitmapF;
            Frame = From.Frame;
            // A null Parameter stays null; otherwise the clone is cast back with as, which yields
            // null if Clone returns another type.
            Parameter = From.Parameter != null ? From.Parameter.Clone() as BitmapComparerParameter : null;
            BitmapComparerMappingType = From.BitmapComparerMappingType;
            NumberOfPixelsFrame = From.NumberOfPixelsFrame;
            NumberOfPixelsR = From.NumberOfPixelsR; NumberOfPixelsG = From.NumberOfPixelsG; NumberOfPixelsB = From.NumberOfPixelsB;
            PassingRateR = From.PassingRateR; PassingRateG = From.PassingRateG; PassingRateB = From.PassingRateB;
            FailingRatePosR = From.FailingRatePosR; FailingRatePosG = From.FailingRatePosG; FailingRatePosB = From.FailingRatePosB;
            FailingRateNegR = From.FailingRateNegR; FailingRateNegG = From.FailingRateNegG; FailingRateNegB = From.FailingRateNegB;
            MeanR = From.MeanR; MeanG = From.MeanG; MeanB = From.MeanB;
            StdDevR = From.StdDevR; StdDevG = From.StdDevG; StdDevB = From.StdDevB;
            Tag = From.Tag;
            ComparisonNoiseRelativeAdded = From.ComparisonNoiseRelativeAdded;
            BitmapConvolution = From.BitmapConvolution;
            BitmapConvolutionWeight = From.BitmapConvolutionWeight;
            BitmapF_Resolution = From.BitmapF_Resolution;
            BitmapF_Size = From.BitmapF_Size;
            Client_Resolution = From.Client_Resolution;
            Client_Size = From.Client_Size;
            // The field is copied directly, so building the copy raises no DataChangedChanged.
            DataChanged_ = From.DataChanged;
        }

        #region Comparison map and conditions

        /// <summary>
        /// The comparison map, covering the compared frame.
        /// </summary>
        public IBitmapF BitmapF { get; set; }
        public BitmapRegionSelector Frame { get; set; }
        public BitmapComparerParameter Parameter { get; set; }
        public Type BitmapComparerMappingType { get; set; }
        public object Tag { get; set; }

        public double ComparisonNoiseRelativeAdded { get; set; }
        public IBitmapFConvolution BitmapConvolution { get; set; }
        public double BitmapConvolutionWeight { get; set; }
        public PointF BitmapF_Resolution { get; set; }
        public Size BitmapF_Size { get; set; }
        public PointF Client_Resolution { get; set; }
        public Size Client_Size { get; set; }

        private bool DataChanged_;
        public bool DataChanged
        {
            get { return DataChanged_; }
            // Assigning the current value returns before the event, so handlers only see real
            // transitions between true and false.
            set { if (DataChanged_ == value) return; DataChanged_ = value; DataChangedChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler DataChangedChanged;

        #endregion

        #region Statistics

        /// <summary>
        /// Number of pixels inside the frame.
        /// </summary>
        public uint NumberOfPixelsFrame { get; set; }
        /// <summary>
        /// The per-channel statistics are also read by channel through NumberOfPixels, PassingRate
        /// and the other accessors below.
        /// </summary>
        public uint NumberOfPixelsR { get; set; }
        public uint NumberOfPixelsG { get; set; }
        public uint NumberOfPixelsB { get; set; }
        public double PassingRateR { get; set; }
        public double PassingRateG { get; set; }
        public double PassingRateB { get; set; }
        public double FailingRatePosR { get; set; }
        public double FailingRatePosG { get; set; }
        public double FailingRatePosB { get; set; }
        public double FailingRateNegR { get; set; }
        public double FailingRateNegG { get; set; }
        public double FailingRateNegB { get; set; }
        public double MeanR { get; set; }
        public double MeanG { get; set; }
        public double MeanB { get; set; }
        public double StdDevR { get; set; }
        public double StdDevG { get; set; }
        public double StdDevB { get; set; }

        /// <summary>
        /// Picks one of three per-channel values; any channel other than R, G or B gives NaN.
        /// </summary>
        private static double Select(ColorChannel ColorChannel, double R, double G, double B)
        {
            switch (ColorChannel)
            {
                case ColorChannel.R: return R;
                case ColorChannel.G: return G;
                case ColorChannel.B: return B;
                default: return double.NaN;
            }
        }

        /// <summary>
        /// The uint count is widened to double, so all six accessors can share Select.
        /// </summary>
        public double NumberOfPixels(ColorChannel ColorChannel) { return Select(ColorChannel, NumberOfPixelsR, NumberOfPixelsG, NumberOfPixelsB); }
        public double PassingRate(ColorChannel ColorChannel) { return Select(ColorChannel, PassingRateR, PassingRateG, PassingRateB); }
        public double FailingRatePos(ColorChannel ColorChannel) { return Select(ColorChannel, FailingRatePosR, FailingRatePosG, FailingRatePosB); }
        public double FailingRateNeg(ColorChannel ColorChannel) { return Select(ColorChannel, FailingRateNegR, FailingRateNegG, FailingRateNegB); }
        public double Mean(ColorChannel ColorChannel) { return Select(ColorChannel, MeanR, MeanG, MeanB); }
        public double StdDev(ColorChannel ColorChannel) { return Select(ColorChannel, StdDevR, StdDevG, StdDevB); }

        #endregion

        #region Serialization

        public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // Keys are prefix + "_" + index, so with prefix "cmp" the version goes under "cmp_0"
            // and the standard deviations under "cmp_11"; SetObjectData reads the same keys.
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            info.AddValue(prefix + 1.ToString(), BitmapF);
            info.AddValue(prefix + 2.ToString(), Frame);
            info.AddValue(prefix + 3.ToString(), Parameter);
            // The mapping type is stored as its assembly-qualified name, with an empty string
            // standing for none.
            info.AddValue(prefix + 4.ToString(), BitmapComparerMappingType != null ? BitmapComparerMappingType.AssemblyQualifiedName : string.Empty);
            info.AddValue(prefix + 5.ToString(), (int)NumberOfPixelsFrame);
            // Counts are written as doubles, with R, G and B at indices 0, 1 and 2, and turned
            // back into uint on reading.
            info.AddValue(prefix + 6.ToString(), new double[] { NumberOfPixelsR, NumberOfPixelsG, NumberOfPixelsB });
            info.AddValue(prefix + 7.ToString(), new double[] { PassingRateR, PassingRateG, PassingRateB });
            info.AddValue(prefix + 8.ToString(), new double[] { FailingRatePosR, FailingRatePosG, FailingRatePosB });
            info.AddValue(prefix + 9.ToString(), new double[] { FailingRateNegR, FailingRateNegG, FailingRateNegB });
            info.AddValue(prefix + 10.ToString(), new double[] { MeanR, MeanG, MeanB });
            info.AddValue(prefix + 11.ToString(), new double[] { StdDevR, StdDevG, StdDevB });
            info.AddValue(prefix + 12.ToString(), ComparisonNoiseRelativeAdded);
            info.AddValue(prefix + 13.ToString(), BitmapConvolutionWeight);
            // Eight values in fixed order: BitmapF resolution X and Y, BitmapF size width and
            // height, then client resolution X and Y and client size width and height.
            // SetObjectData reads indices 0 to 7 in that same order.
            info.AddValue(prefix + 14.ToString(), new double[] { BitmapF_Resolution.X, BitmapF_Resolution.Y, BitmapF_Size.Width, BitmapF_Size.Height, Client_Resolution.X, Client_Resolution.Y, Client_Size.Width, Client_Size.Height });
        }

        public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + 0.ToString());
            BitmapF = info.GetValue(prefix + 1.ToString(), typeof(IBitmapF)) as IBitmapF;
            Frame = info.GetValue(prefix + 2.ToString(), typeof(BitmapRegionSelector)) as BitmapRegionSelector;
            Parameter = info.GetValue(prefix + 3.ToString(), typeof(BitmapComparerParameter)) as BitmapComparerParameter;
            string TypeName = info.GetString(prefix + 4.ToString());
            // Type.GetType with false returns null instead of throwing when the name cannot be
            // resolved, so an unknown type reads back as none.
            BitmapComparerMappingType = string.IsNullOrEmpty(TypeName) ? null : Type.GetType(TypeName, false);
            // The frame count was written as int and is cast back to uint.
            NumberOfPixelsFrame = (uint)info.GetInt32(prefix + 5.ToString());
            double[] n = info.GetValue(prefix + 6.ToString(), typeof(double[])) as double[];
            // Each array holds R, G and B at indices 0, 1 and 2, as GetObjectData wrote them.
            NumberOfPixelsR = (uint)n[0]; NumberOfPixelsG = (uint)n[1]; NumberOfPixelsB = (uint)n[2];
            double[] p = info.GetValue(prefix + 7.ToString(), typeof(double[])) as double[];
            PassingRateR = p[0]; PassingRateG = p[1]; PassingRateB = p[2];
            double[] fp = info.GetValue(prefix + 8.ToString(), typeof(double[])) as double[];
            FailingRatePosR = fp[0]; FailingRatePosG = fp[1]; FailingRatePosB = fp[2];
            double[] fn = info.GetValue(prefix + 9.ToString(), typeof(double[])) as double[];
            FailingRateNegR = fn[0]; FailingRateNegG = fn[1]; FailingRateNegB = fn[2];
            double[] m = info.GetValue(prefix + 10.ToString(), typeof(double[])) as double[];
            MeanR = m[0]; MeanG = m[1]; MeanB = m[2];
            double[] s = info.GetValue(prefix + 11.ToString(), typeof(double[])) as double[];
            StdDevR = s[0]; StdDevG = s[1]; StdDevB = s[2];
            ComparisonNoiseRelativeAdded = info.GetDouble(prefix + 12.ToString());
            BitmapConvolutionWeight = info.GetDouble(prefix + 13.ToString());
            double[] g = info.GetValue(prefix + 14.ToString(), typeof(double[])) as double[];
            // Resolutions are narrowed back to float and sizes truncated back to int.
            BitmapF_Resolution = new PointF((float)g[0], (float)g[1]);
            BitmapF_Size = new Size((int)g[2], (int)g[3]);
            Client_Resolution = new PointF((float)g[4], (float)g[5]);
            Client_Size = new Size((int)g[6], (int)g[7]);
        }

        #endregion

        public virtual object Clone()
        {
            return new BitmapComparerData(this);
        }

        public override string ToString()
        {
            // Each rate and mean is shown with at most four decimals, e.g. 0.123456 as 0.1235 and
            // 0.5 as 0.5. Only the R, G and B passing rates and means appear, in that order.
            return GetType().Name + ".PassingRate=" + PassingRateR.ToString("0.####") + "/" + PassingRateG.ToString("0.####") + "/" + PassingRateB.ToString("0.####")
                + ".Mean=" + MeanR.ToString("0.####") + "/" + MeanG.ToString("0.####") + "/" + MeanB.ToString("0.####");
        }
    }
}
