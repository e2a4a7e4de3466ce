using System;
using System.Collections;
using System.Reflection;

namespace Basics
{
    /// <summary>
    /// Static class to handle arrays. Functions for arrays and operations defined in static object.
    /// </summary>
    public static class Arrays
    {
        /// <summary>
        /// Splits the provided array from provided indexes with sorted or unsorted indexes.
        /// The indexes are the index of the value where a split is desired. E.g. for Split(array,5) two arrays are returned
        /// one with values of the provided array up to 4, i.e. array[4]; and the second with values from the original
        /// array array[5].
        /// The Type of the provided array must provide a constructor with a single argument 'Length'.
        /// </summary>
        public static Array[] Split(Array A, params int[] idx)
        {
            ArrayList al = new ArrayList(idx.Length + 1);
            Type T = A.GetType();
            if (idx.Length != 0)
            {
                // A single index needs no sorting.
                if (idx.Length > 1)
                {
                    // Indexes may come in any order and are sorted first, so each segment length
                    // idx[i] - j0 is never negative for in-range indexes. A repeated index gives
                    // an empty segment. For example, with idx {5,2} on 8 elements the sorted cut
                    // points 2 and 5 give segments of lengths 2, 3 and 3.
                    ArrayList sorted = new ArrayList(idx);
                    sorted.Sort();
                    idx = sorted.ToArray(typeof(Int32)) as Int32[];
                }
                // Each piece is created through the array type's (Int32 length) constructor, so it
                // keeps the element type of A.
                ConstructorInfo C = T.GetConstructor(new Type[] { typeof(Int32) });
                if (C == null) throw new Exception("Arrays.Split: Array type '" + T.Name + "' does not provide Length assigning constructor.");

                int j0 = 0;
                int L;
                for (int i = 0; i < idx.Length; i++)
                {
                    L = idx[i] - j0;
                    Array sa = C.Invoke(new object[] { L }) as Array;
                    Copy(A, j0, sa, 0, L);
                    al.Add(sa);
                    j0 = idx[i];
                }
                // The last segment runs from the last cut point to the end, so n indexes always
                // yield n + 1 arrays.
                L = A.Length - j0;
                Array sa2 = C.Invoke(new object[] { L }) as Array;
                Copy(A, j0, sa2, 0, L);
                al.Add(sa2);
            }
            else al.Add(A);
            return al.ToArray(T) as Array[];
        }

        /// <summary>
        /// Splits the provided array from provided indexes with sorted or unsorted indexes.
        /// The indexes are the index of the value where a split is desired. E.g. for Split(array,5) two arrays are returned
        /// one with values of the provided array up to 4, i.e. array[4]; and the second with values from the original
        /// array array[5].
        /// </summary>
        public static T[][] Split<T>(T[] A, params int[] idx)
        {
            ArrayList al = new ArrayList(idx.Length + 1);
            if (idx.Length != 0)
            {
                // Same sorting rule as the non-generic Split: unsorted indexes are accepted and a
                // repeated index gives an empty segment.
                if (idx.Length > 1)
                {
                    ArrayList sorted = new ArrayList(idx);
                    sorted.Sort();
                    idx = sorted.ToArray(typeof(Int32)) as Int32[];
                }

                int j0 = 0;
                int L;
                for (int i = 0; i < idx.Length; i++)
                {
                    L = idx[i] - j0;
                    T[] sa = new T[L];
                    Copy(A, j0, sa, 0, L);
                    al.Add(sa);
                    j0 = idx[i];
                }
                // The tail segment from the last cut point to the end, so n indexes give n + 1
                // arrays.
                L = A.Length - j0;
                T[] sa2 = new T[L];
                Copy(A, j0, sa2, 0, L);
                al.Add(sa2);
            }
            else al.Add(A);
            return al.ToArray(typeof(T[])) as T[][];
        }

        /// <summary>
        /// Returns a segment of the provided array, from the idx0 index with the specified Length.
        /// </summary>
        public static Array Segment(Array A, Int32 idx0, Int32 Length)
        {
            Type T = A.GetType();
            ConstructorInfo C = T.GetConstructor(new Type[] { typeof(Int32) });
            Array S = C.Invoke(new object[] { Length }) as Array;
            Copy(A, idx0, S, 0, Length);
            return S;
        }

