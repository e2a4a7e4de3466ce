namespace BasicsWinCtrl
{
    /// <summary>
    /// What a sensitivity batch varies from run to run.
    /// </summary>
    public enum BitmapManagedComparerSensitivityBatchModes
    {
        BitmapComparerMappingType,
        BitmapComparerMappingParameter,
        DataGeneratorType,
        DataGeneratorParameter,
        BitmapConvolutionFilterType,
        BitmapConvolutionFilterParameter,
        BitmapInterpolationMode,
        SensitivitySamplesPerParameter,
    }
}
