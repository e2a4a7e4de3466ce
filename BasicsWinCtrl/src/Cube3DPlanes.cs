namespace BasicsWinCtrl
{
    /// <summary>
    /// Planes of a cube spanned by two of its axes.
    /// </summary>
    public enum Cube3DPlanes
    {
        XY,
        XZ,
        YZ,
    }
}
