using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Colour matrix applied to the registration images: none, or the one spreading the colour
    /// range to full contrast (of the whole image or of the frame), optionally with the
    /// registrant's colours inverted.
    /// </summary>
    public enum ColorMatrixModes
    {
        Neutral,
        MaximumContrast,
        MaximumContrastRegistrantInverted,
        MaximumContrastFrame,
        MaximumContrastFrameRegistrantInverted
    }
}
