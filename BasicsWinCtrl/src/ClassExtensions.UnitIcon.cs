using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    public static partial class ClassExtensions
    {
        /// <summary>
        /// Icon that stands for the unit in menus and labels (the comparer and iso-map views overlay it
        /// on their own icons): the radiation units have their own icons (Gy, Sv, Bq, R), the colour
        /// channel unit the RGB dots, every other unit (and null) the empty icon. Units are matched by
        /// their Guid.
        /// </summary>
        public static Icon DisplayIcon(this IUnitId UnitId)
        {
            if (UnitId == null) return Resources.Icons.PreDef.Empty;
            System.Guid g = UnitId.Guid;
            if (Basics.UnitId.RadiationAbsorbedDose != null && g == Basics.UnitId.RadiationAbsorbedDose.Guid) return Resources.Icons.PreDef.UnitsGy;
            if (Basics.UnitId.RadiationDoseEquivalent != null && g == Basics.UnitId.RadiationDoseEquivalent.Guid) return Resources.Icons.PreDef.UnitsSv;
            if (Basics.UnitId.RadiationActivity != null && g == Basics.UnitId.RadiationActivity.Guid) return Resources.Icons.PreDef.UnitsBq;
            if (Basics.UnitId.RadiationExposure != null && g == Basics.UnitId.RadiationExposure.Guid) return Resources.Icons.PreDef.UnitsR;
            if (Basics.UnitId.ColorChannel != null && g == Basics.UnitId.ColorChannel.Guid) return Resources.Icons.PreDef.ColorDotRGB;
            return Resources.Icons.PreDef.Empty;
        }
    }
}
