/*
 * Shows summary statistics of a Numerics.ArrayStatistics as a panel of read-only child fields:
 * average, absolute average, standard deviation, span, minimum, maximum and length. Changing the
 * data, the error-bound mode, the orientation or the length switch leads to UpdateData, which
 * writes the values into the children, and UpdateControl, which stacks the visible children
 * vertically or horizontally and parks the hidden ones outside the client area. The error-bound
 * mode decides which of span, minimum and maximum are shown and what the maximum field means. The
 * control can save and restore its children and its mode under a key prefix, and it can add menu
 * items for copying the data as CSV and for choosing the mode.
 */
using System;
using ComponentModel = System.ComponentModel;
using Drawing = System.Drawing;
using Forms = System.Windows.Forms;
using Runtime = System.Runtime.Serialization;
using Text = System.Text;
using Windows = System.Windows;

using Basics;
using BasicsWinCtrl;

namespace NumericsWinCtrl
{
	[ComponentModel.LicenseProvider(typeof(Basics.BaseLicenseProvider))]
	public class ArrayStatisticsWinCtrl : BasicsWinCtrl.BaseControl, Basics.IRecurSerializable
	{
		/// <summary>
		/// The order of these members must match ErrorBoundModeNames, because the code converts
		/// between the two by casting the array index.
		/// </summary>
		public enum ErrorBoundModes
		{
			MinMax,
			MaxAbs,
			MaxAbsSpan,
			All,
			None
		};

		public static readonly string[] ErrorBoundModeNames = new string[] {"minimum and maximum", "absolute maximum only", "absolute maximum and span", "all", "none"};

		/// <summary>
		/// Finds the name case-insensitively in its first letter only, by comparing the capitalized
		/// forms. For example, "absolute maximum only" is at index 1 and gives MaxAbs. For null or
		/// an unknown name it returns the value -1, which matches no named member.
		/// </summary>
		private static ErrorBoundModes ErrorBoundModeFromName(string Name)
		{
			if (Name != null)
			{
				Name = Name.CapitalizeFirst();
				for (int Idx = 0; Idx < ErrorBoundModeNames.Length; Idx++)
				{
					if (Name.CompareTo(ErrorBoundModeNames[Idx].CapitalizeFirst()) == 0)
						return (ErrorBoundModes)Idx;
				}
			}
			return (ErrorBoundModes)(-1);
		}

		private Forms.Orientation Orientation_ = Forms.Orientation.Vertical;

		private ErrorBoundModes ErrorBoundMode_ = ErrorBoundModes.MinMax;
		private bool ShowLength_ = true;
		private Numerics.ArrayStatistics Data_ = new Numerics.ArrayStatistics();
		private string LabelPrefix_ = string.Empty;

		private BasicsWinCtrl.UnitNumberWinCtrl un_Average;
		private BasicsWinCtrl.UnitNumberWinCtrl un_AbsAverage;
		private BasicsWinCtrl.UnitNumberWinCtrl un_StdDev;
		private BasicsWinCtrl.UnitNumberWinCtrl un_Min;
		private BasicsWinCtrl.UnitNumberWinCtrl un_Max;
		private BasicsWinCtrl.UnitNumberWinCtrl un_Span;
		private Forms.TextBox tb_Length;
		private BasicsWinCtrl.BaseControlLabelled bcl_Length;

		/// <summary>
		/// Guards against re-entry: setting Height inside UpdateControl raises SizeChanged, whose
		/// handler calls UpdateControl again.
		/// </summary>
		private bool UpdateControlActive = false;

		/// <summary>
		/// Counts the six number fields plus the length field. The horizontal layout subtracts one
		/// for each hidden field to get the number of columns.
		/// </summary>
		const int NumberOfControls = 7;

