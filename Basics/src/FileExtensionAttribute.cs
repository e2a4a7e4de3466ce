using System;

namespace Basics
{
    /// <summary>
    /// Attribute to provide readable I/O file extensions to a file handler if implemented.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FileExtensionAttribute : Attribute
    {
        /// <summary>
        /// File extensions.
        /// </summary>
        public readonly string[] FileExtension;
        /// <summary>
        /// Gets the file extensions for a given type.
        /// </summary>
        /// <param name="Type">The given type.</param>
        /// <returns>The file extensions.</returns>
        public static string[] GetExtensions(Type Type)
        {
            // A null type, or a type without the attribute, yields an empty array rather than
            // null.
            if (Type != null)
            {
                // Inherited attributes are not searched, so a derived handler needs its own
                // FileExtensionAttribute.
                object[] atts = Type.GetCustomAttributes(typeof(FileExtensionAttribute), false);
                if (atts.Length > 0) return (atts[0] as FileExtensionAttribute).FileExtension;
            }
            return new string[0];
        }
        /// <summary>
        /// Creator.
        /// </summary>
        /// <param name="FileExtension">The file extensions.</param>
        public FileExtensionAttribute(params string[] FileExtension) { this.FileExtension = FileExtension; }
    }
}
