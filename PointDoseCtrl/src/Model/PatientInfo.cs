/*
 * Holds a patient's names, identifier and date of birth as plain properties.
 */
using System;

namespace PointDoseCtrl.Model
{
  public class PatientInfo
  {
    public string LastName { get; set; }
    public string FirstName { get; set; }
    public string ID { get; set; }
    public DateTime DoB { get; set; }
  }
}
