/*
 * Maps each auto fit mode to a short lowercase label for display and to a predefined icon from the
 * shared resources. Both methods switch on the mode. DisplayName falls back to ToString for values
 * it does not list. ToIcon returns the Empty icon for None and for any unlisted value.
 */
using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Names and icons of the auto fit modes.
    /// </summary>
    public static class BitmapManagedTool_AutoFitModesExtensions
    {
        public static string DisplayName(this BitmapManagedTool_AutoFitModes Mode)
        {
            switch (Mode)
            {
                case BitmapManagedTool_AutoFitModes.None: return "none";
                case BitmapManagedTool_AutoFitModes.FullImage: return "full image";
                case BitmapManagedTool_AutoFitModes.Width: return "fit width";
                case BitmapManagedTool_AutoFitModes.Height: return "fit height";
                case BitmapManagedTool_AutoFitModes.Stretch: return "stretch to area";
                // Reached only by values outside the five declared members, for which ToString
                // gives the number.
                default: return Mode.ToString();
            }
        }

        public static Icon ToIcon(this BitmapManagedTool_AutoFitModes Mode)
        {
            switch (Mode)
            {
                case BitmapManagedTool_AutoFitModes.FullImage: return Resources.Icons.PreDef.StretchMiddleCenter;
                case BitmapManagedTool_AutoFitModes.Width: return Resources.Icons.PreDef.StretchMiddleCenterH;
                case BitmapManagedTool_AutoFitModes.Height: return Resources.Icons.PreDef.StretchMiddleLeftV;
                case BitmapManagedTool_AutoFitModes.Stretch: return Resources.Icons.PreDef.StretchOut;
                // None has no icon of its own and shares this branch with out-of-range values.
                default: return Resources.Icons.PreDef.Empty;
            }
        }
    }
}
