using System;

namespace Basics
{
	/// <summary>
	/// Streaming Context.
	/// </summary>
	public interface IStreamingContext
	{
		object Context
		{get;}
		/// <summary>
		/// Flags may be combined; All is the union of every flag, 255.
		/// </summary>
		StreamingContextState State
		{get;}
	}
	/// <summary>
	/// Streaming Context state.
	/// </summary>
	[Flags] public enum StreamingContextState 
	{CrossProcess=1, CrossMachine=2, File=4, Persistence=8, Remoting=16, Other=32, Clone=64, CrossAppDomain=128, All=255};
}
