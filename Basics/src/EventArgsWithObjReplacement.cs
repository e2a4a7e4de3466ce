using System;

namespace Basics
{
	/// <summary>
	/// Event arguments offering to replace an old object by a new one at the same place.
	/// The handler sets <see cref="Replace"/> to agree or to refuse.
	/// </summary>
	public class EventArgsWithObjReplacement<ObjectType> : EventArgs
	{
		/// <summary>
		/// Creator.
		/// </summary>
		public EventArgsWithObjReplacement() { }
		/// <summary>
		/// The object at the place now.
		/// </summary>
		public ObjectType OldData { get; set; }
		/// <summary>
		/// The object offered to take its place.
		/// </summary>
		public ObjectType NewData { get; set; }
		/// <summary>
		/// True if <see cref="OldData"/> shall be replaced by <see cref="NewData"/>.
		/// </summary>
		public bool Replace { get; set; }
	}
}
