namespace BasicsWinCtrl
{
    /// <summary>
    /// One point of a scanner colour calibration: the colour read from the scan (xVal) and the
    /// reference colour it stands for (yRef).
    /// </summary>
    public class ColorCalibrationPoint
    {
        public ColorF xVal;
        public ColorF yRef;
    }
}
