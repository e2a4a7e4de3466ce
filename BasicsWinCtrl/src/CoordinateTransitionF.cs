/*
 * Floating-point counterpart of the integer transition: two stored delegates carry PointF values
 * from and to image coordinates. Each interface method forwards its point to one of them.
 */
using System;
using System.Drawing;

namespace BasicsWinCtrl {

    /// <summary>
    /// Coordinate transition in floating point number pixel coordinates
    /// </summary>
    public class CoordinateTransitionF : ICoordinateTransitionF
    {
        private static CoordinateTransitionF Identity_;
        public static CoordinateTransitionF Identity
        {
            // Built on first access and reused afterwards. Both lambdas return their argument, so
            // (1.5, 2.25) comes back as (1.5, 2.25).
            get { if (Identity_ == null) Identity_ = new CoordinateTransitionF(ptF => ptF, ptF => ptF); return Identity_; }
        }

        private Func<PointF, PointF> ImagePointFrom_;
        private Func<PointF, PointF> ImagePointTo_;
        /// <summary>
        /// Nothing ties the two delegates together, so the caller decides whether ImagePointTo
        /// undoes ImagePointFrom.
        /// </summary>
        public CoordinateTransitionF(Func<PointF, PointF> ImagePointFrom, Func<PointF, PointF> ImagePointTo)
        {
            ImagePointFrom_ = ImagePointFrom;
            ImagePointTo_ = ImagePointTo;
        }
        public PointF ImagePointFrom(PointF ptF)
        {
            return ImagePointFrom_(ptF);
        }
        public PointF ImagePointTo(PointF ptF)
        {
            return ImagePointTo_(ptF);
        }
    }
}
