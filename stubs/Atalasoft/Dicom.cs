// Stand-in for the Atalasoft imaging library, namespace Atalasoft.Imaging.Codec.Dicom: a DICOM
// decoder for ImageCollection and a header parser, both over the Part 10 reader in
// stubs/Shared/DicomPart10.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using DicomStandIn;

namespace Atalasoft.Imaging.Codec.Dicom
{
	/// <summary>Decodes the frames of native (uncompressed) DICOM pixel data: 8- and 16-bit gray,
	/// 8-bit RGB. Values are kept as stored; the pixel spacing gives the resolution.</summary>
	public class DicomDecoder : ImageDecoder
	{
		public override bool IsValidFormat(Stream Stream)
		{
			byte[] H = Peek(Stream, 132);
			return H.Length == 132 && H[128] == 'D' && H[129] == 'I' && H[130] == 'C' && H[131] == 'M';
		}

		public override AtalaImage[] ReadFrames(Stream Stream)
		{
			DicomPart10 File = DicomPart10.Read(Stream);
			DicomElementRaw Pixels = File.Find(0x7FE0, 0x0010);
			if (Pixels == null) throw new ImageException("DicomDecoder: no pixel data.");
			if (Pixels.Bytes == null) throw new ImageException("DicomDecoder: compressed pixel data not supported.");
			int Rows_ = Number(File, 0x0010), Columns = Number(File, 0x0011);
			int Bits = Number(File, 0x0100), Samples = Math.Max(1, Number(File, 0x0002));
			int Planar = File.Find(0x0028, 0x0006) != null ? Number(File, 0x0006) : 0;
			if (!((Samples == 1 && (Bits == 8 || Bits == 16)) || (Samples == 3 && Bits == 8)))
				throw new ImageException("DicomDecoder: " + Samples + " samples of " + Bits + " bits not supported.");
			PixelFormat Format = Samples == 3 ? PixelFormat.Pixel24bppBgr : Bits == 16 ? PixelFormat.Pixel16bppGrayscale : PixelFormat.Pixel8bppIndexed;
			int FrameBytes = Rows_ * Columns * Samples * Bits / 8;
			int Frames = FrameBytes == 0 ? 0 : Pixels.Bytes.Length / FrameBytes;
			Dpi Resolution = new Dpi(96, 96, ResolutionUnit.DotsPerInch);
			DicomElementRaw Spacing = File.Find(0x0028, 0x0030);
			if (Spacing != null && Spacing.Values().Length >= 2)
			{	// row spacing, column spacing in mm
				double Row = (double)(decimal)Spacing.Values()[0], Column = (double)(decimal)Spacing.Values()[1];
				Resolution = new Dpi(10 / Column, 10 / Row, ResolutionUnit.DotsPerCentimeter);
			}
			var Images = new List<AtalaImage>();
			int RowBytes = Columns * Samples * Bits / 8;
			for (int f = 0; f < Frames; f++)
			{
				var Image = new AtalaImage(Columns, Rows_, Format) { Resolution = Resolution };
				for (int y = 0; y < Rows_; y++)
				{
					var Row = new byte[RowBytes];
					if (Samples == 3 && Planar == 1)
					{
						int Plane = Rows_ * Columns;
						for (int x = 0; x < Columns; x++)
							for (int k = 0; k < 3; k++) Row[3 * x + k] = Pixels.Bytes[f * FrameBytes + k * Plane + y * Columns + x];
					}
					else Buffer.BlockCopy(Pixels.Bytes, f * FrameBytes + y * RowBytes, Row, 0, RowBytes);
					if (Bits == 16 && !File.LittleEndian) Rows.Swap16(Row, Row.Length);
					if (Samples == 3) Rows.SwapRedBlue(Row, 1, 3, Columns);
					Rows.Write(Image, y, Row);
				}
				Images.Add(Image);
			}
			return Images.ToArray();
		}

		private static int Number(DicomPart10 File, ushort Element)
		{
			DicomElementRaw Found = File.Find(0x0028, Element);
			if (Found == null || Found.Values().Length == 0) throw new ImageException("DicomDecoder: tag (0028," + Element.ToString("X4") + ") missing.");
			return Convert.ToInt32(Found.Values()[0], CultureInfo.InvariantCulture);
		}
	}

	/// <summary>Reads the header of a DICOM stream (from its start) and answers for each tag:
	/// group, order (the n-th occurrence, nested items included) and element.</summary>
	public class DicomHeaderParser : IDisposable
	{
		private Dictionary<uint, List<DicomElementRaw>> Elements = new Dictionary<uint, List<DicomElementRaw>>();
		private readonly List<uint> Order = new List<uint>();

		public DicomHeaderParser(Stream Stream)
		{
			DicomPart10 File = DicomPart10.Read(Stream);
			if (Stream.CanSeek) Stream.Position = 0;
			Add(File.Meta);
			Add(File.DataSet);
		}

