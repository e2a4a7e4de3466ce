/*
 * Reports whether the licensing component grants a license to Verify_License. Validation, the key
 * match and the owner-key format must all pass, and any exception becomes false.
 */
using System;
using System.ComponentModel;

namespace Basics
{
    [LicenseProvider(typeof(BaseLicenseProvider))]
    public class Verify_License
    {
        /// <summary>
        /// Checks whether the MaterialLibrary is licensed
        /// </summary>
        /// <returns>True if the library is licensed</returns>
        public static bool IsLicensed()
        {
            try
            {
                License l = LicenseManager.Validate(typeof(Verify_License), new Verify_License());
                if (l == null)
                    return false;

                // The license key must equal this type's GUID in string form.
                if (l.LicenseKey.CompareTo(typeof(Verify_License).GUID.ToString()) != 0)
                    return false;

                BaseLicense bl = l as BaseLicense;
                string[] newowners = bl.OwnerKey.Split('|');

                // Each '|'-separated part of OwnerKey must parse as a Guid; a bad part throws, and
                // the catch turns that into false.
                for (int i = 0; i < newowners.Length; i++)
                    new Guid(newowners[i]);

                return true;
            }
            catch
            {
                return false;
            }
        }
    }	

}
