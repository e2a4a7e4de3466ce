using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Eine Datenstruktur für Punkte in der Ebene mit Double-Koordinaten.
    /// </summary>
    /// <remarks>
    /// In der Regel ist in unserem Fall <c>x</c> auf die horizontale Achse und <c>y</c> auf die vertikale bezogen.
    /// Die Konstruktoren und Konvertierungsfunktionen erlauben die Interpretation von Koordinaten manch anderser Datenstrukturen als PointDbl-Objekte.
    /// </remarks>
    public struct PointDbl : IRecurSerializable, ICloneable, IComparable
    {
        #region ReadOnlyAttribute
        /// <summary>Gibt den Nullpunkt (0, 0) an.</summary>
        public static readonly PointDbl Empty = new PointDbl();

        /// <summary>Gibt einen Punkt mit NaN-Koordinaten an.</summary>
        public static readonly PointDbl Null = new PointDbl(double.NaN, double.NaN);

        #endregion

        #region Fields

        /// <summary>Erste Koordinate.</summary>
        public double X;

        /// <summary>Zweite Koordinate.</summary>
        public double Y;

        /// <summary>
        /// Gibt den Formatstring für <see cref="ToString()"/> an.
        /// </summary>
        public static string ToStringFormat = "0.#####";

        #endregion

        #region Operators

        /// <summary>
        /// Prüft, ob Punkte gleich sind.
        /// </summary>
        /// <param name="p1">Punkt1.</param>
        /// <param name="p2">Punkt2.</param>
        /// <returns></returns>
        public static bool operator ==(PointDbl p1, PointDbl p2)
        {
            // Equality goes through CompareTo, which uses double.CompareTo. That treats NaN as
            // equal to NaN, so Null == Null is true even though NaN == NaN is false for plain
            // doubles.
            return p1.CompareTo(p2) == 0;
        }


        /// <summary>
        /// Prüft, ob Punkte ungleich sind.
        /// </summary>
        /// <param name="p1">Punkt1.</param>
        /// <param name="p2">Punkt2.</param>
        /// <returns></returns>
        public static bool operator !=(PointDbl p1, PointDbl p2)
        {
            return p1.CompareTo(p2) != 0;
        }

        /// <summary>
        /// Konvertiere .NET PointF in PointDbl
        /// </summary>
        /// <param name="pt">Punkt</param>
        /// <returns></returns>
        public static implicit operator PointDbl(PointF pt)
        {
            return new PointDbl(pt.X, pt.Y);
        }

        /// <summary>
        /// Konvertiere .NET Point in PointDbl
        /// </summary>
        /// <param name="pt">Punkt</param>
        /// <returns></returns>
        public static implicit operator PointDbl(System.Drawing.Point pt)
        {
            return new PointDbl(pt);
        }

        /// <summary>
        /// Addiert zwei Punkte.
        /// </summary>
        /// <param name="p1">Punkt1.</param>
        /// <param name="p2">Punkt2.</param>
        /// <returns></returns>
        public static PointDbl operator +(PointDbl p1, PointDbl p2)
        {
            return new PointDbl(p1.X + p2.X, p1.Y + p2.Y);
        }

        /// <summary>
        /// Subtrahiert zwei Punkte.
        /// </summary>
        /// <param name="p1">Punkt1.</param>
        /// <param name="p2">Punkt2.</param>
        /// <returns></returns>
        public static PointDbl operator -(PointDbl p1, PointDbl p2)
        {
            return new PointDbl(p1.X - p2.X, p1.Y - p2.Y);
        }


        /// <summary>
        /// Multipliziert Punkt mit einem Faktor.
        /// </summary>
        /// <param name="factor">Faktor</param>
        /// <param name="p">Punkt.</param>
        /// <returns></returns>
        public static PointDbl operator *(double factor, PointDbl p)
        {
            // Only the factor-first form is defined, so p * 2.0 does not compile.
            return new PointDbl(factor * p.X, factor * p.Y);
        }


        /// <summary>
        /// Negiert einen Punkt.
        /// </summary>
        /// <param name="p">Punkt.</param>
        /// <returns></returns>
        public static PointDbl operator -(PointDbl p)
        {
            return new PointDbl(-p.X, -p.Y);
        }

        /// <summary>
        /// Plusoperator
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static PointDbl operator +(PointDbl p)
        {
            return p;
        }


        /// <summary>
        /// Gibt den Einheitsvektor des des ersten Koordinatenachse an.
        /// </summary>
        public static PointDbl Ex
        {
            get
            {
                return new PointDbl(1, 0);
            }
        }

        /// <summary>
        /// Gibt den Einheitsvektor des des zweiten Koordinatenachse an.
        /// </summary>
        public static PointDbl Ey
        {
            get
            {
                return new PointDbl(0, 1);
            }
        }


        #endregion

    #region Constructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="x">Erste Koordinate (normalerweise x-Achse).</param>
        /// <param name="y">Zweite Koordinate (normalerweise y-Achse).</param>
        public PointDbl(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }


        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="From">Originalobjekt.</param>
        public PointDbl(PointDbl From)
        {
            this.X = From.X;
            this.Y = From.Y;
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="From">Originalobjekt.</param>
        public PointDbl(System.Drawing.Point From)
        {
            this.X = From.X;
            this.Y = From.Y;
        }


        #endregion

        #region IRecurSerializable Members

        /// <summary>
        /// Objekt speichern.
        /// </summary>
        /// <param name="prefix">Schlüsselpräfix.</param>
        /// <param name="info">Zielstruktur.</param>
        /// <param name="context">Kontext.</param>
        public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // The key is prefix + "0", and both coordinates go into one array in the order X, Y.
            // SetObjectData reads the same key and the same order.
            info.AddValue(prefix + 0.ToString(), new double[] { X, Y });
        }

        /// <summary>
        /// Objekt laden.
        /// </summary>
        /// <param name="prefix">Schlüsselpräfix.</param>
        /// <param name="info">Quellstruktur.</param>
        /// <param name="context">Kontext.</param>
        public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {

            // The stored value must be a double array with at least two elements, otherwise the
            // indexing below throws.
            double[] a = info.GetValue(prefix + 0.ToString(), typeof(double[])) as double[];
            X = a[0];
            Y = a[1];
        }

        #endregion

        #region Properties

        /// <summary>
        /// Punkt (einfache Genauigkeit).
        /// </summary>
        public System.Drawing.PointF PointF
        {
            get
            {
                return new System.Drawing.PointF(X.ToFloat(), Y.ToFloat());
            }
        }


        #endregion

        #region ICloneable Members

        /// <summary>
        /// Erzeugt ein Duplikat dieses PointDbl-Objektes.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The copy is returned boxed as object.
            return new PointDbl(this);
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Vergleicht zweier PointDbl-Objekte.
        /// </summary>
        /// <param name="obj">Anderes PointDbl-Objekt.</param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            if (obj is PointDbl)
            {
                PointDbl pt2 = (PointDbl)obj;
                // The order is lexicographic, X first and then Y. double.CompareTo sorts NaN below
                // every number.
                int result = X.CompareTo(pt2.X);
                if (result != 0) return result;
                return Y.CompareTo(pt2.Y);
            }
            if (obj is System.Drawing.Point)
            {
                System.Drawing.Point pt2 = (System.Drawing.Point)obj;
                // Point coordinates are compared as stored, as the implicit conversion keeps them.
                int result = X.CompareTo((double)pt2.X);
                if (result != 0) return result;
                return Y.CompareTo((double)pt2.Y);
            }
            // Any other type, and null, compares as less, so Equals returns false for them.
            return -1;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Prüft, ob PointDbl-Objekte gleich sind.
        /// </summary>
        /// <param name="obj">Anderes PointDbl-Objekt.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            return CompareTo(obj) == 0;
        }


        /// <summary>
        /// Generiert Hashcode.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }


        /// <summary>
        /// Konvertiert in Zeichenkette.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // ToStringFormat is a static, writable field, so changing it affects every PointDbl
            // printed with ToString().
            return ToString(ToStringFormat);
        }

        /// <summary>
        /// Konvertiert in Zeichenkette.
        /// </summary>
        /// <param name="Format">Formatstring</param>
        /// <returns></returns>
        public string ToString(string Format)
        {
            // Example with "0.#####": (1.234567, 2) gives "{1.23457, 2}".
            return "{" + X.ToString(Format) + ", " + Y.ToString(Format) + "}";
        }

        /// <summary>
        /// Konvertiert in Zeichenkette Format.
        /// </summary>
        /// <param name="uc">Einheitskonversionsobjekt für Format und Kurzname.</param>
        /// <returns></returns>
        public string ToString(IUnitCast uc)
        {
            // The coordinates are printed as stored, without FromSI. Trim removes the trailing
            // blank when ShortName is empty.
            return (ToString(uc.Format) + " " + uc.ShortName).Trim();
        }

        /// <summary>
        /// Prüft auf Nullpunkt.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // This is also true for -0.0, because -0.0 == 0.
                return X == 0 && Y == 0;
            }
        }


        /// <summary>
        /// Prüft auf reguläre Koordinaten.
        /// </summary>
        public bool IsRegular
        {
            get
            {
                // The point is false here as soon as either coordinate is NaN or infinite. IsNull,
                // by contrast, requires both coordinates to be NaN.
                return (
                    !double.IsNaN(X) && !double.IsNaN(Y) &&
                    !double.IsInfinity(X) && !double.IsInfinity(Y)
                  );
            }
        }

        /// <summary>
        /// Prüft auf NaN-Koordinaten.
        /// </summary>
        public bool IsNull
        {
            get
            {
                return double.IsNaN(X) && double.IsNaN(Y);
            }
        }


        /// <summary>
        /// Konversion in SI-Einheitensystem.
        /// </summary>
        /// <param name="UnitCast">Umrechnungsobjekt für Axiseinheiten.</param>
        public PointDbl ToSI(IUnitCast UnitCast)
        {
            return new PointDbl(
              UnitCast.ToSI(X),
              UnitCast.ToSI(Y));
        }


        /// <summary>
        /// Konversion vom SI-Einheitensystem.
        /// </summary>
        /// <param name="UnitCast">Umrechnungsobjekt für Axiseinheiten.</param>
        public PointDbl FromSI(IUnitCast UnitCast)
        {
            return new PointDbl(
              UnitCast.FromSI(X),
              UnitCast.FromSI(Y)
            );
        }


        /// <summary>
        /// Skalarprodukt.
        /// </summary>
        /// <param name="pt">Anderes Objekt.</param>
        /// <returns></returns>
        public double Scalar(PointDbl pt)
        {
            // Example: (1, 2) dotted with (3, 4) gives 3 + 8 = 11.
            return X * pt.X + Y * pt.Y;
        }


        /// <summary>
        /// Gibt Betrag zurück.
        /// </summary>
        public double NormSqrt
        {
            get
            {
                // This is the Euclidean length, for example 5 for (3, 4).
                return Math.Sqrt(X * X + Y * Y);
            }
        }

        /// <summary>
        /// Gibt einen auf bestimmte Länge skalierten Punkt zurück.
        /// </summary>
        /// <param name="NormSqrtTo"></param>
        /// <returns></returns>
        public PointDbl NormSqrtTo(double NormSqrtTo)
        {
            // A zero vector gives an infinite or NaN factor, and 0 times that is NaN, so the
            // result has NaN coordinates. Example: (3, 4) scaled to 10 gives A = 2 and the result
            // (6, 8).
            double A = NormSqrtTo / NormSqrt;
            return new PointDbl(X * A, Y * A);
        }



        /// <summary>
        /// Gibt Max-Norm.
        /// </summary>
        public double NormMax
        {
            get
            {
                // Example: (3, -4) gives 4.
                return Math.Max(Math.Abs(X), Math.Abs(Y));
            }
        }

        /// <summary>
        /// Gibt den Punkt so orientiert zurück, dass die betragsgrößte Koordinate nicht negativ ist.
        /// </summary>
        /// <returns></returns>
        public PointDbl ToAbsMax()
        {
            // The local X shadows the field and ends up holding the coordinate of larger
            // magnitude, with ties keeping X. Its sign decides whether the point is negated: (1,
            // -3) becomes (-1, 3).
            double X = this.X;
            double AbsMax = Math.Abs(X);
            if (Math.Abs(Y) > AbsMax)
            {
                X = Y;
                AbsMax = Math.Abs(Y);
            }
            return X < 0 ? -this : this;
        }


        /// <summary>
        /// Skaliert den Vektor mit der Max-Norm.
        /// </summary>
        /// <param name="NormMaxTo"></param>
        /// <returns></returns>
        public PointDbl NormMaxTo(double NormMaxTo)
        {
            // A zero vector yields NaN coordinates here as well. Example: (2, -4) scaled to 1
            // gives A = 0.25 and the result (0.5, -1).
            double A = NormMaxTo / NormMax;
            return new PointDbl(X * A, Y * A);
        }

        /// <summary>
        /// Prüft, ob die Koordinaten der Punkte approximativ gleich sind.
        /// </summary>
        /// <param name="pt">AndererPunkt.</param>
        /// <returns></returns>
        public bool SameAs(PointDbl pt)
        {
            // The tolerance is whatever IsNearZero applies, checked per coordinate and not on the
            // distance.
            return (X - pt.X).IsNearZero()
              && (Y - pt.Y).IsNearZero();
        }


        /// <summary>
        /// Kombiniert die Koordinaten der Punkte miteinander.
        /// </summary>
        /// <param name="w1">Wägung dieser Punkte.</param>
        /// <param name="pt2">Anderer Punkte.</param>
        /// <param name="w2">Wägung des anderen Punktes.</param>
        /// <returns></returns>
        public PointDbl Combine(double w1, PointDbl pt2, double w2)
        {
            PointDbl pt1 = this;
            // The weights are used as given and are not normalized, so w1 + w2 need not be 1.
            return new PointDbl(w1 * pt1.X + w2 * pt2.X, w1 * pt1.Y + w2 * pt2.Y);
        }

        /// <summary>
        /// Kombiniert die Koordinaten der Punkte miteinander.
        /// </summary>
        /// <param name="pt2">Anderer Punkte.</param>
        /// <param name="w2">Wägung des anderen Punktes.</param>
        /// <returns></returns>
        public PointDbl Combine(PointDbl pt2, double w2)
        {
            PointDbl pt1 = this;
            // With weights 1 - w2 and w2 this interpolates linearly: w2 = 0 gives this point, w2 =
            // 1 gives pt2. Example: (0, 0) with (10, 20) and w2 = 0.25 gives (2.5, 5).
            return pt1.Combine(1 - w2, pt2, w2);
        }


        /// <summary>
        /// Multipliziert die Punkte miteinander.
        /// </summary>
        /// <param name="Factor">Anderer Punkte.</param>
        /// <returns></returns>
        public PointDbl Multiply(PointDbl Factor)
        {
            // This is a component-wise product, not the dot product: (2, 3) times (4, 5) gives (8,
            // 15).
            return new PointDbl(
              X * Factor.X,
              Y * Factor.Y);
        }




        /// <summary>
        /// Rechnet Koordinaten auf Axiseinheit "Länge" um.
        /// </summary>
        /// <param name="ResolutionDpi">Auflösung.</param>
        public PointDbl ToLength(PointDbl ResolutionDpi)
        {
            // The resolution is converted with Unit.Resolution["dpm"] before dividing.
            // ToPixelFromLength multiplies by the same value, so the two methods undo each other
            // per axis. A zero resolution component gives infinite or NaN coordinates.
            PointDbl res = ResolutionDpi.FromSI(Unit.Resolution["dpm"]);
            return new PointDbl(X / res.X, Y / res.Y);
        }

        /// <summary>
        /// Rechnet Koordinaten auf Axiseinheit "relativ" um.
        /// </summary>
        /// <param name="ScaleFrom">Rechteck, bezüglich dessen der Punkt relativ angegeben wird.</param>
        public PointDbl ToRelative(RectangleDbl ScaleFrom)
        {
            double x = 0, y = 0;
            // A zero width or height maps that axis to 0 instead of dividing by zero.
            if (ScaleFrom.Width != 0)
                x = (this.X-ScaleFrom.X)/ScaleFrom.Width;
            if (ScaleFrom.Height != 0)
                y = (this.Y-ScaleFrom.Y)/ScaleFrom.Height;
            return new PointDbl(x, y);
        }


        /// <summary>
        /// Rechnet Koordinaten auf bestimmte Axiseinheit um.
        /// </summary>
        /// <param name="AxisUnitMode">Axiseinheit.</param>
        /// <param name="ResolutionDpi">Auflösung.</param>
        /// <param name="Envelope">Größe des Rechtecks, bezüglich dessen der Punkt an- bzw. abgehängt ist.</param>
        public PointDbl ToAxisUnit(
          AxisUnitModes AxisUnitMode, PointDbl ResolutionDpi, RectangleDbl Envelope)
        {
            switch (AxisUnitMode)
            {
                case AxisUnitModes.Length:
                    return ToLength(ResolutionDpi);
                case AxisUnitModes.Relative:
                    return ToRelative(Envelope);
                default:
                    // Any other mode returns the coordinates unchanged.
                    return new PointDbl(X, Y);

            }
        }

        #region Pixel

        /// <summary>
        /// Rechnet Koordinaten auf Pixel skaliert um.
        /// </summary>
        /// <param name="ResolutionDpi">Auflösung.</param>
        public PointDbl ToPixelFromLength(PointDbl ResolutionDpi)
        {
            PointDbl res = ResolutionDpi.FromSI(Unit.Resolution["dpm"]);
            return new PointDbl(X * res.X, Y * res.Y);
        }


        /// <summary>
        /// Rechnet Koordinaten auf Pixel skaliert, je nach Axiseinheit, um.
        /// </summary>
        /// <param name="AxisUnitMode">Axiseinheit.</param>
        /// <param name="ResolutionDpi">Auflösung.</param>
        /// <param name="Envelope">Größe des Rechtecks, bezüglich dessen der Punkt an- bzw. abgehängt ist.</param>
        public PointDbl ToPixelFromAxisUnit(
          AxisUnitModes AxisUnitMode, PointDbl ResolutionDpi, RectangleDbl Envelope)
        {
            switch (AxisUnitMode)
            {
                case AxisUnitModes.Length:
                    return ToPixelFromLength(ResolutionDpi);
                case AxisUnitModes.Relative:
                    // Scale is the inverse of ToRelative when width and height are non-zero. With
                    // X=10, Y=20, W=100, H=50, the point (0.5, 0.5) maps to (60, 45), and
                    // ToRelative maps it back.
                    return Scale(Envelope);
                default:
                    // Any other mode returns the coordinates unchanged.
                    return new PointDbl(X, Y);
            }
        }

        #endregion

        /// <summary>
        /// Skaliert einen Punkt aus dem Einheitsquadrat auf das Zielrechteck.
        /// </summary>
        /// <param name="ScaleTo">Das Zielrechteck.</param>
        /// <returns></returns>
        public PointDbl Scale(RectangleDbl ScaleTo)
        {
            return new PointDbl(
              X * ScaleTo.Width + ScaleTo.X,
              Y * ScaleTo.Height + ScaleTo.Y);
        }



        #region CSV-Funktionen

        /// <summary>
        /// Konvertiert zu CSV.
        /// </summary>
        /// <returns></returns>
        public string ToCSV()
        {
            // Same as ToCSV(null, "\t").
            return this.ToCSV(null, "\t");
        }


        /// <summary>
        /// Konvertiert zu CSV.
        /// </summary>
        /// <param name="hyphen">Trennzeichen.</param>
        public string ToCSV(string hyphen)
        {
            return this.ToCSV(null, hyphen);
        }

        /// <summary>
        /// Konvertiert zu CSV.
        /// </summary>
        /// <param name="uc">Einheitskonversionsobjekt für Format und Kurzname.</param>
        /// <returns></returns>
        public string ToCSV(IUnitCast uc)
        {
            return this.ToCSV(uc, "\t");
        }


        /// <summary>
        /// Konvertiert zu CSV.
        /// </summary>
        /// <param name="uc">Einheitskonversionsobjekt für Format und Kurzname.</param>
        /// <param name="hyphen">Trennzeichen.</param>
        public string ToCSV(IUnitCast uc, string hyphen)
        {
            // A null separator falls back to a tab. Without uc, the raw values are written with
            // the current culture's default format. With uc, the values pass through FromSI and
            // the short name is appended as a third field.
            if (hyphen == null) hyphen = "\t";
            if (uc == null) return X.ToString() + hyphen + Y.ToString();
            return
              uc.FromSI(X).ToString(uc.Format) + hyphen +
              uc.FromSI(Y).ToString(uc.Format) + hyphen + uc.ShortName;
        }

        #endregion


        /// <summary>
        /// Punkt in Polarkoordinaten.
        /// </summary>
        public PointPolarDbl PointPolarDbl 
        {
            get
            {
                return new PointPolarDbl(this);
            }
        }

        #endregion
    }
}
