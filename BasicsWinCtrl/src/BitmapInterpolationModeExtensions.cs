/*
 * Extension methods on BitmapInterpolationMode give each mode a display name, tooltip text and
 * icon for the UI, and map it to a per-point sampling function for ColorF or ColorDbl bitmaps.
 * Each sampling function takes a source bitmap, a fractional source point and the polygon that one
 * target pixel covers in the source, and returns a colour. Bilinear and bicubic use only the
 * point, while weighted average and least-square plane also use the polygon. Interpolate drives a
 * whole transform: it walks the target row by row, maps each pixel into the source through the
 * CoordinateSystemF, calls the ColorF function chosen by ToMethodF and reports progress per row.
 * The bicubic functions share one lazily built 4×4 linear system that fits a cubic through four
 * samples.
 */
using System;
using System.Drawing;

namespace BasicsWinCtrl
{
    using Basics;
    using Numerics;
    using static DrawingFormsExtensions;

    public static class BitmapInterpolationModeExtensions
    {
        /// <summary>
        /// Any value without its own case, including a value outside the enum, falls back to the
        /// enum's ToString() text.
        /// </summary>
        public static string DisplayName(this BitmapInterpolationMode InterpolationMode)
        {
            switch (InterpolationMode)
            {
                case BitmapInterpolationMode.BiLinear:
                    return "Bi-linear";
                case BitmapInterpolationMode.BiCubic:
                    return "Bi-cubic";
                case BitmapInterpolationMode.WeightedAverage:
                    return "Weighted average";
                case BitmapInterpolationMode.LeastSquarePlane:
                    return "Least square plane";
            }
            return InterpolationMode.ToString();
        }

        /// <summary>
        /// Like DisplayName, any mode without its own case gets its ToString() text instead of a
        /// description.
        /// </summary>
        public static string ToolTipText(this BitmapInterpolationMode InterpolationMode)
        {
            switch (InterpolationMode)
            {
                case BitmapInterpolationMode.BiLinear:
                    return "Linear approximations of pixel values both in horizontal and vertical direction are used.";
                case BitmapInterpolationMode.BiCubic:
                    return "Cubic approximations of pixel values both in horizontal and vertical direction are used.";
                case BitmapInterpolationMode.WeightedAverage:
                    return "Average of the projected pixel using intersection area as averaging weight.";
                case BitmapInterpolationMode.LeastSquarePlane:
                    return "Least square fit of the plane across the pixel values is used to interpolate.";
            }
            return InterpolationMode.ToString();
        }

        /// <summary>
        /// Modes without their own case get the Empty predefined icon rather than null, so callers
        /// can always assign the result.
        /// </summary>
        public static Icon ToIcon(this BitmapInterpolationMode InterpolationMode)
        {
            switch (InterpolationMode)
            {
                case BitmapInterpolationMode.BiLinear:
                    return Resources.Icons.PreDef.PixelInterpolationLinear;
                case BitmapInterpolationMode.BiCubic:
                    return Resources.Icons.PreDef.PixelInterpolationCubic;
                case BitmapInterpolationMode.WeightedAverage:
                    return Resources.Icons.PreDef.PixelInterpolationAverage;
                case BitmapInterpolationMode.LeastSquarePlane:
                    return Resources.Icons.PreDef.PixelInterpolationPlane;
            }
            return Resources.Icons.PreDef.Empty;
        }

        /// <summary>
        /// Returns null for LeastSquarePlane and for any undefined value; Interpolate checks for
        /// that null and throws instead of calling it.
        /// </summary>
        public static BitmapInterpolationMethodF ToMethodF(this BitmapInterpolationMode InterpolationMode)
        {
            switch (InterpolationMode)
            {
                case BitmapInterpolationMode.BiLinear:
                    return ToPointInterpolationF_BiLinear;
                case BitmapInterpolationMode.BiCubic:
                    return ToPointInterpolationF_BiCubic;
                case BitmapInterpolationMode.WeightedAverage:
                    return ToPointInterpolationF_WeightedAverage;
                case BitmapInterpolationMode.LeastSquarePlane:
                    break;
            }
            return null;
        }


