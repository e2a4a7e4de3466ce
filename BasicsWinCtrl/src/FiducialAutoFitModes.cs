namespace BasicsWinCtrl
{
    /// <summary>
    /// When the fiducial fit runs by itself: never, for images not registered yet, for
    /// registrations not locked, or always.
    /// </summary>
    public enum FiducialAutoFitModes
    {
        Never,
        UnregisteredImages,
        UnlockedRegistrations,
        Always,
    }
}
