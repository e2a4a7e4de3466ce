/*
 * Maps a type and streaming context to a surrogate. Selectors can be chained, and GetSurrogate
 * also returns a selector through its out parameter.
 */
using System;

namespace Basics
{
	/// <summary>
	/// Interface to the surrogates selector.
	/// </summary>
	public interface ISurrogateSelector
	{
		void AddSurrogate(Type type, IStreamingContext context, ISerializationSurrogate surrogate);
		void ChainSelector(ISurrogateSelector selector);
		ISurrogateSelector GetNextSelector();
		ISerializationSurrogate GetSurrogate(Type type, IStreamingContext context, out ISurrogateSelector selector);
	}

}
