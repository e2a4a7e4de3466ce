/*
 * Frames a client control in a titled GroupBox that fills this control, with the client inset
 * inside the box's display rectangle. UpdateControl runs at the end of construction and again
 * whenever this control is resized or its auto-adapt setting changes. When SizeAutoAdapt or
 * HeightAutoAdapt is on, the client keeps its own height and this control's height follows it.
 * Otherwise the client is stretched to fill the box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A group box with a title around a client control.
    /// </summary>
    public class GroupBoxWinCtrl : BaseControl
    {
        private GroupBox gb_Box;
        private Control ClientControl_;

        public GroupBoxWinCtrl(Control ClientControl, string Text)
        {
            SuspendLayout();
            gb_Box = new GroupBox() { Text = Text };
            Controls.Add(gb_Box);
            ClientControl_ = ClientControl;
            if (ClientControl_ != null)
            {
                gb_Box.Controls.Add(ClientControl_);
                ExceptionInvoker_Add(ClientControl_);
                ProgressReporter_Add(ClientControl_ as IProgressReporter);
                // Client resizes matter only under auto-adapt, because only then is this control's
                // height derived from the client's height.
                ClientControl_.SizeChanged += (ss, ee) => { if (SizeAutoAdapt || HeightAutoAdapt) UpdateControl(); };
            }
            SizeChanged += (ss, ee) => UpdateControl();
            SizeAutoAdaptChanged += (ss, ee) => UpdateControl();
            ResumeLayout();
            UpdateControl();
        }

        /// <summary>
        /// While gb_Box does not exist yet, Text falls back to the base text; after that, setting
        /// Text keeps both texts equal.
        /// </summary>
        public override string Text { get { return gb_Box == null ? base.Text : gb_Box.Text; } set { base.Text = value; if (gb_Box != null) gb_Box.Text = value; } }

        /// <summary>
        /// Reentrancy guard: UpdateControl sets Height and bounds, which raise SizeChanged and call
        /// back into it, so the nested call returns at once.
        /// </summary>
        private bool UpdateControl_Active = false;
        private void UpdateControl()
        {
            if (UpdateControl_Active || gb_Box == null) return;
            UpdateControl_Active = true;
            try
            {
                gb_Box.Bounds = ClientRectangle;
                if (ClientControl_ == null) return;
                Rectangle dr = gb_Box.DisplayRectangle;
                if (SizeAutoAdapt || HeightAutoAdapt)
                {
                    ClientControl_.Bounds = new Rectangle(dr.Left + dX, dr.Top + dY, Math.Max(0, dr.Width - 2 * dX), ClientControl_.Height);
                    // Sets the new height to the client's bottom, plus dY, plus the box border
                    // below its display rectangle, converted from client size to full control
                    // size.
                    Height = SizeFromClientSize(new Size(ClientSize.Width, ClientControl_.Bottom + dY + (gb_Box.Height - dr.Bottom))).Height;
                    // Re-fits the box to the client area after the height change.
                    gb_Box.Bounds = ClientRectangle;
                }
                else
                    ClientControl_.Bounds = new Rectangle(dr.Left + dX, dr.Top + dY, Math.Max(0, dr.Width - 2 * dX), Math.Max(0, dr.Height - 2 * dY));
            }
            finally { UpdateControl_Active = false; }
        }
    }
}
