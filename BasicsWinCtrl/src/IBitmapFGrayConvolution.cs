namespace BasicsWinCtrl
{
    /// <summary>
    /// A convolution filter for grey float bitmaps.
    /// </summary>
    public interface IBitmapFGrayConvolution
    {
        BitmapConvolutionImageInfo Convolve(IBitmapFGray FromBitmapF, IBitmapFGray ToBitmapF, BitmapRegionSelector[] Frames, ProgressEventHandler OnProgress);
    }
}
