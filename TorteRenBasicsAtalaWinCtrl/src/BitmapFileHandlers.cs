/*
 * Provides PNG and TIFF file handlers for BitmapManaged images, and both go through
 * BitmapManagedAtala. Read and Write first append the handler's default extension when the name
 * lacks an accepted one, then load or save through that type. Reading converts to the current
 * default bitmap type when it differs, and writing wraps other bitmap types in a temporary
 * BitmapManagedAtala. Failures go to ExceptionRequest instead of being thrown, so Read then
 * returns null and Write returns without saving.
 */
using Basics;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;

namespace BasicsWinCtrl
{
    [DisplayName("Portable Network Graphics - PNG")]
    [FileExtensionAttribute("png")]
    public class BitmapManagedFileHandlerPng : ObjectBaseExceptionRequester, IFileHandler<BitmapManaged>
    {
        private const string Str_Origin = "FilmQA Pro";
        private const string Ext = ".png";

        /// <summary>
        /// Both handlers hand out the same shared bitmap path manager from FileDialogs.
        /// </summary>
        public IPathManager PathManager => FileDialogs.PathManagerBitmap;

        /// <summary>
        /// Reader and Writer build a new delegate over Read or Write on each get.
        /// </summary>
        public FileReader<BitmapManaged> Reader => new FileReader<BitmapManaged>(this.Read);

        public FileWriter<BitmapManaged> Writer => new FileWriter<BitmapManaged>(this.Write);

        public BitmapManaged Read(string FileName)
        {
            // The extension test ignores case and only ever appends: "scan.PNG" stays as it is,
            // "scan" becomes "scan.png", and "scan.jpg" becomes "scan.jpg.png".
            if (Path.GetExtension(FileName).ToLower() != Ext) FileName = FileName + Ext;
            try
            {
                BitmapManagedAtala bm = new BitmapManagedAtala(FileName, Str_Origin);
                // When the default bitmap type is the Atala one, the loaded object is returned as
                // is; otherwise its pixels, a cloned image info and its name are copied into a new
                // default-type bitmap.
                if (BitmapManaged.TypeDefault == typeof(BitmapManagedAtala)) return bm;
                BitmapManaged bmnew = BitmapManaged.New(bm.Size, bm.Resolution);
                bmnew.BitmapF = bm.BitmapF;
                bmnew.ImageContext.ImageInfo = bm.ImageContext.ImageInfo.CloneSmart();
                bmnew.Name = bm.Name;
                return bmnew;
            }
            catch (Exception e)
            {
                ExceptionRequest(this.GetType().Name + ".Read: Exception reading file data from '" + FileName + "'.", e);
                return null;
            }
        }

        public void Write(BitmapManaged BitmapManaged, string FileName)
        {
            if (Path.GetExtension(FileName).ToLower() != Ext) FileName = FileName + Ext;
            try
            {
                // A bitmap that already is a BitmapManagedAtala is saved directly and left to its
                // owner. Any other type is wrapped in a new one built from its 64-bit bitmap and
                // image context, and only that wrapper is disposed after saving.
                BitmapManagedAtala bm = (BitmapManaged is BitmapManagedAtala) ? (BitmapManaged as BitmapManagedAtala) : new BitmapManagedAtala(BitmapManaged.Bitmap64, BitmapManaged.ImageContext);
                bm.BitmapToFile(FileName);
                if (!(BitmapManaged is BitmapManagedAtala)) bm.Dispose();
            }
            catch (Exception e)
            {
                ExceptionRequest(this.GetType().Name + ".Write: Exception writting file data to '" + FileName + "'.", e);
            }
        }
    }

    [DisplayName("Tagged Image File - TIF")]
    [FileExtensionAttribute("tif", "tiff")]
    public class BitmapManagedFileHandlerTif : ObjectBaseExceptionRequester, IFileHandler<BitmapManaged>
    {
        private const string Str_Origin = "FilmQA Pro";
        private const string Ext = ".tif";
        private const string Ext2 = ".tiff";

        public IPathManager PathManager => FileDialogs.PathManagerBitmap;

        public FileReader<BitmapManaged> Reader => new FileReader<BitmapManaged>(this.Read);

        public FileWriter<BitmapManaged> Writer => new FileWriter<BitmapManaged>(this.Write);

        public BitmapManaged Read(string FileName)
        {
            // Either ".tif" or ".tiff", in any case, is kept and any other name gets ".tif", so
            // "a.TIFF" stays as it is and "a.bmp" becomes "a.bmp.tif".
            if (Path.GetExtension(FileName).ToLower() != Ext && Path.GetExtension(FileName).ToLower() != Ext2) FileName = FileName + Ext;
            try
            {
                BitmapManagedAtala bm = new BitmapManagedAtala(FileName, Str_Origin);
                if (BitmapManaged.TypeDefault == typeof(BitmapManagedAtala)) return bm;
                BitmapManaged bmnew = BitmapManaged.New(bm.Size, bm.Resolution);
                bmnew.BitmapF = bm.BitmapF;
                bmnew.ImageContext.ImageInfo = bm.ImageContext.ImageInfo.CloneSmart();
                bmnew.Name = bm.Name;
                return bmnew;
            }
            catch (Exception e)
            {
                ExceptionRequest(this.GetType().Name + ".Read: Exception reading file data from '" + FileName + "'.", e);
                return null;
            }
        }

        public void Write(BitmapManaged BitmapManaged, string FileName)
        {
            if (Path.GetExtension(FileName).ToLower() != Ext && Path.GetExtension(FileName).ToLower() != Ext2) FileName = FileName + Ext;
            try
            {
                // The same ownership rule as the PNG writer applies: only a wrapper created here
                // is disposed.
                BitmapManagedAtala bm = (BitmapManaged is BitmapManagedAtala) ? (BitmapManaged as BitmapManagedAtala) : new BitmapManagedAtala(BitmapManaged.Bitmap64, BitmapManaged.ImageContext);
                bm.BitmapToFile(FileName);
                if (!(BitmapManaged is BitmapManagedAtala)) bm.Dispose();
            }
            catch (Exception e)
            {
                ExceptionRequest(this.GetType().Name + ".Write: Exception writting file data to '" + FileName + "'.", e);
            }
        }
    }
}
