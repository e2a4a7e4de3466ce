/*
 * A tool for the image editor that shows a bitmap as a 3D surface on its own tab page, using
 * either the whole bitmap or the area of one overlay frame, picked in a combo box under the chart.
 * Assigning BitmapManaged, Frames or ClientControl rewires event handlers. Changes to the bitmap,
 * to the frames (only in frame mode) or to the combo selection invalidate an EventSynchronizer.
 * The synchronizer's validation event runs UpdateChart, which builds a full copy or a cropped copy
 * and hands it to the chart control through InvokeSmart. The synchronizer's Enabled state follows
 * the tab page's selection, and "Active" flags stop each update path from re-entering itself.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
  {
  /// <summary>Implements the tool for displaying a 3D surface of a bitmap in the image editor.
  /// This class is <see cref="IImageTool"/>compliant.</summary> 
  [System.ComponentModel.DisplayName("Image 3D surface")]
  [DisplayIconName("Surface3D")]
  [System.ComponentModel.Description("Displays 3D surface of the image.")]
  public class BitmapManagedTool_Surface3D: BitmapManagedToolBase, IImageToolWithTabPage, IDisposable, IAxisUnitMode
    {
    #region Types

    /// <summary>
    /// UpdateBitmapSelector adds only FullFrame and SelectedFirstOrFullFrame to the combo box, in
    /// that order, so ToolFrame is never offered; the fallback at the end of UpdateBitmapSelector
    /// depends on the enum values matching that item order.
    /// </summary>
    public enum DataSource { FullFrame, SelectedFirstOrFullFrame, ToolFrame }

    #endregion //Types

    #region Constants, Enums and Types

    private static Padding ButtonImagePadding = new Padding(4);
    /// <summary>
    /// Applied to the selector combo box in the constructor.
    /// </summary>
    private static Padding ComboBoxImagePadding = new Padding(2);
    private static System.Drawing.Point ContextMenuStripOffset = new System.Drawing.Point(2, 2);
    /// <summary>
    /// The read-only ChartColorTranslationsDefault below builds a new translation object from this
    /// channel on every access, so changing this field changes what later calls return.
    /// </summary>
    public static ColorChannel ChartColorChannelDefault = ColorChannel.R;
    /// <summary>ColorChannel default value for BitmapColorTranslation</summary>
    public static BitmapColorTranslation ChartColorTranslationsDefault
      => new BitmapColorTranslationFromColorChannel(ChartColorChannelDefault);

    #endregion //Constants, Enums and Types

    /// <summary>
    /// FrameSelectedIndex returns this when no frame allows dragging; UpdateChart then clamps it to
    /// 0 and uses the first frame.
    /// </summary>
    public const int FrameSelectedIndex_None = -1;

    #region Attributes

    // Chart
    private BitmapSurface3DWinCtrl bs3d_Chart;
    private ComboBoxImageWinCtrl cb_BitmapSelector;
    private BaseControlLabelled bcl_BitmapSelector;

    /// <summary>
    /// Holds the chart with the selector beneath it; it is the tab page's client and is added as an
    /// associated control of ClientControl when that is a BaseControl.
    /// </summary>
    private BaseControl bc_Panel;
    private System.Windows.Forms.Control ClientControl_;

    /// <summary>Array of parameter sets to show.</summary>
    private TabPageWinCtrl[] TabPages_;
    /// <summary>Event arguments for TabPagesChanged.</summary>
    private Basics.EventArgsWithObjReplacement<TabPageWinCtrl[]> TabPagesEventArgs = new Basics.EventArgsWithObjReplacement<TabPageWinCtrl[]>();
    private TabPageWinCtrl tp_Surface3D;

    /// <summary>Source for the bitmap.</summary>
    private BitmapManaged BitmapManaged_;

    /// <summary>Synchronizer for delayed chart updates.</summary>
    private EventSynchronizer es_Update;
    /// <summary>Validation period of the update synchronizer in milliseconds.</summary>
    private int Update_ValidationPeriod_ms = 234;

    #endregion //Attributes

    #region Construction and Destruction

    /// <summary>
    /// The event handlers are attached before the first Invalidate and UpdateBitmapSelector.
    /// Because UpdateBitmapSelector sets SelectedIndex while its Active flag is true, the selection
    /// handler does not invalidate a second time.
    /// </summary>
    public BitmapManagedTool_Surface3D()
      {

      // Create Global Members
      bs3d_Chart = new BitmapSurface3DWinCtrl();

      // Chart
      bs3d_Chart.ButtonBarVisible = true;

      cb_BitmapSelector = new ComboBoxImageWinCtrl();
      cb_BitmapSelector.ImagePadding = ComboBoxImagePadding;
      cb_BitmapSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      bcl_BitmapSelector = new BaseControlLabelled(cb_BitmapSelector);
      bcl_BitmapSelector.SizeAutoAdapt = true;
      bcl_BitmapSelector.Text = "image region";

      // Create controls, events and members
      bc_Panel = new BaseControl();
      bc_Panel.Controls_Add(bs3d_Chart);
      bc_Panel.Controls_Add(bcl_BitmapSelector);

      tp_Surface3D = new TabPageWinCtrl();
      tp_Surface3D.ClientControl = bc_Panel;

      es_Update = new EventSynchronizer();
      // Invalidating therefore does not turn the synchronizer on by itself;
      // tp_Surface3D_IsSelectedChanged sets Enabled from the tab selection.
      es_Update.EnableOnInvalidation = false;
      es_Update.ValidationPeriod_ms = Update_ValidationPeriod_ms;
      es_Update.ValidationEvent += this.es_Update_ValidationEvent;
      base.ExceptionInvoker_Add(es_Update);


      tp_Surface3D.IsSelectedChanged += new EventHandler(tp_Surface3D_IsSelectedChanged);
      bc_Panel.SizeChanged += this.bc_Panel_UpdateControl;
      cb_BitmapSelector.SelectedIndexChanged += cb_BitmapSelector_SelectedIndexChanged;

      es_Update.Invalidate();
      UpdateBitmapSelector();
      }

    /// <summary>Destructs this instance.</summary>
    ~BitmapManagedTool_Surface3D()
      {
      ((IDisposable)this).Dispose();
      }

    #region IRecurSerializable

    /// <summary>
    /// Only the chart's state is stored, under the key prefix plus "_0" (prefix "Tool" gives
    /// "Tool_0"); the data source chosen in the selector is not saved. SetObjectData must build the
    /// same key.
    /// </summary>
    public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
      {
      prefix += "_";
      bs3d_Chart.GetObjectData(prefix + (0).ToString(), info, context);
      }

    public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
      {
      prefix += "_";

      bs3d_Chart.SetObjectData(prefix + (0).ToString(), info, context);
      }

    #endregion //IRecurSerializable

    #endregion //Construction and Destruction


    #region ACCESSORS

    #region IBitmapManagedTool

    /// <summary>True while the bitmap is being assigned.</summary>
    private bool BitmapManaged_Active = false;

    public override BitmapManaged BitmapManaged
      {
      get { return BitmapManaged_; }
      // The lock serializes assignment with the frames setter. Because C# locks are re-entrant on
      // the same thread, BitmapManaged_Active is what stops a nested assignment, for example one
      // started from a BitmapManagedChanged handler, which then returns without effect.
      set
        {
        lock (DataLock)
          {
          if (BitmapManaged_Active)
            return;
          try
            {
            BitmapManaged_Active = true;
            // Unsubscribing from the old bitmap first stops its later events from invalidating
            // this tool.
            BitmapManagedDisconnectEvents();

            BitmapManaged_ = value;

            BitmapManagedConnectEvents();

            if (BitmapManaged_ == null)
              ClearAll();
            else
              BitmapManaged_BitmapChanged(BitmapManaged_, EventArgs.Empty);

            if (BitmapManagedChanged != null)
              BitmapManagedChanged(this, EventArgs.Empty);
            }
          catch (Exception exc)
            {
            // Errors are reported rather than rethrown; if the failure comes before the event,
            // BitmapManagedChanged is not raised.
            ExceptionRequest("BitmapManagedTool_Surface3D.BitmapManaged_set: Exception assigning bitmap.", exc);
            }
          finally
            {
            BitmapManaged_Active = false;
            }
          }
        }
      }
    public override event EventHandler BitmapManagedChanged;

    /// <summary>Rectangles overlaying the image.</summary>
    private BitmapRegionSelector[] Frames_ = new BitmapRegionSelector[0];
    /// <summary>Object common lock for everything that must not be updated asynchronously.</summary>
    private object DataLock = new object();
    /// <summary>True while the frames are being assigned.</summary>
    private bool Frames_Active = false;
    /// <summary>Rectangles overlaying the image.</summary>
    public override ArrayReadOnlyScalar<BitmapRegionSelector> Frames
      {
      get { return (ArrayReadOnlyScalar<BitmapRegionSelector>)Frames_; }
      // A null value is stored as an empty array. The `~` operator turns the read-only wrapper
      // into the array type held in Frames_, and the getter casts back the other way.
      // FramesChanged is raised outside the lock.
      set
        {
        try
          {
          lock (DataLock)
            {
            if (Frames_Active)
              return;
            Frames_Active = true;
            if (value == null)
              value = (ArrayReadOnlyScalar<BitmapRegionSelector>)new BitmapRegionSelector[0];
            FramesDisconnectEvents();
            Frames_ = ~value;
            FramesConnectEvents();
            
            // Goes through the shared change handler, so the chart is rebuilt only when the
            // selector is in frame mode.
            Frames_SomethingChanged(this, EventArgs.Empty);
            }
          if (FramesChanged != null)
            FramesChanged(this, EventArgs.Empty);
          }
        catch (Exception exc)
          {
          ExceptionRequest("BitmapManagedTool_Surface3D.set_Frames: Exception assigning frames.", exc);
          }
        finally
          {
          Frames_Active = false;
          }
        }
      }
    public override event EventHandler FramesChanged;
    #endregion //IBitmapManagedTool

    #region IImageTool

    /// <summary>The control to show and manipulate.</summary>
    public override System.Windows.Forms.Control ClientControl
      {
      get { return ClientControl_; }
      // Not guarded by DataLock. The old control loses the MouseMove handler and the panel
      // association before the new control gets them. A null control clears the chart.
      set
        {
        ClientControlDisconnectEvents();

        ClientControl_ = value;

        ClientControlConnectEvents();

        es_Update.Invalidate();

        if (ClientControl_ == null)
          ClearAll();

        if (ClientControlChanged != null)
          ClientControlChanged(this, EventArgs.Empty);
        }
      }
    public override event EventHandler ClientControlChanged;

    #endregion //IImageTool

    #region IImageToolWithTabPage

    /// <summary>Array of parameter sets to show.</summary>

    public TabPageWinCtrl[] TabPages(IconSize ImageSize)
      {
      if (TabPages_ == null || tp_Surface3D == null)
        UpdateTabPages();

      tp_Surface3D.Image = DrawingFormsExtensions.ToBitmap(Resources.Icons.PreDef.Surface3D, ImageSize);

      return TabPages_;
      }

    /// <summary>Event is invoked whenever the entire array of TabPages is replaced by a new or other instance. It is NOT invoked whenever TabPages or TabPage are modified. Refer to the events of TabPage itself for that case.</summary>
    public event EventHandlerWithObjReplacement<TabPageWinCtrl[]> TabPagesChanged;

    #endregion //IImageToolWithTabPage

    #region IDisposable

    private bool disposed = false;

    /// <summary>
    /// Running it a second time does nothing. Once the synchronizer is disposed, es_Update is null,
    /// and the finalizer calls this method too.
    /// </summary>
    void IDisposable.Dispose()
      {
      if (disposed)
        return;
      disposed = true;
      BitmapManagedDisconnectEvents();
      FramesDisconnectEvents();
      if (es_Update != null)
        {
        es_Update.Enabled = false;
        es_Update.Dispose();
        es_Update = null;
        }
      GC.SuppressFinalize(this);
      }

    #endregion //IDisposable

    #region IAxisUnitMode

    /// <summary>
    /// Passes through to the chart control. The event accessors below attach subscribers to the
    /// chart's own event, so they are notified by the chart directly.
    /// </summary>
    public AxisUnitModes AxisUnitMode
      {
      get { return bs3d_Chart.AxisUnitMode; }
      set { bs3d_Chart.AxisUnitMode = value; }
      }
    public event EventHandler AxisUnitModeChanged { add { bs3d_Chart.AxisUnitModeChanged += value; } remove { bs3d_Chart.AxisUnitModeChanged -= value; } }

    #endregion //IAxisUnitMode

    #region Own

    public BitmapSurface3DWinCtrl BitmapSurface3DWinCtrl
      {
      get { return bs3d_Chart; }
      }

    /// <summary>
    /// Must run before BitmapManaged_ is replaced, otherwise the handlers stay attached to the old
    /// bitmap.
    /// </summary>
    private void BitmapManagedDisconnectEvents()
      {
      if (BitmapManaged_ != null)
        {
        BitmapManaged_.BitmapChanged -= BitmapManaged_BitmapChanged;
        BitmapManaged_.ImageContextChanged -= BitmapManaged_BitmapChanged;
        }
      }

    private void BitmapManagedConnectEvents()
      {
      if (BitmapManaged_ != null)
        {
        // Image-context changes use the same handler, so they trigger a rebuild just as pixel
        // changes do.
        BitmapManaged_.BitmapChanged += BitmapManaged_BitmapChanged;
        BitmapManaged_.ImageContextChanged += BitmapManaged_BitmapChanged;
        }
      }

    private void ClientControlDisconnectEvents()
      {
      var SelectedControl = ClientControl;
      if (SelectedControl != null)
        {
        SelectedControl.MouseMove -= ClientControl_MouseMove;

        if (SelectedControl is BaseControl)
          {
          var ParentControl = SelectedControl as BaseControl;
          ParentControl.ControlsAssociated_Remove(bc_Panel);
          }
        }
      }

    private void ClientControlConnectEvents()
      {
      var SelectedControl = ClientControl;
      if (SelectedControl != null)
        {
        SelectedControl.MouseMove += ClientControl_MouseMove;

        if (SelectedControl is BaseControl)
          {
          var ParentControl = SelectedControl as BaseControl;
          ParentControl.ControlsAssociated_Add(bc_Panel);
          }
        }
      }

    /// <summary>
    /// Always paired with FramesConnectEvents around the replacement of Frames_, so each frame has
    /// one subscription at most.
    /// </summary>
    private void FramesDisconnectEvents()
      {
      if (Frames_ != null)
        for (int i = 0; i < Frames_.Length; i++)
          {
          Frames_[i].FrameChanged -= Frames_SomethingChanged;
          Frames_[i].ShapeChanged -= Frames_SomethingChanged;
          Frames_[i].FrameDraggingAllowedChanged -= Frames_SomethingChanged;
          }
      }

    private void FramesConnectEvents()
      {
      if (Frames_ != null)
        for (int i = 0; i < Frames_.Length; i++)
          {
          Frames_[i].FrameChanged += Frames_SomethingChanged;
          Frames_[i].ShapeChanged += Frames_SomethingChanged;
          // Dragging permission matters because FrameSelectedIndex picks the first frame that
          // allows dragging.
          Frames_[i].FrameDraggingAllowedChanged += Frames_SomethingChanged;
          }
      }

    #region Frames

    /// <summary>
    /// Example: frames whose FrameDraggingAllowed values are [false, true, true] give 1; if all are
    /// false the result is -1.
    /// </summary>
    public int FrameSelectedIndex
      {
      get
        {
        var Frames = ~this.Frames;
        for (int i = 0; i < Frames.Length; i++)
          if (Frames[i].FrameDraggingAllowed)
            return i;
        return FrameSelectedIndex_None;
        }
      }

    #endregion //Frames

    /// <summary>
    /// Maps the selected item's text back to the enum member with the same DisplayName. First
    /// throws if no member matches. With no selection the result is (DataSource)(-1), which equals
    /// no named member, so frame-mode checks fail.
    /// </summary>
    private DataSource cb_BitmapSelector_SelectedDataSource
      {
      get
        {
        int iSelectedDataSource = cb_BitmapSelector.SelectedIndex;
        if (iSelectedDataSource >= 0)
          {
          var SelectedDataSourceName = cb_BitmapSelector.Items[iSelectedDataSource].ToString();
          return ((DataSource[])Enum.GetValues(typeof(DataSource))).First(dsx => dsx.DisplayName() == SelectedDataSourceName);
          }
        else
          return (DataSource)(-1);
        }
      set
        {
        // Undefined values, and defined values with no matching item (ToolFrame), leave the
        // selection unchanged.
        if (Enum.IsDefined(typeof(DataSource), value))
          {
          var DataSourceName = value.DisplayName();
          int iSelectedDataSource = cb_BitmapSelector.Items.ToArray<StringWithObject<Image>>().IndexOfFirst(swox => swox.ToString() == DataSourceName);
          if (iSelectedDataSource >= 0)
            cb_BitmapSelector.SelectedIndex = iSelectedDataSource;
          }
        }
      }

    #endregion //OWN

    #endregion //Accessors


    #region METHODS

    #region Update

    private void UpdateTabPages()
      {
      tp_Surface3D.Text = "Surface";
      tp_Surface3D.ToolTipText = ClassExtensions.Description(GetType());

      // NotifyTabPagesChanged
      TabPagesEventArgs.OldData = TabPages_;
      // The shared event-args object carries the old and new arrays only while the event is being
      // raised, and is cleared afterwards so it keeps no references.
      TabPages_ = new TabPageWinCtrl[] { tp_Surface3D };
      TabPagesEventArgs.NewData = TabPages_;

      if (TabPagesChanged != null)
        TabPagesChanged(this, TabPagesEventArgs);

      TabPagesEventArgs.OldData = null;
      TabPagesEventArgs.NewData = null;
      }

    private void BitmapColorTranslations_AssignFromCurrentSettings()
      {
      }
    private void ClearChart()
      {
      bs3d_Chart.BitmapManaged = null;
      }
    /// <summary>
    /// Used when the bitmap or the client control is removed; ClearChart is used when the bitmap is
    /// empty.
    /// </summary>
    private void ClearAll()
      {
      bs3d_Chart.BitmapManaged = null;
      }
    private bool UpdateChartActive = false;
    /// <summary>
    /// Runs from the synchronizer's validation event. The chart is assigned through InvokeSmart so
    /// that the control is updated on its own thread. The Active flag drops nested calls instead of
    /// queuing them.
    /// </summary>
    private void UpdateChart()
      {
      if (UpdateChartActive)
        return;
      try
        {
        UpdateChartActive = true;
        if (this.BitmapManaged.IsNotNullOrEmpty())
          {
          BitmapManaged bm_Chart = null;

          // Frame mode with at least one frame crops to the selected frame; otherwise, including
          // frame mode with no frames, the whole bitmap is cloned.
          if (cb_BitmapSelector_SelectedDataSource == DataSource.SelectedFirstOrFullFrame && Frames.Length > 0)
            {
            // The source bitmap's AccessLock keeps the frame rectangle, the 64-bit pixel read and
            // the context consistent with each other while the crop is built.
            lock (this.BitmapManaged.AccessLock)
              {
              int iSelectedFrame = Math.Max(FrameSelectedIndex, 0);
              // The frame rectangle is normalized and restricted to the bitmap's own rectangle
              // before any pixels are read.
              var recFrame = Frames[iSelectedFrame].Frame.ToRectangle().Normalize().Restrict(this.BitmapManaged.Size.ToRectangle());
              var Bitmap64_Selected = this.BitmapManaged.Bitmap64Get(recFrame);
              bm_Chart = BasicsWinCtrl.BitmapManaged.New(recFrame.Size, this.BitmapManaged.Resolution);
              bm_Chart.ImageContext = new ImageContext(this.BitmapManaged.ImageContext, recFrame);
              bm_Chart.Bitmap64 = Bitmap64_Selected;
              bm_Chart.Name = this.BitmapManaged.Name;
              }
            }
          else
            bm_Chart = this.BitmapManaged.Clone() as BitmapManaged;
          // Copied in both branches so the chart uses the source bitmap's palette.
          bm_Chart.ImageContext.ImageInfo.Palette = this.BitmapManaged.ImageContext.ImageInfo.Palette;
          bs3d_Chart.InvokeSmart(new EventHandler((ss, ee) =>
          {
            bs3d_Chart.BitmapManaged = bm_Chart;
            bs3d_Chart.Label.Text = $"3D surface '{this.BitmapManaged.Name}'";
          }));
          }
        else
          ClearChart();
        }
      catch (Exception exc)
        {
        ExceptionRequest($"{GetType().Name}.UpdateChart: Exception updating 3D surface chart.", exc);
        }
      finally
        {
        UpdateChartActive = false;
        }
      }

    private bool UpdateBitmapSelectorActive = false;
    /// <summary>
    /// Rebuilds the items and keeps the current choice by matching display text. If nothing
    /// matches, as on the first call, index 1 is selected, which is SelectedFirstOrFullFrame, the
    /// second item added.
    /// </summary>
    private void UpdateBitmapSelector()
      {
      if (UpdateBitmapSelectorActive)
        return;
      try
        {
        UpdateBitmapSelectorActive = true;

        string SelectedDataSourceName = String.Empty;
        int iSelectedDataSource = cb_BitmapSelector.SelectedIndex;
        if (iSelectedDataSource >= 0)
          SelectedDataSourceName = cb_BitmapSelector.Items[iSelectedDataSource].ToString();

        var iconSize = ImageToolBase.ComboBoxIconSize;
        cb_BitmapSelector.Items.Clear();
        cb_BitmapSelector.Items.Add(new StringWithObject<Image>
          (DataSource.FullFrame.DisplayName(),
          ((DataSource.FullFrame.ToIcon()).ToBitmap(iconSize))));
        cb_BitmapSelector.Items.Add(new StringWithObject<Image>
          (DataSource.SelectedFirstOrFullFrame.DisplayName(),
          ((DataSource.SelectedFirstOrFullFrame.ToIcon()).ToBitmap(iconSize))));
        cb_BitmapSelector.DropDownWidthSetAllVisible();

        iSelectedDataSource = cb_BitmapSelector.Items.ToArray<StringWithObject<Image>>().IndexOfFirst(swox => swox.ToString() == SelectedDataSourceName);
        if (iSelectedDataSource < 0)
          iSelectedDataSource = (int)DataSource.SelectedFirstOrFullFrame;
        cb_BitmapSelector.SelectedIndex = iSelectedDataSource;
        }
      catch (Exception exc)
        {
        // The message names a histogram selector, but this method rebuilds the data-source combo
        // box of the 3D surface tool.
        ExceptionRequest("BitmapManagedTool_Surface3D.UpdateBitmapSelector: Exception updating histogram selector.", exc);
        }
      finally
        {
        UpdateBitmapSelectorActive = false;
        }
      }
    #endregion //Update

    #region Event Handling

    /// <summary>
    /// The selector spans the full width at the bottom of the panel, with a height equal to the
    /// combo box plus its label. The chart fills the space from the top down to the selector, less
    /// the tab strip's dY gap (5 when no tab control is set). Example: client height 300 and
    /// selector height 40 put the selector top at 260 and give the chart a height of 255.
    /// </summary>
    void bc_Panel_UpdateControl()
      {
      int dyTabStrip = 5;
      int dxTabStrip = 5;
      if (tp_Surface3D.TabWinCtrl != null)
        {
        dxTabStrip = tp_Surface3D.TabWinCtrl.dX;
        dyTabStrip = tp_Surface3D.TabWinCtrl.dY;
        }

      var ClientRectangle = bc_Panel.ClientRectangle;
      var padding = cb_BitmapSelector.ImagePadding;
      cb_BitmapSelector.ItemHeight = ImageToolBase.ComboBoxIconSize.ToInt();
      int XStart = ClientRectangle.Left;
      bcl_BitmapSelector.Size = new System.Drawing.Size(
        ClientRectangle.Right - XStart,
        cb_BitmapSelector.Height + bcl_BitmapSelector.LabelHeight(bcl_BitmapSelector.Text));
      bcl_BitmapSelector.Location = new System.Drawing.Point(
        ClientRectangle.Right - bcl_BitmapSelector.Width,
        ClientRectangle.Bottom - 1 * bcl_BitmapSelector.Height);
      int YStart = bcl_BitmapSelector.Top - dyTabStrip;
      bs3d_Chart.Size = new System.Drawing.Size(ClientRectangle.Right - XStart, YStart - ClientRectangle.Top);
      bs3d_Chart.Location = new System.Drawing.Point(ClientRectangle.Right - bs3d_Chart.Width, ClientRectangle.Top);
      }
    /// <summary>
    /// Matches the EventHandler signature for SizeChanged and InvokeSmart.
    /// </summary>
    void bc_Panel_UpdateControl(object s, EventArgs e)
      {
      bc_Panel_UpdateControl();
      }

    /// <summary>Handles the MouseMove event of the client control.</summary>
    private void ClientControl_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
      {
      }

    /// <summary>
    /// Only marks the chart as stale; the rebuild happens when the synchronizer validates, after
    /// its period of 234 ms.
    /// </summary>
    void BitmapManaged_BitmapChanged(object sender, EventArgs args)
      {
      es_Update.Invalidate();
      }

    /// <summary>
    /// In full-frame mode, frame edits do not affect the chart, so they are ignored.
    /// </summary>
    void Frames_SomethingChanged(object sender, EventArgs args)
      {
      try
        {
        switch (cb_BitmapSelector_SelectedDataSource)
          {
          case DataSource.SelectedFirstOrFullFrame:
            es_Update.Invalidate();
            break;
          }
        }
      catch (Exception exc)
        {
        ExceptionRequest("BitmapManagedTool_Surface3D.Frames_SomethingChanged: Exception changing frame envelope.", exc);
        }
      }

    private void es_Update_ValidationEvent(object sender, EventArgs e)
      {
      UpdateChart();
      }

    private void cb_BitmapSelector_SelectedIndexChanged(object sender, EventArgs e)
      {
      // Selection changes made by UpdateBitmapSelector itself are skipped; only changes made by
      // the user trigger a rebuild.
      if (!UpdateBitmapSelectorActive)
        es_Update.Invalidate();
      }

    private void tp_Surface3D_IsSelectedChanged(object sender, EventArgs e)
      {
      // While the tab is hidden the synchronizer is disabled, so chart rebuilds are held back;
      // selecting the tab enables it and recomputes the layout on the panel's thread.
      es_Update.Enabled = tp_Surface3D.IsSelected;
      if (tp_Surface3D.IsSelected)
        {
        bc_Panel.Invalidate(true);
        bc_Panel.InvokeSmart(new EventHandler(bc_Panel_UpdateControl));
        }
      }
    #endregion //Event Handling

    #endregion //METHODS

    }//BitmapManagedTool_Surface3D
}//namespace BasicsWinCtrl
