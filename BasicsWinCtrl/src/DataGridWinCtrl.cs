/*
 * Wraps a WinForms DataGrid inside a labelled base control, showing a DataTable and sizing its
 * columns by one of several width modes. Setting DataSource, changing header visibility or width
 * mode, resizing the control and loading serialized settings all lead into UpdateColumnWidth,
 * which rebuilds the grid's table style and column widths from the option fields. A context menu
 * is rebuilt each time it opens and offers copying the table as tab-separated text and changing
 * the options. Static helpers convert between string matrices, jagged string arrays, DataTables
 * and clipboard text.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Basics;
using Resources;

#endregion

namespace BasicsWinCtrl
{
   [LicenseProvider(typeof(BaseLicenseProvider))]
   public class DataGridWinCtrl : BaseControlLabelled, IRecurSerializable
   {
      /// <summary>
      /// Inner grid, obtained by casting the client control passed to the base constructor; all
      /// display settings are pushed onto it.
      /// </summary>
      readonly DataGrid dg_Data;

      /// <summary>
      /// Option fields read by UpdateTableStyle and UpdateColumnWidth and persisted by
      /// GetObjectData; the constructor initialises the grid's header visibility from these
      /// defaults.
      /// </summary>
      bool                 RowHeadersVisible_                    = false;
      bool                 ColumnHeadersVisible_                 = true;
      bool                 BackColorUsedForGridBackgroundColor_  = true;
      /// <summary>
      /// Positive values are treated as a fixed pixel width for every column rather than as a named
      /// mode.
      /// </summary>
      DataGridWidthMode    DataGridWidthMode_                    = DataGridWidthMode.FitWidth;

      public DataGridWinCtrl() : base(new DataGrid())
      {
         // The granted license key must equal this type's GUID string; any mismatch aborts
         // construction.
         if(LicenseManager.Validate(typeof (DataGridWinCtrl), this).LicenseKey.CompareTo(typeof(DataGridWinCtrl).GUID.ToString()) != 0)
         { throw new Exception("License for '" + GetType().FullName + "' was not granted."); }

         dg_Data          = ClientControl   as  DataGrid;

         dg_Data.Text     = "Filling table";
         dg_Data.ColumnHeadersVisible = ColumnHeadersVisible_;
         dg_Data.RowHeadersVisible    = RowHeadersVisible_;

		   dg_Data.AllowSorting    = false;
		   dg_Data.CaptionVisible  = false;
         dg_Data.ReadOnly        = false;
		   
         // The menu is created with an Opening handler that rebuilds its items each time it opens,
         // so check marks reflect the current settings.
         dg_Data.ContextMenuStrip    = BaseControl.ContextMenuStripNew(dg_Data_ContextMenuStrip_Opening);

         BackColorChanged += (s,e) => UpdateColor();
         // Only FitWidth depends on the control width, so other modes skip the recalculation on
         // resize.
         SizeChanged += (sender,e) => { SuspendLayout(); if(DataGridWidthMode_ == DataGridWidthMode.FitWidth) UpdateColumnWidth(); ResumeLayout(); };

         UpdateColor();
      }
      public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
      {
         // Keys are the prefix plus _1 to _4, and SetObjectData must read the same keys with the
         // same types; for example, prefix "grid" stores the width mode as an int under "grid_1".
         prefix += "_";

         info.AddValue(prefix + "1", (int)DataGridWidthMode_);
         info.AddValue(prefix + "2",      RowHeadersVisible_);
         info.AddValue(prefix + "3",      ColumnHeadersVisible_);
         info.AddValue(prefix + "4",      BackColorUsedForGridBackgroundColor_);
      }
      public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
      {
         prefix += "_";

         DataGridWidthMode_ = (DataGridWidthMode)info.GetInt32(prefix + "1");
         RowHeadersVisible_ =                    info.GetBoolean(prefix + "2");
         ColumnHeadersVisible_ =                 info.GetBoolean(prefix + "3");
         BackColorUsedForGridBackgroundColor_ =  info.GetBoolean(prefix + "4");

         // The fields are assigned directly, bypassing the property setters, so no change events
         // fire; styles and widths are re-applied here instead.
         UpdateTableStyle();
         UpdateColumnWidth();
      }

           public static string DataGridWidthModeToName(DataGridWidthMode DataGridWidthMode)
           {
              // Any positive value is a user-defined pixel width, so it gets one shared name
              // before the named modes are checked.
              if(DataGridWidthMode > 0)                             return "User defined";

              switch(DataGridWidthMode)
              {
              case DataGridWidthMode.TextSize:                      return "Autofit text width";
              case DataGridWidthMode.TextSizeWithHeader:            return "Autofit text and header width";
              case DataGridWidthMode.FitWidth:                      return "Fit to controls width";
              }                                                     return DataGridWidthMode.ToString();
           }
           public static DataGridWidthMode DataGridWidthModeFromName(string str)
           {
              // Compares the display name of each defined enum value, so it accepts exactly the
              // texts DataGridWidthModeToName produces for those values; any other string throws.
              Array sa = Enum.GetValues(typeof(DataGridWidthMode));

              for(int i=0; i<sa.Length; i++)
              { if(str.CompareTo(DataGridWidthModeToName((DataGridWidthMode)sa.GetValue(i))) == 0) return (DataGridWidthMode)sa.GetValue(i); }

              throw new Exception("DataGridWinCtrl.DataGridWidthModeFromName: '" + str + "' is not a valid DataGridWidthMode name.");
           }
      public virtual DataTable DataSource
      {
         get
         {
            return dt_Data;
         }
         set
         {
            // Errors while binding or sizing are routed to ExceptionRequest rather than thrown to
            // the caller.
            try
            {
               dt_Data                 = value;
               dg_Data.DataSource      = dt_Data;

               UpdateColumnWidth();
               // The event is raised with the inner grid as sender, not this control.
               if(DataSourceChanged != null) DataSourceChanged(dg_Data, EventArgs.Empty);
            }
            catch(Exception e)
            { ExceptionRequest("DataGridWinCtrl.DataSource: Exception assigning grid data.",e); }
         }
      }

      DataTable dt_Data = null;
      public event EventHandler DataSourceChanged;

      public DataGrid DataGrid
      {
         get
         {
            return dg_Data;
         }
      }

      public virtual bool BackColorUsedForGridBackgroundColor
      {
         get
         {
            return BackColorUsedForGridBackgroundColor_;
         }
         set
         {
            if(BackColorUsedForGridBackgroundColor_ == value) return;

            BackColorUsedForGridBackgroundColor_ = value;
            UpdateColor();
         }
      }
      public DataGridWidthMode DataGridWidthMode
      {
         get
         {
            return DataGridWidthMode_;
         }
         set
         {
            // Unlike the header properties, this setter has no equality check, so assigning the
            // current mode still recomputes widths and raises the event.
            DataGridWidthMode_   = value;
            UpdateColumnWidth();
            if(DataGridWidthModeChanged != null) DataGridWidthModeChanged(this, EventArgs.Empty);
         }
      }
      public event EventHandler DataGridWidthModeChanged;

      public bool ColumnHeadersVisible
      {						 
         get
         {			 				 					
            return ColumnHeadersVisible_;						
         }										 								
         set							 				
         {										 					
            if(ColumnHeadersVisible_ == value) return;		 
            														 					
            ColumnHeadersVisible_ = value;
            // UpdateColumnWidth clears and rebuilds the table style again, so the column widths
            // left on the grid are the ones it computes.
            UpdateTableStyle();
            UpdateColumnWidth();

            if(ColumnHeadersVisibleChanged != null) ColumnHeadersVisibleChanged(this, EventArgs.Empty);	
         }										 					
      }                                        
      public event EventHandler     ColumnHeadersVisibleChanged;

      public bool RowHeadersVisible
      {						 
         get
         {			 				 					
            return RowHeadersVisible_;						
         }										 								
         set							 				
         {										 					
            if(RowHeadersVisible_ == value) return;		 
            														 					
            RowHeadersVisible_   = value;
            UpdateTableStyle();
            UpdateColumnWidth();

            if(RowHeadersVisibleChanged != null) RowHeadersVisibleChanged(this, EventArgs.Empty);	
         }										 					
      }                                       
      public event EventHandler     RowHeadersVisibleChanged;

      private void UpdateColor()
      {
         // When enabled, the grid background follows the control's BackColor, which the
         // BackColorChanged handler keeps in sync; otherwise it uses the system window color.
         if(BackColorUsedForGridBackgroundColor_)
         { dg_Data.BackgroundColor = BackColor; }
         else
         { dg_Data.BackgroundColor = SystemColors.Window; }
      }
      private void UpdateTableStyle()
      {
         // Styles are rebuilt from scratch; without a bound DataTable the grid is left with no
         // table style.
         dg_Data.TableStyles.Clear();
         DataTable dt = dg_Data.DataSource as DataTable;

         if(dt == null) return;

         DataColumnCollection dcol = dt.Columns;
         DataGridTableStyle dgts;

         dgts              = new DataGridTableStyle();
         // The grid applies a table style only when its MappingName equals the bound table's
         // TableName.
         dgts.MappingName  = dt.TableName;
         dgts.RowHeadersVisible    =  RowHeadersVisible_;
         dgts.ColumnHeadersVisible =  ColumnHeadersVisible_;

         // Added before the loop because the grid fills GridColumnStyles for the bound table when
         // the style is added; a lookup for a column without a style returns null, hence the
         // check.
         dg_Data.TableStyles.Add(dgts);

         for(int c=0; c<dcol.Count; c++)
         {
            // Boolean columns are narrowed to the check box width plus a 4 pixel margin.
            if(dcol[c].DataType == typeof(bool))
            {
               DataGridColumnStyle dgcs = dgts.GridColumnStyles[dt.Columns[c].ColumnName];
               if(dgcs != null) dgcs.Width = SystemInformation.MenuCheckSize.Width + 4;
            }
         }

         dg_Data.ColumnHeadersVisible  = ColumnHeadersVisible;
         dg_Data.RowHeadersVisible     = RowHeadersVisible;
      }
      private void UpdateColumnWidth()
      {
         // Returns without effect until the grid exists and is bound to a DataTable.
         if(dg_Data == null) return;

         DataTable dt = dg_Data.DataSource as DataTable;

         if(dt == null) return;

         try
         {
            // A fresh style is built each time, replacing any set by UpdateTableStyle, so the
            // widths below decide the final layout.
            dg_Data.TableStyles.Clear();
            DataGridTableStyle dgts = new DataGridTableStyle();
            dgts.MappingName        =  dt.TableName;
            dgts.RowHeadersVisible  =  RowHeadersVisible_;
            dgts.ColumnHeadersVisible  =  ColumnHeadersVisible_;
            dg_Data.TableStyles.Add(dgts);

            dg_Data.ColumnHeadersVisible  = ColumnHeadersVisible;
            dg_Data.RowHeadersVisible     = RowHeadersVisible;

            Graphics g  = BaseControl.Graphics;
            Font     f  = dg_Data.Font;
            // The width of four digits in the grid font serves as the minimum column width for
            // FitWidth and for string columns.
            int      w  = g.MeasureString("1234", f).ToSize().Width;

            // Positive mode values are a fixed pixel width: mode 120 sets every column to 120
            // pixels.
            if((int)DataGridWidthMode_ >= 1)
            {
               int width = (int)DataGridWidthMode_;
               for(int c=0; c<dt.Columns.Count; c++) dgts.GridColumnStyles[dt.Columns[c].ColumnName].Width = width;
            }
            else
            if(DataGridWidthMode_ == DataGridWidthMode.FitWidth)
            {
               int     vsw = 0;
               // Room for the vertical scroll bar is reserved only when not all rows fit.
               if(dg_Data.VisibleRowCount < dt.Rows.Count) vsw = SystemInformation.VerticalScrollBarWidth;

               // Example: client width 404, 4 columns and no scroll bar give (404-4-0)/4 = 100
               // pixels each; Math.Max(1, ...) avoids dividing by zero when the table has no
               // columns.
               int width   = (ClientSize.Width - 4 - vsw)/Math.Max(1,dt.Columns.Count);
               width       = Math.Max(w, width);

               for(int c=0; c<dt.Columns.Count; c++) dgts.GridColumnStyles[dt.Columns[c].ColumnName].Width = width;
            }
            else
            if(DataGridWidthMode_ == DataGridWidthMode.TextSize || DataGridWidthMode_ == DataGridWidthMode.TextSizeWithHeader)
            {
               int width;
               for(int c=0; c<dt.Columns.Count; c++)
               {
                  width = 0;
                  // String columns take the widest measured cell, at least the four-digit width;
                  // boolean columns use the check box width plus 2; other types start at 0.
                  if(dt.Columns[c].DataType == typeof(string))
                  {
                     for(int r=0; r<dt.Rows.Count; r++)
                        width = Math.Max(width, g.MeasureString(dt.Rows[r][c] as string, f).ToSize().Width);
                     
                     width    = Math.Max(w, width);
                  }
                  else
                  if(dt.Columns[c].DataType == typeof(bool))
                  { width = SystemInformation.MenuCheckSize.Width + 2; }

                  // The header name plus 4 pixels can only widen a column, never narrow it.
                  if(DataGridWidthMode_ == DataGridWidthMode.TextSizeWithHeader)
                     width    = Math.Max(width, g.MeasureString(dt.Columns[c].ColumnName, f).ToSize().Width + 4);

                  // A 2 pixel margin is added to every computed width.
                  dgts.GridColumnStyles[dt.Columns[c].ColumnName].Width = width + 2;
               }
            }
            else
            { ExceptionRequest("DataGridWinCtrl.UpdateColumnWidth: Unmanaged data gridt width mode '" + DataGridWidthMode_.ToString() + "'."); }
         }
         catch(Exception e)
         { ExceptionRequest("DataGridWinCtrl.UpdateColumnWidth: Exception updating column width.", e); }
      }

      public override ContextMenuStrip ContextMenuStrip { 
         get => base.ContextMenuStrip;
         // Mirrors the menu onto the inner grid, which receives the right clicks over its area;
         // this replaces the menu set in the constructor.
         set { base.ContextMenuStrip = value;  dg_Data.ContextMenuStrip = value; }
      }

      public void AddMenuItem_Options(ToolStripItemCollection tsic)
      {
         ToolStripMenuItem tsmi_Options   = ToolStripMenuItemNew(ToolStripMenuItemText_Options);
         ToolStripMenuItem tsmi           = ToolStripMenuItemNew("Column width");

         // Named-mode items map their Text back through DataGridWidthModeFromName, so item texts
         // must be exactly the names from DataGridWidthModeToName.
         EventHandler cha = (s,e) => { DataGridWidthMode = DataGridWidthModeFromName((s as ToolStripMenuItem).Text); };

         DataGridWidthMode dgwm           = DataGridWidthMode;

         tsmi.DropDownItems.Add(ToolStripMenuItemNew(DataGridWidthModeToName(DataGridWidthMode.TextSize),         cha, dgwm == DataGridWidthMode.TextSize));
         tsmi.DropDownItems.Add(ToolStripMenuItemNew(DataGridWidthModeToName(DataGridWidthMode.TextSizeWithHeader),cha, dgwm == DataGridWidthMode.TextSizeWithHeader));
         tsmi.DropDownItems.Add(ToolStripMenuItemNew(DataGridWidthModeToName(DataGridWidthMode.FitWidth),           cha, dgwm == DataGridWidthMode.FitWidth));

         // Fixed width choices scale with the control width; integer division truncates before the
         // multiplication by 10, so a 500 pixel control gives 20, 30, 50, 70, 100, 130 and 200.
         long[] dgwma = {  ClientSize.Width/250*10,
                           ClientSize.Width/160*10,
                           ClientSize.Width/100*10,
                           ClientSize.Width/70*10,
                           ClientSize.Width/50*10,
                           ClientSize.Width/36*10,
                           ClientSize.Width/25*10 };

         ToolStripMenuItem tsmi_DGWMFix   = ToolStripMenuItemNew("Fixed width");

         EventHandler chai    = (s,e) => 
         {
            string str     = (s as ToolStripMenuItem).Text;
            int    n       = -1;
            
            // The item text is parsed back to a number and cast to the enum, which
            // UpdateColumnWidth reads as a fixed width when it is 1 or more.
            if(int.TryParse(str, out n))
            { DataGridWidthMode = (DataGridWidthMode)n; }
            else
            { ExceptionRequest("DataGridWinCtrl.AddMenuItem_Options: Unable to parse '" + str + "' as long."); }
         };

         for(int i=0; i<dgwma.Length; i++)
         { tsmi_DGWMFix.DropDownItems.Add(ToolStripMenuItemNew(dgwma[i].ToString(), chai, dgwma[i] == (int)DataGridWidthMode)); }

         tsmi.DropDownItems.Add(tsmi_DGWMFix);

         tsmi_Options.DropDownItems.Add(tsmi);

         tsmi         = ToolStripMenuItemNew("Tabs");
         // Each toggle inverts the stored flag through the property, which rebuilds the style and
         // raises its change event.
         tsmi.DropDownItems.Add(ToolStripMenuItemNew("Columns", (s,e) => { ColumnHeadersVisible = !ColumnHeadersVisible_;} , ColumnHeadersVisible_));
         tsmi.DropDownItems.Add(ToolStripMenuItemNew("Rows",    (s,e) => { RowHeadersVisible    = !RowHeadersVisible_;} ,    RowHeadersVisible_));

         tsmi_Options.DropDownItems.Add(tsmi);

         tsic.Add(tsmi_Options);
      }
      public void AddMenuItem_Copy(ToolStripItemCollection tsic)
      {
         // The copy item is offered only while a table is assigned.
         if(dt_Data != null)
         {
            // Copies the tab-separated text; passing true keeps the data on the clipboard after
            // the application exits.
            tsic.Add(ToolStripMenuItemNew(Icons.PreDef.DocDouble.ToBitmap(ToolStripMenuItemIconSize), "Copy table", (s,e) => Clipboard.SetDataObject(CsvFromDataTable(dt_Data), true)));
         }
      }

      void dg_Data_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
      {
         ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
         // Items are cleared and rebuilt on every opening so the check marks and the copy item
         // match the current state.
         tsic.Clear();

         AddMenuItem_Copy(tsic);
         tsic.SeparatorAdd();
         AddMenuItem_Options(tsic);
      }
      public static DataTable DataTableFromString(string[,] str)
      { return DataTableFromString(str, false); }

      /// <summary>
      /// Every column is typed string. With FirstRowIsHeader, row 0 names the columns (empty names
      /// become "column c") and data starts at row 1, so a 3x2 matrix yields 2 columns and 2 rows.
      /// A repeated header name makes Columns.Add throw. A null matrix returns an empty table.
      /// </summary>
      public static DataTable DataTableFromString(string[,] str, bool FirstRowIsHeader)
      {
           DataTable dt = new DataTable("DataTableFromString");

           if(str == null) return dt;

           int nr = str.GetLength(0);
           int nc = str.GetLength(1);

           int r = 0;
           DataRow row;

           if(FirstRowIsHeader)
           {
                for(int c=0; c<nc; c++)
                {
                     if(str[0, c].Length > 0) dt.Columns.Add(str[0, c], typeof(string));
                     else                     dt.Columns.Add("column " + c, typeof(string));
                }
                r = 1;
           }
           else
            {
                for(int c=0; c<nc; c++)
                     dt.Columns.Add("column " + c, typeof(string));
            }

           for(; r<nr; r++)
           {
                row = dt.NewRow();
                for(int c=0; c<nc; c++)
                     row[c] = str[r, c];

                dt.Rows.Add(row);
           }
           return dt;
      }

      /// <summary>
      /// Turns a jagged array into a rectangular matrix as wide as its longest row, padding short
      /// rows with empty strings: {"a","b"},{"c"} gives a 2x2 matrix whose [1,1] is empty. Null or
      /// empty input gives a 0x0 matrix.
      /// </summary>
      public static string[,] StringArrayToStringMatrix(params string[][] str)
      {
           if(str == null) return new string[0, 0];

           int n   = str.Length;

           if(n == 0) return new string[0, 0];

           int l = 0;
           for(int i=0; i<n; i++)
           {  l = Math.Max(l, str[i].Length); }

           string[,] sma = new string[n,l];

           int j;
           for(int i=0; i<n; i++)
           {
                j    = 0;
                for(; j <str[i].Length; j++)
                     sma[i, j] = str[i][j];

                j    = str[i].Length;
                for(; j <l; j++)
                     sma[i, j] = string.Empty;
           }
           return sma;
      }
      public static string[,] DataTableToString(DataTable dt_Data)
      { return DataTable2String(dt_Data, false); }

      /// <summary>
      /// With FirstRowIsHeader the column names fill row 0 and table row k lands in matrix row k+1,
      /// so 2 rows give a 3-row matrix. Cells are read with as string, so non-string values become
      /// null.
      /// </summary>
      public static string[,] DataTable2String(DataTable dt_Data, bool FirstRowIsHeader)
      {
         if(dt_Data == null) return new string[0, 0];

         DataRowCollection    rows = dt_Data.Rows;
         DataColumnCollection cols = dt_Data.Columns;

         // Despite its name, nc counts matrix rows and np counts columns.
         int nc = rows.Count;          //    number of row
         int np = cols.Count;
         int r  = 0; // if first row is header -> has to be +1

         string[,] res;

         if(FirstRowIsHeader)
         {
            nc++;
            res = new string[nc, np];

            for(int c=0; c<np; c++) res[0, c]   = cols[c].ColumnName;
            r  = 1;
         }
         else
         { res = new string[nc, np]; }

         for(int pr=r; pr<nc; pr++)
         {
            for(int pc=0; pc<np; pc++)
            { res[pr, pc] = rows[pr-r][pc] as string; }
         }
         return res;
      }
      /// <summary>
      /// Despite the name, fields are tab-separated with CRLF line ends: a table name line, a
      /// header line, one line per row from each cell's ToString, then an Origin line with no
      /// trailing line break. With no columns, only the name and Origin lines are written.
      /// </summary>
      public static string CsvFromDataTable(DataTable dt)
      {
         if(dt == null) return string.Empty;

         StringBuilder str = new StringBuilder();
         str.Append(dt.TableName + "\r\n");

         DataRowCollection rows        = dt.Rows;
         int               nr          = rows.Count;
         int               nc          = dt.Columns.Count;

         if(nc > 0)
         {
            str.Append(dt.Columns[0].ColumnName);

            for(int i=1; i<nc; i++) str.Append("\t" + dt.Columns[i].ColumnName);
            str.Append("\r\n");

            for(int i=0; i<rows.Count; i++)
            {
               str.Append(rows[i][0].ToString());

               for(int j=1; j<nc; j++) str.Append("\t" + rows[i][j].ToString());
               str.Append("\r\n");
            }
         }

         str.Append("Origin\t" + ObjectBase.Origin_Default);
         return str.ToString();
      }
   }
}