		public ArrayStatisticsWinCtrl()
		{
			// The license key granted for this type must equal the string form of the type's GUID.
			// Otherwise construction fails before any child is created.
			if (ComponentModel.LicenseManager.Validate(typeof(ArrayStatisticsWinCtrl), this).LicenseKey.CompareTo(typeof(ArrayStatisticsWinCtrl).GUID.ToString()) != 0) { throw new Exception("License for '" + GetType().FullName + "' was not granted."); }

			// Every number field starts as read-only, shows NaN and uses the RelativeError unit
			// until UnitId is changed.
			un_Average = new BasicsWinCtrl.UnitNumberWinCtrl();
			un_Average.UnitId = Basics.UnitId.RelativeError;
			un_Average.HeightAutoAdapt = true;
			un_Average.Value = double.NaN;
			un_Average.ReadOnly = true;

			un_AbsAverage = new BasicsWinCtrl.UnitNumberWinCtrl();
			un_AbsAverage.UnitId = Basics.UnitId.RelativeError;
			un_AbsAverage.HeightAutoAdapt = true;
			un_AbsAverage.Value = double.NaN;
			un_AbsAverage.ReadOnly = true;

			un_StdDev = new BasicsWinCtrl.UnitNumberWinCtrl();
			un_StdDev.UnitId = Basics.UnitId.RelativeError;
			un_StdDev.HeightAutoAdapt = true;
			un_StdDev.Value = double.NaN;
			un_StdDev.ReadOnly = true;

			un_Min = new BasicsWinCtrl.UnitNumberWinCtrl();
			un_Min.UnitId = Basics.UnitId.RelativeError;
			un_Min.HeightAutoAdapt = true;
			un_Min.Value = double.NaN;
			un_Min.ReadOnly = true;

			un_Max = new BasicsWinCtrl.UnitNumberWinCtrl();
			un_Max.UnitId = Basics.UnitId.RelativeError;
			un_Max.HeightAutoAdapt = true;
			un_Max.Value = double.NaN;
			un_Max.ReadOnly = true;

			un_Span = new BasicsWinCtrl.UnitNumberWinCtrl();
			un_Span.UnitId = Basics.UnitId.RelativeError;
			un_Span.HeightAutoAdapt = true;
			un_Span.Value = double.NaN;
			un_Span.ReadOnly = true;

			tb_Length = new Forms.TextBox();
			tb_Length.ReadOnly = true;

			bcl_Length = new BasicsWinCtrl.BaseControlLabelled(tb_Length);
			bcl_Length.HeightAutoAdapt = true;

			Controls_Add(bcl_Length);
			Controls_Add(un_Min);
			Controls_Add(un_Max);
			Controls_Add(un_AbsAverage);
			Controls_Add(un_Average);
			Controls_Add(un_StdDev);
			Controls_Add(un_Span);

			SizeChanged += (sender, e) =>
			{
				UpdateControl();
			};

			Load += (sender, e) =>
			{
				UpdateControl();
			};

			// The two length controls get their own menu strips, so the
			// Length_ContextMenuStrip_Opening subscribers can fill them. Setting ContextMenuStrip
			// later replaces both strips.
			tb_Length.ContextMenuStrip = ContextMenuStripNew(this_Length_ContextMenuStrip_Opening);
			bcl_Length.Label.ContextMenuStrip = ContextMenuStripNew(this_Length_ContextMenuStrip_Opening);

			UpdateLabel();

			// At this point ErrorBoundMode is MinMax and Data_ is an empty ArrayStatistics, so the
			// fields show whatever that empty object reports.
			UpdateData();
		}



		/// <summary>
		/// Stores each number field under prefix + "_" + 1 to 6, and the mode as an int under key
		/// 20. SetObjectData must use the same numbers. Orientation, ShowLength and LabelPrefix are
		/// not stored.
		/// </summary>
		public virtual void GetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
		{
			prefix += "_";
			un_Average.GetObjectData(prefix + (1).ToString(), info, context);
			un_AbsAverage.GetObjectData(prefix + (2).ToString(), info, context);
			un_StdDev.GetObjectData(prefix + (3).ToString(), info, context);
			un_Min.GetObjectData(prefix + (4).ToString(), info, context);
			un_Max.GetObjectData(prefix + (5).ToString(), info, context);
			un_Span.GetObjectData(prefix + (6).ToString(), info, context);
			info.AddValue(prefix + (20).ToString(), (int)ErrorBoundMode);
		}


