using System;
using System.Collections;

namespace Basics
{
    /// <summary>
    /// A set of values of the enum type TEnum: a list without repeats, kept in the order of the
    /// enum's values.
    /// </summary>
    public class EnumSet<TEnum> : ArrayList where TEnum : struct
    {
        static readonly TEnum[] AllValues = (TEnum[])Enum.GetValues(typeof(TEnum));

        public EnumSet()
        {
        }

        public EnumSet(params TEnum[] Values)
        {
            Assign(Values);
        }

        public new TEnum this[int Index] { get { return (TEnum)base[Index]; } }

        public bool Contains(TEnum Value) { return base.Contains(Value); }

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
            base.Add(Value);
            SortByEnumOrder();
        }

        /// <summary>Adds every value of the enum.</summary>
        public void AddAll() { Assign(AllValues); }

        public void Remove(TEnum Value) { base.Remove(Value); }

        /// <summary>Replaces the content by the given values.</summary>
        public void Assign(TEnum[] Values)
        {
            base.Clear();
            if (Values != null)
                foreach (var v in Values) if (!Contains(v)) base.Add(v);
            SortByEnumOrder();
        }

        /// <summary>Removes the values that are in the set and adds those that are not.</summary>
        public void Invert(params TEnum[] Values)
        {
            foreach (var v in Values)
                if (Contains(v)) base.Remove(v); else base.Add(v);
            SortByEnumOrder();
        }

        public new TEnum[] ToArray() { return (TEnum[])base.ToArray(typeof(TEnum)); }

        public bool SameAs(EnumSet<TEnum> Set)
        {
            if (Set == null || Set.Count != Count) return false;
            foreach (TEnum v in this) if (!Set.Contains(v)) return false;
            return true;
        }

        public new EnumSet<TEnum> Clone() { return new EnumSet<TEnum>(ToArray()); }

        void SortByEnumOrder() { base.Sort(Comparer.Create((a, b) => Array.IndexOf(AllValues, (TEnum)a).CompareTo(Array.IndexOf(AllValues, (TEnum)b)))); }

        public override string ToString() { return string.Join(", ", ToArray()); }

        class Comparer : IComparer
        {
            readonly Comparison<object> Comparison_;
            Comparer(Comparison<object> Comparison) { Comparison_ = Comparison; }
            public static Comparer Create(Comparison<object> Comparison) { return new Comparer(Comparison); }
            public int Compare(object x, object y) { return Comparison_(x, y); }
        }
    }
}
