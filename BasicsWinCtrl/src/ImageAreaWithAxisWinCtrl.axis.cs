/*
 * Exposes the image-with-axis control's overlay, coordinate-system, rotation-pole, stretch, color
 * and axis settings. Most of them forward property values and event subscriptions straight to the
 * inner ImageAreaControl_. The properties that keep their own state follow one pattern: normalize
 * the value, return if it is unchanged, store it, refresh the dependent parts, then raise the
 * matching Changed event. The public CoordinateSystem is the inner image system with the relative
 * image stretch removed, and assigning it composes that stretch back in.
 * StretchFactorImageRelative, StretchPointImageRelative and the rotation pole therefore meet in
 * these two conversions. Screen refreshes are skipped while SetObjectDataActive is set and, for
 * axis changes, until the control is Loaded.
 */
namespace BasicsWinCtrl {
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics.CodeAnalysis;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.Drawing.Imaging;
  using System.Linq;
  using System.Reflection;
  using System.Security;
  using System.Security.Permissions;
  using System.Windows.Forms;
  using System.Xml.Serialization;
  using Basics;
  using ExceptionList = System.Collections.Generic.List<System.Exception>;

  public partial class ImageAreaWithAxisWinCtrl: BaseControl, IAxisUnitMode, IRecurSerializable, ICoordinateTransition, IImageHitTest, IGraphicsContentControl {
    /// <summary>
    /// No field backs this here; the value lives in the inner control, and its own
    /// ImageOverlayShownChanged event is exposed below.
    /// </summary>
    [Category("Behavior")]
    [DefaultValue(typeof(bool), "false")]
    [Description("If set to true, the Image can be overlain by an overlay Image.")]
    virtual public bool ImageOverlayShown {
      get { return ImageAreaControl_.ImageOverlayShown; }
      set { ImageAreaControl_.ImageOverlayShown = value; }
    }

    [Category("Property Changed")]
    [Browsable(true)]
    [Description("Invoked when the ImageOverlayShown property has changed.")]
    virtual public event EventHandler ImageOverlayShownChanged {
      // Handlers are attached to the inner control's event; this control keeps no handler list of
      // its own for it.
      add { ImageAreaControl_.ImageOverlayShownChanged += value; }
      remove { ImageAreaControl_.ImageOverlayShownChanged -= value; }
    }
    
    /// <summary>Returns the rectngle from the Image that is visible on the Client Area of the associated ImageAreaControl.</summary>
    [Browsable(false)]
    public Rectangle ImageRectangleVisible {
      get { return ImageAreaControl_.ImageRectangleVisible; }
    }

    /// <summary>Returns the ImageArea size of the associated ImageAreaControl.</summary>
    [Browsable(false)]
    public Size ImageAreaSize {
      // Uses the inner control's ClientSize, so its non-client border is not counted.
      get { return ImageAreaControl_.ClientSize; }
    }

    [Browsable(false)]
    public PointF StretchFactorResolutionImageVsImageOverlay {
      get { return ImageAreaControl_.StretchFactorResolutionImageVsImageOverlay; }
    }

    /// <summary>
    /// Forwarded unchanged; the matching of image and overlay locations is done entirely by the
    /// inner control.
    /// </summary>
    public void MatchImageLocations(PointF ImagePoint, PointF ImageOverlayPoint) {
      ImageAreaControl_.MatchImageLocations(ImagePoint, ImageOverlayPoint);
    }

    public bool AdjustForResolutionImageVsImageOverlay {
      get { return ImageAreaControl_.AdjustForResolutionImageVsImageOverlay; }
      set { ImageAreaControl_.AdjustForResolutionImageVsImageOverlay = value; }
    }

    public event EventHandler AdjustForResolutionImageVsImageOverlayChanged {
      add { ImageAreaControl_.AdjustForResolutionImageVsImageOverlayChanged += value; }
      remove { ImageAreaControl_.AdjustForResolutionImageVsImageOverlayChanged -= value; }
    }
    /// <summary>
    /// Adds the relative image stretch to an unstretched system. It builds a system with scale
    /// StretchFactorImageRelative, angle 0 and a shift, and composes that onto the given system.
    /// The shift is the top-left of a rectangle of the stretched image size IScaled, which
    /// ToRectangle places against the stretch point RestrictPt within the unstretched bounds
    /// OrgBound. ShiftOrg stays empty, so the subtraction leaves that top-left as it is. The method
    /// reads Image.Size, so it expects an image to be present.
    /// </summary>
    public CoordinateSystemF CoordinateSystemFromStretchImageRelativeComposite(CoordinateSystemF CoordinateSystem) {
      RectangleF OrgBound = (RectangleF) Image.Size.ToRectangle();
      SizeF IScaled = Image.Size.ToSizeF().Stretch(StretchFactorImageRelative);
      PointF RestrictPt_Relative = StretchPointImageRelative;
      // Converts the relative stretch point into pixel coordinates of the unstretched image
      // bounds.
      PointF RestrictPt = RestrictPt_Relative.Scale(OrgBound);
      PointF ShiftOrg = PointF.Empty;
      PointF ShiftRestrict = RestrictPt.ToRectangle(IScaled, RestrictPt, OrgBound).TopLeft();
      return CoordinateSystem.Composite(new CoordinateSystemF(StretchFactorImageRelative, 0, ShiftRestrict.Subtract(ShiftOrg)));
    }
    /// <summary>
    /// Reverse path of the composite method. It strips a pure stretch system, with the same factor
    /// and angle 0, from the given system.
    /// </summary>
    public CoordinateSystemF CoordinateSystemFromStretchImageRelativeDecomposite(CoordinateSystemF CoordinateSystem) {
      CoordinateSystemF CoordinateSystemOut = CoordinateSystem.Decomposite(new CoordinateSystemF(StretchFactorImageRelative, 0));
      PointF StretchPoint = StretchPointImage;
      // Shifts the output origin by the difference between where StretchPointImage maps to in the
      // input system and where it maps to in the bare decomposite. For example, (40, 30) in the
      // input and (25, 10) in the decomposite give a shift of (15, 20). This difference ties the
      // result to the stretch point.
      CoordinateSystemOut.ShiftOrg(CoordinateSystem.ToOrg(StretchPoint).Subtract(CoordinateSystemOut.ToOrg(StretchPoint)));
      return CoordinateSystemOut;
    }

