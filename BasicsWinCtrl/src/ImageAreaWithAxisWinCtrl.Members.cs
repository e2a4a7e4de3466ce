/*
 * Shows an image in an inner ImageAreaControl with up to four scale axes around it, and moves,
 * rotates and stretches the image's coordinate system. InitializeComponent wires the inner
 * control's events to handlers and builds one AxisScale per AlignmentDirection and a rotation-pole
 * point selector. UpdateControl places the image area inside the visible axes, then
 * UpdateAxisImageData sets the axis ranges from the visible part of the image. The stretch methods
 * write StretchFactorOverlay, and the move and rotate methods go through the inner control's
 * relative shift and rotation. Each restore from the 64-entry undo buffer runs with
 * CoordinateSystemUndoRedoActive set. Button and menu fields are null-checked before every update,
 * so the update methods can run before those items exist.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
  /// <summary>
  /// The basic piece of the image area with axes: construction of the image area control, the
  /// four axes and the rotation pole, the fields behind the properties of the other pieces, the
  /// lazily created buttons and menu items, and the layout, axis, stretch factor, image
  /// movement and undo/redo methods.
  /// </summary>
  public partial class ImageAreaWithAxisWinCtrl
  {
    /// <summary>
    /// What dragging the image with the mouse does: move it or rotate it about the rotation pole.
    /// </summary>
    public enum CoordinateSystemToolModes
    {
      /// <summary>
      /// With Move, dragging shifts the image; with Rotate, it turns the image about the pole.
      /// ToPointerStyle and ToIcon map the mode to the pointer and the button image.
      /// </summary>
      Move,
      Rotate,
    }

    #region Construction

    /// <summary>
    /// Field initialisers run before this body, so the undo buffer, pens and flags already exist
    /// when InitializeComponent subscribes to them.
    /// </summary>
    public ImageAreaWithAxisWinCtrl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Order matters here. The Axis array is filled before UpdateAxisGeneralData loops over it. The
    /// pole's pointer style reads CoordinateSystemToolMode_, which its initialiser already set to
    /// Move. ResumeLayout(false) does not force a layout pass, so sizing is left to the Load and
    /// SizeChanged handlers subscribed here.
    /// </summary>
    private void InitializeComponent()
    {
      SuspendLayout();

      ImageAreaControl_ = new ImageAreaControl();
      ImageAreaControl_.Paint += ImageAreaControl_Paint;
      ImageAreaControl_.MouseMove += ImageAreaControl_MouseMove;
      ImageAreaControl_.MouseEnter += ImageAreaControl_MouseEnter;
      ImageAreaControl_.MouseUp += ImageAreaControl_MouseUp;
      ImageAreaControl_.MouseDown += ImageAreaControl_MouseDown;
      ImageAreaControl_.MouseWheel += ImageAreaControl_MouseWheel;
      ImageAreaControl_.Scroll += ImageAreaControl_Scroll;
      ImageAreaControl_.ImageChanged += ImageAreaControl_ImageChanged;
      ImageAreaControl_.ImageOverlayChanged += ImageAreaControl_ImageOverlayChanged;

      Axis = new ArrayOfAnyType<AlignmentDirection, AxisScale>();
      foreach (AlignmentDirection adx in Enum.GetValues(typeof(AlignmentDirection)))
      {
        var ax = new AxisScale();
        ax.MirrorAxis = adx == AlignmentDirection.Top || adx == AlignmentDirection.Left;
        ax.UnitFormatRequested += Axis_UnitFormatRequested;
        Axis[adx] = ax;
      }

      bps_CoordinateSystemRotationPole = new BitmapPointSelector
      {
        PointType = BitmapPointSelector.PointTypes.AxisOrigin,
        PointerStyle = CoordinateSystemToolMode_.ToPointerStyle(),
      };
      bps_CoordinateSystemRotationPole.PointChanged += bps_CoordinateSystemRotationPole_PointChanged;

      CoordinateSystemUndoRedo.BufferChanged += CoordinateSystemUndoRedo_BufferChanged;

      Controls_Add(ImageAreaControl_);

      Load += this_Load;
      SizeChanged += this_SizeChanged;
      ForeColorChanged += this_ForeColorChanged;
      UnitsWatchedStandardChanged += this_UnitsWatchedStandardChanged;
      CoordinateSystemChanged += this_CoordinateSystemChanged;
      StretchFactorOverlayChanged += this_StretchFactorOverlayChanged;
      StretchFactorImageRelativeChanged += this_StretchFactorImageRelativeChanged;
      AdjustForResolutionImageVsImageOverlayChanged += this_AdjustForResolutionImageVsImageOverlayChanged;

      UpdateAxisGeneralData();
      ResumeLayout(false);
    }

    #endregion

    #region Fields

    /// <summary>
    /// Holds the image, overlay and opacity; the Image, ImageOverlay and ImageOverlayOpacity
    /// properties only forward to it.
    /// </summary>
    private ImageAreaControl ImageAreaControl_;
    private BitmapPointSelector bps_CoordinateSystemRotationPole;
    /// <summary>
    /// One AxisScale per AlignmentDirection value. The Top and Left axes are created with
    /// MirrorAxis set.
    /// </summary>
    private ArrayOfAnyType<AlignmentDirection, AxisScale> Axis;
    /// <summary>
    /// Created with capacity 64. CoordinateSystemUndoRedo_Clear reseeds it with the current system,
    /// so it is never left empty after a clear.
    /// </summary>
    private UndoRedoBuffer<CoordinateSystemF> CoordinateSystemUndoRedo = new UndoRedoBuffer<CoordinateSystemF>(64);

    private bool SetObjectDataActive;
    private bool CoordinateSystemActive;
    /// <summary>
    /// True only while CoordinateSystemFromUndoRedo assigns CoordinateSystem. A finally block
    /// resets it, even if the setter throws.
    /// </summary>
    private bool CoordinateSystemUndoRedoActive;
    private bool CoordinateSystemRotationPole_IsPointDragging;
    private Point pt_CoordinateSystemToolStart;
    private float kn_Rotate_Value;
    private float dkp_MoveRotate_RotorValue;
    private PointF CoordinateSystem_StretchFactorSystem_LastKnown = new PointF(1, 1);
    /// <summary>
    /// Starts as (0,0). Only points that pass IsRegular in
    /// UpdateCoordinateSystemRotationPolePointToLastKnown replace it.
    /// </summary>
    private PointF CoordinateSystemRotationPolePointImagePixelLastKnown = PointF.Empty;

    /// <summary>
    /// GridPenDefault builds a new Pen on every read, so each control owns its own grid pen.
    /// </summary>
    private Pen GridPen_ = GridPenDefault;
    private Pen CenterCrossPen_ = new Pen(Color.Red, 1f);
    /// <summary>
    /// Grids start hidden and the axes shown.
    /// </summary>
    private bool ShowHorizontalGrid_, ShowVerticalGrid_, ShowGridEnabled_ = true, ShowAxis_ = true;
    private bool CenterCrossVisible_, CenterCrossEnabled_ = true;
    private string CenterCrossName_ = "center cross";
    private PointF CenterCrossLocation_ = PointF.Empty;
    /// <summary>
    /// Left and Top axes by default. The clone keeps this control's set apart from the one returned
    /// by AxisVisibleDefault.
    /// </summary>
    private EnumSet<AlignmentDirection> AxisVisible_ = AxisVisibleDefault.Clone();
    private AxisUnitModes AxisUnitMode_ = AxisUnitModes.Pixel;
    private AxisScalingModes AxisScalingMode_ = AxisScalingModes.Image;
    private CoordinateSystemToolModes CoordinateSystemToolMode_ = CoordinateSystemToolModes.Move;
    private bool CoordinateSystemRotationPoleDraggingAllowed_ = true, CoordinateSystemRotationPoleVisible_ = true, CoordinateSystemRotationPoleMoveWithImage_ = true;
    /// <summary>
    /// Deceleration starts off; mouse handling and image dragging start on.
    /// </summary>
    private bool CoordinateSystemToolDecelerate_, MouseEventHandlingPermitted_ = true, ImageDraggingAllowed_ = true;
    private BitmapManagedTool_AutoFitModes StretchFactorAutoFitMode_ = BitmapManagedTool_AutoFitModes.None;
    private PointF StretchFactorImageRelative_ = StretchFactorNeutral;
    private bool StretchFactorImageRelativeSameXY_ = true;
    /// <summary>
    /// (0.5, 0.5) is the centre of the image in relative coordinates.
    /// </summary>
    private PointF StretchPointImageRelative_ = new PointF(0.5f, 0.5f);
    private PointF StretchFactorSystemVsOverlayEnforced_ = PointF.Empty;

    /// <summary>
    /// Each of these stays null until it is created, which is why every update method tests it
    /// first.
    /// </summary>
    private ButtonWinCtrl bt_StretchFactor, bt_Grid, bt_Alignments, bt_RotationPole, bt_Decelerate, bt_Undo, bt_Redo;
    private ButtonWinCtrl bt_MoveLeft, bt_MoveRight, bt_MoveUp, bt_MoveDown, bt_RotateLeft, bt_RotateRight;
    private ButtonWinCtrl bt_StretchPointImageRelativeX, bt_StretchPointImageRelativeY;
    private bool bt_StretchFactor_Images_Assigned, tsmi_StretchFactor_Image_Assigned;
    private ToolStripMenuItem tsmi_StretchFactor, tsmi_Grid, tsmi_Alignments;
    private ToolStripSelectorItem tssi_RotationPole;
    private ToolStripButtonOnOff tsboo_Decelerate;
    private ToolStripButton tsb_Undo, tsb_Redo;
    private DirectionPadWinCtrl dp_Move;
    private DirectionKnobPadWinCtrl dkp_MoveRotate;
    private KnobWinCtrl kn_Rotate;
    private PointWinCtrl pt_Offset;
    private UnitNumberWinCtrl un_Angle, un_StretchFactorImageRelativeX, un_StretchFactorImageRelativeY;

    #endregion

    #region Constants and presets

    /// <summary>
    /// Tags that identify the tool strip items by role.
    /// </summary>
    private static readonly string ToolStripItemStretchFactorTag = "StretchFactor", ToolStripItemGridTag = "Grid", ToolStripItemAlignmentsTag = "Alignments",
      ToolStripItemRotationPoleTag = "RotationPole", ToolStripItemDecelerateTag = "Decelerate", ToolStripItemUndoTag = "Undo", ToolStripItemRedoTag = "Redo";

    private const string txt_ImageGrid = "image grid";

    /// <summary>
    /// Below this client size (pixels) no grid or cross is drawn, e.g. while resizing.
    /// </summary>
    private const int ClientRectangle_DimMaxMin = 16;

    /// <summary>
    /// Steps of the move buttons and keys (overlay pixels) and of the rotate buttons (degrees).
    /// </summary>
    private const float StepHorizontal = 1f, StepVertical = 1f, StepRotate = 0.1f;

    public static readonly PointF StretchFactorNeutral = new PointF(1f, 1f);
    private static readonly PointF CoordinateSystemRotationPoleRelativeImage_Default = new PointF(0.5f, 0.5f);
    /// <summary>
    /// Allowed range of each relative stretch component: 0.01 to 100.
    /// </summary>
    private static readonly IRangeScalar StretchFactorImageRelative_ValueRange = new RangeScalar(0.01, 100);
    /// <summary>
    /// Static, so all instances share one history of at most 16 entries. Each entry shows as X and
    /// Y with up to three decimals, e.g. (1.5, 2) gives "1.5 x 2".
    /// </summary>
    private static readonly HistoryBuffer<PointF> StretchFactorImageRelativeHistory = new HistoryBuffer<PointF>(ptx => ptx.X.ToString("0.###") + " x " + ptx.Y.ToString("0.###")) { LengthMax = 16 };
    private static readonly ArrayReadOnlyScalar<float> ImageOverlayOpacityPreDef = new float[] { 0.25f, 0.5f, 0.75f, 1f };
    /// <summary>
    /// Every preset lies inside the 0.001 to 1 range that the CoordinateSystemToolDeceleration
    /// setter clamps to.
    /// </summary>
    private static readonly float[] CoordinateSystemToolDeceleration_PreDef = new float[] { 0.5f, 0.2f, 0.1f, 0.05f, 0.02f, 0.01f };
    private static readonly float[] LineWidth_PreDef = new float[] { 1f, 2f, 3f, 5f };
    /// <summary>
    /// Four icons, one per width in LineWidth_PreDef, so both arrays share the same indices.
    /// </summary>
    private static readonly Icon[] LineWidth_PreDefIcon = new Icon[] { Resources.Icons.PreDef.LineWidth, Resources.Icons.PreDef.LineWidth, Resources.Icons.PreDef.LineWidth, Resources.Icons.PreDef.LineWidth };
    /// <summary>
    /// Not readonly, because GridColor_PreDef_Add replaces the array. The change is static and
    /// shows in every instance.
    /// </summary>
    private static Color[] GridColor_PreDef = new Color[] { Color.Black, Color.White, Color.Gray, Color.Yellow, Color.Cyan };
    private static Color[] CenterCrossColor_PreDef = new Color[] { Color.Red, Color.Yellow, Color.Lime, Color.Cyan, Color.White };
    private static readonly HorizontalAlignment[] HorizontalAlignments = new HorizontalAlignment[] { HorizontalAlignment.Left, HorizontalAlignment.Center, HorizontalAlignment.Right };
    /// <summary>
    /// Every VerticalAlignment value, whereas the horizontal list names its three values
    /// explicitly.
    /// </summary>
    private static readonly VerticalAlignment[] VerticalAlignments = (VerticalAlignment[])Enum.GetValues(typeof(VerticalAlignment));
    /// <summary>
    /// Returns a new set on every read, so changing the result does not change the default.
    /// </summary>
    public static EnumSet<AlignmentDirection> AxisVisibleDefault => new EnumSet<AlignmentDirection>(AlignmentDirection.Left, AlignmentDirection.Top);
    public static Pen GridPenDefault => new Pen(Color.Gray, 1f);

    private static void GridColor_PreDef_Add(Color Color) => GridColor_PreDef = ColorPreDefAdd(GridColor_PreDef, Color);
    private static void CenterCrossColor_PreDef_Add(Color Color) => CenterCrossColor_PreDef = ColorPreDefAdd(CenterCrossColor_PreDef, Color);
    /// <summary>
    /// Array.IndexOf uses Color equality, which also compares how a colour was made. A named colour
    /// and an ARGB colour of the same value therefore count as different, and both can end up in
    /// the list. A colour already present leaves the array unchanged.
    /// </summary>
    private static Color[] ColorPreDefAdd(Color[] PreDef, Color Color) => Array.IndexOf(PreDef, Color) >= 0 ? PreDef : PreDef.Append(new[] { Color });

    /// <summary>
    /// The stretch factor button shows the overlay factor, else the coordinate system's.
    /// </summary>
    private bool ButtonStretchFactor_UseOverlay = true;

    /// <summary>
    /// The alignment button groups its menu items into submenus.
    /// </summary>
    private bool ButtonAlignments_GroupMenuItems = true;

    /// <summary>
    /// Default factor 0.1, used only while deceleration is on.
    /// </summary>
    private float CoordinateSystemToolDeceleration_ = 0.1f;
    /// <summary>
    /// Factor applied to mouse and button moves while deceleration is on.
    /// </summary>
    public float CoordinateSystemToolDeceleration
    {
      get { return CoordinateSystemToolDeceleration_; }
      // Clamps to 0.001 to 1. For example, 5 becomes 1 and 0 becomes 0.001, so a factor can never
      // stop movement entirely.
      set { CoordinateSystemToolDeceleration_ = Math.Max(0.001f, Math.Min(1f, value)); }
    }

    /// <summary>
    /// 1 when deceleration is off. When on, it is the deceleration, e.g. 0.1 scales a 10-unit move
    /// down to 1.
    /// </summary>
    private float CoordinateSystemToolDecelerationFactor => CoordinateSystemToolDecelerate_ ? CoordinateSystemToolDeceleration_ : 1f;

    #endregion

    #region Image

    public Image Image
    {
      get { return ImageAreaControl_.Image; }
      set { ImageAreaControl_.Image = value; }
    }

    public Image ImageOverlay
    {
      get { return ImageAreaControl_.ImageOverlay; }
      set { ImageAreaControl_.ImageOverlay = value; }
    }

    public float ImageOverlayOpacity
    {
      get { return ImageAreaControl_.ImageOverlayOpacity; }
      set { ImageAreaControl_.ImageOverlayOpacity = value; }
    }

    /// <summary>
    /// The image may be moved with the mouse (rotation pole tool on).
    /// </summary>
    public bool ImageDraggingAllowed
    {
      get { return ImageDraggingAllowed_; }
      set
      {
        // An unchanged value returns early, so the icons are not rebuilt.
        if (ImageDraggingAllowed_ == value) return;
        ImageDraggingAllowed_ = value;
        // Refreshes the pole button's transparency and the menu item's check state to match the
        // new value.
        xxx_RotationPole_Update();
      }
    }

    #endregion

    #region Layout and axes

    /// <summary>
    /// Places the image area within the visible axes and the axes along its sides.
    /// </summary>
    private void UpdateControl()
    {
      SuspendLayout();
      try
      {
        Rectangle rc = ClientRectangle;
        int l = 0, t = 0, r = 0, b = 0;
        // With the axes hidden, all margins stay 0 and the image area fills the client rectangle.
        if (ShowAxis_)
        {
          // Left and right axes take their width, top and bottom their height. Ceiling rounds up,
          // e.g. 23.2 becomes 24, so an axis is never clipped.
          if (AxisVisible_.Contains(AlignmentDirection.Left)) l = (int)Math.Ceiling(Axis[AlignmentDirection.Left].Size.Width);
          if (AxisVisible_.Contains(AlignmentDirection.Right)) r = (int)Math.Ceiling(Axis[AlignmentDirection.Right].Size.Width);
          if (AxisVisible_.Contains(AlignmentDirection.Top)) t = (int)Math.Ceiling(Axis[AlignmentDirection.Top].Size.Height);
          if (AxisVisible_.Contains(AlignmentDirection.Bottom)) b = (int)Math.Ceiling(Axis[AlignmentDirection.Bottom].Size.Height);
        }
        // Max(1, …) keeps the area at least 1 pixel wide and high. For example, a client width of
        // 40 with two 30-pixel axes gives width 1, not -20.
        Rectangle ri = new Rectangle(rc.Left + l, rc.Top + t, Math.Max(1, rc.Width - l - r), Math.Max(1, rc.Height - t - b));
        ImageAreaControl_.Bounds = ri;
        // Each axis is laid along one edge of the image area. The right axis starts at ri.Right,
        // which is Left + Width.
        Axis[AlignmentDirection.Top].LineHorizontal(new PointF(ri.Left, ri.Top), ri.Width);
        Axis[AlignmentDirection.Bottom].LineHorizontal(new PointF(ri.Left, ri.Bottom), ri.Width);
        Axis[AlignmentDirection.Left].LineVertical(new PointF(ri.Left, ri.Top), ri.Height);
        Axis[AlignmentDirection.Right].LineVertical(new PointF(ri.Right, ri.Top), ri.Height);
        // Passes false because InvalidateAxis runs once after the layout resumes.
        UpdateAxisImageData(false);
      }
      finally
      {
        // The finally block resumes layout even if sizing or an axis call throws.
        ResumeLayout();
      }
      InvalidateAxis();
    }

    /// <summary>
    /// Colours and fonts of the axes from the control.
    /// </summary>
    private void UpdateAxisGeneralData()
    {
      // Every axis takes the control's ForeColor and Font for both tick and axis labels.
      foreach (var ax in Axis.ToObjectArray())
      {
        ax.PenColor = ForeColor;
        ax.FontTick = Font;
        ax.FontAxis = Font;
      }
      InvalidateAxis();
    }

    /// <summary>
    /// Axis ranges from the visible part of the image (or overlay), in the axis unit: pixels,
    /// lengths by the image resolution, or relative to the image size.
    /// </summary>
    private void UpdateAxisImageData(bool Invalidate)
    {
      // The overlay sets the scale only in ImageOverlay scaling mode, and only when an overlay
      // exists; otherwise the base image does.
      Image img = AxisScalingMode_ == AxisScalingModes.ImageOverlay && ImageOverlay != null ? ImageOverlay : Image;
      // Without an image, the ranges stay as they were and nothing is invalidated, even if
      // Invalidate is true.
      if (img == null) return;
      Rectangle rv = ImageAreaControl_.ImageRectangleVisible;
      PointF dpi = img.Resolution();
      // v is a pixel value, n the image size on that axis, x picks the horizontal resolution.
      // Length gives metres: 300 px at 300 dpi gives 0.0254. Relative divides by the size: 512 of
      // 1024 gives 0.5, and a size of 0 leaves the pixels. Pixel returns v unchanged.
      Func<double, int, bool, double> ToUnit = (v, n, x) =>
      {
        switch (AxisUnitMode_)
        {
          case AxisUnitModes.Length: return v * 0.0254 / (x ? dpi.X : dpi.Y);
          case AxisUnitModes.Relative: return n > 0 ? v / n : v;
        }
        return v;
      };
      // Top and bottom share one range object and left and right another, so opposite axes always
      // show the same span.
      IRangeScalar rx = new RangeScalar(ToUnit(rv.Left, img.Width, true), ToUnit(rv.Right, img.Width, true));
      IRangeScalar ry = new RangeScalar(ToUnit(rv.Top, img.Height, false), ToUnit(rv.Bottom, img.Height, false));
      Axis[AlignmentDirection.Top].Range = rx;
      Axis[AlignmentDirection.Bottom].Range = rx;
      Axis[AlignmentDirection.Left].Range = ry;
      Axis[AlignmentDirection.Right].Range = ry;
      if (Invalidate) InvalidateAxis();
    }

    /// <summary>
    /// Invalidates the whole control, since the axes are drawn on it rather than on the inner
    /// control.
    /// </summary>
    private void InvalidateAxis()
    {
      Invalidate();
    }

    #endregion

    #region Stretch factor

    private void UpdateStretchFactor()
    {
      UpdateStretchFactor(StretchFactorAutoFitMode_);
    }

    /// <summary>
    /// Fits the overlay (else the image) into the image area as the mode says.
    /// </summary>
    private void UpdateStretchFactor(BitmapManagedTool_AutoFitModes Mode)
    {
      // Unlike UpdateAxisImageData, the overlay is preferred here whenever it exists, whatever the
      // scaling mode.
      Image img = ImageOverlay ?? Image;
      if (img == null || Mode == BitmapManagedTool_AutoFitModes.None) return;
      Size cs = ImageAreaControl_.ClientSize;
      // Any zero size, such as a collapsed image area, stops here before the divisions below.
      if (cs.Width <= 0 || cs.Height <= 0 || img.Width <= 0 || img.Height <= 0) return;
      // Example: a client of 800x600 and an image of 1600x800 give fx 0.5 and fy 0.75. FullImage
      // uses (0.5, 0.5), Width (0.5, 0.5), Height (0.75, 0.75) and Stretch (0.5, 0.75).
      float fx = cs.Width / (float)img.Width, fy = cs.Height / (float)img.Height;
      switch (Mode)
      {
        case BitmapManagedTool_AutoFitModes.FullImage: StretchFactorOverlay = new PointF(Math.Min(fx, fy), Math.Min(fx, fy)); break;
        case BitmapManagedTool_AutoFitModes.Width: StretchFactorOverlay = new PointF(fx, fx); break;
        case BitmapManagedTool_AutoFitModes.Height: StretchFactorOverlay = new PointF(fy, fy); break;
        case BitmapManagedTool_AutoFitModes.Stretch: StretchFactorOverlay = new PointF(fx, fy); break;
      }
    }

    /// <summary>
    /// Sets the overlay stretch factor, or multiplies it by Factor when Relative; the automatic
    /// fit ends.
    /// </summary>
    private void UpdateStretchFactor(PointF Factor, bool Relative)
    {
      if (!Factor.IsRegularAndNonEmpty()) return;
      // The automatic fit is switched off before the new factor is assigned.
      StretchFactorAutoFitMode = BitmapManagedTool_AutoFitModes.None;
      // Relative example: current (2, 2) times Factor (0.5, 1) gives (1, 2).
      StretchFactorOverlay = Relative ? new PointF(StretchFactorOverlay.X * Factor.X, StretchFactorOverlay.Y * Factor.Y) : Factor;
    }

    private void UpdateStretchFactorImageRelativeSameXY()
    {
      if (un_StretchFactorImageRelativeY != null)
        un_StretchFactorImageRelativeY.Enabled = !StretchFactorImageRelativeSameXY_;
      // With SameXY on, Y is forced to X, e.g. (2, 3) becomes (2, 2). With it off, the factor is
      // left as it is.
      if (StretchFactorImageRelativeSameXY_ && StretchFactorImageRelative_.X != StretchFactorImageRelative_.Y)
        StretchFactorImageRelative = new PointF(StretchFactorImageRelative_.X, StretchFactorImageRelative_.X);
    }

    private void bt_StretchPointImageRelative_Update()
    {
      // Up to two decimals, e.g. 0.5 shows "0.5" and 0.333 shows "0.33".
      if (bt_StretchPointImageRelativeX != null)
        bt_StretchPointImageRelativeX.Text = StretchPointImageRelative_.X.ToString("0.##");
      if (bt_StretchPointImageRelativeY != null)
        bt_StretchPointImageRelativeY.Text = StretchPointImageRelative_.Y.ToString("0.##");
    }

    #endregion

    #region Moving and rotating the image

    private void ImageShift(PointF Shift)
    {
      // The shift is relative to the current position; the inner control applies it.
      ImageAreaControl_.RelativeShift(Shift);
    }

    private void ImageShift(float dX, float dY)
    {
      ImageShift(new PointF(dX, dY));
    }

    /// <summary>
    /// Rotates the image by Angle (degrees) about the rotation pole.
    /// </summary>
    private void ImageRotationAtPole(float Angle)
    {
      // The pole is first converted with CoordinateSystem.FromOrg, and the inner control then
      // turns about that point.
      ImageAreaControl_.RelativeRotationAt(Angle, CoordinateSystem.FromOrg(CoordinateSystemRotationPoleOriginal));
    }

    /// <summary>
    /// Offset (the rotation pole in overlay units) and angle of the coordinate system into their
    /// fields.
    /// </summary>
    private void UpdateOffsetAndAngle()
    {
      // The offset is the rotation pole in overlay units. The angle comes from the system that
      // includes the relative image stretch.
      if (pt_Offset != null)
        pt_Offset.Value = CoordinateSystemRotationPoleOverlay;
      if (un_Angle != null)
        un_Angle.Value = CoordinateSystemWithStretchImageRelative.AngleDegX;
    }

    /// <summary>
    /// Keeps the rotation pole's image pixel for the next move of the image.
    /// </summary>
    private void UpdateCoordinateSystemRotationPolePointToLastKnown()
    {
      PointF pt = CoordinateSystemRotationPoleImagePixel;
      // A point failing IsRegular leaves the previous kept value in place.
      if (pt.IsRegular()) CoordinateSystemRotationPolePointImagePixelLastKnown = pt;
    }

    private void bt_MoveRotate_Update()
    {
      // The move and rotate buttons work only with a changeable coordinate system and a loaded
      // image.
      bool enable = CoordinateSystemChangeable && Image != null;
      foreach (var bt in new[] { bt_MoveLeft, bt_MoveRight, bt_MoveUp, bt_MoveDown, bt_RotateLeft, bt_RotateRight })
        if (bt != null) bt.Enabled = enable;
    }

    private void xxx_RotationPole_Update()
    {
      // When dragging is not allowed, the bar button shows the mode icon half transparent and the
      // menu item is unchecked. Pole dragging follows its own flag, not ImageDraggingAllowed_.
      Icon ic = CoordinateSystemToolMode_.ToIcon();
      if (bt_RotationPole != null)
        bt_RotationPole.Image = ImageDraggingAllowed_ ? ic.ToBitmap(ToolStripBarIconSize) : ic.ToBitmap(ToolStripBarIconSize).MakeTransparent(0.5f);
      if (tssi_RotationPole != null)
      {
        tssi_RotationPole.Image = ic.ToBitmap(ToolStripMenuItemIconSize);
        tssi_RotationPole.Checked = ImageDraggingAllowed_;
      }
      if (bps_CoordinateSystemRotationPole != null)
        bps_CoordinateSystemRotationPole.PointDraggingAllowed = CoordinateSystemRotationPoleDraggingAllowed_;
    }

    private void xxx_Decelerate_Update()
    {
      // The same speed icon is used in both states; half transparency marks deceleration as off.
      Bitmap img = Resources.Icons.PreDef.Speed.ToBitmap(ToolStripBarIconSize);
      if (bt_Decelerate != null)
        bt_Decelerate.Image = CoordinateSystemToolDecelerate_ ? img : img.MakeTransparent(0.5f);
      if (tsboo_Decelerate != null)
        tsboo_Decelerate.Checked = CoordinateSystemToolDecelerate_;
    }

    private void xxx_Alignments_Update()
    {
      Icon ic = Resources.Icons.PreDef.StretchMiddleCenter;
      if (bt_Alignments != null) bt_Alignments.Image = ic.ToBitmap(ToolStripBarIconSize);
      if (tsmi_Alignments != null) tsmi_Alignments.Image = ic.ToBitmap(ToolStripMenuItemIconSize);
    }

    #endregion

    #region Undo and redo of the image position

    private void CoordinateSystemFromUndoRedo(CoordinateSystemF cs)
    {
      // A null entry from the buffer leaves the coordinate system unchanged.
      if (cs == null) return;
      CoordinateSystemUndoRedoActive = true;
      // Assigns the result of CloneSmart rather than the buffered object itself.
      try { CoordinateSystem = cs.CloneSmart(); }
      finally { CoordinateSystemUndoRedoActive = false; }
    }

    private void Undo() => CoordinateSystemFromUndoRedo(CoordinateSystemUndoRedo.Undo());
    private void Redo() => CoordinateSystemFromUndoRedo(CoordinateSystemUndoRedo.Redo());
    private void UndoAll() => CoordinateSystemFromUndoRedo(CoordinateSystemUndoRedo.UndoAll());
    private void RedoAll() => CoordinateSystemFromUndoRedo(CoordinateSystemUndoRedo.RedoAll());

    /// <summary>
    /// Clears the buffer, then adds a clone of the current system as its first entry.
    /// </summary>
    private void CoordinateSystemUndoRedo_Clear()
    {
      CoordinateSystemUndoRedo.Clear();
      CoordinateSystemUndoRedo.Add(CoordinateSystem.CloneSmart());
    }

    #endregion

    #region Text

    /// <summary>
    /// A coordinate system as text: offset and angle, with the stretch factor, in the axis unit.
    /// </summary>
    public static string ToStringConverter_CoordinateSystemF(CoordinateSystemF CoordinateSystem, PointF StretchFactor, AxisUnitModes AxisUnitMode, PointF Resolution_dpi, Size ReferenceSize_pix, IUnitSystem UnitSystem)
    {
      // A missing system gives "N/A" rather than throwing.
      if (CoordinateSystem == null) return "N/A";
      PointF o = CoordinateSystem.Vector0;
      string unit = "px";
      switch (AxisUnitMode)
      {
        // Length converts pixels to millimetres, e.g. 300 px at 300 dpi gives 25.4. Without a
        // valid resolution it stays in pixels with "px".
        case AxisUnitModes.Length:
          if (Resolution_dpi.X > 0 && Resolution_dpi.Y > 0)
          {
            o = new PointF(o.X * 25.4f / Resolution_dpi.X, o.Y * 25.4f / Resolution_dpi.Y);
            unit = "mm";
          }
          break;
        // Relative divides by the reference size, e.g. 512 of 1024 gives 0.5, with no unit.
        // Without a valid size it stays in pixels.
        case AxisUnitModes.Relative:
          if (ReferenceSize_pix.Width > 0 && ReferenceSize_pix.Height > 0)
          {
            o = new PointF(o.X / ReferenceSize_pix.Width, o.Y / ReferenceSize_pix.Height);
            unit = string.Empty;
          }
          break;
      }
      // Only the offset is converted; the angle and stretch are printed as they are. Example:
      // "offset (12.5, 0) px, angle 30°, stretch 1 x 1".
      return "offset (" + o.X.ToString("0.###") + ", " + o.Y.ToString("0.###") + ") " + unit + ", angle " + CoordinateSystem.AngleDegX.ToString("0.##") + "°, stretch " + StretchFactor.X.ToString("0.###") + " x " + StretchFactor.Y.ToString("0.###");
    }

    #endregion
  
    #region Undo and redo of several steps

    /// <summary>Goes Steps entries back in the coordinate system buffer (0: the current one).</summary>
    private void Undo(int Steps) => CoordinateSystemFromUndoRedo(CoordinateSystemUndoRedo.Undo(Steps));
    /// <summary>Goes Steps entries forward in the coordinate system buffer (0: the current one).</summary>
    private void Redo(int Steps) => CoordinateSystemFromUndoRedo(CoordinateSystemUndoRedo.Redo(Steps));

    #endregion

    #region IRecurSerializable

    /// <summary>
    /// Written as entry 0. SetObjectData reads this entry back but does not branch on it.
    /// </summary>
    const int ClassVersion = 0;

    /// <summary>Stores the display settings (units, axes, centre cross, tool, overlay).</summary>
    public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      // Keys are prefix, underscore and index, e.g. prefix "Img" gives "Img_1". SetObjectData must
      // read the same indices with the same types.
      prefix += "_";
      info.AddValue(prefix + 0.ToString(), ClassVersion);
      info.AddValue(prefix + 1.ToString(), (int)AxisUnitMode);
      info.AddValue(prefix + 2.ToString(), ShowAxis);
      info.AddValue(prefix + 3.ToString(), CenterCrossEnabled);
      info.AddValue(prefix + 4.ToString(), (int)CoordinateSystemToolMode);
      info.AddValue(prefix + 5.ToString(), CoordinateSystemToolDecelerate);
      info.AddValue(prefix + 6.ToString(), CoordinateSystemToolDeceleration);
      info.AddValue(prefix + 7.ToString(), ImageOverlayOpacity);
    }

    /// <summary>Restores what GetObjectData stored.</summary>
    public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_";
      // The version is read and discarded.
      info.GetInt32(prefix + 0.ToString());
      // Values go through the public properties, so their setters run. For example, the
      // deceleration read back is clamped again.
      AxisUnitMode = (AxisUnitModes)info.GetInt32(prefix + 1.ToString());
      ShowAxis = info.GetBoolean(prefix + 2.ToString());
      CenterCrossEnabled = info.GetBoolean(prefix + 3.ToString());
      CoordinateSystemToolMode = (CoordinateSystemToolModes)info.GetInt32(prefix + 4.ToString());
      CoordinateSystemToolDecelerate = info.GetBoolean(prefix + 5.ToString());
      CoordinateSystemToolDeceleration = info.GetSingle(prefix + 6.ToString());
      ImageOverlayOpacity = info.GetSingle(prefix + 7.ToString());
    }

    #endregion

    #region Menu

    /// <summary>Appends the display options sub menu; returns the number of items added.</summary>
    public int AddMenuItem_OptionsChart(ToolStripItemCollection tsic)
    {
      // Appends at the end of the collection by passing its current count as the position.
      return AddMenuItem_OptionsChart(tsic, null, tsic.Count);
    }

    #endregion

    #region Coordinate system values

    /// <summary>Rotation [deg] of the overlay coordinate system (0 without one).</summary>
    public double CoordinateSystem_GetAngleDeg()
    {
      // Reads CoordinateSystem once, so the null check and the angle come from the same object.
      CoordinateSystemF cs = CoordinateSystem;
      return cs != null ? cs.AngleDegX : 0;
    }

    /// <summary>Offset [pixel] of the overlay coordinate system (empty without one).</summary>
    public PointF CoordinateSystem_GetOffsetPix()
    {
      // Same single read; the offset is Vector0 in pixels.
      CoordinateSystemF cs = CoordinateSystem;
      return cs != null ? cs.Vector0 : PointF.Empty;
    }

    #endregion
}
}
