using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Basics;
using Numerics;
using Resources;

namespace BasicsWinCtrl
{

    /// <summary>
    /// WinControl for display and modification of parameterized object, i.e. objects derived from <see cref="Numerics.IParameterizedObject"/>.
    /// </summary>
    /// <seealso cref="System.Windows.Forms.UserControl" />
    /// <seealso cref="Basics.IRecurSerializable" />
    public class ParameterizedObjectGridWinCtrl : BaseControl, IRecurSerializable
    {

        /// <summary>
        /// Read only string column header with description, data: <see cref="IParameterizedObject.Item_DoubleData_Description"/>.
        /// </summary>
        public static readonly string Column_Description = "Description";

        /// <summary>
        /// String column header with names, data: <see cref="IParameterizedObject.Item_DoubleData_Description"/>.
        /// </summary>
        public static readonly string Column_Record = "Record";

        /// <summary>
        /// String column header, data: <see cref="IParameterizedObject.Item_DoubleData_Description"/>.
        /// </summary>
        public static readonly string Column_Record_Header = "Parameter";

        /// <summary>
        /// Double column header with settings, data: <see cref="IParameterizedObject.Item_DoubleData"/>.
        /// </summary>
        public static readonly string Column_Setting = "Setting";

        /// <summary>
        /// Double column header, data: <see cref="IParameterizedObject.Item_DoubleData"/>.
        /// </summary>
        public static readonly string Column_Setting_Header = "Value";

        /// <summary>
        /// Boolean column header with  either a value of <c>false</c> or <c>true</c> to activate or deactivate
        /// the corresponding element indicated by <see cref="Item_DoubleData_Active"/>.
        /// </summary>
        public static readonly string Column_Activated = "Activated";

        /// <summary>
        /// String column header with no header text.
        /// </summary>
        public static readonly string Column_Activated_Header = string.Empty;

        /// <summary>
        /// Read only string column header with sources reference.
        /// </summary>
        public static readonly string Column_Record_DataRef = "data source";

        /// <summary>
        /// Read only string column header with <see cref="ObjectBase.Origin"/> information
        /// consisting of machine name, user name, date and time stamp.
        /// </summary>
        public static readonly string Column_Record_Origin = "origin";

        /// <summary>
        /// Help text for <see cref="IOrigin.DataRef"/> column.
        /// </summary>
        public static readonly string Help_DataRef = "Data source reference.";

        /// <summary>
        /// Help text for <see cref="Basics.ObjectBase.Origin"/> column.
        /// </summary>
        public static readonly string Help_Origin = "Origin of the data object consisting of machine name, user name, date and time stamp. " + "\n" +
                                                    "Origin data are read only.";


        private static string nl = System.Environment.NewLine;

        /// <summary>
        /// <see cref="Basics.HistoryBuffer{T}"/> of string objects which keeps track of recently input <see cref="IOrigin.DataRef"/> entries.
        /// </summary>
        public static HistoryBuffer<string> DataRef_History = new HistoryBuffer<string>();


        /// <summary>
        /// For internal use: Converts given <see cref="double"/> array to string
        /// and returns it as <see cref="string"/> in a new line separated format.
        /// </summary>
        /// <param name="dbl">given <see cref="double"/> array, e.g. from <see cref="Numerics.IParameterizedObject.DoubleData"/></param>
        /// <returns>new line separated string</returns>
        static public string CsvFromDouble(params double[] dbl)
        {
            // Null and empty input both give an empty string.
            string s = string.Empty;
            if (dbl == null) return s;
            if (dbl.Length == 0) return s;
            // Values use the current culture's ToString, matching double.TryParse in CsvToDouble,
            // so copy and paste round-trip on the same machine. No trailing newline is written.
            s = dbl[0].ToString();
            for (int i = 1; i < dbl.Length; i++)
                s += nl + dbl[i].ToString();
            return s;
        }

        /// <summary>
        /// Converts given tab or new line separated <see cref="string"/> to a <see cref="double"/> array and returns it (int-entries are not taken into account).
        /// </summary>
        /// <param name="str">string representation of a list of <see cref="double"/> separated e.g. by tabs or new lines</param>
        /// <returns>converted <see cref="double"/> array</returns>
        static public double[] CsvToDouble(string str, bool RemoveEmptyEntries)
        {
            if (str == null) return null;
            // Rows are split only on Environment.NewLine, so text that uses a different line break
            // than the current platform stays one row and yields at most one value.
            string[] rows = str.Split(new string[] { nl }, StringSplitOptions.None);
            string[] strs;
            ArrayList dblArrL = new ArrayList();
            double dbl = double.NaN;
            bool foundvalid = false;
            for (int i = 0; i < rows.Length; i++)
            {
                // Tabs separate cells within a row; empty cells are dropped, so "\t\t5" still
                // yields 5.
                dbl = double.NaN;
                strs = rows[i].Trim().Split(new string[] { "\t" }, StringSplitOptions.RemoveEmptyEntries); // should be only one element
                for (int j = 0; j < strs.Length; j++)
                {
                    if (double.TryParse(strs[j], out dbl))
                    {
                        dblArrL.Add(dbl);
                        foundvalid = true;
                        // Only the first parsable cell of a row is taken, so a row "1\t2"
                        // contributes 1 and one row always maps to one parameter.
                        break; // any further attempt would be invalidating
                    }
                    // A cell that fails to parse leaves dbl as NaN, which marks the row as having
                    // no value for the check below.
                    dbl = double.NaN;
                }
                // A NaN placeholder is added only after the first valid number. Leading rows
                // without a value are dropped, while gaps inside the list keep their position, so
                // pasted values stay aligned with parameter indices. Example: "1\nx\n2" gives [1,
                // NaN, 2], or [1, 2] with RemoveEmptyEntries.
                if ((dblArrL.Count > 0) && double.IsNaN(dbl) && !RemoveEmptyEntries)
                    dblArrL.Add(double.NaN);
            }
            // A null return, not an empty array, means the text held no number at all; callers
            // test for null.
            if (!foundvalid) return null;
            while (double.IsNaN((double)dblArrL[dblArrL.Count - 1])) dblArrL.RemoveAt(dblArrL.Count - 1);
            return dblArrL.ToArray(typeof(double)) as double[];
        }





        /// <summary>
        /// Index of row reflecting <see cref="IOrigin.DataRef"/>
        /// with <see cref="Column_Record"/> and <see cref="Column_Setting"/> column.
        /// </summary>
        private int idx_DataRef = -1;

        /// <summary>
        /// Index of row reflecting <see cref="Basics.ObjectBase.Origin"/>
        /// with <see cref="Column_Record"/> and <see cref="Column_Setting"/> column.
        /// </summary>
        private int idx_Origin = -1;

        /// <summary>
        /// Index of column <see cref="Column_Setting"/>
        /// </summary>
        private int idx_Column_Setting = -1;

        /// <summary>
        /// Index of column <see cref="Column_Activated"/>
        /// </summary>
        private int idx_Column_Active = -1;




        /// <summary>
        /// <see cref="System.Windows.Forms.DataGridView"/> to display and modify values of underlying <see cref="IParameterizedObject"/>.
        /// </summary>
        private DataGridView dgv_Data;

        /// <summary>
        /// Spin buttons to change the number format of the selected double value.
        /// </summary>
        private UnitFormatSpinButtonWinCtrl ufsb_Digits;

        /// <summary>
        /// Use the background color of this <see cref="ParameterizedObjectGridWinCtrl"/> as the grid background color in case no value is assigned to grid background color.
        /// </summary>
        private bool BackColorUsedForGridBackgroundColor_ = true;



        /// <summary>
        /// Surrounding labelled control holding the grid, the number format buttons and the caption.
        /// </summary>
        private BaseControlLabelled bcl_Data;

        /// <summary>
        /// Data displayed and modified by this <see cref="ParameterizedObjectGridWinCtrl"/>.
        /// </summary>
        private IParameterizedObject Data_ = null;


        /// <summary>
        /// Units for numbers, 
        /// updated by <see cref="UpdateUnits"/>,
        /// read only.
        /// </summary>
        IUnit[] Units = new IUnit[0];

        /// <summary>
        /// Unit of numbers to be displayed with numbers and returned as values: true.
        /// Current unit of numbers to be displayed without unit but returned as values in <see cref="IUnit.Standard"/>: false.
        /// The digital input of values are always interpreted in the current <see cref="IUnit"/>.
        /// </summary>
        private bool NumberWithUnit_ = true;

        /// <summary>
        /// Numbers are displayed with all digits if <c>true</c>,
        /// otherwise in the format of the current <see cref="IUnitCast"/>.
        /// </summary>
        private bool NumberWithAllDigits_ = false;


        /// <summary>
        /// Passed on parsing input values to allow a change of the current <see cref="IUnitCast"/>.
        /// </summary>
        private bool UnitChangeOnInput_ = false;


        /// <summary>
        /// Show value in tooltip in <see cref="IUnitCast"/> format>.
        /// </summary>
        private UnitLabelToolTip UnitLabelToolTip_ = UnitLabelToolTip.FullNumberCurrentUnit;


        /// <see cref="NumberFormatButtons"/>
        private bool NumberFormatButtons_ = false;


        /// <see cref="ColumnWithActiveFlag"/>
        private bool ColumnWithActiveFlag_ = false;


        /// <summary>
        /// Determines whether to show items in <see cref="IParameterizedObject.Item_DoubleData"/>.
        /// If <c>false</c>, then there will be no corresponding rows in the table.
        /// </summary>
        private bool ShowDoubleData_ = true;

        /// <summary>
        /// Determines whether to show items in <see cref="IParameterizedObject.Item_IntData"/>.
        /// If <c>false</c>, then there will be no corresponding rows in the table.
        /// </summary>
        private bool ShowIntData_ = true;

        /// <summary>
        /// Determines whether to show items in <see cref="IOrigin.DataRef"/>.
        /// If <c>false</c>, then there will be no corresponding row in the table.
        /// </summary>
        private bool ShowObjReference_ = true;


        private bool ReadOnly_ = true;

        /// <summary>
        /// Determines whether to capitalize first letter in <see cref="IParameterizedObject.Item_DoubleData_Description"/>
        /// and <see cref="IParameterizedObject.Item_IntData_Description"/>.
        /// </summary>
        private bool CapitalizeFirst_ = true;



        /// <summary>
        /// Indices of return values of the associated <see cref="IParameterizedObject"/>.
        /// </summary>
        private int idx0_double = -1, idx0_int = -1, idx0_ref = -1;


        /// <summary>
        /// Minimum number of additional lines if <see cref="HeightAutoAdapt"/> is true.
        /// </summary>
        private int HeightAutoAdapt_MinLines_ = 3;

        /// <summary>
        /// Maximum number of additional lines if <see cref="HeightAutoAdapt"/> is true.
        /// </summary>
        private int HeightAutoAdapt_MaxLines_ = 999;


        /// <summary>
        /// Lock object for table updates and formatting.
        /// </summary>
        private object DataLock = new object();

        /// <summary>
        /// <c>true</c> while <see cref="UpdateControl()"/> is running.
        /// </summary>
        private bool UpdateControlActive = false;

        /// <summary>
        /// <c>true</c> while <see cref="UpdateData(bool)"/> is running.
        /// </summary>
        private bool UpdateDataActive = false;


