using System;
using System.Drawing;
using System.IO;

using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.Memory;

namespace BasicsWinCtrl
{
    /// <summary>
    /// The BitmapManaged whose image files are read and written by the Atalasoft imaging library:
    /// TIFF and PNG at 8 and 16 bits per channel (gray, 48-bit RGB, 64-bit ARGB), which
    /// System.Drawing cannot do for 16 bits per channel. The library image's scanlines are taken
    /// through the BitmapRow*Atala rows into the 16-bit-per-channel pixels of BitmapManaged.
    /// </summary>
    public class BitmapManagedAtala : BitmapManaged
    {
        public BitmapManagedAtala()
        { }

        public BitmapManagedAtala(IBitmap64 Bitmap64, ImageContext ImageContext)
            : base(Bitmap64, ImageContext)
        { }

        public BitmapManagedAtala(Size Size, PointF Resolution)
            : base(Size, Resolution)
        { }

        /// <summary>
        /// Reads the first image of the file FileName (TIFF, PNG, or any format a decoder is
        /// registered for); the image is named after the file without extension.
        /// </summary>
        public BitmapManagedAtala(string FileName, string Origin)
        {
            using (AtalaImage AtalaImage = new AtalaImage(FileName))
                AssignFromAtalaImage(AtalaImage);
            this.Origin = Origin;
            Name = Path.GetFileNameWithoutExtension(FileName);
            Uri = new Uri(Path.GetFullPath(FileName));
        }

        /// <summary>
        /// Takes over the pixels and resolution of an image of the library (e.g. a frame of an
        /// ImageCollection).
        /// </summary>
        public BitmapManagedAtala(AtalaImage AtalaImage)
        {
            AssignFromAtalaImage(AtalaImage);
        }

        /// <summary>
        /// Dots per inch of the library resolution.
        /// </summary>
        private static PointF ResolutionDpi(Dpi Dpi)
        {
            double Factor;
            switch (Dpi.Units)
            {
                case ResolutionUnit.DotsPerCentimeter: Factor = 2.54; break;
                case ResolutionUnit.PixelsPerMeter: Factor = 0.0254; break;
                default: Factor = 1.0; break;
            }
            return new PointF((float)(Dpi.X * Factor), (float)(Dpi.Y * Factor));
        }

        private void AssignFromAtalaImage(AtalaImage AtalaImage)
        {
            Size Size = AtalaImage.Size;
            PointF Resolution = ResolutionDpi(AtalaImage.Resolution);
            Bitmap48bppRGB b = new Bitmap48bppRGB(Size, Resolution);
            for (int y = 0; y < Size.Height; y++)
            {
                // One accessor a row: disposing a 48 or 64 bpp row disposes its accessor.
                using (PixelAccessor PixelAccessor = AtalaImage.PixelMemory.AcquirePixelAccessor())
                {
                    switch (AtalaImage.PixelFormat)
                    {
                        case Atalasoft.Imaging.PixelFormat.Pixel16bppGrayscale:
                            using (BitmapRow16bppGrayAtala Row = new BitmapRow16bppGrayAtala(PixelAccessor, y))
                                for (int x = 0; x < Size.Width; x++)
                                {
                                    int Gray = Row.GetPixel(x);
                                    b[x, y] = Color64.FromArgb(Gray, Gray, Gray);
                                }
                            break;
                        case Atalasoft.Imaging.PixelFormat.Pixel48bppBgr:
                            using (BitmapRow48bppRGBAtala Row = new BitmapRow48bppRGBAtala(PixelAccessor, y))
                                for (int x = 0; x < Size.Width; x++)
                                {
                                    Color64 Color64 = Row.GetPixel(x);
                                    Color64.A = Color64.ColorChannelMax;
                                    b[x, y] = Color64;
                                }
                            break;
                        case Atalasoft.Imaging.PixelFormat.Pixel64bppBgra:
                            using (BitmapRow64bppARGBAtala Row = new BitmapRow64bppARGBAtala(PixelAccessor, y))
                                for (int x = 0; x < Size.Width; x++) b[x, y] = Row.GetPixel(x);
                            break;
                        case Atalasoft.Imaging.PixelFormat.Pixel8bppIndexed:
                            {
                                // 8 bits gray, spread over the 16-bit range (255 becomes 65535).
                                byte[] Bytes = PixelAccessor.AcquireScanline(y);
                                for (int x = 0; x < Size.Width; x++) b[x, y] = Color64.FromArgb(Bytes[x] * 257, Bytes[x] * 257, Bytes[x] * 257);
                                PixelAccessor.ReleaseScanline();
                            }
                            break;
                        case Atalasoft.Imaging.PixelFormat.Pixel24bppBgr:
                            {
                                byte[] Bytes = PixelAccessor.AcquireScanline(y);
                                for (int x = 0; x < Size.Width; x++) b[x, y] = Color64.FromArgb(Bytes[3 * x + 2] * 257, Bytes[3 * x + 1] * 257, Bytes[3 * x] * 257);
                                PixelAccessor.ReleaseScanline();
                            }
                            break;
                        default:
                            throw new Exception("BitmapManagedAtala: Unhandled pixel format = " + AtalaImage.PixelFormat.ToString());
                    }
                }
            }
            ImageContext ImageContext = new ImageContext(new ImageInfo(Size, AtalaImage.PixelFormat.ToPixelFormat(), Resolution), new SourceInfo());
            CopyFrom(b, ImageContext);
        }

