namespace BasicsWinCtrl
{
    /// <summary>
    /// Anatomical planes of a 3-D data set; UserDef is a plane given by the user.
    /// </summary>
    public enum AnatomicalPlanes
    {
        UserDef = -1,
        Axial,
        Coronal,
        Sagittal,
    }
}
