using System;
using System.CodeDom;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
namespace BasicsWinCtrl
{
	/// <summary>
	/// extensibility for Rectangles
	/// </summary>
	public static partial class DrawingFormsExtensions
	{
		#region Rectangle
		#region GraphicsPath

		/// <summary>
		/// calculates the path for a rounded rectangle
		/// </summary>
		/// <param name="rec"></param>
		/// <param name="radius"> the radius of the inscribed circle</param>
		/// <returns></returns>
		static public GraphicsPath PathRoundRectangle(this Rectangle rec, float radius)
		{
			// The integer overload computes (width - 1) / 2 and (height - 1) / 2 with integer
			// division before comparing with radius. For example, width 10, height 20 and radius 8
			// give min(4, min(9, 8)) = 4, so the diameter is 8. Capping the radius this way keeps
			// the two arcs on a side from overlapping.
			var path = new GraphicsPath();
			// Extract rectangle properties
			int x = rec.X;
			int y = rec.Y;
			int width = rec.Width;
			int height = rec.Height;

			// Ensure radius is reasonable in relation to rectangle
			float r2 = Math.Min((width - 1) / 2, Math.Min((height - 1) / 2, radius));

			// If it's not possible to make a round rectangle then just make a normal one
			if (height < 2 || width < 2 || r2 < 2)
				path.AddRectangle(rec);
			else
			{
				// Make diameter of the inscribed circle
				float diameter = r2 + r2;

				// Create rounded rectangle
				path.AddArc(x + width - diameter, y, diameter, diameter, 270, 90);
				// The arcs are added clockwise, starting at the top-right corner at 270°, so
				// consecutive arcs join by straight edges. CloseFigure then adds the left edge
				// between the last arc and the first.
				path.AddArc(x + width - diameter, y + height - diameter, diameter, diameter, 0, 90);
				path.AddArc(x, y + height - diameter, diameter, diameter, 90, 90);
				path.AddArc(x, y, diameter, diameter, 180, 90);
				path.CloseFigure();
			}
			return path;
		}
		#endregion
		#region Contains

		/// <summary>
		/// returns true, if x - coordinate of pt is enclosed by [pt.left, pt.right]
		/// </summary>
		static public bool ContainsX(this Rectangle rec, Point pt)
		{
			// Both borders are inclusive here. System.Drawing's Contains, used by ContainsAll and
			// ContainsOne, excludes the Right and Bottom borders, so the two can disagree on the
			// right edge.
			return pt.X >= rec.X && pt.X <= rec.X + rec.Width ;
		}

		/// <summary>
		/// returns true, if x-coordniate of pt is enclosed by [pt.left, pt.right]
		/// </summary>
		static public bool ContainsX(this Rectangle rec, int pt_X)
		{
			return pt_X >= rec.X && pt_X <= rec.X + rec.Width ;
		}

		/// <summary>
		/// returns true, if y - coordinate of pt is enclosed by [pt.Top, pt.Bottom]
		/// </summary>
		static public bool ContainsY(this Rectangle rec, Point pt)
		{
			return (pt.Y >= rec.Y && pt.Y <= rec.Y + rec.Height);
		}

		/// <summary>
		/// returns true, if y-coordniate of pt is enclosed by [pt.Top, pt.Bottom]
		/// </summary>
		static public bool ContainsY(this Rectangle rec, int pt_Y)
		{
			return (pt_Y >= rec.Y && pt_Y <= rec.Y + rec.Height);
		}

		/// <summary>
		/// returns true, if all points are inside this rectangle
		/// </summary>
		static public bool ContainsAll(this Rectangle rec, params Point[] pt)
		{
			// An empty point array returns true.
			for (int i = 0; i < pt.Length; i++)
				if (!(rec.Contains(pt[i])))
					return false;
			return true;
		}

		/// <summary>
		/// returns true, if one point is inside this rectangle
		/// </summary>
		static public bool ContainsOne(this Rectangle rec, params Point[] pt)
		{
			// An empty point array returns false.
			for (int i = 0; i < pt.Length; i++)
				if (rec.Contains(pt[i]))
					return true;
			return false;
		}
		#endregion
		#region Alignment

		static public ContentAlignment NearestAlignment(this Rectangle rec, Point pt)
		{
			// Splits the rectangle into thirds with integer division, so width 10 gives b = 3 and
			// a point counts as left when X <= Left + 3. The left and top tests run first, so when
			// bands overlap in a tiny rectangle, left and top win.
			int b = rec.Width / 3, h = rec.Height / 3;
			if (pt.X <= rec.Left + b) // left
				if (pt.Y <= rec.Top + h) return System.Drawing.ContentAlignment.TopLeft;
				else if (pt.Y >= rec.Bottom - h)  return System.Drawing.ContentAlignment.BottomLeft;
				else return System.Drawing.ContentAlignment.MiddleLeft;
			else if (pt.X >= rec.Right - b) // right
				if (pt.Y <= rec.Top + h)  return System.Drawing.ContentAlignment.TopRight;
				else if (pt.Y >= rec.Bottom - h) return System.Drawing.ContentAlignment.BottomRight;
				else  return System.Drawing.ContentAlignment.MiddleRight;
			else // center
				if (pt.Y <= rec.Top + h)  return System.Drawing.ContentAlignment.TopCenter;
				else if (pt.Y >= rec.Bottom - h)  return System.Drawing.ContentAlignment.BottomCenter ;
				else  return System.Drawing.ContentAlignment.MiddleCenter;
		}
		#endregion
		#region AboveOf, LeftOf, BelowOf, RightOf
		/// <summary>
		/// Rectangles are in a disjunctive relation 
		/// The rectangles have no point in common, rec is not fully empty
		/// This requires <paramref name="rec"/> and <paramref name="recEx"/>  normalized!
		/// </summary>
		static public bool Disjuctive(this Rectangle rec, Rectangle recEx)
		{
			// Both rectangles are normalized first, so their orientation does not affect the
			// result.
			rec=Normalize(rec); recEx=Normalize(recEx);
			return !(rec.Right >= recEx.Left && recEx.Right >= rec.Left &&
				rec.Top <= recEx.Bottom) || (recEx.Top > rec.Bottom);
		}

