using System.Drawing;
using System.Windows.Forms;

namespace PointDoseCtrl.Workflow
{
  /// <summary>
  /// A GafPtChip of the calibration jig together with the dose it was exposed to.
  /// </summary>
  public class ScannedCalibrationChip : GafPtChip
  {
    /// <summary>
    /// The instance constructor using the QR code content, the parent client, the chip location on the scanned sheet and the pixel position of the chip.
    /// </summary>
    public ScannedCalibrationChip(Bitmap qrCode, Control client, string location, int x, int y) : base(qrCode, client, location, x, y)
    {
    }

    /// <summary>
    /// The dose the chip was exposed to, in cGy (typed in the chips grid).
    /// </summary>
    public double Exposure { get; set; }
  }
}
