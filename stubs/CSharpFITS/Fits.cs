// Stand-in for the CSharpFITS library (namespaces nom.tam.fits and nom.tam.util): reads and
// writes FITS files (2880-byte blocks of 80-character header cards, big-endian data) with image
// HDUs, only the members that 003 BitmapManagedFileHandlerFits calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using nom.tam.util;

namespace nom.tam.util
{
	/// <summary>A big-endian writer over a stream.</summary>
	public class BufferedDataStream
	{
		private readonly BufferedStream Stream;

		public BufferedDataStream(Stream Stream)
		{
			this.Stream = new BufferedStream(Stream);
		}

		public long Position { get; private set; }

		public void Write(byte[] Bytes)
		{
			Stream.Write(Bytes, 0, Bytes.Length);
			Position += Bytes.Length;
		}

		/// <summary>Writes the value in big-endian order.</summary>
		public void WriteBigEndian(byte[] Value)
		{
			if (BitConverter.IsLittleEndian) Array.Reverse(Value);
			Write(Value);
		}

		public void Flush()
		{
			Stream.Flush();
		}
	}
}

namespace nom.tam.fits
{
	/// <summary>The header of an HDU: keyword cards in order.</summary>
	public class Header
	{
		private readonly List<KeyValuePair<string, string>> Cards = new List<KeyValuePair<string, string>>();

		/// <summary>Adds the card, or replaces the value of a keyword already there.</summary>
		public void AddValue(string Key, string Value, string Comment)
		{
			Set(Key, "'" + (Value ?? string.Empty).Replace("'", "''").PadRight(8) + "'", Comment);
		}

		public void AddValue(string Key, double Value, string Comment)
		{
			string Text = Value.ToString("R", CultureInfo.InvariantCulture).ToUpperInvariant();
			// a real value always shows a point or an exponent, so it reads back as real
			if (Text.IndexOf('.') < 0 && Text.IndexOf('E') < 0 && !double.IsNaN(Value) && !double.IsInfinity(Value)) Text += ".0";
			Set(Key, Text, Comment);
		}

		internal void AddValue(string Key, int Value, string Comment)
		{
			Set(Key, Value.ToString(CultureInfo.InvariantCulture), Comment);
		}

		internal void AddValue(string Key, bool Value, string Comment)
		{
			Set(Key, Value ? "T" : "F", Comment);
		}

		private void Set(string Key, string Value, string Comment)
		{
			Key = Key.ToUpperInvariant();
			if (Key.Length > 8) throw new FitsException("Header: keyword '" + Key + "' longer than 8 characters.");
			string Text = Comment == null ? Value : Value + " / " + Comment;
			int Index = Cards.FindIndex(c => c.Key == Key);
			if (Index >= 0) Cards[Index] = new KeyValuePair<string, string>(Key, Text);
			else Cards.Add(new KeyValuePair<string, string>(Key, Text));
		}

		/// <summary>The raw value text of a keyword (comment removed), or null.</summary>
		private string Raw(string Key)
		{
			Key = Key.ToUpperInvariant();
			foreach (KeyValuePair<string, string> Card in Cards)
				if (Card.Key == Key) return Card.Value;
			return null;
		}

		/// <summary>The string value of a keyword, or null when the keyword is absent.</summary>
		public string GetStringValue(string Key)
		{
			string Text = Raw(Key);
			if (Text == null) return null;
			Text = Text.TrimStart();
			if (Text.StartsWith("'"))
			{
				var Value = new StringBuilder();
				for (int i = 1; i < Text.Length; i++)
				{
					if (Text[i] == '\'')
					{
						if (i + 1 < Text.Length && Text[i + 1] == '\'') { Value.Append('\''); i++; }
						else break;
					}
					else Value.Append(Text[i]);
				}
				return Value.ToString().TrimEnd();
			}
			int Slash = Text.IndexOf('/');
			return (Slash >= 0 ? Text.Substring(0, Slash) : Text).Trim();
		}