		/// <summary>
		/// Edges that touch do not count as above. Top must be strictly greater than the other
		/// rectangle's Bottom.
		/// </summary>
		static public bool AboveOf(this Rectangle recAbove, Rectangle recBelow)
		{
			return Normalize(recAbove).Top > Normalize(recBelow).Bottom;
		}
		
		/// <summary>
		/// The body is the same expression as AboveOf with the parameter roles swapped by name.
		/// </summary>
		static public bool BelowOf(this Rectangle recBelow, Rectangle recAbove)
		{
			return Normalize(recAbove).Top > Normalize(recBelow).Bottom;
		}

		static public bool RightOf(this Rectangle recRight, Rectangle recLeft)
		{
			// Strict comparison, so rectangles whose edges touch are not right of each other.
			return Normalize(recLeft).Right < Normalize(recRight).Left;
		}
		
		static public bool LeftOf(this Rectangle recLeft, Rectangle recRight)
		{
			return Normalize(recLeft).Right < Normalize(recRight).Left;
		}
		#endregion
		/// <summary>
		/// converts a rectangle to a rectangle
		/// </summary>
		static public RectangleF ToRectangleF(this Rectangle rec)
		{
			return new RectangleF(new PointF(rec.X, rec.Y), new SizeF(rec.Width, rec.Height));
		}

		/// <summary>
		/// returns true, if Width==0 AND Height==0
		/// </summary>
		static public bool IsFullyEmpty(this Rectangle rec)
		{
			return (rec.Width == 0 && rec.Height == 0);
		}

		/// <summary>
		/// Returns a polygon that is defined by the corners of the rectangle
		/// </summary>
		static public Polygon ToPolygon(this Rectangle rec)
		{
			return new Polygon(new Point[] { rec.TopLeft(), rec.TopRight(), rec.BottomRight(), rec.BottomLeft() });
		}

		/// <summary>
		/// to the envelopping square of the rectangle at position <paramref name="Align" />
		/// </summary>
		static public Rectangle ToSquareOuter(this Rectangle rec, ContentAlignment Align)
		{
			// The sign of the original width and height is kept, so a flipped rectangle yields a
			// square flipped the same way. Width 30 and height -10 give Length 30 and Size (30,
			// -30), anchored at the Align point of rec.
			int Length = Math.Max(Math.Abs(rec.Width), Math.Abs(rec.Height));
			return Point(rec, Align).ToRectangle(new Size(
				Math.Sign(rec.Width) * Length,
				Math.Sign(rec.Height) * Length), Align);
		}

		/// <summary>
		/// to the nearest square inside the rectangle at position <paramref name="Align" />
		/// </summary>
		static public Rectangle ToSquareInner(this Rectangle rec, ContentAlignment Align)
		{
			// Same anchoring and sign handling as ToSquareOuter, but uses the shorter side. Width
			// 30 and height -10 give Size (10, -10). A zero side gives a zero square.
			int Length = Math.Min(Math.Abs(rec.Width), Math.Abs(rec.Height));
			return Point(rec, Align).ToRectangle(new Size(
				Math.Sign(rec.Width) * Length, 
				Math.Sign(rec.Height) * Length), Align);
		}

		/// <summary>
		/// Normalizes the rectangle coordinates such that Width and Height are >=0.
		/// </summary>
		static public Rectangle Normalize(this Rectangle rec)
		{
			// Works on edge coordinates, so a negative Width or Height simply swaps the edges. For
			// example, X = 5 and Width = -3 give L = 5 and R = 2, which yields X = 2 and Width =
			// 3.
			int L=rec.X;
			int R=rec.X + rec.Width;
			int T=rec.Y;
			int B=rec.Y+rec.Height;

			// if one coordinate is int.MinValue, then we have to avoid overflow problems
			if(L == int.MinValue) L++;
			if(R == int.MinValue) R++;
			if(T == int.MinValue) T++;
			if(B == int.MinValue) B++;

			return new Rectangle(
				Math.Min(L, R),
				Math.Min(T, B),
				Math.Abs(R - L),
				Math.Abs(B - T));

		}

		/// <summary>
		/// restricts the Rectangle to <paramref name="Enclosure" />. 
		/// </summary>
		static public Rectangle Restrict(this Rectangle rec, Rectangle Enclosure)
		{
			return Restrict(rec.TopLeft(), Enclosure).ToRectangle(Restrict(rec.BottomRight(), Enclosure));
		}
		
		/// <summary>
		/// Moves the normalized Rectangle inside <paramref name="Enclosure"/> without changing its size.
		/// 
		/// If the rectangle is wider or higher than <paramref name="Enclosure"/>, it is centered in that direction.
		/// </summary>
		static public Rectangle RestrictLocation(this Rectangle rec, Rectangle Enclosure)
		{
			var recN=rec.Normalize(); // normalized rec
			var EnclosureN=Enclosure.Normalize(); // normalized envelop



			// if recN is wider than EnclosureN, restrict the x-location of rec to EnclosureN. The width of rec is not touched, The, resulting
			// left position is the middle of EnclosureN and recN.
		  	int Lx;
			// A rectangle wider than the enclosure is centred on it and sticks out on both sides.
			// With an enclosure spanning 0..100 and a width of 140, Lx = 0 + (100 - 140) / 2 =
			// -20.
			if(recN.Width > EnclosureN.Width) Lx=EnclosureN.Left + (EnclosureN.Width - recN.Width)/2;
			// otherwise restrict location of recN within EnclosureN
			else Lx = Math.Max(EnclosureN.Left, Math.Min(EnclosureN.Right - recN.Width, recN.Left));

			// as above for the top y-coordinate of recN to the y-range of EnclosureN
			int Ly;
			if(recN.Height > EnclosureN.Height) Ly=EnclosureN.Top + (EnclosureN.Height - recN.Height)/2;
			else Ly = Math.Max(EnclosureN.Top, Math.Min(EnclosureN.Bottom - recN.Height, recN.Top));
			
			// The result keeps the normalized size, so a rectangle with a negative width or height
			// comes back with positive extents.
			recN.Location = new Point(Lx, Ly);
			return recN;
		}