        /// <summary>
        /// Returns a segment of the provided array, from the idx0 index with the specified Length.
        /// </summary>
        public static T[] Segment<T>(T[] A, Int32 idx0, Int32 Length)
        {
            T[] S = new T[Length];
            Copy(A, idx0, S, 0, Length);
            return S;
        }

        /// <summary>
        /// Separates the provided array from idx0 within a segment of the specified Length.
        /// The result is a 2 element array with the first element containing the segment
        /// and the second with the remnant array.
        /// </summary>
        public static Array[] Separate(Array A, Int32 idx0, Int32 Length)
        {
            Type T = A.GetType();
            ConstructorInfo C = T.GetConstructor(new Type[] { typeof(Int32) });
            Array S = C.Invoke(new object[] { Length }) as Array;
            Copy(A, idx0, S, 0, Length);
            // The remnant gets everything before idx0 followed by everything after the segment.
            // For example, with 10 elements, idx0 = 3 and Length = 4, S holds A[3..6] and R holds
            // A[0..2] and A[7..9], 6 elements in all.
            Array R = C.Invoke(new object[] { A.Length - Length }) as Array;
            Copy(A, 0, R, 0, idx0);
            // The part after the segment is written at idx0 in R, directly after the copied
            // prefix, closing the gap.
            Copy(A, idx0 + Length, R, idx0, A.Length - (idx0 + Length));
            ArrayList al = new ArrayList(2);
            al.Add(S);
            al.Add(R);
            return al.ToArray(T) as Array[];
        }

        /// <summary>
        /// Separates the provided array from idx0 within a segment of the specified Length.
        /// The result is a 2 element array with the first element containing the segment
        /// and the second with the remnant array.
        /// </summary>
        public static T[][] Separate<T>(T[] A, Int32 idx0, Int32 Length)
        {
            T[] S = new T[Length];
            Copy(A, idx0, S, 0, Length);
            // Same layout as the non-generic Separate: R is the prefix [0, idx0) followed by the
            // suffix after idx0 + Length.
            T[] R = new T[A.Length - Length];
            Copy(A, 0, R, 0, idx0);
            Copy(A, idx0 + Length, R, idx0, A.Length - (idx0 + Length));
            return new T[][] { S, R };
        }

        /// <summary>
        /// Removes a segment from the provided array from idx0 with length Length.
        /// </summary>
        public static Array Remove(Array A, Int32 idx0, Int32 Length)
        {
            Type T = A.GetType();
            ConstructorInfo C = T.GetConstructor(new Type[] { typeof(Int32) });
            // The result is shorter by Length. The prefix is kept at its own indexes and the
            // suffix is shifted down by Length.
            Array R = C.Invoke(new object[] { A.Length - Length }) as Array;
            Copy(A, 0, R, 0, idx0);
            Copy(A, idx0 + Length, R, idx0, A.Length - (idx0 + Length));
            return R;
        }

        /// <summary>
        /// Removes a segment from the provided array from idx0 with length Length.
        /// </summary>
        public static T[] Remove<T>(T[] A, Int32 idx0, Int32 Length)
        {
            // The prefix keeps its indexes and the suffix moves down by Length, for example 10
            // elements with idx0 = 2 and Length = 3 keep A[0..1] and A[5..9].
            T[] R = new T[A.Length - Length];
            Copy(A, 0, R, 0, idx0);
            Copy(A, idx0 + Length, R, idx0, A.Length - (idx0 + Length));
            return R;
        }

        /// <summary>
        /// Merges the provided arrays into a single array of object Type.
        /// </summary>
        public static object[] Merge(params Array[] A)
        {
            // No inputs give an empty array. Inputs that are themselves empty add nothing to the
            // length or the offset.
            if (A.Length == 0) return new object[0];
            int L = 0;
            for (int i = 0; i < A.Length; i++) L += A[i].Length;
            object[] O = new object[L];
            int j0 = 0;
            for (int i = 0; i < A.Length; i++)
            {
                // Elements are written at the running offset j0, so the arrays appear in argument
                // order. Value-type elements are boxed into the object slots.
                Copy(A[i], 0, O, j0, A[i].Length);
                j0 += A[i].Length;
            }
            return O;
        }

