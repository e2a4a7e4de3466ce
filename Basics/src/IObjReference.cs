namespace Basics
{
	/// <summary>
	/// Interface to a reference of an object as e.g. <see cref="IName"/>.
	/// </summary>
	public interface IObjReference: IRecurSerializable, IOrigin
	{
        /// <summary>
        /// Description/Content/Headline/Spectrum of the thing or direct object. Can be set with an XML-Commentary.
        /// </summary>
		string Content
		{get;}
        /// <summary>
		/// Desired literature containing the <see cref="DataRef"/> of this data.
		/// </summary>
		string Literature
		{get;}
        /// <summary>
		/// Code of data within the literature of this data.
		/// </summary>
		string DataRef
		{get;}
        /// <summary>
        /// Url of details.
        /// </summary>
		string Url
		{get;}
	}

	/// <summary>
	/// Interface to a class with an origin as e.g. <see cref="IObjReference"/>.
	/// </summary>
	public interface IOrigin
	{
		/// <summary>
		/// Where this one is coming from (Procedure, calculated from, estimation, free guess, input ...).
		/// </summary>
		string Origin
		{get;}
	}
}