		/// <summary>
		/// shifts <paramref name="rec"/> towards <paramref name="CounterRectangle"/> in x- and y-direction,
		/// if <paramref name="CounterRectangle"/> extends beyond rec on one side only in that direction.
		/// </summary>
		static public Rectangle RestrictLocationMaximumOverlap(this Rectangle rec, Rectangle CounterRectangle)
		{
			// Horizontally, when CounterRectangle starts further left and also ends further left,
			// rec's left edge is moved onto CounterRectangle's left edge. In the mirrored case
			// rec's right edge is moved onto CounterRectangle's right edge. When CounterRectangle
			// sticks out on both sides or on neither side, x is unchanged.
			if (CounterRectangle.Left < rec.Left && CounterRectangle.Right < rec.Right)
				rec = rec.Shift(CounterRectangle.Left - rec.Left, 0);
			else if (CounterRectangle.Left > rec.Left && CounterRectangle.Right > rec.Right)
				rec = rec.Shift(CounterRectangle.Right - rec.Right, 0);

			// Vertically, when CounterRectangle lies higher, rec's bottom edge is moved onto
			// CounterRectangle's bottom. When it lies lower, rec's top is moved onto
			// CounterRectangle's top. Both inputs are used as given, without normalizing.
			if (CounterRectangle.Top < rec.Top && CounterRectangle.Bottom < rec.Bottom)
				rec = rec.Shift(0, CounterRectangle.Bottom - rec.Bottom);
			else if (CounterRectangle.Top > rec.Top && CounterRectangle.Bottom > rec.Bottom)
				rec = rec.Shift(0, CounterRectangle.Top - rec.Top);
			return rec;
		}


		/// <summary>
		/// returns a string that gets the corners
		/// </summary>
		static public string ToStringValue(this Rectangle rec)
		{
			return "[" + rec.Left.ToString() + " , " + rec.Right.ToString() + "] x [" + rec.Top.ToString() + " , " + rec.Bottom.ToString() + "]";
		}

		/// <summary>
		/// true, if the rectangle is square
		/// </summary>
		static public bool IsSquare(this Rectangle rec)
		{
			return (rec.Width == rec.Height);
		}

		/// <summary>
		/// returns the rectangle spanned from the corner <paramref name="ToCorner"/> to its opposite corner
		/// </summary>
		static public Rectangle MoveLocation(this Rectangle rec, AlignmentDiagonal ToCorner)
		{
			// TopLeft and any unlisted value return rec unchanged. The other corners build the
			// rectangle from that corner's point to the opposite corner's point.
			switch (ToCorner)
			{
				case AlignmentDiagonal.TopRight:
				case AlignmentDiagonal.BottomLeft:
				case AlignmentDiagonal.BottomRight:
					return Point(rec, ContentAlignment(ToCorner)).ToRectangle(Point(rec, ContentAlignment(Opposite(ToCorner))));
				default:
					return rec;
			}
		}

		/// <summary>
		/// Applies MoveLocation twice, first for FromCorner and then for ToCorner, so the order of
		/// the arguments matters.
		/// </summary>
		static public Rectangle MoveCorner(this Rectangle rec, AlignmentDiagonal FromCorner, AlignmentDiagonal ToCorner)
		{
			return rec.MoveLocation(FromCorner).MoveLocation(ToCorner);
		}

		/// <summary>
		/// the aspect ratio is Width/Height
		/// </summary>
		/// <param name="rec"></param>
		/// <returns></returns>
		static public float AspectRatio(this Rectangle rec)
		{
			// Float division, so a zero Height gives Infinity, or NaN when Width is also zero,
			// rather than throwing.
			return (float)rec.Width / (float)rec.Height;
		}

		/// <summary>
		/// the L2-norm ||TopLeft()-BottomRight()||
		/// </summary>
		static public float NormSqrt(this Rectangle rec)
		{
			return NormSqr(rec.TopLeft().Subtract(rec.BottomRight()));
		}

		/// <summary>
		/// the Linfty-norm ||TopLeft()-BottomRight()||
		/// </summary>
		static public float NormMax(this Rectangle rec)
		{
			return NormMax(rec.TopLeft().Subtract(rec.BottomRight()));
		}

		/// <summary>
		/// smallest rectangle such that rec1 and rec2 is inside this
		/// </summary>
		static public Rectangle ToEnvelope(this Rectangle rec1, Rectangle rec2)
		{
			// Normalizing first lets TopLeft and BottomRight be the real minimum and maximum
			// corners.
			rec1 = rec1.Normalize(); rec2 = rec2.Normalize();
			return Min(rec1.TopLeft(), rec2.TopLeft()).ToRectangle(Max(rec1.BottomRight(), rec2.BottomRight()));
		}

		/// <summary>
		/// smallest rectangle such that rec1 and all other rectangles is inside this
		/// </summary>
		static public Rectangle ToEnvelope(this Rectangle rec1, params Rectangle[] rec2)
		{
			// With an empty params array the result is the normalized rec1.
			var envelope=rec1.Normalize();
			for (int i = 0; i < rec2.Length; i++)
			{
				var rec=(rec2[i]).Normalize();
				envelope= 
					new Point(Math.Min(envelope.Left,rec.Left),Math.Min(envelope.Top,rec.Top)).
					ToRectangle(
						new Point(Math.Max(envelope.Right,rec.Right),Math.Max(envelope.Bottom,rec.Bottom))
						);
			}
			return envelope;
		}
		

