/*
 * Registers two equally sized 2-D point sets with a rigid transform of unit scale, rotation and
 * translation, and can also try mirror flips inside an image rectangle. Assign centres both sets
 * on their centroids and searches a trial rotation. It then pairs points greedily into Idx2ToIdx1,
 * derives the angle from cross sums of the paired points, and tests the half-turn alternative. The
 * flip-aware Assign repeats this on mirrored copies and keeps the candidate with the smallest
 * average Offset, while AssignSpecific skips the searches and uses a caller-chosen flip and half
 * turn. Results sit in private-set properties read back through CoordinateSystem2To1,
 * PointSet2Matched and the index maps, and are saved and restored through versioned keyed
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using Basics;
using Numerics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Holds the result of one registration. Every Assign and AssignSpecific overload starts from
    /// Clear, so each call replaces the previous result rather than refining it.
    /// </summary>
    public class RegistrationAffineLinear : ObjectBaseExceptionRequester, ICloneable, IRecurSerializable
    {
        #region Instance variables
        /// <summary>
        /// Written as key 0 by GetObjectData, and SetObjectData branches on the stored value. Raise
        /// it whenever keys are added or their meaning changes, and add a matching branch when
        /// reading.
        /// </summary>
        private const int ClassVersion = 4;
        /// <summary>
        /// The caller's set-1 array, held by reference exactly as passed in; Assign does not copy
        /// it.
        /// </summary>
        private PointF[] _pt1;
        private PointF[] _pt2;
        /// <summary>
        /// Centroid of set 1, which is the point where the rotation in CoordinateSystem2To1 is
        /// placed; it is PointF.Empty after Clear.
        /// </summary>
        private PointF _pt1_Average;
        /// <summary>
        /// Centroid of set 2; CoordinateSystem2To1 shifts set 2 by the negative of this point
        /// before rotating.
        /// </summary>
        private PointF _pt2_Average;
        #endregion

        #region Enums
        /// <summary>
        /// Says which point set a mirror is applied to before registering. The values are stored as
        /// int under keys 18 and 20, so they must keep their numbers; FlipSet1Set2 is the bitwise
        /// union, 3.
        /// </summary>
        public enum FlipTypes
        {
            None = 0,

            FlipSet1 = 1,

            FlipSet2 = 2,

            FlipSet1Set2 = FlipSet1 | FlipSet2,
        }
        #endregion

        #region Static methods

        /// <summary>
        /// Returns the index of the point in PointSet nearest to pt. It maximises the negative
        /// squared distance, which picks the same index as minimising distance without a square
        /// root. For pt (0,0) against (3,4) and (1,1), the scores are -25 and -2, so index 1 is
        /// returned.
        /// </summary>
        public static int IndexOfMinimum(PointF pt, PointF[] PointSet)
        {
            return PointSet.IndexOfMaximum(px => -(pt.X - px.X) * (pt.X - px.X) - (pt.Y - px.Y) * (pt.Y - px.Y));
        }

        /// <summary>
        /// Searches all pairs across the two sets for the closest pair, using the same negative
        /// squared distance. It returns both indices packed into a Point: X is the index in
        /// PointSetX and Y the index in PointSetY.
        /// </summary>
        public static Point IndexOfMinimum(PointF[] PointSetX, PointF[] PointSetY)
        {
            PointSetX.IndexOfMaximum(PointSetY, out int ix, out int iy, (px1, px2) => -(px1.X - px2.X) * (px1.X - px2.X) - (px1.Y - px2.Y) * (px1.Y - px2.Y));
            return new Point(ix, iy);
        }

        /// <summary>
        /// Builds a mirror about the vertical centre line of the rectangle: origin at x =
        /// Left+Right with a reversed x axis, so x maps to Left+Right−x and y is unchanged. With
        /// Left 0 and Right 100, x 30 becomes 70. Applying the mirror twice gives back the input,
        /// so it is its own inverse.
        /// </summary>
        public static CoordinateSystemF CoordinateSystemFlipHorizontally(RectangleF ImageRectangle)
        {
            return new CoordinateSystemF(new PointF(ImageRectangle.Left + ImageRectangle.Right, 0.0F), new PointF(-1.0F, 0.0F), new PointF(0.0F, 1.0F));
        }

        /// <summary>
        /// Vertical counterpart of the horizontal mirror: y maps to Top+Bottom−y and x is
        /// unchanged. For an image of height 50 at the origin, y 10 becomes 40.
        /// </summary>
        public static CoordinateSystemF CoordinateSystemFlipVertically(RectangleF ImageRectangle)
        {
            return new CoordinateSystemF(new PointF(0.0F, ImageRectangle.Top + ImageRectangle.Bottom), new PointF(1.0F, 0.0F), new PointF(0.0F, -1.0F));
        }
        #endregion

        #region Instance methods and properties

        #region Serialization

        /// <summary>
        /// Writes every field under keys prefix_0 to prefix_24, with key 0 holding ClassVersion and
        /// keys 1 to 9 unused. SetObjectData reads the same numbers, so a key must never be reused
        /// for a different value.
        /// </summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are built as prefix plus an underscore plus a number, so several objects can
            // share one info as long as their prefixes differ.
            prefix = prefix + "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            RecurSerializableDrawing.AddPointFArr(info, prefix + 10.ToString(), _pt1);
            RecurSerializableDrawing.AddPointFArr(info, prefix + 11.ToString(), _pt2);
            RecurSerializableDrawing.AddPointF(info, prefix + 12.ToString(), _pt1_Average);
            RecurSerializableDrawing.AddPointF(info, prefix + 13.ToString(), _pt2_Average);
            info.AddValue(prefix + 14.ToString(), RotationAngleDeg);
            info.AddValue(prefix + 15.ToString(), Idx2ToIdx1);
            info.AddValue(prefix + 16.ToString(), CoordinateSystem2To1);
            info.AddValue(prefix + 17.ToString(), CanFlipHorizontally);
            // Flip types are written as int; data older than version 3 holds a bool under this
            // key, which SetObjectData still accepts.
            info.AddValue(prefix + 18.ToString(), (int)FlipTypeHorizontally);
            info.AddValue(prefix + 19.ToString(), CanFlipVertically);
            info.AddValue(prefix + 20.ToString(), (int)FlipTypeVertically);
            info.AddValue(prefix + 21.ToString(), Offset);
            RecurSerializableDrawing.AddSizeF(info, prefix + 22.ToString(), ImageSize);
            info.AddValue(prefix + 23.ToString(), IsValid);
            info.AddValue(prefix + 24.ToString(), IsRotated180);
        }

        /// <summary>
        /// Restores the fields written by GetObjectData, branching on the stored version so that
        /// older data still loads; keys 10 to 16 are read for every version.
        /// </summary>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix = prefix + "_";
            int version = info.GetInt32(prefix + 0.ToString());
            _pt1 = RecurSerializableDrawing.GetPointFArr(info, prefix + 10.ToString());
            _pt2 = RecurSerializableDrawing.GetPointFArr(info, prefix + 11.ToString());
            _pt1_Average = RecurSerializableDrawing.GetPointF(info, prefix + 12.ToString());
            _pt2_Average = RecurSerializableDrawing.GetPointF(info, prefix + 13.ToString());
            RotationAngleDeg = info.GetSingle(prefix + 14.ToString());
            // Read through GetValue with an as-cast, so a stored value of another type comes back
            // as null.
            Idx2ToIdx1 = info.GetValue(prefix + 15.ToString(), typeof(int[])) as int[];
            CoordinateSystem2To1 = info.GetValue(prefix + 16.ToString(), typeof(CoordinateSystemF)) as CoordinateSystemF;
            // Version 0 data has no flip, offset or image-size keys; those properties then keep
            // whatever values this object already had.
            if (version >= 1)
            {
                CanFlipHorizontally = info.GetBoolean(prefix + 17.ToString());
                // From version 3 the flip type is stored as an int. Earlier data holds a bool,
                // read as FlipSet1 when true and None when false.
                if (version >= 3)
                    FlipTypeHorizontally = (FlipTypes)info.GetInt32(prefix + 18.ToString());
                else
                    FlipTypeHorizontally = info.GetBoolean(prefix + 18.ToString()) ? FlipTypes.FlipSet1 : (FlipTypes.None);
                CanFlipVertically = info.GetBoolean(prefix + 19.ToString());
                if (version >= 3)
                    FlipTypeVertically = (FlipTypes)info.GetInt32(prefix + 20.ToString());
                else
                    FlipTypeVertically = info.GetBoolean(prefix + 20.ToString()) ? FlipTypes.FlipSet1 : (FlipTypes.None);
                Offset = info.GetValue(prefix + 21.ToString(), typeof(ArrayStatistics)) as ArrayStatistics;
                ImageSize = RecurSerializableDrawing.GetSizeF(info, prefix + 22.ToString());
            }
            // Before version 2 IsValid was not saved, so it is derived here. The angle must be a
            // number, set 1 must be non-empty, set 2 and the index map must match set 1 in length,
            // and the coordinate system must be present and regular.
            if (version >= 2)
                IsValid = info.GetBoolean(prefix + 23.ToString());
            else
                IsValid = !float.IsNaN(RotationAngleDeg) && _pt1.LengthSafe() > 0 && _pt1.Length == _pt2.LengthSafe() && _pt1.Length == Idx2ToIdx1.LengthSafe() && this.CoordinateSystem2To1.IsNotNullAndRegular();
            // Data older than version 4 carries no half-turn flag and is read as not rotated.
            if (version >= 4)
                IsRotated180 = info.GetBoolean(prefix + 24.ToString());
            else
                IsRotated180 = false;
        }

        #endregion

        #region Init

        /// <summary>
        /// Pairing from set 2 to set 1: entry i is the set-1 index matched to set-2 point i. With
        /// indexing, each set-1 index is taken at most once, so the array is a permutation. Without
        /// indexing it is the identity 0..n−1, and after Clear it is null.
        /// </summary>
        public int[] Idx2ToIdx1
        {
            get;
            private set;
        }

        /// <summary>
        /// Inverse permutation, rebuilt on each read and quadratic in the point count. For each
        /// set-1 index ix it finds the position of ix in Idx2ToIdx1. For example, [2,0,1] yields
        /// [1,2,0], since 0 sits at position 1, 1 at position 2 and 2 at position 0.
        /// </summary>
        public int[] Idx1ToIdx2
        {
            get
            {
                if (Idx2ToIdx1 == null)
                    return null;
                return new int[Idx2ToIdx1.Length].Assign(ix => Idx2ToIdx1.IndexOf(ix));
            }
        }

        /// <summary>
        /// Maps set-2 coordinates into the frame of set 1 via ToOrg. When a flip won, this
        /// transform already folds in the mirror, so it applies to the original, unflipped set 2.
        /// </summary>
        public CoordinateSystemF CoordinateSystem2To1
        {
            get;
            private set;
        }
        /// <summary>
        /// Inverse direction, computed from CoordinateSystem2To1 on each read; null when no
        /// registration is held.
        /// </summary>
        public CoordinateSystemF CoordinateSystem1To2
        {
            get
            {
                if (CoordinateSystem2To1 == null)
                    return null;
                return CoordinateSystem2To1.Inverse;
            }
        }
        /// <summary>
        /// Angle in degrees, taken from the arcsine of an absolute sine, so Assign leaves it
        /// between 0 and 90. AssignSpecific adds 180 when asked for a half turn, while Assign only
        /// sets IsRotated180. NaN after Clear.
        /// </summary>
        public float RotationAngleDeg
        {
            get;
            private set;
        }
        /// <summary>
        /// Set by the flip-aware Assign and AssignSpecific. Clear leaves it unchanged, just as it
        /// leaves the flip types, Offset and ImageSize.
        /// </summary>
        public bool CanFlipHorizontally
        {
            get;
            private set;
        }
        /// <summary>
        /// Records which set was mirrored horizontally in the stored result. After a successful
        /// flip-aware Assign or AssignSpecific, at most one of this and FlipTypeVertically is other
        /// than None.
        /// </summary>
        public FlipTypes FlipTypeHorizontally
        {
            get;
            private set;
        }
        public bool CanFlipVertically
        {
            get;
            private set;
        }
        public FlipTypes FlipTypeVertically
        {
            get;
            private set;
        }
        /// <summary>
        /// Statistics of the residuals of the chosen fit. Each value is the squared distance
        /// between a matched set-2 point and its set-1 point, divided by the largest set-1 distance
        /// from its centroid. The average Ave is the score compared between candidates.
        /// </summary>
        public ArrayStatistics Offset
        {
            get;
            private set;
        }
        /// <summary>
        /// Size of the image whose rectangle defines the mirror lines used for flips.
        /// </summary>
        public SizeF ImageSize
        {
            get;
            private set;
        }
        /// <summary>
        /// True once an Assign or AssignSpecific overload has completed; false after Clear or a
        /// rejected input.
        /// </summary>
        public bool IsValid
        {
            get;
            private set;
        }

        /// <summary>
        /// True when a half turn was added to the rotation. Assign chooses it by comparing
        /// residuals, while AssignSpecific takes the caller's Rotate180.
        /// </summary>
        public bool IsRotated180
        {
            get;
            private set;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves an empty, invalid registration, to be filled later by Assign or SetObjectData.
        /// </summary>
        public RegistrationAffineLinear()
        {
            Clear();
        }

        /// <summary>
        /// Registers immediately, with greedy indexing and no flips.
        /// </summary>
        public RegistrationAffineLinear(PointF[] PointSet1, PointF[] PointSet2)
        {
            Assign(PointSet1, PointSet2);
        }

        public RegistrationAffineLinear(PointF[] PointSet1, PointF[] PointSet2, bool PerformIndexing)
        {
            Assign(PointSet1, PointSet2, PerformIndexing);
        }

        public RegistrationAffineLinear(PointF[] PointSet1, PointF[] PointSet2, SizeF ImageSize, bool CanFlipHorizontally, bool CanFlipVertically)
        {
            Assign(PointSet1, PointSet2, ImageSize, CanFlipHorizontally, CanFlipVertically);
        }

        public RegistrationAffineLinear(PointF[] PointSet1, PointF[] PointSet2, SizeF ImageSize, bool CanFlipHorizontally, bool CanFlipVertically, bool PerformIndexing)
        {
            Assign(PointSet1, PointSet2, ImageSize, CanFlipHorizontally, CanFlipVertically, PerformIndexing);
        }

        /// <summary>
        /// Copy constructor; see CopyFrom for which data ends up shared.
        /// </summary>
        public RegistrationAffineLinear(RegistrationAffineLinear From)
        {
            CopyFrom(From);
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Returns a new instance built by CopyFrom, so arrays and reference-typed results are
        /// shared with this one.
        /// </summary>
        public object Clone()
        {
            return new RegistrationAffineLinear(this);
        }

        #endregion

        /// <summary>
        /// Copies every field and property by assignment. Arrays, CoordinateSystem2To1 and Offset
        /// are reference types, so both objects then refer to the same instances, and changing an
        /// element of a shared array shows in both.
        /// </summary>
        public void CopyFrom(RegistrationAffineLinear From)
        {
            _pt1 = From._pt1;
            _pt2 = From._pt2;
            _pt1_Average = From._pt1_Average;
            _pt2_Average = From._pt2_Average;
            RotationAngleDeg = From.RotationAngleDeg;
            Idx2ToIdx1 = From.Idx2ToIdx1;
            CoordinateSystem2To1 = From.CoordinateSystem2To1;
            IsValid = From.IsValid;
            Offset = From.Offset;
            ImageSize = From.ImageSize;
            CanFlipHorizontally = From.CanFlipHorizontally;
            FlipTypeHorizontally = From.FlipTypeHorizontally;
            CanFlipVertically = From.CanFlipVertically;
            FlipTypeVertically = From.FlipTypeVertically;
            IsRotated180 = From.IsRotated180;
        }

        /// <summary>
        /// Core registration without flips, run in this order: centre both sets and search a trial
        /// rotation that brings a rotated set-2 point close to set 1. Then pair points greedily in
        /// Idx2ToIdx1, derive the angle from cross sums of the pairs and build
        /// CoordinateSystem2To1. Finally keep whichever of that angle and its half turn leaves the
        /// smaller average residual.
        /// </summary>
        public void Assign(PointF[] PointSet1, PointF[] PointSet2, bool PerformIndexing)
        {
            int NPoints;
            PointPolarF[] ppPointSet1, ppPointSet2;
            // Clear runs first, so a rejected input returns with IsValid false and with the point
            // sets, index map and coordinate system null.
            Clear();
            // Null and empty arrays both count as length 0 through LengthSafe, and are reported
            // through ExceptionRequest before any averaging divides by the count.
            if (PointSet1.LengthSafe() == 0 || PointSet2.LengthSafe() == 0)
            {
                ExceptionRequest(this.GetType().Name + ".Assign: Invalid data length, pt1.Length = " + PointSet1.LengthSafe().ToString() + ", pt2.Length = " + PointSet2.LengthSafe().ToString() + ".");
                return;
            }
            if (PointSet1.Length != PointSet2.Length)
            {
                ExceptionRequest(this.GetType().Name + ".Assign: Array size mismatch, pt1.Length = " + PointSet1.Length.ToString() + ", pt2.Length = " + PointSet2.Length.ToString() + ".");
                return;
            }
            NPoints = PointSet1.Length;
            _pt1 = PointSet1;
            _pt2 = PointSet2;
            ppPointSet1 = new PointPolarF[NPoints];
            ppPointSet2 = new PointPolarF[NPoints];
            #region Calculating centers, PointSetiCentered, and RMaxi
            float sumPt1X, sumPt1Y, sumPt2X, sumPt2Y;
            sumPt1X = sumPt1Y = sumPt2X = sumPt2Y = 0.0F;
            // Computes the centroid of each set; the count is at least 1 here, so the divisions
            // are defined.
            for (int iPoint = 0; iPoint < NPoints; iPoint++)
            {
                sumPt1X += PointSet1[iPoint].X;
                sumPt1Y += PointSet1[iPoint].Y;
                sumPt2X += PointSet2[iPoint].X;
                sumPt2Y += PointSet2[iPoint].Y;
            }
            _pt1_Average = new PointF(sumPt1X / NPoints, sumPt1Y / NPoints);
            _pt2_Average = new PointF(sumPt2X / NPoints, sumPt2Y / NPoints);
            PointF[] PointSet1Centered = new PointF[NPoints];
            PointF[] PointSet2Centered = new PointF[NPoints];
            float PointSet1CenteredRmax = 0.0F;
            float PointSet2CenteredRmax = 0.0F;
            // Moves both sets to the origin, keeping polar forms for the angle search and the
            // largest radius of each set. PointSet1CenteredRmax later scales the residuals.
            for (int iPoint = 0; iPoint < NPoints; iPoint++)
            {
                PointSet1Centered[iPoint] = PointSet1[iPoint].Subtract(_pt1_Average);
                PointSet2Centered[iPoint] = PointSet2[iPoint].Subtract(_pt2_Average);
                ppPointSet1[iPoint] = PointSet1Centered[iPoint].ToPointPolarF();
                ppPointSet2[iPoint] = PointSet2Centered[iPoint].ToPointPolarF();
                PointSet1CenteredRmax = Math.Max(PointSet1CenteredRmax, ppPointSet1[iPoint].R);
                PointSet2CenteredRmax = Math.Max(PointSet2CenteredRmax, ppPointSet2[iPoint].R);
            }
            #endregion
            #region Finding AlphaDeg
            // Candidate rotations: for each set-1 point, the angle that turns the direction of
            // set-2 point 0 onto that point's direction. With set-2 point 0 at 30 degrees and a
            // set-1 point at 100 degrees, the candidate is 70 degrees; n points give n candidates.
            float AlphaDeg_pt2_0 = ppPointSet2.LengthSafe() > 0 ? ppPointSet2[0].AlphaDeg : 0.0F;
            float[] AlphaDeg = ppPointSet1.Convert(ppx => ppx.AlphaDeg - AlphaDeg_pt2_0);
            double[] RmaxAfter = new double[AlphaDeg.Length];
            PointF[] PointSet1Rotated = new PointF[NPoints];
            int[] IdxMinDist = new int[NPoints];
            // For each candidate, every set-2 point is rotated and its distance to the nearest
            // set-1 point is found. The smallest of those distances becomes that candidate's score
            // in RmaxAfter.
            for (int iAlpha = 0; iAlpha < AlphaDeg.Length; iAlpha++)
            {
                PointSet1Rotated = ppPointSet2.Convert(ppx => ppx.Rotate(AlphaDeg[iAlpha]).PointF);
                // The maximum of the negative squared distances is the negative of the minimum
                // squared distance, so negating it and taking the root gives the nearest-neighbour
                // distance.
                double[] Rmax = PointSet1Rotated.Convert(px => Math.Sqrt(-PointSet1Centered.MaximumValue(px0 => -(px.X - px0.X) * (px.X - px0.X) - (px.Y - px0.Y) * (px.Y - px0.Y))));
                IdxMinDist[iAlpha] = Rmax.IndexOfMin(0, Rmax.Length - 1);
                RmaxAfter[iAlpha] = Rmax[IdxMinDist[iAlpha]];
            }
            // The candidate with the lowest score wins, and set 2 is rotated by it once more
            // because the loop variable holds only the last candidate.
            int iAlphaMin = RmaxAfter.IndexOfMin(0, RmaxAfter.Length - 1);
            PointSet1Rotated = ppPointSet2.Convert(ppx => ppx.Rotate(AlphaDeg[iAlphaMin]).PointF);
            #endregion
            #region Calculating Idx2ToIdx1
            List<int> Idx;
            List<PointF> PointSet1RotatedList;
            int MinimumIndex;
            // Greedy matching in set-2 order: each rotated set-2 point takes the nearest set-1
            // point not yet used, which is then removed from both lists. Idx keeps the original
            // set-1 indices aligned with the shrinking list, so removal positions translate back
            // to original indices. Earlier points win conflicts, so the pairing depends on point
            // order.
            if (PerformIndexing)
            {
                Idx2ToIdx1 = new int[NPoints];
                Idx = new List<int>(new int[_pt1.Length].Assign(ix => ix));
                // Holds the centred set-1 points, not rotated ones; the rotated set-2 points are
                // compared against them.
                PointSet1RotatedList = new List<PointF>(PointSet1Centered);
                for (int iPoint = 0; iPoint < PointSet1Rotated.Length; iPoint++)
                {
                    MinimumIndex = IndexOfMinimum(PointSet1Rotated[iPoint], PointSet1RotatedList.ToArray());
                    Idx2ToIdx1[iPoint] = Idx[MinimumIndex];
                    PointSet1RotatedList.RemoveAt(MinimumIndex);
                    Idx.RemoveAt(MinimumIndex);
                }
            }
            else // No indexing
            {
                // Identity pairing: set-2 point i is taken to match set-1 point i, so the inputs
                // must already be in corresponding order.
                Idx2ToIdx1 = new int[NPoints].Assign(ix => ix);
            }
            #endregion

            // The correct rotation angle that makes the two data sets as similar as possible is found now.

            double cov12xx = 0.0, cov12xy = 0.0, cov12yx = 0.0, cov12yy = 0.0;
            // Cross sums of paired centred coordinates, set-1 component first and set-2 second.
            // The rotation that best turns the paired set 2 onto set 1 satisfies tan θ = (yx −
            // xy)/(xx + yy), which the next lines turn into an angle.
            for (int iPoint = 0; iPoint < NPoints; iPoint++)
            {
                cov12xx = cov12xx + PointSet1Centered[Idx2ToIdx1[iPoint]].X * PointSet2Centered[iPoint].X;
                cov12xy = cov12xy + PointSet1Centered[Idx2ToIdx1[iPoint]].X * PointSet2Centered[iPoint].Y;
                cov12yx = cov12yx + PointSet1Centered[Idx2ToIdx1[iPoint]].Y * PointSet2Centered[iPoint].X;
                cov12yy = cov12yy + PointSet1Centered[Idx2ToIdx1[iPoint]].Y * PointSet2Centered[iPoint].Y;
            }

            // Computes the sine of that angle without its sign: |yx−xy| / sqrt((yx−xy)² +
            // (xx+yy)²). With xx+yy = 3 and yx−xy = 4 this is 0.8, giving about 53.13 degrees. If
            // both sums are 0, for example when every point of a set sits at its centroid, the
            // result is 0/0 and the angle becomes NaN.
            double sinTetAbs = Math.Sqrt((cov12yx - cov12xy) * (cov12yx - cov12xy) / ((cov12yx - cov12xy) * (cov12yx - cov12xy) + (cov12xx + cov12yy) * (cov12xx + cov12yy)));
            // Asin returns 0 to π/2, so the sign and quadrant are not recovered here; only the
            // half-turn alternative is tested below.
            double AngleRad = Math.Asin(sinTetAbs);
            RotationAngleDeg = ((float)(AngleRad * 180.0 / Math.PI));
            // Combines a shift by the negated set-2 centroid with a unit-scale rotation by
            // −RotationAngleDeg placed at the set-1 centroid. ToOrg therefore carries set 2,
            // turned about its centroid, onto the centroid of set 1.
            CoordinateSystem2To1 = new CoordinateSystemF(new PointF(1.0F, 1.0F), -RotationAngleDeg, _pt1_Average).Composite(new CoordinateSystemF() { Vector0 = _pt2_Average.Negative() });

            PointF[] pt1_NoFlip;
            // Maps set 2 into set 1's frame and reorders it through Idx2ToIdx1, so element ix
            // lines up with _pt1[ix] for the residuals.
            pt1_NoFlip = CoordinateSystem2To1.ToOrg(_pt2).SortFromIndexRevers(Idx2ToIdx1);
            // Each residual is a squared distance divided by the largest set-1 radius: an error of
            // (3,4) with radius 10 gives 25/10 = 2.5. A radius of 0 makes these values infinite or
            // NaN.
            ArrayStatistics offset_NoFlip = new ArrayStatistics(new double[NPoints].Assign(ix => pt1_NoFlip[ix].Subtract(_pt1[ix]).NormSqr() / PointSet1CenteredRmax));

            // Builds the same transform with a half turn added. RotationAngleDeg stays at the
            // arcsine value, and only IsRotated180 records the switch.
            CoordinateSystemF coordinateSystem2To1_d180 = new CoordinateSystemF(new PointF(1.0F, 1.0F), 180.0F - RotationAngleDeg, _pt1_Average).Composite(new CoordinateSystemF() { Vector0 = _pt2_Average.Negative() });
            PointF[] pt1_NoFlip_180 = coordinateSystem2To1_d180.ToOrg(_pt2).SortFromIndexRevers(Idx2ToIdx1);
            ArrayStatistics offset_NoFlip_180 = new ArrayStatistics(new double[NPoints].Assign(ix => pt1_NoFlip_180[ix].Subtract(_pt1[ix]).NormSqr() / PointSet1CenteredRmax));
            // The half turn must give a strictly smaller average to win, so on a tie the transform
            // without it stays.
            if (offset_NoFlip_180.Ave < offset_NoFlip.Ave)
            {
                CoordinateSystem2To1 = coordinateSystem2To1_d180;
                offset_NoFlip = offset_NoFlip_180;
                IsRotated180 = true;
            }

            // The flip types are reset here because Clear does not touch them; the flip-aware
            // Assign may overwrite them afterwards.
            Offset = offset_NoFlip;
            FlipTypeHorizontally = FlipTypes.None;
            FlipTypeVertically = FlipTypes.None;
            IsValid = true;
        }

        /// <summary>
        /// Runs the plain registration, then, if allowed, tries mirrored copies in this order: set
        /// 1 only, set 2 only, then both, first horizontally and then vertically. Each trial is a
        /// fresh registration with the same indexing choice. It replaces the current result only
        /// when its absolute average offset is strictly smaller, so each later trial must beat
        /// every earlier winner.
        /// </summary>
        public void Assign(PointF[] PointSet1, PointF[] PointSet2, SizeF ImageSize, bool CanFlipHorizontally, bool CanFlipVertically, bool PerformIndexing)
        {
            Assign(PointSet1, PointSet2, PerformIndexing);
            this.ImageSize = ImageSize;
            // After a successful base Assign both flip types are None, so these expressions reduce
            // to the arguments.
            this.CanFlipHorizontally = CanFlipHorizontally || FlipTypeHorizontally != FlipTypes.None;
            this.CanFlipVertically = CanFlipVertically || FlipTypeVertically != FlipTypes.None;

            // This test and the vertical one read the parameter, which hides the property of the
            // same name; the same holds for ImageSize in the rectangle calls.
            if (CanFlipHorizontally)
            {
                CoordinateSystemF FlipCoordinateSystem = CoordinateSystemFlipHorizontally(ImageSize.ToRectangleF());
                RegistrationAffineLinear Registration;

                // Set 1 mirrored: the child maps set 2 into the mirrored frame, and composing with
                // the mirror brings it back into set 1's own frame.
                Registration = new RegistrationAffineLinear(FlipCoordinateSystem.ToOrg(PointSet1), PointSet2, PerformIndexing);
                if (Math.Abs(Registration.Offset.Ave) < Math.Abs(Offset.Ave))
                {
                    CoordinateSystem2To1 = FlipCoordinateSystem.Composite(Registration.CoordinateSystem2To1);
                    Idx2ToIdx1 = Registration.Idx2ToIdx1;
                    Offset = Registration.Offset;
                    RotationAngleDeg = Registration.RotationAngleDeg;
                    IsRotated180 = Registration.IsRotated180;
                    // A vertical winner below sets this back to None, so only the flip of the last
                    // winning trial is kept.
                    FlipTypeHorizontally = FlipTypes.FlipSet1;
                    FlipTypeVertically = FlipTypes.None;
                }

                // Set 2 mirrored: the child works on mirrored set-2 points, and composing its
                // transform with the mirror's inverse keeps the result usable on the unflipped set
                // 2.
                Registration = new RegistrationAffineLinear(PointSet1, FlipCoordinateSystem.ToOrg(PointSet2), PerformIndexing);
                if (Math.Abs(Registration.Offset.Ave) < Math.Abs(Offset.Ave))
                {
                    CoordinateSystem2To1 = Registration.CoordinateSystem2To1.Composite(FlipCoordinateSystem.Inverse);
                    Idx2ToIdx1 = Registration.Idx2ToIdx1;
                    Offset = Registration.Offset;
                    RotationAngleDeg = Registration.RotationAngleDeg;
                    IsRotated180 = Registration.IsRotated180;
                    FlipTypeHorizontally = FlipTypes.FlipSet2;
                    FlipTypeVertically = FlipTypes.None;
                }

                // Both sets mirrored: the mirror is wrapped around the child's transform on both
                // sides.
                Registration = new RegistrationAffineLinear(FlipCoordinateSystem.ToOrg(PointSet1), FlipCoordinateSystem.ToOrg(PointSet2), PerformIndexing);
                if (Math.Abs(Registration.Offset.Ave) < Math.Abs(Offset.Ave))
                {
                    CoordinateSystem2To1 = FlipCoordinateSystem.Composite(Registration.CoordinateSystem2To1.Composite(FlipCoordinateSystem.Inverse));
                    Idx2ToIdx1 = Registration.Idx2ToIdx1;
                    Offset = Registration.Offset;
                    RotationAngleDeg = Registration.RotationAngleDeg;
                    IsRotated180 = Registration.IsRotated180;
                    FlipTypeHorizontally = FlipTypes.FlipSet1Set2;
                    FlipTypeVertically = FlipTypes.None;
                }
            }

            if (CanFlipVertically)
            {
                CoordinateSystemF FlipCoordinateSystem = CoordinateSystemFlipVertically(ImageSize.ToRectangleF());
                RegistrationAffineLinear Registration;

                Registration = new RegistrationAffineLinear(FlipCoordinateSystem.ToOrg(PointSet1), PointSet2, PerformIndexing);
                if (Math.Abs(Registration.Offset.Ave) < Math.Abs(Offset.Ave))
                {
                    // Uses the mirror's inverse where the horizontal case uses the mirror itself;
                    // a mirror equals its own inverse, so both forms give the same map.
                    CoordinateSystem2To1 = FlipCoordinateSystem.Inverse.Composite(Registration.CoordinateSystem2To1);
                    Idx2ToIdx1 = Registration.Idx2ToIdx1;
                    Offset = Registration.Offset;
                    RotationAngleDeg = Registration.RotationAngleDeg;
                    IsRotated180 = Registration.IsRotated180;
                    FlipTypeHorizontally = FlipTypes.None;
                    FlipTypeVertically = FlipTypes.FlipSet1;
                }

                Registration = new RegistrationAffineLinear(PointSet1, FlipCoordinateSystem.ToOrg(PointSet2), PerformIndexing);
                if (Math.Abs(Registration.Offset.Ave) < Math.Abs(Offset.Ave))
                {
                    CoordinateSystem2To1 = Registration.CoordinateSystem2To1.Composite(FlipCoordinateSystem.Inverse);
                    Idx2ToIdx1 = Registration.Idx2ToIdx1;
                    Offset = Registration.Offset;
                    RotationAngleDeg = Registration.RotationAngleDeg;
                    IsRotated180 = Registration.IsRotated180;
                    FlipTypeHorizontally = FlipTypes.None;
                    FlipTypeVertically = FlipTypes.FlipSet2;
                }

                Registration = new RegistrationAffineLinear(FlipCoordinateSystem.ToOrg(PointSet1), FlipCoordinateSystem.ToOrg(PointSet2), PerformIndexing);
                if (Math.Abs(Registration.Offset.Ave) < Math.Abs(Offset.Ave))
                {
                    CoordinateSystem2To1 = FlipCoordinateSystem.Composite(Registration.CoordinateSystem2To1.Composite(FlipCoordinateSystem.Inverse));
                    Idx2ToIdx1 = Registration.Idx2ToIdx1;
                    Offset = Registration.Offset;
                    RotationAngleDeg = Registration.RotationAngleDeg;
                    IsRotated180 = Registration.IsRotated180;
                    FlipTypeHorizontally = FlipTypes.None;
                    FlipTypeVertically = FlipTypes.FlipSet1Set2;
                }
            }
        }

        /// <summary>
        /// If the registration type is assigned specifically, we don't iterate over flipping and rotation combinations to find the best registration result.
        /// </summary>
        public void AssignSpecific(PointF[] PointSet1, PointF[] PointSet2, bool PerformIndexing, bool Rotate180)
        {
            // Same pipeline as the plain Assign, except that the angle search runs only when
            // indexing, no half-turn comparison is made, and Rotate180 is applied directly.
            int NPoints;
            PointPolarF[] ppPointSet1, ppPointSet2;
            Clear();
            if (PointSet1.LengthSafe() == 0 || PointSet2.LengthSafe() == 0)
            {
                ExceptionRequest(this.GetType().Name + ".AssignSpecific: Invalid data length, pt1.Length = " + PointSet1.LengthSafe().ToString() + ", pt2.Length = " + PointSet2.LengthSafe().ToString() + ".");
                return;
            }
            if (PointSet1.Length != PointSet2.Length)
            {
                ExceptionRequest(this.GetType().Name + ".AssignSpecific: Array size mismatch, pt1.Length = " + PointSet1.Length.ToString() + ", pt2.Length = " + PointSet2.Length.ToString() + ".");
                return;
            }
            // This overload has no flip parameters, so the check reads the FlipType properties,
            // which Clear leaves as they were. On a fresh child created by the seven-argument
            // overload both are None.
            if (FlipTypeHorizontally != FlipTypes.None && FlipTypeVertically != FlipTypes.None)
            {
                ExceptionRequest(this.GetType().Name + ".AssignSpecific: FlipTypeHorizontally = '" + FlipTypeHorizontally.ToString() + "' and FlipTypeVertically = '" + FlipTypeVertically.ToString() + "' cannot be both be different from FlipTypes.None.");
                return;
            }
            NPoints = PointSet1.Length;
            _pt1 = PointSet1;
            _pt2 = PointSet2;
            ppPointSet1 = new PointPolarF[NPoints];
            ppPointSet2 = new PointPolarF[NPoints];
            #region Calculating centers, PointSetiCentered, and RMaxi
            float sumPt1X, sumPt1Y, sumPt2X, sumPt2Y;
            sumPt1X = sumPt1Y = sumPt2X = sumPt2Y = 0.0F;
            for (int iPoint = 0; iPoint < NPoints; iPoint++)
            {
                sumPt1X += PointSet1[iPoint].X;
                sumPt1Y += PointSet1[iPoint].Y;
                sumPt2X += PointSet2[iPoint].X;
                sumPt2Y += PointSet2[iPoint].Y;
            }
            _pt1_Average = new PointF(sumPt1X / NPoints, sumPt1Y / NPoints);
            _pt2_Average = new PointF(sumPt2X / NPoints, sumPt2Y / NPoints);
            PointF[] PointSet1Centered = new PointF[NPoints];
            PointF[] PointSet2Centered = new PointF[NPoints];
            float PointSet1CenteredRmax = 0.0F, PointSet2CenteredRmax = 0.0F;
            for (int iPoint = 0; iPoint < NPoints; iPoint++)
            {
                PointSet1Centered[iPoint] = PointSet1[iPoint].Subtract(_pt1_Average);
                PointSet2Centered[iPoint] = PointSet2[iPoint].Subtract(_pt2_Average);
                ppPointSet1[iPoint] = PointSet1Centered[iPoint].ToPointPolarF();
                ppPointSet2[iPoint] = PointSet2Centered[iPoint].ToPointPolarF();
                PointSet1CenteredRmax = Math.Max(PointSet1CenteredRmax, ppPointSet1[iPoint].R);
                PointSet2CenteredRmax = Math.Max(PointSet2CenteredRmax, ppPointSet2[iPoint].R);
            }
            #endregion
            #region Calculating Idx2ToIdx1
            // The trial rotation only guides the greedy pairing, so without indexing it is not
            // computed.
            if (PerformIndexing)
            {
                #region Alpha and AlphaShifting calculations
                float AlphaDeg_pt2_0 = ppPointSet2.LengthSafe() > 0 ? ppPointSet2[0].AlphaDeg : 0.0F;
                float[] AlphaDeg = ppPointSet1.Convert(ppx => ppx.AlphaDeg - AlphaDeg_pt2_0);
                double[] RmaxAfter = new double[AlphaDeg.Length];
                PointF[] PointSet1Rotated = new PointF[NPoints];
                int[] IdxMinDist = new int[NPoints];
                for (int iAlpha = 0; iAlpha < AlphaDeg.Length; iAlpha++)
                {
                    PointSet1Rotated = ppPointSet2.Convert(ppx => ppx.Rotate(AlphaDeg[iAlpha]).PointF);
                    double[] Rmax = PointSet1Rotated.Convert(px => Math.Sqrt(-PointSet1Centered.MaximumValue(px0 => -(px.X - px0.X) * (px.X - px0.X) - (px.Y - px0.Y) * (px.Y - px0.Y))));
                    IdxMinDist[iAlpha] = Rmax.IndexOfMin(0, Rmax.Length - 1);
                    RmaxAfter[iAlpha] = Rmax[IdxMinDist[iAlpha]];
                }
                int iAlphaMin = RmaxAfter.IndexOfMin(0, RmaxAfter.Length - 1);
                PointSet1Rotated = ppPointSet2.Convert(ppx => ppx.Rotate(AlphaDeg[iAlphaMin]).PointF);
                #endregion
                Idx2ToIdx1 = new int[NPoints];
                var Idx = new List<int>(new int[_pt1.Length].Assign(ix => ix));
                var PointSet1RotatedList = new List<PointF>(PointSet1Centered);
                for (int iPoint = 0; iPoint < PointSet1Rotated.Length; iPoint++)
                {
                    int MinimumIndex = IndexOfMinimum(PointSet1Rotated[iPoint], PointSet1RotatedList.ToArray());
                    Idx2ToIdx1[iPoint] = Idx[MinimumIndex];
                    PointSet1RotatedList.RemoveAt(MinimumIndex);
                    Idx.RemoveAt(MinimumIndex);
                }
            }
            else // No indexing
            {
                Idx2ToIdx1 = new int[NPoints].Assign(ix => ix);
            }
            #endregion
            // The correct rotation angle that makes the two data sets as similar as possible is found now.

            double cov12xx = 0.0, cov12xy = 0.0, cov12yx = 0.0, cov12yy = 0.0;
            for (int iPoint = 0; iPoint < NPoints; iPoint++)
            {
                cov12xx = cov12xx + PointSet1Centered[Idx2ToIdx1[iPoint]].X * PointSet2Centered[iPoint].X;
                cov12xy = cov12xy + PointSet1Centered[Idx2ToIdx1[iPoint]].X * PointSet2Centered[iPoint].Y;
                cov12yx = cov12yx + PointSet1Centered[Idx2ToIdx1[iPoint]].Y * PointSet2Centered[iPoint].X;
                cov12yy = cov12yy + PointSet1Centered[Idx2ToIdx1[iPoint]].Y * PointSet2Centered[iPoint].Y;
            }

            double sinTetAbs = Math.Sqrt((cov12yx - cov12xy) * (cov12yx - cov12xy) / ((cov12yx - cov12xy) * (cov12yx - cov12xy) + (cov12xx + cov12yy) * (cov12xx + cov12yy)));
            double AngleRad = Math.Asin(sinTetAbs);
            // Unlike Assign, the half turn is added to RotationAngleDeg here, so a half-turn
            // result reads as 180 to 270 degrees.
            RotationAngleDeg = ((float)(AngleRad * 180.0 / Math.PI + (Rotate180 ? 180.0 : 0.0)));
            // Built from the already-shifted angle, so with Rotate180 this gives the same map as
            // the half-turn transform that Assign builds from 180 − angle.
            CoordinateSystem2To1 = new CoordinateSystemF(new PointF(1.0F, 1.0F), -RotationAngleDeg, _pt1_Average).Composite(new CoordinateSystemF() { Vector0 = _pt2_Average.Negative() });

            PointF[] pt1_NoFlip;
            pt1_NoFlip = CoordinateSystem2To1.ToOrg(_pt2).SortFromIndexRevers(Idx2ToIdx1);
            ArrayStatistics offset_NoFlip = new ArrayStatistics(new double[NPoints].Assign(ix => pt1_NoFlip[ix].Subtract(_pt1[ix]).NormSqr() / PointSet1CenteredRmax));

            // Offset is computed for reporting only; no candidates are compared here.
            Offset = offset_NoFlip;
            FlipTypeHorizontally = FlipTypes.None;
            FlipTypeVertically = FlipTypes.None;
            IsValid = true;
            IsRotated180 = Rotate180;
        }

        /// <summary>
        /// Registers with a caller-chosen flip and half turn instead of searching. A horizontal
        /// flip type is handled first and returns; otherwise the vertical one is handled. If both
        /// are None, it falls through to the four-argument overload, which clears and recomputes
        /// the unflipped fit.
        /// </summary>
        public void AssignSpecific(PointF[] PointSet1, PointF[] PointSet2, SizeF ImageSize, FlipTypes FlipTypeHorizontally, FlipTypes FlipTypeVertically, bool PerformIndexing, bool Rotate180)
        {
            Clear();
            if (PointSet1.LengthSafe() == 0 || PointSet2.LengthSafe() == 0)
            {
                ExceptionRequest(this.GetType().Name + ".AssignSpecific: Invalid data length, pt1.Length = " + PointSet1.LengthSafe().ToString() + ", pt2.Length = " + PointSet2.LengthSafe().ToString() + ".");
                return;
            }
            if (PointSet1.Length != PointSet2.Length)
            {
                ExceptionRequest(this.GetType().Name + ".AssignSpecific: Array size mismatch, pt1.Length = " + PointSet1.Length.ToString() + ", pt2.Length = " + PointSet2.Length.ToString() + ".");
                return;
            }
            // Only one axis may be mirrored, matching the results the flip-aware Assign can
            // produce.
            if (FlipTypeHorizontally != FlipTypes.None && FlipTypeVertically != FlipTypes.None)
            {
                ExceptionRequest(this.GetType().Name + ".AssignSpecific: FlipTypeHorizontally = '" + FlipTypeHorizontally.ToString() + "' and FlipTypeVertically = '" + FlipTypeVertically.ToString() + "' cannot be both be different from FlipTypes.None.");
                return;
            }

            _pt1 = PointSet1;
            _pt2 = PointSet2;
            this.ImageSize = ImageSize;
            // No parameter has this name, so this reads the property, which Clear leaves as it
            // was. The flag turns true when the matching flip type is requested and otherwise
            // keeps its earlier value.
            CanFlipHorizontally = CanFlipHorizontally || FlipTypeHorizontally != FlipTypes.None;
            CanFlipVertically = CanFlipVertically || FlipTypeVertically != FlipTypes.None;
            IsRotated180 = Rotate180;

            int NPoints = PointSet1.Length;

            // In the flipped branches the centroids stay at the PointF.Empty set by Clear, since
            // only the child registration computes them. IsValid and the results are copied from
            // that child.
            switch (FlipTypeHorizontally)
            {
                case FlipTypes.FlipSet1:
                    CoordinateSystemF FlipCoordinateSystem = CoordinateSystemFlipHorizontally(ImageSize.ToRectangleF());
                    RegistrationAffineLinear Registration = new RegistrationAffineLinear();

                    // The child is a fresh instance, so its flip properties are None and its own
                    // flip check passes.
                    Registration.AssignSpecific(FlipCoordinateSystem.ToOrg(PointSet1), PointSet2, PerformIndexing, Rotate180);
                    CoordinateSystem2To1 = FlipCoordinateSystem.Composite(Registration.CoordinateSystem2To1);
                    Idx2ToIdx1 = Registration.Idx2ToIdx1;
                    Offset = Registration.Offset;
                    RotationAngleDeg = Registration.RotationAngleDeg;
                    this.FlipTypeHorizontally = FlipTypes.FlipSet1;
                    this.FlipTypeVertically = FlipTypes.None;
                    IsValid = Registration.IsValid;
                    return;
                case FlipTypes.FlipSet2:
                    FlipCoordinateSystem = CoordinateSystemFlipHorizontally(ImageSize.ToRectangleF());
                    Registration = new RegistrationAffineLinear();
                    Registration.AssignSpecific(PointSet1, FlipCoordinateSystem.ToOrg(PointSet2), PerformIndexing, Rotate180);
                    CoordinateSystem2To1 = Registration.CoordinateSystem2To1.Composite(FlipCoordinateSystem.Inverse);
                    Idx2ToIdx1 = Registration.Idx2ToIdx1;
                    Offset = Registration.Offset;
                    RotationAngleDeg = Registration.RotationAngleDeg;
                    this.FlipTypeHorizontally = FlipTypes.FlipSet2;
                    this.FlipTypeVertically = FlipTypes.None;
                    IsValid = Registration.IsValid;
                    return;
                case FlipTypes.FlipSet1Set2:
                    FlipCoordinateSystem = CoordinateSystemFlipHorizontally(ImageSize.ToRectangleF());
                    Registration = new RegistrationAffineLinear();
                    Registration.AssignSpecific(FlipCoordinateSystem.ToOrg(PointSet1), FlipCoordinateSystem.ToOrg(PointSet2), PerformIndexing, Rotate180);
                    CoordinateSystem2To1 = FlipCoordinateSystem.Composite(Registration.CoordinateSystem2To1.Composite(FlipCoordinateSystem.Inverse));
                    Idx2ToIdx1 = Registration.Idx2ToIdx1;
                    Offset = Registration.Offset;
                    RotationAngleDeg = Registration.RotationAngleDeg;
                    this.FlipTypeHorizontally = FlipTypes.FlipSet1Set2;
                    this.FlipTypeVertically = FlipTypes.None;
                    IsValid = Registration.IsValid;
                    return;
            }
            switch (FlipTypeVertically)
            {
                case FlipTypes.FlipSet1:
                    CoordinateSystemF FlipCoordinateSystem = CoordinateSystemFlipVertically(ImageSize.ToRectangleF());
                    RegistrationAffineLinear Registration = new RegistrationAffineLinear();
                    Registration.AssignSpecific(FlipCoordinateSystem.ToOrg(PointSet1), PointSet2, PerformIndexing, Rotate180);
                    CoordinateSystem2To1 = FlipCoordinateSystem.Inverse.Composite(Registration.CoordinateSystem2To1);
                    Idx2ToIdx1 = Registration.Idx2ToIdx1;
                    Offset = Registration.Offset;
                    RotationAngleDeg = Registration.RotationAngleDeg;
                    this.FlipTypeHorizontally = FlipTypes.None;
                    this.FlipTypeVertically = FlipTypes.FlipSet1;
                    IsValid = Registration.IsValid;
                    return;
                case FlipTypes.FlipSet2:
                    FlipCoordinateSystem = CoordinateSystemFlipVertically(ImageSize.ToRectangleF());
                    Registration = new RegistrationAffineLinear();
                    Registration.AssignSpecific(PointSet1, FlipCoordinateSystem.ToOrg(PointSet2), PerformIndexing, Rotate180);
                    CoordinateSystem2To1 = Registration.CoordinateSystem2To1.Composite(FlipCoordinateSystem.Inverse);
                    Idx2ToIdx1 = Registration.Idx2ToIdx1;
                    Offset = Registration.Offset;
                    RotationAngleDeg = Registration.RotationAngleDeg;
                    this.FlipTypeHorizontally = FlipTypes.None;
                    this.FlipTypeVertically = FlipTypes.FlipSet2;
                    IsValid = Registration.IsValid;
                    return;
                case FlipTypes.FlipSet1Set2:
                    FlipCoordinateSystem = CoordinateSystemFlipVertically(ImageSize.ToRectangleF());
                    Registration = new RegistrationAffineLinear();
                    Registration.AssignSpecific(FlipCoordinateSystem.ToOrg(PointSet1), FlipCoordinateSystem.ToOrg(PointSet2), PerformIndexing, Rotate180);
                    CoordinateSystem2To1 = FlipCoordinateSystem.Composite(Registration.CoordinateSystem2To1.Composite(FlipCoordinateSystem.Inverse));
                    Idx2ToIdx1 = Registration.Idx2ToIdx1;
                    Offset = Registration.Offset;
                    RotationAngleDeg = Registration.RotationAngleDeg;
                    this.FlipTypeHorizontally = FlipTypes.None;
                    this.FlipTypeVertically = FlipTypes.FlipSet1Set2;
                    IsValid = Registration.IsValid;
                    return;
                default:
                    // Both flip types are None, so this delegates to the overload that clears and
                    // fits the sets directly. The ImageSize set above survives because Clear does
                    // not reset it.
                    AssignSpecific(PointSet1, PointSet2, PerformIndexing, Rotate180);
                    break;
            }
        }
        
        /// <summary>
        /// If the registration type is assigned specifically, we don't iterate over flipping and rotation combinations to find the best registration result.
        /// </summary>
        public void AssignSpecific(PointF[] PointSet1, PointF[] PointSet2, SizeF ImageSize, FlipTypes FlipTypeHorizontally, FlipTypes FlipTypeVertically, bool PerformIndexing)
        {
            // Defaults to no half turn.
            AssignSpecific(PointSet1, PointSet2, ImageSize, FlipTypeHorizontally, FlipTypeVertically, PerformIndexing, false);
        }

        public void Assign(PointF[] PointSet1, PointF[] PointSet2)
        {
            // The default registration uses greedy indexing.
            Assign(PointSet1, PointSet2, true);
        }

        public void Assign(PointF[] PointSet1, PointF[] PointSet2, SizeF ImageSize, bool CanFlipHorizontally, bool CanFlipVertically)
        {
            // Flip-aware registration with greedy indexing.
            Assign(PointSet1, PointSet2, ImageSize, CanFlipHorizontally, CanFlipVertically, true);
        }

        /// <summary>
        /// If the registration type is assigned specifically, we don't iterate over flipping and rotation combinations to find the best registration result.
        /// </summary>
        public void AssignSpecific(PointF[] PointSet1, PointF[] PointSet2, SizeF ImageSize, FlipTypes FlipTypeHorizontally, FlipTypes FlipTypeVertically)
        {
            // Specific flips with greedy indexing and no half turn.
            AssignSpecific(PointSet1, PointSet2, ImageSize, FlipTypeHorizontally, FlipTypeVertically, true);
        }

        public void AssignNoIndexingSpecific(PointF[] PointSet1, PointF[] PointSet2, SizeF ImageSize, FlipTypes FlipTypeHorizontally, FlipTypes FlipTypeVertically)
        {
            // Specific flips with the identity pairing, for inputs already in matching order.
            AssignSpecific(PointSet1, PointSet2, ImageSize, FlipTypeHorizontally, FlipTypeVertically, false);
        }

        public void AssignNoIndexing(PointF[] PointSet1, PointF[] PointSet2)
        {
            // Plain registration with the identity pairing.
            Assign(PointSet1, PointSet2, false);
        }

        /// <summary>
        /// True only when the pairing is the identity, meaning point i of set 2 matches point i of
        /// set 1. It is false when the map is null and true for an empty array.
        /// </summary>
        public bool Idx2ToIdx1IsTrivial
        {
            get
            {
                int[] Idx = Idx2ToIdx1;
                if (Idx == null)
                    return false;
                for (int i = 0; i < Idx.Length; i++)
                {
                    if (i != Idx[i])
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Same identity test applied to the inverse map, which is rebuilt on each read.
        /// </summary>
        public bool Idx1ToIdx2IsTrivial
        {
            get
            {
                int[] Idx = Idx1ToIdx2;
                if (Idx == null)
                    return false;
                for (int i = 0; i < Idx.Length; i++)
                {
                    if (i != Idx[i])
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Resets the point sets, centroids, angle, pairing, coordinate system, validity and
        /// half-turn flag. Offset, ImageSize and the flip properties are left unchanged, and the
        /// Assign overloads set those themselves after clearing.
        /// </summary>
        public void Clear()
        {
            _pt1 = null;
            _pt2 = null;
            _pt1_Average = PointF.Empty;
            _pt2_Average = PointF.Empty;
            RotationAngleDeg = float.NaN;
            Idx2ToIdx1 = null;
            CoordinateSystem2To1 = null;
            IsValid = false;
            IsRotated180 = false;
        }

        /// <summary>
        /// Returns the stored array itself, not a copy.
        /// </summary>
        public PointF[] PointSet1
        {
            get
            {
                return _pt1;
            }
        }

        public PointF[] PointSet2
        {
            get
            {
                return _pt2;
            }
        }

        /// <summary>
        /// Set 2 carried into set 1's frame and reordered so that element ix corresponds to
        /// PointSet1[ix]; comparing the two arrays shows how well the fit matches.
        /// </summary>
        public PointF[] PointSet2Matched
        {
            get
            {
                return CoordinateSystem2To1.ToOrg(_pt2).SortFromIndexRevers(Idx2ToIdx1);
            }
        }

        /// <summary>
        /// PointF.Empty when cleared, or after an AssignSpecific that applied a flip.
        /// </summary>
        public PointF PointSet1Average
        {
            get
            {
                return _pt1_Average;
            }
        }

        public PointF PointSet2Average
        {
            get
            {
                return _pt2_Average;
            }
        }
        #endregion
    }
}
