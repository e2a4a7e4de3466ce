using System;

namespace Basics
{
    /// <summary>
    /// Interface to an path manager.
    /// </summary>
    public interface IPathManager
    {
        /// <summary>
        /// Name of this path manager.
        /// </summary>
        string Name
        { get; set; }

        /// <summary>
        /// The standard extension.
        /// </summary>
        string Ext
        { get; }

        /// <summary>
        /// More extensions.
        /// </summary>
        string[] ExtAlternative
        { get; }

        /// <summary>
        /// Adds an alternative extension.
        /// </summary>
        /// <param name="Ext">Extension (like ".xml"')</param>
        /// <param name="ExtDescription">Description (like "XML-File")</param>
        void ExtAlternativeAdd(string Ext, string ExtDescription);

        /// <summary>
        /// Remove a alternative extension.
        /// </summary>
        /// <param name="Ext">Extension (like ".xml"')</param>
        void ExtAlternativeRemove(string Ext);

        /// <summary>
        /// Remove all alternative extensions.
        /// </summary>
        void ExtAlternativeClear();

        /// <summary>
        /// Returns the description for an extension.
        /// </summary>
        /// <param name="Ext">Extension (like ".xml"')</param>
        /// <returns>The description, null if description don't exists.</returns>
        string Description(string Ext);

        /// <summary>
        /// All extensions with their descriptions.
        /// </summary>
        string Filter
        { get; }
        
        /// <summary>
		/// Directory for saving. 
		/// If is null <see cref="DirectoryDefault"/> will be returned.
		/// </summary>
        string Directory
        { get; set; }

        /// <summary>
		/// Default directory path. If the directory
		/// does not exist, then a path to the executable assembly.
		/// </summary>
        string DirectoryDefault
        { get; }

        /// <summary>
        /// Directory changed.
        /// </summary>
        event EventHandler DirectoryChange;

        /// <summary>
        /// Full path of file to use at reading or writing. Default extension will be applied.
        /// </summary>
        /// <param name="FileName">Name or path to file.</param>
        /// <returns>Path to use.</returns>
        string Path(string FileName);
    }
}
