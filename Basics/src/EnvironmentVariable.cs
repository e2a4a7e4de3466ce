using System;
using System.IO;

namespace Basics
{
    /// <summary>
    /// Access to environment variables that list locations.
    /// </summary>
    public static class EnvironmentVariable
    {
        /// <summary>
        /// Value of an environment variable, null if it is not set.
        /// </summary>
        /// <param name="Name">Name of the environment variable.</param>
        /// <returns>The value.</returns>
        public static string Get(string Name) { return Environment.GetEnvironmentVariable(Name); }
        /// <summary>
        /// Splits a value into its locations (separated by the path separator of the platform); empty for null.
        /// </summary>
        /// <param name="Value">Value of an environment variable.</param>
        /// <returns>The locations.</returns>
        public static string[] Value2Locations(string Value)
        {
            if (Value.IsNullOrTrimmedEmpty()) return new string[0];
            return Value.Split(new char[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries).Convert(sx => sx.Trim()).Filter(sx => sx.Length > 0);
        }
    }
}
