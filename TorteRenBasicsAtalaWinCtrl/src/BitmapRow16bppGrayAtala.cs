/*
 * Exposes one 16-bit gray scanline acquired from a pixel accessor as a row, and releases that
 * scanline when the row is disposed.
 */
using Atalasoft.Imaging.Memory;

namespace BasicsWinCtrl
{
    public class BitmapRow16bppGrayAtala : BitmapRow16bppGray
    {
        PixelAccessor PixelAccessor;
        public BitmapRow16bppGrayAtala(PixelAccessor PixelAccessor, int RowIndex) : base(PixelAccessor.AcquireScanline(RowIndex))
        {
            this.PixelAccessor = PixelAccessor;
        }

        public override void Dispose()
        {
            if (this.PixelAccessor != null)
            {
                try
                {
                    // Errors from the release are swallowed so that base.Dispose still runs, and
                    // clearing the field makes a second Dispose skip the release.
                    this.PixelAccessor.ReleaseScanline();
                    this.PixelAccessor = null;
                }
                catch { }
            }
            base.Dispose();
        }
    }
}
