/*
 * Keeps one marked point on an image in image pixel coordinates, with an optional region polygon,
 * and lets a WinForms control show and edit it. Setting ClientControl subscribes to Paint and the
 * mouse events. Paint draws the region, envelope and pointer through DrawSelector, while
 * MouseDown, MouseMove and MouseUp drive a drag that writes the mouse location back into Point.
 * Every position crosses between image and client space through ToClient and FromClient, which use
 * either the stretch factor or a coordinate transition. The point type can dictate pointer style
 * and colours, and menu builders and recursive serialization complete the editing support.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A marked point on an image (image pixel coordinates) of a <see cref="PointType"/>, optionally with
    /// a region (<see cref="PolygonF"/>) around it. Attached to a <see cref="ClientControl"/> it draws
    /// its pointer there and can be dragged with the mouse; the client shows the image stretched by
    /// <see cref="StretchFactor"/>.
    /// </summary>
    public class BitmapPointSelector : IRecurSerializable, ICloneable
    {
        /// <summary>Meaning of a point.</summary>
        public enum PointTypes
        {
            /// <summary>
            /// The type a newly constructed selector starts with.
            /// </summary>
            Unspecified,
            AxisOrigin,
            FiducialGeneral,
            FiducialHorizontal,
            FiducialVertical,
            FiducialOrientation,
            FiducialTemplate,
            FiducialImage,
            IsoCenter,
            IsoCrossX,
            IsoCrossY,
            IsoCrossZ,
            None,
        }

        /// <summary>How the pointer is drawn.</summary>
        public enum PointerStyles
        {
            /// <summary>
            /// With this style the pointer is not drawn, because the rectangle overload of
            /// DrawSelector returns at once; a region can still be drawn.
            /// </summary>
            None,
            Cross,
            CrossCircle,
            DoubleCircle,
            SquareCross,
            MarkerCross,
            MarkerOnly,
            MarkerVertical,
            MarkerHorizontal,
            MarkerS,
            MarkerW,
            MarkerN,
            MarkerE,
            CircleVertical,
            CircleHorizontal,
            CircleDiagonalNE,
            CircleDiagonalNW,
        }

        /// <summary>Pointer style of each point type.</summary>
        public static readonly Dictionary<PointTypes, PointerStyles> PointerStyleFromPointType = new Dictionary<PointTypes, PointerStyles>
        {
            { PointTypes.Unspecified, PointerStyles.Cross },
            { PointTypes.AxisOrigin, PointerStyles.SquareCross },
            { PointTypes.FiducialGeneral, PointerStyles.CrossCircle },
            { PointTypes.FiducialHorizontal, PointerStyles.CircleHorizontal },
            { PointTypes.FiducialVertical, PointerStyles.CircleVertical },
            { PointTypes.FiducialOrientation, PointerStyles.MarkerCross },
            { PointTypes.FiducialTemplate, PointerStyles.MarkerOnly },
            { PointTypes.FiducialImage, PointerStyles.CrossCircle },
            { PointTypes.IsoCenter, PointerStyles.DoubleCircle },
            { PointTypes.IsoCrossX, PointerStyles.MarkerHorizontal },
            { PointTypes.IsoCrossY, PointerStyles.MarkerVertical },
            { PointTypes.IsoCrossZ, PointerStyles.CircleDiagonalNE },
            { PointTypes.None, PointerStyles.None },
        };

        /// <summary>Pointer colour of each point type.</summary>
        public static readonly Dictionary<PointTypes, Color> PointerColorFromPointType = new Dictionary<PointTypes, Color>
        {
            { PointTypes.Unspecified, Color.Red },
            { PointTypes.AxisOrigin, Color.Blue },
            { PointTypes.FiducialGeneral, Color.Red },
            { PointTypes.FiducialHorizontal, Color.OrangeRed },
            { PointTypes.FiducialVertical, Color.DarkOrange },
            { PointTypes.FiducialOrientation, Color.Magenta },
            { PointTypes.FiducialTemplate, Color.Green },
            { PointTypes.FiducialImage, Color.Cyan },
            { PointTypes.IsoCenter, Color.Yellow },
            { PointTypes.IsoCrossX, Color.Red },
            { PointTypes.IsoCrossY, Color.Green },
            { PointTypes.IsoCrossZ, Color.Blue },
            { PointTypes.None, Color.Gray },
        };

        /// <summary>Region colour of each point type.</summary>
        public static readonly Dictionary<PointTypes, Color> RegionColorFromPointType = new Dictionary<PointTypes, Color>
        {
            { PointTypes.Unspecified, Color.Red },
            { PointTypes.AxisOrigin, Color.Blue },
            { PointTypes.FiducialGeneral, Color.Red },
            { PointTypes.FiducialHorizontal, Color.OrangeRed },
            { PointTypes.FiducialVertical, Color.DarkOrange },
            { PointTypes.FiducialOrientation, Color.Magenta },
            { PointTypes.FiducialTemplate, Color.LimeGreen },
            { PointTypes.FiducialImage, Color.Cyan },
            { PointTypes.IsoCenter, Color.Yellow },
            { PointTypes.IsoCrossX, Color.Red },
            { PointTypes.IsoCrossY, Color.Green },
            { PointTypes.IsoCrossZ, Color.Blue },
            { PointTypes.None, Color.Gray },
        };

        /// <summary>
        /// Starts at the image origin with an Unspecified type, a red cross pointer, no region and
        /// no client control.
        /// </summary>
        public BitmapPointSelector()
        {
        }

        /// <summary>
        /// Copies point, type, region, appearance, hiding, locking and stretch factor. The client
        /// control, its subscriptions, the coordinate transition, the two ClientControl flags and
        /// event handlers are not taken, so a copy stays detached until a control is assigned.
        /// </summary>
        public BitmapPointSelector(BitmapPointSelector From)
        {
            Point_ = From.Point_;
            PointType_ = From.PointType_;
            // A null region stays null; otherwise a new polygon is built from the source's, so the
            // two selectors do not hold the same PolygonF object.
            Region_ = From.Region_ == null ? null : new PolygonF(From.Region_);
            // This also brings along the dragging permission and the cursor option, because
            // CopyAppearance sets those too.
            CopyAppearance(From);
            Hide_ = From.Hide_;
            Lock = From.Lock;
            StretchFactor_ = From.StretchFactor_;
        }

        #region Data

        PointF Point_ = System.Drawing.PointF.Empty;
        /// <summary>The point in image pixel coordinates.</summary>
        public PointF Point
        {
            get { return Point_; }
            set
            {
                // Assigning an equal point raises no PointChanged and causes no repaint, so
                // handlers that set Point themselves do not loop on an unchanged value.
                if (Point_ == value) return;
                Point_ = value;
                // Listeners see the new value before the client is asked to repaint.
                PointChanged?.Invoke(this, EventArgs.Empty);
                ClientControl_?.Invalidate();
            }
        }
        public event EventHandler PointChanged;

        PointTypes PointType_ = PointTypes.Unspecified;
        /// <summary>The meaning of the point; a type with fixed appearance sets pointer style and colours.</summary>
        public PointTypes PointType
        {
            get { return PointType_; }
            set
            {
                // The type is stored first. Only a type with fixed appearance overwrites pointer
                // style, pointer colour and region colour; otherwise the appearance set by hand is
                // kept.
                PointType_ = value;
                if (value.HasFixedAppearance())
                {
                    PointerStyle = value.ToPointerStyle();
                    PointerColor = value.ToPointerColor();
                    RegionColor = value.ToRegionColor();
                }
                // Repaints even when the type is unchanged, unlike the Point and Hide setters.
                ClientControl_?.Invalidate();
            }
        }

        PolygonF Region_ = null;
        /// <summary>Region around the point (image coordinates); null if it has none.</summary>
        public PolygonF Region
        {
            get { return Region_; }
            set { Region_ = value; ClientControl_?.Invalidate(); }
        }

        /// <summary>The smallest rectangle holding the region; empty without a region.</summary>
        public RectangleF RegionEnvelope { get { return Region_ == null ? RectangleF.Empty : Region_.ToOuterRectangleF(); } }

        #endregion

        #region Appearance

        public PointerStyles PointerStyle = PointerStyles.Cross;
        public Color PointerColor = Color.Red;
        public Color RegionColor = Color.Red;
        /// <summary>Opacity of pointer and region, 0..1.</summary>
        public float PointOpacity = 1f;
        /// <summary>Size of the pointer in client pixels.</summary>
        public float PointerMarkerWidth = 15f;
        public bool PointerVisible = true;
        public bool RegionVisible = true;
        public bool EnvelopeVisible = false;
        /// <summary>Whether the region envelope may be changed with the mouse.</summary>
        public bool RegionEnvelopeChangeable = false;

        bool Hide_ = false;
        /// <summary>A hidden point is not drawn.</summary>
        public bool Hide
        {
            get { return Hide_; }
            set { if (Hide_ == value) return; Hide_ = value; ClientControl_?.Invalidate(); }
        }

        /// <summary>A locked point cannot be dragged.</summary>
        public bool Lock = false;

        /// <summary>Takes pointer style, colours, opacity, size and visibility from another selector.</summary>
        public void CopyAppearance(BitmapPointSelector From)
        {
            if (From == null) return;
            PointerStyle = From.PointerStyle;
            PointerColor = From.PointerColor;
            RegionColor = From.RegionColor;
            PointOpacity = From.PointOpacity;
            PointerMarkerWidth = From.PointerMarkerWidth;
            PointerVisible = From.PointerVisible;
            RegionVisible = From.RegionVisible;
            EnvelopeVisible = From.EnvelopeVisible;
            RegionEnvelopeChangeable = From.RegionEnvelopeChangeable;
            PointDraggingAllowed_ = From.PointDraggingAllowed_;
            CursorControlInFrameOnly = From.CursorControlInFrameOnly;
        }

        /// <summary>
        /// Scales the colour's own alpha by PointOpacity and clamps the result to 0..255. With
        /// opacity 0.5, an opaque colour (alpha 255) gives 127.5, which rounds to 128; an opacity
        /// of 2 would clamp to 255.
        /// </summary>
        Color WithOpacity(Color c) { return Color.FromArgb(Math.Max(0, Math.Min(255, (int)Math.Round(PointOpacity * c.A))), c); }

        /// <summary>Draws the pointer into <paramref name="ClientRectangle"/> (client coordinates, centred on the point).</summary>
        public void DrawSelector(Graphics gr, RectangleF ClientRectangle)
        {
            // Nothing is drawn for an invisible pointer or the style None. The rectangle is used
            // as given, so its size sets the pointer size.
            if (gr == null || !PointerVisible || PointerStyle == PointerStyles.None) return;
            RectangleF r = ClientRectangle;
            // Centre and half sizes of the rectangle. For a 15-pixel marker, hw and hh are 7.5, so
            // the 0.3 arrow offsets below come to 2.25 pixels.
            float cx = r.Left + 0.5f * r.Width, cy = r.Top + 0.5f * r.Height, hw = 0.5f * r.Width, hh = 0.5f * r.Height;
            // One 1-pixel pen, faded by PointOpacity, serves every style and is disposed after the
            // switch.
            using (var pen = new Pen(WithOpacity(PointerColor), 1f))
            {
                switch (PointerStyle)
                {
                    case PointerStyles.Cross:
                        gr.DrawLine(pen, r.Left, cy, r.Right, cy); gr.DrawLine(pen, cx, r.Top, cx, r.Bottom); break;
                    case PointerStyles.CrossCircle:
                        // The circle is inset by 20 % on each side, so it spans the middle 60 % of
                        // the rectangle.
                        gr.DrawLine(pen, r.Left, cy, r.Right, cy); gr.DrawLine(pen, cx, r.Top, cx, r.Bottom); gr.DrawEllipse(pen, r.Left + 0.2f * r.Width, r.Top + 0.2f * r.Height, 0.6f * r.Width, 0.6f * r.Height); break;
                    case PointerStyles.DoubleCircle:
                        // The outer circle fills the rectangle; the inner one is inset by a
                        // quarter on each side, so it is half the size.
                        gr.DrawEllipse(pen, r); gr.DrawEllipse(pen, r.Left + 0.25f * r.Width, r.Top + 0.25f * r.Height, 0.5f * r.Width, 0.5f * r.Height); break;
                    case PointerStyles.SquareCross:
                        gr.DrawRectangle(pen, r.Left, r.Top, r.Width, r.Height); gr.DrawLine(pen, r.Left, cy, r.Right, cy); gr.DrawLine(pen, cx, r.Top, cx, r.Bottom); break;
                    case PointerStyles.MarkerCross:
                        gr.DrawLine(pen, r.Left, r.Top, r.Right, r.Bottom); gr.DrawLine(pen, r.Left, r.Bottom, r.Right, r.Top); break;
                    case PointerStyles.MarkerOnly:
                        // Drawn as a 2-pixel circle at the centre, whatever the rectangle size.
                        gr.DrawEllipse(pen, cx - 1, cy - 1, 2, 2); break;
                    case PointerStyles.MarkerVertical:
                        gr.DrawLine(pen, cx, r.Top, cx, r.Bottom); break;
                    case PointerStyles.MarkerHorizontal:
                        gr.DrawLine(pen, r.Left, cy, r.Right, cy); break;
                    // Each arrow style draws a stem from the centre to one edge, plus two short
                    // strokes meeting at that tip. Each stroke starts 30 % of the half size back
                    // from the tip and 30 % to the side.
                    case PointerStyles.MarkerN:
                        gr.DrawLine(pen, cx, cy, cx, r.Top); gr.DrawLine(pen, cx - 0.3f * hw, r.Top + 0.3f * hh, cx, r.Top); gr.DrawLine(pen, cx + 0.3f * hw, r.Top + 0.3f * hh, cx, r.Top); break;
                    case PointerStyles.MarkerS:
                        gr.DrawLine(pen, cx, cy, cx, r.Bottom); gr.DrawLine(pen, cx - 0.3f * hw, r.Bottom - 0.3f * hh, cx, r.Bottom); gr.DrawLine(pen, cx + 0.3f * hw, r.Bottom - 0.3f * hh, cx, r.Bottom); break;
                    case PointerStyles.MarkerE:
                        gr.DrawLine(pen, cx, cy, r.Right, cy); gr.DrawLine(pen, r.Right - 0.3f * hw, cy - 0.3f * hh, r.Right, cy); gr.DrawLine(pen, r.Right - 0.3f * hw, cy + 0.3f * hh, r.Right, cy); break;
                    case PointerStyles.MarkerW:
                        gr.DrawLine(pen, cx, cy, r.Left, cy); gr.DrawLine(pen, r.Left + 0.3f * hw, cy - 0.3f * hh, r.Left, cy); gr.DrawLine(pen, r.Left + 0.3f * hw, cy + 0.3f * hh, r.Left, cy); break;
                    case PointerStyles.CircleVertical:
                        gr.DrawEllipse(pen, r); gr.DrawLine(pen, cx, r.Top, cx, r.Bottom); break;
                    case PointerStyles.CircleHorizontal:
                        gr.DrawEllipse(pen, r); gr.DrawLine(pen, r.Left, cy, r.Right, cy); break;
                    case PointerStyles.CircleDiagonalNE:
                        // Client y grows downward, so this line runs from lower left to upper
                        // right. At 0.7 of the half sizes its ends lie just inside the ellipse,
                        // since 0.7² + 0.7² = 0.98 < 1.
                        gr.DrawEllipse(pen, r); gr.DrawLine(pen, cx - 0.7f * hw, cy + 0.7f * hh, cx + 0.7f * hw, cy - 0.7f * hh); break;
                    case PointerStyles.CircleDiagonalNW:
                        gr.DrawEllipse(pen, r); gr.DrawLine(pen, cx - 0.7f * hw, cy - 0.7f * hh, cx + 0.7f * hw, cy + 0.7f * hh); break;
                }
            }
        }

        /// <summary>Draws region, envelope and pointer on the client.</summary>
        public void DrawSelector(Graphics gr)
        {
            // A hidden selector draws neither region nor pointer.
            if (gr == null || Hide_) return;
            // A region is drawn only if it has at least two points and either the region or its
            // envelope is to be shown.
            if (Region_ != null && Region_.Length > 1 && (RegionVisible || EnvelopeVisible))
            {
                using (var pen = new Pen(WithOpacity(RegionColor), 1f))
                {
                    // Region points go through ToClient, so the region follows the same mapping as
                    // the pointer.
                    PointF[] pts = Region_.Points.Convert(ptx => ToClient(ptx));
                    if (RegionVisible) gr.DrawPolygon(pen, pts);
                    if (EnvelopeVisible)
                    {
                        // The envelope is taken from the client points. Under a coordinate
                        // transition it is therefore the box around the transformed region, not a
                        // transformed box.
                        RectangleF e = pts.ToRectangleEnvelope();
                        gr.DrawRectangle(pen, e.X, e.Y, e.Width, e.Height);
                    }
                }
            }
            PointF c = ToClient(Point_);
            // The pointer rectangle is PointerMarkerWidth client pixels square and does not scale
            // with StretchFactor.
            DrawSelector(gr, c.ToRectangle(new SizeF(PointerMarkerWidth, PointerMarkerWidth), System.Drawing.ContentAlignment.MiddleCenter));
        }

        #endregion

        #region Client control

        PointF StretchFactor_ = new PointF(1f, 1f);
        /// <summary>Client pixels per image pixel.</summary>
        public PointF StretchFactor
        {
            get { return StretchFactor_; }
            // An equal value is neither stored again nor repainted.
            set { if (StretchFactor_ == value) return; StretchFactor_ = value; ClientControl_?.Invalidate(); }
        }

        /// <summary>The stretch factor follows that of the client when it has one.</summary>
        public bool ClientControlLinkToStretchFactor = false;

        /// <summary>Client positions go through <see cref="CoordinateTransition"/> instead of the stretch factor.</summary>
        public bool ClientControlWithCoordinateTransition = false;

        /// <summary>Transition between image (ImagePointFrom) and client (ImagePointTo) positions.</summary>
        public ICoordinateTransitionF CoordinateTransition { get; set; }

        /// <summary>
        /// Falls back to the stretch factor when the flag is set but no transition is assigned.
        /// </summary>
        bool UseTransition { get { return ClientControlWithCoordinateTransition && CoordinateTransition != null; } }

        PointF ToClient(PointF ptImage) { return UseTransition ? CoordinateTransition.ImagePointTo(ptImage) : ptImage.Map(System.Drawing.PointF.Empty, StretchFactor_); }

        /// <summary>
        /// The inverse of ToClient without a transition: with a stretch factor of 2 in both axes,
        /// client (40, 30) gives image (20, 15).
        /// </summary>
        PointF FromClient(PointF ptClient) { return UseTransition ? CoordinateTransition.ImagePointFrom(ptClient) : new PointF(ptClient.X / StretchFactor_.X, ptClient.Y / StretchFactor_.Y); }

        /// <summary>The mouse cursor changes only near the point.</summary>
        public bool CursorControlInFrameOnly = false;

        Control ClientControl_ = null;
        public Control ClientControl
        {
            get { return ClientControl_; }
            set
            {
                // Reassigning the same control returns early, which keeps each handler subscribed
                // only once.
                if (ClientControl_ == value) return;
                if (ClientControl_ != null)
                {
                    ClientControl_.Paint -= ClientControl_Paint;
                    ClientControl_.MouseDown -= ClientControl_MouseDown;
                    ClientControl_.MouseMove -= ClientControl_MouseMove;
                    ClientControl_.MouseUp -= ClientControl_MouseUp;
                    // The old control is repainted so the pointer drawn on it disappears.
                    ClientControl_.Invalidate();
                }
                ClientControl_ = value;
                if (ClientControl_ != null)
                {
                    ClientControl_.Paint += ClientControl_Paint;
                    ClientControl_.MouseDown += ClientControl_MouseDown;
                    ClientControl_.MouseMove += ClientControl_MouseMove;
                    ClientControl_.MouseUp += ClientControl_MouseUp;
                    // The new control is repainted at once to show the pointer.
                    ClientControl_.Invalidate();
                }
            }
        }

        bool PointDraggingAllowed_ = true;
        public bool PointDraggingAllowed
        {
            get { return PointDraggingAllowed_; }
            // Turning dragging off ends a drag in progress, raising IsPointDraggingChanged if one
            // was running.
            set { PointDraggingAllowed_ = value; if (!value) IsPointDragging = false; }
        }

        bool IsPointDragging_ = false;
        /// <summary>True while the point is dragged with the mouse.</summary>
        public bool IsPointDragging
        {
            get { return IsPointDragging_; }
            // The event fires only on a real change, so MouseUp without a drag stays silent.
            private set { if (IsPointDragging_ == value) return; IsPointDragging_ = value; IsPointDraggingChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler IsPointDraggingChanged;

        /// <summary>Whether a client location lies on the pointer.</summary>
        public struct HitTestInfo
        {
            /// <summary>True if the location lies within the pointer (its marker width, or the given distances).</summary>
            public bool InFrame;
        }

        /// <summary>Hit test of a client location against the pointer (half its marker width in each direction).</summary>
        public HitTestInfo HitTest(Point ptClient) { return HitTest(ptClient, (int)Math.Ceiling(0.5f * PointerMarkerWidth), (int)Math.Ceiling(0.5f * PointerMarkerWidth)); }

        /// <summary>Hit test of a client location against the pointer, within <paramref name="dx"/>, <paramref name="dy"/> client pixels.</summary>
        public HitTestInfo HitTest(Point ptClient, int dx, int dy)
        {
            // The test runs in client coordinates, so the tolerance is in screen pixels whatever
            // the zoom; a hidden point never reports a hit.
            PointF c = ToClient(Point_);
            return new HitTestInfo { InFrame = !Hide_ && Math.Abs(ptClient.X - c.X) <= dx && Math.Abs(ptClient.Y - c.Y) <= dy };
        }

        /// <summary>
        /// Uses the default tolerance of half the marker width rounded up, which is 8 pixels for a
        /// 15-pixel marker.
        /// </summary>
        bool NearPoint(Point ptClient) { return HitTest(ptClient).InFrame; }

        void ClientControl_Paint(object sender, PaintEventArgs e) { DrawSelector(e.Graphics); }

        void ClientControl_MouseDown(object sender, MouseEventArgs e)
        {
            // A drag starts only on the left button, near the pointer, when dragging is allowed
            // and the point is neither locked nor hidden.
            if (PointDraggingAllowed_ && !Lock && !Hide_ && e.Button == MouseButtons.Left && NearPoint(e.Location)) IsPointDragging = true;
        }

        void ClientControl_MouseMove(object sender, MouseEventArgs e)
        {
            // While dragging, each move sets Point from the mouse location, which raises
            // PointChanged and repaints through the setter.
            if (IsPointDragging_)
                Point = FromClient(e.Location);
            else if (ClientControl_ != null && PointDraggingAllowed_ && !Lock && !Hide_)
            {
                // Near the point the hand cursor is shown. Away from it, the cursor is reset to
                // the default only with CursorControlInFrameOnly; otherwise the control keeps its
                // cursor.
                if (NearPoint(e.Location)) ClientControl_.Cursor = Cursors.Hand;
                else if (CursorControlInFrameOnly) ClientControl_.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Releasing any mouse button ends the drag.
        /// </summary>
        void ClientControl_MouseUp(object sender, MouseEventArgs e) { IsPointDragging = false; }

        /// <summary>Adds the options of the point (pointer style, visibility, dragging) to the menu.</summary>
        public void AddMenuItem_Options(ToolStripItemCollection Items) { AddMenuItem_Options(Items, true, true, null); }

        /// <summary>
        /// Adds the options of the point to the menu: pointer style and visibility with
        /// <paramref name="WithAppearance"/>, dragging with <paramref name="WithDragging"/>;
        /// <paramref name="OnChange"/> follows every change made through them.
        /// </summary>
        public void AddMenuItem_Options(ToolStripItemCollection Items, bool WithAppearance, bool WithDragging, Action OnChange)
        {
            int n = Items.Count;
            // The items are built on a throwaway ToolStrip and taken off it again, so they can be
            // filtered before they go into the caller's collection.
            var tmp = new ToolStrip();
            AddMenuItem_OptionsAll(tmp.Items);
            ToolStripItem[] all = tmp.Items.RemoveAll();
            for (int i = 0; i < all.Length; i++)
            {
                // The last item is treated as the dragging entry, so AddMenuItem_OptionsAll must
                // keep "Point movable" at the end. An item added after it would be filtered as the
                // dragging option instead.
                bool dragging = i == all.Length - 1;
                if (dragging ? !WithDragging : !WithAppearance) continue;
                // OnChange is added after each item's own click handler, so it runs after the
                // property has changed.
                if (OnChange != null) all[i].Click += (ss, ee) => OnChange();
                // The drop-down entries, such as the pointer styles, get OnChange as well, because
                // the style is set by clicking them rather than their parent.
                if (all[i] is ToolStripMenuItem tsmi && OnChange != null)
                    foreach (ToolStripItem sub in tsmi.DropDownItems) sub.Click += (ss, ee) => OnChange();
                Items.Add(all[i]);
            }
        }

        void AddMenuItem_OptionsAll(ToolStripItemCollection Items)
        {
            var style = new ToolStripMenuItem("Pointer style");
            foreach (PointerStyles s in Enum.GetValues(typeof(PointerStyles)))
            {
                PointerStyles sx = s;
                // Each entry sets its style and repaints. The entry for the current style is
                // checked, and all entries are disabled while the point type has fixed appearance.
                style.DropDownItems.Add(new ToolStripMenuItem(sx.DisplayName(), sx.ToIcon().ToBitmap(IconSize.s16), (ss, ee) => { PointerStyle = sx; ClientControl_?.Invalidate(); }) { Checked = PointerStyle == sx, Enabled = !PointType_.HasFixedAppearance() });
            }
            Items.Add(style);
            Items.Add(new ToolStripMenuItem("Show pointer", null, (ss, ee) => { PointerVisible = !PointerVisible; ClientControl_?.Invalidate(); }) { Checked = PointerVisible });
            // This goes through the PointDraggingAllowed setter, so switching dragging off also
            // ends a running drag.
            Items.Add(new ToolStripMenuItem("Point movable", null, (ss, ee) => PointDraggingAllowed = !PointDraggingAllowed) { Checked = PointDraggingAllowed_ });
        }

        #endregion

        #region IRecurSerializable, ICloneable

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are the prefix, an underscore and a number; prefix "Pt" gives "Pt_1" to "Pt_6".
            // SetObjectData must read each value under the same number.
            prefix += "_";
            info.AddPointF(prefix + 1.ToString(), Point_);
            info.AddValue(prefix + 2.ToString(), (int)PointType_);
            // A null region is written as an empty array, so the key is always present.
            info.AddValue(prefix + 3.ToString(), Region_ == null ? new PointF[0] : Region_.Points);
            info.AddValue(prefix + 4.ToString(), (int)PointerStyle);
            info.AddColor(prefix + 5.ToString(), PointerColor);
            info.AddValue(prefix + 6.ToString(), PointOpacity);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // Fields are written directly. Loading therefore raises no PointChanged, does not
            // repaint and does not apply the type's fixed appearance; the stored style and colour
            // are used instead.
            Point_ = info.GetPointF(prefix + 1.ToString());
            PointType_ = (PointTypes)info.GetInt32(prefix + 2.ToString());
            PointF[] region = info.GetValue<PointF[]>(prefix + 3.ToString());
            // An empty stored array gives back a null region, matching how GetObjectData writes a
            // missing one.
            Region_ = region.LengthSafe() > 0 ? new PolygonF(region) : null;
            // Values that are not stored, such as region colour, marker width and visibility, keep
            // whatever the selector held before loading.
            PointerStyle = (PointerStyles)info.GetInt32(prefix + 4.ToString());
            PointerColor = info.GetColor(prefix + 5.ToString());
            PointOpacity = info.GetSingle(prefix + 6.ToString());
        }

        /// <summary>
        /// The clone is built through the copy constructor, so it is not attached to any client
        /// control.
        /// </summary>
        public virtual object Clone() { return new BitmapPointSelector(this); }

        #endregion

        public override string ToString() { return PointType_.ToString() + " " + Point_.ToString(); }
    }
}
