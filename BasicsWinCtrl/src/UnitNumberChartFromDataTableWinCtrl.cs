/*
 * Takes the double-typed columns of a DataTable, pairs each with a unit built from the supplied
 * unit casts, and plots chosen columns against a chosen x column in an embedded
 * UnitNumberChartWinCtrl. DataTable_set checks that the cast count matches the double column
 * count, caches the column values, units and table name, then calls UpdateData and UpdateChart.
 * UpdateData fills the x-column and y-unit combo boxes, and UpdateData_Y_Component fills the check
 * list with the columns of the chosen unit. UpdateChart reads those selections, builds the series
 * and remembers the checked labels. Last-known selections restore the user's choices whenever the
 * lists are refilled, are saved through GetObjectData/SetObjectData, and reentrancy flags stop
 * handlers from reacting to programmatic list changes.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// This control displays the double columns of a DataTable as a chart.  Each double column
    /// carries a unit given by an IUnitCast.  The user selects the x axis column, the y unit
    /// and the y components to be displayed.
    /// </summary>
    public class UnitNumberChartFromDataTableWinCtrl : BaseControl, IRecurSerializable
    {
        /// <summary>
        /// Position i of this array names enum value i, so the menu text "first component" at index
        /// 3 maps to ComponentSelectionModes.first. ComponentSelectionModeFromName and the options
        /// menu both rely on this order.
        /// </summary>
        private static readonly string[] ComponentSelectionMode_Names = new string[] {"always all", "all", "none", "first component" };
        /// <summary>
        /// always_all checks every y component and hides the check list, all and first check all or
        /// only the first component when no remembered label matches, and none leaves every
        /// component unchecked.
        /// </summary>
        public enum ComponentSelectionModes { always_all, all, none, first }

        /// <summary>
        /// Shared by all instances and created on the first NumberArrayRandom call, seeded from the
        /// current tick count modulo Int32.MaxValue.
        /// </summary>
        private static Random rd = null;

        /// <summary>
        /// Receives a fresh set of labelled series from UpdateChart on every redraw.
        /// </summary>
        UnitNumberChartWinCtrl unc_Chart;

        /// <summary>
        /// Hosts the x selector, the y unit selector and the y check list, and is laid out by
        /// bc_InputPanel_UpdateControl.
        /// </summary>
        BaseControl   bc_InputPanel;
        ComboBox      cb_X_Component;
        ComboBox      cb_Y_Unit;
        /// <summary>
        /// Lists the headers of the columns whose unit matches the selected y unit; its Flags
        /// decide which of them UpdateChart plots.
        /// </summary>
        CheckBoxListWinCtrl cbl_Y_Component;
        BaseControlLabelled bcl_Y_Unit;
        BaseControlLabelled bcl_X_Component;

        /// <summary>
        /// Holds the input panel as the first panel and the chart as the second.
        /// </summary>
        SplitContainerWinCtrl sc_InputAndChart;

        /// <summary>
        /// Returns the enum value at the position of the matching name in
        /// ComponentSelectionMode_Names.
        /// </summary>
        private ComponentSelectionModes ComponentSelectionModeFromName(string Name)
        {
            for (int i = 0; i < ComponentSelectionMode_Names.Length; i++)
            {
                if (Name == ComponentSelectionMode_Names[i]) return (ComponentSelectionModes)i;
            }
            // An unknown name gives -1, which is not a defined enum value, so the
            // ComponentSelectionMode setter's Enum.IsDefined check discards it and the mode stays
            // as it was.
            return (ComponentSelectionModes)(-1);
        }

        /// <summary>
        /// Returns the indices of the columns of the DataTable DataTable that are of type double.
        /// Those indices should then be used to retrieve the values, e.g. using
        /// method DataTable_Values.
        /// </summary>
        public static int[] DataTable_DoubleColumnIndices(DataTable DataTable)
        {
            if (DataTable == null) return new int[0];

            DataColumnCollection dataColumnCollection = DataTable.Columns;

            ArrayList doubleColumnIndices = new ArrayList();

            for (int i = 0; i < dataColumnCollection.Count; i++)
            {
                // Only columns typed exactly as double qualify. For columns (string, double, int,
                // double) the result is {1, 3}; float, decimal and int columns are skipped.
                if (dataColumnCollection[i].DataType == typeof(double))
                    doubleColumnIndices.Add(i);
            }

            return doubleColumnIndices.ToArray(typeof(int)) as int[];
        }
        /// <summary>
        /// Returns the Values of the table stored in the DataTable DataTable,
        /// only those columns that contain double values are considered double columns
        /// and therefore take into account for the Values.  Other columns are ignored,
        /// as well especially to high precision return values, e.g. as the decimalnumber 
        /// column type.
        /// </summary>
        public static double[][] DataTable_Values(DataTable DataTable)
        {
            int[] DataColumnIndices = DataTable_DoubleColumnIndices(DataTable);
            DataRowCollection rowCollection = DataTable.Rows;
            
            // The result is column-major: values[j] holds every row of the j-th double column, so
            // values[j][i] is row i of that column.
            double[][] values = new double[DataColumnIndices.Length][];

            // With no double columns the empty jagged array is returned before any row is read.
            if (values.Length == 0) return values;

            object[] rowItem;

            int num = rowCollection.Count;

            
            for (int j = 0; j < values.Length; j++)
                values[j] = new double[num];

            for (int i = 0; i < rowCollection.Count; i++)
            {
                rowItem = rowCollection[i].ItemArray;

                for (int j = 0; j < DataColumnIndices.Length; j++)
                    values[j][i] = rowItem[DataColumnIndices[j]] == DBNull.Value ? double.NaN : (double)rowItem[DataColumnIndices[j]];
            }

            return values;
        }

        /// <summary>
        /// Generates a Number array containing Length random values between ValMin and ValMax.
        /// </summary>
        public static double[] NumberArrayRandom(int Length, double ValMin, double ValMax)
        {
            // The generator is created only once and then reused by later calls.
            if (rd == null) rd = new Random((int)(DateTime.Now.Ticks % Int32.MaxValue));

            double[] Values = new double[Length];

            // NextDouble lies in [0, 1), so it is scaled onto the range: with ValMin 2, ValMax 4
            // and a draw of 0.25 the value is 2 + 2 * 0.25 = 2.5.
            for (int i = 0; i < Length; i++) Values[i] = ValMin + (ValMax - ValMin) * rd.NextDouble();

            return Values;
        }

        /// <summary>
        /// Generates a DataTable with double data columns given by Values and respective column 
        /// headers given by the array Headers, 
        /// i.e. if the length of Values is n, then Headers must be of length n as well (or null, in which case
        /// the headers are numbered 1 to n).  If CounterCol is set, the first column "#" contains the
        /// 1-based row counter, followed by the n double columns.  Rows are generated according to the length
        /// of the first array in Values; missing values of shorter arrays are set to NaN.
        /// Simply pass the return object to DataTable_set in order to display the data.
        /// </summary>
        public static DataTable DataTableFromNumbers(string[] Headers, bool CounterCol, params double[][] Values)
        {
            if (Headers != null) 
            {
                // The length check applies only when headers are given; with null headers any
                // number of arrays is accepted.
                if (Values.Length != Headers.Length)
                    throw new Exception("UnitNumberGridWinCtrl.DataTableFromUnitNumber: Array length mismatch, Values.Length = " + Values.Length.ToString() + ", Headers.Length = " + Headers.Length.ToString() + ".");
            }
                
            int cols = Values.Length;
            int rows = 0;
            // The row count comes from the first array alone. Values from later arrays beyond that
            // length are dropped, and with no arrays the table has no rows.
            if (Values.Length != 0) rows = Values[0].Length;

            if (Headers == null)
            {
                // Default headers are "1" to "n", matching the column positions.
                Headers = new string[cols];
                for (int i = 0; i < cols; i++)
                    Headers[i] = (i+1).ToString();
            }

            DataTable result = new DataTable("DataTableFromUnitNumber");

            int ColCounter = 0;
            
            // ColCounter shifts each double column one place to the right when the "#" column
            // occupies position 0.
            if (CounterCol)
            {
                ColCounter = 1;
                result.Columns.Add("#",typeof(int));
            }

            for (int j = 0; j < cols; j++)
                result.Columns.Add(Headers[j], typeof(double));

            for (int i = 0; i < rows; i++)
            {
                DataRow row = result.NewRow();

                if (CounterCol) row[0] = i + 1;
                
                for (int j = 0; j < cols; j++)
                {
                    // Shorter arrays are padded with NaN. For Values {[1,2,3], [5]} there are
                    // three rows, and the second column reads 5, NaN, NaN.
                    if (i < Values[j].Length)
                        row[j+ColCounter] = Values[j][i];
                    else 
                        row[j+ColCounter] = double.NaN;
                }
                result.Rows.Add(row);
            }

            return result;

        }
        
        /// <summary>
        /// Builds the input controls and the chart, puts them in a split container that gives the
        /// input panel 20 percent of the space, then wires up layout, selection and context menu
        /// handlers.
        /// </summary>
        public UnitNumberChartFromDataTableWinCtrl()
        {
            cb_X_Component = new ComboBox();
            cb_X_Component.DropDownStyle = ComboBoxStyle.DropDownList;
            bcl_X_Component = new BaseControlLabelled(cb_X_Component);
            bcl_X_Component.HeightAutoAdapt = true;
            bcl_X_Component.Text = "x axis";

            cb_Y_Unit = new ComboBox();
            cb_Y_Unit.DropDownStyle = ComboBoxStyle.DropDownList;
            bcl_Y_Unit = new BaseControlLabelled(cb_Y_Unit);
            bcl_Y_Unit.HeightAutoAdapt = true;
            bcl_Y_Unit.Label.Text = "y unit";

            cbl_Y_Component = new CheckBoxListWinCtrl();
            cbl_Y_Component.Label.Text = "y axis";
            cbl_Y_Component.HeightAutoAdapt = true;
            cbl_Y_Component.OfferFlagSingleSelectionMode = true;

            bc_InputPanel = new BaseControl();
            bc_InputPanel.DoubleBuffered= true;
            bc_InputPanel.Controls_Add(cbl_Y_Component);
            bc_InputPanel.Controls_Add(bcl_X_Component);
            bc_InputPanel.Controls_Add(bcl_Y_Unit);

            unc_Chart = new UnitNumberChartWinCtrl();
            // The chart shows only the plot without its own title, and the user cannot switch its
            // display mode. UpdateChart passes the header through DataSource_Label instead.
            unc_Chart.TitleModeChart = UnitNumberChartWinCtrl.TitleModes.None;
            unc_Chart.LineStyle = System.Drawing.Drawing2D.DashStyle.Custom;
            unc_Chart.DisplayMode = UnitNumberChartWinCtrl.DisplayModes.ChartOnly;
            unc_Chart.DisplayModeUserChangable = false;

            sc_InputAndChart = new SplitContainerWinCtrl(bc_InputPanel,unc_Chart);
            sc_InputAndChart.SplitRatio = 0.2f;
            sc_InputAndChart.Orientation = SplitContainerWinCtrl.PanelOrientation.LeftRight;

            Controls_Add(sc_InputAndChart);

            // The three menu hooks add this control's options to the chart menu, the input panel
            // menu and the y list menu when each one opens.
            unc_Chart.ContextMenuStrip_Chart_Opening += unc_Chart_ContextMenuStrip_Opening;
            bc_InputPanel.ContextMenuStrip = BaseControl.ContextMenuStripNew(bc_InputPanel_ContextMenuStrip_Opening);
            cbl_Y_Component.ContextMenuStrip_Opening += cbl_Y_Component_ContextMenuStrip_Opening;

            // The outer layout is recomputed on load and on every resize.
            this.Load += delegate { UpdateControl(); };
            this.SizeChanged += delegate { UpdateControl(); };
            this.BackColorChanged += delegate { UpdateColor(); };
            this.ForeColorChanged += delegate { UpdateColor(); };

            // The input panel lays out its children again whenever it loads or changes size.
            bc_InputPanel.Load += delegate { bc_InputPanel_UpdateControl(); };
            bc_InputPanel.SizeChanged += delegate { bc_InputPanel_UpdateControl(); };

            cb_X_Component.SelectedIndexChanged += new EventHandler(cb_X_Component_SelectedIndexChanged);
            cb_Y_Unit.SelectedIndexChanged += new EventHandler(cb_Y_Unit_SelectedIndexChanged);
            cbl_Y_Component.FlagCheck += cbl_Y_Component_FlagCheck;

            this.DoubleBuffered = true;
            UpdateColor();
            // Runs against the initial empty "no data" table, which has no double columns, so the
            // selectors start empty.
            UpdateData();
        }

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix = prefix + "_";
            // Keys are prefix + "_" + number. The chart's state goes under "_1", and the
            // remembered x header, y unit name, chart header, mode and checked y labels go under
            // 10 to 14. SetObjectData reads the same keys, so both methods must change together.
            unc_Chart.GetObjectData(prefix + 1.ToString(), info, context);

            info.AddValue(prefix + 10.ToString(), SeriesHeader_X_Component_LastKnown);
            info.AddValue(prefix + 11.ToString(), UnitId_Y_Component_LastKnown);
            info.AddValue(prefix + 12.ToString(), ChartHeader);
            info.AddValue(prefix + 13.ToString(), (int)ComponentSelectionMode);
            info.AddValue(prefix + 14.ToString(), Labels_Y_Selected_LastKnown);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix = prefix + "_";
            // Restores from the same keys in the same order as GetObjectData.
            unc_Chart.SetObjectData(prefix + 1.ToString(), info, context);

            SeriesHeader_X_Component_LastKnown = info.GetString(prefix + 10.ToString());
            UnitId_Y_Component_LastKnown = info.GetString(prefix + 11.ToString());
            ChartHeader  = info.GetString(prefix + 12.ToString()); 
            // Assigned through the property, so a stored value that is not a defined mode is
            // ignored, and a change to or from always_all rearranges the layout.
            ComponentSelectionMode = (ComponentSelectionModes)info.GetInt32(prefix + 13.ToString());
            Labels_Y_Selected_LastKnown = info.GetValue(prefix + 14.ToString(), typeof(string[])) as string[];

            // The restored last-known values shape the selector lists the next time UpdateData or
            // UpdateData_Y_Component refills them.
            UpdateChart();
        }

        /// <summary>
        /// Starts as an empty table named "no data" and is replaced only by a successful
        /// DataTable_set.
        /// </summary>
        System.Data.DataTable dt_Grid = new System.Data.DataTable("no data");
        /// <summary>
        ///  Don't change the content of the DataTable directly, but use method DataTable_set.  The
        ///  DataTableChanged event will be triggered, and control will be updated.
        /// </summary>
        public System.Data.DataTable DataTable
        {
            get { return dt_Grid; }
        }

        /// <summary>
        /// Computed once in DataTable_set, so later edits to the DataTable do not show until
        /// DataTable_set is called again. Index k lines up with dt_Grid_DoubleColumnIndices[k],
        /// dt_Grid_UnitCasts[k], Units[k] and SeriesHeaders[k], and every update method depends on
        /// that alignment.
        /// </summary>
        double[][] dt_Grid_Values = new double[0][];
        int[]      dt_Grid_DoubleColumnIndices = new int[0];

        IUnitCast[] dt_Grid_UnitCasts =  new IUnitCast[0];

        public IUnitCast[] DataUnitCasts
        {
            get { return dt_Grid_UnitCasts; }
        }

        public void DataTable_set(System.Data.DataTable DataTable, IUnitCast[] UnitCasts)
        {
            // A null table becomes an empty one and null casts become an empty array, so clearing
            // the control means passing nulls.
            if (DataTable == null ) DataTable = new System.Data.DataTable("no data");
            if (UnitCasts == null) UnitCasts = new IUnitCast[0];

            int[]    DoubleColumnIndices = DataTable_DoubleColumnIndices(DataTable);

            // One cast is needed per double column. On a mismatch the problem goes to
            // ExceptionRequest, and the table, values, units and header all stay as they were.
            if (UnitCasts.Length  != DoubleColumnIndices.Length)
            {

                string indices = "none";
                if (DoubleColumnIndices.Length != 0) 
                {
                    indices = DoubleColumnIndices[0].ToString();
                    // Lists the indices separated by slashes, for example "1/3" for double columns
                    // at positions 1 and 3.
                    for (int i = 1; i < DoubleColumnIndices.Length; i++) indices = indices + "/" + DoubleColumnIndices[i].ToString();
                }
                
                ExceptionRequest("UnitNumberChartFromDataTableWinCtrl.DataTable_set: Size mismatch, number of data table double columns = " + DoubleColumnIndices.Length.ToString() + ", UnitCasts.Length = " + UnitCasts.Length.ToString() + ".  Double column indices: " + indices);

            }
            else
            {

                dt_Grid = DataTable;
                dt_Grid_DoubleColumnIndices = DoubleColumnIndices;
                dt_Grid_UnitCasts = UnitCasts;

                dt_Grid_Values = DataTable_Values(DataTable);                

                // UpdateChart and UpdateData_Y_Component index Units in step with the double
                // columns.
                Units = Basics.UnitSystem.UnitsFromCasts(UnitSystem, UnitCasts);

                // Each new table resets the chart header to its TableName, replacing any header
                // assigned earlier.
                ChartHeader_ = dt_Grid.TableName;

                // UpdateData must fill the selectors before UpdateChart reads their selections.
                UpdateData();
                UpdateChart();

                // The event fires only after a successful assignment, never on a size mismatch.
                if (this.DataTableChanged != null) this.DataTableChanged(this, EventArgs.Empty);

            }

        }

        public event EventHandler DataTableChanged;

        /// <summary>
        /// Holds the display names of the double columns in column order. They start as the column
        /// names and may be changed by a HeaderRequested handler.
        /// </summary>
        string[] SeriesHeaders = new string[0];

        /// <summary>
        /// Raised on each UpdateData with the default headers, so handlers can rename the series
        /// before the selectors are filled.
        /// </summary>
        public event HeaderRequestedEventHandler HeaderRequested;

        private string ChartHeader_ = string.Empty;

        /// <summary>
        /// A text header may be assigned to the whole chart.  By default, the header is the Name
        /// assigned to the given DataTable TableName.
        /// </summary>
        public string ChartHeader 
        {
            get { return ChartHeader_; }
            set 
            {
                if (value == null) value = string.Empty;
                ChartHeader_ = value; 
            }
        }

        /// <summary>
        /// Built by DataTable_set from the casts and the control's UnitSystem.
        /// </summary>
        IUnit[] Units = new IUnit[0];

        private ComponentSelectionModes ComponentSelectionMode_ = ComponentSelectionModes.all;
        
        public ComponentSelectionModes ComponentSelectionMode
        {
            get { return ComponentSelectionMode_; }
            set
            {
                // Undefined values, such as the -1 from an unknown menu name, are ignored, as is
                // setting the current mode again.
                if (!Enum.IsDefined(typeof(ComponentSelectionModes), value)) return;
                if (ComponentSelectionMode_ == value) return;

                // Remembered before the assignment because leaving always_all needs the panel
                // unlocked and resized.
                bool WasAlwaysAll = ComponentSelectionMode_ == ComponentSelectionModes.always_all;

                ComponentSelectionMode_ = value;

                if (value == ComponentSelectionModes.always_all)
                {
                    // The panel layout runs first so the check list moves out of view and the
                    // panel shrinks to the two selectors. Then the panel is locked, every
                    // component is checked and the chart is redrawn.
                    bc_InputPanel_UpdateControl();
                    sc_InputAndChart.LockPanel1 = true;                    
                    UpdateControl();
                    UpdateData_Y_Component();
                    UpdateChart();
                }
                else if (WasAlwaysAll)
                {
                    sc_InputAndChart.LockPanel1 = false;                    

                    // When the orientation counts as vertical, the split ratio is set to about
                    // three selector heights. Otherwise the panel gets its full height back so the
                    // check list is laid out again.
                    if (SplitContainerWinCtrl.PanelOrientationIsVertical(this.Orientation))
                        sc_InputAndChart.SplitRatio = 3f * bcl_X_Component.Height / sc_InputAndChart.ClientSize.Height;
                    else
                    {
                        bc_InputPanel.Height = sc_InputAndChart.ClientSize.Height;
                        cbl_Y_Component.Update();
                    }
                       
                    UpdateControl();
                    UpdateData_Y_Component();
                }

                // Raised only after an actual change of mode.
                if (ComponentSelectionModeChanged != null) ComponentSelectionModeChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ComponentSelectionModeChanged;

        /// <summary>
        /// Gets or sets the orientation of the window panels left/right or top/bottom, where left/right
        /// is default, and refers to the window that displays the Y component selector.
        /// Internally this is represented by the split container panel1
        /// </summary>
        public SplitContainerWinCtrl.PanelOrientation Orientation
        {
            get { return sc_InputAndChart.Orientation; }
            // Passes straight through to the split container, which raises OrientationChanged.
            set {sc_InputAndChart.Orientation = value; }
        }
        /// <summary>
        /// Returns the SplitContainer OrientationChanged Event of the underlying
        /// class SplitContainerWinCtrl.
        /// </summary>
        public event EventHandler OrientationChanged
        {
            add {sc_InputAndChart.OrientationChanged += value;}
            remove {sc_InputAndChart.OrientationChanged -= value;}
        }
        /// <summary>
        /// Only decides whether the options menu offers the selector location submenu.
        /// </summary>
        private bool OrientationUserChangable_ = true;
        public bool OrientationUserChangable
        {
            get { return OrientationUserChangable_; }
            set { OrientationUserChangable_ = value; }
        }

        /// <summary>
        /// Returns null when there are no units. Otherwise it looks up the unit whose id name
        /// matches the y unit combo text.
        /// </summary>
        private IUnit Y_Unit_Selected
        {
            get
            {
                if (Units.Length == 0) return null;

                string UnitId = cb_Y_Unit.SelectedItem as string;

                return Unit.FindUnit(Units, UnitId);
            }
        }
        
        /// <summary>
        /// Guards against reentry, and the combo handlers also check it, so selection changes made
        /// while the lists are refilled neither redraw nor overwrite the last-known values.
        /// </summary>
        bool UpdateData_Active = false;

        public void UpdateData()
        {
            if (UpdateData_Active) return;

            try
            {
                UpdateData_Active = true;

                if (dt_Grid == null)
                {
                    cb_X_Component.Items.Clear();
                    cb_Y_Unit.Items.Clear();
                    cbl_Y_Component.Clear();
                    return;
                }

                DataColumnCollection cc = dt_Grid.Columns;
                SeriesHeaders = new string[dt_Grid_DoubleColumnIndices.Length];

                // Each header is the name of its double column, kept in double column order.
                for (int i = 0; i < SeriesHeaders.Length; i++) SeriesHeaders[i] = cc[dt_Grid_DoubleColumnIndices[i]].ColumnName;

                if (HeaderRequested != null)
                {
                    HeaderRequestedEventArgs args = new HeaderRequestedEventArgs(SeriesHeaders);
                    HeaderRequested(this,args);
                    // A handler can change entries of the array in place, and the result is read
                    // back from the args.
                    SeriesHeaders = args.SeriesHeaders;
                }

                cb_X_Component.Items.Clear();
                // Clearing the items resets SelectedIndex to -1, so the restore loop below starts
                // with no selection.
                cb_X_Component.Items.AddRange(SeriesHeaders);

                if (SeriesHeaders.Length != 0)
                {
                    for(int i = 0; i < SeriesHeaders.Length; i++) 
                    {
                        // Selects the remembered x header again. The loop does not stop at a
                        // match, so with duplicate headers the last match wins.
                        if (SeriesHeader_X_Component_LastKnown.CompareTo(SeriesHeaders[i]) == 0) cb_X_Component.SelectedIndex = i;
                    }

                    // With no match, the first column becomes the x axis.
                    if (cb_X_Component.SelectedIndex < 0)cb_X_Component.SelectedIndex = 0;
                }


                // The y unit combo gets one entry per returned unit id name.
                IUnitId [] UnitIds = Unit.UnitIdsFromUnits_Unique(Units);

                cb_Y_Unit.Items.Clear();

                for (int i = 0; i < UnitIds.Length; i++)
                    cb_Y_Unit.Items.Add(UnitIds[i].Name);

                if (UnitIds.Length != 0)
                {
                    for(int i = 0; i < UnitIds.Length; i++)
                    { 
                        if (UnitId_Y_Component_LastKnown.CompareTo(cb_Y_Unit.Items[i]) == 0) cb_Y_Unit.SelectedIndex = i;
                    }
                    
                    // With no remembered unit name in the list, the first unit is selected.
                    if (cb_Y_Unit.SelectedIndex < 0) cb_Y_Unit.SelectedIndex = 0;
                }

                // Rebuilds the check list for the unit just selected, after both combos are
                // filled.
                UpdateData_Y_Component();

            }
            catch (Exception ex)
            {
                ExceptionRequest("UnitNumberChartFromDataTableWinCtrl.UpdateData: Exception updating data.", ex);
            }
            finally { UpdateData_Active = false; }
        }

        bool UpdateData_Y_Component_Active = false;
        private void UpdateData_Y_Component()
        {
            // Setting Labels and Flags below can raise list events, so the flag stops nested
            // rebuilds and makes the handlers ignore them.
            if (UpdateData_Y_Component_Active) return;
            UpdateData_Y_Component_Active = true;

            try
            {
                cbl_Y_Component.Clear();

                IUnit SelectedUnit = Y_Unit_Selected;

                if (SelectedUnit != null)
                    {
                        ArrayList ComponentLabels_Selected = new ArrayList();

                        // Collects the headers of columns whose unit id equals the selected one.
                        // With units (m, s, m) and headers (a, b, c), choosing m gives labels (a,
                        // c), so list position no longer equals column index.
                        for (int i = 0; i < Units.Length; i++)
                        {
                            if (SelectedUnit.Id.CompareTo(Units[i].Id) == 0) ComponentLabels_Selected.Add(SeriesHeaders[i]);
                        }

                        string[] ComponentLabels = ComponentLabels_Selected.ToArray(typeof(string)) as string[];

                        cbl_Y_Component.Labels = ComponentLabels;

                        
                        bool[] ComponentFlags = cbl_Y_Component.Flags;


                        bool Found = false;

                        // In always_all mode the remembered labels are skipped, so the fallback
                        // below checks every component.
                        if (ComponentSelectionMode != ComponentSelectionModes.always_all)
                        {
                            // Each remembered label present in the new list is checked. If at
                            // least one matches, the mode default below is not applied; for
                            // example, remembered (c) with labels (a, c) checks only c.
                            for (int i = 0; i < Labels_Y_Selected_LastKnown.Length; i++)
                            {
                                for (int j = 0; j < ComponentLabels.Length; j++)
                                {
                                    if (Labels_Y_Selected_LastKnown[i].CompareTo(ComponentLabels[j]) == 0)
                                    {
                                        ComponentFlags[j] = true;
                                        Found = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (!Found)
                        {
                                 
                            switch (ComponentSelectionMode)
                            {
                                case ComponentSelectionModes.always_all:
                                case ComponentSelectionModes.all:

                                    for (int i = 0; i < ComponentFlags.Length; i++) ComponentFlags[i] = true;

                                    break;

                                case ComponentSelectionModes.first:

                                    if (ComponentFlags.Length != 0) ComponentFlags[0] = true;

                                    break;

                                case ComponentSelectionModes.none:

                                    // A fresh all-false array clears any flags the list already
                                    // had.
                                    ComponentFlags = new bool[ComponentFlags.Length];

                                    break;

                            }
                        }

                        // Checked states only take effect when the modified array is assigned
                        // back.
                        cbl_Y_Component.Flags = ComponentFlags;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionRequest("UnitNumberChartFromDataTableWinCtrl.UpdateData_Y_Component: Exception updating y components.",ex);
                }
                finally
                {
                    UpdateData_Y_Component_Active = false; 
                }
            }

        public void UpdateChart()
        {
            try
            {
                if (dt_Grid == null)
                {
                    unc_Chart.DataSource_Clear("no data");
                    return;
                }

                // Existing series are removed before rebuilding, so a return below leaves the
                // chart empty.
                unc_Chart.DataSource_Clear();

                double[][] Values = dt_Grid_Values;

                double[] ValuesX = null;
                IUnit    UnitX = null;
                string   UnitXId = null;

                // The combo holds SeriesHeaders in order, so its index is also the double column
                // index into Values and Units.
                if (cb_X_Component.SelectedIndex >= 0)
                {
                    int IdxX = cb_X_Component.SelectedIndex;

                    ValuesX = Values[IdxX];
                    UnitXId = SeriesHeaders[IdxX];
                    UnitX = Units[IdxX];                    
                }
                
                IUnit SelectedUnit = Y_Unit_Selected;

                // Without a y unit no series are added, and the chart stays cleared.
                if (SelectedUnit == null) 
                {
                    return; 
                }

                bool[] ComponentFlags = cbl_Y_Component.Flags;
                object[] ComponentLabels = cbl_Y_Component.Labels;

                ArrayList dataY_S = new ArrayList();
                ArrayList labels_U = new ArrayList(SeriesHeaders);
                ArrayList dataY_Selected = new ArrayList();
                ArrayList label_Selected = new ArrayList();

                int maxDataLength = 0;

                for (int i = 0; i < ComponentFlags.Length; i++)
                {
                    if (ComponentFlags[i])
                    {
                        // Check list positions refer to the filtered labels, so each label is
                        // mapped back to its column by searching SeriesHeaders. With duplicate
                        // headers IndexOf takes the first one.
                        dataY_Selected.Add(Values[labels_U.IndexOf(ComponentLabels[i])]);
                        label_Selected.Add(ComponentLabels[i]);
                        maxDataLength = Math.Max(maxDataLength, Values[i].Length);
                        dataY_S.Add(ComponentLabels[i]);
                    }
                }
                
                // Saved here so UpdateData_Y_Component can check the same labels again after the
                // next refill.
                Labels_Y_Selected_LastKnown = dataY_S.ToArray(typeof(string)) as string[];

                double[][]  dataY = dataY_Selected.ToArray(typeof(double[])) as double[][];
                string[] nameY = label_Selected.ToArray(typeof(string)) as string[];
 
                // Without an x column, the x axis is a 1-based index with unit NoneSiOnly and the
                // label "index"; with three rows it reads 1, 2, 3.
                if (ValuesX == null)
                {
                    UnitX = Unit.NoneSiOnly;
                    UnitXId = "index"; 
                    ValuesX = new double[maxDataLength];
                    for (int i = 0; i < ValuesX.Length; i++) ValuesX[i] = i+1;
                }

                unc_Chart.DataSource_Label(ChartHeader_, UnitX, SelectedUnit, UnitXId, SelectedUnit.Id.Name,"x","y");

                for (int i = 0; i < dataY.Length; i++)
                {
                    double[] xValues = ValuesX;
                    double[] yValues = dataY[i];

                    // x and y are cut to their common length: with 5 x values and 3 y values the
                    // first 3 x values are used, and with 7 y values the first 5 y values are
                    // kept.
                    if (dataY[i].Length < ValuesX.Length)
                    {
                        xValues = new double[dataY[i].Length];
                        Arrays.Copy(ValuesX, xValues);
                    }
                    else if (dataY[i].Length > ValuesX.Length)
                    {
                        yValues = new double[ValuesX.Length];
                        Arrays.Copy(dataY[i], yValues);
                    }

                    unc_Chart.DataSource_Value(nameY[i], xValues, yValues);
                }

                // Called once, after every series has been added.
                unc_Chart.DataSource_Update();
            }
            catch(Exception ex)
            {
                ExceptionRequest("UnitNumberChartFromDataTableWinCtrl.UpdateChart: Exception updateing chart.",ex);
            }
        }

        bool bc_InputPanel_UpdateControl_Active = false;
        private void bc_InputPanel_UpdateControl()
        {
            // Setting the panel height below raises SizeChanged, which calls this method again,
            // and the flag stops that recursion.
            if (bc_InputPanel_UpdateControl_Active) return;

            lock (this)
            {

                bc_InputPanel_UpdateControl_Active = true;
                try
                {
                    this.SuspendLayout();
                    int w = bc_InputPanel.ClientSize.Width;
                    int h = bc_InputPanel.ClientSize.Height;
                    int y = 0;

                    // In a horizontal orientation the two selectors are stacked at full width;
                    // otherwise they sit side by side.
                    if (SplitContainerWinCtrl.PanelOrientationIsHorizontal(this.Orientation))
                    {
                        bcl_X_Component.Size = new Size(w, 10);
                        bcl_X_Component.Location = new Point(0, y);
                        y = bcl_X_Component.Bottom + dY;

                        bcl_Y_Unit.Size = new Size(w, 10);
                        bcl_Y_Unit.Location = new Point(0, y);
                        y = bcl_Y_Unit.Bottom + dY;
                    }
                    else
                    {
                        // Each selector takes half the width minus the gap. With w 200 and dX 10,
                        // wp is 95 and the y unit selector starts at max(105, 104) = 105.
                        int wp = (w - dX) / 2;
                        bcl_X_Component.Size = new Size(wp, 10);
                        bcl_X_Component.Location = new Point(0, y);
                        bcl_Y_Unit.Size = new Size(wp, 10);
                        bcl_Y_Unit.Location = new Point(Math.Max(w - wp, bcl_X_Component.Right + dX - 1), y);
                        y = Math.Max(bcl_X_Component.Bottom, bcl_Y_Unit.Bottom) + dY;
                    }

                    if (ComponentSelectionMode == ComponentSelectionModes.always_all)
                    {
                        // In always_all the check list moves past the panel's right edge and the
                        // panel shrinks to end just below the selectors.
                        cbl_Y_Component.Location = new Point(bc_InputPanel.ClientRectangle.Right + 10, y);
                        bc_InputPanel.Height = y - dY;
                    }
                    else
                    {
                        // In the other modes the check list fills the remaining height below the
                        // selectors.
                        cbl_Y_Component.Size = new Size(w, h - y);
                        cbl_Y_Component.Location = new Point(0, y);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionRequest("UnitWinCtrl.bc_Panel_UpdateControl: Exception updating controls Size and Location.", ex);
                }
                finally
                {
                    this.ResumeLayout();
                    bc_InputPanel_UpdateControl_Active = false;
                }
            }
        }

        private void UpdateControl()
        {
            lock (this)
            {
                this.SuspendLayout();

                // Splitter width is the mean of dX and dY, held between 3 and 10: dX 4 and dY 6
                // give 5, while 30 and 30 give 10.
                sc_InputAndChart.SplitContainer.SplitterWidth = Math.Min(10, Math.Max(3, (dX + dY) / 2));
                sc_InputAndChart.Size = this.ClientSize;
                sc_InputAndChart.Location = new Point(0,0);

                // With auto-adapt enabled, the control takes on the size of the split container.
                if (this.HeightAutoAdapt) this.Height = sc_InputAndChart.Bottom;
                if (this.WidthAutoAdapt) this.Width = sc_InputAndChart.Width;

                this.ResumeLayout();
            }
        }

        private void UpdateColor()
        {
        }

        /// <summary>
        /// Adds Menu Items predefined by this class to the Tool Strip Menu Item Collection
        /// passed in tsic.  Predefined options in the drop down menu are:
        ///    (1) Y axis default selection
        ///    (2) Y axis selector location (if OrientationUserChangable)
        ///    
        /// The method returns the number of added items to the collection.
        /// </summary>
        public virtual int AddMenuItem_Options(ToolStripItemCollection tsic)
        {
            return AddMenuItem_Options(tsic, -1);
        }

        /// <summary>
        /// Adds the options menu items at position pos of the ToolStripItemCollection
        /// passed via tsic.  The function returns the number of items added to the collection.
        /// </summary>
        public virtual int AddMenuItem_Options(ToolStripItemCollection tsic, int pos)
        {
            // Holds the starting count so the return value is the number of items this call
            // inserted.
            int ItemsAdded = tsic.Count;

            // A negative position appends at the end.
            if (pos < 0) pos = tsic.Count;

            // chart selections

            tsic.Insert(pos++, BaseControl.ToolStripMenuItemNew_NameSelector("Y axis default selection", ComponentSelectionMode_Names, ComponentSelectionMode_Names[(int)ComponentSelectionMode],
                delegate(object s, EventArgs e)
                {
                    try
                    {
                        // Menu text is mapped back to a mode, and unknown text yields -1, which
                        // the setter ignores.
                        ComponentSelectionMode = ComponentSelectionModeFromName((s as ToolStripMenuItem).Text);
                    }
                    catch (Exception error)
                    {
                        ExceptionRequest("UnitNumberChartFromDataTableWinCtrl.AddMenuItem_Options: Excepton assigning ComponentSelectionMode.", error);
                    }
                }));

            // orientation selections
            if (OrientationUserChangable)
            {
            
                // Each location item runs a delegate that sets Orientation, and also gets a flag
                // telling whether it matches the current orientation.
                ToolStripMenuItem tsmOrientations = BaseControl.ToolStripMenuItemNew("Y axis selector location");
            
                tsmOrientations.DropDownItems.Add(BaseControl.ToolStripMenuItemNew("left", delegate(object s, EventArgs ea) { Orientation = SplitContainerWinCtrl.PanelOrientation.LeftRight; },
                    (Orientation == SplitContainerWinCtrl.PanelOrientation.LeftRight)));

                tsmOrientations.DropDownItems.Add(BaseControl.ToolStripMenuItemNew("right", delegate(object s, EventArgs ea) { Orientation = SplitContainerWinCtrl.PanelOrientation.RightLeft; } ,
                    (Orientation == SplitContainerWinCtrl.PanelOrientation.RightLeft)));

                tsmOrientations.DropDownItems.Add(BaseControl.ToolStripMenuItemNew("top", delegate(object s, EventArgs ea) { Orientation = SplitContainerWinCtrl.PanelOrientation.TopBottom; }, 
                    (Orientation == SplitContainerWinCtrl.PanelOrientation.TopBottom)));

                tsmOrientations.DropDownItems.Add(BaseControl.ToolStripMenuItemNew("bottom", delegate(object s, EventArgs ea) { Orientation = SplitContainerWinCtrl.PanelOrientation.BottomTop; }, 
                    (Orientation == SplitContainerWinCtrl.PanelOrientation.BottomTop)));

                tsic.Insert(pos++, tsmOrientations);
            }

            // Returns one item, or two when the location submenu was added.
            return tsic.Count - ItemsAdded;
        }

        ContextMenuStrip ContextMenuStrip_ = null;
        /// <summary>
        /// Gets or sets the ContextMenuStrip for this control; the assignment is passed on to the
        /// chart and the input controls.
        /// </summary>
        public override System.Windows.Forms.ContextMenuStrip ContextMenuStrip
        {
            // Returns the stored strip rather than asking the base control.
            get { return ContextMenuStrip_; }
            set 
            {
                // The same strip is handed to the base control, the chart and the three selectors,
                // so a right-click anywhere shows it.
                ContextMenuStrip_ = value;
                base.ContextMenuStrip = value;
                unc_Chart.ContextMenuStrip = value;
                bcl_X_Component.ContextMenuStrip = value;
                bcl_Y_Unit.ContextMenuStrip = value;
                cbl_Y_Component.ContextMenuStrip = value;
            }
        }

        public event System.ComponentModel.CancelEventHandler ContextMenuStrip_Chart_Opening;
        void unc_Chart_ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs args)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            
            // Finds the chart's existing Options entry so this control's items can be added under
            // it.
            int optionsIdx = BaseControl.ToolStripItemIdxFromText(BaseControl.ToolStripMenuItemText_Options, tsic);

            ToolStripMenuItem tsmOptions = tsic[optionsIdx] as ToolStripMenuItem;

            // A separator keeps the chart's own options apart from the ones added here.
            tsmOptions.DropDownItems.Add(new ToolStripSeparator());
            AddMenuItem_Options(tsmOptions.DropDownItems);

            // Forwarded with the original sender and args, so a subscriber can cancel the opening.
            if (this.ContextMenuStrip_Chart_Opening != null) ContextMenuStrip_Chart_Opening(sender, args);
        }

        public event System.ComponentModel.CancelEventHandler ContextMenuStrip_Input_Opening;
        void bc_InputPanel_ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs args)
        {
                ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
                // Cleared on every opening, so the panel menu holds only the freshly added
                // options.
                tsic.Clear();
                AddMenuItem_Options(tsic);

                if (this.ContextMenuStrip_Input_Opening != null) ContextMenuStrip_Input_Opening(sender, args);
        }

        void cbl_Y_Component_ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs args)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            // Keeps the list's own items and appends this control's options after them.
            tsic.SeparatorAddIfNonEmpty();
            AddMenuItem_Options(tsic);

            if (this.ContextMenuStrip_Input_Opening != null) ContextMenuStrip_Input_Opening(sender, args);
        }

        /// <summary>
        /// Holds the x header the user last picked, which UpdateData uses to select it again after
        /// a refill.
        /// </summary>
        string SeriesHeader_X_Component_LastKnown = string.Empty;
        private void cb_X_Component_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores selection changes caused by UpdateData refilling the combo, so the
            // remembered header is kept.
            if (UpdateData_Active) return;
            if (cb_X_Component.SelectedIndex >= 0) SeriesHeader_X_Component_LastKnown = cb_X_Component.Items[cb_X_Component.SelectedIndex] as string;
            UpdateChart();
        }

        string UnitId_Y_Component_LastKnown = string.Empty;
        private void cb_Y_Unit_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (UpdateData_Active || UpdateData_Y_Component_Active) return;
            if (cb_Y_Unit.SelectedIndex >= 0) UnitId_Y_Component_LastKnown = cb_Y_Unit.Items[cb_Y_Unit.SelectedIndex] as string;
            // The check list must be rebuilt for the new unit before the chart reads its flags.
            UpdateData_Y_Component();
            UpdateChart();
        }

        /// <summary>
        /// Written by UpdateChart and read by UpdateData_Y_Component.
        /// </summary>
        string[] Labels_Y_Selected_LastKnown = new string[0];
        void cbl_Y_Component_FlagCheck(object sender, CheckBoxListWinCtrl.ItemCheckEventArgs args)
        {
            // Ignores flag changes made while UpdateData_Y_Component rebuilds the list.
            if (UpdateData_Y_Component_Active) return;
            UpdateChart();
        }

    }

    /// <summary>
    /// Derived class of EventArgs.  The derived class contains 
    /// the read-only property string[] SeriesHeaders.  
    /// </summary>
    public class HeaderRequestedEventArgs : EventArgs
    {
        string[] SeriesHeaders_;

        /// <summary>
        /// Constructor of the derived EventArgs class
        /// HeaderRequestedEventargs.  The constructor takes
        /// the array of default Series Headers as an argument
        /// (array provided by class UnitNumberChartFromDataTableWinCtrl)
        /// </summary>
        public HeaderRequestedEventArgs(string[] SeriesHeaders)
        {
            // A null array becomes an empty one.
            if (SeriesHeaders == null) SeriesHeaders = new string[0];

            // The same array object is kept without copying, so in-place edits by a handler are
            // what the control reads back.
            SeriesHeaders_ = SeriesHeaders;
        }

        /// <summary>
        /// Returns the array of Series Headers.  When the event is called
        /// by UnitNumberChartFromDataTableWinCtrl, then the array of default Series
        /// Headers is returned.  Change the content of the string array in order
        /// to assign Series Headers within the UnitNumberChartFromDataTableWinCtrl values
        /// displayed.
        /// </summary>
        public string[] SeriesHeaders
        {
            get { return SeriesHeaders_; }
        }
    }

}
