using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A channel of a colour: the R, G, B and A channels of the bitmaps, the printing channels C,
    /// M, Y and K, the derived values Brightness, Gray, Hue and Saturation, and the channel ratios.
    /// Serialized as int, so the order of the values stays as it is.
    /// </summary>
    public enum ColorChannel
    {
        Undefined,
        R,
        G,
        B,
        A,
        C,
        M,
        Y,
        K,
        Brightness,
        Gray,
        Hue,
        Saturation,
        RoverB,
        RoverG,
        GoverR,
        GoverB,
        BoverG,
        BoverR
    }
}
