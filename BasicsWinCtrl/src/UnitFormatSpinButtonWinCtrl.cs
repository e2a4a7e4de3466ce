/*
 * Spin-button control that edits the numeric format string of the standard cast of the unit chosen
 * by UnitId, reading and writing UnitSystem[UnitId_].Standard.Format. The Less button strips a
 * trailing digit placeholder and More appends one; with Shift held, both act on the exponent part
 * instead. Both buttons share one context menu that is rebuilt on every opening from the
 * predefined formats. Clicks are ignored while UnitId_ is null.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Basics;

namespace BasicsWinCtrl
{
	public class UnitFormatSpinButtonWinCtrl : SpinButtonWinCtrl
	{

		IUnitId UnitId_;

			string[] FormatPreDef_;

		public UnitFormatSpinButtonWinCtrl() : base()
		{
			FormatPreDef = null; // default
				// One strip instance serves both buttons, so the same opening handler runs
				// whichever button is right-clicked.
				Button_Less.ContextMenuStrip = ContextMenuStripNew(Button_ContextMenuStrip_Opening);
				Button_More.ContextMenuStrip = Button_Less.ContextMenuStrip;

			Button_Less.Click += (s, e) =>
			{
				if (UnitId_ == null) return;

				InvokeSmart((ss, ee) =>
				{
					string expappend1 = "g";
					string t = UnitSystem[UnitId_].Standard.Format.Trim();
					string expappend2 = string.Empty;
					string nonexpcontent = string.Empty;
					// The exponent part is everything from the first E on: "0.00E+00" splits into
					// "0.00" and "E+00". Without Shift the mantissa loses a placeholder, giving
					// "0.0E+00". With Shift the exponent loses one, giving "0.00E+0"; a further
					// Shift click leaves "E+", which ends in '+' and is dropped, giving "0.00".
					t = t.Replace('e', 'E');
					if (t.Contains("E"))
					{
						if ((ModifierKeys & Keys.Shift) == Keys.Shift)
						{
							expappend2 = "E" + t.Split('E')[1];
							nonexpcontent = t.Replace(expappend2, string.Empty);
							t = expappend2;
							expappend2 = string.Empty;
							expappend1 = nonexpcontent;
						}
						else
						{
							expappend2 = "E" + t.Split('E')[1];
							t = t.Replace(expappend2, string.Empty);
						}
					}
					if (t.Length > 0)
					{
						switch (t[t.Length - 1])
						{
							case '#':
							case '0':
								t = t.Substring(0, t.Length - 1);
									if (nonexpcontent.Length > 0 && (t.EndsWith("+") || t.EndsWith("-"))) t = string.Empty;
									t = nonexpcontent + t + expappend2;
								break;
							default:
								// Any other last character, such as the '.' in "0." or the 'g' in
								// "g", falls back to "g", or with Shift to the mantissa alone.
								t = expappend1;
								break;
						}
					}
					else t = expappend1;
						UnitSystem[UnitId_].Standard.Format = t;
				});

				UpdateToolTip();
			};

			Button_More.Click += (s, e) =>
			{
				if (UnitId_ == null) return;

				InvokeSmart((ss, ee) =>
				{
					string t = UnitSystem[UnitId_].Standard.Format.Trim();
					string expappend1 = string.Empty;
					string expappend2 = string.Empty;
					t = t.Replace('e', 'E');
					if (t.Contains("E"))
					{
						if ((ModifierKeys & Keys.Shift) == Keys.Shift)
						{
							expappend1 = "E" + t.Split('E')[1];
							expappend2 = t.Replace(expappend1, string.Empty);
							t = expappend1;
							expappend1 = string.Empty;
						}
						else
						{
							expappend1 = "E" + t.Split('E')[1];
							t = t.Replace(expappend1, string.Empty);
						}
					}
					else
					{
						// Shift on a format without an exponent appends "E+0" and returns at once,
						// so "0.00" becomes "0.00E+0".
						if ((ModifierKeys & Keys.Shift) == Keys.Shift) // Add standard exponent format if not exponent format
						{
							t += "E+0";
							UnitSystem[UnitId_].Standard.Format = t;
							return;
						}
					}
					// An empty format starts from '0' and becomes "0". A trailing '.' is skipped,
					// so the character before it picks the placeholder and "0." becomes "0.0".
					char lc = '0';
					if (t.Length > 0) lc = t[t.Length - 1];
					if (lc.CompareTo('.') == 0 && t.Length > 0) lc = t[t.Length - 2]; // break on last '.'
					switch (lc)
					{
						case '#':
						case '0':
							// In the exponent, where expappend2 holds the mantissa, digits are
							// appended plainly: "0.0E+00" with Shift gives "0.0E+000". In the
							// mantissa a '.' is added first if there is none, so "0" gives "0.0".
							if (t.Length == 0 || expappend2.Length > 0) t += lc.ToString();
							else
							{
								if (t.LastIndexOf('.') < 0) t += ".";
								t += lc.ToString();
							}
							t = expappend2 + t + expappend1;
							break;
						default:
							// Formats ending in anything else, such as "g", restart at "0" and
							// keep any exponent.
							t = "0" + expappend1;
							break;
					}
					UnitSystem[UnitId_].Standard.Format = t;
				});

				UpdateToolTip();
			};

			UpdateToolTip();
		}

		public UnitFormatSpinButtonWinCtrl(IUnitId UnitId) : this()
		{
			UnitId_ = UnitId;
		}

		void UpdateToolTip()
		{
			string cr = "\n";
			string unitid = string.Empty;
			if (UnitId_ != null) unitid = cr + "unit: " + UnitId_.Name;
			ToolTip.SetToolTip(Button_Less,
				"Click: Reduce number of digits" +
				cr + "Click+Shift: Reduce number of exponent digits" + unitid);
			ToolTip.SetToolTip(Button_More,
				"Click: Increase number of digits" +
				cr + "Click+Shift: Increase number of exponent digits" + unitid);
		}

		#region Properties

			public IUnitId UnitId
			{
				get { return UnitId_; }
				set
				{
					// Null maps to UnitId.None and an equal value changes nothing; otherwise the
					// tool tips are refreshed and UnitIdChanged is raised.
					if (value == null) value = Basics.UnitId.None;
					if (value.CompareTo(UnitId_) == 0) return;
					UnitId_ = value;
					UpdateToolTip();
					if (UnitIdChanged != null) UnitIdChanged(this, new EventArgs());
				}
			}
				public event EventHandler UnitIdChanged;

			public event EventHandler FormatModified;

			public string[] FormatPreDef
			{
				get { return FormatPreDef_; }
				set { if (value == null) value = ~FormatPreDefDefault; FormatPreDef_ = value; }
			}
				public static ArrayReadOnlyScalar<string> FormatPreDefDefault
					= new string[] { "g", "0.", "0.0", "0.00", "0.000", "#.0", "#.00", "0.######", "0.00E+00" };

			public override ContextMenuStrip ContextMenuStrip
			{
				get { return base.ContextMenuStrip; }
				set
				{
					base.ContextMenuStrip = value;
					Button_Less.ContextMenuStrip = value;
					Button_More.ContextMenuStrip = value;
				}
			}

		#endregion Properties

		public event CancelEventHandler ContextMenuStrip_Opening;

		public void AddMenuItem_FormatPreDef(ToolStripItemCollection tsic)
		{
			try
			{

				// Adds one item per predefined format, flagged when it equals the current format;
				// if none matches, the current format is appended as an extra flagged item.
				// Clicking an item writes its text as the format and raises FormatModified. Any
				// exception goes to ExceptionRequest instead of propagating.
				if (FormatPreDef_.Length == 0 || UnitId_ == null) return;
				IUnit Unit = UnitSystem[UnitId_];
				if (Unit == null) return;

				EventHandler eh = (s, e) =>
				{
					Unit.Standard.Format = (s as ToolStripItem).Text;
					if (FormatModified != null) FormatModified(this, new EventArgs());
				};

				string format = UnitSystem[UnitId_].Standard.Format;
				bool itemadded = false;
				bool itemadd;
				for (int i = 0; i < FormatPreDef_.Length; i++)
				{
					itemadd = FormatPreDef_[i].CompareTo(format) == 0;
					tsic.Add(ToolStripMenuItemNew(FormatPreDef_[i], eh, itemadd));
					itemadded |= itemadd;
				}
				if (!itemadded) tsic.Add(ToolStripMenuItemNew(format, eh, true));

			}
			catch (Exception exc)
			{
				ExceptionRequest("UnitFormatSpinButtonWinCtrl.AddMenuItem_FormatPreDef: Exception generating menu item.", exc);
			}
		}

		void Button_ContextMenuStrip_Opening(object sender, CancelEventArgs args)
		{
			ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
			// The items are rebuilt on each opening, and then outside ContextMenuStrip_Opening
			// subscribers can append more.
			tsic.Clear();

			AddMenuItem_FormatPreDef(tsic);

			if (ContextMenuStrip_Opening != null) ContextMenuStrip_Opening(sender, args);
		}

	} // class UnitFormatSpinButtonWinCtrl

} // namespace BasicsWinCtrl
