/*
 * Maps the profiler's angle enum values to display data through two extension methods. ToIcon
 * returns a predefined icon and ToValue returns signed degrees, with a fallback for any value not
 * listed.
 */
using System.Drawing;

namespace BasicsWinCtrl
{
    static class BitmapManagedTool_Profiler_Extensions
    {
        /// <summary>
        /// Returns an icon for a profiler angle.
        /// </summary>
        public static Icon ToIcon(this BitmapManagedTool_Profiler.Angles Angle)
        {
            // Each of the eight listed angle members gets its own icon; any other value, such as
            // an unlisted member or an integer cast to the enum, leaves the switch.
            switch(Angle)
            {
                case BitmapManagedTool_Profiler.Angles.m045: return Resources.Icons.PreDef.Angle_045m;
                case BitmapManagedTool_Profiler.Angles.m090: return Resources.Icons.PreDef.Angle_090m;
                case BitmapManagedTool_Profiler.Angles.m135: return Resources.Icons.PreDef.Angle_135m;
                case BitmapManagedTool_Profiler.Angles.m180: return Resources.Icons.PreDef.Angle_180m;
                case BitmapManagedTool_Profiler.Angles.p045: return Resources.Icons.PreDef.Angle_045p;
                case BitmapManagedTool_Profiler.Angles.p090: return Resources.Icons.PreDef.Angle_090p;
                case BitmapManagedTool_Profiler.Angles.p135: return Resources.Icons.PreDef.Angle_135p;
                case BitmapManagedTool_Profiler.Angles.p180: return Resources.Icons.PreDef.Angle_180p;
            }
            // Unmatched values get the empty icon rather than null, so callers can show the result
            // without a null check.
            return Resources.Icons.PreDef.Empty;
        }

        /// <summary>
        /// Returns a value for a profiler angle.
        /// </summary>
        public static float ToValue(this BitmapManagedTool_Profiler.Angles Angle)
        {
            // An m prefix gives negative degrees and a p prefix positive, so m135 yields -135f and
            // p135 yields 135f.
            switch (Angle)
            {
                case BitmapManagedTool_Profiler.Angles.m045: return -45f;
                case BitmapManagedTool_Profiler.Angles.m090: return -90f;
                case BitmapManagedTool_Profiler.Angles.m135: return -135f;
                case BitmapManagedTool_Profiler.Angles.m180: return -180f;
                case BitmapManagedTool_Profiler.Angles.p045: return 45f;
                case BitmapManagedTool_Profiler.Angles.p090: return 90f;
                case BitmapManagedTool_Profiler.Angles.p135: return 135f;
                case BitmapManagedTool_Profiler.Angles.p180: return 180f;
            }
            // Unmatched values give NaN, which compares unequal even to itself, so callers must
            // test the result with float.IsNaN.
            return float.NaN;
        }
    }
}
