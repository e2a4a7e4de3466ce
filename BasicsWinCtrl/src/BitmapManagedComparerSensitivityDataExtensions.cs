/*
 * Turns the settings of the sensitivity analysis into display names, units, icons and comparison
 * function types, and computes the values plotted for each run of a sensitivity data block.
 * Dependency types map onto the comparison parameter types by their integer value. The one
 * exception is the data generator's own parameter, which takes its name and unit from the
 * generator. SensitivityValues walks the block's runs and their reference runs side by side and
 * reduces each run to one number with RunValue. It then combines the run value, the reference
 * value and the parameter averages according to the chosen mode.
 */
using System;
using System.Linq;
using Basics;
using Numerics;

namespace BasicsWinCtrl
{
    using SD = BitmapManagedComparerSensitivityData;
    using PT = BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes;
    using FT = BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes;

    /// <summary>
    /// Names, conversions and the evaluation of the settings of the sensitivity analysis.
    /// </summary>
    public static class BitmapManagedComparerSensitivityDataExtensions
    {
        #region SensitivityDependencyTypes

        /// <summary>
        /// The varied parameter of the comparison (same values), undefined for the parameter of
        /// the data generator.
        /// </summary>
        public static PT ToParameterType(this SD.SensitivityDependencyTypes Type)
        {
            // Every dependency type except SensitivityParameter is cast by number, so it must
            // share its integer value with the matching PT member. SensitivityParameter has no
            // counterpart and becomes undefined.
            return Type == SD.SensitivityDependencyTypes.SensitivityParameter ? PT.undefined : (PT)(int)Type;
        }

        /// <summary>
        /// Name of the quantity the sensitivity depends on: the data generator's parameter or the
        /// varied comparison parameter.
        /// </summary>
        public static string DisplayName(this SD.SensitivityDependencyTypes Type, BitmapManagedComparerSensitivityDataGenerator DataGenerator, IBitmapComparerMapping BitmapComparerMapping)
        {
            if (Type == SD.SensitivityDependencyTypes.SensitivityParameter)
                return DataGenerator != null ? DataGenerator.Name : "sensitivity parameter";
            return Type.ToParameterType().DisplayName(BitmapComparerMapping != null ? BitmapComparerMapping.BitmapComparerDataUnitId : null);
        }

        public static string DisplayShortName(this SD.SensitivityDependencyTypes Type, BitmapManagedComparerSensitivityDataGenerator DataGenerator, IBitmapComparerMapping BitmapComparerMapping)
        {
            if (Type == SD.SensitivityDependencyTypes.SensitivityParameter)
                return DataGenerator != null ? DataGenerator.Name : "parameter";
            return Type.ToParameterType().DisplayShortName(BitmapComparerMapping != null ? BitmapComparerMapping.BitmapComparerDataUnitId : null);
        }

        /// <summary>
        /// Unit of the quantity the sensitivity depends on.
        /// </summary>
        public static IUnitId ToUnitId(this SD.SensitivityDependencyTypes Type, BitmapManagedComparerSensitivityDataGenerator DataGenerator, IBitmapComparerMapping BitmapComparerMapping)
        {
            if (Type == SD.SensitivityDependencyTypes.SensitivityParameter)
                return DataGenerator != null && DataGenerator.ParameterUnitRange != null ? DataGenerator.ParameterUnitRange.UnitId : UnitId.NoneSiOnly;
            return Type.ToParameterType().ToUnitId(BitmapComparerMapping != null ? BitmapComparerMapping.Parameter : null);
        }

        #endregion

        #region NamingFlags

        public static string DisplayName(this BitmapManagedComparerSensitivityDataBlock.NamingFlags Flag)
        {
            switch (Flag)
            {
                case BitmapManagedComparerSensitivityDataBlock.NamingFlags.Tolerance: return "tolerance";
                case BitmapManagedComparerSensitivityDataBlock.NamingFlags.Distance: return "distance";
                case BitmapManagedComparerSensitivityDataBlock.NamingFlags.ThresholdMin: return "minimum threshold";
                case BitmapManagedComparerSensitivityDataBlock.NamingFlags.Modification: return "modification";
                case BitmapManagedComparerSensitivityDataBlock.NamingFlags.ReferenceBitmapProjectionMode: return "client projection";
                case BitmapManagedComparerSensitivityDataBlock.NamingFlags.Colors: return "colors";
                // Flags without a text in this switch show their enum name.
                default: return Flag.ToString();
            }
        }

