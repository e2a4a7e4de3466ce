/*
 * Implements a WinForms track bar with at most ValuesLengthMax sliders on one axis, drawn as
 * AxisScale rulers beside a rounded slit. Property setters store state and call UpdateControl,
 * which resizes when SizeAutoAdapt is on and invalidates. OnPaint then lays out the rulers,
 * recomputes each slider's envelope rectangle and the pixel ranges SliderRangeX and SliderRangeY,
 * and paints. The mouse and key handlers read those envelopes and ranges to turn pointer positions
 * back into values, write Values_, and raise SliderValueChanged and SliderValueChangeFinalized.
 * UpdateSliderContours must run whenever the slider count changes, because it sizes
 * ButtonEnvelopes and SliderContours to match Values_.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using Basics;
using Resources;

namespace BasicsWinCtrl
{
    /// <summary>
    /// GetObjectData and SetObjectData store seven slider and axis-style settings. Slider values,
    /// range, unit and text are not written by them.
    /// </summary>
    public class TrackBarWinCtrl : BaseControl, IRecurSerializable
    {
        /// <summary>
        /// The Values setter cuts any longer array down to this many entries.
        /// </summary>
        private const int ValuesLengthMax = 5;
        /// <summary>
        /// Brightness step for the slit gradient in OnPaint; it grows by 5 while a slider is
        /// selected.
        /// </summary>
        private const int SlitColorShift = 10;
        /// <summary>
        /// Thickness in pixels of the slit across the axis. The slit is centred on dim_axis_x, so
        /// 4.5 pixels lie on each side.
        /// </summary>
        private const int SlitWidth = 9;
        /// <summary>
        /// Gap between the slit and the ruler on each side; SizeUsed counts it twice. OnPaint
        /// places the rulers with a literal 7, which equals this value.
        /// </summary>
        private const int SlitToAxis = 7;
        /// <summary>
        /// Length of a slider envelope along the axis. Across the axis, the envelope is the slit
        /// thickness plus dimPrimarySlitSpace.
        /// </summary>
        private const int SliderHeight = 13;
        /// <summary>
        /// The pointer must be at least this many pixels from the selected slider's centre,
        /// measured along the axis, before a drag changes the value. A click without movement
        /// therefore leaves the value alone.
        /// </summary>
        private const float SliderMoveMin = 3;
        /// <summary>
        /// Blend weight toward BackColor for the slider and ruler colours while the control is
        /// disabled.
        /// </summary>
        private const float ColorDisabledFactor = 0.65f;
        /// <summary>
        /// Axis model shared by painting, sizing, value mapping and the tooltip. Its Range gives
        /// the value limits, its Unit the tooltip unit, and its Text backs the control's Text.
        /// OnPaint and SizeUsed draw AxisScale instances constructed from it.
        /// </summary>
        private AxisScale as_Axis;
        /// <summary>
        /// -1 is no TickStyle member, so the first assignments in the constructor always pass the
        /// setters' equality checks.
        /// </summary>
        private TickStyle TickStyle_ = (TickStyle)(-1);
        private TickStyle TickLabelStyle_ = (TickStyle)(-1);
        private TickStyle AxisTextStyle_ = (TickStyle)(-1);
        private Orientation Orientation_ = Orientation.Vertical;
        private ContentAlignment Alignment_ = ContentAlignment.TopLeft;
        /// <summary>
        /// Raw slider positions in SI units of the axis unit. The Values getter snaps them with
        /// ValueTruncated. The mouse and key handlers write here directly, which bypasses the
        /// setter's sorting and events.
        /// </summary>
        private double[] Values_ = new double[0];
        /// <summary>
        /// When true, the tooltip converts values with the linear cast's FromSI_diff instead of
        /// FromSI.
        /// </summary>
        public bool ValueIsDifferential = false;
        /// <summary>
        /// Combines two side flags into one TickStyle: both flags give Both, one gives that side,
        /// and neither gives None.
        /// </summary>
        private static TickStyle TickStyleFromBool(bool TopLeft, bool BottomRight) { if (TopLeft & BottomRight) return TickStyle.Both; else if (TopLeft) return TickStyle.TopLeft; else if (BottomRight) return TickStyle.BottomRight; else return TickStyle.None; }
        /// <summary>
        /// The three style assignments at the end interact through the setters. TickStyle TopLeft
        /// narrows labels and axis name to None, and AxisTextStyle TopLeft keeps ticks at TopLeft.
        /// TickLabelStyle BottomRight then widens TickStyle to Both. The control starts with ticks
        /// on both sides, the axis name top/left and tick labels bottom/right.
        /// </summary>
        public TrackBarWinCtrl()
        {
            // On Load the control refreshes size and paint. UpdateSliderToolTip(-1) sets an empty
            // caption, since -1 matches no slider; ToolTipRequested handlers may still change it.
            as_Axis = new AxisScale(); Load += (ss, ee) => { UpdateControl(); UpdateSliderToolTip(-1); };
            // Layout, colour, font and unit changes all lead into UpdateControl, UpdateColor or
            // UpdateFont.
            SizeChanged += UpdateControl; SizeAutoAdaptChanged += UpdateControl; BackColorChanged += UpdateColor; ForeColorChanged += UpdateColor; EnabledChanged += (ss, ee) => Invalidate(); FontChanged += UpdateFont; FontLabelChanged += UpdateFont; UnitsWatchedStandardChanged += UpdateControl; UnitsWatchedChanged += UpdateControl;
            MouseDown += TrackBarWinCtrl_MouseDown; MouseUp += TrackBarWinCtrl_MouseUp; MouseMove += TrackBarWinCtrl_MouseMove; MouseLeave += TrackBarWinCtrl_MouseLeave;
            // UpdateFont and UpdateColor copy Font, FontLabel and ForeColor into as_Axis before
            // the style setters first call UpdateControl.
            UpdateFont(); UpdateColor(); TickStyle = TickStyle.TopLeft; AxisTextStyle = TickStyle.TopLeft; TickLabelStyle = TickStyle.BottomRight; DoubleBuffered = true;
        }
        /// <summary>
        /// Writes each setting under prefix + "_" + index, storing enums as their int values.
        /// </summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // These index numbers are the keys in stored settings. Changing one makes data saved
            // earlier unreadable.
            const int idxSliderCanPassNeighbors = 10, idxTickStyle = 11, idxTickLabelStyle = 12, idxAxisTextStyle = 13, idxSliderToolTip = 14, idxSliderShape = 15, idxSliderLockDistance = 16;
            prefix = prefix + "_";
            info.AddValue(prefix + idxSliderCanPassNeighbors.ToString(), SliderCanPassNeighbors_);
            info.AddValue(prefix + idxTickStyle.ToString(), (int)TickStyle_);
            info.AddValue(prefix + idxTickLabelStyle.ToString(), (int)TickLabelStyle_);
            info.AddValue(prefix + idxAxisTextStyle.ToString(), (int)AxisTextStyle_);
            info.AddValue(prefix + idxSliderToolTip.ToString(), (int)SliderToolTip_);
            info.AddValue(prefix + idxSliderShape.ToString(), (int)SliderShape_);
            info.AddValue(prefix + idxSliderLockDistance.ToString(), SliderLockDistance_);
        }
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // These must equal the indices in GetObjectData, or settings are read from the wrong
            // keys.
            const int idxSliderCanPassNeighbors = 10, idxTickStyle = 11, idxTickLabelStyle = 12, idxAxisTextStyle = 13, idxSliderToolTip = 14, idxSliderShape = 15, idxSliderLockDistance = 16;
            prefix = prefix + "_";
            // Values go through the public setters, so each assignment raises its change event and
            // the three tick-style setters reconcile with each other as usual. Turning
            // SliderCanPassNeighbors off re-sorts the current values.
            SliderCanPassNeighbors = info.GetBoolean(prefix + idxSliderCanPassNeighbors.ToString());
            TickStyle = (TickStyle)info.GetInt32(prefix + idxTickStyle.ToString());
            TickLabelStyle = (TickStyle)info.GetInt32(prefix + idxTickLabelStyle.ToString());
            AxisTextStyle = (TickStyle)info.GetInt32(prefix + idxAxisTextStyle.ToString());
            // Stored numbers that are no defined member fall back in the setters: FormatedNumber
            // for the tooltip and Regular for the shape.
            SliderToolTip = (SliderToolTip)info.GetInt32(prefix + idxSliderToolTip.ToString());
            SliderShape = (TrackBarSliderShapes)info.GetInt32(prefix + idxSliderShape.ToString());
            SliderLockDistance = info.GetBoolean(prefix + idxSliderLockDistance.ToString());
        }
        /// <summary>
        /// Sides where the axis name is written. Setting it widens TickStyle to include those
        /// sides, since TickStyle's own setter drops name sides that have no ticks.
        /// </summary>
        public TickStyle AxisTextStyle
        {
            get { return AxisTextStyle_; }
            set
            {
                if (AxisTextStyle_ == value) { return; }
                AxisTextStyle_ = value;
                // Takes the union of the new text sides and the current tick sides. For example,
                // text BottomRight with ticks TopLeft makes TickStyle Both. While TickStyle's
                // setter is running, TickStyleActive makes this assignment do nothing.
                TickStyle = TickStyleFromBool(TickTopLeft(AxisTextStyle_) || TickTopLeft(TickStyle_), TickBottomRight(AxisTextStyle_) || TickBottomRight(TickStyle_));
                InvokeSmart(UpdateControl);
                if (AxisTextStyleChanged != null) { AxisTextStyleChanged(this, EventArgs.Empty); }
            }
        }
        public event EventHandler AxisTextStyleChanged;
        /// <summary>
        /// Sides that show tick labels; like AxisTextStyle, setting it widens TickStyle to cover
        /// them.
        /// </summary>
        public TickStyle TickLabelStyle
        {
            get { return TickLabelStyle_; }
            set
            {
                if (TickLabelStyle_ == value) { return; }
                TickLabelStyle_ = value;
                // Takes the union of the label sides and the tick sides, the same way
                // AxisTextStyle does.
                TickStyle = TickStyleFromBool(TickTopLeft(TickLabelStyle_) || TickTopLeft(TickStyle_), TickBottomRight(TickLabelStyle_) || TickBottomRight(TickStyle_));
                InvokeSmart(UpdateControl);
                if (TickLabelStyleChanged != null) { TickLabelStyleChanged(this, EventArgs.Empty); }
            }
        }
        public event EventHandler TickLabelStyleChanged;
        /// <summary>
        /// Sides where a ruler is drawn. This is the leading style: changing it narrows
        /// TickLabelStyle and AxisTextStyle to the sides it keeps. It also rebuilds the slider
        /// contours, whose pointers depend on it.
        /// </summary>
        public TickStyle TickStyle
        {
            get { return TickStyle_; }
            set
            {
                // TickStyleActive stops re-entry, because the two narrowing assignments below call
                // setters that assign TickStyle again.
                if (TickStyle_ == value || TickStyleActive) { return; } TickStyleActive = true;
                try
                {
                    TickStyle_ = value;
                    // Keeps a label side only if ticks remain on it. For example, ticks TopLeft
                    // with labels Both gives labels TopLeft.
                    TickLabelStyle = TickStyleFromBool(TickTopLeft(TickStyle_) ? TickTopLeft(TickLabelStyle_) : false, TickBottomRight(TickStyle_) ? TickBottomRight(TickLabelStyle_) : false);
                    AxisTextStyle = TickStyleFromBool(TickTopLeft(TickStyle_) ? TickTopLeft(AxisTextStyle_) : false, TickBottomRight(TickStyle_) ? TickBottomRight(AxisTextStyle_) : false);
                    // Pointer direction follows TickStyle, so the contours are rebuilt; this also
                    // clears the selected slider.
                    UpdateSliderContours();
                    InvokeSmart(UpdateControl);
                    if (TickStyleChanged != null) { TickStyleChanged(this, EventArgs.Empty); }
                }
                catch (Exception exc) { ExceptionRequest("TrackBarWinCtrl.TickStyle_set: Exception assigning tick style = " + value.ToString() + ".", exc); }
                finally { TickStyleActive = false; }
            }
        }
        public event EventHandler TickStyleChanged;
        private bool TickStyleActive = false;
        /// <summary>
        /// True for BottomRight and Both. None and the initial -1 give false.
        /// </summary>
        private bool TickBottomRight(TickStyle TickStyle) { return ((TickStyle == TickStyle.Both) || (TickStyle == TickStyle.BottomRight)); }
        private bool TickTopLeft(TickStyle TickStyle) { return ((TickStyle == TickStyle.Both) || (TickStyle == TickStyle.TopLeft)); }
        /// <summary>
        /// Translates TickStyle into screen sides: TopLeft means Left on a vertical bar and Top on
        /// a horizontal one. OnPaint and SizeUsed use this set to decide which rulers to measure
        /// and draw, and the menus use it for icons. Any other orientation value gives an empty
        /// set.
        /// </summary>
        public EnumSet<AlignmentDirection> AxisVisible
        {
            get
            {
                EnumSet<AlignmentDirection> axes = new EnumSet<AlignmentDirection>();
                switch (Orientation_)
                {
                    case Orientation.Vertical: { if (TickTopLeft(TickStyle_)) axes.Add(AlignmentDirection.Left); if (TickBottomRight(TickStyle_)) axes.Add(AlignmentDirection.Right); break; };
                    case Orientation.Horizontal: { if (TickTopLeft(TickStyle_)) axes.Add(AlignmentDirection.Top); if (TickBottomRight(TickStyle_)) axes.Add(AlignmentDirection.Bottom); break; };
                }
                return axes;
            }
        }
        /// <summary>
        /// The same translation applied to TickLabelStyle.
        /// </summary>
        public EnumSet<AlignmentDirection> AxisLabelVisible
        {
            get
            {
                EnumSet<AlignmentDirection> axes = new EnumSet<AlignmentDirection>();
                switch (Orientation_)
                {
                    case Orientation.Vertical: { if (TickTopLeft(TickLabelStyle_)) axes.Add(AlignmentDirection.Left); if (TickBottomRight(TickLabelStyle_)) axes.Add(AlignmentDirection.Right); break; };
                    case Orientation.Horizontal: { if (TickTopLeft(TickLabelStyle_)) axes.Add(AlignmentDirection.Top); if (TickBottomRight(TickLabelStyle_)) axes.Add(AlignmentDirection.Bottom); break; };
                }
                return axes;
            }
        }
        /// <summary>
        /// The same translation applied to AxisTextStyle; it supplies the axis-name menu icon.
        /// </summary>
        public EnumSet<AlignmentDirection> AxisTextVisible
        {
            get
            {
                EnumSet<AlignmentDirection> axes = new EnumSet<AlignmentDirection>();
                switch (Orientation_)
                {
                    case Orientation.Vertical: { if (TickTopLeft(AxisTextStyle_)) axes.Add(AlignmentDirection.Left); if (TickBottomRight(AxisTextStyle_)) axes.Add(AlignmentDirection.Right); break; };
                    case Orientation.Horizontal: { if (TickTopLeft(AxisTextStyle_)) axes.Add(AlignmentDirection.Top); if (TickBottomRight(AxisTextStyle_)) axes.Add(AlignmentDirection.Bottom); break; };
                }
                return axes;
            }
        }
        /// <summary>
        /// The two sides a ruler can occupy for the current orientation. The axis menus build one
        /// entry per side from this set.
        /// </summary>
        public EnumSet<AlignmentDirection> AxisPossible
        {
            get
            {
                EnumSet<AlignmentDirection> axes = new EnumSet<AlignmentDirection>();
                switch (Orientation_)
                {
                    case Orientation.Vertical: { axes.Add(AlignmentDirection.Left); axes.Add(AlignmentDirection.Right); break; }
                    case Orientation.Horizontal: { axes.Add(AlignmentDirection.Top); axes.Add(AlignmentDirection.Bottom); break; }
                }
                return axes;
            }
        }
        /// <summary>
        /// Switching orientation rebuilds the slider contours, because their pointers aim across
        /// the axis, and then resizes and repaints.
        /// </summary>
        public Orientation Orientation
        {
            get { return Orientation_; }
            set
            {
                if (Orientation_ == value) { return; }
                Orientation_ = value;
                UpdateSliderContours();
                InvokeSmart(UpdateControl);
                if (OrientationChanged != null) { OrientationChanged(this, EventArgs.Empty); }
            }
        }
        public event EventHandler OrientationChanged;
        /// <summary>
        /// Passes each single-sided style through its Flip extension and leaves None and Both
        /// unchanged. The three styles are captured first because each setter can rewrite the
        /// others. If TickStyle's setter narrows the labels away, the captured tsl still lets the
        /// next statement assign their flipped side.
        /// </summary>
        public void Flip()
        {
            SuspendLayout(); var tsa = TickStyle_; var tsl = TickLabelStyle_; var tst = AxisTextStyle_;
            if (tsa.NumberOfAlignments() == 1) { TickStyle = tsa.Flip(); } if (tsl.NumberOfAlignments() == 1) { TickLabelStyle = tsl.Flip(); } if (tst.NumberOfAlignments() == 1) { AxisTextStyle = tst.Flip(); } ResumeLayout(); Invalidate();
        }
        /// <summary>
        /// Where the slit sits across the control when SizeAutoAdapt is off. A vertical bar uses
        /// only the horizontal part and a horizontal bar only the vertical part. OnPaint uses
        /// TopLeft while SizeAutoAdapt is on.
        /// </summary>
        public ContentAlignment Alignment
        {
            get { return Alignment_; }
            set
            {
                // Values that are no defined ContentAlignment member become TopLeft.
                if (!Enum.IsDefined(typeof(ContentAlignment), value)) { value = ContentAlignment.TopLeft; }
                if (Alignment_ == value) { return; }
                Alignment_ = value;
                InvokeSmart(UpdateControl);
                if (AlignmentChanged != null) { AlignmentChanged(this, EventArgs.Empty); }
            }
        }
        public event EventHandler AlignmentChanged;
        /// <summary>
        /// Display unit for the tooltip, read from the axis.
        /// </summary>
        public IUnitId UnitId
        {
            get { return as_Axis.Unit.Id; }
            set
            {
                // Null maps to NoneSiOnly. The unit is looked up in UnitSystem, and UnitsWatched
                // is replaced by a one-element array holding that unit's id.
                if (value == null) { value = Basics.UnitId.NoneSiOnly; } if (as_Axis.Unit == value) { return; } as_Axis.Unit = UnitSystem[value]; UnitsWatched = new IUnitId[1] { as_Axis.Unit.Id }; InvokeSmart(UpdateControl);
                if (UnitIdChanged != null) { UnitIdChanged(this, EventArgs.Empty); }
            }
        }
        public event EventHandler UnitIdChanged;
        /// <summary>
        /// Value limits of the axis. Null becomes a clone of Zero2One, and a range that is SameAs
        /// the current one returns without raising RangeChanged. Values_ is left as it is.
        /// </summary>
        public IRangeScalar Range
        {
            get { return as_Axis.Range; }
            set
            {
                if (value == null) { value = RangeScalar.Zero2One.CloneSmart(); }
                if (as_Axis.Range.SameAs(value)) return;
                as_Axis.Range = value;
                InvokeSmart(UpdateControl);
                if (RangeChanged != null) { RangeChanged(this, EventArgs.Empty); }
            }
        }
        public event EventHandler RangeChanged;
        private Color SliderColor_ = SystemColors.ButtonFace;
        /// <summary>
        /// An explicit assignment switches off ForeColorUsedForSliderColor, so later ForeColor
        /// changes stop overwriting the colour. When UpdateColor assigns its derived colour,
        /// UpdateColorActive is set, which skips that switch.
        /// </summary>
        public Color SliderColor
        {
            get { return SliderColor_; }
            set
            {
                if (SliderColor_ == value) return;
                SliderColor_ = value;
                if (!UpdateColorActive) ForeColorUsedForSliderColor = false;
                InvokeSmart(UpdateControl);
                if (SliderColorChanged != null) { SliderColorChanged(this, EventArgs.Empty); }
            }
        }
        public event EventHandler SliderColorChanged;
        /// <summary>
        /// When true, UpdateColor derives the slider colour from ForeColor.
        /// </summary>
        private bool ForeColorUsedForSliderColor_ = true;
        public bool ForeColorUsedForSliderColor
        {
            get { return ForeColorUsedForSliderColor_; }
            set
            {
                if (ForeColorUsedForSliderColor_ == value) return;
                ForeColorUsedForSliderColor_ = value;
                // Recomputes the colours. Turning the option off keeps the current SliderColor.
                UpdateColor();
                if (ForeColorUsedForSliderColor_) Invalidate();
            }
        }
        /// <summary>
        /// Text is stored as the axis name. base.Text is assigned too, so Control's own Text
        /// handling, including TextChanged, still runs.
        /// </summary>
        public override string Text
        {
            get { return as_Axis.Text; }
            set
            {
                if (value == Text) return;
                as_Axis.Text = value;
                // A resize and repaint are needed only when the axis actually draws its text.
                if (as_Axis.ShowAxisText) InvokeSmart(UpdateControl);
                base.Text = value;
            }
        }
        /// <summary>
        /// Lock shared by the Values and AxisScaleTemplate setters. The mouse, key and paint paths
        /// do not take it.
        /// </summary>
        private object ValueBlock = new object();
        public double[] Values
        {
            // Each entry passes through ValueTruncated. With ValueIncMin set, callers see snapped
            // values while Values_ keeps the raw drag positions.
            get { return Values_.Convert<double, double>(dx => ValueTruncated(dx)); }
            set
            {
                lock (ValueBlock)
                {
                    // Null becomes an empty array, giving zero sliders.
                    if (value == null) { value = new double[0]; }
                    if (value.Length > ValuesLengthMax) { value = value.Section(0, ValuesLengthMax); }
                    // Values are kept ascending unless sliders may pass each other. The drag
                    // clamping in TrackBarWinCtrl_MouseMove finds neighbours by index, so it
                    // relies on this order.
                    if (!SliderCanPassNeighbors) value = value.Sort((d1, d2) => d1.CompareTo(d2));
                    int oldLength = Values_.Length;
                    Values_ = value;
                    // Drops a keyboard target index that no longer exists.
                    if (HoveredSliderIndexLastKnown >= Values_.Length) HoveredSliderIndexLastKnown = -1;
                    // Only a length change rebuilds the contours and envelopes. ButtonEnvelopes
                    // needs one entry per value before OnPaint indexes it.
                    if (oldLength != Values_.Length)
                    {
                        UpdateSliderContours();
                        if (ValuesLengthChanged != null) { ValuesLengthChanged(this, EventArgs.Empty); }
                    }
                    Invalidate();
                    if (ValuesChanged != null) { ValuesChanged(this, EventArgs.Empty); }
                }
            }
        }
        public event EventHandler ValuesChanged;
        public event EventHandler ValuesLengthChanged;
        /// <summary>
        /// Raised by UpdateSliderContours with the chosen builders; handlers may swap them.
        /// </summary>
        public event EventHandler<SliderContoursEventArgs> SliderContoursRequested;
        private SliderToolTip SliderToolTip_ = SliderToolTip.FormatedNumber;
        /// <summary>
        /// Format of the hover tooltip; the value none turns tooltip updates off entirely.
        /// </summary>
        public SliderToolTip SliderToolTip
        {
            get { return SliderToolTip_; }
            set
            {
                // Values that are no defined member become FormatedNumber.
                if (!Enum.IsDefined(typeof(SliderToolTip), value)) { value = SliderToolTip.FormatedNumber; }
                if (SliderToolTip_ == value) { return; }
                SliderToolTip_ = value;
                if (SliderToolTipChanged != null) { SliderToolTipChanged(this, EventArgs.Empty); }
            }
        }
        public event EventHandler SliderToolTipChanged;
        /// <summary>
        /// Raised with each built caption; handlers may rewrite ToolTipText before it is shown.
        /// </summary>
        public event ToolTipEventHandler ToolTipRequested;
        private bool SliderLockDistance_ = false;
        /// <summary>
        /// When on, dragging any slider moves all sliders by the same amount, which keeps their
        /// spacing.
        /// </summary>
        public bool SliderLockDistance
        {
            get { return SliderLockDistance_; }
            set
            {
                if (SliderLockDistance_ == value) { return; }
                SliderLockDistance_ = value;
                if (SliderLockDistanceChanged != null) { SliderLockDistanceChanged(this, EventArgs.Empty); }
            }
        }
        public event EventHandler SliderLockDistanceChanged;
        private TrackBarSliderShapes SliderShape_ = TrackBarSliderShapes.Sharp;
        /// <summary>
        /// Chooses the slider outline: Dull has no pointer, Sharp and VerySharp have triangular and
        /// elliptical pointers, and Regular uses the default branch in UpdateSliderContours.
        /// </summary>
        public TrackBarSliderShapes SliderShape
        {
            get { return SliderShape_; }
            set
            {
                // Values that are no defined member become Regular, not the field's initial Sharp.
                if (!Enum.IsDefined(typeof(TrackBarSliderShapes), value)) { value = TrackBarSliderShapes.Regular; }
                if (SliderShape_ == value) { return; }
                SliderShape_ = value;
                UpdateSliderContours();
                InvokeSmart(UpdateControl);
                if (SliderShapeChanged != null) { SliderShapeChanged(this, EventArgs.Empty); }
            }
        }
        public event EventHandler SliderShapeChanged;
        /// <summary>
        /// Replaces the whole axis object whose Range, Unit, Text, fonts and PenColor the control
        /// reads. Null gives a fresh AxisScale.
        /// </summary>
        public virtual AxisScale AxisScaleTemplate
        {
            get { return as_Axis; }
            set
            {
                lock (ValueBlock)
                {
                    if (value == null) value = new AxisScale();
                    as_Axis = value;
                    InvokeSmart(UpdateControl);
                    if (AxisScaleTemplateChanged != null) { AxisScaleTemplateChanged(this, EventArgs.Empty); }
                }
            }
        }
        public virtual event EventHandler AxisScaleTemplateChanged;
        /// <summary>
        /// Size the control needs across the axis, keeping its current length along it. For a
        /// vertical bar, width = SlitWidth + 2*SlitToAxis + (Size.Height + 1) of each visible
        /// ruler. For example, only a left ruler 30 high gives 9 + 14 + 31 = 54. A horizontal bar
        /// adds Size.Height + 2 per ruler to its height.
        /// </summary>
        public Size SizeUsed
        {
            get
            {
                AxisScale ax = AxisScaleEffective;
                float dimOrthoAxis = 17;
                switch (Orientation_)
                {
                    case Orientation.Vertical:
                        {
                            // The left ruler is mirrored with flipped text so its labels lie to
                            // the left; the right ruler is laid out normally. Both are laid along
                            // the full client height only so they can be measured.
                            AxisScale axl = new AxisScale(ax, false), axr = new AxisScale(ax, false);
                            axr.ShowAxisText = TickBottomRight(AxisTextStyle); axr.ShowTickLabel = TickBottomRight(TickLabelStyle); axr.ShowAxisText = TickBottomRight(AxisTextStyle); axr.FlipText = false; axr.FlipAxisText = false; axr.MirrorAxis = false;
                            axr.LineVertical(ClientRectangle.BottomLeft(), -ClientRectangle.Height);
                            axl.ShowAxisText = TickTopLeft(AxisTextStyle); axl.ShowTickLabel = TickTopLeft(TickLabelStyle); axl.ShowAxisText = TickTopLeft(AxisTextStyle); axl.FlipText = true; axl.FlipAxisText = false; axl.MirrorAxis = true;
                            axl.LineVertical(ClientRectangle.BottomLeft(), -ClientRectangle.Height);
                            if (AxisVisible.Contains(AlignmentDirection.Right)) dimOrthoAxis = Math.Max(dimOrthoAxis, axr.LineLengthExcess);
                            if (AxisVisible.Contains(AlignmentDirection.Left)) dimOrthoAxis = Math.Max(dimOrthoAxis, axl.LineLengthExcess);
                            float dimOrthoText_L = AxisVisible.Contains(AlignmentDirection.Left) ? axl.Size.Height + 1 : 0;
                            float dimOrthoText_R = AxisVisible.Contains(AlignmentDirection.Right) ? axr.Size.Height + 1 : 0;
                            return new Size((SlitWidth + 2 * SlitToAxis + dimOrthoText_L + dimOrthoText_R).ToIntMax(), Height);
                        }
                    case Orientation.Horizontal:
                        {
                            AxisScale axt = new AxisScale(ax, false), axb = new AxisScale(ax, false);
                            // On a horizontal bar the top ruler is the mirrored one; the bottom
                            // ruler has flipped tick text and the top one flipped axis text.
                            axb.ShowAxisText = TickBottomRight(AxisTextStyle); axb.ShowTickLabel = TickBottomRight(TickLabelStyle); axb.ShowAxisText = TickBottomRight(AxisTextStyle); axb.FlipText = true; axb.FlipAxisText = false; axb.MirrorAxis = false;
                            axb.LineHorizontal(ClientRectangle.TopLeft(), ClientRectangle.Width);
                            axt.ShowAxisText = TickTopLeft(AxisTextStyle); axt.ShowTickLabel = TickTopLeft(TickLabelStyle); axt.ShowAxisText = TickTopLeft(AxisTextStyle); axt.FlipText = false; axt.FlipAxisText = true; axt.MirrorAxis = true;
                            axt.LineHorizontal(ClientRectangle.TopLeft(), ClientRectangle.Width);
                            if (AxisVisible.Contains(AlignmentDirection.Bottom)) dimOrthoAxis = Math.Max(dimOrthoAxis, axb.LineLengthExcess);
                            if (AxisVisible.Contains(AlignmentDirection.Top)) dimOrthoAxis = Math.Max(dimOrthoAxis, axt.LineLengthExcess);
                            float dimOrthoText_T = AxisVisible.Contains(AlignmentDirection.Top) ? axt.Size.Height + 2 : 0;
                            float dimOrthoText_B = AxisVisible.Contains(AlignmentDirection.Bottom) ? axb.Size.Height + 2 : 0;
                            return new Size(Width, (SlitWidth + 2 * SlitToAxis + dimOrthoText_T + dimOrthoText_B).ToIntMax());
                        }
                }
                return Size.Empty;
            }
        }
        private TickStyle TickStyleInvert(TickStyle TickStyle, AlignmentDirection Align)
        {
            switch (Align)
            {
                case AlignmentDirection.Bottom:
                case AlignmentDirection.Top:
                    {
                        return TickStyleFromBool(!TickTopLeft(TickStyle), TickBottomRight(TickStyle));
                    }
                case AlignmentDirection.Right:
                case AlignmentDirection.Left:
                    {
                        return TickStyleFromBool(TickTopLeft(TickStyle), !TickBottomRight(TickStyle));
                    }
                default:
                    {
                        return TickStyle;
                    }
            }
        }
        private bool TickStyleIncludes(TickStyle TickStyle, AlignmentDirection Align)
        {
            switch (Align)
            {
                case AlignmentDirection.Bottom:
                case AlignmentDirection.Top:
                    {
                        return TickTopLeft(TickStyle);
                    }
                case AlignmentDirection.Right:
                case AlignmentDirection.Left:
                    {
                        return TickBottomRight(TickStyle);
                    }
            }
            return false;
        }
        /// <summary>
        /// When false, Values stay sorted and a dragged slider stops at its neighbours.
        /// </summary>
        private bool SliderCanPassNeighbors_ = false;
        public bool SliderCanPassNeighbors
        {
            get
            {
                return SliderCanPassNeighbors_;
            }
            set
            {
                if (SliderCanPassNeighbors_ == value) return;
                SliderCanPassNeighbors_ = value;
                // Turning passing off re-sorts through the Values setter, which raises
                // ValuesChanged.
                if (!SliderCanPassNeighbors)
                    Values = Values.Sort((d1, d2) => d1.CompareTo(d2));
                if (SliderCanPassNeighborsChanged != null) { SliderCanPassNeighborsChanged(this, EventArgs.Empty); }
            }
        }
        public event EventHandler SliderCanPassNeighborsChanged;
        private double ValueMinDistanceToNeighbor_ = 0;
        /// <summary>
        /// Minimum gap kept between neighbouring sliders. Negative input is clamped to 0.
        /// </summary>
        public virtual double ValueMinDistanceToNeighbor
        {
            get { return ValueMinDistanceToNeighbor_; }
            set
            {
                value = Math.Max(0, value);
                if (ValueMinDistanceToNeighbor_ == value) return;
                ValueMinDistanceToNeighbor_ = value;
                // A positive gap re-spaces the sorted values upward. For example, [1, 1.2, 3] with
                // a gap of 0.5 becomes [1, 1.5, 3]. The result goes straight into Values_ without
                // ValuesChanged, and passing neighbours is turned off.
                if (ValueMinDistanceToNeighbor_ > 0)
                {
                    double[] d = Values.Sort((d1, d2) => d1.CompareTo(d2));
                    for (int ix = 1; ix < d.Length; ix++)
                        d[ix] = Math.Max(d[ix], d[ix - 1] + ValueMinDistanceToNeighbor);
                    Values_ = d;
                    SliderCanPassNeighbors = false;
                }
                if (ValueMinDistanceToNeighborChanged != null) { ValueMinDistanceToNeighborChanged(this, EventArgs.Empty); }
            }
        }
        public virtual event EventHandler ValueMinDistanceToNeighborChanged;
        private double ValueIncMin_ = 0;
        /// <summary>
        /// Step to which values read from Values snap; it also sets the minimum keyboard step.
        /// Negative input is clamped to 0, and 0 disables snapping.
        /// </summary>
        public virtual double ValueIncMin
        {
            get { return ValueIncMin_; }
            set
            {
                value = Math.Max(0, value);
                if (ValueIncMin_ == value) return;
                ValueIncMin_ = value;
                if (ValueIncMinChanged != null) { ValueIncMinChanged(this, EventArgs.Empty); }
            }
        }
        public virtual event EventHandler ValueIncMinChanged;
        /// <summary>
        /// One contour builder per slider, indexed like Values_. UpdateSliderContours builds the
        /// array, and SliderContoursRequested handlers may replace it.
        /// </summary>
        private Func<RectangleF, GraphicsPath>[] SliderContours = new Func<RectangleF, GraphicsPath>[0];
        /// <summary>
        /// Hit-test and drawing rectangles for the sliders, recomputed in every OnPaint. They stay
        /// empty for NaN values or an empty range, and all of them are empty before the first
        /// paint.
        /// </summary>
        private RectangleF[] ButtonEnvelopes = new RectangleF[0];
        /// <summary>
        /// The first envelope containing the point wins, so on overlap the lower index is picked;
        /// -1 means no slider.
        /// </summary>
        public virtual int PointToSliderIndex(Point Position)
        {
            for (int idx = 0; idx < ButtonEnvelopes.Length; idx++)
            {
                if (ButtonEnvelopes[idx].Contains(Position)) return idx;
            }
            return -1;
        }
        /// <summary>
        /// Inverse of OnPaint's placement: the pixel coordinate along the axis becomes a fraction
        /// of the slider pixel range, then a value in Range. On a vertical bar the fraction is
        /// inverted, so the top of the track is Range.Max. The coordinate across the axis is
        /// ignored.
        /// </summary>
        public virtual double SliderPositionToValue(Point SliderPosition)
        {
            switch (Orientation_)
            {
                case Orientation.Vertical: { return as_Axis.Range.ScaleFrom01(1 - SliderRangeY.ScaleTo01Truncated(SliderPosition.Y)); }
                case Orientation.Horizontal: { return as_Axis.Range.ScaleFrom01(SliderRangeX.ScaleTo01Truncated(SliderPosition.X)); }
            }
            return double.NaN;
        }
        /// <summary>
        /// Signed pixel distance from the selected slider's centre, positive in the direction of
        /// growing value: upward when vertical, rightward when horizontal. It is 0 when nothing is
        /// selected.
        /// </summary>
        private float DistanceFromSelectedSliderPosition(PointF Pos)
        {
            if (SelectedSliderIndex_ < 0)
                return 0;
            switch (Orientation_)
            {
                case Orientation.Vertical: { return ButtonEnvelopes[SelectedSliderIndex].MiddleCenter().Y - Pos.Y; }
                case Orientation.Horizontal: { return Pos.X - ButtonEnvelopes[SelectedSliderIndex].MiddleCenter().X; }
            }
            return 0;
        }
        /// <summary>
        /// Converts a value step to pixels by the ratio of the slider pixel span to the Range
        /// width. For example, 0.5 units on a 183-pixel track over a 10-unit range gives 9.15
        /// pixels.
        /// </summary>
        private double PixelDiffFromValueDiff(double ValueDiff)
        {
            switch (Orientation_)
            {
                case Orientation.Vertical: { return ValueDiff * SliderRangeY.Width / Range.Width; }
                case Orientation.Horizontal: { return ValueDiff * SliderRangeX.Width / Range.Width; }
            }
            return double.NaN;
        }
        /// <summary>
        /// Pixel span of the slider centres along the axis, set by OnPaint; the range across the
        /// axis is set to Zero2One. Both stay RangeScalar.Null until the first paint.
        /// </summary>
        private IRangeScalar SliderRangeX = RangeScalar.Null, SliderRangeY = RangeScalar.Null;
        /// <summary>
        /// Snaps to a multiple of ValueIncMin counted from TickMajorForced, using 0 when that is
        /// NaN. For example, step 0.25, offset 0 and value 1.3 give 1.3 / 0.25 + 0.5 = 5.7,
        /// truncated to 5, so the result is 1.25.
        /// </summary>
        private double ValueTruncated(double Value)
        {
            if (ValueIncMin_ <= 0)
                return Value;
            else
            {
                double tickMajorForced = AxisScaleEffective.TickMajorForced;
                if (double.IsNaN(tickMajorForced)) tickMajorForced = 0;
                return (Math.Truncate((Value - tickMajorForced) / ValueIncMin_ + 0.5) * ValueIncMin_) + tickMajorForced;
            }
        }
        /// <summary>
        /// With ValueIncMin set, drawing uses a clone whose major tick count is capped at the
        /// number of reachable step positions, with minor ticks removed. For example, a range width
        /// of 10 and step 2 give tickMax = 6, so TicksMajor 11 becomes 6 and TicksMinor becomes 0.
        /// as_Axis itself is left unchanged.
        /// </summary>
        private AxisScale AxisScaleEffective
        {
            get
            {
                if (ValueIncMin_ <= 0)
                    return as_Axis;
                else
                {
                    AxisScale res = as_Axis.CloneSmart();
                    int tickMax = (int)Math.Max(2d, 1 + Range.Width / ValueIncMin_);
                    if (tickMax < res.TicksMajor)
                    {
                        res.TicksMajor = Math.Min(res.TicksMajor, tickMax);
                        res.TicksMinor = 0;
                    }
                    return res;
                }
            }
        }
        private int SelectedSliderIndex_ = -1;
        /// <summary>
        /// The slider being dragged: set on left mouse down and cleared on mouse up, mouse leave or
        /// a contour rebuild. A valid selection also becomes the keyboard target.
        /// </summary>
        public int SelectedSliderIndex
        {
            get { return SelectedSliderIndex_; }
            private set
            {
                try
                {
                    // Any index outside Values_ is stored as -1.
                    if (value < 0 || value >= Values_.Length) value = -1;
                    if (SelectedSliderIndex_ == value) return;
                    SelectedSliderIndex_ = value;
                    if (SelectedSliderIndex_ >= 0)
                        HoveredSliderIndexLastKnown = SelectedSliderIndex_;
                    Invalidate();
                    if (SelectedSliderIndexChanged != null) { SelectedSliderIndexChanged(this, EventArgs.Empty); }
                }
                catch (Exception exc)
                {
                    ExceptionRequest("TrackBarWinCtrl.SelectedSliderIndex_set: Exception assigning selected slider index.", exc);
                }
            }
        }
        public event EventHandler SelectedSliderIndexChanged;
        /// <summary>
        /// SliderValueChanged fires for each drag step and key step. SliderValueChangeFinalized
        /// fires on mouse up and straight after each key step. Both pass the slider index in the
        /// shared SelectedSliderValueChangedArgs.
        /// </summary>
        public event EventHandlerWithIndex SliderValueChanged;
        public event EventHandlerWithIndex SliderValueChangeFinalized;
        /// <summary>
        /// Slider under the pointer. Each change repaints the highlight and rebuilds the tooltip
        /// for the new slider; -1 empties the tooltip.
        /// </summary>
        public int HoveredSliderIndex
        {
            get { return HoveredSliderIndex_; }
            private set
            {
                try
                {
                    if (value < 0 || value >= Values_.Length) value = -1;
                    if (HoveredSliderIndex_ == value) return;
                    HoveredSliderIndex_ = value;
                    if (HoveredSliderIndex_ >= 0)
                        HoveredSliderIndexLastKnown = HoveredSliderIndex_;
                    Invalidate();
                    UpdateSliderToolTip(HoveredSliderIndex_);
                    if (HoveredSliderIndexChanged != null) { HoveredSliderIndexChanged(this, EventArgs.Empty); }
                }
                catch (Exception exc) { ExceptionRequest("TrackBarWinCtrl.HoveredSliderIndex_set: Exception assigning hovered slider index.", exc); }
            }
        }
        public event EventHandler HoveredSliderIndexChanged;
        /// <summary>
        /// Common refresh. With SizeAutoAdapt on, the control takes SizeUsed. A real size change
        /// raises SizeChanged, which calls back here, and that second pass assigns the same size.
        /// Repainting waits until Loaded.
        /// </summary>
        public void UpdateControl()
        {
            if (SizeAutoAdapt) Size = SizeUsed;
            if (Loaded) Invalidate();
        }
        private void UpdateControl(object sender, EventArgs args) { UpdateControl(); }
        private void UpdateFont()
        {
            // Font is used for the axis name and FontLabel for the tick labels.
            as_Axis.FontAxis = Font; as_Axis.FontTick = FontLabel; InvokeSmart(UpdateControl);
        }
        private void UpdateFont(object sender, EventArgs args) { UpdateFont(); }
        private bool UpdateColorActive = false;
        private void UpdateColor()
        {
            // UpdateColorActive blocks re-entry. It also tells the SliderColor setter that this
            // assignment is derived, so ForeColorUsedForSliderColor stays on. The derived slider
            // colour is ForeColor blended with LightGray at weight 0.3.
            if (UpdateColorActive) return; UpdateColorActive = true;
            try { as_Axis.PenColor = ForeColor; if (ForeColorUsedForSliderColor_) SliderColor = ForeColor.Blend(Color.LightGray, 0.3f); }
            finally { UpdateColorActive = false; }
        }
        private void UpdateColor(object sender, EventArgs args) { UpdateColor(); }
        /// <summary>
        /// Slider moved by the keyboard: the last slider hovered or selected, kept after the
        /// pointer leaves. -1 disables key handling.
        /// </summary>
        private int HoveredSliderIndexLastKnown = -1;
        private int HoveredSliderIndex_ = -1;
        /// <summary>
        /// Reused for every ToolTipRequested call.
        /// </summary>
        private ToolTipEventArgs ToolTipEventArgs = new ToolTipEventArgs();
        /// <summary>
        /// Rebuilds the caption for the currently hovered slider, for example after the units or
        /// range change.
        /// </summary>
        public void UpdateSliderToolTip() { UpdateSliderToolTip(HoveredSliderIndex_); }
        /// <summary>
        /// Builds the caption in the display unit's standard cast. It shows the value, and the
        /// Range variants add min and max on separate lines, each followed by the short unit name.
        /// Formated variants use the cast's Format string and Full variants the general "g" format.
        /// An index outside Values_ yields an empty caption.
        /// </summary>
        private void UpdateSliderToolTip(int idx_Value)
        {
            if (SliderToolTip_ == SliderToolTip.none) return;
            string s = string.Empty;
            if (idx_Value >= 0 & idx_Value < Values_.Length)
            {
                IUnit unit = UnitSystem[UnitId]; IUnitCast cast = unit.Standard; string sSI = cast.ShortName; string lns = "\n"; string fmt = "g";
                // Reads the snapped value through Values, so the tooltip shows what callers will
                // read, not the raw drag position.
                double val = Values[idx_Value]; IRangeScalar r = as_Axis.Range;
                switch (SliderToolTip_)
                {
                    case BasicsWinCtrl.SliderToolTip.FormatedNumber:
                        {
                            if (ValueIsDifferential)
                            { IUnitLinearCast lcast = cast as IUnitLinearCast; s = lcast.FromSI_diff(val).ToString(cast.Format) + " " + sSI; }
                            else
                            { s = cast.FromSI(val).ToString(cast.Format) + " " + sSI; }
                            break;
                        }
                    case BasicsWinCtrl.SliderToolTip.FormatedNumberAndRange:
                        {
                            if (ValueIsDifferential)
                            {
                                IUnitLinearCast lcast = cast as IUnitLinearCast;
                                s = "pos: " + lcast.FromSI_diff(val).ToString(cast.Format) + " " + sSI;
                                s += lns + "min: " + lcast.FromSI_diff(r.Min).ToString(cast.Format) + " " + sSI;
                                s += lns + "max: " + lcast.FromSI_diff(r.Max).ToString(cast.Format) + " " + sSI;
                            }
                            else
                            {
                                s = "pos: " + cast.FromSI(val).ToString(cast.Format) + " " + sSI;
                                s += lns + "min: " + cast.FromSI(r.Min).ToString(cast.Format) + " " + sSI;
                                s += lns + "max: " + cast.FromSI(r.Max).ToString(cast.Format) + " " + sSI;
                            }
                            break;
                        }
                    case BasicsWinCtrl.SliderToolTip.FullNumber:
                        {
                            if (ValueIsDifferential)
                            {
                                IUnitLinearCast lcast = cast as IUnitLinearCast;
                                s = lcast.FromSI_diff(val).ToString(fmt) + " " + sSI;
                            }
                            else
                            {
                                s = cast.FromSI(val).ToString(fmt) + " " + sSI;
                            }
                            break;
                        }
                    case BasicsWinCtrl.SliderToolTip.FullNumberAndRange:
                        {
                            if (ValueIsDifferential)
                            {
                                IUnitLinearCast lcast = cast as IUnitLinearCast;
                                s = "pos: " + lcast.FromSI_diff(val).ToString(fmt) + " " + sSI;
                                s += lns + "min: " + lcast.FromSI_diff(r.Min).ToString(fmt) + " " + sSI;
                                s += lns + "max: " + lcast.FromSI_diff(r.Max).ToString(fmt) + " " + sSI;
                            }
                            else
                            {
                                s = "pos: " + cast.FromSI(val).ToString(fmt) + " " + sSI;
                                s += lns + "min: " + cast.FromSI(r.Min).ToString(fmt) + " " + sSI;
                                s += lns + "max: " + cast.FromSI(r.Max).ToString(fmt) + " " + sSI;
                            }
                            break;
                        }
                }
            }
            // Handlers see the built text and may replace it before it is stored in
            // ToolTip_Caption.
            if (ToolTipRequested != null)
            {
                ToolTipEventArgs.ToolTipText = s;
                ToolTipRequested(this, ToolTipEventArgs);
                s = ToolTipEventArgs.ToolTipText;
            }
            ToolTip_Caption = s;
        }
        /// <summary>
        /// Chooses a contour builder per slider from TickStyle and SliderShape. Both gives dual
        /// pointers, TopLeft or BottomRight gives one pointer toward the ticked side, and None or
        /// Dull gives no pointer. Every slider gets the same shape; the count only sets the array
        /// size. Rectangles are left to OnPaint.
        /// </summary>
        private void UpdateSliderContours()
        {
            // The old selection may point past the new arrays, so it is dropped first.
            SelectedSliderIndex = -1;
            // New envelopes start empty until the next paint fills them.
            int len = Values.Length; ButtonEnvelopes = new RectangleF[len];
            switch (len)
            {
                case 0:
                    {
                        SliderContours = new Func<RectangleF, GraphicsPath>[] { };
                        break;
                    }
                case 1:
                    {
                        switch (TickStyle)
                        {
                            case TickStyle.Both:
                                {
                                    switch (SliderShape)
                                    {
                                        case TrackBarSliderShapes.Dull:
                                            {
                                                SliderContours = new Func<RectangleF, GraphicsPath>[] { ButtonAnyShapeWinCtrl.ButtonContourPointerNone(4f) };
                                                break;
                                            }
                                        case TrackBarSliderShapes.Sharp:
                                            {
                                                SliderContours = new Func<RectangleF, GraphicsPath>[] { ButtonAnyShapeWinCtrl.ButtonContourDualPointerTriangular(Orientation.Flip(), 0.48f, 4f) };
                                                break;
                                            }
                                        case TrackBarSliderShapes.VerySharp:
                                            {
                                                SliderContours = new Func<RectangleF, GraphicsPath>[] { ButtonAnyShapeWinCtrl.ButtonContourDualPointerElliptical(Orientation.Flip(), 0.19f, 4f) };
                                                break;
                                            }
                                        // Regular, and any other shape, uses the triangular dual
                                        // pointer with factor 0.2.
                                        default:
                                            {
                                                SliderContours = new Func<RectangleF, GraphicsPath>[] { ButtonAnyShapeWinCtrl.ButtonContourDualPointerTriangular(Orientation.Flip(), 0.2f, 4f) };
                                                break;
                                            }
                                    }
                                    break;
                                }
                            case TickStyle.TopLeft:
                            case TickStyle.BottomRight:
                                {
                                    switch (SliderShape)
                                    {
                                        case TrackBarSliderShapes.Dull:
                                            {
                                                SliderContours = new Func<RectangleF, GraphicsPath>[] { ButtonAnyShapeWinCtrl.ButtonContourPointerNone(4f) };
                                                break;
                                            }
                                        case TrackBarSliderShapes.Sharp:
                                            {
                                                SliderContours = new Func<RectangleF, GraphicsPath>[] { ButtonAnyShapeWinCtrl.ButtonContourPointerTriangular(TickStyle.ToAlignmentDirection(Orientation.Flip()), 0.48f, 4f) };
                                                break;
                                            }
                                        case TrackBarSliderShapes.VerySharp:
                                            {
                                                SliderContours = new Func<RectangleF, GraphicsPath>[] { ButtonAnyShapeWinCtrl.ButtonContourPointerElliptical(TickStyle.ToAlignmentDirection(Orientation.Flip()), 0.19f, 4f) };
                                                break;
                                            }
                                        default:
                                            {
                                                SliderContours = new Func<RectangleF, GraphicsPath>[] { ButtonAnyShapeWinCtrl.ButtonContourPointerTriangular(TickStyle.ToAlignmentDirection(Orientation.Flip()), 0.2f, 4f) };
                                                break;
                                            }
                                    }
                                    break;
                                }
                            // With no ruler there is nothing to point at, so the outline has no
                            // pointer.
                            default:
                                {
                                    SliderContours = new Func<RectangleF, GraphicsPath>[] { ButtonAnyShapeWinCtrl.ButtonContourPointerNone(4f) };
                                    break;
                                }
                        }
                        break;
                    }
                // Two or more sliders use the same shape choice as the single-slider case,
                // assigned to every index.
                default:
                    {
                        SliderContours = new Func<RectangleF, GraphicsPath>[len];
                        switch (TickStyle)
                        {
                            case TickStyle.Both:
                                {
                                    switch (SliderShape)
                                    {
                                        case TrackBarSliderShapes.Dull:
                                            {
                                                SliderContours.Assign(ix => ButtonAnyShapeWinCtrl.ButtonContourPointerNone(4f));
                                                break;
                                            }
                                        case TrackBarSliderShapes.Sharp:
                                            {
                                                SliderContours.Assign(ix => ButtonAnyShapeWinCtrl.ButtonContourDualPointerTriangular(Orientation.Flip(), 0.48f, 4f));
                                                break;
                                            }
                                        case TrackBarSliderShapes.VerySharp:
                                            {
                                                SliderContours.Assign(ix => ButtonAnyShapeWinCtrl.ButtonContourDualPointerElliptical(Orientation.Flip(), 0.19f, 4f));
                                                break;
                                            }
                                        default:
                                            {
                                                SliderContours.Assign(ix => ButtonAnyShapeWinCtrl.ButtonContourDualPointerTriangular(Orientation.Flip(), 0.2f, 4f));
                                                break;
                                            }
                                    }
                                    break;
                                }
                            case TickStyle.TopLeft:
                            case TickStyle.BottomRight:
                                {
                                    switch (SliderShape)
                                    {
                                        case TrackBarSliderShapes.Dull:
                                            {
                                                SliderContours.Assign(ix => ButtonAnyShapeWinCtrl.ButtonContourPointerNone(4f));
                                                break;
                                            }
                                        case TrackBarSliderShapes.Sharp:
                                            {
                                                SliderContours.Assign(ix => ButtonAnyShapeWinCtrl.ButtonContourPointerTriangular(TickStyle.ToAlignmentDirection(Orientation.Flip()), 0.48f, 4f));
                                                break;
                                            }
                                        case TrackBarSliderShapes.VerySharp:
                                            {
                                                SliderContours.Assign(ix => ButtonAnyShapeWinCtrl.ButtonContourPointerElliptical(TickStyle.ToAlignmentDirection(Orientation.Flip()), 0.19f, 4f));
                                                break;
                                            }
                                        default:
                                            {
                                                SliderContours.Assign(ix => ButtonAnyShapeWinCtrl.ButtonContourPointerTriangular(TickStyle.ToAlignmentDirection(Orientation.Flip()), 0.2f, 4f));
                                                break;
                                            }
                                    }
                                    break;
                                }
                            default:
                                {
                                    SliderContours.Assign(ix => ButtonAnyShapeWinCtrl.ButtonContourPointerNone(4f));
                                    break;
                                }
                        }
                        break;
                    }
            }
            // Handlers may replace the whole array. OnPaint indexes it per slider, so a
            // replacement needs one entry per value.
            if (SliderContoursRequested != null)
            {
                SliderContoursEventArgs sceArgs = new SliderContoursEventArgs(SliderContours);
                SliderContoursRequested(this, sceArgs);
                SliderContours = sceArgs.SliderContours;
            }
        }
        private void UpdateSliderContours(object sender, EventArgs args) { UpdateSliderContours(); }
        /// <summary>
        /// Lays out and draws everything on each call. As a side effect it refreshes SliderRangeX,
        /// SliderRangeY and ButtonEnvelopes, which the mouse and keyboard handlers rely on
        /// afterwards. Exceptions are passed to ExceptionRequest instead of escaping the paint.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                int i;
                Graphics g = e.Graphics;
                g.Clear(BackColor);
                AxisScale ax = AxisScaleEffective;
                // Under SizeAutoAdapt the control is sized to fit, so the alignment has no spare
                // room to use.
                ContentAlignment ctxa = SizeAutoAdapt ? ContentAlignment.TopLeft : Alignment;
                Rectangle rect = ClientRectangle.TopLeft().ToRectangle(ClientRectangle.Size); RectangleF rectf = rect;
                // A control under 20 pixels in both dimensions is only cleared.
                if (rect.Size.DimMax() < 20) return;
                Color sliderColor = Enabled ? SliderColor_ : SliderColor_.Blend(BackColor, ColorDisabledFactor);
                float dim_axis_x = float.NaN;
                SizeF size = SizeF.Empty;
                // Extra slider size across the axis, so pointers reach past the slit toward the
                // ticks. It is 7 plus the minor tick length per ticked side, with a minimum of 2.
                // For example, two ticked sides with minor ticks 3 long give 20, so a vertical
                // envelope is 29 by 13.
                int dimPrimarySlitSpace = Math.Max(2, TickStyle.NumberOfAlignments() * (SlitToAxis + ax.TicksMinorLength));
                // Margin along the axis for the end labels; the slider track gives up half of it
                // at each end. It is 17 unless a ruler's LineLengthExcess needs more.
                float dimAlignedAxis = 17;
                int i_axes_max = TickStyle.NumberOfAlignments();
                Point mpos = PointToClient(Control.MousePosition);
                RectangleF slitRect = RectangleF.Empty;
                IRangeScalar r = ax.Range;
                double[] vals = Values;
                switch (Orientation_)
                {
                    case Orientation.Vertical:
                        {
                            AxisScale axl = new AxisScale(ax, false), axr = new AxisScale(ax, false);
                            if (!this.Enabled) { Color cnew = axl.PenColor.Blend(BackColor, ColorDisabledFactor); axl.PenColor = cnew; axr.PenColor = cnew; }
                            axr.ShowAxisText = TickBottomRight(AxisTextStyle); axr.ShowTickLabel = TickBottomRight(TickLabelStyle); axr.ShowAxisText = TickBottomRight(AxisTextStyle); axr.FlipText = false; axr.FlipAxisText = false; axr.MirrorAxis = false;
                            // This first layout spans the full client height only to measure
                            // LineLengthExcess and Size. The rulers are laid out again once the
                            // slit position is known.
                            axr.LineVertical(rect.BottomLeft(), -rect.Height);
                            axl.ShowAxisText = TickTopLeft(AxisTextStyle); axl.ShowTickLabel = TickTopLeft(TickLabelStyle); axl.ShowAxisText = TickTopLeft(AxisTextStyle); axl.FlipText = true; axl.FlipAxisText = false; axl.MirrorAxis = true;
                            axl.LineVertical(rect.BottomLeft(), -rect.Height);
                            if (AxisVisible.Contains(AlignmentDirection.Right)) dimAlignedAxis = Math.Max(dimAlignedAxis, axr.LineLengthExcess);
                            if (AxisVisible.Contains(AlignmentDirection.Left)) dimAlignedAxis = Math.Max(dimAlignedAxis, axl.LineLengthExcess);
                            float dimOrthoText_L = AxisVisible.Contains(AlignmentDirection.Left) ? axl.Size.Height + 1 : 0;
                            float dimOrthoText_R = AxisVisible.Contains(AlignmentDirection.Right) ? axr.Size.Height + 1 : 0;

                            // dim_axis_x is the slit centre across the axis. With Left alignment
                            // it is left edge + left ruler height + 1 + 7 + 4.5; a ruler 30 high
                            // gives left + 42.5. Centre alignment ignores the ruler sizes.
                            switch (ctxa.HorizontalAlignment())
                            {
                                case HorizontalAlignment.Left: { dim_axis_x = rectf.Left + (dimOrthoText_L + SlitToAxis + SlitWidth / 2f); break; }
                                case HorizontalAlignment.Right: { dim_axis_x = rectf.Right - (dimOrthoText_R + SlitToAxis + SlitWidth / 2f); break; }
                                default: { dim_axis_x = rectf.MiddleCenter().X; break; }
                            }

                            RectangleF rc_left = RectangleF.FromLTRB(dim_axis_x - SlitWidth / 2f, rect.Top, dim_axis_x + SlitWidth / 2f, rect.Bottom - 1);
                            slitRect = rc_left;
                            if (AxisVisible.Contains(AlignmentDirection.Left))
                            {
                                // Rulers run 7 pixels outside the slit, shortened by
                                // dimAlignedAxis and centred, so their ticks line up with the
                                // slider track in SliderRangeY.
                                axl.LineVertical(new PointF(rc_left.Left - 7, rectf.Bottom - dimAlignedAxis / 2), -(rect.Height - dimAlignedAxis));
                                axl.DrawAxis(e);
                            }
                            if (AxisVisible.Contains(AlignmentDirection.Right))
                            {
                                axr.LineVertical(new PointF(rc_left.Right + 7 - 1, rectf.Bottom - dimAlignedAxis / 2), -(rect.Height - dimAlignedAxis));
                                axr.DrawAxis(e);
                            }
                            // A vertical slider is the slit thickness plus pointer space wide and
                            // SliderHeight tall.
                            size = new SizeF(rc_left.Width + dimPrimarySlitSpace, SliderHeight);

                            SliderRangeX = RangeScalar.Zero2One;
                            // Slider centres travel between top and bottom, inset by half the
                            // margin. The 1 - fraction below maps Range.Max to the top.
                            SliderRangeY = new RangeScalar(rectf.Top + dimAlignedAxis / 2, rectf.Bottom - dimAlignedAxis / 2);
                            for (i = 0; i < vals.Length; i++)
                            {
                                // NaN values and an empty range give an empty envelope, so that
                                // slider is neither drawn nor hit.
                                if (!double.IsNaN(vals[i]) && r.Width > 0)
                                {
                                    ButtonEnvelopes[i] = new PointF(dim_axis_x, SliderRangeY.ScaleFrom01(1 - r.ScaleTo01Truncated(vals[i])).ToFloat()).ToRectangle(size, ContentAlignment.MiddleCenter);
                                }
                                else
                                    ButtonEnvelopes[i] = RectangleF.Empty;
                            }
                            axl.Dispose(); axr.Dispose();
                            break;
                        }
                    case Orientation.Horizontal:
                        {
                            AxisScale axt = new AxisScale(ax, false), axb = new AxisScale(ax, false);
                            if (!this.Enabled) { Color cnew = axt.PenColor.Blend(BackColor, ColorDisabledFactor); axt.PenColor = cnew; axb.PenColor = cnew; }
                            axb.ShowAxisText = TickBottomRight(AxisTextStyle); axb.ShowTickLabel = TickBottomRight(TickLabelStyle); axb.ShowAxisText = TickBottomRight(AxisTextStyle); axb.FlipText = true; axb.FlipAxisText = false; axb.MirrorAxis = false;
                            axb.LineHorizontal(rect.TopLeft(), rect.Width);
                            axt.ShowAxisText = TickTopLeft(AxisTextStyle); axt.ShowTickLabel = TickTopLeft(TickLabelStyle); axt.ShowAxisText = TickTopLeft(AxisTextStyle); axt.FlipText = false; axt.FlipAxisText = true; axt.MirrorAxis = true;
                            axt.LineHorizontal(rect.TopLeft(), rect.Width);
                            if (AxisVisible.Contains(AlignmentDirection.Bottom)) dimAlignedAxis = Math.Max(dimAlignedAxis, axb.LineLengthExcess);
                            if (AxisVisible.Contains(AlignmentDirection.Top)) dimAlignedAxis = Math.Max(dimAlignedAxis, axt.LineLengthExcess);
                            float dimOrthoText_T = AxisVisible.Contains(AlignmentDirection.Top) ? axt.Size.Height + 2 : 0;
                            float dimOrthoText_B = AxisVisible.Contains(AlignmentDirection.Bottom) ? axb.Size.Height + 2 : 0;

                            // Here dim_axis_x holds a Y coordinate, the slit centre across a
                            // horizontal bar, chosen from the vertical part of the alignment.
                            switch (ctxa.VerticalAlignment())
                            {
                                case VerticalAlignment.Top: { dim_axis_x = rectf.Top + (dimOrthoText_T + SlitToAxis + SlitWidth / 2f); break; }
                                case VerticalAlignment.Bottom: { dim_axis_x = rectf.Bottom - (dimOrthoText_B + SlitToAxis + SlitWidth / 2f); break; }
                                default: { dim_axis_x = rectf.MiddleCenter().Y; break; }
                            }

                            // The slit edges are cut to whole pixels through the integer
                            // Rectangle.
                            RectangleF rc_top = Rectangle.FromLTRB(rect.Left, (int)(dim_axis_x - SlitWidth / 2f), rect.Right - 1, (int)(dim_axis_x + SlitWidth / 2f));
                            slitRect = rc_top;
                            if (AxisVisible.Contains(AlignmentDirection.Top))
                            {
                                axt.LineHorizontal(new PointF(rectf.Left + dimAlignedAxis / 2, rc_top.Top - 7), rect.Width - dimAlignedAxis); axt.DrawAxis(e);
                            }
                            if (AxisVisible.Contains(AlignmentDirection.Bottom))
                            {
                                axb.LineHorizontal(new PointF(rectf.Left + dimAlignedAxis / 2, rc_top.Bottom + 7 - 1), rect.Width - dimAlignedAxis); axb.DrawAxis(e);
                            }
                            // A horizontal slider is SliderHeight wide and the slit thickness plus
                            // pointer space tall.
                            size = new SizeF(SliderHeight, rc_top.Height + dimPrimarySlitSpace);

                            SliderRangeX = new RangeScalar(rectf.Left + dimAlignedAxis / 2, rectf.Right - dimAlignedAxis / 2);
                            SliderRangeY = RangeScalar.Zero2One;
                            for (i = 0; i < vals.Length; i++)
                            {
                                if (!double.IsNaN(vals[i]) && r.Width > 0)
                                {
                                    ButtonEnvelopes[i] = new PointF(SliderRangeX.ScaleFrom01(r.ScaleTo01Truncated(vals[i])).ToFloat(), dim_axis_x).ToRectangle(size, ContentAlignment.MiddleCenter);
                                }
                                else
                                    ButtonEnvelopes[i] = RectangleF.Empty;
                            }
                            axt.Dispose(); axb.Dispose();
                            break;
                        }
                }
                // The slit darkens further while a slider is being dragged.
                int slitShadowShift = (SelectedSliderIndex >= 0) ? SlitColorShift + 5 : SlitColorShift;
                // On a dark scheme, where ForeColor is brighter than BackColor, the slit is
                // lightened by three steps instead of darkened.
                Color slitTokBack = this.ForeColor.GetBrightness() > this.BackColor.GetBrightness() ? this.BackColor.Lighten(3 * slitShadowShift) : this.BackColor.Darken(slitShadowShift);
                Color slitTokShadow = this.ForeColor;
                // The gradient angle is 315 degrees for a vertical bar and 225 for a horizontal
                // one.
                float slitShadowangle = (Orientation_ == Orientation.Vertical) ? 135 + 180 : 135 + 180 - 90;
                GraphicsPath slitPath = slitRect.PathRoundRectangle(4.5f);
                LinearGradientBrush slitBrush = new LinearGradientBrush(slitRect, slitTokBack, slitTokBack.Darken(slitShadowShift), slitShadowangle, false) { }; slitBrush.SetSigmaBellShape(0.75f);
                // A disabled slit is only outlined, not filled.
                Pen slitPen = new Pen(slitTokShadow) { DashStyle = DashStyle.Solid }; if (Enabled) g.FillPath(slitBrush, slitPath); g.DrawPath(slitPen, slitPath);
                // Unselected sliders are drawn first, skipping empty, irregular or tiny envelopes
                // (area 5 or less) and null contours. The selected slider is drawn last so it sits
                // on top.
                for (i = 0; i < vals.Length; i++)
                {
                    if (!ButtonEnvelopes[i].IsEmpty && SliderContours[i] != null && SelectedSliderIndex_ != i && ButtonEnvelopes[i].IsRegular() && ButtonEnvelopes[i].Area() > 5)
                    {
                        ButtonAnyShapeWinCtrl.PaintButton(g, SliderContours[i], false, HoveredSliderIndex_ == i, Enabled, sliderColor, ButtonEnvelopes[i]);
                    }
                }
                if(SelectedSliderIndex_>=0 && ButtonEnvelopes[SelectedSliderIndex_].IsRegular())
                {
                    ButtonAnyShapeWinCtrl.PaintButton(g, SliderContours[SelectedSliderIndex_], true, true, Enabled, sliderColor, ButtonEnvelopes[SelectedSliderIndex_]);
                }
                slitBrush.Dispose();
                slitPen.Dispose();
            }
            catch (Exception exc)
            {
                ExceptionRequest("TrackBarWinCtrl.OnPaint: Exception drawing control.", exc);
            }
        }
        /// <summary>
        /// Disposes whatever AxisScale as_Axis holds, including one assigned through
        /// AxisScaleTemplate, before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            as_Axis.Dispose(); base.Dispose(disposing);
        }
        protected override bool IsInputKey(Keys keyData)
        {
            // Shift and Control are masked off, so Tab, Shift+Tab and modified arrow keys also
            // reach OnKeyDown instead of moving focus.
            switch (keyData & ~(Keys.Shift | Keys.Control))
            {
                case Keys.Tab:
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                    {
                        return true;
                    }
            }
            return base.IsInputKey(keyData);
        }
        /// <summary>
        /// Arrow keys move the keyboard target slider by pixels, and Tab changes the target. Down
        /// and Right add pixels while Up and Left subtract them. On a vertical bar a larger Y means
        /// a smaller value, so Down lowers the value and Up raises it.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            try
            {
                if (HoveredSliderIndexLastKnown >= 0)
                {
                    // A key step is 1 pixel, or 8 with Shift or Control. It is raised to at least
                    // the pixel size of one ValueIncMin step, so a snapped value can change. The
                    // int cast truncates, so 9.15 pixels becomes 9.
                    int pixelDiff = (!(e.Control || e.Shift)) ? 1 : 8;
                    pixelDiff = Math.Max(pixelDiff, (int)PixelDiffFromValueDiff(ValueIncMin));
                    if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Right)
                    {

                    }
                    else if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Left)
                        pixelDiff = -pixelDiff;
                    else if (e.KeyCode == Keys.Tab)
                    {
                        // Wraps around in both directions: with 3 sliders and target 0, Shift+Tab
                        // gives ((0 - 1) % 3 + 3) % 3 = 2. The added length handles C#'s negative
                        // remainder.
                        HoveredSliderIndexLastKnown = ((HoveredSliderIndexLastKnown + ((e.Control || e.Shift) ? -1 : 1)) % Values_.Length + Values_.Length) % Values_.Length;
                        return;
                    }
                    else
                        return;

                    // The values read here are snapped, and the whole array goes back into
                    // Values_. Every slider is then stored snapped, without sorting or
                    // ValuesChanged.
                    double[] vals = Values;
                    // The step starts from the slider's drawn centre, and Nearest on each track
                    // range bounds the shifted coordinate. The offset is added to both
                    // coordinates, but SliderPositionToValue reads only the one along the axis.
                    PointF pos = ButtonEnvelopes[HoveredSliderIndexLastKnown].MiddleCenter();
                    vals[HoveredSliderIndexLastKnown] = SliderPositionToValue(new Point((int)SliderRangeX.Nearest(pos.X + pixelDiff), (int)SliderRangeY.Nearest(pos.Y + pixelDiff)));
                    Values_ = vals;
                    Invalidate();
                    UpdateSliderToolTip(HoveredSliderIndexLastKnown);

                    if (SliderValueChanged != null)
                    {
                        SelectedSliderValueChangedArgs.Index = HoveredSliderIndexLastKnown;
                        SliderValueChanged(this, SelectedSliderValueChangedArgs);
                    }
                    if (SliderValueChangeFinalized != null)
                    {
                        SelectedSliderValueChangedArgs.Index = HoveredSliderIndexLastKnown;
                        SliderValueChangeFinalized(this, SelectedSliderValueChangedArgs);
                    }
                }
            }
            catch (Exception exc) { ExceptionRequest("TrackBarWinCtrl.OnKeyDown: Exception handling key stroke.", exc); }
        }
        /// <summary>
        /// Reused for both slider events; Index is set before each raise.
        /// </summary>
        private EventArgsWithIndex SelectedSliderValueChangedArgs = new EventArgsWithIndex();
        /// <summary>
        /// The menu builders share one pattern. A negative pos appends, the item is inserted at
        /// pos, and the return value is how many items were added. Check marks reflect the state at
        /// the time the menu is built.
        /// </summary>
        public int AddMenuItem_Orientation(ToolStripItemCollection tsic, int pos)
        {
            int cnt = tsic.Count; if (pos < 0) pos = cnt;
            tsic.Insert(pos++, ToolStripMenuItemNew(Orientation.ToIconArrow().ToBitmap(ToolStripMenuItemIconSize), "Orientation",
                (Enum.GetValues(typeof(Orientation)) as Orientation[]).Convert<Orientation, ToolStripMenuItem>(ox => ToolStripMenuItemNew(ox.ToIconArrow().ToBitmap(ToolStripMenuItemIconSize), ox.ToString(), (ss, ee) => Orientation = ox, Orientation == ox))));
            return tsic.Count - cnt;
        }
        /// <summary>
        /// Submenu order is None, one entry per possible side, then Both. Each entry sets
        /// TickStyle, which also narrows labels and axis name.
        /// </summary>
        public int AddMenuItem_AxisVisible(ToolStripItemCollection tsic, int pos)
        {
            int cnt = tsic.Count; if (pos < 0) pos = cnt;
            ToolStripMenuItem mi_Axis = ToolStripMenuItemNew(AxisVisible.ToImage(ToolStripMenuItemIconSize), "Axis");
            mi_Axis.DropDownItems.Add(ToolStripMenuItemNew(Icons.PreDef.Empty.ToBitmap(ToolStripMenuItemIconSize), "None", (ss, ee) => TickStyle = TickStyle.None, TickStyle == TickStyle.None));
            AxisPossible.ToArray().Convert(adx => ToolStripMenuItemNew(adx.ToIconAxis().ToBitmap(ToolStripMenuItemIconSize), adx.DisplayName(), (ss, ee) => TickStyle = adx.ToTickStyle(), TickStyle == adx.ToTickStyle())).Iterate(tsmix => mi_Axis.DropDownItems.Add(tsmix));
            mi_Axis.DropDownItems.Add(ToolStripMenuItemNew(AxisPossible.ToImage(ToolStripMenuItemIconSize), "Both", (ss, ee) => TickStyle = TickStyle.Both, TickStyle == TickStyle.Both));
            tsic.Insert(pos++, mi_Axis);
            return tsic.Count - cnt;
        }
        /// <summary>
        /// Choosing a label side also widens TickStyle to that side, through the TickLabelStyle
        /// setter.
        /// </summary>
        public int AddMenuItem_AxisLabelVisible(ToolStripItemCollection tsic, int pos)
        {
            int cnt = tsic.Count; if (pos < 0) pos = cnt;
            ToolStripMenuItem mi_AxisLabel = ToolStripMenuItemNew(AxisLabelVisible.ToImage(ToolStripMenuItemIconSize), "Axis tick label");
            mi_AxisLabel.DropDownItems.Add(ToolStripMenuItemNew(Icons.PreDef.Empty.ToBitmap(ToolStripMenuItemIconSize), "None", (ss, ee) => TickLabelStyle = TickStyle.None, TickLabelStyle == TickStyle.None));
            AxisPossible.ToArray().Convert(adx => ToolStripMenuItemNew(adx.ToIconAxis().ToBitmap(ToolStripMenuItemIconSize), adx.DisplayName(), (ss, ee) => TickLabelStyle = adx.ToTickStyle(), TickLabelStyle == adx.ToTickStyle())).Iterate(tsmix => mi_AxisLabel.DropDownItems.Add(tsmix));
            mi_AxisLabel.DropDownItems.Add(ToolStripMenuItemNew(AxisPossible.ToImage(ToolStripMenuItemIconSize), "Both", (ss, ee) => TickLabelStyle = TickStyle.Both, TickLabelStyle == TickStyle.Both));
            tsic.Insert(pos++, mi_AxisLabel);
            return tsic.Count - cnt;
        }
        /// <summary>
        /// Sets AxisTextStyle, which likewise widens TickStyle to the chosen sides.
        /// </summary>
        public int AddMenuItem_AxisTextVisible(ToolStripItemCollection tsic, int pos)
        {
            int cnt = tsic.Count; if (pos < 0) pos = cnt;
            ToolStripMenuItem mi_AxisLabel = ToolStripMenuItemNew(AxisTextVisible.ToImageAxisText(ToolStripMenuItemIconSize), "Axis name");
            mi_AxisLabel.DropDownItems.Add(ToolStripMenuItemNew(Icons.PreDef.Empty.ToBitmap(ToolStripMenuItemIconSize), "None", (ss, ee) => AxisTextStyle = TickStyle.None, AxisTextStyle == TickStyle.None));
            AxisPossible.ToArray().Convert(adx => ToolStripMenuItemNew(adx.ToIconAxisText().ToBitmap(ToolStripMenuItemIconSize), adx.DisplayName(), (ss, ee) => AxisTextStyle = adx.ToTickStyle(), AxisTextStyle == adx.ToTickStyle())).Iterate(tsmix => mi_AxisLabel.DropDownItems.Add(tsmix));
            mi_AxisLabel.DropDownItems.Add(ToolStripMenuItemNew(AxisPossible.ToImageAxisText(ToolStripMenuItemIconSize), "Both", (ss, ee) => AxisTextStyle = TickStyle.Both, AxisTextStyle == TickStyle.Both));
            tsic.Insert(pos++, mi_AxisLabel);
            return tsic.Count - cnt;
        }
        /// <summary>
        /// Builds one entry per defined SliderToolTip value, including none.
        /// </summary>
        public int AddMenuItem_SliderToolTip(ToolStripItemCollection tsic, int pos)
        {
            int cnt = tsic.Count; if (pos < 0) pos = cnt;
            SliderToolTip[] vals = (Enum.GetValues(typeof(SliderToolTip)) as SliderToolTip[]);
            tsic.Insert(pos++, ToolStripMenuItemNew(Icons.PreDef.ToolTip.ToBitmap(ToolStripMenuItemIconSize), "Tool tip",
                vals.Convert<SliderToolTip, ToolStripMenuItem>(sttx => ToolStripMenuItemNew(sttx.DisplayName(), (ss, ee) => SliderToolTip = sttx, SliderToolTip == sttx))));
            return tsic.Count - cnt;
        }
        /// <summary>
        /// The icon shows the visible axes with a flip overlay chosen by orientation; a click calls
        /// Flip.
        /// </summary>
        public int AddMenuItem_Flip(ToolStripItemCollection tsic, int pos)
        {
            int cnt = tsic.Count; if (pos < 0) pos = cnt;
            tsic.Insert(pos++, ToolStripMenuItemNew(AxisVisible.ToImage(ToolStripMenuItemIconSize).Overlay(((Orientation == Orientation.Vertical) ? Icons.PreDef.FlipHorizontal : Icons.PreDef.FlipVertical).ToBitmap(ToolStripMenuItemIconSize)), "Flip axis labeling", (ss, ee) => Flip()));
            return tsic.Count - cnt;
        }
        /// <summary>
        /// Lists the four shapes explicitly, with icons drawn for the current orientation.
        /// </summary>
        public int AddMenuItem_SliderShapes(ToolStripItemCollection tsic, int pos)
        {
            int cnt = tsic.Count; if (pos < 0) pos = cnt;
            TrackBarSliderShapes[] shapes = new TrackBarSliderShapes[] { TrackBarSliderShapes.Regular, TrackBarSliderShapes.Dull, TrackBarSliderShapes.Sharp, TrackBarSliderShapes.VerySharp };
            tsic.Insert(pos++, ToolStripMenuItemNew(SliderShape.ToBitmap(Orientation_, ToolStripMenuItemIconSize), "Slider shape",
                shapes.Convert<TrackBarSliderShapes, ToolStripMenuItem>(ssx => ToolStripMenuItemNew(ssx.ToBitmap(Orientation_, ToolStripMenuItemIconSize), ssx.DisplayName(), (ss, ee) => SliderShape = ssx, SliderShape == ssx))));
            return tsic.Count - cnt;
        }
        /// <summary>
        /// Only left-button moves are handled, so the hover highlight and tooltip also update only
        /// while that button is down. A drag changes the selected slider once the pointer is
        /// SliderMoveMin pixels from its centre along the axis.
        /// </summary>
        private void TrackBarWinCtrl_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button != MouseButtons.Left) return;
                int sliderIdx = SelectedSliderIndex;
                if (sliderIdx >= 0)
                {
                    if (Math.Abs(DistanceFromSelectedSliderPosition(e.Location)) >= SliderMoveMin)
                    {
                        double newPos = SliderPositionToValue(e.Location);
                        double posDiff = newPos - Values_[sliderIdx];
                        // Lock mode shifts every value by the same difference, clamped so the
                        // first and last entries stay inside Range. For example, with Range 0..10
                        // and values [2, 5, 8], dragging the middle slider to 9 cuts the
                        // difference of 4 to 10 - 8 = 2, giving [4, 7, 10].
                        if (SliderLockDistance)
                        {
                            posDiff = Math.Max(Range.Min - Values_[0], Math.Min(Range.Max - Values_[Values_.Length - 1], posDiff));
                            for (int ix = 0; ix < Values_.Length; ix++) Values_[ix] += posDiff;
                        }
                        else
                        {
                            // Clamps by index: the value stays between the previous value plus the
                            // gap and the next value minus the gap. A positive gap applies this
                            // even when passing is allowed.
                            if (!SliderCanPassNeighbors || ValueMinDistanceToNeighbor > 0)
                            {
                                if (sliderIdx > 0) newPos = Math.Max(newPos, Values_[sliderIdx - 1] + ValueMinDistanceToNeighbor);
                                if (sliderIdx + 1 < Values_.Length) newPos = Math.Min(newPos, Values_[sliderIdx + 1] - ValueMinDistanceToNeighbor);
                            }
                            // Stores the raw position; the Values getter snaps it on read. Only
                            // SliderValueChanged is raised here, not ValuesChanged.
                            Values_[sliderIdx] = newPos;
                        }
                        Invalidate(); UpdateSliderToolTip(sliderIdx);
                        if (SliderValueChanged != null)
                        {
                            SelectedSliderValueChangedArgs.Index = sliderIdx;
                            SliderValueChanged(this, SelectedSliderValueChangedArgs);
                        }
                    }
                }
                // Hover follows the pointer even during a drag.
                HoveredSliderIndex = PointToSliderIndex(e.Location);
            }
            catch (Exception exc)
            {
                ExceptionRequest("TrackBarWinCtrl.TrackBarWinCtrl_MouseMove: Exception moving slider.", exc);
            }
        }
        private void TrackBarWinCtrl_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            // Pressing on a slider selects it for dragging; pressing elsewhere clears the
            // selection.
            SelectedSliderIndex = PointToSliderIndex(e.Location);
        }
        private void TrackBarWinCtrl_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            // Ends a drag by raising SliderValueChangeFinalized for the dragged slider, then
            // clears the selection.
            if (SelectedSliderIndex_ >= 0)
            {
                if (SliderValueChangeFinalized != null)
                {
                    SelectedSliderValueChangedArgs.Index = SelectedSliderIndex;
                    SliderValueChangeFinalized(this, SelectedSliderValueChangedArgs);
                }
                SelectedSliderIndex = -1;
            }
        }
        /// <summary>
        /// Leaving the control ends any drag and hover without raising SliderValueChangeFinalized.
        /// </summary>
        private void TrackBarWinCtrl_MouseLeave(object sender, EventArgs e) { SelectedSliderIndex = -1; HoveredSliderIndex = -1; }
    }
}
