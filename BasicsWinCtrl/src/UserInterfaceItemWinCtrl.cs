using System;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Edits name and description (tool tip text) of a <see cref="BasicsWinCtrl.UserInterfaceItem"/>; its icon is shown beside the name.
    /// </summary>
    public class UserInterfaceItemWinCtrl : BaseControl
    {
        private TextBox tb_Name, tb_ToolTipText;
        private PictureBox pb_Icon;
        private BaseControlLabelled bcl_Name, bcl_ToolTipText;

        /// <param name="ItemTypeName">Name of the kind of item, used in the labels (e.g. "template").</param>
        public UserInterfaceItemWinCtrl(string ItemTypeName)
        {
            SuspendLayout();
            tb_Name = new TextBox();
            // The description box is three name-box lines high.
            tb_ToolTipText = new TextBox() { Multiline = true, ScrollBars = ScrollBars.Vertical, Height = 3 * tb_Name.PreferredHeight };
            // The square icon matches the name box height.
            pb_Icon = new PictureBox() { SizeMode = PictureBoxSizeMode.Zoom, Size = new Size(tb_Name.PreferredHeight, tb_Name.PreferredHeight) };
            tb_Name.Height = tb_Name.PreferredHeight;
            // The icon is shown in the label row beside the name.
            bcl_Name = new BaseControlLabelled(tb_Name, (ItemTypeName + " name").Trim()) { SizeAutoAdapt = true, LabelCounterWinCtrl_AssignLabelHeight = false, LabelCounterControl = pb_Icon };
            bcl_ToolTipText = new BaseControlLabelled(tb_ToolTipText, (ItemTypeName + " description").Trim()) { SizeAutoAdapt = true };
            Controls_Add(bcl_Name);
            Controls_Add(bcl_ToolTipText);
            // UpdateData fills these boxes, so without the guard showing an item would write back
            // into it. That would set DataChanged, and would turn the default name into an
            // assigned one.
            tb_Name.TextChanged += (ss, ee) => { if (!UpdateData_Active && UserInterfaceItem_ != null) UserInterfaceItem_.Name = tb_Name.Text; };
            tb_ToolTipText.TextChanged += (ss, ee) => { if (!UpdateData_Active && UserInterfaceItem_ != null) UserInterfaceItem_.ToolTipText = tb_ToolTipText.Text; };
            SizeChanged += (ss, ee) => UpdateControl();
            SizeAutoAdaptChanged += (ss, ee) => UpdateControl();
            bcl_Name.SizeChanged += (ss, ee) => UpdateControl();
            bcl_ToolTipText.SizeChanged += (ss, ee) => UpdateControl();
            ResumeLayout();
            // With no item yet, the boxes are cleared and disabled.
            UpdateData();
        }

        /// <summary>
        /// The labelled name box.
        /// </summary>
        internal BaseControlLabelled BaseControlLabelledName { get { return bcl_Name; } }
        /// <summary>
        /// The labelled description box.
        /// </summary>
        public BaseControlLabelled BaseControlLabelledToolTipText { get { return bcl_ToolTipText; } }

        private UserInterfaceItem UserInterfaceItem_;
        /// <summary>
        /// The edited item.
        /// </summary>
        public UserInterfaceItem UserInterfaceItem
        {
            get { return UserInterfaceItem_; }
            set { UserInterfaceItem_ = value; UpdateData(); }
        }

        private bool UpdateData_Active = false;
        /// <summary>
        /// Shows the item's data.
        /// </summary>
        public void UpdateData()
        {
            UpdateData_Active = true;
            try
            {
                tb_Name.Text = UserInterfaceItem_ == null ? string.Empty : UserInterfaceItem_.Name;
                tb_ToolTipText.Text = UserInterfaceItem_ == null ? string.Empty : UserInterfaceItem_.ToolTipText;
                pb_Icon.Image = UserInterfaceItem_ == null || UserInterfaceItem_.Icon == null ? null : UserInterfaceItem_.Icon.ToBitmap();
                tb_Name.Enabled = tb_ToolTipText.Enabled = UserInterfaceItem_ != null;
            }
            finally { UpdateData_Active = false; }
        }

        private bool UpdateControl_Active = false;
        private void UpdateControl()
        {
            // Setting bounds and Height raises SizeChanged, which calls back here. The null check
            // covers calls before the description box exists.
            if (UpdateControl_Active || bcl_ToolTipText == null) return;
            UpdateControl_Active = true;
            try
            {
                Rectangle cr = ClientRectangle;
                bcl_Name.Bounds = new Rectangle(cr.Left, cr.Top, cr.Width, bcl_Name.Height);
                // When auto-adapting, this control's height follows its contents. Otherwise the
                // description box fills the remaining height, with its own auto-sizing switched
                // off.
                if (SizeAutoAdapt || HeightAutoAdapt)
                {
                    bcl_ToolTipText.Bounds = new Rectangle(cr.Left, bcl_Name.Bottom + dY, cr.Width, bcl_ToolTipText.Height);
                    Height = SizeFromClientSize(new Size(cr.Width, bcl_ToolTipText.Bottom - cr.Top)).Height;
                }
                else
                {
                    bcl_ToolTipText.SizeAutoAdapt = false;
                    // The height is clamped at 0 when the client area is smaller than the name
                    // box.
                    bcl_ToolTipText.Bounds = new Rectangle(cr.Left, bcl_Name.Bottom + dY, cr.Width, Math.Max(0, cr.Bottom - bcl_Name.Bottom - dY));
                }
            }
            finally { UpdateControl_Active = false; }
        }
    }
}
