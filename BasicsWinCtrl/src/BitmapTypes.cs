using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// What an image shows: a scanned film or a plan (a dose distribution from planning).
    /// </summary>
    public enum BitmapTypes
    {
        Unknown,
        Film,
        Plan
    }
}
