using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Arguments of a <see cref="UnitNumberAcceptEventHandler"/>.
    /// </summary>
    public class UnitNumberAcceptEventArgs : EventArgs
    {
    }
}
