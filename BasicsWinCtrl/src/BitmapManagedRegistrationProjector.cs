/*
 * Holds a reference image, a registrant image and the registration that maps registrant pixels
 * onto reference pixels. It also caches the registrant resampled onto the reference's pixels. The
 * constructor wires all three change events to InvalidateProjection, which drops the cache. The
 * projection getter rebuilds the cache on the next read, using the current registration and
 * interpolation mode. BitmapManagedRegistrantProjectedValidChanged is raised each time the cache
 * turns from filled to empty or back, so listeners can check BitmapManagedRegistrantProjectedValid
 * without forcing a computation.
 */
using System;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Reference image, registrant image and the registration between them; projects the
    /// registrant onto the pixels of the reference on demand.
    /// </summary>
    public abstract class BitmapManagedRegistrationProjector : ObjectBaseExceptionRequester
    {
        protected BitmapManagedRegistrationProjector()
        {
            // Wiring these in the constructor means every later change of an image, the
            // registration or the interpolation mode clears a cached projection.
            BitmapManagedChanged += InvalidateProjection;
            CoordinateSystemRegistrationChanged += InvalidateProjection;
            BitmapInterpolationModeChanged += InvalidateProjection;
        }

        /// <summary>
        /// Assigns both images (one change event).
        /// </summary>
        public void Assign(BitmapManaged BitmapManagedReference, BitmapManaged BitmapManagedRegistrant)
        {
            BitmapManagedReference_ = BitmapManagedReference;
            BitmapManagedRegistrant_ = BitmapManagedRegistrant;
            // Raised even when both images are unchanged, unlike the single-image setters, which
            // return early for the same instance.
            BitmapManagedChanged?.Invoke(this, EventArgs.Empty);
        }

        private BitmapManaged BitmapManagedReference_;
        public BitmapManaged BitmapManagedReference
        {
            get { return BitmapManagedReference_; }
            set { if (BitmapManagedReference_ == value) return; BitmapManagedReference_ = value; BitmapManagedChanged?.Invoke(this, EventArgs.Empty); }
        }

        private BitmapManaged BitmapManagedRegistrant_;
        public BitmapManaged BitmapManagedRegistrant
        {
            get { return BitmapManagedRegistrant_; }
            set { if (BitmapManagedRegistrant_ == value) return; BitmapManagedRegistrant_ = value; BitmapManagedChanged?.Invoke(this, EventArgs.Empty); }
        }

        /// <summary>
        /// Raised when the reference or the registrant was replaced.
        /// </summary>
        public event EventHandler BitmapManagedChanged;

        /// <summary>
        /// Null while the image is missing or empty, which stops the projection getter from
        /// computing.
        /// </summary>
        public IBitmapF BitmapManagedReference_BitmapF => BitmapManagedReference.IsNotNullOrEmpty() ? BitmapManagedReference.BitmapF : null;
        public IBitmapF BitmapManagedRegistrant_BitmapF => BitmapManagedRegistrant.IsNotNullOrEmpty() ? BitmapManagedRegistrant.BitmapF : null;

        /// <summary>
        /// Compared region of the reference, null for the whole image.
        /// </summary>
        public BitmapRegionSelector BitmapManagedReference_Frame { get; set; }

        private CoordinateSystemF CoordinateSystemRegistration_ = new CoordinateSystemF();
        /// <summary>
        /// Registration: maps registrant pixels onto reference pixels.
        /// </summary>
        public CoordinateSystemF CoordinateSystemRegistration
        {
            get { return CoordinateSystemRegistration_; }
            // There is no equality check, so every assignment raises the event and drops the
            // projection, even for the same object. Changes made inside the existing
            // CoordinateSystemF raise nothing here.
            set { CoordinateSystemRegistration_ = value; CoordinateSystemRegistrationChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler CoordinateSystemRegistrationChanged;

        private BitmapInterpolationMode BitmapInterpolationMode_ = BitmapInterpolationMode.BiLinear;
        public BitmapInterpolationMode BitmapInterpolationMode
        {
            get { return BitmapInterpolationMode_; }
            set { if (BitmapInterpolationMode_ == value) return; BitmapInterpolationMode_ = value; BitmapInterpolationModeChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler BitmapInterpolationModeChanged;

        private IBitmapF BitmapManagedRegistrantProjected_BitmapF_ARGB_;
        /// <summary>
        /// The registrant projected onto the reference pixels, computed on first use after a
        /// change; null without both images.
        /// </summary>
        public IBitmapF BitmapManagedRegistrantProjected_BitmapF_ARGB
        {
            get
            {
                // Computes only when nothing is cached and both bitmaps exist. Otherwise it
                // returns the cached projection, or null.
                if (BitmapManagedRegistrantProjected_BitmapF_ARGB_ == null && BitmapManagedReference_BitmapF != null && BitmapManagedRegistrant_BitmapF != null)
                {
                    BitmapManagedRegistrantProjected_BitmapF_ARGB_ = BitmapComparerMappingBase.ClientRegistered(BitmapManagedReference_BitmapF, BitmapManagedRegistrant_BitmapF, CoordinateSystemRegistration, BitmapInterpolationMode);
                    // Raised after the field is set, so handlers that read
                    // BitmapManagedRegistrantProjectedValid already see true.
                    BitmapManagedRegistrantProjectedValidChanged?.Invoke(this, EventArgs.Empty);
                }
                return BitmapManagedRegistrantProjected_BitmapF_ARGB_;
            }
        }
        public bool BitmapManagedRegistrantProjectedValid => BitmapManagedRegistrantProjected_BitmapF_ARGB_ != null;
        public event EventHandler BitmapManagedRegistrantProjectedValidChanged;

        private void InvalidateProjection(object sender, EventArgs e)
        {
            // The early return keeps the event to real transitions from valid to invalid; an
            // already empty cache raises nothing.
            if (BitmapManagedRegistrantProjected_BitmapF_ARGB_ == null) return;
            BitmapManagedRegistrantProjected_BitmapF_ARGB_ = null;
            BitmapManagedRegistrantProjectedValidChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
