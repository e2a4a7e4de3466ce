using System;
using System.ComponentModel;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Sensitivity of the comparison to the reference values compared: each sample restricts the
    /// comparison to reference values in a window of relative width 0.1 around the relative
    /// parameter value (the windows of the samples spread over one window width).
    /// </summary>
    [DisplayName("value range")]
    [DisplayIconName("Threshold")]
    [Description("Comparison restricted to a window of reference values around the parameter value.")]
    public class BitmapManagedComparerSensitivityDataGenerator_ValueRange : BitmapManagedComparerSensitivityDataGenerator<BitmapManagedComparerSensitivityDataParameter>
    {
        /// <summary>
        /// Relative width of the reference value window.
        /// </summary>
        private const double WindowWidth = 0.1;

        private class ValueParameter : BitmapManagedComparerSensitivityDataParameter
        {
            public ValueParameter() { }
            public ValueParameter(double Value) { ParameterValue = Value; }
            public ValueParameter(ValueParameter From) : base(From) { }
        }

        public BitmapManagedComparerSensitivityDataGenerator_ValueRange()
        {
            ParameterUnitRange = new UnitRangeScalar(0.05, 0.95, ParameterUnitId);
            ParameterSingleValue = 0.5;
            ModificationHashCode = 0;
        }

        public BitmapManagedComparerSensitivityDataGenerator_ValueRange(BitmapManagedComparerSensitivityDataGenerator_ValueRange From) : base(From) { }

        public override BitmapManagedComparerSensitivityDataParameter[] SensitivityParameterArray(double ParameterValue, int Length)
        {
            Length = Math.Max(1, Length);
            BitmapManagedComparerSensitivityDataParameter[] r = new BitmapManagedComparerSensitivityDataParameter[Length];
            for (int k = 0; k < Length; k++)
                r[k] = new ValueParameter(Length > 1 ? ParameterValue + WindowWidth * ((double)k / (Length - 1) - 0.5) : ParameterValue);
            return r;
        }

        public override BitmapComparerData Compare(BitmapManagedComparerSensitivityDataParameter ParameterObject, IBitmapComparerMapping BitmapComparerMapping, IBitmapF Reference_BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> Reference_Range, IBitmapF ClientUnregistered_BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> ClientUnregistered_Range, BitmapRegionSelector Reference_Frame, CoordinateSystemF CoordinateSystemRegistration, BitmapInterpolationMode BitmapInterpolationMode, ProgressEventHandler ProgressEventHandler)
        {
            // The window is set on a copy of the mapping, so the mapping of the caller keeps its
            // range.
            IBitmapComparerMapping Mapping = BitmapComparerMapping.Clone() as IBitmapComparerMapping;
            BitmapComparerParameter P = Mapping.Parameter;
            P.ReferenceMappingRangeIsAbsolute = false;
            P.ReferenceMappingRangeCutoffValue = true;
            P.ReferenceMappingRangeRelative = new RangeScalar(ParameterObject.ParameterValue - 0.5 * WindowWidth, ParameterObject.ParameterValue + 0.5 * WindowWidth);
            IBitmapF Registered = BitmapComparerMappingBase.ClientRegistered(Reference_BitmapF, ClientUnregistered_BitmapF, CoordinateSystemRegistration, BitmapInterpolationMode);
            return Mapping.Map(Reference_BitmapF, Reference_Range, Registered, ClientUnregistered_Range, Reference_Frame, ProgressEventHandler);
        }
    }
}
