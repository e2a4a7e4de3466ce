/*
 * Holds a 3D point in spherical form: an azimuth AlphaDeg in the XY-plane, a polar angle BetaDeg
 * measured from the +Z axis, and a radius R. The PointDbl3D property converts to and from
 * Cartesian coordinates. Every arithmetic operator except unary plus and scaling by a number goes
 * through that Cartesian form and converts the result back implicitly. Equality and ordering are
 * also decided on the Cartesian values.
 */
using System;
using System.Drawing;
using System.Linq;

namespace BasicsWinCtrl
{
    /// <summary>
    /// carthesian system: Z is the deviation from the XY-plane, 0° ≤ BetaDeg ≤ 180°,
    /// in XY-direction: rotation of XXYY-vector counterwise, X-axes → |Y|-axes ...
    /// </summary>
    public struct PointPolarDbl3D : ICloneable, IComparable
    {
        /// <summary>
        /// Left at its default value, so all three fields are zero.
        /// </summary>
        public static readonly PointPolarDbl3D Empty;

        public double AlphaDeg;
        public double BetaDeg;
        public double R;

        public static implicit operator PointDbl3D(PointPolarDbl3D p)
        {
            return p.PointDbl3D;
        }

        public static implicit operator PointPolarDbl3D(PointDbl3D p)
        {
            return new PointPolarDbl3D(p);
        }

        public static bool operator ==(PointPolarDbl3D p1, PointPolarDbl3D p2)
        {
            return p1.CompareTo(p2) == 0;
        }
        public static bool operator !=(PointPolarDbl3D p1, PointPolarDbl3D p2)
        {
            return p1.CompareTo(p2) != 0;
        }

        public static PointPolarDbl3D operator +(PointPolarDbl3D p1, PointPolarDbl3D p2)
        {
            return p1.PointDbl3D + p2.PointDbl3D;
        }
        public static PointPolarDbl3D operator +(PointPolarDbl3D p1, PointDbl3D p2)
        {
            return p1.PointDbl3D + p2;
        }
        public static PointPolarDbl3D operator +(PointDbl3D p1, PointPolarDbl3D p2)
        {
            return p1 + p2.PointDbl3D;
        }

        public static PointPolarDbl3D operator -(PointPolarDbl3D p1, PointPolarDbl3D p2)
        {
            return p1.PointDbl3D - p2.PointDbl3D;
        }

        /// <summary>
        /// Only R is scaled. With a negative factor R becomes negative, and the Cartesian getter
        /// then gives the point reflected through the origin.
        /// </summary>
        public static PointPolarDbl3D operator *(double factor, PointPolarDbl3D p)
        {
            return new PointPolarDbl3D(p.AlphaDeg, p.BetaDeg, factor * p.R);
        }
        public static PointPolarDbl3D operator *(PointPolarDbl3D p1, PointPolarDbl3D p2)
        {
            return p1.PointDbl3D * p2.PointDbl3D;
        }

        public static PointPolarDbl3D operator -(PointPolarDbl3D p)
        {
            return -p.PointDbl3D;
        }
        public static PointPolarDbl3D operator +(PointPolarDbl3D p)
        {
            return p;
        }

        /// <summary>
        /// All three fields are NaN, which gives a value distinct from Empty.
        /// </summary>
        public static PointPolarDbl3D Null
        {
            get
            {
                return new PointPolarDbl3D(double.NaN, double.NaN, double.NaN);
            }
        }

