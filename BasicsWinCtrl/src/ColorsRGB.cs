using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A selection of the R, G and B channels, written as the channels kept ("RxB" keeps red and
    /// blue), and the channel differences dRG, dGB and dBR.
    /// </summary>
    [Flags]
    public enum ColorsRGB
    {
        xxx = 0,
        Rxx = 1,
        xGx = 2,
        xxB = 4,
        RGx = Rxx | xGx,
        RxB = Rxx | xxB,
        xGB = xGx | xxB,
        RGB = Rxx | xGx | xxB,
        dRG = 8,
        dGB = 16,
        dBR = 32,
        All = RGB | dRG | dGB | dBR
    }
}
