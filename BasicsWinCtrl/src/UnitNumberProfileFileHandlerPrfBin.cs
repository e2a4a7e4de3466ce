using Basics;
using System.ComponentModel;
using System.IO;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Reads and writes IUnitNumberProfile from to files with binary data format.
    /// </summary>
    [DisplayName("Binary profile")]
    [FileExtension("PrfBin")]
    [DisplayIconName("DoseProfile")]

    public class UnitNumberProfileFileHandlerPrfBin : IFileHandler<IUnitNumberProfile>
    {
        /// <summary>
        /// Appended to any file name whose extension differs from this one, compared
        /// case-insensitively, so a name without it is completed before reading or writing.
        /// </summary>
        private const string Ext = ".prfbin";

        public IPathManager PathManager { get { return FileDialogs.PathManagerUnitNumberProfile; } }

        public FileReader<IUnitNumberProfile> Reader
        {
            get { return new FileReader<IUnitNumberProfile>(Read); }
        }

        public FileWriter<IUnitNumberProfile> Writer
        {
            get { return new FileWriter<IUnitNumberProfile>(Write); }
        }

        public IUnitNumberProfile Read(string FileName)
        {
            // The name is extended rather than replaced, so "a.txt" becomes "a.txt.prfbin" and the
            // file read is not the one named.
            if (Path.GetExtension(FileName).ToLower() != Ext)
                FileName += Ext;

            // The "as" cast yields null when the file holds some other type, so callers must
            // handle a null profile.
            return RecurSerializable.DeserializeFromFile(FileName) as IUnitNumberProfile;
        }

        public void Write(IUnitNumberProfile UnitNumberProfile, string FileName)
        {
            if (Path.GetExtension(FileName).ToLower() != Ext)
                FileName += Ext;

            RecurSerializable.SerializeToFile(FileName, UnitNumberProfile);
        }
    }
}