		/// <summary>
		/// smallest rectangle such that rec and pt is inside this
		/// </summary>
		static public Rectangle ToEnvelope(this Rectangle rec, Point pt)
		{
			// Only rec is normalized, because a point has no orientation.
			rec = rec.Normalize();
			return Min(rec.TopLeft(), pt).ToRectangle(Max(rec.BottomRight(), pt));
		}

		/// <summary>
		/// rotates a rectangle coordinates by <paramref name="RotateFlipType" />
		/// 
		/// seems a rectangle has to be normalized!
		/// </summary>
		static public Rectangle RotateFlip(this Rectangle rec, RotateFlipType RotateFlipType)
		{
			// Only the two corners are rotated, each with the original size. The result is spanned
			// between their rotated positions.
			return rec.TopLeft().RotateFlip(RotateFlipType, rec.Size).ToRectangle(rec.BottomRight().RotateFlip(RotateFlipType, rec.Size));
		}

		#endregion // Rectangle
		#region RectangleF
		#region Basics

		/// <summary>
		/// the area covered by the rectangle
		/// </summary>
		static public float Area(this RectangleF recF)
		{
			// Abs makes the area non-negative for rectangles with a negative width or height.
			return Math.Abs(recF.Height * recF.Width);
		}

		/// <summary>
		/// returns the point at the left top of the rectangle
		/// </summary>
		static public PointF TopLeft(this RectangleF recF)
		{
			return new PointF(recF.Left, recF.Top);
		}

		/// <summary>
		/// returns the point at the left bottom of the rectangle
		/// </summary>
		static public PointF BottomLeft(this RectangleF recF)
		{
			return new PointF(recF.Left, recF.Bottom);
		}

		/// <summary>
		/// returns the middle point from the left boundary
		/// </summary>
		static public PointF MiddleLeft(this RectangleF recF)
		{
			return new PointF(recF.Left, (recF.Bottom + recF.Top) / 2);
		}

		/// <summary>
		/// returns the point at the right top of the rectangle
		/// </summary>
		static public PointF TopRight(this RectangleF recF)
		{
			return new PointF(recF.Right, recF.Top);
		}

		/// <summary>
		/// returns the point at the right bottom of the rectangle
		/// </summary>
		static public PointF BottomRight(this RectangleF recF)
		{
			return new PointF(recF.Right, recF.Bottom);
		}

		/// <summary>
		/// returns the middle point from the right boundary
		/// </summary>
		static public PointF MiddleRight(this RectangleF recF)
		{
			return new PointF(recF.Right, (recF.Bottom + recF.Top) / 2);
		}

		/// <summary>
		/// returns the point at the center of the top part of the rectangle
		/// </summary>
		static public PointF TopCenter(this RectangleF recF)
		{
			return new PointF((recF.Left + recF.Right) / 2, recF.Top);
		}

		/// <summary>
		/// returns the point at the center of the bottom part of the rectangle
		/// </summary>
		static public PointF BottomCenter(this RectangleF recF)
		{
			return new PointF((recF.Left + recF.Right) / 2, recF.Bottom);
		}

		/// <summary>
		/// returns the middle point of the rectangle
		/// </summary>
		static public PointF MiddleCenter(this RectangleF recF)
		{
			return new PointF((recF.Left + recF.Right) / 2, (recF.Bottom + recF.Top) / 2);
		}
		
		/// <summary>
		/// the coordinate of the center of the horizontally oriented boundaings Min x and Max x
		/// </summary>
		static public float Center(this RectangleF recF)
		{
			return (recF.Left + recF.Right) / 2;
		}

		/// <summary>
		/// the coordinate of the center of the vertically oriented boundaries Min y and Max y.
		/// </summary>
		static public float Middle(this RectangleF recF)
		{
			return (recF.Top + recF.Bottom) / 2;
		}

		/// <summary>
		/// the position of the rectangle according to <paramref name="Align" />.
		/// </summary>
		static public PointF PointF(this RectangleF recF, ContentAlignment Align)
		{
			// Any value outside the nine ContentAlignment members yields (0, 0).
			switch (Align)
			{
				case System.Drawing.ContentAlignment.TopLeft:
					return new PointF(recF.Left,recF.Top);
				case System.Drawing.ContentAlignment.TopCenter:
					return new PointF((recF.Left + recF.Right)/2, recF.Top);
				case System.Drawing.ContentAlignment.TopRight:
					return new PointF(recF.Right, recF.Top);
				case System.Drawing.ContentAlignment.MiddleLeft:
					return new PointF(recF.Left, (recF.Bottom + recF.Top) / 2);
				case System.Drawing.ContentAlignment.MiddleCenter:
					return new PointF((recF.Left + recF.Right)/2, (recF.Bottom + recF.Top) / 2);
				case System.Drawing.ContentAlignment.MiddleRight:
					return new PointF(recF.Right, (recF.Bottom + recF.Top) / 2);
				case System.Drawing.ContentAlignment.BottomLeft:
					return new PointF(recF.Left, recF.Bottom);
				case System.Drawing.ContentAlignment.BottomCenter:
					return new PointF((recF.Left + recF.Right) / 2, recF.Bottom);
				case System.Drawing.ContentAlignment.BottomRight:
					return new PointF(recF.Right, recF.Bottom);
				default:
					return new PointF();
			}
		}
		/// <summary>
		/// returns a rectangle of same size as recF, but the vertical position is <paramref name="y"/> with alignment <paramref name="Align"/>
		/// </summary>
		static public RectangleF Align(this RectangleF recF, float y, VerticalAlignment Align)
		{
			// Keeps Left and moves only vertically. The point (Left, y) is interpreted with the
			// left variant of the requested vertical alignment.
			return new PointF(recF.Left, y).ToRectangle(recF.Size, Align.ContentAlignment(System.Windows.Forms.HorizontalAlignment.Left));
		}

