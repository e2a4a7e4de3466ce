using System.ComponentModel;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Event data of ITwain.AcquireStarting: the image information of the coming transfer; setting
    /// Cancel stops the transfer before it starts.
    /// </summary>
    public class CancelTransferEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Pixel format, resolution and frame of the image about to be transferred.
        /// </summary>
        public ImageInfo ImageInfo { get; set; }
    }
}
