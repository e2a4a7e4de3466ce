/*
 * Places an isocenter-type fiducial point on the managed image in one of three ways. A left click
 * on the client control is mapped to image pixel coordinates through IImageHitTest. Two drop-down
 * menu entries instead use the middle of the image rectangle or of the first frame. Every path
 * ends in IsoCenterSet, which moves the existing isocenter fiducial or appends a new one and
 * reports the location through ProgressStatusRequest. While Lock is set, or when the image is null
 * or empty, nothing changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Sets the isocenter fiducial of the image: by a click into the image, at the image centre or
    /// at the centre of the first frame.
    /// </summary>
    [DisplayName("Isocenter")]
    [DisplayIconName("IsoCross")]
    [Description("Sets the isocenter of the image by a click, at the image centre or at the frame centre.")]
    [ImageToolExclusive]
    public class BitmapManagedTool_IsoCenter : BitmapManagedToolBase, IBitmapManagedTool
    {
        public BitmapManagedTool_IsoCenter() { }
        /// <summary>
        /// The copy constructor takes nothing from From; the only field is the client control,
        /// which stays unset in the copy.
        /// </summary>
        public BitmapManagedTool_IsoCenter(BitmapManagedTool_IsoCenter From) { }

        /// <summary>
        /// The isocenter fiducial of the image, null if none.
        /// </summary>
        public BitmapPointSelector IsoCenter
        {
            get
            {
                // With no image there is no fiducial list to search, and IsoCenterSet treats the
                // null as no isocenter.
                if (BitmapManaged.IsNullOrEmpty()) return null;
                // Only the first fiducial whose PointType is IsoCenter is found, so any further
                // isocenter fiducial is never returned or moved.
                return (~BitmapManaged.Fiducials).First(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter);
            }
        }

        /// <summary>
        /// Moves the isocenter fiducial to Location (pixel coordinates), adding one if the image
        /// has none.
        /// </summary>
        public void IsoCenterSet(PointF Location)
        {
            // Lock is checked here as well as in the click handler, so the menu entries cannot
            // bypass it either.
            if (BitmapManaged.IsNullOrEmpty() || Lock) return;
            BitmapPointSelector iso = IsoCenter;
            // An existing fiducial is moved in place; otherwise a new isocenter fiducial is
            // appended and the resulting list is assigned back to Fiducials.
            if (iso != null) iso.Point = Location;
            else BitmapManaged.Fiducials = (~BitmapManaged.Fiducials).Append(new BitmapPointSelector { Point = Location, PointType = BitmapPointSelector.PointTypes.IsoCenter });
            ProgressStatusRequest("Isocenter set to " + ToStringConverter_Point(Location) + ".");
        }

        private Control ClientControl_;
        public override Control ClientControl
        {
            get { return ClientControl_; }
            set
            {
                // The early return keeps a repeated assignment from subscribing the handler twice,
                // and the old control is unsubscribed so its clicks no longer move the isocenter.
                if (ClientControl_ == value) return;
                if (ClientControl_ != null) ClientControl_.MouseClick -= ClientControl_MouseClick;
                ClientControl_ = value;
                if (ClientControl_ != null) ClientControl_.MouseClick += ClientControl_MouseClick;
                ClientControlChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public override event EventHandler ClientControlChanged;

        private void ClientControl_MouseClick(object sender, MouseEventArgs e)
        {
            // Only left clicks count, and only on a control that implements IImageHitTest, since
            // nothing else can map the click position to pixels.
            if (Lock || e.Button != MouseButtons.Left || !(ClientControl_ is IImageHitTest)) return;
            ImageHitTestInfo hti = (ClientControl_ as IImageHitTest).ImageHitTest(e.Location);
            // Clicks outside the image give an invalid hit and are dropped.
            if (hti.Valid) IsoCenterSet(hti.ImageLocation);
        }

        public override ToolStripItem[] ToolStripBarItems(IconSize ImageSize)
        {
            ToolStripMenuItem mi = new ToolStripSelectorItem(Resources.Icons.PreDef.IsoCross.ToBitmap(ImageSize));
            mi.ToolTipText = "Isocenter" + "\n" + "Click into the image to set the isocenter." + "\n" + ToolTipText_RightClick;
            mi.DropDownItems.Add(new ToolStripMenuItem("Isocenter at image centre", Resources.Icons.PreDef.CenterCross.ToBitmap(ToolStripMenuItemIconSize),
                (ss, ee) => { if (BitmapManaged.IsNotNullOrEmpty()) IsoCenterSet(BitmapManaged.RectangleF.MiddleCenter()); }));
            // The frame entry uses only the first frame and does nothing when the image has no
            // frames.
            mi.DropDownItems.Add(new ToolStripMenuItem("Isocenter at frame centre", Resources.Icons.PreDef.Frames.ToBitmap(ToolStripMenuItemIconSize),
                (ss, ee) => { if (BitmapManaged.IsNotNullOrEmpty() && BitmapManaged.Frames.LengthSafe() > 0) IsoCenterSet(BitmapManaged.Frames[0].Frame.MiddleCenter()); }));
            // The entries are re-enabled on every opening because the image and Lock can change
            // between openings.
            mi.DropDownOpening += (ss, ee) => { foreach (ToolStripItem tsi in mi.DropDownItems) tsi.Enabled = BitmapManaged.IsNotNullOrEmpty() && !Lock; };
            return new ToolStripItem[] { mi };
        }
    }
}
