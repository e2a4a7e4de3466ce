using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A line between two points with integer coordinates; the int twin of <see cref="LineF"/>.
    /// </summary>
    public struct Line
    {
        public Point p1;
        public Point p2;

        public Line(Point p1, Point p2)
        {
            this.p1 = p1;
            this.p2 = p2;
        }

        public Point[] ToPoints() { return new Point[] { p1, p2 }; }
    }
}
