// Stand-in for the openDicom library, namespace openDicom.File: a DICOM file read from a stream
// (stubs/Shared/DicomPart10.cs does the parsing), with its meta information and pixel data.
using System;
using System.IO;
using DicomStandIn;
using openDicom.DataStructure.DataSet;

namespace openDicom.File
{
	public sealed class TransferSyntax
	{
		public readonly string Uid;
		public readonly bool IsLittleEndian;
		internal TransferSyntax(DicomPart10 File) { Uid = File.TransferSyntaxUid; IsLittleEndian = File.LittleEndian; }
	}

	public sealed class MetaInformation
	{
		public readonly TransferSyntax TransferSyntax;
		internal readonly Sequence Sequence;
		internal MetaInformation(DicomPart10 File)
		{
			TransferSyntax = new TransferSyntax(File);
			Sequence = new Sequence(File.Meta);
		}
	}

	/// <summary>The pixel module of the data set and its Pixel Data element.</summary>
	public sealed class PixelData
	{
		public readonly int SamplesPerPixel, BitsAllocated, BitsStored, HighBit, Rows, Columns;
		public readonly bool IsJpeg;
		/// <summary>The Pixel Data element (7FE0,0010).</summary>
		public readonly DataElement Data;
		private readonly DicomElementRaw Raw;

		internal PixelData(DicomPart10 File, DicomElementRaw Raw)
		{
			this.Raw = Raw;
			Data = new DataElement(Raw);
			SamplesPerPixel = UShort(File, 0x0002, 1);
			Rows = UShort(File, 0x0010, 0);
			Columns = UShort(File, 0x0011, 0);
			BitsAllocated = UShort(File, 0x0100, 0);
			BitsStored = UShort(File, 0x0101, BitsAllocated);
			HighBit = UShort(File, 0x0102, BitsStored - 1);
			IsJpeg = File.IsJpeg;
		}

		private static int UShort(DicomPart10 File, ushort Element, int Default)
		{
			DicomElementRaw Found = File.Find(0x0028, Element);
			object[] Values = Found != null ? Found.Values() : null;
			return Values != null && Values.Length > 0 ? Convert.ToInt32(Values[0]) : Default;
		}

		/// <summary>The pixel bytes as stored: native data as one array holding every frame,
		/// encapsulated data as one array per fragment.</summary>
		public byte[][] ToBytesArray()
		{
			if (Raw.Fragments != null) return Raw.Fragments.ToArray();
			return new[] { Raw.Bytes };
		}
	}

	public sealed class DicomFile
	{
		private readonly DicomPart10 File;
		public readonly MetaInformation MetaInformation;
		public readonly PixelData PixelData;

		/// <summary>Reads the DICOM file from the start of the stream.</summary>
		public DicomFile(Stream Stream)
		{
			File = DicomPart10.Read(Stream);
			MetaInformation = new MetaInformation(File);
			DicomElementRaw Pixels = File.Find(0x7FE0, 0x0010);
			if (Pixels != null) PixelData = new PixelData(File, Pixels);
		}

		public bool HasPixelData { get { return PixelData != null; } }

		/// <summary>The meta information and the data set joined in one sequence.</summary>
		public Sequence GetJointDataSets()
		{
			var Joint = new System.Collections.Generic.List<DicomElementRaw>(File.Meta);
			Joint.AddRange(File.DataSet);
			return new Sequence(Joint);
		}
	}
}
