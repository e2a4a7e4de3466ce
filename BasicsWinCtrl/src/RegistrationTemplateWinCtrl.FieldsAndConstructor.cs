/*
 * Builds an editor control for registration templates. The constructor creates the child controls:
 * an image editor with a point selector tool, a fiducial grid, a description row with file
 * buttons, selector combo boxes, and blob threshold, size, distance and aspect limits. It nests
 * them in split containers inside a three-tab panel, and only that panel is added to this control
 * directly. It then wires event handlers, attaches context menus that are shown from button
 * clicks, and creates a blob-detection synchronizer that starts disabled. Last, it sets its
 * starting state through properties and invalidates the detection.
 */
using Basics;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    public partial class RegistrationTemplateWinCtrl : BaseControl, IRecurSerializable, IAxisUnitMode
    {
        #region
        /// <summary>
        /// Public and false by default, but every construction overwrites it with the constructor
        /// argument.
        /// </summary>
        public bool LoadDefaultIni = false;
        /// <summary>
        /// Starts in the Mapped display mode.
        /// </summary>
        RegistrationTemplateWinCtrl.BitmapManagedDisplayModes BitmapManagedDisplayMode_ = RegistrationTemplateWinCtrl.BitmapManagedDisplayModes.Mapped;
        /// <summary>
        /// Declares two colours in one statement, both converted from 32-bit colours: a black blob
        /// on a white background.
        /// </summary>
        Color64 ColorBlob = Color64.FromColor32(Color.Black), ColorBackground = Color64.FromColor32(Color.White);
        /// <summary>
        /// default on an enum gives the member whose value is zero. The constructor later assigns
        /// Manual through the DetectionUpdateMode property.
        /// </summary>
        EventDoubleSynchronizerValidationModes DetectionUpdateMode_ = default;
        /// <summary>
        /// Starts at TimeSpan.Zero.
        /// </summary>
        TimeSpan ts_DataUpdate = TimeSpan.Zero;
        /// <summary>
        /// The last flag starts true. The constructor reads the matching property to set whether
        /// cbi_RegionTemplateBitmapType is enabled.
        /// </summary>
        bool ShowTemplateRegions_ = true, ShowTemplateReferenceRegions_ = true, FiducialsInTemplateRegionsOnly_ = false, RegistrationTemplateBitmapTypeSelectedUserChangeable_ = true;
        /// <summary>
        /// These Active flags all start false and none of them is set in this constructor.
        /// </summary>
        bool RegistrationTemplateSelectedActive = false, ValidateRegistrationTemplateSelectedActive = false, BitmapManagedTestActive = false, UpdateTestImageActive = false, UpdateDataActive = false;
        bool UpdateAxisUnitModeActive = false, UpdateLocationReferenceActive = false, RegistrationTemplateHistoryActive = false;
        /// <summary>
        /// Keeps RegistrationTemplate values for undo and redo. The number 64 is passed to the
        /// buffer's constructor.
        /// </summary>
        UndoRedoBuffer<RegistrationTemplate> RegistrationTemplateHistory = new UndoRedoBuffer<RegistrationTemplate>(64);
        #endregion
        /// <summary>
        /// Starts false and is not set by the constructor.
        /// </summary>
        private bool this_Load_Active = false;
        /// <summary>
        /// Yellow is the starting colour for drawing the template reference rectangle.
        /// </summary>
        Color ColorTemplateReferenceRectangle = Color.Yellow;
        /// <summary>
        /// -1 is the usual WinForms value for "no index", so no tab index is held at first.
        /// </summary>
        int tc_Panel_SelectedIndex = -1;
        bool cbi_RegionTemplateBitmapType_SelectedIndexChanged_Active = false, cbi_RegistrationDetectionSetComparerType_SelectedIndexChanged_Active = false;
        bool ung_Fiducials_DataValueEntered_Active = false;

        #region Construction
        /// <summary>
        /// Order matters in this constructor. Child controls are created first, then they are
        /// nested and given events, and only then are combo boxes filled and properties assigned.
        /// The later steps rely on the controls and handlers already being in place.
        /// </summary>
        public RegistrationTemplateWinCtrl(bool LoadDefaultIni)
        {
            // Stores the argument in the public field. Because the parameter has the same name,
            // this. is needed to tell them apart.
            this.LoadDefaultIni = LoadDefaultIni;
            // Adds the new instance to Instances before any child control exists.
            Instances.Add(this);
            // Bitmap sizes in the upper area
            //===============================================================================================================================================
            bme_TestImage = new BitmapManagedEditorWinCtrl
            {
                Parent = this,
                StandardToolTypes = new[] {   typeof(BitmapManagedTool_BitmapRegionSelector),
                                              typeof(BitmapManagedTool_BitmapPointSelector),
                                              typeof(BitmapManagedTool_ColorsRGB),
                                              typeof(BitmapManagedTool_StretchFactor),
                                              typeof(BitmapManagedTool_Crop),
                                              typeof(BitmapManagedTool_RotateFlip),
                                              typeof(BitmapManagedTool_BitmapFilter),
                                              typeof(ImageTool_RegistrationTemplate),
                                              typeof(BitmapManagedEditorWinCtrl.ImageTool_ConfigurationHistory) }
            };
            // Selects the point selector as the active tool before a reference to it is fetched
            // and set up below.
            bme_TestImage.ToolSelect(typeof(BitmapManagedTool_BitmapPointSelector));
            bme_TestImage_Tool_BitmapPointSelector = bme_TestImage.Tool<BitmapManagedTool_BitmapPointSelector>();
            bme_TestImage_Tool_BitmapPointSelector.HideWhenLocked = false; // layout changes are possible when locked
            // The same three point types are creatable here and movable on the next line.
            bme_TestImage_Tool_BitmapPointSelector.PointTypesCreatable = new[] { BitmapPointSelector.PointTypes.FiducialTemplate, BitmapPointSelector.PointTypes.FiducialOrientation, BitmapPointSelector.PointTypes.IsoCenter };
            bme_TestImage_Tool_BitmapPointSelector.PointTypesMovable = new[] { BitmapPointSelector.PointTypes.FiducialTemplate, BitmapPointSelector.PointTypes.FiducialOrientation, BitmapPointSelector.PointTypes.IsoCenter };
            // A new fiducial template object is assigned before its envelope, pointer and region
            // settings are made on the lines below.
            bme_TestImage_Tool_BitmapPointSelector.FiducialTemplate = new BitmapPointSelector_FiducialTemplate();
            bme_TestImage_Tool_BitmapPointSelector.FiducialTemplate.EnvelopeVisible = true;
            bme_TestImage_Tool_BitmapPointSelector.FiducialTemplate.PointerVisible = false;
            bme_TestImage_Tool_BitmapPointSelector.FiducialTemplate.Region = (PolygonF)RegionDefault; // position of the region of interest
            // Lets the user change the region envelope, while the pointer stays hidden.
            bme_TestImage_Tool_BitmapPointSelector.FiducialTemplate.RegionEnvelopeChangeable = true;
            bme_TestImage_Tool_BitmapPointSelector.IsPointSetting = true;
            // Lets this control take part in the context menu of the point selector.
            bme_TestImage_Tool_BitmapPointSelector.ContextMenuStripItemOpening += BitmapManagedTool_BitmapPointSelector_ContextMenuStripItemOpening;
            // Fetches the region selector tool from the editor only to attach this control's
            // menu-opening handlers to it.
            BitmapManagedTool_BitmapRegionSelector bitmapManagedTool_BitmapRegionSelector = bme_TestImage.Tool<BitmapManagedTool_BitmapRegionSelector>();
            bitmapManagedTool_BitmapRegionSelector.ToolStripBarItemsOpening += BitmapManagedTool_BitmapRegionSelector_ToolStripBarItemsOpening;
            bitmapManagedTool_BitmapRegionSelector.ClientControl_ContextMenuStrip_Opening += BitmapManagedTool_BitmapRegionSelector_ClientControl_ContextMenuStrip_Opening;

            // Button for loading test pictures
            //===============================================================================================================================================
            bt_TestImageFile = new ButtonWinCtrl()
            {
                Image = Resources.Icons.PreDef.FolderAndDisk.ToBitmap(ToolStripBarIconSize),
                ImagePadding = ComboBoxImagePadding
            };
            // Test image selector. Its labelled wrapper places the file button as the label's
            // counter control, 1 pixel down, without taking on the label height. The filter,
            // grey-mapping and bitmap-type selectors repeat this pattern.
            cbi_TestImage = new ComboBoxImageWinCtrl();
            bcl_TestImage = new BaseControlLabelled(cbi_TestImage)
            {
                Text = "test image",
                SizeAutoAdapt = true,
                LabelCounterControl = bt_TestImageFile,
                LabelCounterWinCtrl_dY = 1,
                LabelCounterWinCtrl_AssignLabelHeight = false
            };

            // Editable grid with headers, text and counter columns. Columns fill the width,
            // numbers have no unit, and the grid does not resize itself.
            ung_Fiducials = new UnitNumberGridWinCtrl()
            {
                NumberFormatButtons = true,
                ColumnHeadersVisible = true,
                ColumnWithText = true,
                ColumnWithCounter = true,
                ReadOnly = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                NumberWithUnit = false,
                SizeAutoAdapt = false,
            };
            // The grid's own label carries the caption.
            ung_Fiducials.Label.Text = "templates and markers";
            // A top/bottom split that gives the image editor 80% of the height and the fiducial
            // grid the rest.
            sc_TestImageAndGrid = new SplitContainerWinCtrl(SplitContainerWinCtrl.PanelOrientation.TopBottom, bme_TestImage, ung_Fiducials) { SplitRatio = 0.8f };

            // Button for editing the filter. Its Click handler calls bt_BitmapFilterEdit_Click.
            bt_BitmapFilterEdit = new ButtonWinCtrl()
            {
                Image = Resources.Icons.PreDef.ColorBlocksRGBYW.ToBitmap(ToolStripBarIconSize),
                ImagePadding = ComboBoxImagePadding
            };
            // Filter selection with the button for editing the filter
            cbi_BitmapFilter = new ComboBoxImageWinCtrl();
            bcl_BitmapFilter = new BaseControlLabelled(cbi_BitmapFilter)
            {
                Text = "preconditioning filter",
                SizeAutoAdapt = true,
                LabelCounterControl = bt_BitmapFilterEdit,
                LabelCounterWinCtrl_dY = 1,
                LabelCounterWinCtrl_AssignLabelHeight = false
            };

            //================================================
            // Color mapping to gray
            bt_Color64ToFloatGray = new ButtonWinCtrl()
            {
                Image = Resources.Icons.PreDef.ColorMergeGray.ToBitmap(ToolStripBarIconSize),
                ImagePadding = ComboBoxImagePadding,
            };
            // Combo box for the colour-to-grey mapping. The button next to it opens a context menu
            // instead of acting directly.
            cbi_Color64ToFloatGray = new ComboBoxImageWinCtrl();
            bcl_Color64ToFloatGray = new BaseControlLabelled(cbi_Color64ToFloatGray)
            {
                Text = "mapping to monochrome",
                SizeAutoAdapt = true,
                LabelCounterControl = bt_Color64ToFloatGray,
                LabelCounterWinCtrl_dY = 1,
                LabelCounterWinCtrl_AssignLabelHeight = false
            };
            //=================================================================================================
            cbi_PatternAssignmentMode = new ComboBoxImageWinCtrl() { IntegralHeight = false };
            // Only a caption is set here. This wrapper has no counter button.
            bcl_PatternAssignmentMode = new BaseControlLabelled(cbi_PatternAssignmentMode)
            {
                Text = "assigned pattern",
                SizeAutoAdapt = true
            };
            //================================================
            cbi_RegionTemplateBitmapType = new ComboBoxImageWinCtrl()
            {
                IntegralHeight = false
            };
            // Makes one item for each BitmapTypes value, with its icon and display name. Tag keeps
            // the enum value itself, so a selection maps back to the value without parsing text.
            cbi_RegionTemplateBitmapType.Items.AddRange((System.Enum.GetValues(typeof(BitmapTypes)) as BitmapTypes[])
                .Convert(btx => new ComboBoxImageItem()
                {
                    Image = btx.ToIcon().ToBitmap(ComboBoxItemIconSize),
                    Text = btx.DisplayName().CapitalizeFirst(),
                    Tag = btx
                }));
            // Runs after the items are added, so it sees the full list.
            cbi_RegionTemplateBitmapType.DropDownWidthSetAllVisible();
            // At this point the field ca_RegistrationTemplateButtons has not yet been created in
            // this constructor. It is created further down, and the label's counter control is
            // assigned again after that.
            bcl_RegionTemplateBitmapType = new BaseControlLabelled(cbi_RegionTemplateBitmapType)
            {
                Text = "type of target bitmap",
                SizeAutoAdapt = true,
                LabelCounterControl = ca_RegistrationTemplateButtons,
                LabelCounterWinCtrl_dY = 1,
                LabelCounterWinCtrl_AssignLabelHeight = false
            };
            // Left pane of the first tab: the image/grid split stacked with the five labelled
            // selectors.
            bc_ImageAndSelectors = new BaseControl();
            bc_ImageAndSelectors.Controls_AddRange(new Control[] { sc_TestImageAndGrid, bcl_TestImage, bcl_BitmapFilter, bcl_Color64ToFloatGray, bcl_PatternAssignmentMode, bcl_RegionTemplateBitmapType });
            //=================================================================================================
            cb_Threshold = new CheckBox() { AutoCheck = true };
            // The label text is built from BlobName, as are the slider labels and the blob colour
            // patch.
            cb_Threshold.Text = BlobName + " is inside range";
            // Runs before CheckedChanged is subscribed further down, so any Checked change it
            // makes does not reach cb_Threshold_CheckedChanged.
            cb_Threshold_Update();
            // Threshold range limited to 0 to 1 in ColorChannel units. That unit is the one
            // watched through UnitsWatched below.
            rss_Threshold = new RangeScalarSliderWinCtrl()
            {
                LabelTextMin = "dark " + BlobName,
                LabelTextMax = "bright " + BlobName,
                LabelTextSlider = BlobName + " indication",
                SizeAutoAdapt = true,
                UnitId = UnitId.ColorChannel,
                ValueRange = RangeScalar.Zero2One
            };
            //=================================================================================================
            bt_RecentList = new ButtonWinCtrl(Resources.Icons.PreDef.Settings2)
            {
                ImagePadding = ComboBoxImagePadding
            };
            // The buttons for file, recent list and reset each get their own context menu further
            // down. A click shows that menu.
            bt_File = new ButtonWinCtrl(Resources.Icons.PreDef.FolderAndDisk)
            {
                ImagePadding = ComboBoxImagePadding
            };
            // The reset icon combines two icons, one placed at the top right and one at the bottom
            // left.
            bt_Reset = new ButtonWinCtrl(Resources.Icons.PreDef.New1.ToBitmapOverlay(ComboBoxItemIconSize, .5f, ContentAlignment.TopRight).Overlay(Resources.Icons.PreDef.Refresh.ToBitmap(ComboBoxItemIconSize), .5f, ContentAlignment.BottomLeft))
            {
                ImagePadding = ComboBoxImagePadding
            };
            // Lays out reset, file and recent-list in that order, left to right, with zero fixed
            // spacing and no border.
            ca_DescriptionButtons = new ControlArrayWinCtrl(Orientation.Horizontal, bt_Reset, bt_File, bt_RecentList)
            {
                SizeAutoAdapt = true,
                dX = 0,
                dY = 0,
                dXYconst = true,
                BorderStyle = BorderStyle.None
            };
            // The nested initializer sets members of the existing BaseControlLabelledToolTipText
            // object rather than replacing it. It puts the description buttons next to the label
            // without taking on the label height.
            uii_Description = new UserInterfaceItemWinCtrl("template")
            {
                SizeAutoAdapt = true,
                BaseControlLabelledToolTipText =
                {
                    LabelCounterWinCtrl_AssignLabelHeight = false,
                    LabelCounterControl = ca_DescriptionButtons
                }
            };
            //=================================================================================================
            cp_ColorBackground = new ColorPatchWinCtrl()
            {
                Text = "background",
                UseGrayOnly = true,
                SizeAutoAdapt = true,
                ClientControl = bme_TestImage
            };
            // Grey-only patch for the blob colour. Like the background patch, it uses
            // bme_TestImage as its ClientControl, and its pick events are handled further down.
            cp_ColorBlob = new ColorPatchWinCtrl()
            {
                Text = BlobName,
                UseGrayOnly = true,
                SizeAutoAdapt = true,
                ClientControl = bme_TestImage
            };
            //=================================================================================================
            dwc_DistanceMin = new DistanceWinCtrl() 
            { 
                SpinArrows = true, 
                SpinStepSizeRange = new RangeScalar(1, 100), 
                ValueRange = new RangeScalar(1, 100), 
                LabelText = "min distance", 
                SizeAutoAdapt = true 
            };
            // Minimum blob area, limited to 3 to 1000, with a spin step between 1 and 100. The
            // maximum on the next line has the same limits. Both report to
            // awc_SizeMinMax_ValueEntered.
            awc_SizeMin = new AreaWinCtrl() { SpinArrows = true, SpinStepSizeRange = new RangeScalar(1, 100), ValueRange = new RangeScalar(3, 1000), LabelText = "min size", SizeAutoAdapt = true };
            awc_SizeMax = new AreaWinCtrl() { SpinArrows = true, SpinStepSizeRange = new RangeScalar(1, 100), ValueRange = new RangeScalar(3, 1000), LabelText = "max size", SizeAutoAdapt = true };
            //===============================
            cbi_RegionTemplateAxisUnitMode = new ComboBoxImageWinCtrl() { IntegralHeight = false };
            // Same enum-to-items pattern as the bitmap types, here for AxisUnitModes. Tag keeps
            // each value.
            cbi_RegionTemplateAxisUnitMode.Items.AddRange((System.Enum.GetValues(typeof(AxisUnitModes)) as AxisUnitModes[])
                .Convert(aumx => new ComboBoxImageItem()
                {
                    Image = aumx.ToIcon().ToBitmap(ComboBoxItemIconSize),
                    Text = aumx.DisplayName().CapitalizeFirst(),
                    Tag = aumx
                }));
            // Runs after the items are added, as with the bitmap types.
            cbi_RegionTemplateAxisUnitMode.DropDownWidthSetAllVisible();
            // Only a caption is set here. This wrapper has no counter button.
            bcl_RegionTemplateAxisUnitMode = new BaseControlLabelled(cbi_RegionTemplateAxisUnitMode)
            {
                Text = "template axis scaling",
                SizeAutoAdapt = true
            };
            //=================================================================================================
            caa_RegionTemplateContentAlignment = new ContentAlignmentArrayWinCtrl()
            {
                SelectorOnly = true,
                SelectorOnlyAlignment = ContentAlignment.TopLeft
            };
            // The alignment control is used as a selector only, starting at top-left. Its changes
            // are reported through ContentAlignmentArrayDataModified.
            bcl_RegionTemplateContentAlignment = new BaseControlLabelled(caa_RegionTemplateContentAlignment)
            {
                Text = "template alignment",
                SizeAutoAdapt = true
            };
            // Aspect ratio limits run from 0.001 to 1000, with a spin step between 0.001 and 1.
            // Both limits share one ValueEntered handler.
            un_AspectRatioMin = new AreaWinCtrl() { SpinArrows = true, SpinStepSizeRange = new RangeScalar(0.001, 1), ValueRange = new RangeScalar(0.001, 1000), LabelText = "min aspect ratio", SizeAutoAdapt = true };
            un_AspectRatioMax = new AreaWinCtrl() { SpinArrows = true, SpinStepSizeRange = new RangeScalar(0.001, 1), ValueRange = new RangeScalar(0.001, 1000), LabelText = "max aspect ratio", SizeAutoAdapt = true };
            // Created empty here. cbi_RotateFlip_UpdateData at the end of the constructor fills
            // it.
            cbi_RotateFlip = new ComboBoxImageWinCtrl() { IntegralHeight = false };
            bcl_RotateFlip = new BaseControlLabelled(cbi_RotateFlip)
            {
                Text = "rotate flip variations",
                SizeAutoAdapt = true
            };
            // Created empty here and filled by cbi_RegistrationDetectionSetComparerType_UpdateData
            // at the end of the constructor.
            cbi_RegistrationDetectionSetComparerType = new ComboBoxImageWinCtrl() { IntegralHeight = false };
            bcl_RegistrationDetectionSetComparerType = new BaseControlLabelled(cbi_RegistrationDetectionSetComparerType)
            {
                Text = "detection set selector",
                SizeAutoAdapt = true
            };

            // Management of registration templates for the test image and the parameters
            //===============================================================================================================================================
            bt_RegistrationTemplateColl = new ButtonWinCtrl()
            {
                ImagePadding = ComboBoxImagePadding
            };
            // This is where the field is created, after bcl_RegionTemplateBitmapType has already
            // read it in its initializer. That is why the label's counter control is assigned
            // again right after.
            ca_RegistrationTemplateButtons = new ControlArrayWinCtrl(Orientation.Horizontal, bt_RegistrationTemplateColl)
            {
                SizeAutoAdapt = true,
                dX = 0,
                dY = 0,
                dXYconst = true,
                BorderStyle = BorderStyle.None
            };
            //===============================
            bcl_RegionTemplateBitmapType.LabelCounterControl = ca_RegistrationTemplateButtons;
            // Right pane of the first tab: the parameter controls, whose layout is redone when
            // this pane is resized.
            bc_Parameters = new BaseControl();
            bc_Parameters.Controls_AddRange(new Control[] { bcl_RegistrationDetectionSetComparerType, bcl_RotateFlip, uii_Description, bcl_RegionTemplateAxisUnitMode, bcl_RegionTemplateContentAlignment, rss_Threshold, cb_Threshold, awc_SizeMin, awc_SizeMax, dwc_DistanceMin, un_AspectRatioMin, un_AspectRatioMax, cp_ColorBackground, cp_ColorBlob });
            // A left/right split that gives 65% of the width to the image and selectors and the
            // rest to the parameters.
            sc_ImageAndParameters = new SplitContainerWinCtrl(SplitContainerWinCtrl.PanelOrientation.LeftRight, bc_ImageAndSelectors, bc_Parameters) { SplitRatio = 0.65f };
            // The second tab shows the template viewer with template data and track bars. The
            // third tab shows the fiducial pattern control.
            rtv_TemplateViewer = new RegistrationTemplateViewerWinCtrl() { ShowTemplateData = true, ShowTrackBars = true };
            rfp_FiducialPattern = new RegistrationFiducialPatternWinCtrl();
            // Each tab's Tag is set to the same text constant as its Text.
            tp_ImageAndSelectors = new TabPageWinCtrl() { Image = Resources.Icons.PreDef.BlobDetector.ToBitmap(TabImageSize), Text = txt_Tab_ImageAndSelectors, Tag = txt_Tab_ImageAndSelectors, ClientControl = sc_ImageAndParameters };
            tp_TemplateViewer = new TabPageWinCtrl() { Image = Resources.Icons.PreDef.StretchMiddleCenter.ToBitmap(TabImageSize), Text = txt_Tab_TemplateViewer, Tag = txt_Tab_TemplateViewer, ClientControl = rtv_TemplateViewer };
            tp_RegistrationFiducialPattern = new TabPageWinCtrl() { Image = Resources.Icons.PreDef.Fiducials.ToBitmap(TabImageSize), Text = txt_Tab_RegistrationFiducialPattern, Tag = txt_Tab_RegistrationFiducialPattern, ClientControl = rfp_FiducialPattern };
            // The three tabs, in this order: image and selectors, template viewer, fiducial
            // pattern.
            tc_Panel = new TabWinCtrl()
            {
                ImageSize = TabImageSize.ToSize(),
                Tabs = new TabPageWinCtrl[] { tp_ImageAndSelectors, tp_TemplateViewer, tp_RegistrationFiducialPattern },
                TabAlignment = TabAlignment.Top,
            };
            // Only the tab panel is added to this control directly. Every other child reaches the
            // screen through the splits and tabs.
            Controls_Add(tc_Panel);

            // Watches the ColorChannel unit used by the threshold slider. Changes to watched units
            // call bc_Parameters_UpdateControl.
            UnitsWatched = new IUnitId[] { UnitId.ColorChannel };
            // Primary event handlers here
            //===============================================================================================================================================
            SizeChanged += UpdateControl;
            // Load and size changes trigger layout. Font and header-font changes share UpdateFont.
            Load += this_Load;
            FontChanged += UpdateFont;
            FontHeaderChanged += UpdateFont;
            UnitsWatchedChanged += bc_Parameters_UpdateControl;
            UnitsWatchedStandardChanged += bc_Parameters_UpdateControl;
            // Changes to this control's own axis unit mode go to this_AxisUnitModeChanged.
            AxisUnitModeChanged += this_AxisUnitModeChanged;
            RotateFlipItemsChanged += RegistrationTemplateWinCtrl_RotateFlipItemsChanged;
            // Tab changes go to tc_Panel_SelectedIndexChanged. The field tc_Panel_SelectedIndex
            // starts at -1.
            tc_Panel.SelectedIndexChanged += tc_Panel_SelectedIndexChanged;
            // Each pane gets its own layout handler, run when that pane's size changes.
            bc_Parameters.SizeChanged += bc_Parameters_UpdateControl;
            bc_ImageAndSelectors.SizeChanged += bc_ImageAndSelectors_UpdateControl;
            // From sub-controls
            //===============================================================================================================================================
            cbi_TestImage.SelectedIndexChanged += cbi_TestImage_SelectedIndexChanged;
            // Every selector reports selection changes to a handler of its own.
            cbi_BitmapFilter.SelectedIndexChanged += cbi_BitmapFilter_SelectedIndexChanged;
            cbi_RotateFlip.SelectedIndexChanged += cbi_RotateFlip_SelectedIndexChanged;
            cbi_Color64ToFloatGray.SelectedIndexChanged += cbi_Color64ToFloatGray_SelectedIndexChanged;
            cbi_PatternAssignmentMode.SelectedIndexChanged += cbi_PatternAssignmentMode_SelectedIndexChanged;
            cbi_RegionTemplateAxisUnitMode.SelectedIndexChanged += cbi_RegionTemplateAxisUnitMode_SelectedIndexChanged;
            // The alignment control reports data changes instead of selection changes.
            caa_RegionTemplateContentAlignment.ContentAlignmentArrayDataModified += caa_RegionTemplateContentAlignment_ContentAlignmentArrayDataModified;
            cbi_RegionTemplateBitmapType.SelectedIndexChanged += cbi_RegionTemplateBitmapType_SelectedIndexChanged;
            cbi_RegistrationDetectionSetComparerType.SelectedIndexChanged += cbi_RegistrationDetectionSetComparerType_SelectedIndexChanged;
            // Both colour patches report the start and end of colour picking and the picked
            // colour.
            cp_ColorBackground.IsColorPickingChanged += cp_ColorBackground_IsColorPickingChanged;
            cp_ColorBackground.Color64Picked += cp_ColorBackground_Color64Picked;
            cp_ColorBlob.IsColorPickingChanged += cp_ColorBlob_IsColorPickingChanged;
            cp_ColorBlob.Color64Picked += cp_ColorBlob_Color64Picked;
            // The image axis, both area controls and the distance control all share
            // XXX_AxisUnitModeChanged.
            bme_TestImage.ImageWithAxisWinCtrl.AxisUnitModeChanged += XXX_AxisUnitModeChanged;
            // The image control's tooltip text and painting are handled here as well.
            bme_TestImage.ImageWinCtrl.ImageControl.ToolTipTextChanging += bme_TestImage_ImageControl_ToolTipTextChanging;
            bme_TestImage.ImageWinCtrl.ImageControl.Paint += bme_TestImage_ImageWinCtrl_ImageControl_Paint;
            // Point selector events: selector menu opening, fiducial selection changes, fiducials
            // added or removed, and the selected point moving.
            bme_TestImage_Tool_BitmapPointSelector.ToolStripBarItem_Selector_Opening += bme_TestImage_Tool_BitmapPointSelector_ToolStripBarItem_Selector_Opening;
            bme_TestImage_Tool_BitmapPointSelector.FiducialSelectedChanged += bme_TestImage_Tool_BitmapPointSelector_FiducialSelectedChanged;
            bme_TestImage_Tool_BitmapPointSelector.FiducialsAddedOrRemoved += bme_TestImage_Tool_BitmapPointSelector_FiducialsAddedOrRemoved;
            bme_TestImage_Tool_BitmapPointSelector.FiducialSelectedPointChanged += bme_TestImage_Tool_BitmapPointSelector_FiducialSelectedPointChanged;
            awc_SizeMin.AxisUnitModeChanged += XXX_AxisUnitModeChanged;
            awc_SizeMax.AxisUnitModeChanged += XXX_AxisUnitModeChanged;
            dwc_DistanceMin.AxisUnitModeChanged += XXX_AxisUnitModeChanged;
            // Min and max size share one handler, as do min and max aspect ratio.
            awc_SizeMin.ValueEntered += awc_SizeMinMax_ValueEntered;
            awc_SizeMax.ValueEntered += awc_SizeMinMax_ValueEntered;
            dwc_DistanceMin.ValueEntered += dwc_DistanceMin_ValueEntered;
            un_AspectRatioMin.ValueEntered += un_AspectRatioMinMax_ValueEntered;
            un_AspectRatioMax.ValueEntered += un_AspectRatioMinMax_ValueEntered;
            // Values entered in the fiducial grid go to ung_Fiducials_DataValueEntered.
            ung_Fiducials.DataValueEntered += ung_Fiducials_DataValueEntered;
            ung_Fiducials.HeaderToolTipTextChanged += ung_Fiducials_HeaderToolTipTextChanged;



            // The lambda just passes sender and e on to the handler.
            bt_BitmapFilterEdit.Click += (sender, e) => bt_BitmapFilterEdit_Click(sender, e);
            // Each click shows the button's own menu at the mouse position plus
            // ContextMenuStripOffset. The lambda reads ContextMenuStrip when clicked, so the menus
            // can be assigned further down.
            bt_Reset.Click += (sender, e) => bt_Reset.ContextMenuStrip.Show(Control.MousePosition.Add(ContextMenuStripOffset));
            bt_RecentList.Click += (sender, e) => bt_RecentList.ContextMenuStrip.Show(Control.MousePosition.Add(ContextMenuStripOffset));
            bt_Color64ToFloatGray.Click += (sender, e) => bt_Color64ToFloatGray.ContextMenuStrip.Show(Control.MousePosition.Add(ContextMenuStripOffset));
            bt_TestImageFile.Click += (sender, e) => bt_TestImageFile.ContextMenuStrip.Show(Control.MousePosition.Add(ContextMenuStripOffset));
            bt_File.Click += (sender, e) => bt_File.ContextMenuStrip.Show(Control.MousePosition.Add(ContextMenuStripOffset));
            bt_RegistrationTemplateColl.Click += (sender, e) => bt_RegistrationTemplateColl.ContextMenuStrip.Show(Control.MousePosition.Add(ContextMenuStripOffset));
            //===============================================================================================================================================
            cb_Threshold.CheckedChanged += cb_Threshold_CheckedChanged;
            // The slider reports only entered values.
            rss_Threshold.ValueEntered += rss_Threshold_ValueEntered;
            //===============================================================================================================================================
            bt_RecentList.ContextMenuStrip = ContextMenuStripNew((sender, e) => bt_RecentList_ContextMenuStrip_Opening(sender, e));
            // Each button's menu is built by ContextMenuStripNew around that button's own opening
            // handler.
            bt_Color64ToFloatGray.ContextMenuStrip = ContextMenuStripNew((sender, e) => bt_Color64ToFloatGray_ContextMenuStrip_Opening(sender, e));
            bt_TestImageFile.ContextMenuStrip = ContextMenuStripNew((sender, e) => bt_TestImageFile_ContextMenuStrip_Opening(sender, e));
            bt_File.ContextMenuStrip = ContextMenuStripNew((sender, e) => bt_File_ContextMenuStrip_Opening(sender, e));
            bt_Reset.ContextMenuStrip = ContextMenuStripNew((sender, e) => bt_Reset_ContextMenuStrip_Opening(sender, e));
            bt_RegistrationTemplateColl.ContextMenuStrip = ContextMenuStripNew((sender, e) => bt_RegistrationTemplateColl_ContextMenuStrip_Opening(sender, e));
            //===============================================================================================================================================
            bme_TestImage.ContextMenuStrip_Image_Opening += bme_TestImage_ContextMenuStrip_Image_Opening;
            // Menu opening in the image editor and in its tool strip bar is handled here too.
            bme_TestImage.ContextMenuStrip_ToolStripBar_Opening += bme_TestImage_ContextMenuStrip_ToolStripBar_Opening;
            // Created disabled, with EnableOnInvalidation false, so invalidating it does not
            // enable it. Its ValidationEvent calls eds_DetectBlobs_ValidationEvent.
            eds_DetectBlobs = new EventDoubleSynchronizer { Enabled = false, EnableOnInvalidation = false };
            eds_DetectBlobs.ValidationEvent += eds_DetectBlobs_ValidationEvent;
            // Registers the synchronizer with ExceptionInvoker_Add.
            ExceptionInvoker_Add(eds_DetectBlobs);

            // These fill the combo boxes after their SelectedIndexChanged handlers are attached,
            // so any selection made while filling reaches those handlers.
            cbi_RotateFlip_UpdateData();
            cbi_PatternAssignmentMode_UpdateData();
            cbi_RegistrationDetectionSetComparerType_UpdateData();
            // The combo box is enabled or disabled from the property, which starts true.
            cbi_RegionTemplateBitmapType.Enabled = RegistrationTemplateBitmapTypeSelectedUserChangeable;

            // Brings this control in line with the axis unit mode the image editor starts with.
            UpdateAxisUnitMode(bme_TestImage.ImageWithAxisWinCtrl.AxisUnitMode);

            // Starting state is set through properties, after every child control exists and has
            // its events wired. The test bitmap, filter and mapping collections, and the selected
            // template are given null.
            BitmapManagedTest = null;
            BitmapFilterColl = null;
            Color64ToFloatColl = null;
            // Manual is the starting detection update mode.
            DetectionUpdateMode = EventDoubleSynchronizerValidationModes.Manual;
            RegistrationTemplateSelected = null;
            // Marks the detection as out of date, as the last step of construction.
            InvalidateDetection();
        }
        #endregion
    }
}
