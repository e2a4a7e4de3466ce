using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Basics;
using DrawingSizeE = System.Drawing.Size;
using DrawingSizeF = System.Drawing.SizeF;
using DrawingPointE = System.Drawing.Point;
using DrawingPointF = System.Drawing.PointF;
using DrawingRectangleE = System.Drawing.Rectangle;
using DrawingRectangleF = System.Drawing.RectangleF;
using DrawingImage = System.Drawing.Image;
using DrawingBitmap = System.Drawing.Bitmap;
using DrawingIcon = System.Drawing.Icon;
using System.Drawing.Drawing2D;
using Numerics;

namespace BasicsWinCtrl
{
    public partial class ImageAreaWithAxisWinCtrl : BaseControl, IAxisUnitMode, IRecurSerializable, ICoordinateTransition, IImageHitTest, IGraphicsContentControl, IGraphicsContent
    {
        #region Menu items

        /// <summary>
        /// Build context menu: Coordinate system/chart options
        /// </summary>
        /// <param name="tsic"> Item collection to add item to </param>
        /// <param name="Text"> Menu text </param>
        /// <param name="pos"> Position to insert item </param>
        /// <returns> Number of menu items added </returns>
        public int AddMenuItem_OptionsChart (ToolStripItemCollection tsic, string Text, int pos)
        {
            int n0 = tsic.Count;
            if (pos < 0)
                pos = n0;
            // A null or empty text falls back to the default options caption.
            if (Text == null)
                Text = string.Empty;
            if (Text.Length == 0)
                Text = ToolStripMenuItemText_Options;
            int n = 0;
            if (AxisVisible_.Count > 0)
            {
                // pos++ uses the old position for the insert and moves one step. Adding the
                // returned count then moves it past the item again, so later inserts go two slots
                // further. The returned count is measured on the whole collection, not only on new
                // items.
                pos += AddMenuItem_AxisUnitMode (tsic, pos++);
                n++;
            }
            if (ShowHorizontalGrid_ || ShowVerticalGrid_)
            {
                tsic.Insert (pos++, ToolStripMenuItemNew (
                    ImageGridIcon.ToBitmap (ToolStripMenuItemIconSize), "Show image grid",
                    (ss, ee) => ShowGridEnabled = !ShowGridEnabled, ShowGridEnabled));
                n++;
            }
            if (CenterCrossEnabled)
            {
                tsic.Insert (pos++, ToolStripMenuItemNew (
                    Resources.Icons.PreDef.CenterCross.ToBitmap (ToolStripMenuItemIconSize), "Show " + CenterCrossName,
                    (ss, ee) => CenterCrossVisible = !CenterCrossVisible, CenterCrossVisible));
                n++;
            }
            // The separator is added only when at least one quick toggle was inserted, so there is
            // never a leading separator over the options item.
            if (n > 0)
                tsic.SeparatorAdd (pos++);
            var tsi = ToolStripMenuItemNew (Resources.Icons.PreDef.Settings1.ToBitmap (ToolStripMenuItemIconSize), Text);
            AddMenuItem_VisibleAxes (tsi.DropDownItems, -1);
            AddMenuItem_ImageGrid (tsi.DropDownItems, -1);
            // The centre cross submenu is offered only when the feature is enabled and has a
            // non-blank name to use as its caption.
            if (CenterCrossEnabled && !CenterCrossName.IsNullOrTrimmedEmpty ())
                AddMenuItem_CenterCross (tsi.DropDownItems, -1);
            AddMenuItems_ToolTip (tsi.DropDownItems);
            tsic.Insert (pos++, tsi);
            // The count is taken from the collection size, so it includes the separator and the
            // options item, not only the n toggles counted above.
            return tsic.Count - n0;
        }