        /// <summary>
        /// A library image of the pixels: 16-bit gray or 64-bit ARGB where the image info says so,
        /// else 48-bit RGB.
        /// </summary>
        private AtalaImage ToAtalaImage()
        {
            Size Size = this.Size;
            Atalasoft.Imaging.PixelFormat PixelFormat;
            switch (ImageContext.ImageInfo.PixelFormat)
            {
                case System.Drawing.Imaging.PixelFormat.Format16bppGrayScale: PixelFormat = Atalasoft.Imaging.PixelFormat.Pixel16bppGrayscale; break;
                case System.Drawing.Imaging.PixelFormat.Format64bppArgb: PixelFormat = Atalasoft.Imaging.PixelFormat.Pixel64bppBgra; break;
                default: PixelFormat = Atalasoft.Imaging.PixelFormat.Pixel48bppBgr; break;
            }
            AtalaImage AtalaImage = new AtalaImage(Size.Width, Size.Height, PixelFormat);
            AtalaImage.Resolution = new Dpi(Resolution.X, Resolution.Y, ResolutionUnit.DotsPerInch);
            for (int y = 0; y < Size.Height; y++)
            {
                using (PixelAccessor PixelAccessor = AtalaImage.PixelMemory.AcquirePixelAccessor())
                {
                    // Disposing a row writes it back into the library image.
                    switch (PixelFormat)
                    {
                        case Atalasoft.Imaging.PixelFormat.Pixel16bppGrayscale:
                            using (BitmapRow16bppGrayAtala Row = new BitmapRow16bppGrayAtala(PixelAccessor, y))
                                for (int x = 0; x < Size.Width; x++) Row.SetPixel(x, (ushort)Bitmap64[x, y].Get(ColorChannel.Gray));
                            break;
                        case Atalasoft.Imaging.PixelFormat.Pixel64bppBgra:
                            using (BitmapRow64bppARGBAtala Row = new BitmapRow64bppARGBAtala(PixelAccessor, y))
                                for (int x = 0; x < Size.Width; x++) Row.SetPixel(x, Bitmap64[x, y]);
                            break;
                        default:
                            using (BitmapRow48bppRGBAtala Row = new BitmapRow48bppRGBAtala(PixelAccessor, y))
                                for (int x = 0; x < Size.Width; x++) Row.SetPixel(x, Bitmap64[x, y]);
                            break;
                    }
                }
            }
            return AtalaImage;
        }

        /// <summary>
        /// Writes TIFF (".tif", ".tiff") and PNG (".png") through the library; other extensions
        /// through the file handler registered for them.
        /// </summary>
        public override void BitmapToFile(string FileName)
        {
            ImageEncoder Encoder;
            switch (Path.GetExtension(FileName).ToLower())
            {
                case ".tif":
                case ".tiff": Encoder = new TiffEncoder(); break;
                case ".png": Encoder = new PngEncoder(); break;
                default: base.BitmapToFile(FileName); return;
            }
            using (AtalaImage AtalaImage = ToAtalaImage())
                AtalaImage.Save(FileName, Encoder);
        }
    }
}
