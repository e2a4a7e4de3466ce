/*
 * Hosts an editor for one ScannerHeader (pg_Header) beside a grid that lists the entries of
 * ScannerHeaderColl (pag_HeaderColl). Both sit in a left/right splitter, and each has a button
 * bar. Buttons, context menus, double clicks and drag and drop move data between the editor, the
 * list, list files and a Twain source that is created on first use. Changes to the list come back
 * through the collection's Added, Removed and DataChangedChanged events, whose handlers reassign
 * the grid's array. The ScannerHeader property is the path through which the editor's object is
 * replaced and ScannerHeaderChanged is raised. GetObjectData and SetObjectData save the layout and
 * the two option flags under numbered keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Basics;
using Resources;


namespace BasicsWinCtrl
{
  /// <summary>
  /// Composite control. It also takes part in recursive serialization through IRecurSerializable,
  /// writing its own values and delegating to its two grids and the splitter.
  /// </summary>
  public class ScannerHeaderGridWinCtrl : BaseControl, IRecurSerializable
  {
    private PropertyGridWinCtrl pg_Header;
    private PropertyArrayGridWinCtrl pag_HeaderColl;
    private SplitContainerWinCtrl sc_Splitter;
    private ButtonWinCtrl bt_OpenCollFile;
    private ButtonWinCtrl bt_SaveCollFile;
    private ButtonWinCtrl bt_NewColl;
    private ButtonWinCtrl bt_ShowHeaderColl;
    private ButtonWinCtrl bt_ShowHeader;
    private ButtonWinCtrl bt_AddCurrentToColl;
    private ButtonWinCtrl bt_CopyFromTwain;
    private ButtonWinCtrl bt_DelSelectedFromColl;
    private ButtonWinCtrl bt_RenewScannerHeader;
    /// <summary>
    /// Button bars. Each is attached to its grid as the label counter control while ShowButtonBars
    /// is true, and is otherwise shown in a floating dialog.
    /// </summary>
    private ControlArrayWinCtrl ca_Header;
    private ControlArrayWinCtrl ca_HeaderColl;

    /// <summary>
    /// Written as key 0 by GetObjectData, so that stored data records which layout of keys it was
    /// written with.
    /// </summary>
    private const int ClassVersion = 0;
    /// <summary>
    /// List name used in labels, tooltips, menu texts and messages. It is capitalized where it
    /// starts a sentence, for example "Scanner list" stays "Scanner list".
    /// </summary>
    public const string CollName = "Scanner list";

    /// <summary>
    /// Backing field of the Twain property. It stays null until the getter creates an instance
    /// after the control has loaded.
    /// </summary>
    private ITwain Twain_;

    /// <summary>
    /// Drag and drop format name, equal to the full type name of ScannerHeader. pg_Header_DragEnter
    /// accepts it, and pg_Header_DragDrop reads it first through GetRecurSerializable.
    /// </summary>
    public static readonly string DataFormats_ScannerHeader = typeof(ScannerHeader).FullName;
    /// <summary>
    /// Writes values under keys made of the prefix, an underscore and a number. For prefix "P"
    /// these are "P_0" for the version, "P_1" to "P_3" for the children and "P_11" and "P_12" for
    /// the flags. Each child receives a prefix such as "P_1" and extends it in the same way, which
    /// keeps their keys apart.
    /// </summary>
    public virtual void GetObjectData (string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_";
      info.AddValue (prefix + 0.ToString (), ClassVersion);

      pg_Header.GetObjectData (prefix + 1.ToString (), info, context);
      pag_HeaderColl.GetObjectData (prefix + 2.ToString (), info, context);
      sc_Splitter.GetObjectData (prefix + 3.ToString (), info, context);

      info.AddValue (prefix + 11.ToString (), MergeCollectionsWhenLoading);
      info.AddValue (prefix + 12.ToString (), ShowButtonBars_);
    }
    /// <summary>
    /// Must read exactly the keys GetObjectData wrote. Layout is suspended while the children
    /// restore so the control does not lay itself out repeatedly.
    /// </summary>
    public virtual void SetObjectData (string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_";
      SuspendLayout ();
      int Version = info.GetInt32 (prefix + 0.ToString ());

      pg_Header.SetObjectData (prefix + 1.ToString (), info, context);
      pag_HeaderColl.SetObjectData (prefix + 2.ToString (), info, context);
      sc_Splitter.SetObjectData (prefix + 3.ToString (), info, context);

      MergeCollectionsWhenLoading = info.GetBoolean (prefix + 11.ToString ());
      // Assigned through the property rather than the field, so the bars are attached or detached
      // and ShowButtonBarsChanged is raised when the stored value differs from the current one.
      ShowButtonBars = info.GetBoolean (prefix + 12.ToString ());

      ResumeLayout ();
    }


    /// <summary>
    /// When true, loading a list file keeps the current entries and merges them into the loaded
    /// ones instead of asking to discard unsaved changes. The grid's context menu toggles it.
    /// </summary>
    public bool MergeCollectionsWhenLoading = false;


    /// <summary>
    /// Builds the buttons, groups them into two horizontal bars, places the bars on the two grids,
    /// puts both grids into the splitter and wires all events. The initial state is then applied
    /// explicitly, because the change handlers would otherwise not run before the first change.
    /// </summary>
    public ScannerHeaderGridWinCtrl ()
    {
      // Every button starts at 36 by 36 with the same image padding. UpdateControl later resizes
      // the bars from ToolStripBarIconSize.
      Size IconSize = new Size (36, 36);
      Padding ImagePadding = new Padding (2, 2, 3, 3);

      bt_CopyFromTwain = new ButtonWinCtrl (Icons.PreDef.TwainArrows);
      bt_CopyFromTwain.ImagePadding = ImagePadding;
      bt_CopyFromTwain.Size = IconSize;

      bt_AddCurrentToColl = new ButtonWinCtrl (Icons.PreDef.Plus);
      bt_AddCurrentToColl.ImagePadding = ImagePadding;
      bt_AddCurrentToColl.Size = IconSize;
      
      bt_DelSelectedFromColl = new ButtonWinCtrl (Icons.PreDef.Minus);
      bt_DelSelectedFromColl.ImagePadding = ImagePadding;
      bt_DelSelectedFromColl.Size = IconSize;

      bt_RenewScannerHeader = new ButtonWinCtrl (Icons.PreDef.New1);
      bt_RenewScannerHeader.ImagePadding = ImagePadding;
      bt_RenewScannerHeader.Size = IconSize;

      bt_OpenCollFile = new ButtonWinCtrl (Icons.PreDef.FolderOpen);
      bt_OpenCollFile.ImagePadding = ImagePadding;
      bt_OpenCollFile.Size = IconSize;

      // The save, show-editor and show-list buttons keep their base images in fields, because
      // their displayed image is later replaced by an overlaid copy and must be restorable.
      bt_SaveCollFile_Image = Icons.PreDef.DiskSave.ToBitmap (ToolStripBarIconSize);
      bt_SaveCollFile = new ButtonWinCtrl (bt_SaveCollFile_Image);
      bt_SaveCollFile.ImagePadding = ImagePadding;
      bt_SaveCollFile.Size = IconSize;

      bt_NewColl = new ButtonWinCtrl (Icons.PreDef.New1);
      bt_NewColl.ImagePadding = ImagePadding;
      bt_NewColl.Size = IconSize;

      bt_ShowHeader_Image = Icons.PreDef.ScannerBlue.ToBitmap (ToolStripBarIconSize);
      bt_ShowHeader = new ButtonWinCtrl (bt_ShowHeader_Image);
      bt_ShowHeader.ImagePadding = ImagePadding;
      bt_ShowHeader.Size = IconSize;

      bt_ShowHeaderColl_Image = Icons.PreDef.ScannerMultiple.ToBitmap (ToolStripBarIconSize);
      bt_ShowHeaderColl = new ButtonWinCtrl (bt_ShowHeaderColl_Image);
      bt_ShowHeaderColl.ImagePadding = ImagePadding;
      bt_ShowHeaderColl.Size = IconSize;


      // Bar above the editor: renew origin, copy from Twain, add to list, show or hide list. dX
      // and dY of 0 with dXYconst place the buttons edge to edge.
      ca_Header = new ControlArrayWinCtrl (Orientation.Horizontal
        , bt_RenewScannerHeader, bt_CopyFromTwain, bt_AddCurrentToColl, bt_ShowHeaderColl);
      ca_Header.SizeAutoAdapt = true;
      ca_Header.dX = 0;
      ca_Header.dY = 0; 
      ca_Header.dXYconst = true;

      // Bar above the list: new list, remove selected, open, save, show or hide editor.
      ca_HeaderColl = new ControlArrayWinCtrl (Orientation.Horizontal
        , bt_NewColl, bt_DelSelectedFromColl, bt_OpenCollFile, bt_SaveCollFile, bt_ShowHeader);
      ca_HeaderColl.SizeAutoAdapt = true;
      ca_HeaderColl.dX = 0;
      ca_HeaderColl.dY = 0; 
      ca_HeaderColl.dXYconst = true;


      // The grids receive their button bars as the control placed beside their labels.
      pg_Header = new PropertyGridWinCtrl (ca_Header);
      pg_Header.Label.Text = "Current scanner data";
      pg_Header.LabelCounterWinCtrl_AssignLabelHeight = false;
      pg_Header.LabelCounterWinCtrl_dY = 2;
      // Lets ScannerHeader objects be dropped onto the editor. pg_Header_DragEnter and
      // pg_Header_DragDrop handle the drop.
      pg_Header.AllowDrop = true;

      pag_HeaderColl = new PropertyArrayGridWinCtrl (ca_HeaderColl);
      pag_HeaderColl.Label.Text = CollName.CapitalizeFirst ();
      pag_HeaderColl.LabelCounterWinCtrl_AssignLabelHeight = false;
      pag_HeaderColl.LabelCounterWinCtrl_dY = 2;


      sc_Splitter = new SplitContainerWinCtrl (SplitContainerWinCtrl.PanelOrientation.LeftRight, pg_Header, pag_HeaderColl);
      Controls_Add (sc_Splitter);


      // Load and SizeChanged both recompute the bar sizes and fit the splitter to the client area.
      Load += UpdateControl;
      SizeChanged += UpdateControl;

      ForeColorChanged += UpdateColor;
      BackColorChanged += UpdateColor;
      SystemColorsChanged += UpdateColor;

      FontChanged += UpdateFont;
      FontLabelChanged += UpdateFont;

      bt_OpenCollFile.Click += bt_OpenCollFile_Click;
      bt_SaveCollFile.Click += bt_SaveCollFile_Click;
      bt_NewColl.Click += bt_NewColl_Click;
      bt_DelSelectedFromColl.Click += bt_DelSelectedFromColl_Click;

      bt_ShowHeader.Click += bt_ShowHeader_Click;
      bt_ShowHeaderColl.Click += bt_ShowHeaderColl_Click;

      bt_CopyFromTwain.Click += bt_CopyFromTwain_Click;
      bt_AddCurrentToColl.Click += bt_AddCurrentToColl_Click;
      bt_RenewScannerHeader.Click += bt_RenewScannerHeader_Click;

      pg_Header.DragEnter += pg_Header_DragEnter;
      pg_Header.DragDrop += pg_Header_DragDrop;
      pg_Header.MouseDown += pg_Header_MouseDown_StartDraging;

      pag_HeaderColl.DataGridView.DoubleClick += pag_HeaderColl_DataGridView_DoubleClick;
      pag_HeaderColl.Label.Click += pag_HeaderColl_Label_Click;
      pag_HeaderColl.DataGridView.Click += pag_HeaderColl_DataGridView_Click;

      pg_Header.Label.Click += pg_Header_Label_Click;
      pg_Header.DataGridView.Click += pg_Header_DataGridView_Click;


      // After an add, the grid is given a fresh array of ScannerHeaderAvailable, so it always
      // shows the collection's current contents rather than a cached list.
      ScannerHeaderColl.Added += ( object sender, EventArgsWithObj<ScannerHeader> args ) =>
      {
        ProgressStatusRequest ("Added scanner data "
                               + ScannerHeader_ToString (args.Data)
                               + " to 'Scanner list'"
        );
        pag_HeaderColl.PropertyObjArray = ScannerHeaderColl.ScannerHeaderAvailable.ToArray ();
      }
      ;
      ScannerHeaderColl.Removed += ( object sender, EventArgsWithObj<ScannerHeader[]> args ) =>
      {
        // One removed entry is reported by name. Several are reported by count, for example
        // "Removed three scanner data sets", if ToLongString spells the number out.
        if (args.Data.Length == 1)
          ProgressStatusRequest ("Removed scanner data "
                                 + ScannerHeader_ToString (args.Data[0])
                                 + " from 'Scanner list'"
          );

        else
          ProgressStatusRequest ("Removed " + args.Data.Length.ToLongString ()
                                 + " scanner data sets from 'Scanner list'"
          );

        pag_HeaderColl.PropertyObjArray = ScannerHeaderColl.ScannerHeaderAvailable.ToArray ();
      }
      ;
      // Keeps the save button's icon and tooltip in step with the collection's unsaved state.
      ScannerHeaderColl.DataChangedChanged += ScannerHeaderColl_DataChangedChanged;

      pag_HeaderColl.ContextMenuStrip_Opening += pag_HeaderColl_ContextMenuStrip_Opening;
      pg_Header.ContextMenuStrip_Opening += pg_Header_ContextMenuStrip_Opening;

      // ToolTips
      ToolTip.SetToolTip (bt_CopyFromTwain, @"Copies data from current Twain device");
      ToolTip.SetToolTip (bt_AddCurrentToColl, @"Adds current scanner data to 'Scanner list'");
      ToolTip.SetToolTip (bt_OpenCollFile, @"Opens 'Scanner list' from file");
      ToolTip.SetToolTip (bt_NewColl, @"Starts new 'Scanner list' (closes current list)");
      ToolTip.SetToolTip (bt_DelSelectedFromColl, @"Removes selected scanner data from 'Scanner list'");
      ToolTip.SetToolTip (bt_RenewScannerHeader, @"Renews scanner data origination information");
      ToolTip.SetToolTip (bt_ShowHeader, @"Shows or hides scanner data editor");
      ToolTip.SetToolTip (bt_ShowHeaderColl, @"Shows or hides 'Scanner list'");
      ToolTip.SetToolTip (pag_HeaderColl.Label, @"Double click data row to copy to current scanner data set");
      ToolTip.SetToolTip (pg_Header.Label, @"Enter scanner data, then copy to 'Scanner list' using '+' button");


      // initial state
      ScannerHeaderColl_DataChangedChanged (this, EventArgs.Empty);
      UpdateFont ();
      UpdateColor ();
      bt_ShowHeader_ImageUpdate ();
      bt_ShowHeaderColl_ImageUpdate ();
      // The editor starts with ScannerHeader.Null and the list grid with the current collection.
      // Both calls also fix the grids' object type to ScannerHeader.
      pg_Header.PropertyObjAssign (typeof (ScannerHeader), ScannerHeader.Null);
      pag_HeaderColl.PropertyObjArrayAssign (typeof (ScannerHeader)
        , ScannerHeaderColl.ScannerHeaderAvailable.ToArray ()
      );

    }

    /// <summary>
    /// Editor's current object. The getter returns null if pg_Header holds something other than a
    /// ScannerHeader. The setter replaces null with ScannerHeader.Null and raises
    /// ScannerHeaderChanged on every assignment, even when the same object is assigned again.
    /// Handlers therefore reassign an object they have just edited in place so that listeners are
    /// told about the change.
    /// </summary>
    public ScannerHeader ScannerHeader
    {
      get => pg_Header.PropertyObj as ScannerHeader;
      set
      {
        if (value == null)
          value = ScannerHeader.Null;

        pg_Header.PropertyObj = value;
        if (ScannerHeaderChanged != null)
          ScannerHeaderChanged (this, EventArgs.Empty);
      }
    }
    public event EventHandler ScannerHeaderChanged;


    /// <summary>
    /// Maps to the splitter's left panel: true shows the editor and false hides it. The event is
    /// raised on every set. The button icon is refreshed only by bt_ShowHeader_Click.
    /// </summary>
    public bool ShowScannerHeaderEditor
    {
      get { return !sc_Splitter.HidePanel1; }
      set
      {
        sc_Splitter.HidePanel1 = !value;
        if (ShowScannerHeaderEditorChanged != null)
          ShowScannerHeaderEditorChanged (this, EventArgs.Empty);
      }
    }
    public event EventHandler ShowScannerHeaderEditorChanged;


    /// <summary>
    /// Maps to the splitter's right panel, which holds the list grid, in the same way as
    /// ShowScannerHeaderEditor.
    /// </summary>
    public bool ShowScannerHeaderColl
    {
      get { return !sc_Splitter.HidePanel2; }
      set
      {
        sc_Splitter.HidePanel2 = !value;
        if (ShowScannerHeaderCollChanged != null)
          ShowScannerHeaderCollChanged (this, EventArgs.Empty);
      }
    }
    public event EventHandler ShowScannerHeaderCollChanged;


    private bool ShowButtonBars_ = true;
    /// <summary>
    /// Setting an unchanged value returns early without raising the event. When the value changes,
    /// both bars are attached to or detached from their grids' label areas through InvokeSmart.
    /// While they are detached, clicks on a label or a grid header open them in a floating dialog
    /// instead.
    /// </summary>
    public bool ShowButtonBars
    {
      get => ShowButtonBars_;
      set
      {
        if (ShowButtonBars_ == value)
          return;

        ShowButtonBars_ = value;
        InvokeSmart
        ( new EventHandler (delegate (object s, EventArgs e)
          {
            if (ShowButtonBars_)
            {
              ca_Header.BorderStyle = BorderStyle.None;
              ca_HeaderColl.BorderStyle = BorderStyle.None;
              pag_HeaderColl.LabelCounterControl = ca_HeaderColl;
              pg_Header.LabelCounterControl = ca_Header;
            }
            else
            {
              pag_HeaderColl.LabelCounterControl = null;
              pg_Header.LabelCounterControl = null;
            }
          })
        );
        if (ShowButtonBarsChanged != null)
          ShowButtonBarsChanged (this, EventArgs.Empty);
      }
    }
    public event EventHandler ShowButtonBarsChanged;


    private void UpdateControl ( object sender, EventArgs args ) { UpdateControl (); }
    /// <summary>
    /// Each bar's width is the button count times the inflated icon width plus the spacing, minus
    /// one trailing spacing. With an inflated width of 36 and a dX of 2, the four-button header bar
    /// gets 4 × 38 − 2 = 150 and the five-button list bar gets 5 × 38 − 2 = 188.
    /// </summary>
    private void UpdateControl ()
    {
      Size XY = ToolStripBarIconSize.ToSize ().Inflate (ButtonImagePadding);
      ca_Header.Size = new Size (ca_Header.ClientControls.Length * (XY.Width + dX) - dX, XY.Height);
      ca_HeaderColl.Size = new Size (ca_HeaderColl.ClientControls.Length * (XY.Width + dX) - dX, XY.Height);
      sc_Splitter.Size = ClientSize;
    }


    private void UpdateColor ( object sender, EventArgs args ) { UpdateColor (); }
    /// <summary>
    /// The bars take the control's background colour. Update repaints them at once so the new
    /// colour shows without waiting for the next paint.
    /// </summary>
    private void UpdateColor ()
    {
      ca_Header.BackColor = BackColor;
      ca_HeaderColl.BackColor = BackColor;
      ca_Header.Update ();
      ca_HeaderColl.Update ();
    }


    private void UpdateFont ( object sender, EventArgs args ) { UpdateFont (); }
    /// <summary>
    /// Only the open and add buttons receive FontLabel.
    /// </summary>
    private void UpdateFont ()
    {
      bt_OpenCollFile.Font = FontLabel;
      bt_AddCurrentToColl.Font = FontLabel;
    }


    /// <summary>
    /// When the editor is hidden, the button shows its base image overlaid with a red cross after
    /// TransformSaturation(0.0f). When it is visible, it shows the base image alone.
    /// </summary>
    private void bt_ShowHeader_ImageUpdate ()
    {
      if (ShowScannerHeaderEditor)
        bt_ShowHeader.Image = bt_ShowHeader_Image;

      else
        bt_ShowHeader.Image = bt_ShowHeader_Image.Overlay (
          Icons.PreDef.OverlayCrossRed.ToBitmap (ToolStripBarIconSize)
          .TransformSaturation (0.0f));
    }
    /// <summary>
    /// Unaltered button images kept as the source for the overlaid variants, so overlays are never
    /// stacked on top of earlier overlays.
    /// </summary>
    private Image bt_SaveCollFile_Image;
    private Image bt_ShowHeader_Image;
    private Image bt_ShowHeaderColl_Image;
    private void bt_ShowHeaderColl_ImageUpdate ()
    {
      if (ShowScannerHeaderColl)
        bt_ShowHeaderColl.Image = bt_ShowHeaderColl_Image;

      else
        bt_ShowHeaderColl.Image = bt_ShowHeaderColl_Image.Overlay (
          Icons.PreDef.OverlayCrossRed.ToBitmap (ToolStripBarIconSize)
          .TransformSaturation (0.0f));
    }


    /// <summary>
    /// Shows the list's button bar in a modal floating dialog at the mouse position, but only while
    /// the bars are not attached to the grids.
    /// </summary>
    private void pag_HeaderColl_FloatButtons ()
    {
      if (!ShowButtonBars)
        new ControlToFloatDialog (ca_HeaderColl, 2, MousePosition
          , ContentAlignment.MiddleCenter)
          .ShowDialog ();
    }
    /// <summary>
    /// Same as pag_HeaderColl_FloatButtons, for the editor's bar.
    /// </summary>
    private void pg_Header_FloatButtons ()
    {
      if (!ShowButtonBars)
      {
        ControlToFloatDialog ctfd = new ControlToFloatDialog (ca_Header, 2, MousePosition
          , ContentAlignment.MiddleCenter);
        ctfd.ShowDialog ();
      }
    }

    /// <summary>
    /// Formats an entry as quoted product name and manufacturer. ProductName "S1" with Manufacturer
    /// "M" gives 'S1' - 'M'. A null argument throws.
    /// </summary>
    public static string ScannerHeader_ToString ( ScannerHeader th )
    {
      return '\'' + th.ProductName + "' - '" + th.Manufacturer + '\'';
    }


    /// <summary>
    /// Overload without an exception requester. Errors then go to a new ExceptionCollector.
    /// </summary>
    public static bool ScannerHeaderCollFileSaveDialog (Control sender)
    {
      return ScannerHeaderCollFileSaveDialog (sender, null);
    }
    /// <summary>
    /// Shows the shared save dialog and saves ScannerHeaderColl to the chosen file. It returns true
    /// only if the user confirmed and Save did not throw. A failure is passed to ec and yields
    /// false, as does a cancelled dialog. If the sender's form is a FormFromControl, its status
    /// label is set first.
    /// </summary>
    public static bool ScannerHeaderCollFileSaveDialog ( Control sender, IExceptionRequester ec )
    {
      if (ec == null)
        ec = new ExceptionCollector ();

      Form f = sender.FindForm ();
      if (f is FormFromControl)
        (f as FormFromControl).StatusLabel_Text = "Accessing file dialog ...";

      SaveFileDialog sfd = FileDialogs.ScannerHeaderCollFileSaveDialog;

      if (sfd.ShowDialog () == DialogResult.OK)
      {
        try
        {
          // Repaints the sender after the dialog closes, so the area the dialog covered is redrawn
          // before a possibly long save.
          if (sender != null)
            sender.Update ();
          ScannerHeaderColl.Save (sfd.FileName);
          return true;
        }
        catch (Exception e)
        {
          ec.ExceptionRequest ("ScannerHeaderGridWinCtrl.ScannerHeaderCollFileSaveDialog: " +
            "Exception savinge treatment header collection.", e);
        }
      }
      return false;
    }
    /// <summary>
    /// Adds one entry. Replacing decides what happens when the collection reports a clash with an
    /// existing entry. The handler is attached only around this single Add and removed in finally,
    /// so handlers do not pile up and one caller's prompt never runs for another caller's add.
    /// </summary>
    private void ScannerHeaderCollAdd ( ScannerHeader th,
      EventHandlerWithObjReplacement<ScannerHeader> Replacing )
    {
      ScannerHeaderColl.Replacing += Replacing;
      try
      {
        ScannerHeaderColl.Add (th);
      }
      catch (Exception e)
      {
        ExceptionRequest ("ScannerHeaderGridWinCtrl.ScannerHeaderColl_Add: "
                          + "Exception adding treatment header '" + th + "'.", e);
        // After a failed add, the grid is reloaded from the collection so it shows whatever state
        // the collection was left in.
        pag_HeaderColl.PropertyObjArray = ScannerHeaderColl.ScannerHeaderAvailable.ToArray ();
      }
      finally
      {
        ScannerHeaderColl.Replacing -= Replacing;
      }
    }
    /// <summary>
    /// An empty list is not saved and yields false. Otherwise the save dialog runs, and on success
    /// the status line reports the file name without extension and its folder, both taken from
    /// LastKnownFileName.
    /// </summary>
    private bool ScannerHeaderCollFileSave ( bool Browse )
    {
      if (ScannerHeaderColl.Length == 0)
      {
        ExceptionRequest ("'" + CollName.CapitalizeFirst () + "' is empty and does not need to be saved.");
        return false;
      }
      bool Success = ScannerHeaderCollFileSaveDialog (this);
      if (Success)
        ProgressStatusRequest ('\'' + Path.GetFileNameWithoutExtension (ScannerHeaderColl.LastKnownFileName)
          + "' scanner data collection saved to folder '"
          + Path.GetDirectoryName (ScannerHeaderColl.LastKnownFileName) + "'.");

      else
        ProgressStatusRequest ("'" + CollName.CapitalizeFirst () + "' was NOT saved.");
      return Success;
    }


    /// <summary>
    /// Loads a list file into ScannerHeaderColl and returns true on success. Without merging,
    /// unsaved changes must be discarded first, and Cancel in the prompt aborts with false.
    /// </summary>
    private bool ScannerHeaderCollFileLoad ( bool Browse )
    {
      if (ScannerHeaderColl.DataChanged && !MergeCollectionsWhenLoading)
      {
        if ((MessageBox.Show ("Current '" + CollName
              + "' includes changes.\nDiscard these changes?\n "
              + "\n'Ok' to discard changes of current '" + CollName
              + "' and continue loading procedure, \n'Cancel' to cancel loading procedure.", "Discard changes"
              , MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2
              , MessageBoxOptions.DefaultDesktopOnly) == DialogResult.Cancel))
          return false;
      }
      // The start file is the last known file name or, when that is empty, the default file name
      // resolved by the path manager.
      string FileName = ScannerHeaderColl.LastKnownFileName;
      if (FileName == string.Empty)
        FileName = FileDialogs.PathManagerScannerHeaderColl.Path (FileDialogs.ScannerHeaderCollFileNameDefault);

      if (Browse)
      {
        ProgressStatusRequest ("Accessing file dialog ...");
        OpenFileDialog ofd = FileDialogs.ScannerHeaderCollFileSelectionDialog;
        // The file dialog object is shared, so it is prefilled only when it holds no name yet.
        // Otherwise it keeps the file chosen last time.
        if (ofd.FileName == string.Empty)
          ofd.FileName = FileName;

        if (ofd.ShowDialog () != DialogResult.OK)
          return false;

        FileName = ofd.FileName;

        // Repaints after the dialog closes so the control is redrawn before loading starts.
        Refresh ();
      }

      try
      {
        // Snapshot of the entries held before Access, so that with merging enabled they can be
        // added back into the newly loaded collection.
        ScannerHeader[] ScratchSave = ScannerHeaderColl.ScannerHeaderAvailable.ToArray ();

        ProgressStatusRequest ("Loading ...");
        ScannerHeaderColl.Access (FileName);
        // The reported count is the loaded length, taken before any merge.
        ProgressStatusRequest (ScannerHeaderColl.Length.ToLongString () +
          " scanner data records loaded from '" + FileName + "'.");

        if (MergeCollectionsWhenLoading)
        {
          ScannerHeaderCollMergeData (ScratchSave);
        }

        pag_HeaderColl.PropertyObjArray = ScannerHeaderColl.ScannerHeaderAvailable.ToArray ();
        return true;
      }
      catch (Exception e)
      {
        ExceptionRequest ("Exception loading treatment header from '" + FileName + "'.", e);
      }
      return false;
    }


    /// <summary>
    /// Clears the list and returns true. An already empty list only produces a message and false.
    /// Unsaved changes need confirmation, and Cancel returns false without clearing.
    /// </summary>
    private bool ScannerHeaderCollNew ()
    {
      if (ScannerHeaderColl.Length == 0)
      {
        ExceptionRequest ("'" + CollName + "' is already empty");
        return false;
      }
      if (ScannerHeaderColl.DataChanged)
        if ((MessageBox.Show ("Current '" + CollName + "' includes changes.\nDiscard these changes?\n "
              + "\n'Ok' to discard changes of current '" + CollName
              + "' and start a new list, \n'Cancel' to cancel procedure.", "Discard changes"
          , MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2
          , MessageBoxOptions.DefaultDesktopOnly) == DialogResult.Cancel))
          return false;
      ScannerHeaderColl.Clear ();
      pag_HeaderColl.PropertyObjArray = ScannerHeaderColl.ScannerHeaderAvailable.ToArray ();
      return true;
    }
    /// <summary>
    /// Adds each given entry through ScannerHeaderCollAdd. When the collection raises Replacing for
    /// a clash, the handler either applies a remembered "all" choice or asks the user with a
    /// five-button dialog. An empty array does nothing. The progress bar is shown only for more
    /// than one entry.
    /// </summary>
    private void ScannerHeaderCollMergeData ( ScannerHeader[] th_merge )
    {

      if (th_merge.Length == 0)
        return;

      ProgressEventArgs PrArgs = new ProgressEventArgs ("Merging ...", 0, th_merge.Length)
      {
        UseProgressBar = th_merge.Length > 1
      };
      ProgressStatusRequest (PrArgs);

      InputMultiButtonDialog dlg = null;
      EventArgsWithObjReplacement<ScannerHeader> CurArgs = null;

      // Captured by the delegates below, so choices made in the dialog persist across the loop.
      // SkipAll and OverrideAll exclude each other because each "all" button clears the other
      // flag.
      bool SkipAll = false;
      bool OverrideAll = false;
      bool Cancelled = false;
      // Ovveriden and Skipped are counted in the clash handler. Copied is incremented once per
      // loop pass, whatever the clash outcome.
      int Ovveriden = 0;
      int Skipped = 0;
      int Copied = 0;

      for (int i = 0; i < th_merge.Length; i++)
      {
        ScannerHeaderCollAdd (th_merge[i]
          , delegate (object s, EventArgsWithObjReplacement<ScannerHeader> e)
            {
              if (SkipAll)
              { e.Replace = false; Skipped++; }
              else if (OverrideAll)
              { e.Replace = true; Ovveriden++; }
              else
              {

                // The dialog is built once. Its ButtonClick handler writes to the args of the
                // clash currently being shown.
                if (dlg == null)
                {
                  dlg = new InputMultiButtonDialog
                  (
                    owner: null, text: "",
                    new string[] { "Override", "Override all"
                    ,              "Skip",     "Skip all"
                    ,              "Cancel" }
                  );

                  dlg.Text = "Merging scanner data";
                  Padding DlgPadd = dlg.Padding;
                  // Client width for five buttons with spacing and padding, but at least 100. With
                  // a button width of 80, a dX of 4 and a horizontal padding of 10, this is 5 × 94
                  // = 470.
                  dlg.Size = dlg.SizeFromClientWidth
                  (
                    Math.Max
                    (100
                      , 5 * (dlg.InputMultiButtonWinCtrl.ButtonSize.Width
                        + dlg.InputMultiButtonWinCtrl.dX + DlgPadd.Horizontal)
                    )
                  );

                  dlg.InputMultiButtonWinCtrl.ButtonWidthMaximize = true;

                  dlg.InputMultiButtonWinCtrl.ButtonClick +=
                    delegate ( object ss, EventArgs ee )
                    {
                      switch ((ss as Button).Text)
                      {
                        // Cancel refuses the replacement for the current clash and stops the loop
                        // after this entry.
                        case "Cancel":
                          Cancelled = true;
                          CurArgs.Replace = false;
                          break;

                        case "Override":
                          CurArgs.Replace = true;
                          Ovveriden++;
                          break;

                        case "Override all":
                          CurArgs.Replace = true;
                          Ovveriden++;
                          OverrideAll = true;
                          SkipAll = false;
                          break;

                        case "Skip":
                          CurArgs.Replace = false;
                          Skipped++;
                          break;

                        case "Skip all":
                          CurArgs.Replace = false;
                          Skipped++;
                          OverrideAll = false;
                          SkipAll = true;
                          break;

                      }
                      // Each button closes the dialog, which ends ShowDialog below and returns
                      // control to the Add call that raised the clash.
                      dlg.Close ();
                    };
                }

                // Text and tooltips are rebuilt for each clash because they name the two
                // conflicting entries.
                dlg.InputMultiButtonWinCtrl.Text =
                    "Data with scanner name = '" + e.OldData.ProductName + "' already exist."
                  + "\n\n Read from file:  " + ScannerHeader_ToString (e.NewData) + ","
                  + "\n Existing in list:  " + ScannerHeader_ToString (e.OldData) + ".\n";

                dlg.InputMultiButtonWinCtrl.ToolTip.SetToolTip (
                  dlg.InputMultiButtonWinCtrl.Button ("Override"),
                  "Overrides existing data in 'Scanner list', takes "
                    + ScannerHeader_ToString (e.NewData) + ".");

                dlg.InputMultiButtonWinCtrl.ToolTip.SetToolTip (
                  dlg.InputMultiButtonWinCtrl.Button ("Override all"),
                  "Overrides always existing data in 'Scanner list', takes read data.");

                dlg.InputMultiButtonWinCtrl.ToolTip.SetToolTip (
                  dlg.InputMultiButtonWinCtrl.Button ("Skip"),
                  "Skips read data set and keeps existing data in 'Scanner list', takes "
                  + ScannerHeader_ToString (e.OldData) + ".");

                dlg.InputMultiButtonWinCtrl.ToolTip.SetToolTip (
                  dlg.InputMultiButtonWinCtrl.Button ("Skip all"),
                  "Skips always read data and keeps existing data in 'Scanner list'.");

                dlg.InputMultiButtonWinCtrl.ToolTip.SetToolTip (
                  dlg.InputMultiButtonWinCtrl.Button ("Cancel"),
                  "Cancels data merging process.");

                dlg.CenterToForm (FindForm ());
                // Must be set before ShowDialog, because the ButtonClick handler writes its
                // decision into CurArgs.
                CurArgs = e;
                dlg.ShowDialog ();
              }
            }
        );

        Copied++;
        // A cancel takes effect after the entry being handled, so it counts in Copied as well.
        if (Cancelled)
          break;
      }
      string InfoSt = "Copied: " + Copied.ToString ()
                    + ", skipped: " + Skipped.ToString ()
                    + ", overriden: " + Ovveriden.ToString () + ".";

      if (Cancelled)
        ProgressStatusRequest ("Case list merging cancelled. " + InfoSt);

      else
        ProgressStatusRequest ("Case lists merged. " + InfoSt);
    }


    /// <summary>
    /// Twain source used by the copy button. The getter creates it on first access, but only after
    /// the control has loaded and when TwainAcquisitionWinCtrl.TwainType is set. A failed or null
    /// creation is reported and null is returned, and the next access tries again.
    /// </summary>
    public ITwain Twain
    {
      get
      {
        if (Twain_ == null)
        {
          if (Loaded)
            if (TwainAcquisitionWinCtrl.TwainType != null)
              try
              {
                Twain = TwainAcquisitionWinCtrl.TwainType.New (this) as ITwain;
                if (Twain_ == null)
                  ExceptionRequest ("TreatmentCaseTreeViewWinCtrl.Twain: "
                                    + "Unable to instantiate object using type '"
                                    + TwainAcquisitionWinCtrl.TwainType.Name + "'.");
              }
              catch (Exception e)
              {
                ExceptionRequest ("TreatmentCaseTreeViewWinCtrl.Twain: "
                                  + "Exception instantiating object of type '"
                                  + TwainAcquisitionWinCtrl.TwainType.Name + "'.", e);
              }
        }
        return Twain_;
      }
      // Unregisters the previous instance from TwainConfigurationManager, the exception invokers
      // and the progress reporters, then registers the new one with the same three. This keeps
      // exactly the current instance attached.
      private set
      {
        if (Twain_ != null)
        {
          TwainConfigurationManager.Remove (Twain_);
          ExceptionInvoker_Remove (Twain_);
          ProgressReporter_Remove (Twain_ as IProgressReporter);
        }

        Twain_ = value;

        if (Twain_ != null)
        {
          TwainConfigurationManager.Add (Twain_);
          ExceptionInvoker_Add (Twain_);
          ProgressReporter_Add (Twain_ as IProgressReporter);
        }
      }
    }
    /// <summary>
    /// Upper limit on the number of distinct values in a history submenu.
    /// </summary>
    const int HistoryLengthMax = 16;
    /// <summary>
    /// Builds menu items for up to 16 distinct formatted values of the named property, taken from
    /// the collection's entries in order and then sorted. Entries with the values "B", "A" and "B"
    /// give items "A" and "B". Clicking an item writes its text into that property of the editor's
    /// object and reassigns the object so ScannerHeaderChanged is raised.
    /// </summary>
    public ToolStripMenuItem[] ToolStripMenuItem_RecentScannerProperty ( string PropertyName )
    {
      EventHandler EvHdl = delegate ( object s, EventArgs e )
      {
        ScannerHeader th = pg_Header.PropertyObj as ScannerHeader;
        if (th != null)
        {
          try
          {
            typeof (ScannerHeader).SetPropertyValue (PropertyName, (s as ToolStripMenuItem).Text, th);
            ScannerHeader = th;
          }
          catch (Exception ex)
          {
            ExceptionRequest ("ScannerHeaderGridWinCtrl.ToolStripMenuItem_RecentScannerProperty: Exception"
              + " assigning scanner data '" + ((th == null) ? null : th.ToString ()) + "'.", ex);
          }
        }
        else
          ExceptionRequest ("ScannerHeaderGridWinCtrl.ToolStripMenuItem_RecentSubstanceLoad: Scanner"
            + " header object not assigned.");
      };

      ScannerHeader[] th_arr = ScannerHeaderColl.ScannerHeaderAvailable.ToArray ();
      string name;

      ArrayList items = new ArrayList ();
      // Stops as soon as 16 distinct values are collected, so the sort below orders only the first
      // 16 found.
      for (int i = 0; ((items.Count < HistoryLengthMax) && (i < th_arr.Length)); i++)
      {
        name = pg_Header.PropertyFormatterFromValue (typeof (ScannerHeader)
                                                   , PropertyName
                                                   , typeof (ScannerHeader).GetPropertyValue (PropertyName, th_arr[i]));
        if (items.IndexOf (name) < 0)
          items.Add (name);
      }
      items.Sort ();
      ToolStripMenuItem[] tsmi = new ToolStripMenuItem[items.Count];
      for (int i = 0; i < items.Count; i++)
        tsmi[i] = ToolStripMenuItemNew (items[i] as string, EvHdl);

      return tsmi;
    }

    public int AddMenuItem_RecentScannerProperty ( ToolStripItemCollection tsic,
      string PropertyName )
    => AddMenuItem_RecentScannerProperty (tsic, PropertyName, tsic.Count);

    /// <summary>
    /// Inserts a "'&lt;display name&gt;' history" submenu at pos and returns how many items were
    /// added, which is 0 or 1. Nothing is added if the editor holds no ScannerHeader or the history
    /// is empty.
    /// </summary>
    public int AddMenuItem_RecentScannerProperty ( ToolStripItemCollection tsic,
      string PropertyName, int pos )
    {
      int Count = tsic.Count;
      // check range
      pos = Math.Max (0, Math.Min (tsic.Count, pos));

      if (pg_Header.PropertyObj is ScannerHeader)
      {
        ToolStripMenuItem tsmi_hist = BaseControl.ToolStripMenuItemNew ("'"
          + (typeof (ScannerHeader).GetPropertyDisplayName (PropertyName))
            .CapitalizeFirst () + "' history");

        tsmi_hist.DropDownItems.AddRange
        (
          ToolStripMenuItem_RecentScannerProperty (PropertyName)
        );
        if (tsmi_hist.DropDownItems.Count > 0)
          tsic.Insert (pos, tsmi_hist);
      }
      return tsic.Count - Count; // return number of added items
    }


    /// <summary>
    /// Inserts a checked toggle for ShowButtonBars at pos and returns the number of added items,
    /// which is 1.
    /// </summary>
    public int AddMenuItem_ButtonBar ( ToolStripItemCollection tsic, int pos )
    {
      int Count = tsic.Count;
      tsic.Insert (pos++
          , ToolStripMenuItemNew ("Show button bars"
            , delegate { ShowButtonBars = !ShowButtonBars; }, ShowButtonBars));

      return tsic.Count - Count;
    }


    /// <summary>
    /// The same strip is handed to both grids, so each grid raises its own Opening event on the
    /// shared strip and fills it with items that depend on where it was opened.
    /// </summary>
    public override ContextMenuStrip ContextMenuStrip
    {
      get
      { return base.ContextMenuStrip; }
      set
      {
        base.ContextMenuStrip = value;
        pg_Header.ContextMenuStrip = value;
        pag_HeaderColl.ContextMenuStrip = value;
      }
    }

    public event CancelEventHandler ContextMenuStrip_ScannerHeader_Opening;
    public event CancelEventHandler ContextMenuStrip_ScannerHeaderColl_Opening;

    /// <summary>
    /// Inserts the button bar and merge toggles just after the first separator from the top. If the
    /// click hit a data row, copy, remove and file items are inserted at the top, with separators.
    /// External handlers can then add items, and opening is cancelled if the strip is still empty.
    /// </summary>
    void pag_HeaderColl_ContextMenuStrip_Opening ( object sender, CancelEventArgs args )
    {
      try
      {
        ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;

        DataGridView.HitTestInfo hti = pag_HeaderColl.HitTest (
          pag_HeaderColl.PointToClient (MousePosition));

        // Position just past the first separator from the top.
        int ii = tsic.SeparatorIndexFromTop (1) + 1;
        AddMenuItem_ButtonBar (tsic, ii++);
        tsic.Insert (ii++
          , ToolStripMenuItemNew ("Merge '" + CollName + "' when loading from file"
            , delegate { MergeCollectionsWhenLoading = !MergeCollectionsWhenLoading; }
            , MergeCollectionsWhenLoading));


        ii = 0;
        if (hti.RowIndex >= 0)
        {
          // The row's entry is found through its product name cell, located by the property's
          // display name. The first matching entry in the collection is used.
          string ProductName = (string)pag_HeaderColl.DataGridView.Rows[hti.RowIndex]
            .Cells[typeof (ScannerHeader).GetPropertyDisplayName ("Product name")].Value;

          ScannerHeader th = ScannerHeaderColl.Query (viewer =>
            (viewer as ScannerHeader).ProductName == ProductName)[0];

          // Copies this entry to the editor as the same object, not as a clone.
          tsic.Insert (ii++
            , ToolStripMenuItemNew (Icons.PreDef.DocDouble.ToBitmap (ToolStripMenuItemIconSize)
              , "Copy " + th + " to current scanner data"
              , delegate { ScannerHeader = th; }));

          tsic.Insert (ii++, ToolStripMenuItemNew (
            "Remove " + th + " from '" + CollName + "'"
            , delegate
            {
              if ((MessageBox.Show ("Remove scanner data " + th 
                  + " from '" + CollName + "'\n\n'Ok' to delete\n'Cancel' to cancel process"
                  , "Delete scanner data", MessageBoxButtons.OKCancel
                  , MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.OK))
              {
                ScannerHeaderColl.Remove (new ScannerHeader[] { th });
                ProgressStatusRequest ("Scanner data " + th + " removed from '" + CollName + "'");
              }
              else
                ProgressStatusRequest ("No scanner data were removed.");
            }));

          tsic.SeparatorAdd (ii++);

          tsic.Insert (ii++
            , ToolStripMenuItemNew (Icons.PreDef.FolderOpen.ToBitmap (ToolStripMenuItemIconSize)
              , "Open '" + CollName + "'", delegate { ScannerHeaderCollFileLoad (true); }));

          tsic.Insert (ii++
            , ToolStripMenuItemNew (Icons.PreDef.DiskSave.ToBitmap (ToolStripMenuItemIconSize)
              , "Save '" + CollName + "'", delegate { ScannerHeaderCollFileSave (false); }));

          tsic.Insert (ii++
            , ToolStripMenuItemNew ("Save '" + CollName + "' as ..."
              , delegate { ScannerHeaderCollFileSave (true); }));

          tsic.Insert (ii++
            , ToolStripMenuItemNew ("Close '" + CollName + "'", delegate { ScannerHeaderCollNew (); }));


          tsic.SeparatorAdd (ii++);
        }
        if (ContextMenuStrip_ScannerHeaderColl_Opening != null)
          ContextMenuStrip_ScannerHeaderColl_Opening (sender, args);

        // Cancelling an empty strip prevents an empty menu from opening.
        args.Cancel = tsic.Count == 0;
      }
      catch (Exception ex)
      {
        ExceptionRequest ("ScannerHeaderGridWinCtrl.pag_HeaderColl_ContextMenuStrip_Opening: Exception"
                          + " opening context menu.", ex);
      }
    }
    /// <summary>
    /// Inserts the button bar toggle, then "Add" and "Renew" items with a separator at the top.
    /// Right-clicking an editable value cell also puts a "Recently used" submenu of that property's
    /// history above them. Separators are tidied afterwards, external handlers run, and opening is
    /// cancelled if the strip is empty.
    /// </summary>
    void pg_Header_ContextMenuStrip_Opening ( object sender, CancelEventArgs args )
    {
      try
      {
        ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;

        // get hit test for clicked cell in grid
        DataGridView.HitTestInfo hti = pg_Header.HitTestMouse ();

        int ii = tsic.SeparatorIndexFromTop (1) + 1;
        AddMenuItem_ButtonBar (tsic, ii++);


        ii = 0;
        tsic.Insert (ii++
          , ToolStripMenuItemNew ("Add to '" + CollName + "'"
            , delegate (object ss, EventArgs ee) { bt_AddCurrentToColl_Click (ss, ee); }));
        tsic.Insert (ii++
          , ToolStripMenuItemNew ("Renew origination '" + CollName + "'"
            , delegate (object ss, EventArgs ee) { bt_RenewScannerHeader_Click (ss, ee); }));

        tsic.SeparatorAdd (ii++);

        // History is offered only for a real row in the value column whose property is not
        // read-only.
        if ((hti.RowIndex >= 0)
          && (hti.ColumnIndex == pg_Header.PropertyValueColumnIndex)
          && !pg_Header.PropertyReadOnly[hti.RowIndex])
        {
          ToolStripMenuItem[] tsmi = ToolStripMenuItem_RecentScannerProperty
            (pg_Header.PropertyNames[hti.RowIndex]);
          if (tsmi.Length > 0)
          {
            ToolStripMenuItem tsmi_recent = BaseControl.ToolStripMenuItemNew ("Recently used");
            tsmi_recent.DropDownItems.AddRange (tsmi);
            // Index is reset so the history submenu goes to the very top, above "Add" and "Renew".
            ii = 0;
            tsic.Insert (ii++, tsmi_recent);
          }
          tsic.SeparatorAdd (ii++);
        }
        tsic.SeparatorRemoveAllOdds ();

        if (ContextMenuStrip_ScannerHeader_Opening != null)
          ContextMenuStrip_ScannerHeader_Opening (sender, args);

        args.Cancel = tsic.Count == 0;
      }
      catch (Exception ex)
      {
        ExceptionRequest ("ScannerHeaderGridWinCtrl.pg_Header_ContextMenuStrip_Opening: Exception"
                          + " opening context menu.", ex);
      }
    }
    const string bt_SaveCollFile_ToolTip = "Saves '" + CollName + "' to file";
    /// <summary>
    /// Rebuilds the save button tooltip from the collection's state. Unsaved with 3 entries gives
    /// the base text plus "Collection is NOT saved yet."; unchanged and empty gives the base text
    /// plus "Collection is empty.". Unsaved changes also put the red cross overlay on the save
    /// icon. The grid is then reloaded, with an empty array for an empty collection.
    /// </summary>
    private void ScannerHeaderColl_DataChangedChanged ( object sender, EventArgs args )
    {
      string ToolTip_Text = bt_SaveCollFile_ToolTip;
      if (ScannerHeaderColl.DataChanged)
      {
        if (ScannerHeaderColl.Length > 0)
          ToolTip_Text += "\nCollection is NOT saved yet.";
        // The overlay is scaled to the base image's size before overlaying, so the cross covers
        // the whole icon.
        bt_SaveCollFile.Image = bt_SaveCollFile_Image.Overlay (
          Icons.PreDef.OverlayCrossRed.ToBitmap (ToolStripBarIconSize)
          .ToBitmap (bt_SaveCollFile_Image.Size.Stretch (1.0f))
          .TransformSaturation (0.0f));
      }
      else
      {
        if (ScannerHeaderColl.Length > 0)
          ToolTip_Text += "\nCollection is saved.";
        bt_SaveCollFile.Image = bt_SaveCollFile_Image;
      }
      if (ScannerHeaderColl.Length == 0)
        ToolTip_Text += "\nCollection is empty.";
      ToolTip.SetToolTip (bt_SaveCollFile, ToolTip_Text);

      pag_HeaderColl.PropertyObjArray = (ScannerHeaderColl.Length > 0) ?
        ScannerHeaderColl.ScannerHeaderAvailable.ToArray ()
        : new ScannerHeader[0];
    }
    /// <summary>
    /// Double-clicking a list row copies that entry into the editor. A clone is used, so editing it
    /// leaves the list entry unchanged. Nothing is copied unless the product name matches exactly
    /// one entry.
    /// </summary>
    private void pag_HeaderColl_DataGridView_DoubleClick ( object sender, EventArgs e )
    {
      try
      {
        DataGridView.HitTestInfo hti = pag_HeaderColl.HitTestMouse ();
        if (hti.RowIndex >= 0)
        {
          string ProductName = (string)pag_HeaderColl.DataGridView.Rows[hti.RowIndex]
            .Cells[typeof (ScannerHeader).GetPropertyDisplayName ("Product name")].Value;

          ScannerHeader[] th = ScannerHeaderColl.Query (viewer => (viewer as ScannerHeader).ProductName == ProductName);
          if (th.Length == 1)
            ScannerHeader = th[0].Clone () as ScannerHeader;
        }
      }
      catch (Exception ex)
      {
        ExceptionRequest ("ScannerHeaderGridWinCtrl.pag_HeaderColl_DataGridView_DoubleClick: Exception"
                          + " copying treatment header.", ex);
      }
    }
    private void pag_HeaderColl_Label_Click ( object sender, EventArgs e )
    {
      pag_HeaderColl_FloatButtons ();
    }
    /// <summary>
    /// A click on the top-left header cell (row and column both negative) or on the counter column
    /// opens the floating button bar.
    /// </summary>
    private void pag_HeaderColl_DataGridView_Click ( object sender, EventArgs e )
    {
      DataGridView.HitTestInfo hti = pag_HeaderColl.HitTestMouse ();
      if (((hti.RowIndex < 0) && (hti.ColumnIndex < 0))
        || (hti.ColumnIndex == pag_HeaderColl.CounterColumnIndex))
        pag_HeaderColl_FloatButtons ();
    }
    private void pg_Header_Label_Click ( object sender, EventArgs e )
    {
      pg_Header_FloatButtons ();
    }
    /// <summary>
    /// Same as pag_HeaderColl_DataGridView_Click, for the editor, using the property name column
    /// instead of a counter column.
    /// </summary>
    private void pg_Header_DataGridView_Click ( object sender, EventArgs e )
    {
      DataGridView.HitTestInfo hti = pg_Header.HitTestMouse ();
      if (((hti.RowIndex < 0) && (hti.ColumnIndex < 0))
        || (hti.ColumnIndex == pg_Header.PropertyNameColumnIndex))
        pg_Header_FloatButtons ();
    }



    private void bt_OpenCollFile_Click ( object sender, EventArgs e )
    {
      ScannerHeaderCollFileLoad (true);
    }
    private void bt_SaveCollFile_Click ( object sender, EventArgs e )
    {
      ScannerHeaderCollFileSave (true);
    }
    private void bt_NewColl_Click ( object sender, EventArgs e )
    {
      ScannerHeaderCollNew ();
    }
    /// <summary>
    /// Removes the rows selected in the grid from the collection. Confirmation is asked only while
    /// the collection has unsaved changes. With nothing selected, only a status message appears.
    /// </summary>
    private void bt_DelSelectedFromColl_Click ( object sender, EventArgs e )
    {
      ScannerHeader[] th = pag_HeaderColl.PropertyObjRowSelected as ScannerHeader[];
      if (th.Length == 0)
      {
        ProgressStatusRequest ("No scanner data are selected for removal.");
        return;
      }

      // The confirmation text names a single entry, and otherwise states the count.
      if (ScannerHeaderColl.DataChanged)
      {
        string InfoSt = "Remove " + th.Length.ToLongString () + " scanner data sets from '" + CollName + "'.";
        if (th.Length == 1)
          InfoSt = "Remove scanner data " + th[0] + " from '" + CollName + "'";
        if ((MessageBox.Show (InfoSt + "\n\n"
              + "'Ok' to delete\n'Cancel' to cancel process"
              , "Delete scanner data", MessageBoxButtons.OKCancel
              , MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.OK))
        {
          ProgressStatusRequest ("Case template are removed.");
          return;
        }
      }
      ScannerHeaderColl.Remove (th);
      string InfoS = th.Length.ToLongString ().CapitalizeFirst ()
        + " scanner data sets are removed from '" + CollName + "'.";
      if (th.Length == 1)
        InfoS = "Scanner data " + th[0] + " removed from '" + CollName + "'";
      ProgressStatusRequest (InfoS);
    }
    /// <summary>
    /// The property setter does not touch the icon, so the handler refreshes it after toggling.
    /// </summary>
    private void bt_ShowHeader_Click ( object sender, EventArgs e )
    {
      ShowScannerHeaderEditor = !ShowScannerHeaderEditor;
      bt_ShowHeader_ImageUpdate ();
    }
    private void bt_ShowHeaderColl_Click ( object sender, EventArgs e )
    {
      ShowScannerHeaderColl = !ShowScannerHeaderColl;
      bt_ShowHeaderColl_ImageUpdate ();
    }
    /// <summary>
    /// Adds a clone of the editor's object to the list, after resetting its Origin to the default.
    /// The list entry and the edited object are therefore separate. A product name of "unknown" is
    /// rejected. On a clash, a message box decides whether the existing entry is replaced.
    /// </summary>
    private void bt_AddCurrentToColl_Click ( object sender, EventArgs e )
    {
      var th = pg_Header.PropertyObj as ScannerHeader;
      try
      {
        if (th.ProductName == "unknown")
        {
          ExceptionRequest ("Data not added, scanner name not yet assigned (product name = '"
            + th.ProductName + "').");
          return;
        }

        th.Origin = ObjectBase.Origin_Default;
        ScannerHeaderCollAdd (th.Clone () as ScannerHeader
          , (object ss, EventArgsWithObjReplacement<ScannerHeader> ee) =>
            ee.Replace = MessageBox.Show (
                "Scanner data '" + th.ProductName + "' already exists.\n\n"
                + "'Ok to override existing data set\n"
                + "'Cancel' to to cancel copy process"
              , "Override Scanner data", MessageBoxButtons.OKCancel
              , MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.OK
          );
        // Reassigning raises ScannerHeaderChanged, because Origin was changed in place.
        ScannerHeader = th;
      }
      catch (Exception ex)
      {
        ExceptionRequest ("ScannerHeaderGridWinCtrl.bt_AddCurrentToColl_Click: Exception adding"
                          + " treatment header " + th + ".", ex);
      }
    }
    /// <summary>
    /// Resets the editor object's origin to ObjectBase.Origin_Default, or creates a new
    /// ScannerHeader if there is none. It then reassigns the object so listeners are notified.
    /// </summary>
    private void bt_RenewScannerHeader_Click ( object sender, EventArgs e )
    {
      var th = pg_Header.PropertyObj as ScannerHeader;
      try
      {
        if (th == null)
          th = new ScannerHeader ();
        else
          th.Origin = ObjectBase.Origin_Default;

        ScannerHeader = th;
      }
      catch (Exception ex)
      {
        ExceptionRequest ("ScannerHeaderGridWinCtrl.bt_NewCurrentToColl_Click: Exception creating"
                          + " treatment header.", ex);
      }
    }
    /// <summary>
    /// Opens the Twain source, builds a new ScannerHeader from its source information and puts it
    /// into the editor. CloseSource runs in finally, so the source is closed even when opening or
    /// reading fails.
    /// </summary>
    private void bt_CopyFromTwain_Click ( object sender, EventArgs e )
    {
      // Reading the property may create the Twain object on this first access.
      var twain = Twain;
      if (twain == null)
        ExceptionRequest ("Twain object not assigned, scanning not available.  Twain type = '"
                    + TwainAcquisitionWinCtrl.TwainType + "'.");
      else
        try
        {
          twain.OpenSource ();
          ScannerHeader = new ScannerHeader (twain.SourceInfo ());
        }
        catch (Exception ex)
        {
          ExceptionRequest ("bt_CopyFromTwain_Click: Exception starting to drag data.", ex);
        }
        finally
        {
          if (twain != null)
            twain.CloseSource ();
        }
    }
    /// <summary>
    /// Accepts a drop only inside pg_Header's client rectangle shrunk by one pixel. The recursively
    /// serialized format is tried first, then the plain object. If neither yields a ScannerHeader,
    /// the problem is reported, listing the formats offered when ScannerHeader is not among them.
    /// </summary>
    private void pg_Header_DragDrop ( object sender, DragEventArgs e )
    {

      try
      {
        if (pg_Header.ClientRectangle.Deflate (1).Contains (
            PointToClient (new Point (e.X, e.Y))))
        {
          if (e.Data.GetDataPresent (typeof (ScannerHeader)))
          {
            ScannerHeader th = e.Data.GetRecurSerializable (DataFormats_ScannerHeader)
              as ScannerHeader;
            if (th == null)
              th = e.Data.GetData (typeof (ScannerHeader)) as ScannerHeader;

            if (th == null)
            {
              ExceptionRequest ("pg_Header_DragDrop: Unable to retrieve 'ScannerHeader' data.");
              return;
            }
            ScannerHeader = th;
            return;
          }
          ProgressStatusRequest ("Unable to copy data, available formats: '"
            + e.Data.GetFormats ().Concat ("', '") + "'");
        }
      }
      catch (Exception ex)
      {
        ExceptionRequest ("pg_Header_DragDrop: Exception copying drag and drop data.", ex);
      }
    }
    /// <summary>
    /// Allows a copy effect if either the type or the named format is present. Otherwise the effect
    /// is left as the event arrived.
    /// </summary>
    private void pg_Header_DragEnter ( object sender, DragEventArgs e )
    {
      try
      {
        if (e.Data.GetDataPresent (typeof (ScannerHeader))
          || e.Data.GetDataPresent (DataFormats_ScannerHeader))
        {
          e.Effect = DragDropEffects.Copy;
          return;
        }
      }
      catch (Exception ex)
      {
        ExceptionRequest ("pg_Header_DragEnter: Exception verifying drag and drop data types.", ex);
      }
    }
    private void pg_Header_MouseDown_StartDraging ( object sender, MouseEventArgs e )
    {
      if ((AllowDrag) && (e.Button == MouseButtons.Left) && (e.Clicks == 1))
      {
        try
        {
        }
        catch (Exception ex)
        {
          ExceptionRequest ("pg_Header_MouseDown_StartDraging: Exception starting to drag data.", ex);
        }
      }
    }
  }
}
