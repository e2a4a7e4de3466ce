using System;

namespace Basics
{
	/// <summary>
	/// Interface to a class, which can be modified.
	/// </summary>
	public interface IModifiable
	{
		/// <summary>
		/// Fires if the objects <see cref="_Data"/> array was modified up to the next <see cref="UpdateData()"/> call.
		/// </summary>
		event EventHandler DataModified;
	}
}
