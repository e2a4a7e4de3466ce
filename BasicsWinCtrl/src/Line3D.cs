namespace BasicsWinCtrl
{
    /// <summary>
    /// A line in space between two points; the 3-D twin of <see cref="LineDbl"/>.
    /// </summary>
    public struct Line3D
    {
        public PointDbl3D p1;
        public PointDbl3D p2;

        public Line3D(PointDbl3D p1, PointDbl3D p2)
        {
            this.p1 = p1;
            this.p2 = p2;
        }
    }
}
