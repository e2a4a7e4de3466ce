using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
  /// <summary>
  /// Manual image registration: the reference image with its region of interest (left), and the
  /// reference with the registrant overlaid (right), where the registrant is moved and rotated;
  /// the overlay's coordinate system is the registration (registrant pixels to reference pixels,
  /// the registrant scaled by StretchFactorResolutionRegistrantVsReference). A tool bar above the
  /// registrant view carries the tools of the registration control.
  /// </summary>
  public class ImageRegistrationWinCtrl : BaseControl, IAxisUnitMode
  {
    private ImageAreaWithAxisWinCtrl iaw_Reference, iaw_Registrant;
    private ToolStrip ts_Registrant;
    private SplitContainerWinCtrl sc_ReferenceAndRegistrant;

    public ImageRegistrationWinCtrl()
    {
      SuspendLayout();
      iaw_Reference = new ImageAreaWithAxisWinCtrl { CoordinateSystemChangeable = false };
      iaw_Registrant = new ImageAreaWithAxisWinCtrl();
      ts_Registrant = new ToolStrip { Dock = DockStyle.None, GripStyle = ToolStripGripStyle.Hidden };
      ToolStripCheckExclusiveManagerRegistrant = new ToolStripCheckExclusiveManager();
      sc_ReferenceAndRegistrant = new SplitContainerWinCtrl(SplitContainerWinCtrl.PanelOrientation.LeftRight, iaw_Reference, iaw_Registrant) { SplitRatio = 0.5f };
      Controls_AddRange(new Control[] { ts_Registrant, sc_ReferenceAndRegistrant });

      iaw_Registrant.CoordinateSystemChanged += (ss, ee) => { CoordinateSystemRegistrationChanged?.Invoke(this, EventArgs.Empty); iaw_Reference.Invalidate(true); };
      iaw_Reference.ContextMenuStrip = ContextMenuStripNew((ss, ee) => ContextMenuStrip_Reference_Opening?.Invoke(ss, ee));
      iaw_Registrant.ContextMenuStrip = ContextMenuStripNew((ss, ee) => ContextMenuStrip_Registrant_Opening?.Invoke(ss, ee));
      ts_Registrant.ContextMenuStrip = ContextMenuStripNew((ss, ee) => ContextMenuStrip_ToolStripBar_Opening?.Invoke(ss, ee));
      ToolStripShowFrame = true;
      SizeChanged += (ss, ee) => UpdateControl();
      Load += (ss, ee) => UpdateControl();
      ResumeLayout(false);
    }

    void UpdateControl()
    {
      int h = ts_Registrant.Visible ? ts_Registrant.PreferredSize.Height : 0;
      ts_Registrant.Bounds = new Rectangle(0, 0, ClientSize.Width, h);
      sc_ReferenceAndRegistrant.Bounds = new Rectangle(0, h, ClientSize.Width, Math.Max(0, ClientSize.Height - h));
    }

    #region Views and tool bar

    public ImageAreaWithAxisWinCtrl ImageAreaWithAxisWinCtrl_Reference => iaw_Reference;
    public ImageAreaWithAxisWinCtrl ImageAreaWithAxisWinCtrl_Registrant => iaw_Registrant;

    public ToolStrip ToolStripRegistrant => ts_Registrant;

    /// <summary>
    /// Keeps at most one of the registrant tool items checked.
    /// </summary>
    public ToolStripCheckExclusiveManager ToolStripCheckExclusiveManagerRegistrant { get; private set; }

    public event CancelEventHandler ContextMenuStrip_Reference_Opening;
    public event CancelEventHandler ContextMenuStrip_Registrant_Opening;
    public event CancelEventHandler ContextMenuStrip_ToolStripBar_Opening;

    /// <summary>
    /// Mouse moves and rotates the registrant (false while fiducials are edited on it).
    /// </summary>
    public bool ImageAreaWithAxisWinCtrl_Registrant_MouseEventHandlingPermitted
    {
      get { return iaw_Registrant.MouseEventHandlingPermitted; }
      set { iaw_Registrant.MouseEventHandlingPermitted = value; }
    }

    #endregion

    #region Images

    private BitmapManaged BitmapManagedReference_, BitmapManagedRegistrant_;

    public BitmapManaged BitmapManagedReference
    {
      get { return BitmapManagedReference_; }
      set
      {
        BitmapManagedReference_ = value;
        Bitmap bmp = value != null && !value.IsEmpty ? value.Bitmap : null;
        iaw_Reference.Image = bmp;
        iaw_Registrant.Image = bmp;
        UpdateStretchFactorResolution();
      }
    }

    public BitmapManaged BitmapManagedRegistrant
    {
      get { return BitmapManagedRegistrant_; }
      set
      {
        BitmapManagedRegistrant_ = value;
        Bitmap bmp = value != null && !value.IsEmpty ? value.Bitmap : null;
        iaw_Registrant.ImageOverlay = bmp;
        iaw_Reference.ImageOverlay = bmp;
        UpdateStretchFactorResolution();
      }
    }

    /// <summary>
    /// Size of a registrant pixel in reference pixels: reference resolution over registrant
    /// resolution (1 when unknown).
    /// </summary>
    public PointF StretchFactorResolutionRegistrantVsReference { get; private set; } = new PointF(1, 1);

    void UpdateStretchFactorResolution()
    {
      PointF rr = BitmapManagedReference_ != null ? BitmapManagedReference_.Resolution : PointF.Empty;
      PointF rg = BitmapManagedRegistrant_ != null ? BitmapManagedRegistrant_.Resolution : PointF.Empty;
      StretchFactorResolutionRegistrantVsReference = rr.X > 0 && rr.Y > 0 && rg.X > 0 && rg.Y > 0 ? new PointF(rr.X / rg.X, rr.Y / rg.Y) : new PointF(1, 1);
    }

    /// <summary>
    /// Location of the centre cross in the reference image (pixels).
    /// </summary>
    public PointF ImageReferenceCenterCrossLocation
    {
      get { return iaw_Reference.CenterCrossLocationOriginal; }
      set
      {
        iaw_Reference.CenterCrossLocationOriginal = value;
        iaw_Registrant.CenterCrossLocationOriginal = value;
        iaw_Reference.CenterCrossVisible = iaw_Registrant.CenterCrossVisible = true;
      }
    }

    #endregion

    #region Registration

    /// <summary>
    /// The registration: the coordinate system of the registrant overlay on the reference.
    /// </summary>
    public CoordinateSystemF CoordinateSystemRegistration
    {
      get { return iaw_Registrant.CoordinateSystem; }
      set { iaw_Registrant.CoordinateSystem = value; }
    }
    public event EventHandler CoordinateSystemRegistrationChanged;

    public bool CoordinateSystemChangeable
    {
      get { return iaw_Registrant.CoordinateSystemChangeable; }
      set { iaw_Registrant.CoordinateSystemChangeable = value; }
    }

    public PointF StretchFactorOverlay
    {
      get { return iaw_Registrant.StretchFactorOverlay; }
      set { iaw_Registrant.StretchFactorOverlay = value; iaw_Reference.StretchFactorOverlay = value; }
    }

    public AxisUnitModes AxisUnitMode
    {
      get { return iaw_Registrant.AxisUnitMode; }
      set
      {
        if (iaw_Registrant.AxisUnitMode == value) return;
        iaw_Registrant.AxisUnitMode = value;
        iaw_Reference.AxisUnitMode = value;
        AxisUnitModeChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    public event EventHandler AxisUnitModeChanged;

    private BitmapRegionSelector Frame_;
    /// <summary>
    /// Region of interest on the reference.
    /// </summary>
    public BitmapRegionSelector Frame
    {
      get { return Frame_; }
      set
      {
        Frame_ = value;

        FrameChanged?.Invoke(this, EventArgs.Empty);
        iaw_Reference.Invalidate(true);
      }
    }
    public event EventHandler FrameChanged;

    public static string ToStringConverter_CoordinateSystemF(CoordinateSystemF CoordinateSystem)
    {
      if (CoordinateSystem == null) return "N/A";
      PointF o = CoordinateSystem.Vector0;
      return "offset (" + o.X.ToString("0.##") + ", " + o.Y.ToString("0.##") + ") px, angle " + CoordinateSystem.AngleDegX.ToString("0.##") + "°";
    }

    #endregion

    #region Tool bar visibility

    public bool ToolStripShowImageOverlayOpacity { get; set; }
    public bool ToolStripShowImageOverlayOpacityUserChangeable { get; set; } = true;
    private ToolStripMenuItem tsmi_Frame;
    private bool ToolStripShowFrame_;
    /// <summary>
    /// Shows the region of interest item (tag "Frame") on the tool bar; the registration control
    /// fills its drop-down when it is clicked.
    /// </summary>
    public bool ToolStripShowFrame
    {
      get { return ToolStripShowFrame_; }
      set
      {
        ToolStripShowFrame_ = value;
        if (tsmi_Frame == null)
        {
          tsmi_Frame = new ToolStripMenuItem(Resources.Icons.PreDef.FrameShapeRectangle.ToBitmap(ToolStripMenuItemIconSize)) { Tag = "Frame", ToolTipText = "Region of interest", DisplayStyle = ToolStripItemDisplayStyle.Image };
          // The placeholder lets the drop-down open; the click rebuilds its items.
          tsmi_Frame.DropDownItems.Add(new ToolStripSeparator());
        }
        if (!value) ts_Registrant.Items.Remove(tsmi_Frame);
        else if (!ts_Registrant.Items.Contains(tsmi_Frame)) ts_Registrant.Items.Add(tsmi_Frame);
      }
    }
    public bool ToolStripShowFrameUserChangeable { get; set; } = true;
    public bool ToolStripShowDecelerate { get; set; } = true;
    public bool ToolStripShowDecelerateUserChangeable { get; set; } = true;
    public bool ToolStripShowPanelOptions { get; set; }
    public bool ToolStripShowPanelOptionsUserChangeable { get; set; } = true;
    public bool ToolStripShowColorChannels { get; set; }

    /// <summary>
    /// Shows the tool bar, the reference view and the axes.
    /// </summary>
    public void ToolShow(bool ShowToolStrip, bool ShowReference, bool ShowAxis)
    {
      ts_Registrant.Visible = ShowToolStrip;
      sc_ReferenceAndRegistrant.HidePanel1 = !ShowReference;
      iaw_Reference.ShowAxis = iaw_Registrant.ShowAxis = ShowAxis;
      UpdateControl();
    }

    /// <summary>
    /// Menu items switching the tool bar items on and off.
    /// </summary>
    public int AddMenuItem_Tools(ToolStripItemCollection tsic, int pos)
    {
      int N = tsic.Count;
      pos = Math.Max(0, Math.Min(N, pos));
      if (ToolStripShowImageOverlayOpacityUserChangeable)
        tsic.Insert(pos++, ToolStripMenuItemNew("Overlay opacity", (ss, ee) => ToolStripShowImageOverlayOpacity = !ToolStripShowImageOverlayOpacity, ToolStripShowImageOverlayOpacity, true, null));
      if (ToolStripShowFrameUserChangeable)
        tsic.Insert(pos++, ToolStripMenuItemNew("Region of interest", (ss, ee) => ToolStripShowFrame = !ToolStripShowFrame, ToolStripShowFrame, true, null));
      if (ToolStripShowDecelerateUserChangeable)
        tsic.Insert(pos++, ToolStripMenuItemNew("Deceleration", (ss, ee) => ToolStripShowDecelerate = !ToolStripShowDecelerate, ToolStripShowDecelerate, true, null));
      if (ToolStripShowPanelOptionsUserChangeable)
        tsic.Insert(pos++, ToolStripMenuItemNew("Panel options", (ss, ee) => ToolStripShowPanelOptions = !ToolStripShowPanelOptions, ToolStripShowPanelOptions, true, null));
      tsic.Insert(pos++, ToolStripMenuItemNew("Color channels", (ss, ee) => ToolStripShowColorChannels = !ToolStripShowColorChannels, ToolStripShowColorChannels, true, null));
      return tsic.Count - N;
    }

    public int AddMenuItem_Tools(ToolStripItemCollection tsic) => AddMenuItem_Tools(tsic, tsic.Count);

    /// <summary>
    /// Menu items of the region of interest: remove it or make it the whole reference. Both act on
    /// the reference's frames, whose FramesChanged makes the owner set Frame again.
    /// </summary>
    public int AddMenuItem_FrameOptions(ToolStripItemCollection tsic)
    {
      int N = tsic.Count;
      tsic.Add(ToolStripMenuItemNew("Region of interest: whole image", (ss, ee) =>
      {
        if (BitmapManagedReference_ != null)
          ReferenceRegionOfInterestReplace(new BitmapRegionSelector { Frame = new RectangleF(PointF.Empty, BitmapManagedReference_.Size) });
      }, false, BitmapManagedReference_ != null, null));
      tsic.Add(ToolStripMenuItemNew("Remove region of interest", (ss, ee) => ReferenceRegionOfInterestReplace(null), false, Frame_ != null, null));
      return tsic.Count - N;
    }

    /// <summary>
    /// Puts brs first in the reference's frames in place of the region of interest (Frame), or only
    /// takes that out when brs is null; exclusion regions stay.
    /// </summary>
    private void ReferenceRegionOfInterestReplace(BitmapRegionSelector brs)
    {
      BitmapRegionSelector[] frames = (~BitmapManagedReference_.Frames).Filter(brsx => brsx != Frame_);
      BitmapManagedReference_.Frames = brs != null ? new[] { brs }.Append(frames) : frames;
    }

    #endregion
  }
}
