using System;
using BasicsWinCtrl;

namespace FilmQaWinCtrl
{
    /// <summary>
    /// Header of a treatment: the DICOM reader type (an <see cref="IDicom"/>) that reads the header tags of treatment files.
    /// </summary>
    public class TreatmentHeader
    {
        private static Type DicomType_;

        /// <summary>
        /// Only types implementing <see cref="IDicom"/>, or null, are accepted; anything else
        /// throws and keeps the previous type.
        /// </summary>
        public static Type DicomType
        {
            get { return DicomType_; }
            set
            {
                if (value != null && !typeof(IDicom).IsAssignableFrom(value))
                    throw new ArgumentException("TreatmentHeader.DicomType: Type '" + value.FullName + "' does not implement '" + typeof(IDicom).FullName + "'.");
                DicomType_ = value;
            }
        }
    }
}
