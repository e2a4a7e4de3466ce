namespace BasicsWinCtrl
{
    /// <summary>
    /// Units of an image axis: pixels, lengths or relative to the image size.
    /// </summary>
    public enum AxisUnitModes
    {
        Pixel,
        Length,
        Relative
    }
}