        /// <summary>
        /// Build context menu: X-axis unit/range mode
        /// </summary>
        /// <param name="tsic"> Item collection to add item to </param>
        /// <param name="pos"> Position to insert item </param>
        /// <returns> Number of menu items added </returns>
        public int AddMenuItem_AxisUnitMode (ToolStripItemCollection tsic, int pos)
        {
            int n = tsic.Count;
            if (pos < 0)
                pos = n;
            var tsmi = ToolStripMenuItemNew (
                (ShowAxis ? AxisVisible.ToImage (ToolStripMenuItemIconSize) : Resources.Icons.PreDef.Empty.ToBitmap (ToolStripMenuItemIconSize)),
                "Axes type");
            tsmi.DropDownItems.Add (ToolStripMenuItemNew (
                "Hide", (ss, ee) =>
                {
                    ShowAxis = false;
                    ImageAreaControl_.Invalidate ();
                }, !ShowAxis));
            tsmi.DropDownItems.SeparatorAdd ();
            ((AxisUnitModes[])Enum.GetValues (typeof (AxisUnitModes))).Convert (aumx =>
                ToolStripMenuItemNew (
                    aumx.DisplayName ().CapitalizeFirst (),
                    (ss, ee) =>
                    {
                        AxisUnitMode = aumx;
                        ImageAreaControl_.Invalidate ();
                    }, AxisUnitMode == aumx && ShowAxis)).AddTo (tsmi.DropDownItems);
            tsic.Insert (pos++, tsmi);
            return tsic.Count - n;
        }

        /// <summary>
        /// Build context menu: Visible axes
        /// </summary>
        /// <param name="tsic"> Item collection to add item to </param>
        /// <param name="pos"> Position to insert item </param>
        /// <returns> Number of menu items added </returns>
        public int AddMenuItem_VisibleAxes (ToolStripItemCollection tsic, int pos)
        {
            int n = tsic.Count;
            if (pos < 0)
                pos = n;
            var vis = AxisVisible;
            var tsmi = ToolStripMenuItemNew (vis.ToImage (ToolStripMenuItemIconSize), "Visible axes");
            var tsic2 = tsmi.DropDownItems;
            var directions = (AlignmentDirection[])Enum.GetValues (typeof (AlignmentDirection));
            tsic2.AddRange (directions.Convert (adx =>
                ToolStripMenuItemNew (
                    adx.ToIconAxis ().ToBitmap (ToolStripMenuItemIconSize),
                    adx.DisplayName (), (ss, ee) =>
                    {
                        // vis is the set captured when the menu was built. Every click changes
                        // that same instance and then assigns it back. As a result, a menu kept
                        // open across several clicks builds on the earlier toggles.
                        vis.Invert (adx);
                        // The assignment is needed even though vis was changed in place, so that
                        // the property setter runs its update.
                        AxisVisible = vis;
                    }, vis.Contains (adx))));
            tsmi.DropDownItems.SeparatorAdd ();
            tsmi.DropDownItems.Add (ToolStripMenuItemNew (Resources.Icons.PreDef.AxisFull.ToBitmap (ToolStripMenuItemIconSize), "All", (ss, ee) =>
            {
                vis.AddAll ();
                AxisVisible = vis;
            }, vis.ContainsAll (AlignmentDirection.Bottom, AlignmentDirection.Left, AlignmentDirection.Right, AlignmentDirection.Top)));
            // A new empty set is assigned here instead of clearing vis. The captured set from the
            // other items is therefore left as it was.
            tsmi.DropDownItems.Add (ToolStripMenuItemNew (Resources.Icons.PreDef.Empty.ToBitmap (ToolStripMenuItemIconSize), "None", (ss, ee) => AxisVisible = new EnumSet<AlignmentDirection> (), vis.Count == 0));
            tsmi.DropDownItems.Add (ToolStripMenuItemNew (Resources.Icons.PreDef.AxisInvert.ToBitmap (ToolStripMenuItemIconSize), "Invert", (ss, ee) =>
            {
                // All sides are flipped at once: shown sides become hidden and hidden sides become
                // shown.
                vis.Invert ((AlignmentDirection[])Enum.GetValues (typeof (AlignmentDirection)));
                AxisVisible = vis;
            }));
            tsmi.DropDownItems.SeparatorAdd ();
            tsmi.DropDownItems.Add (ToolStripMenuItemNew (
                AxisVisibleDefault.ToImage (ToolStripMenuItemIconSize), "Default (" + AxisVisibleDefault.DisplayName () + ")",
                (ss, ee) => AxisVisible = AxisVisibleDefault.Clone (), vis.SameAs (AxisVisibleDefault)));
            tsic.Insert (pos++, tsmi);
            return tsic.Count - n;
        }