        /// <summary>
        /// Merges the provided arrays into a single array of Type T.
        /// </summary>
        public static T[] Merge<T>(params T[][] A)
        {
            if (A.Length == 0) return new T[0];
            int L = 0;
            for (int i = 0; i < A.Length; i++) L += A[i].Length;
            T[] O = new T[L];
            int j0 = 0;
            for (int i = 0; i < A.Length; i++)
            {
                Copy(A[i], 0, O, j0, A[i].Length);
                j0 += A[i].Length;
            }
            return O;
        }

        /// <summary>
        /// Returns a 1 dimensional array of unique values from the provided array.
        /// </summary>
        public static T[] UniqueArray<T>(params T[] A)
        {
            // Duplicates are dropped in place. al starts as a full copy of A and p counts the
            // distinct values kept so far, so the element at al[p] is always A[j]. IndexOf returns
            // the first match by Equals. If that match lies before p, A[j] repeats an earlier kept
            // value and is removed. Otherwise it is kept. The first occurrence order is preserved.
            // For example {3,1,3,2}: j=1 keeps 1 (p=2), j=2 finds 3 at 0 and removes al[2], j=3
            // finds 2 at 2 and keeps it, giving {3,1,2}.
            ArrayList al = new ArrayList(A);
            int p = 1;
            for (int j = 1; j < A.Length; j++)
            {
                // Removing at p rather than at j is what keeps al and A aligned after earlier
                // removals.
                if (al.IndexOf(A[j]) < p) al.RemoveAt(p);
                else p++;
            }
            return al.ToArray(typeof(T)) as T[];
        }

        /// <summary>
        /// Returns a retyped 1-dimensional array by assuming the present array to be a 1-dimensional array.
        /// </summary>
        public static T[] ToArray<T>(Array A)
        {
            T[] a = new T[A.Length];
            // A.GetValue(i) takes one index, so A must be 1-dimensional. Each element is cast to
            // T, and a wrong element type fails at that cast.
            for (int i = 0; i < a.Length; i++) a[i] = (T)A.GetValue(i);
            return a;
        }

        /// <summary>
        /// Returns an object[] by assuming the present array to be a 1-dimensional array.
        /// </summary>
        public static object[] ToArray(Array A)
        {
            object[] a = new object[A.Length];
            for (int i = 0; i < a.Length; i++) a[i] = A.GetValue(i);
            return a;
        }

        /// <summary>
        /// Returns an object[] by copying elements of a 2-dimensional array row-by-row.
        /// </summary>
        public static object[] ToArrayFromDim2(Array A)
        {
            // The flat result is filled row-major: the last index varies fastest, so [i, j] lands
            // at k = i * L1 + j.
            object[] a = new object[A.Length];
            int L0 = A.GetLength(0), L1 = A.GetLength(1);
            int k = 0;
            for (int i = 0; i < L0; i++)
                for (int j = 0; j < L1; j++) a[k++] = A.GetValue(i, j);
            return a;
        }

        /// <summary>
        /// Returns a retyped T[] by copying elements of a 2-dimensional array row-by-row.
        /// </summary>
        public static T[] ToArrayFromDim2<T>(Array A)
        {
            T[] a = new T[A.Length];
            int L0 = A.GetLength(0), L1 = A.GetLength(1);
            int k = 0;
            for (int i = 0; i < L0; i++)
                for (int j = 0; j < L1; j++) a[k++] = (T)A.GetValue(i, j);
            return a;
        }

        /// <summary>
        /// Returns a retyped 1-dimensional array by copying elements of a 2-dimensional array row-by-row.
        /// This is faster than ToArrayFromDim2, when it is known that A is a 2-dimensional array.
        /// </summary>
        public static T[] ToArrayFromDim2<T>(T[,] A)
        {
            T[] a = new T[A.Length];
            int L0 = A.GetLength(0), L1 = A.GetLength(1);
            int k = 0;
            for (int i = 0; i < L0; i++)
                for (int j = 0; j < L1; j++) a[k++] = A[i, j];
            return a;
        }

