using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// How an image is stretched: by changing its number of pixels, or by changing only its
    /// resolution.
    /// </summary>
    public enum BitmapStretchingMode
    {
        ChangeNumberOfPixels,
        ChangeResolution
    }
}
