/*
 * Charts one summarized calibration entry in a modal form. Assigning Calibration resets the index
 * to 0, loads every calibration record with the entry's lot, name, dose range and sequence, sizes
 * the track bar to them and draws the first. Moving the track bar sets SelectedCalibration, which
 * redraws the chart with that record's function and time since exposure. The database context is
 * created lazily on the first query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PointDoseCtrl.Model;

namespace PointDoseCtrl.Controls
{
  public partial class CalibrationChartDialog : Form
  {
    private GafPtContext _gafPointContext;
    private List<Calibration> _calibrations = new List<Calibration>();
    private readonly FilmQaWinCtrl.CalibrationFunctionWinCtrl _calibrationChart;

    private ActiveCalibration _activeCalibration;
    /// <summary>
    /// Index into _calibrations of the record being charted; also the track bar position.
    /// </summary>
    private int _selectedCalibration;

    public CalibrationChartDialog()
    {
        InitializeComponent();

        _calibrationChart = new FilmQaWinCtrl.CalibrationFunctionWinCtrl();
        _calibrationChart.Dock = DockStyle.Fill;

        // Add the chart control to the Panel
        chartPanel.Controls.Add(_calibrationChart);

    }

    public ActiveCalibration Calibration
    {
      get { return _activeCalibration;}
      set 
      {
        _activeCalibration = value;
        // Reset before querying so the track bar and chart start at the first record.
        _selectedCalibration = 0;
        QueryCalibration();
        UpdateChart();
      }
    }

    public int SelectedCalibration
    {
      get { return _selectedCalibration; }
      set
      {
        _selectedCalibration = value;
        UpdateChart();
      }
    }

    GafPtContext GafPointContext
    {
      get { return _gafPointContext ?? (_gafPointContext = new GafPtContext()); }
      set
      {
        if (null != _gafPointContext)
          _gafPointContext.Dispose();
        _gafPointContext = value;
      }
    }


    private void QueryCalibration()
    {
        Text = Calibration.DoseRange+ " Calibration " + Calibration.Name + " for Lot " + Calibration.Lot;

        _calibrations = GafPointContext.Calibrations.Where(calibration =>
            calibration.LotId == Calibration.LotId &&
            calibration.Name == Calibration.Name &&
            calibration.HighDose == Calibration.HighDose &&
            calibration.Sequence == Calibration.Sequence)
          .ToList();

      // One track-bar position per record; three records give positions 0 to 2.
      timeTrackBar.SetRange(0, _calibrations.Count - 1);
      timeTrackBar.Value = SelectedCalibration;

      _calibrationChart.Label = Calibration.HighDose ? "High-dose Calibration" : "Low-dose Calibration";
    }

    private void UpdateChart()
    {
      // UpdateChart can run only after the constructor has created the chart.
      if (null == _calibrationChart)
        return;

      var calibration = _calibrations[SelectedCalibration];

      _calibrationChart.CalibrationFunction = calibration.CalibrationFunction;

      timeSinceExposureLabel.Text = calibration.TimeSinceExposure;

      // The X range is fixed per dose range, 0.7 to 6.5 for high dose and 0 to 1 for low dose, so
      // stepping through records keeps the same axis.
      _calibrationChart.ForceRangeX(calibration.HighDose ?   
        new Basics.RangeScalar(0.7, 6.5) :
        new Basics.RangeScalar(0, 1));
    }

    private void timeTrackBar_Scroll(object sender, EventArgs e)
    {
      SelectedCalibration = timeTrackBar.Value;
    }

    private void okButton_Click(object sender, EventArgs e)
    {
      Close();
    }
  }
}
