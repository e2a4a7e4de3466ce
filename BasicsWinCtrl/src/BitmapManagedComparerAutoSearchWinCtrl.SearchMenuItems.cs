/*
 * Builds the context-menu entries through which a user views and changes the automatic
 * image-alignment search: optimizer display options, shift and rotation search limits, axis units,
 * the rotation pole, the display of iteration numbers, default resets, retained iteration data and
 * the set of initial positions to verify. Each AddMenuItem_ method inserts its entries into a
 * given ToolStripItemCollection at a position, where a negative position means append, and returns
 * how many items the collection grew by. Labels, icons and check marks are computed from the
 * control's current properties when the menu is built, and the click handlers write those
 * properties back. Methods taking ExpandGroup either insert one submenu or spill its children
 * directly into the target collection. The chart's context-menu Opening handler adds the axis-unit
 * submenu and then forwards the event to outside subscribers.
 */
#pragma warning disable CA1416 //This call site is reachable on all platforms. 'Method' is unsupported on: 'ios', 'android', 'tvos' (https://learn.microsoft.com/en-us/dotnet/fundamentals/code-analysis/quality-rules/ca1416)
using Basics;
using BasicsWinCtrl;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using static BasicsWinCtrl.ImageToolBase;

namespace BasicsWinCtrl {
    public partial class BitmapManagedComparerAutoSearchWinCtrl: BitmapManagedComparerBaseWinCtrl, IBitmapManagedComparer, IBitmapComparerMappingRef, IRecurSerializable, IPausable, IAxisUnitMode {

