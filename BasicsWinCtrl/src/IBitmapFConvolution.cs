using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A convolution filter for colour float bitmaps: writes the convolution of FromBitmapF into
    /// ToBitmapF (both of the same size), within the frames when given.
    /// </summary>
    public interface IBitmapFConvolution
    {
        string Name { get; }
        Icon Icon { get; }
        string ToolTipText { get; }
        bool SameAs(IBitmapFConvolution BitmapFConvolution);
        BitmapConvolutionImageInfo Convolve(IBitmapF FromBitmapF, IBitmapF ToBitmapF, BitmapRegionSelector[] Frames, ProgressEventHandler ProgressReport);
    }
}
