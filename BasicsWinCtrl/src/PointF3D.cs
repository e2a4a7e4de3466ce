namespace BasicsWinCtrl
{
    /// <summary>
    /// A point in space with float coordinates.
    /// </summary>
    public struct PointF3D
    {
        public float X;
        public float Y;
        public float Z;

        public PointF3D(float X, float Y, float Z)
        {
            this.X = X;
            this.Y = Y;
            this.Z = Z;
        }
    }
}
