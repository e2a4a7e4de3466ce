/*
 * A gray bitmap of floats stored as jagged rows data[iY][iX], with a resolution, a Tag and a
 * ColorChannel. The array constructor makes any jagged array rectangular, optionally transposes
 * it, and sets the Size from the result; the other constructors go through it. Pixel indexers read
 * and write the rows directly. The row getter exposes the live row, while the row setter copies
 * values into it.
 */
using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// One float per pixel.
    /// </summary>
    public class BitmapFloatGray : IBitmapFGray
    {
        Size Size_;
        PointF Resolution_;

        static float[][] FloatsNew(Size Size)
        {
            float[][] data = new float[Size.Height][];
            int len = Size.Width;
            for (int iY = 0; iY < data.Length; ++iY)
                data[iY] = new float[len];
            return data;
        }

        /// <summary>
        /// After construction every row has Size.Width elements.
        /// </summary>
        float[][] data = new float[0][]; // data[iY][iX]
        /// <summary>
        /// Stays Undefined unless copied from another BitmapFloatGray.
        /// </summary>
        ColorChannel ColorChannel_ = ColorChannel.Undefined;

        /// <summary>
        /// A null array gives an empty bitmap. Rows are made rectangular by padding to the longest
        /// row with zeros. With Transpose, rows of the array become columns of the bitmap.
        /// </summary>
        public BitmapFloatGray(float[][] data, PointF Resolution, bool Transpose)
        {
            if (data == null)
                data = new float[0][];

            // nMax is the longest row length, with null rows counting as 0.
            int nMax = 0;
            for (int iY = 0; iY < data.Length; ++iY)
                nMax = Math.Max(nMax, data[iY] == null ? 0 : data[iY].Length);
            // Short or null rows are replaced inside the caller's array. For example, rows of
            // lengths 3, null and 1 become three rows of 3: the null row all zeros and the short
            // row padded with zeros.
            for (int iY = 0; iY < data.Length; ++iY)
            {
                if (data[iY] == null)
                    data[iY] = new float[nMax];
                else if (nMax > data[iY].Length)
                {
                    var NewData = new float[nMax];
                    Array.Copy(data[iY], NewData, data[iY].Length);
                    data[iY] = NewData;
                }
            }

            if (Transpose)
            {
                // swapped[iX][iY] = data[iY][iX], so 2 rows of 3 become 3 rows of 2.
                var swapped = new float[nMax][];
                for (int iX = 0; iX < nMax; ++iX)
                {
                    swapped[iX] = new float[data.Length];
                    for (int iY = 0; iY < data.Length; ++iY)
                        swapped[iX][iY] = data[iY][iX];
                }
                // After transposing, the width is the former row count.
                nMax = data.Length;
                data = swapped;
            }

            // Without Transpose the padded caller array itself is kept, not a copy.
            this.data = data;
            // Rows that are all empty give width 0 but a nonzero height.
            if (data.Length != 0)
                Size_ = new Size(nMax, data.Length);
            else
                Size_ = Size.Empty;
            this.Resolution = Resolution;
        }

        public BitmapFloatGray(Size Size, PointF Resolution)
            : this(FloatsNew(Size), Resolution, false) { }

        /// <summary>
        /// Each row passes through CloneSmart before reaching the main constructor; the Tag and
        /// ColorChannel are then taken over.
        /// </summary>
        public BitmapFloatGray(BitmapFloatGray From)
            : this(From.data.Convert(fx => fx.CloneSmart()), From.Resolution, false)
        {
            Tag = From.Tag;
            ColorChannel_ = From.ColorChannel_;
        }

        public int BytesPerPixel { get { return sizeof(float); } }

        public object Tag { get; set; }

        public ColorChannel ColorChannel { get { return ColorChannel_; } }

        public Size Size { get { return Size_; } }

        public PointF Resolution { get { return Resolution_; } set { Resolution_ = value; } }

        public float this[int iX, int iY]
        {
            // Indexing is row first, so out-of-range coordinates fail on the array access.
            get { return data[iY][iX]; }
            set { data[iY][iX] = value; }
        }

        public float this[Point pt]
        {
            get { return data[pt.Y][pt.X]; }
            set { data[pt.Y][pt.X] = value; }
        }

        /// <summary>
        /// The getter exposes the live row; the setter copies into it after checking the index,
        /// null and length.
        /// </summary>
        public float[] this[int iY]
        {
            get { return data[iY]; }
            set
            {
                // The index, null and length are checked before copying, so the row keeps its
                // length.
                if (iY < 0 || iY >= this.data.Length)
                    throw new Exception("BitmapFloatGray.set[int]: Index = " + iY.ToString() + " out of range = [0," + this.data.Length.ToString() + "] (Size = " + Size.ToString() + ").");
                if (value == null)
                    throw new Exception("BitmapFloatGray.set[int]: Value cannot be null (Size = " + Size.ToString() + ").");
                if (value.Length != this.data[iY].Length)
                    throw new Exception("BitmapFloatGray.set[int]: Array size mismatch, value.Length = " + value.Length.ToString() + ", expected length = " + this.data[iY].Length.ToString() + " (Size = " + Size.ToString() + ").");
                // Values are copied into the existing row, so anyone holding that row from the
                // getter sees the new values.
                Array.Copy(value, this.data[iY], value.Length);
            }
        }

        public override string ToString()
        {
            // Unlike the colour bitmaps' ToString, the resolution is included.
            return base.ToString() + "." + Size.ToString() + "." + Resolution.ToString();
        }

        public object Clone() { return new BitmapFloatGray(this); }
    }
}
