/*
 * Holds one 48-bit RGB scanline acquired from a pixel accessor as a row. On disposal it reads the
 * accessor's Owner property by reflection, public or not, and disposes the accessor only if that
 * owner is pixel memory that is not yet disposed.
 */
using System.Reflection;

using Atalasoft.Imaging.Memory;

namespace BasicsWinCtrl
{
    public class BitmapRow48bppRGBAtala : BitmapRow48bppRGB
    {
        PixelAccessor PixelAccessor;
        public BitmapRow48bppRGBAtala(PixelAccessor PixelAccessor, int RowIndex) : base(PixelAccessor.AcquireScanline(RowIndex))
        {
            this.PixelAccessor = PixelAccessor;
        }

        public override void Dispose()
        {
            if (this.PixelAccessor != null)
            {
                try
                {
                    // If no Owner property is found, the accessor is dropped without being
                    // disposed, and any exception is swallowed so that base.Dispose still runs.
                    PropertyInfo PropertyInfo_Owner = typeof(PixelAccessor).GetProperty("Owner", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    if (PropertyInfo_Owner != null)
                    {
                        PixelMemory PixelMemory = PropertyInfo_Owner.GetValue(this.PixelAccessor) as PixelMemory;
                        if(PixelMemory != null && !PixelMemory.Disposed) this.PixelAccessor.Dispose(); // It was causing problems when releasing scanline after the original PixelMemory was disposed.
                    }
                    // The field is cleared whether or not the accessor was disposed, so a second
                    // Dispose skips this block.
                    this.PixelAccessor = null;
                }
                catch { }
            }
            base.Dispose();
        }
    }
}
