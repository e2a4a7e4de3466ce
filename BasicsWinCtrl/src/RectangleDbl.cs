/*
 * Holds a rectangle as four public double fields, X and Y for the top-left corner plus Width and
 * Height. Location and Size read and write those same fields through PointDbl and SizeDbl values.
 */
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A rectangle with double coordinates, given by its location (top left) and size.
    /// </summary>
    public struct RectangleDbl
    {
        public double X;
        public double Y;
        public double Width;
        public double Height;

        public RectangleDbl(double X, double Y, double Width, double Height)
        {
            this.X = X;
            this.Y = Y;
            this.Width = Width;
            this.Height = Height;
        }

        public RectangleDbl(PointDbl Location, SizeDbl Size) : this(Location.X, Location.Y, Size.Width, Size.Height)
        {
        }

        public PointDbl Location { get { return new PointDbl(X, Y); } set { X = value.X; Y = value.Y; } }

        public SizeDbl Size { get { return new SizeDbl(Width, Height); } set { Width = value.Width; Height = value.Height; } }

        /// <summary>
        /// Each double is turned into text with the current culture's number format.
        /// </summary>
        public override string ToString() { return "{X=" + X + ", Y=" + Y + ", Width=" + Width + ", Height=" + Height + "}"; }
    }
}