    [Category("Coordinate System")]
    [Browsable(false)]
    [Description("CoordinateSystem of Image prior to stretching, but stretched by StretchFactorOverlay.")]
    virtual public CoordinateSystemF CoordinateSystemWithStretchImageRelative {
      // note: true CoordinateSystemStretched property hide.
      // generation of true CoordinateSystemStretched is too slow for mouse tool clicking like
      // moving of the CoordinateSystemRotationPole 
      get { return ImageAreaControl_.CoordinateSystemImage; }
      // Writes the inner system directly, with no stretch composition, no re-entrancy guard and no
      // pole update, unlike the CoordinateSystem setter.
      set { ImageAreaControl_.CoordinateSystemImage = value; }
    }
    /// <summary>
    /// Uses the same test as the CoordinateSystem getter, but on a caller-supplied system. A
    /// stretch counts only when StretchFactorImageRelative is regular, non-empty and not near
    /// StretchFactorNeutral; otherwise the input comes back as it is.
    /// </summary>
    public CoordinateSystemF CoordinateSystemWithOutStretchImageRelative(CoordinateSystemF CoordinateSystemWithStretchImageRelative) {
      return  StretchFactorImageRelative.IsRegularAndNonEmpty() && !StretchFactorImageRelative.Subtract(StretchFactorNeutral).IsNearEmpty()
        ? CoordinateSystemFromStretchImageRelativeDecomposite(CoordinateSystemWithStretchImageRelative)  // stretch back to nonstretched system
        : CoordinateSystemWithStretchImageRelative;
    }

    [Category("OverlayRotatePole")]
    [Browsable(true)]
    [DefaultValue(typeof(bool), "true")]
    [Description("If true, rotation pole dragging in the allowed by MouseMove messages.")]
    public bool CoordinateSystemRotationPoleDraggingAllowed {
      get { return CoordinateSystemRotationPoleDraggingAllowed_; }
      set {
        if (CoordinateSystemRotationPoleDraggingAllowed_ == value)
          return;

        CoordinateSystemRotationPoleDraggingAllowed_ = value;
        // Only the off case writes the selector's own dragging flag here.
        if (!CoordinateSystemRotationPoleDraggingAllowed_)
          bps_CoordinateSystemRotationPole.PointDraggingAllowed = false;

        // The refresh runs for both on and off changes, after the selector flag is written and
        // before the event fires.
        xxx_RotationPole_Update();
        if (CoordinateSystemRotationPoleDraggingAllowedChanged != null)
          CoordinateSystemRotationPoleDraggingAllowedChanged(this, EventArgs.Empty);
      }
    }
    virtual public event EventHandler CoordinateSystemRotationPoleDraggingAllowedChanged;

    [Category("Coordinate System")]
    [Browsable(false)]
    [Description("CoordinateSystem of Image prior to stretching. If stretching is extreme, zoomed stretching reverts to unstretched transform. If stretching is used, CoordinateSystemRotationPole moves with the image.")]
    public CoordinateSystemF CoordinateSystem {
      get {
        // Returns the unstretched view. When the relative stretch applies, the decomposite is
        // recomputed on every read, so frequent reads each pay for a full decomposition.
        return  StretchFactorImageRelative.IsRegularAndNonEmpty() && !StretchFactorImageRelative.Subtract(StretchFactorNeutral).IsNearEmpty()
          ? CoordinateSystemFromStretchImageRelativeDecomposite(ImageAreaControl_.CoordinateSystemImage)
          : ImageAreaControl_.CoordinateSystemImage;
      }
      set {
        // Re-entrancy guard: an assignment reached while an earlier assignment is still running is
        // ignored without notice.
        if (CoordinateSystemActive)
          return;

        CoordinateSystemActive = true;
        try {
          // A null value stands for a default-constructed system rather than for clearing the
          // coordinate system.
          if (value == null)
            value = new CoordinateSystemF();

          // The stretch is composed in under the same condition the getter uses to remove it, so a
          // value read and assigned back passes through the inner system consistently.
          if (StretchFactorImageRelative.IsRegularAndNonEmpty() && !StretchFactorImageRelative.Subtract(StretchFactorNeutral).IsNearEmpty())
            value = CoordinateSystemFromStretchImageRelativeComposite(value); // stretch to stretched system


          // If the value is unchanged, judged by SameAs, the write, the pole move and
          // UpdateOffsetAndAngle are all skipped.
          if (!value.SameAs(ImageAreaControl_.CoordinateSystemImage)) {
            ImageAreaControl_.CoordinateSystemImage = value;
            // With MoveWithImage on, the pole is reassigned to its last known image pixel. That
            // pixel is converted through the new system, so the selector point moves with the
            // image.
            if (CoordinateSystemRotationPoleMoveWithImage)
              CoordinateSystemRotationPoleImagePixel = CoordinateSystemRotationPolePointImagePixelLastKnown;

            UpdateOffsetAndAngle();
          }
        } catch (Exception Ex) {
          // Failures are reported through ExceptionRequest instead of reaching the caller; finally
          // still clears the guard.
          ExceptionRequest(GetType().Name + ".CoordinateSystem_set: Exception assigning coordinate system.", Ex);
        } finally {
          CoordinateSystemActive = false;
        }
      }
    }

    [Category("Property Changed")]
    [Browsable(true)]
    [Description("Invoked when the CoordinateSystemUser property has changed.")]
    virtual public event EventHandler CoordinateSystemChanged {
      // Raised by the inner control for its image system; the setter above writes that system only
      // when SameAs reports a difference.
      add { ImageAreaControl_.CoordinateSystemImageChanged += value; }
      remove { ImageAreaControl_.CoordinateSystemImageChanged -= value; }
    }

    /// <summary>
    /// Fires when any of the Coordinate System generation Data changes.
    /// </summary>
    /// <remarks>This event is useful when you want to follow changes of the Coordinate System generation data. IT will not fire, when the coordinate system is changed
    /// through space transforms, without changing the Coordinate System generation data.</remarks>
    [Category("Value Changed")]
    [Description("Fires when any of the Coordinate System generation Data changes.")]
    virtual public event EventHandler CoordinateSystemDataChanged {
      add { ImageAreaControl_.CoordinateSystemImageDataChanged += value; }
      remove { ImageAreaControl_.CoordinateSystemImageDataChanged -= value; }
    }   

    [Category("CoordinateSystemRotationPole")]
    [Description("Number format for angle display.")]
    virtual public CoordinateSystemToolModes CoordinateSystemToolMode {
      get { return CoordinateSystemToolMode_; }
      set {
        if (CoordinateSystemToolMode_ == value)
          return;

        CoordinateSystemToolMode_ = value;
        // Each tool mode is mapped to a pointer style of the pole selector through ToPointerStyle,
        // so the pole marker's appearance follows the mode.
        bps_CoordinateSystemRotationPole.PointerStyle = CoordinateSystemToolMode_.ToPointerStyle();
        if (CoordinateSystemToolModeChanged != null)
          CoordinateSystemToolModeChanged(this, EventArgs.Empty);
      }
    }
    [Category("CoordinateSystemRotationPole")]
    virtual public event EventHandler CoordinateSystemToolModeChanged;