        /// <summary>
        /// Returns an object[] by copying elements of a 3-dimensional array row-by-row.
        /// </summary>
        public static object[] ToArrayFromDim3(Array A)
        {
            // Row-major order: [i, j, z] lands at (i * L1 + j) * L2 + z.
            object[] a = new object[A.Length];
            int L0 = A.GetLength(0), L1 = A.GetLength(1), L2 = A.GetLength(2);
            int k = 0;
            for (int i = 0; i < L0; i++)
                for (int j = 0; j < L1; j++)
                    for (int z = 0; z < L2; z++) a[k++] = A.GetValue(i, j, z);
            return a;
        }

        /// <summary>
        /// Returns a retyped T[] by copying elements of a 3-dimensional array row-by-row.
        /// </summary>
        public static T[] ToArrayFromDim3<T>(Array A)
        {
            T[] a = new T[A.Length];
            int L0 = A.GetLength(0), L1 = A.GetLength(1), L2 = A.GetLength(2);
            int k = 0;
            for (int i = 0; i < L0; i++)
                for (int j = 0; j < L1; j++)
                    for (int z = 0; z < L2; z++) a[k++] = (T)A.GetValue(i, j, z);
            return a;
        }

        /// <summary>
        /// Returns a retyped T[] by copying elements of a 3-dimensional array row-by-row.
        /// This is faster than ToArrayFromDim3, when it is known that A is a 3-dimensional array.
        /// </summary>
        public static T[] ToArrayFromDim3<T>(T[,,] A)
        {
            T[] a = new T[A.Length];
            int L0 = A.GetLength(0), L1 = A.GetLength(1), L2 = A.GetLength(2);
            int k = 0;
            for (int i = 0; i < L0; i++)
                for (int j = 0; j < L1; j++)
                    for (int z = 0; z < L2; z++) a[k++] = A[i, j, z];
            return a;
        }

        /// <summary>
        /// Returns a retyped T[] by copying elements of a 4-dimensional array row-by-row.
        /// </summary>
        public static T[] ToArrayFromDim4<T>(Array A)
        {
            // Row-major order with the fourth index varying fastest. GetValue takes an index array
            // here, as there is no four-int overload.
            T[] a = new T[A.Length];
            int L0 = A.GetLength(0), L1 = A.GetLength(1), L2 = A.GetLength(2), L3 = A.GetLength(3);
            int k = 0;
            for (int i = 0; i < L0; i++)
                for (int j = 0; j < L1; j++)
                    for (int z = 0; z < L2; z++)
                        for (int y = 0; y < L3; y++) a[k++] = (T)A.GetValue(new int[] { i, j, z, y });
            return a;
        }

        /// <summary>
        /// Returns a retyped T[] by copying elements of a 4-dimensional array row-by-row.
        /// This is faster than ToArrayFromDim4, when it is known that A is a 4-dimensional array.
        /// </summary>
        public static T[] ToArrayFromDim4<T>(T[,,,] A)
        {
            T[] a = new T[A.Length];
            int L0 = A.GetLength(0), L1 = A.GetLength(1), L2 = A.GetLength(2), L3 = A.GetLength(3);
            int k = 0;
            for (int i = 0; i < L0; i++)
                for (int j = 0; j < L1; j++)
                    for (int z = 0; z < L2; z++)
                        for (int y = 0; y < L3; y++) a[k++] = A[i, j, z, y];
            return a;
        }

        /// <summary>
        /// Returns an object[] by copying elements of a 4-dimensional array row-by-row.
        /// </summary>
        public static object[] ToArrayFromDim4(Array A)
        {
            object[] a = new object[A.Length];
            int L0 = A.GetLength(0), L1 = A.GetLength(1), L2 = A.GetLength(2), L3 = A.GetLength(3);
            int k = 0;
            for (int i = 0; i < L0; i++)
                for (int j = 0; j < L1; j++)
                    for (int z = 0; z < L2; z++)
                        for (int y = 0; y < L3; y++) a[k++] = A.GetValue(i, j, z, y);
            return a;
        }

