using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Description text of an enum member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class descStrAttribute : Attribute
    {
        public readonly string Description;

        public descStrAttribute(string Description)
        {
            this.Description = Description;
        }
    }
}
