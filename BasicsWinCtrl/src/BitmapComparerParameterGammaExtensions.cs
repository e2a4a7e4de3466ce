/*
 * Maps the two gamma comparer enums to what the Windows UI shows for them: labels, descriptions,
 * icons and measurement units. Each extension method is a switch over the enum with a default
 * branch. That branch returns something usable for any member not listed: the enum member name for
 * text, the Empty icon for images, and a none unit for ToUnitId. The methods share no state, so
 * callers can use them in any order.
 */
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
    {
    /// <summary>
    /// Display metadata is kept here in the WinCtrl layer instead of on
    /// BitmapComparerParameterGamma, so the comparer type carries no labels, icons or resource
    /// references.
    /// </summary>
    public static class BitmapComparerParameterGammaExtensions
        {
        /// <summary>
        /// Returns the long label for a gamma result mode. A mode with no case falls back to
        /// Mode.ToString(), so a new enum member still shows its identifier instead of an empty
        /// label.
        /// </summary>
        public static string DisplayName(this BitmapComparerParameterGamma.GammaModes Mode)
            {
            switch (Mode)
                {
                case BitmapComparerParameterGamma.GammaModes.Tolerance:
                    return "Gamma relative error";
                case BitmapComparerParameterGamma.GammaModes.Angle:
                    return "Gamma angle";
                case BitmapComparerParameterGamma.GammaModes.Normalized:
                    return "Gamma normalized";
                default:
                    return Mode.ToString ();
                }
            }

        /// <summary>
        /// Returns the shorter label for the same modes as DisplayName. For example, Tolerance
        /// gives "rel error" rather than "Gamma relative error". It uses the same ToString
        /// fallback.
        /// </summary>
        public static string DisplayShortName(this BitmapComparerParameterGamma.GammaModes Mode)
            {
            switch (Mode)
                {
                case BitmapComparerParameterGamma.GammaModes.Tolerance:
                    return "rel error";
                case BitmapComparerParameterGamma.GammaModes.Angle:
                    return "angle";
                case BitmapComparerParameterGamma.GammaModes.Normalized:
                    return "norm";
                default:
                    return Mode.ToString ();
                }
            }

        /// <summary>
        /// Returns the map icon for a mode. An unlisted mode gets Resources.Icons.PreDef.Empty
        /// rather than null, so callers always receive an icon from this switch.
        /// </summary>
        public static System.Drawing.Icon ToIcon(this BitmapComparerParameterGamma.GammaModes Mode)
            {
            switch (Mode)
                {
                case BitmapComparerParameterGamma.GammaModes.Tolerance:
                    return Resources.Icons.PreDef.ComparerGammaMap;
                case BitmapComparerParameterGamma.GammaModes.Angle:
                    return Resources.Icons.PreDef.ComparerGammaAngleMap;
                case BitmapComparerParameterGamma.GammaModes.Normalized:
                    return Resources.Icons.PreDef.ComparerGammaNormMap;
                default:
                    return Resources.Icons.PreDef.Empty;
                }
            }

        /// <summary>
        /// Returns a second icon set for the same modes, separate from ToIcon. For example,
        /// Tolerance maps to Percent here but to ComparerGammaMap in ToIcon. Unlisted modes get
        /// Empty, as in ToIcon.
        /// </summary>
        public static System.Drawing.Icon ToIndexIcon(this BitmapComparerParameterGamma.GammaModes Mode)
            {
            switch (Mode)
                {
                case BitmapComparerParameterGamma.GammaModes.Tolerance:
                    return Resources.Icons.PreDef.Percent;
                case BitmapComparerParameterGamma.GammaModes.Angle:
                    return Resources.Icons.PreDef.GammaAngle;
                case BitmapComparerParameterGamma.GammaModes.Normalized:
                    return Resources.Icons.PreDef.AbsoluteBlue;
                default:
                    return Resources.Icons.PreDef.Empty;
                }
            }

        /// <summary>
        /// Builds multi-line help text for a mode, with lines joined by embedded newline
        /// characters. Text shown in one line will need those characters handled.
        /// </summary>
        public static string Description(this BitmapComparerParameterGamma.GammaModes Mode)
            {
            switch (Mode)
                {
                case BitmapComparerParameterGamma.GammaModes.Tolerance:
                    return "Gamma * Tolerance, calculated value is a relative error. \n" 
                      + "Gamma is the normalized composite value as defined in paper by \n" 
                      + "Low, Harms, Mutic, Purdy in Med. Phys. 25(1998)\u00845, p. 656.";
                // The Angle text reads 0° as dominated by dose offset and 180° as dominated by
                // distance to agreement, which matches the Angle unit that ToUnitId returns for
                // this mode.
                case BitmapComparerParameterGamma.GammaModes.Angle:
                    return "Gamma angle - 0° gamma is dominated by dose offset, 180° gamma dominated by DTA.\n"
                    + "If gamma is dominated by DTA, the passing rate can be improved by adjusting image position.";
                case BitmapComparerParameterGamma.GammaModes.Normalized:
                    return "Gamma in normalized form as defined in paper by \n" 
                      + "Low, Harms, Mutic, Purdy in Med. Phys. 25(1998)\u00845, p. 656.";
                default:
                    return Mode.ToString ();
                }
            }

        /// <summary>
        /// Picks the unit for values produced under each mode: a relative error for Tolerance, an
        /// angle for Angle, and the gamma-specific dimensionless unit for Normalized. Unlisted
        /// modes get UnitId.NoneSiOnly.
        /// </summary>
        public static IUnitId ToUnitId(this BitmapComparerParameterGamma.GammaModes Mode)
            {
            switch (Mode)
                {
                case BitmapComparerParameterGamma.GammaModes.Tolerance:
                    return UnitId.RelativeError;
                case BitmapComparerParameterGamma.GammaModes.Angle:
                    return UnitId.Angle;
                case BitmapComparerParameterGamma.GammaModes.Normalized:
                    return UnitId.NoneGamma;
                default:
                    return UnitId.NoneSiOnly;
                }
            }

        /// <summary>
        /// Returns the label for how the gamma search stops. The search modes use their own
        /// switches, separate from the result-mode methods above, with the same ToString fallback.
        /// </summary>
        public static string DisplayName(this BitmapComparerParameterGamma.GammaSearchModes Mode)
            {
            switch (Mode)
                {
                case BitmapComparerParameterGamma.GammaSearchModes.RadiusMaximum:
                    return "maximum radius";
                case BitmapComparerParameterGamma.GammaSearchModes.FirstPass:
                    return "first value passed";
                case BitmapComparerParameterGamma.GammaSearchModes.FirstPassIncrease:
                    return "first passed value increase";
                case BitmapComparerParameterGamma.GammaSearchModes.PassPercentage:
                    return "percentage of all value passed";                
                default:
                    return Mode.ToString ();
                }
            }

        /// <summary>
        /// Each description states the trade-off between computation time and accuracy.
        /// RadiusMaximum is the full search and the slowest. FirstPass is the fastest but biases
        /// gamma values. FirstPassIncrease and PassPercentage keep the passing rate while only
        /// approximating gamma.
        /// </summary>
        public static string Description(this BitmapComparerParameterGamma.GammaSearchModes Mode)
            {
            switch (Mode)
                {
                case BitmapComparerParameterGamma.GammaSearchModes.RadiusMaximum:
                    return "Searches across all values inside circle with maximum search radius.\n"
                        + "Full gamma search, longest computation time.";
                case BitmapComparerParameterGamma.GammaSearchModes.FirstPass:
                    return "Searches until first value has passed\n" 
                        + "preserves passing rate.\n" 
                        + "Overstates gamma values < 1 and understates gamma value >1.\n" 
                        + "Shortest calculation time.";
                case BitmapComparerParameterGamma.GammaSearchModes.FirstPassIncrease:
                    return "Searches until a passing value is greater than the best passed value so far.\n"
                        + "Preserves passing rate, gamma value approximated.";
                case BitmapComparerParameterGamma.GammaSearchModes.PassPercentage:
                    return "Searches until specified percentage of all values has passed.\n"
                        + "Preserves passing rate, gamma value slightly offset towards 1.";
                default:
                    return Mode.ToString ();
                }
            }

        /// <summary>
        /// Renders the search-mode icon as a Bitmap at the requested IconSize. The same Size is
        /// passed to every ToBitmap call in a branch, including the overlay's, so a composited
        /// image stays at the caller's size.
        /// </summary>
        public static Bitmap ToIconBitmap(this BitmapComparerParameterGamma.GammaSearchModes Mode, IconSize Size)
            {
            switch (Mode)
                {
                // RadiusMaximum, FirstPassIncrease and PassPercentage each return their base icon
                // with no overlay.
                case BitmapComparerParameterGamma.GammaSearchModes.RadiusMaximum:
                    return Resources.Icons.PreDef.GammaSearchRadiusMaximum.ToBitmap (Size);
                case BitmapComparerParameterGamma.GammaSearchModes.FirstPass:
                    // FirstPass gets a half-size overlay in the bottom-left corner on top of its
                    // base icon.
                    return Resources.Icons.PreDef.GammaSearchFirstPass.ToBitmap (Size).Overlay (Resources.Icons.PreDef.New1.ToBitmap (Size), 0.5f, ContentAlignment.BottomLeft);
                case BitmapComparerParameterGamma.GammaSearchModes.FirstPassIncrease:
                    return Resources.Icons.PreDef.GammaSearchFirstPassIncrease.ToBitmap (Size);
                case BitmapComparerParameterGamma.GammaSearchModes.PassPercentage:
                    return Resources.Icons.PreDef.GammaSearchPassPercentage.ToBitmap (Size);
                // Unlisted modes get the Empty icon at the requested size, so the method always
                // returns a Bitmap of that size.
                default:
                    return Resources.Icons.PreDef.Empty.ToBitmap (Size);
                }
            }
        }
    }
