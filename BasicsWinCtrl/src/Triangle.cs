using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A triangle with integer corners (kept in float while it is moved and turned); the int twin of <see cref="TriangleF"/>.
    /// </summary>
    public class Triangle
    {
        readonly PointF[] Corners_;

        Triangle(PointF[] Corners) { Corners_ = Corners; }

        /// <summary>
        /// The triangle with the side lengths a = BC, b = CA, c = AB: A at the origin, B on the
        /// positive X axis, C above the base (towards negative Y, the top of the screen).
        /// </summary>
        public static Triangle From_a_b_c(float a, float b, float c)
        {
            float cx = (b * b + c * c - a * a) / (2 * c);
            float cy = (float)Math.Sqrt(Math.Max(0, b * b - cx * cx));
            return new Triangle(new PointF[] { new PointF(0, 0), new PointF(c, 0), new PointF(cx, -cy) });
        }

        /// <summary>Corners rounded to whole pixels.</summary>
        public Point[] Points { get { return Corners_.Convert(ptx => new Point((int)Math.Round(ptx.X), (int)Math.Round(ptx.Y))); } }

        /// <summary>The three sides, the last from the third corner back to the first.</summary>
        public ArrayReadOnlyScalar<Line> Lines
        {
            get
            {
                Point[] p = Points;
                return new Line[] { new Line(p[0], p[1]), new Line(p[1], p[2]), new Line(p[2], p[0]) };
            }
        }

        /// <summary>Centre of the inscribed circle (the corners weighted by the opposite side lengths).</summary>
        PointF InnerCircleMidPoint
        {
            get
            {
                PointF A = Corners_[0], B = Corners_[1], C = Corners_[2];
                float a = Distance(B, C), b = Distance(C, A), c = Distance(A, B), s = a + b + c;
                return new PointF((a * A.X + b * B.X + c * C.X) / s, (a * A.Y + b * B.Y + c * C.Y) / s);
            }
        }

        static float Distance(PointF p1, PointF p2) { return (float)Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y)); }

        /// <summary>The triangle moved so that the centre of its inscribed circle lies at <paramref name="Center"/>.</summary>
        public Triangle MoveInnerCircleMidPoint(PointF Center)
        {
            PointF m = InnerCircleMidPoint;
            return new Triangle(Corners_.Convert(ptx => new PointF(ptx.X + Center.X - m.X, ptx.Y + Center.Y - m.Y)));
        }

        /// <summary>The triangle turned about <paramref name="RotCenter"/> by the angle (degrees).</summary>
        public Triangle Rotate(PointF RotCenter, float RotAngleDeg)
        {
            double rad = RotAngleDeg * Math.PI / 180, cos = Math.Cos(rad), sin = Math.Sin(rad);
            return new Triangle(Corners_.Convert(ptx => new PointF(
                (float)(RotCenter.X + (ptx.X - RotCenter.X) * cos - (ptx.Y - RotCenter.Y) * sin),
                (float)(RotCenter.Y + (ptx.X - RotCenter.X) * sin + (ptx.Y - RotCenter.Y) * cos))));
        }

        /// <summary>Outline with corners rounded by <paramref name="Radius"/> (as <see cref="PolygonF.PathRoundPolygon"/>).</summary>
        public GraphicsPath PathRoundTriangle(float Radius) { return new PolygonF(true, Corners_).PathRoundPolygon(Radius); }
    }
}
