/*
 * Shows a list of bitmaps as a row or column of marker-wrapped image controls and lets the user
 * mark one or several of them, with a dialog that wraps the control for picking a single bitmap.
 * Assigning BitmapManagedArray drops null entries and moves the change subscriptions from the old
 * bitmaps to the new ones. It then calls UpdateData, which matches the marker count to the bitmap
 * count, loads scaled images and tooltips, applies click permissions and ends with UpdateControl,
 * which sizes and places every entry. Marking rules live in the IsMarkedChanged handler, and the
 * MarkingByCode flag tells it whether a change came from the control itself or from a user click.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Basics;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.ComponentModel;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Control displays an array of bitmaps for selection by user.
    /// </summary>
    public class BitmapManagedSelectorWinCtrl : BaseControl, IBitmapManagedArrayRef, IRecurSerializable
    {
        #region Construction

        /// <summary>
        /// Half of the default top and bottom marker padding; the left and right padding use this
        /// value directly.
        /// </summary>
        private const int MarkerDefaultDim = 3;
        /// <summary>
        /// Yields padding 3, 6, 3, 6 (left, top, right, bottom), so Horizontal is 6 and Vertical is
        /// 12; layout subtracts these sums from each cell to get the image area. Each read returns
        /// a new value.
        /// </summary>
        public static Padding MarkerDefault => new Padding(MarkerDefaultDim, 2 * MarkerDefaultDim, MarkerDefaultDim, 2 * MarkerDefaultDim);

        /// <summary>
        /// One marker per bitmap at the same index, each wrapping an ImageRegionControl as its
        /// ClientControl; UpdateData keeps the length equal to BitmapManaged_.Length.
        /// </summary>
        private MarkerWinCtrl[] mrk_Bitmap = new MarkerWinCtrl[0];

        private const float BitmapAspectRatioDefault = 1f;
        /// <summary>
        /// Holds no null entries, because the array setter removes them, and is never null itself.
        /// </summary>
        private BitmapManaged[] BitmapManaged_ = new BitmapManaged[0];
        private string Name_ = string.Empty;
        /// <summary>
        /// Box that each bitmap is resampled to fit before display; BitmapIconSize keeps the aspect
        /// ratio inside it.
        /// </summary>
        private Size BitmapIconSizeTarget = new Size(256, 256);
        private Padding Marker_ = MarkerDefault;
        private Orientation Orientation_ = Orientation.Horizontal;
        private ColorsRGB ColorChannels_ = ColorsRGB.RGB;
        private Color MarkerColor_ = Color.Red;
        private bool BitmapManagedMultiSelection_ = false;
        private bool UseDoubleClick_ = false;
        private bool MarkOnlyNonEmpty_ = false;
        private bool BitmapManagedSuppressSelection_ = false;

        /// <summary>
        /// Layout is recomputed on Load and on every size change, and entry backgrounds follow
        /// BackColor.
        /// </summary>
        public BitmapManagedSelectorWinCtrl()
        {
            AutoScroll = false;
            Load += UpdateControl;
            SizeChanged += UpdateControl;
            BackColorChanged += UpdateColor;
        }
        /// <summary>
        /// Orientation is assigned before the array, so the array setter's UpdateData lays out
        /// entries in the final orientation.
        /// </summary>
        public BitmapManagedSelectorWinCtrl(Orientation Orientation, params BitmapManaged[] BitmapManagedArray)
            : this()
        {
            this.Orientation = Orientation;
            this.BitmapManagedArray = (ArrayReadOnlyScalar<BitmapManaged>)BitmapManagedArray;
        }

        /// <summary>
        /// Writes eight values under the keys prefix + "_1" to prefix + "_8", so a prefix of "sel"
        /// gives "sel_1" to "sel_8". The bitmaps, MarkOnlyNonEmpty and
        /// BitmapManagedSuppressSelection are not written. SetObjectData reads the same keys with
        /// the same types.
        /// </summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 1.ToString(), (int)Orientation);
            info.AddSize(prefix + 2.ToString(), BitmapIconSizeTarget);
            info.AddPadding(prefix + 3.ToString(), Marker_);
            info.AddValue(prefix + 4.ToString(), (int)ColorChannels);
            info.AddColor(prefix + 5.ToString(), MarkerColor);
            info.AddValue(prefix + 6.ToString(), BitmapManagedMultiSelection);
            info.AddValue(prefix + 7.ToString(), UseDoubleClick);
            info.AddValue(prefix + 8.ToString(), Name);
        }
        /// <summary>
        /// The Orientation setter runs UpdateData only when the value changes. Marker_ and
        /// BitmapIconSizeTarget are written straight to their fields, so they reach the display at
        /// the next UpdateData.
        /// </summary>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            SuspendLayout();
            prefix += "_";
            Orientation = (Orientation)info.GetInt32(prefix + 1.ToString());
            BitmapIconSizeTarget = info.GetSize(prefix + 2.ToString());
            Marker_ = info.GetPadding(prefix + 3.ToString());
            ColorChannels = (ColorsRGB)info.GetInt32(prefix + 4.ToString());
            MarkerColor = info.GetColor(prefix + 5.ToString());
            BitmapManagedMultiSelection = info.GetBoolean(prefix + 6.ToString());
            UseDoubleClick = info.GetBoolean(prefix + 7.ToString());
            Name = info.GetString(prefix + 8.ToString());
            ResumeLayout();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The getter wraps the current array. The setter first unsubscribes from the old bitmaps
        /// so they stop forwarding changes, then stores the non-null entries, subscribes to them
        /// and rebuilds the display. It raises BitmapManagedArrayChange on every assignment, even
        /// when the content is unchanged.
        /// </summary>
        public ArrayReadOnlyScalar<BitmapManaged> BitmapManagedArray
        {
            get { return new ArrayReadOnlyScalar<BitmapManaged>(BitmapManaged_); }
            set
            {
                BitmapManaged_Disconnect();
                BitmapManaged_ = (value == null) ? new BitmapManaged[0] : value.ToArray().Remove(bmx => bmx == null);
                BitmapManaged_Connect();
                UpdateData();
                BitmapManagedArrayChange?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler BitmapManagedArrayChange;

        /// <summary>
        /// Raised with the changed bitmap as sender and its position in the current array as the
        /// index.
        /// </summary>
        public event EventHandlerWithIndex BitmapChanged;

        /// <summary>
        /// The getter returns the first marked index, or -1 when nothing is marked.
        /// </summary>
        public int BitmapManagedSelectedIndex
        {
            get
            {
                for (int i = 0; i < mrk_Bitmap.Length; i++)
                {
                    if (mrk_Bitmap[i].IsMarked) return i;
                }
                return -1;
            }
            // Marks only the entry at value; -1 or any index past the end unmarks everything.
            // MarkingByCode stops the change handler from re-marking entries this loop unmarks.
            set
            {
                MarkingByCode = true;
                try { for (int i = 0; i < mrk_Bitmap.Length; i++) mrk_Bitmap[i].IsMarked = (i == value); }
                finally { MarkingByCode = false; }
            }
        }
        public event EventHandler BitmapManagedSelectedIndexChanged;
        /// <summary>
        /// The first marked bitmap, or null when nothing is marked.
        /// </summary>
        public BitmapManaged BitmapManagedSelected()
        {
            int i = BitmapManagedSelectedIndex;
            return i < 0 || i >= BitmapManaged_.Length ? null : BitmapManaged_[i];
        }

        public virtual string Name
        {
            get => Name_;
            set
            {
                if (value == null) value = string.Empty;
                if (Name_ == value) return;
                Name_ = value;
                base.Name = value;
                NameChange?.Invoke(this, EventArgs.Empty);
            }
        }
        public virtual event EventHandler NameChange;

        public virtual string[] BitmapManagedArrayNameDefault => BitmapManaged_.Convert(bmx => bmx.Name);
        /// <summary>
        /// The getter lists every marked index in ascending order; the result is empty when nothing
        /// is marked.
        /// </summary>
        public ArrayReadOnlyScalar<int> BitmapManagedSelectedIndices
        {
            get
            {
                var mrk = new List<int>();
                for (int i = 0; i < mrk_Bitmap.Length; i++)
                {
                    if (mrk_Bitmap[i].IsMarked) mrk.Add(i);
                }
                return new ArrayReadOnlyScalar<int>(mrk.ToArray());
            }
            // Marks each listed index and unmarks the rest, and duplicates are harmless. An index
            // outside 0 to marker count - 1 makes the fltr assignment throw
            // IndexOutOfRangeException before any marker changes.
            set
            {
                var Idx = ~value;
                var fltr = new bool[mrk_Bitmap.Length];
                for (int i = 0; i < Idx.Length; i++) fltr[Idx[i]] = true;
                MarkingByCode = true;
                try { for (int i = 0; i < mrk_Bitmap.Length; i++) mrk_Bitmap[i].IsMarked = fltr[i]; }
                finally { MarkingByCode = false; }
            }
        }
        public bool BitmapManagedMultiSelection
        {
            get => BitmapManagedMultiSelection_;
            set
            {
                if (BitmapManagedMultiSelection_ == value) return;
                BitmapManagedMultiSelection_ = value;
                // Switching to single selection with several entries marked keeps only the first
                // one: marked {1, 3} becomes {1}, because the index setter re-marks the getter's
                // first hit and clears the others.
                if (!BitmapManagedMultiSelection_ && (BitmapManagedSelectedIndices.Length > 1)) BitmapManagedSelectedIndex = BitmapManagedSelectedIndex;
                BitmapManagedMultiSelectionChanged?.Invoke(this, e: EventArgs.Empty);
            }
        }
        public event EventHandler BitmapManagedMultiSelectionChanged;

        /// <summary>
        /// When true, UpdateMarkOnClick turns off click marking on every entry and unmarks all of
        /// them.
        /// </summary>
        public bool BitmapManagedSuppressSelection
        {
            get => BitmapManagedSuppressSelection_;
            set
            {
                if (BitmapManagedSuppressSelection_ == value) return;
                BitmapManagedSuppressSelection_ = value;
                UpdateMarkOnClick();
                BitmapManagedSuppressSelectionChanged?.Invoke(this, e: EventArgs.Empty);
            }
        }
        public event EventHandler BitmapManagedSuppressSelectionChanged;

        #endregion

        #region BitmapManagedArray

        /// <summary>
        /// Must run only after BitmapManaged_ holds the new array and after the old array was
        /// disconnected; otherwise one bitmap would forward each change twice.
        /// </summary>
        private void BitmapManaged_Connect()
        {
            if (BitmapManaged_ != null)
            {
                for (int i = 0; i < BitmapManaged_.Length; i++) BitmapManaged_[i].BitmapChanged += BitmapManagedArrayRef_BitmapChanged;
            }
        }
        private void BitmapManaged_Disconnect()
        {
            if (BitmapManaged_ != null)
            {
                for (int i = 0; i < BitmapManaged_.Length; i++) BitmapManaged_[i].BitmapChanged -= BitmapManagedArrayRef_BitmapChanged;
            }
        }
        /// <summary>
        /// Re-raises a bitmap's change with the bitmap as sender and its current position in the
        /// array as the index.
        /// </summary>
        private void BitmapManagedArrayRef_BitmapChanged(object sender, EventArgs e)
        {
            BitmapChanged?.Invoke(sender, new EventArgsWithIndex(BitmapManaged_.IndexOf(sender as BitmapManaged)));
        }

        #endregion

        #region Layout and Behavior

        /// <summary>
        /// A changed orientation rebuilds the entries through UpdateData. Failures are reported
        /// through ExceptionRequest instead of being thrown to the caller.
        /// </summary>
        public Orientation Orientation
        {
            get => Orientation_;
            set
            {
                try
                {
                    if (Orientation_ == value) return;
                    Orientation_ = value;
                    UpdateData();
                    OrientationChanged?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    ExceptionRequest(nameof(BitmapManagedSelectorWinCtrl) + '.' + nameof(Orientation) + "_set"
                        + ": Exception assigning controls orientation = '" + value.ToString() + "'.", ex);
                }
            }
        }
        public event EventHandler OrientationChanged;

        public ColorsRGB ColorChannels
        {
            get => ColorChannels_;
            set
            {
                // Undefined values and ColorsRGB.xxx become RGB before the comparison, so
                // assigning them while RGB is current raises no event.
                if (!Enum.IsDefined(typeof(ColorsRGB), value) || (value == ColorsRGB.xxx)) value = ColorsRGB.RGB;
                if (value == ColorChannels_) return;
                ColorChannels_ = value;
                UpdateColorChannels();
                ColorChannelsChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler ColorChannelsChanged;

        public Color MarkerColor
        {
            get => MarkerColor_;
            set
            {
                if (value == MarkerColor_) return;
                MarkerColor_ = value;
                // Updates the existing markers; markers created later get MarkerColor_ in
                // UpdateData.
                for (int i = 0; i < mrk_Bitmap.Length; i++) mrk_Bitmap[i].MarkerColor = MarkerColor_;
                MarkerColorChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler MarkerColorChanged;

        public bool UseDoubleClick
        {
            get => UseDoubleClick_;
            set
            {
                if (UseDoubleClick_ == value) return;
                UseDoubleClick_ = value;
                // Existing markers are updated here; new markers copy UseDoubleClick_ when
                // UpdateData creates them.
                for (int i = 0; i < mrk_Bitmap.Length; i++) mrk_Bitmap[i].UseDoubleClick = UseDoubleClick_;
                UseDoubleClickChanged?.Invoke(this, e: EventArgs.Empty);
            }
        }
        public event EventHandler UseDoubleClickChanged;

        public bool MarkOnlyNonEmpty
        {
            get => MarkOnlyNonEmpty_;
            set
            {
                if (MarkOnlyNonEmpty_ == value) return;
                MarkOnlyNonEmpty_ = value;
                UpdateMarkOnClick();
                MarkOnlyNonEmptyChanged?.Invoke(this, e: EventArgs.Empty);
            }
        }
        public event EventHandler MarkOnlyNonEmptyChanged;

        /// <summary>
        /// Gives each marker the same click permission for marking and unmarking, and unmarks any
        /// entry that may no longer be selected.
        /// </summary>
        private void UpdateMarkOnClick()
        {
            var MarkOnlyNonEmpty = this.MarkOnlyNonEmpty;
            for (int i = 0; i < mrk_Bitmap.Length; i++)
            {
                // An entry may be clicked only if it holds a non-empty bitmap, or MarkOnlyNonEmpty
                // is off, and selection is not suppressed.
                var allowed = ((MarkOnlyNonEmpty_) ? BitmapManagedArray[i].IsNotNullOrEmpty() : true) && !BitmapManagedSuppressSelection;
                mrk_Bitmap[i].MarkOnClick = allowed;
                mrk_Bitmap[i].UnmarkOnClick = allowed;
                MarkingByCode = true;
                // MarkingByCode lets this unmark stand; a user-style unmark in single-selection
                // mode would be undone by the change handler.
                try { if (!allowed) mrk_Bitmap[i].IsMarked = false; }
                finally { MarkingByCode = false; }
            }
        }

        #endregion
        #region Visuals

        /// <summary>
        /// Re-entry guard: layout changes made inside UpdateControl can raise events that call it
        /// again, and those nested calls return at once.
        /// </summary>
        private bool UpdateControlActive = false;
        /// <summary>
        /// Measures in two passes. The first sums the entry sizes with and without room for a
        /// scroll bar to decide on scrolling. The second sizes each marker to fill the control
        /// across the scroll direction and sets the image stretch factor. Exceptions are reported,
        /// and the finally block always resumes layout and clears the guard.
        /// </summary>
        private void UpdateControl()
        {
            if (UpdateControlActive) return;
            try
            {
                SuspendLayout();
                UpdateControlActive = true;

                int i;
                float Factor;        // Resizing factor for displayed bitmaps.
                ImageRegionControl picBox;

                // Determine full height of control.
                int ControlHeight = Height - 1;
                // One pixel is kept back from the width, as from the height above, so cells fit
                // inside the client area.
                int ControlWidth = Width - 1;

                // Determine total width and height of BitmapManaged collection.
                var TotalSize = Size.Empty;
                // Same sums as TotalSize, but the space for the crossing scroll bar is taken off
                // first; AutoScroll is switched on only when even this smaller total reaches the
                // control size.
                var TotalSizeScrollable = Size.Empty;
                for (i = 0; i < mrk_Bitmap.Length; i++)
                {
                    picBox = mrk_Bitmap[i].ClientControl as ImageRegionControl;
                    if (picBox.Image != null)
                    {
                        var aspectRatio = picBox.Image.Size.AspectRatio();
                        // A square image in a control 201 pixels high adds (200 - 12) * 1 + 6 =
                        // 194 to the total width with the default marker.
                        TotalSize.Width += (int)(((float)ControlHeight - Marker_.Vertical) * Math.Min(1f, aspectRatio)) + Marker_.Horizontal;
                        TotalSize.Height += (int)(((float)ControlWidth - Marker_.Horizontal) / Math.Max(1f, aspectRatio)) + Marker_.Vertical;

                        TotalSizeScrollable.Width += (int)(((float)ControlHeight - SystemInformation.HorizontalScrollBarHeight - Marker_.Vertical) * Math.Min(1f, aspectRatio)) + Marker_.Horizontal;
                        TotalSizeScrollable.Height += (int)(((float)ControlWidth - SystemInformation.VerticalScrollBarWidth - Marker_.Horizontal) / Math.Max(1f, aspectRatio)) + Marker_.Vertical;
                    }
                    else
                    {
                        // An entry with no image is counted as a square cell of the available
                        // height (or width), plus the marker padding.
                        TotalSize.Width += ControlHeight - Marker_.Vertical + Marker_.Horizontal;
                        TotalSize.Height += ControlWidth - Marker_.Horizontal + Marker_.Vertical;
                        TotalSizeScrollable.Width += ControlHeight - SystemInformation.HorizontalScrollBarHeight - Marker_.Vertical + Marker_.Horizontal;
                        TotalSizeScrollable.Height += ControlWidth - SystemInformation.VerticalScrollBarWidth - Marker_.Horizontal + Marker_.Vertical;
                    }
                }

                switch (Orientation)
                {
                    case Orientation.Horizontal:

                        // A horizontal scroll bar is shown only when the entries are at least as
                        // wide as the control, and it then takes its height away from the cells.
                        if (TotalSize.Width < Width)
                        {
                            HorizontalScroll.Visible = false;
                        }
                        else
                        {
                            ControlHeight -= SystemInformation.HorizontalScrollBarHeight;
                            HorizontalScroll.Visible = true;
                        }
                        HorizontalScroll.Enabled = true;
                        AutoScroll = (TotalSizeScrollable.Width >= Width);

                        VerticalScroll.Visible = false;
                        VerticalScroll.Enabled = false;

                        var BitmapHeight = ControlHeight - Marker_.Vertical;
                        // Starting at minus the scroll position keeps the current scroll offset
                        // when the entries are placed again.
                        var Left = -HorizontalScroll.Value;
                        for (i = 0; i < mrk_Bitmap.Length; i++)
                        {
                            picBox = mrk_Bitmap[i].ClientControl as ImageRegionControl;
                            if (picBox.Image != null)
                            {
                                var aspectRatio = picBox.Image.Size.AspectRatio();
                                // The marker spans the full cell height. For a square 256 x 256
                                // image with ControlHeight 200, BitmapHeight is 188, the marker is
                                // 194 x 200 and Factor is 188 / 256, about 0.73.
                                mrk_Bitmap[i].Size = new Size((int)(BitmapHeight * Math.Min(1f, aspectRatio)) + Marker_.Horizontal, ControlHeight);

                                // Source bitmap is expected to be tall or square: Tall or square stretch factor first, then wide ones.
                                if (aspectRatio < 1f) Factor = (float)BitmapHeight / picBox.Image.Height;
                                else Factor = (float)BitmapHeight / picBox.Image.Width;
                            }
                            else
                            {
                                // Empty entries get a square image area with no scaling.
                                mrk_Bitmap[i].Size = new Size(BitmapHeight + Marker_.Horizontal, ControlHeight);
                                Factor = 1f;
                            }

                            // The same factor on both axes keeps the image proportions.
                            picBox.StretchFactor = new PointF(Factor, Factor);
                            mrk_Bitmap[i].Location = new Point(Left, 0);
                            Left += mrk_Bitmap[i].Width;
                        }
                        break;

                    case Orientation.Vertical:

                        // Mirror of the horizontal case: a vertical scroll bar appears only when
                        // the stacked heights reach the control height, and it takes its width
                        // away from the cells.
                        if (TotalSize.Height < Height)
                        {
                            VerticalScroll.Visible = false;
                        }
                        else
                        {
                            ControlWidth -= SystemInformation.VerticalScrollBarWidth;
                            VerticalScroll.Visible = true;
                        }
                        VerticalScroll.Enabled = true;
                        AutoScroll = (TotalSizeScrollable.Height >= Height);

                        HorizontalScroll.Visible = false;
                        HorizontalScroll.Enabled = false;

                        var BitmapWidth = ControlWidth - Marker_.Horizontal;
                        // Entries are stacked from minus the vertical scroll position, so the
                        // current offset is kept.
                        var Top = -VerticalScroll.Value;
                        for (i = 0; i < mrk_Bitmap.Length; i++)
                        {
                            picBox = mrk_Bitmap[i].ClientControl as ImageRegionControl;
                            if (picBox.Image != null)
                            {
                                var aspectRatio = picBox.Image.Size.AspectRatio();
                                // The marker spans the full cell width, and its height comes from
                                // the image proportions plus the vertical marker padding.
                                mrk_Bitmap[i].Size = new Size(ControlWidth, (int)(BitmapWidth / Math.Max(1f, aspectRatio)) + Marker_.Vertical);

                                // Source bitmap is expected to be wide: Wide stretch factor.
                                if (aspectRatio > 1f) Factor = (float)BitmapWidth / picBox.Image.Width;
                                else Factor = (float)BitmapWidth / picBox.Image.Height;
                            }
                            else
                            {
                                // Empty entries get a square image area the width of the cell,
                                // with no scaling.
                                mrk_Bitmap[i].Size = new Size(ControlWidth, BitmapWidth + Marker_.Vertical);
                                Factor = 1f;
                            }

                            picBox.StretchFactor = new PointF(Factor, Factor);
                            mrk_Bitmap[i].Location = new Point(0, Top);
                            Top += mrk_Bitmap[i].Height;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionRequest(nameof(BitmapManagedSelectorWinCtrl) + '.' + nameof(UpdateControl) + ": Exception updating controls size and location.", ex);
            }
            finally
            {
                ResumeLayout();
                UpdateControlActive = false;
            }
        }
        private void UpdateControl(object sender, EventArgs args) => UpdateControl();
        private void UpdateColor(object sender, EventArgs args)
        {
            if (mrk_Bitmap != null)
            {
                // Entry backgrounds are the control's BackColor darkened by 16, so the image areas
                // stand out from the gaps.
                var backColor = BackColor.Darken(16);
                for (int i = 0; i < mrk_Bitmap.Length; i++) mrk_Bitmap[i].ClientControl.BackColor = backColor;
            }
        }

        /// <summary>
        /// Update bitmaps (bitmaps displayed may have changed).
        /// </summary>
        public void UpdateData()
        {
            // Suspend and resume are both tied to Loaded, so they stay paired within one call.
            if (Loaded) SuspendLayout();
            ImageRegionControl picBox;

            // Markers are added to or removed from Controls only when InvokeNecessary() returns
            // false.
            bool invokeNecessary = !InvokeNecessary();

            // Set the number of bitmaps.
            if (BitmapManaged_.Length == 0)
            {
                // No bitmaps: every marker is detached from the change handler, disposed and
                // dropped, leaving an empty array.
                for (int i = 0; i < mrk_Bitmap.Length; i++)
                {
                    if (invokeNecessary) Controls_Remove(mrk_Bitmap[i]);
                    mrk_Bitmap[i].IsMarkedChanged -= BitmapManagedSelectorWinCtrl_IsMarkedChanged;
                    mrk_Bitmap[i].Dispose();
                    mrk_Bitmap[i] = null;
                }
                mrk_Bitmap = new MarkerWinCtrl[0];
            }
            else if (mrk_Bitmap.Length < BitmapManaged_.Length)
            {
                // Creates only the missing markers and appends them, so existing markers keep
                // their mark state. Each new marker allows click marking and takes the current
                // color and double-click settings.
                var mrkTemp = new MarkerWinCtrl[BitmapManaged_.Length - mrk_Bitmap.Length];
                for (int i = 0; i < mrkTemp.Length; i++)
                {
                    picBox = new ImageRegionControl();
                    // Each image control gets its own context menu, which lets
                    // ContextMenuStrip_SenderToIndex map a menu back to its entry.
                    picBox.ContextMenuStrip = ContextMenuStripNew(ImageRegionControl_ContextMenuStrip_Opening);
                    mrkTemp[i] = new MarkerWinCtrl(picBox)
                        { MarkerColor = MarkerColor_, UseDoubleClick = UseDoubleClick_, MarkOnClick = true, UnmarkOnClick = true };
                    mrkTemp[i].IsMarkedChanged += BitmapManagedSelectorWinCtrl_IsMarkedChanged;
                    if (invokeNecessary) Controls_Add(mrkTemp[i]);
                }
                mrk_Bitmap = mrk_Bitmap.Append(mrkTemp);
            }
            else if (mrk_Bitmap.Length > BitmapManaged_.Length)
            {
                // Surplus markers at the end are removed, detached, disposed and cut off, so the
                // marker count matches the bitmap count again.
                for (int i = BitmapManaged_.Length; i < mrk_Bitmap.Length; i++)
                {
                    Controls_Remove(mrk_Bitmap[i]);
                    mrk_Bitmap[i].IsMarkedChanged -= BitmapManagedSelectorWinCtrl_IsMarkedChanged;
                    mrk_Bitmap[i].Dispose();
                    mrk_Bitmap[i] = null;
                }
                mrk_Bitmap = mrk_Bitmap.Section(0, BitmapManaged_.Length);
            }

            // Update bitmaps.
            for (int i = 0; i < mrk_Bitmap.Length; i++)
            {
                // Each marker gets the current padding, which applies any Marker_ value restored
                // by SetObjectData.
                mrk_Bitmap[i].Marker = Marker_;
                picBox = mrk_Bitmap[i].ClientControl as ImageRegionControl;
                if (BitmapManaged_[i].IsNotNullOrEmpty())
                {
                    // The image is a copy resampled to the icon box, so layout scaling starts from
                    // at most 256 pixels per side by default.
                    picBox.Image = BitmapManaged_[i].BitmapUserSize(BitmapIconSize(BitmapManaged_[i].Size));
                    // Anchors the image at its centre, so scaling and panning keep it centred in
                    // the cell.
                    picBox.ReferencePoint = DrawingFormsExtensions.Point(picBox.Image.Size.ToRectangle(), ContentAlignment.MiddleCenter);
                    picBox.ReferenceAlignment = ContentAlignment.MiddleCenter;
                    picBox.PaintBackground = true;
                    picBox.BorderStyle = BorderStyle.FixedSingle;
                    picBox.ColorChannels = ColorChannels;
                }
                else
                {
                    picBox.Image = null;
                }
                // Adds markers that are not yet in Controls, including those that existed before
                // the control could add them.
                if (invokeNecessary && !Controls.Contains(mrk_Bitmap[i])) Controls_Add(mrk_Bitmap[i]);
            }

            // Order matters: click permissions and tooltips need the final marker count, and
            // layout needs the images loaded because cell sizes depend on their proportions.
            UpdateMarkOnClick();
            UpdateBitmapManagedToolTips();
            UpdateControl();
            if (Loaded) ResumeLayout();
        }

        #region ToolTip

        public void UpdateBitmapManagedToolTips()
        {
            for (int i = 0; i < mrk_Bitmap.Length; i++) UpdateBitmapManagedToolTips(i);
        }
        /// <summary>
        /// With nothing marked the index is -1, which the guard below ignores.
        /// </summary>
        public void UpdateBitmapManagedSelectedToolTip()
        {
            UpdateBitmapManagedToolTips(BitmapManagedSelectedIndex);
        }
        private void UpdateBitmapManagedToolTips(int Index)
        {
            // Indices outside the bitmap array are ignored.
            if (Index < 0 || !(Index < BitmapManaged_.Length)) return;
            mrk_Bitmap[Index].Marker = Marker_;
            var picBox = mrk_Bitmap[Index].ClientControl as ImageRegionControl;
            if (BitmapManaged_[Index].IsNotNullOrEmpty())
            {
                // Builds a multi-line caption with the name, size, pixel format, resolution, file
                // path or "N/A", source and origin.
                string strOut = "Image: '" + BitmapManaged_[Index].Name + "'"
                    + "\nSize: " + ImageToolBase.ToStringConverter_Size(BitmapManaged_[Index].Size)
                    + "\nQuality: " + BitmapManaged_[Index].ImageContext.ImageInfo.PixelFormat.DisplayName()
                        + ",  " + ImageToolBase.ToStringConverter_Resolution(BitmapManaged_[Index].ImageContext.ImageInfo.Resolution)
                    + "\nFile: " + ((BitmapManaged_[Index].Uri != null) ? BitmapManaged_[Index].Uri.AbsoluteOrFilePath() : "N/A")
                    + "\nSource: " + BitmapManaged_[Index].ImageContext.SourceInfo?.ToString() + "N/A".If(BitmapManaged_[Index].ImageContext.SourceInfo == null)
                    + "\nOrigin: " + BitmapManaged_[Index].Origin;
                if (BitmapManaged_[Index].ImageContext.ImageInfo.IsNotNullAndValid())
                {
                    var ii = BitmapManaged_[Index].ImageContext.ImageInfo;
                    // Adds one line per channel in the value range, labelled with the first letter
                    // of the channel's display name and formatted in the standard unit of its unit
                    // id.
                    strOut += "\nValue ranges: " + ii.Range.ToIndexArray().Convert(ccx => $"\n  {ccx.DisplayName()[0]}: {ii.Range[ccx].ToStringConverter(UnitSystem[ii.UnitId[ccx]].Standard)}").Concat();
                }
                // The position is 1-based: the third of five bitmaps shows "Index: 3 of 5".
                strOut = strOut + "\nIndex: " + (Index + 1).ToString() + " of " + BitmapManaged_.Length.ToString();
                picBox.ToolTip_Caption = strOut;
            }
            else
            {
                // Empty entries get a short caption with their 1-based position, and their image
                // is cleared.
                picBox.ToolTip_Caption = "Image: Empty\nPosition: #" + (Index + 1).ToString() + " of " + BitmapManaged_.Length.ToString();
                picBox.Image = null;
            }
        }
        private void UpdateColorChannels()
        {
            for (int i = 0; i < mrk_Bitmap.Length; i++)
                (mrk_Bitmap[i].ClientControl as ImageRegionControl).ColorChannels = ColorChannels;
        }

        /// <summary>
        /// Fits the bitmap's proportions into BitmapIconSizeTarget. With the default 256 x 256
        /// target, a square bitmap becomes 256 x 256; the first branch sets the height to the
        /// target and scales the width, the second sets the width and scales the height.
        /// </summary>
        private Size BitmapIconSize(Size BitmapSize)
        {
            var aspectRatio = BitmapSize.AspectRatio();
            if (aspectRatio < 1f)
                return new Size((int)(BitmapIconSizeTarget.Height * aspectRatio), BitmapIconSizeTarget.Height);
            else
                return new Size(BitmapIconSizeTarget.Width, (int)(BitmapIconSizeTarget.Width / aspectRatio));
        }

        #endregion
        /// <summary>
        /// Finds the entry whose image control owns the given context menu, which is the sender
        /// passed to ContextMenuStrip_Image_Opening.
        /// </summary>
        public int ContextMenuStrip_SenderToIndex(object sender) => mrk_Bitmap.IndexOfFirst(mcx => Equals(mcx.ClientControl.ContextMenuStrip, sender));
        /// <summary>
        /// Takes a point in this control's client coordinates. With markers 194 pixels wide
        /// starting at x = 0, the point (200, 50) hits index 1; -1 means no marker contains the
        /// point.
        /// </summary>
        public int HitTestBitmapManagedIndex(Point PosClient)
        {
            for (int i = 0; i < mrk_Bitmap.Length; i++)
            {
                if (mrk_Bitmap[i].ClientRectangle.Shift(mrk_Bitmap[i].Location).Contains(PosClient)) return i;
            }
            return -1;
        }
        public event CancelEventHandler ContextMenuStrip_Image_Opening;
        /// <summary>
        /// Clears the menu so subscribers rebuild it for the entry clicked, and cancels opening
        /// when no subscriber added items, so no empty menu is shown.
        /// </summary>
        private void ImageRegionControl_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            var contextMenuStrip = sender as ContextMenuStrip;
            var mnuItems = contextMenuStrip.Items;
            mnuItems.Clear();
            ContextMenuStrip_Image_Opening?.Invoke(sender, e);
            if (mnuItems.Count == 0) e.Cancel = true;
        }

        #endregion

        /// <summary>
        /// Re-entry guard for the handler below, which changes other markers and so raises this
        /// event again.
        /// </summary>
        private bool BitmapManagedSelectorWinCtrl_IsMarkedChanged_Active = false;
        /// <summary>
        /// Set while this control changes markers itself, so those unmarks are kept.
        /// </summary>
        private bool MarkingByCode = false;
        /// <summary>
        /// In single-selection mode this handler keeps exactly one entry marked. A user unmark is
        /// undone, and any other change clears every marker except the sender. In multi-selection
        /// mode it changes nothing.
        /// </summary>
        private void BitmapManagedSelectorWinCtrl_IsMarkedChanged(object sender, EventArgs e)
        {
            if (BitmapManagedSelectorWinCtrl_IsMarkedChanged_Active) return;
            try
            {
                BitmapManagedSelectorWinCtrl_IsMarkedChanged_Active = true;
                if (!BitmapManagedMultiSelection)
                {
                    // A user click that would leave nothing selected is reversed; the early return
                    // also skips BitmapManagedSelectedIndexChanged, since nothing changed.
                    if (!(sender as MarkerWinCtrl).IsMarked && !MarkingByCode)
                    {
                        (sender as MarkerWinCtrl).IsMarked = true;
                        return;
                    }
                    else
                    {
                        // Unmarks all other entries. Their own change events return at once
                        // because the guard is set.
                        for (int i = 0; i < mrk_Bitmap.Length; i++)
                        {
                            if (!(mrk_Bitmap[i] == sender)) mrk_Bitmap[i].IsMarked = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionRequest(nameof(BitmapManagedSelectorWinCtrl) + '.' + nameof(BitmapManagedSelectorWinCtrl_IsMarkedChanged) + ": Exception changing marked control.", ex);
            }
            finally
            {
                BitmapManagedSelectorWinCtrl_IsMarkedChanged_Active = false;
            }
            // Raised once per outer change, after the guard is cleared; nested and early-return
            // calls do not raise it.
            BitmapManagedSelectedIndexChanged?.Invoke(this, e: EventArgs.Empty);
        }
    }

    #region Dialog

    /// <summary>
    /// Input dialog for selecting a BitmapManaged.
    /// </summary>
    public class BitmapManagedSelectorDialog : InputDialog
    {
        /// <summary>
        /// Forces single selection and starts with OK disabled until an entry is marked.
        /// </summary>
        public BitmapManagedSelectorDialog()
            : base(new BitmapManagedSelectorWinCtrl())            
        {
            BitmapManagedSelectorWinCtrl.BitmapManagedMultiSelection = false;
            BitmapManagedSelectorWinCtrl.ToolTip_Active = true;

            Text = "Bitmap selector";
            // The dialog takes 80 % of the primary monitor's maximized window width and 40 % of
            // its height.
            Size = new SizeF(0.8f * SystemInformation.PrimaryMonitorMaximizedWindowSize.Width,
                0.4f * SystemInformation.PrimaryMonitorMaximizedWindowSize.Height).ToSize();

            InputWinCtrl.ButtonOK_Enabled = false;
            BitmapManagedSelectorWinCtrl.BitmapManagedSelectedIndexChanged += BitmapManagedSelectorWinCtrl_BitmapManagedSelectedIndexChanged;
        }

        /// <summary>
        /// The wrapped selector, reached through the input control's ClientControl.
        /// </summary>
        public BitmapManagedSelectorWinCtrl BitmapManagedSelectorWinCtrl => InputWinCtrl.ClientControl as BitmapManagedSelectorWinCtrl;

        public ArrayReadOnlyScalar<BitmapManaged> BitmapManagedArray
        {
            get => BitmapManagedSelectorWinCtrl.BitmapManagedArray;
            set => BitmapManagedSelectorWinCtrl.BitmapManagedArray = value;
        }
        public event EventHandler BitmapManagedArrayChange
        {
            add => BitmapManagedSelectorWinCtrl.BitmapManagedArrayChange += value;
            remove => BitmapManagedSelectorWinCtrl.BitmapManagedArrayChange -= value;
        }

        public BitmapManaged BitmapManagedSelected => BitmapManagedSelectorWinCtrl.BitmapManagedSelected();

        public int BitmapManagedSelectedIndex
        {
            get => BitmapManagedSelectorWinCtrl.BitmapManagedSelectedIndex;
            set => BitmapManagedSelectorWinCtrl.BitmapManagedSelectedIndex = value;
        }
        public event EventHandler BitmapManagedSelectedIndexChanged
        {
            add => BitmapManagedSelectorWinCtrl.BitmapManagedSelectedIndexChanged += value;
            remove => BitmapManagedSelectorWinCtrl.BitmapManagedSelectedIndexChanged -= value;
        }

        private void BitmapManagedSelectorWinCtrl_BitmapManagedSelectedIndexChanged(object sender, EventArgs e)
        {
            // OK is enabled exactly while some entry is marked.
            InputWinCtrl.ButtonOK_Enabled = (BitmapManagedSelectorWinCtrl.BitmapManagedSelectedIndex >= 0);
        }
    }
    #endregion
}
