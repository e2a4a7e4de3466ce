namespace BasicsWinCtrl
{
    /// <summary>
    /// How an image view fits the image into its client area: not at all, the whole image, the
    /// width, the height, or stretched to the area (aspect ratio not kept).
    /// </summary>
    public enum BitmapManagedTool_AutoFitModes
    {
        None,
        FullImage,
        Width,
        Height,
        Stretch,
    }
}
