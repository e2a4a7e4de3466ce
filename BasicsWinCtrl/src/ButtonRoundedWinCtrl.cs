/*
 * Draws a rounded button with a diagonal gradient fill, centred text, an optional rounded
 * triangular arrow and a dashed focus outline. The paths, the mouse hit region and the brushes
 * live in fields. The parameterless ButtonRoundedWinCtrl_ControlChanged rebuilds them together and
 * then invalidates, so OnPaint only reads them. That rebuild runs on Load, resize, focus, colour
 * and enabled changes, on each property setter, and on mouse down and up. The pressed look follows
 * MouseButtonDown, which a left single click inside the rounded region sets and any mouse up
 * clears.
 */
namespace BasicsWinCtrl
{

    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Drawing.Drawing2D;

    using static System.ComponentModel.AttributeCollection;
    using static System.ComponentModel.CollectionConverter;

    public class ButtonRoundedWinCtrl : BaseControl
    {
        /// <summary>
        /// The three shades are derived from ButtonColor on each rebuild and feed the gradients and
        /// outline pens; nothing else assigns them.
        /// </summary>
        private Color ButtonColorDark;
        private Color ButtonColorDarkDark;
        private Color ButtonColorLight;

        private GraphicsPath gp_Button;
        private GraphicsPath gp_Focus;

        private Brush br_Button;
        private Brush br_Text;
        private Brush br_Arrow;

        private GraphicsPath gp_Arrow;

        private Region MouseRegion;

        private float Radius_ = 100f;
        private Color ButtonColor_ = Color.Gray;

        /// <summary>
        /// Amounts passed to Lighten and Darken for the focused and pressed shades; twice the
        /// mouse-down amount, 42, is also the text-colour threshold used while pressed.
        /// </summary>
        private int ButtonColorLightenOnFocus = 19;
        private int ButtonColorDarkenOnMouseDown = 21;

        /// <summary>
        /// NaN means no arrow: the rebuild then sets gp_Arrow to null and OnPaint skips the arrow.
        /// </summary>
        private float ButtonArrowDirectionAngleDeg_ = float.NaN;
        /// <summary>
        /// Caps the arrow corner rounding; the rebuild uses the smaller of this and minSize / 6.
        /// </summary>
        private float ButtonArrowRadius_ = 8f; // half of incribed circle diameter 

        private bool MouseButtonDown = false;

        /// <summary>
        /// Double buffering pairs with the empty OnPaintBackground, since OnPaint clears and
        /// redraws the whole surface itself; the Load handler gives the first build of the cached
        /// paths and brushes.
        /// </summary>
        public ButtonRoundedWinCtrl()
            {
            this.DoubleBuffered = true;
            this.ForeColor = Color.Gray;
            this.BackColor = SystemColors.Control;

            this.Load += ButtonRoundedWinCtrl_ControlChanged;
            this.SizeChanged += ButtonRoundedWinCtrl_ControlChanged;
            this.GotFocus += ButtonRoundedWinCtrl_ControlChanged;
            this.LostFocus += ButtonRoundedWinCtrl_ControlChanged;
            this.ForeColorChanged += ButtonRoundedWinCtrl_ControlChanged;
            this.BackColorChanged += ButtonRoundedWinCtrl_ControlChanged;
            this.EnabledChanged += ButtonRoundedWinCtrl_ControlChanged;
            this.MouseEnter += ButtonRoundedWinCtrl_MouseEnter;
            this.MouseDown += ButtonRoundedWinCtrl_MouseDown;
            this.MouseUp += ButtonRoundedWinCtrl_MouseUp;
            }

