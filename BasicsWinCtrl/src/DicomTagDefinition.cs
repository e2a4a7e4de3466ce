/*
 * Describes a DICOM tag by its group and element numbers, value representation and name, with text
 * forms for display and logging. Clone goes through the copy constructor. Ordering is by group,
 * then element, ignoring VR and name, so tags with equal numbers compare as equal even when their
 * names differ.
 */
using System;

namespace BasicsWinCtrl
{
    public class DicomTagDefinition : ICloneable, IComparable
    {
        public UInt32 GroupId;
        public UInt32 ElementId;
        public string VR;
        public string Name;

        static public string ToStringConverter(DicomTagDefinition Tag)
        {
            return "Tag '" + Tag.Name + "' (" + Tag.GroupHex + "," + Tag.ElementHex + ")";
        }

        public DicomTagDefinition(UInt32 GroupId, UInt32 ElementId, string VR, string Name)
        {
            this.GroupId = GroupId;
            this.ElementId = ElementId;
            this.VR = VR;
            this.Name = Name;
        }
        public DicomTagDefinition(DicomTagDefinition From)
            : this(From.GroupId, From.ElementId, From.VR, From.Name)
        {
        }

        public string GroupHex
        {
            get
            {
                // Hex digits are uppercase and padded to at least four, e.g. group 16 gives
                // "0010"; values over 0xFFFF keep all their digits.
                return GroupId.ToString("X").PadLeft(4, '0');
            }
        }
        public string ElementHex
        {
            get
            {
                return ElementId.ToString("X").PadLeft(4, '0');
            }
        }

        public override string ToString()
        {
            // Unlike GroupHex, this hex is lowercase and unpadded, e.g. 16 gives 0x10.
            return "GroupId=" + GroupId.ToString() + "(0x" + Convert.ToString(GroupId, 16) + ")"
                + ".ElementId=" + ElementId.ToString() + "(0x" + Convert.ToString(ElementId, 16) + ")"
                + ".VR=" + VR
                + ".Name=" + Name;
        }


        public virtual object Clone()
        {
            return new DicomTagDefinition(this);
        }

        public virtual int CompareTo(object obj)
        {
            DicomTagDefinition Obj = obj as DicomTagDefinition;
            if (Obj == null)
                return -1;
            int Res = GroupId.CompareTo(Obj.GroupId);
            if (Res != 0)
                return Res;
            else
                return ElementId.CompareTo(Obj.ElementId);
        }
    }

}