        /// <summary>
        /// Returns a retyped object[,] by copying elements of a 1-dimensional array by providing length of array in dimension 0.
        /// </summary>
        public static object[,] ToDim2FromDim1(object[] A, Int32 LengthDim0)
        {
            // The second length is derived by integer division and is at least 1. For example, 10
            // elements with LengthDim0 = 3 give L1 = 3, so 9 elements are copied and the last one
            // is left out. LengthDim0 = 0 divides by zero. An empty A with LengthDim0 > 0 gives L1
            // = 1, and the first read is out of range.
            Int32 L1 = Math.Max(1, A.Length / LengthDim0);
            object[,] o = new object[LengthDim0, L1];
            Int32 k = 0;
            // Filled row-major from A in order, the inverse of ToArrayFromDim2.
            for (int i = 0; i < LengthDim0; i++)
                for (int j = 0; j < L1; j++) o[i, j] = A[k++];
            return o;
        }

        /// <summary>
        /// Returns a retyped 2-dimensional array by copying elements of a 1-dimensional array by providing length of array in dimension 0.
        /// </summary>
        public static object[,] ToDim2FromDim1(Array A, Int32 LengthDim0)
        {
            int L1 = Math.Max(1, A.Length / LengthDim0);
            object[,] o = new object[LengthDim0, L1];
            Int32 k = 0;
            for (int i = 0; i < LengthDim0; i++)
                for (int j = 0; j < L1; j++) o[i, j] = A.GetValue(k++);
            return o;
        }

        /// <summary>
        /// Returns a retyped 2-dimensional array by copying elements of a 1-dimensional array by providing length of array in dimension 0.
        /// </summary>
        public static T[,] ToDim2FromDim1<T>(Array A, Int32 LengthDim0)
        {
            int L1 = Math.Max(1, A.Length / LengthDim0);
            T[,] o = new T[LengthDim0, L1];
            Int32 k = 0;
            for (int i = 0; i < LengthDim0; i++)
                for (int j = 0; j < L1; j++) o[i, j] = (T)A.GetValue(k++);
            return o;
        }

        /// <summary>
        /// Returns a retyped 2-dimensional array by copying elements of a 1-dimensional array by providing length of array in dimension 0.
        /// </summary>
        public static T[,] ToDim2FromDim1<T>(T[] A, Int32 LengthDim0)
        {
            int L1 = Math.Max(1, A.Length / LengthDim0);
            T[,] o = new T[LengthDim0, L1];
            Int32 k = 0;
            for (int i = 0; i < LengthDim0; i++)
                for (int j = 0; j < L1; j++) o[i, j] = A[k++];
            return o;
        }

        /// <summary>
        /// Returns a generally typed 2-dimensional array by copying elements of a 1-dimensional array by providing length of array in dimension 0.
        /// </summary>
        public static object ToDim2FromDim1(Array A, Int32 LengthDim0, Type ArrayType)
        {
            // The same derived length rule: L1 = max(1, A.Length / LengthDim0).
            int L1 = Math.Max(1, A.Length / LengthDim0);
            if (!ArrayType.IsArray) throw new Exception("Provided type 'ArrayType' is not an array.");
            // A rank-2 array type such as double[,] exposes a (Int32, Int32) constructor.
            // ArrayType must have that rank, or GetConstructor finds nothing.
            Array o = ArrayType.GetConstructor(new Type[] { typeof(Int32), typeof(Int32) }).Invoke(new object[] { LengthDim0, L1 }) as Array;
            Int32 k = 0;
            for (int i = 0; i < LengthDim0; i++)
                for (int j = 0; j < L1; j++) o.SetValue(A.GetValue(k++), i, j);
            return o;
        }

