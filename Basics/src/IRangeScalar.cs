using System;

namespace Basics
{
	/// <summary>
	/// Interface to a 1D range.
	/// </summary>
	public interface IRangeScalar: IRecurSerializable, ICloneable, IComparable
	{
		/// <summary>
		/// Minimum of range.
		/// </summary>
		double Min
            {get;}

        /// <summary>
        /// Maximum of range.
        /// </summary>
        double Max
			{get;}

		/// <summary>
		/// Checks if a scalar value is in range.
		/// </summary>
		/// <param name="x">Scalar input value.</param>
        /// <returns>True, if <see cref="Min"/> &lt;= <paramref name="x"/> &lt;= <see cref="Max"/>, otherwise false.</returns>
        bool Includes(double x);
		/// <summary>
		/// Checks if another range is in here.
		/// </summary>
		/// <param name="Range">Other range.</param>
        /// <returns>True if <see cref="Min"/> &lt;= <paramref name="Range"/>.<see cref="Min"/> and <paramref name="Range"/>.<see cref="Max"/> &lt;= <see cref="Max"/>, otherwise false.</returns>
        bool Includes(IRangeScalar Range);
		/// <summary>
		/// Width of range.
		/// </summary>
		/// <returns>The width if <see cref="Min"/> &lt;= <see cref="Max"/>, NaN if any not defined, otherwise a negative width.</returns>
		double Width
            {get;}

		/// <summary>
		/// Returns nearest value.
		/// </summary>
		/// <param name="x">Current value.</param>
		/// <returns>Nearest value.</returns>
		double Nearest(double x);
		/// <summary>
		/// Compares that two objects are equal in theirs content.
		/// </summary>
		/// <param name="rs">Other range.</param>
		/// <returns>True if their content is equal, otherwise false.</returns>
		bool SameAs(IRangeScalar rs);
	}
	
}
