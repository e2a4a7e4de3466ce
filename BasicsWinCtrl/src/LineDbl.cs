namespace BasicsWinCtrl {
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.Drawing;
   using System.Drawing.Drawing2D;
   using System.Diagnostics.CodeAnalysis;
   using System.Windows.Forms;
   using Basics;
   using Numerics;

   /// <summary>Double-precision line.
   /// </summary>
   public struct LineDbl:ICloneable, IRecurSerializable {
      /// <summary>Pixel-centered Start point.
      /// </summary>
      public PointDbl p1;
      /// <summary>Pixel-centered End point.
      /// </summary>
      public PointDbl p2;
      /// <summary>General use of Tag.
      /// </summary>
      public object Tag;
      /// <summary>Gets an empty LineDbl.
      /// </summary>
      public static readonly LineDbl Empty=new LineDbl(PointDbl.Empty,PointDbl.Empty);

      //================================================================================
      // Constant

      static readonly double DegToRadFactor=Math.PI/180.0;

      //================================================================================
      // Static

      /// <summary>Get Angle(deg) = Atan(Bx).
      /// </summary>
      public static double AngleDegFromBx(double Bx) {
         // Angles from Atan lie in (-90,90); an infinite Bx maps to 90 or 270.
         return AngleDegFromRad(AngleRadFromBx(Bx));
      }
      /// <summary>Get Angle(rad) = Atan(Bx).
      /// </summary>
      public static double AngleRadFromBx(double Bx) {
         // Infinite slopes come from the Bx property of vertical lines; they map to 90° and 270°,
         // not ±90°.
         if (Double.IsPositiveInfinity(Bx)) {
            return Math.PI/2.0;
         } else if (Double.IsNegativeInfinity(Bx)) {
            return 3.0*Math.PI/2.0;
         } else {
            return Math.Atan(Bx);
         }
      }
      /// <summary>Get Angle(deg) = Atan(1/By).
      /// </summary>
      public static double AngleDegFromBy(double By) {
         return AngleDegFromRad(AngleRadFromBy(By));
      }
      /// <summary>Get Angle(rad) = Atan(1/By).
      /// </summary>
      public static double AngleRadFromBy(double By) {
         // By is dx/dy, so an infinite By means a horizontal line, and By=0 a vertical one.
         if (Double.IsPositiveInfinity(By)) {
            return 0;
         } else if (Double.IsNegativeInfinity(By)) {
            return Math.PI;
         } else if (By==0) {
            return Math.PI/2.0;
         } else {
            return Math.Atan(1/By);
         }
      }
      /// <summary>Convert Angle(deg) to Angle(rad).
      /// </summary>
      public static double AngleDegToRad(double AngleDeg) {
         return AngleDeg*DegToRadFactor;
      }
      /// <summary>Convert Angle(rad) to Angle(deg).
      /// </summary>
      public static double AngleDegFromRad(double AngleRad) {
         return AngleRad/DegToRadFactor;
      }
      /// <summary>Convert Angle(deg) to Bx.
      /// </summary>
      public static double AngleDegToBx(double AlphaDeg) {
         return AngleRadToBx(AngleDegToRad(AlphaDeg));
      }
      /// <summary>Convert Angle(rad) to Bx.
      /// </summary>
      public static double AngleRadToBx(double AlphaRad) {
         // The tolerance is about the smallest subnormal double, so only an exact PI/2 or 3PI/2
         // maps to infinity; any other angle goes through Tan, which for PI/2 gives a very large
         // finite value.
         double TinyDif=5e-323;
         if (Math.Abs(AlphaRad-Math.PI/2.0)<TinyDif) {
            return Double.PositiveInfinity;
         } else if (Math.Abs(AlphaRad-3.0*Math.PI/2.0)<TinyDif) {
            return Double.NegativeInfinity;
         } else {
            return Math.Tan(AlphaRad);
         }
      }
      /// <summary>Get the Angle(deg) between two segments.
      /// </summary>
      public static double AngleDegBetween(LineDbl ln1,LineDbl ln2) {
         // Each angle is folded into [0,180) so direction is ignored: 350° becomes
         // min(350,170)=170.
         double a1=ln1.AngleDeg%360;
         if (a1<0) {
            a1+=360;
         }
         a1=Math.Min((a1%360),((a1+180)%360));
         //
         double a2=ln2.AngleDeg%360;
         if (a2<0) {
            a2+=360;
         }
         a2=Math.Min((a2%360),((a2+180)%360));
         //
         double RESULT=Math.Abs(a1-a2);
         // Differences are folded to the acute angle between lines, 0..90. Example: 10° and 170°
         // give 160, which becomes 20.
         if (RESULT<=90) {
         } else if (RESULT<=270) {
            RESULT=Math.Abs(RESULT-180);
         } else {
            RESULT=(360-RESULT);
         }
         return RESULT;
      }

      /// <summary>Get Points vector.
      /// </summary>
      public static PointDbl[] Points(double[] x,double[] y,int IndexStart,int Length) {
         // The count is clipped to the shorter array, so a too large Length or a null array gives
         // a shorter or empty result instead of throwing. A negative IndexStart is not checked.
         int i1=(IndexStart+Length).Min(x.LengthSafe(),y.LengthSafe());
         Length=(i1-IndexStart).Max(0);
         var RESULT=new PointDbl[Length];
         for (int i=0;i<Length;i++) {
            RESULT[i]=new PointDbl(x[IndexStart+i],y[IndexStart+i]);
         }
         return RESULT;
      }
      /// <summary>Get the Line from the equation X=(Ax+Bx*x1).
      /// </summary>
      public static LineDbl LineDblromEquX(double Ax,double Bx,double x1,double x2) {
         return new LineDbl(x1,Ax+Bx*x1,x2,Ax+Bx*x2);
      }
      /// <summary>Get the Line from the equation Y=(Ay+By*y1).
      /// </summary>
      public static LineDbl LineDblromEquY(double Ay,double By,double y1,double y2) {
         return new LineDbl(Ay+By*y1,y1,Ay+By*y2,y2);
      }
      /// <summary>Get the Line from the equation X=(Ax+Bx*x1).
      /// </summary>
      public static LineDbl LineDblromEquX(double Bx,PointDbl pt1,double x2) {
         // Derives the intercept so that the line passes through pt1 with slope Bx.
         return LineDblromEquX(pt1.Y-Bx*pt1.X,Bx,pt1.X,x2);
      }
      /// <summary>Get the Line from the equation Y=(Ay+By*y1).
      /// </summary>
      public static LineDbl LineDblromEquY(double By,PointDbl pt1,double y2) {
         return LineDblromEquY(pt1.X-By*pt1.Y,By,pt1.Y,y2);
      }

      //================================================================================
      // Constructor


      /// <summary>Constructs a LineDbl, with an array of points.
      /// </summary>
      public LineDbl(PointDbl[] p1_2) {
         Tag=null;
         // A null array counts as length 0 here, so null and any length other than 2 both throw.
         if (p1_2.LengthSafe()!=2) {
            throw new Exception("LineDbl.ctor: Point array length = "+p1_2.LengthSafe()+" != 2.");
         }
         p1=p1_2[0];
         p2=p1_2[1];
      }
      /// <summary>Constructs Line from two points.
      /// </summary>
      public LineDbl(PointDbl p1,PointDbl p2) {
         Tag=null;
         this.p1=p1;
         this.p2=p2;
      }
      /// <summary>Constructs Line from two points.
      /// </summary>
      public LineDbl(PointDbl p2):this() {
         Tag=null;
         this.p2=p2;
      }
      /// <summary>Constructs Line from two points.
      /// </summary>
      public LineDbl(double x1,double y1,double x2,double y2):this(new PointDbl(x1,y1),new PointDbl(x2,y2)) {
      }
      /// <summary>Constructs Line from one point and slope.
      /// </summary>
      public LineDbl(PointDbl p1,double Bx,double Norm) {
         Tag=null;
         // Solves dx for a vector (dx, Bx*dx) of length Norm: dx²(1+Bx²)=Norm². Example: Norm=5,
         // Bx=0.75 gives dx=4, p2=p1+(4,3). p2 always lies at a larger X than p1; an infinite Bx
         // yields dx=0 and an undefined Y.
         double div=Norm*Norm/(1.0+Bx*Bx);
         var x2=Math.Sqrt(div);
         this.p1=p1;
         p2=new PointDbl(p1.X+x2,p1.Y+Bx*x2);
      }

      /// <summary>Constructs Line with a predefined Length from two points.
      /// Based on fitting lines data, it calculates the real line data (the initial points indicate the direction and location).
      /// </summary>
      /// <param name="Alignment_pt_Near">The line aligns with the Point: Left, Center, Right.</param>
      /// <param name="PointsToFit">Points to fit the line. </param>
      public LineDbl(PointDbl pt_Near,double Norm,HorizontalAlignment Alignment_pt_Near,params PointDbl[] PointsToFit) {
         Tag=null;
         double SumY=0.0; // Sum of Y.
         double SumIX=0.0; // Sum of X.
         double SumXY=0.0; // Sum of X*Y.
         double SumY2=0.0; // Sum of Y*Y.
         double SumX2=0.0; // Sum of X*X.
         double N=PointsToFit.Length;
         foreach (var P in PointsToFit) {
            double thickness=P.Y;
            SumY+=thickness;
            SumY2+=thickness*thickness;
            SumXY+=thickness*P.X;
            SumIX+=P.X;
            SumX2+=P.X*P.X;
         }
         // These are the variance terms of X and of Y times N. The axis with the larger spread is
         // treated as independent, so near-vertical point sets fit x=b+a*y instead of blowing up
         // y=b+a*x.
         double Det3X=(SumX2*N-(SumIX*SumIX));
         double Det3Y=(SumY2*N-(SumY*SumY));
         if (Math.Abs(Det3X)>Math.Abs(Det3Y)) {
            double a=(SumXY*N-SumIX*SumY)/Det3X;
            double b=(SumY-a*SumIX)/N;
            // y=b+a*x
            // x=0 { y=b, x=10 { y=b+10*a
            p1=new PointDbl(0,b+a*(0));
            p2=new PointDbl(10,b+a*(10));
         } else {
            double a=(SumXY*N-SumIX*SumY)/Det3Y;
            double b=(SumIX-a*SumY)/N;
            // x=b+a*y
            // y=0 { x=b, y=10 { x=b+10*a
            p1=new PointDbl(b+a*(0),0);
            p2=new PointDbl(b+a*(10),10);
         }
         // Ajusto el tamaño a Norm:
         PointDbl LineNormal=(p2-p1).NormSqrtTo(Norm);
         // Ajusto la posición con Near:
         p1=IntersectionWithLine(NormalLineToPoint(pt_Near));
         switch (Alignment_pt_Near) {
         case HorizontalAlignment.Left:
            p2=p1+LineNormal;
            break;
         case HorizontalAlignment.Right:
            p2=p1-LineNormal;
            break;
         // Center: half the length goes each way, so the projected point ends up in the middle of
         // the line.
         default:
            LineNormal=LineNormal.NormSqrtTo(Norm/2.0);
            PointDbl RealCenter=p1;
            p1=RealCenter+LineNormal;
            p2=RealCenter-LineNormal;
            break;
         }

      }
      /// <summary>Constructs Line with a predefined Norm and the angle, from two points.
      /// Based on fitting lines data, it calculates the real line data (the initial points indicate the direction and location).
      /// </summary>
      /// <param name="Alignment_pt_Near">The line aligns with the Point: Left, Center, Right.</param>
      /// <param name="PointsToFit">Points to fit the line. </param>
      /// <param name="AlphaDeg">Angle(deg) of the line.</param>
      public LineDbl(PointDbl pt_Near,double Norm,HorizontalAlignment Alignment_pt_Near,double AlphaDeg,params PointDbl[] PointsToFit) {
         Tag=null;
         double _Bx=AngleDegToBx(AlphaDeg);
         // A vertical angle has infinite Bx, so By is set to 0, which is x=a, a line of constant
         // X.
         double _By=Double.IsInfinity(_Bx)?0:(1.0/_Bx);
         // Ajusta e invierte la diferencia mayor X-by*Y:
         if (Double.IsInfinity(_Bx)||(Math.Abs(_Bx)>Math.Abs(_By))) {
            double wY=0e0;
            foreach (PointDbl P in PointsToFit) {
               double value=P.X; double r=P.Y;
               wY+=(value-_By*r);
            }
            double a=wY/PointsToFit.Length;
            // x=a+b*y
            // y=0 { x=a, y=10 { x=a+10*b
            p1=new PointDbl(a+_By*(0),0);
            p2=new PointDbl(a+_By*(10),10);
         } else {
            double wX=0e0;
            foreach (PointDbl P in PointsToFit) {
               double value=P.Y; double r=P.X;
               wX+=(value-_Bx*r);
            }
            double b=wX/PointsToFit.Length;
            // y=b+x*a
            // x=0 { y=b, x=10 { y=b+10*a
            p1=new PointDbl(0,(b+_Bx*(0)));
            p2=new PointDbl(10,(b+_Bx*(10)));
         }
         // Ajusto el tamaño a Norm:
         PointDbl LineNormal=(p2-p1).NormSqrtTo(Norm);
         // Ajusto la posición con Near:
         p1=IntersectionWithLine(NormalLineToPoint(pt_Near));
         switch (Alignment_pt_Near) {
         case HorizontalAlignment.Left:
            p2=p1+LineNormal;
            break;
         case HorizontalAlignment.Right:
            p2=p1-LineNormal;
            break;
         default:
            LineNormal=LineNormal.NormSqrtTo(Norm/2.0);
            PointDbl RealCenter=p1;
            p1=RealCenter+LineNormal;
            p2=RealCenter-LineNormal;
            break;
         }
 
      }

      /// <summary>Constructs LineDbl from another one.
      /// </summary>
      public LineDbl(LineDbl From):this(From.p1,From.p2) {
      }

      //================================================================================
      // Methods - Public


      /// <summary>Get the array of points of an imediatly next to pixel line, with integer values.
      /// If p2 and p1 are the same, it returns an array with the instance value: p1==p2.
      /// </summary>
      public PointDbl[] Pixels() {
         PointDbl PixelCopy1=p1;
         PointDbl PixelCopy2=p2;
         if (PixelCopy1.SameAs(PixelCopy2)) {
            return new PointDbl[] { PixelCopy1 };
         } else {
            double w1=0; double w2=1;
            // With w1=0 and w2=1 this is always false, so no reversal happens.
            bool IsInverted=(w1>w2);
            if (IsInverted) {
               double interm=w1; w1=w2; w2=interm;
            }
            double dif_X=PixelCopy1.X-PixelCopy2.X;
            double dif_Y=PixelCopy1.Y-PixelCopy2.Y;
            // The step makes each sample advance at most one pixel along the dominant axis.
            // Example: a 10-by-4 span gives step 0.1, 11 points.
            double step=1.0/Math.Max(Math.Abs(dif_X),Math.Abs(dif_Y));
            List<PointDbl> RESULT=new List<PointDbl>();
            // While...
            w2+=PhysicalConstants.DoubleEps*100;
            while (w1<=w2) {
               RESULT.Add(PixelCopy1.Combine(PixelCopy2,w1));
               w1+=step;
            }
            if (IsInverted) {
               PointDbl[] rr=RESULT.ToArray();
               Array.Reverse(rr);
               return rr;
            } else {
               return RESULT.ToArray();
            }
         }
      }

      /// <summary>Get an array of lines normal to the original.
      /// If NormalizeDirection=true, it normalizes the normal line to the norm specified by Normalization.
      /// If NormalizeDirection=false, it uses a normal to the direct of the line multiplied by the scalar Normalization. '
      /// </summary>
      public LineDbl[] PixelsNormal(bool NormalizeDirection,double Normalization) {
         PointDbl PixelCopy1=p1;
         PointDbl PixelCopy2=p2;
         double w1=0; double w2=1;
         bool isInverted=(w1>w2);
         if (isInverted) {
            double interm=w1; w1=w2; w2=interm;
         }
         double dif_X=PixelCopy1.X-PixelCopy2.X;
         double dif_Y=PixelCopy1.Y-PixelCopy2.Y;
         // A zero-length line makes step infinite, so the loop runs once and returns a single
         // normal.
         double step=1.0/Math.Max(Math.Abs(dif_X),Math.Abs(dif_Y));
         List<LineDbl> RESULT=new List<LineDbl>();
         PointDbl Normal=NormalLeft;
         Normal=NormalizeDirection?Normal.NormSqrtTo(Normalization):(Normalization*Normal);
         // While...
         while (w1<w2) {
            PointDbl Temp=PixelCopy2.Combine(PixelCopy1,w1);
            RESULT.Add(new LineDbl(Temp,Temp+Normal));
            w1+=step;
         }
         if (isInverted) {
            LineDbl[] rr=RESULT.ToArray();
            Array.Reverse(rr);
            return rr;
         } else {
            return RESULT.ToArray();
         }
      }

      //================================================================================
      // IRecurSerializable

      /// <summary>Get instance data for serialization.
      /// </summary>
      public void GetObjectData(string prefix,ISerializationInfo info,IStreamingContext context) {
         // Keys are prefix_11 and prefix_12; GetObjectData and SetObjectData must use the same
         // keys. Tag is not serialized.
         prefix+="_";
         RecurSerializableDrawing.AddPointDbl(info,prefix+11,p1);
         RecurSerializableDrawing.AddPointDbl(info,prefix+12,p2);
      }

      /// <summary>Set instance data for serialization.
      /// </summary>
      public void SetObjectData(string prefix,ISerializationInfo info,IStreamingContext context) {
         prefix+="_";
         p1=RecurSerializableDrawing.GetPointDbl(info,prefix+11);
         p2=RecurSerializableDrawing.GetPointDbl(info,prefix+12);
      }

      //================================================================================
      // Methods - Overrides

      /// <summary>Copy this instance.
      /// </summary>
      /// <remarks>Required when implementing ICloneable.</remarks>
      public object Clone() {
         // The copy constructor resets Tag to null, so a clone never carries Tag.
         return new LineDbl(this);
      }

      /// <summary>Converts this instance to a human-readable String.
      /// </summary>
      public override string ToString() {
         return p1.ToString()+"->"+p2.ToString()+".{y="+Ax+"+"+Bx+"*x}.{x="+Ay+"+"+By+"*y}"+
             ".AngleDeg="+AngleDeg+".||.||="+Norm;
      }


      //================================================================================
      // Methods - Public

      /// <summary>Get Points along the line.
      /// </summary>
      public PointDbl[] Pixels(double OriginPos,int PixelsLeft,int PixelsRight) {
         PixelsLeft=Math.Max(PixelsLeft,0);
         PixelsRight=Math.Max(PixelsRight,0);
         // The origin sits at index PixelsLeft; negative counts are clamped to 0. OriginPos is a
         // weight along p1->p2 (0 at p1, 1 at p2), and each step moves about one pixel on the
         // dominant axis.
         PointDbl[] RESULT=new PointDbl[PixelsLeft+1+PixelsRight];
         int Start=PixelsLeft;
         double w2=OriginPos;
         double dif_X=p1.X-p2.X;
         double dif_Y=p1.Y-p2.Y;
         double step=1.0/Math.Max(Math.Abs(dif_X),Math.Abs(dif_Y));
         // Right
         for (int j=1;j<(PixelsRight+1);j++) {
            w2+=step;
            RESULT[Start+j]=p1.Combine(p2,w2);
         }
         // Left
         w2=OriginPos;
         for (int j=1;j<(PixelsLeft+1);j++) {
            w2-=step;
            RESULT[Start-j]=p1.Combine(p2,w2);
         }
         RESULT[Start]=p1.Combine(p2,OriginPos);
         return RESULT;
      }

      /// <summary>Multiplies this line by a PointDbl (term by term).
      /// If you want to multiply by a vector, please convert it to PointRealD.
      /// </summary>
      public LineDbl Multiply(PointDbl StretchFactor) {
         return new LineDbl(p1.Multiply(StretchFactor),p2.Multiply(StretchFactor));
      }
      /// <summary>Get a LineDbl contained in the rectangle.
      /// </summary>
      public LineDbl LineAcross(RectangleF rec) {
         double Ax=this.Ax;
         double Bx=this.Bx;
         double Ay=this.Ay;
         double By=this.By;

         // Clipping uses the equation on the dominant axis so the slope used stays finite. Results
         // are Empty when the whole line passes beside the rectangle; a vertical line therefore
         // always goes through this branch.
         if (Math.Abs(p1.Y-p2.Y)>Math.Abs(p1.X-p2.X)) {
            // This line crosses more Y values than X values
            PointDbl P1;
            PointDbl P2;
            //
            double v_at_Top=Ay+By*rec.Top;
            double v_at_Bottom=Ay+By*rec.Bottom;
            if (v_at_Top<rec.Left) {
               if (v_at_Bottom<rec.Left) {
                  return Empty;
               } else {
                  P1=new PointDbl(rec.Left,(Ax+Bx*rec.Left));
               }
            } else if (v_at_Top>rec.Right) {
               if (v_at_Bottom>rec.Right) {
                  return Empty;
               } else {
                  P1=new PointDbl(rec.Right,(Ax+Bx*rec.Right));
               }
            } else {
               P1=new PointDbl(v_at_Top,rec.Top);
            }
            //
            if (v_at_Bottom<rec.Left) {
               P2=new PointDbl(rec.Left,(Ax+Bx*rec.Left));
            } else if (v_at_Bottom>rec.Right) {
               P2=new PointDbl(rec.Right,(Ax+Bx*rec.Right));
            } else {
               P2=new PointDbl(v_at_Bottom,rec.Bottom);
            }

            return new LineDbl(P1,P2);
         } else {
            // This line crosses more X values than Y values
            PointDbl P1;
            PointDbl P2;

            double v_at_Left=Ax+Bx*rec.Left;
            double v_at_Right=Ax+Bx*rec.Right;
            if (v_at_Left<rec.Top) {
               if (v_at_Right<rec.Top) {
                  return Empty;
               } else {
                  P1=new PointDbl(Ay+By*rec.Top,rec.Top);
               }
            } else if (v_at_Left>rec.Bottom) {
               if (v_at_Right>rec.Bottom) {
                  return Empty;
               } else {
                  P1=new PointDbl(Ay+By*rec.Bottom,rec.Bottom);
               }
            } else {
               P1=new PointDbl(rec.Left,v_at_Left);
            }
            if (v_at_Right<rec.Top) {
               P2=new PointDbl(Ay+By*rec.Top,rec.Top);
            } else if (v_at_Right>rec.Bottom) {
               P2=new PointDbl(Ay+By*rec.Bottom,rec.Bottom);
            } else {
               P2=new PointDbl(rec.Right,v_at_Right);
            }

            return new LineDbl(P1,P2);
         }
      }


      /// <summary>Get a LineDbl contained in the eclipse.
      /// </summary>
      public LineDbl LineAcross(EllipticalArcF earc) {
         double Ax=this.Ax;
         double Bx=this.Bx;
         double Ay=this.Ay;
         double By=this.By;
         // Calculo los primeros elementos de la ecuación 
         //    (Ax2*x2+Bxy*x*y+Cy2*y2+Dx*x+Ey*y+F=0)
         // con los datos de la ecuación X=(Ax+Bx*x1)
         EllipticalArcF.DataRotatedShifted Eqn=earc.EllipseRotatedShifted;
         // Substituting y=Ax+Bx*x into the conic gives Ax2*x²+Bx1*x+Cx0=0, normalised to
         // x²+Bx21*x+Cx20=0. Its discriminant dis1 decides whether the line meets the ellipse.
         double Ax2=Eqn.Ax2+Bx*Eqn.Bxy+Bx*Bx*Eqn.Cy2;
         double Bx1=Ax*Eqn.Bxy+2.0*Ax*Bx*Eqn.Cy2+Eqn.Dx+Bx*Eqn.Ey;
         double Cx0=Ax*Ax*Eqn.Cy2+Ax*Eqn.Ey+Eqn.F;
         double Bx21=Bx1/Ax2;
         double Cx20=Cx0/Ax2;
         double dis1=Bx21*Bx21-4*Cx20;
         //
         // Calculo los primeros elementos de la ecuación 
         //    (Ax2*y2+Bxy*y*x+Cy2*x2+Dy*y+Ex*x+F=0)
         // con los datos de la ecuación Y=(Ay+By*y1)
         double Cy2=Eqn.Cy2+By*Eqn.Bxy+By*By*Eqn.Ax2;
         double By1=Ay*Eqn.Bxy+2.0*Ay*By*Eqn.Ax2+Eqn.Ey+By*Eqn.Dx;
         double Ay0=Ay*Ay*Eqn.Ax2+Ay*Eqn.Dx+Eqn.F;
         double By21=By1/Cy2;
         double Ay20=Ay0/Cy2;
         double dis2=By21*By21-4*Ay20;
         //
         //

         if (dis1>dis2) {
            // Compares with X=(Ax+Bx*x1)
            if (dis1<0) {
               return Empty;
            } else {
               // Calculate the values of x which fit the eclipse eqn.
               double discriminant=Math.Sqrt(dis1);
               double res1=0.5*(-Bx21+discriminant);
               double res2=0.5*(-Bx21-discriminant);
               // Get the line: A=(Ax+Bx*x1), B=(Ax+Bx*x2)
               PointDbl P1=new PointDbl(res1,(Ax+Bx*res1));
               PointDbl P2=new PointDbl(res2,(Ax+Bx*res2));
               return new LineDbl(P1,P2);
            }
         } else {
            // Compares with Y=(Ay+By*y1)
            if (dis2<0) {
               return Empty;
            } else {
               // Calculate the values of y which fit the eclipse eqn.
               double discriminant=Math.Sqrt(dis2);
               double res1=0.5*(-By21+discriminant);
               double res2=0.5*(-By21-discriminant);
               // Get the line: A=(Ay+By*y1), B=(Ay+By*y2)
               return new LineDbl(Ay+By*res1,res1,Ay+By*res2,res2);
            }
         }
      }

      //================================================================================
      // Properties

      #region Properties
      /// <summary>Equation Y=the value of Y when X=0.
      /// </summary>
      public double Ax {
         get {
            double RESULT;
            // A vertical line has no Y intercept; the sign of infinity follows the cross product,
            // and NaN marks a line through the origin or a single point.
            if (p1.X==p2.X) {
               if (p2.Y*p1.X>p1.Y*p2.X) {
                  RESULT=Double.PositiveInfinity;
               } else if (p2.Y*p1.X<p1.Y*p2.X) {
                  RESULT=Double.NegativeInfinity;
               } else {
                  RESULT=Double.NaN;
               }
            } else {
               RESULT=(p2.Y*p1.X-p1.Y*p2.X)/(p1.X-p2.X);
            }

            return RESULT;
         }
      }

      /// <summary>Equation Y=the value of X when X=0.
      /// </summary>
      public double Bx {
         get {
            double RESULT;
            if (p1.X==p2.X) {
               // For vertical lines the sign of infinity depends on point order: p1 above p2
               // (larger Y) gives +Infinity.
               if (p1.Y>p2.Y) {
                  RESULT=Double.PositiveInfinity;
               } else if (p1.Y<p2.Y) {
                  RESULT=Double.NegativeInfinity;
               } else {
                  RESULT=Double.NaN;
               }
            } else {
               RESULT=(p1.Y-p2.Y)/(p1.X-p2.X);
            }

            return RESULT;
         }
      }

      /// <summary>Equation X=the value of Y when Y=0.
      /// </summary>
      public double Ay {
         get {
            double RESULT;
            if (p1.Y==p2.Y) {
               if (p2.X*p1.Y>p1.X*p2.Y) {
                  RESULT=Double.PositiveInfinity;
               } else if (p2.X*p1.Y<p1.X*p2.Y) {
                  RESULT=Double.NegativeInfinity;
               } else {
                  RESULT=Double.NaN;
               }
            } else {
               RESULT=(p2.X*p1.Y-p1.X*p2.Y)/(p1.Y-p2.Y);
            }

            return RESULT;
         }
      }

      /// <summary>Equation X=the value of X when Y=0.
      /// </summary>
      public double By {
         get {
            double RESULT;
            if (p1.Y==p2.Y) {
               if (p1.X>p2.X) {
                  RESULT=Double.PositiveInfinity;
               } else if (p1.X<p2.X) {
                  RESULT=Double.NegativeInfinity;
               } else {
                  RESULT=Double.NaN;
               }
            } else {
               RESULT=(p1.X-p2.X)/(p1.Y-p2.Y);
            }

            return RESULT;
         }
      }

      /// <summary>Angle(deg) of the line (Atan(Bx); (0,0) is up-left).
      /// </summary>
      public double AngleDeg {
         get {
            // The angle of p2-p1 comes from the polar form, so it covers all directions, unlike
            // Atan(Bx).
            return (p2-p1).PointPolarDbl.AlphaDeg;
         }
      }

      /// <summary>Determine whether the line is horizontal.
      /// </summary>
      public bool IsHorizontal {
         get {
            return p1.Y==p2.Y;
         }
      }

      /// <summary>Determine whether the line is vertical.
      /// </summary>
      public bool IsVertical {
         get {
            return p1.X==p2.X;
         }
      }

      /// <summary>Determine whether the line is defined.
      /// </summary>
      public bool IsDefined {
         get {
            return (p1.X!=p2.X)||(p1.Y!=p2.Y);
         }
      }

      /// <summary>Determine whether this is an empty line.
      /// </summary>
      public bool IsEmpty {
         get {
            // Only both points at PointDbl.Empty count; a zero-length line elsewhere is still not
            // empty, see IsDefined.
            return (p1==PointDbl.Empty)&&(p2==PointDbl.Empty);
         }
      }

      #endregion Properties

      //================================================================================
      // Methods - Public

      /// <summary>Get the value for Y=this(x).
      /// </summary>
      public double XfromY(double y) {
         if (IsVertical) {
            return p1.X;
         } else {
            return Ay+By*y;
         }
      }
      /// <summary>Get the value for X=this(y).
      /// </summary>
      public double YfromX(double x) {
         if (IsHorizontal) {
            return p1.Y;
         } else {
            return Ax+Bx*x;
         }
      }

      /// <summary>Copies a line by Shifting it a fixed distance.
      /// </summary>
      public LineDbl ShiftBy(PointDbl pt_Diff) {
         return new LineDbl(p1.X+pt_Diff.X,p1.Y+pt_Diff.Y,p2.X+pt_Diff.X,p2.Y+pt_Diff.Y);
      }
      /// <summary>Copies a line by Shifting it to a Point.
      /// </summary>
      public LineDbl ShiftTo(PointDbl pt) {
         if (IsHorizontal) {
            // Keeps the original X span and moves p1 to pt; horizontal and vertical lines are
            // handled apart because the slope form would be infinite or NaN.
            return new LineDbl(pt.X,pt.Y,(p2.X-(p1.X-pt.X)),pt.Y);
         } else if (IsVertical) {
            return new LineDbl(pt.X,pt.Y,pt.X,(p2.Y-(p1.Y-pt.Y)));
         } else {
            return LineDblromEquX(Bx,pt,(p2.X-(p1.X-pt.X)));
         }
      }

      /// <summary>Get the intersection point between this and another line.
      /// </summary>
      public PointDbl IntersectionWithLine(LineDbl li) {
         // Horizontal and vertical cases avoid infinite slopes; parallel non-axis lines divide by
         // zero in IntersectionWithLineX and yield infinite or NaN coordinates.
         if (this.IsHorizontal) {
            return new PointDbl(li.XfromY(p1.Y),p1.Y);
         } else if (this.IsVertical) {
            return new PointDbl(p1.X,li.YfromX(p1.X));
         } else if (li.IsHorizontal) {
            return new PointDbl(XfromY(li.p1.Y),li.p1.Y);
         } else if (li.IsVertical) {
            return new PointDbl(li.p1.X,YfromX(li.p1.X));
         } else {
            return IntersectionWithLineX(li.Ax,li.Bx);
         }
      }

      /// <summary>Get the intersection point between this and another line.
      /// </summary>
      public PointDbl IntersectionWithLineX(double Ax,double Bx) {
         double TAx=this.Ax;
         double TBx=this.Bx;
         // Solves TAx+TBx*x=Ax+Bx*x. Example: y=1+2x and y=4-x give x=1, y=3.
         return new PointDbl((TAx-Ax)/(Bx-TBx),(TBx*Ax-TAx*Bx)/(TBx-Bx));
      }
      /// <summary>Get the intersection point between this and another line.
      /// </summary>
      public PointDbl IntersectionWithLineY(double Ay,double By) {
         double TAy=this.Ay;
         double TBy=this.By;
         return new PointDbl((TBy*Ay-TAy*By)/(TBy-By),(Ay-TAy)/(TBy-By));
      }

      /// <summary>Check if the value x lays in the line.
      /// </summary>
      public bool IncludesX(double x) {
         return Math.Min(p1.X,p2.X)<=x&&x<=Math.Max(p1.X,p2.X);
      }
      /// <summary>Check if the value y lays in the line.
      /// </summary>
      public bool IncludesY(double y) {
         return Math.Min(p1.Y,p2.Y)<=y&&y<=Math.Max(p1.Y,p2.Y);
      }

      /// <summary>Direction of the line in an axis system where origin of is in the lower-left corner and the Y axis points upwards.
      /// </summary>
      public PointDbl Direction {
         get {
            // Note this points from p2 to p1, opposite to LengthXY.
            return p1-p2;
         }
      }

      /// <summary>The Normal line of a point to this line.
      /// </summary>
      public LineDbl NormalLineToPoint(PointDbl pt) {
         // A single-point line has no direction, so the result just joins that point to pt.
         if (!IsDefined) {
            return new LineDbl(p1,pt);
         } else if (IsHorizontal) {
            PointDbl pt1=new PointDbl(pt.X,YfromX(pt.X));
            return new LineDbl(pt1,pt);
         } else if (IsVertical) {
            PointDbl pt1=new PointDbl(XfromY(pt.Y),pt.Y);
            return new LineDbl(pt1,pt);
         } else {
            // The perpendicular through pt has slope -By (=-1/Bx) and intercept pt.Y+By*pt.X.
            PointDbl pt1=IntersectionWithLineX(pt.Y+By*pt.X,-By);
            return new LineDbl(pt1,pt);
         }
      }

      /// <summary>Get the Norm of the Line.
      /// </summary>
      public double Norm {
         get {
            double dx2=(p1.X-p2.X)*(p1.X-p2.X);
            double dy2=(p1.Y-p2.Y)*(p1.Y-p2.Y);
            return Math.Sqrt(dx2+dy2);
         }
      }

      /// <summary>Get the norm distance of the Point to this Line.
      /// </summary>
      public double NormDistanceToPoint(PointDbl pt) {
         return NormalLineToPoint(pt).Norm;
      }

      /// <summary>Get the distance of the Point to this Line.
      /// </summary>
      public PointDbl Distance(PointDbl pt) {
         LineDbl li=NormalLineToPoint(pt);
         return new PointDbl(pt.X-li.p1.X,pt.Y-li.p1.Y);
      }

      /// <summary>Get the normal to the left of the normal to the direction of the line.
      /// </summary>
      /// <remarks>In a system of cartesian coordinates where the origin is in the lower-left corner,
      /// left would be on the left of the normal line.</remarks>
      public PointDbl NormalLeft {
         get {
            return -NormalRight;
         }
      }

      /// <summary>Get the normal to the right of the normal to the direction of the line.
      /// </summary>
      /// <remarks>In a system of cartesian coordinates where the origin is in the lower-left corner,
      /// right would be on the right of the normal line.</remarks>
      public PointDbl NormalRight {
         get {
            PointDbl RESULT;
            if (IsHorizontal) {
               RESULT=new PointDbl(0,1);
            } else if (IsVertical) {
               RESULT=new PointDbl(1,0);
            } else {
               // Unit vector (1,-1/Bx)/|..|, perpendicular to the slope; its X part is always
               // positive, so its side does not follow the point order of the line.
               double L2=Bx;
               double L3=Math.Sqrt(1+(1/(L2*L2)));
               double L4=1/L3;
               double L5=-(1/(L2*L3));
               RESULT=new PointDbl(L4,L5);
            }
            return RESULT;
         }
      }

      /// <summary>Get the equation of the line displaced a given distance to the right or to the left (+ display, - shifted to the left).
      /// In a grid system where cartesian coordinates ascend from low left to upper right, the right is down along the normal of lines.
      /// </summary>
      public LineDbl LineWithDistance(double Distance) {
         if (IsVertical) {
            if (p1.Y<p2.Y) {
               return new LineDbl(p1.X+Distance,p1.Y,p2.X+Distance,p2.Y);
            } else {
               return new LineDbl(p1.X-Distance,p1.Y,p2.X-Distance,p2.Y);
            }
         } else if (IsHorizontal) {
            if (p1.X>p2.X) {
               return new LineDbl(p1.X,p1.Y+Distance,p2.X,p2.Y+Distance);
            } else {
               return new LineDbl(p1.X,p1.Y-Distance,p2.X,p2.Y-Distance);
            }
         } else {
            double p=Bx; double q=By;

            // Moves the line a perpendicular Distance: Sqrt(1+q²) and Sqrt(1+p²) are the divisors
            // of each axis share. Example: Bx=1 and Distance=√2 move it by (-1,1) when p1.X>p2.X.
            // Swapping point order flips the side.
            double dif_X_1=-Math.Sign(p)*Distance/Math.Sqrt(1+q*q);
            double dif_Y_1=Distance/Math.Sqrt(1+p*p);
            if (Math.Sign(p1.X-p2.X)<0) {
               dif_X_1=-dif_X_1;
               dif_Y_1=-dif_Y_1;
            }
            return new LineDbl(p1.X+dif_X_1,p1.Y+dif_Y_1,p2.X+dif_X_1,p2.Y+dif_Y_1);
         }
      }

      /// <summary>Get the point between p1 and p2 at a specified weight (=weight1) with nearest to p1 side.
      /// </summary>
      public PointDbl ToTransitionPoint(double weight1) {
         // weight1=1 yields p1 and weight1=0 yields p2; values outside [0,1] extrapolate.
         return new PointDbl((weight1*p1.X+(1.0-weight1)*p2.X),(weight1*p1.Y+(1.0-weight1)*p2.Y));
      }

      /// <summary>The smallest box which encloses the two ends of the line.
      /// </summary>
      public RectangleDbl ToOuterRectangle() {
         // The size can be negative when p2 lies left of or above p1.
         return new RectangleDbl(p1,new SizeDbl(p2.X-p1.X,p2.Y-p1.Y));
      }

      /// <summary>Gets the points of this line.
      /// </summary>
      public PointDbl[] ToPoints() {
         return Pixels();
      }

      /// <summary>Determine whether a point is over this line.
      /// </summary>
      public bool IsPointAboveLine(double X,double Y) {
         return IsPointAboveLine(new PointDbl(X,Y));
      }
      /// <summary>Determine whether a point is over this line.
      /// </summary>
      public bool IsPointAboveLine(PointDbl pt) {
         PointDbl pt1=p1;
         // The test compares the slope from p1 to pt with this slope, so it treats the segment as
         // an infinite line. "Above" here means larger Y, and in screen coordinates that is lower
         // on the screen.
         if (pt.X==pt1.X) {
            return pt.Y>pt1.Y;
         } else {
            LineDbl line2=new LineDbl(pt1,pt);
            return (pt.X>pt1.X)?(line2.Bx>Bx):(line2.Bx<Bx);
         }
      }

      /// <summary>Determine whether a point is over or on this line.
      /// </summary>
      public bool IsPointAboveOrAtLine(double X,double Y) {
         return IsPointAboveOrAtLine(new PointDbl(X,Y));
      }
      /// <summary>Determine whether a point is over or on this line.
      /// </summary>
      public bool IsPointAboveOrAtLine(PointDbl pt) {
         PointDbl pt1=p1;
         if (pt.X==pt1.X) {
            return pt.Y>=pt1.Y;
         } else {
            LineDbl li2=new LineDbl(pt1,pt);
            return (pt.X>pt1.X)?(li2.Bx>=Bx):(li2.Bx<=Bx);
         }
      }

      /// <summary>Determine whether a point is at the left hand side of this line.
      /// </summary>
      public bool IsPointAtLeft(PointDbl pt) {
         // Left and right are relative to the p1->p2 direction; for a falling-X line, above and
         // below swap meaning. A point on the line is on neither side, and a zero-length line
         // always returns false.
         if (p1.X<p2.X) {
            return IsPointAboveLine(pt);
         } else if (p1.X>p2.X) {
            return !IsPointAboveOrAtLine(pt);
         } else {
            // Vertical Sides
            if (p1.Y<p2.Y) {
               return pt.X<p1.X;
            } else if (p1.Y>p2.Y) {
               return pt.X>p1.X;
            } else {
               return false;
            }
         }
      }
      /// <summary>Determine whether a point is at the right hand side of this line.
      /// </summary>
      public bool IsPointAtRight(PointDbl pt) {
         if (p1.X>p2.X) {
            return IsPointAboveLine(pt);
         } else if (p1.X<p2.X) {
            return !IsPointAboveOrAtLine(pt);
         } else {
            // Vertical Sides
            if (p1.Y<p2.Y) {
               return pt.X>p1.X;
            } else if (p1.Y>p2.Y) {
               return pt.X<p1.X;
            } else {
               return false;
            }
         }
      }

      /// <summary>Get the size of the Line.
      /// </summary>
      public double Length {
         get {
            return Math.Sqrt((p1.X-p2.X)*(p1.X-p2.X)+(p1.Y-p2.Y)*(p1.Y-p2.Y));
         }
      }

      /// <summary>Get the XY size of the Line.
      /// </summary>
      public PointDbl LengthXY {
         get {
            return p2-p1;
         }
      }

      /// <summary>Get the absolute size of the Line, given the pixel density.
      /// </summary>
      public double LengthAbs(PointDbl ResolutionDpi) {
         PointDbl w=(p2-p1);
         w=w.ToLength(ResolutionDpi);
         return w.NormSqrt;
      }

      /// <summary>Changes the order of the two points, reversing the line direction.
      /// </summary>
      public LineDbl Flip() {
         return new LineDbl(p2,p1);
      }

      /// <summary>Change units of this instance given a resolution and envelope.
      /// </summary>
      public LineDbl ToAxisUnit(AxisUnitModes AxisUnitMode,PointDbl ResolutionDpi,RectangleDbl Envelope) {
         return new LineDbl(p1.ToAxisUnit(AxisUnitMode,ResolutionDpi,Envelope),p2.ToAxisUnit(AxisUnitMode,ResolutionDpi,Envelope));
      }

      /// <summary>Converts this line into a comma-separated list with two points (four doubles).
      /// </summary>
      public string ToCSV() {
         return ToCSV(null,"\t");
      }
      /// <summary>Converts this line into a comma-separated list with two points (four doubles).
      /// </summary>
      public string ToCSV(string hyphen) {
         return ToCSV(null,hyphen);
      }
      /// <summary>Converts this line into a comma-separated list with two points (four doubles).
      /// </summary>
      public string ToCSV(IUnitCast uc) {
         return ToCSV(uc,"\t");
      }
      /// <summary>Converts this line into a comma-separated list with two points (four doubles).
      /// </summary>
      public string ToCSV(IUnitCast uc,string hyphen) {
         // Null falls back to tab; the same separator goes between the coordinates and between the
         // two points.
         if (hyphen==null) { hyphen="\t"; }
         return p1.ToCSV(uc,hyphen)+hyphen+p2.ToCSV(uc,hyphen);
      }

   }
}
