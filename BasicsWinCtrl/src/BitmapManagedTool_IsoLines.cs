/*
 * Shows contour lines of a managed bitmap on a tab page, for either the whole image or the region
 * of one frame, chosen in a combo box. The constructor builds the chart, selector, panel and tab
 * page and wires an event synchronizer whose validation event calls UpdateChart. Changes to the
 * bitmap, the selector, the client control or, when the frame source is chosen, the frames all
 * invalidate that synchronizer rather than redrawing directly. The synchronizer is enabled only
 * while the tab page is selected. The BitmapManaged and Frames setters detach handlers from the
 * old value before storing and attaching the new one, and guard against re-entry with flags.
 */
using Basics;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    // An image management tool
    [DisplayName("Image iso-lines")]
    [DisplayIconName("IsoLines")]
    [Description("Displays iso-lines of the image for given set of contour level values.")]
    public class BitmapManagedTool_IsoLines : BitmapManagedToolBase, IBitmapManagedTool, IImageTool, IBitmapRegionSelectorArrayRef, IContextMenuStripItemsRef, IRecurSerializable, ICloneable, IImageToolWithTabPage, IDisposable
    {
        // Constructors  ------------------------------------------------------

        public BitmapManagedTool_IsoLines()
        {
            // The chart
            bc2d_Chart = new BitmapContour2DWinCtrl();
            bc2d_Chart.ButtonBarVisible = true;
            // Only an initial value: UpdateChart overwrites FlipVertically on every rebuild,
            // depending on the data source.
            bc2d_Chart.FlipVertically = false;


            // The bitmap selector
            cb_BitmapSelector = new ComboBoxImageWinCtrl();
            cb_BitmapSelector.ImagePadding = ComboBoxImagePadding;
            cb_BitmapSelector.DropDownStyle = ComboBoxStyle.DropDownList;
            bcl_BitmapSelector = new BaseControlLabelled(cb_BitmapSelector);
            bcl_BitmapSelector.SizeAutoAdapt = true;
            bcl_BitmapSelector.Text = "Image region";

            // The panel control
            bc_Panel = new BaseControl();
            bc_Panel.Controls_Add(bc2d_Chart);
            bc_Panel.Controls_Add(bcl_BitmapSelector);


            // The tab page control
            tp_IsoLines = new TabPageWinCtrl();
            tp_IsoLines.ClientControl = bc_Panel;


            // Event synchronizer
            es_Update = new EventSynchronizer();
            // Invalidation alone does not enable the synchronizer; tp_IsoLines_IsSelectedChanged
            // turns it on and off with tab selection.
            es_Update.EnableOnInvalidation = false;
            // Uses the 234 ms period from Update_ValidationPeriod_ms, which is declared further
            // down but initialised before this constructor body runs.
            es_Update.ValidationPeriod_ms = Update_ValidationPeriod_ms;
            es_Update.ValidationEvent += es_Update_ValidationEvent;
            ExceptionInvoker_Add(es_Update);


            // Register events
            tp_IsoLines.IsSelectedChanged += tp_IsoLines_IsSelectedChanged;
            bc_Panel.SizeChanged += bc_Panel_UpdateControl;
            cb_BitmapSelector.SelectedIndexChanged += cb_BitmapSelector_SelectedIndexChanged;


            // Trigger updates
            es_Update.Invalidate();
            UpdateBitmapSelector();
        }

        /// <summary>
        /// The disposed flag makes this a no-op if Dispose already ran, and Dispose suppresses
        /// finalization anyway.
        /// </summary>
        ~BitmapManagedTool_IsoLines()
        {
            ((IDisposable)this).Dispose();
        }

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // A prefix "p" becomes the key "p_0" for the chart's entries; SetObjectData must build
            // the same key to read them back.
            prefix += "_";
            bc2d_Chart.GetObjectData(prefix + 0.ToString(), info, context);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            bc2d_Chart.SetObjectData(prefix + 0.ToString(), info, context);
        }
        

        // private settings, fields -------------------------------------------

        private static Padding ButtonImagePadding = new Padding(4);
        private static Padding ComboBoxImagePadding = new Padding(2);
        private static Point ContextMenuStripOffset = new Point(2, 2);


        // Bitmap and corresponding frame
        private EventArgsWithObjReplacement<TabPageWinCtrl[]> TabPagesEventArgs = new EventArgsWithObjReplacement<TabPageWinCtrl[]>();
        /// <summary>
        /// Only feeds ChartColorTranslationsDefault; changing it affects translations created after
        /// the change.
        /// </summary>
        public static ColorChannel ChartColorChannelDefault = ColorChannel.R;
        public static BitmapColorTranslation ChartColorTranslationsDefault
        {
            // A new translation object is created on every read.
            get { return new BitmapColorTranslationFromColorChannel(ChartColorChannelDefault); }
        }

        public override BitmapManaged BitmapManaged
        {
            get { return BitmapManaged_; }
            set
            {
                // Re-entry guard: an assignment made from inside BitmapChanged or
                // BitmapManagedChanged handlers during this setter is ignored.
                if (BitmapManaged_Active) return;
                try
                {
                    BitmapManaged_Active = true;

                    // Detach from the old bitmap first, so that it can no longer invalidate this
                    // tool's chart.
                    BitmapManagedDisconnectEvents();

                    BitmapManaged_ = value;

                    BitmapManagedConnectEvents();

                    // A non-null bitmap is handled as if it had just changed, which invalidates
                    // the synchronizer so the chart is rebuilt; null clears the chart immediately.
                    if (BitmapManaged_ == null) ClearAll(); else BitmapManaged_BitmapChanged(BitmapManaged_, EventArgs.Empty);

                    if (BitmapManagedChanged != null) BitmapManagedChanged(this, EventArgs.Empty);
                }
                catch (Exception e)
                {
                    ExceptionRequest(nameof(BitmapManagedTool_IsoLines) + ".BitmapManaged_set: Exception assigning bitmap.", e);
                }
                finally
                {
                    // Reset in finally so that an exception does not leave the setter permanently
                    // blocked.
                    BitmapManaged_Active = false;
                }
            }
        }
        public override event EventHandler BitmapManagedChanged;

        public override ArrayReadOnlyScalar<BitmapRegionSelector> Frames
        {
            get { return Frames_; }
            set
            {
                try
                {
                    if (Frames_Active) return;
                    Frames_Active = true;


                    // Null is stored as an empty array so that the event loops and
                    // FrameSelectedIndex can rely on Length.
                    if (value == null) value = new BitmapRegionSelector[0];

                    FramesDisconnectEvents();

                    // The ~ operator turns the read-only wrapper into the BitmapRegionSelector[]
                    // held in Frames_.
                    Frames_ = ~value;

                    FramesConnectEvents();

                    // Calling the handler directly invalidates the chart only when the frame-based
                    // data source is selected.
                    Frames_SomethingChanged(this, EventArgs.Empty);

                    if (FramesChanged != null) FramesChanged(this, EventArgs.Empty);
                }
                catch (Exception e)
                {
                    ExceptionRequest(nameof(BitmapManagedTool_IsoLines) + ".set_Frames: Exception assigning frames.", e);
                }
                finally
                {
                    Frames_Active = false;
                }
            }
        }
        public override event EventHandler FramesChanged;

        public override System.Windows.Forms.Control ClientControl
        {
            get
            {
                return ClientControl_;
            }
            set
            {
                // The old control loses the mouse handler and, if it is a BaseControl, its
                // association with bc_Panel before the new one is stored.
                ClientControlDisconnectEvents();

                ClientControl_ = value;

                ClientControlConnectEvents();

                // Invalidated whatever the new value; a null control also clears the chart right
                // away.
                es_Update.Invalidate();

                if (ClientControl_ == null) ClearAll();

                if (ClientControlChanged != null) ClientControlChanged(this, EventArgs.Empty);
            }
        }
        private System.Windows.Forms.Control ClientControl_;
        public override event EventHandler ClientControlChanged;

        public TabPageWinCtrl[] TabPages(IconSize ImageSize)
        {
            // The tab page array is built lazily on the first call, which also raises
            // TabPagesChanged.
            if (TabPages_ == null || tp_IsoLines == null) UpdateTabPages();

            // The icon is rendered again at the requested size on each call, so callers may ask
            // for different sizes.
            tp_IsoLines.Image = Resources.Icons.PreDef.IsoLines.ToBitmap(ImageSize);

            return TabPages_;
        }
        public event EventHandlerWithObjReplacement<TabPageWinCtrl[]> TabPagesChanged;

        void IDisposable.Dispose()
        {
            // Makes disposal idempotent, since both the finalizer and explicit callers end up
            // here.
            if (disposed) return;
            disposed = true;

            if (es_Update != null)
            {
                es_Update.Enabled = false;
                es_Update.Dispose();
                // After this es_Update is null; BitmapManaged_BitmapChanged uses ?. so a late
                // bitmap event is ignored.
                es_Update = null;
            }

            BitmapManagedDisconnectEvents();
            FramesDisconnectEvents();
            ClientControlDisconnectEvents();

            GC.SuppressFinalize(this);
        }

        // public properties --------------------------------------------------

        public BitmapContour2DWinCtrl BitmapContour2DWinCtrl
        {
            get { return bc2d_Chart; }
        }


        // private events ----------------------------------------------------

        private void BitmapManagedDisconnectEvents()
        {
            if (BitmapManaged_ != null)
            {
                BitmapManaged_.BitmapChanged -= BitmapManaged_BitmapChanged;
            }
        }

        private void BitmapManagedConnectEvents()
        {
            if (BitmapManaged_ != null)
            {
                BitmapManaged_.BitmapChanged += BitmapManaged_BitmapChanged;
            }
        }
        private void ClientControlDisconnectEvents()
        {
            var cc = ClientControl;
            if (cc != null )
            {
                cc.MouseMove -= ClientControl_MouseMove;


                // Only BaseControl hosts get the panel associated; other controls get just the
                // mouse handler.
                if (cc is BaseControl)
                {
                    var bc = cc as BaseControl;
                    bc.ControlsAssociated_Remove(bc_Panel);
                }
            }
        }

        private void ClientControlConnectEvents()
        {
            var cc = ClientControl;
            if (cc != null)
            {
                cc.MouseMove += ClientControl_MouseMove;


                if (cc is BaseControl)
                {
                    var bc = cc as BaseControl;
                    bc.ControlsAssociated_Add(bc_Panel);
                }
            }
        }

        private void FramesDisconnectEvents()
        {
            if (Frames_ != null)
            {
                // All three frame events share one handler; disconnecting must mirror
                // FramesConnectEvents exactly or stale frames keep invalidating.
                for (int i = 0; i < Frames_.Length; i++)
                {
                    Frames_[i].FrameChanged -= Frames_SomethingChanged;
                    Frames_[i].ShapeChanged -= Frames_SomethingChanged;
                    Frames_[i].FrameDraggingAllowedChanged -= Frames_SomethingChanged;
                }
            }
        }

        private void FramesConnectEvents()
        {
            if (Frames_ != null)
            {
                for (int i = 0; i < Frames_.Length; i++)
                {
                    Frames_[i].FrameChanged += Frames_SomethingChanged;
                    Frames_[i].ShapeChanged += Frames_SomethingChanged;
                    Frames_[i].FrameDraggingAllowedChanged += Frames_SomethingChanged;
                }
            }
        }


        // Frame selection
        public const int FrameSelectedIndex_None = -1;
        /// <summary>
        /// The selected frame is the first one that allows dragging; for frames whose dragging
        /// flags are [false, true, true] this returns 1, and with none it returns -1.
        /// </summary>
        public int FrameSelectedIndex
        {
            get
            {
                var fs = Frames;
                for (int i = 0; i < fs.Length; i++) if (fs[i].FrameDraggingAllowed) return i;
                return FrameSelectedIndex_None;
            }
        }

        /// <summary>
        /// The selector lists only FullFrame and SelectedFirstOrFullFrame; ToolFrame is never
        /// offered.
        /// </summary>
        public enum DataSource { FullFrame, SelectedFirstOrFullFrame, ToolFrame }
        private DataSource cb_BitmapSelector_SelectedDataSource
        {
            get
            {
                // Maps the selected item back to the enum by comparing display names; First throws
                // if no enum value has a matching name.
                var i = cb_BitmapSelector.SelectedIndex;
                if (i >= 0)
                {
                    // get name of selected data source
                    var DataSourceName = cb_BitmapSelector.Items[i].ToString();
                    // determine the name in the list of data sources
                    return ((DataSource[])System.Enum.GetValues(typeof(DataSource))).First(dsx => dsx.DisplayName() == DataSourceName);
                }
                // With nothing selected, -1 matches no case: UpdateChart falls to its full-frame
                // default and Frames_SomethingChanged ignores frame events.
                return (DataSource)(-1);
            }
            set
            {
                // Undefined values, and names not present in the list, leave the selection
                // unchanged.
                if (System.Enum.IsDefined(typeof(DataSource), value))
                {
                    var DataSourceName = value.DisplayName();
                    int i = cb_BitmapSelector.Items.ToArray<StringWithObject<Image>>().IndexOfFirst(swox => swox.ToString() == DataSourceName);
                    if (i >= 0) cb_BitmapSelector.SelectedIndex = i;
                }
            }
        }

        private void UpdateTabPages()
        {
            tp_IsoLines.Text = "Contour";
            tp_IsoLines.ToolTipText = GetType().Description();

            // One event-args object is reused: old and new arrays are filled just for the event
            // and cleared afterwards so it keeps no references.
            TabPagesEventArgs.OldData = TabPages_;
            TabPages_ = new TabPageWinCtrl[]
            {
                tp_IsoLines,
            };
            TabPagesEventArgs.NewData = TabPages_;


            if (TabPagesChanged != null) TabPagesChanged(this, TabPagesEventArgs);

            TabPagesEventArgs.OldData = null;
            TabPagesEventArgs.NewData = null;
        }

        private void BitmapColorTranslations_AssignFromCurrentSettings()
        {
        }
                

        private void ClearChart()
        {
            bc2d_Chart.BitmapManaged = null;
        }

        private void ClearAll()
        {
            bc2d_Chart.BitmapManaged = null;
        }

        // Draw things

        private object DataLock = new object();
        private bool UpdateChartActive = false;
        private void UpdateChart()
        {
            // The flag stops re-entry on the same thread, and DataLock serialises concurrent
            // rebuilds.
            if (UpdateChartActive) return;
            lock (DataLock)
            {
                try
                {
                    UpdateChartActive = true;

                    if (BitmapManaged.IsNotNullOrEmpty())
                    {
                        var FlipVertically = bc2d_Chart.FlipVertically;
                        BitmapManaged bm_Chart = null;
                        switch (cb_BitmapSelector_SelectedDataSource)
                        {
                            case DataSource.SelectedFirstOrFullFrame:
                                // With no frames the frame source behaves exactly like the
                                // full-frame source.
                                if (Frames.Length == 0) goto default;

                                lock (BitmapManaged.AccessLock)
                                {
                                    // FrameSelectedIndex returns -1 when no frame allows dragging;
                                    // Max turns it into 0, so the first frame is used.
                                    var FrameIndex = Math.Max(0, FrameSelectedIndex);
                                    // The frame rectangle is normalised and restricted to the
                                    // bitmap's bounds before pixels are read, so only the part
                                    // inside the image is used.
                                    var r = Frames[FrameIndex].Frame.ToRectangle().Normalize().Restrict(BitmapManaged.Size.ToRectangle());
                                    var b64 = BitmapManaged.Bitmap64Get(r);
                                    b64.FlipVertical();

                                    bm_Chart = BitmapManaged.New(r.Size, BitmapManaged.Resolution);
                                    // The new bitmap's image context is built from the source
                                    // context and the cropped rectangle r.
                                    bm_Chart.ImageContext = new ImageContext(BitmapManaged.ImageContext, r);
                                    bm_Chart.Bitmap64 = b64;

                                    FlipVertically = false;
                                }
                                break;

                            case DataSource.FullFrame:
                            default:
                                bm_Chart = BitmapManaged.Clone() as BitmapManaged;
                                FlipVertically = true;
                                break;
                        }
                        // Both paths copy the source palette onto the chart bitmap, so contour
                        // colours follow the original image.
                        bm_Chart.ImageContext.ImageInfo.Palette = BitmapManaged.ImageContext.ImageInfo.Palette;


                        // The chart's flip flag, bitmap and label are applied together inside one
                        // InvokeSmart delegate.
                        bc2d_Chart.InvokeSmart(delegate
                        {
                            bc2d_Chart.FlipVertically = FlipVertically;
                            bc2d_Chart.BitmapManaged = bm_Chart;
                            bc2d_Chart.Label.Text = @"Iso-lines '" + BitmapManaged.Name + @"'";
                        });
                    }
                    else ClearChart();
                }
                catch (Exception ex1)
                {
                    ExceptionRequest(nameof(BitmapManagedTool_IsoLines) + "." + nameof(UpdateChart) + ": Exception updating iso-line chart.", ex1);
                }
                finally
                {
                    UpdateChartActive = false;
                }
            }
        }

        // general UI
        private bool UpdateBitmapSelectorActive = false;
        private void UpdateBitmapSelector()
        {
            // While this flag is set, cb_BitmapSelector_SelectedIndexChanged returns early, so
            // rebuilding the list does not trigger chart updates.
            if (UpdateBitmapSelectorActive) return;
            try
            {
                UpdateBitmapSelectorActive = true;
                string SelectedDataSourceName = string.Empty;
                var i = cb_BitmapSelector.SelectedIndex;
                // Remembers the current choice by name so it survives clearing and refilling the
                // list.
                if (i >= 0) SelectedDataSourceName = cb_BitmapSelector.Items[i].ToString();


                var ImageSize = ImageToolBase.ComboBoxIconSize;

                // Data sources
                cb_BitmapSelector.Items.Clear();
                // Item order matters: FullFrame lands at index 0 and SelectedFirstOrFullFrame at
                // index 1.
                cb_BitmapSelector.Items.Add(new StringWithObject<Image>(DataSource.FullFrame.DisplayName(), DataSource.FullFrame.ToIcon().ToBitmap(ImageSize)));
                cb_BitmapSelector.Items.Add(new StringWithObject<Image>(DataSource.SelectedFirstOrFullFrame.DisplayName(), DataSource.SelectedFirstOrFullFrame.ToIcon().ToBitmap(ImageSize)));
                cb_BitmapSelector.DropDownWidthSetAllVisible();

                // Reselect the original data source or default to selected frame
                i = cb_BitmapSelector.Items.ToArray<StringWithObject<Image>>().IndexOfFirst(swox => swox.ToString() == SelectedDataSourceName);
                // The fallback casts the enum value to an index, which only works because
                // SelectedFirstOrFullFrame (value 1) was added second.
                if (i < 0) i = (int)(DataSource.SelectedFirstOrFullFrame);
                cb_BitmapSelector.SelectedIndex = i;
            }
            catch (Exception ex1)
            {
                ExceptionRequest(nameof(BitmapManagedTool_IsoLines) + "." + nameof(UpdateBitmapSelector) + ": Exception updating histogram selector.", ex1);
            }
            finally
            {
                UpdateBitmapSelectorActive = false;
            }
        }

        private void bc_Panel_UpdateControl()
        {
            // A 5-pixel gap is used when the tab page is not inside a tab control.
            var dx_TabPage = 5;
            var dy_TabPage = 5;
            if (tp_IsoLines.TabWinCtrl != null)
            {
                dx_TabPage = tp_IsoLines.TabWinCtrl.dX;
                dy_TabPage = tp_IsoLines.TabWinCtrl.dY;
            }


            var r = bc_Panel.ClientRectangle;


            var ibp = cb_BitmapSelector.ImagePadding;
            cb_BitmapSelector.ItemHeight = ImageToolBase.ComboBoxIconSize.ToInt();
            var dhText = Math.Max(bcl_BitmapSelector.LabelHeight(bcl_BitmapSelector.Label.Text), ImageToolBase.ComboBoxIconSize.ToInt());
            var cb_image_size = new Size(dhText, dhText).Inflate(ButtonImagePadding);
            var dx_nameSize = new Size((1.2f * BaseControl.Graphics.MeasureString(bcl_BitmapSelector.Label.Text, bcl_BitmapSelector.Font).Width).ToInt(), 0);

            var left = r.Left;
            // The labelled selector spans the full panel width and is as tall as the combo box
            // plus its label.
            bcl_BitmapSelector.Size = new Size(r.Right - left, cb_BitmapSelector.Height + bcl_BitmapSelector.LabelHeight(bcl_BitmapSelector.Text));

            // Pinned to the bottom-right corner; the chart takes the space above it.
            bcl_BitmapSelector.Location = new Point(r.Right - bcl_BitmapSelector.Width, r.Bottom - bcl_BitmapSelector.Height);

            // Leaves the tab control's vertical spacing between chart and selector.
            var bc2d_Chart_Bottom = bcl_BitmapSelector.Top - dy_TabPage;

            bc2d_Chart.Size = new Size(r.Right - left, bc2d_Chart_Bottom - r.Top);
            bc2d_Chart.Location = new Point(r.Right - bc2d_Chart.Width, r.Top);
        }
        private void bc_Panel_UpdateControl(object s, EventArgs e)
        {
            bc_Panel_UpdateControl();
        }


        // context menu strip

        private void ClientControl_MouseMove(object sender, MouseEventArgs e)
        {
        }


        // bitmap event section

        private void BitmapManaged_BitmapChanged(object sender, EventArgs args)
        {
            // The null-conditional call keeps late bitmap events harmless after disposal.
            es_Update?.Invalidate();
        }

        private bool disposed = false;
        private void Frames_SomethingChanged(object sender, EventArgs args)
        {
            try
            {
                // Frame edits matter only when the chart is cut from a frame; for every other
                // source the handler returns without invalidating.
                switch (cb_BitmapSelector_SelectedDataSource)
                {
                    case DataSource.SelectedFirstOrFullFrame:
                        break;

                    default:
                        return;
                }

                es_Update.Invalidate();
            }
            catch (Exception ex1)
            {
                ExceptionRequest(nameof(BitmapManagedTool_IsoLines) + "." + nameof(Frames_SomethingChanged) + ": Exception changing frame envelope.", ex1);
            }
        }



        // general UI

        private void es_Update_ValidationEvent(object sender, EventArgs e)
        {
            UpdateChart();
        }

        private void cb_BitmapSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores selection changes made while UpdateBitmapSelector rebuilds the list.
            if (UpdateBitmapSelectorActive) return;
            es_Update.Invalidate();
        }

        // Members --------------------------

        // Data members

        private int Update_ValidationPeriod_ms = 234;
        private bool BitmapManaged_Active = false;
        private bool Frames_Active = false;
        private BitmapRegionSelector[] Frames_ = new BitmapRegionSelector[0];

        // UI members

        private BitmapContour2DWinCtrl bc2d_Chart;

        private ComboBoxImageWinCtrl cb_BitmapSelector;

        private BaseControlLabelled bcl_BitmapSelector;
        private BaseControl bc_Panel;

        private TabPageWinCtrl[] TabPages_;
        private TabPageWinCtrl tp_IsoLines;

        private BitmapManaged BitmapManaged_;
        private EventSynchronizer es_Update;


        private void tp_IsoLines_IsSelectedChanged(object sender, EventArgs e)
        {
            // The synchronizer runs only while the tab is visible, so hidden tabs do not rebuild
            // the chart.
            es_Update.Enabled = tp_IsoLines.IsSelected;

            if (tp_IsoLines.IsSelected)
            {
                // The layout is redone on selection because the panel may have been resized while
                // hidden.
                bc_Panel.InvokeSmart(bc_Panel_UpdateControl);
            }
        }
    }
}
