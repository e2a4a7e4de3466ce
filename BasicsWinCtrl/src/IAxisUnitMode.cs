using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Object showing image axis values in a selectable <see cref="AxisUnitModes">axis unit</see>.
    /// </summary>
    public interface IAxisUnitMode
    {
        AxisUnitModes AxisUnitMode { get; set; }
        event EventHandler AxisUnitModeChanged;
    }
}
