using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Image tool that works on a <see cref="BitmapManaged"/>.
    /// </summary>
    public interface IBitmapManagedTool : IImageTool
    {
        BitmapManaged BitmapManaged { get; set; }
        event EventHandler BitmapManagedChanged;
    }
}
