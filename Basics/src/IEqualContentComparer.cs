namespace Basics
{
	/// <summary>
	/// Compares the content of two instances.
	/// </summary>
	public interface IEqualContentComparer<T>
	{
		/// <summary>
		/// Compares that two instances of the same type are equal in theirs content.
		/// </summary>
		/// <param name="Object">Other instance.</param>
		/// <returns>True if their content is equal, otherwise false.</returns>
		bool SameAs(T Object);
	}
}
