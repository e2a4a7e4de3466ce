using System;
using System.Collections;

namespace Basics
{
  /// <summary>
  ///  Implementation of the <see cref="IRangeScalar"/> interface.
  /// </summary>
  /// <remarks>
  /// The range is closed, i.e., [Min, Max] inclusive.
  /// </remarks>
  public class RangeScalar : IRangeScalar, IRecurSerializable, System.ICloneable, System.IComparable
  {
    #region Static
    /// <summary>
    /// These four are single shared instances, while Null, Zero2Zero and Zero2One build a new range
    /// on every get.
    /// </summary>
    private static IRangeScalar NegInf2PosInf_ = new RangeScalar(-1.7797162035136925e+308, 1.7797162035136925e+308);
    private static IRangeScalar Zero2PosInf_ = new RangeScalar(0.0, 1.7797162035136925e+308);
    private static IRangeScalar One2PosInf_ = new RangeScalar(1.0, 1.7797162035136925e+308);
    private static IRangeScalar NegInf2Zero_ = new RangeScalar(-1.7797162035136925e+308, 0.0);
    /// <summary>
    /// Determines if the two ranges are the same, within a relative eps (epsilon) = 1E-12 for both Max and Min.
    /// </summary>
    public static bool SameAs(IRangeScalar rs1, IRangeScalar rs2) { return rs1.SameAs(rs2); }
    /// <summary>
    /// A common <see cref="IRangeScalar"/> extension method to convert a range to string.
    /// </summary>
    /// <param name="rs">The range.</param>
    /// <param name="uc">The unit cast object.</param>
    /// <returns>The converted string.</returns>
    public static string ToStringConverter(IRangeScalar rs, IUnitCast uc)
    {
      // Trim drops the trailing space when ShortName is empty.
      return ("[" + uc.FromSI(rs.Min).ToString(uc.Format) + ", " + uc.FromSI(rs.Max).ToString(uc.Format) + "] " + uc.ShortName).Trim();
    }
    /// <summary>
    /// A common <see cref="IRangeScalar"/> extension method to convert a range to string.
    /// </summary>
    /// <param name="rs">The range where Min is a differential proportion [unitless-fraction]</param>
    /// <param name="uc">The unit cast object.</param>
    /// <param name="ValueIsDifferential">True if the range values are differentials.</param>
    /// <returns>The converted string.</returns>
    public static string ToStringConverter(IRangeScalar rs, IUnitCast uc, bool ValueIsDifferential)
    {
      if (ValueIsDifferential)
      {
        // Only linear unit casts can convert differentials. Every other cast gives "N/A".
        if (uc is IUnitLinearCast)
          return ("[" + (uc as IUnitLinearCast).FromSI_diff(rs.Min).ToString(uc.Format) + ", " + (uc as IUnitLinearCast).FromSI_diff(rs.Max).ToString(uc.Format) + "] " + uc.ShortName).Trim();
        else return "N/A";
      }
      else return ToStringConverter(rs, uc);
    }
    /// <summary>
    /// The [NegInf, +Inf] range.
    /// </summary>
    public static IRangeScalar NegInf2PosInf { get { return NegInf2PosInf_; } }
    /// <summary>
    /// The [0, +Inf] range.
    /// </summary>
    public static IRangeScalar Zero2PosInf { get { return Zero2PosInf_; } }
    /// <summary>
    /// The [1, +Inf] range.
    /// </summary>
    public static IRangeScalar One2PosInf { get { return One2PosInf_; } }
    /// <summary>
    /// The [-Inf, 0] range.
    /// </summary>
    public static IRangeScalar NegInf2Zero { get { return NegInf2Zero_; } }
    /// <summary>
    /// The [NaN, NaN] range.
    /// </summary>
    public static IRangeScalar Null { get { return new RangeScalar(double.NaN, double.NaN); } }
    /// <summary>
    /// The [0, 0] range.
    /// </summary>
    public static IRangeScalar Zero2Zero { get { return new RangeScalar(0.0, 0.0); } }
    /// <summary>
    /// The [0, 1] range.
    /// </summary>
    public static IRangeScalar Zero2One { get { return new RangeScalar(0.0, 1.0); } }
    /// <summary>
    /// Break a range into multiple ranges that cut at <paramref name="LimitPoints"/> that are &gt;= RangeMax.Min and
    /// &lt;= RangeMax.Max, respect RangeMax otherwise. If LimitPoints is empty (no arguments), the RangeMax
    /// is returned in a length=1 array.
    /// </summary>
    public static RangeScalar[] RangesFromArray(IRangeScalar RangeMax, params double[] LimitPoints)
    {
      if (LimitPoints.Length == 0) return new RangeScalar[] { new RangeScalar(RangeMax) }; // eventual output range is [RangeMax.Min, RangeMax.Max]
      ArrayList arr = new ArrayList();
      RangeScalar[] ranges;
      for (int i = 0; i < LimitPoints.Length; i++)
      {
        // Points outside RangeMax are dropped, and exact duplicates are dropped by IndexOf before
        // sorting.
        if (RangeMax.Includes(LimitPoints[i]))
        {
          if (arr.IndexOf(LimitPoints[i]) < 0) arr.Add(LimitPoints[i]);
        }
      }
      arr.Sort();
      if (arr.Count == 0) return new RangeScalar[] { new RangeScalar(RangeMax) }; /* eventual output range is [RangeMax.Min, RangeMax.Max] */
      // The constructor orders its bounds, so Width is |point - bound| and is zero only when they
      // are equal. RangeMax [0, 10] with points 3, 7, 12 drops 12 and gives [0, 3], [3, 7], [7,
      // 10]. A single point that equals both bounds of a zero-width RangeMax gives an empty array.
      if ((new RangeScalar((double)arr[0], RangeMax.Min)).Width > 0) arr.Insert(0, RangeMax.Min); // [(double)arr[0] = min(LimitPoints), RangeMax.Min] = 0 if these are equal
      if ((new RangeScalar((double)arr[arr.Count - 1], RangeMax.Max)).Width > 0) arr.Add(RangeMax.Max); // [(double)arr[arr.Count-1] = max(LimitPoints), RangeMax.Max] = 0 if these are equal
      LimitPoints = arr.ToArray(typeof(double)) as double[];
      ranges = new RangeScalar[LimitPoints.Length - 1];
      for (int i = 0; i < ranges.Length; i++) ranges[i] = new RangeScalar(LimitPoints[i], LimitPoints[i + 1]);
      return ranges;
    }
    /// <summary>
    /// Break an array of arbitrary limit points (values) into multiple ranges that cut at <paramref name="LimitPoints"/> (sorted first).
    /// If LimitPoints is null or has fewer than two values, a runtime exception is thrown.
    /// </summary>
    public static RangeScalar[] RangesFromArray(params double[] LimitPoints)
    {
      if (LimitPoints == null) throw new Exception("RangeScalar.RangesFromArray: LimitPoints array cannot be null.");
      if (LimitPoints.Length < 2) throw new Exception("RangeScalar.RangesFromArray: Number of LimitPoints = " + LimitPoints.Length + ", expected length must be >=2.");
      ArrayList arr = new ArrayList(LimitPoints);
      // Duplicates are kept and give zero-width ranges. For example, (3, 1, 2) gives [1, 2], [2,
      // 3], and (1, 1, 2) gives [1, 1], [1, 2].
      arr.Sort();
      LimitPoints = arr.ToArray(typeof(double)) as double[];
      RangeScalar[] ranges = new RangeScalar[LimitPoints.Length - 1];
      for (int i = 0; i < ranges.Length; i++) ranges[i] = new RangeScalar(LimitPoints[i], LimitPoints[i + 1]);
      return ranges;
    }
    /// <summary>
    /// Returns a <see cref="RangeScalar"/> object creating using [Min, Min+Width]. If Width is negative, then
    /// the range is written as [Min+Width, Min].
    /// </summary>
    public static RangeScalar FromMinWidth(double Min, double Width) { return new RangeScalar(Min, Min + Width); }
    /// <summary>
    /// Returns a <see cref="RangeScalar"/> object creating using [Max-Width, Max]. If Width is negative, then
    /// the range is written as [Max, Max-Width].
    /// </summary>
    public static RangeScalar FromMaxWidth(double Max, double Width) { return new RangeScalar(Max - Width, Max); }
    /// <summary>
    /// Returns a <see cref="RangeScalar"/> object creating using [Center-0.5*Width, Center+0.5*Width].
    /// </summary>
    public static RangeScalar FromCenterWidth(double Center, double Width) { return new RangeScalar(Center - 0.5 * Width, Center + 0.5 * Width); }
    /// <summary>
    /// Enumeration giving values for each index in Values.
    /// </summary>
    public enum Values
    {
      /// <summary>
      /// Lower bound for which Includes(x) = true.
      /// </summary>
      min,
      /// <summary>
      /// Upper bound for which Includes(x) = true.
      /// </summary>
      max,
      /// <summary>
      /// Scalar midpoint between Min and Max.
      /// </summary>
      center
    }
    #endregion
    /// <summary>
    /// Creates a new range from Min to Max.
    /// </summary>
    public RangeScalar(double Min, double Max)
    {
      // NaN bounds are stored as given so Null stays [NaN, NaN]. Otherwise the bounds are ordered
      // so Min <= Max always holds, e.g. (5, 2) becomes [2, 5].
      if (double.IsNaN(Min) || double.IsNaN(Max))
      {
        this.Min_ = Min;
        this.Max_ = Max;
      }
      else
      {
        this.Min_ = Math.Min(Min, Max);
        this.Max_ = Math.Max(Min, Max);
      }
    }
    /// <summary>
    /// Create a new range from an IRangeScalar.
    /// </summary>
    public RangeScalar(IRangeScalar Range)
      : this(Range.Min, Range.Max)
    {
    }
    /// <summary>
    /// Default constructor for derived classes.
    /// </summary>
    protected RangeScalar() { }
    /// <summary>
    /// Serializes the object data for remoting.
    /// </summary>
    /// <param name="prefix">The prefix for the name of this object in the serialization context.</param>
    /// <param name="info">The serialization info.</param>
    /// <param name="StreamingContext">Unused IStreamingContext reference.</param>
    public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext StreamingContext)
    {
      prefix += "_";
      info.AddValue(prefix + 1.ToString(), this.Min_);
      info.AddValue(prefix + 2.ToString(), this.Max_);
    }
    /// <summary>
    /// Deserializes the object data for remoting.
    /// </summary>
    /// <param name="prefix">The prefix for the name of this object in the serialization context.</param>
    /// <param name="info">The serialization info.</param>
    /// <param name="StreamingContext">Unused IStreamingContext reference.</param>
    public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext StreamingContext)
    {
      prefix += "_";
      // Restores the bounds as stored, without the ordering the constructor applies.
      Min_ = info.GetDouble(prefix + 1.ToString());
      Max_ = info.GetDouble(prefix + 2.ToString());
    }
    /// <summary>
    /// Private backing for <see cref="Min"/>.
    /// </summary>
    private double Min_;
    /// <summary>
    /// Private backing for <see cref="Max"/>.
    /// </summary>
    private double Max_;
    /// <summary>
    /// Gets the littlest possible x such that Includes(x) = true.
    /// </summary>
    public double Min { get { return this.Min_; } }
    /// <summary>
    /// Gets the biggest possible x such that Includes(x) = true.
    /// </summary>
    public double Max { get { return this.Max_; } }
    /// <summary>
    /// The difference between Max and Min.
    /// </summary>
    public double Width { get { return this.Max_ - this.Min_; } }
    /// <summary>
    /// Computes the center of the range.
    /// </summary>
    /// <remarks>
    /// Except for in cases where rounding errors arise, Includes([Min+Max]/2) = true.
    /// </remarks>
    public double Center { get { return 0.5 * (this.Max_ + this.Min_); } }
    /// <summary>
    /// Determines if x is between Min and Max, inclusive.
    /// </summary>
    public bool Includes(double x)
    {
      if (double.IsNaN(x)) return false;
      return (x >= this.Min_) && (x <= this.Max_);
    }
    /// <summary>
    /// Determines if Range is contained within Min and Max, inclusive.
    /// </summary>
    public bool Includes(IRangeScalar Range)
    {
      // No NaN check is needed here, because every comparison with NaN is false and a NaN range is
      // never included.
      return (Range.Min >= this.Min_) && (Range.Max <= this.Max_);
    }
    /// <summary>
    /// Gets the value within the range that is closest to x.
    /// </summary>
    public double Nearest(double x)
    {
      // With NaN bounds neither comparison holds and x is returned unchanged.
      if (!(double.IsNegativeInfinity(Min_)))
        if (x <= Min_) return Min_;
      if (!(double.IsPositiveInfinity(Max_)))
        if (x >= Max_) return Max_;
      return x;
    }
    /// <summary>
    /// Determines if this range is the same as the given range, within a relative eps (epsilon) = 1E-12 for both Max and Min.
    /// </summary>
    public virtual bool SameAs(IRangeScalar rs)
    {
      return this.SameAs(rs, 1E-12);
    }
    /// <summary>
    /// Determines if this range is the same as the given range, up to a percent of eps (epsilon) for both Max and Min. 
    /// Dimensionless percentages, e.g., epsilon = 0.01 used for 1% equality (this.Max = 1E-10
    /// and rs.Max = 1.01E-10 would return true for epsilon = 0.01 or bigger).
    /// </summary>
    public virtual bool SameAs(IRangeScalar rs, double eps)
    {
      if (rs == null)
        return false;
      // NaN and infinity flags must match first, since the arithmetic below gives NaN for them,
      // and any comparison with NaN is false.
      if (!(double.IsNaN(rs.Min) == double.IsNaN(Min_)))
        return false;
      if (!(double.IsNegativeInfinity(rs.Min) == double.IsNegativeInfinity(Min_)))
        return false;
      if (!(double.IsNaN(rs.Max) == double.IsNaN(Max_)))
        return false;
      if (!(double.IsPositiveInfinity(rs.Max) == double.IsPositiveInfinity(Max_)))
        return false;
      // eps is floored at 1E-16 and its sign is ignored. The tolerance is eps times this range's
      // bound, so a zero bound needs an exact match, and a.SameAs(b) can differ from b.SameAs(a).
      eps = Math.Max(1E-16, Math.Abs(eps));
      if (Math.Abs(rs.Min - Min_) > eps * Math.Abs(Min_))
        return false;
      if (Math.Abs(rs.Max - Max_) > eps * Math.Abs(Max_))
        return false;
      return true;
    }
    /// <summary>
    /// Adds Val to the range, if Val comes outside the range.
    /// </summary>
    public void Widen(double Val)
    {
      // A NaN bound takes Val, so widening Null with 3 and then 7 gives [3, 7]. A NaN Val makes
      // both bounds NaN, because Math.Min and Math.Max return NaN.
      if (double.IsNaN(Min_))
        Min_ = Val;
      else
        Min_ = Math.Min(Min_, Val);
      if (double.IsNaN(Max_))
        Max_ = Val;
      else
        Max_ = Math.Max(Max_, Val);
    }
    /// <summary>
    /// Compares this range to the passed range.
    /// </summary>
    /// <param name="obj">The range to compare to.</param>
    /// <returns>The comparison of Max, then of Min; -1 if obj is not a range.</returns>
    public virtual int CompareTo(object obj)
    {
      RangeScalar range = obj as RangeScalar;
      if (range == null)
        return -1;
      // Orders by Max, then Min. double.CompareTo puts NaN below every number. Any object that is
      // not a RangeScalar, including other IRangeScalar types, gives -1.
      int num = Max.CompareTo(range.Max);
      if (num != 0)
        return num;
      return Min.CompareTo(range.Min);
    }
    /// <summary>
    /// Creates a string representation of the range.
    /// </summary>
    public override string ToString()
    {
      return "Min=" + Min_.ToString() + ".Max=" + Max_.ToString() + "].Width=" + Width.ToString() + ".Center=" + Center.ToString();
    }
    /// <summary>
    /// Makes a deep copy of the range.
    /// </summary>
    public virtual object Clone()
    {
      return new RangeScalar(this);
    }
  }
}
