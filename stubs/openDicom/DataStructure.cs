// Stand-in for the openDicom library (namespaces openDicom.DataStructure, .DataSet, .Registry,
// .File): only the members that 009 DicomOpenDicom calls, over the Part 10 reader in
// stubs/Shared/DicomPart10.cs.
using System;
using System.Collections.Generic;
using DicomStandIn;

namespace openDicom.DataStructure
{
	/// <summary>A data element tag; Group and Element are four upper-case hex digits.</summary>
	public sealed class Tag
	{
		public readonly string Group;
		public readonly string Element;

		public Tag(ushort Group, ushort Element)
		{
			this.Group = Group.ToString("X4");
			this.Element = Element.ToString("X4");
		}

		internal ushort GroupId { get { return Convert.ToUInt16(Group, 16); } }
		internal ushort ElementId { get { return Convert.ToUInt16(Element, 16); } }

		/// <summary>The entry of the global dictionary; a tag it does not hold gets an entry
		/// of VR UN described as unknown.</summary>
		public openDicom.Registry.DataElementDictionaryEntry GetDictionaryEntry()
		{
			if (!openDicom.Registry.DataElementDictionary.GlobalAssigned)
				openDicom.Registry.DataElementDictionary.GlobalLoadDefault();
			return openDicom.Registry.DataElementDictionary.Global[this]
				?? new openDicom.Registry.DataElementDictionaryEntry(this, new ValueRepresentation("UN"), "Unknown");
		}

		public override string ToString() { return "(" + Group + "," + Element + ")"; }
	}

	public sealed class ValueRepresentation
	{
		public readonly string Name;
		public ValueRepresentation(string Name) { this.Name = Name; }
		public override string ToString() { return Name; }
	}

	public sealed class ValueLength
	{
		/// <summary>Length in bytes as written; -1 when undefined.</summary>
		public readonly int Value;
		public ValueLength(int Value) { this.Value = Value; }
	}

	/// <summary>The values of a data element, typed by its VR (decimal for DS, long for IS,
	/// ushort for US, string for text, byte[] for OB/OW, Sequence for items of SQ).</summary>
	public sealed class Value
	{
		private readonly object[] Values;
		internal Value(object[] Values) { this.Values = Values; }
		public int Count { get { return Values.Length; } }
		public object this[int Index] { get { return Values[Index]; } }
		public object[] ToArray() { return (object[])Values.Clone(); }
	}
}

namespace openDicom.DataStructure.DataSet
{
	using openDicom.DataStructure;

	public sealed class DataElement
	{
		public readonly Tag Tag;
		public readonly ValueRepresentation VR;
		public readonly ValueLength ValueLength;
		public readonly Value Value;
		/// <summary>Stream position of the first value byte.</summary>
		public readonly long StreamPosition;

		internal DataElement(DicomElementRaw Raw)
		{
			Tag = new Tag(Raw.Group, Raw.Element);
			VR = new ValueRepresentation(Raw.VR);
			ValueLength = new ValueLength(Raw.Length);
			StreamPosition = Raw.ValuePosition;
			object[] Values = Raw.Values();
			if (Raw.Items != null)
				Values = Raw.Items.ConvertAll(Item => (object)new Sequence(Item)).ToArray();
			Value = new Value(Values);
		}

		public override string ToString() { return Tag + " " + VR; }
	}

	/// <summary>An ordered list of data elements (a data set or a sequence item).</summary>
	public class Sequence
	{
		private readonly List<DataElement> Elements = new List<DataElement>();

		internal Sequence(IEnumerable<DicomElementRaw> Raws)
		{
			foreach (DicomElementRaw Raw in Raws) Elements.Add(new DataElement(Raw));
		}

		internal Sequence(IEnumerable<DataElement> Elements)
		{
			this.Elements.AddRange(Elements);
		}

		public int Count { get { return Elements.Count; } }
		public DataElement this[int Index] { get { return Elements[Index]; } }
		public DataElement[] ToArray() { return Elements.ToArray(); }

		/// <summary>All elements in one flat sequence: each element followed by the elements of
		/// its sequence items, depth first.</summary>
		public Sequence GetJointSubsequences()
		{
			var Joint = new List<DataElement>();
			Join(this, Joint);
			return new Sequence(Joint);
		}

		private static void Join(Sequence Sequence, List<DataElement> Joint)
		{
			foreach (DataElement Element in Sequence.Elements)
			{
				Joint.Add(Element);
				for (int i = 0; i < Element.Value.Count; i++)
					if (Element.Value[i] is Sequence) Join((Sequence)Element.Value[i], Joint);
			}
		}
	}
}

namespace openDicom.Registry
{
	using openDicom.DataStructure;

	public sealed class DataElementDictionaryEntry
	{
		public readonly Tag Tag;
		public readonly ValueRepresentation VR;
		public readonly string Description;

		public DataElementDictionaryEntry(Tag Tag, ValueRepresentation VR, string Description)
		{
			this.Tag = Tag;
			this.VR = VR;
			this.Description = Description;
		}
	}

	/// <summary>The data element dictionary: tag to VR and description.</summary>
	public sealed class DataElementDictionary
	{
		private readonly Dictionary<string, DataElementDictionaryEntry> Entries = new Dictionary<string, DataElementDictionaryEntry>();

		public static DataElementDictionary Global { get; private set; }

		public static bool GlobalAssigned { get { return Global != null; } }

		/// <summary>Loads the built-in dictionary as the global one.</summary>
		public static void GlobalLoadDefault()
		{
			var Dictionary = new DataElementDictionary();
			foreach (object[] Entry in DicomDictionaryTable.Entries)
			{
				var Tag = new Tag((ushort)(int)Entry[0], (ushort)(int)Entry[1]);
				Dictionary.Entries[Tag.ToString()] = new DataElementDictionaryEntry(Tag, new ValueRepresentation((string)Entry[2]), (string)Entry[3]);
			}
			Global = Dictionary;
		}

		/// <summary>The entry of a tag, or null when the dictionary does not hold it.</summary>
		public DataElementDictionaryEntry this[Tag Tag]
		{
			get
			{
				DataElementDictionaryEntry Entry;
				return Entries.TryGetValue(Tag.ToString(), out Entry) ? Entry : null;
			}
		}
	}
}
