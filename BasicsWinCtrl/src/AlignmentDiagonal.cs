namespace BasicsWinCtrl
{
    /// <summary>
    /// Corner of a rectangle.
    /// </summary>
    public enum AlignmentDiagonal
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
    }
}
