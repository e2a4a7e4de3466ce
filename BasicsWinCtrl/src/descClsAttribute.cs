using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Description, display name and category of a type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
    public class descClsAttribute : Attribute
    {
        public readonly string Description;
        public readonly string DisplayName;
        public readonly string Category;

        /// <summary>
        /// Only Description is required. DisplayName and Category stay null when omitted.
        /// </summary>
        public descClsAttribute(string Description, string DisplayName = null, string Category = null)
        {
            this.Description = Description;
            this.DisplayName = DisplayName;
            this.Category = Category;
        }
    }
}
