using System;

namespace Basics
{
	/// <summary>
	/// Event handler with exchangeable old object by a supplied object at the same place.
	/// </summary>
	public delegate void EventHandlerWithObjReplacement<ObjectType>(object sender, EventArgsWithObjReplacement<ObjectType> args);

	/// <summary>
	/// Event arguments with an extra passed object.
	/// </summary>
	public class EventArgsWithObj<ObjectType> : EventArgs
	{
		/// <summary>
		/// Creator.
		/// </summary>
		/// <param name="Data">The passed object.</param>
		public EventArgsWithObj(ObjectType Data) { this.Data = Data; }
		/// <summary>
		/// The passed object.
		/// </summary>
		public ObjectType Data { get; set; }
	}
}
