using System.IO;
using Basics;

namespace FilmQaWinCtrl
{
    /// <summary>
    /// The path managers of the files of this library: treatment cases, single treatment objects
    /// and calibration functions.
    /// </summary>
    public static class FileDialogsFilmQa
    {
        static PathManager NewPathManager(string Name, string Ext, string ExtDescription)
        {
            var pm = new PathManager(Name, Name.Replace(" ", "") + "Path", Name, null);
            pm.ExtAlternativeAdd(Ext, ExtDescription);
            return pm;
        }

        public static readonly IPathManager PathManagerTreatmentCase = NewPathManager("Treatment cases", ".tcase", "Treatment case");
        public static readonly IPathManager PathManagerTreatmentObject = NewPathManager("Treatment objects", ".tobj", "Treatment object");
        public static readonly IPathManager PathManagerCalibrationFunction = NewPathManager("Calibration functions", ".Calib", "Calibration function");

        /// <summary>File name (without folder and extension) of the calibration function used when none is chosen.</summary>
        static string CalibrationFunctionFileNameDefault_ = "CalibrationFunction";

        /// <summary>
        /// Full path of the default calibration function file; a name given replaces the default
        /// name from now on, null keeps it.
        /// </summary>
        public static string CalibrationFunctionFileNameDefault(string FileName)
        {
            if (!string.IsNullOrEmpty(FileName))
                CalibrationFunctionFileNameDefault_ = Path.GetFileNameWithoutExtension(FileName);
            return PathManagerCalibrationFunction.Path(CalibrationFunctionFileNameDefault_);
        }
    }
}
