/*
 * Abstract base for a gray-bitmap convolution filter that holds a float range threshold and a flag
 * choosing whether pixels inside or outside that range are picked. Copying, comparing, text output
 * and keyed serialization each call the base class first and then handle these two settings.
 * Setting either one through its property marks DataChanged and raises its change event, but only
 * when the new value differs. Convolve scans the source bitmap and collects the coordinates of
 * pixels that pass the threshold test into a local list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    [DisplayName("Hough filter")]
    [DisplayIconName("ConvolutionFilterHoughGray")]
    [Description("Hough filter.")]
    public abstract class BitmapFGrayConvolution_HoughBase : BitmapConvolution, IBitmapFGrayConvolution
    {
        /// <summary>
        /// GetObjectData stores this under key suffix 1 as the layout version of this class's data.
        /// </summary>
        private const int ClassVersion = 0;

        /// <summary>
        /// Field initializers already give the default range and the inside flag; clearing
        /// DataChanged keeps a new filter from counting as modified.
        /// </summary>
        public BitmapFGrayConvolution_HoughBase()
        {
            DataChanged = false;

        } // BitmapFGrayConvolution_HoughBase

        /// <summary>
        /// Copies the range through CloneSmart, where CopyFrom assigns the source's range object;
        /// DataChanged is cleared last so the copy starts unmodified even if the base constructor
        /// set it.
        /// </summary>
        public BitmapFGrayConvolution_HoughBase(BitmapFGrayConvolution_HoughBase From)
            : base(From)
        {
            RangeThreshold_ = From.RangeThreshold_.CloneSmart();
            ValueInsideRangeThreshold_ = From.ValueInsideRangeThreshold_;

            DataChanged = false;

        } // BitmapFGrayConvolution_HoughBase

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are prefix, underscore and an index. With prefix "F", the base data goes under
            // "F_0", the version under "F_1", the range under "F_2" and the flag under "F_3".
            // SetObjectData must use the same scheme.
            prefix += "_";

            base.GetObjectData(prefix + 0.ToString(), info, context);

            info.AddValue(prefix + 1.ToString(), ClassVersion);

            info.AddValue(prefix + 2.ToString(), RangeThreshold);
            info.AddValue(prefix + 3.ToString(), ValueInsideRangeThreshold_);

        } // GetObjectData

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";

            base.SetObjectData(prefix + 0.ToString(), info, context);

            int ClassVersionRead = info.GetInt32(prefix + 1.ToString());

            // Both values are set through the properties. A value that differs from the current
            // one sets DataChanged and raises the change event, and a null range becomes a clone
            // of the default.
            RangeThreshold = info.GetValue<RangeScalar<float>>(prefix + 2.ToString());
            ValueInsideRangeThreshold = info.GetBoolean(prefix + 3.ToString());
        } // SetObjectData

        public override int CompareTo(object obj)
        {
            // An object that is not a Hough filter sorts as -1. Otherwise the base comparison
            // decides first, then the range, then the inside flag.
            BitmapFGrayConvolution_HoughBase BitmapFGray = obj as BitmapFGrayConvolution_HoughBase;
            if (BitmapFGray == null)
                return -1;

            int Compare = base.CompareTo(BitmapFGray);
            if (Compare != 0)
                return Compare;

            Compare = BitmapFGray.RangeThreshold_.CompareTo(RangeThreshold_);
            if (Compare != 0)
                return Compare;

            Compare = BitmapFGray.ValueInsideRangeThreshold_.CompareTo(ValueInsideRangeThreshold_);
            if (Compare != 0)
                return Compare;

            return 0;
        } // CompareTo

        public override string ToString()
        {
            // The null-conditional turns a null range into empty text instead of throwing.
            return base.ToString() + ".RangeThreshold=" + RangeThreshold_?.ToString() + ".ValueInsideRangeThreshold=" + ValueInsideRangeThreshold_.ToString();
        } // ToString

        /// <summary>
        /// Default range of 0.5 to 1. Every new instance's field starts out with this object, and
        /// the setter clones it when null is assigned.
        /// </summary>
        private static RangeScalar<float> RangeThresholdDefault = new RangeScalar<float>(0.5f, 1f);

        private RangeScalar<float> RangeThreshold_ = RangeThresholdDefault;
        public RangeScalar<float> RangeThreshold
        {
            get
            {
                return RangeThreshold_;
            }

            set
            {
                // Null is replaced by a clone of the default, so the property never holds null
                // after a set.
                if (value == null)
                    value = RangeThresholdDefault.CloneSmart();

                // An equal range returns early, leaving DataChanged and the event untouched.
                if (RangeThreshold_.SameAs(value))
                    return;

                RangeThreshold_ = value;
                DataChanged = true;

                RangeThresholdChanged?.Invoke(this, EventArgs.Empty);

            } // set
        } // RangeThreshold
        /// <summary> Raised after RangeThreshold has been changed. </summary>
        public event EventHandler RangeThresholdChanged;

        private bool ValueInsideRangeThreshold_ = true;
        public bool ValueInsideRangeThreshold
        {
            get
            {
                return ValueInsideRangeThreshold_;
            }

            set
            {
                // Assigning the current value does nothing: no DataChanged and no event.
                if (ValueInsideRangeThreshold_ == value)
                    return;

                ValueInsideRangeThreshold_ = value;
                DataChanged = true;

                ValueInsideRangeThresholdChanged?.Invoke(this, EventArgs.Empty);

            } // set
        } // ValueInsideRangeThreshold
        /// <summary> Raised after ValueInsideRangeThreshold has been changed. </summary>
        public event EventHandler ValueInsideRangeThresholdChanged;

        public void CopyFrom(BitmapFGrayConvolution_HoughBase From)
        {
            base.CopyFrom(From);

            // Goes through the property setters, so unlike the copy constructor this can set
            // DataChanged and raise change events. The source's range object is assigned as is,
            // not cloned.
            RangeThreshold = From.RangeThreshold;
            ValueInsideRangeThreshold = From.ValueInsideRangeThreshold_;

        } // CopyFrom

        /// <summary>
        /// Returns null here; derived filters can override it to choose which of the given frames
        /// Convolve works on.
        /// </summary>
        public virtual BitmapRegionSelector[] FramesActive(BitmapRegionSelector[] Frames)
        {
            return null;
        } // FramesActive

        protected Point[] ThresholdPoints { get; private set; }

        public BitmapConvolutionImageInfo Convolve(IBitmapFGray FromBitmapF, IBitmapFGray ToBitmapF,
            BitmapRegionSelector[] Frames, ProgressEventHandler OnProgress)
        {
            Size Size = FromBitmapF.Size;
            BitmapRegionSelector[] FramesActive = this.FramesActive(Frames);

            // The range is read once into a local and used for the whole scan.
            RangeScalar<float> RangeThreshold = this.RangeThreshold;

            // The point list starts with a capacity of a tenth of the image area, rounded by
            // ToInt.
            List<Point> ThresholdPoints = new List<Point>((DrawingFormsExtensions.Area(Size) * 0.1f).ToInt());

            // With no active frames the whole image is scanned; the one-frame case does no work.
            switch (FramesActive.LengthSafe())
            {
                //////////////////////////////////////////////////
                case 0: // Complete image.
                    //////////////////////////////////////////////////
                    for (int j = 0; j < Size.Height; j++)
                    {
                        // The inside/outside choice is made once per row, so the inner loop only
                        // tests the range. With the default range of 0.5 to 1, a pixel of 0.7 is
                        // collected when the flag is true, and a pixel of 0.3 is collected when it
                        // is false.
                        if (ValueInsideRangeThreshold)
                        {
                            for (int i = 0; i < Size.Width; i++)
                            {
                                if (RangeThreshold.Contains(FromBitmapF[i, j]))
                                    ThresholdPoints.Add(new Point(i, j));
                            } // for
                        } // if
                        else
                        {
                            for (int i = 0; i < Size.Width; i++)
                            {
                                if (!RangeThreshold.Contains(FromBitmapF[i, j]))
                                    ThresholdPoints.Add(new Point(i, j));
                            } // for
                        } // else
                    } // for
                    break;

                //////////////////////////////////////////////////
                case 1:
                    //////////////////////////////////////////////////
                    break;
            } // switch




            return null;
        } // Convolve

    } // BitmapFGrayConvolution_HoughBase

} // BasicsWinCtrl
