namespace Basics
{
    /// <summary>
    /// Unit event handler.
    /// </summary>
    public delegate void UnitEventHandler(IUnit sender, IUnitCast uc, int AtIdx);

    /// <summary>
    /// Event handler for a requested unit format.
    /// </summary>
    public delegate void UnitFormatRequestedEventHandler(object sender, UnitFormatRequestedEventArgs args);
}
