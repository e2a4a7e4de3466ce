using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Marks an image tool that owns the mouse while selected: selecting it unselects the other exclusive tools.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ImageToolExclusiveAttribute : Attribute
    {
    }
}
