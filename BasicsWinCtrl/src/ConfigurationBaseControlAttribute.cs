using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Configuration of a control kept in files: the name shown to the user, the file extension
    /// and the number of configurations remembered in the history.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ConfigurationBaseControlAttribute : Attribute
    {
        public readonly string Name;
        public readonly string FileExtension;
        public readonly int HistoryLength;

        public ConfigurationBaseControlAttribute(string Name, string FileExtension, int HistoryLength)
        {
            this.Name = Name;
            this.FileExtension = FileExtension;
            this.HistoryLength = HistoryLength;
        }
    }
}
