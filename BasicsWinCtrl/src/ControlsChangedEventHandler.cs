using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Handler of a control added to or removed from a container.
    /// </summary>
    public delegate void ControlsChangedEventHandler(object sender, Control WinCtrlChanged);
}
