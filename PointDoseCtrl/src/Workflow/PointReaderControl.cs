using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BasicsWinCtrl;
using PointDoseCtrl.Controls;
using PointDoseCtrl.Model;

namespace PointDoseCtrl.Workflow
{
  /// <summary>
  /// The "Pnt-Dos Reader" page: scans the exposed chips of a patient on the jig, decodes each chip's
  /// QR code and gives its dose through the active calibration of the chip's lot that was taken
  /// nearest to the chips' time since exposure.
  /// </summary>
  public class PointReaderControl : UserControl
  {
    public PointReaderControl()
    {
      InitializeComponent();
    }

    GafPtContext _gafPointContext;
    GafPtContext GafPointContext
    {
      // Created on first use. Assigning null makes the next access build a fresh context.
      get { return _gafPointContext ?? (_gafPointContext = new GafPtContext()); }
      set
      {
        if (_gafPointContext != null) _gafPointContext.Dispose();
        _gafPointContext = value;
      }
    }

    /// <summary>
    /// Drops the context (after a film calibration completed), so the next read goes through a
    /// fresh one.
    /// </summary>
    public void RefreshContext()
    {
      GafPointContext = null;
    }

    /// <summary>
    /// The active calibrations as the database holds them when a chip is read, so a calibration
    /// switched off in the active calibration list is no longer used.
    /// </summary>
    List<Calibration> ActiveCalibrations
    {
      get { return GafPointContext.Calibrations.Include(calibration => calibration.Lot).Where(calibration => calibration.Active).ToList(); }
    }

    /// <summary>
    /// Time since the chips' exposure: the picker holds a time of day, a time later than now is
    /// taken as yesterday (as on the film calibration page).
    /// </summary>
    TimeSpan TimeSinceExposure
    {
      get
      {
        var timeSinceExposure = DateTime.Now - exposureTimePicker.Value;
        if (TimeSpan.Zero > timeSinceExposure) timeSinceExposure += TimeSpan.FromDays(1);
        return timeSinceExposure;
      }
    }

    /// <summary>
    /// The dose of a chip in cGy through the active calibrations of its lot, or null when the lot
    /// has none. Of the lot's newest calibration sequence the calibration nearest in time since
    /// exposure is taken, the low-dose one first and the high-dose one above 80 cGy.
    /// </summary>
    public double? Dose(GafPtChip chip, BitmapManaged bitmap, TimeSpan timeSinceExposure)
    {
      var calibrations = ActiveCalibrations.Where(calibration => calibration.LotId == chip.GafPt.LotId).ToList();
      if (0 == calibrations.Count) return null;
      var sequence = calibrations.Max(calibration => calibration.Sequence);
      calibrations = calibrations.Where(calibration => calibration.Sequence == sequence).ToList();

      var color = CalibrationScanInfo.MeanColor(chip.Statistics(bitmap));

      double? dose = null;
      foreach (var highDose in new[] { false, true })
      {
        var nearest = calibrations.Where(calibration => highDose == calibration.HighDose)
                                  .OrderBy(calibration => Math.Abs((calibration.SinceExposure - timeSinceExposure).Ticks)).FirstOrDefault();
        if (nearest == null) continue;
        dose = nearest.CalibrationFunction.Dose(color);
        if (CalibrationScanInfo.HighDoseThreshold >= dose) break;
      }
      return dose;
    }

    Bitmap _qrCodesBitmap;

    void scanButton_AcquiredQrCodesImage(object sender, ImageTransferEventArgs e)
    {
      _qrCodesBitmap = e.BitmapManaged.Bitmap;
    }

    void scanButton_AcquiredImage(object sender, ImageTransferEventArgs e)
    {
      scanImage.Image = e.BitmapManaged;
      dosesView.Rows.Clear();
      var timeSinceExposure = TimeSinceExposure;
      foreach (var (location, x, y) in ScannedChip.JigGeometry)
      {
        // The label of each jig position is cropped from the QR code scan as on the film
        // calibration page.
        var crop = new Rectangle(380, (int)(6.25 * (y - 21)), 950, 420);
        var chip = new GafPtChip(_qrCodesBitmap.Clone(crop, _qrCodesBitmap.PixelFormat), scanImage, location, x, y);
        if (!chip.Serial.HasValue) continue;

        var dose = Dose(chip, e.BitmapManaged, timeSinceExposure);
        dosesView.Rows.Add(location, chip.Serial, $"{chip.GafPt.LotId:00000000}",
                           dose.HasValue ? $"{dose.Value:F1}" : "no active calibration");
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing) GafPointContext = null;
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      exposureTimePicker = new DateTimePicker();
      scanButton = new TwainAcquisitionButton();
      scanImage = new ScanImageControl();
      dosesView = new DataGridView();
      SuspendLayout();

      exposureTimePicker.Format = DateTimePickerFormat.Time;
      exposureTimePicker.ShowUpDown = true;
      exposureTimePicker.Location = new Point(100, 163);
      exposureTimePicker.Size = new Size(160, 20);
      Controls.Add(new Label { Text = "Exposure Time:", Location = new Point(3, 166), AutoSize = true });
      Controls.Add(exposureTimePicker);

      scanButton.Averages = 1;
      scanButton.ScanQrCodes = true;
      scanButton.StartText = "Scan Pnt-Dos Devices";
      scanButton.Location = new Point(3, 195);
      scanButton.Size = new Size(260, 100);
      scanButton.AcquiredQrCodesImage += scanButton_AcquiredQrCodesImage;
      scanButton.AcquiredImage += scanButton_AcquiredImage;

      dosesView.AllowUserToAddRows = false;
      dosesView.AllowUserToDeleteRows = false;
      dosesView.ReadOnly = true;
      dosesView.RowHeadersVisible = false;
      dosesView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
      dosesView.Columns.Add("location", "Location");
      dosesView.Columns.Add("serial", "Serial");
      dosesView.Columns.Add("lot", "Lot");
      dosesView.Columns.Add("dose", "Dose (cGy)");
      dosesView.Location = new Point(3, 305);
      dosesView.Size = new Size(260, 300);

      scanImage.BorderStyle = BorderStyle.Fixed3D;
      scanImage.Location = new Point(270, 0);
      scanImage.MinimumSize = new Size(259, 915);
      scanImage.Size = new Size(259, 915);

      Controls.Add(scanButton);
      Controls.Add(dosesView);
      Controls.Add(scanImage);
      Name = "PointReaderControl";
      Size = new Size(532, 924);
      ResumeLayout(false);
      PerformLayout();
    }

    private DateTimePicker exposureTimePicker;
    private TwainAcquisitionButton scanButton;
    private ScanImageControl scanImage;
    private DataGridView dosesView;
  }
}
