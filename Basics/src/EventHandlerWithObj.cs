namespace Basics
{
	/// <summary>
	/// Event handler with extra passed object.
	/// </summary>
	public delegate void EventHandlerWithObj<ObjectType>(object sender, EventArgsWithObj<ObjectType> args);
}
