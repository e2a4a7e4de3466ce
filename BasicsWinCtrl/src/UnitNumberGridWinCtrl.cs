using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Labelled grid of unit numbers: one <see cref="DataGridViewUnitNumberColumn"/> per data column (values in SI units,
    /// shown in the standard unit of the column's unit), optionally led by a counter, a flag and a text column.
    /// The data are set by <see cref="DataSource_Set(string[], IUnit[], double[][])"/> (column by column) and read back
    /// after <see cref="DataSource_Apply"/>.
    /// </summary>
    public class UnitNumberGridWinCtrl : BaseControl, IRecurSerializable, IReadOnly
    {
        #region Nested types

        /// <summary>
        /// Handler of the opening context menu, with the cell the menu was opened on.
        /// </summary>
        public delegate void CancelEventHandler(object sender, CancelEventArgs ca, UnitNumberGridEventArgs unga);
        /// <summary>
        /// The cell a context menu was opened on (null if none).
        /// </summary>
        public class UnitNumberGridEventArgs : EventArgs
        {
            public UnitNumberGridEventArgs(DataGridViewCell Cell) { this.Cell = Cell; }
            public DataGridViewCell Cell { get; private set; }
        }
        /// <summary>
        /// How <see cref="DataSource_Apply"/> takes the grid's values over.
        /// </summary>
        public enum DataSource_ApplyMode
        {
            /// <summary>Every data column keeps its length.</summary>
            KeepValueLength,
            /// <summary>Every data column gets the number of rows of the grid.</summary>
            AllRows
        }

        #endregion

        #region Static helpers

        /// <summary>
        /// Parses a number given in the standard unit of the unit, or in the unit whose name follows the number.
        /// </summary>
        /// <param name="s">Text, e.g. "12.5" or "12.5 mm".</param>
        /// <param name="Value">The value [SI].</param>
        /// <param name="Unit">Unit of the value.</param>
        /// <param name="UnitChangeOnInput">If true a typed unit becomes the standard of the unit.</param>
        /// <returns>False if the text is no number.</returns>
        public static bool UnitNumber_TryParse(string s, out double Value, IUnit Unit, bool UnitChangeOnInput)
        {
            Value = double.NaN;
            string txt = (s ?? string.Empty).Trim();
            if (txt.Length == 0) return false;
            int i = 0;
            while (i < txt.Length && (char.IsDigit(txt[i]) || "+-.,eE".IndexOf(txt[i]) >= 0)) i++;
            string snum = txt.Substring(0, i).Trim(), sunit = txt.Substring(i).Trim();
            IUnitCast uc = Unit == null ? null : Unit.Standard;
            if (sunit.Length > 0 && Unit != null)
            {
                IUnitCast ucTyped = Unit[sunit];
                if (ucTyped == null) return false;
                uc = ucTyped;
                if (UnitChangeOnInput) Unit.Standard = ucTyped;
            }
            double d;
            if (!double.TryParse(snum, NumberStyles.Float, CultureInfo.CurrentCulture, out d) &&
                !double.TryParse(snum, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return false;
            Value = uc == null ? d : uc.ToSI(d);
            return true;
        }
        /// <summary>
        /// Comma separated table of the values, column by column, in the standard units of the units.
        /// </summary>
        /// <param name="Headers">Column headers.</param>
        /// <param name="HeadersWithUnit">If true the headers get the unit's short name.</param>
        /// <param name="Units">Units of the columns.</param>
        /// <param name="ValueIsDifferential">If true the values are differences.</param>
        /// <param name="Values">Values [SI] by column.</param>
        public static string CsvFromDoubleArray(string[] Headers, bool HeadersWithUnit, IUnit[] Units, bool ValueIsDifferential, double[][] Values)
        {
            StringBuilder sb = new StringBuilder();
            int n = Values == null ? 0 : Values.Length;
            string sep = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            for (int c = 0; c < n; c++)
            {
                IUnitCast uc = Units != null && c < Units.Length && Units[c] != null ? Units[c].Standard : null;
                string h = Headers != null && c < Headers.Length ? Headers[c] : string.Empty;
                if (HeadersWithUnit && uc != null) h += " [" + uc.ShortName + "]";
                sb.Append((c > 0 ? sep : string.Empty) + h);
            }
            sb.AppendLine();
            int rows = n == 0 ? 0 : Values.Max(vx => vx == null ? 0 : vx.Length);
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < n; c++)
                {
                    IUnitCast uc = Units != null && c < Units.Length && Units[c] != null ? Units[c].Standard : null;
                    if (c > 0) sb.Append(sep);
                    if (Values[c] != null && r < Values[c].Length && !double.IsNaN(Values[c][r]))
                        sb.Append(ToUnit(uc, Values[c][r], ValueIsDifferential).ToString("R", CultureInfo.CurrentCulture));
                }
                sb.AppendLine();
            }
            return sb.ToString();
        }
        private static double ToUnit(IUnitCast uc, double v, bool differential)
        {
            if (uc == null) return v;
            return differential && uc is IUnitLinearCast ? ((IUnitLinearCast)uc).FromSI_diff(v) : uc.FromSI(v);
        }

        #endregion

        #region Construction

        private const int ClassVersion = 0;
        private DataGridView dgv_Data;
        private BaseControlLabelled bcl_Data;
        private ControlArrayWinCtrl ca_LabelCounterButtons;
        private ButtonWinCtrl bt_FormatMore, bt_FormatLess;

        public UnitNumberGridWinCtrl()
        {
            SuspendLayout();
            dgv_Data = new DataGridView()
            {
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells,
                SelectionMode = DataGridViewSelectionMode.CellSelect,
                ShowCellToolTips = true,
            };
            bt_FormatMore = new ButtonWinCtrl(Resources.Icons.PreDef.Plus) { ImagePadding = ButtonImagePadding, PushButtonMode = true, ToolTip_Caption = "More digits." };
            bt_FormatLess = new ButtonWinCtrl(Resources.Icons.PreDef.Minus) { ImagePadding = ButtonImagePadding, PushButtonMode = true, ToolTip_Caption = "Fewer digits." };
            ca_LabelCounterButtons = new ControlArrayWinCtrl(Orientation.Horizontal, bt_FormatLess, bt_FormatMore) { dX = 0, dY = 0, dXYconst = true, SizeAutoAdapt = true, Visible = false };
            bcl_Data = new BaseControlLabelled(dgv_Data, ca_LabelCounterButtons) { LabelCounterWinCtrl_AssignLabelHeight = false };
            Controls_Add(bcl_Data);

            dgv_Data.ContextMenuStrip = ContextMenuStripNew(dgv_Data_ContextMenuStrip_Opening);
            dgv_Data.CellMouseDown += (ss, ee) => { ContextMenuCell = ee.RowIndex >= 0 && ee.ColumnIndex >= 0 ? dgv_Data[ee.ColumnIndex, ee.RowIndex] : null; };
            dgv_Data.CellValueChanged += dgv_Data_CellValueChanged;
            dgv_Data.CurrentCellDirtyStateChanged += (ss, ee) => { if (dgv_Data.CurrentCell is DataGridViewCheckBoxCell) dgv_Data.CommitEdit(DataGridViewDataErrorContexts.Commit); };
            dgv_Data.DataError += (ss, ee) => { ee.ThrowException = false; ExceptionRequest(GetType().Name + ": Invalid input.", ee.Exception); };
            bt_FormatMore.PushButtonClick += (ss, ee) => ChangeDigits(+1);
            bt_FormatLess.PushButtonClick += (ss, ee) => ChangeDigits(-1);
            SizeChanged += (ss, ee) => UpdateControl();
            SizeAutoAdaptChanged += (ss, ee) => UpdateControl();
            bcl_Data.SizeChanged += (ss, ee) => UpdateControl();
            BackColorChanged += (ss, ee) => UpdateColor();
            ResumeLayout();
            UpdateControl();
        }

        #endregion

        #region Controls

        /// <summary>
        /// The grid.
        /// </summary>
        public DataGridView DataGridView { get { return dgv_Data; } }
        /// <summary>
        /// The labelled grid.
        /// </summary>
        public BaseControlLabelled BaseControlLabelled { get { return bcl_Data; } }
        /// <summary>
        /// Label above the grid.
        /// </summary>
        public Label Label { get { return bcl_Data.Label; } }
        /// <summary>
        /// Control at the right of the label (the number format buttons by default).
        /// </summary>
        public Control LabelCounterControl { get { return bcl_Data.LabelCounterControl; } set { bcl_Data.LabelCounterControl = value; } }
        /// <summary>
        /// Inserts buttons before the number format buttons at the right of the label.
        /// </summary>
        public void LabelCounterButton_Insert(int pos, params ButtonWinCtrl[] Button)
        {
            List<Control> l = ca_LabelCounterButtons.ClientControls.ToList();
            pos = Math.Max(0, Math.Min(pos, l.Count));
            l.InsertRange(pos, Button);
            ca_LabelCounterButtons.ClientControls = l.ToArray();
            UpdateLabelCounterButtons();
        }
        /// <summary>
        /// Removes buttons from the right of the label.
        /// </summary>
        public void LabelCounterButton_Remove(params ButtonWinCtrl[] Button)
        {
            ca_LabelCounterButtons.ClientControls = ca_LabelCounterButtons.ClientControls.Where(cx => Array.IndexOf(Button, cx) < 0).ToArray();
            UpdateLabelCounterButtons();
        }
        private void UpdateLabelCounterButtons()
        {
            bt_FormatLess.Visible = bt_FormatMore.Visible = NumberFormatButtons_;
            ca_LabelCounterButtons.Visible = ca_LabelCounterButtons.ClientControls.Any(cx => cx.Visible);
            Size s = ToolStripBarIconSize.ToSize();
            ca_LabelCounterButtons.Size = new Size(s.Width * ca_LabelCounterButtons.ClientControls.Count(cx => cx.Visible), s.Height);
        }

        public DataGridViewSelectedCellCollection SelectedCells { get { return dgv_Data.SelectedCells; } }
        public bool ColumnHeadersVisible { get { return dgv_Data.ColumnHeadersVisible; } set { dgv_Data.ColumnHeadersVisible = value; } }
        public DataGridViewAutoSizeColumnsMode AutoSizeColumnsMode { get { return dgv_Data.AutoSizeColumnsMode; } set { dgv_Data.AutoSizeColumnsMode = value; } }
        /// <summary>
        /// If true the user may add and delete rows.
        /// </summary>
        public bool AllowUserToChangeNumberOfRows
        {
            get { return dgv_Data.AllowUserToAddRows; }
            set { dgv_Data.AllowUserToAddRows = value && !ReadOnly_; dgv_Data.AllowUserToDeleteRows = value && !ReadOnly_; AllowUserToChangeNumberOfRows_ = value; }
        }
        private bool AllowUserToChangeNumberOfRows_ = false;

        private bool ReadOnly_ = false;
        public bool ReadOnly
        {
            get { return ReadOnly_; }
            set
            {
                if (ReadOnly_ == value) return;
                ReadOnly_ = value;
                UpdateColumnsReadOnly();
                AllowUserToChangeNumberOfRows = AllowUserToChangeNumberOfRows_;
                ReadOnlyChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler ReadOnlyChanged;
        private void UpdateColumnsReadOnly()
        {
            foreach (DataGridViewColumn cx in dgv_Data.Columns)
                cx.ReadOnly = ReadOnly_ || cx == ColumnCounter;
        }

        private bool NumberFormatButtons_ = false;
        /// <summary>
        /// If true buttons to change the number of shown digits stand at the right of the label.
        /// </summary>
        public bool NumberFormatButtons
        {
            get { return NumberFormatButtons_; }
            set { if (NumberFormatButtons_ == value) return; NumberFormatButtons_ = value; UpdateLabelCounterButtons(); NumberFormatButtonsChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler NumberFormatButtonsChanged;
        /// <summary>
        /// Changes the number of decimals of the formats of the shown units.
        /// </summary>
        private void ChangeDigits(int d)
        {
            foreach (IUnit ux in DataSource_Units_.Where(ux => ux != null).Distinct())
            {
                string f = ux.Standard.Format ?? string.Empty;
                int dec = f.IndexOf('.');
                int n = dec < 0 ? 0 : f.Length - dec - 1;
                n = Math.Max(0, n + d);
                ux.Standard.Format = n == 0 ? "0" : "0." + new string('0', n);
            }
            dgv_Data.Invalidate();
        }

        private bool NumberWithUnit_ = true;
        /// <summary>
        /// If true the cells show the unit, else the headers do.
        /// </summary>
        public bool NumberWithUnit
        {
            get { return NumberWithUnit_; }
            set
            {
                if (NumberWithUnit_ == value) return;
                NumberWithUnit_ = value;
                foreach (DataGridViewUnitNumberColumn cx in ValueColumns) cx.DisplayUnit = value;
                NumberWithUnitChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler NumberWithUnitChanged;

        private UnitLabelToolTip UnitLabelToolTip_ = UnitLabelToolTip.FullNumberCurrentUnit;
        /// <summary>
        /// What the tool tips of the numbers show.
        /// </summary>
        public UnitLabelToolTip UnitLabelToolTip
        {
            get { return UnitLabelToolTip_; }
            set { UnitLabelToolTip_ = value; foreach (DataGridViewUnitNumberColumn cx in ValueColumns) cx.UnitLabelToolTip = value; }
        }

        private bool BackColorUsedForGridBackgroundColor_ = false;
        /// <summary>
        /// If true the grid's background has the control's back color.
        /// </summary>
        public virtual bool BackColorUsedForGridBackgroundColor
        {
            get { return BackColorUsedForGridBackgroundColor_; }
            set { if (BackColorUsedForGridBackgroundColor_ == value) return; BackColorUsedForGridBackgroundColor_ = value; UpdateColor(); BackColorUsedForGridBackgroundColorChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler BackColorUsedForGridBackgroundColorChanged;
        private void UpdateColor() { dgv_Data.BackgroundColor = BackColorUsedForGridBackgroundColor_ ? BackColor : SystemColors.AppWorkspace; }

        /// <summary>
        /// Fires when a header's tool tip text changed.
        /// </summary>
        public event EventHandler HeaderToolTipTextChanged;

        #endregion

        #region Leading columns

        private DataGridViewTextBoxColumn ColumnCounter, ColumnText;
        private DataGridViewCheckBoxColumn ColumnFlag;
        private bool ColumnWithCounter_, ColumnWithFlag_, ColumnWithText_;
        private string ColumnWithTextHeader_ = string.Empty;
        private string[] ColumnText_Texts = new string[0], ColumnText_ToolTips = new string[0];

        /// <summary>
        /// If true the first column counts the rows.
        /// </summary>
        public bool ColumnWithCounter { get { return ColumnWithCounter_; } set { if (ColumnWithCounter_ == value) return; ColumnWithCounter_ = value; UpdateGrid(); } }
        /// <summary>
        /// If true a check box column leads the values.
        /// </summary>
        public bool ColumnWithFlag { get { return ColumnWithFlag_; } set { if (ColumnWithFlag_ == value) return; ColumnWithFlag_ = value; UpdateGrid(); } }
        /// <summary>
        /// Fires when a flag was checked or unchecked.
        /// </summary>
        public event EventHandler FlagChanged;
        /// <summary>
        /// If true a text column leads the values.
        /// </summary>
        public bool ColumnWithText { get { return ColumnWithText_; } set { if (ColumnWithText_ == value) return; ColumnWithText_ = value; UpdateGrid(); } }
        /// <summary>
        /// Header of the text column.
        /// </summary>
        public string ColumnWithTextHeader { get { return ColumnWithTextHeader_; } set { ColumnWithTextHeader_ = value ?? string.Empty; if (ColumnText != null) ColumnText.HeaderText = ColumnWithTextHeader_; } }
        /// <summary>
        /// Sets the text (and tool tip) of the row's text column.
        /// </summary>
        public void ColumnWithText_set(int Row, string Text, string ToolTip = null)
        {
            if (Row < 0) return;
            if (Row >= ColumnText_Texts.Length) { Array.Resize(ref ColumnText_Texts, Row + 1); Array.Resize(ref ColumnText_ToolTips, Row + 1); }
            ColumnText_Texts[Row] = Text;
            ColumnText_ToolTips[Row] = ToolTip;
            if (ColumnText != null && Row < dgv_Data.Rows.Count)
            {
                dgv_Data[ColumnText.Index, Row].Value = Text;
                dgv_Data[ColumnText.Index, Row].ToolTipText = ToolTip ?? string.Empty;
            }
        }
        /// <summary>
        /// Texts of the text column, row by row.
        /// </summary>
        public string[] ColumnWithText_get()
        {
            if (ColumnText == null) return (string[])ColumnText_Texts.Clone();
            string[] res = new string[RowCount];
            for (int r = 0; r < res.Length; r++) res[r] = dgv_Data[ColumnText.Index, r].Value as string ?? string.Empty;
            return res;
        }
        /// <summary>
        /// Number of data rows of the grid.
        /// </summary>
        private int RowCount { get { return dgv_Data.Rows.Count - (dgv_Data.AllowUserToAddRows ? 1 : 0); } }

        #endregion

        #region Data source

        private string[] DataSource_Headers_ = new string[0];
        private IUnit[] DataSource_Units_ = new IUnit[0];
        private double[][] DataSource_Values_ = new double[0][];
        private bool DataSource_ValueIsDifferential = false;
        private IEnumerable<DataGridViewUnitNumberColumn> ValueColumns { get { return dgv_Data.Columns.OfType<DataGridViewUnitNumberColumn>(); } }

        public string[] DataSource_Headers { get { return (string[])DataSource_Headers_.Clone(); } }
        public IUnit[] DataSource_Units { get { return (IUnit[])DataSource_Units_.Clone(); } }
        /// <summary>
        /// Values [SI] column by column.
        /// </summary>
        public double[][] DataSource_Values { get { return DataSource_Values_; } }
        /// <summary>
        /// Length of the longest data column.
        /// </summary>
        public int DataSource_Column_LengthMax { get { return DataSource_Values_.Length == 0 ? 0 : DataSource_Values_.Max(vx => vx == null ? 0 : vx.Length); } }

        public void DataSource_Set(string[] Headers, IUnit[] Units, double[][] Values) { DataSource_Set(Headers, Units, false, Values); }
        /// <summary>
        /// Shows the data.
        /// </summary>
        /// <param name="Headers">Headers of the columns.</param>
        /// <param name="Units">Units of the columns.</param>
        /// <param name="ValueIsDifferential">If true the values are differences.</param>
        /// <param name="Values">Values [SI] column by column.</param>
        public void DataSource_Set(string[] Headers, IUnit[] Units, bool ValueIsDifferential, double[][] Values)
        {
            DataSource_Values_ = Values ?? new double[0][];
            DataSource_Headers_ = Headers ?? new string[0];
            DataSource_Units_ = Units ?? new IUnit[0];
            DataSource_ValueIsDifferential = ValueIsDifferential;
            InvokeSmart((ss, ee) => UpdateGrid());
        }
        /// <summary>
        /// Empties the grid.
        /// </summary>
        public void DataSource_Clear()
        {
            DataSource_Set(new string[0], new IUnit[0], false, new double[0][]);
            ColumnText_Texts = new string[0];
            ColumnText_ToolTips = new string[0];
        }
        /// <summary>
        /// Takes the values of the grid over into <see cref="DataSource_Values"/>.
        /// </summary>
        public void DataSource_Apply(DataSource_ApplyMode Mode)
        {
            int rows = RowCount;
            DataGridViewUnitNumberColumn[] cols = ValueColumns.ToArray();
            double[][] vals = new double[cols.Length][];
            for (int c = 0; c < cols.Length; c++)
            {
                int n = Mode == DataSource_ApplyMode.KeepValueLength && c < DataSource_Values_.Length && DataSource_Values_[c] != null ? Math.Min(DataSource_Values_[c].Length, rows) : rows;
                vals[c] = new double[n];
                for (int r = 0; r < n; r++)
                {
                    object ov = dgv_Data[cols[c].Index, r].Value;
                    vals[c][r] = ov is double ? (double)ov : double.NaN;
                }
            }
            DataSource_Values_ = vals;
        }

        private bool UpdateGrid_Active = false;
        /// <summary>
        /// Builds columns and rows from the data.
        /// </summary>
        private void UpdateGrid()
        {
            UpdateGrid_Active = true;
            try
            {
                dgv_Data.SuspendLayout();
                dgv_Data.Rows.Clear();
                dgv_Data.Columns.Clear();
                ColumnCounter = ColumnText = null;
                ColumnFlag = null;
                if (ColumnWithCounter_) dgv_Data.Columns.Add(ColumnCounter = new DataGridViewTextBoxColumn() { HeaderText = "#", ReadOnly = true, SortMode = DataGridViewColumnSortMode.NotSortable });
                if (ColumnWithFlag_) dgv_Data.Columns.Add(ColumnFlag = new DataGridViewCheckBoxColumn() { HeaderText = string.Empty, SortMode = DataGridViewColumnSortMode.NotSortable });
                if (ColumnWithText_) dgv_Data.Columns.Add(ColumnText = new DataGridViewTextBoxColumn() { HeaderText = ColumnWithTextHeader_, SortMode = DataGridViewColumnSortMode.NotSortable });
                for (int c = 0; c < DataSource_Values_.Length; c++)
                {
                    string h = c < DataSource_Headers_.Length ? DataSource_Headers_[c] : string.Empty;
                    IUnit u = c < DataSource_Units_.Length ? DataSource_Units_[c] : null;
                    DataGridViewUnitNumberColumn col = new DataGridViewUnitNumberColumn(h, h, u)
                    {
                        DisplayUnit = NumberWithUnit_,
                        ValueIsDifferential = DataSource_ValueIsDifferential,
                        UnitLabelToolTip = UnitLabelToolTip_,
                        SortMode = DataGridViewColumnSortMode.NotSortable,
                    };
                    col.HeaderCell.ToolTipText = h + (u == null ? string.Empty : " [" + u.Standard.ShortName + "]");
                    dgv_Data.Columns.Add(col);
                }
                int rows = Math.Max(DataSource_Column_LengthMax, ColumnText_Texts.Length);
                if (dgv_Data.Columns.Count > 0 && rows > 0) dgv_Data.Rows.Add(rows);
                DataGridViewUnitNumberColumn[] cols = ValueColumns.ToArray();
                for (int r = 0; r < rows; r++)
                {
                    if (ColumnCounter != null) dgv_Data[ColumnCounter.Index, r].Value = (r + 1).ToString();
                    if (ColumnFlag != null) dgv_Data[ColumnFlag.Index, r].Value = false;
                    if (ColumnText != null && r < ColumnText_Texts.Length)
                    {
                        dgv_Data[ColumnText.Index, r].Value = ColumnText_Texts[r];
                        dgv_Data[ColumnText.Index, r].ToolTipText = ColumnText_ToolTips[r] ?? string.Empty;
                    }
                    for (int c = 0; c < cols.Length; c++)
                        dgv_Data[cols[c].Index, r].Value = DataSource_Values_[c] != null && r < DataSource_Values_[c].Length ? DataSource_Values_[c][r] : double.NaN;
                }
                UpdateColumnsReadOnly();
                dgv_Data.ResumeLayout();
                HeaderToolTipTextChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex) { ExceptionRequest(GetType().Name + ".UpdateGrid: Exception filling the grid.", ex); }
            finally { UpdateGrid_Active = false; }
            UpdateControl();
        }

        /// <summary>
        /// Fires when the user entered a value; the data are the value column's index and the row.
        /// </summary>
        public event EventHandlerWithObj<Point> DataValueEntered;
        private void dgv_Data_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (UpdateGrid_Active || e.RowIndex < 0 || e.ColumnIndex < 0) return;
            DataGridViewColumn col = dgv_Data.Columns[e.ColumnIndex];
            if (col == ColumnFlag) { FlagChanged?.Invoke(this, EventArgs.Empty); return; }
            if (col == ColumnText)
            {
                ColumnWithText_set(e.RowIndex, dgv_Data[e.ColumnIndex, e.RowIndex].Value as string, e.RowIndex < ColumnText_ToolTips.Length ? ColumnText_ToolTips[e.RowIndex] : null);
                return;
            }
            if (col is DataGridViewUnitNumberColumn)
            {
                int c = ValueColumns.ToList().IndexOf((DataGridViewUnitNumberColumn)col);
                DataValueEntered?.Invoke(this, new EventArgsWithObj<Point>(new Point(c, e.RowIndex)));
            }
        }

        #endregion

        #region Context menu

        private DataGridViewCell ContextMenuCell;
        /// <summary>
        /// Fires when the context menu of the grid opens, with the cell it was opened on.
        /// </summary>
        public event CancelEventHandler ContextMenuStrip_Opening;
        private void dgv_Data_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            tsic.Clear();
            e.Cancel = false;
            tsic.Add(ToolStripMenuItemNew("Copy table", (ss, ee) =>
            {
                DataSource_Apply(DataSource_ApplyMode.KeepValueLength);
                Clipboard.SetText(CsvFromDoubleArray(DataSource_Headers_, true, DataSource_Units_, DataSource_ValueIsDifferential, DataSource_Values_));
            }));
            tsic.Add(new ToolStripSeparator());
            foreach (IUnit ux in DataSource_Units_.Where(ux => ux != null).Distinct())
                tsic.Add(UnitWinCtrl.ToolStripMenuItemFromUnit(ux.Id.Name + " unit", ux));
            tsic.Add(ToolStripMenuItemNew("Show unit in cells", (ss, ee) => NumberWithUnit = !NumberWithUnit, NumberWithUnit));
            tsic.Add(new ToolStripSeparator());
            ContextMenuStrip_Opening?.Invoke(sender, e, new UnitNumberGridEventArgs(ContextMenuCell));
            if (tsic.Count == 0) e.Cancel = true;
        }

        #endregion

        #region Layout

        /// <summary>
        /// Height of the control showing the number of rows.
        /// </summary>
        public int HeightAllRowsVisible(int lines)
        {
            int h = bcl_Data.LabelTotalHeight() + (dgv_Data.ColumnHeadersVisible ? dgv_Data.ColumnHeadersHeight : 0) + lines * dgv_Data.RowTemplate.Height + 2 * SystemInformation.BorderSize.Height + 2;
            if (dgv_Data.Columns.GetColumnsWidth(DataGridViewElementStates.Visible) > dgv_Data.ClientSize.Width) h += SystemInformation.HorizontalScrollBarHeight;
            return SizeFromClientSize(new Size(ClientSize.Width, h)).Height;
        }
        /// <summary>
        /// Height of the control showing all rows.
        /// </summary>
        public int HeightAllRowsVisible() { return HeightAllRowsVisible(dgv_Data.Rows.Count); }

        private bool UpdateControl_Active = false;
        private void UpdateControl()
        {
            if (UpdateControl_Active || bcl_Data == null) return;
            UpdateControl_Active = true;
            try
            {
                if (SizeAutoAdapt || HeightAutoAdapt) Height = HeightAllRowsVisible();
                bcl_Data.Bounds = ClientRectangle;
            }
            finally { UpdateControl_Active = false; }
        }

        #endregion

        #region Copy and serialization

        /// <summary>
        /// Takes the settings over.
        /// </summary>
        public void CopyFrom(UnitNumberGridWinCtrl From)
        {
            if (From == null) return;
            NumberFormatButtons = From.NumberFormatButtons;
            NumberWithUnit = From.NumberWithUnit;
            UnitLabelToolTip = From.UnitLabelToolTip;
            ColumnHeadersVisible = From.ColumnHeadersVisible;
            AutoSizeColumnsMode = From.AutoSizeColumnsMode;
            ReadOnly = From.ReadOnly;
            AllowUserToChangeNumberOfRows = From.AllowUserToChangeNumberOfRows;
            BackColorUsedForGridBackgroundColor = From.BackColorUsedForGridBackgroundColor;
        }

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0, ClassVersion);
            info.AddValue(prefix + 1, NumberWithUnit_);
            info.AddValue(prefix + 2, (int)UnitLabelToolTip_);
            info.AddValue(prefix + 3, (int)AutoSizeColumnsMode);
        }
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + 0);
            NumberWithUnit = info.GetBoolean(prefix + 1);
            UnitLabelToolTip = (UnitLabelToolTip)info.GetInt32(prefix + 2);
            AutoSizeColumnsMode = (DataGridViewAutoSizeColumnsMode)info.GetInt32(prefix + 3);
        }

        #endregion
    }
}
