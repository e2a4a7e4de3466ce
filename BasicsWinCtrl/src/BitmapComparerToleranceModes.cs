namespace BasicsWinCtrl
{
    /// <summary>
    /// How the tolerance of a bitmap comparison is turned into an absolute limit: relative to the
    /// local reference value (relative), to a user defined reference value, to the average or to
    /// the maximum of the reference inside the compared frame.
    /// </summary>
    public enum BitmapComparerToleranceModes
    {
        relative,
        RelativeToUserDefined,
        RelativeToAve,
        RelativeToMax,
    }
}
