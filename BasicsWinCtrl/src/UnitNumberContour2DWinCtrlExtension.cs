/*
 * Static extension methods that turn values of UnitNumberContour2DWinCtrl's nested enums into
 * display text, a WinForms Orientation, or an Icon. Each method is a single switch with no shared
 * state. Values without a case fall back to the enum's ToString or to an empty icon, so callers
 * never receive null.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    public static class UnitNumberContour2DWinCtrlExtension
    {
        /// <summary>
        /// Maps each title mode to the label shown to the user. UserDef is shown as "Specific".
        /// </summary>
        public static string DisplayName(this UnitNumberContour2DWinCtrl.TitleModes TitleMode)
        {
            switch (TitleMode)
            {
                case UnitNumberContour2DWinCtrl.TitleModes.None:
                    return "None";
                case UnitNumberContour2DWinCtrl.TitleModes.UserDef:
                    return "Specific";
                case UnitNumberContour2DWinCtrl.TitleModes.UnitNameLong:
                    return "Long unit name";
                case UnitNumberContour2DWinCtrl.TitleModes.UnitNameShort:
                    return "Short unit name";
                case UnitNumberContour2DWinCtrl.TitleModes.UserDefAndUnitShort:
                    return "Specific and short unit name";
                default:
                    // Any value without a case, including an undefined number cast to the enum,
                    // returns ToString, which for an undefined value is the number itself.
                    return TitleMode.ToString();
            }
        }

        /// <summary>
        /// Left and Right yield Vertical. Top, Bottom, None and any other value fall through to
        /// Horizontal.
        /// </summary>
        public static Orientation ToLegendOrientation(this UnitNumberContour2DWinCtrl.LegendAlignments LegendAlignment)
        {
            switch (LegendAlignment)
            {
                case UnitNumberContour2DWinCtrl.LegendAlignments.Left:
                case UnitNumberContour2DWinCtrl.LegendAlignments.Right:
                    return Orientation.Vertical;
            }
            return Orientation.Horizontal;
        }

        /// <summary>
        /// Every branch, None included, yields the same text as the value's ToString, so "None"
        /// maps to "None" and Left maps to "Left".
        /// </summary>
        public static string DisplayName(this UnitNumberContour2DWinCtrl.LegendAlignments LegendAlignment)
        {
            switch (LegendAlignment)
            {
                case UnitNumberContour2DWinCtrl.LegendAlignments.None:
                    return "None";
                case UnitNumberContour2DWinCtrl.LegendAlignments.Right:
                case UnitNumberContour2DWinCtrl.LegendAlignments.Left:
                case UnitNumberContour2DWinCtrl.LegendAlignments.Bottom:
                case UnitNumberContour2DWinCtrl.LegendAlignments.Top:
                    return LegendAlignment.ToString();
            }
            return LegendAlignment.ToString();
        }

        /// <summary>
        /// Only FunctionName and Palette get custom labels; other modes show their enum names.
        /// </summary>
        public static string DisplayName(this UnitNumberContour2DWinCtrl.LegendModes LegendMode)
        {
            switch (LegendMode)
            {
                case UnitNumberContour2DWinCtrl.LegendModes.FunctionName:
                    return "Function names";
                case UnitNumberContour2DWinCtrl.LegendModes.Palette:
                    return "Contour palette";
            }
            return LegendMode.ToString();
        }


        public static Icon ToIcon(this UnitNumberContour2DWinCtrl.LegendModes LegendMode)
        {
            switch (LegendMode)
            {
                case UnitNumberContour2DWinCtrl.LegendModes.FunctionName:
                    {
                        return Resources.Icons.PreDef.LegendNames;
                    }
                case UnitNumberContour2DWinCtrl.LegendModes.Palette:
                    {
                        return Resources.Icons.PreDef.ContourLevel;
                    }
            }
            // Modes without an icon get the Empty resource rather than null, so callers can assign
            // the result directly.
            return Resources.Icons.PreDef.Empty;
        }
    }
}