		/// <summary>
		/// returns a rectangle of same size as recF, but the horizontal position is <paramref name="x"/> with alignment <paramref name="Align"/>
		/// </summary>
		static public RectangleF Align(this RectangleF recF, float x, HorizontalAlignment Align)
		{
			return new PointF(x,recF.Top).ToRectangle(recF.Size,Align.ContentAlignment(BasicsWinCtrl.VerticalAlignment.Top));
		}

		/// <summary>
		/// the abscissa value of the rectangle side <paramref name="Align" /> .
		/// 
		/// Can be [left, (left+right)/2, right]
		/// </summary>
		static public float x(this RectangleF recF, HorizontalAlignment Align)
		{
			// A value outside Left, Center and Right falls through to 0.
			switch (Align)
			{
				case System.Windows.Forms.HorizontalAlignment.Left: 
					return recF.Left;
				case System.Windows.Forms.HorizontalAlignment.Center: 
					return (recF.Left + recF.Right) / 2;
				case System.Windows.Forms.HorizontalAlignment.Right:
					return recF.Right;
			}
			return 0;
		}

		/// <summary>
		/// the ordinate value of the rectangle side <paramref name="Align" /> .
		/// 
		/// Can be [top, (top+bottom)/2, bottom].
		/// </summary>
		static public float y(this RectangleF recF, VerticalAlignment Align)
		{
			// A value outside Top, Middle and Bottom falls through to 0.
			switch (Align)
			{
				case BasicsWinCtrl.VerticalAlignment.Top: 
					return recF.Top;
				case BasicsWinCtrl.VerticalAlignment.Middle:
					return (recF.Top + recF.Bottom) / 2;
				case BasicsWinCtrl.VerticalAlignment.Bottom: 
					return recF.Bottom;
			}
			return 0;
		}
		/// <summary>
		/// scales this rectangle in order to get its coordinates and size relative to ScaleTo.
		/// 
		/// Assumes all data are normalized.
		/// </summary>
		static public RectangleF Scale(this RectangleF recF, RectangleF ScaleTo)
		{
			// The location and the size are scaled separately against ScaleTo.
			return new RectangleF(new PointF(recF.X,recF.Y).Scale(ScaleTo),recF.Size.Scale(ScaleTo));
		}
		/// <summary>
		/// shifts the rectangle in x- and y-direction by <paramref name="dx"/> and <paramref name="dy"/>
		/// </summary>
		static public RectangleF Shift(this RectangleF recF, float dx, float dy)
		{
			return new RectangleF(recF.X + dx, recF.Y + dy, recF.Width, recF.Height);
		}

		/// <summary>
		/// shifts the rectangle in x- and y-direction by a point
		/// </summary>
		static public RectangleF Shift(this RectangleF recF, PointF ptF)
		{
			return recF.Shift(ptF.X, ptF.Y);
		}
		#endregion
		#region Grow and Shrink

		/// <summary>
		/// grows the rectangle boundary <paramref name="Amount"/> into the interior
		/// </summary>
		static public RectangleF Shrink(this RectangleF recF, float Amount)
		{
			// Each side moves inward by Amount, so the width shrinks by 2 * Amount. Width 10 with
			// Amount 3 gives width 4. An Amount above half the width gives a negative width.
			return new RectangleF(recF.X + Amount, recF.Y + Amount, recF.Width - 2 * Amount, recF.Height - 2 * Amount);
		}

		/// <summary>
		/// grows the rectangle boundary <paramref name="Amount"/> away from the boundary
		/// </summary>
		static public RectangleF Grow(this RectangleF recF, float Amount)
		{
			return new RectangleF(recF.X - Amount, recF.Y - Amount, recF.Width + 2 * Amount, recF.Height + 2 * Amount);
		}

		/// <summary>
		/// shrinks the rectangle at side <paramref name="Align" /> for <paramref name="Amount"/> 
		/// </summary>
		static public RectangleF Shrink(this RectangleF recF, float Amount, AlignmentDirection Align)
		{
			switch (Align)
			{
				// Only the named side moves. For Top, Y grows and Height shrinks, so Bottom stays
				// fixed. For Right and Bottom only the size changes.
				case AlignmentDirection.Top: return new RectangleF(recF.X, recF.Y + Amount, recF.Width, recF.Height - Amount);
				case AlignmentDirection.Left: return new RectangleF(recF.X + Amount, recF.Y, recF.Width - Amount, recF.Height);
				case AlignmentDirection.Right: return new RectangleF(recF.X, recF.Y, recF.Width - Amount, recF.Height);
				case AlignmentDirection.Bottom: return new RectangleF(recF.X, recF.Y, recF.Width, recF.Height - Amount);
				default: return new RectangleF(recF.Location, recF.Size);
			}
		}

		/// <summary>
		/// grows the rectangle at side <paramref name="Align" /> for <paramref name="Amount"/>  
		/// </summary>
		static public RectangleF Grow(this RectangleF recF, float Amount, AlignmentDirection Align)
		{
			switch (Align)
			{
				// For Top and Left the location moves outward and the size grows by the same
				// Amount, so the opposite side stays put.
				case AlignmentDirection.Top: return new RectangleF(recF.X, recF.Y - Amount, recF.Width, recF.Height + Amount);
				case AlignmentDirection.Left: return new RectangleF(recF.X - Amount, recF.Y, recF.Width + Amount, recF.Height);
				case AlignmentDirection.Right: return new RectangleF(recF.X, recF.Y, recF.Width + Amount, recF.Height);
				case AlignmentDirection.Bottom: return new RectangleF(recF.X, recF.Y, recF.Width, recF.Height + Amount);
				default: return new RectangleF(recF.Location, recF.Size);
			}
		}
		
