using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Text box cell of a <see cref="DataGridViewUnitNumberColumn"/>: the value is a double in SI units, shown and typed in
    /// the standard unit of the column's unit (with the unit's short name if the column displays it). A typed unit name
    /// is taken into account; with <see cref="DataGridViewUnitNumberColumn.UnitChangeOnInput"/> it becomes the standard.
    /// Values outside the column's range are shown in red.
    /// </summary>
    public class DataGridViewUnitNumberCell : DataGridViewTextBoxCell
    {
        public override Type ValueType { get { return typeof(double); } }
        /// <summary>
        /// NaN stands for an empty cell: it formats to empty text, and empty input parses back to
        /// NaN.
        /// </summary>
        public override object DefaultNewRowValue { get { return double.NaN; } }

        private DataGridViewUnitNumberColumn Column { get { return OwningColumn as DataGridViewUnitNumberColumn; } }
        /// <summary>
        /// Null when the cell has no owning unit column or the column has no unit; the conversions
        /// below then pass values through unchanged.
        /// </summary>
        private IUnitCast UnitStd { get { DataGridViewUnitNumberColumn c = Column; return c == null || c.Unit == null ? null : c.Unit.Standard; } }

        private static double FromSI(IUnitCast uc, double v, bool differential)
        {
            if (uc == null) return v;
            // The _diff conversion is used only for linear casts; any other cast uses the plain
            // conversion even for differential values.
            return differential && uc is IUnitLinearCast ? ((IUnitLinearCast)uc).FromSI_diff(v) : uc.FromSI(v);
        }
        private static double ToSI(IUnitCast uc, double v, bool differential)
        {
            if (uc == null) return v;
            return differential && uc is IUnitLinearCast ? ((IUnitLinearCast)uc).ToSI_diff(v) : uc.ToSI(v);
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
            TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            if (!(value is double)) return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
            double v = (double)value;
            DataGridViewUnitNumberColumn c = Column;
            IUnitCast uc = UnitStd;
            if (double.IsNaN(v)) return string.Empty;
            // The range check uses the SI value, before it is converted to the display unit.
            if (c != null && !c.ValueRange.Includes(v)) cellStyle.ForeColor = Color.Red;
            string txt = FromSI(uc, v, c != null && c.ValueIsDifferential).ToString(uc != null && !string.IsNullOrEmpty(uc.Format) ? uc.Format : "g");
            // The short name is added only for display, so the edit text holds just the number and
            // parses back without a unit.
            if (uc != null && (context & DataGridViewDataErrorContexts.Display) != 0 && c != null && c.DisplayUnit) txt += " " + uc.ShortName;
            return txt;
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            string txt = (formattedValue as string ?? string.Empty).Trim();
            if (txt.Length == 0) return double.NaN;
            DataGridViewUnitNumberColumn c = Column;
            IUnitCast uc = UnitStd;
            // a unit name typed after the number selects the cast the number is given in
            int i = 0;
            while (i < txt.Length && (char.IsDigit(txt[i]) || "+-.,eE".IndexOf(txt[i]) >= 0)) i++;
            // Digits, signs, separators and e or E form the number, and the rest is the unit name;
            // "12.5 mm" splits into "12.5" and "mm".
            string snum = txt.Substring(0, i).Trim(), sunit = txt.Substring(i).Trim();
            if (sunit.Length > 0 && c != null && c.Unit != null)
            {
                IUnitCast ucTyped = c.Unit[sunit];
                if (ucTyped != null)
                {
                    uc = ucTyped;
                    // This changes the standard for the whole column, not only this cell.
                    if (c.UnitChangeOnInput) c.Unit.Standard = ucTyped;
                }
            }
            double d;
            // Current culture first, then invariant, so "1.5" is still read as one and a half
            // where the comma is the decimal separator.
            if (!double.TryParse(snum, NumberStyles.Float, CultureInfo.CurrentCulture, out d) &&
                !double.TryParse(snum, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                throw new FormatException("'" + txt + "' is not a number.");
            // Converted with the cast the number was typed in, which differs from the standard
            // when UnitChangeOnInput is off.
            return ToSI(uc, d, c != null && c.ValueIsDifferential);
        }

        protected override void OnMouseEnter(int rowIndex)
        {
            base.OnMouseEnter(rowIndex);
            DataGridViewUnitNumberColumn c = Column;
            // Negative row indices are skipped because GetValue needs a real row.
            if (c == null || c.Unit == null || rowIndex < 0) return;
            object ov = GetValue(rowIndex);
            if (!(ov is double) || double.IsNaN((double)ov)) return;
            double v = (double)ov;
            IUnit unit = c.Unit;
            StringBuilder sb = new StringBuilder(c.UnitLabelToolTipPrefix);
            switch (c.UnitLabelToolTip)
            {
                case UnitLabelToolTip.FullNumberCurrentUnit:
                    // "R" gives the full round-trip digits instead of the cast's format.
                    sb.Append(FromSI(unit.Standard, v, c.ValueIsDifferential).ToString("R") + " " + unit.Standard.ShortName);
                    break;
                case UnitLabelToolTip.FormatedNumberAllUnits:
                case UnitLabelToolTip.FullNumberAllUnits:
                    for (int k = 0; k < unit.CastsLength; k++)
                    {
                        double vx = FromSI(unit[k], v, c.ValueIsDifferential);
                        sb.Append((k > 0 ? "\n" : string.Empty) + (c.UnitLabelToolTip == UnitLabelToolTip.FullNumberAllUnits ? vx.ToString("R") : vx.ToString(unit[k].Format)) + " " + unit[k].ShortName);
                    }
                    break;
                // Other styles return before ToolTipText is set, so any earlier tool tip text
                // stays.
                default: return;
            }
            ToolTipText = sb.ToString();
        }
    }
}
