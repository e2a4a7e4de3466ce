namespace BasicsWinCtrl
{
    /// <summary>
    /// What the fiducial editing of the registration changes: the fiducials or the isocenter.
    /// </summary>
    public enum FiducialEditModes
    {
        Fiducials,
        IsoCenter,
    }
}
