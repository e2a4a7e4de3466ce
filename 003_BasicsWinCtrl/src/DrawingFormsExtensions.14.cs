using System;
using System.Drawing;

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
