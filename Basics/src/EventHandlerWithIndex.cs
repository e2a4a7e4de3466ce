namespace Basics
{
	/// <summary>
	/// Event handler with supplied integer index for pointing in array of classes.
	/// </summary>
	public delegate void EventHandlerWithIndex(object sender, EventArgsWithIndex args);	
}
