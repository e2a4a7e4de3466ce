/*
 * Measures what fraction of a set of ranges passes four thresholds: lower bound above
 * ThresholdMin, upper bound below ThresholdMax, absolute midpoint below ThresholdCenter and
 * absolute width below ThresholdWidth. Ranges that are not finite or are NaN are left out of both
 * the counts and the denominator. Thresholds and rates are public fields, which the copy
 * constructor copies and serialization stores under keys prefix plus 1 to 9.
 */
using System;
using Basics;

namespace Numerics
{
    /// <summary>
    /// This class computes the rates of ranges passing given thresholds
    /// </summary>
    public class RangeScalarThresholdStatistics : ICloneable, IRecurSerializable
    {
        /// <summary>
        /// A lower bound strictly above this counts as passing.
        /// </summary>
        public double ThresholdMin;

        public double ThresholdMax;

        /// <summary>
        /// Compared with the absolute midpoint, so a range passes when its center lies strictly
        /// inside (-ThresholdCenter, ThresholdCenter).
        /// </summary>
        public double ThresholdCenter;

        public double ThresholdWidth;

        /// <summary>
        /// Fraction in [0, 1] of valid ranges passing ThresholdMin; it stays 0 when no ranges are
        /// given.
        /// </summary>
        public double PassingRateMin;

        public double PassingRateMax;

        public double PassingRateCenter;

        public double PassingRateWidth;

        /// <summary>
        /// Number of valid ranges, used as the denominator of every rate.
        /// </summary>
        public int Length;

        public RangeScalarThresholdStatistics()
        {
            Length = 0;
        }

        /// <summary>
        /// determines the passing rates of array x with respect to the given thresholds
        /// </summary>
        /// <param name="ThresholdMin"></param>
        /// <param name="ThresholdMax"></param>
        /// <param name="ThresholdCenter"></param>
        /// <param name="ThresholdWidth"></param>
        /// <param name="x"></param>
        public RangeScalarThresholdStatistics(double ThresholdMin, double ThresholdMax, double ThresholdCenter, double ThresholdWidth, params IRangeScalar[] x)
        {
            // Thresholds are stored even when x is null or empty; in that case the rates and
            // Length stay 0.
            this.ThresholdMin = ThresholdMin;
            this.ThresholdMax = ThresholdMax;
            this.ThresholdCenter = ThresholdCenter;
            this.ThresholdWidth = ThresholdWidth;
            if (x == null)
                x = new IRangeScalar[0];
            if (x.Length > 0)
            {
                int cD_min = 0;
                int cD_max = 0;
                int cD_center = 0;
                int cD_width = 0;
                int cI = 0; // number of valid entries
                for (int i = 0; i < x.Length; i++)
                {
                    if (ClassExtensions.IsFinite(x[i]) && !ClassExtensions.IsNaN(x[i]))
                    {
                        // All tests are strict, so a bound equal to its threshold does not pass;
                        // e.g. ranges [1, 3] and [2, 6] with ThresholdMin 1.5 and ThresholdMax 5
                        // pass once each, giving rates of 0.5 and 0.5.
                        if (x[i].Min > ThresholdMin)
                            cD_min++;
                        if (x[i].Max < ThresholdMax)
                            cD_max++;
                        // For the same ranges, midpoints 2 and 4 with ThresholdCenter 3 give 0.5,
                        // and widths 2 and 4 with ThresholdWidth 5 give 1.0.
                        if (Math.Abs(0.5 * (x[i].Min + x[i].Max)) < ThresholdCenter)
                            cD_center++;
                        if (Math.Abs(x[i].Width) < ThresholdWidth)
                            cD_width++;
                        cI++;
                    }
                }
                // Converting to double makes the divisions floating point, so 1/2 gives 0.5 rather
                // than 0; if every entry was skipped, cI is 0 and the rates become NaN.
                double validCount = cI;
                PassingRateMin = cD_min / validCount;
                PassingRateMax = cD_max / validCount;
                PassingRateCenter = cD_center / validCount;
                PassingRateWidth = cD_width / validCount;
                Length = cI;
            }

        }

        public RangeScalarThresholdStatistics(RangeScalarThresholdStatistics From)
        {
            Length = From.Length;
            ThresholdMin = From.ThresholdMin;
            ThresholdMax = From.ThresholdMax;
            ThresholdCenter = From.ThresholdCenter;
            ThresholdWidth = From.ThresholdWidth;
            PassingRateMin = From.PassingRateMin;
            PassingRateMax = From.PassingRateMax;
            PassingRateCenter = From.PassingRateCenter;
            PassingRateWidth = From.PassingRateWidth;
        }

        #region IRecurSerializable Members
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Uses the same key scheme as SetObjectData; keys, order and types must match there.
            info.AddValue(prefix + 1.ToString(), Length);
            info.AddValue(prefix + 2.ToString(), ThresholdMin);
            info.AddValue(prefix + 3.ToString(), ThresholdMax);
            info.AddValue(prefix + 4.ToString(), ThresholdCenter);
            info.AddValue(prefix + 5.ToString(), ThresholdWidth);
            info.AddValue(prefix + 6.ToString(), PassingRateMin);
            info.AddValue(prefix + 7.ToString(), PassingRateMax);
            info.AddValue(prefix + 8.ToString(), PassingRateCenter);
            info.AddValue(prefix + 9.ToString(), PassingRateWidth);
            return;
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            Length = info.GetInt32(prefix + 1.ToString());
            ThresholdMin = info.GetDouble(prefix + 2.ToString());
            ThresholdMax = info.GetDouble(prefix + 3.ToString());
            ThresholdCenter = info.GetDouble(prefix + 4.ToString());
            ThresholdWidth = info.GetDouble(prefix + 5.ToString());
            PassingRateMin = info.GetDouble(prefix + 6.ToString());
            PassingRateMax = info.GetDouble(prefix + 7.ToString());
            PassingRateCenter = info.GetDouble(prefix + 8.ToString());
            PassingRateWidth = info.GetDouble(prefix + 9.ToString());
            return;
        }
        #endregion

        public override string ToString()
        {
            // Shows only the width and center rates and the valid count.
            return ("Width = " + PassingRateWidth + ".Center = " + PassingRateCenter + ".Length = " + Length);
        }

        #region ICloneable Members

        public virtual object Clone()
        {
            return new RangeScalarThresholdStatistics(this);
        }

        #endregion
    }
}
