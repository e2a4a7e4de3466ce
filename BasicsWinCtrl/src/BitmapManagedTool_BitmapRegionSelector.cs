/*
 * Manages the frames (BitmapRegionSelector regions) of the edited image: it adds new or pasted
 * frames, centres them, copies one to the clipboard and deletes them all. The Frames setter stores
 * each new frame array; it passes the tool's client control, stretch factor and lock state to
 * every frame and writes the array to the image and to the base class. The menus are built on
 * demand from the current image, frames and lock state. The frame colour is the only setting that
 * is copied and serialized.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Creates, centres, copies and deletes the frames (regions of interest) of the image.
    /// </summary>
    [DisplayName("Frame management")]
    [DisplayIconName("Frames")]
    [Description("Create, edit, center, copy and delete frames (regions of interest).")]
    [ImageToolExclusive]
    [ImageToolReadOnly]
    [ImageToolFramesProvider]
    public class BitmapManagedTool_BitmapRegionSelector : BitmapManagedToolBase, IBitmapManagedTool, IBitmapRegionSelectorArrayRef, IContextMenuStripItemsRef
    {
        /// <summary>
        /// Written as the first serialized value; SetObjectData reads it back but does not branch
        /// on it.
        /// </summary>
        private const int ClassVersion = 0;

        private Control ClientControl_;
        /// <summary>
        /// Colour given to each frame that is added through FrameAdd.
        /// </summary>
        private Color FrameColor_ = Color.Blue;

        public BitmapManagedTool_BitmapRegionSelector() { }
        /// <summary>
        /// Copies only the frame colour from From.
        /// </summary>
        public BitmapManagedTool_BitmapRegionSelector(BitmapManagedTool_BitmapRegionSelector From)
        {
            FrameColor_ = From.FrameColor_;
        }

        #region Clipboard

        /// <summary>
        /// True when the clipboard holds a frame.
        /// </summary>
        public static bool FramesCopyFromClipboardAvailable()
        {
            // The clipboard format name is the full type name of BitmapRegionSelector; any
            // exception while asking the clipboard counts as no frame available.
            try { return Clipboard.ContainsData(typeof(BitmapRegionSelector).FullName); }
            catch (Exception) { return false; }
        }

        public void FramesCopyToClipboard()
        {
            // Only the first frame is copied, serialized to bytes under the same format name that
            // the paste checks.
            BitmapRegionSelector[] brs = ~Frames;
            if (brs.LengthSafe() == 0) return;
            Clipboard.SetData(typeof(BitmapRegionSelector).FullName, RecurSerializable.SerializeToMem(brs[0]));
            ProgressStatusRequest("Clipboard copy: " + ToStringConverter_Rectangle(brs[0].Frame) + ".");
        }

        public void FramesCopyFromClipboard()
        {
            if (!FramesCopyFromClipboardAvailable()) return;
            // Data under that format that is not a byte array is ignored.
            if (Clipboard.GetData(typeof(BitmapRegionSelector).FullName) is byte[] bdata)
            {
                BitmapRegionSelector brs = RecurSerializable.DeserializeFromMem(bdata) as BitmapRegionSelector;
                // A pasted frame goes through FrameAdd, so it gets this tool's colour and the
                // setter's control, stretch and lock settings.
                if (brs != null) FrameAdd(brs);
            }
        }

        #endregion

        #region Frames

        public override ArrayReadOnlyScalar<BitmapRegionSelector> Frames
        {
            // Reads the image's frames when an image is loaded, otherwise the array kept by the
            // base class.
            get { return BitmapManaged.IsNotNullOrEmpty() ? BitmapManaged.Frames : base.Frames; }
            set
            {
                // A null value is stored as an empty array.
                if (value == null) value = new BitmapRegionSelector[0];
                BitmapRegionSelector[] brs = ~value;
                for (int i = 0; i < brs.Length; i++)
                {
                    // Every frame is bound to the current control and stretch factor, and it can
                    // be dragged only while the tool is unlocked.
                    brs[i].ClientControl = ClientControl;
                    brs[i].StretchFactor = StretchFactor;
                    brs[i].FrameDraggingAllowed = !Lock;
                }
                // The array goes to the image when one is loaded and to the base class in every
                // case, so the getter finds it either way.
                if (BitmapManaged.IsNotNullOrEmpty()) BitmapManaged.Frames = brs;
                base.Frames = brs;
            }
        }

        /// <summary>
        /// Adds a frame to the image.
        /// </summary>
        public void FrameAdd(BitmapRegionSelector Frame)
        {
            if (Frame == null) return;
            // The caller's object itself is recoloured and stored, not a copy.
            Frame.FrameColor = FrameColor_;
            Frames = (~Frames).Append(Frame);
            ProgressStatusRequest("Frame added: " + ToStringConverter_Rectangle(Frame.Frame) + ".");
        }

        /// <summary>
        /// New frame of the given shape in the middle of the image, half its size.
        /// </summary>
        public BitmapRegionSelector FrameNew(BitmapRegionSelector.Shapes Shape)
        {
            // Without an image a 100 x 100 size is assumed. For a 640 x 480 image the frame is x
            // 160, y 120, width 320, height 240, centred and half the size.
            SizeF sz = BitmapManaged.IsNotNullOrEmpty() ? (SizeF)BitmapManaged.Size : new SizeF(100, 100);
            return new BitmapRegionSelector
            {
                Frame = new RectangleF(0.25f * sz.Width, 0.25f * sz.Height, 0.5f * sz.Width, 0.5f * sz.Height),
                Shape = Shape,
            };
        }

        /// <summary>
        /// Moves every frame to the image centre in the given directions.
        /// </summary>
        public void FramesCenter(FrameAdjustmentDirections Direction)
        {
            if (BitmapManaged.IsNullOrEmpty()) return;
            // The frames are changed in place rather than through the Frames setter.
            // AdjustToCenter computes each new rectangle from the direction and the image size.
            BitmapRegionSelector[] brs = ~Frames;
            for (int i = 0; i < brs.Length; i++)
                brs[i].Frame = Direction.AdjustToCenter(brs[i].Frame, BitmapManaged.Size);
        }

        public void FramesDeleteAll()
        {
            // An empty array through the setter clears the frames of both the image and the base
            // class.
            Frames = new BitmapRegionSelector[0];
            ProgressStatusRequest("All frames deleted.");
        }

        #endregion

        #region Client control

        public override Control ClientControl
        {
            get { return ClientControl_; }
            set
            {
                // The opening forwarder moves from the old control's context menu to the new
                // one's, if that control has one.
                if (ClientControl_ == value) return;
                if (ClientControl_ != null && ClientControl_.ContextMenuStrip != null) ClientControl_.ContextMenuStrip.Opening -= ClientControl_ContextMenuStrip_Opening_Forward;
                ClientControl_ = value;
                if (ClientControl_ != null && ClientControl_.ContextMenuStrip != null) ClientControl_.ContextMenuStrip.Opening += ClientControl_ContextMenuStrip_Opening_Forward;
                BitmapRegionSelector[] brs = ~Frames;
                // Every current frame is given the new control as well.
                for (int i = 0; i < brs.Length; i++) brs[i].ClientControl = value;
                ClientControlChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public override event EventHandler ClientControlChanged;

        /// <summary>
        /// Raised when the context menu of the client control opens.
        /// </summary>
        public event CancelEventHandler ClientControl_ContextMenuStrip_Opening;

        /// <summary>
        /// The CancelEventArgs is passed on unchanged, so a subscriber can cancel the opening of
        /// the menu.
        /// </summary>
        private void ClientControl_ContextMenuStrip_Opening_Forward(object sender, CancelEventArgs e)
        {
            ClientControl_ContextMenuStrip_Opening?.Invoke(sender, e);
        }

        #endregion

        #region Tool strip

        public override event EventHandler ToolStripBarItemsOpening;

        public override ToolStripItem[] ToolStripBarItems(IconSize ImageSize)
        {
            ToolStripMenuItem mi = new ToolStripSelectorItem(Resources.Icons.PreDef.Frames.ToBitmap(ImageSize));
            mi.ToolTipText = "Frame management" + "\n" + "Create, center, copy and delete frames." + "\n" + ToolTipText_RightClick;
            // The drop-down is rebuilt on each opening so the enabled states match the current
            // image, frames and lock. The "..." entry below only gives it something to open.
            mi.DropDownOpening += (sender, args) =>
            {
                mi.DropDownItems.Clear();
                mi.DropDownItems.AddRange(ContextMenuStripItems(mi));
                ToolStripBarItemsOpening?.Invoke(sender, args);
            };
            mi.DropDownItems.Add(new ToolStripMenuItem("..."));
            return new ToolStripItem[] { mi };
        }

        public override ToolStripItem[] ContextMenuStripItems(ToolStripItem sender)
        {
            // Both states are computed once per build and used by all the entries.
            bool HaveImage = BitmapManaged.IsNotNullOrEmpty();
            bool HaveFrames = (~Frames).LengthSafe() > 0;
            ToolStripMenuItem center = new ToolStripMenuItem("Center frames") { Enabled = HaveImage && HaveFrames };
            // One centring entry per FrameAdjustmentDirections value; dx is the value that the
            // entry passes to FramesCenter.
            foreach (FrameAdjustmentDirections d in Enum.GetValues(typeof(FrameAdjustmentDirections)))
            {
                FrameAdjustmentDirections dx = d;
                center.DropDownItems.Add(new ToolStripMenuItem(dx.DisplayName(), dx.ToIconBitmap(ToolStripMenuItemIconSize), (ss, ee) => FramesCenter(dx)));
            }
            return new ToolStripItem[]
            {
                new ToolStripMenuItem("New rectangular frame", null, (ss, ee) => FrameAdd(FrameNew(BitmapRegionSelector.Shapes.Rectangle))) { Enabled = HaveImage && !Lock },
                center,
                new ToolStripMenuItem("Copy frame to clipboard", null, (ss, ee) => FramesCopyToClipboard()) { Enabled = HaveFrames },
                new ToolStripMenuItem("Paste frame from clipboard", null, (ss, ee) => FramesCopyFromClipboard()) { Enabled = HaveImage && !Lock && FramesCopyFromClipboardAvailable() },
                new ToolStripMenuItem("Delete all frames", null, (ss, ee) => FramesDeleteAll()) { Enabled = HaveFrames && !Lock },
            };
        }

        #endregion

        #region IRecurSerializable

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // The keys are prefix_0 for the version and prefix_1 for the colour; SetObjectData
            // must read them under the same keys.
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            RecurSerializableDrawing.AddColor(info, prefix + 1.ToString(), FrameColor_);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // The version is read and discarded.
            info.GetInt32(prefix + 0.ToString());
            FrameColor_ = RecurSerializableDrawing.GetColor(info, prefix + 1.ToString());
        }

        #endregion
    }
}
