using Basics;

namespace FilmQaWinCtrl
{
    /// <summary>
    /// The static settings of this library, saved and loaded with the configuration of the main
    /// form: the folders of the case, object and calibration files and the default calibration
    /// function file.
    /// </summary>
    public class RecurSerializableStatic
    {
        const int ClassVersion = 0;

        public static void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + "A", ClassVersion);
            info.AddValue(prefix + "B", FileDialogsFilmQa.PathManagerTreatmentCase.Directory);
            info.AddValue(prefix + "C", FileDialogsFilmQa.PathManagerTreatmentObject.Directory);
            info.AddValue(prefix + "D", FileDialogsFilmQa.PathManagerCalibrationFunction.Directory);
            info.AddValue(prefix + "E", System.IO.Path.GetFileName(FileDialogsFilmQa.CalibrationFunctionFileNameDefault(null)));
        }

        public static void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + "A");
            FileDialogsFilmQa.PathManagerTreatmentCase.Directory = info.GetString(prefix + "B");
            FileDialogsFilmQa.PathManagerTreatmentObject.Directory = info.GetString(prefix + "C");
            FileDialogsFilmQa.PathManagerCalibrationFunction.Directory = info.GetString(prefix + "D");
            FileDialogsFilmQa.CalibrationFunctionFileNameDefault(info.GetString(prefix + "E"));
        }
    }
}
