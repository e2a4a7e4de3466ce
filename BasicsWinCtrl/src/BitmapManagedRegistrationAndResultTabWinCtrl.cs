namespace BasicsWinCtrl
{
    using Basics;
    using Resources;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Windows.Forms;

    #region class BitmapManagedRegistrationAndResultTabWinCtrl
    /// <summary>
    /// Provides tools for registering (resampling / interpolating) and  comparing a client image to a reference image.
    /// </summary>
    [LicenseProvider(typeof(BaseLicenseProvider))]
    [ConfigurationBaseControl("image registration", "inireg", 16)]
    public class BitmapManagedRegistrationAndResultTabWinCtrl : BaseControl, IRecurSerializable, IPausable, IAxisUnitMode
    {
        #region constant values of type int
        /// <summary>
        /// The the version number of the class -- one element of a serialized object.
        /// </summary>
        private const int ClassVersion = 12;
        /// <summary>
        /// Minimal size of the first panel if the two panels are shown column wise. The buttons have some space, the second part might be invisible.
        /// </summary>
        private const int Panel1MinSize = 120;
        #endregion // constant values of type int

        #region constant values of type string
        private const string txt_View = "Projection";
        private const string txt_Map = "Map";
        private const string txt_IsoMap = "Isomap";
        private const string txt_Surface = "Surface";
        private const string txt_IsoLines = "Isolines";
        private const string txt_Statistics = "Statistics";
        private const string txt_Profile = "Profile";
        private const string txt_AreaHistogram = "Area Hist";
        private const string txt_PassRateVsParam = "Pass Rate";
        private const string txt_NoiseAnalysis = "Noise";
        private const string txt_AutoSearch = "Optimize";
        private const string txt_Sensitivity = "Sensitivity";
        #endregion // constant values of type string

        #region static fields of type Size
        /// <summary>
        /// Image size used for images of tabs.
        /// </summary>
        private static Size TabImageSize = TabWinCtrl.ImageSizeDefault;
        #endregion // static fields of type Size

        #region private fields of type BitmapManagedRegistrationWinCtrl
        /// <summary>
        /// Registers a client image to a reference image.
        /// </summary>
        private BitmapManagedRegistrationWinCtrl _bmrRegistrar;
        #endregion // private fields of type BitmapManagedRegistrationWinCtrl

        #region private fields of type BitmapManagedEditorWinCtrl
        /// <summary>
        /// Control to show a BitmapManaged.
        /// </summary>
        private BitmapManagedEditorWinCtrl _bmeEditor;
        #endregion // private fields of type BitmapManagedEditorWinCtrl

        #region private fields of type BitmapManagedComparerMapWinCtrl
        /// <summary>
        /// Compares two BitmapManaged in an a control showing the difference.
        /// </summary>
        private BitmapManagedComparerMapWinCtrl _bmcmMap;
        #endregion // private fields of type BitmapManagedComparerMapWinCtrl

        #region private fields of type BitmapManagedComparerIsoMapWinCtrl
        /// <summary>
        /// Compares two BitmapManaged in an a contour based control showing the difference.
        /// </summary>
        private BitmapManagedComparerIsoMapWinCtrl _bmcimIsoMap;
        #endregion // private fields of type BitmapManagedComparerIsoMapWinCtrl

        #region private fields of type BitmapManagedComparerSurface3DWinCtrl
        /// <summary>
        /// Compares two BitmapManaged in a surface 3d form showing the difference.
        /// </summary>
        private BitmapManagedComparerSurface3DWinCtrl _bmcs3DSurface;
        #endregion // private fields of type BitmapManagedComparerSurface3DWinCtrl

        #region private fields of type BitmapManagedComparerIsoLinesWinCtrl
        /// <summary>
        /// Compares two BitmapManaged in an a control showing isolines of the difference.
        /// </summary>
        private BitmapManagedComparerIsoLinesWinCtrl _bmcilIsoLines;
        #endregion // private fields of type BitmapManagedComparerIsoLinesWinCtrl

        #region private fields of type BitmapManagedComparerProfileWinCtrl
        /// <summary>
        /// Compares two BitmapManaged in an a control showing a projected profile of the difference.
        /// </summary>
        private BitmapManagedComparerProfileWinCtrl _bmcpProfile;
        #endregion // private fields of type BitmapManagedComparerProfileWinCtrl

        #region private fields of type BitmapManagedComparerHistogramWinCtrl
        /// <summary>
        /// Compares two BitmapManaged in a control showing the difference as a histogram.
        /// </summary>
        private BitmapManagedComparerHistogramWinCtrl _bmchHistogram;
        #endregion // private fields of type BitmapManagedComparerHistogramWinCtrl

        #region private fields of type BitmapManagedComparerAreaHistogramWinCtrl
        /// <summary>
        /// Compares two BitmapManaged in a control showing the area histogram of the difference.
        /// </summary>
        private BitmapManagedComparerAreaHistogramWinCtrl _bmahAreaHistogram;
        #endregion // private fields of type BitmapManagedComparerAreaHistogramWinCtrl

        #region private fields of type BitmapManagedComparerPassingRateVsParameterWinCtrl
        /// <summary>
        /// Compares two BitmapManaged in a control showing the rate of values fitting to a specified range.
        /// </summary>
        private BitmapManagedComparerPassingRateVsParameterWinCtrl _bmprPassRateVsParam;
        #endregion // private fields of type BitmapManagedComparerPassingRateVsParameterWinCtrl

        #region private fields of type BitmapManagedComparerNoiseWinCtrl
        /// <summary>
        /// Compares two BitmapManaged in a control showing the electronic image noise.
        /// </summary>
        private BitmapManagedComparerNoiseWinCtrl _bmnNoiseAnalysis;
        #endregion // private fields of type BitmapManagedComparerNoiseWinCtrl

        #region private fields of type BitmapManagedComparerAutoSearchWinCtrl
        /// <summary>
        /// Compares two BitmapManaged in a control trying to find the image misalignment.
        /// </summary>
        private BitmapManagedComparerAutoSearchWinCtrl _bmasAutoSearch;
        #endregion // private fields of type BitmapManagedComparerAutoSearchWinCtrl

        #region private fields of type BitmapManagedComparerSensitivityWinCtrl
        /// <summary>
        /// Compares two BitmapManaged in a control trying to find the image sensitivity using the image misalignment and the comparer map.
        /// </summary>
        private BitmapManagedComparerSensitivityWinCtrl _bmsSensitivity;
        #endregion // private fields of type BitmapManagedComparerSensitivityWinCtrl

        #region private fields of type List<TabPageWinCtrl>
        /// <summary>
        /// Lists all possible tabs.
        /// </summary>
        private List<TabPageWinCtrl> _lstTabs;
        /// <summary>
        /// Lists all tabs which can be displayed.
        /// </summary>
        private List<string> _lstTabTagIncluded;
        #endregion // private fields of type List<TabPageWinCtrl>

        #region private fields of type TabWinCtrl
        /// <summary>
        /// Tabbed interface of different controls.
        /// </summary>
        private TabWinCtrl _tcPanel;
        #endregion // private fields of type TabWinCtrl

        #region private fields of type SplitContainerWinCtrl
        /// <summary>
        /// Container containing the registration selection and control and the tab control showing the results.
        /// </summary>
        private SplitContainerWinCtrl _scRegistrarAndTab;
        #endregion // private fields of type SplitContainerWinCtrl

        #region private fields of type ToolStripMenuItem
        /// <summary>
        /// Menu item containing tool tools.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem tsmi_Configuration;
        #endregion // private fields of type ToolStripMenuItem

        #region private fields of type EventDoubleSynchronizer
        /// <summary> 
        /// Updates the tab data delayed. A short period is necessary to avoid uncessary updates sent too often by dragging operations.
        /// </summary>
        private EventDoubleSynchronizer eds_UpdateFrameData;
        #endregion // private fields of type EventDoubleSynchronizer

        #region static properties of type int
        /// <summary>
        /// Time interval between two operations in which a real update is done. 
        /// </summary>
        private static int UpdateValidationPeriodAfterFirst_ms { get { return 1054; } }
        /// <summary>
        /// Time interval between the last operation and the update. 
        /// </summary>
        private static int UpdateValidationPeriodAfterLast_ms { get { return 290; } }
        #endregion // static properties of type int

        #region private fields of type int
        /// <summary>
        /// Stores the most recent selected tab index.
        /// </summary>
        private int SelectedTabIndex = -1;
        #endregion // private fields of type int

        #region private fields of type ColorChannel
        /// <summary>Current color channel.</summary>
        private ColorChannel ColorChannel_ = ColorChannel.R;
        #endregion private fields of type ColorChannel

        #region private fields of type BitmapRegionSelector
        /// <summary>Region to crop and kept as a reference.</summary>
        private BitmapRegionSelector BitmapManagedReferenceSelectionFrame_;
        #endregion private fields of type BitmapRegionSelector

        #region private fields of type IBitmapComparerMapping
        /// <summary>Method for mapping the difference of pixel values to colors.</summary>
        private IBitmapComparerMapping BitmapComparerMapping_;
        #endregion private fields of type IBitmapComparerMapping

        #region private fields of type bool
        /// <summary>
        /// Indicates if the default info is loaded.
        /// </summary>
        private bool DefaultIniLoaded = false;
        /// <summary> 
        /// Store if the projected registrante bitmap is to be updated after all actions
        /// are done.
        /// </summary>
        private bool UpdateTabData_UpdateBitmapManagedRegistrantProjected = false;
        /// <summary>Set to true if SetObjectData is active.</summary>
        private bool SetObjectDataActive = false;
        /// <summary>Set to true when AxisUnitMode is assigned.</summary>
        private bool AxisUnitModeActive = false;
        /// <summary>Set to true when Assign is active.</summary>
        private bool BitmapManagedSetActive;
        /// <summary>Set to true when BitmapComparerMapping is assigned.</summary>
        private bool BitmapComparerMappingActive;
        /// <summary>Set to true when ColorChannel is assigned.</summary>
        private bool ColorChannelActive;
        #endregion // private fields of type bool

        #region public event event EventHandler ComparisonMapChanged
        /// <summary>
        /// Raised when the BitmapManaged of dose or gamma image difference has been changed by an user action.
        /// </summary>
        public event EventHandler ComparisonMapChanged = delegate { };
        #endregion // public event event EventHandler ComparisonMapChanged

        /// <summary>Set to true when UpdateControl is active.</summary>
        private bool UpdateControlActive = false;
        /// <summary>Set to true when UpdateTabData is active.</summary>
        private bool UpdateTabDataActive = false;
        /// <summary>Set to true when this_StretchFactorChanged is active.</summary>
        private bool this_StretchFactorChanged_Active = false;
        /// <summary>Set to true when this_AxisUnitModeChanged is active.</summary>
        private bool this_AxisUnitModeChanged_Active = false;

        #region Construction and Destruction
        /// <summary>
        /// Initialisation of BitmapManagedRegistrationAndResultTabWinCtrl.
        /// </summary>
        public BitmapManagedRegistrationAndResultTabWinCtrl()
        {
            // Keys are tab texts, because TcPanelOnSelecting looks the factory up by TabPage.Text.
            // Statistics and Projection have no entry since their controls are assigned when the
            // tab list is built. A tab whose text is not a key throws KeyNotFoundException when it
            // is first selected.
            tabDictionary = new Dictionary<string, Func<Control>>
            {
                { txt_NoiseAnalysis, () => NoiseAnalysisCtrl },
                { txt_Sensitivity, () => SensitivityCtrl },
                { txt_Map, () => MapCtrl },
                { txt_Profile, () => ProfileCtrl },
                { txt_PassRateVsParam, () => PassRateVsParamCtrl },
                { txt_AutoSearch, () => AutoSearchCtrl },
                { txt_IsoMap, () => IsoMapCtrl },
                { txt_Surface, () => Surface3DWinCtrl },
                { txt_IsoLines, () => IsoLinesWinCtrl },
                { txt_AreaHistogram, () => AreaHistogramWinCtrl }
            };

            // The license key handed out for this type must equal the string form of the type's
            // GUID; any other key throws here, so no child control is built and the instance is
            // unusable.
            if (LicenseManager.Validate(typeof(BitmapManagedRegistrationAndResultTabWinCtrl), this).LicenseKey.CompareTo(typeof(BitmapManagedRegistrationAndResultTabWinCtrl).GUID.ToString()) != 0) { throw (new Exception("License for '" + GetType().FullName + "' was not granted.")); }
            _bmrRegistrar = new BitmapManagedRegistrationWinCtrl
            {
                BitmapPathSelector = new BitmapPathSelector
                {
                    Shape = BitmapPathSelector.Shapes.MultiLine,
                    ShowPathRange = true,
                    PathDraggingAllowed = true,
                    PathRangeWidth = 1,
                    PathColor = Color.Green,
                    PathLineWidth = 2,
                    CursorControlInPathEnvelopeOnly = false
                }
            };
            _bmrRegistrar.ImageRegistrationWinCtrl.ToolShow(true, true, false);
            _bmrRegistrar.ShowTools(false, true, true, true);
            // The configuration item is added to the registrant tool strip. Its drop-down is
            // filled on each click in
            // bmr_Registrarr_ImageRegistrationWinCtrl_ToolStripRegistrant_ItemClicked.
            _bmrRegistrar.ImageRegistrationWinCtrl.ToolStripRegistrant.Items.Add(ToolStripItemConfiguration(ToolStripMenuItemIconSize));
            _bmrRegistrar.ImageRegistrationWinCtrl.ToolStripRegistrant.ItemClicked += bmr_Registrarr_ImageRegistrationWinCtrl_ToolStripRegistrant_ItemClicked;
            _bmeEditor = new BitmapManagedEditorWinCtrl
            {
                StandardToolTypes = new Type[]
                { 
                    typeof(BitmapManagedTool_BitmapRegionSelector),
                    typeof(BitmapManagedEditorWinCtrl.BitmapManagedTool_CoordinateAndGrid),
                    typeof(BitmapManagedTool_ColorsRGB),
                    typeof(BitmapManagedTool_StretchFactor),
                    typeof(BitmapManagedTool_BitmapExporter)
                }
            };
            // Keeps the editor's label height from being assigned automatically inside the tab.
            _bmeEditor.BaseControlLabelled.LabelCounterWinCtrl_AssignLabelHeight = false;
            // Axis offset mode is fixed in the projection view so it stays consistent with the
            // registrar's axes.
            _bmeEditor.Tool<BitmapManagedEditorWinCtrl.BitmapManagedTool_CoordinateAndGrid>().AxisOffsetModeUserChangeable = false;
            _bmchHistogram = new BitmapManagedComparerHistogramWinCtrl();

            // All built-in tabs are created up front; _lstTabTagIncluded decides which of them the
            // tab control shows.
            _lstTabs = LstTabs(TabImageSize.ToIconSizeMax());
            // By default every tab is included except Area Hist, Map, Projection and Noise. The
            // user can switch them on through the Tab tools menu.
            _lstTabTagIncluded = new List<string>(_lstTabs.ToArray().Convert<TabPageWinCtrl, string>(tpcx => tpcx.Tag as string).Remove(txt_AreaHistogram, txt_Map, txt_View, txt_NoiseAnalysis));
            _tcPanel = new TabWinCtrl { ImageSize = TabImageSize };
            // Builds the visible tabs from the inclusion list. SelectedTabIndex is then
            // synchronised, because UpdateTabData reads only that cached index.
            Update_tc_Panel_Tabs();
            SelectedTabIndex = _tcPanel.SelectedIndex;
            _tcPanel.ToolTip_Active = true;
            // The ratio is set to 0.5 again on Load, once the final size is known.
            _scRegistrarAndTab = new SplitContainerWinCtrl(SplitContainerWinCtrl.PanelOrientation.LeftRight, _bmrRegistrar, _tcPanel)
            {
                SplitRatio = 0.49f
            };
            Controls_Add(_scRegistrarAndTab);
            Load += this_Load;
            SizeChanged += UpdateControl;
            Disposed += this_Disposed;
            ConfigurationLoaded += this_ConfigurationLoaded;
            _tcPanel.Selecting += TcPanelOnSelecting;
            _tcPanel.SelectedIndexChanged += tc_Panel_SelectedIndexChanged;
            _tcPanel.TabsChanged += tc_Panel_TabsChanged;
            _bmrRegistrar.ImageAreaWithAxisWinCtrl_Registrant.StretchFactorOverlayChanged += this_StretchFactorChanged;
            _bmrRegistrar.ImageAreaWithAxisWinCtrl_Registrant.AxisUnitModeChanged += this_AxisUnitModeChanged;
            _bmrRegistrar.ImageAreaWithAxisWinCtrl_Registrant.ColorMatrixBaseChanged += this_ColorMatrixBaseChanged;
            _bmrRegistrar.ImageAreaWithAxisWinCtrl_Registrant.ColorRangeChanged += this_ColorRangeChanged;
            _bmrRegistrar.BitmapManagedRegistrantProjectionDataChanged += bmr_Registrar_BitmapManagedRegistrantProjectedChanged;
            _bmrRegistrar.BitmapManagedRegistrantProjectedUpdateModeChanged += bmr_Registrar_BitmapManagedRegistrantProjectedUpdateModeChanged;
            _bmrRegistrar.BitmapManagedReferenceSelectionFrameFrameChanged += bmr_Registrar_BitmapManagedReferenceSelectionFrameFrameChanged;
            _bmrRegistrar.BitmapManagedReferenceSelectionFrameChanged += bmr_Registrar_BitmapManagedReferenceSelectionFrameChanged;
            _bmeEditor.ImageWithAxisWinCtrl.StretchFactorChanged += this_StretchFactorChanged;
            _bmeEditor.ImageWithAxisWinCtrl.AxisUnitModeChanged += this_AxisUnitModeChanged;
            _bmeEditor.ImageWithAxisWinCtrl.ColorMatrixBaseChanged += this_ColorMatrixBaseChanged;
            _bmeEditor.ImageWithAxisWinCtrl.ColorRangeChanged += this_ColorRangeChanged;
            _bmchHistogram.BitmapComparerMappingChanged += this_BitmapComparerMappingChanged;
            _bmchHistogram.ColorChannelChanged += xxx_ColorChannelChanged;
            _bmrRegistrar.ImageRegistrationWinCtrl.ContextMenuStrip_ToolStripBar_Opening += bmr_Registrar_ImageRegistrationWinCtrl_ContextMenuStrip_ToolStripBar_Opening;
            _tcPanel.ContextMenuStrip_Tab_Opening += tc_Panel_ContextMenuStrip_Tab_Opening;
            // This starts disabled, which makes Pause report true until a caller unpauses the
            // control. Invalidations alone do not enable it.
            eds_UpdateFrameData = new EventDoubleSynchronizer { Enabled = false, EnableOnInvalidation = false };
            eds_UpdateFrameData.ValidationEvent += eds_UpdateFrameData_ValidationEvent;
            // Exceptions raised from the synchronizer's timed callback go through this control's
            // exception handling.
            ExceptionInvoker_Add(eds_UpdateFrameData);
            // The mapping is set before any lazy result control exists. Each getter copies
            // BitmapComparerMapping_ when it creates its control.
            BitmapComparerMapping = new BitmapComparerMapping_Gamma();
            // Sets the update delays for the registrar's current update mode; later mode changes
            // arrive through the mode-changed event.
            UpdateBitmapManagedRegistrantProjectedUpdateMode();
        }
        private BitmapManagedComparerNoiseWinCtrl NoiseAnalysisCtrl
        {
            get
            {
                // The control is created on first access, with its mapping taken from the shared
                // value. The shared setter skips fields that are still null, so a control created
                // later must pick up the value here.
                if (_bmnNoiseAnalysis == null)
                {
                    _bmnNoiseAnalysis = new BitmapManagedComparerNoiseWinCtrl();
                    _bmnNoiseAnalysis.BitmapComparerMappingChanged += this_BitmapComparerMappingChanged;
                    // The mapping is assigned after the handler is attached. A change event raised
                    // by this assignment reaches this_BitmapComparerMappingChanged and only
                    // reapplies the same mapping.
                    _bmnNoiseAnalysis.BitmapComparerMapping = BitmapComparerMapping_;
                }
                return _bmnNoiseAnalysis;
            }
        }

        private BitmapManagedComparerMapWinCtrl MapCtrl
        {
            get
            {
                if (_bmcmMap == null)
                {
                    _bmcmMap = new BitmapManagedComparerMapWinCtrl();
                    // The map's image view takes part in the shared stretch factor, unit mode and
                    // colour syncing with the editor and the registrar.
                    _bmcmMap.BitmapManagedEditorWinCtrl.ImageWithAxisWinCtrl.StretchFactorChanged += this_StretchFactorChanged;
                    _bmcmMap.BitmapManagedEditorWinCtrl.ImageWithAxisWinCtrl.AxisUnitModeChanged += this_AxisUnitModeChanged;
                    _bmcmMap.BitmapManagedEditorWinCtrl.ImageWithAxisWinCtrl.ColorMatrixBaseChanged += this_ColorMatrixBaseChanged;
                    _bmcmMap.BitmapManagedEditorWinCtrl.ImageWithAxisWinCtrl.ColorRangeChanged += this_ColorRangeChanged;
                    // The map's comparison change is re-raised with the map as sender, so
                    // subscribers of this control are notified.
                    _bmcmMap.ComparisonMapChanged += (sender, args) => { ComparisonMapChanged(sender, args); };
                    _bmcmMap.BitmapComparerMappingChanged += this_BitmapComparerMappingChanged;
                    _bmcmMap.BitmapComparerMapping = BitmapComparerMapping_;
                }
                return _bmcmMap;
            }
        }

        private BitmapManagedComparerSensitivityWinCtrl SensitivityCtrl
        {
            get
            {
                if (_bmsSensitivity == null)
                {
                    _bmsSensitivity = new BitmapManagedComparerSensitivityWinCtrl();
                    _bmsSensitivity.BitmapComparerMappingChanged += this_BitmapComparerMappingChanged;
                    _bmsSensitivity.AxisUnitModeChanged += this_AxisUnitModeChanged;
                    _bmsSensitivity.BitmapComparerMapping = BitmapComparerMapping_;
                }
                return _bmsSensitivity;
            }
        }
        private BitmapManagedComparerProfileWinCtrl ProfileCtrl
        {
            get
            {
                if (_bmcpProfile == null)
                {
                    _bmcpProfile = new BitmapManagedComparerProfileWinCtrl();
                    _bmcpProfile.ColorsChanged += xxx_ColorChannelChanged;
                    _bmcpProfile.BitmapComparerMappingChanged += this_BitmapComparerMappingChanged;
                    _bmcpProfile.BitmapPathSelectorChanged += bmcp_Profile_BitmapPathSelectorChanged;
                    _bmcpProfile.BitmapComparerMapping = BitmapComparerMapping_;
                }
                return _bmcpProfile;
            }
        }

        private BitmapManagedComparerPassingRateVsParameterWinCtrl PassRateVsParamCtrl
        {
            get
            {
                if (_bmprPassRateVsParam == null)
                {
                    _bmprPassRateVsParam = new BitmapManagedComparerPassingRateVsParameterWinCtrl();
                    _bmprPassRateVsParam.ColorsChanged += xxx_ColorChannelChanged;
                    _bmprPassRateVsParam.BitmapComparerMappingChanged += this_BitmapComparerMappingChanged;
                    _bmprPassRateVsParam.BitmapComparerMapping = BitmapComparerMapping_;
                }
                return _bmprPassRateVsParam;
            }
        }

        private BitmapManagedComparerAutoSearchWinCtrl AutoSearchCtrl
        {
            get
            {
                if (_bmasAutoSearch == null)
                {
                    _bmasAutoSearch = new BitmapManagedComparerAutoSearchWinCtrl();
                    _bmasAutoSearch.ColorsChanged += xxx_ColorChannelChanged;
                    _bmasAutoSearch.BitmapComparerMappingChanged += this_BitmapComparerMappingChanged;
                    _bmasAutoSearch.AxisUnitModeChanged += this_AxisUnitModeChanged;
                    _bmasAutoSearch.BitmapComparerMapping = BitmapComparerMapping_;
                }
                return _bmasAutoSearch;
            }
        }

        private BitmapManagedComparerIsoMapWinCtrl IsoMapCtrl
        {
            get
            {
                if (_bmcimIsoMap == null)
                {
                    _bmcimIsoMap = new BitmapManagedComparerIsoMapWinCtrl();
                    _bmcimIsoMap.BitmapIsoMapWinCtrl.ImageWithAxisWinCtrl.StretchFactorChanged += this_StretchFactorChanged;
                    _bmcimIsoMap.BitmapIsoMapWinCtrl.ImageWithAxisWinCtrl.AxisUnitModeChanged += this_AxisUnitModeChanged;
                    _bmcimIsoMap.BitmapComparerMappingChanged += this_BitmapComparerMappingChanged;
                    _bmcimIsoMap.ColorChannelChanged += xxx_ColorChannelChanged;
                    _bmcimIsoMap.BitmapComparerMapping = BitmapComparerMapping_;
                }
                return _bmcimIsoMap;
            }
        }

        private BitmapManagedComparerSurface3DWinCtrl Surface3DWinCtrl
        {
            get
            {
                if (_bmcs3DSurface == null)
                {
                    _bmcs3DSurface = new BitmapManagedComparerSurface3DWinCtrl();
                    _bmcs3DSurface.BitmapSurface3DWinCtrl.AxisUnitModeChanged += this_AxisUnitModeChanged;
                    _bmcs3DSurface.BitmapComparerMappingChanged += this_BitmapComparerMappingChanged;
                    _bmcs3DSurface.ColorChannelChanged += xxx_ColorChannelChanged;
                    _bmcs3DSurface.BitmapComparerMapping = BitmapComparerMapping_;
                }
                return _bmcs3DSurface;
            }
        }
        private BitmapManagedComparerIsoLinesWinCtrl IsoLinesWinCtrl
        {
            get
            {
                if (_bmcilIsoLines == null)
                {
                    _bmcilIsoLines = new BitmapManagedComparerIsoLinesWinCtrl();
                    // The contour view is flipped in Y, matching image rows that grow downwards.
                    _bmcilIsoLines.BitmapManagedArrayContour2DWinCtrl.UnitNumberContour2DWinCtrl.FlipType = FlipType.FlipY;
                    _bmcilIsoLines.BitmapComparerMappingChanged += this_BitmapComparerMappingChanged;
                    _bmcilIsoLines.ColorChannelChanged += xxx_ColorChannelChanged;
                    _bmcilIsoLines.BitmapComparerMapping = BitmapComparerMapping_;
                }
                return _bmcilIsoLines;
            }
        }
        private BitmapManagedComparerAreaHistogramWinCtrl AreaHistogramWinCtrl
        {
            get
            {
                if (_bmahAreaHistogram == null)
                {
                    // Unlike the other result controls, this one is not given the shared mapping
                    // and does not report mapping changes.
                    _bmahAreaHistogram = new BitmapManagedComparerAreaHistogramWinCtrl();
                    _bmahAreaHistogram.BitmapManagedArrayAreaHistorgramWinCtrl.ColorsChanged += xxx_ColorChannelChanged;
                }
                return _bmahAreaHistogram;
            }
        }
        #endregion // Construction and Destruction

        #region Tabs
        private void TcPanelOnSelecting(object sender, TabControlCancelEventArgs tabControlCancelEventArgs)
        {
            // An index of -1 means no page is being selected, so there is nothing to build.
            if (tabControlCancelEventArgs.TabPageIndex == -1) return;
            var theTab = _tcPanel.Tabs[tabControlCancelEventArgs.TabPageIndex];
            // A client control that already exists is kept, so each factory runs at most once per
            // tab.
            if (theTab.ClientControl != null) return;
            var theTabString = tabControlCancelEventArgs.TabPage.Text;
            // Result controls are built only when their tab is first selected. The getter also
            // wires events and copies the current mapping, so a tab never opened costs no control.
            theTab.ClientControl = tabDictionary[theTabString]();
            tabControlCancelEventArgs.Cancel = false;
        }

        /// <summary>
        /// Provides a list of available tabs and assosiated controls.
        /// </summary>
        /// <param name="tabImageSize"><see cref="IconSize"/> to be used for icons within the list header.</param>
        /// <returns>List of available tabs and assosiated controls.</returns>
        private List<TabPageWinCtrl> LstTabs(IconSize tabImageSize)
        {
            // The order of this list fixes the order of the built-in tabs, whatever order the
            // inclusion list has. Only Statistics and Projection get a client control here; the
            // others are built lazily on selection.
            return new List<TabPageWinCtrl>
            {
                new TabPageWinCtrl{Image=Icons.PreDef.StatisticsRed.ToBitmap(tabImageSize), Text=txt_Statistics, Tag=txt_Statistics, ClientControl=_bmchHistogram, ToolTipText=txt_Statistics_ToolTipText, Dock = DockStyle.Fill},
                new TabPageWinCtrl{Image=Icons.PreDef.HistogramCumulative.ToBitmap(tabImageSize,RotateFlipType.RotateNoneFlipX), Text=txt_AreaHistogram, Tag=txt_AreaHistogram, ToolTipText= txt_AreaHistogram_ToolTipText, Dock = DockStyle.Fill},
                new TabPageWinCtrl{Image=Icons.PreDef.DoseProfile.ToBitmap(tabImageSize), Text=txt_Profile, Tag=txt_Profile, ToolTipText= txt_Profile_ToolTipText, Dock = DockStyle.Fill},
                new TabPageWinCtrl{Image=Icons.PreDef.IsoLines.ToBitmap(tabImageSize), Text=txt_IsoLines, Tag=txt_IsoLines, ToolTipText=txt_IsoLines_ToolTipText, Dock = DockStyle.Fill},
                new TabPageWinCtrl{Image=Icons.PreDef.IsoMap.ToBitmap(tabImageSize), Text=txt_IsoMap, Tag=txt_IsoMap, ToolTipText=txt_IsoMap_ToolTipText, Dock = DockStyle.Fill},
                new TabPageWinCtrl{Image=Icons.PreDef.Surface3D.ToBitmap(tabImageSize), Text=txt_Surface, Tag=txt_Surface, ToolTipText=txt_Surface_ToolTipText, Dock = DockStyle.Fill},
                new TabPageWinCtrl{Image=Icons.PreDef.Sensitivity.ToBitmap(tabImageSize).TransformHue(Color.Red,Color.Blue), Text=txt_Sensitivity, Tag=txt_Sensitivity, ToolTipText=txt_Sensitivity_ToolTipText, Dock = DockStyle.Fill},
                new TabPageWinCtrl{Image=Icons.PreDef.Noise3.ToBitmap(tabImageSize), Text=txt_NoiseAnalysis, Tag=txt_NoiseAnalysis, ToolTipText=txt_NoiseAnalysis_ToolTipText, Dock = DockStyle.Fill},
                new TabPageWinCtrl{Image=Icons.PreDef.PassingRates.ToBitmap(tabImageSize), Text=txt_PassRateVsParam, Tag=txt_PassRateVsParam, ToolTipText=txt_PassRateVsParam_ToolTipText, Dock = DockStyle.Fill},
                new TabPageWinCtrl{Image=Icons.PreDef.MinimizeFunction.ToBitmap(tabImageSize,RotateFlipType.Rotate180FlipX), Text=txt_AutoSearch, Tag=txt_AutoSearch, ToolTipText=txt_AutoSearch_ToolTipText, Dock = DockStyle.Fill},
                new TabPageWinCtrl{Image=Icons.PreDef.ComparerDeltaMap.ToBitmap(tabImageSize), Text=txt_Map, Tag=txt_Map, ToolTipText=txt_Map_ToolTipText, Dock = DockStyle.Fill},
                new TabPageWinCtrl{Image=Icons.PreDef.DoseMap.ToBitmap(tabImageSize), Text=txt_View, Tag=txt_View, ClientControl=_bmeEditor, ToolTipText=txt_View_ToolTipText, Dock = DockStyle.Fill},
            };
        }
        #endregion // Tabs

        #region Configuration
        /// <summary>
        /// Tag of <see cref="ToolStripItem"/> to show configuration options.
        /// </summary>
        public const string ToolStripItemConfigurationTag = "Configuration";

        /// <summary>
        /// Refresh and updates. Loads INI if data is not yet loaded by another operation, e.g. deserialization.
        /// </summary>
        private void DefaultIniLoad()
        {
            // The flag is set before loading and failures are swallowed, so the default
            // configuration is tried at most once. A failed load leaves the current settings.
            if (!DefaultIniLoaded)
            {
                DefaultIniLoaded = true;
                try
                {
                    ConfigurationFileLoadDefault(false);
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns all object data serialized. E.g. used for configuration. Complement to SetObjectData.
        /// </summary>
        /// <param name="prefix">All serialized data can (must not) be marked by the same name to discriminate the version of data.</param>
        /// <param name="info">The destination.</param>
        /// <param name="context">The destination context.</param>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are the prefix, an underscore and a slot number. For prefix "cfg" the version
            // goes under "cfg_0", the mapping under "cfg_0a" and the registrar under "cfg_1".
            // SetObjectData must read the same slots.
            prefix += "_";
            info.AddValue(prefix + 0, ClassVersion);
            info.AddValue(prefix + "0" + 'a', BitmapComparerMapping);
            _bmrRegistrar.GetObjectData(prefix + 1, info, context);
            _bmeEditor.GetObjectData(prefix + 2, info, context);
            // Reading the lazy properties here creates every result control, even for tabs that
            // were never opened, so that each slot is always written.
            MapCtrl.GetObjectData(prefix + 3, info, context);
            _bmchHistogram.GetObjectData(prefix + 4, info, context);
            IsoMapCtrl.GetObjectData(prefix + 5, info, context);
            ProfileCtrl.GetObjectData(prefix + 6, info, context);
            IsoLinesWinCtrl.GetObjectData(prefix + 7, info, context);
            Surface3DWinCtrl.GetObjectData(prefix + 8, info, context);
            AreaHistogramWinCtrl.GetObjectData(prefix + 9, info, context);
            PassRateVsParamCtrl.GetObjectData(prefix + 10, info, context);
            NoiseAnalysisCtrl.GetObjectData(prefix + 11, info, context);
            AutoSearchCtrl.GetObjectData(prefix + 12, info, context);
            SensitivityCtrl.GetObjectData(prefix + 13, info, context);
            // Slot 20 is written but never read back by SetObjectData; the selected tab is
            // restored from the tab control block in slot 21.
            info.AddValue(prefix + 20, _tcPanel.SelectedIndex);
            _tcPanel.GetObjectData(prefix + 21, info, context);
            info.AddValue(prefix + 22, (int)ColorChannel);
            // The included tab tags are stored as tags, not positions, so stored lists survive
            // reordering of the built-in tab list.
            info.AddValue(prefix + 23, _lstTabTagIncluded.ToArray());
            ConfigurationHistoryGetObjectData(prefix + 31, info, context);
            BitmapComparerMappingButtonWinCtrl.GetObjectDataStatic(prefix + 32, info, context);
        }

        /// <summary>
        /// Takes object data serialized for configuration. Complement to GetObjectData.
        /// </summary>	
        /// <param name="prefix">All serialized data can (must not) be marked by the same name to discriminate the version of data.</param>
        /// <param name="info">The data for deserialization.</param>
        /// <param name="context">The source context.</param>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // This re-entrancy guard stops nested loads triggered by child events while this
            // object is being restored.
            if (SetObjectDataActive) return;
            SetObjectDataActive = true;
            DefaultIniLoaded = true;
            try
            {
                // The registration coordinate system is saved here and restored after all children
                // are loaded. This keeps the current alignment, whatever the registrar's own
                // SetObjectData writes.
                var TheCoordinateSystemRegistration = _bmrRegistrar.ImageRegistrationWinCtrl.CoordinateSystemRegistration.CloneSmart();
                prefix += "_";
                // The version gates every later read. For example, a version 9 file has no
                // Sensitivity block (key 13), so that block is skipped.
                var version = info.GetInt32(prefix + 0);
                // The mapping is read before the children deserialize and is applied only at the
                // very end. Children raise mapping changes while they load, and those would
                // otherwise overwrite it.
                IBitmapComparerMapping bitmapComparerMapping = version >= 5 ? info.GetValue<IBitmapComparerMapping>(prefix + 0 + "a").CloneSmart() : null;
                _bmrRegistrar.SetObjectData(prefix + 1, info, context);
                _bmeEditor.SetObjectData(prefix + 2, info, context);
                MapCtrl.SetObjectData(prefix + 3, info, context);
                _bmchHistogram.SetObjectData(prefix + 4, info, context);
                IsoMapCtrl.SetObjectData(prefix + 5, info, context);
                ProfileCtrl.SetObjectData(prefix + 6, info, context);
                IsoLinesWinCtrl.SetObjectData(prefix + 7, info, context);
                Surface3DWinCtrl.SetObjectData(prefix + 8, info, context);
                AreaHistogramWinCtrl.SetObjectData(prefix + 9, info, context);
                // Each gate matches the version in which that block was first written. Older files
                // leave those controls at their defaults.
                if (version >= 3) PassRateVsParamCtrl.SetObjectData(prefix + 10, info, context);
                if (version >= 4) NoiseAnalysisCtrl.SetObjectData(prefix + 11, info, context);
                if (version >= 9) AutoSearchCtrl.SetObjectData(prefix + 12, info, context);
                if (version >= 10) SensitivityCtrl.SetObjectData(prefix + 13, info, context);
                // Before version 5 the mapping was stored under key 21. From version 6 to 11 that
                // key holds the tab mode instead, so key 21 has a different meaning depending on
                // the version.
                bitmapComparerMapping = version < 5 ? info.GetValue<IBitmapComparerMapping>(prefix + 21) : bitmapComparerMapping;
                if (version >= 12) _tcPanel.SetObjectData(prefix + 21, info, context);
                else
                {
                    // A missing tab mode falls back to -1 cast to TabModes, and a missing
                    // alignment falls back to 2 cast to TabAlignment.
                    _tcPanel.TabMode = (TabWinCtrl.TabModes)(version >= 6 ? info.GetInt32(prefix + 21) : -1);
                    // Keys are built by string concatenation, so prefix "cfg" gives "cfg_21a"
                    // here. The char 'a' is appended as text, not added to 21 as a number.
                    _tcPanel.ImageSize = version >= 7 ? info.GetSize(prefix + 21 + 'a') : TabWinCtrl.ImageSizeDefault;
                    _tcPanel.TabAlignment = (TabAlignment)(version >= 8 ? info.GetInt32(prefix + 21 + 'b') : 2);
                    _tcPanel.TabContentAlignment = version >= 11 ? (TabWinCtrl.TabContentAlignments)info.GetInt32(prefix + 21 + 'c') : TabWinCtrl.TabContentAlignmentDefault;
                }
                ColorChannel = (ColorChannel)info.GetInt32(prefix + 22);
                if (version >= 2)
                {
                    var LstTabTagIncluded = info.GetValue<string[]>(prefix + 23);
                    // Tabs are rebuilt only when the stored list differs, which avoids resetting
                    // the tab control on an ordinary load.
                    if (!LstTabTagIncluded.SameAs(_lstTabTagIncluded.ToArray()))
                    {
                        _lstTabTagIncluded.Clear();
                        _lstTabTagIncluded.AddRange(LstTabTagIncluded);
                        Update_tc_Panel_Tabs();
                    }
                }
                ConfigurationHistorySetObjectData(prefix + 31, info, context);
                if (version >= 1) BitmapComparerMappingButtonWinCtrl.SetObjectDataStatic(prefix + 32, info, context);
                // This restores the alignment saved at the top of the method.
                _bmrRegistrar.ImageRegistrationWinCtrl.CoordinateSystemRegistration = TheCoordinateSystemRegistration;
                // The flag is cleared before the mapping is assigned so the assignment and the
                // UpdateTabData it triggers are not suppressed. The finally block clears it again
                // if anything throws.
                SetObjectDataActive = false;
                BitmapComparerMapping = bitmapComparerMapping;
            }
            catch (Exception ex)
            {
                ExceptionRequest(GetType().Name + ".SetObjectData: Exception deserializing data.", ex);
            }
            finally { SetObjectDataActive = false; }
        }
        #endregion // Configuration

        #region IPausable Members
        /// <summary>
        ///  Gets or sets if the control is paused. 
        /// </summary>
        /// <remarks>
        /// The pause state affects all derived child controls falling under <see cref="IPausable"/>.
        /// </remarks>
        public bool Pause
        {
            // Paused means the update synchronizer is disabled; the two states are kept as one.
            get { return !eds_UpdateFrameData.Enabled; }
            set
            {
                if (Pause != value)
                {
                    _bmrRegistrar.Pause = value;
                    if (_bmcpProfile != null) _bmcpProfile.Pause = value;
                    if (_bmcilIsoLines != null) _bmcilIsoLines.Pause = value;
                    if (_bmcmMap != null) _bmcmMap.Pause = value;
                    if (_bmcimIsoMap != null) _bmcimIsoMap.Pause = value;
                    if (_bmcs3DSurface != null) _bmcs3DSurface.Pause = value;
                    if (_bmchHistogram != null) _bmchHistogram.Pause = value;
                    if (_bmahAreaHistogram != null) _bmahAreaHistogram.Pause = value;
                    if (_bmnNoiseAnalysis != null) _bmnNoiseAnalysis.Pause = value;
                    if (_bmasAutoSearch != null) _bmasAutoSearch.Pause = value;
                    if (_bmsSensitivity != null) _bmsSensitivity.Pause = value;
                }
                // Re-enabling invalidates at once, so data changed while paused is shown after the
                // usual delay.
                eds_UpdateFrameData.Enabled = !value;
                InvalidateTabData();
            }
        }
        /// <summary>
        /// Raised when Pause (Enabled) has been changed.
        /// </summary>
        public event EventHandler PauseChanged
        {
            add { eds_UpdateFrameData.EnabledChanged += value; }
            remove { eds_UpdateFrameData.EnabledChanged -= value; }
        }
        #endregion // IPausable Members

        #region Unit modes
        /// <summary>
        /// Unit or pixel mode of the axis (see <see cref="Axis"/>).
        /// With or without flipping according to the <see cref="CoordinateSystem"/>.
        /// Default is pixel.
        /// </summary>
        public AxisUnitModes AxisUnitMode
        {
            get { return _bmeEditor.AxisUnitMode; }
            set
            {
                // The guard and the equality check stop loops when the editor raises
                // AxisUnitModeChanged back into this setter.
                if (AxisUnitModeActive || AxisUnitMode == value) return;
                AxisUnitModeActive = true;
                try { _bmeEditor.AxisUnitMode = value; }
                finally { AxisUnitModeActive = false; }
            }
        }
        /// <summary>
        /// Raised if <see cref="AxisUnitMode"/> changed.
        /// </summary>
        public event EventHandler AxisUnitModeChanged
        {
            add { _bmeEditor.AxisUnitModeChanged += value; }
            remove { _bmeEditor.AxisUnitModeChanged -= value; }
        }
        #endregion // Unit modes

        #region ControlTab
        /// <summary>
        /// Provides controls shown in tabs of <see cref="TabControlAppend(Func{Control}, Icon, string)"/>.
        /// </summary>
        private Dictionary<string, Func<Control>> tabDictionary;

        /// <summary>
        /// Adds a new tab to the tabs available by the tab control.
        /// </summary>
        /// <param name="toolControlFunction">Provides controls shown in tabs of <see cref="TabControlAppend(Func{Control}, Icon, string)"/>.</param>
        /// <param name="toolIcon"><see cref="Icon"/> used to identify the tool control.</param>
        /// <param name="toolTitle">Title of the tool control.</param>
        public void TabControlAppend(Func<Control> toolControlFunction, Icon toolIcon, string toolTitle)
        {
            // int.MaxValue is clamped to the current tab count, so the tab goes at the end.
            TabControlInsert(int.MaxValue, toolIcon, toolTitle);
            // The title is both the tab text and the dictionary key. It must be unique and must
            // not equal a built-in tab text, or Dictionary.Add throws.
            tabDictionary.Add(toolTitle, () =>
            {
                var control = toolControlFunction();
                // Tools that implement the interface get references to the registrar and every
                // result control; the lazy properties create those controls if needed.
                if (control is IBitmapManagedRegistrationWinCtrlObjects)
                {
                    var ibmrwco = (IBitmapManagedRegistrationWinCtrlObjects)control;
                    ibmrwco.BitmapManagedRegistrationWinCtrl = _bmrRegistrar;
                    ibmrwco.BitmapManagedComparerHistogramWinCtrl = _bmchHistogram;
                    ibmrwco.BitmapManagedComparerAreaHistogramWinCtrl = AreaHistogramWinCtrl;
                    ibmrwco.BitmapManagedComparerIsoLinesWinCtrl = IsoLinesWinCtrl;
                    ibmrwco.BitmapManagedComparerIsoMapWinCtrl = IsoMapCtrl;
                    ibmrwco.BitmapManagedComparerSurface3DWinCtrl = Surface3DWinCtrl;
                    ibmrwco.BitmapManagedComparerProfileWinCtrl = ProfileCtrl;
                    ibmrwco.BitmapManagedComparerPassingRateVsParameterWinCtrl = PassRateVsParamCtrl;
                    ibmrwco.BitmapManagedComparerNoiseWinCtrl = NoiseAnalysisCtrl;
                    ibmrwco.BitmapManagedComparerAutoSearchWinCtrl = AutoSearchCtrl;
                    ibmrwco.BitmapManagedComparerSensitivityWinCtrl = SensitivityCtrl;
                }
                return control;
            });
        }

        /// <summary>
        /// Adds a new tab to the tabs available by the tab control.
        /// </summary>
        /// <param name="tabPos">Position of the new added tab. Place at the end, if the specified index exceeds the tab range. First tab is 0 ...</param>
        /// <param name="toolIcon"><see cref="Icon"/> used to identify the tool control.</param>
        /// <param name="toolTitle">Title of the tool control.</param>
        private void TabControlInsert(int tabPos, Icon toolIcon, string toolTitle)
        {
            var theIconSize = TabImageSize.ToIconSizeMax();
            var tpcNew = new TabPageWinCtrl { Image = toolIcon.ToBitmap(theIconSize), Text = toolTitle, Tag = toolTitle, Dock = DockStyle.Fill };
            // Clamps the position to 0..Length. For example, with 8 tabs, -3 becomes 0 and
            // int.MaxValue becomes 8.
            tabPos = tabPos.Max(0).Min(_tcPanel.Tabs.Length);
            // The tabs are copied into a list, changed and assigned back as a new array.
            var listTab = new List<TabPageWinCtrl>(~_tcPanel.Tabs);
            listTab.Insert(tabPos, tpcNew);
            _tcPanel.Tabs = listTab.ToArray();
        }
        /// <summary>
        /// Removes the tab at the indicated position; nothing happens if the index is out of range.
        /// </summary>
        /// <param name="TabPos">Position of the the deleted item. First tab is 0 ...</param>
        public void TabControlRemove(int TabPos)
        {
            // Out-of-range positions, including -1 from TabControlToTabPos, are ignored.
            if (TabPos < 0 || TabPos >= _tcPanel.Tabs.Length) return;
            var ClientControl = _tcPanel.Tabs[TabPos].ClientControl;
            // References handed out in TabControlAppend are cleared so the removed tool no longer
            // holds the registrar and result controls.
            if (ClientControl is IBitmapManagedRegistrationWinCtrlObjects)
            {
                var ibmrwco = ClientControl as IBitmapManagedRegistrationWinCtrlObjects;
                ibmrwco.BitmapManagedRegistrationWinCtrl = null;
                ibmrwco.BitmapManagedComparerHistogramWinCtrl = null;
                ibmrwco.BitmapManagedComparerAreaHistogramWinCtrl = null;
                ibmrwco.BitmapManagedComparerIsoLinesWinCtrl = null;
                ibmrwco.BitmapManagedComparerIsoMapWinCtrl = null;
                ibmrwco.BitmapManagedComparerSurface3DWinCtrl = null;
                ibmrwco.BitmapManagedComparerProfileWinCtrl = null;
                ibmrwco.BitmapManagedComparerPassingRateVsParameterWinCtrl = null;
                ibmrwco.BitmapManagedComparerNoiseWinCtrl = null;
                ibmrwco.BitmapManagedComparerAutoSearchWinCtrl = null;
                ibmrwco.BitmapManagedComparerSensitivityWinCtrl = null;
            }
            var listTab = new List<TabPageWinCtrl>(~_tcPanel.Tabs);
            listTab.RemoveAt(TabPos);
            _tcPanel.Tabs = listTab.ToArray();
        }
        /// <summary>
        /// Remove the given tool control tab.
        /// </summary>
        /// <param name="ClientControl">Control to be removed from the tab control.</param>
        public void TabControlRemove(Control ClientControl)
        {
            TabControlRemove(TabControlToTabPos(ClientControl));
        }

        /// <summary>
        /// Provides client control of the tab with the indicated position or null if out of range.
        /// </summary>
        /// <param name="TabPos">Position of the tab. First tab is 0 ...</param>
        /// <returns>Client control of the tab; otherwise null.</returns>
        public Control TabControl(int TabPos)
        {
            return TabPos < 0 || TabPos >= _tcPanel.Tabs.Length ? null : _tcPanel.Tabs[TabPos].ClientControl;
        }
        /// <summary>
        /// Provides client control of the tab with the indicated tool title; otherwise null.
        /// </summary>
        /// <param name="ToolTitle">Title of the tool shown in the tab.</param>
        /// <returns>Client control of the tab; otherwise null.</returns>
        public Control TabControl(string ToolTitle)
        {
            // The lookup compares against the Tag, which equals the title given to
            // TabControlAppend.
            var tpc = _tcPanel.Tabs.First(tpx => ToolTitle.CompareTo(tpx.Tag) == 0);
            return tpc != null ? tpc.ClientControl : null;
        }
        /// <summary>
        /// Provides the index position of the given control.
        /// </summary>
        /// <param name="ClientControl">Control to be found in the client control.</param>
        /// <returns>Index of client control within the tab control; otherwise -1.</returns>
        public int TabControlToTabPos(Control ClientControl)
        {
            return (~_tcPanel.Tabs).IndexOfFirst(tpx => tpx.ClientControl == ClientControl);
        }
        /// <summary>
        /// Gets or sets the index position of the selected tab.
        /// </summary>
        public int TabControlSelectedTabPos
        {
            get { return _tcPanel.SelectedIndex; }
            set { _tcPanel.SelectedIndex = value; }
        }
        /// <summary>
        /// Raised when the tab position is changed.
        /// </summary>
        public event EventHandler TabControlSelectedTabPosChanged
        {
            add { _tcPanel.SelectedIndexChanged += value; }
            remove { _tcPanel.SelectedIndexChanged -= value; }
        }
        /// <summary>
        /// Current number of tabs.
        /// </summary>
        public int TabControlLength { get { return _tcPanel.Tabs.Length; } }
        #endregion // ControlTab

        #region BitmapManagedMembers
        /// <summary>
        /// Assigns a new <see cref="BitmapManaged"/> as reference and registrant image.
        /// </summary>
        /// <param name="BitmapManagedReference"><see cref="BitmapManaged"/> to be assigned (cloned) as new reference image; pass null to clear the editor.</param>
        /// <param name="BitmapManagedRegistrant"><see cref="BitmapManaged"/> to be assigned (cloned) as new client image; pass null to clear the editor.</param>
        public void Assign(BitmapManaged BitmapManagedReference, BitmapManaged BitmapManagedRegistrant)
        {
            Assign(BitmapManagedReference, BitmapManagedRegistrant, null);
        }
        /// <summary>
        /// Assigns a new <see cref="BitmapManaged"/> as reference and registrant image.
        /// </summary>
        /// <param name="BitmapManagedReference"><see cref="BitmapManaged"/> to be assigned (cloned) as new reference image; pass null to clear the editor.</param>
        /// <param name="BitmapManagedRegistrant"><see cref="BitmapManaged"/> to be assigned (cloned) as new client image; pass null to clear the editor.</param>
        /// <param name="BitmapComparerMapping">Value of BitmapComparerMapping to be set before assigning images to avoid unnecessary updates.</param>
        public void Assign(BitmapManaged BitmapManagedReference, BitmapManaged BitmapManagedRegistrant, IBitmapComparerMapping BitmapComparerMapping)
        {
            // Ignores nested calls raised by events during the assignment.
            if (BitmapManagedSetActive) return;
            BitmapManagedSetActive = true;
            try
            {
                // Results of the previous pair are cleared at once so no tab shows old data
                // against new images.
                ClearTabData(); // a new pair of BitmapManaged; all tabs are cleared; they will be updated subsequently
                // Pending updates are dropped; the finally block invalidates once after the new
                // pair is in place.
                eds_UpdateFrameData.VoidInvalidation(); // the new pair will be updated automatically
                var OldRef = this.BitmapManagedReference;
                // Frame 0 of the old reference is detached from the registrant image area before
                // the new reference is attached.
                if (OldRef.IsNotNullOrEmpty() && OldRef.Frames.Length > 0)
                {
                    OldRef.Frames[0].ClientControl = null;
                }
                if (BitmapManagedReference.IsNotNullOrEmpty() && BitmapManagedReference.Frames.Length > 0)
                {
                    // Frame 0 of the new reference is drawn on the registrant area with its
                    // overlay stretch factor. UpdateTabData also uses this frame to crop the View
                    // and Area Hist results.
                    BitmapManagedReference.Frames[0].ClientControl = _bmrRegistrar.ImageAreaWithAxisWinCtrl_Registrant.ImageAreaControl;
                    BitmapManagedReference.Frames[0].StretchFactor = _bmrRegistrar.ImageAreaWithAxisWinCtrl_Registrant.StretchFactorOverlay;
                }
                _bmrRegistrar.BitmapManagedSet(BitmapManagedReference, BitmapManagedRegistrant);
                // The projection is computed synchronously so the first tab update already works
                // on the new pair.
                _bmrRegistrar.UpdateBitmapManagedRegistrantProjectedNow();
                // A null mapping keeps the current one.
                if (BitmapComparerMapping != null)
                    this.BitmapComparerMapping = BitmapComparerMapping; // assigne after images to avoid unncessary updates
            }
            catch (Exception e) { ExceptionRequest(GetType().Name + ".Assign: Exception assigning bitmaps.", e); }
            finally
            {
                InvalidateTabData();
                BitmapManagedSetActive = false;
            }
        }
        /// <summary>
        /// Provides the current reference image.
        /// </summary>
        public BitmapManaged BitmapManagedReference { get { return _bmrRegistrar.BitmapManagedReference; } }
        /// <summary>
        /// Provides the current client image.
        /// </summary>
        public BitmapManaged BitmapManagedRegistrant { get { return _bmrRegistrar.BitmapManagedRegistrant; } }
        /// <summary>
        /// Raised when the BitmapManaged (reference or client) changed.
        /// </summary>
        public event EventHandler BitmapManagedChanged
        {
            add { _bmrRegistrar.BitmapManagedChanged += value; }
            remove { _bmrRegistrar.BitmapManagedChanged -= value; }
        }
        #endregion // BitmapManagedMembers

        #region Projected BitmapManaged
        /// <summary>
        /// Provides the the projected client image, which is registered according to the selection
        /// mode of <see cref="BitmapManagedRegistrantProjectedUpdateMode"/>.
        /// </summary>
        public BitmapManaged BitmapManagedRegistrantProjected { get { return _bmrRegistrar.BitmapManagedRegistrantProjected; } }
        /// <summary>
        /// Raised when the registered image (projected registrant) was changed.
        /// </summary>
        public event EventHandler BitmapManagedRegistrantProjectedChanged
        {
            add { _bmrRegistrar.BitmapManagedRegistrantProjectedChanged += value; }
            remove { _bmrRegistrar.BitmapManagedRegistrantProjectedChanged -= value; }
        }
        /// <summary>
        /// Raised when the registered image (projected registrant) or the projection data was changed.
        /// </summary>
        public event EventHandler BitmapManagedRegistrantProjectionDataChanged
        {
            add { _bmrRegistrar.BitmapManagedRegistrantProjectionDataChanged += value; }
            remove { _bmrRegistrar.BitmapManagedRegistrantProjectionDataChanged -= value; }
        }
        /// <summary>
        /// Provides and sets the mode how the projected registrant is kept up-to-date.
        /// </summary>
        public EventDoubleSynchronizerValidationModes BitmapManagedRegistrantProjectedUpdateMode
        {
            get { return _bmrRegistrar.BitmapManagedRegistrantProjectedUpdateMode; }
            set { _bmrRegistrar.BitmapManagedRegistrantProjectedUpdateMode = value; }
        }
        /// <summary>
        /// Raised when the update mode of the projected registrant was changed.
        /// </summary>
        public event EventHandler BitmapManagedRegistrantProjectedUpdateModeChanged
        {
            add { _bmrRegistrar.BitmapManagedRegistrantProjectedUpdateModeChanged += value; }
            remove { _bmrRegistrar.BitmapManagedRegistrantProjectedUpdateModeChanged -= value; }
        }
        #endregion // Projected BitmapManaged

        #region BitmapComparerMapping
        /// <summary>
        /// Provides and sets the method for mapping the difference of pixel values to colors.
        /// </summary>
        public IBitmapComparerMapping BitmapComparerMapping
        {
            get { return BitmapComparerMapping_; }
            set
            {
                // The guard stops loops, because each child assignment can raise
                // BitmapComparerMappingChanged back into this control.
                if (BitmapComparerMappingActive) return;
                BitmapComparerMappingActive = true;
                try
                {
                    // The handler is moved from the old mapping object to the new one, so only the
                    // current object's parameter edits are forwarded.
                    if (BitmapComparerMapping_ != null)
                        BitmapComparerMapping_.ParameterModified -= BitmapComparerMapping_ParameterModified;
                    BitmapComparerMapping_ = value;
                    if (BitmapComparerMapping_ != null)
                        BitmapComparerMapping_.ParameterModified += BitmapComparerMapping_ParameterModified;
                    // Children not yet created are skipped; their getters take the current value
                    // on creation.
                    if (_bmcmMap != null) _bmcmMap.BitmapComparerMapping = BitmapComparerMapping_;
                    if (_bmcimIsoMap != null) _bmcimIsoMap.BitmapComparerMapping = BitmapComparerMapping_;
                    if (_bmcs3DSurface != null) _bmcs3DSurface.BitmapComparerMapping = BitmapComparerMapping_;
                    if (_bmcilIsoLines != null) _bmcilIsoLines.BitmapComparerMapping = BitmapComparerMapping_;
                    if (_bmcpProfile != null) _bmcpProfile.BitmapComparerMapping = BitmapComparerMapping_;
                    if (_bmchHistogram != null) _bmchHistogram.BitmapComparerMapping = BitmapComparerMapping_;
                    if (_bmprPassRateVsParam != null) _bmprPassRateVsParam.BitmapComparerMapping = BitmapComparerMapping_;
                    if (_bmnNoiseAnalysis != null) _bmnNoiseAnalysis.BitmapComparerMapping = BitmapComparerMapping_;
                    if (_bmasAutoSearch != null) _bmasAutoSearch.BitmapComparerMapping = BitmapComparerMapping_;
                    if (_bmsSensitivity != null) _bmsSensitivity.BitmapComparerMapping = BitmapComparerMapping_;
                    if (BitmapComparerMappingChanged != null) BitmapComparerMappingChanged(this, EventArgs.Empty);
                }
                catch (Exception e) { ExceptionRequest(GetType().Name + ".BitmapComparerMapping.set: Exception assigning BitmapComparerMapping.", e); }
                finally { BitmapComparerMappingActive = false; }
            }
        }
        /// <summary>
        /// Raised when the BitmapComparerMapping has been changed.
        /// </summary>
        public event EventHandler BitmapComparerMappingChanged;
        /// <summary>
        /// Raised when the parameter of the current <see cref="IBitmapComparerMapping"/> object have been modified.
        /// </summary>
        public event EventHandler BitmapComparerMappingParameterModified;
        #endregion // BitmapComparerMapping

        #region ColorChannel
        /// <summary>
        /// Provides and sets a color channel. Also applied to parallel working tools.
        /// </summary>
        public ColorChannel ColorChannel
        {
            get { return ColorChannel_; }
            set
            {
                if (ColorChannelActive) return;
                ColorChannelActive = true;
                try
                {
                    // Undefined or non-RGB channels are replaced by R, because the result views
                    // work on one RGB channel.
                    if (!Enum.IsDefined(typeof(ColorChannel), value) || !value.IsRGB()) value = ColorChannel.R;
                    // An unchanged value returns early; the finally block still clears the guard.
                    if (ColorChannel_ == value) return;
                    ColorChannel_ = value;
                    // These lazy properties create the IsoMap, Surface, IsoLines, Profile and Area
                    // Hist controls on the first real channel change.
                    _bmchHistogram.ColorChannel = ColorChannel_;
                    IsoMapCtrl.ColorChannel = ColorChannel_;
                    Surface3DWinCtrl.ColorChannel = ColorChannel_;
                    IsoLinesWinCtrl.ColorChannel = ColorChannel_;
                    // The profile takes a colour set, so the single channel is converted for it.
                    ProfileCtrl.Colors = ClassExtensions.ToColorsRGB(ColorChannel_);
                    AreaHistogramWinCtrl.BitmapManagedArrayAreaHistorgramWinCtrl.Colors = new[] { ColorChannel_ };
                    if (ColorChannelChanged != null) ColorChannelChanged(this, EventArgs.Empty);
                }
                catch (Exception e) { ExceptionRequest(GetType().Name + ".ColorChannel.set: Exception updating color channel.", e); }
                finally { ColorChannelActive = false; }
            }
        }
        /// <summary>
        /// Raised when the ColorChannel was changed.
        /// </summary>
        public event EventHandler ColorChannelChanged;
        #endregion // ColorChannel

        #region BitmapManagedReferenceSelectionFrame
        /// <summary>
        /// Provides the<see cref="BitmapRegionSelector"/> of the displayed reference image.
        /// </summary>
        private BitmapRegionSelector BitmapManagedReferenceSelectionFrame
        {
            get { return BitmapManagedReferenceSelectionFrame_; }
            set
            {
                // Assigning the same selector does nothing, so its ShapeChanged handler is never
                // attached twice.
                if (BitmapManagedReferenceSelectionFrame_ == value) return;
                if (BitmapManagedReferenceSelectionFrame_ != null)
                    BitmapManagedReferenceSelectionFrame_.ShapeChanged -= BitmapManagedReferenceSelectionFrame_ShapeChanged; BitmapManagedReferenceSelectionFrame_ = value;
                if (BitmapManagedReferenceSelectionFrame_ != null)
                    BitmapManagedReferenceSelectionFrame_.ShapeChanged += BitmapManagedReferenceSelectionFrame_ShapeChanged;
                // A new or removed selection frame changes the compared region, so tab data is
                // refreshed.
                InvalidateTabData();
            }
        }
        #endregion // BitmapManagedReferenceSelectionFrame

        #region Tab Controls
        /// <summary>
        /// Provides a BitmapManaged editor.
        /// </summary>
        public BitmapManagedEditorWinCtrl WinTabCtrlView { get { return _bmeEditor; } }
        /// <summary>
        /// Provides the BitmapManagedComparerMapWinCtrl object.
        /// </summary>
        public BitmapManagedComparerMapWinCtrl WinTabCtrlMap { get => MapCtrl; }
        /// <summary>
        /// Provides the BitmapManagedComparerIsoMapWinCtrl object.
        /// </summary>
        public BitmapManagedComparerIsoMapWinCtrl WinTabCtrlIsoMap { get => IsoMapCtrl; }
        /// <summary>
        /// Provides the BitmapManagedComparerSurface3DWinCtrl object.
        /// </summary>
        public BitmapManagedComparerSurface3DWinCtrl WinTabCtrlSurface { get => Surface3DWinCtrl; }
        /// <summary>
        /// Provides the BitmapManagedComparerIsoLinesWinCtrl object.
        /// </summary>
        public BitmapManagedComparerIsoLinesWinCtrl WinTabCtrlIsoLines { get => IsoLinesWinCtrl; }
        /// <summary>
        /// Provides the BitmapManagedComparerProfileWinCtrl object.
        /// </summary>
        public BitmapManagedComparerProfileWinCtrl WinTabCtrlProfile { get => ProfileCtrl; }
        /// <summary>
        /// Provides the BitmapManagedComparerHistogramWinCtrl object.
        /// </summary>
        public BitmapManagedComparerHistogramWinCtrl WinTabCtrlStatistics { get => _bmchHistogram; }
        /// <summary>
        /// Provides the BitmapManagedComparerAreaHistogramWinCtrl object.
        /// </summary>
        public BitmapManagedComparerAreaHistogramWinCtrl WinTabCtrlAreaHistogram { get => AreaHistogramWinCtrl; }
        /// <summary>
        /// Provides the BitmapManagedComparerPassingRateVsParameterWinCtrl object.
        /// </summary>
        public BitmapManagedComparerPassingRateVsParameterWinCtrl WinTabCtrlPassingRateVsParameter { get => PassRateVsParamCtrl; }
        /// <summary>
        /// Provides the BitmapManagedComparerAutoSearchWinCtrl object.
        /// </summary>
        public BitmapManagedComparerAutoSearchWinCtrl BitmapManagedComparerAutoSearchWinCtrl { get => AutoSearchCtrl; }
        /// <summary>
        /// Provides the BitmapManagedComparerSensitivityWinCtrl object.
        /// </summary>
        public BitmapManagedComparerSensitivityWinCtrl BitmapManagedComparerSensitivityWinCtrl { get => SensitivityCtrl; }
        /// <summary>
        /// Provides the BitmapManagedComparerNoiseWinCtrl object.
        /// </summary>
        public BitmapManagedComparerNoiseWinCtrl BitmapManagedComparerNoiseWinCtrl { get => NoiseAnalysisCtrl; }
        /// <summary>
        /// Provides the <see cref="BitmapManagedRegistrationWinCtrl"/> object.
        /// </summary>
        public BitmapManagedRegistrationWinCtrl WinCtrlRegistration { get { return _bmrRegistrar; } }
        #endregion // Tab Controls

        #region menu
        /// <summary>
        /// Provides a <see cref="ToolStripMenuItem" /> for configuration related options.
        /// </summary>
        /// <param name="IconSize">Icon size of used icons.</param>
        /// <returns><see cref="ToolStripItem"/> to be added to context or tool strips.</returns>
        public ToolStripItem ToolStripItemConfiguration(IconSize IconSize)
        {
            // The item is created once and reused, so later calls ignore their IconSize argument.
            if (tsmi_Configuration == null)
            {
                tsmi_Configuration = new ToolStripMenuItem(Icons.PreDef.Settings2.ToBitmap(IconSize));
                tsmi_Configuration.Tag = ToolStripItemConfigurationTag;
                tsmi_Configuration.ToolTipText = "Configurations" + '\n' + "Click to save, edit or assign configuration settings.";
            }
            return tsmi_Configuration;
        }
        #endregion // menu

        #region Updates
        /// <summary>
        /// Updates control content.
        /// </summary>
        private void UpdateControl()
        {
            // Re-entrancy guard, because resizing the container can raise SizeChanged again.
            if (UpdateControlActive) return;
            try
            {
                UpdateControlActive = true;
                _scRegistrarAndTab.Size = ClientSize;
            }
            catch (Exception e) { ExceptionRequest(GetType().Name + ".UpdateControl: Exception updating controls size and location.", e); }
            finally { UpdateControlActive = false; }
        }
        /// <summary>
        /// Updates control content.
        /// </summary>
        /// <param name="sender">Source of change.</param>
        /// <param name="e">Along unused.</param>
        private void UpdateControl(object sender, EventArgs e)
        {
            UpdateControl();
        }
        /// <summary>
        /// Clears the data of all child controls in the tab.
        /// </summary>
        private void ClearTabData()
        {
            // Tabs never opened are skipped through the null checks. Statistics and the editor
            // always exist, so they are cleared directly.
            try
            {
                _bmeEditor.BitmapManaged = null;
                _bmcmMap?.ReferenceAndClientRegistered(null, null, null, null);
                _bmcimIsoMap?.ReferenceAndClientRegistered(null, null, null, null);
                _bmcs3DSurface?.ReferenceAndClientRegistered(null, null, null, null);
                _bmcilIsoLines?.ReferenceAndClientRegistered(null, null, null, null);
                _bmcpProfile?.ReferenceAndClientRegistered(null, null, null, null);
                _bmchHistogram.ReferenceAndClientRegistered(null, null, null, null);
                _bmahAreaHistogram?.ReferenceAndClientRegistered(null, null, null, null);
                _bmprPassRateVsParam?.ReferenceAndClientRegistered(null, null, null, null);
                _bmnNoiseAnalysis?.ReferenceAndClientRegistered(null, null, null, null);
                _bmasAutoSearch?.ReferenceAndClientRegistered(null, null, null, null);
                _bmsSensitivity?.ReferenceAndClientRegistered(null, null, null, null);
            }
            catch (Exception e) { ExceptionRequest(GetType().Name + ".ClearTabData: Exception claering tab control data (assigning null).", e); }
        }
        /// <summary>
        /// Resets the double invoker to invoke an update, if not already done.
        /// This is used to update tab control assets after an indeterminate waiting time.
        /// Calling this method repeatedly does not update the tab control without waiting
        /// but will reset the waiting time.
        /// Thus it is ensured that an update takes place a while after any assignment 
        /// which might also happpen asynchronously.
        /// </summary>
        private void InvalidateTabData()
        {
            // Each call restarts the waiting time. Repeated calls during a drag give one update
            // after the last call, as set in UpdateBitmapManagedRegistrantProjectedUpdateMode.
            eds_UpdateFrameData.Invalidate();
        }
        /// <summary>
        /// Updates tab control assets.
        /// </summary>
        private void UpdateTabData()
        {
            // While SetObjectData runs no update is made. Restored state would otherwise be pushed
            // into half-loaded children.
            if (UpdateTabDataActive || SetObjectDataActive) return;
            // While paused the request is kept open so the update happens after unpausing.
            if (Pause)
            { eds_UpdateFrameData.Invalidate(); return; }
            UpdateTabDataActive = true;
            try
            {
                // Invalidations raised during this update are dropped; the update already uses the
                // latest state.
                eds_UpdateFrameData.VoidInvalidation();
                // update can be requested, if rotation while dragging is disabled
                if (UpdateTabData_UpdateBitmapManagedRegistrantProjected) _bmrRegistrar.UpdateBitmapManagedRegistrantProjectedNow();
                UpdateTabData_UpdateBitmapManagedRegistrantProjected = false;
                // clone, in case some processing take undetermitnet time
                var SelectedIndex = SelectedTabIndex;
                // Tag is read rather than Text, because the tags match the switch cases below.
                var TabTagSelected = SelectedIndex >= 0 ? _tcPanel.Tabs[SelectedIndex].Tag as string : null;
                // The images are cloned so the work inside InvokeSmart uses a fixed snapshot, even
                // if the registrar changes them meanwhile.
                var BitmapManagedRegistrantProjected = this.BitmapManagedRegistrantProjected.CloneSmart();
                var BitmapManagedRegistrant = this.BitmapManagedRegistrant.CloneSmart();
                var BitmapManagedReference = this.BitmapManagedReference.CloneSmart();
                var OffsetRotationRegistrantVsReference = _bmrRegistrar.ImageRegistrationWinCtrl.StretchFactorResolutionRegistrantVsReference;
                // The stretch factor is folded into the registration coordinate system with zero
                // rotation. This gives the tabs the full mapping from registrant to reference.
                var CoordinateSystemRegistration = new CoordinateSystemF(OffsetRotationRegistrantVsReference, 0f).Composite(_bmrRegistrar.ImageRegistrationWinCtrl.CoordinateSystemRegistration);
                InvokeSmart(delegate (object ss, EventArgs ee)
                {
                    try
                    {
                        #region show/collapse bitmap path selector
                        var IsViewCtrl = false;
                        // The path selector is shown on the registrar only while Profile is
                        // selected. IsViewCtrl marks the moment it first becomes visible.
                        if (_bmrRegistrar.ShowBitmapPathSelector != (TabTagSelected == txt_Profile))
                        {
                            _bmrRegistrar.ShowBitmapPathSelector = TabTagSelected == txt_Profile;
                            if (TabTagSelected == txt_Profile) IsViewCtrl = true;
                        }
                        // Leaving Profile detaches the path selector from the profile control.
                        if (TabTagSelected != txt_Profile && _bmcpProfile != null) _bmcpProfile.BitmapPathSelector = null;
                        #endregion // show/collapse bitmap path selector
                        switch (TabTagSelected)
                        {
                            case txt_View:
                                if (BitmapManagedRegistrantProjected.IsNotNullOrEmpty())
                                {
                                    // The projection is cropped to reference frame 0 when one
                                    // exists; otherwise it is shown whole.
                                    if (BitmapManagedReference.IsNotNullOrEmpty() && BitmapManagedReference.Frames.LengthSafe() > 0)
                                        _bmeEditor.BitmapManaged = BitmapManagedRegistrantProjected.Crop(BitmapManagedReference.Frames[0]);
                                    else _bmeEditor.BitmapManaged = BitmapManagedRegistrantProjected;
                                }
                                else _bmeEditor.BitmapManaged = null;
                                break;
                            case txt_Map:
                                MapCtrl.ReferenceAndClientRegistered(BitmapManagedReference, BitmapManagedRegistrantProjected, BitmapManagedRegistrant, CoordinateSystemRegistration);
                                break;
                            case txt_IsoMap:
                                IsoMapCtrl.ReferenceAndClientRegistered(BitmapManagedReference, BitmapManagedRegistrantProjected, BitmapManagedRegistrant, CoordinateSystemRegistration);
                                break;
                            case txt_Surface:
                                Surface3DWinCtrl.ReferenceAndClientRegistered(BitmapManagedReference, BitmapManagedRegistrantProjected, BitmapManagedRegistrant, CoordinateSystemRegistration);
                                break;
                            case txt_IsoLines:
                                IsoLinesWinCtrl.ReferenceAndClientRegistered(BitmapManagedReference, BitmapManagedRegistrantProjected, BitmapManagedRegistrant, CoordinateSystemRegistration);
                                break;
                            case txt_Profile:
                                ProfileCtrl.ReferenceAndClientRegistered(BitmapManagedReference, BitmapManagedRegistrantProjected, BitmapManagedRegistrant, CoordinateSystemRegistration);
                                #region make bitmap path seletor visible if displayed
                                // The profile and the registrar share one path selector. The
                                // profile's own selector wins once it has one; on first use the
                                // registrar's selector is handed to it.
                                if (ProfileCtrl.BitmapPathSelector != null)
                                    _bmrRegistrar.BitmapPathSelector = ProfileCtrl.BitmapPathSelector;
                                else // initial call
                                    ProfileCtrl.BitmapPathSelector = _bmrRegistrar.BitmapPathSelector;
                                // Only on the switch to Profile: the path tool is checked, the
                                // rotation pole tool is unchecked, and a click is simulated so the
                                // path can be edited at once.
                                if (IsViewCtrl)
                                {
                                    (_bmrRegistrar.ToolStripItemBitmapPathSelector(ToolStripMenuItemIconSize) as ToolStripSelectorItem).Checked = true;
                                    (_bmrRegistrar.ImageAreaWithAxisWinCtrl_Registrant.ToolStripItemRotationPole(ToolStripMenuItemIconSize) as ToolStripSelectorItem).Checked = false;
                                    (_bmrRegistrar.ToolStripItemBitmapPathSelector(ToolStripMenuItemIconSize) as ToolStripSelectorItem).PerformClick();
                                }
                                #endregion // make bitmap path seletor visible if displayed
                                break;
                            case txt_Statistics:
                                _bmchHistogram.ReferenceAndClientRegistered(BitmapManagedReference, BitmapManagedRegistrantProjected, BitmapManagedRegistrant, CoordinateSystemRegistration);
                                break;
                            case txt_AreaHistogram:
                                // The area histogram gets both images cropped to reference frame
                                // 0, and no registrant or coordinate system.
                                if (BitmapManagedReference.IsNotNullOrEmpty() && BitmapManagedReference.Frames.LengthSafe() > 0)
                                    AreaHistogramWinCtrl.ReferenceAndClientRegistered(BitmapManagedReference.Crop(BitmapManagedReference.Frames[0]), BitmapManagedRegistrantProjected.Crop(BitmapManagedReference.Frames[0]), null, null);
                                else AreaHistogramWinCtrl.ReferenceAndClientRegistered(BitmapManagedReference, BitmapManagedRegistrantProjected, null, null);
                                break;
                            case txt_PassRateVsParam:
                                PassRateVsParamCtrl.ReferenceAndClientRegistered(BitmapManagedReference, BitmapManagedRegistrantProjected, BitmapManagedRegistrant, CoordinateSystemRegistration);
                                break;
                            case txt_NoiseAnalysis:
                                NoiseAnalysisCtrl.ReferenceAndClientRegistered(BitmapManagedReference, BitmapManagedRegistrantProjected, BitmapManagedRegistrant, CoordinateSystemRegistration);
                                break;
                            case txt_AutoSearch:
                                AutoSearchCtrl.ReferenceAndClientRegistered(BitmapManagedReference, BitmapManagedRegistrantProjected, BitmapManagedRegistrant, CoordinateSystemRegistration);
                                break;
                            case txt_Sensitivity:
                                SensitivityCtrl.ReferenceAndClientRegistered(BitmapManagedReference, BitmapManagedRegistrantProjected, BitmapManagedRegistrant, CoordinateSystemRegistration);
                                break;
                            default:
                                break;
                        }
                        (~_tcPanel.Tabs).Iterate((tpx, ix) =>
                        {
                            // Every pausable tab except the selected one is paused, so hidden tabs
                            // do no work.
                            if (tpx.ClientControl is IPausable) (tpx.ClientControl as IPausable).Pause = !(ix == SelectedIndex);
                        });
                    }
                    catch (Exception e) { ExceptionRequest(GetType().Name + ".UpdateTabData.InvokeSmart: Exception assigning tab control data.", e); }
                });
            }
            catch (Exception e) { ExceptionRequest(GetType().Name + ".UpdateTabData: Exception assigning tab control data.", e); }
            finally { UpdateTabDataActive = false; }
        }

        /// <summary>
        /// Updates the shown tabs according to the list of included tabs and keeps the selected tab if possible.
        /// </summary>
        private void Update_tc_Panel_Tabs()
        {
            var SelectedIndex = _tcPanel.SelectedIndex;
            // The selection is remembered by tag, because positions shift when tabs are added or
            // removed.
            var TabTagSelected = SelectedIndex >= 0 ? _tcPanel.Tabs[SelectedIndex].Tag as string : string.Empty;
            var tpcOld = ~_tcPanel.Tabs;
            // Tabs added through TabControlAppend are not in _lstTabs; they are kept and appended
            // after the built-in tabs.
            var tpcNotListed = tpcOld.Filter(tpx => !_lstTabs.Contains(tpx));
            _tcPanel.Tabs = _lstTabs.ToArray().Filter(tpcx => _lstTabTagIncluded.Contains(tpcx.Tag as string)).Append(tpcNotListed);
            // A selected tag that is no longer shown gives -1 from the search; Max(0) turns that
            // into the first tab.
            SelectedIndex = (~_tcPanel.Tabs).IndexOfFirst(tpcx => (tpcx.Tag as string) == TabTagSelected).Max(0);
            _tcPanel.SelectedIndex = SelectedIndex;
            // The index actually applied is read back, because the tab control may adjust it.
            SelectedTabIndex = _tcPanel.SelectedIndex;
        }
        /// <summary>
        /// (Re)assigns projection updates according to the option <see cref="BitmapManagedRegistrantProjectedUpdateMode"/>.
        /// </summary>
        private void UpdateBitmapManagedRegistrantProjectedUpdateMode()
        {
            // Manual uses int.MaxValue for both delays, so timing never triggers an update through
            // this path. AfterLastEdit updates 290 ms after the last change. AfterFirstEdit also updates at
            // most 1054 ms after the first change, even during a continuous drag.
            switch (BitmapManagedRegistrantProjectedUpdateMode)
            {
                case EventDoubleSynchronizerValidationModes.Manual:
                    eds_UpdateFrameData.ValidationPeriodAfterFirst_ms = int.MaxValue;
                    eds_UpdateFrameData.ValidationPeriodAfterLast_ms = int.MaxValue;
                    break;
                case EventDoubleSynchronizerValidationModes.AfterLastEdit:
                    eds_UpdateFrameData.ValidationPeriodAfterFirst_ms = int.MaxValue;
                    eds_UpdateFrameData.ValidationPeriodAfterLast_ms = UpdateValidationPeriodAfterLast_ms;
                    break;
                case EventDoubleSynchronizerValidationModes.AfterFirstEdit:
                    eds_UpdateFrameData.ValidationPeriodAfterFirst_ms = UpdateValidationPeriodAfterFirst_ms;
                    eds_UpdateFrameData.ValidationPeriodAfterLast_ms = UpdateValidationPeriodAfterLast_ms;
                    break;
            }
        }
        #endregion // Updates

        #region add context menu items
        /// <summary>
        /// Adds a menu with tools listing available tool controls in the tab panel.
        /// </summary>
        /// <param name="tsic"><see cref="ToolStripItemCollection"/> within a ToolStrip or MenuStrip.</param>
        /// <param name="pos">Position to insert the configuration menus. Pass -1 to add at the end.</param>
        /// <param name="addTabLabelOptions">Include quick menu options to select tab mode.</param>
        /// <returns>Number of inserted menu strip items.</returns>
        private int AddMenuItems_Tools(ToolStripItemCollection tsic, int pos, bool addTabLabelOptions)
        {
            var ItemCountBefore = tsic.Count;
            // A negative position means append at the end.
            if (pos < 0) pos = ItemCountBefore;
            var image = Icons.PreDef.TabPanel.ToBitmap(ToolStripBarIconSize).Overlay(Icons.PreDef.Tools1.ToBitmap(ToolStripBarIconSize).MakeTransparent(0.9f), 0.7f, ContentAlignment.BottomRight);
            var tsmi = ToolStripMenuItemNew(image, "Tab tools", _lstTabs.ToArray().Convert<TabPageWinCtrl, ToolStripMenuItem>(ToolStripMenuItem));
            tsic.Insert(pos++, tsmi);
            if (addTabLabelOptions)
            {
                // The separator is added to the drop-down, but pos counts positions in tsic.
                tsmi.DropDownItems.SeparatorAdd(pos++);
                _tcPanel.AddMenuItem_TabMode(tsmi.DropDownItems, tsmi.DropDownItems.Count, false);
            }
            // The count is taken from the difference, so it includes anything the tab control
            // adds.
            return tsic.Count - ItemCountBefore;
        }
        /// <summary>
        /// One check item per built-in tab; a click toggles inclusion and rebuilds the visible tabs
        /// with drawing suspended to avoid flicker.
        /// </summary>
        private ToolStripMenuItem ToolStripMenuItem(TabPageWinCtrl tpx)
        {
            return ToolStripMenuItemNew(tpx.Image, tpx.Text, (ss, ee) =>
            {
                if (_lstTabTagIncluded.Contains(tpx.Tag as string))
                    _lstTabTagIncluded.Remove(tpx.Tag as string);
                else _lstTabTagIncluded.Add(tpx.Tag as string);
                SuspendDrawing(_tcPanel);
                Update_tc_Panel_Tabs();
                ResumeDrawing(_tcPanel);
            }, _lstTabTagIncluded.Contains(tpx.Tag as string), true, !tpx.ToolTipText.IsNullOrTrimmedEmpty() ? tpx.ToolTipText : tpx.ClientControl != null ? tpx.ClientControl.GetType().Description() : String.Empty);
        }

        /// <summary>
        /// Raised when the context menu strip is opened or when BringUpContextMenu is called.
        /// </summary>
        public event CancelEventHandler ContextMenuStrip_Registrant_Opening
        {
            add { _bmrRegistrar.ContextMenuStrip_Registrant_Opening += value; }
            remove { _bmrRegistrar.ContextMenuStrip_Registrant_Opening -= value; }
        }
        #endregion // add context menu items

        #region Events
        /// <summary>
        /// Raised when the context menu strip of image registration control is opening.
        /// </summary>
        /// <param name="sender">Source of actions.</param>
        /// <param name="args">Arguments.</param>
        private void bmr_Registrar_ImageRegistrationWinCtrl_ContextMenuStrip_ToolStripBar_Opening(object sender, CancelEventArgs args)
        {
            var tsic = (sender as ContextMenuStrip).Items;
            AddMenuItems_Tools(tsic, tsic.Count, false);
        }
        /// <summary>
        /// Raised when the context menu strip of tab control is opening.
        /// </summary>
        /// <param name="sender">Source of actions.</param>
        /// <param name="e">Arguments.</param>
        private void tc_Panel_ContextMenuStrip_Tab_Opening(object sender, CancelEventArgs e)
        {
            var tsic = (sender as ContextMenuStrip).Items;
            // Items are inserted at position 0, so the last insert ends up at the top:
            // registration tools, then tab tools, then the separator before the existing items.
            tsic.SeparatorAdd(0);
            AddMenuItems_Tools(tsic, 0, false);
            _bmrRegistrar.ImageRegistrationWinCtrl.AddMenuItem_Tools(tsic, 0);
            // Removes redundant separators left by the inserts above.
            tsic.SeparatorRemoveAllOdds();
        }
        /// <summary>
        /// Raised when the control was loaded.
        /// </summary>
        /// <param name="sender">Source of actions.</param>
        /// <param name="e">Arguments.</param>
        private void this_Load(object sender, EventArgs e)
        {
            // Reapplies an even split once the control has its real size.
            _scRegistrarAndTab.SplitRatio = 0.5f;
            // Loads the default configuration unless loading was already tried.
            DefaultIniLoad();
            UpdateControl();
        }
        /// <summary>
        /// Raised when StretchFactorChanged of this control is changed.
        /// </summary>
        /// <param name="sender">Source.</param>
        /// <param name="e">Arguments.</param>
        private void this_StretchFactorChanged(object sender, EventArgs e)
        {
            // The guard stops loops: each assignment below raises StretchFactorChanged on the
            // other views.
            if (this_StretchFactorChanged_Active) return;
            this_StretchFactorChanged_Active = true;
            try
            {
                // An empty PointF means that sender set no factor, and it is computed from the
                // other value below.
                var sf = PointF.Empty; // always relative to the image
                var sfOverlay = PointF.Empty;
                if (sender == _bmeEditor.ImageWithAxisWinCtrl)
                {
                    sf = _bmeEditor.ImageWithAxisWinCtrl.StretchFactor;
                }
                else if (sender == _bmrRegistrar.ImageAreaWithAxisWinCtrl_Registrant)
                {
                    sfOverlay = _bmrRegistrar.ImageAreaWithAxisWinCtrl_Registrant.StretchFactorOverlay;
                    // The registrar reports an overlay factor, which is converted to an image
                    // factor. For example, overlay (2, 2) with ratio (0.5, 0.5) gives (1, 1).
                    sf = sfOverlay.Multiply(_bmrRegistrar.ImageAreaWithAxisWinCtrl_Registrant.StretchFactorRatioImageVsImageOverlay);
                }
                else if (sender == MapCtrl.BitmapManagedEditorWinCtrl.ImageWithAxisWinCtrl)
                {
                    sf = MapCtrl.BitmapManagedEditorWinCtrl.ImageWithAxisWinCtrl.StretchFactor;
                }
                else if (sender == IsoMapCtrl.BitmapIsoMapWinCtrl.ImageWithAxisWinCtrl)
                {
                    sf = IsoMapCtrl.BitmapIsoMapWinCtrl.ImageWithAxisWinCtrl.StretchFactor;
                }
                // Every other sender gives an image factor, which is converted back to the overlay
                // factor by the same ratio.
                if (sfOverlay.IsEmpty) // take image stretch factor and transform it back to overlay
                    sfOverlay = sf.Divide(_bmrRegistrar.ImageAreaWithAxisWinCtrl_Registrant.StretchFactorRatioImageVsImageOverlay);
                // An empty factor is not spread, so the views keep their current zoom.
                if (!sf.IsEmpty) // if the overlay is emptty in some way the image is empty as well
                {
                    _bmeEditor.ImageWithAxisWinCtrl.StretchFactor = sf;
                    MapCtrl.BitmapManagedEditorWinCtrl.ImageWithAxisWinCtrl.StretchFactor = sf;
                    IsoMapCtrl.BitmapIsoMapWinCtrl.ImageWithAxisWinCtrl.StretchFactor = sf;
                    _bmrRegistrar.ImageAreaWithAxisWinCtrl_Registrant.StretchFactorOverlay = sfOverlay;
                }
            }
            catch (Exception ex) { ExceptionRequest("TreatmentToolWinCtrl_ImageComparer.ImageWithAxisWinCtrl_StretchFactorChanged: Exception assigning image stretch factor.", ex); }
            finally { this_StretchFactorChanged_Active = false; }
        }
        /// <summary>
        /// Raised when axis unit mode of this control is changed.
        /// </summary>
        /// <param name="sender">Source.</param>
        /// <param name="e">Arguments.</param>
        private void this_AxisUnitModeChanged(object sender, EventArgs e)
        {
            // The guard stops loops, because each view raises AxisUnitModeChanged when it is
            // assigned.
            if (this_AxisUnitModeChanged_Active) return;
            this_AxisUnitModeChanged_Active = true;
            try
            {
                // Only senders that expose their mode can be followed; other senders are ignored.
                if (sender is IAxisUnitMode)
                {
                    var unitMode = (sender as IAxisUnitMode).AxisUnitMode;
                    _bmeEditor.ImageWithAxisWinCtrl.AxisUnitMode = unitMode;
                    _bmrRegistrar.ImageAreaWithAxisWinCtrl_Registrant.AxisUnitMode = unitMode;
                    MapCtrl.BitmapManagedEditorWinCtrl.ImageWithAxisWinCtrl.AxisUnitMode = unitMode;
                    IsoMapCtrl.BitmapIsoMapWinCtrl.ImageWithAxisWinCtrl.AxisUnitMode = unitMode;
                    // These lazy properties create the Surface, Profile, Optimize and Sensitivity
                    // controls the first time a unit mode change reaches them.
                    Surface3DWinCtrl.BitmapSurface3DWinCtrl.AxisUnitMode = unitMode;
                    ProfileCtrl.AxisUnitMode = unitMode;
                    AutoSearchCtrl.AxisUnitMode = unitMode;
                    SensitivityCtrl.AxisUnitMode = unitMode;
                }
            }
            catch (Exception ex) { ExceptionRequest("TreatmentToolWinCtrl_ImageComparer.ImageWithAxisWinCtrl_AxisUnitModeChanged: Exception assigning axis unit mode.", ex); }
            finally { this_AxisUnitModeChanged_Active = false; }
        }
        /// <summary>
        /// Raised when colors (ColorRange) are changed on this.
        /// </summary>
        /// <param name="sender">Source (sender).</param>
        /// <param name="e">Colors (ColorRange).</param>
        private void this_ColorRangeChanged(object sender, EventArgs e)
        {
            ColorRange Colors = null;
            if (sender == _bmeEditor.ImageWithAxisWinCtrl) Colors = _bmeEditor.ImageWithAxisWinCtrl.ColorRange;
            else if (sender == _bmrRegistrar.ImageAreaWithAxisWinCtrl_Registrant) Colors = _bmrRegistrar.ImageAreaWithAxisWinCtrl_Registrant.ColorRange;
            else if (sender == MapCtrl.BitmapManagedEditorWinCtrl.ImageWithAxisWinCtrl) Colors = MapCtrl.BitmapManagedEditorWinCtrl.ImageWithAxisWinCtrl.ColorRange;
            else if (sender == _bmcimIsoMap.BitmapIsoMapWinCtrl.ImageWithAxisWinCtrl) Colors = _bmcimIsoMap.BitmapIsoMapWinCtrl.ImageWithAxisWinCtrl.ColorRange;
            else return;
            // The colour range of the sender is copied to both registrar image areas. Unknown
            // senders return above without changing anything.
            _bmrRegistrar.ImageAreaWithAxisWinCtrl_Registrant.ColorRange = Colors;
            _bmrRegistrar.ImageAreaWithAxisWinCtrl_Reference.ColorRange = Colors;
        }
        /// <summary>
        /// Raised when the color matrix (ColorMatrixBase) is changed on this.
        /// </summary>
        /// <param name="sender">Source (sender).</param>
        /// <param name="e">Unused.</param>
        private void this_ColorMatrixBaseChanged(object sender, EventArgs e)
        {
            ColorMatrix ColorMatrixBase = null;
            if (sender == _bmeEditor.ImageWithAxisWinCtrl) ColorMatrixBase = _bmeEditor.ImageWithAxisWinCtrl.ColorMatrixBase;
            else if (sender == _bmrRegistrar.ImageAreaWithAxisWinCtrl_Registrant) ColorMatrixBase = _bmrRegistrar.ImageAreaWithAxisWinCtrl_Registrant.ColorMatrixBase;
            else if (sender == MapCtrl.BitmapManagedEditorWinCtrl.ImageWithAxisWinCtrl) ColorMatrixBase = MapCtrl.BitmapManagedEditorWinCtrl.ImageWithAxisWinCtrl.ColorMatrixBase;
            else return;
            // The colour matrix of the sender is copied to both registrar image areas. IsoMap is
            // not a source here, unlike for the colour range.
            _bmrRegistrar.ImageAreaWithAxisWinCtrl_Registrant.ColorMatrixBase = ColorMatrixBase;
            _bmrRegistrar.ImageAreaWithAxisWinCtrl_Reference.ColorMatrixBase = ColorMatrixBase;
        }
        /// <summary>
        /// Raised when control is disposed.
        /// </summary>
        /// <param name="sender">Source of disposing.</param>
        /// <param name="e">Unused.</param>
        private void this_Disposed(object sender, EventArgs e)
        {
            // Pausing on dispose stops pending timed updates from reaching disposed children.
            Pause = true;
        }
        /// <summary>
        /// Raised when BitmapComparerMappingChanged was changed on c hild controls if they are included in our assets.
        /// </summary>
        /// <param name="sender">Source of change.</param>
        /// <param name="e">Unused.</param>
        private void this_BitmapComparerMappingChanged(object sender, EventArgs e)
        {
            // Mapping changes raised while the setter runs or while settings are loading are
            // ignored, so children echoing the value cause no loop.
            if (BitmapComparerMappingActive || SetObjectDataActive) return;
            try
            {
                if (sender == _bmchHistogram) BitmapComparerMapping = _bmchHistogram.BitmapComparerMapping;
                else if (sender == _bmcmMap) BitmapComparerMapping = _bmcmMap.BitmapComparerMapping;
                else if (sender == _bmcimIsoMap) BitmapComparerMapping = _bmcimIsoMap.BitmapComparerMapping;
                else if (sender == _bmcs3DSurface) BitmapComparerMapping = _bmcs3DSurface.BitmapComparerMapping;
                else if (sender == _bmcilIsoLines) BitmapComparerMapping = _bmcilIsoLines.BitmapComparerMapping;
                else if (sender == _bmcpProfile) BitmapComparerMapping = _bmcpProfile.BitmapComparerMapping;
                else if (sender == _bmprPassRateVsParam) BitmapComparerMapping = _bmprPassRateVsParam.BitmapComparerMapping;
                else if (sender == _bmnNoiseAnalysis) BitmapComparerMapping = _bmnNoiseAnalysis.BitmapComparerMapping;
                else if (sender == _bmasAutoSearch) BitmapComparerMapping = _bmasAutoSearch.BitmapComparerMapping;
                else if (sender == _bmsSensitivity) BitmapComparerMapping = _bmsSensitivity.BitmapComparerMapping;
                else if (sender is IBitmapComparerMappingRef) BitmapComparerMapping = (sender as IBitmapComparerMappingRef).BitmapComparerMapping;
            }
            catch (Exception ex) { ExceptionRequest(GetType().Name + ".this_BitmapComparerMappingChanged: Exception assigning BitmapComparerMapping.", ex); }
        }
        /// <summary>
        /// Raised when configuration (ini-parameter) is loaded.
        /// </summary>
        /// <param name="sender">Source of loading.</param>
        /// <param name="e">Unused.</param>
        private void this_ConfigurationLoaded(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Raised when a ToolStrip tool item of the context menu was clicked on bmr_Registrar.
        /// </summary>
        /// <param name="sender">Source.</param>
        /// <param name="e">Arguments.</param>
        private void bmr_Registrarr_ImageRegistrationWinCtrl_ToolStripRegistrant_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (!(e.ClickedItem is ToolStripMenuItem)) return;
            var tsic = (e.ClickedItem as ToolStripMenuItem).DropDownItems;
            switch (e.ClickedItem.Tag as string)
            {
                case ToolStripItemConfigurationTag:
                    // The menu is rebuilt on each click, so it reflects the current configuration
                    // history and tabs.
                    tsic.Clear();
                    var tsmi = new ToolStripMenuItem();
                    AddMenuItems_ConfigurationHistory(tsmi.DropDownItems, 0);
                    // The history items are built in a temporary item, then moved out of its first
                    // child so they sit directly in this menu.
                    tsic.AddRange((tsmi.DropDownItems[0] as ToolStripMenuItem).DropDownItems.RemoveAll());
                    tsic.SeparatorAdd();
                    _bmrRegistrar.ImageRegistrationWinCtrl.AddMenuItem_Tools(tsic);
                    AddMenuItems_Tools(tsic, tsic.Count, false);
                    break;
            }
        }

        /// <summary>
        /// Raised when <see cref="BitmapManagedRegistrantProjected"/> was changed on <see cref="BitmapManagedRegistrationWinCtrl"/>.
        /// </summary>
        /// <param name="sender">Source.</param>
        /// <param name="e">Arguments.</param>
        private void bmr_Registrar_BitmapManagedRegistrantProjectedChanged(object sender, EventArgs e)
        {
            InvalidateTabData();
        }

        /// <summary>
        /// Raised when <see cref="BitmapManagedReferenceSelectionFrame"/>.Frame was changed on <see cref="BitmapManagedRegistrationWinCtrl"/>.
        /// </summary>
        /// <param name="sender">Source.</param>
        /// <param name="e">Arguments.</param>
        private void bmr_Registrar_BitmapManagedReferenceSelectionFrameFrameChanged(object sender, EventArgs e)
        {
            InvalidateTabData();
        }
        /// <summary>
        /// Raised when <see cref="BitmapManagedReferenceSelectionFrame"/> was changed on <see cref="BitmapManagedRegistrationWinCtrl"/>.
        /// </summary>
        /// <param name="sender">Source.</param>
        /// <param name="e">Arguments.</param>
        private void bmr_Registrar_BitmapManagedReferenceSelectionFrameChanged(object sender, EventArgs e)
        {
            // This goes through the property setter, which moves the ShapeChanged handler and
            // invalidates tab data.
            BitmapManagedReferenceSelectionFrame = _bmrRegistrar.BitmapManagedReferenceSelectionFrame;
        }
        /// <summary>
        /// Raised when BitmapPathSelector was changed on BitmapManagedComparerProfile.
        /// </summary>
        /// <param name="sender">Source.</param>
        /// <param name="e">Unused.</param>
        private void bmcp_Profile_BitmapPathSelectorChanged(object sender, EventArgs e)
        {
            // A null selector is not spread, so the other tools keep their last one.
            if (_bmcpProfile.BitmapPathSelector != null)
            {
                var BitmapPathSelector = _bmcpProfile.BitmapPathSelector;
                (~_tcPanel.Tabs).Iterate(tpx =>
                {
                    if (tpx.ClientControl is IBitmapManagedRegistrationWinCtrlObjects)
                        (tpx.ClientControl as IBitmapManagedRegistrationWinCtrlObjects).BitmapPathSelector = BitmapPathSelector;
                });
            }
        }
        /// <summary>
        /// Raised when ShapeChanged is changed on BitmapManagedReferenceSelectionFrame.
        /// </summary>
        /// <param name="sender">Source.</param>
        /// <param name="e">Unused.</param>
        private void BitmapManagedReferenceSelectionFrame_ShapeChanged(object sender, EventArgs e)
        {
            InvalidateTabData();
        }
        /// <summary>
        /// Raised when mode how projected registrant is keeping uptodate is changed on bmr_Registrar.
        /// </summary>
        /// <param name="sender">Source of change.</param>
        /// <param name="e">Unused.</param>
        private void bmr_Registrar_BitmapManagedRegistrantProjectedUpdateModeChanged(object sender, EventArgs e)
        {
            UpdateBitmapManagedRegistrantProjectedUpdateMode();
        }
        /// <summary>
        /// Raised the selected tab of tc_Panel contro is changed.
        /// </summary>
        /// <param name="sender">Source of change.</param>
        /// <param name="e">Unused.</param>
        private void tc_Panel_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The cached index is what UpdateTabData reads; it must be set before the update runs.
            SelectedTabIndex = _tcPanel.SelectedIndex;
            InvalidateTabData();
        }

        private void tc_Panel_TabsChanged(object sender, EventArgs e)
        {
            // Adding or removing tabs can shift the selected index without a selection change, so
            // the cache is refreshed here too.
            SelectedTabIndex = _tcPanel.SelectedIndex;
        }

        /// <summary>
        /// Performs the update of tab control.
        /// </summary>
        /// <param name="sender">Source of change.</param>
        /// <param name="e">Unused.</param>
        private void eds_UpdateFrameData_ValidationEvent(object sender, EventArgs e)
        {
            UpdateTabData();
        }
        /// <summary>
        /// Forwards an event that the parameter of the current <see cref="IBitmapComparerMapping"/> object have been modified.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Unused event arguments.</param>
        private void BitmapComparerMapping_ParameterModified(object sender, EventArgs e)
        {
            // Parameter edits made while the mapping is being replaced are not forwarded.
            if (BitmapComparerMappingActive) return;
            if (BitmapComparerMappingParameterModified != null) BitmapComparerMappingParameterModified(this, e);
        }
        /// <summary>
        /// Raised when ColorChannel changed by some tool.
        /// </summary>
        /// <param name="sender">Source (sender).</param>
        /// <param name="e">Unused.</param>
        private void xxx_ColorChannelChanged(object sender, EventArgs e)
        {
            if (sender == _bmcimIsoMap) ColorChannel = _bmcimIsoMap.ColorChannel;
            else if (sender == _bmcs3DSurface) ColorChannel = _bmcs3DSurface.ColorChannel;
            else if (sender == _bmcilIsoLines) ColorChannel = _bmcilIsoLines.ColorChannel;
            else if (sender == _bmcpProfile)
            {
                var Colors = _bmcpProfile.Colors.ToColorChannels();
                // A tool with one channel sets it. A tool with several keeps the current channel
                // if it shows it, and otherwise sets its first one. An empty set changes nothing.
                if (Colors.Length == 1) ColorChannel = Colors[0];
                else if (Colors.Length > 1 && Colors.IndexOf(ColorChannel) < 0) ColorChannel = Colors[0];
            }
            else if (sender == _bmahAreaHistogram)
            {
                var Colors = ~_bmahAreaHistogram.BitmapManagedArrayAreaHistorgramWinCtrl.Colors;
                if (Colors.Length == 1) ColorChannel = Colors[0];
                else if (Colors.Length > 1 && Colors.IndexOf(ColorChannel) < 0) ColorChannel = Colors[0];
            }
            else if (sender == _bmprPassRateVsParam)
            {
                var Colors = _bmprPassRateVsParam.Colors.ToColorChannels();
                if (Colors.Length == 1) ColorChannel = Colors[0];
                else if (Colors.Length > 1 && Colors.IndexOf(ColorChannel) < 0) ColorChannel = Colors[0];
            }
            else if (sender == _bmchHistogram) ColorChannel = _bmchHistogram.ColorChannel;
            else if (sender == _bmasAutoSearch)
            {
                var Colors = _bmasAutoSearch.Colors.ToColorChannels();
                if (Colors.Length == 1) ColorChannel = Colors[0];
                else if (Colors.Length > 1 && Colors.IndexOf(ColorChannel) < 0) ColorChannel = Colors[0];
            }
        }
        #endregion // Events

        #region texts
        /// <summary>
        /// This is the only fixed tooltip. The others use the Description of the matching control
        /// type, so they follow that type.
        /// </summary>
        private static string txt_View_ToolTipText = "Projection of the registered client image to the coordinate grid of the reference";
        private static string txt_Map_ToolTipText = typeof(BitmapManagedComparerMapWinCtrl).Description();
        private static string txt_IsoMap_ToolTipText = typeof(BitmapManagedComparerIsoMapWinCtrl).Description();
        private static string txt_Surface_ToolTipText = typeof(BitmapManagedComparerSurface3DWinCtrl).Description();
        private static string txt_IsoLines_ToolTipText = typeof(BitmapManagedComparerIsoLinesWinCtrl).Description();
        private static string txt_Statistics_ToolTipText = typeof(BitmapManagedComparerHistogramWinCtrl).Description();
        private static string txt_Profile_ToolTipText = typeof(BitmapManagedComparerProfileWinCtrl).Description();
        private static string txt_AreaHistogram_ToolTipText = typeof(BitmapManagedComparerAreaHistogramWinCtrl).Description();
        private static string txt_PassRateVsParam_ToolTipText = typeof(BitmapManagedComparerPassingRateVsParameterWinCtrl).Description();
        private static string txt_NoiseAnalysis_ToolTipText = typeof(BitmapManagedComparerNoiseWinCtrl).Description();
        private static string txt_AutoSearch_ToolTipText = typeof(BitmapManagedComparerAutoSearchWinCtrl).Description();
        private static string txt_Sensitivity_ToolTipText = typeof(BitmapManagedComparerSensitivityWinCtrl).Description();
        #endregion // texts
    }
    #endregion // class BitmapManagedRegistrationAndResultTabWinCtrl
}
