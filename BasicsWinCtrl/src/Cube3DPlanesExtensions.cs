/*
 * Maps each Cube3DPlanes value to a display label and an icon, with a switch on the plane in both
 * methods. The XY, XZ and YZ cases get fixed text and predefined icons, and any other value falls
 * through to a default.
 */
using System.Drawing;

namespace BasicsWinCtrl {
    /// <summary>
    /// Extends Cube3DPlanes by display name and icon
    /// </summary>
    public static class Cube3DPlanesExtensions
    {
        /// <summary>
        /// Display name for Cube3DPlanes, e.g. "X-Y plane"
        /// </summary>
        public static string DisplayName(this Cube3DPlanes Plane)
        {
            switch (Plane)
            {
                case Cube3DPlanes.XY:
                    return "X-Y plane";
                case Cube3DPlanes.XZ:
                    return "X-Z plane";
                case Cube3DPlanes.YZ:
                    return "Y-Z plane";
                // Any other value, including an undefined numeric one, shows its enum name or
                // number through ToString.
                default:
                    return Plane.ToString();
            }
        }
        /// <summary>
        /// Icon for Cube3DPlanes
        /// </summary>
        public static Icon ToIcon(this Cube3DPlanes Plane)
        {
            switch (Plane)
            {
                // XY pairs with the coronal icon, XZ with the axial icon and YZ with the sagittal
                // icon.
                case Cube3DPlanes.XY:
                    return Resources.Icons.PreDef.Coordinates3DCoronal;
                case Cube3DPlanes.XZ:
                    return Resources.Icons.PreDef.Coordinates3DAxial;
                case Cube3DPlanes.YZ:
                    return Resources.Icons.PreDef.Coordinates3DSagittal;
                // Planes outside the three cases get the predefined Empty icon instead of one of
                // the coordinate icons.
                default:
                    return Resources.Icons.PreDef.Empty;
            }
        }
    }
}
