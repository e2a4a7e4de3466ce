using System;

namespace Basics
{
    /// <summary>
    /// Marks a file handler as being not implemented in reader mode.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FileHandlerReaderNotImplementedAttribute : Attribute
    {
        /// <summary>
        /// Creator.
        /// </summary>
        public FileHandlerReaderNotImplementedAttribute() { }
    }
}