		public virtual void SetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
		{
			prefix += "_";
			un_Average.SetObjectData(prefix + (1).ToString(), info, context);
			un_AbsAverage.SetObjectData(prefix + (2).ToString(), info, context);
			un_StdDev.SetObjectData(prefix + (3).ToString(), info, context);
			un_Min.SetObjectData(prefix + (4).ToString(), info, context);
			un_Max.SetObjectData(prefix + (5).ToString(), info, context);
			un_Span.SetObjectData(prefix + (6).ToString(), info, context);

			// Writes the field directly, so ErrorBoundModeChanged is not raised. The int is cast
			// without a range check, and the layout and values are then refreshed explicitly.
			ErrorBoundMode_ = (ErrorBoundModes)info.GetInt32(prefix + (20).ToString());

			UpdateControl();
			UpdateData();
		}
		

		public string LabelPrefix
		{
			get
			{
				return LabelPrefix_;
			}

			set
			{
				// Null becomes empty. An unchanged value returns early, so the labels are not
				// rebuilt and no event is raised.
				if (value == null) { value = string.Empty; }
				if (value == LabelPrefix_)
				{
					return;
				}

				LabelPrefix_ = value;
				UpdateLabel();
				if (LabelPrefixChanged != null)
				{
					LabelPrefixChanged(this, EventArgs.Empty);
				}
			}
		}

		public event EventHandler LabelPrefixChanged;

		public Basics.IUnitId UnitId
		{
			get
			{
				// All six number fields always get the same unit, so un_Average stands for them
				// all.
				return un_Average.UnitId;
			}
			set
			{
				// Null falls back to RelativeError. Units are compared by Guid, so a different
				// object with the same Guid counts as no change. The setter does not call
				// UpdateData or UpdateControl.
				if (value == null) { value = Basics.UnitId.RelativeError; }

				if (value.Guid == this.UnitId.Guid)
				{
					return;
				}
				un_Average.UnitId = value;
				un_AbsAverage.UnitId = value;
				un_StdDev.UnitId = value;
				un_Min.UnitId = value;
				un_Max.UnitId = value;
				un_Span.UnitId = value;

				if (UnitIdChanged != null)
				{
					UnitIdChanged(this, EventArgs.Empty);
				}
			}
		}


		public event EventHandler UnitIdChanged;

		public Forms.Orientation Orientation
		{
			get
			{
				return Orientation_;
			}
			set
			{
				if (Orientation_ == value) { return; }
				Orientation_ = value;
				UpdateControl();
				if (OrientationChanged != null)
				{
					OrientationChanged(this, EventArgs.Empty);
				}
			}
		}	

		public event EventHandler OrientationChanged;

		public bool ShowLength
		{
			get
			{
				return ShowLength_;
			}
			set
			{
				if (ShowLength_ == value) { return; }
				ShowLength_ = value;
				UpdateControl();
				if (ShowLengthChanged != null)
				{
					ShowLengthChanged(this, EventArgs.Empty);
				}
			}
		}

		public event EventHandler ShowLengthChanged;

		public ErrorBoundModes ErrorBoundMode
		{
			get
			{
				return ErrorBoundMode_;
			}
			set
			{
				if (ErrorBoundMode_ == value) { return; }
				ErrorBoundMode_ = value;
				UpdateControl();
				// Both updates are needed. The layout changes which fields are visible, and
				// UpdateData changes what the maximum field holds.
				UpdateData();
				if (ErrorBoundModeChanged != null)
				{
					ErrorBoundModeChanged(this, EventArgs.Empty);
				}
			}
		}

