using System;
using System.IO;
using BasicsWinCtrl;
using Xunit;

namespace FilmQaPro.Tests
{
    /// <summary>
    /// Part 002: 48-bit RGB TIFF files through BitmapManagedFileHandlerTif into BitmapManagedAtala
    /// and back. (TwainAtala and DicomOpenDicom stand behind the licence check: Basics.Unit, which
    /// the TWAIN frame conversion and BaseControl use, and DicomOpenDicom's constructor validate it.)
    /// </summary>
    public class AtalaDicomTests
    {
        const int W = 3, H = 2;

        /// <summary>R, G, B (16 bits each) written at pixel (x, y); both bytes of each sample differ.</summary>
        static ushort[] Pixel(int x, int y)
        {
            return new[] { (ushort)(0x1234 + 0x0101 * x + 0x1000 * y), (ushort)(0xFEDC - 0x0203 * x - 0x2000 * y), (ushort)(0x00FF + 0x3100 * x + 0x0011 * y) };
        }

        /// <summary>An uncompressed little endian TIFF, RGB, 16 bits a sample, Dpi dots per inch.</summary>
        static byte[] Tiff48(int Dpi)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write((byte)'I'); w.Write((byte)'I'); w.Write((ushort)42); w.Write(8u);
            const int Entries = 13, Extra = 8 + 2 + Entries * 12 + 4;
            int Bps = Extra, XRes = Extra + 6, YRes = XRes + 8, Data = YRes + 8;
            Action<ushort, ushort, uint, uint> Entry = (tag, type, count, value) => { w.Write(tag); w.Write(type); w.Write(count); w.Write(value); };
            w.Write((ushort)Entries);
            Entry(256, 3, 1, W);                // width
            Entry(257, 3, 1, H);                // height
            Entry(258, 3, 3, (uint)Bps);        // bits per sample
            Entry(259, 3, 1, 1);                // no compression
            Entry(262, 3, 1, 2);                // RGB
            Entry(273, 4, 1, (uint)Data);       // strip offset
            Entry(277, 3, 1, 3);                // samples per pixel
            Entry(278, 3, 1, H);                // rows per strip
            Entry(279, 4, 1, W * H * 6);        // strip bytes
            Entry(282, 5, 1, (uint)XRes);
            Entry(283, 5, 1, (uint)YRes);
            Entry(284, 3, 1, 1);                // contiguous samples
            Entry(296, 3, 1, 2);                // inch
            w.Write(0u);
            w.Write((ushort)16); w.Write((ushort)16); w.Write((ushort)16);
            w.Write((uint)Dpi); w.Write(1u);
            w.Write((uint)Dpi); w.Write(1u);
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W; x++)
                    foreach (ushort v in Pixel(x, y)) w.Write(v);
            w.Flush();
            return ms.ToArray();
        }

        static void AssertPixels(BitmapManaged bm)
        {
            Assert.NotNull(bm);
            Assert.Equal(new System.Drawing.Size(W, H), bm.Size);
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W; x++)
                {
                    Color64 c = bm.Bitmap64[x, y];
                    Assert.Equal(Pixel(x, y), new[] { c.R, c.G, c.B });
                }
        }

        [Fact]
        public void Tif48bppRgb_ReadIntoBitmapManagedAtala_GivesThePixelsWritten_AndIsWrittenBackEqual()
        {
            string dir = Path.Combine(Path.GetTempPath(), "AtalaDicomTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, "rgb48.tif"), Tiff48(150));
            Type TypeDefault = BitmapManaged.TypeDefault;
            BitmapManaged.TypeDefault = typeof(BitmapManagedAtala);
            try
            {
                var fh = new BitmapManagedFileHandlerTif();
                BitmapManaged bm = fh.Read(Path.Combine(dir, "rgb48.tif"));
                Assert.IsType<BitmapManagedAtala>(bm);
                AssertPixels(bm);
                Assert.Equal(150f, bm.Resolution.X, 3);

                string back = Path.Combine(dir, "back.tif");
                fh.Write(bm, back);
                BitmapManaged bmBack = fh.Read(back);
                AssertPixels(bmBack);
                Assert.Equal(150f, bmBack.Resolution.Y, 3);
            }
            finally
            {
                BitmapManaged.TypeDefault = TypeDefault;
                Directory.Delete(dir, true);
            }
        }
    }
}