        /// <summary>
        /// Build context menu: Copy chart and image
        /// </summary>
        /// <param name="tsic"> Item collection to add item to </param>
        /// <returns> Number of menu items added </returns>
        /// <para> Creation date: 2018-02-21 </para>
        /// <para> Last modification date: 2018-08-08 </para>
        public int AddMenuItem_CopyChart (ToolStripItemCollection tsic)
        {
            int n = tsic.Count;
            // The copy items are offered only while an image is set. Otherwise nothing is added
            // and the method returns 0.
            if (Image != null)
            {
                tsic.Add (ToolStripMenuItemNew (Resources.Icons.PreDef.DocDouble.ToBitmap (ToolStripMenuItemIconSize), "Copy chart", (s, e) =>
                {
                    // The bitmap captures the whole control at its current size, including axes
                    // and overlays, and not only the image. A zero width or height would make the
                    // Bitmap constructor throw.
                    var bmp = new System.Drawing.Bitmap (Width, Height);
                    DrawToBitmap (bmp, Size.ToRectangle ());
                    DataObject d = new DataObject (DataFormats.Bitmap, bmp);
                    Clipboard.SetDataObject (d);
                }));
                tsic.Add (ToolStripMenuItemNew (Resources.Icons.PreDef.DocDoubleFilm.ToBitmap (ToolStripMenuItemIconSize), "Copy image", (s, e) =>
                {
                    // The image object itself goes to the clipboard without any size or overlay
                    // changes.
                    DataObject d = new DataObject (DataFormats.Bitmap, Image);
                    Clipboard.SetDataObject (d);
                }));
            }
            return tsic.Count - n;
        }

        /// <summary>
        /// Build context menu: Image grid
        /// </summary>
        /// <param name="tsic"> Item collection to add item to </param>
        /// <param name="pos"> Position to insert item </param>
        /// <returns> Number of menu items added </returns>
        /// <para> Creation date: 2018-02-21 </para>
        /// <para> Last modification date: 2018-08-08 </para>
        public int AddMenuItem_ImageGrid (ToolStripItemCollection tsic, int pos)
        {
            int n0 = tsic.Count;
            if (pos < 0)
                pos = n0;
            var mi_ImageGrid = ToolStripMenuItemNew (ImageGridIcon.ToBitmap (ToolStripMenuItemIconSize), txt_ImageGrid.CapitalizeFirst ());
            // The grid items are created fresh each time from the property and moved into this
            // submenu.
            MenuItems_ImageGrid.Iterate (tsix => mi_ImageGrid.DropDownItems.Add (tsix));
            tsic.Insert (pos++, mi_ImageGrid);
            return tsic.Count - n0;
        }

        /// <summary>
        /// Build context menu: Center cross
        /// </summary>
        /// <param name="tsic"> Item collection to add item to </param>
        /// <param name="pos"> Position to insert item </param>
        /// <returns> Number of menu items added </returns>
        /// <para> Creation date: 2018-02-21 </para>
        /// <para> Last modification date: 2018-08-08 </para>
        public int AddMenuItem_CenterCross (ToolStripItemCollection tsic, int pos)
        {
            int n0 = tsic.Count;
            if (pos < 0)
                pos = n0;
            // The icon shows the cross only while it is visible, otherwise it is replaced by the
            // If result.
            var mi_ImageGrid = ToolStripMenuItemNew (Resources.Icons.PreDef.CenterCross.If (CenterCrossVisible).ToBitmap (ToolStripMenuItemIconSize), CenterCrossName_.CapitalizeFirst ());
            MenuItems_CenterCross.Iterate (tsix => mi_ImageGrid.DropDownItems.Add (tsix));
            tsic.Insert (pos++, mi_ImageGrid);
            return tsic.Count - n0;
        }

        /// <summary>
        /// Build context menu: Deceleration speed
        /// </summary>
        /// <param name="tsic"> Item collection to add item to </param>
        /// <returns> Number of menu items added </returns>
        /// <para> Creation date: 2018-03-12 </para>
        /// <para> Last modification date: 2018-08-08 </para>
        public int AddMenuItem_DecelerationSpeed (ToolStripItemCollection tsic)
        {
            int n = tsic.Count;
            tsic.Add (ToolStripMenuItemNew ("Deceleration speed", MenuItems_DecelerationSpeed));
            return tsic.Count - n;
        }

        /// <summary>
        /// Create transparency menu items
        /// </summary>
        /// <param name="tsic"> Item collection to add item to </param>
        /// <returns> Number of menu items added </returns>
        /// <para> Creation date: 2015-02-05 </para>
        /// <para> Last modification date: 2019-02-14 </para>
        public int AddMenuItem_ImageOverlayOpacity (ToolStripItemCollection tsic)
        {
            return AddMenuItem_ImageOverlayOpacity (tsic, null);
        }

