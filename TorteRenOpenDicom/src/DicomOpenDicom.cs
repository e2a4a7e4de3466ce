/*
 * Reads DICOM streams through the openDicom library and returns one of three things: the values of
 * requested tags, the list of tags a stream holds, or its pixel data as float gray bitmaps with
 * one bitmap per image slice. ReadF and Read first call ParseTags for Pixel Representation, Pixel
 * Spacing, Dose Units and Dose Grid Scaling, then parse the stream again for the pixel data.
 * Because of this, every parse rewinds the stream to position 0, and the stream must allow
 * seeking. Each slice is decoded according to its bytes per pixel, normalized to 0..1, and tagged
 * with its raw value range times an optional dose factor. The static NumberOfImagesMax caps the
 * slice count for every instance, and the constructor loads openDicom's global tag dictionary
 * once.
 */
namespace BasicsWinCtrl
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.IO;

    using Basics;

    using openDicom.DataStructure.DataSet;
    using openDicom.File;
    using openDicom.Registry;

    /// <summary>
    /// This class declares no instance fields. Each method builds its own DicomFile from the stream
    /// it is given, so one instance can serve many streams in turn.
    /// </summary>
    [LicenseProvider(typeof(BaseLicenseProvider))]
    public class DicomOpenDicom
        : ObjectBase, IDicom
    {
        #region Members and access

        /// <summary>
        /// The maximum number of image slices for one dicom image file. 
        /// So far this was not parameterizable as part of the IDicom methods, therefore static
        /// within this class.
        /// </summary>
        public static int NumberOfImagesMax = int.MaxValue;

        /// <summary>
        /// Used in Read's bitmap creation message in place of the type name when BitmapManaged has
        /// no default type.
        /// </summary>
        private const string txt_TagNameDefault = "N/A";
        private const string txt_BitmapNamePrefix = "dicom";

        #endregion // Members and access

        #region Construction and disposal

        /// <summary>
        /// Default constructor for use by designers
        /// </summary>
        public DicomOpenDicom()
        {
            // LicenseManager.Validate throws a LicenseException when no license is granted. A
            // granted license still fails here unless its key text equals this type's GUID in
            // default string form, and in that case a plain Exception is thrown.
            if (LicenseManager.Validate(typeof(DicomOpenDicom), this).LicenseKey.CompareTo(typeof(DicomOpenDicom).GUID.ToString()) != 0)
            { throw new Exception("License for '" + GetType().FullName + "' was not granted."); }

            // openDicom keeps one global data element dictionary. It is loaded only when not yet
            // assigned, so the first instance loads it and later instances reuse it.
            if (!openDicom.Registry.DataElementDictionary.GlobalAssigned)
                openDicom.Registry.DataElementDictionary.GlobalLoadDefault();
        }

        #endregion // Construction and disposal

        #region Services

        /// <summary>
        /// Parse dicom tags from a stream containing a dicom image. Return null if the tags cannot be read.
        /// </summary>
        /// <param name="Stream">The Stream object to parse, cannot be null.</param>
        /// <param name="TagsRequested">The tags to return data for, in the order of the tags requested.</param>
        /// <returns>The tags requested if they could be parsed, otherwise null.</returns>
        public DicomTagData[] ParseTags(Stream Stream, params DicomTagDefinition[] TagsRequested)
        {
            // Any exception, such as one from a stream that cannot seek or that holds no DICOM
            // data, is reported. The whole result then becomes null rather than a partial array.
            try
            {
                // Rewinding is needed because the read methods call ParseTags several times on the
                // same stream and then parse it again. Setting Position throws
                // NotSupportedException on a stream that cannot seek.
                Stream.Position = 0;
                // openDicom parses the stream here, and a stream it cannot read as DICOM throws
                // into the catch below.
                var DicomFileRead = new DicomFile(Stream);

                // The joined data sets are taken together with their subsequences as one Sequence,
                // so each requested tag is searched across all of them.
                var JointMainSequences = (Sequence)DicomFileRead.GetJointDataSets().GetJointSubsequences();
                var JointMainElements = JointMainSequences.ToArray();

                // The result has one slot per requested definition, in request order. A null
                // request leaves its slot null, so callers index the result with the same
                // positions they passed in.
                var Tags = new DicomTagData[TagsRequested.Length];
                for (int i = 0; i < TagsRequested.Length; i++)
                {
                    var TagRequested = TagsRequested[i];
                    if (TagRequested != null)
                    {
                        var Tag = new DicomTagData(TagRequested);
                        // Tag group and element are compared as the hex text openDicom keeps,
                        // which is the same text that ParseTagsAvailable converts with base 16.
                        var Element = JointMainElements.First(dex => dex.Tag.Group == Tag.GroupHex && dex.Tag.Element == Tag.ElementHex);
                        if (Element != null)
                        {
                            // A multi-valued element, such as Pixel Spacing with its row and
                            // column spacing, keeps all its values as an object array in Data.
                            if (Element.Value.Count > 1)
                            {
                                Tag.Data = (object[])Element.Value.ToArray();
                                // The text form lists at most the first 32 values, separated by ";
                                // ". Three values 0.5, 0.5 and 1 give "0.5; 0.5; 1", while a
                                // 100-value element shows only 32.
                                Tag.strData = (Tag.Data as object[]).Section(0, (Tag.Data as object[]).Length.Min(32)).Convert(ox => ox.ToString()).Concat("; ");
                            }
                            else
                                if (Element.Value.Count == 1)
                            {
                                // A single value is stored unwrapped. Its ToString gives the text
                                // that the read methods parse later, for instance the dose grid
                                // scaling factor.
                                Tag.Data = Element.Value[0];
                                Tag.strData = (Tag.Data).ToString();
                            }
                            else
                                Tag.Data = null;
                        }
                        else
                            Tag.Data = null;
                        // The openDicom element found is kept as well, whatever its value count,
                        // so callers can reach details that the conversion above does not expose.
                        Tag.DataInternal = Element;
                        Tags[i] = Tag;
                    }
                }
                return Tags;
            }
            catch (Exception Ex)
            {
                ExceptionRequest(GetType().Name + ".ParseTagsAvailable: Exception parsing dicom stream.", Ex);
                return null;
            }
        }

        /// <summary>
        /// Parse tag definitions from a stream containing a dicom image. Return null if the tags cannot be read.
        /// </summary>
        /// <param name="Stream">The Stream object to parse, cannot be null.</param>
        /// <returns>A list of tag definitions as read from the Stream object, or null on failure.</returns>
        public DicomTagDefinition[] ParseTagsAvailable(Stream Stream)
        {
            // Same failure rule as ParseTags: any exception is reported and null is returned,
            // never a partial list.
            try
            {
                // Rewound for the same reason as in ParseTags, so each call parses the stream from
                // its start.
                Stream.Position = 0;
                var DicomFileRead = new DicomFile(Stream);

                var JointMainSequences = (Sequence)DicomFileRead.GetJointDataSets().GetJointSubsequences();

                uint group = 0;
                uint element = 0;
                DicomTagDefinition DefinitionRead;
                var DefinitionReadList = new List<DicomTagDefinition>();
                // Every element of the joined sequence is listed in the order openDicom returns
                // them. Repeated tags are not merged.
                for (int i = 0; i < JointMainSequences.Count; i++)
                {
                    // openDicom holds group and element as hex text. For example, "0028" and
                    // "0030" become 40 and 48, the numbers DicomTags.Tag looks up.
                    group = Convert.ToUInt32(JointMainSequences[i].Tag.Group, 16);
                    element = Convert.ToUInt32(JointMainSequences[i].Tag.Element, 16);
                    // A tag known to the program's own DicomTags table is returned as that
                    // definition, so its name and value representation come from the table rather
                    // than from the file.
                    DefinitionRead = DicomTags.Tag(group, element);
                    // A tag unknown to DicomTags gets a new definition built from the value
                    // representation read from the file and the description in openDicom's
                    // dictionary entry.
                    if (DefinitionRead == null)
                        DefinitionRead = new DicomTagDefinition(
                            group,
                            element,
                            JointMainSequences[i].VR.Name,
                            JointMainSequences[i].Tag.GetDictionaryEntry().Description);
                    DefinitionReadList.Add(DefinitionRead);
                }
                return DefinitionReadList.ToArray();
            }
            catch (Exception Ex)
            {
                ExceptionRequest(GetType().Name + ".ParseTagsAvailable: Exception parsing dicom stream.", Ex);
                return null;
            }
        }

        /// <summary>
        /// OpenDicom specific dicom reader to create IBitmapF bitmap arrays.
        /// </summary>
        /// <param name="Stream">The Stream object to parse, cannot be null.</param>
        /// <returns>An array of bitmaps read from the dicom Stream object, or null if no bitmaps could be read.</returns>
        public IBitmapF[] ReadF(
            Stream Stream
            )
        {
            try
            {
                // Each ParseTags call rewinds and parses the whole stream again. These four
                // lookups therefore cost four full parses before the pixel data is parsed a fifth
                // time. GetSafe(0) takes the one tag out of each single-slot result.
                var PixelRepresentation = ParseTags(Stream, DicomTags.Tag("Pixel Representation")).GetSafe(0);
                var PixelSpacing = ParseTags(Stream, DicomTags.Tag("Pixel Spacing")).GetSafe(0);
                var Image_Dose_Unit = ParseTags(Stream, DicomTags.Tag("Dose Units")).GetSafe(0);
                var Image_Dose_GridScaling = ParseTags(Stream, DicomTags.Tag("Dose Grid Scaling")).GetSafe(0);
                var Image_Dose_GridScaling_Factor = 1.0f;
                var ColorChannelUnitId = Basics.UnitId.ColorChannel;
                string txt_ColorChannelPrefix = string.Empty;
                // Dose scaling applies only when Dose Units and Dose Grid Scaling are both present
                // and the scaling has non-blank text. Otherwise the factor stays 1, the unit stays
                // ColorChannel, and channel names get no prefix.
                if (Image_Dose_Unit != null && Image_Dose_GridScaling != null && !Image_Dose_GridScaling.strData.IsNullOrTrimmedEmpty())
                {
                    // The invariant culture makes "0.002" parse as two thousandths on any system
                    // locale, matching DICOM's decimal point.
                    if (float.TryParse(Image_Dose_GridScaling.strData, NumberStyles.Float, CultureInfo.InvariantCulture, out Image_Dose_GridScaling_Factor))
                    {
                        // Centigray units are divided by 100 to give the factor in gray; a scaling
                        // of 0.5 with unit CGY becomes 0.005. ToUpper makes the comparison ignore
                        // case.
                        if (Image_Dose_Unit.strData.ToUpper() == "CGY")
                            Image_Dose_GridScaling_Factor /= 100;
                        // Once a factor is parsed, the channels are labeled as absorbed dose and
                        // prefixed "Dose ". The channel naming after each slice uses this prefix.
                        ColorChannelUnitId = Basics.UnitId.RadiationAbsorbedDose;
                        txt_ColorChannelPrefix = "Dose ";
                    }
                }

                // Rewound once more because the ParseTags calls above leave the position wherever
                // their last parse stopped.
                Stream.Position = 0;
                var DicomFileRead = new DicomFile(Stream);
                // ReadF answers a file without pixel data with an empty array, while Read returns
                // null in the same case.
                if (DicomFileRead == null || !DicomFileRead.HasPixelData)
                {
                    ExceptionRequest(GetType()?.ToString() + ".Read: file has no pixel data.");
                    return new IBitmapF[0];
                }
                // Multiplication binds before the shift, so this is samples times bits allocated,
                // divided by 8. One 16-bit sample gives 2 and one 8-bit sample gives 1. Three
                // 8-bit samples give 3, which no case below handles.
                var BytesPerPixel =
                        DicomFileRead.PixelData.SamplesPerPixel * DicomFileRead.PixelData.BitsAllocated >> 3;

                Size sz_Img = new Size(DicomFileRead.PixelData.Columns, DicomFileRead.PixelData.Rows);
                int BitsStored = DicomFileRead.PixelData.BitsStored;
                int HighBit = DicomFileRead.PixelData.HighBit;
                int BitsAllocated = DicomFileRead.PixelData.BitsAllocated;
                int SamplesPerPixel = DicomFileRead.PixelData.SamplesPerPixel; // 1 for gray, 3 for R,G,B, 4 for ARGB
                int DataLength = DicomFileRead.PixelData.Data.ValueLength.Value;
                // Slices are counted from the pixel data length using integer division. For 512 by
                // 512 pixels at 2 bytes with a length of 1,572,864, the result is 1,572,864 /
                // 262,144 = 6, then 6 / 2 = 3 slices. A zero width or height throws
                // DivideByZeroException, which the catch turns into null.
                int NumberOfImages = DataLength / (sz_Img.Width * sz_Img.Height) / BytesPerPixel;
                long DataPosition = DicomFileRead.PixelData.Data.StreamPosition;
                bool IsJpeg = DicomFileRead.PixelData.IsJpeg;
                bool TransferSyntaxIsLittleEndian = DicomFileRead.MetaInformation.TransferSyntax.IsLittleEndian;
                // Pixel Representation 0, or no value at all, selects unsigned samples, and any
                // other value selects signed ones. The value must unbox as ushort; otherwise the
                // cast throws and the catch returns null.
                bool UnsignedPixelValue = PixelRepresentation.Data == null || (ushort)PixelRepresentation.Data == 0 ? true : false;

                // Encapsulated JPEG pixel data is refused before any decoding, because only raw
                // sample bytes are read below.
                if (IsJpeg)
                {
                    ExceptionRequest(GetType()?.ToString() + ".Read: Jpeg format not supported.");
                    return null;
                }

                var mm = Unit.Length["mm"];
                var inch = Unit.Length["in"];
                // The two Pixel Spacing values in millimetres become dots per inch by converting
                // to inches through SI units and inverting. A spacing of 0.5 mm is about 0.019685
                // in, which gives about 50.8 dpi. Without a multi-valued spacing, ReadF falls back
                // to 1 by 1 dpi. The values must unbox as decimal, or the cast throws into the
                // catch.
                var Resolution_dpi = PixelSpacing == null || !(PixelSpacing.Data is object[]) ? new PointF(1.0f, 1.0f) :
                    new PointF((1.0 / inch.FromSI(mm.ToSI((double)(decimal)(PixelSpacing.Data as object[]).GetSafe(0)))).ToFloat(),
                        (1.0 / inch.FromSI(mm.ToSI((double)(decimal)(PixelSpacing.Data as object[]).GetSafe(1)))).ToFloat());

                // Only the first byte array of the pixel data is read. The index pix is never
                // reset between slices, so slice k starts at byte k times width times height times
                // BytesPerPixel.
                var Data = DicomFileRead.PixelData.ToBytesArray();
                var BitmapsList = new List<BitmapFloatARGB>();
                var Bytes = Data[0];
                int pix = 0;

                /* Override any IBitmap types, creating our own types. The default type for a generic <TYPE> IBitmap<TYPE> class 
                 * would otherwise create an ARGB32 image, that is not wanted. We override with type BitmapFloatGray which hosts a single 32-bit
                 * float per pixel. */

                NumberOfImages = NumberOfImages.Min(NumberOfImagesMax);
                // Each supported sample width has its own copy of the same slice loop. The copies
                // differ only in how a sample is assembled from bytes.
                switch (BytesPerPixel)
                {
                    case 1:
                        IBitmapFGray OutBitmap1 = new BitmapFloatGray(sz_Img, Resolution_dpi);
                        float ValueFloat1;
                        float ValueMin1 = (float)(1 << 16) - 1.0f;
                        float ValueMax1 = 0.0f;
                        float ValueDelta1;
                        for (int ImgIndex = 0; ImgIndex < NumberOfImages; ImgIndex++)
                        {
                            // Resetting the extremes for each slice means every slice is
                            // normalized over its own values only, not over the whole series.
                            ValueMin1 = (float)(1 << 16) - 1.0f;
                            ValueMax1 = 0.0f;
                            for (int j = 0; j < sz_Img.Height; j++)
                                for (int i = 0; i < sz_Img.Width; i++)
                                {
                                    // Unsigned reads give 0..255. Signed reads reinterpret the
                                    // byte, so 0xFF becomes -1 and 0x80 becomes -128.
                                    ValueFloat1 = UnsignedPixelValue ? (float)Convert.ToByte(Bytes[pix]) : (float)unchecked((sbyte)Bytes[pix]);
                                    pix++;
                                    OutBitmap1[i, j] = ValueFloat1;
                                    ValueMin1 = Math.Min(ValueFloat1, ValueMin1);
                                    ValueMax1 = Math.Max(ValueFloat1, ValueMax1);
                                }
                            ValueDelta1 = ValueMax1 > ValueMin1 ? ValueMax1 - ValueMin1 : 1;
                            // This maps the slice to 0..1. For example, with min 100 and max 300,
                            // a raw 200 becomes 0.5. If every sample is equal, the delta is taken
                            // as 1, so every pixel becomes 0.
                            for (int i = 0, j = 0; j < sz_Img.Height; j++)
                                for (i = 0; i < sz_Img.Width; i++)
                                    OutBitmap1[i, j] = (OutBitmap1[i, j] - ValueMin1) / ValueDelta1;

                            // ReadF creates a new ImageInfo for each slice, sized like the bitmap
                            // and using a 32-bit ARGB pixel format.
                            var ImageInfo = new ImageInfo(OutBitmap1.Size, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                            // The range keeps the raw extremes, multiplied by the dose factor,
                            // next to the normalized pixels. Raw values 0 to 4000 with a factor of
                            // 0.005 give a range of 0 to 20.
                            ImageInfo.RangeSetRGB(ValueMin1 * Image_Dose_GridScaling_Factor, ValueMax1 * Image_Dose_GridScaling_Factor);
                            ImageInfo.UnitIdSetRGB(ColorChannelUnitId);
                            ImageInfo.Resolution = Resolution_dpi;
                            // Each RGB color channel is named from its display name with the first
                            // letter capitalized, after the "Dose " prefix when a dose factor was
                            // parsed.
                            ColorsRGB.All.ToColorChannels().Iterate(ccx => ImageInfo.Name[ccx] = txt_ColorChannelPrefix + ccx.DisplayName().CapitalizeFirst());
                            // The gray float bitmap is wrapped in an ARGB float bitmap and the
                            // ImageInfo is carried in its Tag. Read instead fills the ImageInfo
                            // its managed bitmap already holds.
                            BitmapsList.Add(new BitmapFloatARGB(OutBitmap1) { Tag = ImageInfo });
                        }
                        break;
                    case 2:
                        IBitmapFGray OutBitmap2 = new BitmapFloatGray(sz_Img, Resolution_dpi);
                        float ValueFloat2;
                        float ValueMin2 = (float)(1 << 16) - 1.0f;
                        float ValueMax2 = 0.0f;
                        float ValueDelta2;
                        for (int ImgIndex = 0; ImgIndex < NumberOfImages; ImgIndex++)
                        {
                            ValueMin2 = (float)(1 << 16) - 1.0f;
                            ValueMax2 = 0.0f;
                            for (int j = 0; j < sz_Img.Height; j++)
                                for (int i = 0; i < sz_Img.Width; i++)
                                {
                                    // Unsigned samples are joined low byte first for little-endian
                                    // syntax and high byte first otherwise; bytes 0x34, 0x12 give
                                    // 0x1234 = 4660 in little-endian order. Signed samples go
                                    // through BitConverter, with the pair swapped into a new array
                                    // for big-endian syntax; 0xFF, 0xFE read little-endian gives
                                    // -257.
                                    if (UnsignedPixelValue)
                                        ValueFloat2 = TransferSyntaxIsLittleEndian ?
                                             Convert.ToUInt16(Bytes[pix] + (Bytes[pix + 1] << 8)) :
                                             Convert.ToUInt16(Bytes[pix + 1]) + (Bytes[pix] << 8);
                                    else
                                        ValueFloat2 = TransferSyntaxIsLittleEndian ?
                                            BitConverter.ToInt16(Bytes, pix) :
                                            BitConverter.ToInt16(new byte[] { Bytes[pix + 1], Bytes[pix] }, 0);
                                    // Each 16-bit sample consumes two bytes, which keeps pix
                                    // aligned from one slice to the next.
                                    pix += 2;
                                    OutBitmap2[i, j] = ValueFloat2;
                                    ValueMin2 = Math.Min(ValueFloat2, ValueMin2);
                                    ValueMax2 = Math.Max(ValueFloat2, ValueMax2);
                                }
                            ValueDelta2 = ValueMax2 > ValueMin2 ? ValueMax2 - ValueMin2 : 1;
                            // This is the same 0..1 mapping as in the one-byte case. Only the
                            // range recorded in ImageInfo keeps the raw extremes.
                            for (int i = 0, j = 0; j < sz_Img.Height; j++)
                                for (i = 0; i < sz_Img.Width; i++)
                                    OutBitmap2[i, j] = (OutBitmap2[i, j] - ValueMin2) / ValueDelta2;

                            var ImageInfo = new ImageInfo(OutBitmap2.Size, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                            ImageInfo.RangeSetRGB(ValueMin2 * Image_Dose_GridScaling_Factor, ValueMax2 * Image_Dose_GridScaling_Factor);
                            ImageInfo.UnitIdSetRGB(ColorChannelUnitId);
                            ImageInfo.Resolution = Resolution_dpi;
                            ColorsRGB.All.ToColorChannels().Iterate(ccx => ImageInfo.Name[ccx] = txt_ColorChannelPrefix + ccx.DisplayName().CapitalizeFirst());
                            BitmapsList.Add(new BitmapFloatARGB(OutBitmap2) { Tag = ImageInfo });
                        }
                        break;
                    case 4:
                        IBitmapFGray OutBitmap4 = new BitmapFloatGray(sz_Img, Resolution_dpi);
                        float ValueFloat4;
                        float ValueMin4 = (float)(1 << 16) - 1.0f;
                        float ValueMax4 = 0.0f;
                        float ValueDelta4;
                        int ValueUInt32;
                        for (int ImgIndex = 0; ImgIndex < NumberOfImages; ImgIndex++)
                        {
                            ValueMin4 = (float)(1 << 16) - 1.0f;
                            ValueMax4 = 0.0f;
                            for (int j = 0; j < sz_Img.Height; j++)
                                for (int i = 0; i < sz_Img.Width; i++)
                                {
                                    // The four bytes are assembled into an int, lowest byte first
                                    // for little-endian syntax and highest byte first otherwise.
                                    // Each & 0xFF keeps its byte to 8 bits.
                                    ValueUInt32 = TransferSyntaxIsLittleEndian ?
                                            (Bytes[pix + 3] & 0xFF) << 24 | (Bytes[pix + 2] & 0xFF) << 16 | (Bytes[pix + 1] & 0xFF) << 8 | Bytes[pix + 0] & 0xFF :
                                            (Bytes[pix + 0] & 0xFF) << 24 | (Bytes[pix + 1] & 0xFF) << 16 | (Bytes[pix + 2] & 0xFF) << 8 | Bytes[pix + 3] & 0xFF;
                                    // Masking the int with a long constant promotes it to long, so
                                    // unsigned samples read 0..4294967295. Bytes FF FF FF FF give
                                    // 4294967295 here and -1 on the signed path.
                                    ValueFloat4 = (UnsignedPixelValue) ? ValueUInt32 & 0x00000000FFFFFFFF :
                                        (float)ValueUInt32;
                                    pix += 4;
                                    OutBitmap4[i, j] = ValueFloat4;
                                    ValueMin4 = Math.Min(ValueFloat4, ValueMin4);
                                    ValueMax4 = Math.Max(ValueFloat4, ValueMax4);
                                }
                            ValueDelta4 = ValueMax4 > ValueMin4 ? ValueMax4 - ValueMin4 : 1;
                            for (int i = 0, j = 0; j < sz_Img.Height; j++)
                                for (i = 0; i < sz_Img.Width; i++)
                                    OutBitmap4[i, j] = (OutBitmap4[i, j] - ValueMin4) / ValueDelta4;

                            var ImageInfo = new ImageInfo(OutBitmap4.Size, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                            ImageInfo.RangeSetRGB(ValueMin4 * Image_Dose_GridScaling_Factor, ValueMax4 * Image_Dose_GridScaling_Factor);
                            ImageInfo.UnitIdSetRGB(ColorChannelUnitId);
                            ImageInfo.Resolution = Resolution_dpi;
                            ColorsRGB.All.ToColorChannels().Iterate(ccx => ImageInfo.Name[ccx] = txt_ColorChannelPrefix + ccx.DisplayName().CapitalizeFirst());
                            BitmapsList.Add(new BitmapFloatARGB(OutBitmap4) { Tag = ImageInfo });
                        }
                        break;
                    default:
                        ExceptionRequest(GetType()?.ToString() + ".Read: " + BytesPerPixel.ToString() + " bytes per pixel not supported.");
                        break;
                }

                // The ARGB float bitmaps are returned through their IBitmapF interface, in slice
                // order.
                return BitmapsList.ToArray().Convert(bfx => (IBitmapF)bfx);
            }
            catch (Exception Ex)
            {
                ExceptionRequest(GetType()?.ToString() + ".Read: Exception reading dicom stream.", Ex);
                return null;
            }
        }

        /// <summary>
        /// Read the images of a dicom stream into managed bitmaps, one per image slice.
        /// </summary>
        /// <param name="Stream">The Stream object to parse, cannot be null.</param>
        /// <returns>An array of bitmaps read from the dicom Stream object, or null if no bitmaps could be read.</returns>
        public BitmapManaged[] Read(Stream Stream)
        {
            try
            {
                // Read gathers the same four tags and the same dose factor as ReadF. The two
                // methods differ in the bitmap type they build and in some fallbacks.
                var PixelRepresentation = ParseTags(Stream, DicomTags.Tag("Pixel Representation")).GetSafe(0);
                var PixelSpacing = ParseTags(Stream, DicomTags.Tag("Pixel Spacing")).GetSafe(0);
                var Image_Dose_Unit = ParseTags(Stream, DicomTags.Tag("Dose Units")).GetSafe(0);
                var Image_Dose_GridScaling = ParseTags(Stream, DicomTags.Tag("Dose Grid Scaling")).GetSafe(0);
                var Image_Dose_GridScaling_Factor = 1.0f;
                var ColorChannelUnitId = Basics.UnitId.ColorChannel;
                string txt_ColorChannelPrefix = string.Empty;
                if (Image_Dose_Unit != null && Image_Dose_GridScaling != null && !Image_Dose_GridScaling.strData.IsNullOrTrimmedEmpty())
                {
                    if (float.TryParse(Image_Dose_GridScaling.strData, NumberStyles.Float, CultureInfo.InvariantCulture, out Image_Dose_GridScaling_Factor))
                    {
                        if (Image_Dose_Unit.strData.ToUpper() == "CGY")
                            Image_Dose_GridScaling_Factor /= 100;
                        ColorChannelUnitId = Basics.UnitId.RadiationAbsorbedDose;
                        txt_ColorChannelPrefix = "Dose ";
                    }
                }

                Stream.Position = 0;
                var DicomFileRead = new DicomFile(Stream);
                if (DicomFileRead == null || !DicomFileRead.HasPixelData)
                {
                    ExceptionRequest(GetType()?.ToString() + ".Read: file has no pixel data.");
                    // Unlike ReadF, Read returns null for a file without pixel data.
                    return null;
                }
                var BytesPerPixel =
                        DicomFileRead.PixelData.SamplesPerPixel * DicomFileRead.PixelData.BitsAllocated >> 3;

                Size sz_Img = new Size(DicomFileRead.PixelData.Columns, DicomFileRead.PixelData.Rows);
                int BitsStored = DicomFileRead.PixelData.BitsStored;
                int HighBit = DicomFileRead.PixelData.HighBit;
                int BitsAllocated = DicomFileRead.PixelData.BitsAllocated;
                int SamplesPerPixel = DicomFileRead.PixelData.SamplesPerPixel; // 1 for gray, 3 for R,G,B, 4 for ARGB
                int DataLength = DicomFileRead.PixelData.Data.ValueLength.Value;
                int NumberOfImages = DataLength / (sz_Img.Width * sz_Img.Height) / BytesPerPixel;
                long DataPosition = DicomFileRead.PixelData.Data.StreamPosition;
                bool IsJpeg = DicomFileRead.PixelData.IsJpeg;
                bool TransferSyntaxIsLittleEndian = DicomFileRead.MetaInformation.TransferSyntax.IsLittleEndian;
                bool UnsignedPixelValue = PixelRepresentation.Data == null || (ushort)PixelRepresentation.Data == 0 ? true : false;

                if (IsJpeg)
                {
                    ExceptionRequest(GetType()?.ToString() + ".Read: Jpeg format not supported.");
                    return null;
                }

                var mm = Unit.Length["mm"];
                var inch = Unit.Length["in"];
                // Read falls back to PointF.Empty, that is 0 by 0 dpi, while ReadF uses 1 by 1.
                // When spacing is present the conversion is the same, and 0.5 mm gives about 50.8
                // dpi.
                var Resolution_dpi = PixelSpacing == null || !(PixelSpacing.Data is object[]) ? PointF.Empty :
                    new PointF((1.0 / inch.FromSI(mm.ToSI((double)(decimal)(PixelSpacing.Data as object[]).GetSafe(0)))).ToFloat(),
                        (1.0 / inch.FromSI(mm.ToSI((double)(decimal)(PixelSpacing.Data as object[]).GetSafe(1)))).ToFloat());
                // Img creates the managed bitmap for one slice when it is needed. A creation
                // failure is reported and returns null, which stops the slice loop rather than
                // throwing.
                var Img = new Func<int, BitmapManaged>((ImgIndex) =>
                {
                    var CurrentBitmap = BitmapManaged.New(sz_Img, Resolution_dpi);
                    if (CurrentBitmap == null)
                    {
                        // The message names BitmapManaged's default type, or "N/A" when none is
                        // set, together with the requested size and resolution.
                        ExceptionRequest(GetType()?.ToString() + ".Read: Unable to instantiate bitmap, type = '" + (BitmapManaged.TypeDefault == null ? txt_TagNameDefault : BitmapManaged.TypeDefault.Name) +
                            "', size = " + sz_Img.ToString() + ", resolution = " + Resolution_dpi.ToString() + " dpi.");
                        return null;
                    }
                    // The name holds a sign marker chosen by UnsignedPixelValue, the allocated
                    // bits and, for more than one slice, a one-based three-digit index; the first
                    // of three 16-bit slices ends in "16bit_001of3". The lambda captures
                    // NumberOfImages, so the name uses the count after the NumberOfImagesMax cap.
                    CurrentBitmap.Name = "dicom_" + (UnsignedPixelValue ? "±" : "+") + BitsAllocated.ToString() + "bit" + (NumberOfImages <= 1 ? string.Empty : "_" + (ImgIndex + 1).ToString("000") + "of" + NumberOfImages.ToString());
                    return CurrentBitmap;
                });

                var Data = DicomFileRead.PixelData.ToBytesArray();
                var BitmapsList = new List<BitmapManaged>();
                // As in ReadF, only the first byte array is read, and pix runs on through all
                // slices.
                var Bytes = Data[0];
                int pix = 0;

                /* Override any IBitmap types, creating our own types. The default type for a generic <TYPE> IBitmap<TYPE> class 
                 * would otherwise create an ARGB32 image, that is not wanted. We override with type BitmapFloatGray which hosts a single 32-bit
                 * float per pixel. */

                NumberOfImages = NumberOfImages.Min(NumberOfImagesMax);
                switch (BytesPerPixel)
                {
                    case 1:
                        IBitmapFGray OutBitmap1 = new BitmapFloatGray(sz_Img, Resolution_dpi);
                        float ValueFloat1;
                        float ValueMin1 = (float)(1 << 16) - 1.0f;
                        float ValueMax1 = 0.0f;
                        float ValueDelta1;
                        // Per-slice decoding and normalization match ReadF; only the output bitmap
                        // differs.
                        for (int ImgIndex = 0; ImgIndex < NumberOfImages; ImgIndex++)
                        {
                            ValueMin1 = (float)(1 << 16) - 1.0f;
                            ValueMax1 = 0.0f;
                            for (int j = 0; j < sz_Img.Height; j++)
                                for (int i = 0; i < sz_Img.Width; i++)
                                {
                                    ValueFloat1 = UnsignedPixelValue ? (float)Convert.ToByte(Bytes[pix]) : (float)unchecked((sbyte)Bytes[pix]);
                                    pix++;
                                    OutBitmap1[i, j] = ValueFloat1;
                                    ValueMin1 = Math.Min(ValueFloat1, ValueMin1);
                                    ValueMax1 = Math.Max(ValueFloat1, ValueMax1);
                                }
                            ValueDelta1 = ValueMax1 > ValueMin1 ? ValueMax1 - ValueMin1 : 1;
                            // This maps the slice to 0..1. For example, with min 100 and max 300,
                            // a raw 200 becomes 0.5. If every sample is equal, the delta is taken
                            // as 1, so every pixel becomes 0.
                            for (int i = 0, j = 0; j < sz_Img.Height; j++)
                                for (i = 0; i < sz_Img.Width; i++)
                                    OutBitmap1[i, j] = (OutBitmap1[i, j] - ValueMin1) / ValueDelta1;

                            // A null bitmap ends this for loop through break, so Read returns the
                            // slices built before the failure.
                            var CurrentBitmap = Img(ImgIndex);
                            if (CurrentBitmap == null)
                                break;
                            // The decoded gray values are wrapped as an ARGB float bitmap and
                            // become the managed bitmap's float content.
                            CurrentBitmap.BitmapF = new BitmapFloatARGB(OutBitmap1);
                            // Here the range, unit and channel names go into the ImageInfo the
                            // managed bitmap already owns. Unlike ReadF, no new ImageInfo is
                            // created, and the resolution given at creation is kept.
                            var ImageInfo = CurrentBitmap.ImageContext.ImageInfo;
                            ImageInfo.RangeSetRGB(ValueMin1 * Image_Dose_GridScaling_Factor, ValueMax1 * Image_Dose_GridScaling_Factor);
                            ImageInfo.UnitIdSetRGB(ColorChannelUnitId);
                            ColorsRGB.All.ToColorChannels().Iterate(ccx => ImageInfo.Name[ccx] = txt_ColorChannelPrefix + ccx.DisplayName().CapitalizeFirst());
                            BitmapsList.Add(CurrentBitmap);
                        }
                        break;
                    case 2:
                        IBitmapFGray OutBitmap2 = new BitmapFloatGray(sz_Img, Resolution_dpi);
                        float ValueFloat2;
                        float ValueMin2 = (float)(1 << 16) - 1.0f;
                        float ValueMax2 = 0.0f;
                        float ValueDelta2;
                        for (int ImgIndex = 0; ImgIndex < NumberOfImages; ImgIndex++)
                        {
                            ValueMin2 = (float)(1 << 16) - 1.0f;
                            ValueMax2 = 0.0f;
                            for (int j = 0; j < sz_Img.Height; j++)
                                for (int i = 0; i < sz_Img.Width; i++)
                                {
                                    if (UnsignedPixelValue)
                                        ValueFloat2 = TransferSyntaxIsLittleEndian ?
                                             Convert.ToUInt16(Bytes[pix] + (Bytes[pix + 1] << 8)) :
                                             Convert.ToUInt16(Bytes[pix + 1]) + (Bytes[pix] << 8);
                                    else
                                        ValueFloat2 = TransferSyntaxIsLittleEndian ?
                                            BitConverter.ToInt16(Bytes, pix) :
                                            BitConverter.ToInt16(new byte[] { Bytes[pix + 1], Bytes[pix] }, 0);
                                    pix += 2;
                                    OutBitmap2[i, j] = ValueFloat2;
                                    ValueMin2 = Math.Min(ValueFloat2, ValueMin2);
                                    ValueMax2 = Math.Max(ValueFloat2, ValueMax2);
                                }
                            ValueDelta2 = ValueMax2 > ValueMin2 ? ValueMax2 - ValueMin2 : 1;
                            // Same normalization as the one-byte case: with min 100 and max 300, a
                            // raw 200 becomes 0.5.
                            for (int i = 0, j = 0; j < sz_Img.Height; j++)
                                for (i = 0; i < sz_Img.Width; i++)
                                    OutBitmap2[i, j] = (OutBitmap2[i, j] - ValueMin2) / ValueDelta2;

                            var CurrentBitmap = Img(ImgIndex);
                            if (CurrentBitmap == null)
                                break;
                            CurrentBitmap.BitmapF = new BitmapFloatARGB(OutBitmap2);
                            var ImageInfo = CurrentBitmap.ImageContext.ImageInfo;
                            ImageInfo.RangeSetRGB(ValueMin2 * Image_Dose_GridScaling_Factor, ValueMax2 * Image_Dose_GridScaling_Factor);
                            ImageInfo.UnitIdSetRGB(ColorChannelUnitId);
                            ColorsRGB.All.ToColorChannels().Iterate(ccx => ImageInfo.Name[ccx] = txt_ColorChannelPrefix + ccx.DisplayName().CapitalizeFirst());
                            BitmapsList.Add(CurrentBitmap);
                        }
                        break;
                    case 4:
                        IBitmapFGray OutBitmap4 = new BitmapFloatGray(sz_Img, Resolution_dpi);
                        float ValueFloat4;
                        float ValueMin4 = (float)(1 << 16) - 1.0f;
                        float ValueMax4 = 0.0f;
                        float ValueDelta4;
                        int ValueUInt32;
                        for (int ImgIndex = 0; ImgIndex < NumberOfImages; ImgIndex++)
                        {
                            ValueMin4 = (float)(1 << 16) - 1.0f;
                            ValueMax4 = 0.0f;
                            for (int j = 0; j < sz_Img.Height; j++)
                                for (int i = 0; i < sz_Img.Width; i++)
                                {
                                    // Same byte order rule as in ReadF: lowest byte first for
                                    // little-endian syntax, highest byte first otherwise.
                                    ValueUInt32 = TransferSyntaxIsLittleEndian ?
                                            (Bytes[pix + 3] & 0xFF) << 24 | (Bytes[pix + 2] & 0xFF) << 16 | (Bytes[pix + 1] & 0xFF) << 8 | Bytes[pix + 0] & 0xFF :
                                            (Bytes[pix + 0] & 0xFF) << 24 | (Bytes[pix + 1] & 0xFF) << 16 | (Bytes[pix + 2] & 0xFF) << 8 | Bytes[pix + 3] & 0xFF;
                                    // Unsigned samples again widen to long through the mask, so
                                    // 0xFFFFFFFF stays 4294967295 instead of -1.
                                    ValueFloat4 = (UnsignedPixelValue) ? ValueUInt32 & 0x00000000FFFFFFFF :
                                        (float)ValueUInt32;
                                    pix += 4;
                                    OutBitmap4[i, j] = ValueFloat4;
                                    ValueMin4 = Math.Min(ValueFloat4, ValueMin4);
                                    ValueMax4 = Math.Max(ValueFloat4, ValueMax4);
                                }
                            ValueDelta4 = ValueMax4 > ValueMin4 ? ValueMax4 - ValueMin4 : 1;
                            for (int i = 0, j = 0; j < sz_Img.Height; j++)
                                for (i = 0; i < sz_Img.Width; i++)
                                    OutBitmap4[i, j] = (OutBitmap4[i, j] - ValueMin4) / ValueDelta4;

                            // A failed bitmap creation here also ends the loop, and the earlier
                            // slices are kept.
                            var CurrentBitmap = Img(ImgIndex);
                            if (CurrentBitmap == null)
                                break;
                            CurrentBitmap.BitmapF = new BitmapFloatARGB(OutBitmap4);
                            var ImageInfo = CurrentBitmap.ImageContext.ImageInfo;
                            ImageInfo.RangeSetRGB(ValueMin4 * Image_Dose_GridScaling_Factor, ValueMax4 * Image_Dose_GridScaling_Factor);
                            ImageInfo.UnitIdSetRGB(ColorChannelUnitId);
                            ColorsRGB.All.ToColorChannels().Iterate(ccx => ImageInfo.Name[ccx] = txt_ColorChannelPrefix + ccx.DisplayName().CapitalizeFirst());
                            BitmapsList.Add(CurrentBitmap);
                        }
                        break;
                    default:
                        ExceptionRequest(GetType()?.ToString() + ".Read: " + BytesPerPixel.ToString() + " bytes per pixel not supported.");
                        break;
                }
                // The managed bitmaps are returned in slice order. With a NumberOfImagesMax below
                // the slice count, only the leading slices are returned.
                return BitmapsList.ToArray();
            }
            catch (Exception Ex)
            {
                ExceptionRequest(GetType()?.ToString() + ".Read: Exception reading dicom stream.", Ex);
                return null;
            }
        }

        /// <summary>
        /// Write bitmaps to a dicom stream. So far the stream is only opened as a dicom file, nothing is written.
        /// </summary>
        /// <param name="Stream">The Stream object to write to, cannot be null.</param>
        /// <param name="Bitmaps">The bitmaps to write to the dicom image.</param>
        /// <param name="Tags">An optional list of dicom tags to write to the dicom image.</param>
        public void Write(Stream Stream, BitmapManaged[] Bitmaps, params DicomTagData[] Tags)
        {
            // The stream is parsed as a DicomFile in the same way the read methods open it, but
            // without rewinding it first.
            var DicomFileWrite = new DicomFile(Stream);
        }

        #endregion // Services
    }
}
