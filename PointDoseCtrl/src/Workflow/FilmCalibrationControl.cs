/*
 * Drives film calibration in three steps: preview scan, timed scan series, then report. A preview
 * scan crops each jig position into a ScannedCalibrationChip, validates and saves it inside a
 * database transaction, and requires at least three chips from one lot. Starting the scan period
 * commits that transaction. A one-second timer then triggers acquisitions at the early interval
 * until the transition time has passed, and at the late interval after that. Each acquired image
 * is added to ScanInfo and saved, and the final page charts the low- and high-dose calibration for
 * any scan picked on the track bar. Reset rolls back pending work, disposes the context and
 * returns to the first page.
 */
using System;
using System.ComponentModel;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PointDoseCtrl.Controls;
using FilmQaWinCtrl;
using Basics;
using BasicsWinCtrl;
using PointDoseCtrl.Model;

namespace PointDoseCtrl.Workflow
{
	public partial class FilmCalibrationControl : UserControl
	{
		public readonly CalibrationScanInfo ScanInfo = new CalibrationScanInfo();

		public FilmCalibrationControl()
		{
			InitializeComponent();

			// Rebinds the grid from the designer's placeholder type to the live chip list, so
			// edits in the grid change ScanInfo.Chips directly.
			chipsSource.DataSource = ScanInfo.Chips;
			_calibrationLowChart = new CalibrationFunctionWinCtrl { Location = new Point(3, 3), Size = new Size(516, 822), Dock = DockStyle.Fill };
			_calibrationLowChart.Label = "Low-dose Calibration";
			calibrationLowPanel.Controls.Add(_calibrationLowChart);
			_calibrationHighChart = new CalibrationFunctionWinCtrl { Location = new Point(3, 3), Size = new Size(516, 822), Dock = DockStyle.Fill };
			_calibrationHighChart.Label = "High-dose Calibration";
			calibrationHighPanel.Controls.Add(_calibrationHighChart);

			// Each completed scan period makes the active calibration list reload its data.
			CalibrationCompleted += activeCalibrationList.RefreshContext;
			startScanPeriodButton.AcquisitionStarting += StartScanPeriodButtonOnAcquisitionStarting;
		}

		public TimeSpan EarlyInterval
		{
			get { return ParseTimeSpan(earlyIntervalTextBox); }
		}

		public TimeSpan TransitionTime
		{
			get { return ParseTimeSpan(transitionTimeTextBox); }
		}

		public TimeSpan LateInterval
		{
			get { return ParseTimeSpan(lateIntervalTextBox); }
		}

		public TimeSpan TotalTime
		{
			get { return ParseTimeSpan(totalTimeTextBox); }
		}

		public string CalibrationName
		{
			get { return nameTextBox.Text; }
		}

		public delegate void RefreshContext();
		public RefreshContext CalibrationCompleted;

		GafPtContext _gafPointContext;
		private GafPtContext GafPointContext
		{
			// Created lazily on first use; assigning a new value (including null in Reset)
			// disposes the old context, and the next read creates a fresh one.
			get { return _gafPointContext ?? (_gafPointContext = new GafPtContext()); }
			set
			{
				if (_gafPointContext != null) _gafPointContext.Dispose();
				_gafPointContext = value;
			}
		}

		/// <summary>
		/// Opened by the first preview acquisition, committed when the scan period starts, and
		/// rolled back by Reset, so chips saved during preview persist only once scanning begins.
		/// </summary>
		DbContextTransaction _scanTransaction;

		DateTime _firstScan;
		DateTime _lastScan;
		/// <summary>
		/// Nominal time since exposure for the next scan: set from the exposure picker before the
		/// first acquisition, then advanced by Interval after each image rather than measured.
		/// </summary>
		TimeSpan _currentScan;
		TimeSpan Interval
		{
			// Early interval while the elapsed time since the first scan is at most
			// TransitionTime, late interval afterwards; with defaults 0:05, 1:00 and 0:15, scans
			// come every 5 minutes for the first hour, then every 15.
			get { return DateTime.Now - _firstScan <= TransitionTime ? EarlyInterval : LateInterval; }
		}

