/*
 * Builds the menu entries of a sensitivity chart control. These are an options group of toggles
 * for calculation order, the evaluation table, color channels and chart clearing; a submenu that
 * picks the smoothing convolution filter; and a batch-job submenu that starts, creates, loads,
 * saves or clears sensitivity batches. Each AddMenuItem method records the collection's item count
 * first, inserts at pos (appending when pos is negative), and returns how many items the
 * collection gained. The chart context menu's opening handler adds the axis unit entries and then
 * raises ContextMenuStrip_Opening for subscribers.
 */
using Basics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
	public partial class BitmapManagedComparerSensitivityWinCtrl : BitmapManagedComparerBaseWinCtrl, IBitmapManagedComparer, IBitmapComparerMappingRef, IRecurSerializable, IPausable, IAxisUnitMode
	{
		#region Interface

			/// <summary>
			/// Gathers the option toggles under one Options item, or inserts them directly into
			/// tsic when ExpandGroup is set. Example: tsic holds 5 items and ExpandGroup is false;
			/// the color channel toggle makes 6, the Options item makes 7, and the method returns
			/// 2.
			/// </summary>
			public int AddMenuItem_SensitivityOptions(ToolStripItemCollection tsic, int pos, bool ExpandGroup)
		{
			// A negative pos means append, so the group lands after the items already present.
			int StartCount = tsic.Count; if (pos < 0) pos = StartCount;

			var tsmi = BaseControl.ToolStripMenuItemNew(BaseControl.ToolStripMenuItemText_Options_Icon.ToBitmap(BaseControl.ToolStripBarIconSize), BaseControl.ToolStripMenuItemText_Options);

			tsmi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew("Scramble calculation sequence",  (ss,ee)=> ScrambleParameterSequence = !ScrambleParameterSequence, ScrambleParameterSequence, true, "When selected, sequence of parameter values is scrambled (vs monotonic otherwise) when calculating the sensitivity values\nto allow a quick visual build of the chart."));
			tsmi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew("Show evaluation table", (ss,ee)=> ShowEvaluationTable = !ShowEvaluationTable, ShowEvaluationTable, true, "When selected, table with sensitivity functions is shown.")); 
			// The color charting mode entries are appended into the group after the two toggles,
			// so they come before the separator and the clearing options.
			this.AddMenuItem_ColorChartingMode(tsmi.DropDownItems, tsmi.DropDownItems.Count);

			// This toggle is added to tsic itself, at its end rather than inside the group, so it
			// counts toward the returned number in both modes.
			tsic.Add(BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.ColorDotRGB.ToBitmap(BaseControl.ToolStripBarIconSize).TransformSaturation(UseColorChannelColor? 1 : 0), "Use color channel colors to draw functions", (ss,ee)=> UseColorChannelColor = !UseColorChannelColor, UseColorChannelColor, true, "When selected, chart functions are drawn in corresponding color channel color."));
			tsmi.DropDownItems.SeparatorAdd();

			// Each icon is drawn in full color when its option is on and desaturated when off, as
			// of the moment the item is built.
			tsmi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.Clear.ToBitmap(BaseControl.ToolStripBarIconSize).Overlay(Resources.Icons.PreDef.All.ToBitmap(BaseControl.ToolStripBarIconSize), 0.5f, ContentAlignment.BottomLeft).TransformSaturation(ClearChartAlways? 1 : 0), "Always clear chart", (ss,ee)=> ClearChartAlways = !ClearChartAlways, ClearChartAlways, true, "When selected, chart is cleared before starting the new plot."));

			tsmi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.Clear.ToBitmap(BaseControl.ToolStripBarIconSize).TransformSaturation(0.92f).Overlay((ClearChartOnRangeChange? Resources.Icons.PreDef.RangeAuto : Resources.Icons.PreDef.RangeAutoOff).ToBitmap(BaseControl.ToolStripBarIconSize), 0.75f, ContentAlignment.BottomLeft).TransformSaturation(ClearChartOnRangeChange? 1 : 0), "Clear chart when parameter range has changed", (ss,ee)=> ClearChartOnRangeChange = !ClearChartOnRangeChange, ClearChartOnRangeChange, true, "When selected, chart is cleared when plotted parameter range has changed."));

			tsmi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.Film.ToBitmap(BaseControl.ToolStripBarIconSize).TransformSaturation(0.5f).Overlay(Resources.Icons.PreDef.Clear.ToBitmap(BaseControl.ToolStripBarIconSize), 0.75f, ContentAlignment.BottomLeft).TransformSaturation(ClearChartOnBitmapChange? 1 : 0), "Clear chart when images have changed", (ss,ee)=> ClearChartOnBitmapChange = !ClearChartOnBitmapChange, ClearChartOnBitmapChange, true, "When selected, chart is cleared when new images are assigned."));

			tsmi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.DocTriple.ToBitmap(BaseControl.ToolStripBarIconSize).Overlay(Resources.Icons.PreDef.Clear.ToBitmap(BaseControl.ToolStripBarIconSize), 0.75f, ContentAlignment.BottomLeft).TransformSaturation(ClearChartOnBatchStart? 1 : 0), "Clear chart when batch starts", (ss,ee)=> ClearChartOnBatchStart = !ClearChartOnBatchStart, ClearChartOnBatchStart, true, "When selected, chart is cleared when sensitivity batch is started."));

			// RemoveAll empties the group and InsertRange places its items at pos, so the Options
			// item itself is never inserted in this case.
			if(ExpandGroup) tsic.InsertRange(pos++, tsmi.DropDownItems.RemoveAll());
			else tsic.Insert(pos++, tsmi);
	
			return tsic.Count - StartCount;
		}

			/// <summary>
			/// Lists one item per filter in
			/// BitmapManagedComparerNoiseWinCtrl.ConvolutionFilterAvailable, checked where SameAs
			/// reports a match with the current filter. Clicking an item assigns that filter
			/// instance to BitmapConvolutionFilter.
			/// </summary>
			public int AddMenuItem_BitmapConvolutionFilter(ToolStripItemCollection tsic, int pos, bool ExpandGroup)
		{
			int StartCount = tsic.Count; if (pos < 0) pos = StartCount;

			ToolStripMenuItem mi_BitmapSmoothing = BaseControl.ToolStripMenuItemNew(BitmapConvolutionFilter.Icon.ToBitmap( BaseControl.ToolStripMenuItemIconSize), "Bitmap smoothing"); 
			mi_BitmapSmoothing.ToolTipText = "Convolution filter used as smooth reference of a bitmap.";
			// Each filter's tooltip is followed by a blank line and the group's own tooltip, so
			// the purpose stays visible even when the group is expanded.
			BitmapManagedComparerNoiseWinCtrl.ConvolutionFilterAvailable.Convert(bcx => BaseControl.ToolStripMenuItemNew(bcx.Icon.ToBitmap(BaseControl.ToolStripMenuItemIconSize), bcx.Name, (ss,ee)=> BitmapConvolutionFilter = bcx, BitmapConvolutionFilter.SameAs(bcx), true, bcx.ToolTipText + "\n\n" + mi_BitmapSmoothing.ToolTipText)).AddTo(mi_BitmapSmoothing);
						
			if(ExpandGroup) tsic.InsertRange(pos++, mi_BitmapSmoothing.DropDownItems.RemoveAll());
			else tsic.Insert(pos++, mi_BitmapSmoothing);
	
			return tsic.Count - StartCount;
		}


			/// <summary>
			/// Always inserts exactly one submenu item, so the return value is 1.
			/// </summary>
			public int AddMenuItem_BitmapManagedComparerSensitivityBatch(ToolStripItemCollection tsic, int pos)
		{
			int StartCount = tsic.Count; if (pos < 0) pos = StartCount;


			// The "add simple batch" entry is offered only when this data block has entries, and
			// the dialog receives this same reference.
			var A = BitmapManagedComparerSensitivityDataBlock;

			var ri =	Resources.Icons.PreDef.Sensitivity.ToBitmapOverlay(BaseControl.ToolStripBarIconSize, 0.80f, ContentAlignment.TopLeft).TransformHue(Color.Red, Color.Blue).Overlay( Resources.Icons.PreDef.DocTriple.ToBitmap(BaseControl.ToolStripBarIconSize).MakeTransparent(0.8f), 0.5f, ContentAlignment.BottomRight);
 			const string txt = "Batch job";
			
 			// Clicking a stored batch makes it the active one and invalidates the sensitivity
 			// worker so the calculation restarts with that batch.
 			var tsmi = BaseControl.ToolStripMenuItemNew(ri, txt, BitmapManagedComparerSensitivityBatch.Objects.Convert(sbx => BaseControl.ToolStripMenuItemNew(sbx.Icon.ToBitmap(BaseControl.ToolStripBarIconSize), sbx.Name, (s,e)=> { BitmapManagedComparerSensitivityBatch_Active = sbx; InvalidateDetermineSensitivity_Worker(); ProgressStatusRequest("Batch '" +sbx.Name.CapitalizeFirst()+"'  started."); }, false, true, sbx.ToolTipText)));

			if(A.LengthSafe() > 0)
			{
				// Separators are added only when items precede them, so an empty batch list
				// produces no leading separator.
				tsmi.DropDownItems.SeparatorAddIfNonEmpty();

				tsmi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.DocTriple.ToBitmap(BaseControl.ToolStripBarIconSize).Overlay(Resources.Icons.PreDef.PlusBlue.ToBitmap(BaseControl.ToolStripBarIconSize), 0.5f, ContentAlignment.BottomLeft), "Add simple batch from sensitivity functions", (ss,ee)=>
				{
					var di = new BitmapManagedComparerSensitivityBatchDialog_Simple();
					di.BitmapManagedComparerSensitivityBatchWinCtrl_Simple.BitmapManagedComparerSensitivityDataBlock = A;
					di.CopyFrom(this);
					di.CenterToControl(this);

					// The batch built by the dialog is added only on OK; cancelling leaves the
					// list untouched.
					if (di.ShowDialog()==DialogResult.OK) 
					{
						var x = di.BitmapManagedComparerSensitivityBatchWinCtrl_Simple.BitmapManagedComparerSensitivityBatch;
						BitmapManagedComparerSensitivityBatch.Add(x); 
						this.ProgressStatusRequest("Sensitivity batch '"+x.Name+"' added.");
					}
				}, false, true, "Creates single loop batch from current sensitivity functions,\ni.e.only single property is veried."));
			}

			tsmi.DropDownItems.SeparatorAddIfNonEmpty();

			// Loading replaces the whole list with the deserialized array. Update repaints the
			// control after the dialog closes and before the file is read. If anything throws, the
			// list is cleared so no partially loaded set remains.
			tsmi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.FolderOpen.ToBitmap(BaseControl.ToolStripMenuItemIconSize), "Open 'Sensitivity batch' list", (s,e)=> { ProgressStatusRequest("Accessing file dialog ...");  var fd = FileDialogs.SensitivityBatchFileSelectionDialog; if (fd.ShowDialog() == DialogResult.OK)  { try { Update(); var xx = RecurSerializable.DeserializeFromFile(fd.FileName) as BitmapManagedComparerSensitivityBatch[]; BitmapManagedComparerSensitivityBatch.Clear(); xx.Iterate(sbx => BitmapManagedComparerSensitivityBatch.Add(sbx)); this.ProgressStatusRequest("'Sensitivity batch' list loaded from '" + fd.FileName + "'."); } catch (Exception ex) { BitmapManagedComparerSensitivityBatch.Clear(); ExceptionRequest(this.GetType().Name + ".AddMenuItem_BitmapManagedComparerSensitivityBatch: Exception opening " + fd.FileName + ".", ex); } } }));
			// Save and Clear are enabled only while the batch list has at least one entry.
			tsmi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.DiskSave.ToBitmap(BaseControl.ToolStripMenuItemIconSize), "Save 'Sensitivity batch' list", (s,e)=> { ProgressStatusRequest("Accessing file dialog ..."); var fd =FileDialogs.SensitivityBatchFileSaveDialog; if (fd.ShowDialog()==DialogResult.OK) { try { Update(); RecurSerializable.SerializeToFile(fd.FileName, BitmapManagedComparerSensitivityBatch.Objects); this.ProgressStatusRequest("'Sensitivity batch' list saved to '"+fd.FileName+"'."); } catch (Exception ex) { ExceptionRequest(this.GetType().Name + ".AddMenuItem_BitmapManagedComparerSensitivityBatch: Exception opening " + fd.FileName + ".", ex); }	}}, false, BitmapManagedComparerSensitivityBatch.Length > 0));
			tsmi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.DeleteRed.ToBitmap(BaseControl.ToolStripMenuItemIconSize), "Clear 'Sensitivity batch' list", (s,e)=> BitmapManagedComparerSensitivityBatch_Clear(), false, BitmapManagedComparerSensitivityBatch.Length > 0));

			tsmi.DropDownItems.SeparatorRemoveAllOdds();

			// The submenu is disabled rather than hidden when it ended up with no entries.
			tsmi.Enabled = tsmi.DropDownItems.Count > 0;
			
			tsic.Insert(pos++, tsmi);

			return tsic.Count - StartCount;
		}
		#endregion

		#region Event

		/// <summary>
		/// Raised last in the chart context menu's opening handler, after this control has added
		/// its own items, so subscribers see the final item list.
		/// </summary>
		public event CancelEventHandler ContextMenuStrip_Opening;


		/// <summary>
		/// Adds the axis unit entries each time the chart context menu opens.
		/// </summary>
		void unc_Chart_ContextMenuStrip_Chart_Opening(object sender, CancelEventArgs e)
		{
			var tsic = (sender as ContextMenuStrip).Items;

			// When the "Copy chart" item is the first one in the menu, SeparatorAdd is called with
			// index 0.
			int ii = BaseControl.ToolStripItemIdxFromText("Copy chart", tsic);
			if (ii == 0) tsic.SeparatorAdd(ii);

			// The axis unit entries are inserted at the index returned for the first separator
			// from the top.
			ii = tsic.SeparatorIndexFromTop(1);
			AddMenuItem_AxisUnit(tsic, ii);	

			if(ContextMenuStrip_Opening != null) 
			   ContextMenuStrip_Opening(sender,e);
		}
	
				/// <summary>
				/// Uses UnitNumberGridWinCtrl's own CancelEventHandler delegate type rather than
				/// the System.ComponentModel one used for the chart event.
				/// </summary>
				public event UnitNumberGridWinCtrl.CancelEventHandler ContextMenuStrip_Table_Opening;
		#endregion
	}
}
