/*
 * Configurable blob detector that chains an optional bitmap filter, a mapping from 64-bit colour
 * to float gray values and a gray-level blob detector. It then keeps only the blobs whose pixel
 * count and envelope aspect ratio lie within set ranges. Each part is set through a property that
 * swaps null for a default, hooks the part's DataModified event and marks the detector changed.
 * Deserialization uses the same setters, with a flag that keeps DataChanged from being set while
 * data is loaded.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl

    {
    [DisplayName ("Conditioned blob detection")]
    [DisplayIconName("BlobDetectorComposite")]
    public class BlobDetectorComposite : UserInterfaceItem, IRecurSerializable, IBlobDetector
        {
        private IBlobDetectorGray BlobDetectorGray_ = null;
        private IColor64ToFloat Color64ToFloat_ = null;
        private BitmapFilter BitmapFilter_ = null;
        private RangeScalar<float> AspectRatioRange_ = null;

        /// <summary>
        /// This initial range is replaced by 2..int.MaxValue, since the constructor assigns null
        /// through the SizeRange setter.
        /// </summary>
        private RangeScalar<int> SizeRange_ = new RangeScalar<int> (3, int.MaxValue);

        /// <summary>
        /// Builds a display name from the gray detector's name or type display name, the filter
        /// name or "unfiltered", and the colour mapping, followed by the current date as
        /// yyyy-MM-dd. A null detector yields only "Detector " and the date.
        /// </summary>
        static public string NameDefaultDefault (BlobDetectorComposite BlobDetector)
			{
            string DateString = DateTime.Now.ToString ("yyyy-MM-dd");
            if (BlobDetector == null)
                return "Detector " + DateString;
            else
				{
                return (BlobDetector.BlobDetectorGray is IUserInterfaceItem ? (BlobDetector.BlobDetectorGray as IUserInterfaceItem).Name : BlobDetector.BlobDetectorGray != null ? BlobDetector.BlobDetectorGray.GetType ().DisplayName () : "unspecified gray detector")
                        + " (" + (BlobDetector.BitmapFilter != null ? BlobDetector.BitmapFilter.Name : "unfiltered") + ", " + (BlobDetector.Color64ToFloat != null ? BlobDetector.Color64ToFloat.Name : BlobDetector.Color64ToFloat != null ? BlobDetector.Color64ToFloat.GetType ().DisplayName () : "unspecified map") + ") - " + DateString;
                }
            } // NameDefaultDefault

		#region Constructors, copiers and de/serializers

		/// <summary>
		/// True during SetObjectData; while set, re-entry returns at once and DataChanged
		/// assignments are ignored.
		/// </summary>
		private bool SetObjectDataActive = false;

        /// <summary>
        /// Assigning null through the setters installs the default size and aspect ranges. The gray
        /// detector, mapping and filter stay null, so Blobs returns no blobs until they are set.
        /// </summary>
        public BlobDetectorComposite ()
            {
            SizeRange = null;
            AspectRatioRange = null;
            }

        /// <summary>
        /// Assigns the fields directly, bypassing the setters, so the copy raises no change events
        /// and does not subscribe to its parts' DataModified events.
        /// </summary>
        public BlobDetectorComposite (BlobDetectorComposite From)
            : base (From)
            {
            BlobDetectorGray_ = From.BlobDetectorGray.CloneSmart ();
            Color64ToFloat_ = From.Color64ToFloat_.CloneSmart ();
            BitmapFilter_ = From.BitmapFilter_.CloneSmart ();
            SizeRange_ = From.SizeRange_.CloneSmart ();
            AspectRatioRange_ = From.AspectRatioRange_.CloneSmart ();
            }

        /// <summary>
        /// Stores the three parts and the range bounds under prefix_1 to prefix_7 and passes
        /// prefix_100 to the base; SetObjectData must read the same keys. Both ranges must be
        /// non-null here, which their setters ensure.
        /// </summary>
        public override void GetObjectData (string prefix, ISerializationInfo info, IStreamingContext context)
            {
            prefix = prefix + "_";
            info.AddValue (prefix + 1.ToString (), BlobDetectorGray_);
            info.AddValue (prefix + 2.ToString (), Color64ToFloat_);
            info.AddValue (prefix + 3.ToString (), BitmapFilter_);
            info.AddValue (prefix + 4.ToString (), AspectRatioRange_.Min);
            info.AddValue (prefix + 5.ToString (), AspectRatioRange_.Max);
            info.AddValue (prefix + 6.ToString (), SizeRange_.Min);
            info.AddValue (prefix + 7.ToString (), SizeRange_.Max);
            base.GetObjectData (prefix + 100.ToString (), info, context);
            }

        /// <summary>
        /// Values are restored through the setters, so null parts get defaults and DataModified
        /// handlers are hooked, while the flag suppresses DataChanged. The base part is read after
        /// the flag is cleared.
        /// </summary>
        public override void SetObjectData (string prefix, ISerializationInfo info, IStreamingContext context)
            {
            if (SetObjectDataActive)
                return;
            SetObjectDataActive = true;
            try
                {
                prefix = prefix + "_";
                BlobDetectorGray = info.GetValue (prefix + 1.ToString (), typeof (IBlobDetectorGray)) as IBlobDetectorGray;
                Color64ToFloat = info.GetValue (prefix + 2.ToString (), typeof (IColor64ToFloat)) as IColor64ToFloat;
                BitmapFilter = info.GetValue (prefix + 3.ToString (), typeof (BitmapFilter)) as BitmapFilter;
                AspectRatioRange = new RangeScalar<float> (info.GetSingle (prefix + 4.ToString ()), info.GetSingle (prefix + 5.ToString ()));
                SizeRange = new RangeScalar<int> (info.GetInt32 (prefix + 6.ToString ()), info.GetInt32 (prefix + 7.ToString ()));
                }
            finally
                {
                SetObjectDataActive = false;
                }
            base.SetObjectData (prefix + 100.ToString (), info, context);
            }


        #endregion

		#region IBlobDetector Members

		/// <summary>
		/// Filters Bitmap64 when a filter is set; its result isn't captured, so any effect lands on
		/// Bitmap64 itself. The bitmap is then mapped to a float gray bitmap and blobs are detected
		/// there. Only blobs whose NumberOfPixels lies in SizeRange and whose envelope aspect ratio
		/// lies in AspectRatioRange are kept. Without a mapping or gray detector an empty array is
		/// returned.
		/// </summary>
		public IBlobData [] Blobs (IBitmap64 Bitmap64, ProgressEventHandler ProgressEventHandler)
            {
            if (Color64ToFloat == null || BlobDetectorGray_ == null)
                return new IBlobData [0];
            // detector isn't defined yet => there should be no blobs. 

            // Color -> monochrome
            if (BitmapFilter != null)
                BitmapFiltering.Filter (Bitmap64, BitmapFilter);
            IBitmapFGray BitmapGray = DrawingFormsExtensions.ToBitmapFGray (Bitmap64, Color64ToFloat.Map, ProgressEventHandler);

            // Blobs
            IBlobData [] BlobDatas = BlobDetectorGray_.Blobs (BitmapGray, ProgressEventHandler);

            // Filter by size
            IBlobData [] FilteredBlobs = BlobDatas.Filter (bdx => SizeRange_.Contains (bdx.NumberOfPixels) && AspectRatioRange.Contains (bdx.Envelope.AspectRatio ()));

            return FilteredBlobs;
            } // Blobs

		#endregion
        #region IName 

        public override string NameDefault
            {
            get
                {
                return NameDefaultDefault (this);
                }
            }

        #endregion
        /// <summary>
        /// Only the setter is overridden; assignments are dropped while deserializing, so loading
        /// doesn't mark the detector modified.
        /// </summary>
        public override bool DataChanged
            {
            set
                {
                if (SetObjectDataActive)
                    return;
                base.DataChanged= value;
                }
            }

		/// <summary>
		/// Null becomes 2..int.MaxValue. Every assignment marks the detector changed and raises
		/// SizeRangeChanged, even for an equal range.
		/// </summary>
		public RangeScalar<int> SizeRange
            {
            get { return SizeRange_; }
            set
                {
                if (value == null)
                    value = new RangeScalar<int> (2, int.MaxValue);
                SizeRange_ = value;
                DataChanged = true;
                if (SizeRangeChanged != null)
                    SizeRangeChanged (this, new EventArgs ());
                }
            }
        public event EventHandler SizeRangeChanged;

		/// <summary>
		/// Null becomes 0.001..1000; like SizeRange, every assignment marks a change and raises the
		/// event.
		/// </summary>
		public RangeScalar<float> AspectRatioRange
			{
            get { return AspectRatioRange_; }
			set
				{
				if (value == null)
					value = new RangeScalar<float> (0.001f, 1000f);
                AspectRatioRange_ = value;
                DataChanged = true;
                if (AspectRatioRangeChanged != null)
                    AspectRatioRangeChanged (this, new EventArgs ());
				}
			}
        public event EventHandler AspectRatioRangeChanged;

		/// <summary>
		/// Null becomes a new BlobDetectorGray_GrowingRegion. The handler moves from the old to the
		/// new detector through a direct cast, so each detector assigned here must implement
		/// IModifiable or the cast throws.
		/// </summary>
		public IBlobDetectorGray BlobDetectorGray
            {
            get { return BlobDetectorGray_; }
            set
                {
                if (value == null)
                    value = new BlobDetectorGray_GrowingRegion ();
                if (BlobDetectorGray_ != null)
                     ((IModifiable) BlobDetectorGray_).DataModified -= XXX_DataModified;
                BlobDetectorGray_ = value;
                if (BlobDetectorGray_ != null)
                    ((IModifiable)BlobDetectorGray_).DataModified += XXX_DataModified;
                DataChanged = true;
                if (BlobDetectorGrayChanged != null)
                    BlobDetectorGrayChanged (this, new EventArgs ());
                }
            }
        public event EventHandler  BlobDetectorGrayChanged;

		/// <summary>
		/// Null becomes a new Color64ToFloatLinear; the handler is hooked only when the mapping
		/// implements IModifiable.
		/// </summary>
		public IColor64ToFloat Color64ToFloat
			{
            get { return Color64ToFloat_; }
			set
				{
				if (value == null)
					value = new Color64ToFloatLinear ();
				if (Color64ToFloat_ is IModifiable)
				    (Color64ToFloat_ as IModifiable).DataModified -= XXX_DataModified;
				Color64ToFloat_ = value;
				if (Color64ToFloat_ is IModifiable)
					(Color64ToFloat_ as IModifiable).DataModified += XXX_DataModified;
                DataChanged = true;
                if (Color64ToFloatChanged != null)
                    Color64ToFloatChanged (this, new EventArgs ());
				}
			}
        public event EventHandler Color64ToFloatChanged;

        /// <summary>
        /// Null becomes BitmapFilter.Identity. Unlike the other setters, assigning a filter that
        /// compares equal to the current one returns early, with no change flag and no event.
        /// </summary>
        public BitmapFilter BitmapFilter
			{
            get { return BitmapFilter_; }
			set
				{
				if (value == null)
					value = BitmapFilter.Identity;
                if (BitmapFilter_.CompareToSafe (value) == 0)
                    return;
				if (BitmapFilter_ != null)
                     BitmapFilter_.DataModified -= XXX_DataModified;
                BitmapFilter_ = value;
				if (BitmapFilter_ != null)
                    BitmapFilter_.DataModified += XXX_DataModified;
                DataChanged = true;
                if (BitmapFilterChanged != null)
                    BitmapFilterChanged (this, new EventArgs ());
				}
			}
        public event EventHandler BitmapFilterChanged;

		/// <summary>
		/// Reports a change inside any part as a change of this detector, which is in turn ignored
		/// during deserialization.
		/// </summary>
		void XXX_DataModified (object sender, EventArgs e)
            {
            DataChanged = true;
            }

        #region ICloneable Members

        public virtual object Clone ()
            {
            return new BlobDetectorComposite (this);
            }
        
		#endregion

		#region IEqualContentComparer Members

		/// <summary>
		/// Equal when the other object is also a composite detector with the same ranges and
		/// matching filter, mapping and gray detector; for each part, both must be null or the two
		/// parts must compare as the same.
		/// </summary>
		public bool SameAs(IBlobDetector Object)
			{
			return (Object is BlobDetectorComposite) 
                && AspectRatioRange_.SameAs((Object as BlobDetectorComposite).AspectRatioRange_) 
                && SizeRange_.SameAs((Object as BlobDetectorComposite).SizeRange_) 
                && (BitmapFilter_ == null ? (Object as BlobDetectorComposite).BitmapFilter_ == null : (BitmapFilter_ as IUserInterfaceItem).SameAs((Object as BlobDetectorComposite).BitmapFilter_ as IUserInterfaceItem)) 
                && (Color64ToFloat_ == null ? (Object as BlobDetectorComposite).Color64ToFloat_ == null : (Color64ToFloat_ as IUserInterfaceItem).SameAs((Object as BlobDetectorComposite).Color64ToFloat_ as IUserInterfaceItem))
                && (BlobDetectorGray_ == null) == ((Object as BlobDetectorComposite).BlobDetectorGray_ == null)
                && (BlobDetectorGray_ == null || BlobDetectorGray_.SameAs((Object as BlobDetectorComposite).BlobDetectorGray_));
			}

		#endregion
        } // class BlobDetectorComposite
	}
