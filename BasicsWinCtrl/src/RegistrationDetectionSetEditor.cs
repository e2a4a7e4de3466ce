namespace BasicsWinCtrl
{
    /// <summary>
    /// Property-grid editor of a detection set comparer (IRegistrationDetectionSetComparer): a
    /// drop-down of the classes that implement it.
    /// </summary>
    public class RegistrationDetectionSetEditor : ColorArray.UnitsEditor
    {
    }
}
