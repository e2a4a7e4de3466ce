/*
 * Hosts a sensitivity panel for a bitmap comparer: a chart above an evaluation table, plus buttons
 * and number fields for the sensitivity parameter, its range and the number of points. The
 * constructor checks the license, builds and wires the child controls, and creates an
 * EventSynchronizer whose validation event runs UpdateDetermineSensitivity_Worker about every 200
 * ms. Settings live in private fields with public defaults, and GetObjectData and SetObjectData
 * save and restore them under keys built from a prefix, tagged with ClassVersion so older saved
 * data still loads. Pause is tied to that synchronizer, and boolean flags guard handlers and
 * loading against re-entry.
 */
using Basics;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Determines sensitivity of comparer mapping with respect to specific reference and client.
    /// </summary>
    [Description("Determines sensitivity of comparer mapping with respect to specific reference and client.")]
    [DisplayShortName("Sensitivity")]
    [LicenseProvider(typeof(BaseLicenseProvider))]
    public partial class BitmapManagedComparerSensitivityWinCtrl : BitmapManagedComparerBaseWinCtrl, IBitmapManagedComparer, IBitmapComparerMappingRef, IRecurSerializable, IPausable, IAxisUnitMode
    {
        /// <summary>
        /// Written first by GetObjectData; SetObjectData reads it back to decide which keys exist,
        /// since keys added in later versions are absent in older data.
        /// </summary>
        private const int ClassVersion = 5;
        public const string ToolStripItemSensitivityTag = "Sensitivity";

        /// <summary>
        /// Shared text, public and static, for when there is nothing to show.
        /// </summary>
        public static readonly string txt_NoData = "no data";

        private UnitNumberChartWinCtrl unc_Chart;
        private ButtonWinCtrl bt_DetermineSensitivity;
        private ButtonWinCtrl bt_SensitivityDataGenerator;
        private ButtonWinCtrl bt_ChartOptions;
        private AxisUnitNumberWinCtrl aun_SensitivityParameterValue;
        private AxisUnitNumberWinCtrl aun_ParameterMin;
        private AxisUnitNumberWinCtrl aun_ParameterMax;
        private UnitNumberWinCtrl un_SensitivityParameterValue;
        private UnitNumberWinCtrl un_ParameterMin;
        private UnitNumberWinCtrl un_ParameterMax;
        private UnitNumberWinCtrl un_SensitivityParameterPoints;
        private UnitNumberGridWinCtrl ung_Table;
        private BaseControl SensitivityDataGeneratorParameterPanel;
        private SplitContainerWinCtrl sc_ChartAndTable;
        private ControlArrayWinCtrl ca_ParameterBar;
        private BaseControl bc_Panel;
        /// <summary>
        /// Throttles recomputation. Its Enabled state also backs Pause and PauseChanged.
        /// </summary>
        private EventSynchronizer es_DetermineSensitivity;
        /// <summary>
        /// The batch currently being worked on, kept apart from the capped history of batches set
        /// up in the constructor.
        /// </summary>
        private BitmapManagedComparerSensitivityBatch BitmapManagedComparerSensitivityBatch_Active;
        /// <summary>
        /// Last range seen for the sensitivity dependency.
        /// </summary>
        private IRangeScalar SensitivityDependencyRange_LastKnown;

        //Sensitivity Data
        private BitmapManagedComparerSensitivityDataGenerator[] BitmapManagedComparerSensitivityDataGeneratorAvailable = BitmapManagedComparerSensitivityDataGeneratorDefault;
        private BitmapManagedComparerSensitivityDataGenerator BitmapManagedComparerSensitivityDataGenerator_;
        private bool SensitivityValueRelative_ = false;
        /// <summary>
        /// The defaults for value mode and compounding mode come from shared constants, so these
        /// fields and the SetObjectData fallbacks agree.
        /// </summary>
        private BitmapManagedComparerSensitivityData.SensitivityValueModes SensitivityValueMode_ = BitmapManagedComparerSensitivityData.SensitivityValueModeDefault;
        private BitmapManagedComparerAutoSearchWinCtrl.AutoSearchTargetModes SensitivityCompoundingMode_ = SensitivityCompoundingModeDefault;
        public const bool SensitivityValueRelativeDefault = false;
        public const BitmapManagedComparerAutoSearchWinCtrl.AutoSearchTargetModes SensitivityCompoundingModeDefault = BitmapManagedComparerAutoSearchWinCtrl.AutoSearchTargetModes.ArithmeticAverage;

        public const int SensitivitySamplesPerParameterDefault = 5;
        private int SensitivitySamplesPerParameter_ = SensitivitySamplesPerParameterDefault;
        /// <summary>
        /// Preset sample counts in ascending order. The batch cap constant supplies the value 20
        /// between 15 and 30.
        /// </summary>
        private static int[] SensitivitySamplesPerParameter_PreDef = new int[] { 1, 2, 3, 4, 5, 7, 10, 15, BitmapManagedComparerSensitivityBatch_LengthMax, 30, 50, 70, 100 };

        public const int SensitivityParameterPointsDefault = 21;
        private int SensitivityParameterPoints_ = SensitivityParameterPointsDefault;
        /// <summary>
        /// Preset point counts in ascending order. The default of 21 sits between 15 and 31.
        /// </summary>
        private static int[] SensitivityParameterPoints_PreDef = new int[] { 3, 5, 7, 11, 15, SensitivityParameterPointsDefault, 31, 50, 71, 101, 151, 201, 301 };
        private BitmapManagedComparerSensitivityData.SensitivityValueTypes SensitivityValueType_ = BitmapManagedComparerSensitivityData.SensitivityValueTypes.PassingRate;

        private BitmapManagedComparerSensitivityData.SensitivityDependencyTypes SensitivityDependencyType_ = BitmapManagedComparerSensitivityData.SensitivityDependencyTypes.SensitivityParameter;

        /// <summary>
        /// Static table of default dependency ranges, one entry per dependency type with a unit,
        /// e.g. Tolerance from 0 to 0.05 as relative error and both resolutions from 25 to 100.
        /// Because it is static, every instance of this control shares it, and SetObjectData
        /// overwrites it from saved data.
        /// </summary>
        public static Basics.ArrayOfAnyType<BitmapManagedComparerSensitivityData.SensitivityDependencyTypes, UnitRangeScalar> SensitivityDependencyRangeFromType { get; private set; } = new Basics.ArrayOfAnyType<BitmapManagedComparerSensitivityData.SensitivityDependencyTypes, UnitRangeScalar>()
        {
            Null = null,
            [BitmapManagedComparerSensitivityData.SensitivityDependencyTypes.Tolerance] = new UnitRangeScalar(0, 0.05, UnitId.RelativeError),
            [BitmapManagedComparerSensitivityData.SensitivityDependencyTypes.Distance] = new UnitRangeScalar(0, 0.005, UnitId.LengthSmall),
            [BitmapManagedComparerSensitivityData.SensitivityDependencyTypes.ClientSmoothing] = new UnitRangeScalar(0, 1, UnitId.NoneWeightFactor),
            [BitmapManagedComparerSensitivityData.SensitivityDependencyTypes.ClientNoiseAbsolute] = new UnitRangeScalar(0, 0.1, UnitId.RelativeValue),
            [BitmapManagedComparerSensitivityData.SensitivityDependencyTypes.ClientNoiseRelative] = new UnitRangeScalar(0, 0.1, UnitId.RelativeValue), 
            [BitmapManagedComparerSensitivityData.SensitivityDependencyTypes.ReferenceResolution] = new UnitRangeScalar(25, 100, UnitId.Resolution),
            [BitmapManagedComparerSensitivityData.SensitivityDependencyTypes.ClientResolution] = new UnitRangeScalar(25, 100, UnitId.Resolution),
        };

        /// <summary>
        /// A plain 0 to 1 range, with no unit attached.
        /// </summary>
        public static Basics.IRangeScalar SensitivityDependencyRangeDefault => Basics.RangeScalar.Zero2One;

        /// <summary>
        /// When true, a change to the inputs is meant to invalidate the sensitivity worker. Its
        /// setter also refreshes the button and tooltip.
        /// </summary>
        private bool InvalidateDetermineSensitivity_Worker_OnChange_ = true;

        private bool ScrambleParameterSequence_ = true;

        private bool UseColorChannelColor_ = false;

        public static ColorChartingModes ColorChartingModeDefault = ColorChartingModes.Combined;
        private ColorChartingModes ColorChartingMode_ = ColorChartingModeDefault;

        private bool ClearChartAlways_ = false;

        private bool ClearChartOnRangeChange_ = true;

        private bool ClearChartOnBatchStart_ = true;

        private bool ClearChartOnBitmapChange_ = false;

        /// <summary>
        /// Nine colors assigned to the chart's user-defined palette in the constructor.
        /// </summary>
        public static Color[] Chart_ColorsUserDef_Default = new Color[] { Color.Red, Color.Green, Color.Purple, Color.Goldenrod, Color.Blue, Color.Brown, Color.Gray, Color.Cyan, Color.Black };

        /// <summary>
        /// Caps the batch history at 20. It also fills a slot in the sample presets and forms
        /// serialization key "20". Changing it therefore changes that key, and saved data can no
        /// longer be read back.
        /// </summary>
        private const int BitmapManagedComparerSensitivityBatch_LengthMax = 20;

        private bool ShowEvaluationTable_ = false;

        private bool ShowSensitivityDataGeneratorParameters_ = false;

        /// <summary>
        /// The interpolation modes offered. The field below starts at BiLinear, the first of them.
        /// </summary>
        public static BitmapInterpolationMode[] BitmapInterpolationModeAvailable = new BitmapInterpolationMode[] { BitmapInterpolationMode.BiLinear, BitmapInterpolationMode.BiCubic, BitmapInterpolationMode.WeightedAverage };

        private BitmapInterpolationMode BitmapInterpolationMode_ = BitmapInterpolationMode.BiLinear;

        private BitmapManagedComparerSensitivityData.ReferenceBitmapProjectionModes ReferenceBitmapProjectionMode_ = BitmapManagedComparerSensitivityData.ReferenceBitmapProjectionModeDefault;

        /// <summary>
        /// Expression-bodied, so each read builds new generator instances: spatial shift, spatial
        /// rotation, value range and scaled difference.
        /// </summary>
        public static BitmapManagedComparerSensitivityDataGenerator[] BitmapManagedComparerSensitivityDataGeneratorDefault =>
            new BitmapManagedComparerSensitivityDataGenerator[]
            {
                new BitmapManagedComparerSensitivityDataGenerator_SpatialShift(),
                new BitmapManagedComparerSensitivityDataGenerator_SpatialRotation(),
                new BitmapManagedComparerSensitivityDataGenerator_ValueRange(),
                new BitmapManagedComparerSensitivityDataGenerator_ScaledDifference()
            };

        private IBitmapFConvolution BitmapConvolutionFilter_;

        /// <summary>
        /// The default filter is the first entry of the noise control's filter list, and the
        /// available list is that same list.
        /// </summary>
        public static IBitmapFConvolution BitmapConvolutionFilterDefault => BitmapManagedComparerNoiseWinCtrl.ConvolutionFilterAvailable[0];
        public static IBitmapFConvolution[] BitmapConvolutionFilterAvailable => BitmapManagedComparerNoiseWinCtrl.ConvolutionFilterAvailable;

        private AxisUnitModes AxisUnitMode_ = AxisUnitModes.Pixel;
        public AxisUnitModes AxisUnitMode
        {
            get => AxisUnitMode_;
            // Invalid enum values, e.g. (AxisUnitModes)99, fall back to Pixel. Setting the current
            // value returns early, so nothing is redrawn and no event is raised.
            set
            {
                if (!Enum.IsDefined(typeof(AxisUnitModes), value)) value = AxisUnitModes.Pixel;
                if (AxisUnitMode_ == value) return;
                AxisUnitMode_ = value;
                UpdateAxisUnitMode();
                // Redrawing the plot and table is only queued once the control has loaded, which
                // keeps it from running on half-built children during construction or
                // deserialization.
                if (Loaded) InvokeSmart(delegate (Object s, EventArgs e) { UpdateDetermineSensitivity_Plot(); UpdateDetermineSensitivity_Table(); });
                if (AxisUnitModeChanged != null) AxisUnitModeChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler AxisUnitModeChanged;

        public UnitNumberChartWinCtrl UnitNumberChartWinCtrl => unc_Chart;

        /// <summary>
        /// Looks for the owning tab among the parents. The registration control is then searched
        /// for below that tab, and null is returned when no tab is found.
        /// </summary>
        public BitmapManagedRegistrationAndResultTabWinCtrl BitmapManagedRegistrationAndResultTabWinCtrl => this.FindParentOfType<BitmapManagedRegistrationAndResultTabWinCtrl>(6);
        public BitmapManagedRegistrationWinCtrl BitmapManagedRegistrationWinCtrl
        {
            get
            {
                BitmapManagedRegistrationAndResultTabWinCtrl brartwc = BitmapManagedRegistrationAndResultTabWinCtrl;
                return brartwc == null ? null : brartwc.FindChildOfType<BitmapManagedRegistrationWinCtrl>(5);
            }
        }

        public bool InvalidateDetermineSensitivity_Worker_OnChange
        {
            get => InvalidateDetermineSensitivity_Worker_OnChange_;
            // Only a real change refreshes the button and tooltip and raises the change event.
            set
            {
                if (InvalidateDetermineSensitivity_Worker_OnChange_ == value) return;
                InvalidateDetermineSensitivity_Worker_OnChange_ = value;
                UpdateButtonAndToolTip();
                if (InvalidateDetermineSensitivity_Worker_OnChangeChanged != null) InvalidateDetermineSensitivity_Worker_OnChangeChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler InvalidateDetermineSensitivity_Worker_OnChangeChanged;

        /// <summary>
        /// Period of the synchronizer in milliseconds.
        /// </summary>
        private int Update_Interval_ms = 200;
        /// <summary>
        /// Set while SetObjectData runs, so nested calls return at once.
        /// </summary>
        private bool SetObjectDataActive = false;

        /// <summary>
        /// Flags showing the worker, plot and table updates are in progress. The Cancel flag is set
        /// when pausing, to ask a running worker to stop.
        /// </summary>
        private bool UpdateDetermineSensitivity_Worker_Active = false;
        private bool UpdateDetermineSensitivity_Worker_Cancel = false;
        private bool UpdateDetermineSensitivity_Plot_Active = false;
        private bool UpdateDetermineSensitivity_Table_Active = false;
        /// <summary>
        /// Time of the last Determine Sensitivity click, paired with the 500 ms minimum wait below.
        /// </summary>
        DateTime dt_DetermineSensitivity_Click = DateTime.MinValue;
        int DetermineSensitivity_Click_WaitMin_ms = 500;
        /// <summary>
        /// Re-entry guards for the axis-unit and table-flag handlers.
        /// </summary>
        private bool XXX_AxisUnitModeChanged_Active = false;
        private bool ung_Table_FlagChanged_Active = false;

        /// <summary>
        /// Data blocks behind the plot and table.
        /// </summary>
        private BitmapManagedComparerSensitivityDataBlock[] BitmapManagedComparerSensitivityDataBlock_;

        public BitmapManagedComparerSensitivityWinCtrl()
        {
            // LicenseManager.Validate asks the class's license provider for a license. The
            // returned key must equal the type's GUID string, or construction stops with an
            // exception before any child control is built.
            if (LicenseManager.Validate(typeof(BitmapManagedComparerSensitivityWinCtrl), this).LicenseKey.CompareTo(typeof(BitmapManagedComparerSensitivityWinCtrl).GUID.ToString()) != 0)
            { throw new Exception("License for '" + GetType().FullName + "' was not granted."); }
            bt_DetermineSensitivity = new ButtonWinCtrl();
            bt_DetermineSensitivity.ImagePadding = BaseControl.ButtonImagePadding;
            bt_DetermineSensitivity.PushButtonMode = true;
            bt_ChartOptions = new ButtonWinCtrl();
            bt_ChartOptions.ImagePadding = BaseControl.ButtonImagePadding;
            bt_ChartOptions.PushButtonMode = true;
            bt_SensitivityDataGenerator = new ButtonWinCtrl();
            bt_SensitivityDataGenerator.ImagePadding = BaseControl.ButtonImagePadding;
            bt_SensitivityDataGenerator.PushButtonMode = true;
            unc_Chart = new UnitNumberChartWinCtrl();
            unc_Chart.DisplayMode = UnitNumberChartWinCtrl.DisplayModes.ChartOnly;
            unc_Chart.DisplayModeUserChangable = true;
            // Passes the chart's current user-defined widening factors back to it, along with two
            // false flags.
            unc_Chart.DataSource_RangeWideningFac_2D(unc_Chart.DataSource_RangeWideningFac_2D_UserDefX, unc_Chart.DataSource_RangeWideningFac_2D_UserDefY, false, false);
            unc_Chart.LabelChart.Text = "sensitivity";
            unc_Chart.TitleModeChart = UnitNumberChartWinCtrl.TitleModes.UserDef;
            unc_Chart.ColorMode = UnitNumberChartWinCtrl.ColorModes.UserDefined;
            unc_Chart.ColorsUserDef = Chart_ColorsUserDef_Default;
            ung_Table = new UnitNumberGridWinCtrl();
            ung_Table.ColumnWithText = true;
            ung_Table.ColumnWithFlag = true;
            ung_Table.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            ung_Table.HeaderToolTipTextChanged += ung_Table_HeaderToolTipTextChanged;
            // The chart goes in the top panel and the table in the bottom one.
            sc_ChartAndTable = new SplitContainerWinCtrl(SplitContainerWinCtrl.PanelOrientation.TopBottom, unc_Chart, ung_Table);
            sc_ChartAndTable.SplitRatio = 0.8f;
            aun_SensitivityParameterValue = new AxisUnitNumberWinCtrl();
            aun_SensitivityParameterValue.SizeAutoAdapt = true;
            aun_SensitivityParameterValue.LabelText = "sensitivity parameter";
            aun_SensitivityParameterValue.ValueRange = new RangeScalar(0, 10000);
            aun_SensitivityParameterValue.UnitLabelLocation = UnitLabelLocation.Text;
            un_SensitivityParameterValue = new UnitNumberWinCtrl();
            un_SensitivityParameterValue.SizeAutoAdapt = true;
            un_SensitivityParameterValue.UnitId = UnitId.PixelLocation;
            un_SensitivityParameterValue.LabelText = "sensitivity parameter";
            un_SensitivityParameterValue.ValueRange = new RangeScalar(0, 10000);
            un_SensitivityParameterValue.UnitLabelLocation = UnitLabelLocation.Text;
            un_SensitivityParameterPoints = new UnitNumberWinCtrl();
            un_SensitivityParameterPoints.SizeAutoAdapt = true;
            un_SensitivityParameterPoints.UnitId = UnitId.NoneInteger;
            un_SensitivityParameterPoints.LabelText = "number of points";
            un_SensitivityParameterPoints.ValueRange = new RangeScalar(1, 10000);
            // Seeds the field from the property, 21 by default.
            un_SensitivityParameterPoints.Value = this.SensitivityParameterPoints;
            aun_ParameterMin = new AxisUnitNumberWinCtrl();
            aun_ParameterMin.SizeAutoAdapt = true;
            aun_ParameterMin.LabelText = "range min";
            aun_ParameterMin.ValueRange = new RangeScalar(0, 10000);
            aun_ParameterMin.UnitLabelLocation = UnitLabelLocation.Text;
            un_ParameterMin = new UnitNumberWinCtrl();
            un_ParameterMin.SizeAutoAdapt = true;
            un_ParameterMin.UnitId = UnitId.PixelLocation;
            un_ParameterMin.LabelText = "range min";
            un_ParameterMin.ValueRange = new RangeScalar(0, 10000);
            un_ParameterMin.UnitLabelLocation = UnitLabelLocation.Text;
            aun_ParameterMax = new AxisUnitNumberWinCtrl();
            aun_ParameterMax.SizeAutoAdapt = true;
            aun_ParameterMax.LabelText = "range max";
            aun_ParameterMax.ValueRange = new RangeScalar(0, 10000);
            aun_ParameterMax.UnitLabelLocation = UnitLabelLocation.Text;
            un_ParameterMax = new UnitNumberWinCtrl();
            un_ParameterMax.SizeAutoAdapt = true;
            un_ParameterMax.UnitId = UnitId.PixelLocation;
            un_ParameterMax.LabelText = "range max";
            un_ParameterMax.ValueRange = new RangeScalar(0, 10000);
            un_ParameterMax.UnitLabelLocation = UnitLabelLocation.Text;
            // The parameter bar starts with no controls.
            ca_ParameterBar = new ControlArrayWinCtrl(Orientation.Horizontal, new Control[] { });
            bc_Panel = new BaseControl();
            bc_Panel.Controls_Add(ca_ParameterBar);
            bc_Panel.Controls_Add(sc_ChartAndTable);
            // Each context menu is built when it opens, through these Opening handlers.
            unc_Chart.ContextMenuStrip_Chart_Opening += unc_Chart_ContextMenuStrip_Chart_Opening;
            ung_Table.ContextMenuStrip_Opening += ung_Table_ContextMenuStrip_Opening;
            bt_DetermineSensitivity.ContextMenuStrip = BaseControl.ContextMenuStripNew(bt_DetermineSensitivity_ContextMenuStrip_Opening);
            bt_ChartOptions.ContextMenuStrip = BaseControl.ContextMenuStripNew(bt_ChartOptions_ContextMenuStrip_Opening);
            bt_SensitivityDataGenerator.ContextMenuStrip = BaseControl.ContextMenuStripNew(bt_SensitivityDataGenerator_ContextMenuStrip_Opening);
            ColorChannelSelectorWinCtrl.ContextMenuStrip_Opening += ColorChannelSelectorWinCtrl_ContextMenuStrip_Opening;
            aun_SensitivityParameterValue.ContextMenuStrip_Opening += aun_SensitivityParameterValue_ContextMenuStrip_Opening;
            aun_ParameterMin.ContextMenuStrip_Opening += aun_ParameterMinMax_ContextMenuStrip_Opening;
            aun_ParameterMax.ContextMenuStrip_Opening += aun_ParameterMinMax_ContextMenuStrip_Opening;

            Load += this_Load;
            ReferenceAndClientRegisteredChanged += this_ReferenceAndClientRegisteredChanged;
            BitmapComparerMappingChanged += this_BitmapComparerMappingChanged;
            BitmapComparerMappingModified += this_BitmapComparerMappingModified;
            ColorsChanged += this_ColorsChanged;
            // Frame changes and frame replacement on the reference both go to the same handler.
            Reference_Frame_FrameChanged += BitmapManagedComparerSensitivityWinCtrl_Reference_Frame_FrameChanged;
            Reference_Frame_Changed += BitmapManagedComparerSensitivityWinCtrl_Reference_Frame_FrameChanged;
            bc_Panel.SizeChanged += bc_Panel_UpdateControl;
            #region HANDLED
            bt_DetermineSensitivity.Click += bt_DetermineSensitivity_Click;
            bt_ChartOptions.Click += bt_ChartOptions_Click;
            bt_SensitivityDataGenerator.Click += bt_SensitivityDataGenerator_Click;
            // All three axis fields share one handler, guarded by XXX_AxisUnitModeChanged_Active.
            aun_ParameterMin.AxisUnitModeChanged += XXX_AxisUnitModeChanged;
            aun_ParameterMax.AxisUnitModeChanged += XXX_AxisUnitModeChanged;
            aun_SensitivityParameterValue.AxisUnitModeChanged += XXX_AxisUnitModeChanged;
            un_SensitivityParameterPoints.ValueEntered += un_SensitivityParameterPoints_ValueEntered;
            // The range and parameter fields, in both axis and plain form, share one value-entered
            // handler.
            aun_ParameterMin.ValueEntered += XXX_ValueEntered;
            aun_ParameterMax.ValueEntered += XXX_ValueEntered;
            un_ParameterMin.ValueEntered += XXX_ValueEntered;
            un_ParameterMax.ValueEntered += XXX_ValueEntered;
            aun_SensitivityParameterValue.ValueEntered += XXX_ValueEntered;
            un_SensitivityParameterValue.ValueEntered += XXX_ValueEntered;
            ung_Table.FlagChanged += ung_Table_FlagChanged;
            #endregion

            es_DetermineSensitivity = new EventSynchronizer();
            // Recomputation runs from this synchronizer's validation event, at the period set just
            // below, and not directly from input events.
            es_DetermineSensitivity.EnableOnInvalidation = false;
            es_DetermineSensitivity.ValidationPeriod_ms = Update_Interval_ms;
            es_DetermineSensitivity.ValidationEvent += UpdateDetermineSensitivity_Worker;

            UpdateButtonAndToolTip();

            Tag = ToolStripItemSensitivityTag;

            // Keeps at most 20 past batches and starts them cleared.
            BitmapManagedComparerSensitivityBatch = new HistoryBuffer<BitmapManagedComparerSensitivityBatch>() { LengthMax = BitmapManagedComparerSensitivityBatch_LengthMax };
            BitmapManagedComparerSensitivityBatch_Clear();

            // Goes through the property rather than the field, so the setter's handling of null
            // applies.
            BitmapConvolutionFilter = null;

            // Limits channel selection to three and starts with the RGB color set.
            ColorChannelSelectorWinCtrl.ColorChannelMax = 3;
            Colors = ColorsRGB.Rxx;

            // Hands the panel, the labelled chart and the three buttons to the base control's
            // layout.
            Assign(bc_Panel, unc_Chart.BaseControlLabelledChart, bt_DetermineSensitivity, bt_ChartOptions, bt_SensitivityDataGenerator);

            // The field starts false, so this assigns true through the setter.
            ShowEvaluationTable = !ShowEvaluationTable;

            ToolTip_Active = true;

            // Selects spatial shift, the first default generator, and then applies the axis unit
            // mode to the fields.
            BitmapManagedComparerSensitivityDataGenerator = BitmapManagedComparerSensitivityDataGeneratorDefault[0];            
            UpdateAxisUnitMode();
        }

        /// <summary>
        /// Disables the synchronizer before disposing of it, then clears the reference so the check
        /// above prevents a second disposal.
        /// </summary>
        ~BitmapManagedComparerSensitivityWinCtrl()
        {
            if (es_DetermineSensitivity != null)
            {
                es_DetermineSensitivity.Enabled = false;
                es_DetermineSensitivity.Dispose();
                es_DetermineSensitivity = null;
            }
        }

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are the prefix, an underscore and a decimal number. For example, prefix "S"
            // with 0x0A gives "S_10", because int.ToString writes decimal.
            prefix += "_";

            info.AddValue(prefix + 0x00.ToString(), ClassVersion);

            unc_Chart.GetObjectData(prefix + 0x01.ToString(), info, context);
            info.AddValue(prefix + 0x0A.ToString(), this.BitmapManagedComparerSensitivityDataGeneratorAvailable);
            info.AddValue(prefix + 0x0B.ToString(), this.BitmapManagedComparerSensitivityDataGenerator);
            info.AddValue(prefix + 0x0C.ToString(), (int)this.SensitivityValueType_);
            info.AddValue(prefix + 0x0D.ToString(), (int)this.SensitivityDependencyType_);
            info.AddValue(prefix + 0x0E.ToString(), (int)this.SensitivityCompoundingMode_);
            info.AddValue(prefix + 0x0F.ToString(), this.SensitivityValueRelative_);
            info.AddValue(prefix + 0x10.ToString(), this.SensitivitySamplesPerParameter_);
            info.AddValue(prefix + 0x11.ToString(), this.SensitivityParameterPoints_);
            info.AddValue(prefix + 0x12.ToString(), (int)this.BitmapInterpolationMode_);
            info.AddValue(prefix + 0x13.ToString(), this.ScrambleParameterSequence_);
            // These two constants give keys "20" and "21", matching 0x14 and 0x15 in the run of
            // keys. The "21a" key, read only from version 5, carries the batch-start flag.
            info.AddValue(prefix + BitmapManagedComparerSensitivityBatch_LengthMax.ToString(), this.ClearChartAlways);
            info.AddValue(prefix + SensitivityParameterPointsDefault.ToString(), this.ClearChartOnRangeChange);
            info.AddValue(prefix + SensitivityParameterPointsDefault.ToString() + "a", this.ClearChartOnBatchStart);
            info.AddValue(prefix + 0x16.ToString(), this.ClearChartOnBitmapChange);
            info.AddValue(prefix + 0x17.ToString(), (int)this.SensitivityValueMode_);
            info.AddValue(prefix + 0x18.ToString(), (int)this.ReferenceBitmapProjectionMode_);
            info.AddValue(prefix + 0x19.ToString(), (int)this.ColorChartingMode_);
            info.AddValue(prefix + 0x1A.ToString(), this.UseColorChannelColor_);
            // The static range table is stored as two arrays, its enum keys as ints and its
            // ranges, and SetObjectData reads them back as a pair.
            info.AddValue(prefix + 0x1B.ToString(), SensitivityDependencyRangeFromType.ToIndexArray().Convert(sdtx => (int)sdtx));
            info.AddValue(prefix + 0x1C.ToString(), SensitivityDependencyRangeFromType.ToObjectArray());
            info.AddValue(prefix + 0x1D.ToString(), InvalidateDetermineSensitivity_Worker_OnChange_);
            info.AddValue(prefix + 0x1E.ToString(), ShowEvaluationTable_);
            info.AddValue(prefix + 0x1F.ToString(), ShowSensitivityDataGeneratorParameters_);
            // The filter object itself is stored, and may be null.
            info.AddValue(prefix + 0x20.ToString(), BitmapConvolutionFilter_);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Property setters called below can trigger nested loads, and this flag makes those
            // nested calls return at once.
            if (SetObjectDataActive) return;
            SetObjectDataActive = true;
            try
            {
                prefix += "_";

                int classVersion = info.GetInt32(prefix + 0x00.ToString());

                // Values are assigned through properties, so each setter's side effects run as if
                // a user had changed it.
                unc_Chart.SetObjectData(prefix + 0x01.ToString(), info, context);
                BitmapManagedComparerSensitivityDataGeneratorAvailable = info.GetValue<BitmapManagedComparerSensitivityDataGenerator[]>(prefix + 0x0A.ToString());
                BitmapManagedComparerSensitivityDataGenerator = info.GetValue<BitmapManagedComparerSensitivityDataGenerator>(prefix + 0x0B.ToString());
                SensitivityValueType = (BitmapManagedComparerSensitivityData.SensitivityValueTypes)info.GetInt32(prefix + 0x0C.ToString());
                SensitivityDependencyType = (BitmapManagedComparerSensitivityData.SensitivityDependencyTypes)info.GetInt32(prefix + 0x0D.ToString());
                SensitivityCompoundingMode = (BitmapManagedComparerAutoSearchWinCtrl.AutoSearchTargetModes)info.GetInt32(prefix + 0x0E.ToString());
                SensitivityValueRelative = info.GetBoolean(prefix + 0x0F.ToString());
                SensitivitySamplesPerParameter = info.GetInt32(prefix + 0x10.ToString());
                SensitivityParameterPoints = info.GetInt32(prefix + 0x11.ToString());
                BitmapInterpolationMode = (BitmapInterpolationMode)info.GetInt32(prefix + 0x12.ToString());
                ScrambleParameterSequence = info.GetBoolean(prefix + 0x13.ToString());
                ClearChartAlways = info.GetBoolean(prefix + BitmapManagedComparerSensitivityBatch_LengthMax.ToString());
                ClearChartOnRangeChange = info.GetBoolean(prefix + SensitivityParameterPointsDefault.ToString());
                // Versions before 5 have no batch-start key, so it loads as false. Versions before
                // 1 have no bitmap-change key, so that flag loads as true.
                ClearChartOnBatchStart = classVersion >= 5 ? info.GetBoolean(prefix + SensitivityParameterPointsDefault.ToString() + "a") : false;
                ClearChartOnBitmapChange = classVersion >= 1 ? info.GetBoolean(prefix + 0x16.ToString()) : true;
                // Version 2 added the value mode, and version 3 the projection mode, color
                // charting mode and channel-color flag. Note that the channel-color flag falls
                // back to true, while its field starts false.
                SensitivityValueMode = (classVersion >= 2 ? (BitmapManagedComparerSensitivityData.SensitivityValueModes)info.GetInt32(prefix + 0x17.ToString()) : BitmapManagedComparerSensitivityData.SensitivityValueModeDefault);
                ReferenceBitmapProjectionMode = (classVersion >= 3 ? (BitmapManagedComparerSensitivityData.ReferenceBitmapProjectionModes)info.GetInt32(prefix + 0x18.ToString()) : BitmapManagedComparerSensitivityData.ReferenceBitmapProjectionModeDefault);
                ColorChartingMode = (classVersion >= 3 ? (ColorChartingModes)info.GetInt32(prefix + 0x19.ToString()) : ColorChartingModeDefault);
                UseColorChannelColor = (classVersion >= 3 ? info.GetBoolean(prefix + 0x1A.ToString()) : true);
                // Before version 4 the shared range table is left unchanged. In the current
                // version, loading replaces the ranges for every instance.
                if (classVersion >= 4)
                {
                    SensitivityDependencyRangeFromType.Assign
                        (
                            info.GetValue<int[]>(prefix + 0x1B.ToString()).Convert(ix => (BitmapManagedComparerSensitivityData.SensitivityDependencyTypes)ix),
                            info.GetValue<UnitRangeScalar[]>(prefix + 0x1C.ToString())
                        );
                }
                // Older data turns the invalidation, table and generator-parameter flags on and
                // clears the filter.
                InvalidateDetermineSensitivity_Worker_OnChange = classVersion >= 4 ? info.GetBoolean(prefix + 0x1D.ToString()) : true;
                ShowEvaluationTable = classVersion >= 4 ? info.GetBoolean(prefix + 0x1E.ToString()) : true;
                ShowSensitivityDataGeneratorParameters = classVersion >= 4 ? info.GetBoolean(prefix + 0x1F.ToString()) : true;
                BitmapConvolutionFilter = classVersion >= 4 ? info.GetValue<IBitmapFConvolution>(prefix + 0x20.ToString()) : null;
            }
            finally
            {
                // Runs even when a read throws, so the guard is released and a loaded control
                // still refreshes its parameter fields from the restored settings.
                SetObjectDataActive = false;
                if (Loaded) UpdateParameterValueFromSaved();
            }
        }

        public override bool Pause
        {
            get
            {
                // Paused only when the base control is paused and the synchronizer is disabled.
                return base.Pause && !es_DetermineSensitivity.Enabled;
            }
            set
            {
                base.Pause = value;
                // The synchronizer runs exactly when not paused.
                es_DetermineSensitivity.Enabled = !value;
                // Reads the combined getter after both assignments. Pausing sets the cancel flag
                // so a worker that is running stops; resuming leaves the flag untouched.
                if (Pause)
                {
                    UpdateDetermineSensitivity_Worker_Cancel = true;
                }
            }
        }

        public override event EventHandler PauseChanged
        {
            // Subscribers are told when the synchronizer's Enabled changes, which the Pause setter
            // flips, and not on the base control's pause event.
            add { es_DetermineSensitivity.EnabledChanged += value; }
            remove { es_DetermineSensitivity.EnabledChanged -= value; }
        }
    }
}
