/*
 * A Windows Forms control that searches for the client image position (shift and rotation)
 * relative to a reference bitmap using interchangeable vector optimizers, and shows the search
 * progress as a chart together with read-only statistics fields. The constructor checks the
 * license, builds the chart, the parameter grid, the search-limit editor, the statistics fields
 * and three option buttons, and places them in one panel that is handed to Assign. The search loop
 * is driven by an EventSynchronizer that raises UpdateAutoSearch_Worker at most every
 * Update_Interval_ms, and its Enabled flag is coupled to Pause. AutoSearch can only be switched on
 * while the control is loaded, not paused and not restoring settings. Settings are saved under
 * numbered keys with a class version, and older saved data is read with version-dependent
 * fallbacks to the defaults.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Basics;

using Numerics;

namespace BasicsWinCtrl
{ /// <summary>
  /// Displaying <see cref="BitmapManaged"/> comparer results
  /// with autosearch functionality with control features.
  /// </summary>
  [System.ComponentModel.Description("Auto search client location to optimize passing rate.")]
  [Basics.DisplayShortNameAttribute("Search")]
  [System.ComponentModel.LicenseProviderAttribute(typeof(Basics.BaseLicenseProvider))]
  public partial class BitmapManagedComparerAutoSearchWinCtrl : BitmapManagedComparerBaseWinCtrl, IAxisUnitMode
  {
    #region GUI-Controls

    /// <summary>
    /// Progress chart, fixed to chart-only display that the user cannot switch; its own settings
    /// are saved under the sub-prefix "_1" of this control's prefix.
    /// </summary>
    private UnitNumberChartWinCtrl unc_Chart;

    /// <summary>
    /// All three buttons use push-button mode and each gets a context menu whose items are supplied
    /// by its own Opening handler, next to its Click handler.
    /// </summary>
    private ButtonWinCtrl bt_AutoSearch, bt_ChartOptions, bt_OptimizerOptions;

    /// <summary>
    /// Search-limit editor shown inside the panel; its AxisUnitModeChanged event is routed to
    /// XXX_AxisUnitModeChanged.
    /// </summary>
    private AutoSearchMaxWinCtrl asm_AutoSearchMax;

    /// <summary>
    /// Read-only statistics fields; all but the iteration count set TextNaN to "N/A", and the
    /// iteration count uses "-".
    /// </summary>
    private UnitNumberWinCtrl
      un_StatTimeTotal, un_StatTimePerIteration, un_StatSpatialSensitivity,
      un_StatError, un_StatIterations;

    /// <summary>
    /// Toggle button (not push-button mode) whose State is initialized from
    /// StatSpatialSensitivityGlobal and which is shown as the label counter control of the spatial
    /// sensitivity field.
    /// </summary>
    private ButtonWinCtrl bt_StatSpatialSensitivity;

    /// <summary>
    /// Container for the chart, parameter grid, limit editor and the five statistics fields;
    /// resizing it calls bc_Panel_UpdateControl.
    /// </summary>
    private BaseControl bc_Panel;

    private ParameterizedObjectGridWinCtrl pog_ParameterPanel;

    #endregion GUI-Controls

    #region Class variables

    /// <summary>Instance of dialog to set optimization search limits.</summary>
    public static InputDialog AutoSearchMaxDialog
    {  get
      { if (AutoSearchMaxDialog_ == null)
        { var asm_AutoSearchMax = new AutoSearchMaxWinCtrl();
          asm_AutoSearchMax.Orientation = Orientation.Horizontal;
          asm_AutoSearchMax.SizeAutoAdapt = true;
          AutoSearchMaxDialog_ = new InputDialog(asm_AutoSearchMax, "Enter optimization search limits");
          AutoSearchMaxDialog_.Text = "Search limits";
          // The dialog's outer size is derived from the embedded editor's size so that the editor
          // fills the client area. The dialog is static and built once on first access, so every
          // instance shares it, and its editor is a separate object from the instance field
          // asm_AutoSearchMax.
          AutoSearchMaxDialog_.Size = AutoSearchMaxDialog_.SizeFromClientSize(asm_AutoSearchMax.Size);
        }
        return AutoSearchMaxDialog_;
      }
    }
    /// <summary>
    /// Lazily created backing store of AutoSearchMaxDialog.
    /// </summary>
    private static InputDialog AutoSearchMaxDialog_;

    /// <summary>
    /// Builds the shared default optimizers on first access, and again whenever the array is null
    /// or empty: a Nelder-Mead optimizer and a systematic-walk optimizer, each with the iteration
    /// and step settings given in its initializer.
    /// </summary>
    public static Numerics.IOptimizerVector[] OptimizersAvailableDefault
    { get
      { if (OptimizersAvailableDefault_.IsNullOrEmpty())
        { OptimizersAvailableDefault_ = [new Numerics.OptimizerVector_NelderMead
                                                 { Iteration_regularize_max = 300, Iteration_regularize_min = 100, Error_regularize = 0.01,
                                                   SimplexStretchFactorAlpha = 0.6, Iteration_min = 3000 },
                                               new Numerics.OptimizerVector_SystematicWalk()
                                                 { StepSizeMaxDefault = 25.0, StepSizeMinDefault = 3e-5, StepSizeContractionFactor = 0.93, Iteration_min = 500 }];
          OptimizersAvailableDefault_.Iterate(x => x.DefaultPropertiesReinstantiate());
        }
        return OptimizersAvailableDefault_;
      }
    }
    /// <summary>Default available optimizers in all UN-CTRL classes.</summary>
    private static Numerics.IOptimizerVector[] OptimizersAvailableDefault_;
    /// <summary>
    /// Per-instance optimizer list built from CloneArray of the shared defaults when the field is
    /// initialized; the constructor selects its first entry, and the list is saved under key 10.
    /// </summary>
    private Numerics.IOptimizerVector[] OptimizersAvailable_ = OptimizersAvailableDefault.CloneArray();

    /// <summary>
    /// Currently selected optimizer, saved under key 11 after the list so that restoring sets the
    /// list first.
    /// </summary>
    private Numerics.IOptimizerVector Optimizer_;

    private SearchDataBlock SearchDataBlock_;

    private BitmapManaged Reference_;
    private BitmapManaged ClientUnregistered_;
    private RectangleF Reference_Frame_Frame;

    /// <summary>
    /// Returns a newly built set on every call, so callers can modify it without affecting the
    /// default; it serves as the field initializer and as the fallback for saved data older than
    /// class version 5.
    /// </summary>
    public static EnumSet<AutoSearchInitialPositions> AutoSearchInitialPositionSetDefault
    {  get { return new EnumSet<AutoSearchInitialPositions>(AutoSearchInitialPositions.CurrentPosition, AutoSearchInitialPositions.FitFiducials,
                                                                     AutoSearchInitialPositions.MatchFrameValueCenter, AutoSearchInitialPositions.MatchIsocenters); }
    }

    /// <summary>
    /// Yields the first shared default (the Nelder-Mead entry as built above); it is null only if
    /// the default array has no elements.
    /// </summary>
    private static Numerics.IOptimizerVector OptimizersDefault
    { get { return OptimizersAvailableDefault.LengthSafe() > 0 ? OptimizersAvailableDefault[0] : null; } }

    #region Auto Search

    public const AutoSearchRotationPoleModes AutoSearchRotationPoleModeDefault = AutoSearchRotationPoleModes.ReferenceValueCenter;
    private AutoSearchRotationPoleModes AutoSearchRotationPoleMode = AutoSearchRotationPoleModes.ReferenceValueCenterAtFrame;

    /// <summary>
    /// Limit on failed optimizer iterations, saved under key 25.
    /// </summary>
    private int StopOptimizerFailedIterationMax_ = StopOptimizerFailedIterationMax_Default;

    private bool StartOptimizerOnChange_ = false;

    private bool StatSpatialSensitivityGlobal_ = StatSpatialSensitivityGlobalDefault;

    private IterationNumberDisplayModes StatIterationNumberDisplayMode_ = IterationNumberDisplayModeDefault;

    /// <summary>
    /// Initial search positions, saved under key 33 as an int array and restored only from class
    /// version 5 on.
    /// </summary>
    private EnumSet<AutoSearchInitialPositions> AutoSearchInitialPositionSet_ = AutoSearchInitialPositionSetDefault;

    private bool AutoSearchInitialPositionSetSingleSelection_ = false;

    private bool AutoSearchInitialPositionSetIgnore = false;

    /// <summary>
    /// AutoSearch_ backs AutoSearch; AutoSearchKeepDataAlways_ backs AutoSearchKeepDataAlways and
    /// is saved under key 32 from class version 4 on.
    /// </summary>
    private bool AutoSearch_ = false, AutoSearchKeepData = false, AutoSearchKeepDataAlways_ = false, AutoSearchKeepDataAlwaysVoid = false;

    private bool AssignFiducialZeroReferenceWhenOptimizerStarts_ = AssignFiducialZeroReferenceWhenOptimizerStartsDefault;

    public const AutoSearchTargetModes AutoSearchTargetModeDefault = AutoSearchTargetModes.ArithmeticAverage;
    /// <summary>
    /// Each of these three settings has a public default constant and an instance field; the fields
    /// are saved as Int32 under keys 12, 13 and 14.
    /// </summary>
    private AutoSearchTargetModes AutoSearchTargetMode_ = AutoSearchTargetModes.ArithmeticAverage;

    public const AutoSearchParameters AutoSearchParameterDefault = AutoSearchParameters.ShiftAndRotate;
    private AutoSearchParameters AutoSearchParameter_ = AutoSearchParameters.ShiftAndRotate;

    public const AutoSearchTargetValues AutoSearchTargetValueDefault = AutoSearchTargetValues.PassingRate;
    private AutoSearchTargetValues AutoSearchTargetValue_ = AutoSearchTargetValues.PassingRate;

    #endregion

    #region Chart

    public const ChartArguments ChartArgumentDefault = ChartArguments.IterationIndex;
    /// <summary>
    /// Chart argument, function and failed-iteration mode are saved as Int32 under keys 19 to 21;
    /// the format of key 21 depends on the class version.
    /// </summary>
    private ChartArguments ChartArgument_ = ChartArguments.IterationIndex;

    public const ChartFunctions ChartFunctionDefault = ChartFunctions.AutoSearchTargetValue;
    private ChartFunctions ChartFunction_ = ChartFunctions.AutoSearchTargetValue;

    public const ChartFailedIterationModes ChartFailedIterationModeDefault = ChartFailedIterationModes.SuppressButCount;
    private ChartFailedIterationModes ChartFailedIterationMode_ = ChartFailedIterationModes.SuppressButCount;

    /// <summary>
    /// Saved under key 22, followed by ChartMaxNumberOfShownValues_ under key 23.
    /// </summary>
    private bool ChartShowAllColorChannels_ = false;

    private int ChartMaxNumberOfShownValues_ = ChartMaxNumberOfShownValuesDefault;

    #endregion Chart

    #region Test

    /// <summary>
    /// Saved under key 24.
    /// </summary>
    private bool ShowOptimizerParmeters_ = false;

    #endregion Test

    /// <summary>
    /// These three display flags are saved under keys 26 to 28; data older than class version 1
    /// falls back to their defaults.
    /// </summary>
    private bool ShowRotationPoleWhenOptimizing_ = ShowRotationPoleWhenOptimizingDefault;
    private bool ShowAutoSearchMax_ = ShowAutoSearchMaxDefault;
    private bool ShowAutoSearchStatistics_ = ShowAutoSearchStatisticsDefault;

    /// <summary>
    /// Copied into es_AutoSearch.ValidationPeriod_ms once in the constructor, so a later change to
    /// this field does not reach the synchronizer.
    /// </summary>
    private int Update_Interval_ms = 250;

    /// <summary>
    /// Set while SetObjectData runs: it blocks re-entry into SetObjectData, and it makes the
    /// AutoSearch setter force false, so restoring settings never starts a search.
    /// </summary>
    private bool SetObjectDataActive = false;

    private bool XXX_AxisUnitModeChanged_Active = false;

    #endregion Class variables

    #region Class parameters

    //saved class version
    private const int ClassVersion = 6;

    /// <summary>Tag name identifying tool strip item/control of this class.</summary>
    public const string ToolStripItemAutoSearchTag = "AutoSearch";

    public const string txt_NoData = "no data"; 

    #endregion Class parameters

    #region Constructors

    /// <summary>Construct empty <see cref="BitmapManagedComparerAutoSearchWinCtrl"/>.</summary>
    /// <exceptions><see cref="System.ComponentModel.LicenseManager.Validate"/>:
    /// A <see cref="System.ComponentModel.LicenseException"/> is thrown when the member can't be used in the current licensing mode.</exceptions>
    public BitmapManagedComparerAutoSearchWinCtrl()
    {
      // The license is obtained from LicenseManager, and its key must equal the type's GUID string
      // exactly; any difference throws before any control is built.
      Type T = typeof(BitmapManagedComparerAutoSearchWinCtrl);
      License L = LicenseManager.Validate(T, this);
      if (L.LicenseKey.CompareTo(T.GUID.ToString()) != 0)
        throw new Exception("License for '" + this.GetType().FullName + "' was not granted.");

      #region Gui controls

      // The option buttons use push-button mode, and all three share ButtonImagePadding with the
      // spatial sensitivity toggle.
      bt_AutoSearch = new ButtonWinCtrl() // logic mode button
      { ImagePadding = ButtonImagePadding, PushButtonMode = true };

      bt_ChartOptions = new ButtonWinCtrl() // logic mode button
      { ImagePadding = ButtonImagePadding, PushButtonMode = true };

      bt_OptimizerOptions = new ButtonWinCtrl() // logic mode button
      { ImagePadding = ButtonImagePadding, PushButtonMode = true };

      // The chart is configured once here: chart-only display, user-defined title mode and the
      // label text "progress".
      unc_Chart = new UnitNumberChartWinCtrl();
      unc_Chart.DisplayMode = UnitNumberChartWinCtrl.DisplayModes.ChartOnly;
      unc_Chart.DisplayModeUserChangable = false;
      unc_Chart.DataSource_RangeWideningFac_2D
        (unc_Chart.DataSource_RangeWideningFac_2D_UserDefX,
         unc_Chart.DataSource_RangeWideningFac_2D_UserDefY, false, false);
      unc_Chart.LabelChart.Text = "progress";
      unc_Chart.TitleModeChart = UnitNumberChartWinCtrl.TitleModes.UserDef;

      // Editable parameter grid without object reference display; its back color is taken from
      // this control at construction.
      pog_ParameterPanel = new ParameterizedObjectGridWinCtrl();
      pog_ParameterPanel.BackColor = BackColor;
      pog_ParameterPanel.SizeAutoAdapt = true;
      pog_ParameterPanel.ShowObjReference = false;
      pog_ParameterPanel.ReadOnly = false;

      // Instance editor for the search limits, separate from the one inside the shared static
      // dialog.
      asm_AutoSearchMax = new AutoSearchMaxWinCtrl();
      asm_AutoSearchMax.SizeAutoAdapt = true;

      bt_StatSpatialSensitivity = new ButtonWinCtrl() { ImagePadding = ButtonImagePadding, PushButtonMode = false }; // logic mode button
      bt_StatSpatialSensitivity.State = StatSpatialSensitivityGlobal;

      un_StatSpatialSensitivity = new UnitNumberWinCtrl();
      un_StatSpatialSensitivity.SizeAutoAdapt = true;
      un_StatSpatialSensitivity.LabelText = "spatial sensitivity";
      un_StatSpatialSensitivity.BaseControlLabelled.ToolTip_Caption = "Spatial sensitivity with respect to optimization target" +
                                                                    "\nSpatial sensitivity is change of optimization target per shifted distance" +
                                                                    "\nat isocenter when approaching to optimum location.";
      // Places the global/local toggle next to the spatial sensitivity label.
      un_StatSpatialSensitivity.LabelCounterControl = bt_StatSpatialSensitivity;
      un_StatSpatialSensitivity.ReadOnly = true;
      un_StatSpatialSensitivity.TextNaN = "N/A";

      un_StatError = new UnitNumberWinCtrl();
      un_StatError.SizeAutoAdapt = true;
      un_StatError.LabelText = "local error";
      un_StatError.BaseControlLabelled.ToolTip_Caption = "Estimated local error of the optimized solution." +
                                                       "\nOptimization search is global, i.e. error can only be estimated with respect to local extremum.";
      un_StatError.ReadOnly = true;
      un_StatError.UnitId = Basics.UnitId.RelativeError;
      un_StatError.TextNaN = "N/A";

      un_StatTimePerIteration = new UnitNumberWinCtrl();
      un_StatTimePerIteration.SizeAutoAdapt = true;
      un_StatTimePerIteration.LabelText = "per iteration";
      un_StatTimePerIteration.BaseControlLabelled.ToolTip_Caption = "Time per iteration.";
      un_StatTimePerIteration.ReadOnly = true;
      un_StatTimePerIteration.UnitId = Basics.UnitId.TimePerEvent;
      un_StatTimePerIteration.TextNaN = "N/A";

      un_StatTimeTotal = new UnitNumberWinCtrl();
      un_StatTimeTotal.SizeAutoAdapt = true;
      un_StatTimeTotal.LabelText = "total time";
      un_StatTimeTotal.BaseControlLabelled.ToolTip_Caption = "Total iteration time.";
      un_StatTimeTotal.ReadOnly = true;
      un_StatTimeTotal.UnitId = Basics.UnitId.Time;
      un_StatTimeTotal.TextNaN = "N/A";

      un_StatIterations = new UnitNumberWinCtrl();
      un_StatIterations.ReadOnly = true;
      un_StatIterations.LabelText = "iterations";
      un_StatIterations.UnitId = Basics.UnitId.NoneInteger;
      un_StatIterations.SizeAutoAdapt = true;
      un_StatIterations.TextNaN = "-";
      #endregion Gui controls

      #region BaseControl

      // Every control that the layout handler arranges is added to the panel here; the buttons are
      // not, because they go to Assign as a separate array.
      bc_Panel = new BaseControl();
      bc_Panel.Controls_Add(unc_Chart);
      bc_Panel.Controls_Add(pog_ParameterPanel);
      bc_Panel.Controls_Add(asm_AutoSearchMax);
      bc_Panel.Controls_Add(un_StatError);
      bc_Panel.Controls_Add(un_StatSpatialSensitivity);
      bc_Panel.Controls_Add(un_StatTimePerIteration);
      bc_Panel.Controls_Add(un_StatTimeTotal);
      bc_Panel.Controls_Add(un_StatIterations);

      #endregion BaseControl

      #region Event handling

      // setup context menus

      unc_Chart.ContextMenuStrip_Chart_Opening += unc_Chart_ContextMenuStrip_Chart_Opening;
      // Each context menu is created with an Opening handler, so its items are built when the menu
      // opens and not here.
      bt_AutoSearch.ContextMenuStrip = BaseControl.ContextMenuStripNew(bt_AutoSearch_ContextMenuStrip_Opening);
      bt_ChartOptions.ContextMenuStrip = BaseControl.ContextMenuStripNew(bt_ChartOptions_ContextMenuStrip_Opening);
      bt_OptimizerOptions.ContextMenuStrip = BaseControl.ContextMenuStripNew(bt_OptimizerOptions_ContextMenuStrip_Opening);
      // The color channel selector's menu is extended through its Opening event rather than
      // replaced.
      ColorChannelSelectorWinCtrl.ContextMenuStrip_Opening += ColorChannelSelectorWinCtrl_ContextMenuStrip_Opening;
      un_StatIterations.ContextMenuStrip = BaseControl.ContextMenuStripNew(un_StatIterations_ContextMenuStrip_Opening);

      // execution

      ForeColorChanged += UpdateColor;
      // Foreground and background changes both go to UpdateColor.
      BackColorChanged += UpdateColor;

      // Changes to the watched units and to the standard watched units are handled by the same
      // method.
      UnitsWatchedChanged += this_UnitsWatchedChanged;
      UnitsWatchedStandardChanged += this_UnitsWatchedChanged;
      ColorsChanged += this_ColorsChanged;

      ReferenceAndClientRegisteredChanged += this_ReferenceAndClientRegisteredChanged;
      BitmapComparerMappingChanged += this_BitmapComparerMappingChanged;

      bc_Panel.SizeChanged += bc_Panel_UpdateControl;

      bt_AutoSearch.Click += bt_AutoSearch_Click;
      bt_ChartOptions.Click += bt_ChartOptions_Click;
      bt_OptimizerOptions.Click += bt_OptimizerOptions_Click;
      bt_StatSpatialSensitivity.Click += bt_StatSpatialSensitivity_Click;
      asm_AutoSearchMax.AxisUnitModeChanged += XXX_AxisUnitModeChanged;

      // The synchronizer is not enabled by invalidation; it raises UpdateAutoSearch_Worker as its
      // validation event at the given period. Its Enabled flag is set by the Pause setter and its
      // EnabledChanged event is exposed as PauseChanged.
      es_AutoSearch = new EventSynchronizer();
      es_AutoSearch.EnableOnInvalidation = false;
      es_AutoSearch.ValidationPeriod_ms = Update_Interval_ms;
      es_AutoSearch.ValidationEvent += UpdateAutoSearch_Worker;

      #endregion Event handling

      #region Default

      AutoSearchAngleMax = AutoSearchAngleMax_PreDef[10];
      // X and Y take the same predefined shift entry, while SameXY stays false so that they can
      // later be set independently.
      AutoSearchShiftMax = new PointF((float)AutoSearchShiftMax_PreDef[9], (float)AutoSearchShiftMax_PreDef[9]);
      AutoSearchShiftMaxSameXY = false;
      // Selects the first entry of this instance's cloned list, which is the Nelder-Mead optimizer
      // as built in the defaults.
      Optimizer = OptimizersAvailable[0];
      // Refreshes the button, the watched units and the sensitivity unit after the defaults above
      // have been assigned.
      UpdateButton();
      UpdateUnitsWatched();
      UpdateStatSpatialSensitivityUnit();

      Tag = ToolStripItemAutoSearchTag;

      // The channel limit is set before Colors, so the color assignment below already works within
      // a limit of three channels.
      ColorChannelSelectorWinCtrl.ColorChannelMax = 3;
      Colors = ColorsRGB.RGB;   // colors last to update chart and everything referring to colors

      // Hands over the panel, the chart's labelled control and the three option buttons in display
      // order to the base layout.
      Assign(bc_Panel, unc_Chart.BaseControlLabelledChart, [bt_AutoSearch, bt_OptimizerOptions, bt_ChartOptions]);
      ToolTip_Active = true;

      #endregion Default
    }

    #endregion Constructors

    #region ISerializable

    /// <summary>
    /// Every key has the form prefix + "_" + number; for example, prefix "cmp" gives "cmp_0" for
    /// the version and "cmp_12" for the target mode, and the chart appends its own suffixes to
    /// "cmp_1".
    /// </summary>
    public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    { prefix += "_";

      // Writing the class version under key 0 lets SetObjectData choose which keys exist and how
      // key 21 is decoded.
      info.AddValue(prefix + 0.ToString(), ClassVersion);

      // prefix + 1 is string concatenation, so the chart receives "cmp_1" as its own prefix.
      unc_Chart.GetObjectData(prefix + 1, info, context);

      info.AddValue(prefix + 10.ToString(), OptimizersAvailable_);
      info.AddValue(prefix + 11.ToString(), Optimizer_);	// note: setting parameter takes some ms -> keep at the end for the case it has to wait until everything else is done/updated

      info.AddValue(prefix + 12.ToString(), (Int32)AutoSearchTargetMode_);
      info.AddValue(prefix + 13.ToString(), (Int32)AutoSearchParameter_);
      info.AddValue(prefix + 14.ToString(), (Int32)AutoSearchTargetValue_);
      info.AddValue(prefix + 15.ToString(), AutoSearchAngleMax);
      info.AddValue(prefix + 16.ToString(), AutoSearchShiftMax.X);
      info.AddValue(prefix + 17.ToString(), AutoSearchShiftMax.Y);
      info.AddValue(prefix + 18.ToString(), AutoSearchShiftMaxSameXY);
      info.AddValue(prefix + 19.ToString(), (Int32)ChartArgument_);
      info.AddValue(prefix + 20.ToString(), (Int32)ChartFunction_);
      info.AddValue(prefix + 21.ToString(), (Int32)ChartFailedIterationMode_);
      info.AddValue(prefix + 22.ToString(), ChartShowAllColorChannels_);
      info.AddValue(prefix + 23.ToString(), ChartMaxNumberOfShownValues_);
      info.AddValue(prefix + 24.ToString(), ShowOptimizerParmeters_);
      info.AddValue(prefix + 25.ToString(), StopOptimizerFailedIterationMax_);
      info.AddValue(prefix + 26.ToString(), ShowRotationPoleWhenOptimizing_);
      info.AddValue(prefix + 27.ToString(), ShowAutoSearchMax_);
      info.AddValue(prefix + 28.ToString(), ShowAutoSearchStatistics_);
      info.AddValue(prefix + 29.ToString(), StatSpatialSensitivityGlobal_);
      info.AddValue(prefix + 30.ToString(), AssignFiducialZeroReferenceWhenOptimizerStarts_);
      info.AddValue(prefix + 31.ToString(), (int)StatIterationNumberDisplayMode_);
      info.AddValue(prefix + 32.ToString(), AutoSearchKeepDataAlways_);
      // The enum set is stored as a plain int array, one element per contained position.
      info.AddValue(prefix + 33.ToString(), AutoSearchInitialPositionSet_.ToArray().Convert(asipx => (int)asipx));
      info.AddValue(prefix + 34.ToString(), AutoSearchInitialPositionSetSingleSelection_);
    }

    /// <summary>
    /// Returns at once when already restoring; the finally block clears the flag even if a key is
    /// missing or a read throws.
    /// </summary>
    public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    { if (SetObjectDataActive) return; 
      SetObjectDataActive = true;

      try
      {
        prefix += "_";

        // The stored version decides which keys are read; keys added after that version are
        // replaced by defaults.
        int ClassVersionR = info.GetInt32(prefix + 0.ToString());

        unc_Chart.SetObjectData(prefix + 1, info, context);

        // The list is restored before the selected optimizer, mirroring the write order.
        OptimizersAvailable = (ArrayReadOnlyScalar<IOptimizerVector>)info.GetValue<IOptimizerVector[]>(prefix + 10.ToString());
        Optimizer = info.GetValue<IOptimizerVector>(prefix + 11.ToString());

        AutoSearchTargetMode = (AutoSearchTargetModes)info.GetInt32(prefix + 12.ToString());
        AutoSearchParameter = (AutoSearchParameters)info.GetInt32(prefix + 13.ToString());
        AutoSearchTargetValue = (AutoSearchTargetValues)info.GetInt32(prefix + 14.ToString());
        AutoSearchAngleMax = info.GetSingle(prefix + 15.ToString());
        AutoSearchShiftMax = new PointF(info.GetSingle(prefix + 16.ToString()), info.GetSingle(prefix + 17.ToString()));
        AutoSearchShiftMaxSameXY = info.GetBoolean(prefix + 18.ToString());
        ChartArgument = (ChartArguments)info.GetInt32(prefix + 19.ToString());
        ChartFunction = (ChartFunctions)info.GetInt32(prefix + 20.ToString());
        // Saved data from class version 3 on holds the enum as an integer. Older data holds a
        // boolean under the same key: true maps to SuppressButCount and false maps to Show.
        ChartFailedIterationMode = ClassVersionR >= 3 ? (ChartFailedIterationModes)info.GetInt32(prefix + 21.ToString()) : info.GetBoolean(prefix + 21.ToString()) ? ChartFailedIterationModes.SuppressButCount : ChartFailedIterationModes.Show;
        ChartShowAllColorChannels = info.GetBoolean(prefix + 22.ToString());
        ChartMaxNumberOfShownValues = info.GetInt32(prefix + 23.ToString());
        ShowOptimizerParmeters = info.GetBoolean(prefix + 24.ToString());
        StopOptimizerFailedIterationMax = info.GetInt32(prefix + 25.ToString());
        // Version 0 data has no keys 26 to 28, so the defaults are used instead.
        ShowRotationPoleWhenOptimizing = ClassVersionR >= 1 ? info.GetBoolean(prefix + 26.ToString()) : ShowRotationPoleWhenOptimizingDefault;
        ShowAutoSearchMax = ClassVersionR >= 1 ? info.GetBoolean(prefix + 27.ToString()) : ShowAutoSearchMaxDefault;
        ShowAutoSearchStatistics = ClassVersionR >= 1 ? info.GetBoolean(prefix + 28.ToString()) : ShowAutoSearchStatisticsDefault;
        // Key 29 exists from version 2 on, and keys 30 and 31 from version 3 on.
        StatSpatialSensitivityGlobal = ClassVersionR >= 2 ? info.GetBoolean(prefix + 29.ToString()) : StatSpatialSensitivityGlobalDefault;
        AssignFiducialZeroReferenceWhenOptimizerStarts = ClassVersionR >= 3 ? info.GetBoolean(prefix + 30.ToString()) : AssignFiducialZeroReferenceWhenOptimizerStartsDefault;
        StatIterationNumberDisplayMode = ClassVersionR >= 3 ? (IterationNumberDisplayModes)info.GetInt32(prefix + 31.ToString()) : IterationNumberDisplayModeDefault;
        // Key 32 exists from version 4 on; older data turns KeepDataAlways off.
        AutoSearchKeepDataAlways = ClassVersionR >= 4 ? info.GetBoolean(prefix + 32.ToString()) : false;
        // Each stored int is cast back to the enum and the results form a new set; version 4 and
        // older data gets a fresh default set.
        AutoSearchInitialPositionSet = ClassVersionR >= 5 ? new EnumSet<AutoSearchInitialPositions>(info.GetValue<Int32[]>(prefix + 33.ToString()).Convert(ix => (AutoSearchInitialPositions)ix)) : AutoSearchInitialPositionSetDefault;
        AutoSearchInitialPositionSetSingleSelection = ClassVersionR >= 5 ? info.GetBoolean(prefix + 34.ToString()) : false;
      }
      finally { SetObjectDataActive = false; }
    }

    #endregion ISerializable

    #region Properties

    #region Auto search

    /// <summary>
    /// Reports paused only when the base is paused and the synchronizer is also disabled.
    /// </summary>
    public override bool Pause
    { get { return base.Pause && !es_AutoSearch.Enabled; }

      // The base is set first and the synchronizer second, and then the combined getter is
      // checked. For example, setting true disables the synchronizer, the getter returns true, and
      // any running search is switched off.
      set
      { base.Pause = value;
        es_AutoSearch.Enabled = !value;
        if (Pause)
          AutoSearch = false;
      }
    }

    /// <summary>
    /// Subscribers are attached to the synchronizer's EnabledChanged event, so they are notified
    /// when the synchronizer's Enabled state changes rather than by the base class.
    /// </summary>
    public override event EventHandler PauseChanged
    { add { es_AutoSearch.EnabledChanged += value; }

      remove { es_AutoSearch.EnabledChanged -= value; }
    }

    private EventSynchronizer es_AutoSearch;

    public AxisUnitModes AxisUnitMode
    { get { return AxisUnitMode_; }

      // An undefined enum value is replaced by Pixel. If the mode really changes, it is passed on
      // to the limit editor, the watched units are updated, a replot is requested through
      // InvokeSmart, and only then is the event raised.
      set
      { if (!Enum.IsDefined(typeof(AxisUnitModes), value)) value = AxisUnitModes.Pixel;
        if (AxisUnitMode_ == value) return;

        AxisUnitMode_ = value;
        asm_AutoSearchMax.AxisUnitMode = AxisUnitMode;
        UpdateUnitsWatched();
        InvokeSmart (new EventHandler(UpdateAutoSearch_Plot));

        AxisUnitModeChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    private AxisUnitModes AxisUnitMode_ = AxisUnitModes.Pixel;
    public event EventHandler AxisUnitModeChanged;

    public UnitNumberChartWinCtrl UnitNumberChartWinCtrl
    { get { return unc_Chart; } }

    #region Upwards referring properties

    /// <summary>
    /// Searches the parent chain for the registration/result tab control and returns null if none
    /// is found.
    /// </summary>
    public BitmapManagedRegistrationAndResultTabWinCtrl BitmapManagedRegistrationAndResultTabWinCtrl
    {  get { return this.FindParentOfType<BitmapManagedRegistrationAndResultTabWinCtrl>(6); } }

    public BitmapManagedRegistrationWinCtrl BitmapManagedRegistrationWinCtrl
    { get
      { var BMRRTWC = BitmapManagedRegistrationAndResultTabWinCtrl;
        // Null when there is no such tab ancestor; otherwise the registration control is searched
        // among that tab's children.
        return BMRRTWC == null ? null : BMRRTWC.FindChildOfType<BitmapManagedRegistrationWinCtrl>(5);
      }
    }

    #endregion Upwards referring properties

    #endregion Auto Search

    #region Chart

    public Label LabelChart => unc_Chart.LabelChart;

    public BaseControlLabelled BaseControlLabelledChart => unc_Chart.BaseControlLabelledChart;

    public bool AutoSearch
    { get { return AutoSearch_; }

      // Any request is turned into false while the control is not loaded, is paused or is
      // restoring settings. For example, calling AutoSearch = true while paused stops a running
      // search or does nothing.
      set
      { if (!Loaded || Pause || SetObjectDataActive) value = false;
        if (AutoSearch_ == value) return;

        // The flag is stored before the button and the synchronizer are updated, so both already
        // see the new state, and the event is raised last.
        AutoSearch_ = value;
        UpdateButton();
        UpdateAutoSearch_Enable();

        AutoSearchChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    private bool UpdateAutoSearch_Worker_Active = false, UpdateAutoSearch_Worker_ObjectiveFct_Active = false, UpdateAutoSearch_Plot_Active = false, UpdateAutoSearch_Stat_Active = false;

    public event EventHandler AutoSearchChanged;

    public bool AutoSearchKeepDataAlways
    { get { return AutoSearchKeepDataAlways_; }

      // Only a real change updates the button and raises AutoSearchKeepDataAlwaysChanged.
      set
      { if (AutoSearchKeepDataAlways_ == value) return;
        AutoSearchKeepDataAlways_ = value;
        UpdateButton();
        AutoSearchKeepDataAlwaysChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    public event EventHandler AutoSearchKeepDataAlwaysChanged;

    #endregion Chart

    #endregion Properties

    #region Local methods

    /// <summary>Distance features.</summary>
    private double ObjectiveFct_PenaltyWeight = 1.0;

    #region Auto search

    /// <summary>
    /// Takes the points of the given channels, averages X and Y separately in double precision and
    /// converts the results back to float. For example, points (1, 2) and (3, 6) give (2, 4).
    /// </summary>
    public static PointF PointsAverage(ArrayOfAnyType<ColorChannel, PointF> Points, ColorChannel[] cc)
    {  var PA = Points.ToObjectArray(cc);
       return new PointF(PA.Convert(x => (double)x.X).Statistics().Ave.ToFloat(), 
                         PA.Convert(x => (double)x.Y).Statistics().Ave.ToFloat());
    }

    #endregion Auto Search

    #endregion Local methods
  } // class BitmapManagedComparerAutoSearchWinCtrl

} // namespace BasicsWinCtrl