		/// <summary>
		/// same as void Grow(this RectangleF recF, float Amount), but with different amounts in horizontal and vertical direction
		/// </summary>
		static public RectangleF Shrink(this RectangleF recF, float dx, float dy)
		{
			return new RectangleF(recF.X + dx, recF.Y + dy, recF.Width - 2 * dx, recF.Height - 2 * dy);
		}

		/// <summary>
		/// same as void Grow(this RectangleF recF, float Amount), but with different amounts in horizontal and vertical direction
		/// </summary>
		static public RectangleF Grow(this RectangleF recF, float dx, float dy)
		{
			return new RectangleF(recF.X - dx, recF.Y - dy, recF.Width + 2 * dx, recF.Height + 2 * dy);
		}

		/// <summary>
		/// grows the height and width relative to its own width and height - not to an absolute scale
		/// </summary>
		static public RectangleF GrowRelative(this RectangleF recF, float dX, float dY)
		{
			// The amounts are fractions of the current size, applied on each side. Width 100 with
			// dX 0.1 grows by 10 per side, to 120.
			return recF.Grow(recF.Width * dX, recF.Height * dY);
		}

		/// <summary>
		/// shrinks the width and height relative to its own width and height - not to an absolute scale
		/// </summary>
		static public RectangleF ShrinkRelative(this RectangleF recF, float dX, float dY)
		{
			return recF.Shrink(recF.Width * dX, recF.Height * dY);
		}
		
		/// <summary>
		/// shrinks the rectangle in all directions by the amount <paramref name="pd" />
		/// </summary>
		static public RectangleF Shrink(this RectangleF recF, Padding pd)
		{
			// Padding.Size is Left + Right by Top + Bottom, so Bottom and Right move inward by
			// their own padding.
			return new RectangleF(recF.X + pd.Left, recF.Y + pd.Top, recF.Width - pd.Size.Width, recF.Height - pd.Size.Height);
		}

		/// <summary>
		/// grows the rectangle in all directions by the amount <paramref name="pd" />
		/// </summary>
		static public RectangleF Grow(this RectangleF recF, Padding pd)
		{
			return new RectangleF(recF.X - pd.Left, recF.Y - pd.Top, recF.Width + pd.Size.Width, recF.Height + pd.Size.Height);
		}
		
		/// <summary>
		/// grows the rectangle Left, Top, Right, Bottom units on ecah respective side
		/// </summary>
		static public RectangleF Grow(this RectangleF recF, float Left, float Top, float Right, float Bottom)
		{
			// The width grows by Left + Right, so the right edge moves out by exactly Right.
			return new RectangleF(recF.X - Left, recF.Y - Top, recF.Width + (Left + Right), recF.Height + (Top + Bottom));
		}
		#endregion
		#region Geometric Stuff

		/// <summary>
		/// returns the points of the rectangle in the order [TopLeft, TopRight, BottomRight, BottomLeft]
		/// </summary>
		static public PointF[] Points(this RectangleF recF)
		{
			// The corners run clockwise on screen, where y grows downward. Lines and ToPolygon
			// rely on this order.
			return new PointF[] { recF.TopLeft(), recF.TopRight(), recF.BottomRight(), recF.BottomLeft() };
		}

		/// <summary>
		/// extracts the lines that describes the rectangle [Top, Right, Bottom, Left]
		/// </summary>
		static public LineF[] Lines(this RectangleF recF)
		{
			PointF[] pt = recF.Points();
			// Each line runs from one corner to the next, giving a closed clockwise loop of Top,
			// Right, Bottom and Left.
			return new LineF[] { new LineF(new PointF[] { pt[0], pt[1] }), new LineF(new PointF[] { pt[1], pt[2] }), new LineF(new PointF[] { pt[2], pt[3] }), new LineF(new PointF[] { pt[3], pt[0] }) };
		}

		/// <summary>
		/// returns the top [bottom,left, right] line of the rectangle as a line
		/// </summary>
		static public LineF Line(this RectangleF recF, AlignmentDirection AlignmentDirection)
		{
			switch (AlignmentDirection)
			{
				// The directions follow the same clockwise loop: Bottom runs right to left and
				// Left runs bottom to top.
				case AlignmentDirection.Top: return new LineF(new PointF[] { recF.TopLeft(), recF.TopRight() });
				case AlignmentDirection.Bottom: return new LineF(new PointF[] { recF.BottomRight(), recF.BottomLeft() });
				case AlignmentDirection.Left: return new LineF(new PointF[] { recF.BottomLeft(), recF.TopLeft() });
				case AlignmentDirection.Right: return new LineF(new PointF[] { recF.TopRight(), recF.BottomRight() });
				default: return LineF.Empty;
			}
		}
		
		/// <summary>
		/// calculates the path for a rounded rectangle
		/// </summary>
		/// <param name="recF"></param>
		/// <param name="radius"> the radius of the inscribed circle</param>
		/// <returns></returns>
		static public GraphicsPath PathRoundRectangle(this RectangleF recF, float radius)
		{
			// Same construction as the integer overload, but (width - 1) / 2 is a float division
			// here. Width 10 therefore allows a radius of 4.5 instead of 4.
			var path = new GraphicsPath();
			// Extract rectangle properties
			float x = recF.X;
			float y = recF.Y;
			float width = recF.Width;
			float height = recF.Height;

			// Ensure radius is reasonable in relation to rectangle
			float r2 = Math.Min((width - 1) / 2, Math.Min((height - 1) / 2, radius));

			// If it's not possible to make a round rectangle then just make a normal one
			if (height < 2 || width < 2 || r2 < 2)
				path.AddRectangle(recF);
			else
			{
				// Make diameter of the inscribed circle
				float diameter = r2 + r2;

				// Create rounded rectangle
				path.AddArc(x + width - diameter, y, diameter, diameter, 270, 90);
				path.AddArc(x + width - diameter, y + height - diameter, diameter, diameter, 0, 90);
				path.AddArc(x, y + height - diameter, diameter, diameter, 90, 90);
				path.AddArc(x, y, diameter, diameter, 180, 90);
				path.CloseFigure();
			}
			return path;
		}
		#endregion
		#region Contains

