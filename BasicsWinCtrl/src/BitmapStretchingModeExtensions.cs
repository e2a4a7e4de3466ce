/*
 * Extension methods that turn a BitmapStretchingMode into user-facing text and an icon. Each
 * method handles ChangeNumberOfPixels and ChangeResolution explicitly and falls back for any other
 * value, with no shared state and no required call order.
 */
using System.Drawing;

namespace BasicsWinCtrl
{
    public static class BitmapStretchingModeExtensions
    {
        /// <summary> 
        /// Returns the DisplayName of given mode. 
        /// </summary> 
        public static string DisplayName(this BitmapStretchingMode Mode)
        {
            switch (Mode)
            {
                case BitmapStretchingMode.ChangeNumberOfPixels: return "Change number of pixels";
                case BitmapStretchingMode.ChangeResolution: return "Change resolution";
            }
            // Any other mode value falls back to its enum identifier, so a newly added member
            // still yields a name.
            return Mode.ToString();
        }

        /// <summary> 
        /// Returns the ToolTipText of given mode. 
        /// </summary> 
        public static string ToolTipText(this BitmapStretchingMode Mode)
        {
            switch (Mode)
            {
                case BitmapStretchingMode.ChangeNumberOfPixels:
                    return "Number of image pixels is changed, resolution are kept constant.";
                case BitmapStretchingMode.ChangeResolution:
                    return "Image resolution is changed, number of image pixels are kept constant.";
            }
            // Modes without a tooltip get their enum identifier as tooltip text, the same as
            // DisplayName.
            return Mode.ToString();
        }

        /// <summary> 
        /// Returns the Icon of a given BitmapStretchingMode. 
        /// </summary> 
        public static Icon ToIcon(this BitmapStretchingMode Mode)
        {
            switch (Mode)
            {
                case BitmapStretchingMode.ChangeNumberOfPixels: return Resources.Icons.PreDef.ResolutionDotsSalmon;
                case BitmapStretchingMode.ChangeResolution: return Resources.Icons.PreDef.ResolutionDpi;
            }
            // Unmatched modes get the predefined Empty icon.
            return Resources.Icons.PreDef.Empty;
        }
    }
}
