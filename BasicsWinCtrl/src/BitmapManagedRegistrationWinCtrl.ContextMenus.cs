/*
 * Builds the context menus of a bitmap registration control, each as an Opening routine that
 * clears its item collection and rebuilds it from the control's current state, so every opening
 * shows fresh items. The fiducial menu is the largest: its sections depend on FiducialEditMode and
 * on the registrant's fiducial array, which is read once at opening and captured by the click
 * handlers along with the selected fiducial and its index. Items that do not apply are still added
 * but with visible set to false. The Opening routines with a CancelEventArgs cancel the menu when
 * no items are left.
 */
using Basics;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    public partial class BitmapManagedRegistrationWinCtrl : BaseControl, IRecurSerializable, IPausable, IBitmapPathSelectorRef, IGraphicsContentControl
    {
        /// <summary>
        /// Fills tsic with the mode selector when the user may change the mode, an isocross
        /// centering item in IsoCenter mode, and convert, assign, copy, paste and delete entries in
        /// Fiducials mode.
        /// </summary>
        private void xxx_FiducialIsocrossEdit_Opening(ToolStripItemCollection tsic, EventArgs e)
        {
            // The collection is rebuilt on every opening, so earlier items must be removed first
            // or they would pile up.
            tsic.Clear();

            //FiducialMode
            if (FiducialEditModeUserChangeable)
            {
                ((FiducialEditModes[])Enum.GetValues(typeof(FiducialEditModes))).Convert(femx => ToolStripMenuItemNew(femx.ToIconBitmap(ToolStripMenuItemIconSize),
                        femx.DisplayName(), new EventHandler((ss, ee) => FiducialEditMode = femx), FiducialEditMode == femx))
                    .AddTo(tsic);
                // This separator ends the mode list; separators left dangling by later sections
                // are pruned at the end.
                tsic.SeparatorAdd();
            }

            //IsocenterMode
            if (FiducialEditMode == FiducialEditModes.IsoCenter)
                tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.CenterCross.ToBitmap(ToolStripMenuItemIconSize), "Center isocross to reference image",
                    new EventHandler((ss, ee) =>
                    {
                        // Visibility was decided at opening, so the isocenter is checked again
                        // when the item is clicked.
                        if (BitmapManagedReferenceIsocenter != null)
                        {
                            // For a 512×256 reference whose rectangle starts at the origin, the
                            // point is (256, 128).
                            PointF point = BitmapManagedReference.Size.ToRectangle().MiddleCenter();
                            // The same point is written to the registrator and to the isocenter
                            // object so both hold the same location.
                            ir_Registrator.ImageReferenceCenterCrossLocation = point;
                            BitmapManagedReferenceIsocenter.Point = point;
                            // Once the isocenter has moved, the fiducials are fitted again using
                            // the current fit mode.
                            FiducialFitToIsocenter(FiducialFitMode);
                        }
                    }), visible: BitmapManagedReferenceIsocenter != null && BitmapManagedReference.IsNotNullOrEmpty()));

            //FiducialMode
            if (FiducialEditMode == FiducialEditModes.Fiducials)
            {
                // This is a snapshot taken at opening, and the handlers below act on it rather
                // than on the property at click time.
                var bmfids = BitmapManagedRegistrantFiducials;
                CoordinateSystemF cs = ir_Registrator.ImageAreaWithAxisWinCtrl_Registrant.CoordinateSystemWithStretchImageRelative;
                PointF stretch = ir_Registrator.StretchFactorResolutionRegistrantVsReference;
                PointF mousepos = (PointF)ir_Registrator.ImageAreaWithAxisWinCtrl_Registrant.ClientControl.PointToClient(MousePosition);
                PointF pos = cs.FromOrg(mousepos.Divide(stretch));
                // The selected fiducial is the first one that allows dragging; with none, idx is
                // -1 and bmfid is null, which hides the selection entries below.
                int idx = bmfids.IndexOfFirst(bpsx => bpsx.PointDraggingAllowed);
                var bmfid = (idx < 0) ? null : bmfids[idx];

                // LengthSafe is used because the fiducial array may be null here, and likewise in
                // the copy and delete entries below.
                if (bmfids.LengthSafe() > 0)
                {
                    // The submenu's first entry sets each fiducial's type from its position, and
                    // one entry per fittable point type follows it.
                    tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.Fiducials.ToBitmap(ToolStripMenuItemIconSize), "Convert all fiducials to",
                        PointTypesFiducialsFittable.ToArray().Convert(ptx => ToolStripMenuItemNew(ptx.ToPointerStyle().ToIcon().ToBitmap(ToolStripMenuItemIconSize), ptx.DisplayName().CapitalizeFirst(),
                            (sss, eee) => bmfids.Iterate(bpsx => bpsx.PointType = ptx))).Insert(0,
                        ToolStripMenuItemNew(Resources.Icons.PreDef.FiducialsVerticalHorizontal.ToBitmap(ToolStripMenuItemIconSize),
                            "Horizontal or vertical fiducial point using position", (sss, eee) => bmfids.Iterate(bpsx =>
                            {
                                // The registrant rectangle is rebuilt for each fiducial inside the
                                // iteration.
                                var result = (RectangleF)BitmapManagedRegistrant.Size.ToRectangle();
                                // Each point is made relative to the registrant rectangle before
                                // its type is chosen from that position.
                                bpsx.PointType = BitmapManagedTool_Registration.FiducialPointTypeFromPosition(bpsx.Point.ToRelative(result), 0);
                            })))));
                }

                // This submenu holds the preset fiducial layouts built from the registrant's size;
                // both entries are hidden when there is no registrant bitmap.
                var item2 = ToolStripMenuItemNew(Resources.Icons.PreDef.New1.ToBitmap(ToolStripMenuItemIconSize), "Assign");
                tsic.Add(item2);
                // The handler assigns the four image corners as fiducials once, whether or not
                // fiducials already exist.
                item2.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.FiducialFitFourCorners.ToBitmap(ToolStripMenuItemIconSize), "Image corner fiducials",
                    (sss, eee) =>
                    {
                        // The layout is four general fiducials, one at each corner of the
                        // registrant rectangle.
                        var result = (RectangleF)BitmapManagedRegistrant.Size.ToRectangle();
                        var fids = new BitmapPointSelector[]
                        {
                            new BitmapPointSelector() {Point = result.TopLeft(), PointType = BitmapPointSelector.PointTypes.FiducialGeneral },
                            new BitmapPointSelector() {Point = result.TopRight(), PointType = BitmapPointSelector.PointTypes.FiducialGeneral },
                            new BitmapPointSelector() {Point = result.BottomLeft(), PointType = BitmapPointSelector.PointTypes.FiducialGeneral },
                            new BitmapPointSelector() {Point = result.BottomRight(), PointType = BitmapPointSelector.PointTypes.FiducialGeneral }
                        };
                        // All four new points are passed together to AssignFiducials.
                        AssignFiducials(fids);
                    }, visible: BitmapManagedRegistrant.IsNotNullOrEmpty()));
                item2.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.FiducialFitMiddleCenter.ToBitmap(ToolStripMenuItemIconSize), "Image middle and center fiducials",
                    (sss, eee) =>
                    {
                        // Points at the top and bottom edge centers are vertical fiducials, and
                        // points at the left and right edge middles are horizontal ones.
                        var result = (RectangleF)BitmapManagedRegistrant.Size.ToRectangle();
                        var fids = new BitmapPointSelector[]
                        {
                            new BitmapPointSelector() {Point = result.TopCenter(), PointType = BitmapPointSelector.PointTypes.FiducialVertical},
                            new BitmapPointSelector() {Point = result.BottomCenter(), PointType = BitmapPointSelector.PointTypes.FiducialVertical},
                            new BitmapPointSelector() {Point = result.MiddleLeft(), PointType = BitmapPointSelector.PointTypes.FiducialHorizontal },
                            new BitmapPointSelector() {Point = result.MiddleRight(), PointType = BitmapPointSelector.PointTypes.FiducialHorizontal }
                        };
                        AssignFiducials(fids);
                    }, visible: BitmapManagedRegistrant.IsNotNullOrEmpty()));

                tsic.SeparatorAdd();

                // The copy entries write serialized BitmapPointSelector arrays to the clipboard,
                // keyed by the array type's full name.
                var item3 = ToolStripMenuItemNew(Resources.Icons.PreDef.DocDouble.ToBitmap(ToolStripMenuItemIconSize), "Copy ");
                tsic.Add(item3);

                // The icon follows the selected fiducial's pointer style, or the general style
                // when nothing is selected.
                item3.DropDownItems.Add(ToolStripMenuItemNew(
                    (bmfid == null ? BitmapPointSelector.PointTypes.FiducialGeneral : bmfid.PointType).ToPointerStyle().ToIcon().ToBitmap(ToolStripMenuItemIconSize),
                    "Selected image fiducial",
                    (sss, eee) =>
                    {
                        // Even a single fiducial is wrapped in an array, so it has the same
                        // clipboard format as copying all of them and paste handles both alike.
                        Clipboard.SetData(typeof(BitmapPointSelector[]).FullName, new BitmapPointSelector[] { bmfid }.SerializeToMem());
                        ProgressStatusRequest("Clipboard copy: Selected image fiducial.");
                    }, visible: bmfid != null));
                // The count is shown only when non-zero, and the plural "s" is dropped when
                // exactly one fiducial exists.
                item3.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.Fiducials.ToBitmap(ToolStripMenuItemIconSize),
                    "All " + (bmfids.LengthSafe() == 0 ? string.Empty : "(" + ToLongString(bmfids.LengthSafe()) + ") ") +
                        "image fiducial" + If("s", bmfids.LengthSafe() != 1), (sss, eee) =>
                        {
                            Clipboard.SetData(typeof(BitmapPointSelector[]).FullName, bmfids.SerializeToMem());
                            // The array is not null here, because this entry is visible only when
                            // the count is above zero.
                            ProgressStatusRequest("Clipboard copy: " + ToLongString(bmfids.Length).CapitalizeFirst() + " image fiducial" + If("s", bmfids.Length != 1) + ".");
                        }, visible: bmfids.LengthSafe() > 0));

                tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.Paste.ToBitmap(ToolStripMenuItemIconSize), "Paste fiducial data",
                    (sss, eee) =>
                    {
                        // Clipboard access and deserialization both run inside the try, and any
                        // exception is reported through ExceptionRequest.
                        try
                        {
                            if (Clipboard.ContainsData(typeof(BitmapPointSelector[]).FullName))
                            {
                                // Data that is not a byte array under this format is skipped with
                                // no message.
                                if (Clipboard.GetData(typeof(BitmapPointSelector[]).FullName) is byte[] barr)
                                {
                                    var bpss = barr.DeserializeFromMem() as BitmapPointSelector[];
                                    if (bpss.IsNotNullOrEmpty())
                                    {
                                        // Only fittable point types are kept; if none remain, an
                                        // error is reported and nothing is assigned.
                                        bpss = bpss.Filter(bpsx => PointTypesFiducialsFittable.Contains(bpsx.PointType));
                                        if (bpss.Length > 0)
                                        {
                                            AssignFiducials(bpss);
                                            // For one pasted item the status gives its type and
                                            // position, otherwise it gives only the count.
                                            ProgressStatusRequest("Clipboard copy: " + (bpss.Length == 1 ? bpss[0].PointType.DisplayName() + " pasted at " + ImageToolBase.ToStringConverter_Point(bpss[0].Point) : (ToLongString(bpss.Length) + " objects")) + ".");
                                        }
                                        else ExceptionRequest("Clipboard data cannot be paste as fittable fiducials.");
                                    }
                                    else ExceptionRequest("Unable to read clipboard content as fiducial data.");
                                }
                            }
                        }
                        catch (Exception exc) { ExceptionRequest("Exception copying fiducial data from clipboard.", exc); }
                    }, visible: Clipboard.ContainsData(typeof(BitmapPointSelector[]).FullName)));

                // The delete entries act on the snapshot taken at opening.
                var item4 = ToolStripMenuItemNew(Resources.Icons.PreDef.DeleteRed.ToBitmap(ToolStripMenuItemIconSize), "Delete ");
                tsic.Add(item4);
                // RemoveAt uses the index captured at opening, and the resulting array is passed
                // to AssignFiducials.
                item4.DropDownItems.Add(ToolStripMenuItemNew(
                    (bmfid == null ? BitmapPointSelector.PointTypes.FiducialGeneral : bmfid.PointType).ToPointerStyle().ToIcon().ToBitmap(ToolStripMenuItemIconSize),
                    "Selected fiducial",
                    (sss, eee) => AssignFiducials(bmfids.RemoveAt(idx)), visible:idx >= 0));
                // Deleting all fiducials is done by assigning an empty array.
                item4.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.Fiducials.ToBitmap(ToolStripMenuItemIconSize),
                    "All " + (bmfids.LengthSafe() == 0 ? string.Empty : "(" + ToLongString(bmfids.LengthSafe()) + ") ") +
                        "fiducials", (sss, eee) => AssignFiducials(Array.Empty<BitmapPointSelector>()), visible:bmfids.LengthSafe() > 0));
            }


            // Conditional sections can leave separators with nothing between them, so these are
            // pruned after all items are added.
            tsic.SeparatorRemoveAllOdds();
        }



        /// <summary>
        /// Rebuilds the path selector menu and cancels the opening when the rebuild yields no
        /// items, so no empty menu appears.
        /// </summary>
        private void tssi_BitmapPathSelector_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // The sender is cast to ContextMenuStrip, so this handler must only be attached to
            // such a strip.
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            xxx_BitmapPathSelector_Opening(tsic, e);
            e.Cancel = tsic.Count == 0;
        }
        /// <summary>
        /// The items go in this order: path shapes, an options submenu, a path range width submenu,
        /// then copy, paste and clear entries.
        /// </summary>
        private void xxx_BitmapPathSelector_Opening(ToolStripItemCollection tsic, EventArgs e)
        {
            tsic.Clear();
            tsic.AddRange(BitmapPathSelector.MenuItems_PathShape);
            tsic.SeparatorAdd();
            tsic.Add(ToolStripMenuItemNew(ToolStripMenuItemText_Options_Icon.ToBitmap(ToolStripMenuItemIconSize), ToolStripMenuItemText_Options, BitmapPathSelector.MenuItems_Options));
            var tsmi_PathWidth = ToolStripMenuItemNew(Resources.Icons.PreDef.PathRangeWidth.ToBitmap(ToolStripMenuItemIconSize), "Path range width");
            AddMenuItem_PathRangeWidth(tsmi_PathWidth.DropDownItems);
            tsic.Add(tsmi_PathWidth);
            tsic.SeparatorAdd();
            AddMenuItem_PathCopyPasteClear(tsic);
        }

        /// <summary>
        /// The color matrix menu is cleared and refilled by AddMenuItem_ColorMatrix on each
        /// opening.
        /// </summary>
        private void xxx_ColorMatrix_Opening(ToolStripItemCollection tsic, EventArgs e)
        {
            tsic.Clear();
            AddMenuItem_ColorMatrix(tsic);
        }

        /// <summary>
        /// The item under the mouse is looked up on the registrant tool strip, and the menu is then
        /// tidied and cancelled if empty.
        /// </summary>
        private void ir_Registrator_ToolStripRegistrant_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            var tsic = (sender as ContextMenuStrip).Items;
            var tss = ir_Registrator.ToolStripRegistrant;
            // MousePosition is in screen coordinates, so it is converted to the tool strip's
            // client coordinates before the hit test.
            var tsi = tss.HitTestItem(tss.PointToClient(MousePosition));
            string tag = tsi?.Tag as string;

            // Surplus separators are pruned first, so a menu made only of separators ends up empty
            // and is then cancelled.
            tsic.SeparatorRemoveAllOdds();
            if (tsic.Count == 0)
                e.Cancel = true;
        }
    }
}
