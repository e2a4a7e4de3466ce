using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Event data of ITwain.AcquiredImage: the image received by one transfer.
    /// </summary>
    public class ImageTransferEventArgs : EventArgs
    {
        /// <summary>
        /// The transferred image.
        /// </summary>
        public BitmapManaged BitmapManaged { get; set; }
    }
}
