using System;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A point in space with double coordinates; the 3-D twin of <see cref="PointDbl"/>.
    /// </summary>
    public struct PointDbl3D : IRecurSerializable, ICloneable, IComparable
    {
        /// <summary>The origin (0, 0, 0).</summary>
        public static readonly PointDbl3D Empty = new PointDbl3D();
        /// <summary>Unit vector along X.</summary>
        public static readonly PointDbl3D Ex = new PointDbl3D(1, 0, 0);
        /// <summary>Unit vector along Y.</summary>
        public static readonly PointDbl3D Ey = new PointDbl3D(0, 1, 0);

        public double X;
        public double Y;
        public double Z;

        public PointDbl3D(double X, double Y, double Z)
        {
            this.X = X;
            this.Y = Y;
            this.Z = Z;
        }

        public static PointDbl3D operator +(PointDbl3D p1, PointDbl3D p2) { return new PointDbl3D(p1.X + p2.X, p1.Y + p2.Y, p1.Z + p2.Z); }
        public static PointDbl3D operator -(PointDbl3D p1, PointDbl3D p2) { return new PointDbl3D(p1.X - p2.X, p1.Y - p2.Y, p1.Z - p2.Z); }
        /// <summary>Component-wise product.</summary>
        public static PointDbl3D operator *(PointDbl3D p1, PointDbl3D p2) { return new PointDbl3D(p1.X * p2.X, p1.Y * p2.Y, p1.Z * p2.Z); }
        public static PointDbl3D operator *(double factor, PointDbl3D p) { return new PointDbl3D(factor * p.X, factor * p.Y, factor * p.Z); }
        public static PointDbl3D operator -(PointDbl3D p) { return new PointDbl3D(-p.X, -p.Y, -p.Z); }
        public static PointDbl3D operator +(PointDbl3D p) { return p; }
        public static bool operator ==(PointDbl3D p1, PointDbl3D p2) { return p1.CompareTo(p2) == 0; }
        public static bool operator !=(PointDbl3D p1, PointDbl3D p2) { return p1.CompareTo(p2) != 0; }

        public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            info.AddValue(prefix + 0.ToString(), new double[] { X, Y, Z });
        }

        public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            double[] a = info.GetValue(prefix + (0).ToString(), typeof(double[])) as double[];
            X = a[0];
            Y = a[1];
            Z = a[2];
        }

        public object Clone() { return new PointDbl3D(X, Y, Z); }

        /// <summary>Lexicographic comparison, X first, then Y, then Z; anything else sorts after.</summary>
        public int CompareTo(object obj)
        {
            if (!(obj is PointDbl3D)) return -1;
            PointDbl3D p = (PointDbl3D)obj;
            int diff;
            if ((diff = X.CompareTo(p.X)) != 0) return diff;
            if ((diff = Y.CompareTo(p.Y)) != 0) return diff;
            return Z.CompareTo(p.Z);
        }

        public override bool Equals(object obj) { return CompareTo(obj) == 0; }

        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode(); }

        public override string ToString() { return "{" + X.ToString() + ", " + Y.ToString() + ", " + Z.ToString() + "}"; }

        /// <summary>Casts the coordinates to SI units from the cast chosen.</summary>
        public PointDbl3D ToSI(IUnitCast UnitCast) { return new PointDbl3D(UnitCast.ToSI(X), UnitCast.ToSI(Y), UnitCast.ToSI(Z)); }

        /// <summary>Casts SI coordinates to the cast chosen.</summary>
        public PointDbl3D FromSI(IUnitCast UnitCast) { return new PointDbl3D(UnitCast.FromSI(X), UnitCast.FromSI(Y), UnitCast.FromSI(Z)); }

        /// <summary>Converts lengths to pixels, given the resolution of each axis (pixels per length).</summary>
        public PointDbl3D FromLength(PointDbl3D Resolution) { return this * Resolution; }
    }
}