    /// <summary>
    /// Dtermines if a Point on the <see cref="ControlClientPaint"/> is at the screen location of the bps_CoordinateSystemRotationPole.
    /// </summary>
    /// <param name="Location">Point to test.</param>
    /// <param name="dx">Tolerance of x distance.</param>
    /// <param name="dy">Tolerance of y distance.</param>
    /// <returns>A <see cref="BitmapPointSelector.HitTestInfo"/></returns>
    public BitmapPointSelector.HitTestInfo CoordinateSystemRotationPoleHitTest(Point Location, int dx, int dy) {
      // The location and the dx, dy tolerances are passed to the selector's HitTest unchanged.
      return bps_CoordinateSystemRotationPole.HitTest(Location, dx, dy);
    }

    [Browsable(false)]
    public PointF CoordinateSystemRotationPoleOverlay {
      // The raw point of the pole selector in the selector's own coordinates; the other pole
      // properties convert from and to this value.
      get { return bps_CoordinateSystemRotationPole.Point; }
      set {
        // Equal values return early, so the selector is not written again.
        if (bps_CoordinateSystemRotationPole.Point == value)
          return;

        bps_CoordinateSystemRotationPole.Point = value;
      }
    }
    public event EventHandler CoordinateSystemRotationPoleOverlayChanged {
      add { bps_CoordinateSystemRotationPole.PointChanged += value; }
      remove { bps_CoordinateSystemRotationPole.PointChanged -= value; }
    }

    /// <summary>
    /// The pole position as a fraction of the overlay size; reads give Empty when there is no
    /// overlay or it has zero size.
    /// </summary>
    private PointF CoordinateSystemRotationPoleRelativeOverlay {
      get {
        Image Image_ = ImageOverlay;
        return Image_ == null || Image_.Size.IsEmpty
          ? PointF.Empty
          : CoordinateSystemRotationPoleOverlay.ToRelative((RectangleF) Image_.Size.ToRectangle());
      }
      set {
        // Without a usable overlay, the assignment is dropped and reported through
        // ExceptionRequest.
        if (ImageOverlay == null || ImageOverlay.Size.IsEmpty) {
          ExceptionRequest(GetType().Name + ".CoordinateSystemRotationPoleOverlayRelative_set: Unable to assign relative CoordinateSystemRotationPoleOverlay when ImageOverlay is null or zero sized.");
        } else {
          // Non-finite or otherwise irregular values fall back to Empty before being scaled into
          // the overlay rectangle.
          if (!value.IsRegular())
            value = PointF.Empty;

          CoordinateSystemRotationPoleOverlay = value.Scale((RectangleF) ImageOverlay.Size.ToRectangle());
        }
      }
    }

    [Browsable(false)]
    public PointF CoordinateSystemRotationPoleOriginal {
      // Converts the selector point into unstretched coordinates by multiplying by
      // StretchFactorOverlay. For example, selector point (100, 50) with factor (2, 2) gives (200,
      // 100).
      get { return bps_CoordinateSystemRotationPole.Point.Multiply(StretchFactorOverlay); }
      set {
        // Irregular values are ignored. Otherwise the point is first restricted to the inner
        // control's Size rectangle and then divided by StretchFactorOverlay; for example, (200,
        // 100) with factor (2, 2) stores (100, 50).
        if (value.IsRegular())
          bps_CoordinateSystemRotationPole.Point = value.Restrict((RectangleF) ImageAreaControl_.Size.ToRectangle()).Divide(StretchFactorOverlay);
      }
    }
    [Browsable(false)]
    public PointF CoordinateSystemRotationPoleImagePixel {
      // Uses the inner control's full CoordinateSystemImageStretched, not the faster
      // CoordinateSystemImage, mapping original coordinates to image pixels with FromOrg. The
      // setter applies the inverse ToOrg and then the restriction in
      // CoordinateSystemRotationPoleOriginal.
      get { return ImageAreaControl_.CoordinateSystemImageStretched.FromOrg(CoordinateSystemRotationPoleOriginal); }
      set {
        PointF pt = ImageAreaControl_.CoordinateSystemImageStretched.ToOrg(value);
        CoordinateSystemRotationPoleOriginal = pt;
      }
    }
    [Browsable(false)]
    public PointF CoordinateSystemRotationPoleRelativeImage {
      get {
        // The pole's pixel position turned into a fraction of the Image rectangle by ToRelative;
        // Empty when there is no image or it has zero size.
        Image Image_ = Image;
        return Image_ == null || Image_.Size.IsEmpty
          ? PointF.Empty
          : CoordinateSystemRotationPoleImagePixel.ToRelative((RectangleF) Image_.Size.ToRectangle());
      }
      set {
        if (Image == null || Image.Size.IsEmpty) {
          // Unlike the overlay variant, a missing or empty image is reported through
          // ProgressStatusRequest, and the value is dropped.
          ProgressStatusRequest(GetType().Name + ".CoordinateSystemRotationPoleRelativeImage_set: Unable to assign relative CoordinateSystemRotationPoleImage when Image is null or zero sized.");
        } else {
          if (!value.IsRegular())
            value = PointF.Empty;

          // Scaling to the current image size lets a stored relative position be put back after
          // the image system changes; the StretchFactorImageRelative setter restores the pole this
          // way.
          CoordinateSystemRotationPoleImagePixel = value.Scale((RectangleF) Image.Size.ToRectangle());
        }
      }
    }

    [Category("CoordinateSystemRotationPole")]
    [Description("If true, then the previous Point on the camera image will be marked by the marker in the ImageArea control.")]
    public Color CoordinateSystemRotationPoleColor {
      get { return bps_CoordinateSystemRotationPole.PointerColor; }
      // There is no equality check: every assignment sets the selector color and refreshes the
      // pole.
      set {
        bps_CoordinateSystemRotationPole.PointerColor = value;
        xxx_RotationPole_Update();
      }
    }

