/*
 * Carries the selected tool's type and whether it is checked.
 */
using System;

namespace BasicsWinCtrl
{

  public class BitmapManagedToolSelectedEventArgs:EventArgs
  {
    public Type ToolType;
    public bool Checked;
  }
}