		/// <summary>The numeric value of a keyword, NaN when it is absent or not a number.</summary>
		public double GetDoubleValue(string Key)
		{
			string Text = Raw(Key);
			if (Text == null || Text.TrimStart().StartsWith("'")) return double.NaN;
			int Slash = Text.IndexOf('/');
			Text = (Slash >= 0 ? Text.Substring(0, Slash) : Text).Trim().Replace('D', 'E').Replace('d', 'e');
			double Value;
			return double.TryParse(Text, NumberStyles.Float, CultureInfo.InvariantCulture, out Value) ? Value : double.NaN;
		}

		public int GetIntValue(string Key)
		{
			double Value = GetDoubleValue(Key);
			if (double.IsNaN(Value)) throw new FitsException("Header: keyword '" + Key + "' missing.");
			return (int)Value;
		}

		internal IEnumerable<KeyValuePair<string, string>> All { get { return Cards; } }

		internal void AddCard(string Key, string Text)
		{
			Cards.Add(new KeyValuePair<string, string>(Key, Text));
		}

		internal void Remove(string Key)
		{
			Cards.RemoveAll(c => c.Key == Key);
		}
	}

	public class FitsException : Exception
	{
		public FitsException(string Message) : base(Message) { }
	}

	/// <summary>A header-data unit.</summary>
	public class BasicHDU
	{
		internal BasicHDU(Header Header, object Kernel)
		{
			this.Header = Header;
			this.Kernel = Kernel;
		}

		public Header Header { get; private set; }

		/// <summary>The data: for an image, one array per row (byte[][], short[][], int[][],
		/// long[][], float[][] or double[][] as BITPIX says).</summary>
		public object Kernel { get; private set; }
	}

	public class ImageHDU : BasicHDU
	{
		internal ImageHDU(Header Header, object Kernel) : base(Header, Kernel) { }
	}

	public static class FitsFactory
	{
		/// <summary>An image HDU for a two-dimensional array (rows of byte, short, int, long,
		/// float or double), with the header cards that describe it.</summary>
		public static BasicHDU HDUFactory(object Data)
		{
			var Rows = Data as Array;
			if (Rows == null || Rows.Length == 0 || !(Rows.GetValue(0) is Array)) throw new FitsException("FitsFactory: a non-empty array of rows is expected.");
			Type Element = Rows.GetType().GetElementType().GetElementType();
			int Bitpix = Fits.BitpixOf(Element);
			var Header = new Header();
			Header.AddValue("SIMPLE", true, null);
			Header.AddValue("BITPIX", Bitpix, null);
			Header.AddValue("NAXIS", 2, null);
			Header.AddValue("NAXIS1", ((Array)Rows.GetValue(0)).Length, null);
			Header.AddValue("NAXIS2", Rows.Length, null);
			Header.AddValue("EXTEND", true, null);
			return new ImageHDU(Header, Data);
		}
	}

	/// <summary>A FITS file: its HDUs, read from a file or built to be written.</summary>
	public class Fits
	{
		private const int Block = 2880;
		private readonly List<BasicHDU> HDUs = new List<BasicHDU>();
		private Stream Input;

		public Fits()
		{
		}

		public Fits(string FileName)
		{
			Input = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
		}

		internal static int BitpixOf(Type Element)
		{
			if (Element == typeof(byte)) return 8;
			if (Element == typeof(short)) return 16;
			if (Element == typeof(int)) return 32;
			if (Element == typeof(long)) return 64;
			if (Element == typeof(float)) return -32;
			if (Element == typeof(double)) return -64;
			throw new FitsException("Fits: data type " + Element + " not supported.");
		}

