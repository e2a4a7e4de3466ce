namespace BasicsWinCtrl
{
    /// <summary>
    /// Marks the controls that show the comparison of a reference and a registered client image.
    /// </summary>
    public interface IBitmapManagedComparer
    {
    }
}
