using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    public static partial class DrawingFormsExtensions
    {
        // Shared random generators of the noise methods.
        static readonly Random Rd = new Random();
        static readonly Numerics.RandomNormal RdN = new Numerics.RandomNormal();

        // State of the ExDa query.
        static bool ExDaIni = false;
        static bool ExDa_ = false;

        /// <summary>Stretch from the size <paramref name="From"/> to <paramref name="To"/> per pixel of the result: From / To on each axis.</summary>
        public static PointF SizeRatio(SizeF From, SizeF To) { return new PointF(From.Width / To.Width, From.Height / To.Height); }

        /// <summary>A copy of the bitmap that keeps its pixel format.</summary>
        static Bitmap CloneQualified(Bitmap Bitmap) { return Bitmap.Clone(new System.Drawing.Rectangle(0, 0, Bitmap.Width, Bitmap.Height), Bitmap.PixelFormat); }

        /// <summary>Rectangle of the size placed so that the point lies at the relative position that <paramref name="ptRef"/> has in <paramref name="recRef"/>.</summary>
        public static RectangleF ToRectangle(this System.Drawing.PointF pt, SizeF sz, System.Drawing.PointF ptRef, RectangleF recRef)
        {
            System.Drawing.PointF ptRel = ptRef.ToRelative(recRef);
            return new RectangleF(pt.X - ptRel.X * sz.Width, pt.Y - ptRel.Y * sz.Height, sz.Width, sz.Height);
        }

        /// <summary>Two-letter name of the alignment, for example "TL" for top left.</summary>
        public static string DisplayName2Char(this ContentAlignment Align)
        {
            switch (Align)
            {
                case System.Drawing.ContentAlignment.TopLeft: return "TL";
                case System.Drawing.ContentAlignment.TopCenter: return "TC";
                case System.Drawing.ContentAlignment.TopRight: return "TR";
                case System.Drawing.ContentAlignment.MiddleLeft: return "ML";
                case System.Drawing.ContentAlignment.MiddleCenter: return "MC";
                case System.Drawing.ContentAlignment.MiddleRight: return "MR";
                case System.Drawing.ContentAlignment.BottomLeft: return "BL";
                case System.Drawing.ContentAlignment.BottomCenter: return "BC";
                case System.Drawing.ContentAlignment.BottomRight: return "BR";
                default: return "--";
            }
        }

        /// <summary>True for no icon or an icon that has been disposed.</summary>
        public static bool IsNullOrDisposed(this Icon Icon)
        {
            if (Icon == null) return true;
            try { return Icon.Handle == IntPtr.Zero; }
            catch (ObjectDisposedException) { return true; }
        }

        /// <summary>The pixel position in the axis unit (see <see cref="PointDbl.ToAxisUnit"/>).</summary>
        public static System.Drawing.PointF ToAxisUnit(this System.Drawing.PointF pt, AxisUnitModes AxisUnitMode, System.Drawing.PointF ResolutionDpi, RectangleF Envelope)
        {
            PointDbl p = ((PointDbl)pt).ToAxisUnit(AxisUnitMode, ResolutionDpi, new RectangleDbl(Envelope.X, Envelope.Y, Envelope.Width, Envelope.Height));
            return new System.Drawing.PointF((float)p.X, (float)p.Y);
        }

        /// <summary>The position in the axis unit turned back into pixels (see <see cref="PointDbl.ToPixelFromAxisUnit"/>).</summary>
        public static System.Drawing.PointF FromAxisUnit(this System.Drawing.PointF pt, AxisUnitModes AxisUnitMode, System.Drawing.PointF ResolutionDpi, RectangleF Envelope)
        {
            PointDbl p = ((PointDbl)pt).ToPixelFromAxisUnit(AxisUnitMode, ResolutionDpi, new RectangleDbl(Envelope.X, Envelope.Y, Envelope.Width, Envelope.Height));
            return new System.Drawing.PointF((float)p.X, (float)p.Y);
        }

        /// <summary>The fraction of the width from the left: 0 for Left, 0.5 for Center and 1 for Right.</summary>
        public static float ToPositionRelative(this System.Windows.Forms.HorizontalAlignment Alignment)
        {
            switch (Alignment)
            {
                case System.Windows.Forms.HorizontalAlignment.Left: return 0;
                case System.Windows.Forms.HorizontalAlignment.Center: return 0.5f;
                default: return 1;
            }
        }

        /// <summary>X coordinate of the rectangle at the horizontal alignment.</summary>
        public static float x(this System.Drawing.Rectangle rec, System.Windows.Forms.HorizontalAlignment Alignment) { return rec.Left + Alignment.ToPositionRelative() * rec.Width; }

        /// <summary>Y coordinate of the rectangle at the vertical alignment.</summary>
        public static float y(this System.Drawing.Rectangle rec, VerticalAlignment Alignment) { return rec.Top + Alignment.ToPositionRelative() * rec.Height; }

        public static System.Drawing.PointF[] ToPointF(this System.Drawing.Point[] pts) { return pts.Convert(ptx => new System.Drawing.PointF(ptx.X, ptx.Y)); }

        /// <summary>Each of width and height at most <paramref name="Value"/>.</summary>
        public static Size Min(this Size sz, int Value) { return new Size(Math.Min(sz.Width, Value), Math.Min(sz.Height, Value)); }

        /// <summary>Width and height neither NaN nor infinite, and not both 0.</summary>
        public static bool IsRegularAndNonEmpty(this SizeF sz) { return !float.IsNaN(sz.Width) && !float.IsNaN(sz.Height) && !float.IsInfinity(sz.Width) && !float.IsInfinity(sz.Height) && !sz.IsEmpty; }

        /// <summary>The pixel position as a length (m), given the resolution (dpi) of each axis.</summary>
        public static System.Drawing.PointF ToLength(this System.Drawing.PointF pt, System.Drawing.PointF ResolutionDpi)
        {
            PointDbl p = ((PointDbl)pt).ToLength(ResolutionDpi);
            return new System.Drawing.PointF((float)p.X, (float)p.Y);
        }

        /// <summary>The same as <see cref="FromAxisUnit"/>, named as <see cref="PointDbl.ToPixelFromAxisUnit"/>.</summary>
        public static System.Drawing.PointF ToPixelFromAxisUnit(this System.Drawing.PointF pt, AxisUnitModes AxisUnitMode, System.Drawing.PointF ResolutionDpi, RectangleF Envelope) { return pt.FromAxisUnit(AxisUnitMode, ResolutionDpi, Envelope); }

        /// <summary>Squared length X² + Y².</summary>
        public static float NormSquared(this System.Drawing.PointF pt) { return pt.X * pt.X + pt.Y * pt.Y; }

        public static bool IsLeft(this System.Drawing.PointF pt, System.Drawing.PointF PointCompare) { return pt.X < PointCompare.X; }

        public static bool IsRight(this System.Drawing.PointF pt, System.Drawing.PointF PointCompare) { return pt.X > PointCompare.X; }

        public static bool IsAbove(this System.Drawing.PointF pt, System.Drawing.PointF PointCompare) { return pt.Y < PointCompare.Y; }

        public static bool IsBelow(this System.Drawing.PointF pt, System.Drawing.PointF PointCompare) { return pt.Y > PointCompare.Y; }

        /// <summary>Sum of the absolute differences of red, green and blue.</summary>
        public static int DistanceSum(this Color Color1, Color Color2) { return Math.Abs(Color1.R - Color2.R) + Math.Abs(Color1.G - Color2.G) + Math.Abs(Color1.B - Color2.B); }

        /// <summary>Adds the items to the collection and returns them.</summary>
        public static T[] AddTo<T>(this System.Windows.Forms.ToolStripItemCollection Collection, T[] Items) where T : System.Windows.Forms.ToolStripItem { return Items.AddTo(Collection); }

        /// <summary>The selectors serialized into bytes.</summary>
        public static byte[] SerializeToMem(this BitmapPointSelector[] Selectors) { return RecurSerializable.SerializeToMem(Selectors); }

        /// <summary>The rectangle moved by the point.</summary>
        public static System.Drawing.Rectangle Shift(this System.Drawing.Rectangle rec, System.Drawing.Point Shift) { return new System.Drawing.Rectangle(rec.X + Shift.X, rec.Y + Shift.Y, rec.Width, rec.Height); }

        /// <summary>The rectangle made smaller by the given amounts at its left, top, right and bottom.</summary>
        public static System.Drawing.Rectangle Deflate(this System.Drawing.Rectangle rec, int Left, int Top, int Right, int Bottom) { return new System.Drawing.Rectangle(rec.X + Left, rec.Y + Top, rec.Width - Left - Right, rec.Height - Top - Bottom); }

        public static string DisplayName(this RotateFlipType RotateFlipType)
        {
            switch (RotateFlipType)
            {
                case RotateFlipType.RotateNoneFlipNone: return "Original";
                case RotateFlipType.Rotate90FlipNone: return "Rotate 90°";
                case RotateFlipType.Rotate180FlipNone: return "Rotate 180°";
                case RotateFlipType.Rotate270FlipNone: return "Rotate 270°";
                case RotateFlipType.RotateNoneFlipX: return "Flip horizontally";
                case RotateFlipType.Rotate90FlipX: return "Rotate 90°, flip horizontally";
                case RotateFlipType.Rotate180FlipX: return "Flip vertically";
                case RotateFlipType.Rotate270FlipX: return "Rotate 270°, flip horizontally";
                default: return RotateFlipType.ToString();
            }
        }

        public static string ToStringConverter_StretchFactor(this float StretchFactor) { return ImageToolBase.ToStringConverter_StretchFactor(StretchFactor); }

        public static string ToStringConverter_StretchFactor(this System.Drawing.PointF StretchFactor) { return ImageToolBase.ToStringConverter_StretchFactor(StretchFactor); }

        /// <summary>Each coordinate at most <paramref name="Value"/>.</summary>
        public static System.Drawing.PointF Min(this System.Drawing.PointF pt, float Value) { return new System.Drawing.PointF(Math.Min(pt.X, Value), Math.Min(pt.Y, Value)); }

        /// <summary>The smallest square holding the size.</summary>
        public static Size ToSquareEnclosing(this Size sz) { int d = Math.Max(sz.Width, sz.Height); return new Size(d, d); }

        /// <summary>Fills the bitmap from <paramref name="From"/> through the coordinate system (see <see cref="BitmapInterpolationModeExtensions.Interpolate"/>).</summary>
        public static void Assign(this IBitmapF To, IBitmapF From, CoordinateSystemF CoordinateSystem, BitmapInterpolationMode BitmapInterpolationMode)
        {
            BitmapInterpolationMode.Interpolate(To, From, CoordinateSystem, null);
        }

        /// <summary>True for equal colours (no tolerance).</summary>
        public static bool SameAs(this ColorF Color1, ColorF Color2) { return Color1.SameAs(Color2, 0f); }

        /// <summary>Adds the items to the drop-down of the menu item and returns them.</summary>
        public static T[] AddTo<T>(this T[] Items, System.Windows.Forms.ToolStripMenuItem MenuItem) where T : System.Windows.Forms.ToolStripItem { return Items.AddTo(MenuItem.DropDownItems); }
    }
}
