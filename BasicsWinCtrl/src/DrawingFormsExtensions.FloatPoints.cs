using System;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    public static partial class DrawingFormsExtensions
    {
        // ---------------- PointF, the float twins of the Point methods

        public static PointPolarF ToPointPolarF(this PointF pt) { return new PointPolarF(pt); }

        /// <summary>Rounded to whole pixels.</summary>
        public static Point ToPoint(this PointF pt) { return new Point(ToInt(pt.X), ToInt(pt.Y)); }

        public static PointF Negative(this PointF pt) { return new PointF(-pt.X, -pt.Y); }

        public static PointF Clone(this PointF pt) { return new PointF(pt.X, pt.Y); }

        /// <summary>The greater of |X| and |Y|.</summary>
        public static float NormMax(this PointF pt) { return Math.Max(Math.Abs(pt.X), Math.Abs(pt.Y)); }

        /// <summary>The same direction with Euclidean length <paramref name="Norm"/>.</summary>
        public static PointF NormSqrTo(this PointF pt, float Norm) { float n = pt.NormSqr(); return new PointF(pt.X * Norm / n, pt.Y * Norm / n); }

        /// <summary>The same direction with <see cref="NormMax(PointF)"/> equal to <paramref name="Norm"/>.</summary>
        public static PointF NormMaxTo(this PointF pt, float Norm) { float n = pt.NormMax(); return new PointF(pt.X * Norm / n, pt.Y * Norm / n); }

        /// <summary>Turned about the origin by the angle (degrees).</summary>
        public static PointF Rotate(this PointF pt, float RotAngleDeg) { return pt.Rotate(System.Drawing.PointF.Empty, RotAngleDeg); }

        /// <summary>Turned about <paramref name="RotCenter"/> by the angle (degrees).</summary>
        public static PointF Rotate(this PointF pt, PointF RotCenter, float RotAngleDeg)
        {
            PointPolarF pp = pt.Subtract(RotCenter).ToPointPolarF();
            pp.AlphaDeg += RotAngleDeg;
            return pp.PointF.Add(RotCenter);
        }

        /// <summary>Each point turned about <paramref name="RotCenter"/> by the angle (degrees).</summary>
        public static PointF[] Rotate(this PointF[] pts, PointF RotCenter, float RotAngleDeg) { return pts.Convert(ptx => ptx.Rotate(RotCenter, RotAngleDeg)); }

        /// <summary>The point moved into the rectangle.</summary>
        public static PointF Restrict(this PointF pt, RectangleF Enclosure)
        {
            Enclosure = Enclosure.Normalize();
            return new PointF(Math.Max(Enclosure.Left, Math.Min(Enclosure.Right, pt.X)), Math.Max(Enclosure.Top, Math.Min(Enclosure.Bottom, pt.Y)));
        }

        public static PointF Min(this PointF pt1, PointF pt2) { return new PointF(Math.Min(pt1.X, pt2.X), Math.Min(pt1.Y, pt2.Y)); }

        public static PointF Max(this PointF pt1, PointF pt2) { return new PointF(Math.Max(pt1.X, pt2.X), Math.Max(pt1.Y, pt2.Y)); }

        /// <summary>Each coordinate at least <paramref name="Value"/>.</summary>
        public static PointF Max(this PointF pt, float Value) { return new PointF(Math.Max(pt.X, Value), Math.Max(pt.Y, Value)); }

        /// <summary>Orders as <see cref="CompareTo(Point, Point)"/>: by X and then by Y, both descending.</summary>
        public static int CompareTo(this PointF pt, PointF pt_Compare)
        {
            if (pt.X < pt_Compare.X) return +1;
            else if (pt.X > pt_Compare.X) return -1;
            else if (pt.Y < pt_Compare.Y) return +1;
            else if (pt.Y > pt_Compare.Y) return -1;
            else return 0;
        }

        /// <summary>Position within the rectangle: 0 at the left or top edge, 1 at the right or bottom edge.</summary>
        public static PointF ToRelative(this PointF pt, RectangleF ScaleFrom) { return new PointF((pt.X - ScaleFrom.X) / ScaleFrom.Width, (pt.Y - ScaleFrom.Y) / ScaleFrom.Height); }

        /// <summary>The relative position (0..1) turned into a point of the rectangle; the inverse of <see cref="ToRelative(PointF, RectangleF)"/>.</summary>
        public static PointF Scale(this PointF pt, RectangleF ScaleTo) { return new PointF(ScaleTo.X + pt.X * ScaleTo.Width, ScaleTo.Y + pt.Y * ScaleTo.Height); }

        /// <summary><paramref name="Offset"/> plus the point stretched by <paramref name="Factor"/>.</summary>
        public static PointF Map(this PointF pt, PointF Offset, PointF Factor) { return new PointF(Offset.X + pt.X * Factor.X, Offset.Y + pt.Y * Factor.Y); }

        /// <summary>The inverse of <see cref="Map(PointF, PointF, PointF)"/>.</summary>
        public static PointF MapInv(this PointF pt, PointF Offset, PointF Factor) { return new PointF((pt.X - Offset.X) / Factor.X, (pt.Y - Offset.Y) / Factor.Y); }

        /// <summary>Neither coordinate NaN or infinite.</summary>
        public static bool IsRegular(this PointF pt) { return !float.IsNaN(pt.X) && !float.IsNaN(pt.Y) && !float.IsInfinity(pt.X) && !float.IsInfinity(pt.Y); }

        /// <summary>Regular and not (0, 0).</summary>
        public static bool IsRegularAndNonEmpty(this PointF pt) { return pt.IsRegular() && !pt.IsEmpty; }

        /// <summary>Both coordinates nearly 0.</summary>
        public static bool IsNearEmpty(this PointF pt) { return Math.Abs(pt.X) < 1E-6f && Math.Abs(pt.Y) < 1E-6f; }

        /// <summary>Equal coordinates within a relative 1E-6.</summary>
        public static bool SameAs(this PointF pt1, PointF pt2) { return SameAs(pt1.X, pt2.X) && SameAs(pt1.Y, pt2.Y); }

        static bool SameAs(float f1, float f2) { return f1 == f2 || Math.Abs(f1 - f2) <= 1E-6f * Math.Max(1f, Math.Max(Math.Abs(f1), Math.Abs(f2))); }

        /// <summary>The coordinates as an array { X, Y }.</summary>
        public static double[] XY(this PointF pt) { return new double[] { pt.X, pt.Y }; }

        /// <summary>(1/X, 1/Y).</summary>
        public static PointF ToReciprocal(this PointF pt) { return new PointF(1f / pt.X, 1f / pt.Y); }

        /// <summary>X and Y exchanged.</summary>
        public static PointF Flip(this PointF pt) { return new PointF(pt.Y, pt.X); }

        public static PointF ToSI(this PointF pt, IUnitCast UnitCast) { return new PointF((float)UnitCast.ToSI(pt.X), (float)UnitCast.ToSI(pt.Y)); }

        public static PointF FromSI(this PointF pt, IUnitCast UnitCast) { return new PointF((float)UnitCast.FromSI(pt.X), (float)UnitCast.FromSI(pt.Y)); }

        // ---------------- PointF[]

        /// <summary>The smallest rectangle holding all points; empty for no points.</summary>
        public static RectangleF ToRectangleEnvelope(this PointF[] pts)
        {
            if (pts.LengthSafe() == 0) return RectangleF.Empty;
            float xmin = pts[0].X, xmax = pts[0].X, ymin = pts[0].Y, ymax = pts[0].Y;
            for (int i = 1; i < pts.Length; i++)
            {
                xmin = Math.Min(xmin, pts[i].X); xmax = Math.Max(xmax, pts[i].X);
                ymin = Math.Min(ymin, pts[i].Y); ymax = Math.Max(ymax, pts[i].Y);
            }
            return new RectangleF(xmin, ymin, xmax - xmin, ymax - ymin);
        }

        /// <summary>The points moved from <paramref name="From"/> to the same relative positions in <paramref name="To"/>.</summary>
        public static PointF[] ScaleTo(this PointF[] pts, RectangleF From, RectangleF To) { return pts.Convert(ptx => ptx.ToRelative(From).Scale(To)); }

        /// <summary>The points stretched so that their envelope becomes <paramref name="To"/>.</summary>
        public static PointF[] ScaleTo(this PointF[] pts, RectangleF To) { return pts.ScaleTo(pts.ToRectangleEnvelope(), To); }

        public static PointF[] ClonePoints(this PointF[] pts) { return pts == null ? null : (PointF[])pts.Clone(); }

        // ---------------- sizes, rectangles

        /// <summary>Width divided by height.</summary>
        public static float AspectRatio(this Size sz) { return (float)sz.Width / sz.Height; }

        public static int Area(this Size sz) { return sz.Width * sz.Height; }

        public static float Area(this SizeF sz) { return sz.Width * sz.Height; }

        /// <summary>Width and height exchanged.</summary>
        public static SizeF Flip(this SizeF sz) { return new SizeF(sz.Height, sz.Width); }

        public static Size Flip(this Size sz) { return new Size(sz.Height, sz.Width); }

        public static bool IsSquare(this Size sz) { return sz.Width == sz.Height; }

        /// <summary>The pixel size as a length (m), given the resolution (dpi) of each axis.</summary>
        public static SizeF ToLength(this Size sz, PointF ResolutionDpi)
        {
            PointF res = ResolutionDpi.FromSI(Unit.Resolution["dpm"]);
            return new SizeF(sz.Width / res.X, sz.Height / res.Y);
        }

        /// <summary>The rectangle made smaller by <paramref name="Amount"/> on every side.</summary>
        public static Rectangle Shrink(this Rectangle rec, int Amount) { return new Rectangle(rec.X + Amount, rec.Y + Amount, rec.Width - 2 * Amount, rec.Height - 2 * Amount); }

        /// <summary>The rectangle made smaller by the padding.</summary>
        public static Rectangle Shrink(this Rectangle rec, Padding Padding) { return new Rectangle(rec.X + Padding.Left, rec.Y + Padding.Top, rec.Width - Padding.Horizontal, rec.Height - Padding.Vertical); }

        /// <summary>The rectangle moved by (dx, dy).</summary>
        public static Rectangle Shift(this Rectangle rec, int dx, int dy) { return new Rectangle(rec.X + dx, rec.Y + dy, rec.Width, rec.Height); }

        // ---------------- colours, alignments, rotations

        public static double RToD(this Color c) { return c.R; }
        public static double GToD(this Color c) { return c.G; }
        public static double BToD(this Color c) { return c.B; }

        /// <summary>The alignment in words, for example "top left".</summary>
        public static string DisplayName(this ContentAlignment Align)
        {
            switch (Align)
            {
                case System.Drawing.ContentAlignment.TopLeft: return "top left";
                case System.Drawing.ContentAlignment.TopCenter: return "top center";
                case System.Drawing.ContentAlignment.TopRight: return "top right";
                case System.Drawing.ContentAlignment.MiddleLeft: return "middle left";
                case System.Drawing.ContentAlignment.MiddleCenter: return "center";
                case System.Drawing.ContentAlignment.MiddleRight: return "middle right";
                case System.Drawing.ContentAlignment.BottomLeft: return "bottom left";
                case System.Drawing.ContentAlignment.BottomCenter: return "bottom center";
                case System.Drawing.ContentAlignment.BottomRight: return "bottom right";
                default: return Align.ToString();
            }
        }

        /// <summary>The alignment as relative position: (0, 0) top left, (1, 1) bottom right.</summary>
        public static PointF ToPositionRelative(this ContentAlignment Align) { return new RectangleF(0, 0, 1, 1).PointF(Align); }

        /// <summary>True for the rotations by 90 and 270 degree, which exchange width and height.</summary>
        public static bool IsSizeFlipping(this RotateFlipType RotateFlipType)
        {
            switch (RotateFlipType)
            {
                case RotateFlipType.Rotate90FlipNone:
                case RotateFlipType.Rotate270FlipNone:
                case RotateFlipType.Rotate90FlipX:
                case RotateFlipType.Rotate270FlipX: return true;
                default: return false;
            }
        }
    }
}
