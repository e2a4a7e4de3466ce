/*
 * Exposes one 64-bit ARGB scanline acquired from a PixelAccessor as a row. Disposal looks up the
 * accessor's Owner property through reflection, including non-public members, and disposes the
 * accessor only when that owner is PixelMemory that is not disposed yet.
 */
using System.Reflection;

using Atalasoft.Imaging.Memory;

namespace BasicsWinCtrl
{
    public class BitmapRow64bppARGBAtala : BitmapRow64bppARGB
    {
        PixelAccessor PixelAccessor;
        public BitmapRow64bppARGBAtala(PixelAccessor PixelAccessor, int RowIndex) : base(PixelAccessor.AcquireScanline(RowIndex))
        {
            this.PixelAccessor = PixelAccessor;
        }

        public override void Dispose()
        {
            if (this.PixelAccessor != null)
            {
                try
                {
                    // Without an Owner property the accessor is left undisposed, and exceptions
                    // are swallowed so that the base row is still disposed.
                    PropertyInfo PropertyInfo_Owner = typeof(PixelAccessor).GetProperty("Owner", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    if (PropertyInfo_Owner != null)
                    {
                        PixelMemory PixelMemory = PropertyInfo_Owner.GetValue(this.PixelAccessor) as PixelMemory;
                        if(PixelMemory != null && !PixelMemory.Disposed) this.PixelAccessor.Dispose(); // It was causing problems when releasing scanline after the original PixelMemory was disposed.
                    }
                    this.PixelAccessor = null;
                }
                catch { }
            }
            base.Dispose();
        }
    }
}