    [Category("Behavior")]
    [DefaultValue(typeof(bool), "false")]
    [Description("If true, then the previous Point on the camera image will be marked by the marker in the ImageArea control.")]
    virtual public bool CoordinateSystemRotationPoleVisible {
      get { return CoordinateSystemRotationPoleVisible_; }
      set {
        if (CoordinateSystemRotationPoleVisible_ == value)
          return;

        CoordinateSystemRotationPoleVisible_ = value;
        // Visibility works by attaching the selector to the inner control as its client control,
        // or detaching it with null.
        bps_CoordinateSystemRotationPole.ClientControl = CoordinateSystemRotationPoleVisible_ ? ImageAreaControl_ : null;
        if (CoordinateSystemRotationPoleVisibleChanged != null)
          CoordinateSystemRotationPoleVisibleChanged(this, EventArgs.Empty);
      }
    }
    [Category("Property Changed")]
    [Browsable(true)]
    [Description("Event that fires when CoordinateSystemRotationPoleVisible property has changed.")]
    virtual public event EventHandler CoordinateSystemRotationPoleVisibleChanged;

    [Category("Behavior")]
    [DefaultValue(typeof(bool), "false")]
    [Description("If true, then the previous Point on the camera image will be marked by the marker in the ImageArea control.")]
    public bool CoordinateSystemRotationPoleMoveWithImage {
      // Only stores the flag. The CoordinateSystem setter and the StretchFactorImageRelative
      // setter read it to carry the pole along with the image.
      get { return CoordinateSystemRotationPoleMoveWithImage_; }
      set {
        if (CoordinateSystemRotationPoleMoveWithImage_ == value)
          return;

        CoordinateSystemRotationPoleMoveWithImage_ = value;
        if (CoordinateSystemRotationPoleMoveWithImageChanged != null)
          CoordinateSystemRotationPoleMoveWithImageChanged(this, EventArgs.Empty);
      }
    }
    [Category("Property Changed")]
    [Browsable(true)]
    [Description("Invoked when the CoordinateSystemToolMoveWithImage property has changed.")]
    virtual public event EventHandler CoordinateSystemRotationPoleMoveWithImageChanged;
    
    [Category("MouseTool_CoordinateSystemRotatePoleCross")]
    [Description("If true, then using interactive mouse rotation tools is permitted. Interactive mouse rotation tools.")]
    public bool CoordinateSystemChangeable {
      // Forwarded to the inner control, which holds the permission for the interactive rotation
      // tools.
      get { return ImageAreaControl_.CoordinateSystemChangeable; }
      set { ImageAreaControl_.CoordinateSystemChangeable = value; }
    }
    [Category("Behavior")]
    [Browsable(true)]
    [Description("Invoked when the CoordinateSystemChangeable property has changed.")]
    virtual public event EventHandler CoordinateSystemChangeableChanged {
      add { ImageAreaControl_.CoordinateSystemChangeableChanged += value; }
      remove { ImageAreaControl_.CoordinateSystemChangeableChanged -= value; }
    }

    /// <summary>
    /// If true, the bt_Decelerate button is available and mouse moves no longer triggers
    /// drawing without explicitly striking the bt_Decelerate button.
    /// </summary>
    [Category("MouseTool_CoordinateSystemRotatePoleCross")]
    [Description("If true, the bt_Decelerate button is available and mouse moves no longer triggers drawing without explicitly striking the bt_Decelerate button.")]
    public bool CoordinateSystemToolDecelerate {
      get { return CoordinateSystemToolDecelerate_; }
      set {
        if (CoordinateSystemToolDecelerate_ == value)
          return;

        // The flag is stored before the two refresh calls, so they can read the new value.
        CoordinateSystemToolDecelerate_ = value;
        xxx_Decelerate_Update();
        bt_MoveRotate_Update();
        if (CoordinateSystemToolDecelerateChanged != null)
          CoordinateSystemToolDecelerateChanged(this, EventArgs.Empty);
      }
    }
    /// <summary>
    /// Event that fires when <see cref="CoordinateSystemToolDecelerate"/> changes value.
    /// </summary>
    [Category("Cod-Generated Bind-To-Property Changed")]
    [Description("Event that fires when CoordinateSystemToolDecelerate changes value.")]
    virtual public event EventHandler CoordinateSystemToolDecelerateChanged;

    public bool MouseEventHandlingPermitted {
      get { return MouseEventHandlingPermitted_; }
      set {
        if (MouseEventHandlingPermitted_ == value)
          return;

        // Stored before the pole refresh, so that the refresh can read the new permission.
        MouseEventHandlingPermitted_ = value;
        xxx_RotationPole_Update();
        if (MouseEventHandlingPermittedChanged != null)
          MouseEventHandlingPermittedChanged(this, EventArgs.Empty);
      }
    }
    virtual public event EventHandler MouseEventHandlingPermittedChanged;

    /// <summary>
    /// Converts Points from screen Client Area coordinates to real Image area coordinates.
    /// </summary>
    /// <param name="pt">Screen point</param>
    /// <returns>Image area point</returns>
    public Point ImagePointFrom(Point pt) {
      // The inner control's conversion gives a non-integer point, and ToPoint turns it into
      // integer pixels.
      return ImageAreaControl_.ImagePointFrom(pt).ToPoint();
    }
    /// <summary>
    /// Converts Points from real Image area coordinates to screen Client Area coordinates.
    /// </summary>
    /// <param name="pt">Image area coordinate</param>
    /// <returns>Screen point</returns>
    public Point ImagePointTo(Point pt) {
      return ImageAreaControl_.ImagePointTo(pt).ToPoint();
    }

    #region IGraphicsContentControl Members

    public void DrawContentToBitmap(Bitmap Bitmap, Rectangle BitmapTargetBound) {
      // Renders this whole control through DrawToBitmap into the target bounds, not only the inner
      // image area.
      DrawToBitmap(Bitmap, BitmapTargetBound);
    }

    public Size ContentSize {
      // The content size equals the control size, so SizeFromContentSize below is the identity.
      get { return Size; }
    }

    public Size SizeFromContentSize(Size ContentSize) {
      return ContentSize;
    }

    #endregion

    public ImageAreaControl.ImageHitTestInfo ImageHitTest(Point ControlLocation) {
      // Converts from this control's coordinates to the inner control's client coordinates by way
      // of the screen. For example, if this control is at screen (100, 100) and the inner control
      // at (110, 130), location (20, 40) becomes screen (120, 140) and then inner (10, 10).
      return ImageAreaControl_.ImageHitTest(
        ImageAreaControl_.PointToClient(this.PointToScreen(ControlLocation))
      );
    }

    ImageHitTestInfo IImageHitTest.ImageHitTest(Point ControlLocation) {
      // Explicit interface member that delegates to the public method, so both paths share the
      // same coordinate conversion.
      return ImageHitTest(ControlLocation);
    }

    #region Axis

