/*
 * Serializes objects to binary form and back, over streams, Base64 strings, byte arrays and files,
 * with an optional GUID key. The object path runs through RecurSerializable_BinaryFormatter. The
 * flat path instead hands a SerializationInfoSerializable bound to the stream to a GetObjectData
 * or SetObjectData delegate, and Copy and Clone use that flat path over a memory stream. Keyed
 * overloads share one layout: a random 16-byte IV, then 16 bytes from GuidToDerivedKey, then
 * Rijndael ciphertext made with the key GUID's bytes, so readers can pick the matching key from
 * several candidates before decrypting. Static get and set handlers can be registered in pairs and
 * run together under a shared prefix.
 */
#region Using directives

using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;
using System.Reflection.Emit;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using Basics;

#endregion

namespace Basics
{
	public static class RecurSerializable
	{
		/// <summary>
		/// Called with the key prefix to write under; the flat entry points pass String.Empty, and
		/// GetObjectDataFlatStatic passes its prefix with "G" appended.
		/// </summary>
		public delegate void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context);

		#region ObjectDataFlatStaticAdd

		/// <summary>
		/// Looks up public or non-public static GetObjectDataStatic and SetObjectDataStatic methods
		/// taking exactly (string, ISerializationInfo, IStreamingContext), and registers reflection
		/// wrappers for them as one pair. A null type is ignored, while either method missing
		/// throws before anything is registered, so a pair is never half added.
		/// </summary>
		public static void ObjectDataFlatStaticAdd(Type TypeWithStaticSerialization)
		{

			if (TypeWithStaticSerialization == null)
				return;

			var mi_SetObjectData = TypeWithStaticSerialization.GetMethod("SetObjectDataStatic", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static, null, new Type[] {typeof(string), typeof(ISerializationInfo), typeof(IStreamingContext)}, null);
			var mi_GetObjectData = TypeWithStaticSerialization.GetMethod("GetObjectDataStatic", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static, null, new Type[] {typeof(string), typeof(ISerializationInfo), typeof(IStreamingContext)}, null);

			if (mi_SetObjectData == null)
				throw new Exception("RecurSerializable.ObjectDataFlatInvokingAdd: '" + TypeWithStaticSerialization + "' does not have a static method SetObjectData(string, ISerializationInfo, IStreamingContext).");

			if (mi_GetObjectData == null)
				throw new Exception("RecurSerializable.ObjectDataFlatInvokingAdd: '" + TypeWithStaticSerialization + "' does not have a static method GetObjectData(string, ISerializationInfo, IStreamingContext).");

			// Each wrapper calls Invoke with a null target, which suits only static methods; an
			// exception thrown inside arrives wrapped in a TargetInvocationException.
			ObjectDataFlatStaticAdd(
				delegate(string prefix, ISerializationInfo info, IStreamingContext context)
				{
					mi_GetObjectData.Invoke(null, new object[] {prefix, info, context});
				}
				, delegate(string prefix, ISerializationInfo info, IStreamingContext context)
				{
					mi_SetObjectData.Invoke(null, new object[] {prefix, info, context});
				}
				);

		}

		/// <summary>
		/// Adds one handler to each event in the same call, so get and set handlers keep matching
		/// registration order and run in that order; adding the same pair twice makes both run
		/// twice.
		/// </summary>
		public static void ObjectDataFlatStaticAdd(GetObjectData GetObjectData, SetObjectData SetObjectData)
		{

			if (GetObjectData == null)
				throw new Exception("RecurSerializable.ObjectDataFlatInvokingAdd: GetObjectData cannot be null.");

			if (SetObjectData == null)
				throw new Exception("RecurSerializable.ObjectDataFlatInvokingAdd: SetObjectData cannot be null.");

			GetObjectDataFlatStatic_ += GetObjectData;
			SetObjectDataFlatStatic_ += SetObjectData;

		}

