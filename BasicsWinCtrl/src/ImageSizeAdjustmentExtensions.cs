/*
 * Turns each ImageSizeAdjustment value into a display label, an icon, and the pixel size an image
 * should take inside a target area. ToStretchFactor chains the size steps: ToImageSize computes
 * the adjusted size, and that size is passed with the original image size to the Size extension
 * ToStretchFactor.
 */
using Basics;
using System.Drawing;

namespace BasicsWinCtrl
{
  public static class ImageSizeAdjustmentExtensions
  {
    /// <summary>
    /// Any value without its own case falls back to the enum member's name.
    /// </summary>
    public static string DisplayName(this ImageSizeAdjustment Adjust)
    {
      switch (Adjust)
      {
        case ImageSizeAdjustment.None: return "N/A";
        case ImageSizeAdjustment.StretchImage: return "Stretch image";
        case ImageSizeAdjustment.FitImageFull: return "Fit width and height";
        case ImageSizeAdjustment.FitImageWidth: return "Fit image width";
        case ImageSizeAdjustment.FitImageHeight: return "Fit image height";
        case ImageSizeAdjustment.Original: return "Original size";
        default: return Adjust.ToString();
      }
    }

    public static PointF ToStretchFactor(this ImageSizeAdjustment Adjust
                                        , Size ImageSize
                                        , Size TargetSize
                                        ) => ImageSize.ToStretchFactor(Adjust.ToImageSize(ImageSize, TargetSize));
    /// <summary>
    /// None, Original and any unlisted value leave the image size unchanged. StretchImage ignores
    /// the aspect ratio and returns the target size as it is.
    /// </summary>
    public static Size ToImageSize(this ImageSizeAdjustment Adjust, Size ImageSize, Size TargetSize)
    {
      switch (Adjust)
      {
        // The width comes from the target, and the height is that width divided by the image's
        // aspect ratio, rounded by ToInt. For example, ratio 2 and target width 400 give height
        // 200.
        case ImageSizeAdjustment.FitImageWidth: return new Size(TargetSize.Width, (TargetSize.Width / ImageSize.AspectRatio()).ToInt());
        case ImageSizeAdjustment.FitImageHeight: return new Size((TargetSize.Height * ImageSize.AspectRatio()).ToInt(), TargetSize.Height);
        case ImageSizeAdjustment.FitImageFull:
          // The larger aspect ratio decides the branch. For example, image ratio 2 against target
          // ratio 1.5 fits to width. Equal ratios go to FitImageHeight.
          if (ImageSize.AspectRatio() > TargetSize.AspectRatio())
            goto case ImageSizeAdjustment.FitImageWidth;
          else
            goto case ImageSizeAdjustment.FitImageHeight;
        case ImageSizeAdjustment.StretchImage: return TargetSize;
        case ImageSizeAdjustment.None: return ImageSize;
        case ImageSizeAdjustment.Original: return ImageSize;
        default: return ImageSize;
      }
    }

    /// <summary>
    /// Values with no case leave the switch and get the same empty icon that None returns.
    /// </summary>
    public static Icon ToIcon(this ImageSizeAdjustment Adjust)
    {
      switch (Adjust)
      {
        case ImageSizeAdjustment.StretchImage: return Resources.Icons.PreDef.ImageStrech;
        case ImageSizeAdjustment.FitImageFull: return Resources.Icons.PreDef.ImageFullWH;
        case ImageSizeAdjustment.FitImageWidth: return Resources.Icons.PreDef.ImageFullW;
        case ImageSizeAdjustment.FitImageHeight: return Resources.Icons.PreDef.ImageFullH;
        case ImageSizeAdjustment.Original: return Resources.Icons.PreDef.ImageFrame;
        case ImageSizeAdjustment.None: return Resources.Icons.PreDef.Empty;
      }
      return Resources.Icons.PreDef.Empty;
    }
  }
}