        /// <summary>
        /// Create transparency menu items
        /// </summary>
        /// <param name="tsic"> Item collection to add item to </param>
        /// <param name="OnAssign"> Method to perform on item click </param>
        /// <returns> Number of menu items added </returns>
        /// <para> Creation date: 2015-02-05 </para>
        /// <para> Last modification date: 2018-08-08 </para>
        public int AddMenuItem_ImageOverlayOpacity (ToolStripItemCollection tsic, Action<Single> OnAssign)
        {
            int n0 = tsic.Count;

            // The opacity labels use the standard unit of the opacity unit system. fx itself stays
            // in SI.
            var uc_Opacity = UnitSystem[UnitId.Opacity].Standard;
            (~ImageOverlayOpacityPreDef).Convert (fx =>
                ToolStripMenuItemNew (
                    Unit.UnitStringFromSI (fx, uc_Opacity),
                    (s, e) =>
                    {
                        ImageOverlayOpacity = fx;
                        // The optional callback runs after the property is assigned, so it sees
                        // the new opacity.
                        OnAssign?.Invoke (fx);
                    }, ImageOverlayOpacity == fx)).AddTo (tsic);

            return tsic.Count - n0;
        }

        /// <summary>
        /// Stretch factor menu items
        /// </summary>
        /// <param name="tsic"> Item collection to add item to </param>
        /// <param name="pos"> Position to insert item </param>
        /// <returns> Number of menu items added </returns>
        /// <para> Creation date: 2018-03-12 </para>
        /// <para> Last modification date: 2018-08-08 </para>
        public int AddMenuItem_StretchFactor (ToolStripItemCollection tsic, int pos)
        {
            int n0 = tsic.Count;
            // pos is clamped into the valid range [0, Count]. This is unlike the other builders,
            // where a negative value means append.
            pos = Math.Max (0, Math.Min (n0, pos));
            var afms = ((BitmapManagedTool_AutoFitModes[])Enum.GetValues (typeof (BitmapManagedTool_AutoFitModes)));
            var tsi_afm = ToolStripMenuItemNew (
                (StretchFactorAutoFitMode != BitmapManagedTool_AutoFitModes.None ? ToolStripMenuItemCheckable.IconChecked : Resources.Icons.PreDef.Empty).ToBitmap (ToolStripMenuItemIconSize),
                "Auto fit");
            afms.Convert (
                afmx => ToolStripMenuItemNew (
                    afmx.ToIcon ().ToBitmap (ToolStripMenuItemIconSize), afmx.DisplayName (),
                    (ss, ee) => StretchFactorAutoFitMode = afmx, StretchFactorAutoFitMode == afmx)).
                AddTo (tsi_afm);
            tsic.Insert (pos++, tsi_afm);

            tsic.SeparatorAdd (pos++);

            // None is a meaningful auto-fit state, but as a one-shot stretch action it would do
            // nothing, so it is left out here.
            afms = afms.Remove (BitmapManagedTool_AutoFitModes.None);
            tsic.InsertRange (pos, afms.Convert (afmx =>
                    ToolStripMenuItemNew (
                        afmx.ToIcon ().ToBitmap (ToolStripMenuItemIconSize), afmx.DisplayName (),
                        (ss, ee) => UpdateStretchFactor (afmx))));
            // The position moves past the inserted block so that the separator comes after it.
            pos += afms.Length;

            tsic.SeparatorAdd (pos++);

            // The current factor is reduced to the largest of its X and Y parts. An anisotropic
            // stretch therefore shows as checked only when that largest part matches a preset.
            float StretchFactorCurrent = (float)(ButtonStretchFactor_UseOverlay ? StretchFactorOverlay : CoordinateSystem.StretchFactorSystem).NormMax ();
            Func<float, DrawingIcon> StretchFactorToIcon = new Func<float, DrawingIcon> (
                (sfx) =>
                {
                    // A NaN value fails all three comparisons and falls through to the empty icon.
                    if (sfx == 1)
                        return Resources.Icons.PreDef.ImageOriginal;
                    else if (sfx < 1)
                        return Resources.Icons.PreDef.MagnifierRightMinusRed;
                    else if (sfx > 1)
                        return Resources.Icons.PreDef.MagnifierRightPlusGreen;
                    else
                        return Resources.Icons.PreDef.Empty;
                });

            float StretchFactorPreDefMin = ImageWinCtrl.StretchFactorPreDef.Min ();
            float StretchFactorPreDefMax = ImageWinCtrl.StretchFactorPreDef.Max ();
            // Each preset becomes a checked item when it matches the current largest stretch axis.
            // The icon saturation grows with the distance from 1, scaled to the preset range. For
            // example, with presets from 0.25 to 4, a value of 0.5 gives (1-0.5)/(1-0.25) ≈ 0.67
            // and a value of 2 gives (2-1)/(4-1) ≈ 0.33.
            tsic.InsertRange (pos, ImageWinCtrl.StretchFactorPreDef.Convert (sfx =>
                ToolStripMenuItemNew (
                    StretchFactorToIcon (sfx).ToBitmap (ToolStripMenuItemIconSize).TransformSaturation (sfx == 1 ? 1 : sfx < 1 ? (1 - sfx) / (1 - StretchFactorPreDefMin) : (sfx - 1) / (StretchFactorPreDefMax - 1)),
                    sfx.ToStringConverter_StretchFactor (),
                    (ss, ee) => UpdateStretchFactor (new PointF (sfx, sfx).Divide (ButtonStretchFactor_UseOverlay ? StretchFactorOverlay : CoordinateSystem.StretchFactorSystem), true),
                    (sfx - StretchFactorCurrent).IsNearZero ())));
            // After this step pos is no longer used, so this advance has no effect on the result.
            pos += ImageWinCtrl.StretchFactorPreDef.Length;

            return tsic.Count - n0;
        }

