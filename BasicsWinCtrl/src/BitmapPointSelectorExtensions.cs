/*
 * Maps bitmap kinds and point kinds to the registration point choices, display text, pointer
 * icons, colors and per-bitmap limits used by the point selector. Each method is a stateless
 * extension that switches on an enum value or indexes a table. The pointer style and color lookups
 * use tables brought in from BitmapPointSelector by the static using, and icons come from PreDef
 * in the statically imported icon resources. ToRegistrationPointTypeDefault falls back on
 * ToRegistrationPointTypes for bitmap kinds it does not name itself.
 */
using static Resources.Icons;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using static BasicsWinCtrl.BitmapPointSelector;

namespace BasicsWinCtrl
{
    public static class BitmapPointSelectorExtensions
    {
        /// <summary>
        /// Each call returns a new array, so callers may change it without affecting later results.
        /// The order matters, because ToRegistrationPointTypeDefault takes the first element in its
        /// fallback case.
        /// </summary>
        public static PointTypes[] ToRegistrationPointTypes(this BitmapTypes Type)
        {
            switch (Type)
            {
                // Plan is matched before the numeric test in the default branch, so it keeps its
                // own shorter list whatever its underlying value is.
                case BitmapTypes.Plan:
                    return new PointTypes[]
                    {
                PointTypes.IsoCenter,
                PointTypes.FiducialGeneral,
                PointTypes.FiducialOrientation,
                PointTypes.AxisOrigin
                    };
                default:
                    // The cast to uint turns negative values into huge numbers, so only underlying
                    // values 0 through 3 pass. For example, a value of -1 becomes 4294967295 and
                    // falls through to the full list below.
                    if ((uint)Type <= 3u)
                        return new PointTypes[]
                        {
                PointTypes.FiducialGeneral,
                PointTypes.FiducialHorizontal,
                PointTypes.FiducialVertical,
                PointTypes.FiducialOrientation,
                PointTypes.AxisOrigin,
                PointTypes.IsoCenter
                        };
                    break;
            }

            // Any other bitmap kind is offered every PointTypes member, including Unspecified.
            // Enum.GetValues returns an array of the enum type, so the as cast yields a typed
            // array rather than null.
            return Enum.GetValues(typeof(PointTypes)) as PointTypes[];
        }

        /// <summary>
        /// Each of the two named cases returns a type that the matching list in
        /// ToRegistrationPointTypes also contains, so the default is always one of the offered
        /// choices.
        /// </summary>
        public static PointTypes ToRegistrationPointTypeDefault(this BitmapTypes Type)
        {
            switch (Type)
            {
                case BitmapTypes.Plan:
                    return PointTypes.IsoCenter;
                default:
                    if ((uint)Type <= 3u)
                        return PointTypes.FiducialGeneral;
                    break;
            }

            // This is reached only for kinds outside Plan and 0 through 3, so it takes the first
            // entry of the full enum list, which Enum.GetValues sorts by unsigned magnitude of the
            // values. The -1 cast only arises if PointTypes had no members.
            var pointtypes = ToRegistrationPointTypes(Type);
            return (pointtypes.Length > 0) ? pointtypes[0] : (PointTypes)(-1);
        }

        /// <summary>
        /// Any style without a case falls back to its enum member name, so a newly added style
        /// still gets a label.
        /// </summary>
        public static string DisplayName(this PointerStyles Style)
        {
            switch (Style)
            {
                case PointerStyles.None:
                    return "None";
                case PointerStyles.Cross:
                    return "Cross";
                case PointerStyles.CrossCircle:
                    return "Arc with cross";
                case PointerStyles.DoubleCircle:
                    return "Double arc";
                case PointerStyles.SquareCross:
                    return "Square cross";
                case PointerStyles.MarkerCross:
                    return "Marker cross";
                case PointerStyles.MarkerOnly:
                    return "Marker only";
                case PointerStyles.MarkerVertical:
                    return "Marker vertical";
                case PointerStyles.MarkerHorizontal:
                    return "Marker horizontal";
                case PointerStyles.MarkerS:
                    return "Marker pointing South";
                case PointerStyles.MarkerW:
                    return "Marker pointing West";
                case PointerStyles.MarkerN:
                    return "Marker pointing North";
                case PointerStyles.MarkerE:
                    return "Marker pointing East";
                case PointerStyles.CircleVertical:
                    return "Circle vertically marked";
                case PointerStyles.CircleHorizontal:
                    return "Circle horizontally marked";
                case PointerStyles.CircleDiagonalNE:
                    return "Circle marked diagonally NE";
                case PointerStyles.CircleDiagonalNW:
                    return "Circle marked diagonally NW";
                default:
                    return Style.ToString();
            }
        }

