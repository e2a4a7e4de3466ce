namespace BasicsWinCtrl
{
    /// <summary>
    /// Directions in which a frame is adjusted.
    /// </summary>
    public enum FrameAdjustmentDirections
    {
        HorizontalVertical,
        Horizontal,
        Vertical,
    }
}
