/*
 * Holds a frame in image pixel coordinates with a shape inscribed in it and, once a client control
 * is set, hooks that control's paint and mouse events to draw the frame scaled by StretchFactor
 * and to let the user move or resize it. A left mouse down hit-tests the frame in client
 * coordinates and stores the drag mode, the start mouse position and the start frame. Each mouse
 * move rebuilds the frame from those start values and assigns it through the Frame setter, and
 * mouse up ends the drag. The Frame setter applies a forced size, raises FrameChanged and repaints
 * the client. Frame, shape, region type, colour, opacity and width are serialized under numbered
 * keys.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A frame (region) on an image, in image pixel coordinates, with a shape inscribed in it
    /// (rectangle, square, ellipse or circle). Attached to a <see cref="ClientControl"/> it draws
    /// itself there and can be moved and resized with the mouse; the client shows the image
    /// stretched by <see cref="StretchFactor"/>.
    /// </summary>
    public class BitmapRegionSelector : IRecurSerializable, ICloneable
    {
        /// <summary>Shape inscribed in the frame.</summary>
        public enum Shapes
        {
            none,
            Rectangle,
            Square,
            Ellipse,
            Circle,
        }

        /// <summary>Role of the region.</summary>
        public enum RegionTypes
        {
            General,
            InclusionOnly,
            RegionOfExclusion,
            DoseRegion,
            Inner,
            Rectangle,
            AdjustableInteriorRectangle,
            NonEditableExteriorRectangle,
        }

        public BitmapRegionSelector()
        {
        }

        /// <summary>
        /// Fields are copied directly, so no change events fire and a forced size is not reapplied
        /// to the copied frame. The client control, event subscribers and drag state are not
        /// copied, so the copy is detached from any control.
        /// </summary>
        public BitmapRegionSelector(BitmapRegionSelector From)
        {
            Frame_ = From.Frame_;
            Shape_ = From.Shape_;
            RegionType = From.RegionType;
            FrameDraggingAllowed_ = From.FrameDraggingAllowed_;
            FrameColor = From.FrameColor;
            FrameColorSelectdShift = From.FrameColorSelectdShift;
            FrameOpacity = From.FrameOpacity;
            FrameWidth = From.FrameWidth;
            FrameSizeMin = From.FrameSizeMin;
            CursorControlInFrameOnly = From.CursorControlInFrameOnly;
            StretchFactor_ = From.StretchFactor_;
            FrameSizeForced_ = From.FrameSizeForced_;
            Hide_ = From.Hide_;
            Lock = From.Lock;
        }

        #region Data

        RectangleF Frame_ = RectangleF.Empty;
        /// <summary>The frame in image pixel coordinates; its size is <see cref="FrameSizeForced"/> when that is set.</summary>
        public RectangleF Frame
        {
            get { return Frame_; }
            set
            {
                // A forced size replaces the requested size but keeps the requested location: with
                // FrameSizeForced 10x10, setting (5, 5, 30, 20) stores (5, 5, 10, 10). The size is
                // forced before the equality test, so a request that differs only in size from a
                // frame already at the forced size changes nothing.
                if (!FrameSizeForced_.IsEmpty) value.Size = FrameSizeForced_;
                // Returning early here means mouse moves that leave the frame unchanged raise no
                // FrameChanged and cause no repaint.
                if (Frame_ == value) return;
                Frame_ = value;
                FrameChanged?.Invoke(this, EventArgs.Empty);
                ClientControl_?.Invalidate();
            }
        }
        public event EventHandler FrameChanged;

        /// <summary>The frame (image pixel coordinates).</summary>
        public RectangleF RectangleF { get { return Frame_; } }

        /// <summary>Centre of the frame (image pixel coordinates).</summary>
        public PointF Center { get { return new PointF(Frame_.X + 0.5f * Frame_.Width, Frame_.Y + 0.5f * Frame_.Height); } }

        SizeF FrameSizeForced_ = SizeF.Empty;
        /// <summary>A fixed size of the frame (image pixels); empty for a free size.</summary>
        public SizeF FrameSizeForced
        {
            get { return FrameSizeForced_; }
            // Passing the current frame back through the Frame setter resizes it at once to the
            // new forced size. Setting an empty size leaves the frame as it is and makes its size
            // free again.
            set { FrameSizeForced_ = value; if (!value.IsEmpty) Frame = Frame_; }
        }

        /// <summary>Size of the frame in whole pixels.</summary>
        public Size GetSize() { return new Size((int)Math.Round(Frame_.Width), (int)Math.Round(Frame_.Height)); }

        Shapes Shape_ = Shapes.Rectangle;
        public Shapes Shape
        {
            get { return Shape_; }
            set
            {
                // Same pattern as Frame: no event and no repaint when the shape is unchanged.
                if (Shape_ == value) return;
                Shape_ = value;
                ShapeChanged?.Invoke(this, EventArgs.Empty);
                ClientControl_?.Invalidate();
            }
        }
        public event EventHandler ShapeChanged;

        /// <summary>
        /// Within this class the region type is only copied and serialized. It plays no part in
        /// drawing or hit testing.
        /// </summary>
        public RegionTypes RegionType = RegionTypes.General;

        /// <summary>
        /// True if the point (image coordinates) lies in the shape inscribed in <paramref name="Frame"/>;
        /// rectangles include their left and top edge, not the right and bottom one.
        /// </summary>
        public bool InSelector(PointF pt, RectangleF Frame)
        {
            // Shapes.none and Shapes.Rectangle both take the default branch, so a frame without a
            // shape still hit-tests as its whole rectangle.
            switch (Shape_)
            {
                case Shapes.Ellipse:
                case Shapes.Circle:
                    {
                        // The point is normalised to the ellipse's half-axes and tested against
                        // the unit circle. For the frame (0, 0, 10, 4), the point (5, 2) gives dx
                        // = dy = 0 and lies inside. The point (10, 2) gives dx = 1 and lies
                        // exactly on the boundary, which counts as inside. The corner (0, 0) gives
                        // 1 + 1 = 2 and lies outside.
                        RectangleF r = Shape_ == Shapes.Circle ? Square(Frame) : Frame;
                        // A zero or negative extent would make the division below meaningless, so
                        // such a frame contains no point.
                        if (r.Width <= 0 || r.Height <= 0) return false;
                        double dx = (pt.X - (r.Left + 0.5 * r.Width)) / (0.5 * r.Width), dy = (pt.Y - (r.Top + 0.5 * r.Height)) / (0.5 * r.Height);
                        return dx * dx + dy * dy <= 1.0;
                    }
                case Shapes.Square:
                    // The square is centred in the frame, so a point near the ends of the frame's
                    // longer side can fail this test while passing the plain rectangle test.
                    return Square(Frame).Contains(pt);
                default:
                    return Frame.Contains(pt);
            }
        }

        /// <summary>True if the point (image coordinates) lies in the shape of this frame.</summary>
        public bool InSelector(PointF pt) { return InSelector(pt, Frame_); }

        /// <summary>True if the pixel (x, y), taken at its centre, lies in the shape inscribed in <paramref name="Frame"/>.</summary>
        public bool InSelector(float x, float y, RectangleF Frame) { return InSelector(new PointF(x + 0.5f, y + 0.5f), Frame); }

        /// <summary>The largest square centred in the rectangle.</summary>
        static RectangleF Square(RectangleF r)
        {
            // The side of the square is the shorter side of the rectangle, and the slack on the
            // longer side is split evenly. For (0, 0, 10, 4), d = 4 and the result is (3, 0, 4,
            // 4).
            float d = Math.Min(r.Width, r.Height);
            return new RectangleF(r.Left + 0.5f * (r.Width - d), r.Top + 0.5f * (r.Height - d), d, d);
        }

        #endregion

        #region Appearance

        public Color FrameColor = Color.Red;
        /// <summary>Brightness added to <see cref="FrameColor"/> while the frame can be dragged.</summary>
        public int FrameColorSelectdShift = 0;
        /// <summary>Opacity of the frame line, 0..1.</summary>
        public float FrameOpacity = 1f;
        /// <summary>Width of the frame line in client pixels.</summary>
        public float FrameWidth = 1f;
        /// <summary>Smallest size (image pixels) the frame can be dragged to.</summary>
        public Size FrameSizeMin = new Size(1, 1);

        /// <summary>Draws the shape inscribed in <paramref name="ClientRectangle"/> (client coordinates).</summary>
        public void DrawSelector(Graphics gr, RectangleF ClientRectangle)
        {
            // With no shape nothing is drawn at all, although hit testing still treats the frame
            // as a rectangle.
            if (Shape_ == Shapes.none || gr == null) return;
            // The brighter colour marks the frame as selected: it is used only while the frame is
            // draggable, the same state that IsSelected reports.
            Color c = FrameDraggingAllowed_ && FrameColorSelectdShift != 0 ? FrameColor.Lighten(FrameColorSelectdShift) : FrameColor;
            // Opacity scales the colour's own alpha, and the result is clamped to 0..255. With
            // alpha 255 and opacity 0.5, Math.Round(127.5) gives 128. Opacities above 1 are capped
            // at 255.
            c = Color.FromArgb(Math.Max(0, Math.Min(255, (int)Math.Round(FrameOpacity * c.A))), c);
            // The pen is created for each paint and disposed when the paint ends, so no GDI object
            // is kept between paints.
            using (var pen = new Pen(c, FrameWidth))
            {
                switch (Shape_)
                {
                    case Shapes.Ellipse: gr.DrawEllipse(pen, ClientRectangle); break;
                    case Shapes.Circle: gr.DrawEllipse(pen, Square(ClientRectangle)); break;
                    case Shapes.Square: { RectangleF s = Square(ClientRectangle); gr.DrawRectangle(pen, s.X, s.Y, s.Width, s.Height); } break;
                    default: gr.DrawRectangle(pen, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width, ClientRectangle.Height); break;
                }
            }
        }

        bool Hide_ = false;
        /// <summary>A hidden frame is not drawn.</summary>
        public bool Hide
        {
            get { return Hide_; }
            // Hiding only triggers a repaint. Mouse down, mouse click and cursor feedback each
            // check Hide_ themselves.
            set { if (Hide_ == value) return; Hide_ = value; ClientControl_?.Invalidate(); }
        }

        /// <summary>A locked frame cannot be moved or resized with the mouse.</summary>
        public bool Lock = false;

        /// <summary>Draws the frame on its client.</summary>
        public void DrawSelector(Graphics gr) { if (!Hide_) DrawSelector(gr, FrameClientControl); }

        #endregion

        #region Client control

        PointF StretchFactor_ = new PointF(1f, 1f);
        /// <summary>Client pixels per image pixel.</summary>
        public PointF StretchFactor
        {
            get { return StretchFactor_; }
            set
            {
                // The stretch factor is read on every paint and every mouse event, so changing it
                // rescales both drawing and dragging at once.
                if (StretchFactor_ == value) return;
                StretchFactor_ = value;
                ClientControl_?.Invalidate();
            }
        }

        /// <summary>The frame in client coordinates.</summary>
        public RectangleF FrameClientControl { get { return Frame_.Map(System.Drawing.PointF.Empty, StretchFactor_); } }

        /// <summary>The mouse cursor changes only inside the frame.</summary>
        public bool CursorControlInFrameOnly = false;

        Control ClientControl_ = null;
        /// <summary>The control the frame is shown and dragged on.</summary>
        public Control ClientControl
        {
            get { return ClientControl_; }
            set
            {
                // Returning when the control is unchanged keeps the handlers from being attached
                // twice, which would double every paint and every drag step.
                if (ClientControl_ == value) return;
                if (ClientControl_ != null)
                {
                    // Detaching from the old control stops it from drawing or dragging this frame,
                    // and the following Invalidate erases the frame from it.
                    ClientControl_.Paint -= ClientControl_Paint;
                    ClientControl_.MouseDown -= ClientControl_MouseDown;
                    ClientControl_.MouseMove -= ClientControl_MouseMove;
                    ClientControl_.MouseUp -= ClientControl_MouseUp;
                    ClientControl_.MouseClick -= ClientControl_MouseClick;
                    ClientControl_.Invalidate();
                }
                ClientControl_ = value;
                if (ClientControl_ != null)
                {
                    // Paint and mouse handlers are attached together, so the frame is drawn and
                    // editable on exactly one control at a time.
                    ClientControl_.Paint += ClientControl_Paint;
                    ClientControl_.MouseDown += ClientControl_MouseDown;
                    ClientControl_.MouseMove += ClientControl_MouseMove;
                    ClientControl_.MouseUp += ClientControl_MouseUp;
                    ClientControl_.MouseClick += ClientControl_MouseClick;
                    ClientControl_.Invalidate();
                }
            }
        }

        bool FrameDraggingAllowed_ = true;
        public bool FrameDraggingAllowed
        {
            get { return FrameDraggingAllowed_; }
            set
            {
                if (FrameDraggingAllowed_ == value) return;
                FrameDraggingAllowed_ = value;
                // Clearing the drag mode stops a drag in progress, so further mouse moves no
                // longer change the frame even if the button is still down.
                if (!value) Dragging_ = DragModes.None;
                FrameDraggingAllowedChanged?.Invoke(this, EventArgs.Empty);
                ClientControl_?.Invalidate();
            }
        }
        public event EventHandler FrameDraggingAllowedChanged;

        /// <summary>
        /// Only the right, bottom and bottom-right handles resize in both directions at once. The
        /// left and top edges each resize a single side, and there is no top-left, top-right or
        /// bottom-left corner handle.
        /// </summary>
        enum DragModes { None, Move, Left, Right, Top, Bottom, BottomRight }
        DragModes Dragging_ = DragModes.None;
        PointF DragStartMouse_;
        RectangleF DragStartFrame_;
        /// <summary>
        /// The tolerance is in client pixels, so the grab zone around an edge keeps its screen size
        /// whatever the stretch factor.
        /// </summary>
        const float EdgeTolerance = 4f;

        /// <summary>
        /// Points outside the frame grown by the tolerance are rejected first. The right and bottom
        /// edges are tested before the left and top ones, so a frame narrower than twice the
        /// tolerance resizes from its right edge. For the client frame (100, 100, 50, 30), the
        /// point (152, 131) gives BottomRight, (98, 110) gives Left and (120, 115) gives Move.
        /// </summary>
        DragModes HitTest(Point ptClient)
        {
            RectangleF r = FrameClientControl;
            bool inX = ptClient.X >= r.Left - EdgeTolerance && ptClient.X <= r.Right + EdgeTolerance;
            bool inY = ptClient.Y >= r.Top - EdgeTolerance && ptClient.Y <= r.Bottom + EdgeTolerance;
            if (!inX || !inY) return DragModes.None;
            bool right = Math.Abs(ptClient.X - r.Right) <= EdgeTolerance, bottom = Math.Abs(ptClient.Y - r.Bottom) <= EdgeTolerance;
            if (right && bottom) return DragModes.BottomRight;
            if (right) return DragModes.Right;
            if (bottom) return DragModes.Bottom;
            if (Math.Abs(ptClient.X - r.Left) <= EdgeTolerance) return DragModes.Left;
            if (Math.Abs(ptClient.Y - r.Top) <= EdgeTolerance) return DragModes.Top;
            // RectangleF.Contains excludes the right and bottom edges, but points near those edges
            // have already been returned as resize handles above.
            return r.Contains(ptClient) ? DragModes.Move : DragModes.None;
        }

        void ClientControl_Paint(object sender, PaintEventArgs e) { DrawSelector(e.Graphics); }

        /// <summary>Raised when the frame is clicked on its client.</summary>
        public event EventHandler Click;

        void ClientControl_MouseClick(object sender, MouseEventArgs e)
        {
            // The mouse arguments are passed as the event arguments. The whole client rectangle
            // counts as a click target, even for ellipse and circle shapes.
            if (!Hide_ && FrameClientControl.Contains(e.Location)) Click?.Invoke(this, e);
        }

        void ClientControl_MouseDown(object sender, MouseEventArgs e)
        {
            // A drag starts only for the left button on a visible, unlocked, draggable frame with
            // a shape.
            if (!FrameDraggingAllowed_ || Lock || Hide_ || e.Button != MouseButtons.Left || Shape_ == Shapes.none) return;
            Dragging_ = HitTest(e.Location);
            // With a forced size every edge or corner hit becomes a move, so the size can never be
            // changed by dragging.
            if (!FrameSizeForced_.IsEmpty && Dragging_ != DragModes.None) Dragging_ = DragModes.Move;
            // The start mouse position and start frame are stored so that each move step is
            // computed from them and not from the previous step, which keeps rounding errors from
            // adding up.
            DragStartMouse_ = e.Location;
            DragStartFrame_ = Frame_;
        }

        void ClientControl_MouseMove(object sender, MouseEventArgs e)
        {
            // While no drag is in progress, mouse moves only set the cursor to match the handle
            // under the mouse. Outside the frame the cursor is reset only when
            // CursorControlInFrameOnly is set; otherwise it is left for other code.
            if (Dragging_ == DragModes.None)
            {
                if (FrameDraggingAllowed_ && !Lock && !Hide_ && ClientControl_ != null)
                {
                    DragModes hit = HitTest(e.Location);
                    // Top and Bottom both map to SizeNS, and Left and Right both map to SizeWE.
                    if (hit != DragModes.None)
                        ClientControl_.Cursor = hit == DragModes.Move ? Cursors.SizeAll : hit == DragModes.BottomRight ? Cursors.SizeNWSE : hit == DragModes.Left || hit == DragModes.Right ? Cursors.SizeWE : Cursors.SizeNS;
                    else if (CursorControlInFrameOnly)
                        ClientControl_.Cursor = Cursors.Default;
                }
                return;
            }
            // Mouse offsets are in client pixels and are divided by the stretch factor to get
            // image pixels. With a stretch of 2, a move of 10 client pixels shifts the frame by 5
            // image pixels.
            float dx = (e.X - DragStartMouse_.X) / StretchFactor_.X, dy = (e.Y - DragStartMouse_.Y) / StretchFactor_.Y;
            RectangleF r = DragStartFrame_;
            // Resizes are clamped to FrameSizeMin. A move keeps the frame's size and is not
            // clamped to the image.
            float wMin = FrameSizeMin.Width, hMin = FrameSizeMin.Height;
            switch (Dragging_)
            {
                case DragModes.Move: r.X += dx; r.Y += dy; break;
                case DragModes.Right: r.Width = Math.Max(wMin, r.Width + dx); break;
                case DragModes.Bottom: r.Height = Math.Max(hMin, r.Height + dy); break;
                case DragModes.BottomRight: r.Width = Math.Max(wMin, r.Width + dx); r.Height = Math.Max(hMin, r.Height + dy); break;
                // Dragging the left edge keeps the right edge fixed. For the frame (10, 0, 20, 5)
                // with dx = 25 and wMin = 1, w = max(1, -5) = 1 and x = 30 - 1 = 29. The top edge
                // works the same way on y.
                case DragModes.Left: { float w = Math.Max(wMin, r.Width - dx); r.X = r.Right - w; r.Width = w; } break;
                case DragModes.Top: { float h = Math.Max(hMin, r.Height - dy); r.Y = r.Bottom - h; r.Height = h; } break;
            }
            // Assigning through the setter applies a forced size, raises FrameChanged and
            // repaints, but only when the frame has actually changed.
            Frame = r;
        }

        /// <summary>
        /// Releasing any mouse button ends the drag, even one that did not start it.
        /// </summary>
        void ClientControl_MouseUp(object sender, MouseEventArgs e) { Dragging_ = DragModes.None; }

        /// <summary>Adds the options of the frame (its shape and whether it can be dragged) to the menu.</summary>
        public void AddMenuItem_Options(ToolStripItemCollection Items)
        {
            var shape = new ToolStripMenuItem("Frame shape");
            foreach (Shapes s in Enum.GetValues(typeof(Shapes)))
            {
                // Shapes.none is left out of the menu, so the menu can switch between shapes but
                // cannot remove the shape.
                if (s == Shapes.none) continue;
                Shapes sx = s;
                // Each item's click handler sets its own shape through the Shape setter. The check
                // marks show the state when the menu is built and are not updated later.
                shape.DropDownItems.Add(new ToolStripMenuItem(sx.ToString(), sx.ToIcon().ToBitmap(IconSize.s16), (ss, ee) => Shape = sx) { Checked = Shape_ == sx });
            }
            Items.Add(shape);
            // Toggling dragging also toggles the selected look, because IsSelected and the
            // brighter frame colour both follow FrameDraggingAllowed.
            Items.Add(new ToolStripMenuItem("Frame movable", null, (ss, ee) => FrameDraggingAllowed = !FrameDraggingAllowed) { Checked = FrameDraggingAllowed_ });
        }

        #endregion

        #region IRecurSerializable, ICloneable

        /// <summary>
        /// Keys are the prefix plus "_1" to "_6", and enums are stored as int. Forced size, stretch
        /// factor, lock, hide, dragging and minimum size are not stored.
        /// </summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddRectangleF(prefix + 1.ToString(), Frame_);
            info.AddValue(prefix + 2.ToString(), (int)Shape_);
            info.AddValue(prefix + 3.ToString(), (int)RegionType);
            info.AddColor(prefix + 4.ToString(), FrameColor);
            info.AddValue(prefix + 5.ToString(), FrameOpacity);
            info.AddValue(prefix + 6.ToString(), FrameWidth);
        }

        /// <summary>
        /// Keys and types must match GetObjectData. Frame and Shape are set through their setters,
        /// so loading raises their change events and applies any forced size already set on this
        /// instance.
        /// </summary>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            Frame = info.GetRectangleF(prefix + 1.ToString());
            Shape = (Shapes)info.GetInt32(prefix + 2.ToString());
            RegionType = (RegionTypes)info.GetInt32(prefix + 3.ToString());
            FrameColor = info.GetColor(prefix + 4.ToString());
            FrameOpacity = info.GetSingle(prefix + 5.ToString());
            FrameWidth = info.GetSingle(prefix + 6.ToString());
        }

        /// <summary>
        /// Derived classes that override Clone need their own copy of any extra state, because this
        /// copy constructor only copies the fields declared here.
        /// </summary>
        public virtual object Clone() { return new BitmapRegionSelector(this); }

        #endregion

        /// <summary>
        /// The text combines the shape name with RectangleF's own string form of the frame.
        /// </summary>
        public override string ToString() { return Shape_.ToString() + " " + Frame_.ToString(); }
    }
}
