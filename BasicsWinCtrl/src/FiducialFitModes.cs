namespace BasicsWinCtrl
{
    /// <summary>
    /// How the registration is fitted to the fiducials of the isocross: not at all, horizontally
    /// (dX), vertically (dY), both shifts, both shifts with rotation reset, kept, or fitted.
    /// </summary>
    public enum FiducialFitModes
    {
        None,
        dX,
        dY,
        dXdYAlpha0,
        dXdYAlphaConst,
        dXdYdAlpha,
        Both,
    }
}