        /// <summary>
        /// Create stretch image menu items
        /// </summary>
        /// <param name="tsic"> Item collection to add item to </param>
        /// <param name="pos"> Position to insert item </param>
        /// <returns> Number of menu items added </returns>
        /// <para> Creation date: 2019-02-13 </para>
        /// <para> Last modification date: 2019-02-13 </para>
        public int AddMenuItem_StretchImageRelative (ToolStripItemCollection tsic, int pos)
        {
            int n = tsic.Count;
            // The position is clamped to [0, Count], so a negative pos inserts at the front, not
            // at the end.
            pos = Math.Max (0, Math.Min (n, pos));

            tsic.Insert (pos++, ToolStripMenuItemNew (
                Resources.Icons.PreDef.StretchOut.ToBitmap (ToolStripMenuItemIconSize).
                    Overlay (Resources.Icons.PreDef.OverlayNew1.ToBitmap (ToolStripMenuItemIconSize)), "Reset image stretching",
                (ss, ee) => StretchFactorImageRelative = StretchFactorNeutral,
                false, StretchFactorImageRelative != StretchFactorNeutral));
            // The history submenu is added only when there are entries, so an empty submenu is
            // never shown.
            if (StretchFactorImageRelativeHistory.Length > 0)
                tsic.Insert (pos++, ToolStripMenuItemNew (
                    "Recently used stretching", StretchFactorImageRelativeHistory.Objects.Convert (
                        px => ToolStripMenuItemNew (
                            (
                                (px.IsRight (StretchFactorImageRelative) || px.IsBelow (StretchFactorImageRelative)) ?
                                    (
                                        (px.IsLeft (StretchFactorImageRelative) || px.IsAbove (StretchFactorImageRelative)) ?
                                            Resources.Icons.PreDef.Empty :
                                            Resources.Icons.PreDef.MagnifierRightPlusGrey
                                    ) :
                                    Resources.Icons.PreDef.MagnifierRightMinusGray
                            )
                            .ToBitmap (ToolStripMenuItemIconSize).MakeTransparent (.5f),
                            px.ToStringConverter_StretchFactor (),
                            (ss, ee) => StretchFactorImageRelative = px,
                            false, StretchFactorImageRelative != px
                            ))));

            var abcs = (ContentAlignment[])Enum.GetValues (typeof (ContentAlignment));
            // The index is -1 when the current origin matches none of the nine alignments. In that
            // case the parent item gets an empty icon.
            int abcsi = abcs.IndexOfFirst (cax => StretchPointImageRelative == cax.ToPositionRelative ());
            tsic.Insert (pos++, ToolStripMenuItemNew (
                (abcsi >= 0 ? abcs[abcsi].ToBitmapStretch (ToolStripMenuItemIconSize) : Resources.Icons.PreDef.Empty.ToBitmap (ToolStripMenuItemIconSize)),
                "Image stretch origin point", abcs.Convert (cax =>
                    ToolStripMenuItemNew (
                        cax.ToBitmapStretch (ToolStripMenuItemIconSize), cax.DisplayName ().CapitalizeFirst (),
                        (ss, ee) => StretchPointImageRelative = cax.ToPositionRelative (),
                        StretchPointImageRelative == cax.ToPositionRelative ()))));

            return tsic.Count - n;
        }

