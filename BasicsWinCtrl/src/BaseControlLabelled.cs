/*
 * Lays out a label across the top with an optional counter control at its right, and a client
 * control below them. Every layout change goes through UpdateControl, which is triggered by the
 * constructor, by the property setters, by font, size and auto-adapt events, and by size changes
 * of the client and counter controls. UpdateControl sizes the label to its wrapped text and places
 * the counter at the right edge. It then either stretches the client over the remaining height or,
 * when auto-adapting, keeps the client's own height and resizes this control to fit it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A control with a label above it. A counter control (e.g. a button bar) may stand at the right of the label.
    /// </summary>
    public class BaseControlLabelled : BaseControl
    {
        #region Construction

        /// <summary>
        /// Delegates to the main constructor with no counter control, so the label starts without
        /// text.
        /// </summary>
        public BaseControlLabelled(Control ClientControl) : this(ClientControl, (Control)null)
        {
        }
        public BaseControlLabelled(Control ClientControl, string Text) : this(ClientControl, (Control)null)
        {
            this.Text = Text;
        }
        /// <summary>
        /// The label is created and added before the client and counter, because UpdateControl
        /// returns early while Label_ is null.
        /// </summary>
        public BaseControlLabelled(Control ClientControl, Control LabelCounterWinCtrl)
        {
            SuspendLayout();
            // AutoSize is off so that UpdateControl alone decides the label's bounds.
            Label_ = new Label() { AutoSize = false, TextAlign = ContentAlignment.BottomLeft, Font = FontLabel };
            Controls.Add(Label_);
            ClientControl_ = ClientControl;
            if (ClientControl_ != null)
            {
                Controls_Add(ClientControl_);
                // A client resizing itself triggers a relayout, but only while SizeAutoAdapt or
                // HeightAutoAdapt is on.
                ClientControl_.SizeChanged += ClientControl_SizeChanged;
            }
            // Assigning through the property adds the counter, applies the hide flag and hooks its
            // size handler.
            LabelCounterControl = LabelCounterWinCtrl;
            FontLabelChanged += (ss, ee) => { Label_.Font = FontLabel; UpdateControl(); };
            SizeChanged += (ss, ee) => UpdateControl();
            SizeAutoAdaptChanged += (ss, ee) => UpdateControl();
            HeightAutoAdaptChanged += (ss, ee) => UpdateControl();
            ResumeLayout();
            // Runs after ResumeLayout so the final placement is done with layout enabled.
            UpdateControl();
        }

        #endregion

        #region Controls

        private Label Label_;
        /// <summary>
        /// The label above the client control.
        /// </summary>
        public Label Label { get { return Label_; } }

        private Control ClientControl_;
        /// <summary>
        /// The labelled control.
        /// </summary>
        public virtual Control ClientControl { get { return ClientControl_; } }
        /// <summary>
        /// The labelled control.
        /// </summary>
        public Control ControlWinCtrl { get { return ClientControl_; } }

        private Control LabelCounterControl_;
        /// <summary>
        /// Control at the right of the label.
        /// </summary>
        public Control LabelCounterControl
        {
            get { return LabelCounterControl_; }
            set
            {
                // Assigning the same control again does nothing. Otherwise the old counter is
                // unhooked and removed before the new one is added.
                if (LabelCounterControl_ == value) return;
                if (LabelCounterControl_ != null)
                {
                    LabelCounterControl_.SizeChanged -= ClientControl_SizeChanged;
                    Controls_Remove(LabelCounterControl_);
                }
                LabelCounterControl_ = value;
                if (LabelCounterControl_ != null)
                {
                    Controls_Add(LabelCounterControl_);
                    // A new counter takes its visibility from the hide flag, so a hidden counter
                    // stays hidden when it is replaced.
                    LabelCounterControl_.Visible = !LabelCounterWinCtrl_Hide_;
                    LabelCounterControl_.SizeChanged += ClientControl_SizeChanged;
                }
                UpdateControl();
            }
        }
        private bool LabelCounterWinCtrl_AssignLabelHeight_ = true;
        /// <summary>
        /// If true, the height of the <see cref="LabelCounterControl"/> is set to the height of the label.
        /// </summary>
        public bool LabelCounterWinCtrl_AssignLabelHeight
        {
            get { return LabelCounterWinCtrl_AssignLabelHeight_; }
            set { if (LabelCounterWinCtrl_AssignLabelHeight_ == value) return; LabelCounterWinCtrl_AssignLabelHeight_ = value; UpdateControl(); }
        }
        private int LabelCounterWinCtrl_dY_ = 0;
        /// <summary>
        /// Vertical distance of the <see cref="LabelCounterControl"/> to the top.
        /// </summary>
        public int LabelCounterWinCtrl_dY
        {
            get { return LabelCounterWinCtrl_dY_; }
            set { if (LabelCounterWinCtrl_dY_ == value) return; LabelCounterWinCtrl_dY_ = value; UpdateControl(); }
        }
        private bool LabelCounterWinCtrl_Hide_ = false;
        /// <summary>
        /// If true, the <see cref="LabelCounterControl"/> is hidden.
        /// </summary>
        public bool LabelCounterWinCtrl_Hide
        {
            get { return LabelCounterWinCtrl_Hide_; }
            set
            {
                if (LabelCounterWinCtrl_Hide_ == value) return;
                LabelCounterWinCtrl_Hide_ = value;
                if (LabelCounterControl_ != null) LabelCounterControl_.Visible = !value;
                UpdateControl();
            }
        }

        /// <summary>
        /// Text of the label.
        /// </summary>
        public override string Text
        {
            // Label_ is null until the constructor creates it, so both accessors fall back to
            // base.Text until then.
            get { return Label_ == null ? base.Text : Label_.Text; }
            set
            {
                base.Text = value;
                if (Label_ == null) return;
                Label_.Text = value;
                UpdateControl();
            }
        }

        public override string ToolTip_Caption
        {
            get { return base.ToolTip_Caption; }
            set
            {
                base.ToolTip_Caption = value;
                ToolTip.SetToolTip(Label_, value);
                if (ClientControl_ != null) ToolTip.SetToolTip(ClientControl_, value);
            }
        }

        #endregion

        #region Layout

        /// <summary>
        /// Height of the label showing the text (0 for an empty text).
        /// </summary>
        public int LabelHeight(string text)
        {
            if (string.IsNullOrEmpty(text)) return 0;
            // The text wraps at the width left beside a visible counter, with at least 1 pixel.
            // For example, a client width of 200 and a counter width of 50 give w = 150, and a
            // measured height of 13.2 returns ceil(13.2) + 2 = 16.
            int w = Math.Max(1, ClientSize.Width - LabelCounterWidth);
            return (int)Math.Ceiling(Graphics.MeasureString(text, FontLabel, w).Height) + 2;
        }
        /// <summary>
        /// Size of the label's text.
        /// </summary>
        public Size LabelTextSize { get { return string.IsNullOrEmpty(Label_.Text) ? Size.Empty : TextRenderer.MeasureText(Label_.Text, FontLabel); } }
        /// <summary>
        /// Height of the area above the client control (label and counter control).
        /// </summary>
        public int LabelTotalHeight()
        {
            int h = LabelHeight(Label_.Text);
            // A visible counter can make the area taller than the label. For example, a label
            // height of 16 with dY 4 and AssignLabelHeight gives max(16, 4 + 16) = 20. Without
            // AssignLabelHeight, a counter 25 high with dY 0 gives 25. For empty text, h starts at
            // 0, so with AssignLabelHeight the result is just dY.
            if (LabelCounterControl_ != null && !LabelCounterWinCtrl_Hide_) h = Math.Max(h, LabelCounterWinCtrl_dY_ + (LabelCounterWinCtrl_AssignLabelHeight_ ? h : LabelCounterControl_.Height));
            return h;
        }
        private int LabelCounterWidth { get { return LabelCounterControl_ != null && !LabelCounterWinCtrl_Hide_ ? LabelCounterControl_.Width : 0; } }

        private bool UpdateControl_Active = false;
        private void ClientControl_SizeChanged(object sender, EventArgs e) { if (SizeAutoAdapt || HeightAutoAdapt) UpdateControl(); }
        /// <summary>
        /// Places label, counter control and client control.
        /// </summary>
        private void UpdateControl()
        {
            // Setting bounds and Height below raises SizeChanged, which calls back into this
            // method. The flag stops that recursion, and the finally block clears it even if
            // layout throws.
            if (UpdateControl_Active || Label_ == null) return;
            UpdateControl_Active = true;
            try
            {
                SuspendLayout();
                Rectangle cr = ClientRectangle;
                int lh = LabelHeight(Label_.Text);
                int cw = LabelCounterWidth;
                Label_.Visible = lh > 0;
                Label_.Bounds = new Rectangle(cr.Left, cr.Top, Math.Max(0, cr.Width - cw), lh);
                if (LabelCounterControl_ != null && !LabelCounterWinCtrl_Hide_)
                {
                    // The height is only assigned when the label has text, so an empty label does
                    // not shrink the counter to 0.
                    if (LabelCounterWinCtrl_AssignLabelHeight_ && lh > 0) LabelCounterControl_.Height = lh;
                    LabelCounterControl_.Location = new Point(cr.Right - cw, cr.Top + LabelCounterWinCtrl_dY_);
                }
                int top = cr.Top + LabelTotalHeight();
                if (ClientControl_ != null)
                {
                    if (SizeAutoAdapt || HeightAutoAdapt)
                    {
                        ClientControl_.Bounds = new Rectangle(cr.Left, top, cr.Width, ClientControl_.Height);
                        // The client keeps its own height, and this control is resized to the
                        // label area plus the client. For example, a label area of 20 and a client
                        // height of 100 give a client-area height of 120, and SizeFromClientSize
                        // adds the border.
                        Height = SizeFromClientSize(new Size(cr.Width, ClientControl_.Bottom - cr.Top)).Height;
                    }
                    else
                        ClientControl_.Bounds = new Rectangle(cr.Left, top, cr.Width, Math.Max(0, cr.Bottom - top));
                }
                ResumeLayout();
            }
            finally { UpdateControl_Active = false; }
        }

        #endregion
    }
}
