namespace Basics
{
    /// <summary>
    /// Interface to a class containing an <see cref="Basics.IFileHandler{T}"/> converting e.g. a classes <see cref="Basics.IXmlSerializable"/> models into xml-files.
    /// </summary>
    /// <typeparam name="T">See <see cref="Basics.IFileHandler{T}"/></typeparam>
    public interface IFileHandlerRef<T>
    {
        /// <summary>
        /// The file handler.
        /// </summary>
        IFileHandler<T> FileHandler
        { get; }
    }

    /// <summary>
    /// Interface to a file handler converting something into a file from or to e.g. a classes <see cref="Basics.IXmlSerializable"/> models into xml-files.
    /// </summary>
    /// <typeparam name="T">The type of the input or output of the file.</typeparam>
    public interface IFileHandler<T>
    {
        /// <summary>
        /// Resolves file names and extensions for Reader and Writer.
        /// </summary>
        IPathManager PathManager
        { get; }

        /// <summary>
        /// Reads an instance from a file name.
        /// </summary>
        FileReader<T> Reader
        { get; }

        /// <summary>
        /// Writes an instance to a file name.
        /// </summary>
        FileWriter<T> Writer
        { get; }
    }
}
