/*
 * Tests for imaging, geometry and serialization code, each independent of the others. The shared
 * helper Image48 builds a small 16-bit fixture whose known channel values the round-trip,
 * channel-extraction and colour-range tests check against. Tests that touch disk write under the
 * temp path with a GUID in the name and delete the file or folder in finally, so runs do not
 * collide or leave files behind.
 */
using System;
using System.Drawing;
using System.IO;
using Basics;
using BasicsWinCtrl;
using Xunit;

namespace FilmQaPro.Tests
{
    public class BasicsWinCtrlABTests
    {
        /// <summary>
        /// A 3 x 2 image whose 16-bit channels are no multiples of 257, so an 8-bit detour would
        /// show.
        /// </summary>
        static BitmapManaged Image48()
        {
            BitmapManaged bm = BitmapManaged.New(new Size(3, 2), new PointF(150f, 75f));
            IBitmap64 b = bm.Bitmap64;
            // Channel values follow the formulas: at (2,1) R = 2007, G = 20000 + 301 = 20301 and B
            // = 65535 - 1234 * 3 = 61833. The other tests rely on these exact numbers.
            for (int y = 0; y < 2; y++)
                for (int x = 0; x < 3; x++)
                    b[x, y] = Color64.FromArgb(Color64.ColorChannelMax, 1000 * x + 7, 20000 + 301 * y, 65535 - 1234 * (x + y));
            // Assigning b back hands the edited pixels to bm, and the tests then read them through
            // bm.Bitmap64.
            bm.Bitmap64 = b;
            bm.Name = "img48";
            return bm;
        }

