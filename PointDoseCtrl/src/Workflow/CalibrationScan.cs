using System;
using BasicsWinCtrl;
using PointDoseCtrl.Model;

namespace PointDoseCtrl.Workflow
{
  /// <summary>
  /// One timed scan of a film calibration: the chips measured in it and the low- and high-dose
  /// calibrations fitted to them.
  /// </summary>
  public class CalibrationScan
  {
    /// <summary>
    /// Time between the exposure of the chips and this scan.
    /// </summary>
    public TimeSpan TimeSinceExposure { get; set; }

    /// <summary>
    /// The low-dose calibration (chips up to 80 cGy) stored for this scan.
    /// </summary>
    public Calibration CalibrationEquationLow { get; set; }

    /// <summary>
    /// The high-dose calibration (chips from 80 cGy on) stored for this scan.
    /// </summary>
    public Calibration CalibrationEquationHigh { get; set; }

    /// <summary>
    /// The measured points of the low-dose chips: mean colour of the chip (xVal) against its dose in cGy (yRef).
    /// </summary>
    public ColorCalibrationPoint[] CalibrationTableLow { get; set; }

    /// <summary>
    /// The measured points of the high-dose chips: mean colour of the chip (xVal) against its dose in cGy (yRef).
    /// </summary>
    public ColorCalibrationPoint[] CalibrationTableHigh { get; set; }
  }
}
