using System;
using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Tool tip text of an image location; handlers may add lines to it.
    /// </summary>
    public class ImageToolTipEventArgs : EventArgs
    {
        /// <summary>
        /// Pixel location in the image.
        /// </summary>
        public Point Location;
        public string ToolTipText = string.Empty;
    }
}
