using System;
using System.Linq;
using Basics;
namespace Numerics
{
  /// <summary>Computes and maintains statistics of a data array, including the
  /// number of entries, the average, average of the absolute value, and the
  /// standard deviation.</summary>
  public class ArrayStatistics : ICloneable, IRecurSerializable
  {
    /// <summary>Creates a white-space-separated table of numbers that
    /// contains the average, average absolute deviation, standard
    /// deviation, minimum and maximum of an array, in from left to
    /// right, with no spaces at the start or end of each row.</summary>
    /// <param name="stat">The array showing the statistics.</param>
    public static string ToCsv(ArrayStatistics stat)
    {
      return ToCsv(stat, false);
    }
    /// <summary>Creates a white-space-separated table of numbers that
    /// contains the average, average absolute deviation, standard deviation,
    /// minimum and maximum of an array, in from left to right, or one named
    /// value per line if IncludeName is true, with no spaces at the start or
    /// end of each row.</summary>
    /// <param name="stat">The array showing the statistics.</param>
    /// <param name="IncludeName">Whether to include the name of each
    /// value.</param>
    public static string ToCsv(ArrayStatistics stat, bool IncludeName)
    {
      // The default exports values in SI units with tab separation through the overloads below.
      return ToCsv(stat, IncludeName, UnitId.NoneSiOnly.SI);
    }
    /// <summary>Creates a white-space-separated table of numbers that contains
    /// the average, average absolute deviation, standard deviation, minimum and
    /// maximum of an array, in from left to right, or one named value per line
    /// if IncludeName is true, with no spaces at the start or end of each
    /// row.</summary>
    /// <param name="stat">The array showing the statistics.</param>
    /// <param name="IncludeName">Whether to include the name of each
    /// value.</param>
    /// <param name="uc">The unit cast</param>
    public static string ToCsv(ArrayStatistics stat, bool IncludeName, IUnitCast uc)
    {
      return ToCsv(stat, "\t", IncludeName, uc);
    }
    /// <summary>Creates a table of numbers, with the specified separator, that
    /// contains the average, average absolute deviation, standard deviation,
    /// minimum and maximum of an array, in from left to right, or one named
    /// value per line (with the span added) if IncludeName is true.</summary>
    /// <param name="stat">The array showing the statistics.</param>
    /// <param name="Separator">A separator string denoting the end of each column, e.g. ',' etc.</param>
    /// <param name="IncludeName">Whether to include the name of each
    /// value.</param>
    /// <param name="uc">The unit cast.</param>
    public static string ToCsv(ArrayStatistics stat, string Separator, bool IncludeName, IUnitCast uc)
    {
      // Named output has one row per value and adds a span row (Max - Min). The unnamed output has
      // no span and ends with a trailing separator.
      if(IncludeName)
      {
        var NewLine = Environment.NewLine;
        return
          "average (bias)" + Separator + Unit.UnitStringFromSI(stat.Ave, uc) + NewLine +
          "average (abs)" + Separator + Unit.UnitStringFromSI(stat.AbsAve, uc) + NewLine +
          "standard deviation" + Separator + Unit.UnitStringFromSI(stat.StdDev, uc) + NewLine +
          "span" + Separator + Unit.UnitStringFromSI(stat.Max - stat.Min, uc) + NewLine +
          "minimum" + Separator + Unit.UnitStringFromSI(stat.Min, uc, true) + NewLine +
          "maximum" + Separator + Unit.UnitStringFromSI(stat.Max, uc) + NewLine;
      }
      else return
          Unit.UnitStringFromSI(stat.Ave, uc) + Separator +
          Unit.UnitStringFromSI(stat.AbsAve, uc) + Separator +
          Unit.UnitStringFromSI(stat.StdDev, uc) + Separator +
          Unit.UnitStringFromSI(stat.Min, uc) + Separator +
          Unit.UnitStringFromSI(stat.Max, uc) + Separator;

    }
    private static double Math_Min(double v1, double v2)
    {
      // NaN marks an unset bound (the field default), so the other value wins; Math.Min alone
      // would propagate NaN.
      if(double.IsNaN(v1)) return v2;
      else if(double.IsNaN(v2)) return v1;
      else return Math.Min(v1, v2);
    }
    private static double Math_Max(double v1, double v2)
    {
      if(double.IsNaN(v1)) return v2;
      else if(double.IsNaN(v2)) return v1;
      else return Math.Max(v1, v2);
    }
    /// <summary>Combines the statistics from two independent sets of simulations
    /// (for the same variable), that are to be combined into one new set of
    /// statistics.</summary>
    /// <param name="stat1">First statistics array.</param>
    /// <param name="stat2">Second statistics array.</param>
    /// <returns>A new set of statistics for the combine simulations.</returns>
    public static ArrayStatistics operator+(ArrayStatistics stat1, ArrayStatistics stat2)
    {
      // Merging is exact only because every field is a population statistic (division by count,
      // not count-1), so each side's sum and sum of squares can be rebuilt from its average and
      // deviation.
      if(stat1.Length == 0) return stat2;
      else if(stat2.Length == 0) return stat1;
      else
      {
        int L1 = stat1.Length;
        var sum1 = stat1.Ave * L1;
        var sumabs1 = stat1.AbsAve * L1;
        // Sum of squares rebuilt from the variance: sd^2 + ave^2 = mean of squares. For example,
        // L=4, ave=2, sd=1 gives (1+4)*4 = 20.
        var summ21 = (stat1.StdDev * stat1.StdDev + stat1.Ave * stat1.Ave) * L1;
        var min1 = stat1.Min;
        var max1 = stat1.Max;

        int L2 = stat2.Length;
        var sum2 = stat2.Ave * L2;
        var sumabs2 = stat2.AbsAve * L2;
        var summ22 = (stat2.StdDev * stat2.StdDev + stat2.Ave * stat2.Ave) * L2;
        var min2 = stat2.Min;
        var max2 = stat2.Max;

        L2 += L1;
        sum2 += sum1;
        sumabs2 += sumabs1;
        summ22 += summ21;
        min2 = Math_Min(min2, min1);
        max2 = Math_Max(max2, max1);

        // Pooled variance is the mean of squares minus the squared mean. Merging {1,3} (ave 2, sd
        // 1) with {5} gives sum 9, squares 35, L 3, ave 3, variance 35/3-9 = 2.667.
        var ave = sum2 / L2;
        return new ArrayStatistics(
          L2, ave,
          sumabs2 / L2,
          Math.Sqrt(Math.Max(0, (summ22 / L2) - ave * ave)),
          min2, max2);
      }
    }

