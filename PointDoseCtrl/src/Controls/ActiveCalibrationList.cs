/*
 * Shows calibration summaries in a grid, one row per lot, calibration name and dose range, read
 * through a database context that is created on first use. On load, on RefreshContext and on each
 * toggle of the checkbox, ReloadCalibrations clears the bound list and rebuilds it from the
 * highest-sequence calibrations of each name in unexpired lots. Ticking the checkbox reveals an
 * editable Active column, and a click in that column commits the edit at once so CellValueChanged
 * writes the new flag to the matching database records inside a transaction. Double-clicking a row
 * opens a chart dialog for that row's entry.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using System.Data.Entity;
using PointDoseCtrl.Model;


namespace PointDoseCtrl.Controls
{
  public partial class ActiveCalibrationList : UserControl
  {
    /// <summary>
    /// Bound to the grid through calibrationsBindingSource in the constructor; every reload clears
    /// and refills this same list rather than replacing it, so the binding stays intact.
    /// </summary>
    private readonly SortableBindingList<ActiveCalibration> _calibrations = new SortableBindingList<ActiveCalibration>();
    private GafPtContext _gafPointContext;

    /// <summary>
    /// Re-raised from the grid's own SelectionChanged, with the grid as sender.
    /// </summary>
    public event EventHandler SelectionChanged; 

    public ActiveCalibrationList()
    {
      InitializeComponent();

      calibrationsBindingSource.DataSource = _calibrations;
      calibrationsView.SelectionChanged += (sender, args) => { if (null != SelectionChanged) SelectionChanged(sender, args); };

    }

    ~ActiveCalibrationList()
    {
      GafPointContext = null;
    }

    [System.ComponentModel.Browsable(false)]
    public ActiveCalibration SelectedCalibration
    {
      get
      {
        var selectedRows = calibrationsView.SelectedRows;
        // Only the first selected row counts; returns null when nothing is selected or the bound
        // item is not an ActiveCalibration.
        return 0 == selectedRows.Count ? null : selectedRows[0].DataBoundItem as ActiveCalibration;
      }
    }

    public void RefreshContext()
    {
      // Setting null disposes the current context, so the reload below gets a new one and reads
      // fresh data instead of entities cached by the old context.
      GafPointContext = null;
      ReloadCalibrations();
    }

    GafPtContext GafPointContext
    {
      // Created on first access; the setter disposes any previous context before replacing it.
      get { return _gafPointContext ?? (_gafPointContext = new GafPtContext()); }
      set
      {
        if (null != _gafPointContext) 
          _gafPointContext.Dispose();
        _gafPointContext = value;
      }
    }

    private void ActiveCalibrationList_Load(object sender, EventArgs e)
    {
      // Keeps the designer from touching the database.
      if (DesignMode) return;

      ReloadCalibrations();
    }

    /// <summary>
    /// With activeOnly true, a dose-range row is added only when its latest calibration is active;
    /// with false, both rows per name are added whatever their state.
    /// </summary>
    private void ReloadCalibrations(bool activeOnly = true)
    {
      _calibrations.Clear();

      // Lots with no calibrations are skipped, and Include loads each lot's calibrations with it.
      foreach (var lot in GafPointContext.Lots.Where(lot => 0 < lot.Calibrations.Count).Include(lot => lot.Calibrations))
      {
        // Each listed lot needs at least one chip record, since First throws on none; the chip's
        // Expiration is used for the whole lot.
        var expiration = GafPointContext.GafPts.First(chip => chip.LotId == lot.Id).Expiration;
        if (expiration < DateTime.Now)  // Lot is expired
          continue;
        // One pass per distinct calibration name within the lot.
        foreach (var name in from calibration in lot.Calibrations select calibration.Name into name
          group name by name
          into g select g.Key)
        {
          var group = lot.Calibrations.Where(calibration => name == calibration.Name).ToList();
          // Only the highest sequence of a name is summarized; for sequences 1, 2, 2 this gives
          // maxSequence 2 and two latest calibrations.
          var maxSequence = group.Max(calibration => calibration.Sequence);
          var latestCalibrations = group.Where(calibration => calibration.Sequence == maxSequence).ToArray();
          var lowDoseCalibrationCount = latestCalibrations.Count(calibration => !calibration.HighDose);
          var highDoseCalibrationCount = latestCalibrations.Count(calibration => calibration.HighDose);
          var created = latestCalibrations.First().Created;
          // A dose range's Active state comes from its first latest calibration; a range with none
          // of them is never active.
          var show_low = (lowDoseCalibrationCount != 0) && latestCalibrations.First(calibration => !calibration.HighDose).Active;
          var show_high = (highDoseCalibrationCount != 0) &&
                          latestCalibrations.First(calibration => calibration.HighDose).Active;

          // When activeOnly is false this row is added even if lowDoseCalibrationCount is zero,
          // showing a count of 0.
          if (!activeOnly || show_low)
          {
            // The lot id is zero-padded to eight digits, so id 1234 shows as "00001234".
            var activeCalibration = new ActiveCalibration
            {
              Active = show_low,
              Created = created.ToShortDateString(),
              DoseRange = "Low (<= 80 cGy)",
              Expires = expiration.ToShortDateString(),
              Lot = String.Format("{0:00000000}", lot.Id),
              Name = name,
              NumberOfCalibrations = lowDoseCalibrationCount,
              LotId = lot.Id,
              HighDose = false,
              Sequence = maxSequence
            };
            _calibrations.Add(activeCalibration);
          }
          if (!activeOnly || show_high)
          {
            var activeCalibration = new ActiveCalibration
            {
              Active = show_high,
              Created = created.ToShortDateString(),
              DoseRange = "High (>= 80 cGy)",
              Expires = expiration.ToShortDateString(),
              Lot = String.Format("{0:00000000}", lot.Id),
              Name = name,
              NumberOfCalibrations = highDoseCalibrationCount,
              LotId = lot.Id,
              HighDose = true,
              Sequence = maxSequence
            };
            _calibrations.Add(activeCalibration);
          }
        }
      }
      
      calibrationsView.Sort(expiresDataGridViewTextBoxColumn, System.ComponentModel.ListSortDirection.Descending);
    }

    private void PopupCalibrationGraph(int row)
    {
      // ShowDialog blocks until the dialog closes; assigning Calibration already queries the
      // records and draws the chart.
      var dialog = new CalibrationChartDialog
      {
        Calibration = _calibrations[row],
        StartPosition = FormStartPosition.CenterScreen,
      };
      dialog.ShowDialog();
    }

    private void calibrationsView_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      // A double-click on the column header reports row index -1, which has no bound item.
      if (-1 == e.RowIndex)
        return;
      PopupCalibrationGraph(e.RowIndex);
    }

    private void calibrationsView_RowHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
    {
      PopupCalibrationGraph(e.RowIndex);
    }

    private void editCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      if (editCheckBox.Checked)
      {
        calibrationsGroupBox.Text = "Calibrations";
        activeDataGridViewCheckBoxColumn.Visible = true;
        activeDataGridViewCheckBoxColumn.ReadOnly = false;
      }
      else
      {
        calibrationsGroupBox.Text = "Active Calibrations";
        activeDataGridViewCheckBoxColumn.Visible = false;
        activeDataGridViewCheckBoxColumn.ReadOnly = true;
      }
      // Checked means show everything, so activeOnly is its negation.
      ReloadCalibrations(!editCheckBox.Checked);
    }

    private void calibrationsView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      // Only edits of the Active column in data rows are written back.
      if (-1 == e.RowIndex)
        return;
      if (e.ColumnIndex != activeDataGridViewCheckBoxColumn.Index)
        return;
      var activeCalibration = calibrationsView.Rows[e.RowIndex].DataBoundItem as ActiveCalibration;
      Console.Out.WriteLine("Setting {0}:{1} ({2}, {3}) to {4}", activeCalibration.Lot, activeCalibration.Name, 
        activeCalibration.Sequence, activeCalibration.HighDose, activeCalibration.Active);
      // Sets the flag on every record sharing the row's lot, name, sequence and dose range, which
      // are exactly the latest calibrations that row summarizes, and saves them together.
      using (var transaction = GafPointContext.Database.BeginTransaction())
      {
        foreach (var cal in GafPointContext.Calibrations.Where(calibration =>
          calibration.LotId == activeCalibration.LotId &&
          calibration.Name == activeCalibration.Name &&
          calibration.Sequence == activeCalibration.Sequence &&
          calibration.HighDose == activeCalibration.HighDose))
        {
          cal.Active = activeCalibration.Active;
        }
        GafPointContext.SaveChanges();
        transaction.Commit();
      }

    }

    private void calibrationsView_CellContentClick(object sender, DataGridViewCellEventArgs e)
    {
      if (-1 == e.RowIndex)
        return;
      if (e.ColumnIndex != activeDataGridViewCheckBoxColumn.Index)
        return;
      // A checkbox cell's change only raises CellValueChanged once committed; committing on click
      // writes it to the database immediately instead of when the cell loses focus.
      calibrationsView.CommitEdit(DataGridViewDataErrorContexts.Commit);
    }
  }
}