		readonly CalibrationFunctionWinCtrl _calibrationLowChart;
		readonly CalibrationFunctionWinCtrl _calibrationHighChart;

		bool ValidatePreview()
		{
			// Marks the two boxes red only when both parse and total is shorter than transition; a
			// zero or unparseable value is coloured by its own TextChanged handler instead.
			if (TimeSpan.Zero != TotalTime && TimeSpan.Zero != TransitionTime)
			{
				if (TotalTime < TransitionTime)
				{
					totalTimeTextBox.ForeColor = Color.Red;
					transitionTimeTextBox.ForeColor = Color.Red;
				}
				else
				{
					totalTimeTextBox.ForeColor = DefaultForeColor;
					transitionTimeTextBox.ForeColor = DefaultForeColor;
				}
			}
			// The button needs all four spans non-zero, total longer than transition, a non-empty
			// name and at least three valid chips.
			startScanPeriodButton.Enabled = TimeSpan.Zero != EarlyInterval && TimeSpan.Zero != TransitionTime &&
				TimeSpan.Zero != LateInterval && TimeSpan.Zero != TotalTime &&
				TotalTime > TransitionTime && 0 < CalibrationName.Length && 2 < ScanInfo.ValidChips.Count();
			return startScanPeriodButton.Enabled;
		}

		/// <summary>
		/// Zero doubles as the "invalid" marker: "0:05" gives 5 minutes and "1.00:00" one day, but
		/// both unparseable text and a literal zero return Zero and are treated alike by callers.
		/// </summary>
		static TimeSpan ParseTimeSpan(TextBox textBox)
		{
			try
			{
				return TimeSpan.Parse(textBox.Text);
			}
			catch (FormatException)
			{
				return TimeSpan.Zero;
			}
		}

		void Reset()
		{
			if (_scanTransaction != null)
			{
				_scanTransaction.Rollback();
				_scanTransaction = null;
			}
			GafPointContext = null;
			scanImage.Image = null;
			ScanInfo.Clear();
			scanProgressBar.Value = 0;
			filmCalibrationWorkflow.SelectedIndex = 0;

		}

		Bitmap _qrCodesBitmap;

		void AddChip(Bitmap fullBitmap, string location, int x, int y, out string error, out string warning)
		{
			error = string.Empty;
			warning = string.Empty;
			// The crop starts at a fixed left edge with its top scaled from y; for example y = 21
			// gives top 0 and y = 85 gives top 400, each 950 by 420 pixels.
			Rectangle crop = new Rectangle(380, (int)(6.25 * (y - 21)), 950, 420);
			var cropBitmap = fullBitmap.Clone(crop, fullBitmap.PixelFormat);
			cropBitmap.Save($"{x}-{y}.png");
			var newChip = new ScannedCalibrationChip(cropBitmap, scanImage, location, x, y);
			// A chip without a serial is dropped silently, without setting error or warning.
			if (!newChip.Serial.HasValue) return;

			if (!newChip.ValidateAndSave(GafPointContext, out error, out warning)) return;
			ScanInfo.Chips.Add(newChip);

			// Clicking a chip on the scan image selects its row; IndexOf returns -1 if the chip
			// was later removed, and then nothing is selected.
			newChip.Click += (sender, args) =>
			{
				var row = ScanInfo.Chips.IndexOf(newChip);
				if (-1 != row) chipsView.CurrentCell = chipsView.Rows[row].Cells[0];
			};
		}

		/// <returns>true if scanning is allowed, false otherwise</returns>
		bool OnScanStarting()
		{
			ScanInfo.Scans.Clear();
			return true;
		}

		void OnScanComplete()
		{
			try
			{
				timeTrackBar.Minimum = 0;
				// With scans the range is 0 to Count - 1; with none it stays 0 to 0.
				timeTrackBar.Maximum = 0 < ScanInfo.Scans.Count ? ScanInfo.Scans.Count - 1 : 0;
				timeTrackBar.Value = 0;
			}
			catch (Exception)
			{
				// Oh, well, not much we can do. Not the end of the world though.
			}
			UpdateCalibrationChart();
			CalibrationCompleted?.Invoke();
		}

