using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Pixels are stored as four floats per pixel in A, R, G, B order (the layout of
    /// BitmapRowFloatARGB), so each row holds Width * 4 values.
    /// </summary>
    public class BitmapFloatARGB : IBitmapF
    {
        Size Size_;
        PointF Resolution_;

        static float[][] FloatsNew(Size Size)
        {
            float[][] data = new float[Size.Height][];
            int len = Size.Width * 4;
            for (int iY = 0; iY < data.Length; ++iY)
                data[iY] = new float[len];
            return data;
        }

        float[][] data = new float[0][]; // data[iY][4 * iX + channel]

        /// <summary>
        /// The array is kept by reference, not copied. Width is the first row's length divided by
        /// 4.
        /// </summary>
        public BitmapFloatARGB(float[][] data, PointF Resolution)
        {
            this.data = data;
            if (data.Length != 0)
                Size_ = new Size(data[0].Length / 4, data.Length);
            else
                Size_ = Size.Empty;
            this.Resolution = Resolution;
        }

        public BitmapFloatARGB(Size Size, PointF Resolution)
            : this(FloatsNew(Size), Resolution) { }

        /// <summary>
        /// The gray value goes to R, G and B; alpha is 1. The Tag is taken over.
        /// </summary>
        public BitmapFloatARGB(IBitmapFGray Gray)
            : this(FloatsNew(Gray.Size), Gray.Resolution)
        {
            for (int iY = 0; iY < Size_.Height; ++iY)
            {
                var row = data[iY];
                for (int iX = 0, i = 0; iX < Size_.Width; ++iX)
                {
                    float v = Gray[iX, iY];
                    row[i++] = 1f;
                    row[i++] = v;
                    row[i++] = v;
                    row[i++] = v;
                }
            }
            Tag = Gray.Tag;
        }

        public BitmapFloatARGB(BitmapFloatARGB From)
            : this(From.data.Convert(fx => fx.CloneSmart()), From.Resolution)
        { Tag = From.Tag; }

        public int BytesPerPixel { get { return 4 * sizeof(float); } }

        public object Tag { get; set; }

        public Size Size { get { return Size_; } }

        public PointF Resolution { get { return Resolution_; } set { Resolution_ = value; } }

        /// <summary>
        /// Reading any channel other than A, R, G or B returns 0, writing one throws.
        /// </summary>
        public float this[int iX, int iY, ColorChannel Channel]
        {
            get
            {
                switch (Channel)
                {
                    case ColorChannel.A: return data[iY][4 * iX + 0];
                    case ColorChannel.R: return data[iY][4 * iX + 1];
                    case ColorChannel.G: return data[iY][4 * iX + 2];
                    case ColorChannel.B: return data[iY][4 * iX + 3];
                }
                return 0;
            }
            set
            {
                switch (Channel)
                {
                    case ColorChannel.A: data[iY][4 * iX + 0] = value; break;
                    case ColorChannel.R: data[iY][4 * iX + 1] = value; break;
                    case ColorChannel.G: data[iY][4 * iX + 2] = value; break;
                    case ColorChannel.B: data[iY][4 * iX + 3] = value; break;
                    default:
                        throw new Exception("BitmapFloatARGB.set: Unhandled ColorChannel = " + Channel.ToString() + ".");
                }
            }
        }

        public ColorF this[int iX, int iY]
        {
            get
            {
                var row = data[iY];
                iX *= 4;
                return ColorF.FromArgb(row[iX], row[iX + 1], row[iX + 2], row[iX + 3]);
            }
            set
            {
                var row = data[iY];
                iX *= 4;
                row[iX] = value.A;
                row[iX + 1] = value.R;
                row[iX + 2] = value.G;
                row[iX + 3] = value.B;
            }
        }

        public ColorF this[Point pt]
        {
            get { return this[pt.X, pt.Y]; }
            set { this[pt.X, pt.Y] = value; }
        }

        /// <summary>
        /// The live row array, A, R, G, B per pixel.
        /// </summary>
        public float[] this[int iY]
        {
            get { return data[iY]; }
        }

        public override string ToString()
        {
            return base.ToString() + "." + Size.ToString();
        }

        public object Clone() { return new BitmapFloatARGB(this); }
    }
}
