using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Basics;

namespace BasicsWinCtrl
{
    [DisplayName("Windows icon")]
    [FileExtension(new string[] { "ico" })]
    public class BitmapFileHandlerIcon : IFileHandler<Bitmap>
    {
        // The comparison below uses lower case, so the extension is kept in lower case.
        private const string Ext = ".ico";

        #region IFileHandler<Bitmap> Members

        public IPathManager PathManager
        {
            get
            {
                return FileDialogs.PathManagerBitmap;
            }
        } // PathManager

        public FileReader<Bitmap> Reader
        {
            get
            {
                return Read;
            }
        } // Reader

        public FileWriter<Bitmap> Writer
        {
            get
            {
                return Write;
            }
        } // Writer

        public Bitmap Read(string FileName)
        {
            // A missing or different extension gets ".ico" appended, e.g. "logo.png" becomes
            // "logo.png.ico".
            if (Path.GetExtension(FileName).ToLower() != Ext)
                FileName += Ext;

            if (!File.Exists(FileName))
                throw (new Exception(GetType().Name + ".Read: File not found, file name = '" + FileName + "'."));

            return new Bitmap(FileName);
        } // Read

        public void Write(Bitmap Bitmap, string FileName)
        {
            // 256 x 256 is the upper limit for the saved icon.
            Size MaxSize = IconSize.s256.ToSize();

            // Larger pictures are scaled into a 256 square while keeping their aspect ratio and
            // are centred; the unused margin stays transparent.
            if (Bitmap.Size.Exceeds(MaxSize))
            {
                // Largest frame of the picture's aspect ratio that fits into the square, e.g. 512
                // x 256 gives 256 x 128.
                SizeF DrawFrame = MaxSize.ToSizeF().ToRectangleEnclosed(Bitmap.Size.AspectRatio());
                Bitmap EditedBitmap = new Bitmap(MaxSize.Width, MaxSize.Height);
                Graphics Graphics = Graphics.FromImage(EditedBitmap);

                // Draw image.
                Rectangle EffectiveImageFrame = EditedBitmap.Size.ToSizeF().ToRectangleF().MiddleCenter().
                    ToRectangle(DrawFrame, ContentAlignment.MiddleCenter).ToRectangle().
                    Restrict(EditedBitmap.Size.ToRectangle());

                Graphics.DrawImage(Bitmap, EffectiveImageFrame);

                Bitmap = EditedBitmap;

            } // if
            else if (Bitmap.Size.IsSquare() == false)
            {
                int DimMax = Bitmap.Size.DimMax();
                SizeF DrawFrame = new SizeF(DimMax, DimMax).ToRectangleEnclosed(Bitmap.Size.AspectRatio());
                Bitmap EditedBitmap = new Bitmap(DimMax, DimMax);
                Graphics Graphics = Graphics.FromImage(EditedBitmap);

                // Draw image.
                Rectangle EffectiveImageFrame = EditedBitmap.Size.ToSizeF().ToRectangleF().MiddleCenter().
                    ToRectangle(DrawFrame, ContentAlignment.MiddleCenter).ToRectangle().
                    Restrict(EditedBitmap.Size.ToRectangle());

                Graphics.DrawImage(Bitmap, EffectiveImageFrame);

                Bitmap = EditedBitmap;
            } // if

            // Pictures that are square and within the limit are saved unchanged.
            // One 32-bit image: the pixels bottom-up as BGRA at doubled height, then an all-zero
            // AND mask whose rows are padded to 4 bytes; transparency comes from the alpha.
            int MaskRowSize = (Bitmap.Width + 31) / 32 * 4;
            int ImageSize = 40 + 4 * Bitmap.Width * Bitmap.Height + MaskRowSize * Bitmap.Height;

            using (BinaryWriter IconWriter = new BinaryWriter(File.Create(FileName)))
            {
                // Icon header: reserved, type (1 = icon), image count.
                IconWriter.Write((short)0);
                IconWriter.Write((short)1);
                IconWriter.Write((short)1);

                // Directory entry: width and height (0 means 256), colour count, reserved,
                // planes, bits per pixel, data size and data offset.
                IconWriter.Write((byte)(Bitmap.Width >= 256 ? 0 : Bitmap.Width));
                IconWriter.Write((byte)(Bitmap.Height >= 256 ? 0 : Bitmap.Height));
                IconWriter.Write((byte)0);
                IconWriter.Write((byte)0);
                IconWriter.Write((short)1);
                IconWriter.Write((short)32);
                IconWriter.Write(ImageSize);
                IconWriter.Write((int)22);

                // Bitmap header: size, width, doubled height, planes, bits per pixel, no
                // compression, pixel and mask size, then four unused fields.
                IconWriter.Write((int)40);
                IconWriter.Write(Bitmap.Width);
                IconWriter.Write(2 * Bitmap.Height);
                IconWriter.Write((short)1);
                IconWriter.Write((short)32);
                IconWriter.Write((int)0);
                IconWriter.Write(ImageSize - 40);
                IconWriter.Write(new byte[16]);

                for (int y = Bitmap.Height - 1; y >= 0; y--)
                    for (int x = 0; x < Bitmap.Width; x++)
                        IconWriter.Write(Bitmap.GetPixel(x, y).ToArgb());
                IconWriter.Write(new byte[MaskRowSize * Bitmap.Height]);
            }

        } // Write

        #endregion
    } // BitmapFileHandlerIcon

} // BasicsWinCtrl