		void UpdateCalibrationChart()
		{
			var scan = ScanInfo.Scans[timeTrackBar.Value];
			timeLabel.Text = $"Time Since Exposure ({scan.TimeSinceExposure}):";
			_calibrationLowChart.CalibrationFunction = scan.CalibrationEquationLow.CalibrationFunction;
			_calibrationLowChart.CalibrationPoints = scan.CalibrationTableLow;
			_calibrationHighChart.CalibrationFunction = scan.CalibrationEquationHigh.CalibrationFunction;
			_calibrationHighChart.CalibrationPoints = scan.CalibrationTableHigh;
		}

		#region UI handlers

		void scanButton_ProgressStarted(object sender, ProgressEventArgs args)
		{
			scanProgressBar.Minimum = args.Min;
			scanProgressBar.Maximum = args.Max;
			scanProgressBar.Value = scanProgressBar.Minimum;
			scanProgressLabel.Text = $"Scanning {scanProgressBar.Value + 1} of {scanProgressBar.Maximum}...";
		}

		void scanButton_ProgressStatus(object sender, ProgressEventArgs args)
		{
			scanProgressBar.Value = args.Value;
			scanProgressLabel.Text = $"Scanning {scanProgressBar.Value + 1} of {scanProgressBar.Maximum}...";
		}

		void scanButton_ProgressFinished(object sender, ProgressEventArgs args)
		{
			scanProgressBar.Value = scanProgressBar.Maximum;
			scanProgressLabel.Text = string.Empty;
		}

