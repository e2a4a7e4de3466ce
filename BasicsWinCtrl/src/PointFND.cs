using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A point with any number of float coordinates (the float twin of <see cref="PointND"/>).
    /// </summary>
    public class PointFND
    {
        public float[] Coordinates;

        public PointFND(float[] Coordinates)
        {
            this.Coordinates = Coordinates;
        }

        public int Length { get { return Coordinates.LengthSafe(); } }

        public override string ToString()
        {
            return "Length=" + Length.ToString() + ".Coordinates=" + Coordinates.Convert(fx => fx.ToString()).Concat("/");
        }
    }
}
