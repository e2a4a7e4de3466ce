/*
 * Turns the auto search settings of the bitmap comparer control into texts, icons, units,
 * comparison function types and chart values. Most methods are switches over one enumeration, and
 * any member they do not list falls back to the enum member name or an empty icon.
 * NumberOfParameters, ToAngleDeg and ToShiftPix share one layout of the optimizer vector: shift x,
 * then shift y, then angle. The chart-function methods pass their work on to the extension methods
 * of the function type. ValueGet and GetValue read a search data block to give chart x values and
 * iteration counts, and no method keeps state between calls.
 */
using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    using AS = BitmapManagedComparerAutoSearchWinCtrl;
    using FT = BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes;

    /// <summary>
    /// Names, texts, icons, units and conversions of the settings of the auto search.
    /// </summary>
    public static class BitmapManagedComparerAutoSearchWinCtrlExtensions
    {
        #region AutoSearchTargetValues

        /// <summary>
        /// The comparison result the search optimizes.
        /// </summary>
        public static FT ToFunctionType(this AS.AutoSearchTargetValues Value)
        {
            // Only AverageComparisonValue selects the mean; every other target value, including
            // any added later, is optimized as a passing rate.
            return Value == AS.AutoSearchTargetValues.AverageComparisonValue ? FT.Mean : FT.PassingRate;
        }

        /// <summary>
        /// Unit of the spatial sensitivity of the target value (change per length).
        /// </summary>
        public static IUnitId ToSensitivityUnitId(this AS.AutoSearchTargetValues Value)
        {
            // The target value is not looked at, so every target value reports the same
            // sensitivity unit.
            return UnitId.RateSpatialSensitivity;
        }

        #endregion

        #region AutoSearchTargetModes

        /// <summary>
        /// Texts for menus and tooltips; a member with no case here shows its enum identifier, so
        /// new members still get a readable, if raw, name.
        /// </summary>
        public static string DisplayName(this AS.AutoSearchTargetModes Mode)
        {
            switch (Mode)
            {
                case AS.AutoSearchTargetModes.ArithmeticAverage: return "arithmetic average";
                case AS.AutoSearchTargetModes.GeometricAverage: return "geometric average";
                case AS.AutoSearchTargetModes.Extremum: return "worst color channel";
                default: return Mode.ToString();
            }
        }

        /// <summary>
        /// Gives the same fallback as DisplayName, so a member with no case gets its identifier as
        /// both name and description.
        /// </summary>
        public static string Description(this AS.AutoSearchTargetModes Mode)
        {
            switch (Mode)
            {
                case AS.AutoSearchTargetModes.ArithmeticAverage: return "The target values of the selected color channels are averaged arithmetically.";
                case AS.AutoSearchTargetModes.GeometricAverage: return "The target values of the selected color channels are averaged geometrically.";
                case AS.AutoSearchTargetModes.Extremum: return "The worst target value of the selected color channels is optimized.";
                default: return Mode.ToString();
            }
        }

        /// <summary>
        /// Both averaging modes share the average icon and can only be told apart by their names; a
        /// member with no case gets the empty icon rather than null.
        /// </summary>
        public static Bitmap ToIconBitmap(this AS.AutoSearchTargetModes Mode, IconSize Size)
        {
            switch (Mode)
            {
                case AS.AutoSearchTargetModes.ArithmeticAverage: return Resources.Icons.PreDef.Average.ToBitmap(Size);
                case AS.AutoSearchTargetModes.GeometricAverage: return Resources.Icons.PreDef.Average.ToBitmap(Size);
                case AS.AutoSearchTargetModes.Extremum: return Resources.Icons.PreDef.Max.ToBitmap(Size);
                default: return Resources.Icons.PreDef.Empty.ToBitmap(Size);
            }
        }

        #endregion

        #region AutoSearchParameters

        /// <summary>
        /// Each name matches one of the three vector layouts that NumberOfParameters returns.
        /// </summary>
        public static string DisplayName(this AS.AutoSearchParameters Parameter)
        {
            switch (Parameter)
            {
                case AS.AutoSearchParameters.ShiftOnly: return "shift only";
                case AS.AutoSearchParameters.RotateOnly: return "rotate only";
                case AS.AutoSearchParameters.ShiftAndRotate: return "shift and rotate";
                default: return Parameter.ToString();
            }
        }

        public static string Description(this AS.AutoSearchParameters Parameter)
        {
            switch (Parameter)
            {
                case AS.AutoSearchParameters.ShiftOnly: return "The client is shifted in x and y to optimize the target value.";
                case AS.AutoSearchParameters.RotateOnly: return "The client is rotated about the rotation pole to optimize the target value.";
                case AS.AutoSearchParameters.ShiftAndRotate: return "The client is shifted and rotated to optimize the target value.";
                default: return Parameter.ToString();
            }
        }

        /// <summary>
        /// The shift-and-rotate icon is also used by ChartArguments.ToIconBitmap for the distance
        /// arguments.
        /// </summary>
        public static Bitmap ToIconBitmap(this AS.AutoSearchParameters Parameter, IconSize Size)
        {
            switch (Parameter)
            {
                case AS.AutoSearchParameters.ShiftOnly: return Resources.Icons.PreDef.AutoSearchShiftMaxSameXY.ToBitmap(Size);
                case AS.AutoSearchParameters.RotateOnly: return Resources.Icons.PreDef.RotateRight.ToBitmap(Size);
                case AS.AutoSearchParameters.ShiftAndRotate: return Resources.Icons.PreDef.MoveLeftRightRotation.ToBitmap(Size);
                default: return Resources.Icons.PreDef.Empty.ToBitmap(Size);
            }
        }

        /// <summary>
        /// Length of the parameter vector of the optimizer: [shift x, shift y], [angle] or
        /// [shift x, shift y, angle].
        /// </summary>
        public static int NumberOfParameters(this AS.AutoSearchParameters Parameter)
        {
            switch (Parameter)
            {
                // Two entries, shift x and shift y, read by ToShiftPix at indices 0 and 1.
                case AS.AutoSearchParameters.ShiftOnly: return 2;
                // The single entry is the angle, read by ToAngleDeg at index 0.
                case AS.AutoSearchParameters.RotateOnly: return 1;
                // Shift x and y come first and the angle is at index 2, so the shift indices are
                // the same as in ShiftOnly.
                case AS.AutoSearchParameters.ShiftAndRotate: return 3;
                // With zero length an unknown mode gives the optimizer no parameters, and
                // ToAngleDeg and ToShiftPix return their neutral values without indexing the
                // array.
                default: return 0;
            }
        }

        /// <summary>
        /// Rotation (degrees) of a parameter vector; 0 without rotation.
        /// </summary>
        public static float ToAngleDeg(this AS.AutoSearchParameters Parameter, double[] Parameters)
        {
            // Parameters must hold at least NumberOfParameters entries for the chosen mode; a
            // shorter or null array throws for the rotating modes. Example: ShiftAndRotate with
            // [3.5, -1.0, 0.25] gives 0.25f.
            switch (Parameter)
            {
                case AS.AutoSearchParameters.RotateOnly: return (float)Parameters[0];
                case AS.AutoSearchParameters.ShiftAndRotate: return (float)Parameters[2];
                // ShiftOnly and unknown modes never read the array, so the angle stays 0 and the
                // client keeps its orientation.
                default: return 0f;
            }
        }

        /// <summary>
        /// Shift (pixels) of a parameter vector; empty without shift.
        /// </summary>
        public static PointF ToShiftPix(this AS.AutoSearchParameters Parameter, double[] Parameters)
        {
            // Example: ShiftAndRotate with [3.5, -1.0, 0.25] gives (3.5, -1.0); RotateOnly gives
            // PointF.Empty, which is (0, 0).
            switch (Parameter)
            {
                case AS.AutoSearchParameters.ShiftOnly:
                // Both shifting modes read the same two leading entries; the narrowing casts to
                // float keep only single precision.
                case AS.AutoSearchParameters.ShiftAndRotate: return new PointF((float)Parameters[0], (float)Parameters[1]);
                default: return PointF.Empty;
            }
        }

        #endregion

        #region AutoSearchInitialPositions

        /// <summary>
        /// CurrentPosition keeps the present registration, and each other member names what is
        /// lined up before the search starts.
        /// </summary>
        public static string DisplayName(this AS.AutoSearchInitialPositions Position)
        {
            switch (Position)
            {
                case AS.AutoSearchInitialPositions.CurrentPosition: return "current position";
                case AS.AutoSearchInitialPositions.MatchFrameValueCenter: return "match value centers in frame";
                case AS.AutoSearchInitialPositions.MatchImageValueCenter: return "match value centers of images";
                case AS.AutoSearchInitialPositions.MatchIsocenters: return "match isocenters";
                case AS.AutoSearchInitialPositions.CenterImages: return "center images";
                case AS.AutoSearchInitialPositions.FitFiducials: return "fit fiducials";
                default: return Position.ToString();
            }
        }

        public static string Description(this AS.AutoSearchInitialPositions Position)
        {
            switch (Position)
            {
                case AS.AutoSearchInitialPositions.CurrentPosition: return "The search starts at the current registration.";
                case AS.AutoSearchInitialPositions.MatchFrameValueCenter: return "The search starts where the value centers of the images inside the frame coincide.";
                case AS.AutoSearchInitialPositions.MatchImageValueCenter: return "The search starts where the value centers of the images coincide.";
                case AS.AutoSearchInitialPositions.MatchIsocenters: return "The search starts where the isocenters of the images coincide.";
                case AS.AutoSearchInitialPositions.CenterImages: return "The search starts where the centers of the images coincide.";
                case AS.AutoSearchInitialPositions.FitFiducials: return "The search starts at the registration fitted to the fiducials.";
                default: return Position.ToString();
            }
        }

        /// <summary>
        /// CurrentPosition has no case and gets the empty icon through the default branch.
        /// </summary>
        public static Bitmap ToIconBitmap(this AS.AutoSearchInitialPositions Position, IconSize Size)
        {
            switch (Position)
            {
                case AS.AutoSearchInitialPositions.MatchFrameValueCenter: return Resources.Icons.PreDef.FrameAlignmentCenter.ToBitmap(Size);
                case AS.AutoSearchInitialPositions.MatchImageValueCenter: return Resources.Icons.PreDef.ImageFullWH.ToBitmap(Size);
                case AS.AutoSearchInitialPositions.MatchIsocenters: return Resources.Icons.PreDef.IsoCross.ToBitmap(Size);
                case AS.AutoSearchInitialPositions.CenterImages: return Resources.Icons.PreDef.CenterCross.ToBitmap(Size);
                case AS.AutoSearchInitialPositions.FitFiducials: return Resources.Icons.PreDef.Fiducials.ToBitmap(Size);
                default: return Resources.Icons.PreDef.Empty.ToBitmap(Size);
            }
        }

        #endregion

        #region AutoSearchRotationPoleModes

        /// <summary>
        /// InitialPole and CurrentPole name poles that are not tied to reference image features.
        /// </summary>
        public static string DisplayName(this AS.AutoSearchRotationPoleModes Mode)
        {
            switch (Mode)
            {
                case AS.AutoSearchRotationPoleModes.InitialPole: return "initial pole";
                case AS.AutoSearchRotationPoleModes.CurrentPole: return "current pole";
                case AS.AutoSearchRotationPoleModes.ReferenceIsoCenter: return "reference isocenter";
                case AS.AutoSearchRotationPoleModes.ReferenceFrameCenter: return "reference frame center";
                case AS.AutoSearchRotationPoleModes.ReferenceValueCenter: return "reference value center";
                case AS.AutoSearchRotationPoleModes.ReferenceValueCenterAtFrame: return "reference value center in frame";
                default: return Mode.ToString();
            }
        }

        /// <summary>
        /// The text is built from DisplayName, so it follows any rename there. Example:
        /// ReferenceIsoCenter gives "The client is rotated about the reference isocenter."
        /// </summary>
        public static string Description(this AS.AutoSearchRotationPoleModes Mode)
        {
            return "The client is rotated about the " + Mode.DisplayName() + ".";
        }

        /// <summary>
        /// Both value-center modes share the center cross icon. InitialPole, CurrentPole and any
        /// unlisted member fall to the default, which shows the rotate icon instead of the empty
        /// one.
        /// </summary>
        public static Bitmap ToIconBitmap(this AS.AutoSearchRotationPoleModes Mode, IconSize Size)
        {
            switch (Mode)
            {
                case AS.AutoSearchRotationPoleModes.ReferenceIsoCenter: return Resources.Icons.PreDef.IsoCross.ToBitmap(Size);
                case AS.AutoSearchRotationPoleModes.ReferenceFrameCenter: return Resources.Icons.PreDef.FrameAlignmentCenter.ToBitmap(Size);
                case AS.AutoSearchRotationPoleModes.ReferenceValueCenter:
                case AS.AutoSearchRotationPoleModes.ReferenceValueCenterAtFrame: return Resources.Icons.PreDef.CenterCross.ToBitmap(Size);
                default: return Resources.Icons.PreDef.RotateRight.ToBitmap(Size);
            }
        }

        #endregion

        #region ChartFunctions

        /// <summary>
        /// The comparison result charted; <see cref="AS.ChartFunctions.AutoSearchTargetValue"/>
        /// charts the optimized one.
        /// </summary>
        public static FT ToFunctionType(this AS.ChartFunctions Function, AS.AutoSearchTargetValues TargetValue)
        {
            // Only AutoSearchTargetValue depends on TargetValue; every other chart function maps
            // to a fixed function type whatever is being optimized.
            switch (Function)
            {
                case AS.ChartFunctions.AutoSearchTargetValue: return TargetValue.ToFunctionType();
                case AS.ChartFunctions.Mean: return FT.Mean;
                case AS.ChartFunctions.StdDev: return FT.StdDev;
                case AS.ChartFunctions.FailingRate: return FT.FailingRate;
                case AS.ChartFunctions.FailingRateNeg: return FT.FailingRateNeg;
                case AS.ChartFunctions.FailingRatePos: return FT.FailingRatePos;
                case AS.ChartFunctions.PassedPixels: return FT.PassedPixels;
                case AS.ChartFunctions.FailedPixels: return FT.FailedPixels;
                // Any chart function not listed above is charted as the passing rate.
                default: return FT.PassingRate;
            }
        }

        /// <summary>
        /// Name of the charted value, prefixed with the short name of the comparison type when one
        /// is given.
        /// </summary>
        public static string DisplayName(this AS.ChartFunctions Function, Type BitmapComparerMappingType)
        {
            // The PassingRate target given here never affects the result, because
            // AutoSearchTargetValue, the only case that reads it, is handled before. The other
            // functions take their name from the function type, so chart and comparer names stay
            // the same.
            return Function == AS.ChartFunctions.AutoSearchTargetValue ? "optimized value" : Function.ToFunctionType(AS.AutoSearchTargetValues.PassingRate).DisplayName(BitmapComparerMappingType);
        }

        public static string Description(this AS.ChartFunctions Function)
        {
            // As in DisplayName, the PassingRate argument is only a filler, since the target-value
            // case returns earlier.
            return Function == AS.ChartFunctions.AutoSearchTargetValue ? "The value the search optimizes." : Function.ToFunctionType(AS.AutoSearchTargetValues.PassingRate).Description();
        }

        public static Bitmap ToIconBitmap(this AS.ChartFunctions Function, IconSize Size)
        {
            // The optimized value uses the same Max icon as the Extremum target mode; the other
            // functions use the icon of their function type.
            return Function == AS.ChartFunctions.AutoSearchTargetValue ? Resources.Icons.PreDef.Max.ToBitmap(Size) : Function.ToFunctionType(AS.AutoSearchTargetValues.PassingRate).ToIconBitmap(Size);
        }

        #endregion

        #region ChartFailedIterationModes

        /// <summary>
        /// True when failed iterations are left out of the chart.
        /// </summary>
        public static bool Suppress(this AS.ChartFailedIterationModes Mode)
        {
            // Any mode other than Show suppresses, so SuppressButCount, SupressDoNotCount and any
            // later member all return true; whether suppressed iterations are still counted must
            // be decided from the mode itself.
            return Mode != AS.ChartFailedIterationModes.Show;
        }

        public static string DisplayName(this AS.ChartFailedIterationModes Mode)
        {
            switch (Mode)
            {
                case AS.ChartFailedIterationModes.Show: return "show failed iterations";
                case AS.ChartFailedIterationModes.SuppressButCount: return "suppress failed iterations, count them";
                case AS.ChartFailedIterationModes.SupressDoNotCount: return "suppress failed iterations, do not count them";
                default: return Mode.ToString();
            }
        }

        public static string Description(this AS.ChartFailedIterationModes Mode)
        {
            switch (Mode)
            {
                case AS.ChartFailedIterationModes.Show: return "Iterations that did not improve the target value are charted.";
                case AS.ChartFailedIterationModes.SuppressButCount: return "Iterations that did not improve the target value are left out of the chart, the counter still counts them.";
                case AS.ChartFailedIterationModes.SupressDoNotCount: return "Iterations that did not improve the target value are left out of the chart and not counted.";
                default: return Mode.ToString();
            }
        }

        #endregion

        #region ChartArguments

        public static string DisplayName(this AS.ChartArguments Argument)
        {
            switch (Argument)
            {
                case AS.ChartArguments.CounterIndex: return "counter";
                case AS.ChartArguments.IterationIndex: return "iteration";
                case AS.ChartArguments.DifferentialAngleChange: return "angle change";
                case AS.ChartArguments.AccumulatedAngleChange: return "accumulated angle";
                case AS.ChartArguments.DifferentialShiftedDistance: return "shift change";
                case AS.ChartArguments.AccumulatedShiftedDistance: return "accumulated shift";
                case AS.ChartArguments.DistanceToIsocenterInitialPosition: return "distance to initial position";
                case AS.ChartArguments.TimeSinceStart: return "time";
                default: return Argument.ToString();
            }
        }

        /// <summary>
        /// Short symbols for narrow axis labels; α marks the angle arguments and d the distance to
        /// the initial position.
        /// </summary>
        public static string DisplayShortName(this AS.ChartArguments Argument)
        {
            switch (Argument)
            {
                case AS.ChartArguments.CounterIndex: return "#";
                case AS.ChartArguments.IterationIndex: return "it";
                case AS.ChartArguments.DifferentialAngleChange: return "dα";
                case AS.ChartArguments.AccumulatedAngleChange: return "α";
                case AS.ChartArguments.DifferentialShiftedDistance: return "ds";
                case AS.ChartArguments.AccumulatedShiftedDistance: return "s";
                case AS.ChartArguments.DistanceToIsocenterInitialPosition: return "d";
                case AS.ChartArguments.TimeSinceStart: return "t";
                default: return Argument.ToString();
            }
        }

        public static string Description(this AS.ChartArguments Argument)
        {
            switch (Argument)
            {
                case AS.ChartArguments.CounterIndex: return "Number of the comparison.";
                case AS.ChartArguments.IterationIndex: return "Number of the optimizer iteration.";
                case AS.ChartArguments.DifferentialAngleChange: return "Change of the rotation angle against the previous comparison.";
                case AS.ChartArguments.AccumulatedAngleChange: return "Rotation angle against the start of the search.";
                case AS.ChartArguments.DifferentialShiftedDistance: return "Length of the shift against the previous comparison.";
                case AS.ChartArguments.AccumulatedShiftedDistance: return "Length of the shift against the start of the search.";
                case AS.ChartArguments.DistanceToIsocenterInitialPosition: return "Distance to the initial registration.";
                case AS.ChartArguments.TimeSinceStart: return "Time since the start of the search.";
                default: return Argument.ToString();
            }
        }

        /// <summary>
        /// Counter, iteration and time arguments have no icon of their own and get the empty icon.
        /// </summary>
        public static Bitmap ToIconBitmap(this AS.ChartArguments Argument, IconSize Size)
        {
            switch (Argument)
            {
                case AS.ChartArguments.DifferentialAngleChange:
                case AS.ChartArguments.AccumulatedAngleChange: return Resources.Icons.PreDef.PlaneLineAndAngle.ToBitmap(Size);
                case AS.ChartArguments.DifferentialShiftedDistance:
                case AS.ChartArguments.AccumulatedShiftedDistance:
                // The distance to the initial position shares the shift icon because it is also a
                // length taken from the shift.
                case AS.ChartArguments.DistanceToIsocenterInitialPosition: return Resources.Icons.PreDef.MoveLeftRightRotation.ToBitmap(Size);
                default: return Resources.Icons.PreDef.Empty.ToBitmap(Size);
            }
        }

        /// <summary>
        /// Unit of the argument; distances follow the axis unit.
        /// </summary>
        public static IUnitId ToUnitId(this AS.ChartArguments Argument, AxisUnitModes AxisUnitMode)
        {
            // The units match ValueGet: angles are degree differences, the three distance
            // arguments depend on the axis unit mode, and time is in seconds.
            switch (Argument)
            {
                case AS.ChartArguments.DifferentialAngleChange:
                case AS.ChartArguments.AccumulatedAngleChange: return UnitId.Angle;
                case AS.ChartArguments.DifferentialShiftedDistance:
                case AS.ChartArguments.AccumulatedShiftedDistance:
                case AS.ChartArguments.DistanceToIsocenterInitialPosition: return AxisUnitMode.ToUnitId();
                case AS.ChartArguments.TimeSinceStart: return UnitId.Time;
                // Counter and iteration indices, and any unlisted argument, which ValueGet then
                // charts as the record index, all use the counter-index unit.
                default: return UnitId.CounterIndex;
            }
        }

        /// <summary>
        /// The argument of search record Index of the block (distances converted from pixels
        /// into the axis unit, time in seconds).
        /// </summary>
        public static double ValueGet(this AS.ChartArguments Argument, AS.SearchDataBlock SearchDataBlock, int Index, AxisUnitModes AxisUnitMode, AS.ChartFailedIterationModes ChartFailedIterationMode)
        {
            // Index must be a valid index into SearchData, and SearchDataBlock and its SearchData
            // array must not be null; no argument is checked here.
            AS.SearchData sd = SearchDataBlock.SearchData[Index];
            // The previous record of the first entry is SearchData0 when the block has one,
            // otherwise the entry itself, so differential values at index 0 are zero when there is
            // no starting record.
            AS.SearchData prev = Index > 0 ? SearchDataBlock.SearchData[Index - 1] : (SearchDataBlock.SearchData0 ?? sd);
            // The starting point for accumulated values and time is SearchData0 when present,
            // otherwise the first recorded entry, which makes accumulated values zero at index 0.
            AS.SearchData first = SearchDataBlock.SearchData0 ?? SearchDataBlock.SearchData[0];
            // Gives the Euclidean length of a pixel difference, after converting each component to
            // the axis unit. Example: a difference of (3, 4) pixels in pixel mode gives 5.
            Func<PointF, PointF, double> dist = (a, b) =>
            {
                double dx = a.X - b.X, dy = a.Y - b.Y;
                // The scaling always uses the comparer data of the current record, even when the
                // other point comes from the previous or starting record.
                BitmapComparerData d = sd.BitmapComparerData;
                // Length scaling is applied only when comparer data exist and both resolutions are
                // positive; otherwise the distance stays in pixels, so missing data never divides
                // by zero.
                if (AxisUnitMode == AxisUnitModes.Length && d != null && d.BitmapF_Resolution.X > 0 && d.BitmapF_Resolution.Y > 0)
                {
                    // Each axis is scaled on its own before the length is taken. Example: dx = 100
                    // pixels at an x resolution of 254 gives 100 / 254 × 0.0254 = 0.01.
                    dx = dx / d.BitmapF_Resolution.X * 0.0254; dy = dy / d.BitmapF_Resolution.Y * 0.0254;
                }
                else if (AxisUnitMode == AxisUnitModes.Relative && d != null && d.BitmapF_Size.Width > 0 && d.BitmapF_Size.Height > 0)
                {
                    // Relative mode gives fractions of the bitmap size. Example: 50 pixels across
                    // a width of 200 gives 0.25. With no data or a zero size it falls back to
                    // pixels, like the length case.
                    dx /= d.BitmapF_Size.Width; dy /= d.BitmapF_Size.Height;
                }
                // With unequal x and y scaling the length is taken only after scaling, so a
                // diagonal shift is measured in the chosen unit rather than in pixels.
                return Math.Sqrt(dx * dx + dy * dy);
            };
            switch (Argument)
            {
                case AS.ChartArguments.CounterIndex: return sd.CounterIndex;
                case AS.ChartArguments.IterationIndex: return sd.Iteration;
                // The angle is a plain difference of degrees and is not wrapped. Example: 10° then
                // 12.5° gives 2.5.
                case AS.ChartArguments.DifferentialAngleChange: return sd.AngleDeg - prev.AngleDeg;
                case AS.ChartArguments.AccumulatedAngleChange: return sd.AngleDeg - first.AngleDeg;
                case AS.ChartArguments.DifferentialShiftedDistance: return dist(sd.ShiftPix, prev.ShiftPix);
                case AS.ChartArguments.AccumulatedShiftedDistance: return dist(sd.ShiftPix, first.ShiftPix);
                // This is measured from a zero shift, not from the first record, so it is the
                // length of the whole shift of this record.
                case AS.ChartArguments.DistanceToIsocenterInitialPosition: return dist(sd.ShiftPix, PointF.Empty);
                // The time is in seconds from the starting record, and it is negative if a record
                // is timed before the start.
                case AS.ChartArguments.TimeSinceStart: return (sd.DateTime - first.DateTime).TotalSeconds;
                // An argument with no case here is charted against the position of the record in
                // the block.
                default: return Index;
            }
        }

        #endregion

        #region IterationNumberDisplayModes

        /// <summary>
        /// These names are put into Description, so a rename changes both texts.
        /// </summary>
        public static string DisplayName(this AS.IterationNumberDisplayModes Mode)
        {
            switch (Mode)
            {
                case AS.IterationNumberDisplayModes.Total: return "all iterations";
                case AS.IterationNumberDisplayModes.Succeeded: return "succeeded iterations";
                case AS.IterationNumberDisplayModes.Failed: return "failed iterations";
                default: return Mode.ToString();
            }
        }

        public static string Description(this AS.IterationNumberDisplayModes Mode)
        {
            return "The iteration counter shows the number of " + Mode.DisplayName() + ".";
        }

        /// <summary>
        /// The iteration count that the statistics show for the search data block: all recorded
        /// iterations, those that reduced the objective function, or the others. 0 for no data.
        /// </summary>
        public static int GetValue(this AS.IterationNumberDisplayModes Mode, AS.SearchDataBlock SearchDataBlock)
        {
            // A missing block or a null record array counts as no iterations for every mode.
            if (SearchDataBlock == null || SearchDataBlock.SearchData == null) return 0;
            int total = SearchDataBlock.SearchData.Length, succeeded = 0;
            // Null entries count toward the total but never as succeeded, so they show up among
            // the failed iterations.
            foreach (AS.SearchData sd in SearchDataBlock.SearchData) if (sd != null && sd.ObjectiveFctValueReduced) succeeded++;
            switch (Mode)
            {
                case AS.IterationNumberDisplayModes.Succeeded: return succeeded;
                // Failed is the rest of the total. Example: 5 records with 3 reductions give 3
                // succeeded, 2 failed and 5 in all.
                case AS.IterationNumberDisplayModes.Failed: return total - succeeded;
                // Total and any unlisted mode both return the full record count.
                default: return total;
            }
        }

        #endregion

        #region SearchDataBlock

        public static bool IsNotNullOrEmpty(this AS.SearchDataBlock SearchDataBlock)
        {
            // The block must be non-null before SearchData is read; the result is true only when
            // LengthSafe reports a positive length for the record array.
            return SearchDataBlock != null && SearchDataBlock.SearchData.LengthSafe() > 0;
        }

        #endregion
    }
}
