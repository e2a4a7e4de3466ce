/*
 * Makes sensitivity samples that scale the client values by a signed relative amount and compares
 * each scaled client with the reference. SensitivityParameterArray turns one parameter value into
 * ScalingParameter objects whose signs follow ScalingDirection. Compare registers the client onto
 * the reference and multiplies each RGB value by 1 plus the signed value, working in the units of
 * the client range. It then hands the result to the comparer mapping. The direction is saved and
 * restored with the generator's data, and changing it marks the data as changed.
 */
using System;
using System.ComponentModel;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Sensitivity of the comparison to a scaling of the client values: each sample multiplies
    /// the values of the registered client by 1 + p (increase), 1 - p (decrease) or alternately
    /// both, p the relative parameter value.
    /// </summary>
    [DisplayName("scaled difference")]
    [DisplayIconName("ProfileMinMaxNormalized")]
    [Description("Sensitivity of the comparison to a relative scaling of the client values.")]
    public class BitmapManagedComparerSensitivityDataGenerator_ScaledDifference : BitmapManagedComparerSensitivityDataGenerator<BitmapManagedComparerSensitivityDataParameter>, IParameterPanel
    {
        private const int ClassVersion = 0;

        public enum ScalingDirections
        {
            Increase,
            Decrease,
            Both,
        }

        public const ScalingDirections ScalingDirectionDefault = ScalingDirections.Both;

        public BitmapManagedComparerSensitivityDataGenerator_ScaledDifference()
        {
            // The default parameter range runs from 0 to 0.1, and the single value 0.03 is a 3 %
            // scaling.
            ParameterUnitRange = new UnitRangeScalar(0.0, 0.1, ParameterUnitId);
            ParameterSingleValue = 0.03;
            ModificationHashCode = 0;
        }

        public BitmapManagedComparerSensitivityDataGenerator_ScaledDifference(BitmapManagedComparerSensitivityDataGenerator_ScaledDifference From) : base(From)
        {
            ScalingDirection_ = From.ScalingDirection_;
        }

        private ScalingDirections ScalingDirection_ = ScalingDirectionDefault;
        public ScalingDirections ScalingDirection
        {
            get { return ScalingDirection_; }
            // Setting the current value again does nothing, so DataChanged is raised only on a
            // real change. The modification short name follows the new direction.
            set { if (ScalingDirection_ == value) return; ScalingDirection_ = value; ModificationDisplayShortName = value.DisplayName(); DataChanged = true; }
        }

        /// <summary>
        /// Carries a signed relative scaling.
        /// </summary>
        private class ScalingParameter : BitmapManagedComparerSensitivityDataParameter
        {
            public ScalingParameter() { }
            public ScalingParameter(double Value) { ParameterValue = Value; }
            public ScalingParameter(ScalingParameter From) : base(From) { }
        }

        public override BitmapManagedComparerSensitivityDataParameter[] SensitivityParameterArray(double ParameterValue, int Length)
        {
            // At least one sample is produced, even when Length is zero or negative.
            Length = Math.Max(1, Length);
            BitmapManagedComparerSensitivityDataParameter[] r = new BitmapManagedComparerSensitivityDataParameter[Length];
            for (int k = 0; k < Length; k++)
            {
                // For Both, even indices increase and odd indices decrease. For example, p = 0.03
                // with Length 4 gives 0.03, -0.03, 0.03, -0.03.
                double sign = ScalingDirection == ScalingDirections.Increase ? 1 : ScalingDirection == ScalingDirections.Decrease ? -1 : (k % 2 == 0 ? 1 : -1);
                r[k] = new ScalingParameter(sign * ParameterValue);
            }
            return r;
        }

        public override BitmapComparerData Compare(BitmapManagedComparerSensitivityDataParameter ParameterObject, IBitmapComparerMapping BitmapComparerMapping, IBitmapF Reference_BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> Reference_Range, IBitmapF ClientUnregistered_BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> ClientUnregistered_Range, BitmapRegionSelector Reference_Frame, CoordinateSystemF CoordinateSystemRegistration, BitmapInterpolationMode BitmapInterpolationMode, ProgressEventHandler ProgressEventHandler)
        {
            IBitmapF Registered = BitmapComparerMappingBase.ClientRegistered(Reference_BitmapF, ClientUnregistered_BitmapF, CoordinateSystemRegistration, BitmapInterpolationMode);
            // Scale factor from the signed value. For example, -0.03 gives f = 0.97.
            float f = (float)(1 + ParameterObject.ParameterValue);
            // The values are scaled in the units of the client range, so its minimum stays put
            // only when it is zero: v' = (min + v w) f, stored as (v' - min) / w.
            float[] Min = new float[3], Width = new float[3];
            ColorChannel[] cc = new ColorChannel[] { ColorChannel.R, ColorChannel.G, ColorChannel.B };
            for (int c = 0; c < 3; c++)
            {
                IRangeScalar rs = ClientUnregistered_Range != null ? ClientUnregistered_Range[cc[c]] : null;
                Min[c] = rs != null ? (float)rs.Min : 0; Width[c] = rs != null ? (float)(rs.Max - rs.Min) : 1;
                // A channel without a range is scaled as it stands, with minimum 0 and width 1. A
                // zero width is replaced by 1 so that the division below stays finite.
                if (Width[c] == 0) Width[c] = 1;
            }
            System.Drawing.Size S = Registered.Size;
            for (int x = 0; x < S.Width; x++)
                for (int y = 0; y < S.Height; y++)
                {
                    ColorF v = Registered[x, y];
                    // Alpha is kept and only R, G and B are scaled. For example, with range
                    // 100..200 and v = 0.5 (an actual value of 150), f = 1.1 gives (150 × 1.1 -
                    // 100) / 100 = 0.65, which is an actual value of 165.
                    Registered[x, y] = ColorF.FromArgb(v.A,
                        ((Min[0] + v.R * Width[0]) * f - Min[0]) / Width[0],
                        ((Min[1] + v.G * Width[1]) * f - Min[1]) / Width[1],
                        ((Min[2] + v.B * Width[2]) * f - Min[2]) / Width[2]);
                }
            // The scaled bitmap is passed as the client together with the original client range,
            // so the mapping reads the scaled values against that same range.
            return BitmapComparerMapping.Map(Reference_BitmapF, Reference_Range, Registered, ClientUnregistered_Range, Reference_Frame, ProgressEventHandler);
        }

        public BaseControl ParameterPanel => new BitmapManagedComparerSensitivityDataParameterPanel_ScaledDifference(this);

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            info.AddValue(prefix + 1.ToString(), ClassVersion);
            // The direction is stored as an integer after the base data and the version. On
            // loading it goes through the property setter, so a direction that differs from the
            // current one sets DataChanged.
            info.AddValue(prefix + 2.ToString(), (int)ScalingDirection);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            // The stored class version is read and ignored.
            info.GetInt32(prefix + 1.ToString());
            ScalingDirection = (ScalingDirections)info.GetInt32(prefix + 2.ToString());
        }
    }
}
