using System;
using System.ComponentModel;
using Numerics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Histogram of the pixel values of a 64 bit bitmap: the value of a pixel is the mean of its
    /// colour channels weighted by <see cref="ColorFilter"/> (a channel filter such as pure red
    /// selects that channel), in colour channel units.
    /// </summary>
    [DisplayName("Bitmap histogram")]
    public class Histogram_Bitmap64 : Histogram_Simple
    {
        private IBitmap64 Bitmap64_;
        private Color64 ColorFilter_ = Color64.FromArgb(Color64.ColorChannelMax, Color64.ColorChannelMax, Color64.ColorChannelMax);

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
        /// Weights of the colour channels.
        /// </summary>
        public Color64 ColorFilter
        {
            get { return ColorFilter_; }
            set { if (ColorFilter_ == value) return; ColorFilter_ = value; UpdateValues(); }
        }

        private void UpdateValues()
        {
            if (Bitmap64_ == null) { base.Value = new double[0]; return; }
            System.Drawing.Size S = Bitmap64_.Size;
            double wr = ColorFilter_.R, wg = ColorFilter_.G, wb = ColorFilter_.B, w = wr + wg + wb;
            if (w <= 0) { wr = wg = wb = 1; w = 3; }
            double[] v = new double[S.Width * S.Height];
            int k = 0;
            for (int y = 0; y < S.Height; y++)
                for (int x = 0; x < S.Width; x++)
                {
                    Color64 c = Bitmap64_[x, y];
                    v[k++] = (wr * c.R + wg * c.G + wb * c.B) / w;
                }
            base.Value = v;
        }

        public override object Clone()
        {
            return new Histogram_Bitmap64(this);
        }
    }
}
