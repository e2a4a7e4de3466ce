/*
 * Edits an array of strings, with one labelled text box for each element. Each row has a button
 * that opens a menu to reset or clear that entry or all entries. The constructor passes a
 * TextArrayInputBox to the InputDialog base and then reads it back through the base's
 * client-control chain. It then sizes the window from the primary screen's working area and
 * centres it. TextArrayInputBox keeps a copy of the starting strings for the reset actions, stacks
 * its rows on load and resize, and exposes the current texts as StringArrayInput.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl {
  public class StringArrayInputDialog : InputDialog {

    public StringArrayInputDialog(string[] StringInput, string[] Label, string TextAbove)
      : base(new TextArrayInputBox(StringInput, Label, 80), TextAbove) {
      // The box is reached through two 'as' casts, first to InputWinCtrl and then to its
      // ClientControl. If the base wraps it differently, si_Input is null.
      si_Input = ((ClientControl as InputWinCtrl).ClientControl as TextArrayInputBox);

      Rectangle wa = Screen.PrimaryScreen.WorkingArea;

      // The width follows the screen: a working area 1920 pixels wide gives 0.27 * 1920 = 518.4,
      // converted by ToInt. The height is taken from the input box.
      Size = SizeFromClientSize(new Size((wa.Width * 0.27f).ToInt(), si_Input.Height));
      // A rectangle of the current Size is centred on the working area's middle point, and its
      // top-left corner becomes Location. Size must therefore be set before this line.
      Location = wa.MiddleCenter().ToRectangle(Size, ContentAlignment.MiddleCenter).TopLeft();
    }

    public string[] StringArrayInput {
      get { return si_Input.StringArrayInput; }
      set {
        // Any exception from the inner setter is discarded. Because the inner setter assigns the
        // boxes one by one, a failure part way leaves the earlier boxes already changed.
        try { si_Input.StringArrayInput = value; }
        catch { }
      }
    }

    private TextArrayInputBox si_Input;

    #region Private internals
    /// <summary>
    /// Stacks one labelled text box per string vertically. Each row has an action button whose
    /// context menu is rebuilt for that row whenever it opens.
    /// </summary>
    private class TextArrayInputBox : BaseControl {

      public TextBox[] TextBox;
      private BaseControlLabelled[] bcl_TextBox;
      private ButtonWinCtrl[] bt_Action;

      /// <summary>
      /// StringOrg holds the constructor's strings, indexed like TextBox. The reset menu entries
      /// read it.
      /// </summary>
      [SuppressMessage("Style", "IDE0044:Schreibgeschütztmachung hinzufügen", Justification = "<Pending>")]
      private string[] StringOrg;

      /// <summary>
      /// The constructor ensures this is at least 50, and it is used only for the initial width.
      /// </summary>
      private int TextBoxWidthMax;
      /// <summary>
      /// Guards UpdateControl against re-entry, because setting sizes inside it raises SizeChanged
      /// again.
      /// </summary>
      private bool UpdateControlActive = false;

      public TextArrayInputBox(string[] String, string[] StringLabel, int TextBoxWidthMax)
        : base() {
        StringOrg = String.CloneArray();
        // For example, 80 stays 80 and 30 becomes 50.
        this.TextBoxWidthMax = TextBoxWidthMax.Max(50);
        int Length = String.LengthSafe();

        TextBox = new TextBox[Length];
        bcl_TextBox = new BaseControlLabelled[Length];
        bt_Action = new ButtonWinCtrl[Length];
        // One composite icon is built here and shared by every row's button.
        Image bt_TextImage = Resources.Icons.PreDef.New1.ToBitmapOverlay(ComboBoxItemIconSize, 0.5f, ContentAlignment.TopRight)
          .Overlay(Resources.Icons.PreDef.Refresh.ToBitmap(ComboBoxItemIconSize), 0.5f, ContentAlignment.BottomLeft);

        for (int i = 0; i < Length; i++) {
          bt_Action[i] = new ButtonWinCtrl(bt_TextImage);
          bt_Action[i].Click += new EventHandler(bt_Action_Click);
          bt_Action[i].ContextMenuStrip = ContextMenuStripNew(bt_Action_ContextMenuStrip_Opening);
          // The row index is stored in the menu's Tag so that the shared Opening handler knows
          // which text box to act on.
          bt_Action[i].ContextMenuStrip.Tag = i;
          bt_Action[i].ToolTip_Caption = "Default string assignments";

          TextBox[i] = new TextBox();
          TextBox[i].TextChanged += new EventHandler(TextBox_TextChanged);
          // If StringLabel has fewer entries than there are rows, the extra rows get an empty
          // label.
          bcl_TextBox[i] = new BaseControlLabelled(TextBox[i], StringLabel.LengthSafe() > i ? StringLabel[i] : string.Empty);
          bcl_TextBox[i].SizeAutoAdapt = true;
          bcl_TextBox[i].LabelCounterWinCtrl_AssignLabelHeight = false;
          bcl_TextBox[i].LabelCounterControl = bt_Action[i];

          // The TextChanged handler is already attached here, but TextArrayChanged cannot have
          // subscribers yet inside the constructor.
          TextBox[i].Text = String[i];
        }
        Controls_AddRange(bcl_TextBox);

        Load += new EventHandler(UpdateControl);
        SizeChanged += new EventHandler(UpdateControl);

        SizeAutoAdapt = true;
        // The width is at least 200: with TextBoxWidthMax 80 it is max(200, 90) = 200. The height
        // is row height times rows plus 50, capped at 800, or 100 with no rows. UpdateControl may
        // adjust the height later.
        Size = new Size(200.Max(TextBoxWidthMax + 10), Length == 0 ? 100 : (bcl_TextBox[0].Height * Length + 50).Min(800));
      }

      /// <summary>
      /// Gives every action button a 24-pixel icon size and every row the box's full size. Row 0
      /// goes at the client top-left, and each later row sits dY below the previous one. With
      /// SizeAutoAdapt, the height is set to end at the last row's bottom, or to 0 when there are
      /// no rows.
      /// </summary>
      private void UpdateControl(object ss, EventArgs ee) {
        if (UpdateControlActive)
          return;
        UpdateControlActive = true;

        try {
          int Length = bcl_TextBox.LengthSafe();
          if (Length > 0) {
            Size iconSize = IconSize.s24.ToSize();
            for (int i = 0; i < Length; i++)
              bt_Action[i].Size = iconSize;

            bcl_TextBox[0].Size = Size;
            bcl_TextBox[0].Location = ClientRectangle.TopLeft();

            for (int i = 1; i < Length; i++) {
              bcl_TextBox[i].Size = Size;
              bcl_TextBox[i].Location = new Point(bcl_TextBox[i - 1].Left, bcl_TextBox[i - 1].Bottom + dY);
            }
            if (SizeAutoAdapt)
              Height = bcl_TextBox[Length - 1].Bottom;
          }
          else {
            if (SizeAutoAdapt)
              Height = 0;
          }
        }
        finally {
          // Clears the guard even if layout throws, so later resizes still lay out.
          UpdateControlActive = false;
        }
      }

      public event EventHandlerWithIndex TextArrayChanged;
      /// <summary>
      /// A single args object is reused for every raised event, and only its Index is updated.
      /// </summary>
      private EventArgsWithIndex TextArrayChangedArgs = new EventArgsWithIndex();

      private void TextBox_TextChanged(object sender, EventArgs e) {
        if (TextArrayChanged != null) {
          TextArrayChangedArgs.Index = TextBox.IndexOf(sender as TextBox);
          TextArrayChanged(this, TextArrayChangedArgs);
        }
      }

      public string[] StringArrayInput {
        get {
          // Returns the texts in row order, in the array produced by Convert.
          return TextBox.Convert(tbx => tbx.Text);
        }
        set {
          // Only the overlapping count is written. With 3 boxes and 5 values, the first 3 boxes
          // are set and the extra values are ignored; with 5 boxes and 3 values, boxes 3 and 4
          // keep their text.
          int Length = TextBox.Length.Min(value.LengthSafe());
          for (int i = 0; i < Length; i++)
            TextBox[i].Text = value[i];
        }
      }

      private void bt_Action_ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
        // A Tag that is not an int cancels the opening. Otherwise the menu items are cleared and
        // rebuilt, and their lambdas capture Idx to target that row.
        int Idx = (sender as ContextMenuStrip).Tag is int ? (int)(sender as ContextMenuStrip).Tag : -1;
        if (Idx < 0)
          e.Cancel = true;
        else {
          ToolStripItemCollection Items = (sender as ContextMenuStrip).Items;
          Items.Clear();
          Items.Add(
            ToolStripMenuItemNew(
                Resources.Icons.PreDef.Empty.ToBitmap(ToolStripBarIconSize)
                  .Overlay(Resources.Icons.PreDef.New1.ToBitmap(ToolStripBarIconSize), 0.7f, ContentAlignment.TopRight)
                  .Overlay(Resources.Icons.PreDef.Refresh.ToBitmap(ToolStripBarIconSize), 0.7f, ContentAlignment.BottomLeft),
              "Reset input string", new EventHandler((object ss, EventArgs ee) => TextBox[Idx].Text = StringOrg[Idx]),
              false, true, "Resets input string to '" + StringOrg[Idx] + "'."));
          Items.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.DeleteRed.ToBitmap(ToolStripBarIconSize),
            "Clear input string", new EventHandler((object ss, EventArgs ee) => TextBox[Idx].Text = string.Empty),
            false, true, "Clears this input string."));
          Items.SeparatorAdd();
          // The "all" entries act on every box by its index. Reset uses StringOrg at the same
          // index, and clear sets empty text.
          Items.Add(
            ToolStripMenuItemNew(
              Resources.Icons.PreDef.Empty.ToBitmap(ToolStripBarIconSize)
                .Overlay(Resources.Icons.PreDef.New1.ToBitmap(ToolStripBarIconSize), 0.7f, ContentAlignment.TopCenter)
                .Overlay(Resources.Icons.PreDef.Refresh.ToBitmap(ToolStripBarIconSize), 0.5f, ContentAlignment.BottomLeft)
                .MakeTransparent(0.6f)
                .Overlay(Resources.Icons.PreDef.All.ToBitmap(ToolStripBarIconSize), 0.5f, ContentAlignment.BottomRight),
              "Reset all input strings", new EventHandler((object ss, EventArgs ee) => TextBox.Iterate((tbx, ix) => tbx.Text = StringOrg[ix])),
              false, true, "Resets all input strings."));
          Items.Add(ToolStripMenuItemNew(
            Resources.Icons.PreDef.Empty.ToBitmap(ToolStripBarIconSize)
              .Overlay(Resources.Icons.PreDef.DeleteRed.ToBitmap(ToolStripBarIconSize), 0.8f, ContentAlignment.TopLeft)
              .MakeTransparent(0.6f)
              .Overlay(Resources.Icons.PreDef.All.ToBitmap(ToolStripBarIconSize), 0.5f, ContentAlignment.BottomRight),
            "Clear all input strings", new EventHandler((object ss, EventArgs ee) => TextBox.Iterate(tbx => tbx.Text = string.Empty)),
            false, true, "Clears all input strings."));
        }
      }

      /// <summary>
      /// A left click shows the same row menu at the mouse position, shifted by
      /// ContextMenuStripOffset.
      /// </summary>
      private void bt_Action_Click(object sender, EventArgs e) {
        (sender as ButtonWinCtrl).ContextMenuStrip.Show(MousePosition.Add(ContextMenuStripOffset));
      }
    }
    #endregion
  }
}
