/*
 * Lays out the sensitivity control's bottom panel and holds its settings: a parameter bar of
 * unit-number inputs, an optional parameter panel supplied by the selected data generator, and a
 * chart/table split container that fills the remaining space. Most setters follow one pattern:
 * normalize the value, return early when it is unchanged, store it, refresh buttons and tool tips,
 * then invalidate the sensitivity worker, redraw plot and table, or re-run layout, and finally
 * raise the matching Changed event. Changing the generator or the dependency type runs
 * Update_ParameterBar (units, labels, resolution), then Update_ParameterBar_ClientControls (which
 * inputs appear), then bc_Panel_UpdateControl (positions). Layout must come last because it sizes
 * the bar from its current control count.
 */
using Basics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Numerics;
using NumericsWinCtrl;

namespace BasicsWinCtrl
{
    // classes types
    public partial class BitmapManagedComparerSensitivityWinCtrl :
        BitmapManagedComparerBaseWinCtrl
    {
        // definition SensitivityBar

        void bc_Panel_UpdateControl()
        {
            // variables

            // code

            var padding = BaseControl.ButtonImagePadding;
            var sizeIcon = IconSize.s32.ToSize().Inflate(padding);
            var rcClient = bc_Panel.ClientRectangle;
            // Parking spot for a hidden generator panel: 10 pixels beyond the right edge of
            // bc_Panel's client rectangle, so it lies outside the visible area.
            var pointButton1 = new Point(rcClient.Right + 10, 0);

            // ca_ParameterBar

            sc_ChartAndTable.HidePanel2 = !ShowEvaluationTable;

            // One shared column width is used both for the bar's inputs and for the inputs inside
            // the generator panel, so the columns of the two rows line up.
            var width = PassingRatesWinCtrl.UnitNumberWinCtrlWidthAssigned;
            // Layout stacks from the bottom up. nextTop starts at the client bottom, and each
            // placed element moves it up by its own height plus the dY gap.
            var nextTop = rcClient.Bottom;

            // Bar width is n columns joined by n-1 gaps. For example, 4 controls with width 100
            // and dX 5 give 4*105-5 = 415 pixels.
            ca_ParameterBar.Size = new Size(ca_ParameterBar.ClientControls.Length * (width + dX) - dX, rcClient.Height);
            // Top is taken from the height as read back after sizing, so the bar's bottom edge
            // sits flush with the client bottom.
            ca_ParameterBar.Location = new Point(rcClient.Left, nextTop - ca_ParameterBar.Height);
            nextTop = ca_ParameterBar.Top - dY;

            // SensitivityDataGeneratorParameterPanel

            if (SensitivityDataGeneratorParameterPanel != null)
            {
                // When parameters are hidden, the panel stays in bc_Panel but is moved off-screen
                // to pointButton1 rather than removed.
                if (ShowSensitivityDataGeneratorParameters)
                {
                    // Only panels that contain unit-number controls take the shared width. Other
                    // panel types keep their own sizing.
                    if (SensitivityDataGeneratorParameterPanel is IUnitNumberWinCtrlContainer)
                        (SensitivityDataGeneratorParameterPanel as IUnitNumberWinCtrlContainer).UnitNumberWinCtrlWidth = width;
                    SensitivityDataGeneratorParameterPanel.Size = new Size(rcClient.Width, nextTop - rcClient.Top);

                    // Height is read back after the size assignment, so placement uses whatever
                    // height the panel ends up with.
                    var height = new int[] { SensitivityDataGeneratorParameterPanel.Height, un_SensitivityParameterPoints.Height }.Max();
                    // Centers the panel a little against the points input. For example, a 40 px
                    // panel with a 60 px points control gives (60-40)/4 = 5: the panel sits 5 px
                    // higher, and nextTop drops another 5 px below its top. A panel taller than
                    // the points input gives 0.
                    var offset = (height - SensitivityDataGeneratorParameterPanel.Height) / 4;
                    SensitivityDataGeneratorParameterPanel.Location = new Point(rcClient.Left, nextTop - SensitivityDataGeneratorParameterPanel.Height - offset);
                    nextTop = SensitivityDataGeneratorParameterPanel.Top - offset - dY;
                }
                else SensitivityDataGeneratorParameterPanel.Location = pointButton1;
            }

            // SensitivityValueTable or sc_ChartAndTable

            sc_ChartAndTable.Size = new Size(rcClient.Width, nextTop - rcClient.Top);
            // The split container spans from the client top down to whatever nextTop is left above
            // the bar and the panel.
            sc_ChartAndTable.Location = rcClient.TopLeft();
        }
        /// <summary>
        /// Event-handler overload, so the layout can be passed directly to InvokeSmart or hooked to
        /// events.
        /// </summary>
        void bc_Panel_UpdateControl(object sender, EventArgs e)
        {
            // variables

            // code

            bc_Panel_UpdateControl();
        }

        /// <summary>
        /// Picks the 3 or 4 inputs the bar should show. Min and max come first, then an optional
        /// single-value input, and the points input is always last.
        /// </summary>
        void Update_ParameterBar_ClientControls()
        {
            // variables

            var arrayControl = new List<Control>();
            var unitId = SensitivityDependencyType.ToUnitId(BitmapManagedComparerSensitivityDataGenerator, BitmapComparerMapping);
            // Two separate axis checks are made. The min/max pair follows the unit of the current
            // dependency type, while the single-value input follows the generator's own parameter
            // unit.
            var unitIdAxis = unitId.IsSomeAxisUnit();
            // With no generator, the single-value input falls back to the plain unit-number
            // control.
            var bmcssdgpAxis = BitmapManagedComparerSensitivityDataGenerator != null
                ? BitmapManagedComparerSensitivityDataGenerator.ParameterUnitRange.UnitId.IsSomeAxisUnit() : false;

            // code

            if (unitIdAxis)
            {
                arrayControl.Add(aun_ParameterMin);
                arrayControl.Add(aun_ParameterMax);
            }
            else
            {
                arrayControl.Add(un_ParameterMin);
                arrayControl.Add(un_ParameterMax);
            }

            // The single-value input is shown only when the sweep is over something other than the
            // sensitivity parameter itself, because in that case the generator's parameter is held
            // fixed at one value.
            if (SensitivityDependencyType != BitmapManagedComparerSensitivityData.SensitivityDependencyTypes.SensitivityParameter) arrayControl.Add(
                bmcssdgpAxis ? aun_SensitivityParameterValue : (Control)un_SensitivityParameterValue);

            arrayControl.Add(un_SensitivityParameterPoints);

            // Reassigns only when the count or the members differ, so repeated calls with the same
            // selection leave the bar untouched.
            if (ca_ParameterBar.ClientControls.Length != arrayControl.Count || !ca_ParameterBar.ClientControls.SameAs(arrayControl.ToArray()))
            {
                ca_ParameterBar.ClientControls = arrayControl.ToArray();
                // Before the control is loaded, sizing is left to bc_Panel_UpdateControl. After
                // loading, the width is fixed at once with the same n*(width+dX)-dX formula.
                if (Loaded)
                {
                    ca_ParameterBar.Size = new Size(ca_ParameterBar.ClientControls.Length * (PassingRatesWinCtrl.UnitNumberWinCtrlWidthAssigned + dX) - dX,
                        bc_Panel.ClientRectangle.Height);
                }
            }
        }
        /// <summary>
        /// Event-handler overload of the method above.
        /// </summary>
        void Update_ParameterBar_ClientControls(object sender, EventArgs e)
        {
            // variables

            // code

            Update_ParameterBar_ClientControls();
        }
        /// <summary>
        /// Pushes unit ids, labels, resolution and reference range into both input variants, then
        /// restores the saved values for the new dependency type.
        /// </summary>
        void Update_ParameterBar( )
        {
            // variables

            var unitId = SensitivityDependencyType.ToUnitId(BitmapManagedComparerSensitivityDataGenerator, BitmapComparerMapping);

            // code

            un_ParameterMin.UnitId = unitId;
            un_ParameterMax.UnitId = unitId;

            var bmcssdgp = BitmapManagedComparerSensitivityDataGenerator;
            // Without a generator, the single-value input gets the unit NoneSiOnly and a generic
            // label.
            un_SensitivityParameterValue.UnitId = bmcssdgp != null ? bmcssdgp.ParameterUnitRange.UnitId : UnitId.NoneSiOnly;
            un_SensitivityParameterValue.LabelText = bmcssdgp != null ? bmcssdgp.Name : "sensitivity parameter";
            aun_SensitivityParameterValue.LabelText = un_SensitivityParameterValue.LabelText;

            var resolution = Reference_BitmapF != null ? Reference_BitmapF.Resolution : BitmapManaged.ResolutionDpiDefault;
            // Axis inputs use the mean of the horizontal and vertical resolution. For example, 72
            // and 96 dpi give 84.
            double resolutionDpi = resolution.XY().Average();
            aun_ParameterMin.ResolutionDpi = resolutionDpi;
            aun_ParameterMax.ResolutionDpi = resolutionDpi;
            aun_SensitivityParameterValue.ResolutionDpi = resolutionDpi;

            // Reference range runs from 0 to the mean of the reference bitmap's width and height,
            // so 200 x 100 gives 0..150. Without a reference bitmap it falls back to Zero2One.
            var valueReferenceRange = Reference_BitmapF == null
                ? RangeScalar.Zero2One
                : new RangeScalar(0, Reference_BitmapF.Size.ToSizeF().ToPointF().XY().Average());
            aun_ParameterMin.ValueReferenceRange = valueReferenceRange;
            aun_ParameterMax.ValueReferenceRange = valueReferenceRange;
            aun_SensitivityParameterValue.ValueReferenceRange = valueReferenceRange;

            // text

            var parameterText = SensitivityDependencyType.DisplayName(bmcssdgp,BitmapComparerMapping);
            aun_ParameterMin.LabelText = "min " + parameterText;
            aun_ParameterMax.LabelText = "max " + parameterText;
            aun_SensitivityParameterValue.LabelText = bmcssdgp != null ? bmcssdgp.Name : "sensitivity parameter";

            // Plain inputs copy the axis inputs' labels, so switching variants keeps the same
            // text.
            un_ParameterMin.LabelText = aun_ParameterMin.LabelText;
            un_ParameterMax.LabelText = aun_ParameterMax.LabelText;
            un_SensitivityParameterValue.LabelText = aun_SensitivityParameterValue.LabelText;

            // UpdateParameterValueFromSaved

            UpdateParameterValueFromSaved();
        }

        // declaration BitmapManagedComparerSensitivityDataGenerator

        public BitmapManagedComparerSensitivityDataGenerator BitmapManagedComparerSensitivityDataGenerator
        {
            get { return BitmapManagedComparerSensitivityDataGenerator_; }
            set
            {
                // A null assignment selects the first available generator. This requires
                // BitmapManagedComparerSensitivityDataGeneratorAvailable to hold at least one
                // entry.
                if (value == null) value = BitmapManagedComparerSensitivityDataGeneratorAvailable[0];
                // Reassigning the same generator returns here, so no panel swap, event or worker
                // invalidation happens.
                if (value.SameAs(BitmapManagedComparerSensitivityDataGenerator)) return;

                // The old panel is detached while the old generator is still current, because the
                // panel belongs to that generator.
                if (SensitivityDataGeneratorParameterPanel != null) bc_Panel.Controls_Remove(SensitivityDataGeneratorParameterPanel);
                if (SensitivityDataGeneratorParameterPanel is IAxisUnitMode) (SensitivityDataGeneratorParameterPanel as IAxisUnitMode).AxisUnitModeChanged -= XXX_AxisUnitModeChanged;

                // DataModified moves from the old generator to the new one, so only the current
                // generator notifies this control.
                if (BitmapManagedComparerSensitivityDataGenerator_ != null) BitmapManagedComparerSensitivityDataGenerator_.DataModified -= BitmapManagedComparerSensitivityDataGenerator_DataModified;
                BitmapManagedComparerSensitivityDataGenerator_ = value;
                if (BitmapManagedComparerSensitivityDataGenerator_ != null) BitmapManagedComparerSensitivityDataGenerator_.DataModified += BitmapManagedComparerSensitivityDataGenerator_DataModified;

                // Generators that do not implement IParameterPanel leave no panel, and layout then
                // skips that row.
                SensitivityDataGeneratorParameterPanel = BitmapManagedComparerSensitivityDataGenerator_ is IParameterPanel ? (BitmapManagedComparerSensitivityDataGenerator_ as IParameterPanel).ParameterPanel : null;

                if (SensitivityDataGeneratorParameterPanel != null)
                {
                    // SizeAutoAdapt is turned on before the panel enters bc_Panel, so it sizes
                    // itself when added.
                    SensitivityDataGeneratorParameterPanel.SizeAutoAdapt = true;
                    bc_Panel.Controls_Add(SensitivityDataGeneratorParameterPanel);
                }
                // Axis-aware panels take this control's AxisUnitMode and report their own mode
                // changes back through XXX_AxisUnitModeChanged.
                if (SensitivityDataGeneratorParameterPanel is IAxisUnitMode)
                {
                    (SensitivityDataGeneratorParameterPanel as IAxisUnitMode).AxisUnitMode = AxisUnitMode;
                    (SensitivityDataGeneratorParameterPanel as IAxisUnitMode).AxisUnitModeChanged += XXX_AxisUnitModeChanged;
                }

                // Units and labels must be set before the generator's range and single value are
                // written into the inputs.
                Update_ParameterBar();
                UpdateSensitivityParameterValueFromBitmapManagedComparerSensitivityDataGenerator();
                // Rebuilding the bar and re-running layout go through InvokeSmart, after the
                // synchronous unit and value updates above.
                InvokeSmart((ss, ee) =>
                {
                    Update_ParameterBar_ClientControls();
                    bc_Panel_UpdateControl();
                });
                UpdateButtonAndToolTip();

                // The worker is invalidated only when the OnChange flag is set and no
                // determination is already running.
                if (InvalidateDetermineSensitivity_Worker_OnChange && !UpdateDetermineSensitivity_Worker_Active)
                    InvalidateDetermineSensitivity_Worker();

                if (BitmapManagedComparerSensitivityDataGeneratorChanged != null) BitmapManagedComparerSensitivityDataGeneratorChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler BitmapManagedComparerSensitivityDataGeneratorChanged;
        /// <summary>
        /// Changing this flag only refreshes buttons and raises the event. It triggers no
        /// recomputation or redraw.
        /// </summary>
        public bool ScrambleParameterSequence
        {
            get { return ScrambleParameterSequence_; }
            set
            {
                if (ScrambleParameterSequence_ == value) return;
                ScrambleParameterSequence_ = value;
                UpdateButtonAndToolTip();
                if (ScrambleParameterSequenceChanged != null) ScrambleParameterSequenceChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ScrambleParameterSequenceChanged;

        // declaration UseColorChannelColor

        public bool UseColorChannelColor
        {
            get { return UseColorChannelColor_; }
            set
            {
                if (UseColorChannelColor_ == value) return;
                UseColorChannelColor_ = value;
                UpdateButtonAndToolTip();

                // Redraws only when the control is loaded, not paused, and not already plotting.
                if (Loaded && !Pause && !UpdateDetermineSensitivity_Plot_Active)
                    InvokeSmart((s, e) => UpdateDetermineSensitivity_Plot());

                if (UseColorChannelColorChanged != null) UseColorChannelColorChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler UseColorChannelColorChanged;

        // declaration ShowEvaluationTable

        public bool ShowEvaluationTable
        {
            get { return ShowEvaluationTable_; }
            set
            {
                // Compares through the getter, which returns the same field that is assigned next.
                if (ShowEvaluationTable == value) return;
                ShowEvaluationTable_ = value;
                // The evaluation table lives in the split container's second panel, so hiding it
                // gives the chart the whole area. Layout is re-run only once the control is
                // loaded.
                sc_ChartAndTable.HidePanel2 = !ShowEvaluationTable;
                UpdateButtonAndToolTip();
                if (Loaded) InvokeSmart(bc_Panel_UpdateControl);
                if (ShowEvaluationTableChanged != null) ShowEvaluationTableChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ShowEvaluationTableChanged;

        // declaration ShowSensitivityDataGeneratorParameters

        public bool ShowSensitivityDataGeneratorParameters
        {
            get { return ShowSensitivityDataGeneratorParameters_; }
            set
            {
                if (ShowSensitivityDataGeneratorParameters == value) return;
                ShowSensitivityDataGeneratorParameters_ = value;
                UpdateButtonAndToolTip();
                // Showing or hiding the generator parameters changes the bottom stack height, so
                // layout is re-run.
                if (Loaded) InvokeSmart(bc_Panel_UpdateControl);
                if (ShowSensitivityDataGeneratorParametersChanged != null) ShowSensitivityDataGeneratorParametersChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ShowSensitivityDataGeneratorParametersChanged;

        // declaration ClearChartAlways

        public bool ClearChartAlways
        {
            get { return ClearChartAlways_; }
            set
            {
                if (ClearChartAlways_ == value) return;
                ClearChartAlways_ = value;
                UpdateButtonAndToolTip();

                // Only switching the flag on forces a replot. Switching it off leaves the current
                // chart as it is.
                if (ClearChartAlways) InvokeSmart((s, e) => UpdateDetermineSensitivity_Plot());

                if (ClearChartAlwaysChanged != null) ClearChartAlwaysChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ClearChartAlwaysChanged;

        // declaration ClearChartOnRangeChange

        public bool ClearChartOnRangeChange
        {
            get { return ClearChartOnRangeChange_; }
            set
            {
                if (ClearChartOnRangeChange_ == value) return;
                ClearChartOnRangeChange_ = value;
                // Turning this option on also turns ClearChartAlways off through its setter, which
                // raises that setter's event too. Turning it off leaves ClearChartAlways alone.
                if (ClearChartOnRangeChange_) ClearChartAlways = false;
                UpdateButtonAndToolTip();
                if (ClearChartOnRangeChangeChanged != null) ClearChartOnRangeChangeChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ClearChartOnRangeChangeChanged;

        // declaration ClearChartOnBatchStart

        public bool ClearChartOnBatchStart
        {
            get { return ClearChartOnBatchStart_; }
            set
            {
                if (ClearChartOnBatchStart_ == value) return;
                ClearChartOnBatchStart_ = value;
                // Same rule as ClearChartOnRangeChange: enabling this clears ClearChartAlways.
                if (ClearChartOnBatchStart_) ClearChartAlways = false;
                UpdateButtonAndToolTip();
                if (ClearChartOnBatchStartChanged != null) ClearChartOnBatchStartChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ClearChartOnBatchStartChanged;

        // declaration ClearChartOnBitmapChange

        public bool ClearChartOnBitmapChange
        {
            get { return ClearChartOnBitmapChange_; }
            set
            {
                if (ClearChartOnBitmapChange_ == value) return;
                // Only stored. No redraw or worker invalidation is triggered here.
                ClearChartOnBitmapChange_ = value;
                UpdateButtonAndToolTip();
                if (ClearChartOnBitmapChangeChanged != null) ClearChartOnBitmapChangeChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ClearChartOnBitmapChangeChanged;

        // declaration BitmapConvolutionFilter

        public IBitmapFConvolution BitmapConvolutionFilter
        {
            get { return BitmapConvolutionFilter_; }
            set
            {
                // Null selects BitmapConvolutionFilterDefault. The comparison that follows is by
                // reference.
                if (value == null) value = BitmapConvolutionFilterDefault;
                if (BitmapConvolutionFilter_ == value) return;

                BitmapConvolutionFilter_ = value;
                if (Loaded)
                {
                    // A new filter matters only for ClientSmoothing. If that type is already
                    // active, the worker is invalidated. Otherwise the dependency type is switched
                    // to ClientSmoothing, whose setter does the rest, unless object data is being
                    // set, in which case the type is left alone.
                    if (SensitivityDependencyType == BitmapManagedComparerSensitivityData.SensitivityDependencyTypes.ClientSmoothing) InvalidateDetermineSensitivity_Worker();
                    else if (!SetObjectDataActive) SensitivityDependencyType = BitmapManagedComparerSensitivityData.SensitivityDependencyTypes.ClientSmoothing;
                }

                if (BitmapConvolutionFilterChanged != null) BitmapConvolutionFilterChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler BitmapConvolutionFilterChanged;

        // declaration BitmapManagedComparerSensitivityDataBlock

        public BitmapManagedComparerSensitivityDataBlock[] BitmapManagedComparerSensitivityDataBlock
        {
            get { return BitmapManagedComparerSensitivityDataBlock_; }
            private set
            {
                // This setter has no equality check, so every assignment can trigger a plot and
                // table redraw when loaded, not paused and not already plotting.
                BitmapManagedComparerSensitivityDataBlock_ = value;
                if (Loaded && !Pause && !UpdateDetermineSensitivity_Plot_Active)
                    InvokeSmart((s, e) => 
                    {
                        UpdateDetermineSensitivity_Plot();
                        UpdateDetermineSensitivity_Table();
                    });
            }
        }

        // declaration BitmapManagedComparerSensitivityBatch

        public HistoryBuffer<BitmapManagedComparerSensitivityBatch> BitmapManagedComparerSensitivityBatch { get; private set; }
        /// <summary>
        /// After clearing, one fresh BitmapComparerMappingType batch is added, so the history
        /// buffer never ends up empty from this call.
        /// </summary>
        public void BitmapManagedComparerSensitivityBatch_Clear()
        {
            BitmapManagedComparerSensitivityBatch.Clear();
            BitmapManagedComparerSensitivityBatch.Add(new BitmapManagedComparerSensitivityBatch_BitmapComparerMappingType());
        }

        // declaration SensitivityCompoundingMode

        public BitmapManagedComparerAutoSearchWinCtrl.AutoSearchTargetModes SensitivityCompoundingMode
        {
            get { return SensitivityCompoundingMode_; }
            set
            {
                // An undefined enum value, such as one cast from an int, falls back to
                // ArithmeticAverage.
                if (!Enum.IsDefined(typeof(BitmapManagedComparerAutoSearchWinCtrl.AutoSearchTargetModes), value)) value = BitmapManagedComparerAutoSearchWinCtrl.AutoSearchTargetModes.ArithmeticAverage;
                if (SensitivityCompoundingMode_ == value) return;

                SensitivityCompoundingMode_ = value;
                UpdateButtonAndToolTip();
                // Compounding only changes how existing blocks are evaluated, so plot and table
                // are redrawn from the stored data. This happens only when there are blocks and no
                // worker is running.
                if (this.BitmapManagedComparerSensitivityDataBlock.IsNotNullOrEmpty() && !UpdateDetermineSensitivity_Worker_Active) InvokeSmart((s, e) =>
                {
                    UpdateDetermineSensitivity_Plot();
                    UpdateDetermineSensitivity_Table();
                });
                if (SensitivityCompoundingModeChanged != null) SensitivityCompoundingModeChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler SensitivityCompoundingModeChanged;

        // declaration SensitivityValueMode

        public BitmapManagedComparerSensitivityData.SensitivityValueModes SensitivityValueMode
        {
            get { return SensitivityValueMode_; }
            set
            {
                // An undefined value falls back to SensitivityValueModeDefault. The redraw rule
                // matches SensitivityCompoundingMode.
                if (!Enum.IsDefined(typeof(BitmapManagedComparerSensitivityData.SensitivityValueModes), value)) value = BitmapManagedComparerSensitivityData.SensitivityValueModeDefault;
                if (SensitivityValueMode_ == value) return;

                SensitivityValueMode_ = value;
                UpdateButtonAndToolTip();
                if (this.BitmapManagedComparerSensitivityDataBlock.IsNotNullOrEmpty() && !UpdateDetermineSensitivity_Worker_Active) InvokeSmart((s, e) =>
                {
                    UpdateDetermineSensitivity_Plot();
                    UpdateDetermineSensitivity_Table();
                });
                if (SensitivityValueModeChanged != null) SensitivityValueModeChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler SensitivityValueModeChanged;

        // declaration SensitivityValueType

        public BitmapManagedComparerSensitivityData.SensitivityValueTypes SensitivityValueType
        {
            get { return SensitivityValueType_; }
            set
            {
                // An undefined value falls back to PassingRate. The redraw rule matches
                // SensitivityCompoundingMode.
                if (!Enum.IsDefined(typeof(BitmapManagedComparerSensitivityData.SensitivityValueTypes), value)) 
                    value = BitmapManagedComparerSensitivityData.SensitivityValueTypes.PassingRate;
                if (SensitivityValueType_ == value) return;

                SensitivityValueType_ = value;
                UpdateButtonAndToolTip();
                if (this.BitmapManagedComparerSensitivityDataBlock.IsNotNullOrEmpty() && !UpdateDetermineSensitivity_Worker_Active) 
                    InvokeSmart((s, e) =>
                {
                    UpdateDetermineSensitivity_Plot();
                    UpdateDetermineSensitivity_Table();
                });
                if (SensitivityValueTypeChanged != null) SensitivityValueTypeChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler SensitivityValueTypeChanged;

        // declaration SensitivityDependencyType

        public BitmapManagedComparerSensitivityData.SensitivityDependencyTypes SensitivityDependencyType
        {
            get { return SensitivityDependencyType_; }
            set
            {
                // An undefined value falls back to SensitivityParameter.
                if (!Enum.IsDefined(typeof(BitmapManagedComparerSensitivityData.SensitivityDependencyTypes), value)) value = BitmapManagedComparerSensitivityData.SensitivityDependencyTypes.SensitivityParameter;
                if (SensitivityDependencyType_ == value) return;

                SensitivityDependencyType_ = value;
                UpdateButtonAndToolTip();
                // Units and labels are updated first, and synchronously, so the later value
                // restore writes into correctly configured inputs.
                Update_ParameterBar();

                // The bar's control set depends on the dependency type. The saved values are
                // restored after the controls are rebuilt, and the plot is redrawn only when
                // loaded and data exists.
                InvokeSmart((ss, ee) =>
                {
                    Update_ParameterBar_ClientControls();
                    UpdateParameterValueFromSaved();
                    if (Loaded && this.BitmapManagedComparerSensitivityDataBlock.IsNotNullOrEmpty()) UpdateDetermineSensitivity_Plot();
                });

                if (InvalidateDetermineSensitivity_Worker_OnChange && !UpdateDetermineSensitivity_Worker_Active)
                    InvalidateDetermineSensitivity_Worker();

                if (SensitivityDependencyTypeChanged != null) SensitivityDependencyTypeChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler SensitivityDependencyTypeChanged;

        // declaration SensitivityValueRelative

        public bool SensitivityValueRelative
        {
            get { return SensitivityValueRelative_; }
            set
            {
                if (SensitivityValueRelative_ == value) return;
                SensitivityValueRelative_ = value;
                UpdateButtonAndToolTip();
                // This redraw checks only for non-null blocks and an idle plot. An empty array
                // still triggers it, and a running worker does not block it.
                if (!UpdateDetermineSensitivity_Plot_Active && this.BitmapManagedComparerSensitivityDataBlock != null) InvokeSmart((s, e) => 
                {
                    UpdateDetermineSensitivity_Plot();
                    UpdateDetermineSensitivity_Table();
                });
                if (SensitivityValueRelativeChanged != null) SensitivityValueRelativeChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler SensitivityValueRelativeChanged;

        // declaration SensitivitySamplesPerParameter

        public int SensitivitySamplesPerParameter
        {
            get { return SensitivitySamplesPerParameter_; }
            set
            {
                // Clamped to 1..1000, so 0 becomes 1 and 5000 becomes 1000. A change is detected
                // after clamping.
                value = value.Max(1).Min(1000);
                if (SensitivitySamplesPerParameter_ == value) return;
                SensitivitySamplesPerParameter_ = value;
                UpdateButtonAndToolTip();

                if (InvalidateDetermineSensitivity_Worker_OnChange && !UpdateDetermineSensitivity_Worker_Active)
                    InvalidateDetermineSensitivity_Worker();

                if (SensitivitySamplesPerParameterChanged != null) SensitivitySamplesPerParameterChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler SensitivitySamplesPerParameterChanged;

        // declaration SensitivityParameterPoints

        public int SensitivityParameterPoints
        {
            get { return SensitivityParameterPoints_; }
            set
            {
                // Same 1..1000 clamp as the samples setter.
                value = value.Max(1).Min(1000);
                if (SensitivityParameterPoints_ == value) return;
                SensitivityParameterPoints_ = value;
                // Mirrors the clamped value back into the points input, so the input never shows
                // an out-of-range count.
                un_SensitivityParameterPoints.Value = SensitivityParameterPoints;
                UpdateButtonAndToolTip();

                if (InvalidateDetermineSensitivity_Worker_OnChange && !UpdateDetermineSensitivity_Worker_Active)
                    InvalidateDetermineSensitivity_Worker();

                if (SensitivityParameterPointsChanged != null) SensitivityParameterPointsChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler SensitivityParameterPointsChanged;

        // BitmapInterpolationMode

        public BitmapInterpolationMode BitmapInterpolationMode
        {
            get { return BitmapInterpolationMode_; }
            set
            {
                // An undefined value falls back to BiLinear.
                if (!Enum.IsDefined(typeof(BitmapInterpolationMode), value)) value = BitmapInterpolationMode.BiLinear;
                if (BitmapInterpolationMode_ == value) return;

                BitmapInterpolationMode_ = value;
                UpdateButtonAndToolTip();

                if (InvalidateDetermineSensitivity_Worker_OnChange && !UpdateDetermineSensitivity_Worker_Active)
                    InvalidateDetermineSensitivity_Worker();

                if (BitmapInterpolationModeChanged != null) BitmapInterpolationModeChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler BitmapInterpolationModeChanged;

        // ReferenceBitmapProjectionMode

        public BitmapManagedComparerSensitivityData.ReferenceBitmapProjectionModes ReferenceBitmapProjectionMode
        {
            get { return ReferenceBitmapProjectionMode_; }
            set
            {
                // An undefined value falls back to ReferenceBitmapProjectionModeDefault. A change
                // invalidates the worker under the usual OnChange rule.
                if (!Enum.IsDefined(typeof(BitmapManagedComparerSensitivityData.ReferenceBitmapProjectionModes), value)) value = BitmapManagedComparerSensitivityData.ReferenceBitmapProjectionModeDefault;
                if (ReferenceBitmapProjectionMode_ == value) return;

                ReferenceBitmapProjectionMode_ = value;
                UpdateButtonAndToolTip();

                if (InvalidateDetermineSensitivity_Worker_OnChange && !UpdateDetermineSensitivity_Worker_Active)
                    InvalidateDetermineSensitivity_Worker();

                if (ReferenceBitmapProjectionModeChanged != null) ReferenceBitmapProjectionModeChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ReferenceBitmapProjectionModeChanged;

        // declaration ColorChartingMode

        public ColorChartingModes ColorChartingMode
        {
            get { return ColorChartingMode_; }
            set
            {
                if (!Enum.IsDefined(typeof(ColorChartingModes), value)) value = ColorChartingModeDefault;
                if (ColorChartingMode_ == value) return;

                ColorChartingMode_ = value;
                UpdateButtonAndToolTip();

                // Under the same condition that other setters use to invalidate the worker, this
                // one only replots.
                if (InvalidateDetermineSensitivity_Worker_OnChange && !UpdateDetermineSensitivity_Worker_Active)
                    UpdateDetermineSensitivity_Plot();

                if (ColorChartingModeChanged != null) ColorChartingModeChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ColorChartingModeChanged;

        // props

        public IUnit ParameterUnit
        {
            // The unit is looked up in UnitSystem by the generator's parameter unit id. Without a
            // generator it is NoneSiOnly.
            get { return BitmapManagedComparerSensitivityDataGenerator != null ? UnitSystem[BitmapManagedComparerSensitivityDataGenerator.ParameterUnitRange.UnitId] : Unit.NoneSiOnly; }
        }

        public IUnit SensitivityUnit
        {
            get
            {
                // Null is returned when either the generator or the mapping is missing, so callers
                // must handle a null unit.
                if (BitmapManagedComparerSensitivityDataGenerator == null || BitmapComparerMapping == null) return null;

                // The numerator unit comes from the function type of the value type, applied to
                // the mapping's parameter. The denominator is the generator's parameter unit,
                // which gives a "value per parameter" unit.
                IUnitId unitIdNumerator = SensitivityValueType.ToFunctionType().ToUnitId(BitmapComparerMapping.Parameter);
                IUnitId unitIdDenominator = BitmapManagedComparerSensitivityDataGenerator.ParameterUnitRange.UnitId;
                IUnitId unitId = UnitId.FractionId(unitIdNumerator, unitIdDenominator);

                return Unit.FractionUnit(unitId, UnitSystem[unitIdNumerator], UnitSystem[unitIdDenominator], true, true, true);
            }
        }

        // data

        protected override void UpdateData()
        {
        }

        void UpdateBitmapManagedComparerSensitivityDataGenerator()
        {
        }

        /// <summary>
        /// Copies the generator's range or single value into whichever input the bar currently
        /// shows. Without a generator, the inputs keep their values.
        /// </summary>
        void UpdateSensitivityParameterValueFromBitmapManagedComparerSensitivityDataGenerator()
        {
            // variables

            // code

            if (BitmapManagedComparerSensitivityDataGenerator != null)
            {
                var parameterUnitRange = BitmapManagedComparerSensitivityDataGenerator.ParameterUnitRange;
                var parameterSingleValue = BitmapManagedComparerSensitivityDataGenerator.ParameterSingleValue;

                // Four cases are handled: an axis or plain control, and either the min/max range
                // (when sweeping the sensitivity parameter) or the single fixed value.
                if (parameterUnitRange.UnitId.IsSomeAxisUnit())
                {
                    if (SensitivityDependencyType == BitmapManagedComparerSensitivityData.SensitivityDependencyTypes.SensitivityParameter)
                    {
                        aun_ParameterMin.ValueSet(parameterUnitRange.Min, parameterUnitRange.UnitId);
                        aun_ParameterMax.ValueSet(parameterUnitRange.Max, parameterUnitRange.UnitId);
                    }
                    else aun_SensitivityParameterValue.ValueSet(parameterSingleValue, parameterUnitRange.UnitId);
                }
                else
                {
                    if (SensitivityDependencyType == BitmapManagedComparerSensitivityData.SensitivityDependencyTypes.SensitivityParameter)
                    {
                        un_ParameterMin.Value = parameterUnitRange.Min;
                        un_ParameterMax.Value = parameterUnitRange.Max;
                    }
                    else un_SensitivityParameterValue.Value = parameterSingleValue;
                }
            }
        }

        /// <summary>
        /// Returns the fixed generator parameter value currently entered in the bar.
        /// </summary>
        double ParameterValueFromSensitivityParameterValue
        {
            get
            {
                // NaN signals that no single value applies, because the parameter itself is being
                // swept.
                if (SensitivityDependencyType == BitmapManagedComparerSensitivityData.SensitivityDependencyTypes.SensitivityParameter) return double.NaN;

                var bmcssdg = BitmapManagedComparerSensitivityDataGenerator;
                // Expects a generator to be set. The value is read in the generator's parameter
                // unit from the axis input, or taken directly from the plain input.
                double parameterValue = bmcssdg.ParameterUnitRange.UnitId.IsSomeAxisUnit()
                    ? aun_SensitivityParameterValue.ValueGet(bmcssdg.ParameterUnitRange.UnitId)
                    : un_SensitivityParameterValue.Value;

                // NaN or infinite entries are returned as 0.
                return parameterValue.IsFinite() ? parameterValue : 0;
            }
        }
    }
}
