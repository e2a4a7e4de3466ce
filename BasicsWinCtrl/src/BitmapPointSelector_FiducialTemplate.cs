namespace BasicsWinCtrl
{
    /// <summary>
    /// The template of a fiducial: a point selector of type <see cref="BitmapPointSelector.PointTypes.FiducialTemplate"/>
    /// whose region is the template region.
    /// </summary>
    public class BitmapPointSelector_FiducialTemplate : BitmapPointSelector
    {
        public BitmapPointSelector_FiducialTemplate()
        {
            PointType = PointTypes.FiducialTemplate;
        }
    }
}
