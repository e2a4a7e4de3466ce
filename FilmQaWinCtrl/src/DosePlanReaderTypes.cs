using System;
using BasicsWinCtrl;

namespace FilmQaWinCtrl
{
    /// <summary>
    /// The readers of dose plans: the DICOM reader type (an <see cref="IDicom"/>) that reads RT-Dose planes.
    /// </summary>
    public static class DosePlanReaderTypes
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
                    throw new ArgumentException("DosePlanReaderTypes.DicomType: Type '" + value.FullName + "' does not implement '" + typeof(IDicom).FullName + "'.");
                DicomType_ = value;
            }
        }
    }
}