        /// <summary>
        /// Returns a retyped 3-dimensional array by copying elements of a 1-dimensional array by providing lengths of array in dimensions 0 and 1.
        /// </summary>
        public static object[,,] ToDim3FromDim1(object[] A, Int32 LengthDim0, Int32 LengthDim1)
        {
            // The last length is A.Length divided by the product of the given lengths, and is at
            // least 1. For example, 24 elements with 2 and 3 give L2 = 4. Any remainder elements
            // are not copied, and a zero length divides by zero.
            Int32 L2 = Math.Max(1, A.Length / (LengthDim0 * LengthDim1));
            object[,,] o = new object[LengthDim0, LengthDim1, L2];
            Int32 k = 0;
            for (int i = 0; i < LengthDim0; i++)
                for (int j = 0; j < LengthDim1; j++)
                    for (int z = 0; z < L2; z++) o[i, j, z] = A[k++];
            return o;
        }

        /// <summary>
        /// Returns a retyped 3-dimensional array by copying elements of a 1-dimensional array by providing lengths of array in dimensions 0 and 1.
        /// </summary>
        public static object[,,] ToDim3FromDim1(Array A, Int32 LengthDim0, Int32 LengthDim1)
        {
            Int32 L2 = Math.Max(1, A.Length / (LengthDim0 * LengthDim1));
            object[,,] o = new object[LengthDim0, LengthDim1, L2];
            Int32 k = 0;
            for (int i = 0; i < LengthDim0; i++)
                for (int j = 0; j < LengthDim1; j++)
                    for (int z = 0; z < L2; z++) o[i, j, z] = A.GetValue(k++);
            return o;
        }

        /// <summary>
        /// Returns a retyped 3-dimensional array by copying elements of a 1-dimensional array by providing lengths of array in dimensions 0 and 1.
        /// </summary>
        public static T[,,] ToDim3FromDim1<T>(Array A, Int32 LengthDim0, Int32 LengthDim1)
        {
            Int32 L2 = Math.Max(1, A.Length / (LengthDim0 * LengthDim1));
            T[,,] o = new T[LengthDim0, LengthDim1, L2];
            Int32 k = 0;
            for (int i = 0; i < LengthDim0; i++)
                for (int j = 0; j < LengthDim1; j++)
                    for (int z = 0; z < L2; z++) o[i, j, z] = (T)A.GetValue(k++);
            return o;
        }

        /// <summary>
        /// Returns a retyped 3-dimensional array by copying elements of a 1-dimensional array by providing lengths of array in dimensions 0 and 1.
        /// </summary>
        public static T[,,] ToDim3FromDim1<T>(T[] A, Int32 LengthDim0, Int32 LengthDim1)
        {
            Int32 L2 = Math.Max(1, A.Length / (LengthDim0 * LengthDim1));
            T[,,] o = new T[LengthDim0, LengthDim1, L2];
            Int32 k = 0;
            for (int i = 0; i < LengthDim0; i++)
                for (int j = 0; j < LengthDim1; j++)
                    for (int z = 0; z < L2; z++) o[i, j, z] = A[k++];
            return o;
        }

        /// <summary>
        /// Returns a retyped 3-dimensional array by copying elements of a 1-dimensional array by providing lengths of array in dimensions 0 and 1.
        /// </summary>
        public static object ToDim3FromDim1(Array A, Int32 LengthDim0, Int32 LengthDim1, Type ArrayType)
        {
            int L2 = Math.Max(1, A.Length / (LengthDim0 * LengthDim1));
            if (!ArrayType.IsArray) throw new Exception("Provided type 'ArrayType' is not an array.");
            // ArrayType must be a rank-3 array type so that a three-Int32 constructor exists.
            Array o = ArrayType.GetConstructor(new Type[] { typeof(Int32), typeof(Int32), typeof(Int32) }).Invoke(new object[] { LengthDim0, LengthDim1, L2 }) as Array;
            Int32 k = 0;
            for (int i = 0; i < LengthDim0; i++)
                for (int j = 0; j < LengthDim1; j++)
                    for (int z = 0; z < L2; z++) o.SetValue(A.GetValue(k++), i, j, z);
            return o;
        }

