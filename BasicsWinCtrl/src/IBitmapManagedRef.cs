using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// An object showing or editing one BitmapManaged.
    /// </summary>
    public interface IBitmapManagedRef
    {
        BitmapManaged BitmapManaged { get; set; }
        event EventHandler BitmapManagedChanged;
    }
}
