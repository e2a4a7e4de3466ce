namespace BasicsWinCtrl
{
    /// <summary>
    /// Property-grid editor of a parametric surface (IParametricSurface3D): a drop-down of the
    /// classes that implement it.
    /// </summary>
    public class IParametricSurface3DEditor : ColorArray.UnitsEditor
    {
    }
}
