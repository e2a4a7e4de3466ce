using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Object that holds a <see cref="BitmapComparerParameter"/> (the parameter's Owner).
    /// </summary>
    public interface IBitmapComparerParameterRef
    {
        BitmapComparerParameter Parameter { get; set; }
        event EventHandler ParameterChanged;
    }
}
