using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace BasicsWinCtrl
{
    /// <summary>
    /// The BitmapManaged that reads image files through System.Drawing (BMP, GIF, JPEG, PNG,
    /// TIFF as far as GDI+ decodes them): the 8-bit channels are spread over the 16-bit range.
    /// </summary>
    public class BitmapManagedWin : BitmapManaged
    {
        public BitmapManagedWin()
        { }

        public BitmapManagedWin(IBitmap64 Bitmap64, ImageContext ImageContext)
            : base(Bitmap64, ImageContext)
        { }

        public BitmapManagedWin(Size Size, PointF Resolution)
            : base(Size, Resolution)
        { }

        /// <summary>
        /// Takes over the pixels and resolution of Bitmap.
        /// </summary>
        public BitmapManagedWin(Bitmap Bitmap)
        {
            AssignFromBitmap(Bitmap);
        }

        /// <summary>
        /// Reads the image file FileName.
        /// </summary>
        public BitmapManagedWin(string FileName, string Name)
        {
            using (FileStream fs = new FileStream(FileName, FileMode.Open, FileAccess.Read))
            using (Bitmap bmp = new Bitmap(fs))
                AssignFromBitmap(bmp);
            this.Name = Name;
            Uri = new Uri(Path.GetFullPath(FileName));
        }

        private void AssignFromBitmap(Bitmap Bitmap)
        {
            PointF Resolution = new PointF(Bitmap.HorizontalResolution, Bitmap.VerticalResolution);
            Bitmap48bppRGB b = new Bitmap48bppRGB(Bitmap.Size, Resolution);
            using (Bitmap bmp32 = new Bitmap(Bitmap.Width, Bitmap.Height, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bmp32))
                    g.DrawImage(Bitmap, new Rectangle(0, 0, Bitmap.Width, Bitmap.Height));
                for (int y = 0; y < bmp32.Height; y++)
                    for (int x = 0; x < bmp32.Width; x++)
                        b[x, y] = Color64.FromColor32(bmp32.GetPixel(x, y));
            }
            ImageContext ic = new ImageContext(new ImageInfo(Bitmap.Size, Bitmap.PixelFormat, Resolution), new SourceInfo());
            CopyFrom(b, ic);
        }
    }
}
