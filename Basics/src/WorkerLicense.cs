using System;
using System.ComponentModel;

namespace Basics
{

    [LicenseProvider(typeof(BaseLicenseProvider))]
    public class WorkerLicense
    {
        /// <summary>
        /// Checks if the specified worker type is licensed with a worker license (has to be determined with the worker class itself, e.g. <see cref="MatParametrization.GeneticSurrogate"/>)
        /// </summary>
        /// <typeparam name="T">Any type with a licensed base class (<see cref="MatParametrization.GeneticSurrogate"/> has to be licensed with a <see cref="BaseLicense"/>) </typeparam>
        /// <exception cref="Exception">If the instance is not licensed with the <see cref="BaseLicense"/>, <see cref="BaseLicenseProvider"/> and the <see cref="WorkerLicense"/></exception>
        /// <returns>True if the type is able to instantiate a worker type T (like the GeneticSurrogate), otherwise false</returns>
        public static bool Valid<T>() where T : class, new()
        {
            Type t = typeof(T);
            string typeGuid = t.GUID.ToString();
            // A throwaway instance of T is created only to pass to the licence validation.
            License l = LicenseManager.Validate(t, new T());

            if (l == null)
                return false;

            // Unlike a null licence, a key mismatch throws instead of returning false.
            if (l.LicenseKey.CompareTo(typeGuid) != 0)
                throw new Exception("License for '" + t.FullName + "' was not granted.");

            // Only BaseLicense carries a worker key; any other licence type counts as not
            // licensed.
            string workerGuid = l is BaseLicense ? (l as BaseLicense).WorkerKey : null;

            if (workerGuid == null)
                return false;

            // Substring search, so the type GUID may be anywhere in the worker key, for example
            // within a list of several GUIDs.
            return workerGuid.LastIndexOf(typeGuid) >= 0;
        }

        /// <summary>
        /// Do not use this constructor
        /// </summary>
        private WorkerLicense()
        {

        }
    }

}