        /// <summary>
        /// Create stretch horizontal origin menu items
        /// </summary>
        /// <param name="tsic"> Item collection to add item to </param>
        /// <returns> Number of menu items added </returns>
        /// <para> Creation date: 2019-02-13 </para>
        /// <para> Last modification date: 2019-02-13 </para>
        public int AddMenuItem_StretchPointImageRelativeX (ToolStripItemCollection tsic)
        {
            int n = tsic.Count;
            // First throws when StretchPointImageRelative.Y matches no vertical alignment exactly.
            // The origin must therefore sit on one of the alignment positions before this menu is
            // built.
            var pinV = VerticalAlignments.First (vax => vax.ToPositionRelative () == StretchPointImageRelative.Y);

            // The radio check uses a near-zero test, not exact equality. The lookup above it, by
            // contrast, needs an exact match.
            HorizontalAlignments.Convert (
                hax => ToolStripMenuItemNew (
                    hax.ToBitmapStretch (pinV, ToolStripBarIconSize), hax.DisplayName ().CapitalizeFirst (),
                    (ss, ee) => StretchPointImageRelative = new PointF (hax.ToPositionRelative (), StretchPointImageRelative.Y),
                    ((StretchPointImageRelative.Subtract (new PointF (hax.ToPositionRelative (), StretchPointImageRelative.Y)))).IsNearEmpty ()))
                .AddTo (tsic);

            return tsic.Count - n;
        }

        /// <summary>
        /// Create stretch vertical origin menu items
        /// </summary>
        /// <param name="tsic"> Item collection to add item to </param>
        /// <returns> Number of menu items added </returns>
        /// <para> Creation date: 2019-02-13 </para>
        /// <para> Last modification date: 2019-02-13 </para>
        public int AddMenuItem_StretchPointImageRelativeY (ToolStripItemCollection tsic)
        {
            int n = tsic.Count;
            // As in the X variant, First throws unless the X origin equals an alignment position
            // exactly.
            var pinH = HorizontalAlignments.First (hax => hax.ToPositionRelative () == StretchPointImageRelative.X);

            VerticalAlignments.Convert (
                vax => ToolStripMenuItemNew (
                    vax.ToBitmapStretch (pinH, ToolStripBarIconSize), vax.DisplayName ().CapitalizeFirst (),
                    (ss, ee) => StretchPointImageRelative = new PointF (StretchPointImageRelative.X, vax.ToPositionRelative ()),
                    ((StretchPointImageRelative.Subtract (new PointF (StretchPointImageRelative.X, vax.ToPositionRelative ())))).IsNearEmpty ()))
                .AddTo (tsic);

            return tsic.Count - n;
        }

        /// <summary>
        /// Create stretch orign menu items
        /// </summary>
        /// <param name="tsic"> Item collection to add item to </param>
        /// <returns> Number of menu items added </returns>
        /// <para> Creation date: 2019-02-13 </para>
        /// <para> Last modification date: 2019-02-13 </para>
        public int AddMenuItem_StretchPointImageRelative (ToolStripItemCollection tsic)
        {
            int n = tsic.Count;
            // pinH and pinV are not read below, but each First call still throws if the origin
            // lies off the alignment grid.
            var pinH = HorizontalAlignments.First (hax => hax.ToPositionRelative () == StretchPointImageRelative.X);
            var pinV = VerticalAlignments.First (vax => vax.ToPositionRelative () == StretchPointImageRelative.Y);

            ((ContentAlignment[])Enum.GetValues (typeof (ContentAlignment))).Convert (
                cax => ToolStripMenuItemNew (
                    cax.ToBitmapStretch (ToolStripBarIconSize), cax.DisplayName ().CapitalizeFirst (),
                    (ss, ee) => StretchPointImageRelative = new PointF (cax.HorizontalAlignment ().ToPositionRelative (), cax.VerticalAlignment ().ToPositionRelative ()),
                    ((StretchPointImageRelative.Subtract (new PointF (cax.HorizontalAlignment ().ToPositionRelative (), cax.VerticalAlignment ().ToPositionRelative ())))).IsNearEmpty ()))
                .AddTo (tsic);

            return tsic.Count - n;
        }

