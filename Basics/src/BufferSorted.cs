/*
 * Holds unique items in ascending order under CompareObjType, capped at LengthMax. When the cap is
 * passed, the smallest items are removed from the front. Add places items through IndexOf's
 * encoded binary search. The Objects setter copies the given items in their given order without
 * sorting. ObjectsChanged fires on Objects, Clear and an Add that inserts, but not when the
 * LengthMax setter trims.
 */
namespace Basics {
 using System;
 using System.Collections.Generic;
 
 public class BufferSorted<ObjType >: ObjectBaseChangeableModifiable, ICloneable, IChangeable, IModifiable {
  public static ObjType Null = default(ObjType);
  public const int LengthMaxMin = 2;
  /// <summary>
  /// Null sorts first, and the same reference compares equal.
  /// </summary>
  public static int Compare(IComparable obj1, IComparable obj2) {
   if (obj1 == obj2) return 0;
   if (obj1 == null) return -1;
   if (obj2 == null) return 1;
   return obj1.CompareTo(obj2);
  }
  /// <summary>
  /// Values that are not IComparable become null and compare equal to each other.
  /// </summary>
  private static int Compare_CastToIComparable(ObjType obj1, ObjType obj2) {
   return Compare(obj1 as IComparable, obj2 as IComparable);
  }
  /// <summary>
  /// Must be set before Add or IndexOf runs on a non-empty buffer. The parameterless constructor
  /// sets it only when ObjType implements IComparable.
  /// </summary>
  public Func<ObjType, ObjType, int> CompareObjType;
  public object Tag = null;
  private List<ObjType> lst_History = new List<ObjType>();
  public BufferSorted() {
   if (typeof(IComparable).IsAssignableFrom(typeof(ObjType)))
    CompareObjType = Compare_CastToIComparable;
  }
  public BufferSorted(int LengthMax, Func<ObjType, ObjType, int> CompareObjType) {
   this.CompareObjType = CompareObjType;
   this.LengthMax = LengthMax;
  }

  public ObjType[] Objects {
   get {
    return lst_History.ToArray();
   }
   set {
    // Null clears the buffer. The items are neither deduplicated nor trimmed to LengthMax.
    if (value == null) value = new ObjType[0];
    lst_History.Clear();
    lst_History.AddRange(value);
    if (ObjectsChanged != null) ObjectsChanged(this, EventArgs.Empty);
   }
  }
  public event EventHandler ObjectsChanged;
  public void Clear() {
   Objects = null;
  }
  public int Length {
   get {
    return lst_History.Count;
   }
  }
  private int LengthMax_ = 1024;
  public int LengthMax {
   get {
    return LengthMax_;
   }
   set {
    // Clamped, so 0 becomes 2. Shrinking drops the smallest items.
    LengthMax_ = Math.Max(LengthMaxMin, value);
    EnforceLengthMax();
   }
  }
  public ObjType this[int index] {
   get {
    return lst_History[index];
   }
  }
  public bool Contains(ObjType Obj) {
   return lst_History.Contains(Obj);
  }
  /// <summary>
  /// A return of k &gt;= 0 is the index of an equal item, or 0 when Obj is at or before the first
  /// item. A return of -k means insert at k. For [10,20,30]: 5 gives 0, 40 gives -3, 30 gives 2,
  /// and 25 narrows to lo=1, hi=2 and gives -2.
  /// </summary>
  public int IndexOf(ObjType Obj) {
   int n = lst_History.Count;
   if (n == 0 || CompareObjType(Obj, lst_History[0]) <= 0)
    return 0;
   if (CompareObjType(Obj, lst_History[n-1]) > 0)
    return -n;
   if (CompareObjType(Obj, lst_History[n-1]) == 0)
    return n-1;
   int lo = 0;
   int hi = n-1;
   for (;;) {
    int mid = (lo+hi)/2;
    if (mid == lo || mid == hi) return CompareObjType(Obj, lst_History[lo]) == 0 ? -lo : -hi;
    int res = CompareObjType(Obj, lst_History[mid]);
    if (res == 0) return mid;
    if (res < 0) {
     hi = mid;
     if (lo+1 >= hi) return -hi;
    } else {
     lo = mid;
     if (lo+1 >= hi) return -hi;
    }
   }
  }
  public void Add(ObjType Obj) {
   if (lst_History.Count == 0) {
    lst_History.Add(Obj); 
    if (ObjectsChanged != null) ObjectsChanged(this, EventArgs.Empty);
    return;
   }
   int i = IndexOf(Obj);
   // An equal item was found, so the duplicate is ignored.
   if (i > 0) return;
   // An IndexOf result of 0 is ambiguous, so equality with the first item is rechecked here.
   if (i == 0 && CompareObjType(Obj, lst_History[0]) == 0) return;
   // A full buffer would trim a new smallest item straight away, so it is skipped.
   if (i == 0 && lst_History.Count >= LengthMax) return;
   // Inserting can exceed LengthMax, and the trim removes the front. With LengthMax 2, adding 15
   // to [10,20] gives [10,15,20] and then [15,20].
   lst_History.Insert(-i, Obj);
   EnforceLengthMax();
   if (ObjectsChanged != null) ObjectsChanged(this, EventArgs.Empty);
  }
  public object Clone() {
   // Only the items, the limit and the comparer are copied. Handlers and Tag are not copied.
   BufferSorted<ObjType> lc = new BufferSorted<ObjType>();
   lc.CompareObjType = CompareObjType;
   lc.lst_History.AddRange(lst_History);
   lc.LengthMax_ = LengthMax_;
   return lc;
  }
  public override string ToString() {
   return "BufferSorted<"+typeof(ObjType).Name+">.Length="+Length.ToString()+".LengthMax="+LengthMax.ToString();
  }
  /// <summary>
  /// Removes the excess from the low end, index 0 upward.
  /// </summary>
  private void EnforceLengthMax() {
   if (lst_History.Count > LengthMax_)
    lst_History.RemoveRange(0, lst_History.Count-LengthMax_);
  }
 }
}
