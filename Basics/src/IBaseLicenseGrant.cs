using System;
using System.ComponentModel;

namespace Basics
{
	/// <summary>
	/// Interface to a license grant.
	/// </summary>
	public interface IBaseLicenseGrant
	{
        /// <summary>
        /// Returns a customized license.
        /// </summary>
        /// <param name="context">License context.</param>
        /// <param name="type">Desired type.</param>
        /// <param name="instance">For which instance.</param>
        /// <returns>License</returns>
		License GetGrant(LicenseContext context, Type type, object instance);
        /// <summary>
        /// Names of modules enabled by this grant.
        /// </summary>
        string[] EnabledModules { get; }
	}
}
