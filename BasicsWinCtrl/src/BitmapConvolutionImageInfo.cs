using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Result information of a convolution run: the size of the convolved image, or Canceled when
    /// the run was stopped through its progress handler.
    /// </summary>
    public class BitmapConvolutionImageInfo
    {
        public BitmapConvolutionImageInfo(Size Size)
        {
            this.Size = Size;
        }

        public Size Size { get; private set; }

        public bool Canceled { get; set; }
    }
}
