using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A polygon with integer corners; the int twin of <see cref="PolygonF"/>.
    /// </summary>
    public class Polygon
    {
        public Point[] Points;

        public Polygon(Point[] Points)
        {
            this.Points = Points;
        }
    }
}
