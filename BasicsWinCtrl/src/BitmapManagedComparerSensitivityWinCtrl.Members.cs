/*
 * Starts and cancels the background determination of the sensitivity, fills the table of data
 * blocks, builds the setting menus and handles UI events. Handlers call
 * InvalidateDetermineSensitivity_Worker when recalculation on change is on and no run is active;
 * UpdateDetermineSensitivity_Worker then reads all inputs on the calling thread and runs the loop
 * on a new thread. UpdateDetermineSensitivity_Worker_Active and
 * UpdateDetermineSensitivity_Worker_Cancel are shared between the UI and that thread. When the
 * thread ends, it clears the active flag and refreshes the button, plot and table through
 * InvokeSmart.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// The sensitivity comparer's worker start, table, button state, menus of its settings and
    /// event handlers.
    /// </summary>
    public partial class BitmapManagedComparerSensitivityWinCtrl
    {
        #region Worker

        /// <summary>
        /// Asks for a new determination; it runs when the synchronizer validates.
        /// </summary>
        private void InvalidateDetermineSensitivity_Worker()
        {
            // Does nothing while the synchronizer is null.
            es_DetermineSensitivity?.Invalidate();
        }

        /// <summary>
        /// Takes the current images, registration and settings and determines the sensitivity on
        /// a background thread (UpdateDetermineSensitivity_WorkerLoop); one run at a time.
        /// </summary>
        private void UpdateDetermineSensitivity_Worker(object sender, EventArgs e)
        {
            // A request that arrives during a run is dropped, not queued.
            if (UpdateDetermineSensitivity_Worker_Active) return;
            var reference = Reference;
            // The unregistered client is preferred, and the registered one is used when it is
            // missing.
            var client = ClientUnregistered ?? ClientRegistered;
            // Missing inputs only report a status; the active flag stays clear, so a later request
            // can start.
            if (reference.IsNullOrEmpty() || client.IsNullOrEmpty() || BitmapManagedComparerSensitivityDataGenerator == null || BitmapComparerMapping == null)
            {
                ProgressStatusRequest("Sensitivity: reference, client, data generator and comparison mapping are needed.");
                return;
            }
            IBitmapF referenceF = reference.BitmapF;
            var referenceRange = reference.ImageContext.ImageInfo.Range;
            IBitmapF clientF = client.BitmapF;
            var clientRange = client.ImageContext.ImageInfo.Range;
            PointF clientResolution = client.Resolution;
            BitmapRegionSelector frame = Reference_Frame;
            // Without a registration the loop gets a new CoordinateSystemF. Each input is read
            // into a local here and passed to the loop, so later assignments to these properties
            // do not change the run's arguments. The generator, mapping and bitmaps are still the
            // same objects the control holds.
            CoordinateSystemF coordinateSystem = CoordinateSystemRegistration != null ? CoordinateSystemRegistration.CloneSmart() : new CoordinateSystemF();
            int points = SensitivityParameterPoints;
            // Reversed bounds are put in order: a min of 3 and a max of 1 give the range 1 to 3.
            IRangeScalar dependencyRange = new RangeScalar(Math.Min(un_ParameterMin.Value, un_ParameterMax.Value), Math.Max(un_ParameterMin.Value, un_ParameterMax.Value));
            var generator = BitmapManagedComparerSensitivityDataGenerator;
            var mapping = BitmapComparerMapping;
            var interpolation = BitmapInterpolationMode;
            int samples = SensitivitySamplesPerParameter;
            var filter = BitmapConvolutionFilter;
            // Stored before the thread starts, so it records the range of the latest run.
            SensitivityDependencyRange_LastKnown = dependencyRange;

            // The flag is set before the thread starts, so a second call in between returns early.
            UpdateDetermineSensitivity_Worker_Active = true;
            UpdateDetermineSensitivity_Worker_Cancel = false;
            // The button now shows cancel.
            UpdateButtonAndToolTip();
            var worker = new Thread(() =>
            {
                try
                {
                    UpdateDetermineSensitivity_WorkerLoop(referenceF, referenceRange, clientF, clientRange, clientResolution, frame, coordinateSystem, points, dependencyRange, generator, mapping, interpolation, samples, filter);
                }
                catch (Exception exc)
                {
                    // Exceptions are reported, not rethrown, so the finally block still resets the
                    // state.
                    ExceptionRequest(GetType().Name + "." + nameof(UpdateDetermineSensitivity_Worker) + ": Exception determining sensitivity.", exc);
                }
                finally
                {
                    // Cleared on success, cancel or exception. The refresh is marshalled through
                    // InvokeSmart because this runs on the worker thread.
                    UpdateDetermineSensitivity_Worker_Active = false;
                    InvokeSmart((ss, ee) => { UpdateButtonAndToolTip(); UpdateDetermineSensitivity_Plot(); UpdateDetermineSensitivity_Table(); });
                }
            }) { IsBackground = true, Name = "Sensitivity" };
            worker.Start();
        }

        /// <summary>
        /// The determination button shows start or cancel, and its tool tip the settings.
        /// </summary>
        private void UpdateButtonAndToolTip()
        {
            // Calls before the button exists are ignored.
            if (bt_DetermineSensitivity == null) return;
            InvokeSmart((ss, ee) =>
            {
                // The icon and caption follow the active flag: cancel during a run, refresh
                // otherwise.
                bt_DetermineSensitivity.Image = (UpdateDetermineSensitivity_Worker_Active ? Resources.Icons.PreDef.Cancel : Resources.Icons.PreDef.Refresh).ToBitmap(ToolStripBarIconSize);
                bt_DetermineSensitivity.ToolTip_Caption =
                    (UpdateDetermineSensitivity_Worker_Active ? "Cancel sensitivity determination." : "Determine sensitivity values now.")
                    + "\nPoints: " + SensitivityParameterPoints + ", samples per point: " + SensitivitySamplesPerParameter
                    + "\nValue: " + SensitivityValueType + " (" + SensitivityValueMode + "), dependency: " + SensitivityDependencyType
                    + (InvalidateDetermineSensitivity_Worker_OnChange ? "\nRecalculated on every change." : "\nRecalculated on request only.");
            });
        }

        /// <summary>
        /// The value field of the sensitivity parameter from the data generator.
        /// </summary>
        private void UpdateParameterValueFromSaved()
        {
            var g = BitmapManagedComparerSensitivityDataGenerator;
            // Nothing happens without a generator or value field.
            if (g == null || un_SensitivityParameterValue == null) return;
            UpdateSensitivityParameterValueFromBitmapManagedComparerSensitivityDataGenerator();
            // The axis-unit field mirrors the value field.
            if (aun_SensitivityParameterValue != null)
                aun_SensitivityParameterValue.Value = un_SensitivityParameterValue.Value;
        }

        private void UpdateAxisUnitMode()
        {
            // Fields that do not exist yet are skipped.
            foreach (var aun in new[] { aun_ParameterMin, aun_ParameterMax, aun_SensitivityParameterValue })
                if (aun != null) aun.AxisUnitMode = AxisUnitMode_;
        }

        #endregion

        #region Table

        /// <summary>
        /// One row per data block: its name, number of points and dependency range.
        /// </summary>
        private void UpdateDetermineSensitivity_Table()
        {
            // Reentrancy guard: a call made while the table is being filled returns at once.
            if (ung_Table == null || UpdateDetermineSensitivity_Table_Active) return;
            UpdateDetermineSensitivity_Table_Active = true;
            try
            {
                // A null block array gives an empty table.
                var sdb_arr = BitmapManagedComparerSensitivityDataBlock ?? new BitmapManagedComparerSensitivityDataBlock[0];
                ung_Table.DataSource_Clear();
                ung_Table.ColumnWithText = true;
                ung_Table.ColumnWithTextHeader = "data set";
                // One unit serves min and max, chosen from the dependency type with the generator
                // and mapping; the points column has no unit.
                var unit = UnitSystem[SensitivityDependencyType.ToUnitId(BitmapManagedComparerSensitivityDataGenerator, BitmapComparerMapping)];
                double[] n = new double[sdb_arr.Length], min = new double[sdb_arr.Length], max = new double[sdb_arr.Length];
                for (int i = 0; i < sdb_arr.Length; i++)
                {
                    var dep = (sdb_arr[i].SensitivityData ?? new BitmapManagedComparerSensitivityData[0]).Convert(sdx => sdx.SensitivityDependencyValue);
                    n[i] = dep.Length;
                    // A block without points shows NaN for min and max.
                    min[i] = dep.Length > 0 ? dep.Min() : double.NaN;
                    max[i] = dep.Length > 0 ? dep.Max() : double.NaN;
                }
                ung_Table.DataSource_Set(new[] { "points", "min", "max" }, new IUnit[] { UnitSystem[UnitId.NoneSiOnly], unit, unit }, new[] { n, min, max });
                // Row names are set after the data source, which clears the grid first.
                UpdateDetermineSensitivity_Table_ColumnWithText(sdb_arr);
            }
            catch (Exception exc)
            {
                ExceptionRequest(GetType().Name + "." + nameof(UpdateDetermineSensitivity_Table) + ": Exception updating table.", exc);
            }
            finally
            {
                // Cleared in finally, so an exception does not block later updates.
                UpdateDetermineSensitivity_Table_Active = false;
            }
        }

        private void UpdateDetermineSensitivity_Table_ColumnWithText(BitmapManagedComparerSensitivityDataBlock[] sdb_arr)
        {
            if (ung_Table == null || sdb_arr == null) return;
            for (int i = 0; i < sdb_arr.Length; i++)
                ung_Table.ColumnWithText_set(i, sdb_arr[i].DisplayName);
            // Forces a repaint with the new row names.
            ung_Table.DataGridView.Invalidate();
        }

        #endregion

        #region Menus of the settings

        private int AddMenuItem_AxisUnit(ToolStripItemCollection tsic, int pos)
        {
            int N = tsic.Count;
            // pos is clamped to 0..N, so out-of-range positions insert at either end.
            pos = Math.Max(0, Math.Min(N, pos));
            foreach (AxisUnitModes aumx in Enum.GetValues(typeof(AxisUnitModes)))
            {
                var mode = aumx;
                // Each item assigns its mode when clicked, and only the current mode is checked.
                tsic.Insert(pos++, ToolStripMenuItemNew(mode.ToIcon().ToBitmap(ToolStripMenuItemIconSize), mode.DisplayName().CapitalizeFirst(), (ss, ee) => AxisUnitMode = mode, AxisUnitMode == mode, true, null));
            }
            // Returns the number of items inserted, one per enum value.
            return tsic.Count - N;
        }

        /// <summary>
        /// One checked item per value; picking one assigns it.
        /// </summary>
        private int AddMenuItem_Values<T>(ToolStripItemCollection tsic, int pos, string Text, T[] Values, T Current, Action<T> Assign)
        {
            int N = tsic.Count;
            pos = Math.Max(0, Math.Min(N, pos));
            // One parent item holds all choices as a drop-down, so the count returned is 1.
            var tsmi = ToolStripMenuItemNew(Text);
            foreach (var vx in Values)
            {
                var v = vx;
                // The item text is ToString of the value. Equals compares with the current value,
                // so only the matching choice is checked.
                tsmi.DropDownItems.Add(ToolStripMenuItemNew(v.ToString(), (ss, ee) => Assign(v), Equals(v, Current), true, null));
            }
            tsic.Insert(pos, tsmi);
            return tsic.Count - N;
        }

        /// <summary>
        /// Works only when T is an enum type; the cast gives the values in declaration order.
        /// </summary>
        private static T[] EnumValues<T>() => (T[])Enum.GetValues(typeof(T));

        private int AddMenuItem_SensitivityValueType(ToolStripItemCollection tsic, int pos) =>
            AddMenuItem_Values(tsic, pos, "Sensitivity value", EnumValues<BitmapManagedComparerSensitivityData.SensitivityValueTypes>(), SensitivityValueType, vx => SensitivityValueType = vx);

        private int AddMenuItem_SensitivityDependencyType(ToolStripItemCollection tsic, int pos) =>
            AddMenuItem_Values(tsic, pos, "Sensitivity dependency", EnumValues<BitmapManagedComparerSensitivityData.SensitivityDependencyTypes>(), SensitivityDependencyType, vx => SensitivityDependencyType = vx);

        private int AddMenuItem_SensitivityValueMode(ToolStripItemCollection tsic, int pos) =>
            AddMenuItem_Values(tsic, pos, "Sensitivity value mode", EnumValues<BitmapManagedComparerSensitivityData.SensitivityValueModes>(), SensitivityValueMode, vx => SensitivityValueMode = vx);

        /// <summary>
        /// The choices come from an enum of the auto-search control.
        /// </summary>
        private int AddMenuItem_SensitivityCompoundingMode(ToolStripItemCollection tsic, int pos) =>
            AddMenuItem_Values(tsic, pos, "Compounding of samples", EnumValues<BitmapManagedComparerAutoSearchWinCtrl.AutoSearchTargetModes>(), SensitivityCompoundingMode, vx => SensitivityCompoundingMode = vx);

        /// <summary>
        /// The choices are the predefined array, not an enum.
        /// </summary>
        private int AddMenuItem_SensitivitySamplesPerParameter(ToolStripItemCollection tsic, int pos) =>
            AddMenuItem_Values(tsic, pos, "Samples per parameter", SensitivitySamplesPerParameter_PreDef, SensitivitySamplesPerParameter, vx => SensitivitySamplesPerParameter = vx);

        private int AddMenuItem_ReferenceBitmapProjectionMode(ToolStripItemCollection tsic, int pos) =>
            AddMenuItem_Values(tsic, pos, "Projected bitmap", EnumValues<BitmapManagedComparerSensitivityData.ReferenceBitmapProjectionModes>(), ReferenceBitmapProjectionMode, vx => ReferenceBitmapProjectionMode = vx);

        private int AddMenuItem_BitmapInterpolationMode(ToolStripItemCollection tsic, int pos) =>
            AddMenuItem_Values(tsic, pos, "Interpolation", BitmapInterpolationModeAvailable, BitmapInterpolationMode, vx => BitmapInterpolationMode = vx);

        private int AddMenuItem_ColorChartingMode(ToolStripItemCollection tsic, int pos) =>
            AddMenuItem_Values(tsic, pos, "Colour charting", EnumValues<ColorChartingModes>(), ColorChartingMode, vx => ColorChartingMode = vx);

        /// <summary>
        /// The data generators to pick from, and their parameter panel when asked for.
        /// </summary>
        private int AddMenuItem_BitmapManagedComparerSensitivityDataGenerator(ToolStripItemCollection tsic, int pos, bool WithParameterPanel)
        {
            int N = tsic.Count;
            pos = Math.Max(0, Math.Min(N, pos));
            foreach (var gx in BitmapManagedComparerSensitivityDataGeneratorAvailable)
            {
                var g = gx;
                // Items are named after the generator's Name and checked when the generator equals
                // the current one under ==.
                tsic.Insert(pos++, ToolStripMenuItemNew(g.GetType().DisplayIcon().ToBitmap(ToolStripMenuItemIconSize), g.Name, (ss, ee) => BitmapManagedComparerSensitivityDataGenerator = g, BitmapManagedComparerSensitivityDataGenerator == g, true, null));
            }
            // The extra item toggles the panel and is checked while it is shown.
            if (WithParameterPanel)
                tsic.Insert(pos++, ToolStripMenuItemNew("Show generator parameters", (ss, ee) => ShowSensitivityDataGeneratorParameters = !ShowSensitivityDataGeneratorParameters, ShowSensitivityDataGeneratorParameters, true, null));
            return tsic.Count - N;
        }

        #endregion

        #region Event handlers

        private void XXX_ValueEntered(object sender, EventArgs e)
        {
            // The value field and its axis-unit twin are kept equal: the field that was entered is
            // copied into the other one.
            if (sender == aun_SensitivityParameterValue || sender == un_SensitivityParameterValue)
            {
                if (sender == aun_SensitivityParameterValue) un_SensitivityParameterValue.Value = aun_SensitivityParameterValue.Value;
                else if (aun_SensitivityParameterValue != null) aun_SensitivityParameterValue.Value = un_SensitivityParameterValue.Value;
            }
            else
            {
                // The min and max fields are paired the same way.
                if (sender == aun_ParameterMin) un_ParameterMin.Value = aun_ParameterMin.Value;
                else if (sender == aun_ParameterMax) un_ParameterMax.Value = aun_ParameterMax.Value;
                else if (sender == un_ParameterMin) aun_ParameterMin.Value = un_ParameterMin.Value;
                else if (sender == un_ParameterMax) aun_ParameterMax.Value = un_ParameterMax.Value;
            }
            UpdateButtonAndToolTip();
            // Without recalculation on change, or during a run, edits only update the tool tip.
            if (InvalidateDetermineSensitivity_Worker_OnChange && !UpdateDetermineSensitivity_Worker_Active)
                InvalidateDetermineSensitivity_Worker();
        }

        private void XXX_AxisUnitModeChanged(object sender, EventArgs e)
        {
            // Senders that are not IAxisUnitMode are ignored.
            if (sender is IAxisUnitMode aum) AxisUnitMode = aum.AxisUnitMode;
        }

        private void BitmapManagedComparerSensitivityDataGenerator_DataModified(object sender, EventArgs e)
        {
            // The shown value is refreshed from the generator first, so the run uses the
            // generator's value.
            UpdateParameterValueFromSaved();
            if (InvalidateDetermineSensitivity_Worker_OnChange && !UpdateDetermineSensitivity_Worker_Active)
                InvalidateDetermineSensitivity_Worker();
        }

        private void BitmapManagedComparerSensitivityWinCtrl_Reference_Frame_FrameChanged(object sender, EventArgs e)
        {
            if (InvalidateDetermineSensitivity_Worker_OnChange && !UpdateDetermineSensitivity_Worker_Active)
                InvalidateDetermineSensitivity_Worker();
        }

        private void this_ReferenceAndClientRegisteredChanged(object sender, EventArgs e)
        {
            // The parameter bar is rebuilt before a new run is requested.
            Update_ParameterBar();
            if (InvalidateDetermineSensitivity_Worker_OnChange && !UpdateDetermineSensitivity_Worker_Active)
                InvalidateDetermineSensitivity_Worker();
        }

        private void ung_Table_HeaderToolTipTextChanged(object sender, EventArgs e)
        {
            // The header tool tip is always replaced by this fixed text.
            ung_Table.ToolTip_Caption = "Sensitivity data sets: number of points and range of the dependency.";
        }

        private void ung_Table_FlagChanged(object sender, EventArgs e)
        {
            UpdateDetermineSensitivity_Plot();
        }

        private void bt_DetermineSensitivity_Click(object sender, EventArgs e)
        {
            // During a run the click only sets the cancel flag; the thread itself is not stopped
            // here.
            if (UpdateDetermineSensitivity_Worker_Active)
                UpdateDetermineSensitivity_Worker_Cancel = true;
            else
            {
                // Pause is cleared so that the requested run can proceed.
                Pause = false;
                InvalidateDetermineSensitivity_Worker();
            }
            UpdateButtonAndToolTip();
        }

        private void bt_ChartOptions_Click(object sender, EventArgs e)
        {
            // The menu opens at the mouse position moved by ContextMenuStripOffset.
            bt_ChartOptions.ContextMenuStrip.Show(Control.MousePosition.Add(ContextMenuStripOffset));
        }

        private void bt_SensitivityDataGenerator_Click(object sender, EventArgs e)
        {
            bt_SensitivityDataGenerator.ContextMenuStrip.Show(Control.MousePosition.Add(ContextMenuStripOffset));
        }

        private void un_SensitivityParameterPoints_ValueEntered(object sender, EventArgs e)
        {
            // Math.Round rounds halves to the even number, so 7.6 gives 8 and 2.5 gives 2.
            SensitivityParameterPoints = (int)Math.Round(un_SensitivityParameterPoints.Value);
        }

        #endregion
    }
}