        [Category(MainCategory)]
        public virtual float Radius
            {
            get => Radius_;
            set
                {
                // Negative values are clamped to 0 before the equality test, so setting -5 while
                // the radius is already 0 changes nothing and raises no event.
                value = Math.Max(0, value);

                if (Radius_ == value)
                    return;

                Radius_ = value;
                ButtonRoundedWinCtrl_ControlChanged();

                // must call AFTER the change because delegates may execute the GET methods of it
                RadiusChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        public event EventHandler RadiusChanged;


        [Category(MainCategory)]
        public virtual Color ButtonColor
            {
            get => ButtonColor_;
            set
                {
                if (ButtonColor_ == value)
                    return;

                ButtonColor_ = value;
                ButtonRoundedWinCtrl_ControlChanged();

                // must call AFTER the change because delegates may execute the GET methods of it
                ButtonColorChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        public event EventHandler ButtonColorChanged;



        [Category(MainCategory)]
        public float ButtonArrowDirectionAngleDeg
            {
            get => ButtonArrowDirectionAngleDeg_;
            set
                {
                if (ButtonArrowDirectionAngleDeg_ == value)
                    return;

                ButtonArrowDirectionAngleDeg_ = value;
                ButtonRoundedWinCtrl_ControlChanged();

                // must call AFTER the change because delegates may execute the GET methods of it
                ButtonArrowDirectionAngleDegChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        public event EventHandler ButtonArrowDirectionAngleDegChanged;


        [Category(MainCategory)]
        public float ButtonArrowRadius
            {
            get => ButtonArrowRadius_;
            set
                {
                // Clamped like Radius; a stored value above minSize / 6 is still accepted but
                // capped when the arrow path is built.
                value = Math.Max(0, value);

                if (ButtonArrowRadius_ == value)
                    return;

                ButtonArrowRadius_ = value;
                ButtonRoundedWinCtrl_ControlChanged();

                // must call AFTER the change because delegates may execute the GET methods of it
                ButtonArrowRadiusChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        public event EventHandler ButtonArrowRadiusChanged;



        /// <summary>
        /// Returns a clone, so callers can transform or dispose the result without touching the
        /// cached path that OnPaint draws.
        /// </summary>
        [Category(MainCategory)]
        public GraphicsPath ButtonContour => gp_Button.Clone() as GraphicsPath;



        /// <summary>
        /// Hides the inherited Paint event; it is raised at the very end of OnPaint, so subscribers
        /// draw on top of the finished button.
        /// </summary>
        public new event PaintEventHandler Paint;



        /// <summary>
        /// Left empty because OnPaint clears with BackColor itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
            {
            }

        protected override void OnPaint(PaintEventArgs e)
            {
            Graphics gr = e.Graphics;
            gr.SmoothingMode = SmoothingMode.HighQuality;

            gr.Clear(BackColor);

            gr.FillPath(br_Button, gp_Button);

            Pen pen, pen_Arrow;

            if (Text != null)
                {
                SizeF size = gr.MeasureString(Text, Font);
                // The text rectangle has the measured string size and is centred on the client
                // middle point, so text wider than the button overflows equally on both sides.
                RectangleF rect = this.ClientRectangle.MiddleCenter().ToPointF().ToRectangle(size, ContentAlignment.MiddleCenter);
                gr.DrawString(Text, Font, br_Text, rect);
                }

            // Disabled draws with plain ButtonColor; pressed uses the darkest shade with thicker
            // lines (1.9 border, 1.5 arrow); otherwise the border uses the dark shade at 1.3 and
            // the arrow the darkest at 1.0.
            if (!Enabled)
                {
                pen = new Pen(this.ButtonColor, 1.5f);
                pen_Arrow = new Pen(this.ButtonColor, 1.2f);
                }
            else
            if (this.MouseButtonDown)
                {
                pen = new Pen(this.ButtonColorDarkDark, 1.9f);
                pen_Arrow = new Pen(this.ButtonColorDarkDark, 1.5f);
                }
            else
                {
                pen = new Pen(this.ButtonColorDark, 1.3f);
                pen_Arrow = new Pen(this.ButtonColorDarkDark, 1.0f);
                }

            // Tests the angle field rather than gp_Arrow; the rebuild sets both together, and the
            // arrow is drawn before the border so the border outline stays on top.
            if (!float.IsNaN(this.ButtonArrowDirectionAngleDeg_))
                {
                gr.FillPath(this.br_Arrow, this.gp_Arrow);
                gr.DrawPath(pen_Arrow, this.gp_Arrow);
                }

            gr.DrawPath(pen, gp_Button);

            // The focus outline uses gp_Focus, built one pixel further in than the border with a
            // radius one smaller; it is shown under the same focused-and-enabled condition that
            // picks the brushes.
            if (this.Focused && this.Enabled)
                {
                Pen penFocus = new Pen(ButtonColorDark);
                penFocus.DashStyle = DashStyle.Custom;
                penFocus.DashPattern = new float[] { 2f, 1f, 2f, 1f };
                penFocus.DashCap = DashCap.Flat;

                gr.DrawPath(penFocus, gp_Focus);
                }

            this.Paint?.Invoke(this, e); // overridden end
            }



        private void ButtonRoundedWinCtrl_ControlChanged(object sender, EventArgs e)
            {
            ButtonRoundedWinCtrl_ControlChanged();
            }
        /// <summary>
        /// Shades are computed first because every brush after them uses them; the trailing
        /// Invalidate lets a single repaint pick up all rebuilt fields.
        /// </summary>
        private void ButtonRoundedWinCtrl_ControlChanged()
            {
            // find out ColorDark and ColorLight from the given Color
            this.ButtonColorDarkDark = this.ButtonColor.Darken(80);
            this.ButtonColorDark = this.ButtonColor.Darken(40);
            this.ButtonColorLight = this.ButtonColor.Lighten(60);



            // The rectangle starts 2 px above and left of the client area and ends 1 px past its
            // right and bottom: Width 100, Height 40 gives x from -2 to 101 and y from -2 to 41.
            // MouseRegion uses it unshrunk, while the border and focus paths use Shrink(2) and
            // Shrink(3) of it.
            Rectangle rect = new(-2, -2, this.Width + 3, this.Height + 3);

            // mouse response area for the rounded rect
            MouseRegion = new Region(rect.PathRoundRectangle(Radius));



            // border create
            gp_Button = rect.Shrink(2).PathRoundRectangle(Radius);

            gp_Focus = rect.Shrink(3).PathRoundRectangle(Radius - 1);



            // font color...
            if (this.Enabled)
                if (this.MouseButtonDown)
                    {
                    // While pressed, text is darkened by 21 when ForeColor's DistanceSum to black
                    // exceeds 42, otherwise it is lightened by 21.
                    if (this.ForeColor.DistanceSum(Color.Black) > 2 * this.ButtonColorDarkenOnMouseDown)
                        this.br_Text = new SolidBrush(this.ForeColor.Darken(ButtonColorDarkenOnMouseDown));
                    else
                        this.br_Text = new SolidBrush(this.ForeColor.Lighten(ButtonColorDarkenOnMouseDown));
                    }
                else
                    {
                    // Unpressed enabled text uses ForeColor as is; disabled text is blended with
                    // ButtonColor at factor .25.
                    this.br_Text = new SolidBrush(this.ForeColor);
                    }
            else
                this.br_Text = new SolidBrush(this.ForeColor.Blend(this.ButtonColor, .25f));



            // Arrow ...

            int minSize = (int)(Math.Max(1, Math.Min(Width, Height)) * .7f);
            // minSize is 70% of the shorter side, taken as at least 1: 100 x 40 gives 28. The
            // arrow and its brush square rectBrush both use that size, centred on the client
            // middle point.
            Point center = this.ClientRectangle.MiddleCenter();

            Rectangle rectBrush =
                center.ToRectangle(
                new Size(minSize, minSize),
                ContentAlignment.MiddleCenter);



            if (!float.IsNaN(this.ButtonArrowDirectionAngleDeg_))
                {
                // minSize / 6 is integer division before the cast: 28 / 6 gives 4, so with
                // ButtonArrowRadius 8 the rounding r is 4.
                float angheight = (float)(minSize / 6);
                float r = Math.Min(angheight, this.ButtonArrowRadius_);

                // An equilateral triangle with side minSize is moved so its inscribed-circle
                // centre lies on the control centre, then rotated about that centre by the angle
                // minus 90 degrees.
                Triangle tria =
                    Triangle.From_a_b_c(minSize, minSize, minSize)
                    .MoveInnerCircleMidPoint(center)
                    .Rotate(center, ButtonArrowDirectionAngleDeg_ - 90); // start ascending from TOP;

                this.gp_Arrow = tria.PathRoundTriangle(r); // arrow icon
                }
            else
                {
                gp_Arrow = null;
                }



            // border color...
            var lightColor = this.ButtonColorLight.Lighten(this.ButtonColorLightenOnFocus);
                // when focused
            if (this.Focused && this.Enabled)
                {
                // When focused and enabled, the button gradient starts from ButtonColorLight
                // lightened by 19. Its dark end is darkened by a further 21 when pressed, or
                // lightened by 19 when not. Unfocused uses plain ButtonColorLight to
                // ButtonColorDark, and the arrow always runs along the opposite diagonal.
                if (this.MouseButtonDown)
                    {
                    var btnColor = this.ButtonColorDark.Darken(this.ButtonColorDarkenOnMouseDown);

                    this.br_Button = new LinearGradientBrush(this.ClientRectangle, lightColor, btnColor, LinearGradientMode.ForwardDiagonal);

                    this.br_Arrow = new LinearGradientBrush(
                        rectBrush,
                        lightColor,
                        btnColor,
                        LinearGradientMode.BackwardDiagonal);
                    }
                else
                    {
                    var btnColor = this.ButtonColorDark.Lighten(this.ButtonColorLightenOnFocus);

                    this.br_Button = new LinearGradientBrush(this.ClientRectangle, lightColor, btnColor, LinearGradientMode.ForwardDiagonal);

                    this.br_Arrow = new LinearGradientBrush(
                        rectBrush,
                        ButtonColorLight,
                        btnColor,
                        LinearGradientMode.BackwardDiagonal);
                    }
                }
            else
                {
                this.br_Button = new LinearGradientBrush(this.ClientRectangle, ButtonColorLight, ButtonColorDark, LinearGradientMode.ForwardDiagonal);

                this.br_Arrow = new LinearGradientBrush(
                    rectBrush,
                    ButtonColorLight,
                    ButtonColorDark,
                    LinearGradientMode.BackwardDiagonal); // 135°
                }

            this.Invalidate();
            }

        private void ButtonRoundedWinCtrl_MouseDown(object sender, MouseEventArgs e)
            {
            // Only a single left click starts the pressed look; double clicks and other buttons
            // are ignored.
            if (e.Button != MouseButtons.Left || e.Clicks != 1)
                return;

            // yes, mouse button down is valid...
            if (this.MouseRegion.IsVisible(e.Location))
                {
                // Presses outside the rounded region, such as in the cut-off corners, leave the
                // flag false.
                this.MouseButtonDown = true;
                ButtonRoundedWinCtrl_ControlChanged();
                }
            }

        private void ButtonRoundedWinCtrl_MouseUp(object sender, MouseEventArgs e)
            {
            // Clears the flag for any button and rebuilds even when no press was registered.
            this.MouseButtonDown = false;
            ButtonRoundedWinCtrl_ControlChanged();
            }

        private void ButtonRoundedWinCtrl_MouseEnter(object sender, EventArgs e)
            {
            // Resets the flag without rebuilding, so pressed brushes remain until the next
            // rebuild.
            this.MouseButtonDown = false;
            }
        }
    }
