/*
 * Builds two context-menu sections of the registration tool from the current template and image
 * fiducials. One section inserts four submenus at a clamped position. They flip or rotate the
 * template's points about the image rectangle or about the image isocenter, write the result back
 * to RegistrationTemplate.Templates and call InvalidateData. The other section appends one 'Known
 * fiducial pattern' menu over HistoryFiducials, where a stored pattern can be applied, the current
 * fiducials saved as an entry, insertion alignment chosen, and the list opened, saved, cleared or
 * edited. Both methods return how many items they added to the given collection.
 */
#pragma warning disable IDE1006
#pragma warning disable IDE0051
#pragma warning disable IDE0052
#pragma warning disable IDE0060

using System;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    public partial class BitmapManagedTool_Registration : BitmapManagedToolBase, IBitmapManagedTool, IBitmapRegionSelectorArrayRef, IContextMenuStripItemsRef, IPausable
    {
        /// <summary>
        /// Inserts the four transform submenus starting at pos, advancing pos after each insert so
        /// they appear in source order. Every leaf handler transforms the template points captured
        /// below, not the ones present at click time.
        /// </summary>
        private int AddMenuItem_RegistrationTemplate_Fiducials_RotateFlip(ToolStripItemCollection tsic, int pos)
        {
            int item_count_before = tsic.Count;
            // Clamps pos into 0..Count so Insert cannot go out of range; with 5 existing items,
            // pos 9 becomes 5 (append) and pos -2 becomes 0.
            pos = Math.Max(0, Math.Min(item_count_before, pos));

            // A null template yields an empty array, which disables every transform leaf through
            // its Length > 0 check.
            BitmapPointSelector[] RegistrationTemplate_Fiducials = (RegistrationTemplate != null) ? ~RegistrationTemplate.Templates : new BitmapPointSelector[0];
            // Only the isocenter-relative leaves use this point, and they are enabled only when it
            // is non-null.
            BitmapPointSelector   BitmapManaged_IsoCenter        = (BitmapManaged         != null) ? (~BitmapManaged.Fiducials).First(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter) : (BitmapPointSelector)null;

            // The same three flip kinds feed both flip submenus, one leaf per kind.
            var fts = new FlipType[] { FlipType.FlipX, FlipType.FlipY, FlipType.FlipXY };
            // Transforms about the image rectangle, so no center point is passed to
            // BitmapPointSelectorRotateFlip.
            tsic.Insert(pos++, BaseControl.ToolStripMenuItemNew(FlipType.FlipXY.ToIcon().ToBitmap(ToolStripMenuItemIconSize), "Flip template pattern vs image",
                                                                fts.Convert(ftx => BaseControl.ToolStripMenuItemNew(ftx.ToIcon().ToBitmap(ToolStripMenuItemIconSize), ftx.DisplayName(), (ss, ee) =>
                                                                {
                                                                    // The flip is combined with RotateNone into one
                                                                    // RotateFlip value, so only the flip is applied.
                                                                    // InvalidateData then refreshes whatever depends on
                                                                    // the template.
                                                                    RegistrationTemplate.Templates = BitmapPointSelectorRotateFlip(RegistrationTemplate_Fiducials, ftx.ToRotateFlipType(RotateType.RotateNone));
                                                                    InvalidateData();
                                                                }, false, BitmapManaged.IsNotNullOrEmpty() && (RegistrationTemplate_Fiducials.Length > 0), "Flips template relative to image rectangle."))));

            // The icon is the flip icon faded by MakeTransparent with the isocenter pointer icon
            // overlaid bottom-left, which marks this as the isocenter variant.
            tsic.Insert(pos++, BaseControl.ToolStripMenuItemNew(FlipType.FlipXY.ToIcon().ToBitmap(ToolStripMenuItemIconSize).MakeTransparent(0.2f).Overlay(BitmapPointSelector.PointTypes.IsoCenter.ToPointerStyle().ToIcon().ToBitmap(ToolStripMenuItemIconSize), 0.6f, ContentAlignment.BottomLeft), "Flip template pattern vs isocenter",
                                                                fts.Convert(ftx => BaseControl.ToolStripMenuItemNew(ftx.ToIcon().ToBitmap(ToolStripMenuItemIconSize), ftx.DisplayName(), (ss, ee) =>
                                                                {
                                                                    // Passing the isocenter point makes it the fixed
                                                                    // point of the flip instead of the image rectangle.
                                                                    RegistrationTemplate.Templates = BitmapPointSelectorRotateFlip(RegistrationTemplate_Fiducials, ftx.ToRotateFlipType(RotateType.RotateNone), BitmapManaged_IsoCenter.Point);
                                                                    InvalidateData();
                                                                }, false, BitmapManaged.IsNotNullOrEmpty() && (RegistrationTemplate_Fiducials.Length > 0) && (BitmapManaged_IsoCenter != null), "Flips template relative to isocenter."))));

            // Leaves appear in this order: 270, 90, then 180 degrees.
            var rts = new RotateType[] { RotateType.Rotate270, RotateType.Rotate90, RotateType.Rotate180 };
            tsic.Insert(pos++, BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.RotateFull.ToBitmap(ToolStripMenuItemIconSize), "Rotate template pattern vs image",
                                                                rts.Convert(rtx => BaseControl.ToolStripMenuItemNew(rtx.ToIcon().ToBitmap(ToolStripMenuItemIconSize), rtx.DisplayName(), (ss, ee) =>
                                                                {
                                                                    // The rotation is paired with FlipNone, so the
                                                                    // points are rotated only.
                                                                    RegistrationTemplate.Templates = BitmapPointSelectorRotateFlip(RegistrationTemplate_Fiducials, rtx.ToRotateFlipType(FlipType.FlipNone));
                                                                    InvalidateData();
                                                                }, false, BitmapManaged.IsNotNullOrEmpty() && (RegistrationTemplate_Fiducials.Length > 0), "Rotates template relative to image rectangle."))));

            tsic.Insert(pos++, BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.RotateFull.ToBitmap(ToolStripMenuItemIconSize).MakeTransparent(0.2f).Overlay(BitmapPointSelector.PointTypes.IsoCenter.ToPointerStyle().ToIcon().ToBitmap(ToolStripMenuItemIconSize), 0.6f, ContentAlignment.BottomLeft), "Rotate template pattern vs isocenter",
                                                                rts.Convert(rtx => BaseControl.ToolStripMenuItemNew(rtx.ToIcon().ToBitmap(ToolStripMenuItemIconSize), rtx.DisplayName(), (ss, ee) =>
                                                                {
                                                                    RegistrationTemplate.Templates = BitmapPointSelectorRotateFlip(RegistrationTemplate_Fiducials, rtx.ToRotateFlipType(FlipType.FlipNone), BitmapManaged_IsoCenter.Point);
                                                                    InvalidateData();
                                                                }, false, BitmapManaged.IsNotNullOrEmpty() && (RegistrationTemplate_Fiducials.Length > 0) && (BitmapManaged_IsoCenter != null), "Rotates template relative to isocenter."))));

            // Counts the items this call added rather than assuming a number, so callers can
            // advance their own insert position.
            return tsic.Count - item_count_before;
        }

        /// <summary>
        /// Appends one 'Known fiducial pattern' menu whose drop-down lists stored patterns, then an
        /// add action, insertion options and a list-management submenu. Enabled states and labels
        /// come from the state read while building.
        /// </summary>
        private int AddMenuItem_BitmapManaged_FiducialPatternHistory(ToolStripItemCollection tsic)
        {
            int item_count_before = tsic.Count;

            // Only points whose PointType is in this set count as fiducials for labels and for
            // enabling the add action.
            var PointTypesFiducials    = PointTypesFiducialsFromBitmapManaged(BitmapManaged);
            var BitmapManaged_Points    = BitmapManaged != null ? ~BitmapManaged.Fiducials : new BitmapPointSelector[0];
            var BitmapManaged_Fiducials = BitmapManaged_Points.Filter(bpsx =>  PointTypesFiducials.Contains(bpsx.PointType));
            // Plural suffix: "s" only when more than one fiducial, so 1 gives "fiducial" and 3
            // gives "fiducials".
            var Fiducials_s = ("s").If(BitmapManaged_Fiducials.Length > 1);

            ToolStripMenuItem tsmiFiducialPatternHistoryKnown;
            // History entries come first, followed by patterns attached to known registration
            // templates. Those are included only while
            // FiducialPatternAddRegistrationTemplateAttachments is on and the pattern is non-null.
            // Clicking an entry hands it to BitmapManaged_Fiducials_Assign, and its tooltip lists
            // counts, isocenter or "N/A", resolution and size.
            tsmiFiducialPatternHistoryKnown = BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.Fiducials.ToBitmap(ToolStripMenuItemIconSize).MakeTransparent(0.65f).Overlay(
                                                                               Resources.Icons.PreDef.Undo.ToBitmap(ToolStripMenuItemIconSize), 0.7f, ContentAlignment.BottomLeft), "Known fiducial pattern",
                                                                               HistoryFiducials.Objects.Append(BasicsWinCtrl.RegistrationTemplate.KnownTemplates.Objects
                                                                                          .Filter(rtx => FiducialPatternAddRegistrationTemplateAttachments && (rtx.RegistrationFiducialPattern != null))
                                                                                          .Convert(rtx => rtx.RegistrationFiducialPattern)).Convert(rfpx => BaseControl.ToolStripMenuItemNew(rfpx.Icon.ToBitmap(BaseControl.ToolStripBarIconSize), rfpx.Name, (ss, ee) => BitmapManaged_Fiducials_Assign(rfpx), false, true,
          rfpx.ToolTipText
        + "\n\nActive fiducials: "      + rfpx.FiducialPointsActive     .LengthSafe().ToLongString().CapitalizeFirst()
        + "\nOrientation fiducials: "   + rfpx.FiducialPointsOrientation.LengthSafe().ToLongString().CapitalizeFirst()
        + "\nIsocenter: "               + ((rfpx.FiducialIsocenter != null) ? rfpx.FiducialIsocenter.Point.ToString() : "N/A")
        + "\nImage:\n  Resolution: "    + ImageToolBase.ToStringConverter_Resolution(rfpx.BitmapResolution_dpi, false)
        + "\n  Size: "                  + ImageToolBase.ToStringConverter_Size(rfpx.BitmapSize, "0"))));
            tsmiFiducialPatternHistoryKnown.ToolTipText = "Fiducial pattern includes sequence of fiducials that can be copied and pasted easily.";

            // Places a separator at index HistoryFiducials.Objects.Length, between history entries
            // and template-attached patterns. For example, 2 history entries put it at index 2.
            DrawingFormsExtensions.SeparatorAdd(tsmiFiducialPatternHistoryKnown.DropDownItems, HistoryFiducials.Objects.Length);
            // Closes the pattern entries with a separator only if at least one entry was added.
            DrawingFormsExtensions.SeparatorAddIfNonEmpty(tsmiFiducialPatternHistoryKnown.DropDownItems);

            // Enabled only when the image has at least one fiducial, so a saved pattern is never
            // empty.
            tsmiFiducialPatternHistoryKnown.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.Fiducials.ToBitmapOverlay(ToolStripMenuItemIconSize, 0.6f, ContentAlignment.TopRight).
                                                              Overlay(Resources.Icons.PreDef.PlusBlue.ToBitmap(ToolStripMenuItemIconSize).TransformHue(Color.Red, Color.Blue), 0.6f, ContentAlignment.BottomLeft), "Add current " + ((BitmapManaged_Fiducials.Length > 0) ? (BitmapManaged_Fiducials.Length.ToLongString() + (" fiducial" + Fiducials_s)) : "fiducials") + " to 'Known' list", delegate(object ss, EventArgs ee) 
            {
                // The prompt shows the count only for more than one fiducial. The overwrite note
                // appears when there are any fiducials.
                var iwc            = new InputDialog(new UserInterfaceItemWinCtrl("fiducial set") { SizeAutoAdapt = true }, "Enter the name for the current " + (BitmapManaged_Fiducials.Length.ToLongString() + " ").If(BitmapManaged_Fiducials.Length > 1) + "fiducial" + Fiducials_s + " used in 'Known' list." +
                                                     ("\nIf an entry with the same name already exists it will be overriden.").If(BitmapManaged_Fiducials.Length > 0));
                // The dialog title, count plus today's date, also becomes the default name of the
                // new pattern below.
                iwc.Text           = BitmapManaged_Fiducials.Length.ToLongString().CapitalizeFirst() + " fiducial" + Fiducials_s + " - " + DateTime.Now.ToString("yyyy/MM/dd");
                iwc  .CopyFrom(ClientControl.FindParentOfType<BaseControl>());
                iwc                .CenterToControl(ClientControl);
                var RegistrationFiducialPattern = new RegistrationFiducialPattern();
                // The pattern is built from BitmapManaged at click time, not from the snapshot
                // taken while the menu was built.
                RegistrationFiducialPattern.Assign(BitmapManaged);
                RegistrationFiducialPattern.Icon       = Resources.Icons.PreDef.PointerStyleMarkerCross;
                // Reads iwc.Text before the dialog opens, so the name starts as the title set
                // above until the user edits it.
                RegistrationFiducialPattern.Name       = iwc.Text;
                RegistrationFiducialPattern.ToolTipText = BitmapManaged_Fiducials.Length.ToLongString().CapitalizeFirst() + " fiducial" + Fiducials_s + " @ " + RegistrationFiducialPattern.Origin;
                (iwc.InputWinCtrl.ClientControl as UserInterfaceItemWinCtrl).UserInterfaceItem = RegistrationFiducialPattern;
                // On cancel nothing is added; the new pattern object is simply dropped.
                if (iwc.ShowDialog() == DialogResult.OK)
                {
                    // The dialog edits the item through UserInterfaceItemWinCtrl, so the edited
                    // values are copied back into the pattern before it is stored.
                    RegistrationFiducialPattern.CopyFrom((iwc.InputWinCtrl.ClientControl as UserInterfaceItemWinCtrl).UserInterfaceItem);
                    HistoryFiducials.Add(RegistrationFiducialPattern);
                    ProgressStatusRequest("Fiducial set '" + RegistrationFiducialPattern.Name + "' added to 'Known' list.");
                }
            }, false, (BitmapManaged_Fiducials.Length > 0)));

            DrawingFormsExtensions.SeparatorAdd(tsmiFiducialPatternHistoryKnown.DropDownItems);

            // One checked leaf per ContentAlignment value; clicking sets FiducialInsertReference.
            // When isocenter matching is on, the tooltip warns that isocenter matching takes
            // precedence if both sides have an isocenter.
            tsmiFiducialPatternHistoryKnown.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(FiducialInsertReference.ToArrowIcon().ToBitmap(ToolStripMenuItemIconSize), "Insert reference location", 
                                                              (Enum.GetValues(typeof(ContentAlignment)) as ContentAlignment[]).Convert(cax => BaseControl.ToolStripMenuItemNew(cax.ToArrowIcon().ToBitmap(ToolStripMenuItemIconSize), cax.DisplayName().CapitalizeFirst(), (ss, ee) => FiducialInsertReference = cax, FiducialInsertReference == cax, true, cax.DisplayName().CapitalizeFirst() + " locations of the fiducial pattern image and \n" + 
"the insertion image are matched when adding the fiducial pattern." + (FiducialInsertReferenceIsIsocenter ? "\nThis option will be voided when both target and pattern have isocenter references." : string.Empty)))));

            // Toggle item whose checked state shows the current FiducialInsertReferenceIsIsocenter
            // value.
            tsmiFiducialPatternHistoryKnown.DropDownItems.Add(BaseControl.ToolStripMenuItemNew("Match isocenters when available", (ss, ee) =>
                                                              FiducialInsertReferenceIsIsocenter = !FiducialInsertReferenceIsIsocenter, FiducialInsertReferenceIsIsocenter, true, "When enabled and both fiducial pattern and target image include isocenters, both isocenters are matched."));

            // Toggle that controls whether template-attached patterns join the list built above;
            // the change shows the next time this menu is built.
            tsmiFiducialPatternHistoryKnown.DropDownItems.Add(BaseControl.ToolStripMenuItemNew("Add fiducial pattern attached to registration templates", (ss, ee) =>
                                                              FiducialPatternAddRegistrationTemplateAttachments = !FiducialPatternAddRegistrationTemplateAttachments, FiducialPatternAddRegistrationTemplateAttachments, true, "When enabled, fiducial pattern attached to known registration templates are automatically added to the list."));

            DrawingFormsExtensions.SeparatorAdd(tsmiFiducialPatternHistoryKnown.DropDownItems);
            
            // Groups the file and edit actions for the 'Known' list under one submenu.
            var tsmiList  = BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.Folder.                                ToBitmap(ToolStripMenuItemIconSize).
                                                        Overlay(Resources.Icons.PreDef.Fiducials.                          ToBitmap(ToolStripMenuItemIconSize), 0.6f, ContentAlignment.TopRight), "List management");
            
            // The label says "(add)" only when the list already has entries, since loading into an
            // empty list adds and replaces alike.
            tsmiList.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.FolderOpen.ToBitmap(ToolStripMenuItemIconSize),                      "Open list from file" + ((HistoryFiducials.Objects.Length > 0) ? " (add)" : string.Empty), (s, e) =>
            {
                var ofd = FileDialogs.FiducialCollFileSelectionDialog;
                if (ofd.ShowDialog() == DialogResult.OK) HistoryFiducials_Open(ofd.FileName, true, this, ClientControl as IProgressReporter);
            } ));

            // The replace variant is offered only for a non-empty list; for an empty list it would
            // do the same as the add variant.
            if (HistoryFiducials.Objects.Length > 0)
            tsmiList.DropDownItems.Add(BaseControl.ToolStripMenuItemNew("Open list from file (replace)",                                   (s, e) =>
            {
                var ofd = FileDialogs.FiducialCollFileSelectionDialog;
                if (ofd.ShowDialog() == DialogResult.OK) HistoryFiducials_Open(ofd.FileName, false, this, ClientControl as IProgressReporter);
            } ));
            
            // Save, clear and edit are enabled only when HistoryFiducials has entries.
            tsmiList.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.DiskSave  .ToBitmap(ToolStripMenuItemIconSize), "Save list to file",     (s, e) =>
            {
                var sfd = FileDialogs.FiducialCollFileSaveDialog;
                if (sfd.ShowDialog() == DialogResult.OK) HistoryFiducials_Save(sfd.FileName, this, ClientControl as IProgressReporter);
            }, false, HistoryFiducials.Length  > 0));
            tsmiList.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.DeleteRed.ToBitmap(ToolStripMenuItemIconSize),             "Clear list",             (s, e) => HistoryFiducials.Clear()                                                                                  , false, HistoryFiducials.Length  > 0));
            tsmiList.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.Edit1     .ToBitmap(ToolStripMenuItemIconSize), "Edit list",                (s, e) =>
            {
                // Edits a cloned array so that cancelling leaves HistoryFiducials untouched.
                var iafw      = new UserInterfaceItemArrayDialog("fiducial pattern") { UserInterfaceItemArray = HistoryFiducials.Objects.CloneArray() };
                var baseCtrl  = ClientControl.FindParentOfType<BaseControl>();
                // Styling and centering are skipped when no parent BaseControl is found.
                if (baseCtrl != null)
                { 
                    iafw    .CopyFrom(baseCtrl);
                    iafw    .CenterToControl(baseCtrl);
                }
                iafw.Text     = "Edit 'Known' list";
                // On OK only the items that are RegistrationFiducialPattern are kept and replace
                // the whole list.
                if (iafw.ShowDialog() == DialogResult.OK) HistoryFiducials.Objects = iafw.UserInterfaceItemArray.Filter<UserInterfaceItem, RegistrationFiducialPattern>();
            }, false, HistoryFiducials.Length  > 0));

            tsmiFiducialPatternHistoryKnown.DropDownItems.Add(tsmiList);

            // Called after every item is in place, so the separator cleanup sees the finished
            // drop-down, including sections that ended up empty.
            DrawingFormsExtensions.SeparatorRemoveAllOdds(tsmiFiducialPatternHistoryKnown.DropDownItems);

            tsic.Add(tsmiFiducialPatternHistoryKnown);
            // A single menu is appended, so the returned count is the one added item.
            return tsic.Count - item_count_before;
        }

    }
}
