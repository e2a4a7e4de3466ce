/*
 * Shows a chart of color linearization curves and calibration points above a read-only grid of the
 * same points, split top and bottom. Assign stores the per-channel functions and the points, and
 * then sets ColorChannels, whose setter rebuilds both views. UpdateChartAll resets the chart's
 * labels, range and colors and then calls UpdateChart, which plots one sampled curve per channel
 * with a function, an optional identity line, and a scatter series of the points. GetObjectData
 * and SetObjectData persist the chart, grid, split ratio, identity-line flag and channels under
 * matching keys. While restoring, SetObjectDataActive stops the property setters from redrawing
 * until a single refresh at the end.
 */
using Basics;
using Numerics;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>Control displaying a color calibration curve for the given color calibration data.</summary>
    public class ScannerColorCalibrationDataSetWinCtrl : BaseControl, IRecurSerializable
    {
        /// <summary>
        /// Used only by UpdateChart, as the node count for sampling each linearization function.
        /// </summary>
        private const int NumOfFctVal = 101;            //(101 = 0.01 step) number of function values on the range 0..1
        /// <summary>
        /// Suffix for the grid's reference-value column headers.
        /// </summary>
        private const string txt_LinCol = "lin";
        /// <summary>
        /// Suffix for scanned-value grid headers, scatter series names and the chart label.
        /// </summary>
        private const string txt_ScCol = "scan";

        private readonly UnitNumberChartWinCtrl unc_Chart;
        private readonly UnitNumberGridWinCtrl ung_Table;
        private readonly SplitContainerWinCtrl sc_Splitter;                    //containing chart and grid

        //-------------------------------------------

        private ColorCalibrationPoint[] ColorCalibrationPoints_ = new ColorCalibrationPoint[0];
        /// <summary>
        /// Indexed by ColorChannel and null until Assign or Clear runs; UpdateChart checks both the
        /// array and each entry for null.
        /// </summary>
        private ArrayOfAnyType<ColorChannel, IDifferentiableScalarFunction> ToLin;     //call update chart after change

        ///<summary>The ContextMenuStrip opening event.</summary>
        public System.ComponentModel.CancelEventHandler ContextMenuStrip_Opening;

        /// <summary>
        /// Persisted under key 11; with the default true, the identity line takes the first chart
        /// color.
        /// </summary>
        private bool ShowIdealLine_ = true;

        /// <summary>
        /// Defaults to the red, green and blue channels; persisted under key 12.
        /// </summary>
        private ColorChannel[] ColorChannels_ = ColorsRGB.RGB.ToColorChannels();

        /// <summary>
        /// Prepended to the chart color list only while the identity line is shown.
        /// </summary>
        private static Color ColorIdealLine = Color.DarkGray;

        //-------------------------------------------

        private bool SetObjectDataActive = false;               //true in the function SetObjectData
        /// <summary>
        /// Prevents UpdateChart from re-entering itself.
        /// </summary>
        private bool UpdateChartActive = false;             //true in UpdateChart

        //-------------------------------------------

        /// <summary>Creates a new ScannerColorCalibrationDataSetWinCtrl instance.</summary>
        public ScannerColorCalibrationDataSetWinCtrl()
        {
            //chart
            unc_Chart = new UnitNumberChartWinCtrl
            {
                DisplayMode = UnitNumberChartWinCtrl.DisplayModes.ChartOnly,
                LegendAlignment = UnitNumberChartWinCtrl.LegendAlignments.None,
                PointerMode = UnitNumberChartWinCtrl.PointerModes.None,
            };

            //grid
            ung_Table = new UnitNumberGridWinCtrl()
            {
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ColumnHeadersVisible = true,
                AllowUserToChangeNumberOfRows = true,
                ReadOnly = true,
                NumberFormatButtons = false,
            };

            //splitter
            sc_Splitter = new SplitContainerWinCtrl(SplitContainerWinCtrl.PanelOrientation.TopBottom, unc_Chart, ung_Table);

            //control
            Controls_Add(sc_Splitter);

            //events
            Load += UpdateControl;
            // UpdateControl only resizes the splitter to the client area, so both child controls
            // follow the control's size.
            SizeChanged += UpdateControl;
            // Forwards user splitter moves to SplitRatioChanged.
            sc_Splitter.SplitContainer.SplitterMoved += sc_Splitter_SplitContainer_SplitterMoved;
            // The handler clears and rebuilds the menu items on every opening.
            unc_Chart.ContextMenuStrip = ContextMenuStripNew(unc_Chart_ContextMenuStrip_Opening);
        }

        /// <summary>Writes all serializable class members to and info general data according to the prefix for serialization information "info" with the given "prefix".</summary>
        /// <remarks>This function's counterpart is the <see cref="SetObjectData(string, ISerializationInfo, IStreamingContext)"/> function.</remarks>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are built as prefix plus "_" plus a number; for prefix "C" they are "C_1" for
            // the chart, "C_2" for the grid, and "C_10", "C_11" and "C_12" for the values.
            // SetObjectData must use the same numbers.
            prefix += "_";

            unc_Chart.GetObjectData(prefix + 1.ToString(), info, context);
            ung_Table.GetObjectData(prefix + 2.ToString(), info, context);

            info.AddValue(prefix + 10.ToString(), sc_Splitter.SplitRatio);

            info.AddValue(prefix + 11.ToString(), ShowIdealLine_);

            // The channel array is stored as a ColorsRGB value cast to int; SetObjectData casts it
            // back and expands it with ToColorChannels.
            info.AddValue(prefix + 12.ToString(), (int)ColorChannels_.ToColorsRGB());
        }

        /// <summary>Reads all serializable class members from info according to the prefix for serialization information "info" with the given "prefix".</summary>
        /// <remarks>This function's counterpart is the <see cref="GetObjectData(string, ISerializationInfo, IStreamingContext)"/> function.</remarks>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // A nested call made while a restore is already running returns without reading
            // anything.
            if (SetObjectDataActive)
                return;

            try
            {
                SetObjectDataActive = true;

                // Paired with ResumeLayout in the finally block, so layout resumes even if a read
                // throws.
                SuspendLayout();

                prefix += "_";

                // Each child control reads its own keys under its sub-prefix, mirroring
                // GetObjectData.
                unc_Chart.SetObjectData(prefix + 1.ToString(), info, context);
                ung_Table.SetObjectData(prefix + 2.ToString(), info, context);

                sc_Splitter.SplitRatio = info.GetSingle(prefix + 10.ToString());

                // SetObjectDataActive is set here, so the setter skips its redraw but still raises
                // ShowIdealLineChanged when the value differs.
                ShowIdealLine = info.GetBoolean(prefix + 11.ToString());

                // The setter also skips its redraw here but still raises ColorChannelsChanged.
                ColorChannels = ((ColorsRGB)info.GetInt32(prefix + 12.ToString())).ToColorChannels();

                //finishing
                InvokeSmart((ss, ee) =>
                {
                    // One combined refresh once every restored value is in place.
                    UpdateChartAll();
                    UpdateGrid();
                });
            }
            finally
            {
                SetObjectDataActive = false;
                ResumeLayout();
            }

        }

        /// <summary>Gets/Privately sets the color calibration points.</summary>
        public ColorCalibrationPoint[] ColorCalibrationPoints
        {
            get { return ColorCalibrationPoints_; }
            private set
            {
                // A null value becomes an empty array, so UpdateChart and UpdateGrid can call
                // Convert on it without a null check.
                if (value == null)
                    value = new ColorCalibrationPoint[0];

                ColorCalibrationPoints_ = value;
            }
        }

        /// <summary>Call this function to assign color calibration point data to display.</summary>
        public void Assign(ColorCalibrationPoint[] ColorCalibrationPoints, ArrayOfAnyType<ColorChannel, IDifferentiableScalarFunction> ToLin, ColorChannel[] ColorChannels)
        {
            // ToLin and the points must be set before ColorChannels, because that setter redraws
            // the chart and grid from them. Setting channels last gives one redraw with all the
            // new data.
            this.ToLin = ToLin;

            this.ColorCalibrationPoints = ColorCalibrationPoints;

            this.ColorChannels = ColorChannels;
        }

        /// <summary>Call this function to clear color calibration data to an empty.</summary>
        public void Clear()
        {
            // An empty array rather than null, so UpdateChart finds no functions and plots no
            // curves; the selected channels are kept.
            ToLin = new ArrayOfAnyType<ColorChannel, IDifferentiableScalarFunction>();

            // Null goes through the setter and becomes an empty array.
            ColorCalibrationPoints = null;

            UpdateChartAll();
            UpdateGrid();
        }

        /// <summary>Gets/sets the split ratio.</summary>
        public float SplitRatio
        {
            get { return sc_Splitter.SplitRatio; }
            set { sc_Splitter.SplitRatio = value; }
        }

        /// <summary>Event raised when the ratio between the controls changes.</summary>
        public event EventHandler SplitRatioChanged;
        
        //--------------------------------------------------------------------

        /// <summary>Gets/sets whether the identity line is shown.</summary>
        public bool ShowIdealLine
        {
            get { return ShowIdealLine_; }
            set
            {
                // An unchanged value returns early, with no redraw and no event.
                if (ShowIdealLine_ == value) return;
                ShowIdealLine_ = value;
                // Only the chart is redrawn, because the grid does not show the identity line.
                if (!SetObjectDataActive) InvokeSmart((ss, ee) => UpdateChartAll());
                if (ShowIdealLineChanged != null) ShowIdealLineChanged(this, EventArgs.Empty);
            }
        }

        ///<summary>Event raised when the value of <see cref="ShowIdealLine"/> has changed.</summary>
        public event EventHandler ShowIdealLineChanged;

        //-----------

        /// <summary>Gets/sets the color channels to assign.</summary>
        public ColorChannel[] ColorChannels
        {
            get { return ColorChannels_; }
            set
            {
                // With an empty array, UpdateChart adds no series and UpdateGrid builds zero
                // columns.
                if (value == null)
                    value = new ColorChannel[0];

                ColorChannels_ = value;

                // There is no equality check, so every assignment redraws and raises the event,
                // even with the same array.
                if (!SetObjectDataActive)
                {
                    UpdateChartAll();
                    UpdateGrid();
                }

                if (ColorChannelsChanged != null) ColorChannelsChanged(this, EventArgs.Empty);
            }
        }

        ///<summary>Event raised when the value of <see cref="ColorChannels"/> has changed.</summary>
        public event EventHandler ColorChannelsChanged;

        //--------------------------------------------------------------------

        /// <summary>Gives access to the <see cref="UnitNumberGridWinCtrl"/> control.</summary>
        public UnitNumberGridWinCtrl UnitNumberGridWinCtrl { get { return ung_Table; } }

        /// <summary><inheritdoc cref="UnitNumberChartWinCtrl"/></summary>
        public UnitNumberChartWinCtrl UnitNumberChartWinCtrl { get { return unc_Chart; } }

        /// <summary>Gets/sets the title.</summary>
        public override string Text
        {
            // The title is shown on the grid's label.
            get { return ung_Table.Label.Text; }
            set { ung_Table.Label.Text = value; }
        }

        //--------------------------------------------------------------------

        /// <summary>Updates the control by calling all update functions.</summary>
        public void UpdateControl()
        {
            sc_Splitter.Size = ClientSize;
        }

        // ----------- update details

        private void UpdateControl(object sender, EventArgs e) { UpdateControl(); }

        //-----------

        private void UpdateChart()
        {
            // Set before the try block and cleared in finally, so a failed run does not block
            // later updates.
            if (UpdateChartActive)
                return;
            UpdateChartActive = true;

            try
            {
                // Removes the previous series values before they are re-added below.
                unc_Chart.DataSource_ValueClear();

                var CCP = this.ColorCalibrationPoints;
                var CCs = this.ColorChannels;

                if (CCs.Length != 0)
                {
                    Func<double, double> ToLin_Fct;

                    //calibration functions
                    if (ToLin != null && CCs.Filter(ccx => ToLin[ccx] != null).Length != 0)
                    {
                        // NumOfFctVal nodes over 0..1, which per the constant's comment means a
                        // 0.01 step.
                        double[] Nodes = RangeScalar.Zero2One.ToNodes(NumOfFctVal);

                        //ideal line
                        if (ShowIdealLine)
                            unc_Chart.DataSource_Value("Ideal line", Nodes, Nodes);

                        for (int k = 0; k < CCs.Length; k++)
                        {
                            // Channels without a function add no curve.
                            if (ToLin[CCs[k]] != null)
                            {
                                ToLin_Fct = ToLin[CCs[k]].Fct;
                                // The y values are the channel's function evaluated at each node.
                                unc_Chart.DataSource_Value(CCs[k].DisplayName(), Nodes, Nodes.Convert(dx => ToLin_Fct(dx)));
                            }
                        }
                    }

                    //color calibration data points
                    if (!CCP.IsNullOrEmpty())
                    {
                        Func<ColorF, double> ColorConverter;

                        for (int k = 0; k < CCs.Length; k++)
                        {
                            // Gives a function that extracts this channel's component from a
                            // ColorF.
                            ColorConverter = CCs[k].ToColorFFilter();
                            // Each point is plotted as its scanned value xVal against its
                            // reference value yRef for this channel.
                            unc_Chart.DataSource_Value(CCs[k].DisplayName() + " (" + txt_ScCol + ")",
                                                       CCP.Convert(ccpx => ColorConverter(ccpx.xVal)),
                                                       CCP.Convert(ccpx => ColorConverter(ccpx.yRef)), true);
                        }
                    }
                }

                InvokeSmart((ss, ee) => unc_Chart.DataSource_Update());
            }
            catch (Exception ex)
            {
                // Exceptions are reported through ExceptionRequest instead of being rethrown.
                ExceptionRequest("ScannerColorCalibrationDataSetWinCtrl.UpdateChart: Exception assigning chart data.", ex);
            }

            finally
            {
                UpdateChartActive = false;
            }
        }
        private void UpdateChart(object sender, EventArgs e) { UpdateChart(); }
        private void UpdateChartAll()
        {
            // The same unit is used for both axes, since both show color channel values.
            IUnit UnitLin = UnitSystem[UnitId.ColorChannel];

            unc_Chart.DataSource_Clear();
            unc_Chart.DataSource_Label(string.Empty, UnitLin, UnitLin, "scanned color", "linearized color", txt_ScCol, txt_LinCol);
            unc_Chart.DataSource_Range(RangeScalar.Zero2One,  RangeScalar.Zero2One);
            // For R, G, B with the identity line, the list is [DarkGray, R, G, B, R, G, B]. The
            // curves take the first run of channel colors and the scatter series reuse the same
            // colors in the appended run.
            unc_Chart.ColorsUserDef = (ShowIdealLine ? ColorChannels_.Convert(ccx => ccx.ToColor()).Insert(0, ColorIdealLine) : ColorChannels_.Convert(ccx => ccx.ToColor())).Append(ColorChannels_.Convert(ccx => ccx.ToColor()));
            unc_Chart.PointerMode = UnitNumberChartWinCtrl.PointerModes.None;

            // The labels, range and colors must be set before UpdateChart adds the series.
            UpdateChart();
        }

        //-----------

        private void UpdateGrid()
        {
            Func<ColorF, double> ColorConverter;

            ung_Table.DataSource_Clear();

            int k = 0;
            // There are two columns per channel, headed by the first character of the display
            // name. For example, a name starting with "R" gives "R scan" and "R lin".
            string[] Headers = new string[2 * ColorChannels.Length];
            for (int kk = 0; kk < ColorChannels.Length; kk++)
            {
                Headers[k++] = ColorChannels[kk].DisplayName()[0].ToString() + " " + txt_ScCol;
                Headers[k++] = ColorChannels[kk].DisplayName()[0].ToString() + " " + txt_LinCol;
            }

            // Columns are filled in header order: the even index holds xVal and the next one holds
            // yRef for the same channel.
            double[][] Values = new double[Headers.Length][]; 
            k = 0;

            for (int kk = 0; kk < ColorChannels.Length; kk++)
            {
                ColorConverter = ColorChannels[kk].ToColorFFilter();
                Values[k++] = ColorCalibrationPoints.Convert(ccpx => ColorConverter(ccpx.xVal));
                Values[k++] = ColorCalibrationPoints.Convert(ccpx => ColorConverter(ccpx.yRef));
            }

            InvokeSmart((ss, ee) =>
            {
                // Every column gets the same color channel unit.
                ung_Table.DataSource_Set(Headers, (new IUnit[Headers.Length]).AssignConst(UnitSystem[UnitId.ColorChannel]), Values);
            });
        }

        //-------------------------------------------

        // context menu strips
        private void unc_Chart_ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var Items = (sender as ContextMenuStrip).Items;
            // The menu is rebuilt from scratch each time it opens.
            Items.Clear();

            // The unit selector comes first, then a separator if there are items, then the
            // copy-chart entry.
            Items.UnitSelectorAdd(Items.Count, true, UnitSystem[UnitId.ColorChannel]);

            Items.SeparatorAddIfNonEmpty();
            unc_Chart.AddMenuItem_CopyChart(Items);

            // External handlers run after the built-in items are added, so they can append to or
            // change the menu.
            if (ContextMenuStrip_Opening != null) ContextMenuStrip_Opening(sender, e);

            // An empty menu is cancelled instead of being shown.
            if (Items.Count == 0) e.Cancel = true;
        }
        private void ung_Table_ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // No items are added here; only external handlers fill this menu.
            var Items = (sender as ContextMenuStrip).Items;

            if (ContextMenuStrip_Opening != null) ContextMenuStrip_Opening(sender, e);

            if (Items.Count == 0) e.Cancel = true;
        }

        //-------------------------------------------

        private void sc_Splitter_SplitContainer_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // Raised only from the splitter's SplitterMoved event.
            if (SplitRatioChanged != null) SplitRatioChanged(this, EventArgs.Empty);
        }
    }

    // -------------------------------
}
