/*
 * Places a list of child controls in a grid of equal cells inside the client area, filling it row
 * by row or column by column. Each layout property setter and each size change calls
 * UpdateControl, which recomputes the cell size and the position of every control. With
 * SizeAutoAdapt or HeightAutoAdapt the cell height comes from the tallest child, and the control's
 * own height is then fitted to the result.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Controls arranged in a matrix: <see cref="ClientControlsPerRow"/> controls per row (per column if the flow is vertical).
    /// </summary>
    public class ControlMatrixWinCtrl : BaseControl
    {
        /// <summary>
        /// If true <see cref="BaseControl.dX"/> and <see cref="BaseControl.dY"/> keep their values.
        /// </summary>
        public bool dXYconst = false;

        public ControlMatrixWinCtrl()
        {
            // Resizing, including the height set at the end of UpdateControl, lays the cells out
            // again.
            SizeChanged += (ss, ee) => UpdateControl();
            SizeAutoAdaptChanged += (ss, ee) => UpdateControl();
        }

        private Control[] ClientControls_ = new Control[0];
        /// <summary>
        /// The controls, row by row.
        /// </summary>
        public ArrayReadOnlyScalar<Control> ClientControls
        {
            get { return ClientControls_; }
            set
            {
                // Null gives an empty list and null entries are dropped, so UpdateControl can read
                // every control's size.
                Control[] cs = value == null ? new Control[0] : (~value).Where(cx => cx != null).ToArray();
                SuspendLayout();
                // The old children are removed before the new ones are added, with layout
                // suspended during the swap and resumed afterwards.
                foreach (Control cx in ClientControls_) Controls_Remove(cx);
                ClientControls_ = cs;
                foreach (Control cx in ClientControls_) Controls_Add(cx);
                ResumeLayout();
                UpdateControl();
            }
        }
        /// <summary>
        /// The setter keeps this at least 1, so the divisions in UpdateControl never divide by
        /// zero.
        /// </summary>
        private int ClientControlsPerRow_ = 1;
        /// <summary>
        /// Number of controls in a row (in a column if <see cref="ClientControlFlowOrientation"/> is vertical).
        /// </summary>
        public int ClientControlsPerRow { get { return ClientControlsPerRow_; } set { ClientControlsPerRow_ = Math.Max(1, value); UpdateControl(); } }
        private Orientation ClientControlFlowOrientation_ = Orientation.Horizontal;
        /// <summary>
        /// Direction the controls are filled in.
        /// </summary>
        public Orientation ClientControlFlowOrientation { get { return ClientControlFlowOrientation_; } set { ClientControlFlowOrientation_ = value; UpdateControl(); } }
        private bool ClientControlAdjustSize_ = true;
        /// <summary>
        /// If true the controls get the size of a matrix cell, else they keep their size.
        /// </summary>
        public bool ClientControlAdjustSize { get { return ClientControlAdjustSize_; } set { ClientControlAdjustSize_ = value; UpdateControl(); } }
        /// <summary>
        /// A width or height of zero or less in the maximum leaves that side unlimited.
        /// </summary>
        private Size ClientControlSizeMax_ = Size.Empty;
        /// <summary>
        /// Largest size of a cell (empty: no limit).
        /// </summary>
        public Size ClientControlSizeMax { get { return ClientControlSizeMax_; } set { ClientControlSizeMax_ = value; UpdateControl(); } }

        /// <summary>
        /// With dXYconst set, assignments to the gaps are ignored and the current values stay.
        /// </summary>
        public override int dX { set { if (dXYconst) return; base.dX = value; } }
        public override int dY { set { if (dXYconst) return; base.dY = value; } }

        /// <summary>
        /// Guards UpdateControl against re-entry, for instance from the SizeChanged raised when it
        /// sets Height itself.
        /// </summary>
        private bool UpdateControl_Active = false;
        private void UpdateControl()
        {
            if (UpdateControl_Active || ClientControls_ == null) return;
            UpdateControl_Active = true;
            try
            {
                int n = ClientControls_.Length;
                // Without controls nothing is moved and the control keeps its size.
                if (n == 0) return;
                bool horizontal = ClientControlFlowOrientation_ == Orientation.Horizontal;
                // Number of filled lines, rounded up: 5 controls with 3 per row need 2 lines.
                int lines = (n + ClientControlsPerRow_ - 1) / ClientControlsPerRow_;
                // For 5 controls with 3 per row, horizontal flow gives 3 columns and 2 rows;
                // vertical flow gives 2 columns and 3 rows.
                int cols = horizontal ? ClientControlsPerRow_ : lines, rows = horizontal ? lines : ClientControlsPerRow_;
                Rectangle cr = ClientRectangle;
                // The gaps are taken from the width before it is split: width 320, 3 columns and
                // dX 10 give cells 100 wide; the result is at least 1.
                int w = Math.Max(1, (cr.Width - (cols - 1) * dX) / cols);
                // With auto-adaption the cells are as tall as the tallest control; otherwise the
                // client height is split like the width.
                int h = SizeAutoAdapt || HeightAutoAdapt ? ClientControls_.Max(cx => cx.Height) : Math.Max(1, (cr.Height - (rows - 1) * dY) / rows);
                if (!ClientControlSizeMax_.IsEmpty)
                {
                    if (ClientControlSizeMax_.Width > 0) w = Math.Min(w, ClientControlSizeMax_.Width);
                    if (ClientControlSizeMax_.Height > 0) h = Math.Min(h, ClientControlSizeMax_.Height);
                }
                SuspendLayout();
                for (int i = 0; i < n; i++)
                {
                    // Horizontal flow fills across first, so index 3 with 3 per row is column 0,
                    // row 1; vertical flow fills down first, so index 3 is column 1, row 0.
                    int col = horizontal ? i % ClientControlsPerRow_ : i / ClientControlsPerRow_;
                    int row = horizontal ? i / ClientControlsPerRow_ : i % ClientControlsPerRow_;
                    Point p = new Point(cr.Left + col * (w + dX), cr.Top + row * (h + dY));
                    // Without adjustment only the cell's top-left corner is used and the control
                    // keeps its own size.
                    if (ClientControlAdjustSize_) ClientControls_[i].Bounds = new Rectangle(p, new Size(w, h));
                    else ClientControls_[i].Location = p;
                }
                ResumeLayout();
                if (SizeAutoAdapt || HeightAutoAdapt)
                {
                    int bottom = ClientControls_.Max(cx => cx.Bottom);
                    // The height becomes the outer height whose client area reaches the lowest
                    // child's bottom; a resulting SizeChanged finds the guard set and returns.
                    Height = SizeFromClientSize(new Size(cr.Width, bottom - cr.Top)).Height;
                }
            }
            finally { UpdateControl_Active = false; }
        }
    }
}
