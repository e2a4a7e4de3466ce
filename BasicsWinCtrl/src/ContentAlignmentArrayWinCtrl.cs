/*
 * A Windows Forms control that edits a set of ContentAlignment values. It uses one toggle button
 * per enum value in a matrix, a quick-options button whose context menu offers invert, rotate,
 * flip and preset selections, and an item view showing the current value. The selection lives in a
 * UserInterfaceItem whose Data is a ContentAlignment array. Button clicks write into that Data,
 * and UpdateData pushes Data back into button states, the icon and the item view.
 * SingleSelectionOnly and EmptySelectionAllowed are enforced on both paths. UpdateControl
 * recomputes the layout, and reentrancy flags stop the data, button and layout paths from
 * recursing into each other.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Basics;
using static Resources.Icons;
using static Resources.Icons.PreDef;

namespace BasicsWinCtrl
{
  /// <summary>
  /// A control for choosing array of ContentAlignments.
  /// </summary>
  public class ContentAlignmentArrayWinCtrl : BaseControl
  {
    #region Types, Constants and Shared Methods

    /// <summary>
    /// The input array contentAlignmentArray is filtered for enum ContentAlignment values.
    /// The filtered array is sorted ascending.
    /// The filtered and sorted array is subjected to elimination of any doublet elements.
    /// If the array is null or empty, a zero length array is returned.
    /// </summary>
    /// <param name="ContentAlignmentArray">An array possibly containing members of enum ContentAlignment.</param>
    /// <returns>A filtered, sorted, and doublets eliminated array, or a zero length array if the input is null or empty.</returns>
    public static ContentAlignment[] ContentAlignmentArrayNormalized (ContentAlignment[] ContentAlignmentArray)
    { return ContentAlignmentArray.Filter (cax => Enum.IsDefined (typeof (ContentAlignment), cax)).Sort ((cax1, cax2) => ((int) cax1).CompareTo ((int) cax2)).RemoveDoublets (); }

    /// <summary>
    /// Returns an array equal to values of enum ContentAlignment, in the same sequence as returned by Enum.GetValues(typeof(ContentAlignment)).
    /// </summary>
    public static ContentAlignment[] ContentAlignmentAll
    { get { return Enum.GetValues (typeof (ContentAlignment)) as ContentAlignment[]; } }

    /// <summary>
    /// Returns an array of ContentAlignment used at corners.
    /// {TopLeft, TopRight, BottomRight, BottomLeft}
    /// </summary>
    public static ContentAlignment[] ContentAlignmentCorners
    { get { return new ContentAlignment[] { ContentAlignment.TopLeft, ContentAlignment.TopRight, ContentAlignment.BottomRight, ContentAlignment.BottomLeft }; } }

    /// <summary>
    /// Returns an array of ContentAlignment used at edge middles.
    /// {TopCenter, MiddleRight, BottomCenter, MiddleLeft }
    /// </summary>
    public static ContentAlignment[] ContentAlignmentEdgeCenters
    { get { return new ContentAlignment[] { ContentAlignment.TopCenter, ContentAlignment.MiddleRight, ContentAlignment.BottomCenter, ContentAlignment.MiddleLeft }; } }

    /// <summary>
    /// Returns an array of ContentAlignment used at outer positions.
    /// {TopLeft, TopCenter, TopRight, MiddleRight, BottomRight, BottomCenter, BottomLeft, MiddleLeft}
    /// </summary>
    public static ContentAlignment[] ContentAlignmentOuter
    { get { return new ContentAlignment[] { ContentAlignment.TopLeft, ContentAlignment.TopCenter, ContentAlignment.TopRight, ContentAlignment.MiddleRight, ContentAlignment.BottomRight, ContentAlignment.BottomCenter, ContentAlignment.BottomLeft, ContentAlignment.MiddleLeft }; } }

    /// <summary>
    /// Returns an array of ContentAlignment containing one element only;
    /// The element is ContentAlignment.MiddleCenter.
    /// </summary>
    public static ContentAlignment[] ContentAlignmentCenter
    { get { return new ContentAlignment[] { ContentAlignment.MiddleCenter }; } }

    #endregion Types, Constants and Shared Methods

    #region Public

    /// <summary>
    /// Constructor of Class ContentAlignmentArrayWinCtrl.
    /// </summary>
    public ContentAlignmentArrayWinCtrl ()
    {
      // Maps each alignment value to its button; every later lookup of a button goes through this
      // alignment-keyed array.
      bt_ContentAlignment = new ArrayOfAnyType<ContentAlignment, ButtonWinCtrl> ();
      // The Tag holds the alignment so the StateChanged handler can tell, in single-selection
      // mode, which button the user toggled.
      ContentAlignmentAll.Iterate (cax => bt_ContentAlignment[cax] = new ButtonWinCtrl (ColorDotR, ColorDotGray) { Tag = cax, ImagePadding = Padding.Empty });
      cm_Buttons = new ControlMatrixWinCtrl ();
      cm_Buttons.SizeAutoAdapt = true;
      // Three per row lays the buttons out in rows of three, matching the three columns of an
      // alignment grid.
      cm_Buttons.ClientControlsPerRow = 3;
      cm_Buttons.ClientControls = bt_ContentAlignment.ToObjectArray ();
      cm_Buttons.dX = 0;
      cm_Buttons.dY = 0;
      cm_Buttons.dXYconst = true;
      uii_Interface = new UserInterfaceItemWinCtrl ("alignment");
      uii_Interface.SizeAutoAdapt = true;
      Padding ButtonImagePaddingTight = Padding.Empty.Inflate (2);
      bt_Operate = new ButtonWinCtrl (PreDef.Select) { ImagePadding = ButtonImagePaddingTight, PushButtonMode = false };
      ca_Buttons = new ControlArrayWinCtrl (Orientation.Vertical, bt_Operate);
      ca_Buttons.dX = 0;
      ca_Buttons.dY = 0;
      ca_Buttons.dXYconst = true;
      ca_Buttons.SizeAutoAdapt = true;
      // All three child controls are added here; UpdateControl positions and sizes each of them
      // later.
      Controls_AddRange (ca_Buttons);
      Controls_AddRange (uii_Interface);
      Controls_AddRange (cm_Buttons);
      // Layout is recomputed when the control loads and on every size change, including the size
      // changes UpdateControl itself makes.
      Load += UpdateControl;
      SizeChanged += UpdateControl;
      // Subscribed after all buttons exist; the handler rebuilds the whole selection from every
      // button's State.
      bt_ContentAlignment.ToObjectArray ().Iterate (bwcx => bwcx.StateChanged += bt_ContentAlignment_StateChanged);
      bt_Operate.Click += bt_Operate_Click;
      // The menu is filled by the opening handler rather than here, so each opening reflects the
      // current selection and EmptySelectionAllowed.
      bt_Operate.ContextMenuStrip = ContextMenuStripNew (bt_Operate_ContextMenuStrip_Opening);
      // Passing null makes the setter build a fresh item with Data {TopLeft}, normalize it,
      // subscribe to it, run UpdateData and raise both events. The initializer's item is a
      // different object, so the early return is not taken.
      ContentAlignmentArray = null;
    }

    /// <summary>
    /// Gets or sets the value of the first data item, or default(ContentAlignment[]) is ContentAlignmentArray_ is null.
    /// The setter calls UpdateData and raises event ContentAlignmentArrayDataModified.
    /// </summary>
    public ContentAlignment[] ContentAlignmentArrayData
    {
      // Returns null only when the backing item is null.
      get { return ContentAlignmentArray_ == null ? default : ContentAlignmentArray_.Data; }
      set
      {
        // With no item yet, a new one is built and assigned through ContentAlignmentArray, so the
        // value is normalized and both events fire.
        if (ContentAlignmentArray_ == null)
          ContentAlignmentArray = new UserInterfaceItem<ContentAlignment[]> { Data = value, Name = value.DisplayName (), ToolTipText = value.DisplayName () };
        else
        {
          // This path writes Data straight into the existing item without normalization.
          // UpdateData then applies only the single-selection and non-empty rules.
          ContentAlignmentArray_.Data = value;
          UpdateData ();
        }
      }
    }

    /// <summary>
    /// Event raised when ContentAlignmentArrayData is modified.
    /// </summary>
    public event EventHandler ContentAlignmentArrayDataModified;

    /// <summary>
    /// Refer to class UserInterfaceItem.
    /// Accepts null.
    /// </summary>
    public UserInterfaceItem<ContentAlignment[]> ContentAlignmentArray
    {
      get { return ContentAlignmentArray_; }
      set
      {
        // A null item is replaced by a new one, and null Data becomes {TopLeft}, so the backing
        // field and its Data are never null after this setter.
        if (value == null)
          value = new UserInterfaceItem<ContentAlignment[]> ();
        if (value.Data == null)
          value.Data = new ContentAlignment[] { ContentAlignment.TopLeft };
        // Normalization happens before the identity check, so even re-assigning the current item
        // rewrites its Data. For example, {BottomRight, TopLeft, TopLeft, (ContentAlignment)3}
        // should become {TopLeft, BottomRight}: the undefined 3 is dropped, the rest is ordered by
        // integer value, and the duplicate is removed.
        value.Data = ContentAlignmentArrayNormalized (value.Data);
        // Re-assigning the same item raises no events and skips UpdateData.
        if (value == ContentAlignmentArray_)
          return;
        // The DataModified subscription moves from the old item to the new one, so only the
        // current item's changes are relayed.
        if (ContentAlignmentArray_ != null)
          ContentAlignmentArray_.DataModified -= ContentAlignmentArray_DataModified;
        ContentAlignmentArray_ = value;
        if (ContentAlignmentArray_ != null)
          ContentAlignmentArray_.DataModified += ContentAlignmentArray_DataModified;
        // UpdateData runs before the events, so listeners see buttons, icon and item view already
        // in step with the new item.
        UpdateData ();
        ContentAlignmentArrayChanged?.Invoke (this, EventArgs.Empty);
        ContentAlignmentArrayDataModified?.Invoke (this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Event raised when ContentAlignmentArray is changed.
    /// </summary>
    public event EventHandler ContentAlignmentArrayChanged;

    /// <summary>
    /// Orientation.
    /// </summary>
    public Orientation Orientation
    {
      get { return Orientation_; }
      set
      {
        // An undefined orientation falls back to Horizontal before the comparison, so a bad value
        // that maps to the current orientation changes nothing.
        if (!Enum.IsDefined (typeof (Orientation), value))
          value = Orientation.Horizontal;
        if (value == Orientation_)
          return;
        Orientation_ = value;
        // Orientation only affects layout, so only UpdateControl is rerun.
        InvokeSmart (UpdateControl);
        OrientationChanged?.Invoke (this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Event raised when Orientation is changed.
    /// </summary>
    public event EventHandler OrientationChanged;

    /// <summary>
    /// The control acts as a selector only, with a single selection.
    /// </summary>
    public bool SelectorOnly
    {
      get { return SelectorOnly_; }
      set
      {
        // SelectorOnly is read only by UpdateControl, where it switches to the selector layout;
        // selection rules come from the other two flags.
        if (value == SelectorOnly_)
          return;
        SelectorOnly_ = value;
        InvokeSmart (UpdateControl); 
        SelectorOnlyChanged?.Invoke (this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Event raised when SelectorOnly changes.
    /// </summary>
    public event EventHandler SelectorOnlyChanged;

    /// <summary>
    /// The control will allow a maximum of one selection only.
    /// If a single selection only is allowed, it will be the first one.
    /// If no element is selected at all, EmptySelectionAllowed will decide on what happens.
    /// </summary>
    public bool SingleSelectionOnly
    {
      get { return SingleSelectionOnly_; }
      set
      {
        if (value == SingleSelectionOnly_)
          return;
        SingleSelectionOnly_ = value;
        // UpdateData is rerun so that turning this on truncates the current Data to its first
        // element at once.
        InvokeSmart (UpdateData);
        SingleSelectionOnlyChanged?.Invoke (this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Event raised when SingleSelectionOnly changes.
    /// </summary>
    public event EventHandler SingleSelectionOnlyChanged;

    /// <summary>
    /// Only relevant of SelectorOnly == true.
    /// </summary>
    public ContentAlignment SelectorOnlyAlignment
    {
      get { return SelectorOnlyAlignment_; }
      set
      {
        // An undefined value falls back to MiddleCenter, which is also the field's initial value.
        if (!Enum.IsDefined (typeof (ContentAlignment), value))
          value = ContentAlignment.MiddleCenter;
        if (SelectorOnlyAlignment_ == value)
          return;
        SelectorOnlyAlignment_ = value;
        InvokeSmart (UpdateControl);
        SelectorOnlyAlignmentChanged?.Invoke (this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Event raised when SelectorOnlyAlignment changes.
    /// </summary>
    public event EventHandler SelectorOnlyAlignmentChanged;

    /// <summary>
    /// The control will allow to set ContentAlignment values = { }.
    /// </summary>
    public bool EmptySelectionAllowed
    {
      get { return EmptySelectionAllowed_; }
      set
      {
        if (EmptySelectionAllowed_ == value)
          return;
        EmptySelectionAllowed_ = value;
        // Rerunning UpdateData means disallowing empty selections replaces a current empty Data
        // with the default at once.
        InvokeSmart (UpdateData);
        EmptySelectionAllowedChanged?.Invoke (this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Event raised when EmptySelectionAllowed changes.
    /// </summary>
    public event EventHandler EmptySelectionAllowedChanged;
    #endregion Public

    #region Private

    /// <summary>
    /// Starts with an empty item; the constructor replaces it through the ContentAlignmentArray
    /// setter.
    /// </summary>
    private UserInterfaceItem<ContentAlignment[]> ContentAlignmentArray_ = new UserInterfaceItem<ContentAlignment[]> ();

    private Orientation Orientation_ = Orientation.Horizontal;

    private bool SelectorOnly_ = false;
    private bool SingleSelectionOnly_ = false;
    private bool EmptySelectionAllowed_ = false;
    private ContentAlignment SelectorOnlyAlignment_ = ContentAlignment.MiddleCenter;

    /// <summary>
    /// Guards against recursion: setting Size at the end of UpdateControl raises SizeChanged, which
    /// would call UpdateControl again.
    /// </summary>
    private bool UpdateControlActive = false;

    private void UpdateControl ()
    {
      if (UpdateControlActive)
        return;
      UpdateControlActive = true;

      try
      {
        // Right is in parent coordinates and is at least Width when Left is not negative, so this
        // spot lies beyond the client width. In selector mode that moves the item view out of the
        // visible area.
        Point uiiL = new Point (Right + 10, 0);
        // Tracks the lowest client coordinate used by the layout; the auto-size step derives the
        // height from it.
        int Bottom = ClientRectangle.Top;

        if (SelectorOnly)
        {
          uii_Interface.Location = uiiL;
          // The width is treated as four units (three for the grid, one for the side button
          // column) and the height as three. For a 200x90 client, min(50, 30) × 3 gives 90; for
          // 400x300 the product is 300 and is capped to 250. The result never drops below 20.
          int dim = Math.Max (Math.Min ((Math.Min (ClientSize.Width / 4f, ClientSize.Height / 3f) * 3f).ToIntMin (), 250), 20);
          cm_Buttons.Size = new Size (dim + 1, dim);
          // With the single quick-options button the divisor becomes three, so for dim 90 the side
          // button is about 30 pixels square unless ComboBoxItemIconSize is smaller.
          int l = Math.Min ((dim / (float) (ca_Buttons.ClientControls.LengthSafe().Max (3))).ToIntMax (), ComboBoxItemIconSize.ToInt ());
          ca_Buttons.Size = new Size (l, l * ca_Buttons.ClientControls.LengthSafe ());
          // The combined block of grid, gap and side column is anchored as one rectangle at the
          // point of ClientRectangle named by the alignment.
          Size LocationDiff = new Size (cm_Buttons.Width + ca_Buttons.Width + dX, cm_Buttons.Height);
          // When height auto-adapts, only the horizontal part of SelectorOnlyAlignment is used and
          // vertical placement is forced to Top, since the height is then fitted to the content.
          System.Drawing.ContentAlignment HorizontalDiscount = HeightAutoAdapt ? DrawingFormsExtensions.ContentAlignment (DrawingFormsExtensions.HorizontalAlignment (SelectorOnlyAlignment), VerticalAlignment.Top) : SelectorOnlyAlignment;
          cm_Buttons.Location = ClientRectangle.Point (HorizontalDiscount).ToRectangle (LocationDiff, HorizontalDiscount).TopLeft ();
          // The side column sits right of the grid, with its bottom aligned to the grid's bottom.
          ca_Buttons.Location = new Point (cm_Buttons.Right + dX, cm_Buttons.Bottom - ca_Buttons.Height + 1);
          Bottom = cm_Buttons.Bottom;
        }
        else
        {
          switch (Orientation)
          {
            case Orientation.Horizontal:
              uii_Interface.Width -= 1;
              // In horizontal mode the grid is a square whose side equals the item view's current
              // height.
              int dimH = uii_Interface.Height;
              int lH = Math.Min ((dimH / (float) (ca_Buttons.ClientControls.LengthSafe ().Max (3))).ToIntMax (), ComboBoxItemIconSize.ToInt ());
              ca_Buttons.Size = new Size (lH, lH * ca_Buttons.ClientControls.LengthSafe ());
              cm_Buttons.Size = new Size (dimH, dimH);
              cm_Buttons.Location = new Point (ClientRectangle.Left, ClientRectangle.Top);
              ca_Buttons.Location = new Point (cm_Buttons.Right + dX, cm_Buttons.Bottom - ca_Buttons.Height + 1);
              // The item view takes what is left of the client width after the grid, the side
              // column and three dX gaps.
              uii_Interface.Size = new Size (ClientRectangle.Width - (3 * dX + cm_Buttons.Width + ca_Buttons.Width), ClientRectangle.Height);
              uii_Interface.Location = new Point (ca_Buttons.Right + 2 * dX, ClientRectangle.Top);
              Bottom = Math.Max (uii_Interface.Height, cm_Buttons.Height);
              break;
            case Orientation.Vertical:
              uii_Interface.Width = ClientRectangle.Width;
              // In vertical mode the grid is stacked above the item view and is 1.2 times the item
              // view's height on each side.
              int dimV = (uii_Interface.Height * 1.2f).ToInt ();
              int lV = Math.Min ((dimV / (float) (ca_Buttons.ClientControls.LengthSafe ().Max (3))).ToIntMax (), ComboBoxItemIconSize.ToInt ());
              cm_Buttons.Size = new Size (dimV, dimV);
              ca_Buttons.Size = new Size (lV, lV * ca_Buttons.ClientControls.LengthSafe ());
              Size LocationDiffV = new Size (cm_Buttons.Width + ca_Buttons.Width + dX, cm_Buttons.Height);
              // Only the horizontal part of SelectorOnlyAlignment is used here; the grid always
              // starts at the top.
              System.Drawing.ContentAlignment HorizontalDiscountV = DrawingFormsExtensions.ContentAlignment (DrawingFormsExtensions.HorizontalAlignment (SelectorOnlyAlignment), VerticalAlignment.Top);
              uii_Interface.Size = new Size(ClientRectangle.Width, ClientRectangle.Height);
              cm_Buttons.Location = ClientRectangle.Point (HorizontalDiscountV).ToRectangle (LocationDiffV, HorizontalDiscountV).TopLeft ();
              ca_Buttons.Location = new Point (cm_Buttons.Right + dX, cm_Buttons.Bottom - ca_Buttons.Height + 1);
              // The item view goes below the grid, so its bottom sets the measured height.
              uii_Interface.Location = new Point (ClientRectangle.Left, cm_Buttons.Bottom + dY);
              Bottom = uii_Interface.Bottom;
              break;
          }
        }
        // Resizing here raises SizeChanged; the UpdateControlActive guard stops that from starting
        // a second layout pass.
        if (SizeAutoAdapt)
          Size = SizeFromClientSize (new Size (ClientRectangle.Width, Bottom - ClientRectangle.Top));
      }
      finally
      {
        // Reset in finally, so an exception during layout does not block every later layout pass.
        UpdateControlActive = false;
      }
    }

    private void UpdateControl (object ss, EventArgs ee)
    { UpdateControl (); }

    private bool UpdateDataActive = false;

    /// <summary>
    /// Pushes the item's Data into the buttons, icon, item view and tooltips. The UpdateDataActive
    /// flag makes the button handler ignore the State changes this causes.
    /// </summary>
    private void UpdateData ()
    {
      if (UpdateDataActive)
        return;
      UpdateDataActive = true;
      try
      {
        try
        {
          // Single selection keeps only the first element; after the setter's normalization that
          // is the lowest enum value. The two rules are exclusive, so an empty Data reaches the
          // else branch even in single-selection mode.
          if (SingleSelectionOnly && ContentAlignmentArray != null && ContentAlignmentArray.Data.LengthSafe () > 0)
            ContentAlignmentArray.Data = new ContentAlignment[] { ContentAlignmentArray.Data[0] };
          else if (!EmptySelectionAllowed && ContentAlignmentArray != null && ContentAlignmentArray.Data.LengthSafe () == 0)
            ContentAlignmentArray.Data = new ContentAlignment[] { ContentAlignmentDefault };
          // Setting button states raises StateChanged, which is ignored here because
          // UpdateDataActive is set.
          UpdateButtonStateAndIcon ();

          uii_Interface.UserInterfaceItem = ContentAlignmentArray;

          UpdateToolTiptext ();
        }
        catch (Exception ex)
        { ExceptionRequest (GetType ().Name + ".UpdateData: Exception assigning data.", ex); }
      }
      finally
      { UpdateDataActive = false; }
    }

    private void UpdateData (object ss, EventArgs ee)
    { UpdateData (); }

    private void UpdateButtonStateAndIcon ()
    {
      // Each button is on exactly when its alignment appears in Data.
      ContentAlignmentAll.Iterate (cax => bt_ContentAlignment[cax].State = ContentAlignmentArray.Data.IndexOf (cax) >= 0);
      // The item's icon is redrawn from the current Data at 128-pixel size after each change.
      ContentAlignmentArray.Icon = (DrawingFormsExtensions.IconBitmap (ContentAlignmentArray.Data, IconSize.s128) as Bitmap).ToIcon ();
    }

    private void UpdateToolTiptext ()
    {
      ContentAlignmentAll.Iterate (cax => { bt_ContentAlignment[cax].ToolTip_Caption = cax.DisplayName ().CapitalizeFirst () + " (" + cax.DisplayName2Char () + ")" + "\n" + "Click to invert selection"; });
      bt_Operate.ToolTip_Caption = "Quick selection options" + "\n" + "Click to select.";
    }

    private ArrayOfAnyType<ContentAlignment, ButtonWinCtrl> bt_ContentAlignment;

    private ControlMatrixWinCtrl cm_Buttons;

    private ButtonWinCtrl bt_Operate;

    private ControlArrayWinCtrl ca_Buttons;

    private UserInterfaceItemWinCtrl uii_Interface;

    /// <summary>
    /// Adds items to the end of menuitem collection tsic.
    /// Returns the number of items added.
    /// </summary>
    /// <param name="tsic">The destination collection.</param>
    /// <param name="pos">A position in the collection tsic, clamped to its range.</param>
    /// <returns>The number of items added to the collection.</returns>
    public int AddMenuItem_Operate (ToolStripItemCollection tsic, int pos)
    {
      int CountBefore = tsic.Count;
      pos = Math.Max (0, Math.Min (CountBefore, pos));
      // Every menu action funnels through this: the data setter (which runs UpdateData), then a
      // new tooltip from the data, then a refresh of the item view.
      Action<ContentAlignment[]> Assign = New =>
      {
        ContentAlignmentArrayData = New;
        ContentAlignmentArray.ToolTipText = DrawingFormsExtensions.DisplayName (ContentAlignmentArray.Data);
        uii_Interface.UpdateData ();
      };
      // Inverting picks every alignment not in the data read at click time, so {TopLeft} becomes
      // the other eight values. The item is disabled when all values are selected and empty is not
      // allowed, because inverting would give an empty set.
      tsic.Add (ToolStripMenuItemNew (InvertSelection.ToBitmap (ToolStripMenuItemIconSize), "Invert selections", (ss, ee) => { var Data = ContentAlignmentArrayData; Assign (ContentAlignmentAll.Filter (cax => Data.IndexOf (cax) < 0)); }, enabled: EmptySelectionAllowed || !ContentAlignmentAll.SameAs (ContentAlignmentArrayData)));
      // One submenu entry per RotateType except its default value, each mapping every selected
      // alignment through Rotate.
      tsic.Add (ToolStripMenuItemNew (RotateFull.ToBitmap (ToolStripMenuItemIconSize), "Rotate selections", (Enum.GetValues (typeof (RotateType)) as RotateType[]).Remove (default (RotateType)).Convert (rtx => ToolStripMenuItemNew (rtx.ToIcon ().ToBitmap (ToolStripMenuItemIconSize), rtx.DisplayName (), (ss, ee) => Assign (ContentAlignmentArrayData.Convert (cax => DrawingFormsExtensions.Rotate (cax, rtx)))))));
      // Same pattern as rotation, with one entry per non-default FlipType mapped through Flip.
      tsic.Add (ToolStripMenuItemNew (MoveHorizontalVertical.ToBitmap (ToolStripMenuItemIconSize), "Flip selections", (Enum.GetValues (typeof (FlipType)) as FlipType[]).Remove (default (FlipType)).Convert (ftx => ToolStripMenuItemNew (ftx.ToIcon ().ToBitmap (ToolStripMenuItemIconSize), ftx.DisplayName (), (ss, ee) => Assign (ContentAlignmentArrayData.Convert (cax => DrawingFormsExtensions.Flip (cax, ftx)))))));
      tsic.SeparatorAdd ();
      // The last argument passes whether the current selection already equals this preset; the
      // preset entries below repeat the same pattern.
      tsic.Add (ToolStripMenuItemNew (DotGridAll.ToBitmap (ToolStripMenuItemIconSize).MakeTransparent (0.8f), "Select all alignments", (ss, ee) => Assign (ContentAlignmentAll), ContentAlignmentAll.SameAs (ContentAlignmentArrayData)));
      tsic.Add (ToolStripMenuItemNew ((DrawingFormsExtensions.IconBitmap (ContentAlignmentCorners, ToolStripMenuItemIconSize) as Bitmap).MakeTransparent (0.8f), "Select corners", (ss, ee) => Assign (ContentAlignmentCorners), ContentAlignmentCorners.SameAs (ContentAlignmentArrayData)));
      tsic.Add (ToolStripMenuItemNew ((DrawingFormsExtensions.IconBitmap (ContentAlignmentEdgeCenters, ToolStripMenuItemIconSize) as Bitmap).MakeTransparent (0.8f), "Select edge centers", (ss, ee) => Assign (ContentAlignmentEdgeCenters), ContentAlignmentEdgeCenters.SameAs (ContentAlignmentArrayData)));
      tsic.Add (ToolStripMenuItemNew ((DrawingFormsExtensions.IconBitmap (ContentAlignmentOuter, ToolStripMenuItemIconSize) as Bitmap).MakeTransparent (0.8f), "Select outer", (ss, ee) => Assign (ContentAlignmentOuter), ContentAlignmentOuter.SameAs (ContentAlignmentArrayData)));
      tsic.Add (ToolStripMenuItemNew ((DrawingFormsExtensions.IconBitmap (ContentAlignmentCenter, ToolStripMenuItemIconSize) as Bitmap).MakeTransparent (0.8f), "Select center only", (ss, ee) => Assign (ContentAlignmentCenter), ContentAlignmentCenter.SameAs (ContentAlignmentArrayData)));
      // Clearing the selection is offered only when an empty selection is allowed.
      if (EmptySelectionAllowed)
        tsic.Add (ToolStripMenuItemNew ((DotGridAll.ToBitmap (ToolStripMenuItemIconSize).TransformToGray () as Bitmap).MakeTransparent (0.6f), "Unselect all alignments", (ss, ee) => Assign (new ContentAlignment[0]), ContentAlignmentArrayData.LengthSafe() == 0));
      // The count is measured against the size before adding, so it reports only the items this
      // call added.
      return tsic.Count - CountBefore;
    }

    private void bt_Operate_ContextMenuStrip_Opening (object sender, System.ComponentModel.CancelEventArgs e)
    {
      var Items = (sender as ContextMenuStrip).Items;
      // The menu is rebuilt from scratch on each opening, so enabled states and preset comparisons
      // match the current data.
      Items.Clear ();
      AddMenuItem_Operate (Items, Items.Count);
      // An empty menu is not shown.
      e.Cancel = Items.Count == 0;
    }

    private bool bt_ContentAlignment_StateChanged_Active = false;

    private void bt_ContentAlignment_StateChanged (object sender, EventArgs e)
    {
      // Ignores State changes made by UpdateData and by this handler's own updates to other
      // buttons.
      if (UpdateDataActive || bt_ContentAlignment_StateChanged_Active)
        return;
      bt_ContentAlignment_StateChanged_Active = true;
      try
      {
        System.Collections.Generic.List<ContentAlignment> lst = new System.Collections.Generic.List<ContentAlignment> ();
        if (SingleSelectionOnly)
        {
          // The sender's Tag holds the alignment set in the constructor.
          ContentAlignment SelectedContentAlignment = (ContentAlignment) ((sender) as ButtonWinCtrl).Tag;
          // Turning a button off in single mode leaves the list empty, which then becomes the
          // default or an empty selection.
          if (bt_ContentAlignment[SelectedContentAlignment].State)
          {
            lst.Add (SelectedContentAlignment);
            // Setting the other buttons off re-enters this handler, which returns at once because
            // of the active flag.
            ContentAlignmentAll.Iterate (cax => bt_ContentAlignment[cax].State = cax == SelectedContentAlignment);
          }
        }
        else
          ContentAlignmentAll.Iterate (cax => { if (bt_ContentAlignment[cax].State) lst.Add (cax); });
        // For example, clearing the last selected button while empty is not allowed gives
        // {TopLeft}.
        if (!EmptySelectionAllowed && lst.Count == 0)
          lst.Add (ContentAlignmentDefault);
        // Data is written directly, bypassing the setter; the list is already in
        // ContentAlignmentAll order and has no duplicates.
        ContentAlignmentArray.Data = lst.ToArray ();
        ContentAlignmentArray.ToolTipText = ContentAlignmentArray.Data.DisplayName ();
        // Re-syncs the buttons, so a button forced on by the default rule shows as on again.
        UpdateButtonStateAndIcon ();
        uii_Interface.UpdateData ();
      }
      finally { bt_ContentAlignment_StateChanged_Active = false; }
    }

    /// <summary>
    /// Forwards the item's own data changes as this control's ContentAlignmentArrayDataModified
    /// event.
    /// </summary>
    private void ContentAlignmentArray_DataModified (object sender, EventArgs e)
    { ContentAlignmentArrayDataModified?.Invoke (this, EventArgs.Empty); }

    /// <summary>
    /// A left click opens the same context menu at the mouse position; its opening handler fills
    /// it.
    /// </summary>
    private void bt_Operate_Click (object sender, EventArgs e)
    { bt_Operate.ContextMenuStrip.Show (Control.MousePosition.Add (ContextMenuStripOffset)); }

    /// <summary>
    /// The fallback when an empty selection is not allowed; it matches the TopLeft the setter uses
    /// for null Data.
    /// </summary>
    private static ContentAlignment ContentAlignmentDefault = ContentAlignment.TopLeft;

    #endregion Private
  }
}
