using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Marks an image tool whose tab page, when shown, unselects the selected toolbar tool.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ImageToolExclusiveTabPageAttribute : Attribute
    {
    }
}
