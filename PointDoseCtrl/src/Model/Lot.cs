/*
 * Models a lot whose id is supplied rather than generated; the lot owns its entries and
 * calibrations, and its files live in a per-lot folder under common application data.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;

namespace PointDoseCtrl.Model
{
  public class Lot
  {
    public static readonly string DataDirectory = Path.Combine (System.Environment.GetFolderPath (System.Environment.SpecialFolder.CommonApplicationData),
                                                                "FilmQAPro", "Lots");

    [Key]
    [Required]
    [DatabaseGeneratedAttribute(DatabaseGeneratedOption.None)]
    public long Id { get; set; }
    public virtual ICollection<GafPt> GafPts { get; set; }
    public virtual ICollection<Calibration> Calibrations { get; set; }

    [NotMapped]
    public string Directory
    {
      // Example: Id 42 maps to "...\FilmQAPro\Lots\00000042"; ids longer than eight digits are not
      // cut short.
      get { return Path.Combine (DataDirectory, string.Format ("{0:00000000}", Id)); }
    }
  }
}
