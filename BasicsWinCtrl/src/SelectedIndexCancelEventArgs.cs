using System.ComponentModel;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Arguments of a <see cref="SelectedIndexCancelEventHandler"/>.
    /// </summary>
    public class SelectedIndexCancelEventArgs : CancelEventArgs
    {
    }
}
