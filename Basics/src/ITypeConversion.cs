using System;

namespace Basics
{
	/// <summary>
	/// Type conversion from external type.
	/// </summary>
	public interface ITypeConversion<TypeFrom>
	{
		/// <summary>
		/// Copies state from an instance of TypeFrom into this one.
		/// </summary>
		void CopyFrom(TypeFrom From);
	}
}
