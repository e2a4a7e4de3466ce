/*
 * Three contour level palette modes, with explicit values 0 to 2.
 */
using System.Windows.Forms;
using BasicsWinCtrl;

namespace NumericsWinCtrl
{
    public enum ContourLevelPaletteModes 
    {
         Fixed = 0,
         AutoAssign = 1,
         ImageAssigned = 2,
    }
}
