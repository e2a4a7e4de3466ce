/*
 * Shows an iso-line chart of the current managed bitmap inside its own tab page, built from either
 * the whole image or the region of one frame. Assigning the bitmap, the frames or the client
 * control rewires event handlers and invalidates an EventSynchronizer. The synchronizer's
 * validation event calls UpdateChart, which builds the chart bitmap and hands it to the chart
 * control. A combo box below the chart chooses the data source, and the synchronizer is switched
 * on and off with the tab page's selection. An optional synchron cursor copies the mouse position
 * over the enclosing editor's image into the chart through a point selector.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Permissions;
using Basics;
using Resources;



namespace BasicsWinCtrl
{
    /// <summary>
    /// These attributes give the tool's display name, icon and description; UpdateTabPages takes
    /// the tab page tooltip from this.GetType().Description().
    /// </summary>
    [DisplayName("Image isomap")]
    [DisplayIconName("IsoMap")]
    [Description("Displays iso-map of the image for given set of value clusters.")]
    public class BitmapManagedTool_IsoMap
        : BitmapManagedToolBase,
            IBitmapManagedTool, IImageTool, IBitmapRegionSelectorArrayRef, IContextMenuStripItemsRef,
            Basics.IRecurSerializable, ICloneable, IImageToolWithTabPage, IDisposable, IAxisUnitMode
    {
        /// <summary>
        /// One instance is reused for every TabPagesChanged raise; UpdateTabPages fills OldData and
        /// NewData just before raising and clears them right after.
        /// </summary>
        private Basics.EventArgsWithObjReplacement<TabPageWinCtrl[]> TabPagesEventArgs = new Basics.EventArgsWithObjReplacement<TabPageWinCtrl[]>();
        /// <summary>
        /// Point selector drawn in the chart as the synchron cursor. It starts at PointFarAway so
        /// nothing shows until the mouse moves over the editor image, and dragging is off because
        /// it only displays a position.
        /// </summary>
        private BitmapPointSelector bps_SynchronCursor = new BitmapPointSelector
                                      {
                                        PointType = BitmapPointSelector.PointTypes.AxisOrigin,
                                        Point = PointFarAway,
                                        ClientControlLinkToStretchFactor = true,
                                        PointDraggingAllowed = false
                                      };

        #region // Construction, Disposal

        /// <summary>
        /// Written by GetObjectData under key suffix 10 and read back by SetObjectData.
        /// </summary>
        private const int ClassVersion = 0;

        /// <summary>
        /// Combo box items are mapped to these values by their DisplayName. UpdateBitmapSelector
        /// offers only FullFrame and SelectedFirstOrFullFrame; ToolFrame is only reached in the
        /// mouse-move handler, where it hides the cursor.
        /// </summary>
        public enum DataSource
        {
            FullFrame = 0,
            SelectedFirstOrFullFrame = 1,
            ToolFrame = 2
        }


        private static Padding ButtonImagePadding = new Padding(4);
        private static Padding ComboBoxImagePadding = new Padding(2);
        private static Point ContextMenuStripOffset = new Point(2, 2);
        /// <summary>
        /// Lies outside any image, so setting the cursor point to this value hides it.
        /// </summary>
        private static Point PointFarAway = new Point(-100, -100);



        /// <summary>
        /// Builds a panel with the chart on top and the labelled combo box below it, hosts that
        /// panel in the tab page, and wires the handlers. es_Update is created before any handler
        /// that can call es_Update.Invalidate is attached.
        /// </summary>
        public BitmapManagedTool_IsoMap()
            : base()
        {
            this.bim_Chart = new BitmapIsoMapWinCtrl();
            this.bim_Chart.ButtonBarVisible = true;
            this.bim_Chart.FlipVertically = true;
            this.cb_BitmapSelector = new ComboBoxImageWinCtrl();
            this.cb_BitmapSelector.ImagePadding = ComboBoxImagePadding;
            this.cb_BitmapSelector.DropDownStyle = ComboBoxStyle.DropDownList;
            this.bcl_BitmapSelector = new BaseControlLabelled(this.cb_BitmapSelector);
            this.bcl_BitmapSelector.SizeAutoAdapt = true;
            this.bcl_BitmapSelector.Text = "image region";
            this.bc_Panel = new BaseControl();
            this.bc_Panel.Controls_Add(this.bim_Chart);
            this.bc_Panel.Controls_Add(this.bcl_BitmapSelector);

            this.tp_IsoLines = new TabPageWinCtrl();
            this.tp_IsoLines.ClientControl = this.bc_Panel;

            this.es_Update = new EventSynchronizer();
            // Invalidation alone does not switch the synchronizer on;
            // tp_IsoLines_IsSelectedChanged sets Enabled from the tab page's selection.
            this.es_Update.EnableOnInvalidation = false;
            // Field initializers run before the constructor body, so this reads 234 ms.
            this.es_Update.ValidationPeriod_ms = Update_ValidationPeriod_ms;
            this.es_Update.ValidationEvent += this.es_Update_ValidationEvent;
            this.ExceptionInvoker_Add(this.es_Update);

            this.tp_IsoLines.IsSelectedChanged += this.tp_IsoLines_IsSelectedChanged;
            this.tp_IsoLines.TabWinCtrlChanged += this.tp_IsoLines_TabWinCtrlChanged;

            this.bc_Panel.SizeChanged += this.bc_Panel_UpdateControl;
            this.cb_BitmapSelector.SelectedIndexChanged += this.cb_BitmapSelector_SelectedIndexChanged;
            this.bim_Chart.ContextMenuStrip_ButtonContourPalette_Opening += this.bim_Chart_ContextMenuStrip_ButtonContourPalette_Opening;
            // The combo box is still empty here, so the getter returns (DataSource)(-1). The cache
            // gets a real value when UpdateBitmapSelector selects an item and SelectedIndexChanged
            // fires.
            cb_BitmapSelector_SelectedDataSource_ = cb_BitmapSelector_SelectedDataSource;

            // Marks the chart as out of date, so the first validation after the tab is selected
            // builds it.
            this.es_Update.Invalidate();
            // Fills the combo box and selects SelectedFirstOrFullFrame, because nothing was
            // selected before.
            this.UpdateBitmapSelector();
        } // constructor: BitmapManagedTool_IsoMap()

        /// <summary>
        /// Finalizer path; the disposed flag turns any later explicit Dispose call into a no-op.
        /// </summary>
        ~BitmapManagedTool_IsoMap()
        {
            ((IDisposable)this).Dispose();
        }

        /// <summary>
        /// Keys are prefix + "_" + number: the chart's own state is nested under "_0", the class
        /// version is stored under "_10" and the cursor flag under "_11". SetObjectData must read
        /// the same keys.
        /// </summary>
        public override void GetObjectData(
            string prefix, ISerializationInfo info, IStreamingContext context
        )
        {
            prefix += "_";

            this.bim_Chart.GetObjectData(prefix + 0.ToString(), info, context);

            info.AddValue(prefix + 10.ToString(),
                ClassVersion);
            info.AddValue(prefix + 11.ToString(), this.ShowSynchronCursor);
        } // GetObjectData()

        public override void SetObjectData(
            string prefix, ISerializationInfo info, IStreamingContext context
        )
        {
            prefix += "_";

            this.bim_Chart.SetObjectData(prefix + 0.ToString(), info, context);

            int classVersion = info.GetInt32(prefix + 10.ToString());
            // Goes through the property, so the cursor handlers are attached or removed to match
            // the restored flag.
            this.ShowSynchronCursor = info.GetBoolean(prefix + 11.ToString());
        } // SetObjectData()

        #endregion // Construction, Disposal



        #region // [overrides for] IBitmapManagedTool implementation

        // // bitmap image

        public override BitmapManaged BitmapManaged
        {
            get
            {
                return this.BitmapManaged_;
            }
            set
            {
                // The Monitor lock is reentrant on the same thread, so BitmapManaged_Active is
                // what stops a handler from reassigning the bitmap while this set is still
                // running.
                lock (this.DataLock)
                {
                    if (this.BitmapManaged_Active)
                        return;
                    try
                    {
                        this.BitmapManaged_Active = true;

                        // Handlers are taken off the old bitmap before it is replaced; otherwise
                        // its changes would keep invalidating the chart.
                        this.BitmapManagedDisconnectEvents();
                        this.BitmapManaged_ = value;
                        this.BitmapManagedConnectEvents();

                        // A null bitmap clears the chart at once. A non-null one is treated like a
                        // bitmap change, which only invalidates, so the rebuild waits for the next
                        // validation.
                        if (this.BitmapManaged_ == null)
                            ClearAll();
                        else
                            BitmapManaged_BitmapChanged(this.BitmapManaged_, EventArgs.Empty);

                        // BitmapManagedChanged is raised while DataLock is still held.
                        if (this.BitmapManagedChanged != null)
                            this.BitmapManagedChanged(this, EventArgs.Empty);
                    }
                    catch (Exception e)
                    {
                        ExceptionRequest("BitmapManagedTool_IsoMap.BitmapManaged_set: Exception assigning bitmap.", e);
                    }
                    finally
                    {
                        this.BitmapManaged_Active = false;
                    }
                }
            }
        } // BitmapManaged {set}

        public override event EventHandler BitmapManagedChanged;

        // // frames

        public override Basics.ArrayReadOnlyScalar<BitmapRegionSelector> Frames
        {
            get
            {
                return this.Frames_;
            }
            set
            {
                try
                {
                    lock (this.DataLock)
                    {
                        if (this.Frames_Active)
                            return;
                        this.Frames_Active = true;
                        // A null assignment becomes an empty array, so Frames_ is never null after
                        // a set.
                        if (value == null)
                            value = new BitmapRegionSelector[] { };
                        this.FramesDisconnectEvents();
                        // The ~ operator turns the read-only wrapper into a plain array; the same
                        // operator is used in FrameSelectedIndex.
                        this.Frames_ = ~value;
                        this.FramesConnectEvents();
                        // Frames_SomethingChanged invalidates only when the data source is
                        // SelectedFirstOrFullFrame.
                        Frames_SomethingChanged(this, EventArgs.Empty);
                    }

                    // FramesChanged is raised after DataLock has been released.
                    if (this.FramesChanged != null)
                        this.FramesChanged(this, EventArgs.Empty);
                }
                catch (Exception e)
                {
                    ExceptionRequest("BitmapManagedTool_IsoMap.set_Frames: Exception assigning frames.", e);
                }
                finally
                {
                    this.Frames_Active = false;
                }
            }
        } //  Frames {set}

        public override event EventHandler FramesChanged;

        public override Control ClientControl
        {
            get
            {
                return this.ClientControl_;
            }
            set
            {
                // ClientControlDisconnectEvents reads the ClientControl property, so it must run
                // before ClientControl_ is replaced. This moves the bc_Panel association from the
                // old BaseControl to the new one.
                this.ClientControlDisconnectEvents();
                this.ClientControl_ = value;
                this.ClientControlConnectEvents();

                this.es_Update.Invalidate();

                // With no client control, the chart is emptied right away rather than waiting for
                // validation.
                if (this.ClientControl_ == null)
                    ClearAll();

                if (this.ClientControlChanged != null)
                    this.ClientControlChanged(this, EventArgs.Empty);
            }
        } // ClientControl {set}

        public override event EventHandler ClientControlChanged;

        // // // TabPage interface

        public TabPageWinCtrl[] TabPages(IconSize ImageSize)
        {
            // The page array is built on the first call. The icon is rendered again on every call
            // at the requested size.
            if (TabPages_ == null || tp_IsoLines == null)
                this.UpdateTabPages();
            tp_IsoLines.Image = Resources.Icons.PreDef.IsoMap.ToBitmap(ImageSize);
            return this.TabPages_;
        } // TabPages()

        public event EventHandlerWithObjReplacement<TabPageWinCtrl[]> TabPagesChanged;

        #endregion // IBitmapManagedTool implementation



        #region // IDisposable implementation

        void IDisposable.Dispose()
        {
            // The disposed flag makes repeated calls, including the one from the finalizer, return
            // at once.
            if (this.disposed)
                return;
            this.disposed = true;

            this.BitmapManagedDisconnectEvents();
            this.FramesDisconnectEvents();
            this.ClientControlDisconnectEvents();
            this.DisconnectSynchronCursor();

            if (this.es_Update != null)
            {
                // The synchronizer is disabled before it is disposed and then set to null.
                this.es_Update.Enabled = false;
                this.es_Update.Dispose();
                this.es_Update = null;
            }

            GC.SuppressFinalize(this);
        } // IDisposable.Dispose()

        #endregion // IDisposable implementation



        #region // IAxisUnitMode Members

        /// <summary>
        /// Delegates directly to the chart's axis control, so the value lives there and is not
        /// stored here.
        /// </summary>
        public AxisUnitModes AxisUnitMode
        {
            get
            {
                return bim_Chart.ImageWithAxisWinCtrl.AxisUnitMode;
            }
            set
            {
                bim_Chart.ImageWithAxisWinCtrl.AxisUnitMode = value;
            }
        }

        /// <summary>
        /// Subscriptions are forwarded to the chart's axis control, so no handler list is kept in
        /// this class.
        /// </summary>
        public event EventHandler AxisUnitModeChanged
        {
            add
            {
                this.bim_Chart.ImageWithAxisWinCtrl.AxisUnitModeChanged += value;
            }
            remove
            {
                this.bim_Chart.ImageWithAxisWinCtrl.AxisUnitModeChanged -= value;
            }
        } // event AxisUnitModeChanged

        #endregion // IAxisUnitMode Members



        #region // public/internal properties

        /// <summary>
        /// Each get returns a new translation built from ChartColorChannelDefault, which is R
        /// unless that static field is changed.
        /// </summary>
        public static BitmapColorTranslation ChartColorTranslationsDefault
        {
            get
            {
                return new BitmapColorTranslationFromColorChannel(ChartColorChannelDefault);
            }
        } // ChartColorTranslationsDefault

        public static ColorChannel ChartColorChannelDefault = ColorChannel.R;

        public BitmapIsoMapWinCtrl BitmapIsoMapWinCtrl
        {
            get { return this.bim_Chart; }
        } // BitmapIsoMapWinCtrl

        public BitmapManagedEditorWinCtrl BitmapManagedEditorWinCtrl
        {
            get
            {
                return BitmapManagedEditorWinCtrl_;
            }
            // Set from tp_IsoLines_TabWinCtrlChanged. The equality check skips rewiring and the
            // change event when the editor stays the same. Cursor handlers move from the old
            // editor to the new one.
            private set
            {
                if (this.BitmapManagedEditorWinCtrl_ == value)
                    return;
                DisconnectSynchronCursor();
                this.BitmapManagedEditorWinCtrl_ = value;
                ConnectSynchronCursor();
                if (this.BitmapManagedEditorWinCtrlChanged != null)
                    this.BitmapManagedEditorWinCtrlChanged(this, EventArgs.Empty);
            }
        } // BitmapManagedEditorWinCtrl

        public event EventHandler BitmapManagedEditorWinCtrlChanged;

        public bool ShowSynchronCursor
        {
            get
            {
                return this.ShowSynchronCursor_;
            }
            // The equality check matters because ConnectSynchronCursor adds handlers without
            // removing them first.
            set
            {
                if (this.ShowSynchronCursor_ == value)
                    return;

                this.ShowSynchronCursor_ = value;
                this.ConnectSynchronCursor();
                if (this.ShowSynchronCursorChanged != null)
                    this.ShowSynchronCursorChanged(this, EventArgs.Empty);
            } 
        } // ShowSynchronCursor

        public event EventHandler ShowSynchronCursorChanged;

        /// <summary>
        /// When the cursor is enabled, hooks the editor image control's mouse events and attaches
        /// the point selector to the chart's image control. It adds handlers without removing them
        /// first, so it relies on its callers: the editor setter disconnects before calling it, and
        /// the ShowSynchronCursor setter calls it only when the flag actually changes. When the
        /// cursor is disabled, it disconnects.
        /// </summary>
        private void ConnectSynchronCursor()
        {
            if (this.ShowSynchronCursor)
            {
                if (this.BitmapManagedEditorWinCtrl_ != null)
                {
                    this.BitmapManagedEditorWinCtrl_.ImageWinCtrl.ImageControl.MouseMove += BitmapManagedEditorWinCtrl_ImageControl_MouseMove;
                    this.BitmapManagedEditorWinCtrl_.ImageWinCtrl.ImageControl.MouseEnter += BitmapManagedEditorWinCtrl_ImageControl_MouseLeaveEnter;
                    this.BitmapManagedEditorWinCtrl_.ImageWinCtrl.ImageControl.MouseLeave += BitmapManagedEditorWinCtrl_ImageControl_MouseLeaveEnter;
                    this.bps_SynchronCursor.ClientControl = this.bim_Chart.ImageWithAxisWinCtrl.ImageWinCtrl.ImageControl;
                }
                else
                    this.bps_SynchronCursor.ClientControl = null;
            }
            else
                this.DisconnectSynchronCursor();
        } // ConnectSynchronCursor()

        /// <summary>
        /// Removes the three mouse handlers from the current editor, if there is one, and always
        /// detaches the selector from the chart.
        /// </summary>
        private void DisconnectSynchronCursor()
        {
            if (this.BitmapManagedEditorWinCtrl_ != null)
            {
                this.BitmapManagedEditorWinCtrl_.ImageWinCtrl.ImageControl.MouseMove -= BitmapManagedEditorWinCtrl_ImageControl_MouseMove;
                this.BitmapManagedEditorWinCtrl_.ImageWinCtrl.ImageControl.MouseEnter -= BitmapManagedEditorWinCtrl_ImageControl_MouseLeaveEnter;
                this.BitmapManagedEditorWinCtrl_.ImageWinCtrl.ImageControl.MouseLeave -= BitmapManagedEditorWinCtrl_ImageControl_MouseLeaveEnter;
            }
            this.bps_SynchronCursor.ClientControl = null;
        } // DisconnectSynchronCursor()        

        #endregion // public/internal properties



        #region // object state, constants

        /// <summary>
        /// Held while the bitmap or the frames are assigned.
        /// </summary>
        object DataLock = new Object();

        private BitmapIsoMapWinCtrl bim_Chart;
        private ComboBoxImageWinCtrl cb_BitmapSelector;
        private BaseControlLabelled bcl_BitmapSelector;
        private BaseControl bc_Panel;

        private Control ClientControl_;

        private TabPageWinCtrl[] TabPages_;
        private TabPageWinCtrl tp_IsoLines;

        /// <summary>
        /// Period in milliseconds handed to es_Update in the constructor.
        /// </summary>
        private int Update_ValidationPeriod_ms = 234;
        private BitmapManaged BitmapManaged_;
        private BitmapManagedEditorWinCtrl BitmapManagedEditorWinCtrl_;

        private bool ShowSynchronCursor_ = false;

        private BitmapRegionSelector[] Frames_ = new BitmapRegionSelector[] { };
        /// <summary>
        /// Reentrancy flags for the BitmapManaged and Frames setters.
        /// </summary>
        private bool BitmapManaged_Active = false;
        private bool Frames_Active = false;

        private EventSynchronizer es_Update;
        private bool disposed = false;

        /// <summary>
        /// Cached copy of the combo box's data source, refreshed in
        /// cb_BitmapSelector_SelectedIndexChanged. The mouse-move handler reads this cache instead
        /// of the combo box.
        /// </summary>
        private DataSource cb_BitmapSelector_SelectedDataSource_;

        #endregion // object state, constants



        #region // internal routines

        /// <summary>
        /// BitmapChanged and ImageContextChanged share one handler, so either event schedules a
        /// chart rebuild.
        /// </summary>
        private void BitmapManagedDisconnectEvents()
        {
            if (this.BitmapManaged_ != null)
            {
                this.BitmapManaged_.BitmapChanged -= this.BitmapManaged_BitmapChanged;
                this.BitmapManaged_.ImageContextChanged -= this.BitmapManaged_BitmapChanged;
            }
        } // BitmapManagedDisconnectEvents()

        private void BitmapManagedConnectEvents()
        {
            if (this.BitmapManaged_ != null)
            {
                this.BitmapManaged_.BitmapChanged += this.BitmapManaged_BitmapChanged;
                this.BitmapManaged_.ImageContextChanged += this.BitmapManaged_BitmapChanged;
            }
        } // BitmapManagedConnectEvents()

        private void ClientControlDisconnectEvents()
        {
            Control clientControl = this.ClientControl;
            if (clientControl != null)
            {
                if (clientControl is BaseControl)
                {
                    var baseControl = clientControl as BaseControl;
                    baseControl.ControlsAssociated_Remove(this.bc_Panel);
                }
            }
        } // ClientControlDisconnectEvents()

        private void ClientControlConnectEvents()
        {
            Control clientControl = this.ClientControl;
            if (clientControl != null)
            {
                if (clientControl is BaseControl)
                {
                    var baseControl = clientControl as BaseControl;
                    baseControl.ControlsAssociated_Add(this.bc_Panel);
                }
            }
        } // ClientControlConnectEvents()

        /// <summary>
        /// Each frame's FrameChanged, ShapeChanged and FrameDraggingAllowedChanged all feed
        /// Frames_SomethingChanged; the connect method below must hook the same three events.
        /// </summary>
        private void FramesDisconnectEvents()
        {
            if (this.Frames_ != null)
            {
                for (int i = 0; i < this.Frames_.Length; i++)
                {
                    this.Frames_[i].FrameChanged -= this.Frames_SomethingChanged;
                    this.Frames_[i].ShapeChanged -= this.Frames_SomethingChanged;
                    this.Frames_[i].FrameDraggingAllowedChanged -= this.Frames_SomethingChanged;
                }
            }
        } // FramesDisconnectEvents()

        private void FramesConnectEvents()
        {
            if (this.Frames_ != null)
            {
                for (int i = 0; i < this.Frames_.Length; i++)
                {
                    this.Frames_[i].FrameChanged += this.Frames_SomethingChanged;
                    this.Frames_[i].ShapeChanged += this.Frames_SomethingChanged;
                    this.Frames_[i].FrameDraggingAllowedChanged += this.Frames_SomethingChanged;
                }
            }
        } // FramesConnectEvents()

        public const int FrameSelectedIndex_None = -1;

        /// <summary>
        /// The first frame whose FrameDraggingAllowed is true counts as selected. For example,
        /// flags [false, true, true] give 1, and no true flag gives -1.
        /// </summary>
        public int FrameSelectedIndex
        {
            get
            {
                BitmapRegionSelector[] brss = ~this.Frames;
                for (int i = 0; i < brss.Length; i++)
                {
                    if (brss[i].FrameDraggingAllowed)
                        return i;
                }
                return FrameSelectedIndex_None;
            } 
        } // FrameSelectedIndex

        #region // histogram data sources

        /// <summary>
        /// Maps the selected item's text back to the enum by DisplayName and returns -1 when
        /// nothing is selected; -1 falls into the default branches of the switches. First throws
        /// InvalidOperationException if no enum value's DisplayName matches the item text.
        /// </summary>
        private DataSource cb_BitmapSelector_SelectedDataSource
        {
            get
            {
                int dsi = cb_BitmapSelector.SelectedIndex;
                if (dsi >= 0)
                {
                    string DataSourceName = cb_BitmapSelector.Items[dsi].ToString();
                    return (Enum.GetValues(typeof(DataSource)) as DataSource[]).First(dsx => dsx.DisplayName() == DataSourceName);
                }
                else
                    return (DataSource)(-1);
            }
            // Undefined enum values are ignored, and a name with no matching item leaves the
            // selection as it is.
            set
            {
                if (Enum.IsDefined(typeof(DataSource), value))
                {
                    string DataSourceName = value.DisplayName();
                    int dsi = this.cb_BitmapSelector.Items.ToArray<StringWithObject<System.Drawing.Image>>().IndexOfFirst(swox => swox.ToString() == DataSourceName);
                    if (dsi >= 0)
                        cb_BitmapSelector.SelectedIndex = dsi;
                }
            }
        } // cb_BitmapSelector_SelectedDataSource
        #endregion // histogram data sources

        /// <summary>
        /// Sets the page's text and tooltip, then replaces TabPages_ and reports the old and new
        /// arrays through the shared event args. Clearing them afterwards stops the args from
        /// holding on to either array.
        /// </summary>
        private void UpdateTabPages()
        {
            this.tp_IsoLines.Text = "Iso-map";
            this.tp_IsoLines.ToolTipText = this.GetType().Description();

            this.TabPagesEventArgs.OldData = this.TabPages_;
            this.TabPages_ = new TabPageWinCtrl[] { this.tp_IsoLines };
            this.TabPagesEventArgs.NewData = this.TabPages_;
            if (this.TabPagesChanged != null)
                this.TabPagesChanged(this, this.TabPagesEventArgs);
            this.TabPagesEventArgs.OldData = null;
            this.TabPagesEventArgs.NewData = null;
        } // UpdateTabPages()

        private void BitmapColorTranslations_AssignFromCurrentSettings()
        {
        } // BitmapColorTranslations_AssignFromCurrentSettings()

        /// <summary>
        /// Both clearing methods only empty the chart; the combo box selection and the frames are
        /// left as they are.
        /// </summary>
        private void ClearChart()
        {
            bim_Chart.BitmapManaged = null;
        } // ClearChart()

        private void ClearAll()
        {
            bim_Chart.BitmapManaged = null;
        } // ClearAll()

        private bool UpdateChartActive = false;

        /// <summary>
        /// Runs on validation. UpdateChartActive drops nested calls. An empty or null bitmap clears
        /// the chart. Otherwise the chart gets either a clone of the whole bitmap or a copy of one
        /// frame's region, and the result is assigned through InvokeSmart on the chart control.
        /// </summary>
        private void UpdateChart()
        {
            if (this.UpdateChartActive)
                return;
            try
            {
                this.UpdateChartActive = true;
                if (this.BitmapManaged.IsNotNullOrEmpty())
                {
                    BitmapManaged bm_Chart = null;
                    switch (this.cb_BitmapSelector_SelectedDataSource)
                    {
                        case DataSource.SelectedFirstOrFullFrame:
                            // With no frames, region mode falls back to the full-frame clone.
                            if (this.Frames.Length == 0)
                                goto default;
                            // Holding the bitmap's AccessLock keeps its size, pixels and context
                            // consistent between clipping and copying.
                            lock (this.BitmapManaged.AccessLock)
                            {
                                // No frame with dragging allowed gives Math.Max(0, -1) = 0, so the
                                // first frame is used.
                                int fi = Math.Max(0, this.FrameSelectedIndex);
                                // The frame is normalized and then clipped to the image bounds
                                // before the pixels are copied.
                                Rectangle roi = this.Frames[fi].Frame.ToRectangle().Normalize().Restrict(this.BitmapManaged.Size.ToRectangle());
                                IBitmap64 ibm_Chart = this.BitmapManaged.Bitmap64Get(roi);
                                bm_Chart = BasicsWinCtrl.BitmapManaged.New(roi.Size, this.BitmapManaged.Resolution);
                                // The new context is derived from the source context and the ROI,
                                // so the region keeps the source image's context.
                                bm_Chart.ImageContext = new ImageContext(this.BitmapManaged.ImageContext, roi);
                                bm_Chart.Bitmap64 = ibm_Chart;
                            }
                            break;
                        case DataSource.FullFrame:
                        default:
                            bm_Chart = this.BitmapManaged.Clone() as BitmapManaged;
                            break;
                    }
                    // In both branches the chart bitmap gets the source palette, so its colours
                    // match the source image.
                    bm_Chart.ImageContext.ImageInfo.Palette = this.BitmapManaged.ImageContext.ImageInfo.Palette;
                    // The lambda reads this.BitmapManaged.Name when it runs, not when UpdateChart
                    // runs.
                    this.bim_Chart.InvokeSmart(
                        new EventHandler(
                            (ss, ee) =>
                            {
                                bim_Chart.BitmapManaged = bm_Chart;
                                bim_Chart.Label.Text = "iso-lines '" + this.BitmapManaged.Name + "'";
                            }
                            )
                        );
                }
                else
                    this.ClearChart();
            }
            catch (Exception e)
            {
                this.ExceptionRequest("BitmapManagedTool_IsoMap.UpdateChart: Exception updating iso-line chart.", e);
            }
            finally
            {
                this.UpdateChartActive = false;
            }
        } // UpdateChart()

        private bool UpdateBitmapSelectorActive = false;

        /// <summary>
        /// Rebuilds the combo box with its two entries and then reselects the previously selected
        /// entry by name. With no earlier selection, or a name that is no longer offered, it
        /// selects index 1 (SelectedFirstOrFullFrame). UpdateBitmapSelectorActive stops
        /// SelectedIndexChanged from invalidating during the rebuild.
        /// </summary>
        private void UpdateBitmapSelector()
        {
            if (this.UpdateBitmapSelectorActive)
                return;
            try
            {
                this.UpdateBitmapSelectorActive = true;
                string SelectedDataSourceName = String.Empty;
                int dsi = cb_BitmapSelector.SelectedIndex;
                if (dsi >= 0)
                    SelectedDataSourceName = cb_BitmapSelector.Items[dsi].ToString();
                IconSize iconSize = ImageToolBase.ComboBoxIconSize;
                cb_BitmapSelector.Items.Clear();
                cb_BitmapSelector.Items.Add(
                    new StringWithObject<System.Drawing.Image>(
                        DataSource.FullFrame.DisplayName(), DataSource.FullFrame.ToIcon().ToBitmap(iconSize)));
                cb_BitmapSelector.Items.Add(
                    new StringWithObject<System.Drawing.Image>(
                        DataSource.SelectedFirstOrFullFrame.DisplayName(), DataSource.SelectedFirstOrFullFrame.ToIcon().ToBitmap(iconSize)));
                cb_BitmapSelector.DropDownWidthSetAllVisible();
                // Matching is done on the display text, the same rule the data-source getter uses.
                dsi = this.cb_BitmapSelector.Items.ToArray<StringWithObject<System.Drawing.Image>>().IndexOfFirst(swox => swox.ToString() == SelectedDataSourceName);
                if (dsi < 0)
                    dsi = 1;
                cb_BitmapSelector.SelectedIndex = dsi;
            }
            catch (Exception e)
            {
                ExceptionRequest("BitmapManagedTool_IsoMap.UpdateBitmapSelector: Exception updating histogram selector.", e);
            }
            finally
            {
                this.UpdateBitmapSelectorActive = false;
            }
        } // UpdateBitmapSelector()

        /// <summary>
        /// Places the labelled combo box across the bottom of the panel and the chart above it,
        /// leaving a gap of dY. The spacing defaults to 5 unless the hosting tab control supplies
        /// its own. Example: a 300x200 client area with a selector 40 high puts the selector at y =
        /// 160 and makes the chart 155 high.
        /// </summary>
        private void bc_Panel_UpdateControl()
        {
            int dX = 5;
            int dY = 5;
            if (this.tp_IsoLines.TabWinCtrl != null)
            {
                dX = this.tp_IsoLines.TabWinCtrl.dX;
                dY = this.tp_IsoLines.TabWinCtrl.dY;
            }
            Rectangle cr = this.bc_Panel.ClientRectangle;
            Padding cb_BitmapSelector_Padding = this.cb_BitmapSelector.ImagePadding;
            // Rows are sized to the combo box icon size, so the label's height follows the icon
            // size too.
            this.cb_BitmapSelector.ItemHeight = ImageToolBase.ComboBoxIconSize.ToInt();

            int left = cr.Left;
            this.bcl_BitmapSelector.Size = new Size(
                cr.Right - left,
                this.cb_BitmapSelector.Height + this.bcl_BitmapSelector.LabelHeight(this.bcl_BitmapSelector.Text)
                );
            this.bcl_BitmapSelector.Location = new Point(
                cr.Right - this.bcl_BitmapSelector.Width,
                cr.Bottom - this.bcl_BitmapSelector.Height
                );

            int top = bcl_BitmapSelector.Top - dY;
            this.bim_Chart.Size = new Size(
                cr.Right - left,
                top - cr.Top
                );
            this.bim_Chart.Location = new Point(
                cr.Right - bim_Chart.Width,
                cr.Top
                );
        } // bc_Panel_UpdateControl()

        private void bc_Panel_UpdateControl(object s, EventArgs e)
        {
            bc_Panel_UpdateControl();
        } // bc_Panel_UpdateControl()

        /// <summary>
        /// Runs each time the contour-palette menu opens and appends a separator and a toggle item.
        /// The item's checked state is taken from ShowSynchronCursor at that moment, and clicking
        /// it flips the flag.
        /// </summary>
        private void bim_Chart_ContextMenuStrip_ButtonContourPalette_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ToolStripItemCollection citems = (sender as ContextMenuStrip).Items;
            citems.SeparatorAdd();
            citems.Add(
                BaseControl.ToolStripMenuItemNew(
                    this.bps_SynchronCursor.PointType.ToPointerStyle().ToIcon().ToBitmap(ImageToolBase.ToolStripMenuItemIconSize),
                    "Show image cursor position", new EventHandler((ss, ee) => this.ShowSynchronCursor = !this.ShowSynchronCursor),
                    this.ShowSynchronCursor, true, "When selected, the position of the cursor at the center image is shown inside the chart."
                )
            );
        } // bim_Chart_ContextMenuStrip_ButtonContourPalette_Opening(object, CancelEventArgs)

        #endregion // internal routines



        #region // Control event handling

        private void ClientControl_MouseMove(object sender, MouseEventArgs e)
        {
        } // ClientControl_MouseMove()

        /// <summary>
        /// Only invalidates; the rebuild happens in UpdateChart on the next validation.
        /// </summary>
        private void BitmapManaged_BitmapChanged(object sender, System.EventArgs args)
        {
            this.es_Update.Invalidate();
        } // BitmapManaged_BitmapChanged()

        /// <summary>
        /// Frame edits change the chart only in region mode; in the other modes they are ignored.
        /// </summary>
        private void Frames_SomethingChanged(object sender, System.EventArgs args)
        {
            try
            {
                switch (cb_BitmapSelector_SelectedDataSource)
                {
                    default:
                        break;
                    case DataSource.SelectedFirstOrFullFrame:
                        this.es_Update.Invalidate();
                        break;
                }
            }
            catch (Exception e)
            {
                this.ExceptionRequest("BitmapManagedTool_IsoMap.Frames_SomethingChanged: Exception changing frame envelope.", e);
            }
        } // Frames_SomethingChanged()

        private void es_Update_ValidationEvent(object sender, EventArgs e)
        {
            this.UpdateChart();
        } // es_Update_ValidationEvent

        private void cb_BitmapSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The cache is refreshed even during a rebuild, but invalidation is skipped then
            // because UpdateBitmapSelector restores the selection it had.
            this.cb_BitmapSelector_SelectedDataSource_ = cb_BitmapSelector_SelectedDataSource;
            if(!this.UpdateBitmapSelectorActive)
                this.es_Update.Invalidate();
        } // cb_BitmapSelector_SelectedIndexChanged()

        private void tp_IsoLines_IsSelectedChanged(object sender, EventArgs e)
        {
            // The synchronizer runs only while the tab is selected. On selection the panel is
            // repainted and laid out again, because its size may have changed while hidden.
            this.es_Update.Enabled = this.tp_IsoLines.IsSelected;
            if (this.tp_IsoLines.IsSelected)
            {
                this.bc_Panel.Invalidate(true);
                this.bc_Panel.InvokeSmart(new EventHandler(bc_Panel_UpdateControl));
            }
        } // tp_IsoLines_IsSelectedChanged()

        private void tp_IsoLines_TabWinCtrlChanged(object sender, EventArgs e)
        {
            var tabWinCtrl = this.tp_IsoLines.TabWinCtrl;
            // The editor is searched for among the tab control's ancestors, and assigning it moves
            // the cursor handlers to that editor.
            this.BitmapManagedEditorWinCtrl = tabWinCtrl.FindParentOfType<BitmapManagedEditorWinCtrl>();
        } // tp_IsoLines_TabWinCtrlChanged()

        private void BitmapManagedEditorWinCtrl_ImageControl_MouseLeaveEnter(object sender, System.EventArgs e)
        {
            // Entering or leaving the editor's image moves the cursor off the chart.
            this.bps_SynchronCursor.Point = PointFarAway;
        }

        private void BitmapManagedEditorWinCtrl_ImageControl_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Takes the current mouse position in the editor's client coordinates and hit-tests it
            // to get image coordinates.
            Point cp = this.BitmapManagedEditorWinCtrl_.PointToClient(Control.MousePosition);
            var ihti = this.BitmapManagedEditorWinCtrl_.ImageHitTest(cp);
            // Uses the cached data source instead of reading the combo box.
            switch (cb_BitmapSelector_SelectedDataSource_)
            {
                case DataSource.FullFrame:
                    this.bps_SynchronCursor.Point = ihti.ImageLocation;
                    break;
                case DataSource.SelectedFirstOrFullFrame:
                    // With no bitmap or no frames, the position is used as it is, the same as in
                    // FullFrame.
                    var brss = this.BitmapManaged != null ? ~this.BitmapManaged.Frames : null;
                    if (brss.IsNullOrEmpty())
                        goto case DataSource.FullFrame;
                    // Picks the frame by IsSelected(), falling back to the first one. This can
                    // differ from FrameSelectedIndex, which UpdateChart uses.
                    var brs = brss.FirstOrDefault(brsx => brsx.IsSelected());
                    if(brs == null)
                        brs = brss[0];
                    // Positions are shifted into the chart's cropped region. Example: image
                    // location (120, 80) with a frame top-left of (100, 50) gives (20, 30).
                    this.bps_SynchronCursor.Point = ihti.ImageLocation.Subtract(brs != null ? brs.Frame.TopLeft() : PointF.Empty);
                    break;
                case DataSource.ToolFrame:
                default:
                    // ToolFrame and the unset value (-1) hide the cursor.
                    this.bps_SynchronCursor.Point = PointFarAway;
                    break;
            }
        }

        #endregion // Control event handling
    } // class BitmapManagedTool_IsoMap
} // namespace BasicsWinCtrl
