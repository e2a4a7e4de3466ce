namespace BasicsWinCtrl
{
    /// <summary>
    /// Result of a Hough shape refinement (IHoughShapeRefinement.Refine): the refined shapes.
    /// </summary>
    public class HoughShapeRefinementData
    {
        public object[] Shapes;
    }
}
