/*
 * Builds the menu entries of the bitmap registration control: fiducial zero-reference commands,
 * colour matrix modes, path range widths, path clipboard and recent-path commands, tool button
 * visibility toggles, and the centre-matching commands. Each AddMenuItem_ method inserts items
 * into a caller-supplied ToolStripItemCollection and returns how many items that collection
 * gained, so a caller can advance its insertion index by the result and chain further helpers
 * after it. Item captions, icons and check or enable flags are read from the control's state when
 * the menu is built. The Opening handlers clear and rebuild their collection each time a menu
 * opens, so a menu reflects the state at that moment. The two public events forward subscriptions
 * to the inner ir_Registrator control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Basics;
using BasicsWinCtrl;
using BasicsWinCtrlUnsafe;
using Numerics;
using Resources;

namespace BasicsWinCtrl
{
    public partial class BitmapManagedRegistrationWinCtrl : BaseControl, IRecurSerializable, IPausable, IBitmapPathSelectorRef, IGraphicsContentControl
    {
        #region Functions
        /// <summary>
        /// With ExpandList false, the four commands go into a new "Fiducial Zero reference" submenu
        /// and the method returns 1. With ExpandList true, they are inserted straight into tsic
        /// from pos onward and the method returns 4.
        /// </summary>
        public int AddMenuItem_FiducialsSurrogate(ToolStripItemCollection tsic, int pos, bool ExpandList)
        {
            int size0 = tsic.Count;
            // Clamps pos into [0, Count] so Insert cannot go out of range; for example, pos -3
            // becomes 0 and pos 99 on a 5-item collection becomes 5.
            pos = pos.Max(0).Min(size0);
            //
            // what is "Surrogate reference fiducials" ?
            //
            // This is a list of referernce fiducials that are used to calculate the fiducial offset for quasi-2D registration.
            // It is equivalent to "BitmapManagedReference.Fiducials" but kept completly separated from it.
            // It is mainly used to set the "Surrogate reference fiducials" to the "native" values as listed inside "BitmapManagedReference.Fiducials",
            // yet it can also be dragged away from the native location and set to an off-isocenter new location.
            // "Original fiducial fit" will always use the isocenter location as listed in "BitmapManagedReference.Fiducials", 
            // whereas "Surrogate fiducial fit" will calculate the offset based on the "Surrogate reference fiducials" and if not activated - have the same effect.
            //

            Bitmap icon_overlay = Resources.Icons.PreDef.Fiducials.ToBitmapOverlay(ToolStripMenuItemIconSize, 0.8f, ContentAlignment.TopRight);

            // Add "Surrogate fiducials" sub menu
            ToolStripMenuItem mi_SurrogateReferenceFiducials = ToolStripMenuItemNew
                (icon_overlay.Overlay((SurrogateReferenceFiduciaActiveEffective ? Resources.Icons.PreDef.New1 : Resources.Icons.PreDef.DeleteRed).ToBitmap(ToolStripMenuItemIconSize), 0.5f, ContentAlignment.BottomLeft),
                "Fiducial Zero reference");
            // Once the submenu has been placed in tsic, pos is reset so the following inserts fill
            // the submenu's own drop-down list from its first slot.
            if (!ExpandList)
            { // add as submenu
                tsic.Insert(pos, mi_SurrogateReferenceFiducials); // sub menu
                pos = 0; // use this submenu
            }
            // Add "Surrogate fiducials" sub menu
            ToolStripItemCollection tsic_menu = ExpandList ? tsic : mi_SurrogateReferenceFiducials.DropDownItems;
            // The caption shows the reference fiducial count in parentheses only when that count
            // is above zero, but whether the item is enabled depends on the registrant fiducial
            // count.
            tsic_menu.Insert(pos++, ToolStripMenuItemNew
                (icon_overlay.Overlay(Resources.Icons.PreDef.New1.ToBitmap(ToolStripMenuItemIconSize), 0.5f, ContentAlignment.BottomLeft),
                "Assign current registrant fiducials " + ("(" + BitmapManagedReferenceFiducials.LengthSafe() + ") ").If(BitmapManagedReferenceFiducials.LengthSafe() > 0) + "as Zero reference",
                (ss, ee) => SurrogateReferenceFiducials_Assign(), false, BitmapManagedRegistrantFiducials.LengthSafe() > 0));
            tsic_menu.Insert(pos++, ToolStripMenuItemNew
                (icon_overlay.Overlay(Resources.Icons.PreDef.New1Blue.ToBitmap(ToolStripMenuItemIconSize), 0.5f, ContentAlignment.BottomLeft),
                "Assign default fiducials Zero reference", (ss, ee) => SurrogateReferenceFiducials_AssignOriginalFit(), false, BitmapManagedRegistrantFiducials.LengthSafe() > 0));
            // The faded overlay icon plus the delete mark stands for clearing. The item is enabled
            // only while surrogate reference fiducials exist.
            tsic_menu.Insert(pos++, ToolStripMenuItemNew
                (icon_overlay.MakeTransparent(0.5f).Overlay(Resources.Icons.PreDef.DeleteRed.ToBitmap(ToolStripMenuItemIconSize), 0.5f, ContentAlignment.BottomLeft),
                "Reset Zero reference fiducials", (ss, ee) => SurrogateReferenceFiducials_Reset(), false, SurrogateReferenceFiducials.LengthSafe() > 0));
            // Both the caption and the check flag follow SurrogateReferenceFiduciaActive: the
            // caption reads "Use Zero reference" when it is true and "Use plan isocenter" when it
            // is false, and clicking inverts the flag. The item is enabled only when
            // SurrogateReferenceFiducialsApplicable is true.
            tsic_menu.Insert(pos++, ToolStripMenuItemNew
                (SurrogateReferenceFiduciaActive ? "Use Zero reference" : "Use plan isocenter",
                (ss, ee) => SurrogateReferenceFiduciaActive = !SurrogateReferenceFiduciaActive, SurrogateReferenceFiduciaActive, SurrogateReferenceFiducialsApplicable,
                "When selected the surrogate zero reference is used to calculate the fiducial offset."));
            //
            return tsic.Count - size0;
        }
        /// <summary>
        /// Adds one item for each ColorMatrixModes value and flags the one equal to the current
        /// ColorMatrixMode. Clicking an item makes that value the mode.
        /// </summary>
        public int AddMenuItem_ColorMatrix(ToolStripItemCollection tsic)
        {
            int size0 = tsic.Count;
            // The reference selection frame is read once, before the items are built. Its shape
            // goes into every mode icon, and Shapes.none is used when there is no frame.
            BitmapRegionSelector brs = BitmapManagedReferenceSelectionFrame;
            tsic.AddRange(EnumExtensions.GetValues<ColorMatrixModes>().Convert((ColorMatrixModes cmmx) => 
                ToolStripMenuItemNew
                (cmmx.ToIconBitmap(ToolStripMenuItemIconSize, brs != null ? brs.Shape : BitmapRegionSelector.Shapes.none),
                cmmx.DisplayName(), // Name, description and short
                (ss, ee) => ColorMatrixMode = cmmx,
                ColorMatrixMode == cmmx, true,
                cmmx.Description())));
            // The result equals the number of values in ColorMatrixModes, because AddRange adds
            // one item per value.
            return tsic.Count - size0;
        }
        /// <summary>
        /// Offers a fixed list of twelve path range widths in pixels. An item is flagged when its
        /// value equals the current PathRangeWidth, and items are enabled only when the path has
        /// more than one point.
        /// </summary>
        public int AddMenuItem_PathRangeWidth(ToolStripItemCollection tsic)
        {
            // The local copy shadows the property, so every click handler writes to the selector
            // that was current when the menu was built, even if the property is reassigned later.
            BitmapPathSelector BitmapPathSelector = this.BitmapPathSelector;
            int size0 = tsic.Count;
            float[] vals = new float[] { 0, 1, 2, 4, 10, 20, 50, 100, 200, 300, 500, 1000 };

            // The listed values are whole numbers, so the exact float comparison with
            // PathRangeWidth does flag the matching entry when the width was set from this menu.
            vals.Convert((float fx) => ToolStripMenuItemNew(Unit.UnitStringFromSI((double)fx, unit_Pix), (ss, ee) => BitmapPathSelector.PathRangeWidth = fx, BitmapPathSelector.PathRangeWidth == fx, BitmapPathSelector.Path.Length > 1)).AddTo(tsic);

            return tsic.Count - size0;
        }
        /// <summary>
        /// Adds copy and paste, an optional recent-path submenu, a command that saves the path into
        /// that list, and a delete command. Separators split the groups.
        /// </summary>
        public int AddMenuItem_PathCopyPasteClear(ToolStripItemCollection tsic)
        {
            int size0 = tsic.Count;
            BitmapPathSelector BitmapPathSelector = this.BitmapPathSelector;
            // copy path to clipboard
            tsic.Add(ToolStripMenuItemNew(
                Resources.Icons.PreDef.DocDouble.ToBitmap(ToolStripMenuItemIconSize),
                "Copy path", (s, e) =>
                {
                // Stores the serialized bytes under a clipboard format named by
                // BitmapPathSelector's full type name. The paste handler and the paste item's
                // enable check look up that same format name.
                Clipboard.SetData(typeof(BitmapPathSelector).FullName, BitmapPathSelector.SerializeToMem());
                ProgressStatusRequest("Clipboard copy: Path with " + BitmapPathSelector.Path.Points.Length + " points.");
                },
                false, !BitmapPathSelector.Path.Points.IsNullOrEmpty()));
            //
            // paste path from clipboard
            tsic.Add(ToolStripMenuItemNew(
                Resources.Icons.PreDef.Paste.ToBitmap(ToolStripMenuItemIconSize),
                "Paste path data", (s, e) =>
                {
                    // Any failure while reading or placing the clipboard path is reported through
                    // ExceptionRequest rather than thrown out of the click handler.
                    try
                    {
                        Control c = ir_Registrator;
                        RectangleF r_clientrect = c.ClientRectangle;
                        // For an ImageAreaControl, the client rectangle is mapped back through its
                        // overlay stretch factor, so the rectangle is in the same coordinates as
                        // the path points.
                        if (c is ImageAreaControl) r_clientrect = r_clientrect.MapInv(PointF.Empty, (c as ImageAreaControl).StretchFactorOverlay);
                        // Shrinking by 2 keeps a relocated path slightly inside the visible
                        // border.
                        r_clientrect = r_clientrect.Shrink(2);

                        // If the clipboard lacks the format, or holds something other than a byte
                        // array, the click does nothing. Only bytes that fail to deserialize into
                        // a path selector are reported.
                        if (Clipboard.ContainsData(typeof(BitmapPathSelector).FullName))
                        {
                            byte[] s_y = Clipboard.GetData(typeof(BitmapPathSelector).FullName) as byte[];
                            if (s_y != null)
                            {
                                BitmapPathSelector path_deserialized = s_y.DeserializeFromMem() as BitmapPathSelector;
                                if (path_deserialized != null)
                                {
                                    RectangleF r_path = path_deserialized.Path.ToOuterRectangleF(); // the smallest rectangle around the path points
                                    // When the centre of the pasted path's bounding box lies
                                    // outside the view, the path is moved back and keeps its size.
                                    // For example, with a view rectangle spanning 2..98 on both
                                    // axes and a 20×10 path centred at (150,50), the centre is
                                    // restricted to (98,50) and the path is scaled into a 20×10
                                    // rectangle centred there.
                                    if (!r_clientrect.Contains(r_path.MiddleCenter())) // not contained in view anymore
                                    {
                                        path_deserialized.Path = path_deserialized.Path.ScaleTo(r_path.MiddleCenter().Restrict(r_clientrect).ToRectangle(r_path.Size, ContentAlignment.MiddleCenter));
                                    }
                                    // Only the Path is taken from the pasted selector; the live
                                    // selector's other settings stay as they are.
                                    BitmapPathSelector.Path = path_deserialized.Path;
                                }
                                else ExceptionRequest("Unable to read clipboard data as path.");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionRequest("Exception copying frame data from clipboard.", ex);
                    }
                },
                false, Clipboard.ContainsData(typeof(BitmapPathSelector).FullName)));
            //
            tsic.SeparatorAddIfNonEmpty();
            //
            // Recent "BitmapRegionSelector's"
            if (BitmapPathSelectorHistory.Length > 0)
            {
                // Each recent entry becomes a submenu item. Clicking one calls Add on the history
                // with that entry again and assigns a CloneSmart copy of its path to the live
                // selector.
                ToolStripMenuItem mi_PathHistory = ToolStripMenuItemNew("Recent path");
                ToolStripItemCollection tsic_menu = mi_PathHistory.DropDownItems;
                tsic_menu.AddRange(BitmapPathSelectorHistory.Objects.Convert((BitmapPathSelectorField brsfx) =>
                        ToolStripMenuItemNew(brsfx.Name, (s, e) =>
                        {
                            try
                            {
                            BitmapPathSelectorHistory.Add(brsfx);
                            BitmapPathSelector.Path = brsfx.Path.Path.CloneSmart();
                            }
                            catch (Exception ex)
                            {
                                ExceptionRequest("BitmapManagedTool_BitmapRegionSelector.ToolStripBarItem_ShapeNew: Exception assigning frame field '" + (s as ToolStripMenuItem).Text + "'.", ex);
                            }
                        }))
                );
                // The submenu is disabled if building the entries produced no items.
                mi_PathHistory.Enabled = mi_PathHistory.DropDownItems.Count > 0;
                tsic.Add(mi_PathHistory);
            }
            //
            // Add frame to recent
            tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.New1.ToBitmap(ToolStripMenuItemIconSize),
                "Add current path to recent list", (s, e) => 
                {
                    // The proposed name is "<count> point path" for paths of more than two points
                    // and "Line path" otherwise, followed by the current date. The hint about
                    // overriding an existing name is shown only when the history already has
                    // entries.
                    StringInputDialog d = new StringInputDialog((BitmapPathSelector.Path.Length > 2 ? BitmapPathSelector.Path.Length.ToLongString().CapitalizeFirst() + " point" : "Line") + " path - " + DateTime.Now.ToString("yyyy/MMM/dd"),
                        "Enter the name for the current path used in '" + txt_RecentlyUsedListName + "'." + "\nIf an entry with the same name already exists it will be overriden.".If(BitmapPathSelectorHistory.Length > 0),
                        "Name of the new entry in '" + txt_RecentlyUsedListName + "'");
                    d.Text = (s as ToolStripMenuItem).Text;
                    d.CopyFrom(this);
                    // The path is stored only if the dialog returns OK. The live selector goes
                    // through a serialize/deserialize round trip, so the history receives a
                    // separately built selector rather than the live one.
                    if (d.ShowDialog() == System.Windows.Forms.DialogResult.OK) BitmapPathSelectorHistory.Add(new BitmapPathSelectorField { Name = d.StringInput, Path = BitmapPathSelector.SerializeToMem().DeserializeFromMem() as BitmapPathSelector });
                },
                false, BitmapPathSelector.Path.Length > 1));
            //
            // Zero
            tsic.SeparatorAdd();

            // Clear path
            tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.DeleteRed.ToBitmap(ToolStripMenuItemIconSize),
                "Delete path", (s, e) => 
                {
                    // Deleting assigns a new, empty PolygonF instead of clearing the existing
                    // point list.
                    BitmapPathSelector.Path = new PolygonF();
                    ProgressStatusRequest("Path deleted.");
                },
                false, !BitmapPathSelector.Path.Points.IsNullOrEmpty()));

            //
            return tsic.Count - size0;
        }
        /// <summary>
        /// Inserts one check item per tool button, then a separator and the "Hide all", "Show all"
        /// and "Reset to default selections" commands, all starting at the clamped pos.
        /// </summary>
        public int AddMenuItem_ShowToolButtons(ToolStripItemCollection tsic, int pos)
        {
            int size0 = tsic.Count;
            pos = pos.Max(0).Min(size0);
            //
            // [ToolStrip] 
            if (ToolStripShowUpdateUserChangeable) tsic.Insert(pos++, ToolStripMenuItemNew(xxx_RegistrantUpdate_Image(ToolStripMenuItemIconSize), txt_RegistrantUpdate, (ss, ee) => ShowToolButtons(!ShowRegistrantUpdate, ShowBitmapInterpolationMode, ShowColorMatrix, ShowFiducialIsocrossEdit, ShowFiducialsFit), ShowRegistrantUpdate));
            if (ToolStripItemBitmapInterpolationModeUserChangeable) tsic.Insert(pos++, ToolStripMenuItemNew(xxx_BitmapInterpolationMode_Image(ToolStripMenuItemIconSize), txt_BitmapInterpolationMode, (ss, ee) => ShowToolButtons(ShowRegistrantUpdate, !ShowBitmapInterpolationMode, ShowColorMatrix, ShowFiducialIsocrossEdit, ShowFiducialsFit), ShowBitmapInterpolationMode));
            if (ToolStripItemColorMatrixUserChangeable) tsic.Insert(pos++, ToolStripMenuItemNew(xxx_ColorMatrix_Image(ToolStripMenuItemIconSize), txt_ColorMatrix, (ss, ee) => ShowToolButtons(ShowRegistrantUpdate, ShowBitmapInterpolationMode, !ShowColorMatrix, ShowFiducialIsocrossEdit, ShowFiducialsFit), ShowColorMatrix));
            if (ToolStripItemFiducialIsocrossEditUserChangeable) tsic.Insert(pos++, ToolStripMenuItemNew(xxx_FiducialIsocrossEdit_Image(ToolStripMenuItemIconSize), txt_FiducialIsocrossEdit, (ss, ee) => ShowToolButtons(ShowRegistrantUpdate, ShowBitmapInterpolationMode, ShowColorMatrix, !ShowFiducialIsocrossEdit, ShowFiducialsFit), ShowFiducialIsocrossEdit));
            // The fiducial fit toggle has no UserChangeable condition, so it is inserted every
            // time.
            tsic.Insert(pos++, ToolStripMenuItemNew(xxx_FiducialFit_Image(ToolStripMenuItemIconSize), txt_FiducialFit, (ss, ee) => ShowToolButtons(ShowRegistrantUpdate, ShowBitmapInterpolationMode, ShowColorMatrix, ShowFiducialIsocrossEdit, !ShowFiducialsFit), ShowFiducialsFit));
            //
            // [ToolFrame] 
            if (ir_Registrator.ToolStripShowFrameUserChangeable) tsic.Insert(pos++, ToolStripMenuItemNew(Resources.Icons.PreDef.FrameShapeRectangle.ToBitmap(ToolStripMenuItemIconSize), "Show ", (ss, ee) => ir_Registrator.ToolStripShowFrame = !ir_Registrator.ToolStripShowFrame, ir_Registrator.ToolStripShowFrame));
            // The separator is inserted at pos, so the bulk commands that follow always come after
            // it.
            tsic.SeparatorAdd(pos++);
            // Hide all
            tsic.Insert(pos++, ToolStripMenuItemNew(Resources.Icons.PreDef.DeleteRed.ToBitmap(ToolStripMenuItemIconSize), "Hide all", (ss, ee) => ShowToolButtonsAll(false), ShowToolButtonsAllIsFalse()));
            // Show all
            tsic.Insert(pos++, ToolStripMenuItemNew(Resources.Icons.PreDef.All.ToBitmap(ToolStripMenuItemIconSize), "Show all", (ss, ee) => ShowToolButtonsAll(true), ShowToolButtonsAllIsTrue()));
            // Revert
            tsic.Insert(pos++, ToolStripMenuItemNew(Resources.Icons.PreDef.Undo.ToBitmap(ToolStripMenuItemIconSize), "Reset to default selections", (ss, ee) => ShowToolButtonsDefault(), ShowToolButtonsDefaultIsTrue()));
            //
            return tsic.Count - size0;
        }
        /// <summary>
        /// Adds the isocenter command only when both the reference and the registrant are
        /// non-empty. Otherwise the method returns 0.
        /// </summary>
        public int AddMenuItem_AssignIsoCenter(ToolStripItemCollection tsic, int pos)
        {
            int size0 = tsic.Count;
            pos = pos.Max(0).Min(size0);
            if (ClassExtensions.IsNotNullOrEmpty(BitmapManagedReference) && ClassExtensions.IsNotNullOrEmpty(BitmapManagedRegistrant))
            {
                // The isocenter point is looked up in the reference's fiducials, and the item is
                // enabled only when that lookup gives a non-null result.
                BitmapPointSelector registrant_isocenter = BitmapManagedReference.Fiducials.First(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter);
                // Clicking assigns the result of ClassExtensions.Remove, applied to the
                // registrant's fiducials and the IsoCenter point type, back to
                // BitmapManagedRegistrant.Fiducials.
                tsic.Insert(pos++, ToolStripMenuItemNew(BitmapPointSelector.PointTypes.IsoCenter.ToPointerStyle().ToIcon().ToBitmap(ToolStripMenuItemIconSize), "Assign isocenter fiducial to registrant", (ss, ee) => BitmapManagedRegistrant.Fiducials = ClassExtensions.Remove(~BitmapManagedRegistrant.Fiducials, BitmapPointSelector.PointTypes.IsoCenter), false, registrant_isocenter != null, "Assigns isocenter fiducial to registrant using current registration position."));
            }
            return tsic.Count - size0;
        }
        /// <summary>
        /// Inserts one submenu holding six commands: three frame-based centre matches and three
        /// unframed ones, one for each RGB channel. Because only the submenu lands in tsic, the
        /// method returns 1, or 0 when an image is missing.
        /// </summary>
        public int AddMenuItem_MatchValueCenters(ToolStripItemCollection tsic, int pos)
        {
            int size0 = tsic.Count;
            pos = pos.Max(0).Min(size0);
            if (ClassExtensions.IsNotNullOrEmpty(BitmapManagedReference) && ClassExtensions.IsNotNullOrEmpty(BitmapManagedRegistrant))
            {
                ArrayOfAnyType<ColorChannel, IUnitId> UnitId = BitmapManagedReference.ImageContext.ImageInfo.UnitId;
                // When the R, G and B channels share one unit, that unit's short name, in lower
                // case, replaces the word "value" in the caption.
                bool ch_all = UnitId[ColorChannel.R] == UnitId[ColorChannel.G] && UnitId[ColorChannel.R] == UnitId[ColorChannel.B];
                ToolStripMenuItem mi_MatchValueCenters = ToolStripMenuItemNew("Match both " + (ch_all ? UnitId[ColorChannel.R].ShortName.ToLower() : "value") + " centers");
                // The whole submenu is disabled while the registrator's coordinate system cannot
                // be changed.
                mi_MatchValueCenters.Enabled = ir_Registrator.CoordinateSystemChangeable;
                tsic.Insert(pos++, mi_MatchValueCenters);
                // The base icon is the reference bitmap scaled to icon size at half transparency.
                // The channel items add the registrator frame shape and the unit icon over it.
                Bitmap BitmapManagedReference_Icon = BitmapManagedReference.BitmapUserSize(ToolStripMenuItemIconSize.ToSize()).CloneSmart().MakeTransparent(0.5f);
                ColorsRGB.RGB.ToColorChannels().Iterate(ccx =>
                {
                    IUnitId m_unit = UnitId[ccx].ToPreDef();
                    mi_MatchValueCenters.DropDownItems.Add(ToolStripMenuItemNew(
                        BitmapManagedReference_Icon.Overlay((ir_Registrator.Frame != null ? ir_Registrator.Frame.Shape : BitmapRegionSelector.Shapes.none).ToIcon().ToBitmap(ToolStripMenuItemIconSize), 0.5f, ContentAlignment.TopRight)
                            .Overlay(m_unit.DisplayIcon().ToBitmap(ToolStripMenuItemIconSize), 0.5f, ContentAlignment.BottomLeft),
                        "Frame " + m_unit.ShortName.ToLower() + " center " + ccx.DisplayName().ToLower(),
                        (ss, ee) => { MatchValueCenters(ccx, true); }));
                }
                );
                // The second group gets its own separator and a fainter base icon, rebuilt at 0.7
                // transparency.
                mi_MatchValueCenters.DropDownItems.SeparatorAdd();
                BitmapManagedReference_Icon = BitmapManagedReference.BitmapUserSize(ToolStripMenuItemIconSize.ToSize()).CloneSmart().MakeTransparent(0.7f);
                ColorsRGB.RGB.ToColorChannels().Iterate(ccx =>
                {
                    IUnitId m_unit = UnitId[ccx].ToPreDef();
                    mi_MatchValueCenters.DropDownItems.Add(ToolStripMenuItemNew(
                        BitmapManagedReference_Icon.Overlay(Resources.Icons.PreDef.ReferenceBlue.ToBitmap(ToolStripMenuItemIconSize).TransformHue(Color.Blue, ccx.ToColor()), 0.5f, ContentAlignment.TopRight)
                            .Overlay(m_unit.DisplayIcon().ToBitmap(ToolStripMenuItemIconSize), 0.5f, ContentAlignment.BottomLeft),
                        m_unit.ShortName.CapitalizeAllFirst() + " center " + ccx.DisplayName().ToLower(),
                        (ss, ee) => { MatchValueCenters(ccx, false); }));
                }
                );
            }
            return tsic.Count - size0;
        }
        /// <summary>
        /// Adds a single command that maps the registrant's image centre onto the reference's image
        /// centre through MatchPoints.
        /// </summary>
        public int AddMenuItem_MatchImageCenters(ToolStripItemCollection tsic, int pos)
        {
            int size0 = tsic.Count;
            pos = pos.Max(0).Min(size0);
            if (ClassExtensions.IsNotNullOrEmpty(BitmapManagedReference) && ClassExtensions.IsNotNullOrEmpty(BitmapManagedRegistrant))
            {
                // pos is not advanced because only one item is inserted. The icon is sized with
                // ComboBoxItemIconSize, not ToolStripMenuItemIconSize.
                tsic.Insert(pos, ToolStripMenuItemNew(Resources.Icons.PreDef.DocNew.ToBitmap(ComboBoxItemIconSize).MakeTransparent(0.25f),
                    "Match both image centers", (ss, ee) => MatchPoints(BitmapManagedReference.RectangleF.MiddleCenter(), BitmapManagedRegistrant.RectangleF.MiddleCenter()),
                    false, ir_Registrator.CoordinateSystemChangeable, "Matches centers of both image rectanbgke with eachother."));
            }
            return tsic.Count - size0;
        }
        /// <summary>
        /// Adds a command only when the registrant has at least one frame of type DoseRegion.
        /// Otherwise the method returns 0.
        /// </summary>
        public int AddMenuItem_CenterRegistrantFrame(ToolStripItemCollection tsic, int pos)
        {
            int size0 = tsic.Count;
            pos = pos.Max(0).Min(size0);
            if (ClassExtensions.IsNotNullOrEmpty(BitmapManagedReference) && ClassExtensions.IsNotNullOrEmpty(BitmapManagedRegistrant))
            {
                BitmapRegionSelector[] BitmapManagedRegistrant_DoseRegion_s = BitmapManagedRegistrant.Frames.ToArray().Filter(BitmapRegionSelector.RegionTypes.DoseRegion);
                if (BitmapManagedRegistrant_DoseRegion_s.LengthSafe() > 0)
                {
                    // When several dose frames exist, the one with the largest area is chosen
                    // while the menu is built, and that same frame is moved when the item is
                    // clicked.
                    BitmapRegionSelector BitmapManagedRegistrant_DoseRegion_AreaMax = BitmapManagedRegistrant_DoseRegion_s.Maximum(bs => bs.GetSize().Area());
                    tsic.Insert(pos++, ToolStripMenuItemNew(BitmapManagedRegistrant_DoseRegion_AreaMax.RegionType.ToIconBitmap(ToolStripMenuItemIconSize),
                        "Center registrant dose frame to reference", (ss, ee) =>
                        {
                            // The shift is the reference image centre minus the dose frame centre.
                            // For example, with a reference centre of (100,50) and a frame centre
                            // of (30,20), the registrant moves by (70,30).
                            PointF rf_move = BitmapManagedReference.RectangleF.MiddleCenter() - new SizeF(BitmapManagedRegistrant_DoseRegion_AreaMax.RectangleF.MiddleCenter());
                            BitmapManagedRegistrant.Translate((float)rf_move.X, (float)rf_move.Y, 0, true, true);
                            // The registrant bitmap is updated right after the translation, so the
                            // new position is shown.
                            BitmapManagedRegistrant.BitmapUpdate(true);
                        }, false, true,
                        "Adjusts registrant position so that " + (BitmapManagedRegistrant_DoseRegion_s.Length > 1 ? "largest " : "") + "dose frame is at the center of the reference image."
                    ));
                }
            }
            return tsic.Count - size0;
        }
        #endregion // Functions
        #region Events
        /// <summary>
        /// Subscriptions are passed straight to ir_Registrator's event, so handlers are raised by
        /// that control and receive whatever sender it supplies.
        /// </summary>
        public event CancelEventHandler ContextMenuStrip_Reference_Opening
        {
            add { ir_Registrator.ContextMenuStrip_Reference_Opening += value; }
            remove { ir_Registrator.ContextMenuStrip_Reference_Opening -= value; }
        }
        public event CancelEventHandler ContextMenuStrip_Registrant_Opening
        {
            add { ir_Registrator.ContextMenuStrip_Registrant_Opening += value; }
            remove { ir_Registrator.ContextMenuStrip_Registrant_Opening -= value; }
        }
        /// <summary>
        /// Rebuilds the registrant update menu from scratch on each opening, so its items reflect
        /// the current state.
        /// </summary>
        private void xxx_RegistrantUpdate_Opening(ToolStripItemCollection tsic, EventArgs e)
        {
            tsic.Clear();
            AddMenuItem_RegistrantUpdate(tsic);
        }
        private void xxx_BitmapInterpolationMode_Opening(ToolStripItemCollection tsic, EventArgs e)
        {
            tsic.Clear();
            AddMenuItem_BitmapInterpolationMode(tsic);
        }
        /// <summary>
        /// Builds the fiducial fit menu: the fiducial commands, then the isocenter command at the
        /// end, then the centre-matching commands inserted as a block near the item captioned
        /// txt_RegistrationType.
        /// </summary>
        private void xxx_FiducialFit_Opening(ToolStripItemCollection tsic, EventArgs e)
        {
            tsic.Clear();
            bool ChangeBitmapQeueueIsAllowed = ir_Registrator.CoordinateSystemChangeable;
            AddMenuItem_Fiducials(tsic);
            tsic.SeparatorAdd();
            AddMenuItem_AssignIsoCenter(tsic, tsic.Count);
            int ipos = ToolStripItemIdxFromText(txt_RegistrationType, tsic);
            // If the txt_RegistrationType item is found at index 5, the separator goes in at index
            // 4 and the matching commands follow at 5, 6 and 7. If the item is not found, the
            // block is appended at the end.
            ipos = ipos < 0 ? tsic.Count : ipos - 1;
            tsic.SeparatorAdd(ipos++);
            // Each helper returns the number of items it inserted, so adding the result to ipos
            // keeps the next helper's items directly after the previous ones.
            ipos += AddMenuItem_MatchValueCenters(tsic, ipos);
            ipos += AddMenuItem_MatchImageCenters(tsic, ipos);
            ipos += AddMenuItem_CenterRegistrantFrame(tsic, ipos);
            // The separators above are added whether or not the following helpers insert anything,
            // for example when an image is missing. This final separator pass runs over the whole
            // finished collection.
            tsic.SeparatorRemoveAllOdds();
        }
        private void bt_FiducialIsocrossEdit_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Fills the context menu's own items each time it opens.
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            xxx_FiducialIsocrossEdit_Opening(tsic, e);
            // Cancelling the opening when no items were produced keeps an empty context menu from
            // popping up.
            e.Cancel = tsic.Count == 0;
        }
        #endregion // Events
    }
}