		/// <summary>
		/// returns true, if x - coordinate of pt is enclosed by [pt.left, pt.right]
		/// </summary>
		static public bool ContainsX(this RectangleF recF, PointF pt)
		{
			return pt.X >= recF.X && pt.X <= recF.X + recF.Width;
		}

		/// <summary>
		/// returns true, if x-coordniate of pt is enclosed by [pt.left, pt.right]
		/// </summary>
		static public bool ContainsX(this RectangleF recF, float pt_X)
		{
			return pt_X >= recF.X && pt_X <= recF.X + recF.Width;
		}

		/// <summary>
		/// returns true, if y - coordinate of pt is enclosed by [pt.Top, pt.Bottom]
		/// </summary>
		static public bool ContainsY(this RectangleF recF, PointF pt)
		{
			return (pt.Y >= recF.Y && pt.Y <= recF.Y + recF.Height);
		}

		/// <summary>
		/// returns true, if y-coordniate of pt is enclosed by [pt.Top, pt.Bottom]
		/// </summary>
		static public bool ContainsY(this RectangleF recF, float pt_Y)
		{
			return (pt_Y >= recF.Y && pt_Y <= recF.Y + recF.Height);
		}

		/// <summary>
		/// returns true, if all points are inside this rectangle
		/// </summary>
		static public bool ContainsAll(this RectangleF recF, params PointF[] pt)
		{
			for (int i = 0; i < pt.Length; i++)
				if (!(recF.Contains(pt[i])))
					return false;
			return true;
		}

		/// <summary>
		/// returns true, if one point is inside this rectangle
		/// </summary>
		static public bool ContainsOne(this RectangleF recF, params PointF[] pt)
		{
			for (int i = 0; i < pt.Length; i++)
				if (recF.Contains(pt[i]))
					return true;
			return false;
		}
		#endregion
		#region Alignment
		/// <summary>
		/// determines the corner, side middle, center of a point ptF that is nearest to ptF
		/// </summary>
		static public ContentAlignment NearestAlignment(this RectangleF recF, PointF ptF)
		{
			// Float version of the thirds split. The band borders are inclusive, so a point
			// exactly on Left + b still counts as left.
			float b = recF.Width / 3, h = recF.Height / 3;
			if (ptF.X <= recF.Left + b) // left
				if (ptF.Y <= recF.Top + h) return System.Drawing.ContentAlignment.TopLeft;
				else if (ptF.Y >= recF.Bottom - h)  return System.Drawing.ContentAlignment.BottomLeft;
				else return System.Drawing.ContentAlignment.MiddleLeft;
			else if (ptF.X >= recF.Right - b) // right
				if (ptF.Y <= recF.Top + h)  return System.Drawing.ContentAlignment.TopRight;
				else if (ptF.Y >= recF.Bottom - h) return System.Drawing.ContentAlignment.BottomRight;
				else  return System.Drawing.ContentAlignment.MiddleRight;
			else // center
				if (ptF.Y <= recF.Top + h)  return System.Drawing.ContentAlignment.TopCenter;
				else if (ptF.Y >= recF.Bottom - h)  return System.Drawing.ContentAlignment.BottomCenter ;
				else  return System.Drawing.ContentAlignment.MiddleCenter;
		}

		/// <summary>
		/// determines the point ptF that is nearst to ptF.
		/// </summary>
		static public PointF NearestPoint(this RectangleF recF, PointF ptF)
		{
			// Clamps each coordinate between the smaller and the larger edge, so it also works for
			// rectangles that are not normalized. A point inside the rectangle is returned
			// unchanged.
			return new PointF(
				Math.Min(Math.Max(recF.Left, recF.Right), Math.Max(Math.Min(recF.Left, recF.Right), ptF.X)),
				Math.Min(Math.Max(recF.Top, recF.Bottom), Math.Max(Math.Min(recF.Top, recF.Bottom), ptF.Y)));
		}

		/// <summary>
		/// calculates the shortest norm-distance between ptF and the border
		/// </summary>
		static public float NormDistanceToBorder(this RectangleF recF, PointF ptF)
		{
			return recF.ToPolygon().NormDistanceToBorder(ptF);
		}
		#endregion
		#region RectangleRelationship Disjuctive, AboveOf, BelowOf, LeftOf, RightOf
		/// <summary>
		/// opposite of Overlap!!
		/// 
		/// the two rectangles have no point in common, rec is not fully empty
		/// 
		/// BORDERS ARE COUNTERED!
		/// </summary>
		static public bool Disjuctive(this RectangleF recF, RectangleF recEx)
		{
			recF=recF.Normalize(); recEx=recEx.Normalize();
			return !(recF.Right >= recEx.Left && recEx.Right >= recF.Left &&
				recF.Top <= recEx.Bottom) || (recEx.Top > recF.Bottom);
		}
		#endregion

		#region Conversation RectangleF --> Rectangle
		/// <summary>
		/// conversion into a Rectangle
		/// </summary>
		static public Rectangle ToRectangle(this RectangleF recF)
		{
			return new Rectangle(new Point(recF.X.ToInt(), recF.Y.ToInt()), new Size(recF.Width.ToInt(), recF.Height.ToInt()));
		}