        /// <summary>
        /// Used in <see cref="dgv_Data_Columns_ContextMenuStrip_Opening(object, CancelEventArgs)"/>
        /// if <c>true</c> then the number options are added to the context menu items.
        /// </summary>
        private bool ContextMenuStrip_OfferDoubleOptions_ = true;

        public ParameterizedObjectGridWinCtrl()
        {
            #region Set up Controls

            dgv_Data = new DataGridView
            {
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
                ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Raised,
                AllowUserToAddRows = false, 
                AllowUserToDeleteRows = false,
                AllowUserToOrderColumns = false,
                BorderStyle = BorderStyle.Fixed3D,
                ShowRowErrors = true,
                ShowCellErrors = true,
                SelectionMode = DataGridViewSelectionMode.CellSelect,
                ReadOnly = ReadOnly,
                AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCells,
                RowHeadersVisible = false,
                ColumnHeadersVisible = false
            };

            ufsb_Digits = new UnitFormatSpinButtonWinCtrl
            {
                Orientation = Orientation.Horizontal,
                AutoAdjustMode = SpinButtonWinCtrl.AutoAdjustModes.Height
            };

            bcl_Data = new BaseControlLabelled(dgv_Data, ufsb_Digits)
            {
                HeightAutoAdapt = true,
                LabelCounterWinCtrl_Hide = true
            };

            Controls_Add(bcl_Data);


            // The initial size is 60 percent of the primary screen's width and 50 percent of its
            // height; it is changed again when the height adapts.
            this.Size = new Size((int)(Screen.PrimaryScreen.Bounds.Width * 0.6f), (int)(Screen.PrimaryScreen.Bounds.Height * 0.5f));

            // The menu is created with an opening handler that fills it each time it opens.
            dgv_Data.ContextMenuStrip = ContextMenuStripNew(dgv_Data_Columns_ContextMenuStrip_Opening);

            this.SizeChanged += new EventHandler(UpdateControl);
            this.Load += new EventHandler(UpdateControl);
            this.FontChanged += new EventHandler(UpdateFont);
            this.FontLabelChanged += new EventHandler(UpdateFont);
            this.ForeColorChanged += new EventHandler(UpdateColor);
            this.BackColorChanged += new EventHandler(UpdateColor);
            // A change of unit system or watched units changes how values are displayed, so units,
            // tooltips and painting are refreshed.
            this.UnitsWatchedStandardChanged += (object s, EventArgs e) => { UpdateUnits(); UpdateToolTipText(); dgv_Data.Invalidate(); };
            this.UnitSystemChanged += (object s, EventArgs e) => { UpdateUnits(); UpdateToolTipText(); dgv_Data.Invalidate(); };
            dgv_Data.CellClick += new DataGridViewCellEventHandler(dgv_Data_CellClick);
            dgv_Data.CellValueChanged += new DataGridViewCellEventHandler(dgv_Data_CellValueChanged);
            dgv_Data.CellFormatting += new DataGridViewCellFormattingEventHandler(dgv_Data_CellFormatting);
            dgv_Data.CellParsing += new DataGridViewCellParsingEventHandler(dgv_Data_CellParsing);
            dgv_Data.CellBeginEdit += new DataGridViewCellCancelEventHandler(dgv_Data_CellBeginEdit);
            dgv_Data.CellPainting += new DataGridViewCellPaintingEventHandler(dgv_Data_CellPainting);
            dgv_Data.DataError += new DataGridViewDataErrorEventHandler(dgv_Data_DataError);
            dgv_Data.MouseEnter += new EventHandler(UpdateToolTipText);
            UpdateColor();
            // Point.Empty means the current cell decides which row is selected.
            UpdateNumberFormatButtons(Point.Empty);

            #endregion
        }





        #region IRecurSerializable

        /// <summary>
        /// Retrieves the object data.
        /// </summary>
        /// <param name="prefix">The prefix to distinguish between serialized data of a parent and <c>this</c> object.</param>
        /// <param name="info"> An object that holds information required to serialize the object.</param>
        /// <param name="context">The context representing the source and destination for the serialized or deserialized data.</param>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are the prefix, "_" and a fixed number. Stored data depends on these numbers,
            // so they must stay the same in GetObjectData and SetObjectData.
            prefix += "_";
            info.AddValue(prefix + 11.ToString(), BackColorUsedForGridBackgroundColor_);
            info.AddValue(prefix + 12.ToString(), NumberWithAllDigits_);
            info.AddValue(prefix + 13.ToString(), NumberWithUnit_);
            info.AddValue(prefix + 14.ToString(), (int)UnitLabelToolTip_);
            info.AddValue(prefix + 15.ToString(), NumberFormatButtons_);
        }

        /// <summary>
        /// Set the data from the serialized object.
        /// </summary>
        /// <param name="prefix">The prefix to distinguish between serialized data of a parent and <c>this</c> object.</param>
        /// <param name="info">An object that holds information required to serialize the object.</param>
        /// <param name="context">The context representing the source and destination for the serialized or deserialized data.</param>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            BackColorUsedForGridBackgroundColor_ = info.GetBoolean(prefix + 11.ToString());
            NumberWithAllDigits_ = info.GetBoolean(prefix + 12.ToString());
            NumberWithUnit_ = info.GetBoolean(prefix + 13.ToString());
            UnitLabelToolTip_ = (UnitLabelToolTip)info.GetInt32(prefix + 14.ToString());
            NumberFormatButtons_ = info.GetBoolean(prefix + 15.ToString());

