namespace BasicsWinCtrl
{
  /// <summary>
  /// Control of a conditioned blob detector (BlobDetectorComposite).
  /// </summary>
  public class BlobDetectorCompositeWinCtrl : BaseControl
  {
    /// <summary>
    /// Which stage of the detection the image view shows: the original image, the filtered image
    /// or the filtered image mapped to grey.
    /// </summary>
    public enum BitmapManagedDisplayModes
    {
      Unchanged,
      Filtered,
      Mapped,
    }
  }
}
