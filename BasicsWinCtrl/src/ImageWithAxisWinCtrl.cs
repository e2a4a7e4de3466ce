/*
 * Places the image control in the lower right of this control, with a top ruler panel 22 pixels
 * high and a left ruler panel 44 pixels wide, and keeps that layout on resize, on load and when
 * the rulers are toggled. Ruler ticks are computed from the image size, the stretch factor and the
 * scroll position of the image's client control; the rulers are repainted whenever any of these
 * changes. A red centre cross can be painted over the image. One context menu, shared by all inner
 * controls, offers axis unit, copy and display options unless outside handlers fill it. The axis
 * unit, ruler, cross and stretch settings are saved and restored under prefixed keys.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// An <see cref="ImageWinCtrl"/> with rulers above and left of it, labelled in pixels,
    /// lengths or relative to the image size (<see cref="AxisUnitMode"/>), and a centre cross
    /// drawn over the image.
    /// </summary>
    public class ImageWithAxisWinCtrl : BaseControl, IRecurSerializable, IImageHitTest, IGraphicsContentControl, IAxisUnitMode
    {
        private const int ClassVersion = 0;
        private const int AxisHeight = 22, AxisWidth = 44, TickSpacingMin = 50;

        private ImageWinCtrl iw_Image;
        private Panel pn_AxisX, pn_AxisY;

        /// <summary>
        /// The panels and the image are added to this control, and the three change subscriptions
        /// keep the rulers in step with zoom, image replacement and scrolling (the client control
        /// moves inside the image control when scrolled).
        /// </summary>
        public ImageWithAxisWinCtrl()
        {
            iw_Image = new ImageWinCtrl();
            pn_AxisX = new Panel { Height = AxisHeight };
            pn_AxisY = new Panel { Width = AxisWidth };
            Controls_Add(pn_AxisX);
            Controls_Add(pn_AxisY);
            Controls_Add(iw_Image);
            pn_AxisX.Paint += pn_AxisX_Paint;
            pn_AxisY.Paint += pn_AxisY_Paint;
            iw_Image.ClientControl.Paint += ClientControl_Paint;
            iw_Image.StretchFactorChanged += (ss, ee) => InvalidateAxes();
            iw_Image.ImageChanged += (ss, ee) => InvalidateAxes();
            iw_Image.ClientControl.LocationChanged += (ss, ee) => InvalidateAxes();
            // The same menu is given to this control, the image control and its client control, so
            // a right click anywhere opens one menu built by this_ContextMenuStrip_Opening.
            ContextMenuStrip = ContextMenuStripNew(this_ContextMenuStrip_Opening);
            iw_Image.ContextMenuStrip = ContextMenuStrip;
            iw_Image.ClientControl.ContextMenuStrip = ContextMenuStrip;
            SizeChanged += UpdateControl;
            Load += UpdateControl;
        }

        #region Layout and axes

        /// <summary>
        /// Changing it reruns the layout, so the image grows into the freed ruler space.
        /// </summary>
        private bool ShowAxis_ = true;
        /// <summary>
        /// Shows the rulers.
        /// </summary>
        public bool ShowAxis
        {
            get { return ShowAxis_; }
            set { if (ShowAxis_ == value) return; ShowAxis_ = value; UpdateControl(this, EventArgs.Empty); }
        }

        /// <summary>
        /// Ruler sizes drop to 0 when hidden; Math.Max keeps widths and heights non-negative when
        /// the control is smaller than the rulers. The top-left corner of 44 by 22 pixels stays
        /// empty.
        /// </summary>
        private void UpdateControl(object sender, EventArgs e)
        {
            Rectangle rc = ClientRectangle;
            int ax = ShowAxis ? AxisWidth : 0, ay = ShowAxis ? AxisHeight : 0;
            pn_AxisX.Visible = pn_AxisY.Visible = ShowAxis;
            pn_AxisX.Bounds = new Rectangle(rc.Left + ax, rc.Top, Math.Max(0, rc.Width - ax), ay);
            pn_AxisY.Bounds = new Rectangle(rc.Left, rc.Top + ay, ax, Math.Max(0, rc.Height - ay));
            iw_Image.Bounds = new Rectangle(rc.Left + ax, rc.Top + ay, Math.Max(0, rc.Width - ax), Math.Max(0, rc.Height - ay));
            InvalidateAxes();
        }

        private void InvalidateAxes()
        {
            pn_AxisX.Invalidate();
            pn_AxisY.Invalidate();
        }

        /// <summary>
        /// Ruler labels show values measured from this point, so a pixel at AxisOffset is labelled
        /// 0.
        /// </summary>
        private PointF AxisOffset_ = PointF.Empty;
        /// <summary>
        /// Image location (pixels) of the axis origin.
        /// </summary>
        public PointF AxisOffset
        {
            get { return AxisOffset_; }
            set { if (AxisOffset_ == value) return; AxisOffset_ = value; InvalidateAxes(); }
        }

        private AxisUnitModes AxisUnitMode_ = AxisUnitModes.Pixel;
        /// <summary>
        /// Setting a new value repaints the rulers first and then raises AxisUnitModeChanged; an
        /// unchanged value raises nothing.
        /// </summary>
        public AxisUnitModes AxisUnitMode
        {
            get { return AxisUnitMode_; }
            set
            {
                if (AxisUnitMode_ == value) return;
                AxisUnitMode_ = value;
                InvalidateAxes();
                AxisUnitModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler AxisUnitModeChanged;

        /// <summary>
        /// Axis value of image pixel coordinate p along x (X true) or y.
        /// </summary>
        private double AxisValue(float p, bool X)
        {
            Image img = Image;
            double v = p - (X ? AxisOffset_.X : AxisOffset_.Y);
            switch (AxisUnitMode)
            {
                case AxisUnitModes.Length:
                    double dpi = img != null ? (X ? img.HorizontalResolution : img.VerticalResolution) : 0;
                    return dpi > 0 ? v / dpi * 0.0254 : v;
                case AxisUnitModes.Relative:
                    double n = img != null ? (X ? img.Width : img.Height) : 0;
                    return n > 0 ? v / n : v;
                default:
                    return v;
            }
        }

        /// <summary>
        /// The value from AxisValue is taken as SI and converted with the standard unit and format
        /// the unit system has for the current mode's unit id.
        /// </summary>
        private string AxisText(double v)
        {
            IUnitCast uc = UnitSystem[AxisUnitMode.ToUnitId()].Standard;
            return uc.FromSI(v).ToString(uc.Format);
        }

        /// <summary>
        /// Nothing is drawn without an image or with a stretch factor of zero or less.
        /// </summary>
        private void DrawAxis(Graphics g, Rectangle rc, bool X)
        {
            Image img = Image;
            if (img == null) return;
            PointF sf = StretchFactor;
            float s = X ? sf.X : sf.Y;
            if (s <= 0) return;
            // The client control's location is negative when the image is scrolled, so it gives
            // the screen position of image pixel 0 within the ruler, which starts at the same x
            // (or y) as the image control.
            Point org = iw_Image.ClientControl.Location;
            float o = X ? org.X : org.Y;
            int n = X ? img.Width : img.Height;
            // The pixel step keeps ticks at least 50 screen pixels apart: at stretch 0.5 the step
            // is 100 pixels, at stretch 4 it is ceil(12.5) = 13 pixels, i.e. 52 screen pixels.
            int step = Math.Max(1, (int)Math.Ceiling(TickSpacingMin / s));
            using (Pen pen = new Pen(ForeColor))
            using (Brush br = new SolidBrush(ForeColor))
                for (int p = 0; p <= n; p += step)
                {
                    float c = o + p * s;
                    if (X)
                    {
                        if (c < 0 || c > rc.Width) continue;
                        // Each tick is a 5 pixel line at the ruler's edge facing the image,
                        // labelled just after it.
                        g.DrawLine(pen, c, rc.Bottom - 5, c, rc.Bottom);
                        g.DrawString(AxisText(AxisValue(p, true)), Font, br, c + 1, 1);
                    }
                    else
                    {
                        if (c < 0 || c > rc.Height) continue;
                        g.DrawLine(pen, rc.Right - 5, c, rc.Right, c);
                        g.DrawString(AxisText(AxisValue(p, false)), Font, br, 1, c + 1);
                    }
                }
        }

        private void pn_AxisX_Paint(object sender, PaintEventArgs e) => DrawAxis(e.Graphics, pn_AxisX.ClientRectangle, true);
        private void pn_AxisY_Paint(object sender, PaintEventArgs e) => DrawAxis(e.Graphics, pn_AxisY.ClientRectangle, false);

        #endregion

        #region Centre cross

        /// <summary>
        /// Used in the "Show ..." menu item text.
        /// </summary>
        public string CenterCrossName { get; set; } = "center cross";

        private PointF CenterCrossLocation_ = PointF.Empty;
        /// <summary>
        /// Location of the centre cross in image pixels.
        /// </summary>
        public PointF CenterCrossLocation
        {
            get { return CenterCrossLocation_; }
            // Only the client control is invalidated, since the cross is drawn there and not on
            // the rulers.
            set { if (CenterCrossLocation_ == value) return; CenterCrossLocation_ = value; iw_Image.ClientControl.Invalidate(); }
        }

        private bool CenterCrossEnabled_ = false;
        public bool CenterCrossEnabled
        {
            get { return CenterCrossEnabled_; }
            set { if (CenterCrossEnabled_ == value) return; CenterCrossEnabled_ = value; iw_Image.ClientControl.Invalidate(); }
        }

        /// <summary>
        /// The cross is drawn in client control coordinates, i.e. image pixels times the stretch
        /// factor, with 8 pixel arms: location (10, 20) at stretch 2 gives a centre (20, 40) and
        /// lines from 12 to 28.
        /// </summary>
        private void ClientControl_Paint(object sender, PaintEventArgs e)
        {
            if (!CenterCrossEnabled || Image == null) return;
            PointF sf = StretchFactor;
            float x = CenterCrossLocation.X * sf.X, y = CenterCrossLocation.Y * sf.Y;
            using (Pen pen = new Pen(Color.Red))
            {
                e.Graphics.DrawLine(pen, x - 8, y, x + 8, y);
                e.Graphics.DrawLine(pen, x, y - 8, x, y + 8);
            }
        }

        #endregion

        #region Image

        public ImageWinCtrl ImageWinCtrl => iw_Image;

        /// <summary>
        /// The control the image is drawn on (for tools).
        /// </summary>
        public ImageControl ClientControl => iw_Image.ClientControl;

        public virtual Image Image
        {
            get { return iw_Image.Image; }
            set { iw_Image.Image = value; }
        }

        public void ImageWithCoordinates(Image Image, Rectangle CoordinateRegion, Func<Point, Point> ImagePointFrom, Func<Point, Point> ImagePointTo)
        {
            iw_Image.ImageWithCoordinates(Image, CoordinateRegion, ImagePointFrom, ImagePointTo);
        }

        public bool UseImageCoordinates
        {
            get { return iw_Image.UseImageCoordinates; }
            set { iw_Image.UseImageCoordinates = value; }
        }

        public Color ImageBackColor
        {
            get { return iw_Image.ImageBackColor; }
            set { iw_Image.ImageBackColor = value; }
        }

        public PointF StretchFactor
        {
            get { return iw_Image.StretchFactor; }
            set { iw_Image.StretchFactor = value; }
        }
        public event EventHandler StretchFactorChanged
        {
            add { iw_Image.StretchFactorChanged += value; }
            remove { iw_Image.StretchFactorChanged -= value; }
        }

        public BitmapManagedTool_AutoFitModes AutoFitMode
        {
            get { return iw_Image.AutoFitMode; }
            set { iw_Image.AutoFitMode = value; }
        }

        public ColorRange ColorRange
        {
            get { return iw_Image.ColorRange; }
            set { iw_Image.ColorRange = value; }
        }
        public event EventHandler ColorRangeChanged
        {
            add { iw_Image.ColorRangeChanged += value; }
            remove { iw_Image.ColorRangeChanged -= value; }
        }

        public ColorMatrix ColorMatrixBase
        {
            get { return iw_Image.ColorMatrixBase; }
            set { iw_Image.ColorMatrixBase = value; }
        }
        public event EventHandler ColorMatrixBaseChanged
        {
            add { iw_Image.ColorMatrixBaseChanged += value; }
            remove { iw_Image.ColorMatrixBaseChanged -= value; }
        }

        public event EventHandler<ImageToolTipEventArgs> ToolTipTextAtImageChanging
        {
            add { iw_Image.ToolTipTextAtImageChanging += value; }
            remove { iw_Image.ToolTipTextAtImageChanging -= value; }
        }

        /// <summary>
        /// The location is given in this control's coordinates and is converted through screen
        /// coordinates into the image control's, which are offset by the rulers.
        /// </summary>
        public ImageHitTestInfo ImageHitTest(Point ControlLocation)
        {
            return iw_Image.ImageHitTest(iw_Image.PointToClient(PointToScreen(ControlLocation)));
        }

        #endregion

        #region IGraphicsContentControl

        /// <summary>
        /// Size of the stretched image plus the rulers.
        /// </summary>
        public Size ContentSize
        {
            // Example: a 100 by 50 image at stretch 2 with rulers shown gives 200 + 44 by 100 + 22
            // = 244 by 122; fractional stretched sizes are rounded up.
            get
            {
                Image img = Image;
                if (img == null) return Size.Empty;
                PointF sf = StretchFactor;
                return new Size((int)Math.Ceiling(img.Width * sf.X) + (ShowAxis ? AxisWidth : 0), (int)Math.Ceiling(img.Height * sf.Y) + (ShowAxis ? AxisHeight : 0));
            }
        }

        public Size SizeFromContentSize(Size ContentSize)
        {
            return SizeFromClientSize(ContentSize);
        }

        /// <summary>
        /// The whole control, rulers included, is rendered at its current size into a bitmap of at
        /// least 1 by 1 pixels, which is then scaled into the target rectangle, so the result is
        /// stretched when the target differs from the control size.
        /// </summary>
        public void DrawContentToBitmap(Bitmap Bitmap, Rectangle BitmapTargetBound)
        {
            using (Bitmap b = new Bitmap(Math.Max(1, Width), Math.Max(1, Height)))
            {
                DrawToBitmap(b, new Rectangle(Point.Empty, b.Size));
                using (Graphics g = Graphics.FromImage(Bitmap))
                    g.DrawImage(b, BitmapTargetBound);
            }
        }

        #endregion

        #region Menus

        /// <summary>
        /// Raised when the context menu opens; handlers fill it.
        /// </summary>
        public event CancelEventHandler ContextMenuStrip_Opening;

        /// <summary>
        /// The menu is emptied on every opening and rebuilt. With any handler attached, the
        /// handlers alone fill it; otherwise the axis unit, copy and display option items are
        /// added.
        /// </summary>
        private void this_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            ContextMenuStrip cms = sender as ContextMenuStrip;
            if (cms != null) cms.Items.Clear();
            ContextMenuStrip_Opening?.Invoke(sender, e);
            if (ContextMenuStrip_Opening == null && cms != null)
            {
                AddMenuItem_AxisUnitMode(cms.Items, cms.Items.Count);
                AddMenuItem_CopyChart(cms.Items);
                AddMenuItem_OptionsChart(cms.Items, false);
            }
            // Opening is cancelled when no items were added, so no empty menu appears.
            e.Cancel = cms != null && cms.Items.Count == 0;
        }

        /// <summary>
        /// Inserts the axis unit choice at pos and returns the number of items added.
        /// </summary>
        public int AddMenuItem_AxisUnitMode(ToolStripItemCollection tsic, int pos)
        {
            // pos is clamped to the collection, so any value is accepted.
            pos = Math.Max(0, Math.Min(tsic.Count, pos));
            ToolStripMenuItem mi = ToolStripMenuItemNew(AxisUnitMode.ToIcon().ToBitmap(ToolStripMenuItemIconSize), "Axis unit");
            // One item per AxisUnitModes value; each sets its own mode when clicked, and the
            // current one is checked.
            foreach (AxisUnitModes m in Enum.GetValues(typeof(AxisUnitModes)))
            {
                AxisUnitModes mx = m;
                mi.DropDownItems.Add(ToolStripMenuItemNew(mx.ToIcon().ToBitmap(ToolStripMenuItemIconSize), mx.DisplayName(), (ss, ee) => AxisUnitMode = mx, AxisUnitMode == mx));
            }
            tsic.Insert(pos, mi);
            return 1;
        }

        /// <summary>
        /// Adds "copy image" (the content with the rulers) to the clipboard.
        /// </summary>
        public int AddMenuItem_CopyChart(ToolStripItemCollection tsic)
        {
            // The item is enabled only when an image is shown; at click time an empty ContentSize
            // copies nothing.
            tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.DocDouble.ToBitmap(ToolStripMenuItemIconSize), "Copy image", (ss, ee) =>
            {
                Size sz = ContentSize;
                if (sz.IsEmpty) return;
                Bitmap b = new Bitmap(sz.Width, sz.Height);
                DrawContentToBitmap(b, new Rectangle(Point.Empty, sz));
                Clipboard.SetImage(b);
            }, false, Image != null));
            return 1;
        }

        /// <summary>
        /// Appends the options as a sub menu named "Display options".
        /// </summary>
        public int AddMenuItem_OptionsChart(ToolStripItemCollection tsic, bool ExpandGroup)
        {
            return AddMenuItem_OptionsChart(tsic, null, ExpandGroup, tsic.Count);
        }

        /// <summary>
        /// Inserts the display options (rulers, centre cross) at pos, in a sub menu named Text
        /// unless ExpandGroup; returns the number of items added.
        /// </summary>
        public int AddMenuItem_OptionsChart(ToolStripItemCollection tsic, string Text, bool ExpandGroup, int pos)
        {
            // pos is clamped to the collection. Each item toggles its property and is checked
            // while the property is true.
            pos = Math.Max(0, Math.Min(tsic.Count, pos));
            ToolStripItem[] items = new ToolStripItem[]
            {
                ToolStripMenuItemNew("Show axes", (ss, ee) => ShowAxis = !ShowAxis, ShowAxis),
                ToolStripMenuItemNew("Show " + CenterCrossName, (ss, ee) => CenterCrossEnabled = !CenterCrossEnabled, CenterCrossEnabled),
            };
            if (ExpandGroup)
            {
                // With ExpandGroup the items are inserted in order from pos on and their count, 2,
                // is returned.
                for (int i = 0; i < items.Length; i++) tsic.Insert(pos + i, items[i]);
                return items.Length;
            }
            tsic.Insert(pos, ToolStripMenuItemNew(Text ?? "Display options", items));
            return 1;
        }

        #endregion

        #region IRecurSerializable

        /// <summary>
        /// Values are stored under the prefix, an underscore and an index from 0 to 4;
        /// SetObjectData reads the same keys, so indexes must stay paired between both methods.
        /// </summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            info.AddValue(prefix + 1.ToString(), (int)AxisUnitMode);
            info.AddValue(prefix + 2.ToString(), ShowAxis);
            info.AddValue(prefix + 3.ToString(), CenterCrossEnabled);
            RecurSerializableDrawing.AddPointF(info, prefix + 4.ToString(), StretchFactor);
        }

        /// <summary>
        /// The version at index 0 is read but not acted on. The values are assigned through the
        /// properties, so their change handling (repaint, AxisUnitModeChanged, relayout) runs as on
        /// a user change.
        /// </summary>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + 0.ToString());
            AxisUnitMode = (AxisUnitModes)info.GetInt32(prefix + 1.ToString());
            ShowAxis = info.GetBoolean(prefix + 2.ToString());
            CenterCrossEnabled = info.GetBoolean(prefix + 3.ToString());
            StretchFactor = RecurSerializableDrawing.GetPointF(info, prefix + 4.ToString());
        }

        #endregion
    }
}
