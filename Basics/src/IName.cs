namespace Basics
{
	/// <summary>
	/// Interface to named entity.
	/// </summary>
	public interface IName
	{
		/// <summary>
		/// Name of the entity, readable and writable.
		/// </summary>
		string Name
		{get; set;}
	}
}
