using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Eine Punktstruktur des .NET-Frameworks die mit Polarkoordinaten arbeitet.
    /// Die Werte werden bei Abfrage jedesmal aus den Polarkoordinaten berechnet.
    /// </summary>
		public struct PointPolarDbl : ICloneable
		{
        public double AlphaDeg, R;

        public PointPolarDbl (double AlphaDeg, double R)
				{
					this.AlphaDeg = AlphaDeg;
					this.R = R;
        }
        /// <summary>
        /// A struct must have every field assigned before a property setter can run. Chaining to
        /// this(0, 0) does that before PointDbl is assigned.
        /// </summary>
        public PointPolarDbl(PointDbl From) : this(0d, 0d)
        {
            PointDbl = From;
        }
        public PointPolarDbl(PointPolarDbl From) : this(From.AlphaDeg,From.R)
        {
        }

        /// <summary>
        /// Gibt den Rotationswinkel in Alpharad an
        /// </summary>
        public double AlphaRad
        {
            get
            {
                // The result is rounded through float even though the type is double, so precision
                // is limited to about 7 digits.
                return ((double)(AlphaDeg * Math.PI / 180f)).ToFloat();
            }
            set
            {
                AlphaDeg = ((double)(value / Math.PI * 180)).ToFloat();
            }

        }

        /// <summary>
        /// Gibt den Punkt als PointDbl an.
        /// </summary>
        public PointDbl PointDbl
        {
            get
            {
                // Each coordinate is computed fresh from the angle and radius and passes through
                // float rounding.
                return new PointDbl ( (double)(R * Math.Cos (AlphaRad)).ToFloat (), (double)(R * Math.Sin (AlphaRad)).ToFloat ());
            }

            set
            {
                // The arguments are swapped to Atan2(X, Y), and 90 - that angle gives the usual
                // angle measured from the X axis. For (1, 0) this gives 0°, and for (0, 1) it
                // gives 90°. The result lies in [-90, 270) rather than (-180, 180].
                AlphaDeg = -(Math.Atan2((double)value.X, (double)value.Y) * 180d / Math.PI - 90d).ToFloat();
                // Example: the point (3, 4) gives R = 5. The origin gives R = 0 and an angle of
                // 90°.
                R = (Math.Sqrt((double)(value.Y * value.Y + value.X * value.X))).ToFloat();
            }
        }
        /// <summary>
        /// Gibt den Punkt als Point an. Fraktionsanteile werden gerundet
        /// </summary>
        public Point Point
        {
            get
            {
                // ToInt rounds each coordinate, so converting a Point to polar and back can shift
                // it by one pixel.
                return new Point((R * Math.Cos(AlphaRad)).ToFloat().ToInt(), (R * Math.Sin(AlphaRad)).ToFloat().ToInt());
            }

            set
            {
                AlphaDeg = -(Math.Atan2(value.X, value.Y) * 180d / Math.PI - 90d).ToFloat();
                R = (Math.Sqrt(value.Y * value.Y + value.X * value.X)).ToFloat();
            }
        }
        /// <summary>
        /// Gibt eine Kopie des Punktes zurück, der um Winkel Alpha gedreht wurde.
        /// </summary>
        /// <param name="RotAngleDeg">Winkel um den gedreht werden soll im Gradmaß.</param>
        public PointPolarDbl Rotate(double RotAngleDeg)
        {
            // The angle is not normalised, so repeated rotations can grow AlphaDeg beyond 360.
            return new PointPolarDbl(AlphaDeg + RotAngleDeg, R);
        }

        public override string ToString ()
        {
            return "{α = " + AlphaDeg + " R = " + R +" } = " + PointDbl.ToString();
        }

        public object Clone()
        {
            return new PointPolarDbl(this);
        }
    }

    /// <summary>
    /// Eine Punktstruktur des .NET-Frameworks die mit Polarkoordinaten arbeitet.
    /// Die Werte werden bei Abfrage jedesmal aus den Polarkoordinaten berechnet.
    /// </summary>
    public struct PointPolarF : ICloneable
    {
        public float AlphaDeg, R;

        public PointPolarF(float AlphaDeg, float R)
        {
            this.AlphaDeg = AlphaDeg;
            this.R = R;
        }
        public PointPolarF(System.Drawing.PointF From) : this (0f,0f)
        {
            PointF = From;
        }
        public PointPolarF(PointPolarF From) : this(From.AlphaDeg,From.R)
        {            
        }

        /// <summary>
        /// Gibt den Rotationswinkel in Alpharad an
        /// </summary>
        public float AlphaRad
        {
            get
            {
                // AlphaDeg is in degrees, and AlphaRad is derived from it on each read. Setting
                // AlphaRad stores it back in degrees. Example: 180° gives π.
                return ((double)(AlphaDeg * Math.PI / 180f)).ToFloat();
            }
            set
            {
                AlphaDeg = ((double)(value / Math.PI * 180)).ToFloat();
            }
            
        }

        /// <summary>
        /// Gibt den Punkt als PointF an. 
        /// </summary>
        public PointF PointF
        {
            get
            {
                return new PointF((R * Math.Cos(AlphaRad)).ToFloat(), (R * Math.Sin(AlphaRad)).ToFloat());
            }

            set
            {
                // Uses the same angle convention as the double version: (1, 0) gives 0°, (0, 1)
                // gives 90°, and the range is [-90, 270).
                AlphaDeg = -(Math.Atan2((double)value.X, (double)value.Y) * 180d / Math.PI - 90d).ToFloat();
                R = (Math.Sqrt((double)(value.Y * value.Y + value.X * value.X))).ToFloat();
            }
        }

        /// <summary>
        /// Gibt den Punkt als Point an. Fraktionsanteile werden gerundet
        /// </summary>
        public Point Point
        {
            get
            {
                // Rounding to int loses the fractional part, so a round trip is not exact.
                return new Point((R * Math.Cos(AlphaRad)).ToFloat().ToInt() , (R * Math.Sin(AlphaRad)).ToFloat().ToInt () );
            }

            set
            {
                AlphaDeg = -(Math.Atan2((double)value.X, (double)value.Y) * 180d / Math.PI - 90d).ToFloat();
                R =  (Math.Sqrt((double)(value.Y * value.Y + value.X * value.X))).ToFloat();
            }
        }
        /// <summary>
        /// Gibt eine Kopie des Punktes zurück, der um Winkel Alpha gedreht wurde.
        /// </summary>
        /// <param name="RotAngleDeg">Winkel um den gedreht werden soll im Gradmaß.</param>
        public PointPolarF Rotate (float RotAngleDeg)
        {
            // Returns a new point and leaves this one unchanged. The radius stays the same.
            return new PointPolarF (AlphaDeg + RotAngleDeg , R );
        }

        public override string ToString ()
        {
            return "{α = " + AlphaDeg + " R = " + R +" } = " + PointF.ToString();
        }

        public object Clone()
        {
            return new PointPolarF(this);
        }
    }
}
