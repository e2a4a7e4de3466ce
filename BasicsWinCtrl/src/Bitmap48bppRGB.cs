/*
 * Stores a 48-bit RGB image as one byte array per row, with a row object built on each array for
 * pixel access. Constructors take existing arrays, allocate zeroed rows, deep-copy another bitmap,
 * or convert a float bitmap by scaling each channel. The indexers read and write pixels through
 * the row objects, or read and replace whole rows of raw bytes. After Dispose the row arrays are
 * gone, and any further access throws.
 */
using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A 48-bit RGB bitmap: each row is a byte array with 6 bytes (three 16-bit channels) per
    /// pixel, read and written through BitmapRow48bppRGB. Alpha is not stored.
    /// </summary>
    public class Bitmap48bppRGB : IBitmap64, ICloneable, IDisposable
    {
        BitmapRow48bppRGB[] Rows;
        private byte[][] b = new byte[0][];

        private static byte[][] BytesNew(Size Size)
        {
            byte[][] Bytes = new byte[Size.Height][];
            // Each row is 6 bytes per pixel, so a width of 100 gives 600-byte rows.
            int iIndex = Size.Width * 6;
            for (int Row = 0; Row < Bytes.Length; Row++)
                Bytes[Row] = new byte[iIndex];
            return Bytes;
        }

        /// <summary>
        /// The caller's arrays are kept as they are, not copied.
        /// </summary>
        public Bitmap48bppRGB(byte[][] Bytes, PointF Resolution)
        {
            b = Bytes;
            Rows = new BitmapRow48bppRGB[b.Length];
            for (int Row = 0; Row < Rows.Length; Row++)
                Rows[Row] = new BitmapRow48bppRGB(b[Row]);
            if (Rows.Length != 0)
                Size_ = new Size(Rows[0].PixelPerRow, Rows.Length);
            else
                Size_ = Size.Empty;
            this.Resolution = Resolution;
        }

        public Bitmap48bppRGB(Size Size, PointF Resolution)
            : this(BytesNew(Size), Resolution)
        {
        }

        public Bitmap48bppRGB(Bitmap48bppRGB From)
            : this(BytesNew(From.Size), From.Resolution)
        {
            // The rows are freshly allocated by the chained constructor, and then each row's bytes
            // are copied, so the clone shares no arrays with From.
            for (int Row = 0; Row < b.Length; Row++)
                System.Array.Copy(From.b[Row], b[Row], b[Row].Length);
        }

        /// <summary>
        /// Each channel of BitmapF is mapped from its ScalingRange to 0..1, truncated to 0..1 and
        /// scaled to 0..65535. A channel without a range is taken as 0..1.
        /// </summary>
        public Bitmap48bppRGB(IBitmapF BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> ScalingRange)
            : this(BitmapF.Size, BitmapF.Resolution)
        {
            IRangeScalar rR = ScalingRange != null ? ScalingRange[ColorChannel.R] : null;
            IRangeScalar rG = ScalingRange != null ? ScalingRange[ColorChannel.G] : null;
            IRangeScalar rB = ScalingRange != null ? ScalingRange[ColorChannel.B] : null;
            for (int y = 0; y < Size_.Height; y++)
                for (int x = 0; x < Size_.Width; x++)
                {
                    ColorF c = BitmapF[x, y];
                    // Alpha is always set to the channel maximum.
                    Rows[y].SetPixel(x, Color64.FromArgb(Color64.ColorChannelMax, Scale(c.R, rR), Scale(c.G, rG), Scale(c.B, rB)));
                }
        }

        /// <summary>
        /// Maps Value into Range, then clamps the result to 0..1. For example, with a range of
        /// 0..2, a value of 1.5 gives 0.75, which is then multiplied by ColorChannelMax and
        /// rounded. A zero-width range or a NaN gives 0, and infinities are clamped to 0 or 1.
        /// </summary>
        private static int Scale(float Value, IRangeScalar Range)
        {
            double v = Value;
            if (Range != null)
            {
                double w = Range.Max - Range.Min;
                v = w != 0 ? (v - Range.Min) / w : 0;
            }
            if (double.IsNaN(v)) v = 0;
            v = Math.Max(0, Math.Min(1, v));
            return (int)Math.Round(v * Color64.ColorChannelMax);
        }

        ~Bitmap48bppRGB()
        {
            // Dispose ends with GC.SuppressFinalize, so a bitmap disposed explicitly is not
            // finalized again.
            Dispose();
        }

        public int BytesPerPixel
        {
            get { return 6; }
        }

        private Size Size_;
        public Size Size { get { return Size_; } }

        private PointF Resolution_;
        public PointF Resolution
        {
            get { return Resolution_; }
            set { Resolution_ = value; }
        }

        public Color64 this[int iX, int iY]
        {
            get { return Rows[iY].GetPixel(iX); }
            set { Rows[iY].SetPixel(iX, value); }
        }

        public Color64 this[Point pt]
        {
            get { return Rows[pt.Y].GetPixel(pt.X); }
            set { Rows[pt.Y].SetPixel(pt.X, value); }
        }

        /// <summary>
        /// The raw bytes of a row, 6 per pixel. The setter copies into the existing row array.
        /// </summary>
        public byte[] this[int iY]
        {
            get { return b[iY]; }
            set
            {
                // The check uses b.Length, so it throws for any row index outside the bitmap.
                if ((iY < 0) || (iY >= b.Length))
                    throw new Exception("Bitmap48bppRGB.set[int]: Index = " + iY.ToString() + " out of range = [0," + b.Length.ToString() + "] (Size = " + Size.ToString() + ").");
                if (value == null)
                    throw new Exception("Bitmap48bppRGB.set[int]: Value cannot be null (Size = " + Size.ToString() + ").");
                if (value.Length != b[iY].Length)
                    throw new Exception("Bitmap48bppRGB.set[int]: Array size mismatch, value.Length = " + value.Length.ToString() + ", expected length = " + b[iY].Length.ToString() + " (Size = " + Size.ToString() + ").");
                // Copies into the existing array instead of replacing it, so the array held in b
                // keeps its identity.
                System.Array.Copy(value, b[iY], value.Length);
            }
        }

        public virtual void Dispose()
        {
            // After the first call b is null, so a repeated Dispose only suppresses finalization
            // again.
            if (b != null)
            {
                for (int Row = 0; Row < b.Length; Row++)
                {
                    Rows[Row] = null;
                    b[Row] = null;
                }
                b = null;
            }
            GC.SuppressFinalize(this);
        }

        public override string ToString()
        {
            return base.ToString() + "." + Size.ToString();
        }

        public object Clone()
        {
            // Uses the copy constructor, so the clone has its own row arrays.
            return new Bitmap48bppRGB(this);
        }
    }
}
