using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// An affine coordinate system in the plane: a point p of the system lies at
    /// <see cref="Vector0"/> + p.X * <see cref="VectorX"/> + p.Y * <see cref="VectorY"/> of the
    /// original (org) coordinates. <see cref="ToOrg(PointF)"/> maps system to original coordinates,
    /// <see cref="FromOrg(PointF)"/> back. The modifying methods change the system in place and raise
    /// <see cref="DataChangedChanged"/>.
    /// </summary>
    public class CoordinateSystemF : ICloneable
    {
        PointF Vector0_ = System.Drawing.PointF.Empty;
        PointF VectorX_ = new PointF(1f, 0f);
        PointF VectorY_ = new PointF(0f, 1f);

        /// <summary>The identity.</summary>
        public CoordinateSystemF()
        {
        }

        public CoordinateSystemF(CoordinateSystemF From)
        {
            Vector0_ = From.Vector0_;
            VectorX_ = From.VectorX_;
            VectorY_ = From.VectorY_;
        }

        /// <summary>System with origin <paramref name="Vector0"/> and the two axis vectors.</summary>
        public CoordinateSystemF(PointF Vector0, PointF VectorX, PointF VectorY)
        {
            Vector0_ = Vector0;
            VectorX_ = VectorX;
            VectorY_ = VectorY;
        }

        /// <summary>System at the origin with the two axis vectors.</summary>
        public CoordinateSystemF(PointF VectorX, PointF VectorY) : this(System.Drawing.PointF.Empty, VectorX, VectorY)
        {
        }

        /// <summary>System at the origin whose axes are stretched by <paramref name="StretchFactor"/> and turned by <paramref name="AngleDeg"/>.</summary>
        public CoordinateSystemF(PointF StretchFactor, float AngleDeg) : this(StretchFactor, AngleDeg, System.Drawing.PointF.Empty)
        {
        }

        /// <summary>System at <paramref name="Vector0"/> whose axes are stretched by <paramref name="StretchFactor"/> and turned by <paramref name="AngleDeg"/>.</summary>
        public CoordinateSystemF(PointF StretchFactor, float AngleDeg, PointF Vector0)
        {
            double a = AngleDeg * Math.PI / 180, c = Math.Cos(a), s = Math.Sin(a);
            Vector0_ = Vector0;
            VectorX_ = new PointF((float)(StretchFactor.X * c), (float)(StretchFactor.X * s));
            VectorY_ = new PointF((float)(-StretchFactor.Y * s), (float)(StretchFactor.Y * c));
        }

        #region Data

        /// <summary>Origin of the system in original coordinates.</summary>
        public PointF Vector0 { get { return Vector0_; } set { Vector0_ = value; OnDataChanged(); } }

        /// <summary>The origin of the system in original coordinates (<see cref="Vector0"/>).</summary>
        public PointF Origin { get { return Vector0_; } }

        /// <summary>X axis (unit step of the system) in original coordinates.</summary>
        public PointF VectorX { get { return VectorX_; } set { VectorX_ = value; OnDataChanged(); } }

        /// <summary>Y axis (unit step of the system) in original coordinates.</summary>
        public PointF VectorY { get { return VectorY_; } set { VectorY_ = value; OnDataChanged(); } }

        /// <summary>Raised whenever the system changes.</summary>
        public event EventHandler DataChangedChanged;

        protected virtual void OnDataChanged() { DataChangedChanged?.Invoke(this, EventArgs.Empty); }

        double Det { get { return (double)VectorX_.X * VectorY_.Y - (double)VectorY_.X * VectorX_.Y; } }

        /// <summary>True if the system can be inverted and holds no NaN or infinite value.</summary>
        public bool IsRegular
        {
            get
            {
                double d = Det;
                return d != 0 && !double.IsNaN(d) && !double.IsInfinity(d) && Vector0_.IsRegular() && VectorX_.IsRegular() && VectorY_.IsRegular();
            }
        }

        /// <summary>Lengths of the two axis vectors: the stretching of the system axes.</summary>
        public PointF StretchFactorSystem { get { return new PointF(Length(VectorX_.X, VectorX_.Y), Length(VectorY_.X, VectorY_.Y)); } }

        /// <summary>Stretching along the original axes (the lengths of the rows of the axis matrix).</summary>
        public PointF StretchFactorOrigin { get { return new PointF(Length(VectorX_.X, VectorY_.X), Length(VectorX_.Y, VectorY_.Y)); } }

        static float Length(float x, float y) { return (float)Math.Sqrt((double)x * x + (double)y * y); }

        /// <summary>Angle (deg) of the X axis against the original X axis.</summary>
        public float AngleDegX { get { return (float)(Math.Atan2(VectorX_.Y, VectorX_.X) * 180 / Math.PI); } }

        /// <summary>The mapping system to original as matrix (for <see cref="Graphics.Transform"/>).</summary>
        public Matrix Matrix { get { return new Matrix(VectorX_.X, VectorX_.Y, VectorY_.X, VectorY_.Y, Vector0_.X, Vector0_.Y); } }

        /// <summary>Equal within <paramref name="Eps"/> in every component.</summary>
        public bool SameAs(CoordinateSystemF cs, float Eps)
        {
            if (cs == null) return false;
            Func<PointF, PointF, bool> same = (p1, p2) => Math.Abs(p1.X - p2.X) <= Eps && Math.Abs(p1.Y - p2.Y) <= Eps;
            return same(Vector0_, cs.Vector0_) && same(VectorX_, cs.VectorX_) && same(VectorY_, cs.VectorY_);
        }

        /// <summary>Equal within 1E-6 in every component.</summary>
        public bool SameAs(CoordinateSystemF cs) { return SameAs(cs, 1E-6f); }

        #endregion

        #region Mapping

        /// <summary>System to original coordinates.</summary>
        public PointF ToOrg(PointF pt) { return new PointF(Vector0_.X + pt.X * VectorX_.X + pt.Y * VectorY_.X, Vector0_.Y + pt.X * VectorX_.Y + pt.Y * VectorY_.Y); }

        public PointF[] ToOrg(PointF[] pts) { return pts.Convert(ptx => ToOrg(ptx)); }

        /// <summary>Original to system coordinates.</summary>
        public PointF FromOrg(PointF pt)
        {
            double d = Det, x = pt.X - Vector0_.X, y = pt.Y - Vector0_.Y;
            return new PointF((float)((x * VectorY_.Y - y * VectorY_.X) / d), (float)((y * VectorX_.X - x * VectorX_.Y) / d));
        }

        public PointF[] FromOrg(PointF[] pts) { return pts.Convert(ptx => FromOrg(ptx)); }

        /// <summary>The smallest rectangle (original coordinates) holding the mapped corners of the system rectangle.</summary>
        public RectangleF ToOrgEnvelope(RectangleF rec) { return ToOrg(rec.Points()).ToRectangleEnvelope(); }

        /// <summary>The smallest rectangle (system coordinates) holding the mapped corners of the original rectangle.</summary>
        public RectangleF FromOrgEnvelope(RectangleF rec) { return FromOrg(rec.Points()).ToRectangleEnvelope(); }

        /// <summary>The system mapping original to system coordinates.</summary>
        public CoordinateSystemF Inverse
        {
            get
            {
                double d = Det;
                var vx = new PointF((float)(VectorY_.Y / d), (float)(-VectorX_.Y / d));
                var vy = new PointF((float)(-VectorY_.X / d), (float)(VectorX_.X / d));
                var inv = new CoordinateSystemF(System.Drawing.PointF.Empty, vx, vy);
                PointF v0 = inv.ToOrg(Vector0_);
                inv.Vector0_ = new PointF(-v0.X, -v0.Y);
                return inv;
            }
        }

        /// <summary>The system first mapping by <paramref name="cs"/>, then by this: ToOrg(p) = this.ToOrg(cs.ToOrg(p)).</summary>
        public CoordinateSystemF Composite(CoordinateSystemF cs)
        {
            return new CoordinateSystemF(ToOrg(cs.Vector0_),
                new PointF(cs.VectorX_.X * VectorX_.X + cs.VectorX_.Y * VectorY_.X, cs.VectorX_.X * VectorX_.Y + cs.VectorX_.Y * VectorY_.Y),
                new PointF(cs.VectorY_.X * VectorX_.X + cs.VectorY_.Y * VectorY_.X, cs.VectorY_.X * VectorX_.Y + cs.VectorY_.Y * VectorY_.Y));
        }

        /// <summary>The system X for which X.Composite(<paramref name="cs"/>) equals this one.</summary>
        public CoordinateSystemF Decomposite(CoordinateSystemF cs) { return Composite(cs.Inverse); }

        #endregion

        #region Modification

        void Assign(CoordinateSystemF cs)
        {
            Vector0_ = cs.Vector0_;
            VectorX_ = cs.VectorX_;
            VectorY_ = cs.VectorY_;
            OnDataChanged();
        }

        /// <summary>Moves the system by <paramref name="Shift"/> in original coordinates.</summary>
        public void ShiftOrg(PointF Shift) { Vector0_ = new PointF(Vector0_.X + Shift.X, Vector0_.Y + Shift.Y); OnDataChanged(); }

        /// <summary>Moves the system by <paramref name="Shift"/> in its own coordinates: ToOrg(p) becomes the former ToOrg(p + Shift).</summary>
        public void ShiftSystem(PointF Shift) { Vector0_ = ToOrg(Shift); OnDataChanged(); }

        /// <summary>Stretches the original coordinates: ToOrg(p) becomes the former ToOrg(p) times <paramref name="StretchFactor"/>.</summary>
        public void StretchOrigin(PointF StretchFactor)
        {
            Func<PointF, PointF> f = p => new PointF(p.X * StretchFactor.X, p.Y * StretchFactor.Y);
            Vector0_ = f(Vector0_); VectorX_ = f(VectorX_); VectorY_ = f(VectorY_);
            OnDataChanged();
        }

        /// <summary>Stretches the system axes: ToOrg(p) becomes the former ToOrg(p times <paramref name="StretchFactor"/>).</summary>
        public void StretchSystem(PointF StretchFactor)
        {
            VectorX_ = new PointF(VectorX_.X * StretchFactor.X, VectorX_.Y * StretchFactor.X);
            VectorY_ = new PointF(VectorY_.X * StretchFactor.Y, VectorY_.Y * StretchFactor.Y);
            OnDataChanged();
        }

        /// <summary>Stretches the system axes about the system point <paramref name="Center"/>, which keeps its place.</summary>
        public void StretchSystem(PointF StretchFactor, PointF Center)
        {
            PointF org = ToOrg(Center);
            StretchSystem(StretchFactor);
            PointF moved = ToOrg(Center);
            ShiftOrg(new PointF(org.X - moved.X, org.Y - moved.Y));
        }

        /// <summary>Turns the system axes by <paramref name="AngleDeg"/> about the system origin.</summary>
        public void RotateSystem(float AngleDeg)
        {
            double a = AngleDeg * Math.PI / 180, c = Math.Cos(a), s = Math.Sin(a);
            Func<PointF, PointF> r = p => new PointF((float)(p.X * c - p.Y * s), (float)(p.X * s + p.Y * c));
            VectorX_ = r(VectorX_); VectorY_ = r(VectorY_);
            OnDataChanged();
        }

        /// <summary>Turns the system by <paramref name="AngleDeg"/> about the original point <paramref name="Center"/>, which keeps its place.</summary>
        public void RotateAt(float AngleDeg, PointF Center)
        {
            var rot = new CoordinateSystemF(new PointF(1f, 1f), AngleDeg, Center).Composite(new CoordinateSystemF { Vector0_ = new PointF(-Center.X, -Center.Y) });
            Assign(rot.Composite(this));
        }

        /// <summary>Turns the system axes by <paramref name="AngleDeg"/> about the system point <paramref name="Center"/>, which keeps its place.</summary>
        public void RotateSystemAt(float AngleDeg, PointF Center) { RotateAt(AngleDeg, ToOrg(Center)); }

        #endregion

        #region Fitting

        /// <summary>
        /// The orthonormal system whose Y axis runs through <paramref name="PointsVertical"/> and whose
        /// X axis runs through <paramref name="PointsHorizontal"/> (least squares), turned by <paramref name="AngleDeg"/>.
        /// </summary>
        public static CoordinateSystemF OrthonormalFromAxes(PointF[] PointsVertical, PointF[] PointsHorizontal, float AngleDeg)
        {
            double a = AngleDeg * Math.PI / 180, c = Math.Cos(a), s = Math.Sin(a);
            PointF ch = Centroid(PointsHorizontal), cv = Centroid(PointsVertical);
            // X axis through ch with direction (c, s); Y axis through cv with direction (-s, c).
            // Origin: ch + t (c, s) with (origin - cv) . (c, s) = 0.
            double t = (cv.X - ch.X) * c + (cv.Y - ch.Y) * s;
            var origin = new PointF((float)(ch.X + t * c), (float)(ch.Y + t * s));
            if (PointsHorizontal.LengthSafe() == 0) origin = cv;
            else if (PointsVertical.LengthSafe() == 0) origin = ch;
            return new CoordinateSystemF(new PointF(1f, 1f), AngleDeg, origin);
        }

        /// <summary>As <see cref="OrthonormalFromAxes(PointF[], PointF[], float)"/>, with the angle fitted to both point sets.</summary>
        public static CoordinateSystemF OrthonormalFromAxes(PointF[] PointsVertical, PointF[] PointsHorizontal)
        {
            // Angles of the horizontal line (slope dy/dx) and of the vertical line (slope dx/dy, turned by -90 degree).
            double sum = 0; int n = 0;
            if (PointsHorizontal.LengthSafe() > 1) { sum += Math.Atan(Slope(PointsHorizontal, false)); n++; }
            if (PointsVertical.LengthSafe() > 1) { sum += -Math.Atan(Slope(PointsVertical, true)); n++; }
            float angle = n == 0 ? 0f : (float)(sum / n * 180 / Math.PI);
            return OrthonormalFromAxes(PointsVertical, PointsHorizontal, angle);
        }

        static PointF Centroid(PointF[] pts)
        {
            if (pts.LengthSafe() == 0) return System.Drawing.PointF.Empty;
            double x = 0, y = 0;
            foreach (PointF p in pts) { x += p.X; y += p.Y; }
            return new PointF((float)(x / pts.Length), (float)(y / pts.Length));
        }

        /// <summary>Least-squares slope dy/dx, or dx/dy when <paramref name="Swap"/>.</summary>
        static double Slope(PointF[] pts, bool Swap)
        {
            PointF cm = Centroid(pts);
            double sxy = 0, sxx = 0;
            foreach (PointF p in pts)
            {
                double u = Swap ? p.Y - cm.Y : p.X - cm.X, v = Swap ? p.X - cm.X : p.Y - cm.Y;
                sxy += u * v; sxx += u * u;
            }
            return sxx == 0 ? 0 : sxy / sxx;
        }

        /// <summary>Mean absolute distances of the points from the system axes: X from the Y axis for <paramref name="PointsYAxis"/>, Y from the X axis for <paramref name="PointsXAxis"/>; NaN without points.</summary>
        public PointF OffsetAxesAbsAve(PointF[] PointsXAxis, PointF[] PointsYAxis)
        {
            double y = 0, x = 0;
            foreach (PointF p in PointsXAxis ?? new PointF[0]) y += Math.Abs(FromOrg(p).Y);
            foreach (PointF p in PointsYAxis ?? new PointF[0]) x += Math.Abs(FromOrg(p).X);
            return new PointF(PointsYAxis.LengthSafe() > 0 ? (float)(x / PointsYAxis.Length) : float.NaN, PointsXAxis.LengthSafe() > 0 ? (float)(y / PointsXAxis.Length) : float.NaN);
        }

        /// <summary>System mapping pixels of the resolution <paramref name="ResolutionTo"/> to pixels of <paramref name="ResolutionFrom"/>.</summary>
        public static CoordinateSystemF OrthonormalResolutionTransition(PointF ResolutionFrom, PointF ResolutionTo)
        {
            return new CoordinateSystemF(new PointF(ResolutionFrom.X / ResolutionTo.X, ResolutionFrom.Y / ResolutionTo.Y), 0f);
        }

        #endregion

        public virtual object Clone() { return new CoordinateSystemF(this); }

        public override string ToString() { return "Vector0=" + Vector0_.ToString() + ".VectorX=" + VectorX_.ToString() + ".VectorY=" + VectorY_.ToString(); }
    }
}
