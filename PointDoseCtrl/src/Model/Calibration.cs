/*
 * Persists a calibration that belongs to a lot and whose calibration function lives in a file in
 * that lot's directory. Unless a name has been stored, the file name is built from the lot id,
 * sequence, time since exposure and dose range. CalibrationFunction loads that file lazily on
 * first read, and SaveCalibration writes the current function back; on Windows it also grants
 * Everyone full control of the file. Lot must be loaded before the built file name, the function
 * or a save is used, because each of them reads Lot.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Basics;
using FilmQaWinCtrl;

namespace PointDoseCtrl.Model
{
  public class Calibration
  {
    private string _filename;
    private CalibrationFunction _calibrationFunction;

    [Key, Required]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long Id { get; set; }

    [Required]
    public long LotId { get; set; }
    public virtual Lot Lot { get; set; }

    [Required]
    public string Name { get; set; }

    [Required]
    public bool Active { get; set; }

    [Required]
    public string TimeSinceExposure { get; set; }

    [Required]
    public bool HighDose { get; set; }

    [NotMapped]
    public string DoseRange
    {
      get
      {
        if (!HighDose)
        {
          return "Low (<= 80 cGy)";
        }
        return "High (>= 80 cGy)";
      }
    }

    [NotMapped]
    public TimeSpan SinceExposure
    {
      // TimeSpan.Parse throws on a null or malformed stored string; the setter stores
      // TimeSpan.ToString's constant format, which Parse reads back unchanged.
      get { return TimeSpan.Parse(TimeSinceExposure); }
      set { TimeSinceExposure = value.ToString (); }
    }

    [Required]
    public string Filename
    {
      get
      {
        // A stored name takes precedence; only otherwise is the name derived.
        if (!_filename.IsNullOrEmpty()) return _filename;

        var highOrLow = HighDose ? "high" : "low";
        // Example: Lot.Id 42, Sequence 3, SinceExposure 1.02:30:00 and HighDose true give
        // "00000042-03-01023000-high.Calib".
        return string.Format ("{0:00000000}-{1:00}-{2:ddhhmmss}-{3}.Calib", Lot.Id, Sequence, SinceExposure, highOrLow);
      }
      set { _filename = value; }
    }

    [Required]
    public long Sequence { get; set; }

    [Required]
    public DateTime Created { get; set; }

    [NotMapped]
    public CalibrationFunction CalibrationFunction
    {
      get
      {
        // The function is created once and cached, so later changes to Filename or Lot do not
        // reload it; an assigned value also bypasses the file.
        if (_calibrationFunction == null && Filename != null)
        {
          _calibrationFunction = new CalibrationFunction (Path.Combine(Lot.Directory, Filename));
        }

        return _calibrationFunction;
      }

      set
      {
        _calibrationFunction = value;
      }
    }

    public void SaveCalibration()
    {
      // Reads the field rather than the property so a save never triggers the lazy load; nothing
      // is written until a function exists.
      if (Filename == null || _calibrationFunction == null) return;

      // The lot directory is created first so Serialize has somewhere to write.
      DirectoryWithPermissions.CreateDirectory (Lot.Directory);
      var filepath = Path.Combine (Lot.Directory, Filename);
      _calibrationFunction.Serialize (filepath);

      // Expand permission to "Everyone" (Windows ACLs only; Mono on Linux has none).
      if (PlatformID.Win32NT != Environment.OSVersion.Platform) return;
      var fileInfo = new FileInfo (filepath);
      var fs = fileInfo.GetAccessControl ();
      var fsar = new FileSystemAccessRule (new SecurityIdentifier (WellKnownSidType.WorldSid, null),
                                           FileSystemRights.FullControl, AccessControlType.Allow);
      // The rule is added to the file's existing ACL rather than replacing it.
      fs.AddAccessRule (fsar);
      fileInfo.SetAccessControl (fs);
    }
  }
}
