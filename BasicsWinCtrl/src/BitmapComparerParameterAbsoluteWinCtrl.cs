/*
 * Edits a BitmapComparerParameterAbsolute through four number fields (tolerance, tolerance
 * reference, min and max threshold) and four buttons, grouped in two button arrays that sit beside
 * the tolerance and min threshold labels. Data flows both ways. UpdateDataFromParameter copies the
 * parameter into the controls. UpdateDataToParameter clones the parameter, fills the clone from
 * the controls and assigns it through the Parameter setter, which resubscribes DataModified,
 * refreshes the controls and raises ParameterChanged. Several boolean guards stop the loops these
 * mutual updates and events would otherwise form. UpdateControl lays the fields out in wrapping
 * rows and parks hidden ones to the right of the client area.
 */
using Basics;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace BasicsWinCtrl
{
    /// <remarks><list type="table">
    /// <listheader><term>date</term><description>comments</description></listheader>
    /// <item><term>30.12.25</term><description>file created</description></item>
    /// </list></remarks>
    public class BitmapComparerParameterAbsoluteWinCtrl : BitmapComparerParameterBaseWinCtrl
    {
        /// <summary>
        /// UpdateControl positions un_Tolerance and un_ToleranceReference explicitly and handles
        /// the entries of Controls from index 2 onward in a loop, so the order of the Controls_Add
        /// calls in the constructor matters.
        /// </summary>
        private UnitNumberWinCtrl
            un_Tolerance, un_ToleranceReference,
            un_ReferenceMappingRangeMin, un_ReferenceMappingRangeMax;
        /// <summary>
        /// bt_ToleranceMode opens a mode menu and keeps the selected mode in its Tag. The other
        /// three are toggles whose State is read back in UpdateDataToParameter.
        /// </summary>
        private ButtonWinCtrl
            bt_ToleranceMode,
            bt_Absolute,
            bt_ReferenceMappingRangeIsAbsolute,
            bt_ReferenceMappingRangeCutoffValue;
        /// <summary>
        /// Each array holds two buttons and acts as the label counter control of a number field;
        /// bt_UpdateControl sizes it to two button widths.
        /// </summary>
        private ControlArrayWinCtrl
            ca_ButtonsTolerance,
            ca_ButtonsReferenceMappingRangeMin;
        /// <summary>
        /// Reentrancy guards: UpdateControlActive for layout, ParameterActive for the Parameter
        /// setter.
        /// </summary>
        private bool UpdateControlActive = false, ParameterActive = false;
        /// <summary>
        /// The parameter being edited. UpdateDataToParameter replaces it with a filled clone, while
        /// the cutoff and absolute-range StateChanged handlers also write flags onto it directly.
        /// </summary>
        private BitmapComparerParameterAbsolute Parameter_;
        /// <summary>
        /// LastKnown keeps the show-max flag for when Parameter_ is null; Active guards the
        /// property setter against reentry.
        /// </summary>
        private bool ShowReferenceMappingRangeRelativeMaxLastKnown = false,
                     ShowReferenceMappingRangeRelativeMaxActive    = false;
        /// <summary>
        /// Shared by both data directions: while controls are written to the parameter,
        /// DataModified refreshes and nested writes are ignored, and the reverse.
        /// </summary>
        private bool UpdateDataFromToParameterActive = false;

        /// <summary>
        /// Buttons are created before the arrays that take them, and the arrays before the number
        /// fields that use them as label counters. Parameter_ is assigned and subscribed first so
        /// the button update calls can read it.
        /// </summary>
        public BitmapComparerParameterAbsoluteWinCtrl(BitmapComparerParameterAbsolute Parameter)
        {
            Parameter_ = Parameter;
            Parameter_.DataModified += Parameter_DataModified;

            // Buttons
            bt_ToleranceMode = new ButtonWinCtrl();
            bt_ToleranceMode.ImagePadding = ButtonImagePadding;
            bt_ToleranceMode.PushButtonMode = true;
            bt_ToleranceMode.SizeAutoAdapt = true;
            // Reads Parameter_.ToleranceMode, already set above, so the icon and Tag match the
            // incoming parameter from the start.
            bt_ToleranceMode_Update();

            bt_ReferenceMappingRangeCutoffValue = new ButtonWinCtrl();
            bt_ReferenceMappingRangeCutoffValue.ImagePadding = ButtonImagePadding;
            bt_ReferenceMappingRangeCutoffValue.PushButtonMode = false;
            bt_ReferenceMappingRangeCutoffValue.SizeAutoAdapt = true;
            // Also calls bt_ReferenceMappingRangeIsAbsolute_Update, which returns at once here
            // because un_ReferenceMappingRangeMin has not been created yet.
            bt_ReferenceMappingRangeCutoffValue_Update();

            bt_Absolute = new ButtonWinCtrl();
            bt_Absolute.ImagePadding = ButtonImagePadding;
            bt_Absolute.PushButtonMode = false;
            bt_Absolute.SizeAutoAdapt = true;
            // Builds icon and tooltip from the button's current State, before any parameter value
            // has been loaded into it.
            bt_Absolute_Update();

            bt_ReferenceMappingRangeIsAbsolute = new ButtonWinCtrl();
            bt_ReferenceMappingRangeIsAbsolute.ImagePadding = ButtonImagePadding;
            bt_ReferenceMappingRangeIsAbsolute.PushButtonMode = false;
            // Its icon and tooltip need the threshold fields, so
            // bt_ReferenceMappingRangeIsAbsolute_Update runs only after they exist, further down.
            bt_ReferenceMappingRangeIsAbsolute.SizeAutoAdapt = true;

            // Control arrays
            ca_ButtonsTolerance = new ControlArrayWinCtrl(Orientation.Horizontal,
                                                new Control[] { bt_Absolute,
                                                                bt_ToleranceMode });

            // Cutoff toggle and absolute/relative toggle share the min threshold's label row.
            ca_ButtonsReferenceMappingRangeMin = new ControlArrayWinCtrl(Orientation.Horizontal,
                                                new Control[] { bt_ReferenceMappingRangeCutoffValue,
                                                                bt_ReferenceMappingRangeIsAbsolute });

            // Number controls
            un_Tolerance = new UnitNumberWinCtrl();
            un_Tolerance.UnitId = UnitId.RelativeError;
            // Tolerance accepts 0 to 100 in the RelativeError unit.
            un_Tolerance.ValueRange = new Basics.RangeScalar(0d, 100d);
            un_Tolerance.LabelText = "tolerance";
            un_Tolerance.SizeAutoAdapt = true;
            un_Tolerance.LabelCounterControl = ca_ButtonsTolerance;
            // The button array keeps its own height instead of taking the label height.
            un_Tolerance.BaseControlLabelled.LabelCounterWinCtrl_AssignLabelHeight = false;

            un_ToleranceReference = new UnitNumberWinCtrl();
            un_ToleranceReference.LabelText = "reference";
            un_ToleranceReference.SizeAutoAdapt = true;

            un_ReferenceMappingRangeMin = new UnitNumberWinCtrl();
            un_ReferenceMappingRangeMin.UnitId = BitmapComparerParameter.ReferenceMappingRangeRelativeUnitId;
            // Starts as the relative range 0 to 1; UpdateDataFromParameter switches unit and range
            // to the reference unit and Zero2PosInf when the range is absolute.
            un_ReferenceMappingRangeMin.ValueRange = new Basics.RangeScalar(0d, 1d);
            un_ReferenceMappingRangeMin.LabelText = "min threshold";
            un_ReferenceMappingRangeMin.SizeAutoAdapt = true;
            un_ReferenceMappingRangeMin.LabelCounterControl = ca_ButtonsReferenceMappingRangeMin;
            un_ReferenceMappingRangeMin.BaseControlLabelled.LabelCounterWinCtrl_AssignLabelHeight = false;

            un_ReferenceMappingRangeMax = new UnitNumberWinCtrl();
            // Max always mirrors min's unit and range; UpdateDataFromParameter reassigns both
            // together.
            un_ReferenceMappingRangeMax.UnitId = un_ReferenceMappingRangeMin.UnitId;
            un_ReferenceMappingRangeMax.ValueRange = un_ReferenceMappingRangeMin.ValueRange;
            un_ReferenceMappingRangeMax.SizeAutoAdapt = true;
            un_ReferenceMappingRangeMax.LabelText = "max threshold";
            un_ReferenceMappingRangeMax.SizeAutoAdapt = true;
            // A bool Tag drives visibility in UpdateControl: false parks the field out of sight,
            // true lets it join the layout.
            un_ReferenceMappingRangeMax.Tag = ShowReferenceMappingRangeRelativeMax;

            // Controls
            Controls_Add(un_Tolerance);
            // The reference field is always added; UpdateControl hides it unless the tolerance
            // mode needs it.
            Controls_Add(un_ToleranceReference);
            Controls_Add(un_ReferenceMappingRangeMin);
            Controls_Add(un_ReferenceMappingRangeMax);

            // Context menus
            bt_ToleranceMode.ContextMenuStrip = ContextMenuStripNew(bt_ToleranceMode_ContextMenuStrip_Opening);
            // All four fields share one opening handler that adds the show-maximum-threshold item
            // to their menus.
            un_ReferenceMappingRangeMin.ContextMenuStrip_Opening += un_XXX_ContextMenuStrip_Opening;
            un_ReferenceMappingRangeMax.ContextMenuStrip_Opening += un_XXX_ContextMenuStrip_Opening;
            un_Tolerance.ContextMenuStrip_Opening += un_XXX_ContextMenuStrip_Opening;
            un_ToleranceReference.ContextMenuStrip_Opening += un_XXX_ContextMenuStrip_Opening;

            // Events
            Load += UpdateControl;
            SizeChanged += UpdateControl;
            // UpdateDataFromParameter does nothing while Parent is null, so controls are first
            // filled once a parent is set.
            ParentChanged += this_ParentChanged;
            // Entering a tolerance or reference value pushes all control values into a new
            // parameter.
            un_Tolerance.ValueEntered += UpdateDataToParameter;
            un_ToleranceReference.ValueEntered += UpdateDataToParameter;
            // Threshold fields use a handler that also reads the result back and refreshes the
            // range tooltips.
            un_ReferenceMappingRangeMin.ValueEntered += un_ReferenceMappingRange_ValueEntered;
            un_ReferenceMappingRangeMax.ValueEntered += un_ReferenceMappingRange_ValueEntered;

            bt_Absolute.StateChanged += bt_Absolute_StateChanged;
            bt_ReferenceMappingRangeCutoffValue.StateChanged += bt_ReferenceMappingRangeCutoffValue_StateChanged;
            bt_ReferenceMappingRangeIsAbsolute.StateChanged += bt_ReferenceMappingRangeIsAbsolute_StateChanged;

            // The menu is shown at the mouse position shifted by ContextMenuStripOffset; its items
            // are built in the Opening handler.
            bt_ToleranceMode.Click += (ss, ee) =>
                bt_ToleranceMode.ContextMenuStrip.Show(System.Windows.Forms.Control.MousePosition.Add(ContextMenuStripOffset));
            // Any button size change resizes both button arrays.
            bt_ToleranceMode.SizeChanged += bt_UpdateControl;
            bt_Absolute.SizeChanged += bt_UpdateControl;
            bt_ReferenceMappingRangeIsAbsolute.SizeChanged += bt_UpdateControl;
            bt_ReferenceMappingRangeCutoffValue.SizeChanged += bt_UpdateControl;
            // Subscribes to the owner of the initial parameter, so a parameter replaced at the
            // owner is pulled into this control.
            if (Parameter.Owner != null)
                Parameter.Owner.ParameterChanged += Owner_ParameterChanged;

            // Tool tips
            un_Tolerance.BaseControlLabelled.ToolTip_Caption = "Relative tolerance to pass test,\ni.e. points with relative deviations below this bound will contribute to the passing rate.";
            un_ToleranceReference.BaseControlLabelled.ToolTip_Caption = "Reference value to convert relative tolerance into absolute tolerance limit.";
            un_ReferenceMappingRangeMax.BaseControlLabelled.ToolTip_Caption = "Points with values above this limit will be ignored.\nLimit value is relative to the full value range.";
            // All fields and buttons exist now, so the range tooltips can be built.
            bt_ReferenceMappingRangeIsAbsolute_Update();

            // Update controls
            UpdateDataFromParameter();
        }
        /// <summary>
        /// The reference field is shown only in RelativeToUserDefined mode; layout and the
        /// Parameter setter both use this test.
        /// </summary>
        private bool ToleranceReference_Shown(BitmapComparerToleranceModes ToleranceMode) =>
            ToleranceMode == BitmapComparerToleranceModes.RelativeToUserDefined;
        /// <summary>
        /// Computes one common width for the number fields, then places them left to right and
        /// wraps to a new row when the next one would pass the client width. Finally it sizes this
        /// control to the widest row and the lowest bottom, depending on the auto-adapt flags.
        /// </summary>
        private void UpdateControl()
        {
            if (UpdateControlActive) return;
            UpdateControlActive = true;
            SuspendLayout();
            try
            {
                bool HaveToleranceReference = ToleranceReference_Shown(Parameter_.ToleranceMode);

                // Update button sizes
                bt_UpdateControl();

                // Assign control sizes and locations
                Point PointOutOfSight = new Point(ClientRectangle.Right + 10, 0);
                int Top = ClientRectangle.Top, Bottom = ClientRectangle.Top, Left = ClientRectangle.Left, Right = ClientRectangle.Left;
                // Starts from the child count and subtracts one for each hidden field. Example:
                // four children, reference hidden, max threshold hidden gives 4 - 1 - 1 = 2.
                int CountUnitNumberControls = Math.Max(1, Controls.Count) + (HaveToleranceReference ? 0 : -1) + (ShowReferenceMappingRangeRelativeMax ? 0 : -1);

                // The minimum width is the measured width of a sample number in the label font,
                // and the maximum is 2.1 times that. Example: with minimum 60, maximum 126, client
                // width 400, dX 5 and two fields, (400 - 5) / 2 = 197 is clamped to 126.
                int UnitNumberControlWidthMin = BaseControl.Graphics.MeasureString("1.2345E00", un_Tolerance.FontLabel).Width.ToIntMax();
                int UnitNumberControlWidthMax = (int)(UnitNumberControlWidthMin * 2.1f);
                int UnitNumberControlWidth = Math.Max(UnitNumberControlWidthMin,
                                                      Math.Min(UnitNumberControlWidthMax,
                                                      (ClientRectangle.Width - (CountUnitNumberControls - 1) * dX) / CountUnitNumberControls));
                // A positive UnitNumberWinCtrlWidth overrides the computed width.
                int UnitNumberControlWidthForced = UnitNumberWinCtrlWidth;
                if (UnitNumberControlWidthForced > 0)
                    UnitNumberControlWidth = UnitNumberControlWidthForced;

                un_Tolerance.Width = UnitNumberControlWidth;
                un_Tolerance.Location = ClientRectangle.TopLeft();
                Top = un_Tolerance.Top;
                Bottom = un_Tolerance.Bottom;
                Right = un_Tolerance.Right;
                // Size applied to any non-number control met in the loop below.
                Size SubsequentHalfSize = new Size(UnitNumberControlWidth, un_Tolerance.Height);

                if (HaveToleranceReference)
                {
                    un_ToleranceReference.Width = UnitNumberControlWidth;
                    un_ToleranceReference.Location = new Point(Right + dX, Top);
                    Bottom = Math.Max(Bottom, un_ToleranceReference.Bottom);
                    Right = un_ToleranceReference.Right;
                }
                else
                    un_ToleranceReference.Location = PointOutOfSight;

                // Starts at 2 because the tolerance and reference fields are handled above.
                for (int t = 2; t < Controls.Count; t++)
                {
                    if (Controls[t] is UnitNumberWinCtrl)
                        Controls[t].Width = UnitNumberControlWidth;
                    else
                        Controls[t].Size = SubsequentHalfSize;

                    // Only a bool Tag of false hides; a missing Tag, another type or true keeps
                    // the control in the layout.
                    if (Controls[t].Tag is bool && !(bool)Controls[t].Tag)
                        Controls[t].Location = PointOutOfSight;
                    else
                    {
                        // Wrapping: the next row starts dY below the lowest bottom so far. Left
                        // keeps the largest right edge seen, and Right is reset so that Right + dX
                        // equals ClientRectangle.Left.
                        if (ClientRectangle.Width < Right + dX + Controls[t].Width)
                        {
                            Top = Bottom + dY;
                            Left = Math.Max(Left, Right);
                            Right = ClientRectangle.Left - dX;
                        }
                        Controls[t].Location = new Point(Right + dX, Top);
                        Bottom = Math.Max(Bottom, Controls[t].Bottom);
                        Right = Controls[t].Right;
                    }
                }
                // Publishes the width actually used.
                UnitNumberWinCtrlWidthAssigned = UnitNumberControlWidth;
                // Left becomes the right edge of the widest row. SizeAutoAdapt then sets width and
                // height from Left and Bottom; otherwise only height or only width follows its own
                // flag.
                Left = Math.Max(Left, Right);

                // Resize control
                if (SizeAutoAdapt)
                    Size = new Size(Left - ClientRectangle.Left, Bottom - ClientRectangle.Top);
                else if (HeightAutoAdapt)
                    Height = Bottom - ClientRectangle.Top;
                else if (WidthAutoAdapt)
                    Width = Left - ClientRectangle.Left;
            }
            catch (Exception Exc)
            {
                // Layout errors are reported; the finally block still clears the guard and resumes
                // layout.
                ExceptionRequest("BitmapComparerParameterAbsoluteWinCtrl.UpdateControl: Exception assigning controls size and locations.", Exc);
                return;
            }
            finally
            {
                UpdateControlActive = false;
                ResumeLayout();
            }
        }
        private void UpdateControl(object sender, EventArgs args) => UpdateControl();
        /// <summary>
        /// A button is a square whose side is the larger of the tolerance label height and the s24
        /// icon size, grown by ButtonImagePadding. Each array is that width times its button count,
        /// which is two for both arrays.
        /// </summary>
        private void bt_UpdateControl()
        {
            int MenuItemHeight = un_Tolerance.BaseControlLabelled.LabelHeight(un_Tolerance.Label.Text);
            int ButtonSize1 = Math.Max(MenuItemHeight, IconSize.s24.ToInt());
            Size ButtonSize = new Size(ButtonSize1, ButtonSize1).Inflate(ButtonImagePadding);
            ca_ButtonsTolerance.Size = new Size(ButtonSize.Width * ca_ButtonsTolerance.ClientControls.Length, ButtonSize.Height);
            ca_ButtonsReferenceMappingRangeMin.Size = new Size(ButtonSize.Width * ca_ButtonsReferenceMappingRangeMin.ClientControls.Length, ButtonSize.Height);
        }
        private void bt_UpdateControl(object sender, EventArgs args) => bt_UpdateControl();

        /// <summary>
        /// Setting a new parameter forwards it to the owner, converts it to the absolute type,
        /// moves the DataModified subscription and refreshes the controls. Layout reruns only when
        /// the reference field's visibility changes, and ParameterChanged is raised at the end.
        /// </summary>
        public override BitmapComparerParameter Parameter
        {
            get { return Parameter_; }
            set
            {
                // Assigning the same instance, or assigning during an assignment, is ignored. If
                // the owner reacts to the forwarded value by raising ParameterChanged, the nested
                // assignment from Owner_ParameterChanged ends here.
                if (ParameterActive || value == Parameter_)
                    return;
                ParameterActive = true;
                try
                {
                    // Unsubscribe
                    if (Parameter_ != null)
                        Parameter_.DataModified -= Parameter_DataModified;

                    // Preset variables for comparison
                    bool HaveToleranceReference = Parameter_ != null ? ToleranceReference_Shown(Parameter_.ToleranceMode) : false;

                    // Set reference
                    if (Parameter_.Owner != null)
                        Parameter_.Owner.Parameter = value;

                    // Cast parameter into correct type
                    if (value is BitmapComparerParameterAbsolute)
                        Parameter_ = value as BitmapComparerParameterAbsolute;
                    else if (value != null)
                        Parameter_ = new BitmapComparerParameterAbsolute(value);
                    else
                        Parameter_ = new BitmapComparerParameterAbsolute();

                    // Subscribe
                    if (Parameter_ != null)
                        Parameter_.DataModified += Parameter_DataModified;

                    // Update control
                    UpdateDataFromParameter();

                    // Update control size if need be
                    if (HaveToleranceReference != ToleranceReference_Shown(Parameter_.ToleranceMode))
                        UpdateControl();

                    // Call event
                    if (ParameterChanged != null)
                        ParameterChanged(this, new EventArgs());
                }
                catch (Exception Exc)
                {
                    // On failure the exception is reported and ParameterChanged is not raised;
                    // ParameterActive is still cleared.
                    ExceptionRequest("BitmapComparerParameterAbsoluteWinCtrl.Parameter.set: Exception assigning parameter = " + value + ".", Exc);
                    return;
                }
                finally
                {
                    // Cleared in finally so a failed assignment does not block later ones.
                    ParameterActive = false;
                }
            }
        }
        /// <summary>
        /// Raised after each successful parameter replacement, whether from outside, from the owner
        /// or from the controls.
        /// </summary>
        public override event EventHandler ParameterChanged;

        /// <summary>
        /// Comes from the parameter when there is one, otherwise from the last value set.
        /// </summary>
        public bool ShowReferenceMappingRangeRelativeMax
        {
            // The setter mirrors the flag into the max field's Tag and reruns the layout, which
            // shows or parks that field.
            get => Parameter_ != null ?
                         Parameter_.ShowReferenceMappingRangeRelativeMax :
                         ShowReferenceMappingRangeRelativeMaxLastKnown;
            set
            {
                if (ShowReferenceMappingRangeRelativeMaxActive)
                    return;
                ShowReferenceMappingRangeRelativeMaxActive = true;
                try
                {
                    // Returns only when both the effective value and the last known value already
                    // match, so LastKnown is always kept in step.
                    if (ShowReferenceMappingRangeRelativeMax == value &&
                        ShowReferenceMappingRangeRelativeMaxLastKnown == value)
                        return;
                    ShowReferenceMappingRangeRelativeMaxLastKnown = value;
                    if (Parameter_ != null)
                        Parameter_.ShowReferenceMappingRangeRelativeMax = value;
                    // The Tag must change before relayout, because UpdateControl reads it to hide
                    // or show the max field.
                    un_ReferenceMappingRangeMax.Tag = ShowReferenceMappingRangeRelativeMax;
                    InvokeSmart(UpdateControl);
                }
                finally { ShowReferenceMappingRangeRelativeMaxActive = false; }
            }
        }

        /// <summary>
        /// Copies parameter values into fields and button states, then rebuilds the button icons
        /// and tooltips. For the thresholds, unit and value range are switched to absolute or
        /// relative before the values are set, so each value lands in the matching unit and range.
        /// </summary>
        public override void UpdateDataFromParameter()
        {
            // Prevent double activation
            if (UpdateDataFromToParameterActive || Parent == null)
                return;
            UpdateDataFromToParameterActive = true;
            try
            {
                // Presets variables
                bool RefMapIsAbsolute = Parameter_.ReferenceMappingRangeIsAbsolute;

                // Update data
                un_Tolerance.Value = Parameter_.Tolerance;
                // Parameter and Parameter_ return the same object here.
                un_ToleranceReference.UnitId = Parameter.ToleranceReferenceUnitId;
                un_ToleranceReference.Value = Parameter_.ToleranceReference;
                bt_Absolute.State = Parameter_.Absolute;
                bt_ReferenceMappingRangeIsAbsolute.State = RefMapIsAbsolute;
                bt_ReferenceMappingRangeCutoffValue.State = Parameter_.ReferenceMappingRangeCutoffValue;

                un_ReferenceMappingRangeMin.UnitId = RefMapIsAbsolute ? Parameter_.ToleranceReferenceUnitId : BitmapComparerParameter.ReferenceMappingRangeRelativeUnitId;
                un_ReferenceMappingRangeMin.ValueRange = RefMapIsAbsolute ? RangeScalar.Zero2PosInf : RangeScalar.Zero2One;
                un_ReferenceMappingRangeMax.UnitId = un_ReferenceMappingRangeMin.UnitId;
                un_ReferenceMappingRangeMax.ValueRange = un_ReferenceMappingRangeMin.ValueRange;
                un_ReferenceMappingRangeMax.Tag = ShowReferenceMappingRangeRelativeMax;
                // Shows the absolute or the relative stored range, depending on the parameter's
                // flag.
                IRangeScalar Rng = RefMapIsAbsolute ? Parameter_.ReferenceMappingRangeAbsolute : Parameter_.ReferenceMappingRangeRelative;
                un_ReferenceMappingRangeMin.Value = Rng.Min;
                un_ReferenceMappingRangeMax.Value = Rng.Max;
                bt_ReferenceMappingRangeIsAbsolute.State = Parameter_.ReferenceMappingRangeIsAbsolute;

                // Icons and tooltips are built from the button states just assigned, so they must
                // follow the assignments above.
                bt_ToleranceMode_Update();
                bt_Absolute_Update();
                bt_ReferenceMappingRangeIsAbsolute_Update();
            }
            finally
            {
                UpdateDataFromToParameterActive = false;
            }
        }
        private void UpdateDataFromParameter(object ss, EventArgs ee) => UpdateDataFromParameter();
        /// <summary>
        /// Builds a clone of the parameter filled from the controls and assigns it through the
        /// Parameter setter. Convert is true when the absolute-range toggle differs from the
        /// clone's flag. In that case the threshold fields still hold values of the old mode, so
        /// they are not written and the clone keeps its stored ranges.
        /// </summary>
        private void UpdateDataToParameter()
        {
            if (UpdateDataFromToParameterActive)
                return;
            UpdateDataFromToParameterActive = true;
            try
            {
                // Presets variables
                bool RefMapIsAbsolute = bt_ReferenceMappingRangeIsAbsolute.State;
                BitmapComparerParameterAbsolute NewParameter = Parameter_.CloneSmart();
                bool Convert = RefMapIsAbsolute != NewParameter.ReferenceMappingRangeIsAbsolute;

                // Update data
                NewParameter.Tolerance = un_Tolerance.Value;
                NewParameter.ToleranceReference = un_ToleranceReference.Value;
                NewParameter.Absolute = bt_Absolute.State;
                NewParameter.ReferenceMappingRangeCutoffValue = bt_ReferenceMappingRangeCutoffValue.State;
                NewParameter.ReferenceMappingRangeIsAbsolute = RefMapIsAbsolute;
                // The tolerance mode comes from the button Tag, which the mode menu or
                // bt_ToleranceMode_Update sets.
                if (bt_ToleranceMode.Tag is BitmapComparerToleranceModes)
                    NewParameter.ToleranceMode = (BitmapComparerToleranceModes)bt_ToleranceMode.Tag;
                // Owner is carried over to the clone.
                NewParameter.Owner = Parameter.Owner;
                if (!Convert)
                {
                    if (RefMapIsAbsolute)
                    {
                        // A NaN field keeps the existing bound. Example: min NaN, max 0.8 and a
                        // stored relative range of 0.1 to 0.9 give a new range of 0.1 to 0.8.
                        NewParameter.ReferenceMappingRangeAbsolute = new RangeScalar(double.IsNaN(un_ReferenceMappingRangeMin.Value) ? NewParameter.ReferenceMappingRangeAbsolute.Min : un_ReferenceMappingRangeMin.Value,
                                                                                     double.IsNaN(un_ReferenceMappingRangeMax.Value) ? NewParameter.ReferenceMappingRangeAbsolute.Max : un_ReferenceMappingRangeMax.Value);
                    }
                    else
                    {
                        NewParameter.ReferenceMappingRangeRelative = new RangeScalar(double.IsNaN(un_ReferenceMappingRangeMin.Value) ? NewParameter.ReferenceMappingRangeRelative.Min : un_ReferenceMappingRangeMin.Value,
                                                                                     double.IsNaN(un_ReferenceMappingRangeMax.Value) ? NewParameter.ReferenceMappingRangeRelative.Max : un_ReferenceMappingRangeMax.Value);
                    }
                }

                // Assign
                UpdateDataFromToParameterActive = false;
                // The guard was cleared just before this, so the setter's UpdateDataFromParameter
                // can refresh the controls from the new parameter.
                Parameter = NewParameter;
            }
            finally
            {
                UpdateDataFromToParameterActive = false;
            }
        }
        private void UpdateDataToParameter(object ss, EventArgs ee) => UpdateDataToParameter();

        /// <summary>
        /// Falls back to enum value 0 when there is no parameter. Icon, tooltip and Tag are set
        /// through InvokeSmart, and UpdateDataToParameter later reads that Tag.
        /// </summary>
        private void bt_ToleranceMode_Update()
        {
            BitmapComparerToleranceModes SelectedToleranceMode = (BitmapComparerToleranceModes)(Parameter_ != null ? (int)Parameter_.ToleranceMode : 0);
            Image ic = SelectedToleranceMode.ToIcon().ToBitmap(ComboBoxItemIconSize);
            string ToolTipText = "Tolerance mode\nClick to select mode.\n\nSelected: " + SelectedToleranceMode.DisplayName().CapitalizeFirst();
            InvokeSmart((ss, ee) =>
            {
                bt_ToleranceMode.ToolTip_Caption = ToolTipText;
                bt_ToleranceMode.Image = ic;
                bt_ToleranceMode.Tag = SelectedToleranceMode;
            });
        }
        /// <summary>
        /// Icon and tooltip follow the button's current State, not the parameter.
        /// </summary>
        private void bt_Absolute_Update()
        {
            bool Absolute = bt_Absolute.State;
            Image ic = (Absolute ?
                            Resources.Icons.PreDef.AbsoluteBlue :
                            Resources.Icons.PreDef.PlusMinusBlue).ToBitmap(ComboBoxItemIconSize);
            string ToolTipText = "Toggle between signed and absolute values\nClick to change setting.\n\nSelected: " +
                                 (Absolute ? "absolute values" :
                                             "signed values").CapitalizeFirst();
            InvokeSmart((ss, ee) =>
            {
                bt_Absolute.ToolTip_Caption = ToolTipText;
                bt_Absolute.Image = ic;
                bt_Absolute.Tag = Absolute;
            });
        }
        /// <summary>
        /// Also refreshes the threshold tooltips, because they show the cutoff status.
        /// </summary>
        private void bt_ReferenceMappingRangeCutoffValue_Update()
        {
            bool ReferenceMappingRangeCutoffValue = bt_ReferenceMappingRangeCutoffValue.State;
            Image ic = (ReferenceMappingRangeCutoffValue ?
                            Resources.Icons.PreDef.LevelingOff :
                            Resources.Icons.PreDef.LevelingNone).ToBitmap(ComboBoxItemIconSize);
            string ToolTipText = "Toggle whether out of range values are cut off\nClick to change setting.\n\nSelected: " +
                                 (ReferenceMappingRangeCutoffValue ? "cut off values" :
                                                                     "ignore out of range conditon").CapitalizeFirst();
            InvokeSmart((ss, ee) =>
            {
                bt_ReferenceMappingRangeCutoffValue.ToolTip_Caption = ToolTipText;
                bt_ReferenceMappingRangeCutoffValue.Image = ic;
                bt_ReferenceMappingRangeCutoffValue.Tag = ReferenceMappingRangeCutoffValue;
            });
            bt_ReferenceMappingRangeIsAbsolute_Update();
        }
        /// <summary>
        /// The null checks cover calls made during construction, before the threshold fields exist.
        /// </summary>
        private void bt_ReferenceMappingRangeIsAbsolute_Update()
        {
            if (un_ReferenceMappingRangeMin == null ||
                un_ReferenceMappingRangeMax == null ||
                bt_ReferenceMappingRangeCutoffValue == null ||
                bt_ReferenceMappingRangeIsAbsolute == null)
                return;
            bool ReferenceMappingRangeCutoffValue = bt_ReferenceMappingRangeCutoffValue.State;
            bool ReferenceMappingRangeIsAbsolute = bt_ReferenceMappingRangeIsAbsolute.State;
            Image ic = (ReferenceMappingRangeIsAbsolute ?
                            Resources.Icons.PreDef.RangeAbsolute :
                            Resources.Icons.PreDef.RangeRelative).ToBitmap(ComboBoxItemIconSize);
            IRangeScalar ReferenceMappingRange = ReferenceMappingRangeIsAbsolute ?
                            new RangeScalar(un_ReferenceMappingRangeMin.Value, un_ReferenceMappingRangeMax.Value) :
                            new RangeScalar(un_ReferenceMappingRangeMin.Value, un_ReferenceMappingRangeMax.Value);
            // Both range tooltips format the range with the standard unit cast of the min field's
            // unit.
            IUnitCast uc_ReferenceMapping = UnitSystem[un_ReferenceMappingRangeMin.UnitId].Standard;
            InvokeSmart((ss, ee) =>
            {
                bt_ReferenceMappingRangeIsAbsolute.ToolTip_Caption = "Toggle between relative and absolute range value\nClick to change setting.\n\nSelected: " +
                                (ReferenceMappingRangeIsAbsolute ? "absolute range" :
                                                                   "relative range").CapitalizeFirst();
                bt_ReferenceMappingRangeIsAbsolute.Image = ic;
                bt_ReferenceMappingRangeIsAbsolute.Tag = ReferenceMappingRangeIsAbsolute;
                un_ReferenceMappingRangeMin.BaseControlLabelled.ToolTip_Caption = "Points with values below this limit will be ignored.\nLimit value is " +
                                (ReferenceMappingRangeIsAbsolute ? "absolute" : "relative to the full value range") +
                                ".\nStatus: " +
                                (ReferenceMappingRangeCutoffValue ? "Active" : "Turned Off") +
                                "\nSelected range: " +
                                RangeScalar.ToStringConverter(ReferenceMappingRange, uc_ReferenceMapping);
                un_ReferenceMappingRangeMax.BaseControlLabelled.ToolTip_Caption = "Points with values above this limit will be ignored.\nLimit value is " +
                                (ReferenceMappingRangeIsAbsolute ? "absolute" : "relative to the full value range") +
                                ".\nStatus: " +
                                (ReferenceMappingRangeCutoffValue ? "Active" : "Turned Off") +
                                "\nSelected range: " +
                                RangeScalar.ToStringConverter(ReferenceMappingRange, uc_ReferenceMapping);
            });
        }

        /// <summary>
        /// Adds one menu item per tolerance mode and checks the current one. Clicking an item
        /// stores the mode in the button Tag, pushes it into a new parameter and refreshes the
        /// button. Returns how many items were added.
        /// </summary>
        public int AddMenuItem_ToleranceMode(ToolStripItemCollection tsic, int pos)
        {
            int ItemCountBefore = tsic.Count;
            pos = Math.Max(0, Math.Min(ItemCountBefore, pos));

            // Menu items
            (Enum.GetValues(typeof(BitmapComparerToleranceModes)) as BitmapComparerToleranceModes[]).Convert(bctmx =>
            ToolStripMenuItemNew(bctmx.ToIcon().ToBitmap(ToolStripMenuItemIconSize),
                                 bctmx.DisplayName(),
                                 (ss, ee) =>
                                 {
                                     bt_ToleranceMode.Tag = bctmx;
                                     UpdateDataToParameter();
                                     bt_ToleranceMode_Update();
                                 },
                                 Parameter_.ToleranceMode == bctmx,
                                 true,
                                 bctmx.Description())).AddTo(tsic);

            return tsic.Count - ItemCountBefore;
        }
        /// <summary>
        /// Inserts a checked toggle for the max threshold at pos, clamped to 0 through the item
        /// count; example: pos 7 with 3 items inserts at 3. Returns the number of items added.
        /// </summary>
        public int AddMenuItem_Threshold(ToolStripItemCollection tsic, int pos)
        {
            int ItemCountBefore = tsic.Count;
            pos = Math.Max(0, Math.Min(ItemCountBefore, pos));

            tsic.Insert(pos++, ToolStripMenuItemNew(Resources.Icons.PreDef.Max.ToBitmap(ToolStripBarIconSize), "Show maximum threshold",
                                                    (ss, ee) => { ShowReferenceMappingRangeRelativeMax = !ShowReferenceMappingRangeRelativeMax; },
                                                    ShowReferenceMappingRangeRelativeMax,
                                                    true,
                                                    "Flag indicating whether maximum threshold to calculate comparison is shown."));
            return tsic.Count - ItemCountBefore;
        }
        /// <summary>
        /// Items are rebuilt on every opening, so the checked mode always matches the parameter; an
        /// empty menu is cancelled.
        /// </summary>
        private void bt_ToleranceMode_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Clear items
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            tsic.Clear();

            // Tolerance mode items
            AddMenuItem_ToleranceMode(tsic, 0);

            // Apply changes
            e.Cancel = tsic.Count == 0;
        }
        /// <summary>
        /// Inserts the threshold item just after the position returned by
        /// SeparatorIndexFromBottom(1) in the field's existing menu.
        /// </summary>
        private void un_XXX_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Allocate
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;

            // Current position
            int pos = tsic.SeparatorIndexFromBottom(1) + 1;

            // Add threshold item
            pos += AddMenuItem_Threshold(tsic, pos);

            // Apply changes
            e.Cancel = tsic.Count == 0;
        }
        /// <summary>
        /// Pulls the owner's current parameter through the setter, then refreshes the controls.
        /// </summary>
        private void Owner_ParameterChanged(object sender, EventArgs e)
        {
            if (Parameter == null || Parameter.Owner == null)
                return;
            Parameter = Parameter.Owner.Parameter;
            InvokeSmart(UpdateDataFromParameter);
        }
        /// <summary>
        /// Ignored while this control is itself writing or reading the parameter, so its own writes
        /// do not trigger a refresh.
        /// </summary>
        private void Parameter_DataModified(object sender, EventArgs e)
        {
            if (UpdateDataFromToParameterActive)
                return;
            InvokeSmart(UpdateDataFromParameter);
        }
        /// <summary>
        /// First point at which UpdateDataFromParameter can fill the controls, since it needs a
        /// parent.
        /// </summary>
        private void this_ParentChanged(object sender, EventArgs e) => UpdateDataFromParameter();
        /// <summary>
        /// The new state is pushed first, then the icon is rebuilt from it.
        /// </summary>
        private void bt_Absolute_StateChanged(Object sender, EventArgs e) { UpdateDataToParameter(); bt_Absolute_Update(); }
        private void bt_ReferenceMappingRangeIsAbsolute_StateChanged(Object sender, EventArgs e)
        {
            // The new mode is first written through the clone, so the conversion branch keeps the
            // old-mode field values out of the newly selected range. The flag is then set on the
            // current parameter as well.
            UpdateDataToParameter();
            Parameter.ReferenceMappingRangeIsAbsolute = bt_ReferenceMappingRangeIsAbsolute.State;
        }
        /// <summary>
        /// The cutoff flag is written onto the current parameter and then through a clone; the icon
        /// and tooltips follow.
        /// </summary>
        private void bt_ReferenceMappingRangeCutoffValue_StateChanged(Object sender, EventArgs e)
        {
            bool ReferenceMappingRangeCutoffValue = bt_ReferenceMappingRangeCutoffValue.State;
            bt_ReferenceMappingRangeCutoffValue.Tag = ReferenceMappingRangeCutoffValue;
            Parameter.ReferenceMappingRangeCutoffValue = ReferenceMappingRangeCutoffValue;
            UpdateDataToParameter();
            bt_ReferenceMappingRangeCutoffValue_Update();
        }
        /// <summary>
        /// After pushing, the fields are reloaded from the new parameter and the range tooltips are
        /// rebuilt from the loaded values.
        /// </summary>
        private void un_ReferenceMappingRange_ValueEntered(object sender, EventArgs e)
        {
            UpdateDataToParameter(); UpdateDataFromParameter(); bt_ReferenceMappingRangeIsAbsolute_Update();
        }
    }
}
