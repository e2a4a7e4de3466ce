using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A line between two points with float coordinates; the float twin of <see cref="LineDbl"/>,
    /// whose geometry it uses.
    /// </summary>
    public class LineF : IRecurSerializable, ICloneable
    {
        /// <summary>Start point.</summary>
        public PointF p1;
        /// <summary>End point.</summary>
        public PointF p2;

        /// <summary>Gets an empty LineF.</summary>
        public static LineF Empty { get { return new LineF(PointF.Empty, PointF.Empty); } }

        /// <summary>For deserialization: an empty line.</summary>
        public LineF() : this(PointF.Empty, PointF.Empty)
        {
        }

        public LineF(PointF p1, PointF p2)
        {
            this.p1 = p1;
            this.p2 = p2;
        }

        /// <summary>Line from the origin to p2.</summary>
        public LineF(PointF p2) : this(PointF.Empty, p2)
        {
        }

        /// <summary>Line from the first to the second point of an array of two points.</summary>
        public LineF(PointF[] p1_2)
        {
            if (p1_2.LengthSafe() != 2)
                throw new Exception("LineF.ctor: Point array length = " + p1_2.LengthSafe() + " != 2.");
            p1 = p1_2[0];
            p2 = p1_2[1];
        }

        /// <summary>
        /// Line of the given length, centred at the polar point <paramref name="Foot"/> and normal
        /// to the direction from the origin to it (the Hesse normal form: the foot of the
        /// perpendicular from the origin).
        /// </summary>
        public LineF(PointPolarF Foot, float Length)
        {
            PointF foot = Foot.PointF;
            PointF dir = new PointPolarF(Foot.AlphaDeg + 90f, 0.5f * Length).PointF;
            p1 = new PointF(foot.X - dir.X, foot.Y - dir.Y);
            p2 = new PointF(foot.X + dir.X, foot.Y + dir.Y);
        }

        public static implicit operator LineDbl(LineF Line) { return new LineDbl(Line.p1, Line.p2); }

        static PointF ToPointF(PointDbl pt) { return new PointF((float)pt.X, (float)pt.Y); }

        public object Clone() { return new LineF(p1, p2); }

        public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddPointF(prefix + 1.ToString(), p1);
            info.AddPointF(prefix + 2.ToString(), p2);
        }

        public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            p1 = info.GetPointF(prefix + 1.ToString());
            p2 = info.GetPointF(prefix + 2.ToString());
        }

        public override string ToString() { return "{" + p1.ToString() + ", " + p2.ToString() + "}"; }

        /// <summary>Length of the line.</summary>
        public float Length { get { return (float)Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y)); } }

        public bool IsPointAtLeft(PointF pt) { return ((LineDbl)this).IsPointAtLeft(pt); }

        public bool IsPointAtRight(PointF pt) { return ((LineDbl)this).IsPointAtRight(pt); }

        /// <summary>Vector from the nearest point on the (infinite) line to pt.</summary>
        public PointF Distance(PointF pt) { return ToPointF(((LineDbl)this).Distance(pt)); }

        /// <summary>Intersection of the two (infinite) lines.</summary>
        public PointF IntersectionWithLine(LineF li) { return ToPointF(((LineDbl)this).IntersectionWithLine(li)); }

        /// <summary>The line moved parallel so that it starts at pt.</summary>
        public LineF ShiftTo(PointF pt) { return new LineF(pt, new PointF(p2.X - p1.X + pt.X, p2.Y - p1.Y + pt.Y)); }

        /// <summary>Reverses the direction.</summary>
        public LineF Flip() { return new LineF(p2, p1); }

        /// <summary>
        /// The (infinite) line cut by the border of the rectangle: its two crossings with the
        /// border; an empty line when it misses the rectangle.
        /// </summary>
        public LineF ProjectToRectangle(RectangleF rec)
        {
            double dx = p2.X - p1.X, dy = p2.Y - p1.Y;
            double tMin = double.NegativeInfinity, tMax = double.PositiveInfinity;
            if (!Clip(dx, rec.Left - p1.X, rec.Right - p1.X, ref tMin, ref tMax) ||
                !Clip(dy, rec.Top - p1.Y, rec.Bottom - p1.Y, ref tMin, ref tMax) ||
                double.IsInfinity(tMin) || double.IsInfinity(tMax))
                return Empty;
            return new LineF(new PointF((float)(p1.X + tMin * dx), (float)(p1.Y + tMin * dy)),
                             new PointF((float)(p1.X + tMax * dx), (float)(p1.Y + tMax * dy)));
        }

        static bool Clip(double d, double lo, double hi, ref double tMin, ref double tMax)
        {
            if (d == 0)
                return lo <= 0 && hi >= 0;
            double t1 = lo / d, t2 = hi / d;
            if (t1 > t2) { double t = t1; t1 = t2; t2 = t; }
            tMin = Math.Max(tMin, t1);
            tMax = Math.Min(tMax, t2);
            return tMin <= tMax;
        }

        /// <summary>
        /// The same line with its points in a fixed order (the smaller X first, then the smaller
        /// Y), so that a line and its flipped copy give the same result.
        /// </summary>
        public static LineF LineNormalized(LineF Line)
        {
            if (Line == null) return null;
            if (Line.p1.X < Line.p2.X || (Line.p1.X == Line.p2.X && Line.p1.Y <= Line.p2.Y))
                return new LineF(Line.p1, Line.p2);
            return Line.Flip();
        }

        /// <summary>
        /// Angle (deg) of the normal from the origin to the (infinite) line (Hesse normal form).
        /// </summary>
        public float PolarReferenceThetaDeg { get { return new PointPolarF(Foot).AlphaDeg; } }

        /// <summary>
        /// Distance of the (infinite) line from the origin (Hesse normal form).
        /// </summary>
        public float PolarReferenceR { get { return new PointPolarF(Foot).R; } }

        PointF Foot { get { PointF d = Distance(PointF.Empty); return new PointF(-d.X, -d.Y); } }
    }
}
