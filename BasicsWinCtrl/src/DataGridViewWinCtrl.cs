/*
 * Hosts a DataGridView inside a labelled base control and binds a DataTable to it. Each time the
 * data or a cell changes, the tooltip of the header or cell is cleared and an event is raised so
 * subscribers can fill it in. The constructor checks a license, configures the grid and attaches a
 * context menu that is cleared and rebuilt on every opening. The rebuilt menu holds a copy-as-text
 * item, column width modes, header visibility toggles and whatever the public
 * ContextMenuStrip_Opening hook adds. Header and background flags live in private fields and reach
 * the grid through UpdateVisibility and UpdateColor, and GetObjectData and SetObjectData store and
 * restore them under matching numbered keys. Static helpers convert between string matrices,
 * DataTables and tab-separated text, and between width modes and their display names.
 */
using System;
using Basics;
using Resources;

using System.Drawing;
using System.Data;
using System.Data.Linq;
using System.Windows.Forms;
using System.Collections;
using System.Text;

namespace BasicsWinCtrl {
    /// <summary>
    /// Labelled control hosting a DataGridView with a context menu, display options and serialization of its settings.
    /// </summary>
    [System.ComponentModel.LicenseProvider(typeof(BaseLicenseProvider))]
    public class DataGridViewWinCtrl : BaseControlLabelled, IRecurSerializable {

        /// <summary>
        /// The grid is the ClientControl built in the constructor; it is cast once and kept here
        /// for all later access.
        /// </summary>
        private DataGridView dgv_Data = null;
        // Parameters related to column width
		private const string txt_mi_ColumnWidth = "Column width";

        /// <summary>
        /// A public delegate field rather than an event; it is invoked near the end of each menu
        /// rebuild so outside code can append items before the final separator cleanup runs.
        /// </summary>
        public System.ComponentModel.CancelEventHandler ContextMenuStrip_Opening;

        #region Static methods

