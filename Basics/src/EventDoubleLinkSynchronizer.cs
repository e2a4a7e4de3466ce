#pragma warning disable 1591

namespace Basics
{
	/// <summary>
	/// Event handler with supplied index.
	/// </summary>
	public delegate void IndexEventHandler<IndexType>(object sender, IndexEventArgs<IndexType> args);

	/// <summary>
	/// Validation modes of an event double synchronizer.
	/// </summary>
	public enum EventDoubleSynchronizerValidationModes
	{
		/// <summary>
		/// When a synchronizer validates: only on request, after the last edit, or after the first
		/// edit.
		/// </summary>
		Manual = 0,
		AfterLastEdit = 1,
		AfterFirstEdit = 2
	}

}
