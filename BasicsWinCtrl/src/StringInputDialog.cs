/*
 * Edits a single string in a labelled text box that has reset and clear buttons. The constructor
 * reads the TextInputBox back from the InputDialog base and copies each text change into
 * StringInput_, which the StringInput getter returns. It then sets the width from the primary
 * screen's working area and centres the window.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl {
  public class StringInputDialog : InputDialog {

    public StringInputDialog(string StringInput, string TextAbove, string Label)
      : base(new TextInputBox(StringInput, Label), TextAbove) {

      si_Input = ((ClientControl as InputWinCtrl).ClientControl as TextInputBox);

      // The text was set inside TextInputBox's constructor before this handler existed, so the
      // next line seeds StringInput_ by hand.
      si_Input.TextBox.TextChanged += (object s, EventArgs e) => { StringInput_ = si_Input.TextBox.Text; };
      StringInput_ = StringInput;

      Rectangle wa = Screen.PrimaryScreen.WorkingArea;

      Width = (wa.Width * 0.27f).ToInt();
      // Width is set first; the height stays as the base left it and is used for centring.
      Location = wa.MiddleCenter().ToRectangle(Size, ContentAlignment.MiddleCenter).TopLeft();
    }

    public string StringInput {
      get { return StringInput_; }
      set {
        // Any exception from the assignment is discarded.
        try { si_Input.Text = value; }
        catch { }
      }
    }

    #region Private internals

    /// <summary>
    /// A labelled TextBox whose label-side control is a horizontal strip of two buttons: reset and
    /// clear.
    /// </summary>
    private class TextInputBox : BaseControlLabelled {

      public TextBox TextBox;

      private ButtonWinCtrl bt_Clear;
      private ButtonWinCtrl bt_Reset;
      private ControlArrayWinCtrl ca_Buttons;

      public TextInputBox(string String, string StringLabel)
        : base(new TextBox()) {

        TextBox = (ClientControl as TextBox);
        TextBox.Text = String;

        bt_Reset = new ButtonWinCtrl(
          Resources.Icons.PreDef.New1.ToBitmapOverlay(ToolStripBarIconSize, 0.5f, ContentAlignment.TopRight)
          .Overlay(Resources.Icons.PreDef.Refresh.ToBitmap(ToolStripBarIconSize), 0.5f, ContentAlignment.BottomLeft)
        );

        bt_Reset.ImagePadding = ComboBoxImagePadding;
        // The constructor's String is captured both here and in the reset click handler. Reset
        // therefore always restores the initial value, even after the text is edited.
        bt_Reset.ToolTip_Caption = "Resets input string to '" + String + "'.";

        bt_Clear = new ButtonWinCtrl(Resources.Icons.PreDef.DeleteRed.ToBitmap(ToolStripBarIconSize));
        bt_Clear.ImagePadding = ComboBoxImagePadding;
        bt_Clear.ToolTip_Caption = "Clears input string.";

        ca_Buttons = new ControlArrayWinCtrl(Orientation.Horizontal, bt_Reset, bt_Clear) {
          SizeAutoAdapt = true,
          dX = 0, dY = 0, dXYconst = true,
          BorderStyle = BorderStyle.None
        };

        LabelCounterWinCtrl_AssignLabelHeight = false;
        LabelCounterControl = ca_Buttons;

        // On each resize, the button strip is fitted to one toolbar icon per button in a row. An
        // icon of w by h with two buttons gives a strip of 2w by h.
        SizeChanged += (object ss, EventArgs ee) => {
          Size iconSize = ToolStripBarIconSize.ToSize();
          ca_Buttons.ClientSize = iconSize;
          ca_Buttons.Size = new Size(iconSize.Width * ca_Buttons.ClientControls.Length, iconSize.Height);
        };

        bt_Clear.Click += (object ss, EventArgs ee) => TextBox.Text = string.Empty;
        bt_Reset.Click += (object ss, EventArgs ee) => TextBox.Text = String;

        Label.Text = StringLabel;

        SizeAutoAdapt = true;
        Size = new Size(100, 100);
      }
    }

    #endregion

    #region Private members

    private TextInputBox si_Input;
    private string StringInput_;

    #endregion

  }
}
