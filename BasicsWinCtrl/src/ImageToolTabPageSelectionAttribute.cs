using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Marks an image tool whose tab page, when shown, selects the given toolbar tool.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ImageToolTabPageSelectionAttribute : Attribute
    {
        /// <summary>
        /// Full name of the toolbar tool type to select.
        /// </summary>
        public readonly string PreferredBarToolTypeFullName;

        public ImageToolTabPageSelectionAttribute(Type PreferredBarToolType)
        {
            PreferredBarToolTypeFullName = PreferredBarToolType != null ? PreferredBarToolType.FullName : string.Empty;
        }
    }
}
