/*
 * Three in-memory bitmaps hold pixel values as doubles in jagged arrays, indexed row first and
 * then column: ARGB packs four values per pixel, gray one, RGB three. The constructors that take
 * an array keep that array as the bitmap's storage and derive Size from the row count and a row
 * length. The copy constructors build the storage from the source's rows run through Convert and
 * CloneSmart, and they carry Tag over. ARGB and gray write version, size, resolution and rows as
 * numbered entries under a prefix. Reading them back relies on the stored size to know how many
 * rows to fetch.
 */
using Basics;
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Pixel iX of row iY takes the four slots 4*iX to 4*iX+3 of data[iY], in the order A, R, G, B.
    /// </summary>
    public class BitmapDoubleARGB : IBitmapDbl, Basics.IRecurSerializable
    {
        /// <summary>
        /// Written under the key suffix "_0" so that later readers can tell the layout apart.
        /// </summary>
        const int ClassVersion = 0;

        /// <summary>
        /// Width is counted in pixels, not doubles, so it is a quarter of a row's length.
        /// </summary>
        Size Size_;
        PointF Resolution_;

        /// <summary>
        /// Allocates Height rows of Width*4 zeros; for example, a 10x3 size gives 3 rows of 40
        /// doubles.
        /// </summary>
        static double[][] DoublesNew(Size Size)
        {
            double[][] data = new double[Size.Height][];
            int len = Size.Width * 4;
            for (int iY = 0; iY < data.Length; ++iY)
                data[iY] = new double[len];
            return data;
        }

        double[][] data = new double[0][]; // data[iY][iX]

        /// <summary>
        /// Only the first row sets the width, and the division truncates: rows of 10 doubles give
        /// width 2. An empty outer array gives Size.Empty.
        /// </summary>
        public BitmapDoubleARGB(double[][] data, PointF Resolution)
        {
            this.data = data;
            if (data.Length != 0)
                Size_ = new Size(data[0].Length / 4, data.Length);
            else
                Size_ = Size.Empty;
            this.Resolution = Resolution;
        }

        public BitmapDoubleARGB(Size Size, PointF Resolution)
            : this(DoublesNew(Size), Resolution) { }

        public BitmapDoubleARGB(BitmapDoubleARGB From)
            : this(From.data.Convert(fx => fx.CloneSmart()), From.Resolution)
        { Tag = From.Tag; }

        /// <summary>
        /// Keys are prefix + "_" + a field number, and rows use "_3" followed by the row index, so
        /// prefix "bmp" stores rows as "bmp_30", "bmp_31" and so on. Tag is not written.
        /// </summary>
        public virtual void GetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            RecurSerializableDrawing.AddSize(info, prefix + 1.ToString(), Size_);
            RecurSerializableDrawing.AddPointF(info, prefix + 2.ToString(), Resolution_);
            for (int i = 0; i < data.Length; ++i)
                info.AddValue(prefix + 3.ToString() + i.ToString(), data[i]);
        }
        /// <summary>
        /// Size_ must be read before the rows because the loop takes its row count from
        /// Size.Height. It expects the same key scheme that GetObjectData writes.
        /// </summary>
        public virtual void SetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
        {
            prefix += "_";
            int ClassVersion = info.GetInt32(prefix + 0.ToString());
            Size_ = RecurSerializableDrawing.GetSize(info, prefix + 1.ToString());
            Resolution_ = RecurSerializableDrawing.GetPointF(info, prefix + 2.ToString());
            data = new double[Size.Height][];
            for (int i = 0; i < data.Length; ++i)
                data[i] = info.GetValue<double[]>(prefix + 3.ToString() + i.ToString());
        }

        public int BytesPerPixel { get { return 4 * 3 * 2; } }

        #region IBitmapEx Members

       public object Tag { get; set; }

        public Size Size { get { return Size_; } }

        public PointF Resolution { get { return Resolution_; } set { Resolution_ = value; } }

        /// <summary>
        /// Reads one channel of one pixel by offsetting into the interleaved row: for iX = 2, A is
        /// at index 8 and B at 11.
        /// </summary>
        public double this[int iX, int iY, ColorChannel Channel]
        {
            get
            {
                switch (Channel)
                {
                    case ColorChannel.A:
                        return data[iY][4 * iX + 0];
                    case ColorChannel.R:
                        return data[iY][4 * iX + 1];
                    case ColorChannel.G:
                        return data[iY][4 * iX + 2];
                    case ColorChannel.B:
                        return data[iY][4 * iX + 3];
                }
                // Channels other than A, R, G and B read as 0, while the setter below throws for
                // them.
                return 0;
            }
            set
            {
                switch (Channel)
                {
                    case ColorChannel.A:
                        data[iY][4 * iX + 0] = value;
                        break;
                    case ColorChannel.R:
                        data[iY][4 * iX + 1] = value;
                        break;
                    case ColorChannel.G:
                        data[iY][4 * iX + 2] = value;
                        break;
                    case ColorChannel.B:
                        data[iY][4 * iX + 3] = value;
                        break;
                    default:
                        throw new Exception("BitmapDoubleARGB.set: Unhandled ColorChannel = " + Channel.ToString() + ".");
                }
            }
        }

        /// <summary>
        /// C# evaluates arguments left to right, so each iX++ steps through A, R, G, B in turn; for
        /// iX = 2 it reads indices 8, 9, 10 and 11.
        /// </summary>
        public ColorDbl this[int iX, int iY]
        {
            get
            {
                var data = this.data[iY];
                iX *= 4;
                return ColorDbl.FromArgbUnchecked(data[iX++], data[iX++], data[iX++], data[iX++]);
            }
            set
            {
                var data = this.data[iY];
                iX *= 4;
                data[iX++] = value.A;
                data[iX++] = value.R;
                data[iX++] = value.G;
                data[iX++] = value.B;
            }
        }

        /// <summary>
        /// Forwards to the (x, y) indexer, so Point.X is the column and Point.Y the row.
        /// </summary>
        public ColorDbl this[Point pt]
        {
            get { return this[pt.X, pt.Y]; }
            set { this[pt.X, pt.Y] = value; }
        }

        /// <summary>
        /// The getter returns the live row, so writing into that array changes the bitmap directly.
        /// The setter copies the values element by element into the existing row and keeps no
        /// reference to the caller's array.
        /// </summary>
        public Double[] this[int iY]
        {
            get { return data[iY]; }
            set
            {
                // Checks the index, null and length before copying, so a row can never change
                // length through this setter.
                if (iY < 0 || iY >= this.data.Length)
                    throw new Exception("BitmapDoubleARGB.set[int]: Index = " + iY.ToString() + " out of range = [0," + this.data.Length.ToString() + "] (Size = " + Size.ToString() + ").");
                if (value == null)
                    throw new Exception("BitmapDoubleARGB.set[int]: Value cannot be null (Size = " + Size.ToString() + ").");
                if (value.Length != this.data[iY].Length)
                    throw new Exception("BitmapDoubleARGB.set[int]: Array size mismatch, value.Length = " + value.Length.ToString() + ", expected length = " + this.data[iY].Length.ToString() + " (Size = " + Size.ToString() + ").");
                var data = this.data[iY];
                for (int iX = 0; iX < value.Length; ++iX)
                    data[iX] = value[iX];
            }
        }

        #endregion

        public override string ToString()
        {
            // Appends the Size text to the default type-name string, for example
            // "...BitmapDoubleARGB.{Width=2, Height=3}".
            return base.ToString() + "." + Size.ToString();
        }

        #region ICloneable Members

        /// <summary>
        /// Goes through the copy constructor, so the clone gets its own rows and shares only Tag.
        /// </summary>
        public Object Clone() { return new BitmapDoubleARGB(this); }

        #endregion
    }

    /// <summary>
    /// Holds one double per pixel, and data[iY][iX] is the pixel value itself.
    /// </summary>
    public class BitmapDoubleGray :
        IBitmapDblGray, Basics.IRecurSerializable
    {
        const int ClassVersion = 0;

        Size Size_;
        PointF Resolution_;

        static double[][] FloatsNew(Size Size)
        {
            double[][] data = new double[Size.Height][];
            int len = Size.Width;
            for (int iY = 0; iY < data.Length; ++iY)
                data[iY] = new double[len];
            return data;
        }

        double[][] data = new double[0][]; // data[iY][iX]
        /// <summary>
        /// Stays Undefined unless SetObjectData sets it; it is exposed read-only through
        /// ColorChannel.
        /// </summary>
        ColorChannel ColorChannel_ = ColorChannel.Undefined;

        BitmapDoubleGray()
        { }

        /// <summary>
        /// Normalizes ragged input. A null outer array becomes empty, null rows become zero rows,
        /// and shorter rows are padded with zeros up to the longest row. For example, rows of
        /// length 2, null and 3 become three rows of 3. Rows are replaced inside the caller's outer
        /// array.
        /// </summary>
        public BitmapDoubleGray(double[][] data, PointF Resolution, bool Transpose)
        {
            if (data == null)
                data = new double[0][];

            int nMax = 0;
            for (int iY = 0; iY < data.Length; ++iY)
                nMax = Math.Max(nMax, data[iY].LengthSafe());
            for (int iY = 0; iY < data.Length; ++iY)
            {
                if (data[iY] == null)
                    data[iY] = new double[nMax];
                else if (nMax > data[iY].Length)
                {
                    var OldData = data[iY];
                    var NewData = new double[nMax];
                    for (int iX = 0; iX < OldData.Length; ++iX)
                        NewData[iX] = OldData[iX];
                    data[iY] = NewData;
                }
            }

            // nMax is set to the row count before the swap and is then used as the width; the 0.0
            // argument goes to ToColumnRowSwap.
            if (Transpose)
            {
                nMax = data.Length;
                data = data.ToColumnRowSwap(0.0);
            }

            this.data = data;
            // The width comes from nMax, not data[0].Length. Rows that all have length zero give a
            // width of 0 with a nonzero height.
            if (data.Length != 0)
                Size_ = new Size(nMax, data.Length);
            else
                Size_ = Size.Empty;
            this.Resolution = Resolution;
        }

        public BitmapDoubleGray(Size Size, PointF Resolution)
            : this(FloatsNew(Size), Resolution, false) { }

        /// <summary>
        /// The storage starts as zeros and is then overwritten with InitValue in every pixel.
        /// </summary>
        public BitmapDoubleGray(Size Size, PointF Resolution, double InitValue)
            : this(FloatsNew(Size), Resolution, false)
        {
            AssignConst(InitValue);
        }

        public BitmapDoubleGray(BitmapDoubleGray From)
            : this(From.data.Convert(fx => fx.CloneSmart()), From.Resolution, false)
        { Tag = From.Tag; }

        /// <summary>
        /// This uses the same scheme as the ARGB class, except that "_3" holds ColorChannel_ as an
        /// int and rows move to "_4" plus the row index.
        /// </summary>
        public virtual void GetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            RecurSerializableDrawing.AddSize(info, prefix + 1.ToString(), Size_);
            RecurSerializableDrawing.AddPointF(info, prefix + 2.ToString(), Resolution_);
            info.AddValue(prefix + 3.ToString(), (int)ColorChannel_);
            for (int i = 0; i < data.Length; ++i)
                info.AddValue(prefix + 4.ToString() + i.ToString(), data[i]);
        }
        /// <summary>
        /// The channel is cast straight from the stored int. Size must again be read before the
        /// rows.
        /// </summary>
        public virtual void SetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
        {
            prefix += "_";
            int ClassVersion = info.GetInt32(prefix + 0.ToString());
            Size_ = RecurSerializableDrawing.GetSize(info, prefix + 1.ToString());
            Resolution_ = RecurSerializableDrawing.GetPointF(info, prefix + 2.ToString());
            ColorChannel_ = (ColorChannel)info.GetInt32(prefix + 3.ToString());
            data = new double[Size.Height][];
            for (int i = 0; i < data.Length; ++i)
                data[i] = info.GetValue<double[]>(prefix + 4.ToString() + i.ToString());
        }

        #region IBitmapExColorGray Members

        public int BytesPerPixel { get { return sizeof(double); } }

        public object Tag { get; set; }

        public ColorChannel ColorChannel { get { return ColorChannel_; } }

        public Size Size { get { return Size_; } }

        public PointF Resolution { get { return Resolution_; } set { Resolution_ = value; } }

        /// <summary>
        /// Row first, as in storage: data[iY][iX].
        /// </summary>
        public double this[int iX, int iY]
        {
            get { return data[iY][iX]; }
            set { data[iY][iX] = value; }
        }

        public double this[Point pt]
        {
            get { return data[pt.Y][pt.X]; }
            set { data[pt.Y][pt.X] = value; }
        }

        /// <summary>
        /// Same contract as the ARGB row indexer: the getter returns the live row, and the setter
        /// copies into it after checks on index, null and length.
        /// </summary>
        public double[] this[int iY]
        {
            get { return data[iY]; }
            set
            {
                if (iY < 0 || iY >= this.data.Length)
                    throw new Exception("BitmapDoubleGray.set[int]: Index = " + iY.ToString() + " out of range = [0," + this.data.Length.ToString() + "] (Size = " + Size.ToString() + ").");
                if (value == null)
                    throw new Exception("BitmapDoubleGray.set[int]: Value cannot be null (Size = " + Size.ToString() + ").");
                if (value.Length != this.data[iY].Length)
                    throw new Exception("BitmapDoubleGray.set[int]: Array size mismatch, value.Length = " + value.Length.ToString() + ", expected length = " + this.data[iY].Length.ToString() + " (Size = " + Size.ToString() + ").");
                var data = this.data[iY];
                for (int iX = 0; iX < value.Length; ++iX)
                    data[iX] = value[iX];
            }
        }

        #endregion

        public override string ToString()
        {
            // Unlike the color classes, this also appends Resolution.
            return base.ToString() + "." + Size.ToString() + "." + Resolution.ToString();
        }

        #region ICloneable Members

        public object Clone() { return new BitmapDoubleGray(this);}

        #endregion

        /// <summary>
        /// Writes Value into every pixel of every row through the row-level AssignConst.
        /// </summary>
        public void AssignConst(double Value)
        {
            for (int iY = 0; iY < data.Length; ++iY)
                data[iY].AssignConst(Value);
        }
    }

    /// <summary>
    /// Pixel iX takes slots 3*iX to 3*iX+2 in R, G, B order. There is no alpha storage and no
    /// serialization.
    /// </summary>
    public class BitmapDoubleRGB : IBitmapDbl
    {
        Size Size_;
        PointF Resolution_;

        /// <summary>
        /// Three doubles per pixel: a 10x3 size gives 3 rows of 30.
        /// </summary>
        static double[][] DoublesNew(Size Size)
        {
            double[][] data = new double[Size.Height][];
            int len = Size.Width * 3;
            for (int iY = 0; iY < data.Length; ++iY)
                data[iY] = new double[len];
            return data;
        }

        double[][] data = new double[0][]; // data[iY][iX]

        /// <summary>
        /// Width is the first row's length divided by 3, truncated; like the ARGB class, it keeps
        /// the given array as storage.
        /// </summary>
        public BitmapDoubleRGB(double[][] data, PointF Resolution)
        {
            this.data = data;
            if (data.Length != 0)
                Size_ = new Size(data[0].Length/3, data.Length);
            else
                Size_ = Size.Empty;
            this.Resolution = Resolution;
        }

        public BitmapDoubleRGB(Size Size, PointF Resolution)
            : this(DoublesNew(Size), Resolution) { }

        public BitmapDoubleRGB(BitmapDoubleRGB From)
            : this (From.data.Convert(fx => fx.CloneSmart()), From.Resolution)
        { Tag = From.Tag; }

        #region IBitmapEx Members

        /// <summary>
        /// 3 * 8 bytes, one double for each of R, G and B.
        /// </summary>
        public int BytesPerPixel { get { return 3 * sizeof(double); } }

        public object Tag { get; set; }

        public Size Size { get { return Size_; } }

        public PointF Resolution { get { return Resolution_; } set { Resolution_ = value; } }

        /// <summary>
        /// Any other channel, including A, reads as 0, and the setter throws for it.
        /// </summary>
        public double this[int iX, int iY, ColorChannel Channel]
        {
            get
            {
                switch (Channel)
                {
                    case ColorChannel.R:
                        return data[iY][3 * iX + 0];
                    case ColorChannel.G:
                        return data[iY][3 * iX + 1];
                    case ColorChannel.B:
                        return data[iY][3 * iX + 2];
                    default:
                        return 0;
                }
            }
            set
            {
                switch (Channel)
                {
                    case ColorChannel.R:
                        data[iY][3 * iX + 0] = value;
                        break;
                    case ColorChannel.G:
                        data[iY][3 * iX + 1] = value;
                        break;
                    case ColorChannel.B:
                        data[iY][3 * iX + 2] = value;
                        break;
                    default:
                        throw new Exception("BitmapDoubleRGB.set: Unhandled ColorChannel = " + Channel.ToString() + ".");
                }
            }
        }

        /// <summary>
        /// Reads report alpha as a fixed 1.0, and writes drop value.A; for iX = 2 the slots are 6,
        /// 7 and 8.
        /// </summary>
        public ColorDbl this[int iX, int iY]
        {
            get
            {
                var data = this.data[iY];
                iX *= 3;
                return ColorDbl.FromArgbUnchecked(1.0, data[iX++], data[iX++], data[iX++]);
            }
            set
            {
                var data = this.data[iY];
                iX *= 3;
                data[iX++] = value.R;
                data[iX++] = value.G;
                data[iX++] = value.B;
            }
        }

        public ColorDbl this[Point pt]
        {
            get { return this[pt.X, pt.Y]; }
            set { this[pt.X, pt.Y] = value; }
        }

        /// <summary>
        /// Same row contract as the other classes, with rows of 3*Width doubles.
        /// </summary>
        public Double[] this[int iY]
        {
            get { return data[iY]; }
            set
            {
                if (iY < 0 || iY >= this.data.Length)
                    throw new Exception("BitmapDoubleRGB.set[int]: Index = " + iY.ToString() + " out of range = [0," + this.data.Length.ToString() + "] (Size = " + Size.ToString() + ").");
                if (value == null)
                    throw new Exception("BitmapDoubleRGB.set[int]: Value cannot be null (Size = " + Size.ToString() + ").");
                if (value.Length != this.data[iY].Length)
                    throw new Exception("BitmapDoubleRGB.set[int]: Array size mismatch, value.Length = " + value.Length.ToString() + ", expected length = " + this.data[iY].Length.ToString() + " (Size = " + Size.ToString() + ").");
                var data = this.data[iY];
                for (int iX = 0; iX < value.Length; ++iX)
                    data[iX] = value[iX];
            }
        }

        #endregion

        public override string ToString()
        {
            return base.ToString() + "." + Size.ToString();
        }

        #region ICloneable Members

        public Object Clone() { return new BitmapDoubleRGB(this); }

        #endregion
    }
}
