using System;

namespace Numerics
{
    /// <summary>
    /// Marks a method or accessor with the callers it is meant to be called from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class CallFromAttribute : Attribute
    {
        /// <param name="Caller">Description of the callers, e.g. "Set-Methods".</param>
        public CallFromAttribute(string Caller)
        {
        }
    }
}
