/*
 * Reads DICOM streams through the imaging library's codec. ParseTags and ParseTagsAvailable read
 * header tags with a DicomHeaderParser, and Read decodes all frames into BitmapManagedAtala
 * bitmaps labelled with a resolution from the pixel spacing and with either a relative or an
 * absolute Gy dose range. The static constructor caches the tag definitions those methods use and
 * registers the DICOM decoder, and each instance must pass a license check. Each of those three
 * methods makes its own parser on the given stream and disposes it in finally, and on an exception
 * it calls ExceptionRequest and returns null.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Drawing;
using System.Globalization;

using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.Codec.Dicom;

using Basics;
using BasicsWinCtrl;

namespace BasicsWinCtrl
{
    [LicenseProvider(typeof(BaseLicenseProvider))]
    public class DicomAtala : ObjectBase, IDicom
    {
        private const string strTagNameDefault = "N/A";
        /// <summary>
        /// This is passed as the second argument of every header-parser lookup in this class, so
        /// all reads use the same value there.
        /// </summary>
        private const uint TagOrder = 0;
        private static DicomTagDefinition TagDef_PixelSpacing, TagDef_DoseUnits, TagDef_DoseScaling, TagDef_BitsAllocated;
        private static string DoseUnit_GY;
        /// <summary>
        /// Runs once before the class is first used. The four tag definitions are looked up by
        /// name, and a DicomDecoder is added to the library's registered decoders so that the
        /// ImageCollection in Read can decode the frames.
        /// </summary>
        static DicomAtala()
        {
            TagDef_PixelSpacing = DicomTags.Tag("Pixel Spacing");
            TagDef_DoseUnits = DicomTags.Tag("Dose Units");
            TagDef_DoseScaling = DicomTags.Tag("Dose Grid Scaling");
            TagDef_BitsAllocated = DicomTags.Tag("Bits Allocated");
            DoseUnit_GY = "GY";

            RegisteredDecoders.Decoders.Add(new DicomDecoder());
        }
        public DicomAtala()
        {
            // The license comes from the provider named in the LicenseProvider attribute.
            // Construction succeeds only when its key equals the string form of this type's GUID;
            // otherwise an exception naming the type is thrown.
            if (System.ComponentModel.LicenseManager.Validate(typeof(DicomAtala), this).LicenseKey.CompareTo(typeof(DicomAtala).GUID.ToString()) != 0)
            {
                throw new Exception(new System.Text.StringBuilder().Append("License for '").Append(this.GetType().FullName).Append("' was not granted.").ToString());
            }
        }

        public IBitmapF[] ReadF(System.IO.Stream Stream)
        {
            return null;
        }

        public DicomTagData[] ParseTags(Stream Stream, params DicomTagDefinition[] TagsRequested)
        {
            DicomHeaderParser dicomHeaderParser = new DicomHeaderParser(Stream);
            // The result is positional: entry i answers TagsRequested[i], and a null definition
            // leaves a null entry.
            DicomTagData[] tdRays = new DicomTagData[TagsRequested.Length];
            try
            {
                for (int iIndex = 0; iIndex < TagsRequested.Length; iIndex++)
                {
                    DicomTagDefinition tag = TagsRequested[iIndex];
                    if (tag != null)
                    {
                        DicomTagData dtItem = new DicomTagData(tag);

                        dtItem.VR = dicomHeaderParser.GetDataType(tag.GroupId, TagOrder, tag.ElementId);
                        dtItem.strData = dicomHeaderParser.GetUnicodeString(tag.GroupId, TagOrder, tag.ElementId, 0);

                        // The value representation picks the typed reader. Float and decimal types
                        // go through GetDouble and signed ones through GetSignedLong, while US,
                        // UL, IS and every unlisted code fall to GetUnsignedLong; the text form
                        // read above is kept in every case.
                        switch (dtItem.VR)
                        {
                            case "DA":
                            case "DT":
                            case "TM":
                                DateTime DateTime;
                                // Date and time text is tried against the listed exact patterns in
                                // the invariant culture, then with a general culture-dependent
                                // parse. If both fail, Data is not set for this tag.
                                if (DateTime.TryParseExact(dtItem.strData, new string[] { "yyyyMMdd", "yyyyMMddHHmmss", "yyyyMMddHHmmss.FFFFFF", "yyyyMMddHHmm", "HHmmss", "HHmmss.FFFFFF", "HHmm" }, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out DateTime) || DateTime.TryParse(dtItem.strData, out DateTime)) dtItem.Data = DateTime; break;
                            case "FL":
                            case "FD":
                            case "DS":
                            case "OF":
                                dtItem.Data = dicomHeaderParser.GetDouble(tag.GroupId, TagOrder, tag.ElementId, 0); break;
                            case "SS":
                            case "SL":
                                dtItem.Data = dicomHeaderParser.GetSignedLong(tag.GroupId, TagOrder, tag.ElementId, 0); break;
                            case "US":
                            case "UL":
                            case "IS":
                            default:
                                dtItem.Data = dicomHeaderParser.GetUnsignedLong(tag.GroupId, TagOrder, tag.ElementId, 0); break;
                        }
                        tdRays[iIndex] = dtItem;
                    }
                }
                return tdRays;
            }
            catch (Exception e) { base.ExceptionRequest("DicomAtala.ParseTags: Exception parsing dicom stream.", e); return null; }
            finally { dicomHeaderParser.Dispose(); }
        }

        /// <summary>
        /// Lists every tag the header holds, group by group, in the order the parser returns them.
        /// Pairs unknown to the dictionary get a placeholder definition with an empty string and
        /// the name "N/A".
        /// </summary>
        public DicomTagDefinition[] ParseTagsAvailable(Stream Stream)
        {
            DicomHeaderParser dicomHeaderParser = new DicomHeaderParser(Stream);
            try
            {
                List<DicomTagDefinition> ltRays = new List<DicomTagDefinition>();
                uint[] uiGroupIds = dicomHeaderParser.GetGroups();

                for (int iIndexGroup = 0; iIndexGroup < uiGroupIds.Length; iIndexGroup++)
                {
                    uint[] uiTagIds = dicomHeaderParser.GetTags(uiGroupIds[iIndexGroup], TagOrder);

                    for (int iIndexTag = 0; iIndexTag < uiTagIds.Length; iIndexTag++)
                    {                        
                        DicomTagDefinition TagDefinition = DicomTags.Tag(uiGroupIds[iIndexGroup], uiTagIds[iIndexTag]);
                        if (TagDefinition == null) TagDefinition = new DicomTagDefinition(uiGroupIds[iIndexGroup], uiTagIds[iIndexTag], string.Empty, strTagNameDefault);

                        ltRays.Add(TagDefinition);
                    }
                }
                return ltRays.ToArray();
            }
            catch (Exception e) { base.ExceptionRequest("DicomAtala.ParseTagsAvailable: Exception parsing dicom stream.", e); return null; }
            finally { dicomHeaderParser.Dispose(); }
        }

        /// <summary>
        /// Header values and frames come from two readers over the same stream: the header parser
        /// is created first, then the ImageCollection decodes the frames, one output bitmap per
        /// frame.
        /// </summary>
        public BitmapManaged[] Read(System.IO.Stream Stream)
        {
            DicomHeaderParser dicomHeaderParser = new DicomHeaderParser(Stream);
            try
            {
                ImageCollection imagecollection = new ImageCollection(Stream, null);

                #region Resolution
                // Pixel spacing is millimetres per pixel, so its inverse is pixels per mm. A
                // spacing of 0.5 gives 2 pixels per mm, which ToSI turns into the per-metre figure
                // used for every frame.
                double pixelsPerMm = 1 / dicomHeaderParser.GetDouble(TagDef_PixelSpacing.GroupId, TagOrder, TagDef_PixelSpacing.ElementId, 0);
                double ResolutionDpm = Unit.Resolution["dpmm"].ToSI(pixelsPerMm);
                #endregion

                #region Bitmaps
                // These defaults apply when the dose units are not Gy: a reduced unit, a 0 to 1
                // range and the "Relative dose map " prefix.
                IUnitId DoseUnitId = UnitId.Reduced;
                IRangeScalar DoseUnitRange = RangeScalar.Zero2One;

                string DoseUnitNamePrefix = "Relative dose map ";
                string DoseUnitNameSuffix = string.Empty;

                // The match is case-insensitive through ToUpper, so "Gy" and "GY" both switch to
                // absolute dose.
                if (dicomHeaderParser.GetUnicodeString(TagDef_DoseUnits.GroupId, TagOrder, TagDef_DoseUnits.ElementId, 0).ToUpper() == DoseUnit_GY)
                {
                    double DataValue = Math.Pow(2, dicomHeaderParser.GetDouble(TagDef_BitsAllocated.GroupId, TagOrder, TagDef_BitsAllocated.ElementId, 0)) - 1;
                    double DoseGridScaling = dicomHeaderParser.GetDouble(TagDef_DoseScaling.GroupId, TagOrder, TagDef_DoseScaling.ElementId, 0);

                    DoseUnitId = UnitId.RadiationAbsorbedDose;
                    DoseUnitNamePrefix = "Dose map ";
                    // The absolute range runs from 0 to the grid scaling times the largest pixel
                    // value the allocated bits hold, which the bitmap's full channel range stands
                    // for; a scaling of 0.0001 and 16 bits give 0 to 6.5535 Gy.
                    DoseUnitRange = new RangeScalar((double)0, DoseGridScaling * DataValue);
                }

                BitmapManaged[] rayBitmaps = new BitmapManaged[imagecollection.Count];

                for (int iIndex = 0; iIndex < rayBitmaps.Length; iIndex++)
                {
                    // The resolution is set on the library image before it is wrapped, and is
                    // stored again in the image info further down with the same per-metre value.
                    imagecollection[iIndex].Resolution = new Dpi(ResolutionDpm, ResolutionDpm, ResolutionUnit.PixelsPerMeter);
                    BitmapManagedAtala atalabitmap = new BitmapManagedAtala(imagecollection[iIndex]);

                    // Each channel named in the image info gets an entry in three parallel
                    // per-channel arrays: a name built from the prefix and its display name, its
                    // own clone of the shared range, and the same unit.
                    ColorChannel[] ColorChannelArray = atalabitmap.ImageContext.ImageInfo.Name.ToIndexArray();
                    atalabitmap.ImageContext.ImageInfo.Name = new ArrayOfAnyType<ColorChannel, string>(ColorChannelArray, ColorChannelArray.Convert<ColorChannel, string>((ccx) => DoseUnitNamePrefix + ccx.DisplayName() + DoseUnitNameSuffix));
                    atalabitmap.ImageContext.ImageInfo.Range = new ArrayOfAnyType<ColorChannel, IRangeScalar>(ColorChannelArray, ColorChannelArray.Convert<ColorChannel, IRangeScalar>((ccx) => DoseUnitRange.CloneSmart()));
                    atalabitmap.ImageContext.ImageInfo.UnitId = new ArrayOfAnyType<ColorChannel, IUnitId>(ColorChannelArray, ColorChannelArray.Convert<ColorChannel, IUnitId>((ccx) => DoseUnitId));
                    atalabitmap.ImageContext.ImageInfo.Resolution = new PointF((float)ResolutionDpm, (float)ResolutionDpm);
                    // Frames are numbered from 1, so the first is named "#1".
                    atalabitmap.Name = "#" + (iIndex + 1);

                    rayBitmaps[iIndex] = atalabitmap;
                }
                #endregion

                return rayBitmaps;
            }
            catch (Exception e) { base.ExceptionRequest("DicomAtala.ParseTagsAvailable: Exception parsing dicom stream.", e); return null; }
            finally { if (dicomHeaderParser != null) dicomHeaderParser.Dispose(); }
        }

        public void Write(Stream Stream, BitmapManaged[] Bitmaps, params DicomTagData[] Tags)
        {
            throw new NotSupportedException();
        }
    }
}
