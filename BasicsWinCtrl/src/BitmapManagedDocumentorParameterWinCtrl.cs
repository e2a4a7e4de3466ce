using System.Windows.Forms;

namespace BasicsWinCtrl
{
  /// <summary>
  /// Parameter panel of a BitmapManagedDocumentor: its report settings in a property grid.
  /// </summary>
  public class BitmapManagedDocumentorParameterWinCtrl : BaseControl
  {
    private PropertyGrid pg_Parameter;

    public BitmapManagedDocumentorParameterWinCtrl(BitmapManagedDocumentor BitmapManagedDocumentor)
    {
      SuspendLayout();
      pg_Parameter = new PropertyGrid();
      pg_Parameter.Dock = DockStyle.Fill;
      pg_Parameter.ToolbarVisible = false;
      pg_Parameter.SelectedObject = BitmapManagedDocumentor;
      Controls.Add(pg_Parameter);
      ResumeLayout(false);
    }
  }
}
