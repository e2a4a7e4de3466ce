/*
 * Maps each ColorCalibratorTypeLockSections value to a user-facing label and an icon. Values not
 * listed fall back to the enum's name or an empty icon.
 */
using Basics;
using Numerics;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
   /// <summary>Extensions for <see cref="ScannerColorCalibrationDataWinCtrl"/>.</summary>
   public static class ScannerColorCalibrationDataWinCtrlExtensions
   {
      /// <summary>
      /// Each label names which end points, black at 0 or white at 1, are held fixed.
      /// </summary>
      public static string DisplayName(this ScannerColorCalibrationDataWinCtrl.ColorCalibratorTypeLockSections LockSection)
      {
         switch (LockSection)
         {
            case ScannerColorCalibrationDataWinCtrl.ColorCalibratorTypeLockSections.Lock01: return "Lock black and white";
            case ScannerColorCalibrationDataWinCtrl.ColorCalibratorTypeLockSections.Lock0: return "Lock black";
            case ScannerColorCalibrationDataWinCtrl.ColorCalibratorTypeLockSections.Lock1: return "Lock white";
            case ScannerColorCalibrationDataWinCtrl.ColorCalibratorTypeLockSections.LockNone: return "Without locked points";

            // Unlisted values show their enum name instead of failing.
            default: return LockSection.ToString();
         }
      }

      public static Icon ToIcon(this ScannerColorCalibrationDataWinCtrl.ColorCalibratorTypeLockSections LockSection)
      {
         switch (LockSection)
         {
            // Lock01 uses the "Marked" variant of its icon, unlike the other three.
            case ScannerColorCalibrationDataWinCtrl.ColorCalibratorTypeLockSections.Lock01: return Resources.Icons.PreDef.CalibratorLock01Marked;
            case ScannerColorCalibrationDataWinCtrl.ColorCalibratorTypeLockSections.Lock0: return Resources.Icons.PreDef.CalibratorLock0;
            case ScannerColorCalibrationDataWinCtrl.ColorCalibratorTypeLockSections.Lock1: return Resources.Icons.PreDef.CalibratorLock1;
            case ScannerColorCalibrationDataWinCtrl.ColorCalibratorTypeLockSections.LockNone: return Resources.Icons.PreDef.CalibratorLockNone;

            // Unlisted values get an empty icon rather than null.
            default: return Resources.Icons.PreDef.Empty;
         }
      }
   }

   //-------------------------------------------
}
