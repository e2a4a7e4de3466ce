/*
 * Converts openDicom tags and data elements into the program's own tag definition and tag data
 * objects. ToDicomTagData resolves the element's tag through ToDicomTagDefinition. That method
 * checks DicomTags first and falls back to the openDicom global data element dictionary. Both
 * methods return null when a tag cannot be resolved.
 */
using openDicom.DataStructure;


namespace BasicsWinCtrl
{
    internal static class DicomOpenDicomExtensions
    {
        public static DicomTagDefinition ToDicomTagDefinition(this openDicom.DataStructure.Tag Tag)
        {
            DicomTagDefinition DicomTagDefinition = null;
            uint uiGroup = 0;
            uint uiElement = 0;
            // Both group and element must parse as hexadecimal uint, as the tag writes them; if
            // either fails, the method returns null without consulting any catalogue.
            if (uint.TryParse(Tag.Group, System.Globalization.NumberStyles.HexNumber, null, out uiGroup) && uint.TryParse(Tag.Element, System.Globalization.NumberStyles.HexNumber, null, out uiElement))
            {
                DicomTagDefinition = DicomTags.Tag(uiGroup, uiElement);
                if (DicomTagDefinition == null)
                {
                    // The global dictionary is shared state, so it is loaded here only when it is
                    // not yet assigned, and later calls reuse it.
                    if (!openDicom.Registry.DataElementDictionary.GlobalAssigned)
                        openDicom.Registry.DataElementDictionary.GlobalLoadDefault();
                    openDicom.Registry.DataElementDictionaryEntry DataElementDictionaryEntry = openDicom.Registry.DataElementDictionary.Global[Tag];
                    if (DataElementDictionaryEntry != null)
                        DicomTagDefinition = new DicomTagDefinition(uiGroup, uiElement, DataElementDictionaryEntry.VR.Name, DataElementDictionaryEntry.Description);
                }
            }

            return DicomTagDefinition;
        }

        public static DicomTagData ToDicomTagData(this openDicom.DataStructure.DataSet.DataElement DataElement)
        {
            DicomTagDefinition DicomTagDefinition = ToDicomTagDefinition(DataElement.Tag);
            if (DicomTagDefinition == null)
                return null;
            DicomTagData Data = new DicomTagData(DicomTagDefinition);
            // The value count decides the shape. Several values become an object array, and
            // strData is not assigned here. One value is stored directly and also as its string.
            // No values leave Data null.
            if (DataElement.Value.Count > 1)
                Data.Data = (object[])DataElement.Value.ToArray();
            else
                if (DataElement.Value.Count == 1)
                {
                    Data.Data = DataElement.Value[0];
                    Data.strData = Data.Data.ToString();
                }
                else
                    Data.Data = null;
            return Data;
        }
    }
}