        /// <summary>
        /// Returns a retyped 4-dimensional array by copying elements of a 1-dimensional array by providing lengths of array in dimensions 0 and 1 and 2.
        /// </summary>
        public static object[,,,] ToDim3FromDim1(object[] A, Int32 LengthDim0, Int32 LengthDim1, Int32 LengthDim2)
        {
            // The fourth length is A.Length over the product of the three given ones, and is at
            // least 1. For example, 60 elements with 2, 3 and 5 give L3 = 2. This overload returns
            // a 4-dimensional array.
            Int32 L3 = Math.Max(1, A.Length / (LengthDim0 * LengthDim1 * LengthDim2)); ;
            object[,,,] o = new object[LengthDim0, LengthDim1, LengthDim2, L3];
            Int32 k = 0;
            for (int i = 0; i < LengthDim0; i++)
                for (int j = 0; j < LengthDim1; j++)
                    for (int z = 0; z < LengthDim2; z++)
                        for (int y = 0; y < L3; y++) o[i, j, z, y] = A[k++];
            return o;
        }

        /// <summary>
        /// Returns a retyped 4-dimensional array by copying elements of a 1-dimensional array by providing lengths of array in dimensions 0 and 1 and 2.
        /// </summary>
        public static object[,,,] ToDim4FromDim1(Array A, Int32 LengthDim0, Int32 LengthDim1, Int32 LengthDim2)
        {
            // The same rule: L3 = max(1, A.Length / (LengthDim0 * LengthDim1 * LengthDim2)), and
            // leftover elements are not copied.
            Int32 L3 = Math.Max(1, A.Length / (LengthDim0 * LengthDim1 * LengthDim2)); ;
            object[,,,] o = new object[LengthDim0, LengthDim1, LengthDim2, L3];
            Int32 k = 0;
            for (int i = 0; i < LengthDim0; i++)
                for (int j = 0; j < LengthDim1; j++)
                    for (int z = 0; z < LengthDim2; z++)
                        for (int y = 0; y < L3; y++) o[i, j, z, y] = A.GetValue(k++);
            return o;
        }

        /// <summary>
        /// Returns a retyped 4-dimensional array by copying elements of a 1-dimensional array by providing lengths of array in dimensions 0 and 1 and 2.
        /// </summary>
        public static T[,,,] ToDim4FromDim1<T>(Array A, Int32 LengthDim0, Int32 LengthDim1, Int32 LengthDim2)
        {
            Int32 L3 = Math.Max(1, A.Length / (LengthDim0 * LengthDim1 * LengthDim2)); ;
            T[,,,] o = new T[LengthDim0, LengthDim1, LengthDim2, L3];
            Int32 k = 0;
            for (int i = 0; i < LengthDim0; i++)
                for (int j = 0; j < LengthDim1; j++)
                    for (int z = 0; z < LengthDim2; z++)
                        for (int y = 0; y < L3; y++) o[i, j, z, y] = (T)A.GetValue(k++);
            return o;
        }

        /// <summary>
        /// Returns a retyped 4-dimensional array by copying elements of a 1-dimensional array by providing lengths of array in dimensions 0 and 1 and 2.
        /// </summary>
        public static T[,,,] ToDim4FromDim1<T>(T[] A, Int32 LengthDim0, Int32 LengthDim1, Int32 LengthDim2)
        {
            Int32 L3 = Math.Max(1, A.Length / (LengthDim0 * LengthDim1 * LengthDim2)); ;
            T[,,,] o = new T[LengthDim0, LengthDim1, LengthDim2, L3];
            Int32 k = 0;
            for (int i = 0; i < LengthDim0; i++)
                for (int j = 0; j < LengthDim1; j++)
                    for (int z = 0; z < LengthDim2; z++)
                        for (int y = 0; y < L3; y++) o[i, j, z, y] = A[k++];
            return o;
        }

