/*
 * Reads and writes BitmapManaged images as standard BMP files through the shared bitmap path
 * manager. Read loads the file into a BitmapManagedWin named after the file without its extension.
 * Write saves the underlying bitmap in BMP format.
 */
using Basics;
using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;

// Generic: Bitmap

namespace BasicsWinCtrl
{
    [DisplayName("Device-independent bitmaps - BMP")]
    [FileExtension("bmp")]
    public class BitmapManagedFileHandlerBmp : IFileHandler<BitmapManaged>
    {

        // Members

        private const string Ext = ".bmp";


        // Properties

        public IPathManager PathManager
        {
            get { return FileDialogs.PathManagerBitmap; }
        }
        
        /// <summary>
        /// Each access returns a new delegate bound to this instance's Read.
        /// </summary>
        public FileReader<BitmapManaged> Reader
        {
            get { return new FileReader<BitmapManaged>(Read);  }
        }
        
        public FileWriter<BitmapManaged> Writer
        {
            get { return new FileWriter<BitmapManaged>(Write);  }
        }


        // Methods

        public BitmapManaged Read(string FileName)
        {
            // The comparison ignores case, so "a.BMP" is kept as it is, while "a" or "a.png"
            // become "a.bmp" and "a.png.bmp".
            if (Path.GetExtension(FileName).ToLower() != Ext) FileName += Ext;

            // The second argument is the bare file name, so "C:\img\scan.bmp" gives the name
            // "scan".
            return new BitmapManagedWin(FileName, Path.GetFileNameWithoutExtension(FileName));
        }


        public void Write(BitmapManaged BitmapManaged, string FileName)
        {
            if (Path.GetExtension(FileName).ToLower() != Ext) FileName += Ext;

            // Save explicitly in BMP format, whatever the bitmap's own raw format is.
            BitmapManaged.Bitmap.Save(FileName, ImageFormat.Bmp);
        }

    }

}
