namespace BasicsWinCtrl
{
    /// <summary>
    /// A tool control added to the registration and result tabs gets the registration control
    /// and the result controls through this interface.
    /// </summary>
    public interface IBitmapManagedRegistrationWinCtrlObjects
    {
        BitmapManagedRegistrationWinCtrl BitmapManagedRegistrationWinCtrl { get; set; }
        BitmapManagedComparerHistogramWinCtrl BitmapManagedComparerHistogramWinCtrl { get; set; }
        BitmapManagedComparerAreaHistogramWinCtrl BitmapManagedComparerAreaHistogramWinCtrl { get; set; }
        BitmapManagedComparerIsoLinesWinCtrl BitmapManagedComparerIsoLinesWinCtrl { get; set; }
        BitmapManagedComparerIsoMapWinCtrl BitmapManagedComparerIsoMapWinCtrl { get; set; }
        BitmapManagedComparerSurface3DWinCtrl BitmapManagedComparerSurface3DWinCtrl { get; set; }
        BitmapManagedComparerProfileWinCtrl BitmapManagedComparerProfileWinCtrl { get; set; }
        BitmapManagedComparerPassingRateVsParameterWinCtrl BitmapManagedComparerPassingRateVsParameterWinCtrl { get; set; }
        BitmapManagedComparerNoiseWinCtrl BitmapManagedComparerNoiseWinCtrl { get; set; }
        BitmapManagedComparerAutoSearchWinCtrl BitmapManagedComparerAutoSearchWinCtrl { get; set; }
        BitmapManagedComparerSensitivityWinCtrl BitmapManagedComparerSensitivityWinCtrl { get; set; }
        /// <summary>
        /// The path profiled by the profile comparison.
        /// </summary>
        BitmapPathSelector BitmapPathSelector { get; set; }
    }
}
