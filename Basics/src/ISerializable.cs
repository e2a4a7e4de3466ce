using System;

namespace Basics
{
	/// <summary>
	/// Serializable interface.
	/// </summary>
	public interface ISerializable
	{
		/// <summary>
		/// Writes this object's state into info.
		/// </summary>
		void GetObjectData(ISerializationInfo info, IStreamingContext context);
	}
}
