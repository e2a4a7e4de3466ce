using Basics;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Static class for System.Drawing extensions
    /// </summary>
    public static partial class DrawingFormsExtensions
    {
        // Extension methods for ellipses and circles

        /// <summary>
        /// Draws an elliptical arc defined by <see cref="EllipticalArcF"/> in a <see cref="Graphics"/> object.
        /// </summary>
        /// <param name="graphics">Target <see cref="Graphics"/> object</param>
        /// <param name="pen">The <see cref="Pen"/> used to draw the ellipse</param>
        /// <param name="arc">The <see cref="EllipticalArcF"/> defining the trajectory</param>
        public static void DrawEllipticalArcF(this System.Drawing.Graphics graphics, System.Drawing.Pen pen, EllipticalArcF arc)
        {
            RectangleF Rec = BasicsWinCtrl.DrawingFormsExtensions.ToRectangle(System.Drawing.PointF.Empty, new SizeF(2 * arc.RadiusMajor, 2 * arc.RadiusMinor), System.Drawing.ContentAlignment.MiddleCenter);
            float FociAngleDeg = arc.FociAngleDeg;
            // The ellipse is drawn centred at the origin in a frame rotated by the focal axis
            // angle. The rotation is undone before the translation, in reverse order, to restore
            // the caller's transform.
            graphics.TranslateTransform(arc.MiddleCenter.X, arc.MiddleCenter.Y);
            graphics.RotateTransform(FociAngleDeg);
            graphics.DrawArc(pen, Rec, arc.StartAngleDeg, arc.SweepAngleDeg);
            graphics.RotateTransform(-FociAngleDeg);
            graphics.TranslateTransform(-arc.MiddleCenter.X, -arc.MiddleCenter.Y);
        }

        /// <summary>
        /// Draws an ellipse defined by its focal points and FocusAxisRadius in a <see cref="Graphics"/> object.
        /// The FocusAxisRadius must be greater than half the distance of the focal points, otherwise nothing is drawn.
        /// </summary>
        /// <param name="graphics">Target <see cref="Graphics"/> object</param>
        /// <param name="pen">The <see cref="Pen"/> used to draw the ellipse</param>
        /// <param name="Focus1">1st <see cref="Focus"/> point</param>
        /// <param name="Focus2">2nd <see cref="Focus"/> point</param>
        /// <param name="FocusAxisRadius">Radius of the FocusAxis ellipse</param>
        public static void DrawEllipse(this System.Drawing.Graphics graphics, System.Drawing.Pen pen, PointF Focus1, PointF Focus2, float FocusAxisRadius)
        {
            float Dist2 = BasicsWinCtrl.DrawingFormsExtensions.NormSqr(Subtract(Focus1, Focus2));
            if (2 * FocusAxisRadius < Dist2) return;
            PointF Center = new PointF() { X = 0.5f * (Focus1.X + Focus2.X), Y = 0.5f * (Focus1.Y + Focus2.Y) };
            float a = FocusAxisRadius;
            float b = (System.Math.Sqrt(FocusAxisRadius * FocusAxisRadius - 0.25 * Dist2 * Dist2)).ToFloat();
            // defining ellipse in PolarF coordinates
            RectangleF Rec = new RectangleF(-a, -b, 2 * a, 2 * b);
            float FociAngleDeg = ToPointPolarF(Subtract(Focus1, Focus2)).AlphaDeg;
            // The ellipse is laid out axis-aligned around the origin. The frame is then moved to
            // the midpoint of the foci and rotated so that the major axis runs along the line
            // between them.
            graphics.TranslateTransform(Center.X, Center.Y);
            graphics.RotateTransform(FociAngleDeg);
            graphics.DrawEllipse(pen, Rec);
            // The rotation and translation are reversed in opposite order to how they were
            // applied. Swapping the two steps would leave the caller's transform shifted.
            graphics.RotateTransform(-FociAngleDeg);
            graphics.TranslateTransform(-Center.X, -Center.Y);
        }

        /// <summary>
        /// Fills an ellipse defined by its focal points and FocusAxisRadius in a <see cref="Graphics"/> object.
        /// The FocusAxisRadius must be greater than half the distance of the focal points, otherwise nothing is drawn.
        /// </summary>
        /// <param name="graphics">Target <see cref="Graphics"/> object</param>
        /// <param name="brush">The <see cref="Brush"/> used to fill the ellipse</param>
        /// <param name="Focus1">1st <see cref="Focus"/> point</param>
        /// <param name="Focus2">2nd <see cref="Focus"/> point</param>
        /// <param name="FocusAxisRadius">Radius of the FocusAxis ellipse</param>
        public static void FillEllipse(this System.Drawing.Graphics graphics, System.Drawing.Brush brush, PointF Focus1, PointF Focus2, float FocusAxisRadius)
        {
            float Dist2 = BasicsWinCtrl.DrawingFormsExtensions.NormSqr(Subtract(Focus1, Focus2));
            if (2 * FocusAxisRadius < Dist2) return;
            PointF Center = new PointF() { X = 0.5f * (Focus1.X + Focus2.X), Y = 0.5f * (Focus1.Y + Focus2.Y) };
            float a = FocusAxisRadius;
            float b = (System.Math.Sqrt(FocusAxisRadius * FocusAxisRadius - 0.25 * Dist2 * Dist2)).ToFloat();
            // defining ellipse in PolarF coordinates
            RectangleF Rec = new RectangleF(-a, -b, 2 * a, 2 * b);
            float FociAngleDeg = ToPointPolarF(Subtract(Focus1, Focus2)).AlphaDeg;
            // The translate, rotate and reverse steps are the same as in DrawEllipse, so the
            // filled shape matches the outline.
            graphics.TranslateTransform(Center.X, Center.Y);
            graphics.RotateTransform(FociAngleDeg);
            graphics.FillEllipse(brush, Rec);
            graphics.RotateTransform(-FociAngleDeg);
            graphics.TranslateTransform(-Center.X, -Center.Y);
        }

        /// <summary>
        /// Draws an <see cref="EllipticalArcF"/> in a <see cref="Graphics"/> object.
        /// </summary>
        /// <param name="graphics">Target <see cref="Graphics"/> object</param>
        /// <param name="pen">The <see cref="Pen"/> used to draw the ellipse</param>
        /// <param name="Ellipse">The<seealso cref= EllipticalArcF()/> object to draw</param>
        public static void DrawEllipse(this System.Drawing.Graphics graphics, System.Drawing.Pen pen, EllipticalArcF Ellipse)
        {
            // Only the foci and the major radius are passed on. Start and sweep angles are
            // ignored, so the full ellipse is drawn.
            graphics.DrawEllipse(pen, Ellipse.Focus1, Ellipse.Focus2, Ellipse.RadiusMajor);
        }

        /// <summary>
        /// Fills an <see cref="EllipticalArcF"/> in a <see cref="Graphics"/> object.
        /// </summary>
        /// <param name="graphics">Target <see cref="Graphics"/> object</param>
        /// <param name="brush">The <see cref="Brush"/> used to fill the ellipse</param>
        /// <param name="Ellipse">The <seealso cref= EllipticalArcF()/> object to fille</param>
        public static void FillEllipse(this System.Drawing.Graphics graphics, System.Drawing.Brush brush, EllipticalArcF Ellipse)
        {
            // Start and sweep angles are ignored here as well, so the whole ellipse is filled.
            graphics.FillEllipse(brush, Ellipse.Focus1, Ellipse.Focus2, Ellipse.RadiusMajor);
        }

        /// <summary>
        /// Draws a rectangle with location, width, and height from the <see cref="RectangleF"/> object.
        /// </summary>
        /// <param name="graphics">Target <see cref="Graphics"/> object</param>
        /// <param name="pen">The <see cref="Pen"/> used to draw the rectangle</param>
        /// <param name="rec">The <see cref="RectangleF"/> rectangle to draw</param>
        public static void DrawRectangle(this System.Drawing.Graphics graphics, System.Drawing.Pen pen, RectangleF rec)
        {
            graphics.DrawRectangle(pen, rec.X, rec.Y, rec.Width, rec.Height);
        }


        // Extension methods for rounding corners

        /// <summary>
        /// Fills a rounded rectangle with radius = <paramref name="radius"/>
        /// from a <see cref="Rectangle"/>.
        /// </summary>
        /// <param name="graphics"><see cref="Graphics"/> to fill to</param>
        /// <param name="brush"><see cref="Brush"/> giving pattern and color</param>
        /// <param name="rec"><see cref="Rectangle"/> defining upper left corner,
        /// width, and height</param>
        /// <param name="radius">Radius</param>
        public static void FillRoundRectangle(this System.Drawing.Graphics graphics, System.Drawing.Brush brush, Rectangle rec, float radius)
        {
            graphics.FillPath(brush, PathRoundRectangle(rec, radius));
        }
        /// <summary>
        /// Draws a rounded rectangle with radius = <paramref name="radius"/>
        /// from a <see cref="Rectangle"/>.
        /// </summary>
        /// <param name="graphics"><see cref="Graphics"/> to draw to</param>
        /// <param name="pen"><see cref="Pen"/> giving pattern and color</param>
        /// <param name="rec"><see cref="Rectangle"/> defining upper left corner,
        /// width, and height</param>
        /// <param name="radius">Radius</param>
        public static void DrawRoundRectangle(this System.Drawing.Graphics graphics, System.Drawing.Pen pen, Rectangle rec, float radius)
        {
            graphics.DrawPath(pen, PathRoundRectangle(rec, radius));
        }

        /// <summary>
        /// Fills a triangle defined by a <see cref="Triangle"/> object given a brush.
        /// </summary>
        /// <param name="graphics">Target <see cref="Graphics"/> object</param>
        /// <param name="brush">The <see cref="Brush"/> used to fill the triangle</param>
        /// <param name="triangle">The <see cref="Triangle"/> to fill</param>
        public static void FillTriangle(this System.Drawing.Graphics graphics, System.Drawing.Brush brush, Triangle triangle)
        {
            graphics.FillPolygon(brush, triangle.Points);
        }

        /// <summary>
        /// Draws a triangle defined by a <see cref="Triangle"/> object.
        /// </summary>
        /// <param name="graphics">Target <see cref="Graphics"/> object</param>
        /// <param name="pen">The <see cref="Pen"/> used to draw the edges of the triangle</param>
        /// <param name="triangle">The <see cref="Triangle"/> to draw</param>
        public static void DrawTriangle(this System.Drawing.Graphics graphics, System.Drawing.Pen pen, Triangle triangle)
        {
            // The closed vertex list from ~Lines is drawn with DrawLines, so all three edges are
            // stroked.
            graphics.DrawLines(pen, ~triangle.Lines);
        }

        /// <summary>
        /// Draws a triangle defined by a <see cref="TriangleF"/> object.
        /// </summary>
        /// <param name="graphics">Target <see cref="Graphics"/> object</param>
        /// <param name="pen">The <see cref="Pen"/> used to draw the edges of the triangle</param>
        /// <param name="triangle">The <see cref="TriangleF"/> to draw</param>
        public static void DrawTriangle(this System.Drawing.Graphics graphics, System.Drawing.Pen pen, TriangleF triangle)
        {
            graphics.DrawLines(pen, ~triangle.Lines);
        }

        /// <summary>
        /// Draws a pointer head defined by the base point where the pointer "tail" ends and by the tip point where the pointer head ends, and by the length of the short base AspectRatio times the pointer length
        /// </summary>
        /// <param name="pen">Pen to draw</param>
        /// <param name="PointerBase">Base point of the pointer head</param>
        /// <param name="PointerPeak">Tip point of the pointer head</param>
        /// <param name="PointerAspectRatio">Ratio of the short base to the pointer length</param>
        public static void DrawPointerHead(this System.Drawing.Graphics graphics, System.Drawing.Pen pen, PointF PointerBase, PointF PointerPeak, float PointerAspectRatio)
        {
            PointF Rel = Subtract(PointerPeak, PointerBase);
            // pl is the length of the head and hlh is the width of its base, AspectRatio times pl.
            // For example, pl = 10 with a ratio of 0.4 gives a base 4 units wide, centred on the
            // axis.
            float pl = NormSqr(Rel);
            float hlh = PointerAspectRatio * pl;
            // The head is built with its base on the y-axis and its tip on the positive x-axis. It
            // is then rotated to the direction from base to peak and moved to the base point; this
            // order keeps the rotation about the base.
            TriangleF Pointer = new TriangleF(new PointF(0, 0.5f * hlh), new PointF(0, -0.5f * hlh), new PointF(pl, 0f));
            Pointer = Pointer.Rotate(System.Drawing.PointF.Empty, ToPointPolarF(Rel).AlphaDeg);
            Pointer = Pointer.MoveBy(PointerBase);
            graphics.DrawLines(pen, ~Pointer.Lines);
        }

        /// <summary>
        /// Fills a pointer head defined by the base point where the pointer "tail" ends and by the tip point where the pointer head ends, and by the length of the short base AspectRatio times the pointer length
        /// </summary>
        /// <param name="brush">Brush to fill</param>
        /// <param name="PointerBase">Base point of the pointer head</param>
        /// <param name="PointerPeak">Tip point of the pointer head</param>
        /// <param name="PointerAspectRatio">Ratio of the short base to the pointer length</param>
        public static void FillPointerHead(this System.Drawing.Graphics graphics, System.Drawing.Brush brush, PointF PointerBase, PointF PointerPeak, float PointerAspectRatio)
        {
            PointF Rel = Subtract(PointerPeak, PointerBase);
            float pl = NormSqr(Rel);
            float hlh = PointerAspectRatio * pl;
            // The geometry matches DrawPointerHead, so the filled head covers the outlined one.
            TriangleF Pointer = new TriangleF(new PointF(0, 0.5f * hlh), new PointF(0, -0.5f * hlh), new PointF(pl, 0f));
            Pointer = Pointer.Rotate(System.Drawing.PointF.Empty, ToPointPolarF(Rel).AlphaDeg);
            Pointer = Pointer.MoveBy(PointerBase);
            graphics.FillPolygon(brush, Pointer.Points);
        }

        /// <summary>
        /// Fills a single point of size 1 x 1
        /// </summary>
        /// <param name="brush">Brush to fill</param>
        /// <param name="Point">Point to fill</param>
        public static void FillPoint(this System.Drawing.Graphics graphics, System.Drawing.Brush brush, PointF Point)
        {
            // The square's top-left corner sits on the point, so the square is not centred on it.
            graphics.FillRectangle(brush, Point.X, Point.Y, 1, 1);
        }

        /// <summary>
        /// Fills a square point of width PointWidth centered at Point. The width is restricted to [0.5, 100].
        /// </summary>
        /// <param name="brush">Brush to fill</param>
        /// <param name="Point">Center of the point</param>
        /// <param name="PointWidth">Width of the point</param>
        public static void FillPoint(this System.Drawing.Graphics graphics, System.Drawing.Brush brush, PointF Point, float PointWidth)
        {
            // The width is clamped to [0.5, 100] before centring. A width of 0 or less still
            // paints a 0.5-wide square, and 500 paints a 100-wide one.
            PointWidth = PointWidth.Max(0.5f).Min(100f);
            graphics.FillRectangle(brush, Point.X - 0.5f * PointWidth, Point.Y - 0.5f * PointWidth, PointWidth, PointWidth);
        }

        /// <summary>
        /// Draws a <see cref="Line"/> object
        /// </summary>
        /// <param name="graphics">Target <see cref="Graphics"/> object</param>
        /// <param name="pen">The <see cref="Pen"/> used to draw the line</param>
        /// <param name="line">The line to draw</param>
        public static void DrawLine(this System.Drawing.Graphics graphics, System.Drawing.Pen pen, Line line)
        {
            graphics.DrawLines(pen, new System.Drawing.Point[2] { line.p1, line.p2 });
        }

        /// <summary>
        /// Draws a <see cref="LineF"/> object
        /// </summary>
        /// <param name="graphics">Target <see cref="Graphics"/> object</param>
        /// <param name="pen">The <see cref="Pen"/> used to draw the line</param>
        /// <param name="line">The line to draw</param>
        public static void DrawLine(this System.Drawing.Graphics graphics, System.Drawing.Pen pen, LineF line)
        {
            graphics.DrawLines(pen, new System.Drawing.PointF[2] { line.p1, line.p2 });
        }

        /// <summary>
        /// Draws <see cref="Line"/> objects
        /// </summary>
        /// <param name="graphics">Target <see cref="Graphics"/> object</param>
        /// <param name="pen">The <see cref="Pen"/> used to draw the line</param>
        /// <param name="line">The lines to draw</param>
        public static void DrawLines(this System.Drawing.Graphics graphics, System.Drawing.Pen pen, params Line[] line)
        {
            for (int i = 0; i < line.Length; i++) graphics.DrawLines(pen, new System.Drawing.Point[2] { line[i].p1, line[i].p2 });
        }

        /// <summary>
        /// Draws <see cref="LineF"/> objects
        /// </summary>
        /// <param name="graphics">Target <see cref="Graphics"/> object</param>
        /// <param name="pen">The <see cref="Pen"/> used to draw the line</param>
        /// <param name="line">The lines to draw</param>
        public static void DrawLines(this System.Drawing.Graphics graphics, System.Drawing.Pen pen, params LineF[] line)
        {
            for (int i = 0; i < line.Length; i++) graphics.DrawLines(pen, new System.Drawing.PointF[2] { line[i].p1, line[i].p2 });
        }

        /// <summary>
        /// Draws <see cref="ArcF"/> objects
        /// </summary>
        /// <param name="graphics">Target <see cref="Graphics"/> object</param>
        /// <param name="pen">The <see cref="Pen"/> used to draw the line</param>
        /// <param name="arc">The <see cref="ArcF"/> to draw</param>
        public static void DrawArcF(this System.Drawing.Graphics graphics, System.Drawing.Pen pen, ArcF arc)
        {
            graphics.DrawArc(pen, arc.ToOuterRectangleF(), arc.StartAngleDeg, arc.SweepAngleDeg);
        }

        /// <summary>
        /// Draws a string at position RefPoint with angle Angle. Text may consists of several lines
        /// </summary>
        /// <param name="graphics">Target <see cref="Graphics"/> object</param>
        /// <param name="Text">Text to draw</param>
        /// <param name="Font">Font to draw the text in</param>
        /// <param name="Brush">Brush for the text color</param>
        /// <param name="RefPoint">Reference point for text</param>
        /// <param name="Angle">Angle in degrees of slanted text</param>
        /// <param name="TextAlignment">Alignment of lines within text: Left, Right, Center.</param>
        /// <returns>Size of string</returns>
        public static SizeF DrawString(this System.Drawing.Graphics graphics, string Text, System.Drawing.Font Font, System.Drawing.Brush Brush, PointF RefPoint, float Angle, System.Drawing.ContentAlignment TextAlignment)
        {
            if (Text == null) return SizeF.Empty;
            // Both CRLF and a lone LF start a new line. Splitting with StringSplitOptions.None
            // keeps empty lines, so they still advance the vertical position.
            string[] SText = Text.Split(new string[2] { Environment.NewLine, "\n" }, StringSplitOptions.None);
            SizeF[] SzLines = SText.Convert((string sx) => graphics.MeasureString(sx, Font));
            // The rectangle of the whole text is measured but is not used for placement. Each line
            // is aligned on its own measured size.
            RectangleF Rec = BasicsWinCtrl.DrawingFormsExtensions.ToRectangle(RefPoint, graphics.MeasureString(Text, Font), TextAlignment);
            // Any transform already on graphics is discarded here and again at the end. Callers
            // cannot rely on their own transform surviving this call.
            graphics.ResetTransform();
            graphics.TranslateTransform(RefPoint.X, RefPoint.Y);
            graphics.RotateTransform(Angle);
            PointF RefPointRotated = RefPoint;
            float wt = 0;
            float wh = 0;
            for (int i = 0; i < SText.Length; i++)
            {
                // Every line is aligned around the current reference point and then expressed
                // relative to the original reference point. This is needed because the origin has
                // been moved to that point and rotated.
                graphics.DrawString(SText[i], Font, Brush, Subtract(BasicsWinCtrl.DrawingFormsExtensions.TopLeft(BasicsWinCtrl.DrawingFormsExtensions.ToRectangle(RefPoint, SzLines[i], TextAlignment)), RefPointRotated)); // the minus means that upper left corner lies ABOVE the baseline
                // The reference point moves down by each line's own height, so lines of different
                // font metrics stack without gaps.
                RefPoint = Add(RefPoint, 0, SzLines[i].Height);
                wh = System.Math.Max(wh, SzLines[i].Width);
                wt += SzLines[i].Height;
            }
            graphics.ResetTransform();
            // The result is the widest line by the sum of the line heights, measured before
            // rotation.
            return new SizeF(wh, wt);
        }

        /// <summary>
        /// Draws a test pattern consisting of the rectangle rec,
        /// the ellipse described by the rectangle rec
        /// and its vertical and horizontal axes.
        /// This pattern can be used to test the image 
        /// </summary>
        /// <param name="graphics">Target <see cref="Graphics"/> object</param>
        /// <param name="pen">Pen</param>
        /// <param name="rec">Rectangle for the ellipse description of the pattern</param>
        public static void DrawTestPattern(this System.Drawing.Graphics graphics, System.Drawing.Pen pen, System.Drawing.Rectangle rec)
        {
            graphics.DrawRectangle(pen, rec.X, rec.Y, rec.Width, rec.Height);
            graphics.DrawEllipse(pen, rec);
            // The two axes join the midpoints of opposite edges of the rectangle.
            graphics.DrawLines(pen, new Point[2] { TopCenter(rec), BottomCenter(rec) });
            graphics.DrawLines(pen, new Point[2] { MiddleLeft(rec), MiddleRight(rec) });
        }

        /// <summary>
        /// Draws a string at position RefPoint with angle Angle. 
        /// Text may consist of several lines
        /// </summary>
        /// <param name="graphics">Target <see cref="Graphics"/> object</param>
        /// <param name="Text">Text to draw</param>
        /// <param name="Font">Font to draw the text in</param>
        /// <param name="Pen">Pen to draw the rectangle. Can be null to be omitted </param>
        /// <param name="RefPoint">Reference point for text</param>
        /// <param name="Angle">Angle in degrees of slanted text</param>
        /// <param name="TextAlignment">Alignment of lines within text: Left, Right, Center.</param>
        /// <returns>The RectangleF that contains the text</returns>
        public static RectangleF DrawStringRectangle(this Graphics graphics, string Text, Font Font, Pen Pen, PointF RefPoint, float Angle, ContentAlignment TextAlignment)
        {
            // The returned rectangle is the unrotated, aligned bounding box of the whole text,
            // whether or not a pen is given.
            RectangleF rec = ToRectangle(RefPoint, graphics.MeasureString(Text, Font), TextAlignment);
            if (Pen != null)
            {
                graphics.ResetTransform();
                graphics.TranslateTransform(RefPoint.X, RefPoint.Y);
                graphics.RotateTransform(Angle);
                // The box is drawn relative to the translated origin, so it rotates about the
                // reference point in the same way as DrawString's text.
                DrawingFormsExtensions.DrawRectangle(graphics, Pen, new RectangleF(TopLeft(rec).Add(-RefPoint.X,-RefPoint.Y), rec.Size));
                graphics.ResetTransform();
            }
            return rec;
        }

        /// <summary>
        /// Measures the maximum size of a collection of text strings
        /// </summary>
        /// <param name="graphics"><see cref="Graphics"/> object for measuring</param>
        /// <param name="Text">String collection</param>
        /// <param name="Font"><see cref="Font"/> object for measuring</param>
        /// <returns><see cref="SizeF"/> object of maximum width and maximum height</returns>
        public static SizeF MeasureStringMax(this Graphics graphics, string[] Text, Font Font)
        {
            float w = 0;
            float h = 0;
            SizeF s;
            // Width and height are maximised independently, so the result may be larger than any
            // single string. An empty array gives SizeF.Empty.
            for (int i = 0; i < Text.Length; i++)
            {
                s = graphics.MeasureString(Text[i], Font);
                w = System.Math.Max(w, s.Width);
                h = System.Math.Max(h, s.Height);
            }
            return new SizeF(w, h);
        }

        /// <summary>
        /// Adds a <see cref="Triangle"/> to a <see cref="GraphicsPath"/>
        /// </summary>
        /// <param name="gp">Target <see cref="GraphicsPath"/></param>
        /// <param name="triangle">The <see cref="Triangle"/> to add</param>
        public static void AddTriangle(this GraphicsPath gp, Triangle triangle)
        {
            gp.AddPolygon(triangle.Points);
        }

        /// <summary>
        /// Adds a <see cref="TriangleF"/> to a <see cref="GraphicsPath"/>
        /// </summary>
        /// <param name="gp">Target <see cref="GraphicsPath"/></param>
        /// <param name="triangleF">The <see cref="TriangleF"/> to add</param>
        public static void AddTriangleF(this GraphicsPath gp, TriangleF triangleF)
        {
            gp.AddPolygon(triangleF.Points);
        }

        /// <summary>
        /// Adds an <see cref="ArcF"/> to a <see cref="GraphicsPath"/>
        /// </summary>
        /// <param name="gp">Target <see cref="GraphicsPath"/></param>
        /// <param name="arc">The <see cref="ArcF"/> to add</param>
        public static void AddArcF(this GraphicsPath gp, ArcF arc)
        {
            gp.AddArc(arc.ToOuterRectangleF(), arc.StartAngleDeg, arc.SweepAngleDeg);
        }

        /// <summary>
        /// Translates an <see cref="IBitmap16Gray"/> into a grayscale <see cref="BitmapFloatGray"/>
        /// with values scaled by the maximum color channel value.
        /// </summary>
        /// <param name="Bitmap16Gray"><see cref="IBitmap16Gray"/> to convert</param>
        public static IBitmapFGray ToBitmapFGray(this IBitmap16Gray Bitmap16Gray)
        {
            int w = Bitmap16Gray.Size.Width;
            int h = Bitmap16Gray.Size.Height;
            BitmapFloatGray ret = new BitmapFloatGray(Bitmap16Gray.Size, Bitmap16Gray.Resolution);
            // The 16-bit gray values are scaled by the same ColorChannelMax used for colour
            // channels. A pixel equal to that maximum becomes 1.0.
            float fac = 1.0f / Color64.ColorChannelMax;
            for (int x = 0; x < w; x++)
                for (int y = 0; y < h; y++)
                    ret[x, y] = Bitmap16Gray[x, y] * fac;
            return ret;
        }

        /// <summary>
        /// Converts an <see cref="IBitmap64"/> into a 32bpp ARGB <see cref="Bitmap"/>.
        /// </summary>
        /// <param name="Bitmap64"><see cref="IBitmap64"/> to convert</param>
        /// <returns>The converted <see cref="Bitmap"/>, or null if <paramref name="Bitmap64"/> is null</returns>
        private static Bitmap ToBitmap(this IBitmap64 Bitmap64)
        {
            // A null input gives a null result, and nothing is allocated.
            if (Bitmap64 == null) return null;
            Bitmap bmp = new Bitmap(Bitmap64.Size.Width, Bitmap64.Size.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            BitmapManagedWin bmw = new BitmapManagedWin(bmp);
            bmw.Bitmap64 = Bitmap64;
            // The clone is taken before the wrapper is disposed. The returned bitmap is therefore
            // not the one the wrapper held while it was being filled.
            bmp = CloneQualified(bmw.Bitmap);
            bmw.Dispose();
            return bmp;
        }

        /// <summary>
        /// Translates an <see cref="IBitmap64"/> by a <seealso cref="ColorMatrix"/>.
        /// </summary>
        /// <param name="ColorMatrix"><see cref="ColorMatrix"/> giving the pixelwise color translation</param>
        public static void Translate(this IBitmap64 Bitmap64, ColorMatrix ColorMatrix)
        {
            int w = Bitmap64.Size.Width;
            int h = Bitmap64.Size.Height;
            for (int x = 0; x < w; x++)
                for (int y = 0; y < h; y++)
                    Bitmap64[x, y] = Translate(Bitmap64[x, y], ColorMatrix);
        }

        /// <summary>
        /// Translates an <see cref="IBitmap64"/> by a <seealso cref="Func{Color64, Color64}"/>.
        /// </summary>
        /// <param name="ColorTranslator"><see cref="Func{Color64, Color64}"/> giving the pixelwise color translation</param>
        public static void Translate(this IBitmap64 Bitmap64, Func<Color64, Color64> ColorTranslator)
        {
            int w = Bitmap64.Size.Width;
            int h = Bitmap64.Size.Height;
            for (int x = 0; x < w; x++)
                for (int y = 0; y < h; y++)
                    Bitmap64[x, y] = ColorTranslator(Bitmap64[x, y]);
        }

        /// <summary>
        /// Translates an <see cref="IBitmap64"/> into a grayscale map via a
        /// red-green-blue map to interval[0, 1].
        /// </summary>
        /// <param name="ColorMap"><see cref="Func{Color64, float}"/> defining a red-green-blue map</param>
        public static void TranslateGray(this IBitmap64 Bitmap64, Func<Color64, float> ColorMap)
        {
            int w = Bitmap64.Size.Width;
            int h = Bitmap64.Size.Height;
            float m = Color64.ColorChannelMax;
            int c;
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                {
                    // The map is expected to return values in [0, 1]. The result is scaled to the
                    // channel range and written equally to R, G and B, with alpha set to 0.
                    c = ToInt(ColorMap(Bitmap64[x, y]) * m);
                    Bitmap64[x, y] = Color64.FromArgb(0, c, c, c, true);
                }
            }
        }

        // ********** Extension methods for color conversions ********** 
        /// <summary>
        /// Translates an <see cref="IBitmap64"/> into a grayscale <see cref="BitmapFloatGray"/>.
        /// </summary>
        /// <param name="Bitmap64"><see cref="IBitmap64"/> to convert</param>

        public static IBitmapFGray ToBitmapFGray(this IBitmap64 Bitmap64, ColorChannel ColorChannel)
        {
            // Channel values are scaled into [0, 1] by dividing by ColorChannelMax. A channel at
            // its maximum maps to 1.0.
            float fac = 1.0f / Color64.ColorChannelMax;
            return ToBitmapFGray(Bitmap64, (Color64 cx) => cx.Get(ColorChannel) * fac);
        }

        public static IBitmapFGray ToBitmapFGray(this IBitmap64 Bitmap64, Func<Color64, float> ColorMap)
        {
            return ToBitmapFGray(Bitmap64, ColorMap, null);
        }
        /// <summary>
        /// Translates an <see cref="IBitmap64"/> into a grayscale <see cref="BitmapFloatGray"/>.
        /// </summary>
        /// <param name="Bitmap64"><see cref="IBitmap64"/> to convert</param>
        public static IBitmapFGray ToBitmapFGray(this IBitmap64 Bitmap64, Func<Color64, float> ColorMap, ProgressEventHandler ProgressEventHandler)
        {
            int w = Bitmap64.Size.Width;
            int h = Bitmap64.Size.Height;
            // Progress is reported once per column with Value = x, out of a total of w. When a
            // handler sets Cancel, the method returns null instead of a partial bitmap, so callers
            // passing a handler must handle null.
            ProgressEventArgs pa = ProgressEventHandler == null ? null : pa = new ProgressEventArgs("Mapping bitmap", 0, w) { CancelSupported = true };
            BitmapFloatGray ret = new BitmapFloatGray(Bitmap64.Size, Bitmap64.Resolution);
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                    ret[x, y] = ColorMap(Bitmap64[x, y]);
                if (ProgressEventHandler != null)
                {
                    pa.Value = x;
                    ProgressEventHandler(pa, pa);
                    if (pa.Cancel) return null;
                }
            }
            return ret;
        }

        public static IBitmap16Gray ToBitmap16Gray(this IBitmap64 Bitmap64, ColorChannel ColorChannel)
        {
            return ToBitmap16Gray(Bitmap64, ColorChannel, null);
        }

        /// <summary>
        /// Translates an <see cref="IBitmap64"/> into a grayscale <see cref="Bitmap16bppGray"/>.
        /// </summary>
        /// <param name="Bitmap64"><see cref="IBitmap64"/> to convert</param>
        public static IBitmap16Gray ToBitmap16Gray(this IBitmap64 Bitmap64, ColorChannel ColorChannel, ProgressEventHandler ProgressEventHandler)
        {
            int w = Bitmap64.Size.Width;
            int h = Bitmap64.Size.Height;
            // Progress and cancellation work as in ToBitmapFGray. A cancelled run returns null.
            ProgressEventArgs pa = ProgressEventHandler == null ? null : pa = new ProgressEventArgs("Mapping bitmap", 0, w) { CancelSupported = true };
            Bitmap16bppGray ret = new Bitmap16bppGray(Bitmap64.Size, Bitmap64.Resolution);
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                    ret[x, y] = Convert.ToUInt16(Bitmap64[x, y].Get(ColorChannel));
                if (ProgressEventHandler != null)
                {
                    pa.Value = x;
                    ProgressEventHandler(pa, pa);
                    if (pa.Cancel) return null;
                }
            }
            return ret;
        }


        /// <summary>
        /// Translates an <see cref="IBitmap64"/> into <see cref="IBitmapF"/>.
        /// </summary>
        public static IBitmapF ToBitmapF(this IBitmap64 Bitmap64)
        {
            return ToBitmapF( Bitmap64,null);
        }

        /// <summary>
        /// Translates an <see cref="IBitmap64"/> into <see cref="IBitmapF"/>.
        /// </summary>
        public static IBitmapF ToBitmapF(this IBitmap64 Bitmap64, ProgressEventHandler ProgressEventHandler)
        {
            int w = Bitmap64.Size.Width;
            int h = Bitmap64.Size.Height;
            // Progress and cancellation work as in ToBitmapFGray. A cancelled run returns null.
            ProgressEventArgs pa = ProgressEventHandler == null ? null : pa = new ProgressEventArgs("Mapping bitmap", 0, w) { CancelSupported = true };
            BitmapFloatARGB ret = new BitmapFloatARGB(Bitmap64.Size, Bitmap64.Resolution);
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                    ret[x, y] = ColorF.FromColor64(Bitmap64[x, y]);
                if (ProgressEventHandler != null)
                {
                    pa.Value = x;
                    ProgressEventHandler(pa, pa);
                    if (pa.Cancel) return null;
                }
            }
            return ret;
        }

        public static void CalibrateColor(this IBitmap64 Bitmap64, IImageColorCalibration ImageColorCalibration)
        {
            int w = Bitmap64.Size.Width;
            int h = Bitmap64.Size.Height;
            System.Func<Color64, Color64>[] fy;
            for (int y = 0; y < h; y++)
            {
                // ToLinear64 returns one function per column of row y. The array must hold at
                // least as many entries as the bitmap has columns.
                fy = ImageColorCalibration.ToLinear64(y);
                for (int x = 0; x < w; x++)
                {
                    Bitmap64[x, y] = fy[x](Bitmap64[x, y]);
                }
            }
        }

        /// <summary>
        /// Calibrates the colors of an <see cref="IBitmap64"/> whose pixels are mapped
        /// to the source image by <paramref name="ImageInfo"/>.
        /// </summary>
        /// <param name="ImageInfo"><see cref="ImageInfo"/> mapping pixels to the source image</param>
        /// <param name="ImageColorCalibration">Color calibration of the source image</param>
        public static void CalibrateColor(this IBitmap64 Bitmap64, ImageInfo ImageInfo, IImageColorCalibration ImageColorCalibration)
        {
            // The calibration functions are selected by source coordinates, not by coordinates in
            // this bitmap. This lets a cropped or rescaled image use the calibration of the frame
            // it came from.
            System.Func<int, int, Point> ToSource = ImageInfo.PointToSource;
            int w = Bitmap64.Size.Width;
            int h = Bitmap64.Size.Height;
            Point p;
            System.Func<Color64, Color64>[] fy;
            for (int y = 0; y < h; y++)
            {
                // One function row is fetched for each target row, taken from the source row of
                // its first pixel. Every pixel in the row is then calibrated with that source
                // row's functions, indexed by its own source column.
                p = ToSource(0, y);
                fy = ImageColorCalibration.ToLinear64(p.Y);
                for (int x = 0; x < w; x++)
                {
                    p = ToSource(x, y);
                    Bitmap64[x, y] = fy[p.X](Bitmap64[x, y]);
                }
            }
        }
        /// <summary>
        /// Exports an image  <see cref="IBitmap64"/> to a <seealso cref="TextWriter"/>.
        /// </summary>
        /// <param name="Bitmap64"><see cref="IBitmap64"/> to export</param>
        /// <param name="Writer">A valid <seealso cref="TextWriter"/></param>
        public static void Dump(this IBitmap64 Bitmap64, TextWriter Writer)
        {
            int w = Bitmap64.Size.Width;
            int h = Bitmap64.Size.Height;
            Writer.WriteLine("");
            Writer.WriteLine("-64bpp------------------------------------------------ " + Bitmap64.Size.ToString());
            Writer.WriteLine("");
            Writer.Write("iX ->");
            // Each column header is 14 characters wide, matching one pixel cell of three " 000"
            // fields followed by " |".
            for (int x = 0; x < w; x++) Writer.Write("     " + x.ToString("000") + "     |");
            Writer.WriteLine("");
            Writer.Write("iY  |");
            for (int x = 0; x < w; x++) Writer.Write("  R   G   B  |");

            for (int y = 0; y < h; y++)
            {
                Writer.WriteLine("");
                // The format "000 :" pads the row index to three digits. Wider indices simply take
                // more characters and push the row out of alignment.
                Writer.Write(y.ToString("000 :"));
                for (int x = 0; x < w; x++)
                {

                    Writer.Write(
                        Bitmap64[x, y].R.ToString(" 000") +
                        Bitmap64[x, y].G.ToString(" 000") +
                        Bitmap64[x, y].B.ToString(" 000") + " |");
                }
            }
            Writer.WriteLine("");
            Writer.Write("iX ->");
            for (int x = 0; x < w; x++) Writer.Write("     " + x.ToString("000") + "     |");
            Writer.WriteLine("");
        }

        public static string Dump(this IBitmap64 Bitmap64)
        {
            System.IO.MemoryStream s0 = new System.IO.MemoryStream();
            System.IO.TextWriter w0 = new System.IO.StreamWriter(s0);
            Dump(Bitmap64, w0);
            w0.Flush();
            // The bytes are copied into a second stream before the writer is disposed, because
            // disposing the StreamWriter also closes s0.
            System.IO.MemoryStream s1 = new System.IO.MemoryStream(s0.ToArray());
            w0.Dispose(); w0 = null;
            s1.Position = 0;
            System.IO.StreamReader r = new System.IO.StreamReader(s1);
            string s = r.ReadToEnd();
            r.Dispose();
            s1.Dispose();
            return s;
        }

        /// <summary>
        /// Assigns color names
        /// to all pixels of an <see cref="IBitmap64"/> 
        /// in order to distinguish them at the location where colors are counted:
        /// the color of a pixel encodes its position in the image.
        /// </summary>
        public static void AssignColorCounter(this IBitmap64 Bitmap64)
        {
            int w = Bitmap64.Size.Width;
            int h = Bitmap64.Size.Height;
            for (int x = 0; x < w; x++)
                for (int y = 0; y < h; y++)
                    Bitmap64[x, y] = Color64.FromArgb(0, x, y, (x + 100 * y) % Color64.ColorChannelMax); // this keeps the indices from 0 to 2^16-1
        }

        public static void AssignScaledCounter(this IBitmap64 Bitmap64, Color64 ColorCenter, Color64 ColorCorner)
        {
            int w = Bitmap64.Size.Width;
            int h = Bitmap64.Size.Height;
            // lambda is 0 at the image centre and 1 at the corners. With w = h = 100, the corner
            // (0, 0) gives 2500*0.0002 + 2500*0.0002 = 1.0, and the edge midpoint (0, 50) gives
            // 0.5.
            float xc = 0.5f * w;
            float yc = 0.5f * h;
            // w*w and h*h are computed in int before the division. An empty bitmap never enters
            // the loops, so the division by zero is never used.
            float fx = 2.0f / (w * w);
            float fy = 2.0f / (h * h);
            Color64 c;
            float lambda;
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                {
                    lambda = (x - xc) * (x - xc) * fx + (y - yc) * (y - yc) * fy;
                    c = Blend(ColorCenter, ColorCorner, lambda);
                    Bitmap64[x, y] = c;
                }
            }
        }

        /// <summary>
        /// Assigns a color defined by a map with two integer indices and returning a <see cref="Color64"/>
        /// to all pixels of an <see cref="IBitmap64"/>
        /// </summary>
        /// <param name="IndexToColor"><see cref="Func{int, int, Color64}"/> giving a color for two integer indices </param>
        public static void Assign(this IBitmap64 Bitmap, Func<int, int, Color64> IndexToColor)
        {
            int w = Bitmap.Size.Width;
            int h = Bitmap.Size.Height;
            for (int x = 0; x < w; x++)
                for (int y = 0; y < h; y++)
                    Bitmap[x, y] = IndexToColor(x, y);
        }
        /// <summary>
        /// Assigns a color defined by a map with two integer indices and a <see cref="Color64"/> object and returning a new <see cref="Color64"/> 
        /// to all pixels of an <see cref="IBitmap64"/>
        /// </summary>
        /// <param name="IndexToColor"><see cref="Func{int, int, Color64}"/> giving a color for two integer indices and an original color</param>
        public static void Assign(this IBitmap64 Bitmap, Func<int, int, Color64, Color64> IndexToColor)
        {
            int w = Bitmap.Size.Width;
            int h = Bitmap.Size.Height;
            for (int x = 0; x < w; x++)
                for (int y = 0; y < h; y++)
                    Bitmap[x, y] = IndexToColor(x, y, Bitmap[x, y]);
        }

        /// <summary>
        /// Copies from a section of a Bitmap to a section of an Bitmap64.
        /// </summary>
        /// <param name="Bitmap64To">Destination IBitmap64</param>
        /// <param name="BitmapFrom">Source Bitmap</param>
        /// <param name="TopLeftTo">Upper left corner of the destination section</param>
        /// <param name="FrameFrom">Extent of the source section</param>
        public static void CopyFromBitmap(this IBitmap64 Bitmap64To, Bitmap BitmapFrom, Point TopLeftTo, Rectangle FrameFrom)
        {
            // The target rectangle takes its size from FrameFrom and may therefore carry a
            // negative width or height. It is checked against the whole target before any pixel is
            // written, and the method throws if the rectangle does not fit.
            Rectangle ToRec = ToRectangle(TopLeftTo, FrameFrom.Size);
            if (!ToRectangle(Bitmap64To.Size).Contains(ToRec)) throw new Exception("DrawingFormsExtensions.CopyFromBitmap: Target rectangle = " + ToRec.ToString() + " is outside the target bitmap region = " + ToRectangle(Bitmap64To.Size) + ".");
            // The whole source is locked read-only in its own pixel format. The finally block
            // unlocks it even when reading a row throws.
            BitmapData d0 = BitmapFrom.LockBits(ToRectangle(BitmapFrom.Size), ImageLockMode.ReadOnly, BitmapFrom.PixelFormat);
            BitmapRow48bppRGBWin r = null;
            try
            {
                // A negative width or height makes the copy walk backwards. The same step is
                // applied to the source and to the target, so a width of -3 starting at x = 10
                // reads and writes columns 10, 9 and 8.
                int sx = FrameFrom.Width.Sign();
                int sy = FrameFrom.Height.Sign();
                int nx = FrameFrom.Width.Abs();
                int ny = FrameFrom.Height.Abs();
                int ix, jx;
                int y = TopLeftTo.Y;
                int iy = FrameFrom.Top;
                for (int j = 0; j < ny; j++)
                {
                    // A row accessor is created for each source row and disposed at the end of
                    // that row. The finally block disposes the one still open if an exception
                    // leaves the loop early.
                    r = new BitmapRow48bppRGBWin(d0, iy);
                    ix = TopLeftTo.X;
                    jx = FrameFrom.Left;
                    for (int i = 0; i < nx; i++)
                    {
                        Bitmap64To[ix, y] = r.GetPixel(jx);
                        jx += sx; ix += sx;
                    }
                    r.Dispose();
                    iy += sy; y += sy;
                }
            }
            finally
            {
                if (r != null)
                    r.Dispose();
                BitmapFrom.UnlockBits(d0);
            }
        }

        /// <summary>
        /// Copies from a section of an IBitmap64 to a section of another IBitmap64.
        /// </summary>
        /// <param name="Bitmap64To">Destination IBitmap64</param>
        /// <param name="Bitmap64From">Source IBitmap64</param>
        /// <param name="TopLeftTo">Upper left corner of the destination section</param>
        /// <param name="FrameFrom">Extent of the source section</param>
        public static void CopyFromBitmap(this IBitmap64 Bitmap64To, IBitmap64 Bitmap64From, Point TopLeftTo, Rectangle FrameFrom)
        {
            Rectangle ToRec = ToRectangle(TopLeftTo, FrameFrom.Size);
            if (!ToRectangle(Bitmap64To.Size).Contains(ToRec)) throw new Exception("DrawingFormsExtensions.CopyFromBitmap: Target rectangle = " + ToRec.ToString() + " is outside the target bitmap region = " + ToRectangle(Bitmap64To.Size) + ".");
            // The stepping works as in the Bitmap overload. A negative extent walks both bitmaps
            // backwards from the given corner instead of mirroring the image.
            int sx = FrameFrom.Width.Sign();
            int sy = FrameFrom.Height.Sign();
            int nx = FrameFrom.Width.Abs();
            int ny = FrameFrom.Height.Abs();
            int ix, jx;
            int y = TopLeftTo.Y;
            int iy = FrameFrom.Top;
            for (int j = 0; j < ny; j++)
            {
                ix = TopLeftTo.X;
                jx = FrameFrom.Left;
                for (int i = 0; i < nx; i++)
                {
                    Bitmap64To[ix, y] = Bitmap64From[jx, iy];
                    jx += sx; ix += sx;
                }
                iy += sy; y += sy;
            }
        }

        /// <summary>
        /// Copies from a rectangular section of an <see cref="IBitmap64"/> to a new bitmap of the same type.
        /// </summary>
        /// <param name="Bitmap64From">Source</param>
        /// <param name="FrameFrom">Section of source</param>
        /// <returns>No transformation is done</returns>
        public static IBitmap64 Crop(this IBitmap64 Bitmap64From, Rectangle FrameFrom)
        {
            // The new bitmap has the runtime type of the source and is created through its (Size,
            // PointF) constructor. It is filled from the target origin without any rotation.
            IBitmap64 Bitmap64To = Bitmap64From.GetType().New(new Type[2] { typeof(Size), typeof(PointF) }, new object[2] { FrameFrom.Size, Bitmap64From.Resolution }, null) as IBitmap64;
            Bitmap64To.CopyFromBitmap(Bitmap64From, System.Drawing.Point.Empty, FrameFrom);
            return Bitmap64To;
        }

        /// <summary>
        /// Copies from a normalized section of an <see cref="IBitmap64"/> to a new bitmap of the same type.
        /// The source orientation of an image, the origin is at north-west.
        /// The copied transformation can be naturel, rotated or mirrored
        /// </summary>
        /// <param name="Bitmap64From">Source Bitmap64 to copy from</param>
        /// <param name="FrameFrom">Rectangle, defining a part of the source bitmap, which is copied</param>
        /// <param name="RotateFlipType">New orientation of the copied bitmap. The new origin is then at the user defined north-west</param>
        /// <returns>Transformed bitmap, copyied from the source</returns>
        public static IBitmap64 Crop(this IBitmap64 Bitmap64From, Rectangle FrameFrom, RotateFlipType RotateFlipType)
        {
            // The rectangle is normalized first, so a negative width or height becomes a positive
            // extent before the target size and the loops are set up.
            FrameFrom = Normalize(FrameFrom);
            // Every quarter-turn swaps width and height. A 4 x 2 section therefore yields a 2 x 4
            // bitmap for the 90 and 270 degree cases.
            Size w = DrawingFormsExtensions.IsSizeFlipping(RotateFlipType) ? DrawingFormsExtensions.Flip(FrameFrom.Size) : FrameFrom.Size;
            // The target is created by reflection with a (Size, PointF) constructor of the
            // source's runtime type. The source type must offer that constructor, and the target
            // keeps the source resolution.
            IBitmap64 Bitmap64To = Bitmap64From.GetType().New(new Type[2] { typeof(Size), typeof(PointF) }, new object[2] { w, Bitmap64From.Resolution }, null) as IBitmap64;
            int ofsFromx = FrameFrom.X;
            int ofsFromy = FrameFrom.Y;
            // Each case reads the source row by row and writes each pixel (xFrom, yFrom) to its
            // rotated or mirrored place in the target. The target's origin stays at its own
            // north-west corner.
            switch (RotateFlipType)
            {
                case RotateFlipType.RotateNoneFlipNone:
                    for (int yFrom = 0; yFrom < FrameFrom.Height; yFrom++)
                        for (int xFrom = 0; xFrom < FrameFrom.Width; xFrom++)
                            Bitmap64To[xFrom, yFrom] = Bitmap64From[ofsFromx + xFrom, ofsFromy + yFrom];
                    break;
                case RotateFlipType.RotateNoneFlipX:
                    for (int yFrom = 0; yFrom < FrameFrom.Height; yFrom++)
                        for (int xFrom = 0; xFrom < FrameFrom.Width; xFrom++)
                            Bitmap64To[FrameFrom.Width - 1 - xFrom, yFrom] = Bitmap64From[ofsFromx + xFrom, ofsFromy + yFrom];
                    break;
                // For a section of width W and height H, the pixel (x, y) goes to (H-1-y, x). With
                // a 4 x 2 section, (0, 0) goes to (1, 0) and (3, 1) goes to (0, 3).
                case RotateFlipType.Rotate90FlipNone:
                    for (int yFrom = 0; yFrom < FrameFrom.Height; yFrom++)
                        for (int xFrom = 0; xFrom < FrameFrom.Width; xFrom++)
                            Bitmap64To[FrameFrom.Height - 1 - yFrom, xFrom] = Bitmap64From[ofsFromx + xFrom, ofsFromy + yFrom];
                    break;
                // This case is a pure transpose, so (x, y) goes to (y, x). With a 4 x 2 section,
                // (3, 0) goes to (0, 3).
                case RotateFlipType.Rotate90FlipX:
                    for (int yFrom = 0; yFrom < FrameFrom.Height; yFrom++)
                        for (int xFrom = 0; xFrom < FrameFrom.Width; xFrom++)
                            Bitmap64To[yFrom, xFrom] = Bitmap64From[ofsFromx + xFrom, ofsFromy + yFrom];
                    break;
                // Both axes are reversed. With a 4 x 2 section, (0, 0) goes to (3, 1).
                case RotateFlipType.Rotate180FlipNone:
                    for (int yFrom = 0; yFrom < FrameFrom.Height; yFrom++)
                        for (int xFrom = 0; xFrom < FrameFrom.Width; xFrom++)
                            Bitmap64To[FrameFrom.Width - 1 - xFrom, FrameFrom.Height - 1 - yFrom] = Bitmap64From[ofsFromx + xFrom, ofsFromy + yFrom];
                    break;
                // Only the vertical axis is reversed. With a 4 x 2 section, (2, 0) goes to (2, 1).
                case RotateFlipType.Rotate180FlipX:
                    for (int yFrom = 0; yFrom < FrameFrom.Height; yFrom++)
                        for (int xFrom = 0; xFrom < FrameFrom.Width; xFrom++)
                            Bitmap64To[xFrom, FrameFrom.Height - 1 - yFrom] = Bitmap64From[ofsFromx + xFrom, ofsFromy + yFrom];
                    break;
                // The pixel (x, y) goes to (y, W-1-x). With a 4 x 2 section, (0, 0) goes to (0,
                // 3).
                case RotateFlipType.Rotate270FlipNone:
                    for (int yFrom = 0; yFrom < FrameFrom.Height; yFrom++)
                        for (int xFrom = 0; xFrom < FrameFrom.Width; xFrom++)
                            Bitmap64To[yFrom, FrameFrom.Width - 1 - xFrom] = Bitmap64From[ofsFromx + xFrom, ofsFromy + yFrom];
                    break;
                // The pixel (x, y) goes to (H-1-y, W-1-x). With a 4 x 2 section, (0, 0) goes to
                // (1, 3).
                case RotateFlipType.Rotate270FlipX:
                    for (int yFrom = 0; yFrom < FrameFrom.Height; yFrom++)
                        for (int xFrom = 0; xFrom < FrameFrom.Width; xFrom++)
                            Bitmap64To[FrameFrom.Height - 1 - yFrom, FrameFrom.Width - 1 - xFrom] = Bitmap64From[ofsFromx + xFrom, ofsFromy + yFrom];
                    break;
                // RotateFlipType names its eight distinct orientations more than once, so every
                // named member lands in one of the cases above. Only a value cast from an
                // undefined integer reaches this branch, and the caller then receives null.
                default:
                    return null;
            }
            return Bitmap64To;
        }
    }
}
