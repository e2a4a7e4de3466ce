/*
 * Summarizes a set of ranges by treating their lower bounds, upper bounds and widths as three
 * samples. Ave and StdDev pair the lower-bound result with the upper-bound result. Min and Max
 * give the spread, smallest to largest, of the lower and upper bounds respectively. Width results
 * are plain numbers. Entries that are not finite or are NaN are skipped, and the members are
 * stored and restored under keys prefix plus 1 to 9.
 */
using System;
using Basics;

namespace Numerics
{
    public class RangeScalarStatistics : ICloneable, IRecurSerializable
    {
        /// <summary>
        /// Stays RangeScalar.Null, as do the other range fields, when x is null or empty.
        /// </summary>
        public IRangeScalar Ave = RangeScalar.Null;

        public IRangeScalar StdDev = RangeScalar.Null;

        /// <summary>
        /// Count of ranges that entered the statistics, not the input length.
        /// </summary>
        public int Length = 0;

        public IRangeScalar Min = RangeScalar.Null;

        public IRangeScalar Max = RangeScalar.Null;

        public double WidthMin = double.NaN;

        public double WidthAve = double.NaN;

        public double WidthStdDev = double.NaN;

        public double WidthMax = double.NaN;

        public RangeScalarStatistics()
        { Length = 0; }

        /// <summary>
        /// Calculates statistics over x
        /// </summary>
        /// <param name="x"></param>
        public RangeScalarStatistics(params IRangeScalar[] x)
        {
            if (x == null)
                x = new IRangeScalar[0];
            if (x.Length > 0)
            {
                double ave1 = 0;
                double ave2 = 0;
                double ave_x = 0;
                double squareave1 = 0;
                double squareave2 = 0;
                double squareave_x = 0;
                // Extremes are seeded from the first entry; min1/min2 track the smallest and
                // largest lower bound, max1/max2 do the same for upper bounds, and wid/wid2 for
                // widths.
                double min1 = x[0].Min;
                double min2 = x[0].Min;
                double max1 = x[0].Max;
                double max2 = x[0].Max;
                double wid = x[0].Width;
                double wid2 = x[0].Width;
                int num = 0;
                for (int i = 0; i < x.Length; i++)
                {
                    if (ClassExtensions.IsFinite(x[i]) && !ClassExtensions.IsNaN(x[i]))
                    {
                        ave1 += x[i].Min;
                        ave2 += x[i].Max;
                        ave_x += x[i].Width;
                        squareave1 += x[i].Min * x[i].Min;
                        squareave2 += x[i].Max * x[i].Max;
                        squareave_x += x[i].Width * x[i].Width;
                        // The low tracker only falls and the high one only rises from the same
                        // start, so no value can beat both and else-if is enough.
                        if (x[i].Min < min1)
                            min1 = x[i].Min;
                        else if (x[i].Min > min2)
                            min2 = x[i].Min;
                        if (x[i].Max < max1)
                            max1 = x[i].Max;
                        else if (x[i].Max > max2)
                            max2 = x[i].Max;
                        if (x[i].Width < wid)
                            wid = x[i].Width;
                        else if (x[i].Width > wid2)
                            wid2 = x[i].Width;
                        num++;
                    }
                }
                Length = num;
                // E.g. lower bounds 1, 3 and 2 give Min = (1, 3).
                Min = new RangeScalar(min1, min2);
                Max = new RangeScalar(max1, max2);
                // With no valid entry, num is 0 and these divisions give NaN.
                Ave = new RangeScalar(ave1 / num, ave2 / num);
                // Population standard deviation as the square root of the mean of squares minus
                // the squared mean; e.g. lower bounds 1 and 3 give sqrt(5 - 4) = 1.
                StdDev = new RangeScalar(Math.Sqrt(squareave1 / num - Ave.Min * Ave.Min), Math.Sqrt(squareave2 / num - Ave.Max * Ave.Max));
                WidthMin = wid;
                WidthMax = wid2;
                WidthAve = ave_x / num;
                WidthStdDev = Math.Sqrt(squareave_x / num - WidthAve * WidthAve);
            }

        }

        public RangeScalarStatistics(RangeScalarStatistics From)
        {
            Length = From.Length;
            Ave = From.Ave.CloneSmart();
            StdDev = From.StdDev.CloneSmart();
            Min = From.Min.CloneSmart();
            Max = From.Max.CloneSmart();
            WidthAve = From.WidthAve;
            WidthStdDev = From.WidthStdDev;
            WidthMin = From.WidthMin;
            WidthMax = From.WidthMax;
        }

        #region IRecurSerializable Members
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are the prefix plus 1 to 9 with no separator; SetObjectData reads the same keys
            // and types, so both lists must change together.
            info.AddValue(prefix + 1.ToString(), Length);
            info.AddValue(prefix + 2.ToString(), Ave);
            info.AddValue(prefix + 3.ToString(), StdDev);
            info.AddValue(prefix + 4.ToString(), Min);
            info.AddValue(prefix + 5.ToString(), Max);
            info.AddValue(prefix + 6.ToString(), WidthAve);
            info.AddValue(prefix + 7.ToString(), WidthStdDev);
            info.AddValue(prefix + 8.ToString(), WidthMin);
            info.AddValue(prefix + 9.ToString(), WidthMax);
            return;
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            Length = info.GetInt32(prefix + 1.ToString());
            Ave = info.GetValue(prefix + 2.ToString(), typeof(IRangeScalar)) as IRangeScalar;
            StdDev = info.GetValue(prefix + 3.ToString(), typeof(IRangeScalar)) as IRangeScalar;
            Min = info.GetValue(prefix + 4.ToString(), typeof(IRangeScalar)) as IRangeScalar;
            Max = info.GetValue(prefix + 5.ToString(), typeof(IRangeScalar)) as IRangeScalar;
            WidthAve = info.GetDouble(prefix + 6.ToString());
            WidthStdDev = info.GetDouble(prefix + 7.ToString());
            WidthMin = info.GetDouble(prefix + 8.ToString());
            WidthMax = info.GetDouble(prefix + 9.ToString());
            return;
        }
        #endregion

        public override string ToString()
        {
            return ("Ave = " + Ave + ".WidthAve = " + WidthAve + ".Length = " + Length);
        }

        #region ICloneable Members

        public virtual object Clone()
        {
            return new RangeScalarStatistics(this);
        }

        #endregion
    }
}