        /// <summary>
        /// Returns a retyped 4-dimensional array by copying elements of a 1-dimensional array by providing lengths of array in dimensions 0 and 1 and 2.
        /// </summary>
        public static object ToDim4FromDim1(Array A, Int32 LengthDim0, Int32 LengthDim1, Int32 LengthDim2, Type ArrayType)
        {
            int L3 = Math.Max(1, A.Length / (LengthDim0 * LengthDim1 * LengthDim2));
            if (!ArrayType.IsArray) throw new Exception("Provided type 'ArrayType' is not an array.");
            // ArrayType must be a rank-4 array type so that a four-Int32 constructor exists.
            Array o = ArrayType.GetConstructor(new Type[] { typeof(Int32), typeof(Int32), typeof(Int32), typeof(Int32) }).
                Invoke(new object[] { LengthDim0, LengthDim1, LengthDim2, L3 }) as Array;
            Int32 k = 0;
            for (int i = 0; i < LengthDim0; i++)
                for (int j = 0; j < LengthDim1; j++)
                    for (int z = 0; z < LengthDim2; z++)
                        for (int y = 0; y < L3; y++) o.SetValue(A.GetValue(k++), new int[] { i, j, z, y });
            return o;
        }

        /// <summary>
        /// Copies all the elements of the first array to the second. The smaller array is used to determine the number of elements.
        /// </summary>
        public static void Copy(Array From, Array To)
        {
            // Copies the common prefix only, so neither array is indexed past its end.
            Copy(From, To, Math.Min(From.Length, To.Length));
        }

        /// <summary>
        /// Copies the first Length elements of the first array to the second.
        /// </summary>
        public static void Copy(Array From, Array To, Int32 Length)
        {
            // Element-wise GetValue and SetValue let From and To have different element types, as
            // long as SetValue accepts each value. A Length of zero or less copies nothing.
            for (int i = 0; i < Length; i++) To.SetValue(From.GetValue(i), i);
        }

        /// <summary>
        /// Copies Length elements starting with From_i0 from the 'From' array to the 'To' array starting with To_i0 in the 'To' array.
        /// </summary>
        public static void Copy(Array From, Int32 From_i0, Array To, Int32 To_i0, Int32 Length)
        {
            Int32 iFrom = From_i0, iTo = To_i0;
            // Both indexes advance together one element at a time. Every index in [From_i0,
            // From_i0 + Length) and [To_i0, To_i0 + Length) must exist.
            for (int i = 0; i < Length; i++) To.SetValue(From.GetValue(iFrom++), iTo++);
        }

        /// <summary>
        /// Copies Length elements starting with From_i0 from the 'From' array to the 'To' array starting with To_i0 in the 'To' array.
        /// The indices for the 'From' array are taken every 'From_iStep' thus, skipping.
        /// </summary>
        public static void Copy(Array From, Int32 From_i0, Int32 From_iStep, Array To, Int32 To_i0, Int32 Length)
        {
            // A To step of 1 means the destination is filled contiguously.
            Copy(From, From_i0, From_iStep, To, To_i0, 1, Length);
        }

        /// <summary>
        /// Copies Length elements starting with From_i0 from the 'From' array to the 'To' array starting with To_i0 in the 'To' array.
        /// The indices for the 'To' array are taken every 'To_iStep', thus, skipping.
        /// </summary>
        public static void Copy(Array From, Int32 From_i0, Array To, Int32 To_i0, Int32 To_iStep, Int32 Length)
        {
            // A From step of 1 means the source is read contiguously.
            Copy(From, From_i0, 1, To, To_i0, To_iStep, Length);
        }

        /// <summary>
        /// Copies Length elements starting with From_i0 from the 'From' array to the 'To' array starting with To_i0 in the 'To' array.
        /// The indices for the 'From' array are taken every 'From_iStep' thus, skipping. Similarly the indices for the 'To' array are 
        /// taken every 'To_iStep', thus skipping.
        /// </summary>
        public static void Copy(Array From, Int32 From_i0, Int32 From_iStep, Array To, Int32 To_i0, Int32 To_iStep, Int32 Length)
        {
            // Element i is read from From_i0 + i * From_iStep and written to To_i0 + i * To_iStep.
            // For example, From_i0 = 1, From_iStep = 2 and Length = 3 read indexes 1, 3 and 5. The
            // last index on each side must stay within its array.
            Int32 iFrom = From_i0, iTo = To_i0;
            for (int i = 0; i < Length; i++)
            {
                To.SetValue(From.GetValue(iFrom), iTo);
                iFrom += From_iStep;
                iTo += To_iStep;
            }
        }
    }
}
