/*
 * Draws a two-state indicator made of a 3D frame, the image for the current State scaled into the
 * padded client area, the label for that state (or the control's text) and a focus rectangle.
 * Images and Labels map each state to its value. Changes to them, to State, to the appearance
 * properties, to the size or to the focus repaint the control. Handlers of LabelLocationRequired
 * can move the label's centre, and LabelLocationOppositeToImageHorizontally computes one such
 * location.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Indicator of a boolean <see cref="State"/>: it shows the image and the label of the state inside a frame
    /// (sunken when the state is true).
    /// </summary>
    public class BoolIndicatorWinCtrl : BaseControl
    {
        #region Construction

        public BoolIndicatorWinCtrl()
        {
            // Selectable and TabStop let the control take focus by mouse and Tab; double buffering
            // paints without flicker.
            SetStyle(ControlStyles.Selectable, true);
            DoubleBuffered = true;
            TabStop = true;
            // These handlers stay attached because the Images and Labels setters assign into these
            // same instances instead of replacing them.
            Images_.ValueChanged += (ss, ee) => Invalidate();
            Labels_.ValueChanged += (ss, ee) => Invalidate();
            SizeChanged += (ss, ee) => Invalidate();
            GotFocus += (ss, ee) => Invalidate();
            LostFocus += (ss, ee) => Invalidate();
        }
        public BoolIndicatorWinCtrl(Image ImageTrue, Image ImageFalse) : this()
        {
            // Maps true to ImageTrue and false to ImageFalse.
            Images = new ArrayOfAnyType<bool, Image>(new bool[] { true, false }, new Image[] { ImageTrue, ImageFalse });
        }
        /// <summary>
        /// A null icon gives a null image, so no image is painted for that state.
        /// </summary>
        public BoolIndicatorWinCtrl(Icon IconTrue, Icon IconFalse)
            : this(IconTrue == null ? null : IconTrue.ToBitmap(), IconFalse == null ? null : IconFalse.ToBitmap())
        {
        }

        #endregion

        #region State

        private bool State_ = false;
        /// <summary>
        /// The indicated state.
        /// </summary>
        [Category(MainCategory)]
        public bool State
        {
            get { return State_; }
            set
            {
                // Equal values return early, so StateChanged is raised only on a real change,
                // after the repaint is requested.
                if (State_ == value) return;
                State_ = value;
                Invalidate();
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        [Category(MainCategory)]
        public event EventHandler StateChanged;

        /// <summary>
        /// If true the mouse changes the state (in derived controls).
        /// </summary>
        [Category(MainCategory)]
        public bool MouseEventsUsed { get; set; } = true;

        #endregion

        #region Appearance

        private ArrayOfAnyType<bool, Image> Images_ = new ArrayOfAnyType<bool, Image>();
        /// <summary>
        /// Image of each state.
        /// </summary>
        [Category(MainCategory)]
        public ArrayOfAnyType<bool, Image> Images
        {
            get { return Images_; }
            // Assigns into the held instance, so the ValueChanged handler from the constructor
            // stays attached; null assigns an empty map.
            set { Images_.Assign(value ?? new ArrayOfAnyType<bool, Image>()); Invalidate(); }
        }
        private ArrayOfAnyType<bool, string> Labels_ = new ArrayOfAnyType<bool, string>();
        /// <summary>
        /// Label of each state (the control's text if none).
        /// </summary>
        [Category(MainCategory)]
        public ArrayOfAnyType<bool, string> Labels
        {
            get { return Labels_; }
            set { Labels_.Assign(value ?? new ArrayOfAnyType<bool, string>()); Invalidate(); }
        }

        private Padding ImagePadding_ = new Padding(2);
        /// <summary>
        /// Padding around the image.
        /// </summary>
        [Category(MainCategory)]
        public Padding ImagePadding
        {
            get { return ImagePadding_; }
            set { if (ImagePadding_ == value) return; ImagePadding_ = value; Invalidate(); ImagePaddingChanged?.Invoke(this, EventArgs.Empty); }
        }
        [Category(MainCategory)]
        public event EventHandler ImagePaddingChanged;

        private bool ImageKeepAspectRatio_ = true;
        /// <summary>
        /// If true the image keeps its aspect ratio.
        /// </summary>
        [Category(MainCategory)]
        public bool ImageKeepAspectRatio
        {
            get { return ImageKeepAspectRatio_; }
            set { if (ImageKeepAspectRatio_ == value) return; ImageKeepAspectRatio_ = value; Invalidate(); ImageKeepAspectRatioChanged?.Invoke(this, EventArgs.Empty); }
        }
        [Category(MainCategory)]
        public event EventHandler ImageKeepAspectRatioChanged;

        private ContentAlignment ImageAlignment_ = ContentAlignment.MiddleCenter;
        /// <summary>
        /// Location of the image (when it keeps its aspect ratio).
        /// </summary>
        [Category(MainCategory)]
        public ContentAlignment ImageAlignment
        {
            get { return ImageAlignment_; }
            // Unlike the other appearance properties, it repaints on every assignment and raises
            // no event.
            set { ImageAlignment_ = value; Invalidate(); }
        }

        private bool HideFrame_ = false;
        /// <summary>
        /// If true no frame is drawn.
        /// </summary>
        [Category(MainCategory)]
        public bool HideFrame
        {
            get { return HideFrame_; }
            set { if (HideFrame_ == value) return; HideFrame_ = value; Invalidate(); HideFrameChanged?.Invoke(this, EventArgs.Empty); }
        }
        [Category(MainCategory)]
        public event EventHandler HideFrameChanged;

        /// <summary>
        /// Asks for the location of the label's center; by default the label is centered.
        /// </summary>
        public event LocationEventHandler LabelLocationRequired;

        /// <summary>
        /// Area of the image inside the padding.
        /// </summary>
        private RectangleF ImageRectangle
        {
            get
            {
                Rectangle cr = ClientRectangle;
                // Client area minus padding, with width and height clamped to 0 when the padding
                // is larger than the control.
                RectangleF r = new RectangleF(cr.Left + ImagePadding_.Left, cr.Top + ImagePadding_.Top, Math.Max(0, cr.Width - ImagePadding_.Horizontal), Math.Max(0, cr.Height - ImagePadding_.Vertical));
                Image im = Images_[State_];
                // Without an image, with aspect ratio off, or with an empty image, the image fills
                // the whole padded area.
                if (im == null || !ImageKeepAspectRatio_ || im.Width <= 0 || im.Height <= 0) return r;
                // The smaller scale fits the image in both directions: an area of 100 x 50 and an
                // image of 40 x 40 give f = 1.25 and a 50 x 50 image, which MiddleCenter places 25
                // pixels in from the left.
                float f = Math.Min(r.Width / im.Width, r.Height / im.Height);
                SizeF s = new SizeF(f * im.Width, f * im.Height);
                float x, y;
                // Horizontal part of the alignment: the left and right columns align to the edges,
                // and the centre column falls to the default and is centred.
                switch (ImageAlignment_)
                {
                    case ContentAlignment.TopLeft: case ContentAlignment.MiddleLeft: case ContentAlignment.BottomLeft: x = r.Left; break;
                    case ContentAlignment.TopRight: case ContentAlignment.MiddleRight: case ContentAlignment.BottomRight: x = r.Right - s.Width; break;
                    default: x = r.Left + (r.Width - s.Width) / 2f; break;
                }
                // Vertical part, chosen the same way from the top and bottom rows.
                switch (ImageAlignment_)
                {
                    case ContentAlignment.TopLeft: case ContentAlignment.TopCenter: case ContentAlignment.TopRight: y = r.Top; break;
                    case ContentAlignment.BottomLeft: case ContentAlignment.BottomCenter: case ContentAlignment.BottomRight: y = r.Bottom - s.Height; break;
                    default: y = r.Top + (r.Height - s.Height) / 2f; break;
                }
                return new RectangleF(x, y, s.Width, s.Height);
            }
        }
        /// <summary>
        /// Center of the half of the control without the image: at the right if the image stands left of the center, else at the left.
        /// </summary>
        public PointF LabelLocationOppositeToImageHorizontally
        {
            get
            {
                Rectangle cr = ClientRectangle;
                RectangleF ri = ImageRectangle;
                float cx = cr.Left + cr.Width / 2f;
                // An image centre at or left of the control centre puts the label halfway between
                // the image's right edge and the control's right edge: with width 200 and the
                // image at 0 to 50, x = 125; vertically the label stays centred.
                if (ri.Left + ri.Width / 2f <= cx) return new PointF((ri.Right + cr.Right) / 2f, cr.Top + cr.Height / 2f);
                return new PointF((cr.Left + ri.Left) / 2f, cr.Top + cr.Height / 2f);
            }
        }

        /// <summary>
        /// The label falls back to Text, so a new text repaints.
        /// </summary>
        public override string Text { get { return base.Text; } set { base.Text = value; Invalidate(); } }

        #endregion

        #region Painting

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Rectangle cr = ClientRectangle;
            // Nothing is drawn in an empty client area.
            if (cr.Width <= 0 || cr.Height <= 0) return;
            // Sunken outer border for true, raised inner border for false.
            if (!HideFrame_)
                ControlPaint.DrawBorder3D(g, cr, State_ ? Border3DStyle.SunkenOuter : Border3DStyle.RaisedInner);
            Image im = Images_[State_];
            if (im != null)
            {
                RectangleF ri = ImageRectangle;
                // When disabled or locked, the image is drawn greyed from a copy scaled to the
                // rounded rectangle size; below one pixel it is skipped, since a Bitmap needs
                // positive sizes.
                if (Enabled && !Locked) g.DrawImage(im, ri);
                else if (ri.Width >= 1 && ri.Height >= 1)
                    using (Bitmap bm = new Bitmap(im, Size.Round(ri.Size))) ControlPaint.DrawImageDisabled(g, bm, (int)ri.Left, (int)ri.Top, BackColor);
            }
            string label = Labels_[State_];
            if (string.IsNullOrEmpty(label)) label = Text;
            if (!string.IsNullOrEmpty(label))
            {
                // The default location is the client centre; a LabelLocationRequired handler may
                // move it, and the text rectangle is then centred on that point.
                LocationEventArgs lea = new LocationEventArgs() { Location = new PointF(cr.Left + cr.Width / 2f, cr.Top + cr.Height / 2f) };
                LabelLocationRequired?.Invoke(this, lea);
                Size ts = TextRenderer.MeasureText(label, Font);
                Rectangle tr = new Rectangle((int)(lea.Location.X - ts.Width / 2f), (int)(lea.Location.Y - ts.Height / 2f), ts.Width, ts.Height);
                // Grey text when disabled; unlike the image, Locked does not change the text
                // colour.
                TextRenderer.DrawText(g, label, Font, tr, Enabled ? ForeColor : SystemColors.GrayText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            // Drawn last, over the image and the label, inset by 2 pixels inside the frame.
            if (Focused && ShowFocusCues) ControlPaint.DrawFocusRectangle(g, Rectangle.Inflate(cr, -2, -2));
        }

        #endregion
    }
}
