/*
 * Shows a list control with a label above it and a filter text box below it; the text box narrows
 * which items from a full ArrayList are displayed. Setting DataSource stores the full list and
 * calls UpdateData, which binds the list to DataSorceFiltered. Typing in the filter box rebinds
 * the same way. A placeholder text stands for an empty filter, and the focus and Escape handlers
 * swap it in and out. SelectedIndex maps a selection in the filtered view back to a position in
 * the full list.
 */
using System;
using System.Collections;
using System.CodeDom;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
namespace BasicsWinCtrl
	{
	public class ListControlLabelledWithFilterWinCtrl : BaseControl
		{
		ListControl      lc_List           ;
		BaseControlLabelled bcl_List       ;
		TextBox         tb_Filter           ;

		public ListControlLabelledWithFilterWinCtrl() : this(new ListBox()) { }
		private Boolean Filter_StartsWith = false;
		private Boolean Filter_IgnoreCase = true;
		public ListControlLabelledWithFilterWinCtrl(ListControl ListControl)
			{
			tb_Filter                = new System.Windows.Forms.TextBox();
			tb_Filter	.Text        = FilterText;
			tb_Filter	.TextAlign   = HorizontalAlignment.Left;

			lc_List				  = ListControl;
			// ListControl itself has no IntegralHeight property, so it is set through reflection
			// when present; false lets the list take the exact height UpdateControl assigns.
			PropertyInfo propInInfo= lc_List.GetType()					  .GetProperty( "IntegralHeight" );
			if ( propInInfo!=null ) propInInfo   						.SetValue   ( lc_List, false , null );

			bcl_List = new BaseControlLabelled(lc_List);
			Controls_Add( bcl_List);
			Controls_Add( tb_Filter);
			SizeChanged			+= delegate(object s, EventArgs a) { UpdateControl(); };
			Load				+= delegate(object s, EventArgs a) { UpdateControl(); };
			BackColorChanged	+= delegate(object s, EventArgs a) { UpdateColor  (); };
			ForeColorChanged	+= delegate(object s, EventArgs a) { UpdateColor  (); };
			tb_Filter.TextChanged	+= delegate(object s, EventArgs a) 
				{ 
				// Text equal to the placeholder is skipped; when LostFocus restores the
				// placeholder, the empty text set on GotFocus has already shown every item.
				if ( FilterText.CompareTo(tb_Filter.Text)!=0 ) UpdateData(); 
				};

			tb_Filter.LostFocus		+= delegate(Object s, EventArgs e)
				{if (tb_Filter.Text.Length == 0) tb_Filter.Text = FilterText;};
			tb_Filter.GotFocus		+= delegate(Object s, EventArgs e)
				{if (tb_Filter.Text.CompareTo(FilterText)==0) tb_Filter.Text = String.Empty;};
			tb_Filter.KeyPress		+= delegate(Object s, KeyPressEventArgs e)
				{
				// Escape (character 27) restores the placeholder; TextChanged skips the
				// placeholder, so the refilter is called explicitly.
				if (e.KeyChar == (char) 27) 
					{
					tb_Filter.Text = FilterText;
					UpdateData();
					lc_List.Focus();
					}
				};
			tb_Filter.ContextMenuStrip = ContextMenuStripNew(tb_Filter_ContextMenuStrip_Opening);

			// Goes through the setter, which turns null into an empty list and binds it.
			DataSource = null;
			ToolTip.SetToolTip(tb_Filter, FilterToolTip);
			}

		public ListControl   ListControl { get { return lc_List ; } }
		public     Label         Label { get { return bcl_List.Label; } }
		public TextBox     FilterTextBox { get { return tb_Filter  ; } }
		public override String Text { get { return base.Text; } set { base.Text = value; bcl_List.Text = value; } }
		public static String FilterToolTip = "Type filter string to reduce number of visible list entries. "
			+ "\r\nEmpty filter string to show all items.\r\nRight click for options.";
		ArrayList DataSource_ = new ArrayList();
		public ArrayList DataSource
			{
			get { return DataSource_; }
			set 
				{ 
				// Null becomes an empty list, so the filtered list and the counts never see null.
				if (value == null) value = new ArrayList();
				DataSource_ = value;

				UpdateData();

				if (DataSourceChange != null) DataSourceChange(this, EventArgs.Empty);
				}
			}
		public event EventHandler DataSourceChange;
		public   ArrayList DataSorceFiltered
			{
			get
				{
				String FilterStr = tb_Filter.Text;
				// Both the placeholder and empty text mean no filter, and the same DataSource_
				// instance is returned. Example: with items "Apple" and "Pineapple" and the filter
				// "app" ignoring case, contains mode keeps both items and start-with mode keeps
				// only "Apple".
				Boolean FilterEntryDefined = FilterStr.CompareTo(FilterText) != 0 && FilterStr.Length > 0;
				if (!FilterEntryDefined) return DataSource_;

				StringComparison Comparison = StringComparison.Ordinal;
				if (Filter_IgnoreCase) Comparison = StringComparison.OrdinalIgnoreCase;

				ArrayList FilteredDataSource = new ArrayList(DataSource_.Count);
				if (Filter_StartsWith)
					{
					for(int i = 0; i < DataSource_.Count; i++)
						{
						if (DataSource_[i].ToString().StartsWith(FilterStr, Comparison)) FilteredDataSource.Add(DataSource_[i]);
						}
					}
				else
					{
					for(int i = 0; i < DataSource_.Count; i++)
						{
						if (DataSource_[i].ToString().IndexOf(FilterStr, Comparison) >= 0) FilteredDataSource.Add(DataSource_[i]);
						}
					}
				return FilteredDataSource;
				}
			}
		public int DataSourceLength { get { return DataSource_.Count; } }
		/// <summary>
		/// The cast relies on UpdateData always binding an ArrayList.
		/// </summary>
		public int DataSourceFilteredLength { get { return ((ArrayList)lc_List.DataSource).Count; } }
		public int SelectedIndexFiltered	{ get { return lc_List.SelectedIndex; } set { lc_List.SelectedIndex = value; } }
		public int SelectedIndex
			{ 
			get
				{
				if (lc_List.SelectedIndex < 0) return -1;
				// Finds the filtered item in the full list by Equals; for duplicate equal items
				// the first index wins.
				Object SelectedItem = ((ArrayList)lc_List.DataSource)[lc_List.SelectedIndex];
				for(int i = 0; i < DataSource.Count; i++)
					{
					if (SelectedItem.Equals(DataSource[i])) return i;
					}
				ExceptionRequest("ListControlLabelledWithFilterWinCtrl.SelectedIndex: Unable to find selected item '" 
					+ SelectedItem + "'.");
				return -1;
				}
			}
		public event EventHandler SelectedIndexChanged
			{
			add		{ lc_List.SelectedValueChanged += value; }
			remove	{ lc_List.SelectedValueChanged -= value; }
			}

		private String FilterText
			{
			get
				{
				if (Filter_StartsWith) return "Start with (filter)";
				return "Filter";
				}
			}
		Boolean UpdateControlActive = false;
		private void UpdateControl()
			{
			// The flag drops nested calls while the layout is being set.
			if (UpdateControlActive) return;
			lock(this)
			{
			UpdateControlActive = true;
			this.SuspendLayout();
			try
				{
				tb_Filter.Width    = this.ClientSize.Width;
				// The list takes the full width and whatever height is left above the filter box.
				bcl_List .Size     = new Size(this.ClientSize.Width, this.ClientSize.Height-tb_Filter.Height-dY);
				bcl_List .Location = new Point(0,0);
				tb_Filter .Location= new Point(0, bcl_List.Bottom+dY);
				}
			catch (Exception e) { ExceptionRequest("ListControlLabelledWithFilterWinCtrl.UpdateControl: Exception updating controls Size and Location.", e);}
			finally { this.ResumeLayout(); UpdateControlActive = false; }
			}
			}

		private void UpdateColor()
			{
			// The list is reset to the system window colour, whatever colours this control has.
			lc_List     .BackColor   = SystemColors.Window ; }

		private void UpdateData()
			{
			lc_List.DataSource = DataSorceFiltered;
			}


		private void tb_Filter_ContextMenuStrip_Opening(object sender, CancelEventArgs ea)
			{
			ToolStripItemCollection Options = ((ContextMenuStrip)sender).Items;
			// The items are rebuilt on each opening, so their check marks show the current flags.
			Options.Clear();
			// Toggling start-with changes the placeholder. A shown placeholder is rewritten to the
			// new one, which TextChanged then skips; any real filter text is refiltered.
			Options.Add(ToolStripMenuItemNew("Start with", ( s, e) => { Boolean FilterTextOn = tb_Filter.Text.CompareTo(FilterText) == 0;
							Filter_StartsWith = !Filter_StartsWith;
							if (FilterTextOn)	tb_Filter.Text = FilterText;
							else				UpdateData();
							}, Filter_StartsWith));
			Options.Add(ToolStripMenuItemNew("Ignore case", (s, e) => { Boolean FilterTextOn = tb_Filter.Text.CompareTo(FilterText) == 0;
							Filter_IgnoreCase = !Filter_IgnoreCase;
							if (!FilterTextOn) UpdateData();
							}, Filter_IgnoreCase));
			}
		}
	}
