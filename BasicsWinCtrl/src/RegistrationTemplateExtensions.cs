/*
 * Extension methods that turn each PatternAssignmentModes value into what a user interface shows
 * for it: a short display name, a longer description, an icon at a requested size, and whether the
 * mode relies on an isocenter. Each one is a switch over the three defined modes with a default
 * branch. A value outside the enum, such as one cast from a stored integer during deserialization,
 * still gets a result: its ToString, an empty description, the Empty icon, or false.
 */
using BasicsWinCtrl;
using System.Drawing;
using System.Drawing.Design;
using System.IO.Compression;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    public static class RegistrationTemplateExtensions
    {
        public static string DisplayName(this RegistrationTemplate.PatternAssignmentModes Mode)
        {
            switch (Mode)
            {
                case RegistrationTemplate.PatternAssignmentModes.Pattern:
                    return "Pattern only";
                case RegistrationTemplate.PatternAssignmentModes.IsoCenterHorizontalVerticalMarker:
                    return "Isocenter vertical and horizontal fiducials";
                case RegistrationTemplate.PatternAssignmentModes.IsoCenterCornerMarker:
                    return "Icocenter corner fiducials";
                // Undefined values fall back to the enum's own name, so (PatternAssignmentModes)5
                // displays as "5".
                default:
                    return Mode.ToString();
            }
        }
        public static string Description(this RegistrationTemplate.PatternAssignmentModes Mode)
        {
            switch (Mode)
            {
                case RegistrationTemplate.PatternAssignmentModes.Pattern:
                    return "Fiducials are assigned accordimg to the detected pattern of film markings.";
                case RegistrationTemplate.PatternAssignmentModes.IsoCenterHorizontalVerticalMarker:
                    // The text contains a newline, so a caller that shows it in a single-line
                    // control sees only the first part.
                    return "Isocenter of the film is calculated relative to the detected patter.\nThe isocenter positon is marked using vertical and horizontal fiducials (two of each).";
                case RegistrationTemplate.PatternAssignmentModes.IsoCenterCornerMarker:
                    return "Isocenter of the film is calculated relative to the detected patter.\nThe isocenter positon is marked using fiducials of the four corners of a square around the isocenter.";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// The icon comes from the predefined icon resources and is rendered at Size. An unknown
        /// mode gets the Empty icon.
        /// </summary>
        public static System.Drawing.Image ToIconBitmap(this RegistrationTemplate.PatternAssignmentModes Mode, IconSize Size)
        {
            switch (Mode)
            {
                case RegistrationTemplate.PatternAssignmentModes.Pattern:
                    return Resources.Icons.PreDef.FiducialPatternFit.ToBitmap(Size);
                case RegistrationTemplate.PatternAssignmentModes.IsoCenterHorizontalVerticalMarker:
                    return Resources.Icons.PreDef.FiducialFitMiddleCenter.ToBitmap(Size);
                case RegistrationTemplate.PatternAssignmentModes.IsoCenterCornerMarker:
                    return Resources.Icons.PreDef.FiducialFitFourCorners.ToBitmap(Size);
                default:
                    return Resources.Icons.PreDef.Empty.ToBitmap(Size);
            }
        }
        /// <summary>
        /// Returns true for exactly the two isocenter modes and false for Pattern and for any
        /// undefined value.
        /// </summary>
        public static bool UseIsoCenter(this RegistrationTemplate.PatternAssignmentModes Mode)
        {
            switch (Mode)
            {
                case RegistrationTemplate.PatternAssignmentModes.IsoCenterHorizontalVerticalMarker:
                case RegistrationTemplate.PatternAssignmentModes.IsoCenterCornerMarker:
                    return true;
                default:
                    return false;
            }
        }
    }
}
