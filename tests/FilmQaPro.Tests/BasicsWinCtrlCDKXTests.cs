using System.Drawing;
using BasicsWinCtrl;
using Xunit;

namespace FilmQaPro.Tests
{
    /// <summary>
    /// Selectors of 003 (cluster D) as the image tools use them: the pixel statistics inside a region
    /// selector and the profile along a path selector.
    /// </summary>
    public class BasicsWinCtrlCDKXTests
    {
        /// <summary>8 x 8 image: red rises by 1000 per column, green by 1000 per row, blue is 500.</summary>
        static BitmapManaged Ramp()
        {
            BitmapManaged bm = BitmapManaged.New(new Size(8, 8), new PointF(72, 72));
            IBitmap64 b = bm.Bitmap64;
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 8; x++)
                    b[x, y] = Color64.FromArgb(1000 * x, 1000 * y, 500);
            bm.Bitmap64 = b;
            return bm;
        }

        static double[] Stat(BitmapManagedTool_PixelStatistics t, RectangleF frame, BitmapRegionSelector.Shapes shape)
        {
            return t.Statistics(new BitmapRegionSelector { Frame = frame, Shape = shape });
        }

        [Fact]
        public void RegionSelector_StatisticsOverKnownRectangle_TakeItsPixelsOnly()
        {
            var t = new BitmapManagedTool_PixelStatistics { BitmapManaged = Ramp() };
            double[] r = Stat(t, new RectangleF(2, 1, 3, 3), BitmapRegionSelector.Shapes.Rectangle);
            // Columns 2..4 and rows 1..3: 9 pixels; on a linear ramp the mean is the middle pixel,
            // min and max are the edge columns (rows).
            double[] mid = Stat(t, new RectangleF(3, 2, 1, 1), BitmapRegionSelector.Shapes.Rectangle);
            double[] left = Stat(t, new RectangleF(2, 1, 1, 1), BitmapRegionSelector.Shapes.Rectangle);
            double[] right = Stat(t, new RectangleF(4, 3, 1, 1), BitmapRegionSelector.Shapes.Rectangle);
            int R_ave = (int)BitmapManagedTool_PixelStatistics.DataGridRowContent.R_ave;
            int R_min = (int)BitmapManagedTool_PixelStatistics.DataGridRowContent.R_min;
            int R_max = (int)BitmapManagedTool_PixelStatistics.DataGridRowContent.R_max;
            int G_ave = (int)BitmapManagedTool_PixelStatistics.DataGridRowContent.G_ave;
            int B_std = (int)BitmapManagedTool_PixelStatistics.DataGridRowContent.B_stddev;
            int N = (int)BitmapManagedTool_PixelStatistics.DataGridRowContent.pixels;
            Assert.Equal(9, r[N]);
            Assert.Equal(mid[R_ave], r[R_ave], 6);
            Assert.Equal(mid[G_ave], r[G_ave], 6);
            Assert.Equal(left[R_ave], r[R_min], 6);
            Assert.Equal(right[R_ave], r[R_max], 6);
            Assert.True(r[R_max] > r[R_min]);
            Assert.Equal(0, r[B_std], 6);
        }

        [Fact]
        public void RegionSelector_EllipseInRectangle_LeavesTheCornerPixelsOut()
        {
            var t = new BitmapManagedTool_PixelStatistics { BitmapManaged = Ramp() };
            int N = (int)BitmapManagedTool_PixelStatistics.DataGridRowContent.pixels;
            // 5 x 5 circle: the four corner pixel centres lie 2.83 from the centre, outside radius 2.5.
            Assert.Equal(21, Stat(t, new RectangleF(1, 1, 5, 5), BitmapRegionSelector.Shapes.Ellipse)[N]);
            // A frame reaching over the image edge is cut to the image: columns 6, 7 and rows 0, 1.
            Assert.Equal(4, Stat(t, new RectangleF(6, -2, 5, 4), BitmapRegionSelector.Shapes.Rectangle)[N]);
        }

        [Fact]
        public void Rotate180_OfAnEllipseSelection_TurnsItsPixelsAndKeepsTheCorners()
        {
            BitmapManaged bm = Ramp();
            var sel = new BitmapRegionSelector { Frame = new RectangleF(1, 1, 5, 5), Shape = BitmapRegionSelector.Shapes.Ellipse };
            Assert.True(RotateFlipModifications.Rotate180.Apply(bm, sel));
            // (2, 3) lies in the ellipse and takes the pixel mirrored through the centre, (4, 3);
            // the corner (1, 1) lies outside it and keeps its own.
            Assert.Equal(4000, bm.Bitmap64[2, 3].R);
            Assert.Equal(3000, bm.Bitmap64[2, 3].G);
            Assert.Equal(1000, bm.Bitmap64[1, 1].R);
            Assert.Equal(1000, bm.Bitmap64[1, 1].G);
        }

        [Fact]
        public void PathSelector_ProfileAlongKnownLine_FollowsTheRamp()
        {
            var ps = new BitmapPathSelector { Shape = BitmapPathSelector.Shapes.Line };
            ps.Path = new PolygonF(new PointF(1, 2), new PointF(6, 2));
            double[] d;
            PointF[] s = BitmapPathProfileWinCtrl.PathSamples(ps.Path.Points, out d);
            double[] p = BitmapPathProfileWinCtrl.Profile(Ramp().Bitmap64, s, new BitmapColorTranslationFromColorChannel(ColorChannel.R));
            // One sample per pixel of length, both ends included.
            Assert.Equal(new double[] { 0, 1, 2, 3, 4, 5 }, d);
            Assert.Equal(new double[] { 1000, 2000, 3000, 4000, 5000, 6000 }, p);

            // Between pixel centres the profile interpolates: the path lies half a pixel off the grid.
            ps.Path = new PolygonF(new PointF(1.5f, 2), new PointF(3.5f, 2));
            s = BitmapPathProfileWinCtrl.PathSamples(ps.Path.Points, out d);
            p = BitmapPathProfileWinCtrl.Profile(Ramp().Bitmap64, s, new BitmapColorTranslationFromColorChannel(ColorChannel.R));
            Assert.Equal(new double[] { 1500, 2500, 3500 }, p);
        }

        [Fact]
        public void ValueRepresentation_OfPixelData_HasANameAndADescription()
        {
            string vr = DicomTags.Tag("Pixel Data").VR;
            Assert.False(string.IsNullOrEmpty(DicomTags.ValueRepresentationName(vr)));
            Assert.False(string.IsNullOrEmpty(DicomTags.ValueRepresentationDescription(vr)));
        }
    }
}
