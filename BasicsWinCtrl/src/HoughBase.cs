using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Common part of the Hough transforms (HoughLine, ...): collects the image points whose grey
    /// value lies in RangeThreshold, reports progress, and implements the untyped members of
    /// IHough by forwarding them to the typed IHough&lt;Shape&gt; members of the derived class.
    /// </summary>
    public abstract class HoughBase : ObjectBaseChangeableModifiableExceptionRequester, IHough
    {
        const int ClassVersion = 0;

        /// <summary>Factor from degree to radiant.</summary>
        public const double DegToRadFactor = Math.PI / 180.0;

        //--- Constructor ---
        protected HoughBase() : base()
        {
        }

        //--- Copy constructor ---
        protected HoughBase(HoughBase From) : base(From)
        {
            RangeThreshold_ = From.RangeThreshold_.CloneSmart();
            ThresholdPointsLengthMax_ = From.ThresholdPointsLengthMax_;
        }

        #region Recursive serialization

        /// <summary>Stores the threshold settings into info.</summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + nameof(ClassVersion), ClassVersion);
            info.AddValue(prefix + nameof(RangeThreshold), RangeThreshold_);
            info.AddValue(prefix + nameof(ThresholdPointsLengthMax), ThresholdPointsLengthMax_);
        }

        /// <summary>Restores the threshold settings from info.</summary>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            int ClassVersion_ = info.GetInt32(prefix + nameof(ClassVersion));
            RangeThreshold = info.GetValue<IRangeScalar>(prefix + nameof(RangeThreshold));
            ThresholdPointsLengthMax = info.GetInt32(prefix + nameof(ThresholdPointsLengthMax));
        }

        #endregion

        //--- System.Object methods ---

        /// <summary>Creates a deep copy of this object.</summary>
        public abstract object Clone();

        /// <summary>For debugging purposes only.</summary>
        public override string ToString()
        {
            return GetType().Name + ".RangeThreshold=" + RangeScalar.ToStringConverter(RangeThreshold_, Unit.PixelSiOnly.Standard) + ".ThresholdPointsLengthMax=" + ThresholdPointsLengthMax_.ToString();
        }

        #region Threshold

        /// <summary>Grey values (0..1) of the points taking part in the transform.</summary>
        public IRangeScalar RangeThreshold
        {
            get { return RangeThreshold_; }
            set
            {
                if (value == null) value = RangeThreshold_Default.CloneSmart();
                if (RangeThreshold_ != null && RangeThreshold_.SameAs(value)) return;
                RangeThreshold_ = value;
                DataChanged = true;
                RangeThresholdChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        /// <summary>Default of RangeThreshold: the brighter half of the grey values.</summary>
        public static IRangeScalar RangeThreshold_Default = new RangeScalar(0.5, 1);
        IRangeScalar RangeThreshold_ = RangeThreshold_Default.CloneSmart();
        /// <summary>Is invoked if RangeThreshold has been modified.</summary>
        public event EventHandler RangeThresholdChanged;

        /// <summary>
        /// Most points taken into the transform; beyond it the points are thinned out evenly,
        /// since the pair-wise transforms grow with the square of the count.
        /// </summary>
        public int ThresholdPointsLengthMax
        {
            get { return ThresholdPointsLengthMax_; }
            set
            {
                value = Math.Max(2, value);
                if (ThresholdPointsLengthMax_ == value) return;
                ThresholdPointsLengthMax_ = value;
                DataChanged = true;
                ThresholdPointsLengthMaxChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        int ThresholdPointsLengthMax_ = 2000;
        /// <summary>Is invoked if ThresholdPointsLengthMax has been modified.</summary>
        public event EventHandler ThresholdPointsLengthMaxChanged;

        /// <summary>
        /// Returns the points of BitmapFGray whose value lies in RangeThreshold, restricted to the
        /// Frames if given (null or empty: whole image), at most ThresholdPointsLengthMax of them.
        /// Returns an empty array on user abort.
        /// </summary>
        protected PointWithFloat[] ThresholdPoints(IBitmapFGray BitmapFGray, BitmapRegionSelector[] Frames, ProgressEventHandler OnProgress)
        {
            var points = new List<PointWithFloat>();
            if (BitmapFGray == null) return points.ToArray();
            Size size = BitmapFGray.Size;
            double min = RangeThreshold_.Min, max = RangeThreshold_.Max;
            bool framed = Frames != null && Frames.Length > 0;
            RectangleF bound = new RectangleF(0, 0, size.Width, size.Height);
            for (int y = 0; y < size.Height; y++)
            {
                float[] row = BitmapFGray[y];
                for (int x = 0; x < size.Width; x++)
                {
                    float v = row[x];
                    if (v < min || v > max) continue;
                    if (framed)
                    {
                        bool inside = false;
                        foreach (BitmapRegionSelector brs in Frames)
                            if (brs != null && brs.InSelector(x, y, bound)) { inside = true; break; }
                        if (!inside) continue;
                    }
                    points.Add(new PointWithFloat { Point = new Point(x, y), Value = v });
                }
                if (HandleOnProgress(OnProgress, size, size.Height, y + 1, points.Count)) return new PointWithFloat[0];
            }
            if (points.Count <= ThresholdPointsLengthMax_) return points.ToArray();
            // Thins out evenly, so the kept points still cover the whole image.
            var kept = new PointWithFloat[ThresholdPointsLengthMax_];
            double step = (double)points.Count / ThresholdPointsLengthMax_;
            for (int i = 0; i < kept.Length; i++) kept[i] = points[(int)(i * step)];
            return kept;
        }

        #endregion

        #region Progress

        DateTime ProgressLast_ = DateTime.MinValue;

        /// <summary>
        /// Reports progress Value of Maximum to OnProgress (at most about ten times a second and
        /// at the end). Returns true if the user asked to cancel.
        /// </summary>
        protected bool HandleOnProgress(ProgressEventHandler OnProgress, Size ImageSize, int Maximum, int Value, int PointsCount)
        {
            if (OnProgress == null) return false;
            DateTime now = DateTime.Now;
            if (Value < Maximum && (now - ProgressLast_).TotalMilliseconds < 100) return false;
            ProgressLast_ = now;
            var e = new ProgressEventArgs(GetType().Name + ": " + PointsCount.ToString() + " points in " + ImageSize.Width.ToString() + " x " + ImageSize.Height.ToString() + " pixel", 0, Math.Max(1, Maximum)) { Value = Math.Max(0, Math.Min(Value, Math.Max(1, Maximum))), CancelSupported = true };
            OnProgress(this, e);
            return e.Cancel;
        }

        #endregion

        #region The abstract part of IHough

        public abstract int HoughTableLengthLength { get; }
        public abstract UserInterfaceItem<IUnitId>[] HoughTableIndex { get; }
        public abstract HoughTable HoughTable(IBitmapFGray BitmapFGray, BitmapRegionSelector Frame, ProgressEventHandler OnProgress);
        public abstract float[] HoughTableLocationToHoughPoint(float[] HoughLocation, HoughTable HoughTable);
        public abstract float[] HoughTableLocationFromHoughPoint(float[] HoughPoint, HoughTable HoughTable);
        public abstract BitmapPathSelector BitmapPathSelectorFromShape(object Shape, HoughTable HoughTable);

        /// <summary>Path selector of the shape at HoughLocation (a location in the Hough table).</summary>
        public BitmapPathSelector BitmapPathSelectorFromHoughPoint(float[] HoughLocation, HoughTable HoughTable)
        {
            object shape = ShapeFromHoughPointGeneral(HoughTableLocationToHoughPoint(HoughLocation, HoughTable), HoughTable);
            return shape == null ? null : BitmapPathSelectorFromShape(shape, HoughTable);
        }

        /// <summary>A path selector for showing a found shape: not draggable, in the first predefined colour.</summary>
        protected BitmapPathSelector BitmapPathSelectorDefault(BitmapPathSelector.Shapes Shape, HoughTable HoughTable)
        {
            return new BitmapPathSelector { Shape = Shape, PathColor = BitmapPathSelector.PathColorPreDef[0], PathDraggingAllowed = false };
        }

        #endregion

        #region The untyped part of IHough, forwarded to IHough<Shape>

        /// <summary>The IHough&lt;Shape&gt; interface the derived class implements.</summary>
        Type HoughInterface
        {
            get
            {
                foreach (Type t in GetType().GetInterfaces())
                    if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IHough<>)) return t;
                throw new InvalidOperationException(GetType().Name + " does not implement IHough<Shape>.");
            }
        }

        object InvokeTyped(string Method, params object[] Arguments)
        {
            try { return HoughInterface.GetMethod(Method).Invoke(this, Arguments); }
            catch (TargetInvocationException ex) { throw ex.InnerException ?? ex; }
        }

        public object ShapeFromHoughPointGeneral(float[] HoughLocation, HoughTable HoughTable) { return InvokeTyped("ShapeFromHoughPoint", HoughLocation, HoughTable); }
        public object ShapeFromImagePointsGeneral(Point[] ImagePoints, Size ImageSize) { return InvokeTyped("ShapeFromImagePoints", ImagePoints, ImageSize); }
        public float[] ShapeToHoughPointGeneral(object Shape, HoughTable HoughTable) { return (float[])InvokeTyped("ShapeToHoughPoint", Shape, HoughTable); }
        public float OffsetFromShapeGeneral(PointF pt, object Shape) { return (float)InvokeTyped("OffsetFromShape", pt, Shape); }
        public void DrawGeneral(Graphics Graphics, object Shape, Pen PenLine, Brush BrushFill) { InvokeTyped("Draw", Graphics, Shape, PenLine, BrushFill); }

        #endregion
    }
}
