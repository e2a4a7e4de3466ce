namespace Basics
{
    /// <summary>
    /// Unit system event handler.
    /// </summary>
    public delegate bool UnitSystemEventHandler(IUnitSystem sender, IUnit Unit);
}
