using System.ComponentModel;
using System.Windows.Forms;
using BasicsWinCtrl;

namespace PointDoseCtrl.Controls
{
  /// <summary>
  /// Shows a scan at its pixel size (one screen pixel per scan pixel), so that the chip regions
  /// drawn on it by the region selectors sit at the chips' pixel positions.
  /// </summary>
  public class ScanImageControl : PictureBox
  {
    private BitmapManaged _image;

    /// <summary>
    /// The scan shown, or null for none.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public new BitmapManaged Image
    {
      get { return _image; }
      set
      {
        _image = value;
        base.Image = value?.Bitmap;
      }
    }
  }
}
