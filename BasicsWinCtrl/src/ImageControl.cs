using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace BasicsWinCtrl
{
    /// <summary>
    /// The drawing control of <see cref="ImageWinCtrl"/>: an <see cref="ImageAreaControl"/> whose
    /// image may stand for a region of a larger source (the coordinate region), with conversions
    /// between image and source points.
    /// </summary>
    public class ImageControl : ImageAreaControl
    {
        private Rectangle CoordinateRegion_ = Rectangle.Empty;
        private Func<Point, Point> ImagePointFrom_ = null;
        private Func<Point, Point> ImagePointTo_ = null;
        private bool UseImageCoordinates_ = true;

        /// <summary>
        /// Shows Image as the part CoordinateRegion of a source; ImagePointFrom converts image
        /// points into source points, ImagePointTo back (null: identity).
        /// </summary>
        public void ImageWithCoordinates(Image Image, Rectangle CoordinateRegion, Func<Point, Point> ImagePointFrom, Func<Point, Point> ImagePointTo)
        {
            CoordinateRegion_ = CoordinateRegion;
            ImagePointFrom_ = ImagePointFrom;
            ImagePointTo_ = ImagePointTo;
            this.Image = Image;
        }

        /// <summary>
        /// Region of the source the image stands for.
        /// </summary>
        public Rectangle CoordinateRegion => CoordinateRegion_;

        /// <summary>
        /// True when the image is a part of a source with its own coordinates.
        /// </summary>
        public bool CoordinateRegionUsed => !CoordinateRegion_.IsEmpty && (Image == null || CoordinateRegion_ != new Rectangle(Point.Empty, Image.Size));

        /// <summary>
        /// Source point of an image point.
        /// </summary>
        public Point ImagePointFrom(Point pt) => ImagePointFrom_ != null ? ImagePointFrom_(pt) : pt;

        /// <summary>
        /// Image point of a source point.
        /// </summary>
        public Point ImagePointTo(Point pt) => ImagePointTo_ != null ? ImagePointTo_(pt) : pt;

        /// <summary>
        /// True: locations are given in image coordinates, false: in source coordinates.
        /// </summary>
        public bool UseImageCoordinates
        {
            get { return UseImageCoordinates_; }
            set
            {
                if (UseImageCoordinates_ == value) return;
                UseImageCoordinates_ = value;
                Invalidate();
                UseImageCoordinatesChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler UseImageCoordinatesChanged;

        /// <summary>
        /// Display stretch of the image.
        /// </summary>
        public PointF StretchFactor
        {
            get { return StretchFactorOverlay; }
            set { StretchFactorOverlay = value; }
        }
        public event EventHandler StretchFactorChanged
        {
            add { StretchFactorOverlayChanged += value; }
            remove { StretchFactorOverlayChanged -= value; }
        }

        /// <summary>
        /// The colour matrix the image is drawn with: channel selection, base matrix, range
        /// spread, gray and invert, in this order.
        /// </summary>
        public ColorMatrix ColorMatrixUsed
        {
            get
            {
                ColorMatrix m = ColorChannels.ToColorMatrix();
                if (ColorMatrixBase != null) m = ColorMatrixBase.Multiply(m);
                if (ColorRange != null) m = m.Multiply(ColorRange.ToColorMatrixFullSpread());
                if (Gray) m = m.ColorsGrayed();
                if (Invert) m = m.ColorsInverted();
                return m;
            }
        }

        /// <summary>
        /// Raised when anything <see cref="ColorMatrixUsed"/> is made of changed.
        /// </summary>
        public event EventHandler ColorMatrixUsedChanged
        {
            add { ColorChannelsChanged += value; ColorMatrixBaseChanged += value; ColorRangeChanged += value; GrayChanged += value; InvertChanged += value; }
            remove { ColorChannelsChanged -= value; ColorMatrixBaseChanged -= value; ColorRangeChanged -= value; GrayChanged -= value; InvertChanged -= value; }
        }
    }
}
