/*
 * Represents an integer point with any number of coordinates, stored in one array whose length is
 * the point's dimension. Addition and subtraction work coordinate by coordinate on points of equal
 * length. Implicit conversions link the point to plain int arrays and to the float point type.
 * Instances can be serialized under a caller-given key prefix, cloned, and ordered first by
 * dimension and then by coordinate values.
 */
using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    public class PointND : IRecurSerializable, ICloneable, IComparable
    {
        /// <summary>
        /// Written to the serialized data next to the coordinates; SetObjectData reads it back but
        /// does not use it.
        /// </summary>
        private const int ClassVersion = 0;

        private int[] Coordinates_;

        public static PointND operator + (PointND pt1, PointND pt2)
        {
            int[] a1 = pt1.Coordinates;
            int[] a2 = pt2.Coordinates;

            // Points of different dimension cannot be combined, so a length mismatch throws
            // instead of truncating.
            if (a1.Length != a2.Length)
                throw new Exception("PointND.+: Array size mismatch, pt1.Length = " + pt1.Length.ToString() + 
                    ", pt2.Length = " + pt2.Length.ToString() + ".");

            int[] dummy = new int[a1.Length];
            for (int i = 0; i < dummy.Length; i++)
                dummy[i] = a1[i] + a2[i];

            return new PointND(dummy);
        }

        public static PointND operator -(PointND pt1, PointND pt2)
        {
            int[] a1 = pt1.Coordinates;
            int[] a2 = pt2.Coordinates;

            if (a1.Length != a2.Length)
                throw new Exception("PointND.+: Array size mismatch, pt1.Length = " + pt1.Length.ToString() +
                    ", pt2.Length = " + pt2.Length.ToString() + ".");

            int[] dummy = new int[a1.Length];
            for (int i = 0; i < dummy.Length; i++)
                dummy[i] = a1[i] - a2[i];

            return new PointND(dummy);
        }

        /// <summary>
        /// Null or empty arrays both convert to a null point, so no zero-dimensional point is
        /// created this way.
        /// </summary>
        public static implicit operator PointND(int[]array)
        {
            if (array == null || array.Length == 0)
                return null;

            return new PointND(array);
        }

        public static implicit operator int[] (PointND pt)
        {
            if (pt == null)
                return null;

            // Hands out the point's own array, so writes to the result change this point.
            return pt.Coordinates_;
        }

        public static implicit operator PointFND(PointND pt)
        {
            if (pt == null)
                return null;

            return new PointFND(pt.Coordinates_.Convert(ix => (float)ix));
        }

        public static PointND Empty(int Length)
        {
            return new PointND(Length);
        }

        /// <summary>
        /// Leaves the coordinate array null, so Length and the other members fail until
        /// SetObjectData assigns it.
        /// </summary>
        protected PointND()
        {
        }

        public PointND(int Length)
        {
            Coordinates_ = new int[Length];
        }

        public PointND(int[]Coordinates)
        {
            // Keeps the caller's array as is; later changes to that array show up in this point.
            this.Coordinates_ = Coordinates;
        }

        public PointND(PointND From)
        {
            CopyFrom(From);
        }

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // The two values are stored under the prefix plus "_1" and "_2"; SetObjectData must
            // use the same prefix to find them.
            prefix += "_";
            info.AddValue(prefix + 1.ToString(), ClassVersion);
            info.AddValue(prefix + 2.ToString(), Coordinates_);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            int dummy = info.GetInt32(prefix + 1.ToString());
            Coordinates_ = info.GetValue<int[]>(prefix + 2.ToString());
        }

        /// <summary>
        /// Ordering: any non-PointND sorts this point first (-1), a lower dimension sorts first,
        /// and equal dimensions compare coordinates from index 0 on, so (1,5) against (1,7) gives
        /// -1 at index 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            PointND pt = obj as PointND;
            if (pt == null)
                return -1;

            int hr = Coordinates_.Length.CompareTo(pt.Coordinates_.Length);
            if (hr != 0)
                return hr;

            for (int i = 0; i < Coordinates_.Length; i++)
            {
                if ((hr = Coordinates_[i].CompareTo(pt.Coordinates_[i])) != 0)
                    return hr;
            }

            return 0;
        }

        public virtual object Clone()
        {
            return new PointND(this);
        }

        public override string ToString()
        {
            return "Length=" + Length.ToString() + ".Coordinates=" + Coordinates.Convert(ix => ix.ToString()).Concat("/");
        }

        public int Length
        {
            get { return Coordinates_.Length; }
        }

        public int[] Coordinates
        {
            get { return Coordinates_; }
        }

        public void CopyFrom(PointND From)
        {
            Coordinates_ = From.Coordinates_.CloneSmart();
        }

        /// <summary>
        /// IndexX and IndexY choose which coordinates become the 2D X and Y, for example indices 0
        /// and 2 of (4,8,9) give (4,9).
        /// </summary>
        public Point ToPoint(int IndexX, int IndexY)
        {
            return new Point(Coordinates_[IndexX], Coordinates_[IndexY]);
        }
        /// <summary>
        /// Uses pt.X and pt.Y only as coordinate indices, not as values.
        /// </summary>
        public Point ToPoint(Point pt)
        {
            return new Point(Coordinates_[pt.X], Coordinates_[pt.Y]);
        }
    }
}
