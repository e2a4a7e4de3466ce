using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Menu items to select the standard cast and the format of a unit.
    /// </summary>
    public static class UnitWinCtrl
    {
        /// <summary>
        /// Formats offered for selection.
        /// </summary>
        private static readonly string[] FormatPreDef = new string[] { "g", "0.", "0.0", "0.00", "0.000", "#.0", "#.00", "0.######", "0.00E+00" };

        /// <summary>
        /// Menu item with a drop down list of the unit's casts; the standard cast is checked, a click makes the cast the standard.
        /// </summary>
        public static ToolStripMenuItem ToolStripMenuItemFromUnit(string text, IUnit unit)
        {
            ToolStripMenuItem tsmi = BaseControl.ToolStripMenuItemNew(text);
            if (unit == null) return tsmi;
            for (int i = 0; i < unit.CastsLength; i++)
            {
                IUnitCast ucx = unit[i];
                tsmi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(ucx.Name + " [" + ucx.ShortName + "]", (ss, ee) => unit.Standard = ucx, unit.Standard != null && unit.Standard.SameAs(ucx)));
            }
            return tsmi;
        }
        /// <summary>
        /// Menu item with a drop down list of number formats; the unit's format is checked, a click assigns the format to the unit.
        /// </summary>
        public static ToolStripMenuItem ToolStripMenuItemFromUnitFormat(string text, IUnit unit)
        {
            ToolStripMenuItem tsmi = BaseControl.ToolStripMenuItemNew(text);
            if (unit == null) return tsmi;
            List<string> formats = new List<string>(FormatPreDef);
            if (!formats.Contains(unit.Format)) formats.Add(unit.Format);
            foreach (string fx in formats)
            {
                string fmt = fx;
                tsmi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew((1234.5678).ToString(fmt) + "  (" + fmt + ")", (ss, ee) => unit.Format = fmt, unit.Format == fmt));
            }
            return tsmi;
        }
    }
}
