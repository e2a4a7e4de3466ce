using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// An input control with any number of named buttons: a text above a client control and the buttons below it
    /// (or at its right). A click of any button fires <see cref="ButtonClick"/> with the button as sender.
    /// </summary>
    public class InputMultiButtonWinCtrl : BaseControl
    {
        /// <param name="ClientControl">The input control (may be null).</param>
        /// <param name="Text">Text above the input control.</param>
        /// <param name="ButtonsHorizontal">If true the buttons stand in a row below the input control, else in a column at its right.</param>
        /// <param name="ButtonTexts">Texts of the buttons.</param>
        public InputMultiButtonWinCtrl(Control ClientControl, string Text, bool ButtonsHorizontal, params string[] ButtonTexts)
        {
            SuspendLayout();
            ButtonsHorizontal_ = ButtonsHorizontal;
            lb_Text = new Label() { AutoSize = false, TextAlign = ContentAlignment.MiddleLeft };
            Controls.Add(lb_Text);
            ClientControl_ = ClientControl;
            if (ClientControl_ != null) Controls_Add(ClientControl_);
            Buttons_ = (ButtonTexts ?? new string[0]).Select(tx => new Button() { Text = tx }).ToArray();
            foreach (Button bx in Buttons_)
            {
                bx.Click += (ss, ee) => ButtonClick?.Invoke(ss, ee);
                Controls.Add(bx);
            }
            this.Text = Text;
            SizeChanged += (ss, ee) => UpdateControl();
            ResumeLayout();
            UpdateControl();
        }

        private bool ButtonsHorizontal_;
        private Label lb_Text;
        private Control ClientControl_;
        private Button[] Buttons_;

        /// <summary>
        /// The input control.
        /// </summary>
        public Control ClientControl { get { return ClientControl_; } }
        /// <summary>
        /// The button with the text (null if none).
        /// </summary>
        public Button Button(string Text) { return Buttons_.FirstOrDefault(bx => bx.Text == Text); }
        /// <summary>
        /// Fires when a button is clicked; the sender is the button.
        /// </summary>
        public event EventHandler ButtonClick;

        private bool ButtonWidthMaximize_ = false;
        /// <summary>
        /// If true the buttons share the whole width (the height if arranged vertically).
        /// </summary>
        public bool ButtonWidthMaximize
        {
            get { return ButtonWidthMaximize_; }
            set { ButtonWidthMaximize_ = value; UpdateControl(); }
        }
        /// <summary>
        /// Size of a button fitting the longest button text.
        /// </summary>
        public Size ButtonSize
        {
            get
            {
                int w = Buttons_.Length == 0 ? 75 : Buttons_.Max(bx => TextRenderer.MeasureText(bx.Text, bx.Font).Width) + 2 * dX;
                return new Size(Math.Max(75, w), Buttons_.Length == 0 ? 23 : Buttons_[0].PreferredSize.Height);
            }
        }
        /// <summary>
        /// Text above the input control.
        /// </summary>
        public override string Text
        {
            get { return lb_Text == null ? base.Text : lb_Text.Text; }
            set { base.Text = value; if (lb_Text == null) return; lb_Text.Text = value; UpdateControl(); }
        }
        /// <summary>
        /// Height of the text above the input control.
        /// </summary>
        private int TextHeight
        {
            get
            {
                if (string.IsNullOrEmpty(lb_Text.Text)) return 0;
                return (int)Math.Ceiling(Graphics.MeasureString(lb_Text.Text, lb_Text.Font, Math.Max(1, ClientSize.Width - 2 * dX)).Height) + dY;
            }
        }
        /// <summary>
        /// Height needed without input control (text and buttons).
        /// </summary>
        public int HeightWithoutClientControl
        {
            get { return TextHeight + (ButtonsHorizontal_ ? ButtonSize.Height + 2 * dY : Buttons_.Length * (ButtonSize.Height + dY) + dY); }
        }

        private bool UpdateControl_Active = false;
        private void UpdateControl()
        {
            if (UpdateControl_Active || lb_Text == null || Buttons_ == null) return;
            UpdateControl_Active = true;
            try
            {
                SuspendLayout();
                Rectangle cr = ClientRectangle;
                Size bs = ButtonSize;
                int n = Buttons_.Length;
                int th = TextHeight;
                lb_Text.Visible = th > 0;
                lb_Text.Bounds = new Rectangle(cr.Left + dX, cr.Top + dY, Math.Max(0, cr.Width - 2 * dX), Math.Max(0, th - dY));
                int top = cr.Top + th + dY;
                if (ButtonsHorizontal_)
                {
                    if (ButtonWidthMaximize_ && n > 0) bs.Width = Math.Max(1, (cr.Width - (n + 1) * dX) / n);
                    if (ClientControl_ != null)
                        ClientControl_.Bounds = new Rectangle(cr.Left + dX, top, Math.Max(0, cr.Width - 2 * dX), Math.Max(0, cr.Bottom - top - (n > 0 ? bs.Height + 2 * dY : dY)));
                    int x = cr.Right - dX - n * bs.Width - (n - 1) * dX;
                    for (int i = 0; i < n; i++)
                        Buttons_[i].Bounds = new Rectangle(x + i * (bs.Width + dX), cr.Bottom - dY - bs.Height, bs.Width, bs.Height);
                }
                else
                {
                    if (ButtonWidthMaximize_ && n > 0) bs.Height = Math.Max(1, (cr.Height - (n + 1) * dY) / n);
                    if (ClientControl_ != null)
                        ClientControl_.Bounds = new Rectangle(cr.Left + dX, top, Math.Max(0, cr.Width - 3 * dX - bs.Width), Math.Max(0, cr.Bottom - top - dY));
                    for (int i = 0; i < n; i++)
                        Buttons_[i].Bounds = new Rectangle(cr.Right - dX - bs.Width, cr.Top + dY + i * (bs.Height + dY), bs.Width, bs.Height);
                }
                ResumeLayout();
            }
            finally { UpdateControl_Active = false; }
        }
    }
}
