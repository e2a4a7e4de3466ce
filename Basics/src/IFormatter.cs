/*
 * Contract for writing an object to a stream and reading it back, configured by a binder, context
 * and surrogate selector.
 */
using System;

namespace Basics
{
	/// <summary>
	/// Serialization formatter.
	/// </summary>
	public interface IFormatter
	{
		void Serialize(System.IO.Stream serializationStream, Object obj);
		object Deserialize(System.IO.Stream serializationStream);
		ISerializationBinder Binder 
        {get; set;}
		IStreamingContext Context 
        {get; set;}
		ISurrogateSelector SurrogateSelector 
        {get; set;}
	}
}
