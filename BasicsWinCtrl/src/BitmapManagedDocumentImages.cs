namespace BasicsWinCtrl
{
  /// <summary>
  /// The images a BitmapManagedDocumentor can put into a report of an image.
  /// </summary>
  public enum BitmapManagedDocumentImages
  {
    Histogram,
    IsoMap,
    IsoMapClusterStatistics,
    IsoLines,
    Surface3D,
    ProfileCenterHorizontal,
    ProfileCenterVertical,
    ProfileUserDefined,
  }
}
