using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// How a pixel value between pixel centres is obtained (see BitmapInterpolationModeExtensions).
    /// </summary>
    public enum BitmapInterpolationMode
    {
        NearestPixel,
        BiLinear,
        BiCubic,
        WeightedAverage,
        LeastSquarePlane
    }
}
