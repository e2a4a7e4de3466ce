using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// An axis-parallel box in space with double coordinates, given by its location (minimum corner) and size.
    /// </summary>
    public struct CuboidDbl3D
    {
        public PointDbl3D Location;
        public SizeDbl3D Size;

        public CuboidDbl3D(PointDbl3D Location, SizeDbl3D Size)
        {
            this.Location = Location;
            this.Size = Size;
        }

        /// <summary>The box spanned by a range on each axis.</summary>
        public CuboidDbl3D(RangeScalar RangeX, RangeScalar RangeY, RangeScalar RangeZ)
            : this(new PointDbl3D(RangeX.Min, RangeY.Min, RangeZ.Min), new SizeDbl3D(RangeX.Max - RangeX.Min, RangeY.Max - RangeY.Min, RangeZ.Max - RangeZ.Min))
        {
        }

        /// <summary>The extent along X.</summary>
        public RangeScalar RangeX { get { return new RangeScalar(Location.X, Location.X + Size.Width); } }

        /// <summary>The extent along Y.</summary>
        public RangeScalar RangeY { get { return new RangeScalar(Location.Y, Location.Y + Size.Height); } }

        /// <summary>The extent along Z.</summary>
        public RangeScalar RangeZ { get { return new RangeScalar(Location.Z, Location.Z + Size.Depth); } }

        public override string ToString() { return "{Location=" + Location.ToString() + ", Size=" + Size.ToString() + "}"; }
    }
}