    [Category("Axis")]
    [Description("Unit for axis data.")]
    public AxisUnitModes AxisUnitMode {
      get { return AxisUnitMode_; }
      set {
        // Undefined enum values are treated as Pixel.
        if (!Enum.IsDefined(typeof(AxisUnitModes), value))
          value = AxisUnitModes.Pixel;

        // Assigning the current mode again is not a no-op: it switches the axes on, and
        // AxisUnitModeChanged is not raised.
        if (AxisUnitMode_ == value) {
          ShowAxis = true;
        } else {
          AxisUnitMode_ = value;
          IUnit Unit = null;
          // Each mode picks the unit identifiers to watch: none for Pixel, length for Length and
          // relative length for Relative. Any other defined value is reported through
          // ExceptionRequest, and the rest of the update still runs.
          switch (AxisUnitMode_) {
          case AxisUnitModes.Pixel:
            UnitsWatched = null;
            break;
          case AxisUnitModes.Length:
            UnitsWatched = new IUnitId[] {UnitId.Length};
            break;
          case AxisUnitModes.Relative:
            UnitsWatched = new IUnitId[] {UnitId.RelativeLength};
            break;
          default:
            ExceptionRequest(GetType().Name + ".AxisUnitMode: Unmanaged axis unit mode '" + value.ToString() + "'.");
            break;
          }

          // Every axis in Axis gets the same Unit value, and then the general axis data are
          // rebuilt.
          Axis.ToObjectArray().Iterate((asx) => asx.Unit = Unit);
          UpdateAxisGeneralData();
          // The redraw is handed to InvokeSmart only when the axes are already shown, the control
          // is Loaded and no SetObjectData is in progress. Otherwise ShowAxis is switched on, and
          // that setter redraws when its value changes, the control is Loaded and an image exists.
          if (ShowAxis && Loaded && !SetObjectDataActive) {
            InvokeSmart((ss, ee) => {UpdateControl(); ImageAreaControl_.Invalidate();});
          } else
            ShowAxis = true;

          // Keeps the offset display on the same unit mode when it exists.
          if (pt_Offset != null)
            pt_Offset.AxisUnitMode = AxisUnitMode_;

          if (AxisUnitModeChanged != null)
            AxisUnitModeChanged(this, EventArgs.Empty);
        }
      }
    }

    /// <summary>Event that fires when <see cref="AxisUnitMode"/> changes value.</summary>
    public event EventHandler AxisUnitModeChanged;

    [Category("Image Management")]
    [Description("Selects RGB color channel(s) that access the brightness value of an image.")]
    virtual public ColorsRGB ColorChannels {
      get { return ImageAreaControl_.ColorChannels; }
      set { ImageAreaControl_.ColorChannels = value; }
    }
    [Category("Cod-Generated Property Changed")]
    [Description("Event that fires when ColorChannels changes value.")]
    virtual public event EventHandler ColorChannelsChanged {
      add { ImageAreaControl_.ColorChannelsChanged += value; }
      remove { ImageAreaControl_.ColorChannelsChanged -= value; }
    }

    [Category("Image Management")]
    [Description("ColorRange for translating grayscale to RGB.")]
    virtual public ColorRange ColorRange {
      get { return ImageAreaControl_.ColorRange; }
      set { ImageAreaControl_.ColorRange = value; }
    }
    [Category("Cod-Generated Property Changed")]
    [Description("Event that fires when ColorRange changes value.")]
    virtual public event EventHandler ColorRangeChanged {
      add { ImageAreaControl_.ColorRangeChanged += value; }
      remove { ImageAreaControl_.ColorRangeChanged -= value; }
    }


    [Category("Become External Control")]
    [Description("X and Y resolution ration of the overlay Image.")]
    public PointF StretchFactorOverlay {
      get { return ImageAreaControl_.StretchFactorOverlay; }
      set {
        float f = .5f * (value.X + value.Y);
        // The write is skipped only when the current factor is regular and non-empty and the new
        // one is near it. If the current factor is empty or irregular, any value is forwarded,
        // even an equal one.
        if (StretchFactorOverlay.IsRegularAndNonEmpty() && value.Subtract(StretchFactorOverlay).IsNearEmpty())
          return;

        ImageAreaControl_.StretchFactorOverlay = value;
      }
    }
    [Category("Behavior")]
    [Browsable(true)]
    [DefaultValue(typeof(PointF), "0,0")]
    [Description("Event that fires when the StretchFactorOverlay property changes value.")]
    virtual public event EventHandler StretchFactorOverlayChanged {
      add { ImageAreaControl_.StretchFactorOverlayChanged += value; }
      remove { ImageAreaControl_.StretchFactorOverlayChanged -= value; }
    }


    [Category("BitmapManagedTool_Image")]
    [Description("Integer wide pixel size of the ImageOverlay.")]
    public BitmapManagedTool_AutoFitModes StretchFactorAutoFitMode {
      get { return StretchFactorAutoFitMode_; }
      set {
        // Undefined enum values are treated as None.
        if (!Enum.IsDefined(typeof(BitmapManagedTool_AutoFitModes), value))
          value = BitmapManagedTool_AutoFitModes.None;

        if (value == StretchFactorAutoFitMode_)
          return;

        StretchFactorAutoFitMode_ = value;
        // The new mode is applied at once through UpdateStretchFactor, before the event fires.
        UpdateStretchFactor(StretchFactorAutoFitMode_);
        if (StretchFactorAutoFitModeChanged != null)
          StretchFactorAutoFitModeChanged(this, EventArgs.Empty);
      }
    }

    [Category("BitmapManagedTool_Image")]
    [Localizable(false)]
    [Browsable(true)]
    [DefaultValue(typeof(BitmapManagedTool_AutoFitModes), "None")]
    [Description("Image width adaptation mode.")]
    public event EventHandler StretchFactorAutoFitModeChanged;


    /// <summary>
    /// Determines which coordinates of  <see cref="ImageAreaControlExtended"/> contains the pixel information content maps onto.
    /// Relative to Coordinates with axis.
    /// </summary>
    [Browsable(false)]
    public PointF StretchFactorRatioImageVsImageOverlay {
      get {
        // Divides the stretch factor of the unstretched CoordinateSystem by StretchFactorOverlay,
        // component by component; for example, system factor (4, 4) and overlay factor (2, 2) give
        // (2, 2). Each read runs the CoordinateSystem getter, including its decomposite when a
        // relative stretch applies.
        return CoordinateSystem.StretchFactorSystem.Divide(StretchFactorOverlay);
      }
    }

