using System;
using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A bitmap with one double per colour channel (ColorDbl pixels).
    /// </summary>
    public interface IBitmapDbl : ICloneable
    {
        int BytesPerPixel { get; }
        object Tag { get; set; }
        Size Size { get; }
        PointF Resolution { get; set; }
        double this[int iX, int iY, ColorChannel Channel] { get; set; }
        ColorDbl this[int iX, int iY] { get; set; }
        ColorDbl this[Point pt] { get; set; }
        double[] this[int iY] { get; set; }
    }
}
