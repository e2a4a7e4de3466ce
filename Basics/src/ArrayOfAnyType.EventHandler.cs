namespace Basics
{
    /// <summary>
    /// Event handler for an array of any type.
    /// </summary>
    public delegate void ArrayOfAnyTypeEventHandler<IndexType, ObjectType>(object sender, ArrayOfAnyTypeEventArgs<IndexType, ObjectType> args);
}
