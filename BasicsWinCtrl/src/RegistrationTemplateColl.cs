/*
 * Saves and loads arrays of registration templates as files, either through a file dialog or for a
 * given path. The dialog overloads remember the last chosen name in a static field shared by
 * saving and loading, then call the path overloads. The path overloads catch every exception, wrap
 * it with the file name and hand it to er.
 */
using System;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Files of registration templates: a file holds an array of templates.
    /// </summary>
    public static class RegistrationTemplateColl
    {
        private const string FileFilter = "Registration templates (*.rgt)|*.rgt|All files (*.*)|*.*";
        private static string FileNameLast;

        /// <summary>
        /// Saves the templates to a file the user picks; errors go to er.
        /// </summary>
        public static bool Serialize(RegistrationTemplate[] RegistrationTemplates, IExceptionRequester er)
        {
            using (SaveFileDialog sfd = new SaveFileDialog { Filter = FileFilter, Title = "Save registration template", FileName = FileNameLast ?? string.Empty })
            {
                // Cancelling returns false and leaves FileNameLast unchanged.
                if (sfd.ShowDialog() != DialogResult.OK) return false;
                FileNameLast = sfd.FileName;
                return Serialize(RegistrationTemplates, sfd.FileName, er);
            }
        }

        public static bool Serialize(RegistrationTemplate[] RegistrationTemplates, string FileName, IExceptionRequester er)
        {
            try
            {
                // A null array is written as an empty one.
                RecurSerializable.SerializeToFile(FileName, RegistrationTemplates ?? new RegistrationTemplate[0]);
                return true;
            }
            catch (Exception exc)
            {
                // With er null the error is dropped, and only the false result reports it.
                er?.ExceptionRequest(new Exception("RegistrationTemplateColl.Serialize: Unable to save registration templates to '" + FileName + "'.", exc));
                return false;
            }
        }

        /// <summary>
        /// The templates of a file the user picks, or null.
        /// </summary>
        public static RegistrationTemplate[] Deserialize(IExceptionRequester er)
        {
            using (OpenFileDialog ofd = new OpenFileDialog { Filter = FileFilter, Title = "Open registration template", FileName = FileNameLast ?? string.Empty })
            {
                // Cancelling returns null, the same result as a failed read.
                if (ofd.ShowDialog() != DialogResult.OK) return null;
                FileNameLast = ofd.FileName;
                return Deserialize(ofd.FileName, er);
            }
        }

        public static RegistrationTemplate[] Deserialize(string FileName, IExceptionRequester er)
        {
            try
            {
                // Also returns null when the file holds something other than a
                // RegistrationTemplate array.
                return RecurSerializable.DeserializeFromFile(FileName) as RegistrationTemplate[];
            }
            catch (Exception exc)
            {
                er?.ExceptionRequest(new Exception("RegistrationTemplateColl.Deserialize: Unable to read registration templates from '" + FileName + "'.", exc));
                return null;
            }
        }
    }
}
