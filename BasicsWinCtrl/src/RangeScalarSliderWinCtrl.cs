/*
 * Edits a range [SI] either through two unit numbers or by dragging two triangle thumbs on a panel
 * track that spans ValueRange. Both paths end in the Value setter, which writes min and max back
 * to the numbers, repaints the slider and raises ValueChanged. ValueEntered is raised only on user
 * action: after a number entry, or when a drag ends. XFromValue and ValueFromX map between values
 * and pixel positions on TrackRectangle, both clamped to the track. UpdateControl places the
 * numbers in one row, then an optional caption, then the slider.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Input of a range [SI] by its minimum and maximum numbers and a slider with two thumbs over the
    /// <see cref="ValueRange"/>.
    /// </summary>
    public class RangeScalarSliderWinCtrl : BaseControl
    {
        private UnitNumberWinCtrl un_Min, un_Max;
        private Label lb_Slider;
        private Panel pn_Slider;

        public RangeScalarSliderWinCtrl()
        {
            SuspendLayout();
            un_Min = new UnitNumberWinCtrl() { LabelText = "minimum", SizeAutoAdapt = true };
            un_Max = new UnitNumberWinCtrl() { LabelText = "maximum", SizeAutoAdapt = true };
            lb_Slider = new Label() { AutoSize = false, TextAlign = ContentAlignment.BottomLeft };
            pn_Slider = new DoubleBufferedPanel();
            Controls_Add(un_Min);
            Controls_Add(un_Max);
            Controls.Add(lb_Slider);
            Controls.Add(pn_Slider);
            un_Min.ValueEntered += (ss, ee) => ValueFromNumbers();
            un_Max.ValueEntered += (ss, ee) => ValueFromNumbers();
            pn_Slider.Paint += pn_Slider_Paint;
            pn_Slider.MouseDown += pn_Slider_MouseDown;
            pn_Slider.MouseMove += pn_Slider_MouseMove;
            pn_Slider.MouseUp += pn_Slider_MouseUp;
            SizeChanged += (ss, ee) => UpdateControl();
            SizeAutoAdaptChanged += (ss, ee) => UpdateControl();
            // UnitsWatched is set from UnitId, so a change of the standard unit redoes the layout.
            UnitsWatchedStandardChanged += (ss, ee) => UpdateControl();
            ResumeLayout();
            UpdateNumbers();
            UpdateControl();
        }

        /// <summary>
        /// DoubleBuffered is protected on Panel, so a subclass sets it; this keeps the panel from
        /// flickering while it is repainted on every drag move.
        /// </summary>
        private class DoubleBufferedPanel : Panel { public DoubleBufferedPanel() { DoubleBuffered = true; } }

        #region Properties

        public string LabelTextMin { get { return un_Min.LabelText; } set { un_Min.LabelText = value; } }
        public string LabelTextMax { get { return un_Max.LabelText; } set { un_Max.LabelText = value; } }
        public string LabelTextSlider { get { return lb_Slider.Text; } set { lb_Slider.Text = value; UpdateControl(); } }

        private IUnitId UnitId_ = Basics.UnitId.None;
        /// <summary>
        /// Unit of the range.
        /// </summary>
        public virtual IUnitId UnitId
        {
            get { return UnitId_; }
            set
            {
                if (value == null) value = Basics.UnitId.None;
                UnitId_ = value;
                un_Min.UnitId = value;
                un_Max.UnitId = value;
                UnitsWatched = new IUnitId[] { value };
            }
        }

        private IRangeScalar Value_ = new RangeScalar(0, 1);
        /// <summary>
        /// The range [SI].
        /// </summary>
        public IRangeScalar Value
        {
            get { return Value_; }
            set
            {
                // A null range becomes RangeScalar.Null. There is no equality check, so every
                // assignment, including each mouse move while dragging, raises ValueChanged.
                if (value == null) value = RangeScalar.Null;
                Value_ = value;
                UpdateNumbers();
                pn_Slider.Invalidate();
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler ValueChanged;
        /// <summary>
        /// Fires when the user entered a number or moved a thumb.
        /// </summary>
        public event EventHandler ValueEntered;

        private IRangeScalar ValueRange_ = new RangeScalar(0, 1);
        /// <summary>
        /// Range the slider spans [SI].
        /// </summary>
        public IRangeScalar ValueRange
        {
            get { return ValueRange_; }
            set
            {
                // Null becomes 0..1. Value is left as it is; thumbs outside the new span are drawn
                // at the track ends.
                if (value == null) value = new RangeScalar(0, 1);
                ValueRange_ = value;
                un_Min.ValueRange = value;
                un_Max.ValueRange = value;
                pn_Slider.Invalidate();
                ValueRangeChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler ValueRangeChanged;

        private void UpdateNumbers()
        {
            un_Min.Value = Value_.Min;
            un_Max.Value = Value_.Max;
        }
        private void ValueFromNumbers()
        {
            // The numbers may be entered in either order; a minimum of 5 and a maximum of 2 give
            // the range 2..5.
            Value = new RangeScalar(Math.Min(un_Min.Value, un_Max.Value), Math.Max(un_Min.Value, un_Max.Value));
            ValueEntered?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Slider

        private const int ThumbWidth = 8;
        /// <summary>
        /// 0 while no drag is active, 1 while the minimum thumb is dragged, 2 for the maximum
        /// thumb.
        /// </summary>
        private int Thumb = 0;
        /// <summary>
        /// The track leaves ThumbWidth pixels at each side so thumbs at the ends stay whole, and a
        /// third of the height above and below it; a 200 × 24 panel gives the track (8, 8, 184, 8).
        /// </summary>
        private Rectangle TrackRectangle { get { Rectangle r = pn_Slider.ClientRectangle; return Rectangle.Inflate(r, -ThumbWidth, -Math.Max(0, r.Height / 3)); } }
        private float XFromValue(double v)
        {
            Rectangle tr = TrackRectangle;
            double w = ValueRange_.Width;
            // Fraction of the span; an empty, negative or infinite width puts every value at the
            // left end. E.g. span 0..10, track left 8 and width 184, v = 2.5 gives f = 0.25 and x
            // = 54.
            double f = w > 0 && !double.IsInfinity(w) ? (v - ValueRange_.Min) / w : 0;
            return tr.Left + (float)(Math.Max(0, Math.Min(1, f)) * tr.Width);
        }
        private double ValueFromX(int x)
        {
            Rectangle tr = TrackRectangle;
            // The inverse of XFromValue, clamped the same way, so dragging past the track ends
            // gives ValueRange.Min or Max.
            double f = tr.Width > 0 ? (double)(x - tr.Left) / tr.Width : 0;
            return ValueRange_.Min + Math.Max(0, Math.Min(1, f)) * ValueRange_.Width;
        }
        private void pn_Slider_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle tr = TrackRectangle;
            // Nothing is drawn when the panel is too small for a track.
            if (tr.Width <= 0 || tr.Height <= 0) return;
            using (Brush b = new SolidBrush(SystemColors.ControlDark)) g.FillRectangle(b, tr);
            float x1 = XFromValue(Value_.Min), x2 = XFromValue(Value_.Max);
            // At least 1 pixel wide, so an empty range still shows as a line.
            using (Brush b = new SolidBrush(SystemColors.Highlight)) g.FillRectangle(b, x1, tr.Top, Math.Max(1, x2 - x1), tr.Height);
            Rectangle pr = pn_Slider.ClientRectangle;
            // Each thumb is a triangle from the panel's top edge down to the track top, centred on
            // its x.
            using (Brush b = new SolidBrush(ForeColor))
                foreach (float x in new float[] { x1, x2 })
                    g.FillPolygon(b, new PointF[] { new PointF(x, tr.Top), new PointF(x - ThumbWidth / 2f, pr.Top), new PointF(x + ThumbWidth / 2f, pr.Top) });
        }
        private void pn_Slider_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            float x1 = XFromValue(Value_.Min), x2 = XFromValue(Value_.Max);
            // The nearer thumb is taken; on a tie, including two thumbs at the same x, the minimum
            // thumb.
            Thumb = Math.Abs(e.X - x1) <= Math.Abs(e.X - x2) ? 1 : 2;
            // Moving at once makes a click jump the chosen thumb to the mouse.
            pn_Slider_MouseMove(sender, e);
        }
        private void pn_Slider_MouseMove(object sender, MouseEventArgs e)
        {
            if (Thumb == 0) return;
            double v = ValueFromX(e.X);
            // The minimum thumb cannot pass the maximum and the maximum cannot pass the minimum,
            // so the range stays ordered.
            Value = Thumb == 1 ? new RangeScalar(Math.Min(v, Value_.Max), Value_.Max) : new RangeScalar(Value_.Min, Math.Max(v, Value_.Min));
        }
        private void pn_Slider_MouseUp(object sender, MouseEventArgs e)
        {
            if (Thumb == 0) return;
            Thumb = 0;
            // ValueEntered comes once per drag, at release, although ValueChanged fired on every
            // move.
            ValueEntered?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Layout

        /// <summary>
        /// Size the control needs at its current width.
        /// </summary>
        public Size SizeUsed
        {
            get
            {
                int th = string.IsNullOrEmpty(lb_Slider.Text) ? 0 : TextRenderer.MeasureText(lb_Slider.Text, FontLabel).Height + 2;
                // The row of numbers, a dY gap, the caption when it has text, and the slider at
                // SliderHeight.
                return SizeFromClientSize(new Size(ClientSize.Width, Math.Max(un_Min.Height, un_Max.Height) + dY + th + SliderHeight));
            }
        }
        /// <summary>
        /// At least 16 pixels, more for large fonts.
        /// </summary>
        private int SliderHeight { get { return Math.Max(16, Font.Height + 4); } }

        private bool UpdateControl_Active = false;
        /// <summary>
        /// Places numbers and slider.
        /// </summary>
        public void UpdateControl()
        {
            // The flag blocks re-entry from the SizeChanged that setting Height raises; a null
            // pn_Slider means the constructor has not created the panel yet.
            if (UpdateControl_Active || pn_Slider == null) return;
            UpdateControl_Active = true;
            try
            {
                Rectangle cr = ClientRectangle;
                int w = Math.Max(0, (cr.Width - dX) / 2);
                un_Min.Bounds = new Rectangle(cr.Left, cr.Top, w, un_Min.Height);
                un_Max.Bounds = new Rectangle(cr.Left + w + dX, cr.Top, w, un_Max.Height);
                int top = Math.Max(un_Min.Bottom, un_Max.Bottom) + dY;
                int th = string.IsNullOrEmpty(lb_Slider.Text) ? 0 : TextRenderer.MeasureText(lb_Slider.Text, FontLabel).Height + 2;
                lb_Slider.Font = FontLabel;
                lb_Slider.Visible = th > 0;
                lb_Slider.Bounds = new Rectangle(cr.Left, top, cr.Width, th);
                top += th;
                if (SizeAutoAdapt || HeightAutoAdapt)
                {
                    // With auto-size the slider gets its fixed height and the control fits to it;
                    // otherwise the slider fills the rest of the client area.
                    pn_Slider.Bounds = new Rectangle(cr.Left, top, cr.Width, SliderHeight);
                    Height = SizeUsed.Height;
                }
                else pn_Slider.Bounds = new Rectangle(cr.Left, top, cr.Width, Math.Max(0, cr.Bottom - top));
                pn_Slider.Invalidate();
            }
            finally { UpdateControl_Active = false; }
        }

        #endregion
    }
}
