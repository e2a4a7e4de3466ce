namespace BasicsWinCtrl
{
    /// <summary>
    /// Modification applied to selected points and their regions.
    /// </summary>
    public enum PointModification
    {
        GrowRegion,
        ShrinkRegion,
        MoveAll,
    }
}
