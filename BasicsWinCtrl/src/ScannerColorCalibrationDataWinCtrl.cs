namespace BasicsWinCtrl
{
    /// <summary>
    /// Control of the colour calibration data of a scanner.
    /// </summary>
    public class ScannerColorCalibrationDataWinCtrl : BaseControl
    {
        /// <summary>
        /// Which ends of the calibration curve are held fixed when fitting: black (0), white (1),
        /// both or none.
        /// </summary>
        public enum ColorCalibratorTypeLockSections
        {
            Lock01,
            Lock0,
            Lock1,
            LockNone,
        }
    }
}
