using System.Runtime.Serialization;

namespace Basics
{
	/// <summary>
	/// describes the source and destination of a serialized stream that is specified by the Serialize and Deserialize method.
	/// </summary>
	public class StreamingContext2IStreamingContext : IStreamingContext
	{
		private System.Runtime.Serialization.StreamingContext context;

		/// <summary>
		/// The struct is copied in, so later changes to the caller's variable do not show here.
		/// </summary>
		public StreamingContext2IStreamingContext(System.Runtime.Serialization.StreamingContext context) { this.context = context; }

		/// <summary>
		/// The cast keeps the numeric flag value unchanged.
		/// </summary>
		public StreamingContextState State { get { return (StreamingContextState)context.State; } }
		public object Context { get { return context.Context; } }
	}
}
