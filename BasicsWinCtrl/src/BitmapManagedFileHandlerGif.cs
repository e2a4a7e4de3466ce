using System.Windows.Forms;
using System.IO;
using System.Drawing.Imaging;
using System.ComponentModel;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Class to read, write and present bitmap selection GUI for Grahics Interchange Format - *.gif
    /// </summary>
    [DisplayName("Graphics Interchange Format - GIF")]
    [FileExtension("gif")]
    public class BitmapManagedFileHandlerGif : IFileHandler<BitmapManaged>
    {
        private const string Ext = ".gif";

        /// <summary>
        /// Returns the path manager for bitmap files
        /// </summary>
        public IPathManager PathManager => FileDialogs.PathManagerBitmap;

        /// <summary>
        /// Returns a FileReader of type T
        /// </summary>
        public FileReader<BitmapManaged> Reader => Read;

        /// <summary>
        /// Returns a FileWriter of type T
        /// </summary>
        public FileWriter<BitmapManaged> Writer => Write;

        /// <summary>
        /// Read an Gif image and return a bitmap object
        /// </summary>
        /// <param name="FileName">Path to file</param>
        /// <returns>Bitmap object</returns>
        public BitmapManaged Read(string FileName)
        {
            // The extension check ignores case, so "a.GIF" is kept as is. Any other extension is
            // kept and ".gif" is added after it, so "photo.png" becomes "photo.png.gif".
            if (Path.GetExtension(FileName).ToLower() != Ext) FileName = FileName + Ext;
            // The title is the file name without folder or extension, so "C:\img\cat.gif" gives
            // "cat".
            return new BitmapManagedWin(FileName, Path.GetFileNameWithoutExtension(FileName));
        }

        /// <summary>
        /// Write a given Gif as a file
        /// </summary>
        /// <param name="BitmapManaged">bitmap object</param>
        /// <param name="FileName">Path to file</param>
        public void Write(BitmapManaged BitmapManaged, string FileName)
        {
            if (Path.GetExtension(FileName).ToLower() != Ext) FileName = FileName + Ext;
            // The same extension rule as Read applies, so a name without ".gif" is saved under
            // that name plus ".gif".
            BitmapManaged.Bitmap.Save(FileName, ImageFormat.Gif);
        }
    }
}
