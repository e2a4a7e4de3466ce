/*
 * Maps each member of BitmapPathSelectorPropertyWinCtrl.Angles to two forms: a predefined icon
 * resource and a signed rotation in degrees. Both methods switch over the same eight members, so a
 * new member needs a case in each. Without one, it silently falls to the default rather than
 * throwing.
 */
using System.Drawing;

namespace BasicsWinCtrl
{
    internal static class BitmapPathSelectorPropertyWinCtrlExtensions
    {
        /// <summary>
        /// Picks the icon resource whose name carries the member's number and sign suffix, so m090
        /// returns Angle_090m.
        /// </summary>
        public static Icon ToIcon(this BitmapPathSelectorPropertyWinCtrl.Angles Angle)
        {
            switch (Angle)
            {
                case BitmapPathSelectorPropertyWinCtrl.Angles.m045:
                    return Resources.Icons.PreDef.Angle_045m;

                case BitmapPathSelectorPropertyWinCtrl.Angles.m090:
                    return Resources.Icons.PreDef.Angle_090m;

                case BitmapPathSelectorPropertyWinCtrl.Angles.m135:
                    return Resources.Icons.PreDef.Angle_135m;

                case BitmapPathSelectorPropertyWinCtrl.Angles.m180:
                    return Resources.Icons.PreDef.Angle_180m;

                case BitmapPathSelectorPropertyWinCtrl.Angles.p045:
                    return Resources.Icons.PreDef.Angle_045p;

                case BitmapPathSelectorPropertyWinCtrl.Angles.p090:
                    return Resources.Icons.PreDef.Angle_090p;

                case BitmapPathSelectorPropertyWinCtrl.Angles.p135:
                    return Resources.Icons.PreDef.Angle_135p;

                case BitmapPathSelectorPropertyWinCtrl.Angles.p180:
                    return Resources.Icons.PreDef.Angle_180p;

                // Any value outside the eight listed members, including an integer cast to the
                // enum, gets the Empty icon.
                default:
                    return Resources.Icons.PreDef.Empty;
            }
        }

        /// <summary>
        /// Members with the m prefix become negative degrees and p members become positive, so p135
        /// gives 135 and m135 gives -135.
        /// </summary>
        public static float ToValue(this BitmapPathSelectorPropertyWinCtrl.Angles Angle)
        {
            switch (Angle)
            {
                case BitmapPathSelectorPropertyWinCtrl.Angles.m045:
                    return -45;

                case BitmapPathSelectorPropertyWinCtrl.Angles.m090:
                    return -90;

                case BitmapPathSelectorPropertyWinCtrl.Angles.m135:
                    return -135;

                case BitmapPathSelectorPropertyWinCtrl.Angles.m180:
                    return -180;

                case BitmapPathSelectorPropertyWinCtrl.Angles.p045:
                    return 45;

                case BitmapPathSelectorPropertyWinCtrl.Angles.p090:
                    return 90;

                case BitmapPathSelectorPropertyWinCtrl.Angles.p135:
                    return 135;

                case BitmapPathSelectorPropertyWinCtrl.Angles.p180:
                    return 180;

                // NaN marks a value with no angle. Every comparison against NaN is false, so
                // callers must test the result with float.IsNaN.
                default:
                    return float.NaN;
            }
        }
    }
}
