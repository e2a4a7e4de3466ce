/*
 * Maps each registration mode to a short label, a longer description and an icon bitmap of a
 * requested size, as extension methods on the mode enum. Each method switches over the same four
 * modes and has its own fallback for any other value: the enum name for the label, an empty string
 * for the description, and the predefined Empty icon for the bitmap.
 */
using System.Drawing;

namespace BasicsWinCtrl
{
    public static class BitmapManagedTool_Registration_Extensions
    {
        public static string DisplayName(this BitmapManagedTool_Registration.RegistrationModes Mode)
        {
            switch (Mode)
            {
                case BitmapManagedTool_Registration.RegistrationModes.Idle:
                    return "only show all fiducials (no editing)";
                case BitmapManagedTool_Registration.RegistrationModes.EditFiducials:
                    return "set and modify fiducials";
                case BitmapManagedTool_Registration.RegistrationModes.DetectFiducials:
                    return "detect fiducials";
                case BitmapManagedTool_Registration.RegistrationModes.EditTemplateRegion:
                    return "modify template regions";
                // Any other mode shows its enum name through ToString, so a mode without its own
                // label still gets readable text instead of nothing.
                default:
                    return Mode.ToString();
            }
        }

        /// <summary>
        /// The Idle and EditTemplateRegion texts contain an embedded "\n", so they appear as two
        /// lines wherever the display keeps line breaks.
        /// </summary>
        public static string Description(this BitmapManagedTool_Registration.RegistrationModes Mode)
        {
            switch (Mode)
            {
                case BitmapManagedTool_Registration.RegistrationModes.Idle:
                    return "Shows all fiducials, templates and other markers.\nData cannot be changed, application is idle and waits for user input.";
                case BitmapManagedTool_Registration.RegistrationModes.EditFiducials:
                    return "Edits, assigns and delete fiducial point of the image.";
                case BitmapManagedTool_Registration.RegistrationModes.DetectFiducials:
                    return "Detects fiducials points at image using current detection template.";
                case BitmapManagedTool_Registration.RegistrationModes.EditTemplateRegion:
                    return "Edits, assigns and delete template regions to detect fiducial point.\nA template region is an areas where a single fiducial point is expected and searched for.";
                // Unlike DisplayName, an unlisted mode gets an empty string here, not its enum
                // name.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Every branch renders a predefined icon at the caller's IconSize; an unlisted mode falls
        /// back to the Empty icon.
        /// </summary>
        public static Bitmap ToIconBitmap(this BitmapManagedTool_Registration.RegistrationModes Mode, IconSize Size)
        {
            switch (Mode)
            {
                case BitmapManagedTool_Registration.RegistrationModes.EditFiducials:
                    return Resources.Icons.PreDef.RegistrationModes_DetectFiducials.ToBitmap(Size);
                case BitmapManagedTool_Registration.RegistrationModes.DetectFiducials:
                    return Resources.Icons.PreDef.New1Blue.ToBitmap(Size);
                case BitmapManagedTool_Registration.RegistrationModes.EditTemplateRegion:
                    // The rectangle frame icon is recolored by shifting green hues to the
                    // RegionColor of the default template object, so the icon follows whatever
                    // color that default defines.
                    return Resources.Icons.PreDef.FrameShapeRectangle.ToBitmap(Size).TransformHue(Color.Green, BitmapManagedTool_Registration.TemplateObjectTemplateDefault().RegionColor);
                case BitmapManagedTool_Registration.RegistrationModes.Idle:
                    return Resources.Icons.PreDef.RegistrationModes_Idle.ToBitmap(Size);
                default:
                    return Resources.Icons.PreDef.Empty.ToBitmap(Size);
            }
        }
    }
}
