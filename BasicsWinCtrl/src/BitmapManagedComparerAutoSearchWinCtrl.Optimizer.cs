/*
 * Part of a WinForms control that runs an optimizer-driven search over shift and rotation and
 * charts the results. Its context menus are rebuilt from current state each time they open, and
 * button clicks either toggle AutoSearch or pop those menus up at the mouse. Change handlers for
 * reference and client images, units, colors and the comparer mapping stop a running search and
 * redraw the chart when they need to. SearchData and SearchDataBlock hold one iteration's result
 * and a whole run, with versioned key-based serialization. The nested AutoSearchMaxWinCtrl edits
 * the maximum x and y shift and the maximum rotation angle.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime;
using System.Windows.Forms;
using Basics;
using Numerics;
using PreDef = Resources.Icons.PreDef;

namespace BasicsWinCtrl
{
    public partial class BitmapManagedComparerAutoSearchWinCtrl : BitmapManagedComparerBaseWinCtrl, IBitmapManagedComparer, IBitmapComparerMappingRef, IRecurSerializable, IPausable, IAxisUnitMode
    {
        /// <summary>
        /// Builds the start/stop menu on every opening. When the search is stopped, extra start
        /// variants can appear: ignoring initial-position verification, and either keeping or
        /// discarding the previous run's data. Which of those two appears depends on
        /// AutoSearchKeepDataAlways, so at most one of them shows. Each variant's handler sets its
        /// flag before flipping AutoSearch, so the flag is already in place when the search state
        /// changes.
        /// </summary>
        private void bt_AutoSearch_ContextMenuStrip_Opening(Object sender, CancelEventArgs e)
        {
            // Relies on the sender being the ContextMenuStrip that is opening, since its Items
            // collection is filled directly.
            ToolStripItemCollection Content = (sender as ContextMenuStrip).Items;
            // Clearing first keeps items from an earlier opening from piling up, because the menu
            // is rebuilt from scratch on each opening.
            Content.Clear();

            // The toggle item's icon and label follow AutoSearch: a start label while stopped,
            // with "keep data" appended only when AutoSearchKeepData is set, and "Stop search"
            // while running.
            Content.Add(ToolStripMenuItemNew(
                (!AutoSearch ? PreDef.SearchRunning : PreDef.SearchStop).ToBitmap(BaseControl.ComboBoxItemIconSize), 
                !AutoSearch ? "Start search, " + (AutoSearchKeepData ? "keep data" : String.Empty) : "Stop search", (ss, ee) => AutoSearch = !AutoSearch));
            // Offered only while stopped and with at least one initial position stored; the count
            // is shown in the label, for example "(3)".
            if (!AutoSearch && AutoSearchInitialPositionSet.Count > 0) Content.Add(ToolStripMenuItemNew(
                DrawingFormsExtensions.Overlay(PreDef.ThisRed.ToBitmap(ToolStripBarIconSize).TransformHue(Color.Red, Color.Blue).MakeTransparent(0.75f), PreDef.DeleteRed.ToBitmap(ToolStripBarIconSize), 0.7f, ContentAlignment.BottomLeft),
                "Start search, ignore initial position verification (" + AutoSearchInitialPositionSet.Count + ")", (ss, ee) => { AutoSearchInitialPositionSetIgnore = true; AutoSearch = !AutoSearch; }));
            // Shown when data would otherwise be discarded; the label reads like "12/40
            // iterations", using succeeded iterations over NumberOfIterations (the last entry's
            // CounterIndex).
            if (!AutoSearch && !AutoSearchKeepDataAlways && SearchDataBlock_.IsNotNullOrEmpty()) Content.Add(ToolStripMenuItemNew(
                DrawingFormsExtensions.Overlay(PreDef.DataBase.ToBitmap(BaseControl.ComboBoxItemIconSize), PreDef.SearchRunning.ToBitmap(BaseControl.ComboBoxItemIconSize), 0.5f, ContentAlignment.BottomLeft),
                "Start search, keep data of " + SearchDataBlock_.NumberOfSucceededIterations + "/" + SearchDataBlock_.NumberOfIterations + " iterations", (ss, ee) => { AutoSearchKeepData = true; AutoSearch = !AutoSearch; }));
            // Mirror case of the item above: with keep-always on, this item offers a single start
            // that drops the stored data by setting AutoSearchKeepDataAlwaysVoid.
            if (!AutoSearch && AutoSearchKeepDataAlways && SearchDataBlock_.IsNotNullOrEmpty()) Content.Add(ToolStripMenuItemNew(
                DrawingFormsExtensions.Overlay(PreDef.DataBase.ToBitmap(BaseControl.ComboBoxItemIconSize).Overlay(PreDef.DeleteRed.ToBitmap(BaseControl.ComboBoxItemIconSize), 0.55f, ContentAlignment.TopCenter), PreDef.SearchRunning.ToBitmap(BaseControl.ComboBoxItemIconSize), 0.5f, ContentAlignment.BottomLeft),
                "Start search, without keeping data of " + SearchDataBlock_.NumberOfSucceededIterations + "/" + SearchDataBlock_.NumberOfIterations + " iterations", (ss, ee) => { AutoSearchKeepDataAlwaysVoid = true; AutoSearch = !AutoSearch; }));

            Content.SeparatorAdd();
            // Passing Content.Count as the index appends the keep-always toggle after the
            // separator.
            AddMenuItem_AutoSearchKeepDataAlways(Content, Content.Count);
        }
        /// <summary>
        /// Rebuilds the chart menu: function and argument choices, chart options, then redraw and
        /// clear actions, with separators between groups.
        /// </summary>
        private void bt_ChartOptions_ContextMenuStrip_Opening(Object sender, CancelEventArgs e)
        {
            ToolStripItemCollection Content = (sender as ContextMenuStrip).Items;
            Content.Clear();
            AddMenuItem_ChartFunction(Content, Content.Count);
            AddMenuItem_ChartArgument(Content, Content.Count);
            Content.SeparatorAdd();
            AddMenuItem_ChartOptions(Content, Content.Count, true);
            Content.SeparatorAdd();

            // Redraws from whatever data is currently stored and reports it in the status line.
            Content.Add(ToolStripMenuItemNew(PreDef.Paint.ToBitmap(ToolStripMenuItemIconSize), "Redraw chart", (ss, ee) => 
                { UpdateAutoSearch_Plot(); ProgressStatusRequest("Optimization chart redrawn."); }));

            // The block is read once, when the menu opens, to decide the clear item's last
            // argument; the handler itself then nulls the live field and redraws an empty chart.
            SearchDataBlock Block = SearchDataBlock_;
            // The last argument is true only when a block exists and its SearchData array has at
            // least one entry.
            Content.Add(ToolStripMenuItemNew(DrawingFormsExtensions.Overlay((PreDef.Paint.ToBitmap(ToolStripMenuItemIconSize).TransformSaturation(0) as Bitmap).MakeTransparent(0.5f),
                PreDef.DeleteRed.ToBitmap(ToolStripMenuItemIconSize), 0.7f, ContentAlignment.BottomLeft), "Clear chart data", (ss, ee) =>
                { SearchDataBlock_ = null; UpdateAutoSearch_Plot(); ProgressStatusRequest("Chart data reset."); }, false, Block != null && Block.SearchData.LengthSafe() > 0));
        }
        /// <summary>
        /// Rebuilds the optimizer menu in fixed groups: target value, parameter and mode; optimizer
        /// choice; maximum shift and angle; rotation pole and initial positions; then general
        /// options and defaults.
        /// </summary>
        private void bt_OptimizerOptions_ContextMenuStrip_Opening(Object sender, CancelEventArgs e)
        {
            ToolStripItemCollection Content = (sender as ContextMenuStrip).Items;
            Content.Clear();

            AddMenuItem_AutoSearchTargetValue(Content, Content.Count);
            AddMenuItem_AutoSearchParameter(Content, Content.Count);
            AddMenuItem_AutoSearchTargetMode(Content, Content.Count);

            Content.SeparatorAdd();
            AddMenuItem_Optimizer(Content, Content.Count);

            Content.SeparatorAdd();
            AddMenuItem_AutoSearchShiftAngleMax(Content, Content.Count, true);

            Content.SeparatorAdd();
            AddMenuItem_AutoSearchRotationPoleMode(Content, Content.Count, false);
            AddMenuItem_AutoSearchInitialPositions(Content, Content.Count, false);

            Content.SeparatorAdd();
            AddMenuItem_OptimizerOptions(Content, Content.Count, false);
            AddMenuItem_Default(Content, Content.Count);
        }
        /// <summary>
        /// Single-entry menu choosing how the iteration counter is displayed.
        /// </summary>
        private void un_StatIterations_ContextMenuStrip_Opening(Object sender, CancelEventArgs e)
        {
            ToolStripItemCollection Content = (sender as ContextMenuStrip).Items;
            Content.Clear();
            AddMenuItem_StatIterationNumberDisplayMode(Content, Content.Count);
        }
        /// <summary>
        /// Unlike the other handlers, this one does not clear the collection; it adds a separator
        /// and two channel items after the items the menu already holds.
        /// </summary>
        private void ColorChannelSelectorWinCtrl_ContextMenuStrip_Opening(Object sender, CancelEventArgs e)
        {
            ToolStripItemCollection Content = (sender as ContextMenuStrip).Items;
            Content.SeparatorAdd();
            this.ColorChannelSelectorWinCtrl.AddMenuItem_InvertSelectRGB(Content, Content.Count);
            this.ColorChannelSelectorWinCtrl.AddMenuItem_SingleColorChannelOnly(Content, Content.Count);
        }

        /// <summary>
        /// Public static default shared by all instances of the control; changing it affects every
        /// control that reads it afterwards.
        /// </summary>
        public static IterationNumberDisplayModes IterationNumberDisplayModeDefault = IterationNumberDisplayModes.Succeeded;

        /// <summary>
        /// Each click toggles the search; the AutoSearch setter handles starting or stopping.
        /// </summary>
        private void bt_AutoSearch_Click(Object sender, EventArgs e) { AutoSearch = !AutoSearch; }
        /// <summary>
        /// Opens the chart menu at the mouse position shifted by ContextMenuStripOffset instead of
        /// below the button.
        /// </summary>
        private void bt_ChartOptions_Click(Object sender, EventArgs e) { bt_ChartOptions.ContextMenuStrip.Show(MousePosition.Add(ContextMenuStripOffset)); }
        private void bt_OptimizerOptions_Click(Object sender, EventArgs e) { bt_OptimizerOptions.ContextMenuStrip.Show(MousePosition.Add(ContextMenuStripOffset)); }

        /// <summary>
        /// Reacts only to real changes. The cached Reference_ and ClientUnregistered_ are compared
        /// with the current ones by ImageInfo.Id, and the cached reference frame rectangle with the
        /// current one. A null on either side counts as a change.
        /// </summary>
        private void this_ReferenceAndClientRegisteredChanged(Object sender, EventArgs e)
        {
            // Because && binds tighter than ||, this reads as: not (both references match by Id
            // and both clients match by Id), or (a frame exists and its rectangle differs from the
            // cached one). Example: same images with a moved frame gives false || true, which is
            // true.
            Boolean InvokeUpdateAutoSearchPlot = !(Reference_ != null && Reference != null && Reference_.ImageContext.ImageInfo.Id == Reference.ImageContext.ImageInfo.Id 
                && ClientUnregistered_ != null && ClientUnregistered != null && ClientUnregistered_.ImageContext.ImageInfo.Id == ClientUnregistered.ImageContext.ImageInfo.Id) 
                || Reference_Frame != null && Reference_Frame_Frame != Reference_Frame.Frame;
            // With identical images and an unchanged frame the handler returns here, so the search
            // keeps running and the chart is not redrawn.
            if (!InvokeUpdateAutoSearchPlot) return;
            Reference_ = Reference;
            ClientUnregistered_ = ClientUnregistered;
            // Empty is cached when there is no frame; the frame comparison above only runs when
            // Reference_Frame is non-null.
            Reference_Frame_Frame = Reference_Frame != null ? Reference_Frame.Frame : RectangleF.Empty;

            // Any change of image or frame stops the search, because results from the old pair no
            // longer apply.
            AutoSearch = false;
            // A redraw is skipped if one is already in progress or the control is not loaded yet.
            if (!UpdateAutoSearch_Plot_Active && Loaded) InvokeSmart(UpdateAutoSearch_Plot);
        }
        /// <summary>
        /// Redraws for the new units only while the search worker is not running.
        /// </summary>
        private void this_UnitsWatchedChanged(Object sender, EventArgs e) { if (!UpdateAutoSearch_Worker_Active) UpdateAutoSearch_Plot(); }
        /// <summary>
        /// A color change redraws only when there is data to draw and the worker is idle.
        /// </summary>
        private void this_ColorsChanged(Object sender, EventArgs e) { if (!UpdateAutoSearch_Worker_Active && SearchDataBlock_ != null && SearchDataBlock_.SearchData.LengthSafe() > 0) UpdateAutoSearch_Plot(); }
        /// <summary>
        /// Ignored before load and while paused; otherwise a mapping change stops the search and
        /// refreshes the button.
        /// </summary>
        private void this_BitmapComparerMappingChanged(Object sender, EventArgs e) { if (!Loaded || Pause) return; AutoSearch = false; UpdateButton(); }

        /// <summary>
        /// Preset values offered in the menus: angles in degrees, shifts, counts of chart values,
        /// and failed-iteration limits whose largest choice is Int32.MaxValue.
        /// </summary>
        private static Single[] AutoSearchAngleMax_PreDef = new Single[] { 0.5f, 1, 2, 3, 4, 5, 10, 15, 20, 25, 45, 60 };
        private static Int32[] AutoSearchShiftMax_PreDef = new Int32[] { 2, 3, 5, 10, 15, 20, 30, 50, 100, 200, 300, 500 };
        private static Int32[] ChartMaxNumberOfShownValues_PreDef = new Int32[] { 0, 11, 21, 31, 51, 101, 201, 301, 401, 501, 751, 1001 };
        private static Int32 ChartMaxNumberOfShownValuesDefault = 31;
        private static Int32[] StopOptimizerFailedIterationMax_PreDef = new Int32[] { 500, 1000, 2000, 5000, 10000, 20000, 50000, 100000, 200000, Int32.MaxValue };
        private static Int32 StopOptimizerFailedIterationMax_Default = 20000;
        /// <summary>
        /// Initial value of ObjectiveFctValueUsed on every new SearchData.
        /// </summary>
        private static Double ObjectiveFctValueUsedDefault = 1.7976931348623156e+306;
        private static readonly Boolean ShowRotationPoleWhenOptimizingDefault = true;
        private static readonly Boolean ShowAutoSearchMaxDefault = false;
        private static readonly Boolean ShowAutoSearchStatisticsDefault = false;
        private static readonly Boolean AssignFiducialZeroReferenceWhenOptimizerStartsDefault = false;

        /// <summary>
        /// Result of one search iteration: shift in pixels, rotation angle, coordinate system,
        /// comparer data, iteration counters, time stamp and error. ClassVersion is written with
        /// the data; CounterIndex was added at version 1 and Error at version 2, so reading older
        /// data fills them with -1 and NaN.
        /// </summary>
        public class SearchData : ICloneable, IRecurSerializable
        {
            private static Int32 ClassVersion = 2;

            public PointF ShiftPix;
            public Single AngleDeg;
            public CoordinateSystemF CoordinateSystem;
            public BitmapComparerData BitmapComparerData;
            public Int32 Iteration = 0;
            public Int32 CounterIndex = 0;
            public Double ObjectiveFctValueUsed = ObjectiveFctValueUsedDefault;
            public Boolean ObjectiveFctValueReduced = false;
            public DateTime DateTime = DateTime.Now;
            public Double Error = Double.NaN;

            public SearchData() { }
            /// <summary>
            /// Copy constructor: the coordinate system and comparer data go through CloneSmart,
            /// while value-typed members are assigned directly.
            /// </summary>
            public SearchData(SearchData From)
            {
                this.CoordinateSystem = From.CoordinateSystem.CloneSmart<CoordinateSystemF>(); this.BitmapComparerData = From.BitmapComparerData.CloneSmart<BitmapComparerData>();
                ShiftPix = From.ShiftPix; AngleDeg = From.AngleDeg; Iteration = From.Iteration; CounterIndex = From.CounterIndex; DateTime = From.DateTime; Error = From.Error;
            }

            /// <summary>
            /// Keys are the prefix, an underscore and a fixed number, so prefix "P" gives "P_0" for
            /// the version and "P_10" to "P_17" for the members. These numbers must stay in step
            /// with SetObjectData.
            /// </summary>
            public virtual void GetObjectData(String prefix, ISerializationInfo info, IStreamingContext context)
            {
                prefix += "_"; info.AddValue(prefix + (0).ToString(), ClassVersion);
                info.AddValue(prefix + (10).ToString(), CoordinateSystem);
                info.AddValue(prefix + (11).ToString(), BitmapComparerData);
                info.AddPointF(prefix + (12).ToString(), ShiftPix);
                info.AddValue(prefix + (13).ToString(), AngleDeg);
                info.AddValue(prefix + (14).ToString(), Iteration);
                // The time is stored as ticks only, so the DateTimeKind is not written.
                info.AddValue(prefix + (15).ToString(), DateTime.Ticks);
                info.AddValue(prefix + (16).ToString(), CounterIndex);
                info.AddValue(prefix + (17).ToString(), Error);
            }
            /// <summary>
            /// Reads with the same keys. The local ClassVersion hides the static one, so the checks
            /// below test the stored version. Example: data written at version 1 has "_16" but no
            /// "_17", so CounterIndex is read and Error becomes NaN.
            /// </summary>
            public virtual void SetObjectData(String prefix, ISerializationInfo info, IStreamingContext context)
            {
                prefix += "_";
                Int32 ClassVersion = info.GetInt32(prefix + (0).ToString());
                CoordinateSystem = info.GetValue<CoordinateSystemF>(prefix + (10).ToString());
                BitmapComparerData = info.GetValue<BitmapComparerData>(prefix + (11).ToString());
                ShiftPix = info.GetPointF(prefix + (12).ToString());
                AngleDeg = info.GetSingle(prefix + (13).ToString());
                Iteration = info.GetInt32(prefix + (14).ToString());
                // new DateTime(ticks) yields Kind Unspecified whatever kind was saved.
                DateTime = new DateTime(info.GetInt64(prefix + (15).ToString()));
                CounterIndex = ClassVersion < 1 ? -1 : info.GetInt32(prefix + (16).ToString());
                Error = ClassVersion < 2 ? Double.NaN : info.GetDouble(prefix + (17).ToString());
            }

            /// <summary>
            /// Clone goes through the copy constructor.
            /// </summary>
            public virtual Object Clone() { return new SearchData(this); }
            public override String ToString() { return GetType().Name + ".ObjectiveFctValueUsed=" + ObjectiveFctValueUsed + ".Iteration=" + Iteration + ".DateTime=" + DateTime.ToLongTimeString() + ".AngleDeg=" + AngleDeg + ".ShiftPix=" + ShiftPix; }
        }
        /// <summary>
        /// One recorded search run: the SearchData entries, a separate SearchData0 record, the
        /// target mode, value, parameter and colors it ran with, and the succeeded count. The enum
        /// fields start at -1 cast to the enum, and NumberOfSucceededIterations starts at -1.
        /// </summary>
        public class SearchDataBlock : ICloneable, IRecurSerializable
        {
            private static Int32 ClassVersion = 2;

            public SearchData SearchData0 = null;
            public SearchData[] SearchData = new SearchData[0];
            public AutoSearchTargetModes AutoSearchTargetMode = (AutoSearchTargetModes)(-1);
            public AutoSearchTargetValues AutoSearchTargetValue = (AutoSearchTargetValues)(-1);
            public AutoSearchParameters AutoSearchParameter = (AutoSearchParameters)(-1);
            public ColorsRGB Colors = ColorsRGB.xxx;
            public Int32 NumberOfSucceededIterations = -1;

            public SearchDataBlock() { }
            /// <summary>
            /// Copies SearchData0 with CloneSmart and the array with CloneArray; enums, colors and
            /// the count are assigned.
            /// </summary>
            public SearchDataBlock(SearchDataBlock From) 
            {
                SearchData0 = From.SearchData0.CloneSmart(); SearchData = From.SearchData.CloneArray();
                AutoSearchTargetMode = From.AutoSearchTargetMode; AutoSearchTargetValue = From.AutoSearchTargetValue; AutoSearchParameter = From.AutoSearchParameter; Colors = From.Colors;
                NumberOfSucceededIterations = From.NumberOfSucceededIterations;
            }

            /// <summary>
            /// SearchData0 is stored under the array's key with an "a" suffix, for example "P_10a"
            /// next to "P_10".
            /// </summary>
            public virtual void GetObjectData(String prefix, ISerializationInfo info, IStreamingContext context)
            {
                prefix += "_";
                info.AddValue(prefix + (0).ToString(), ClassVersion);
                info.AddValue(prefix + (10).ToString(), SearchData);
                info.AddValue(prefix + (10).ToString() + "a", SearchData0);
                info.AddValue(prefix + (11).ToString(), (Int32)AutoSearchTargetMode);
                info.AddValue(prefix + (12).ToString(), (Int32)AutoSearchTargetValue);
                info.AddValue(prefix + (13).ToString(), (Int32)AutoSearchParameter);
                info.AddValue(prefix + (14).ToString(), (Int32)Colors);
                info.AddValue(prefix + (15).ToString(), NumberOfSucceededIterations);
            }
            public virtual void SetObjectData(String prefix, ISerializationInfo info, IStreamingContext context)
            {
                prefix += "_";
                Int32 ClassVersion = info.GetInt32(prefix + (0).ToString());
                SearchData = info.GetValue<SearchData[]>(prefix + (10).ToString());
                // Data from before version 1 has no SearchData0 key, so the first array entry is
                // used (the same object, not a copy), or null when the array is empty.
                SearchData0 = ClassVersion < 1 ? (SearchData.LengthSafe() == 0 ? null : SearchData[0]) : info.GetValue<SearchData>(prefix + (10).ToString() + "a");
                AutoSearchTargetMode = (AutoSearchTargetModes)info.GetInt32(prefix + (11).ToString());
                AutoSearchTargetValue = (AutoSearchTargetValues)info.GetInt32(prefix + (12).ToString());
                AutoSearchParameter = (AutoSearchParameters)info.GetInt32(prefix + (13).ToString());
                Colors = (ColorsRGB)info.GetInt32(prefix + (14).ToString());
                // Version 0 and 1 data has no succeeded count, so it reads back as -1.
                NumberOfSucceededIterations = ClassVersion < 2 ? -1 : info.GetInt32(prefix + (15).ToString());
            }

            public virtual Object Clone() { return new SearchDataBlock(this); }

            /// <summary>
            /// The last entry's CounterIndex, not the array length: entries with CounterIndex 3, 7
            /// and 12 give 12 although only three are stored. It is 0 for an empty or null array
            /// and -1 when the last entry came from version 0 data.
            /// </summary>
            public Int32 NumberOfIterations { get { return SearchData.LengthSafe() > 0 ? SearchData.Last().CounterIndex : 0; } }

            /// <summary>
            /// Taken from the first entry only; null when there are no entries or that entry has no
            /// comparer data.
            /// </summary>
            public Type BitmapComparerMappingType { get { if (SearchData.LengthSafe() == 0 || SearchData[0].BitmapComparerData == null) return null; return SearchData[0].BitmapComparerData.BitmapComparerMappingType; } }
        }

        /// <summary>
        /// Reports optimizer changes in the status line only while a search runs on a loaded
        /// control.
        /// </summary>
        private void Optimizer_DataModified(Object sender, EventArgs e) { if (Optimizer != null && AutoSearch && Loaded) ProgressStatusRequest("Optimizer change: " + Optimizer); }

        private static readonly Boolean StatSpatialSensitivityGlobalDefault = true;
        /// <summary>
        /// Copies the toggle button's state into the global sensitivity setting.
        /// </summary>
        private void bt_StatSpatialSensitivity_Click(Object sender, EventArgs e) { StatSpatialSensitivityGlobal = bt_StatSpatialSensitivity.State; }

        /// <summary>
        /// The active flag guards against reentry: assigning AxisUnitMode can raise unit-mode
        /// events that lead back here, and the flag makes such nested calls return at once. The
        /// finally clause resets the flag even after the early return for a sender that is not an
        /// IAxisUnitMode.
        /// </summary>
        private void XXX_AxisUnitModeChanged(Object sender, EventArgs e)
        {
            if (XXX_AxisUnitModeChanged_Active) return; XXX_AxisUnitModeChanged_Active = true;
            try
            {
                IAxisUnitMode IAxisUnitMode = sender as IAxisUnitMode; if (IAxisUnitMode == null) return;
                AxisUnitMode = IAxisUnitMode.AxisUnitMode;
            }
            finally { XXX_AxisUnitModeChanged_Active = false; }
        }

        public partial class AutoSearchMaxWinCtrl : BaseControl, IAxisUnitMode, IUnitNumberWinCtrlContainer, IReadOnly
        {
            /// <summary>
            /// The unit mode is read from and written to the x-shift editor alone. The event
            /// accessors forward subscriptions to that editor, so handlers attach to it and see it
            /// as the sender.
            /// </summary>
            public AxisUnitModes AxisUnitMode { get { return aun_AutoSearchShiftMaxX.AxisUnitMode; } set { aun_AutoSearchShiftMaxX.AxisUnitMode = value; } }
            public event EventHandler AxisUnitModeChanged { add { aun_AutoSearchShiftMaxX.AxisUnitModeChanged += value; } remove { aun_AutoSearchShiftMaxX.AxisUnitModeChanged -= value; } }

            /// <summary>
            /// Assigning the current value does nothing. A positive width triggers a layout update,
            /// and the change event fires for any new value, including 0.
            /// </summary>
            public Int32 UnitNumberWinCtrlWidth { get { return UnitNumberWinCtrlWidth_; } set { if (UnitNumberWinCtrlWidth_ == value) return; UnitNumberWinCtrlWidth_ = value; if (UnitNumberWinCtrlWidth_ > 0) UpdateControl(); if (UnitNumberWinCtrlWidthChanged != null) UnitNumberWinCtrlWidthChanged(this, EventArgs.Empty); } }
            public event EventHandler UnitNumberWinCtrlWidthChanged;
            private Int32 UnitNumberWinCtrlWidth_ = 0;

            /// <summary>
            /// Only the control itself can set the assigned width; external code sees its changes
            /// through the event.
            /// </summary>
            public Int32 UnitNumberWinCtrlWidthAssigned { get { return UnitNumberWinCtrlWidthAssigned_; } private set { if (UnitNumberWinCtrlWidthAssigned_ == value) return; UnitNumberWinCtrlWidthAssigned_ = value; if (UnitNumberWinCtrlWidthAssignedChanged != null) UnitNumberWinCtrlWidthAssignedChanged(this, EventArgs.Empty); } }
            public event EventHandler UnitNumberWinCtrlWidthAssignedChanged;
            private Int32 UnitNumberWinCtrlWidthAssigned_ = 0;

            /// <summary>
            /// Compares against the property, updates the child editors, then raises
            /// ReadOnlyChanged only on a real change.
            /// </summary>
            public Boolean ReadOnly { get { return ReadOnly_; } set { if (ReadOnly == value) return; ReadOnly_ = value; UpdateReadOnly(); if (ReadOnlyChanged != null) ReadOnlyChanged(this, EventArgs.Empty); } }
            public event EventHandler ReadOnlyChanged;
            private Boolean ReadOnly_ = false;
            /// <summary>
            /// Makes the three editors read-only together and disables the same-XY button, so
            /// neither values nor the XY coupling can change.
            /// </summary>
            private void UpdateReadOnly()
            {
                Boolean ReadOnly = ReadOnly_;
                aun_AutoSearchShiftMaxX.ReadOnly = ReadOnly;
                aun_AutoSearchShiftMaxY.ReadOnly = ReadOnly;
                un_AutoSearchAngleMax.ReadOnly = ReadOnly;
                bt_SameXY.Enabled = !ReadOnly;
            }

            /// <summary>
            /// Eight percent of the working-area width of the screen showing the control, with a
            /// floor of 40: a 1920-pixel area gives 153.6 before ToInt, while very narrow screens
            /// fall back to 40.
            /// </summary>
            public Int32 UnitNumberWinCtrlWidthMax(Int32 ClientRectangleWidth) { return (0.08f * Screen.GetWorkingArea(this).Width).ToInt().Max(40); }

            /// <summary>
            /// The reference size lives in the editors' reference ranges, from 0 to width and 0 to
            /// height, and the getter reads back their maxima. Incoming values pass through Max(0)
            /// first.
            /// </summary>
            public SizeF SizeRefPix { get { return new SizeF(aun_AutoSearchShiftMaxX.ValueReferenceRange.Max.ToFloat(), aun_AutoSearchShiftMaxY.ValueReferenceRange.Max.ToFloat()); } set { value = value.Max(0); aun_AutoSearchShiftMaxX.ValueReferenceRange = new RangeScalar(0, value.Width); aun_AutoSearchShiftMaxY.ValueReferenceRange = new RangeScalar(0, value.Height); } }
            /// <summary>
            /// The resolution is kept per axis in the two shift editors and also passes through
            /// Max(0) on assignment.
            /// </summary>
            public PointF ResolutionRefDpi { get { return new PointF((Single)aun_AutoSearchShiftMaxX.ResolutionDpi, (Single)aun_AutoSearchShiftMaxY.ResolutionDpi); } set { value = value.Max(0); aun_AutoSearchShiftMaxX.ResolutionDpi = value.X; aun_AutoSearchShiftMaxY.ResolutionDpi = value.Y; } }

            /// <summary>
            /// An orientation change re-lays out the control before raising OrientationChanged.
            /// </summary>
            public Orientation Orientation { get { return Orientation_; } set { if (Orientation == value) return; Orientation_ = value; UpdateControl(); if (OrientationChanged != null) OrientationChanged(this, EventArgs.Empty); } }
            public event EventHandler OrientationChanged;
            private Orientation Orientation_ = Orientation.Horizontal;

            /// <summary>
            /// Writes x and y straight into their editors; the setter does not apply the same-XY
            /// option.
            /// </summary>
            public PointF AutoSearchShiftMax { get { return new PointF(aun_AutoSearchShiftMaxX.Value.ToFloat(), aun_AutoSearchShiftMaxY.Value.ToFloat()); } set { aun_AutoSearchShiftMaxX.Value = value.X; aun_AutoSearchShiftMaxY.Value = value.Y; } }
            public Single AutoSearchAngleMax { get { return un_AutoSearchAngleMax.Value.ToFloat(); } set { un_AutoSearchAngleMax.Value = value; } }
            public Boolean AutoSearchShiftMaxSameXY { get { return bt_SameXY.State; } set { bt_SameXY.State = value; } }

            AxisUnitNumberWinCtrl aun_AutoSearchShiftMaxX;
            AxisUnitNumberWinCtrl aun_AutoSearchShiftMaxY;
            UnitNumberWinCtrl un_AutoSearchAngleMax;
            ButtonWinCtrl bt_SameXY;

            /// <summary>
            /// Builds the three editors: shifts limited to 0 to 1000 and the angle to 0 to 90. The
            /// same-XY button sits on the x editor's label row through LabelCounterControl. Layout
            /// reruns on Load and on resize, and UpdateButton runs last, after all handlers are
            /// attached.
            /// </summary>
            public AutoSearchMaxWinCtrl()
            {
                bt_SameXY = new ButtonWinCtrl(); bt_SameXY.ImagePadding = ButtonImagePadding; bt_SameXY.PushButtonMode = false;
                aun_AutoSearchShiftMaxX = new AxisUnitNumberWinCtrl(); aun_AutoSearchShiftMaxX.SizeAutoAdapt = true; aun_AutoSearchShiftMaxX.LabelText = "max x shift"; aun_AutoSearchShiftMaxX.LabelCounterControl = bt_SameXY; aun_AutoSearchShiftMaxX.ValueRange = new RangeScalar(0, 1000);
                aun_AutoSearchShiftMaxY = new AxisUnitNumberWinCtrl(); aun_AutoSearchShiftMaxY.SizeAutoAdapt = true; aun_AutoSearchShiftMaxY.LabelText = "max y shift"; aun_AutoSearchShiftMaxY.ValueRange = new RangeScalar(0, 1000);
                un_AutoSearchAngleMax = new UnitNumberWinCtrl(); un_AutoSearchAngleMax.SizeAutoAdapt = true; un_AutoSearchAngleMax.LabelText = "max rotation angle"; un_AutoSearchAngleMax.ValueRange = new RangeScalar(0, 90);
                Controls_Add(aun_AutoSearchShiftMaxX);
                Controls_Add(aun_AutoSearchShiftMaxY);
                Controls_Add(un_AutoSearchAngleMax);

                bt_SameXY.ContextMenuStrip = ContextMenuStripNew(bt_SameXY_ContextMenuStrip_Opening);
                aun_AutoSearchShiftMaxX.ContextMenuStrip_Opening += un_AutoSearchMax_ContextMenuStrip_Opening;
                aun_AutoSearchShiftMaxY.ContextMenuStrip_Opening += un_AutoSearchMax_ContextMenuStrip_Opening;

                this.Load += UpdateControl; this.SizeChanged += UpdateControl; 
                this.AxisUnitModeChanged += this_AxisUnitModeChanged;
                bt_SameXY.Click += bt_SameXY_Click; bt_SameXY.StateChanged += bt_SameXY_StateChanged; 
                aun_AutoSearchShiftMaxX.ValueEntered += aun_AutoSearchShiftMax_ValueEntered; aun_AutoSearchShiftMaxY.ValueEntered += aun_AutoSearchShiftMax_ValueEntered; 
                UpdateButton();
            }

            private Boolean UpdateControlActive = false;
            private Boolean this_AxisUnitModeChangedActive = false;
        }
    }
}