		/// <summary>The next HDU of the file, or null at its end.</summary>
		public BasicHDU ReadHDU()
		{
			if (Input == null) return null;
			var Header = new Header();
			var Card = new byte[80];
			bool End = false, First = true;
			while (!End)
			{
				for (int c = 0; c < Block / 80; c++)
				{
					if (!ReadFully(Card))
					{
						if (First && c == 0) return null;
						throw new FitsException("Fits: header ends before END.");
					}
					First = false;
					if (End) continue;
					string Text = Encoding.ASCII.GetString(Card);
					string Key = Text.Substring(0, 8).Trim();
					if (Key == "END") { End = true; continue; }
					if (Text.Length > 9 && Text.Substring(8, 2) == "= ") Header.AddCard(Key, Text.Substring(10));
				}
			}
			int Bitpix = Header.GetIntValue("BITPIX"), Axes = Header.GetIntValue("NAXIS");
			if (Axes != 2) throw new FitsException("Fits: only two-dimensional images are read (NAXIS = " + Axes + ").");
			int Width = Header.GetIntValue("NAXIS1"), Height = Header.GetIntValue("NAXIS2");
			int Size = Math.Abs(Bitpix) / 8;
			var Row = new byte[Width * Size];
			Array Rows;
			switch (Bitpix)
			{
				case 8: Rows = new byte[Height][]; break;
				case 16: Rows = new short[Height][]; break;
				case 32: Rows = new int[Height][]; break;
				case 64: Rows = new long[Height][]; break;
				case -32: Rows = new float[Height][]; break;
				case -64: Rows = new double[Height][]; break;
				default: throw new FitsException("Fits: BITPIX " + Bitpix + " not supported.");
			}
			for (int y = 0; y < Height; y++)
			{
				if (!ReadFully(Row)) throw new FitsException("Fits: data ends early.");
				if (BitConverter.IsLittleEndian && Size > 1)
					for (int i = 0; i < Row.Length; i += Size) Array.Reverse(Row, i, Size);
				Array Line = Array.CreateInstance(Rows.GetType().GetElementType().GetElementType(), Width);
				Buffer.BlockCopy(Row, 0, Line, 0, Row.Length);
				Rows.SetValue(Line, y);
			}
			long Data = (long)Width * Height * Size;
			long Padding = (Block - Data % Block) % Block;
			var Skip = new byte[Padding];
			ReadFully(Skip);
			var HDU = new ImageHDU(Header, Rows);
			HDUs.Add(HDU);
			return HDU;
		}

		private bool ReadFully(byte[] Buffer_)
		{
			int Read = 0, n;
			while (Read < Buffer_.Length && (n = Input.Read(Buffer_, Read, Buffer_.Length - Read)) > 0) Read += n;
			return Read == Buffer_.Length;
		}

		public void AddHDU(BasicHDU HDU)
		{
			HDUs.Add(HDU);
		}

		/// <summary>Writes every HDU (header cards, then the data big-endian), each padded to
		/// whole blocks, and flushes the stream.</summary>
		public void Write(BufferedDataStream Stream)
		{
			foreach (BasicHDU HDU in HDUs)
			{
				var Header = new StringBuilder();
				foreach (KeyValuePair<string, string> Card in HDU.Header.All)
				{
					string Text = Card.Key.PadRight(8) + "= " + (Card.Value.StartsWith("'") ? Card.Value : Card.Value.PadLeft(20));
					Header.Append(Text.Length > 80 ? Text.Substring(0, 80) : Text.PadRight(80));
				}
				Header.Append("END".PadRight(80));
				while (Header.Length % Block != 0) Header.Append(' ');
				Stream.Write(Encoding.ASCII.GetBytes(Header.ToString()));
				var Rows = (Array)HDU.Kernel;
				long Data = 0;
				foreach (Array Line in Rows)
				{
					int Size = Buffer.ByteLength(Line) / Math.Max(1, Line.Length);
					var Bytes = new byte[Buffer.ByteLength(Line)];
					Buffer.BlockCopy(Line, 0, Bytes, 0, Bytes.Length);
					if (BitConverter.IsLittleEndian && Size > 1)
						for (int i = 0; i < Bytes.Length; i += Size) Array.Reverse(Bytes, i, Size);
					Stream.Write(Bytes);
					Data += Bytes.Length;
				}
				Stream.Write(new byte[(Block - Data % Block) % Block]);
			}
			Stream.Flush();
		}

		public void Close()
		{
			if (Input != null) Input.Dispose();
			Input = null;
		}
	}
}
