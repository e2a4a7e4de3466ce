using System;

namespace Basics
{
    /// <summary>
    /// Tries to parse a string into a value of the specified type.
    /// </summary>
    public delegate bool TryParser<T>(string String, out T Value);
}
