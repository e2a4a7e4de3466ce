/*
 * A Windows Forms button whose outline is any GraphicsPath produced by a replaceable delegate.
 * Static factories build such delegates: rounded rectangles, and rectangles with elliptical,
 * triangular or half-triangular pointers. A static helper paints a stand-alone button on any
 * Graphics. Each factory checks its direction and clamps its pointer fraction once, then returns a
 * closure that turns an envelope rectangle into a closed path. The control caches its paint data
 * in fields: ButtonAnyShapeWinCtrl_ControlChanged rebuilds colors, path, hit-test region, text
 * anchor and brushes after each size, focus, color, shape or pressed-state change, and OnPaint
 * only draws from that cache.
 */
using Basics;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace BasicsWinCtrl
    {
    ///<summary> A button control with an area defined by a path. </summary>
    [DesignerCategory("code")]
    public class ButtonAnyShapeWinCtrl: BaseControl
        {
        /// <summary>
        /// Base color for every derived shade and gradient; it changes only through the ButtonColor
        /// setter, which also rebuilds the cache.
        /// </summary>
        private Color ButtonColor_= Color.Gray;
        /// <summary>
        /// Passed together with pt_Text at paint time to place the measured text around the anchor
        /// point.
        /// </summary>
        private ContentAlignment TextAlign_= ContentAlignment.MiddleCenter;

        /// <summary>
        /// Shades cached by the rebuild: DarkDark is ButtonColor darkened by 80 (pressed outline),
        /// Dark is darkened by 40 (outline, gradient end, focus dashes), Light is lightened by 60
        /// (gradient start).
        /// </summary>
        private Color ButtonColorDark,
                      ButtonColorDarkDark,
                      ButtonColorLight;
        /// <summary>
        /// Amounts passed to Lighten and Darken. Focus brightens both gradient ends by 15 and
        /// pressing darkens by 17. 15 times 4 gives the 60 used for ButtonColorLight, and 2 times
        /// 17 is the DistanceSum threshold for text color.
        /// </summary>
        private const int ButtonColorLightenOnFocus= 15,
                          ButtonColorDarkenOnMouseDown= 17;

        /// <summary>
        /// Paint cache: written by the rebuild and read by OnPaint. Every rebuild creates new path
        /// and brush objects rather than changing the old ones.
        /// </summary>
        private GraphicsPath gp_Button;
        private Brush br_Button, br_Text;
        private PointF pt_Text;

        /// <summary>
        /// Shape, gradient-area and text-anchor strategies. The constructor sets defaults and the
        /// setters swap null for a default, so the rebuild calls them without null checks.
        /// </summary>
        private Func<RectangleF,GraphicsPath> ButtonContour_;
        private Func<Control,Rectangle> ButtonGradientRectangle_;
        private Func<RectangleF,PointF> TextLocation_;

        /// <summary>
        /// MouseRegion is the contour as a Region, used in MouseDown so presses outside the drawn
        /// shape are ignored; MouseButtonDown is the pressed state read by the rebuild and OnPaint.
        /// </summary>
        private Region MouseRegion;
        private bool MouseButtonDown= false;


        ///<summary>Rounded rectangle, pointer in the middle</summary>
        public static Func<RectangleF,GraphicsPath> ButtonContourPointerNone(float CornerRadius)
            {
            // The closure captures CornerRadius; each call builds a new rounded-rectangle path for
            // the given envelope.
            return delegate(RectangleF recF)
                      {
                      return recF.PathRoundRectangle(CornerRadius);
                      };
            }


        ///<summary>Single elliptical pointer that does not extend the envelope.</summary>
        public static Func<RectangleF,GraphicsPath> ButtonContourPointerElliptical(AlignmentDirection PointerAlignment, float RelativePointerLength, float CornerRadius)
            {
            // An undefined alignment value gives a plain rounded rectangle with radius min(10,
            // half the shorter side); for a 100x14 envelope that is 7.
            if (!Enum.IsDefined(typeof(AlignmentDirection),PointerAlignment))
                return delegate(RectangleF recF)
                          {
                          return recF.PathRoundRectangle(Math.Min(10,Math.Min(recF.Width,recF.Height)/2));
                          };
            // The pointer axis is worked out once, outside the closure; the switch below carves
            // the pointer from the width for Horizontal and from the height for Vertical.
            Orientation PointerOrientation= PointerAlignment.ToOrientation();
            // The fraction is clamped to 0..1, so 1.3 becomes 1 and -0.2 becomes 0. At 1 the body
            // size drops to zero and the guard below returns a plain rectangle.
            RelativePointerLength= Math.Min(1,Math.Max(0,RelativePointerLength));
            return delegate(RectangleF recF)
                      {
                      float X_0= recF.X, Y_0= recF.Y;
                      float WidthFull= recF.Width, HeightFull= recF.Height;
                      float PointerLength= 0;
                      switch(PointerOrientation)
                          {
                          // For a 100x40 envelope with fraction 0.2 pointing Right, PointerLength
                          // is 20 and the body is 80 wide at X_0. Pointing Left, the body moves
                          // right by 20 so the pointer occupies the left 20 pixels.
                          case Orientation.Horizontal: PointerLength= WidthFull*RelativePointerLength; WidthFull-= PointerLength; if (PointerAlignment==AlignmentDirection.Left) X_0+= PointerLength; break;
                          case Orientation.Vertical:   PointerLength= HeightFull*RelativePointerLength; HeightFull-= PointerLength; if (PointerAlignment==AlignmentDirection.Top) Y_0+= PointerLength; break;
                          }
                      // The radius is capped so one diameter fits in each body side with a pixel
                      // to spare. With an 80x40 body and CornerRadius 8 it stays 8, while a
                      // 10-pixel-high body limits it to 4.5.
                      float Radius= Math.Min((WidthFull-1)/2,Math.Min((HeightFull-1)/2,CornerRadius));
                      float Diameter= Radius+Radius;
                      // Half the straight part of the side that carries the pointer; the cast
                      // compares against Horizontal, the first Orientation value, to choose height
                      // or width. Example: body height 40, Diameter 16 gives (40-16)/2 = 12.
                      float CutFullPointerBase= ((int)PointerOrientation==0? (HeightFull-Diameter): (WidthFull-Diameter))/2;
                      // The body is too thin for arcs, so a square-cornered rectangle of the whole
                      // envelope is returned instead.
                      if (HeightFull<2 || WidthFull<2)
                          return recF.PathRoundRectangle(0);
                      GraphicsPath gp= new GraphicsPath();
                      // With a radius under 2 the body corners stay sharp and the two quarter
                      // ellipses span nearly the whole side. GraphicsPath joins each new segment
                      // to the previous end with a straight line, so the pointer is made from one
                      // side line plus two arcs.
                      if (Radius<2)
                          // U lots of tight points.
                          switch(PointerAlignment)
                              {
                              // Arcs with negative sweeps run counterclockwise on screen, so the
                              // outline goes up the left side, out to the tip and back along the
                              // ellipse halves, and CloseFigure adds the top and bottom edges.
                              case AlignmentDirection.Right:
                                  gp.AddLine(X_0, Y_0+HeightFull, X_0, Y_0);
                                  gp.AddArc(X_0+WidthFull,Y_0-CutFullPointerBase,2*PointerLength,2*CutFullPointerBase,180,-90);
                                  gp.AddArc(X_0+WidthFull,Y_0+CutFullPointerBase,2*PointerLength,2*CutFullPointerBase,270,-90);
                                  break;
                              case AlignmentDirection.Left:
                                  gp.AddLine(X_0+WidthFull, Y_0, X_0+WidthFull, Y_0+HeightFull);
                                  gp.AddArc(X_0-2*PointerLength,Y_0+CutFullPointerBase,2*PointerLength,2*CutFullPointerBase,0,-90);
                                  gp.AddArc(X_0-2*PointerLength,Y_0-CutFullPointerBase,2*PointerLength,2*CutFullPointerBase,90,-90);
                                  break;
                              case AlignmentDirection.Top:
                                  gp.AddLine(X_0+WidthFull, Y_0+HeightFull, X_0, Y_0+HeightFull);
                                  gp.AddArc(X_0-CutFullPointerBase,Y_0-2*PointerLength,2*CutFullPointerBase,2*PointerLength,90,-90);
                                  gp.AddArc(X_0+CutFullPointerBase,Y_0-2*PointerLength,2*CutFullPointerBase,2*PointerLength,180,-90);
                                  break;
                              case AlignmentDirection.Bottom: 
                                  gp.AddLine(X_0, Y_0, X_0+WidthFull, Y_0);
                                  gp.AddArc(X_0+CutFullPointerBase,Y_0+HeightFull,2*CutFullPointerBase,2*PointerLength,270,-90);
                                  gp.AddArc(X_0-CutFullPointerBase,Y_0+HeightFull,2*CutFullPointerBase,2*PointerLength,0,-90);
                                  break;
                              }
                      else
                          // Proper type of pointer wit smooth corners.
                          switch(PointerAlignment)
                              {
                              // Clockwise from the top-right corner. With the 100x40, Radius 8,
                              // Cut 12 example, the first pointer arc runs from (80,8) to the tip
                              // (100,20) and the second from there to (80,32). That is exactly
                              // where the bottom-right corner arc starts, so no step appears.
                              case AlignmentDirection.Right:
                                  gp.AddArc(X_0+WidthFull-Diameter, Y_0         , Diameter, Diameter, 270, 90);
                                  gp.AddArc(X_0+WidthFull         , Y_0+Radius-CutFullPointerBase, 2*PointerLength, 2*CutFullPointerBase, 180, -90);
                                  gp.AddArc(X_0+WidthFull         , Y_0+Radius+CutFullPointerBase, 2*PointerLength, 2*CutFullPointerBase, 270, -90);
                                  gp.AddArc(X_0+WidthFull-Diameter, Y_0+HeightFull-Diameter  , Diameter, Diameter, 0, 90);
                                  gp.AddArc(X_0         , Y_0+HeightFull-Diameter  , Diameter, Diameter, 90, 90);
                                  gp.AddArc(X_0         , Y_0         , Diameter, Diameter, 180, 90);
                                  break;
                              case AlignmentDirection.Left:
                                  gp.AddArc(X_0+WidthFull-Diameter, Y_0               , Diameter, Diameter, 270, 90);
                                  gp.AddArc(X_0+WidthFull-Diameter, Y_0+HeightFull-Diameter, Diameter, Diameter, 0, 90);
                                  gp.AddArc(X_0         , Y_0+HeightFull-Diameter, Diameter, Diameter, 90, 90);
                                  // On the left side the pointer arcs are listed bottom to top so
                                  // the outline keeps its clockwise order after the bottom-left
                                  // corner.
                                  gp.AddArc(X_0-2*PointerLength     , Y_0+Radius+CutFullPointerBase, 2*PointerLength, 2*CutFullPointerBase, 0, -90);
                                  gp.AddArc(X_0-2*PointerLength     , Y_0+Radius-CutFullPointerBase, 2*PointerLength, 2*CutFullPointerBase, 90, -90);
                                  gp.AddArc(X_0         , Y_0               , Diameter, Diameter, 180, 90);
                                  break;
                              case AlignmentDirection.Top:
                                  gp.AddArc(X_0                                       , Y_0, Diameter, Diameter, 180, 90);
                                  // Top and Bottom mirror the Right case on the other axis: the
                                  // ellipse is 2*Cut wide and 2*PointerLength tall, and its
                                  // half-arcs meet at the middle of the carved edge.
                                  gp.AddArc(X_0+Radius-CutFullPointerBase, Y_0-2*PointerLength, 2*CutFullPointerBase, 2*PointerLength, 90, -90);
                                  gp.AddArc(X_0+Radius+CutFullPointerBase, Y_0-2*PointerLength, 2*CutFullPointerBase, 2*PointerLength, 180, -90);
                                  gp.AddArc(X_0+WidthFull-Diameter, Y_0, Diameter, Diameter, 270, 90);
                                  gp.AddArc(X_0+WidthFull-Diameter, Y_0+HeightFull-Diameter, Diameter, Diameter, 0, 90);
                                  gp.AddArc(X_0, Y_0+HeightFull-Diameter, Diameter, Diameter, 90, 90);
                                  break;
                              case AlignmentDirection.Bottom: 
                                  gp.AddArc(X_0, Y_0, Diameter, Diameter, 180, 90);
                                  gp.AddArc(X_0+WidthFull-Diameter, Y_0, Diameter, Diameter, 270, 90);
                                  gp.AddArc(X_0+WidthFull-Diameter, Y_0+HeightFull-Diameter, Diameter, Diameter, 0, 90);
                                  gp.AddArc(X_0+Radius+CutFullPointerBase,Y_0+HeightFull,2*CutFullPointerBase,2*PointerLength,270,-90);
                                  gp.AddArc(X_0+Radius-CutFullPointerBase,Y_0+HeightFull,2*CutFullPointerBase,2*PointerLength,0,-90);
                                  gp.AddArc(X_0, Y_0+HeightFull-Diameter, Diameter, Diameter, 90, 90);
                                  break;
                              }
                      // CloseFigure joins the last arc end to the first arc start, which adds the
                      // last straight side.
                      gp.CloseFigure();
                      return gp;
                      };
            }


        ///<summary>Double elliptical pointer that does not extend the envelope.</summary>
        public static Func<RectangleF,GraphicsPath> ButtonContourDualPointerElliptical(Orientation PointerOrientation, float RelativePointerLength, float CornerRadius)
            {
            // An undefined orientation gets the same rounded-rectangle fallback as the
            // single-pointer factories.
            if (!Enum.IsDefined(typeof(Orientation),PointerOrientation))
                return delegate(RectangleF recF)
                          {
                          return recF.PathRoundRectangle(Math.Min(10,Math.Min(recF.Width,recF.Height)/2));
                          };
            // Clamped to 0..0.5 because a pointer is carved from each end; 0.5 leaves no body, and
            // the guard below then returns a plain rectangle.
            RelativePointerLength= Math.Min(0.5f,Math.Max(0,RelativePointerLength));
            return delegate(RectangleF recF)
                      {
                      float X_0= recF.X, Y_0= recF.Y;
                      float WidthFull= recF.Width, HeightFull= recF.Height;
                      float PointerLength= 0;
                      switch(PointerOrientation)
                          {
                          // Both ends lose PointerLength, so the body is centered. Example: 100
                          // wide with fraction 0.2 leaves a 60-pixel body starting at X_0+20.
                          case Orientation.Horizontal: PointerLength= WidthFull*RelativePointerLength; WidthFull-= 2*PointerLength; X_0+= PointerLength; break;
                          case Orientation.Vertical:   PointerLength= HeightFull*RelativePointerLength; HeightFull-= 2*PointerLength; Y_0+= PointerLength; break;
                          }
                      float Radius= Math.Min((WidthFull-1)/2,Math.Min((HeightFull-1)/2,CornerRadius));
                      float Diameter= Radius+Radius;
                      float CutFullPointerBase= ((int)PointerOrientation==0? (HeightFull-Diameter): (WidthFull-Diameter))/2;
                      if (HeightFull<2 || WidthFull<2)
                          return recF.PathRoundRectangle(0);
                      GraphicsPath gp= new GraphicsPath();
                      // Tight variant: two U-shaped ends made only of quarter ellipses; the
                      // straight top and bottom (or left and right) sides come from the automatic
                      // joins and CloseFigure.
                      if (Radius<2)
                          // U-shapes with lots of tight points.
                          switch(PointerOrientation)
                              {
                              case Orientation.Horizontal:
                                  gp.AddArc(X_0-2*PointerLength, Y_0+CutFullPointerBase, 2*PointerLength, 2*CutFullPointerBase,  0, -90);
                                  gp.AddArc(X_0-2*PointerLength, Y_0-CutFullPointerBase, 2*PointerLength, 2*CutFullPointerBase, 90, -90);
                                  gp.AddArc(X_0+WidthFull      , Y_0-CutFullPointerBase, 2*PointerLength, 2*CutFullPointerBase, 180, -90);
                                  gp.AddArc(X_0+WidthFull      , Y_0+CutFullPointerBase, 2*PointerLength, 2*CutFullPointerBase, 270, -90);
                                  break;
                              case Orientation.Vertical:
                                  gp.AddArc(X_0+CutFullPointerBase      , Y_0+HeightFull         , 2*CutFullPointerBase, 2*PointerLength,  270, -90);
                                  gp.AddArc(X_0-CutFullPointerBase      , Y_0+HeightFull         , 2*CutFullPointerBase, 2*PointerLength,    0, -90);
                                  gp.AddArc(X_0-CutFullPointerBase      , Y_0-2*PointerLength    , 2*CutFullPointerBase, 2*PointerLength,   90, -90);
                                  gp.AddArc(X_0+CutFullPointerBase      , Y_0-2*PointerLength    , 2*CutFullPointerBase, 2*PointerLength,  180, -90);
                                  break;
                              }
                      else
                          // Proper type of pointers with smooth corners.
                          switch(PointerOrientation)
                              {
                              // Horizontal is the single Right pointer path with the Left pointer
                              // arcs inserted between the bottom-left and top-left corners, so one
                              // clockwise loop carries both pointers.
                              case Orientation.Horizontal:
                                  gp.AddArc(X_0+WidthFull-Diameter, Y_0         , Diameter, Diameter, 270, 90);
                                  gp.AddArc(X_0+WidthFull         , Y_0+Radius-CutFullPointerBase, 2*PointerLength, 2*CutFullPointerBase, 180, -90);
                                  gp.AddArc(X_0+WidthFull         , Y_0+Radius+CutFullPointerBase, 2*PointerLength, 2*CutFullPointerBase, 270, -90);
                                  gp.AddArc(X_0+WidthFull-Diameter, Y_0+HeightFull-Diameter  , Diameter, Diameter, 0, 90);
                                  gp.AddArc(X_0         , Y_0+HeightFull-Diameter  , Diameter, Diameter, 90, 90);
                                  gp.AddArc(X_0-2*PointerLength     , Y_0+Radius+CutFullPointerBase, 2*PointerLength, 2*CutFullPointerBase, 0, -90);
                                  gp.AddArc(X_0-2*PointerLength     , Y_0+Radius-CutFullPointerBase, 2*PointerLength, 2*CutFullPointerBase, 90, -90);
                                  gp.AddArc(X_0         , Y_0         , Diameter, Diameter, 180, 90);
                                  break;
                              // Vertical likewise merges the Top and Bottom single-pointer
                              // sequences into one clockwise loop.
                              case Orientation.Vertical:
                                  gp.AddArc(X_0                                       , Y_0, Diameter, Diameter, 180, 90);
                                  gp.AddArc(X_0+Radius-CutFullPointerBase, Y_0-2*PointerLength, 2*CutFullPointerBase, 2*PointerLength, 90, -90);
                                  gp.AddArc(X_0+Radius+CutFullPointerBase, Y_0-2*PointerLength, 2*CutFullPointerBase, 2*PointerLength, 180, -90);
                                  gp.AddArc(X_0+WidthFull-Diameter, Y_0, Diameter, Diameter, 270, 90);
                                  gp.AddArc(X_0+WidthFull-Diameter, Y_0+HeightFull-Diameter, Diameter, Diameter, 0, 90);
                                  gp.AddArc(X_0+Radius+CutFullPointerBase,Y_0+HeightFull,2*CutFullPointerBase,2*PointerLength,270,-90);
                                  gp.AddArc(X_0+Radius-CutFullPointerBase,Y_0+HeightFull,2*CutFullPointerBase,2*PointerLength,0,-90);
                                  gp.AddArc(X_0, Y_0+HeightFull-Diameter, Diameter, Diameter, 90, 90);
                                  break;
                              }
                      gp.CloseFigure();
                      return gp;
                      };
            }


        ///<summary>Single triangular pointer that does not extend the envelope.</summary>
        public static Func<RectangleF,GraphicsPath> ButtonContourPointerTriangular(AlignmentDirection PointerAlignment, float RelativePointerLength, float CornerRadius)
            {
            // An undefined alignment value falls back to the rounded rectangle.
            if (!Enum.IsDefined(typeof(AlignmentDirection),PointerAlignment))
                return delegate(RectangleF recF)
                          {
                          return recF.PathRoundRectangle(Math.Min(10,Math.Min(recF.Width,recF.Height)/2));
                          };
            Orientation PointerOrientation= PointerAlignment.ToOrientation();
            // Same 0..1 clamp as the elliptical pointer; at 1 the carved body is empty and the
            // guard returns a rectangle.
            RelativePointerLength= Math.Min(1,Math.Max(0,RelativePointerLength));
            return delegate(RectangleF recF)
                      {
                      float X_0= recF.X, Y_0= recF.Y;
                      float WidthFull= recF.Width, HeightFull= recF.Height;
                      // HeightPointer is the envelope side across the pointer axis, the base of
                      // the triangle; PointerLength is its height along the axis.
                      float PointerLength= 0, HeightPointer= 0;
                      switch(PointerOrientation)
                          {
                          case Orientation.Horizontal: PointerLength= WidthFull*RelativePointerLength; HeightPointer= HeightFull; WidthFull-= PointerLength;if (PointerAlignment==AlignmentDirection.Left) X_0+= PointerLength; break;
                          case Orientation.Vertical:   PointerLength= HeightFull*RelativePointerLength; HeightPointer= WidthFull; HeightFull-= PointerLength; if (PointerAlignment==AlignmentDirection.Top) Y_0+= PointerLength; break;
                          }
                      float Radius= Math.Min((WidthFull-1)/2,Math.Min((HeightFull-1)/2,CornerRadius));
                      float Diameter= Radius+Radius;
                      // The angle between the carved body edge and the slanted pointer edge. For
                      // base 40 and length 20 it is atan2(20, 20) = 45 degrees, which is both the
                      // fillet sweep and the turn at that corner.
                      double PointerHalfAngle= Math.Atan2(0.5*HeightPointer,PointerLength);
                      float PointerHalfAngleDegrees= ((double)(PointerHalfAngle*(180/Math.PI))).ToFloat();
                      // The tangent length of a fillet is radius times tan(turn/2), so the corner
                      // arc is moved back from the body corner by this amount. With Radius 8 and
                      // 45 degrees that is about 3.31.
                      float CutFullPointerBase= (Radius*Math.Tan(0.5*PointerHalfAngle)).ToFloat();
                      if (HeightFull<2 || WidthFull<2)
                          return recF.PathRoundRectangle(0);
                      GraphicsPath gp= new GraphicsPath();
                      // No fillets: five points trace three body corners and the tip, and
                      // CloseFigure adds the last edge.
                      if (Radius<2)
                          // No rounded corners.
                          switch(PointerAlignment)
                              {
                              case AlignmentDirection.Right:
                                  gp.AddLines(new PointF[] {new PointF(X_0, Y_0+HeightFull),new PointF(X_0,Y_0),new PointF(X_0+WidthFull,Y_0),recF.MiddleRight(),new PointF(X_0+WidthFull, Y_0+HeightFull)});
                                  break;
                              case AlignmentDirection.Left:
                                  gp.AddLines(new PointF[] {new PointF(X_0, Y_0+HeightFull),recF.MiddleLeft(),new PointF(X_0, Y_0),new PointF(X_0+WidthFull,Y_0),new PointF(X_0+WidthFull, Y_0+HeightFull)});
                                  break;
                              case AlignmentDirection.Top:
                                  gp.AddLines(new PointF[] {new PointF(X_0, Y_0+HeightFull),new PointF(X_0, Y_0), recF.TopCenter(),new PointF(X_0+WidthFull, Y_0),new PointF(X_0+WidthFull, Y_0+HeightFull)});
                                  break;
                              case AlignmentDirection.Bottom: 
                                  gp.AddLines(new PointF[] {recF.BottomCenter(),new PointF(X_0, Y_0+HeightFull),new PointF(X_0, Y_0),new PointF(X_0+WidthFull,Y_0),new PointF(X_0+WidthFull,Y_0+HeightFull)});
                                  break;
                              }
                      else
                          // Proper rounded corners.
                          switch(PointerAlignment)
                              {
                              case AlignmentDirection.Right:
                                  // The top-right fillet starts 3.31 before the body corner and
                                  // sweeps 45 degrees. In the 100x40 example it ends near (82.35,
                                  // 2.34), on the line from (80,0) to the tip (100,20). The
                                  // zero-length AddLine inserts the tip so the joins draw straight
                                  // to it and away from it.
                                  gp.AddArc(X_0+WidthFull-Radius-CutFullPointerBase, Y_0, Diameter, Diameter, 270, PointerHalfAngleDegrees);
                                  gp.AddLine(recF.MiddleRight(),recF.MiddleRight());
                                  gp.AddArc(X_0+WidthFull-Radius-CutFullPointerBase, Y_0+HeightFull-Diameter  , Diameter, Diameter, 90-PointerHalfAngleDegrees, PointerHalfAngleDegrees);
                                  gp.AddArc(X_0         , Y_0+HeightFull-Diameter  , Diameter, Diameter, 90, 90);
                                  gp.AddArc(X_0         , Y_0         , Diameter, Diameter, 180, 90);
                                  break;
                              case AlignmentDirection.Left:
                                  gp.AddArc(X_0+WidthFull-Diameter, Y_0               , Diameter, Diameter, 270, 90);
                                  gp.AddArc(X_0+WidthFull-Diameter, Y_0+HeightFull-Diameter, Diameter, Diameter, 0, 90);
                                  // The Left case mirrors this: the fillets sit X_0-Radius+Cut,
                                  // left of the body corner, and their sweeps end or start on the
                                  // slanted edges towards MiddleLeft.
                                  gp.AddArc(X_0-Radius+CutFullPointerBase     , Y_0+HeightFull-Diameter, Diameter, Diameter, 90, PointerHalfAngleDegrees);
                                  gp.AddLine(recF.MiddleLeft(),recF.MiddleLeft());
                                  gp.AddArc(X_0-Radius+CutFullPointerBase     , Y_0         , Diameter, Diameter, 270-PointerHalfAngleDegrees, PointerHalfAngleDegrees);
                                  break;
                              case AlignmentDirection.Top:
                                  // The Top and Bottom fillets shift along the vertical axis by
                                  // Radius minus or plus Cut, with sweeps starting at 180, 360, 0
                                  // or 180 minus the half-angle, so each arc ends on its slanted
                                  // edge.
                                  gp.AddArc(X_0                                       , Y_0-Radius+CutFullPointerBase, Diameter, Diameter, 180, PointerHalfAngleDegrees);
                                  gp.AddLine(recF.TopCenter(),recF.TopCenter());
                                  gp.AddArc(X_0+WidthFull-Diameter, Y_0-Radius+CutFullPointerBase, Diameter, Diameter, 360-PointerHalfAngleDegrees, PointerHalfAngleDegrees);
                                  gp.AddArc(X_0+WidthFull-Diameter, Y_0+HeightFull-Diameter, Diameter, Diameter, 0, 90);
                                  gp.AddArc(X_0, Y_0+HeightFull-Diameter, Diameter, Diameter, 90, 90);
                                  break;
                              case AlignmentDirection.Bottom: 
                                  gp.AddArc(X_0, Y_0, Diameter, Diameter, 180, 90);
                                  gp.AddArc(X_0+WidthFull-Diameter, Y_0, Diameter, Diameter, 270, 90);
                                  gp.AddArc(X_0+WidthFull-Diameter, Y_0+HeightFull-Radius-CutFullPointerBase, Diameter, Diameter, 0, PointerHalfAngleDegrees);
                                  gp.AddLine(recF.BottomCenter(),recF.BottomCenter());
                                  gp.AddArc(X_0, Y_0+HeightFull-Radius-CutFullPointerBase, Diameter, Diameter, 180-PointerHalfAngleDegrees, PointerHalfAngleDegrees);
                                  break;
                              }
                      // Closing joins the final arc back to the first arc, adding the last
                      // straight body side.
                      gp.CloseFigure();
                      return gp;
                      };
            }


        ///<summary>Double triangular pointer that does not extend the envelope.</summary>
        public static Func<RectangleF,GraphicsPath> ButtonContourDualPointerTriangular(Orientation PointerOrientation, float RelativePointerLength, float CornerRadius)
            {
            if (!Enum.IsDefined(typeof(Orientation),PointerOrientation))
                return delegate(RectangleF recF)
                          {
                          return recF.PathRoundRectangle(Math.Min(10,Math.Min(recF.Width,recF.Height)/2));
                          };
            // Clamped to 0..0.5 because the body loses PointerLength at both ends.
            RelativePointerLength= Math.Min(0.5f,Math.Max(0,RelativePointerLength));
            return delegate(RectangleF recF)
                      {
                      // This guard checks the whole envelope before any pointer is carved, unlike
                      // the single-pointer factories, which check the carved body.
                      if (recF.Height<2 || recF.Width<2)
                          return recF.PathRoundRectangle(0);
                      float X_0= recF.X, Y_0= recF.Y;
                      float WidthFull= recF.Width, HeightFull= recF.Height;
                      float PointerLength= 0, HeightPointer= 0;
                      switch(PointerOrientation)
                          {
                          case Orientation.Horizontal: PointerLength= WidthFull*RelativePointerLength; HeightPointer= HeightFull; WidthFull-= 2*PointerLength; X_0+= PointerLength; break;
                          case Orientation.Vertical:   PointerLength= HeightFull*RelativePointerLength; HeightPointer= WidthFull; HeightFull-= 2*PointerLength; Y_0+= PointerLength; break;
                          }
                      float Radius= Math.Min((WidthFull-1)/2,Math.Min((HeightFull-1)/2,CornerRadius));
                      float Diameter= Radius+Radius;
                      // The angle and tangent length are computed as for the single triangle, and
                      // both pointers share them because each has the full cross side as its base.
                      double PointerHalfAngle= Math.Atan2(0.5*HeightPointer,PointerLength);
                      float PointerHalfAngleDegrees= ((double)(PointerHalfAngle*(180/Math.PI))).ToFloat();
                      float CutFullPointerBase= (Radius*Math.Tan(0.5*PointerHalfAngle)).ToFloat();
                      GraphicsPath gp= new GraphicsPath();
                      // Six points give two tips and four sharp body corners.
                      if (Radius<2)
                          // No corners on the curved part.
                          switch(PointerOrientation)
                              {
                              case Orientation.Horizontal:
                                  gp.AddLines(new PointF[] {new PointF(X_0, Y_0+HeightFull), recF.MiddleLeft(), new PointF(X_0, Y_0),new PointF(X_0+WidthFull, Y_0),recF.MiddleRight(), new PointF(X_0+WidthFull, Y_0+HeightFull)});
                                  break;
                              case Orientation.Vertical:
                                  gp.AddLines(new PointF[] {recF.BottomCenter(),new PointF(X_0, Y_0+HeightFull),new PointF(X_0, Y_0),recF.TopCenter(),new PointF(X_0+WidthFull, Y_0),new PointF(X_0+WidthFull, Y_0+HeightFull)});
                                  break;
                              }
                      else
                          // Proper round corners.
                          switch(PointerOrientation)
                              {
                              // A clockwise loop with two fillets around each tip, and a
                              // zero-length line at each tip so the joins meet there.
                              case Orientation.Horizontal:
                                  gp.AddArc(X_0+WidthFull-Radius-CutFullPointerBase, Y_0         , Diameter, Diameter, 270, PointerHalfAngleDegrees);
                                  gp.AddLine(recF.MiddleRight(),recF.MiddleRight());
                                  gp.AddArc(X_0+WidthFull-Radius-CutFullPointerBase, Y_0+HeightFull-Diameter  , Diameter, Diameter, 90-PointerHalfAngleDegrees, PointerHalfAngleDegrees);
                                  gp.AddArc(X_0-Radius+CutFullPointerBase     , Y_0+HeightFull-Diameter, Diameter, Diameter, 90, PointerHalfAngleDegrees);
                                  gp.AddLine(recF.MiddleLeft(),recF.MiddleLeft());
                                  gp.AddArc(X_0-Radius+CutFullPointerBase     , Y_0         , Diameter, Diameter, 270-PointerHalfAngleDegrees, PointerHalfAngleDegrees);
                                  break;
                              case Orientation.Vertical:
                                  gp.AddArc(X_0                                       , Y_0-Radius+CutFullPointerBase, Diameter, Diameter, 180, PointerHalfAngleDegrees);
                                  gp.AddLine(recF.TopCenter(),recF.TopCenter());
                                  gp.AddArc(X_0+WidthFull-Diameter, Y_0-Radius+CutFullPointerBase, Diameter, Diameter, 360-PointerHalfAngleDegrees, PointerHalfAngleDegrees);
                                  gp.AddArc(X_0+WidthFull-Diameter, Y_0+HeightFull-Radius-CutFullPointerBase, Diameter, Diameter, 0, PointerHalfAngleDegrees);
                                  gp.AddLine(recF.BottomCenter(),recF.BottomCenter());
                                  gp.AddArc(X_0, Y_0+HeightFull-Radius-CutFullPointerBase, Diameter, Diameter, 180-PointerHalfAngleDegrees, PointerHalfAngleDegrees);
                                  break;
                              }
                      gp.CloseFigure();
                      return gp;
                      };
            }


        ///<summary>Triangular pointer along a midpoint beside of the envelope perimeter that does not extend the envelope.</summary>
        public static Func<RectangleF,GraphicsPath> ButtonContourHalfPointerTriangular(AlignmentDirection PointerAlignment, float RelativePointerLength, bool TopLeftHalf)
            {
            if (!Enum.IsDefined(typeof(AlignmentDirection),PointerAlignment))
                return delegate(RectangleF recF)
                          {
                          return recF.PathRoundRectangle(Math.Min(10,Math.Min(recF.Width,recF.Height)/2));
                          };
            Orientation PointerOrientation= PointerAlignment.ToOrientation();
            // Clamped to 0..1; no corner radius is used by any shape this factory makes.
            RelativePointerLength= Math.Min(1,Math.Max(0,RelativePointerLength));
            return delegate(RectangleF recF)
                      {
                      float X_0= recF.X, Y_0= recF.Y;
                      float WidthFull= recF.Width, HeightFull= recF.Height;
                      float PointerLength= 0;
                      switch(PointerOrientation)
                          {
                          // The body is carved as in the other single-pointer factories; Left and
                          // Top shift the body origin past the pointer.
                          case Orientation.Horizontal: PointerLength= WidthFull*RelativePointerLength; WidthFull-= PointerLength;if (PointerAlignment==AlignmentDirection.Left) X_0+= PointerLength; break;
                          case Orientation.Vertical:   PointerLength= HeightFull*RelativePointerLength; HeightFull-= PointerLength; if (PointerAlignment==AlignmentDirection.Top) Y_0+= PointerLength; break;
                          }
                      // The guard tests the full envelope, not the carved body.
                      if (recF.Height<2 || recF.Width<2)
                          return recF.PathRoundRectangle(0);
                      GraphicsPath gp= new GraphicsPath();
                      // No rounded corners.
                      switch(PointerAlignment)
                          {
                          // The pointer is a right triangle: its tip is a corner of recF, and its
                          // slanted edge starts at the body corner on the other end of that side.
                          // For Right and Left, TopLeftHalf true puts the tip at the bottom
                          // corner; for Top and Bottom it puts the tip at the right corner.
                          // Otherwise the opposite corner is used.
                          case AlignmentDirection.Right:
                              if (TopLeftHalf)
                                  gp.AddLines(new PointF[] {new PointF(X_0, Y_0+HeightFull),new PointF(X_0,Y_0),new PointF(X_0+WidthFull,Y_0),recF.BottomRight()});
                              else
                                  gp.AddLines(new PointF[] {new PointF(X_0, Y_0+HeightFull),new PointF(X_0,Y_0),recF.TopRight(),new PointF(X_0+WidthFull, Y_0+HeightFull)});
                              break;
                          case AlignmentDirection.Left:
                              if (TopLeftHalf)
                                  gp.AddLines(new PointF[] {recF.BottomLeft(), new PointF(X_0, Y_0),new PointF(X_0+WidthFull,Y_0),new PointF(X_0+WidthFull, Y_0+HeightFull)});
                              else
                                  gp.AddLines(new PointF[] {new PointF(X_0, Y_0+HeightFull),recF.TopLeft(),new PointF(X_0+WidthFull,Y_0),new PointF(X_0+WidthFull, Y_0+HeightFull)});
                              break;
                          case AlignmentDirection.Top:
                              if (TopLeftHalf)
                                  gp.AddLines(new PointF[] {new PointF(X_0, Y_0+HeightFull),new PointF(X_0, Y_0), recF.TopRight(),new PointF(X_0+WidthFull, Y_0+HeightFull)});
                              else
                                  gp.AddLines(new PointF[] {new PointF(X_0, Y_0+HeightFull),recF.TopLeft(),new PointF(X_0+WidthFull,Y_0),new PointF(X_0+WidthFull, Y_0+HeightFull)});
                              break;
                          case AlignmentDirection.Bottom: 
                              if (TopLeftHalf)
                                  gp.AddLines(new PointF[] {recF.BottomRight(), new PointF(X_0, Y_0+HeightFull),new PointF(X_0, Y_0),new PointF(X_0+WidthFull,Y_0)});
                              else
                                  gp.AddLines(new PointF[] {recF.BottomLeft(), new PointF(X_0, Y_0),new PointF(X_0+WidthFull,Y_0),new PointF(X_0+WidthFull, Y_0+HeightFull)});
                              break;
                          }
                      gp.CloseFigure();
                      return gp;
                      };
            }


        /// <summary>
        /// Default contour: the envelope rectangle. Each get returns a new delegate.
        /// </summary>
        private static Func<RectangleF,GraphicsPath> ButtonContourDefault
            {
            get 
                {
                return delegate(RectangleF recF)
                          {
                          GraphicsPath gp= new GraphicsPath();
                          gp.AddRectangle(recF);
                          return gp;
                          };
                }
            }


        /// <summary>
        /// Default text anchor: the center point of the contour rectangle.
        /// </summary>
        private static Func<RectangleF,PointF> TextLocationDefault
            {
            get 
                {
                return delegate(RectangleF recF)
                          {
                          return recF.MiddleCenter();
                          };
                }
            }


        /// <summary>
        /// Default gradient area: the control's client rectangle, which can differ from the
        /// contour's deflated rectangle.
        /// </summary>
        private static Func<Control,Rectangle> ButtonGradientRectangleDefault
            {
            get 
                {
                return delegate(Control ctrl)
                          {
                          return ctrl.ClientRectangle;
                          };
                }
            }


        /// <summary>
        /// Load, size, focus and fore/back color events all run the rebuild, so the cached path,
        /// region and brushes follow each of these changes. Double buffering pairs with the empty
        /// OnPaintBackground so the whole frame is drawn in OnPaint.
        /// </summary>
        public ButtonAnyShapeWinCtrl()
            {
            ButtonContour_= ButtonContourDefault;
            TextLocation_= TextLocationDefault;
            ButtonGradientRectangle_= ButtonGradientRectangleDefault;
            Load+= ButtonAnyShapeWinCtrl_ControlChanged;
            SizeChanged+= ButtonAnyShapeWinCtrl_ControlChanged;
            GotFocus+= ButtonAnyShapeWinCtrl_ControlChanged;
            LostFocus+= ButtonAnyShapeWinCtrl_ControlChanged;
            ForeColorChanged+= ButtonAnyShapeWinCtrl_ControlChanged;
            BackColorChanged+= ButtonAnyShapeWinCtrl_ControlChanged;
            MouseEnter+= ButtonAnyShapeWinCtrl_MouseEnter;
            MouseDown+= ButtonAnyShapeWinCtrl_MouseDown;
            MouseUp+= ButtonAnyShapeWinCtrl_MouseUp;
            MouseMove+= ButtonAnyShapeWinCtrl_MouseMove;
            DoubleBuffered= true;
            }


        /// <summary>
        /// Setting null restores the default anchor. The cache is rebuilt before
        /// TextLocationChanged is raised, so handlers see the updated layout.
        /// </summary>
        public virtual Func<RectangleF,PointF> TextLocation
            {
            get
                {
                return TextLocation_;
                }
            set
                {
                if (value==null)
                    value= TextLocationDefault;
                TextLocation_= value;
                ButtonAnyShapeWinCtrl_ControlChanged();
                if (TextLocationChanged!=null) TextLocationChanged(this,EventArgs.Empty);
                }
            }


        public virtual event EventHandler TextLocationChanged;


        /// <summary>
        /// Setting null restores the plain rectangle. There is no equality check, so assigning the
        /// same delegate still rebuilds the path and region and raises ButtonContourChanged.
        /// </summary>
        public virtual Func<RectangleF,GraphicsPath> ButtonContour
            {
            get
                {
                return ButtonContour_;
                }
            set
                {
                if (value==null)
                    value= ButtonContourDefault;
                ButtonContour_= value;
                ButtonAnyShapeWinCtrl_ControlChanged();
                if (ButtonContourChanged!=null) ButtonContourChanged(this,EventArgs.Empty);
                }
            }


        public virtual event EventHandler ButtonContourChanged;


        /// <summary>
        /// The returned rectangle becomes the span of every LinearGradientBrush; null restores the
        /// client rectangle.
        /// </summary>
        public virtual Func<Control,Rectangle> ButtonGradientRectangle
            {
            get
                {
                return ButtonGradientRectangle_;
                }
            set
                {
                if (value==null)
                    value= ButtonGradientRectangleDefault;
                ButtonGradientRectangle_= value;
                ButtonAnyShapeWinCtrl_ControlChanged();
                if (ButtonGradientRectangleChanged!=null) ButtonGradientRectangleChanged(this,EventArgs.Empty);
                }
            }


        public virtual event EventHandler ButtonGradientRectangleChanged;


        /// <summary>
        /// Equal values return early with no rebuild and no event; a new color recomputes all
        /// derived shades and brushes.
        /// </summary>
        public virtual Color ButtonColor
            {
            get
                {
                return ButtonColor_;
                }
            set
                {
                if (ButtonColor_==value)
                    return;
                ButtonColor_= value;
                ButtonAnyShapeWinCtrl_ControlChanged();
                if (ButtonColorChanged!=null) ButtonColorChanged(this,EventArgs.Empty);
                }
            }


        public virtual event EventHandler ButtonColorChanged;


        /// <summary>
        /// Equal values return early; otherwise the cache is rebuilt and TextAlignChanged is
        /// raised.
        /// </summary>
        public virtual ContentAlignment TextAlign
            {
            get
                {
                return TextAlign_;
                }
            set
                {
                if (TextAlign_==value)
                    return;
                TextAlign_= value;
                ButtonAnyShapeWinCtrl_ControlChanged();
                if (TextAlignChanged!=null) TextAlignChanged(this,EventArgs.Empty);
                }
            }


        public virtual event EventHandler TextAlignChanged;


        /// <summary>
        /// Only the setter is overridden. The text is measured at paint time and pt_Text does not
        /// depend on it, so a repaint is enough and no rebuild is needed.
        /// </summary>
        public override string Text
            {
            set
                {
                base.Text= value;
                Invalidate();
                }
            }


        /// <summary>
        /// Public entry to the rebuild, for contour delegates whose output changes without a
        /// property being set.
        /// </summary>
        public virtual void RefreshContour()
            {
            ButtonAnyShapeWinCtrl_ControlChanged();
            }



        /// <summary>
        /// Raised at the end of OnPaint, after the button, text and outlines are drawn, so its
        /// handlers draw on top of the button.
        /// </summary>
        public event PaintEventHandler Paint;


        /// <summary>
        /// Left empty: the background is cleared inside OnPaint instead.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
            {
            }


        /// <summary>
        /// Draws only from the cache built by ButtonAnyShapeWinCtrl_ControlChanged. The order is
        /// clear, fill the shape, text, solid outline, dashed focus outline, then the Paint event.
        /// Pressed state uses a 2.5-pixel DarkDark outline, otherwise a 1.6-pixel Dark one.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
            {
            Pen pn_Outline;
            if (MouseButtonDown)
                pn_Outline= new Pen(ButtonColorDarkDark,2.5f);
            else
                pn_Outline= new Pen(ButtonColorDark,1.6f);
            Graphics g= e.Graphics;
            g.SmoothingMode= SmoothingMode.HighQuality;
            g.Clear(BackColor);
            g.FillPath(br_Button,gp_Button);
            if (Text!=null)
                {
                // The measured size and TextAlign_ turn the single anchor point into the layout
                // rectangle passed to DrawString.
                SizeF sz= g.MeasureString(Text,Font);
                g.DrawString(Text,Font,br_Text,pt_Text.ToRectangle(sz,TextAlign_));
                }
            g.DrawPath(pn_Outline,gp_Button);
            // The dashed pen is drawn over the solid outline, so focus shows as a dashed pattern
            // along the contour.
            if (Focused)
                {
                Pen Outline2= new Pen(ButtonColorDark);
                Outline2.DashStyle= DashStyle.Dash;
                Outline2.DashCap= DashCap.Flat;
                g.DrawPath(Outline2,gp_Button);
                }
            if (Paint!=null)
                Paint(this,e);
            pn_Outline.Dispose();
            }


        /// <summary>
        /// Rebuilds all paint data, then invalidates. Shades are derived first because the brushes
        /// use them. The contour is called twice on the same rectangle, once for the hit-test
        /// Region and once for the painted path. Any exception goes to ExceptionRequest instead of
        /// leaving the event handler that called this.
        /// </summary>
        private void ButtonAnyShapeWinCtrl_ControlChanged()
            {
            try
                {
                ButtonColorDarkDark= ButtonColor.Darken(80);
                ButtonColorDark= ButtonColor.Darken(40);
                ButtonColorLight= ButtonColor.Lighten(ButtonColorLightenOnFocus*4);
                Rectangle rect= new Rectangle(-2,-2,Width+3,Height+3);
                // The contour rectangle is the control's rectangle deflated by one pixel, leaving
                // room for the outline pens.
                rect= this.Rectangle().Deflate(new Size(1,1));
                MouseRegion= new Region(ButtonContour_(rect));
                Rectangle rectFill= rect;
                gp_Button= ButtonContour_(rectFill);
                pt_Text= TextLocation_(rectFill);
                // The gradient area comes from its own delegate and can differ from the contour
                // rectangle.
                Rectangle rectGrad= ButtonGradientRectangle_(this);
                if (Enabled)
                    {
                    // When pressed, text is darkened by 17, unless its DistanceSum from black is
                    // 34 or less; then it is blended 0.65 toward ButtonColor instead. When
                    // disabled, it is blended 0.25 toward ButtonColor.
                    if (MouseButtonDown)
                        if (ForeColor.DistanceSum(Color.Black)>2*ButtonColorDarkenOnMouseDown)
                            br_Text= new SolidBrush(ForeColor.Darken(ButtonColorDarkenOnMouseDown));
                        else
                            br_Text= new SolidBrush(ForeColor.Blend(ButtonColor,0.65f));
                    else
                        br_Text= new SolidBrush(ForeColor);
                    }
                else
                    br_Text= new SolidBrush(ForeColor.Blend(ButtonColor,0.25f));
                // A focused, enabled button brightens both gradient ends by 15, and pressing
                // darkens the dark end by 17 instead. Unfocused or disabled buttons use the plain
                // Light-to-Dark diagonal.
                if (Focused && Enabled)
                    {
                    if (MouseButtonDown)
                        br_Button= new LinearGradientBrush(rectGrad,ButtonColorLight.Lighten(ButtonColorLightenOnFocus),ButtonColorDark.Darken(ButtonColorDarkenOnMouseDown),LinearGradientMode.ForwardDiagonal);
                    else
                        br_Button= new LinearGradientBrush(rectGrad,ButtonColorLight.Lighten(ButtonColorLightenOnFocus),ButtonColorDark.Lighten(ButtonColorLightenOnFocus),LinearGradientMode.ForwardDiagonal);
                    }
                else
                    br_Button= new LinearGradientBrush(rectGrad,ButtonColorLight,ButtonColorDark,LinearGradientMode.ForwardDiagonal);
                Invalidate();
                }
            catch(Exception exc)
                {
                ExceptionRequest("ButtonAnyShapeWinCtrl_ControlChanged: Exception updating controls paint data.",exc);
                }
            }


        /// <summary>
        /// Event-handler shape of the rebuild, so it can be wired to the control's events.
        /// </summary>
        private void ButtonAnyShapeWinCtrl_ControlChanged(object sender, EventArgs e)
            {
            ButtonAnyShapeWinCtrl_ControlChanged();
            }


        private void ButtonAnyShapeWinCtrl_MouseDown(object sender, MouseEventArgs e)
            {
            // Only a single left-button press inside the contour region sets the pressed look. The
            // second press of a double click has Clicks 2 and is ignored, and so are presses in
            // corners outside the shape.
            if (e.Button==MouseButtons.Left && e.Clicks==1 && MouseRegion.IsVisible(e.Location))
                {
                MouseButtonDown= true;
                ButtonAnyShapeWinCtrl_ControlChanged();
                }
            }


        /// <summary>
        /// Any button release clears the pressed state and rebuilds, wherever the pointer is.
        /// </summary>
        private void ButtonAnyShapeWinCtrl_MouseUp(object sender, MouseEventArgs e)
            {
            MouseButtonDown= false;
            ButtonAnyShapeWinCtrl_ControlChanged();
            }


        /// <summary>
        /// Clears only the flag and does not rebuild; the brushes change at the next rebuild.
        /// </summary>
        private void ButtonAnyShapeWinCtrl_MouseEnter(object sender, EventArgs e)
            {
            MouseButtonDown= false;
            }


        private void ButtonAnyShapeWinCtrl_MouseMove(object sender, MouseEventArgs e)
            {
            }


        /// <summary>
        /// Same as the full overload with FillButton true, so the shape gets the gradient fill.
        /// </summary>
        public static void PaintButton(Graphics Graphics, Func<RectangleF,GraphicsPath> ButtonContourGenerator, bool MouseButtonDown, bool Focused, Color ButtonColor, RectangleF Envelope)
            {
            PaintButton(Graphics,ButtonContourGenerator,MouseButtonDown,Focused,true,ButtonColor,Envelope);
            }


        /// <summary>
        /// Stateless painting: the path, pen and brush are made for this call. Its colors differ
        /// from the control's: focus gives Dark 60 and Light 80 instead of 40 and 60. The caller's
        /// Graphics is left with HighQuality smoothing.
        /// </summary>
        public static void PaintButton(Graphics Graphics, Func<RectangleF,GraphicsPath> ButtonContourGenerator, bool MouseButtonDown, bool Focused, bool FillButton, Color ButtonColor, RectangleF Envelope)
            {
            GraphicsPath gp_Button= ButtonContourGenerator(Envelope);
            Color ButtonColorDarkDark= ButtonColor.Darken(80),
                  ButtonColorDark= ButtonColor.Darken(Focused?60:40),
                  ButtonColorLight= ButtonColor.Lighten(Focused?80:60);
            Pen Outline;
            Brush Brush;
            // Pressed uses the thick DarkDark outline with the dark gradient end darkened by 17;
            // otherwise a 1.6-pixel outline and both ends lightened by 15.
            if (MouseButtonDown)
                {
                Outline= new Pen(ButtonColorDarkDark,2.5f);
                Brush= new LinearGradientBrush(Envelope,ButtonColorLight.Lighten(ButtonColorLightenOnFocus),ButtonColorDark.Darken(ButtonColorDarkenOnMouseDown),LinearGradientMode.ForwardDiagonal);
                }
            else
                {
                Outline= new Pen(ButtonColorDark,1.6f);
                Brush= new LinearGradientBrush(Envelope,ButtonColorLight.Lighten(ButtonColorLightenOnFocus),ButtonColorDark.Lighten(ButtonColorLightenOnFocus),LinearGradientMode.ForwardDiagonal);
                }
            // With FillButton false the gradient is replaced by a solid ButtonColor fill; the
            // outline and focus dashes stay the same.
            if (!FillButton)
                Brush= new SolidBrush(ButtonColor);
            Graphics.SmoothingMode= SmoothingMode.HighQuality;
            Graphics.FillPath(Brush,gp_Button);
            Graphics.DrawPath(Outline,gp_Button);
            // The focus dashes use a 1.8-pixel pen, thicker than the control's default-width focus
            // pen.
            if (Focused)
                {
                Pen Outline2= new Pen(ButtonColorDark,1.8f);
                Outline2.DashStyle= DashStyle.Dash;
                Outline2.DashCap= DashCap.Flat;
                Graphics.DrawPath(Outline2,gp_Button);
                Outline2.Dispose();
                }
            Outline.Dispose();
            Brush.Dispose();
            }
        }
    }
