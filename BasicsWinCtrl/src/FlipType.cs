namespace BasicsWinCtrl
{
    /// <summary>
    /// Mirroring of an image or point set along its axes.
    /// </summary>
    public enum FlipType
    {
        FlipNone,
        FlipX,
        FlipY,
        FlipXY,
    }
}
