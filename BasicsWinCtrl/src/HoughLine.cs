using Basics;
using Numerics;
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    [DisplayName("Line")]
    [DisplayIconName("HoughLine")]
    [Description
    (
"Hough transform to detect lines."
    )]
    /// <summary>Hough transform to detect lines.</summary>
    public class HoughLine : HoughBase, IHough<LineF>
    {   const int ClassVersion = 0;
        /// <summary>
        /// Axis positions in the two-dimensional Hough table. The Length and Range arrays built in
        /// HoughTable and the arrays returned by the conversion methods follow this order.
        /// </summary>
        public const int IndexThetaDeg = 0;
        public const int IndexRadiusPix = 1;


        //--- Constructor ---
        public HoughLine()
            {   RangePointDistancePix = null;
            }


        //--- Copy constructor ---
        public HoughLine(HoughLine From): base(From)
            {   RangeThetaDeg = From.RangeThetaDeg.CloneSmart();
                // Assigning through the setters applies their null handling and clamping to the
                // copy.
                RangeRadiusRelPix = From.RangeRadiusRelPix.CloneSmart();
                RangePointDistancePix = From.RangePointDistancePix.CloneSmart();
                LengthTheta = From.LengthTheta;
                LengthRadius = From.LengthRadius;
            }


        //--- Recursive serialization ---

        /// <summary>Stores all important information as properties into info.</summary>
        /// <param name="prefix">String to identify the serialized object, only necessary if several objects are serialized in the same info. Usually an empty string or @"root\child\grantchild", if identification is indeed necessary.</param>
        /// <param name="info">Interface, from the serialization engine defined in Basics, providing the serialized information.</param>
        /// <param name="context">The serialization context provided by the framework, usually not used to provide a smaller class layout.</param>
        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
            {   prefix += "_";
                // Keys are built from nameof, so renaming a property or constant changes its key
                // and stored settings no longer match.
                info.AddValue(prefix + nameof(ClassVersion), ClassVersion);
                info.AddValue(prefix + nameof(RangeThetaDeg), RangeThetaDeg_);
                info.AddValue(prefix + nameof(RangeRadiusRelPix), RangeRadiusRelPix_);
                info.AddValue(prefix + nameof(LengthTheta), LengthTheta);
                info.AddValue(prefix + nameof(LengthRadius), LengthRadius);
                info.AddValue(prefix + nameof(RangePointDistancePix), RangePointDistancePix_);
                // Base data is stored under its own sub-prefix so its keys cannot collide with
                // this class's keys.
                base.GetObjectData(prefix + nameof(HoughBase), info, context);
            }


        /// <summary>Restores the object from info.</summary>
        /// <param name="info">Interface, from the serialization engine, providing the serialized information.</param>
        /// <param name="prefix">String to identify the serialized object, only necessary if several objects are serialized in the same info. Usually an empty string or @"root\child\grantchild", if identification is indeed necessary.</param>
        /// <param name="context">The serialization context provided by the framework, usually not used to provide a smaller class layout.</param>
        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
            {   prefix += "_";
                int ClassVersion_ = info.GetInt32(prefix + nameof(ClassVersion));
                // Values are assigned through the setters, so a stored null becomes the default
                // range and the lengths are clamped to 5..1000. Keys must match those written in
                // GetObjectData.
                RangeThetaDeg = info.GetValue<IRangeScalar>(prefix + nameof(RangeThetaDeg));
                RangeRadiusRelPix = info.GetValue<IRangeScalar>(prefix + nameof(RangeRadiusRelPix));
                LengthTheta = info.GetInt32(prefix + nameof(LengthTheta));
                LengthRadius = info.GetInt32(prefix + nameof(LengthRadius));
                RangePointDistancePix = info.GetValue<IRangeScalar>(prefix + nameof(RangePointDistancePix));
                base.SetObjectData(prefix + nameof(HoughBase), info, context);
            }


        //--- System.Object methods ---
        
        /// <summary>Creates a deep copy of this object.</summary>
        /// <returns>Returns a deep copy of this object.</returns>
        public override object Clone()
            {   return new HoughLine(this); }


        /// <summary>For debugging purposes only.</summary>
        /// <returns>Returns a string describing some properties of this class.</returns>
        public override string ToString()
            {   return base.ToString() + ".RangeThetaDeg=" + RangeScalar.ToStringConverter(RangeThetaDeg, Unit.Angle.Standard) + ".RangeRadiusRelPix=" + RangeScalar.ToStringConverter(RangeRadiusRelPix, Unit.PixelSiOnly.Standard) + ".RangePointDistancePix=" + RangeScalar.ToStringConverter(RangePointDistancePix, Unit.PixelSiOnly.Standard) + ".LengthTheta=" + LengthTheta.ToString() + ".LengthRadius=" + LengthRadius.ToString();
            }


        //--- The interface IParameterPanel ---
        /// <summary>Returns a WinCtrl to modify this object.</summary>
        public BaseControl ParameterPanel
            {   get {   return new HoughLine_ParameterWinCtrl(this); }
            }


        //--- The abstract base class HoughBase ---
        /// <summary>Returns 2.</summary>
        public override int HoughTableLengthLength
            {   get {   return 2; }
            }


        /// <summary>Provides the names and units (two entries) of the Hough table index.</summary>
        public override UserInterfaceItem<IUnitId>[] HoughTableIndex
            {   get
                {   UserInterfaceItem<IUnitId>[] uiix = new UserInterfaceItem<IUnitId>[HoughTableLengthLength];
                    uiix[IndexThetaDeg] = new UserInterfaceItem<IUnitId> { Name = "Line angle", Data = UnitIdThetaDeg, ToolTipText = "Line angle θ defined by line equation\nx cos θ + y sin θ = r  or y = r/sin θ - x cot θ = Ax + Bx * x", Icon = UnitIdThetaDeg.DisplayIcon()};
                    uiix[IndexRadiusPix] = new UserInterfaceItem<IUnitId> { Name = "Distance to origin", Data = UnitIdRadiusPix, ToolTipText = "Distance r to origin defined by line equation\nx cos θ + y sin θ = r  or y = r/sin θ - x cot θ = Ax + Bx * x", Icon = Resources.Icons.PreDef.RangePixel };
                    return uiix;
                }
            }


        /// <summary>Hough transform to determine a Hough table showing location of best fit to Shape.</summary>
        /// <param name="BitmapFGray">BitmapFGray to be analyzed.</param>
        /// <param name="Frame">Evaluated region (null if whole image).</param>
        /// <param name="OnProgress">Called once in a while, if != null.</param>
        /// <returns>Hough table or null in case of user abort.</returns>
        public override HoughTable HoughTable(IBitmapFGray BitmapFGray, BitmapRegionSelector Frame, ProgressEventHandler OnProgress)
        {   // Criteria PointDistancePix_
            // PointDistance defines the distance a point must be apart from another to be regarded
            // as defining a possible line fit. Small values are noise sensitive. Values too large
            // do not lead to meaningful results.
            PointWithFloat[] points = ThresholdPoints(BitmapFGray, Frame != null? new BitmapRegionSelector[] { Frame } : null, OnProgress);
            // Definitions of Hough table range and index based on the line equation
            // x cos θ + y sin θ = r  or  y = r/sin θ - x cot θ = Ax + Bx * x
            int[] Length = { LengthTheta, LengthRadius };
            // The radius range is relative, so it is scaled by sqrt(width*height). A 640x480 image
            // gives sqrt(307200) ≈ 554.3, so the default 0..1 becomes 0..554.3 px. The array order
            // must match IndexThetaDeg and IndexRadiusPix.
            IRangeScalar[] Range = { RangeThetaDeg.CloneSmart(), RangeRadiusRelPix.Scale(Math.Sqrt(BitmapFGray.Size.Area())) };
            UserInterfaceItem<IUnitId>[] HoughTableUiix = HoughTableIndex;
            HoughTable HoughTable = new HoughTable(this, Length) { SourceSize = BitmapFGray.Size, SourceResolution = BitmapFGray.Resolution, Range = (ArrayReadOnlyScalar<IRangeScalar>)Range, UnitId = (ArrayReadOnlyScalar<IUnitId>)HoughTableUiix.Convert(uiix => uiix.Data), Name = (ArrayReadOnlyScalar<string>)HoughTableUiix.Convert(uiix => uiix.Name), ThresholdPoints = points };
            IRangeScalar RangeThetaRad = Range[IndexThetaDeg].Multiply(DegToRadFactor);
            // Maps theta in degrees to a table cell as offset + theta * scale. With the default
            // -15..345 range and 90 cells, offset = 15*90/360 = 3.75 and scale = 0.25 cells per
            // degree, so theta 90° lands near cell 26.25 before ToInt.
            float AFactorOffset = ((-Range[IndexThetaDeg].Min) * LengthTheta / Range[IndexThetaDeg].Width).ToFloat();
            float AFactorScale = (+LengthTheta / Range[IndexThetaDeg].Width).ToFloat();
            float BFactorOffset = ((-Range[IndexRadiusPix].Min) * LengthRadius / Range[IndexRadiusPix].Width).ToFloat();
            float BFactorScale = (+LengthRadius / Range[IndexRadiusPix].Width).ToFloat();
            // RangePointDistancePix is never null here: the constructor assigns null through the
            // setter, which substitutes 3..800.
            double AxMin = RangePointDistancePix.Min;
            double AxMax = RangePointDistancePix.Max;
            float AxMinSqr = (AxMin * AxMin).ToFloat();
            float AxMaxSqr = (AxMax * AxMax).ToFloat();
            Point p1;
            Point p2;
            int PointsCount = points.Length;
            double Alpha;
            double Radius;
            int AIndex;
            int BIndex;
            float Sqr;
            int iProgress = 0;
            // Each unordered pair is visited exactly once because p2I starts at p1I+1, so the cost
            // grows with the square of the point count. With fewer than two points, no votes are
            // cast and an empty table is returned.
            for (int p1I = 0; p1I < points.Length - 1; p1I++)
                {   p1 = points[p1I].Point;
                    for (int p2I = p1I + 1; p2I < points.Length; p2I++)
                        {   p2 = points[p2I].Point;
                            // This compares squared distances against squared limits, which avoids
                            // a square root for pairs that are rejected. The coordinate arithmetic
                            // is done in int before it is stored as float.
                            Sqr = Math.Abs((p2.X - p1.X) * (p2.X - p1.X) + (p2.Y - p1.Y) * (p2.Y - p1.Y));
                            if (AxMinSqr <= Sqr && Sqr <= AxMaxSqr)
                                {   Alpha = ((p2.Subtract(p1).ToPointPolarF().AlphaDeg + 90) % 180);
                                    // Perpendicular distance from the origin to the line through
                                    // p1 and p2: the cross product divided by the pair's length.
                                    // For p1=(0,10) and p2=(10,10) this is |0*10-10*10|/10 = 10.
                                    // It is never negative, so radius cells below zero never
                                    // receive votes.
                                    Radius = Math.Abs(p1.X * p2.Y - p2.X * p1.Y) / Math.Sqrt((p2.X - p1.X) * (p2.X - p1.X) + (p2.Y - p1.Y) * (p2.Y - p1.Y));
                                    AIndex = (AFactorOffset + Alpha * AFactorScale).ToInt();
                                    BIndex = (BFactorOffset + Radius * BFactorScale).ToInt();
                                    // Votes whose cell falls outside either axis are dropped, not
                                    // clamped to the border.
                                    if (0 <= AIndex && AIndex < LengthTheta && 0 <= BIndex && BIndex < LengthRadius) HoughTable[AIndex, BIndex]++;
                                }
                        }
                    iProgress++;
                    // Progress is reported once per outer point. On user abort the partly filled
                    // table is discarded and null is returned.
                    if (HandleOnProgress(OnProgress, BitmapFGray.Size, points.Length, iProgress, PointsCount)) return null;
                }
            return HoughTable;
        }


        /// <summary>Transforms a location in the Hough table into a float array representing a point in the Hough plane.</summary>
        /// <param name="HoughLocation">Location in the Hough table.</param>
        /// <param name="HoughTable">Hough table for reference.</param>
        /// <returns>Returns a point in the Hough plane.</returns>
        public override float[] HoughTableLocationToHoughPoint(float[] HoughLocation, HoughTable HoughTable)
            {   int ALength = HoughTable.Length[IndexThetaDeg];             // The length of A in the Hough table
                int BLength = HoughTable.Length[IndexRadiusPix];             // The length of B in the Hough table
                IRangeScalar RangeTheta = HoughTable.Range[IndexThetaDeg];  // The range of A used
                IRangeScalar RangeRadius = HoughTable.Range[IndexRadiusPix];  // The range of B used
                float AFactorOffset = ((-RangeTheta.Min) * ALength / RangeTheta.Width).ToFloat();
                float AFactorScale = (+ALength / RangeTheta.Width).ToFloat();
                float BFactorOffset = ((-RangeRadius.Min) * BLength / RangeRadius.Width).ToFloat();
                float BFactorScale = (+BLength / RangeRadius.Width).ToFloat();
                // This is the inverse of the mapping used when voting. It reads Length and Range
                // from the table itself, not from this object's current settings. For example,
                // with offset 3.75 and scale 0.25, cell 26.25 maps back to (26.25-3.75)/0.25 =
                // 90°.
                return new float[] { (HoughLocation[IndexThetaDeg] - AFactorOffset) / AFactorScale, (HoughLocation[IndexRadiusPix] - BFactorOffset) / BFactorScale };
            }


        /// <summary>Transforms a float array representing a point in the Hough plane into the index in the Hough table.</summary>
        /// <param name="HoughPoint">Point in the Hough plane.</param>
        /// <param name="HoughTable">Hough table for reference.</param>
        /// <returns>Returns a float array representing a location in the Hough table.</returns>
        public override float[] HoughTableLocationFromHoughPoint(float[] HoughPoint, HoughTable HoughTable)
            {   int ALength = HoughTable.Length[IndexThetaDeg];             // The length of A in the Hough table
                int BLength = HoughTable.Length[IndexRadiusPix];             // The length of B in the Hough table
                IRangeScalar RangeTheta = HoughTable.Range[IndexThetaDeg];  // The range of A used
                IRangeScalar RangeRadius = HoughTable.Range[IndexRadiusPix];  // The range of B used
                float AFactorOffset = ((-RangeTheta.Min) * ALength / RangeTheta.Width).ToFloat();
                float AFactorScale = (+ALength / RangeTheta.Width).ToFloat();
                float BFactorOffset = ((-RangeRadius.Min) * BLength / RangeRadius.Width).ToFloat();
                float BFactorScale = (+BLength / RangeRadius.Width).ToFloat();
                // This is the same forward mapping as the voting loop, but it is not rounded, so
                // it can return fractional cells or cells outside the table.
                return new float[] { AFactorOffset + HoughPoint[IndexThetaDeg] * AFactorScale, BFactorOffset + HoughPoint[IndexRadiusPix] * BFactorScale };
            }


        /// <summary>Suggests a corresponding BitmapPathSelector to graphically visualize Shape wihtin the image represented by the Hough table.</summary>
        /// <param name="Shape">The Shape to be visualized.</param>
        /// <param name="HoughTable">Hough table for reference.</param>
        /// <returns>Returns the suggested object.</returns>
        public override BitmapPathSelector BitmapPathSelectorFromShape(object Shape, HoughTable HoughTable)
            {   if (!(Shape is LineF Line)) return null;
                // Shapes other than LineF yield null.
                BitmapPathSelector bps = BitmapPathSelectorDefault(BitmapPathSelector.Shapes.Line, HoughTable);
                bps.Path = (PolygonF)new PointF[] { Line.p1, Line.p2 };
                return bps;
            }


        //--- The interface IHough ---
        /// <summary>Draws a Shape (Path) on a given graphics.</summary>
        /// <param name="Graphics">Graphics to print on.</param>
        /// <param name="Shape">Path to be drawn.</param>
        /// <param name="PenLine">Pen to draw the outline, may be null.</param>
        /// <param name="BrushFill">Brush to fill the shape.</param>
        public void Draw(Graphics Graphics, LineF Shape, Pen PenLine, Brush BrushFill)
            {   Graphics.DrawLine(PenLine, Shape); }


        /// <summary>Returns the equivalent to the nearst distance of pt from the Shape including sign.</summary>
        /// <param name="pt">Point of interest.</param>
        /// <param name="Shape">Shape to be evaluated.</param>
        public float OffsetFromShape(PointF pt, LineF Shape)
        {   return Shape.Distance(pt).NormSqr();
        }


        /// <summary>Creates and returns a Shape representing HoughPoint on HoughTable.</summary>
        /// <param name="HoughPoint">Defines the Shape to be returned.</param>
        /// <param name="HoughTable">Defines the Hough table the index is representing.</param>
        public LineF ShapeFromHoughPoint(float[] HoughPoint, HoughTable HoughTable)
        {   try {
                // This uses the same sqrt(width*height) scale that turns the relative radius range
                // into pixels.
                float r = Math.Sqrt(HoughTable.SourceSize.Width * HoughTable.SourceSize.Height).ToFloat();
                LineF Line = new LineF(new PointPolarF(HoughPoint[IndexThetaDeg], HoughPoint[IndexRadiusPix]), r);
                Line = Line.ProjectToRectangle(HoughTable.SourceSize.ToRectangle());   // x * r * Cos[t] + y * r * Sin[t] == r
                return LineF.LineNormalized(Line);
            }
            catch (Exception ex)
                {   ExceptionRequest(GetType().Name + ".ShapeFromHoughPoint: Exception calculating shape from Hough location = " + new PointFND(HoughPoint).ToString() + ".", ex);
                    // Any failure is reported and turned into null, so callers must handle a
                    // missing line.
                    return null;
                }
        }
        
        
        /// <summary>For IHough: Fits a shape to an array of points, most likely FoundPoint. Not guaranteed to work!</summary>
        /// <param name="ImagePoints">Points in the image domain.</param>
        /// <param name="ImageSize">Considered size of the image.</param>
        /// <returns>Returns the shape.</returns>
        public LineF ShapeFromImagePoints(Point[] ImagePoints, Size ImageSize)
        {   // Order is irrelevant as long as it is continuous (e.g. not randomly distributed in an image).
            // This returns always the same line when p1 and p2 are exchanged.
            PointF[] points = ImagePoints.ToPointF();
            return LineF.LineNormalized (new LineF(points));
        }


        /// <summary>Transforms Shape into a float array representing a point in the Hough table.</summary>
        /// <param name="Line">Query object.</param>
        /// <param name="HoughTable">Hough table for reference.</param>
        /// <returns>Returns a point in the Hough table represented by Shape.</returns>
        public float[] ShapeToHoughPoint(LineF Line, HoughTable HoughTable)
            {   Line = LineF.LineNormalized(Line);
                // Returns Hough-plane values in axis order (theta, radius), not table cells.
                // HoughTableLocationFromHoughPoint converts them to cells.
                return new float[] { Line.PolarReferenceThetaDeg, Line.PolarReferenceR };
            }


        //--- Properties --
        /// <summary>Defines the possible range of values of the parameter theta in radiant.</summary>
        public IRangeScalar RangeThetaRad
            {   get { return RangeThetaDeg_.Multiply(DegToRadFactor); }
                // Stores through the degree setter, so the same equality check and
                // RangePolarReferenceThetaChanged apply.
                set { RangeThetaDeg = value.Multiply(1.0 / DegToRadFactor); }
            }

        /// <summary>Defines the possible range of values of the parameter theta in degree.</summary>
        public IRangeScalar RangeThetaDeg
            {   get { return RangeThetaDeg_; }
                set
                    {   if (value == null) value = RangeThetaDeg_Default.CloneSmart();
                        // An equal range is ignored, so DataChanged stays untouched and no event
                        // fires.
                        if ((RangeThetaDeg_ != null) && RangeThetaDeg_.SameAs(value)) return;
                        RangeThetaDeg_ = value;
                        DataChanged = true;
                        RangePolarReferenceThetaChanged?.Invoke(this, EventArgs.Empty);
                    }
            }
        /// <summary>Defines the default offset of the range of the parameter theta (polar angle reference).</summary>
        public static double ThetaDeg_Offset_Default = -15;
        /// <summary>Defines the default for RangeThetaDeg.</summary>
        public static IRangeScalar RangeThetaDeg_Default = new RangeScalar(ThetaDeg_Offset_Default, ThetaDeg_Offset_Default + 360);
        /// <summary>
        /// The default range starts at -15° and spans 360°, so angles near zero do not sit on the
        /// table's edge.
        /// </summary>
        IRangeScalar RangeThetaDeg_ = RangeThetaDeg_Default.CloneSmart();
        /// <summary>Is invoked if RangeThetaDeg has been modified.</summary>
        public event EventHandler RangePolarReferenceThetaChanged;


        /// <summary>Defines the possible range of values of the parameter radius relative to the image resolution (all units SIonly).</summary>
        public IRangeScalar RangeRadiusRelPix
            {   get { return RangeRadiusRelPix_; }
                set
                    {   if (value == null) value = RangeRadiusRel_Default.CloneSmart();
                        if ((RangeRadiusRelPix_ != null) && RangeRadiusRelPix_.SameAs(value)) return;
                        RangeRadiusRelPix_ = value;
                        DataChanged = true;
                        RangeRadiusRelPixChanged?.Invoke(this, EventArgs.Empty);
                    }
            }
        /// <summary>Defines the default for RangeRadiusRelPix.</summary>
        public static IRangeScalar RangeRadiusRel_Default = new RangeScalar(0, 1);
        /// <summary>
        /// 0..1 means radii up to sqrt(width*height) pixels once scaled in HoughTable.
        /// </summary>
        IRangeScalar RangeRadiusRelPix_ = RangeRadiusRel_Default.CloneSmart();
        /// <summary>Is invoked if RangeRadiusRelPix has been modified.</summary>
        public event EventHandler RangeRadiusRelPixChanged;
            

        /// <summary>Defines the min and max distance between two points considered as likely to be on the same line.</summary>
        public IRangeScalar RangePointDistancePix
            {   get { return RangePointDistancePix_; }
                set
                    {   if (value == null) value = new RangeScalar(3, 800);
                        if ((RangePointDistancePix_ != null) && RangePointDistancePix_.SameAs(value)) return;
                        RangePointDistancePix_ = value;
                        DataChanged = true;
                        RangePointDistancePixChanged?.Invoke(this, EventArgs.Empty);
                    }
            }
        /// <summary>
        /// Starts null until the constructor assigns it through the setter.
        /// </summary>
        IRangeScalar RangePointDistancePix_;
        /// <summary>Is invoked if RangePointDistancePix has been modified.</summary>
        public event EventHandler RangePointDistancePixChanged;

            
        /// <summary>Defines the length of the Hough table in ThetaDeg.</summary>
        public int LengthTheta
            {   get { return LengthTheta_; }
                // Values are clamped to LengthTheta_Min..LengthTheta_Max, so for example 2000
                // becomes 1000 and 1 becomes 5.
                set { value = Math.Min(Math.Max(value, LengthTheta_Min), LengthTheta_Max);
                    // The comparison happens after clamping, so a value that clamps to the current
                    // length raises no event.
                    if (LengthTheta == value) return; LengthTheta_ = value; DataChanged = true; LengthThetaChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        /// <summary>Defines the default for LengthTheta.</summary>
        public static int LengthTheta_Default = 90;
        /// <summary>Defines the min for LengthTheta.</summary>
        public static int LengthTheta_Min = 5;
        /// <summary>Defines the max for LengthTheta.</summary>
        public static int LengthTheta_Max = 1000;
        /// <summary>
        /// 90 theta cells over the default 360° range gives 4° per cell.
        /// </summary>
        int LengthTheta_ = LengthTheta_Default;
        /// <summary>Is invoked if LengthTheta has been modified.</summary>
        public event EventHandler LengthThetaChanged;


        /// <summary>Defines the length of the Hough table in Radius.</summary>
        public int LengthRadius
            {   get { return LengthRadius_; }
                // Values are clamped to LengthRadius_Min..LengthRadius_Max before the equality
                // check.
                set { value = Math.Min(Math.Max(value, LengthRadius_Min), LengthRadius_Max);
                    if (LengthRadius == value) return; LengthRadius_ = value; DataChanged = true; LengthRadiusChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        /// <summary>Defines the default for LengthRadius.</summary>
        public static int LengthRadius_Default = 100;
        /// <summary>Defines the min for LengthRadius.</summary>
        public static int LengthRadius_Min = 5;
        /// <summary>Defines the max for LengthRadius.</summary>
        public static int LengthRadius_Max = 1000;
        /// <summary>
        /// With the theta default, the table holds 90*100 = 9000 cells.
        /// </summary>
        int LengthRadius_ = LengthRadius_Default;
        /// <summary>Is invoked if LengthRadius has been modified.</summary>
        public event EventHandler LengthRadiusChanged;
        
        
        /// <summary>Default unit of RangeThetaDeg.</summary>
        public static readonly IUnitId UnitIdThetaDeg = UnitId.Angle;
        /// <summary>Default unit of RangeRadiusRelPix.</summary>
        public static readonly IUnitId UnitIdRadiusPix = UnitId.PixelSiOnly;
    }
}
