namespace Basics
{
	/// <summary>
	/// Event handler with exchangeable old object by a supplied object at the same place.
	/// </summary>
	public delegate void EventHandlerWithObjReplacement<ObjectType>(object sender, EventArgsWithObjReplacement<ObjectType> args);
}
