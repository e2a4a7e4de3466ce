/*
 * Lets the user edit a pixel rectangle through four unit-aware number controls in a two-by-two
 * grid. Each row shows one chosen corner, edge-middle or centre point, or the size when its
 * alignment is -1. Value goes out to the numbers through UpdateNumbers, which also sets their
 * ranges from ValueEnvelope. An entered number comes back through ValueFromControls, which
 * rebuilds, enlarges and clips the rectangle and then assigns Value. A unit mode picked in any
 * number is passed to all four, and serialization stores that mode and the numbers' own data.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Input of an image rectangle by two of its points (<see cref="AlignmentPoint1"/>, <see cref="AlignmentPoint2"/>;
    /// a point alignment of -1 shows the size instead) in <see cref="AxisUnitNumberWinCtrl"/>s. The <see cref="Value"/> is in
    /// pixels inside the <see cref="ValueEnvelope"/>, which is also the reference of relative units.
    /// </summary>
    public class RectangleWinCtrl : BaseControl, IAxisUnitMode, IRecurSerializable
    {
        private const int ClassVersion = 0;
        private Label lb_Text;
        private AxisUnitNumberWinCtrl un_X1, un_Y1, un_X2, un_Y2;

        public RectangleWinCtrl()
        {
            SuspendLayout();
            lb_Text = new Label() { AutoSize = false, TextAlign = ContentAlignment.BottomLeft };
            Controls.Add(lb_Text);
            un_X1 = new AxisUnitNumberWinCtrl() { SizeAutoAdapt = true };
            un_Y1 = new AxisUnitNumberWinCtrl() { SizeAutoAdapt = true };
            un_X2 = new AxisUnitNumberWinCtrl() { SizeAutoAdapt = true };
            // un_Y2 is created last, so UpdateNumbers and UpdateControl treat it being null as
            // "the numbers are not all built yet" and return.
            un_Y2 = new AxisUnitNumberWinCtrl() { SizeAutoAdapt = true };
            foreach (AxisUnitNumberWinCtrl unx in Numbers)
            {
                Controls_Add(unx);
                // Entering any one number rebuilds the whole rectangle from all four current
                // values.
                unx.ValueEntered += (ss, ee) => ValueFromControls();
                unx.ContextMenuStrip_Opening += (ss, ee) => ContextMenuStrip_UnitNumber_Opening?.Invoke(ss, ee);
                // A mode picked in one number goes through this control's setter and from there to
                // the other three.
                unx.AxisUnitModeChanged += (ss, ee) => { AxisUnitMode = ((AxisUnitNumberWinCtrl)ss).AxisUnitMode; };
                unx.SizeChanged += (ss, ee) => UpdateControl();
            }
            SizeChanged += (ss, ee) => UpdateControl();
            SizeAutoAdaptChanged += (ss, ee) => UpdateControl();
            ResumeLayout();
            UpdateLabels();
            UpdateNumbers();
            UpdateControl();
        }

        /// <summary>
        /// The order X1, Y1, X2, Y2 is also the order of the serialization keys _2 to _5. A new
        /// array is built on each access.
        /// </summary>
        private AxisUnitNumberWinCtrl[] Numbers { get { return new AxisUnitNumberWinCtrl[] { un_X1, un_Y1, un_X2, un_Y2 }; } }

        #region Controls

        public AxisUnitNumberWinCtrl UnitNumberWinCtrlX1 { get { return un_X1; } }
        public AxisUnitNumberWinCtrl UnitNumberWinCtrlY1 { get { return un_Y1; } }
        public AxisUnitNumberWinCtrl UnitNumberWinCtrlX2 { get { return un_X2; } }
        public AxisUnitNumberWinCtrl UnitNumberWinCtrlY2 { get { return un_Y2; } }

        /// <summary>
        /// Text above the numbers.
        /// </summary>
        public override string Text
        {
            // lb_Text is still null if Text is used before the constructor body runs, so the base
            // value serves until the label exists.
            get { return lb_Text == null ? base.Text : lb_Text.Text; }
            set { base.Text = value; if (lb_Text == null) return; lb_Text.Text = value; UpdateControl(); }
        }
        /// <summary>
        /// Fires when the context menu of a number opens (the sender is the number's menu).
        /// </summary>
        public event CancelEventHandler ContextMenuStrip_UnitNumber_Opening;

        private ContentAlignment AlignmentPoint1_ = ContentAlignment.TopLeft, AlignmentPoint2_ = ContentAlignment.BottomRight;
        /// <summary>
        /// Point of the rectangle the first numbers show (-1: the size).
        /// </summary>
        public ContentAlignment AlignmentPoint1 { get { return AlignmentPoint1_; } set { AlignmentPoint1_ = value; UpdateLabels(); UpdateNumbers(); } }
        /// <summary>
        /// Point of the rectangle the second numbers show (-1: the size).
        /// </summary>
        public ContentAlignment AlignmentPoint2 { get { return AlignmentPoint2_; } set { AlignmentPoint2_ = value; UpdateLabels(); UpdateNumbers(); } }

        /// <summary>
        /// ContentAlignment has no -1 member, so comparing the cast value lets -1 mean "show the
        /// size" in AlignmentPoint1 and AlignmentPoint2.
        /// </summary>
        private static bool IsSize(ContentAlignment a) { return (int)a == -1; }
        /// <summary>
        /// Maps an alignment to a point of r. For r = (10, 20, 100, 50), TopLeft gives (10, 20),
        /// MiddleCenter gives (60, 45), BottomRight gives (110, 70), and -1 gives the size (100,
        /// 50). Any value that matches no left/right or top/bottom test falls to the middle.
        /// </summary>
        private static PointF PointOf(RectangleF r, ContentAlignment a)
        {
            if (IsSize(a)) return new PointF(r.Width, r.Height);
            float x = a == ContentAlignment.TopLeft || a == ContentAlignment.MiddleLeft || a == ContentAlignment.BottomLeft ? r.Left
                : a == ContentAlignment.TopRight || a == ContentAlignment.MiddleRight || a == ContentAlignment.BottomRight ? r.Right : r.Left + r.Width / 2f;
            float y = a == ContentAlignment.TopLeft || a == ContentAlignment.TopCenter || a == ContentAlignment.TopRight ? r.Top
                : a == ContentAlignment.BottomLeft || a == ContentAlignment.BottomCenter || a == ContentAlignment.BottomRight ? r.Bottom : r.Top + r.Height / 2f;
            return new PointF(x, y);
        }
        private static string NameOf(ContentAlignment a)
        {
            if (IsSize(a)) return "size";
            string s = a.ToString();
            // "TopLeft" becomes "top left" and "MiddleCenter" becomes "middle center";
            // UpdateLabels then appends " x" or " y".
            return s.Replace("Top", "top ").Replace("Middle", "middle ").Replace("Bottom", "bottom ").Replace("Left", "left").Replace("Center", "center").Replace("Right", "right");
        }
        private void UpdateLabels()
        {
            un_X1.LabelText = NameOf(AlignmentPoint1_) + (IsSize(AlignmentPoint1_) ? " width" : " x");
            un_Y1.LabelText = NameOf(AlignmentPoint1_) + (IsSize(AlignmentPoint1_) ? " height" : " y");
            un_X2.LabelText = NameOf(AlignmentPoint2_) + (IsSize(AlignmentPoint2_) ? " width" : " x");
            un_Y2.LabelText = NameOf(AlignmentPoint2_) + (IsSize(AlignmentPoint2_) ? " height" : " y");
        }

        #endregion

        #region Values

        private RectangleF Value_ = RectangleF.Empty;
        /// <summary>
        /// The rectangle [pixel].
        /// </summary>
        public RectangleF Value
        {
            get { return Value_; }
            set
            {
                // An equal value returns without touching the numbers or raising ValueChanged.
                if (Value_ == value) return;
                Value_ = value;
                UpdateNumbers();
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler ValueChanged;
        /// <summary>
        /// Fires when the user entered a number.
        /// </summary>
        public event EventHandler ValueEntered;

        /// <summary>
        /// Changing the envelope resets the numbers' ranges but does not clip Value. Clipping
        /// happens only on the next entry in ValueFromControls.
        /// </summary>
        private RectangleF ValueEnvelope_ = new RectangleF(-1e6f, -1e6f, 2e6f, 2e6f);
        /// <summary>
        /// Range of the rectangle [pixel]; its coordinates relative to it are 0..1.
        /// </summary>
        public RectangleF ValueEnvelope { get { return ValueEnvelope_; } set { ValueEnvelope_ = value; UpdateNumbers(); } }
        private Size ValueSizeMin_ = Size.Empty;
        /// <summary>
        /// Smallest size of the rectangle [pixel].
        /// </summary>
        public Size ValueSizeMin { get { return ValueSizeMin_; } set { ValueSizeMin_ = value; } }

        private PointF ResolutionDpi_ = PointF.Empty;
        /// <summary>
        /// Resolution [dpi] in x and y for lengths.
        /// </summary>
        public PointF ResolutionDpi
        {
            get { return ResolutionDpi_; }
            // The x numbers (X1, X2) take the x resolution and the y numbers take the y
            // resolution, even when they show width and height.
            set { ResolutionDpi_ = value; un_X1.ResolutionDpi = un_X2.ResolutionDpi = value.X; un_Y1.ResolutionDpi = un_Y2.ResolutionDpi = value.Y; }
        }

        private AxisUnitModes AxisUnitMode_ = AxisUnitModes.Pixel;
        public AxisUnitModes AxisUnitMode
        {
            get { return AxisUnitMode_; }
            set
            {
                // This early return ends the round trip when pushing the mode into a number leads
                // back to this setter.
                if (AxisUnitMode_ == value) return;
                AxisUnitMode_ = value;
                foreach (AxisUnitNumberWinCtrl unx in Numbers) unx.AxisUnitMode = value;
                AxisUnitModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler AxisUnitModeChanged;

        private bool UpdateNumbers_Active = false;
        private void UpdateNumbers()
        {
            if (un_Y2 == null) return;
            // While this flag is set, ValueFromControls ignores any ValueEntered raised as the
            // four numbers are written one by one. That keeps the rectangle from being rebuilt
            // from a mix of old and new values.
            UpdateNumbers_Active = true;
            try
            {
                RectangleF e = ValueEnvelope_;
                // Position numbers range over the envelope's edges, and size numbers range from 0
                // to its width or height. With the default envelope, x runs from -1e6 to 1e6 and
                // width from 0 to 2e6. Each range is also the reference for relative units.
                IRangeScalar rx = new RangeScalar(e.Left, e.Right), ry = new RangeScalar(e.Top, e.Bottom);
                IRangeScalar rw = new RangeScalar(0, e.Width), rh = new RangeScalar(0, e.Height);
                un_X1.ValueReferenceRange = IsSize(AlignmentPoint1_) ? rw : rx; un_X1.ValueRange = un_X1.ValueReferenceRange;
                un_Y1.ValueReferenceRange = IsSize(AlignmentPoint1_) ? rh : ry; un_Y1.ValueRange = un_Y1.ValueReferenceRange;
                un_X2.ValueReferenceRange = IsSize(AlignmentPoint2_) ? rw : rx; un_X2.ValueRange = un_X2.ValueReferenceRange;
                un_Y2.ValueReferenceRange = IsSize(AlignmentPoint2_) ? rh : ry; un_Y2.ValueRange = un_Y2.ValueReferenceRange;
                // For an alignment of -1, PointOf returns the size, so the same two lines fill in
                // width and height.
                PointF p1 = PointOf(Value_, AlignmentPoint1_), p2 = PointOf(Value_, AlignmentPoint2_);
                un_X1.Value = p1.X; un_Y1.Value = p1.Y;
                un_X2.Value = p2.X; un_Y2.Value = p2.Y;
            }
            finally { UpdateNumbers_Active = false; }
        }
        /// <summary>
        /// Rectangle from the entered numbers: the changed point moves, the other point stays (the size stays if shown).
        /// </summary>
        private void ValueFromControls()
        {
            if (UpdateNumbers_Active) return;
            PointF p1 = new PointF((float)un_X1.Value, (float)un_Y1.Value), p2 = new PointF((float)un_X2.Value, (float)un_Y2.Value);
            RectangleF r;
            // If one row is a size, a rectangle of that size is placed so that the other row's
            // alignment point lands on its entered point. Otherwise the two points are sorted: p1
            // = (50, 40) and p2 = (10, 80) give left 10, top 40, right 50, bottom 80.
            if (IsSize(AlignmentPoint2_)) r = FromPointAndSize(p1, AlignmentPoint1_, new SizeF(p2.X, p2.Y));
            else if (IsSize(AlignmentPoint1_)) r = FromPointAndSize(p2, AlignmentPoint2_, new SizeF(p1.X, p1.Y));
            else r = RectangleF.FromLTRB(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y));
            // The minimum size only enlarges width and height and keeps the top-left corner. It
            // takes effect here, not when ValueSizeMin is set.
            if (!ValueSizeMin_.IsEmpty) r = new RectangleF(r.Location, new SizeF(Math.Max(r.Width, ValueSizeMin_.Width), Math.Max(r.Height, ValueSizeMin_.Height)));
            // Clipping to the envelope comes after the minimum size. With no overlap,
            // RectangleF.Intersect leaves r empty.
            r.Intersect(ValueEnvelope_);
            // Clearing Value_ first defeats the setter's equality check. UpdateNumbers then
            // rewrites the numbers with the sorted, enlarged and clipped result, and ValueChanged
            // fires even when r equals the old value, though not when r is empty.
            Value_ = RectangleF.Empty;
            Value = r;
            ValueEntered?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Offsets p by alignment point a of a rectangle of size s. For p = (100, 100), a =
        /// BottomRight and s = (40, 30), the offset is (40, 30) and the result is (60, 70, 40, 30).
        /// </summary>
        private static RectangleF FromPointAndSize(PointF p, ContentAlignment a, SizeF s)
        {
            PointF tl = PointOf(new RectangleF(PointF.Empty, s), a);
            return new RectangleF(p.X - tl.X, p.Y - tl.Y, s.Width, s.Height);
        }

        #endregion

        #region Layout

        /// <summary>
        /// Returns 0 when there is no text, which hides the label and moves the numbers to the top;
        /// otherwise the measured height plus 2 pixels.
        /// </summary>
        private int TextHeight { get { return string.IsNullOrEmpty(lb_Text.Text) ? 0 : TextRenderer.MeasureText(lb_Text.Text, FontLabel).Height + 2; } }
        /// <summary>
        /// Size the control needs at its current width.
        /// </summary>
        public Size SizeUsed
        {
            // Adds the text height, the taller of each row's two numbers and dY between the rows,
            // then converts to the outer size including borders.
            get { return SizeFromClientSize(new Size(ClientSize.Width, TextHeight + Math.Max(un_X1.Height, un_Y1.Height) + dY + Math.Max(un_X2.Height, un_Y2.Height))); }
        }
        private bool UpdateControl_Active = false;
        private void UpdateControl()
        {
            // Setting Height at the end raises SizeChanged, which calls back here; the flag stops
            // that nested call.
            if (UpdateControl_Active || un_Y2 == null) return;
            UpdateControl_Active = true;
            try
            {
                Rectangle cr = ClientRectangle;
                int th = TextHeight;
                lb_Text.Font = FontLabel;
                lb_Text.Visible = th > 0;
                lb_Text.Bounds = new Rectangle(cr.Left, cr.Top, cr.Width, th);
                // Makes two equal columns split by dX. With a client width of 200 and dX of 6,
                // each number is 97 wide and the second column starts at 103; heights stay the
                // numbers' own.
                int w = Math.Max(0, (cr.Width - dX) / 2);
                int top = cr.Top + th;
                un_X1.Bounds = new Rectangle(cr.Left, top, w, un_X1.Height);
                un_Y1.Bounds = new Rectangle(cr.Left + w + dX, top, w, un_Y1.Height);
                top = Math.Max(un_X1.Bottom, un_Y1.Bottom) + dY;
                un_X2.Bounds = new Rectangle(cr.Left, top, w, un_X2.Height);
                un_Y2.Bounds = new Rectangle(cr.Left + w + dX, top, w, un_Y2.Height);
                if (SizeAutoAdapt || HeightAutoAdapt) Height = SizeUsed.Height;
            }
            finally { UpdateControl_Active = false; }
        }

        #endregion

        #region Serialization

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // Keys are prefix_0 for the version, prefix_1 for the mode, and prefix_2 to prefix_5
            // for the numbers in Numbers order; SetObjectData reads the same keys.
            info.AddValue(prefix + 0, ClassVersion);
            info.AddValue(prefix + 1, (int)AxisUnitMode_);
            for (int i = 0; i < 4; i++) Numbers[i].GetObjectData(prefix + (2 + i), info, context);
        }
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + 0);
            // Setting the mode before the numbers load pushes it into all four; each number's own
            // data then follows.
            AxisUnitMode = (AxisUnitModes)info.GetInt32(prefix + 1);
            for (int i = 0; i < 4; i++) Numbers[i].SetObjectData(prefix + (2 + i), info, context);
        }

        #endregion
    }
}
