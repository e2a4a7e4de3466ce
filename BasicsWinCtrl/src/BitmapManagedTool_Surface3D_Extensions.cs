/*
 * Gives display names and icons for the Surface3D data source values, so menus can show each
 * choice. The two shared cases reuse the PixelStatistics text and icons, ToolFrame gets its own,
 * and other values fall back.
 */
using BasicsWinCtrl;
using System.Drawing;
using System.Windows.Forms;
using DisplayName = System.ComponentModel.DisplayNameAttribute;
using Basics;
using Description = System.ComponentModel.DescriptionAttribute;

namespace BasicsWinCtrl
{
  public static class BitmapManagedTool_Surface3D_Extensions
  {
    public static string DisplayName(this BitmapManagedTool_Surface3D.DataSource ds)
    {
      switch (ds)
      {
        case BitmapManagedTool_Surface3D.DataSource.SelectedFirstOrFullFrame: return BitmapManagedTool_PixelStatistics_Extensions.DisplayName(BitmapManagedTool_PixelStatistics.DataSource.SelectedFirstOrFullFrame);
        case BitmapManagedTool_Surface3D.DataSource.FullFrame: return BitmapManagedTool_PixelStatistics_Extensions.DisplayName(BitmapManagedTool_PixelStatistics.DataSource.FullFrame);
        case BitmapManagedTool_Surface3D.DataSource.ToolFrame: return "Tool frame";
        default:
          // Values without a case show their enum name.
          return ds.ToString();
      }
    }
    public static Icon ToIcon(this BitmapManagedTool_Surface3D.DataSource ds)
    {
      switch (ds)
      {
        case BitmapManagedTool_Surface3D.DataSource.SelectedFirstOrFullFrame: return BitmapManagedTool_PixelStatistics_Extensions.ToIcon(BitmapManagedTool_PixelStatistics.DataSource.SelectedFirstOrFullFrame);
        case BitmapManagedTool_Surface3D.DataSource.FullFrame: return BitmapManagedTool_PixelStatistics_Extensions.ToIcon(BitmapManagedTool_PixelStatistics.DataSource.FullFrame);
        case BitmapManagedTool_Surface3D.DataSource.ToolFrame: return Resources.Icons.PreDef.FrameShapeRectangleRed;
        default:
          // Values without a case get the empty icon.
          return Resources.Icons.PreDef.Empty;
      }
    }
  }
}
