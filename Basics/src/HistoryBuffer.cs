using System;
using System.Collections.Generic;

namespace Basics
{
    /// <summary>
    /// A recent history of selected objects.
    /// </summary>
    /// <typeparam name="ObjType">Object type for this history.</typeparam>
    public class HistoryBuffer<ObjType> : ObjectBaseChangeableModifiable, ICloneable
    {
        /// <summary>
        /// Delegate for object to name transformations.
        /// </summary>
        /// <param name="Obj">Object to transform into a display name.</param>
        /// <returns>Display name of the object.</returns>
        public delegate string ToDisplayName(ObjType Obj);
        /// <summary>
        /// Value representing the null-pointer for a objects of ObjType.
        /// </summary>
        public static ObjType Null;
        /// <summary>
        /// Upper limit of the max. history size.
        /// </summary>
        const int LengthMaxMax = 1024;
        /// <summary>
        /// Conversion method of an object into its display name.
        /// </summary>
        ToDisplayName ToName;
        /// <summary>
        /// Free user data attached to this history.
        /// </summary>
        public object Tag;
        /// <summary>
        /// Internal storage.
        /// </summary>
        List<ObjType> lst_History = new List<ObjType>();
        /// <summary>
        /// Internal max. history size.
        /// </summary>
        int LengthMax_ = 32;
        /// <summary>
        /// Optional object comparison control.
        /// </summary>
        public Func<ObjType,ObjType,bool> IsSameObject = null;
        /// <summary>
        /// Creator.
        /// </summary>
        /// <param name="ToDisplayName">Method to transform an object into its display name.</param>
        public HistoryBuffer(ToDisplayName ToDisplayName) { ToName = ToDisplayName; }
        /// <summary>
        /// Creator.
        /// </summary>
        public HistoryBuffer() : this(Obj => Obj.ToString()) { }
        /// <summary>
        /// Find the object by its display name.
        /// </summary>
        /// <param name="DisplayName">Display name of the object to find.</param>
        /// <returns>The object found or null as its default.</returns>
        public ObjType ObjectFromDisplayName(string DisplayName)
        {
            // A null name or an empty one gives Null, which is the default value of ObjType.
            if (DisplayName == null) return Null;
            if (DisplayName.Length > 0)
                for (int k = 0; k < lst_History.Count; k++) 
                    if (ToName(lst_History[k]) == DisplayName) return lst_History[k];
            return Null;
        }
        /// <summary>
        /// Gets the display name of an object.
        /// </summary>
        /// <param name="Obj">The given object.</param>
        /// <returns>The display name of the object.</returns>
        public string ObjectToDisplayName(ObjType Obj) { if (Obj == null) return String.Empty; return ToName(Obj); }
        /// <summary>
        /// Gets the history of display names.
        /// </summary>
        public string[] DisplayNames { get { string[] s = new string[lst_History.Count]; for (int k = 0; k < s.Length; k++) s[k] = ToName(lst_History[k]); return s; } }
        /// <summary>
        /// Gets or sets the history.
        /// </summary>
        public ObjType[] Objects
        {
            get { return lst_History.ToArray(); }
            set
            {
                if (value == null) value = new ObjType[0];
                // The given array is copied into a new list and is not cut to LengthMax here.
                lst_History = new List<ObjType>(value);
                if (ObjectsChanged != null) ObjectsChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Adds an object to the history.
        /// </summary>
        /// <param name="Obj">Object to add to th history.</param>
        /// <param name="IsSameObject">Object comparison used for this call only.</param>
        public void Add(ObjType Obj, Func<ObjType,ObjType,bool> IsSameObject) { var IsSameObject_Backup = this.IsSameObject; this.IsSameObject = IsSameObject; try { Add(Obj); } finally { this.IsSameObject = IsSameObject_Backup; } }
        /// <summary>
        /// Adds an object to the history.
        /// </summary>
        /// <param name="Obj">Object to add to th history.</param>
        public void Add(ObjType Obj)
        {
            // An object equal to one already present is removed first, so the history holds it at
            // most once and moves it to the front.
            if (IsSameObject != null)
            {
                for (int k = 0; k < lst_History.Count; k++) if (IsSameObject(Obj,lst_History[k])) { lst_History.RemoveAt(k); break; }
            }
            else if (typeof(IComparable).IsAssignableFrom(typeof(ObjType)))
            {
                // When ObjType implements IComparable, a CompareTo result of 0 counts as the same
                // object.
                for (int k = 0; k < lst_History.Count; k++) if ((Obj as IComparable).CompareTo(lst_History[k]) == 0) { lst_History.RemoveAt(k); break; }
            }
            else
            {
                // A null Obj throws here, because Equals is called on the object being added.
                for (int k = 0; k < lst_History.Count; k++) if (Obj.Equals(lst_History[k])) { lst_History.RemoveAt(k); break; }
            }
            // The newest object is kept at index 0, and trimming drops the oldest ones from the
            // end.
            lst_History.Insert(0, Obj); EnforceLengthMax();
            if (ObjectsChanged != null) ObjectsChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// Resets the history.
        /// </summary>
        public void Clear() { Objects = null; }
        /// <summary>
        /// Gets the length of the history buffer.
        /// </summary>
        public int Length { get { return lst_History.Count; } }
        /// <summary>
        /// Gets or sets the maximum buffer length.
        /// </summary>
        public int LengthMax
        {
            get { return LengthMax_; }
            set
            {
                // The value is clamped to 0..1024; with 0 every Add leaves the history empty.
                LengthMax_ = Math.Max(0, Math.Min(value, LengthMaxMax));
                EnforceLengthMax();
            }
        }
        /// <summary>
        /// Access to a specific element in the history.
        /// </summary>
        /// <param name="index">Index of the object to get from the history.</param>
        /// <returns>The object at a given index.</returns>
        public ObjType this[int index] { get { return lst_History[index]; } }
        /// <summary>
        /// First object in the history.
        /// </summary>
        public ObjType First { get { return lst_History[0]; } }
        /// <summary>
        /// Last object in the history.
        /// </summary>
        public ObjType Last { get { return lst_History[lst_History.Count - 1]; } }
        /// <summary>
        /// Event invoked when the history is changed.
        /// </summary>
        public event EventHandler ObjectsChanged;
        /// <summary>
        /// Returns weather the history buffer contains the given object or not.
        /// </summary>
        /// <param name="Obj">The object to look for.</param>
        /// <returns>True if the object is contained in the history.</returns>
        public bool Contains(ObjType Obj)
        {
            if (IsSameObject != null)
            {
                for (int k = 0; k < lst_History.Count; k++) if (IsSameObject(Obj, lst_History[k])) return true;
            }
            else if (typeof(IComparable).IsAssignableFrom(typeof(ObjType)))
            {
                // The same equality rules as Add are used, so Contains finds whatever Add would
                // replace.
                for (int k = 0; k < lst_History.Count; k++) if ((Obj as IComparable).CompareTo(lst_History[k]) == 0) return true;
            }
            else
            {
                for (int k = 0; k < lst_History.Count; k++) if (Obj.Equals(lst_History[k])) return true;
            }
            return false;
        }
        /// <summary>
        /// Internal control.
        /// </summary>
        private void EnforceLengthMax() { if (lst_History.Count > LengthMax_) lst_History.RemoveRange(LengthMax_, lst_History.Count - LengthMax_); }
        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>The cloned object.</returns>
        public object Clone() { HistoryBuffer<ObjType> obj = new HistoryBuffer<ObjType>(); obj.lst_History = new List<ObjType>(lst_History.ToArray()); obj.LengthMax_ = LengthMax_; obj.ToName = ToName; return obj; }
        /// <summary>
        /// Returns the string representation of this object instance.
        /// </summary>
        /// <returns>final string.</returns>
        public override string ToString() { return "Buffer<" + typeof(ObjType).Name + ">.Length=" + Length + ".LengthMax=" + LengthMax; }
    }
}
