/*
 * Extension methods for System.Drawing rectangles and sizes, used for geometry, unit conversion
 * and cursor or icon images. Most rectangle methods break a rectangle into two corner points,
 * transform each point through a helper from the same partial class or the Basics library, and
 * rebuild the rectangle from the two results, so orientation and sign of width and height follow
 * the transformed corners. Several methods call Normalize first so that later min and max
 * comparisons see a positive width and height. Size helpers keep the sign of each dimension where
 * a method scales magnitudes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Basics;


namespace BasicsWinCtrl
{
    public static partial class DrawingFormsExtensions
    {
        /// <summary>
        /// Maps the top-left and bottom-right corners separately through the transition's
        /// ImagePointTo and spans the result between the two mapped points, so a mapping that flips
        /// an axis yields a rectangle with negative extent along it.
        /// </summary>
        public static RectangleF ToRectangleImage(this Rectangle rec, ICoordinateTransition trans)
        {
            return ToRectangle(trans.ImagePointTo(rec.TopLeft()), trans.ImagePointTo(rec.BottomRight()));
        }

        /// <summary>
        /// Produces "X=[left , right], Y=[top , bottom]" with each edge converted out of SI by the
        /// unit cast and formatted with its Format string; the " &lt;ShortName&gt;" suffix is added
        /// only when the short name is not blank.
        /// </summary>
        public static string ToUnitString(this RectangleF recF, IUnitCast UnitCast)
        {
            return "X=[" + UnitCast.FromSI(recF.Left).ToString(UnitCast.Format) + " , " + UnitCast.FromSI(recF.Right).ToString(UnitCast.Format) + "], " +
                   "Y=[" + UnitCast.FromSI(recF.Top).ToString(UnitCast.Format) + " , " + UnitCast.FromSI(recF.Bottom).ToString(UnitCast.Format) + "]" +
                   (UnitCast.ShortName.IsNullOrTrimmedEmpty() ? string.Empty : " <" + UnitCast.ShortName + ">");
        }

        /// <summary>
        /// Edges are printed with the default float ToString, so the text follows the current
        /// culture; for X=1, Width=2, Y=3, Height=4 it gives "[1 , 3] x [3 , 7]".
        /// </summary>
        public static string ToStringValue(this RectangleF recF)
        {
            return "[" + recF.Left.ToString() + " , " + recF.Right.ToString() + "] x [" + recF.Top.ToString() + " , " + recF.Bottom.ToString() + "]";
        }

        /// <summary>
        /// computes the next higher square which is reflected by the upper left corner. Sign of Width and Height will keep the same.
        /// </summary>
        /// <param name="rec">original rectangle to be squared</param>
        /// <param name="Align">the reflecting position of the square. If 'Alignment.TopLeft', the upper left corner of the rectangle stays untouched.
        /// If 'Alignment.TopRight', the upper right corner of the rectangle stays untouched, etc.</param>
        /// <returns>square</returns>
        public static RectangleF ToSquareOuter(this RectangleF rec, ContentAlignment Align)
        {
            // Example: width 10, height -4 gives MaxDim 10 and a size of (10, -10), placed so that
            // the point at Align keeps its position.
            float MaxDim = Math.Max(Math.Abs(rec.Width), Math.Abs(rec.Height));
            return ToRectangle(rec.PointF(Align), new SizeF(Math.Sign(rec.Width) * MaxDim, Math.Sign(rec.Height) * MaxDim), Align);
        }

        /// <summary>
        /// computes the next smaller square which is reflected by the upper left corner. Sign of Width and Height will keep the same.
        /// </summary>
        /// <param name="rec">original rectangle to be squared</param>
        /// <param name="Align">the reflecting position of the square. If 'Alignment.TopLeft', the upper left corner of the rectangle stays untouched.
        /// If 'Alignment.TopRight', the upper right corner of the rectangle stays untouched, etc.</param>
        /// <returns>square</returns>
        public static RectangleF ToSquareInner(this RectangleF rec, ContentAlignment Align)
        {
            // Same as ToSquareOuter but with the smaller magnitude: width 10, height -4 gives a
            // size of (4, -4).
            float MinDim = Math.Min(Math.Abs(rec.Width), Math.Abs(rec.Height));
            return ToRectangle(rec.PointF(Align), new SizeF(Math.Sign(rec.Width) * MinDim, Math.Sign(rec.Height) * MinDim), Align);
        }

        /// <summary>
        /// Turns negative width or height into positive ones without moving the covered area: X=10,
        /// Width=-4 gives XA=10, XB=6, so the result has X=6 and Width=4.
        /// </summary>
        public static RectangleF Normalize(this RectangleF recF)
        {
            float XA = recF.X;
            float XB = recF.X + recF.Width;
            float YA = recF.Y;
            float YB = recF.Y + recF.Height;
            return new RectangleF(Math.Min(XA, XB), Math.Min(YA, YB), Math.Abs(XB - XA), Math.Abs(YB - YA));
        }

        /// <summary>
        /// Rebuilds the rectangle from the chosen corner to its opposite corner, so that the chosen
        /// corner becomes the location and width or height turn negative as needed; the remaining
        /// enum value falls to the default case and returns the rectangle unchanged.
        /// </summary>
        public static RectangleF MoveLocation(this RectangleF recF, AlignmentDiagonal ToCorner)
        {
            switch (ToCorner)
            {
                case AlignmentDiagonal.TopRight:
                case AlignmentDiagonal.BottomLeft:
                case AlignmentDiagonal.BottomRight:
                    return ToRectangle(recF.PointF(ToCorner.ContentAlignment()), recF.PointF(ToCorner.Opposite().ContentAlignment()));
                default:
                    return recF;
            }

        }

        /// <summary>
        /// Chains two MoveLocation calls, first re-anchoring at FromCorner and then at ToCorner,
        /// each against the corners of the rectangle that the previous call returned.
        /// </summary>
        public static RectangleF MoveCorner(this RectangleF recF, AlignmentDiagonal FromCorner, AlignmentDiagonal ToCorner)
        {
            return recF.MoveLocation(FromCorner).MoveLocation(ToCorner);
        }

        /// <summary>
        /// The rotated rectangle is generally no longer axis aligned, so its corners are returned
        /// as a polygon: a coordinate system is rotated by AngleDeg around the point at
        /// RotationCenter, and ToOrg maps all corner points back into original coordinates.
        /// </summary>
        public static PolygonF Rotate(this RectangleF recF, ContentAlignment RotationCenter, float AngleDeg)
        {
            CoordinateSystemF cs = new CoordinateSystemF();
            cs.RotateAt(AngleDeg, recF.PointF(RotationCenter));
            return new PolygonF(cs.ToOrg(recF.Points()));
        }


        /// <summary>
        /// Clamps the top-left and bottom-right corners each into Enclosure and spans the result
        /// between them, so the rectangle can shrink; a rectangle fully outside collapses onto the
        /// enclosure border.
        /// </summary>
        public static RectangleF Restrict(this RectangleF recF, RectangleF Enclosure)
        {
            RectangleF encl = Enclosure.Normalize();
            return TopLeft(recF).Restrict(Enclosure).ToRectangle(BottomRight(recF).Restrict(Enclosure));
        }

        /// <summary>
        /// Moves the rectangle into the enclosure while keeping its size. Example: a 50 wide
        /// rectangle at x=0 in an enclosure from 10 to 110 gives x = max(10, min(60, 0)) = 10. When
        /// the rectangle is wider than the enclosure, for width 120 against 100, it is centered
        /// instead: x = 10 + (100 - 120) / 2 = 0, overhanging by 10 on each side.
        /// </summary>
        public static RectangleF RestrictLocation(this RectangleF recF, RectangleF Enclosure)
        {
            RectangleF rec = recF.Normalize();
            RectangleF encl = Enclosure.Normalize();
            // The first branch clamps the left edge into [encl.Left, encl.Right - width]; the
            // second centers when no clamp range exists.
            float x = rec.Width <= encl.Width ? Math.Max(encl.Left, Math.Min(encl.Right - rec.Width, rec.Left)) : encl.Left + (encl.Width - rec.Width) / 2;
            float y = rec.Height <= encl.Height ? Math.Max(encl.Top, Math.Min(encl.Bottom - rec.Height, rec.Top)) : encl.Top + (encl.Height - rec.Height) / 2;
            rec.Location = new PointF(x, y);
            return rec;
        }

        /// <summary>
        /// maximizes the overlapping of Rectangle and CounterRectangle, while keeping the Rectangle size constant.
        /// </summary>
        /// <param name="recF"></param>
        /// <param name="CounterRectangle"></param>
        /// <returns></returns>
        public static RectangleF RestrictLocationMaximumOverlap(this RectangleF recF, RectangleF CounterRectangle)
        {
            // Each axis is tested on its own and the rectangle is shifted only when the counter
            // rectangle sticks out on exactly one side. Example: rectangle 10..30 against counter
            // 0..20 shifts by 20 - 30 = -10 to 0..20. A counter rectangle lying inside or fully
            // covering the rectangle on an axis leaves that axis unchanged.
            if (CounterRectangle.Left < recF.Left && CounterRectangle.Right < recF.Right)
            {// rechts aus
                recF = recF.Shift(CounterRectangle.Right - recF.Right, 0);
            }
            else if (CounterRectangle.Left > recF.Left && CounterRectangle.Right > recF.Right)
            {// links aus
                recF = recF.Shift(CounterRectangle.Left - recF.Left, 0);
            }

            // Vertical pass, done on the already horizontally shifted rectangle; both comparisons
            // use Top and Bottom in the same way as Left and Right above.
            if (CounterRectangle.Top < recF.Top && CounterRectangle.Bottom < recF.Bottom)
            {// unten aus
                recF = recF.Shift(0, CounterRectangle.Bottom - recF.Bottom);
            }
            else if (CounterRectangle.Top > recF.Top && CounterRectangle.Bottom > recF.Bottom)
            {// oben aus
                recF = recF.Shift(0, CounterRectangle.Top - recF.Top);
            }

            return recF;
        }

        /// <summary>
        /// maps the point (0,0) to (Ax, Ay) and (1,1) to (Ax + Bx, Ay + By), accordingly
        /// </summary>
        /// <param name="recF"></param>
        /// <param name="Ax"></param>
        /// <param name="Bx"></param>
        /// <param name="Ay"></param>
        /// <param name="By"></param>
        /// <returns></returns>
        public static RectangleF Map(this RectangleF recF, float Ax, float Bx, float Ay, float By)
        {
            // Linear map per axis, x' = Ax + Bx * x, where the width is only scaled: X=2, Width=3
            // with Ax=1, Bx=2 gives X=5, Width=6. A negative Bx or By yields a negative width or
            // height.
            return new RectangleF(Ax + (Bx * recF.X), Ay + (By * recF.Y), Bx * recF.Width, By * recF.Height);
        }
        public static RectangleF Map(this RectangleF recF, PointF A, PointF B)
        {
            // Same mapping as the float overload, with the offsets taken from A and the scale
            // factors from B.
            return new RectangleF(A.X + (B.X * recF.X), A.Y + (B.Y * recF.Y), B.X * recF.Width, B.Y * recF.Height);
        }

        public static RectangleF MapInv(this RectangleF recF, PointF A, PointF B)
        {
            // Inverse of Map: subtracts the offset A, then divides by the scale B, so
            // MapInv(Map(r, A, B), A, B) returns r; a zero component of B gives infinite or NaN
            // values under float division.
            return new RectangleF((recF.X - A.X) / B.X, (recF.Y - A.Y) / B.Y, recF.Width / B.X, recF.Height / B.Y);
        }
        public static RectangleF MapInv(this RectangleF recF, float Ax, float Bx, float Ay, float By)
        {
            // Inverse of the four-float Map: X=5, Width=6 with Ax=1, Bx=2 gives back X=2, Width=3.
            return new RectangleF((recF.X - Ax) / Bx, (recF.Y - Ay) / By, recF.Width / Bx, recF.Height / By);
        }

        /// <summary>
        /// Relative versus <paramref name="ScaleReference"/>. For display purposes.
        /// </summary>
        public static RectangleF ToRelative(this RectangleF recF, RectangleF ScaleReference)
        {
            // Location and size are converted separately by their own ToRelative helpers against
            // the same reference rectangle.
            return new RectangleF(recF.TopLeft().ToRelative(ScaleReference), recF.Size.ToRelative(ScaleReference));
        }

        public static PolygonF Transform(this RectangleF recF, RectangleF From, RectangleF To)
        {
            // Scales the corner points from the From frame into the To frame and returns the
            // envelope of the scaled points as a polygon.
            return recF.Points().ScaleTo(From, To).ToRectangleEnvelope();
        }

        public static PointF ToResolution_dpi(this RectangleF Rectangle_pix, RectangleF Rectangle_m)
        {
            // Divides pixels by length per axis to get pixels per metre, then converts that ratio
            // with the resolution unit registered as "dpm".
            return (new PointF(Rectangle_pix.Width / Rectangle_m.Width, Rectangle_pix.Height / Rectangle_m.Height)).FromSI(Unit.Resolution["dpm"]);
        }

        public static float AspectRatio(this RectangleF recF)
        {
            // A zero height gives infinity or NaN under float division.
            return recF.Width / recF.Height;
        }

        public static float NumberOfPixel(this RectangleF recF)
        {
            // Returns the plain product of width and height, so the result is negative when
            // exactly one of them is negative.
            return recF.Width * recF.Height;
        }

        
        public static float NormSqrt(this RectangleF recF)
        {
            // Takes the difference vector between the top-left and bottom-right corners and
            // returns its NormSqr value.
            return recF.TopLeft().Subtract(recF.BottomRight()).NormSqr();
        }

        public static float NormMax(this RectangleF recF)
        {
            // Returns the NormMax of the corner difference vector.
            return recF.TopLeft().Subtract(recF.BottomRight()).NormMax();
        }

        /// <summary>
        /// Counts integer positions in the rectangle converted to Rectangle for which Indicator
        /// returns true; Left and Top are included, Right and Bottom are excluded, so a 3x2
        /// rectangle calls Indicator six times.
        /// </summary>
        public static int NumberOfPixel(this RectangleF recF, Func<int, int, bool> Indicator)
        {
            Rectangle rec = recF.ToRectangle();
            int c = 0;
            for (int x = rec.Left; x < rec.Right; x++)
            {
                for (int y = rec.Top; y < rec.Bottom; y++)
                {
                    if (Indicator(x, y)) c++;
                }
            }
            return c;
        }

        public static RectangleF ToEnvelope(this RectangleF recF1, RectangleF recF2)
        {
            // Both inputs are normalized first so that Left, Right, Top and Bottom are ordered
            // before the min and max of each edge are taken.
            RectangleF rec1 = recF1.Normalize();
            RectangleF rec2 = recF2.Normalize();
            return (new PointF(Math.Min(rec1.Left, rec2.Left), Math.Min(rec1.Top, rec2.Top))).ToRectangle(new PointF(Math.Max(rec1.Right, rec2.Right), Math.Max(rec1.Bottom, rec2.Bottom)));
        }
        public static RectangleF ToEnvelope(this RectangleF recF1, params RectangleF[] recF2)
        {
            // Grows the normalized first rectangle by each further rectangle in turn; with no
            // further rectangles the normalized first one is returned.
            RectangleF res = recF1.Normalize();
            for (int i = 0; i < recF2.Length; i++)
            {
                RectangleF rec2 = recF2[i].Normalize();
                res = (new PointF(Math.Min(res.Left, rec2.Left), Math.Min(res.Top, rec2.Top))).ToRectangle(new PointF(Math.Max(res.Right, rec2.Right), Math.Max(res.Bottom, rec2.Bottom)));
            }
            return res;
        }

        public static RectangleF ToEnvelope(this RectangleF recF, PointF ptF)
        {
            // Normalizing first lets the component-wise Min and Max of the corners with the point
            // enclose the point from any side.
            recF = recF.Normalize();
            return recF.TopLeft().Min(ptF).ToRectangle(recF.BottomRight().Max(ptF));
        }

        public static bool IsFullyEmpty(this RectangleF recF)
        {
            // True only when both width and height are zero; a zero-width line with a nonzero
            // height is not fully empty.
            return recF.Width == 0.0F && recF.Height == 0.0F;
        }

        
        /// <summary>
        /// Returns false if recF is fully empty, any value is infinity or not a number, true else.
        /// </summary>
        /// <param name="recF"></param>
        /// <returns></returns>
        public static bool IsRegular(this RectangleF recF)
        {
            // Only the case with both extents zero is rejected, so a rectangle with just one zero
            // extent still counts as regular.
            if (recF.Width == 0.0F && recF.Height == 0.0F) return false;
            if (float.IsNaN(recF.X) || float.IsNaN(recF.Y) || float.IsNaN(recF.Width) || float.IsNaN(recF.Height)) return false;
            if (float.IsInfinity(recF.X) || float.IsInfinity(recF.Y) || float.IsInfinity(recF.Width) || float.IsInfinity(recF.Height)) return false;
            return true;
        }

        public static IRangeScalar RangeX(this RectangleF recF)
        {
            // The range is built from Left and Right in that order, without sorting, so a negative
            // width gives a range with its first bound above its second.
            return new RangeScalar(recF.Left, recF.Right);
        }
        public static IRangeScalar RangeY(this RectangleF recF)
        {
            // Top and Bottom are passed in that order, as in RangeX.
            return new RangeScalar(recF.Top, recF.Bottom);
        }

        public static RectangleF RectangleClockwise(this RectangleF recF)
        {
            // When the center lies left of the top edge directed from TopLeft to TopRight, the
            // rectangle is rebuilt from TopRight to BottomLeft, which reverses the horizontal
            // direction; otherwise it is returned unchanged.
            if ((new LineF(recF.TopLeft(), recF.TopRight())).IsPointAtLeft(recF.MiddleCenter()))
            {
                return recF.TopRight().ToRectangle(recF.BottomLeft());
            }
            return recF;
        }
        public static RectangleF RectangleCounterClockwise(this RectangleF recF)
        {
            // Mirror test of RectangleClockwise: the rebuild happens when the center lies right of
            // the top edge.
            if ((new LineF(recF.TopLeft(), recF.TopRight())).IsPointAtRight(recF.MiddleCenter()))
            {
                return recF.TopRight().ToRectangle(recF.BottomLeft());
            }
            return recF;
        }

        public static RectangleF RotateFlipRelative(this RectangleF recF, RotateFlipType RotateFlipType)
        {
            // Both corners are rotated or flipped in relative coordinates and the rectangle is
            // spanned between the results, so it may come back with negative width or height.
            return recF.TopLeft().RotateFlipRelative(RotateFlipType).ToRectangle(recF.BottomRight().RotateFlipRelative(RotateFlipType));
        }

        public static RectangleF RotateFlip(this RectangleF recF, RotateFlipType RotateFlipType, RectangleF ScaleReference)
        {
            // Corner-wise rotate or flip inside ScaleReference, using the point overload with the
            // same arguments.
            return recF.TopLeft().RotateFlip(RotateFlipType, ScaleReference).ToRectangle(recF.BottomRight().RotateFlip(RotateFlipType, ScaleReference));
        }
        public static RectangleF RotateFlip(this RectangleF recF, RotateFlipType RotateFlipType, RectangleF ScaleReference, bool RotateWithScaleReference)
        {
            // As above, passing RotateWithScaleReference through to the point overload for both
            // corners.
            return recF.TopLeft().RotateFlip(RotateFlipType, ScaleReference, RotateWithScaleReference).ToRectangle(recF.BottomRight().RotateFlip(RotateFlipType, ScaleReference, RotateWithScaleReference));
        }


        public static RectangleF RotateFlip(this RectangleF recClient_pix, PointF ResolutionClient_dpi, RotateFlipType RotateFlipType, ContentAlignment Alignment, RectangleF recReference_pix, Point ResolutionReference_dpi, AxisUnitModes AxisUnitMode)
        {
            // Both rectangles are converted into axis units with the client resolution and the
            // client rectangle as arguments, so they share one unit system.
            RectangleF recReference_u = (recReference_pix).ToAxisUnit(AxisUnitMode, ResolutionClient_dpi, recClient_pix);
            RectangleF recClient_u = recClient_pix.ToAxisUnit(AxisUnitMode, ResolutionClient_dpi, recClient_pix);
            // Places a rectangle of client size at the Alignment point of the reference rectangle,
            // anchored by that same alignment, before rotating or flipping it within the
            // reference.
            RectangleF newrec_u = ToRectangle(recReference_u.PointF(Alignment), recClient_u.Size, Alignment);
            RectangleF recResult_u = newrec_u.RotateFlip(RotateFlipType, recReference_u);
            // The result is converted back to pixels with the client resolution, relative to the
            // reference rectangle in pixels.
            return recResult_u.ToPixelFromAxisUnit(AxisUnitMode, ResolutionClient_dpi, recReference_pix);
        }

        public static Rectangle ToEnvelope(this Rectangle[] rec)
        {
            // A null or empty array yields Rectangle.Empty; otherwise the first element is used as
            // the start and the whole array, including that element again, is merged, which does
            // not change the envelope.
            if (rec.LengthSafe() == 0) return System.Drawing.Rectangle.Empty;
            return rec[0].ToEnvelope(rec);
        }
        public static RectangleF ToEnvelope(this RectangleF[] recF)
        {
            // Returns RectangleF.Empty when LengthSafe reports zero; otherwise the first element
            // seeds the params overload.
            if (recF.LengthSafe() == 0) return RectangleF.Empty;
            return recF[0].ToEnvelope(recF);
        }

        public static System.Windows.Forms.Cursor ToCursor(this Size sz, float radius)
        {
            // The cursor image is a bitmap of the given size with a rounded rectangle outline
            // drawn inset by one pixel, so that the right and bottom outline stays inside the
            // bitmap.
            Bitmap Img = new Bitmap(sz.Width, sz.Height);
            Graphics Graph = Graphics.FromImage(Img);
            Graph.DrawPath(Pens.Black, sz.Deflate(1).ToRectangle().PathRoundRectangle(radius));
            // The bitmap is turned into an icon handle and wrapped as a WinForms cursor.
            return new System.Windows.Forms.Cursor(Img.GetHicon());
        }

        public static System.Windows.Forms.Cursor ToCursor(this Size sz)
        {
            Bitmap Img = new Bitmap(sz.Width, sz.Height);
            Graphics Graph = Graphics.FromImage(Img);
            // GDI+ draws a rectangle of width w across w+1 pixels, so deflating the bitmap size by
            // one keeps the right and bottom edges visible.
            Graph.DrawRectangle(Pens.Black, new System.Drawing.Rectangle(new Point(), Img.Size.Deflate(1)));
            return new System.Windows.Forms.Cursor(Img.GetHicon());
        }

        public static SizeF Abs(this SizeF sz) { return new SizeF(Math.Abs(sz.Width), Math.Abs(sz.Height)); }

        public static Size Abs(this Size sz) { return new Size(Math.Abs(sz.Width), Math.Abs(sz.Height)); }

        public static Size Min(this Size sz1, Size sz2)
        {
            return new Size(Math.Min(sz1.Width, sz2.Width), Math.Min(sz1.Height, sz2.Height));
        }

        public static SizeF Min(this SizeF sz1, SizeF sz2)
        {
            return new SizeF(Math.Min(sz1.Width, sz2.Width), Math.Min(sz1.Height, sz2.Height));
        }

        /// <summary>
        /// Keeps the sign of szSgn and clamps its magnitude to that of szAbs per axis: width -8
        /// against 5 gives -5; a zero dimension stays zero because Math.Sign(0) is 0.
        /// </summary>
        public static Size MinAbs(this Size szSgn, Size szAbs)
        {
            return new Size(Math.Sign(szSgn.Width) * Math.Min(Math.Abs(szSgn.Width), Math.Abs(szAbs.Width)),
                            Math.Sign(szSgn.Height) * Math.Min(Math.Abs(szSgn.Height), Math.Abs(szAbs.Height)));
        }
        /// <summary>
        /// Same clamp with one magnitude for both axes: (-8, 3) with DimAbs 5 gives (-5, 3).
        /// </summary>
        public static Size MinAbs(this Size szSgn, int DimAbs)
        {
            return new Size(Math.Sign(szSgn.Width) * Math.Min(Math.Abs(szSgn.Width), Math.Abs(DimAbs)),
                            Math.Sign(szSgn.Height) * Math.Min(Math.Abs(szSgn.Height), Math.Abs(DimAbs)));
        }

        public static SizeF MinAbs(this SizeF szSgn, SizeF szAbs)
        {
            return new SizeF(Math.Sign(szSgn.Width) * Math.Min(Math.Abs(szSgn.Width), Math.Abs(szAbs.Width)),
                             Math.Sign(szSgn.Height) * Math.Min(Math.Abs(szSgn.Height), Math.Abs(szAbs.Height)));
        }
        public static SizeF MinAbs(this SizeF szSgn, float DimAbs)
        {
            return new SizeF(Math.Sign(szSgn.Width) * Math.Min(Math.Abs(szSgn.Width), Math.Abs(DimAbs)),
                             Math.Sign(szSgn.Height) * Math.Min(Math.Abs(szSgn.Height), Math.Abs(DimAbs)));
        }
        public static Size Max(this Size sz1, Size sz2)
        {
            return new Size(Math.Max(sz1.Width, sz2.Width), Math.Max(sz1.Height, sz2.Height));
        }

        public static SizeF Max(this SizeF sz1, SizeF sz2)
        {
            return new SizeF(Math.Max(sz1.Width, sz2.Width), Math.Max(sz1.Height, sz2.Height));
        }
        /// <summary>
        /// Raises each dimension to at least Dim: (2, 9) with Dim 5 gives (5, 9).
        /// </summary>
        public static Size Max(this Size sz1, int Dim)
        {
            return new Size(Math.Max(sz1.Width, Dim), Math.Max(sz1.Height, Dim));
        }

        public static SizeF Max(this SizeF sz1, float Dim)
        {
            return new SizeF(Math.Max(sz1.Width, Dim), Math.Max(sz1.Height, Dim));
        }

        /// <summary>
        /// Squares and sums as int before taking the square root, then converts the double result
        /// to float.
        /// </summary>
        public static float NormSqrt(this Size sz) { return Math.Sqrt(sz.Width * sz.Width + sz.Height * sz.Height).ToFloat(); }

        public static int DimMax(this Size sz) { return Math.Max(sz.Width, sz.Height); }
        public static int DimMin(this Size sz) { return Math.Min(sz.Width, sz.Height); }
        public static float DimMax(this SizeF szF) { return Math.Max(szF.Width, szF.Height); }
        public static float DimMin(this SizeF szF) { return Math.Min(szF.Width, szF.Height); }

        /// <summary>
        /// Keeps the sign of szSgn and raises its magnitude to that of szAbs per axis: width -3
        /// against 5 gives -5; a zero dimension stays zero and does not grow.
        /// </summary>
        public static Size MaxAbs(this Size szSgn, Size szAbs)
        {
            return new Size(Math.Sign(szSgn.Width) * Math.Max(Math.Abs(szSgn.Width), Math.Abs(szAbs.Width)),
                            Math.Sign(szSgn.Height) * Math.Max(Math.Abs(szSgn.Height), Math.Abs(szAbs.Height)));
        }
        public static Size MaxAbs(this Size szSgn, int DimAbs)
        {
            return new Size(Math.Sign(szSgn.Width) * Math.Max(Math.Abs(szSgn.Width), Math.Abs(DimAbs)),
                            Math.Sign(szSgn.Height) * Math.Max(Math.Abs(szSgn.Height), Math.Abs(DimAbs)));
        }

        public static SizeF MaxAbs(this SizeF szSgn, SizeF szAbs)
        {
            return new SizeF(Math.Sign(szSgn.Width) * Math.Max(Math.Abs(szSgn.Width), Math.Abs(szAbs.Width)),
                             Math.Sign(szSgn.Height) * Math.Max(Math.Abs(szSgn.Height), Math.Abs(szAbs.Height)));
        }
        public static SizeF MaxAbs(this SizeF szSgn, float DimAbs)
        {
            return new SizeF(Math.Sign(szSgn.Width) * Math.Max(Math.Abs(szSgn.Width), Math.Abs(DimAbs)),
                             Math.Sign(szSgn.Height) * Math.Max(Math.Abs(szSgn.Height), Math.Abs(DimAbs)));
        }

        /// <summary>
        /// True only when both width and height are larger; a size exceeding in one dimension alone
        /// returns false.
        /// </summary>
        public static bool Exceeds(this Size sz, Size szMax)
        {
            return sz.Width > szMax.Width && sz.Height > szMax.Height;
        }

        public static bool Exceeds(this SizeF sz, SizeF szMax)
        {
            return sz.Width > szMax.Width && sz.Height > szMax.Height;
        }

        public static SizeF Scale(this SizeF szF, RectangleF ScaleTo) { return new SizeF(szF.Width * ScaleTo.Width, szF.Height * ScaleTo.Height); }
        /// <summary>
        /// The products are formed in double, narrowed to float and then converted to int with
        /// ToInt.
        /// </summary>
        public static Size Scale(this Size szF, Rectangle ScaleTo) { return new Size(((float)((double)szF.Width * ScaleTo.Width)).ToInt(), ((float)((double)szF.Height * ScaleTo.Height)).ToInt()); }

        public static SizeF ToLength(this SizeF szF, PointF ResolutionDpi)
        {
            // The dpi value is converted into dots per metre via the "dpm" resolution unit, so
            // dividing pixels by it gives metres.
            PointF resM = ResolutionDpi.FromSI(Unit.Resolution["dpm"]);
            return new SizeF(szF.Width / resM.X, szF.Height / resM.Y);
        }

        public static SizeF ToPixelFromLength(this SizeF szF_m, PointF ResolutionDpi)
        {
            PointF resM = ResolutionDpi.FromSI(Unit.Resolution["dpm"]);
            // Inverse of ToLength: multiplies a length in metres by dots per metre to get pixels.
            return new SizeF(szF_m.Width * resM.X, szF_m.Height * resM.Y);
        }

        /// <summary>
        /// Calculates the icon image. If size not found in our list, an empty bitmap will be returned.
        /// </summary>
        public static Image ToIconBitmap(this Size sz, IconSize Size)
        {
            // Sizes are matched exactly; a horizontal size such as 3x1 reuses the vertical 1x3
            // icon rotated by 90 degrees, and any size not listed gives an empty 32-bit ARGB
            // bitmap with the width and height of the requested icon size.
            if (sz.Width == 1 && sz.Height == 3) return Resources.Icons.PreDef.Pixel1x3.ToBitmap(Size);
            else if (sz.Width == 1 && sz.Height == 5) return Resources.Icons.PreDef.Pixel1x5.ToBitmap(Size);
            else if (sz.Width == 1 && sz.Height == 7) return Resources.Icons.PreDef.Pixel1x7.ToBitmap(Size);
            else if (sz.Width == 1 && sz.Height == 9) return Resources.Icons.PreDef.Pixel1x9.ToBitmap(Size);
            else if (sz.Width == 3 && sz.Height == 1) return Resources.Icons.PreDef.Pixel1x3.ToBitmap(Size, RotateFlipType.Rotate90FlipNone);
            else if (sz.Width == 3 && sz.Height == 3) return Resources.Icons.PreDef.Pixel3x3.ToBitmap(Size);
            else if (sz.Width == 3 && sz.Height == 7) return Resources.Icons.PreDef.Pixel3x7.ToBitmap(Size);
            else if (sz.Width == 3 && sz.Height == 9) return Resources.Icons.PreDef.Pixel3x9.ToBitmap(Size);
            else if (sz.Width == 5 && sz.Height == 1) return Resources.Icons.PreDef.Pixel1x5.ToBitmap(Size, RotateFlipType.Rotate90FlipNone);
            else if (sz.Width == 5 && sz.Height == 5) return Resources.Icons.PreDef.Pixel5x5.ToBitmap(Size);
            else if (sz.Width == 7 && sz.Height == 1) return Resources.Icons.PreDef.Pixel1x7.ToBitmap(Size, RotateFlipType.Rotate90FlipNone);
            else if (sz.Width == 7 && sz.Height == 3) return Resources.Icons.PreDef.Pixel3x7.ToBitmap(Size, RotateFlipType.Rotate90FlipNone);
            else if (sz.Width == 7 && sz.Height == 7) return Resources.Icons.PreDef.Pixel7x7.ToBitmap(Size);
            else if (sz.Width == 9 && sz.Height == 1) return Resources.Icons.PreDef.Pixel1x9.ToBitmap(Size, RotateFlipType.Rotate90FlipNone);
            else if (sz.Width == 9 && sz.Height == 3) return Resources.Icons.PreDef.Pixel3x9.ToBitmap(Size, RotateFlipType.Rotate90FlipNone);
            else return new Bitmap(Width(Size), Height(Size), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        }

        public static string DisplayName(this Size sz) { return sz.Width.ToString() + "x" + sz.Height.ToString(); }

        public static SizeF Stretch(this SizeF sz, float factor) => new SizeF(sz.Width * factor, sz.Height * factor);
        public static SizeF Stretch(this SizeF sz, PointF factor) => new SizeF(sz.Width * factor.X, sz.Height * factor.Y);
        public static SizeF Stretch(this SizeF sz, float X, float Y) => new SizeF(sz.Width * X, sz.Height * Y);
        public static SizeF Shrink(this SizeF sz, PointF divisor) => new SizeF(sz.Width / divisor.X, sz.Height / divisor.Y);


        /// <summary>
        /// Each scaled dimension is converted back to int with ToInt.
        /// </summary>
        public static Size Stretch(this Size sz, float factor) => new Size((sz.Width * factor).ToInt(), (sz.Height * factor).ToInt());
        public static Size Stretch(this Size sz, PointF factor) => new Size((sz.Width * factor.X).ToInt(), (sz.Height * factor.Y).ToInt());
        public static Size Stretch(this Size sz, float X, float Y) => new Size((sz.Width * X).ToInt(), (sz.Height * Y).ToInt());


        #region Inflate και Deflate


        /// <summary>
        /// Inflate overloads grow the magnitude of each dimension: width -10 inflated by 2 becomes
        /// -12, and a zero dimension stays zero because Math.Sign(0) is 0.
        /// </summary>
        public static Size Inflate(this Size sz, Padding Padding) => new Size(sz.Width + Math.Sign(sz.Width) * Padding.Horizontal, sz.Height + Math.Sign(sz.Height) * Padding.Vertical);
        public static SizeF Inflate(this SizeF sz, SizeF szInflate) => new SizeF(sz.Width + Math.Sign(sz.Width) * szInflate.Width, sz.Height + Math.Sign(sz.Height) * szInflate.Height);
        public static Size Inflate(this Size sz, Size szInflate) => new Size(sz.Width + Math.Sign(sz.Width) * szInflate.Width, sz.Height + Math.Sign(sz.Height) * szInflate.Height);
        public static Size Inflate(this Size sz, int Amount) => new Size(sz.Width + Math.Sign(sz.Width) * Amount, sz.Height + Math.Sign(sz.Height) * Amount);

        public static SizeF Inflate(this SizeF sz, float Amount) => new SizeF(sz.Width + Math.Sign(sz.Width) * Amount, sz.Height + Math.Sign(sz.Height) * Amount);
        public static SizeF Inflate(this SizeF sz, float dx, float dy) => new SizeF(sz.Width + Math.Sign(sz.Width) * dx, sz.Height + Math.Sign(sz.Height) * dy);
        /// <summary>
        /// Unlike the other Inflate overloads, this one adds dx and dy directly, ignoring the sign
        /// of the size.
        /// </summary>
        public static Size Inflate(this Size sz, int dx, int dy) => new Size(sz.Width + dx, sz.Height + dy);

        /// <summary>
        /// Deflate overloads subtract directly and ignore the sign of the size, so a negative width
        /// becomes more negative and a small size can turn negative.
        /// </summary>
        public static SizeF Deflate(this SizeF sz, float dx, float dy) => new SizeF(sz.Width - dx, sz.Height - dy);

        public static Size Deflate(this Size sz, int dx, int dy) => new Size(sz.Width - dx, sz.Height - dy);
        public static SizeF Deflate(this SizeF sz, SizeF szDeflate) => new SizeF(sz.Width - szDeflate.Width, sz.Height - szDeflate.Height);
        public static Size Deflate(this Size sz, Size szDeflate) => new Size(sz.Width - szDeflate.Width, sz.Height - szDeflate.Height);
        public static Size Deflate(this Size sz, int Amount) => new Size(sz.Width - Amount, sz.Height - Amount);
        public static SizeF Deflate(this SizeF sz, float Amount) => new SizeF(sz.Width - Amount, sz.Height - Amount);


        #endregion

        /// <summary>
        /// resolution from the size in [pix] and size in [m].
        /// </summary>
        /// <param name="Size_pix"></param>
        /// <param name="Size_m"></param>
        /// <returns></returns>
        public static PointF ToResolution_dpi(this SizeF Size_pix, SizeF Size_m)
        {
            // Pixels per metre per axis, converted with the "dpm" resolution unit as in the
            // rectangle overload; a zero length gives infinite or NaN values under float division.
            return (new PointF(Size_pix.Width / Size_m.Width, Size_pix.Height / Size_m.Height)).FromSI(Unit.Resolution["dpm"]);
        }

        #region ToRectangle

        public static Rectangle ToRectangle(this Size sz) => new Rectangle(0, 0, sz.Width, sz.Height);
        public static Rectangle ToRectangle(this Size sz, int x, int y) => new Rectangle(x, y, sz.Width, sz.Height);
        public static Rectangle ToRectangle(this Size sz, Point TopLeft) => new Rectangle(TopLeft, sz);

        public static RectangleF ToRectangleF(this SizeF szF) => new RectangleF(0, 0, szF.Width, szF.Height);

        #endregion

    }
}
