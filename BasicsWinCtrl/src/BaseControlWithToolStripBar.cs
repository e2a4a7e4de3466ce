using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Control hosting a client control with tool strip bars at its sides.
    /// </summary>
    public class BaseControlWithToolStripBar : BaseControl
    {
        private Control ClientControl_;
        /// <summary>
        /// The control filling the space between the tool strips.
        /// </summary>
        public Control ClientControl
        {
            get { return ClientControl_; }
            set
            {
                if (ClientControl_ == value) return;
                SuspendLayout();
                if (ClientControl_ != null) Controls_Remove(ClientControl_);
                ClientControl_ = value;
                if (ClientControl_ != null)
                {
                    ClientControl_.Dock = DockStyle.Fill;
                    Controls_Add(ClientControl_);
                    ClientControl_.BringToFront();
                }
                ResumeLayout();
            }
        }

        private List<ToolStrip> ToolStrips_ = new List<ToolStrip>();
        /// <summary>
        /// The tool strips shown.
        /// </summary>
        public ToolStrip[] ToolStrips { get { return ToolStrips_.ToArray(); } }

        /// <summary>
        /// Shows the tool strip at the side.
        /// </summary>
        public void ToolStrip_Add(ToolStrip ToolStrip, AlignmentDirection Alignment)
        {
            if (ToolStrip == null) return;
            SuspendLayout();
            switch (Alignment)
            {
                case AlignmentDirection.Left: ToolStrip.Dock = DockStyle.Left; ToolStrip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow; break;
                case AlignmentDirection.Right: ToolStrip.Dock = DockStyle.Right; ToolStrip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow; break;
                case AlignmentDirection.Bottom: ToolStrip.Dock = DockStyle.Bottom; ToolStrip.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow; break;
                default: ToolStrip.Dock = DockStyle.Top; ToolStrip.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow; break;
            }
            if (!ToolStrips_.Contains(ToolStrip))
            {
                ToolStrips_.Add(ToolStrip);
                Controls.Add(ToolStrip);
            }
            // the client is docked last, so it fills the space the tool strips leave
            if (ClientControl_ != null) ClientControl_.BringToFront();
            ResumeLayout();
        }
        /// <summary>
        /// Removes the tool strip.
        /// </summary>
        public void ToolStrip_Remove(ToolStrip ToolStrip)
        {
            if (ToolStrip == null || !ToolStrips_.Remove(ToolStrip)) return;
            Controls.Remove(ToolStrip);
        }
    }
}