        /// <summary>
        /// Gets the settings mode name.
        /// </summary>
        /// <param name="DataGridWidthMode">DataGrid resizing mode.</param>
        public static string DataGridWidthModeToName(DataGridWidthMode DataGridWidthMode) {

            // Every positive value maps to the same name, so a named case below is reached only
            // when its value is zero or negative.
            if(DataGridWidthMode > 0)
                return "User defined";

            switch(DataGridWidthMode) {

            case DataGridWidthMode.TextSize:
                return "Autofit text width";

            case DataGridWidthMode.TextSizeWithHeader:
                return "Autofit text and header width";

            case DataGridWidthMode.FitWidth:
                return "Fit to controls width";
            }
            // Values without a custom display name fall back to the enum identifier.
            return DataGridWidthMode.ToString();
        }
        /// <summary>
        /// Recovers the DataGrid resizing mode from its name.
        /// </summary>
        /// <param name="str">DataGrid resizing mode name.</param>
        public static DataGridWidthMode DataGridWidthModeFromName(string str) {
            // Each enum value is turned into its display name and compared with CompareTo, and the
            // first match wins. Since all positive values share one name, that name maps back to
            // the first positive value in GetValues order. A null str throws on the call.
            System.Array names = Enum.GetValues(typeof(DataGridWidthMode));
            for(int i = 0; i<names.Length; i++) {
                if(str.CompareTo(DataGridWidthModeToName((DataGridWidthMode)names.GetValue(i))) == 0)
                    return (DataGridWidthMode)names.GetValue(i);
            }
            // Reached for any text that DataGridWidthModeToName never produces.
            throw new Exception("DataGridViewWinCtrl.DataGridWidthModeFromName: '" + str + "' is not a valid DataGridWidthMode name.");
        }
        /// <summary>
        /// Return DataTable with string data.
        /// </summary>
        /// <param name="str">Tabular string data.</param>
        public static System.Data.DataTable DataTableFromString(string[,] str) {
            return DataTableFromString(str, false);
        }
        /// <summary>
        /// Return DataTable with string data.
        /// </summary>
        /// <param name="str">Tabular string data.</param>
        /// <param name="FirstRowIsHeader">Indicates if the first row is header.</param>
        public static System.Data.DataTable DataTableFromString(string[,] str, bool FirstRowIsHeader) {
            // Null input yields an empty table with no columns rather than null.
            System.Data.DataTable DataTable = new System.Data.DataTable("DataTableFromString");
            if(str == null)
                return DataTable;
            int n = str.GetLength(0);
            int m = str.GetLength(1);
            int i = 0;
            System.Data.DataRow row;
            // With a header row, row 0 supplies the column names and an empty name becomes "column
            // j". Two equal non-empty names make Columns.Add throw.
            if(FirstRowIsHeader) {
                i = 1;
                for(int j = 0; j<m; j++) {
                    if(str[0, j].Length > 0)
                        DataTable.Columns.Add(str[0, j], typeof(string));
                    else
                        DataTable.Columns.Add("column " + j.ToString(), typeof(string));
                }
            }
            else {
                for(int j = 0; j<m; j++)
                    DataTable.Columns.Add("column " + j.ToString(), typeof(string));
            }
            // Data rows start at i, which is 1 with a header and 0 without; a 3x2 matrix with a
            // header gives 2 columns and 2 data rows.
            for(int j, k = i; k<n; k++) {
                row = DataTable.NewRow();
                for(j = 0; j<m; j++)
                    row[j] = str[k, j];
                DataTable.Rows.Add(row);
            }
            return DataTable;
        }
        /// <summary>
        /// Turns a string array into a bidimensional string matrix,
        /// padding the missing string data with string.Empty.
        /// </summary>
        public static string[,] StringArrayToStringMatrix(params string[][] str) {
            // A null or empty outer array gives a 0x0 matrix; a null inner row would throw in the
            // width loop.
            if(str == null)
                return new string[0, 0];
            int n = str.Length;
            if(n == 0)
                return new string[0, 0];
            // p becomes the longest row length, so {"a","b"},{"c"} produces a 2x2 matrix with
            // s[1,1] set to string.Empty.
            int p = 0;
            for(int i = 0; i<n; i++)
                p = Math.Max(p, str[i].Length);
            string[,] s = new string[n, p];
            for(int j, i = 0; i<n; i++) {
                for(j = 0; j<str[i].Length; j++)
                    s[i, j] = str[i][j];
                for(j = str[i].Length; j<p; j++)
                    s[i, j] = string.Empty;
            }
            return s;
        }
        /// <summary>
        /// Turns a DataTable into a bidimensional string matrix.
        /// </summary>
        public static string[,] DataTableToString(System.Data.DataTable dt_Data) {
            return DataTable2String(dt_Data, false);
        }
        /// <summary>
        /// Turn a DataTable into a bidimensional matrix.
        /// </summary>
        /// <param name="dt_Data">Data table.</param>
        /// <param name="FirstRowIsHeader">Indicates if the first row is header.</param>
        /// <returns>Table with string data.</returns>
        public static string[,] DataTable2String(System.Data.DataTable dt_Data, bool FirstRowIsHeader) {

            if(dt_Data == null)
                return new string[0, 0];
            DataRowCollection drc = dt_Data.Rows;
            DataColumnCollection dcc = dt_Data.Columns;
            int n = drc.Count;
            int m = dcc.Count;
            int i = 0;

            string[,] str;
            // A header adds one extra first row of column names, and every data row shifts down by
            // one; drc[k-i] maps a matrix row back to its table row.
            if(FirstRowIsHeader) {
                n++;
                str = new string[n, m];
                for(int j = 0; j<m; j++)
                    str[0, j] = dcc[j].ColumnName;
                i = 1;
            }
            else
                str = new string[n, m];

            for(int j, k = i; k<n; k++) {
                j = 0;
                while(j<m) {
                    // The `as string` cast yields null for non-string values such as numbers or
                    // DBNull, so only string cells keep their text.
                    str[k, j] = drc[k-i][j] as string;
                    j++;
                }
            }

            return str;
        }
        /// <summary>
        /// Gets a text list from a data table in Csv format.
        /// </summary>
        public static string CsvFromDataTable(System.Data.DataTable dt) {
            // The output is the table name, a tab-separated line of column names, one
            // tab-separated line per row, then an Origin line. Values are written as ToString
            // gives them, with no quoting.
            if(dt == null)
                return string.Empty;
            StringBuilder sb = new StringBuilder();
            sb.Append(dt.TableName + "\r\n");
            DataRowCollection rows = dt.Rows;
            int n = rows.Count;
            int columns = dt.Columns.Count;
            // A table with no columns writes only its name and the Origin line; its rows are
            // skipped as well.
            if(columns > 0) {
                sb.Append(dt.Columns[0].ColumnName);
                for(int i = 1; i<columns; i++)
                    sb.Append("\t" + dt.Columns[i].ColumnName);
                sb.Append("\r\n");
                for(int i = 0; i<rows.Count; i++) {
                    // DBNull values print as an empty string through ToString.
                    sb.Append(rows[i][0].ToString());
                    for(int j = 1; j<columns; j++)
                        sb.Append("\t" + rows[i][j].ToString());
                    sb.Append("\r\n");
                }
            }
            // We add an Origin tag at the end of the results to get details on the content for future loading:
            sb.Append("Origin\t" + ObjectBase.Origin_Default);
            return sb.ToString();
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// These fields hold the display settings; the constructor, UpdateVisibility and
        /// UpdateColor copy them into the grid.
        /// </summary>
        DataGridViewContentAlignment HeaderAlignment_ = DataGridViewContentAlignment.MiddleCenter;
        bool RowHeadersVisible_ = false;
        bool ColumnHeadersVisible_ = true;
        bool BackColorUsedForGridBackgroundColor_ = true;
        /// <summary>
        /// Kept apart from dgv_Data.DataSource so the getter returns exactly the table that was
        /// assigned.
        /// </summary>
        System.Data.DataTable dt_Data = null;

        #endregion

        #region Construction

        public DataGridViewWinCtrl() : this(null) {
        }
        /// <summary>
        /// The base constructor receives the new DataGridView, which becomes ClientControl.
        /// </summary>
        public DataGridViewWinCtrl(Control LabelCounterWinCtrl) : base(new DataGridView(), LabelCounterWinCtrl) {

            // Verifies internal license so that it cannot be copied:
            if(System.ComponentModel.LicenseManager.Validate(typeof(DataGridViewWinCtrl),this).LicenseKey.CompareTo(typeof(DataGridViewWinCtrl).GUID.ToString()) != 0) {
                // Reached when the granted license key differs from this type's GUID string, so
                // construction fails instead of producing a control.
                throw new Exception("License for '" + GetType().FullName + "' was not granted.");
            }

            // ClientControl is the grid passed to the base constructor, so this cast yields that
            // grid.
            dgv_Data = ClientControl as DataGridView;
            dgv_Data.Text = "Filling table";
            dgv_Data.ColumnHeadersVisible = ColumnHeadersVisible_;
            dgv_Data.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgv_Data.RowHeadersVisible = RowHeadersVisible_;

            dgv_Data.AllowUserToOrderColumns = false;
            dgv_Data.ReadOnly = false;

            // Only the Opening handler is attached here; the items are built when the menu opens,
            // so they reflect the current settings.
            dgv_Data.ContextMenuStrip = BaseControl.ContextMenuStripNew(dgv_Data_ContextMenuStrip_Opening);

            // Keeps the grid background in step with BackColor; the explicit call below applies
            // the initial colour, since no change event fires during construction.
            BackColorChanged += UpdateColor;

            // Edits of data cells go through UpdateCellData so subscribers can set the cell
            // tooltip.
            dgv_Data.CellValueChanged += dgv_Data_CellValueChanged;

            UpdateColor(this, EventArgs.Empty);
        }

        #endregion

        #region IRecurSerializable Members

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
            // Keys are prefix_1 to prefix_4, and SetObjectData reads the same keys with the same
            // types, so the numbering must stay aligned in both methods.
            prefix += "_";
            // The autosize mode is stored as an int and cast back on restore.
            info.AddValue(prefix + 1.ToString(), (int)dgv_Data.AutoSizeColumnsMode);
            info.AddValue(prefix + 2.ToString(), RowHeadersVisible_);
            info.AddValue(prefix + 3.ToString(), ColumnHeadersVisible_);
            info.AddValue(prefix + 4.ToString(), BackColorUsedForGridBackgroundColor_);
        }
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
            prefix += "_";
            // Restoring writes the grid mode and the fields directly, bypassing the property
            // setters, so no change events fire.
            dgv_Data.AutoSizeColumnsMode = (DataGridViewAutoSizeColumnsMode)info.GetInt32(prefix + 1.ToString());
            RowHeadersVisible_ = info.GetBoolean(prefix + 2.ToString());
            ColumnHeadersVisible_ = info.GetBoolean(prefix + 3.ToString());
            // UpdateVisibility below pushes the header flags to the grid. The background flag is
            // only stored; the grid colour changes at the next UpdateColor call.
            BackColorUsedForGridBackgroundColor_ = info.GetBoolean(prefix + 4.ToString());
            UpdateVisibility();
        }