		void scanButton_AcquiredImage(object sender, ImageTransferEventArgs e)
		{
			// Reuses an existing transaction, so repeated previews before the scan period starts
			// accumulate in one transaction.
			_scanTransaction ??= GafPointContext.Database.BeginTransaction();
			filmCalibrationWorkflow.SelectedIndex = 1;
			exposureTimePicker.Value = DateTime.Now;
			ScanInfo.Preview = e.BitmapManaged;
			var hasErrors = false;
			var hasWarnings = false;
			var errorList = string.Empty;
			var warningList = string.Empty;
			// Crops come from the bitmap stored by scanButton_AcquiredQrCodesImage, so this
			// handler depends on that one having run for the same scan.
			foreach (var (location, x, y) in ScannedChip.JigGeometry)
			{
				AddChip(_qrCodesBitmap, location, x, y, out var error, out var warning);
				if (0 < warning.Length)
				{
					hasWarnings = true;
					warningList += warning + "\n";
				}
				
				if (0 < error.Length)
				{
					hasErrors = true;
					errorList += error + "\n";
				}
			}
			scanImage.Image = ScanInfo.Preview;
			// Warnings are shown but do not stop the preview; errors reset everything.
			if (hasWarnings)
			{
				MessageBox.Show(warningList, "Device Warning Found", MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
			}
			if (hasErrors)
			{
				MessageBox.Show(errorList, "Device Error Found", MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				Reset();
				return;
			}
			
			ValidatePreview();

			// Counts every chip added, matching the three-chip rule used to enable the start
			// button.
			if (3 > ScanInfo.Chips.Count)
			{
				MessageBox.Show("At least 3 valid calibration devices are required to calibrate.\nPlease adjust devices on the scanner and rescan the preview.", "Not Enough Valid Calibration Devices", MessageBoxButtons.OK,
						   MessageBoxIcon.Error);
				Reset();
				return;
			}
			
			var lots = ScanInfo.Chips.Where(chip => chip.GafPt.Serial.HasValue)
				.Select(chip => chip.GafPt.LotId).ToArray();
			if (lots.IsNullOrEmpty())
				return;

			var uniqueLots = lots.Distinct().ToArray();
			if (1 < uniqueLots.Count())
			{
				// Lists every serial-bearing chip with its eight-digit lot so the user can see
				// which ones differ.
				MessageBox.Show(ScanInfo.Chips.Where(chip => chip.GafPt.Serial.HasValue).Aggregate("All devices must be from the same lot.\nPlease remove/replace devices on the scanner and rescan the preview.\n", (current, chip) => current + $"\n{chip.Location}: Lot {chip.GafPt.LotId:00000000}"), "Multiple Calibration Device Lots Found", MessageBoxButtons.OK,
						   MessageBoxIcon.Error);
				Reset();
				return;
			}

			// The new calibration's sequence is one past the highest existing sequence for the
			// lot, or 0 when the lot has none.
			ScanInfo.CalibrationSequence = 0;
			var lot = GafPointContext.Lots.Find(uniqueLots[0])!;
			if (lot.Calibrations != null && lot.Calibrations.Any())
				ScanInfo.CalibrationSequence = lot.Calibrations.Max((calibration) => calibration.Sequence) + 1;

			try
			{
				GafPointContext.SaveChanges();
			}
			catch (DbUpdateException ex)
			{
				MessageBox.Show("Unable to update database: " + ex.Message, "Database Update Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		void scanButton_AcquiredQrCodesImage(object sender, ImageTransferEventArgs e)
		{
			_qrCodesBitmap = e.BitmapManaged.Bitmap;
		}

		void StartScanPeriodButtonOnAcquisitionStarting(object sender, CancelEventArgs e)
		{
			// Cancelled by default; only the final lines allow the acquisition, so every early
			// return blocks it.
			e.Cancel = true;
			if (TimeSpan.Zero == TotalTime || TimeSpan.Zero == EarlyInterval ||
				TimeSpan.Zero == TransitionTime || TimeSpan.Zero == LateInterval) return;

			var currentScan = DateTime.Now - exposureTimePicker.Value;
			// The picker shows only a time, so a time later than now is taken as yesterday; at
			// 01:00 a value of 23:30 gives -22:30, which becomes 1:30.
			if (TimeSpan.Zero > currentScan) currentScan += TimeSpan.FromDays(1);

			// More than eight hours since exposure needs confirmation, and the dialog defaults to
			// No.
			if (TimeSpan.FromHours(8) < currentScan || TimeSpan.Zero > currentScan)
			{
				var text = TimeSpan.FromMinutes(Math.Round(currentScan.TotalMinutes)).ToString("g");
				var result = MessageBox.Show("You have selected a time since device exposure of " + text + ", are you sure?", "Time Since Device Exposure Outside Normal Ranges", MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
								   MessageBoxDefaultButton.Button2);
				if (DialogResult.No == result) return;
			}

			if (!OnScanStarting()) return;

			e.Cancel = false;
			_currentScan = currentScan;
		}

		void startScanPeriodButton_Click(object sender, EventArgs e)
		{
			if (_scanTransaction != null)
			{
				_scanTransaction.Commit();
				_scanTransaction = null;
			}
			// Number of scans for the whole period; with defaults (1:00 transition at 0:05, then
			// 23 hours at 0:15) this is ceiling(0.008 + 12 + 92) = 105.
			scanningProgressBar.Maximum = (int)Math.Ceiling(0.008 + TransitionTime.TotalHours / EarlyInterval.TotalHours +
															(TotalTime.TotalHours - TransitionTime.TotalHours) / LateInterval.TotalHours);

			// Settings are frozen while the timer runs because Interval and the scan count read
			// these boxes on every tick.
			earlyIntervalTextBox.Enabled = false;
			transitionTimeTextBox.Enabled = false;
			lateIntervalTextBox.Enabled = false;
			totalTimeTextBox.Enabled = false;
			startScanPeriodButton.Enabled = false;

			scanningProgressBar.Value = 0;
			statusLabel.Text = $"Scanning {scanningProgressBar.Value + 1} of {scanningProgressBar.Maximum}...";
			_firstScan = DateTime.Now;
			_lastScan = _firstScan;
			// The first tick finds zero wait time since _lastScan equals _firstScan, so the first
			// scan starts about one second later.
			scanTimer.Enabled = true;
		}

		void scanTimer_Tick(object sender, EventArgs e)
		{
			// Ticks during an acquisition are ignored, so the next wait is measured from the start
			// of the previous scan.
			if (startScanPeriodButton.IsAcquisitionActive) return;

			// Progress reaches Maximum only through startScanPeriodButton_AcquiredImage, so the
			// period ends once the planned number of images has arrived.
			if (scanningProgressBar.Maximum == scanningProgressBar.Value)
			{
				scanTimer.Enabled = false;
				earlyIntervalTextBox.Enabled = true;
				transitionTimeTextBox.Enabled = true;
				lateIntervalTextBox.Enabled = true;
				totalTimeTextBox.Enabled = true;
				startScanPeriodButton.Enabled = true;
				filmCalibrationWorkflow.SelectedIndex = 2;
				OnScanComplete();
				return;
			}

			// For example, a 5-minute interval with 3:20 already passed shows "Waiting 01:40".
			var waitTime = Interval - (DateTime.Now - _lastScan);
			if (waitTime > TimeSpan.Zero)
			{
				statusLabel.Text = $"Waiting {waitTime.ToString("mm\\:ss")} to scan {scanningProgressBar.Value + 1} of {scanningProgressBar.Maximum}...";
				return;
			}

			statusLabel.Text = $"Scanning {scanningProgressBar.Value + 1} of {scanningProgressBar.Maximum}...";
			_lastScan = DateTime.Now;
			startScanPeriodButton.StartAcquisition();
		}

		void startScanPeriodButton_AcquiredImage(object sender, ImageTransferEventArgs e)
		{
			scanningProgressBar.Value += 1;
			scanImage.Image = e.BitmapManaged;
			// The scan is recorded with the nominal time since exposure before _currentScan moves
			// on to the next scan's value.
			ScanInfo.AddScan(GafPointContext, e.BitmapManaged, _currentScan, CalibrationName);
			_currentScan += Interval;
			try
			{
				GafPointContext.SaveChanges();
			}
			catch (DbUpdateException ex)
			{
				MessageBox.Show("Unable to update database: " + ex.Message, "Database Update Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		void chipsView_CurrentCellChanged(object sender, EventArgs e)
		{
			foreach (var chip in ScanInfo.Chips)
			{
				// Only the chip in the current row gets an adjustable region on the scan image;
				// all others become non-editable.
				if (null != chipsView.CurrentRow && chip == chipsView.CurrentRow.DataBoundItem)
					chip.Region.RegionType = BitmapRegionSelector.RegionTypes.AdjustableInteriorRectangle;
				else
					chip.Region.RegionType = BitmapRegionSelector.RegionTypes.NonEditableExteriorRectangle;
			}
		}

		void timeTrackBar_Scroll(object sender, EventArgs e)
		{
			UpdateCalibrationChart();
		}

		void backButton_Click(object sender, EventArgs e)
		{
			Reset();
		}

		void restartButton_Click(object sender, EventArgs e)
		{
			Reset();
		}

		void earlyIntervalTextBox_TextChanged(object sender, EventArgs e)
		{
			earlyIntervalTextBox.ForeColor = TimeSpan.Zero == EarlyInterval ? Color.Red : DefaultForeColor;
			ValidatePreview();
		}

		void transitionTimeTextBox_TextChanged(object sender, EventArgs e)
		{
			transitionTimeTextBox.ForeColor = TimeSpan.Zero == TransitionTime ? Color.Red : DefaultForeColor;
			ValidatePreview();
		}

		void lateIntervalTextBox_TextChanged(object sender, EventArgs e)
		{
			lateIntervalTextBox.ForeColor = TimeSpan.Zero == LateInterval ? Color.Red : DefaultForeColor;
			ValidatePreview();
		}

		void totalTimeTextBox_TextChanged(object sender, EventArgs e)
		{
			totalTimeTextBox.ForeColor = TimeSpan.Zero == TotalTime ? Color.Red : DefaultForeColor;
			ValidatePreview();
		}

		void nameTextBox_TextChanged(object sender, EventArgs e)
		{
			ValidatePreview();
		}

		void chipsView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			ValidatePreview();
		}

	    #endregion
    }
}
