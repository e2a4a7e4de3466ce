/*
 * Produces shift samples of equal length spread around the circle and, for each one, compares the
 * reference with the registered client translated by that shift converted to pixels. Resample is
 * the bilinear resampler behind this translation, and the rotation generator uses it for its
 * rotation as well. Callers describe a geometric change as a map from each target pixel to its
 * source point.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Sensitivity of the comparison to a shift of the client: each sample shifts the registered
    /// client by the parameter distance, in directions spread evenly over the full circle.
    /// </summary>
    [DisplayName("spatial shift")]
    [DisplayIconName("MoveLeftRightRotation")]
    [Description("Sensitivity of the comparison to a spatial shift of the client image.")]
    public class BitmapManagedComparerSensitivityDataGenerator_SpatialShift : BitmapManagedComparerSensitivityDataGenerator<BitmapManagedComparerSensitivityDataParameter_SpatialShift>
    {
        public BitmapManagedComparerSensitivityDataGenerator_SpatialShift()
        {
            // Shift lengths from 0 to 0.005, with 0.001 as the single value.
            ParameterUnitRange = new UnitRangeScalar(0.0, 0.005, ParameterUnitId);
            ParameterSingleValue = 0.001;
            ModificationHashCode = 0;
        }

        public BitmapManagedComparerSensitivityDataGenerator_SpatialShift(BitmapManagedComparerSensitivityDataGenerator_SpatialShift From) : base(From) { }

        /// <summary>
        /// Length shifts of length ParameterValue (metres), at the angles k 360°/Length.
        /// </summary>
        public override BitmapManagedComparerSensitivityDataParameter_SpatialShift[] SensitivityParameterArray(double ParameterValue, int Length)
        {
            // A Length below 1 still yields one sample.
            Length = Math.Max(1, Length);
            BitmapManagedComparerSensitivityDataParameter_SpatialShift[] r = new BitmapManagedComparerSensitivityDataParameter_SpatialShift[Length];
            for (int k = 0; k < Length; k++)
            {
                // With Length 4 the angles are 0°, 90°, 180° and 270°, giving the shifts (v,0),
                // (0,v), (-v,0) and (0,-v), up to float rounding.
                double a = 2 * Math.PI * k / Length;
                r[k] = new BitmapManagedComparerSensitivityDataParameter_SpatialShift(new PointF((float)(ParameterValue * Math.Cos(a)), (float)(ParameterValue * Math.Sin(a))));
            }
            return r;
        }

        public override BitmapComparerData Compare(BitmapManagedComparerSensitivityDataParameter_SpatialShift ParameterObject, IBitmapComparerMapping BitmapComparerMapping, IBitmapF Reference_BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> Reference_Range, IBitmapF ClientUnregistered_BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> ClientUnregistered_Range, BitmapRegionSelector Reference_Frame, CoordinateSystemF CoordinateSystemRegistration, BitmapInterpolationMode BitmapInterpolationMode, ProgressEventHandler ProgressEventHandler)
        {
            // The length is converted to pixels with the reference resolution, and the shift is
            // applied after registration.
            SizeF ShiftPix = new SizeF(ParameterObject.SpatialShift.X, ParameterObject.SpatialShift.Y).ToPixelFromLength(Reference_BitmapF.Resolution);
            IBitmapF Registered = BitmapComparerMappingBase.ClientRegistered(Reference_BitmapF, ClientUnregistered_BitmapF, CoordinateSystemRegistration, BitmapInterpolationMode);
            // The client moved by ShiftPix shows at p what was at p - ShiftPix.
            IBitmapF Shifted = Resample(Registered, p => new PointF(p.X - ShiftPix.Width, p.Y - ShiftPix.Height));
            return BitmapComparerMapping.Map(Reference_BitmapF, Reference_Range, Shifted, ClientUnregistered_Range, Reference_Frame, ProgressEventHandler);
        }

        /// <summary>
        /// New bitmap of the size of From whose pixel p holds From at TargetToSource(p), bilinear;
        /// points outside From get alpha 0 (not compared).
        /// </summary>
        internal static IBitmapF Resample(IBitmapF From, Func<PointF, PointF> TargetToSource)
        {
            Size S = From.Size;
            // The target has the size and resolution of the source.
            IBitmapF To = new BitmapFloatARGB(S, From.Resolution);
            for (int x = 0; x < S.Width; x++)
                for (int y = 0; y < S.Height; y++)
                {
                    PointF q = TargetToSource(new PointF(x, y));
                    // Only source points in [0, W-1] × [0, H-1] are interpolated; any point
                    // outside gives a fully transparent black pixel.
                    if (q.X < 0 || q.Y < 0 || q.X > S.Width - 1 || q.Y > S.Height - 1) { To[x, y] = ColorF.FromArgb(0f, 0f, 0f, 0f); continue; }
                    int x0 = (int)Math.Floor(q.X), y0 = (int)Math.Floor(q.Y);
                    // Clamping handles q exactly on the last row or column: x1 equals x0 there,
                    // and since fx is 0, only x0 counts.
                    int x1 = Math.Min(x0 + 1, S.Width - 1), y1 = Math.Min(y0 + 1, S.Height - 1);
                    float fx = q.X - x0, fy = q.Y - y0;
                    ColorF c00 = From[x0, y0], c10 = From[x1, y0], c01 = From[x0, y1], c11 = From[x1, y1];
                    // The four weights add up to 1. For q=(2.25, 3.5), x0=2, y0=3, fx=0.25 and
                    // fy=0.5, so w00=0.375, w10=0.125, w01=0.375 and w11=0.125.
                    float w00 = (1 - fx) * (1 - fy), w10 = fx * (1 - fy), w01 = (1 - fx) * fy, w11 = fx * fy;
                    // Alpha is blended like the colours, so a point next to a transparent source
                    // pixel gets partial alpha.
                    To[x, y] = ColorF.FromArgb(
                        w00 * c00.A + w10 * c10.A + w01 * c01.A + w11 * c11.A,
                        w00 * c00.R + w10 * c10.R + w01 * c01.R + w11 * c11.R,
                        w00 * c00.G + w10 * c10.G + w01 * c01.G + w11 * c11.G,
                        w00 * c00.B + w10 * c10.B + w01 * c01.B + w11 * c11.B);
                }
            return To;
        }
    }
}
