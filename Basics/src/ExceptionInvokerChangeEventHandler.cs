namespace Basics
{
	/// <summary>
	/// Event handler for a changed exception invoker.
	/// </summary>
	public delegate void ExceptionInvokerChangeEventHandler(object sender, ObjectBase obj);
}
