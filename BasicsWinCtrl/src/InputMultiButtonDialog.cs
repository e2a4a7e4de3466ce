using System;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Dialog hosting an input control with any number of named buttons (<see cref="InputMultiButtonWinCtrl"/>).
    /// </summary>
    public class InputMultiButtonDialog : Form
    {
        /// <param name="owner">The input control (may be null).</param>
        /// <param name="text">Text above the input control.</param>
        /// <param name="ButtonTexts">Texts of the buttons.</param>
        public InputMultiButtonDialog(Control owner, string text, params string[] ButtonTexts)
            : this(owner, true, FormFromControl.PaddingDefault.All, text, ButtonTexts)
        {
        }
        /// <param name="ClientControl">The input control (may be null).</param>
        /// <param name="ButtonsHorizontal">If true the buttons stand in a row below the input control, else in a column at its right.</param>
        /// <param name="Padding">Padding of the input control in the dialog.</param>
        /// <param name="Text">Text above the input control.</param>
        /// <param name="ButtonTexts">Texts of the buttons.</param>
        public InputMultiButtonDialog(Control ClientControl, bool ButtonsHorizontal, int Padding, string Text, params string[] ButtonTexts)
        {
            SuspendLayout();
            this.Padding = new Padding(Padding);
            InputMultiButtonWinCtrl_ = new InputMultiButtonWinCtrl(ClientControl, Text, ButtonsHorizontal, ButtonTexts) { Dock = DockStyle.Fill };
            Controls.Add(InputMultiButtonWinCtrl_);
            InputDialog.AssignDialogProperties(this);
            InputDialog.AssignDialogDefaultBounds(this);
            ResumeLayout();
        }

        private InputMultiButtonWinCtrl InputMultiButtonWinCtrl_;
        /// <summary>
        /// The input control with the buttons.
        /// </summary>
        public InputMultiButtonWinCtrl InputMultiButtonWinCtrl { get { return InputMultiButtonWinCtrl_; } }

        /// <summary>
        /// Size of the dialog of the client width, high enough for text and buttons (and the input control's height).
        /// </summary>
        public Size SizeFromClientWidth(int ClientWidth)
        {
            Control cc = InputMultiButtonWinCtrl_.ClientControl;
            return SizeFromClientSize(new Size(ClientWidth, InputMultiButtonWinCtrl_.HeightWithoutClientControl + (cc != null ? cc.Height : 0) + Padding.Vertical));
        }
        /// <summary>
        /// Centers the dialog on the form (on the screen if null).
        /// </summary>
        public void CenterToForm(Form Form)
        {
            if (Form == null) { StartPosition = FormStartPosition.CenterScreen; return; }
            StartPosition = FormStartPosition.Manual;
            Location = new Point(Form.Left + (Form.Width - Width) / 2, Form.Top + (Form.Height - Height) / 2);
        }
    }
}