        public static string Description(this BitmapManagedComparerSensitivityDataBlock.NamingFlags Flag)
        {
            return "The " + Flag.DisplayName() + " is added to the names of the data sets.";
        }

        public static System.Drawing.Bitmap ToIconBitmap(this BitmapManagedComparerSensitivityDataBlock.NamingFlags Flag, IconSize Size)
        {
            switch (Flag)
            {
                case BitmapManagedComparerSensitivityDataBlock.NamingFlags.Tolerance: return Resources.Icons.PreDef.Epsilon.ToBitmap(Size);
                case BitmapManagedComparerSensitivityDataBlock.NamingFlags.Distance: return Resources.Icons.PreDef.RangeAbsoluteMm.ToBitmap(Size);
                case BitmapManagedComparerSensitivityDataBlock.NamingFlags.ThresholdMin: return Resources.Icons.PreDef.Threshold.ToBitmap(Size);
                case BitmapManagedComparerSensitivityDataBlock.NamingFlags.Colors: return Resources.Icons.PreDef.ColorBlocksRGBYW.ToBitmap(Size);
                // Modification, ReferenceBitmapProjectionMode and any other flag without a case
                // above get the empty icon.
                default: return Resources.Icons.PreDef.Empty.ToBitmap(Size);
            }
        }

        #endregion

        #region SensitivityValueTypes

        public static FT ToFunctionType(this SD.SensitivityValueTypes Type)
        {
            switch (Type)
            {
                case SD.SensitivityValueTypes.Mean: return FT.Mean;
                case SD.SensitivityValueTypes.StdDev: return FT.StdDev;
                case SD.SensitivityValueTypes.FailingRate: return FT.FailingRate;
                case SD.SensitivityValueTypes.FailingRateNeg: return FT.FailingRateNeg;
                case SD.SensitivityValueTypes.FailingRatePos: return FT.FailingRatePos;
                case SD.SensitivityValueTypes.PassedPixels: return FT.PassedPixels;
                case SD.SensitivityValueTypes.FailedPixels: return FT.FailedPixels;
                // Any value type not listed above maps to the passing rate.
                default: return FT.PassingRate;
            }
        }

        public static string DisplayName(this SD.SensitivityValueTypes Type, IBitmapComparerMapping BitmapComparerMapping)
        {
            // The names are chosen by the mapping's runtime type. Null is passed on when there is
            // no mapping.
            return Type.ToFunctionType().DisplayName(BitmapComparerMapping != null ? BitmapComparerMapping.GetType() : null);
        }

        public static string DisplayShortName(this SD.SensitivityValueTypes Type, IBitmapComparerMapping BitmapComparerMapping)
        {
            return Type.ToFunctionType().DisplayShortName(BitmapComparerMapping != null ? BitmapComparerMapping.GetType() : null);
        }

        /// <summary>
        /// The value of one run: per comparison of the run, the results of the colour channels
        /// compounded (arithmetic or geometric average, or the worst channel), then averaged over
        /// the comparisons.
        /// </summary>
        private static double RunValue(FT Function, SD Run, BitmapManagedComparerAutoSearchWinCtrl.AutoSearchTargetModes Compounding, ColorChannel[] ColorChannels)
        {
            // NaN stands for "no result" when a run has no comparisons or no channels are chosen,
            // and it carries through the arithmetic in SensitivityValues.
            if (Run.BitmapComparerData.LengthSafe() == 0 || ColorChannels.LengthSafe() == 0) return double.NaN;
            // Null comparisons are skipped, so the average covers only the non-null ones. If all
            // of them are null, v is empty and the run is NaN.
            double[] v = Run.BitmapComparerData.Where(bcdx => bcdx != null).Select(bcdx =>
            {
                double[] c = ColorChannels.Select(ccx => Function.ValueGet(bcdx, ccx)).ToArray();
                switch (Compounding)
                {
                    case BitmapManagedComparerAutoSearchWinCtrl.AutoSearchTargetModes.GeometricAverage:
                        // Geometric mean computed as the exponential of the mean logarithm. For
                        // example, channels 0.81 and 1.0 give exp((ln 0.81 + 0) / 2) = 0.9. A
                        // channel of 0 makes the result 0, and a negative channel makes it NaN.
                        return Math.Exp(c.Average(x => Math.Log(x)));
                    case BitmapManagedComparerAutoSearchWinCtrl.AutoSearchTargetModes.Extremum:
                        // The worst channel: the lowest passing rate, the highest of the other measures.
                        return Function == FT.PassingRate || Function == FT.PassedPixels ? c.Min() : c.Max();
                    default:
                        return c.Average();
                }
            }).ToArray();
            return v.Length > 0 ? v.Average() : double.NaN;
        }

