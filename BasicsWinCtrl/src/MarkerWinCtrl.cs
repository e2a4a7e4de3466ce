using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A control with a marker frame around it; a click on the control marks or unmarks it.
    /// </summary>
    public class MarkerWinCtrl : BaseControl
    {
        public MarkerWinCtrl(Control ClientControl)
        {
            SuspendLayout();
            DoubleBuffered = true;
            ClientControl_ = ClientControl;
            if (ClientControl_ != null)
            {
                Controls_Add(ClientControl_);
                ClientControl_.Click += ClientControl_Click;
                ClientControl_.DoubleClick += ClientControl_DoubleClick;
            }
            Click += ClientControl_Click;
            DoubleClick += ClientControl_DoubleClick;
            SizeChanged += (ss, ee) => UpdateControl();
            ResumeLayout();
            UpdateControl();
        }

        private Control ClientControl_;
        /// <summary>
        /// The marked control.
        /// </summary>
        public Control ClientControl { get { return ClientControl_; } }

        private bool IsMarked_ = false;
        /// <summary>
        /// True if the control is marked.
        /// </summary>
        public bool IsMarked
        {
            get { return IsMarked_; }
            set { if (IsMarked_ == value) return; IsMarked_ = value; Invalidate(); IsMarkedChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler IsMarkedChanged;

        private Padding Marker_ = new Padding(3);
        /// <summary>
        /// Space around the control where the marker frame is drawn.
        /// </summary>
        public Padding Marker { get { return Marker_; } set { Marker_ = value; UpdateControl(); } }
        private Color MarkerColor_ = SystemColors.Highlight;
        /// <summary>
        /// Color of the marker frame.
        /// </summary>
        public Color MarkerColor { get { return MarkerColor_; } set { MarkerColor_ = value; Invalidate(); } }
        private bool MarkerFrameSolid_ = false;
        /// <summary>
        /// If true the marker frame is drawn solid, else dashed.
        /// </summary>
        public bool MarkerFrameSolid { get { return MarkerFrameSolid_; } set { MarkerFrameSolid_ = value; Invalidate(); } }
        private int MarkerFrameWidth_ = 0;
        /// <summary>
        /// Width of the marker frame; 0 fills the whole <see cref="Marker"/> space.
        /// </summary>
        public int MarkerFrameWidth { get { return MarkerFrameWidth_; } set { MarkerFrameWidth_ = value; Invalidate(); } }

        /// <summary>
        /// If true a click marks the unmarked control.
        /// </summary>
        public bool MarkOnClick { get; set; }
        /// <summary>
        /// If true a click unmarks the marked control.
        /// </summary>
        public bool UnmarkOnClick { get; set; }
        /// <summary>
        /// If true a double click (instead of a click) marks and unmarks.
        /// </summary>
        public bool UseDoubleClick { get; set; }

        private void ClientControl_Click(object sender, EventArgs e) { if (!UseDoubleClick) Toggle(); }
        private void ClientControl_DoubleClick(object sender, EventArgs e) { if (UseDoubleClick) Toggle(); }
        private void Toggle()
        {
            if (IsMarked_ ? UnmarkOnClick : MarkOnClick) IsMarked = !IsMarked_;
        }

        /// <summary>
        /// Places the control inside the marker space.
        /// </summary>
        public void UpdateControl()
        {
            if (ClientControl_ == null) return;
            Rectangle cr = ClientRectangle;
            ClientControl_.Bounds = new Rectangle(cr.Left + Marker_.Left, cr.Top + Marker_.Top, Math.Max(0, cr.Width - Marker_.Horizontal), Math.Max(0, cr.Height - Marker_.Vertical));
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!IsMarked_) return;
            Rectangle cr = ClientRectangle;
            int w = MarkerFrameWidth_ > 0 ? MarkerFrameWidth_ : Math.Max(1, Math.Min(Math.Min(Marker_.Left, Marker_.Right), Math.Min(Marker_.Top, Marker_.Bottom)));
            using (Pen p = new Pen(MarkerColor_, w) { Alignment = PenAlignment.Inset, DashStyle = MarkerFrameSolid_ ? DashStyle.Solid : DashStyle.Dash })
                e.Graphics.DrawRectangle(p, cr.Left, cr.Top, cr.Width - 1, cr.Height - 1);
        }
    }
}
