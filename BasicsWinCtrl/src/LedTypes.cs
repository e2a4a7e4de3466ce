namespace BasicsWinCtrl
{
    /// <summary>
    /// Kind of the LED shown by a <see cref="LedWinCtrl"/>; the value indexes the LED bitmaps.
    /// </summary>
    public enum LedTypes
    {
    }
}