    [Category("BitmapManagedTool_Image")]
    [Description("Matches values of StretchFactorResolutionImageVsImageOverlay in X and Y.")]
    public PointF StretchFactorImageRelative {
      get { return StretchFactorImageRelative_; }
      set {
        // Irregular or empty factors fall back to StretchFactorNeutral.
        if (!value.IsRegularAndNonEmpty())
          value = StretchFactorNeutral;

        // Equality here is exact, so values that are only near the current one still go through
        // the whole update.
        if (StretchFactorImageRelative_ == value)
          return;

        PointF OldStretchFactorResolution =
          Image != null && ImageOverlay != null
            ? new PointF(Image.Width / (float) ImageOverlay.Width, Image.Height / (float) ImageOverlay.Height)
            : new PointF(1.0f, 1.0f);

        // Both snapshots are taken before the field changes, because the CoordinateSystem getter
        // and the relative pole read depend on StretchFactorImageRelative. The system snapshot is
        // taken through CloneSmart.
        PointF CoordinateSystemRotationPoleRelativeImageBefore = CoordinateSystemRotationPoleRelativeImage;
        CoordinateSystemF CoordinateSystemBefore = CoordinateSystem.CloneSmart();


        StretchFactorImageRelative_ = value;
        // Only non-neutral factors are added to StretchFactorImageRelativeHistory; repeated values
        // are not filtered here.
        if (StretchFactorImageRelative_ != StretchFactorNeutral)
          StretchFactorImageRelativeHistory.Add(StretchFactorImageRelative_);

        // The numeric editors are synced only when they exist.
        if (un_StretchFactorImageRelativeX != null)
          un_StretchFactorImageRelativeX.Value = StretchFactorImageRelative_.X;
        if (un_StretchFactorImageRelativeY != null)
          un_StretchFactorImageRelativeY.Value = StretchFactorImageRelative_.Y;

        // Assigning the old unstretched system again makes the setter compose it with the new
        // factor. The unstretched view stays as before while the inner stretched system changes.
        // If this runs inside a CoordinateSystem assignment, that setter's guard drops this write.
        CoordinateSystem = CoordinateSystemBefore;
        // With MoveWithImage on, the pole goes back to the same fraction of the image it had
        // before the factor changed.
        if (CoordinateSystemRotationPoleMoveWithImage)
          CoordinateSystemRotationPoleRelativeImage = CoordinateSystemRotationPoleRelativeImageBefore;


        if (StretchFactorImageRelativeChanged != null)
          StretchFactorImageRelativeChanged(this, EventArgs.Empty);
      }
    }
    [Category("Image Management")]
    [Description("Event that fires when StretchFactorImageRelativeChanged changes.")]
    public event EventHandler StretchFactorImageRelativeChanged;

    [Category("BitmapManagedTool_Image")]
    [Description("Makes X and Y StretchFactorImageRelative the same.")]
    public bool StretchFactorImageRelativeSameXY {
      get { return StretchFactorImageRelativeSameXY_; }
      set {
        if (StretchFactorImageRelativeSameXY_ == value)
          return;

        StretchFactorImageRelativeSameXY_ = value;
        // The flag is stored first, so UpdateStretchFactorImageRelativeSameXY can act on the new
        // setting.
        UpdateStretchFactorImageRelativeSameXY();

        if (StretchFactorImageRelativeSameXYChanged != null)
          StretchFactorImageRelativeSameXYChanged(this, EventArgs.Empty);
      }
    }
    [Category("Image Management")]
    [Description("Event that fires when StretchFactorImageRelativeSameXY chages.")]
    public event EventHandler StretchFactorImageRelativeSameXYChanged;

    [Category("Image Management")]
    [Description("The stretch point in image coordinates alignes the reverting adaptive back from stretching.")]
    [Browsable(false)]
    public PointF StretchPointImage {
      get {
        PointF PositionRelative = StretchPointImageRelative;
        // Without an image this gives Empty. An irregular relative point falls back to the
        // relative position of ContentAlignment.MiddleCenter. Only IsRegular is tested, so regular
        // values outside 0 to 1 are scaled as given.
        return Image != null
          ? (PositionRelative.IsRegular() ? PositionRelative : ContentAlignment.MiddleCenter.ToPositionRelative()).Scale((RectangleF) Image.Size.ToRectangle())
          : PointF.Empty;
      }
    }

    [Category("Image Management")]
    [Description(
      "The original image stretched with StretchFactorResolutionImageVsImageOverlay has original image pixels associated with midpoints of arbitrary " +
      "rectangles. It is desirable that specified StretchFactorResolutionImageVsImageOverlay changes maintain a center reference for image " +
      "manipulation. StretchPointImageRelative specifies that point on the stretched image. It maintains the " +
      "point fixed as the scaling is changed. The point is expressed relative to the upper left corner " +
      "of the stretched Image and times the dimension of the Image. If any X or Y component of the " +
      "StretchPointImageRelative is not in [0,1], then the stretch point will be half the width of the Image and " +
      "half the height of the Image. ")]
    public PointF StretchPointImageRelative {
      get { return StretchPointImageRelative_; }
      set {
        if (StretchPointImageRelative_ == value)
          return;

        StretchPointImageRelative_ = value;

        // After the point is stored, the stretch is recomputed through UpdateStretchFactor with
        // StretchFactorNeutral and false, and then the stretch-point button is refreshed.
        UpdateStretchFactor(StretchFactorNeutral, false);

        bt_StretchPointImageRelative_Update();


        if (StretchPointImageRelativeChanged != null)
          StretchPointImageRelativeChanged(this, EventArgs.Empty);
      }
    }
    [Category("Image Management")]
    [Description("Event that fires when StretchPointImageRelative chages.")]
    public event EventHandler StretchPointImageRelativeChanged;

    [Category("Image Management")]
    [Description(
      "There is a constant ratio of Image width and height to the ImageOverlay width and height. The coordinate systems " +
      "are normalized so that a unit change in the top left corner corresponds to one pixel in the original" +
      "image and in the overlay image."  +
      "This property enforces a constant ratio eaither being manually set or through a PixelSize ratio or through a Length ratio."
    )]
    public PointF StretchFactorSystemVsOverlayEnforced {
      get { return StretchFactorSystemVsOverlayEnforced_; }
      set {
        if (StretchFactorSystemVsOverlayEnforced_ == value)
          return;

        StretchFactorSystemVsOverlayEnforced_ = value;

        // The stored value is followed by the same UpdateStretchFactor call as for
        // StretchPointImageRelative.
        UpdateStretchFactor(StretchFactorNeutral, false);

        if (StretchFactorSystemVsOverlayEnforcedChanged != null)
          StretchFactorSystemVsOverlayEnforcedChanged(this, EventArgs.Empty);
      }
    }

