/*
 * Produces the angle samples of a rotation sensitivity run and, for each sample, compares the
 * reference with the registered client rotated about a pole. ReferenceIntialization places the
 * pole from the image, its frame, a value-weighted centre or an iso-centre fiducial, and then
 * calls the base. SensitivityParameterArray turns one angle into signed angles, and Compare
 * registers the client and resamples it through the rotation with the shift generator's Resample
 * before handing it to the mapping. Compare uses whatever pole is set when it runs, so for every
 * location except UserDefined, ReferenceIntialization has to run first. Direction, pole location
 * and pole are written and read back under the same numbered keys.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Sensitivity of the comparison to a rotation of the client about a pole: each sample
    /// rotates the registered client by the parameter angle (degrees), clockwise,
    /// counter clockwise or alternating.
    /// </summary>
    [DisplayName("spatial rotation")]
    [DisplayIconName("RotateRight")]
    [Description("Sensitivity of the comparison to a rotation of the client image about a pole.")]
    public class BitmapManagedComparerSensitivityDataGenerator_SpatialRotation : BitmapManagedComparerSensitivityDataGenerator<BitmapManagedComparerSensitivityDataGenerator_SpatialRotation.Parameter>, IParameterPanel
    {
        /// <summary>
        /// Written under key 1 by GetObjectData; SetObjectData reads that key but does not branch
        /// on its value.
        /// </summary>
        private const int ClassVersion = 0;

        /// <summary>
        /// Clockwise gives positive angles and CounterClockwise negative ones; Both alternates
        /// them, starting positive.
        /// </summary>
        public enum RotationDirections
        {
            Clockwise,
            CounterClockwise,
            Both,
        }

        /// <summary>
        /// UserDefined keeps SpatialRotationPolePix as it was assigned; every other value makes
        /// ReferenceIntialization compute the pole.
        /// </summary>
        public enum RotationPoleLocations
        {
            SpatialCenterImage,
            SpatialCenterFrame,
            ValueCenterImage,
            ValueCenterFrame,
            IsoCenterOrSpatialCenterImage,
            UserDefined,
        }

        /// <summary>
        /// Both and SpatialCenterFrame are the initial field values, so a new generator alternates
        /// its rotations about the frame centre.
        /// </summary>
        public const RotationDirections RotationDirectionDefault = RotationDirections.Both;
        public const RotationPoleLocations RotationPoleLocationDefault = RotationPoleLocations.SpatialCenterFrame;

        /// <summary>
        /// Rotation angle of a sample in degrees (the SI unit of angles here).
        /// </summary>
        [Unit("206128F8-F940-4663-B63C-EBB4EA39AA3E", "Angle")]
        public class Parameter : BitmapManagedComparerSensitivityDataParameter, BitmapManagedComparerSensitivityData.IParameter
        {
            public Parameter() { }
            public Parameter(double AngleDeg) { ParameterValue = AngleDeg; }
            public Parameter(Parameter From) : base(From) { }
            public double AngleDeg => ParameterValue;
        }

        public BitmapManagedComparerSensitivityDataGenerator_SpatialRotation()
        {
            // Angles from 0 to 3 degrees, with 1 degree as the single value.
            ParameterUnitRange = new UnitRangeScalar(0.0, 3.0, ParameterUnitId);
            ParameterSingleValue = 1.0;
            ModificationHashCode = 0;
        }

        public BitmapManagedComparerSensitivityDataGenerator_SpatialRotation(BitmapManagedComparerSensitivityDataGenerator_SpatialRotation From) : base(From)
        {
            // Only the three rotation settings are copied; the reference rectangle and resolution
            // are set again by ReferenceIntialization.
            RotationDirection_ = From.RotationDirection_;
            RotationPoleLocation_ = From.RotationPoleLocation_;
            SpatialRotationPolePix_ = From.SpatialRotationPolePix_;
        }

        #region Rotation settings

        private RotationDirections RotationDirection_ = RotationDirectionDefault;
        public RotationDirections RotationDirection
        {
            get { return RotationDirection_; }
            // An equal value returns early, so neither the short name nor DataChanged is touched;
            // otherwise the direction's display name becomes the short name of the modification.
            set { if (RotationDirection_ == value) return; RotationDirection_ = value; ModificationDisplayShortName = value.DisplayName(); DataChanged = true; }
        }

        private RotationPoleLocations RotationPoleLocation_ = RotationPoleLocationDefault;
        public RotationPoleLocations RotationPoleLocation
        {
            get { return RotationPoleLocation_; }
            // Only stores the choice; the pole itself moves at the next ReferenceIntialization.
            set { if (RotationPoleLocation_ == value) return; RotationPoleLocation_ = value; DataChanged = true; }
        }

        private PointF SpatialRotationPolePix_ = PointF.Empty;
        /// <summary>
        /// Rotation pole in reference pixels.
        /// </summary>
        public PointF SpatialRotationPolePix
        {
            get { return SpatialRotationPolePix_; }
            set
            {
                // Equal points return early, so neither the event nor DataChanged fires.
                if (SpatialRotationPolePix_ == value) return;
                SpatialRotationPolePix_ = value;
                // Listeners run before DataChanged is set.
                SpatialRotationPolePixChanged?.Invoke(this, EventArgs.Empty);
                DataChanged = true;
            }
        }
        public event EventHandler SpatialRotationPolePixChanged;

        /// <summary>
        /// Rectangle of the reference the pole may lie in (pixels).
        /// </summary>
        public RectangleF SpatialRotationPolePix_ReferenceRectangle { get; private set; }
        /// <summary>
        /// Horizontal and vertical resolution of the reference, kept as X and Y of a point.
        /// </summary>
        public PointF SpatialRotationPolePix_ReferenceResolutionDpi { get; private set; }

        /// <summary>
        /// Places the pole as <see cref="RotationPoleLocation"/> says.
        /// </summary>
        public override void ReferenceIntialization(BitmapManaged Reference, BitmapManaged ClientUnregisteredApplied, CoordinateSystemF CoordinateSystemRegistrationApplied, BitmapManaged ClientUnregisteredComparison, CoordinateSystemF CoordinateSystemRegistrationComparison, BitmapRegionSelector Reference_Frame)
        {
            // With a null or empty reference the pole, rectangle and resolution stay as they were,
            // and only the base call runs.
            if (Reference.IsNotNullOrEmpty())
            {
                RectangleF Image = Reference.RectangleF;
                // With no frame selected, every frame-based location falls back to the whole
                // image.
                RectangleF Frame = !Reference_Frame.IsNullOrEmpty() ? Reference_Frame.Frame : Image;
                SpatialRotationPolePix_ReferenceRectangle = Image;
                SpatialRotationPolePix_ReferenceResolutionDpi = Reference.Resolution;
                switch (RotationPoleLocation)
                {
                    case RotationPoleLocations.SpatialCenterImage: SpatialRotationPolePix = Image.MiddleCenter(); break;
                    case RotationPoleLocations.SpatialCenterFrame: SpatialRotationPolePix = Frame.MiddleCenter(); break;
                    case RotationPoleLocations.ValueCenterImage: SpatialRotationPolePix = ValueCenter(Reference.BitmapF, Image); break;
                    case RotationPoleLocations.ValueCenterFrame: SpatialRotationPolePix = ValueCenter(Reference.BitmapF, Frame); break;
                    case RotationPoleLocations.IsoCenterOrSpatialCenterImage:
                        // When the lookup gives null, the pole falls back to the image centre on
                        // the next line.
                        BitmapPointSelector iso = (~Reference.Fiducials).First(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter);
                        SpatialRotationPolePix = iso != null ? iso.Point : Image.MiddleCenter();
                        break;
                    // UserDefined and any unlisted value leave the pole untouched.
                    case RotationPoleLocations.UserDefined:
                    default: break;
                }
            }
            // The base is called in every case, after the pole has been placed.
            base.ReferenceIntialization(Reference, ClientUnregisteredApplied, CoordinateSystemRegistrationApplied, ClientUnregisteredComparison, CoordinateSystemRegistrationComparison, Reference_Frame);
        }

        /// <summary>
        /// Value weighted centre (mean of R, G, B) of the pixels inside Frame.
        /// </summary>
        private static PointF ValueCenter(IBitmapF Bitmap, RectangleF Frame)
        {
            // The frame is turned into whole pixels and clipped to the bitmap, so a frame reaching
            // outside the image only sums the pixels that exist.
            Rectangle R = Frame.ToRectangle().Restrict(Bitmap.Size.ToRectangle());
            double sx = 0, sy = 0, sw = 0;
            for (int x = R.Left; x < R.Right; x++)
                for (int y = R.Top; y < R.Bottom; y++)
                {
                    ColorF c = Bitmap[x, y];
                    // The weight is the mean of R, G and B. For example, pixel columns x=2 with
                    // weight 1 and x=4 with weight 3 give sx=14 and sw=4, so the centre has x=3.5.
                    double w = (c.R + c.G + c.B) / 3.0;
                    sx += w * x; sy += w * y; sw += w;
                }
            // An empty clipped rectangle or all-black pixels leave sw at 0, and the frame centre
            // is returned instead of dividing by zero.
            return sw > 0 ? new PointF((float)(sx / sw), (float)(sy / sw)) : Frame.MiddleCenter();
        }

        #endregion

        #region Sensitivity

        /// <summary>
        /// Length rotations by ParameterValue degrees: all clockwise, all counter clockwise or
        /// alternating.
        /// </summary>
        public override Parameter[] SensitivityParameterArray(double ParameterValue, int Length)
        {
            // A Length below 1 still yields one sample.
            Length = Math.Max(1, Length);
            Parameter[] r = new Parameter[Length];
            for (int k = 0; k < Length; k++)
            {
                // With Both, Length 4 and ParameterValue 2, the angles are +2, -2, +2, -2;
                // Clockwise gives four times +2.
                double sign = RotationDirection == RotationDirections.Clockwise ? 1 : RotationDirection == RotationDirections.CounterClockwise ? -1 : (k % 2 == 0 ? 1 : -1);
                r[k] = new Parameter(sign * ParameterValue);
            }
            return r;
        }

        public override BitmapComparerData Compare(Parameter ParameterObject, IBitmapComparerMapping BitmapComparerMapping, IBitmapF Reference_BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> Reference_Range, IBitmapF ClientUnregistered_BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> ClientUnregistered_Range, BitmapRegionSelector Reference_Frame, CoordinateSystemF CoordinateSystemRegistration, BitmapInterpolationMode BitmapInterpolationMode, ProgressEventHandler ProgressEventHandler)
        {
            IBitmapF Registered = BitmapComparerMappingBase.ClientRegistered(Reference_BitmapF, ClientUnregistered_BitmapF, CoordinateSystemRegistration, BitmapInterpolationMode);
            // Clockwise on the screen (y down) for positive angles: p shows what was at p rotated
            // back about the pole.
            double a = -ParameterObject.AngleDeg * Math.PI / 180.0;
            // For AngleDeg 90, a is -π/2, so cos is 0 and sin is -1. The pixel one to the right of
            // the pole then reads the source one above it, which moves what was above to the
            // right.
            float cos = (float)Math.Cos(a), sin = (float)Math.Sin(a);
            // The pole is read once, before resampling, and the lambda uses that copy for every
            // pixel.
            PointF c = SpatialRotationPolePix;
            IBitmapF Rotated = BitmapManagedComparerSensitivityDataGenerator_SpatialShift.Resample(Registered, p =>
                new PointF(c.X + cos * (p.X - c.X) - sin * (p.Y - c.Y), c.Y + sin * (p.X - c.X) + cos * (p.Y - c.Y)));
            // Pixels whose source lies outside the client come out of Resample with alpha 0.
            return BitmapComparerMapping.Map(Reference_BitmapF, Reference_Range, Rotated, ClientUnregistered_Range, Reference_Frame, ProgressEventHandler);
        }

        #endregion

        #region IParameterPanel

        /// <summary>
        /// Each read builds a new panel bound to this generator.
        /// </summary>
        public BaseControl ParameterPanel => new BitmapManagedComparerSensitivityDataParameterPanel_SpatialRotation(this);

        #endregion

        #region Serialization

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // The base writes under prefix_0, and this class writes its version and settings under
            // prefix_1 to prefix_4; SetObjectData reads the same keys.
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            info.AddValue(prefix + 1.ToString(), ClassVersion);
            info.AddValue(prefix + 2.ToString(), (int)RotationDirection);
            info.AddValue(prefix + 3.ToString(), (int)RotationPoleLocation);
            RecurSerializableDrawing.AddPointF(info, prefix + 4.ToString(), SpatialRotationPolePix);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            // Reads the version key, discarding its value.
            info.GetInt32(prefix + 1.ToString());
            // Assigned through the properties, so DataChanged is set and
            // SpatialRotationPolePixChanged fires only for values that differ from the current
            // ones.
            RotationDirection = (RotationDirections)info.GetInt32(prefix + 2.ToString());
            RotationPoleLocation = (RotationPoleLocations)info.GetInt32(prefix + 3.ToString());
            SpatialRotationPolePix = RecurSerializableDrawing.GetPointF(info, prefix + 4.ToString());
        }

        #endregion
    }
}
