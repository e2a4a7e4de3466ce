namespace BasicsWinCtrl
{
  /// <summary>
  /// Marks a report generator that keeps the settings of its image views serialized in memory.
  /// </summary>
  public interface IBitmapManagedDocumentorMem
  {
  }
}
