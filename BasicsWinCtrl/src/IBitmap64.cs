using System;
using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A bitmap with 16 bits per colour channel (Color64 pixels).
    /// </summary>
    public interface IBitmap64 : ICloneable
    {
        int BytesPerPixel { get; }
        Size Size { get; }
        PointF Resolution { get; set; }
        Color64 this[int iX, int iY] { get; set; }
        Color64 this[Point pt] { get; set; }
        /// <summary>The bytes of a row (the stored row itself, not a copy).</summary>
        byte[] this[int Row] { get; }
    }
}
