using System;
using System.Drawing;
using Basics;
using BasicsWinCtrl;
using Xunit;

namespace FilmQaPro.Tests
{
    /// <summary>
    /// Comparers (cluster G) and image tools (cluster H) of 003, on small dose maps and images
    /// whose results are worked out by hand. The comparers whose distance goes through
    /// Basics.Unit are parked in BasicsWinCtrlGHUnitTests.cs.pending (licence check).
    /// </summary>
    public class BasicsWinCtrlGHTests
    {
        // 1 pixel = 1 mm: 25.4 dots per inch.
        static readonly PointF Dpi = new PointF(25.4f, 25.4f);

        static IBitmapF Uniform(int w, int h, float v)
        {
            IBitmapF b = new BitmapFloatARGB(new Size(w, h), Dpi);
            for (int x = 0; x < w; x++) for (int y = 0; y < h; y++) b[x, y] = ColorF.FromArgb(1f, v, v, v);
            return b;
        }

        static void Set(IBitmapF b, float v, params Point[] ps)
        {
            foreach (Point p in ps) b[p.X, p.Y] = ColorF.FromArgb(1f, v, v, v);
        }

        [Fact]
        public void Difference_FailsTheRowThatDeviatesMoreThanTheTolerance()
        {
            // 5 of 25 pixels differ by 0.1 > 3 % of the reference value 1: passing rate 20/25.
            IBitmapF client = Uniform(5, 5, 0.5f);
            for (int x = 0; x < 5; x++) Set(client, 0.6f, new Point(x, 4));
            var m = new BitmapComparerMapping_Delta();
            var p = (BitmapComparerParameterAbsolute)m.Parameter;
            p.Tolerance = 0.03; p.ToleranceMode = BitmapComparerToleranceModes.RelativeToUserDefined; p.ToleranceReference = 1.0;
            BitmapComparerData d = m.Map(Uniform(5, 5, 0.5f), null, client, null, null, null);
            Assert.Equal(0.8, d.PassingRateR, 6);
            // Client above reference counts as a negative failure.
            Assert.Equal(0.2, d.FailingRateNegR, 6);
        }

        [Fact]
        public void Difference_AgainstAZeroReference_FailsTheDeviatingPixels()
        {
            // Reference 0 everywhere, client 0.5 in one row: 0.5 / 1 > 3 % fails 5 of 25 pixels.
            IBitmapF client = Uniform(5, 5, 0f);
            for (int x = 0; x < 5; x++) Set(client, 0.5f, new Point(x, 4));
            var m = new BitmapComparerMapping_Delta();
            var p = (BitmapComparerParameterAbsolute)m.Parameter;
            p.Tolerance = 0.03; p.ToleranceMode = BitmapComparerToleranceModes.RelativeToUserDefined; p.ToleranceReference = 1.0;
            BitmapComparerData d = m.Map(Uniform(5, 5, 0f), null, client, null, null, null);
            Assert.Equal(0.8, d.PassingRateR, 6);
            Assert.Equal(0.2, d.FailingRateNegR, 6);
        }

        [Fact]
        public void Profiler_SamplesARampLinearly()
        {
            // Ramp value x / 10 along x; the profile from (0,1) to (4,1) is 0, 0.1, ..., 0.4.
            IBitmapF b = new BitmapFloatARGB(new Size(5, 3), Dpi);
            for (int x = 0; x < 5; x++) for (int y = 0; y < 3; y++) b[x, y] = ColorF.FromArgb(1f, x / 10f, 0f, 0f);
            PointF[] p = BitmapManagedTool_Profiler.Profile(b, new PointF(0, 1), new PointF(4, 1), ColorChannel.R, null);
            Assert.Equal(5, p.Length);
            for (int k = 0; k < 5; k++) { Assert.Equal(k, p[k].X, 5); Assert.Equal(k / 10.0, p[k].Y, 5); }
            // Half way between pixels the value is interpolated.
            Assert.Equal(0.15, BitmapManagedTool_Profiler.Profile(b, new PointF(1.5f, 1), new PointF(1.5f, 2), ColorChannel.R, null)[0].Y, 5);
        }

        [Fact]
        public void IsoLine_OfARampIsAVerticalLineAtTheLevel()
        {
            double[,] v = new double[5, 4];
            for (int x = 0; x < 5; x++) for (int y = 0; y < 4; y++) v[x, y] = x;
            PointF[][] seg = BitmapContour2DWinCtrl.IsoLine(v, 2.5);
            Assert.Equal(3, seg.Length);
            foreach (PointF[] s in seg) { Assert.Equal(2.5f, s[0].X, 4); Assert.Equal(2.5f, s[1].X, 4); }
        }

        [Fact]
        public void PixelStatistics_OfAFrameOfAKnownImage()
        {
            // 4 x 4 image, R = x / 10: the frame x 1..2, y 0..3 holds 4 pixels of 0.1 and 4 of 0.2.
            // BitmapManaged keeps 16 bits a channel, so the values hold to 4 decimals.
            BitmapManaged bm = BitmapManaged.New(new Size(4, 4), Dpi);
            IBitmapF b = new BitmapFloatARGB(new Size(4, 4), Dpi);
            for (int x = 0; x < 4; x++) for (int y = 0; y < 4; y++) b[x, y] = ColorF.FromArgb(1f, x / 10f, 0f, 0f);
            bm.BitmapF = b;
            var tool = new BitmapManagedTool_PixelStatistics { BitmapManaged = bm };
            double[] s = tool.Statistics(new BitmapRegionSelector { Frame = new RectangleF(1, 0, 2, 4), Shape = BitmapRegionSelector.Shapes.Rectangle });
            Assert.Equal(8, s[(int)BitmapManagedTool_PixelStatistics.DataGridRowContent.pixels]);
            Assert.Equal(0.15, s[(int)BitmapManagedTool_PixelStatistics.DataGridRowContent.R_ave], 4);
            Assert.Equal(0.05, s[(int)BitmapManagedTool_PixelStatistics.DataGridRowContent.R_stddev], 4);
            Assert.Equal(0.1, s[(int)BitmapManagedTool_PixelStatistics.DataGridRowContent.R_min], 4);
            Assert.Equal(0.2, s[(int)BitmapManagedTool_PixelStatistics.DataGridRowContent.R_max], 4);
        }
    }
}
