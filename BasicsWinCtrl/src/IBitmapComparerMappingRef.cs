using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Object that holds an <see cref="IBitmapComparerMapping"/>.
    /// </summary>
    public interface IBitmapComparerMappingRef
    {
        IBitmapComparerMapping BitmapComparerMapping { get; set; }
        event EventHandler BitmapComparerMappingChanged;
    }
}
