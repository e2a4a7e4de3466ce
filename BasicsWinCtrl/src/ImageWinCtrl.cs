/*
 * Wraps an ImageControl in a scrolling container and passes its image, color and zoom settings on
 * through forwarded properties and events. Zoom reaches the inner control in two ways.
 * Assign_StretchFactor clamps the factor and scrolls so that a focus point stays in place.
 * UpdateAutoFitImage derives factors from the client size once the control is loaded and the size,
 * image, coordinate mode or fit settings change. Two context menus, rebuilt on each opening, offer
 * options, auto-fit modes, one-shot fits and preset factors. The scroll position is saved when the
 * inner control loses focus and restored when it regains it.
 */
using Basics;
using Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// The inner ImageControl draws the image, while this container supplies scroll bars, the zoom
    /// button, the context menus and the auto-fit logic.
    /// </summary>
    [LicenseProvider(typeof(BaseLicenseProvider))]
    public class ImageWinCtrl : BaseControl, ICoordinateTransition, IImageHitTest
    {
        /// <summary>
        /// Builds a fresh array on every read, so a caller that changes an element cannot alter the
        /// presets seen by others or by the zoom menu. The eleven values become the preset entries
        /// of that menu.
        /// </summary>
        public static float[] StretchFactorPreDef
        {
            get
            {
                return new float[] { 0.25f, 0.5f, 0.75f, 1f, 1.5f, 2f, 3f, 4f, 5f, 7f, 10f };
            }
        }
        /// <summary>
        /// Bounds that Assign_StretchFactor clamps every request into. The StretchFactor property
        /// passes values through without them.
        /// </summary>
        public const float StretchFactorMin = 0.1f;

        public const float StretchFactorMax = 30f;

        private ImageControl ImageControl_;

        /// <summary>
        /// While the mode is None, UpdateAutoFitImage leaves the zoom alone, so the last assigned
        /// factor stays.
        /// </summary>
        private BitmapManagedTool_AutoFitModes AutoFitMode_ = BitmapManagedTool_AutoFitModes.None;

        private AxisUnitModes AutoFitAxisRatioMode_ = AxisUnitModes.Pixel;

        /// <summary>
        /// Holds the negative values WinForms reports for AutoScrollPosition. It is negated again
        /// on restore.
        /// </summary>
        private Point AutoScrollPositionLast = Point.Empty;

        /// <summary>
        /// Color.Empty means the image area follows this control's BackColor. Any other value
        /// overrides it.
        /// </summary>
        private Color ImageBackColor_ = Color.Empty;

        // Aufbau des Kontrollelement ImageWinCtrl
        // -ImageControl> Bildanzeige
        // -bt_StretchFactor / vom allgemeinen Sinn Bildbezogene Schaltfläche. 

        private ButtonWinCtrl bt_StretchFactor;

        public ImageWinCtrl()
            : base()
        {
            // Construction goes on only when the license key equals the string form of this type's
            // GUID. Otherwise it throws before any child control is created.
            if (LicenseManager.Validate(typeof(ImageWinCtrl), this).LicenseKey.CompareTo(typeof(ImageWinCtrl).GUID.ToString()) != 0)
            {
                throw new Exception("License for '" + GetType().FullName + "' was not granted.");
            }

            ImageControl_ = new ImageControl();
            // Added as a child, so this control's AutoScroll scrolls over it.
            Controls_Add(ImageControl_);

            // Schaltfläche zur Eingabe des Zoomfaktors

            bt_StretchFactor = new ButtonWinCtrl(Icons.PreDef.MagnifierRight);
            bt_StretchFactor.ImagePadding = ButtonImagePadding;
            bt_StretchFactor.PushButtonMode = true;


            // Scrollbars

            AutoScroll = true;

            // Kontextmenü

            ContextMenuStrip = ContextMenuStripNew(this_ContextMenuStrip_Opening);


            // Folgereaktionen

            Load += delegate
            {
                // Fitting is skipped while Loaded is false, so an image assigned before loading
                // gets its first fit here.
                UpdateAutoFitImage();
                ImageControl_.Invalidate();
            };

            // Reaktion auf Größenänderung.
            SizeChanged += UpdateAutoFitImage;

            // This subscribes through the forwarding event below, so the handler sits on the inner
            // ImageControl. It refreshes the button tooltip after every zoom change, including
            // changes made by auto-fit.
            StretchFactorChanged += (s, e) => bt_StretchFactor_Update();
            
            // Keeps the image area in step with BackColor while ImageBackColor is Color.Empty.
            BackColorChanged += UpdateColor;

            // The position is saved on focus loss and restored on focus gain, so moving focus into
            // the image keeps the earlier scroll offset.
            ImageControl_.LostFocus += UpdateAutoScrollPositionLast;
            
            ImageControl_.GotFocus += UpdateAutoScrollPosition;

            // Führt dazu, daß ImageControl den Focus trat bzw Bildverschiebung 
            // per MouseMove wurde dann sicherheitshalber mit Focus versehen und funktionierte.
            ImageControl_.MouseMove += ImageControl_MouseMove;

            // Repaints this container when the image control shrinks below the client area on
            // either axis, so the uncovered strip is redrawn.
            ImageControl_.SizeChanged += ImageControl_SizeChanged;

            // Änderungen an bt_StretchFactor Schaltfläche

            bt_StretchFactor.Click += bt_StretchFactor_Click;

            // Sets the tooltip now, because the handler above runs only on later changes.
            bt_StretchFactor_Update();
            
            // The menu is rebuilt each time it opens, so its check marks match the current fit
            // mode and factor.
            bt_StretchFactor.ContextMenuStrip = ContextMenuStripNew(bt_StretchFactor_ContextMenuStrip_Opening);

        }

        public virtual System.Drawing.Image Image
        {
            get
            {
                return ImageControl_.Image;
            }
            set
            {                
                // # Set Image
                ImageWithCoordinates(value, value != null ? value.Size.ToRectangle() : Rectangle.Empty, null, null); 
            }
        }

        /// <summary>
        /// Handlers are added to and removed from the inner ImageControl rather than stored here.
        /// The other forwarding events below work the same way.
        /// </summary>
        public virtual event System.EventHandler ImageChanged
        {
            add
            {
                ImageControl_.ImageChanged += value;
            }
            remove
            {
                ImageControl_.ImageChanged -= value;
            }
        }

        /// <summary>
        /// Hands the image, region and point mappings to the inner control, then invalidates this
        /// control and its children. It refits last, because a new image size or region changes the
        /// auto-fit factor.
        /// </summary>
        public void ImageWithCoordinates(System.Drawing.Image Image, Rectangle CoordinateRegion, Func<Point, Point> ImagePointFrom, Func<Point, Point> ImagePointTo)
        { 
            ImageControl_.ImageWithCoordinates(Image, CoordinateRegion, ImagePointFrom, ImagePointTo);
            this.Invalidate(true);

            UpdateAutoFitImage();
        }

        // ICoordinateTransition

        public Rectangle CoordinateRegion
        {
            get
            {
                return ImageControl_.CoordinateRegion;
            }
        }

        public bool CoordinateRegionUsed
        {
            get
            {
                return ImageControl_.CoordinateRegionUsed;
            }
        }

        public bool UseImageCoordinates
        {
            get
            {
                return ImageControl_.UseImageCoordinates;
            }
            set
            {
                ImageControl_.UseImageCoordinates = value;
                // Refits because UpdateAutoFitImage sizes by CoordinateRegion whenever one is in
                // use.
                UpdateAutoFitImage();
            }
        }

        public virtual event EventHandler UseImageCoordinatesChanged
        {
            add
            {
                ImageControl_.UseImageCoordinatesChanged += value;
            }
            remove
            {
                ImageControl_.UseImageCoordinatesChanged -= value;
            }
        }


        public Color ImageBackColor
        {
            get
            {
                return ImageBackColor_;
            }
            set
            {
                // An unchanged value returns early, so the event is raised only on real changes,
                // and only after the inner control's color is updated.
                if (ImageBackColor_ == value) return;
                ImageBackColor_ = value;
                UpdateColor(); // for color change
                if ((object)ImageBackColorChanged != null) ImageBackColorChanged.Invoke(this, EventArgs.Empty);
            }
        }


        public virtual event EventHandler ImageBackColorChanged;

        public virtual bool ImageShown
        {
            get
            {
                return ImageControl_.ImageShown;
            }
            set
            {
                ImageControl_.ImageShown = value;
            }
        }

        public virtual event EventHandler ImageShownChanged
        {
            add
            {
                ImageControl_.ImageShownChanged += value;
            }
            remove
            {
                ImageControl_.ImageShownChanged -= value;
            }
        }

        public Point ImagePointFrom(Point pt)
        {
            return ImageControl_.ImagePointFrom(pt);
        }

        public Point ImagePointTo(Point pt)
        {
            return ImageControl_.ImagePointTo(pt);
        }

        /// <summary>
        /// The location is relative to this container. Passing it through screen coordinates moves
        /// it into the inner control's client space, which differs by the scroll offset.
        /// </summary>
        public ImageHitTestInfo ImageHitTest(Point ControlLocation)
        {
            return ImageControl_.ImageHitTest(ImageControl_.PointToClient(this.PointToScreen(ControlLocation)));
        }

        public PointF StretchFactor
        {
            get { return ImageControl_.StretchFactor; }
            // Unlike Assign_StretchFactor, this setter neither clamps the value nor adjusts the
            // scroll position.
            set 
            {
                ImageControl_.StretchFactor = value;
            }
        }

        public virtual event EventHandler StretchFactorChanged
        {
            add
            {
                ImageControl_.StretchFactorChanged += value;
            }
            remove
            {
                ImageControl_.StretchFactorChanged -= value;
            }
        }


        public virtual ColorsRGB ColorChannels
        {
            get
            {
                return ImageControl_.ColorChannels;
            }
            set
            {
                ImageControl_.ColorChannels = value;
            }
        }

        public virtual event EventHandler ColorChannelsChanged
        {
            add
            {
                ImageControl_.ColorChannelsChanged += value;
            }
            remove
            {
                ImageControl_.ColorChannelsChanged -= value;
            }
        }

        public virtual ColorRange ColorRange
        {
            get
            {
                return ImageControl_.ColorRange;
            }
            set
            {
                ImageControl_.ColorRange = value;
            }
        }

        public virtual event EventHandler ColorRangeChanged
        {
            add
            {
                ImageControl_.ColorRangeChanged += value;
            }
            remove
            {
                ImageControl_.ColorRangeChanged -= value;
            }
        }

        public virtual bool Gray
        {
            get
            {
                return ImageControl_.Gray;
            }
            set
            {
                ImageControl_.Gray = value;
            }
        }

        public virtual event EventHandler GrayChanged
        {
            add
            {
                ImageControl_.GrayChanged += value;
            }
            remove
            {
                ImageControl_.GrayChanged -= value;
            }
        }

        public virtual bool Invert
        {
            get
            {
                return ImageControl_.Invert;
            }
            set
            {
                ImageControl_.Invert = value;
            }
        }

        public virtual event EventHandler InvertChanged
        {
            add
            {
                ImageControl_.InvertChanged += value;
            }
            remove
            {
                ImageControl_.InvertChanged -= value;
            }
        }

        public virtual ColorMatrix ColorMatrixBase
        {
            get
            {
                return ImageControl_.ColorMatrixBase;
            }
            set
            {
                ImageControl_.ColorMatrixBase = value;
            }
        }

        public virtual event EventHandler ColorMatrixBaseChanged
        {
            add
            {
                ImageControl_.ColorMatrixBaseChanged += value;
            }
            remove
            {
                ImageControl_.ColorMatrixBaseChanged -= value;
            }
        }

        public BitmapManagedTool_AutoFitModes AutoFitMode
        {
            get
            {
                return AutoFitMode_;
            }
            set
            {
                // Undefined enum values are coerced to FullImage rather than rejected. A real
                // change refits before AutoFitModeChanged is raised, so listeners see the new
                // factor.
                if (!Enum.IsDefined(typeof(BitmapManagedTool_AutoFitModes), (object)value))
                    value = BitmapManagedTool_AutoFitModes.FullImage;
                if (AutoFitMode_ == value)
                    return;
                AutoFitMode_ = value;
                UpdateAutoFitImage();
                if (AutoFitModeChanged != null)
                    AutoFitModeChanged((object)this, EventArgs.Empty);
            }
        }

        public event EventHandler AutoFitModeChanged;

        public AxisUnitModes AutoFitAxisRatioMode
        {
            get
            {
                return AutoFitAxisRatioMode_;
            }
            set
            {
                // Undefined values fall back to Pixel. Pixel fits by the image's pixel size,
                // Relative by a square derived from the client size, and Length by the image's
                // physical size converted to screen pixels.
                if (!Enum.IsDefined(typeof(AxisUnitModes), (object)value))
                    value = AxisUnitModes.Pixel;
                if (AutoFitAxisRatioMode_ == value)
                    return;
                AutoFitAxisRatioMode_ = value;
                UpdateAutoFitImage();
                if (AutoFitAxisRatioModeChanged != null)
                    AutoFitAxisRatioModeChanged((object)this, EventArgs.Empty);
            }
        }

        public event EventHandler AutoFitAxisRatioModeChanged;

        public event EventHandler<ImageToolTipEventArgs> ToolTipTextAtImageChanging
        {
            add
            {
                ImageControl_.ToolTipTextChanging += value;
            }
            remove
            {
                ImageControl_.ToolTipTextChanging -= value;
            }
        }


        public ButtonWinCtrl ButtonStretchFactor
        {
            get
            {
                return bt_StretchFactor;
            }
        }

        // Client for Client Area

        public ImageControl ClientControl
        {
            // ClientControl and ImageControl return the same inner instance. Assign_StretchFactor
            // uses it as the reference for converting the focus point.
            get
            {
                return ImageControl_;
            }
        }

        // Image Control 

        public ImageControl ImageControl
        {
            get
            {
                return ImageControl_;
            }
        }

        #region Scrollbars

        protected override void WndProc(ref Message m)
        {
            int msg = m.Msg;
            // Every mouse wheel message is dropped before the base class sees it, so the wheel
            // never moves this container's scroll bars. All other messages pass through.
            if (msg == WM_MOUSEWHEEL) return;
            base.WndProc(ref m);            
        }

        private const int WM_MOUSEWHEEL = 0x20a;
        private const int WM_VSCROLL = 0x0115; //277
        private const int WM_HSCROLL = 0x0114; //276

        /// <summary>
        /// Set while Assign_StretchFactor runs. A nested call during that time returns at once.
        /// </summary>
        private bool Assign_StretchFactor_Activ = false;
        /// <summary>
        /// Zooms while keeping the screen point FocusPoint over the same image spot. Example: old
        /// factor 1, new factor 2, FocusPoint at (100,50) in the image control and (40,20) here.
        /// Then p becomes (200,100) and the scroll position (160,80), so the spot stays at (40,20).
        /// </summary>
        public void Assign_StretchFactor(PointF StretchFactor, Point FocusPoint)
        {
            if (Assign_StretchFactor_Activ) return;
            Assign_StretchFactor_Activ = true;
            try
            {
                // Max against the minimum, then Min against the maximum, keeps the request within
                // 0.1 to 30. For example, 50 becomes 30 and 0.05 becomes 0.1. An unchanged result
                // returns before scroll or status are touched.
                StretchFactor = StretchFactor.Max(new PointF(StretchFactorMin, StretchFactorMin)).Min(new PointF(StretchFactorMax, StretchFactorMax));
                if (this.StretchFactor == StretchFactor) return;
                Control ctrl = ClientControl;
                Point fPoint = ctrl.PointToClient(FocusPoint);
                Rectangle rectangle = ctrl.ClientRectangle;
                // The old factor must be read before the new one is assigned, since the scroll
                // target scales by new divided by old.
                PointF stretchFactor = this.StretchFactor;
                this.StretchFactor = StretchFactor;
                ProgressStatusRequest(ImageToolBase.ToStringConverter_StretchFactor(this.StretchFactor));
                // Scrolling is adjusted only if auto-scroll is on or if Exceeds finds the image
                // control larger than the client area. During an auto-fit, AutoScroll is off, so
                // only the size test applies.
                if (this.AutoScroll || ctrl.Size.Exceeds(this.ClientSize))
                {
                    Point p = new PointF(fPoint.X * StretchFactor.X / stretchFactor.X, fPoint.Y *
                        StretchFactor.Y / stretchFactor.Y).ToPoint();
                    this.AutoScrollPosition = p.Subtract(this.PointToClient(FocusPoint));
                }
            }
            finally
            {
                Assign_StretchFactor_Activ = false;
            }

        }

        #endregion Scrollbars


        #region AutoFitImage

        /// <summary>
        /// Set while a fit runs, so a nested call to UpdateAutoFitImage does nothing.
        /// </summary>
        private bool UpdateAutoFitImageActive = false;

        public void UpdateAutoFitImage()
        {
            UpdateAutoFitImage(AutoFitMode, AutoFitAxisRatioMode);
        }

        /// <summary>
        /// A one-shot fit with an explicit mode, always sized by pixels. The AutoFitMode property
        /// is not changed, so later resizes use the stored mode again.
        /// </summary>
        public void UpdateAutoFitImage(BitmapManagedTool_AutoFitModes AutoFitMode)
        {
            UpdateAutoFitImage(AutoFitMode, AxisUnitModes.Pixel);
        }

        /// <summary>
        /// Does nothing before Load, without an image, with mode None or while a fit is already
        /// running. Otherwise it picks a reference size, divides the client size minus one pixel by
        /// it, and applies the factor through Assign_StretchFactor.
        /// </summary>
        private void UpdateAutoFitImage(BitmapManagedTool_AutoFitModes AutoFitMode, AxisUnitModes AutoFitAxisRatioMode)
        {
            if (UpdateAutoFitImageActive || !Loaded) { } 
            else if (ImageControl_.Image == null) { }
            else if (AutoFitMode == BitmapManagedTool_AutoFitModes.None) { }
            else
            {
                // AutoScroll is turned off for the fit and restored in the finally block, even
                // when fitting throws.
                bool AsAutoScroll = AutoScroll;
                UpdateAutoFitImageActive = true;
                try
                {
                    try
                    {
                        Size size = ImageControl_.Image.Size;
                        switch (AutoFitAxisRatioMode)
                        {
                            case AxisUnitModes.Relative:
                                size = ClientSize.ToSquareEnclosing();
                                break;
                            case AxisUnitModes.Length:
                                size = ImageControl_.Image.Size.ToLength(ImageControl_.Image.Resolution()).ToPixelFromLength(BaseControl.ScreeResolutionDpi).ToSize();
                                break;
                        }
                        // A coordinate region in use overrides the size chosen by the axis mode.
                        if (ImageControl_.CoordinateRegionUsed) size = ImageControl_.CoordinateRegion.Size;

                        AutoScroll = false;
                        // A reference size or client size of 10 pixels or less on either axis
                        // leaves the zoom unchanged.
                        if (size.Width > 10 && size.Height > 10)
                        {
                            if (ClientSize.Width > 10 && ClientSize.Height > 10)
                            {
                                // Example: client 801x601 and reference 400x200 give num1 =
                                // 800/400 = 2 and num2 = 600/200 = 3. FullImage takes 2, and
                                // Stretch takes (2,3).
                                float num1 = (float)(ClientSize.Width - 1) / (float)size.Width;
                                float num2 = (float)(ClientSize.Height - 1) / (float)size.Height;
                                switch (AutoFitMode)
                                {
                                    case BitmapManagedTool_AutoFitModes.FullImage:
                                        float sf = Math.Min(num1, num2);
                                        Assign_StretchFactor(new PointF(sf, sf), Point.Empty);
                                        break;
                                    case BitmapManagedTool_AutoFitModes.Height:
                                        // When the height factor is larger, the scaled width
                                        // overflows, so the horizontal scroll bar height plus one
                                        // is taken off the client height. In the example, with a
                                        // 17-pixel bar, num2 = (601-18)/200 = 2.915.
                                        if ((double)num2 > (double)num1)
                                            num2 = (float)(ClientSize.Height - (SystemInformation.HorizontalScrollBarHeight + 1)) / (float)size.Height;
                                        Assign_StretchFactor(new PointF(num2, num2), Point.Empty);
                                        break;
                                    case BitmapManagedTool_AutoFitModes.Width:
                                        // Mirrors the height case: a larger width factor overflows
                                        // the height, so room for a vertical scroll bar comes off
                                        // the client width. In the example num1 = 2 is smaller and
                                        // stays 2.
                                        if ((double)num1 > (double)num2)
                                            num1 = (float)(ClientSize.Width - (SystemInformation.VerticalScrollBarWidth + 1)) / (float)size.Width;
                                        Assign_StretchFactor(new PointF(num1, num1), Point.Empty);
                                        break;
                                    case BitmapManagedTool_AutoFitModes.Stretch:
                                        // Separate X and Y factors, so the aspect ratio is not
                                        // kept.
                                        Assign_StretchFactor(new PointF(num1, num2), Point.Empty);
                                        break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures are reported through ExceptionRequest instead of reaching the
                        // resize or setter that started the fit.
                        ExceptionRequest("BitmapIsoMapWinCtrl.UpdateAutoFitImage: Exception fitting image to control size.", ex);
                    }
                }
                finally
                {
                    AutoScroll = AsAutoScroll;
                    UpdateAutoFitImageActive = false;
                }
            }
        }

        /// <summary>
        /// Event-handler form used for SizeChanged. It fits with the stored mode and axis mode.
        /// </summary>
        private void UpdateAutoFitImage(object ss, EventArgs ee)
        {
            UpdateAutoFitImage();
        }
        #endregion AutoFitImage

        #region Color

        /// <summary>
        /// The inner control takes BackColor while ImageBackColor is Color.Empty, and
        /// ImageBackColor otherwise.
        /// </summary>
        private void UpdateColor()
        {
            if (ImageBackColor_.IsEmpty)
            {
                ImageControl_.BackColor = BackColor;
            }
            else
            {
                ImageControl_.BackColor = ImageBackColor_;
            }
        }

        private void UpdateColor(Object ss, EventArgs ee)
        {
            UpdateColor();

        }

        #endregion Color

        private void bt_StretchFactor_Update()
        {
            // The tooltip ends with the current factor as text from ImageToolBase.
            bt_StretchFactor.ToolTip_Caption = "Image scaling"
                + "\nSelect scaling factor to view the image."
                + "\nClick to select scaling factor."
                + "\n\nSelected: " + ImageToolBase.ToStringConverter_StretchFactor(StretchFactor);
        }

        /// <summary>
        /// Inserts the zoom items at pos, clamped to 0..Count. These are an auto-fit submenu, a
        /// SeparatorAdd entry, four one-shot fit commands, another SeparatorAdd entry and one entry
        /// per preset. Returns how much the collection grew.
        /// </summary>
        public int AddMenuItem_StretchFactor(ToolStripItemCollection tsic, int pos)
        {
            int tsm_count = tsic.Count;
            pos = Math.Max(0, Math.Min(tsm_count, pos));
            ToolStripMenuItem tsmi = ToolStripMenuItemNew(
                Resources.Icons.PreDef.OKGraySmall.If(AutoFitMode != BitmapManagedTool_AutoFitModes.None).ToBitmap(
                    BaseControl.ToolStripMenuItemIconSize), "Auto fit");
            // One entry per AutoFitModes value, checked for the current mode. Clicking the checked
            // entry sets None; clicking another selects it, and its setter refits.
            tsmi.DropDownItems.AddRange(
                ((BitmapManagedTool_AutoFitModes[])Enum.GetValues(typeof(BitmapManagedTool_AutoFitModes))).Convert(
                afmx => ToolStripMenuItemNew(Resources.Icons.PreDef.OKGraySmall.If(AutoFitMode == afmx).ToBitmap(
                BaseControl.ToolStripMenuItemIconSize), (afmx).DisplayName().CapitalizeFirst(),
                delegate (Object ss, EventArgs ee) { if (AutoFitMode == afmx) AutoFitMode = BitmapManagedTool_AutoFitModes.None; else AutoFitMode = afmx; }, AutoFitMode == afmx)).ToArray());
            tsic.Insert(pos++, tsmi);

            tsic.SeparatorAdd(pos++);

            // These fit once with the chosen mode and the current axis mode, leaving AutoFitMode
            // unchanged.
            tsic.Insert(pos++, ToolStripMenuItemNew(
                Resources.Icons.PreDef.ImageFullWH.ToBitmap(BaseControl.ToolStripMenuItemIconSize), "Fit full image",
                delegate { UpdateAutoFitImage(BitmapManagedTool_AutoFitModes.FullImage, AutoFitAxisRatioMode); }));
            tsic.Insert(pos++, ToolStripMenuItemNew(
                Resources.Icons.PreDef.ImageFullW.ToBitmap(BaseControl.ToolStripMenuItemIconSize), "Fit image width",
                delegate { UpdateAutoFitImage(BitmapManagedTool_AutoFitModes.Width, AutoFitAxisRatioMode); }));
            tsic.Insert(pos++, ToolStripMenuItemNew(
                Resources.Icons.PreDef.ImageFullH.ToBitmap(BaseControl.ToolStripMenuItemIconSize), "Fit image height",
                delegate { UpdateAutoFitImage(BitmapManagedTool_AutoFitModes.Height, AutoFitAxisRatioMode); }));
            tsic.Insert(pos++, ToolStripMenuItemNew(
                Resources.Icons.PreDef.ImageStrech.ToBitmap(BaseControl.ToolStripMenuItemIconSize), "Stretch image",
                delegate { UpdateAutoFitImage(BitmapManagedTool_AutoFitModes.Stretch, AutoFitAxisRatioMode); }));

            tsic.SeparatorAdd(pos++);


            // A preset is checked only when it exactly equals the mean of the X and Y factors.
            // After a Stretch fit of (2,3), the mean is 2.5 and nothing is checked.
            float StretchFactorCurrent = 0.5f * (StretchFactor.X + StretchFactor.Y);
            Func<float, Icon> StretchFactorToIcon = sfx =>
            {
                // A factor of 1 gets the original-size icon. Below 0.5 gets a red minus, below 1 a
                // gray minus, above 2 a green plus, and above 1 a grey plus. So 0.25, 0.75, 1.5
                // and 3 get red minus, gray minus, grey plus and green plus.
                if (sfx == 1f) return Icons.PreDef.ImageOriginal;
                else if (sfx < 0.5f) return Icons.PreDef.MagnifierRightMinusRed;
                else if (sfx < 1f) return Icons.PreDef.MagnifierRightMinusGray;
                else if (sfx > 2f) return Icons.PreDef.MagnifierRightPlusGreen;
                else if (sfx > 1f) return Icons.PreDef.MagnifierRightPlusGrey;
                else return Icons.PreDef.Empty;
            };
            tsic.InsertRange(pos, StretchFactorPreDef.Convert(sfx =>
                ToolStripMenuItemNew(
                    StretchFactorToIcon(sfx).ToBitmap(ToolStripMenuItemIconSize),
                    ImageToolBase.ToStringConverter_StretchFactor(sfx),
                    delegate
                    {
                        // Auto-fit is switched off first; otherwise the next resize would refit
                        // and replace the chosen preset. The preset goes through the StretchFactor
                        // property, so it is neither clamped nor focus-scrolled.
                        AutoFitMode = BitmapManagedTool_AutoFitModes.None;
                        StretchFactor = new PointF(sfx, sfx);
                    },
                    sfx == StretchFactorCurrent)));
            pos += StretchFactorPreDef.Length;

            return tsic.Count - tsm_count;

        }

        public void AddMenuItem_OptionsChart(ToolStripItemCollection tsic)
        {
            AddMenuItem_OptionsChart(tsic, null);
        }
        public void AddMenuItem_OptionsChart(ToolStripItemCollection tsic, String Text)
        {
            // Null or empty Text falls back to ToolStripMenuItemText_Options.
            if (Text == null) Text = String.Empty;
            if (Text.Length == 0) Text = ToolStripMenuItemText_Options;

            ToolStripMenuItem tsm = ToolStripMenuItemNew(
                Resources.Icons.PreDef.Settings1.ToBitmap(BaseControl.ToolStripMenuItemIconSize), Text);

            // A toggle that is checked while tooltips are active.
            tsm.DropDownItems.Add(ToolStripMenuItemNew(
                Resources.Icons.PreDef.ToolTip.ToBitmap(BaseControl.ToolStripMenuItemIconSize), "Tool tip",
                delegate { ToolTip_Active = !ToolTip_Active; },
                ToolTip_Active));

            tsic.Add(tsm);
        }

        public event CancelEventHandler ContextMenuStrip_Opening;
        /// <summary>
        /// Rebuilds the main menu on each opening. It clears the menu, adds the options submenu,
        /// then raises ContextMenuStrip_Opening so hosts can add items. The menu stays closed if it
        /// ends up empty.
        /// </summary>
        private void this_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection tsic_sender_Items = (sender as ContextMenuStrip).Items;
            tsic_sender_Items.Clear();
            AddMenuItem_OptionsChart(tsic_sender_Items);

            if (ContextMenuStrip_Opening != null) ContextMenuStrip_Opening(sender, e);

            e.Cancel = tsic_sender_Items.Count == 0;
        }
        /// <summary>
        /// Rebuilds the zoom button's menu from position 0 on every opening.
        /// </summary>
        private void bt_StretchFactor_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection tsic_sender_Items = (sender as ContextMenuStrip).Items;
            tsic_sender_Items.Clear();
            AddMenuItem_StretchFactor(tsic_sender_Items, 0);
            e.Cancel = tsic_sender_Items.Count == 0;
        }


        /// <summary>
        /// The visible area in unscaled image pixels: the negated scroll offset and the client size
        /// are divided by the factor. Example: AutoScrollPosition (-200,-100), factor 2 and client
        /// 400x300 give (100,50,200,150).
        /// </summary>
        public RectangleF ImageRectangleVisible
        {
            get
            {
                PointF stretchFactor = StretchFactor;
                return new RectangleF(new PointF(-(float)this.AutoScrollPosition.X / stretchFactor.X, -(float)this.AutoScrollPosition.Y / stretchFactor.Y),
                    new SizeF((float)this.ClientSize.Width / stretchFactor.X, (float)this.ClientSize.Height / stretchFactor.Y));
            }
        }

        /// <summary>
        /// The same area in scaled display pixels, taken straight from the negated scroll offset
        /// and the client size.
        /// </summary>
        public Rectangle RectangleVisible
        {
            get
            {
                PointF stretchFactor = StretchFactor;
                return new Rectangle(new Point(-this.AutoScrollPosition.X, -this.AutoScrollPosition.Y),
                    new Size(this.ClientSize.Width, this.ClientSize.Height));
            }
        }


        private void UpdateAutoScrollPositionLast(object s, EventArgs e)
        {
            AutoScrollPositionLast = this.AutoScrollPosition;
        }
        private void UpdateAutoScrollPosition(object s, EventArgs e)
        {
            // AutoScrollPosition reads back as negative values but is set with positive ones, so
            // the saved value is negated before assignment.
            this.AutoScrollPosition = AutoScrollPositionLast.Negative();
        }

        private void ImageControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (!ImageControl_.Focused) ImageControl_.Focus();
        }

        private void ImageControl_SizeChanged(object sender, EventArgs e)
        {
            if(ImageControl_.Size.Width < ClientSize.Width || ImageControl_.Size.Height < ClientSize.Height) this.Invalidate();
        }

        private void bt_StretchFactor_Click(object sender, EventArgs e)
        {
            // Shows the button's context menu at the mouse, shifted by ContextMenuStripOffset, so
            // a plain click opens the same menu as a right-click.
            bt_StretchFactor.ContextMenuStrip.Show(Control.MousePosition.Add(ContextMenuStripOffset));
        }

    }
}