    /// <summary>Sum  of the components of the vector (corrected) divided by
    /// the length/size of the array. Or for a weighted statistics this is the
    /// sum of the product of the weight and the component divided by the sum
    /// of the weights.</summary>
    public double Ave = double.NaN;
    /// <summary>The average of the absolute value of the components.</summary>
    public double AbsAve = double.NaN;
    /// <summary>The standard deviation of the array.</summary>
    public double StdDev = double.NaN;
    /// <summary>The length/size of the array.</summary>
    public int Length = 0;
    /// <summary>The minimum value of the array.</summary>
    public double Min = double.NaN;
    /// <summary>The maximum value of the array.</summary>
    public double Max = double.NaN;
    /// <summary>Initializes a new instance of the ArrayStatistics class.</summary>
    public ArrayStatistics()
    {
    }
    /// <summary>Initializes a new instance of the ArrayStatistics
    /// class (manually).</summary>
    /// <param name="Length">The length/size of the array.</param>
    /// <param name="Ave">The average.</param>
    /// <param name="AbsAve">The absolute average.</param>
    /// <param name="StdDev">The standard deviation.</param>
    /// <param name="Min">The minimum.</param>
    /// <param name="Max">The maximum.</param>
    public ArrayStatistics(int Length, double Ave, double AbsAve, double StdDev, double Min, double Max)
    {
      this.Length = Length; this.Ave = Ave; this.AbsAve = AbsAve; this.StdDev = StdDev; this.Min = Min; this.Max = Max;
    }
    /// <summary>Creates a new instance of ArrayStatistics for an array of doubles.
    /// Only those entries with values in the given range are considered when
    /// computing the statistics.</summary>
    /// <param name="x">The array to compute the statistics for.</param>
    /// <param name="xMin">The minimum value of elements to be considered.</param>
    /// <param name="xMax">The maximum value of elements to be considered.</param>
    public ArrayStatistics(double[] x, double xMin, double xMax) : this(x, (ix) => (x[ix] >= xMin) && (x[ix] <= xMax)) { }
    /// <summary>Creates a new instance of ArrayStatistics for an array of doubles.
    /// Only those entries for which the given function returns true are
    /// considered when computing the statistics.</summary>
    /// <param name="x">The array to compute the statistics for, to include.</param>
    /// <param name="Include">Called for each index, and if true, the value of
    /// that index is included when computing the statistics, otherwise not.</param>
    public ArrayStatistics(double[] x, Func<int, bool> Include)
    {
      if(x == null) x = new double[0];
      if(x.Length != 0)
      {
        double sum = 0; double sumabs = 0, summ2 = 0;
        // Starting at half the extreme values keeps the first included entry below min and above
        // max. If nothing passes the filter, these sentinels are stored as Min and Max.
        var min = double.MaxValue / 2;
        var max = double.MinValue / 2;
        int count = 0;
        for(int i = 0; i < x.Length; i++)
        {
          // NaN entries are skipped before Include is called, so Include only ever sees indices of
          // numeric values.
          if(!double.IsNaN(x[i]) && Include(i))
          {
            sum += x[i];
            sumabs += Math.Abs(x[i]);
            summ2 += x[i] * x[i];
            if(x[i] < min) min = x[i];
            if(x[i] > max) max = x[i];
            count++;
          }
        }
        // Length counts only included entries, not x.Length. If none are included, count is 0 and
        // the averages become NaN from 0/0.
        Length = count;
        Min = min; Max = max;
        Ave = sum / count;
        AbsAve = sumabs / count;
        // Population variance as mean of squares minus squared mean. For {1,3}: 10/2 - 4 = 1, so
        // StdDev = 1. Rounding can make the difference slightly negative for near-constant data,
        // so it is clamped at zero.
        StdDev = Math.Sqrt(Math.Max(0, summ2 / count - Ave * Ave));
      }
    }

