/*
 * Maps AnatomicalPlanes values to display names, short names, icons, explanatory text and in-plane
 * basis vectors. UserDef, Axial, Coronal and Sagittal get explicit cases in each method. Any other
 * value falls back to its enum name, an empty icon, or a null basis. The two-argument Basis lets a
 * caller supply the vectors used for UserDef.
 */
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Anatomical planes: https://en.wikipedia.org/wiki/Anatomical_plane
    /// </summary>
    public static class AnatomicalPlanesExtensions
    {
        public static string DisplayName(this AnatomicalPlanes Plane)
        {
            switch (Plane)
            {
                case AnatomicalPlanes.UserDef: return "User defined";
                case AnatomicalPlanes.Axial: return "Axial plane (X-Y)";
                case AnatomicalPlanes.Coronal: return "Coronal plane (X-Z)";
                case AnatomicalPlanes.Sagittal: return "Sagittal plane (Y-Z)";
                // Negative values give an empty string; any other unlisted value gives its enum
                // name, or its number when no name matches.
                default: return (int)Plane < 0 ? "" : Plane.ToString();
            }
        }

        public static string ShortName(this AnatomicalPlanes Plane)
        {
            switch (Plane)
            {
                case AnatomicalPlanes.UserDef: return "user defined";
                case AnatomicalPlanes.Axial: return "axial";
                case AnatomicalPlanes.Coronal: return "coronal";
                case AnatomicalPlanes.Sagittal: return "sagittal";
                default: return Plane.ToString();
            }
        }

        public static Icon ToIcon(this AnatomicalPlanes Plane)
        {
            switch (Plane)
            {
                case AnatomicalPlanes.UserDef: return Resources.Icons.PreDef.User1;
                case AnatomicalPlanes.Coronal: return Resources.Icons.PreDef.Coordinates3DCoronal;
                case AnatomicalPlanes.Axial: return Resources.Icons.PreDef.Coordinates3DAxial; 
                case AnatomicalPlanes.Sagittal: return Resources.Icons.PreDef.Coordinates3DSagittal; 
                // Unlisted values get the empty predefined icon rather than null, so callers can
                // always assign the result.
                default: return Resources.Icons.PreDef.Empty;
            }
        }

        /// <summary>
        /// Text that describes properties of a given anatomical plane/view.
        /// </summary>
        public static string Description(this AnatomicalPlanes Plane)
        {
            switch (Plane)
            {
                case AnatomicalPlanes.UserDef: 
                    return "User defined plane.";
                case AnatomicalPlanes.Axial:
                    return "Axial plane is the transverse plane that divides the body into superior and inferior parts. \nAlso called the horizontal plane, or transaxial plane. \nNormal direction is the Z axis.";
                case AnatomicalPlanes.Coronal:
                    return "Coronal plane is the vertical plane that divides the body into anterior and posterior portions. \nAlso called frontal plane.\nNormal direction is the Y axis.";
                case AnatomicalPlanes.Sagittal:
                    return "Sagittal plane is the longitudinal plane that divides the body into right and left sections. \nWhen centered also called midsagittal plane. \nNormal direction is the X axis";
                default: return Plane.ToString();
            }
        }

        /// <summary>
        /// Returns a basis for the anatomical plane.
        /// </summary>
        public static PointDbl3D[] Basis(this AnatomicalPlanes Plane)
        {
            // Each basis is two unit vectors spanning the plane; the omitted axis is the normal
            // given in Description. Example: Coronal spans X and Z, so its normal is Y. UserDef
            // and unlisted values return null, since they have no fixed orientation.
            switch (Plane)
            {
                case AnatomicalPlanes.Axial:
                    return new PointDbl3D[] { new PointDbl3D(1, 0, 0), new PointDbl3D(0, 1, 0) };
                case AnatomicalPlanes.Coronal:
                    return new PointDbl3D[] { new PointDbl3D(1, 0, 0), new PointDbl3D(0, 0, 1) };
                case AnatomicalPlanes.Sagittal:
                    return new PointDbl3D[] { new PointDbl3D(0, 1, 0), new PointDbl3D(0, 0, 1) };
                default: return null;
            }
        }

        /// <summary>
        /// If Plane = AnatomicalPlanes.UserDef, returns UserDefBasis, otherwise standard basis
        /// </summary>
        public static PointDbl3D[] Basis(this AnatomicalPlanes Plane, PointDbl3D[] UserDefBasis)
        {
            switch (Plane)
            {
                // Returns the caller's array itself, which may be null, without checking its
                // length or orientation.
                case AnatomicalPlanes.UserDef:
                    return UserDefBasis;
                default:
                    // Other planes ignore UserDefBasis; each call builds a fresh array.
                    return Plane.Basis();
            }
        }
    }
}
