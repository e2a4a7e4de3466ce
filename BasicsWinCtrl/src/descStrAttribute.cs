using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Description, display name and category of an enum member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class descStrAttribute : Attribute
    {
        public readonly string Description;
        public readonly string DisplayName;
        public readonly string Category;

        /// <summary>
        /// DisplayName and Category stay null when not given; nothing here falls back to
        /// Description for them.
        /// </summary>
        public descStrAttribute(string Description, string DisplayName = null, string Category = null)
        {
            this.Description = Description;
            this.DisplayName = DisplayName;
            this.Category = Category;
        }
    }
}
