/*
 * Holds a flat record of one calibration, keeping its dates and dose range as strings and its lot,
 * count and sequence as longs.
 */
namespace PointDoseCtrl.Model
{
  public class ActiveCalibration
  {
    public string Lot { get; set;}
    public string Name { get; set; }
    public bool Active { get; set; }
    public string DoseRange { get; set; }
    public string Created { get; set;}
    public string Expires { get; set; }
    public long NumberOfCalibrations { get; set; }
    public long LotId { get; set; }
    public bool HighDose { get; set; }
    public long Sequence { get; set; }
  }
}