        #endregion

        #region IBasicPropertyMethod

        #region Basic property

        public virtual System.Data.DataTable DataSource {
            get {
                return dt_Data;
            }
            set {
                // The field is assigned before binding so that handlers reading DataSource see the
                // new table. UpdateData then restyles the generated columns. Any exception goes to
                // ExceptionRequest and is not rethrown, and in that case DataSourceChanged does
                // not fire. The event's sender is the grid, not this control.
                try {
                    dt_Data = value;
                    dgv_Data.DataSource = dt_Data; 
                    UpdateData();
                    if(DataSourceChanged != null)
                        DataSourceChanged(dgv_Data, EventArgs.Empty);

                }
                catch(Exception ex) {
                    ExceptionRequest("DataGridViewWinCtrl.DataSource: Exception assigning grid data.", ex);
                }
            }
        }

        public event EventHandler DataSourceChanged;

        #endregion
        #region Other properties

        public DataGridView DataGridView {
            get {
                return dgv_Data;
            }
        }

        public class CellChangedEventArgs {
            public DataGridViewCell Cell;
        }
        public delegate void CellChangedEventHandler(object sender, CellChangedEventArgs args);
        public event CellChangedEventHandler HeaderChanged;
        public event CellChangedEventHandler CellChanged;

        public virtual bool BackColorUsedForGridBackgroundColor {
            get {
                return BackColorUsedForGridBackgroundColor_;
            }
            set {
                // An unchanged value returns early, so the grid is not recoloured needlessly.
                if(BackColorUsedForGridBackgroundColor_ == value)
                    return;
                BackColorUsedForGridBackgroundColor_ = value;
                UpdateColor(this, EventArgs.Empty);
            }
        }
        public DataGridViewAutoSizeColumnsMode DataGridViewColumnsMode {
            get {
                return dgv_Data.AutoSizeColumnsMode;
            }
            set {
                // There is no equality check here, so the event fires even when the same mode is
                // set again.
                dgv_Data.AutoSizeColumnsMode = value;
                if(DataGridViewColumnsModeChanged != null)
                    DataGridViewColumnsModeChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler DataGridViewColumnsModeChanged;
        public bool ColumnHeadersVisible {
            get {
                return ColumnHeadersVisible_;
            }
            set {
                // The early return means visibility events fire only on a real change.
                if(ColumnHeadersVisible_ == value)
                    return;
                ColumnHeadersVisible_ = value;
                UpdateVisibility();
                if(ColumnHeadersVisibleChanged != null)
                    ColumnHeadersVisibleChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ColumnHeadersVisibleChanged;
        public bool RowHeadersVisible {
            get {
                return RowHeadersVisible_;
            }
            set {
                if(RowHeadersVisible_ == value)
                    return;
                RowHeadersVisible_ = value;
                UpdateVisibility();
                if(RowHeadersVisibleChanged != null)
                    RowHeadersVisibleChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler RowHeadersVisibleChanged;
        public DataGridViewContentAlignment HeaderAlignment {
            get {
                return HeaderAlignment_;
            }
            set {
                // NotSet is normalised to MiddleCenter. The value reaches the headers only in
                // UpdateData, which runs when a new DataSource is assigned.
                if(value == DataGridViewContentAlignment.NotSet)
                    value = DataGridViewContentAlignment.MiddleCenter;
                HeaderAlignment_ = value;
                if(HeaderAlignmentChanged != null)
                    HeaderAlignmentChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler HeaderAlignmentChanged;

        #endregion
        #region Private methods

        // UpdateData
        // Updates the attributes of the control after receiving new data.
        private void UpdateData() {
            try {
                string nl = Environment.NewLine;
                DataGridViewColumnCollection cc = dgv_Data.Columns;
                DataGridViewColumn col;
                // For each column, the header tooltip is cleared and HeaderChanged is raised so a
                // subscriber can set new text; the alignment is applied afterwards.
                for(int i = 0; i<cc.Count; i++) {
                    col = dgv_Data.Columns[i];
                    // The single shared args object is reused for every column, so a handler must
                    // not keep a reference to it after returning.
                    ToolTipEventArgs.Cell = col.HeaderCell;
                    ToolTipEventArgs.Cell.ToolTipText = string.Empty;
                    if(HeaderChanged != null)
                        HeaderChanged(this, ToolTipEventArgs);
                    col.HeaderCell.Style.Alignment = HeaderAlignment_;
                }
            }
            catch(Exception ex) {
                ExceptionRequest("DataGridViewWinCtrl.UpdateData: Exception updating table data.", ex);
            }
        }
        private void UpdateColor(object sender, EventArgs args) {
            // Alpha is forced to 255 while the RGB of BackColor is kept, so a semi-transparent
            // back colour shows as an opaque background.
            if(BackColorUsedForGridBackgroundColor_)
                dgv_Data.BackgroundColor = Color.FromArgb(255, BackColor);
            else
                dgv_Data.BackgroundColor = SystemColors.Window;
            dgv_Data.ForeColor = SystemColors.WindowText;
        }

        private void UpdateVisibility() {
            // These properties return the private fields, so the grid mirrors the stored flags.
            dgv_Data.ColumnHeadersVisible = ColumnHeadersVisible;
            dgv_Data.RowHeadersVisible = RowHeadersVisible;
        }

		/// <summary>
		/// One args instance is shared by HeaderChanged and CellChanged; its Cell is overwritten
		/// before each raise.
		/// </summary>
		CellChangedEventArgs ToolTipEventArgs = new CellChangedEventArgs();

		/// <summary>
		/// Clears the cell tooltip and then raises CellChanged so a subscriber can supply new text;
		/// handler exceptions are reported rather than thrown.
		/// </summary>
		private void UpdateCellData(DataGridViewCell Cell) {
			try {
				ToolTipEventArgs.Cell = Cell;
				ToolTipEventArgs.Cell.ToolTipText = string.Empty;
				if(CellChanged != null)
				CellChanged(this, ToolTipEventArgs);
			}
			catch(Exception ex) {
				ExceptionRequest("DataGridViewWinCtrl.UpdateCellToolTipText: Exception generating tool tip text.", ex);
			}
		}

		#endregion

		#endregion

		#region Context menu methods

		/// <summary>
		/// Recovers a menu item for changing the DataGridView autosize mode.
		/// </summary>
		/// <param name="tsic">Tool strip item collection where the menu must be added.</param>
		/// <param name="dgv">DataGridView working object.</param>
		public static void AddMenuItem_DataGridView_AutoSizeColumnsMode(ToolStripItemCollection tsic, DataGridView dgv) {
			AddMenuItem_DataGridView_AutoSizeColumnsMode(tsic, new DataGridViewAutoSizeColumnsMode[] { DataGridViewAutoSizeColumnsMode.Fill,
				DataGridViewAutoSizeColumnsMode.AllCells,             DataGridViewAutoSizeColumnsMode.AllCellsExceptHeader,
				DataGridViewAutoSizeColumnsMode.DisplayedCells,       DataGridViewAutoSizeColumnsMode.DisplayedCellsExceptHeader,
				DataGridViewAutoSizeColumnsMode.ColumnHeader}, dgv);
		}
		/// <summary>
		/// Recovers a menu item for changing the DataGridView autosize mode.
		/// </summary>
		/// <param name="tsic">Tool strip item collection where the menu must be added.</param>
		/// <param name="Modes">DataGridViewAutoSizeColumnsMode list to select from.</param>
		/// <param name="dgv">DataGridView working object.</param>
		public static void AddMenuItem_DataGridView_AutoSizeColumnsMode(ToolStripItemCollection tsic, DataGridViewAutoSizeColumnsMode[] Modes, DataGridView dgv) {
			// A null Modes offers every enum value; the ArrayList converts the untyped Array into
			// a typed array.
			if(Modes == null)
				Modes = new ArrayList(Enum.GetValues(typeof(DataGridViewAutoSizeColumnsMode))).ToArray(typeof(DataGridViewAutoSizeColumnsMode)) as DataGridViewAutoSizeColumnsMode[];
			// One handler serves all items. It maps the clicked item's text back to a mode through
			// the name helpers, so those names must round-trip.
			EventHandler mi_ClickEvent = delegate(object s, EventArgs e) {
				 dgv.AutoSizeColumnsMode = DataGridViewUnitNumberColumn.DataGridViewAutoSizeColumnsModeFromName((s as ToolStripMenuItem).Text);
			 };
			ToolStripMenuItem mi_SizeMode = BaseControl.ToolStripMenuItemNew(txt_mi_ColumnWidth);
			// Each item is created checked when its mode equals the grid's current mode at build
			// time.
			for(int i = 0; i<Modes.Length; i++)
				mi_SizeMode.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(DataGridViewUnitNumberColumn.DataGridViewAutoSizeColumnsMode_Name(Modes[i]),mi_ClickEvent, Modes[i] == dgv.AutoSizeColumnsMode));
			tsic.Add(mi_SizeMode);
		}
		/// <summary>
		/// Add a submenu of options for the data grid
		/// </summary>
		/// <param name="tsic">Tool strip item collection where the menu must be added.</param>
		public void AddMenuItem_Options(ToolStripItemCollection tsic) {
			// Column size:
			AddMenuItem_DataGridView_AutoSizeColumnsMode(tsic, dgv_Data);
			// Tabs:
			ToolStripMenuItem mi = BaseControl.ToolStripMenuItemNew("Tabs");
			// The handlers go through the property setters so change events fire. The checked
			// state is captured when the menu is built, which is acceptable because the menu is
			// rebuilt on each opening.
			mi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew("Columns", delegate(object s, EventArgs e) { ColumnHeadersVisible = !ColumnHeadersVisible_; },ColumnHeadersVisible_));
			mi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew("Rows", delegate(object s, EventArgs e) { RowHeadersVisible = !RowHeadersVisible_; }, RowHeadersVisible_));
			tsic.Add(mi);
		}
        /// <summary>
        /// Add a menu item that copies the table data to the clipboard.
        /// </summary>
        /// <param name="tsic">Tool strip item collection where the menu must be added.</param>
        public void AddMenuItem_Copy(ToolStripItemCollection tsic) {
            // The copy item is offered only when a table has been assigned through DataSource.
            if(dt_Data != null) {
                // Passing true to SetDataObject keeps the tab-separated text on the clipboard
                // after the application exits.
                tsic.Add(BaseControl.ToolStripMenuItemNew(DrawingFormsExtensions.ToBitmap(Resources.Icons.PreDef.DocDouble, BaseControl.ToolStripMenuItemIconSize), "Copy table", delegate(object s, EventArgs e) { Clipboard.SetDataObject(CsvFromDataTable(dt_Data),true); }));
            }
        }


		#endregion

		#region Other tools

		/// <summary>
		/// The setter also forwards to the grid, replacing the menu created in the constructor
		/// along with its rebuild-on-open handler.
		/// </summary>
		public override ContextMenuStrip ContextMenuStrip {
            get {
                return base.ContextMenuStrip;
            }

            set {
                base.ContextMenuStrip = value;
                dgv_Data.ContextMenuStrip = value;
            }
        }

		/// <summary>
		/// The items are cleared and rebuilt on every opening in this order: copy, separator,
		/// options, external hook, then SeparatorRemoveAllOdds. The separator cleanup runs last, so
		/// it also sees any items the hook added.
		/// </summary>
		private void dgv_Data_ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
			tsic.Clear();
            AddMenuItem_Copy(tsic);
            DrawingFormsExtensions.SeparatorAdd(tsic);
            AddMenuItem_Options(tsic);
            if(ContextMenuStrip_Opening != null)
                ContextMenuStrip_Opening(sender, e);
            DrawingFormsExtensions.SeparatorRemoveAllOdds(tsic);
		}

        private void dgv_Data_CellValueChanged(object sender, DataGridViewCellEventArgs e) {
            try {
                // RowIndex -1 is the column header row, so header edits do not trigger a cell
                // tooltip update.
                if(e.RowIndex >= 0) {
                    UpdateCellData(dgv_Data[e.ColumnIndex, e.RowIndex]);
                }
            }
            catch(Exception ex) {
                ExceptionRequest(GetType().Name + ".dgv_Data_CellValueChanged: Exception changing value.", ex);
            }
        }

        #endregion
    }
}
