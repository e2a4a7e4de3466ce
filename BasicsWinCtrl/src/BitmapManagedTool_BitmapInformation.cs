/*
 * Builds a read-only image tool whose tab page shows a text report on the assigned BitmapManaged.
 * The report covers image dimensions in pixels and in length units, data size, pixel format,
 * resolution, source, channel quantities and ranges, the frames, the fiducials and the
 * registration template. Setting BitmapManaged, Frames or ClientControl, and events raised by
 * those objects, only call InvalidateData, which marks the EventSynchronizer es_Update invalid.
 * Its ValidationEvent then runs UpdateData, which builds the whole report as one string and hands
 * it to the text box through bc_Panel.InvokeSmart. Pause follows tab selection, and no report is
 * built unless PanelUpdateActive holds.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Basics;
using Resources;
using Numerics;

namespace BasicsWinCtrl
{
  /// <summary>
  /// Marked read-only and tied to the region-selector tool's tab page by these attributes; the
  /// display name and description are also read back at run time in ToolStripBarItems.
  /// </summary>
  [DisplayName("Image information")]
  [DisplayIconName("InfoRed")]
  [Description("Standard information of an image and its source.")]
  [ImageToolTabPageSelection(typeof(BitmapManagedTool_BitmapRegionSelector))]
  [ImageToolReadOnly]
  public class BitmapManagedTool_BitmapInformation : BitmapManagedToolBase, IBitmapManagedTool, IImageToolWithTabPage, IDisposable, IPausable
  {
    #region Configuration

    /// <summary>
    /// Builds the control tree: the text box sits inside the labelled control bcl_Info, whose label
    /// counter area holds the two buttons, inside bc_Panel, inside the tab page. es_Update is
    /// created disabled, so the final InvalidateData call only reaches UpdateData once Pause is
    /// cleared by selecting the tab.
    /// </summary>
    public BitmapManagedTool_BitmapInformation()
    {
      // Buttons
      bt_Update = new ButtonWinCtrl(Resources.Icons.PreDef.New1Blue.ToBitmap(ImageToolBase.ComboBoxIconSize));
      bt_Update.PushButtonMode = true;
      // PushButtonMode is set twice here; only the padding assignment adds anything new.
      bt_Update.Padding = ButtonImagePadding; bt_Update.PushButtonMode = true;
      bt_Update.ToolTip_Caption = "Update image information now";
      bt_ImageInfoEdit = new ButtonWinCtrl();
      bt_ImageInfoEdit.Image = Resources.Icons.PreDef.Edit1.ToBitmap(ImageToolBase.ComboBoxIconSize); bt_ImageInfoEdit.ImagePadding = ButtonImagePadding;
      bt_ImageInfoEdit.PushButtonMode = true;
      bt_ImageInfoEdit.ToolTip_Caption = "Edit image information";
      ca_Buttons = new ControlArrayWinCtrl(Orientation.Horizontal, new Control[] { bt_Update, bt_ImageInfoEdit });
      // Client control
      tb_Info = new TextBox();
      // The text box starts with no scroll bars; UpdateScrollbarVisibility later picks the bars by
      // measuring the text against the client size.
      tb_Info.Multiline = true; tb_Info.WordWrap = false; tb_Info.ScrollBars = ScrollBars.None; tb_Info.ReadOnly = true;
      bcl_Info = new BaseControlLabelled(tb_Info);
      // The button array is shown next to the label, offset by 2, without taking the label height;
      // UpdateLabelCounterWinCtrl decides whether it is visible.
      bcl_Info.LabelCounterControl = ca_Buttons; bcl_Info.LabelCounterWinCtrl_AssignLabelHeight = false; bcl_Info.LabelCounterWinCtrl_dY = 2;
      bcl_Info.SizeAutoAdapt = true;
      bcl_Info.Text = "Image information";
      //
      bc_Panel = new BaseControl();
      bc_Panel.Controls_Add(bcl_Info);
      // Tab page
      tp_BitmapInfo = new TabPageWinCtrl();
      tp_BitmapInfo.ClientControl = bc_Panel;
      //
      es_Update = new EventSynchronizer(); es_Update.ValidationPeriod_ms = UpdateValidationPeriod_ms; es_Update.Enabled = false; es_Update.EnableOnInvalidation = false;
      es_Update.ValidationEvent += new EventHandler(es_Update_ValidationEvent);
      // Registers es_Update with the base class's exception handling.
      ExceptionInvoker_Add(es_Update);
      // Events
      bc_Panel.UnitsWatched = UnitIdsWatched.CloneSmart(); // force default value of unit system
      tp_BitmapInfo.IsSelectedChanged += tp_BitmapInfo_IsSelectedChanged;
      tp_BitmapInfo.ContextMenuStrip_Opening += tp_BitmapInfo_ContextMenuStrip_Opening;
      tb_Info.SizeChanged += tb_Info_SizeChanged; // does not make sense to invalidate due to display_size_change, layout_resume generates "extended" size_chage directly  
      // The panel lays out its children both when it is loaded and on every resize. A change of
      // the unit standard only invalidates the data, so the report is rebuilt in the new units.
      bc_Panel.SizeChanged += bc_Panel_UpdateControl; bc_Panel.Load += bc_Panel_UpdateControl; bc_Panel.UnitsWatchedStandardChanged += bc_Panel_UnitsWatchedStandardChanged;
      bt_ImageInfoEdit.Click += bt_ImageInfoEdit_Click;
      bt_Update.Click += bt_Update_Click;
      // Configuration
      tb_Info.ContextMenuStrip = BaseControl.ContextMenuStripNew(tb_Info_ContextMenuStrip_Opening);
      InvalidateData(); // for initial update after start of program
      UpdateLabelCounterWinCtrl();
    }

    /// <summary>
    /// Finalizer routes to the explicit Dispose. There, the disposed flag and GC.SuppressFinalize
    /// keep the teardown to a single run.
    /// </summary>
    ~BitmapManagedTool_BitmapInformation()
    {
      ((IDisposable)this).Dispose();
    }

    #endregion

    #region Properties and events

    #region BitmapManaged

    /// <summary>
    /// Swaps the source image under DataLock. Old handlers are detached before the field changes,
    /// so the previous image no longer triggers updates. UpdateUnitIdsWatched runs after the
    /// assignment because it reads BitmapManaged_. A null image also clears the text at once.
    /// Exceptions are reported through ExceptionRequest, and the reentrancy flag is always reset in
    /// finally.
    /// </summary>
    public override BitmapManaged BitmapManaged
    {
      get { return BitmapManaged_; }
      set
      {
        lock (DataLock)
        {
          // lock is reentrant on the same thread, so a nested set from a BitmapManagedChanged
          // handler is stopped by this flag instead; that nested set is ignored.
          if (BitmapManaged_Active) return;
          try
          {
            BitmapManaged_Active = true;
            BitmapManagedDisconnectEvents();
            BitmapManaged_ = value;
            BitmapManagedConnectEvents();
            UpdateUnitIdsWatched();
            InvalidateData();
            if (BitmapManaged_ == null) ClearAll();
            UpdateLabelCounterWinCtrl();
            BitmapManagedChanged?.Invoke(this, EventArgs.Empty);
          }
          catch (Exception e) { ExceptionRequest("BitmapManagedTool_BitmapInformation.BitmapManaged_set: Exception assigning bitmap.", e); return; }
          finally { BitmapManaged_Active = false; }
        }
      }
    }
    public override event EventHandler BitmapManagedChanged;

    #endregion BitmapManaged

    #region Frames

    /// <summary>
    /// A null value is replaced by an empty array, so Frames_ is never null after a set.
    /// FramesChanged is raised outside DataLock, but still while Frames_Active is true, so handlers
    /// that set Frames again are ignored.
    /// </summary>
    public override ArrayReadOnlyScalar<BitmapRegionSelector> Frames
    {
      get { return (ArrayReadOnlyScalar<BitmapRegionSelector>)Frames_; }
      set
      {
        try
        {
          lock (DataLock)
          {
            if (Frames_Active) return;
            Frames_Active = true;
            //
            if (value == null) value = (ArrayReadOnlyScalar<BitmapRegionSelector>)new BitmapRegionSelector[] { };
            FramesDisconnectEvents();
            // The ~ operator turns the read-only wrapper into the array form stored in Frames_,
            // and the getter casts it back.
            Frames_ = ~value;
            FramesConnectEvents();
            InvalidateData();
          }
          FramesChanged?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception e) { ExceptionRequest("BitmapManagedTool_BitmapInformation.set_Frames: Exception assigning frames.", e); return; }
        finally { Frames_Active = false; }
      }
    }
    public override event EventHandler FramesChanged;

    /// <summary>
    /// Returns the index of the first frame whose FrameDraggingAllowed is true. For example, flags
    /// [false, true, true] give 1, and no such frame, or no frames at all, gives
    /// FrameSelectedIndex_None (-1).
    /// </summary>
    public int FrameSelectedIndex
    {
      get
      {
        BitmapRegionSelector[] frames = ~Frames;
        for (int i = 0; i < frames.Length; i++) if (frames[i].FrameDraggingAllowed) return i;
        return FrameSelectedIndex_None;
      }
    }
    public const int FrameSelectedIndex_None = -1;

    #endregion Frames

    #region ClientControl

    /// <summary>
    /// Same disconnect, assign, connect order as BitmapManaged, so mouse-up handlers and the panel
    /// association never stay on a replaced control. There is no lock or reentrancy guard here, and
    /// a null control clears the text.
    /// </summary>
    public override Control ClientControl
    {
      get { return ClientControl_; }
      set
      {
        ClientControlDisconnectEvents();
        ClientControl_ = value;
        ClientControlConnectEvents();
        InvalidateData();
        if (ClientControl_ == null) ClearAll();
        ClientControlChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    public override event EventHandler ClientControlChanged;

    #endregion ClientControl

    #region ToolStripBarItems

    /// <summary>
    /// Builds or reuses the on/off button and sets its tooltip and Checked state. Setting Checked
    /// to true can raise boo_ToolStrip_CheckedChanged, which rebuilds the tab page list and selects
    /// the tab. The array returned here is empty.
    /// </summary>
    public override ToolStripItem[] ToolStripBarItems(IconSize ImageSize)
    {
      // Pixel statistics on/off
      ToolStripButtonOnOff pixel_statistics = ToolStripBarItem_PixelStatistics(ImageSize);
      pixel_statistics.ToolTipText = typeof(BitmapManagedTool_BitmapInformation).DisplayName() + "\n" + typeof(BitmapManagedTool_BitmapInformation).Description() + "\n" +
        "Click to toggle statics on and off\nRight click this icon to get tool options.";
      pixel_statistics.Checked = true;
      //
      return new ToolStripItem[] { };
    }

    #endregion ToolStripBarItems

    #region ToolStripItems

    /// <summary>SECURITY: Returned Items shall be disposed after usage.</summary>
    public override ToolStripItem[] ContextMenuStripItems(ToolStripItem ClickedItem)
    {
      // The temporary ToolStrip only collects the unit menu items. Clearing its Items before the
      // finally disposes it keeps the returned items out of the strip's disposal, so the caller
      // owns them.
      ToolStrip ts = new ToolStrip();
      try
      {
        bc_Panel.AddMenuItems_UnitsWatched(ts.Items);
        ToolStripItem[] ret = ts.Items.ToArray();
        ts.Items.Clear();
        return ret;
      }
      catch (Exception e) { ExceptionRequest("BitmapManagedTool_BitmapInformation.ContextMenuStripItems: Exception generating ToolStrip items.", e); return new ToolStripItem[] { }; }
      finally { ts.Dispose(); }
    }

    #endregion ToolStripItems

    #region TabPages

    /// <summary>SECURITY: Clone before assigning these references to VCBCTabPage.</summary>
    public TabPageWinCtrl[] TabPages(IconSize ImageSize)
    {
      // The page list is built lazily, but the icon is redrawn on every call at the requested
      // size.
      if (TabPages_ == null || tp_BitmapInfo == null) UpdateTabPages();
      tp_BitmapInfo.Image = Resources.Icons.PreDef.InfoRed.ToBitmap(ImageSize);
      //
      return TabPages_;
    }

    public event EventHandlerWithObjReplacement<TabPageWinCtrl[]> TabPagesChanged;

    #endregion TabPages

    #region Disposal

    /// <summary>
    /// Disables es_Update before disposing it, so no ValidationEvent reaches UpdateData during
    /// teardown. Setting it to null afterwards makes Pause read true and turns InvalidateData into
    /// a no-op.
    /// </summary>
    void IDisposable.Dispose()
    {
      if (disposed) return; // to avoid multiple dispose calls 
      disposed = true;

      if (es_Update != null)
      {
        es_Update.Enabled = false;
        es_Update.Dispose();
        es_Update = null;
      }

      GC.SuppressFinalize(this);
    }

    #endregion

    #region Pause

    /// <summary>
    /// Pause is true whenever es_Update is disabled or gone. On resume, the panel is repainted and
    /// laid out, and the data is invalidated again. This lets the report catch up with changes that
    /// happened while it was paused, because the constructor set EnableOnInvalidation to false.
    /// </summary>
    public bool Pause
    {
      get { return (es_Update != null ? !es_Update.Enabled : true); }
      set
      {
        // Skips the work when the value is unchanged, and ignores any set after disposal.
        if (value == Pause || es_Update == null) return;
        es_Update.Enabled = !value;
        if (!Pause)
        {
          bc_Panel.Invalidate(true);
          bc_Panel.InvokeSmart(bc_Panel_UpdateControl);
          //
          if (es_Update != null)
          {
            es_Update.Enabled = !Pause;
            if (es_Update.Enabled) InvalidateData();
          }
        }
      }
    }
    /// <summary>
    /// Forwards to es_Update.EnabledChanged, because Pause is exactly the inverse of
    /// es_Update.Enabled.
    /// </summary>
    public event EventHandler PauseChanged
    {
      add { es_Update.EnabledChanged += value; }
      remove { es_Update.EnabledChanged -= value; }
    }

    #endregion

    #region Bitmap

    /// <summary>
    /// Controls whether the edit and update buttons can appear; UpdateLabelCounterWinCtrl applies
    /// the change right away.
    /// </summary>
    public bool BitmapManagedImageInfoEditable
    {
      get { return BitmapManagedImageInfoEditable_; }
      set
      {
        if (BitmapManagedImageInfoEditable_ == value) return;
        BitmapManagedImageInfoEditable_ = value;
        //
        UpdateLabelCounterWinCtrl();
        //
        BitmapManagedImageInfoEditableChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    /// <summary>The Image info bitmap, if exists, is marked as editable.</summary>
    private bool BitmapManagedImageInfoEditable_ = false;
    public event EventHandler BitmapManagedImageInfoEditableChanged;

    /// <summary>
    /// Unit ids offered in the edit dialog. The check compares references, so assigning a new array
    /// with the same content still raises the event.
    /// </summary>
    public IUnitId[] BitmapManagedImageInfoUnitIdAvailable
    {
      get { return BitmapManagedImageInfoUnitIdAvailable_; }
      set
      {
        if (BitmapManagedImageInfoUnitIdAvailable_ == value) return;
        BitmapManagedImageInfoUnitIdAvailable_ = value;
        //
        BitmapManagedImageInfoUnitIdAvailableChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    private IUnitId[] BitmapManagedImageInfoUnitIdAvailable_ = new IUnitId[] { };
    public event EventHandler BitmapManagedImageInfoUnitIdAvailableChanged;

    /// <summary>
    /// Hides the buttons unless editing is enabled and a non-empty image is set, and also hides
    /// them for a read-only image. When the image is null, the left side of || is true, so ReadOnly
    /// is never read.
    /// </summary>
    private void UpdateLabelCounterWinCtrl()
    {
      bcl_Info.LabelCounterWinCtrl_Hide = !(BitmapManagedImageInfoEditable && BitmapManaged_.IsNotNullOrEmpty()) ||
        BitmapManaged_.ReadOnly;
    }

    #endregion Bitmap

    #endregion

    #region Helper

    /// <summary>
    /// Mirror of ClientControlConnectEvents: removes the mouse-up handler and, for a BaseControl,
    /// the association with bc_Panel.
    /// </summary>
    private void ClientControlDisconnectEvents()
    {
      Control ctrl = ClientControl;
      if (ctrl != null)
      {
        ctrl.MouseUp -= new MouseEventHandler(ClientControl_MouseUp);
        if (ctrl is BaseControl)
        {
          BaseControl bc = ctrl as BaseControl;
          bc.ControlsAssociated_Remove(bc_Panel);
        }
      }
    }
    /// <summary>
    /// A mouse-up on the client control invalidates the report. If the control is a BaseControl,
    /// bc_Panel is also registered as associated with it.
    /// </summary>
    private void ClientControlConnectEvents()
    {
      Control ctrl = ClientControl;
      if (ctrl != null)
      {
        ctrl.MouseUp += new MouseEventHandler(ClientControl_MouseUp);
        if (ctrl is BaseControl)
        {
          BaseControl bc = ctrl as BaseControl;
          bc.ControlsAssociated_Add(bc_Panel);
        }
      }
    }
    /// <summary>
    /// Unsubscribes from each frame in Frames_ before the array is replaced, so replaced frames no
    /// longer trigger updates.
    /// </summary>
    private void FramesDisconnectEvents()
    {
      if (Frames_ != null)
      {
        for (int i = 0; i < Frames_.Length; i++)
        {
          Frames_[i].FrameChanged -= Frames_FrameChanged;
          Frames_[i].ShapeChanged -= Frames_ShapeChanged;
          Frames_[i].FrameDraggingAllowedChanged -= Frames_FrameSelectedChanged;
        }
      }
    }
    /// <summary>
    /// Each frame's geometry, shape and selection changes all lead to InvalidateData.
    /// </summary>
    private void FramesConnectEvents()
    {
      if (Frames_ != null)
      {
        for (int i = 0; i < Frames_.Length; i++)
        {
          Frames_[i].FrameChanged += Frames_FrameChanged;
          Frames_[i].ShapeChanged += Frames_ShapeChanged;
          Frames_[i].FrameDraggingAllowedChanged += Frames_FrameSelectedChanged;
        }
      }
    }

    /// <summary>
    /// Detaches the three image events from the current image; it is called before BitmapManaged_
    /// is replaced.
    /// </summary>
    private void BitmapManagedDisconnectEvents()
    {
      if (BitmapManaged_ != null)
      {
        BitmapManaged_.BitmapChanged -= BitmapManaged_BitmapChanged;
        BitmapManaged_.ImageContextChanged -= BitmapManaged_ImageContextChanged;
        BitmapManaged_.FiducialsChanged -= BitmapManaged_FiducialsChanged;
      }
    }
    /// <summary>
    /// Image content, image context and fiducial changes all lead to invalidation; the first two
    /// also refresh the watched unit ids.
    /// </summary>
    private void BitmapManagedConnectEvents()
    {
      if (BitmapManaged_ != null)
      {
        BitmapManaged_.BitmapChanged += BitmapManaged_BitmapChanged;
        BitmapManaged_.ImageContextChanged += BitmapManaged_ImageContextChanged;
        BitmapManaged_.FiducialsChanged += BitmapManaged_FiducialsChanged;
      }
    }

    /// <summary>SECURITY: Clone before assigning these references to any managed tool subscriber.</summary>
    private void UpdateTabPages()
    {
      // Update TabPage by self managed fields.
      tp_BitmapInfo.Text = "Info";
      tp_BitmapInfo.ToolTipText = "Image and source information\n\n" +
        "Draw frames to get local information";
      //
      TabPagesEventArgs.OldData = TabPages_;
      //
      if (boo_ToolStrip.Checked) TabPages_ = new TabPageWinCtrl[] { tp_BitmapInfo }; else TabPages_ = new TabPageWinCtrl[] { };
      //
      TabPagesEventArgs.NewData = TabPages_;
      // TabPages_ now holds tp_BitmapInfo only while boo_ToolStrip is checked, and is empty
      // otherwise. The shared event args carry the old and new arrays to subscribers, then both
      // are set to null so the args keep no references between calls.
      TabPagesChanged?.Invoke(this, TabPagesEventArgs);
      TabPagesEventArgs.OldData = null;
      TabPagesEventArgs.NewData = null;
    }
    private readonly EventArgsWithObjReplacement<TabPageWinCtrl[]> TabPagesEventArgs = new EventArgsWithObjReplacement<TabPageWinCtrl[]>();

    /// <summary>
    /// Update forces an immediate repaint only when the text box still has a live window handle.
    /// </summary>
    private void ClearAll()
    {
      tb_Info.Text = string.Empty;
      if (!tb_Info.IsDisposed && tb_Info.IsHandleCreated) tb_Info.Update();
    }

    /// <summary>
    /// The only trigger for a rebuild. It does nothing after Dispose has set es_Update to null.
    /// </summary>
    private void InvalidateData()
    {
      if (es_Update != null) es_Update.Invalidate();
    }
    private void InvalidateData(object ss, EventArgs ee) { InvalidateData(); }
    /// <summary>
    /// Builds the full report on each run and assigns it in one step. The reentrancy flag and
    /// PanelUpdateActive stop nested calls and any run while the tab is unselected or no image or
    /// client control is set. SuspendLayout is always matched by ResumeLayout in finally, even when
    /// an exception is reported.
    /// </summary>
    private void UpdateData()
    {
      if (UpdateDataActive || !PanelUpdateActive) return;
      try
      {
        UpdateDataActive = true;
        tb_Info.SuspendLayout();
        //
        BitmapManaged bm = BitmapManaged;
        BitmapRegionSelector[] brs = ~Frames;
        BitmapPointSelector[] fids = (bm != null ? ~bm.Fiducials : null);
        RegistrationTemplate rt = (bm != null ? bm.RegistrationTemplate : null);
        // Any later null or empty image takes the else branch, which resets the text and label
        // instead of building a report.
        if (bm.IsNotNullOrEmpty())
        {
          ImageInfo ii = bm.ImageContext.ImageInfo;
          SourceInfo si = bm.ImageContext.SourceInfo;
          // return Line fields
          string txt_Label = "Information image '" + bm.Name + "'";
          string txt = string.Empty;
          // Unit ids
          IUnit info = bc_Panel.UnitSystem[UnitId.Information];
          IUnit pix = bc_Panel.UnitSystem[UnitId.Pixel];
          IUnit dpi = bc_Panel.UnitSystem[UnitId.Resolution];
          IUnit length = bc_Panel.UnitSystem[UnitId.Length];
          IUnit area = bc_Panel.UnitSystem[UnitId.Area];
          // Image information
          SizeF imageSize_m = new SizeF(length["in"].ToSI(bm.Width / ii.Resolution.X).ToFloat(), length["in"].ToSI(bm.Height / ii.Resolution.Y).ToFloat());
          txt += "Name: " + bm.Name;
          // Areas follow the same path: pixel area divided by dpiX·dpiY gives square inches, then
          // SI, then the chosen standard. For example, 3000×2000 px at 300×300 dpi is 6,000,000 /
          // 90,000 = 66.67 in².
          txt += "\r\nDimensions:" +
            "\r\n(X=left, Y=top) (W=width, H=height)  □=Area" +
            "\r\n" + ToStringConverter_RectangleF(ii.Frame, pix.Id.SI.Format) + "  □=" + ii.Frame.Size.Area().ToString(UnitId.Pixel.SI.Format) + "  (pix)" +
            "\r\n" + ToStringConverter_RectangleF(ii.Frame.ToRectangleF().ToLength(ii.Resolution), length.Standard) + "  □=" + area.Standard.FromSI(area["in²"].ToSI(ii.Frame.Size.Area() / (ii.Resolution.X * ii.Resolution.Y))).ToString(area.Format) + "  (" + length.Standard.ShortName + ", " + area.Standard.ShortName + ")";
          // Pixel count times bits per pixel is passed as the value. For example, 1000×1000 px at
          // 24 bits per pixel gives 24,000,000.
          txt += "\r\nSize:  " + Unit.UnitStringFromSI((double)(bm.Width * bm.Height) * ii.PixelFormat.BitsPerPixel(), info);
          txt += "\r\nPixel format:  " + ii.PixelFormat.DisplayName();
          txt += "\r\nResolution: (X=" + Unit.UnitStringFromSI(ii.Resolution.X, dpi) + ", Y=" + Unit.UnitStringFromSI(ii.Resolution.Y, dpi) + ")";
          txt += "\r\nLight path:  " + ii.LightPathMode.DisplayName();
          txt += "\r\n";
          txt += "\r\nId:  " + ii.Id.ToString();
          txt += "\r\nFile:  " + (bm.Uri != null ? bm.Uri.AbsoluteOrFilePath() : "N/A");
          txt += "\r\nOrigin:  " + bm.Origin;
          txt += "\r\nType:  " + bm.BitmapType.DisplayName().CapitalizeAllFirst();
          txt += "\r\n";
          // Lists each channel's quantity name with the name of its unit id.
          txt += "\r\n" + ColorChannel.R.DisplayName() + " quantity: " + ii.Name[ColorChannel.R] + " (" + ii.UnitId[ColorChannel.R].Name + ")";
          txt += "\r\n" + ColorChannel.G.DisplayName() + " quantity: " + ii.Name[ColorChannel.G] + " (" + ii.UnitId[ColorChannel.G].Name + ")";
          txt += "\r\n" + ColorChannel.B.DisplayName() + " quantity: " + ii.Name[ColorChannel.B] + " (" + ii.UnitId[ColorChannel.B].Name + ")";
          txt += "\r\n";
          // Each channel range is formatted in the panel's standard for that channel's unit; see
          // ToStringConvert_ColorChannelRange.
          txt += "\r\n" + ToStringConvert_ColorChannelRange(ColorChannel.R, ii, bc_Panel.UnitSystem);
          txt += "\r\n" + ToStringConvert_ColorChannelRange(ColorChannel.G, ii, bc_Panel.UnitSystem);
          txt += "\r\n" + ToStringConvert_ColorChannelRange(ColorChannel.B, ii, bc_Panel.UnitSystem);
          // Source information
          if (si.IsNotNullAndValid())
          {
            // Converts the source frame back to pixels: SI width goes to inches, then is
            // multiplied by dpi. For example, 0.0254 m at 300 dpi is 1 in, or 300 px. The
            // rectangle starts at the origin, so only its size is printed.
            RectangleF srcFrame = new SizeF((length["in"].FromSI(si.FrameWidth) * ii.Resolution.X).ToFloat(), (length["in"].FromSI(si.FrameHeight) * ii.Resolution.Y).ToFloat()).ToRectangleF();
            RectangleF bmFrame = new PointF(length["in"].ToSI(bm.Frame.Left / ii.Resolution.X).ToFloat(), length["in"].ToSI(bm.Frame.Top / ii.Resolution.Y).ToFloat()).ToRectangle(imageSize_m);
            txt += "\r\nSource:  " + si.ProductName + "  (" + si.Manufacturer + ")";
            txt += "\r\nDimensions:" +
              "\r\n(W=width, H=height)  □=Area" +
              "\r\n" + ToStringConverter_SizeF(srcFrame.Size, pix.Id.SI.Format) + "  □=" + srcFrame.Size.Area().ToString(UnitId.Pixel.SI.Format) + "  (pix)" +
              "\r\n" + ToStringConverter_SizeF(srcFrame.ToLength(ii.Resolution).Size, length.Standard) + "  □=" + area.Standard.FromSI(area["in²"].ToSI(srcFrame.Size.Area() / (ii.Resolution.X * ii.Resolution.Y))).ToString(area.Format) + "  (" + length.Standard.ShortName + ", " + area.Standard.ShortName + ")";
            // The swap line appears only when the source axes are swapped.
            if (ii.SourceSwappedXY) txt += "\r\nX-Y swap:  " + ii.SourceSwappedXY.ToString();
          }
          else txt += "\r\nSource:  Not available";
          txt += "\r\n";
          // Frames
          if (brs.IsNotNullOrEmpty())
          {
            txt += "\r\nFrames:";
            // Area per frame: rectangular shapes use |W·H|, for example 10×20 gives 200. Other
            // shapes count the pixels of the frame for which InSelector returns true.
            float[] brsSum = brs.Convert(brsx => brsx.Shape.IsRectangular() ? Math.Abs(brsx.Frame.Width * brsx.Frame.Height) : brsx.Frame.NumberOfPixel((ixx, iyx) => brsx.InSelector(ixx, iyx, brsx.Frame)));
            txt += "\r\n# S (X=left, Y=top) (W=width, H=height)  □=Area";
            txt += "\r\npix:";
            // Frames are numbered from 1, and the shape column shows only the first character of
            // the shape's display name.
            for (int i = 0; i < brs.Length; i++) txt += "\r\n" + (i + 1).ToString() + " " + brs[i].Shape.DisplayName()[0].ToString() + " " + ToStringConverter_RectangleF(brs[i].Frame, pix.Id.SI.Format) + "  □=" + brsSum[i].ToString(UnitId.Pixel.SI.Format);
            txt += "\r\n" + length.Standard.ShortName + ", " + area.Standard.ShortName + ":";
            // The same frames again in length units, with each pixel area converted through square
            // inches as in the image dimensions.
            for (int i = 0; i < brs.Length; i++) txt += "\r\n" + (i + 1).ToString() + " " + brs[i].Shape.DisplayName()[0].ToString() + " " + ToStringConverter_RectangleF(brs[i].Frame.ToLength(ii.Resolution), length.Standard) + "  □=" + area.Standard.FromSI(area["in²"].ToSI(brsSum[i] / (ii.Resolution.X * ii.Resolution.Y))).ToString(area.Format);
          }
          else txt += "\r\nFrames:  Not available";
          txt += "\r\n";
          // Fiducials
          if (fids.IsNotNullOrEmpty())
          {
            txt += "\r\nFiducials:";
            txt += "\r\n# (X=middle, Y=center) (W=width, H=height)  □=Area  Type";
            txt += "\r\npix:";
            // The size and area columns are left out for a fiducial whose envelope size is not
            // regular and non-empty; the point and type are always printed.
            for (int i = 0; i < fids.Length; i++) txt += "\r\n" + (i + 1).ToString() + " " +
              ToStringConverter_PointF(fids[i].Point, pix.Id.SI.Format) + "  " +
              (fids[i].RegionEnvelope.Size.IsRegularAndNonEmpty() ? ToStringConverter_SizeF(fids[i].RegionEnvelope.Size, pix.Id.SI.Format) + "  □=" + (fids[i].RegionEnvelope.Size.Area()).ToString(UnitId.Pixel.SI.Format) + "  " : string.Empty) +
              fids[i].PointType.DisplayName();
            txt += "\r\n" + length.Standard.ShortName + ", " + area.Standard.ShortName + ":";
            for (int i = 0; i < fids.Length; i++) txt += "\r\n" + (i + 1).ToString() + " " +
              ToStringConverter_PointF(fids[i].Point.ToLength(ii.Resolution), length.Standard) + "  " +
              (fids[i].RegionEnvelope.Size.IsRegularAndNonEmpty() ? ToStringConverter_SizeF(fids[i].RegionEnvelope.ToLength(ii.Resolution).Size, length.Standard) + "  □=" + area.Standard.FromSI(area["in²"].ToSI(fids[i].RegionEnvelope.Size.Area() / (ii.Resolution.X * ii.Resolution.Y))).ToString(area.Format) + "  " : string.Empty) +
              fids[i].PointType.DisplayName();
          }
          else txt += "\r\nFiducials:  Not available";
          txt += "\r\n";
          // registration template
          if (rt != null)
          {
            RegistrationFiducialPattern fp = rt.RegistrationFiducialPattern;
            txt += "\r\nRegistration template: '" + rt.Name + "'";
            // The template's reference area is printed both in pixels and in the length standard,
            // from its own stored pixel and metre rectangles.
            txt += "\r\nDefinition area: " + ImageToolBase.ToStringConverter_Rectangle(rt.RegionTemplateReference_pix, pix.Format) + " " + pix.Standard.ShortName + " = " + ToStringConverter_RectangleF(rt.RegionTemplateReference_m, length.Standard) + " " + length.Standard.ShortName;
            txt += "\r\nResolution: (X=" + Unit.UnitStringFromSI(rt.RegionTemplateReferenceResolution_dpi.X, dpi) + ", Y=" + Unit.UnitStringFromSI(rt.RegionTemplateReferenceResolution_dpi.Y, dpi) + ")";
            txt += "\r\nTemplates/Markers: " + rt.Templates.Length.ToString() + "/" + rt.Markers.Length.ToString();
            txt += "\r\nDetector: " + rt.BlobDetector.Name.CapitalizeFirst();
            txt += "\r\nScaling mode: " + rt.RegionTemplateAxisUnitMode.DisplayName().CapitalizeFirst();
            txt += "\r\nAlignments: " + rt.RegionTemplateContentAlignment.DisplayName();
            // All rotate and flip cases are joined with ", ".
            txt += "\r\nRotation, flipping: " + (~rt.RotateFlipCases).Convert(rftx => rftx.DisplayName().CapitalizeFirst()).Concat(", ");
            txt += "\r\nAssignment mode: " + rt.PatternAssignmentMode.DisplayName();
            txt += "\r\nFiducial pattern attached: " + (fp != null ? fp.ToString() : "N/A");
            txt += "\r\nOrigin:  " + rt.Origin;
          }
          else txt += "\r\nRegistration template:  Not available";
          // Display information
          bc_Panel.InvokeSmart(delegate (object s, EventArgs e)
          {
            // The delegate captures the finished string, so the text box and label are replaced
            // together. Scroll bars are then re-evaluated against the new text.
            tb_Info.Text = txt;
            bcl_Info.Text = txt_Label;
            //
            UpdateScrollbarVisibility();
          });
        }
        // Clear if neccessary
        else bc_Panel.InvokeSmart(delegate (object s, EventArgs e)
        {
          tb_Info.Text = string.Empty;
          bcl_Info.Text = "Image information - no data";
        });
      }
      catch (Exception e) { ExceptionRequest("BitmapManagedTool_BitmapInformation.UpdateData: Exception updating information list.", e); return; }
      finally
      {
        // Runs on success, on failure and on the early returns inside the try, so the layout is
        // never left suspended.
        tb_Info.ResumeLayout();
        UpdateDataActive = false;
      }
    }
    private bool UpdateDataActive = false;
    private void UpdateData(object s, EventArgs e) { UpdateData(); }

    // updates
    private void UpdateScrollbarVisibility()
    {
      try
      {
        // Scroll bars are evaluated only while the tab is in a tab control, selected and loaded;
        // otherwise they are removed. Both bars appear when each dimension would be too small once
        // the other bar is added. For example, with a client area of 200×100, text of 190×150 and
        // bars 17 wide, 200 < 207 and 100 < 167 give Both.
        if (tp_BitmapInfo.TabWinCtrl != null && tp_BitmapInfo.IsSelected && bc_Panel.Loaded)
        {
          // displays the size of text in the control
          Size sz = BaseControl.Graphics.MeasureString(tb_Info.Text, tb_Info.Font).ToSize();
          //
          if (tb_Info.ClientSize.Width < sz.Width + SystemInformation.VerticalScrollBarWidth && tb_Info.ClientSize.Height < sz.Height + SystemInformation.HorizontalScrollBarHeight) tb_Info.ScrollBars = ScrollBars.Both;
          else if (tb_Info.ClientSize.Width < sz.Width) tb_Info.ScrollBars = ScrollBars.Horizontal;
          else if (tb_Info.ClientSize.Height < sz.Height) tb_Info.ScrollBars = ScrollBars.Vertical;
          else tb_Info.ScrollBars = ScrollBars.None;
        }
        else tb_Info.ScrollBars = ScrollBars.None;
      }
      catch (Exception e) { ExceptionRequest("BitmapManagedTool_BitmapInformation.UpdateScrollbarVisibility: Exception adjusting scroll bars.", e); return; }
    }
    /// <summary>
    /// Adds the image's channel unit ids to the fixed list only for a non-empty image with valid
    /// ImageInfo, so the panel's unit menu can offer those units as well.
    /// </summary>
    private void UpdateUnitIdsWatched()
    {
      // Cloning needed because bc_Panel changes the Array content.
      IUnitId[] UnitIds = UnitIdsWatched.CloneSmart();
      if (BitmapManaged_.IsNotNullOrEmpty() && this.BitmapManaged.ImageContext.ImageInfo.IsNotNullAndValid())
        UnitIds = UnitIds.AddIfNotExists(this.BitmapManaged.ImageContext.ImageInfo.UnitId.ToObjectArray());
      //
      bc_Panel.UnitsWatched = UnitIds;
    }

    /// <summary>
    /// All three conditions must hold for UpdateData to build the report.
    /// </summary>
    private bool PanelUpdateActive { get { return tp_BitmapInfo.IsSelected && ClientControl_ != null && BitmapManaged_.IsNotNullOrEmpty(); } }
    /// <summary>
    /// Sizes the button array to one button width per control in a single row; for example, two
    /// controls with 24-px buttons give a 48-px width. bcl_Info fills the whole panel client area.
    /// </summary>
    private void bc_Panel_UpdateControl()
    {
      // size and location of client area of bcl_Info
      Rectangle cr = bc_Panel.ClientRectangle;
      // Button takes place below client area.
      Size buttonSize = ImageToolBase.ComboBoxIconSize.ToSize().Inflate(ButtonImagePadding);
      ca_Buttons.Size = new Size(buttonSize.Width * ca_Buttons.ClientControls.Length, buttonSize.Height);
      bcl_Info.Size = cr.Size; bcl_Info.Location = new Point(0, 0);
      //
      UpdateScrollbarVisibility();
    }
    private void bc_Panel_UpdateControl(object s, EventArgs e) { bc_Panel_UpdateControl(); }
    /// <summary>
    /// Rebuilds the menu on every opening, so it always reflects the current units. Stray
    /// separators are removed, and an empty menu is cancelled.
    /// </summary>
    private void tb_Info_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
    {
      ToolStripItemCollection items = (sender as ContextMenuStrip).Items; items.Clear();
      bc_Panel.AddMenuItems_UnitsWatched(items);
      DrawingFormsExtensions.SeparatorAdd(items);
      bc_Panel.AddMenuItems_UnitsWatchedFormat(items);
      items.SeparatorRemoveAllOdds();
      e.Cancel = items.Count == 0;
    }
    /// <summary>
    /// Fills the menu only when the right-click lands on the tab header itself; elsewhere the menu
    /// is left as it is.
    /// </summary>
    private void tp_BitmapInfo_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
    {
      // check if test is on tab
      if (!tp_BitmapInfo.TabItemHitTest(tp_BitmapInfo.TabWinCtrl.PointToClient(Control.MousePosition))) return;
      //
      ToolStripItemCollection items = (sender as ContextMenuStrip).Items; items.Clear();
      bc_Panel.AddMenuItems_UnitsWatched(items);
      e.Cancel = items.Count == 0;
    }
    //
    static Padding ButtonImagePadding = new Padding(4);
    private static Point ContextMenuStripOffset = new Point(2, 2);

    #endregion Helper

    #region Pixel Statistics Tool - Tool Strip and Events

    /// <summary>SECURITY: Clone before assigning these references to VCBCToolStripButton.</summary>
    public ToolStripButtonOnOff ToolStripBarItem_PixelStatistics(IconSize ImageSize)
    {
      // Creates the button once, unchecked, and invalidates the data. Later calls only refresh its
      // two icons at the requested size. Toggling the button drives the tab page list through
      // boo_ToolStrip_CheckedChanged.
      if (boo_ToolStrip == null)
      {
        boo_ToolStrip = new ToolStripButtonOnOff(null, null);
        boo_ToolStrip.Checked = false;
        boo_ToolStrip.CheckedChanged += boo_ToolStrip_CheckedChanged;
        InvalidateData();
      }
      boo_ToolStrip.Images(Resources.Icons.PreDef.InfoRed.ToBitmap(ImageSize), Resources.Icons.PreDef.InfoBlue.ToBitmap(ImageSize));
      //
      return boo_ToolStrip;
    }

    /// <summary>
    /// Mouse-ups are ignored while the base class reports Lock or Hide.
    /// </summary>
    private void ClientControl_MouseUp(object sender, MouseEventArgs e)
    {
      if (Lock || Hide) return;
      //
      InvalidateData();
    }
    private void tb_Info_SizeChanged(object sender, EventArgs e) { UpdateScrollbarVisibility(); }
    /// <summary>
    /// Publishes the changed tab page list first, so the page exists before it is selected.
    /// </summary>
    private void boo_ToolStrip_CheckedChanged(object sender, EventArgs e)
    {
      UpdateTabPages();
      if (boo_ToolStrip.Checked) tp_BitmapInfo.Select();
    }
    private void BitmapManaged_BitmapChanged(object sender, EventArgs args)
    {
      UpdateUnitIdsWatched();
      InvalidateData();
    }
    private void BitmapManaged_ImageContextChanged(object sender, EventArgs e)
    {
      UpdateUnitIdsWatched();
      InvalidateData();
    }
    private void Frames_FrameChanged(object sender, EventArgs args) { InvalidateData(); }
    private void Frames_ShapeChanged(object sender, EventArgs args) { InvalidateData(); }
    private void Frames_FrameSelectedChanged(object sender, EventArgs e) { InvalidateData(); }
    /// <summary>
    /// Selecting the tab resumes updates and leaving it pauses them.
    /// </summary>
    private void tp_BitmapInfo_IsSelectedChanged(object sender, EventArgs e) { Pause = !tp_BitmapInfo.IsSelected; }
    private void es_Update_ValidationEvent(object sender, EventArgs e) { UpdateData(); }
    private void bc_Panel_UnitsWatchedStandardChanged(object sender, EventArgs e) { InvalidateData(); }
    /// <summary>
    /// The dialog is a shared static instance, so it works on a clone of ImageInfo. Apply and OK
    /// both write a new clone back. The handlers are removed in finally so they do not pile up on
    /// the shared dialog or act on this tool after it closes.
    /// </summary>
    private void bt_ImageInfoEdit_Click(object sender, EventArgs e)
    {
      ImageInfoDialog dlg = ImageInfoDialog();
      dlg.ImageInfo = this.BitmapManaged.ImageContext.ImageInfo.CloneSmart();
      //
      EventHandler act = delegate (object ss, EventArgs ee)
      {
        // Cloning again keeps the image's ImageInfo separate from the instance the dialog keeps
        // editing.
        this.BitmapManaged.ImageContext.ImageInfo = dlg.ImageInfo.CloneSmart();
        // Calls UpdateData directly rather than invalidating, so the report refreshes at once,
        // still subject to PanelUpdateActive.
        UpdateData();
      };
      dlg.InputWinCtrl.ButtonApply_Visisble = true;
      dlg.InputWinCtrl.ButtonApply_Click += act;
      dlg.InputWinCtrl.ButtonOK_Click += act;
      dlg.ImageInfoWinCtrl.UnitIdAvailable = BitmapManagedImageInfoUnitIdAvailable;
      dlg.Text = "'" + this.BitmapManaged.Name + "' image info";
      dlg.CopyFrom(bc_Panel);
      //
      try { dlg.ShowDialog(); }
      finally
      {
        dlg.InputWinCtrl.ButtonApply_Click -= act;
        dlg.InputWinCtrl.ButtonOK_Click -= act;
      }
    }
    /// <summary>
    /// Reports a status message, then only invalidates; the report follows on the next validation.
    /// </summary>
    private void bt_Update_Click(object sender, EventArgs e)
    {
      ProgressStatusRequest("Image information updated.");
      InvalidateData();
    }
    //
    private void BitmapManaged_FiducialsChanged(object sender, EventArgs e) { InvalidateData(); }

    #endregion
    #region Non-UI

    /// <summary>
    /// A null frame gives an empty string; otherwise the result is the shape name followed by the
    /// rectangle text.
    /// </summary>
    public static string ToStringConverter_BitmapRegionSelector(BitmapRegionSelector Frame)
    {
      if (Frame == null) return string.Empty;
      else return Frame.Shape.DisplayName() + " " + ImageToolBase.ToStringConverter_Rectangle(Frame.Frame);
    }

    private static string ToStringConverter_PointF(PointF ptF, IUnit Unit) { return ToStringConverter_PointF(ptF, Unit.Standard); }
    /// <summary>
    /// Takes SI values and converts each coordinate to the cast's unit before formatting with its
    /// format. The size and rectangle overloads below follow the same pattern.
    /// </summary>
    private static string ToStringConverter_PointF(PointF ptF, IUnitCast UnitCast)
    {
      ptF = new PointF(UnitCast.FromSI(ptF.X).ToFloat(), UnitCast.FromSI(ptF.Y).ToFloat());
      return ToStringConverter_PointF(ptF, UnitCast.Format);
    }
    private static string ToStringConverter_PointF(PointF ptF, string NumberFormat) { return "(X=" + ptF.X.ToString(NumberFormat) + ", Y=" + ptF.Y.ToString(NumberFormat) + ")"; }
    private static string ToStringConverter_SizeF(SizeF szF, IUnit Unit) { return ToStringConverter_SizeF(szF, Unit.Standard); }
    private static string ToStringConverter_SizeF(SizeF szF, IUnitCast UnitCast)
    {
      szF = new SizeF(UnitCast.FromSI(szF.Width).ToFloat(), UnitCast.FromSI(szF.Height).ToFloat());
      return ToStringConverter_SizeF(szF, UnitCast.Format);
    }
    private static string ToStringConverter_SizeF(SizeF szF, string NumberFormat) { return "(W=" + szF.Width.ToString(NumberFormat) + ", H=" + szF.Height.ToString(NumberFormat) + ")"; }
    private static string ToStringConverter_RectangleF(RectangleF recF, IUnit Unit) { return ToStringConverter_RectangleF(recF, Unit.Standard); }
    private static string ToStringConverter_RectangleF(RectangleF recF, IUnitCast UnitCast)
    {
      recF = new RectangleF(UnitCast.FromSI(recF.X).ToFloat(), UnitCast.FromSI(recF.Y).ToFloat(), UnitCast.FromSI(recF.Width).ToFloat(), UnitCast.FromSI(recF.Height).ToFloat());
      return ToStringConverter_RectangleF(recF, UnitCast.Format);
    }
    /// <summary>
    /// The rectangle is printed as its top-left point followed by the size text, both in the same
    /// number format.
    /// </summary>
    private static string ToStringConverter_RectangleF(RectangleF recF, string NumberFormat) { return "(X=" + recF.Left.ToString(NumberFormat) + ", Y=" + recF.Top.ToString(NumberFormat) + ") " + ToStringConverter_SizeF(recF.Size, NumberFormat); }

    /// <summary>Convert ColorChannel range values with corresponding unit.</summary>
    /// <param name="ImageInfo">Must not be null, member range, UnitId must be valid.</param>
    /// <param name="UnitSystem">Standard is used for conversion, if no standard is assigned, a conversion is not done.</param>
    public static string ToStringConvert_ColorChannelRange(ColorChannel ColorChannel, ImageInfo ImageInfo, IUnitSystem UnitSystem)
    {
      // Returns "N/A" when the range or unit table is missing, or when the entry for this channel
      // is missing. Otherwise the range is printed in the unit system's standard for that
      // channel's unit id.
      string ret = "Channel range '" + ColorChannel.DisplayName() + "':  ";
      if (ImageInfo.Range != null && ImageInfo.UnitId != null)
      {
        if (ImageInfo.Range[ColorChannel] != null && ImageInfo.UnitId[ColorChannel] != null)
        {
          return ret + ImageInfo.Range[ColorChannel].ToString(UnitSystem[ImageInfo.UnitId[ColorChannel]].Standard);
        }
      }
      return ret + "N/A";
    }

    #endregion

    #region Static

    /// <summary>
    /// Creates the dialog once per process, centres it on the active form, and wires the reset
    /// action. Every call then restores the same settings, because the instance is shared by all
    /// tools.
    /// </summary>
    public static ImageInfoDialog ImageInfoDialog()
    {
      if (ImageInfoDialog_ == null)
      {
        ImageInfoDialog_ = new ImageInfoDialog();
        ImageInfoDialog_.InputWinCtrl.ButtonReset_Visisble = true;
        ImageInfoDialog_.InputWinCtrl.ButtonReset_Click += (ss, ee) => ImageInfoDialog_.ImageInfoWinCtrl.Reset();
        ImageInfoDialog_.CenterToForm(Form.ActiveForm);
      }
      ImageInfoDialog_.ImageInfoWinCtrl.ResolutionReadOnly = true;
      ImageInfoDialog_.InputWinCtrl.ButtonReset_Visisble = false;
      ImageInfoDialog_.InputWinCtrl.ButtonApply_Visisble = true;
      ImageInfoDialog_.ButtonAutoEnable = true;
      ImageInfoDialog_.Text = "Image information";
      return ImageInfoDialog_;
    }
    private static ImageInfoDialog ImageInfoDialog_;

    /// <summary>
    /// Returns a new array on each read, so callers can change their copy without affecting others.
    /// </summary>
    private static IUnitId[] UnitIdsWatched { get { return new IUnitId[] { UnitId.Length, UnitId.Area, UnitId.Pixel, UnitId.Resolution, UnitId.Information }; } }

    #endregion Static

    private const int UpdateValidationPeriod_ms = 250; // ValidationPeriod for updating data is just below avarage human reaction time.
    private const string nl = "\r\n";
    private TextBox tb_Info;
    private BaseControlLabelled bcl_Info;
    private ButtonWinCtrl bt_ImageInfoEdit, bt_Update;
    private ControlArrayWinCtrl ca_Buttons;
    private BaseControl bc_Panel;
    private TabPageWinCtrl tp_BitmapInfo;
    private Control ClientControl_;
    private TabPageWinCtrl[] TabPages_;
    private ToolStripButtonOnOff boo_ToolStrip;
    private BitmapManaged BitmapManaged_;
    /// <summary>
    /// Starts empty so the Frames getter and the connect and disconnect loops never see null.
    /// </summary>
    private BitmapRegionSelector[] Frames_ = new BitmapRegionSelector[] { };
    private EventSynchronizer es_Update;
    /// <summary>
    /// Serializes the BitmapManaged and Frames setters.
    /// </summary>
    private object DataLock = new object();
    /// <summary>
    /// Reentrancy flags for the BitmapManaged and Frames setters; each is reset in its setter's
    /// finally.
    /// </summary>
    private bool BitmapManaged_Active = false;
    private bool Frames_Active = false;
    private bool disposed = false;
  }
}
