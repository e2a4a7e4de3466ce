using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// An image point together with a value found there.
    /// </summary>
    public class PointWithFloat
    {
        public Point Point;
        public float Value;

        public override string ToString() { return "Value=" + Value.ToString() + ".Point=" + Point.ToString(); }
    }
}
