/*
 * Represents a blob as a run of consecutive image rows starting at row Ymin, where each row holds
 * one inclusive span of columns Xmin[r]..Xmax[r]. The + and ^ operators combine two blobs row by
 * row into a new instance. Pixel count, centroid, envelope, outline path and point test are all
 * derived from these same three fields. Most members throw when the two column arrays differ in
 * length, so callers must keep Xmin and Xmax the same size.
 */
using System;
using System.Linq;

using System.Drawing;
using System.Drawing.Imaging;
using Basics;

namespace BasicsWinCtrl

    {
    public class BlobData_HorizontalConvex : ICloneable, IRecurSerializable, IBlobData
        {
        /// <summary>
        /// Unites two blobs whose row ranges overlap or touch, so that each result row spans from
        /// the smaller left edge to the larger right edge of the rows present there. Row ends are
        /// exclusive, so bd1 on rows 2..4 (end 5) and bd2 starting at row 5 still unite, while bd2
        /// starting at row 6 leaves a gap row and throws.
        /// </summary>
        public static BlobData_HorizontalConvex operator + (BlobData_HorizontalConvex bd1, BlobData_HorizontalConvex bd2)

            {
            int BlobData1_Y_First = bd1.Ymin, BlobData1_Y_Last = bd1.Ymin + bd1.Height;
            int BlobData2_Y_First = bd2.Ymin, BlobData2_Y_Last = bd2.Ymin + bd2.Height;
            // BlobData1_Y_Last and BlobData2_Y_Last are not included, i.e., EXCLUSIVE
            if (Math.Min (BlobData1_Y_Last, BlobData2_Y_Last) < Math.Max (bd1.Ymin, bd2.Ymin))
                throw new Exception ("BlobData_HorizontalConvex.+: Disjunctive blobs cannot be united, blob1 = " + bd1 + ", blob2 = " + bd2 + ".");

            int From = Math.Min (bd1.Ymin, bd2.Ymin); // relative to Origin
            int To = Math.Max (BlobData1_Y_Last, BlobData2_Y_Last); // NOT included in composition
            // The result gets the full combined height: rows 2..4 and 5..6 give From 2, To 7 and
            // five rows.
            BlobData_HorizontalConvex Composition = new BlobData_HorizontalConvex (To - From) { Ymin = From };
            // at this point, the size of the blob is maximal
            int Blob1Height = bd1.Height;
            int Blob2Height = bd2.Height;
            int HeightOfResult = Composition.Height;
            int i, j, xMin, xMax; // indices in the original blobs
            for (int YY = 0; YY < HeightOfResult; YY++)
                {
                // lines relative to blob coordinate systems:
                i = YY + From - bd1.Ymin;
                // i and j map result row YY back into each source blob; with From 2 and bd2.Ymin
                // 5, YY 3 gives j 0. A value outside 0..Height-1 means that blob has no row there.
                j = YY + From - bd2.Ymin;
                if (i >= 0 && i < Blob1Height) // there could be data in this row in Blob1
                    {
                    if (j >= 0 && j < Blob2Height) // there could be data in this row in both Blob1 and 2
                        {
                        xMin = Math.Min (bd1.Xmin [i], bd2.Xmin [j]);
                        xMax = Math.Max (bd1.Xmax [i], bd2.Xmax [j]);
                        // xMax is included
                        }
                    else
                        {
                        xMin = bd1.Xmin [i];
                        xMax = bd1.Xmax [i];
                        }
                    }
                else
                    {
                    // Only bd2 covers this row; the gap check above ensures every result row lies
                    // in at least one blob, so j is in range here.
                    xMin = bd2.Xmin [j];
                    xMax = bd2.Xmax [j];
                    }
                // update the result
                Composition.Xmin [YY] = xMin;
                Composition.Xmax [YY] = xMax;
                } // YY
            return Composition;
            } // +

        /// <summary>
        /// Intersects two blobs: the result starts at the later first row, stops at the earlier
        /// end, and each row keeps the overlap of the two column spans. Without shared rows Empty
        /// is returned; when the ends just touch (To0 == From) a zero-row blob at row From results.
        /// </summary>
        public static BlobData_HorizontalConvex operator ^ (BlobData_HorizontalConvex bd1, BlobData_HorizontalConvex bd2)

            {
            int BlobData1_Y_First = bd1.Ymin, BlobData1_Y_Last = bd1.Ymin + bd1.Height;
            int BlobData2_Y_First = bd2.Ymin, BlobData2_Y_Last = bd2.Ymin + bd2.Height;
            int From = Math.Max (bd1.Ymin, bd2.Ymin); // relative to Origin, included
            int To0 = Math.Min (BlobData1_Y_Last, BlobData2_Y_Last); // NOT included in composition
            if (To0 < From)
                return Empty;
            BlobData_HorizontalConvex Intersection = new BlobData_HorizontalConvex (To0 - From) { Ymin = From };
            int HeightOfResult = Intersection.Height;

            int i, j, xMin, xMax; // indices in the original blobs
            for (int YY = 0; YY < HeightOfResult; YY++)
                {
                // lines relative to blob coordinate systems:
                i = YY + From - bd1.Ymin;
                j = YY + From - bd2.Ymin;

                // Overlap of two inclusive spans: 2..6 and 4..9 give 4..6.
                xMin = Math.Max (bd1.Xmin [i], bd2.Xmin [j]);
                xMax = Math.Min (bd1.Xmax [i], bd2.Xmax [j]);

                if (xMax < xMin)
                    {
                    // The first row without overlap ends the result, so only the contiguous run of
                    // overlapping rows from From onward is kept; rows further down are dropped
                    // even if they overlap again.
                    Intersection.Xmin = Intersection.Xmin.Section (0, YY); // end before YY = first empty line
                    Intersection.Xmax= Intersection.Xmax.Section (0, YY); // end before YY = first empty line
                    return Intersection;
                    }
                Intersection.Xmin[YY] = xMin;
                Intersection.Xmax [YY] = xMax;
                } // YY
            return Intersection;
            } // ^

        /// <summary>
        /// Each access builds a new zero-row blob with Ymin 0.
        /// </summary>
        public static BlobData_HorizontalConvex Empty
            { get { return new BlobData_HorizontalConvex (); } }

        public static Color PointerColorDefault = Color.Cyan;
        public static Color RegionColorDefault = Color.DarkCyan;

        /// <summary>
        /// Image row of the first stored row; array entry r lies at row Ymin + r.
        /// </summary>
        public int Ymin;
        /// <summary>
        /// First column of each row, inclusive; its length must equal that of Xmax and is the blob
        /// height.
        /// </summary>
        public int[] Xmin;
        public int[] Xmax;

        public BlobData_HorizontalConvex ()
            {
            Ymin = 0;
            Xmin = new int[0];
            Xmax = new int[0];
            }

        /// <summary>
        /// Allocates Height rows with all bounds zero and Ymin 0; the operators set Ymin and fill
        /// each row afterwards.
        /// </summary>
        public BlobData_HorizontalConvex (int Height)
            {
            Ymin = 0;
            Xmin = new int[Height];
            Xmax = new int[Height];
            }

        public BlobData_HorizontalConvex (BlobData_HorizontalConvex From)
            {
            Ymin = From.Ymin;
            Xmin = From.Xmin.CloneSmart ();
            Xmax = From.Xmax.CloneSmart ();
            }

		#region IRecurSerializable Members

		/// <summary>
		/// Writes Ymin, Xmin and Xmax under keys prefix_1, prefix_2 and prefix_3; SetObjectData
		/// reads the same keys, so the numbering must stay in step.
		/// </summary>
		public virtual void GetObjectData (string prefix, ISerializationInfo info, IStreamingContext context)
            {
            prefix += "_";
            info.AddValue (prefix + 1.ToString (), Ymin);
            info.AddValue (prefix + 2.ToString (), Xmin);
            info.AddValue (prefix + 3.ToString (), Xmax);
            }

        public virtual void SetObjectData (string prefix, ISerializationInfo info, IStreamingContext context)
            {
            prefix += "_";
            Ymin = info.GetInt32 (prefix + 1.ToString ());
            Xmin = info.GetValue (prefix + 2.ToString (), typeof (int []))  as int[];
            Xmax = info.GetValue (prefix + 3.ToString (), typeof (int [])) as int[];
            }

        #endregion
		#region IBlobData Members

		/// <summary>
		/// Bounding rectangle of the blob. Null arrays are replaced by empty ones first, and a blob
		/// with no rows gives Rectangle.Empty. Width is xMax - xMin over all rows (columns 3..7
		/// give 4) and height is the row count.
		/// </summary>
		public Rectangle Envelope
            {
            get
                {
                if (Xmin == null)
                    Xmin = new int[0];
                if (Xmax == null)
                    Xmax = new int[0];
                if (Xmin.Length != Xmax.Length)
                    throw new Exception ("BlobData.Envelope_get: Array size mismatch, Xmin.Length = " + Xmin.Length + ", Xmax.Length = " + Xmax.Length + ".");

                int h = Xmin.Length;
                if (h == 0)
                    return Rectangle.Empty;
                int yMin = Ymin;
                int xMin = Xmin [0];
                int xMax = Xmax [0];
                for (int YY = 1; YY < h; YY++)
                    {
                    xMin = Math.Min (xMin, Xmin [YY]);
                    xMax = Math.Max (xMax, Xmax [YY]);
                    }
                return new Rectangle (xMin, Ymin, xMax - xMin, h);
                } // Envelope_get
            }

        public int Height
            {
            get
                {
                if (Xmin.LengthSafe () != Xmax.LengthSafe ())
                    throw new Exception ("BlobData_HorizontalConvex.Height_get: Array size mismatch, Xmin.Length = " + Xmin.LengthSafe () + ", Xmax.Length = " + Xmax.LengthSafe () + ".");
                return Xmin.LengthSafe ();
                }
            }

        /// <summary>
        /// Last occupied row, inclusive; for a blob with no rows it is Ymin - 1.
        /// </summary>
        public int Ymax
            { get { return Ymin + Height - 1; } }

        /// <summary>
        /// Sums the inclusive width of every row: spans 2..4 and 1..5 give 3 + 5 = 8 pixels.
        /// </summary>
        public int NumberOfPixels
            {
            get
                {
                if (Xmin.LengthSafe () != Xmax.LengthSafe ())
                    throw new Exception ("BlobData_HorizontalConvex.NumberOfPixels_get: Array size mismatch, Xmin.Length = " + Xmin.LengthSafe () + ", Xmax.Length = " + Xmax.LengthSafe () + ".");
                int Height = Xmin.LengthSafe ();
                if (Height == 0)
                    return 0;
                int Size = 0;
                for (int r = 0; r < Height; r++)
                    Size += Xmax [r] - Xmin [r] + 1;
                return Size;
                }
            }

        /// <summary>
        /// Pixel centroid, weighting each row by its width, placed at row Ymin + r and column Xmin
        /// + (width - 1) / 2. With Ymin 10, row 0 spanning 2..4 and row 1 spanning 0..5, the
        /// weights are 3 and 6, giving (24/9, 96/9) ≈ (2.67, 10.67).
        /// </summary>
        public PointF Center
            {
            get
                {
                if (Xmin.LengthSafe () != Xmax.LengthSafe ())
                    throw new Exception ("BlobData_HorizontalConvex.Center_get: Array size mismatch, Xmin.Length = " + Xmin.LengthSafe () + ", Xmax.Length = " + Xmax.LengthSafe () + ".");
                int Height = Xmin.LengthSafe ();
                if (Height == 0)
                    return PointF.Empty;
                float SumYG = 0, SumXG = 0, SumNumberOfPixels = 0;
                for (int r = 0; r < Height; r++)
                    {
                    float Width = Xmax [r] - Xmin [r] + 1; // relative coordinate
                    SumNumberOfPixels += Width;
                    SumYG += (Ymin + r) * Width; // line: relative origin to top left corner
                    SumXG += (Xmin [r] + 0.5f * (Width - 1)) * Width; // column relative origin to left of horizontal line
                    }
                return new PointF (SumXG / SumNumberOfPixels, SumYG / SumNumberOfPixels);
                }
            } // Center

        /// <summary>
        /// The row range is tested first so that Line - Ymin is a valid index before the inclusive
        /// column bounds are read.
        /// </summary>
        public bool Contains (Point pt)
            {
            int Line = pt.Y;
            if (Line < Ymin || Line >= Ymin + Height)
                return false;
            // int Line is within line range
            if (pt.X < Xmin[Line - Ymin] || pt.X > Xmax[Line - Ymin])
                return false;
            // pt is within bounds
            return true;
            } // Contains

        public bool IsEmpty
            {
            get
                {
                if (Xmin.LengthSafe () != Xmax.LengthSafe ())
                    throw new Exception ("BlobData_HorizontalConvex.IsEmpty_get: Array size mismatch, Xmin.Length = " + Xmin.LengthSafe () + ", Xmax.Length = " + Xmax.LengthSafe () + ".");
                return Xmin.LengthSafe () == 0; // => blobData vacío
                }
            }

        /// <summary>
        /// Traces the outline clockwise: along the top row, down the right edges row by row, back
        /// along the bottom row, then up the left edges. GraphicsPath.AddLine joins each segment to
        /// the end of the previous one, so the steps between rows become connecting segments. Needs
        /// at least one row, since Xmin[0] is read unconditionally.
        /// </summary>
        public System.Drawing.Drawing2D.GraphicsPath GraphicsPath
            {
            get
                {
                System.Drawing.Drawing2D.GraphicsPath Path = new System.Drawing.Drawing2D.GraphicsPath ();
                // calculate the perimeter
                int Height = this.Height;
                Path.AddLine (new Point (Xmin [0], Ymin), new Point (Xmax [0], Ymin));
                // Top: c' = (Xmin [0], Ymin) -> (Xmax [0], Ymin)
                for (int r = 1; r < Height; r++)
                    Path.AddLine (new Point (Xmax [r - 1], Ymin + r), new Point (Xmax [r], Ymin + r));
                // Right side: d' = (Xmax [0], Ymin) -> (Xmax [Height-1], Ymax)
                Path.AddLine (new Point (Xmax [Height - 1], Ymax), new Point (Xmin [Height - 1], Ymax));
                // Bottom: (Xmax [Height-1], Ymax) -> (Xmin [Height-1], Ymax)
                for (int r = Height - 2; r >= 0; r--)
                    Path.AddLine (new Point (Xmin [r + 1], Ymin + r), new Point (Xmin [r], Ymin + r));
                // Left side: f'=(Xmax [Height-1], Ymax) -> (Xmin [0], Ymin)
                return Path;
                } // GraphicsPath
            }

        /// <summary>
        /// Both drawing methods build a new outline path on each call.
        /// </summary>
        public void FillBlob (Graphics gr, Brush brush)
            {
            gr.FillPath (brush, GraphicsPath);
            }
        public void DrawBlob (Graphics gr, Pen pen)
            {
            gr.DrawPath (pen, GraphicsPath);
            }

        /// <summary>
        /// Uses the centroid as the point and the outline vertices as the region.
        /// </summary>
        public BitmapPointSelector BitmapPointSelector
			{
			get
				{
                return new BitmapPointSelector () { Point = Center, Region = GraphicsPath.PathPoints, PointType = BitmapPointSelector.PointTypes.FiducialGeneral };
                }
			}

		#endregion
		#region ICloneable Members

        public virtual object Clone ()
            {
            return new BlobData_HorizontalConvex (this);
            }

        #endregion
		/// <summary>
		/// Relies on Center, NumberOfPixels and Envelope, so it throws when the arrays differ in
		/// length.
		/// </summary>
		public override string ToString ()
            {
            return "Center=" + Center.ToString () + ".Size=" + NumberOfPixels.ToString () + ".Envelope=" + Envelope.ToString ();
            }
        } // class BlobData_HorizontalConvex
    }
