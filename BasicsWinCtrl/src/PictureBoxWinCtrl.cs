/*
 * Shows one image scaled into the control, either stretched to fill it or fitted and centred to
 * keep its proportions. With SizeAutoAdapt on, a resize or a new image makes the control's height
 * follow its width by the image's aspect ratio.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Control showing an image, zoomed into the control.
    /// </summary>
    public class PictureBoxWinCtrl : BaseControl
    {
        public PictureBoxWinCtrl(Image Image)
        {
            DoubleBuffered = true;
            Image_ = Image;
            // Both hooks re-run UpdateSize, and its guard flag stops the ClientSize change it
            // makes from calling it again.
            SizeChanged += (ss, ee) => UpdateSize();
            SizeAutoAdaptChanged += (ss, ee) => UpdateSize();
        }

        private Image Image_;
        /// <summary>
        /// The image shown.
        /// </summary>
        public Image Image
        {
            get { return Image_; }
            set
            {
                // Compares references, so assigning the same Image object again does nothing and
                // raises no event.
                if (object.ReferenceEquals(Image_, value)) return;
                Image_ = value;
                UpdateSize();
                Invalidate();
                ImageChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler ImageChanged;

        private bool ImageAspectRatioEnforcement_ = false;
        /// <summary>
        /// If true the image keeps its aspect ratio, else it is stretched into the control.
        /// </summary>
        public bool ImageAspectRatioEnforcement
        {
            get { return ImageAspectRatioEnforcement_; }
            set { ImageAspectRatioEnforcement_ = value; UpdateSize(); Invalidate(); }
        }

        /// <summary>
        /// Set while UpdateSize runs, because setting ClientSize raises SizeChanged, which would
        /// call UpdateSize again.
        /// </summary>
        private bool UpdateSize_Active = false;
        /// <summary>
        /// With <see cref="BaseControl.SizeAutoAdapt"/> the height follows the width by the image's aspect ratio.
        /// </summary>
        private void UpdateSize()
        {
            if (UpdateSize_Active || !SizeAutoAdapt || Image_ == null || Image_.Width <= 0) return;
            UpdateSize_Active = true;
            // Integer math keeps the width and derives the height, e.g. width 300 with a 640x480
            // image gives 300*480/640 = 225; the height never drops below 1.
            try { ClientSize = new Size(ClientSize.Width, Math.Max(1, ClientSize.Width * Image_.Height / Image_.Width)); }
            finally { UpdateSize_Active = false; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Image_ == null) return;
            Rectangle cr = ClientRectangle;
            if (cr.Width <= 0 || cr.Height <= 0) return;
            Rectangle r = cr;
            if (ImageAspectRatioEnforcement_ && Image_.Width > 0 && Image_.Height > 0)
            {
                // The smaller scale makes the image fit both ways, e.g. client 200x100 and image
                // 400x100 give f = 0.5, a 200x50 image centred 25 pixels down.
                float f = Math.Min((float)cr.Width / Image_.Width, (float)cr.Height / Image_.Height);
                Size s = new Size((int)(f * Image_.Width), (int)(f * Image_.Height));
                r = new Rectangle(cr.Left + (cr.Width - s.Width) / 2, cr.Top + (cr.Height - s.Height) / 2, s.Width, s.Height);
            }
            e.Graphics.DrawImage(Image_, r);
        }
    }
}
