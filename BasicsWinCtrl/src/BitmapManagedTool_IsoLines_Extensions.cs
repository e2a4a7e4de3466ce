/*
 * Gives each IsoLines data-source value a display name and an icon for menus. The two values
 * shared with the pixel statistics data sources reuse that type's name and icon, so both tools
 * label them alike. Only ToolFrame has its own text and icon here.
 */
using System.Drawing;
using System.Windows.Forms;

using Basics;

namespace BasicsWinCtrl
{
    public static class BitmapManagedTool_IsoLines_Extensions
    {
        public static string DisplayName(this BitmapManagedTool_IsoLines.DataSource ds)
        {
            switch (ds)
            {
                case BitmapManagedTool_IsoLines.DataSource.SelectedFirstOrFullFrame:
                    return BitmapManagedTool_PixelStatistics.DataSource.SelectedFirstOrFullFrame.DisplayName();

                case BitmapManagedTool_IsoLines.DataSource.FullFrame:
                    return BitmapManagedTool_PixelStatistics.DataSource.FullFrame.DisplayName();

                case BitmapManagedTool_IsoLines.DataSource.ToolFrame:
                    return "Tool frame";

                // Unlisted values fall back to the enum member name.
                default:
                    return ds.ToString();
            }
        }
        public static Icon ToIcon(this BitmapManagedTool_IsoLines.DataSource ds)
        {
            switch (ds)
            {
                case BitmapManagedTool_IsoLines.DataSource.SelectedFirstOrFullFrame:
                    return BitmapManagedTool_PixelStatistics.DataSource.SelectedFirstOrFullFrame.ToIcon();

                case BitmapManagedTool_IsoLines.DataSource.FullFrame:
                    return BitmapManagedTool_PixelStatistics.DataSource.FullFrame.ToIcon();

                case BitmapManagedTool_IsoLines.DataSource.ToolFrame:
                    return Resources.Icons.PreDef.FrameShapeRectangleRed;

                // Any unlisted value gets the empty icon rather than a reused one.
                default:
                    return Resources.Icons.PreDef.Empty;
            }
        }
    }
}
