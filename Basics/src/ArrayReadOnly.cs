/*
 * Wraps arrays of one to five dimensions so that callers can read elements but have no setter
 * through which to write them. Each wrapper holds the array it was given by reference, so later
 * changes made through the caller's own reference stay visible. The ~ operator hands out that same
 * inner array. ToArray and Clone instead copy it with Array.Clone, a shallow copy in which
 * reference-type elements remain shared. The one-dimensional wrapper can also be serialized by key
 * and converted into a wrapper of a base element type.
 */
using System;
using System.Collections.Generic;

namespace Basics {
  public class ArrayReadOnlyDim2<T> : ICloneable {
    private T[,] val;
    /// <summary>
    /// Returns the wrapped array itself, not a copy, so writing to the result changes what the
    /// wrapper reads.
    /// </summary>
    public static T[,] operator~(ArrayReadOnlyDim2<T> aro) { return aro.val; }
    /// <summary>
    /// A null array becomes an empty 0x0 array, so Length on the result returns 0 instead of
    /// failing.
    /// </summary>
    public static implicit operator ArrayReadOnlyDim2<T>(T[,] array) { return new ArrayReadOnlyDim2<T>((array!=null) ? array : new T[0,0]); }
    public ArrayReadOnlyDim2(T[,] val) { this.val=val; }
    public int Length { get { return val.Length; } }
    public int GetLength(int dimension) { return val.GetLength(dimension); }
    public void CopyTo(Array array, int index) { val.CopyTo(array, index); }
    public T this[int index1, int index2] { get { return val[index1, index2]; } }
    public Type BaseType { get { return typeof(T); } }
    /// <summary>
    /// The copy is shallow: for reference types, the new array points at the same element objects.
    /// </summary>
    public T[,] ToArray() { return val.Clone() as T[,]; }
    /// <summary>
    /// Builds the new wrapper from ToArray, so the clone does not share its array with this
    /// instance.
    /// </summary>
    public object Clone() { return new ArrayReadOnlyDim2<T>(this.ToArray()); }
  }

  public class ArrayReadOnlyDim3<T> : ICloneable {
    private T[,,] val;
    public static T[,,] operator~(ArrayReadOnlyDim3<T> aro) { return aro.val; }
    public ArrayReadOnlyDim3(T[,,] val) { this.val=val; }
    public int Length { get { return val.Length; } }
    public void CopyTo(Array array, int index) { val.CopyTo(array, index); }
    public T this[int index1, int index2, int index3] { get { return val[index1, index2, index3]; } }
    public Type BaseType { get { return typeof(T); } }
    public T[,,] ToArray() { return val.Clone()as T[,,]; }
    public object Clone() { return new ArrayReadOnlyDim3<T>(this.ToArray()); }
  }

  public class ArrayReadOnlyDim4<T> : ICloneable {
    private T[,,,] val;
    public static T[,,,] operator~(ArrayReadOnlyDim4<T> aro) { return aro.val; }
    public ArrayReadOnlyDim4(T[,,,] val) { this.val=val; }
    public int Length { get { return val.Length; } }
    public int GetLength(int dimension) { return val.GetLength(dimension); }
    public void CopyTo(Array array, int index) { val.CopyTo(array, index); }
    public T this[int index1, int index2, int index3, int index4] { get { return val[index1, index2, index3, index4]; } }
    public Type BaseType { get { return typeof(T); } }
    public T[,,,] ToArray() { return val.Clone()as T[,,,]; }
    public object Clone() { return new ArrayReadOnlyDim4<T>(this.ToArray()); }
  }

  public class ArrayReadOnlyDim5<T> : ICloneable {
    private T[,,,,] val;
    public static T[,,,,] operator~(ArrayReadOnlyDim5<T> aro) { return aro.val; }
    public ArrayReadOnlyDim5(T[,,,,] val) { this.val=val; }
    public int Length { get { return val.Length; } }
    public int GetLength(int dimension) { return val.GetLength(dimension); }
    public void CopyTo(Array array, int index) { val.CopyTo(array, index); }
    public T this[int index1, int index2, int index3, int index4, int index5] { get { return val[index1, index2, index3, index4, index5]; } }
    public Type BaseType { get { return typeof(T); } }
    public T[,,,,] ToArray() { return val.Clone() as T[,,,,]; }
    public object Clone() { return new ArrayReadOnlyDim5<T>(this.ToArray()); }
  }

  public class ArrayReadOnlyScalar<T> : IRecurSerializable, ICloneable {
    public static T[] operator~(ArrayReadOnlyScalar<T> aro) { return aro.val; }
    public static implicit operator ArrayReadOnlyScalar<T>(T[] array) { return new ArrayReadOnlyScalar<T>((array != null) ? array : new T[0]); }
    /// <summary>
    /// Copies element by element with a cast through object. This is allowed when T_to is T or one
    /// of its base types or interfaces, for example string to object; any other target type throws.
    /// The result always holds a new array.
    /// </summary>
    public static ArrayReadOnlyScalar<T_to> Convert<T_to>(ArrayReadOnlyScalar<T> aro) { if(typeof(T_to).IsAssignableFrom(typeof(T))) { T[] From = aro.val; T_to[] To = new T_to[From.Length]; for(int i = 0; i < To.Length; i++) To[i] = (T_to)(object)From[i]; return new ArrayReadOnlyScalar<T_to>(To); } else throw new Exception("ArrayReadOnlyScalar<T>.Convert: Target type '"+typeof(T_to).Name+"' is not assignable from source type '"+aro.BaseType.Name+"'."); }
    private T[] val;
    /// <summary>
    /// The params form lets callers pass elements directly, for example new
    /// ArrayReadOnlyScalar&lt;int&gt;(1, 2, 3).
    /// </summary>
    public ArrayReadOnlyScalar(params T[] val) { this.val=val; }
    public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
      prefix = prefix + "_";
      // Stores only the element array, under the key prefix_1, which SetObjectData reads back.
      info.AddValue(prefix + "1", val);
    }
    public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
      prefix = prefix + "_";
      val = info.GetValue(prefix + "1", typeof(T[])) as T[];
    }

    /// <summary>
    /// Reports 0 when no array is held, for example after SetObjectData read a value that was not a
    /// T[] and the cast with as gave null.
    /// </summary>
    public int Length { get { return val!=null ? val.Length : 0; } }
    public void CopyTo(Array array, int index) { val.CopyTo(array, index); }
    public T this[int index] { get { return val[index]; } }
    public Type BaseType { get { return typeof(T); } }

    public T[] ToArray() { return val.Clone() as T[]; }
    public object Clone() { return new ArrayReadOnlyScalar<T>(this.ToArray()); }
    public override string ToString() { return base.ToString()+".Length="+val.Length.ToString(); }
  }

}
