using System;
using System.Collections.Generic;

namespace Basics
{
    /// <summary>
    /// A set of values of the enum type TEnum, kept in the order of the enum's values.
    /// </summary>
    public class EnumSet<TEnum> : ICloneable where TEnum : struct
    {
        static readonly TEnum[] AllValues = (TEnum[])Enum.GetValues(typeof(TEnum));

        readonly List<TEnum> Items_ = new List<TEnum>();

        public EnumSet()
        {
        }

        public EnumSet(params TEnum[] Values)
        {
            Assign(Values);
        }

        public int Count { get { return Items_.Count; } }

        public TEnum this[int Index] { get { return Items_[Index]; } }

        public bool Contains(TEnum Value) { return Items_.Contains(Value); }

        /// <summary>True if at least one of the values is in the set.</summary>
        public bool ContainsOne(params TEnum[] Values)
        {
            foreach (var v in Values) if (Contains(v)) return true;
            return false;
        }

        /// <summary>True if all the values are in the set; without values: if all values of the enum are.</summary>
        public bool ContainsAll(params TEnum[] Values)
        {
            if (Values == null || Values.Length == 0) Values = AllValues;
            foreach (var v in Values) if (!Contains(v)) return false;
            return true;
        }

        public void Add(TEnum Value)
        {
            if (Contains(Value)) return;
            Items_.Add(Value);
            Sort();
        }

        /// <summary>Adds every value of the enum.</summary>
        public void AddAll() { Assign(AllValues); }

        public void Remove(TEnum Value) { Items_.Remove(Value); }

        /// <summary>Replaces the content by the given values.</summary>
        public void Assign(TEnum[] Values)
        {
            Items_.Clear();
            if (Values != null)
                foreach (var v in Values) if (!Items_.Contains(v)) Items_.Add(v);
            Sort();
        }

        /// <summary>Removes the values that are in the set and adds those that are not.</summary>
        public void Invert(params TEnum[] Values)
        {
            foreach (var v in Values)
                if (Contains(v)) Items_.Remove(v); else Items_.Add(v);
            Sort();
        }

        public TEnum[] ToArray() { return Items_.ToArray(); }

        public bool SameAs(EnumSet<TEnum> Set)
        {
            if (Set == null || Set.Count != Count) return false;
            foreach (var v in Items_) if (!Set.Contains(v)) return false;
            return true;
        }

        public EnumSet<TEnum> Clone() { return new EnumSet<TEnum>(ToArray()); }

        object ICloneable.Clone() { return Clone(); }

        void Sort() { Items_.Sort((a, b) => Array.IndexOf(AllValues, a).CompareTo(Array.IndexOf(AllValues, b))); }

        public override string ToString() { return string.Join(", ", Items_); }
    }
}
