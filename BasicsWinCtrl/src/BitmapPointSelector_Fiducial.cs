using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A fiducial point: a point selector of a fiducial type at a given location, not draggable.
    /// </summary>
    public class BitmapPointSelector_Fiducial : BitmapPointSelector
    {
        public BitmapPointSelector_Fiducial(PointTypes PointType, PointF Point)
        {
            this.PointType = PointType;
            this.Point = Point;
            PointDraggingAllowed = false;
        }
    }
}
