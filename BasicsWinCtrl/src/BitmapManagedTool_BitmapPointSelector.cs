/*
 * Lets the user create, pick, drag and delete the fiducials (BitmapPointSelector objects) in the
 * image's Fiducials array with the mouse on the client control. The ClientControl setter hooks
 * mouse handlers that map control coordinates to image coordinates through IImageHitTest. A click
 * then selects the nearest fiducial via HitTest and starts a drag if its type is movable, or adds
 * a new fiducial via FiducialAdd while IsPointSetting is on. MouseDown sets the Dragging flag,
 * MouseMove moves the selection only while it is set, and MouseUp clears it. Replacing the image
 * clears the selection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Sets, selects, moves and deletes the fiducials (point selectors) of the image.
    /// </summary>
    [DisplayName("Fiducial management")]
    [DisplayIconName("BitmapPointerRegion")]
    [Description("Create, select, move and delete fiducials.")]
    [ImageToolExclusive]
    [ImageToolReadOnly]
    public class BitmapManagedTool_BitmapPointSelector : BitmapManagedToolBase, IBitmapManagedTool
    {
        /// <summary>
        /// Hit radius in screen pixels; HitTest divides it by the horizontal stretch factor to get
        /// a radius in image pixels.
        /// </summary>
        private const int HitPix = 5;

        /// <summary>
        /// Every value of the PointTypes enum, as a new array on each read; it is the default of
        /// PointTypesMovable, so any type can be dragged unless this is narrowed.
        /// </summary>
        private static BitmapPointSelector.PointTypes[] PointTypesAll => (BitmapPointSelector.PointTypes[])Enum.GetValues(typeof(BitmapPointSelector.PointTypes));

        public BitmapManagedTool_BitmapPointSelector()
        {
            // A fiducial of the previous image must not stay selected once the image is replaced.
            BitmapManagedChanged += (ss, ee) => FiducialSelected = null;
        }
        /// <summary>
        /// Copies only the three settings, and the two arrays are shared with From, not duplicated;
        /// this() still hooks the image-change handler.
        /// </summary>
        public BitmapManagedTool_BitmapPointSelector(BitmapManagedTool_BitmapPointSelector From) : this()
        {
            HideWhenLocked = From.HideWhenLocked;
            PointTypesCreatable = From.PointTypesCreatable;
            PointTypesMovable = From.PointTypesMovable;
        }

        /// <summary>
        /// Fiducials are hidden while the tool is locked.
        /// </summary>
        public bool HideWhenLocked { get; set; } = true;

        /// <summary>
        /// Types of fiducials a click creates (the first one is used).
        /// </summary>
        public BitmapPointSelector.PointTypes[] PointTypesCreatable { get; set; } = new BitmapPointSelector.PointTypes[] { BitmapPointSelector.PointTypes.FiducialGeneral };

        /// <summary>
        /// Types of fiducials that may be moved.
        /// </summary>
        public BitmapPointSelector.PointTypes[] PointTypesMovable { get; set; } = PointTypesAll;

        /// <summary>
        /// Template of new fiducials of type <see cref="BitmapPointSelector.PointTypes.FiducialTemplate"/>.
        /// </summary>
        public BitmapPointSelector_FiducialTemplate FiducialTemplate { get; set; }

        /// <summary>
        /// True: a click beside the fiducials creates a new one.
        /// </summary>
        public bool IsPointSetting { get; set; }

        private BitmapPointSelector FiducialSelected_;
        public BitmapPointSelector FiducialSelected
        {
            get { return FiducialSelected_; }
            set
            {
                // Assigning the already selected fiducial again raises no FiducialSelectedChanged.
                if (FiducialSelected_ == value) return;
                FiducialSelected_ = value;
                FiducialSelectedChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler FiducialSelectedChanged;
        public event EventHandler FiducialSelectedPointChanged;
        public event EventHandler FiducialsAddedOrRemoved;
        public event EventHandler ToolStripBarItem_Selector_Opening;

        /// <summary>
        /// The fiducial within a few pixels of Location (pixel coordinates), null if none.
        /// </summary>
        public BitmapPointSelector HitTest(PointF Location)
        {
            if (BitmapManaged.IsNullOrEmpty()) return null;
            BitmapPointSelector best = null;
            // Search radius in image pixels: at a stretch factor of 2 the 5 screen pixels become
            // 2.5 image pixels. The 0.01 floor keeps a zero factor from dividing by zero, giving
            // at most 500.
            double dbest = HitPix / Math.Max(0.01, StretchFactor.X);
            foreach (BitmapPointSelector bps in ~BitmapManaged.Fiducials)
            {
                double d = Math.Sqrt((bps.Point.X - Location.X) * (bps.Point.X - Location.X) + (bps.Point.Y - Location.Y) * (bps.Point.Y - Location.Y));
                // Each fiducial at or within the current best distance replaces it, so the nearest
                // one inside the radius wins; on equal distance the later one wins because of <=.
                if (d <= dbest) { dbest = d; best = bps; }
            }
            return best;
        }

        /// <summary>
        /// Adds a fiducial of the first creatable type at Location.
        /// </summary>
        public BitmapPointSelector FiducialAdd(PointF Location)
        {
            // Nothing is created without an image, while locked, or when no creatable type is set;
            // null tells the caller that nothing was added.
            if (BitmapManaged.IsNullOrEmpty() || Lock || PointTypesCreatable.LengthSafe() == 0) return null;
            BitmapPointSelector.PointTypes type = PointTypesCreatable[0];
            // A template-type fiducial starts as a copy of FiducialTemplate when one is set,
            // otherwise as a fresh selector; its type and point are overwritten below in both
            // cases.
            BitmapPointSelector bps = type == BitmapPointSelector.PointTypes.FiducialTemplate && FiducialTemplate != null
                ? FiducialTemplate.CloneSmart() as BitmapPointSelector
                : new BitmapPointSelector();
            bps.PointType = type;
            bps.Point = Location;
            // A new array with the fiducial appended is assigned to the image's Fiducials property
            // rather than the old array being changed.
            BitmapManaged.Fiducials = (~BitmapManaged.Fiducials).Append(bps);
            FiducialsAddedOrRemoved?.Invoke(this, EventArgs.Empty);
            // The new fiducial becomes the selection, so a following drag or delete acts on it.
            FiducialSelected = bps;
            return bps;
        }

        /// <summary>
        /// Removes the selected fiducial by reference comparison, then clears the selection before
        /// FiducialsAddedOrRemoved is raised, so listeners of that event already see no selection.
        /// </summary>
        public void FiducialSelectedDelete()
        {
            if (FiducialSelected == null || BitmapManaged.IsNullOrEmpty() || Lock) return;
            BitmapManaged.Fiducials = (~BitmapManaged.Fiducials).Filter(bpsx => bpsx != FiducialSelected);
            FiducialSelected = null;
            FiducialsAddedOrRemoved?.Invoke(this, EventArgs.Empty);
        }

        #region Client control

        private Control ClientControl_;
        /// <summary>
        /// True from a MouseDown on a movable fiducial until the next MouseUp.
        /// </summary>
        private bool Dragging = false;

        public override Control ClientControl
        {
            get { return ClientControl_; }
            set
            {
                // The three handlers move from the old control to the new one, so they are not
                // hooked twice and stop listening on a control that is no longer used.
                if (ClientControl_ == value) return;
                if (ClientControl_ != null)
                {
                    ClientControl_.MouseDown -= ClientControl_MouseDown;
                    ClientControl_.MouseMove -= ClientControl_MouseMove;
                    ClientControl_.MouseUp -= ClientControl_MouseUp;
                }
                ClientControl_ = value;
                if (ClientControl_ != null)
                {
                    ClientControl_.MouseDown += ClientControl_MouseDown;
                    ClientControl_.MouseMove += ClientControl_MouseMove;
                    ClientControl_.MouseUp += ClientControl_MouseUp;
                }
                ClientControlChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public override event EventHandler ClientControlChanged;

        /// <summary>
        /// Without an IImageHitTest control the default ImageHitTestInfo is returned, and the
        /// handlers go by its Valid flag.
        /// </summary>
        private ImageHitTestInfo HitInfo(MouseEventArgs e) => ClientControl_ is IImageHitTest ? (ClientControl_ as IImageHitTest).ImageHitTest(e.Location) : new ImageHitTestInfo();

        private void ClientControl_MouseDown(object sender, MouseEventArgs e)
        {
            // Only an unlocked left click selects, drags or creates.
            if (Lock || e.Button != MouseButtons.Left) return;
            ImageHitTestInfo hti = HitInfo(e);
            if (!hti.Valid) return;
            BitmapPointSelector hit = HitTest(hti.ImageLocation);
            if (hit != null)
            {
                FiducialSelected = hit;
                // Any fiducial type can be selected, but a drag only starts when its type is
                // listed in PointTypesMovable.
                Dragging = PointTypesMovable.IndexOfFirst(ptx => ptx == hit.PointType) >= 0;
            }
            else if (IsPointSetting) FiducialAdd(hti.ImageLocation);
        }

        private void ClientControl_MouseMove(object sender, MouseEventArgs e)
        {
            // Without a drag in progress or a selection, moving the mouse does nothing.
            if (!Dragging || FiducialSelected == null) return;
            ImageHitTestInfo hti = HitInfo(e);
            if (!hti.Valid) return;
            // The fiducial follows the cursor in image coordinates, and
            // FiducialSelectedPointChanged is raised on every move step.
            FiducialSelected.Point = hti.ImageLocation;
            FiducialSelectedPointChanged?.Invoke(this, EventArgs.Empty);
        }

        private void ClientControl_MouseUp(object sender, MouseEventArgs e)
        {
            // The release of any button ends the drag.
            Dragging = false;
        }

        #endregion

        #region Tool strip

        public override event EventHandler ContextMenuStripItemOpening;

        public override ToolStripItem[] ToolStripBarItems(IconSize ImageSize)
        {
            // The drop-down is rebuilt from ContextMenuStripItems each time it opens, so enabled
            // and checked states match the current lock, selection and point-setting mode.
            ToolStripMenuItem mi = new ToolStripSelectorItem(Resources.Icons.PreDef.BitmapPointerRegion.ToBitmap(ImageSize));
            mi.ToolTipText = "Fiducial management" + "\n" + "Click into the image to set or select fiducials." + "\n" + ToolTipText_RightClick;
            mi.DropDownOpening += (ss, ee) =>
            {
                mi.DropDownItems.Clear();
                mi.DropDownItems.AddRange(ContextMenuStripItems(mi));
                ToolStripBarItem_Selector_Opening?.Invoke(ss, ee);
            };
            // Placeholder entry that gives the item a drop-down to open; it is replaced on the
            // first opening.
            mi.DropDownItems.Add(new ToolStripMenuItem("..."));
            return new ToolStripItem[] { mi };
        }

        public override ToolStripItem[] ContextMenuStripItems(ToolStripItem sender)
        {
            // Enabled and checked states are read once when the items are built; the first entry
            // toggles IsPointSetting.
            ToolStripItem[] items = new ToolStripItem[]
            {
                new ToolStripMenuItem("Set fiducials by click", null, (ss, ee) => IsPointSetting = !IsPointSetting) { Checked = IsPointSetting, Enabled = !Lock },
                new ToolStripMenuItem("Delete selected fiducial", null, (ss, ee) => FiducialSelectedDelete()) { Enabled = FiducialSelected != null && !Lock },
            };
            // Raised after the items are built, with the requesting item as sender.
            ContextMenuStripItemOpening?.Invoke(sender, EventArgs.Empty);
            return items;
        }

        #endregion
    }
}
