using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    public static partial class DrawingFormsExtensions
    {
        // ---------------- alignments and orientations

        /// <summary>Returns the enum name in lower case, for example "left".</summary>
        public static string DisplayName(this HorizontalAlignment HorizontalAlignment) { return HorizontalAlignment.ToString().ToLower(); }

        /// <summary>Arrow pointing to the side; a two-sided arrow for the centre.</summary>
        public static Icon ToIconArrow(this HorizontalAlignment HorizontalAlignment)
        {
            switch (HorizontalAlignment)
            {
                case System.Windows.Forms.HorizontalAlignment.Left: return Resources.Icons.PreDef.ArrowLeft;
                case System.Windows.Forms.HorizontalAlignment.Right: return Resources.Icons.PreDef.ArrowRight;
                default: return Resources.Icons.PreDef.MoveHorizontalVertical;
            }
        }

        /// <summary>Arrow along the orientation.</summary>
        public static Icon ToIconArrow(this Orientation Orientation) { return Orientation == Orientation.Horizontal ? Resources.Icons.PreDef.ArrowRight : Resources.Icons.PreDef.ArrowDown; }

        /// <summary>
        /// The padding that places an image of <paramref name="SizeFrom"/> at the alignment inside
        /// <paramref name="SizeTo"/> (negative where it is cut).
        /// </summary>
        public static Padding ToPadding(this ContentAlignment Align, Size SizeFrom, Size SizeTo)
        {
            int dx = SizeTo.Width - SizeFrom.Width, dy = SizeTo.Height - SizeFrom.Height;
            PointF rel = Align.ToPositionRelative();
            int left = (int)Math.Round(dx * rel.X), top = (int)Math.Round(dy * rel.Y);
            return new Padding(left, top, dx - left, dy - top);
        }

        // ---------------- points and sizes

        /// <summary>The point between this one (<paramref name="Weight"/> = 1) and <paramref name="pt2"/> (0).</summary>
        public static PointF Combine(this PointF pt1, PointF pt2, float Weight) { return new PointF(Weight * pt1.X + (1 - Weight) * pt2.X, Weight * pt1.Y + (1 - Weight) * pt2.Y); }

        /// <summary>The size of an image after <see cref="Image.RotateFlip"/>.</summary>
        public static Size RotateFlip(this Size sz, RotateFlipType RotateFlipType) { return RotateFlipType.IsSizeFlipping() ? new Size(sz.Height, sz.Width) : sz; }

        /// <summary>The icon size that the size holds at most; s16 for smaller sizes.</summary>
        public static IconSize ToIconSizeMax(this Size sz)
        {
            IconSize r = IconSize.s16;
            foreach (IconSize isx in Enum.GetValues(typeof(IconSize)))
                if (isx.ToInt() <= Math.Min(sz.Width, sz.Height) && isx.ToInt() > r.ToInt()) r = isx;
            return r;
        }

        /// <summary>The largest size of the aspect ratio (width/height) inside this size.</summary>
        public static SizeF ToRectangleEnclosed(this SizeF sz, float AspectRatio)
        {
            return sz.Width / sz.Height > AspectRatio ? new SizeF(sz.Height * AspectRatio, sz.Height) : new SizeF(sz.Width, sz.Width / AspectRatio);
        }

        /// <summary>Stretch factor that turns this size into <paramref name="SizeTo"/>.</summary>
        public static PointF ToStretchFactor(this Size sz, Size SizeTo) { return new PointF((float)SizeTo.Width / sz.Width, (float)SizeTo.Height / sz.Height); }

        /// <summary>The size relative to that of the rectangle.</summary>
        public static SizeF ToRelative(this SizeF sz, RectangleF ScaleFrom) { return new SizeF(sz.Width / ScaleFrom.Width, sz.Height / ScaleFrom.Height); }

        /// <summary>The rectangle made smaller by the size on every side.</summary>
        public static Rectangle Deflate(this Rectangle rec, Size sz) { return new Rectangle(rec.X + sz.Width, rec.Y + sz.Height, rec.Width - 2 * sz.Width, rec.Height - 2 * sz.Height); }

        /// <summary>The size as an array { Width, Height }.</summary>
        public static double[] WH(this SizeF sz) { return new double[] { sz.Width, sz.Height }; }

        /// <summary>The location as an array { X, Y }.</summary>
        public static double[] XY(this RectangleF rec) { return new double[] { rec.X, rec.Y }; }

        /// <summary>The size with its unit, e.g. "210 x 297 mm".</summary>
        public static string ToUnitString(this SizeF sz, IUnitCast UnitCast) { return UnitCast.FromSI(sz.Width).ToString(UnitCast.Format) + " x " + UnitCast.FromSI(sz.Height).ToString(UnitCast.Format) + " " + UnitCast.ShortName; }

        /// <summary>The points as an open polygon.</summary>
        public static PolygonF ToPolygon(this PointF[] pts) { return new PolygonF(false, pts); }

        public static float Average(this float[] Values) { return Values.LengthSafe() == 0 ? float.NaN : Values.ToSum() / Values.Length; }

        public static double Average(this double[] Values) { return Values.LengthSafe() == 0 ? double.NaN : Values.ToSum() / Values.Length; }

        // ---------------- bitmaps and colours

        /// <summary>A copy in which the pixels within <paramref name="Tolerance"/> (per channel) of <paramref name="From"/> become <paramref name="To"/>.</summary>
        public static Bitmap ReplaceColor(this Bitmap Bitmap, Color From, Color To, Color Tolerance)
        {
            var bmp = new Bitmap(Bitmap);
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width; x++)
                {
                    Color c = bmp.GetPixel(x, y);
                    if (Math.Abs(c.R - From.R) <= Tolerance.R && Math.Abs(c.G - From.G) <= Tolerance.G && Math.Abs(c.B - From.B) <= Tolerance.B && Math.Abs(c.A - From.A) <= Tolerance.A)
                        bmp.SetPixel(x, y, To);
                }
            return bmp;
        }

        /// <summary>A copy in which the pixels of colour <paramref name="From"/> become <paramref name="To"/>.</summary>
        public static Bitmap ReplaceColor(this Bitmap Bitmap, Color From, Color To) { return Bitmap.ReplaceColor(From, To, System.Drawing.Color.FromArgb(0, 0, 0, 0)); }

        /// <summary>The history with <paramref name="Color"/> first, without repeats, at most <paramref name="LengthMax"/> long.</summary>
        public static Color[] Add(this Color[] History, Color Color, int LengthMax)
        {
            var l = new System.Collections.Generic.List<Color> { Color };
            foreach (Color c in History ?? new Color[0]) if (c.ToArgb() != Color.ToArgb() && l.Count < LengthMax) l.Add(c);
            return l.ToArray();
        }

        /// <summary>The image as PNG in Base64 text.</summary>
        public static string ToBase64(this Bitmap Bitmap)
        {
            using (var ms = new MemoryStream())
            {
                Bitmap.Save(ms, ImageFormat.Png);
                return System.Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>The image from Base64 text (see <see cref="ToBase64(Bitmap)"/>); null for empty text.</summary>
        public static Bitmap ToBitmap(this string Base64)
        {
            if (string.IsNullOrEmpty(Base64)) return null;
            using (var ms = new MemoryStream(System.Convert.FromBase64String(Base64)))
                return new Bitmap(new Bitmap(ms));
        }

        /// <summary>The bitmap as icon.</summary>
        public static Icon ToIcon(this Bitmap Bitmap) { return Icon.FromHandle(Bitmap.GetHicon()); }

        /// <summary>Fills the image with the colour.</summary>
        public static void Clear(this Image Image, Color Color)
        {
            using (Graphics gr = Graphics.FromImage(Image)) gr.Clear(Color);
        }
    }
}