		private void Add(List<DicomElementRaw> List)
		{
			foreach (DicomElementRaw Element in List)
			{
				List<DicomElementRaw> Found;
				if (!Elements.TryGetValue(Element.TagValue, out Found))
				{
					Elements[Element.TagValue] = Found = new List<DicomElementRaw>();
					Order.Add(Element.TagValue);
				}
				Found.Add(Element);
				if (Element.Items != null) foreach (List<DicomElementRaw> Item in Element.Items) Add(Item);
			}
		}

		private DicomElementRaw Get(uint Group, uint TagOrder, uint Element)
		{
			if (Elements == null) throw new ObjectDisposedException("DicomHeaderParser");
			List<DicomElementRaw> Found;
			if (Elements.TryGetValue(Group << 16 | Element, out Found) && TagOrder < Found.Count) return Found[(int)TagOrder];
			return null;
		}

		private object Value(uint Group, uint TagOrder, uint Element, int Index)
		{
			DicomElementRaw Found = Get(Group, TagOrder, Element);
			if (Found == null) throw new KeyNotFoundException("DicomHeaderParser: tag (" + Group.ToString("X4") + "," + Element.ToString("X4") + ") not found.");
			if (Found.Bytes != null && (Found.VR == "OW" || Found.VR == "OB"))
			{	// binary data: the index-th word or byte
				if (Found.VR == "OB") return Found.Bytes[Index];
				return (ushort)(Found.LittleEndian ? Found.Bytes[2 * Index] | Found.Bytes[2 * Index + 1] << 8 : Found.Bytes[2 * Index] << 8 | Found.Bytes[2 * Index + 1]);
			}
			object[] Values = Found.Values();
			if (Index >= Values.Length) throw new IndexOutOfRangeException("DicomHeaderParser: tag (" + Group.ToString("X4") + "," + Element.ToString("X4") + ") has " + Values.Length + " values.");
			return Values[Index];
		}

		/// <summary>The groups present, in ascending order.</summary>
		public uint[] GetGroups()
		{
			var Groups = new SortedSet<uint>();
			foreach (uint Tag in Order) Groups.Add(Tag >> 16);
			return new List<uint>(Groups).ToArray();
		}

		/// <summary>The elements of a group that occur at least TagOrder + 1 times, ascending.</summary>
		public uint[] GetTags(uint Group, uint TagOrder)
		{
			var Tags = new SortedSet<uint>();
			foreach (uint Tag in Order)
				if (Tag >> 16 == Group && Elements[Tag].Count > TagOrder) Tags.Add(Tag & 0xFFFF);
			return new List<uint>(Tags).ToArray();
		}

		/// <summary>The VR of the tag, empty when the tag is absent.</summary>
		public string GetDataType(uint Group, uint TagOrder, uint Element)
		{
			DicomElementRaw Found = Get(Group, TagOrder, Element);
			return Found == null ? string.Empty : Found.VR;
		}

		/// <summary>The index-th value as text, empty when the tag or value is absent.</summary>
		public string GetUnicodeString(uint Group, uint TagOrder, uint Element, int Index)
		{
			DicomElementRaw Found = Get(Group, TagOrder, Element);
			if (Found == null || Found.Items != null || Found.Fragments != null) return string.Empty;
			if (Found.Bytes != null && (Found.VR == "OW" || Found.VR == "OB" || Found.VR == "UN")) return string.Empty;
			object[] Values = Found.Values();
			return Index < Values.Length ? Convert.ToString(Values[Index], CultureInfo.InvariantCulture) : string.Empty;
		}

		public double GetDouble(uint Group, uint TagOrder, uint Element, int Index)
		{
			object Found = Value(Group, TagOrder, Element, Index);
			if (Found is string) return double.Parse((string)Found, NumberStyles.Float, CultureInfo.InvariantCulture);
			return Convert.ToDouble(Found, CultureInfo.InvariantCulture);
		}

		/// <summary>The index-th value as an integer; text that holds no integer gives 0.</summary>
		public long GetSignedLong(uint Group, uint TagOrder, uint Element, int Index)
		{
			object Found = Value(Group, TagOrder, Element, Index);
			long Result;
			if (Found is string) return long.TryParse((string)Found, NumberStyles.Integer, CultureInfo.InvariantCulture, out Result) ? Result : 0;
			return Convert.ToInt64(Found, CultureInfo.InvariantCulture);
		}

		/// <summary>The index-th value as an unsigned integer; text that holds none gives 0.</summary>
		public ulong GetUnsignedLong(uint Group, uint TagOrder, uint Element, int Index)
		{
			object Found = Value(Group, TagOrder, Element, Index);
			ulong Result;
			if (Found is string) return ulong.TryParse((string)Found, NumberStyles.Integer, CultureInfo.InvariantCulture, out Result) ? Result : 0;
			if (Found is byte[] || Found is List<DicomElementRaw>) return 0;
			return unchecked((ulong)Convert.ToInt64(Found, CultureInfo.InvariantCulture));
		}

		public void Dispose()
		{
			Elements = null;
		}
	}
}
