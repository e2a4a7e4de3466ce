namespace BasicsWinCtrl
{
    /// <summary>
    /// A plane in space through an origin, spanned by two basis vectors.
    /// </summary>
    public class Plane3D
    {
        public PointDbl3D Origin;
        public PointDbl3D BasisX;
        public PointDbl3D BasisY;
    }
}