        /// <summary>
        /// Create menu item 'clear'
        /// </summary>
        /// <param name="tsic"> Item collection to add item to </param>
        /// <returns> Number of menu items added </returns>
        /// <para> Creation date: 2018-03-12 </para>
        /// <para> Last modification date: 2018-08-08 </para>
        public int AddMenuItem_CoordinateSystemUndoRedoClear (ToolStripItemCollection tsic)
        {
            int n0 = tsic.Count;
            tsic.Add (ToolStripMenuItemNew (
                Resources.Icons.PreDef.DeleteRed.ToBitmap (ToolStripMenuItemIconSize), "Clear undo/redo buffer",
                (ss, ee) => { CoordinateSystemUndoRedo_Clear (); },
                false, CoordinateSystemUndoRedo.Length > 0));
            return tsic.Count - n0;
        }

        /// <summary>
        /// Undo ... menu items
        /// </summary>
        /// <param name="tsic"> Item collection to add item to </param>
        /// <returns> Number of menu items added </returns>
        /// <para> Creation date: 2015-01-15 </para>
        /// <para> Last modification date: 2018-08-08 </para>
        public int AddMenuItem_Undo (ToolStripItemCollection tsic)
        {
            int n0 = tsic.Count;
            // The undo items come from the opening handler, which is called with the collection as
            // sender. The count is measured from the collection size before and after.
            xxx_Undo_Opening (tsic, EventArgs.Empty);
            return tsic.Count - n0;
        }

        /// <summary>
        /// Redo ... menu items
        /// </summary>
        /// <param name="tsic"> Item collection to add item to </param>
        /// <returns> Number of menu items added </returns>
        /// <para> Creation date: 2015-01-15 </para>
        /// <para> Last modification date: 2018-08-08 </para>
        public int AddMenuItem_Redo (ToolStripItemCollection tsic)
        {
            int n0 = tsic.Count;
            // The same pattern is used as for undo, with the redo opening handler filling the
            // collection.
            xxx_Redo_Opening (tsic, EventArgs.Empty);
            return tsic.Count - n0;
        }

        /// <summary>
        /// Create a set of center reference cross appearance menu items
        /// </summary>
        public ToolStripItem[] MenuItems_CenterCross
        {
            get
            {
                // A new item array is built on every get, so each caller receives its own items.
                // Adding them to a menu does not take them from another menu.
                var tsicit = new List<ToolStripItem> ();
                tsicit.AddRange (CenterCrossColor_PreDef.Convert (cx =>
                    new ColorToolStripMenuItem (cx, (ss, ee) =>
                    {
                        // The new pen copies the dash style, pattern and width from the current
                        // pen, so only the color changes. Setting DashPattern after DashStyle
                        // replaces the style with a custom one whenever a pattern is present.
                        CenterCrossPen = new Pen (cx)
                        {
                            DashStyle = CenterCrossPen.DashStyle,
                            DashPattern = CenterCrossPen.DashPattern,
                            Width = CenterCrossPen.Width
                        };
                        // Choosing a color also turns the cross on, so the change can be seen
                        // right away.
                        CenterCrossVisible = true;
                    }, cx == CenterCrossPen_.Color)));
                tsicit.Add (new ToolStripSeparator ());
                tsicit.Add (ToolStripMenuItemNew_ColorDialog ("Pick new color", CenterCrossColor_PreDef, CenterCrossPen.Color, (s, e) =>
                {
                    CenterCrossPen = new Pen (e.Color)
                    {
                        DashStyle = CenterCrossPen.DashStyle,
                        DashPattern = CenterCrossPen.DashPattern,
                        Width = CenterCrossPen.Width
                    };
                    CenterCrossVisible = true;
                    // A color picked in the dialog is added to the preset colors, so later menus
                    // offer it directly.
                    CenterCrossColor_PreDef_Add (e.Color);
                }));
                return tsicit.ToArray ();
            }
        }

        #endregion
    }
}
