/*
 * Maps each report image to the lower-case name used in report texts. The switch covers all eight
 * defined values, and anything else falls through to the enum's own text.
 */
namespace BasicsWinCtrl
{
  /// <summary>
  /// Display names of the report images.
  /// </summary>
  public static class BitmapManagedDocumentImagesExtensions
  {
    public static string DisplayName(this BitmapManagedDocumentImages Image)
    {
      switch (Image)
      {
        case BitmapManagedDocumentImages.Histogram: return "histogram";
        case BitmapManagedDocumentImages.IsoMap: return "iso map";
        case BitmapManagedDocumentImages.IsoMapClusterStatistics: return "iso map cluster statistics";
        case BitmapManagedDocumentImages.IsoLines: return "iso lines";
        case BitmapManagedDocumentImages.Surface3D: return "3D surface";
        case BitmapManagedDocumentImages.ProfileCenterHorizontal: return "horizontal center profile";
        case BitmapManagedDocumentImages.ProfileCenterVertical: return "vertical center profile";
        case BitmapManagedDocumentImages.ProfileUserDefined: return "user defined profile";
      }
      // This is reached only by undefined values, such as a cast integer. The value 99 comes back
      // as "99".
      return Image.ToString();
    }
  }
}
