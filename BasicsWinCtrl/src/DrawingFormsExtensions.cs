/*
 * Extension methods that build, combine and rescale GDI+ ColorMatrix objects, and that do
 * per-channel arithmetic on Color64 values. A ColorMatrix is read as row vector times matrix: row
 * i is input channel R, G, B, A, and row 4 holds constant offsets; column j is output channel R,
 * G, B, A. Base matrices come from ToColorMatrix or ToColorMatrixFullSpread. ColorsInverted,
 * ColorsGrayed and ColorsSaturated chain a fixed matrix onto a caller's matrix with Multiply, and
 * the last two rescale the product with ColorsNormalized. The opacity and normalizing methods work
 * on copies taken with ToArray or ToArray2, so the input is left as it was. The Color64 helpers
 * clamp every channel result to 0..ColorChannelMax, and Translate applies a ColorMatrix to a
 * single Color64.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Drawing;
using Basics;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace BasicsWinCtrl
{
    public static partial class DrawingFormsExtensions
    {
        /// <summary>
        /// Returns a delegate that reduces a Color to one double for the chosen channel. Channels
        /// with no case, such as A, fall through and return null, so callers must check the result
        /// before invoking it.
        /// </summary>
        public static System.Func<System.Drawing.Color, double> ToColorFilter(this ColorChannel col)
        {
            switch (col)
            {
                // R, G and B return the raw byte value (0..255) with no scaling, unlike the C, M,
                // Y, K and Gray cases, which divide by Byte.MaxValue.
                case ColorChannel.R: return delegate(System.Drawing.Color c) { return c.R; };
                case ColorChannel.G: return delegate(System.Drawing.Color c) { return c.G; };
                case ColorChannel.B: return delegate(System.Drawing.Color c) { return c.B; };
                // C, M and Y take the R, G and B value from RToD, GToD and BToD in that order and
                // divide it by 255.
                case ColorChannel.C: return delegate(System.Drawing.Color c) { return c.RToD() / System.Convert.ToDouble(System.Byte.MaxValue); };
                case ColorChannel.M: return delegate(System.Drawing.Color c) { return c.GToD() / System.Convert.ToDouble(System.Byte.MaxValue); };
                case ColorChannel.Y: return delegate(System.Drawing.Color c) { return c.BToD() / System.Convert.ToDouble(System.Byte.MaxValue); };
                // K is one minus the largest of the three channel values scaled by 255. For
                // example, R=255, G=100, B=0 gives a maximum of 1.0 and a result of 0; pure black
                // gives 1.0.
                case ColorChannel.K:
                    return delegate(System.Drawing.Color c)
                    {
                        double fR = c.RToD() / System.Convert.ToDouble(System.Byte.MaxValue);
                        double fG = c.GToD() / System.Convert.ToDouble(System.Byte.MaxValue);
                        double fB = c.BToD() / System.Convert.ToDouble(System.Byte.MaxValue);
                        return 1.0 - Math.Max(fR, Math.Max(fG, fB));
                    };
                // GetBrightness and GetSaturation already return values from 0 to 1, so no further
                // scaling is applied here.
                case ColorChannel.Brightness: return delegate(System.Drawing.Color c) { return c.GetBrightness(); };
                // Gray is a weighted sum using 0.299, 0.587 and 0.114, divided by 255. The weights
                // add up to 1, so white maps to 1.0 if RToD, GToD and BToD give the byte values.
                case ColorChannel.Gray: return delegate(System.Drawing.Color c) { return (c.RToD() * 0.299 + c.GToD() * 0.587 + c.BToD() * 0.114) / System.Convert.ToDouble(System.Byte.MaxValue); };
                // GetHue returns degrees from 0 to 360; dividing by 360 brings hue into the same
                // 0..1 range as Brightness and Saturation.
                case ColorChannel.Hue: return delegate(System.Drawing.Color c) { return c.GetHue() / 360.0; };
                case ColorChannel.Saturation: return delegate(System.Drawing.Color c) { return c.GetSaturation(); };
                // For the ratio channels, 1.0 is added to the divisor, so a zero denominator
                // channel gives a divisor of 1, not a division by zero. For example, a numerator
                // of 200 over a denominator value of 0 yields 200. The ratios are not scaled and
                // can exceed 1.
                case ColorChannel.RoverB: return delegate(System.Drawing.Color c) { return c.RToD() / (c.BToD() + 1.0); };
                case ColorChannel.RoverG: return delegate(System.Drawing.Color c) { return c.RToD() / (c.GToD() + 1.0); };
                case ColorChannel.GoverR: return delegate(System.Drawing.Color c) { return c.GToD() / (c.RToD() + 1.0); };
                case ColorChannel.GoverB: return delegate(System.Drawing.Color c) { return c.GToD() / (c.BToD() + 1.0); };
                case ColorChannel.BoverG: return delegate(System.Drawing.Color c) { return c.BToD() / (c.GToD() + 1.0); };
                case ColorChannel.BoverR: return delegate(System.Drawing.Color c) { return c.BToD() / (c.RToD() + 1.0); };
                default: break;
            }
            return null;
        }
        /// <summary>
        /// Maps a channel selection to a matrix that keeps the named channels of R, G and B and
        /// zeroes the rest (x marks a dropped channel). The d-cases instead output a shifted
        /// channel difference. Alpha passes through in every case. Any value without a case, for
        /// example one naming all three channels, gets the identity matrix at the end.
        /// </summary>
        public static ColorMatrix ToColorMatrix(this ColorsRGB col)
        {
            switch (col)
            {
                // xxx zeroes every color output while the [3][3] entry keeps alpha, so the image
                // turns black with its transparency unchanged.
                case ColorsRGB.xxx: return new ColorMatrix(new float[][]{new float[] {   0.0f,  0.0f,   0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   1.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   0.0f, 1.0f}});
                // A 1 on the diagonal at [2][2] copies input blue to output blue. The other colour
                // rows are zero, so red and green come out as 0.
                case ColorsRGB.xxB: return new ColorMatrix(new float[][]{new float[] {   0.0f,  0.0f,   0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   1.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   1.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   0.0f, 1.0f}});
                case ColorsRGB.xGx: return new ColorMatrix(new float[][]{new float[] {   0.0f,  0.0f,   0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  1.0f,   0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   1.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   0.0f, 1.0f}});
                case ColorsRGB.xGB: return new ColorMatrix(new float[][]{new float[] {   0.0f,  0.0f,   0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  1.0f,   0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   1.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   1.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   0.0f, 1.0f}});
                case ColorsRGB.Rxx: return new ColorMatrix(new float[][]{new float[] {   1.0f,  0.0f,   0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   1.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   0.0f, 1.0f}});
                case ColorsRGB.RxB: return new ColorMatrix(new float[][]{new float[] {   1.0f,  0.0f,   0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   1.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   1.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   0.0f, 1.0f}});
                case ColorsRGB.RGx: return new ColorMatrix(new float[][]{new float[] {   1.0f,  0.0f,   0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  1.0f,   0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   1.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   0.0f, 1.0f}});
                // dRG writes 0.5*r - 0.5*g + 0.5 to both red and green and 0 to blue. For example,
                // r=1, g=0 gives 1.0, equal inputs give mid-level 0.5, and r=0, g=1 gives 0. The
                // offset row [4] supplies the +0.5.
                case ColorsRGB.dRG: return new ColorMatrix(new float[][]{new float[] {   0.5f,  0.5f,  0.0f,   0.0f, 0.0f},
                                                                         new float[] {  -0.5f, -0.5f,  0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,  0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,  0.0f,   1.0f, 0.0f},
                                                                         new float[] {   0.5f,  0.5f,  0.0f,   0.0f, 1.0f}});
                // dGB uses the same pattern on green and blue: both outputs become 0.5*g - 0.5*b +
                // 0.5, and red becomes 0.
                case ColorsRGB.dGB: return new ColorMatrix(new float[][]{new float[] {   0.0f,  0.0f,   0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.5f,   0.5f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f, -0.5f,  -0.5f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   1.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.5f,   0.5f,   0.0f, 1.0f}});
                // dBR writes 0.5*b - 0.5*r + 0.5 to both red and blue outputs and 0 to green. The
                // negative weights sit in the red input row [0].
                case ColorsRGB.dBR: return new ColorMatrix(new float[][]{new float[] {  -0.5f,  0.0f,  -0.5f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   0.0f, 0.0f},
                                                                         new float[] {   0.5f,  0.0f,   0.5f,   0.0f, 0.0f},
                                                                         new float[] {   0.0f,  0.0f,   0.0f,   1.0f, 0.0f},
                                                                         new float[] {   0.5f,  0.0f,   0.5f,   0.0f, 1.0f}});
            }
            // Identity matrix, used for any selection not handled above.
            return new ColorMatrix(new float[][]{new float[] {1.0f, 0.0f, 0.0f, 0.0f, 0.0f},
                                                 new float[] {0.0f, 1.0f, 0.0f, 0.0f, 0.0f},
                                                 new float[] {0.0f, 0.0f, 1.0f, 0.0f, 0.0f},
                                                 new float[] {0.0f, 0.0f, 0.0f, 1.0f, 0.0f},
                                                 new float[] {0.0f, 0.0f, 0.0f, 0.0f, 1.0f}});
        }
        /// <summary>
        /// With Gray=false this is the same as the single-argument overload. With Gray=true, each
        /// kept input channel feeds all three outputs with the same weight, so the result is gray.
        /// </summary>
        public static ColorMatrix ToColorMatrix(this ColorsRGB col, bool Gray)
        {
            if (!Gray)
            {
                return ToColorMatrix(col);
            }
            else
            {
                // Luminance weights for red, green and blue. They add up to 1.0, so the default
                // branch keeps white at full level.
                float fR = 0.3086f;
                float fG = 0.6094f;
                float fB = 0.0820f;
                float fS;
                switch (col)
                {
                    // xxx again zeroes all color outputs and keeps alpha, the same as the non-gray
                    // case.
                    case ColorsRGB.xxx: return new ColorMatrix(new float[][]{new float[] {0.0f, 0.0f, 0.0f, 0.0f, 0.0f},
                                                                             new float[] {0.0f, 0.0f, 0.0f, 0.0f, 0.0f},
                                                                             new float[] {0.0f, 0.0f, 0.0f, 0.0f, 0.0f},
                                                                             new float[] {0.0f, 0.0f, 0.0f, 1.0f, 0.0f},
                                                                             new float[] {0.0f, 0.0f, 0.0f, 0.0f, 1.0f}});
                    // When only one channel is kept, its weight is raised to 1 so its full value
                    // becomes the gray level. For example, pure blue turns to white, not to a dark
                    // 0.082 gray.
                    case ColorsRGB.xxB: fB = 1.0f;
                                        return new ColorMatrix(new float[][]{new float[] {0.0f, 0.0f, 0.0f, 0.0f, 0.0f},
                                                                             new float[] {0.0f, 0.0f, 0.0f, 0.0f, 0.0f},
                                                                             new float[] {fB,   fB,   fB,   0.0f, 0.0f},
                                                                             new float[] {0.0f, 0.0f, 0.0f, 1.0f, 0.0f},
                                                                             new float[] {0.0f, 0.0f, 0.0f, 0.0f, 1.0f}});
                    case ColorsRGB.xGx: fG = 1.0f;
                                        return new ColorMatrix(new float[][]{new float[] {0.0f, 0.0f, 0.0f, 0.0f, 0.0f},
                                                                             new float[] {fG,   fG,   fG,   0.0f, 0.0f},
                                                                             new float[] {0.0f, 0.0f, 0.0f, 0.0f, 0.0f},
                                                                             new float[] {0.0f, 0.0f, 0.0f, 1.0f, 0.0f},
                                                                             new float[] {0.0f, 0.0f, 0.0f, 0.0f, 1.0f}});
                    // When two channels are kept, their weights are divided by their sum so they
                    // still add up to 1. For example, G and B sum to 0.6914, giving weights of
                    // about 0.8814 and 0.1186.
                    case ColorsRGB.xGB: fS = fG + fB;
                                        fG /= fS;
                                        fB /= fS;
                                        return new ColorMatrix(new float[][]{new float[] {0.0f, 0.0f, 0.0f, 0.0f, 0.0f},
                                                                             new float[] {fG,   fG,   fG,   0.0f, 0.0f},
                                                                             new float[] {fB,   fB,   fB,   0.0f, 0.0f},
                                                                             new float[] {0.0f, 0.0f, 0.0f, 1.0f, 0.0f},
                                                                             new float[] {0.0f, 0.0f, 0.0f, 0.0f, 1.0f}});
                    case ColorsRGB.Rxx: fR = 1.0f;
                                        return new ColorMatrix(new float[][]{new float[] {fR, fR, fR, 0.0f, 0.0f},
                                                                            new float[] {0.0f, 0.0f, 0.0f, 0.0f, 0.0f},
                                                                            new float[] {0.0f, 0.0f, 0.0f, 0.0f, 0.0f},
                                                                            new float[] {0.0f, 0.0f, 0.0f, 1.0f, 0.0f},
                                                                            new float[] {0.0f, 0.0f, 0.0f, 0.0f, 1.0f}});
                    // Red and blue sum to 0.3906, so the weights become about 0.7901 for red and
                    // 0.2099 for blue.
                    case ColorsRGB.RxB: fS = fR + fB;
                                        fR /= fS;
                                        fB /= fS;
                                        return new ColorMatrix(new float[][]{new float[] {fR, fR, fR, 0.0f, 0.0f},
                                                                             new float[] {0.0f, 0.0f, 0.0f, 0.0f, 0.0f},
                                                                             new float[] {fB,   fB,   fB,   0.0f, 0.0f},
                                                                             new float[] {0.0f, 0.0f, 0.0f, 1.0f, 0.0f},
                                                                             new float[] {0.0f, 0.0f, 0.0f, 0.0f, 1.0f}});
                    // Red and green sum to 0.918, so the weights become about 0.3362 for red and
                    // 0.6638 for green.
                    case ColorsRGB.RGx: fS = fG + fR;
                                        fG /= fS;
                                        fR /= fS;
                                        return new ColorMatrix(new float[][]{new float[] {fR, fR, fR, 0.0f, 0.0f},
                                                                             new float[] {fG,   fG,   fG,   0.0f, 0.0f},
                                                                             new float[] {0.0f, 0.0f, 0.0f, 0.0f, 0.0f},
                                                                             new float[] {0.0f, 0.0f, 0.0f, 1.0f, 0.0f},
                                                                             new float[] {0.0f, 0.0f, 0.0f, 0.0f, 1.0f}});
                    // Any other selection, including the d-cases and the all-channel value, falls
                    // through to the full luminance gray with the original weights.
                    default: break;
                }
                return new ColorMatrix(new float[][]{new float[] {fR, fR, fR, 0.0f, 0.0f},
                                                     new float[] {fG, fG, fG, 0.0f, 0.0f},
                                                     new float[] {fB, fB, fB, 0.0f, 0.0f},
                                                     new float[] {0.0f, 0.0f, 0.0f, 1.0f, 0.0f},
                                                     new float[] {0.0f, 0.0f, 0.0f, 0.0f, 1.0f}});
            }
        }
        /// <summary>
        /// Returns the standard matrix product ColMat1 × ColMat2. Colors are row vectors multiplied
        /// on the left, so the result applies ColMat1 first and then ColMat2; swapping the
        /// arguments changes the effect.
        /// </summary>
        public static ColorMatrix Multiply(this ColorMatrix ColMat1, ColorMatrix ColMat2)
        {
            var prod = new ColorMatrix();
            // Dot product of row m of A with column n of B over all five entries, using the
            // ColorMatrix [row, column] indexer.
            float dotProduct(ColorMatrix A, ColorMatrix B, int m, int n)
            {
                return A[m, 0] * B[0, n] + A[m, 1] * B[1, n] + A[m, 2] * B[2, n] + A[m, 3] * B[3, n] + A[m, 4] * B[4, n];
            }
            // Despite the loop variable names, cc selects the product row and rc the column, so
            // prod[m, n] = Σk A[m, k]·B[k, n]. All 25 entries are written, so the starting
            // contents of prod do not matter.
            for (int rc=0; rc<5; rc++)
            {
                for (int cc=0; cc<5; cc++)
                {
                    prod[cc, rc] = dotProduct(ColMat1, ColMat2, cc, rc);
                }
            }
            return prod;
        }
        public static ColorMatrix ColorsInverted(this ColorMatrix ColMat)
        {
            // Negates R, G and B and adds 1 through the offset row, so each color c maps to 1 - c
            // while alpha passes through. For example, r=0.2 becomes 0.8.
            var newColMat = new ColorMatrix(new float[][] { new float[] { -1.0f,  0.0f,  0.0f,  0.0f,  0.0f},
                                                            new float[] {  0.0f, -1.0f,  0.0f,  0.0f,  0.0f},
                                                            new float[] {  0.0f,  0.0f, -1.0f,  0.0f,  0.0f},
                                                            new float[] {  0.0f,  0.0f,  0.0f,  1.0f,  0.0f},
                                                            new float[] {  1.0f,  1.0f,  1.0f,  0.0f,  1.0f}});
            // The inversion is the left factor, so it runs before ColMat's own transform.
            return Multiply(newColMat, ColMat);
        }
        public static ColorMatrix ColorsGrayed(this ColorMatrix ColMat)
        {
            // Luminance weights used by the gray matrix; they add up to 1.
            float rc = 0.299f;
            float gc = 0.587f;
            float bc = 0.114f;
            var newColMat = new ColorMatrix(new float[][]{new float[] { rc, rc, rc, 0.0f,    0.0f},
                                                          new float[] { gc, gc, gc, 0.0f,    0.0f},
                                                          new float[] { bc, bc, bc, 0.0f,    0.0f},
                                                          new float[] {0.0f,0.0f,0.0f,1.0f,  0.0f},
                                                          new float[] {0.0f,0.0f,0.0f,0.0f,  0.0f}});
            // ColMat is the left factor, so its own transform runs first and gray conversion runs
            // on its output. The product is then rescaled by ColorsNormalized.
            return ColorsNormalized(Multiply(ColMat, newColMat));
        }
        /// <summary>
        /// Builds a saturation matrix from the 0.3086/0.6094/0.0820 weights. S=1 gives the
        /// identity, S=0 gives full gray, and S&gt;1 pushes colors away from gray.
        /// </summary>
        public static ColorMatrix ColorsSaturated(this ColorMatrix ColMat, float Saturation)
        {
            float S = Saturation;
            var newColMat = new ColorMatrix(new float[][]{new float[] {(1.0f - S) * 0.3086f + S, (1.0f - S) * 0.3086f,       (1.0f - S) * 0.3086f,       0.0f,    0.0f},
                                                          new float[] {(1.0f - S) * 0.6094f,      (1.0f - S) * 0.6094f + S,     (1.0f - S) * 0.6094f,       0.0f,    0.0f},
                                                          new float[] {(1.0f - S) * 0.0820f,      (1.0f - S) * 0.0820f,         (1.0f - S) * 0.0820f + S,   0.0f,    0.0f},
                                                          new float[] {0.0f,                      0.0f,                         0.0f,                       1.0f,    0.0f},
                                                          new float[] {0.0f,                      0.0f,                         0.0f,                       0.0f,    1.0f}});
            // For S=2, column 0 of the saturation matrix is [1.6914, -0.6094, -0.0820, 0, 0]. Its
            // absolute-value sum is 2.3828, so normalization scales that column by about 0.4197.
            // Without normalization the strong positive weight would make more outputs clip.
            return ColorsNormalized(Multiply(ColMat, newColMat));
        }
        /// <summary>
        /// Works on a ToArray copy, so the caller's matrix is unchanged. [3][3] is the
        /// alpha-to-alpha weight; setting it replaces any earlier opacity instead of combining with
        /// it.
        /// </summary>
        public static ColorMatrix ColorsOpacityAbsolute(this ColorMatrix ColMat, float Opacity)
        {
            float[][] matrixRaw = ColMat.ToArray();
            matrixRaw[3][3] = Opacity;
            matrixRaw[3][4] = 0.0f;
            return new ColorMatrix(matrixRaw);
        }
        /// <summary>
        /// Unlike the absolute variant, it multiplies the existing alpha scale by Opacity, and
        /// clears entry [3][4].
        /// </summary>
        public static ColorMatrix ColorsOpacityRelative(this ColorMatrix ColMat, float Opacity)
        {
            // For example, an existing [3][3] of 0.8 with Opacity 0.5 gives 0.4. The change is
            // made on a ToArray copy.
            float[][] matrixRaw = ColMat.ToArray();
            matrixRaw[3][3] *= Opacity;
            matrixRaw[3][4] = 0.0f;
            return new ColorMatrix(matrixRaw);
        }
        /// <summary>
        /// Scales each of the four color/alpha columns of the matrix by one factor; column 4 is
        /// copied unchanged.
        /// </summary>
        public static ColorMatrix ColorsNormalized(this ColorMatrix ColMat)
        {
            // The factors rf, gf, bf and af come from arrays 0 to 3 of the column-form array, each
            // folded with a lambda that adds absolute values.
            float[][] matrix = ToArray2(ColMat).ToColumnArray();
            float rf = matrix[0].Accumulate((fx1, fx2) => Math.Abs(fx1) + Math.Abs(fx2));
            float gf = matrix[1].Accumulate((fx1, fx2) => Math.Abs(fx1) + Math.Abs(fx2));
            float bf = matrix[2].Accumulate((fx1, fx2) => Math.Abs(fx1) + Math.Abs(fx2));
            float af = matrix[3].Accumulate((fx1, fx2) => Math.Abs(fx1) + Math.Abs(fx2));
            // A factor of zero means an all-zero column. The factor is then set to 1, which avoids
            // a division by zero and leaves the column zero. Otherwise the column is divided by
            // its sum. For example, a column [0.5, 0.5, 0, 0, 0] has a sum of 1 and stays as it
            // is.
            if (rf != 0.0)
                rf = 1.0f / rf;
            else
                rf = 1.0f;
            if (gf != 0.0f)
                gf = 1.0f / gf;
            else
                gf = 1.0f;
            if (bf != 0.0f)
                bf = 1.0f / bf;
            else
                bf = 1.0f;
            if (af != 0.0f)
                af = 1.0f / af;
            else
                af = 1.0f;
            // rf multiplies every entry of column 0, gf column 1, bf column 2 and af column 3. The
            // fifth entry of each row is copied as it is.
            var newColMat = new ColorMatrix(new float[][]{new float[] { rf * ColMat.Matrix00, gf * ColMat.Matrix01, bf * ColMat.Matrix02, af * ColMat.Matrix03, ColMat.Matrix04},
                                                          new float[] { rf * ColMat.Matrix10, gf * ColMat.Matrix11, bf * ColMat.Matrix12, af * ColMat.Matrix13, ColMat.Matrix14},
                                                          new float[] { rf * ColMat.Matrix20, gf * ColMat.Matrix21, bf * ColMat.Matrix22, af * ColMat.Matrix23, ColMat.Matrix24},
                                                          new float[] { rf * ColMat.Matrix30, gf * ColMat.Matrix31, bf * ColMat.Matrix32, af * ColMat.Matrix33, ColMat.Matrix34},
                                                          new float[] { rf * ColMat.Matrix40, gf * ColMat.Matrix41, bf * ColMat.Matrix42, af * ColMat.Matrix43, ColMat.Matrix44}});
            return newColMat;
        }
        /// <summary>
        /// Same scaling as the one-argument overload, but only the column named by ColCha is
        /// divided by its sum. Every other factor is 1. A channel other than R, G, B or A leaves
        /// all values unchanged and returns a new matrix equal to the input.
        /// </summary>
        public static ColorMatrix ColorsNormalized(this ColorMatrix ColMat, ColorChannel ColCha)
        {
            float[][] matrix = ToArray2(ColMat).ToColumnArray();
            float rf = matrix[0].Accumulate((fx1, fx2) => Math.Abs(fx1) + Math.Abs(fx2));
            float gf = matrix[1].Accumulate((fx1, fx2) => Math.Abs(fx1) + Math.Abs(fx2));
            float bf = matrix[2].Accumulate((fx1, fx2) => Math.Abs(fx1) + Math.Abs(fx2));
            float af = matrix[3].Accumulate((fx1, fx2) => Math.Abs(fx1) + Math.Abs(fx2));
            // The channel test shares the condition with the zero check, so a zero sum and a
            // non-selected channel both take the else branch and give a factor of 1.
            if (rf != 0.0f && ColCha == ColorChannel.R)
                rf = 1.0f / rf;
            else
                rf = 1.0f;
            if (gf != 0.0f && ColCha == ColorChannel.G)
                gf = 1.0f / gf;
            else
                gf = 1.0f;
            if (bf != 0.0f && ColCha == ColorChannel.B)
                bf = 1.0f / bf;
            else
                bf = 1.0f;
            if (af != 0.0f && ColCha == ColorChannel.A)
                af = 1.0f / af;
            else
                af = 1.0f;
            ColorMatrix newColMat = new ColorMatrix(new float[][]{new float[] { rf * ColMat.Matrix00, gf * ColMat.Matrix01, bf * ColMat.Matrix02, af * ColMat.Matrix03, ColMat.Matrix04},
                                                                  new float[] { rf * ColMat.Matrix10, gf * ColMat.Matrix11, bf * ColMat.Matrix12, af * ColMat.Matrix13, ColMat.Matrix14},
                                                                  new float[] { rf * ColMat.Matrix20, gf * ColMat.Matrix21, bf * ColMat.Matrix22, af * ColMat.Matrix23, ColMat.Matrix24},
                                                                  new float[] { rf * ColMat.Matrix30, gf * ColMat.Matrix31, bf * ColMat.Matrix32, af * ColMat.Matrix33, ColMat.Matrix34},
                                                                  new float[] { rf * ColMat.Matrix40, gf * ColMat.Matrix41, bf * ColMat.Matrix42, af * ColMat.Matrix43, ColMat.Matrix44}});
            return newColMat;
        }
        /// <summary>
        /// Copies through ToArray, so the new matrix does not share arrays with ColMat.
        /// </summary>
        public static ColorMatrix Clone(this ColorMatrix ColMat)
        {
            return new ColorMatrix(ColMat.ToArray());
        }
        /// <summary>
        /// Row-major jagged copy: row i holds MatrixI0 through MatrixI4, the layout the ColorMatrix
        /// constructor expects back.
        /// </summary>
        public static float[][] ToArray(this ColorMatrix ColMat)
        {
            return new float[][]{new float[] {ColMat.Matrix00, ColMat.Matrix01, ColMat.Matrix02, ColMat.Matrix03, ColMat.Matrix04},
                                 new float[] {ColMat.Matrix10, ColMat.Matrix11, ColMat.Matrix12, ColMat.Matrix13, ColMat.Matrix14},
                                 new float[] {ColMat.Matrix20, ColMat.Matrix21, ColMat.Matrix22, ColMat.Matrix23, ColMat.Matrix24},
                                 new float[] {ColMat.Matrix30, ColMat.Matrix31, ColMat.Matrix32, ColMat.Matrix33, ColMat.Matrix34},
                                 new float[] {ColMat.Matrix40, ColMat.Matrix41, ColMat.Matrix42, ColMat.Matrix43, ColMat.Matrix44}};
        }
        /// <summary>
        /// The same row-major layout as ToArray, but as a rectangular array. ColorsNormalized uses
        /// it as the input to ToColumnArray.
        /// </summary>
        public static float[,] ToArray2(this ColorMatrix ColMat)
        {
            return new float[,]{{ColMat.Matrix00, ColMat.Matrix01, ColMat.Matrix02, ColMat.Matrix03, ColMat.Matrix04},
                                {ColMat.Matrix10, ColMat.Matrix11, ColMat.Matrix12, ColMat.Matrix13, ColMat.Matrix14},
                                {ColMat.Matrix20, ColMat.Matrix21, ColMat.Matrix22, ColMat.Matrix23, ColMat.Matrix24},
                                {ColMat.Matrix30, ColMat.Matrix31, ColMat.Matrix32, ColMat.Matrix33, ColMat.Matrix34},
                                {ColMat.Matrix40, ColMat.Matrix41, ColMat.Matrix42, ColMat.Matrix43, ColMat.Matrix44}};
        }
        /// <summary>
        /// Two nulls, or the same instance, compare equal through ReferenceEquals before any null
        /// test. The entries are compared with exact float equality and no tolerance, so values
        /// that differ only by rounding, or any NaN entry, make the result false.
        /// </summary>
        public static bool SameAs(this ColorMatrix ColMat1, ColorMatrix ColMat2)
        {
            if (ReferenceEquals(ColMat1, ColMat2))
                return true;
            else if ((ColMat1 == null) || (ColMat2 == null))
                return false;
            else
            {
                return (ColMat1.Matrix00 == ColMat2.Matrix00 && ColMat1.Matrix01 == ColMat2.Matrix01 && ColMat1.Matrix02 == ColMat2.Matrix02 && ColMat1.Matrix03 == ColMat2.Matrix03 && ColMat1.Matrix04 == ColMat2.Matrix04 &&
                        ColMat1.Matrix10 == ColMat2.Matrix10 && ColMat1.Matrix11 == ColMat2.Matrix11 && ColMat1.Matrix12 == ColMat2.Matrix12 && ColMat1.Matrix13 == ColMat2.Matrix13 && ColMat1.Matrix14 == ColMat2.Matrix14 &&
                        ColMat1.Matrix20 == ColMat2.Matrix20 && ColMat1.Matrix21 == ColMat2.Matrix21 && ColMat1.Matrix22 == ColMat2.Matrix22 && ColMat1.Matrix23 == ColMat2.Matrix23 && ColMat1.Matrix24 == ColMat2.Matrix24 &&
                        ColMat1.Matrix30 == ColMat2.Matrix30 && ColMat1.Matrix31 == ColMat2.Matrix31 && ColMat1.Matrix32 == ColMat2.Matrix32 && ColMat1.Matrix33 == ColMat2.Matrix33 && ColMat1.Matrix34 == ColMat2.Matrix34 &&
                        ColMat1.Matrix40 == ColMat2.Matrix40 && ColMat1.Matrix41 == ColMat2.Matrix41 && ColMat1.Matrix42 == ColMat2.Matrix42 && ColMat1.Matrix43 == ColMat2.Matrix43 && ColMat1.Matrix44 == ColMat2.Matrix44);
            }
        }
        /// <summary>
        /// Builds a matrix that stretches each color channel's range to fill the output: out = (in
        /// - Min) / Width, with alpha kept as it is.
        /// </summary>
        public static ColorMatrix ToColorMatrixFullSpread(this ColorRange ColorRange)
        {
            IRangeScalar rngR = ColorRange.RangeR;
            // A zero-width range is replaced by RangeScalar.Zero2One before the gains are
            // computed, so the divisions below never divide by zero width.
            if (rngR.Width == 0.0)
                rngR = RangeScalar.Zero2One;
            IRangeScalar rngG = ColorRange.RangeG;
            if (rngG.Width == 0.0)
                rngG = RangeScalar.Zero2One;
            IRangeScalar rngB = ColorRange.RangeB;
            if (rngB.Width == 0.0)
                rngB = RangeScalar.Zero2One;
            // Gains go on the diagonal and the black points go in offset row [4]. For example, Min
            // 0.2 and Width 0.5 give a gain of 2 and an offset of -0.4, so input 0.2 maps to 0 and
            // input 0.7 maps to 1.0.
            float redGain = (float)(1.0 / rngR.Width);
            float greenGain = (float)(1.0 / rngG.Width);
            float blueGain = (float)(1.0 / rngB.Width);
            float redBlackPoint = (float)(-rngR.Min / rngR.Width);
            float greenBlackPoint = (float)(-rngG.Min / rngG.Width);
            float blueBlackPoint = (float)(-rngB.Min / rngB.Width);
            ColorMatrix colMat = new ColorMatrix(new float[][]{new float[] { redGain,   0.0f,        0.0f,        0.0f, 0.0f},
                                                               new float[] { 0.0f,      greenGain,   0.0f,        0.0f, 0.0f},
                                                               new float[] { 0.0f,      0.0f,        blueGain,    0.0f, 0.0f},
                                                               new float[] { 0.0f,      0.0f,        0.0f,        1.0f, 0.0f},
                                                               new float[] { redBlackPoint, greenBlackPoint, blueBlackPoint, 0.0f, 1.0f}});
            return colMat;            
        }
        /// <summary>
        /// The weight is clamped to 0..1 first. Each RGB channel is then weight·from + (1 -
        /// weight)·to, truncated by the UInt16 cast. Alpha comes from the From color only. For
        /// example, weight 0.25 with R values 1000 and 3000 gives 250 + 2250 = 2500.
        /// </summary>
        public static Color64 Blend(this Color64 Color64BlendFrom, Color64 Color64BlendTo, float WeightThisColor)
        {
            WeightThisColor = Math.Max(0.0f, Math.Min(1.0f, WeightThisColor));
            return Color64.FromArgb(Color64BlendFrom.A, (UInt16)(WeightThisColor * Color64BlendFrom.R + (1.0f - WeightThisColor) * Color64BlendTo.R), (UInt16)(WeightThisColor * Color64BlendFrom.G + (1.0f - WeightThisColor) * Color64BlendTo.G), (UInt16)(WeightThisColor * Color64BlendFrom.B + (1.0f - WeightThisColor) * Color64BlendTo.B));
        }

        /// <summary>
        /// Adds Diff to R, G and B and clamps each to 0..ColorChannelMax; alpha stays as it is. A
        /// negative Diff darkens, and a channel that hits a bound stays at that bound.
        /// </summary>
        public static Color64 Lighten(this Color64 Color64, int Diff)
        {
            int vmax = Color64.ColorChannelMax;
            return Color64.FromArgb(Color64.A, Math.Max(0, Math.Min(Color64.R + Diff, vmax)), Math.Max(0, Math.Min(Color64.G + Diff, vmax)), Math.Max(0, Math.Min(Color64.B + Diff, vmax)));
        }

        /// <summary>
        /// Mirror of Lighten: subtracts Diff with the same clamp and keeps alpha.
        /// </summary>
        public static Color64 Darken(this Color64 Color64, int Diff)
        {
            int vmax = Color64.ColorChannelMax;
            return Color64.FromArgb(Color64.A, Math.Max(0, Math.Min(Color64.R - Diff, vmax)), Math.Max(0, Math.Min(Color64.G - Diff, vmax)), Math.Max(0, Math.Min(Color64.B - Diff, vmax)));
        }
        /// <summary>
        /// Sum of the absolute R, G and B differences; alpha is ignored. For example, (100,200,300)
        /// against (150,180,300) gives 50 + 20 + 0 = 70.
        /// </summary>
        public static int DistanceSum(this Color64 Color64, Color64 Color64To)
        {
            return Math.Abs(Color64.R - Color64To.R) + Math.Abs(Color64.G - Color64To.G) + Math.Abs(Color64.B - Color64To.B);
        }
        /// <summary>
        /// Largest single-channel difference, with alpha ignored. The same example gives 50. Add
        /// uses this to match near-duplicate colors.
        /// </summary>
        public static int DistanceMax(this Color64 Color64, Color64 Color64To)
        {
            return Math.Max(Math.Abs(Color64.R - Color64To.R), Math.Max(Math.Abs(Color64.G - Color64To.G), Math.Abs(Color64.B - Color64To.B)));
        }
        /// <summary>
        /// Flips all 16 bits of every channel, including alpha, so a fully opaque color comes back
        /// fully transparent.
        /// </summary>
        public static Color64 Xor(this Color64 Color64)
        {
            return Color64.FromArgb(ushort.MaxValue ^ Color64.A, ushort.MaxValue ^ Color64.R, ushort.MaxValue ^ Color64.G, ushort.MaxValue ^ Color64.B);
        }
        /// <summary>
        /// Subtracts each channel, alpha included, from ushort.MaxValue. For any channel value from
        /// 0 to 65535 this gives the same result as Xor.
        /// </summary>
        public static Color64 Invers(this Color64 Color64)
        {
            return Color64.FromArgb(ushort.MaxValue - Color64.A, ushort.MaxValue - Color64.R, ushort.MaxValue - Color64.G, ushort.MaxValue - Color64.B);
        }
        /// <summary>
        /// Applies a ColorMatrix to raw channel values, not to 0..1 fractions. For that reason the
        /// offset-row entries are multiplied by ColorChannelMax; for example, 0.5 in Matrix40 adds
        /// half of ColorChannelMax to red.
        /// </summary>
        public static Color64 Translate(this Color64 Color64, ColorMatrix ColorMatrix)
        {
            // The variable names do not match the columns: scR sums column 3 (alpha output), scG
            // column 0, scB column 1 and scA column 2. They are then passed to FromArgb in alpha,
            // red, green, blue order, so each output channel still uses its own matrix column.
            int scR = ToInt(Color64.R * ColorMatrix.Matrix03 + Color64.G * ColorMatrix.Matrix13 + Color64.B * ColorMatrix.Matrix23 + Color64.A * ColorMatrix.Matrix33 + ColorMatrix.Matrix43 * Color64.ColorChannelMax);
            int scG = ToInt(Color64.R * ColorMatrix.Matrix00 + Color64.G * ColorMatrix.Matrix10 + Color64.B * ColorMatrix.Matrix20 + Color64.A * ColorMatrix.Matrix30 + ColorMatrix.Matrix40 * Color64.ColorChannelMax);
            int scB = ToInt(Color64.R * ColorMatrix.Matrix01 + Color64.G * ColorMatrix.Matrix11 + Color64.B * ColorMatrix.Matrix21 + Color64.A * ColorMatrix.Matrix31 + ColorMatrix.Matrix41 * Color64.ColorChannelMax);
            int scA = ToInt(Color64.R * ColorMatrix.Matrix02 + Color64.G * ColorMatrix.Matrix12 + Color64.B * ColorMatrix.Matrix22 + Color64.A * ColorMatrix.Matrix32 + ColorMatrix.Matrix42 * Color64.ColorChannelMax);
            // Each result is clamped to 0..ColorChannelMax before it is passed to FromArgb.
            scR = Math.Max(0, Math.Min((int)Color64.ColorChannelMax, scR));
            scG = Math.Max(0, Math.Min((int)Color64.ColorChannelMax, scG));
            scB = Math.Max(0, Math.Min((int)Color64.ColorChannelMax, scB));
            scA = Math.Max(0, Math.Min((int)Color64.ColorChannelMax, scA));
            return Color64.FromArgb(scR, scG, scB, scA);
        }
        /// <summary>
        /// Multiplies R, G and B by one factor and clamps to 0..ColorChannelMax; alpha stays as it
        /// is. For example, factor 0.5 halves every color channel.
        /// </summary>
        public static Color64 Scale(this Color64 Color64, float fac)
        {
            int vmax = Color64.ColorChannelMax;
            return Color64.FromArgb(Color64.A, Math.Max(0, Math.Min(ToInt(Color64.R * fac), vmax)), Math.Max(0, Math.Min(ToInt(Color64.G * fac), vmax)), Math.Max(0, Math.Min(ToInt(Color64.B * fac), vmax)));
        }
        /// <summary>
        /// Per-channel variant of Scale with separate factors for R, G and B and the same clamp;
        /// alpha stays as it is.
        /// </summary>
        public static Color64 Scale(this Color64 Color64, float R_fac, float G_fac, float B_fac)
        {
            int vmax = Color64.ColorChannelMax;
            return Color64.FromArgb(Color64.A, Math.Max(0, Math.Min(ToInt(Color64.R * R_fac), vmax)), Math.Max(0, Math.Min(ToInt(Color64.G * G_fac), vmax)), Math.Max(0, Math.Min(ToInt(Color64.B * B_fac), vmax)));
        }
        /// <summary>
        /// Per-channel maximum of R, G and B. It calls the three-argument FromArgb, so neither
        /// input's alpha is carried into the result.
        /// </summary>
        public static Color64 Max(this Color64 Color1, Color64 Color2)
        {
            return Color64.FromArgb(Math.Max(Color1.R, Color2.R), Math.Max(Color1.G, Color2.G), Math.Max(Color1.B, Color2.B));
        }
        /// <summary>
        /// Per-channel minimum, built the same way as Max, so neither input's alpha is passed on.
        /// </summary>
        public static Color64 Min(this Color64 Color1, Color64 Color2)
        {
            return Color64.FromArgb(Math.Min(Color1.R, Color2.R), Math.Min(Color1.G, Color2.G), Math.Min(Color1.B, Color2.B));
        }
        /// <summary>
        /// Puts the color on one DataObject in four forms so a paste target can choose: the Color64
        /// itself, the 32-bit Color from ToColor32, the ToString text, and a comma-separated R,G,B
        /// line.
        /// </summary>
        public static DataObject ToDataObject(this Color64 Color64)
        {
            DataObject dob = new DataObject();
            dob.SetData(typeof(Color64), Color64);
            dob.SetData(typeof(Color), Color64.ToColor32());
            dob.SetText(Color64.ToString(), TextDataFormat.Text);
            dob.SetText(Color64.R.ToString() + "," + Color64.G.ToString() + "," + Color64.B.ToString(), TextDataFormat.CommaSeparatedValue);
            return dob;
        }
        /// <summary>
        /// Converts element by element into a new array of the same length and order.
        /// </summary>
        public static ulong[] ToArgb(this Color64[] Color64s)
        {
            ulong[] argbs = new ulong[Color64s.Length];
            for (int ii = 0; ii < Color64s.Length; ii++)
                argbs[ii] = Color64s[ii].ToArgb();
            return argbs;
        }
        /// <summary>
        /// Keeps a most-recently-used color list. The first existing color whose DistanceMax from
        /// the new color is below the tolerance is removed, the new color goes in front, and the
        /// list is cut to LengthMax. For example, [A,B,C] with N close to B and LengthMax 3 gives
        /// [N,A,C]. The input array is copied and not changed.
        /// </summary>
        public static Color64[] Add(this Color64[] Color64Array, Color64 Color64New, int LengthMax, int Color64Tolereance)
        {
            ArrayList colorArray = new ArrayList(Color64Array);
            for (int ii = 0; ii < colorArray.Count; ii++)
            {
                // The comparison is strict, so a tolerance of 0 never matches and duplicates can
                // pile up, while a tolerance of 1 matches only identical RGB values. Alpha is
                // ignored.
                if (DistanceMax(Color64New, (Color64)colorArray[ii]) < Color64Tolereance)
                {
                    colorArray.RemoveAt(ii);
                    // Only the first close match is removed; other entries within the tolerance
                    // stay in the list.
                    break;
                }
            }
            colorArray.Insert(0, Color64New);
            // A LengthMax of zero or less turns off the size limit.
            if ((colorArray.Count > LengthMax) && (LengthMax > 0))
                colorArray.RemoveRange(LengthMax, colorArray.Count - LengthMax);
            // The ArrayList is typed back to Color64[] so callers receive the same array type they
            // passed in.
            return colorArray.ToArray(typeof(Color64)) as Color64[];
        }
    }
}
