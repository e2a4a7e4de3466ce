using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Arguments of a <see cref="MarkerColorRequestEventHandler"/>.
    /// </summary>
    public class MarkerColorRequestEventArgs : EventArgs
    {
    }
}
