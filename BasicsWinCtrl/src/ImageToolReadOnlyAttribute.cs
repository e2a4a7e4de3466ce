using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Marks an image tool that stays enabled while the editor is read only (the tool does not change the image).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ImageToolReadOnlyAttribute : Attribute
    {
    }
}
