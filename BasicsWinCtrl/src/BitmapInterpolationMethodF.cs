using System;
using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Gives the colour of BitmapF at the point ptF; PixelRegion is the area of the target pixel
    /// projected onto BitmapF.
    /// </summary>
    public delegate ColorF BitmapInterpolationMethodF(IBitmapF BitmapF, PointF ptF, PolygonF PixelRegion);
}
