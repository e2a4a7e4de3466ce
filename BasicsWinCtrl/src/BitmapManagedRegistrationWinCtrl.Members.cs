/*
 * Holds the members of the registration control, which shows a reference and a registrant image in
 * an ImageRegistrationWinCtrl. InitializeComponent builds the registrator, the hidden fiducial
 * offset and per-channel range fields, and two synchronizers that defer projection renewal and
 * colour leveling. BitmapManagedSet is the one path for replacing the images. It rewires the frame
 * events, records the reference's loaded ranges, prepares an empty projected image of the
 * reference's size and then invalidates the projection. The mouse editing of fiducials, the tool
 * items made on demand and the settings serialized under numbered keys all share the fields
 * declared here.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
  /// <summary>
  /// The fields and basic members of the registration control: construction of the image
  /// registrator and the fiducial offset and reference range fields, the reference and
  /// registrant images with the projected registrant, the fiducial fit and edit settings, the
  /// tool buttons of the registrant tool bar, and serialization of the settings.
  /// </summary>
  public partial class BitmapManagedRegistrationWinCtrl
  {
    #region Construction

    public BitmapManagedRegistrationWinCtrl()
    {
      InitializeComponent();
    }

    private void InitializeComponent()
    {
      SuspendLayout();

      ir_Registrator = new ImageRegistrationWinCtrl();

      pt_FiducialOffset = new PointWinCtrl { Text = pt_FiducialOffset_Text, Visible = false };
      un_RefRange = new ArrayOfAnyType<ColorChannel, ArrayOfAnyType<RangeScalar.Values, UnitNumberWinCtrl>>();
      un_RefRangeMinR = RefRangeField("min R"); un_RefRangeMaxR = RefRangeField("max R");
      un_RefRangeMinG = RefRangeField("min G"); un_RefRangeMaxG = RefRangeField("max G");
      un_RefRangeMinB = RefRangeField("min B"); un_RefRangeMaxB = RefRangeField("max B");
      un_RefRange[ColorChannel.R] = RefRangePair(un_RefRangeMinR, un_RefRangeMaxR);
      un_RefRange[ColorChannel.G] = RefRangePair(un_RefRangeMinG, un_RefRangeMaxG);
      un_RefRange[ColorChannel.B] = RefRangePair(un_RefRangeMinB, un_RefRangeMaxB);

      eds_UpdateProjection = new EventDoubleSynchronizer { EnableOnInvalidation = true };
      eds_UpdateProjection.ValidationEvent += (ss, ee) => InvokeSmart((sss, eee) => UpdateBitmapManagedRegistrantProjected());
      ExceptionInvoker_Add(eds_UpdateProjection);
      es_ColorMatrix = new EventSynchronizer { EnableOnInvalidation = true };
      es_ColorMatrix.ValidationEvent += (ss, ee) => InvokeSmart((sss, eee) => UpdateColorMatrix(ColorMatrixMode));

      // Moving the registrant stores the registration on it and projects it anew.
      ir_Registrator.CoordinateSystemRegistrationChanged += (ss, ee) => { UpdateCoordinateSystemToBitmap(); InvalidateBitmapManagedRegistrantProjected(); };
      ir_Registrator.ToolStripRegistrant.ItemClicked += ir_Registrator_ToolStripRegistrant_ItemClicked;
      ir_Registrator.ToolStripRegistrant.ContextMenuStrip.Opening += ir_Registrator_ToolStripRegistrant_ContextMenuStrip_Opening;

      Controls_Add(ir_Registrator);
      Controls_AddRange(new Control[] { pt_FiducialOffset, un_RefRangeMinR, un_RefRangeMaxR, un_RefRangeMinG, un_RefRangeMaxG, un_RefRangeMinB, un_RefRangeMaxB });
      SizeChanged += UpdateControl;
      BitmapManagedRegistrantProjectedUpdateMode = EventDoubleSynchronizerValidationModes.AfterFirstEdit;
      ShowToolButtonsDefault();
      ResumeLayout(false);
    }

    /// <summary>
    /// Makes a hidden range field for one channel bound. A value the user enters is pushed to the
    /// reference by UpdateReferenceRangeDisplayedToBitmapManaged.
    /// </summary>
    UnitNumberWinCtrl RefRangeField(string Text)
    {
      var un = new UnitNumberWinCtrl { LabelText = Text, Visible = false, UnitId = UnitId.ColorChannel };
      un.ValueEntered += (ss, ee) => UpdateReferenceRangeDisplayedToBitmapManaged();
      return un;
    }

    /// <summary>
    /// Pairs the min and max fields under RangeScalar.Values, so a channel's bounds can be reached
    /// by index.
    /// </summary>
    static ArrayOfAnyType<RangeScalar.Values, UnitNumberWinCtrl> RefRangePair(UnitNumberWinCtrl Min, UnitNumberWinCtrl Max)
    {
      var a = new ArrayOfAnyType<RangeScalar.Values, UnitNumberWinCtrl>();
      a[RangeScalar.Values.min] = Min;
      a[RangeScalar.Values.max] = Max;
      return a;
    }

    #endregion

    #region Controls and texts

    private ImageRegistrationWinCtrl ir_Registrator;
    /// <summary>
    /// The control that overlays the registrant on the reference.
    /// </summary>
    public ImageRegistrationWinCtrl ImageRegistrationWinCtrl => ir_Registrator;

    private PointWinCtrl pt_FiducialOffset;
    private UnitNumberWinCtrl un_RefRangeMinR, un_RefRangeMaxR, un_RefRangeMinG, un_RefRangeMaxG, un_RefRangeMinB, un_RefRangeMaxB;
    private ArrayOfAnyType<ColorChannel, ArrayOfAnyType<RangeScalar.Values, UnitNumberWinCtrl>> un_RefRange;
    private EventDoubleSynchronizer eds_UpdateProjection;
    private EventSynchronizer es_ColorMatrix;
    private ToolStripMenuItem tsmi_RegistrantUpdate, tsmi_BitmapInterpolationMode, tsmi_ColorMatrix, tsmi_FiducialFit;
    private ToolStripSelectorItem tssi_FiducialIsocrossEdit, tssi_BitmapPathSelector;

    private const string pt_FiducialOffset_Text = "fiducial offset";
    private const string pt_FiducialOffset_TextRef = "fiducial offset (zero reference)";
    private const string txt_RegistrationType = "Registration type";
    private const string txt_RecentlyUsedListName = "Recently used";
    private const string txt_RegistrantUpdate = "Registrant update";
    private const string txt_BitmapInterpolationMode = "Interpolation";
    private const string txt_ColorMatrix = "Color leveling";
    private const string txt_FiducialIsocrossEdit = "Fiducial isocross editing";
    private const string txt_FiducialFit = "Fiducial fit";
    private const string txt_MatchIsocenters = "Match isocenters";

    private static IUnitCast unit_Pix => Unit.Pixel.Standard;

    private static string ToLongString(int Value) => Value.ToLongString();
    private static string If(string Text, bool Condition) => Condition ? Text : string.Empty;

    #endregion

    #region Reference and registrant

    private BitmapManaged BitmapManagedReference_, BitmapManagedRegistrant_;
    /// <summary>
    /// True only while BitmapManagedSet replaces the fields, and reset in finally even if an
    /// assignment throws. Code reached from the registrator setters can see from it that the pair
    /// is only half assigned.
    /// </summary>
    private bool BitmapManagedSetActive;

    public BitmapManaged BitmapManagedReference
    {
      get { return BitmapManagedReference_; }
      // Both setters go through BitmapManagedSet, so changing one image keeps the other and still
      // runs the full reassignment.
      set { BitmapManagedSet(value, BitmapManagedRegistrant_); }
    }

    public BitmapManaged BitmapManagedRegistrant
    {
      get { return BitmapManagedRegistrant_; }
      set { BitmapManagedSet(BitmapManagedReference_, value); }
    }

    /// <summary>
    /// Assigns both images: the registrator shows them, the registrant's stored registration to
    /// the reference is taken over, and the projection is renewed.
    /// </summary>
    public void BitmapManagedSet(BitmapManaged Reference, BitmapManaged Registrant)
    {
      // The same pair changes nothing and raises no event.
      if (Reference == BitmapManagedReference_ && Registrant == BitmapManagedRegistrant_) return;
      BitmapManagedSetActive = true;
      try
      {
        // The handler leaves the old reference before the field changes, so frame edits on an
        // image no longer shown cannot move the selection frame.
        if (BitmapManagedReference_ != null) BitmapManagedReference_.FramesChanged -= BitmapManagedReference_FramesChanged;
        BitmapManagedReference_ = Reference;
        if (Reference != null) Reference.FramesChanged += BitmapManagedReference_FramesChanged;
        BitmapManagedRegistrant_ = Registrant;
        // Keeps the reference's ranges as loaded, by CloneSmart, before any range editing. It is
        // null without a reference or without image info.
        BitmapManagedReferenceRangeOrg = Reference != null && Reference.ImageContext.ImageInfo != null ? Reference.ImageContext.ImageInfo.Range.CloneSmart() : null;
        ir_Registrator.BitmapManagedReference = Reference;
        ir_Registrator.BitmapManagedRegistrant = Registrant;
        // A new image with the reference's size and resolution receives later projections. Without
        // a reference it is null, which also makes BitmapManagedRegistrantProjected_UpdateActive
        // false.
        BitmapManagedRegistrantProjected_ = Reference != null ? BitmapManaged.New(Reference.Size, Reference.Resolution) : null;
        // Matches from an earlier pattern fit index the old registrant's fiducials. Clearing them
        // makes all fiducials count again.
        BitmapManagedRegistrant_FiducialsActiveIdxToReference = null;
      }
      finally
      {
        BitmapManagedSetActive = false;
      }
      // These run after finally, so BitmapManagedSetActive is already false when the frame,
      // projection and change events fire.
      BitmapManagedReferenceSelectionFrameUpdate();
      InvalidateBitmapManagedRegistrantProjected();
      BitmapManagedChanged?.Invoke(this, EventArgs.Empty);
    }
    public event EventHandler BitmapManagedChanged;

    private IBitmapF BitmapManagedReference_BitmapF => BitmapManagedReference_?.BitmapF;
    private IBitmapF BitmapManagedRegistrant_BitmapF => BitmapManagedRegistrant_?.BitmapF;

    /// <summary>
    /// The value ranges of the reference as loaded, before range editing.
    /// </summary>
    private ArrayOfAnyType<ColorChannel, IRangeScalar> BitmapManagedReferenceRangeOrg;

    /// <summary>
    /// The registrant projected onto the reference by the registration.
    /// </summary>
    private BitmapManaged BitmapManagedRegistrantProjected_;
    public BitmapManaged BitmapManagedRegistrantProjected => BitmapManagedRegistrantProjected_;
    public event EventHandler BitmapManagedRegistrantProjectedChanged;
    public event EventHandler BitmapManagedRegistrantProjectionDataChanged;
    private IBitmapF BitmapManagedRegistrantProjected_BitmapF_ARGB;
    /// <summary>
    /// True exactly while a projected image exists, that is while a reference is set.
    /// </summary>
    private bool BitmapManagedRegistrantProjected_UpdateActive => BitmapManagedRegistrantProjected_ != null;
    public bool BitmapManagedRegistrantProjected_ProgressStatusRequest = true;
    private readonly CancelEventArgs BitmapManagedRegistrantProjectedEventInvokingArgs = new CancelEventArgs();
    private TimeSpan ts_RegistrantUpdate = TimeSpan.Zero;

    private EventDoubleSynchronizerValidationModes BitmapManagedRegistrantProjectedUpdateMode_;
    /// <summary>
    /// When the projection of the registrant is renewed after the registration changed.
    /// </summary>
    public EventDoubleSynchronizerValidationModes BitmapManagedRegistrantProjectedUpdateMode
    {
      get { return BitmapManagedRegistrantProjectedUpdateMode_; }
      set
      {
        BitmapManagedRegistrantProjectedUpdateMode_ = value;
        // Manual switches the synchronizer off. AfterLastEdit sets the first-edit period to
        // 86,400,000 ms (24 h), so in practice only the 400 ms after the last change triggers. The
        // default branch covers AfterFirstEdit and renews after 1400 ms from the first change or
        // 400 ms from the last. Outside Manual, a running Pause keeps it disabled.
        switch (value)
        {
          case EventDoubleSynchronizerValidationModes.Manual:
            eds_UpdateProjection.Enabled = false;
            break;
          case EventDoubleSynchronizerValidationModes.AfterLastEdit:
            eds_UpdateProjection.ValidationPeriodAfterFirst_ms = 86400000;
            eds_UpdateProjection.ValidationPeriodAfterLast_ms = 400;
            eds_UpdateProjection.Enabled = !Pause_;
            break;
          default:
            eds_UpdateProjection.ValidationPeriodAfterFirst_ms = 1400;
            eds_UpdateProjection.ValidationPeriodAfterLast_ms = 400;
            eds_UpdateProjection.Enabled = !Pause_;
            break;
        }
        BitmapManagedRegistrantProjectedUpdateModeChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    public event EventHandler BitmapManagedRegistrantProjectedUpdateModeChanged;

    public static string BitmapManagedRegistrantProjectedUpdateModeDisplayName(EventDoubleSynchronizerValidationModes Mode)
    {
      switch (Mode)
      {
        case EventDoubleSynchronizerValidationModes.Manual: return "Update button must be clicked to update registrant projection.";
        // These texts repeat the periods set in the mode setter, so both must change together.
        case EventDoubleSynchronizerValidationModes.AfterLastEdit: return "400 ms after last change of the registration the registrant image is projected.";
        case EventDoubleSynchronizerValidationModes.AfterFirstEdit: return "1.4 s after first change or 400 ms after last change of the registration the registrant image is projected.";
      }
      return Mode.ToString();
    }

    private bool Pause_;
    public bool Pause
    {
      get { return Pause_; }
      set
      {
        if (Pause_ == value) return;
        Pause_ = value;
        // Ending a pause does not re-enable the synchronizer in Manual mode.
        eds_UpdateProjection.Enabled = !value && BitmapManagedRegistrantProjectedUpdateMode_ != EventDoubleSynchronizerValidationModes.Manual;
        PauseChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    public event EventHandler PauseChanged;

    private BitmapInterpolationMode BitmapInterpolationMode_ = BitmapInterpolationMode.BiLinear;
    public BitmapInterpolationMode BitmapInterpolationMode
    {
      get { return BitmapInterpolationMode_; }
      set { if (BitmapInterpolationMode_ == value) return; BitmapInterpolationMode_ = value; InvalidateBitmapManagedRegistrantProjected(); }
    }

    private ColorMatrixModes ColorMatrixMode_;
    public ColorMatrixModes ColorMatrixMode
    {
      get { return ColorMatrixMode_; }
      set { if (ColorMatrixMode_ == value) return; ColorMatrixMode_ = value; InvalidateColorMatrix(); }
    }

    /// <summary>
    /// Read through from the registrator on each access.
    /// </summary>
    public CoordinateSystemF CoordinateSystemRegistrationDisplayed => ir_Registrator.CoordinateSystemRegistration;

    #endregion

    #region Frames

    /// <summary>
    /// The first region of interest of the reference, the area the comparison and the color
    /// leveling use.
    /// </summary>
    public BitmapRegionSelector BitmapManagedReferenceSelectionFrame
    {
      get
      {
        // Without a reference there is no frame.
        if (BitmapManagedReference_ == null) return null;
        // Null entries and regions of exclusion are dropped, and the first frame left is taken. If
        // none is left, the result is null.
        var frames = (~BitmapManagedReference_.Frames).Filter(brsx => brsx != null && brsx.RegionType != BitmapRegionSelector.RegionTypes.RegionOfExclusion);
        return frames.Length > 0 ? frames[0] : null;
      }
    }
    public event EventHandler BitmapManagedReferenceSelectionFrameChanged;
    public event EventHandler BitmapManagedReferenceSelectionFrameFrameChanged;

    private BitmapRegionSelector BitmapManagedReferenceSelectionFrame_;

    /// <summary>
    /// Follows the reference's selection frame: the registrator shows it (the Frame items move
    /// it), BitmapManagedReferenceSelectionFrameChanged is raised when it becomes another one, and
    /// BitmapManagedReferenceSelectionFrameFrameChanged (through the selector's FrameChanged) when
    /// its rectangle changes.
    /// </summary>
    private void BitmapManagedReferenceSelectionFrameUpdate()
    {
      BitmapRegionSelector brs = BitmapManagedReferenceSelectionFrame;
      // For the same selector there is no rewiring and no event, so a FramesChanged that keeps the
      // first frame does nothing.
      if (brs == BitmapManagedReferenceSelectionFrame_) return;
      ir_Registrator.Frame = brs;
      // Unsubscribing from the old selector first keeps its later rectangle changes from raising
      // events here.
      if (BitmapManagedReferenceSelectionFrame_ != null) BitmapManagedReferenceSelectionFrame_.FrameChanged -= BitmapManagedReferenceSelectionFrame_FrameChanged;
      BitmapManagedReferenceSelectionFrame_ = brs;
      if (brs != null) brs.FrameChanged += BitmapManagedReferenceSelectionFrame_FrameChanged;
      BitmapManagedReferenceSelectionFrameChanged?.Invoke(this, EventArgs.Empty);
    }

    private void BitmapManagedReference_FramesChanged(object sender, EventArgs e) => BitmapManagedReferenceSelectionFrameUpdate();

    private void BitmapManagedReferenceSelectionFrame_FrameChanged(object sender, EventArgs e) => BitmapManagedReferenceSelectionFrameFrameChanged?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// Preset area fractions for a default frame: 25 %, 50 %, 75 % and 90 % of the image.
    /// </summary>
    private static readonly float[] DefaultSelectorFrameArea_PreDef = new float[] { 0.25f, 0.5f, 0.75f, 0.9f };
    private bool DefaultSelectorFrameArea_CompensateAngle = true;

    /// <summary>
    /// A rectangular region of interest of AreaFraction of the image area, centred.
    /// </summary>
    private static BitmapRegionSelector FrameDefault(Size Size, float AreaFraction)
    {
      // The fraction is clamped to 0..1, and its square root scales both sides, which keeps the
      // image's aspect. For 400 x 300 pixels and 0.25, f = 0.5 gives a 200 x 150 frame at (100,
      // 75).
      float f = (float)Math.Sqrt(Math.Max(0f, Math.Min(1f, AreaFraction)));
      SizeF sz = new SizeF(Size.Width * f, Size.Height * f);
      return new BitmapRegionSelector { Frame = new RectangleF((Size.Width - sz.Width) / 2, (Size.Height - sz.Height) / 2, sz.Width, sz.Height) };
    }

    private bool HideExclusionFrames_;
    public bool HideExclusionFrames
    {
      get { return HideExclusionFrames_; }
      set { if (HideExclusionFrames_ == value) return; HideExclusionFrames_ = value; ir_Registrator.Invalidate(true); }
    }

    #endregion

    #region Fiducials

    /// <summary>
    /// Only these point types take part in a fit. Isocenters and other point types are left out.
    /// </summary>
    private static readonly EnumSet<BitmapPointSelector.PointTypes> PointTypesFiducialsFittable = new EnumSet<BitmapPointSelector.PointTypes>(BitmapPointSelector.PointTypes.FiducialGeneral, BitmapPointSelector.PointTypes.FiducialHorizontal, BitmapPointSelector.PointTypes.FiducialVertical);

    private static BitmapPointSelector[] FiducialsFittable(BitmapManaged bm) => bm != null ? (~bm.Fiducials).Filter(bpsx => PointTypesFiducialsFittable.Contains(bpsx.PointType)) : new BitmapPointSelector[0];

    public BitmapPointSelector[] BitmapManagedRegistrantFiducials => FiducialsFittable(BitmapManagedRegistrant_);
    public BitmapPointSelector[] BitmapManagedReferenceFiducials => FiducialsFittable(BitmapManagedReference_);

    /// <summary>
    /// The registrant fiducials used for the fit: those the last pattern fit matched, else all.
    /// </summary>
    private BitmapPointSelector[] BitmapManagedRegistrantFiducialsUsed
    {
      get
      {
        var fids = BitmapManagedRegistrantFiducials;
        if (BitmapManagedRegistrant_FiducialsActiveIdxToReference == null) return fids;
        // Negative indices and indices past the current list are skipped, and the match order is
        // kept. With 4 fiducials, the matches {2, -1, 0, 7} yield fiducials 2 and 0.
        return BitmapManagedRegistrant_FiducialsActiveIdxToReference.Filter(ix => ix >= 0 && ix < fids.Length).Convert(ix => fids[ix]);
      }
    }

    private int[] BitmapManagedRegistrant_FiducialsActiveIdxToReference;

    private PointF IsoCenterOf(BitmapManaged bm)
    {
      if (bm == null) return PointF.Empty;
      var iso = (~bm.Fiducials).Filter(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter);
      // Takes the first IsoCenter point if there is one, else the image centre. A 512 x 256 image
      // gives (256, 128).
      return iso.Length > 0 ? iso[0].Point : new PointF(0.5f * bm.Width, 0.5f * bm.Height);
    }

    /// <summary>
    /// The isocenter of the registrant (else its centre) in pixels.
    /// </summary>
    public PointF IsoCenterRegistrant => IsoCenterOf(BitmapManagedRegistrant_);
    public PointF IsoCenterReference => IsoCenterOf(BitmapManagedReference_);

    private void BitmapManagedReferenceIsocenter_PointChanged(object sender, EventArgs e)
    {
      InvalidateBitmapManagedRegistrantProjected();
    }

    private void BitmapManagedReferenceIsocenter_IsPointDraggingChanged(object sender, EventArgs e)
    {
      ir_Registrator.Invalidate(true);
    }

    /// <summary>
    /// Zero reference: registrant fiducials stored as the reference for later offsets.
    /// </summary>
    private BitmapPointSelector[] SurrogateReferenceFiducials = new BitmapPointSelector[0];
    private bool SurrogateReferenceFiduciaActive_;

    public void SurrogateReferenceFiducials_Assign()
    {
      CoordinateSystemF cs = ir_Registrator.CoordinateSystemRegistration;
      // New selectors are built from each fiducial, with their points mapped back by ToOrg of the
      // current registration, so later moves of the registrant fiducials leave them unchanged.
      // Without a registration the points are kept as they are.
      SurrogateReferenceFiducials = BitmapManagedRegistrantFiducials.Convert(bpsx => new BitmapPointSelector(bpsx) { Point = cs != null ? cs.ToOrg(bpsx.Point) : bpsx.Point });
      ir_Registrator.Invalidate(true);
    }

    private void SurrogateReferenceFiducials_AssignOriginalFit()
    {
      // Works like SurrogateReferenceFiducials_Assign, but the points stay in registrant pixels,
      // without ToOrg.
      SurrogateReferenceFiducials = BitmapManagedRegistrantFiducials.Convert(bpsx => new BitmapPointSelector(bpsx));
      ir_Registrator.Invalidate(true);
    }

    private void SurrogateReferenceFiducials_Reset()
    {
      SurrogateReferenceFiducials = new BitmapPointSelector[0];
      SurrogateReferenceFiduciaActive = false;
      ir_Registrator.Invalidate(true);
    }

    #endregion

    #region Fiducial fit settings

    private FiducialFitTypes FiducialFitType = FiducialFitTypes.AutoSwitch;

    /// <summary>
    /// The fit that runs: AutoSwitch takes the pattern fit when the registrant has a
    /// registration template with a fiducial pattern, else the isocross fit.
    /// </summary>
    private FiducialFitTypes FiducialFitTypeEffective
    {
      get
      {
        if (FiducialFitType != FiducialFitTypes.AutoSwitch) return FiducialFitType;
        var rt = BitmapManagedRegistrant_?.RegistrationTemplate;
        // A template counts when it has a fiducial pattern or an isocenter. Having no registrant
        // or no template leads to the isocross fit.
        return rt != null && (rt.RegistrationFiducialPattern != null || rt.IsoCenter != null) ? FiducialFitTypes.Pattern : FiducialFitTypes.IsocrossFit;
      }
    }

    private FiducialFitModes FiducialFitMode_ = FiducialFitModes.dXdYdAlpha;
    public FiducialFitModes FiducialFitMode
    {
      get { return FiducialFitMode_; }
      set { FiducialFitMode_ = value; }
    }

    private FiducialAutoFitModes FiducialAutoFitMode_ = FiducialAutoFitModes.Never;
    /// <summary>
    /// When the fiducial fit runs by itself (chosen in the fiducial fit menu).
    /// </summary>
    public FiducialAutoFitModes FiducialAutoFitMode
    {
      get { return FiducialAutoFitMode_; }
      set
      {
        if (FiducialAutoFitMode_ == value) return;
        FiducialAutoFitMode_ = value;
        FiducialAutoFitModeChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    public event EventHandler FiducialAutoFitModeChanged;

    private FiducialEditModes FiducialEditMode = FiducialEditModes.Fiducials;
    private bool FiducialEditModeUserChangeable = true;

    private bool FiducialIsocrossEditing_;
    /// <summary>
    /// Fiducials of the registrant are edited with the mouse on the registrant image.
    /// </summary>
    public bool FiducialIsocrossEditing
    {
      get { return FiducialIsocrossEditing_; }
      set
      {
        if (FiducialIsocrossEditing_ == value) return;
        FiducialIsocrossEditing_ = value;
        // The mouse handlers on the registrant view are attached only while editing. Setting
        // Checked below can come back through the item's CheckedChanged, and the equality check
        // above then ends that loop.
        if (value) ClientControlConnect(); else ClientControlDisconnect();
        if (tssi_FiducialIsocrossEdit != null) tssi_FiducialIsocrossEdit.Checked = value;
      }
    }

    /// <summary>
    /// Axis unit of the pattern fit; (AxisUnitModes)(-1000) takes the registrator's.
    /// </summary>
    public AxisUnitModes FiducialPatternAxisUnitMode { get; set; } = (AxisUnitModes)(-1000);

    /// <summary>
    /// The flips the pattern fit may use.
    /// </summary>
    private FlipType FiducialPatternFlipping = FlipType.FlipNone;

    private bool IsocenterOffsetAdjustment_KeepAngle = true;
    private bool AssignFiducialZeroReferenceAfterFit = false;

    private bool ShowFiducials_ = true;
    public bool ShowFiducials
    {
      get { return ShowFiducials_; }
      set { if (ShowFiducials_ == value) return; ShowFiducials_ = value; ir_Registrator.Invalidate(true); }
    }

    #endregion

    #region Mouse editing of fiducials

    private BitmapPointSelector FiducialDragged;

    private void ClientControl_MouseDown(object sender, MouseEventArgs e)
    {
      // Only a left click on an existing registrant can start a drag.
      if (e.Button != MouseButtons.Left || BitmapManagedRegistrant_ == null) return;
      PointF pt = ir_Registrator.ImageAreaWithAxisWinCtrl_Registrant.ClientControl.ImagePointFrom(e.Location);
      // In IsoCenter mode only isocenter points can be grabbed, otherwise only the fittable
      // fiducials.
      var candidates = FiducialEditMode == FiducialEditModes.IsoCenter
        ? (~BitmapManagedRegistrant_.Fiducials).Filter(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter)
        : BitmapManagedRegistrantFiducials;
      FiducialDragged = null;
      // Picks the nearest candidate within 15 units of the point ImagePointFrom returns. Distances
      // are compared squared, against 225, so no root is taken. A click farther away leaves
      // FiducialDragged null and nothing moves.
      float dmin = 15f * 15f;
      foreach (var bpsx in candidates)
      {
        float d = (bpsx.Point.X - pt.X) * (bpsx.Point.X - pt.X) + (bpsx.Point.Y - pt.Y) * (bpsx.Point.Y - pt.Y);
        if (d < dmin) { dmin = d; FiducialDragged = bpsx; }
      }
    }

    private void ClientControl_MouseMove(object sender, MouseEventArgs e)
    {
      if (FiducialDragged == null || e.Button != MouseButtons.Left) return;
      // The point follows the mouse directly. The projection is invalidated only on release, not
      // on each move.
      FiducialDragged.Point = ir_Registrator.ImageAreaWithAxisWinCtrl_Registrant.ClientControl.ImagePointFrom(e.Location);
      ir_Registrator.Invalidate(true);
    }

    private void ClientControl_MouseUp(object sender, MouseEventArgs e)
    {
      if (FiducialDragged == null) return;
      FiducialDragged = null;
      // Releasing the point renews the projection once for the whole drag.
      InvalidateBitmapManagedRegistrantProjected();
    }

    private void ClientControl_KeyDown(object sender, KeyEventArgs e)
    {
      // Leaving editing through the property also detaches the mouse handlers.
      if (e.KeyCode == Keys.Escape) FiducialIsocrossEditing = false;
    }

    private void ClientControl_SizeChanged(object sender, EventArgs e)
    {
      ir_Registrator.Invalidate(true);
    }

    #endregion

    #region Tool buttons

    private bool ShowRegistrantUpdate_, ShowBitmapInterpolationMode_, ShowColorMatrix_, ShowFiducialIsocrossEdit_, ShowFiducialsFit_;
    public bool ToolStripShowUpdateUserChangeable { get; set; } = true;
    public bool ToolStripItemBitmapInterpolationModeUserChangeable { get; set; } = true;
    public bool ToolStripItemColorMatrixUserChangeable { get; set; } = true;
    public bool ToolStripItemFiducialIsocrossEditUserChangeable { get; set; } = true;
    public bool ToolShowFiducialOffsetUserChangeable { get; set; } = true;
    public bool ToolShowRefRangeUserChangeable { get; set; } = true;

    /// <summary>
    /// These positions chain: interpolation goes after update, colour leveling after the last of
    /// those two, and isocross editing after the last of all three that exists. The items keep
    /// their order whichever ones are shown.
    /// </summary>
    private int pos_ToolStripItemInterpolationMode => ToolStripIndexAfter(tsmi_RegistrantUpdate);
    private int pos_ToolStripItemColorMatrix => ToolStripIndexAfter(tsmi_BitmapInterpolationMode ?? tsmi_RegistrantUpdate);
    private int pos_ToolStripItemFiducialIsocrossEdit => ToolStripIndexAfter(tsmi_ColorMatrix ?? tsmi_BitmapInterpolationMode ?? tsmi_RegistrantUpdate);

    private int ToolStripIndexAfter(ToolStripItem Item)
    {
      var items = ir_Registrator.ToolStripRegistrant.Items;
      // An item that was never made, or is not on the strip, gives -1, and the new item then goes
      // at the end.
      int i = Item != null ? items.IndexOf(Item) : -1;
      return i >= 0 ? i + 1 : items.Count;
    }

    ToolStripMenuItem ToolStripMenuItemWithMenu(ref ToolStripMenuItem tsmi, Image Image, string ToolTipText, Func<ToolStripItemCollection, int> AddMenuItems)
    {
      // Made once and cached in the ref field. Later calls with another icon size return the
      // existing item unchanged.
      if (tsmi == null)
      {
        var item = new ToolStripMenuItem(Image) { ToolTipText = ToolTipText, DisplayStyle = ToolStripItemDisplayStyle.Image };
        // The drop-down is cleared and refilled by AddMenuItems each time it opens. The separator
        // added below gives the item drop-down content before the first opening.
        item.DropDownOpening += (ss, ee) => { item.DropDownItems.Clear(); AddMenuItems(item.DropDownItems); };
        item.DropDownItems.Add(new ToolStripSeparator());
        tsmi = item;
      }
      return tsmi;
    }

    private ToolStripItem ToolStripItemRegistrantUpdate(IconSize IconSize) =>
      ToolStripMenuItemWithMenu(ref tsmi_RegistrantUpdate, xxx_RegistrantUpdate_Image(IconSize), txt_RegistrantUpdate, tsic => AddMenuItem_RegistrantUpdate(tsic));

    private ToolStripItem ToolStripItemBitmapInterpolationMode(IconSize IconSize) =>
      ToolStripMenuItemWithMenu(ref tsmi_BitmapInterpolationMode, xxx_BitmapInterpolationMode_Image(IconSize), txt_BitmapInterpolationMode, tsic => AddMenuItem_BitmapInterpolationMode(tsic));

    private ToolStripItem ToolStripItemColorMatrix(IconSize IconSize) =>
      ToolStripMenuItemWithMenu(ref tsmi_ColorMatrix, xxx_ColorMatrix_Image(IconSize), txt_ColorMatrix, tsic => AddMenuItem_ColorMatrix(tsic));

    private ToolStripItem ToolStripItemFiducialFit(IconSize IconSize) =>
      ToolStripMenuItemWithMenu(ref tsmi_FiducialFit, xxx_FiducialFit_Image(IconSize), txt_FiducialFit, tsic => AddMenuItem_Fiducials(tsic));

    private ToolStripItem ToolStripItemFiducialIsocrossEdit(IconSize IconSize)
    {
      if (tssi_FiducialIsocrossEdit == null)
      {
        tssi_FiducialIsocrossEdit = new ToolStripSelectorItem { ToolTipText = txt_FiducialIsocrossEdit };
        tssi_FiducialIsocrossEdit.Images(xxx_FiducialIsocrossEdit_Image(IconSize));
        // Together with the FiducialIsocrossEditing setter this keeps the button and the editing
        // state in step both ways.
        tssi_FiducialIsocrossEdit.CheckedChanged += (ss, ee) => FiducialIsocrossEditing = tssi_FiducialIsocrossEdit.Checked;
      }
      return tssi_FiducialIsocrossEdit;
    }

    public ToolStripItem ToolStripItemBitmapPathSelector(IconSize IconSize)
    {
      if (tssi_BitmapPathSelector == null)
      {
        tssi_BitmapPathSelector = new ToolStripSelectorItem { ToolTipText = "Path profile" };
        tssi_BitmapPathSelector.Images(BitmapPathSelector.Shapes.Line.ToIcon().ToBitmap(IconSize));
      }
      return tssi_BitmapPathSelector;
    }

    public bool ShowBitmapPathSelector { get; set; }

    /// <summary>
    /// Shows the reference range fields and the fiducial offset field.
    /// </summary>
    public void ShowTools(bool ShowRefRangeMin, bool ShowRefRangeMax, bool ShowRefRangeSameRGB, bool ShowFiducialOffset)
    {
      this.ShowRefRangeMin = ShowRefRangeMin;
      this.ShowRefRangeMax = ShowRefRangeMax;
      this.ShowRefRangeSameRGB = ShowRefRangeSameRGB;
      this.ShowFiducialOffset = ShowFiducialOffset;
      // With ShowRefRangeSameRGB, only the R fields are shown; G and B stay hidden.
      bool rgb = !ShowRefRangeSameRGB;
      un_RefRangeMinR.Visible = ShowRefRangeMin;
      un_RefRangeMaxR.Visible = ShowRefRangeMax;
      un_RefRangeMinG.Visible = un_RefRangeMinB.Visible = ShowRefRangeMin && rgb;
      un_RefRangeMaxG.Visible = un_RefRangeMaxB.Visible = ShowRefRangeMax && rgb;
      pt_FiducialOffset.Visible = ShowFiducialOffset;
      // Relayout, since the set of visible fields changed.
      UpdateControl();
    }

    public bool ShowRefRangeMin { get; private set; }
    public bool ShowRefRangeMax { get; private set; }
    public bool ShowRefRangeSameRGB { get; private set; } = true;
    public bool ShowFiducialOffset { get; private set; }

    #endregion

    #region Path selector

    private BitmapPathSelector BitmapPathSelector_;
    public BitmapPathSelector BitmapPathSelector
    {
      get { return BitmapPathSelector_; }
      set
      {
        if (BitmapPathSelector_ == value) return;
        BitmapPathSelector_ = value;
        BitmapPathSelectorChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    public event EventHandler BitmapPathSelectorChanged;

    private static readonly HistoryBuffer<BitmapPathSelectorField> BitmapPathSelectorHistory = new HistoryBuffer<BitmapPathSelectorField>() { LengthMax = 16 };

    #endregion

    #region Serialization

    public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_";
      // Keys 1 to 6 go under prefix_. The order of the bool array must match the indices 0 to 8
      // that SetObjectData reads.
      info.AddValue(prefix + 1.ToString(), (int)FiducialFitType);
      info.AddValue(prefix + 2.ToString(), (int)FiducialFitMode_);
      info.AddValue(prefix + 3.ToString(), (int)BitmapManagedRegistrantProjectedUpdateMode_);
      info.AddValue(prefix + 4.ToString(), (int)BitmapInterpolationMode_);
      info.AddValue(prefix + 5.ToString(), (int)ColorMatrixMode_);
      info.AddValue(prefix + 6.ToString(), new bool[] { ShowRegistrantUpdate_, ShowBitmapInterpolationMode_, ShowColorMatrix_, ShowFiducialIsocrossEdit_, ShowFiducialsFit_, IsocenterOffsetAdjustment_KeepAngle, AssignFiducialZeroReferenceAfterFit, ShowFiducials_, HideExclusionFrames_ });
    }

    public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_";
      FiducialFitType = (FiducialFitTypes)info.GetInt32(prefix + 1.ToString());
      FiducialFitMode_ = (FiducialFitModes)info.GetInt32(prefix + 2.ToString());
      // The update mode goes through its property, so the synchronizer's periods and Enabled are
      // set again. The fit type and fit mode are written straight to their fields, without events.
      BitmapManagedRegistrantProjectedUpdateMode = (EventDoubleSynchronizerValidationModes)info.GetInt32(prefix + 3.ToString());
      BitmapInterpolationMode = (BitmapInterpolationMode)info.GetInt32(prefix + 4.ToString());
      ColorMatrixMode = (ColorMatrixModes)info.GetInt32(prefix + 5.ToString());
      bool[] b = info.GetValue(prefix + 6.ToString(), typeof(bool[])) as bool[];
      // An array shorter than nine entries leaves the tool buttons and these flags as they are.
      if (b != null && b.Length >= 9)
      {
        ShowToolButtons(b[0], b[1], b[2], b[3], b[4]);
        IsocenterOffsetAdjustment_KeepAngle = b[5];
        AssignFiducialZeroReferenceAfterFit = b[6];
        ShowFiducials = b[7];
        HideExclusionFrames = b[8];
      }
    }

    #endregion
  
    #region Image views

    /// <summary>The registrant view of the registrator.</summary>
    public ImageAreaWithAxisWinCtrl ImageAreaWithAxisWinCtrl_Registrant => ir_Registrator.ImageAreaWithAxisWinCtrl_Registrant;
    /// <summary>The reference view of the registrator.</summary>
    public ImageAreaWithAxisWinCtrl ImageAreaWithAxisWinCtrl_Reference => ir_Registrator.ImageAreaWithAxisWinCtrl_Reference;

    private static BitmapPointSelectorPointInputDialog BitmapPointSelectorPointInputDialog_;
    /// <summary>Shared dialog for the numeric input of a point's position (made on first use).</summary>
    public static BitmapPointSelectorPointInputDialog BitmapPointSelectorPointInputDialog
    {
      get
      {
        // A disposed dialog is replaced. Being static, the dialog is shared by all registration
        // controls.
        if (BitmapPointSelectorPointInputDialog_ == null || BitmapPointSelectorPointInputDialog_.IsDisposed)
          BitmapPointSelectorPointInputDialog_ = new BitmapPointSelectorPointInputDialog();
        return BitmapPointSelectorPointInputDialog_;
      }
    }

    #endregion

    #region IGraphicsContentControl

    /// <summary>
    /// Content is the registrant image with its axes.
    /// </summary>
    public void DrawContentToBitmap(Bitmap Bitmap, Rectangle BitmapTargetBound)
    {
      ir_Registrator.ImageAreaWithAxisWinCtrl_Registrant.DrawContentToBitmap(Bitmap, BitmapTargetBound);
    }

    public Size ContentSize => ir_Registrator.ImageAreaWithAxisWinCtrl_Registrant.ContentSize;

    public Size SizeFromContentSize(Size ContentSize)
    {
      Size s = ir_Registrator.ImageAreaWithAxisWinCtrl_Registrant.SizeFromContentSize(ContentSize);
      // Adds everything around the registrant view to the size it needs for the content. If that
      // size is 400 x 300, a 600 x 500 control with a 450 x 350 view returns 550 x 450.
      return new Size(s.Width + Width - ir_Registrator.ImageAreaWithAxisWinCtrl_Registrant.Width, s.Height + Height - ir_Registrator.ImageAreaWithAxisWinCtrl_Registrant.Height);
    }

    #endregion
}
}
