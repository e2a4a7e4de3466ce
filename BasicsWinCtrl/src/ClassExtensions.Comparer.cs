using System;
using System.Collections.Generic;
using Basics;

namespace BasicsWinCtrl
{
    public static partial class ClassExtensions
    {
        /// <summary>
        /// A copy of <paramref name="Array"/> with those of <paramref name="Values"/> appended for which
        /// <paramref name="Same"/> finds no equal element yet (in the array or among the values already added).
        /// A null array counts as empty. Used by the comparer mapping selector to keep one entry per type.
        /// </summary>
        public static T[] AddIfNotExists<T>(this T[] Array, Func<T, T, bool> Same, params T[] Values)
        {
            var l = new List<T>(Array ?? new T[0]);
            foreach (T v in Values ?? new T[0])
            {
                bool found = false;
                foreach (T x in l) if (Same(x, v)) { found = true; break; }
                if (!found) l.Add(v);
            }
            return l.ToArray();
        }

        /// <summary>
        /// The elements at <paramref name="Indices"/>, in that order (the counterpart of
        /// FilterToIndices: the sensitivity table keeps or drops its marked rows so). Indices
        /// outside the array are skipped; a null array or index list gives an empty array.
        /// </summary>
        public static T[] Filter<T>(this T[] Array, int[] Indices)
        {
            var l = new List<T>();
            if (Array == null || Indices == null) return l.ToArray();
            foreach (int i in Indices) if (i >= 0 && i < Array.Length) l.Add(Array[i]);
            return l.ToArray();
        }

        /// <summary>
        /// The SI value as text in the unit <paramref name="Unit"/> (value and unit string), as
        /// <see cref="Basics.Unit.UnitStringFromSI(double, IUnit)"/>. The comparer display names use it
        /// with the units the unit system hands out.
        /// </summary>
        public static string UnitStringFromSI(this double Value, IUnit Unit) { return Basics.Unit.UnitStringFromSI(Value, Unit); }
    }
}
