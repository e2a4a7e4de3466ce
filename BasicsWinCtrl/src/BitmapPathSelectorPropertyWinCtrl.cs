namespace BasicsWinCtrl
{
    /// <summary>
    /// Control for the properties of a <see cref="BitmapPathSelector"/>.
    /// </summary>
    public class BitmapPathSelectorPropertyWinCtrl : BaseControl
    {
        /// <summary>Rotation steps of the path: m for negative, p for positive angles (degree).</summary>
        public enum Angles
        {
            m045,
            m090,
            m135,
            m180,
            p045,
            p090,
            p135,
            p180,
        }
    }
}
