using System.Drawing;

namespace BasicsWinCtrl {
    /// <summary>
    /// Coordinate transition class from data cube coordinate system to picture box
    /// </summary>
    /// <remarks>
    /// In this case it assumes that
    ///     - the coordinate system is independent from the factor stretching the data cube plane to a 
    ///       gray scale image, which may be split into equal sized sub-images and that
    ///     - the offset in CoordinateSystem is the image point of the reference point 
    /// </remarks>
    public class CoordinateTransitionFromCoordinateSystem : ICoordinateTransitionF
    {
        public CoordinateTransitionFromCoordinateSystem() { }

        public CoordinateTransitionFromCoordinateSystem(CoordinateSystemF CoordinateSystem, PointF StretchFactorOriginal, PointF StretchFactorSystem)
        {
            this.CoordinateSystem = CoordinateSystem;
            this.StretchFactorOriginal = StretchFactorOriginal;
            this.StretchFactorSystem = StretchFactorSystem;
        }
        /// <summary>
        /// Factor by which the image was stretched in the corresponding coordinate system, e.g. the coordinate system of data cube plane
        /// </summary>
        public PointF StretchFactorSystem { get; set; }
        /// <summary>
        /// Factor by which the original image was stretched before transformation in the corresponding coordinate system.
        /// If empty, CoordinateSystem is assumed to be independent of the original image.
        /// </summary>
        public PointF StretchFactorOriginal { get; set; }
        public CoordinateSystemF CoordinateSystem { get; set; }
        /// <summary>
        /// Undoes ImagePointTo in reverse order: divide by the system stretch, map from the
        /// coordinate system, then divide by the original stretch. E.g. system stretch (2,2) and no
        /// other steps turn (10,6) into (5,3).
        /// </summary>
        public PointF ImagePointFrom(PointF pt)
        {
            // An empty or irregular stretch factor skips that step instead of dividing by zero.
            if (StretchFactorSystem.IsRegularAndNonEmpty())
                pt = pt.Divide(StretchFactorSystem);
            // A null or irregular coordinate system leaves the point unchanged, so only the
            // stretch factors apply.
            if (CoordinateSystem.IsNotNullAndRegular())
                pt = CoordinateSystem.FromOrg(pt);
            if (StretchFactorOriginal.IsRegularAndNonEmpty())
                pt = pt.Divide(StretchFactorOriginal);
            return pt;
        }
        /// <summary>
        /// Multiplies by the original stretch, maps to the coordinate system origin frame, then
        /// multiplies by the system stretch; the order must mirror ImagePointFrom so the two stay
        /// inverse.
        /// </summary>
        public PointF ImagePointTo(PointF pt)
        {
            if (StretchFactorOriginal.IsRegularAndNonEmpty())
                pt = pt.Multiply(StretchFactorOriginal);
            if (CoordinateSystem.IsNotNullAndRegular())
                pt = CoordinateSystem.ToOrg(pt);
            if (StretchFactorSystem.IsRegularAndNonEmpty())
                pt = pt.Multiply(StretchFactorSystem);
            return pt;
        }
        /// <summary>
        /// Inverse transformation with inverse coordinate system
        /// </summary>
        public CoordinateTransitionFromCoordinateSystem Inverse
        {
            get
            {
                // Passing reciprocals in swapped positions keeps the step order inverted, so the
                // original stretch of the result is one over this system stretch. Empty factors
                // stay empty and are still skipped; CoordinateSystem is read without a null check
                // here.
                return new CoordinateTransitionFromCoordinateSystem(CoordinateSystem.Inverse,
                    StretchFactorSystem.IsRegularAndNonEmpty() ? StretchFactorSystem.ToReciprocal() : PointF.Empty,
                    StretchFactorOriginal.IsRegularAndNonEmpty() ? StretchFactorOriginal.ToReciprocal() : PointF.Empty);
            }
        }
    }
}
