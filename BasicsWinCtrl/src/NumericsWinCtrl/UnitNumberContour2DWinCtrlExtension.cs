/*
 * Maps the enumerations nested in UnitNumberContour2DWinCtrl to values a user interface can show:
 * text labels for title modes, legend alignments and legend modes, a WinForms Orientation for
 * legend alignments, and icons from Resources.Icons.PreDef for legend modes. Each method is an
 * independent switch over one enum value, with no shared state and no required call order. Values
 * without an explicit case fall back to their enum name, to Horizontal, or to the Empty icon, so
 * none of these methods throws for a value it does not know.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NumericsWinCtrl
{
    /// <summary>
    /// Extensions for UnitNumberContour2DWinCtrl
    /// </summary>
    public static class UnitNumberContour2DWinCtrlExtension
    {
        /// <summary>
        /// Gets a display name for all TitleMode
        /// </summary>
        public static string DisplayName(this UnitNumberContour2DWinCtrl.TitleModes TitleMode)
        {
            // Five title modes get hand-written labels; UserDef is shown as "Specific", so the
            // label does not match the member name.
            switch (TitleMode)
            {
                case UnitNumberContour2DWinCtrl.TitleModes.None:
                    {
                        return "None";
                    }
                case UnitNumberContour2DWinCtrl.TitleModes.UserDef:
                    {
                        return "Specific";
                    }
                case UnitNumberContour2DWinCtrl.TitleModes.UnitNameLong:
                    {
                        return "Long unit name";
                    }
                case UnitNumberContour2DWinCtrl.TitleModes.UnitNameShort:
                    {
                        return "Short unit name";
                    }
                case UnitNumberContour2DWinCtrl.TitleModes.UserDefAndUnitShort:
                    {
                        return "Specific and short unit name";
                    }
                default:
                    {
                        // Any TitleModes value without a case, including a number cast to the enum
                        // that is not defined, shows its ToString() text, which for an undefined
                        // value is the number itself.
                        return TitleMode.ToString();
                    }
            }
        }

        /// <summary>
        /// Gets the orientation of the legend for all LegendAlignments
        /// </summary>
        public static Orientation ToLegendOrientation(this UnitNumberContour2DWinCtrl.LegendAlignments LegendAlignment)
        {
            // A legend on the left or right side stacks its entries vertically, while one on the
            // top or bottom lays them out horizontally.
            switch (LegendAlignment)
            {
                case UnitNumberContour2DWinCtrl.LegendAlignments.Left:
                case UnitNumberContour2DWinCtrl.LegendAlignments.Right:
                    {
                        return Orientation.Vertical;
                    }
                case UnitNumberContour2DWinCtrl.LegendAlignments.Top:
                case UnitNumberContour2DWinCtrl.LegendAlignments.Bottom:
                    {
                        return Orientation.Horizontal;
                    }
            }

            // Reached by None and by any other alignment without a case, so for example
            // LegendAlignments.None gives Horizontal.
            return Orientation.Horizontal;
        }

        /// <summary>
        /// Gets a display name for all LegendAlignments
        /// </summary>
        public static string DisplayName(this UnitNumberContour2DWinCtrl.LegendAlignments LegendAlignment)
        {
            switch (LegendAlignment)
            {
                // Only None is relabeled; every other alignment, such as Left, is shown as its
                // enum name "Left".
                case UnitNumberContour2DWinCtrl.LegendAlignments.None:
                    {
                        return "None";
                    }
                default:
                    {
                        return LegendAlignment.ToString();
                    }
            }
        }

        /// <summary>
        /// Gets a display name for all LegendMode
        /// </summary>
        public static string DisplayName(this UnitNumberContour2DWinCtrl.LegendModes LegendMode)
        {
            switch (LegendMode)
            {
                // FunctionName and Palette get readable labels; any other legend mode falls back
                // to its enum name.
                case UnitNumberContour2DWinCtrl.LegendModes.FunctionName:
                    {
                        return "Function names";
                    }
                case UnitNumberContour2DWinCtrl.LegendModes.Palette:
                    {
                        return "Contour palette";
                    }
                default:
                    {
                        return LegendMode.ToString();
                    }
            }
        }

        /// <summary>
        /// Gets the corresponding icon for all LegendModes
        /// </summary>
        public static Icon ToIcon(this UnitNumberContour2DWinCtrl.LegendModes LegendMode)
        {
            // The same two legend modes as in the DisplayName method get dedicated icons; any
            // other mode gets the PreDef Empty icon.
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
                default:
                    {
                        return Resources.Icons.PreDef.Empty;
                    }
            }
        }
    }

}
