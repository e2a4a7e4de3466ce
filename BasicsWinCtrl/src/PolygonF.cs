/*
 * Holds a polygon of floating-point vertices with an open/closed flag and derives from it edges,
 * an ear-clipping triangulation, area, side lengths and convexity tests. It also clips against
 * lines or convex polygons, tests points for being inside, moves, rotates and scales, and builds a
 * rounded-corner GraphicsPath. The vertex array and the flag are the only state. Edges, triangles,
 * area and min/max side lengths are computed on first read and cached, and the Points and Closed
 * setters and SetObjectData drop those caches through ResetDependencies. Area reads Triangles,
 * which calls Contains on ever smaller polygons; the clipping and transform methods return new
 * polygons built through Restrict or the constructors.
 */
using System.Drawing.Drawing2D;
using Basics;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Closed_ starts true, so a polygon made from points alone has an edge from the last vertex
    /// back to the first. Triangles, Contains and Restrict always treat the vertices as a closed
    /// ring, whatever Closed says.
    /// </summary>
    public class PolygonF : ICloneable, IRecurSerializable, IComparable
    {
        //nc: Not closed; c, Closed connecting last point with first point.
        private PointF[] Points_ = null;
        /// <summary>
        /// Goes through the PointF[] conversion below, so the result holds the points from the
        /// Points() extension and is closed.
        /// </summary>
        public static implicit operator PolygonF(RectangleF rc) { return (PolygonF)rc.Points(); }

        public static implicit operator PolygonF(TriangleF tri) { return (PolygonF)tri.Points; }

        /// <summary>
        /// A null array maps to null, not to an empty polygon; otherwise the array is handed to the
        /// Points setter as it is.
        /// </summary>
        public static implicit operator PolygonF(PointF[] pts) { return pts == null ? null : new PolygonF(pts); }
        /// <summary>
        /// Hands out the Points getter result, the ClonePoints of the stored vertices, and null for
        /// a null polygon.
        /// </summary>
        public static implicit operator PointF[](PolygonF Polygon) { return Polygon == null ? null : Polygon.Points; }
        /// <summary>
        /// Each vertex is rebuilt as a PointF from the X and Y of the Polygon's point; null stays
        /// null.
        /// </summary>
        public static implicit operator PolygonF(Polygon Polygon) { return Polygon == null ? null : new PolygonF(Polygon.Points.Convert(ptx => new PointF(ptx.X, ptx.Y))); }

        /// <summary>
        /// Each read returns a fresh polygon with zero points, so changing it never affects another
        /// caller's instance.
        /// </summary>
        public static PolygonF Empty { get { return new PolygonF(); } }

        public PolygonF()
        {
            
            // Null goes through the setter, which replaces it by a zero-length array, so Points_
            // is never null after construction and Length and the loops over Points_ need no null
            // check.
            this.Points = null;
        }

        public PolygonF(bool Closed, params PointF[] Points)
            :this(Points)
        {
            // Set after the points and through the property: false differs from the default, so
            // caches are reset and ClosedChanged is raised, though no handler can be attached yet.
            this.Closed = Closed;
        }

        public PolygonF(params PointF[] Points)
        {
            
            this.Points = Points;
        }


        /// <summary>
        /// Closed_ is taken straight from the field, so no ClosedChanged fires; handlers attached
        /// to From are not carried over.
        /// </summary>
        public PolygonF(PolygonF From)
            :this(From.Points.ClonePoints())
        {
            this.Closed_ = From.Closed_;
        }


        /// <summary>
        /// The int is appended to the prefix, e.g. prefix "P" gives keys "P1" for the vertices and
        /// "P2" for the flag; SetObjectData must read the same keys.
        /// </summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            info.AddPointFArr(prefix + 1, this.Points_);
            info.AddValue(prefix + 2, this.Closed_);
        }
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // The setter already resets caches, but Closed_ is then written to the field directly,
            // so the ResetDependencies call below keeps the caches in line with the restored flag.
            this.Points = info.GetPointFArr(prefix + 1);
            this.Closed_ = info.GetBoolean(prefix + 2);

            this.ResetDependencies();
        }


        /// <summary>
        /// Counts vertices, not edges; an open polygon has Length - 1 edges.
        /// </summary>
        public int Length { get { return this.Points_.Length; } }

        /// <summary>
        /// Reading yields ClonePoints of the stored array, while writing stores the given array
        /// itself; later changes the caller makes to that array do not clear the cached edges,
        /// triangles or sizes.
        /// </summary>
        public PointF[] Points
        {
            get
            {
                return this.Points_.ClonePoints(); 
            }
            set
            {
                if(value == null)
                    this.Points_ = new PointF[0];
                else
                    this.Points_ = value;

                this.ResetDependencies();
            }
        }
        LineF[] Lines_ = null;
        /// <summary>
        /// Edge i runs from vertex i to vertex i+1, and a closed polygon gets one more from the
        /// last vertex to the first. For A,B,C,D this is AB, BC, CD, DA when closed and AB, BC, CD
        /// when open; fewer than two vertices give no edges, and two closed vertices give AB and
        /// BA.
        /// </summary>
        public ArrayReadOnlyScalar<LineF> Lines
        {
            get {
                if (this.Lines_ == null)
                {
                    int n = this.Points_.Length;
                    if (n < 2)
                        this.Lines_ = new LineF[0];
                    else
                    { 
                      if(this.Closed_)
                        this.Lines_ = new LineF[n];
                      else
                        this.Lines_ = new LineF[n - 1];
                    
                      for (int i = 1; i < this.Points_.Length; i++)
                      {
                        this.Lines_[i - 1] = new LineF(this.Points_[i - 1], this.Points_[i]);
                      }

                      // Lines_.Length - 1 equals n - 1 here, so this edge joins the last vertex to
                      // the first.
                      if(this.Closed_) 
                        this.Lines_[this.Lines_.Length - 1] = new LineF(this.Points_[this.Lines_.Length - 1], this.Points_[0]);
                    }
                }
                // Each read makes a new wrapper around the same cached array.
                return new ArrayReadOnlyScalar<LineF>(this.Lines_);
            }

        }

        bool Closed_ = true;
        public bool Closed
        {
            get { return this.Closed_; }
            // Setting the current value does nothing; otherwise caches are dropped before
            // ClosedChanged fires, so handlers already see edges for the new flag.
            set {
                if(this.Closed_ == value)
                    return;

                this.Closed_ = value;
                this.ResetDependencies();
                if(this.ClosedChanged != null)
                    this.ClosedChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ClosedChanged; 

        TriangleF[] Triangles_ = null;
        /// <summary>
        /// Ear clipping on a working list: a vertex is cut off as a triangle with its two
        /// neighbours when their midpoint lies inside the remaining polygon and the vertex is off
        /// the line through them, then the search restarts until three vertices remain, which form
        /// the last triangle. Fewer than three vertices give an empty array. If no vertex qualifies
        /// in a pass an exception is thrown and nothing is cached, so every later read tries again.
        /// </summary>
        public TriangleF[] Triangles
        {
            get
            {
                if (Triangles_ == null)
                {
                    List<PointF> Trilist= new List<PointF>(Points);
                    
                    List<TriangleF> Out = new List<TriangleF>();

                    if (Trilist != null)
                    {
                        for (; ; )
                        {
                          if (Trilist.Count == 3)
                          {
                            Out.Add(new TriangleF(Trilist.ToArray()));
                            Trilist.Clear();
                            break;
                          }
                          else if (Trilist.Count < 3)
                          {
                            break;
                          }
                          else
                          {
                            // Seeded with the last two vertices so that at i = 0 the triple is
                            // (n-2, n-1, 0) and the ring wraps around.
                            PointF pt_i_1 = Trilist[Trilist.Count-2];
                            PointF pt_i   = Trilist[Trilist.Count-1];
                            bool Found = false;
                            for (int i = 0; i < Trilist.Count; i++)
                            {
                                PointF pt_i_2 = pt_i_1;
                                pt_i_1 = pt_i;
                                pt_i = Trilist[i];

                                // Example: for the square (0,0),(1,0),(1,1),(0,1), at i = 0 the
                                // neighbours (1,1) and (0,0) have midpoint (0.5,0.5), which is
                                // inside, and (0,1) is off their diagonal, so triangle
                                // (0,1),(0,0),(1,1) is cut and the three vertices left form the
                                // second triangle.
                                PointF pt_m = new PointF(0.5f * (pt_i_2.X + pt_i.X), 0.5f * (pt_i_2.Y + pt_i.Y));
                                if (new PolygonF(Trilist.ToArray()).Contains(pt_m) && !new LineF(pt_i_2, pt_i).Distance(pt_i_1).NormMax().IsNearZero())
                                {
                                    Out.Add(new TriangleF(pt_i_1, pt_i, pt_i_2));
                                    Trilist.Remove(pt_i_1);
                                    Found = true;
                                    break;
                                }
                            }

                            if (!Found)
                            {
                              throw new System.Exception("PolygonF.Triangles_get: Unable to triangulate polygon '" + this.ToString()+ "'.");
                            }

                          }
                        }
                        Triangles_ = Out.ToArray();
                    }
                }

                return Triangles_;
            }
        }
 
        /// <summary>
        /// Crossing-number test: counts edges crossed by a ray from pt towards +X and reports
        /// inside for an odd count. Edges run from the previous vertex p1 to p2, starting with the
        /// last vertex, so the ring is closed regardless of Closed; an empty polygon contains
        /// nothing.
        /// </summary>
        public bool Contains(PointF pt)
        {
            PointF[] Vertices = this.Points; //Must be "oriented" polygon points.
            if (Vertices.Length == 0)
                return false;

            int i, j=0;
            int nvert = Vertices.Length;


            PointF p1;
            for (p1 = Vertices[nvert - 1], i = 0; i < nvert; p1 = Vertices[i++])
            {
                PointF p2 = Vertices[i];

                // The half-open Y range keeps a vertex shared by two edges from counting twice,
                // and horizontal edges are skipped. For the unit square and pt (0.5,0.5) only the
                // edge at x = 1 counts, so j = 1 and pt is inside; points on the right or top edge
                // come out inside, those on the left or bottom edge outside.
                if (
                   (pt.Y >  System.Math.Min(p1.Y,p2.Y)) && 
                   (pt.Y <= System.Math.Max(p1.Y,p2.Y)) && 
                    (pt.X <= System.Math.Max(p1.X,p2.X)) && 
                    p1.Y != p2.Y)
                {
                    // Compute intersection of polygon segment with ray, except for 
                    // input points sandwiched exactly between two horizontal segments.
                    float xint     =  (pt.Y-p1.Y) * (p2.X - p1.X) / (p2.Y- p1.Y) + p1.X;
                    // A vertical edge needs no intersection test, since the check pt.X <= max X
                    // already puts pt on or left of it.
                    if((p1.X == p2.X) ||(pt.X <= xint))
                        j++;					
                }    
            }
            return (j % 2) != 0;
        }

        /// <summary>
        /// NaN marks the area as not computed. It is the sum of the triangle areas, so it is 0 for
        /// fewer than three vertices and throws when triangulation fails.
        /// </summary>
        float Area_ = float.NaN;
        public float Area
        {
            get {
                if (float.IsNaN(this.Area_))
                { 
                  TriangleF[] Tris = this.Triangles;
                  this.Area_ = 0;
                  for (int i = 0; i < Tris.Length; i++)
                      this.Area_ += Tris[i].Area;
                }
                return this.Area_;
            }
        }

        /// <summary>
        /// Clips Polygon with Restrict against each edge of this polygon in turn, keeping the side
        /// chosen by IntersectionAtRight; Polygon is replaced by the new result at each step. An
        /// open polygon has no closing edge in Lines, so that edge does not clip.
        /// </summary>
        public PolygonF IntersectingPolygon(PolygonF Polygon, bool IntersectionAtRight)
        {
            foreach (var l in ~this.Lines)
                Polygon = Polygon.Restrict(l, IntersectionAtRight);

            return Polygon;
        }

        /// <summary>
        /// The part of <paramref name="Polygon"/> inside this polygon, whatever the direction this polygon runs in:
        /// the side of the edges that holds the mean of this polygon's points is taken as the inside.
        /// As <see cref="IntersectingPolygon(PolygonF, bool)"/>, this needs a convex polygon (e.g. a pixel square).
        /// An empty polygon is returned when this polygon has fewer than three points.
        /// </summary>
        public PolygonF IntersectingPolygon(PolygonF Polygon)
        {
            PointF[] P = this.Points;
            if (P == null || P.Length < 3) return new PolygonF();
            double sx = 0, sy = 0;
            foreach (PointF px in P) { sx += px.X; sy += px.Y; }
            PointF Mean = new PointF((float)(sx / P.Length), (float)(sy / P.Length));
            // For a convex polygon the vertex mean is on the inner side of every edge, so the side
            // it takes for the first edge with distinct end points fixes IntersectionAtRight for
            // all of them; if there is no such edge an empty polygon is returned.
            foreach (var l in ~this.Lines)
                if (l.p1 != l.p2)
                    return IntersectingPolygon(Polygon, l.IsPointAtRight(Mean));
            return new PolygonF();
        }

        /// <summary>
        /// One pass of Sutherland-Hodgman clipping against a line: walking edges from the previous
        /// vertex P1 to the current P0, it keeps P0 when it is on the kept side and adds the
        /// crossing point whenever the edge changes side. Starting P1 at the last vertex closes the
        /// ring whatever Closed says; the result gets the default Closed true and is empty when all
        /// vertices lie on the other side.
        /// </summary>
        public PolygonF Restrict(LineF Line, bool IntersectionAtRight)
        {
            if(this.Length == 0)
                return new PolygonF();
      
            PointF[] P = this.Points;

            List<PointF> Restricted = new List<PointF>();


            PointF P0;
            PointF P1 = this.Points[this.Points.Length-1];

            bool F1 = IntersectionAtRight ? Line.IsPointAtRight(P1) : !Line.IsPointAtRight(P1);
            bool F0;
            for (int i = 0; i < P.Length; i++)
            {
                P0 = P[i];

                F0 = IntersectionAtRight ? Line.IsPointAtRight(P0) : !Line.IsPointAtRight(P0);
                // Example: square (0,0),(2,0),(2,2),(0,2), line x = 1, side x < 1 kept: (0,0) is
                // added, the edge to (2,0) leaves so (1,0) is added, the edge to (2,2) adds
                // nothing, the edge to (0,2) enters so (1,2) and (0,2) are added.
                if (F1)
                {
                    if (F0)
                        Restricted.Add(P0);
                    else
                        Restricted.Add(Line.IntersectionWithLine(new LineF(P1, P0)));
                }
                else
                {
                    if (F0)
                    {
                        Restricted.Add(Line.IntersectionWithLine(new LineF(P1, P0)));
                        Restricted.Add(P0);
                    }
                }
                P1 = P0;
                F1 = F0;
            }

            return new PolygonF(Restricted.ToArray());
        }

        float LineLengthMin_=float.NaN;
        /// <summary>
        /// Shortest edge length, cached with NaN as not computed; 0 when there are no edges, and an
        /// open polygon leaves out the closing edge.
        /// </summary>
        public float SideLengthMin
        {
          get 
            {
                if (float.IsNaN(this.LineLengthMin_))
                {
                    LineF[] Lines = ~this.Lines;
                    if(Lines.Length !=0)
                    { 
                      float Min = Lines[0].Length;
                      for (int i = 1; i < Lines.Length; i++)
                        Min = System.Math.Min(Min, Lines[i].Length);
                      this.LineLengthMin_ = Min;
                    }
                    else
                      this.LineLengthMin_ = 0;
                }
                return this.LineLengthMin_;
            }
        }

        float LineLengthMax_=float.NaN;
        /// <summary>
        /// Longest edge length, with the same caching and the same 0 for no edges.
        /// </summary>
        public float SideLengthMax
        {
          get 
            {
                if (float.IsNaN(this.LineLengthMax_))
                {
                    LineF[] Lines = ~this.Lines;
                    if(Lines.Length !=0)
                    { 
                      float Max = Lines[0].Length;
                      for (int i = 1; i < Lines.Length; i++)
                        Max = System.Math.Max(Max, Lines[i].Length);
                      this.LineLengthMax_ = Max;
                    }
                    else
                      this.LineLengthMax_ = 0;
                }
                return this.LineLengthMax_;
            }
        }

        public RectangleF ToOuterRectangleF()
        {
            return this.Points.ToRectangleEnvelope();
        }

        public PolygonF Rotate(PointF RotCenter, float RotAngleDeg)
        {
            // Returns a new polygon with the same Closed flag.
            return new PolygonF(this.Closed, this.Points.Rotate(RotCenter, RotAngleDeg));
        }

        /// <summary>
        /// Each vertex is shifted into a new array, so this polygon and its caches are left as they
        /// are; Closed carries over.
        /// </summary>
        public PolygonF MoveBy(PointF ptDiff)
        {
          PointF[] Points = new PointF[this.Length];
          for (int i = 0; i < Points.Length; i++)
            Points[i] = this.Points_[i].Add(ptDiff);
          return new PolygonF(this.Closed, Points);
        }

        public PolygonF MoveBy(float dx, float dy)
        {
          PointF[] Points = new PointF[this.Length];
          for (int i = 0; i < Points.Length; i++)
            Points[i] = this.Points_[i].Add(dx, dy);
          
          return new PolygonF(this.Closed, Points);
        }

        public PolygonF ScaleTo(RectangleF NewOuterRectangle)
        {
            return new PolygonF(this.Closed, this.Points.ScaleTo(NewOuterRectangle ));
        }

        /// <summary>
        /// Same vertices in reverse order and same Closed flag, which reverses the direction of
        /// travel along the edges.
        /// </summary>
        public PolygonF PolygonReversed()
        { 
          System.Collections.ArrayList Out = new System.Collections.ArrayList(this.Points_);
          Out.Reverse();
          return new PolygonF(Closed, ((PointF[])Out.ToArray(typeof(PointF))));
        }

        /// <summary>
        /// True when the end of each next edge lies right of the current edge, including the step
        /// from the last edge back to the first. For closed A,B,C this checks C against AB, A
        /// against BC and B against CA. No edges gives false; collinear points pass or fail as
        /// LineF.IsPointAtRight decides.
        /// </summary>
        public bool IsRightConvex()
        {
            LineF[] L = ~this.Lines;
            if (L.Length == 0)
                return false;
            for (int i = 0; i < L.Length - 1; i++)
            {
                if (!L[i].IsPointAtRight(L[i + 1].p2))
                    return false;
            }
            return L[L.Length - 1].IsPointAtRight(L[0].p2);
        }

        /// <summary>
        /// Same test as IsRightConvex with IsPointAtLeft.
        /// </summary>
        public bool IsLeftConvex()
        {
            LineF[] L = ~this.Lines;
            if (L.Length == 0)
                return false;
            for (int i = 0; i < L.Length - 1; i++)
            {
                if (!L[i].IsPointAtLeft(L[i + 1].p2))
                    return false;
            }
            return L[L.Length - 1].IsPointAtLeft(L[0].p2);
        }

        /// <summary>
        /// True when pt is right of every edge, and also true when there are no edges.
        /// </summary>
        public bool IsPointAtRight(PointF pt)
        {
            LineF[] L = ~this.Lines;
            for (int i = 0; i < L.Length; i++)
            {
                if (!L[i].IsPointAtRight(pt))
                    return false;
            }

            return true;
        }

        public bool IsPointAtLeft(PointF pt)
        {
            LineF[] L = ~this.Lines;
            for (int i = 0; i < L.Length; i++)
            {
                if (!L[i].IsPointAtLeft(pt))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Mean of the vertices, not the area centroid; PointF.Empty when there are none. For
        /// (0,0),(4,0),(4,2) it is (8/3, 2/3).
        /// </summary>
        public PointF PointsAverage { get {
          if(this.Points_.IsNullOrEmpty())
            return PointF.Empty;
          float S1 = 0;
          float S2 = 0;
          for (int i = 0; i < Points_.Length; i++)
          {
              S1 += this.Points_[i].X;
              S2 += this.Points_[i].Y;
          }
          return new PointF(S1 / Points_.Length, S2 / Points_.Length);
        }}

        /// <summary>
        /// Pairwise reduction: TopLeft keeps the smallest Y and, for equal Y, the smallest X, so
        /// top means smaller Y. For (0,0),(2,0),(2,2), TopLeft is (0,0) and TopRight (2,0).
        /// </summary>
        public PointF TopLeft    { get {return this.Points_.Accumulate((px1, px2) => px1.Y<px2.Y ? px1 : (px1.Y>px2.Y ? px2 : px1.X<px2.X ? px1 : px2)); }}    
        public PointF TopRight   { get {return this.Points_.Accumulate((px1, px2) => px1.Y<px2.Y ? px1 : (px1.Y>px2.Y ? px2 : px1.X<px2.X ? px2 : px1)); }}    
        public PointF BottomLeft { get {return this.Points_.Accumulate((px1, px2) => px1.Y>px2.Y ? px1 : (px1.Y<px2.Y ? px2 : px1.X<px2.X ? px1 : px2)); }}    
        public PointF BottomRight{ get {return this.Points_.Accumulate((px1, px2) => px1.Y>px2.Y ? px1 : (px1.Y<px2.Y ? px2 : px1.X<px2.X ? px2 : px1)); }}    

        /// <summary>
        /// X is compared first here: LeftTop has the smallest X, ties going to the smaller Y.
        /// </summary>
        public PointF LeftTop    { get {return this.Points_.Accumulate((px1, px2) => px1.X<px2.X ? px1 : (px1.X>px2.X ? px2 : px1.Y<px2.Y ? px1 : px2)); }}    
        public PointF LeftBottom { get {return this.Points_.Accumulate((px1, px2) => px1.X<px2.X ? px1 : (px1.X>px2.X ? px2 : px1.Y>px2.Y ? px1 : px2)); }}    
        public PointF RightTop   { get {return this.Points_.Accumulate((px1, px2) => px1.X>px2.X ? px1 : (px1.X<px2.X ? px2 : px1.Y<px2.Y ? px1 : px2)); }}    
        public PointF RightBottom{ get {return this.Points_.Accumulate((px1, px2) => px1.X>px2.X ? px1 : (px1.X<px2.X ? px2 : px1.Y>px2.Y ? px1 : px2)); }}    
            
        

        public PointF PointFromAlignment(PointAlignment Align)
        {
           switch(Align)
           {
             case PointAlignment.TopLeft:return this.TopLeft;
             case PointAlignment.TopRight:return this.TopRight;
             case PointAlignment.BottomLeft:return this.BottomLeft;
             case PointAlignment.BottomRight:return this.BottomRight;
             
             case PointAlignment.LeftTop:return this.LeftTop;
             case PointAlignment.LeftBottom:return this.LeftBottom;
             case PointAlignment.RightTop:return this.RightTop;
             case PointAlignment.RightBottom:return this.RightBottom;

             // Alignment values without a case give PointF.Empty.
             default: return PointF.Empty;
           }
        }

        /// <summary>
        /// The radius is clamped to between 0 and half the shortest side, so arcs at both ends of
        /// one side never reach past its middle; Radius 10 with shortest side 8 gives 4. A bounding
        /// box under 3 wide or high, or a clamped radius under 2, gives the plain outline instead.
        /// </summary>
        public GraphicsPath PathRoundPolygon(float Radius)
        {
            GraphicsPath Path = new GraphicsPath();
            RectangleF rc = this.Points.ToRectangleEnvelope();
            float Width = rc.Width;
            float Height = rc.Height;
            float RadiusLimited = System.Math.Max(0, System.Math.Min(SideLengthMin / 2, Radius));

            if ((Height < 3) || (Width < 3) || RadiusLimited < 2)
            {
                Path.AddLines(Points);
                Path.CloseFigure();
            }
            else
            {
                // One arc per corner, from the incoming edge flipped and the outgoing edge; the
                // call after the loop joins the last edge to the first.
                LineF[] Lines = ~this.Lines;
                for (int i = 0; i < Lines.Length - 1; i++)
                    Path.AddArcF(new ArcF(RadiusLimited, Lines[i].Flip(), Lines[i + 1]));

                Path.AddArcF(new ArcF(RadiusLimited, Lines[Lines.Length - 1].Flip(), Lines[0]));

                Path.CloseFigure();
            }

            return Path;
        }

        /// <summary>
        /// NaN is the not-computed mark for the float caches and null for the arrays; every setter
        /// relies on this call, so each cached member must be cleared here.
        /// </summary>
        private void ResetDependencies()
        {
            this.Lines_         = null;
            this.Triangles_ = null;

            this.LineLengthMin_       = float.NaN;
            this.LineLengthMax_       = float.NaN;
            this.Area_ = float.NaN;
        }

        /// <summary>
        /// Goes through the copy constructor, giving the same points and Closed but no
        /// ClosedChanged handlers.
        /// </summary>
        public object Clone()
        {
            return new PolygonF(this);
        }

        /// <summary>
        /// Compares vertex by vertex with the PointF CompareTo extension, then by count, so [a,b]
        /// sorts before [a,b,c]; Closed is ignored. Any non-PolygonF argument, null included,
        /// compares as -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (!(obj is PolygonF))
                return -1;

            PolygonF P2 = (PolygonF)obj;

            int n = System.Math.Min(this.Length, P2.Length);
            int Comp;
            for (int i = 0; i < n; i++) if ((Comp = this.Points_[i].CompareTo(P2.Points_[i])) != 0) return Comp;
            return this.Length.CompareTo(P2.Length);
        }
        /// <summary>
        /// Vertex strings are joined without separators inside square brackets; an empty polygon
        /// gives "[]".
        /// </summary>
        public override string ToString()
        {
            string S = "[";
            for (int i = 0; i < this.Points_.Length; i++)
            {
                S += this.Points_[i].ToString();
            }
            return S + "]";
        }
    }
}
