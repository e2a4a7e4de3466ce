using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;

namespace Basics
{
    /// <summary>
    /// A file handler that can read or write objects of a given datatype.
    /// </summary>
    /// <typeparam name="T">The given datatype.</typeparam>
    public class FileHandler<T> : IFileHandler<T>
    {
        /// <summary>
        /// These fields are set only by the constructor; the interface exposes them read-only
        /// through explicit implementation.
        /// </summary>
        private IPathManager PathManager_;
        /// <summary>
        /// The path manager used for the input/output.
        /// </summary>
        IPathManager IFileHandler<T>.PathManager { get { return PathManager_; } }
        private FileReader<T> Reader_;
        /// <summary>
        /// The file reader to load an object from a stream.
        /// </summary>
        FileReader<T> IFileHandler<T>.Reader { get { return Reader_; } }
        private FileWriter<T> Writer_;
        /// <summary>
        /// The file writer to save an object to a stream.
        /// </summary>
        FileWriter<T> IFileHandler<T>.Writer { get { return Writer_; } }
        /// <summary>
        /// Creator.
        /// </summary>
        /// <param name="PathManager">The path manager used for the input/output.</param>
        /// <param name="Reader">The file reader to load an object from a stream.</param>
        /// <param name="Writer">The file writer to save an object to a stream.</param>
        public FileHandler(IPathManager PathManager, FileReader<T> Reader, FileWriter<T> Writer) { PathManager_ = PathManager; Reader_ = Reader; Writer_ = Writer; }
    }
    /// <summary>
    /// Collection of available file handlers for specific datatypes.
    /// </summary>
    public static class FileHandlerColl
    {
        /// <summary>
        /// Known file handler collection.
        /// </summary>
        private static ArrayOfAnyType<string, ArrayList> FileHandlerList = new ArrayOfAnyType<string, ArrayList>();
        /// <summary>
        /// Gets all known file handlers for a specific datatype.
        /// </summary>
        /// <typeparam name="T">The given datatype.</typeparam>
        /// <returns>File handlers for the specific datatype.</returns>
        public static IFileHandler<T>[] GetKnown<T>()
        {
            // Handlers are grouped by the full name of the data type, so types that share a
            // FullName share one list.
            ArrayList fhList = FileHandlerList[typeof(T).FullName];
            // An unknown data type yields an empty array, never null.
            if (fhList == null) return new IFileHandler<T>[0];
            return fhList.ToArray<IFileHandler<T>>();
        }
        /// <summary>
        /// Gets all file handlers for a specific datatype which are able to read.
        /// </summary>
        /// <typeparam name="T">The given datatype.</typeparam>
        /// <returns>File reader handlers for the specific datatype.</returns>
        public static IFileHandler<T>[] GetKnownReader<T>() { return GetKnown<T>().Filter(fhx => fhx.Reader != null); }
        /// <summary>
        /// Gets all file handlers for a specific datatype which are able to read with a specific file extension.
        /// </summary>
        /// <typeparam name="T">The given datatype.</typeparam>
        /// <param name="FileExtension">The given file extension.</param>
        /// <returns>File reader handlers for the specific datatype and file extension.</returns>
        public static IFileHandler<T>[] GetKnownReader<T>(string FileExtension) { return GetKnown<T>(FileExtension).Filter(fhx => fhx.Reader != null); }
        /// <summary>
        /// Gets all file handlers for a specific datatype which are able to write.
        /// </summary>
        /// <typeparam name="T">The given datatype.</typeparam>
        /// <returns>File writer handlers for the specific datatype.</returns>
        public static IFileHandler<T>[] GetKnownWriter<T>() { return GetKnown<T>().Filter(fhx => fhx.Writer != null); }
        /// <summary>
        /// Gets all file handlers for a specific datatype which are able to write with a specific file extension.
        /// </summary>
        /// <typeparam name="T">The given datatype.</typeparam>
        /// <param name="FileExtension">The given file extension.</param>
        /// <returns>File writer handlers for the specific datatype and file extension.</returns>
        public static IFileHandler<T>[] GetKnownWriter<T>(string FileExtension) { return GetKnown<T>(FileExtension).Filter(fhx => fhx.Writer != null); }
        /// <summary>
        /// Gets all known file handlers for a specific datatype with a specific file extension.
        /// </summary>
        /// <typeparam name="T">The given datatype.</typeparam>
        /// <param name="FileExtension">The given file extension.</param>
        /// <returns>File handlers for the specific datatype and file extension.</returns>
        public static IFileHandler<T>[] GetKnown<T>(string FileExtension)
        {
            // The text before the first dot is dropped when present, so ".TXT" and "txt" both
            // become "txt", while "a.txt" becomes "a". A string made only of dots, or an empty
            // one, leaves nothing at index 0 and throws.
            FileExtension = FileExtension.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries)[0].ToLower();
            // Extensions are matched case-insensitively against the FileExtensionAttribute on the
            // handler's concrete type.
            return GetKnown<T>().Filter(fhx => (FileExtensionAttribute.GetExtensions(fhx.GetType()).Convert(sx => sx.ToLower()).IndexOf(FileExtension) >= 0));
        }
        /// <summary>
        /// Adds a file handler to the list of available file handlers.
        /// </summary>
        /// <typeparam name="T">The given datatype.</typeparam>
        /// <param name="FileHandler">The file handler to add.</param>
        public static void AddToKnown<T>(this IFileHandler<T> FileHandler)
        {
            // At most one handler per concrete handler class is kept for each data type; adding
            // another instance of that class replaces the earlier one.
            String ObjType = typeof(T).FullName;
            if (FileHandlerList[ObjType] == null) FileHandlerList[ObjType] = new ArrayList();
            Type FileHandlerType = FileHandler.GetType();
            // The result is checked against null afterwards, so First here is expected to yield
            // null when nothing matches.
            IFileHandler<T> fh = GetKnown<T>().First(fhx => FileHandlerType == fhx.GetType());
            if (fh != null) FileHandlerList[ObjType].Remove(fh);
            // A replacement handler goes to the end of the list, so it loses its earlier position.
            FileHandlerList[ObjType].Add(FileHandler);
        }
        /// <summary>
        /// Get the datatype for which a file handler is implemented.
        /// </summary>
        /// <typeparam name="T">The output datatype.</typeparam>
        /// <param name="FileHandler">The given file handler.</param>
        /// <returns>The datatype of the file handler.</returns>
        public static Type TypeOfTarget<T>(this IFileHandler<T> FileHandler) { return typeof(T); }
    }
}