        /// <summary>
        /// Same mapping as ToMethodF but to the ColorDbl functions; LeastSquarePlane and undefined
        /// values give null here too.
        /// </summary>
        public static BitmapInterpolationMethodDbl ToMethodDbl(this BitmapInterpolationMode InterpolationMode)
        {
            switch (InterpolationMode)
            {
                case BitmapInterpolationMode.BiLinear:
                    return ToPointInterpolationDbl_BiLinear;
                case BitmapInterpolationMode.BiCubic:
                    return ToPointInterpolationDbl_BiCubic;
                case BitmapInterpolationMode.WeightedAverage:
                    return ToPointInterpolationDbl_WeightedAverage;
                case BitmapInterpolationMode.LeastSquarePlane:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Blends the up to four pixels whose indices come from ToIntMin and ToIntMax of each
        /// coordinate. PixelRegion is not used, which lets the other methods fall back to this one
        /// with their own arguments.
        /// </summary>
        private static ColorF ToPointInterpolationF_BiLinear(IBitmapF BitmapF, PointF ptF, PolygonF PixelRegion)
        {
            Size BitmapF_Size = BitmapF.Size;

            // SmallX and LargX bracket ptF.X; when both give the same index the horizontal weight
            // below becomes 1, so only the SmallX column contributes.
            int SmallX = ptF.X.ToIntMin();
            int LargX = ptF.X.ToIntMax();
            // Only one of the two edge adjustments runs per axis, because of the else; a
            // right-edge overrun is pulled back before a negative left index is considered.
            if (LargX >= BitmapF_Size.Width) --LargX;
            // exclude outer most pixels because interpolation does not have valid references
            else if (SmallX < 0) ++SmallX;

            // The vertical axis uses the same bracketing and edge adjustment as the horizontal
            // one, against Height instead of Width.
            int SmallY = ptF.Y.ToIntMin();
            int LargY = ptF.Y.ToIntMax();
            if (LargY >= BitmapF_Size.Height) --LargY;
            else if (SmallY < 0) ++SmallY;

            // The four corners are named by X then Y: SmallLarg is column SmallX, row LargY.
            ColorF SmallSmall = BitmapF[SmallX, SmallY];
            ColorF SmallLarg = BitmapF[SmallX, LargY];
            ColorF LargSmall = BitmapF[LargX, SmallY];
            ColorF LargLarg = BitmapF[LargX, LargY];

            // SmallW is the weight of the SmallX column and 1 - SmallW that of the LargX column;
            // for example LargX 6 and ptF.X 5.3 give SmallW 0.7, so the left pixels count 70% and
            // the right ones 30%.
            float SmallW = (LargX != SmallX) ? LargX - ptF.X : 1f;
            float SmallH = (LargY != SmallY) ? LargY - ptF.Y : 1f;

            // Each channel is blended across X first, separately for the SmallY and LargY rows,
            // and the two row results are then blended across Y with SmallH; all four channels
            // including alpha use the same weights.
            return ColorF.FromArgb
            (
                (SmallSmall.A * SmallW + LargSmall.A * (1 - SmallW)) * SmallH + (SmallLarg.A * SmallW + LargLarg.A * (1 - SmallW)) * (1 - SmallH),
                (SmallSmall.R * SmallW + LargSmall.R * (1 - SmallW)) * SmallH + (SmallLarg.R * SmallW + LargLarg.R * (1 - SmallW)) * (1 - SmallH),
                (SmallSmall.G * SmallW + LargSmall.G * (1 - SmallW)) * SmallH + (SmallLarg.G * SmallW + LargLarg.G * (1 - SmallW)) * (1 - SmallH),
                (SmallSmall.B * SmallW + LargSmall.B * (1 - SmallW)) * SmallH + (SmallLarg.B * SmallW + LargLarg.B * (1 - SmallW)) * (1 - SmallH)
            );
        }

        /// <summary>
        /// Same weighting as the ColorF version, but without the edge adjustments, so index bounds
        /// are left to the BitmapDbl indexer, and the result is built from the red, green and blue
        /// channels only.
        /// </summary>
        private static ColorDbl ToPointInterpolationDbl_BiLinear(IBitmapDbl BitmapDbl, PointF ptF, PolygonF PixelRegion)
        {
            int SmallX = ptF.X.ToIntMin();
            int LargX = ptF.X.ToIntMax();
            int SmallY = ptF.Y.ToIntMin();
            int LargY = ptF.Y.ToIntMax();

            ColorDbl SmallSmall = BitmapDbl[SmallX, SmallY];
            ColorDbl SmallLarg = BitmapDbl[SmallX, LargY];
            ColorDbl LargSmall = BitmapDbl[LargX, SmallY];
            ColorDbl LargLarg = BitmapDbl[LargX, LargY];

            // The 1f literal is widened to double; with equal indices the single SmallX column or
            // SmallY row takes the full weight.
            double SmallW = (LargX != SmallX) ? LargX - ptF.X : 1f;
            double SmallH = (LargY != SmallY) ? LargY - ptF.Y : 1f;

            return ColorDbl.FromArgb
            (
                (SmallSmall.R * SmallW + LargSmall.R * (1 - SmallW)) * SmallH + (SmallLarg.R * SmallW + LargLarg.R * (1 - SmallW)) * (1 - SmallH),
                (SmallSmall.G * SmallW + LargSmall.G * (1 - SmallW)) * SmallH + (SmallLarg.G * SmallW + LargLarg.G * (1 - SmallW)) * (1 - SmallH),
                (SmallSmall.B * SmallW + LargSmall.B * (1 - SmallW)) * SmallH + (SmallLarg.B * SmallW + LargLarg.B * (1 - SmallW)) * (1 - SmallH)
            );
        }

        /// <summary>
        /// Backing field for LinEqu_BiCubic; it stays null until the property is first read and is
        /// then reused by every bicubic call.
        /// </summary>
        private static LinearEquSystem LinEqu_BiCubic_;
        private static LinearEquSystem LinEqu_BiCubic
        {
            get
            {
                // Each row is [1, t, t², t³] for t = -1, 0, 1, 2, so solving it against four
                // samples taken at those positions gives the coefficients of the cubic that passes
                // through all four.
                if (LinEqu_BiCubic_ == null) LinEqu_BiCubic_ = new LinearEquSystem(new double[,]
                {
                    {1.0,-1.0,1,-1.0},
                    {1.0,0.0,0.0,0.0},
                    {1.0,1.0,1.0,1.0},
                    {1.0,2.0,4.0,8.0},
                });
                return LinEqu_BiCubic_;
            }
        }

        /// <summary>
        /// Fits cubics through a 4×4 block of pixels around ptF: one per row across X, then one
        /// across the four row results along Y. It falls back to bilinear when the bitmap or the
        /// block does not have enough pixels.
        /// </summary>
        private static ColorF ToPointInterpolationF_BiCubic(IBitmapF BitmapF, PointF ptF, PolygonF PixelRegion)
        {
            Size BitmapF_Size = BitmapF.Size;

            // A 4×4 block cannot fit in a bitmap narrower or lower than 4 pixels, so such bitmaps
            // always use bilinear.
            if (BitmapF_Size.Width < 4 || BitmapF_Size.Height < 4)
                return ToPointInterpolationF_BiLinear(BitmapF, ptF, PixelRegion);

            // The block is SSS, SmallX, LargX, LLL across and SSS2, SmallY, LargY, LLL2 down; for
            // example SmallX 5 and LargX 6 give SpanX 1, SSS 4 and LLL 7, matching the sample
            // positions t = -1, 0, 1, 2 relative to SmallX.
            int SmallX = ptF.X.ToIntMin();
            int LargX = ptF.X.ToIntMax();
            int SpanX = LargX - SmallX;
            int SSS = SmallX - SpanX;
            int LLL = LargX + SpanX;
            int SmallY = ptF.Y.ToIntMin();
            int LargY = ptF.Y.ToIntMax();
            int SpanY = LargY - SmallY;
            int SSS2 = SmallY - SpanY;
            int LLL2 = LargY + SpanY;
            // Any part of the block outside the bitmap sends the point to bilinear, which has its
            // own edge handling.
            if (!(SSS >= 0 && LLL < BitmapF_Size.Width && SSS2 >= 0 && LLL2 < BitmapF_Size.Height)) return ToPointInterpolationF_BiLinear(BitmapF, ptF, PixelRegion);
            // With both spans zero the point sits on a single pixel, which is returned unchanged,
            // alpha included.
            if (SpanX == 0 && SpanY == 0) return BitmapF[SmallX, SmallY];

            double RowInterRed, InterInterRed, InterInterInterRed, InterRed, InterInterInterInterRed;
            double RowInterGrn, InterInterGrn, InterInterInterGrn, InterGrn, InterInterInterInterGrn;
            double RowInterBlu, InterInterBlu, InterInterInterBlu, InterBlu, InterInterInterInterBlu;

            // One Polynomial is reused: each solve replaces its coefficients before the next Fct
            // evaluation.
            Polynomial polynom = new Polynomial();

            // With SpanX 0, SSS equals SmallX, so only the single column at SmallX is sampled over
            // the four rows and the cubic is evaluated at the Y offset alone.
            if (SpanX == 0)
            {
                ColorF R1C1 = BitmapF[SSS, SSS2];
                ColorF R2C1 = BitmapF[SSS, SmallY];
                ColorF R3C1 = BitmapF[SSS, LargY];
                ColorF R4C1 = BitmapF[SSS, LLL2];

                // Fct is evaluated at the offset from SmallY, the sample at t = 0, so an offset of
                // 0.4 lands between the second and third samples.
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R1C1.R, R2C1.R, R3C1.R, R4C1.R });
                InterInterInterInterRed = polynom.Fct(ptF.Y - SmallY);

                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R1C1.G, R2C1.G, R3C1.G, R4C1.G });
                InterInterInterInterGrn = polynom.Fct(ptF.Y - SmallY);

                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R1C1.B, R2C1.B, R3C1.B, R4C1.B });
                InterInterInterInterBlu = polynom.Fct(ptF.Y - SmallY);
            }
            else if (SpanY == 0)
            {
                // With SpanY 0, SSS2 equals SmallY, so one row is sampled across the four columns
                // and the cubic is evaluated at the X offset alone.
                ColorF R1C1 = BitmapF[SSS, SSS2];
                ColorF R1C2 = BitmapF[SmallX, SSS2];
                ColorF R1C3 = BitmapF[LargX, SSS2];
                ColorF R1C4 = BitmapF[LLL, SSS2];

                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R1C1.R, R1C2.R, R1C3.R, R1C4.R });
                InterInterInterInterRed = polynom.Fct(ptF.X - SmallX);

                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R1C1.G, R1C2.G, R1C3.G, R1C4.G });
                InterInterInterInterGrn = polynom.Fct(ptF.X - SmallX);

                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R1C1.B, R1C2.B, R1C3.B, R1C4.B });
                InterInterInterInterBlu = polynom.Fct(ptF.X - SmallX);
            }
            else
            {
                // General case: all 16 pixels of the block, named R for row (Y) and C for column
                // (X).
                ColorF R1C1 = BitmapF[SSS, SSS2];
                ColorF R1C2 = BitmapF[SmallX, SSS2];
                ColorF R1C3 = BitmapF[LargX, SSS2];
                ColorF R1C4 = BitmapF[LLL, SSS2];

                ColorF R2C1 = BitmapF[SSS, SmallY];
                ColorF R2C2 = BitmapF[SmallX, SmallY];
                ColorF R2C3 = BitmapF[LargX, SmallY];
                ColorF R2C4 = BitmapF[LLL, SmallY];

                ColorF R3C1 = BitmapF[SSS, LargY];
                ColorF R3C2 = BitmapF[SmallX, LargY];
                ColorF R3C3 = BitmapF[LargX, LargY];
                ColorF R3C4 = BitmapF[LLL, LargY];

                ColorF R4C1 = BitmapF[SSS, LLL2];
                ColorF R4C2 = BitmapF[SmallX, LLL2];
                ColorF R4C3 = BitmapF[LargX, LLL2];
                ColorF R4C4 = BitmapF[LLL, LLL2];

                // Each of the four rows is first reduced to one value at ptF.X; the fifth solve
                // fits a cubic through those four row values and evaluates it at ptF.Y.
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R1C1.R, R1C2.R, R1C3.R, R1C4.R });
                RowInterRed = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R2C1.R, R2C2.R, R2C3.R, R2C4.R });
                InterRed = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R3C1.R, R3C2.R, R3C3.R, R3C4.R });
                InterInterRed = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R4C1.R, R4C2.R, R4C3.R, R4C4.R });
                InterInterInterRed = polynom.Fct(ptF.X - SmallX);
                // The four row results stand in for the samples at t = -1, 0, 1, 2 along Y, the
                // same positions the row fits used along X.
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { RowInterRed, InterRed, InterInterRed, InterInterInterRed });
                InterInterInterInterRed = polynom.Fct(ptF.Y - SmallY);

                // Green repeats the red steps with the G channel of the same 16 pixels.
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R1C1.G, R1C2.G, R1C3.G, R1C4.G });
                RowInterGrn = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R2C1.G, R2C2.G, R2C3.G, R2C4.G });
                InterGrn = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R3C1.G, R3C2.G, R3C3.G, R3C4.G });
                InterInterGrn = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R4C1.G, R4C2.G, R4C3.G, R4C4.G });
                InterInterInterGrn = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { RowInterGrn, InterGrn, InterInterGrn, InterInterInterGrn });
                InterInterInterInterGrn = polynom.Fct(ptF.Y - SmallY);

                // Blue repeats the red steps with the B channel.
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R1C1.B, R1C2.B, R1C3.B, R1C4.B });
                RowInterBlu = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R2C1.B, R2C2.B, R2C3.B, R2C4.B });
                InterBlu = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R3C1.B, R3C2.B, R3C3.B, R3C4.B });
                InterInterBlu = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R4C1.B, R4C2.B, R4C3.B, R4C4.B });
                InterInterInterBlu = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { RowInterBlu, InterBlu, InterInterBlu, InterInterInterBlu });
                InterInterInterInterBlu = polynom.Fct(ptF.Y - SmallY);
            }

            // The results are not clamped, so a cubic overshoot can give values outside the range
            // of the input pixels. Alpha is interpolated bi-linearly.
            return ColorF.FromArgb
            (
                ToPointInterpolationF_BiLinear(BitmapF, ptF, PixelRegion).A,
                InterInterInterInterRed.ToFloat(),
                InterInterInterInterGrn.ToFloat(),
                InterInterInterInterBlu.ToFloat()
            );
        }

        /// <summary>
        /// Same row-then-column cubic fit as the ColorF version, but with no bitmap size or block
        /// bounds check before the reads and no bilinear fallback.
        /// </summary>
        private static ColorDbl ToPointInterpolationDbl_BiCubic(IBitmapDbl BitmapDbl, PointF ptF, PolygonF PixelRegion)
        {
            int SmallX = ptF.X.ToIntMin();
            int LargX = ptF.X.ToIntMax();
            int SpanX = LargX - SmallX;
            int SSS = SmallX - SpanX;
            int LLL = LargX + SpanX;
            int SmallY = ptF.Y.ToIntMin();
            int LargY = ptF.Y.ToIntMax();
            int SpanY = LargY - SmallY;
            int SSS2 = SmallY - SpanY;
            int LLL2 = LargY + SpanY;

            // A point on a single pixel returns that pixel's ColorDbl unchanged.
            if (SpanX == 0 && SpanY == 0) return BitmapDbl[SmallX, SmallY];

            double RowInterRed, InterInterRed, InterInterInterRed, InterRed, InterInterInterInterRed;
            double RowInterGrn, InterInterGrn, InterInterInterGrn, InterGrn, InterInterInterInterGrn;
            double RowInterBlu, InterInterBlu, InterInterInterBlu, InterBlu, InterInterInterInterBlu;

            Polynomial polynom = new Polynomial();

            // The single-column and single-row cases mirror the ColorF version, with SSS equal to
            // SmallX or SSS2 equal to SmallY.
            if (SpanX == 0)
            {
                ColorDbl R1C1 = BitmapDbl[SSS, SSS2];
                ColorDbl R2C1 = BitmapDbl[SSS, SmallY];
                ColorDbl R3C1 = BitmapDbl[SSS, LargY];
                ColorDbl R4C1 = BitmapDbl[SSS, LLL2];

                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R1C1.R, R2C1.R, R3C1.R, R4C1.R });
                InterInterInterInterRed = polynom.Fct(ptF.Y - SmallY);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R1C1.G, R2C1.G, R3C1.G, R4C1.G });
                InterInterInterInterGrn = polynom.Fct(ptF.Y - SmallY);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R1C1.B, R2C1.B, R3C1.B, R4C1.B });
                InterInterInterInterBlu = polynom.Fct(ptF.Y - SmallY);
            }
            else if (SpanY == 0)
            {
                ColorDbl R1C1 = BitmapDbl[SSS, SSS2];
                ColorDbl R1C2 = BitmapDbl[SmallX, SSS2];
                ColorDbl R1C3 = BitmapDbl[LargX, SSS2];
                ColorDbl R1C4 = BitmapDbl[LLL, SSS2];

                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R1C1.R, R1C2.R, R1C3.R, R1C4.R });
                InterInterInterInterRed = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R1C1.G, R1C2.G, R1C3.G, R1C4.G });
                InterInterInterInterGrn = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R1C1.B, R1C2.B, R1C3.B, R1C4.B });
                InterInterInterInterBlu = polynom.Fct(ptF.X - SmallX);
            }
            else
            {
                ColorDbl R1C1 = BitmapDbl[SSS, SSS2];
                ColorDbl R1C2 = BitmapDbl[SmallX, SSS2];
                ColorDbl R1C3 = BitmapDbl[LargX, SSS2];
                ColorDbl R1C4 = BitmapDbl[LLL, SSS2];

                ColorDbl R2C1 = BitmapDbl[SSS, SmallY];
                ColorDbl R2C2 = BitmapDbl[SmallX, SmallY];
                ColorDbl R2C3 = BitmapDbl[LargX, SmallY];
                ColorDbl R2C4 = BitmapDbl[LLL, SmallY];

                ColorDbl R3C1 = BitmapDbl[SSS, LargY];
                ColorDbl R3C2 = BitmapDbl[SmallX, LargY];
                ColorDbl R3C3 = BitmapDbl[LargX, LargY];
                ColorDbl R3C4 = BitmapDbl[LLL, LargY];

                ColorDbl R4C1 = BitmapDbl[SSS, LLL2];
                ColorDbl R4C2 = BitmapDbl[SmallX, LLL2];
                ColorDbl R4C3 = BitmapDbl[LargX, LLL2];
                ColorDbl R4C4 = BitmapDbl[LLL, LLL2];

                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R1C1.R, R1C2.R, R1C3.R, R1C4.R });
                RowInterRed = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R2C1.R, R2C2.R, R2C3.R, R2C4.R });
                InterRed = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R3C1.R, R3C2.R, R3C3.R, R3C4.R });
                InterInterRed = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R4C1.R, R4C2.R, R4C3.R, R4C4.R });
                InterInterInterRed = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { RowInterRed, InterRed, InterInterRed, InterInterInterRed });
                InterInterInterInterRed = polynom.Fct(ptF.Y - SmallY);

                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R1C1.G, R1C2.G, R1C3.G, R1C4.G });
                RowInterGrn = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R2C1.G, R2C2.G, R2C3.G, R2C4.G });
                InterGrn = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R3C1.G, R3C2.G, R3C3.G, R3C4.G });
                InterInterGrn = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R4C1.G, R4C2.G, R4C3.G, R4C4.G });
                InterInterInterGrn = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { RowInterGrn, InterGrn, InterInterGrn, InterInterInterGrn });
                InterInterInterInterGrn = polynom.Fct(ptF.Y - SmallY);

                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R1C1.B, R1C2.B, R1C3.B, R1C4.B });
                RowInterBlu = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R2C1.B, R2C2.B, R2C3.B, R2C4.B });
                InterBlu = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R3C1.B, R3C2.B, R3C3.B, R3C4.B });
                InterInterBlu = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { R4C1.B, R4C2.B, R4C3.B, R4C4.B });
                InterInterInterBlu = polynom.Fct(ptF.X - SmallX);
                polynom.Coeff = LinEqu_BiCubic.solve(new double[] { RowInterBlu, InterBlu, InterInterBlu, InterInterInterBlu });
                InterInterInterInterBlu = polynom.Fct(ptF.Y - SmallY);
            }

            // Only the three colour channels are passed, unlike the ColorF version which adds a
            // bilinear alpha.
            return ColorDbl.FromArgb
            (
                InterInterInterInterRed,
                InterInterInterInterGrn,
                InterInterInterInterBlu
            );
        }

        /// <summary>
        /// Averages every bitmap pixel that PixelRegion overlaps, weighted by the overlapping area,
        /// so a footprint covering several source pixels blends all of them.
        /// </summary>
        private static ColorF ToPointInterpolationF_WeightedAverage(IBitmapF BitmapF, PointF ptF, PolygonF PixelRegion)
        {
            // Normalize orders the bounding box of the polygon so Width and Height can be compared
            // below.
            RectangleF OuterRec = PixelRegion.ToOuterRectangleF().Normalize();

            // A footprint under 2 pixels in either direction is sampled with bilinear instead of
            // the area average.
            if (OuterRec.Width < 2 || OuterRec.Height < 2)
                return ToPointInterpolationF_BiLinear(BitmapF, ptF, PixelRegion);

            // Restricting to the bitmap keeps the loop indices inside BitmapF, so footprint parts
            // beyond the edge add no weight.
            Rectangle InnerRec = OuterRec.ToRectangle().Restrict(new Rectangle(new Point(0, 0), BitmapF.Size));

            #region initialization
            double Weight = 1, TotalWeight = 0, Alpha = 0, Red = 0, Green = 0, Blue = 0;
            // A unit pixel square placed around the origin; MoveBy shifts it to each pixel
            // position inside the loop.
            PolygonF PixelPolygon = DrawingFormsExtensions.ToRectangle(new PointF(0, 0), new SizeF(1, 1), ContentAlignment.MiddleCenter).ToPolygon();
            #endregion

            for (int y = InnerRec.Top; y < InnerRec.Bottom; y++)
                for (int x = InnerRec.Left; x < InnerRec.Right; x++)
                {
                    // The weight is the area shared by pixel (x, y) and the footprint, between 0
                    // and 1; for example a pixel half covered gives 0.5 and one that is not
                    // touched gives 0 and is skipped.
                    Weight = PixelPolygon.MoveBy(x, y).IntersectingPolygon(PixelRegion).Area;

                    if (Weight > 0)
                    {
                        TotalWeight += Weight;
                        ColorF bp = BitmapF[x, y];
                        Alpha += Weight * bp.A;
                        Red += Weight * bp.R;
                        Green += Weight * bp.G;
                        Blue += Weight * bp.B;
                    }
                }

            // When no pixel overlaps the footprint there is nothing to divide by, so ColorF.Empty
            // is returned.
            if (TotalWeight == 0) return ColorF.Empty;

            // Dividing by TotalWeight normalises the sums; for example weights 0.5 and 1.5 on red
            // values 10 and 30 give (5 + 45) / 2 = 25.
            return ColorF.FromArgb((float)(Alpha / TotalWeight), (float)(Red / TotalWeight), (float)(Green / TotalWeight), (float)(Blue / TotalWeight));
        }

        /// <summary>
        /// Same area-weighted average as the ColorF version, working on ColorDbl and falling back
        /// to the ColorDbl bilinear function.
        /// </summary>
        private static ColorDbl ToPointInterpolationDbl_WeightedAverage(IBitmapDbl BitmapDbl, PointF ptF, PolygonF PixelRegion)
        {
            RectangleF OuterRec = PixelRegion.ToOuterRectangleF().Normalize();

            // Footprints under 2 pixels wide or high use the ColorDbl bilinear sampling.
            if (OuterRec.Width < 2 || OuterRec.Height < 2)
                return ToPointInterpolationDbl_BiLinear(BitmapDbl, ptF, PixelRegion);

            Rectangle InnerRec = OuterRec.ToRectangle().Restrict(new Rectangle(new Point(0, 0), BitmapDbl.Size));

            #region initialization
            double Weight = 1, TotalWeight = 0, Alpha = 0, Red = 0, Green = 0, Blue = 0;
            PolygonF PixelPolygon = DrawingFormsExtensions.ToRectangle(new PointF(0, 0), new SizeF(1, 1), ContentAlignment.MiddleCenter).ToPolygon();
            #endregion

            for (int y = InnerRec.Top; y < InnerRec.Bottom; y++)
                for (int x = InnerRec.Left; x < InnerRec.Right; x++)
                {
                    Weight = PixelPolygon.MoveBy(x, y).IntersectingPolygon(PixelRegion).Area;

                    if (Weight > 0)
                    {
                        TotalWeight += Weight;
                        ColorDbl bp = BitmapDbl[x, y];
                        Alpha += Weight * bp.A;
                        Red += Weight * bp.R;
                        Green += Weight * bp.G;
                        Blue += Weight * bp.B;
                    }
                }

            if (TotalWeight == 0) return ColorDbl.Empty;

            // No float conversion is needed here because ColorDbl takes the double sums directly.
            return ColorDbl.FromArgb(Alpha / TotalWeight, Red / TotalWeight, Green / TotalWeight, Blue / TotalWeight);
        }

        /// <summary>
        /// Gathers every pixel in the footprint's bounding box and computes, per channel, two
        /// coefficients from sums over x, y and the channel; it then combines them with the
        /// distance of ptF from the mean pixel position.
        /// </summary>
        private static ColorF ToPointInterpolationF_LeastSquarePlane(IBitmapF BitmapF, PointF ptF, PolygonF PixelRegion)
        {
            RectangleF OuterRec = PixelRegion.ToOuterRectangleF().Normalize();

            if (OuterRec.Width < 2 || OuterRec.Height < 2)
                return ToPointInterpolationF_BiLinear(BitmapF, ptF, PixelRegion);

            // The box is widened outward with ToIntMin on the top-left and ToIntMax on the
            // bottom-right, then clipped to the bitmap.
            Rectangle ProRec = DrawingFormsExtensions.ToRectangle(new Point(OuterRec.X.ToIntMin(), OuterRec.Y.ToIntMin()),
                 new Point((OuterRec.X + OuterRec.Width).ToIntMax(), (OuterRec.Y + OuterRec.Height).ToIntMax())).
                Restrict(new Rectangle(new Point(0, 0), BitmapF.Size));

            #region init
            double n = 0, sum_x = 0, sum_y = 0, sum_Alpha = 0, sum_Red = 0, sum_Green = 0, sum_Blue = 0;
            double sum_xx = 0, sum_yy = 0, sum_AlphaAlpha = 0, sum_RedRed = 0, sum_GreenGreen = 0, sum_BlueBlue = 0;
            double sum_xy = 0, sum_xAlpha = 0, sum_xRed = 0, sum_xGreen = 0, sum_xBlue = 0;
            double sum_yAlpha = 0, sum_yRed = 0, sum_yGreen = 0, sum_yBlue = 0;
            double B, Alpha, Red, Green, Blue;
            #endregion

            ColorF ca;

            // Both loops use <=, so the Right column and Bottom row of ProRec are included as
            // well.
            for (int y = ProRec.Top; y <= ProRec.Bottom; y++)
                for (int x = ProRec.Left; x <= ProRec.Right; x++)
                {
                    ca = BitmapF[x, y];

                    n++;
                    sum_x += x;
                    sum_y += y;
                    sum_xx += x * x;
                    sum_yy += y * y;

                    sum_Alpha += ca.A;
                    sum_Red += ca.R;
                    sum_Green += ca.G;
                    sum_Blue += ca.B;
                    sum_AlphaAlpha += ca.A * ca.A;
                    sum_RedRed += ca.R * ca.R;
                    sum_GreenGreen += ca.G * ca.G;
                    sum_BlueBlue += ca.B * ca.B;

                    sum_xy += x * y;
                    sum_xAlpha += x * ca.A;
                    sum_xRed += x * ca.R;
                    sum_xGreen += x * ca.G;
                    sum_xBlue += x * ca.B;

                    sum_yAlpha += y * ca.A;
                    sum_yRed += y * ca.R;
                    sum_yGreen += y * ca.G;
                    sum_yBlue += y * ca.B;
                }

            // Terms such as sum_xy * n - sum_x * sum_y are n² times the covariance of x and y; B
            // and the channel coefficient below are quotients of such terms.
            B = -(sum_yAlpha * n * (sum_xy * n - sum_x * sum_y) - sum_yAlpha * n * (sum_yy * n - sum_y * sum_y)) /
                ((sum_xy * n - sum_x * sum_y) * (sum_xy * n - sum_x * sum_y) - (sum_xy * n - sum_x * sum_y) * (sum_yy * n - sum_y * sum_y));
            Alpha = -(sum_yAlpha * n * (sum_xx * n - sum_x * sum_x) - sum_xAlpha * n * (sum_xy * n - sum_x * sum_y)) /
                ((sum_yy * n - sum_y * sum_y) * (sum_xx * n - sum_x * sum_x) - (sum_xy * n - sum_x * sum_y) * (sum_xy * n - sum_x * sum_y));
            // The channel result is B times (mean x - ptF.X) plus the channel coefficient times
            // (mean y - ptF.Y); for example mean x 4, ptF.X 3.5 and B 2 contribute 1.
            double AlphaResult = B * (sum_x / n - ptF.X) + Alpha * (sum_y / n - ptF.Y);

            // Red, green and blue repeat the alpha formulas with their own channel sums; B is
            // overwritten for each channel.
            B = -(sum_yRed * n * (sum_xy * n - sum_x * sum_y) - sum_yRed * n * (sum_yy * n - sum_y * sum_y)) /
                ((sum_xy * n - sum_x * sum_y) * (sum_xy * n - sum_x * sum_y) - (sum_xy * n - sum_x * sum_y) * (sum_yy * n - sum_y * sum_y));
            Red = -(sum_yRed * n * (sum_xx * n - sum_x * sum_x) - sum_xRed * n * (sum_xy * n - sum_x * sum_y)) /
                ((sum_yy * n - sum_y * sum_y) * (sum_xx * n - sum_x * sum_x) - (sum_xy * n - sum_x * sum_y) * (sum_xy * n - sum_x * sum_y));
            double RedResult = B * (sum_x / n - ptF.X) + Red * (sum_y / n - ptF.Y);

            B = -(sum_yGreen * n * (sum_xy * n - sum_x * sum_y) - sum_yGreen * n * (sum_yy * n - sum_y * sum_y)) /
                ((sum_xy * n - sum_x * sum_y) * (sum_xy * n - sum_x * sum_y) - (sum_xy * n - sum_x * sum_y) * (sum_yy * n - sum_y * sum_y));
            Green = -(sum_yGreen * n * (sum_xx * n - sum_x * sum_x) - sum_xGreen * n * (sum_xy * n - sum_x * sum_y)) /
                ((sum_yy * n - sum_y * sum_y) * (sum_xx * n - sum_x * sum_x) - (sum_xy * n - sum_x * sum_y) * (sum_xy * n - sum_x * sum_y));
            double GreenResult = B * (sum_x / n - ptF.X) + Green * (sum_y / n - ptF.Y);

            B = -(sum_yBlue * n * (sum_xy * n - sum_x * sum_y) - sum_yBlue * n * (sum_yy * n - sum_y * sum_y)) /
                ((sum_xy * n - sum_x * sum_y) * (sum_xy * n - sum_x * sum_y) - (sum_xy * n - sum_x * sum_y) * (sum_yy * n - sum_y * sum_y));
            Blue = -(sum_yBlue * n * (sum_xx * n - sum_x * sum_x) - sum_xBlue * n * (sum_xy * n - sum_x * sum_y)) /
                ((sum_yy * n - sum_y * sum_y) * (sum_xx * n - sum_x * sum_x) - (sum_xy * n - sum_x * sum_y) * (sum_xy * n - sum_x * sum_y));
            double BlueResult = B * (sum_x / n - ptF.X) + Blue * (sum_y / n - ptF.Y);

            // ToFloat converts each double result to a ColorF channel.
            return ColorF.FromArgb(AlphaResult.ToFloat(), RedResult.ToFloat(), GreenResult.ToFloat(), BlueResult.ToFloat());
        }
    
        private static ColorDbl ToPointInterpolationDbl_LeastSquarePlane(IBitmapDbl BitmapDbl, PointF ptF, PolygonF PixelRegion)
        {
             return ColorDbl.Empty;
           
        }

        /// <summary>
        /// Fills To by sampling From at the point each target pixel maps to through
        /// CoordinateSystem. Target pixels whose source point is outside From are left as they
        /// were, and progress is reported after each row.
        /// </summary>
        public static void Interpolate(this BitmapInterpolationMode InterpolationMode, IBitmapF To, IBitmapF From, CoordinateSystemF CoordinateSystem, ProgressEventHandler ProgressEventHandler)
        {
            // Undefined enum values are rejected before the method lookup, so the two exceptions
            // tell an unknown mode apart from a known mode without a ColorF function.
            if (!Enum.IsDefined(typeof(BitmapInterpolationMode), InterpolationMode))
                throw new Exception("BitmapInterpolationModeExtensions.Interpolate: InterpolationMode = " + InterpolationMode.ToString() + " not defined.");

            // Any null here, such as for LeastSquarePlane, throws before any pixel of To is
            // written.
            BitmapInterpolationMethodF Method = InterpolationMode.ToMethodF();
            if (Method == null)
                throw new Exception("BitmapInterpolationModeExtensions.Interpolate: Unable the aquire BitmapInterpolationMethodF for InterpolationMode = " + InterpolationMode.ToString() + ".");

            RectangleF FromBitmapRectangleF = DrawingFormsExtensions.ToRectangle(From.Size);
            RectangleF ToRectangleF = DrawingFormsExtensions.ToSizeF(To.Size).ToRectangleF();
            // A unit target pixel is mapped into the source; moving it by the negative of the
            // mapped origin removes the translation, leaving only the footprint's shape, which
            // MoveBy later places at each source point.
            PolygonF PixelRegion = new PolygonF(CoordinateSystem.FromOrg(DrawingFormsExtensions.ToRectangle(new PointF(0f, 0f), new SizeF(1f, 1f), ContentAlignment.MiddleCenter).Points())).MoveBy(CoordinateSystem.FromOrg(new PointF(0, 0)).Negative());
            Rectangle ToRectangle = ToRectangleF.ToRectangle();

            ProgressEventArgs ProgressArgs = null;
            if (ProgressEventHandler != null)
            {
                // The maximum is the target height because the value sent is the current row y.
                ProgressArgs = new ProgressEventArgs("Transforming bitmap", 0, ToRectangle.Height);
                ProgressArgs.CancelSupported = true;
            }

            // Per-pixel failures are counted across the whole bitmap; the 501st one aborts the
            // transform.
            uint ErrorCount = 0;
            const uint MaxErrorCount = 500;

            for (int y = ToRectangle.Top; y < ToRectangle.Bottom; y++)
            {
                // Only the two row ends are mapped through CoordinateSystem; the points between
                // come from linear steps.
                PointF LineStart = CoordinateSystem.FromOrg(new PointF(ToRectangle.Left, y));
                PointF LineEnd = CoordinateSystem.FromOrg(new PointF(ToRectangle.Right, y));
                // Step is the source distance between neighbouring target pixels; for example a
                // width of 100 from (10, 0) to (60, 0) gives (0.5, 0), so the pixel at Left + 4
                // samples (12, 0).
                PointF Step = LineEnd.Subtract(LineStart).Multiply(1f / ToRectangle.Width);

                for (int x = ToRectangle.Left; x < ToRectangle.Right; x++)
                {
                    try
                    {
                        PointF FromPtF = new PointF(LineStart.X + (x - ToRectangle.Left) * Step.X, LineStart.Y + (x - ToRectangle.Left) * Step.Y);
                        // Both the ToIntMin and the ToIntMax corner of the source point must lie
                        // in From, so the sampling functions get neighbours inside the bitmap.
                        if (FromBitmapRectangleF.Contains(FromPtF.X.ToIntMin(), FromPtF.Y.ToIntMin()) && FromBitmapRectangleF.Contains(FromPtF.X.ToIntMax(), FromPtF.Y.ToIntMax()))
                            To[x, y] = Method(From, FromPtF, PixelRegion.MoveBy(FromPtF));
                    }
                    catch (Exception ex)
                    {
                        // A failing pixel keeps its old value; the exception that finally stops
                        // the loop wraps the last caught one.
                        ErrorCount++;
                        if (ErrorCount > MaxErrorCount)
                            throw new Exception("BitmapInterpolationModeExtensions.Interpolate: Too many errors, ErrorCount = " + ErrorCount.ToString() + ".", ex);
                    }
                }

                // The handler runs once per row, with the same ProgressEventArgs object passed as
                // both sender and arguments.
                if (ProgressEventHandler != null)
                {
                    ProgressArgs.Value = y;
                    ProgressEventHandler(ProgressArgs, ProgressArgs);
                    // Cancel returns at once, leaving the rows below this one untouched.
                    if (ProgressArgs.Cancel) return;
                }
            }
        }
    }
}
