namespace BasicsWinCtrl
{
  /// <summary>
  /// A report generator for one image.
  /// </summary>
  public interface IBitmapManagedDocumentor
  {
    BitmapManaged BitmapManaged { get; set; }
  }
}
