/*
 * Keeps a PointF in pixels and mirrors it into three AxisUnitNumberWinCtrl children: editable x
 * and y, and a read-only norm. A user entry in x or y flows through ValueFromControls into the
 * Value setter. That setter writes all three numbers back and raises ValueChanged, and
 * ValueEntered follows only for user input. ValueEnvelope sets the allowed and reference range of
 * each number, and ResolutionDpi and AxisUnitMode are pushed to all three. A unit mode change in
 * any one number spreads to the others through the AxisUnitMode setter. UpdateControl places the
 * caption label and the numbers and, with auto-size, fits the height.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Input of an image point: x and y in <see cref="AxisUnitNumberWinCtrl"/>s. The <see cref="Value"/> is in pixels inside
    /// the <see cref="ValueEnvelope"/>, which is also the reference of relative units.
    /// </summary>
    public class PointWinCtrl : BaseControl, IAxisUnitMode
    {
        private Label lb_Text;
        private AxisUnitNumberWinCtrl un_X, un_Y, un_Norm;

        public PointWinCtrl()
        {
            SuspendLayout();
            lb_Text = new Label() { AutoSize = false, TextAlign = ContentAlignment.BottomLeft };
            un_X = new AxisUnitNumberWinCtrl() { LabelText = "x", SizeAutoAdapt = true };
            un_Y = new AxisUnitNumberWinCtrl() { LabelText = "y", SizeAutoAdapt = true };
            un_Norm = new AxisUnitNumberWinCtrl() { LabelText = "|xy|", SizeAutoAdapt = true, ReadOnly = true };
            Controls.Add(lb_Text);
            Controls_Add(un_X);
            Controls_Add(un_Y);
            Controls_Add(un_Norm);
            // The norm is read-only, so it gets no ValueEntered handler; its context menu and unit
            // mode are still forwarded like those of x and y.
            un_Norm.ContextMenuStrip_Opening += (ss, ee) => ContextMenuStrip_UnitNumber_Opening?.Invoke(ss, ee);
            un_Norm.AxisUnitModeChanged += (ss, ee) => { AxisUnitMode = ((AxisUnitNumberWinCtrl)ss).AxisUnitMode; };
            foreach (AxisUnitNumberWinCtrl unx in new AxisUnitNumberWinCtrl[] { un_X, un_Y })
            {
                unx.ValueEntered += (ss, ee) => ValueFromControls(true);
                unx.ContextMenuStrip_Opening += (ss, ee) => ContextMenuStrip_UnitNumber_Opening?.Invoke(ss, ee);
                unx.AxisUnitModeChanged += (ss, ee) => { AxisUnitMode = ((AxisUnitNumberWinCtrl)ss).AxisUnitMode; };
                // A number that resizes itself (SizeAutoAdapt) needs a new layout, which may in
                // turn change this control's height.
                unx.SizeChanged += (ss, ee) => UpdateControl();
            }
            SizeChanged += (ss, ee) => UpdateControl();
            SizeAutoAdaptChanged += (ss, ee) => UpdateControl();
            FontLabelChanged += (ss, ee) => { un_X.FontLabel = FontLabel; un_Y.FontLabel = FontLabel; un_Norm.FontLabel = FontLabel; UpdateControl(); };
            ResumeLayout();
            // The ranges go in before the first layout, so the numbers start with the default
            // envelope of ±1e6 pixels.
            UpdateEnvelope();
            UpdateControl();
        }

        #region Controls

        public AxisUnitNumberWinCtrl UnitNumberWinCtrlX { get { return un_X; } }
        public AxisUnitNumberWinCtrl UnitNumberWinCtrlY { get { return un_Y; } }
        /// <summary>
        /// Read-only length of the point vector, sqrt(x^2 + y^2).
        /// </summary>
        public AxisUnitNumberWinCtrl UnitNumberWinCtrlNorm { get { return un_Norm; } }

        /// <summary>
        /// Text above the numbers.
        /// </summary>
        public override string Text
        {
            // lb_Text is null until the constructor body creates it, so Text read or written
            // before then uses only the base text.
            get { return lb_Text == null ? base.Text : lb_Text.Text; }
            set { base.Text = value; if (lb_Text == null) return; lb_Text.Text = value; UpdateControl(); }
        }

        /// <summary>
        /// The getters return these stored flags rather than reading back the numbers' Enabled.
        /// </summary>
        private bool EnableX_ = true, EnableY_ = true;
        public bool EnableX { get { return EnableX_; } set { EnableX_ = value; un_X.Enabled = value; } }
        public bool EnableY { get { return EnableY_; } set { EnableY_ = value; un_Y.Enabled = value; } }

        /// <summary>
        /// Fires when the context menu of a number opens (the sender is the number's menu).
        /// </summary>
        public event CancelEventHandler ContextMenuStrip_UnitNumber_Opening;

        #endregion

        #region Values

        private PointF Value_ = PointF.Empty;
        /// <summary>
        /// The point [pixel].
        /// </summary>
        public PointF Value
        {
            get { return Value_; }
            set
            {
                // ValueChanged fires only on a real change, so writing back the same point from
                // ValueFromControls does nothing here.
                if (Value_ == value) return;
                Value_ = value;
                un_X.Value = Value_.X;
                un_Y.Value = Value_.Y;
                // Computed in double so the squares of large pixel values keep their precision;
                // e.g. (3, 4) gives 5.
                un_Norm.Value = Math.Sqrt((double)Value_.X * Value_.X + (double)Value_.Y * Value_.Y);
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler ValueChanged;
        /// <summary>
        /// Fires when the user entered a coordinate.
        /// </summary>
        public event EventHandler ValueEntered;
        private void ValueFromControls(bool Entered)
        {
            // The coordinates are narrowed from double to float here. ValueEntered below fires
            // even when the entry left the point as it was and the setter returned early.
            Value = new PointF((float)un_X.Value, (float)un_Y.Value);
            if (Entered) ValueEntered?.Invoke(this, EventArgs.Empty);
        }

        private RectangleF ValueEnvelope_ = new RectangleF(-1e6f, -1e6f, 2e6f, 2e6f);
        /// <summary>
        /// Range of the point [pixel]; x and y relative to it are 0..1.
        /// </summary>
        public RectangleF ValueEnvelope
        {
            get { return ValueEnvelope_; }
            set { ValueEnvelope_ = value; UpdateEnvelope(); }
        }
        private void UpdateEnvelope()
        {
            // x spans Left..Right and y Top..Bottom. The same ranges are the references for
            // relative units, so relative 0..1 maps to the envelope edges.
            IRangeScalar rx = new RangeScalar(ValueEnvelope_.Left, ValueEnvelope_.Right), ry = new RangeScalar(ValueEnvelope_.Top, ValueEnvelope_.Bottom);
            un_X.ValueRange = rx; un_X.ValueReferenceRange = rx;
            un_Y.ValueRange = ry; un_Y.ValueReferenceRange = ry;
            // The norm runs from 0 to the envelope diagonal; for the default 2e6 × 2e6 envelope
            // that is about 2.83e6 pixels.
            IRangeScalar rn = new RangeScalar(0, Math.Sqrt((double)ValueEnvelope_.Width * ValueEnvelope_.Width + (double)ValueEnvelope_.Height * ValueEnvelope_.Height));
            un_Norm.ValueRange = rn; un_Norm.ValueReferenceRange = rn;
        }

        private PointF ResolutionDpi_ = PointF.Empty;
        /// <summary>
        /// Resolution [dpi] in x and y for lengths.
        /// </summary>
        public PointF ResolutionDpi
        {
            get { return ResolutionDpi_; }
            // The norm has a single resolution, the mean of both axes: (96, 72) dpi gives 84.
            set { ResolutionDpi_ = value; un_X.ResolutionDpi = value.X; un_Y.ResolutionDpi = value.Y; un_Norm.ResolutionDpi = 0.5f * (value.X + value.Y); }
        }

        private AxisUnitModes AxisUnitMode_ = AxisUnitModes.Pixel;
        public AxisUnitModes AxisUnitMode
        {
            get { return AxisUnitMode_; }
            set
            {
                // A number's AxisUnitModeChanged sets this property, which writes the mode back to
                // all numbers; a repeated arrival of the same mode stops here, which ends that
                // round trip.
                if (AxisUnitMode_ == value) return;
                AxisUnitMode_ = value;
                un_X.AxisUnitMode = value;
                un_Y.AxisUnitMode = value;
                un_Norm.AxisUnitMode = value;
                AxisUnitModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler AxisUnitModeChanged;

        #endregion

        #region Layout

        private Orientation Orientation_ = Orientation.Horizontal;
        /// <summary>
        /// Horizontal: x, y and the norm side by side, vertical: one above the other.
        /// </summary>
        public Orientation Orientation { get { return Orientation_; } set { Orientation_ = value; UpdateControl(); } }

        /// <summary>
        /// Zero when there is no caption, so the numbers move up to the top; otherwise the measured
        /// caption height plus 2 pixels.
        /// </summary>
        private int TextHeight { get { return string.IsNullOrEmpty(lb_Text.Text) ? 0 : TextRenderer.MeasureText(lb_Text.Text, FontLabel).Height + 2; } }
        /// <summary>
        /// Size the control needs at its current width.
        /// </summary>
        public Size SizeUsed
        {
            get
            {
                // The width is kept as it is. Horizontal height is the tallest number; vertical
                // height stacks all three numbers with dY gaps.
                int h = Orientation_ == Orientation.Horizontal ? Math.Max(Math.Max(un_X.Height, un_Y.Height), un_Norm.Height) : un_X.Height + dY + un_Y.Height + dY + un_Norm.Height;
                return SizeFromClientSize(new Size(ClientSize.Width, TextHeight + h));
            }
        }

        private bool UpdateControl_Active = false;
        private void UpdateControl()
        {
            // The flag blocks re-entry, because setting Height below raises SizeChanged, which
            // calls UpdateControl again. The null check skips layouts requested before the
            // constructor has created the numbers.
            if (UpdateControl_Active || un_Norm == null) return;
            UpdateControl_Active = true;
            try
            {
                Rectangle cr = ClientRectangle;
                int th = TextHeight;
                lb_Text.Font = FontLabel;
                lb_Text.Visible = th > 0;
                lb_Text.Bounds = new Rectangle(cr.Left, cr.Top, cr.Width, th);
                int top = cr.Top + th;
                if (Orientation_ == Orientation.Horizontal)
                {
                    // Three equal columns with dX gaps. With a 300-pixel width and dX = 6, w =
                    // (300 − 12) / 3 = 96 and the lefts are 0, 102 and 204; a very narrow control
                    // is clamped to 0.
                    int w = Math.Max(0, (cr.Width - 2 * dX) / 3);
                    un_X.Bounds = new Rectangle(cr.Left, top, w, un_X.Height);
                    un_Y.Bounds = new Rectangle(cr.Left + w + dX, top, w, un_Y.Height);
                    un_Norm.Bounds = new Rectangle(cr.Left + 2 * (w + dX), top, w, un_Norm.Height);
                }
                else
                {
                    un_X.Bounds = new Rectangle(cr.Left, top, cr.Width, un_X.Height);
                    un_Y.Bounds = new Rectangle(cr.Left, un_X.Bottom + dY, cr.Width, un_Y.Height);
                    un_Norm.Bounds = new Rectangle(cr.Left, un_Y.Bottom + dY, cr.Width, un_Norm.Height);
                }
                // Only auto-size changes the height; otherwise the numbers keep their own heights
                // inside whatever height the control has.
                if (SizeAutoAdapt || HeightAutoAdapt) Height = SizeUsed.Height;
            }
            finally { UpdateControl_Active = false; }
        }

        #endregion
    }
}
