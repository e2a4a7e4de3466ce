using System.Drawing;
using BasicsWinCtrl;
using Xunit;

namespace FilmQaPro.Tests
{
    /// <summary>
    /// Filters of 003 (cluster J) on known images. The tests of the classes still outside the
    /// build (the Sobel convolution class, blob detector, registration) wait in
    /// BasicsWinCtrlIJLMPendingTests.cs.pending.
    /// </summary>
    public class BasicsWinCtrlIJLMTests
    {
        /// <summary>Sobel kernel for d/dx, indexed [x, y], normalised so a slope of 1 per pixel gives 1.</summary>
        static readonly float[,] SobelX = new float[,]
        {
            { -1f / 8, -2f / 8, -1f / 8 },
            { 0f, 0f, 0f },
            { 1f / 8, 2f / 8, 1f / 8 },
        };

        static BitmapFloatARGB Image(int w, int h, System.Func<int, float> ValueOfX)
        {
            var b = new BitmapFloatARGB(new Size(w, h), new PointF(72, 72));
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++) { float v = ValueOfX(x); b[x, y] = ColorF.FromArgb(1f, v, v, v); }
            return b;
        }

        [Fact]
        public void Sobel_OnAStepImage_GivesHalfTheStepBesideTheEdgeAndZeroElsewhere()
        {
            // 0 left of x = 8, 1 from x = 8 on: the symmetric difference sees half the step at
            // x = 7 and x = 8.
            var b = Image(16, 8, x => x >= 8 ? 1f : 0f);
            b.Filter(SobelX, BitmapFilterEdgeMode.ConstExtrapolation);
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 16; x++)
                {
                    Assert.Equal(x == 7 || x == 8 ? 0.5f : 0f, b[x, y].R, 5);
                    Assert.Equal(1f, b[x, y].A, 5);
                }
        }

        [Fact]
        public void Sobel_OnARamp_GivesTheSlopeEverywhere_WithBiLinearEdges_AndHalfOfItAtConstantEdges()
        {
            const float slope = 1f / 16;
            var lin = Image(16, 4, x => x * slope);
            lin.Filter(SobelX, BitmapFilterEdgeMode.BiLinear);
            for (int x = 0; x < 16; x++) Assert.Equal(slope, lin[x, 2].R, 5);

            var con = Image(16, 4, x => x * slope);
            con.Filter(SobelX, BitmapFilterEdgeMode.ConstExtrapolation);
            Assert.Equal(slope / 2, con[0, 2].R, 5);
            Assert.Equal(slope, con[8, 2].R, 5);
            Assert.Equal(slope / 2, con[15, 2].R, 5);
        }

        [Fact]
        public void Convolve_WithTheIdentityKernel_KeepsTheValues()
        {
            float[] v = { 1, 2, 3, 4, 5, 6 };
            float[] r = BitmapFiltering.Convolve(v, new Size(3, 2), BitmapFiltering.Matrix11_Identity(), BitmapFilterEdgeMode.BiQuadratic);
            Assert.Equal(v, r);
        }
    }
}
