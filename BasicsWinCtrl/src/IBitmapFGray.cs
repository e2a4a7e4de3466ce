using System;
using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A bitmap with one float per pixel, the value of one colour channel.
    /// </summary>
    public interface IBitmapFGray : ICloneable
    {
        int BytesPerPixel { get; }
        object Tag { get; set; }
        ColorChannel ColorChannel { get; }
        Size Size { get; }
        PointF Resolution { get; set; }
        float this[int iX, int iY] { get; set; }
        float this[Point pt] { get; set; }
        float[] this[int iY] { get; set; }
    }
}
