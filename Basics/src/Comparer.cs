/*
 * Adapts delegates to the non-generic IComparer, so a lambda can drive comparisons that require
 * that interface.
 */
using System;
using System.Collections;

namespace Basics
{
    public class Comparer : IComparer
    {
        private Func<object, object, int> Compare_;
        public Comparer(Func<object, object, int> Compare)
        {
            Compare_ = Compare;
        }

        public int Compare(object x, object y)
        {
            return Compare_(x, y);
        }
    }

    public class Comparer<T> : IComparer
    {
        private Func<T, T, int> Compare_;
        public Comparer(Func<T, T, int> Compare)
        {
            Compare_ = Compare;
        }

        public int Compare(object x, object y)
        {
            // Each cast throws InvalidCastException when an argument is not a T.
            return Compare_((T)x, (T)y);
        }
    }
}