		/// <summary>
		/// converts float coordinates to int coordinates in such a way that the resulting rectangle covers the original rectangle s.t. all pixels are inside the original rectangle.
		/// Converts all boundaries to their nearest integers such that the pixel region encloses the original (float value) region  
		/// </summary>
		static public Rectangle ToRectangleOuter(this RectangleF recF)
		{
			// Normalizing first ensures Left and Top are rounded down and Right and Bottom rounded
			// up, regardless of the sign of the width.
			recF = recF.Normalize();
			return System.Drawing.Rectangle.FromLTRB(recF.Left.ToIntMin(), recF.Top.ToIntMin(), recF.Right.ToIntMax(), recF.Bottom.ToIntMax());
		}

		/// <summary>
		/// converts float coordinates to int coordinates in such a way that the resulting rectangle is covered by the original rectange s.t. all pixels are inside the original rectangle.
		/// Converts all boundaries to their nearest integers such that the pixel region is enclosed in the original (float value) region. 
		/// Empty, if impossible
		/// </summary>
		static public Rectangle ToRectangleInner(this RectangleF recF)
		{
			recF=recF.Normalize();
			// Rounds inward, so a rectangle narrower than one pixel gives Right < Left.
			Rectangle pix= System.Drawing.Rectangle.FromLTRB(recF.Left.ToIntMax(), recF.Top.ToIntMax(), recF.Right.ToIntMin(), recF.Bottom.ToIntMin()); 
			// Only a negative extent yields Empty. A zero width or height is returned as is.
			if(pix.Width < 0 || pix.Height < 0) 	return System.Drawing.Rectangle.Empty; else return pix;
		}
		#endregion

		#region Conversion RectangleF --> Polygon

		/// <summary>
		/// returns a polygon that is defined by the corner points of the rectangle
		/// </summary>
		static public PolygonF ToPolygon(this RectangleF recF)
		{
			return new PolygonF(new PointF[] { recF.TopLeft(), recF.TopRight(), recF.BottomRight(), recF.BottomLeft() });
		}
		
		#endregion
		#region Units and Conversion

		/// <summary>
		/// from metric to SI: uses <c>1m:=1e6µm</c>
		/// </summary>
		static public RectangleF ToSI(this RectangleF recF, Basics.IUnitCast UnitCast)
		{
			return new RectangleF(recF.Location.ToSI(UnitCast), recF.Size.ToSI(UnitCast));
		}

		/// <summary>
		/// from SI to metric: uses <c>1m:=1e6µm</c>
		/// </summary>
		static public RectangleF FromSI(this RectangleF recF, Basics.IUnitCast UnitCast)
		{
			return new RectangleF(recF.Location.FromSI(UnitCast), recF.Size.FromSI(UnitCast));
		}
		static public RectangleF ToLength(this RectangleF recF, PointF ResolutionDpi)
		{
			// Converts dots per inch to dots per metre, so dividing pixel values by it gives
			// lengths in metres.
			PointF dpm = ResolutionDpi.FromSI(Basics.Unit.Resolution["dpm"]);
			return new RectangleF(recF.X / dpm.X, recF.Y / dpm.Y, recF.Width / dpm.X, recF.Height / dpm.Y);
		}
		static public RectangleF ToPixelFromLength(this RectangleF recF_m, PointF ResolutionDpi)
		{
			PointF dpm = ResolutionDpi.FromSI(Basics.Unit.Resolution["dpm"]);
			// The inverse of ToLength: metres times dots per metre gives pixels.
			return new RectangleF(recF_m.X * dpm.X, recF_m.Y * dpm.Y, recF_m.Width * dpm.X, recF_m.Height * dpm.Y);

		}
		static public RectangleF ToAxisUnit(this RectangleF recF, AxisUnitModes AxisUnitMode, PointF ResolutionDpi, RectangleF Envelope)
		{
			// Any mode other than Length or Relative returns an unchanged copy.
			switch (AxisUnitMode)
			{
				case AxisUnitModes.Length: return recF.ToLength(ResolutionDpi);
				case AxisUnitModes.Relative: return recF.ToRelative(Envelope);
				default: return new RectangleF(recF.Location, recF.Size);
			}
		}
		static public RectangleF ToPixelFromAxisUnit(this RectangleF recF, AxisUnitModes AxisUnitMode, PointF ResolutionDpi, RectangleF Envelope)
		{
			// Relative values are mapped back through Scale against Envelope. This mirrors
			// ToRelative used in ToAxisUnit.
			switch (AxisUnitMode)
			{
				case AxisUnitModes.Length: return recF.ToPixelFromLength(ResolutionDpi);
				case AxisUnitModes.Relative: return recF.Scale(Envelope);
				default: return new RectangleF(recF.Location, recF.Size);
			}

		}
		#endregion
		#region Transition

		/// <summary>
		/// converts a rectangle in pixel coordinate to a rectangle in image coordinates
		/// </summary>
		static public RectangleF FromRectangleImage(this RectangleF recF, ICoordinateTransitionF trans)
		{
			// Only TopLeft and BottomRight are transformed, so a transition that rotates would not
			// give the true bounds.
			return trans.ImagePointFrom(recF.TopLeft()).ToRectangle(trans.ImagePointFrom(recF.BottomRight()));
		}
		
		/// <summary>
		/// converts a rectangle in image coordinates to a rectangle in pixel coordinates
		/// </summary>
		static public RectangleF ToRectangleImage(this RectangleF recF, ICoordinateTransitionF trans)
		{
			return trans.ImagePointTo(recF.TopLeft()).ToRectangle(trans.ImagePointTo(recF.BottomRight()));
		}
		#endregion

		#region COMPATIBILITY
		
		/// <summary>
		/// converts a rectangle in pixel coordinate to a rectangle in image coordinates
		/// </summary>
		static public RectangleF FromRectangleImage(this Rectangle rec, ICoordinateTransition trans)
		{
			// Integer corners go through ICoordinateTransition and produce a float rectangle in
			// image coordinates.
			return trans.ImagePointFrom(rec.TopLeft()).ToRectangle(trans.ImagePointFrom(rec.BottomRight()));
		}
		#endregion // COMPATIBILITY
		#endregion // RectangleF
	}
}
