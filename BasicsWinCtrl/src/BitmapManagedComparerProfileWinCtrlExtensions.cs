/*
 * Turns the profile control's data-element and unit-mode enums into display names, descriptions
 * and icons, and builds one combined icon for a set of selected elements. Every enum-to-text or
 * enum-to-icon method is a switch that falls back to the enum's own name or an empty icon for
 * values it does not list. The set icon relies on the three membership helpers at the end. These
 * decide which predefined icons are overlaid onto a transparent square canvas.
 */
#nullable enable
using System;
using Basics;
using Path = System.IO.Path;
using Directory = System.IO.Directory;
using System.Windows.Forms;

namespace BasicsWinCtrl
{    
    public static class BitmapManagedComparerProfileWinCtrlExtensions
    {
        public static string DisplayName(this BitmapManagedComparerProfileWinCtrl.ProfileDataElements Element)
        {
            switch (Element)
            {
                case BitmapManagedComparerProfileWinCtrl.ProfileDataElements.Client: return "Registrant";
                case BitmapManagedComparerProfileWinCtrl.ProfileDataElements.Reference: return "Reference";
                case BitmapManagedComparerProfileWinCtrl.ProfileDataElements.Comparison: return "Comparison value";
                case BitmapManagedComparerProfileWinCtrl.ProfileDataElements.ReferenceMinusClient: return "Difference reference and registrant";
                // Unlisted members fall back to their identifier, so a newly added enum value
                // still gets a label without changing this switch.
                default: return Element.ToString();
            }
        }

        public static string Description(this BitmapManagedComparerProfileWinCtrl.ProfileDataElements Element)
        {
            switch (Element)
            {
                case BitmapManagedComparerProfileWinCtrl.ProfileDataElements.Client: return "Profile of the registrant image";
                case BitmapManagedComparerProfileWinCtrl.ProfileDataElements.Reference: return "Profile of the reference image";
                // The embedded newlines split this description into three lines of text.
                case BitmapManagedComparerProfileWinCtrl.ProfileDataElements.Comparison: return "Profile of the comparison map.\nResult may depend on tolerance mode.\nAbsolute comparison value = relative comparison value * reference value (local or global)";
                case BitmapManagedComparerProfileWinCtrl.ProfileDataElements.ReferenceMinusClient: return "Profile of positive difference of registrant and reference image.";
                default: return Element.ToString();
            }
        }

        public static System.Drawing.Image ToIconBitmap(this BitmapManagedComparerProfileWinCtrl.ProfileDataElements Element, IconSize Size)
        {
            switch (Element)
            {
                case BitmapManagedComparerProfileWinCtrl.ProfileDataElements.Client: return Resources.Icons.PreDef.ProfileModeClient.ToBitmap(Size);
                case BitmapManagedComparerProfileWinCtrl.ProfileDataElements.Reference: return Resources.Icons.PreDef.ProfileModeReference.ToBitmap(Size);
                case BitmapManagedComparerProfileWinCtrl.ProfileDataElements.Comparison: return Resources.Icons.PreDef.ProfileModeComparison.ToBitmap(Size);
                // The difference element has no icon of its own. It reuses the comparison icon
                // with the blue delta icon overlaid at its centre, so it looks related to
                // Comparison but still differs from it.
                case BitmapManagedComparerProfileWinCtrl.ProfileDataElements.ReferenceMinusClient: return Resources.Icons.PreDef.ProfileModeComparison.ToBitmap(Size).Overlay(Resources.Icons.PreDef.DeltaBlue.ToBitmap( Size),  0.45f, System.Drawing.ContentAlignment.MiddleCenter);
                // Unknown elements get the predefined empty icon rather than null, so callers
                // always receive an image.
                default: return Resources.Icons.PreDef.Empty.ToBitmap(Size);
            }
        }


        public static string DisplayName(this BitmapManagedComparerProfileWinCtrl.ProfileDataUnitModes Mode)
        {
            switch (Mode)
            {
                case BitmapManagedComparerProfileWinCtrl.ProfileDataUnitModes.Absolute: return "Absolute";
                case BitmapManagedComparerProfileWinCtrl.ProfileDataUnitModes.Relative: return "Relative";
            }
            // Returning after the switch gives the same fallback as a default case: unlisted modes
            // show their identifier.
            return Mode.ToString();
        }

