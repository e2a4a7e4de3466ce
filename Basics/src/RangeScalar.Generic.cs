using System;
using System.Runtime.Serialization;

namespace Basics {

  /// <summary>
  /// Scalar range, where min and max are inclusive.
  /// </summary>
  /// <typeparam name="T">Any type that implements IComparable</typeparam>
  public class RangeScalar<T> : IRecurSerializable, ICloneable, IComparable where T : IComparable, new() {
    private T Min_;
    private T Max_;

    public event EventHandler MinMaxChanged;

    /// <summary>
    /// Returns new a minmax object that is the outer bound of the two arguments, and does 
    /// not return null so long as either of the two arguments is not null.
    /// </summary>
    /// <param name="Range1"></param>
    /// <param name="Range2"></param>
    /// <returns></returns>
    public static RangeScalar<T> operator +(RangeScalar<T> Range1, RangeScalar<T> Range2) {
      //    get min and max from each range and grow the return value range accordingly
      if (Range1 == null)
        return Range2;
      // A null argument returns the other argument itself, not a copy, so later changes to the
      // result affect that instance; two nulls give null.
      if (Range2 == null)
        return Range1;
      T r1Min = Range1.Min;
      T r2Min = Range2.Min;
      T r1Max = Range1.Max;
      T r2Max = Range2.Max;
      // Takes the smaller minimum and the larger maximum, e.g. [1,4] + [2,6] gives [1,6].
      return new RangeScalar<T>(((r1Min.CompareTo(r2Min) <= 0) ? r1Min : r2Min), ((r1Max.CompareTo(r2Max) >= 0) ? r1Max : r2Max));
    }

    /// <summary>
    /// Returns a new object representing the intersection of the two ranges or 
    /// a new unassigned instance if there is no interesection.
    /// </summary>
    /// <param name="Range1">An instance of a MinMax class.  No action if null</param>
    /// <param name="Range2">Another instance of a MinMax class.  No action if null</param>
    /// <returns></returns>
    public static RangeScalar<T> operator ^(RangeScalar<T> Range1, RangeScalar<T> Range2) {
      if (Range1 == null)
        return Range2;
      if (Range2 == null)
        return Range1;
      T r1Min = Range1.Min;
      T r2Min = Range2.Min;
      T r1Max = Range1.Max;
      T r2Max = Range2.Max;

      // Bounds that only touch still overlap because both ends are inclusive, e.g. [1,3] ^ [3,5]
      // gives [3,3]; disjoint ranges give an unassigned instance, not null.
      if ((r1Max.CompareToSafe(r2Min) < 0) || (r2Max.CompareToSafe(r1Min) < 0))
        return new RangeScalar<T>();
      else {
        T min = (r1Min.CompareToSafe(r2Min) >= 0) ? r1Min : r2Min;
        T max = (r1Max.CompareToSafe(r2Max) <= 0) ? r1Max : r2Max;
        return new RangeScalar<T>(min, max);
      }
    }



    /// <summary>
    /// Creates a new default (unassigned) instance of this class.
    /// </summary>
    /// 
    public RangeScalar() {
    }

    /// <summary>
    /// Creates a scalar range object consistent with the arguments.
    /// </summary>
    /// <param name="Min">The minimum of the range.</param>
    /// <param name="Max">The maximum of the range.</param>
    /// <remarks>
    /// <para>
    /// Attention is called to the fact that if <b>Min</b> is passed 
    /// as larger than <b>Max</b>, then the constructor swaps these 
    /// values when attempting to correct the situation.
    /// </para>
    /// </remarks>
    /// 
    public RangeScalar(T Min, T Max) {
      Assign(Min, Max);
    }

    /// <summary>
    /// Bounds that implement ICloneable are cloned so the copy does not share them with the source;
    /// no reordering is done and MinMaxChanged is not raised.
    /// </summary>
    public RangeScalar(RangeScalar<T> Range) {
      if (Range.Min is ICloneable)
        Min_ = (T)((Range.Min as ICloneable).CloneSmart());
      else
        Min_ = Range.Min;
      if (Range.Max is ICloneable)
        Max_ = (T)((Range.Max as ICloneable).CloneSmart());
      else
        Max_ = Range.Max;
    }

    public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext StreamingContext) {
      // Keys are the prefix, an underscore and the field name, e.g. prefix "R" gives "R_Min_" and
      // "R_Max_", so renaming a field changes the stored keys.
      prefix += "_";
      info.AddValue(prefix + nameof(Min_), Min);
      info.AddValue(prefix + nameof(Max_), Max);
    }

