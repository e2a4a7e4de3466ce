// Stand-in source shared by the stand-ins stubs/openDicom (for the openDicom library) and
// stubs/Atalasoft (for the DICOM codec of the Atalasoft imaging library): a reader of DICOM
// Part 10 files (preamble and meta group, or a bare data set), explicit and implicit VR little
// endian and explicit VR big endian, nested sequences, native and encapsulated pixel data.
// Compiled into each of the two stand-ins as an internal class.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace DicomStandIn
{
	/// <summary>One data element as read from the stream.</summary>
	internal sealed class DicomElementRaw
	{
		public ushort Group;
		public ushort Element;
		public string VR;
		/// <summary>Value length as written; -1 for undefined length.</summary>
		public int Length;
		/// <summary>Stream position of the first value byte.</summary>
		public long ValuePosition;
		/// <summary>The value bytes (null for sequences and encapsulated data).</summary>
		public byte[] Bytes;
		/// <summary>Items of a sequence, each a list of elements.</summary>
		public List<List<DicomElementRaw>> Items;
		/// <summary>Fragments of encapsulated pixel data (the offset table first).</summary>
		public List<byte[]> Fragments;
		public bool LittleEndian;

		public uint TagValue { get { return ((uint)Group << 16) | Element; } }

		/// <summary>The values of the element, typed by its VR.</summary>
		public object[] Values()
		{
			if (Items != null) return Items.ToArray();
			if (Fragments != null) return Fragments.ToArray();
			if (Bytes == null || Bytes.Length == 0) return new object[0];
			switch (VR)
			{
				case "US": return Numbers(2, i => (object)(ushort)ReadUInt(i, 2));
				case "SS": return Numbers(2, i => (object)(short)ReadUInt(i, 2));
				case "UL": return Numbers(4, i => (object)(uint)ReadUInt(i, 4));
				case "SL": return Numbers(4, i => (object)(int)ReadUInt(i, 4));
				case "AT": return Numbers(4, i => (object)(((uint)ReadUInt(i, 2) << 16) | (uint)ReadUInt(i + 2, 2)));
				case "FL": return Numbers(4, i => (object)BitConverter.ToSingle(Ordered(i, 4), 0));
				case "FD": return Numbers(8, i => (object)BitConverter.ToDouble(Ordered(i, 8), 0));
				case "DS": return Strings().ConvertAll(s => (object)decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
				case "IS": return Strings().ConvertAll(s => (object)long.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture)).ToArray();
				case "OB":
				case "OW":
				case "OF":
				case "OD":
				case "OL":
				case "UN": return new object[] { Bytes };
				default: return Strings().ConvertAll(s => (object)s).ToArray();
			}
		}

		/// <summary>The text of a string VR, split at backslashes (not for LT, ST, UT, UR) and trimmed.</summary>
		public List<string> Strings()
		{
			string Text = Encoding.GetEncoding("iso-8859-1").GetString(Bytes ?? new byte[0]);
			bool Single = VR == "LT" || VR == "ST" || VR == "UT" || VR == "UR";
			var List = new List<string>();
			foreach (string Part in Single ? new[] { Text } : Text.Split('\\'))
				List.Add(Single ? Part.TrimEnd(' ', '\0') : Part.Trim(' ', '\0'));
			if (List.Count == 1 && List[0].Length == 0) List.Clear();
			return List;
		}

		private object[] Numbers(int Size, Func<int, object> Read)
		{
			var Result = new object[Bytes.Length / Size];
			for (int i = 0; i < Result.Length; i++) Result[i] = Read(i * Size);
			return Result;
		}

		private ulong ReadUInt(int Offset, int Size)
		{
			ulong Value = 0;
			for (int i = 0; i < Size; i++)
				Value |= (ulong)Bytes[Offset + (LittleEndian ? i : Size - 1 - i)] << (8 * i);
			return Value;
		}

		private byte[] Ordered(int Offset, int Size)
		{
			var Result = new byte[Size];
			Array.Copy(Bytes, Offset, Result, 0, Size);
			if (LittleEndian != BitConverter.IsLittleEndian) Array.Reverse(Result);
			return Result;
		}
	}

	/// <summary>A DICOM file read into memory: the meta group and the data set.</summary>
	internal sealed class DicomPart10
	{
		public const string ImplicitLittleEndian = "1.2.840.10008.1.2";
		public const string ExplicitLittleEndian = "1.2.840.10008.1.2.1";
		public const string ExplicitBigEndian = "1.2.840.10008.1.2.2";

		public readonly List<DicomElementRaw> Meta = new List<DicomElementRaw>();
		public readonly List<DicomElementRaw> DataSet = new List<DicomElementRaw>();
		public string TransferSyntaxUid = ExplicitLittleEndian;
		public bool LittleEndian = true;
		public bool ExplicitVR = true;

		/// <summary>Transfer syntaxes of compressed pixel data (JPEG family).</summary>
		public bool IsJpeg
		{
			get { return TransferSyntaxUid.StartsWith("1.2.840.10008.1.2.4.", StringComparison.Ordinal); }
		}

		private static readonly HashSet<string> LongVRs = new HashSet<string> { "OB", "OD", "OF", "OL", "OV", "OW", "SQ", "SV", "UC", "UN", "UR", "UT", "UV" };

		/// <summary>Reads the whole stream from its start.</summary>
		public static DicomPart10 Read(Stream Stream)
		{
			if (Stream.CanSeek) Stream.Position = 0;
			var Data = new MemoryStream();
			Stream.CopyTo(Data);
			byte[] Bytes = Data.ToArray();
			var File = new DicomPart10();
			var Reader = new Cursor(Bytes);
			bool Preamble = Bytes.Length >= 132 && Bytes[128] == 'D' && Bytes[129] == 'I' && Bytes[130] == 'C' && Bytes[131] == 'M';
			if (Preamble)
			{
				Reader.Position = 132;
				// The meta group is always explicit VR little endian.
				while (Reader.Position + 6 <= Bytes.Length && Reader.PeekUInt16(true) == 0x0002)
					File.Meta.Add(File.ReadElement(Reader, true, true));
				DicomElementRaw Syntax = File.Meta.Find(e => e.Element == 0x0010);
				if (Syntax != null && Syntax.Strings().Count > 0) File.TransferSyntaxUid = Syntax.Strings()[0];
				File.ExplicitVR = File.TransferSyntaxUid != ImplicitLittleEndian;
				File.LittleEndian = File.TransferSyntaxUid != ExplicitBigEndian;
				if (File.TransferSyntaxUid == "1.2.840.10008.1.2.1.99") throw new NotSupportedException("DICOM: deflated transfer syntax not supported.");
			}
			else
			{
				// A bare data set: explicit VR when the two bytes after the first tag look like a VR.
				if (Bytes.Length < 8) throw new InvalidDataException("DICOM: stream too short.");
				File.ExplicitVR = char.IsUpper((char)Bytes[4]) && char.IsUpper((char)Bytes[5]);
				File.TransferSyntaxUid = File.ExplicitVR ? ExplicitLittleEndian : ImplicitLittleEndian;
			}
			while (Reader.Position + 8 <= Bytes.Length)
			{
				DicomElementRaw Element = File.ReadElement(Reader, File.ExplicitVR, File.LittleEndian);
				if (Element.Group == 0xFFFE) continue;
				(Element.Group == 0x0002 ? File.Meta : File.DataSet).Add(Element);
			}
			return File;
		}

		/// <summary>First element with this tag in the data set or the meta group (not nested).</summary>
		public DicomElementRaw Find(ushort Group, ushort Element)
		{
			List<DicomElementRaw> List = Group == 0x0002 ? Meta : DataSet;
			return List.Find(e => e.Group == Group && e.Element == Element);
		}

		private DicomElementRaw ReadElement(Cursor Reader, bool Explicit, bool Little)
		{
			var Raw = new DicomElementRaw { LittleEndian = Little };
			Raw.Group = Reader.UInt16(Little);
			Raw.Element = Reader.UInt16(Little);
			if (Raw.Group == 0xFFFE)
			{	// item and delimiters carry no VR
				Raw.VR = string.Empty;
				Raw.Length = (int)Reader.UInt32(Little);
				Raw.ValuePosition = Reader.Position;
				return Raw;
			}
			if (Explicit)
			{
				Raw.VR = Encoding.ASCII.GetString(Reader.Take(2));
				if (LongVRs.Contains(Raw.VR)) { Reader.Take(2); Raw.Length = (int)Reader.UInt32(Little); }
				else Raw.Length = Reader.UInt16(Little);
			}
			else
			{
				Raw.VR = DicomDictionaryTable.VR(Raw.Group, Raw.Element);
				Raw.Length = (int)Reader.UInt32(Little);
			}
			Raw.ValuePosition = Reader.Position;
			bool Undefined = Raw.Length == -1;
			if (Raw.VR == "SQ" || (Undefined && Raw.VR == "UN" && !(Raw.Group == 0x7FE0 && Raw.Element == 0x0010)))
			{
				// An undefined-length UN is a sequence in implicit VR little endian.
				bool Implicit = Raw.VR == "UN";
				Raw.VR = "SQ";
				Raw.Items = ReadItems(Reader, Raw.Length, Explicit && !Implicit, Little || Implicit);
			}
			else if (Undefined)
			{	// encapsulated pixel data: fragments up to the sequence delimiter
				Raw.Fragments = new List<byte[]>();
				while (Reader.Position + 8 <= Reader.Bytes.Length)
				{
					ushort G = Reader.UInt16(Little), E = Reader.UInt16(Little);
					int L = (int)Reader.UInt32(Little);
					if (G == 0xFFFE && E == 0xE0DD) break;
					Raw.Fragments.Add(Reader.Take(L));
				}
			}
			else Raw.Bytes = Reader.Take(Raw.Length);
			return Raw;
		}

		private List<List<DicomElementRaw>> ReadItems(Cursor Reader, int Length, bool Explicit, bool Little)
		{
			var Items = new List<List<DicomElementRaw>>();
			long End = Length == -1 ? long.MaxValue : Reader.Position + Length;
			while (Reader.Position < End && Reader.Position + 8 <= Reader.Bytes.Length)
			{
				ushort G = Reader.UInt16(Little), E = Reader.UInt16(Little);
				int L = (int)Reader.UInt32(Little);
				if (G == 0xFFFE && E == 0xE0DD) break;
				if (!(G == 0xFFFE && E == 0xE000)) throw new InvalidDataException("DICOM: item expected in sequence.");
				var Item = new List<DicomElementRaw>();
				long ItemEnd = L == -1 ? long.MaxValue : Reader.Position + L;
				while (Reader.Position < ItemEnd && Reader.Position + 8 <= Reader.Bytes.Length)
				{
					DicomElementRaw Element = ReadElement(Reader, Explicit, Little);
					if (Element.Group == 0xFFFE && Element.Element == 0xE00D) break;
					Item.Add(Element);
				}
				Items.Add(Item);
			}
			return Items;
		}

		private sealed class Cursor
		{
			public readonly byte[] Bytes;
			public long Position;
			public Cursor(byte[] Bytes) { this.Bytes = Bytes; }

			public byte[] Take(int Count)
			{
				if (Count < 0 || Position + Count > Bytes.Length) throw new EndOfStreamException("DICOM: value runs past the end of the stream.");
				var Result = new byte[Count];
				Array.Copy(Bytes, Position, Result, 0, Count);
				Position += Count;
				return Result;
			}
			public ushort PeekUInt16(bool Little)
			{
				return Little ? (ushort)(Bytes[Position] | Bytes[Position + 1] << 8) : (ushort)(Bytes[Position] << 8 | Bytes[Position + 1]);
			}
			public ushort UInt16(bool Little)
			{
				ushort Value = PeekUInt16(Little);
				Position += 2;
				return Value;
			}
			public uint UInt32(bool Little)
			{
				uint A = UInt16(Little), B = UInt16(Little);
				return Little ? A | B << 16 : A << 16 | B;
			}
		}
	}

	/// <summary>
	/// The data element dictionary of the tags the program reads (group, element, VR, name),
	/// used for the VR of implicit VR data sets and for the tag descriptions.
	/// </summary>
	internal static class DicomDictionaryTable
	{
		public static readonly object[][] Entries =
		{
			new object[] { 0x0002, 0x0000, "UL", "File Meta Information Group Length" },
			new object[] { 0x0002, 0x0001, "OB", "File Meta Information Version" },
			new object[] { 0x0002, 0x0002, "UI", "Media Storage SOP Class UID" },
			new object[] { 0x0002, 0x0003, "UI", "Media Storage SOP Instance UID" },
			new object[] { 0x0002, 0x0010, "UI", "Transfer Syntax UID" },
			new object[] { 0x0002, 0x0012, "UI", "Implementation Class UID" },
			new object[] { 0x0002, 0x0013, "SH", "Implementation Version Name" },
			new object[] { 0x0008, 0x0005, "CS", "Specific Character Set" },
			new object[] { 0x0008, 0x0008, "CS", "Image Type" },
			new object[] { 0x0008, 0x0012, "DA", "Instance Creation Date" },
			new object[] { 0x0008, 0x0013, "TM", "Instance Creation Time" },
			new object[] { 0x0008, 0x0016, "UI", "SOP Class UID" },
			new object[] { 0x0008, 0x0018, "UI", "SOP Instance UID" },
			new object[] { 0x0008, 0x0020, "DA", "Study Date" },
			new object[] { 0x0008, 0x0030, "TM", "Study Time" },
			new object[] { 0x0008, 0x0050, "SH", "Accession Number" },
			new object[] { 0x0008, 0x0060, "CS", "Modality" },
			new object[] { 0x0008, 0x0070, "LO", "Manufacturer" },
			new object[] { 0x0008, 0x0090, "PN", "Referring Physician's Name" },
			new object[] { 0x0008, 0x1030, "LO", "Study Description" },
			new object[] { 0x0008, 0x103E, "LO", "Series Description" },
			new object[] { 0x0008, 0x1090, "LO", "Manufacturer's Model Name" },
			new object[] { 0x0010, 0x0010, "PN", "Patient's Name" },
			new object[] { 0x0010, 0x0020, "LO", "Patient ID" },
			new object[] { 0x0010, 0x0030, "DA", "Patient's Birth Date" },
			new object[] { 0x0010, 0x0040, "CS", "Patient's Sex" },
			new object[] { 0x0018, 0x0050, "DS", "Slice Thickness" },
			new object[] { 0x0018, 0x0088, "DS", "Spacing Between Slices" },
			new object[] { 0x0018, 0x1020, "LO", "Software Versions" },
			new object[] { 0x0020, 0x000D, "UI", "Study Instance UID" },
			new object[] { 0x0020, 0x000E, "UI", "Series Instance UID" },
			new object[] { 0x0020, 0x0010, "SH", "Study ID" },
			new object[] { 0x0020, 0x0011, "IS", "Series Number" },
			new object[] { 0x0020, 0x0013, "IS", "Instance Number" },
			new object[] { 0x0020, 0x0032, "DS", "Image Position (Patient)" },
			new object[] { 0x0020, 0x0037, "DS", "Image Orientation (Patient)" },
			new object[] { 0x0020, 0x0052, "UI", "Frame of Reference UID" },
			new object[] { 0x0020, 0x1041, "DS", "Slice Location" },
			new object[] { 0x0028, 0x0002, "US", "Samples per Pixel" },
			new object[] { 0x0028, 0x0004, "CS", "Photometric Interpretation" },
			new object[] { 0x0028, 0x0006, "US", "Planar Configuration" },
			new object[] { 0x0028, 0x0008, "IS", "Number of Frames" },
			new object[] { 0x0028, 0x0009, "AT", "Frame Increment Pointer" },
			new object[] { 0x0028, 0x0010, "US", "Rows" },
			new object[] { 0x0028, 0x0011, "US", "Columns" },
			new object[] { 0x0028, 0x0030, "DS", "Pixel Spacing" },
			new object[] { 0x0028, 0x0100, "US", "Bits Allocated" },
			new object[] { 0x0028, 0x0101, "US", "Bits Stored" },
			new object[] { 0x0028, 0x0102, "US", "High Bit" },
			new object[] { 0x0028, 0x0103, "US", "Pixel Representation" },
			new object[] { 0x0028, 0x1050, "DS", "Window Center" },
			new object[] { 0x0028, 0x1051, "DS", "Window Width" },
			new object[] { 0x0028, 0x1052, "DS", "Rescale Intercept" },
			new object[] { 0x0028, 0x1053, "DS", "Rescale Slope" },
			new object[] { 0x0028, 0x1054, "LO", "Rescale Type" },
			new object[] { 0x3002, 0x0002, "SH", "RT Image Label" },
			new object[] { 0x3002, 0x0011, "DS", "Image Plane Pixel Spacing" },
			new object[] { 0x3004, 0x0002, "CS", "Dose Units" },
			new object[] { 0x3004, 0x0004, "CS", "Dose Type" },
			new object[] { 0x3004, 0x000A, "CS", "Dose Summation Type" },
			new object[] { 0x3004, 0x000C, "DS", "Grid Frame Offset Vector" },
			new object[] { 0x3004, 0x000E, "DS", "Dose Grid Scaling" },
			new object[] { 0x300A, 0x0002, "SH", "RT Plan Label" },
			new object[] { 0x300C, 0x0002, "SQ", "Referenced RT Plan Sequence" },
			new object[] { 0x7FE0, 0x0010, "OW", "Pixel Data" },
		};

		private static Dictionary<uint, object[]> Table_;
		private static Dictionary<uint, object[]> Table
		{
			get
			{
				if (Table_ == null)
				{
					var Table = new Dictionary<uint, object[]>();
					foreach (object[] Entry in Entries) Table[(uint)(int)Entry[0] << 16 | (uint)(int)Entry[1]] = Entry;
					Table_ = Table;
				}
				return Table_;
			}
		}

		/// <summary>The entry (group, element, VR, name) of a tag, or null.</summary>
		public static object[] Entry(ushort Group, ushort Element)
		{
			object[] Entry;
			return Table.TryGetValue((uint)Group << 16 | Element, out Entry) ? Entry : null;
		}

		/// <summary>The VR of a tag; group lengths are UL, unknown tags UN.</summary>
		public static string VR(ushort Group, ushort Element)
		{
			if (Element == 0x0000) return "UL";
			object[] Found = Entry(Group, Element);
			return Found != null ? (string)Found[2] : "UN";
		}
	}
}
