namespace Basics
{
    /// <summary>
    /// Event handler for a requested format.
    /// </summary>
    public delegate void FormatRequestedEventHandler(object sender, FormatRequestedEventArgs args);
}
