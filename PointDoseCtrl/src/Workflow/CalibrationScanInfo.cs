using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BasicsWinCtrl;
using FilmQaWinCtrl;
using PointDoseCtrl.Model;

namespace PointDoseCtrl.Workflow
{
  /// <summary>
  /// The state of one film calibration: the chips found on the preview scan, the preview itself,
  /// the calibration sequence of the lot and the timed scans with their calibrations.
  /// </summary>
  public class CalibrationScanInfo
  {
    /// <summary>
    /// Dose in cGy that splits the low-dose from the high-dose calibration; a chip at exactly this
    /// dose goes into both (Calibration.DoseRange: "Low (&lt;= 80 cGy)", "High (&gt;= 80 cGy)").
    /// </summary>
    public const double HighDoseThreshold = 80;

    /// <summary>
    /// The chips found and validated on the preview scan; the chips grid is bound to this list.
    /// </summary>
    public BindingList<ScannedCalibrationChip> Chips { get; } = new BindingList<ScannedCalibrationChip>();

    /// <summary>
    /// The chips that take part in the calibration: shown, with a serial, and with a dose typed
    /// that is a number of at least 0 cGy.
    /// </summary>
    public IEnumerable<ScannedCalibrationChip> ValidChips
    {
      get { return Chips.Where(chip => !chip.Hide && chip.Serial.HasValue && !double.IsNaN(chip.Exposure) && 0 <= chip.Exposure); }
    }

    /// <summary>
    /// The timed scans, in the order they were taken.
    /// </summary>
    public List<CalibrationScan> Scans { get; } = new List<CalibrationScan>();

    /// <summary>
    /// The preview scan the chips were found on.
    /// </summary>
    public BitmapManaged Preview { get; set; }

    /// <summary>
    /// The sequence number of this calibration within its lot, stored with every calibration.
    /// </summary>
    public long CalibrationSequence { get; set; }

    /// <summary>
    /// Forgets chips, scans and preview; the chips' regions leave the image they were shown on.
    /// </summary>
    public void Clear()
    {
      foreach (var chip in Chips) chip.ClientControl = null;
      Chips.Clear();
      Scans.Clear();
      Preview = null;
      CalibrationSequence = 0;
    }

    /// <summary>
    /// Measures every valid chip in the scan, fits the low- and high-dose calibration functions to
    /// the measured colours against the typed doses, adds both as calibrations of the chips' lot to
    /// the context (their curves saved as files in the lot's folder) and keeps the scan.
    /// </summary>
    public void AddScan(GafPtContext context, BitmapManaged bitmap, TimeSpan timeSinceExposure, string name)
    {
      var chips = ValidChips.ToArray();
      if (0 == chips.Length) return;

      var points = chips.Select(chip => (chip.Exposure, Point: new ColorCalibrationPoint
      {
        xVal = MeanColor(chip.Statistics(bitmap)),
        yRef = ColorF.FromArgb((float) chip.Exposure, (float) chip.Exposure, (float) chip.Exposure)
      })).ToArray();

      var lot = context.Lots.Find(chips[0].GafPt.LotId);
      var scan = new CalibrationScan
      {
        TimeSinceExposure = timeSinceExposure,
        CalibrationTableLow = points.Where(p => HighDoseThreshold >= p.Exposure).Select(p => p.Point).ToArray(),
        CalibrationTableHigh = points.Where(p => HighDoseThreshold <= p.Exposure).Select(p => p.Point).ToArray()
      };
      scan.CalibrationEquationLow = AddCalibration(context, lot, name, timeSinceExposure, false, scan.CalibrationTableLow);
      scan.CalibrationEquationHigh = AddCalibration(context, lot, name, timeSinceExposure, true, scan.CalibrationTableHigh);
      Scans.Add(scan);
    }

    Calibration AddCalibration(GafPtContext context, Lot lot, string name, TimeSpan timeSinceExposure, bool highDose, ColorCalibrationPoint[] table)
    {
      var calibration = new Calibration
      {
        Lot = lot,
        LotId = lot.Id,
        Name = name,
        Active = true,
        SinceExposure = timeSinceExposure,
        HighDose = highDose,
        Sequence = CalibrationSequence,
        Created = DateTime.Now,
        CalibrationFunction = new CalibrationFunction(table)
      };
      context.Calibrations.Add(calibration);
      calibration.SaveCalibration();
      return calibration;
    }

    /// <summary>
    /// The mean red, green and blue of a chip region, as fractions 0..1 of the channel maximum
    /// (the values of IBitmap64.Statistics).
    /// </summary>
    internal static ColorF MeanColor(Basics.ArrayOfAnyType<ColorChannel, Numerics.ArrayStatistics> statistics)
    {
      return ColorF.FromArgb((float) statistics[ColorChannel.R].Ave, (float) statistics[ColorChannel.G].Ave, (float) statistics[ColorChannel.B].Ave);
    }
  }
}
