using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Marks an image tool whose stretch factor changes are passed on to the image and the other tools.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ImageToolStretchFactorProviderAttribute : Attribute
    {
    }
}
