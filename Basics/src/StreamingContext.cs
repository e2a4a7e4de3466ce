using System.Runtime.Serialization;

namespace Basics
{
	/// <summary>
	/// describes the source and destination of a serialized stream that is specified by the Serialize and Deserialize method.
	/// </summary>
	public class StreamingContext : IStreamingContext
	{
		/// <summary>
		/// The context object is optional and may stay null.
		/// </summary>
		private StreamingContextState ContextState;
		private object ContextObj;

		/// <summary>
		/// Both values are fixed at construction and exposed read-only.
		/// </summary>
		public StreamingContext(StreamingContextState ContextState, object ContextObj)
		{
			this.ContextState = ContextState;
			this.ContextObj = ContextObj;
		}
		public StreamingContext(StreamingContextState ContextState) : this(ContextState, null) { }

		public StreamingContextState State { get { return ContextState; } }
		public object Context { get { return ContextObj; } }
	}
}