    [Category("Image Management")]
    [Description("Event that fires when StretchFactorSystemVsOverlayEnforced changes.")]
    public event EventHandler StretchFactorSystemVsOverlayEnforcedChanged;

    /// <summary>Enforces a constant ratio of <see cref="ImageAreaControlExtended.Image"/>.PixelSize / <see cref="ImageAreaControlExtended.ImageOverlay"/>.PixelSize</summary>
    [Category("Image Management")]
    [Description("Enforces a constant ratio of Image.PixelSize / ImageOverlay.PixelSize.")]
    public void StretchFactorSystemVsOverlayEnforcePixelSizeRatio() {
      // The ratio is overlay size over image size per axis, written into StretchFactorOverlay
      // rather than into StretchFactorSystemVsOverlayEnforced. For example, an overlay of 400 x
      // 300 and an image of 800 x 600 give (0.5, 0.5). Without both images the factor is cleared
      // instead.
      if (ImageOverlay != null && Image != null)
        StretchFactorOverlay = ImageOverlay.Size.ToSizeF().ToPointF().Divide(Image.Size.ToSizeF().ToPointF());
      else
        StretchFactorSystemVsOverlayEnforceNone();
    }
    /// <summary>Enforces a constant ratio of <see cref="ImageAreaControlExtended.Image"/>.SizeLength / <see cref="ImageAreaControlExtended.ImageOverlay"/>.SizeLength</summary>
    [Category("Image Management")]
    [Description("Enforces a constant ratio of Image.SizeLength / ImageOverlay.SizeLength.")]
    public void StretchFactorSystemVsOverlayEnforceLengthSizeRatio() {
      // Same as the pixel version, but divides the images' SizeLength values instead of their
      // pixel sizes.
      if (ImageOverlay != null && Image != null)
        StretchFactorOverlay = ImageOverlay.SizeLength().ToPointF().Divide(Image.SizeLength().ToPointF());
      else
        StretchFactorSystemVsOverlayEnforceNone();
    }
    [Category("Image Management")]
    [Description("Disables the StretchFactorSystemVsOverlayEnforced. Resulting in the ratio being determined by the existences of two Images of potentially different sizes, uncoupled.")]
    public void StretchFactorSystemVsOverlayEnforceNone() {
      // Sets an empty factor; by the StretchFactorOverlay setter's test, the next assignment after
      // this is always forwarded.
      StretchFactorOverlay = PointF.Empty;
    }
    [Category("Image Management")]
    [Description("Enforces StretchFactorSystemVsOverlayEnforced to neutral. Resulting in the ratio being forced to one.")]
    public void StretchFactorSystemVsOverlayEnforceNeutral() {
      // A neutral factor gives the image and the overlay a ratio of one.
      StretchFactorOverlay = StretchFactorNeutral;
    }

    [Category("Image Management")]
    [Description("If true, then Grayscaling is in effect.")]
    virtual public bool Gray {
      get { return ImageAreaControl_.Gray; }
      set { ImageAreaControl_.Gray = value; }
    }
    [Category("Cod-Generated Property Changed")]
    [Description("Invoked when the Gray property has changed.")]
    virtual public event EventHandler GrayChanged {
      add { ImageAreaControl_.GrayChanged += value; }
      remove { ImageAreaControl_.GrayChanged -= value; }
    }

    [Category("Image Management")]
    [DefaultValue(typeof(bool), "false")]
    [Description("If true, then Grayscaling is in effect.")]
    virtual public bool Invert {
      get { return ImageAreaControl_.Invert; }
      set { ImageAreaControl_.Invert = value; }
    }
    [Category("Cod-Generated Property Changed")]
    [Description("Invoked when the Gray property has changed.")]
    virtual public event EventHandler InvertChanged {
      add { ImageAreaControl_.InvertChanged += value; }
      remove { ImageAreaControl_.InvertChanged -= value; }
    }

    [Category("Image Management")]
    [DefaultValue("Identity")]
    [Localizable(false)]
    [Browsable(true)]
    [Description("ColorMatrix of ImageArea.")]
    virtual public ColorMatrix ColorMatrixBase {
      get { return ImageAreaControl_.ColorMatrixBase; }
      set { ImageAreaControl_.ColorMatrixBase = value; }
    }
    [Category("Cod-Generated Property Changed")]
    [Description("Event that fires when ColorMatrixBase changes value.")]
    virtual public event EventHandler ColorMatrixBaseChanged {
      add { ImageAreaControl_.ColorMatrixBaseChanged += value; }
      remove { ImageAreaControl_.ColorMatrixBaseChanged -= value; }
    }

    [Category("Image Management")]
    [DefaultValue("Identity")]
    [Localizable(false)]
    [Browsable(true)]
    [Description("ColorMatrix of ImageOverlayArea.")]
    virtual public ColorMatrix ColorMatrixBaseOverlay {
      get { return ImageAreaControl_.ColorMatrixBaseOverlay; }
      set { ImageAreaControl_.ColorMatrixBaseOverlay = value; }
    }
    [Category("Cod-Generated Property Changed")]
    [Description("Event that fires when ColorMatrixBaseOverlay changes value.")]
    virtual public event EventHandler ColorMatrixBaseOverlayChanged {
      add { ImageAreaControl_.ColorMatrixBaseOverlayChanged += value; }
      remove { ImageAreaControl_.ColorMatrixBaseOverlayChanged -= value; }
    }

    [Category("Behavior")]
    [Browsable(true)]
    [Description("Sides of the Image area on which data axes are shown.")]
    public EnumSet<AlignmentDirection> AxisVisible {
      // The getter returns a Clone, and the setter stores a Clone of the given set.
      get { return AxisVisible_.Clone(); }
      set {
        // Null stands for the default sides, Top and Left.
        if (ReferenceEquals(value, null))
          value = new EnumSet<AlignmentDirection>(new AlignmentDirection[] {AlignmentDirection.Top, AlignmentDirection.Left});

        // Sets judged unchanged by SameAs return early, with no redraw and no event.
        if (AxisVisible_.SameAs(value))
          return;

        AxisVisible_ = value.Clone();
        // The redraw is scheduled only once the control is Loaded and outside SetObjectData; the
        // event fires in every case.
        if (Loaded && !SetObjectDataActive) {
          InvokeSmart((ss, ee) => {UpdateControl(); ImageAreaControl_.Invalidate();});
        }

        if (AxisVisibleChanged != null)
          AxisVisibleChanged(this, EventArgs.Empty);
      }
    }
    [Category("Behavior")]
    [Description("Event that fires when AxisVisible changes.")]
    public event EventHandler AxisVisibleChanged;

