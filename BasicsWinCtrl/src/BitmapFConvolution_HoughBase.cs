/*
 * Provides the shared base for Hough convolution filters. It splits a float bitmap into
 * per-channel lists of pixel positions whose red, green or blue value passes a threshold range,
 * and it can cut each list down to a maximum length. Convolve scans either the whole bitmap or the
 * envelopes of the given region selectors, and reports progress row by row. It then stores the
 * surviving points in ThresholdPoints for derived classes to read. The threshold ranges, the
 * inside/outside flag and the length cap are persisted, copied and compared together, and changes
 * to them raise events and set DataChanged.
 */
using Basics;
using Numerics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace BasicsWinCtrl {

    [DisplayName("Hough filter")]
    [DisplayIconName("ConvolutionFilterHough")]
    [Description("Hough filter.")]
    public abstract class BitmapFConvolution_HoughBase : BitmapConvolution, IBitmapFConvolution {

        /// <summary>
        /// Written as the version entry by GetObjectData; SetObjectData reads entry 5 only when the
        /// stored version is at least 1.
        /// </summary>
        private const int ClassVersion = 1;
        /// <summary>
        /// This is π/180 as a float, so multiplying an angle in degrees by it gives radians.
        /// </summary>
        public static readonly float DegToRadFactor = 0.017453292f;

        /// <summary>
        /// Resolves the shape type a Hough filter class works on. It returns null when the type
        /// does not derive from this class. Otherwise it looks for interfaces whose runtime name
        /// starts with "IBitmapConvolutionHough`", where the backtick marks a generic type. Exactly
        /// one such interface with exactly one generic argument must exist, or the result is null.
        /// For IBitmapConvolutionHough&lt;T&gt;, the result is T.
        /// </summary>
        public static Type TargetType(Type BitmapFConvolution_HoughBase_Type) { if (!typeof(BitmapFConvolution_HoughBase).IsAssignableFrom(BitmapFConvolution_HoughBase_Type)) return null;
            Type[] IntType = BitmapFConvolution_HoughBase_Type.GetInterfaces();
            Type[] IntType_ConvolutionShape = IntType.Filter(tx => tx.Name.StartsWith("IBitmapConvolutionHough`"));
            if (IntType_ConvolutionShape.LengthSafe() != 1) return null;
            Type[] TargetType_GenArgs = IntType_ConvolutionShape[0].UnderlyingSystemType.GetGenericArguments();
            if (TargetType_GenArgs.LengthSafe() != 1) return null;
            return TargetType_GenArgs[0];
        }

        /// <summary>
        /// Holds the result of the last Convolve, one point array per colour channel. Convolve
        /// clears it first, so a cancelled run leaves it empty. Copies and CopyFrom start it empty
        /// instead of sharing it.
        /// </summary>
        protected ArrayOfAnyType<ColorChannel, Point[]> ThresholdPoints { get; private set; }

        /// <summary>
        /// Builds a new object on every read, so each instance that starts from it gets its own
        /// table. All three channels default to [0.5, 1].
        /// </summary>
        public static ArrayOfAnyType<ColorChannel, RangeScalar<float>> RangeThresholdDefault { get { ArrayOfAnyType<ColorChannel, RangeScalar<float>> rThresholdDefault = new ArrayOfAnyType<ColorChannel, RangeScalar<float>>(); rThresholdDefault[ColorChannel.R] = new RangeScalar<float>(0.5f, 1f); rThresholdDefault[ColorChannel.G] = new RangeScalar<float>(0.5f, 1f); rThresholdDefault[ColorChannel.B] = new RangeScalar<float>(0.5f, 1f); return rThresholdDefault; } }
        /// <summary>
        /// This table is assigned only here. Later changes go through Assign or the indexer, so
        /// handlers attached through RangeThresholdChanged stay attached to the same object.
        /// </summary>
        private ArrayOfAnyType<ColorChannel, RangeScalar<float>> RangeThreshold_ = RangeThresholdDefault;
        /// <summary>
        /// A value of -1 or 0 means no cap, because Convolve trims only when this is greater than
        /// 0.
        /// </summary>
        private int ThresholdPointsLengthMax_ = -1;
        /// <summary>
        /// When true, pixels whose channel value lies inside the range are kept; when false, pixels
        /// outside it are kept.
        /// </summary>
        private bool ValueInsideRangeThreshold_ = true;

        public BitmapFConvolution_HoughBase() : base() { ThresholdPoints = new ArrayOfAnyType<ColorChannel, Point[]>(); DataChanged = false; }
        /// <summary>
        /// The ranges are copied into this instance's own table with Assign rather than shared with
        /// From, and the computed points are not carried over.
        /// </summary>
        public BitmapFConvolution_HoughBase(BitmapFConvolution_HoughBase From) : base(From) { RangeThreshold_.Assign(From.RangeThreshold_); ValueInsideRangeThreshold_ = From.ValueInsideRangeThreshold_; ThresholdPoints = new ArrayOfAnyType<ColorChannel, Point[]>(); ThresholdPointsLengthMax_ = From.ThresholdPointsLengthMax_; DataChanged = false; }

        /// <summary>
        /// Entry 2 holds the channel keys as ints and entry 3 holds their ranges in the same order,
        /// so SetObjectData can pair them again by position.
        /// </summary>
        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) { prefix += "_"; base.GetObjectData(prefix + 0, info, context); info.AddValue(prefix + 1, ClassVersion); info.AddValue(prefix + 2, RangeThreshold.ToIndexArray().Convert(ccx => (int)ccx)); info.AddValue(prefix + 3, RangeThreshold.ToObjectArray().Convert(rsx => rsx.ToRangeScalar())); info.AddValue(prefix + 4, ValueInsideRangeThreshold_); info.AddValue(prefix + 5, ThresholdPointsLengthMax_); }
        /// <summary>
        /// The stored ranges are converted back to float ranges before being assigned. The flag and
        /// cap go through their setters, so they can raise change events. When the stored version
        /// is below 1, the cap passes -1 to the setter, which clamps it to 0 (no cap).
        /// </summary>
        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) { prefix += "_"; base.SetObjectData(prefix + 0, info, context); int ClassVersion = info.GetInt32(prefix + 1); RangeThreshold.Assign(info.GetValue<int[]>(prefix + 2).Convert(ix => (ColorChannel)ix), info.GetValue<IRangeScalar[]>(prefix + 3).Convert(rsx => new RangeScalar<float>(rsx.Min.ToFloat(), rsx.Max.ToFloat()))); ValueInsideRangeThreshold = info.GetBoolean(prefix + 4); ThresholdPointsLengthMax = ClassVersion >= 1 ? info.GetInt32(prefix + 5) : -1; }

        /// <summary>
        /// Any object that is not a Hough filter compares as -1. Otherwise the base comparison
        /// decides first. After that come the R, G and B ranges, then the inside flag, then the
        /// cap, with the first difference returned.
        /// </summary>
        public override int CompareTo(object obj) { if (!(obj is BitmapFConvolution_HoughBase From)) return -1; int comp = base.CompareTo(From); if (comp != 0) return comp;
            ColorChannel[] ColorChannel_RGB = ColorsRGB.RGB.ToColorChannels();
            for (int i = 0; i < ColorChannel_RGB.Length; i++) { comp = From.RangeThreshold_[ColorChannel_RGB[i]].CompareTo(RangeThreshold_[ColorChannel_RGB[i]]); if (comp != 0) return comp; }
            comp = From.ValueInsideRangeThreshold_.CompareTo(ValueInsideRangeThreshold_); if (comp != 0) return comp;
            comp = From.ThresholdPointsLengthMax_.CompareTo(ThresholdPointsLengthMax_); if (comp != 0) return comp; return 0; }

        /// <summary>
        /// Shows only the red range, although all three channels have their own.
        /// </summary>
        public override string ToString() { return "RangeThreshold[R]=" + RangeThreshold_[ColorChannel.R] + ".ThresholdPointsLengthMax=" + ThresholdPointsLengthMax + ".ValueInsideRangeThreshold=" + ValueInsideRangeThreshold_; }

        public ArrayOfAnyType<ColorChannel, RangeScalar<float>> RangeThreshold { get => RangeThreshold_; }
        /// <summary>
        /// Subscribing here attaches directly to the range table's own ValueChanged, so the event
        /// fires for changes made through any of the assign overloads or the indexer.
        /// </summary>
        public event ArrayOfAnyTypeEventHandler<ColorChannel, RangeScalar<float>> RangeThresholdChanged { add => RangeThreshold_.ValueChanged += value; remove => RangeThreshold_.ValueChanged -= value; }
        /// <summary>
        /// Sets the same range, converted to float, on all three channels.
        /// </summary>
        public void RangeThresholdAssign(IRangeScalar RangeRGB) { RangeThreshold_[ColorChannel.R] = RangeRGB.ToFloat(); RangeThreshold_[ColorChannel.G] = RangeRGB.ToFloat(); RangeThreshold_[ColorChannel.B] = RangeRGB.ToFloat(); }
        public void RangeThresholdAssign(RangeScalar<float> RangeRGB) { RangeThreshold_[ColorChannel.R] = RangeRGB; RangeThreshold_[ColorChannel.G] = RangeRGB; RangeThreshold_[ColorChannel.B] = RangeRGB; }
        public void RangeThresholdAssign(IRangeScalar RangeR, IRangeScalar RangeG, IRangeScalar RangeB) { RangeThreshold_[ColorChannel.R] = RangeR.ToFloat(); RangeThreshold_[ColorChannel.G] = RangeG.ToFloat(); RangeThreshold_[ColorChannel.B] = RangeB.ToFloat(); }
        public void RangeThresholdAssign(RangeScalar<float> RangeR, RangeScalar<float> RangeG, RangeScalar<float> RangeB) { RangeThreshold_[ColorChannel.R] = RangeR; RangeThreshold_[ColorChannel.G] = RangeG; RangeThreshold_[ColorChannel.B] = RangeB; }

        /// <summary>
        /// Assigning the current value does nothing. Any other value sets DataChanged before the
        /// event is raised.
        /// </summary>
        public bool ValueInsideRangeThreshold { get => ValueInsideRangeThreshold_; set { if (ValueInsideRangeThreshold_ == value) return; ValueInsideRangeThreshold_ = value; DataChanged = true; ValueInsideRangeThresholdChanged?.Invoke(this, EventArgs.Empty); } }
        public event EventHandler ValueInsideRangeThresholdChanged;
        /// <summary>
        /// Negative values are clamped to 0. For example, -5 becomes 0, and Convolve then keeps
        /// every point.
        /// </summary>
        public int ThresholdPointsLengthMax { get => ThresholdPointsLengthMax_; set { value = value.Max(0); if (ThresholdPointsLengthMax_ == value) return; ThresholdPointsLengthMax_ = value; DataChanged = true; ThresholdPointsLengthMaxChanged?.Invoke(this, EventArgs.Empty); } }
        public event EventHandler ThresholdPointsLengthMaxChanged;

        /// <summary>
        /// Applies the static resolver to the runtime type, so a derived class reports its own
        /// shape type.
        /// </summary>
        public virtual Type TargetType() { return TargetType(GetType()); }

        /// <summary>
        /// Values are copied through the public setters, so change events can fire. Any previously
        /// computed points are dropped.
        /// </summary>
        public void CopyFrom(BitmapFConvolution_HoughBase From) { base.CopyFrom(From); RangeThreshold.Assign(From.RangeThreshold_); ValueInsideRangeThreshold = From.ValueInsideRangeThreshold; ThresholdPoints = new ArrayOfAnyType<ColorChannel, Point[]>(); ThresholdPointsLengthMax = From.ThresholdPointsLengthMax; }
        /// <summary>
        /// Fills ThresholdPoints from FromBitmapF and returns image info sized like the source. It
        /// returns the cancelled info as soon as a progress handler asks to stop.
        /// </summary>
        public virtual BitmapConvolutionImageInfo Convolve(IBitmapF FromBitmapF, IBitmapF ToBitmapF, BitmapRegionSelector[] Frames, ProgressEventHandler OnProgress) {
            if (ThresholdPoints == null) ThresholdPoints = new ArrayOfAnyType<ColorChannel, Point[]>();
            // The three ranges are read once here, so the pixel loops do not look them up again
            // for every pixel.
            ThresholdPoints.Clear(); Size BitmapSize = FromBitmapF.Size; RangeScalar<float> rThresholdR = RangeThreshold[ColorChannel.R], rThresholdG = RangeThreshold[ColorChannel.G], rThresholdB = RangeThreshold[ColorChannel.B];
            // Adds all points that exceds the threshold values, iterates across all frames
            List<PointWithFloat> ThresholdPointsR = new List<PointWithFloat>((DrawingFormsExtensions.Area(BitmapSize) * 0.1f).ToInt()), ThresholdPointsG = new List<PointWithFloat>((DrawingFormsExtensions.Area(BitmapSize) * 0.1f).ToInt()), ThresholdPointsB = new List<PointWithFloat>((DrawingFormsExtensions.Area(BitmapSize) * 0.1f).ToInt());
            // ProgressCounter counts scanned rows against Height. The same two variables are
            // reused later for the trimming phase.
            ColorF BitmapColor = default; Point BitmapPoint = default; int Height = BitmapSize.Height, ProgressCounter = 0;
            // With no frames, the whole bitmap is scanned. With one frame, only its envelope is
            // scanned. With several frames, each envelope is scanned in turn.
            switch (Frames.LengthSafe()) {
                case 0: for (int iy = 0; iy < BitmapSize.Height; iy++) {
                        BitmapPoint.Y = iy;
                        for (int ix = 0; ix < BitmapSize.Width; ix++) {
                            BitmapPoint.X = ix;
                            BitmapColor = FromBitmapF[ix, iy];
                            // Each channel is tested on its own, so one pixel can land in the R
                            // list but not in the G list. Example: with range [0.5, 1] and the
                            // flag true, R = 0.7 is kept and G = 0.3 is not.
                            if (rThresholdR.Contains(BitmapColor.R) == ValueInsideRangeThreshold) ThresholdPointsR.Add(new PointWithFloat() { Point = BitmapPoint, Value = BitmapColor.R });
                            if (rThresholdG.Contains(BitmapColor.G) == ValueInsideRangeThreshold) ThresholdPointsG.Add(new PointWithFloat() { Point = BitmapPoint, Value = BitmapColor.G });
                            if (rThresholdB.Contains(BitmapColor.B) == ValueInsideRangeThreshold) ThresholdPointsB.Add(new PointWithFloat() { Point = BitmapPoint, Value = BitmapColor.B });
                        }
                        // Progress is reported after every row; a cancel here returns immediately
                        // with ThresholdPoints still empty.
                        ProgressCounter++; if (HandleOnProgress(OnProgress, BitmapSize, ProgressCounter, Height)) return BitmapConvolutionImageInfoCanceled();
                    } break;
                // The frame's float bounds are turned into an integer rectangle that limits the
                // scan.
                case 1: RectangleF EnvelopeF = Frames[0].Frame; Rectangle EnvelopeRectangle = EnvelopeF.ToRectangle();
                    // A rectangular frame needs no test for each pixel, because its envelope is
                    // the frame itself.
                    if (Frames[0].Shape.IsRectangular()) {
                        for (int Bitmapiy = EnvelopeRectangle.Top; Bitmapiy < EnvelopeRectangle.Bottom; Bitmapiy++) {
                            BitmapPoint.Y = Bitmapiy;
                            for (int Bitmapix = EnvelopeRectangle.Left; Bitmapix < EnvelopeRectangle.Right; Bitmapix++) {
                                BitmapPoint.X = Bitmapix;
                                BitmapColor = FromBitmapF[Bitmapix, Bitmapiy];
                                if (rThresholdR.Contains(BitmapColor.R) == ValueInsideRangeThreshold) ThresholdPointsR.Add(new PointWithFloat() { Point = BitmapPoint, Value = BitmapColor.R });
                                if (rThresholdG.Contains(BitmapColor.G) == ValueInsideRangeThreshold) ThresholdPointsG.Add(new PointWithFloat() { Point = BitmapPoint, Value = BitmapColor.G });
                                if (rThresholdB.Contains(BitmapColor.B) == ValueInsideRangeThreshold) ThresholdPointsB.Add(new PointWithFloat() { Point = BitmapPoint, Value = BitmapColor.B });
                            }
                            ProgressCounter++; if (HandleOnProgress(OnProgress, BitmapSize, ProgressCounter, Height)) return BitmapConvolutionImageInfoCanceled();
                        }
                    }
                    else {
                        // Other shapes test each pixel against the selector, passing the float
                        // envelope as the reference frame.
                        Func<Point, bool> InFrame = ptx => Frames[0].InSelector(ptx, EnvelopeF);
                        for (int Bitmapiy = EnvelopeRectangle.Top; Bitmapiy < EnvelopeRectangle.Bottom; Bitmapiy++) {
                            BitmapPoint.Y = Bitmapiy;
                            for (int Bitmapix = EnvelopeRectangle.Left; Bitmapix < EnvelopeRectangle.Right; Bitmapix++) {
                                BitmapPoint.X = Bitmapix;
                                if (InFrame(BitmapPoint)) {
                                    BitmapColor = FromBitmapF[Bitmapix, Bitmapiy];
                                    if (rThresholdR.Contains(BitmapColor.R) == ValueInsideRangeThreshold) ThresholdPointsR.Add(new PointWithFloat() { Point = BitmapPoint, Value = BitmapColor.R });
                                    if (rThresholdG.Contains(BitmapColor.G) == ValueInsideRangeThreshold) ThresholdPointsG.Add(new PointWithFloat() { Point = BitmapPoint, Value = BitmapColor.G });
                                    if (rThresholdB.Contains(BitmapColor.B) == ValueInsideRangeThreshold) ThresholdPointsB.Add(new PointWithFloat() { Point = BitmapPoint, Value = BitmapColor.B });
                                }
                            }
                            ProgressCounter++; if (HandleOnProgress(OnProgress, BitmapSize, ProgressCounter, Height)) return BitmapConvolutionImageInfoCanceled();
                        }
                    }
                    break;
                // The frame bounds and selector delegates are gathered up front. Each frame's
                // envelope is then scanned on its own, so a pixel covered by two frames is added
                // once per frame.
                default: RectangleF[] Envelope = Frames.Convert(brsx => brsx.Frame); Rectangle[] EnvelopeRectangles = Envelope.Convert(rx => rx.ToRectangle());
                    Func<PointF, RectangleF, bool>[] InFrames = Frames.Convert<BitmapRegionSelector, Func<PointF, RectangleF, bool>>(brsx => brsx.InSelector);
                    for (int FrameIndex = 0; FrameIndex < Frames.Length; FrameIndex++) {
                        Rectangle EnvelopeRectangle_ = EnvelopeRectangles[FrameIndex]; Func<PointF, RectangleF, bool> InFrame_ = InFrames[FrameIndex];
                        for (int Bitmapiy = EnvelopeRectangle_.Top; Bitmapiy < EnvelopeRectangle_.Bottom; Bitmapiy++) {
                            BitmapPoint.Y = Bitmapiy;
                            for (int Bitmapix = EnvelopeRectangle_.Left; Bitmapix < EnvelopeRectangle_.Right; Bitmapix++) {
                                BitmapPoint.X = Bitmapix;
                                // Unlike the single-frame case, the selector here receives the
                                // integer envelope as its reference frame.
                                if (InFrame_(BitmapPoint, EnvelopeRectangle_)) {
                                    BitmapColor = FromBitmapF[Bitmapix, Bitmapiy];
                                    if (rThresholdR.Contains(BitmapColor.R) == ValueInsideRangeThreshold) ThresholdPointsR.Add(new PointWithFloat() { Point = BitmapPoint, Value = BitmapColor.R });
                                    if (rThresholdG.Contains(BitmapColor.G) == ValueInsideRangeThreshold) ThresholdPointsG.Add(new PointWithFloat() { Point = BitmapPoint, Value = BitmapColor.G });
                                    if (rThresholdB.Contains(BitmapColor.B) == ValueInsideRangeThreshold) ThresholdPointsB.Add(new PointWithFloat() { Point = BitmapPoint, Value = BitmapColor.B });
                                }
                            }
                            ProgressCounter++; if (HandleOnProgress(OnProgress, BitmapSize, ProgressCounter, Height)) return BitmapConvolutionImageInfoCanceled();
                        }
                    }
                    break;
            }
            // Trimming runs only when a cap is set and at least one channel list is longer than
            // it. Otherwise the else branch keeps every point.
            if ((ThresholdPointsLengthMax > 0) && (ThresholdPointsR.Count.Max(ThresholdPointsG.Count, ThresholdPointsB.Count) > ThresholdPointsLengthMax)) {
                ColorChannel[] ColorChannel_RGB = ColorsRGB.RGB.ToColorChannels();
                ArrayOfAnyType<ColorChannel, PointWithFloat[]> ThresholdPointsWithFloat = new ArrayOfAnyType<ColorChannel, PointWithFloat[]>() { [ColorChannel.R] = ThresholdPointsR.ToArray(), [ColorChannel.G] = ThresholdPointsG.ToArray(), [ColorChannel.B] = ThresholdPointsB.ToArray() };
                // From here on, progress counts channels: three steps with maximum 3.
                Height = ColorChannel_RGB.Length; ProgressCounter = 0;
                for (int icc = 0; icc < ColorChannel_RGB.Length; icc++) {
                    PointWithFloat[] ThresholdPointsWithFloat_cc = ThresholdPointsWithFloat[ColorChannel_RGB[icc]];
                    // A channel already within the cap is stored as it is.
                    if (ThresholdPointsWithFloat_cc.LengthSafe() > ThresholdPointsLengthMax) {
                        // Center is the midpoint of this channel's range; for [0.5, 1] it is 0.75.
                        RangeScalar<float> PointWithFloat_Range = RangeThreshold[ColorChannel_RGB[icc]]; float Center = 0.5f * (PointWithFloat_Range.Min + PointWithFloat_Range.Max);
                        // Takes at most ThresholdPointsLengthMax points
                        // This can be done also by deciles but the sorting has to be done anyway, so sort first, then select those points;  this method, being an alternative for large images, is better then cutting deciles then sorting, because in the later case less colors will be selected
                        if (ValueInsideRangeThreshold) {
                            // A range whose upper end reaches about 1 is treated as a "brightest
                            // values" threshold rather than a centred interval.
                            if (PointWithFloat_Range.Max >= 0.9999) {
                                // Rounding cut by selecting the largest values
                                ThresholdPointsWithFloat_cc.Sort(-ThresholdPointsLengthMax, (pwfx1, pwfx2) => pwfx1.Value.CompareTo(pwfx2.Value));
                                // After the partial sort, the first ThresholdPointsLengthMax
                                // entries are the ones kept.
                                ThresholdPointsWithFloat_cc = ThresholdPointsWithFloat_cc.Section(0, ThresholdPointsLengthMax);
                            } else {
                                // The threshold is a centered interval, so it should cut far from the center
                                ThresholdPointsWithFloat_cc.Sort(ThresholdPointsLengthMax, (pwfx1, pwfx2) => Math.Abs(pwfx1.Value - Center).CompareTo(Math.Abs(pwfx2.Value - Center)));
                                // Entries are ordered by their distance from Center, and the first
                                // ThresholdPointsLengthMax entries are kept.
                                ThresholdPointsWithFloat_cc = ThresholdPointsWithFloat_cc.Section(0, ThresholdPointsLengthMax);
                            }
                        } else {
                            // Since the values are outside the range, select the ones in the range centre:
                            // descending by the reversed distance puts the nearest first.
                            ThresholdPointsWithFloat_cc.Sort(-ThresholdPointsLengthMax, (pwfx1, pwfx2) => Math.Abs(pwfx2.Value - Center).CompareTo(Math.Abs(pwfx1.Value - Center)));
                            // The cap here is applied the same way as in the inside case: reorder,
                            // then keep the first entries.
                            ThresholdPointsWithFloat_cc = ThresholdPointsWithFloat_cc.Section(0, ThresholdPointsLengthMax);
                        }
                    }
                    // The pixel values were needed only for ranking, so only the positions are
                    // stored.
                    ThresholdPoints[ColorChannel_RGB[icc]] = ThresholdPointsWithFloat_cc.Convert(pwfx => pwfx.Point);
                    ProgressCounter++; if (HandleOnProgress(OnProgress, BitmapSize, ProgressCounter, Height)) return BitmapConvolutionImageInfoCanceled();
                }
            } else {
                // No cap applied: every collected position is stored in scan order.
                ThresholdPoints[ColorChannel.R] = ThresholdPointsR.ToArray().Convert(pwfx => pwfx.Point);
                ThresholdPoints[ColorChannel.G] = ThresholdPointsG.ToArray().Convert(pwfx => pwfx.Point);
                ThresholdPoints[ColorChannel.B] = ThresholdPointsB.ToArray().Convert(pwfx => pwfx.Point);
            }
            // The detected points are delivered through ThresholdPoints; the returned info carries
            // only the source size.
            return new BitmapConvolutionImageInfo(FromBitmapF.Size);
        }

    }

}
