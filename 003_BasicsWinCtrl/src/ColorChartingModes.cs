using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// How the colour channels are charted: each channel on its own, or all combined in one chart.
    /// </summary>
    [Flags]
    public enum ColorChartingModes
    {
        Separated = 0,
        Combined = 1
    }
}
