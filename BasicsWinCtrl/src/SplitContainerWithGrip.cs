/*
 * Draws a grip mark centred on the splitter of a split container, in a style and length taken from
 * the static defaults at construction. Mouse enter and leave set a hover flag that the Invert and
 * AlwaysRect styles use to pick colours. Hovering, moving the splitter, or changing the grip
 * length or style each invalidate the control, so OnPaint redraws the grip where the splitter now
 * is.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Split container drawing a grip on its splitter.
    /// </summary>
    public class SplitContainerWithGrip : SplitContainer
    {
        /// <summary>
        /// Look of the grip.
        /// </summary>
        public enum GripStyles
        {
            /// <summary>Inverted rectangle.</summary>
            Invert,
            /// <summary>Rectangle, also when the mouse is not over the splitter.</summary>
            AlwaysRect,
            /// <summary>A line with dots at both ends.</summary>
            LineAndDots,
            /// <summary>No grip.</summary>
            None
        }

        /// <summary>
        /// Splitter width of new split containers.
        /// </summary>
        public static int SplitterWidthDefault = 6;
        /// <summary>
        /// Grip length of new split containers.
        /// </summary>
        public static int GripLengthDefault = 24;
        /// <summary>
        /// Grip style of new split containers.
        /// </summary>
        public static GripStyles GripStyleDefault = GripStyles.LineAndDots;

        public SplitContainerWithGrip()
        {
            // SplitterWidth does not take values below 1, so a default of zero or less is raised
            // to 1 here.
            SplitterWidth = Math.Max(1, SplitterWidthDefault);
            GripLength_ = GripLengthDefault;
            GripStyle_ = GripStyleDefault;
            MouseEnter += (ss, ee) => { MouseOver = true; Invalidate(); };
            MouseLeave += (ss, ee) => { MouseOver = false; Invalidate(); };
            SplitterMoved += (ss, ee) => Invalidate();
        }

        private bool MouseOver = false;
        private int GripLength_;
        private GripStyles GripStyle_;
        /// <summary>
        /// Length of the grip.
        /// </summary>
        public int GripLength { get { return GripLength_; } set { GripLength_ = value; Invalidate(); } }
        /// <summary>
        /// Look of the grip.
        /// </summary>
        public GripStyles GripStyle { get { return GripStyle_; } set { GripStyle_ = value; Invalidate(); } }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle sr = SplitterRectangle;
            // An empty splitter rectangle leaves no room for a grip, so nothing is drawn.
            if (GripStyle_ == GripStyles.None || sr.Width <= 0 || sr.Height <= 0) return;
            bool vertical = Orientation == Orientation.Vertical;
            // The grip runs along the splitter and is cut to the splitter's length, and its
            // thickness is a third of the splitter's width, at least 1. For example, a vertical
            // splitter 6 wide and 400 high gives l = 24 and t = 2.
            int l = Math.Min(GripLength_, vertical ? sr.Height : sr.Width);
            int t = Math.Max(1, (vertical ? sr.Width : sr.Height) / 3);
            Point c = new Point(sr.Left + sr.Width / 2, sr.Top + sr.Height / 2);
            // For that example the grip is a 2 by 24 rectangle centred on the splitter's middle
            // point c.
            Rectangle gr = vertical ? new Rectangle(c.X - t / 2, c.Y - l / 2, t, l) : new Rectangle(c.X - l / 2, c.Y - t / 2, l, t);
            Graphics g = e.Graphics;
            switch (GripStyle_)
            {
                case GripStyles.Invert:
                    // While hovered, the grip is filled with the RGB complement of the back
                    // colour; otherwise only its outline is drawn in the fore colour.
                    if (MouseOver) using (Brush b = new SolidBrush(Color.FromArgb(255 - BackColor.R, 255 - BackColor.G, 255 - BackColor.B))) g.FillRectangle(b, gr);
                    else using (Pen p = new Pen(ForeColor)) g.DrawRectangle(p, gr);
                    break;
                case GripStyles.AlwaysRect:
                    using (Brush b = new SolidBrush(MouseOver ? SystemColors.Highlight : SystemColors.ControlDark)) g.FillRectangle(b, gr);
                    break;
                case GripStyles.LineAndDots:
                    using (Pen p = new Pen(SystemColors.ControlDark))
                    {
                        if (vertical) g.DrawLine(p, c.X, gr.Top, c.X, gr.Bottom); else g.DrawLine(p, gr.Left, c.Y, gr.Right, c.Y);
                        using (Brush b = new SolidBrush(SystemColors.ControlDarkDark))
                        {
                            // The dots are one pixel wider than the grip and sit just beyond its
                            // two ends. For t = 2 they are 3-pixel dots above the top and below
                            // the bottom of a vertical grip.
                            int d = t + 1;
                            if (vertical) { g.FillEllipse(b, c.X - d / 2, gr.Top - d, d, d); g.FillEllipse(b, c.X - d / 2, gr.Bottom, d, d); }
                            else { g.FillEllipse(b, gr.Left - d, c.Y - d / 2, d, d); g.FillEllipse(b, gr.Right, c.Y - d / 2, d, d); }
                        }
                    }
                    break;
            }
        }
    }
}
