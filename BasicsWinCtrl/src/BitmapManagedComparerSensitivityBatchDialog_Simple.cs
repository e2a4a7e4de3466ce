/*
 * Dialog that hosts a sensitivity batch editor control inside the InputDialog frame. The control
 * is created with no data blocks and with auto-sizing on, and the dialog is one third of the
 * primary screen wide.
 */
using System.Drawing;
using System.Windows.Forms;
using Basics;
using Resources;
using Font = System.Drawing.Font;

namespace BasicsWinCtrl
{
/// <summary>A dialog class for SensitivityBatch vector editing.</summary>
public class BitmapManagedComparerSensitivityBatchDialog_Simple:InputDialog
   {
   BitmapManagedComparerSensitivityBatchWinCtrl_Simple BitmapManagedComparerSensitivityBatchWinCtrl_Simple_;

   /// <summary>-undocumented-</summary>
   public BitmapManagedComparerSensitivityBatchDialog_Simple ():base (new BitmapManagedComparerSensitivityBatchWinCtrl_Simple (null) {SizeAutoAdapt = true})
      {
      // The base class wraps the control, so it is read back from InputWinCtrl.ClientControl and
      // kept typed for the public property below.
      BitmapManagedComparerSensitivityBatchWinCtrl_Simple_ = InputWinCtrl.ClientControl as BitmapManagedComparerSensitivityBatchWinCtrl_Simple;

      Text = "Sensitivity Batch Editor";
      Width = Screen.PrimaryScreen.Bounds.Width / 3;
      }

/// <summary>-undocumented-</summary>
   public BitmapManagedComparerSensitivityBatchWinCtrl_Simple BitmapManagedComparerSensitivityBatchWinCtrl_Simple
      {
      get
         {
         return BitmapManagedComparerSensitivityBatchWinCtrl_Simple_;
         }
      }
   }
}
