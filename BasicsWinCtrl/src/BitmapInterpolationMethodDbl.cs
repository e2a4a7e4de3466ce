using System;
using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Gives the colour of BitmapDbl at the point ptF; PixelRegion is the area of the target pixel
    /// projected onto BitmapDbl.
    /// </summary>
    public delegate ColorDbl BitmapInterpolationMethodDbl(IBitmapDbl BitmapDbl, PointF ptF, PolygonF PixelRegion);
}
