namespace BasicsWinCtrl
{
    /// <summary>
    /// Holder of the property-grid editor of grid smoother functions (IGridSmootherFunction).
    /// </summary>
    public class GridSmootherFunction
    {
        /// <summary>
        /// Edits the function's parameters in a modal dialog (see CLS_HoughShapeRefinement).
        /// </summary>
        public class ParametersEditor : CLS_HoughShapeRefinement.ParametersEditor
        {
        }
    }
}
