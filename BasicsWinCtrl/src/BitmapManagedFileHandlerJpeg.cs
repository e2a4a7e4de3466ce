using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Class to read, write and present bitmap selection GUI for Joint Photographic Experts Group - *.jpg
    /// </summary>
    [DisplayName("Joint Photographic Experts Group - JPEG")]
    [FileExtension("jpg")]
    public class BitmapManagedFileHandlerJpeg : IFileHandler<BitmapManaged>
    {
        private const string Ext = ".jpg";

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
        /// Read an Jpeg image and return a bitmap object
        /// </summary>
        /// <param name="FileName">Path to file</param>
        /// <returns>Bitmap object</returns>
        public BitmapManaged Read(string FileName)
        {
            // Only ".jpg" counts as a match, in any case. ".jpeg" does not, so "photo.jpeg"
            // becomes "photo.jpeg.jpg".
            if (Path.GetExtension(FileName).ToLower() != Ext) FileName = FileName + Ext;
            // The title is the file name without folder or extension, so "C:\img\dog.jpg" gives
            // "dog".
            return new BitmapManagedWin(FileName, Path.GetFileNameWithoutExtension(FileName));
        }

        /// <summary>
        /// Write a given jpeg as a file
        /// </summary>
        /// <param name="BitmapManaged">Jpeg object</param>
        /// <param name="FileName">Path to file</param>
        public void Write(BitmapManaged BitmapManaged, string FileName)
        {
            if (Path.GetExtension(FileName).ToLower() != Ext) FileName = FileName + Ext;
            // The same extension rule as Read applies, so "shot" is saved as "shot.jpg".
            BitmapManaged.Bitmap.Save(FileName, System.Drawing.Imaging.ImageFormat.Jpeg);
        }
    }
}
