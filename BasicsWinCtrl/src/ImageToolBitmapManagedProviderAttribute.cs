using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Marks an image tool that may replace the edited image (the editor listens to its BitmapManagedChanged).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ImageToolBitmapManagedProviderAttribute : Attribute
    {
    }
}
