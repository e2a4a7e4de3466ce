/*
 * Builds the context menus of the sensitivity comparer control and handles its load, color and
 * mapping events. Most menu handlers clear their strip and rebuild it on every opening, so each
 * item reflects the current state; the table and selector handlers instead add to items that are
 * already there. Most table and button items act by assigning a new value to
 * BitmapManagedComparerSensitivityDataBlock, the array of data blocks that the table rows and the
 * chart share. The mapping handlers start a new determination only when automatic update is on and
 * no worker is running.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Basics;
using Numerics;
using Ctrl = System.Windows.Forms.Control;

namespace BasicsWinCtrl {
	public partial class BitmapManagedComparerSensitivityWinCtrl: BitmapManagedComparerBaseWinCtrl, IBitmapManagedComparer, IBitmapComparerMappingRef, IRecurSerializable, IPausable, IAxisUnitMode {

		/// <summary>
		/// Adds row items to the table menu, which already holds items. Insertion starts just after
		/// the second separator from the bottom, and iSep is advanced after every insert so the new
		/// items keep the order in which they are created.
		/// </summary>
		private void ung_Table_ContextMenuStrip_Opening(object sender, CancelEventArgs ca, UnitNumberGridWinCtrl.UnitNumberGridEventArgs unga) {
			var								cms_Sender						= sender as ContextMenuStrip;
			var								tmc_CMSender					= cms_Sender.Items;

			// While the plot is updating, no row items are added, but subscribers and separator
			// cleanup below still run.
			if (!UpdateDetermineSensitivity_Plot_Active) {
				// The lambdas capture this array as it was when the menu opened, so a click acts
				// on that snapshot even if the property has changed since.
				var								sdb_arr							= BitmapManagedComparerSensitivityDataBlock;
				var								len_Max							= ung_Table.DataSource_Column_LengthMax;

				if (len_Max > 0) {
					// The clicked row index is used directly as the index into sdb_arr, so table
					// row i stands for data block i.
					var								iData							= unga.Cell.RowIndex;
					int								iSep							= tmc_CMSender.SeparatorIndexFromBottom(2) + 1;
					ToolStripMenuItem						tmi_RecMI_Row					= ToolStripMenuItemNew(Resources.Icons.PreDef.TableRowDelete.ToBitmap(ToolStripMenuItemIconSize), "Delete");

					tmc_CMSender.Insert(iSep++, tmi_RecMI_Row);
					// Row labels are 1-based: the block at index 0 shows as "row 1".
					tmi_RecMI_Row.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.CursorArrowDefault.ToBitmapOverlay(ToolStripMenuItemIconSize, 0.75f, ContentAlignment.TopRight).Overlay(Resources.Icons.PreDef.DeleteRed.ToBitmap(ToolStripMenuItemIconSize), 0.5f, ContentAlignment.BottomLeft), $"Delete row {iData + 1} of {sdb_arr.LengthSafe()}",										(ss, ee) => BitmapManagedComparerSensitivityDataBlock	= sdb_arr.RemoveAt(iData)));
					tmi_RecMI_Row.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.All.ToBitmapOverlay(ToolStripMenuItemIconSize, 0.85f, ContentAlignment.TopRight).Overlay(Resources.Icons.PreDef.DeleteRed.ToBitmap(ToolStripMenuItemIconSize), 0.5f, ContentAlignment.BottomLeft), "Delete all",									(ss, ee) =>	BitmapManagedComparerSensitivityDataBlock	= null,										false, sdb_arr.LengthSafe() > 0));
					if (sdb_arr.LengthSafe() > 1)
						tmi_RecMI_Row.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.RangeMaximize.ToBitmapOverlay(ToolStripMenuItemIconSize, RotateFlipType.Rotate90FlipNone, 0.75f, ContentAlignment.TopRight).Overlay(Resources.Icons.PreDef.DeleteRed.ToBitmap(ToolStripMenuItemIconSize), 0.5f, ContentAlignment.BottomLeft), $"Delete all but selected row {iData + 1}",				(ss, ee) =>	BitmapManagedComparerSensitivityDataBlock	= new[] {sdb_arr[iData]},					false, sdb_arr.LengthSafe() > 1));
					// Worked label: with iData 1 the suffix is dropped and the label reads "(1)";
					// with iData 3 it reads "(1 - 3)".
					if (iData > 0)
						tmi_RecMI_Row.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.RangeMaxOnlyRight.ToBitmapOverlay(ToolStripMenuItemIconSize, RotateFlipType.Rotate270FlipX, 0.75f, ContentAlignment.TopRight).TransformHue(Color.Red, Color.Blue).Overlay(Resources.Icons.PreDef.DeleteRed.ToBitmap(ToolStripMenuItemIconSize), 0.5f, ContentAlignment.BottomLeft), $"Delete all data before selected row (1{$" - {iData}".If(iData > 1)})", (ss, ee) =>																								BitmapManagedComparerSensitivityDataBlock	= sdb_arr.Section(iData),					false, iData > 0));
					// Worked label: with 5 blocks, iData 2 gives "(4 - 5)" and iData 3 gives
					// "(5)", because the range suffix needs iData below length minus 2.
					if (iData < sdb_arr.LengthSafe() - 1)
						tmi_RecMI_Row.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.RangeMaxOnlyRight.ToBitmapOverlay(ToolStripMenuItemIconSize, RotateFlipType.Rotate90FlipNone, 0.75f, ContentAlignment.TopRight).TransformHue(Color.Red, Color.Blue).Overlay(Resources.Icons.PreDef.DeleteRed.ToBitmap(ToolStripMenuItemIconSize), 0.5f, ContentAlignment.BottomLeft), $"Delete all data after selected row ({iData + 2}{$" - {sdb_arr.LengthSafe()}".If(iData < sdb_arr.LengthSafe() - 2)})", (ss, ee) =>																								BitmapManagedComparerSensitivityDataBlock	= sdb_arr.Section(0, iData + 1),				false, iData < sdb_arr.LengthSafe() - 1));
					// Unlike the other row items, this handler reads the property again at click
					// time instead of using the snapshot.
					if (sdb_arr.LengthSafe() > 1 && sdb_arr.Last().SensitivityData.LengthSafe() > 0)
						tmi_RecMI_Row.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.RangeMinOnlyRight.ToBitmapOverlay(ToolStripMenuItemIconSize, RotateFlipType.Rotate90FlipNone, 0.75f, ContentAlignment.TopRight).TransformHue(Color.Red, Color.Yellow).Overlay(Resources.Icons.PreDef.DeleteRed.ToBitmap(ToolStripMenuItemIconSize), 0.5f, ContentAlignment.BottomLeft), "Delete all but last row", (ss, ee) =>	BitmapManagedComparerSensitivityDataBlock	= new[] {BitmapManagedComparerSensitivityDataBlock.Last()},					false, sdb_arr.LengthSafe() > 1 && sdb_arr.Last().SensitivityData.LengthSafe() > 0));

					ung_Table.DataSource_Apply(UnitNumberGridWinCtrl.DataSource_ApplyMode.KeepValueLength);

					// A row counts as marked when its block is Active; both index lists are taken
					// from the property after the data source has been applied.
					var								idx_Active						= BitmapManagedComparerSensitivityDataBlock.FilterToIndices(dbx => dbx.Active);
					var								idx_NonActive					= BitmapManagedComparerSensitivityDataBlock.FilterToIndices(dbx => !dbx.Active);

					// Shown only when some rows are marked but not all. Example: 5 rows with 2
					// active give "Delete all marked rows (2)", which keeps the 3 non-active
					// blocks.
					if (idx_Active .LengthSafe() > 0 && idx_Active   .LengthSafe() < sdb_arr.LengthSafe())
						tmi_RecMI_Row.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.DeleteRed.ToBitmapOverlay(ToolStripMenuItemIconSize, 0.75f, ContentAlignment.TopRight).MakeTransparent(0.5f).Overlay(Resources.Icons.PreDef.CheckBoxCheckedWin  .ToBitmap(ToolStripMenuItemIconSize), 0.55f, ContentAlignment.BottomLeft), $"Delete all marked rows ({idx_Active   .LengthSafe()})",	(ss, ee) => BitmapManagedComparerSensitivityDataBlock = BitmapManagedComparerSensitivityDataBlock.Filter(idx_NonActive),	false, idx_NonActive.LengthSafe() > 0));
					// The mirror case: the handler keeps only the active blocks.
					if (idx_NonActive.LengthSafe() > 0 && idx_NonActive.LengthSafe() < sdb_arr.LengthSafe())
						tmi_RecMI_Row.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.DeleteRed.ToBitmapOverlay(ToolStripMenuItemIconSize, 0.75f, ContentAlignment.TopRight).MakeTransparent(0.5f).Overlay(Resources.Icons.PreDef.CheckBoxUncheckedWin.ToBitmap(ToolStripMenuItemIconSize), 0.55f, ContentAlignment.BottomLeft), $"Delete all unmarked rows ({idx_NonActive.LengthSafe()})",(ss, ee) => BitmapManagedComparerSensitivityDataBlock = BitmapManagedComparerSensitivityDataBlock.Filter(idx_Active   ),	false, idx_NonActive.LengthSafe() > 0));

					var								tmi_RecMI_Sort					= ToolStripMenuItemNew(Resources.Icons.PreDef.SortAsc.ToBitmap(ToolStripMenuItemIconSize), "Sort");

					tmc_CMSender.Insert(iSep++, tmi_RecMI_Sort);
					tmi_RecMI_Sort.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.SortAsc .ToBitmap(ToolStripMenuItemIconSize), "Alphabetically ascending",		(ss, ee) => {
							// Sorting builds an index order over the table's text column and then
							// reorders the snapshot blocks by that order; the descending item
							// negates the comparison.
							var il1 = ung_Table.ColumnWithText_get().SortIndex(ung_Table.ColumnWithText_get().Length, (sx1, sx2) => sx1.CompareTo(sx2));
							BitmapManagedComparerSensitivityDataBlock	= sdb_arr.SortFromIndex(il1);
							}));
					tmi_RecMI_Sort.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.SortDesc.ToBitmap(ToolStripMenuItemIconSize), "Alphabetically descending",	(ss, ee) => {
							var il1 = ung_Table.ColumnWithText_get().SortIndex(ung_Table.ColumnWithText_get().Length, (sx1, sx2) => -sx1.CompareTo(sx2));
							BitmapManagedComparerSensitivityDataBlock	= sdb_arr.SortFromIndex(il1);
							}));

					tmc_CMSender.SeparatorAdd(iSep++);

					// The naming submenu is disabled while the table is updating, and its flag
					// items are only built when it is not.
					var								tmi_RecMI_Naming				= ToolStripMenuItemNew(Resources.Icons.PreDef.TextAbc.ToBitmap(ToolStripBarIconSize), "Naming");

					tmi_RecMI_Naming.Enabled = !UpdateDetermineSensitivity_Table_Active;

					if (!UpdateDetermineSensitivity_Table_Active) {
						(Enum.GetValues(typeof(BitmapManagedComparerSensitivityDataBlock.NamingFlags)) as BitmapManagedComparerSensitivityDataBlock.NamingFlags[]).
						Convert(nfx => ToolStripMenuItemNew(nfx.ToIconBitmap(ToolStripBarIconSize), nfx.DisplayName().CapitalizeFirst(), (ss, ee) => {
								// NamingFlag is read through the type name, so a toggle applies to
								// every block. After it, every block's display name is rebuilt,
								// then the text column and the plot are refreshed so they show the
								// new names.
								BasicsWinCtrl.BitmapManagedComparerSensitivityDataBlock.NamingFlag	[nfx] = !BasicsWinCtrl.BitmapManagedComparerSensitivityDataBlock.NamingFlag[nfx];
								sdb_arr.Iterate(sdbx => sdbx.DisplayName = BasicsWinCtrl.BitmapManagedComparerSensitivityDataBlock.DisplayNameDefault(sdbx, UnitSystem, ColorsRGB.xxx));
								UpdateDetermineSensitivity_Table_ColumnWithText(sdb_arr);
								UpdateDetermineSensitivity_Plot();
								ProgressStatusRequest("Sensitivity function names updated.");
							}, BasicsWinCtrl.BitmapManagedComparerSensitivityDataBlock.NamingFlag[nfx], true, nfx.Description())).AddTo(tmi_RecMI_Naming);
					}

					tmc_CMSender.Insert(iSep++, tmi_RecMI_Naming);

					// The icon is the empty icon when no color is preferred; otherwise a red box
					// is recolored to the preferred color.
					tmc_CMSender.Insert(iSep++, ToolStripMenuItemNew_ColorSelector(
						(sdb_arr[iData].ColorPreference.IsEmpty ? Resources.Icons.PreDef.Empty : Resources.Icons.PreDef.BackBoxRedPlain)
							.ToBitmap(ToolStripBarIconSize).ReplaceColor(Color.Red, sdb_arr[iData].ColorPreference),
						"Color", Chart_ColorsUserDef_Default, sdb_arr[iData].ColorPreference, (sss, eee) => {
							// The color is written into the existing block rather than by
							// reassigning the array, so only a plot redraw follows, and only when
							// no plot update is already running.
							sdb_arr[iData].ColorPreference = (sss as ColorToolStripMenuItem).Color;
							if (!UpdateDetermineSensitivity_Plot_Active)
							UpdateDetermineSensitivity_Plot();
						}));

					tmc_CMSender.SeparatorAdd(iSep++);
				}
			}

			// Outside subscribers add their items after this class's own, and separators are
			// tidied only once all items are in place.
			ContextMenuStrip_Table_Opening?.Invoke(sender, ca, unga);

			tmc_CMSender.SeparatorRemoveAllOdds();
		}

		/// <summary>
		/// Menu of the determination button, rebuilt from an empty strip on every opening.
		/// </summary>
		private void bt_DetermineSensitivity_ContextMenuStrip_Opening(object sender, CancelEventArgs e) {
			var								cms_Sender						= sender as ContextMenuStrip;
			var								tmc_CMSender					= cms_Sender.Items;

			tmc_CMSender.Clear();

			var								sdb_arr							= BitmapManagedComparerSensitivityDataBlock;

			// One item serves two purposes. While a worker runs, it sets the cancel flag for the
			// worker to observe; otherwise it calls InvalidateDetermineSensitivity_Worker to start
			// a run.
			tmc_CMSender.Add(ToolStripMenuItemNew((UpdateDetermineSensitivity_Worker_Active ? UpdateDataModes.Cancel : UpdateDataModes.Active).ToIconBitmap(ComboBoxItemIconSize        ), $"{(!UpdateDetermineSensitivity_Worker_Active ? "Start determination now" : "Cancel determination")}", (ss, ee) => {if (UpdateDetermineSensitivity_Worker_Active) UpdateDetermineSensitivity_Worker_Cancel = true; else InvalidateDetermineSensitivity_Worker();}, false, true, !UpdateDetermineSensitivity_Worker_Active ? "Start to determine sensitivity values now." : "Cancel sensitivity determination process."));
			tmc_CMSender.SeparatorAdd();

			// The label names the mode the click switches to, while the tooltip names the mode
			// currently selected.
			tmc_CMSender.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.New1.ToBitmap(ComboBoxItemIconSize).TransformHue(Color.Yellow, InvalidateDetermineSensitivity_Worker_OnChange ? Color.Blue : Color.Red), $"Change to {(InvalidateDetermineSensitivity_Worker_OnChange ? "manual" : "automatic")} update", (ss, ee) => InvalidateDetermineSensitivity_Worker_OnChange = !InvalidateDetermineSensitivity_Worker_OnChange, false, true, $"Toggles between automatic and manual update.\n\n\nSelected: {(InvalidateDetermineSensitivity_Worker_OnChange ? "automatic" : "manual")}"));

			AddMenuItem_BitmapManagedComparerSensitivityBatch(tmc_CMSender, tmc_CMSender.Count);

			tmc_CMSender.SeparatorAdd();

			// Enabled only when at least one block holds sensitivity data.
			tmc_CMSender.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.Paint.ToBitmap(ToolStripMenuItemIconSize), "Redraw now"               , (ss, ee) => {UpdateDetermineSensitivity_Plot();ProgressStatusRequest("Sensitivity chart redrawn.");}													, false, sdb_arr.IsNotNullOrEmpty() && sdb_arr.First(sdbx => sdbx.SensitivityData.LengthSafe() > 0) != null));
			tmc_CMSender.Add(ToolStripMenuItemNew("Clear all but last data set" , (ss, ee) => {BitmapManagedComparerSensitivityDataBlock  = new[] {BitmapManagedComparerSensitivityDataBlock.Last()};	ProgressStatusRequest("Chart data reset, except last data set.");}											, false, sdb_arr.LengthSafe() > 1 && sdb_arr.Last().SensitivityData.LengthSafe() > 0));
			// The data is set to null before the worker is invalidated, so the new determination
			// starts from an empty set.
			tmc_CMSender.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.DeleteRed.ToBitmapOverlay(ToolStripMenuItemIconSize, 0.6f, ContentAlignment.TopLeft)
																				  .Overlay               (UpdateDataModes.Active.        ToIconBitmap(ComboBoxItemIconSize).MakeTransparent(0.75f), 0.6f, ContentAlignment.BottomRight), "Clear and recalculate", (ss, ee) => {BitmapManagedComparerSensitivityDataBlock  = null;										InvalidateDetermineSensitivity_Worker();}));
			// Clears the data without recalculating and redraws the plot so it shows the cleared
			// state.
			tmc_CMSender.Add(ToolStripMenuItemNew((Resources.Icons.PreDef.Paint.ToBitmap(ToolStripMenuItemIconSize).TransformSaturation(0f) as Bitmap).MakeTransparent(0.5f)
																				  .Overlay                   (Resources.Icons.PreDef.DeleteRed.ToBitmap(ToolStripMenuItemIconSize), 0.7f, ContentAlignment.BottomLeft), "Clear all chart data"       , (ss, ee) => {BitmapManagedComparerSensitivityDataBlock  = null;	UpdateDetermineSensitivity_Plot();					ProgressStatusRequest("Chart data reset.");}, false, sdb_arr.IsNotNullOrEmpty() && sdb_arr.First(sdbx => sdbx.SensitivityData.LengthSafe() > 0) != null));
		}

		/// <summary>
		/// Each helper appends at the current end of the strip, so the order of calls below is the
		/// order of the menu.
		/// </summary>
		private void bt_ChartOptions_ContextMenuStrip_Opening(object sender, CancelEventArgs e) {
			var								cms_Sender						= sender as ContextMenuStrip;
			var								tmc_CMSender					= cms_Sender.Items;

			tmc_CMSender.Clear();

			var								sdb_arr							= BitmapManagedComparerSensitivityDataBlock;

			AddMenuItem_SensitivityValueType(tmc_CMSender, tmc_CMSender.Count);

			AddMenuItem_SensitivityDependencyType(tmc_CMSender, tmc_CMSender.Count);

			tmc_CMSender.SeparatorAdd();

			AddMenuItem_SensitivityValueMode(tmc_CMSender, tmc_CMSender.Count);

			tmc_CMSender.SeparatorAdd();

			AddMenuItem_SensitivityOptions(tmc_CMSender, tmc_CMSender.Count, true);
		}

		/// <summary>
		/// Menu of the data generator button, rebuilt on every opening.
		/// </summary>
		private void bt_SensitivityDataGenerator_ContextMenuStrip_Opening(object sender, CancelEventArgs e) {
			var								cms_Sender						= sender as ContextMenuStrip;
			var								tmc_CMSender					= cms_Sender.Items;

			tmc_CMSender.Clear();

			var								cm_SensitivityDataGenerator		= BitmapManagedComparerSensitivityDataGenerator;

			AddMenuItem_BitmapManagedComparerSensitivityDataGenerator(tmc_CMSender, tmc_CMSender.Count, false);

			// Generator parameters are put into the menu only when the generator supplies menu
			// items, and either it has no parameter panel or the panel is hidden.
			if (cm_SensitivityDataGenerator is IParameterToolStripMenu && (!(cm_SensitivityDataGenerator is IParameterPanel) || !ShowSensitivityDataGeneratorParameters)) {

				tmc_CMSender.SeparatorAdd();

				// A temporary holder item collects the parameter items so they can be lifted into
				// the strip without the holder.
				var								tmi_RecMI_Parameter				= ToolStripMenuItemNew("");

				(cm_SensitivityDataGenerator as IParameterToolStripMenu).AddMenuItem_Parameter(tmi_RecMI_Parameter.DropDownItems, 0, false);

				// With no item, nothing is added. A single item that has a submenu contributes its
				// children instead of itself; a single plain item is added directly. With several
				// items, all of them move up one level.
				switch (tmi_RecMI_Parameter.DropDownItems.Count) {
					case 0:		break;
					case 1:		if (tmi_RecMI_Parameter.DropDownItems[0] is ToolStripMenuItem && (tmi_RecMI_Parameter.DropDownItems[0] as ToolStripMenuItem).HasDropDownItems)	tmc_CMSender.AddRange((tmi_RecMI_Parameter.DropDownItems[0] as ToolStripMenuItem).DropDownItems.RemoveAll()); else tmc_CMSender.Add(tmi_RecMI_Parameter.DropDownItems[0]);
																break;
					default:	tmc_CMSender.AddRange(tmi_RecMI_Parameter.DropDownItems.											RemoveAll());
																break;
				}
			}

			tmc_CMSender.SeparatorAdd();

			AddMenuItem_SensitivityCompoundingMode  (tmc_CMSender, tmc_CMSender.Count);
			AddMenuItem_SensitivitySamplesPerParameter(tmc_CMSender, tmc_CMSender.Count);
			AddMenuItem_ReferenceBitmapProjectionMode(tmc_CMSender, tmc_CMSender.Count);
			AddMenuItem_BitmapInterpolationMode	 (tmc_CMSender, tmc_CMSender.Count);

			tmc_CMSender.SeparatorAdd();

			// The check state mirrors ShowSensitivityDataGeneratorParameters, and clicking inverts
			// it.
			tmc_CMSender.Add(ToolStripMenuItemNew((ShowSensitivityDataGeneratorParameters ? Resources.Icons.PreDef.PanelOrientationVertical : Resources.Icons.PreDef.PanelBlank).ToBitmap(ToolStripBarIconSize), "Show parameter panel", (ss, ee) => ShowSensitivityDataGeneratorParameters = !ShowSensitivityDataGeneratorParameters, ShowSensitivityDataGeneratorParameters, true, "When selected, paramerter panel to generate sensitivity values are shown (if available)."));
		}

		/// <summary>
		/// Adds to the selector's existing items without clearing them, after a separator.
		/// </summary>
		private void ColorChannelSelectorWinCtrl_ContextMenuStrip_Opening(object sender, CancelEventArgs e) {
			var								cms_Sender						= sender as ContextMenuStrip;
			var								tmc_CMSender					= cms_Sender.Items;

			tmc_CMSender.SeparatorAdd();
			ColorChannelSelectorWinCtrl.AddMenuItem_InvertSelectRGB				(tmc_CMSender, tmc_CMSender.Count);
			ColorChannelSelectorWinCtrl.AddMenuItem_SingleColorChannelOnly		(tmc_CMSender, tmc_CMSender.Count);
			tmc_CMSender.SeparatorAdd();
			AddMenuItem_ColorChartingMode			(tmc_CMSender, tmc_CMSender.Count);
		}
		
		private void aun_SensitivityParameterValue_ContextMenuStrip_Opening(object sender, CancelEventArgs e) {
			var								cms_Sender						= sender as ContextMenuStrip;
			var								tmc_CMSender					= cms_Sender.Items;

			// Axis unit items are inserted at the first separator from the top rather than
			// appended.
			AddMenuItem_AxisUnit(tmc_CMSender, tmc_CMSender.SeparatorIndexFromTop(1));
		}

		private void aun_ParameterMinMax_ContextMenuStrip_Opening(object sender, CancelEventArgs e) {
			var								cms_Sender						= sender as ContextMenuStrip;
			var								tmc_CMSender					= cms_Sender.Items;

			// Same as the parameter value field: axis unit items go in at the first separator from
			// the top.
			AddMenuItem_AxisUnit(tmc_CMSender, tmc_CMSender.SeparatorIndexFromTop(1));
		}
		
		private void this_Load(object sender, EventArgs e) {
			// The chart starts empty and shows txt_NoData until data is plotted.
			unc_Chart.DataSource_Clear(txt_NoData);
		}

		private void this_ColorsChanged(object sender, EventArgs e) {
			// Redraws only after load, when no worker is running and at least one block exists.
			if (Loaded && !UpdateDetermineSensitivity_Worker_Active && BitmapManagedComparerSensitivityDataBlock.LengthSafe() > 0)
			UpdateDetermineSensitivity_Plot();
		}
		
		/// <summary>
		/// Ignored before load and while paused. A new determination starts only in automatic mode
		/// when no worker is running, but buttons, tooltips and the parameter bar are refreshed in
		/// either mode.
		/// </summary>
		private void this_BitmapComparerMappingChanged(object sender, EventArgs e) {
			if (Loaded && !Pause) {
				if (InvalidateDetermineSensitivity_Worker_OnChange && !UpdateDetermineSensitivity_Worker_Active)
				InvalidateDetermineSensitivity_Worker();
				UpdateButtonAndToolTip();
				Update_ParameterBar();
			}
		}

		private void this_BitmapComparerMappingModified(object sender, EventArgs e) {
			// Uses the same restart condition as the changed handler, but does not check Pause and
			// refreshes no controls.
			if (Loaded && InvalidateDetermineSensitivity_Worker_OnChange && !UpdateDetermineSensitivity_Worker_Active)
			InvalidateDetermineSensitivity_Worker();
		}
	}
}
