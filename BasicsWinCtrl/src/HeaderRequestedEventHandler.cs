namespace BasicsWinCtrl
{
    /// <summary>
    /// Handler asked for the series headers; it may replace <see cref="HeaderRequestedEventArgs.SeriesHeaders"/>.
    /// </summary>
    public delegate void HeaderRequestedEventHandler(object sender, HeaderRequestedEventArgs args);
}
