/*
 * Builds a WinForms panel for editing a BitmapComparerParameterDistance, with number fields for
 * tolerance, tolerance reference, distance, default value and a min/max threshold range, plus
 * buttons for tolerance mode, value cutoff and absolute/relative range. Data flows both ways:
 * UpdateDataFromParameter copies the parameter into the fields, and each entered value or button
 * change runs UpdateDataToParameter, which edits a clone and assigns it through the Parameter
 * setter. That setter also pushes the clone to the owner and raises ParameterChanged. Guard flags
 * keep these paths from re-entering each other, so DataModified and owner notifications raised
 * during a write-back are ignored. UpdateControl lays the fields out in wrapping rows and parks
 * hidden ones to the right of the client area.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Editor panel whose fields mirror one distance parameter. Parameter_ is the only source that
    /// the fields are loaded from.
    /// </summary>
    public class BitmapComparerParameterDistanceWinCtrl : BitmapComparerParameterBaseWinCtrl
    {
        /// <summary>
        /// Order matters here: each button is created before the control array and the labelled
        /// fields that reference it. The full load from the parameter runs last, after every
        /// control exists and every handler is attached.
        /// </summary>
        public BitmapComparerParameterDistanceWinCtrl(BitmapComparerParameterDistance Parameter)
        {
            Parameter_ = Parameter;
            // While a write-back is in progress this handler returns at once, so the parameter's
            // own change notification cannot overwrite fields the user is still editing.
            Parameter_.DataModified += Parameter_DataModified;

            bt_ToleranceMode = new ButtonWinCtrl();
            bt_ToleranceMode.ImagePadding = ButtonImagePadding;
            // Push-button mode fits this button because a click only opens the mode menu. The two
            // range buttons below are created with PushButtonMode false and toggle their State,
            // which their StateChanged handlers read.
            bt_ToleranceMode.PushButtonMode = true;
            bt_ToleranceMode_Update();

            bt_ReferenceMappingRangeCutoffValue = new ButtonWinCtrl();
            bt_ReferenceMappingRangeCutoffValue.ImagePadding = ButtonImagePadding;
            bt_ReferenceMappingRangeCutoffValue.PushButtonMode = false;
            bt_ReferenceMappingRangeCutoffValue.SizeAutoAdapt = true;
            // This update only touches the cutoff button, so it is safe to call before the number
            // fields exist.
            bt_ReferenceMappingRangeCutoffValue_Update();

            bt_ReferenceMappingRangeIsAbsolute = new ButtonWinCtrl();
            bt_ReferenceMappingRangeIsAbsolute.ImagePadding = ButtonImagePadding;
            bt_ReferenceMappingRangeIsAbsolute.PushButtonMode = false;
            bt_ReferenceMappingRangeIsAbsolute.SizeAutoAdapt = true;

            // Both range buttons sit side by side in one horizontal array, which becomes the label
            // companion of the min threshold field.
            ca_ButtonsReferenceMappingRangeMin = new ControlArrayWinCtrl(Orientation.Horizontal, new Control[] { bt_ReferenceMappingRangeCutoffValue, bt_ReferenceMappingRangeIsAbsolute});

            un_Tolerance = new UnitNumberWinCtrl();
            un_Tolerance.UnitId = Basics.UnitId.RelativeError;
            un_Tolerance.ValueRange = new RangeScalar(0, 100);
            un_Tolerance.LabelText = "tolerance";
            un_Tolerance.SizeAutoAdapt = true;
            un_Tolerance.LabelCounterControl = bt_ToleranceMode;
            // With label-height assignment turned off, bt_UpdateControl is what gives these
            // companion buttons their size.
            un_Tolerance.BaseControlLabelled.LabelCounterWinCtrl_AssignLabelHeight = false;

            un_ToleranceReference = new UnitNumberWinCtrl();
            un_ToleranceReference.LabelText = "reference";
            un_ToleranceReference.SizeAutoAdapt = true;

            un_ReferenceMappingRangeMin = new UnitNumberWinCtrl();
            un_ReferenceMappingRangeMin.UnitId = BitmapComparerParameter.ReferenceMappingRangeRelativeUnitId;
            un_ReferenceMappingRangeMin.ValueRange = new RangeScalar(0,1);
            un_ReferenceMappingRangeMin.LabelText = "min threshold";
            un_ReferenceMappingRangeMin.SizeAutoAdapt = true;
            un_ReferenceMappingRangeMin.LabelCounterControl = ca_ButtonsReferenceMappingRangeMin;
            un_ReferenceMappingRangeMin.BaseControlLabelled.LabelCounterWinCtrl_AssignLabelHeight = false;

            un_ReferenceMappingRangeMax = new UnitNumberWinCtrl();
            un_ReferenceMappingRangeMax.UnitId = un_ReferenceMappingRangeMin.UnitId;
            un_ReferenceMappingRangeMax.ValueRange = new RangeScalar(0, 1);
            un_ReferenceMappingRangeMax.LabelText = "max threshold";
            un_ReferenceMappingRangeMax.SizeAutoAdapt = true;
            // The layout loop reads a bool Tag as a visibility flag: false parks the control out
            // of view. Only this field carries such a Tag, and it is refreshed wherever the flag
            // changes.
            un_ReferenceMappingRangeMax.Tag = ShowReferenceMappingRangeRelativeMax;

            un_Distance = new UnitNumberWinCtrl();
            un_Distance.UnitId = Basics.UnitId.Length;
            un_Distance.ValueRange = new RangeScalar(0, 0.05);
            un_Distance.LabelText = "distance";
            un_Distance.SizeAutoAdapt = true;

            un_DefaultValue = new UnitNumberWinCtrl();
            un_DefaultValue.LabelText = "default value";
            un_DefaultValue.SizeAutoAdapt = true;

            // UpdateControl places un_Tolerance and un_ToleranceReference by name and then loops
            // over Controls from index 2, so these two must remain the first two added.
            Controls_Add(un_Tolerance);
            Controls_Add(un_ToleranceReference);
            Controls_Add(un_Distance);
            Controls_Add(un_ReferenceMappingRangeMin);
            Controls_Add(un_ReferenceMappingRangeMax);
            Controls_Add(un_DefaultValue);

            // The menu is rebuilt on every opening, so its checked item always follows the current
            // tolerance mode.
            bt_ToleranceMode.ContextMenuStrip = ContextMenuStripNew(bt_ToleranceMode_ContextMenuStrip_Opening);
            // These handlers add the threshold toggle to the existing menus of these fields; they
            // do not replace the menus.
            un_ReferenceMappingRangeMin.ContextMenuStrip_Opening += un_XXX_ContextMenuStrip_Opening;
            un_ReferenceMappingRangeMax.ContextMenuStrip_Opening += un_XXX_ContextMenuStrip_Opening;
            un_Tolerance.ContextMenuStrip_Opening += un_XXX_ContextMenuStrip_Opening;
            un_ToleranceReference.ContextMenuStrip_Opening += un_XXX_ContextMenuStrip_Opening;

            Load += UpdateControl;
            SizeChanged += UpdateControl;
            // UpdateDataFromParameter does nothing while Parent is null, so attaching to a parent
            // is where the fields first get filled.
            ParentChanged += this_ParentChanged;

            // Every committed value, in any field, writes the whole set of fields back into the
            // parameter.
            un_Tolerance.ValueEntered += UpdateDataToParameter;
            un_ToleranceReference.ValueEntered += UpdateDataToParameter;
            un_ReferenceMappingRangeMin.ValueEntered += UpdateDataToParameter;
            un_ReferenceMappingRangeMax.ValueEntered += UpdateDataToParameter;
            un_Distance.ValueEntered += UpdateDataToParameter;
            un_DefaultValue.ValueEntered += UpdateDataToParameter;
            bt_ReferenceMappingRangeCutoffValue.StateChanged += bt_ReferenceMappingRangeCutoffValue_StateChanged;
            bt_ReferenceMappingRangeIsAbsolute.StateChanged += bt_ReferenceMappingRangeIsAbsolute_StateChanged;

            // A click opens the tolerance mode menu at the mouse position, shifted by
            // ContextMenuStripOffset.
            bt_ToleranceMode.Click += (ss, ee) => bt_ToleranceMode.ContextMenuStrip.Show(Control.MousePosition.Add(ContextMenuStripOffset));
            bt_ToleranceMode.SizeChanged += bt_UpdateControl;
            bt_ReferenceMappingRangeCutoffValue.SizeChanged += bt_UpdateControl;

            // The owner subscription is made only if an owner exists at construction time; an
            // owner added later is not subscribed here.
            if (Parameter.Owner != null)
                Parameter.Owner.ParameterChanged += Owner_ParameterChanged;

            un_Tolerance.BaseControlLabelled.ToolTip_Caption = "Relative tolerance to pass test,\ni.e. points with relative deviations below this bound will contribute to the passing rate.";
            un_ToleranceReference.BaseControlLabelled.ToolTip_Caption = "Reference value to convert relative tolerance into absolute tolerance limit.";
            un_ReferenceMappingRangeMax.BaseControlLabelled.ToolTip_Caption = "Points with values above this limit will be ignored.\nLimit value is relative to the full value range.";
            un_Distance.BaseControlLabelled.ToolTip_Caption = "Maximum distance deviation to pass test,\ni.e. points that have in the set neigborhood relative deviations below this bound will contribute to the passing rate.";
            un_DefaultValue.BaseControlLabelled.ToolTip_Caption = "Default mcomparison map value assigned to points that fail the search process with the given distance.";

            // The constructor still has no parent here, so this call is effectively deferred to
            // this_ParentChanged.
            bt_ReferenceMappingRangeIsAbsolute_Update();
            UpdateDataFromParameter();

        } // BitmapComparerParameterDistanceWinCtrl(Parameter)

        /// <summary>
        /// The reference field is shown only for the user-defined reference mode. Both the layout
        /// and the Parameter setter use this to decide whether to show or relayout it.
        /// </summary>
        private bool ToleranceReference_Shown(BitmapComparerToleranceModes ToleranceMode)
        { return ToleranceMode == BitmapComparerToleranceModes.RelativeToUserDefined; }

        /// <summary>
        /// Re-entrancy guard: resizing this control inside UpdateControl raises SizeChanged, which
        /// would otherwise call UpdateControl again.
        /// </summary>
        private bool UpdateControlActive = false;
        private void UpdateControl()
        {
            if (UpdateControlActive)
                return;
            UpdateControlActive = true;
            SuspendLayout();
            try
            {
                // Computed once per pass, so the field count and the placement of the reference
                // field agree with each other.
                bool ToleranceReference_ = ToleranceReference_Shown(Parameter_.ToleranceMode);
                bt_UpdateControl();
                // Hidden controls are moved to this point, 10 pixels right of the client area,
                // where they cannot be seen.
                var p0 = new Point(ClientRectangle.Right + 10, 0);
                int Top = ClientRectangle.Top, Bottom = ClientRectangle.Top;
                int Right_X = ClientRectangle.Left, Right = ClientRectangle.Left;

                // Counts only the visible fields. With all six fields and both optional ones
                // hidden, the count is 6 - 1 - 1 = 4. Math.Max keeps the divisor at 1 or more
                // before the subtractions.
                int ControlsCount = Math.Max(1, Controls.Count) + (ToleranceReference_ ? 0 : -1) + (ShowReferenceMappingRangeRelativeMax ? 0 : -1);
                int MinWidth = Graphics.MeasureString("1.2345E00", un_Distance.FontLabel).Width.ToIntMax();
                int MaxWidth = (int)(MinWidth * 2.1f);
                // The width is an even share of the client width after gaps, clamped between
                // MinWidth and MaxWidth. For example, with 4 fields, a 500-pixel client and a dX
                // of 10, the share is (500 - 30) / 4 = 117, which is then clamped between MinWidth
                // and MaxWidth.
                int Width = Math.Max(MinWidth, Math.Min(MaxWidth, (ClientRectangle.Width - (ControlsCount - 1) * dX) / ControlsCount));
                var Width_ = UnitNumberWinCtrlWidth;
                // A positive UnitNumberWinCtrlWidth overrides the computed width, so several
                // panels can share one field width.
                if (Width_ > 0)
                    Width = Width_;

                un_Tolerance.Width = Width;
                un_Tolerance.Location = ClientRectangle.TopLeft();
                Top = un_Tolerance.Top;
                Bottom = un_Tolerance.Bottom;
                Right = un_Tolerance.Right;

                if (ToleranceReference_)
                {
                    un_ToleranceReference.Width = Width;
                    un_ToleranceReference.Location = new Point(Right + dX, Top);
                    Bottom = Math.Max(Bottom, un_ToleranceReference.Bottom);
                    Right = un_ToleranceReference.Right;
                }
                else
                    un_ToleranceReference.Location = p0;

                // Flow layout: each visible control goes right of the previous one until it would
                // pass the client's right edge, then a new row starts dY below the lowest bottom
                // so far.
                for (int i = 2; i < Controls.Count; i++)
                {
                    Controls[i].Width = Width;
                    if (Controls[i].Tag is Boolean && !(bool)Controls[i].Tag)
                        Controls[i].Location = p0;
                    else
                    {
                        if (ClientRectangle.Width < Right + dX + Controls[i].Width)
                        // controls in next line
                        {
                            Top = Bottom + dY;
                            Right_X = Math.Max(Right_X, Right);
                            // Starting at Left - dX means the next control, placed at Right + dX,
                            // lands exactly on the left edge.
                            Right = ClientRectangle.Left - dX;
                        }
                        Controls[i].Location = new Point(Right + dX, Top);
                        Bottom = Math.Max(Bottom, Controls[i].Bottom);
                        Right = Controls[i].Right;
                    }
                }
                // Publishes the width actually used, including the override case.
                UnitNumberWinCtrlWidthAssigned = Width;

                // Right_X holds the widest row, so auto-sizing covers every row and not just the
                // last one.
                Right_X = Math.Max(Right_X, Right);
                if (SizeAutoAdapt)
                    Size = new Size(Right_X - ClientRectangle.Left, Bottom - ClientRectangle.Top);
                else if (HeightAutoAdapt)
                    Height = Bottom - ClientRectangle.Top;
                else if (WidthAutoAdapt)
                    this.Width = Right_X - ClientRectangle.Left;

            }
            catch (Exception Exc)
            {
                // Layout failures are reported rather than thrown, and the finally block still
                // clears the guard and resumes layout.
                ExceptionRequest(nameof(BitmapComparerParameterDistanceWinCtrl) + "." + nameof(UpdateControl) + ": Exception assigning controls size and locations.", Exc);
            }
            finally
            {
                UpdateControlActive = false;
                ResumeLayout();
            }
        }

        private void UpdateControl(object sender, EventArgs args) 
            { UpdateControl(); }

        /// <summary>
        /// Buttons are square, with a side equal to the larger of the tolerance label height and a
        /// 24-pixel icon, plus padding. The control array is as wide as that many buttons side by
        /// side.
        /// </summary>
        private void bt_UpdateControl()
        {
            int Height = un_Tolerance.BaseControlLabelled.LabelHeight(un_Tolerance.Label.Text);
            int h = Math.Max(Height, IconSize.s24.ToInt());
            Size iSize = new Size(h, h).Inflate(ButtonImagePadding);
            bt_ToleranceMode.Size = iSize;
            bt_ReferenceMappingRangeIsAbsolute.Size = iSize;
            ca_ButtonsReferenceMappingRangeMin.Size = new Size(iSize.Width * ca_ButtonsReferenceMappingRangeMin.ClientControls.Length, iSize.Height);
        }

        private void bt_UpdateControl(object sender, EventArgs args) 
            { bt_UpdateControl(); }

        public UnitNumberWinCtrl UnitNumberWinCtrl_Distance
        { get { return un_Distance; } }

        public UnitNumberWinCtrl UnitNumberWinCtrl_Tolerance
           { get { return un_Tolerance; } }

        public UnitNumberWinCtrl UnitNumberWinCtrl_DefaultValue
          { get { return un_DefaultValue; } }

        /// <summary>
        /// Guard for the Parameter setter. It turns the owner's echo, raised while this setter
        /// pushes the value to the owner, into a no-op.
        /// </summary>
        private bool ParameterActive = false;

        private UnitNumberWinCtrl un_Tolerance;
        private ButtonWinCtrl bt_ToleranceMode;

        private UnitNumberWinCtrl un_ToleranceReference;

        private UnitNumberWinCtrl un_ReferenceMappingRangeMin;
        private UnitNumberWinCtrl un_ReferenceMappingRangeMax;
        private UnitNumberWinCtrl un_Distance;
        private UnitNumberWinCtrl un_DefaultValue;
        private ButtonWinCtrl bt_ReferenceMappingRangeIsAbsolute;
        private ButtonWinCtrl bt_ReferenceMappingRangeCutoffValue;
        private ControlArrayWinCtrl ca_ButtonsReferenceMappingRangeMin;
        /// <summary>
        /// Typed backing store for Parameter. After any pass through the setter it is non-null,
        /// because null is replaced by a new default parameter.
        /// </summary>
        private BitmapComparerParameterDistance Parameter_;

        public override BitmapComparerParameter Parameter
        {
            get { return Parameter_; }
            set
            {
                // Assigning the same instance does nothing, so the event is not raised again and
                // the fields are not reloaded.
                if (ParameterActive || (object)value == (object)Parameter_)
                    return;
                ParameterActive = true;
                try
                {
                    if (Parameter_ != null)
                        Parameter_.DataModified -= Parameter_DataModified;
                    // Records whether the reference field was visible before the change, so a
                    // relayout happens only when that visibility flips.
                    bool ToleranceReference_ = Parameter_ != null ? ToleranceReference_Shown(Parameter_.ToleranceMode) : false;

                    // The owner is updated before the local instance is replaced. Its
                    // ParameterChanged echo reaches Owner_ParameterChanged, which returns here
                    // because ParameterActive is set.
                    if (Parameter_.Owner != null)
                        Parameter_.Owner.Parameter = value;

                    // Any other parameter kind is converted through the constructor, and null
                    // becomes a fresh default. This is what keeps Parameter_ non-null.
                    if (value is BitmapComparerParameterDistance)
                        Parameter_ = value as BitmapComparerParameterDistance;
                    else if (value != null)
                        Parameter_ = new BitmapComparerParameterDistance(value);
                    else
                        Parameter_ = new BitmapComparerParameterDistance();

                    if (Parameter_ != null)
                        Parameter_.DataModified += Parameter_DataModified;
                    // During a write-back this reload returns at once because
                    // UpdateDataToParameterActive is still set, so the fields keep what the user
                    // typed.
                    UpdateDataFromParameter();
                    if (ToleranceReference_ != ToleranceReference_Shown(Parameter_.ToleranceMode))
                        UpdateControl();
                    ParameterChanged?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception Exc)
                {
                    ExceptionRequest(nameof(BitmapComparerParameterDistanceWinCtrl) + "." + nameof(Parameter) + ".set: Exception assigning parameter = " + value + ".", Exc);
                }
                finally
                {
                    ParameterActive = false;
                }
            }
        }

        public override event EventHandler ParameterChanged;

        public UnitNumberWinCtrl UnitNumberWinCtrl_ToleranceReference
        { get { return un_ToleranceReference; } }

        /// <summary>
        /// Remembers the flag for when no parameter is attached, and lets the setter spot a change
        /// the parameter already holds but the layout has not yet seen.
        /// </summary>
        private bool ShowReferenceMappingRangeRelativeMaxLastKnown = false;
        public bool ShowReferenceMappingRangeRelativeMax
        {
            get { return Parameter_ != null ? Parameter_.ShowReferenceMappingRangeRelativeMax : ShowReferenceMappingRangeRelativeMaxLastKnown; }
            set
            {
                if (ShowReferenceMappingRangeRelativeMaxActive)
                    return;
                ShowReferenceMappingRangeRelativeMaxActive = true;
                try
                {
                    // Returns early only when both the parameter and the local copy already hold
                    // the value. Otherwise the Tag and layout are refreshed even when the
                    // parameter was already set.
                    if (ShowReferenceMappingRangeRelativeMax == value && ShowReferenceMappingRangeRelativeMaxLastKnown == value)
                        return;
                    ShowReferenceMappingRangeRelativeMaxLastKnown = value;
                    if (Parameter_ != null) 
                        Parameter_.ShowReferenceMappingRangeRelativeMax = value;
                    // The Tag is what the layout loop reads to park or place the max field, so it
                    // must be set before UpdateControl runs.
                    un_ReferenceMappingRangeMax.Tag = ShowReferenceMappingRangeRelativeMax;
                    InvokeSmart(UpdateControl);
                }
                finally
                {
                    ShowReferenceMappingRangeRelativeMaxActive = false;
                }
            }
        }
        private bool ShowReferenceMappingRangeRelativeMaxActive = false;

        public override void UpdateDataFromParameter()
        {
            // Skipping during a write-back stops a reload from overwriting fields that are
            // mid-edit. Skipping without a parent defers the first load to this_ParentChanged.
            if (UpdateDataToParameterActive || Parent == null)
                return;

            bool ReferenceMappingRangeIsAbsolute = Parameter_.ReferenceMappingRangeIsAbsolute;

            un_Tolerance.Value = Parameter_.Tolerance;

            // The reference field's unit comes from the parameter, and the absolute thresholds
            // below reuse that same unit.
            un_ToleranceReference.UnitId = Parameter_.ToleranceReferenceUnitId;
            un_ToleranceReference.Value = Parameter_.ToleranceReference;

            un_Distance.Value = Parameter_.Distance;

            un_DefaultValue.UnitId = Parameter_.DefaultValueUnitId;
            un_DefaultValue.Value = Parameter_.DefaultValue;
            // The default value's unit and range come from the parameter, so its limits can differ
            // between parameters.
            un_DefaultValue.ValueRange = Parameter_.DefaultValueRange;

            bt_ReferenceMappingRangeIsAbsolute.State = ReferenceMappingRangeIsAbsolute;
            bt_ReferenceMappingRangeCutoffValue.State = Parameter_.ReferenceMappingRangeCutoffValue;

            // Absolute thresholds use the reference unit with a range from zero upward; relative
            // thresholds use the relative unit with the range 0 to 1. The max field copies
            // whatever the min field got, and units and ranges are assigned before the values
            // below.
            un_ReferenceMappingRangeMin.UnitId = ReferenceMappingRangeIsAbsolute ? Parameter_.ToleranceReferenceUnitId : BitmapComparerParameter.ReferenceMappingRangeRelativeUnitId;
            un_ReferenceMappingRangeMin.ValueRange = ReferenceMappingRangeIsAbsolute ? RangeScalar.Zero2PosInf : RangeScalar.Zero2One;
            un_ReferenceMappingRangeMax.UnitId = un_ReferenceMappingRangeMin.UnitId;
            un_ReferenceMappingRangeMax.ValueRange = un_ReferenceMappingRangeMin.ValueRange;
            un_ReferenceMappingRangeMax.Tag = ShowReferenceMappingRangeRelativeMax;

            // Only the range that matches the current flag is shown; the other range stays stored
            // in the parameter untouched.
            IRangeScalar rnp = ReferenceMappingRangeIsAbsolute ? Parameter_.ReferenceMappingRangeAbsolute : Parameter_.ReferenceMappingRangeRelative;
            un_ReferenceMappingRangeMin.Value = rnp.Min;
            un_ReferenceMappingRangeMax.Value = rnp.Max;
            un_ReferenceMappingRangeMax.Tag = ShowReferenceMappingRangeRelativeMax;
            // Syncs the last-known flag so a later setter call compares against what is now
            // displayed.
            ShowReferenceMappingRangeRelativeMaxLastKnown = ShowReferenceMappingRangeRelativeMax;
            bt_ReferenceMappingRangeIsAbsolute.State = Parameter_.ReferenceMappingRangeIsAbsolute;
            // Refreshes the button images, tooltips and Tags, which UpdateDataToParameter later
            // reads back.
            bt_ToleranceMode_Update();
            bt_ReferenceMappingRangeIsAbsolute_Update();

        } // UpdateDataFromParameter()

        private void UpdateDataFromParameter(object ss, EventArgs ee)
            { UpdateDataFromParameter(); }

        /// <summary>
        /// Guard shared by Parameter_DataModified and UpdateDataFromParameter: while it is set,
        /// reloads are suppressed.
        /// </summary>
        private bool UpdateDataToParameterActive = false;
        protected virtual void UpdateDataToParameter()
        {
            if (UpdateDataToParameterActive)
                return;
            UpdateDataToParameterActive = true;
            try
            {
                // The cutoff flag is written straight into the current parameter before cloning,
                // so the clone carries it.
                if (bt_ReferenceMappingRangeCutoffValue.Tag is bool)
                    Parameter_.ReferenceMappingRangeCutoffValue = (bool)bt_ReferenceMappingRangeCutoffValue.Tag;
                bool State = bt_ReferenceMappingRangeIsAbsolute.State;
                // Edits go into a clone, so the live parameter changes only through the Parameter
                // setter, which notifies the owner and raises ParameterChanged.
                var Parameter1 = Parameter_.CloneSmart();
                // Compares the button with the stored flag. A difference means the fields still
                // hold the other kind of range, so the range write is skipped below.
                bool IsAbsoluteChanged = State != Parameter1.ReferenceMappingRangeIsAbsolute;

                Parameter1.Tolerance = un_Tolerance.Value;
                Parameter1.ToleranceReference = un_ToleranceReference.Value;
                Parameter1.Distance = un_Distance.Value;
                Parameter1.DefaultValue = un_DefaultValue.Value;
                // The tolerance mode is taken from the button Tag, which the mode menu sets before
                // calling this method.
                if (bt_ToleranceMode.Tag is BitmapComparerToleranceModes)
                    Parameter1.ToleranceMode = (BitmapComparerToleranceModes) bt_ToleranceMode.Tag;

                Parameter1.Owner = Parameter.Owner;
                // A NaN field keeps the stored bound. For example, a relative range of 0.1 to 0.9
                // with a NaN min field and a max field of 0.8 becomes 0.1 to 0.8.
                if (!IsAbsoluteChanged)
                {
                    if (State)
                    {
                        Parameter1.ReferenceMappingRangeAbsolute = new RangeScalar(double.IsNaN(un_ReferenceMappingRangeMin.Value) ? Parameter1.ReferenceMappingRangeAbsolute.Min : un_ReferenceMappingRangeMin.Value, 
                                                                                   double.IsNaN(un_ReferenceMappingRangeMax.Value) ? Parameter1.ReferenceMappingRangeAbsolute.Max : un_ReferenceMappingRangeMax.Value);
                    }
                    else
                    {
                        Parameter1.ReferenceMappingRangeRelative = new RangeScalar(double.IsNaN(un_ReferenceMappingRangeMin.Value) ? Parameter1.ReferenceMappingRangeRelative.Min : un_ReferenceMappingRangeMin.Value,
                                                                                   double.IsNaN(un_ReferenceMappingRangeMax.Value) ? Parameter1.ReferenceMappingRangeRelative.Max : un_ReferenceMappingRangeMax.Value);
                    }
                }
                // Goes through the setter, which swaps the instance, notifies the owner and raises
                // ParameterChanged. Its internal reload returns because this method's guard is
                // still set.
                Parameter = Parameter1;
                // Tooltips are refreshed here because the reload inside the setter was suppressed.
                bt_ReferenceMappingRangeIsAbsolute_Update();
            }
            finally
            {
                UpdateDataToParameterActive = false;
            }
        }

        private void UpdateDataToParameter(object ss, EventArgs ee)
            { UpdateDataToParameter(); }


        private void bt_ToleranceMode_Update()
        {
            // Falls back to the enum's default mode when no parameter is attached.
            BitmapComparerToleranceModes SelectedToleranceMode = Parameter_ != null ? Parameter_.ToleranceMode : default(BitmapComparerToleranceModes);
            var img = SelectedToleranceMode.ToIcon().ToBitmap(ComboBoxItemIconSize);
            string ToolTipText = "Tolerance mode\n" + "Click to select mode." +
                                 "\n\nSelected: " + SelectedToleranceMode.DisplayName();
            // The UI updates are routed through InvokeSmart. The Tag set here is what
            // UpdateDataToParameter reads as the chosen mode.
            InvokeSmart(delegate (object ss, EventArgs ee)
            {
                bt_ToleranceMode.ToolTip_Caption = ToolTipText;
                bt_ToleranceMode.Image = img;
                bt_ToleranceMode.Tag = SelectedToleranceMode;
            });
        }

        private void bt_ReferenceMappingRangeIsAbsolute_Update()
        {
            // Returns if any of the four controls is missing, since the tooltips read all of them.
            if (un_ReferenceMappingRangeMin == null || un_ReferenceMappingRangeMax == null || bt_ReferenceMappingRangeCutoffValue == null || 
                bt_ReferenceMappingRangeIsAbsolute == null )
                return;
            bool ReferenceMappingRangeCutoffValue = bt_ReferenceMappingRangeCutoffValue.State;
            bool ReferenceMappingRangeIsAbsolute = bt_ReferenceMappingRangeIsAbsolute.State;
            var img = (ReferenceMappingRangeIsAbsolute ? Resources.Icons.PreDef.RangeAbsolute : Resources.Icons.PreDef.RangeRelative).ToBitmap(ComboBoxItemIconSize);
            IRangeScalar ReferenceMappingRange = ReferenceMappingRangeIsAbsolute ? new RangeScalar(un_ReferenceMappingRangeMin.Value, un_ReferenceMappingRangeMax.Value) :
                                                                                   new RangeScalar(un_ReferenceMappingRangeMin.Value, un_ReferenceMappingRangeMax.Value ); 
            // Ranges in tooltips are formatted in the standard unit of the min field's current
            // unit, so they follow the absolute/relative switch.
            var uc_ReferenceMapping = UnitSystem[un_ReferenceMappingRangeMin.UnitId].Standard;
            InvokeSmart(delegate (object ss, EventArgs ee)
            {
                bt_ReferenceMappingRangeIsAbsolute.ToolTip_Caption = "Toggle between relative and absolute range value\n" + "Click to change setting." +
                                                                   "\n\nSelected: " + (ReferenceMappingRangeIsAbsolute ? "absolute range" : "relative range").CapitalizeFirst();
                bt_ReferenceMappingRangeIsAbsolute.Image = img;
                // The Tag keeps the flag shown on the button.
                bt_ReferenceMappingRangeIsAbsolute.Tag = ReferenceMappingRangeIsAbsolute;

                un_ReferenceMappingRangeMin.BaseControlLabelled.ToolTip_Caption = "Points with values below this limit will be ignored.\n" +
                                                                                  "Limit value is " + (ReferenceMappingRangeIsAbsolute ? "absolute" : "relative to the full value range") + ".\n" +
                                                                                  "Status: " + (ReferenceMappingRangeCutoffValue ? "Active" : "Turned Off") + "\n" +
                                                                                  "Selected range: " + RangeScalar.ToStringConverter(ReferenceMappingRange, uc_ReferenceMapping);
                un_ReferenceMappingRangeMax.BaseControlLabelled.ToolTip_Caption = "Points with values above this limit will be ignored.\n" +
                                                                                  "Limit value is " + (ReferenceMappingRangeIsAbsolute ? "absolute" : "relative to the full value range") + ".\n" +
                                                                                  "Status: " + (ReferenceMappingRangeCutoffValue ? "Active" : "Turned Off") + "\n" +
                                                                                  "Selected range: " + RangeScalar.ToStringConverter(ReferenceMappingRange, uc_ReferenceMapping);
            });
        }

        /// <summary>
        /// Only the cutoff button is touched, so this can run before the other controls exist.
        /// </summary>
        private void bt_ReferenceMappingRangeCutoffValue_Update()
        {
            bool ReferenceMappingRangeCutoffValue = bt_ReferenceMappingRangeCutoffValue.State;
            var img = (ReferenceMappingRangeCutoffValue ? Resources.Icons.PreDef.LevelingOff : Resources.Icons.PreDef.LevelingNone).ToBitmap(ComboBoxItemIconSize);
            string ToolTipText = "Toggle whether out of range values are cut off\n" + "Click to change setting." +
                                 "\n\nSelected: " + (ReferenceMappingRangeCutoffValue ? "cut off values" : "ignore out of range conditon").CapitalizeFirst();
            InvokeSmart(delegate (object ss, EventArgs ee)
            {
                bt_ReferenceMappingRangeCutoffValue.ToolTip_Caption = ToolTipText;
                bt_ReferenceMappingRangeCutoffValue.Image = img;
                // UpdateDataToParameter reads this Tag to copy the cutoff flag into the parameter.
                bt_ReferenceMappingRangeCutoffValue.Tag = ReferenceMappingRangeCutoffValue;
            });
        }

        /// <summary>
        /// Adds one checkable item per tolerance mode, with the current mode checked, and returns
        /// how many items were added.
        /// </summary>
        public int AddMenuItem_ToleranceMode(ToolStripItemCollection tsic, int pos)
        {
            int nc = tsic.Count;
            pos = Math.Max(0, Math.Min(nc, pos));
            (typeof(BitmapComparerToleranceModes).GetEnumValues() as BitmapComparerToleranceModes[]).
            Convert(bctmx => ToolStripMenuItemNew(bctmx.ToIcon().ToBitmap(ToolStripMenuItemIconSize), bctmx.DisplayName(),
                                                  delegate (object ss, EventArgs ee)
                                                  {
                                                      // The Tag must be set before the write-back, because
                                                      // that is where UpdateDataToParameter reads the new
                                                      // mode. The button is refreshed afterward from the
                                                      // updated parameter.
                                                      bt_ToleranceMode.Tag = bctmx;
                                                      UpdateDataToParameter();
                                                      bt_ToleranceMode_Update();
                                                  }, Parameter_.ToleranceMode == bctmx, true, bctmx.Description())).AddTo(tsic);
            return tsic.Count - nc;
        } // AddMenuItem_ToleranceMode()

        /// <summary>
        /// Inserts one toggle for the max threshold at pos, which is clamped to the list bounds;
        /// for example, a pos of 10 in a 3-item menu becomes 3. Returns the number of items added.
        /// </summary>
        public int AddMenuItem_Threshold(ToolStripItemCollection tsic, int pos)
        {
            int nc = tsic.Count;
            pos = Math.Max(0, Math.Min(nc, pos));
            tsic.Insert(pos++,
                        ToolStripMenuItemNew(Resources.Icons.PreDef.Max.ToBitmap(ToolStripBarIconSize),
                                             "Show maximum threshold",
                                             delegate (object ss, EventArgs ee)
                                             {
                                                 // Flipping the property hides or shows the max field
                                                 // through its Tag and a relayout.
                                                 ShowReferenceMappingRangeRelativeMax = !ShowReferenceMappingRangeRelativeMax;
                                             }, ShowReferenceMappingRangeRelativeMax, true,
                                             "Flag indicating whether maximum threshold to calculate comparison is shown."));
            return tsic.Count - nc;
        } // AddMenuItem_Threshold()

        private void bt_ToleranceMode_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            var items = (sender as ContextMenuStrip).Items;
            items.Clear();
            AddMenuItem_ToleranceMode(items, 0);
            // An empty menu is cancelled rather than shown.
            e.Cancel = (items.Count == 0);
        }

        private void un_XXX_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            var items = (sender as ContextMenuStrip).Items;
            // The toggle goes right after the separator found by SeparatorIndexFromBottom(1).
            int pos = items.SeparatorIndexFromBottom(1) + 1;
            pos += AddMenuItem_Threshold(items, pos);
            e.Cancel = (items.Count == 0);
        }

        /// <summary>
        /// Adopts the owner's current parameter. When this runs as an echo of the local setter, the
        /// assignment returns because ParameterActive is set.
        /// </summary>
        private void Owner_ParameterChanged(object sender, EventArgs e)
        {
            if (Parameter == null || Parameter.Owner == null)
                return;
            Parameter = Parameter.Owner.Parameter;
            InvokeSmart(UpdateDataFromParameter);
        } // Owner_ParameterChanged()

        /// <summary>
        /// Reloads the fields whenever the parameter changes outside a write-back.
        /// </summary>
        private void Parameter_DataModified(object sender, EventArgs e)
        {
            if (UpdateDataToParameterActive)
                return;
            InvokeSmart(UpdateDataFromParameter);
        } // Parameter_DataModified()

        /// <summary>
        /// Fills the fields once a parent exists, because UpdateDataFromParameter does nothing
        /// without one.
        /// </summary>
        private void this_ParentChanged(object sender, EventArgs e)
        {
            UpdateDataFromParameter();
        } // this_ParentChanged()

        private void bt_ReferenceMappingRangeIsAbsolute_StateChanged(object sender, EventArgs e)
        {
            // The write-back runs while the stored flag still differs, so the threshold fields are
            // not written into the other range kind; the flag is set afterwards.
            UpdateDataToParameter();
            // Setting the flag directly, instead of through the clone, lets the thresholds already
            // stored for the newly selected kind be used.
            Parameter.ReferenceMappingRangeIsAbsolute = bt_ReferenceMappingRangeIsAbsolute.State;
            // This reload switches the threshold fields to the new unit and range and shows the
            // values stored for that kind.
            UpdateDataFromParameter();
        }

        /// <summary>
        /// The Tag is set before the write-back because UpdateDataToParameter reads the cutoff flag
        /// from it.
        /// </summary>
        private void bt_ReferenceMappingRangeCutoffValue_StateChanged(object sender, EventArgs e)
        {
            bool State = bt_ReferenceMappingRangeCutoffValue.State;
            bt_ReferenceMappingRangeCutoffValue.Tag = State;
            Parameter.ReferenceMappingRangeCutoffValue = State;
            UpdateDataToParameter();
            // The icon and tooltip are refreshed last so they match the final state.
            bt_ReferenceMappingRangeCutoffValue_Update();
        }

    } // class BitmapComparerParameterDistanceWinCtrl
} // namespace BasicsWinCtrl
