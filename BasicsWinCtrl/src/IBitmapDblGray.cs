using System;
using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A bitmap with one double per pixel, the value of one colour channel.
    /// </summary>
    public interface IBitmapDblGray : ICloneable
    {
        int BytesPerPixel { get; }
        object Tag { get; set; }
        ColorChannel ColorChannel { get; }
        Size Size { get; }
        PointF Resolution { get; set; }
        double this[int iX, int iY] { get; set; }
        double this[Point pt] { get; set; }
        double[] this[int iY] { get; set; }
    }
}
