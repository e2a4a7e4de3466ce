using System;
using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A bitmap with one 16-bit value per pixel, the value of one colour channel.
    /// </summary>
    public interface IBitmap16Gray
    {
        int BytesPerPixel { get; }
        ColorChannel ColorChannel { get; set; }
        Size Size { get; }
        PointF Resolution { get; set; }
        ushort this[int iX, int iY] { get; set; }
        ushort this[Point pt] { get; set; }
        byte[] this[int iY] { get; set; }
    }
}
