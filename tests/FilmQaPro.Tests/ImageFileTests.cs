/*
 * Tests cropping a BitmapManagedAtala and registering the TIFF and PNG file handlers ahead of the
 * others. The crop test checks the result's type, size, a moved pixel and its name; the handler
 * test checks the bitmap path manager's extensions, the lookup of ".tiff", that a written file's
 * name becomes the bitmap name, and the save-dialog filter. The default handler types are restored
 * in finally, so later tests see the usual list.
 */
using System.Drawing;
using Basics;
using BasicsWinCtrl;
using Xunit;

namespace FilmQaPro.Tests
{
    public class ImageFileTests
    {
        [Fact]
        public void Crop_OfTheProgramsBitmapType_GivesTheRegionAsABitmapOfThatType()
        {
            BitmapManaged bm = new BitmapManagedAtala(new Size(4, 3), new PointF(72, 72)) { Name = "film" };
            IBitmap64 b = bm.Bitmap64;
            b[2, 1] = Color64.FromArgb(Color64.ColorChannelMax, 1234, 40000, 7);
            bm.Bitmap64 = b;

            // The 2x2 region starting at (1,1) covers columns 1 and 2 and rows 1 and 2, so pixel
            // (2,1) lands at (1,0).
            BitmapManaged c = bm.Crop(new Rectangle(1, 1, 2, 2));

            Assert.IsType<BitmapManagedAtala>(c);
            Assert.Equal(new Size(2, 2), c.Size);
            Assert.Equal(40000, c.Bitmap64[1, 0].G);
            Assert.Equal("film W=2 H=2", c.Name);
        }

        [Fact]
        public void FilmFormats_RegisteredAsMainDoes_ReachTheBitmapPathManagerAndTheFiltersAndNameTheFilm()
        {
            try
            {
                // Inserting at index 0 puts TIFF first, which makes ".tif" the path manager's main
                // extension.
                BitmapManagedFileHandlerColl.HandlerTypes_Insert(0, typeof(BitmapManagedFileHandlerTif), typeof(BitmapManagedFileHandlerPng));
                IPathManager pm = FileDialogs.PathManagerBitmap;
                Assert.Equal(".tif", pm.Ext);
                Assert.True(pm.ExtAlternative.IndexOf(".png") >= 0);
                var tif = BitmapManagedFileHandlerColl.FileExtensionToFileHandler(".tiff", true, false);
                Assert.IsType<BitmapManagedFileHandlerTif>(tif);
                string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "film 7.tif");
                tif.Writer(new BitmapManagedAtala(new Size(3, 2), new PointF(72, 72)), file);
                // The bitmap is named after the file, without its extension.
                Assert.Equal("film 7", tif.Reader(file).Name);
                string filter = FileDialogs.BitmapFileSaveDialog.Filter;
                Assert.Contains("|*.tif|", filter);
                Assert.Contains("|*.png|", filter);
                Assert.Contains("|*.bmp|", filter);
            }
            finally { BitmapManagedFileHandlerColl.HandlerTypes = BitmapManagedFileHandlerColl.HandlerTypesDefault; }
        }
    }
}
