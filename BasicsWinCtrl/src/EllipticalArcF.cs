/*
 * Models an elliptical arc stored only as two foci, a semi-major radius and start and sweep
 * angles; the centre, minor radius, foci angle, eccentricity and conic coefficients are all
 * derived from these on demand. The constructors turn other descriptions into that form: a centre
 * with radii and angle, a point on the curve, implicit conic coefficients, or an enclosing
 * rectangle. The last two use a numeric continuation solver. Setters of derived properties work by
 * moving the foci or changing RadiusMajor, so the order in which they are called matters. Sampling
 * steps the parametric angle so that neighbouring points lie about one unit apart, and line and
 * extremum queries use the implicit form from EllipseRotated.
 */
using Basics;
using Numerics;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace BasicsWinCtrl
{
    public class EllipticalArcF : ICloneable, IComparable, IPixelGeometry, IRecurSerializable
    {
        /// <summary>
        /// The radius is half the smaller absolute side, so the circle fits the rectangle at any
        /// rotation; a circle has no axis to turn, so the rotation only becomes the start angle.
        /// Example: size 40 × −10 gives radius 5.
        /// </summary>
        public static EllipticalArcF CircleInscribedRotatedRectangle(PointF MiddleCenter, SizeF Size, float RotationAngleDeg) => new EllipticalArcF(MiddleCenter, 0.5f * Size.Abs().DimMin()) { StartAngleDeg = RotationAngleDeg, SweepAngleDeg = 360f };
        public static EllipticalArcF EllipseInscribedRotatedRectangle(PointF MiddleCenter, SizeF Size, float FociAngleDeg) => new EllipticalArcF(MiddleCenter.ToRectangle(Size, ContentAlignment.MiddleCenter), FociAngleDeg);
        /// <summary>
        /// NaN radius and angles make IsRegular false, so this value marks "no arc".
        /// </summary>
        public static EllipticalArcF Empty => new EllipticalArcF() { SweepAngleDeg = float.NaN, StartAngleDeg = float.NaN, RadiusMajor = float.NaN, Focus1 = PointF.Empty, Focus2 = PointF.Empty };

        /// <summary>
        /// Both foci sit at the origin with radius 1, which gives a full unit circle.
        /// </summary>
        public EllipticalArcF() : this(PointF.Empty, PointF.Empty, 1f) { }
        public EllipticalArcF(PointF Focus1, PointF Focus2, float RadiusMajor)
        {
            this.Focus1 = Focus1;
            this.Focus2 = Focus2;
            this.RadiusMajor = RadiusMajor;
            StartAngleDeg = 0f;
            SweepAngleDeg = 360f;
        }
        /// <summary>
        /// Every point of an ellipse has distances to the two foci that sum to 2a, so half that sum
        /// is RadiusMajor. Example: foci (−4,0) and (4,0) with point (0,3) give 5 + 5, so a = 5.
        /// </summary>
        public EllipticalArcF(PointF Focus1, PointF Focus2, PointF EllipsePoint) : this(Focus1, Focus2, 0.5f * (new LineF(Focus1, EllipsePoint).Length + new LineF(Focus2, EllipsePoint).Length)) { }
        public EllipticalArcF(PointF MiddleCenter, float RadiusMajor, float RadiusMinor, float FociAngleDeg)
        {
            Assign(MiddleCenter, RadiusMajor, RadiusMinor, FociAngleDeg);
        }
        public EllipticalArcF(PointF MiddleCenter, float RadiusCircle) : this(MiddleCenter, RadiusCircle, RadiusCircle, 0f) { }
        /// <summary>
        /// The start angle is the polar angle of CirclePoint seen from the centre, minus 90°.
        /// </summary>
        public EllipticalArcF(PointF MiddleCenter, PointF CirclePoint) : this(MiddleCenter, new LineF(MiddleCenter, CirclePoint).Length) { StartAngleDeg = CirclePoint.Subtract(MiddleCenter).ToPointPolarF().AlphaDeg - 90f; }
        /// <summary>
        /// Reads the equation Ax2·x² + Bxy·xy + Cy2·y² = 1 about MiddleCenter, the same form
        /// EllipseRotated produces, and recovers the radii and the angle. No other constructor is
        /// chained, so the foci start at (0,0) and are placed by the setter steps at the end.
        /// </summary>
        public EllipticalArcF(double Ax2, double Bxy, double Cy2, PointF MiddleCenter)
        {
            double a = double.NaN, b = double.NaN, alphaDeg = double.NaN;
            if (Bxy != 0d)
            {
                // The residuals are EllipseRotated's three coefficient formulas multiplied by
                // ra·rb, where ra and rb are the squared radii and beta is the angle in radians.
                // The second delegate returns their partial derivatives with respect to ra, rb and
                // beta.
                var CM = new ContinuationMethodVector_DefectReducing(
                    y =>
                    {
                        double ra = y[0], rb = y[1], beta = y[2];
                        double sinb = Math.Sin(beta), sinb2 = sinb * sinb;
                        double sin2b = Math.Sin(2d * beta);
                        return new double[] { Ax2 * ra * rb - rb + (rb - ra) * sinb2, Cy2 * ra * rb - ra + (ra - rb) * sinb2, Bxy * ra * rb + sin2b * (rb - ra) };
                    },
                    y =>
                    {
                        double ra = y[0], rb = y[1], beta = y[2];
                        double sinb = Math.Sin(beta), sinb2 = sinb * sinb;
                        double cosb = Math.Cos(beta);
                        double sin2b = Math.Sin(2d * beta);
                        double cos2b = Math.Cos(2d * beta);
                        return new double[,]
                        {
                            { Ax2 * rb - sinb2, Ax2 * ra - 1d + sinb2, 2d * (rb - ra) * sinb * cosb },
                            { Cy2 * rb - 1d + sinb2, Cy2 * ra - sinb2, 2d * (ra - rb) * sinb * cosb },
                            { Bxy * rb - sin2b, Bxy * ra + sin2b, 2d * cos2b * (rb - ra) },
                        };
                    });
                var CV = new ContinuationVector(CM);
                // The start guess takes the squared radii of the axis-aligned reading; the angle
                // guess comes from the difference of the diagonal coefficients.
                double[] x0 = new double[] { 1d / Ax2, 1d / Cy2, 0.5 / (Cy2 - Ax2) };
                var x = CV.solve(x0);
                a = Math.Sqrt(x[0]);
                b = Math.Sqrt(x[1]);
                alphaDeg = x[2] / Pi_180;
            }
            else
            {
                // With no cross term the axes lie along x and y, so 1/Ax2 and 1/Cy2 are the
                // squared radii. Example: Ax2 = 1/25 and Cy2 = 1/9 give a = 5 and b = 3. A
                // non-positive coefficient gives NaN.
                a = Math.Sqrt(1d / Ax2);
                b = Math.Sqrt(1d / Cy2);
                alphaDeg = 0d;
            }
            // Swapping keeps a ≥ b, which the focal-distance root below needs, and turns the major
            // axis by 90°.
            if (b > a)
            {
                double d = a;
                a = b;
                b = d;
                alphaDeg += 90d;
            }
            // The order matters. FociDistance spreads the coincident origin foci along x through
            // its fallback direction, FociAngleDeg then turns them about the origin, and Shift
            // moves the middle to MiddleCenter. Example: a = 5, b = 3 puts the foci 8 apart.
            RadiusMajor = a.ToFloat();
            FociDistance = (2d * Math.Sqrt(a * a - b * b)).ToFloat();
            FociAngleDeg = alphaDeg.ToFloat();
            SweepAngleDeg = 360f;
            Shift(MiddleCenter);
        }
        /// <summary>
        /// Fits an ellipse with the given foci angle to the rectangle's width and height by solving
        /// two equations in two squared radii, then centres it on the rectangle.
        /// </summary>
        public EllipticalArcF(RectangleF EnvelopeRectangleCartesian, float FociAngleDeg)
        {
            var size = EnvelopeRectangleCartesian.Size;
            double sin = Math.Sin(FociAngleDeg * Pi_180), sin2 = sin * sin, cos = Math.Cos(FociAngleDeg * Pi_180), cos2 = cos * cos;
            double w = size.Width, w2 = w * w, h = size.Height, h2 = h * h;
            // p, q and r follow EllipseRotated's Ax2, Bxy and Cy2 formulas, with b as the squared
            // major radius and a as the squared minor radius. m4QS_Qq is 4pr − q², and each
            // residual weighs a squared side against 16 times one diagonal coefficient.
            var CM = new ContinuationMethodVector_DefectReducing(
                y =>
                {
                    double a = y[0], b = y[1];
                    double p = cos2 / b + sin2 / a, q = -2d * sin * cos * (1d / b - 1d / a), r = sin2 / b + cos2 / a;
                    double m4QS_Qq = 4d * p * r - q * q;
                    return new double[] { w2 * m4QS_Qq - 16d * p, h2 * m4QS_Qq - 16d * r };
                },
                y =>
                {
                    double a = y[0], b = y[1];
                    double p = cos2 / b + sin2 / a, q = -2d * sin * cos * (1d / b - 1d / a), r = sin2 / b + cos2 / a;
                    double ab = a * b;
                    double dpdb = (cos2 - p * b) / ab, dpda = (sin2 - p * a) / ab;
                    double drdb = (-2d * sin * cos - q * b) / ab, drda = (2d * sin * cos - q * a) / ab;
                    double dsdb = (sin2 - r * b) / ab, dsda = (cos2 - r * a) / ab;

                    double dm4QS_Qqdb = 4d * (dpdb * r + p * dsdb) - 2d * q * drdb;
                    double dm4QS_Qqda = 4d * (dpda * r + p * dsda) - 2d * q * drda;

                    return new double[,]
                    {
                        { w2 * dm4QS_Qqdb - 16d * dpdb, w2 * dm4QS_Qqda - 16d * dpda },
                        { h2 * dm4QS_Qqdb - 16d * dsdb, h2 * dm4QS_Qqda - 16d * dsda },
                    };
                });
            var CV = new ContinuationVector(CM);
            // The start guess uses the smaller side squared over 6 and the larger side squared
            // over 2.
            double[] x0 = new double[] { size.DimMin() * size.DimMin() / 6d, size.DimMax() * size.DimMax() / 2d };
            var x = CV.solve(x0);
            // The two results are sorted, so the larger one becomes the major radius whichever
            // slot it lands in; Assign needs major ≥ minor.
            float RmajMin = Math.Sqrt(Math.Min(x[0], x[1])).ToFloat(), RmajMax = Math.Sqrt(Math.Max(x[0], x[1])).ToFloat();
            Assign(EnvelopeRectangleCartesian.MiddleCenter(), RmajMax, RmajMin, FociAngleDeg);
        }
        /// <summary>
        /// this() runs first, and each stored field is then overwritten from the source, so the
        /// copy shares no state with it.
        /// </summary>
        public EllipticalArcF(EllipticalArcF From) : this() { Focus1 = From.Focus1; Focus2 = From.Focus2; RadiusMajor = From.RadiusMajor; StartAngleDeg = From.StartAngleDeg; SweepAngleDeg = From.SweepAngleDeg; }

        private const int ClassVersion = 1;
        /// <summary>
        /// Keys take the form prefix_Name. Only the five stored fields are written; the minor
        /// radius, centre and angles are recomputed from them after reading.
        /// </summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + nameof(ClassVersion), ClassVersion);
            RecurSerializableDrawing.AddPointF(info, prefix + nameof(Focus1), Focus1);
            RecurSerializableDrawing.AddPointF(info, prefix + nameof(Focus2), Focus2);
            info.AddValue(prefix + nameof(RadiusMajor), RadiusMajor);
            info.AddValue(prefix + nameof(StartAngleDeg), StartAngleDeg);
            info.AddValue(prefix + nameof(SweepAngleDeg), SweepAngleDeg);
        }
        /// <summary>
        /// Reads the same keys GetObjectData writes, so both sides must use the same prefix.
        /// </summary>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            int readClassVersion = info.GetInt32(prefix + nameof(ClassVersion));
            Focus1 = RecurSerializableDrawing.GetPointF(info, prefix + nameof(Focus1));
            Focus2 = RecurSerializableDrawing.GetPointF(info, prefix + nameof(Focus2));
            RadiusMajor = info.GetSingle(prefix + nameof(RadiusMajor));
            StartAngleDeg = info.GetSingle(prefix + nameof(StartAngleDeg));
            SweepAngleDeg = info.GetSingle(prefix + nameof(SweepAngleDeg));
        }

        /// <summary>
        /// Samples the arc at parametric angles, starting at StartAngleDeg and stopping before the
        /// end angle, so a full ellipse does not repeat its first point.
        /// </summary>
        public PointF[] Pixels()
        {
            var MiddleCenter = this.MiddleCenter;
            double a = RadiusMajor, b = RadiusMinor, gamma = FociAngleRad, sinc = Math.Sin(gamma), cosc = Math.Cos(gamma), x, y;
            double alpha = StartAngleDeg * Pi_180, alpha1 = alpha + SweepAngleDeg * Pi_180;
            // A negative sweep is walked in ascending order and reversed at the end, so the points
            // still follow the sweep direction.
            bool clockwise = alpha > alpha1;
            double sinalpha, cosalpha;
            if (alpha > alpha1) { var h = alpha; alpha = alpha1; alpha1 = h; }
            var list = new List<PointF>();
            while (alpha < alpha1)
            {
                sinalpha = Math.Sin(alpha); cosalpha = Math.Cos(alpha);
                var P = new PointF((a * cosalpha).ToFloat(), (b * sinalpha).ToFloat()).Rotate(FociAngleDeg).Add(MiddleCenter);
                list.Add(P);
                // x and y are the magnitudes of the local tangent (−a·sin, b·cos). Dividing 1 by
                // the larger rotated component makes the point move about one unit along its
                // faster axis. Example: a circle of radius 100 at angle 0 steps 0.01 rad, about
                // 629 points per turn.
                x = a * sinalpha;
                y = b * cosalpha;
                alpha += 1d / Math.Max(Math.Abs(x * cosc + y * sinc), Math.Abs(y * cosc - x * sinc));
            }
            return clockwise ? list.ToArray().Reverse() : list.ToArray();
        }
        /// <summary>
        /// Uses the same angle stepping as Pixels, but returns for each point a line from the point
        /// along the outward normal.
        /// </summary>
        public LineF[] PixelsNormal(bool NormalizeDirection, float Normalization)
        {
            var MiddleCenter = this.MiddleCenter;
            double a = RadiusMajor, b = RadiusMinor, gamma = FociAngleRad, sinc = Math.Sin(gamma), cosc = Math.Cos(gamma);
            double x, y;
            double alpha = (StartAngleDeg + 0f) * Pi_180, alpha1 = alpha + SweepAngleDeg * Pi_180;
            bool clockwise = alpha > alpha1;
            double sinalpha, cosalpha;
            if (alpha > alpha1) { var h = alpha; alpha = alpha1; alpha1 = h; }
            var list = new List<LineF>();
            while (alpha < alpha1)
            {
                sinalpha = Math.Sin(alpha); cosalpha = Math.Cos(alpha);
                var P = new PointF((a * cosalpha).ToFloat(), (b * sinalpha).ToFloat()).Rotate(FociAngleDeg).Add(MiddleCenter);
                // This is the gradient of x²/a² + y²/b² at (a·cos, b·sin), before rotation; it
                // points outward.
                var N = new PointF((2d * cosalpha / a).ToFloat(), (2d * sinalpha / b).ToFloat());
                // When NormalizeDirection is true, NormSqrTo rescales the vector to Normalization.
                // Otherwise its length varies along the arc, from 2/a·Normalization at angle 0 to
                // 2/b·Normalization at 90°.
                N = (NormalizeDirection ? N.NormSqrTo(Normalization) : N.Multiply(Normalization)).Rotate(FociAngleDeg);
                list.Add(new LineF(P, P.Add(N)));
                x = a * sinalpha;
                y = b * cosalpha;
                alpha += 1d / Math.Max(Math.Abs(x * cosc + y * sinc), Math.Abs(y * cosc - x * sinc));
            }
            return clockwise ? list.ToArray().Reverse() : list.ToArray();
        }

        /// <summary>
        /// Builds from a centre and radii. The foci are first set symmetric about the origin so
        /// that FociDistance keeps the x direction and rotation turns about the origin; Shift then
        /// moves them. Example: centre (10,20) with radii 5 and 3 gives foci 8 apart, at (6,20) and
        /// (14,20). This requires RadiusMajor ≥ RadiusMinor.
        /// </summary>
        private void Assign(PointF MiddleCenter, float RadiusMajor, float RadiusMinor, float FociAngleDeg)
        {
            Focus1 = new PointF(-1f, 0f);
            Focus2 = new PointF(1f, 0f);
            this.RadiusMajor = RadiusMajor;
            StartAngleDeg = 0f;
            SweepAngleDeg = 360f;
            FociDistance = 2f * Math.Sqrt(RadiusMajor * RadiusMajor - RadiusMinor * RadiusMinor).ToFloat();
            this.FociAngleDeg = FociAngleDeg;
            Shift(MiddleCenter);
        }
        /// <summary>
        /// Translating first and then rotating turns the 2a × 2b rectangle about the centre. The
        /// two inverse steps afterwards return the Graphics transform to its earlier state.
        /// </summary>
        private void Draw(Graphics gr, Pen p)
        {
            var ER = PointF.Empty.ToRectangle(new SizeF(2f * RadiusMajor, 2f * RadiusMinor), ContentAlignment.MiddleCenter);
            float angle = FociAngleDeg;
            var pt = MiddleCenter;
            gr.TranslateTransform(pt.X, pt.Y);
            gr.RotateTransform(angle);
            gr.DrawArc(p, ER, StartAngleDeg, SweepAngleDeg);
            gr.RotateTransform(-angle);
            gr.TranslateTransform(-pt.X, -pt.Y);
        }

        /// <summary>
        /// Gives the coefficients of Ax2·x² + Bxy·xy + Cy2·y² = 1 for this ellipse moved to the
        /// origin. Example: angle 0 with a = 5 and b = 3 gives Ax2 = 1/25, Bxy = 0 and Cy2 = 1/9.
        /// </summary>
        public DataRotated EllipseRotated
        {
            get
            {
                // cosb holds the foci angle in radians, not a cosine.
                double cosb = FociAngleRad, sinb = Math.Sin(cosb), r = RadiusMinor;
                return new DataRotated
                {
                    RadiusMajor = RadiusMajor,
                    RadiusMinor = r,
                    Ax2 = (1d - sinb * sinb) / (RadiusMajor * RadiusMajor) + (sinb * sinb) / (r * r),
                    Bxy = -2d * Math.Sin(cosb) * Math.Cos(cosb) * (1d / (RadiusMajor * RadiusMajor) - 1d / (r * r)),
                    Cy2 = sinb * sinb / (RadiusMajor * RadiusMajor) + (1d - sinb * sinb) / (r * r),
                };
            }
        }
        /// <summary>
        /// Expands Ax2(x−x0)² + Bxy(x−x0)(y−y0) + Cy2(y−y0)² − 1 into the general conic with linear
        /// terms Dx and Ey and constant F, centred at the middle of the foci.
        /// </summary>
        public DataRotatedShifted EllipseRotatedShifted
        {
            get
            {
                var middle = MiddleCenter;
                double cosb = FociAngleRad, sinb = Math.Sin(cosb), r = RadiusMinor;
                double Ax2 = (1d - sinb * sinb) / (RadiusMajor * RadiusMajor) + (sinb * sinb) / (r * r);
                double Bxy = -2d * Math.Sin(cosb) * Math.Cos(cosb) * (1d / (RadiusMajor * RadiusMajor) - 1d / (r * r));
                double Cy2 = sinb * sinb / (RadiusMajor * RadiusMajor) + (1d - sinb * sinb) / (r * r);
                return new DataRotatedShifted
                {
                    RadiusMajor = RadiusMajor,
                    RadiusMinor = r,
                    x = middle.X,
                    y = middle.Y,
                    FociAngleDeg = FociAngleDeg,
                    Ax2 = Ax2,
                    Bxy = Bxy,
                    Cy2 = Cy2,
                    Dx = -(2d * Ax2 * middle.X + Bxy * middle.Y),
                    Ey = -(2d * Cy2 * middle.Y + Bxy * middle.X),
                    F = Ax2 * middle.X * middle.X + Bxy * middle.X * middle.Y + Cy2 * middle.Y * middle.Y - 1d,
                };
            }
        }

        /// <summary>
        /// The degree property is the stored form; the radian accessors convert through Pi_180.
        /// </summary>
        public float FociAngleRad { get => FociAngleDeg * Pi_180; set => FociAngleDeg = value / Pi_180; }
        /// <summary>
        /// Read from the direction Focus1→Focus2. Setting it rotates both foci about their middle
        /// by the difference, so with coincident foci, as in a circle, it has no effect.
        /// </summary>
        public float FociAngleDeg { get => Focus2.Subtract(Focus1).ToPointPolarF().AlphaDeg; set => Rotate(value - FociAngleDeg); }
        /// <summary>
        /// Setting the end angle keeps the start angle and changes only the sweep.
        /// </summary>
        public float EndAngleDeg { get => StartAngleDeg + SweepAngleDeg; set => SweepAngleDeg = value - StartAngleDeg; }
        /// <summary>
        /// b = √(a² − c²), where c is half FociDistance. The setter keeps the foci and changes
        /// RadiusMajor instead. Example: foci 8 apart and minor radius 3 give major radius 5.
        /// </summary>
        public float RadiusMinor
        {
            get
            {
                double fd = 0.5 * FociDistance;
                return Math.Sqrt(RadiusMajor * RadiusMajor - fd * fd).ToFloat();
            }
            set
            {
                double fd = 0.5 * FociDistance;
                RadiusMajor = Math.Sqrt(value * value + fd * fd).ToFloat();
            }
        }
        /// <summary>
        /// A negative value swaps the foci, which flips the angle by 180°, and uses the absolute
        /// value. Coincident foci get the x direction. Both foci are then placed symmetrically
        /// about the unchanged middle.
        /// </summary>
        public float FociDistance
        {
            get => Focus2.Subtract(Focus1).NormSqr();
            set
            {
                if (value < 0f)
                {
                    value = Math.Abs(value);
                    var h = Focus1;
                    Focus1 = Focus2;
                    Focus2 = h;
                }
                var x = Focus2.Subtract(Focus1);
                if (x.IsNearEmpty()) x = new PointF(1f, 0f);
                x = x.NormSqrTo(0.5f * value);
                var middle = MiddleCenter;
                Focus1 = middle.Subtract(x);
                Focus2 = middle.Add(x);
            }
        }
        /// <summary>
        /// Setting the centre moves both foci by the same offset, so shape and angle are kept.
        /// </summary>
        public PointF MiddleCenter
        {
            get => new PointF(0.5f * (Focus1.X + Focus2.X), 0.5f * (Focus1.Y + Focus2.Y));
            set
            {
                var diff = value.Subtract(MiddleCenter);
                Focus1 = Focus1.Add(diff);
                Focus2 = Focus2.Add(diff);
            }
        }
        /// <summary>
        /// Besides finite values, it requires 2a ≥ focal distance; otherwise no real minor radius
        /// exists.
        /// </summary>
        public bool IsRegular => Focus1.IsRegular() && Focus2.IsRegular() && !float.IsNaN(RadiusMajor) && !float.IsInfinity(RadiusMajor) && !float.IsNaN(SweepAngleDeg) && !float.IsInfinity(SweepAngleDeg) && !float.IsNaN(StartAngleDeg) && !float.IsInfinity(StartAngleDeg) && (2f * RadiusMajor) >= FociDistance;
        /// <summary>
        /// c/a is 0 for a circle and grows toward 1 as the ellipse flattens.
        /// </summary>
        public float Eccentricity
        {
            get
            {
                float d = 0.5f * FociDistance;
                return d / RadiusMajor;
            }
        }
        public float Area => (Math.PI * RadiusMajor * RadiusMinor).ToFloat();
        public float Circumference
        {
            get
            {
                double alpha0 = (StartAngleDeg + 90f) * Pi_180, alpha1 = (StartAngleDeg + SweepAngleDeg + 90f) * Pi_180;
                double x = Eccentricity;
                // Arc length is the difference of the incomplete integrals at the end and start
                // parameter angles, both moved by 90° as the integral counts from the minor axis,
                // scaled by RadiusMajor.
                return (RadiusMajor * (Functions.EllipticIntegral(alpha1, x * x) - Functions.EllipticIntegral(alpha0, x * x))).ToFloat();
            }
        }
        /// <summary>
        /// Reading the one-argument EllipticIntegral as the complete integral of parameter e², a
        /// circle gives 4a·π/2 = 2πa.
        /// </summary>
        public float CircumferenceFull
        {
            get
            {
                double x = Eccentricity;
                return (4d * RadiusMajor * Functions.EllipticIntegral(x * x)).ToFloat();
            }
        }
        /// <summary>
        /// This is the 2a × 2b box turned with the major axis and centred on the ellipse, returned
        /// as a polygon.
        /// </summary>
        public PolygonF EnvelopeRectangle { get { float RminE = RadiusMinor; return new RectangleF(-RadiusMajor, -RminE, 2f * RadiusMajor, 2f * RminE).Rotate(ContentAlignment.MiddleCenter, FociAngleDeg).MoveBy(MiddleCenter); } }
        /// <summary>
        /// The axis-aligned bounding box spans the two leftmost/rightmost and the two
        /// topmost/bottommost points.
        /// </summary>
        public RectangleF EnvelopeRectangleCartesian => PointsTopBottomMax.Append(PointsLeftRightMax).ToRectangleEnvelope();

        public void Shift(float dx, float dy) { Shift(new PointF(dx, dy)); }
        /// <summary>
        /// Shift and Rotate move only the foci. The start and sweep angles are measured from the
        /// major axis, so the arc travels with it.
        /// </summary>
        public void Shift(PointF Diff) { Focus1 = Focus1.Add(Diff); Focus2 = Focus2.Add(Diff); }
        public void Rotate(float RotAngleDeg) { Rotate(MiddleCenter, RotAngleDeg); }
        public void Rotate(PointF RotCenter, float RotAngleDeg) { Focus1 = Focus1.Rotate(RotCenter, RotAngleDeg); Focus2 = Focus2.Rotate(RotCenter, RotAngleDeg); }

        public PointF PointAtStartAngle => PointAtAngle(StartAngleDeg);
        public PointF PointAtEndAngle => PointAtAngle(StartAngleDeg + SweepAngleDeg);
        /// <summary>
        /// AngleDeg is the parametric angle of (a·cos t, b·sin t), not the polar angle. Example: a
        /// = 5, b = 3, centre at the origin and angle 0 give (0,3) at 90°.
        /// </summary>
        public PointF PointAtAngle(float AngleDeg)
        {
            double a = AngleDeg * Pi_180;
            return new PointF((RadiusMajor * Math.Cos(a)).ToFloat(), (RadiusMinor * Math.Sin(a)).ToFloat()).Rotate(PointF.Empty, FociAngleDeg).Add(MiddleCenter);
        }
        /// <summary>
        /// Undoes the shift and rotation and divides by the radii, so a point on the ellipse gives
        /// back the parametric angle used by PointAtAngle.
        /// </summary>
        public float AngleDegOfPoint(PointF ptF)
        {
            var p = ptF.Subtract(MiddleCenter).Rotate(PointF.Empty, -FociAngleDeg);
            return new PointF(p.X / RadiusMajor, p.Y / RadiusMinor).ToPointPolarF().AlphaDeg;
        }
        /// <summary>
        /// Returns the unrotated-frame gradient 2x/a², 2y/b² turned with the axis, with no centre
        /// added. Example: a circle of radius 2 at 0° gives (1,0).
        /// </summary>
        public PointF PointNormalAtAngle(float AngleDeg)
        {
            double a = AngleDeg * Pi_180;
            var r = RadiusMinor;
            double x = RadiusMajor * Math.Cos(a), y = r * Math.Sin(a);
            return new PointF((2d * x / (RadiusMajor * RadiusMajor)).ToFloat(), (2d * y / (r * r)).ToFloat()).Rotate(FociAngleDeg);
        }
        /// <summary>
        /// With NormalizeDirection the normal is scaled to length Normalization; otherwise it is
        /// simply multiplied by it.
        /// </summary>
        public PointF PointNormalAtAngle(float AngleDeg, bool NormalizeDirection, float Normalization)
        {
            var pt = PointNormalAtAngle(AngleDeg);
            if (NormalizeDirection) pt = pt.NormSqrTo(Normalization); else pt = pt.Multiply(Normalization);
            return pt;
        }

        /// <summary>
        /// Solves the implicit equation for dy at the given dx. It returns one tangent point when
        /// the discriminant is near zero, none when the discriminant is negative, and otherwise the
        /// larger-y root first. Example: a circle of radius 5 at the origin with X = 3 gives y = 4
        /// and −4.
        /// </summary>
        public PointF[] PointsAtX(float X)
        {
            var Middle = MiddleCenter;
            var ell = EllipseRotated;
            double dx = X - Middle.X;
            double dq = ell.Bxy * ell.Bxy * dx * dx - 4d * ell.Cy2 * (ell.Ax2 * dx * dx - 1d);
            if (Math.Abs(dq) <= EpsZero) return new PointF[] { new PointF(X, (Middle.Y - 0.5 * ell.Bxy * dx / ell.Cy2).ToFloat()) };
            else if (dq < 0d) return new PointF[0];
            else
            {
                double dqr = Math.Sqrt(dq);
                return new PointF[]
                {
                    new PointF(X, (Middle.Y + 0.5 * (-ell.Bxy * dx + dqr) / ell.Cy2).ToFloat()),
                    new PointF(X, (Middle.Y + 0.5 * (-ell.Bxy * dx - dqr) / ell.Cy2).ToFloat()),
                };
            }
        }
        /// <summary>
        /// This mirrors PointsAtX with the roles of x and y swapped; the larger-x root comes first.
        /// </summary>
        public PointF[] PointsAtY(float Y)
        {
            var Middle = MiddleCenter;
            var ell = EllipseRotated;
            double dy = Y - Middle.Y;
            double dq = ell.Bxy * ell.Bxy * dy * dy - 4d * ell.Ax2 * (ell.Cy2 * dy * dy - 1d);
            if (Math.Abs(dq) <= EpsZero) return new PointF[] { new PointF((Middle.X - 0.5 * ell.Bxy * dy / ell.Ax2).ToFloat(), Y) };
            else if (dq < 0d) return new PointF[0];
            else
            {
                double dqr = Math.Sqrt(dq);
                return new PointF[]
                {
                    new PointF((Middle.X + 0.5 * (-ell.Bxy * dy + dqr) / ell.Ax2).ToFloat(), Y),
                    new PointF((Middle.X + 0.5 * (-ell.Bxy * dy - dqr) / ell.Ax2).ToFloat(), Y),
                };
            }
        }
        /// <summary>
        /// With q = 4·Ax2·Cy2 − Bxy², the extreme x offset is √(4·Cy2/q). Example: a circle of
        /// radius 5 gives q = 4/625 and offset 5. A q near zero means no closed ellipse, and the
        /// result is null.
        /// </summary>
        public PointF[] PointsLeftRightMax
        {
            get
            {
                var Middle = MiddleCenter;
                var ell = EllipseRotated;
                double q = 4d * ell.Ax2 * ell.Cy2 - ell.Bxy * ell.Bxy;
                if (Math.Abs(q) <= EpsZero) return null;
                double x = Math.Sqrt((4d * ell.Cy2 / q));
                return new PointF[]
                {
                    new PointF((Middle.X - x).ToFloat(), (Middle.Y - ell.Bxy * x / (2d * ell.Cy2)).ToFloat()),
                    new PointF((Middle.X + x).ToFloat(), (Middle.Y + ell.Bxy * x / (2d * ell.Cy2)).ToFloat()),
                };
            }
        }
        /// <summary>
        /// The extreme y offset is √(4·Ax2/q), and the same null case applies as for
        /// PointsLeftRightMax.
        /// </summary>
        public PointF[] PointsTopBottomMax
        {
            get
            {
                var Middle = MiddleCenter;
                var ell = EllipseRotated;
                double q = 4d * ell.Ax2 * ell.Cy2 - ell.Bxy * ell.Bxy;
                if (Math.Abs(q) <= EpsZero) return null;
                double y = Math.Sqrt((4d * ell.Ax2 / q));
                return new PointF[]
                {
                    new PointF((Middle.X - ell.Bxy * y / (2d * ell.Ax2)).ToFloat(), (Middle.Y - y).ToFloat()),
                    new PointF((Middle.X + ell.Bxy * y / (2d * ell.Ax2)).ToFloat(), (Middle.Y + y).ToFloat()),
                };
            }
        }

        /// <summary>
        /// Holds the general-conic form from EllipseRotatedShifted together with the radii, centre
        /// and angle.
        /// </summary>
        public struct DataRotatedShifted
        {
            public double RadiusMajor;
            public double RadiusMinor;
            public double FociAngleDeg;
            public double x;
            public double y;
            public double Ax2;
            public double Bxy;
            public double Cy2;
            public double Dx;
            public double Ey;
            public double F;
            public double Offset(PointF pt) => Offset(pt.X, pt.Y);
            /// <summary>
            /// Evaluates to 0 on the curve, −1 at the centre, negative inside and positive outside.
            /// </summary>
            public double Offset(double x, double y) => Ax2 * x * x + Bxy * x * y + Cy2 * y * y + Dx * x + Ey * y + F;
        }
        /// <summary>
        /// Holds the origin-centred coefficients from EllipseRotated and the two radii.
        /// </summary>
        public struct DataRotated
        {
            public double RadiusMajor;
            public double RadiusMinor;
            public double Ax2;
            public double Bxy;
            public double Cy2;
        }

        /// <summary>
        /// The foci are the only position and orientation state; their middle is the centre.
        /// </summary>
        public PointF Focus1, Focus2;
        /// <summary>
        /// RadiusMajor is the semi-major axis. The angles are parametric degrees measured from the
        /// major axis, and a negative sweep runs backwards.
        /// </summary>
        public float RadiusMajor, StartAngleDeg, SweepAngleDeg;

        public object Clone() => new EllipticalArcF(this);
        /// <summary>
        /// Orders by Focus1, Focus2, RadiusMajor, start angle and then sweep. Any object that is
        /// not an EllipticalArcF, null included, compares as −1.
        /// </summary>
        public int CompareTo(object obj) { if (!(obj is EllipticalArcF)) return -1; EllipticalArcF x = (EllipticalArcF)obj; int c = 0; if ((c = Focus1.CompareTo(x.Focus1)) != 0) return c; if ((c = Focus2.CompareTo(x.Focus2)) != 0) return c; if ((c = RadiusMajor.CompareTo(x.RadiusMajor)) != 0) return c; if ((c = StartAngleDeg.CompareTo(x.StartAngleDeg)) != 0) return c; else return SweepAngleDeg.CompareTo(x.SweepAngleDeg); }
        public override string ToString() { return "[" + Focus1 + ", " + Focus2 + ".Rmajor = " + RadiusMajor + ".Rminor = " + RadiusMinor + " { α0 = " + StartAngleDeg + "° , α = " + SweepAngleDeg + "°]"; }

        /// <summary>
        /// Multiplying by this converts degrees to radians; dividing converts radians back to
        /// degrees.
        /// </summary>
        private static float Pi_180 = 0.017453292f;
        /// <summary>
        /// Discriminants with an absolute value up to this size count as zero in PointsAtX,
        /// PointsAtY and the extremum properties.
        /// </summary>
        private static readonly double EpsZero = Numerics.PhysicalConstants.DoubleEps * 100d;
    }
}
