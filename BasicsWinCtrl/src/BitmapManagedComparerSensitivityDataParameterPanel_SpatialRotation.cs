/*
 * A WinForms panel that edits a spatial-rotation sensitivity generator (Parameter). It has two
 * image combo boxes, one for the rotation pole location and one for the rotation direction, and a
 * point control for the pole in pixels. The constructor fills the combos from the enum values,
 * wires events in both directions, and then loads the current values. Combo changes go to
 * Parameter through UpdateDataToParameter, and Parameter events refresh the controls. The
 * UpdateDataToParameterActive flag stops the panel's own writes from echoing back. UpdateControl
 * lays the three controls out side by side. A static extension class supplies the icons, display
 * texts and tooltips for both enums.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
  /// <summary>
  /// AxisUnitMode and its change event belong to the point control. This panel only forwards them
  /// and stores no unit mode of its own.
  /// </summary>
  public class BitmapManagedComparerSensitivityDataParameterPanel_SpatialRotation : BaseControl,  IUnitNumberWinCtrlContainer, IAxisUnitMode
  {
    private ComboBoxImageWinCtrl cbi_RotationPoleLocation;
    private ComboBoxImageWinCtrl cbi_RotationDirection;
    private BaseControlLabelled bcl_RotationPoleLocation;
    private BaseControlLabelled bcl_RotationDirection;
    private PointWinCtrl pt_SpatialRotationPolePix;

    /// <summary>
    /// Zero means no shared width is given. UpdateControl then derives the label width from the
    /// panel's own client width.
    /// </summary>
    private int UnitNumberWinCtrlWidth_ = 0;
    public int UnitNumberWinCtrlWidth
    {
      get { return UnitNumberWinCtrlWidth_; }
      set
      {
        // An unchanged value returns early, so there is no relayout and no change event.
        if (UnitNumberWinCtrlWidth_ == value) return;
        UnitNumberWinCtrlWidth_ = value;
        // Only a positive width triggers an immediate relayout. Resetting it to 0 still raises the
        // event, but the layout waits for the next Load or SizeChanged.
        if (UnitNumberWinCtrlWidth_ > 0) UpdateControl();
        UnitNumberWinCtrlWidthChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    public event EventHandler UnitNumberWinCtrlWidthChanged;

    private int UnitNumberWinCtrlWidthAssigned_ = 0;
    /// <summary>
    /// UpdateControl writes this with the width it actually gave the pole-location control. A
    /// container can read it back to align other unit-number controls.
    /// </summary>
    public int UnitNumberWinCtrlWidthAssigned
    {
      get { return UnitNumberWinCtrlWidthAssigned_; }
      private set
      {
        if (UnitNumberWinCtrlWidthAssigned_ == value) return;
        UnitNumberWinCtrlWidthAssigned_ = value;
        UnitNumberWinCtrlWidthAssignedChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    public event EventHandler UnitNumberWinCtrlWidthAssignedChanged;

    public AxisUnitModes AxisUnitMode
    {
      get { return pt_SpatialRotationPolePix.AxisUnitMode; }
      set { pt_SpatialRotationPolePix.AxisUnitMode = value; }
    }
    /// <summary>
    /// Handlers are attached directly to the point control's event, so the sender they receive is
    /// the point control, not this panel.
    /// </summary>
    public event EventHandler AxisUnitModeChanged { add { pt_SpatialRotationPolePix.AxisUnitModeChanged += value; } remove { pt_SpatialRotationPolePix.AxisUnitModeChanged -= value; } }

    /// <summary>
    /// The generator being edited. The constructor subscribes to its reference-initialization, pole
    /// and data-modified events, and every control change is written into it.
    /// </summary>
    private BitmapManagedComparerSensitivityDataGenerator_SpatialRotation Parameter;

    public BitmapManagedComparerSensitivityDataParameterPanel_SpatialRotation(BitmapManagedComparerSensitivityDataGenerator_SpatialRotation Parameter)
    {
      this.Parameter = Parameter;

      cbi_RotationPoleLocation = new ComboBoxImageWinCtrl();
      cbi_RotationPoleLocation.ImagePadding = ComboBoxImagePadding;
      cbi_RotationPoleLocation.DropDownStyle = ComboBoxStyle.DropDownList;

      bcl_RotationPoleLocation = new BaseControlLabelled(cbi_RotationPoleLocation);
      bcl_RotationPoleLocation.SizeAutoAdapt = true;
      bcl_RotationPoleLocation.Text = "rotation pole";
      ToolTip.SetToolTip(cbi_RotationPoleLocation, "Pole location to rotate image to determine sensitivity.");

      cbi_RotationDirection = new ComboBoxImageWinCtrl();
      cbi_RotationDirection.ImagePadding = ComboBoxImagePadding;
      cbi_RotationDirection.DropDownStyle = ComboBoxStyle.DropDownList;

      bcl_RotationDirection = new BaseControlLabelled(cbi_RotationDirection);
      bcl_RotationDirection.SizeAutoAdapt = true;
      bcl_RotationDirection.Text = "rotation direction";
      ToolTip.SetToolTip(cbi_RotationDirection, "Rotate directions of the image to determine sensitivity.");

      pt_SpatialRotationPolePix = new PointWinCtrl();
      pt_SpatialRotationPolePix.SizeAutoAdapt = true;
      pt_SpatialRotationPolePix.Orientation = Orientation.Horizontal;
      pt_SpatialRotationPolePix.Text = "rotation pole";
      // Sets an initial pole value before the reference envelope and resolution are applied.
      // UpdateDataFromParameter assigns it again later in the constructor.
      pt_SpatialRotationPolePix.Value = Parameter.SpatialRotationPolePix;

      Controls_Add(pt_SpatialRotationPolePix);
      Controls_Add(bcl_RotationPoleLocation);
      Controls_Add(bcl_RotationDirection);

      // Layout is recomputed when the panel loads and on every resize.
      Load += UpdateControl;
      SizeChanged += UpdateControl;

      cbi_RotationPoleLocation.SelectedIndexChanged += cbi_RotationPoleLocation_SelectedIndexChanged;
      cbi_RotationDirection.SelectedIndexChanged += cbi_RotationDirection_SelectedIndexChanged;
      pt_SpatialRotationPolePix.ValueEntered += pt_SpatialRotationPolePix_ValueEntered;
      Parameter.ReferenceIntializationInvoked += Parameter_ReferenceIntializationInvoked;
      Parameter.SpatialRotationPolePixChanged += Parameter_SpatialRotationPolePixChanged;
      Parameter.DataModified += Parameter_DataModified;

      // The order matters: the point control gets its envelope and dpi before its value is
      // reloaded, and both combos must hold their enum items before UpdateDataFromParameter looks
      // up indices by Tag.
      UpdateReferenceIntialization();
      UpdateRotationPoleLocation();
      UpdateRotationDirection();
      UpdateDataFromParameter();

      DoubleBuffered = true;
    }

    /// <summary>
    /// Set only while UpdateDataToParameter runs. The combo handlers, Parameter_DataModified and
    /// UpdateDataFromParameter all return early while it is true, which prevents a write–refresh
    /// loop.
    /// </summary>
    private bool UpdateDataToParameterActive = false;
    private void UpdateDataFromParameter()
    {
      if (UpdateDataToParameterActive) return;

      // Finds the combo item whose Tag equals Parameter's current enum value. This relies on the
      // items having been added with the enum value as Tag.
      cbi_RotationPoleLocation.SelectedIndex = cbi_RotationPoleLocation.Items.ToArray<ComboBoxImageItem>().IndexOfFirst((ComboBoxImageItem cbix) => Parameter.RotationPoleLocation == (BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations)cbix.Tag);
      cbi_RotationDirection.SelectedIndex = cbi_RotationDirection.Items.ToArray<ComboBoxImageItem>().IndexOfFirst((ComboBoxImageItem cbix) => Parameter.RotationDirection == (BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationDirections)cbix.Tag);
      pt_SpatialRotationPolePix.Value = Parameter.SpatialRotationPolePix;
    }
    private void UpdateDataFromParameter(object sender, EventArgs args) { UpdateDataFromParameter(); }

    private void UpdateDataToParameter()
    {
      if (UpdateDataToParameterActive) return;

      // The flag covers the whole write, so DataModified events raised by the property setters
      // below do not push values back into the combos mid-write.
      UpdateDataToParameterActive = true;
      try
      {
        int Index;

        Index = cbi_RotationPoleLocation.SelectedIndex;
        // SelectedIndex -1 (nothing selected) falls back to the generator's
        // RotationPoleLocationDefault instead of reading an item.
        Parameter.RotationPoleLocation = (Index >= 0) ? (BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations)(cbi_RotationPoleLocation.Items[Index] as ComboBoxImageItem).Tag : BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocationDefault;
        // The label's tooltip is refreshed here, on each write, so it describes the value now
        // stored in Parameter.
        ToolTip.SetToolTip(bcl_RotationPoleLocation.Label, Parameter.RotationPoleLocation.Description());

        Index = cbi_RotationDirection.SelectedIndex;
        Parameter.RotationDirection = (Index >= 0) ? (BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationDirections)(cbi_RotationDirection.Items[Index] as ComboBoxImageItem).Tag : BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationDirectionDefault;
        ToolTip.SetToolTip(bcl_RotationDirection.Label, Parameter.RotationDirection.Description());
      }
      finally { UpdateDataToParameterActive = false; }
    }
    private void UpdateDataToParameter(object sender, EventArgs args) { UpdateDataToParameter(); }

    private bool UpdateControlActive = false;
    private void UpdateControl()
    {
      // Guards against re-entry: setting Height below can raise SizeChanged, which calls
      // UpdateControl again.
      if (UpdateControlActive) return;

      UpdateControlActive = true;
      try
      {
        SuspendLayout();

        // Without a shared width, the label width is 15% of the client width, kept between 40 and
        // 500 by Max/Min. For example, 600 px gives 90, 200 px gives 30 which becomes 40, and 4000
        // px gives 600 which becomes 500.
        int LabelWidth = (UnitNumberWinCtrlWidth > 0) ? UnitNumberWinCtrlWidth : (0.15f * ClientRectangle.Width).ToInt().Max(40).Min(500);
        // The point control gets twice the label width plus twice dX. With LabelWidth 90 this is
        // 2·(90 + dX).
        int UnitNumberUpDownWinWidth = (UnitNumberWinCtrlWidth > 0) ? (2 * (UnitNumberWinCtrlWidth + dX)) : (2 * (LabelWidth + dX));

        // Left to right: direction at the client top-left, then pole location, then the point
        // control, each dX after the previous one's right edge and all top-aligned.
        bcl_RotationDirection.Width = LabelWidth;
        bcl_RotationDirection.Location = DrawingFormsExtensions.TopLeft(ClientRectangle);
        // MaxBottom tracks the lowest child bottom so that the panel height can be fitted to it at
        // the end.
        int MaxBottom = bcl_RotationDirection.Bottom;

        bcl_RotationPoleLocation.Width = LabelWidth;
        bcl_RotationPoleLocation.Location = new Point(bcl_RotationDirection.Right + dX, ClientRectangle.Top);
        MaxBottom = MaxBottom.Max(bcl_RotationPoleLocation.Bottom);

        pt_SpatialRotationPolePix.Size = new Size(UnitNumberUpDownWinWidth, ClientRectangle.Height);
        pt_SpatialRotationPolePix.Location = new Point(bcl_RotationPoleLocation.Right + dX, ClientRectangle.Top);
        MaxBottom = MaxBottom.Max(pt_SpatialRotationPolePix.Bottom);

        // This reads back the pole-location control's width after it was set, so it reports the
        // width in effect even if the labelled control adjusted it.
        UnitNumberWinCtrlWidthAssigned = bcl_RotationPoleLocation.Width;

        // Only in auto-adapt mode does the height change. It is set so the client area ends at the
        // lowest child. The width is passed through unchanged.
        if (SizeAutoAdapt || HeightAutoAdapt) Height = SizeFromClientSize(new Size(ClientRectangle.Width, MaxBottom - ClientRectangle.Top)).Height;
      }
      finally
      {
        // Runs in finally, so an exception during layout never leaves layout suspended or the
        // re-entry flag stuck.
        ResumeLayout();

        UpdateControlActive = false;
      }
    }
    private void UpdateControl(object sender, EventArgs args) { UpdateControl(); }

    private bool UpdateRotationDirectionActive = false;
    private void UpdateRotationDirection()
    {
      if (UpdateRotationDirectionActive) return;

      try
      {
        UpdateRotationDirectionActive = true;

        IconSize iconSize = ComboBoxItemIconSize;
        Padding imagePadding = cbi_RotationDirection.ImagePadding;

        // Each row is as tall as the icon plus the vertical image padding, so the icon fits inside
        // the item.
        cbi_RotationDirection.ItemHeight = iconSize.ToInt() + imagePadding.Vertical;

        BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationDirections[] DirArray = Enum.GetValues(typeof(BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationDirections)) as BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationDirections[];
        // Adds one item per enum value in Enum.GetValues order. The item's Tag holds the enum
        // value, which UpdateDataToParameter casts back and UpdateDataFromParameter matches on.
        DirArray.Iterate((Direction) => cbi_RotationDirection.Items.Add(new ComboBoxImageItem() { Text = Direction.DisplayName(), Tag = Direction, Image = Direction.ToIconBitmap(ComboBoxItemIconSize) }));

        // Called after all items exist, so the drop-down width can account for every item text.
        cbi_RotationDirection.DropDownWidthSetAllVisible();
      }
      finally { UpdateRotationDirectionActive = false; }
    }

    private bool UpdateRotationPoleLocationActive = false;
    private void UpdateRotationPoleLocation()
    {
      if (UpdateRotationPoleLocationActive) return;

      try
      {
        UpdateRotationPoleLocationActive = true;

        IconSize iconSize = ComboBoxItemIconSize;
        Padding imagePadding = cbi_RotationPoleLocation.ImagePadding;

        // Same sizing rule as the direction combo: icon size plus vertical padding.
        cbi_RotationPoleLocation.ItemHeight = iconSize.ToInt() + imagePadding.Vertical;

        BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations[] LocArray = Enum.GetValues(typeof(BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations)) as BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations[];
        // The pole-location items are built the same way: the Tag holds the enum value and the
        // icon comes from ToIconBitmap.
        LocArray.Iterate((Location) => cbi_RotationPoleLocation.Items.Add(new ComboBoxImageItem() { Text = Location.DisplayName(), Tag = Location, Image = Location.ToIconBitmap(ComboBoxItemIconSize) }));

        cbi_RotationPoleLocation.DropDownWidthSetAllVisible();
      }
      finally { UpdateRotationPoleLocationActive = false; }
    }

    /// <summary>
    /// Copies the reference rectangle and dpi into the point control. It runs at construction and
    /// again whenever Parameter raises ReferenceIntializationInvoked.
    /// </summary>
    private void UpdateReferenceIntialization()
    {
      pt_SpatialRotationPolePix.ValueEnvelope = Parameter.SpatialRotationPolePix_ReferenceRectangle;
      pt_SpatialRotationPolePix.ResolutionDpi = Parameter.SpatialRotationPolePix_ReferenceResolutionDpi;
    }

    /// <summary>
    /// Any user selection writes both combo values into Parameter, not only the one that changed.
    /// </summary>
    private void cbi_RotationPoleLocation_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (UpdateDataToParameterActive) return;
      InvokeSmart(UpdateDataToParameter);
    }

    private void cbi_RotationDirection_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (UpdateDataToParameterActive) return;
      InvokeSmart(UpdateDataToParameter);
    }
    
    /// <summary>
    /// Entering a point by hand stores it and forces the pole location to UserDefined. The refresh
    /// then selects "User defined" in the combo so it matches.
    /// </summary>
    private void pt_SpatialRotationPolePix_ValueEntered(object sender, EventArgs e)
    {
      Parameter.SpatialRotationPolePix = pt_SpatialRotationPolePix.Value;
      Parameter.RotationPoleLocation = BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations.UserDefined;
      UpdateDataFromParameter();
    }

    private void Parameter_ReferenceIntializationInvoked(object sender, EventArgs e)
    {
      UpdateReferenceIntialization();
    }

    /// <summary>
    /// Ignored while this panel is writing, so only outside changes to Parameter refresh the
    /// controls.
    /// </summary>
    private void Parameter_DataModified(object sender, EventArgs e)
    {
      if (UpdateDataToParameterActive) return;
      InvokeSmart(UpdateDataFromParameter);
    }

    /// <summary>
    /// Only the point control follows this event. The combos update through DataModified.
    /// </summary>
    private void Parameter_SpatialRotationPolePixChanged(object sender, EventArgs e)
    {
      pt_SpatialRotationPolePix.Value = Parameter.SpatialRotationPolePix;
    }
  }
  
  /// <summary>
  /// Extension methods giving each rotation enum an icon, a short display name and a tooltip
  /// description, used by the panel's combo items and labels.
  /// </summary>
  public static class BitmapManagedComparerSensitivityDataExtensions_SpatialRotation
  {
    /// <summary>
    /// Builds the combo icon from predefined icons. Value-center icons are partly transparent, and
    /// UserDefined stacks a user icon at bottom-right over the iso cross at top-left. An unlisted
    /// value returns the empty icon directly and skips the default badge below.
    /// </summary>
    public static System.Drawing.Bitmap ToIconBitmap(this BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations Location, IconSize Size)
    {
      Image BitmapResult;

      switch (Location)
      {
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations.SpatialCenterImage: BitmapResult = Resources.Icons.PreDef.Film.ToBitmap(Size); break;
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations.SpatialCenterFrame: BitmapResult = Resources.Icons.PreDef.FrameShapeRectangle.ToBitmap(Size); break;
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations.ValueCenterImage: BitmapResult = Resources.Icons.PreDef.DoseMap.ToBitmap(Size).MakeTransparent(0.6f); break;
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations.ValueCenterFrame: BitmapResult = Resources.Icons.PreDef.DoseMap.ToBitmap(Size).MakeTransparent(0.6f).Overlay(Resources.Icons.PreDef.FrameShapeRectangle.ToBitmap(Size)); break;
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations.IsoCenterOrSpatialCenterImage: BitmapResult = Resources.Icons.PreDef.IsoCross.ToBitmap(Size); break;
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations.UserDefined: BitmapResult = Resources.Icons.PreDef.IsoCross.ToBitmapOverlay(Size, 0.8f, ContentAlignment.TopLeft).Overlay(Resources.Icons.PreDef.User2.ToBitmap(Size), 0.6f, ContentAlignment.BottomRight); break;
        default: return Resources.Icons.PreDef.Empty.ToBitmap(Size);
      }

      // The generator's default location gets an extra half-transparent badge at bottom-left. This
      // marks the default in the list.
      if (Location == BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocationDefault) BitmapResult = BitmapResult.Overlay(Resources.Icons.PreDef.New1.ToBitmap(Size).MakeTransparent(0.5f), 0.5f, ContentAlignment.BottomLeft);

      // The "as" cast yields null if the composed Image is not a Bitmap.
      return BitmapResult as Bitmap;
    }

    /// <summary>
    /// The text shown as the pole label's tooltip. Unlisted values fall back to the enum name.
    /// </summary>
    public static string Description(this BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations Location)
    {
      switch (Location)
      {
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations.IsoCenterOrSpatialCenterImage: return "Rotation pole is the isocenter if assigned, image center otherwise.";
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations.UserDefined: return "Rotation pole is user defined.";
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations.SpatialCenterFrame: return "Rotation pole is the geometric center of the comparison frame.";
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations.SpatialCenterImage: return "Rotation pole is the geometric center of the reference image.";
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations.ValueCenterFrame: return "Rotation pole is the value center across the comparison frame.";
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations.ValueCenterImage: return "Rotation pole is the value center across the reference image.";
        default: return Location.ToString();
      }
    }

    /// <summary>
    /// The text shown in the combo. IsoCenterOrSpatialCenterImage reads just "Isocenter", while its
    /// Description mentions the image-center fallback.
    /// </summary>
    public static string DisplayName(this BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations Location)
    {
      switch (Location)
      {
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations.UserDefined: return "User defined";
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations.IsoCenterOrSpatialCenterImage: return "Isocenter";
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations.SpatialCenterFrame: return "Frame center";
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations.SpatialCenterImage: return "Image center";
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations.ValueCenterFrame: return "Value center of the frame";
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationPoleLocations.ValueCenterImage: return "Value center of the image";
        default: return Location.ToString();
      }
    }

    /// <summary>
    /// Same scheme as for pole locations: one icon per known direction, the default badge for
    /// RotationDirectionDefault, and an empty icon without the badge for unlisted values.
    /// </summary>
    public static System.Drawing.Bitmap ToIconBitmap(this BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationDirections Direction, IconSize Size)
    {
      Image BitmapResult;

      switch (Direction)
      {
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationDirections.Both: BitmapResult = Resources.Icons.PreDef.MoveLeftRightRotation.ToBitmap(Size); break;
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationDirections.Clockwise: BitmapResult = Resources.Icons.PreDef.MoveRightRotationSlow.ToBitmap(Size); break;
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationDirections.CounterClockwise: BitmapResult = Resources.Icons.PreDef.MoveLeftRotationSlow.ToBitmap(Size); break;
        default: return Resources.Icons.PreDef.Empty.ToBitmap(Size);
      }

      if (Direction == BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationDirectionDefault) BitmapResult = BitmapResult.Overlay(Resources.Icons.PreDef.New1.ToBitmap(Size).MakeTransparent(0.5f), 0.5f, ContentAlignment.BottomLeft);

      return BitmapResult as Bitmap;
    }

    /// <summary>
    /// Used as the direction label's tooltip. Unlisted values fall back to the enum name.
    /// </summary>
    public static string Description(this BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationDirections Direction)
    {
      switch (Direction)
      {
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationDirections.Both: return "Rotations clockwise and counterclockwise are verified.";
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationDirections.CounterClockwise: return "Rotation counterclockwise is verified.";
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationDirections.Clockwise: return "Rotation clockwise is verified.";
        default: return Direction.ToString();
      }
    }

    /// <summary>
    /// Combo text for each direction. Unlisted values fall back to the enum name.
    /// </summary>
    public static string DisplayName(this BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationDirections Direction)
    {
      switch (Direction)
      {
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationDirections.Both: return "Both";
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationDirections.Clockwise: return "Clockwise";
        case BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.RotationDirections.CounterClockwise: return "Counterclockwise";
        default: return Direction.ToString();
      }
    }
  }
}