		public delegate void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context);

		#endregion

		#region ObjectDataFlatPublicStaticInvoking

		/// <summary>
		/// Multicast events holding every registered pair; being static, registrations last for the
		/// process and are shared by all callers.
		/// </summary>
		private static event GetObjectData GetObjectDataFlatStatic_;
		private static event SetObjectData SetObjectDataFlatStatic_;

		/// <summary>
		/// Runs every registered get handler in registration order, each receiving the same prefix
		/// with "G" appended, e.g. prefix "A" becomes "AG"; with nothing registered it writes
		/// nothing.
		/// </summary>
		public static void GetObjectDataFlatStatic(string prefix, ISerializationInfo info, IStreamingContext context)
		{

			if (GetObjectDataFlatStatic_ != null)
				GetObjectDataFlatStatic_(prefix + "G", info, context);

		}

		/// <summary>
		/// Mirrors GetObjectDataFlatStatic with the same "G" suffix and the same handler order, so
		/// each set handler gets the prefix its get partner was given.
		/// </summary>
		public static void SetObjectDataFlatStatic(string prefix, ISerializationInfo info, IStreamingContext context)
		{

			if (SetObjectDataFlatStatic_ != null)
				SetObjectDataFlatStatic_(prefix + "G", info, context);

		}

		#endregion

		#region DerivedKey

		/// <summary>
		/// Turns a key GUID into a second GUID that keyed streams store in their header, letting
		/// readers tell which candidate key was used without trying to decrypt; the key itself is
		/// not written.
		/// </summary>
		public static Guid GuidToDerivedKey(Guid guid)
		{

			// The same salt array is passed to PasswordDeriveBytes and as the IV argument of
			// CryptDeriveKey.
			byte[] SaltValueBytes = new byte[] {0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08};
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(guid.ToString(), SaltValueBytes);
			// A 192-bit TripleDES key is 24 bytes; when CryptDeriveKey is not supported, the key
			// is derived from the GUID text in managed code instead.
			try { SaltValueBytes = pdb.CryptDeriveKey("TripleDES", "SHA1", 192, SaltValueBytes); }
			catch (NotSupportedException) { SaltValueBytes = CryptDeriveKeyTripleDESSHA1(guid.ToString()); } // Mono has no CryptoAPI behind CryptDeriveKey

			byte[] me;
			// Guid.Empty supplies a 16-byte buffer, so only the first 16 of the 24 derived bytes
			// are kept.
			me = Guid.Empty.ToByteArray();

			for (int i = 0; i < me.Length; i++)
				me[i] = SaltValueBytes[i];

			return new Guid(me);

		}

		/// <summary>
		/// The key CryptDeriveKey("TripleDES", "SHA1", 192, ...) derives from a password, computed without the CryptoAPI:
		/// the SHA1 hash of the password is expanded by the 0x36 and 0x5C pads to 24 bytes, which get DES parity.
		/// </summary>
		private static byte[] CryptDeriveKeyTripleDESSHA1(string Password)
		{
			SHA1 sha = SHA1.Create();
			byte[] h = sha.ComputeHash(new UTF8Encoding(false).GetBytes(Password));
			byte[] b1 = new byte[64], b2 = new byte[64];
			for (int i = 0; i < 64; i++)
			{
				// The SHA1 hash is 20 bytes, so positions 20 to 63 hold the pad byte alone.
				b1[i] = (byte)(0x36 ^ (i < h.Length ? h[i] : 0));
				b2[i] = (byte)(0x5C ^ (i < h.Length ? h[i] : 0));
			}
			// The two 20-byte hashes give 40 bytes, of which the first 24 form the key.
			byte[] k = sha.ComputeHash(b1).Append(sha.ComputeHash(b2)).Section(0, 24);
			// Sets each byte's lowest bit so the byte has an odd count of one bits: bits 1 to 7
			// are counted and bit 0 becomes 1 when that count is even. Example: 0x03 has one set
			// bit among bits 1 to 7, an odd count, so bit 0 is cleared and the byte becomes 0x02.
			for (int i = 0; i < k.Length; i++)
			{
				int ones = 0;
				for (int b = 1; b < 8; b++) ones += (k[i] >> b) & 1;
				k[i] = (byte)((k[i] & 0xFE) | (ones % 2 == 0 ? 1 : 0));
			}
			return k;
		}

		#endregion

		#region ToCode

		/// <summary>
		/// Formats bytes as a C# array initializer, ten values per line, each as three decimal
		/// digits followed by a comma and two spaces, e.g. { 7, 200 } gives "007,  200,  " on one
		/// indented line. A null ArrayName leaves out the declaration, giving the bare initializer
		/// that GetObjectCode embeds.
		/// </summary>
		public static string ToCode(this byte[] b, string ArrayName)
		{

			string Indent = "  ";
			string NewLine = Environment.NewLine;
			string Indent2 = NewLine + Indent + Indent;

			StringBuilder sb = new StringBuilder();

			if (ArrayName != null)
				sb.Append("byte[] " + ArrayName + " = ");

			sb.Append("{ ");
			for (int i = 0; i < b.Length; i++)
			{

				// Starts a new, doubly indented line before values 0, 10, 20 and so on; an empty
				// array emits no value line at all.
				if (i % 10 == 0)
					sb.Append(Indent2);

				sb.Append(b[i].ToString("000") + ",  ");

			}

			string s = sb.ToString();
			if (!s.EndsWith(NewLine))
				s += NewLine;

			// The closing brace goes on its own line, indented once.
			s += Indent + "};";

			return s;

		}

		#endregion

		#region ToObjectCode

		/// <summary>
		/// Builds source text that recreates ToObj by casting the result of DeserializeFromMem over
		/// its unkeyed serialized bytes. With a VariableName the assignment is wrapped in a #region
		/// and #endregion pair named after the variable; a null object yields the text null.
		/// </summary>
		private static string GetObjectCode(this IRecurSerializable ToObj, string VariableName)
		{

			string NewLine = CodeSerializable.NewLine;
			string text = "null";

			if (ToObj != null)
				text = "(" + ToObj.GetType().FullName + ") Basics.RecurSerializable.DeserializeFromMem(" + ToCode(SerializeToMem(ToObj), null) + ");";

			if (VariableName != null)
				text = "#region   " + VariableName + " = ... ;" + NewLine + VariableName + " = " + text + NewLine + "#endregion   " + VariableName + " = ... ;";

			return text;

		}

		#endregion

		#region KeyValidForStream, KeyValidForFile, KeyValidForMem

		/// <summary>
		/// Reads the 32-byte header of a keyed stream, a 16-byte IV and then the 16-byte derived
		/// GUID, and returns true as soon as one candidate's GuidToDerivedKey matches it. The
		/// stream is left just past the header, and an empty key list returns false.
		/// </summary>
		public static bool KeyValidForStream(Stream stream, params Guid[] Key_guid)
		{

			// NewGuid only provides a 16-byte buffer here; the read overwrites its contents.
			byte[] InitVectorArray = Guid.NewGuid().ToByteArray();
			stream.Read(InitVectorArray, 0, InitVectorArray.Length);
			
			byte[] _key_guid = Guid.NewGuid().ToByteArray();
			stream.Read(_key_guid, 0, _key_guid.Length);
			Guid guid = new Guid(_key_guid);

			for (int kgi = 0; kgi < Key_guid.Length; kgi++)
			{
				if (GuidToDerivedKey(Key_guid[kgi]) == guid)
					return true;
			}

			return false;

		}

		/// <summary>
		/// Opens the file read-only, sharing reads with others, and closes it even when the check
		/// throws.
		/// </summary>
		public static bool KeyValidForFile(string FileName, params Guid[] Key_guid)
		{

			Stream f;
			f = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);

			try
			{
				return KeyValidForStream(f, Key_guid);
			}
			finally
			{
				f.Close();
				f.Dispose();
			}

		}

		public static bool KeyValidForMem(byte[] ByteArray, params Guid[] Key_guid)
		{

			MemoryStream ms;
			ms = new MemoryStream(ByteArray);
			ms.Position = 0;

			return KeyValidForStream(ms, Key_guid);

		}

		#endregion

		#region Serialize/Deserialize from/to Stream/Base64/Memory/File

		/// <summary>
		/// Unkeyed form: the formatter output goes straight to the stream with no header, using
		/// StreamingContextState.Other.
		/// </summary>
		public static void SerializeToStream(Stream stream, object Obj)
		{

			IFormatter formatter = new RecurSerializable_BinaryFormatter(new StreamingContext(StreamingContextState.Other));
			formatter.Serialize(stream, Obj);

		}

		/// <summary>
		/// Writes the IV, then the derived GUID, then the formatter output encrypted with Rijndael
		/// under the raw 16 bytes of Key_guid, a 128-bit key, with zero padding. Closing the
		/// CryptoStream writes the final padded block and also closes the caller's stream.
		/// </summary>
		public static void SerializeToStream(Stream stream, object Obj, Guid Key_guid)
		{

			byte[] InitVectorArray = Guid.NewGuid().ToByteArray();
			stream.Write(InitVectorArray, 0, InitVectorArray.Length);

			// The IV array's length is 16, the size of any GUID's bytes, so the whole derived GUID
			// is written.
			stream.Write(GuidToDerivedKey(Key_guid).ToByteArray(), 0, InitVectorArray.Length);

			SymmetricAlgorithm sma;
			sma = new RijndaelManaged();
			sma.Padding = PaddingMode.Zeros;

			Stream stream_encrypt;
			stream_encrypt = new CryptoStream(stream, sma.CreateEncryptor(Key_guid.ToByteArray(), InitVectorArray), CryptoStreamMode.Write);

			IFormatter formatter = new RecurSerializable_BinaryFormatter(new StreamingContext(StreamingContextState.Other));
			formatter.Serialize(stream_encrypt, Obj);
			stream_encrypt.Flush();
			stream_encrypt.Close();

		}

		/// <summary>
		/// Reads unkeyed, headerless data, with StreamingContextState.File as the context state.
		/// </summary>
		public static object DeserializeFromStream(Stream stream)
		{

			IFormatter formatter = new RecurSerializable_BinaryFormatter(new StreamingContext(StreamingContextState.File));
			return formatter.Deserialize(stream);

		}

		/// <summary>
		/// Expects the layout of the keyed SerializeToStream. With no key it throws before reading
		/// anything; with no matching key it throws after consuming the 32 header bytes.
		/// </summary>
		public static object DeserializeFromStream(Stream stream, params Guid[] Key_guid)
		{

			if (Key_guid.Length == 0)
			{
				throw new Exception("RecurSerializable.DeserializeFromStream: Decryption key not provided.");
			}

			byte[] InitVectorArray = Guid.NewGuid().ToByteArray();
			stream.Read(InitVectorArray, 0, InitVectorArray.Length);
			
			byte[] _key_guid = Guid.NewGuid().ToByteArray();
			stream.Read(_key_guid, 0, _key_guid.Length);
			Guid guid = new Guid(_key_guid);
			
			byte[] key_guid = null;
			
			// The loop does not stop at a match, so if several candidates match, the last one is
			// used.
			for (int kgi = 0; kgi < Key_guid.Length; kgi++)
			{
				if (GuidToDerivedKey(Key_guid[kgi]) == guid)
				{
					key_guid = Key_guid[kgi].ToByteArray();
				}
			}
			
			if (key_guid == null)
			{
				throw new Exception("RecurSerializable.DeserializeFromStream: Decryption key not valid.");
			}

			object Obj = null;

			SymmetricAlgorithm sma;
			sma = new RijndaelManaged();
			sma.Padding = PaddingMode.Zeros;

			Stream stream_encrypt;
			// The CryptoStream is closed in finally, even when deserializing throws, and closing
			// it also closes the caller's stream.
			stream_encrypt = new CryptoStream(stream, sma.CreateDecryptor(key_guid, InitVectorArray), CryptoStreamMode.Read);

			try
			{
				IFormatter formatter = new RecurSerializable_BinaryFormatter(new StreamingContext(StreamingContextState.Other));
				Obj = formatter.Deserialize(stream_encrypt);
			}
			finally
			{
				{
					stream_encrypt.Flush();
					stream_encrypt.Close();
					stream_encrypt.Dispose();
				}
			}

			return Obj;

		}

		/// <summary>
		/// Unkeyed serialization into memory returned as Base64 text; the unkeyed
		/// DeserializeFromBase64 reverses it.
		/// </summary>
		public static string SerializeToBase64(object Obj)
		{

			MemoryStream ms = new MemoryStream();
			SerializeToStream(ms, Obj);
			ms.Flush();

			return Convert.ToBase64String(ms.ToArray());

		}

		/// <summary>
		/// ToArray still returns the bytes after the CryptoStream has closed ms, since a
		/// MemoryStream keeps its buffer after closing.
		/// </summary>
		public static string SerializeToBase64(object Obj, Guid Key_guid)
		{

			MemoryStream ms = new MemoryStream();
			SerializeToStream(ms, Obj, Key_guid);
			ms.Flush();

			return Convert.ToBase64String(ms.ToArray());

		}

		public static object DeserializeFromBase64(string str)
		{

			MemoryStream ms;
			ms = new MemoryStream(Convert.FromBase64String(str));
			ms.Position = 0;

			return DeserializeFromStream(ms);

		}

		public static object DeserializeFromBase64(string str, params Guid[] Key_guid)
		{

			MemoryStream ms;
			ms = new MemoryStream(Convert.FromBase64String(str));
			ms.Position = 0;

			return DeserializeFromStream(ms, Key_guid);

		}

		public static byte[] SerializeToMem(object Obj)
		{

			MemoryStream ms = new MemoryStream();
			SerializeToStream(ms, Obj);
			ms.Flush();
			byte[] b = ms.ToArray();
			ms.Dispose();
			return b;

		}

		public static byte[] SerializeToMem(object Obj, Guid Key_guid)
		{

			MemoryStream ms = new MemoryStream();
			SerializeToStream(ms, Obj, Key_guid);
			ms.Flush();
			byte[] b = ms.ToArray();
			ms.Dispose();
			return b;

		}

		/// <summary>
		/// Reads unkeyed bytes, such as the arrays GetObjectCode embeds in generated code.
		/// </summary>
		public static object DeserializeFromMem(byte[] ByteArray)
		{

			MemoryStream ms;
			ms = new MemoryStream(ByteArray);
			ms.Position = 0;

			object o = DeserializeFromStream(ms);
			ms.Dispose();
			return o;

		}

		public static object DeserializeFromMem(byte[] ByteArray, params Guid[] Key_guid)
		{

			MemoryStream ms;
			ms = new MemoryStream(ByteArray);
			ms.Position = 0;

			object o = DeserializeFromStream(ms, Key_guid);
			ms.Dispose();
			return o;

		}

		/// <summary>
		/// Goes through the keyed overload with Guid.Empty, so every file gets the IV and
		/// derived-GUID header; the unkeyed DeserializeFromFile passes the same Guid.Empty and so
		/// reads it back.
		/// </summary>
		public static void SerializeToFile(string FileName, object Obj)
		{
			SerializeToFile(FileName, Obj, Guid.Empty);
		}

		public static void SerializeToFile(string FileName, object Obj, Guid Key_guid)
		{

			Stream stream;
			// FileMode.Create replaces any existing file.
			stream = new FileStream(FileName, FileMode.Create);

			try
			{
				SerializeToStream(stream, Obj, Key_guid);
			}
			finally
			{
				stream.Close();
				stream.Dispose();
			}

		}

		public static object DeserializeFromFile(string FileName)
		{
			return DeserializeFromFile(FileName, Guid.Empty);
		}

		/// <summary>
		/// Opens the file for shared reading and closes it in finally, even if the key check or
		/// deserializing throws.
		/// </summary>
		public static object DeserializeFromFile(string FileName, params Guid[] Key_guid)
		{

			Stream stream;
			stream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			object o = null;

			try
			{
				o = DeserializeFromStream(stream, Key_guid);
			}
			finally
			{
				stream.Close();
				stream.Dispose();
			}
				

			return o;

		}

		#endregion

		#region Copy

		/// <summary>
		/// Copies FromObj into the existing ToObj by running FromObj.GetObjectData into a temporary
		/// memory stream and then ToObj.SetObjectData over the same info object, both with an empty
		/// prefix and a Clone context.
		/// </summary>
		public static void Copy<T>(this T ToObj, T FromObj) where T : class, IRecurSerializable
		{

			Stream stream = new MemoryStream();
			ISerializationInfo info = new SerializationInfoSerializable(stream, new StreamingContext(StreamingContextState.Clone));

			FromObj.GetObjectData(String.Empty, info, ((SerializationInfoSerializable) info).Context);

			stream.Flush();
			// Rewinds between writing and reading so SetObjectData starts at the first byte
			// GetObjectData wrote.
			stream.Position = 0;

			ToObj.SetObjectData(String.Empty, info, ((SerializationInfoSerializable) info).Context);

			stream.Close();
			stream.Dispose();

		}

		/// <summary>
		/// Creates a new instance of FromObj's runtime type through its parameterless constructor,
		/// public or not, and fills it with Copy. A null FromObj throws NullReferenceException at
		/// GetType, and a type without such a constructor throws before anything is created.
		/// </summary>
		public static T Clone<T>(T FromObj) where T : class, IRecurSerializable
		{

			Type ObjType = FromObj.GetType();

			ConstructorInfo ci = ObjType.GetConstructor(
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
				null,
				new Type[] { },
				null
				);

			if (ci == null)
				throw new Exception("RecurSerializable.Clone: Class '" + ObjType.FullName +
					"' does not implement parameterless standard constructor as needed to deserialize IRecurSerializable objects.");

			IRecurSerializable ToObj = ci.Invoke(new object[] { }) as IRecurSerializable;

			ToObj.Copy<IRecurSerializable>(FromObj);

			// The instance has FromObj's own runtime type, which is T or derives from it, so this
			// cast holds.
			if(ToObj is T)
				return (T) ToObj;
			
			return ToObj as T;

		}
		
		#endregion

		#region SerializeFlat/DeserializeFlat to/from Stream/Base64/Memory/File

		/// <summary>
		/// Whatever the delegate writes through the info object is the whole output, with no type
		/// information and no header.
		/// </summary>
		public static void SerializeFlatToStream(Stream stream, GetObjectData GetObjectData)
		{

			ISerializationInfo info = new SerializationInfoSerializable(stream, new StreamingContext(StreamingContextState.Clone));

			GetObjectData(String.Empty, info, ((SerializationInfoSerializable) info).Context);

		}

		/// <summary>
		/// Uses the same header and Rijndael settings as the keyed SerializeToStream, but the
		/// content comes from the delegate writing through the info object.
		/// </summary>
		public static void SerializeFlatToStream(Stream stream, GetObjectData GetObjectData, Guid Key_guid)
		{

			byte[] InitVectorArray = Guid.NewGuid().ToByteArray();
			stream.Write(InitVectorArray, 0, InitVectorArray.Length);

			stream.Write(GuidToDerivedKey(Key_guid).ToByteArray(), 0, InitVectorArray.Length);

			stream.Flush();

			SymmetricAlgorithm sma;
			sma = new RijndaelManaged();
			sma.Padding = PaddingMode.Zeros;

			CryptoStream stream_encrypt;
			stream_encrypt = new CryptoStream(stream, sma.CreateEncryptor(Key_guid.ToByteArray(), InitVectorArray), CryptoStreamMode.Write);

			ISerializationInfo info = new SerializationInfoSerializable(stream_encrypt, new StreamingContext(StreamingContextState.Clone));

			GetObjectData(String.Empty, info, ((SerializationInfoSerializable) info).Context);

			if (stream_encrypt != null)
			{
				stream_encrypt.Flush();
				// FlushFinalBlock writes the last, zero-padded block; Close then also closes the
				// caller's stream.
				stream_encrypt.FlushFinalBlock();
				stream_encrypt.Close();
			}

		}

		public static void DeserializeFlatFromStream(Stream stream, SetObjectData SetObjectData)
		{

			ISerializationInfo info = new SerializationInfoSerializable(stream, new StreamingContext(StreamingContextState.Clone));

			SetObjectData(String.Empty, info, ((SerializationInfoSerializable) info).Context);

		}

		/// <summary>
		/// Reverses the keyed SerializeFlatToStream: checks the header against the candidates as
		/// DeserializeFromStream does, then lets SetObjectData read through a decrypting stream
		/// that is closed in finally.
		/// </summary>
		public static void DeserializeFlatFromStream(Stream stream, SetObjectData SetObjectData, params Guid[] Key_guid)
		{

			if (Key_guid.Length == 0)
			{
				throw new Exception("RecurSerializable.DeserializeFlatFromStream: Decryption key not provided.");
			}

			byte[] InitVectorArray = Guid.NewGuid().ToByteArray();
			stream.Read(InitVectorArray, 0, InitVectorArray.Length);
			
			byte[] _key_guid = Guid.NewGuid().ToByteArray();
			stream.Read(_key_guid, 0, _key_guid.Length);
			Guid guid = new Guid(_key_guid);
			
			byte[] key_guid = null;
			
			for (int kgi = 0; kgi < Key_guid.Length; kgi++)
			{
				if (GuidToDerivedKey(Key_guid[kgi]) == guid)
				{
					key_guid = Key_guid[kgi].ToByteArray();
				}
			}
			
			if (key_guid == null)
			{
				throw new Exception("RecurSerializable.DeserializeFromStream: Decryption key not valid.");
			}
			
			SymmetricAlgorithm sma;
			sma = new RijndaelManaged();
			sma.Padding = PaddingMode.Zeros;

			CryptoStream stream_encrypt;
			stream_encrypt = new CryptoStream(stream, sma.CreateDecryptor(key_guid, InitVectorArray), CryptoStreamMode.Read);

			try
			{
				ISerializationInfo info = new SerializationInfoSerializable(stream_encrypt, new StreamingContext(StreamingContextState.Clone));
				SetObjectData(String.Empty, info, ((SerializationInfoSerializable) info).Context);
			}
			finally
			{
				stream_encrypt.Close();
				stream_encrypt.Dispose();
			}

		}

		/// <summary>
		/// Unkeyed flat output as Base64; pass it, with the matching SetObjectData, to the unkeyed
		/// DeserializeFlatFromBase64.
		/// </summary>
		public static string SerializeFlatToBase64(GetObjectData GetObjectData)
		{

			MemoryStream ms = new MemoryStream();
			SerializeFlatToStream(ms, GetObjectData);
			ms.Flush();

			return Convert.ToBase64String(ms.ToArray());

		}

		public static string SerializeFlatToBase64(GetObjectData GetObjectData, Guid Key_guid)
		{

			MemoryStream ms = new MemoryStream();
			SerializeFlatToStream(ms, GetObjectData, Key_guid);
			ms.Flush();

			return Convert.ToBase64String(ms.ToArray());

		}

		public static void DeserializeFlatFromBase64(string str, SetObjectData SetObjectData)
		{

			MemoryStream ms;
			ms = new MemoryStream(Convert.FromBase64String(str));
			ms.Position = 0;

			DeserializeFlatFromStream(ms, SetObjectData);

			ms.Dispose();

		}

		public static void DeserializeFlatFromBase64(string str, SetObjectData SetObjectData, params Guid[] Key_guid)
		{

			MemoryStream ms;
			ms = new MemoryStream(Convert.FromBase64String(str));
			ms.Position = 0;

			DeserializeFlatFromStream(ms, SetObjectData, Key_guid);

			ms.Dispose();

		}

		public static byte[] SerializeFlatToMem(GetObjectData GetObjectData)
		{

			MemoryStream ms = new MemoryStream();
			SerializeFlatToStream(ms, GetObjectData);
			ms.Flush();
			return ms.ToArray();

		}

		public static byte[] SerializeFlatToMem(GetObjectData GetObjectData, Guid Key_guid)
		{

			MemoryStream ms = new MemoryStream();
			SerializeFlatToStream(ms, GetObjectData, Key_guid);
			ms.Flush();
			return ms.ToArray();

		}

		public static void DeserializeFlatFromMem(byte[] ByteArray, SetObjectData SetObjectData)
		{

			MemoryStream ms;

			ms = new MemoryStream(ByteArray);
			ms.Position = 0;

			DeserializeFlatFromStream(ms, SetObjectData);
			ms.Dispose();

		}

		public static void DeserializeFlatFromMem(byte[] ByteArray, SetObjectData SetObjectData, params Guid[] Key_guid)
		{

			MemoryStream ms;

			ms = new MemoryStream(ByteArray);
			ms.Position = 0;

			DeserializeFlatFromStream(ms, SetObjectData, Key_guid);
			ms.Dispose();

		}

		/// <summary>
		/// Like SerializeToFile, goes through the keyed overload with Guid.Empty, so the file
		/// carries the header and reads back with the unkeyed DeserializeFlatFromFile rather than
		/// the unkeyed stream or memory readers.
		/// </summary>
		public static void SerializeFlatToFile(string FileName, GetObjectData GetObjectData)
		{
			SerializeFlatToFile(FileName, GetObjectData, Guid.Empty);
		}

		public static void SerializeFlatToFile(string FileName, GetObjectData GetObjectData, Guid Key_guid)
		{

			Stream stream;
			stream = new FileStream(FileName, FileMode.Create);

			try
			{
				SerializeFlatToStream(stream, GetObjectData, Key_guid);
			}
			finally
			{
				stream.Close();
				stream.Dispose();
			}

		}

		public static void DeserializeFlatFromFile(string FileName, SetObjectData SetObjectData)
		{
			DeserializeFlatFromFile(FileName, SetObjectData, Guid.Empty);
		}

		public static void DeserializeFlatFromFile(string FileName, SetObjectData SetObjectData, params Guid[] Key_guid)
		{

			Stream stream;

			stream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);

			try
			{
				DeserializeFlatFromStream(stream, SetObjectData, Key_guid);
			}
			finally
			{
				stream.Close();
				stream.Dispose();
			}

		}

		#endregion


	}

	/// <summary>
	/// Applies to classes only; the parameterless constructor gives Version_Minor false and
	/// Duration int.MaxValue, and each one-argument constructor fills the other value with that
	/// same default.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class RecurSerializableAttribute : Attribute
	{

		private readonly int Duration_;
		private readonly bool Version_Minor_;

		public RecurSerializableAttribute()
			: this(false, int.MaxValue)
		{
		}

		public RecurSerializableAttribute(bool Version_Minor)
			: this(Version_Minor, int.MaxValue)
		{
		}

		public RecurSerializableAttribute(int Duration)
			: this(false, Duration)
		{
		}

		public RecurSerializableAttribute(bool Version_Minor, int Duration)
		{
			Version_Minor_ = Version_Minor;
			Duration_ = Duration;
		}

		public int Duration
		{
			get { return Duration_; }
		}

		public bool Version_Minor
		{
			get { return Version_Minor_; }
		}

	}

}
