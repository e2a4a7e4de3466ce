namespace Basics
{
	/// <summary>
	/// Interface for serialization with code.
	/// </summary>
	public interface ICodeSerializable
	{
        /// <summary>
        /// Returns a string, representing all sub-objects in CSharp code under usage of variable name as reference.
        /// </summary>
        /// <param name="VariableName">"Name of variable which should be used for reference.</param>
        /// <returns>The code string.</returns>
		string GetObjectCode(string VariableName);
	}
}
