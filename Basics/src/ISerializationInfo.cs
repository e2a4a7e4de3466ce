/*
 * A name-keyed store that a serializer fills and reads back. The typed AddValue overloads write a
 * value under a name, and the matching Get methods read it again by that name. AssemblyName and
 * FullTypeName record the type being stored, and SetType sets that type.
 */
using System;

namespace Basics
{
	/// <summary>
	/// Serialization Info.
	/// </summary>
	public interface ISerializationInfo
	{
		string AssemblyName 
        {get; set;}
		string FullTypeName 
        {get; set;}
		int MemberCount 
        {get;}
        
        void AddValue(string name, string val);
		void AddValue(string name, bool val);
		void AddValue(string name, byte val);
		void AddValue(string name, char val);
		void AddValue(string name, System.DateTime val);
		void AddValue(string name, decimal val);
		void AddValue(string name, double val);
		void AddValue(string name, Int16 val);
		void AddValue(string name, Int32 val);
		void AddValue(string name, Int64 val);
		void AddValue(string name, object val);
		void AddValue(string name, sbyte val);
		void AddValue(string name, float val);
		void AddValue(string name, UInt16 val);
		void AddValue(string name, UInt32 val);
		void AddValue(string name, UInt64 val);
		/// <summary>
		/// This overload passes an explicit Type along with the value.
		/// </summary>
		void AddValue(string name, object val, Type type);

		/// <summary>
		/// This is the untyped counterpart of the Get methods: the caller passes the expected type
		/// and casts the result.
		/// </summary>
		object GetValue(string name, Type type);
		bool GetBoolean(string name);
		byte GetByte(string name);
		char GetChar(string name);
		System.DateTime GetDateTime(string name);
		decimal GetDecimal(string name);
		double GetDouble(string name);
		Int16 GetInt16(string name);
		Int32 GetInt32(string name);
		Int64 GetInt64(string name);
		sbyte GetSByte(string name);
		float GetSingle(string name);
		string GetString(string name);
		UInt16 GetUInt16(string name);
		UInt32 GetUInt32(string name);
		UInt64 GetUInt64(string name);

		/// <summary>
		/// Returns object rather than a typed enumerator, so a caller must cast it before walking
		/// the stored entries.
		/// </summary>
		object GetEnumerator();

		void SetType(Type type);
	}
	
}
