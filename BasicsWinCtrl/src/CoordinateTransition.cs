/*
 * Wraps two caller-supplied delegates that map integer points from and to image coordinates, so
 * any pair of mappings can be passed where ICoordinateTransition is expected. Each method just
 * invokes its delegate on the given point.
 */
using System;
using System.Drawing;

namespace BasicsWinCtrl {

    /// <summary>
    /// Coordinate transition in integer pixel coordinates
    /// </summary>
    ///<remarks>
    /// Originally developed for transition image to picture box coordinates.
    /// </remarks>
    public class CoordinateTransition : ICoordinateTransition
    {
        private static CoordinateTransition Identity_;
        public static CoordinateTransition Identity
        {
            // Created on first read and then reused. Both delegates return their argument, so (3,
            // 4) maps to (3, 4) either way.
            get { if (Identity_ == null) Identity_ = new CoordinateTransition(pt => pt, pt => pt); return Identity_; }
        }

        private Func<Point, Point> ImagePointFrom_;
        private Func<Point, Point> ImagePointTo_;
        /// <summary>
        /// The delegates are neither checked nor required to be inverses of each other. A null
        /// delegate fails only when its method is called.
        /// </summary>
        public CoordinateTransition(Func<Point, Point> ImagePointFrom, Func<Point, Point> ImagePointTo)
        {
            ImagePointFrom_ = ImagePointFrom;
            ImagePointTo_ = ImagePointTo;
        }
        public Point ImagePointFrom(Point pt)
        {
            return ImagePointFrom_(pt);
        }
        public Point ImagePointTo(Point pt)
        {
            return ImagePointTo_(pt);
        }
    }
}
