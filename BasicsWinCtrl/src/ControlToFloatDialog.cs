using System;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Borderless dialog showing a control (e.g. a hidden button bar) floating at a screen location. The control is
    /// borrowed from its parent and given back when the dialog closes, which happens after a click into the control,
    /// on Escape or when the dialog loses the focus.
    /// </summary>
    public class ControlToFloatDialog : Form
    {
        private Control FloatControl;
        private Control ParentOriginal;
        private Rectangle BoundsOriginal;
        private bool VisibleOriginal;

        /// <param name="Control">The control to show.</param>
        /// <param name="Padding">Space around the control.</param>
        /// <param name="Location">Screen location.</param>
        /// <param name="Alignment">Point of the dialog placed at the location.</param>
        public ControlToFloatDialog(Control Control, int Padding, Point Location, ContentAlignment Alignment)
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            KeyPreview = true;
            FloatControl = Control;
            if (FloatControl != null)
            {
                ParentOriginal = FloatControl.Parent;
                BoundsOriginal = FloatControl.Bounds;
                VisibleOriginal = FloatControl.Visible;
                this.Padding = new Padding(Padding);
                ClientSize = new Size(FloatControl.Width + 2 * Padding, FloatControl.Height + 2 * Padding);
                if (ParentOriginal != null) ParentOriginal.Controls.Remove(FloatControl);
                FloatControl.Location = new Point(Padding, Padding);
                FloatControl.Visible = true;
                Controls.Add(FloatControl);
                CloseOnClick(FloatControl);
            }
            int x, y;
            switch (Alignment)
            {
                case ContentAlignment.TopLeft: case ContentAlignment.MiddleLeft: case ContentAlignment.BottomLeft: x = Location.X; break;
                case ContentAlignment.TopRight: case ContentAlignment.MiddleRight: case ContentAlignment.BottomRight: x = Location.X - Width; break;
                default: x = Location.X - Width / 2; break;
            }
            switch (Alignment)
            {
                case ContentAlignment.TopLeft: case ContentAlignment.TopCenter: case ContentAlignment.TopRight: y = Location.Y; break;
                case ContentAlignment.BottomLeft: case ContentAlignment.BottomCenter: case ContentAlignment.BottomRight: y = Location.Y - Height; break;
                default: y = Location.Y - Height / 2; break;
            }
            this.Location = new Point(x, y);
            Deactivate += (ss, ee) => Close();
            KeyDown += (ss, ee) => { if (ee.KeyCode == Keys.Escape) Close(); };
            FormClosed += (ss, ee) => GiveBack();
        }

        private void CloseOnClick(Control Control)
        {
            Control.Click += (ss, ee) => BeginInvoke(new Action(Close));
            foreach (Control cx in Control.Controls) CloseOnClick(cx);
        }
        private void GiveBack()
        {
            if (FloatControl == null) return;
            Controls.Remove(FloatControl);
            FloatControl.Bounds = BoundsOriginal;
            FloatControl.Visible = VisibleOriginal;
            if (ParentOriginal != null && !ParentOriginal.IsDisposed) ParentOriginal.Controls.Add(FloatControl);
            FloatControl = null;
        }
    }
}
