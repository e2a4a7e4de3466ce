using System;
using System.ComponentModel;
using Numerics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Histogram of the pixel values of a 64 bit bitmap: the value of a pixel is what
    /// <see cref="ColorFilter"/> reads from it (e.g. one colour channel), by default the mean of
    /// its colour channels, in colour channel units.
    /// </summary>
    [DisplayName("Bitmap histogram")]
    public class Histogram_Bitmap64 : Histogram_Simple
    {
        private IBitmap64 Bitmap64_;
        private Func<Color64, int> ColorFilter_ = c => (c.R + c.G + c.B) / 3;

        public Histogram_Bitmap64() { }
        public Histogram_Bitmap64(Histogram_Bitmap64 From) : base(From)
        {
            Bitmap64_ = From.Bitmap64_;
            ColorFilter_ = From.ColorFilter_;
        }

        /// <summary>
        /// The bitmap whose pixel values are counted.
        /// </summary>
        public new IBitmap64 Value
        {
            get { return Bitmap64_; }
            set { Bitmap64_ = value; UpdateValues(); }
        }

        /// <summary>
        /// Value of a pixel.
        /// </summary>
        public Func<Color64, int> ColorFilter
        {
            get { return ColorFilter_; }
            set { if (ColorFilter_ == value) return; ColorFilter_ = value; UpdateValues(); }
        }

        private void UpdateValues()
        {
            if (Bitmap64_ == null) { base.Value = new double[0]; return; }
            System.Drawing.Size S = Bitmap64_.Size;
            double[] v = new double[S.Width * S.Height];
            int k = 0;
            for (int y = 0; y < S.Height; y++)
                for (int x = 0; x < S.Width; x++)
                {
                    v[k++] = ColorFilter_(Bitmap64_[x, y]);
                }
            base.Value = v;
        }

        public override object Clone()
        {
            return new Histogram_Bitmap64(this);
        }
    }
}
