using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// How the colour channels are charted: each channel on its own (Single), all combined in one
    /// curve (Combined), or both.
    /// </summary>
    [Flags]
    public enum ColorChartingModes
    {
        Single = 1,
        Combined = 2,
        SingleAndCombined = Single | Combined
    }
}
