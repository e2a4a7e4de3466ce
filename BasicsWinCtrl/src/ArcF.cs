/*
 * Models a circle or circular arc in float coordinates (center, radius, start angle and signed
 * sweep in degrees) and exposes these five values as a named, ranged parameter vector and through
 * numbered serialization keys. Constructors and the Assign… methods build the shape in several
 * ways: from two tangents, from one to four boundary points, or by fitting point sets. The fits
 * are an incremental enclosing circle, an algebraic least-squares fit, and iterative fits that
 * feed moment or distance sums from nested helper classes into a ContinuationVector solver. Point
 * queries compare squared distances with Radius squared. Derived arcs (flipped, rotated,
 * corner-rounding circles) combine into GraphicsPath outlines of rounded ring segments. The
 * geometry lives in public fields that the Assign… methods overwrite in place.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using Basics;
using Numerics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Circle or arc usable as a parameterized object: DoubleData exposes the five values x0, y0,
    /// r, α0, Δα, while the fields stay directly writable.
    /// </summary>
    [System.ComponentModel.DisplayName("Circular arc")]
    [DisplayIconName("ShapeGeometryArc")]
    public class ArcF : ObjectParameterized, ICloneable, IComparable, IRecurSerializable
    {
        /// <summary>
        /// Version written under the ClassVersion key; SetObjectData reads it back to decide
        /// whether an Enable entry exists, so a new key needs a higher value and a branch on the
        /// stored version when reading.
        /// </summary>
        private const int ClassVersion = 2;

        #region constructors
        /// <summary>
        /// Default state comes from DataDefault: a full 360° circle of radius 0 at the origin,
        /// which IsEmpty reports as empty.
        /// </summary>
        public ArcF()
        {
            DataDefault();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the 0° start and 360° sweep from
        /// DataDefault remain and only the radius changes.
        /// </summary>
        public ArcF(float Radius) : this()
        {
            this.Radius = Radius;
        }

        /// <summary>
        /// Runs DataDefault, then sets Radius, then the center, giving a full circle;
        /// ArcFromHoughTransform builds its result through this constructor.
        /// </summary>
        public ArcF(PointF MiddleCenter, float Radius) : this(Radius)
        {
            this.MiddleCenter = MiddleCenter;
        }

        /// <summary>
        /// Does not chain to DataDefault; all four geometric fields come from the arguments and
        /// Enable keeps its initializer value true.
        /// </summary>
        public ArcF(PointF MiddleCenter, float Radius, float StartAngleDeg, float SweepAngleDeg)
        {
            this.MiddleCenter = MiddleCenter;
            this.Radius = Radius;
            this.StartAngleDeg = StartAngleDeg;
            this.SweepAngleDeg = SweepAngleDeg;
        }

        /// <summary>
        /// Fits a circle of the given radius into the corner formed by two tangent lines; the
        /// center lies on the bisector of the two line directions seen from their intersection, at
        /// distance Radius / sin(Δ/2). Example: Tangent1 along +x and Tangent2 along +y from the
        /// origin give directions 0° and 90°, Δ = 90°, bisector 45° and distance R·√2, so the
        /// center is (R, R).
        /// </summary>
        public ArcF(float Radius, LineF Tangent1, LineF Tangent2)
        {
            PointF intersection = Tangent1.IntersectionWithLine(Tangent2);
            // Each tangent is shifted to pass through the intersection, and the polar angle of its
            // second point relative to the corner gives that line's direction.
            PointPolarF pol1 = Tangent1.ShiftTo(intersection).p2.Subtract(intersection).ToPointPolarF();
            PointPolarF pol2 = Tangent2.ShiftTo(intersection).p2.Subtract(intersection).ToPointPolarF();
            float deltaAlpha = (float)Math.Abs(pol2.AlphaDeg - pol1.AlphaDeg);
            PointPolarF rd;

            // When the two directions are 180° or more apart, the plain mean of their angles
            // points away from the opening, so the bisector is turned by 180°; e.g. −170° and 170°
            // average to 0° and become 180°.
            if (deltaAlpha < 180)
                rd = new PointPolarF(0.5f * (pol1.AlphaDeg + pol2.AlphaDeg),
                            (float)(Radius / Math.Sin(0.5 * deltaAlpha * Pi_180)));
            else
                rd = new PointPolarF(0.5f * (pol1.AlphaDeg + pol2.AlphaDeg) - 180,
                            (float)(Radius / Math.Sin(0.5 * deltaAlpha * Pi_180)));

            LineF l = new LineF(rd.PointF);
            MiddleCenter = l.p2.Add(intersection);
            this.Radius = Radius;
            // The arc spans 180° − Δ between the two touch points; in the example start = 45 + 90
            // + 45 = 180° and sweep = 90°, running from (0, R) on the y axis to (R, 0) on the x
            // axis.
            StartAngleDeg = rd.AlphaDeg + 90.0f + 0.5f * deltaAlpha;
            SweepAngleDeg = 180.0f - deltaAlpha;

            // If the start point lies farther from Tangent1 than from Tangent2, compared by
            // NormMax of the distance vectors, the start moves to the old end and the sweep is
            // negated. In the example, (0, R) is R from the x axis and 0 from the y axis, so the
            // result becomes start 270°, sweep −90°.
            if (Tangent1.Distance(StartPointF).NormMax() > Tangent2.Distance(StartPointF).NormMax())
            {
                StartAngleDeg += SweepAngleDeg;
                SweepAngleDeg = -SweepAngleDeg;
            }
        }

        /// <summary>
        /// Same corner fit as the line-based constructor, but the corner is the given intersection
        /// point and each tangent direction runs from it toward one given point. Angles are first
        /// moved into [0°, 360°) and then unwrapped across 0°, so 350° and 10° become 350° and 370°
        /// with Δ = 20° rather than −340°.
        /// </summary>
        public ArcF(float Radius, PointF pt_Tangent1, PointF pt_TangentsIntersection, PointF pt_Tangent2)
        {
            PointF pt_intersect = pt_TangentsIntersection;
            PointPolarF pol1 = pt_Tangent1.Subtract(pt_intersect).ToPointPolarF();
            PointPolarF pol2 = pt_Tangent2.Subtract(pt_intersect).ToPointPolarF();

            if (pol1.AlphaDeg < 0)
                pol1.AlphaDeg += 360f;
            if (pol2.AlphaDeg < 0)
                pol2.AlphaDeg += 360f;
            
            if (pol1.AlphaDeg <= 90 && pol2.AlphaDeg >= 270)
                pol1.AlphaDeg += 360;
            if (pol2.AlphaDeg <= 90 && pol1.AlphaDeg >= 270)
                pol2.AlphaDeg += 360;

            // Unlike the line-based constructor, Δ keeps its sign here, so the order of
            // pt_Tangent1 and pt_Tangent2 enters the sine, the start angle and the sweep 180° − Δ.
            float deltaAlpha = pol2.AlphaDeg - pol1.AlphaDeg;
            PointPolarF rd;

            if (Math.Abs(deltaAlpha)<180)
                rd = new PointPolarF(0.5f * (pol1.AlphaDeg + pol2.AlphaDeg),
                            (float)(Radius / Math.Sin(0.5 * deltaAlpha * Pi_180)));
            else
                rd = new PointPolarF(0.5f * (pol1.AlphaDeg + pol2.AlphaDeg) - 180,
                            (float)(Radius / Math.Sin(0.5 * deltaAlpha * Pi_180)));

            MiddleCenter = rd.PointF.Add(pt_intersect);
            this.Radius = Radius;
            StartAngleDeg = rd.AlphaDeg + 90.0f + 0.5f * deltaAlpha;
            
            // A negative start angle gets one 360° added and any other value is reduced modulo
            // 360°, so values from −360° upward land in [0°, 360°).
            if (StartAngleDeg < 0)
                StartAngleDeg += 360.0f;
            else StartAngleDeg %= 360.0f;
            
            SweepAngleDeg = 180.0f - deltaAlpha;
        }

        /// <summary>
        /// Copies only the four geometric fields; Enable falls back to true and Tag stays null,
        /// which also holds for Clone.
        /// </summary>
        public ArcF(ArcF From) : this(From.MiddleCenter, From.Radius, From.StartAngleDeg, From.SweepAngleDeg)
        {}

        /// <summary>
        /// Degenerate circle of radius 0 on one point; the angles are not set and stay 0. The
        /// enclosing-circle searches use it as their one-point candidate.
        /// </summary>
        public ArcF(PointF pt)
        {
            MiddleCenter = pt;
            Radius = 0f;
        }

        /// <summary>
        /// Two-point candidate for the enclosing-circle searches: the center is pt1.Combine(pt2,
        /// 0.5f) and the radius is half of NormSqr of the difference; the angles stay 0.
        /// </summary>
        public ArcF(PointF pt1, PointF pt2)
        {
            MiddleCenter = pt1.Combine(pt2, 0.5f);
            Radius = 0.5f * pt1.Subtract(pt2).NormSqr();
        }

        /// <summary>
        /// Circle through three points via AssignBorder; the angles stay 0.
        /// </summary>
        public ArcF(PointF pt1, PointF pt2, PointF pt3)
        {
            AssignBorder(pt1, pt2, pt3);
        }

        /// <summary>
        /// Smallest circle among the one-, two- and three-point candidates that encloses all four
        /// points; see ArcF_Min.
        /// </summary>
        public ArcF(PointF pt1, PointF pt2, PointF pt3, PointF pt4)
        {
            CopyFrom(ArcF_Min(pt1, pt2, pt3, pt4));            
        }

        /// <summary>
        /// With one to four separate PointF arguments, the fixed-arity constructors are chosen
        /// instead; this one receives arrays and five or more points and runs AssignEnvelopeWelzl.
        /// </summary>
        public ArcF(params PointF[] pt)
        {
            AssignEnvelopeWelzl(pt);
        }

        /// <summary>
        /// Writes each value under prefix + "_" + the numeric H code; e.g. prefix "a" gives keys
        /// a_10 (version), a_11 (center), a_12 (radius), a_13 (start), a_14 (sweep) and a_15
        /// (Enable). Tag and DoubleActive are not written.
        /// </summary>
        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + ((int)H.ClassVersion).ToString(), ClassVersion);
            RecurSerializableDrawing.AddPointF(info, prefix + ((int)H.MiddleCenter).ToString(), MiddleCenter);
            info.AddValue(prefix + ((int)H.Radius).ToString(), Radius);
            info.AddValue(prefix + ((int)H.StartAngleDeg).ToString(), StartAngleDeg);
            info.AddValue(prefix + ((int)H.SweepAngleDeg).ToString(), SweepAngleDeg);
            info.AddValue(prefix + ((int)H.Enable).ToString(), Enable);
        }

        /// <summary>
        /// Reads the same keys as GetObjectData; data stored with class version 1 has no Enable
        /// key, so Enable becomes true for it.
        /// </summary>
        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";

            int classversion = info.GetInt32(prefix + ((int)H.ClassVersion).ToString());
            
            MiddleCenter = RecurSerializableDrawing.GetPointF(info, prefix + ((int)H.MiddleCenter).ToString());

            Radius = info.GetSingle(prefix + ((int)H.Radius).ToString());
            StartAngleDeg = info.GetSingle(prefix + ((int)H.StartAngleDeg).ToString());
            SweepAngleDeg = info.GetSingle(prefix + ((int)H.SweepAngleDeg).ToString());

            Enable = classversion >= 2 ? info.GetBoolean(prefix + ((int)H.Enable).ToString()) : true;
        }
        #endregion 

        #region ICloneable Members
        /// <summary>
        /// Copies geometry only: Tag is not carried over and Enable of the copy is true.
        /// </summary>
        public object Clone()
        {
            return new ArcF(this);
        }
        #endregion

        #region IComparable
        /// <summary>
        /// Orders lexicographically by center, radius, start angle and sweep; Enable and Tag take
        /// no part. Any non-ArcF argument, null included, yields −1, so this instance counts as the
        /// smaller one.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (!(obj is ArcF)) return -1;

            ArcF arcf = (ArcF)obj;
            int num;

            if ((num = MiddleCenter.CompareTo(arcf.MiddleCenter))!=0) return num;
            if ((num = Radius.CompareTo(arcf.Radius)) != 0) return num;
            if ((num = StartAngleDeg.CompareTo(arcf.StartAngleDeg)) != 0) return num;
            return SweepAngleDeg.CompareTo(arcf.SweepAngleDeg);
        }
        #endregion

        /// <summary>
        /// Format example for center (1, 2), radius 3, full circle, enabled: "[{X=1, Y=2} R = 3 {
        /// α0 = 0° , α = 360°].Enable=True".
        /// </summary>
        public override string ToString()
        {
            return ("[" + MiddleCenter.ToString() + 
                   " R = " + Radius.ToString() + 
                   " { α0 = " + StartAngleDeg.ToString() + "° , α = " + SweepAngleDeg.ToString() + "°]") + 
                   ".Enable=" + Enable.ToString();
        }
        #region ObjectParameterized
        /// <summary>
        /// Parameter names in the same order as DoubleData, DoubleUnitId and DoubleRange: center x,
        /// center y, radius, start angle, sweep angle.
        /// </summary>
        public override string[] DoubleName { get { return new string[] { "x0","y0","r","α0","Δα" }; } }

        /// <summary>
        /// The getter builds a fresh array on each call, so writing into it does not change the
        /// arc; changes go back through the setter.
        /// </summary>
        public override double[] DoubleData
        {
            get 
            {
                return new double[] { MiddleCenter.X, MiddleCenter.Y,
                                        Radius, StartAngleDeg, SweepAngleDeg };
            }
            set
            {
                // Invalid input is routed to ExceptionRequest and no field changes; a valid
                // five-element array overwrites all four geometric fields in DoubleName order.
                if (value == null)
                    ExceptionRequest(GetType().Name + ".set_DoubleData: Value cannot be null.");
                else
                    if (value.Length != DoubleLength)
                        ExceptionRequest(GetType().Name + ".set_DoubleData: Size mismatch, value.Length = " + value.Length.ToString() +
                                                     ", expected Lenth = " + DoubleLength.ToString() + ".");
                    else
                    {
                        MiddleCenter = new PointF(value[0].ToFloat(), value[1].ToFloat());
                        Radius = value[2].ToFloat();
                        StartAngleDeg = value[3].ToFloat();
                        SweepAngleDeg = value[4].ToFloat();
                    }
            }
        }

        /// <summary>
        /// The setter stores the caller's array itself, not a copy, so later edits to that array
        /// change the active flags. The initial array has DoubleLength_ entries, all false.
        /// </summary>
        public override bool[] DoubleActive{
            get { return Active_; }
            set {
                if(value==null) 
                    ExceptionRequest(GetType().Name+
                        ".set_DoubleActive: Value cannot be null." );
                else 
                if(value.Length!=DoubleLength) 
                   ExceptionRequest(GetType().Name+
                        ".set_DoubleActive: Parameter array size mismatch, value.Length = " 
                        + value.Length.ToString()+", expected length = "+DoubleLength.ToString() + ".");
                else 
                {
                    Active_ = value;
                }
            }
        }

        /// <summary>
        /// Every entry appends the same parametrization line, p = (x0 + r cos α, y0 + r sin α) for
        /// α between α0 and α0+Δα, to the parameter's own label.
        /// </summary>
        public override string[] DoubleDataDescription
        {
            get
            {
                return new string[] 
                { "Mid point x coordinate x0" + "\np = { x0 + r cos(α), y0 + r sin(α) }, p at arc, arc angle α0 < α < α0+Δα",  
                  "Mid point y coordinate y0" + "\np = { x0 + r cos(α), y0 + r sin(α) }, p at arc, arc angle α0 < α < α0+Δα", 
                  "Arc radius r" + "\np = { x0 + r cos(α), y0 + r sin(α) }, p at arc, arc angle α0 < α < α0+Δα",
                  "Start angle α0" + "\np = { x0 + r cos(α), y0 + r sin(α) }, p at arc, arc angle α0 < α < α0+Δα",
                  "Sweep angle Δα" + "\np = { x0 + r cos(α), y0 + r sin(α) }, p at arc, arc angle α0 < α < α0+Δα"
                };
            }
        }

        public override IUnitId[] DoubleUnitId
        {
            get
            {
                // Three length entries (center x, center y and radius) followed by two angle
                // entries.
                return new IUnitId[] { UnitId.PixelSiOnly, UnitId.PixelSiOnly, UnitId.PixelSiOnly, UnitId.Angle, UnitId.Angle };
            }
        }

        public override IRangeScalar[] DoubleRange
        {
            get
            {
                // Both angles share one range object from 0 to 360, while the three length
                // parameters are unbounded; a new array is built on each call.
                IRangeScalar rn = new RangeScalar(0d, 360.0);
                return new IRangeScalar[] {RangeScalar.NegInf2PosInf, RangeScalar.NegInf2PosInf, 
                                            RangeScalar.NegInf2PosInf, rn,rn };
            }
            set
            {
                if (value == null)
                    ExceptionRequest(GetType().Name + ".set_DoubleRange: Value cannot be null.");
                else
                    if (value.Length < DoubleLength)
                        ExceptionRequest(GetType().Name + ".set_DoubleRange: Parameter array size mismatch, value.Length = "
                                                  + value.Length.ToString() + ", expected length >= " + DoubleLength.ToString() + ".");
                    else
                    {
                    }
            }
        }

        /// <summary>
        /// Always 5, matching the five entries of every Double… array.
        /// </summary>
        public override int DoubleLength { get { return DoubleLength_; } }

        /// <summary>
        /// Resets geometry only, to a full 360° circle of radius 0 at the origin; Enable, Tag and
        /// DoubleActive are untouched.
        /// </summary>
        public override void DataDefault()
        {
            MiddleCenter = PointF.Empty;
            Radius = 0f;
            StartAngleDeg = 0f;
            SweepAngleDeg = 360f;
        }
        #endregion

        #region derived properties and methods
        /// <summary>
        /// Returns a new instance on each call, with NaN radius and angles at the origin; IsEmpty
        /// recognizes this pattern and IsRegular is false for it.
        /// </summary>
        public static ArcF Empty { get {
            ArcF arcf = new ArcF();
            arcf.SweepAngleDeg = float.NaN;
            arcf.StartAngleDeg = float.NaN;
            arcf.Radius = float.NaN;
            arcf.MiddleCenter = PointF.Empty;
            return arcf;
        } }

        /// <summary>
        /// Bounding square of the full circle, side 2·Radius, centered on MiddleCenter, with the
        /// angles ignored; the path builders pass it to GraphicsPath.AddArc as the ellipse
        /// rectangle.
        /// </summary>
        public RectangleF ToOuterRectangleF()
        {
            return MiddleCenter.ToRectangle(new SizeF(2.0f * Radius, 2.0f * Radius), ContentAlignment.MiddleCenter);
        }

        /// <summary>
        /// Square inscribed in the circle: its diagonal is 2·Radius, so its side is √2·Radius, e.g.
        /// 14.14 for radius 10.
        /// </summary>
        public RectangleF ToInnerRectangleF()
        {
            float len = (float)(Math.Sqrt(2) * Radius);
            return MiddleCenter.ToRectangle(new SizeF(len, len), ContentAlignment.MiddleCenter);
        }

        /// <summary>
        /// Copies the four geometric fields only, so Enable and Tag of this instance keep their
        /// values.
        /// </summary>
        private void CopyFrom(ArcF From)
        {
            MiddleCenter = From.MiddleCenter;
            Radius = From.Radius;
            StartAngleDeg = From.StartAngleDeg;
            SweepAngleDeg = From.SweepAngleDeg;
        }

        /// <summary>
        /// Brute-force smallest enclosing circle of four points. It tries the one-point circle on
        /// pt1, all six two-point circles and all four three-point circles, checks each against the
        /// remaining points, and keeps the smallest radius that contains them. best stays null when
        /// no candidate encloses the others.
        /// </summary>
        private static ArcF ArcF_Min(PointF pt1, PointF pt2, PointF pt3, PointF pt4)
        {
            ArcF best = null;
            float minRadius = float.MaxValue;

            // The captured best and minRadius are updated in place; a later candidate replaces an
            // earlier one only with a strictly smaller radius, so ties keep the first found.
            Action<ArcF, PointF[]> consider = (candidate, others) =>
            {
                if (candidate.AllInnerPointsOrBorder(others) && minRadius > candidate.Radius)
                {
                    best = candidate;
                    minRadius = candidate.Radius;
                }
            };

            consider(new ArcF(pt1), new PointF[] { pt2, pt3, pt4 });
            consider(new ArcF(pt1, pt2), new PointF[] { pt3, pt4 });
            consider(new ArcF(pt1, pt3), new PointF[] { pt2, pt4 });
            consider(new ArcF(pt1, pt4), new PointF[] { pt2, pt3 });
            consider(new ArcF(pt2, pt3), new PointF[] { pt1, pt4 });
            consider(new ArcF(pt2, pt4), new PointF[] { pt1, pt3 });
            consider(new ArcF(pt3, pt4), new PointF[] { pt1, pt2 });
            consider(new ArcF(pt1, pt2, pt3), new PointF[] { pt4 });
            consider(new ArcF(pt1, pt2, pt4), new PointF[] { pt3 });
            consider(new ArcF(pt1, pt3, pt4), new PointF[] { pt2 });
            consider(new ArcF(pt2, pt3, pt4), new PointF[] { pt1 });

            return best;
        }
        #region Envelope
        /// <summary>
        /// Inverse of HoughTransform: takes center x, center y and radius from the first three
        /// entries and yields a full circle; ReferenceSize is not read.
        /// </summary>
        public static ArcF ArcFromHoughTransform(float[] From, SizeF ReferenceSize)
        { return new ArcF(new PointF(From[0],From[1]), From[2]); }

        /// <summary>
        /// For a trial point (x, y), sums the first partial derivatives of F = Σ distance from (x,
        /// y) to each (X[i], Y[i]), plus second-order sums. AssignEnvelopeLeastSquare hands these
        /// to the solver to find where the gradient vanishes.
        /// </summary>
        private class LeastSquareDataEnvelope
        {
            #region public fields
            public double x, y;
            public double[] X;
            public double[] Y;
            public double Xave, Yave;

            public double dFdx, dFdy;
            public double d2Fdx2, d2Fdxy, d2Fdy2;
            #endregion

            #region constructor
            /// <summary>
            /// x and y start as NaN, and NaN never equals itself, so the first Assign call never
            /// matches the cache and always computes the sums.
            /// </summary>
            public LeastSquareDataEnvelope()
            {
                x=double.NaN;
                y=double.NaN;

                dFdx = 0;
                dFdy = 0;
                d2Fdx2 = 0;
                d2Fdxy = 0;
                d2Fdy2 = 0;
            }

            /// <summary>
            /// Throws when the two LengthSafe values differ; the averages are only computed for at
            /// least one point and otherwise stay 0.
            /// </summary>
            public LeastSquareDataEnvelope(double[] X, double[] Y)
            {
                int length;

                if ((length = X.LengthSafe()) != Y.LengthSafe())
                    throw new Exception(GetType().ToString() + ".ctor: Array size mismatch, " +
                                          "X.Length = " + length.ToString() + ", Y.Length = " + Y.LengthSafe().ToString() + ".");
                this.X = X;
                this.Y = Y;

                if(length>0)
                {
                    double xave=0;
                    double yave=0;

                    for (int i = 0; i < length; i++)
                    {
                        xave += X[i];
                        yave += Y[i];
                    }
                    Xave = xave / length;
                    Yave = yave / length;
                }
            }

            public LeastSquareDataEnvelope(double[] X, double[] Y,
                                           double x,double y) : this(X, Y)
            {
                Assign(x, y);
            }
            #endregion
            #region Assignment of x,y
            /// <summary>
            /// Caches on (x, y): a repeated call with the same point returns at once, so the
            /// solver's gradient and second-order callbacks can both call Assign for one iterate
            /// without recomputing.
            /// </summary>
            public void Assign(double x, double y)
            {
                if (this.x == x && this.y == y)
                    return;

                this.x = x;
                this.y = y;

                dFdx = 0;
                dFdy = 0;
                d2Fdx2 = 0;
                d2Fdxy = 0;
                d2Fdy2 = 0;

                int length = X.LengthSafe();

                double d2, d;
                double Xi,Yi;

                for (int i = 0; i < length; i++)
                {
                    Xi = X[i];
                    Yi = Y[i];
                    // For each point, d is the distance from (x, y); its x-derivative is (x −
                    // Xi)/d and the second x-derivative is (1 − (x − Xi)²/d²)/d. Example: trial
                    // (3, 4) and point (0, 0) give d = 5, dFdx += 0.6 and dFdy += 0.8. If (x, y)
                    // coincides with a data point, d is 0 and these double divisions yield NaN or
                    // infinity.
                    d2 = (x - Xi) * (x - Xi) + (y - Yi) * (y - Yi);
                    d = Math.Sqrt(d2);
                    dFdx += (x - Xi)/d;
                    dFdy += (y - Yi)/d;
                    d2Fdx2 += (1.0 - (x - Xi) * (x - Xi) / d2)/d;
                    d2Fdxy += (x - Xi) * (y - Yi) / (d2 * d);
                    d2Fdy2 += (1.0 - (y - Yi) * (y - Yi) / d2)/d;
                }
            }
            #endregion
        }

        /// <summary>
        /// Moment sums for the iterative least-squares circle fit: A_pq = Σ X^p·Y^q over all
        /// points, with A00 the point count. Assign evaluates two cubic polynomials F1 and F2 in
        /// the trial center (x, y) and their exact partial derivatives. F and dF expose these as
        /// the residual vector and the 2×2 Jacobian for the solver in AssignLeastSquare.
        /// </summary>
        private class LeastSquareData
        {
            #region public fields
            public double x,y;
            public double[] X;
            public double[] Y;
            public double Xave, Yave;
            public int Length;
            public double A00;
            public double A01;
            public double A02;
            public double A03;
            public double A04;
            public double A10;
            public double A11;
            public double A12;
            public double A20;
            public double A21;
            public double A30;
            #endregion
            #region results
            public double F1;
            public double F2;
            public double dF1dx;
            public double dF1dy;
            public double dF2dx;
            public double dF2dy;
            #endregion
            #region constructor
            /// <summary>
            /// Throws on an empty X or on a length mismatch with Y, and keeps X and Y only once
            /// both checks pass; it ends by calling Assign at the centroid (Xave, Yave), the
            /// solver's start point.
            /// </summary>
            public LeastSquareData(double[] X, double[] Y)
            {
                Length = X.LengthSafe();

                this.X = null;
                this.Y = null;

                A00 = Length;
                A01 = 0;
                A02 = 0;
                A03 = 0;
                A04 = 0;
                A10 = 0;
                A11 = 0;
                A12 = 0;
                A20 = 0;
                A21 = 0;
                A30 = 0;

                if (Length == 0) 
                    throw new Exception(GetType().Name + ".ctor: X array cannot be empty, unable to initialize.");
                    
                if (Length != Y.LengthSafe()) 
                    throw new Exception(GetType().Name + ".ctor: Array size mismatch X.Length = "+Length.ToString() +", Y.Length = "+Y.LengthSafe().ToString()+", unable to initialize.");

                this.X = X;
                this.Y = Y;

                double X_i, X2, Y_i, Y2;

                // One pass accumulates all moments up to fourth order; e.g. points (1, 0) and (0,
                // 1) give A00 = 2, A10 = A01 = 1, A20 = A02 = 1 and A11 = 0.
                for (int i = 0; i < Length; i++)
                {
                    X_i = X[i];
                    X2 = X_i * X_i;
                    Y_i = Y[i];
                    Y2 = Y_i * Y_i;
                    A01 += Y_i;
                    A02 += Y2;
                    A03 += Y2 * Y_i;
                    A04 += Y2 * Y2;
                    A10 += X_i;
                    A11 += X_i * Y_i;
                    A12 += X_i * Y2;
                    A20 += X2;
                    A21 += X2 * Y_i;
                    A30 += X2 * X_i;
                }
                Xave = A10 / Length;
                Yave = A01 / Length;
                Assign(Xave, Yave);
            }
            #endregion
            #region Assignment
            /// <summary>
            /// Skips all work when (x, y) equals the cached point, since F and dF both call Assign
            /// with the same iterate.
            /// </summary>
            public void Assign(double x, double y)
            {
                if (this.x == x && this.y == y) 
                    return;
                
                this.x = x;
                this.y = y;

                // The c coefficients depend only on the moments and make F1 a cubic in x with y
                // terms; dF1dx and dF1dy below are its exact partial derivatives, e.g. dF1dx = c1
                // + 2c2·x + 3c3·x² + c6·y + c7·y².
                double c0 = A30 + A12 - A10 * (A20 + A02);
                double c1 = 2 * A10 * A10 - 3 * A20 - A02 + A00 * (A20 + A02);
                double c2 = 3 * (A10 - A10 * A00);
                double c3 = (A00 * A00 - A00);
                double c4 = 2 * (A10 * A01 - A11);
                double c5 = A10 - A10 * A00;
                double c6 = 2 * (A01 - A01 * A00);
                double c7 = A00 * A00 - A00;

                F1 = c0 + c1 * x + c2 * x * x + c3 * x * x * x +
                     c4 * y + c5 * y * y +
                     (c6 * y + c7 * y * y) * x;

                dF1dx = c1 + c2 * 2 * x + c3 * 3 * x * x + (c6 * y + c7 * y * y);
                dF1dy = c4 + c5 * 2 * y + (c6 + c7 * 2 * y) * x;

                // The h coefficients build F2 the same way as a cubic in y with x terms, and dF2dx
                // and dF2dy are again its exact partial derivatives.
                double h0 = A03 + A21 - A01 * (A20 + A02);
                double h1 = 2 * (A01 * A10 - A11);
                double h2 = A01 - A01 * A00;
                double h3 = 2 * A01 * A01 - 3 * A02 - A20 + A00 * (A20 + A02);
                double h4 = 3 * A01 - A01 * A00 - 2 * A00 * A01;
                double h5 = A00 * A00 - A00;
                double h6 = 2 * (A10 - A10 * A00);
                double h7 = A00 * A00 - A00;

                F2 = h0 + h3 * y + h4 * y * y + h5 * y * y * y +
                     h1 * x + h2 * x * x +
                     (h6 * x + h7 * x * x) * y;

                dF2dx = h1 + h2 * 2 * x + (h6 + h7 * 2 * x) * y;
                dF2dy = h3 + h4 * 2 * y + h5 * 3 * y * y + (h6 * x + h7 * x * x);
            }
            #endregion
            #region properties and methods
            /// <summary>
            /// Root-mean-square distance of the points from the current (x, y), since the bracket
            /// expands Σ[(Xi − x)² + (Yi − y)²]. Example: points (1, 0) and (0, 1) with (x, y) =
            /// (0, 0) give (1 + 1 − 0 + 0)/2 = 1, so radius 1.
            /// </summary>
            public double Radius
            {
                get
                {
                    return Math.Sqrt((A20 + A02 - 2 * (A10 * x + A01 * y) + A00 * (x * x + y * y)) / A00);
                }
            }

            /// <summary>
            /// Solver callback: dax holds the trial center as [x, y], and the result is [F1, F2] at
            /// that point.
            /// </summary>
            public double[] F(double[] dax)
            {
                Assign(dax[0], dax[1]);
                return new double[] { F1, F2 };
            }

            /// <summary>
            /// Jacobian callback matching F: rows are F1 and F2, columns the x and y derivatives.
            /// </summary>
            public double[,] dF(double[] dax)
            {
                Assign(dax[0], dax[1]);
                return new double[,] { { dF1dx, dF1dy }, { dF2dx, dF2dy } };
            }
            #endregion
        }

        /// <summary>
        /// Variant of LeastSquareData with a fixed radius R: the same moment sums feed coefficients
        /// that depend on R², and Assign caches on (R, x, y).
        /// </summary>
        private class LeastSquareDataR
        {
            #region public fields
            public double x, y, R;
            public double[] X;
            public double[] Y;
            public double Xave, Yave;
            public int Length;
            public double A00;
            public double A01;
            public double A02;
            public double A03;
            public double A04;
            public double A10;
            public double A11;
            public double A12;
            public double A20;
            public double A21;
            public double A30;
            #endregion
            #region results
            public double F1;
            public double F2;
            public double dF1dx;
            public double dF1dy;
            public double dF2dx;
            public double dF2dy;
            #endregion
            #region constructor
            /// <summary>
            /// Same validation and moment pass as LeastSquareData, but Assign is not called here; R
            /// stays 0 until Assign sets it, and F and dF reuse whatever R is stored.
            /// </summary>
            public LeastSquareDataR(double[] X, double[] Y)
            {
                Length = X.LengthSafe();

                this.X = null;
                this.Y = null;

                A00 = Length;
                A01 = 0;
                A02 = 0;
                A03 = 0;
                A04 = 0;
                A10 = 0;
                A11 = 0;
                A12 = 0;
                A20 = 0;
                A21 = 0;
                A30 = 0;

                if (Length == 0)
                    throw new Exception(GetType().Name + ".ctor: X array cannot be empty, unable to initialize.");

                if (Length != Y.LengthSafe())
                    throw new Exception(GetType().Name + ".ctor: Array size mismatch X.Length = " + Length.ToString() + ", Y.Length = " + Y.LengthSafe().ToString() + ", unable to initialize.");

                this.X = X;
                this.Y = Y;

                double X_i, X2, Y_i, Y2;

                for (int i = 0; i < Length; i++)
                {
                    X_i = X[i];
                    X2 = X_i * X_i;
                    Y_i = Y[i];
                    Y2 = Y_i * Y_i;
                    A01 += Y_i;
                    A02 += Y2;
                    A03 += Y2 * Y_i;
                    A04 += Y2 * Y2;
                    A10 += X_i;
                    A11 += X_i * Y_i;
                    A12 += X_i * Y2;
                    A20 += X2;
                    A21 += X2 * Y_i;
                    A30 += X2 * X_i;
                }

                Xave = A10 / Length;
                Yave = A01 / Length;
            }
            #endregion
            #region Assignment
            /// <summary>
            /// Skips recomputation when R, x and y all match the cached values.
            /// </summary>
            public void Assign(double R, double x, double y)
            {
                if (this.x == x && this.y == y && this.R == R)
                    return;

                this.x = x;
                this.y = y;
                this.R = R;

                double R2 = R * R;

                double c0 = A30 + A12 - A10 * R2;
                double c1 = -3 * A20 - A02 + A00 * R2;
                double c2 = 3 * A10;
                double c3 = -A00;
                double c4 = -2 * A11;
                double c5 = A10;
                double c6 = 2 * A01;
                double c7 = -A00;

                F1 = c0 + c1 * x + c2 * x * x + c3 * x * x * x +
                                                    c4 * y + c5 * y * y +
                                                                  (c6 * y + c7 * y * y) * x;

                dF1dx = c1 + c2 * 2 * x + c3 * 3 * x * x + (c6 * y + c7 * y * y);
                dF1dy = c4 + c5 * 2 * y + (c6 + c7 * 2 * y) * x;

                double h0 = A03 + A21 - A01 * R2;
                double h1 = -2 * A11;
                double h2 = A01;
                double h3 = -3 * A02 - A20 + A00 * R2;
                double h4 = 3 * A01;
                double h5 = -A00;
                double h6 = 2 * A10;
                double h7 = -A00;

                F2 = h0 + h3 * y + h4 * y * y + h5 * y * y * y +
                                             h1 * x + h2 * x * x +
                                                              (h6 * x + h7 * x * x) * y;

                dF2dx = h1 + h2 * 2 * x + (h6 + h7 * 2 * x) * y;
                dF2dy = h3 + h4 * 2 * y + h5 * 3 * y * y + (h6 * x + h7 * x * x);
            }
            #endregion
            #region properties and methods
            /// <summary>
            /// Returns the stored R unchanged.
            /// </summary>
            public double Radius
            {
                get
                {
                    return R;
                }
            }

            /// <summary>
            /// Evaluates at the trial center [x, y] with the stored R.
            /// </summary>
            public double[] F(double[] dax)
            {
                Assign(R , dax[0], dax[1]);
                return new double[] { F1, F2 };
            }

            public double[,] dF(double[] dax)
            {
                Assign(R, dax[0], dax[1]);
                return new double[,] { { dF1dx, dF1dy }, { dF2dx, dF2dy } };
            }
            #endregion
        }

        /// <summary>
        /// Incremental enclosing circle. After points that are SameAs an earlier one are removed,
        /// up to four points go to the direct constructors. Beyond that, the circle starts on
        /// pt[0], and each point found outside it rebuilds the circle from that point plus the
        /// current defining points. The result is copied in, which also resets the angles.
        /// </summary>
        public void AssignEnvelopeWelzl(params PointF[] pt)
        {
            #region remove doubletts
            // With duplicates removed, coinciding points cannot reach the three-point
            // circumcircle, where they would give det = 0 and a division by zero.
            pt = pt.RemoveDoublets<PointF>((px1, px2) => px1.SameAs(px2));
            #endregion

            // Counts are taken after duplicate removal; 0 points give the default full circle of
            // radius 0 at the origin.
            switch (pt.LengthSafe())
            {
                case 0: 
                    CopyFrom(new ArcF()); 
                    break;
                case 1:
                    CopyFrom(new ArcF(pt[0]));
                    break;
                case 2:
                    CopyFrom(new ArcF(pt[0], pt[1]));
                    break;
                case 3:
                    CopyFrom(new ArcF(pt[0], pt[1], pt[2]));
                    break;
                case 4:
                    CopyFrom(new ArcF(pt[0], pt[1], pt[2], pt[3]));
                    break;

                default:
                    ArcF_PtsDef arcf_def = new ArcF_PtsDef(pt[0]);

                    for (int i = 1; i < pt.Length; i++)
                    { 
                        PointF curr = pt[i];

                        // Border points count as inside, so a point exactly on the current circle
                        // never triggers a rebuild.
                        if (!arcf_def.ArcF.IsInnerPointOrBorder(curr))
                        {
                            // The new definition is the outside point plus the previous defining
                            // points; PtsDef lengths above 3 reach the default branch, which
                            // throws.
                            switch (arcf_def.PtsDef.Length)
                            {
                                case 0:
                                    arcf_def = new ArcF_PtsDef(curr);
                                    break;
                                case 1:
                                    arcf_def = new ArcF_PtsDef(curr, arcf_def.PtsDef[0]);
                                    break;
                                case 2:
                                    arcf_def = new ArcF_PtsDef(curr, arcf_def.PtsDef[0],
                                                                     arcf_def.PtsDef[1]);
                                    break;
                                case 3:
                                    arcf_def = new ArcF_PtsDef(curr, arcf_def.PtsDef[0],
                                                                     arcf_def.PtsDef[1],
                                                                     arcf_def.PtsDef[2]);
                                    break;
                                default:
                                 throw new Exception(GetType()?.ToString()+
                                     ".AssignEnvelopeWelzl: preceding circle has more than "+
                                     "3 defining points.");
                            }
                        }
                    }
                    // Only the geometry of the final circle is copied, so Enable and Tag of this
                    // instance keep their values.
                    CopyFrom(arcf_def.ArcF);
                    break;
            }
        }

        /// <summary>
        /// Envelope around the geometric median. For more than four points, the center is sought
        /// where the gradient of the summed distances vanishes, starting from the centroid. The
        /// radius is then the largest NormSqr from that center over all points. No duplicate
        /// removal takes place here.
        /// </summary>
        private void AssignEnvelopeLeastSquare(params PointF[] pt)
        {
            switch (pt.LengthSafe())
            {
                case 0: 
                    CopyFrom(new ArcF()); 
                    break;
                case 1:
                    CopyFrom(new ArcF(pt[0]));
                    break;
                case 2:
                    CopyFrom(new ArcF(pt[0], pt[1]));
                    break;
                case 3:
                    CopyFrom(new ArcF(pt[0], pt[1], pt[2]));
                    break;
                case 4:
                    CopyFrom(new ArcF(pt[0], pt[1], pt[2], pt[3]));
                    break;

                #region
                default:

                    // Bounding box of the points; each axis is scaled to [0, 1] by its own extent
                    // before fitting. If all points share an x (or a y), that extent is 0 and the
                    // scaled values become NaN or infinite.
                    float xmin = pt[0].X, xmax = pt[0].X, ymin = pt[0].Y, ymax = pt[0].Y;
                    PointF p;
                    #region find min, max
                    for (int i = 0; i < pt.Length; i++)
                    {
                        p = pt[i];
                        xmin = Math.Min(xmin, p.X);
                        xmax = Math.Max(xmax, p.X);
                        ymin = Math.Min(ymin, p.Y);
                        ymax = Math.Max(ymax, p.Y);
                    }

                    PointF ptmin = new PointF(xmin, ymin);
                    PointF ptmax = new PointF(xmax, ymax);
                    #endregion
                    #region normalize data
                    double[] X = new double[pt.Length];
                    double[] Y = new double[pt.Length];

                    for (int i = 0; i < pt.Length; i++)
                    {
                        X[i] = (pt[i].X - ptmin.X) / (ptmax.X - ptmin.X);
                        Y[i] = (pt[i].Y - ptmin.Y) / (ptmax.Y - ptmin.Y);
                    }
                    #endregion
                    #region optimization
                    // Holds the scaled data; its Assign cache lets the gradient and second-order
                    // callbacks share one evaluation per iterate.
                    LeastSquareDataEnvelope lsd = new LeastSquareDataEnvelope(X, Y);

                    ContinuationVector cvx = new ContinuationVector(new ContinuationMethodVector_DefectReducing((dax) =>
                    {
                        lsd.Assign(dax[0],dax[1]);
                        return new double[] { lsd.dFdx , lsd.dFdy };
                    },
                    (dax) =>
                    {
                        lsd.Assign(dax[0], dax[1]);
                        return new double[,] { { lsd.d2Fdx2, lsd.d2Fdxy }, { lsd.d2Fdxy, lsd.d2Fdy2 } };
                    }));
                    // Solver tolerance, applied in the scaled [0, 1] coordinates rather than in
                    // input units.
                    cvx.Eps = 1e-3f;

                    double[] result = cvx.solve(new double[] { lsd.Xave, lsd.Yave });
                    #endregion
                    #region Assign MiddleCenter to input data range
                    // Maps the solution back from unit-box coordinates; e.g. an x extent of 10 to
                    // 30 and result 0.5 give a center x of 20.
                    MiddleCenter = new PointF((ptmin.X + result[0] * (ptmax.X - ptmin.X)).ToFloat(),
                                              (ptmin.Y + result[1] * (ptmax.Y - ptmin.Y)).ToFloat());
                    #endregion
                    #region compute radius
                    // Radius is the largest NormSqr over all points, so each point's value lies
                    // within it.
                    float radius = 0; 

                    for (int i = 0; i < pt.Length; i++)
                        radius = Math.Max(radius, pt[i].Subtract(MiddleCenter).NormSqr());
                    Radius = radius;
                    #endregion
                    break;
                #endregion
            }
        }
        #endregion

        /// <summary>
        /// Same two-point circle as the two-point constructor, but keeps the current angles and
        /// Enable.
        /// </summary>
        public void AssignBorder(PointF pt1, PointF pt2)
        {
            MiddleCenter = pt1.Combine(pt2, 0.5f);
            Radius = 0.5f * pt1.Subtract(pt2).NormSqr();
        }

        /// <summary>
        /// Circumcircle through three points, angles unchanged. The center comes from closed-form
        /// expressions divided by det, and the radius from R = abc / (4·area) = |abc / (2·det)|.
        /// Example: (0,0), (2,0), (0,2) give det = 4 and sides 2, 2 and 2√2, so R = 0.5·8√2/4 = √2
        /// with center (1, 1). Collinear points make det 0.
        /// </summary>
        public void AssignBorder(PointF pt1, PointF pt2, PointF pt3)
        {
            ///The arc is  x^2 + y^2 -2 mx*x -2 my*y + d
            ///The coefs are determined solving the linear system of equations

            TriangleF tria = new TriangleF(pt1, pt2, pt3);
            // det is twice the signed triangle area (shoelace formula), positive for
            // counter-clockwise order in y-up axes; for the example, only pt2.X·pt3.Y = 4
            // survives.
            float det = pt1.X * pt2.Y + pt2.X * pt3.Y + pt3.X * pt1.Y
                        - pt1.X * pt3.Y - pt2.X * pt1.Y - pt3.X * pt2.Y;
            float area_x2 = det / tria.Area;


            // For the example, only pt3.Y·pt2.X² = 8 survives in the x numerator, and only
            // pt3.Y²·pt2.X = 8 in the y numerator, so both coordinates are 0.5·8/4 = 1.
            MiddleCenter = new PointF(0.5f * (pt3.Y*pt2.Y*pt2.Y-pt3.Y*pt1.Y*pt1.Y+pt1.Y*pt3.Y*pt3.Y-pt3.Y*pt1.X*pt1.X+pt1.Y*pt3.X*pt3.X+pt3.Y*pt2.X*pt2.X-pt1.Y*pt2.Y*pt2.Y-pt1.Y*pt2.X*pt2.X+pt2.Y*pt1.X*pt1.X-pt2.Y*pt3.Y*pt3.Y+pt2.Y*pt1.Y*pt1.Y-pt2.Y*pt3.X*pt3.X)/det,
                                      0.5f * (-pt1.Y*pt1.Y*pt2.X+pt1.Y*pt1.Y*pt3.X+pt3.Y*pt3.Y*pt2.X-pt1.X*pt1.X*pt2.X+pt1.X*pt2.Y*pt2.Y-pt1.X*pt3.X*pt3.X+pt3.X*pt3.X*pt2.X+pt1.X*pt1.X*pt3.X+pt1.X*pt2.X*pt2.X-pt3.X*pt2.X*pt2.X-pt3.X*pt2.Y*pt2.Y-pt1.X*pt3.Y*pt3.Y)/det);

            LineF[] lines = ~tria.Lines;
            // Product of the three side lengths over 2·|det|; Math.Abs makes the radius positive
            // for either point orientation.
            Radius = Math.Abs(0.5f*lines[0].Length*lines[1].Length*lines[2].Length/det);
        }

        /// <summary>
        /// Algebraic least-squares circle. For four or more points, the center solves a 2×2 linear
        /// system built from coordinate sums by Cramer's rule, and the radius is the
        /// root-mean-square distance from that center. Up to three points use the exact
        /// constructions; the 0- and 1-point cases reset the angles, while the other cases keep
        /// them.
        /// </summary>
        public void AssignBorderLeastSquare(params PointF[] pt)
        {
            int n = pt.LengthSafe();
            
            switch (n)
            {
                case 0: 
                    CopyFrom(new ArcF()); 
                    break;
                case 1:
                    CopyFrom(new ArcF(pt[0]));
                    break;
                case 2:
                    AssignBorder(pt[0], pt[1]);
                    break;
                case 3:
                    AssignBorder(pt[0], pt[1], pt[2]);
                    break;
                    
                default:
                    // n > 3
                    double N = n;
                    double X = 0.0;
                    double Y = 0.0;
                    double X2 = 0.0;
                    double Y2 = 0.0;
                    double XY = 0.0;
                    double X3 = 0.0;
                    double XY2 = 0.0;
                    double X2Y = 0.0;
                    double Y3 = 0.0;

                    for (int i = 0; i < n; i++)
                    {
                        PointF p_i = pt[i];
                        double Xi = p_i.X;
                        double Yi = p_i.Y;
                        X += Xi;
                        Y += Yi;
                        XY += Xi * Yi;
                        X2 += Xi * Xi;
                        Y2 += Yi * Yi;
                        X2Y += Xi * Xi * Yi;
                        XY2 += Xi * Yi * Yi;
                        X3 += Xi * Xi * Xi;
                        Y3 += Yi * Yi * Yi;
                    }

                    // Example: (±1, 0) and (0, ±1) give N = 4, X = Y = 0, X2 = Y2 = 2 and all odd
                    // sums 0. Then Ds = Ds3 = 16, Cs = Ds2 = 0 and both right-hand sides are 0, so
                    // the center is (0, 0).
                    double X3Y = X * (Y2 + X2) - N * (X3 + XY2);
                    double Ds = 2 * (N * X2 - X * X);
                    double Cs = 2 * (N * XY - Y * X);
                    double Y3X = Y * (X2 + Y2) - N * (Y3 + X2Y);
                    double Ds2 = 2 * (N * XY - X * Y);
                    double Ds3 = 2 * (N * Y2 - Y * Y);
                    // The shared denominator Ds·Ds3 − Ds2·Cs is zero for collinear points; e.g.
                    // all points on one vertical line make Ds and Cs zero.
                    double MiddleCenterX = -(Ds3 * X3Y - Ds2 * Y3X) / (Ds * Ds3 - Ds2 * Cs);
                    double MiddleCenterY = -(Ds * Y3X - Ds2 * X3Y) / (Ds * Ds3 - Ds2 * Cs);
                    // dR expands the mean of (Xi − cx)² + (Yi − cy)²; for the four unit points it
                    // is 4/4 + 0 = 1, so the radius is 1. Math.Abs keeps the square-root argument
                    // non-negative under rounding.
                    double dR = (X2 + Y2 - 2 * MiddleCenterX * X - 2 * MiddleCenterY * Y) / N +
                                (MiddleCenterX * MiddleCenterX + MiddleCenterY * MiddleCenterY);

                    MiddleCenter = new PointF(MiddleCenterX.ToFloat(), MiddleCenterY.ToFloat());
                    Radius = Math.Sqrt(Math.Abs(dR)).ToFloat();
                    break;
            }
        }

        /// <summary>
        /// Iterative least-squares fit. Moments go into LeastSquareData, the solver starts at the
        /// centroid, and its result becomes the center. The radius is the RMS distance of the
        /// points from that center, via LeastSquareData.Radius. At least one point is required,
        /// since pt[0] is read first.
        /// </summary>
        public void AssignLeastSquare(params PointF[] pt)
        {
            float xmin = pt[0].X, xmax = pt[0].X, ymin = pt[0].Y, ymax = pt[0].Y;
            PointF p;

            #region find min, max
            for (int i = 0; i < pt.Length; i++)
            {
                p = pt[i];
                xmin = Math.Min(xmin, p.X);
                xmax = Math.Max(xmax, p.X);
                ymin = Math.Min(ymin, p.Y);
                ymax = Math.Max(ymax, p.Y);
            }

            PointF ptmin = new PointF(xmin, ymin);
            PointF ptmax = new PointF(xmax, ymax);

            float minpt = Math.Min(xmin, ymin);
            float maxpt = Math.Max(xmax, ymax);

            ptmin = new PointF(minpt, minpt);
            ptmax = new PointF(maxpt, maxpt);
            #endregion
            #region normalize data
            double[] X = new double[pt.Length];
            double[] Y = new double[pt.Length];

            for (int i = 0; i < pt.Length; i++)
            {
                X[i] = (pt[i].X - ptmin.X) / (ptmax.X - ptmin.X);
                Y[i] = (pt[i].Y - ptmin.Y) / (ptmax.Y - ptmin.Y);

                X[i] = (pt[i].X);
                Y[i] = (pt[i].Y);
            }
            #endregion

            LeastSquareData lsd = new LeastSquareData(X, Y);

            // Both callbacks call Assign on the same helper, whose cache avoids a second
            // evaluation for the same iterate.
            ContinuationVector cvx = new ContinuationVector(new ContinuationMethodVector_DefectReducing(lsd.F, lsd.dF));

            double[] iv = new double[] { lsd.Xave, lsd.Yave };
            double[] result = cvx.solve(iv);

            MiddleCenter = new PointF((ptmin.X + result[0] * (ptmax.X - ptmin.X)).ToFloat(),
                                      (ptmin.Y + result[1] * (ptmax.Y - ptmin.Y)).ToFloat());
            MiddleCenter = new PointF(result[0].ToFloat(),result[1].ToFloat());

            float radius= 0;

            for (int i=0;i<pt.Length;i++)
                radius += pt[i].Subtract(MiddleCenter).NormSqr();
            radius /= pt.Length;

            // Re-evaluates the helper at the final center, so its Radius property measures from
            // that center.
            lsd.Assign(result[0], result[1]);
            radius = lsd.Radius.ToFloat();
            Radius = radius;
        }
        
        /// <summary>
        /// Same center fit as the other overload, on raw coordinates. The radius comes from the
        /// argument instead of being computed, and the angles are left as they are.
        /// </summary>
        public void AssignLeastSquare(float Radius,params PointF[] pt)
        {
            #region prepare data
            double[] X = new double[pt.Length];
            double[] Y = new double[pt.Length];

            for (int i = 0; i < pt.Length; i++)
            {
                X[i] = pt[i].X;
                Y[i] = pt[i].Y;
            }
            #endregion

            LeastSquareData lsd = new LeastSquareData(X, Y);
            
            ContinuationVector cvx = new ContinuationVector(new ContinuationMethodVector_DefectReducing(lsd.F, lsd.dF));

            // Starts the solver at the centroid of the points.
            double[] iv = new double[] { lsd.Xave, lsd.Yave };
            double[] result = cvx.solve(iv);

            MiddleCenter = new PointF(result[0].ToFloat(),result[1].ToFloat());
            this.Radius = Radius;
        }

        /// <summary>
        /// Picks the points that define a small circle around pt_DefMust. With none given, that
        /// point alone. With one, that point alone if it is SameAs it, else both. With two, the
        /// one-point circle if it covers pt_Incl, else the two-point circle if it does, else an
        /// empty array. Three or more give an empty array.
        /// </summary>
        private PointF[] DefiningPoints(PointF[] pt_Def, PointF pt_DefMust, PointF[] pt_Incl)
        {
            switch(pt_Def.LengthSafe())
            {
                case 0:
                    return new PointF[]{pt_DefMust};
                case 1:
                    if (pt_DefMust.SameAs(pt_Def[0]))
                        return new PointF[] { pt_DefMust };
                    return new PointF[] { pt_DefMust, pt_Def[0] };
                case 2:
                    if (new ArcF(pt_DefMust).AllInnerPointsOrBorder(pt_Incl))
                        return new PointF[] { pt_DefMust };
                    if (new ArcF(pt_DefMust,pt_Def[0]).AllInnerPointsOrBorder(pt_Incl))
                        return new PointF[] { pt_DefMust ,pt_Def[0] };
                    return new PointF[] { };
                default :
                    return new PointF[] { };
            }
        }

        #region Querries
        /// <summary>
        /// Compares the squared distance with Radius² and so needs no square root; strictly inside,
        /// so border points return false.
        /// </summary>
        public bool IsInnerPoint(PointF pt)
        {
            return ((pt.X - MiddleCenter.X) * (pt.X - MiddleCenter.X) +
                    (pt.Y - MiddleCenter.Y) * (pt.Y - MiddleCenter.Y) < (Radius*Radius));
        }
        
        /// <summary>
        /// Like IsInnerPoint, but border points count; with radius 0 only the center itself
        /// qualifies.
        /// </summary>
        public bool IsInnerPointOrBorder(PointF pt)
        {
            return ((pt.X - MiddleCenter.X) * (pt.X - MiddleCenter.X) +
                    (pt.Y - MiddleCenter.Y) * (pt.Y - MiddleCenter.Y) <= (Radius*Radius));
        }

        /// <summary>
        /// True for an empty array; stops at the first point on or beyond the border.
        /// </summary>
        public bool AllInnerPoints(params PointF[] pt)
        {
            float r2 = Radius * Radius;

            for (int i = 0; i < pt.Length; i++)
            {
                PointF pi = pt[i];

                if ((pi.X - MiddleCenter.X) * (pi.X - MiddleCenter.X) +
                    (pi.Y - MiddleCenter.Y) * (pi.Y - MiddleCenter.Y) >= r2)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True for an empty array, and with a NaN radius no comparison holds, so every input
        /// passes; ArcF_Min and DefiningPoints test their candidates with it.
        /// </summary>
        public bool AllInnerPointsOrBorder(params PointF[] pt)
        {
            float r2 = Radius * Radius;

            for (int i = 0; i < pt.Length; i++)
            {
                PointF pi = pt[i];

                if ((pi.X - MiddleCenter.X) * (pi.X - MiddleCenter.X) +
                    (pi.Y - MiddleCenter.Y) * (pi.Y - MiddleCenter.Y) > r2)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Strictly outside, so a border point returns false here and in IsInnerPoint alike.
        /// </summary>
        public bool IsOuterPoint(PointF pt)
        {
            return ((pt.X - MiddleCenter.X) * (pt.X - MiddleCenter.X) +
                    (pt.Y - MiddleCenter.Y) * (pt.Y - MiddleCenter.Y) > (Radius*Radius));
        }

        /// <summary>
        /// True for an empty array; any point on or within the border returns false.
        /// </summary>
        public bool AllOuterPoints(params PointF[] pt)
        {
            float r2 = Radius * Radius;

            for (int i = 0; i < pt.Length; i++)
            {
                PointF pi = pt[i];

                if ((pi.X - MiddleCenter.X) * (pi.X - MiddleCenter.X) +
                    (pi.Y - MiddleCenter.Y) * (pi.Y - MiddleCenter.Y) <= r2)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Sign of Radius² minus the squared distance: 1 inside, 0 exactly on the circle, −1
        /// outside. Example: center (0,0), radius 2 and point (1,0) give f = 4 − 1 = 3 and return
        /// 1. Exact equality with 0 is rare for float data, which the tolerance overload addresses.
        /// </summary>
        public int IsArcPoint(PointF pt)
        {
            float f = Radius * Radius - ((pt.X - MiddleCenter.X) * (pt.X - MiddleCenter.X) +
                    (pt.Y - MiddleCenter.Y) * (pt.Y - MiddleCenter.Y));

            if (f == 0) return 0;
            if (f < 0) return -1;
            return 1;
        }

        /// <summary>
        /// The tolerance applies to f, a difference of squared lengths, not to a distance; for
        /// radius r, a distance offset t changes f by about 2·r·t.
        /// </summary>
        public int IsArcPoint(PointF pt, float Tolerance)
        {
            float f = Radius * Radius - ((pt.X - MiddleCenter.X) * (pt.X - MiddleCenter.X) +
                    (pt.Y - MiddleCenter.Y) * (pt.Y - MiddleCenter.Y));

            if (f.IsNearZero(Tolerance)) return 0;
            if (f < 0) return -1;
            return 1;
        }
        #endregion
        
        /// <summary>
        /// Point at StartAngleDeg on the full circle of Radius around MiddleCenter.
        /// </summary>
        public PointF StartPointF { get {
            return new PointPolarF(StartAngleDeg, Radius).PointF.Add(MiddleCenter);
        }
        }

        /// <summary>
        /// Point at StartAngleDeg + SweepAngleDeg, so a negative sweep places it before the start
        /// angle.
        /// </summary>
        public PointF EndPointF { get {
            return new PointPolarF(StartAngleDeg+SweepAngleDeg, Radius).PointF.Add(MiddleCenter);
        }
}

        /// <summary>
        /// Setting the end angle keeps the start and changes the sweep; e.g. start 30° and a new
        /// end of 120° give a sweep of 90°.
        /// </summary>
        public float EndAngleDeg { get { return StartAngleDeg + SweepAngleDeg; }
            set { SweepAngleDeg = value - StartAngleDeg; }
        }

        /// <summary>
        /// The radian views convert through the float Pi_180, so a degree → radian → degree round
        /// trip can differ slightly.
        /// </summary>
        public float EndAngleRad
        {
            get { return EndAngleDeg * Pi_180; }
            set { EndAngleDeg = value / Pi_180; }
        }

        public float StartAngleRad
        {
            get { return StartAngleDeg * Pi_180; }
            set { StartAngleDeg = value / Pi_180; }
        }
        
        public float SweepAngleRad
        {
            get { return SweepAngleDeg * Pi_180; }
            set { SweepAngleDeg = value / Pi_180; }
        }

        /// <summary>
        /// False for NaN fields (as in Empty), for a radius of 0 or less, and for a zero sweep;
        /// PathRoundSegment checks its single-round circles with it before drawing.
        /// </summary>
        public bool IsRegular
        {
            get
            {
                if (float.IsNaN(Radius) || float.IsNaN(SweepAngleDeg) || float.IsNaN(StartAngleDeg))
                    return false;

                return Radius > 0 && SweepAngleDeg != 0;
            }
        }

        /// <summary>
        /// Two patterns count as empty: the Empty instance (all NaN at the origin) and a radius of
        /// 0 at the origin, which includes a default-constructed ArcF. A radius-0 arc elsewhere is
        /// not empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if(float.IsNaN(SweepAngleDeg) && float.IsNaN(StartAngleDeg) && float.IsNaN(Radius) && MiddleCenter.IsEmpty)
                    return true;

                if(Radius==0 && MiddleCenter.IsEmpty)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Same points traversed the other way: the start moves to the old end and the sweep is
        /// negated; e.g. start 30°, sweep 60° becomes start 90°, sweep −60°.
        /// </summary>
        public ArcF Flip()
        {
            return new ArcF(MiddleCenter.Clone(), Radius,
                            StartAngleDeg + SweepAngleDeg,
                            -SweepAngleDeg);
        }

        public bool Enable
        {
            get { return Enable_; }
            set
            {
                if (Enable_ == value)
                    return;

                Enable_ = value;
            }
        }

        /// <summary>
        /// Returns a circle of the given Radius that touches both straight edges of the sector,
        /// centered on the bisector at distance Radius / sin(sweep/2) from MiddleCenter. Sweeps of
        /// 360° or more give a radius-0 circle at the center. Example: start 0°, sweep 90° and
        /// Radius 1 give distance √2 along 45°, so the center is MiddleCenter + (1, 1), with start
        /// −90° and sweep −90°.
        /// </summary>
        public ArcF ToMiddleCenterRadialArcF(float Radius)
        {
            if (SweepAngleDeg >= 360)
            {
                return new ArcF(MiddleCenter , 0);
            }
            float r = (float)(Radius / Math.Sin(0.5 * SweepAngleRad));
            float alpha = (0.5f * (StartAngleDeg + EndAngleDeg));
            float subCorr = 0.0f; 

            // For sweeps above 180°, both the bisector direction and the start angle of the result
            // are turned by 180°.
            if(SweepAngleDeg>180)
                subCorr = 180.0f;

            return new ArcF(
                        new ArcF(MiddleCenter, r,
                                        0.5f * (StartAngleDeg + EndAngleDeg) + subCorr,
                                        90 - 0.5f * SweepAngleDeg).StartPointF,
                               Radius,
                               StartAngleDeg - 90 + subCorr,
                               SweepAngleDeg - 180.0f);
        }

        /// <summary>
        /// Corner circle inside the arc at its start. The radius is clamped to [0, this.Radius/2],
        /// and the center lies on the circle of radius this.Radius − r at angle start + drel, where
        /// sin(drel) = r/(this.Radius − r). That circle touches the arc from inside and the start
        /// radius line. Example: this.Radius 10 and r 2 give drel = asin(2/8) ≈ 14.48°. The clamp
        /// keeps the ratio at most 1, so Asin stays defined.
        /// </summary>
        public ArcF ToInnerRadialArcF(float Radius)
        {
            Radius = Math.Max(0, Math.Min(Radius, this.Radius / 2.0f));
            float drel = (float)(Math.Asin(Radius / (this.Radius - Radius)) / Pi_180);
            
            // For a positive sweep, the returned arc starts at start − 90°, on the start line, and
            // spans 90° + drel, ending at angle start + drel on the outer circle.
            if(SweepAngleDeg>0)
                return new ArcF(new ArcF(MiddleCenter,
                                        this.Radius - Radius, StartAngleDeg, drel).EndPointF,
                                Radius,
                                StartAngleDeg-90,
                                90+drel);
                // Mirror case for a zero or negative sweep: the center lies at start − drel and
                // the corner arc runs the other way.
                return new ArcF(new ArcF(MiddleCenter,
                                        this.Radius - Radius, StartAngleDeg, -drel).EndPointF,
                                Radius,
                                StartAngleDeg+90,
                                -(90+drel));
        }

        /// <summary>
        /// Circle outside the arc at its start, touching the arc externally (center distance
        /// this.Radius + r) and the start radius line, with sin(drel) = r/(this.Radius + r); for
        /// positive radii that ratio stays below 1, and no clamping is applied.
        /// </summary>
        public ArcF ToOuterRadialArcF(float Radius)
        {
            float drel = (float)(Math.Asin(Radius / (this.Radius + Radius)) / Pi_180);
            // The returned arc starts at start − 90°, on the start line, and sweeps −90° + drel,
            // ending at angle start + drel − 180°, which faces MiddleCenter and is the touch point
            // on this arc.
            if(SweepAngleDeg>0)
                return new ArcF(new ArcF(MiddleCenter,
                                        this.Radius + Radius, StartAngleDeg, drel).EndPointF,
                                Radius,
                                StartAngleDeg-90,
                                -90+drel);
                return new ArcF(new ArcF(MiddleCenter,
                                        this.Radius + Radius, StartAngleDeg, -drel).EndPointF,
                                Radius,
                                StartAngleDeg+90,
                                 90-drel);
        }

        /// <summary>
        /// Triangle from the center, the start point and the end point; the true flag is
        /// interpreted by TriangleF.
        /// </summary>
        public TriangleF ToSegmentTriangle()
        {
            return new TriangleF(MiddleCenter,StartPointF,EndPointF,true);
        }

        /// <summary>
        /// Quadrilateral approximating the ring segment between Radius and CoRadius. Both arcs
        /// first get the orientation from ArcClockwise, and the corner order depends on which
        /// radius is the inner one.
        /// </summary>
        public PolygonF ToSegmentPolygon(float CoRadius)
        {
            ArcF arcf = ArcClockwise();
            ArcF arcf_co = arcf.Clone() as ArcF;
            arcf_co.Radius = CoRadius;

            if (CoRadius < Radius)
                return new PolygonF(arcf_co.EndPointF,arcf_co.StartPointF,
                                    arcf.StartPointF,arcf.EndPointF);
            else
                return new PolygonF(arcf.EndPointF, arcf.StartPointF,
                                    arcf_co.StartPointF, arcf_co.EndPointF);
        }

        /// <summary>
        /// Turns the arc about its own center by adding to the start angle only.
        /// </summary>
        public ArcF Rotate(float AngleDeg)
        {
            return new ArcF(MiddleCenter, Radius, StartAngleDeg + AngleDeg, SweepAngleDeg);
        }

        /// <summary>
        /// Returns a flipped copy when the end point lies left of the line from the center to the
        /// start point, otherwise an unchanged copy; handedness follows LineF.IsPointAtLeft.
        /// </summary>
        public ArcF ArcClockwise()
        {
            if (new LineF(MiddleCenter, StartPointF).IsPointAtLeft(EndPointF))
                return Flip();
            return new ArcF(this);
        }

        /// <summary>
        /// Mirror of ArcClockwise: flips when the end point lies right of the line from the center
        /// to the start point.
        /// </summary>
        public ArcF ArcCounterClockwise()
        {
            if (new LineF(MiddleCenter, StartPointF).IsPointAtRight(EndPointF))
                return Flip();
            return new ArcF(this);
        }

        /// <summary>
        /// Rounded ring segment with two inner corners, since UseInnerSingleRound is false.
        /// </summary>
        public GraphicsPath PathRoundSegment(float CoRadius, float VertexRadius)
        {
            return PathRoundSegment(CoRadius, VertexRadius, false);
        }

        #region PathRoundSegment
        /// <summary>
        /// Ring segment reaching down to CoRadius 0, whose inner end may be closed by one round
        /// instead of two corners.
        /// </summary>
        public GraphicsPath PathRoundSegment(float VertexRadius)
        {
            return PathRoundSegment(0.0f, VertexRadius, true);
        }

        /// <summary>
        /// Builds a closed outline of the ring segment between Radius and CoRadius, with corners
        /// rounded by VertexRadius. The outer edge and its two corner circles come from
        /// ToInnerRadialArcF on the larger arc. The inner end gets either one circle tangent to
        /// both straight edges (UseInnerSingleRound, when it fits) or two corners from
        /// ToOuterRadialArcF on the smaller arc. AddArc joins consecutive arcs with straight lines,
        /// which form the straight edges.
        /// </summary>
        public GraphicsPath PathRoundSegment(float CoRadius, float VertexRadius, bool UseInnerSingleRound)
        {
            ArcF arcf1 = Clone() as ArcF;

            // Works on a copy turned to a positive sweep, so the corner formulas apply in one
            // direction.
            if (arcf1.SweepAngleDeg < 0)
                arcf1 = arcf1.Flip();

            ///reduce angle representative values modulo 360°
            arcf1.StartAngleDeg %= 360f;
            // After the modulo above, the start angle is moved into [−90°, 270°): raised by 360°
            // when negative, lowered by 360° from 270° up. Example: −100° becomes 260°, and 300°
            // becomes −60°.
            if (arcf1.StartAngleDeg < 0)
                arcf1.StartAngleDeg += 360f;
            
            if(arcf1.StartAngleDeg>=270.0f)
                arcf1.StartAngleDeg-=360.0f;

            // Sweeps above 360° are reduced modulo 360°, while exactly 360° stays.
            if (arcf1.SweepAngleDeg > 360f)
                arcf1.SweepAngleDeg %= 360f;

            ArcF arcf2 = arcf1.Clone() as ArcF;
            arcf2.Radius = CoRadius;

            GraphicsPath gp = new GraphicsPath();

            // Equal radii leave no ring, so the plain arc of this instance is drawn with its
            // original, unnormalized angles.
            if (CoRadius == Radius)
            {
                gp.AddArc(ToOuterRectangleF().ToRectangle(), StartAngleDeg,SweepAngleDeg);
                return gp;
            }

            ArcF minRadiusArcF, maxRadiusArcF;

            #region assign min, max radii ArcF
            if (CoRadius < Radius)
            {
                minRadiusArcF = arcf2;
                maxRadiusArcF = arcf1;
            }
            else
            {
                minRadiusArcF = arcf1;
                maxRadiusArcF = arcf2;
            }
            #endregion

            // The corner radius is clamped to at most half the ring width, so two corners fit on
            // one straight edge; without the single round it is also at most the inner radius.
            // Example: radii 10 and 4 allow at most 3.
            VertexRadius = Math.Max(0, Math.Min(VertexRadius, (maxRadiusArcF.Radius - minRadiusArcF.Radius) / 2));
            
            if(!UseInnerSingleRound)
                VertexRadius = Math.Min(VertexRadius, minRadiusArcF.Radius);
            
            // Corner circles at the outer start and, via the flipped arc, at the outer end.
            // alpha0N is the polar angle of the start corner's touch point on the outer circle,
            // deltaSt its offset from the start angle, and deltaEnd the end angle minus that
            // offset.
            ArcF arcf_InnerRelative = maxRadiusArcF.ToInnerRadialArcF(VertexRadius);
            ArcF arcf_OuterRelative = maxRadiusArcF.Flip().ToInnerRadialArcF(VertexRadius);
              
            float alpha0N = arcf_InnerRelative.EndPointF.Subtract(MiddleCenter).
                                                 ToPointPolarF().AlphaDeg;
            float deltaSt = alpha0N -   maxRadiusArcF.StartAngleDeg;
            float deltaEnd = maxRadiusArcF.EndAngleDeg - deltaSt;

            #region build gp from outer mid to inner max to outer max to outer mid

            // The path runs from the start corner along the outer arc between the two touch points
            // to the end corner.
            gp.AddArc(arcf_InnerRelative.ToOuterRectangleF().ToRectangle(), 
                        alpha0N - arcf_InnerRelative.SweepAngleDeg, 
                        arcf_InnerRelative.SweepAngleDeg);

            gp.AddArc(maxRadiusArcF.ToOuterRectangleF().ToRectangle(), alpha0N, 
                            deltaEnd - alpha0N);

            gp.AddArc(arcf_OuterRelative.ToOuterRectangleF().ToRectangle(),
                            deltaEnd, -arcf_OuterRelative.SweepAngleDeg);
            #endregion

            if(UseInnerSingleRound)
            {
                #region
                // With an inner radius below 1 or a sweep of 180° or more, the inner end is one
                // circle of VertexRadius tangent to both straight edges, flipped to continue the
                // path direction. It is used only if IsRegular; otherwise the two-corner path
                // below follows.
                if(minRadiusArcF.Radius<1 || maxRadiusArcF.SweepAngleDeg>=180)
                {
                    ArcF mid_relative = maxRadiusArcF.ToMiddleCenterRadialArcF(VertexRadius).Flip();

                    if(mid_relative.IsRegular)
                    {
                        gp.AddArc(mid_relative.ToOuterRectangleF().ToRectangle(),
                                    mid_relative.StartAngleDeg,mid_relative.SweepAngleDeg);
                        gp.CloseFigure();
                        return gp;
                    }
                }
                else
                {
                    // Otherwise, a round of radius ρ tangent to both edges has its center at
                    // ρ/sin(h) from MiddleCenter, with h half the sweep. It just touches the inner
                    // arc when ρ/sin(h) − ρ equals the inner radius, i.e. ρ = inner·sin h/(1 − sin
                    // h). Example: inner 10 and sweep 60° give sin h = 0.5 and maxCenterDist = 10.
                    // The round is used when this does not exceed maxrad.
                    double seps = Math.Sin(0.5 * maxRadiusArcF.SweepAngleRad);
                    double cseps = Math.Cos(0.5 * maxRadiusArcF.SweepAngleRad);
                    float maxCenterDist = (float)(minRadiusArcF.Radius * seps / (1.0 - seps));
                    float maxrad = (float)((maxRadiusArcF.Radius - VertexRadius) / cseps - minRadiusArcF.Radius);
                    
                    if (maxCenterDist <= maxrad)
                    {
                        ArcF mid_relative = maxRadiusArcF.ToMiddleCenterRadialArcF(maxCenterDist).Flip();
                        
                        if(mid_relative.IsRegular)
                        {
                            gp.AddArc(mid_relative.ToOuterRectangleF().ToRectangle(),
                                        mid_relative.StartAngleDeg, mid_relative.SweepAngleDeg);
                            gp.CloseFigure();
                            return gp;
                        }
                    }
                }
               #endregion
            }

            // Two inner corners instead: ToOuterRadialArcF on the inner arc and on its flip gives
            // circles touching the inner arc and the straight edges, and the inner arc between
            // them is shortened by 2·deltaSt.
            arcf_InnerRelative = minRadiusArcF.Flip().ToOuterRadialArcF(VertexRadius);
            arcf_OuterRelative = minRadiusArcF.ToOuterRadialArcF(VertexRadius);
            alpha0N = arcf_InnerRelative.EndPointF.Subtract(MiddleCenter).
                                            ToPointPolarF().AlphaDeg;
            deltaSt = alpha0N - minRadiusArcF.StartAngleDeg;
            deltaEnd = minRadiusArcF.EndAngleDeg - deltaSt;

            #region need intermediate arcs to close path
            gp.AddArc(arcf_InnerRelative.ToOuterRectangleF().ToRectangle(), 
                                alpha0N + 180.0f - arcf_InnerRelative.SweepAngleDeg, 
                                arcf_InnerRelative.SweepAngleDeg);
            gp.AddArc(minRadiusArcF.ToOuterRectangleF().ToRectangle(), 
                                alpha0N,
                                minRadiusArcF.SweepAngleDeg - 2 * deltaSt);
            gp.AddArc(arcf_OuterRelative.ToOuterRectangleF().ToRectangle(),
                                deltaEnd + 180.0f, -arcf_OuterRelative.SweepAngleDeg);
            #endregion
            // CloseFigure adds the last straight edge back to the start corner.
            gp.CloseFigure();
            return gp;
        }
        #endregion
        #region Distance
        /// <summary>
        /// Returns a vector, not a scalar: pt minus its radial projection. Example: center (0,0),
        /// radius 2 and pt (3,0) give projection (2,0) and result (1,0).
        /// </summary>
        public PointF Distance(PointF pt)
        {
            return pt.Subtract(NormalProjection(pt));
        }

        /// <summary>
        /// Projects radially: keeps pt's polar angle around the center and replaces its distance by
        /// Radius, ignoring the arc's angles.
        /// </summary>
        public PointF NormalProjection(PointF pt)
        {
            PointPolarF rad = pt.Subtract(MiddleCenter).ToPointPolarF();
            rad.R = Radius;            
            return rad.PointF.Add(MiddleCenter);
        }
        #endregion
        #region Hough Transformation
        /// <summary>
        /// Three-entry circle description [x0, y0, r]; ArcFromHoughTransform reads the same order
        /// back.
        /// </summary>
        public float[] HoughTransform()
        {
            return new float[] { MiddleCenter.X, MiddleCenter.Y, Radius };
        }
        #endregion

        /// <summary>
        /// Numeric serialization keys, counting up from 10: ClassVersion 10, MiddleCenter 11,
        /// Radius 12, StartAngleDeg 13, SweepAngleDeg 14, Enable 15. Inserting or reordering
        /// members changes the keys, and stored data would no longer be found.
        /// </summary>
        private enum H
        {
            ClassVersion = 10,
            MiddleCenter, Radius, StartAngleDeg, SweepAngleDeg,
            Enable
        }

        #endregion

       #region public data members

        /// <summary>
        /// Geometry is held in public fields that callers and the Assign… methods change in place;
        /// angles are in degrees, and a negative sweep runs the other way.
        /// </summary>
        public PointF MiddleCenter;
        public float Radius;
        public float StartAngleDeg;
        public float SweepAngleDeg;

        /// <summary>
        /// Free caller payload; it is not serialized, compared or copied by Clone.
        /// </summary>
        public object Tag;
        #endregion

        #region private data members
        /// <summary>
        /// Defaults to true; only version 2 data stores it.
        /// </summary>
        private bool Enable_ = true;
        /// <summary>
        /// One flag per parameter, all false initially; the DoubleActive setter replaces the whole
        /// array.
        /// </summary>
        private bool[] Active_ = new bool[DoubleLength_];
        private const int DoubleLength_ = 5;
        /// <summary>
        /// Degrees-to-radians factor π/180 as float, shared by the radian properties and the
        /// sine-based constructions.
        /// </summary>
        private static float Pi_180 = (float)(Math.PI / 180);
        #endregion
    }
}
