using System;

namespace Basics
{
    /// <summary>
    /// Class is used for saving default variables in. It is mainly used within Basics to slide over cross library initializing problems.
    /// </summary>
    /// <typeparam name="T">Type is only used for determining type</typeparam>
    public static class Default<T>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public static T Value;
    }
}