        [Fact]
        public void Image48_FileWrittenAndReadBack_KeepsPixelsResolutionAndValueRange()
        {
            // A fresh folder per run lets finally remove everything the handler wrote with one
            // recursive delete.
            string dir = Path.Combine(Path.GetTempPath(), "ABTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                BitmapManaged bm = Image48();
                bm.ImageContext.ImageInfo.RangeSetRGB(0.5, 4.0);
                string f = Path.Combine(dir, "img48.BmpMng");
                // The handler is chosen by the ".BmpMng" extension alone, and the NotNull check
                // fails the test if none is registered for it.
                IFileHandler<BitmapManaged> fh = BitmapManagedFileHandlerColl.FileExtensionToFileHandler(Path.GetExtension(f), true, true);
                Assert.NotNull(fh);
                fh.Writer(bm, f);
                BitmapManaged back = fh.Reader(f);

                Assert.NotNull(back);
                Assert.Equal(bm.Size, back.Size);
                Assert.Equal(bm.Resolution, back.Resolution);
                for (int y = 0; y < 2; y++)
                    for (int x = 0; x < 3; x++)
                    {
                        // Channels are compared at full 16-bit precision, so any rounding to 8
                        // bits in the writer or reader would break these asserts.
                        Assert.Equal(bm.Bitmap64[x, y].R, back.Bitmap64[x, y].R);
                        Assert.Equal(bm.Bitmap64[x, y].G, back.Bitmap64[x, y].G);
                        Assert.Equal(bm.Bitmap64[x, y].B, back.Bitmap64[x, y].B);
                    }
                Assert.Equal(4.0, back.ImageContext.ImageInfo.Range[ColorChannel.G].Max);
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void IconFileHandler_WritesAnIconFile_ThatReadsBackAsAnIcon()
        {
            string f = Path.Combine(Path.GetTempPath(), "ABTests_" + Guid.NewGuid().ToString("N") + ".ico");
            try
            {
                Bitmap b = new Bitmap(16, 16);
                for (int y = 0; y < 16; y++)
                    for (int x = 0; x < 16; x++)
                        b.SetPixel(x, y, Color.FromArgb(255, 16 * x, 16 * y, 100));
                // The file is first opened with System.Drawing.Icon, so a standard reader must
                // accept it, and then read back through the handler.
                new BitmapFileHandlerIcon().Write(b, f);

                using (Icon icon = new Icon(f))
                    Assert.Equal(new Size(16, 16), icon.Size);
                Bitmap back = new BitmapFileHandlerIcon().Read(f);
                // Pixel (5,7) was written as (16 * 5, 16 * 7, 100) = (80, 112, 100), and the
                // comparison is exact on ARGB.
                Assert.Equal(Color.FromArgb(255, 80, 112, 100).ToArgb(), back.GetPixel(5, 7).ToArgb());
            }
            finally { File.Delete(f); }
        }

        [Fact]
        public void BmpHandler_WritesAnImageMadeInMemory_AsBmp()
        {
            string f = Path.Combine(Path.GetTempPath(), "ABTests_" + Guid.NewGuid().ToString("N") + ".bmp");
            try
            {
                new BitmapManagedFileHandlerBmp().Write(Image48(), f);
                // Only the first two bytes are checked: a BMP file starts with the ASCII signature
                // "BM".
                byte[] head = File.ReadAllBytes(f);
                Assert.Equal((byte)'B', head[0]);
                Assert.Equal((byte)'M', head[1]);
            }
            finally { File.Delete(f); }
        }

        [Fact]
        public void SensitivityBatchMode_DisplayName_OfABlockWithoutComparisonMap_IsTheGenericLabel()
        {
            var blocks = new[] { new BitmapManagedComparerSensitivityDataBlock() };
            Assert.Equal("Comparison map parameters", BitmapManagedComparerSensitivityBatchModes.BitmapComparerMappingParameter.DisplayName(blocks));
        }

        [Fact]
        public void BitmapChannel_PutsTheChannelIntoRGB_WithItsRangeAndName()
        {
            BitmapManaged bm = Image48();
            bm.ImageContext.ImageInfo.Range[ColorChannel.G] = new RangeScalar(2, 3);
            bm.ImageContext.ImageInfo.Name[ColorChannel.G] = "dose";

            // At (2,1) the G value 20301 must appear in all of R, G and B; G's range maximum 3 and
            // name "dose" must carry over to the other channels.
            BitmapManaged g = bm.BitmapChannel(ColorChannel.G);

            Assert.Equal(bm.Size, g.Size);
            Color64 c = g.Bitmap64[2, 1];
            Assert.Equal(20301, c.R);
            Assert.Equal(20301, c.G);
            Assert.Equal(20301, c.B);
            Assert.Equal(3.0, g.ImageContext.ImageInfo.Range[ColorChannel.R].Max);
            Assert.Equal("dose", g.ImageContext.ImageInfo.Name[ColorChannel.B]);
            // The source keeps its own ranges.
            Assert.Equal(1.0, bm.ImageContext.ImageInfo.Range[ColorChannel.R].Max);
        }

        [Fact]
        public void ArcF_LeastSquareFitOfPointsOnACircle_GivesItsRadius()
        {
            // Eight points on the circle of radius 5 around (10, 20).
            PointF[] pt = new PointF[8];
            // The eight points are 45 degrees apart; centre and radius are compared to three
            // decimal places.
            for (int i = 0; i < 8; i++)
                pt[i] = new PointF(10f + 5f * (float)Math.Cos(i * Math.PI / 4), 20f + 5f * (float)Math.Sin(i * Math.PI / 4));
            ArcF arc = new ArcF();
            arc.AssignLeastSquare(pt);
            Assert.Equal(10f, arc.MiddleCenter.X, 3);
            Assert.Equal(20f, arc.MiddleCenter.Y, 3);
            Assert.Equal(5f, arc.Radius, 3);
        }

        [Fact]
        public void AutoSearchChart_FailedPixels_ChartsTheFailedPixels()
        {
            Assert.Equal(BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailedPixels,
                BitmapManagedComparerAutoSearchWinCtrl.ChartFunctions.FailedPixels.ToFunctionType(BitmapManagedComparerAutoSearchWinCtrl.AutoSearchTargetValues.PassingRate));
        }

        [Fact]
        public void ColorRange_OfTheImage_IsThePerChannelMinMaxAsFractions()
        {
            // Each range is a fraction of ColorChannelMax. R runs from 7 at x = 0 to 2007 at x =
            // 2, G from 20000 at y = 0 to 20301 at y = 1, and B from 65535 - 3702 = 61833 at x + y
            // = 3 up to 65535, which gives 1.0.
            ColorRange cr = Image48().ColorRange;
            double f = 1.0 / Color64.ColorChannelMax;
            Assert.Equal(7 * f, cr.RangeR.Min, 9);
            Assert.Equal(2007 * f, cr.RangeR.Max, 9);
            Assert.Equal(20000 * f, cr.RangeG.Min, 9);
            Assert.Equal(20301 * f, cr.RangeG.Max, 9);
            Assert.Equal((65535 - 1234 * 3) * f, cr.RangeB.Min, 9);
            Assert.Equal(1.0, cr.RangeB.Max, 9);
            Assert.False(cr.IsFullRange);
            Assert.True(ColorRange.FullRange.IsFullRange);
        }

        [Fact]
        public void Interpolation_BiLinearAndBiCubic_InterpolateTheAlpha()
        {
            // 6 x 6, opaque in columns 0 to 2 and transparent from column 3 on.
            IBitmapF b = new BitmapFloatARGB(new Size(6, 6), new PointF(72, 72));
            for (int y = 0; y < 6; y++)
                for (int x = 0; x < 6; x++)
                    b[x, y] = ColorF.FromArgb(x < 3 ? 1f : 0f, 0.5f, 0.5f, 0.5f);
            // x = 2.5 lies halfway between column 2 with alpha 1 and column 3 with alpha 0, so
            // both modes must give alpha 0.5 within four decimals.
            PointF half = new PointF(2.5f, 2f);
            Assert.Equal(0.5f, BitmapInterpolationMode.BiLinear.ToMethodF()(b, half, null).A, 4);
            Assert.Equal(0.5f, BitmapInterpolationMode.BiCubic.ToMethodF()(b, half, null).A, 4);
        }

        [Fact]
        public void BitmapF_ToAndFrom16Bit_TruncatesOutOfRangeValues()
        {
            BitmapManaged bm = BitmapManaged.New(new Size(2, 1), new PointF(72, 72));
            BitmapFloatARGB bf = new BitmapFloatARGB(new Size(2, 1), new PointF(72, 72));
            // The asserts expect 0.5 to become 32768, -0.2 to clamp to 0 and 1.7 to clamp to 65535
            // when read as 16-bit.
            bf[0, 0] = ColorF.FromArgb(1f, 0.5f, -0.2f, 1.7f);
            bf[1, 0] = ColorF.FromArgb(1f, 0f, 1f, 0.25f);
            bm.BitmapF = bf;
            Assert.Equal(32768, bm.Bitmap64[0, 0].R);
            Assert.Equal(0, bm.Bitmap64[0, 0].G);
            Assert.Equal(65535, bm.Bitmap64[0, 0].B);
            ColorF back = bm.BitmapF[1, 0];
            // 0.25 must survive the trip through 16 bits to within four decimals.
            Assert.Equal(0.25f, back.B, 4);
        }

        [Fact]
        public void RotateFlip_ByAQuarterTurn_SwapsTheIsoCrossXAndYDirections_AndKeepsZ()
        {
            // A quarter turn swaps the X and Y cross directions, while Z stays the same under a
            // 270-degree turn.
            Assert.Equal(BitmapPointSelector.PointTypes.IsoCrossX, BitmapPointSelector.PointTypes.IsoCrossY.RotateFlip(RotateFlipType.Rotate90FlipNone));
            Assert.Equal(BitmapPointSelector.PointTypes.IsoCrossY, BitmapPointSelector.PointTypes.IsoCrossX.RotateFlip(RotateFlipType.Rotate90FlipNone));
            Assert.Equal(BitmapPointSelector.PointTypes.IsoCrossZ, BitmapPointSelector.PointTypes.IsoCrossZ.RotateFlip(RotateFlipType.Rotate270FlipNone));
        }

        [Fact]
        public void IsMultiLine_HoldsForTheMultiLine_NotForTheEllipse()
        {
            Assert.True(BitmapPathSelector.Shapes.MultiLine.IsMultiLine());
            Assert.False(BitmapPathSelector.Shapes.Elliptical.IsMultiLine());
        }

        [Fact]
        public void GaussianNoise_SerializedAndRead_KeepsTheChannelSynchronization()
        {
            // By the asserts, the second constructor argument reads back as StandardDeviation and
            // the third as SynchronizeChannels.
            var map = new BitmapColorMapGaussianNoise(0f, 0.02f, true);
            var back = (BitmapColorMapGaussianNoise)RecurSerializable.DeserializeFromMem(RecurSerializable.SerializeToMem(map));
            Assert.True(back.SynchronizeChannels);
            Assert.Equal(0.02f, back.StandardDeviation);
        }

        [Fact]
        public void AutoFitMode_OfAClientWithoutParentUserControl_IsSet_WithoutFitting()
        {
            // A bare Control serves as the client, and setting the mode must store Width without
            // throwing.
            var tool = new BitmapManagedTool_StretchFactor();
            tool.ClientControl = new System.Windows.Forms.Control();
            tool.AutoFitMode = BitmapManagedTool_AutoFitModes.Width;
            Assert.Equal(BitmapManagedTool_AutoFitModes.Width, tool.AutoFitMode);
        }
    }
}
