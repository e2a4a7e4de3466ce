using System;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A path (<see cref="PolygonF"/>, open, image pixel coordinates) on an image, for profiles and
    /// analyses along it, with a range of <see cref="PathRangeWidth"/> pixels around it. Attached to
    /// a <see cref="ClientControl"/> it draws itself there and its points can be dragged with the
    /// mouse; the client shows the image stretched by <see cref="StretchFactor"/>.
    /// </summary>
    public class BitmapPathSelector : IRecurSerializable, ICloneable
    {
        public enum Shapes
        {
            Line,
            LineHorizontal,
            LineVertical,
            LineFullHorizontal,
            LineFullVertical,
            MultiLine,
            Circular,
            Elliptical,
            PanCenter,
        }

        public enum PathTypes
        {
            General,
            Profile,
            AnalysisCircular,
            AnalysisLinear,
        }

        public enum PathDraggingModes
        {
            MovePoint,
            MoveEnvelope,
        }

        /// <summary>Where a location lies on the path.</summary>
        public struct HitTestInfo
        {
            /// <summary>Index of the segment (from point i to i+1) hit; -1 if none.</summary>
            public int LineIndex;
            /// <summary>Index of the path point hit; -1 if none.</summary>
            public int PointIndex;
        }

        /// <summary>Predefined path colours.</summary>
        public static readonly Color[] PathColorPreDef = new Color[] { Color.Red, Color.Blue, Color.Green, Color.Orange, Color.Magenta, Color.Cyan };

        public BitmapPathSelector()
        {
        }

        public BitmapPathSelector(BitmapPathSelector From)
        {
            Path_ = From.Path_ == null ? new PolygonF() : new PolygonF(From.Path_);
            Shape_ = From.Shape_;
            PathType = From.PathType;
            PathColor = From.PathColor;
            PathLineWidth = From.PathLineWidth;
            PathMarkerWidth = From.PathMarkerWidth;
            PathRangeWidth_ = From.PathRangeWidth_;
            ShowPathRange = From.ShowPathRange;
            PathDraggingAllowed = From.PathDraggingAllowed;
            CursorControlInPathEnvelopeOnly = From.CursorControlInPathEnvelopeOnly;
            Lock = From.Lock;
            Hide_ = From.Hide_;
            StretchFactor_ = From.StretchFactor_;
        }

        #region Data

        PolygonF Path_ = new PolygonF();
        /// <summary>The path (open polygon) in image pixel coordinates.</summary>
        public PolygonF Path
        {
            get { return Path_; }
            set
            {
                Path_ = value ?? new PolygonF();
                Path_.Closed = false;
                PathChanged?.Invoke(this, EventArgs.Empty);
                ClientControl_?.Invalidate();
            }
        }
        public event EventHandler PathChanged;

        Shapes Shape_ = Shapes.Line;
        public Shapes Shape
        {
            get { return Shape_; }
            set { Shape_ = value; ClientControl_?.Invalidate(); }
        }

        public PathTypes PathType = PathTypes.General;

        float PathRangeWidth_ = 1f;
        /// <summary>Width (image pixels) of the band around the path that belongs to it.</summary>
        public float PathRangeWidth
        {
            get { return PathRangeWidth_; }
            set { PathRangeWidth_ = Math.Max(0, value); ClientControl_?.Invalidate(); }
        }

        /// <summary>Index of the segment and of the point within <paramref name="dx"/>, <paramref name="dy"/> (image pixels) of the location.</summary>
        public HitTestInfo HitTest(PointF pt, float dx, float dy)
        {
            var hti = new HitTestInfo { LineIndex = -1, PointIndex = -1 };
            PointF[] p = Path_.Points;
            for (int i = 0; i < p.Length; i++)
                if (Math.Abs(p[i].X - pt.X) <= dx && Math.Abs(p[i].Y - pt.Y) <= dy) { hti.PointIndex = i; break; }
            for (int i = 0; i + 1 < p.Length; i++)
            {
                PointF n = NearestOnSegment(p[i], p[i + 1], pt);
                if (Math.Abs(n.X - pt.X) <= dx && Math.Abs(n.Y - pt.Y) <= dy) { hti.LineIndex = i; break; }
            }
            return hti;
        }

        /// <summary>The point of the segment nearest to pt.</summary>
        static PointF NearestOnSegment(PointF a, PointF b, PointF pt)
        {
            double vx = b.X - a.X, vy = b.Y - a.Y, l2 = vx * vx + vy * vy;
            double t = l2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((pt.X - a.X) * vx + (pt.Y - a.Y) * vy) / l2));
            return new PointF((float)(a.X + t * vx), (float)(a.Y + t * vy));
        }

        /// <summary>Distance (image pixels) of pt from the path; infinity for a path without points.</summary>
        public double DistanceToPath(PointF pt)
        {
            PointF[] p = Path_.Points;
            if (p.Length == 1) return Math.Sqrt((p[0].X - pt.X) * (p[0].X - pt.X) + (p[0].Y - pt.Y) * (p[0].Y - pt.Y));
            double d = double.PositiveInfinity;
            for (int i = 0; i + 1 < p.Length; i++)
            {
                PointF n = NearestOnSegment(p[i], p[i + 1], pt);
                d = Math.Min(d, Math.Sqrt((n.X - pt.X) * (n.X - pt.X) + (n.Y - pt.Y) * (n.Y - pt.Y)));
            }
            return d;
        }

        /// <summary>True if the client location lies within the band of <see cref="PathRangeWidth"/> around the path.</summary>
        public bool IsInsidePathRange(Point ptClient)
        {
            PointF pt = new PointF(ptClient.X / StretchFactor_.X, ptClient.Y / StretchFactor_.Y);
            return DistanceToPath(pt) <= Math.Max(0.5 * PathRangeWidth_, 0.5);
        }

        #endregion

        #region Appearance

        public Color PathColor = Color.Red;
        /// <summary>Width of the path line in client pixels.</summary>
        public float PathLineWidth = 1f;
        /// <summary>Size of the point markers in client pixels.</summary>
        public float PathMarkerWidth = 6f;
        /// <summary>Whether the band of <see cref="PathRangeWidth"/> is drawn.</summary>
        public bool ShowPathRange = false;

        bool Hide_ = false;
        public bool Hide
        {
            get { return Hide_; }
            set { if (Hide_ == value) return; Hide_ = value; ClientControl_?.Invalidate(); }
        }

        /// <summary>A locked path cannot be dragged.</summary>
        public bool Lock = false;

        /// <summary>Draws path, range band and point markers on the client.</summary>
        public void DrawSelector(Graphics gr)
        {
            if (gr == null || Hide_ || Path_.Length == 0) return;
            PointF[] p = Path_.Points.Convert(ptx => ptx.Map(System.Drawing.PointF.Empty, StretchFactor_));
            if (p.Length > 1)
            {
                if (ShowPathRange && PathRangeWidth_ > 1)
                    using (var penRange = new Pen(Color.FromArgb(64, PathColor), PathRangeWidth_ * StretchFactor_.X))
                        gr.DrawLines(penRange, p);
                using (var pen = new Pen(PathColor, PathLineWidth))
                    gr.DrawLines(pen, p);
            }
            if (PathDraggingAllowed && !Lock)
                using (var pen = new Pen(PathColor, 1f))
                    foreach (PointF ptx in p)
                        gr.DrawRectangle(pen, ptx.X - 0.5f * PathMarkerWidth, ptx.Y - 0.5f * PathMarkerWidth, PathMarkerWidth, PathMarkerWidth);
        }

        #endregion

        #region Client control

        PointF StretchFactor_ = new PointF(1f, 1f);
        /// <summary>Client pixels per image pixel.</summary>
        public PointF StretchFactor
        {
            get { return StretchFactor_; }
            set { if (StretchFactor_ == value) return; StretchFactor_ = value; ClientControl_?.Invalidate(); }
        }

        /// <summary>The mouse cursor changes only within the envelope of the path.</summary>
        public bool CursorControlInPathEnvelopeOnly = false;

        public bool PathDraggingAllowed = true;

        Control ClientControl_ = null;
        public Control ClientControl
        {
            get { return ClientControl_; }
            set
            {
                if (ClientControl_ == value) return;
                if (ClientControl_ != null)
                {
                    ClientControl_.Paint -= ClientControl_Paint;
                    ClientControl_.MouseDown -= ClientControl_MouseDown;
                    ClientControl_.MouseMove -= ClientControl_MouseMove;
                    ClientControl_.MouseUp -= ClientControl_MouseUp;
                    ClientControl_.Invalidate();
                }
                ClientControl_ = value;
                if (ClientControl_ != null)
                {
                    ClientControl_.Paint += ClientControl_Paint;
                    ClientControl_.MouseDown += ClientControl_MouseDown;
                    ClientControl_.MouseMove += ClientControl_MouseMove;
                    ClientControl_.MouseUp += ClientControl_MouseUp;
                    ClientControl_.Invalidate();
                }
            }
        }

        int DraggedPoint_ = -1;
        /// <summary>True while a point of the path is dragged with the mouse.</summary>
        public bool IsPathDragging { get { return DraggedPoint_ >= 0; } }

        void ClientControl_Paint(object sender, PaintEventArgs e) { DrawSelector(e.Graphics); }

        PointF ToImage(Point ptClient) { return new PointF(ptClient.X / StretchFactor_.X, ptClient.Y / StretchFactor_.Y); }

        void ClientControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (!PathDraggingAllowed || Lock || Hide_ || e.Button != MouseButtons.Left) return;
            float tol = 0.5f * PathMarkerWidth;
            DraggedPoint_ = HitTest(ToImage(e.Location), tol / StretchFactor_.X, tol / StretchFactor_.Y).PointIndex;
        }

        void ClientControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (DraggedPoint_ < 0)
            {
                if (ClientControl_ != null && PathDraggingAllowed && !Lock && !Hide_ && CursorControlInPathEnvelopeOnly)
                    ClientControl_.Cursor = IsInsidePathRange(e.Location) ? Cursors.Hand : Cursors.Default;
                return;
            }
            PointF[] p = (PointF[])Path_.Points.Clone();
            if (DraggedPoint_ >= p.Length) { DraggedPoint_ = -1; return; }
            p[DraggedPoint_] = ToImage(e.Location);
            Path = new PolygonF(false, p);
        }

        void ClientControl_MouseUp(object sender, MouseEventArgs e) { DraggedPoint_ = -1; }

        /// <summary>Menu items choosing the path shape.</summary>
        public ToolStripItem[] MenuItems_PathShape
        {
            get
            {
                return ((Shapes[])Enum.GetValues(typeof(Shapes))).Convert(sx =>
                    (ToolStripItem)new ToolStripMenuItem(sx.DisplayName(), sx.ToIcon().ToBitmap(IconSize.s16), (ss, ee) => Shape = sx) { Checked = Shape_ == sx });
            }
        }

        /// <summary>Menu items of the path options.</summary>
        public ToolStripItem[] MenuItems_Options
        {
            get
            {
                return new ToolStripItem[]
                {
                    new ToolStripMenuItem("Show path range", null, (ss, ee) => { ShowPathRange = !ShowPathRange; ClientControl_?.Invalidate(); }) { Checked = ShowPathRange },
                    new ToolStripMenuItem("Path movable", null, (ss, ee) => PathDraggingAllowed = !PathDraggingAllowed) { Checked = PathDraggingAllowed },
                };
            }
        }

        #endregion

        #region IRecurSerializable, ICloneable

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 1.ToString(), Path_.Points);
            info.AddValue(prefix + 2.ToString(), (int)Shape_);
            info.AddValue(prefix + 3.ToString(), (int)PathType);
            info.AddColor(prefix + 4.ToString(), PathColor);
            info.AddValue(prefix + 5.ToString(), PathLineWidth);
            info.AddValue(prefix + 6.ToString(), PathRangeWidth_);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            Path = new PolygonF(false, info.GetValue<PointF[]>(prefix + 1.ToString()) ?? new PointF[0]);
            Shape_ = (Shapes)info.GetInt32(prefix + 2.ToString());
            PathType = (PathTypes)info.GetInt32(prefix + 3.ToString());
            PathColor = info.GetColor(prefix + 4.ToString());
            PathLineWidth = info.GetSingle(prefix + 5.ToString());
            PathRangeWidth_ = info.GetSingle(prefix + 6.ToString());
        }

        /// <summary>The selector serialized into bytes.</summary>
        public byte[] SerializeToMem() { return RecurSerializable.SerializeToMem(this); }

        public virtual object Clone() { return new BitmapPathSelector(this); }

        #endregion

        public override string ToString() { return PathType.ToString() + " " + Shape_.ToString() + " (" + Path_.Length + " points)"; }
    }
}
