namespace BasicsWinCtrl
{
    /// <summary>
    /// Side of a rectangle or control towards which something is aligned.
    /// </summary>
    public enum AlignmentDirection
    {
        Left,
        Top,
        Right,
        Bottom,
    }
}
