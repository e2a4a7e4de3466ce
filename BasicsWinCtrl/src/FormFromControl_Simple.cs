using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A plain form hosting a control, without status strip and configuration.
    /// </summary>
    public class FormFromControl_Simple : Form
    {
        /// <summary>
        /// Form hosting the control.
        /// </summary>
        /// <param name="ClientControl">Hosted control.</param>
        /// <param name="Text">Title of the form.</param>
        public FormFromControl_Simple(Control ClientControl, string Text)
        {
            this.Text = Text;
            if (ClientControl != null)
            {
                ClientControl.Dock = DockStyle.Fill;
                Controls.Add(ClientControl);
            }
        }

        /// <summary>
        /// Centers the form on the screen.
        /// </summary>
        public new void CenterToScreen() { base.CenterToScreen(); }
    }
}