		public event EventHandler ErrorBoundModeChanged;


		public Numerics.ArrayStatistics Data
		{
			get
			{
				return Data_;
			}
			set
			{
				// Null is replaced by an empty statistics object, so Data_ is never null after
				// this setter. There is no equality check, so DataChanged is raised on every
				// assignment.
				if (value == null) { value = new Numerics.ArrayStatistics(); }

				Data_ = value;
				// UpdateData goes through the base class's InvokeSmart instead of being called
				// directly, unlike the other setters.
				InvokeSmart((s, e) => this.UpdateData());

				if (DataChanged != null)
				{
					DataChanged(this, EventArgs.Empty);
				}
			}
		}

		public event EventHandler DataChanged;

		public Forms.Label LabelAverage
		{
			get
			{
				return un_Average.Label;
			}
		}


		public Forms.Label LabelAbsAverage
		{
			get
			{
				return un_AbsAverage.Label;
			}
		}


		public Forms.Label LabelStdDev
		{
			get
			{
				return un_StdDev.Label;
			}
		}

		public Forms.Label LabelSpan
		{
			get
			{
				return un_Span.Label;
			}
		}

		public Forms.Label LabelLength
		{
			get
			{
				return bcl_Length.Label;
			}
		}

		public Forms.Label LabelMin
		{
			get
			{
				return un_Min.Label;
			}
		}

		public Forms.Label LabelMax
		{
			get
			{
				return un_Max.Label;
			}
		}


		/// <summary>
		/// With LabelPrefix "error" the labels read "error average (bias)", "error minimum" and so
		/// on. With an empty prefix no leading space is added.
		/// </summary>
		private void UpdateLabel()
		{
			string Prefix = string.Empty;
			if (LabelPrefix.Length > 0)
			{
				Prefix = LabelPrefix + " ";
			}
			un_Average.LabelText = Prefix + "average (bias)";
			un_AbsAverage.LabelText = Prefix + "average (absolute)";
			un_StdDev.LabelText = Prefix + "standard deviation";
			un_Span.LabelText = Prefix + "span";
			un_Min.LabelText = Prefix + "minimum";
			un_Max.LabelText = Prefix + "maximum";
			bcl_Length.Text = Prefix + "length";
		}


		/// <summary>
		/// Together with ShowMin and ShowMax this gives the visible fields per mode: MinMax shows
		/// min and max, MaxAbs shows max, MaxAbsSpan shows span and max, All shows all three, and
		/// None shows none of them.
		/// </summary>
		private bool ShowSpan
		{
			get
			{
				return ErrorBoundMode == ErrorBoundModes.MaxAbsSpan ||
					ErrorBoundMode == ErrorBoundModes.All;
			}
		}

		private bool ShowMin
		{
			get
			{
				return ErrorBoundMode == ErrorBoundModes.MinMax ||
					ErrorBoundMode == ErrorBoundModes.All;
			}
		}

		/// <summary>
		/// True for every mode except None, because the MaxAbs modes reuse the maximum field for
		/// the largest absolute value.
		/// </summary>
		private bool ShowMax
		{
			get
			{
				return (ErrorBoundMode != ErrorBoundModes.None);
			}
		}


