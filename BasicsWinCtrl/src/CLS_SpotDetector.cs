namespace BasicsWinCtrl
{
    /// <summary>
    /// Holder of the property-grid editor of spot detectors (ISpotDetector).
    /// </summary>
    public class CLS_SpotDetector
    {
        /// <summary>
        /// Edits the detector's parameters in a modal dialog (see CLS_HoughShapeRefinement).
        /// </summary>
        public class ParametersEditor : CLS_HoughShapeRefinement.ParametersEditor
        {
        }
    }
}
