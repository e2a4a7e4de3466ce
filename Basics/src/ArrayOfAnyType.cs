/*
 * Keeps a sparse mapping from indices of any type to objects, backed by a Dictionary, in which a
 * chosen Null value stands for every absent entry. Reads of missing indices return Null, and
 * assigning Null through the indexer removes the entry. The indexer setter checks the read-only
 * and locked-object rules, updates the dictionary, raises ValueChanged and sets DataChanged.
 * Assign and SetObjectData replace the whole content without raising ValueChanged. Serialization
 * writes keys and values as two parallel arrays, which line up because a Dictionary enumerates
 * Keys and Values in the same order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Basics {

  public class IndexEventArgs<IndexType> : EventArgs {
    public IndexType Index;
  }
  public class ArrayOfAnyTypeEventArgs<IndexType,ObjectType> : IndexEventArgs<IndexType> {
    public ObjectType ValueOld;
    public ObjectType ValueNew;
  }

  public class ArrayOfAnyType<IndexType,ObjectType> : ObjectBaseChangeableModifiable,ICloneable,IRecurSerializable
  {
    /// <summary>
    /// Null is returned for a missing object and Null_index for a missing index; both start as the
    /// default of their type until assigned.
    /// </summary>
    public ObjectType Null;
    public IndexType Null_index;
    public string Name = string.Empty;
    Dictionary<IndexType,ObjectType> dic;
    bool ReadOnly_ = false; // if readonly, array cannot be changed directly, but object can
    /// <summary>
    /// A single args instance is reused for every ValueChanged event and reset to Null afterwards,
    /// so handlers must copy any values they want to keep beyond the call.
    /// </summary>
    ArrayOfAnyTypeEventArgs<IndexType,ObjectType> ValueChangedEventArgs = new ArrayOfAnyTypeEventArgs<IndexType,ObjectType>();
    bool PreserveLockedObjects_ = false;  // object at index cannot be changed, if the object is locked
                                          // changing object requires removing item at given index and adding new item with changed object
    // Constructor
    public ArrayOfAnyType() { dic = new Dictionary<IndexType,ObjectType>(); }
    public ArrayOfAnyType(IndexType[] Idx, ObjectType[] Obj) : this() { Assign(Idx, Obj); }
    // IRecurSerializable
    public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
      // Entries are written under the keys prefix_0 to prefix_5, and SetObjectData reads the same
      // keys, so the numbering must stay in step on both sides.
      prefix = prefix + "_";
      info.AddValue(prefix + "0", Null);
      info.AddValue(prefix + "1", Null_index);
      info.AddValue(prefix + "2", ToObjectArray());
      info.AddValue(prefix + "3", ToIndexArray());
      info.AddValue(prefix + "4", ReadOnly_);
      info.AddValue(prefix + "5", Name);
      DataChanged = false;
    }
    public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
      prefix = prefix + "_";
      Null = (ObjectType)info.GetValue(prefix + "0", typeof(ObjectType));
      Null_index = (IndexType)info.GetValue(prefix + "1", typeof(IndexType));
      var objs = info.GetValue(prefix + "2", typeof(ObjectType[])) as ObjectType[];
      var idxs = info.GetValue(prefix + "3", typeof(IndexType[])) as IndexType[];
      ReadOnly_ = info.GetBoolean(prefix + "4");
      Name = info.GetString(prefix + "5");
      // Assign sets DataChanged, so the flag is cleared again once loading is finished.
      Assign(idxs, objs);
      DataChanged = false;
    }
    // Assign
    public void Assign(ArrayOfAnyType<IndexType,ObjectType> From) {
      if(From == null) Clear(); else Assign(From.ToIndexArray(), From.ToObjectArray()); }
    public void Assign(IndexType[] Idx, ObjectType[] Obj) {
      if(Idx == null && Obj == null) {
        Clear();
      } else if(Idx == null) {
        ExceptionRequest("ArrayOfAnyType<"+TypeofIndex.Name+","+TypeofObject.Name+">.Assign: Index array cannot be null");
      } else if(Obj == null) {
        ExceptionRequest("ArrayOfAnyType<"+TypeofIndex.Name+","+TypeofObject.Name+">.Assign: Object array cannot be null");
      } else if(Obj.Length != Idx.Length) {
        ExceptionRequest("ArrayOfAnyType<"+TypeofIndex.Name+","+TypeofObject.Name+">.Assign: Array size mismatch, Idx.Length = "+Idx.Length.ToString()+", Obj.Length = "+Obj.Length.ToString()+".");
      } else { int n = Idx.Length;
        // Builds a new dictionary instead of clearing the old one. For a duplicate index the later
        // object wins; for example, Idx {1,1} with Obj {a,b} gives {1: b}. Unlike the indexer
        // setter, Assign stores objects equal to Null as real entries.
        dic = new Dictionary<IndexType,ObjectType>(n);
        for(int i=0;i<n;i++) {
          // A pair that the Dictionary rejects, such as one with a null key, is reported through
          // ExceptionRequest together with its position and values.
          try {
            if(dic.ContainsKey(Idx[i])) dic.Remove(Idx[i]);
            dic.Add(Idx[i], Obj[i]);
          } catch(Exception e) { ExceptionRequest("ArrayOfAnyType<"+TypeofIndex.Name+","+TypeofObject.Name+">.Assign: Assign exception, Idx["+i.ToString()+"] = "+Idx[i]?.ToString()+", Obj["+i.ToString()+"] = "+Obj[i]?.ToString()+".", e); } }
        DataChanged = true; }
    }
    public void Clear() { dic.Clear(); }
    /// <summary>
    /// A missing index yields Null rather than an exception.
    /// </summary>
    public ObjectType this[IndexType idx] { get { ObjectType ret; if(dic.TryGetValue(idx, out ret)) return ret; else return Null; }
      set { if(ReadOnly_) {
          ExceptionRequest("Array '"+Name+"' is read only and object at "+idx?.ToString()+" is locked and cannot be changed.");
        } else {
          // v stays Null when the index is new, so ValueOld reports Null for an insertion.
          var v = Null;
          if(dic.ContainsKey(idx)) {
            v = dic[idx];
            // Setting a value that CompareTo finds equal to the stored one does nothing: no event
            // is raised and DataChanged is left as it was.
            if((v is IComparable) && (v as IComparable).CompareTo(value) == 0) return;
            if(PreserveLockedObjects_ && (v is ILockable) && (v as ILockable).Locked) {
              ExceptionRequest("Object '"+v?.ToString()+"' of array '"+Name+"' at "+idx?.ToString()+" is locked and cannot be changed."); return; }
            dic.Remove(idx);
          }
          // Values equal to Null are not stored, so assigning Null deletes the entry and Length
          // drops by one.
          if(!Equals(value,Null)) dic.Add(idx, value);
          if(ValueChanged != null) {
            ValueChangedEventArgs.Index = idx;
            ValueChangedEventArgs.ValueOld = v;
            ValueChangedEventArgs.ValueNew = value;
            ValueChanged(this, ValueChangedEventArgs);
            ValueChangedEventArgs.Index = Null_index;
            ValueChangedEventArgs.ValueOld = Null;
            ValueChangedEventArgs.ValueNew = Null; }
          DataChanged = true; } } }
    public int Length { get => dic.Count; }
    public event ArrayOfAnyTypeEventHandler<IndexType,ObjectType> ValueChanged;
    /// <summary>
    /// Looks up each requested index in turn and puts Null where an index is not present. For
    /// example, indices {a, x} with only a stored give {object at a, Null}.
    /// </summary>
    public ObjectType[]  this[params IndexType[] Idx] { get { ObjectType o; var ret = new ObjectType[Idx.Length]; for(int i = 0; i < ret.Length; i++) ret[i] = dic.TryGetValue(Idx[i], out o) ? o : Null; return ret; } }
    public ObjectType[] ToObjectArray() { var arr = new ObjectType[dic.Count]; dic.Values.CopyTo(arr, 0); return arr; }
    public ObjectType[] ToObjectArray(params IndexType[] Indices) { var arr = new ObjectType[Indices.Length]; for(int i = 0; i < Indices.Length; i++) arr[i] = this[Indices[i]]; return arr; }
    public IndexType[] ToIndexArray() { var arr = new IndexType[dic.Count]; dic.Keys.CopyTo(arr, 0); return arr; }
    /// <summary>
    /// ReadOnlyChanged fires only when the flag actually changes value; the same holds for
    /// PreserveLockedObjectsChanged below.
    /// </summary>
    public bool ReadOnly { get => ReadOnly_; set { if(ReadOnly_ == value) return; ReadOnly_ = value; if(ReadOnlyChanged != null) ReadOnlyChanged(this, EventArgs.Empty); } }
    public event EventHandler ReadOnlyChanged;
    public bool PreserveLockedObjects { get => PreserveLockedObjects_; set { if(PreserveLockedObjects_ == value) return; PreserveLockedObjects_ = value; if(PreserveLockedObjectsChanged != null) PreserveLockedObjectsChanged(this, EventArgs.Empty); } }
    public event EventHandler PreserveLockedObjectsChanged;
    public IndexType ToIndex(ObjectType Obj) {
      // Searches the values linearly, then looks up the found position in the key array, which
      // relies on Keys and Values sharing one order. The first matching object wins, and
      // Null_index is returned when nothing matches.
      var lst = new ArrayList((ICollection)dic.Values);
      var i = lst.IndexOf(Obj);
      if(i < 0) return Null_index; else return ToIndexArray()[i]; }
    /// <summary>
    /// Both helpers return a position within ToIndexArray or ToObjectArray, or -1 when the item is
    /// not found.
    /// </summary>
    public int ToIndexOfIndexArray(IndexType Idx) { return new ArrayList((ICollection)dic.Keys).IndexOf(Idx); }
    public int ToIndexOfObjectArray(ObjectType Obj) { return new ArrayList((ICollection)dic.Values).IndexOf(Obj); }
    public Type TypeofIndex { get => typeof(IndexType); }
    public Type TypeofObject { get => typeof(ObjectType); }
    public override string ToString() {
      string ret = "Basics.ArrayOfAnyType<"+typeof(IndexType).Name+","+typeof(ObjectType).Name+">["+Length.ToString()+"]";
      if(ReadOnly_) ret = ret + " ReadOnly";
      return ret; }
    public virtual object Clone() {
      // Keys, and then objects, are cloned when their type implements ICloneable, otherwise when
      // it implements IRecurSerializable; if neither applies, the references are shared with the
      // clone.
      var i = ToIndexArray();
      if(typeof(ICloneable).IsAssignableFrom(typeof(IndexType)))  i = i.Convert(itx => (IndexType)(itx as ICloneable).Clone()); else
      if(typeof(IRecurSerializable).IsAssignableFrom(typeof(IndexType)))  i = i.Convert(itx => (IndexType)(object)(itx as IRecurSerializable).Clone());
      var o = ToObjectArray();
      if(typeof(ICloneable).IsAssignableFrom(typeof(ObjectType))) o = o.Convert(ox => (ObjectType)(ox as ICloneable).Clone()); else
      if(typeof(IRecurSerializable).IsAssignableFrom(typeof(ObjectType))) o = o.Convert(ox => (ObjectType)(object)(ox as IRecurSerializable).Clone());
      // Only the pairs are copied: Name, Null, Null_index, ReadOnly and PreserveLockedObjects keep
      // their default values in the clone.
      return new ArrayOfAnyType<IndexType,ObjectType>(i, o); }
  }
}
