/*
 * Saves and restores another object's state on its behalf, through an ISerializationInfo.
 */
namespace Basics
{
	public interface ISerializationSurrogate
	{
		void GetObjectData(object obj, ISerializationInfo info, IStreamingContext context);
		void SetObjectData(object obj, ISerializationInfo info, IStreamingContext context, ISurrogateSelector selector);
	}
}
