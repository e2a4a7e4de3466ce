using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Arguments of a <see cref="UnitNumberCanChangeEventHandler"/>.
    /// </summary>
    public class UnitNumberCanChangeEventArgs : EventArgs
    {
    }
}
