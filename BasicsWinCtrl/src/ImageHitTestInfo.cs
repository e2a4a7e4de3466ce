using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// What lies under a control location of an image view: the image location and its colour.
    /// </summary>
    public class ImageHitTestInfo
    {
        /// <summary>
        /// False when the location is outside the image (or there is no image).
        /// </summary>
        public bool Valid;
        /// <summary>
        /// Location in image pixel coordinates.
        /// </summary>
        public PointF ImageLocation;
        public Color64 Color64;
    }
}
