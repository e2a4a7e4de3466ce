namespace Basics
{
    /// <summary>
    /// Converts an object into a string.
    /// </summary>
    public delegate string ToStringConverter(object obj);

    /// <summary>
    /// Converts an instance of the specified type into a string.
    /// </summary>
    public delegate string ToStringConverter<T>(T obj);
}
