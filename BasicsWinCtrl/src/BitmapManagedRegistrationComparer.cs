/*
 * Caches a comparison between a reference bitmap and a projected registrant bitmap, computed
 * lazily by a pluggable mapping object. The constructor attaches one invalidation handler to every
 * change event that affects the result: bitmaps, registration, mapping, interpolation and both
 * ranges. The setters for the mapping and the ranges also hook the inner change events of the
 * objects they hold. Reading BitmapComparerData recomputes only when nothing is cached or the
 * valid flag is false. Setting the flag to false also discards the cached data.
 */
using System;
using Basics;

namespace BasicsWinCtrl
{
    public class BitmapManagedRegistrationComparer:
        BitmapManagedRegistrationProjector,
        IBitmapComparerMappingRef
    {
        #region Constructors

        /// <summary>
        /// Hooks the shared invalidation handler to the inherited and own change events. The
        /// handler only clears the flag, so recomputation waits for the next read of
        /// BitmapComparerData.
        /// </summary>
        public BitmapManagedRegistrationComparer()
        {
            BitmapManagedRegistrantProjectedValidChanged += new EventHandler(InvalidateBitmapComparerDataValid);
            BitmapManagedChanged += new EventHandler(InvalidateBitmapComparerDataValid);
            CoordinateSystemRegistrationChanged += new EventHandler(InvalidateBitmapComparerDataValid);
            BitmapComparerMappingChanged += new EventHandler(InvalidateBitmapComparerDataValid);
            BitmapInterpolationModeChanged += new EventHandler(InvalidateBitmapComparerDataValid);
            BitmapManagedReference_Range_Changed += new EventHandler(InvalidateBitmapComparerDataValid);
            BitmapManagedRegistrant_Range_Changed += new EventHandler(InvalidateBitmapComparerDataValid);
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the invalidation handlers are already
        /// attached when Assign runs.
        /// </summary>
        public BitmapManagedRegistrationComparer(BitmapManaged BitmapManagedReference, BitmapManaged BitmapManagedRegistrant) :
            this()
        {
            Assign(BitmapManagedReference, BitmapManagedRegistrant);
        }

        #endregion

        #region Public Properties

        public IBitmapComparerMapping BitmapComparerMapping
        {
            get { return BitmapComparerMapping_; }
            set
            {
                // Compares references through the Object casts, so an equality overload on the
                // mapping type is bypassed. Assigning the same instance again is a no-op and
                // raises no event.
                if ((Object)value == (Object)BitmapComparerMapping_) return;
                // Unhooks from the old mapping before swapping it, so parameter changes on a
                // discarded mapping no longer invalidate this cache.
                if (BitmapComparerMapping_ != null) BitmapComparerMapping_.ParameterChanged -= new EventHandler(InvalidateBitmapComparerDataValid);
                BitmapComparerMapping_ = value;
                if (BitmapComparerMapping_ != null) BitmapComparerMapping_.ParameterChanged += new EventHandler(InvalidateBitmapComparerDataValid);
                BitmapComparerDataValid = false;
                if (BitmapComparerMappingChanged != null) BitmapComparerMappingChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler BitmapComparerMappingChanged;

        public BitmapComparerData BitmapComparerData
        {
            get
            {
                if ((BitmapComparerData_ == null) || (!BitmapComparerDataValid))
                {
                    // invalid flag needed when point data is empty else BitmapComparerData_ = null requests recalc on every get.
                    BitmapComparerData_ = null;
                    // If either bitmap is missing or empty, or no mapping is set, nothing is
                    // computed and the getter returns null.
                    if (
                        (BitmapManagedReference_BitmapF.IsNotNullOrEmpty()) &&
                        (BitmapManagedRegistrantProjected_BitmapF_ARGB.IsNotNullOrEmpty()) &&
                        (BitmapComparerMapping != null)
                    )
                    {
                        // Pairs with ExceptionInvoker_Remove in the finally, so the mapping is
                        // unregistered whether the mapping call returns or throws.
                        ExceptionInvoker_Add(BitmapComparerMapping);
                        try
                        {
                            try
                            {
                                // First tries the mapping on the already projected registrant ARGB
                                // bitmap, together with the reference frame.
                                BitmapComparerData_ = BitmapComparerMapping.Map(
                                    BitmapManagedReference_BitmapF, BitmapManagedReference_Range,
                                    BitmapManagedRegistrantProjected_BitmapF_ARGB, BitmapManagedRegistrant_Range,
                                    BitmapManagedReference_Frame, null
                                    );
                                // If Map returns null, falls back to MapFull. MapFull receives the
                                // unprojected registrant bitmap plus CoordinateSystemRegistration
                                // instead of the projected one.
                                if (BitmapComparerData_ == null) BitmapComparerData_ = BitmapComparerMapping.MapFull(
                                    BitmapManagedReference_BitmapF, BitmapManagedReference_Range,
                                    BitmapManagedRegistrant_BitmapF, BitmapManagedRegistrant_Range,
                                    BitmapManagedReference_Frame, CoordinateSystemRegistration, null
                                    );
                                // The flag becomes true only when a result exists. A null from
                                // both calls leaves it false, so the next read tries again.
                                BitmapComparerDataValid = BitmapComparerData_ != null;
                            }
                            catch (Exception Except)
                            {
                                // Exceptions are reported rather than rethrown. The data was
                                // cleared before the attempt and the flag is not set, so this read
                                // returns null and the next read retries.
                                ExceptionRequest(base.GetType().Name + ".ComparisonMap: Exception comparing bitmaps.", Except);
                            }
                        }
                        finally
                        {
                            ExceptionInvoker_Remove(BitmapComparerMapping);
                        }
                    }
                }
                return BitmapComparerData_;
            }
        }

        // because point data could be null
        public bool BitmapComparerDataValid
        {
            get { return BitmapComparerDataValid_; }
            // Setting the flag to false also drops the cached data. The changed event fires only
            // on an actual transition, so repeated invalidations raise it once.
            private set
            {
                if (BitmapComparerDataValid_ == value) return;
                BitmapComparerDataValid_ = value;
                if (!BitmapComparerDataValid_) BitmapComparerData_ = null;
                if (BitmapComparerDataValidChanged != null) BitmapComparerDataValidChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler BitmapComparerDataValidChanged;

        /// <summary>
        /// Returns a new instance on every read, so the reference and registrant ranges never share
        /// one default array.
        /// </summary>
        static ArrayOfAnyType<ColorChannel, IRangeScalar> BitmapManaged_Range_Default
        {
            get { return new ArrayOfAnyType<ColorChannel, IRangeScalar> { Null = RangeScalar.Zero2One }; }
        }

        public ArrayOfAnyType<ColorChannel, IRangeScalar> BitmapManagedReference_Range
        {
            get { return BitmapManagedReference_Range_; }
            set
            {
                // Null is replaced by a fresh default, so the property never holds null.
                if (value == null) value = BitmapManaged_Range_Default;
                // Moves the element-change subscription from the old array to the new one, so
                // edits made inside the current array also invalidate the cache.
                if (BitmapManagedReference_Range_ != null) BitmapManagedReference_Range_.ValueChanged -= new ArrayOfAnyTypeEventHandler<ColorChannel, IRangeScalar>(BitmapManaged_Range_ValueChanged);
                BitmapManagedReference_Range_ = value;
                if (BitmapManagedReference_Range_ != null) BitmapManagedReference_Range_.ValueChanged += new ArrayOfAnyTypeEventHandler<ColorChannel, IRangeScalar>(BitmapManaged_Range_ValueChanged);
                BitmapComparerDataValid = false;
                if (BitmapManagedReference_Range_Changed != null) BitmapManagedReference_Range_Changed(this, EventArgs.Empty);
            }
        }
        ArrayOfAnyType<ColorChannel, IRangeScalar> BitmapManagedReference_Range_ = BitmapManaged_Range_Default;
        public event EventHandler BitmapManagedReference_Range_Changed;
        public void BitmapManagedReference_Range_Reset()
        {
            // Uses the range from the reference bitmap's image info when the bitmap is non-empty,
            // otherwise the default. It goes through the setter, so the cache is invalidated and
            // the changed event fires.
            BitmapManagedReference_Range = BitmapManagedReference.IsNotNullOrEmpty() ? BitmapManagedReference.ImageContext.ImageInfo.Range : BitmapManaged_Range_Default;
        }
        public ArrayOfAnyType<ColorChannel, IRangeScalar> BitmapManagedRegistrant_Range
        {
            get { return BitmapManagedRegistrant_Range_; }
            set
            {
                // Same null fallback and subscription swap as the reference range setter.
                if (value == null) value = BitmapManaged_Range_Default;
                if (BitmapManagedRegistrant_Range_ != null) BitmapManagedRegistrant_Range_.ValueChanged -= new ArrayOfAnyTypeEventHandler<ColorChannel, IRangeScalar>(BitmapManaged_Range_ValueChanged);
                BitmapManagedRegistrant_Range_ = value;
                if (BitmapManagedRegistrant_Range_ != null) BitmapManagedRegistrant_Range_.ValueChanged += new ArrayOfAnyTypeEventHandler<ColorChannel, IRangeScalar>(BitmapManaged_Range_ValueChanged);
                BitmapComparerDataValid = false;
                if (BitmapManagedRegistrant_Range_Changed != null) BitmapManagedRegistrant_Range_Changed(this, EventArgs.Empty);
            }
        }
        ArrayOfAnyType<ColorChannel, IRangeScalar> BitmapManagedRegistrant_Range_ = BitmapManaged_Range_Default;
        public event EventHandler BitmapManagedRegistrant_Range_Changed;
        public void BitmapManagedRegistrant_Range_Reset()
        {
            // Mirrors the reference reset, reading the range from the registrant bitmap's image
            // info when the bitmap is non-empty.
            BitmapManagedRegistrant_Range = BitmapManagedRegistrant.IsNotNullOrEmpty() ? BitmapManagedRegistrant.ImageContext.ImageInfo.Range : BitmapManaged_Range_Default;
        }

        /// <summary>
        /// Resets the reference range, then the registrant range. Each assignment invalidates the
        /// cache and raises its own changed event.
        /// </summary>
        public void BitmapManaged_Range_Reset()
        {
            BitmapManagedReference_Range_Reset();
            BitmapManagedRegistrant_Range_Reset();
        }
        #endregion

        #region Private Members

        IBitmapComparerMapping BitmapComparerMapping_;
        BitmapComparerData BitmapComparerData_;
        /// <summary>
        /// Starts false, so the first read of BitmapComparerData computes.
        /// </summary>
        bool BitmapComparerDataValid_ = false;

        #endregion

        #region Private Methods

        /// <summary>
        /// Shared by every change event the constructor and the mapping setter subscribe. It only
        /// marks the data stale and leaves recomputation to the getter.
        /// </summary>
        void InvalidateBitmapComparerDataValid(object sender, EventArgs e)
        {
            BitmapComparerDataValid = false;
        }
        /// <summary>
        /// Handles element changes inside either range array. The args are not inspected, so a
        /// change to any channel invalidates the cache.
        /// </summary>
        void BitmapManaged_Range_ValueChanged(object sender, ArrayOfAnyTypeEventArgs<ColorChannel, IRangeScalar> args)
        {
            BitmapComparerDataValid = false;
        }
        #endregion
    }
}