		/// <summary>
		/// Lays out the children inside a lock on this. The finally block always resumes layout and
		/// clears the re-entry flag, even when an exception is reported through ExceptionRequest.
		/// </summary>
		private void UpdateControl()
		{
			if (UpdateControlActive) { return; }
			lock (this)
			{
				try
				{
					UpdateControlActive = true;
					this.SuspendLayout();
					switch (Orientation)
					{
						case Forms.Orientation.Vertical:
						{
							// The height of 10 is only a starting value. Each row's position comes
							// from the previous child's Bottom read after sizing, so the height
							// the child ends up with sets the spacing.
							Drawing.Size NewSize = new Drawing.Size(this.ClientSize.Width, 10);
							un_Min.Size = NewSize;
							un_Max.Size = un_Min.Size;
							un_AbsAverage.Size = un_Min.Size;
							un_Average.Size = un_Min.Size;
							un_StdDev.Size = un_Min.Size;
							un_Span.Size = un_Min.Size;
							bcl_Length.Size = un_Min.Size;

							int X = 0;
							un_Average.Location = new Drawing.Point(X, 0);
							int Y = un_Average.Bottom + dY;
							un_AbsAverage.Location = new Drawing.Point(X, Y);
							Y = un_AbsAverage.Bottom + dY;
							un_StdDev.Location = new Drawing.Point(X, Y);
							Y = un_StdDev.Bottom + dY;

							if (ShowSpan)
							{
								un_Span.Location = new Drawing.Point(X, Y);
								Y = un_Span.Bottom + dY;
							}
							else
							{
								// Hidden fields are not removed. They move 10 pixels past the
								// right edge of the client area, outside the visible region.
								un_Span.Location = new Drawing.Point(this.ClientRectangle.Right + 10, 0);
							}

							if (ShowMin)
							{
								un_Min.Location = new Drawing.Point(X, Y);
								Y = un_Min.Bottom + dY;
							}
							else
							{
								un_Min.Location = new Drawing.Point(this.ClientRectangle.Right + 10, 0);
							}

							if (ShowMax)
							{
								un_Max.Location = new Drawing.Point(X, Y);
								Y = un_Max.Bottom + dY;
							}
							else
							{
								un_Max.Location = new Drawing.Point(this.ClientRectangle.Right + 10, 0);
							}

							if (ShowLength)
							{
								bcl_Length.Location = new Drawing.Point(X, Y);
								Y = bcl_Length.Bottom + dY;
							}
							else
							{
								bcl_Length.Location = new Drawing.Point(this.ClientRectangle.Right + 10, 0);
							}

							// Y is one dY past the last visible child, so subtracting dY makes the
							// control end exactly at that child's bottom.
							if (HeightAutoAdapt) { this.Height = Y - dY; }

							break;
						}
						case Forms.Orientation.Horizontal:
						{
							// Example: in MinMax mode with the length shown, the span is hidden,
							// so there are 6 columns. With a client width of 700 each column is
							// (700 - 5*dX)/6 wide.
							int NumberOfShownControl = NumberOfControls;
							if (!ShowMin) { NumberOfShownControl--; }
							if (!ShowMax) { NumberOfShownControl--; }
							if (!ShowSpan) { NumberOfShownControl--; }
							if (!ShowLength) { NumberOfShownControl--; }

							Drawing.Size NewSize = new Drawing.Size((this.ClientSize.Width - (NumberOfShownControl - 1) * dX) / NumberOfShownControl, 10);
							bcl_Length.Size = NewSize;
							un_Min.Size = NewSize;
							un_Max.Size = un_Min.Size;
							un_Span.Size = un_Min.Size;
							un_AbsAverage.Size = un_Min.Size;
							un_Average.Size = un_Min.Size;
							un_StdDev.Size = un_Min.Size;

							int Y = 0;
							un_Average.Location = new Drawing.Point(0, Y);
							int X = un_Average.Right + dX;
							un_AbsAverage.Location = new Drawing.Point(X, Y);
							X = un_AbsAverage.Right + dX;
							un_StdDev.Location = new Drawing.Point(X, Y);
							X = un_StdDev.Right + dX;
							if (ShowSpan)
							{
								un_Span.Location = new Drawing.Point(X, Y);
								X = un_Span.Right + dX;
							}
							else
							{
								un_Span.Location = new Drawing.Point(this.ClientRectangle.Right + 10, 0);
							}

							if (ShowMin)
							{
								un_Min.Location = new Drawing.Point(X, Y);
								X = un_Min.Right + dX;
							}
							else
							{
								un_Min.Location = new Drawing.Point(this.ClientRectangle.Right + 10, 0);
							}

							if (ShowMax)
							{
								un_Max.Location = new Drawing.Point(X, Y);
								X = un_Max.Right + dX;
							}
							else
							{
								un_Max.Location = new Drawing.Point(this.ClientRectangle.Right + 10, 0);
							}

							if (ShowLength)
							{
								// The length field is stretched to the right edge of the client
								// area, so any width left over by the integer division ends up in
								// it.
								bcl_Length.Width = this.ClientRectangle.Right - X;
								bcl_Length.Location = new Drawing.Point(X, Y);
								X = bcl_Length.Right + dX;
							}
							else
							{
								bcl_Length.Location = new Drawing.Point(this.ClientRectangle.Right + 10, 0);
							}

							// Only the first two fields are measured, since all columns share one
							// row and one size.
							if (HeightAutoAdapt) { this.Height = Math.Max(un_Average.Bottom, un_AbsAverage.Bottom); }

							break;
						}
						default:
						{
							ExceptionRequest("ArrayStatisticsWinCtrl.UpdateControl: Unhandled panel orientation " + Orientation.ToString() + ".");
							break;
						}
					}
				}
				catch (Exception ex)
				{
					ExceptionRequest("ArrayStatisticsWinCtrl.UpdateControl: Exception updating controls Size and Location.", ex);
				}
				finally
				{
					this.ResumeLayout();
					UpdateControlActive = false;
				}
			}
		}