    /// <summary>Creates a new instance of ArrayStatistics for an array of doubles.</summary>
    /// <param name="x">The array to compute the statistics for.</param>
    public ArrayStatistics(params double[] x)
    {
      if(x == null) x = new double[0];
      if(x.Length != 0)
      {
        double sum = 0; double sumabs = 0, summ2 = 0;
        // Min and max start from x[0] even if it is NaN; Math_Min and Math_Max replace a NaN
        // bound with the first numeric value.
        double min = x[0]; double max = x[0];
        int count = 0;
        for(int i = 0; i < x.Length; i++)
        {
          if(!double.IsNaN(x[i]))
          {
            sum += x[i]; sumabs += Math.Abs(x[i]); summ2 += x[i] * x[i];
            // Each bound is updated independently, so a NaN start is replaced by the first
            // numeric value.
            min = Math_Min(min, x[i]); max = Math_Max(max, x[i]);
            count++;
          }
        }
        Length = count; Min = min; Max = max;
        Ave = sum / count;
        AbsAve = sumabs / count;
        StdDev = Math.Sqrt(Math.Max(0, summ2 / count - Ave * Ave));
      }
    }
    /// <summary>Computes the average and standard error (standard deviation) from an array of w (weight)
    /// and values. Note the standard deviation is biased (because of the division by L not (L-1).</summary>
    /// <param name="w">Weight for each sample</param>
    /// <param name="x">Value for each sample</param>
    public ArrayStatistics(double[] w, double[] x) : this(w, x, (Func<int, bool>)null) { }
    /// <summary>Computes the average and standard error (standard deviation) from an array of w (weight)
    /// and values. Note the standard deviation is biased (because of the division by L not (L-1).</summary>
    /// <param name="w">Weight for each sample</param>
    /// <param name="x">Value for each sample</param>
    /// <param name="Include">Tests a given data point to determine if it is to
    /// be included in the sum/test for as a function of the index number, if none
    /// provided all points are included.</param>
    public ArrayStatistics(double[] w, double[] x, Func<int, bool> Include)
    {
      {
        if(x == null) x = new double[0];
        if(w == null) w = new double[0];
        // Weights pair with values by index, so unequal lengths are rejected before any summing.
        if(x.Length != w.Length) throw new Exception("ArrayStatistics.ctor: Array size mismatch, x.Length = " + x.Length.ToString() + ", w.Length = " + w.Length.ToString() + ".");
        if(x.Length != 0)
        {
          // A null filter means every non-NaN entry is included.
          if(Include == null) Include = new Func<int, bool>((ix) => true);
          double sum = 0; double sumabs = 0, summ2 = 0; double sumw = 0;
          // Bounds start unset (NaN) and take only values that pass Include.
          double min = double.NaN; double max = double.NaN;
          int count = 0;
          for(int i = 0; i < x.Length; i++)
          {
            if(!double.IsNaN(x[i]) && Include(i))
            {
              // Sums are weighted, and the averages divide by the total weight rather than the
              // count. Weights {1,3} on values {0,4} give Ave = 12/4 = 3 and StdDev = sqrt(48/4 -
              // 9) = sqrt(3).
              sumw += w[i];
              sum += w[i] * x[i];
              sumabs += w[i] * Math.Abs(x[i]); summ2 += w[i] * x[i] * x[i];
              min = Math_Min(min, x[i]); max = Math_Max(max, x[i]);
              count++;
            }
          }
          // Length is the included count, not the weight total, so operator+ later treats each
          // entry as having weight one.
          Length = count; Min = min; Max = max;
          Ave = sum / sumw;
          AbsAve = sumabs / sumw;
          StdDev = Math.Sqrt(Math.Max(0, summ2 / sumw - Ave * Ave));
        }
      }
    }
    /// <summary>Copy constructor.</summary>
    public ArrayStatistics(ArrayStatistics From) : this(From.Length, From.Ave, From.AbsAve, From.StdDev, From.Min, From.Max) { }
    /// <summary>Implementation of <see cref="IRecurSerializable"/>.</summary>
    /// <param name="info">Where to save</param>
    /// <param name="context">Context</param>
    /// <param name="prefix">Prefix to extend.</param>
    public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      // The keys are the prefix plus 1..6. SetObjectData must read the same numbers with matching
      // types (Length as Int32); renumbering breaks stored data.
      info.AddValue(prefix + (1).ToString(), this.Ave);
      info.AddValue(prefix + (2).ToString(), this.AbsAve);
      info.AddValue(prefix + (3).ToString(), this.StdDev);
      info.AddValue(prefix + (4).ToString(), this.Length);
      info.AddValue(prefix + (5).ToString(), this.Min);
      info.AddValue(prefix + (6).ToString(), this.Max);
    }
    /// <summary>Implementation of <see cref="IRecurSerializable"/>. Necessary
    /// since some members cannot have set methods.</summary>
    /// <param name="info">Where to get the data from.</param>
    /// <param name="context">Context</param>
    /// <param name="prefix">Prefix to extend.</param>
    public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      this.Ave = info.GetDouble(prefix + (1).ToString());
      this.AbsAve = info.GetDouble(prefix + (2).ToString());
      this.StdDev = info.GetDouble(prefix + (3).ToString());
      this.Length = info.GetInt32(prefix + (4).ToString());
      this.Min = info.GetDouble(prefix + (5).ToString());
      this.Max = info.GetDouble(prefix + (6).ToString());
    }
    /// <summary>Returns the range of values, maximum - minimum.</summary>
    public IRangeScalar Range { get { return new RangeScalar(Min, Max); } }
    /// <summary>Returns a given statistical value, e.g. ave.</summary>
    public double Get(DataTypes Type)
    {
      // Length has no DataTypes entry; unknown values return NaN instead of throwing.
      switch(Type)
      {
        case DataTypes.Ave: return Ave;
        case DataTypes.AbsAve: return AbsAve;
        case DataTypes.StdDev: return StdDev;
        case DataTypes.Max: return Max;
        case DataTypes.Min: return Min;
        default: return double.NaN;
      }
    }
    /// <summary>The main data types of the statistics class.</summary>
    public enum DataTypes { Ave, AbsAve, StdDev, Min, Max }
    /// <summary>Outputs the values as a string for diagnostic purposes.</summary>
    /// <returns>The string.</returns>
    public override string ToString()
    {
      // The diagnostic text leaves out Min and Max.
      return "Ave = " + Ave.ToString() +
      ".AbsAve = " + AbsAve.ToString() +
      ".Length = " + Length.ToString() +
      ".StdDev=" + StdDev.ToString();
    }
    /// <summary>Clones the class.</summary>
    public virtual object Clone() { return new ArrayStatistics(this); }
  }
}
