/*
 * Builds the drop-down and context menu items for an image view with axes: grid lines, aligning
 * the image to its overlay, the rotation pole tool, deceleration speed and stretch factor. Menus
 * are rebuilt from the current property values each time they open. Check marks reflect the live
 * state, and each click handler writes back through the public properties. The ContextMenuStrip
 * setter passes one strip to both this control and the inner image area. When the cursor is over
 * the rotation pole marker, the inner area's opening handler replaces the items with pole-specific
 * ones.
 */
using Basics;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CDraw = System.Drawing.Color;
using int_cs = System.Int32;
using float_cs = System.Single;
using float_mv = System.Single;
using PointF_mv = System.Drawing.PointF;
using string_ch = System.String;

namespace BasicsWinCtrl
{
    public partial class ImageAreaWithAxisWinCtrl : BaseControl, IAxisUnitMode, IRecurSerializable, ICoordinateTransition, IImageHitTest, IGraphicsContentControl, IGraphicsContent
    {
        #region ToolStrip: Common
        /// <summary>
        /// Lists the predefined deceleration factors in reverse order, labelled as percentages: a
        /// factor of 0.5 formats as "50 %". A click stores the factor, switches deceleration on and
        /// calls the update, so choosing a speed also activates it. The item is checked only when
        /// its value equals the current factor exactly.
        /// </summary>
        public ToolStripItem[] MenuItems_DecelerationSpeed => CoordinateSystemToolDeceleration_PreDef.Reverse().Convert((float fx) =>
            ToolStripMenuItemNew(fx.ToString("0.# %"), (object ss, EventArgs ee) => { CoordinateSystemToolDeceleration = fx; CoordinateSystemToolDecelerate = true; xxx_Decelerate_Update(); }, CoordinateSystemToolDeceleration == fx));
        public ToolStripItem[] MenuItems_ImageGrid
        {
            // Builds new items on every get, so the check marks follow the grid state at the
            // moment the menu opens.
            get
            {
                var Items = new System.Collections.Generic.List<ToolStripItem>();
                // Replaces GridPen rather than changing it in place, and copies the dash style and
                // pattern across. An empty colour or a width of zero or less keeps the current
                // value. For example, (Color.Empty, 2) changes only the width.
                Action<CDraw, float_cs> AssignToGridPen = (CDraw Color_x, float_cs LineWidth_x) =>
                {
                    if (Color_x.IsEmpty) Color_x = GridPen.Color;
                    if (LineWidth_x <= 0) LineWidth_x = GridPen.Width;
                    GridPen = new Pen(Color_x) { Width = LineWidth_x, DashStyle = GridPen.DashStyle, DashPattern = GridPen.DashPattern };

                    // Picking a colour or width while both grid directions are off would have no
                    // visible effect, so this turns both directions on.
                    if (!ShowHorizontalGrid_ && !ShowVerticalGrid_) { ShowHorizontalGrid = true; ShowVerticalGrid = true; }
                    if (!ShowGridEnabled) ShowGridEnabled = true;
                };

                // These four items cover every combination of the two grid flags, so at most one
                // of them is checked at a time.
                Items.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.TableEmpty.ToBitmap(ToolStripMenuItemIconSize), "None", (object ss, EventArgs ee) => { ShowHorizontalGrid = false; ShowVerticalGrid = false; ShowGridEnabled = true; }, !ShowHorizontalGrid && !ShowVerticalGrid));
                Items.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.GridHorizontal.ToBitmap(ToolStripMenuItemIconSize), "Horizontal", (object ss, EventArgs ee) => { ShowHorizontalGrid = true; ShowVerticalGrid = false; ShowGridEnabled = true; }, ShowHorizontalGrid && !ShowVerticalGrid));
                Items.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.GridVertical.ToBitmap(ToolStripMenuItemIconSize), "Vertical", (object ss, EventArgs ee) => { ShowHorizontalGrid = false; ShowVerticalGrid = true; ShowGridEnabled = true; }, !ShowHorizontalGrid && ShowVerticalGrid));
                Items.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.GridFull.ToBitmap(ToolStripMenuItemIconSize), "Horizontal and vertical", (object ss, EventArgs ee) => { ShowHorizontalGrid = true; ShowVerticalGrid = true; ShowGridEnabled = true; }, ShowHorizontalGrid && ShowVerticalGrid));
                Items.Add(new ToolStripSeparator());
                // The icon is chosen by the position of the width in LineWidth_PreDef, so
                // LineWidth_PreDefIcon has to hold an icon for each index of that list.
                Items.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.LineWidth.ToBitmap(ToolStripMenuItemIconSize), "Line width", LineWidth_PreDef.Convert((float fx, int_cs ix) => ToolStripMenuItemNew(LineWidth_PreDefIcon[ix].ToBitmap(ToolStripMenuItemIconSize), fx.ToString(), (object ss, EventArgs ee) => { AssignToGridPen(CDraw.Empty, fx); ShowGridEnabled = true; }, GridPen_.Width == fx))));
                Items.Add(new ToolStripSeparator());
                // A predefined colour is checked only when it equals the current pen colour
                // exactly.
                GridColor_PreDef.Convert((CDraw cx) => new ColorToolStripMenuItem(cx, (object ss, EventArgs ee) => { AssignToGridPen(cx, -1); ShowGridEnabled = true; }, cx == GridPen_.Color)).Iterate(tsmix => Items.Add(tsmix));
                Items.Add(new ToolStripSeparator());
                // A colour picked in the dialog is applied with the current width kept. It is also
                // added to GridColor_PreDef, so later menus list it as a predefined colour.
                Items.Add(ToolStripMenuItemNew_ColorDialog("Pick new color", GridColor_PreDef, GridPen_.Color, (object s, ColorEventArgs e) => { AssignToGridPen(e.Color, -1); GridColor_PreDef_Add(e.Color); ShowGridEnabled = true; }));

                return Items.ToArray();
            }
        }
        /// <summary>
        /// Each shift is the overlay's reference point, scaled by StretchFactorOverlay, minus the
        /// same reference point of the image after ToOrg maps it back through the stretched
        /// coordinate system. A click passes that difference to ImageShift, which brings the two
        /// points together. With GroupMenuItems set, each family goes into its own submenu;
        /// otherwise the families are added flat, separated by separators.
        /// </summary>
        public ToolStripItem[] MenuItems_ImageAlignment(bool GroupMenuItems)
        {
            var Placement = CoordinateSystemWithStretchImageRelative;
            // Both bitmaps are needed to compute a shift. Without them every shift is zero and
            // Enable is passed to each item.
            var Enable = Image != null && ImageOverlay != null;
            var DisplayNamePrefix = "Align ";
            var StretchFactor = ImageAreaControl_.AdjustForResolutionImageVsImageOverlay ? StretchFactorResolutionImageVsImageOverlay : StretchFactorNeutral;
            var ContentAlignments = System.Enum.GetValues(typeof(ContentAlignment)) as ContentAlignment[];
            var Items = new System.Collections.Generic.List<ToolStripItem>();
            // This array fixes the order Left, Center, Right. The enum's own value order is Left,
            // Right, Center.
            var HorizontalAlignments = new HorizontalAlignment[] { HorizontalAlignment.Left, HorizontalAlignment.Center, HorizontalAlignment.Right };
            // Horizontal example: if the scaled overlay edge lies at 200 and the image envelope
            // edge maps to 150, the shift is 50 and the click moves the image right by 50.
            var HorizontalAlignmentShift = new ArrayOfAnyType<HorizontalAlignment, float_mv>(HorizontalAlignments, HorizontalAlignments.Convert((HorizontalAlignment hax) => Enable ? ImageOverlay.Size.ToRectangle().x(hax) * StretchFactorOverlay.X - ImageAreaControl_.CoordinateSystemImageStretched.ToOrg(Image.Size.ToSizeF().ToRectangleF().Points()).ToRectangleEnvelope().x(hax) : 0));
            // An item is checked only when Enable holds and its shift is already near zero,
            // meaning the image is aligned at that edge.
            var HorizontalAlignmentToolStripMenuItems = HorizontalAlignments.Convert((HorizontalAlignment hax) => ToolStripMenuItemNew(hax.ToIconArrow().ToBitmap(ToolStripMenuItemIconSize), GroupMenuItems ? hax.DisplayName().CapitalizeFirst() : DisplayNamePrefix + hax.DisplayName(), (object ss, EventArgs ee) => ImageShift(HorizontalAlignmentShift[hax], 0), HorizontalAlignmentShift[hax].IsNearZero() & Enable, Enable));
            if (GroupMenuItems) Items.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.CenterHorizontal.ToBitmap(ToolStripMenuItemIconSize), "Align image and overlay horizontally", HorizontalAlignmentToolStripMenuItems));
            else Items.AddRange(HorizontalAlignmentToolStripMenuItems);
            var VerticalAlignments = System.Enum.GetValues(typeof(VerticalAlignment)) as VerticalAlignment[];
            // This is the vertical counterpart of the horizontal shifts, using the y reference
            // points and StretchFactorOverlay.Y.
            var VerticalAlignmentShift = new ArrayOfAnyType<VerticalAlignment, float_mv>(VerticalAlignments, VerticalAlignments.Convert((VerticalAlignment vax) => Enable ? ImageOverlay.Size.ToRectangle().y(vax) * StretchFactorOverlay.Y - ImageAreaControl_.CoordinateSystemImageStretched.ToOrg(Image.Size.ToSizeF().ToRectangleF().Points()).ToRectangleEnvelope().y(vax) : 0));
            var VerticalAlignmentToolStripMenuItems = VerticalAlignments.Convert((VerticalAlignment vax) => ToolStripMenuItemNew(vax.ToIconArrow().ToBitmap(ToolStripMenuItemIconSize), GroupMenuItems ? vax.DisplayName().CapitalizeFirst() : DisplayNamePrefix + vax.DisplayName(), (object ss, EventArgs ee) => ImageShift(new PointF(0, VerticalAlignmentShift[vax])), VerticalAlignmentShift[vax].IsNearZero() & Enable, Enable));
            if (GroupMenuItems) Items.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.CenterVertical.ToBitmap(ToolStripMenuItemIconSize), "Align image and overlay vertically", VerticalAlignmentToolStripMenuItems));
            else { Items.Add(new ToolStripSeparator()); Items.AddRange(VerticalAlignmentToolStripMenuItems); }
            // This combines both axes in one step. Map from an empty origin applies
            // StretchFactorOverlay to the overlay point before the image point is subtracted.
            var ContentAlignmentShift = new ArrayOfAnyType<ContentAlignment, PointF_mv>(ContentAlignments, ContentAlignments.Convert((ContentAlignment cax) => Enable ? ImageOverlay.Size.ToRectangle().Point(cax).ToPointF().Map(PointF_mv.Empty, StretchFactorOverlay).Subtract(ImageAreaControl_.CoordinateSystemImageStretched.ToOrg(Image.Size.ToRectangle().Point(cax).ToPointF())) : PointF_mv.Empty));
            var ContentAlignmentToolStripMenuItems = ContentAlignments.Convert((ContentAlignment cax) => ToolStripMenuItemNew(cax.ToArrowIcon().ToBitmap(ToolStripMenuItemIconSize), GroupMenuItems ? cax.DisplayName().CapitalizeFirst() : DisplayNamePrefix + cax.DisplayName(), (object ss, EventArgs ee) => ImageShift(ContentAlignmentShift[cax]), ContentAlignmentShift[cax].IsNearEmpty() & Enable, Enable));
            if (GroupMenuItems) Items.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.CenterHorizontal.ToBitmap(ToolStripMenuItemIconSize).Overlay(Resources.Icons.PreDef.CenterVertical.ToBitmap(ToolStripMenuItemIconSize)), "Align image and overlay location", ContentAlignmentToolStripMenuItems));
            else { Items.Add(new ToolStripSeparator()); Items.AddRange(ContentAlignmentToolStripMenuItems); }
            var PrefixImage = GroupMenuItems ? "Image " : "Align image "; var PrefixOverlay = "Overlay ";
            // This is a nested menu that pairs any image reference point with any overlay
            // reference point. With nine ContentAlignment values, that gives 81 leaf items. The
            // pairs are never checked, and each shift is computed only when the item is clicked.
            var BalanceToolStripMenuItems = ContentAlignments.Convert((ContentAlignment caximg) =>
                ToolStripMenuItemNew(caximg.ToArrowIcon().ToBitmap(ToolStripMenuItemIconSize), PrefixImage + caximg.DisplayName(), ContentAlignments.Convert((ContentAlignment caxovl) =>
                   ToolStripMenuItemNew(caxovl.ToArrowIcon().ToBitmap(ToolStripMenuItemIconSize), PrefixOverlay + caxovl.DisplayName(), (object ss, EventArgs ee) => ImageShift(Enable ? ImageOverlay.Size.ToRectangle().Point(caxovl).ToPointF().Multiply(StretchFactorOverlay).Subtract(ImageAreaControl_.CoordinateSystemImageStretched.ToOrg(Image.Size.ToRectangle().Point(caximg).ToPointF())) : PointF_mv.Empty), false, Enable))));
            if (GroupMenuItems) Items.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.MoveHorizontalVertical.ToBitmap(ToolStripMenuItemIconSize), "Align mixed loctions", BalanceToolStripMenuItems));
            else { Items.Add(new ToolStripSeparator()); Items.AddRange(BalanceToolStripMenuItems); }

            return Items.ToArray();
        }
        public ToolStripItem[] MenuItems_ImageRotationPole
        {
            get
            {
                var Image_Size = Image != null ? Image.Size : Size.Empty;
                var ImageOverlay_Size = ImageOverlay != null ? ImageOverlay.Size : Size.Empty;
                // Returns an empty array when neither bitmap has a size, so no pole menu is
                // offered without content.
                if (Image_Size.IsEmpty && ImageOverlay_Size.IsEmpty) return new ToolStripItem[0];
                var StretchFactor =  ImageAreaControl_.AdjustForResolutionImageVsImageOverlay ? StretchFactorResolutionImageVsImageOverlay : StretchFactorNeutral;
                var ContentAlignments = System.Enum.GetValues(typeof(ContentAlignment)) as ContentAlignment[];
                var Items = new System.Collections.Generic.List<ToolStripItem>();

                // One item per tool mode. Choosing a mode also allows image dragging, so the
                // selected tool can act at once.
                Items.AddRange(((System.Enum.GetValues(typeof(CoordinateSystemToolModes)) as CoordinateSystemToolModes[]).Convert((CoordinateSystemToolModes cstmx)
                    => ToolStripMenuItemNew(cstmx.ToIcon().ToBitmap(ToolStripMenuItemIconSize), cstmx.DisplayName().CapitalizeFirst(), (object ss, EventArgs ee) => { CoordinateSystemToolMode = cstmx; ImageDraggingAllowed = true; }, CoordinateSystemToolMode == cstmx))));
                Items.Add(new ToolStripSeparator());
                // Enabled only when the image has a size and the centre cross is enabled. It is
                // checked when the pole already sits at the cross.
                Items.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.IsoCross.ToBitmap(BaseControl.ToolStripBarIconSize), "Move pole to " + CenterCrossName, (object ss, EventArgs ee) => CoordinateSystemRotationPoleOriginal = CenterCrossLocationOriginal, CoordinateSystemRotationPoleOriginal == CenterCrossLocationOriginal, !Image_Size.IsEmpty && CenterCrossEnabled));
                // Places the pole at the middle of the image's pixel rectangle.
                Items.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.RegistrationFit.ToBitmap(BaseControl.ToolStripBarIconSize), "Move pole to image center", (object ss, EventArgs ee) => CoordinateSystemRotationPoleOriginal = (PointF_mv)Image_Size.ToRectangle().MiddleCenter(), CoordinateSystemRotationPoleImagePixel == (PointF_mv)Image_Size.ToRectangle().MiddleCenter(), !Image_Size.IsEmpty && CenterCrossEnabled));
                Items.Add(new ToolStripSeparator());
                // Recolours the pole's pointer icon from red to the pole's own colour. While the
                // pole is hidden, a red cross is drawn over the icon.
                Items.Add(ToolStripMenuItemNew(bps_CoordinateSystemRotationPole.PointerStyle.ToIcon().ToBitmap(BaseControl.ToolStripMenuItemIconSize).TransformHue(CDraw.Red, bps_CoordinateSystemRotationPole.PointerColor).Overlay((CoordinateSystemRotationPoleVisible ? Resources.Icons.PreDef.Empty : Resources.Icons.PreDef.OverlayCrossRed).ToBitmap(BaseControl.ToolStripMenuItemIconSize)), "Show rotation pole", (object ss, EventArgs ee) => CoordinateSystemRotationPoleVisible = !CoordinateSystemRotationPoleVisible, CoordinateSystemRotationPoleVisible));
                Items.Add(ToolStripMenuItemNew("Move rotation pole with image", (object ss, EventArgs ee) => CoordinateSystemRotationPoleMoveWithImage = !CoordinateSystemRotationPoleMoveWithImage, CoordinateSystemRotationPoleMoveWithImage));

                return Items.ToArray();
            }
        }
        #endregion

        #region ContextMenuStrip
        public override ContextMenuStrip ContextMenuStrip
        {
            // Hands the same strip to the inner image area and to the base control, so
            // right-clicking either one opens this menu.
            set { ImageAreaControl_.ContextMenuStrip = value; base.ContextMenuStrip = value; }
        }

        /// <summary>
        /// Raised after the built-in items are added and before separator cleanup and the empty
        /// check. Handlers can therefore add items or set Cancel.
        /// </summary>
        public event CancelEventHandler ContextMenuStrip_Opening;

        private void this_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Clears the strip first, so each opening starts from nothing.
            var tsic = (sender as ContextMenuStrip).Items; tsic.Clear();

            // The unit items are useful only while the axes are shown.
            if (ShowAxis)
            {
                AddMenuItems_UnitsWatched(tsic);
                AddMenuItems_UnitsWatchedFormat(tsic);
                tsic.SeparatorAddIfNonEmpty();
            }
            AddMenuItem_CopyChart(tsic); tsic.SeparatorAddIfNonEmpty();
            AddMenuItem_OptionsChart(tsic);

            if (ContextMenuStrip_Opening != null) ContextMenuStrip_Opening(sender, e);

            // Removes odd separators left over between groups, then cancels the opening if nothing
            // remains, so an empty menu never appears.
            tsic.SeparatorRemoveAllOdds(); e.Cancel = tsic.Count == 0;
        }

        private void ImageAreaControl_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // MousePosition is in screen coordinates, so it is converted to the inner area's
            // client coordinates before hit-testing the pole marker. Outside the marker the items
            // are left as they are.
            if (bps_CoordinateSystemRotationPole.HitTest(ImageAreaControl_.PointToClient(MousePosition)).InFrame)
            {
                var tsic = (sender as ContextMenuStrip).Items; tsic.Clear();

                tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.PanelBlank.ToBitmap(BaseControl.ToolStripMenuItemIconSize), "Numeric position input", (object ss, EventArgs ee) =>
                { var ppi = BitmapManagedRegistrationWinCtrl.BitmapPointSelectorPointInputDialog;
                    ppi.CopyFrom(ClientControl.FindParentOfType<BaseControl>());
                    // Bounds the input to the image's pixel rectangle and passes the image
                    // resolution.
                    ppi.Envelope = Image.Size.ToRectangle(); ppi.ResolutionDpi = Image.Resolution();
                    ppi.BitmapPointSelector = bps_CoordinateSystemRotationPole; ppi.CopyFrom(FindForm()); ppi.CenterToControl(this);
                    // Takes the unit mode from the nearest parent that provides one; otherwise the
                    // dialog keeps its current mode.
                    var aum = ClientControl.FindParentOfType<IAxisUnitMode>(); if (aum != null) ppi.AxisUnitMode = aum.AxisUnitMode;
                    // Runs modally, then detaches the pole selector from the dialog.
                    ppi.ShowDialog(); ppi.BitmapPointSelector = null;
                }));
                tsic.SeparatorAdd();
                (System.Enum.GetValues(typeof(CoordinateSystemToolModes)) as CoordinateSystemToolModes[]).Convert((CoordinateSystemToolModes cstmx)
                    => ToolStripMenuItemNew(cstmx.ToIcon().ToBitmap(ToolStripMenuItemIconSize), cstmx.DisplayName(), (object ss, EventArgs ee) => CoordinateSystemToolMode = cstmx, CoordinateSystemToolMode == cstmx)).AddTo(tsic);
                tsic.SeparatorAdd();
                // Toggles deceleration. The icon switches between slow and fast to show the
                // current state.
                tsic.Add(ToolStripMenuItemNew((CoordinateSystemToolDecelerate ? Resources.Icons.PreDef.MoveSlow : Resources.Icons.PreDef.MoveFast).ToBitmap(BaseControl.ToolStripMenuItemIconSize), "Decelerate image movements", (object ss, EventArgs ee) => CoordinateSystemToolDecelerate = !CoordinateSystemToolDecelerate, CoordinateSystemToolDecelerate));
                AddMenuItem_DecelerationSpeed(tsic);
                tsic.SeparatorAdd();


                // Gathers the pole marker's own option items in an Options submenu.
                var tsi_Options = ToolStripMenuItemNew(BaseControl.ToolStripMenuItemText_Options); tsi_Options.Image = Resources.Icons.PreDef.Tools1.ToBitmap(BaseControl.ToolStripMenuItemIconSize);
                bps_CoordinateSystemRotationPole.AddMenuItem_Options(tsi_Options.DropDownItems);
                tsic.Add(tsi_Options);
            }
        }
        #endregion

        #region StretchFactor
        private void bt_StretchFactor_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Cancels the opening when the rebuild produces no items.
            var tsic = (sender as ContextMenuStrip).Items; xxx_StretchFactor_Opening(tsic, e); e.Cancel = tsic.Count == 0;
        }

        private void xxx_StretchFactor_Opening(ToolStripItemCollection tsic, EventArgs e)
        {
            // Clears the collection, then adds the stretch factor items through
            // AddMenuItem_StretchFactor with the argument 0.
            tsic.Clear(); AddMenuItem_StretchFactor(tsic, 0);
        }
        #endregion

        #region Grid
        private void bt_Grid_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            var tsic = (sender as ContextMenuStrip).Items; xxx_Grid_Opening(tsic, e); e.Cancel = tsic.Count == 0;
        }

        private void xxx_Grid_Opening(ToolStripItemCollection tsic, EventArgs e)
        {
            tsic.Clear();
            // Reads MenuItems_ImageGrid once, which creates a fresh set of grid items for this
            // opening.
            MenuItems_ImageGrid.Iterate(tsix => tsic.Add(tsix));
        }
        #endregion

        #region Decelerate
        private void bt_Decelerate_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Delegates the rebuild to xxx_Decelerate_Opening and cancels the menu if that leaves
            // it empty.
            var tsic = (sender as ContextMenuStrip).Items; xxx_Decelerate_Opening(tsic, e); e.Cancel = tsic.Count == 0;
        }
        #endregion
    }
}
