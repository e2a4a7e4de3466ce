/*
 * Maps each tolerance mode to a short name, a longer description and an icon, for use in menus,
 * buttons and tool tips. BitmapComparerParameter.ToolTipText, for example, shows DisplayName. Each
 * method is a single switch over the four named modes.
 */
using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Names, texts and icons of the tolerance modes for menus and buttons.
    /// </summary>
    public static class BitmapComparerToleranceModesExtensions
    {
        public static string DisplayName(this BitmapComparerToleranceModes Mode)
        {
            switch (Mode)
            {
                case BitmapComparerToleranceModes.relative: return "relative to local value";
                case BitmapComparerToleranceModes.RelativeToUserDefined: return "relative to user defined value";
                case BitmapComparerToleranceModes.RelativeToAve: return "relative to average";
                case BitmapComparerToleranceModes.RelativeToMax: return "relative to maximum";
                // A value outside the four named modes, such as an integer cast to the enum, falls
                // back to its ToString text; for 7 that is "7".
                default: return Mode.ToString();
            }
        }

        public static string Description(this BitmapComparerToleranceModes Mode)
        {
            switch (Mode)
            {
                case BitmapComparerToleranceModes.relative: return "Tolerance is relative to the local reference value of each point.";
                case BitmapComparerToleranceModes.RelativeToUserDefined: return "Tolerance is relative to the user defined reference value.";
                case BitmapComparerToleranceModes.RelativeToAve: return "Tolerance is relative to the average of the reference values inside the frame.";
                case BitmapComparerToleranceModes.RelativeToMax: return "Tolerance is relative to the maximum of the reference values inside the frame.";
                // Like DisplayName, falls back to the enum's text for values outside the named
                // modes.
                default: return Mode.ToString();
            }
        }

        public static Icon ToIcon(this BitmapComparerToleranceModes Mode)
        {
            switch (Mode)
            {
                case BitmapComparerToleranceModes.relative: return Resources.Icons.PreDef.Percent;
                case BitmapComparerToleranceModes.RelativeToUserDefined: return Resources.Icons.PreDef.ReferenceBlue;
                case BitmapComparerToleranceModes.RelativeToAve: return Resources.Icons.PreDef.Average;
                case BitmapComparerToleranceModes.RelativeToMax: return Resources.Icons.PreDef.Max;
                // Values outside the named modes get the empty predefined icon rather than null.
                default: return Resources.Icons.PreDef.Empty;
            }
        }
    }
}
