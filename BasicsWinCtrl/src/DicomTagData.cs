/*
 * Pairs a DICOM tag definition with a value object and its text form. Copy, clone and ordering
 * extend the base versions, and ordering compares the text only when group and element match.
 */
using System;

namespace BasicsWinCtrl
{
    public class DicomTagData : DicomTagDefinition, ICloneable, IComparable
    {
        public object Data;
        public string strData;
        public object DataInternal;

        public DicomTagData(DicomTagDefinition Tag, object Data, string strData)
            : base(Tag)
        {
            this.Data = Data;
            this.strData = strData;
        }
        public DicomTagData(DicomTagDefinition Tag)
            : base(Tag)
        {
        }
        /// <summary>
        /// Data is copied by reference, so a clone shares the same value object with its source.
        /// </summary>
        public DicomTagData(DicomTagData From)
            : this(From, From.Data, From.strData)
        {
        }

        public override string ToString()
        {
            return base.ToString() + ".Data=" + strData;
        }


        public override object Clone()
        {
            return new DicomTagData(this);
        }

        public override int CompareTo(object obj)
        {
            DicomTagData Obj = obj as DicomTagData;
            // A plain definition or any other type yields -1.
            if (Obj == null)
                return -1;
            int Res = base.CompareTo(Obj);
            if (Res != 0)
                return Res; // if object are not equal by base-class comparison
            else
                return string.Compare(strData, Obj.strData);
        }
    }

}
