/*
 * Finds blobs in a grey image by flood-filling the 4-connected region around each unvisited pixel
 * that passes the threshold test, then filtering the regions. Blobs walks the rows once. It grows
 * each region with an explicit stack and a visited map shared by all regions, so every pixel joins
 * at most one blob. It then applies the size and aspect ratio ranges and, if BlobDistanceMin is
 * positive, the distance rule. The parameters are edited through the panel, compared by SameAs,
 * copied by Clone and stored under numbered keys by GetObjectData and SetObjectData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Blob detection by region growing on a grey image: each 4-connected region of pixels whose
    /// value lies inside (or, with BlobInsideThreshold false, outside) the threshold range is a
    /// blob, described row by row from its leftmost to its rightmost pixel. Blobs outside the size
    /// range (pixels) or aspect ratio range (envelope width / height) are dropped, and of two blobs
    /// whose centres are closer than BlobDistanceMin only the larger one is kept.
    /// </summary>
    [DisplayName("Growing region")]
    [DisplayIconName("BlobDetector")]
    public class BlobDetectorGray_GrowingRegion : ObjectBaseChangeableModifiableExceptionRequester, IBlobDetectorGray, IParameterPanel
    {
        /// <summary>
        /// Written as key 0 by GetObjectData; SetObjectData reads it but does not act on it.
        /// </summary>
        private const int ClassVersion = 0;

        public BlobDetectorGray_GrowingRegion()
        {
        }

        /// <summary>
        /// Copy constructor used by Clone; each range is built anew, so the copy does not share
        /// range instances with From.
        /// </summary>
        public BlobDetectorGray_GrowingRegion(BlobDetectorGray_GrowingRegion From) : base(From)
        {
            Threshold_ = new RangeScalar<float>(From.Threshold_);
            BlobInsideThreshold_ = From.BlobInsideThreshold_;
            BlobDistanceMin_ = From.BlobDistanceMin_;
            AspectRatioRange_ = new RangeScalar<float>(From.AspectRatioRange_);
            SizeRange_ = new RangeScalar<int>(From.SizeRange_);
        }

        #region Parameters

        /// <summary>
        /// Pixel values inside this range count as blob pixels when BlobInsideThreshold is true,
        /// and as background when it is false.
        /// </summary>
        private RangeScalar<float> Threshold_ = new RangeScalar<float>(0.5f, 1f);
        public RangeScalar<float> Threshold
        {
            get { return Threshold_; }
            set
            {
                // A null range falls back to the default 0.5 to 1; unlike the scalar parameters,
                // every assignment sets DataChanged, even of an equal range.
                if (value == null) value = new RangeScalar<float>(0.5f, 1f);
                Threshold_ = value;
                DataChanged = true;
            }
        }

        private bool BlobInsideThreshold_ = true;
        public bool BlobInsideThreshold
        {
            get { return BlobInsideThreshold_; }
            set
            {
                if (BlobInsideThreshold_ == value) return;
                BlobInsideThreshold_ = value;
                DataChanged = true;
            }
        }

        private int BlobDistanceMin_ = 0;
        public int BlobDistanceMin
        {
            get { return BlobDistanceMin_; }
            set
            {
                // Negative distances are clamped to 0, and 0 turns the distance rule in Blobs off.
                value = Math.Max(0, value);
                if (BlobDistanceMin_ == value) return;
                BlobDistanceMin_ = value;
                DataChanged = true;
            }
        }

        /// <summary>
        /// Ratio of envelope width to height; the default 0.001 to 1000 lets almost every shape
        /// through.
        /// </summary>
        private RangeScalar<float> AspectRatioRange_ = new RangeScalar<float>(0.001f, 1000f);
        public RangeScalar<float> AspectRatioRange
        {
            get { return AspectRatioRange_; }
            set
            {
                if (value == null) value = new RangeScalar<float>(0.001f, 1000f);
                AspectRatioRange_ = value;
                DataChanged = true;
            }
        }

        /// <summary>
        /// Pixel count range; the default 1 to int.MaxValue keeps every blob.
        /// </summary>
        private RangeScalar<int> SizeRange_ = new RangeScalar<int>(1, int.MaxValue);
        public RangeScalar<int> SizeRange
        {
            get { return SizeRange_; }
            set
            {
                if (value == null) value = new RangeScalar<int>(1, int.MaxValue);
                SizeRange_ = value;
                DataChanged = true;
            }
        }

        #endregion

        /// <summary>
        /// Returns the blobs of BitmapF that pass all filters, or an empty array when the progress
        /// handler sets Cancel, with no partial result; progress is reported once per scanned row,
        /// from 1 up to the image height.
        /// </summary>
        public IBlobData[] Blobs(IBitmapFGray BitmapF, ProgressEventHandler ProgressEventHandler)
        {
            Size sz = BitmapF.Size;
            // Indexed [x, y] like BitmapF; a pixel is marked when it is pushed, not when popped,
            // so no pixel enters the stack twice.
            bool[,] Visited = new bool[sz.Width, sz.Height];
            // Compares the threshold test with BlobInsideThreshold_: with the range 0.5 to 1, a
            // pixel of 0.7 is a blob pixel when the flag is true and background when it is false.
            Func<int, int, bool> InBlob = (x, y) => Threshold_.Contains(BitmapF[x, y]) == BlobInsideThreshold_;
            List<BlobData_HorizontalConvex> Found = new List<BlobData_HorizontalConvex>();
            ProgressEventArgs pa = ProgressEventHandler == null ? null : new ProgressEventArgs("Growing regions", 0, sz.Height) { CancelSupported = true };
            Stack<Point> Seeds = new Stack<Point>();
            for (int y0 = 0; y0 < sz.Height; y0++)
            {
                for (int x0 = 0; x0 < sz.Width; x0++)
                {
                    // Pixels already taken by an earlier region, or failing the test, cannot seed
                    // a new region.
                    if (Visited[x0, y0] || !InBlob(x0, y0)) continue;
                    // Grow the region of the seed; per row the leftmost and rightmost pixel are kept.
                    Dictionary<int, int> RowMin = new Dictionary<int, int>(), RowMax = new Dictionary<int, int>();
                    Visited[x0, y0] = true;
                    Seeds.Push(new Point(x0, y0));
                    while (Seeds.Count > 0)
                    {
                        // Each popped pixel widens the span of its row: pixels at x = 2 and x = 8
                        // in one row give the span 2 to 8, so gaps and concavities inside a row
                        // are filled in the stored blob.
                        Point p = Seeds.Pop();
                        if (!RowMin.TryGetValue(p.Y, out int xmin) || p.X < xmin) RowMin[p.Y] = p.X;
                        if (!RowMax.TryGetValue(p.Y, out int xmax) || p.X > xmax) RowMax[p.Y] = p.X;
                        // Only the four edge neighbours are grown into, so pixels touching only at
                        // a corner end up in separate blobs.
                        foreach (Point n in new[] { new Point(p.X - 1, p.Y), new Point(p.X + 1, p.Y), new Point(p.X, p.Y - 1), new Point(p.X, p.Y + 1) })
                            if (n.X >= 0 && n.Y >= 0 && n.X < sz.Width && n.Y < sz.Height && !Visited[n.X, n.Y] && InBlob(n.X, n.Y))
                            {
                                Visited[n.X, n.Y] = true;
                                Seeds.Push(n);
                            }
                    }
                    // RowMin holds at least the seed's row, so ymin and ymax are always set here.
                    int ymin = int.MaxValue, ymax = int.MinValue;
                    foreach (int y in RowMin.Keys) { ymin = Math.Min(ymin, y); ymax = Math.Max(ymax, y); }
                    // One Xmin/Xmax entry per row from ymin to ymax, at index y - ymin.
                    BlobData_HorizontalConvex bd = new BlobData_HorizontalConvex(ymax - ymin + 1) { Ymin = ymin };
                    for (int y = ymin; y <= ymax; y++)
                    {
                        // A row the region skips (it can wrap around) takes the span of the row above.
                        bd.Xmin[y - ymin] = RowMin.TryGetValue(y, out int a) ? a : bd.Xmin[y - ymin - 1];
                        bd.Xmax[y - ymin] = RowMax.TryGetValue(y, out int b) ? b : bd.Xmax[y - ymin - 1];
                    }
                    Found.Add(bd);
                }
                // Cancel is checked after each full row; regions already grown are then dropped.
                if (pa != null)
                {
                    pa.Value = y0 + 1;
                    ProgressEventHandler(this, pa);
                    if (pa.Cancel) return new IBlobData[0];
                }
            }
            // An envelope of height 0 is rejected before the division; an envelope 20 wide and 10
            // high has ratio 2 and passes the default range.
            List<BlobData_HorizontalConvex> Blobs = Found.FindAll(bdx =>
            {
                Rectangle env = bdx.Envelope;
                return SizeRange_.Contains(bdx.NumberOfPixels)
                    && env.Height > 0 && AspectRatioRange_.Contains((float)env.Width / env.Height);
            });
            if (BlobDistanceMin_ > 0)
            {
                // Largest first, so when two centres are too close the blob with more pixels is
                // the one kept.
                Blobs.Sort((bd1, bd2) => bd2.NumberOfPixels.CompareTo(bd1.NumberOfPixels));
                List<BlobData_HorizontalConvex> Kept = new List<BlobData_HorizontalConvex>();
                foreach (var bdx in Blobs)
                {
                    PointF c = bdx.Center;
                    // A blob is compared only with blobs already kept, never with dropped ones;
                    // squared distances avoid the root: with BlobDistanceMin 5 the limit is 25,
                    // and centres (0, 0) and (3, 4) give 9 + 16 = 25, so both stay.
                    if (Kept.TrueForAll(kx =>
                    {
                        PointF k = kx.Center;
                        // The float cast makes the square of the minimum distance a float product,
                        // so large distances do not overflow int.
                        return (k.X - c.X) * (k.X - c.X) + (k.Y - c.Y) * (k.Y - c.Y) >= (float)BlobDistanceMin_ * BlobDistanceMin_;
                    }))
                        Kept.Add(bdx);
                }
                Blobs = Kept;
            }
            return Blobs.ToArray();
        }

        public BaseControl ParameterPanel
        {
            // Builds a new panel bound to this detector on every read.
            get { return new BlobDetectorGray_GrowingRegion_ParameterWinCtrl(this); }
        }

        public bool SameAs(IBlobDetectorGray Object)
        {
            // True only for another BlobDetectorGray_GrowingRegion with equal ranges, flag and
            // distance.
            return Object is BlobDetectorGray_GrowingRegion From
                && Threshold_.SameAs(From.Threshold_)
                && BlobInsideThreshold_ == From.BlobInsideThreshold_
                && BlobDistanceMin_ == From.BlobDistanceMin_
                && AspectRatioRange_.SameAs(From.AspectRatioRange_)
                && SizeRange_.SameAs(From.SizeRange_);
        }

        public object Clone()
        {
            return new BlobDetectorGray_GrowingRegion(this);
        }

        public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are the prefix, an underscore and the index 0 to 8; SetObjectData must read
            // them under the same indexes and types.
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            info.AddValue(prefix + 1.ToString(), Threshold_.Min);
            info.AddValue(prefix + 2.ToString(), Threshold_.Max);
            info.AddValue(prefix + 3.ToString(), BlobInsideThreshold_);
            info.AddValue(prefix + 4.ToString(), BlobDistanceMin_);
            info.AddValue(prefix + 5.ToString(), AspectRatioRange_.Min);
            info.AddValue(prefix + 6.ToString(), AspectRatioRange_.Max);
            info.AddValue(prefix + 7.ToString(), SizeRange_.Min);
            info.AddValue(prefix + 8.ToString(), SizeRange_.Max);
        }

        public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + 0.ToString());
            // Values go through the property setters, so DataChanged is set and a negative stored
            // distance becomes 0.
            Threshold = new RangeScalar<float>(info.GetSingle(prefix + 1.ToString()), info.GetSingle(prefix + 2.ToString()));
            BlobInsideThreshold = info.GetBoolean(prefix + 3.ToString());
            BlobDistanceMin = info.GetInt32(prefix + 4.ToString());
            AspectRatioRange = new RangeScalar<float>(info.GetSingle(prefix + 5.ToString()), info.GetSingle(prefix + 6.ToString()));
            SizeRange = new RangeScalar<int>(info.GetInt32(prefix + 7.ToString()), info.GetInt32(prefix + 8.ToString()));
        }
    }
}
