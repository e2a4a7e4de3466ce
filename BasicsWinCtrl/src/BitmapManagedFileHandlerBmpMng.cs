/*
 * Stores BitmapManaged objects in their own serialized form under the ".BmpMng" extension. Read
 * and Write pass the whole object through RecurSerializable instead of an image codec.
 */
using Basics;
using System;
using System.ComponentModel;
using System.IO;


// Specific Bitmap

namespace BasicsWinCtrl
{
    [DisplayName("Managed bitmaps - BmpMng")]
    [FileExtension("BmpMng")]
    public class BitmapManagedFileHandlerBmpMng : IFileHandler<BitmapManaged>
    {

        // Members

        private const string Ext = ".BmpMng";


        // Properties

        public IPathManager PathManager
        {
            get { return FileDialogs.PathManagerBitmap; }
        }

        public FileReader<BitmapManaged> Reader
        {
            get { return new FileReader<BitmapManaged>(Read); }
        }

        public FileWriter<BitmapManaged> Writer
        {
            get { return new FileWriter<BitmapManaged>(Write); }
        }


        // Methods

        public BitmapManaged Read(string FileName)
        {
            // Ext is mixed case, so both sides are lowered. "x.bmpmng" is accepted unchanged, and
            // "x.dat" becomes "x.dat.BmpMng".
            if (Path.GetExtension(FileName).ToLower() != Ext.ToLower()) FileName += Ext;

            // If the file holds some other serialized type, the `as` cast yields null instead of
            // throwing.
            return RecurSerializable.DeserializeFromFile(FileName) as BitmapManaged;
        }


        public void Write(BitmapManaged BitmapManaged, string FileName)
        {
            if (Path.GetExtension(FileName).ToLower() != Ext.ToLower()) FileName += Ext;

            RecurSerializable.SerializeToFile(FileName, BitmapManaged);
        }

    }

}
