/*
 * Draws a shaded round knob in the largest centred square of the client area and lets the user
 * turn it with the left mouse button to change an integer Value. Value is always clamped to the
 * range set by ValueRange, and every real change repaints and raises ValueChanged. Dragging works
 * by angle: mouse-down stores the pointer's angle about the centre, each move turns the angle
 * change into value steps in proportion to the range over the total angle, and mouse-up ends the
 * drag. Painting maps Value back to an angle whose range is centred on straight up.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A rotary knob: dragging it round turns the <see cref="Value"/> between <see cref="ValueMinimum"/> and
    /// <see cref="ValueMaximum"/> over a total angle.
    /// </summary>
    public class KnobWinCtrl : BaseControl
    {
        public KnobWinCtrl()
        {
            // Double buffering keeps the frequent repaints during a drag from flickering.
            DoubleBuffered = true;
            MinimumSize = new Size(24, 24);
            // A resize moves and scales the knob's square, so the knob must be redrawn.
            SizeChanged += (ss, ee) => Invalidate();
        }

        private int ValueMinimum_ = 0, ValueMaximum_ = 100, Value_ = 0;
        private float ValueRangeTotalDeg_ = 270f;

        /// <summary>
        /// The value.
        /// </summary>
        public int Value
        {
            get { return Value_; }
            set
            {
                // A value outside the range is clamped, and setting the same value raises no
                // event.
                value = Math.Max(ValueMinimum_, Math.Min(ValueMaximum_, value));
                if (Value_ == value) return;
                Value_ = value;
                Invalidate();
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler ValueChanged;
        public int ValueMinimum { get { return ValueMinimum_; } }
        public int ValueMaximum { get { return ValueMaximum_; } }
        /// <summary>
        /// Sets the range of the value and the angle the knob turns over the range.
        /// </summary>
        public void ValueRange(int ValueMinimum, int ValueMaximum, float ValueRangeTotalDeg)
        {
            // The bounds are swapped when given in reverse. Re-assigning Value_ through the setter
            // clamps it into the new range and raises ValueChanged if it moved.
            ValueMinimum_ = Math.Min(ValueMinimum, ValueMaximum);
            ValueMaximum_ = Math.Max(ValueMinimum, ValueMaximum);
            ValueRangeTotalDeg_ = ValueRangeTotalDeg;
            Value = Value_;
            Invalidate();
        }

        /// <summary>
        /// Square area of the knob.
        /// </summary>
        public RectangleF RectangleUsed
        {
            get
            {
                Rectangle cr = ClientRectangle;
                float d = Math.Min(cr.Width, cr.Height);
                // Example: a 100 by 60 client area gives a 60 by 60 square at X 20, Y 0.
                return new RectangleF(cr.Left + (cr.Width - d) / 2f, cr.Top + (cr.Height - d) / 2f, d, d);
            }
        }
        private float AngleFromValue(int value)
        {
            float span = ValueMaximum_ - ValueMinimum_;
            float f = span > 0 ? (value - ValueMinimum_) / span : 0f;
            // Screen Y grows downwards, so -90° points straight up and the total angle is split
            // evenly around it. For a range of 0 to 100 over 270°, 0 gives -225° (lower left), 50
            // gives -90° and 100 gives 45° (lower right). A zero span maps every value to the
            // start angle.
            return -90f - ValueRangeTotalDeg_ / 2f + f * ValueRangeTotalDeg_;
        }

        /// <summary>
        /// The pointer's angle at the last applied step, or null while no drag is running.
        /// </summary>
        private float? DragAngleLast;
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left) DragAngleLast = AngleAt(e.Location);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (DragAngleLast == null || e.Button != MouseButtons.Left) return;
            float a = AngleAt(e.Location);
            float d = a - DragAngleLast.Value;
            // Atan2 jumps between +180 and -180 on the left side, so the difference is folded into
            // ±180 to keep a small move small.
            if (d > 180f) d -= 360f; else if (d < -180f) d += 360f;
            float span = ValueMaximum_ - ValueMinimum_;
            // Over 270° with a span of 100, a turn of 27° gives 10 steps. A move that rounds to 0
            // leaves DragAngleLast unchanged, so slow moves add up until they reach a whole step.
            int dv = ValueRangeTotalDeg_ != 0 ? (int)Math.Round(d / ValueRangeTotalDeg_ * span) : 0;
            if (dv != 0) { Value = Value_ + dv; DragAngleLast = a; }
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            DragAngleLast = null;
        }
        private float AngleAt(Point p)
        {
            RectangleF r = RectangleUsed;
            // The angle is in degrees about the square's centre: 0 points right, 90 points down.
            return (float)(Math.Atan2(p.Y - (r.Top + r.Height / 2f), p.X - (r.Left + r.Width / 2f)) * 180.0 / Math.PI);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            RectangleF r = RectangleUsed;
            // Below 4 pixels the knob, inset by 2 on each side, would have no area left.
            if (r.Width < 4) return;
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // The inset keeps the outline's pen from being cut off at the edges.
            RectangleF rk = RectangleF.Inflate(r, -2f, -2f);
            using (Brush b = new LinearGradientBrush(rk, ControlPaint.Light(BackColor), ControlPaint.Dark(BackColor), 45f)) g.FillEllipse(b, rk);
            using (Pen p = new Pen(ForeColor)) g.DrawEllipse(p, rk);
            double a = AngleFromValue(Value_) * Math.PI / 180.0;
            PointF c = new PointF(r.Left + r.Width / 2f, r.Top + r.Height / 2f);
            float rad = rk.Width / 2f;
            // The pointer runs from 30% to 85% of the radius, and its width grows with the knob
            // (radius / 8, at least 1).
            using (Pen p = new Pen(ForeColor, Math.Max(1f, rad / 8f)) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                g.DrawLine(p, c.X + (float)Math.Cos(a) * rad * 0.3f, c.Y + (float)Math.Sin(a) * rad * 0.3f, c.X + (float)Math.Cos(a) * rad * 0.85f, c.Y + (float)Math.Sin(a) * rad * 0.85f);
        }
    }
}