    /// <summary>
    /// Restores the fields directly, so no swap is applied and MinMaxChanged is not raised.
    /// </summary>
    public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext StreamingContext) {
      prefix += "_";
      Min_ = (T)info.GetValue(prefix + nameof(Min_), typeof(T));
      Max_ = (T)info.GetValue(prefix + nameof(Max_), typeof(T));
    }

    /// <summary>
    /// Assigns a Min and Max for this instance.
    /// </summary>
    /// <param name="Min">The minimum of the range.</param>
    /// <param name="Max">The maximum of the range.</param>
    /// <remarks>
    /// <para>
    /// Attention is called to the fact that if <b>Min</b> is passed 
    /// as larger than <b>Max</b>, then the method swaps these values.
    /// </para>
    /// </remarks>
    public void Assign(T Min, T Max) {
      // Swapping keeps Min no greater than Max, e.g. Assign(5, 2) stores [2,5].
      if (Min.CompareToSafe(Max) > 0) {
        Min_ = Max;
        Max_ = Min;
      }
      else {
        Min_ = Min;
        Max_ = Max;
      }
      // Raised after both bounds are set, even when the values did not change.
      if (MinMaxChanged != null)
        MinMaxChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Returns true if this range is about the same as the arguments
    /// </summary>
    /// <param name="rs"></param>
    /// <returns></returns>
    public bool SameAs(RangeScalar<T> rs) {
      return (Min.CompareTo(rs.Min) == 0) && (Max.CompareTo(rs.Max) == 0);
    }

    /// <summary>
    /// Gets the minimum of the range.
    /// </summary>
    public T Min {
      get { return Min_; }
    }

    /// <summary>
    /// Gets the maximum of the range.
    /// </summary>
    public T Max {
      get { return Max_; }
    }

    /// <summary>
    /// Tests discriminant for intersection with another instance.
    /// </summary>
    /// <param name="Range">Another instance to test.</param>
    /// <returns>
    /// True if this instance intersects the supplied instance.
    /// </returns>
    /// <remarks>
    /// <para>
    /// This operation is reflexive so that <b>A.Intersects(B)</b> 
    /// produces the same result as <b>B.Intersects(A)</b>.
    /// </para>
    /// </remarks> 
    public bool Intersects(RangeScalar<T> Range) {
      // Both ends are inclusive, so ranges that share only an endpoint intersect.
      if (Range == null)
        return false;

      // test if whole range is outside the range
      if (Max.CompareToSafe(Range.Min) < 0)
        return false;

      // test if whole range is outofbounds of range
      if (Range.Max.CompareToSafe(this.Min) < 0)
        return false;

      return true;
    }

    /// <summary>
    /// Tests to see if this instance contains in its scope a supplied value.
    /// </summary>
    /// <param name="Value">The value to test.</param>
    /// <returns>
    /// True if the value is within the instance, false if not.
    /// </returns>
    public bool Contains(T Value) {
      // Both ends are inclusive, so a value equal to Min or Max is contained.
      return ((Min.CompareTo(Value) <= 0) && (Max.CompareTo(Value) >= 0));
    }

    /// <summary>
    /// Returns true if there are not different values in this class.
    /// </summary>
    /// <returns></returns>
    public bool IsSinglePoint {
      get { return Min_.CompareToSafe(Max_) == 0; }
    }

    /// <summary>
    /// Returns the outer bounds of the specified <b>MinMax</b> instances and this instance as a new <b>MinMax</b> class.
    /// </summary>
    /// <param name="Range">The range to combine with this range.</param>
    /// <returns>
    /// A new instance of this class representing the outer bounds of this instance and the supplied instance.
    /// </returns>
    public RangeScalar<T> Envelope(RangeScalar<T> Range) {
      // On equal bounds the supplied range's value is taken.
      return new RangeScalar<T>((Min.CompareToSafe(Range.Min) < 0) ? Min : Range.Min, (Max.CompareToSafe(Range.Max) > 0) ? Max : Range.Max);
    }

    public int CompareTo(object obj) {
      // Anything that is not a range of the same T, null included, sorts before this instance.
      if (!(obj is RangeScalar<T>))
        return -1;
      RangeScalar<T> rs = (RangeScalar<T>)obj;
      // Orders by Min first and uses Max only to break ties.
      int c = Min.CompareTo(rs.Min);
      if (c != 0)
        return c;
      return Max.CompareTo(rs.Max);
    }

    /// <summary>
    /// Returns a string representation of this instance.
    /// </summary>
    /// <returns>A string that represents this instance.</returns>
    public override string ToString() {
      // A null bound prints as empty text, e.g. "[, ]".
      return "[" + Min?.ToString() + ", " + Max?.ToString() + "]";
    }

    /// <summary>
    /// Deep clones this object
    /// </summary>
    /// <returns></returns>
    public object Clone() {
      return new RangeScalar<T>(this);
    }
  }
}
