/*
 * Extension methods map each editor axis offset mode to a short label, a one-sentence description
 * and a predefined icon. Each switch selects on the mode value alone, so the same mode yields
 * matching text and icon without shared state or call order. Unmatched modes get a fallback
 * instead of an exception.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
  public static class BitmapManagedEditorWinCtrlExtensions
  {
    public static string DislayName(this BitmapManagedEditorWinCtrl.AxisOffsetModes Mode)
    {
      switch (Mode) {
        case BitmapManagedEditorWinCtrl.AxisOffsetModes.ImageTopLeft:
          return "image top left origin";
        case BitmapManagedEditorWinCtrl.AxisOffsetModes.IsoCenter:
          return "isocenter coordinates";
        case BitmapManagedEditorWinCtrl.AxisOffsetModes.AxisOrigin:
          return "image defined axis origin";
        case BitmapManagedEditorWinCtrl.AxisOffsetModes.SourceCoordinateRegion:
          return "source (scanner) coordinates";
      }
      // Any value without a case, such as a mode added later or an integer cast to the enum,
      // returns ToString, which is the member name or the bare number.
      return Mode.ToString();
    }
    /// <summary>
    /// Uses the same four cases and fallback as DislayName, giving a full sentence instead of a
    /// short label.
    /// </summary>
    public static string Description(this BitmapManagedEditorWinCtrl.AxisOffsetModes Mode)
    {
      switch (Mode) {
        case BitmapManagedEditorWinCtrl.AxisOffsetModes.ImageTopLeft:
          return "Image coordinate system is used with origin in the top left corner of the image.";
        case BitmapManagedEditorWinCtrl.AxisOffsetModes.IsoCenter:
          return "Image defines an isocenter that is used as origin of the coordinate system.";
        case BitmapManagedEditorWinCtrl.AxisOffsetModes.AxisOrigin:
          return "Image includes an user defined axis origin.";
        case BitmapManagedEditorWinCtrl.AxisOffsetModes.SourceCoordinateRegion:
          return "Coordinates of the image sources (scanner) are used.";
      }
      return Mode.ToString();
    }
    public static Icon ToIcon(this BitmapManagedEditorWinCtrl.AxisOffsetModes Mode)
    {
      switch (Mode) {
        case BitmapManagedEditorWinCtrl.AxisOffsetModes.SourceCoordinateRegion:
          return Resources.Icons.PreDef.CoordinateScanner;
        case BitmapManagedEditorWinCtrl.AxisOffsetModes.ImageTopLeft:
          return Resources.Icons.PreDef.CoordinateFilm;
        case BitmapManagedEditorWinCtrl.AxisOffsetModes.IsoCenter:
          return Resources.Icons.PreDef.CoordinatePlan;
        case BitmapManagedEditorWinCtrl.AxisOffsetModes.AxisOrigin:
          return Resources.Icons.PreDef.CoordinateFiducial;
      }
      // Unmatched modes get the Empty icon rather than the enum name that the text methods fall
      // back to.
      return Resources.Icons.PreDef.Empty;
    }

    }
}
