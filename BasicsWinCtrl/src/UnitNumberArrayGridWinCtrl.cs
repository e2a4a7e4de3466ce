/*
 * Shows a double array as a single-column UnitNumberGridWinCtrl whose column uses the unit chosen
 * by UnitId and an optional header. Setting UnitId, ValueIsDifferential, Header, ValueRange or
 * Value rebuilds the grid through UpdateData, while Load, SizeChanged and ValueLines rerun the
 * layout in UpdateControl. A cell edited by the user flows back through ung_Value_DataValueEntered
 * into Value_ and is reported by ValueEntered with its row index. The context menu offers recently
 * used values for the selected row, converted between SI and the unit's standard cast.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Basics;

namespace BasicsWinCtrl
{

	[LicenseProvider(typeof(BaseLicenseProvider))] public class UnitNumberArrayGridWinCtrl
		: BaseControl, IRecurSerializable
	{

		public static string[] UnitLabelToolTip_Names = UnitNumberWinCtrl.UnitLabelToolTip_Names;
		public static string[] UnitLabelLocation_Names = UnitNumberWinCtrl.UnitLabelLocation_Names;

		public string ToolTipDblFormat = "0.0E+00";

		UnitNumberGridWinCtrl ung_Value;

		private static int ClassVersion = 0;

		double[] Value_ = new double[0];
		IRangeScalar ValueRange_ = RangeScalar.NegInf2PosInf;

		IUnitId UnitId_ = Basics.UnitId.None;
		bool ValueIsDifferential_ = false;

			string Header_;

			/// <summary>
			/// Rows to show when HeightAutoAdapt is on; zero or less means all rows.
			/// </summary>
			int ValueLines_ = 0;

		// recently used recommendations

		const double DoubleTestEps = 1.9e-09;
		/// <summary>
		/// Most recent first. Two values count as equal when they differ by no more than |value| ×
		/// DoubleTestEps.
		/// </summary>
		double[] RecentlyUsed_ = new double[0];
		public static int RecentlyUsed_LengthMax_Default = 12;
		public int RecentlyUsed_LengthMax = RecentlyUsed_LengthMax_Default;

		/// <summary>
		/// This one instance is reused for every ValueEntered raise, so the next raise overwrites
		/// its Index.
		/// </summary>
		EventArgsWithIndex ung_Value_DataValueArg = new EventArgsWithIndex();

		object ValueLock = new object();
		/// <summary>
		/// True while the Value setter runs; nested sets made during that time are ignored.
		/// </summary>
		bool ValueActive = false;

		/// <summary>
		/// Guards UpdateControl against the re-entry caused by the SizeChanged that its own Height
		/// assignment raises.
		/// </summary>
		bool UpdateControlActive = false;

		public UnitNumberArrayGridWinCtrl() : base()
		{
			// The validated license key must equal the string form of this class's GUID; otherwise
			// construction throws.
			if (LicenseManager.Validate(typeof(UnitNumberArrayGridWinCtrl), this).LicenseKey.CompareTo(
					typeof(UnitNumberArrayGridWinCtrl).GUID.ToString()) != 0)
			{
				throw new Exception("License for '" + GetType().FullName + "' was not granted.");
			}

			ung_Value = new UnitNumberGridWinCtrl();
			// UpdateControl sizes the grid. Users cannot add or remove rows, so the row count
			// follows the array.
			ung_Value.SizeAutoAdapt = false;
			ung_Value.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

			ung_Value.NumberFormatButtons = true;

			ung_Value.AllowUserToChangeNumberOfRows = false;

			Controls_Add(ung_Value);

			ContextMenuStrip = ContextMenuStripNew(ContextMenuStrip_Opening);

			SizeChanged += new EventHandler(UpdateControl);
			Load += new EventHandler(UpdateControl);
			ung_Value.DataValueEntered += new EventHandlerWithObj<Point>(ung_Value_DataValueEntered);
		}

		// serialization

		public virtual  void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			prefix += "_";
			// Keys for prefix "p" are "p_0" for the class version, "p_1" for the nested grid state
			// and "p_10" for ValueLines. SetObjectData sets ValueLines through its property, so
			// the layout is redone.
			info.AddValue(prefix + 0.ToString(), ClassVersion);
			ung_Value.GetObjectData(prefix + 1.ToString(), info, context);
			info.AddValue(prefix + 10.ToString(), ValueLines_);
		}

		public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			prefix += "_";
			int cv = info.GetInt32(prefix + 0.ToString());
			ung_Value.SetObjectData(prefix + 1.ToString(), info, context);
			ValueLines = info.GetInt32(prefix + 10.ToString());
		}

		// copying

		public void CopyFrom(UnitNumberArrayGridWinCtrl From)
		{
			// Value_ and RecentlyUsed_ are array references taken from From, so both controls then
			// share the same arrays. UnitId goes through its property and may raise UnitIdChanged.
			ung_Value.CopyFrom(From.ung_Value);
			UnitId = From.UnitId;
			Value_ = From.Value_;
			ValueRange_ = From.ValueRange_;
			ValueLines_ = From.ValueLines_;
			RecentlyUsed_ = From.RecentlyUsed_;
			RecentlyUsed_LengthMax = From.RecentlyUsed_LengthMax;
			InvokeSmart(UpdateData);
			base.CopyFrom(From);
		}

		public void CopyFrom(UnitNumberWinCtrl From)
		{
			UnitId = From.UnitId;
			ValueIsDifferential = From.ValueIsDifferential;
			// The single scalar value becomes a one-element array, and the recently used list is
			// cloned rather than shared.
			Value_ = new double[] { From.Value } ;
			ValueRange_ = From.ValueRange;
			RecentlyUsed_ = (From.RecentlyUsed.Clone() as double[]);
			InvokeSmart(UpdateData);
			base.CopyFrom(From);
		}

		#region Properties

			public IUnitId UnitId
			{
				get { return UnitId_; }
				set
				{
					if (value == null) value = Basics.UnitId.None;
					// An equal unit changes nothing; otherwise the grid is rebuilt so the column
					// uses the new unit.
					if (value.CompareTo(UnitId) == 0) return;
					UnitId_ = value;
					InvokeSmart(UpdateData);
					if (UnitIdChanged != null) UnitIdChanged(this, new EventArgs());
				}
			}
				public event EventHandler UnitIdChanged;

			public bool ValueIsDifferential
			{
				get { return ValueIsDifferential_; }
				set
				{
					if (ValueIsDifferential_ == value) return;
					ValueIsDifferential_ = value;
					InvokeSmart(UpdateData);
					if (ValueIsDifferentialChanged != null) ValueIsDifferentialChanged(this, new EventArgs());
				}
			}
				public event EventHandler ValueIsDifferentialChanged;

			// passing properties to ung_Value

			public bool NumberWithUnit
			{
				get { return ung_Value.NumberWithUnit; }
				set { ung_Value.NumberWithUnit = value; }
			}
				/// <summary>
				/// Forwards subscriptions to the grid's NumberWithUnitChanged event.
				/// </summary>
				public event EventHandler UnitLabelLocationChanged
				{
					add { ung_Value.NumberWithUnitChanged += value; }
					remove { ung_Value.NumberWithUnitChanged -= value; }
				}

			public UnitNumberGridWinCtrl UnitNumberGridWinCtrl
			{
				get { return ung_Value; }
			}

			public string LabelText
			{
				get { return ung_Value.Label.Text; }
				set { ung_Value.Label.Text = value; }
			}

			public Label Label
			{
				get { return ung_Value.Label; }
			}

			public BaseControlLabelled BaseControlLabelled
			{
				get { return ung_Value.BaseControlLabelled; }
			}

			public void LabelCounterButton_Insert(int pos, params ButtonWinCtrl[] Button)
			{
				ung_Value.LabelCounterButton_Insert(pos, Button);
			}

			public void LabelCounterButton_Remove(params ButtonWinCtrl[] Button)
			{
				ung_Value.LabelCounterButton_Remove(Button);
			}

			public Control LabelCounterControl
			{
				get { return ung_Value.LabelCounterControl; }
				set { ung_Value.LabelCounterControl = value; }
			}

			public virtual bool BackColorUsedForGridBackgroundColor
            {
                get
				{
					return ung_Value.BackColorUsedForGridBackgroundColor;
				}
                set
				{
					ung_Value.BackColorUsedForGridBackgroundColor = value;
				}
            }
            	public event EventHandler BackColorUsedForGridBackgroundColorChanged
				{
					add { ung_Value.BackColorUsedForGridBackgroundColorChanged += value; }
					remove { ung_Value.BackColorUsedForGridBackgroundColorChanged -= value; }
				}
	#region wt Tool tip - UnitGUIOptionsSetWT
		public UnitLabelToolTip UnitLabelToolTip
		{
			get { return ung_Value.UnitLabelToolTip; }
			set { ung_Value.UnitLabelToolTip = value; }
		}
	#endregion

			public bool NumberFormatButtons
			{
				get	{ return ung_Value.NumberFormatButtons; }
				set	{ ung_Value.NumberFormatButtons = value; }
			}
				public event EventHandler NumberFormatButtonsChanged
				{
					add { ung_Value.NumberFormatButtonsChanged += value; }
					remove { ung_Value.NumberFormatButtonsChanged -= value; }
				}

			public string Header
			{
				get	{ return Header_; }
				set
				{
					// object.Equals treats two nulls as equal; a null header also hides the column
					// headers in UpdateData.
					if (object.Equals(Header_, value)) return;
					Header_ = value;
					InvokeSmart(UpdateData);
					if (HeaderChanged != null) HeaderChanged(this, new EventArgs());
				}
			}
					public event EventHandler HeaderChanged;

			public double[] Value
			{
				get { return Value_; }
				set
				{
					// ValueActive makes a Value set from inside a ValueChange handler return at
					// once. Null becomes an empty array. The array is stored by reference and
					// pushed to the grid before ValueChange is raised.
					lock (this)
					{
						if (ValueActive) return; // to prevent infinit recursion
						ValueActive = true;
						try
						{
							int si = SelectedIndex;
							if (value == null) value = new double[0];
							lock (this)
							{
								if (value == null) value = new double[0];
								Value_ = value;
								UpdateData();
							}
							if (Value_.Length > 0 && si >= Value_.Length) si = Math.Max(0, Math.Min(Value_.Length - 1, si));
							if (ValueChange != null) ValueChange(this, new EventArgs());
						}
						finally { ValueActive = false; }
					}
				}
			}

			public IRangeScalar ValueRange
			{
				get { return ValueRange_; }
				set
				{
					if (value == null) value = RangeScalar.NegInf2PosInf;
					ValueRange_ = value;
					if (ValueRangeChanged != null) ValueRangeChanged(this, EventArgs.Empty);
					InvokeSmart(UpdateData);
				}
			}
				public event EventHandler ValueRangeChanged;

			public int SelectedIndex
			{
				// Returns the row of the first selected cell, or -1 when nothing is selected. The
				// setter clears the selection and selects a row only when the index lies within
				// Value_.
				get	{ DataGridViewSelectedCellCollection dgvscc = ung_Value.SelectedCells;
					return dgvscc.Count > 0 ? dgvscc[0].RowIndex : -1; }
				set { int length = Value_.LengthSafe();
					ung_Value.DataGridView.ClearSelection();
					if (value >= 0 && value < length) ung_Value.DataGridView.Rows[value].Selected = true; }
			}

				public event EventHandler ValueChange;
				public event EventHandlerWithIndex ValueEntered;

			public bool ReadOnly
			{
				get { return ung_Value.ReadOnly; }
				set { ung_Value.ReadOnly = value; }
			}
				public event EventHandler ReadOnlyChange { add { ung_Value.ReadOnlyChanged += value; } remove { ung_Value.ReadOnlyChanged -= value; } }

			public int ValueLines // number to show all
			{
				get { return ValueLines_; }
				set
				{
					// Every negative value is stored as -1; a change reruns the layout and
					// repaints.
					if (value < 0) value = -1;
					if (ValueLines_ == value) return;
					ValueLines_ = value;
					UpdateControl();
					Invalidate();
					if (ValueLinesChanged != null) ValueLinesChanged(this, EventArgs.Empty);
				}
			}
				public event EventHandler ValueLinesChanged;

		#endregion Properties

		// adding at the begining of RecentlyUsed
		void RecentlyUsed_Add(double Value)
		{
			// Entries within tolerance of Value are removed, Value is inserted at the front, and
			// the list is cut to RecentlyUsed_LengthMax; e.g. [5, 3] plus 3 gives [3, 5]. For a
			// Value of 0 the tolerance is 0, so only an exact 0 matches.
			lock (ValueLock)
			{
				ArrayList al = new ArrayList(RecentlyUsed_);
				for (int i = 0; i < al.Count; i++)
				{
					if (Math.Abs(Value - (double)al[i]) <= Math.Abs(Value) * DoubleTestEps) al.RemoveAt(i);
				}
				al.Insert(0, Value);
				if (al.Count > RecentlyUsed_LengthMax) al.RemoveRange(RecentlyUsed_LengthMax, al.Count - RecentlyUsed_LengthMax);
					RecentlyUsed_ = al.ToArray(typeof(double)) as double[];
			}
		}

		public double[] RecentlyUsed
		{
			get { return RecentlyUsed_; }
			set { if (value == null) value = new double[0]; RecentlyUsed_ = value; }
		}

		public int HeightAllRowsVisible(int lines)
		{
			return ung_Value.HeightAllRowsVisible(lines);
		}

		public int HeightAllRowsVisible()
		{
			return ung_Value.HeightAllRowsVisible();
		}

		void UpdateData()
		{
			// Refills the grid with one column: Header or an empty title, the unit looked up from
			// UnitId_, and the Value array itself.
			ung_Value.DataSource_Clear();
			ung_Value.ColumnHeadersVisible = Header != null;
			ung_Value.DataSource_Set(new string[] { Header != null ? Header : string.Empty }, new IUnit[] { UnitSystem[UnitId_] }, false, new double[][] { Value });
		}

		void UpdateData(object ss, EventArgs ee)
		{
			UpdateData();
		}

		void UpdateControl()
		{
			// Setting Height below raises SizeChanged, which calls back here; this flag turns that
			// call into a no-op.
			if (UpdateControlActive) return;
			lock (this)
			{
				UpdateControlActive = true;
				SuspendLayout();
				try
				{
					int hc;
						// Without HeightAutoAdapt the grid fills the client height. With it,
						// ValueLines > 0 asks for that many rows plus one for a header, capped at
						// the client height: 3 lines with a header gives the height for 4 rows.
						// Otherwise it asks for all rows, and the control's Height is then set to
						// the all-rows height.
						if (!HeightAutoAdapt) hc = ClientSize.Height; // manual adapt
						else
						{
							if (ValueLines > 0)
							{
								hc = ung_Value.HeightAllRowsVisible(ValueLines + (Header != null ? 1 : 0)).Min(ClientSize.Height);
							}
							else hc = ung_Value.HeightAllRowsVisible();
						}
					int srh = hc;
					ung_Value.Location = ClientRectangle.TopLeft();
					ung_Value.Size = new Size(ClientSize.Width, srh);
					if (HeightAutoAdapt) Height = ung_Value.HeightAllRowsVisible();
				}
				finally
				{
					UpdateControlActive = false;
					ResumeLayout();
				}
			}
		}

		void UpdateControl(object ss, EventArgs ee)
		{
			UpdateControl();
		}

		public string CsvFromData()
		{
			// The column is named from LabelText, not from Header.
			return UnitNumberGridWinCtrl.CsvFromDoubleArray(new string[] { LabelText }, false, new IUnit[] { UnitSystem[UnitId] }, false, new double[][] { Value });
		}

		public override ContextMenuStrip ContextMenuStrip
		{
			get { return base.ContextMenuStrip; }
			set
			{
				base.ContextMenuStrip = value;
				ung_Value.ContextMenuStrip = value;
			}
		}

		void ContextMenuStrip_Opening(object sender, CancelEventArgs args)
		{
			ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
			tsic.Clear();

			IUnit Unit = UnitSystem[UnitId_];
			IUnitCast UnitStd = Unit.Standard;
			IUnitCast[] Casts = Unit.Casts;

			// recently used recommendations
			if (RecentlyUsed_.Length > 0)
			{
				ToolStripMenuItem tsmi = ToolStripMenuItemNew("Recently used");

				// Parses the item text in the standard cast, converts it to SI (a differential
				// conversion when ValueIsDifferential_ is set) and writes it into the selected
				// element of Value in place. This raises no ValueChange and does not rebuild the
				// grid; ValueEntered reports the index.
				EventHandler eh = (s, e) =>
				{
					lock (ValueLock)
					{
						if (SelectedIndex >= 0)
						{
							string Text = (s as ToolStripMenuItem).Text.Trim();
							if (ValueIsDifferential_)
								Value[SelectedIndex] = (UnitStd as IUnitLinearCast).ToSI_diff(Convert.ToDouble(Text));
							else
								Value[SelectedIndex] = UnitStd.ToSI(Convert.ToDouble(Text));
							if (ValueEntered != null) { ung_Value_DataValueArg.Index = SelectedIndex; ValueEntered(this, ung_Value_DataValueArg); }
						}
					}
				};

				// Recent values are offered only when a row is selected. Values within tolerance
				// of that row's value are skipped, and the rest are shown converted from SI in the
				// standard cast's format.
				if (SelectedIndex >= 0)
				{
					if (ValueIsDifferential_)
					{
						for (int i = 0; i < RecentlyUsed_.Length; i++)
						{
							if (Math.Abs(Value_[SelectedIndex] - RecentlyUsed_[i]) > Math.Abs(Value_[SelectedIndex]) * DoubleTestEps)
							{
								tsmi.DropDownItems.Add(ToolStripMenuItemNew((UnitStd as IUnitLinearCast).FromSI_diff(RecentlyUsed_[i]).ToString(UnitStd.Format), eh));
							}
						}
					}
					else
					{
						for (int i = 0; i < RecentlyUsed_.Length; i++)
						{
							if (Math.Abs(Value_[SelectedIndex] - RecentlyUsed_[i]) > Math.Abs(Value_[SelectedIndex]) * DoubleTestEps)
							{
								tsmi.DropDownItems.Add(ToolStripMenuItemNew((UnitStd as IUnitLinearCast).FromSI(RecentlyUsed_[i]).ToString(UnitStd.Format), eh));
							}
						}
					}
				}
				// The submenu is added only when at least one entry passed the filter.
				if (tsmi.DropDownItems.Count > 0) tsic.Add(tsmi);
			}
			// recently used recommendations

			AddMenuItems_UnitsWatched(tsic);
			AddMenuItems_UnitsWatchedFormat(tsic);

			tsic.SeparatorAdd();
		}

		void ung_Value_DataValueEntered(object sender, EventArgsWithObj<Point> args)
		{
			// Applies the edit while keeping the array length, then copies row Y of the first data
			// column into Value_ and raises ValueEntered with that row as the index.
			ung_Value.DataSource_Apply(UnitNumberGridWinCtrl.DataSource_ApplyMode.KeepValueLength);
				Value_[args.Data.Y] = ung_Value.DataSource_Values[0][args.Data.Y];
				if (ValueEntered != null) { ung_Value_DataValueArg.Index = args.Data.Y; ValueEntered(this, ung_Value_DataValueArg); }
		}

	} // class UnitNumberArrayGridWinCtrl

} // namespace BasicsWinCtrl
