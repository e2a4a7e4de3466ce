using System;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Dialog hosting an input control in an <see cref="InputWinCtrl"/> (text above, OK, Cancel, Apply and Reset buttons).
    /// OK closes the dialog with <see cref="DialogResult.OK"/>, Cancel with <see cref="DialogResult.Cancel"/>.
    /// </summary>
    public class InputDialog : Form
    {
        #region Construction

        public InputDialog(Control ClientControl) : this(ClientControl, string.Empty, true)
        {
        }
        public InputDialog(Control ClientControl, string Text) : this(ClientControl, Text, true)
        {
        }
        /// <param name="ClientControl">The input control.</param>
        /// <param name="Text">Text above the input control.</param>
        /// <param name="ButtonsHorizontal">If true the buttons stand in a row below the input control, else in a column at its right.</param>
        public InputDialog(Control ClientControl, string Text, bool ButtonsHorizontal)
        {
            SuspendLayout();
            InputWinCtrl_ = new InputWinCtrl(ClientControl, Text, ButtonsHorizontal) { Dock = DockStyle.Fill };
            Controls.Add(InputWinCtrl_);
            CancelButton = InputWinCtrl_.ButtonCancel;
            AssignDialogProperties(this);
            AssignDialogDefaultBounds(this);
            InputWinCtrl_.SizeChanged += (ss, ee) => UpdateSize();
            ResumeLayout();
        }

        #endregion

        private InputWinCtrl InputWinCtrl_;
        /// <summary>
        /// The input control with the buttons.
        /// </summary>
        public InputWinCtrl InputWinCtrl { get { return InputWinCtrl_; } }
        /// <summary>
        /// The hosted control (the <see cref="InputWinCtrl"/>).
        /// </summary>
        public Control ClientControl { get { return InputWinCtrl_; } }

        /// <summary>
        /// Size of the dialog for the given client area size.
        /// </summary>
        public new Size SizeFromClientSize(Size clientSize)
        {
            return base.SizeFromClientSize(clientSize);
        }

        private bool SizeAutoAdapt_ = false;
        /// <summary>
        /// If true the dialog adapts its height to the input control.
        /// </summary>
        public bool SizeAutoAdapt
        {
            get { return SizeAutoAdapt_; }
            set
            {
                SizeAutoAdapt_ = value;
                InputWinCtrl_.Dock = value ? DockStyle.Top : DockStyle.Fill;
                InputWinCtrl_.HeightAutoAdapt = value;
                UpdateSize();
            }
        }
        private void UpdateSize()
        {
            if (SizeAutoAdapt_) ClientSize = new Size(ClientSize.Width, InputWinCtrl_.Height);
        }

        #region Appearance and location

        /// <summary>
        /// Takes over the appearance (colors, font, icon, units) of the control and its form.
        /// </summary>
        public void CopyFrom(Control From)
        {
            if (From == null) return;
            if (!(From is Form))
            {
                BackColor = From.BackColor;
                ForeColor = From.ForeColor;
            }
            Font = From.Font;
            Form f = From as Form ?? From.FindForm();
            if (f != null && f.Icon != null) Icon = f.Icon;
            if (From is BaseControl)
            {
                InputWinCtrl_.UnitSystem = ((BaseControl)From).UnitSystem;
                if (InputWinCtrl_.ClientControl is BaseControl) ((BaseControl)InputWinCtrl_.ClientControl).UnitSystem = ((BaseControl)From).UnitSystem;
            }
        }
        /// <summary>
        /// Takes over the appearance of the tool's control.
        /// </summary>
        public void CopyFrom(IImageTool From)
        {
            if (From != null) CopyFrom(From.ClientControl);
        }
        /// <summary>
        /// Centers the dialog on the control (on the screen if null).
        /// </summary>
        public void CenterToControl(Control Control)
        {
            if (Control == null || !Control.IsHandleCreated) { StartPosition = FormStartPosition.CenterScreen; return; }
            Rectangle r = Control.RectangleToScreen(Control.ClientRectangle);
            StartPosition = FormStartPosition.Manual;
            Location = new Point(r.Left + (r.Width - Width) / 2, r.Top + (r.Height - Height) / 2);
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

        /// <summary>
        /// Runs the handler on the thread of the dialog.
        /// </summary>
        public void InvokeSmart(EventHandler eh)
        {
            if (eh == null) return;
            if (InvokeRequired && IsHandleCreated) Invoke(eh, this, EventArgs.Empty);
            else eh(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gives the form the look and behaviour of a dialog.
        /// </summary>
        public static void AssignDialogProperties(Form Form)
        {
            Form.FormBorderStyle = FormBorderStyle.Sizable;
            Form.MinimizeBox = false;
            Form.MaximizeBox = false;
            Form.ShowInTaskbar = false;
            Form.ShowIcon = true;
            Form.StartPosition = FormStartPosition.CenterParent;
        }
        /// <summary>
        /// Gives the form the default size of a dialog (a quarter of the screen) at the center of the screen.
        /// </summary>
        public static void AssignDialogDefaultBounds(Form Form)
        {
            Rectangle wa = Screen.PrimaryScreen.WorkingArea;
            Size s = new Size(Math.Max(300, wa.Width / 4), Math.Max(200, wa.Height / 4));
            Form.Bounds = new Rectangle(wa.Left + (wa.Width - s.Width) / 2, wa.Top + (wa.Height - s.Height) / 2, s.Width, s.Height);
        }

        #endregion
    }
}
