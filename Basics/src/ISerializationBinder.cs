using System;

namespace Basics
{
	/// <summary>
	/// Serialization Binder.
	/// </summary>
	public interface ISerializationBinder
	{
		/// <summary>
		/// Maps an assembly and type name to the type used for deserialization.
		/// </summary>
		Type BindToType(string assemblyName, string typeName);
	}
}