        public PointPolarDbl3D(double AlphaDeg, double BetaDeg, double R)
        {
            this.AlphaDeg = AlphaDeg;
            this.BetaDeg = BetaDeg;
            this.R = R;
        }
        /// <summary>
        /// Chaining to the three-value constructor assigns all fields first, so the PointDbl3D
        /// setter can be called inside the struct constructor.
        /// </summary>
        public PointPolarDbl3D(PointDbl3D From) : this(0.0, 0.0, 0.0)
        {
            PointDbl3D = From;
        }
        public PointPolarDbl3D(PointPolarDbl3D From)
            : this(From.AlphaDeg, From.BetaDeg, From.R)
        {
        }
        /// <summary>
        /// IsCarthesian selects how the three numbers are read: as X, Y, Z to be converted, or as
        /// angles and radius stored unchanged.
        /// </summary>
        public PointPolarDbl3D(double X_AlphaDeg, double Y_BetaDeg, double Z_R, bool IsCarthesian)
            : this(0.0, 0.0, 0.0)
        {
            if (IsCarthesian)
                PointDbl3D = new PointDbl3D(X_AlphaDeg, Y_BetaDeg, Z_R);
            else
            {
                AlphaDeg = X_AlphaDeg;
                BetaDeg = Y_BetaDeg;
                R = Z_R;
            }
        }

        public double AlphaRad
        {
            get { return AlphaDeg * Math.PI / 180.0; }
            set { AlphaDeg = value / Math.PI * 180.0; }
        }

        public double BetaRad
        {
            get { return BetaDeg * Math.PI / 180.0; }
            set { BetaDeg = value / Math.PI * 180.0; }
        }

        public PointDbl3D PointDbl3D
        {
            // Uses x = R·sinβ·cosα, y = R·sinβ·sinα, z = R·cosβ, for example α = 90, β = 90, R = 2
            // gives (0, 2, 0).
            get
            {
                double SinBeta = Math.Sin(BetaRad);
                return new PointDbl3D(R * SinBeta * Math.Cos(AlphaRad), R * SinBeta * Math.Sin(AlphaRad), R * Math.Cos(BetaRad));
            }
            set
            {
                // 90 − atan2(X, Y) in degrees gives the angle from +X toward +Y: (1,0,0) gives 0,
                // (0,1,0) gives 90, (0,−1,0) gives −90. The zero vector gives AlphaDeg 90, BetaDeg
                // 90 and R 0.
                AlphaDeg = -(Math.Atan2(value.X, value.Y) * 180.0 / Math.PI - 90.0);
                // The second atan2 argument is never negative, so BetaDeg stays in [0, 180]:
                // (0,0,1) gives 0 and any point in the XY-plane gives 90.
                BetaDeg = -(Math.Atan2(value.Z, Math.Sqrt(value.Y * value.Y + value.X * value.X)) * 180.0 / Math.PI - 90.0);
                R = Math.Sqrt(value.Z * value.Z + value.Y * value.Y + value.X * value.X);
            }
        }

        /// <summary>
        /// X, Y and Z use the same formulas as the PointDbl3D getter but compute only one
        /// component.
        /// </summary>
        public double X
        {
            get
            {
                return R * Math.Sin(BetaRad) * Math.Cos(AlphaRad);
            }
        }
        public double Y
        {
            get
            {
                return R * Math.Sin(BetaRad) * Math.Sin(AlphaRad);
            }
        }
        public double Z
        {
            get
            {
                return R * Math.Cos(BetaRad);
            }
        }

        public override string ToString()
        {
            return "{α = " + AlphaDeg.ToString() + ", β = " + BetaDeg.ToString() + ", R = " + R.ToString() + " } = " + PointDbl3D.ToString();
        }

        public object Clone()
        {
            return new PointPolarDbl3D(this);
        }

        /// <summary>
        /// Only polar points are converted before comparing. PointF3D and Point values go to
        /// PointDbl3D.CompareTo as they are, and any other object returns -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is PointPolarDbl3D)
            {
                PointPolarDbl3D p = (PointPolarDbl3D)obj;
                return PointDbl3D.CompareTo(p.PointDbl3D);
            }
            else
            if (obj is PointF3D)
                return PointDbl3D.CompareTo(obj);
            else
            if (obj is Point)
                return PointDbl3D.CompareTo(obj);
            else
                return -1;
        }
        /// <summary>
        /// Because CompareTo works on the Cartesian form, two values with different angle fields
        /// that map to the same Cartesian point count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return CompareTo(obj) == 0;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
