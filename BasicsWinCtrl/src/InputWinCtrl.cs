/*
 * Lays out a caption label, one hosted input control and up to four dialog buttons (OK, Cancel,
 * Apply, Reset) inside a BaseControl. The constructor creates the children and wires size and
 * auto-adapt events to UpdateControl, which recomputes every bound on each call. The four
 * visibility flags choose which buttons take part in the bottom row or the right column, in a
 * fixed order. With HeightAutoAdapt or SizeAutoAdapt, the hosted control keeps its own height and
 * this control's height is set to fit it; otherwise the hosted control fills whatever the text and
 * buttons leave free. SizeFromClientControlSize runs the same arithmetic in reverse.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// An input control: a text above a client control and the buttons OK, Cancel, Apply and Reset below it
    /// (or at its right).
    /// </summary>
    public class InputWinCtrl : BaseControl
    {
        #region Construction

        /// <summary>
        /// Chains to the full constructor with no caption text and the buttons in a row below the
        /// input control.
        /// </summary>
        public InputWinCtrl(Control ClientControl) : this(ClientControl, string.Empty, true)
        {
        }
        /// <param name="ClientControl">The input control.</param>
        /// <param name="Text">Text above the input control.</param>
        /// <param name="ButtonsHorizontal">If true the buttons stand in a row below the input control, else in a column at its right.</param>
        public InputWinCtrl(Control ClientControl, string Text, bool ButtonsHorizontal)
        {
            // Layout stays suspended while the children are added, so each Add does not trigger a
            // layout pass of its own; it resumes in the matching ResumeLayout call below.
            SuspendLayout();
            ButtonsHorizontal_ = ButtonsHorizontal;
            // AutoSize is off so that the label keeps exactly the bounds UpdateControl gives it,
            // including a height of several wrapped lines.
            lb_Text = new Label() { AutoSize = false, TextAlign = ContentAlignment.MiddleLeft };
            Controls.Add(lb_Text);
            ClientControl_ = ClientControl;
            if (ClientControl_ != null)
            {
                Controls_Add(ClientControl_);
                // Only in the auto-adapt modes does this control's height follow the hosted
                // control's height, so only then does a size change of the hosted control need a
                // new layout.
                ClientControl_.SizeChanged += (ss, ee) => { if (HeightAutoAdapt || SizeAutoAdapt) UpdateControl(); };
            }
            // In a form shown as a dialog, a click on a button whose DialogResult is set becomes
            // the form's DialogResult; Apply and Reset carry none. Their Visible values here are
            // overwritten by UpdateControl from the visibility flags.
            ButtonOK = new Button() { Text = "OK", DialogResult = DialogResult.OK };
            ButtonCancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ButtonApply = new Button() { Text = "Apply", Visible = false };
            ButtonReset = new Button() { Text = "Reset", Visible = false };
            Controls.AddRange(new Control[] { ButtonOK, ButtonCancel, ButtonApply, ButtonReset });
            // The caption is set only after the label exists, so the overridden setter forwards
            // the text to it and runs a layout.
            this.Text = Text;
            SizeChanged += (ss, ee) => UpdateControl();
            HeightAutoAdaptChanged += (ss, ee) => UpdateControl();
            SizeAutoAdaptChanged += (ss, ee) => UpdateControl();
            ResumeLayout();
            // The layout runs again after ResumeLayout so that the first placement uses the final
            // state of all the children.
            UpdateControl();
        }

        #endregion

        #region Controls

        private bool ButtonsHorizontal_;
        private Label lb_Text;
        private Control ClientControl_;
        /// <summary>
        /// The input control.
        /// </summary>
        public Control ClientControl { get { return ClientControl_; } }

        public Button ButtonOK { get; private set; }
        public Button ButtonCancel { get; private set; }
        public Button ButtonApply { get; private set; }
        public Button ButtonReset { get; private set; }

        /// <summary>
        /// These events add and remove handlers directly on the button's Click, so the sender a
        /// handler sees is the button itself.
        /// </summary>
        public event EventHandler ButtonOK_Click { add { ButtonOK.Click += value; } remove { ButtonOK.Click -= value; } }
        public event EventHandler ButtonCancel_Click { add { ButtonCancel.Click += value; } remove { ButtonCancel.Click -= value; } }
        public event EventHandler ButtonApply_Click { add { ButtonApply.Click += value; } remove { ButtonApply.Click -= value; } }
        public event EventHandler ButtonReset_Click { add { ButtonReset.Click += value; } remove { ButtonReset.Click -= value; } }

        /// <summary>
        /// A setter only stores its flag and runs a layout. The buttons' own Visible property is
        /// set in UpdateControl, which also closes the gap a hidden button leaves.
        /// </summary>
        public bool ButtonOK_Visisble { get { return ButtonOK_Visible_; } set { ButtonOK_Visible_ = value; UpdateControl(); } }
        public bool ButtonCancel_Visisble { get { return ButtonCancel_Visible_; } set { ButtonCancel_Visible_ = value; UpdateControl(); } }
        public bool ButtonApply_Visisble { get { return ButtonApply_Visible_; } set { ButtonApply_Visible_ = value; UpdateControl(); } }
        public bool ButtonReset_Visisble { get { return ButtonReset_Visible_; } set { ButtonReset_Visible_ = value; UpdateControl(); } }
        /// <summary>
        /// By default only OK and Cancel are shown.
        /// </summary>
        private bool ButtonOK_Visible_ = true, ButtonCancel_Visible_ = true, ButtonApply_Visible_ = false, ButtonReset_Visible_ = false;

        /// <summary>
        /// Enabled passes straight to the button and needs no layout, because a disabled button
        /// keeps its place.
        /// </summary>
        public bool ButtonOK_Enabled { get { return ButtonOK.Enabled; } set { ButtonOK.Enabled = value; } }
        public bool ButtonCancel_Enabled { get { return ButtonCancel.Enabled; } set { ButtonCancel.Enabled = value; } }
        public bool ButtonApply_Enabled { get { return ButtonApply.Enabled; } set { ButtonApply.Enabled = value; } }
        public bool ButtonReset_Enabled { get { return ButtonReset.Enabled; } set { ButtonReset.Enabled = value; } }

        /// <summary>
        /// Text above the input control.
        /// </summary>
        public override string Text
        {
            // Both accessors check for the label because Text can be reached before the
            // constructor body has created it; until then the value lives only in the base Text.
            get { return lb_Text == null ? base.Text : lb_Text.Text; }
            set { base.Text = value; if (lb_Text == null) return; lb_Text.Text = value; UpdateControl(); }
        }

        #endregion

        #region Layout

        /// <summary>
        /// The buttons whose flag is set, always in the order OK, Cancel, Apply, Reset. This order
        /// is their left-to-right order in the row and their top-to-bottom order in the column.
        /// </summary>
        private Button[] ButtonsVisible
        {
            get
            {
                var l = new System.Collections.Generic.List<Button>();
                if (ButtonOK_Visible_) l.Add(ButtonOK);
                if (ButtonCancel_Visible_) l.Add(ButtonCancel);
                if (ButtonApply_Visible_) l.Add(ButtonApply);
                if (ButtonReset_Visible_) l.Add(ButtonReset);
                return l.ToArray();
            }
        }
        /// <summary>
        /// Every button gets this one size: the width of "Cancel" in this control's Font plus 2 *
        /// dX, at least 75, and the OK button's preferred height.
        /// </summary>
        private Size ButtonSize { get { return new Size(Math.Max(75, TextRenderer.MeasureText("Cancel", Font).Width + 2 * dX), ButtonOK.PreferredSize.Height); } }
        private int TextHeight
        {
            get
            {
                // An empty caption reserves no space, and the label is then hidden.
                if (string.IsNullOrEmpty(lb_Text.Text)) return 0;
                // The text wraps at the label's width (at least 1), and the result is rounded up.
                // The added dY is the gap below the label; the label itself gets th - dY.
                return (int)Math.Ceiling(Graphics.MeasureString(lb_Text.Text, lb_Text.Font, Math.Max(1, ClientSize.Width - 2 * dX)).Height) + dY;
            }
        }
        /// <summary>
        /// Size of this control holding an input control of the size.
        /// </summary>
        public Size SizeFromClientControlSize(Size ClientControlSize)
        {
            Size bs = ButtonSize;
            int n = ButtonsVisible.Length;
            if (ButtonsHorizontal_)
                return SizeFromClientSize(new Size(ClientControlSize.Width + 2 * dX, TextHeight + ClientControlSize.Height + (n > 0 ? bs.Height + 2 * dY : dY)));
            // Columns case: the width adds the button column plus three gaps, and the height is
            // the larger of text plus input control and n stacked buttons. For example, with 2
            // buttons 75 by 23 and an input control of 200 by 100 without text, the client width
            // is 275 + 3 * dX.
            return SizeFromClientSize(new Size(ClientControlSize.Width + (n > 0 ? bs.Width + 3 * dX : 2 * dX), Math.Max(TextHeight + ClientControlSize.Height, n * (bs.Height + dY)) + dY));
        }

        /// <summary>
        /// This flag stops re-entry: setting Height in the auto-adapt branches raises SizeChanged,
        /// whose handler would otherwise call UpdateControl recursively.
        /// </summary>
        private bool UpdateControl_Active = false;
        /// <summary>
        /// Places text, input control and buttons.
        /// </summary>
        public void UpdateControl()
        {
            // The method does nothing until the label and the last button exist.
            if (UpdateControl_Active || lb_Text == null || ButtonReset == null) return;
            UpdateControl_Active = true;
            // The finally block clears the flag even when the layout throws, so later layouts are
            // not blocked for good.
            try
            {
                SuspendLayout();
                Rectangle cr = ClientRectangle;
                Size bs = ButtonSize;
                Button[] bts = ButtonsVisible;
                // Each of the four buttons is shown exactly when it is in the visible list.
                foreach (Button bx in new Button[] { ButtonOK, ButtonCancel, ButtonApply, ButtonReset }) bx.Visible = Array.IndexOf(bts, bx) >= 0;
                int th = TextHeight;
                lb_Text.Visible = th > 0;
                lb_Text.Bounds = new Rectangle(cr.Left + dX, cr.Top + dY, Math.Max(0, cr.Width - 2 * dX), Math.Max(0, th - dY));
                int top = cr.Top + (th > 0 ? th : 0) + dY;
                if (ButtonsHorizontal_)
                {
                    // Height of the button row plus its gap, or 0 without visible buttons, so the
                    // input control can then reach further down.
                    int bh = bts.Length > 0 ? bs.Height + dY : 0;
                    if (ClientControl_ != null)
                    {
                        if (HeightAutoAdapt || SizeAutoAdapt)
                        {
                            // The input control keeps its height and takes the full width between
                            // the side gaps. This control's height is then made to end dY + bh
                            // below it, and cr is read again so the buttons go to the new bottom.
                            ClientControl_.Bounds = new Rectangle(cr.Left + dX, top, Math.Max(0, cr.Width - 2 * dX), ClientControl_.Height);
                            Height = SizeFromClientSize(new Size(cr.Width, ClientControl_.Bottom + dY + bh)).Height;
                            cr = ClientRectangle;
                        }
                        else
                            ClientControl_.Bounds = new Rectangle(cr.Left + dX, top, Math.Max(0, cr.Width - 2 * dX), Math.Max(0, cr.Bottom - top - bh - dY));
                    }
                    // buttons right aligned in a row at the bottom
                    int x = cr.Right - dX;
                    // The loop walks from the right edge leftwards, one button width then one gap
                    // per step. With OK and Cancel, Cancel sits at Right - dX - w and OK at Right
                    // - 2 * dX - 2 * w, so the list order reads left to right.
                    for (int i = bts.Length - 1; i >= 0; i--)
                    {
                        x -= bs.Width;
                        bts[i].Bounds = new Rectangle(x, cr.Bottom - dY - bs.Height, bs.Width, bs.Height);
                        x -= dX;
                    }
                }
                else
                {
                    // Width of the button column plus its gap, or 0 without visible buttons.
                    int bw = bts.Length > 0 ? bs.Width + dX : 0;
                    if (ClientControl_ != null)
                    {
                        if (HeightAutoAdapt || SizeAutoAdapt)
                        {
                            ClientControl_.Bounds = new Rectangle(cr.Left + dX, top, Math.Max(0, cr.Width - 2 * dX - bw), ClientControl_.Height);
                            // The new height covers whichever reaches lower, the input control's
                            // bottom or the stack of n buttons, plus a final dY.
                            Height = SizeFromClientSize(new Size(cr.Width, Math.Max(ClientControl_.Bottom, bts.Length * (bs.Height + dY)) + dY)).Height;
                            cr = ClientRectangle;
                        }
                        else
                            ClientControl_.Bounds = new Rectangle(cr.Left + dX, top, Math.Max(0, cr.Width - 2 * dX - bw), Math.Max(0, cr.Bottom - top - dY));
                    }
                    // buttons in a column at the right
                    for (int i = 0; i < bts.Length; i++)
                        bts[i].Bounds = new Rectangle(cr.Right - dX - bs.Width, cr.Top + dY + i * (bs.Height + dY), bs.Width, bs.Height);
                }
                // Applies the bounds changed above in a single layout pass.
                ResumeLayout();
            }
            finally { UpdateControl_Active = false; }
        }

        #endregion
    }
}