            // After loading the settings, the table and buttons are refreshed so that the loaded
            // settings show.
            UpdateData(true);
            UpdateNumberFormatButtons(Point.Empty);
        }

        #endregion





        /// <summary>
        /// Data displayed and modified by <see cref="ParameterizedObjectGridWinCtrl"/>.
        /// </summary>
        public IParameterizedObject Data
        { get { return Data_; } set { if (Data_ != null) Data_.DataLengthChanged -= Data_DataLengthChanged; Data_ = value; if (Data_ != null) { UnitsWatched = Data.DoubleUnitId; Data_.DataLengthChanged += Data_DataLengthChanged; } else { UnitsWatched = null; } UpdateData(true); if (DataChanged != null) DataChanged(this, EventArgs.Empty);  if (DataContentChanged != null) DataContentChanged(this, EventArgs.Empty); } }
        /// <summary>
        /// Handles underlying <see cref="Data"/> length changes.
        /// </summary>
        private void Data_DataLengthChanged(object sender, EventArgs e)
        { 
            // A length change invalidates the row layout, so the table is rebuilt, not just
            // refreshed.
            UpdateData(true);
        }
        /// <summary>
        /// Fires whenever the underlying <see cref="Data"/> is newly assigned. 
        /// </summary>
        public event EventHandler DataChanged;
        /// <summary>
        /// Fires whenever the content of underlying <see cref="Data"/> is changed by the user via <see cref="ParameterizedObjectGridWinCtrl"/>. 
        /// </summary>
        public event EventHandler DataContentChanged;
        /// <summary>
        /// Used to validate input values.
        /// </summary>
        /// <returns>If valid values to be read into the <see cref="Data"/> <see cref="Numerics.IParameterizedObject"/> have been set, <c>true</c> and otherwise <c>false</c>.</returns>
        public bool DataValid()
        {
            // Without Data nothing is valid. Any cell with error text, no value or NaN makes the
            // whole table invalid.
            if (Data == null) return false;
            int c = dgv_Data.Rows.Count;
            for (int i = 0; i < c; i++)
            {
                if (dgv_Data[Column_Setting, i].ErrorText.Length > 0 || dgv_Data[Column_Setting, i].Value == null) return false;
                if (dgv_Data[Column_Setting, i].Value is double)
                {
                    if (double.IsNaN((double)dgv_Data[Column_Setting, i].Value)) return false;
                }
            }
            return true;
        }



        /// <summary>
        /// Determines whether to show items in <see cref="IParameterizedObject.Item_DoubleData"/>.
        /// If <c>false</c>, then there will be no corresponding rows in the table.
        /// </summary>
        public bool ShowDoubleData
        {
            get { return ShowDoubleData_; } set { if (ShowDoubleData_ == value) return; ShowDoubleData_ = value; UpdateData(true); if (ShowDoubleDataChanged != null) ShowDoubleDataChanged(this, EventArgs.Empty); }
        }
        /// <summary>
        /// Fires whenever the <see cref="ParameterizedObjectGridWinCtrl.ShowDoubleData"/> <see cref="bool"/> switches. 
        /// </summary>
        public event EventHandler ShowDoubleDataChanged;



        /// <summary>
        /// Determines whether to show items in <see cref="IParameterizedObject.Item_IntData"/>.
        /// If <c>false</c>, then there will be no corresponding rows in the table.
        /// </summary>
        public bool ShowIntData
        {
            get { return ShowIntData_; } set { if (ShowIntData_ == value) return; ShowIntData_ = value; UpdateData(true); if (ShowIntDataChanged != null) ShowIntDataChanged(this, EventArgs.Empty); }
        }
        /// <summary>
        /// Fires whenever the <see cref="ParameterizedObjectGridWinCtrl.ShowIntData"/> <see cref="bool"/> switches. 
        /// </summary>
        public event EventHandler ShowIntDataChanged;


        /// <summary>
        /// Determines whether to show items in <see cref="IOrigin.DataRef"/>.
        /// If <c>false</c>, then there will be no corresponding row in the table.
        /// </summary>
        public bool ShowObjReference
        {
            get { return ShowObjReference_; }
            set { if (ShowObjReference_ == value) return; ShowObjReference_ = value; UpdateData(true); if (ShowObjReferenceChanged != null) ShowObjReferenceChanged(this, EventArgs.Empty); }
        }
        /// <summary>
        /// Fires whenever the <see cref="ParameterizedObjectGridWinCtrl.ShowObjReference"/> <see cref="bool"/> switches. 
        /// </summary>
        public event EventHandler ShowObjReferenceChanged;




        /// <summary>
        /// Indicates, whether the items are read only.
        /// </summary>
        public bool ReadOnly
        {
            get { return ReadOnly_; }
            set { if (ReadOnly_ == value) return; ReadOnly_ = value; dgv_Data.ReadOnly = ReadOnly_; if (ReadOnlyChanged != null) ReadOnlyChanged(this, EventArgs.Empty); }
        }
        /// <summary>
        /// Fires whenever the <see cref="ParameterizedObjectGridWinCtrl.ReadOnly"/> changes.
        /// </summary>
        public event EventHandler ReadOnlyChanged;






        /// <summary>
        /// Caption label above the table.
        /// </summary>
        public System.Windows.Forms.Label Label { get { return bcl_Data.Label; } }





        /// <summary>
        /// Defines the tool tip display in tool tip string, see <see cref="UnitLabelToolTip_Names"/>.
        /// </summary>
        public UnitLabelToolTip UnitLabelToolTip
        { get { return UnitLabelToolTip_; } set { if (UnitLabelToolTip_ == value) return; UnitLabelToolTip_ = value; UpdateToolTipText(); if (UnitLabelToolTipChanged != null) UnitLabelToolTipChanged(this, EventArgs.Empty); } }
        /// <summary>
        /// Fires whenever tool tip <see cref="Enum"/> <see cref="UnitLabelToolTip"/> changes. 
        /// </summary>
        public event EventHandler UnitLabelToolTipChanged;





        /// <summary>
        /// Copies number display settings from another <see cref="ParameterizedObjectGridWinCtrl"/> to this one.
        /// After copying to be readjusted by <see cref="UpdateControl"/> or <see cref="UpdateData(bool)"/>.
        /// </summary>
        /// <param name="From">Other <see cref="ParameterizedObjectGridWinCtrl"/> to copy from.</param>
        public void CopySettingsFrom(ParameterizedObjectGridWinCtrl From)
        {
            this.NumberWithUnit_ = From.NumberWithUnit_;
            this.NumberWithAllDigits_ = From.NumberWithAllDigits_;
            this.UnitChangeOnInput_ = From.UnitChangeOnInput_;
        }




        #region VisualProperties




        /// <summary>
        /// Gets or sets a value indicating whether the background color of this <see cref="ParameterizedObjectGridWinCtrl"/>
        /// shall be used as the grid background color in case no value is assigned to the grid background color.
        /// </summary>
        /// <value><c>true</c> background color of this <see cref="ParameterizedObjectGridWinCtrl"/> is used as the grid background color, otherwise <c>false</c>.</value>
        public virtual bool BackColorUsedForGridBackgroundColor
        {
            set { if (BackColorUsedForGridBackgroundColor_ == value) return; BackColorUsedForGridBackgroundColor_ = value; UpdateColor(); }
            get { return BackColorUsedForGridBackgroundColor_; }
        }


        /// <summary>
        /// Column with activation values and its column headers and row headers are visible if <c>true</c>.
        /// </summary>
        public bool ColumnWithActiveFlag
        {
            set
            {
                if (ColumnWithActiveFlag_ == value) return; ColumnWithActiveFlag_ = value;
                // The column exists only after the first renewal of the table; before that only
                // the flag is stored.
                if (dgv_Data.Columns[Column_Activated] != null)
                    dgv_Data.Columns[Column_Activated].Visible = ColumnWithActiveFlag_ && ShowDoubleData;
                if (ColumnWithActiveFlagChanged != null) ColumnWithActiveFlagChanged(this, EventArgs.Empty);
            }
            get { return ColumnWithActiveFlag_; }
        }
        /// <summary>
        /// Fires whenever <see cref="ColumnWithActiveFlag"/> changes. 
        /// </summary>
        public event EventHandler ColumnWithActiveFlagChanged;



        /// <summary>
        /// Controls whether to show the unit with number.
        /// If <code>true</code> then unit is show always with number.
        /// If <code>false</code> no unit is shown, but values are returned in internal <see cref="IUnitCast"/> of their <see cref="IUnit"/>.
        /// The input of values are always based upon the current <see cref="IUnit"/> format.
        /// </summary>
        public bool NumberWithUnit
        { get { return NumberWithUnit_; } set { if (NumberWithUnit_ == value) return; NumberWithUnit_ = value; UpdateData(false); if (NumberWithUnitChanged != null) NumberWithUnitChanged(this, EventArgs.Empty); } }
        /// <summary>
        /// Fires whenever <see cref="NumberWithUnit"/> changes. 
        /// </summary>
        public event EventHandler NumberWithUnitChanged;



        /// <summary>
        /// Controls whether to show the number with all digits (e.g. frequency of the photon blue: 659.05 THz)
        /// or with defined resolution when in <see cref="NumberFormatButtons"/> mode (e.g. wavelength of the photon red: 650.000 nm).
        /// </summary>
        public bool NumberWithAllDigits
        { get { return NumberWithAllDigits_; } set { if (NumberWithAllDigits_ == value) return; NumberWithAllDigits_ = value; dgv_Data.Invalidate(); if (NumberWithAllDigitsChanged != null) NumberWithAllDigitsChanged(this, EventArgs.Empty); } }
        /// <summary>
        /// Fires whenever <see cref="NumberWithAllDigits"/> changes. 
        /// </summary>
        public event EventHandler NumberWithAllDigitsChanged;



        /// <summary>
        /// Indicates whether to show spin buttons for the digit count.
        /// </summary>
        public bool NumberFormatButtons
        { get { return NumberFormatButtons_; } set { if (NumberFormatButtons_ == value) return; NumberFormatButtons_ = value; UpdateNumberFormatButtons(Point.Empty); UpdateControl(); if (NumberFormatButtonsChanged != null) NumberFormatButtonsChanged(this, EventArgs.Empty); } }
        /// <summary>
        /// Fires whenever <see cref="NumberFormatButtons"/> changes. 
        /// </summary>
        public event EventHandler NumberFormatButtonsChanged;



        /// <summary>
        /// Targets the underlying <see cref="DataGridView"/>.
        /// </summary>
        public DataGridView DataGridView { get { return dgv_Data; } }


        /// <summary>
        /// First letter in <see cref="IParameterizedObject.Item_DoubleData_Description"/>
        /// and <see cref="IParameterizedObject.Item_IntData_Description"/> capitalized if <c>true</c>.
        /// </summary>
        public bool CapitalizeFirst
        { get { return CapitalizeFirst_; } set { if (CapitalizeFirst_ == value) return; CapitalizeFirst_ = value; this.InvokeSmart(new EventHandler((object sender, EventArgs e)=> { UpdateData(true); })); if (CapitalizeFirstChanged != null) CapitalizeFirstChanged(this, EventArgs.Empty); } }
        /// <summary>
        /// Fires whenever <see cref="CapitalizeFirst"/> changes. 
        /// </summary>
        public event EventHandler CapitalizeFirstChanged;



        /// <summary>
        /// Gets and set whether column headers are visible.
        /// True: headers are visible.
        /// </summary>
        public bool ColumnHeadersVisible { get { return dgv_Data.ColumnHeadersVisible; } set { dgv_Data.ColumnHeadersVisible = value; } }

        /// <summary>
        /// Gets and set whether row headers are visible.
        /// True: headers are visible.
        /// </summary>
        public bool RowHeadersVisible { get { return dgv_Data.RowHeadersVisible; } set { dgv_Data.RowHeadersVisible = value; } }



        /// <summary>
        /// Lines considered as minimum, i.e. text box height is never below <code>HeightAutoAdapt_MinimumLines * height of single line</code>.
        /// </summary>
        public int HeightAutoAdapt_MinLines
        { get { return HeightAutoAdapt_MinLines_; } set { value = Math.Max(0, Math.Min(100, value)); if(HeightAutoAdapt_MinLines_ == value) return; HeightAutoAdapt_MinLines_ = value; if (HeightAutoAdapt) UpdateControl(); } }


        /// <summary>
        /// Lines considered as maximum, i.e. text box height is never above <code>HeightAutoAdapt_MaximumLines * height of single line</code>.
        /// </summary>
        public int HeightAutoAdapt_MaxLines
        { get { return HeightAutoAdapt_MaxLines_; } set { value = Math.Max(0, Math.Min(100, value)); if(HeightAutoAdapt_MaxLines_ == value) return; HeightAutoAdapt_MaxLines_ = value; if (HeightAutoAdapt) UpdateControl(); } }


        #endregion



        #region DataTable

        /// <summary>
        /// Creates a <see cref="System.Data.DataRow"/> and assigns given arguments.
        /// </summary>
        /// <param name="dt">Holding <see cref="System.Data.DataTable"/>.</param>
        /// <param name="record">String <see cref="object"/> for header column.</param>
        /// <param name="setting">Double or integer <see cref="object"/> for setting column.</param>
        /// <returns>Created <see cref="System.Data.DataRow"/>.</returns>
        System.Data.DataRow NewRow(System.Data.DataTable dt, string record, object setting, bool active)
        {
            System.Data.DataRow dr = dt.NewRow();
            dr[Column_Record] = record;
            dr[Column_Setting] = setting;
            dr[Column_Activated] = active;
            return dr;
        }


        /// <summary>
        /// Computes the minimum height of the control to display
        /// all rows in the data table.
        /// </summary>
        /// <returns>Minimum height in pixel.</returns>
        public int HeightAllRowsVisible()
        {
            return dgv_Data.HeightAllRowsVisible() + bcl_Data.LabelTotalHeight();
        }


        /// <summary>
        /// Computes the minimum height of the control to display
        /// a number of lines.
        /// </summary>
        /// <param name="lines">Desired number of lines.</param>
        /// <returns>Minimum height in pixel.</returns>
        public int HeightAllRowsVisible(int lines)
        {
            // A temporary grid with the same font and sample rows is used to measure the height,
            // so the result does not depend on the current content.
            DataGridView dgv = new DataGridView
            {
                Font = this.Font
            };

            var column = new DataGridViewTextBoxColumn
            {
                HeaderText = Column_Record_Header,
                Name = Column_Record,
                AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells,
                SortMode = DataGridViewColumnSortMode.NotSortable,
                ReadOnly = ReadOnly
            };

            dgv.Columns.Add(column);
            dgv.ColumnHeadersVisible = dgv_Data.ColumnHeadersVisible;

            for (int i = 0; i < lines; i++) dgv.Rows.Add(new object[] { "12345" });


            return dgv.HeightAllRowsVisible() + bcl_Data.LabelHeight(bcl_Data.Label.Text);
        }



        /// <summary>
        /// Arranges the labelled table within this control and adapts the heights.
        /// </summary>
        void UpdateControl()
        {
            // The flag blocks re-entry when setting the height raises SizeChanged, which calls
            // this method again.
            if (UpdateControlActive) return; // prevent recursion
            try
            {
                UpdateControlActive = true;
                this.SuspendLayout();

                bcl_Data.Location = new Point(0, 0);

                int labelHeight = bcl_Data.LabelHeight(bcl_Data.Label.Text);

                if (HeightAutoAdapt)
                {
                    int rowHeight = BaseControl.Graphics.MeasureString("123gpI", dgv_Data.Font).ToSize().Height + 4;
                    // The height of a real row is used when one exists; otherwise a single text
                    // line plus a margin is measured.
                    if (dgv_Data.Rows.Count > 0) rowHeight = dgv_Data.Rows[0].Height;

                    int minHeight = HeightAutoAdapt_MinLines * rowHeight + 2;
                    int maxHeight = HeightAutoAdapt_MaxLines * rowHeight + 2;

                    minHeight = 10; maxHeight = 2000;


                    dgv_Data.Height = Math.Max(dgv_Data.HeightAllRowsVisible(), minHeight);
                    bcl_Data.Size = new Size(this.ClientSize.Width, dgv_Data.Height + labelHeight);
                    // With automatic height the control takes its height from its content, so the
                    // size follows the rows.
                    this.Height = bcl_Data.Bottom;
                }
                else
                {
                    // Without automatic height, the grid fills the client area below the label.
                    dgv_Data.Height = this.ClientRectangle.Height - labelHeight;
                    bcl_Data.Size = this.ClientSize;
                }



            }
            finally
            {

                this.ResumeLayout();
                UpdateControlActive = false;

            }
        }
        private void UpdateControl(object s, EventArgs e) { UpdateControl(); }

        /// <summary>
        /// Updates background color of <see cref="dgv_Data"/>.
        /// </summary>
        void UpdateColor()
        {
            // The colour is made non-transparent before use as the grid background.
            dgv_Data.BackgroundColor = BackColorUsedForGridBackgroundColor_ ? this.BackColor.NonTranparent() : SystemColors.Window.NonTranparent();
            dgv_Data.ForeColor = SystemColors.WindowText;
            ufsb_Digits.Button_Less.BackColor = SystemColors.Control;
            ufsb_Digits.Button_More.BackColor = SystemColors.Control;
            ufsb_Digits.Button_Less.ForeColor = SystemColors.ControlText;
            ufsb_Digits.Button_More.ForeColor = SystemColors.ControlText;
        }

        private void UpdateColor(object sender, EventArgs e) { UpdateColor(); }


        /// <summary>
        /// Re-initializes <see cref="System.Data.DataTable"/> to represent current unit system and values, 
        /// neither <see cref="IParameterizedObject.DoubleUnitId"/> nor <see cref="IParameterizedObject.DoubleLength"/> must have been changed
        /// since last call of <see cref="UpdateData(bool)"/> with an argument of <c>true</c>.
        /// </summary>
        public void UpdateData()
        {
            UpdateData(false);
        }

        private void UpdateData(object sender, EventArgs e) { UpdateData(); }


        /// <summary>
        /// Updates <see cref="System.Data.DataTable"/> row values.
        /// </summary>
        /// <param name="RenewDataTable">If <c>true</c>, then <see cref="System.Data.DataTable"/> is deleted
        /// and -- dependent on the content of <see cref="ShowDoubleData"/>, <see cref="ShowIntData"/>
        /// and <see cref="ShowObjReference"/> -- it is newly initialized
        /// such as to reflect the underlying <see cref="ParameterizedObjectGridWinCtrl.Data"/> setup.
        /// If <c>false</c>, the existing <see cref="System.Data.DataTable"/> is used and
        /// its values are read from the underlying <see cref="ParameterizedObjectGridWinCtrl.Data"/> <see cref="IParameterizedObject"/>.
        /// </param>
        void UpdateData(bool RenewDataTable)
        {
            // This flag also silences CellParsing, CellValueChanged and CellFormatting. Cell
            // writes made while the table is filled must not be written back into Data or reported
            // as user changes.
            if (UpdateDataActive) return; // prevent recursion
            
            lock (DataLock)
            {
                UpdateDataActive = true;
                try
                {
                    if (RenewDataTable)
                    {
                        // The grid is detached before the new table is built, so it never binds to
                        // a half-filled table.
                        dgv_Data.DataSource = null;
                        // The table name only has to differ between renewals; it has no other use.
                        System.Data.DataTable dt = new System.Data.DataTable("data " + DateTime.Now.ToLongTimeString());
                        dt.Columns.Add(Column_Activated, typeof(bool));
                        dt.Columns.Add(Column_Record, typeof(string));
                        // The setting column is typed object because it holds double, int and
                        // string values in different rows.
                        dt.Columns.Add(Column_Setting, typeof(object));
                        if (Data_ != null)
                        {
                            if (ShowDoubleData && Data.DoubleLength > 0)
                            {
                                // Each section's start index is the row count before its rows are
                                // added. Rows are always ordered doubles, ints, then data source
                                // and origin. Example: 3 doubles and 2 ints give idx0_double 0,
                                // idx0_int 3, idx_DataRef 5, idx_Origin 6.
                                idx0_double = dt.Rows.Count;
                                int count = Data.DoubleLength;
                                string[] dbl_names = Data.DoubleName;
                                if(CapitalizeFirst) dbl_names = dbl_names.CapitalizeFirst();
                                double[] dbl_data = Data.DoubleData;
                                bool[] dbl_active = Data.DoubleActive;
                                // If the name, data or active arrays are shorter than
                                // DoubleLength, the problem is reported and no double rows are
                                // added.
                                if ((dbl_names.Length < count) || (dbl_data.Length < count) || dbl_active.Length < count)
                                {
                                    ExceptionRequest("ParameterizedObjectGridWinCtrl.UpdateData: " +
                                                    "IParameterizedObject object of the type '" + Data?.GetType()?.ToString() + "' has parameter size mismatch, " +
                                                    "DoubleLength = " + Data.DoubleLength.ToString() + ", " +
                                                    "Data.DoubleName.Length = " + Data.DoubleName.Length.ToString() + ", " +
                                                    "Data.DoubleData.Length = " + Data.DoubleData.Length.ToString() + ", " +
                                                    "Data.DoubleActive = " + Data.DoubleActive.Length.ToString() + "."
                                                    );
                                }
                                else
                                {
                                    for (int i = 0; i < count; i++)
                                    {
                                        dt.Rows.Add(NewRow(dt, dbl_names[i], dbl_data[i], dbl_active[i]));
                                    }
                                }
                            }
                            else idx0_double = -1;
                            if (ShowIntData && Data.IntLength > 0)
                            {
                                idx0_int = dt.Rows.Count;
                                int count = Data.IntLength;
                                string[] int_names = Data.IntName;
                                if(CapitalizeFirst) int_names = int_names.CapitalizeFirst();
                                int[] int_data = Data.IntData;

                                for (int i = 0; i < count; i++)
                                {
                                    // Int rows carry false in the activation column; formatting
                                    // and painting hide that checkbox for these rows.
                                    dt.Rows.Add(NewRow(dt, int_names[i], int_data[i], false));
                                }
                            }
                            else idx0_int = -1;
                            if (ShowObjReference)
                            {
                                idx0_ref = dt.Rows.Count;
                                dt.Rows.Add(NewRow(dt, CapitalizeFirst ? Column_Record_DataRef.CapitalizeFirst() : Column_Record_DataRef, Data.DataRef, false));
                                // Origin is always added directly after the data source row, and
                                // idx_Origin relies on that.
                                dt.Rows.Add(NewRow(dt, CapitalizeFirst ? Column_Record_Origin.CapitalizeFirst() : Column_Record_Origin, ((IOrigin)Data).Origin, false));

                                idx_DataRef = idx0_ref;
                                idx_Origin = idx_DataRef + 1;
                            }
                            else
                            {
                                idx_DataRef = -1;
                                idx_Origin = -1;
                                idx0_ref = -1;
                            }
                        }
                        else
                        {
                            idx0_double = -1; idx0_int = -1; idx0_ref = -1;
                        }
                        // Column settings can only be applied after binding, because the grid
                        // creates its columns from the table.
                        dgv_Data.DataSource = dt;

                        dgv_Data.Columns[Column_Record].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        dgv_Data.Columns[Column_Record].FillWeight = 75;
                        dgv_Data.Columns[Column_Record].ReadOnly = true;
                        dgv_Data.Columns[Column_Record].HeaderText = Column_Record_Header;

                        dgv_Data.Columns[Column_Setting].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        dgv_Data.Columns[Column_Setting].ReadOnly = false;
                        dgv_Data.Columns[Column_Setting].HeaderText = Column_Setting_Header;

                        dgv_Data.Columns[Column_Activated].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                        dgv_Data.Columns[Column_Activated].HeaderText = Column_Activated_Header;
                        dgv_Data.Columns[Column_Activated].Visible = ColumnWithActiveFlag_ && ShowDoubleData;
                        // Column indices are cached so the cell event handlers can compare indices
                        // instead of looking columns up by name.
                        idx_Column_Setting = dgv_Data.Columns[Column_Setting].Index;
                        idx_Column_Active = dgv_Data.Columns[Column_Activated].Index;
                    }
                    else
                    {
                        // Without renewal, values are written into the existing rows at the stored
                        // start indices. This requires that the lengths and the Show flags are
                        // unchanged since the last renewal.
                        if (Data_ != null)
                        {
                            if (ShowDoubleData && Data.DoubleLength > 0)
                            {
                                int c = Data.DoubleLength;
                                double[] td = Data.DoubleData;
                                bool[] ta = Data.DoubleActive;
                                for (int i = 0; i < c; i++)
                                {
                                    dgv_Data[Column_Activated, idx0_double + i].Value = ta[i];
                                    dgv_Data[Column_Setting, idx0_double + i].Value = td[i];
                                }

                            }
                            if (ShowIntData && Data.IntLength > 0)
                            {
                                int c = Data.IntLength;
                                int[] ti = Data.IntData;
                                for (int i = 0; i < c; i++)
                                {
                                    dgv_Data[Column_Setting, idx0_int + i].Value = ti[i];
                                }
                            }
                            if (ShowObjReference)
                            {
                                dgv_Data[Column_Setting, idx0_ref].Value = Data.DataRef;
                                dgv_Data[Column_Setting, idx0_ref + 1].Value = ((IOrigin)Data).Origin;
                            }
                        }
                    }
                    // update tool tips
                    if (Data_ != null)
                    {
                        // Item tooltips are cleared here; UpdateToolTipText fills them with
                        // descriptions and units afterwards.
                        if (ShowDoubleData) for (int i = 0; i < Data.DoubleLength; i++) dgv_Data[Column_Record, idx0_double + i].ToolTipText = "";
                        if (ShowIntData) for (int i = 0; i < Data.IntLength; i++) dgv_Data[Column_Record, idx0_int + i].ToolTipText = "";
                        if (ShowObjReference)
                        {
                            dgv_Data[Column_Record, idx_DataRef].ToolTipText = Help_DataRef;
                            dgv_Data[Column_Record, idx_Origin].ToolTipText = Help_Origin;
                        }
                        dgv_Data.ShowCellToolTips = true;
                        dgv_Data.ShowCellErrors = true;
                    }

                    // Units must be rebuilt after the rows, because formatting and tooltips index
                    // Units by row minus idx0_double.
                    UpdateUnits();
                    // The height depends on the row count, so it is adapted after every refresh.
                    if (HeightAutoAdapt) UpdateControl();
                }
                catch (Exception e)
                {
                    ExceptionRequest("ParameterizedObjectGridWinCtrl.UpdateData: Exception updating table data.", e);
                }
                finally
                {
                    UpdateDataActive = false;
                }
            }
        }


        #endregion






        #region CurrentUnitSystem

        /// <summary>
        /// Reassigns <see cref="ufsb_Digits"/> font.
        /// </summary>
        void UpdateFont()
        {
            ufsb_Digits.Font = this.FontLabel;
        }


        private void UpdateFont(object sender, EventArgs e) { UpdateFont(); }


        /// <summary>
        /// Updates <see cref="Units"/> array.
        /// </summary>
        private void UpdateUnits()
        {
            try
            {
                if (Data != null)
                {
                    IUnitId[] ids = Data.DoubleUnitId;
                    // Units runs parallel to the double parameters, so index i of Units belongs to
                    // row idx0_double + i.
                    Units = new IUnit[ids.Length];
                    for (int i = 0; i < Units.Length; i++)
                        Units[i] = UnitSystem[ids[i]];
                }
                else
                {
                    Units = new IUnit[0];
                }
            }
            catch (Exception e)
            {
                ExceptionRequest("ParameterizedObjectGridWinCtrl.UpdateUnits: Exception updating units.", e);
            }
        }

        /// <summary>
        /// Updates <see cref="UnitFormatSpinButtonWinCtrl"/> <see cref="UnitFormatSpinButtonWinCtrl.UnitId"/> 
        /// for the selected double value row and shows the number format buttons only if such a row is selected
        /// and <see cref="NumberFormatButtons"/> is <c>true</c>.
        /// </summary>
        /// <param name="MousePos">Screen position of mouse, or <see cref="Point.Empty"/> to use the current cell.</param>
        private void UpdateNumberFormatButtons(Point MousePos)
        {
            try
            {
                int SelectedRow = -1;
                if (MousePos != Point.Empty)
                {
                    MousePos = dgv_Data.PointToClient(MousePos);
                    SelectedRow = dgv_Data.HitTest(MousePos.X, MousePos.Y).RowIndex;
                }
                else
                {
                    DataGridViewCell cell = dgv_Data.CurrentCell;
                    if (cell != null) SelectedRow = cell.RowIndex;
                }

                bool DataSelected = false;

                if (idx0_double >= 0)
                {
                    if (SelectedRow >= idx0_double && SelectedRow < idx0_double + Data_.DoubleLength)
                    {
                        ufsb_Digits.UnitId = Units[SelectedRow - idx0_double].Id;
                        DataSelected = true;
                    }
                }

                // The format buttons are shown only when a double row is selected and
                // NumberFormatButtons is on.
                bcl_Data.LabelCounterWinCtrl_Hide = ((!DataSelected) || (!NumberFormatButtons_));
            }
            catch (Exception e)
            {
                ExceptionRequest("ParameterizedObjectGridWinCtrl.UpdateNumberFormatButtons: Exception formatting.", e);
            }
        }


        /// <summary>
        /// Updates <see cref="System.Windows.Forms.ToolTip"/> assigned to each <see cref="System.Data.DataTable"/> row.
        /// </summary>
        void UpdateToolTipText()
        {
            try
            {
                if (idx0_double >= 0)
                {
                    string[] strs = Data_.DoubleDataDescription;
                    IUnitId[] ids = Data_.DoubleUnitId;
                    // Tooltips are assigned only if all rows of the section exist, for example
                    // when the units change before the table is rebuilt.
                    if (idx0_double + strs.Length <= dgv_Data.RowCount)
                    {
                        for (int i = 0; i < strs.Length; i++)
                        {
                            UpdateDoubleCellToolTipText(i);
                            // The tooltip shows the description and the short name of the current
                            // unit.
                            dgv_Data[Column_Record, idx0_double + i].ToolTipText = strs[i] + nl + "unit: " + UnitSystem[ids[i]].Standard.ShortName;
                        }
                    }
                }
                if (idx0_int >= 0)
                {
                    string[] strs = Data_.IntDataDescription;
                    if (idx0_int + strs.Length <= dgv_Data.RowCount)
                    {
                        for (int i = 0; i < strs.Length; i++)
                            dgv_Data[Column_Record, idx0_int + i].ToolTipText = strs[i];
                    }

                }
                if (idx0_ref >= 0)
                {
                    dgv_Data[Column_Record, idx_DataRef].ToolTipText = Help_DataRef;
                    dgv_Data[Column_Record, idx_Origin].ToolTipText = Help_Origin;
                }
            }
            catch (Exception e)
            {
                ExceptionRequest("ParameterizedObjectGridWinCtrl.UpdateToolTipText: Exception assigning tool tips.", e);
            }

        }



        private void UpdateToolTipText(object ss, EventArgs ee) { UpdateToolTipText(); }


        /// <summary>
        /// Updates tool tip for double item in correspondent <see cref="System.Windows.Forms.DataGridViewCell"/>.
        /// </summary>
        /// <param name="idx">Item index in interval <code>[0..<see cref="IParameterizedObject.DoubleLength"/> - 1]</code></param>
        void UpdateDoubleCellToolTipText(int idx)
        {
            try
            {
                // Indices outside the data or the grid are skipped.
                if (idx < 0 || idx >= Data.DoubleLength || (idx0_double + idx >= dgv_Data.RowCount)) return;
                DataGridViewCell cell = dgv_Data[Column_Setting, idx0_double + idx];
                string ValueString = string.Empty;
                double value = (double)cell.Value;
                // NaN and infinite values cannot be converted, so they are shown as they are.
                if (double.IsNaN(value) || double.IsInfinity(value))
                {
                    cell.ToolTipText = ValueString + value.ToString();
                    return;
                }
                if (idx >= 0 && idx < Units.LengthSafe())
                {
                    IUnit unit = Units[idx];
                    IUnitCast us = unit.Standard;
                    string ttt = string.Empty;
                    switch (this.UnitLabelToolTip)
                    {
                        case UnitLabelToolTip.FullNumberCurrentUnit:
                            ttt += ValueString
                                + us.FromSI(value).ToString("g") + " " + us.ShortName;
                            break;
                        case UnitLabelToolTip.FullNumberAllUnits:
                            IUnitCast[] casts = unit.Casts;
                            ttt += ValueString
                                + us.FromSI(value).ToString("g") + " " + us.ShortName;
                            for (int i = 0; i < casts.Length; i++)
                            {
                                // The current unit is listed first, so it is skipped in the list
                                // of other units.
                                if (((IComparable)us).CompareTo(casts[i]) != 0)
                                    ttt += "\r\n = " + casts[i].FromSI(value).ToString("g") + " " + casts[i].ShortName;
                            }
                            break;
                        case UnitLabelToolTip.FormatedNumberAllUnits:
                            casts = unit.Casts;
                            ttt += ValueString
                                + us.FromSI(value).ToString(us.Format) + " " + us.ShortName;
                            for (int i = 0; i < casts.Length; i++)
                            {
                                if (((IComparable)us).CompareTo(casts[i]) != 0)
                                    ttt += "\r\n = " + casts[i].FromSI(value).ToString(casts[i].Format) + " " + casts[i].ShortName;
                            }
                            break;
                        default: break;
                    }
                    cell.ToolTipText = ttt;
                    dgv_Data[Column_Activated, cell.RowIndex].ToolTipText = (dgv_Data[Column_Record, cell.RowIndex].Value as string) + " activity flag";
                }
                else
                {
                    ExceptionRequest("ParameterizedObjectGridWinCtrl.UpdateDoubleCellToolTipText: " +
                                     "Index " + idx.ToString() + " out of range, " +
                                     "Units.Length = " + Units.LengthSafe().ToString() + ".");
                }
            }
            catch (Exception e)
            {
                ExceptionRequest("ParameterizedObjectGridWinCtrl.UpdateDoubleCellToolTipText: " +
                                 "Exception assigning tool tip for double value at index " + idx.ToString() + ".", e);
            }
        }



        #endregion








        #region SpreadsheetLikeHandling


        /// <summary>
        /// Adds entry "copy" menu items to given <see cref="ToolStripItemCollection"/>, see <see cref="AddMenuItem_Copy(ToolStripItemCollection, int)"/>
        /// with <see cref="int"/> parameter <c>-1</c>, which is interpreted as list's end position.
        /// </summary>
        /// <param name="tsic">List of menu items, the items are added at end of list.</param>
        /// <returns>Number of added items</returns>
        public virtual int AddMenuItem_Copy(ToolStripItemCollection tsic)
        {
            return AddMenuItem_Copy(tsic, -1);
        }


        /// <summary>
        /// Adds entry "copy" menu items to given <see cref="ToolStripItemCollection"/>, see <see cref="AddMenuItem_Copy(ToolStripItemCollection, int)"/> 
        /// and list's end position at which items are inserted.
        /// </summary>
        /// <param name="tsic">List of menu items, the items are added at end of list.</param>
        /// <param name="pos">Position to insert menu Items to, negative value denotes list's end.</param>
        /// <returns>Number of added items</returns>
        public virtual int AddMenuItem_Copy(ToolStripItemCollection tsic, int pos)
        {
            int InitItemCount = tsic.Count;
            if (pos < 0) pos = InitItemCount;
            if (Data != null)
            {
                if (dgv_Data.DataSource is System.Data.DataTable)
                {
                    tsic.Insert(pos++
                        , ToolStripMenuItemNew(Resources.Icons.PreDef.DocDouble.ToBitmap(ToolStripMenuItemIconSize), "Copy table"
                            , (s, e) => System.Windows.Forms.Clipboard.SetDataObject(DataGridWinCtrl.CsvFromDataTable(dgv_Data.DataSource as System.Data.DataTable), true)));
                    // The parameter copy holds only double values, one per line, in the format
                    // that the paste reads back.
                    if (Data.DoubleLength > 0)
                    {
                        tsic.Insert(pos++
                            , ToolStripMenuItemNew("Copy " + Data.DoubleLength.ToString() + " parameters"
                                , (s, e) => System.Windows.Forms.Clipboard.SetDataObject(CsvFromDouble(Data.DoubleData), true)));
                    }
                }
            }
            return tsic.Count - InitItemCount;
        }


        /// <summary>
        /// Adds entry "paste" menu items to given <see cref="ToolStripItemCollection"/>.
        /// </summary>
        /// <param name="idx_FirstParameterToPaste">Index of value in <see cref="IParameterizedObject.DoubleData"/> to paste last value
        /// from <see cref="IDataObject.Text"/> into.</param>
        /// <param name="tsic">List of menu items.</param>
        /// <returns>Number of added items</returns>
        public virtual int AddMenuItem_Paste(ToolStripItemCollection tsic, int idx_FirstParameterToPaste)
        {
            return AddMenuItem_Paste(tsic, idx_FirstParameterToPaste, -1);
        }
        /// <summary>
        /// Adds entry "paste" menu items to given <see cref="ToolStripItemCollection"/>.
        /// </summary>
        /// <param name="idx_FirstParameterToPaste">Index of value in <see cref="IParameterizedObject.DoubleData"/> to paste last value from <see cref="IDataObject.Text"/> into.</param>
        /// <param name="tsic">List of menu items.</param>
        /// <param name="pos">Position to insert menu items to, negative value denotes list's end.</param>
        /// <returns>Number of added items</returns>
        public virtual int AddMenuItem_Paste(ToolStripItemCollection tsic, int idx_FirstParameterToPaste, int pos)
        {
            int InitItemCount = tsic.Count;
            if (pos < 0) pos = InitItemCount;
            IDataObject dao = Clipboard.GetDataObject();
            // Pasting needs text on the clipboard, an editable grid, visible double rows and Data.
            if (dao.GetDataPresent(DataFormats.Text) && (!ReadOnly) && ShowDoubleData && (Data != null))
            {
                double[] dbl = CsvToDouble(dao.GetData(DataFormats.Text) as string, false);
                if (dbl != null)
                {
                    if (dbl.Length > 0)
                    {
                        // dd and dbl are captured when the menu opens, so the paste writes the
                        // clipboard content as it was then, not at click time.
                        double[] dd = Data.DoubleData;
                        // Only the overlapping length is pasted. Extra clipboard values or extra
                        // parameters are left out.
                        int Length = Math.Min(dd.Length, dbl.Length);
                        int cnt = 0;
                        // NaN placeholders keep their parameter's current value, so the count
                        // shown covers only values that actually change.
                        for (int i = 0; i < Length; i++) if (!double.IsNaN(dbl[i])) cnt++;
                        tsic.Insert(pos++, ToolStripMenuItemNew("Paste " + cnt.ToString() + " values", (s, e) =>
                        {
                            for (int i = 0; i < Length; i++) if (!double.IsNaN(dbl[i])) dd[i] = dbl[i];
                            Data.DoubleData = dd;
                            UpdateData(false);
                            if (DataContentChanged != null) DataContentChanged(this, EventArgs.Empty);
                        }));
                        // Index 0 is excluded because pasting at the first parameter is the same
                        // as the plain paste above.
                        if (idx_FirstParameterToPaste > 0 && idx_FirstParameterToPaste < dd.Length)
                        {
                            // Example: 5 parameters, start index 3 and 4 clipboard values give 2
                            // values pasted, into indices 3 and 4.
                            int LengthAt = Math.Min(dd.Length - idx_FirstParameterToPaste, dbl.Length);
                            cnt = 0;
                            for (int i = 0; i < LengthAt; i++) if (!double.IsNaN(dbl[i])) cnt++;
                            tsic.Insert(pos++, ToolStripMenuItemNew("Paste " + cnt.ToString() + " values at '" + Data.DoubleName[idx_FirstParameterToPaste] + "'", (s, e) =>
                            {
                                for (int i = 0; i < LengthAt; i++) if (!double.IsNaN(dbl[i])) dd[idx_FirstParameterToPaste + i] = dbl[i];
                                Data.DoubleData = dd;
                                UpdateData(false);
                                if (DataContentChanged != null) DataContentChanged(this, EventArgs.Empty);
                            }));
                        }
                    }
                }
            }
            return tsic.Count - InitItemCount;
        }




        /// <summary>
        /// Restricted values to zero by absolute value.
        /// </summary>
        double[] ZeroingLimits = 
        {
            0.3,
            0.1,
            30E-3,
            10E-3,
            3E-3,
            1E-3,
            3.0E-4,
            1.0E-4,
            3E-5,
            1E-5,
            3E-6,
            1E-6
        }; 




        /// <summary>
        /// Adds zeroing menu items to given <see cref="ToolStripItemCollection"/> for numerical values.
        /// </summary>
        /// <param name="SelectedRowIndex">Index of row desired to be zeroed, maybe -1 for none.</param>
        /// <param name="tsic">List of menu items.</param>
        /// <returns>Number of added items</returns>
        public virtual int AddMenuItem_Zeroing(ToolStripItemCollection tsic, int SelectedRowIndex)
        {
            return AddMenuItem_Zeroing(tsic, SelectedRowIndex, -1);
        }


        /// <summary>
        /// Adds zeroing menu items to given <see cref="ToolStripItemCollection"/> for numerical values.
        /// </summary>
        /// <param name="SelectedRowIndex">Index of row desired to be zeroed, maybe -1 for none.</param>
        /// <param name="tsic">List of menu items.</param>
        /// <param name="pos">Position to insert menu items to, negative value denotes list's end.</param>
        /// <returns>Number of added items</returns>
        public virtual int AddMenuItem_Zeroing(ToolStripItemCollection tsic, int SelectedRowIndex, int pos)
        {
            int InitItemCount = tsic.Count;
            if (pos < 0) pos = InitItemCount;
            // The local Data hides the property and is the array the menu actions modify. Every
            // closure shares this array as it was when the menu was built, and it is written back
            // as a whole.
            double[] Data = this.Data.DoubleData;
            // With no double values there is nothing to zero, so no menu is added.
            if (Data.Length < 1) return 0;
            double Min = Data[0], Max = Data[0];
            double MinAbs = Data[0], MaxAbs = Data[0];
            for (int i = 0; i < Data.Length; i++)
            {
                Min = Math.Min(Min, Data[i]);
                Max = Math.Max(Max, Data[i]);
                MinAbs = Math.Min(MinAbs, Math.Abs(Data[i]));
                MaxAbs = Math.Max(MaxAbs, Math.Abs(Data[i]));
            }
            bool[] Active = this.Data.DoubleActive;
            int cnt = 0;
            for (int i = 0; i < Active.Length; i++)
            {
                if (Active[i]) cnt++;
            }

            ToolStripMenuItem tsmi = new ToolStripMenuItem("Zero");


            tsmi.DropDownItems.Add(ToolStripMenuItemNew("All (" + Active.Length.ToString() + ")", (s, e) => { for (int i = 0; i < Data.Length; i++) Data[i] = 0.0; this.Data.DoubleData = Data; UpdateData(false); if (DataContentChanged != null) DataContentChanged(this, EventArgs.Empty); }));
            // Entries for activated and deactivated subsets are offered only when the activation
            // column is shown and the subset is not empty.
            if (cnt < Active.Length && ColumnWithActiveFlag)
            {
                tsmi.DropDownItems.Add(ToolStripMenuItemNew("All deactivated (" + (Active.Length - cnt).ToString() + ")",
                    (s, e) =>
                    {
                        for (int i = 0; i < Data.Length; i++)
                        {
                            if (!Active[i]) Data[i] = 0.0;
                        }
                        this.Data.DoubleData = Data;
                        UpdateData(false);
                        if (DataContentChanged != null) DataContentChanged(this, EventArgs.Empty);
                    }));
            }
            if (cnt > 0 && ColumnWithActiveFlag)
            {
                tsmi.DropDownItems.Add(ToolStripMenuItemNew("All activated (" + cnt.ToString() + ")", (s, e) =>
                {
                    for (int i = 0; i < Data.Length; i++)
                    {
                        if (Active[i]) Data[i] = 0.0;
                    }
                    this.Data.DoubleData = Data;
                    UpdateData(false);
                    if (DataContentChanged != null) DataContentChanged(this, EventArgs.Empty);
                }));
            }
            // SelectedRowIndex is used directly as a parameter index, which matches the row only
            // while double rows start at row 0.
            if (SelectedRowIndex >= 0 && SelectedRowIndex < Data.Length)
            {
                tsmi.DropDownItems.Add(ToolStripMenuItemNew("Parameter '" + this.Data.DoubleName[SelectedRowIndex] + "' and all after (" + (Data.Length - SelectedRowIndex).ToString() + ")", (s, e) => { for (int i = SelectedRowIndex; i < Data.Length; i++) Data[i] = 0.0; this.Data.DoubleData = Data; UpdateData(false); if (DataContentChanged != null) DataContentChanged(this, EventArgs.Empty); }));
                tsmi.DropDownItems.Add(ToolStripMenuItemNew("Parameter '" + this.Data.DoubleName[SelectedRowIndex] + "' and all prior (" + (SelectedRowIndex + 1).ToString() + ")", (s, e) => { for (int i = 0; i <= SelectedRowIndex; i++) Data[i] = 0.0; this.Data.DoubleData = Data; UpdateData(false); if (DataContentChanged != null) DataContentChanged(this, EventArgs.Empty); }));
            }

            // The zeroing thresholds are scaled by the power of ten just above the largest
            // magnitude. Example: MaxAbs 42 gives Log10 1.62, +1 is 2.62, truncated to 2, so the
            // scale is 100 and the thresholds are 30, 10, 3, 1, 0.3, and so on.
            double LowestExp10 = Math.Pow(10, (int)(Math.Log10(MaxAbs) + 1));
            if (!double.IsNaN(LowestExp10))
            {
                ArrayList sal = new ArrayList();
                for (int i = 0; i < ZeroingLimits.Length; i++)
                {
                    // The list stops at the first threshold below the smallest magnitude, because
                    // smaller thresholds would zero nothing.
                    if ((LowestExp10 * ZeroingLimits[i]) < MinAbs)
                    {
                        break;
                    }
                    else
                    {
                        sal.Add((LowestExp10 * ZeroingLimits[i]).ToString());
                    }
                }
                if (sal.Count > 0)
                    tsmi.DropDownItems.Add(ToolStripMenuItemNew_NameSelector("If absolute value is below", sal.ToArray(typeof(string)) as string[], "", (s, e) => { double limit = double.Parse((s as ToolStripMenuItem).Text); for (int i = 0; i < Data.Length; i++) if (Math.Abs(Data[i]) <= limit) Data[i] = 0.0; this.Data.DoubleData = Data; UpdateData(false); if (DataContentChanged != null) DataContentChanged(this, EventArgs.Empty); }));
            }

            tsic.Insert(pos++, tsmi);
            return tsic.Count - InitItemCount;
        }



        /// <summary>
        /// Adds "unit" menu items to given <see cref="ToolStripItemCollection"/>.
        /// </summary>
        /// <param name="tsic">List of menu items, the items are added at end of list.</param>
        public virtual void AddMenuItem_Unit(ToolStripItemCollection tsic) { AddMenuItem_Unit(tsic, -1); }
        /// <summary>
        /// Adds "unit" and "format" menu items to given <see cref="ToolStripItemCollection"/>
        /// for the double value row under the mouse.
        /// </summary>
        /// <param name="tsic">List of menu items.</param>
        /// <param name="pos">Position to insert menu items to, negative value denotes list's end.</param> 
        public virtual void AddMenuItem_Unit(ToolStripItemCollection tsic, int pos)
        {
            if (Data != null)
            {
                if (dgv_Data.DataSource is System.Data.DataTable)
                {
                    if (pos < 0) pos = tsic.Count;
                    Point clientPosMouse = dgv_Data.PointToClient(Control.MousePosition);
                    DataGridView.HitTestInfo hti = dgv_Data.HitTest(clientPosMouse.X, clientPosMouse.Y);
                    // Column 0 is the activation column, so unit menus appear only for the record
                    // and setting columns of double rows.
                    if (hti.ColumnIndex > 0 && idx0_double >= 0 && (hti.RowIndex >= idx0_double && hti.RowIndex < idx0_double + Data_.DoubleLength))
                    {
                        IUnit unit = Units[hti.RowIndex - idx0_double];
                        // Units that exist only in SI offer no choice, so no menu is added for
                        // them.
                        if (unit.Id.Guid != UnitId.NoneSiOnly.Guid)
                        {
                            tsic.Add(UnitWinCtrl.ToolStripMenuItemFromUnit(unit.Id.Name + " unit", unit));
                            tsic.Add(UnitWinCtrl.ToolStripMenuItemFromUnitFormat(unit.Id.Name + " format", unit));
                        }
                    }
                }
            }
        }




        /// <summary>
        /// Adds "number" menu items and entries to given <see cref="ToolStripItemCollection"/>.
        /// </summary>
        /// <param name="tsic">List of menu items, the items are added at end of list.</param>
        public virtual void AddMenuItem_DoubleOptions(ToolStripItemCollection tsic) { AddMenuItem_DoubleOptions(tsic, -1); }

        /// <summary>
        /// Adds "number" menu items and entries to given <see cref="ToolStripItemCollection"/>.
        /// <br/>
        /// </summary>
        /// <param name="tsic">List of menu items.</param>
        /// <param name="pos">Position to insert menu items to, negative value denotes list's end.</param>
        public virtual void AddMenuItem_DoubleOptions(ToolStripItemCollection tsic, int pos)
        {
            tsic.Add(ToolStripMenuItemNew("Numbers with all digits", (s, e) => { this.NumberWithAllDigits = !NumberWithAllDigits_; }, NumberWithAllDigits_));
            tsic.Add(ToolStripMenuItemNew("Numbers with unit", (s, e) => { this.NumberWithUnit = !NumberWithUnit_; }, NumberWithUnit_));
            tsic.Add(ToolStripMenuItemNew("Number format buttons", (s, e) => { this.NumberFormatButtons = !NumberFormatButtons; }, NumberFormatButtons));

            ToolStripMenuItem tsmi = ToolStripMenuItemNew("Tool tip");
            EventHandler eh = (s, e) =>
            {
                lock (this)
                {
                    string item = (s as ToolStripMenuItem).Text.Trim();
                    // The menu text is matched to its position in UnitLabelToolTip_Names, and that
                    // position is cast to the enum, so the names must keep the enum's order.
                    for (int i = 0; i < UnitNumberWinCtrl.UnitLabelToolTip_Names.Length; i++)
                        if (item.CompareTo(UnitNumberWinCtrl.UnitLabelToolTip_Names[i]) == 0)
                        {
                            this.UnitLabelToolTip = (UnitLabelToolTip)i;
                            return;
                        }
                }
            };
            for (int i = 0; i < UnitNumberWinCtrl.UnitLabelToolTip_Names.Length; i++)
                tsmi.DropDownItems.Add(ToolStripMenuItemNew(UnitNumberWinCtrl.UnitLabelToolTip_Names[i], eh, i == (int)this.UnitLabelToolTip_));
            tsic.Add(tsmi);
        }




        /// <summary>
        /// Adds "number" menu item to given <see cref="ToolStripItemCollection"/> to update <see cref="IParameterizedObject.Origin"/>.
        /// </summary>
        /// <param name="tsic">List of menu items, the items are added at end of list.</param>
        public virtual void AddMenuItem_UpdateOrigin(ToolStripItemCollection tsic) { AddMenuItem_UpdateOrigin(tsic, -1); }

        /// <summary>
        /// Adds "number" menu item to given <see cref="ToolStripItemCollection"/> to update <see cref="IParameterizedObject.Origin"/>.
        /// <br/>
        /// </summary>
        /// <param name="tsic">List of menu items.</param>
        /// <param name="pos">Position to insert menu items to, negative value denotes list's end.</param>
        public virtual void AddMenuItem_UpdateOrigin(ToolStripItemCollection tsic, int pos)
        {
            if(Data is ObjectBase && dgv_Data.DataSource is System.Data.DataTable && !ReadOnly && ShowObjReference)
            {
                if (pos < 0) pos = tsic.Count;
                Point clientPosMouse = dgv_Data.PointToClient(Control.MousePosition);
                DataGridView.HitTestInfo hti = dgv_Data.HitTest(clientPosMouse.X, clientPosMouse.Y);
                // The origin row is the last row, so this test selects only the origin row.
                if (hti.ColumnIndex >= 0 && hti.RowIndex >= idx_Origin)
                {
                    tsic.Insert(pos,
                        ToolStripMenuItemNew("Update origin",
                            (s, e) =>
                            {
                                (Data as ObjectBase).Origin = Basics.ObjectBase.Origin_Default;
                                // The cell is written directly so the grid shows the new origin
                                // without a full refresh.
                                dgv_Data[Column_Setting, idx_Origin].Value = ((IOrigin)Data).Origin; 
                            }
                        )); 
                }
            }
        }




        /// <summary>
        /// Adds "reset" menu items to given <see cref="ToolStripItemCollection"/>.
        /// </summary>
        /// <param name="tsic">List of menu items, the items are added at end of list.</param>
        /// <returns>Number of added items</returns>
        public virtual int AddMenuItem_Reset(ToolStripItemCollection tsic)
        {
            return AddMenuItem_Reset(tsic, -1);
        }

        /// <summary>
        /// Adds "reset" menu items to given <see cref="ToolStripItemCollection"/>.
        /// </summary>
        /// <param name="tsic">List of menu items.</param>
        /// <param name="pos">Position to insert menu items to, negative value denotes list's end.</param>
        /// <returns>Number of added items</returns>
        public virtual int AddMenuItem_Reset(ToolStripItemCollection tsic, int pos)
        {
            int InitItemCount = tsic.Count;
            if (pos < 0) pos = InitItemCount;
            if (Data != null)
            {
                tsic.Insert(pos++
                    , ToolStripMenuItemNew(Resources.Icons.PreDef.Undo.ToBitmap(ToolStripMenuItemIconSize), "Reset to default"
                        , (s, e) => { Data.DataDefault(); UpdateData(false); if (DataContentChanged != null) DataContentChanged(this, EventArgs.Empty); }, false, true, "Resets all data to its default values."));
            }
            return tsic.Count - InitItemCount;
        }








        /// <summary>
        /// Adds "Options" menu group to given <see cref="ToolStripItemCollection"/>.
        /// </summary>
        /// <param name="tsic">List of menu items, the items are added at end of list.</param>
        /// <returns>Number of added items</returns>
        public virtual int AddMenuItem_Options(ToolStripItemCollection tsic)
        {
            return AddMenuItem_Options(tsic, -1);
        }

        /// <summary>
        /// Adds "Options" menu group to given <see cref="ToolStripItemCollection"/>.
        /// </summary>
        /// <param name="tsic">List of menu items.</param>
        /// <param name="pos">Position to insert menu items to, negative value denotes list's end.</param>
        /// <returns>Number of added items</returns>
        public virtual int AddMenuItem_Options(ToolStripItemCollection tsic, int pos)
        {
            int InitItemCount = tsic.Count;
            if (pos < 0) pos = InitItemCount;
            ToolStripMenuItem tsmi = ToolStripMenuItemNew(ToolStripMenuItemText_Options_Icon.ToBitmap(ToolStripMenuItemIconSize) , ToolStripMenuItemText_Options);
            AddMenuItem_DoubleOptions(tsmi.DropDownItems);
            tsic.Insert(pos, tsmi);

            return tsic.Count - InitItemCount;
        }




        /// <summary>
        /// Defines whether to offer double options in <see cref="ContextMenuStrip"/>.
        /// </summary>
        public bool ContextMenuStrip_OfferDoubleOptions 
        { 
            get { return ContextMenuStrip_OfferDoubleOptions_; } 
            set { ContextMenuStrip_OfferDoubleOptions_ = value; } 
        }


        /// <summary>
        /// Gets or sets a <see cref="ContextMenuStrip"/> assigned to shared context menu.
        /// Be careful when changing this, the underlying controls use a dedicated context menu of their own.
        /// </summary>
        public override System.Windows.Forms.ContextMenuStrip ContextMenuStrip
        { 
            get { return base.ContextMenuStrip; }
            set 
            { 
                base.ContextMenuStrip = value;
                // The same menu is set on the grid and the labelled container, so a right-click
                // anywhere in the control opens it.
                dgv_Data.ContextMenuStrip = value;
                bcl_Data.ContextMenuStrip = value;
            }
        }

        public virtual event CancelEventHandler ContextMenuStrip_Opening;

        /// <summary>
        /// Returns the double parameter index of the given row, or -1 if the row is no double row.
        /// </summary>
        private int DoubleIndexOfRow(int row, int length)
        {
            int i = row - idx0_double;
            return (idx0_double >= 0 && i >= 0 && i < length) ? i : -1;
        }

        private void dgv_Data_Columns_ContextMenuStrip_Opening(object sender, CancelEventArgs args)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            // The menu is rebuilt on every opening from the current data, selection and mouse
            // position.
            tsic.Clear();

            Point clientPosMouse = dgv_Data.PointToClient(Control.MousePosition);
            DataGridView.HitTestInfo hti = dgv_Data.HitTest(clientPosMouse.X, clientPosMouse.Y);

            if (Data != null)
            {
                #region Activation

                if (ColumnWithActiveFlag && (!ReadOnly))
                {
                    if (Data.DoubleActive.Length > 0)
                    {
                        // active and value are the arrays the menu actions change and assign back.
                        bool[] active = Data.DoubleActive;
                        double[] value = Data.DoubleData;
                        bool isAllActivated = true;
                        bool isAllDeactivated = true;
                        for (int i = 0; i < active.Length; i++) if (!active[i]) isAllActivated = false; else isAllDeactivated = false;
                        bool hasZerosInData = false;
                        for( int i=0; i<value.Length; i++)
                        {
                            if (value[i] == 0.0)
                            {
                                hasZerosInData = true;
                                break;
                            }
                        }


                        if (!isAllActivated)
                            tsic.Add(ToolStripMenuItemNew("Activate all", (s, e) => { for (int i = 0; i < active.Length; i++) active[i] = true; Data.DoubleActive = active; UpdateData(false); }));
                        if (!isAllActivated)
                        {
                            DataGridViewSelectedCellCollection rc = dgv_Data.SelectedCells;
                            int numOfDeactivated = 0;
                            // Selected cells' rows are mapped to double parameter indices; other
                            // rows are skipped.
                            foreach (DataGridViewCell cell in rc) { int k = DoubleIndexOfRow(cell.RowIndex, active.Length); if (k >= 0 && !active[k]) numOfDeactivated++; }
                            if (numOfDeactivated > 0)
                            {
                                DataGridViewRowCollection r = dgv_Data.Rows;
                                tsic.Add(ToolStripMenuItemNew("Activate selected",
                                    (s, e) =>
                                        {
                                            foreach (DataGridViewCell cell in rc)
                                            {
                                                int k = DoubleIndexOfRow(cell.RowIndex, active.Length);
                                                if (k >= 0) active[k] = true;
                                            }
                                            Data.DoubleActive = active;
                                            UpdateData(false);
                                        }
                                    ));
                            }
                        }
                        if (!isAllDeactivated && !isAllActivated)
                            tsic.Add(ToolStripMenuItemNew("Invert activation flags", (s, e) => {for (int i = 0; i < active.Length; i++) active[i] = !active[i]; Data.DoubleActive = active; UpdateData(false); }));
                        if (!isAllDeactivated)
                            tsic.Add(ToolStripMenuItemNew("Deactivate all", (s, e) => {for (int i = 0; i < active.Length; i++) active[i] = false; Data.DoubleActive = active; UpdateData(false); }));
                        if (!isAllDeactivated)
                        {
                            DataGridViewSelectedCellCollection rc = dgv_Data.SelectedCells;
                            int numOfActivated = 0;
                            foreach (DataGridViewCell cell in rc) { int k = DoubleIndexOfRow(cell.RowIndex, active.Length); if (k >= 0 && active[k]) numOfActivated++; }
                            if (numOfActivated > 0)
                            {
                                DataGridViewRowCollection r = dgv_Data.Rows;
                                tsic.Add(ToolStripMenuItemNew("Deactivate selected",
                                    (s, e) =>
                                    {
                                        foreach (DataGridViewCell cell in rc)
                                        {
                                            int k = DoubleIndexOfRow(cell.RowIndex, active.Length);
                                            if (k >= 0) active[k] = false;
                                        }
                                        Data.DoubleActive = active;
                                        UpdateData(false);
                                    }
                                    ));
                            }
                        }
                        // A zero value is treated as a sign of an unused parameter that can be
                        // deactivated.
                        if (!isAllDeactivated & hasZerosInData)
                        { 
                            tsic.Add(ToolStripMenuItemNew("Deactivate zero values", (s, e) => { for (int i = 0; i < active.Length; i++) if(value[i]==0.0) active[i] = false; Data.DoubleActive = active; UpdateData(false); }));
                        }
                    }
                }
                #endregion

                if(!ReadOnly) AddMenuItem_UpdateOrigin(tsic);
                AddMenuItem_Unit(tsic);
                tsic.SeparatorAdd();
                AddMenuItem_Copy(tsic);
                if (!ReadOnly)
                {
                    tsic.SeparatorAdd();
                    AddMenuItem_Paste(tsic, hti.RowIndex);
                    tsic.SeparatorRemoveAtBottom();
                    // Extra entries are offered for the data source row: a preset text and
                    // recently used entries.
                    if (hti.RowIndex == idx_DataRef)
                    {
                        string LicOwner = BaseLicenseProvider.LicOwnerDescription ?? string.Empty;
                        if (LicOwner.Length > 0)
                        {
                            tsic.SeparatorAdd();
                            // The preset appends the current year to the owner description.
                            LicOwner += " " + DateTime.Now.Year.ToString();
                            tsic.Add(ToolStripMenuItemNew(Column_Record_DataRef.CapitalizeFirst() + " is '" + LicOwner + "'",
                                                                (s, e) => { dgv_Data[Column_Setting, idx_DataRef].Value = LicOwner; })); 
                        }

                        if (DataRef_History.Length > 0)
                        {
                            string cur = string.Empty;
                            if ((dgv_Data[Column_Setting, idx_DataRef].Value) is string) cur = dgv_Data[Column_Setting, idx_DataRef].Value as string;
                            tsic.Add(ToolStripMenuItemNew_NameSelector("Recent " + Column_Record_DataRef + " assignments", DataRef_History.DisplayNames, cur , (s, e) => { dgv_Data[Column_Setting, idx_DataRef].Value = (s as ToolStripMenuItem).Text; }));
                        }
                    }
                    
                    if(idx0_double>=0 && ContextMenuStrip_OfferDoubleOptions)
                    {
                        tsic.SeparatorAdd();
                        AddMenuItem_Options(tsic);
                    }
                }
            }

            tsic.SeparatorAdd();
            AddMenuItem_Reset(tsic);

            // External handlers can still add items before separators are cleaned up.
            if (ContextMenuStrip_Opening != null) ContextMenuStrip_Opening(sender, args);

            // Separators left without items between them are removed so that sections with no
            // entries leave no empty lines.
            tsic.SeparatorRemoveAllOdds();

            // An empty menu is cancelled instead of showing an empty popup.
            if (tsic.Count == 0) args.Cancel = true;
        }



        private void dgv_Data_CellParsing(object sender, DataGridViewCellParsingEventArgs e)
        {
            try
            {
                // Parsing while the table is being rebuilt or without Data is left to the grid.
                if (UpdateDataActive || Data_ == null) return;
                if (e.ColumnIndex == idx_Column_Setting)
                {
                    if (idx0_double >= 0 && e.RowIndex >= idx0_double && e.RowIndex < idx0_double + Data_.DoubleLength)
                    {
                        double val;
                        // Input is read in the current unit of the row (or in a unit typed with it
                        // when UnitChangeOnInput_ is set) and returned as an SI value.
                        if (!UnitNumberGridWinCtrl.UnitNumber_TryParse(e.Value as string
                                                , out val
                                                , Units[e.RowIndex - idx0_double]
                                                , UnitChangeOnInput_))
                        {
                            ExceptionRequest("Unable to convert '" + e.Value?.ToString() + "' to a number.");
                            // NaN is stored so that CellValueChanged flags the cell instead of
                            // keeping the old value silently.
                            e.Value = double.NaN;
                        }
                        else e.Value = val;
                        // ParsingApplied is set even on failure; otherwise the grid would try its
                        // own conversion for the object-typed column and raise DataError.
                        e.ParsingApplied = true;
                    }
                    else if (e.RowIndex >= idx0_int && e.RowIndex < idx0_int + Data_.IntLength)
                    {
                        int val;
                        // On failure the raw string stays in e.Value, and CellValueChanged then
                        // sets the "not a valid integer" error.
                        if (!int.TryParse(e.Value as string, out val))
                        {
                            ExceptionRequest("Unable to convert '" + e.Value?.ToString() + "' to an integer.");
                        }
                        else e.Value = val;
                        e.ParsingApplied = true;
                    }
                }
            }
            catch (Exception n)
            {
                ExceptionRequest("ParameterizedObjectGridWinCtrl.dgv_Data_CellParsing: Exception parsing value.", n);
            }
        }



        private void dgv_Data_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // A negative row index comes from header cells and is ignored.
            if (UpdateDataActive || e.RowIndex < 0) return;
            try
            {
                // Double rows: the grid holds SI values. A value outside DoubleRange is kept in
                // the cell with an error text but is not written to Data, so DataValid stays false
                // until it is corrected.
                if (idx0_double >= 0 && e.RowIndex >= idx0_double && e.RowIndex < idx0_double + Data_.DoubleLength)
                {
                    int i = e.RowIndex - idx0_double;
                    if (e.ColumnIndex == idx_Column_Setting)
                    {
                        double val = (double)dgv_Data[e.ColumnIndex, e.RowIndex].Value;
                        if (Data.DoubleRange[i].Includes(val))
                        {
                            dgv_Data[e.ColumnIndex, e.RowIndex].ErrorText = "";
                            // The array is copied, changed and assigned back through the setter,
                            // so Data receives the whole array and can react to the assignment.
                            double[] DoubleData = Data.DoubleData;
                            DoubleData[i] = val;
                            Data.DoubleData = DoubleData;
                        }
                        else
                        {
                            // NaN comes from a failed parse in CellParsing and is reported as a
                            // missing value rather than as out of range.
                            if(double.IsNaN(val)) dgv_Data[e.ColumnIndex, e.RowIndex].ErrorText = "No value assigned.";
                            else dgv_Data[e.ColumnIndex, e.RowIndex].ErrorText = "Value '" + val.ToString() + "' is out of range, value range is " + Data.DoubleRange[i].ToString("g") + ".";
                        }
                        UpdateDoubleCellToolTipText(i);
                    }
                    else if (e.ColumnIndex == idx_Column_Active)
                    {
                        bool[] active = Data_.DoubleActive;
                        active[i] = (bool)dgv_Data[e.ColumnIndex, e.RowIndex].Value;
                        Data_.DoubleActive = active;
                    }
                    
                }
                else if (e.RowIndex >= idx0_int && e.RowIndex < idx0_int + Data_.IntLength)
                {
                    int i = e.RowIndex - idx0_int;
                    // A cell that is not an int here is text that failed to parse in CellParsing.
                    if (dgv_Data[e.ColumnIndex, e.RowIndex].Value is int)
                    {
                        int val = (int)dgv_Data[e.ColumnIndex, e.RowIndex].Value;
                        // Int limits are inclusive on both ends.
                        if (val >= Data.IntDataMin[i] && val <= Data.IntDataMax[i])
                        {
                            dgv_Data[e.ColumnIndex, e.RowIndex].ErrorText = "";
                            int[] IntData = this.Data.IntData;
                            IntData[i] = val;
                            this.Data.IntData = IntData;
                        }
                        else dgv_Data[e.ColumnIndex, e.RowIndex].ErrorText = "Value '" + val.ToString() + "' is out of range, value range is {" + Data.IntDataMin[i].ToString() + " .. " + Data.IntDataMax[i].ToString() + "}.";
                    }
                    else dgv_Data[e.ColumnIndex, e.RowIndex].ErrorText = "No value assigned, '" + dgv_Data[e.ColumnIndex, e.RowIndex].Value?.ToString() + "' is not a valid integer.";
                }
                else if (e.RowIndex == idx_DataRef)
                {
                    string val = (string)dgv_Data[e.ColumnIndex, e.RowIndex].Value;
                    if (val == null) val = string.Empty;
                    // An empty data source is rejected. Only non-empty entries reach Data and the
                    // shared history.
                    if (val.Length > 0)
                    {
                        dgv_Data[e.ColumnIndex, e.RowIndex].ErrorText = "";
                        Data.DataRef = val;
                        // DataRef_History is static, so recent entries are offered in every
                        // instance of this control.
                        DataRef_History.Add(val);
                    }
                    else
                    {
                        dgv_Data[e.ColumnIndex, e.RowIndex].ErrorText = "No value assigned.";
                    }
                }
                else if (e.RowIndex == idx_Origin)
                {
                    // not editable, only changed by constructors and via the context menu (s.a.)
                }
                else return;

                // This event fires for every change that reaches this point, including rejected
                // values that only set an error text; header and unknown rows return earlier.
                if (DataContentChanged != null) DataContentChanged(this, EventArgs.Empty);

            }
            catch (Exception n)
            {
                ExceptionRequest("ParameterizedObjectGridWinCtrl.dgv_Data_CellValueChanged: Exception changing value.", n);
            }

        }



        private void dgv_Data_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // No formatting happens during a rebuild, because the row indices may not match the
            // table yet.
            if (Data == null || UpdateDataActive) return;
            lock (DataLock)
            {
                try
                {
                    if (e.ColumnIndex >= 0 && typeof(string).IsAssignableFrom(e.DesiredType))
                    {
                        DataGridViewColumn c = dgv_Data.Columns[e.ColumnIndex];
                        if (e.Value == null)
                        {
                            e.Value = string.Empty;
                        }
                        else if (e.Value is double)
                        {
                            // NaN is shown as an empty cell, which together with the error text
                            // marks a missing value.
                            if (double.IsNaN((double)e.Value))
                                e.Value = string.Empty;
                            else
                            {
                                if (e.RowIndex >= idx0_double && e.RowIndex < idx0_double + Data_.DoubleLength)
                                {
                                    int r = e.RowIndex - idx0_double;
                                    if (r >= 0 && r < Units.LengthSafe())
                                    {
                                        IUnitCast UnitCast = Units[r].Standard;
                                        string FormatString = "g";
                                        string UnitString = string.Empty;
                                        if (!NumberWithAllDigits_)
                                            FormatString = UnitCast.Format;
                                        if (NumberWithUnit_)
                                            UnitString = " " + UnitCast.ShortName;
                                        // Values are stored in SI and converted here for display
                                        // only. The format of the current unit cast applies unless
                                        // all digits are requested.
                                        e.Value = UnitCast.FromSI((double)e.Value).ToString(FormatString) + UnitString;
                                    }
                                    else e.Value = string.Empty;
                                }
                            }
                        }
                        else  return;
                        // Values that are neither null nor double fall through unchanged.
                        e.FormattingApplied = true;
                    }
                    else if (e.RowIndex == idx_DataRef)
                    {
                        // This branch runs for the data source row when the requested type is not
                        // string.
                        e.Value = null;
                        e.FormattingApplied = true;
                    }
                    else if (e.ColumnIndex == idx_Column_Active)
                    {
                        if (e.RowIndex == idx_Origin || e.RowIndex == idx_DataRef ||
                            (e.RowIndex >= idx0_int && e.RowIndex < idx0_int + Data_.IntLength))
                        {
                            // Non-double rows show an unchecked box; CellPainting also hides it.
                            e.Value = false;
                            e.FormattingApplied = true;
                        }
                    }
                }
                catch (Exception exc)
                {
                    // On failure the cell shows empty text rather than stopping the paint.
                    e.Value = string.Empty;
                    ExceptionRequest("ParameterizedObjectGridWinCtrl.dgv_Data_CellFormatting: Exception formatting value '" + e.Value?.ToString() + "'.", exc);
                }
            }
        }

        private void dgv_Data_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Data errors in the activation column are ignored; all others are reported.
            if (e.ColumnIndex == idx_Column_Active) return;
            ExceptionRequest(e.Exception);
        }


        private void dgv_Data_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            try
            {
                if (e.ColumnIndex == idx_Column_Active)
                {

                    // Only the background is painted, so no checkbox appears in rows without an
                    // activation flag.
                    if (ShowObjReference && (e.RowIndex == idx_Origin || e.RowIndex == idx_DataRef))
                    {
                        e.PaintBackground(e.ClipBounds, true);
                        e.Handled = true; return;
                    }

                    if (ShowIntData && e.RowIndex >= idx0_int && (e.RowIndex < idx0_int + Data_.IntLength))
                    {
                        e.PaintBackground(e.ClipBounds, true);
                        e.Handled = true; return;
                    }

                }
            }
            catch (Exception exc)
            {
                ExceptionRequest("ParameterizedObjectGridWinCtrl.dgv_Data_CellPainting: Exception painting cell.", exc);
            }
        }

        private void dgv_Data_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // The origin row can only be changed through the "Update origin" menu entry.
            if (e.RowIndex == idx_Origin) e.Cancel = true;
        }


        private void dgv_Data_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // The screen position of the mouse is passed so the hit-tested row decides which unit
            // the format buttons control.
            UpdateNumberFormatButtons(Control.MousePosition);
        }


        #endregion













    }







}
