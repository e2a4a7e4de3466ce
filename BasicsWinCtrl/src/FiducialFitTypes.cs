namespace BasicsWinCtrl
{
    /// <summary>
    /// Kind of fiducial fit of the registration: by the isocross, by the isocenter offset, by the
    /// fiducial pattern (with or without isocenter), chosen automatically, or none.
    /// </summary>
    public enum FiducialFitTypes
    {
        None,
        AutoSwitch,
        IsocrossFit,
        IsocenterOffsetAdjustment,
        Pattern,
        PatternIsocenter,
    }
}
