using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>Icons of the <see cref="UpdateDataModes"/> (the sensitivity view's start/cancel button and menu).</summary>
    public static class UpdateDataModesExtensions
    {
        /// <summary>
        /// Cancel: the cancel icon; Active (start the update now): the green lightning; Manual: the grey
        /// lightning; Automatic: the refresh arrows. Other values get the empty icon.
        /// </summary>
        public static Bitmap ToIconBitmap(this UpdateDataModes Mode, IconSize Size)
        {
            switch (Mode)
            {
                case UpdateDataModes.Cancel: return Resources.Icons.PreDef.Cancel.ToBitmap(Size);
                case UpdateDataModes.Active: return Resources.Icons.PreDef.LightningGreen.ToBitmap(Size);
                case UpdateDataModes.Manual: return Resources.Icons.PreDef.LightningGray.ToBitmap(Size);
                case UpdateDataModes.Automatic: return Resources.Icons.PreDef.Refresh.ToBitmap(Size);
                default: return Resources.Icons.PreDef.Empty.ToBitmap(Size);
            }
        }
    }
}