        /// <summary>
        /// One value per run of the block: the result of the runs (absolute), of their reference
        /// runs, their difference (optionally relative to the reference value), the sensitivity
        /// (difference per change of the parameter), or the parameter values themselves.
        /// </summary>
        public static double[] SensitivityValues(this SD.SensitivityValueTypes Type, SD.SensitivityValueModes Mode, bool Relative, BitmapManagedComparerAutoSearchWinCtrl.AutoSearchTargetModes Compounding, ColorChannel[] ColorChannels, BitmapManagedComparerSensitivityDataBlock SensitivityDataBlock)
        {
            // A missing run or reference array is treated as empty. With no runs the result is an
            // empty array.
            SD[] runs = SensitivityDataBlock.SensitivityData ?? new SD[0];
            SD[] refs = SensitivityDataBlock.SensitivityDataRef ?? new SD[0];
            FT f = Type.ToFunctionType();
            double[] r = new double[runs.Length];
            for (int i = 0; i < runs.Length; i++)
            {
                // Runs and reference runs are paired by index. A run past the end of the reference
                // array has no reference.
                SD run = runs[i], rf = i < refs.Length ? refs[i] : null;
                double value = run != null ? RunValue(f, run, Compounding, ColorChannels) : double.NaN;
                double reference = rf != null ? RunValue(f, rf, Compounding, ColorChannels) : double.NaN;
                double argument = run != null ? run.ParameterStatistics.Ave : double.NaN;
                // Without a reference, the reference argument is 0 rather than NaN. The argument
                // modes therefore still give a number, while the value modes and the sensitivity
                // give NaN.
                double argumentRef = rf != null ? rf.ParameterStatistics.Ave : 0.0;
                double v;
                switch (Mode)
                {
                    case SD.SensitivityValueModes.AbsoluteValue: v = value; break;
                    case SD.SensitivityValueModes.ReferenceValue: v = reference; break;
                    case SD.SensitivityValueModes.DifferentialValue: v = value - reference; break;
                    case SD.SensitivityValueModes.AbsoluteDifferentialValue: v = Math.Abs(value - reference); break;
                    case SD.SensitivityValueModes.AbsoluteArgument: v = argument; break;
                    case SD.SensitivityValueModes.ReferenceArgument: v = argumentRef; break;
                    case SD.SensitivityValueModes.DifferentialArgument: v = argument - argumentRef; break;
                    // The default mode is the sensitivity: the change of the value divided by the
                    // change of the parameter average. For example, value 0.90, reference 0.95 and
                    // arguments 0.03 and 0 give (0.90 - 0.95) / 0.03 ≈ -1.67. Equal arguments
                    // would divide by zero, so they give NaN instead.
                    default: v = argument != argumentRef ? (value - reference) / (argument - argumentRef) : double.NaN; break;
                }
                bool isValue = Mode != SD.SensitivityValueModes.AbsoluteArgument && Mode != SD.SensitivityValueModes.ReferenceArgument && Mode != SD.SensitivityValueModes.DifferentialArgument;
                // Relative applies only to the value modes and divides by the reference value. For
                // example, a difference of -0.05 against a reference of 0.95 gives about -0.053,
                // and ReferenceValue becomes 1. A zero or missing reference gives an infinite or
                // NaN result.
                r[i] = Relative && isValue ? v / reference : v;
            }
            return r;
        }

        #endregion

        #region ReferenceBitmapProjectionModes

        public static string DisplayShortName(this SD.ReferenceBitmapProjectionModes Mode)
        {
            switch (Mode)
            {
                case SD.ReferenceBitmapProjectionModes.Client: return "client";
                case SD.ReferenceBitmapProjectionModes.ProjectedWithClientResolution: return "proj client res";
                case SD.ReferenceBitmapProjectionModes.ProjectedWithReferenceResolution: return "proj ref res";
                case SD.ReferenceBitmapProjectionModes.NonProjectedWithClientResolution: return "client res";
                case SD.ReferenceBitmapProjectionModes.NonProjectedWithReferenceResolution: return "ref res";
                // Modes without a short text here show their enum name.
                default: return Mode.ToString();
            }
        }

        #endregion
    }
}