		private static string nl = Environment.NewLine;

		/// <summary>
		/// Values are written for every field, including hidden ones, so switching modes only needs
		/// the layout to change. Span is always Max - Min.
		/// </summary>
		private void UpdateData()
		{
			lock (this)
			{
				un_Average.Value = Data_.Ave;
				un_AbsAverage.Value = Data_.AbsAve;
				un_StdDev.Value = Data_.StdDev;
				tb_Length.Text = Data_.Length.ToString();

				un_Span.Value = Data_.Max - Data_.Min;

				switch (ErrorBoundMode)
				{
					case ErrorBoundModes.MinMax:
					case ErrorBoundModes.All:
					{
						un_Min.Value = Data_.Min;
						un_Max.Value = Data_.Max;
						break;
					}
					case ErrorBoundModes.MaxAbs:
					// Example: with Min = -3 and Max = 2 the maximum field shows 3 and the minimum
					// field shows NaN.
					case ErrorBoundModes.MaxAbsSpan:
					{
						un_Max.Value = Math.Max(Math.Abs(Data_.Min), Math.Abs(Data_.Max));
						un_Min.Value = double.NaN;
						break;
					}
					// In None mode the minimum and maximum fields keep their previous values but
					// are hidden by the layout.
					default:
						break;
				}
			}
		}


		public int AddMenuItem_Copy(Forms.ToolStripItemCollection tsic)
		{
			return AddMenuItem_Copy(tsic, -1);
		}

		/// <summary>
		/// Inserts at pos, or appends when pos is negative, and returns how many items were added.
		/// </summary>
		public int AddMenuItem_Copy(Forms.ToolStripItemCollection tsic, int pos)
		{
			int StartCount = tsic.Count;
			if (pos < 0) { pos = StartCount; }

			if (Data_ != null)
			{
				// Replace collapses the double space left by an empty prefix, so "Copy  data"
				// becomes "Copy data". The clipboard text is built when the item is clicked, using
				// the standard unit of the current UnitId.
				tsic.Insert(pos++, ToolStripMenuItemNew(Resources.Icons.PreDef.DocDouble.ToBitmap(ToolStripMenuItemIconSize), ("Copy " + LabelPrefix_ + " data").Replace("  ", " "),
					(s, e) => Forms.Clipboard.SetDataObject(Numerics.ArrayStatistics.ToCsv(Data_, true, UnitSystem[UnitId].Standard))));
			}

			return tsic.Count - StartCount;
		}

		public int AddMenuItem_ErrorBoundMode(Forms.ToolStripItemCollection tsic)
		{
			return AddMenuItem_ErrorBoundMode(tsic, -1);
		}

