using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    public static partial class DrawingFormsExtensions
    {
        // ---------------- IconSize

        /// <summary>Edge length in pixels: s16 gives 16.</summary>
        public static int ToInt(this IconSize Size)
        {
            switch (Size)
            {
                case IconSize.s16: return 16;
                case IconSize.s24: return 24;
                case IconSize.s32: return 32;
                case IconSize.s48: return 48;
                case IconSize.s64: return 64;
                case IconSize.s128: return 128;
                case IconSize.s256: return 256;
                case IconSize.s512: return 512;
                default: return 16;
            }
        }

        public static Size ToSize(this IconSize Size) { int n = Size.ToInt(); return new Size(n, n); }

        // ---------------- Icon and image

        /// <summary>The icon as a bitmap of the given size (the icon's nearest image, scaled when needed).</summary>
        public static Bitmap ToBitmap(this Icon Icon, IconSize Size)
        {
            int n = Size.ToInt();
            Bitmap src;
            using (var ic = new Icon(Icon, n, n)) src = ic.ToBitmap();
            if (src.Width == n && src.Height == n) return src;
            var bmp = new Bitmap(n, n, PixelFormat.Format32bppArgb);
            using (var gr = Graphics.FromImage(bmp))
            {
                gr.InterpolationMode = InterpolationMode.HighQualityBicubic;
                gr.DrawImage(src, new Rectangle(0, 0, n, n));
            }
            src.Dispose();
            return bmp;
        }

        /// <summary>
        /// The icon as a bitmap of the given size; with <paramref name="Gray"/> in shades of gray (saturation 0, as for a disabled look).
        /// (The flag's meaning is inferred; the one original caller passes false, which gives the plain bitmap.)
        /// </summary>
        public static Bitmap ToBitmap(this Icon Icon, IconSize Size, bool Gray)
        {
            Bitmap bmp = Icon.ToBitmap(Size);
            if (!Gray) return bmp;
            var gray = new Bitmap(bmp.TransformToGray());
            bmp.Dispose();
            return gray;
        }

        /// <summary>The icon as a bitmap of the given size, rotated and flipped.</summary>
        public static Bitmap ToBitmap(this Icon Icon, IconSize Size, RotateFlipType RotateFlipType)
        {
            Bitmap bmp = Icon.ToBitmap(Size);
            bmp.RotateFlip(RotateFlipType);
            return bmp;
        }

        /// <summary>An empty bitmap of the given size with the icon drawn over it at <paramref name="Scale"/> of the size, placed at <paramref name="Align"/>.</summary>
        public static Bitmap ToBitmapOverlay(this Icon Icon, IconSize Size, float Scale, ContentAlignment Align = System.Drawing.ContentAlignment.MiddleCenter)
        {
            int n = Size.ToInt();
            return new Bitmap(n, n, PixelFormat.Format32bppArgb).Overlay(Icon.ToBitmap(Size), Scale, Align);
        }

        /// <summary>As <see cref="ToBitmapOverlay(Icon, IconSize, float, ContentAlignment)"/>, the icon rotated and flipped first.</summary>
        public static Bitmap ToBitmapOverlay(this Icon Icon, IconSize Size, RotateFlipType RotateFlipType, float Scale, ContentAlignment Align)
        {
            int n = Size.ToInt();
            return new Bitmap(n, n, PixelFormat.Format32bppArgb).Overlay(Icon.ToBitmap(Size, RotateFlipType), Scale, Align);
        }

        /// <summary>The icon when <paramref name="Condition"/> holds, else the empty icon.</summary>
        public static Icon If(this Icon Icon, bool Condition) { return Condition ? Icon : Resources.Icons.PreDef.Empty; }

        /// <summary>A cursor from the icon with the hot spot at its centre.</summary>
        public static Cursor ToCursor(this Icon Icon) { return Icon.ToCursor(new Point(Icon.Width / 2, Icon.Height / 2)); }

        /// <summary>A cursor from the icon with the given hot spot (the icon file turned into a cursor file).</summary>
        public static Cursor ToCursor(this Icon Icon, Point HotSpot)
        {
            var ms = new System.IO.MemoryStream();
            Icon.Save(ms);
            byte[] b = ms.ToArray();
            // Icon file header: reserved, type (1 icon, 2 cursor), count; each 16-byte entry holds
            // the hot spot where an icon holds planes and bit count.
            b[2] = 2;
            int count = b[4] | (b[5] << 8);
            for (int i = 0; i < count; i++)
            {
                int e = 6 + 16 * i;
                b[e + 4] = (byte)HotSpot.X; b[e + 5] = (byte)(HotSpot.X >> 8);
                b[e + 6] = (byte)HotSpot.Y; b[e + 7] = (byte)(HotSpot.Y >> 8);
            }
            return new Cursor(new System.IO.MemoryStream(b));
        }

        /// <summary>A copy of the image with its opacity multiplied by <paramref name="Opacity"/> (1 keeps it, 0 makes it invisible).</summary>
        public static Bitmap MakeTransparent(this Bitmap Bitmap, float Opacity)
        {
            var bmp = new Bitmap(Bitmap.Width, Bitmap.Height, PixelFormat.Format32bppArgb);
            var cm = new ColorMatrix { Matrix33 = Opacity };
            using (var ia = new ImageAttributes())
            using (var gr = Graphics.FromImage(bmp))
            {
                ia.SetColorMatrix(cm);
                gr.DrawImage(Bitmap, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, Bitmap.Width, Bitmap.Height, GraphicsUnit.Pixel, ia);
            }
            return bmp;
        }

        /// <summary>A copy of the image with <paramref name="image"/> drawn over it, covering the whole image.</summary>
        public static Bitmap Overlay(this Image Image, Image image) { return Image.Overlay(image, 1f, System.Drawing.ContentAlignment.MiddleCenter); }

        /// <summary>
        /// A copy of the image with <paramref name="image"/> drawn over it, scaled to <paramref name="scale"/>
        /// of the image size and placed at <paramref name="align"/>.
        /// </summary>
        public static Bitmap Overlay(this Image Image, Image image, float scale, ContentAlignment align = System.Drawing.ContentAlignment.MiddleCenter)
        {
            return Image.Overlay(image, new SizeF(Image.Width * scale, Image.Height * scale), align);
        }

        /// <summary>A copy of the image with <paramref name="image"/> drawn over it in the given size, placed at <paramref name="align"/>.</summary>
        public static Bitmap Overlay(this Image Image, Image image, SizeF size, ContentAlignment align)
        {
            var bmp = new Bitmap(Image.Width, Image.Height, PixelFormat.Format32bppArgb);
            using (var gr = Graphics.FromImage(bmp))
            {
                gr.InterpolationMode = InterpolationMode.HighQualityBicubic;
                gr.DrawImage(Image, new Rectangle(0, 0, bmp.Width, bmp.Height));
                if (image != null)
                {
                    RectangleF full = new RectangleF(0, 0, bmp.Width, bmp.Height);
                    gr.DrawImage(image, ToRectangle(full.PointF(align), size, align));
                }
            }
            return bmp;
        }

        /// <summary>A copy of the bitmap with every hue turned by the difference of the hues of <paramref name="From"/> and <paramref name="To"/>.</summary>
        public static Bitmap TransformHue(this Bitmap Bitmap, Color From, Color To) { return Bitmap.TransformHue(To.GetHue() - From.GetHue()); }

        /// <summary>A copy of the bitmap with every hue turned by <paramref name="HueShiftDeg"/> degrees; saturation, brightness and alpha stay.</summary>
        public static Bitmap TransformHue(this Bitmap Bitmap, float HueShiftDeg)
        {
            var bmp = new Bitmap(Bitmap.Width, Bitmap.Height, PixelFormat.Format32bppArgb);
            for (int y = 0; y < Bitmap.Height; y++)
                for (int x = 0; x < Bitmap.Width; x++)
                {
                    Color c = Bitmap.GetPixel(x, y);
                    float h = (c.GetHue() + HueShiftDeg) % 360f;
                    if (h < 0) h += 360f;
                    bmp.SetPixel(x, y, FromAhsb(c.A, h, c.GetSaturation(), c.GetBrightness()));
                }
            return bmp;
        }

        static Color FromAhsb(int a, float h, float s, float l)
        {
            if (s == 0) { int v = (int)Math.Round(l * 255); return Color.FromArgb(a, v, v, v); }
            float q = l < 0.5f ? l * (1 + s) : l + s - l * s, p = 2 * l - q;
            Func<float, int> ch = t =>
            {
                if (t < 0) t += 1; if (t > 1) t -= 1;
                float r = t < 1f / 6 ? p + (q - p) * 6 * t : t < 0.5f ? q : t < 2f / 3 ? p + (q - p) * (2f / 3 - t) * 6 : p;
                return Math.Max(0, Math.Min(255, (int)Math.Round(r * 255)));
            };
            float hk = h / 360f;
            return Color.FromArgb(a, ch(hk + 1f / 3), ch(hk), ch(hk - 1f / 3));
        }

        // ---------------- Colors

        /// <summary>Each of R, G, B raised by <paramref name="Amount"/>, limited to 255.</summary>
        public static Color Lighten(this Color Color, int Amount) { return Color.FromArgb(Color.A, Math.Min(255, Math.Max(0, Color.R + Amount)), Math.Min(255, Math.Max(0, Color.G + Amount)), Math.Min(255, Math.Max(0, Color.B + Amount))); }

        /// <summary>Each of R, G, B lowered by <paramref name="Amount"/>, limited to 0.</summary>
        public static Color Darken(this Color Color, int Amount) { return Color.Lighten(-Amount); }

        /// <summary><paramref name="Fraction"/> of this colour and the rest of <paramref name="Other"/>.</summary>
        public static Color Blend(this Color Color, Color Other, float Fraction)
        {
            Func<int, int, int> mix = (c1, c2) => Math.Max(0, Math.Min(255, (int)Math.Round(Fraction * c1 + (1 - Fraction) * c2)));
            return Color.FromArgb(mix(Color.A, Other.A), mix(Color.R, Other.R), mix(Color.G, Other.G), mix(Color.B, Other.B));
        }

        // ---------------- Points, sizes, rectangles

        public static PointF Add(this PointF pt1, PointF pt2) { return new PointF(pt1.X + pt2.X, pt1.Y + pt2.Y); }
        public static PointF Add(this PointF pt, float dx, float dy) { return new PointF(pt.X + dx, pt.Y + dy); }
        public static PointF Subtract(this PointF pt1, PointF pt2) { return new PointF(pt1.X - pt2.X, pt1.Y - pt2.Y); }
        /// <summary>Component-wise product.</summary>
        public static PointF Multiply(this PointF pt1, PointF pt2) { return new PointF(pt1.X * pt2.X, pt1.Y * pt2.Y); }
        public static PointF Multiply(this PointF pt, float Factor) { return new PointF(pt.X * Factor, pt.Y * Factor); }
        /// <summary>Component-wise quotient.</summary>
        public static PointF Divide(this PointF pt1, PointF pt2) { return new PointF(pt1.X / pt2.X, pt1.Y / pt2.Y); }
        /// <summary>Euclidean length, as <see cref="NormSqr(Point)"/> of a Point.</summary>
        public static float NormSqr(this PointF pt) { return (float)Math.Sqrt((double)pt.X * pt.X + (double)pt.Y * pt.Y); }

        public static SizeF ToSizeF(this Size sz) { return new SizeF(sz.Width, sz.Height); }

        /// <summary>Rectangle of the given size placed so that this point lies at its <paramref name="Align"/> point.</summary>
        public static RectangleF ToRectangle(this PointF pt, SizeF Size, ContentAlignment Align)
        {
            PointF offset = new RectangleF(System.Drawing.PointF.Empty, Size).PointF(Align);
            return new RectangleF(pt.X - offset.X, pt.Y - offset.Y, Size.Width, Size.Height);
        }

        /// <summary>Rectangle at this point with the given size.</summary>
        public static RectangleF ToRectangle(this PointF pt, SizeF Size) { return new RectangleF(pt, Size); }

        /// <summary>Rectangle from this point to <paramref name="pt2"/>; width or height are negative when pt2 lies left of or above it.</summary>
        public static RectangleF ToRectangle(this PointF pt1, PointF pt2) { return new RectangleF(pt1.X, pt1.Y, pt2.X - pt1.X, pt2.Y - pt1.Y); }

        /// <summary>The point of the rectangle at the alignment (right and bottom are Right and Bottom).</summary>
        public static Point Point(this Rectangle rec, ContentAlignment Align)
        {
            switch (Align)
            {
                case System.Drawing.ContentAlignment.TopLeft: return new Point(rec.Left, rec.Top);
                case System.Drawing.ContentAlignment.TopCenter: return new Point((rec.Left + rec.Right) / 2, rec.Top);
                case System.Drawing.ContentAlignment.TopRight: return new Point(rec.Right, rec.Top);
                case System.Drawing.ContentAlignment.MiddleLeft: return new Point(rec.Left, (rec.Top + rec.Bottom) / 2);
                case System.Drawing.ContentAlignment.MiddleCenter: return new Point((rec.Left + rec.Right) / 2, (rec.Top + rec.Bottom) / 2);
                case System.Drawing.ContentAlignment.MiddleRight: return new Point(rec.Right, (rec.Top + rec.Bottom) / 2);
                case System.Drawing.ContentAlignment.BottomLeft: return new Point(rec.Left, rec.Bottom);
                case System.Drawing.ContentAlignment.BottomCenter: return new Point((rec.Left + rec.Right) / 2, rec.Bottom);
                case System.Drawing.ContentAlignment.BottomRight: return new Point(rec.Right, rec.Bottom);
                default: return new Point();
            }
        }

        public static Point TopLeft(this Rectangle rec) { return rec.Point(System.Drawing.ContentAlignment.TopLeft); }
        public static Point TopCenter(this Rectangle rec) { return rec.Point(System.Drawing.ContentAlignment.TopCenter); }
        public static Point TopRight(this Rectangle rec) { return rec.Point(System.Drawing.ContentAlignment.TopRight); }
        public static Point MiddleLeft(this Rectangle rec) { return rec.Point(System.Drawing.ContentAlignment.MiddleLeft); }
        public static Point MiddleCenter(this Rectangle rec) { return rec.Point(System.Drawing.ContentAlignment.MiddleCenter); }
        public static Point MiddleRight(this Rectangle rec) { return rec.Point(System.Drawing.ContentAlignment.MiddleRight); }
        public static Point BottomLeft(this Rectangle rec) { return rec.Point(System.Drawing.ContentAlignment.BottomLeft); }
        public static Point BottomCenter(this Rectangle rec) { return rec.Point(System.Drawing.ContentAlignment.BottomCenter); }
        public static Point BottomRight(this Rectangle rec) { return rec.Point(System.Drawing.ContentAlignment.BottomRight); }

        // ---------------- Forms

        /// <summary>The other orientation.</summary>
        public static Orientation Flip(this Orientation Orientation) { return Orientation == Orientation.Horizontal ? Orientation.Vertical : Orientation.Horizontal; }

        /// <summary>Adds a separator at the end and returns it.</summary>
        public static ToolStripSeparator SeparatorAdd(this ToolStripItemCollection Items)
        {
            var tss = new ToolStripSeparator();
            Items.Add(tss);
            return tss;
        }

        /// <summary>Inserts a separator at <paramref name="Index"/> and returns it.</summary>
        public static ToolStripSeparator SeparatorAdd(this ToolStripItemCollection Items, int Index)
        {
            var tss = new ToolStripSeparator();
            Items.Insert(Math.Max(0, Math.Min(Index, Items.Count)), tss);
            return tss;
        }

        /// <summary>Adds a separator when the collection holds items and does not already end with one.</summary>
        public static void SeparatorAddIfNonEmpty(this ToolStripItemCollection Items)
        {
            if (Items.Count > 0 && !(Items[Items.Count - 1] is ToolStripSeparator)) Items.SeparatorAdd();
        }

        /// <summary>Removes leading, trailing and repeated separators.</summary>
        public static void SeparatorRemoveAllOdds(this ToolStripItemCollection Items)
        {
            for (int i = Items.Count - 1; i >= 0; i--)
                if (Items[i] is ToolStripSeparator && (i == 0 || i == Items.Count - 1 || Items[i - 1] is ToolStripSeparator))
                    Items.RemoveAt(i);
            while (Items.Count > 0 && Items[Items.Count - 1] is ToolStripSeparator) Items.RemoveAt(Items.Count - 1);
        }

        /// <summary>Removes a separator standing last.</summary>
        public static void SeparatorRemoveAtBottom(this ToolStripItemCollection Items)
        {
            if (Items.Count > 0 && Items[Items.Count - 1] is ToolStripSeparator) Items.RemoveAt(Items.Count - 1);
        }

        /// <summary>Index of the <paramref name="Number"/>-th separator counted from the top (1 = first); the item count when there are fewer.</summary>
        public static int SeparatorIndexFromTop(this ToolStripItemCollection Items, int Number)
        {
            for (int i = 0; i < Items.Count; i++)
                if (Items[i] is ToolStripSeparator && --Number <= 0) return i;
            return Items.Count;
        }

        /// <summary>Index of the <paramref name="Number"/>-th separator counted from the bottom (1 = last); 0 when there are fewer.</summary>
        public static int SeparatorIndexFromBottom(this ToolStripItemCollection Items, int Number)
        {
            for (int i = Items.Count - 1; i >= 0; i--)
                if (Items[i] is ToolStripSeparator && --Number <= 0) return i;
            return 0;
        }

        public static ToolStripItem[] ToArray(this ToolStripItemCollection Items)
        {
            var a = new ToolStripItem[Items.Count];
            Items.CopyTo(a, 0);
            return a;
        }

        /// <summary>Removes all items and returns them.</summary>
        public static ToolStripItem[] RemoveAll(this ToolStripItemCollection Items)
        {
            ToolStripItem[] a = Items.ToArray();
            Items.Clear();
            return a;
        }

        /// <summary>Inserts the items at <paramref name="Index"/>, keeping their order; returns how many were inserted.</summary>
        public static int InsertRange(this ToolStripItemCollection Items, int Index, ToolStripItem[] Range)
        {
            if (Range == null) return 0;
            for (int i = 0; i < Range.Length; i++) Items.Insert(Math.Min(Index + i, Items.Count), Range[i]);
            return Range.Length;
        }
    }
}