        public static string Description(this BitmapManagedComparerProfileWinCtrl.ProfileDataUnitModes Mode)
        {
            switch (Mode)
            {
                case BitmapManagedComparerProfileWinCtrl.ProfileDataUnitModes.Absolute: return "Absolute unit as defined by reference image.";
                case BitmapManagedComparerProfileWinCtrl.ProfileDataUnitModes.Relative: return "Relative error or relative to reference";
            }
                return Mode.ToString();
        }

        public static System.Drawing.Image ToIconBitmap(this BitmapManagedComparerProfileWinCtrl.ProfileDataUnitModes Mode, IconSize Size)
        {
            switch (Mode)
            {
                case BitmapManagedComparerProfileWinCtrl.ProfileDataUnitModes.Absolute: return Resources.Icons.PreDef.AbsoluteBlue.ToBitmap(Size);
                case BitmapManagedComparerProfileWinCtrl.ProfileDataUnitModes.Relative: return Resources.Icons.PreDef.Percent.ToBitmap(Size);
            }
            // Unlisted unit modes get the empty icon, matching the element overload.
            return Resources.Icons.PreDef.Empty.ToBitmap(Size);
        }


        /// <summary>
        /// Builds one icon describing a whole selection of elements. The unit mode is accepted but
        /// not used in the body.
        /// </summary>
        public static System.Drawing.Image ToIconBitmap(this EnumSet<BitmapManagedComparerProfileWinCtrl.ProfileDataElements> Mode, BitmapManagedComparerProfileWinCtrl.ProfileDataUnitModes UnitMode, IconSize Size)
        {
            // An empty selection returns the red delete icon instead of a blank canvas, so
            // "nothing selected" is visible.
            if (Mode.Count == 0) return Resources.Icons.PreDef.DeleteRed.ToBitmap(Size);

            // Size.ToInt() sets both width and height, so the canvas is square and matches the
            // predefined icons of the same size.
            System.Drawing.Image Img = new System.Drawing.Bitmap(Size.ToInt(), Size.ToInt()).MakeTransparent(0f);

            // The layers are applied in the order reference, client, comparison, and each call
            // replaces Img with the overlaid result. For example, a set holding Client and
            // Comparison yields the client icon followed by the comparison icon on the canvas.
            if (Mode.IncludesReference()) Img = Img.Overlay(Resources.Icons.PreDef.ProfileModeReference.ToBitmap(Size));
            if (Mode.IncludesClient()) Img = Img.Overlay(Resources.Icons.PreDef.ProfileModeClient.ToBitmap(Size));
            if (Mode.IncludesComparisonOrDifference()) Img = Img.Overlay(Resources.Icons.PreDef.ProfileModeComparison.ToBitmap(Size));
            
            return Img;
        }

        public static bool IncludesClient(this EnumSet<BitmapManagedComparerProfileWinCtrl.ProfileDataElements> Mode)
        {
            return Mode.ContainsOne( BitmapManagedComparerProfileWinCtrl.ProfileDataElements.Client);
        }

        public static bool IncludesReference(this EnumSet<BitmapManagedComparerProfileWinCtrl.ProfileDataElements> Mode)
        {
            return Mode.ContainsOne(BitmapManagedComparerProfileWinCtrl.ProfileDataElements.Reference);
        }

        public static bool IncludesComparisonOrDifference(this EnumSet<BitmapManagedComparerProfileWinCtrl.ProfileDataElements> Mode)
        {
            // Both Comparison and ReferenceMinusClient are passed in one ContainsOne call, so the
            // two elements are tested together as a single case.
            return Mode.ContainsOne(BitmapManagedComparerProfileWinCtrl.ProfileDataElements.Comparison, BitmapManagedComparerProfileWinCtrl.ProfileDataElements.ReferenceMinusClient);
        }
    }
}
