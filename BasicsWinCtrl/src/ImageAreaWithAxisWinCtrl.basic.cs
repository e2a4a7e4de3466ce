namespace BasicsWinCtrl {
  using System.ComponentModel;
  using System.Diagnostics.CodeAnalysis;
  using System.Drawing.Drawing2D;
  using System.Windows.Forms;
  using Basics;

  [
    LicenseProvider(typeof(BaseLicenseProvider))
  ]
  public partial class ImageAreaWithAxisWinCtrl: BaseControl, IAxisUnitMode, IRecurSerializable, ICoordinateTransition, IImageHitTest, IGraphicsContentControl {
  }  // ImageAreaWithAxisWinCtrl
}  // namespace BasicsWinCtrl