		public int AddMenuItem_ErrorBoundMode(Forms.ToolStripItemCollection tsic, int pos)
		{
			int StartCount = tsic.Count;
			if (pos < 0) { pos = StartCount; }

			string MenuItemText = (LabelPrefix_ + " minimum, maximum").Replace("  ", " ");
			// Items show the capitalized names, with the current mode preselected. A click maps
			// the clicked item's text back through ErrorBoundModeFromName, which compares
			// capitalized forms so the round trip matches.
			tsic.Insert(pos++, ToolStripMenuItemNew_NameSelector(MenuItemText.CapitalizeFirst(), ErrorBoundModeNames.CapitalizeFirst(), ErrorBoundModeNames[(int)ErrorBoundMode].CapitalizeFirst(), (s, e) =>
			{
				ErrorBoundMode = ErrorBoundModeFromName((s as Forms.ToolStripMenuItem).Text);
			}));

			// Toggle item whose checked state is ShowLength at the time the menu is built.
			tsic.Insert(pos++, ToolStripMenuItemNew("Statistics length", (s, e) => ShowLength = !ShowLength, ShowLength));

			return tsic.Count - StartCount;
		}


		public override Forms.ContextMenuStrip ContextMenuStrip
		{
			get
			{
				return base.ContextMenuStrip;
			}
			set
			{
				// The same strip is given to every child, including the length text box and label,
				// replacing the strips created in the constructor.
				base.ContextMenuStrip = value;
				un_AbsAverage.ContextMenuStrip = value;
				un_Average.ContextMenuStrip = value;
				un_StdDev.ContextMenuStrip = value;
				un_Min.ContextMenuStrip = value;
				un_Max.ContextMenuStrip = value;
				un_Span.ContextMenuStrip = value;
				tb_Length.ContextMenuStrip = value;
				bcl_Length.Label.ContextMenuStrip = value;
			}
		}

		/// <summary>
		/// Subscribing fans the handler out to each number field's opening event and to the private
		/// length event, so one handler serves a right-click anywhere in the control.
		/// </summary>
		public new event ComponentModel.CancelEventHandler ContextMenuStrip_Opening
		{
			add
			{
				un_AbsAverage.ContextMenuStrip_Opening += value;
				un_Average.ContextMenuStrip_Opening += value;
				un_StdDev.ContextMenuStrip_Opening += value;
				un_Min.ContextMenuStrip_Opening += value;
				un_Max.ContextMenuStrip_Opening += value;
				un_Span.ContextMenuStrip_Opening += value;
				Length_ContextMenuStrip_Opening += value;
			}
			remove
			{
				un_AbsAverage.ContextMenuStrip_Opening -= value;
				un_Average.ContextMenuStrip_Opening -= value;
				un_StdDev.ContextMenuStrip_Opening -= value;
				un_Min.ContextMenuStrip_Opening -= value;
				un_Max.ContextMenuStrip_Opening -= value;
				un_Span.ContextMenuStrip_Opening -= value;
				Length_ContextMenuStrip_Opening -= value;
			}
		}

		private event ComponentModel.CancelEventHandler Length_ContextMenuStrip_Opening;
		/// <summary>
		/// Raised by the length strips created in the constructor. The items are cleared first, so
		/// the subscribers rebuild the menu from scratch on each opening.
		/// </summary>
		private void this_Length_ContextMenuStrip_Opening(object sender, ComponentModel.CancelEventArgs args)
		{
			Forms.ToolStripItemCollection ContextMenuStripItems = (sender as Forms.ContextMenuStrip).Items;
			ContextMenuStripItems.Clear();

			if (Length_ContextMenuStrip_Opening != null)
			{
				Length_ContextMenuStrip_Opening(sender, args);
			}

			// Cancel = true	=>	do not show
			args.Cancel = ContextMenuStripItems.Count == 0;
		}

	}
}
