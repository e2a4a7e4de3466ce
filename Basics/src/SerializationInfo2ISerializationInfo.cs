/*
 * Adapts a System.Runtime.Serialization.SerializationInfo to the ISerializationInfo interface, so
 * code written against that interface can run inside standard ISerializable serialization. Every
 * member forwards directly to the wrapped instance with no extra logic, so names, conversions and
 * exceptions are those of SerializationInfo.
 */
using System;
using System.Text;
using System.Runtime.Serialization;

namespace Basics
{
	/// <summary>
	/// Provides storage for values associated with the object being serialized.
	/// </summary>
	public class SerializationInfo2ISerializationInfo : ISerializationInfo
	{
		private SerializationInfo info;

		/// <summary>
		/// The wrapped info is stored without a check, so a null argument only fails at the first
		/// forwarded call.
		/// </summary>
		public SerializationInfo2ISerializationInfo(SerializationInfo info) { this.info = info; }

		// *** methods *** ///
		public void AddValue(string name, object val, Type type) { info.AddValue(name, val, type); }
		/// <summary>
		/// Separate primitive overloads make overload resolution pick the matching typed
		/// SerializationInfo.AddValue, so the value is recorded with its exact primitive type
		/// instead of going through the object overload.
		/// </summary>
		public void AddValue(string name, ulong val) { info.AddValue(name, val); }
		public void AddValue(string name, uint val) { info.AddValue(name, val); }
		public void AddValue(string name, ushort val) { info.AddValue(name, val); }
		public void AddValue(string name, float val) { info.AddValue(name, val); }
		public void AddValue(string name, sbyte val) { info.AddValue(name, val); }
		/// <summary>
		/// The stored type is taken from the value at run time, or object when val is null.
		/// </summary>
		public void AddValue(string name, object val) { info.AddValue(name, val); }
		public void AddValue(string name, long val) { info.AddValue(name, val); }
		public void AddValue(string name, int val) { info.AddValue(name, val); }
		public void AddValue(string name, short val) { info.AddValue(name, val); }
		public void AddValue(string name, double val) { info.AddValue(name, val); }
		public void AddValue(string name, decimal val) { info.AddValue(name, val); }
		public void AddValue(string name, DateTime val) { info.AddValue(name, val); }
		public void AddValue(string name, char val) { info.AddValue(name, val); }
		public void AddValue(string name, byte val) { info.AddValue(name, val); }
		public void AddValue(string name, bool val) { info.AddValue(name, val); }
		public void AddValue(string name, string val) { info.AddValue(name, val); }

		/// <summary>
		/// Each getter looks the name up and converts the stored value to the requested type; a
		/// missing name throws SerializationException.
		/// </summary>
		public int GetInt32(string name) { return info.GetInt32(name); }
		public object GetValue(string name, Type type) { return info.GetValue(name, type); }
		/// <summary>
		/// The cast unboxes the result, so a null stored for a value-type T throws instead of
		/// yielding default.
		/// </summary>
		public T GetValue<T>(string name) { return (T)info.GetValue(name, typeof(T)); }
		public byte GetByte(string name) { return info.GetByte(name); }
		public decimal GetDecimal(string name) { return info.GetDecimal(name); }
		public uint GetUInt32(string name) { return info.GetUInt32(name); }
		public float GetSingle(string name) { return info.GetSingle(name); }
		public sbyte GetSByte(string name) { return info.GetSByte(name); }
		public long GetInt64(string name) { return info.GetInt64(name); }
		public double GetDouble(string name) { return info.GetDouble(name); }
		public bool GetBoolean(string name) { return info.GetBoolean(name); }
		public DateTime GetDateTime(string name) { return info.GetDateTime(name); }
		public ushort GetUInt16(string name) { return info.GetUInt16(name); }
		public ulong GetUInt64(string name) { return info.GetUInt64(name); }
		public string GetString(string name) { return info.GetString(name); }
		public char GetChar(string name) { return info.GetChar(name); }
		public short GetInt16(string name) { return info.GetInt16(name); }

		/// <summary>
		/// Returns the SerializationInfoEnumerator typed as object, so callers must cast it to walk
		/// the entries.
		/// </summary>
		public object GetEnumerator() { return info.GetEnumerator(); }

		/// <summary>
		/// Changes the type the data will be deserialized as, which also updates FullTypeName and
		/// AssemblyName.
		/// </summary>
		public void SetType(Type type) { info.SetType(type); }

		// *** properties *** ///
		public int MemberCount { get { return info.MemberCount; } }
		public string AssemblyName { get { return info.AssemblyName; } set { info.AssemblyName = value; } }
		public string FullTypeName { get { return info.FullTypeName; } set { info.FullTypeName = value; } }
	}
}
