using System;

namespace Basics
{
	/// <summary>
	/// Event arguments with an integer index pointing into an array of classes.
	/// </summary>
	public class EventArgsWithIndex : EventArgs
	{
		/// <summary>
		/// Creator.
		/// </summary>
		public EventArgsWithIndex() { }
		/// <summary>
		/// Creator.
		/// </summary>
		/// <param name="Index">The index.</param>
		public EventArgsWithIndex(int Index) { this.Index = Index; }
		/// <summary>
		/// The index.
		/// </summary>
		public int Index { get; set; }
	}
}
