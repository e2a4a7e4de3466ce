using System;

namespace Basics
{
    /// <summary>
    /// Marks a file handler as being not implemented in writer mode.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FileHandlerWriterNotImplementedAttribute : Attribute
    {
        /// <summary>
        /// Creator.
        /// </summary>
        public FileHandlerWriterNotImplementedAttribute() { }
    }
}
