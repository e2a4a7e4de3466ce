using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A triangle with float corners; its geometry is that of a <see cref="PolygonF"/> of three points.
    /// </summary>
    public class TriangleF
    {
        readonly PolygonF Polygon_;

        public TriangleF(PointF p1, PointF p2, PointF p3) : this(p1, p2, p3, true)
        {
        }

        public TriangleF(PointF p1, PointF p2, PointF p3, bool Closed)
        {
            Polygon_ = new PolygonF(Closed, p1, p2, p3);
        }

        public TriangleF(PointF[] Points)
        {
            if (Points.LengthSafe() != 3)
                throw new Exception("TriangleF.ctor: Point array length = " + Points.LengthSafe() + " != 3.");
            Polygon_ = new PolygonF(true, Points);
        }

        TriangleF(PolygonF Polygon) { Polygon_ = Polygon; }

        public PointF[] Points { get { return Polygon_.Points; } }

        public ArrayReadOnlyScalar<LineF> Lines { get { return Polygon_.Lines; } }

        /// <summary>Area of the triangle (half the absolute cross product of two sides).</summary>
        public float Area
        {
            get
            {
                PointF[] p = Polygon_.Points;
                return Math.Abs(((p[1].X - p[0].X) * (p[2].Y - p[0].Y) - (p[2].X - p[0].X) * (p[1].Y - p[0].Y)) * 0.5f);
            }
        }

        public TriangleF Rotate(PointF RotCenter, float RotAngleDeg) { return new TriangleF(Polygon_.Rotate(RotCenter, RotAngleDeg)); }

        public TriangleF MoveBy(PointF ptDiff) { return new TriangleF(Polygon_.MoveBy(ptDiff)); }
    }
}