        /// <summary>
        /// Builds an options submenu of view toggles, bulk show/hide, and run-behaviour settings.
        /// With ExpandGroup the children are moved into tsic and the return value counts each of
        /// them; without it the return value is 1.
        /// </summary>
        public int AddMenuItem_OptimizerOptions(ToolStripItemCollection tsic, int pos, bool ExpandGroup) { // pos = -1 add at end
            int ItemCountLast = tsic.Count; if (pos < 0) pos = ItemCountLast;
            ToolStripMenuItem tsmiOptimizerOptions = ToolStripMenuItemNew(BaseControl.ToolStripMenuItemText_Options_Icon.ToBitmap(BaseControl.ToolStripBarIconSize), BaseControl.ToolStripMenuItemText_Options);
            tsmiOptimizerOptions.DropDownItems.Add(ToolStripMenuItemNew("Show optimizer parmeters", (ss, ee) => ShowOptimizerParmeters = !ShowOptimizerParmeters, ShowOptimizerParmeters, true, "If selected paramters of the used optimizer\nare displayed and can be edited in the main panel."));
            tsmiOptimizerOptions.DropDownItems.Add(ToolStripMenuItemNew("Show search limits", (ss, ee) => ShowAutoSearchMax = !ShowAutoSearchMax, ShowAutoSearchMax, true, "If selected search bounds for x and y direction and rotation angle\nare displayed and can be edited in main panel."));
            tsmiOptimizerOptions.DropDownItems.Add(ToolStripMenuItemNew("Show optimization statistics", (ss, ee) => ShowAutoSearchStatistics = !ShowAutoSearchStatistics, ShowAutoSearchStatistics, true, "If selected optimization statistics is shown in the main panel\nincluding estimated error, iteration time and spatial sensitivity."));
            tsmiOptimizerOptions.DropDownItems.SeparatorAdd();
            // Chained assignment sets all three display flags in one click; this item is checked
            // only when all three are already true, and the next item only when all three are
            // false.
            tsmiOptimizerOptions.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.All.ToBitmap(BaseControl.ToolStripBarIconSize), "Show all of the above", (ss, ee) => ShowOptimizerParmeters = ShowAutoSearchMax = ShowAutoSearchStatistics = true, ShowOptimizerParmeters && ShowAutoSearchMax && ShowAutoSearchStatistics));
            tsmiOptimizerOptions.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.DeleteGrey.ToBitmap(BaseControl.ToolStripBarIconSize), "Show none of the above", (ss, ee) => ShowOptimizerParmeters = ShowAutoSearchMax = ShowAutoSearchStatistics = false, !ShowOptimizerParmeters && !ShowAutoSearchMax && !ShowAutoSearchStatistics));
            tsmiOptimizerOptions.DropDownItems.SeparatorAdd();
            // Unlike its siblings, which pass true in this slot, this item passes a flag that
            // depends on a registration control being attached.
            tsmiOptimizerOptions.DropDownItems.Add(ToolStripMenuItemNew("Assign fiducial zero reference when optimization starts", (ss, ee) => AssignFiducialZeroReferenceWhenOptimizerStarts = !AssignFiducialZeroReferenceWhenOptimizerStarts, AssignFiducialZeroReferenceWhenOptimizerStarts, BitmapManagedRegistrationWinCtrl != null, "Flag indicats whether fiducial zero reference is assigned automatically when optimization process starts."));
            // Reuses the standalone builder, passing the submenu's current count, so the keep-data
            // item is appended inside this submenu and not in tsic.
            AddMenuItem_AutoSearchKeepDataAlways(tsmiOptimizerOptions.DropDownItems, tsmiOptimizerOptions.DropDownItems.Count);
            // The icon hue is picked at build time: red when auto-start is on, blue otherwise.
            tsmiOptimizerOptions.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.New1Blue.ToBitmap(BaseControl.ToolStripBarIconSize).TransformHue(Color.Blue, StartOptimizerOnChange ? Color.Red : Color.Blue), "Start optimizer after parameter change", (ss, ee) => StartOptimizerOnChange = !StartOptimizerOnChange, StartOptimizerOnChange, true, "If selected optimization is automatically started\nwhen parameters have chhanged or a new optimization method was selected."));
            // int.MaxValue is the "Never" preset. The parent label includes the count only when it
            // is finite, so 50 gives "Stop optimization after 50 failed iterations", while
            // int.MaxValue drops the number.
            tsmiOptimizerOptions.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.Stop.ToBitmap(BaseControl.ToolStripBarIconSize), "Stop optimization after " + (StopOptimizerFailedIterationMax < int.MaxValue ? StopOptimizerFailedIterationMax + " " : "") + "failed iterations", StopOptimizerFailedIterationMax_PreDef.Convert(ix => ToolStripMenuItemNew(ix < int.MaxValue ? ix.ToString() : "Never", (ss, ee) => StopOptimizerFailedIterationMax = ix, StopOptimizerFailedIterationMax == ix, true, "After " + (ix < int.MaxValue ? ix + " " : "specified ") + "number of iterations without improvement optimization will be canceled."))));
            // RemoveAll empties the submenu so its items can be reparented into tsic; in the other
            // branch the submenu itself is inserted.
            if (ExpandGroup) tsic.InsertRange(pos++, tsmiOptimizerOptions.DropDownItems.RemoveAll()); else tsic.Insert(pos++, tsmiOptimizerOptions);
            return tsic.Count - ItemCountLast;
        }
        /// <summary>
        /// Adds one item that opens a modal dialog wrapping a new manual-search control bound to
        /// the same registration control; returns 1.
        /// </summary>
        public int AddMenuItem_InputDialog(ToolStripItemCollection tsic, int pos) { // pos = 0: top, -1 = bottom
            int ItemCountLast = tsic.Count; if (pos < 0) pos = ItemCountLast;
            tsic.Insert(pos++, ToolStripMenuItemNew(Resources.Icons.PreDef.PanelBlank.ToBitmap(BaseControl.ToolStripMenuItemIconSize), "Input dialog",
                (ss, ee) => {
                    FormFromControl AdaptedWinFormCtrl = new FormFromControl(new BitmapManagedComparerManualSearchWinCtrl(BitmapManagedRegistrationWinCtrl), true, FormFromControl.PaddingDefault.All);
                    // The form is made 20 pixels taller, takes settings from this control through
                    // CopyFrom, and is centred on the form hosting this control before it is shown
                    // modally.
                    AdaptedWinFormCtrl.Height += 20; AdaptedWinFormCtrl.CopyFrom(this); AdaptedWinFormCtrl.CenterToForm(FindForm()); AdaptedWinFormCtrl.ShowDialog();
                }));
            return tsic.Count - ItemCountLast;
        }
        /// <summary>
        /// Builds the search-range menu: preset shift limits, preset angle limits and, when the
        /// limits are not shown in the main panel, a dialog item for entering them. ExpandGroup
        /// flattens these into tsic and prefixes the labels so they still make sense without the
        /// parent header.
        /// </summary>
        public int AddMenuItem_AutoSearchShiftAngleMax(ToolStripItemCollection tsic, int pos, bool ExpandGroup) { // pos = -1 add at end
            int ItemCountLast = tsic.Count; if (pos < 0) pos = ItemCountLast;
            ToolStripMenuItem tsmiAutoSearchMax = ToolStripMenuItemNew(Resources.Icons.PreDef.RangeSignAuto.ToBitmap(BaseControl.ToolStripBarIconSize), "Search range");

            // Unit casts for axis and angle labels; the axis cast follows the current
            // AxisUnitMode, so preset labels change with the chosen axis type.
            IUnitCast uc_Axis = UnitSystem[AxisUnitMode.ToUnitId()].Standard;
            IUnitCast uc_Angle = UnitSystem[UnitId.Angle].Standard;
            // Reference image metrics used to convert pixel presets into the selected axis unit
            // for display only; the stored limits stay in the preset's own value.
            double Resolution = Reference.Resolution.NormSqr();
            IRangeScalar Range_pix = new RangeScalar(0, Reference.Size.NormSqrt());

            // Each preset sets the same limit on x and y, and is checked only when both components
            // equal it, so an asymmetric limit entered through the dialog leaves every preset
            // unchecked.
            ToolStripMenuItem tsmiAutoSearchShiftMax = ToolStripMenuItemNew(Resources.Icons.PreDef.RotateFlip_00_XY.ToBitmap(BaseControl.ToolStripBarIconSize), ((ExpandGroup ? "Search range " : string.Empty) + "vertical and horizontal").CapitalizeFirst(), AutoSearchShiftMax_PreDef.Convert(ix => ToolStripMenuItemNew(Unit.UnitStringFromSI(AxisUnitMode.ToAxisUnitValue((double)ix, Resolution, Range_pix), uc_Axis), (ss, ee) => AutoSearchShiftMax = new PointF(ix, ix), AutoSearchShiftMax == new PointF(ix, ix), true, "Maximum distance in x and y direction from start location the image can be moved to optimize position.")));
            tsmiAutoSearchMax.DropDownItems.Add(tsmiAutoSearchShiftMax);

            // Angle presets are compared by exact equality, so a value typed into the dialog that
            // differs from every preset leaves all of them unchecked.
            ToolStripMenuItem tsmiAutoSearchAngleMax = ToolStripMenuItemNew(Resources.Icons.PreDef.MoveRightRotation.ToBitmap(BaseControl.ToolStripBarIconSize), (ExpandGroup ? "Rotational search range" : "angle").CapitalizeFirst(), AutoSearchAngleMax_PreDef.Convert(fx => ToolStripMenuItemNew(Unit.UnitStringFromSI(fx, uc_Angle), (ss, ee) => AutoSearchAngleMax = fx, AutoSearchAngleMax == fx, true, "Maximum angle the image can be rotated relative to initial location to optimize position.")));
            tsmiAutoSearchMax.DropDownItems.Add(tsmiAutoSearchAngleMax);

            // Offered only while ShowAutoSearchMax is off, since otherwise the limits can already
            // be edited in the main panel.
            if (!ShowAutoSearchMax) tsmiAutoSearchMax.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.PanelBlank.ToBitmap(BaseControl.ToolStripBarIconSize).Overlay(Resources.Icons.PreDef.RotateFlip.ToBitmap(BaseControl.ToolStripBarIconSize), .5f, ContentAlignment.MiddleCenter), "Enter search range",
                (ss, ee) => {
                    // The dialog instance comes from AutoSearchMaxDialog, and its client control
                    // is cast to AutoSearchMaxWinCtrl before being seeded.
                    InputDialog idlg = AutoSearchMaxDialog;
                    AutoSearchMaxWinCtrl AutoSearchMaxWinCtrl_ = idlg.InputWinCtrl.ClientControl as AutoSearchMaxWinCtrl;
                    // Resolution, frame size and axis mode are given to the dialog before the
                    // limits so it can convert and show them in the current units.
                    AutoSearchMaxWinCtrl_.ResolutionRefDpi = Reference.Resolution;
                    AutoSearchMaxWinCtrl_.SizeRefPix = Reference_Frame_Frame.Size;
                    AutoSearchMaxWinCtrl_.AutoSearchAngleMax = AutoSearchAngleMax;
                    AutoSearchMaxWinCtrl_.AutoSearchShiftMax = AutoSearchShiftMax;
                    AutoSearchMaxWinCtrl_.AutoSearchShiftMaxSameXY = AutoSearchShiftMaxSameXY;
                    AutoSearchMaxWinCtrl_.AxisUnitMode = AxisUnitMode;
                    idlg.CopyFrom(this);
                    idlg.CenterToControl(this);
                    // Values are written back only when the dialog closes with OK; cancelling
                    // leaves the current limits unchanged.
                    if (idlg.ShowDialog() == DialogResult.OK) {
                        AutoSearchAngleMax = AutoSearchMaxWinCtrl_.AutoSearchAngleMax;
                        AutoSearchShiftMaxSameXY = AutoSearchMaxWinCtrl_.AutoSearchShiftMaxSameXY;
                        AutoSearchShiftMax = AutoSearchMaxWinCtrl_.AutoSearchShiftMax;
                    }
                },
                false, true, "Displayes panel to enter change limits to modify\nx, y position and rotation during optimization."
                ));
            // In the expanded branch the children go in at pos and pos is left unchanged; the
            // return value is still the true count of inserted items.
            if (ExpandGroup) tsic.InsertRange(pos, tsmiAutoSearchMax.DropDownItems.RemoveAll()); else tsic.Insert(pos++, tsmiAutoSearchMax);

            return tsic.Count - ItemCountLast;
        }
        /// <summary>
        /// Convenience overload that appends the axis-type submenu at the end.
        /// </summary>
        public int AddMenuItem_AxisUnit(ToolStripItemCollection tsic) {
            return AddMenuItem_AxisUnit(tsic, -1);
        }
        public int AddMenuItem_AxisUnit(ToolStripItemCollection tsic, int pos) {
            int ItemCountLast = tsic.Count; if (pos < 0) pos = ItemCountLast;
            // One entry per AxisUnitModes value, checked for the current mode; selecting one
            // assigns AxisUnitMode, which also changes the unit used for the search-range labels.
            tsic.Insert(pos++, ToolStripMenuItemNew("Axis type", ((AxisUnitModes[])Enum.GetValues(typeof(AxisUnitModes))).Convert(aumx => ToolStripMenuItemNew(aumx.DisplayName().CapitalizeFirst(), (ss, ee) => AxisUnitMode = aumx, AxisUnitMode == aumx))));
            return tsic.Count - ItemCountLast;
        }
        /// <summary>
        /// Builds the rotation-pole submenu; CurrentPole is left out of the choices, and a toggle
        /// for showing the pole during optimization is appended after a separator.
        /// </summary>
        public int AddMenuItem_AutoSearchRotationPoleMode(ToolStripItemCollection tsic, int pos, bool ExpandGroup) { // pos = -1 add at end
            int ItemCountLast = tsic.Count; if (pos < 0) pos = ItemCountLast;

            ToolStripMenuItem tsmiAutoSearchRotationPoleMode = ToolStripMenuItemNew(AutoSearchRotationPoleMode.ToIconBitmap(BaseControl.ToolStripBarIconSize), "Rotation pole",
                ((AutoSearchRotationPoleModes[])Enum.GetValues(typeof(AutoSearchRotationPoleModes))).Remove(new AutoSearchRotationPoleModes[] { AutoSearchRotationPoleModes.CurrentPole })
                .Convert(rpmx => ToolStripMenuItemNew(rpmx.ToIconBitmap(BaseControl.ToolStripMenuItemIconSize), rpmx.DisplayName(),
                    (ss, ee) => {
                        // The overlay pole is updated only when a registration control is attached.
                        BitmapManagedRegistrationWinCtrl bmrwc = BitmapManagedRegistrationWinCtrl; // local variable captured in lambda expression
                        // The mode must be assigned first because the pole computation below reads
                        // AutoSearchRotationPoleMode rather than rpmx.
                        AutoSearchRotationPoleMode = rpmx;
                        // Snapshot of the selected colour channels, which together with the target
                        // mode determine where the pole lands.
                        ColorChannel[] SelectedChannels = ColorChannelSelectorWinCtrl.ColorChannels.ToArray();
                        PointF RotationPole = CoordinateSystemRotationPoleOverlayFromAutoSearchRotationPoleMode(AutoSearchRotationPoleMode, AutoSearchTargetMode, SelectedChannels);
                        if (bmrwc != null) bmrwc.ImageAreaWithAxisWinCtrl_Registrant.CoordinateSystemRotationPoleOverlay = RotationPole;
                        // Reports the new pole converted from pixels into the current axis unit,
                        // using the reference resolution and rectangle.
                        ProgressStatusRequest("Rotation pole moved to " + ToStringConverter_Point(RotationPole.ToAxisUnit(AxisUnitMode, Reference.Resolution, Reference.RectangleF), UnitSystem[AxisUnitMode.ToUnitId()].Standard) + ".");
                    },
                    AutoSearchRotationPoleMode == rpmx, true, rpmx.Description()))
                );

            tsmiAutoSearchRotationPoleMode.DropDownItems.SeparatorAdd();
            tsmiAutoSearchRotationPoleMode.DropDownItems.Add(ToolStripMenuItemNew("Show rotation pole when optimizing", (ss, ee) => ShowRotationPoleWhenOptimizing = !ShowRotationPoleWhenOptimizing, ShowRotationPoleWhenOptimizing, true, "If selected rotation pole is visible when optimizing"));

            if (ExpandGroup) tsic.InsertRange(pos, tsmiAutoSearchRotationPoleMode.DropDownItems.RemoveAll()); else tsic.Insert(pos++, tsmiAutoSearchRotationPoleMode);
            return tsic.Count - ItemCountLast;
        }
        /// <summary>
        /// Adds a submenu with one checked-on-match entry per IterationNumberDisplayModes value;
        /// returns 1.
        /// </summary>
        public int AddMenuItem_StatIterationNumberDisplayMode(ToolStripItemCollection tsic, int pos) {
            int ItemCountLast = tsic.Count; if (pos < 0) pos = ItemCountLast;

            tsic.Insert(pos++, ToolStripMenuItemNew(Resources.Icons.PreDef.Empty.ToBitmap(BaseControl.ToolStripBarIconSize), "Iteration number displayed",
                ((IterationNumberDisplayModes[])Enum.GetValues(typeof(IterationNumberDisplayModes))).
                Convert(idmx => ToolStripMenuItemNew(idmx.DisplayName().CapitalizeFirst(), (ss, ee) => StatIterationNumberDisplayMode = idmx, StatIterationNumberDisplayMode == idmx, true, idmx.Description()))));

            return tsic.Count - ItemCountLast;
        }
        /// <summary>
        /// Adds a reset item that restores optimizer, search parameter, target mode, target value,
        /// rotation pole mode and the keep-data flag. The tooltip warning about stopping an
        /// optimization appears only when AutoSearch is true at build time.
        /// </summary>
        public int AddMenuItem_Default(ToolStripItemCollection tsic, int pos) {
            int ItemCountLast = tsic.Count; if (pos < 0) pos = ItemCountLast;
            tsic.Insert(pos++, ToolStripMenuItemNew(BaseControl.ToolStripMenuItemText_Options_Icon.ToBitmap(BaseControl.ToolStripBarIconSize).MakeTransparent(.5F).Overlay(Resources.Icons.PreDef.Undo.ToBitmap(BaseControl.ToolStripBarIconSize)), "Reset to default",
                (ss, ee) => {
                    Optimizer = OptimizersDefault;
                    AutoSearchParameter = AutoSearchParameters.ShiftAndRotate;
                    AutoSearchTargetMode = AutoSearchTargetModes.ArithmeticAverage;
                    AutoSearchTargetValue = AutoSearchTargetValues.PassingRate;
                    AutoSearchRotationPoleMode = AutoSearchRotationPoleModes.ReferenceValueCenter;
                    AutoSearchKeepDataAlways = false;
                }, false, true, "Reset all optimization parameters to its default values." + (AutoSearch ? "\nAssignment may stop current optimization process." : string.Empty)
                    )
                );

            return tsic.Count - ItemCountLast;
        }
        /// <summary>
        /// Adds a toggle whose icon shows state: the database image is drawn at .6 opacity under a
        /// lock when keeping data, at .35 under an open lock otherwise. The tooltip names the
        /// current choice.
        /// </summary>
        public int AddMenuItem_AutoSearchKeepDataAlways(ToolStripItemCollection tsic, int pos) {
            int ItemCountLast = tsic.Count; if (pos < 0) pos = ItemCountLast;
            tsic.Insert(pos++, ToolStripMenuItemNew(Resources.Icons.PreDef.DataBase.ToBitmap(BaseControl.ComboBoxItemIconSize).MakeTransparent(AutoSearchKeepDataAlways ? .6F : .35f).Overlay(
                (AutoSearchKeepDataAlways ? Resources.Icons.PreDef.Lock : Resources.Icons.PreDef.LockUnlocked).ToBitmap(BaseControl.ComboBoxItemIconSize),
                .85f, ContentAlignment.MiddleCenter), "Always keep iteration data when optimization starts",
                (ss, ee) => AutoSearchKeepDataAlways = !AutoSearchKeepDataAlways, AutoSearchKeepDataAlways, true, "Indicates whether iteration data of previous optimization are not voided when optimization starts.\n\nSelected: " + (AutoSearchKeepDataAlways ? "keep data" : "start with empty data")
                ));
            return tsic.Count - ItemCountLast;
        }
        /// <summary>
        /// Builds the menu for choosing which initial positions are checked, plus bulk actions and
        /// a single-selection mode.
        /// </summary>
        public int AddMenuItem_AutoSearchInitialPositions(ToolStripItemCollection tsic, int pos, bool ExpandGroup) { // pos = -1 add at end
            int ItemCountLast = tsic.Count; if (pos < 0) pos = ItemCountLast;

            // True only when the set holds exactly CurrentPosition; it tints the overlay yellow
            // instead of red and checks the "only" item.
            bool caip_only = AutoSearchInitialPositionSet.Contains(AutoSearchInitialPositions.CurrentPosition) && AutoSearchInitialPositionSet.Count == 1;
            Image IconBitmapInitialPositionSet = Resources.Icons.PreDef.ThisRed.ToBitmap(BaseControl.ToolStripBarIconSize).TransformHue(Color.Red, Color.Blue).MakeTransparent(.5F).
                Overlay(Resources.Icons.PreDef.New1Blue.ToBitmap(BaseControl.ToolStripBarIconSize).TransformHue(Color.Blue, caip_only ? Color.Yellow : Color.Red), .6F, ContentAlignment.BottomLeft);

            // The label suffix summarises the set: " (all)", " (off)" when empty, the lower-cased
            // display name with " position" removed when one is selected, or the count, so three
            // positions give " (3)". Entries are sorted by display name.
            ToolStripMenuItem tsmiAutoSearchInitialPositions = ToolStripMenuItemNew(IconBitmapInitialPositionSet, "Verified initial positions" + (AutoSearchInitialPositionSet.ContainsAll() ? " (all)" : AutoSearchInitialPositionSet.Count == 0 ? " (off)" : AutoSearchInitialPositionSet.Count == 1 ? " (" + AutoSearchInitialPositionSet[0].DisplayName().ToLower().Replace(" position", string.Empty) + ")" : " (" + AutoSearchInitialPositionSet.Count + ")"),
                ((AutoSearchInitialPositions[])Enum.GetValues(typeof(AutoSearchInitialPositions))).Sort((asipx1, asipx2) => asipx1.DisplayName().CompareTo(asipx2.DisplayName())).Convert(asipx => ToolStripMenuItemNew(asipx.ToIconBitmap(BaseControl.ToolStripBarIconSize), asipx.DisplayName(),
                (ss, ee) => { if (AutoSearchInitialPositionSetSingleSelection) AutoSearchInitialPositionSet.Assign(new[] { asipx }); else AutoSearchInitialPositionSet.Invert(asipx); }, AutoSearchInitialPositionSet.Contains(asipx), true, asipx.Description()
                    ))
                );

            tsmiAutoSearchInitialPositions.DropDownItems.SeparatorAdd();
            tsmiAutoSearchInitialPositions.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.All.ToBitmap(BaseControl.ToolStripMenuItemIconSize), "Select all",
                (ss, ee) => {
                    // Single selection is switched off first, since an all-selected set would
                    // contradict it.
                    AutoSearchInitialPositionSetSingleSelection = false; AutoSearchInitialPositionSet.AddAll();
                }, (AutoSearchInitialPositionSet.Count == Enum.GetValues(typeof(AutoSearchInitialPositions)).Length)
                    ));

            // Replaces the set with CurrentPosition alone without touching the single-selection
            // flag.
            tsmiAutoSearchInitialPositions.DropDownItems.Add(ToolStripMenuItemNew(AutoSearchInitialPositions.CurrentPosition.ToIconBitmap(BaseControl.ToolStripMenuItemIconSize).MakeTransparent(.5F).Overlay(Resources.Icons.PreDef.New1.ToBitmap(BaseControl.ToolStripMenuItemIconSize), .5F, ContentAlignment.BottomLeft), AutoSearchInitialPositions.CurrentPosition.DisplayName() + " only",
                (ss, ee) => AutoSearchInitialPositionSet.Assign(new AutoSearchInitialPositions[1] { AutoSearchInitialPositions.CurrentPosition }), caip_only
                ));

            // Turns off single selection and assigns the default set; checked when the current set
            // matches the default.
            tsmiAutoSearchInitialPositions.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.Undo.ToBitmap(BaseControl.ToolStripMenuItemIconSize), "Default assignment",
                (ss, ee) => { AutoSearchInitialPositionSetSingleSelection = false; AutoSearchInitialPositionSet = AutoSearchInitialPositionSetDefault; }, AutoSearchInitialPositionSet.SameAs(AutoSearchInitialPositionSetDefault)
                    ));

            // Toggles the mode used by the position entries above to choose between replacing and
            // toggling.
            tsmiAutoSearchInitialPositions.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.OKBlue.ToBitmapOverlay(BaseControl.ToolStripMenuItemIconSize, .42f, ContentAlignment.BottomRight).Overlay(Resources.Icons.PreDef.Num1.ToBitmap(BaseControl.ToolStripMenuItemIconSize), .42f, ContentAlignment.TopLeft), "Single selection only",
                    (ss, ee) => AutoSearchInitialPositionSetSingleSelection = !AutoSearchInitialPositionSetSingleSelection, AutoSearchInitialPositionSetSingleSelection
                    ));

            // Same flatten-or-nest choice as the other builders; the return value is the number of
            // items tsic gained.
            if (ExpandGroup) tsic.InsertRange(pos, tsmiAutoSearchInitialPositions.DropDownItems.RemoveAll()); else tsic.Insert(pos++, tsmiAutoSearchInitialPositions);
            return tsic.Count - ItemCountLast;
        }

        /// <summary>
        /// Raised after this control's own items are inserted, so subscribers can add to or reorder
        /// the finished menu.
        /// </summary>
        public event CancelEventHandler ContextMenuStrip_Opening;
        /// <summary>
        /// Prepares the chart's context menu on opening: adjusts separators, inserts the axis-type
        /// submenu, then forwards the event.
        /// </summary>
        private void unc_Chart_ContextMenuStrip_Chart_Opening(object sender, CancelEventArgs e) { // generic event handler for basic control related context menu items
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            // A separator is added only when "Copy chart" is the first item.
            int idx = BaseControl.ToolStripItemIdxFromText("Copy chart", tsic);
            if (idx == 0) tsic.SeparatorAdd(idx);

            // The axis-type submenu goes in at the index of the first separator from the top; a
            // negative index makes AddMenuItem_AxisUnit append it.
            idx = tsic.SeparatorIndexFromTop(1);
            AddMenuItem_AxisUnit(tsic, idx);

            // Forwarding last lets subscribers see the menu with the axis item already in place
            // and cancel opening through e.
            ContextMenuStrip_Opening?.Invoke(sender, e);
        }

    }
}
