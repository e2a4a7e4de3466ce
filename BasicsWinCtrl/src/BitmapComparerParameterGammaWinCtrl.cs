/*
 * Provides a Windows Forms editor for a BitmapComparerParameterGamma, with number fields for
 * tolerance, tolerance reference, distance, minimum and maximum threshold and default value, plus
 * buttons for tolerance mode, gamma mode, cutoff and absolute/relative range. When a value is
 * entered, UpdateDataToParameter clones the parameter, copies every field and button Tag into the
 * clone and assigns it through the Parameter setter; that setter wraps the value, passes it to the
 * owner and raises ParameterChanged. In the other direction, DataModified, owner changes and
 * ParentChanged call UpdateDataFromParameter, which fills the fields and button states. Button
 * Tags carry the selected modes from the menu handlers into the write-back. Boolean guard flags
 * keep these mutually triggering calls from re-entering. UpdateControl lays the fields out in
 * wrapping rows and hides fields by moving them past the right edge.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using Basics;
using Resources;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Holds one BitmapComparerParameterGamma in Parameter_ and replaces it with a new instance on
    /// each edit instead of changing field values in place.
    /// </summary>
    public class BitmapComparerParameterGammaWinCtrl : BitmapComparerParameterBaseWinCtrl
    {
        /// <summary>
        /// Starting default-value ranges for each gamma mode: normalized 0..10, distance 0..1000
        /// and angle 0..90.
        /// </summary>
        static IRangeScalar DefaultValueRangeGammaNormDefault = new RangeScalar (0,10);
        static IRangeScalar DefaultValueRangeGammaDefault = new RangeScalar (0,1000);
        static IRangeScalar DefaultValueRangeAngleDefault = new RangeScalar (0,90);

        /// <summary>
        /// Default value and range remembered per gamma mode. AssignGammaMode saves the outgoing
        /// mode's pair here and restores the incoming mode's pair, so switching away and back
        /// returns a mode's last default. Initial defaults are 10 (normalized), 1 (distance) and 90
        /// (angle).
        /// </summary>
        double DefaultValueGammaNorm = 10;
        double DefaultValueGamma = 1;
        double DefaultValueAngle = 90;
        IRangeScalar DefaultValueRangeGammaNorm = DefaultValueRangeGammaNormDefault;
        IRangeScalar DefaultValueRangeGamma = DefaultValueRangeGammaDefault;
        IRangeScalar DefaultValueRangeAngle = DefaultValueRangeAngleDefault;

        UnitNumberWinCtrl un_Tolerance;
        ButtonWinCtrl bt_ToleranceMode;
        ButtonWinCtrl bt_GammaMode;
        UnitNumberWinCtrl un_ToleranceReference;
        UnitNumberWinCtrl un_ReferenceMappingRangeMin;
        UnitNumberWinCtrl un_ReferenceMappingRangeMax;
        UnitNumberWinCtrl un_Distance;
        UnitNumberWinCtrl un_DefaultValue;
        ButtonWinCtrl bt_ReferenceMappingRangeIsAbsolute;
        ButtonWinCtrl bt_ReferenceMappingRangeCutoffValue;
        /// <summary>
        /// Holds the cutoff and absolute/relative buttons side by side in the label area of the
        /// minimum threshold field. bt_UpdateControl sizes it to one button width per contained
        /// control.
        /// </summary>
        ControlArrayWinCtrl ca_ButtonsReferenceMappingRangeMin;

        /// <summary>
        /// Re-entrancy guards. Each is set while its method runs, so events fired from inside that
        /// method (size changes, owner notifications, DataModified) do not start the same method
        /// again.
        /// </summary>
        bool UpdateControlActive = false;
        bool ParameterActive = false;

        BitmapComparerParameterGamma Parameter_ = null;

        /// <summary>
        /// Value returned by ShowReferenceMappingRangeRelativeMax while Parameter_ is null. It is
        /// also kept in step by that property's setter.
        /// </summary>
        bool ShowReferenceMappingRangeRelativeMaxLastKnown = false;
        bool ShowReferenceMappingRangeRelativeMaxActive = false;
        bool AssignGammaMode_Active = false;
        bool UpdateDataToParameterActive = false;

        /// <summary>
        /// Creates the buttons before the number fields because the fields take the buttons as
        /// label counter controls. It wires the events, and it refreshes the absolute/relative
        /// button only at the end, once all four controls it reads exist.
        /// </summary>
        public BitmapComparerParameterGammaWinCtrl(BitmapComparerParameterGamma Parameter)
        {
            Parameter_ = Parameter;
            Parameter_.DataModified += Parameter_DataModified;

            bt_ToleranceMode = new ButtonWinCtrl();
            bt_ToleranceMode.ImagePadding = ButtonImagePadding;
            bt_ToleranceMode.PushButtonMode = true;
            // Reads Parameter_, so it must run after Parameter_ has been assigned above.
            bt_ToleranceMode_Update();

            bt_ReferenceMappingRangeCutoffValue = new ButtonWinCtrl();
            bt_ReferenceMappingRangeCutoffValue.ImagePadding = ButtonImagePadding;
            bt_ReferenceMappingRangeCutoffValue.PushButtonMode = false;
            bt_ReferenceMappingRangeCutoffValue.SizeAutoAdapt = true;
            bt_ReferenceMappingRangeCutoffValue_Update();

            bt_GammaMode = new ButtonWinCtrl();
            bt_GammaMode.ImagePadding = ButtonImagePadding;
            bt_GammaMode.PushButtonMode = false;
            // The Tag holds the selected gamma mode. UpdateDataToParameter copies it into the
            // parameter, and the gamma-mode menu uses it to check the current entry.
            bt_GammaMode.Tag = Parameter.GammaMode;
            bt_GammaMode_Update();

            bt_ReferenceMappingRangeIsAbsolute = new ButtonWinCtrl();
            bt_ReferenceMappingRangeIsAbsolute.ImagePadding = ButtonImagePadding;
            bt_ReferenceMappingRangeIsAbsolute.PushButtonMode = false;
            bt_ReferenceMappingRangeIsAbsolute.SizeAutoAdapt = true;

            // The cutoff button comes first, so it sits left of the absolute/relative button.
            ca_ButtonsReferenceMappingRangeMin = new ControlArrayWinCtrl(Orientation.Horizontal,
                     bt_ReferenceMappingRangeCutoffValue, bt_ReferenceMappingRangeIsAbsolute);

            un_Tolerance = new UnitNumberWinCtrl();
            un_Tolerance.UnitId = UnitId.RelativeError;
            un_Tolerance.ValueRange = new RangeScalar(0,100);
            un_Tolerance.LabelText = "tolerance";
            un_Tolerance.SizeAutoAdapt = true;
            un_Tolerance.LabelCounterControl = bt_ToleranceMode;
            un_Tolerance.BaseControlLabelled.LabelCounterWinCtrl_AssignLabelHeight = false;

            un_ToleranceReference = new UnitNumberWinCtrl();
            un_ToleranceReference.LabelText = "reference";
            un_ToleranceReference.SizeAutoAdapt = true;

            un_ReferenceMappingRangeMin = new UnitNumberWinCtrl();
            un_ReferenceMappingRangeMin.UnitId = BitmapComparerParameter.ReferenceMappingRangeRelativeUnitId;
            un_ReferenceMappingRangeMin.ValueRange = new RangeScalar(0,1);
            un_ReferenceMappingRangeMin.LabelText = "min threshold";
            un_ReferenceMappingRangeMin.SizeAutoAdapt = true;
            // The cutoff and absolute/relative buttons appear in this field's label area and do
            // not take over the label height.
            un_ReferenceMappingRangeMin.LabelCounterControl = ca_ButtonsReferenceMappingRangeMin;
            un_ReferenceMappingRangeMin.BaseControlLabelled.LabelCounterWinCtrl_AssignLabelHeight = false;

            un_ReferenceMappingRangeMax = new UnitNumberWinCtrl();
            // The maximum field shares the minimum field's unit and range here.
            // UpdateDataFromParameter keeps the two in step whenever the absolute/relative flag
            // changes.
            un_ReferenceMappingRangeMax.UnitId = un_ReferenceMappingRangeMin.UnitId;
            un_ReferenceMappingRangeMax.ValueRange = un_ReferenceMappingRangeMin.ValueRange;
            un_ReferenceMappingRangeMax.LabelText = "max threshold";
            un_ReferenceMappingRangeMax.SizeAutoAdapt = true;
            // A bool Tag of false makes UpdateControl move this field off the visible area.
            // ShowReferenceMappingRangeRelativeMax and UpdateDataFromParameter keep the Tag equal
            // to the show-maximum flag.
            un_ReferenceMappingRangeMax.Tag = ShowReferenceMappingRangeRelativeMax;

            un_Distance = new UnitNumberWinCtrl();
            un_Distance.UnitId = UnitId.Length;
            un_Distance.ValueRange = new RangeScalar(0, 0.05); // 5cm
            un_Distance.LabelText = "distance";
            un_Distance.SizeAutoAdapt = true;
            un_Distance.LabelCounterControl = bt_GammaMode;
            un_Distance.BaseControlLabelled.LabelCounterWinCtrl_AssignLabelHeight = false;

            un_DefaultValue = new UnitNumberWinCtrl();
            un_DefaultValue.LabelText = "default value";
            un_DefaultValue.SizeAutoAdapt = true;

            // Order matters: UpdateControl places the first two Controls entries (tolerance and
            // reference) itself and flows the remaining entries starting at index 2.
            Controls_Add(un_Tolerance);
            Controls_Add(un_ToleranceReference);
            Controls_Add(un_Distance);
            Controls_Add(un_ReferenceMappingRangeMin);
            Controls_Add(un_ReferenceMappingRangeMax);
            Controls_Add(un_DefaultValue);

            // The tolerance and gamma buttons get context menus whose items are rebuilt on every
            // opening. A click shows the same menu at the mouse position plus
            // ContextMenuStripOffset.
            bt_ToleranceMode.ContextMenuStrip = ContextMenuStripNew(bt_ToleranceMode_ContextMenuStrip_Opening);
            bt_GammaMode.ContextMenuStrip = ContextMenuStripNew(bt_GammaMode_ContextMenuStrip_Opening);
            // The threshold toggle is added to the context menus of the four fields listed here.
            un_ReferenceMappingRangeMin.ContextMenuStrip_Opening += un_XXX_ContextMenuStrip_Opening;
            un_ReferenceMappingRangeMax.ContextMenuStrip_Opening += un_XXX_ContextMenuStrip_Opening;
            un_Tolerance.ContextMenuStrip_Opening += un_XXX_ContextMenuStrip_Opening;
            un_ToleranceReference.ContextMenuStrip_Opening += un_XXX_ContextMenuStrip_Opening;

            // Layout reruns on load and on every size change. The UpdateControlActive guard stops
            // size changes made by UpdateControl itself from recursing.
            Load += UpdateControl;
            this.SizeChanged += UpdateControl;
            this.ParentChanged += this_ParentChanged;

            // Each field commits through UpdateDataToParameter as soon as a value is entered, and
            // the default value field is included.
            un_Tolerance.ValueEntered += UpdateDataToParameter;
            un_ToleranceReference.ValueEntered += UpdateDataToParameter;
            un_ReferenceMappingRangeMin.ValueEntered += UpdateDataToParameter;
            un_ReferenceMappingRangeMax.ValueEntered += UpdateDataToParameter;
            un_Distance.ValueEntered += UpdateDataToParameter;
            un_DefaultValue.ValueEntered += UpdateDataToParameter;

            bt_ReferenceMappingRangeCutoffValue.StateChanged += bt_ReferenceMappingRangeCutoffValue_StateChanged;
            bt_ReferenceMappingRangeIsAbsolute.StateChanged += bt_ReferenceMappingRangeIsAbsolute_StateChanged;

            bt_ToleranceMode.Click += (ss, ee) => bt_ToleranceMode.ContextMenuStrip.Show(Control.MousePosition.Add (ContextMenuStripOffset));

            bt_GammaMode.Click += (ss, ee) => bt_GammaMode.ContextMenuStrip.Show(Control.MousePosition.Add(ContextMenuStripOffset));
            // When any button resizes, bt_UpdateControl runs again, so the two mode buttons and
            // the button array keep the common button size.
            bt_GammaMode.SizeChanged += bt_UpdateControl;
            bt_ToleranceMode.SizeChanged += bt_UpdateControl;
            bt_ReferenceMappingRangeIsAbsolute.SizeChanged += bt_UpdateControl;
            bt_ReferenceMappingRangeCutoffValue.SizeChanged += bt_UpdateControl;

            // When the owner switches parameters, Owner_ParameterChanged pulls the new one in.
            if(Parameter.Owner != null) Parameter.Owner.ParameterChanged += Owner_ParameterChanged;

            un_Tolerance.BaseControlLabelled.ToolTip_Caption = "Relative tolerance to pass test,\ni.e. points with relative deviations below this bound will contribute to the passing rate.";
            un_ToleranceReference.BaseControlLabelled.ToolTip_Caption = "Reference value to convert relative tolerance into absolute tolerance limit.";
            un_ReferenceMappingRangeMax.BaseControlLabelled.ToolTip_Caption = "Points with values above this limit will be ignored.\nLimit value is relative to the full value range.";
            un_Distance.BaseControlLabelled.ToolTip_Caption = "Maximum distance deviation to pass test,\ni.e. points that have in the set neigborhood relative deviations below this bound will contribute to the passing rate.";
            un_DefaultValue.BaseControlLabelled.ToolTip_Caption = "Default comparison map value assigned to points that fail the search process with the given distance.";

            // Needs all four controls created above. Its null check covers calls made before they
            // exist.
            bt_ReferenceMappingRangeIsAbsolute_Update(); // updates bt_ReferenceMappingRangeIsAbsolute

            // Returns without filling anything while the control has no parent. this_ParentChanged
            // repeats the fill once a parent is set.
            UpdateDataFromParameter();
        }

        /// <summary>
        /// The reference field is shown, and enters the layout, only for RelativeToUserDefined. The
        /// Parameter setter compares this result before and after a change to decide whether to
        /// relayout.
        /// </summary>
        bool ToleranceReference_Shown(BitmapComparerToleranceModes ToleranceMode)
        {
            return ToleranceMode == BitmapComparerToleranceModes.RelativeToUserDefined;
        }

        // controls sizes and locations
        void UpdateControl()
        {
            if (UpdateControlActive) return;
            UpdateControlActive = true;
            SuspendLayout();

            try
            {
                // Decides whether the reference field takes a slot in the row or is parked
                // off-screen.
                bool ToleranceReference_Shown_ = ToleranceReference_Shown (Parameter_.ToleranceMode);


                bt_UpdateControl();

                // Hidden fields are parked here, 10 pixels beyond the right edge of the client
                // area.
                Point Offright = new Point(ClientRectangle.Right + 10, 0);
                int nexty = ClientRectangle.Top;
                int maxy = ClientRectangle.Top;
                int nextx = ClientRectangle.Left;
                int maxx = ClientRectangle.Left;
                // Number of visible fields, used to share the width. All six fields with the
                // reference and maximum hidden gives 6 - 1 - 1 = 4.
                int visoff = Math.Max(1, Controls.Count) + (ToleranceReference_Shown_ ? 0 : -1) + (ShowReferenceMappingRangeRelativeMax ? 0 : -1);

                // The measured width of a sample number in scientific notation sets the minimum
                // field width. constwidth is 2.1 times that and caps how wide a field may grow.
                int maxuwidth = BaseControl.Graphics.MeasureString("1.2345E00", un_Distance.FontLabel).Width.ToIntMax();
                int constwidth = (int)(maxuwidth * 2.1f);
                // Splits the client width, minus the gaps, evenly across the visible fields,
                // clamped between the two widths. Example: with maxuwidth 60, constwidth 126,
                // width 500, visoff 5 and dX 4, (500 - 16) / 5 = 96, so uwidth is 96.
                int uwidth = Math.Max(maxuwidth, Math.Min(constwidth, (ClientRectangle.Width - (visoff - 1) * dX) / visoff));
                if (UnitNumberWinCtrlWidth > 0) uwidth = UnitNumberWinCtrlWidth; // if a width is assigned use it
                un_Tolerance.Width = uwidth;
                // The tolerance field always starts the first row at the client area's top-left
                // corner.
                un_Tolerance.Location = ClientRectangle.TopLeft();
                nexty = un_Tolerance.Top;
                maxy = un_Tolerance.Bottom;
                nextx = un_Tolerance.Right;
                if (ToleranceReference_Shown_)
                {
                    un_ToleranceReference.Width = uwidth;
                    un_ToleranceReference.Location = new Point(nextx + dX, nexty);
                    maxy = maxy.Max(un_ToleranceReference.Bottom);
                    nextx = un_ToleranceReference.Right;
                }
                else un_ToleranceReference.Location = Offright;
                // Flows the fields from index 2 on. A field with a false bool Tag is parked; the
                // others are placed after the previous field and start a new row when they would
                // pass the right edge.
                for (int i = 2; i < Controls.Count; i++)
                {
                    Controls[i].Width = uwidth;

                    if(Controls[i].Tag is bool && ((bool)Controls[i].Tag) == false) Controls[i].Location = Offright;
                    else
                    {
                        // Wraps when the next field would overflow the client width. The new row
                        // starts dY below the lowest bottom so far, and the widest row end is
                        // recorded in maxx.
                        if (ClientRectangle.Width < nextx + dX + Controls[i].Width)
                        {
                            nexty = maxy + dY;
                            maxx = Math.Max(maxx, nextx);
                            // Set to Left - dX so that adding dX on the next line places the field
                            // exactly at the left edge.
                            nextx = ClientRectangle.Left - dX;
                        }
                        Controls[i].Location = new Point(nextx + dX, nexty);
                        maxy = Math.Max(maxy, Controls[i].Bottom);
                        nextx = Controls[i].Right;
                    }
                }
                // Publishes the width actually used, which may come from the fixed
                // UnitNumberWinCtrlWidth.
                UnitNumberWinCtrlWidthAssigned = uwidth;

                maxx = Math.Max(maxx, nextx);
                // With SizeAutoAdapt the control shrinks or grows to the bounding box of the
                // placed fields. With only HeightAutoAdapt, just the height follows.
                if (SizeAutoAdapt) Size = new Size(maxx - ClientRectangle.Left, maxy - ClientRectangle.Top);
                else if (HeightAutoAdapt) Height = maxy - ClientRectangle.Top;
            }
            catch (Exception ex)
            {
                ExceptionRequest("BitmapComparerParameterGammaWinCtrl.UpdateControl: Exception assigning controls size and locations.", ex);
            }
            finally
            {
                UpdateControlActive = false;
                ResumeLayout();
            }
        }

        void UpdateControl(object sender, EventArgs args)
        {
            UpdateControl();
        }

        void bt_UpdateControl()
        {
            // Button side is the larger of the tolerance label height and the 24 icon size, plus
            // ButtonImagePadding, so the buttons line up with the field labels.
            int bh = un_Tolerance.BaseControlLabelled.LabelHeight(un_Tolerance.Label.Text); // height of label
            int bda = Math.Max(bh, IconSize.s24.ToInt ()); // same as unit number win labels
            Size bs = new Size(bda, bda).Inflate(ButtonImagePadding);
            bt_ToleranceMode.Size = bs;
            bt_GammaMode.Size = bs;

            // The array is as wide as one button per contained control (two here) and one button
            // high.
            ca_ButtonsReferenceMappingRangeMin.Size = new Size(bs.Width * ca_ButtonsReferenceMappingRangeMin.ClientControls.Length, bs.Height);
        }

        void bt_UpdateControl(object sender, EventArgs args)
        {
            bt_UpdateControl();
        }

        public UnitNumberWinCtrl UnitNumberWinCtrl_Distance
        {
            get { return un_Distance; }
        }

        public UnitNumberWinCtrl UnitNumberWinCtrl_Tolerance
        {
            get { return un_Tolerance; }
        }

        public UnitNumberWinCtrl UnitNumberWinCtrl_DefaultValue
        {
            get { return un_DefaultValue; }
        }

        // provides the parameter shown and edited in this control
        public override BitmapComparerParameter Parameter
        {
            set
            {
                // Ignores re-entry and re-assigning the same instance. Re-entry can happen because
                // Owner.Parameter below may raise the owner's ParameterChanged, which calls this
                // setter again through Owner_ParameterChanged.
                if ((ParameterActive) || (value == Parameter_)) return;
                ParameterActive = true;
                try
                {
                    if (Parameter_ != null) Parameter_.DataModified -= Parameter_DataModified;
                    // Visibility of the reference field under the old parameter, kept so the
                    // layout is redone only when it changes.
                    bool ToleranceReferenceShown = Parameter_ != null ? ToleranceReference_Shown(Parameter_.ToleranceMode) : false;

                    // The owner receives the value as given, before it is wrapped into a gamma
                    // parameter.
                    if (Parameter_.Owner != null) Parameter_.Owner.Parameter = value;
                    // A gamma parameter is used as is. Any other parameter is converted through
                    // the gamma constructor, and null becomes a default gamma parameter, so
                    // Parameter_ is non-null afterwards.
                    if (value is BitmapComparerParameterGamma) Parameter_ = value as BitmapComparerParameterGamma;
                    else if (value != null) Parameter_ = new BitmapComparerParameterGamma(value);
                    else Parameter_ = new BitmapComparerParameterGamma();

                    // Subscribes to the new instance so later changes made outside this control
                    // refresh the fields.
                    if (Parameter_ != null) Parameter_.DataModified += Parameter_DataModified;

                    UpdateDataFromParameter();

                    // Relayouts only if the new tolerance mode shows or hides the reference field.
                    if (ToleranceReferenceShown != ToleranceReference_Shown(Parameter_.ToleranceMode)) UpdateControl();
                    if (ParameterChanged != null) ParameterChanged(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    ExceptionRequest("BitmapComparerParameterGammaWinCtrl.Parameter.set: Exception assigning parameter = " + value?.ToString() + ".", ex);
                }
                finally { ParameterActive = false; }
            }
            get
            {
                return Parameter_;
            }
        }

        public override event EventHandler ParameterChanged;

        public bool ShowReferenceMappingRangeRelativeMax
        {
            get
            {
                // Reads the parameter's flag when one exists and falls back to the last known
                // value otherwise.
                return Parameter_ == null ? ShowReferenceMappingRangeRelativeMaxLastKnown : Parameter_.ShowReferenceMappingRangeRelativeMax;
            }
            set
            {
                if (ShowReferenceMappingRangeRelativeMaxActive) return;
                ShowReferenceMappingRangeRelativeMaxActive = true;
                try
                {
                    // Stops only when both the parameter's flag and the last known copy already
                    // equal the value, so a stale copy is still brought in line.
                    if ((ShowReferenceMappingRangeRelativeMax == value) && (ShowReferenceMappingRangeRelativeMaxLastKnown == value)) return;

                    ShowReferenceMappingRangeRelativeMaxLastKnown = value;
                    if (Parameter_ != null) Parameter_.ShowReferenceMappingRangeRelativeMax = value;
                    // Updates the Tag that UpdateControl reads, then relays out the fields to show
                    // or hide the maximum field.
                    un_ReferenceMappingRangeMax.Tag = ShowReferenceMappingRangeRelativeMax;
                    InvokeSmart(UpdateControl);
                }
                finally { ShowReferenceMappingRangeRelativeMaxActive = false; }
            }
        }
        void AssignGammaMode(BitmapComparerParameterGamma.GammaModes GammaModeNew)
        {
            // Does nothing without a parameter and ignores calls made while a mode switch is
            // running.
            if (AssignGammaMode_Active || (Parameter_ == null)) return;
            AssignGammaMode_Active = true;
            try
            {
                // Saves the outgoing mode's default value and range before the mode changes.
                switch (Parameter_.GammaMode)
                {
                    case BitmapComparerParameterGamma.GammaModes.Angle: // angle
                        DefaultValueAngle = Parameter_.DefaultValue;
                        DefaultValueRangeAngle = Parameter_.DefaultValueRange;
                        break;

                    case BitmapComparerParameterGamma.GammaModes.Tolerance: // distance
                        DefaultValueGamma = Parameter_.DefaultValue;
                        DefaultValueRangeGamma = Parameter_.DefaultValueRange;
                        break;

                    case BitmapComparerParameterGamma.GammaModes.Normalized: // normalized
                        DefaultValueGammaNorm = Parameter_.DefaultValue;
                        DefaultValueRangeGammaNorm = Parameter_.DefaultValueRange;
                        break;
                }

                BaseControl.lastGammaMode = GammaModeNew;
                BaseControl.gammaChanged = true;

                // The Tag is set together with the parameter, so the write-back below reads the
                // new mode and does not revert it.
                bt_GammaMode.Tag = GammaModeNew;
                Parameter_.GammaMode = GammaModeNew;

                // Restores the incoming mode's remembered range and default. Example: leaving
                // distance mode with default 1 stores 1 and 0..1000, and entering angle mode for
                // the first time sets 0..90 and 90.
                switch (Parameter_.GammaMode)
                {
                    case BitmapComparerParameterGamma.GammaModes.Angle: // angle
                        Parameter_.DefaultValueRange = DefaultValueRangeAngle;
                        Parameter_.DefaultValue = DefaultValueAngle;
                        break;

                    case BitmapComparerParameterGamma.GammaModes.Tolerance: // distance
                        Parameter_.DefaultValueRange = DefaultValueRangeGamma;
                        Parameter_.DefaultValue = DefaultValueGamma;
                        break;

                    case BitmapComparerParameterGamma.GammaModes.Normalized: // normalized
                        Parameter_.DefaultValueRange = DefaultValueRangeGammaNorm;
                        Parameter_.DefaultValue = DefaultValueGammaNorm;
                        break;
                }
                // False keeps the default value field's old number from overwriting the default
                // just restored for the new mode.
                UpdateDataToParameter(false);
                bt_GammaMode_Update();
                // The default value unit depends on the gamma mode, so the field's unit follows
                // the switch.
                un_DefaultValue.UnitId = Parameter_.DefaultValueUnitId;
            }
            finally { AssignGammaMode_Active = false; }
        }

        public override void UpdateDataFromParameter()// overwritten 
        {
            // Also does nothing while the control has no parent; this_ParentChanged calls it again
            // once a parent is set.
            if (UpdateDataToParameterActive || (Parent == null)) return; // don't overwrite users manual changes while they are being entered
            
            bool ReferenceMappingRangeShowAbsolute = Parameter_.ReferenceMappingRangeIsAbsolute;

            un_Tolerance.Value = Parameter_.Tolerance;

            un_ToleranceReference.UnitId = Parameter_.ToleranceReferenceUnitId;
            un_ToleranceReference.Value = Parameter_.ToleranceReference;

            un_Distance.Value = Parameter_.Distance;

            un_DefaultValue.UnitId = Parameter_.DefaultValueUnitId;
            un_DefaultValue.Value = Parameter_.DefaultValue;
            un_DefaultValue.ValueRange = Parameter_.DefaultValueRange;

            // In absolute mode the thresholds use the tolerance reference unit with range
            // 0..+infinity. In relative mode they use the relative unit with range 0..1.
            un_ReferenceMappingRangeMin.UnitId = ReferenceMappingRangeShowAbsolute ? Parameter_.ToleranceReferenceUnitId : BitmapComparerParameter.ReferenceMappingRangeRelativeUnitId;
            un_ReferenceMappingRangeMin.ValueRange = ReferenceMappingRangeShowAbsolute ? RangeScalar.Zero2PosInf : RangeScalar.Zero2One;

            un_ReferenceMappingRangeMax.UnitId = un_ReferenceMappingRangeMin.UnitId;
            un_ReferenceMappingRangeMax.ValueRange = un_ReferenceMappingRangeMin.ValueRange;
            un_ReferenceMappingRangeMax.Tag = ShowReferenceMappingRangeRelativeMax;

            // The fields show whichever stored range matches the current absolute/relative flag.
            IRangeScalar ReferenceMappingRange = ReferenceMappingRangeShowAbsolute ? Parameter_.ReferenceMappingRangeAbsolute : Parameter_.ReferenceMappingRangeRelative;
            un_ReferenceMappingRangeMin.Value = ReferenceMappingRange.Min;
            un_ReferenceMappingRangeMax.Value = ReferenceMappingRange.Max;
            un_ReferenceMappingRangeMax.Tag = ShowReferenceMappingRangeRelativeMax;

            // Assigning button states here can raise their StateChanged handlers. Those handlers
            // write back through UpdateDataToParameter, which returns at once if a write-back is
            // already running.
            bt_ReferenceMappingRangeIsAbsolute.State = Parameter_.ReferenceMappingRangeIsAbsolute;
            bt_ReferenceMappingRangeCutoffValue.State = Parameter_.ReferenceMappingRangeCutoffValue;

            // Refreshes the button icons, tooltips and Tags from the values just filled in.
            bt_ToleranceMode_Update();
            bt_GammaMode_Update();
            bt_ReferenceMappingRangeIsAbsolute_Update();
        }

        void UpdateDataFromParameter(object ss, EventArgs ee)
        {
            UpdateDataFromParameter();
        }

        protected virtual void UpdateDataToParameter()
        {
            UpdateDataToParameter(true);
        }

        protected virtual void UpdateDataToParameter(bool UpdateDefaultValue)
        {
            if (UpdateDataToParameterActive) return; // don't overwrite users manual changes while they are being entered
            // All edits happen on a clone, and the clone is assigned through Parameter at the end.
            UpdateDataToParameterActive = true; // only to be used without recursion
            try
            {
                // previous bits are needed
                if (bt_GammaMode.Tag is BitmapComparerParameterGamma.GammaModes) Parameter_.GammaMode = ((BitmapComparerParameterGamma.GammaModes)bt_GammaMode.Tag);
                // The cutoff flag reaches the parameter through the button Tag, which the cutoff
                // handlers set.
                if (bt_ReferenceMappingRangeCutoffValue.Tag is bool) Parameter_.ReferenceMappingRangeCutoffValue = (bool)bt_ReferenceMappingRangeCutoffValue.Tag;

                // The button state is the requested flag; the parameter may still hold the old
                // one.
                bool ReferenceMappingRangeIsAbsolute = bt_ReferenceMappingRangeIsAbsolute.State;

                // construct parameter
                BitmapComparerParameterDistance Parameter_new = Parameter_.CloneSmart();
                // True when the absolute/relative button no longer matches the stored flag. The
                // fields then still show the other kind of range, so they are not written into
                // either range. Example: stored relative and button now absolute gives true, and
                // both ranges stay unchanged.
                bool ReferenceMapingRangeUpdateDesired = ReferenceMappingRangeIsAbsolute != Parameter_new.ReferenceMappingRangeIsAbsolute;

                // Copies every plain field value into the clone.
                Parameter_new.Tolerance = un_Tolerance.Value;
                Parameter_new.ToleranceReference = un_ToleranceReference.Value;
                Parameter_new.Distance = un_Distance.Value;
                // Skipped by gamma-mode switching and by the cutoff toggle, so they keep the
                // default value set on the parameter.
                if (UpdateDefaultValue) Parameter_new.DefaultValue = un_DefaultValue.Value;
                // The tolerance mode comes from the button Tag, which the tolerance menu sets
                // before calling here.
                if (bt_ToleranceMode.Tag is BitmapComparerToleranceModes) Parameter_new.ToleranceMode = (BitmapComparerToleranceModes)bt_ToleranceMode.Tag;
                // Keeps the owner link on the new instance so the setter can forward it.
                Parameter_new.Owner = Parameter.Owner;

                if (!ReferenceMapingRangeUpdateDesired)
                {
                    if (ReferenceMappingRangeIsAbsolute)
                    {
                        // An empty (NaN) field keeps the stored bound. Example: min NaN, max 0.8
                        // and stored 0.1..1 give 0.1..0.8.
                        Parameter_new.ReferenceMappingRangeAbsolute
                            = new RangeScalar(double.IsNaN(un_ReferenceMappingRangeMin.Value) ? Parameter_new.ReferenceMappingRangeAbsolute.Min : un_ReferenceMappingRangeMin.Value,
                                              double.IsNaN(un_ReferenceMappingRangeMax.Value) ? Parameter_new.ReferenceMappingRangeAbsolute.Max : un_ReferenceMappingRangeMax.Value);
                    }
                    else
                    {
                        Parameter_new.ReferenceMappingRangeRelative
                            = new RangeScalar(double.IsNaN(un_ReferenceMappingRangeMin.Value) ? Parameter_new.ReferenceMappingRangeRelative.Min : un_ReferenceMappingRangeMin.Value,
                                              double.IsNaN(un_ReferenceMappingRangeMax.Value) ? Parameter_new.ReferenceMappingRangeRelative.Max : un_ReferenceMappingRangeMax.Value);
                    }
                }

                // The setter wraps the clone into a gamma parameter if needed, informs the owner
                // and raises ParameterChanged. While UpdateDataToParameterActive is set, the
                // refill it starts returns at its first check, so the fields keep what was typed.
                Parameter = Parameter_new; // since its a different instance, assigning it to Parameter will cause a call to UpdateDataFromParameter()

                // Rebuilds the threshold tooltips from the field values and their current unit.
                bt_ReferenceMappingRangeIsAbsolute_Update();
            }
            finally { UpdateDataToParameterActive = false; }
        }
        void UpdateDataToParameter(object ss, EventArgs ee)
        {
            UpdateDataToParameter();
        }

        void bt_ToleranceMode_Update()
        {
            // Uses enum value 0 when there is no parameter yet.
            BitmapComparerToleranceModes SelectedToleranceMode = Parameter_ == null ? 0 : Parameter_.ToleranceMode;
            Image img = DrawingFormsExtensions.ToBitmap(SelectedToleranceMode.ToIcon(), ComboBoxItemIconSize);
            string ToolTipText = "Tolerance mode\nClick to select mode.\n\nSelected: " + SelectedToleranceMode.DisplayName();

            InvokeSmart((ss, ee) =>
            {
                bt_ToleranceMode.ToolTip_Caption = ToolTipText;
                bt_ToleranceMode.Image = img;
                // This Tag is read back by UpdateDataToParameter as the tolerance mode.
                bt_ToleranceMode.Tag = SelectedToleranceMode;
            });
        }

        void bt_GammaMode_Update()
        {
            // Reads Parameter_ without a null check, so it needs a parameter to be set.
            BitmapComparerParameterGamma.GammaModes GammaMode = Parameter_.GammaMode;
            Image img = GammaMode.ToIndexIcon().ToBitmap(ComboBoxItemIconSize);
            string ToolTipText = "Type of gamma map value\nClick to toggle between composite gamma (distance) and gamma angle.\n\nSelected: " + GammaMode.Description();

            InvokeSmart((ss, ee) =>
            {
                bt_GammaMode.ToolTip_Caption = ToolTipText;
                bt_GammaMode.Image = img;
                // Mirrors the parameter's mode into the Tag, which the gamma menu and the
                // write-back read.
                bt_GammaMode.Tag = GammaMode;
            });
        }

        void bt_ReferenceMappingRangeIsAbsolute_Update()
        {
            // Also called from the constructor and the write-back. It returns until the two
            // threshold fields and both buttons all exist.
            if ((un_ReferenceMappingRangeMin == null) || (un_ReferenceMappingRangeMax == null) || (bt_ReferenceMappingRangeCutoffValue == null) || (bt_ReferenceMappingRangeIsAbsolute == null)) return;
            bool ReferenceMappingRangeCutoffValue = bt_ReferenceMappingRangeCutoffValue.State;
            bool ReferenceMappingRangeIsAbsolute = bt_ReferenceMappingRangeIsAbsolute.State;
            Image img = DrawingFormsExtensions.ToBitmap(ReferenceMappingRangeIsAbsolute ? Icons.PreDef.RangeAbsolute : Icons.PreDef.RangeRelative, ComboBoxItemIconSize);
            // The range shown in the tooltips is built from the two field values as they currently
            // stand.
            IRangeScalar ReferenceMappingRange = ReferenceMappingRangeIsAbsolute ? new RangeScalar(un_ReferenceMappingRangeMin.Value, un_ReferenceMappingRangeMax.Value) : new RangeScalar(un_ReferenceMappingRangeMin.Value, un_ReferenceMappingRangeMax.Value);
            // Uses the standard unit cast of the minimum field's unit to format the range in the
            // tooltip text.
            IUnitCast uc_ReferenceMapping = UnitSystem[un_ReferenceMappingRangeMin.UnitId].Standard;

            InvokeSmart((ss, ee) =>
            {
                bt_ReferenceMappingRangeIsAbsolute.ToolTip_Caption = "Toggle between relative and absolute range value\nClick to change setting.\n\nSelected: " + (ReferenceMappingRangeIsAbsolute ? "absolute range" : "relative range").CapitalizeFirst();
                bt_ReferenceMappingRangeIsAbsolute.Image = img;
                bt_ReferenceMappingRangeIsAbsolute.Tag = ReferenceMappingRangeIsAbsolute;
                un_ReferenceMappingRangeMin.BaseControlLabelled.ToolTip_Caption = "Points with values below this limit will be ignored.\nLimit value is " + (ReferenceMappingRangeIsAbsolute ? "absolute" : "relative to the full value range") + ".\nStatus: " + (ReferenceMappingRangeCutoffValue ? "Active" : "Turned Off") + "\nSelected range: " + RangeScalar.ToStringConverter(ReferenceMappingRange, uc_ReferenceMapping);
                un_ReferenceMappingRangeMax.BaseControlLabelled.ToolTip_Caption = "Points with values above this limit will be ignored.\nLimit value is " + (ReferenceMappingRangeIsAbsolute ? "absolute" : "relative to the full value range") + ".\nStatus: " + (ReferenceMappingRangeCutoffValue ? "Active" : "Turned Off") + "\nSelected range: " + RangeScalar.ToStringConverter(ReferenceMappingRange, uc_ReferenceMapping);

            });
        }

        void bt_ReferenceMappingRangeCutoffValue_Update()
        {
            // Everything here derives from the button state alone.
            bool ReferenceMappingRangeCutoffValue = bt_ReferenceMappingRangeCutoffValue.State;
            Image img = DrawingFormsExtensions.ToBitmap(ReferenceMappingRangeCutoffValue ? Icons.PreDef.LevelingOff : Icons.PreDef.LevelingNone, ComboBoxItemIconSize);
            string ToolTipText = "Toggle whether out of range values are cut off\nClick to change setting.\n\nSelected: " + (ReferenceMappingRangeCutoffValue ? "cut off values" : "ignore out of range conditon").CapitalizeFirst();

            InvokeSmart((ss, ee) =>
            {
                bt_ReferenceMappingRangeCutoffValue.ToolTip_Caption = ToolTipText;
                bt_ReferenceMappingRangeCutoffValue.Image = img;
                // The Tag holds the cutoff flag that UpdateDataToParameter copies into the
                // parameter.
                bt_ReferenceMappingRangeCutoffValue.Tag = ReferenceMappingRangeCutoffValue;
            });
        }

        /// <summary>
        /// Adds one item per tolerance mode and checks the current one. It returns how many items
        /// were added; pos is clamped to 0..Count.
        /// </summary>
        public int AddMenuItem_ToleranceMode(ToolStripItemCollection tsic, int pos)
        {
            int tsicnum = tsic.Count;
            pos = Math.Max(0, Math.Min(tsicnum, pos));

            ((BitmapComparerToleranceModes[])Enum.GetValues(typeof(BitmapComparerToleranceModes))).Convert(bctmx => ToolStripMenuItemNew(DrawingFormsExtensions.ToBitmap(bctmx.ToIcon(), ToolStripMenuItemIconSize),
                                                                     bctmx.DisplayName(),
                                                                     (ss, ee) =>
            {
                // The Tag passes the choice to the write-back. An explicit refill follows because
                // the refill started inside the write-back returns early.
                bt_ToleranceMode.Tag = bctmx;
                UpdateDataToParameter();
                UpdateDataFromParameter();
                bt_ToleranceMode_Update();
            },
            Parameter_.ToleranceMode == bctmx, true, bctmx.Description())).AddTo(tsic);

            return tsic.Count - tsicnum;
        }
        /// <summary>
        /// Adds items only when GammaSearchUserChangeable. It adds a radius submenu and a
        /// search-mode submenu, with a pass-rate submenu only in PassPercentage mode, and returns
        /// the number of items added to tsic.
        /// </summary>
        public int AddMenuItem_GammaSearchModes(ToolStripItemCollection tsic, int pos)
        {
            int tsicnum = tsic.Count;
            pos = Math.Max(0, Math.Min(tsicnum, pos));
            
            if (Parameter_.GammaSearchUserChangeable)
            {
                IUnitCast uc_Length = UnitSystem[UnitId.Length].Standard;

                // Each predefined relative radius is offered. The hint shows the total radius as
                // Distance times that factor; for example, distance 0.003 m with factor 2 gives
                // 0.006 m.
                tsic.Add(ToolStripMenuItemNew("Maximum relative search radius (" + Parameter_.RadiusRelativeMax.ToString() + ")",
                             BitmapComparerParameterGamma.RadiusRelativeMax_PreDef.Convert<double, ToolStripMenuItem>((dx) => ToolStripMenuItemNew(dx.ToString(), (ss, ee) =>
                             {
                                 // Changes the current parameter directly; the write-back then
                                 // clones it, so the new value carries into the next instance.
                                 Parameter_.RadiusRelativeMax = dx;
                                 UpdateDataToParameter();
                             }, Parameter_.RadiusRelativeMax == dx, true, "Total search radius for current settings is " + Unit.UnitStringFromSI(Parameter_.Distance * dx, uc_Length)))));

                ToolStripMenuItem tsmi_GammaSearchMode = ToolStripMenuItemNew(Parameter_.GammaSearchMode.ToIconBitmap(ToolStripMenuItemIconSize),
                    "Gamma search mode (" + Parameter_.GammaSearchMode.DisplayName() + ")" );
                tsic.Add(tsmi_GammaSearchMode);

                ((BitmapComparerParameterGamma.GammaSearchModes[])Enum.GetValues(typeof(BitmapComparerParameterGamma.GammaSearchModes))).Convert(gsmx => ToolStripMenuItemNew(gsmx.ToIconBitmap(ToolStripMenuItemIconSize),
                                                                     "Until " + gsmx.DisplayName(),
                                                                     (ss, ee) =>
                {
                    Parameter_.GammaSearchMode = gsmx;
                    UpdateDataToParameter();
                },
                Parameter_.GammaSearchMode == gsmx, true, gsmx.Description())).AddTo(tsmi_GammaSearchMode.DropDownItems);

                // The pass-rate choice only applies in PassPercentage mode, so it appears only
                // then.
                if(Parameter_.GammaSearchMode == BitmapComparerParameterGamma.GammaSearchModes.PassPercentage)
                {
                    DrawingFormsExtensions.SeparatorAdd(tsmi_GammaSearchMode.DropDownItems);

                    // The percent format multiplies by 100, so 0.95 shows as "95 %".
                    string FormatRate = "0.## %";
                    tsmi_GammaSearchMode.DropDownItems.Add(ToolStripMenuItemNew("Relative amount of passed valued (" + Parameter_.PassRepetitionRelativeMax.ToString(FormatRate) + ")",
                             BitmapComparerParameterGamma.PassRepetitionRelativeMax_PreDef.Convert<double, ToolStripMenuItem>((dx) => ToolStripMenuItemNew(dx.ToString(FormatRate), (ss, ee) =>
                             {
                                 Parameter_.PassRepetitionRelativeMax = dx;
                                 UpdateDataToParameter();
                             }, Parameter_.PassRepetitionRelativeMax == dx, true, "Amount of points relative to all points tested that have to pass until search is stopped."))));

                }
            }
            return tsic.Count - tsicnum;
        }
        
        /// <summary>
        /// Inserts one show-maximum toggle at the clamped position and returns 1, the number of
        /// items inserted.
        /// </summary>
        public int AddMenuItem_Threshold(ToolStripItemCollection tsic, int pos)
        {
            int tsicnum = tsic.Count;
            pos = Math.Max(0, Math.Min(tsicnum, pos));

            tsic.Insert (pos++, ToolStripMenuItemNew(DrawingFormsExtensions.ToBitmap(Icons.PreDef.Max, ToolStripBarIconSize), 
                "Show maximum threshold", 
                (ss, ee) =>
            {
                // Goes through the property so the parameter, the field Tag and the layout all
                // update.
                ShowReferenceMappingRangeRelativeMax = !ShowReferenceMappingRangeRelativeMax;
            }, 
            ShowReferenceMappingRangeRelativeMax, true, "Flag indicating whether maximum threshold to calculate comparison is shown."));

            return tsic.Count - tsicnum;
        }

        /// <summary>
        /// Rebuilds the menu on every opening so check marks follow the current parameter.
        /// </summary>
        void bt_ToleranceMode_ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            tsic.Clear();
            AddMenuItem_ToleranceMode(tsic, 0);

            if (Parameter_.GammaSearchUserChangeable)
            {
                DrawingFormsExtensions.SeparatorAdd(tsic);
                AddMenuItem_GammaSearchModes(tsic, tsic.Count);
                DrawingFormsExtensions.SeparatorAdd(tsic);

                tsic.Add(ToolStripMenuItemNew(Icons.PreDef.Undo.ToBitmapOverlay(ToolStripMenuItemIconSize, 0.7f), 
                    "Reset to default", 
                    (ss, ee) =>
                {
                    // Replaces the parameter with a default one, then writes the refilled fields
                    // back. The item is checked when the current parameter serializes the same as
                    // a fresh default.
                    Parameter = new BitmapComparerParameterGamma();
                    UpdateDataToParameter(true);
                }, 
                Parameter.SameSerializationAs( new BitmapComparerParameterGamma()), true, "Resets all gamma parameters to its default values."));
            }
            // An empty menu is cancelled and does not open.
            e.Cancel = tsic.Count == 0;
        }

        void bt_GammaMode_ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            tsic.Clear();

            // Prefers the mode in the button Tag and falls back to the parameter's mode.
            BitmapComparerParameterGamma.GammaModes GammaMode = bt_GammaMode.Tag is BitmapComparerParameterGamma.GammaModes ? (BitmapComparerParameterGamma.GammaModes)bt_GammaMode.Tag : Parameter_.GammaMode;
            ((BitmapComparerParameterGamma.GammaModes[])Enum.GetValues(typeof(BitmapComparerParameterGamma.GammaModes))).Convert((gmx) => ToolStripMenuItemNew(gmx.ToIndexIcon().ToBitmap(ToolStripMenuItemIconSize),
                                                                     gmx.DisplayName(), (ss, ee) => AssignGammaMode(gmx),
                                                                     GammaMode == gmx, true, gmx.Description())).AddTo (tsic);
            e.Cancel = tsic.Count == 0;
        }

        void un_XXX_ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            // Inserts the threshold item right after the separator that
            // SeparatorIndexFromBottom(1) finds, after the field's own items.
            int SI = tsic.SeparatorIndexFromBottom (1) + 1;
            SI += AddMenuItem_Threshold(tsic, SI);
            e.Cancel = tsic.Count == 0;
        }

        void Owner_ParameterChanged(object sender, EventArgs e)
        {
            if ((Parameter == null) || (Parameter.Owner == null)) return;
            // The setter returns at once if the owner's parameter is the instance already held.
            Parameter = Parameter.Owner.Parameter;
            InvokeSmart(UpdateDataFromParameter);
        }

        void Parameter_DataModified(object sender, EventArgs e)
        {
            // Changes raised by this control's own write-back are ignored, so fields being edited
            // are not overwritten.
            if (UpdateDataToParameterActive) return;
            InvokeSmart(UpdateDataFromParameter);
        }

        /// <summary>
        /// Filling is skipped while Parent is null, so the fill happens here once the control is
        /// placed.
        /// </summary>
        void this_ParentChanged(object sender, EventArgs e)
        {
            UpdateDataFromParameter();
        }

        /// <summary>
        /// Cycles the gamma mode: distance to normalized, normalized to angle, and angle back to
        /// distance.
        /// </summary>
        void bt_GammaMode_Click(object sender, EventArgs e)
        {
            if (Parameter_ == null) return;

            BitmapComparerParameterGamma.GammaModes GammaMode = bt_GammaMode.Tag is BitmapComparerParameterGamma.GammaModes ? (BitmapComparerParameterGamma.GammaModes)bt_GammaMode.Tag : Parameter_.GammaMode;
            switch (GammaMode)
            {
                case BitmapComparerParameterGamma.GammaModes.Tolerance: // distance
                    AssignGammaMode(BitmapComparerParameterGamma.GammaModes.Normalized); // normalized
                    break;

                case BitmapComparerParameterGamma.GammaModes.Normalized: // normalized
                    AssignGammaMode(BitmapComparerParameterGamma.GammaModes.Angle); // angle
                    break;

                case BitmapComparerParameterGamma.GammaModes.Angle: // angle
                    AssignGammaMode(BitmapComparerParameterGamma.GammaModes.Tolerance);  // distance
                    break;
            }
        }

        void bt_ReferenceMappingRangeIsAbsolute_StateChanged(object sender, EventArgs e)
        {
            // The write-back runs while the stored flag still differs, so the min/max fields are
            // not written into the other range kind; the flag is set afterwards.
            UpdateDataToParameter();
            // Stores the new flag on the parameter only after the write-back has finished.
            Parameter.ReferenceMappingRangeIsAbsolute= bt_ReferenceMappingRangeIsAbsolute.State;
            // The refill switches the threshold fields to the unit, range and values of the newly
            // selected kind.
            UpdateDataFromParameter();
        }

        void bt_ReferenceMappingRangeCutoffValue_StateChanged(object sender, EventArgs e)
        {
            // The Tag is set first because UpdateDataToParameter copies it into the parameter and
            // would otherwise restore the old flag.
            bool NewValue = bt_ReferenceMappingRangeCutoffValue.State;
            bt_ReferenceMappingRangeCutoffValue.Tag = NewValue;
            Parameter.ReferenceMappingRangeCutoffValue = NewValue;
            // False keeps the default value field from overwriting the parameter's default.
            UpdateDataToParameter(false);
            bt_ReferenceMappingRangeCutoffValue_Update();
        }
    }
}
