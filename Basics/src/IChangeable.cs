using System;

namespace Basics
{
	/// <summary>
	/// Interface to an changeable class.
	/// </summary>
	public interface IChangeable
	{
		/// <summary>
		/// Checks if the data has changed. Is false at creation.
		/// </summary>
		bool DataChanged
        {get; set;}

		/// <summary>
		/// Fires if the <see cref="DataChanged"/> has changed.
		/// </summary>
		event EventHandler DataChangedChanged;
	}
}