    [Category("Image Management")]
    [DefaultValue(typeof(ImageAreaWithAxisWinCtrl), "Image")]
    [Localizable(false)]
    [Browsable(true)]
    [Description("Image scaling scaling mode.")]
    public AxisScalingModes AxisScalingMode {
      get { return AxisScalingMode_; }
      set {
        // Undefined enum values are treated as Image.
        if (!Enum.IsDefined(typeof(ImageAreaWithAxisWinCtrl.AxisScalingModes), value))
          value = ImageAreaWithAxisWinCtrl.AxisScalingModes.Image;

        // As with AxisUnitMode, assigning the current mode again only switches the axes on,
        // without an event.
        if (AxisScalingMode_ == value) {
          ShowAxis = true;
        } else {
          AxisScalingMode_ = value;
          // The axis image data are rebuilt and the axes invalidated before the redraw, which here
          // also runs UpdateOffsetAndAngle.
          UpdateAxisImageData(false);
          InvalidateAxis();
          if (ShowAxis && Loaded && !SetObjectDataActive) {
            InvokeSmart((ss, ee) => {UpdateControl(); UpdateOffsetAndAngle(); ImageAreaControl_.Invalidate();});
          } else
            ShowAxis = true;

          if (AxisScalingModeChanged != null)
            AxisScalingModeChanged(this, EventArgs.Empty);
        }
      }
    }
    [Category("Image Management")]
    [Localizable(false)]
    [Browsable(true)]
    [DefaultValue(typeof(ImageAreaWithAxisWinCtrl.AxisScalingModes), "Image")]
    [Description("Event that fires when StretchFactorImageRelativeSameXY chages.")]
    public event EventHandler AxisScalingModeChanged;

    [Category("Image Management")]
    [Description("Render as ToolTip (true), embed in panel (false).")]
    override public bool ToolTip_Active {
      get { return base.ToolTip_Active; }
      set {
        // The inner control is set first, then the base; the getter reads only the base value.
        ImageAreaControl_.ToolTip_Active = value;
        base.ToolTip_Active = value;
      }
    }

    [Category("Image Management")]
    [Browsable(true)]
    [DefaultValue(typeof(bool), "false")]
    [Description("If true, both horizontal and vertical lines are drawn on the Image.")]
    public bool ShowGridEnabled {
      get { return ShowGridEnabled_; }
      set {
        if (ShowGridEnabled_ == value)
          return;

        ShowGridEnabled_ = value;
        // A redraw is needed only when a grid direction is on and an image exists, and it is
        // skipped during SetObjectData.
        if (!SetObjectDataActive && Image != null && (ShowHorizontalGrid_ || ShowVerticalGrid_))
          ImageAreaControl_.Invalidate();

        if (ShowGridEnabledChanged != null)
          ShowGridEnabledChanged(this, EventArgs.Empty);
      }
    }
    [Category("Image Management")]
    [Description("Event that fires when ShowGridEnabled chages.")]
    public event EventHandler ShowGridEnabledChanged;

    [Category("Image Management")]
    [DefaultValue(typeof(bool), "false")]
    [Description("If true, horizontal lines are drawn.")]
    public bool ShowHorizontalGrid {
      get { return ShowHorizontalGrid_; }
      set {
        if (ShowHorizontalGrid_ == value)
          return;

        ShowHorizontalGrid_ = value;
        // Outside SetObjectData, the image is redrawn if present, and the grid controls are
        // refreshed even without an image.
        if (!SetObjectDataActive) {
          if (Image != null)
            ImageAreaControl_.Invalidate();
          xxx_Grid_Update();
        }
        if (ShowHorizontalGridChanged != null)
          ShowHorizontalGridChanged(this, EventArgs.Empty);
      }
    }
    [Category("Image Management")]
    [Description("Event that fires when ShowHorizontalGrid value changes.")]
    public event EventHandler ShowHorizontalGridChanged;

    [Category("Behavior")]
    [Browsable(true)]
    [DefaultValue(typeof(bool), "false")]
    [Description("If true, data axes are shown around the Image area.")]
    public bool ShowAxis {
      get { return ShowAxis_; }
      set {
        if (ShowAxis_ == value)
          return;

        ShowAxis_ = value;
        // The redraw needs Loaded, an image and no SetObjectData. The event raised for this
        // property is ShowAxisGridChanged.
        if (Loaded && Image != null && !SetObjectDataActive) {
          InvokeSmart((ss, ee) => {UpdateControl(); ImageAreaControl_.Invalidate();});
        }

        if (ShowAxisGridChanged != null)
          ShowAxisGridChanged(this, EventArgs.Empty);
      }
    }
    [Category("Behavior")]
    [Description("Event that fires when ShowAxis chages.")]
    public event EventHandler ShowAxisGridChanged;

    [Category("Image Management")]
    [Description("If true, vertical lines are drawn.")]
    public bool ShowVerticalGrid {
      get { return ShowVerticalGrid_; }
      set {
        if (ShowVerticalGrid_ == value)
          return;

        ShowVerticalGrid_ = value;
        // Same handling as ShowHorizontalGrid: the image is redrawn if present and the grid
        // controls are refreshed, both skipped during SetObjectData.
        if (!SetObjectDataActive) {
          if (Image != null)
            ImageAreaControl_.Invalidate();
          xxx_Grid_Update();
        }
        if (ShowVerticalGridChanged != null)
          ShowVerticalGridChanged(this, EventArgs.Empty);
      }
    }

    [Category("Cod-Generated Property Changed")]
    [Description("Event that fires when ShowVerticalGrid chages.")]
    public event EventHandler ShowVerticalGridChanged;

    [Category("Image Management")]
    [DefaultValue("false")]
    [Localizable(false)]
    [Browsable(true)]
    [Description("If true, then the center cross is shown in the ImageArea in the center ")]
    public bool CenterCrossVisible {
      get { return CenterCrossVisible_; }
      set {
        if (CenterCrossVisible_ == value)
          return;
        
        CenterCrossVisible_ = value;
        // Only an existing image needs a redraw to show or hide the cross; SetObjectData skips it.
        if (Image != null && !SetObjectDataActive)
          ImageAreaControl_.Invalidate();
        
        if (CenterCrossVisibleChanged != null)
          CenterCrossVisibleChanged(this, EventArgs.Empty);
      }
    }
    /// <summary>Event that fires when <see cref="CenterCrossVisible"/> changes value.</summary>
    [Category("Cod-Generated Property Changed")]
    [Description("Event that fires when CenterCrossVisible changes value.")]
    public event EventHandler CenterCrossVisibleChanged;

    #endregion
  }  // ImageAreaWithAxisWinCtrl
}  // namespace BasicsWinCtrl
