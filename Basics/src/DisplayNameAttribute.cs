/*
 * Declares four attributes, each storing one string in a public readonly field set by its
 * constructor. The icon name and one short name apply to classes; the display name and a separate
 * short name apply to interfaces.
 */
using System;

namespace Basics
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DisplayIconNameAttribute : Attribute
    {
        public readonly string IconName;
        public DisplayIconNameAttribute(string IconName)
        {
            this.IconName = IconName;
        }
    }

    [AttributeUsage(AttributeTargets.Interface)]
    public class DisplayNameInterfaceAttribute : Attribute
    {
        public readonly string DisplayName;
        public DisplayNameInterfaceAttribute(string DisplayName)
        {
            this.DisplayName = DisplayName;
        }
    }

    /// <summary>
    /// Interface counterpart of DisplayShortNameAttribute; because of the AttributeUsage targets,
    /// the compiler rejects either one on the other kind of type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public class DisplayShortNameInterfaceAttribute : Attribute
    {
        public readonly string DisplayShortName;
        public DisplayShortNameInterfaceAttribute(string DisplayShortName)
        {
            this.DisplayShortName = DisplayShortName;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DisplayShortNameAttribute : Attribute
    {
        public readonly string DisplayShortName;
        public DisplayShortNameAttribute(string DisplayShortName)
        {
            this.DisplayShortName = DisplayShortName;
        }
    }
}