        /// <summary>
        /// None and any style without a case here map to PreDef.Empty.
        /// </summary>
        public static Icon ToIcon(this PointerStyles Style)
        {
            switch (Style)
            {
                case PointerStyles.Cross:
                    return PreDef.PointerStyleCross;
                case PointerStyles.CrossCircle:
                    return PreDef.PointerStyleCrossCircle;
                case PointerStyles.DoubleCircle:
                    return PreDef.PointerStyleDoubleCircle;
                case PointerStyles.SquareCross:
                    return PreDef.PointerStyleSquareCross;
                case PointerStyles.MarkerCross:
                    return PreDef.PointerStyleMarkerCross;
                case PointerStyles.MarkerOnly:
                    return PreDef.PointerStyleMarkerOnly;
                case PointerStyles.MarkerHorizontal:
                    return PreDef.PointerStyleMarkerHorizontal;
                case PointerStyles.MarkerVertical:
                    return PreDef.PointerStyleMarkerVertical;
                case PointerStyles.MarkerE:
                    return PreDef.PointerStyleMarkerE;
                case PointerStyles.MarkerS:
                    return PreDef.PointerStyleMarkerS;
                case PointerStyles.MarkerW:
                    return PreDef.PointerStyleMarkerW;
                case PointerStyles.MarkerN:
                    return PreDef.PointerStyleMarkerN;
                case PointerStyles.CircleHorizontal:
                    return PreDef.PointerStyleCircleHorizontal;
                case PointerStyles.CircleVertical:
                    return PreDef.PointerStyleCircleVertical;
                case PointerStyles.CircleDiagonalNE:
                    return PreDef.PointerStyleCircleDiagonalNE;
                case PointerStyles.CircleDiagonalNW:
                    return PreDef.PointerStyleCircleDiagonalNW;
                default:
                    return PreDef.Empty;
            }
        }
        /// <summary>
        /// These three lookups apply no fallback of their own, so each table must hold an entry for
        /// every point type that is passed in.
        /// </summary>
        public static PointerStyles ToPointerStyle(this PointTypes Type) => PointerStyleFromPointType[Type];
        public static Color ToPointerColor(this PointTypes Type) => PointerColorFromPointType[Type];
        public static Color ToRegionColor(this PointTypes Type) => RegionColorFromPointType[Type];
        /// <summary>
        /// Only Unspecified reports a non-fixed appearance. Every other value, including any member
        /// added later, returns true.
        /// </summary>
        public static bool HasFixedAppearance(this PointTypes Type) => Type switch { PointTypes.Unspecified => false, _ => true };
        /// <summary>
        /// The labels are lower-case for use inside sentences. Values without a case fall back to
        /// the member name.
        /// </summary>
        public static string DisplayName(this PointTypes Type)
        {
            switch (Type)
            {
                case PointTypes.Unspecified:
                    return "unspecified";
                case PointTypes.AxisOrigin:
                    return "axis origin";
                case PointTypes.FiducialGeneral:
                    return "general fiducial point";
                case PointTypes.FiducialHorizontal:
                    return "horizontal fiducial point";
                case PointTypes.FiducialVertical:
                    return "vertical fiducial point";
                case PointTypes.FiducialOrientation:
                    return "fiducial marker point";
                case PointTypes.FiducialTemplate:
                    return "fiducial template region";
                case PointTypes.IsoCenter:
                    return "isocenter point";
                case PointTypes.IsoCrossX:
                    return "icocross x direction";
                case PointTypes.IsoCrossY:
                    return "icocross y direction";
                case PointTypes.IsoCrossZ:
                    return "icocross z direction";

                default:
                    return Type.ToString();
            }
        }
        /// <summary>
        /// Unlike DisplayName, values without a case yield an empty string rather than the member
        /// name.
        /// </summary>
        public static string Description(this PointTypes Type)
        {
            switch (Type)
            {
                case PointTypes.Unspecified:
                    return "Unspecified feducial point.";
                case PointTypes.AxisOrigin:
                    return "Axis origin of a coordinate system.";
                case PointTypes.FiducialGeneral:
                    return "General fiducial point to registrate two images.";
                case PointTypes.FiducialHorizontal:
                    return "Fiducial point for horizontal registration of two images, e.g. horizontal adjustment to isocross.";
                case PointTypes.FiducialVertical:
                    return "Fiducial point for vertical registration of two images, e.g. vertical adjustment to isocross.";
                case PointTypes.FiducialOrientation:
                    return "Fiducial point to mark orientation pattern of a group of fiducials.";
                case PointTypes.FiducialTemplate:
                    return "Template region used to detect a single fiducial point.";
                case PointTypes.IsoCenter:
                    return "Origin point of isocross coordinate system";
                case PointTypes.IsoCrossX:
                    return "Connection line between this point and the isocenter describes the x direction of the isocross.";
                case PointTypes.IsoCrossY:
                    return "Connection line between this point and the isocenter describes the y direction of the isocross.";
                case PointTypes.IsoCrossZ:
                    return "Connection line between this point and the isocenter describes the z direction of the isocross.";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// IsoCenter and AxisOrigin are limited to one per bitmap. int.MaxValue means no limit for
        /// all other types, so a count compared against it never reaches the cap in practice.
        /// </summary>
        public static int MaxNumberPerBitmap(this PointTypes Type)
        {
            switch (Type)
            {
                case PointTypes.IsoCenter:
                case PointTypes.AxisOrigin:
                    return 1;

                default:
                    return int.MaxValue;
            }    
        }
        public static PointTypes RotateFlip(this PointTypes Type, RotateFlipType RotateFlipType)
        {
            // When IsSizeFlipping reports false, every type is returned unchanged. Otherwise the
            // horizontal and vertical roles trade places, so a FiducialHorizontal point becomes
            // FiducialVertical and the reverse.
            if (RotateFlipType.IsSizeFlipping() == false) return Type;
            switch (Type)
            {
                case PointTypes.FiducialHorizontal:
                    return PointTypes.FiducialVertical;
                case PointTypes.FiducialVertical:
                    return PointTypes.FiducialHorizontal;
                // Likewise the in-plane IsoCross directions X (horizontal) and Y (vertical) trade
                // roles, while Z, normal to the image plane, stays.
                case PointTypes.IsoCrossX:
                    return PointTypes.IsoCrossY;
                case PointTypes.IsoCrossY:
                    return PointTypes.IsoCrossX;
                case PointTypes.IsoCrossZ:
                    return PointTypes.IsoCrossZ;
                // Types without an axis role, such as IsoCenter, AxisOrigin or FiducialGeneral,
                // keep their type under any rotate or flip.
                default: return Type;
            }
        }
        
    }
}
