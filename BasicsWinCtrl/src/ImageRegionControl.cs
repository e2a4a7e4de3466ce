/*
 * Draws an image scaled per axis and shifted so that a chosen image point lands on an alignment
 * point of the client area. Each property setter stores its value and invalidates, and it returns
 * early when the value is unchanged. OnPaint reads ImageOrigin for the position and uses a colour
 * matrix to zero the unselected RGB channels. When an image is set, the background is only painted
 * if PaintBackground is true.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Shows an image stretched by <see cref="StretchFactor"/> so that its point
    /// <see cref="ReferencePoint"/> lies at the <see cref="ReferenceAlignment"/> point of the
    /// control, drawing only the selected colour channels.
    /// </summary>
    public class ImageRegionControl : BaseControl
    {
        public ImageRegionControl()
        {
            DoubleBuffered = true;
            // Every alignment except the left and top ones places the anchor by the client width
            // or height, so a resize has to repaint.
            SizeChanged += (ss, ee) => Invalidate();
        }

        private Image Image_;
        public Image Image
        {
            get { return Image_; }
            set { Image_ = value; Invalidate(); }
        }

        private PointF StretchFactor_ = new PointF(1f, 1f);
        public PointF StretchFactor
        {
            get { return StretchFactor_; }
            // Factors of zero or below are ignored, so the drawn width and height always stay
            // positive.
            set { if (StretchFactor_ == value || value.X <= 0 || value.Y <= 0) return; StretchFactor_ = value; Invalidate(); }
        }

        private PointF ReferencePoint_ = PointF.Empty;
        /// <summary>
        /// Image point (pixels) placed at the alignment point of the control.
        /// </summary>
        public PointF ReferencePoint
        {
            get { return ReferencePoint_; }
            set { if (ReferencePoint_ == value) return; ReferencePoint_ = value; Invalidate(); }
        }

        private ContentAlignment ReferenceAlignment_ = ContentAlignment.TopLeft;
        public ContentAlignment ReferenceAlignment
        {
            get { return ReferenceAlignment_; }
            set { if (ReferenceAlignment_ == value) return; ReferenceAlignment_ = value; Invalidate(); }
        }

        private bool PaintBackground_ = false;
        /// <summary>
        /// Fills the area around the image with the back colour.
        /// </summary>
        public bool PaintBackground
        {
            get { return PaintBackground_; }
            set { if (PaintBackground_ == value) return; PaintBackground_ = value; Invalidate(); }
        }

        private ColorsRGB ColorChannels_ = ColorsRGB.RGB;
        /// <summary>
        /// Colour channels drawn; the others are drawn black.
        /// </summary>
        public ColorsRGB ColorChannels
        {
            get { return ColorChannels_; }
            set { if (ColorChannels_ == value) return; ColorChannels_ = value; Invalidate(); }
        }

        /// <summary>
        /// Control location of the image origin.
        /// </summary>
        public PointF ImageOrigin
        {
            get
            {
                Rectangle rc = ClientRectangle;
                // The default anchor is the top-left corner; the two switches set x from the
                // alignment's column and y from its row, each on its own.
                float ax = rc.Left, ay = rc.Top;
                switch (ReferenceAlignment_)
                {
                    case ContentAlignment.TopCenter: case ContentAlignment.MiddleCenter: case ContentAlignment.BottomCenter: ax = rc.Left + 0.5f * rc.Width; break;
                    case ContentAlignment.TopRight: case ContentAlignment.MiddleRight: case ContentAlignment.BottomRight: ax = rc.Right; break;
                }
                switch (ReferenceAlignment_)
                {
                    case ContentAlignment.MiddleLeft: case ContentAlignment.MiddleCenter: case ContentAlignment.MiddleRight: ay = rc.Top + 0.5f * rc.Height; break;
                    case ContentAlignment.BottomLeft: case ContentAlignment.BottomCenter: case ContentAlignment.BottomRight: ay = rc.Bottom; break;
                }
                // For example, MiddleCenter on a 200x100 client gives the anchor (100, 50); with
                // ReferencePoint (10, 20) and stretch (2, 2) the origin is (80, 10).
                return new PointF(ax - ReferencePoint_.X * StretchFactor_.X, ay - ReferencePoint_.Y * StretchFactor_.Y);
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // When an image is set and PaintBackground is false, the area around the image is left
            // uncleared.
            if (PaintBackground_ || Image_ == null) base.OnPaintBackground(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Image_ == null) return;
            PointF o = ImageOrigin;
            // A 300x200 image with stretch (0.5, 2) is drawn 150x400 from the origin.
            RectangleF dest = new RectangleF(o.X, o.Y, Image_.Width * StretchFactor_.X, Image_.Height * StretchFactor_.Y);
            ColorChannel[] cc = ClassExtensions.ToColorChannels(ColorChannels_);
            float r = 0, g = 0, b = 0;
            // Each selected channel gets 1 on the matrix diagonal, and the others keep 0, so their
            // output is zero; alpha passes through unchanged.
            foreach (ColorChannel c in cc) { if (c == ColorChannel.R) r = 1; else if (c == ColorChannel.G) g = 1; else if (c == ColorChannel.B) b = 1; }
            using (ImageAttributes ia = new ImageAttributes())
            {
                ia.SetColorMatrix(new ColorMatrix(new float[][]
                {
                    new float[] { r, 0, 0, 0, 0 }, new float[] { 0, g, 0, 0, 0 }, new float[] { 0, 0, b, 0, 0 }, new float[] { 0, 0, 0, 1, 0 }, new float[] { 0, 0, 0, 0, 1 },
                }));
                // The destination is rounded to whole pixels, and the whole image is the source
                // rectangle.
                e.Graphics.DrawImage(Image_, Rectangle.Round(dest), 0, 0, Image_.Width, Image_.Height, GraphicsUnit.Pixel, ia);
            }
        }
    }
}
