using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Basics;
using Numerics;

namespace BasicsWinCtrl
    {
    /// <summary>
    /// Extensions on System.Drawing, not necessarily in conjunction with Windows forms.
    /// </summary>
    public static partial class DrawingFormsExtensions
        {
        /// <summary>
        /// Draw a small test pattern in Color64 on a target bitmap.
        /// The four edges, the horizontal and vertical center lines and both diagonals are drawn.
        /// An ellipse is drawn connecting the center of the edges.
        /// </summary>
        public static void AssignTestPattern (this IBitmap64 Bitmap64, Color64 Color64)
            {
            if (Bitmap64 is null || Bitmap64.Size.IsEmpty)
                return;
            Size sz = Bitmap64.Size;
            Double mWidth = sz.Width - 1;
            Double mHeight = sz.Height - 1;
            Double halfWidth = 0.5 * sz.Width;
            Double halfHeight = 0.5 * sz.Height;
            Int32 m0 = 0;
            Int32 m1 = ToInt (halfWidth);
            Int32 m2 = sz.Width - 1;
            Int32 n0 = 0;
            Int32 n1 = ToInt (halfHeight);
            Int32 n2 = sz.Height - 1;
            Int32 cy;

            for (Int32 x = 0 ; x < sz.Width ; x++)
                {
                Bitmap64[x, n0] = Color64;
                Bitmap64[x, n1] = Color64;
                Bitmap64[x, n2] = Color64;

                // Main diagonal: x runs 0..m2 and maps linearly onto rows 0..n2, so both corners
                // are hit exactly.
                Bitmap64[x, ToInt (x * mHeight / mWidth)] = Color64;
                // Anti-diagonal: the same mapping mirrored, so x = 0 lands on row n2 and x = m2
                // lands on row 0.
                Bitmap64[x, ToInt ((1 - x / mWidth) * mHeight)] = Color64;

                // Upper and lower halves of the ellipse through the four edge midpoints: cy =
                // halfHeight * sqrt(1 - ((x - m1) / halfWidth)^2). Max(0, ...) keeps the root real
                // where rounding pushes the term below zero near the side edges. For width 10,
                // halfWidth is 5, so x = 0 gives a term of 1 - 25/25 = 0 and cy = 0, while x = m1
                // gives cy = halfHeight.
                cy = ToInt(halfHeight * System.Math.Sqrt (System.Math.Max (0, 1 - (x - m1) * (x - m1) / halfWidth / halfWidth)));

                // cy may round above n1, so this guard keeps the upper ellipse point at a row
                // index of zero or more.
                if (cy <= n1)
                    Bitmap64[x, n1 - cy] = Color64;

                // Keeps the lower ellipse point above the bottom edge, because n1 + cy can reach
                // sz.Height.
                if (n1 + cy < sz.Height)
                    Bitmap64[x, n1 + cy] = Color64;
                }

            Int32 cx;
            // The second pass walks rows and solves the same lines and ellipse for x. Where a
            // curve is steep in x, a single point per column leaves gaps, and this pass fills
            // them.
            for (Int32 y = 0 ; y < sz.Height ; y++)
                {
                Bitmap64[m0, y] = Color64;
                Bitmap64[m1, y] = Color64;
                Bitmap64[m2, y] = Color64;

                Bitmap64[ToInt (y * mWidth / mHeight), y] = Color64;
                Bitmap64[ToInt ((1 - y / mHeight) * mWidth), y] = Color64;

                cx = ToInt(halfWidth * System.Math.Sqrt (System.Math.Max (0, 1 - (y - n1) * (y - n1) / halfHeight / halfHeight)));

                if (cx <= m1)
                    Bitmap64[m1 - cx, y] = Color64;

                if (m1 + cx < sz.Width)
                    Bitmap64[m1 + cx, y] = Color64; 
                }
            }

        /// <summary>
        /// Calculate basic statistics about a 3-channels bitmap.
        /// </summary>
        public static ArrayOfAnyType<ColorChannel, ArrayStatistics> ToStatistics (this IBitmapF BitmapF)
            {
            if (BitmapF is null)
                return null;
            Int32 w = BitmapF.Size.Width;
            Int32 h = BitmapF.Size.Height;
            // Sums are kept in Double so that rounding error does not build up over many Single
            // pixels.
            Double sumR = 0;
            Double sumRabs = 0;
            Double sumSqR = 0;
            Double sumG = 0;
            Double sumGabs = 0;
            Double sumSqG = 0;
            Double sumB = 0;
            Double sumBabs = 0;
            Double sumSqB = 0;
            // Min starts at Single.MaxValue and max at Single.MinValue, so the first pixel always
            // replaces both.
            Single minR = Single.MaxValue;
            Single maxR = Single.MinValue;
            Single minG = Single.MaxValue;
            Single maxG = Single.MinValue;
            Single minB = Single.MaxValue;
            Single maxB = Single.MinValue;
            Single f;
            ColorF v;
            for (Int32 y = 0 ; y < h ; y++)
                {
                for (Int32 x = 0 ; x < w ; x++)
                    {
                    v = BitmapF[x, y];
                    f = v.R;
                    sumR += f;
                    sumRabs += System.Math.Abs (f);
                    sumSqR += f * f;
                    if (f < minR)
                        minR = f;
                    if (f > maxR)
                        maxR = f;
                    f = v.G;
                    sumG += f;
                    sumGabs += System.Math.Abs (f);
                    sumSqG += f * f;
                    if (f < minG)
                        minG = f;
                    if (f > maxG)
                        maxG = f;
                    f = v.B;
                    sumB += f;
                    sumBabs += System.Math.Abs (f);
                    sumSqB += f * f;
                    if (f < minB)
                        minB = f;
                    if (f > maxB)
                        maxB = f;
                    }
                }
            // Population standard deviation from running sums: sqrt((Σf² - (Σf)²/n) / n). For
            // values {1, 3}: Σf = 4, Σf² = 10, n = 2, giving (10 - 8) / 2 = 1 and a deviation of
            // 1. For an empty bitmap n is 0, the means come out as NaN, and min and max keep their
            // starting sentinels.
            Int32 n = w * h;
            ArrayOfAnyType<ColorChannel, ArrayStatistics> ch_Statistics =
                new ArrayOfAnyType<ColorChannel, ArrayStatistics> ();
            ch_Statistics[ColorChannel.R] = new ArrayStatistics (n, sumR / n, sumRabs / n, System.Math.Sqrt ((sumSqR - sumR * sumR / n) / n), minR, maxR);
            ch_Statistics[ColorChannel.G] = new ArrayStatistics (n, sumG / n, sumGabs / n, System.Math.Sqrt ((sumSqG - sumG * sumG / n) / n), minG, maxG);
            ch_Statistics[ColorChannel.B] = new ArrayStatistics (n, sumB / n, sumBabs / n, System.Math.Sqrt ((sumSqB - sumB * sumB / n) / n), minB, maxB);
            return ch_Statistics;
            }

        /// <summary>
        /// Calculate statistics of a 3-channels bitmap r and g and b values relative to the a value, if UseMaskA is true.
        /// If UseMaskA is false, the statistics is taken for the individual red, green and blue channels separately
        /// without regard to the alpha channel.
        /// Values of zero alpha will be treated as zero.
        /// </summary>
        public static ArrayOfAnyType<ColorChannel, ArrayStatistics> ToStatistics (this IBitmapF BitmapF, Boolean UseMaskA)
            {
            if (BitmapF is null)
                return null;
            // Without the mask this returns the plain per-channel statistics, in which alpha plays
            // no part.
            if (!UseMaskA)
                return BitmapF.ToStatistics ();
            Int32 w = BitmapF.Size.Width;
            Int32 h = BitmapF.Size.Height;
            Double sumA = 0;
            Double sumR = 0;
            Double sumRabs = 0;
            Double sumSqR = 0;
            Double sumG = 0;
            Double sumGabs = 0;
            Double sumSqG = 0;
            Double sumB = 0;
            Double sumBabs = 0;
            Double sumSqB = 0;
            Single minR = Single.MaxValue;
            Single maxR = Single.MinValue;
            Single minG = Single.MaxValue;
            Single maxG = Single.MinValue;
            Single minB = Single.MaxValue;
            Single maxB = Single.MinValue;
            Single pa; // Pixel A
            Single pR;
            Single pG;
            Single pB;
            ColorF v;
            for (Int32 y = 0 ; y < h ; y++)
                {
                for (Int32 x = 0 ; x < w ; x++)
                    {
                    v = BitmapF[x, y];
                    pa = v.A;
                    pR = v.R;
                    pG = v.G;
                    pB = v.B;
                    // Alpha acts as a weight. sumA is the total weight, so a pixel with zero alpha
                    // adds nothing to the sums. Means are Σ(a·v) / Σ|a|. For example, alpha {1, 0}
                    // with red {0.4, 0.9} gives a red mean of 0.4.
                    sumA += System.Math.Abs (pa);
                    sumR += pa * pR;
                    sumRabs += pa * System.Math.Abs (pR);
                    sumSqR += pa * pR * pR;
                    // Min and max are taken over all pixels regardless of alpha, so a zero-alpha
                    // pixel still affects them.
                    if (pR < minR)
                        minR = pR;
                    if (pR > maxR)
                        maxR = pR;
                    sumG += pa * pG;
                    sumGabs += pa * System.Math.Abs (pG);
                    sumSqG += pa * pG * pG;
                    if (pG < minG)
                        minG = pG;
                    if (pG > maxG)
                        maxG = pG;
                    sumB += pa * pB;
                    sumBabs += pa * System.Math.Abs (pB);
                    sumSqB += pa * pB * pB;
                    if (pB < minB)
                        minB = pB;
                    if (pB > maxB)
                        maxB = pB;
                    }
                }
            // The reported count is every pixel, not the total alpha weight used as the divisor
            // below. When every alpha is zero, the divisor sumA is zero.
            Int32 n = w * h;
            ArrayOfAnyType<ColorChannel, ArrayStatistics> ch_Statistics =
                new ArrayOfAnyType<ColorChannel, ArrayStatistics> ();
            ch_Statistics[ColorChannel.R] = new ArrayStatistics (n, sumR / sumA, sumRabs / sumA, System.Math.Sqrt ((sumSqR - sumR * sumR / sumA) / sumA), minR, maxR);
            ch_Statistics[ColorChannel.G] = new ArrayStatistics (n, sumG / sumA, sumGabs / sumA, System.Math.Sqrt ((sumSqG - sumG * sumG / sumA) / sumA), minG, maxG);
            ch_Statistics[ColorChannel.B] = new ArrayStatistics (n, sumB / sumA, sumBabs / sumA, System.Math.Sqrt ((sumSqB - sumB * sumB / sumA) / sumA), minB, maxB);
            return ch_Statistics;
            }

        #region Copy, Crop & Resize

        #region CopyFromBitmap

        /// <summary>
        /// Copy all the content of a bitmap into a target rectangular region located on another image of same or different type.
        /// FrameFromWidth and FrameFromHeight can have positive or egative values. The horizontal and vertical mirrored copies are created.
        /// Target rectangle size is defined with the width and height of FrameFrom. TopLeftTo point and the FrameFrom are non-negative.
        /// The width and the height of the target bitmap BitmapFTo is not checked, so the destination has to be larger then
        /// the union of FrameFrom and TopLeftTo.
        /// </summary>
        public static void CopyFromBitmap (this IBitmapF BitmapFTo, IBitmapF BitmapFFrom, Point TopLeftTo, Rectangle FrameFrom)
            {
            Rectangle RectTo = ToRectangle (TopLeftTo, new Size (System.Math.Abs (FrameFrom.Width), System.Math.Abs (FrameFrom.Height)));
            // The target rectangle is checked before any pixel is written, so an out-of-range
            // target throws and leaves BitmapFTo unchanged. The source frame is not range-checked
            // here.
            if (!ToRectangle (BitmapFTo.Size).Contains (RectTo))
                throw new Exception ("DrawingFormsExtensions.CopyFromBitmap: Target rectangle = " + RectTo.ToString () + " is outside the target bitmap region = " + ToRectangle (BitmapFTo.Size).ToString () + ".");

            // A negative frame width or height makes the source walk left or up from
            // FrameFrom.Left / FrameFrom.Top. The target always walks right and down from
            // TopLeftTo, which produces the mirrored copies the summary describes.
            Int32 signWidthFrom = System.Math.Sign (FrameFrom.Width);
            Int32 signHeightFrom = System.Math.Sign (FrameFrom.Height);
            Int32 absWidthFrom = System.Math.Abs (FrameFrom.Width);
            Int32 absHeightFrom = System.Math.Abs (FrameFrom.Height);
            Int32 xTo;
            Int32 xFrom;
            Int32 yTo = TopLeftTo.Y;
            Int32 yFrom = FrameFrom.Top;
            // The loop counts use absolute sizes, so the pixel count is |Width| * |Height|
            // whatever the direction.
            for (Int32 ih = 0 ; ih < absHeightFrom ; ih++)
                {
                xTo = TopLeftTo.X;
                xFrom = FrameFrom.Left;
                for (Int32 iw = 0 ; iw < absWidthFrom ; iw++)
                    {
                    BitmapFTo[xTo, yTo] = BitmapFFrom[xFrom, yFrom];
                    xFrom += signWidthFrom;
                    xTo++;
                    }
                yFrom += signHeightFrom;
                yTo++;
                }
            }

        #endregion // CopyFromBitmap

        #region Crop

        /// <summary>
        /// Crop a rectangle from a bitmap and return the result.
        /// </summary>
        public static IBitmapF Crop (this IBitmapF BitmapFFrom, Rectangle FrameFrom)
            {
            // The result is created by reflection as the same runtime type as the source, through
            // a (Size, PointF) constructor, and keeps the source resolution. Any type used here
            // must expose that constructor and implement IBitmapF.
            IBitmapF bmpF = ClassExtensions.New (BitmapFFrom.GetType (), new Type[] { typeof (Size), typeof (PointF) }, new Object[] { FrameFrom.Size, BitmapFFrom.Resolution }, (IExceptionRequester)null) as IBitmapF;
            // Cropping is a copy of FrameFrom to the origin of a bitmap exactly the frame's size.
            CopyFromBitmap (bmpF, BitmapFFrom, System.Drawing.Point.Empty, FrameFrom);
            return bmpF;
            }

        /// <summary>
        /// Crop a rectangle from a bitmap and return the result.
        /// </summary>
        public static IBitmapF Crop (this IBitmapF BitmapFFrom, Rectangle FrameFrom, Type TypeTo)
            {
            // As above, but the result type is chosen by the caller. It needs the same (Size,
            // PointF) constructor.
            IBitmapF bmpF = ClassExtensions.New (TypeTo, new Type[] { typeof (Size), typeof (PointF) }, new Object[] { FrameFrom.Size, BitmapFFrom.Resolution }, (IExceptionRequester)null) as IBitmapF;
            CopyFromBitmap (bmpF, BitmapFFrom, System.Drawing.Point.Empty, FrameFrom);
            return bmpF;
            }

        #endregion // Crop

        #endregion // Copy & Crop

        #region Convert To...

        /// <summary>
        /// Convert a floating point 3-channel bitmap to a 48-bit colour bitmap.
        /// </summary>
        public static IBitmap64 ToBitmap48RGB (this IBitmapF BitmapF)
            {
            if (BitmapF is null)
                return null;
            Int32 w = BitmapF.Size.Width;
            Int32 h = BitmapF.Size.Height;
            Bitmap48bppRGB bmp48 = new Bitmap48bppRGB (BitmapF.Size, BitmapF.Resolution);
            BitmapRow48bppRGB bmprow;
            for (Int32 y = 0 ; y < h ; y++)
                {
                // One row wrapper is built per row, and each pixel is converted to Color64
                // individually.
                bmprow = new BitmapRow48bppRGB (bmp48[y]);
                for (Int32 x = 0 ; x < w ; x++)
                    bmprow.SetPixel (x, BitmapF[x, y].ToColor64 ());
                }
            return bmp48;
            }

        /// <summary>
        /// Convert a floating point 3-channel bitmap to a 48-bit colour bitmap.
        /// BitmapF values will be scaled to the range 0..1 using ScalingRange,
        /// then truncated to 0..1, then scaled to 0..65535.
        /// </summary>
        public static IBitmap64 ToBitmap48RGB (this IBitmapF BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> ScalingRange)
            {
            if (BitmapF is null)
                return null;
            // Scaling, clipping to 0..1 and expansion to 0..65535 are all done by the
            // Bitmap48bppRGB constructor.
            return new Bitmap48bppRGB (BitmapF, ScalingRange);
            }

        /// <summary>
        /// Convenience overload that packs three per-channel ranges into the channel array used by
        /// the overload above.
        /// </summary>
        public static IBitmap64 ToBitmap48RGB (this IBitmapF BitmapF, IRangeScalar ScalingRangeR, IRangeScalar ScalingRangeG, IRangeScalar ScalingRangeB)
            {
            ArrayOfAnyType<ColorChannel, IRangeScalar> rangechannel = new ArrayOfAnyType<ColorChannel, IRangeScalar> ();
            rangechannel[ColorChannel.R] = ScalingRangeR;
            rangechannel[ColorChannel.G] = ScalingRangeG;
            rangechannel[ColorChannel.B] = ScalingRangeB;
            return ToBitmap48RGB (BitmapF, rangechannel);
            }

        /// <summary>
        /// Convert a floating point 3-channel bitmap BitmapFrom to a floating point 3-channel bitmap with the requested
        /// size SizeTo, using the requested bitmap interpolation mode BitmapInterpolationMode.
        /// The input BitmapFrom size has the same ratio as the output bitmap size. Both bitmaps cover the same region of the physical space.
        /// </summary>
        public static IBitmapF ToBitmap (this IBitmapF BitmapFrom, Size SizeTo, BitmapInterpolationMode BitmapInterpolationMode)
            {
            // pointf_steps is the ratio between the old and new sizes. Dividing the resolution by
            // it, and stretching by its reciprocal, keeps both bitmaps covering the same physical
            // region, as the summary requires.
            PointF pointf_steps = SizeRatio (ToSizeF (BitmapFrom.Size), SizeTo);
            PointF pointf_resolution = Divide (BitmapFrom.Resolution, pointf_steps);
            Rectangle rect = BitmapFrom.Size.ToRectangle ();
            IBitmapF bmp_To = new BitmapFloatARGB (SizeTo, pointf_resolution);
            CoordinateSystemF csf_Transformation = new CoordinateSystemF ();
            csf_Transformation.StretchSystem (ToReciprocal (pointf_steps), System.Drawing.PointF.Empty);
            bmp_To.Assign (BitmapFrom, csf_Transformation, BitmapInterpolationMode);
            return bmp_To;
            }

        #endregion

        /// <summary>
        /// Map the BitmapF 3-channel colour components from ScalingRange to the range 0..1, and optionally
        /// truncate the resulting range to 0..1.
        /// </summary>
        /// <param name="BitmapF">A 3-channel bitmap.</param>
        /// <param name="ScalingRange">The range of BitmapF colour values to be mapped to the range 0..1. ScalingRange values must differ.</param>
        /// <param name="Truncate">If true, the resulting colour range will be truncated to 0..1.</param>
        public static IBitmapF ScaleTo01 (this IBitmapF BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> ScalingRange, Boolean Truncate)
            {
            if (BitmapF is null)
                return BitmapF;
            Size sz = BitmapF.Size;
            // A null channel range falls back to 0..1, which leaves that channel's values
            // unchanged.
            IRangeScalar r_R = ScalingRange[ColorChannel.R] is not null ? ScalingRange[ColorChannel.R] : RangeScalar.Zero2One;
            IRangeScalar r_G = ScalingRange[ColorChannel.G] is not null ? ScalingRange[ColorChannel.G] : RangeScalar.Zero2One;
            IRangeScalar r_B = ScalingRange[ColorChannel.B] is not null ? ScalingRange[ColorChannel.B] : RangeScalar.Zero2One;
            Single minR = r_R.Min.ToFloat ();
            // A zero or negative width is replaced by 1, so the division below never divides by
            // zero. Such a channel is only shifted by its minimum.
            Single widR = r_R.Width > 0 ? r_R.Width.ToFloat () : 1;
            Single minG = r_G.Min.ToFloat ();
            Single widG = r_G.Width > 0 ? r_G.Width.ToFloat () : 1;
            Single minB = r_B.Min.ToFloat ();
            Single widB = r_B.Width > 0 ? r_B.Width.ToFloat () : 1;
            for (Int32 y = 0 ; y < sz.Height ; y++)
                {
                for (Int32 x = 0 ; x < sz.Width ; x++)
                    {
                    ColorF v = BitmapF[x, y];
                    // Linear map (v - min) / width. For a range of 100..300, a value of 200
                    // becomes 0.5, and 300 becomes 1. The bitmap is changed in place, and the same
                    // instance is returned.
                    BitmapF[x, y] = ColorF.FromArgb ((v.R - minR) / widR, (v.G - minG) / widG, (v.B - minB) / widB, Truncate);
                    }
                }
            return BitmapF;
            }

        /// <summary>
        /// Map the BitmapF three-channel colour components from the range 0..1, to the requested colour range.
        /// No truncation occurs in this function. Alpha-channel is not scaled.
        /// </summary>
        /// <param name="BitmapF">A 3-channel bitmap.</param>
        /// <param name="ScalingRange">The range to which the BitmapF colour values 0..1 are mapped. ScalingRange values must differ.</param>
        public static IBitmapF ScaleFrom01 (this IBitmapF BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> ScalingRange)
            {
            if (BitmapF is null)
                return BitmapF;
            Size sz = BitmapF.Size;
            // The null and non-positive width fallbacks mirror ScaleTo01, so a round trip through
            // both with the same ranges restores the values.
            IRangeScalar r_R = ScalingRange[ColorChannel.R] is not null ? ScalingRange[ColorChannel.R] : RangeScalar.Zero2One;
            IRangeScalar r_G = ScalingRange[ColorChannel.G] is not null ? ScalingRange[ColorChannel.G] : RangeScalar.Zero2One;
            IRangeScalar r_B = ScalingRange[ColorChannel.B] is not null ? ScalingRange[ColorChannel.B] : RangeScalar.Zero2One;
            Single minR = r_R.Min.ToFloat ();
            Single widR = r_R.Width > 0 ? r_R.Width.ToFloat () : 1;
            Single minG = r_G.Min.ToFloat ();
            Single widG = r_G.Width > 0 ? r_G.Width.ToFloat () : 1;
            Single minB = r_B.Min.ToFloat ();
            Single widB = r_B.Width > 0 ? r_B.Width.ToFloat () : 1;
            for (Int32 y = 0 ; y < sz.Height ; y++)
                {
                for (Int32 x = 0 ; x < sz.Width ; x++)
                    {
                    ColorF v = BitmapF[x, y];
                    // Inverse of ScaleTo01: min + v * width. With a range of 100..300, 0.5 becomes
                    // 200. No truncation is done here.
                    BitmapF[x, y] = ColorF.FromArgb (minR + v.R * widR, minG + v.G * widG, minB + v.B * widB);
                    }
                }
            return BitmapF;
            }

        /// <summary>
        /// Translate a colour matrix on a 3-channel bitmap.
        /// </summary>
        public static void Translate (this IBitmapF BitmapF, ColorMatrix ColorMatrix)
            {
            Translate (BitmapF, ColorMatrix, (ProgressEventHandler)null);
            }

        /// <summary>
        /// Translate a colour matrix on a 3-channel bitmap.
        /// </summary>
        public static void Translate (this IBitmapF BitmapF, ColorMatrix ColorMatrix, ProgressEventHandler ProgressEventHandler)
            {
            Int32 sx = BitmapF.Size.Width;
            Int32 sy = BitmapF.Size.Height;
            // Progress is reported once per column, with a maximum of sx. The handler receives the
            // same args object as sender and as argument.
            ProgressEventArgs pea = ProgressEventHandler is null ? null : new ProgressEventArgs ("Translating bitmap color", 0, sx) { CancelSupported = true };
            // The outer loop runs over columns so that each progress step stands for one finished
            // column.
            for (Int32 ix = 0 ; ix < sx ; ix++)
                {
                for (Int32 iy = 0 ; iy < sy ; iy++)
                    BitmapF[ix, iy] = Translate (BitmapF[ix, iy], ColorMatrix);
                if (ProgressEventHandler is not null)
                    {
                    pea.Value = ix;
                    ProgressEventHandler (pea, pea);
                    // After cancellation the bitmap stays half translated: columns 0..ix are
                    // changed and the rest are left as they were.
                    if (pea.Cancel)
                        return;
                    }
                }
            }

        /// <summary>
        /// Translate the colours of a 3-channel bitmap with a colour translator.
        /// </summary>
        public static void Translate (this IBitmapF BitmapF, Func<ColorF, ColorF> ColorTranslator)
            {
            Translate (BitmapF, ColorTranslator, (ProgressEventHandler)null);
            }

        /// <summary>
        /// Translate the colours of a 3-channel bitmap with a colour translator.
        /// </summary>
        public static void Translate (this IBitmapF BitmapF, Func<ColorF, ColorF> ColorTranslator, ProgressEventHandler ProgressEventHandler)
            {
            Int32 sx = BitmapF.Size.Width;
            Int32 sy = BitmapF.Size.Height;
            // Same column-wise progress and cancellation rule as the colour-matrix overload.
            ProgressEventArgs pea = ProgressEventHandler is null ? null : new ProgressEventArgs ("Translating bitmap color", 0, sx) { CancelSupported = true };
            for (Int32 ix = 0 ; ix < sx ; ix++)
                {
                for (Int32 iy = 0 ; iy < sy ; iy++)
                    BitmapF[ix, iy] = ColorTranslator (BitmapF[ix, iy]);
                if (ProgressEventHandler is not null)
                    {
                    pea.Value = ix;
                    ProgressEventHandler (pea, pea);
                    if (pea.Cancel)
                        return;
                    }
                }
            }

        /// <summary>
        /// This function does not deal with the color (no color translator here).
        /// It returns a gray ColorF, where the red, green and blue component are the same.
        /// </summary>
        public static void Translate (this IBitmapF BitmapF, Func<ColorF, Single> ColorTranslator)
            {
            Translate (BitmapF, ColorTranslator, (ProgressEventHandler)null);
            }

        /// <summary>
        /// This function does not deal with the color (no color translator here).
        /// It returns a gray ColorF, where the red, green and blue component are the same.
        /// </summary>
        public static void Translate (this IBitmapF BitmapF, Func<ColorF, Single> ColorTranslator, ProgressEventHandler ProgressEventHandler)
            {
            Int32 sx = BitmapF.Size.Width;
            Int32 sy = BitmapF.Size.Height;
            ProgressEventArgs pea = ProgressEventHandler is null ? null : new ProgressEventArgs ("Translating bitmap color", 0, sx) { CancelSupported = true };
            Single gray;
            ColorF cf;
            for (Int32 ix = 0 ; ix < sx ; ix++)
                {
                for (Int32 iy = 0 ; iy < sy ; iy++)
                    {
                    cf = BitmapF[ix, iy];
                    gray = ColorTranslator (cf);
                    // The original alpha is kept, and the single translator result is written to
                    // all three colour channels.
                    BitmapF[ix, iy] = ColorF.FromArgb (cf.A, gray, gray, gray);
                    }
                if (ProgressEventHandler is not null)
                    {
                    pea.Value = ix;
                    ProgressEventHandler (pea, pea);
                    if (pea.Cancel)
                        return;
                    }
                }
            }

        /// <summary>
        /// Debug function showing the three channel BitmapF contents in a table.
        /// Each row is preceded by the row index. Each column is topped by the column index.
        /// Alpha-channel is ignored.
        /// </summary>
        public static void Dump (this IBitmapF BitmapF, IUnitCast uc, TextWriter Writer)
            {
            BitmapF.Dump (uc, true, Writer);
            }

        /// <summary>
        /// Debug function showing the three channel BitmapF contents in a table.
        /// Each row is preceded by the row index. Each column is topped by the column index.
        /// Alpha-channel is ignored.
        /// </summary>
        public static void Dump (this IBitmapF BitmapF, IUnitCast uc, Boolean ShowUnitText, TextWriter Writer)
            {
            // A unit that is null, or that is not a colour-channel unit, is replaced by the
            // standard colour-channel unit, so every value is formatted in a known unit.
            if (uc is null || uc.Id.Guid != UnitId.ColorChannel.Guid)
                uc = Basics.Unit.ColorChannel.Standard;
            Int32 sx = BitmapF.Size.Width;
            Int32 sy = BitmapF.Size.Height;
            Writer.WriteLine ("\n-float------------------------------------------------ " + BitmapF.Size.ToString ());
            Writer.Write ("\niX ->");
            for (Int32 ix = 0 ; ix < sx ; ix++)
                Writer.Write ("     " + ix.ToString ("000") + "     |");
            Writer.Write ("\niY  |");
            for (Int32 ix = 0 ; ix < sx ; ix++)
                Writer.Write ("   R    G    B   |");
            for (Int32 iy = 0 ; iy < sy ; iy++)
                {
                Writer.WriteLine ("");
                Writer.Write (iy.ToString ("000 :"));
                for (Int32 ix = 0 ; ix < sx ; ix++)
                    {
                    Writer.Write (
                        Basics.Unit.UnitStringFromSI (BitmapF[ix, iy].R, ShowUnitText, uc) + " " +
                        Basics.Unit.UnitStringFromSI (BitmapF[ix, iy].G, ShowUnitText, uc) + " " +
                        Basics.Unit.UnitStringFromSI (BitmapF[ix, iy].B, ShowUnitText, uc) + " |");
                    }
                }
            Writer.Write ("\niX ->");
            for (Int32 ix = 0 ; ix < sx ; ix++)
                Writer.Write ("     " + ix.ToString ("000") + "     |");
            Writer.WriteLine ("");
            }

        /// <summary>
        /// Debug function showing the three channel BitmapF contents in a table.
        /// Each row is preceded by the row index. Each column is topped by the column index.
        /// Alpha-channel is ignored.
        /// </summary>
        public static String Dump (this IBitmapF BitmapF)
            {
            return BitmapF.Dump (Basics.Unit.ColorChannel[" "]);
            }

        /// <summary>
        /// Debug function showing the three channel BitmapF contents in a table.
        /// Each row is preceded by the row index. Each column is topped by the column index.
        /// Alpha-channel is ignored.
        /// </summary>
        public static String Dump (this IBitmapF BitmapF, IUnitCast uc)
            {
            return BitmapF.Dump (uc, true);
            }

        /// <summary>
        /// Debug function showing the three channel BitmapF contents in a table.
        /// Each row is preceded by the row index. Each column is topped by the column index.
        /// Alpha-channel is ignored.
        /// </summary>
        public static String Dump (this IBitmapF BitmapF, IUnitCast uc, Boolean ShowUnitText)
            {
            System.IO.MemoryStream mem = new System.IO.MemoryStream ();
            System.IO.TextWriter tw = new System.IO.StreamWriter (mem);
            BitmapF.Dump (uc, ShowUnitText, tw);
            tw.Flush ();
            // The buffer is copied out before the writer is disposed, because disposing the writer
            // also closes mem.
            System.IO.MemoryStream m = new System.IO.MemoryStream (mem.ToArray ());
            tw.Dispose ();
            tw = null;
            m.Position = 0;
            System.IO.StreamReader sr = new System.IO.StreamReader (m);
            String s = sr.ReadToEnd ();
            sr.Dispose ();
            m.Dispose ();
            return s;
            }


        /// <summary>
        /// Compare all pixels for equality of all permitted channels, with a tolerance.
        /// If their regions are not the same, return false.
        /// Return true for two null bitmaps.
        /// Return false when comparing a bitmap with null.
        /// </summary>
        public static Boolean SameAs (this IBitmapF BitmapF1, IBitmapF BitmapF2, Single Tolerance)
            {
            if (BitmapF1 is null && BitmapF2 is null)
                return true;
            if (BitmapF1 is null || BitmapF2 is null)
                return false;
            // Sizes are compared first, so the pixel loops below only index coordinates that exist
            // in both bitmaps. The first differing pixel ends the scan.
            if (BitmapF1.Size != BitmapF2.Size)
                return false;
            Size sz = BitmapF1.Size;
            for (Int32 iy = 0 ; iy < sz.Height ; iy++)
                {
                for (Int32 ix = 0 ; ix < sz.Width ; ix++)
                    {
                    if (!BitmapF1[ix, iy].SameAs (BitmapF2[ix, iy], Tolerance))
                        return false;
                    }
                }
            return true;
            }

        /// <summary>
        /// Compare all pixels for equality of all permitted channels without tolerance.
        /// If their regions are not the same, return false.
        /// Return true for two null bitmaps.
        /// Return false when comparing a bitmap with null.
        /// </summary>
        public static Boolean SameAs (this IBitmapF BitmapF1, IBitmapF BitmapF2)
            {
            if (BitmapF1 is null && BitmapF2 is null)
                return true;
            if (BitmapF1 is null || BitmapF2 is null)
                return false;
            // Same size check and early exit as the tolerant overload.
            if (BitmapF1.Size != BitmapF2.Size)
                return false;
            Size sz = BitmapF1.Size;
            for (Int32 iy = 0 ; iy < sz.Height ; iy++)
                {
                for (Int32 ix = 0 ; ix < sz.Width ; ix++)
                    {
                    if (!BitmapF1[ix, iy].SameAs (BitmapF2[ix, iy]))
                        return false;
                    }
                }
            return true;
            }

        /// <summary>
        /// This test pattern is used to crosscheck the implementation of color composition.
        /// </summary>
        public static void AssignColorCounter (this IBitmapF BitmapF)
            {
            Int32 sx = BitmapF.Size.Width;
            Int32 sy = BitmapF.Size.Height;
            Single fsx = sx - 1;
            Single fsy = sy - 1;
            for (Int32 ix = 0 ; ix < sx ; ix++)
                for (Int32 iy = 0 ; iy < sy ; iy++)
                    {
                    // Red runs 0..1 across x and green runs 0..1 down y. Blue equals y/fsy +
                    // x/fsx/100, so y dominates it and x adds at most 0.01. At the bottom right
                    // corner blue is 1.01. A width or height of 1 makes fsx or fsy zero.
                    BitmapF[ix, iy] = ColorF.FromArgb (1, ix / fsx, iy / fsy, (ix / fsx + 100 * iy / fsy) / 100);
                    }
            }

        /// <summary>
        /// Normalize the distance from the center in the range of 0..1.
        /// Then blend ColorCenter and ColorCorner using that normalized distance.
        /// In other words colour is graded from ColorCenter at the center, to ColorCorner in the corners.
        /// </summary>
        public static void AssignScaledCounter (this IBitmapF BitmapF, ColorF ColorCenter, ColorF ColorCorner)
            {
            Int32 sx = BitmapF.Size.Width;
            Int32 sy = BitmapF.Size.Height;
            Single fcx = 0.5f * sx;
            Single fcy = 0.5f * sy;
            // The factors are chosen so that dist = 2 * ((dx/sx)² + (dy/sy)²), which is 0 at the
            // center and 1 at the corners. For 10×10 at pixel (0, 0): dx = dy = -5, and 25 * 0.02
            // * 2 = 1.
            Single fsx = 2f / sx / sx;
            Single fsy = 2f / sy / sy;
            ColorF c;
            Single dist;
            for (Int32 ix = 0 ; ix < sx ; ix++)
                for (Int32 iy = 0 ; iy < sy ; iy++)
                    {
                    dist = (ix - fcx) * (ix - fcx) * fsx + (iy - fcy) * (iy - fcy) * fsy;
                    // Between the center and a corner, dist stays within 0..1.
                    c = Blend (ColorCenter, ColorCorner, dist);
                    BitmapF[ix, iy] = c;
                    }
            }

        /// <summary>
        /// Add random absolute noise to the red, green and blue color channels.
        /// </summary>
        public static void AddNoiseAbsolute (this IBitmapF BitmapF, Single NoiseAbsolute)
            {
            Random ran = Rd;
            Int32 sx = BitmapF.Size.Width;
            Int32 sy = BitmapF.Size.Height;
            ColorF c;
            for (Int32 ix = 0 ; ix < sx ; ix++)
                for (Int32 iy = 0 ; iy < sy ; iy++)
                    {
                    c = BitmapF[ix, iy];
                    // Uniform noise in [-NoiseAbsolute, NoiseAbsolute) is drawn independently for
                    // each channel. The trailing true requests the same 0..1 truncation as the
                    // Truncate flag in ScaleTo01.
                    BitmapF[ix, iy] = ColorF.FromArgb (((Single)ran.NextDouble () * 2 - 1) * NoiseAbsolute + c.R,
                        ((Single)ran.NextDouble () * 2 - 1) * NoiseAbsolute + c.G,
                        ((Single)ran.NextDouble () * 2 - 1) * NoiseAbsolute + c.B, true);
                    }
            }

        /// <summary>
        /// Add random absolute noise to the red, green and blue color channels.
        /// </summary>
        public static void AddNoiseAbsolute (this IBitmapF BitmapF, Single NoiseAbsoluteR, Single NoiseAbsoluteG, Single NoiseAbsoluteB)
            {
            Random ran = Rd;
            Int32 sx = BitmapF.Size.Width;
            Int32 sy = BitmapF.Size.Height;
            ColorF c;
            for (Int32 ix = 0 ; ix < sx ; ix++)
                for (Int32 iy = 0 ; iy < sy ; iy++)
                    {
                    c = BitmapF[ix, iy];
                    // Per-channel amplitudes, with otherwise the same uniform noise and truncation
                    // as the single-amplitude overload.
                    BitmapF[ix, iy] = ColorF.FromArgb (((Single)ran.NextDouble () * 2 - 1) * NoiseAbsoluteR + c.R,
                        ((Single)ran.NextDouble () * 2 - 1) * NoiseAbsoluteG + c.G,
                        ((Single)ran.NextDouble () * 2 - 1) * NoiseAbsoluteB + c.B, true);
                    }
            }

        /// <summary>
        /// Add random Gaussian absolute noise to the red, green and blue color channels.
        /// </summary>
        public static void AddNoiseGaussianAbsolute (this IBitmapF BitmapF, Single StandardDeviationAbsolute)
            {
            AddNoiseGaussianAbsolute (BitmapF, 0, StandardDeviationAbsolute);
            }

        /// <summary>
        /// One offset and one deviation are applied to all three channels.
        /// </summary>
        public static void AddNoiseGaussianAbsolute (this IBitmapF BitmapF, Single Offset, Single StandardDeviationAbsolute)
            {
            AddNoiseGaussianAbsolute (BitmapF, Offset, Offset, Offset, StandardDeviationAbsolute, StandardDeviationAbsolute, StandardDeviationAbsolute);
            }

        public static void AddNoiseGaussianAbsolute (this IBitmapF BitmapF, Single StandardDeviationAbsoluteR, Single StandardDeviationAbsoluteG, Single StandardDeviationAbsoluteB)
            {
            AddNoiseGaussianAbsolute (BitmapF, 0, 0, 0, StandardDeviationAbsoluteR, StandardDeviationAbsoluteG, StandardDeviationAbsoluteB);
            }

        public static void AddNoiseGaussianAbsolute (this IBitmapF BitmapF, Single OffsetR, Single OffsetG, Single OffsetB, Single StandardDeviationAbsoluteR, Single StandardDeviationAbsoluteG, Single StandardDeviationAbsoluteB)
            {
            // Negative standard deviations are taken as their magnitude.
            StandardDeviationAbsoluteR = System.Math.Abs (StandardDeviationAbsoluteR);
            StandardDeviationAbsoluteG = System.Math.Abs (StandardDeviationAbsoluteG);
            StandardDeviationAbsoluteB = System.Math.Abs (StandardDeviationAbsoluteB);
            RandomNormal ran = RdN;
            Int32 sx = BitmapF.Size.Width;
            Int32 sy = BitmapF.Size.Height;
            ColorF c;
            for (Int32 ix = 0 ; ix < sx ; ix++)
                for (Int32 iy = 0 ; iy < sy ; iy++)
                    {
                    c = BitmapF[ix, iy];
                    // The Gaussian draw has mean Offset, so a non-zero offset also shifts the
                    // channel's average.
                    BitmapF[ix, iy] = ColorF.FromArgb (ran.NextDouble (OffsetR, StandardDeviationAbsoluteR).ToFloat () + c.R,
                        ran.NextDouble (OffsetG, StandardDeviationAbsoluteG).ToFloat () + c.G,
                        ran.NextDouble (OffsetB, StandardDeviationAbsoluteB).ToFloat () + c.B, true);
                    }
            }

        public static void AddNoiseGaussianRelative (this IBitmapF BitmapF, Single StandardDeviationRelative)
            {
            RandomNormal ran = RdN;
            Int32 sx = BitmapF.Size.Width;
            Int32 sy = BitmapF.Size.Height;
            ColorF c;
            for (Int32 ix = 0 ; ix < sx ; ix++)
                for (Int32 iy = 0 ; iy < sy ; iy++)
                    {
                    c = BitmapF[ix, iy];
                    // Multiplicative noise: each channel is scaled by a Gaussian factor with mean
                    // 1. A value of zero stays zero.
                    BitmapF[ix, iy] = ColorF.FromArgb (((Single)ran.NextDouble (0, StandardDeviationRelative) + 1) * c.R,
                        ((Single)ran.NextDouble (0, StandardDeviationRelative) + 1) * c.G,
                        ((Single)ran.NextDouble (0, StandardDeviationRelative) + 1) * c.B, true);
                    }
            }

        /// <summary>
        /// Add random relative noise to the red, green and blue color channels.
        /// </summary>
        public static void AddNoiseRelative (this IBitmapF BitmapF, Single NoiseRelative)
            {
            Random ran = Rd;
            Int32 sx = BitmapF.Size.Width;
            Int32 sy = BitmapF.Size.Height;
            ColorF c;
            for (Int32 ix = 0 ; ix < sx ; ix++)
                for (Int32 iy = 0 ; iy < sy ; iy++)
                    {
                    c = BitmapF[ix, iy];
                    // Multiplicative uniform noise: each channel is scaled by a factor in [1 -
                    // NoiseRelative, 1 + NoiseRelative). Zero values stay zero.
                    BitmapF[ix, iy] = ColorF.FromArgb ((((Single)ran.NextDouble () * 2 - 1) * NoiseRelative + 1) * c.R,
                        (((Single)ran.NextDouble () * 2 - 1) * NoiseRelative + 1) * c.G,
                        (((Single)ran.NextDouble () * 2 - 1) * NoiseRelative + 1) * c.B, true);
                    }
            }

        /// <summary>
        /// Create a float bitmap table that contains colors, where each color is displayed on a square bitmap area.
        /// </summary>
        /// <param name="BitmapF">The bitmap on which the table is created.</param>
        /// <param name="FrameColor">Color of the frame, use a NaN color if you do not want a frame drawn.</param>
        /// <param name="NumberOfColumns">Number of columns on the table. Must be 1 to Color.Length.</param>
        /// <param name="Color">The colors to be displayed in the squares.</param>
        public static void AssignTable (this IBitmapF BitmapF, ColorF FrameColor, Int32 NumberOfColumns, params ColorF[] Color)
            {
            String estr = "DrawingFormsExtensions.AssignTable: ";
            if (Color is null)
                throw new Exception (estr + "Color array cannot be null.");
            if (Color.Length < 1)
                throw new Exception (estr + "Invalid Color array R.Length = " + Color.Length.ToString () + ".");
            Int32 n = Color.Length;
            // The column count is clamped to 1..n, so a count of zero, a negative count or an
            // oversized count is accepted.
            NumberOfColumns = System.Math.Max (1, System.Math.Min (n, NumberOfColumns));
            // The row count is ceil(n / columns). For example, 7 colours in 3 columns gives (7 -
            // 1) / 3 + 1 = 3 rows.
            Int32 m = (n - 1) / NumberOfColumns + 1; // Number of rows.
            Int32 sw = BitmapF.Size.Width;
            Int32 sh = BitmapF.Size.Height;
            // Cell sizes are fractional. Truncating both cell edges to Int32 makes neighbouring
            // cells meet without gaps or overlap.
            Single dw = (Single)sw / (Single)NumberOfColumns;
            Single dh = (Single)sh / (Single)m;
            Single x0 = 0;
            Single x1 = dw;
            Single y0 = 0;
            Single y1 = dh;
            Int32 xi0;
            Int32 yi0;
            Int32 xi1;
            Int32 yi1;
            ColorF c;
            for (Int32 i = 0 ; i < n ; i++)
                {
                c = Color[i];
                xi0 = (Int32)x0;
                yi0 = (Int32)y0;
                xi1 = (Int32)x1;
                yi1 = (Int32)y1;
                for (Int32 iy = yi0 ; iy < yi1 ; iy++)
                    {
                    for (Int32 ix = xi0 ; ix < xi1 ; ix++)
                        {
                        BitmapF[ix, iy] = c;
                        }
                    }
                // The frame is drawn on the outermost pixels inside each cell, so a framed cell
                // keeps its size.
                if (!FrameColor.IsNaN)
                    {
                    for (Int32 ix = xi0 ; ix < xi1 ; ix++)
                        {
                        BitmapF[ix, yi0] = FrameColor;
                        BitmapF[ix, yi1 - 1] = FrameColor;
                        }
                    for (Int32 iy = yi0 ; iy < yi1 ; iy++)
                        {
                        BitmapF[xi0, iy] = FrameColor;
                        BitmapF[xi1 - 1, iy] = FrameColor;
                        }
                    }
                x0 = x1;
                x1 += dw;
                // When the next cell would pass the right edge, the fill moves to the next row.
                if (x1 > sw)
                    {
                    y0 = y1;
                    // Stops once the rows are exhausted, even if colours remain.
                    if (y0 >= sh)
                        return;
                    y1 += dh;
                    // The last row is clamped to the bitmap height, so accumulated float error
                    // cannot index past the bottom.
                    if (y1 > sh)
                        y1 = sh;
                    x0 = 0;
                    x1 = dw;
                    }
                }
            }

        /// <summary>
        /// Assign BitmapF with with ColorF values created by IndexToColor as a function of pixel(x,y) coordinates.
        /// </summary>
        public static void Assign (this IBitmapF BitmapF, Func<Int32, Int32, ColorF> IndexToColor)
            {
            Int32 sx = BitmapF.Size.Width;
            Int32 sy = BitmapF.Size.Height;
            // IndexToColor is called exactly once per pixel, column by column.
            for (Int32 ix = 0 ; ix < sx ; ix++)
                for (Int32 iy = 0 ; iy < sy ; iy++)
                    BitmapF[ix, iy] = IndexToColor (ix, iy);
            }

        /// <summary>
        /// Affine transform the bmpF2 bitmap into the bmpF1 bitmap.
        /// bmpF.Resolution is irrelevant.
        /// </summary>
        public static void Assign (this IBitmapF bmpF1, ColorF A, IBitmapF bmpF2, ColorF B2)
            {
            // Only the overlap of the two sizes is written. Pixels of bmpF1 outside it keep their
            // values.
            Int32 sx = System.Math.Min (bmpF1.Size.Width, bmpF2.Size.Width);
            Int32 sy = System.Math.Min (bmpF1.Size.Height, bmpF2.Size.Height);
            Single ar = A.R;
            Single ag = A.G;
            Single ab = A.B;
            Single br = B2.R;
            Single bg = B2.G;
            Single bb = B2.B;
            ColorF cbmp2;
            for (Int32 ix = 0 ; ix < sx ; ix++)
                for (Int32 iy = 0 ; iy < sy ; iy++)
                    {
                    cbmp2 = bmpF2[ix, iy];
                    // Per-channel affine map: A + B2 * source. For example, A.R = 0.1 and B2.R = 2
                    // turn a source red of 0.3 into 0.7.
                    bmpF1[ix, iy] = ColorF.FromArgb (ar + br * cbmp2.R, ag + bg * cbmp2.G, ab + bb * cbmp2.B);
                    }
            }
        }
    }
