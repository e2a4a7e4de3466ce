using System;
using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A bitmap with one float per colour channel (ColorF pixels, 0 .. 1 the displayable range).
    /// </summary>
    public interface IBitmapF : ICloneable
    {
        int BytesPerPixel { get; }
        object Tag { get; set; }
        Size Size { get; }
        PointF Resolution { get; set; }
        float this[int iX, int iY, ColorChannel Channel] { get; set; }
        ColorF this[int iX, int iY] { get; set; }
        ColorF this[Point pt] { get; set; }
    }
}
