using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Pixels are stored as three floats per pixel in R, G, B order, with no alpha, so each row
    /// holds Width * 3 values.
    /// </summary>
    public class BitmapFloatRGB : IBitmapF
    {
        Size Size_;
        PointF Resolution_;

        static float[][] FloatsNew(Size Size)
        {
            float[][] data = new float[Size.Height][];
            int len = Size.Width * 3;
            for (int iY = 0; iY < data.Length; ++iY)
                data[iY] = new float[len];
            return data;
        }

        float[][] data = new float[0][]; // data[iY][3 * iX + channel]

        /// <summary>
        /// The array is kept by reference. Width is the first row's length divided by 3.
        /// </summary>
        public BitmapFloatRGB(float[][] data, PointF Resolution)
        {
            this.data = data;
            if (data.Length != 0)
                Size_ = new Size(data[0].Length / 3, data.Length);
            else
                Size_ = Size.Empty;
            this.Resolution = Resolution;
        }

        public BitmapFloatRGB(Size Size, PointF Resolution)
            : this(FloatsNew(Size), Resolution) { }

        /// <summary>
        /// The gray value goes to R, G and B. The Tag is taken over.
        /// </summary>
        public BitmapFloatRGB(IBitmapFGray Gray)
            : this(FloatsNew(Gray.Size), Gray.Resolution)
        {
            for (int iY = 0; iY < Size_.Height; ++iY)
            {
                var row = data[iY];
                for (int iX = 0, i = 0; iX < Size_.Width; ++iX)
                {
                    float v = Gray[iX, iY];
                    row[i++] = v;
                    row[i++] = v;
                    row[i++] = v;
                }
            }
            Tag = Gray.Tag;
        }

        public BitmapFloatRGB(BitmapFloatRGB From)
            : this(From.data.Convert(fx => fx.CloneSmart()), From.Resolution)
        { Tag = From.Tag; }

        public int BytesPerPixel { get { return 3 * sizeof(float); } }

        public object Tag { get; set; }

        public Size Size { get { return Size_; } }

        public PointF Resolution { get { return Resolution_; } set { Resolution_ = value; } }

        /// <summary>
        /// Alpha is not stored: it reads as 1 and cannot be written.
        /// </summary>
        public float this[int iX, int iY, ColorChannel Channel]
        {
            get
            {
                switch (Channel)
                {
                    case ColorChannel.A: return 1f;
                    case ColorChannel.R: return data[iY][3 * iX + 0];
                    case ColorChannel.G: return data[iY][3 * iX + 1];
                    case ColorChannel.B: return data[iY][3 * iX + 2];
                }
                return 0;
            }
            set
            {
                switch (Channel)
                {
                    case ColorChannel.R: data[iY][3 * iX + 0] = value; break;
                    case ColorChannel.G: data[iY][3 * iX + 1] = value; break;
                    case ColorChannel.B: data[iY][3 * iX + 2] = value; break;
                    default:
                        throw new Exception("BitmapFloatRGB.set: Unhandled ColorChannel = " + Channel.ToString() + ".");
                }
            }
        }

        public ColorF this[int iX, int iY]
        {
            get
            {
                var row = data[iY];
                iX *= 3;
                // Alpha is not stored, so every pixel reads back as opaque (1).
                return ColorF.FromArgb(1f, row[iX], row[iX + 1], row[iX + 2]);
            }
            set
            {
                var row = data[iY];
                iX *= 3;
                row[iX] = value.R;
                row[iX + 1] = value.G;
                row[iX + 2] = value.B;
            }
        }

        public ColorF this[Point pt]
        {
            get { return this[pt.X, pt.Y]; }
            set { this[pt.X, pt.Y] = value; }
        }

        /// <summary>
        /// The live row array, R, G, B per pixel.
        /// </summary>
        public float[] this[int iY]
        {
            get { return data[iY]; }
        }

        public override string ToString()
        {
            return base.ToString() + "." + Size.ToString();
        }

        public object Clone() { return new BitmapFloatRGB(this); }
    }
}
