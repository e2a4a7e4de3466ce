/*
 * Holds one license's data: a license key, an owner key, an optional worker key, an expiration
 * time and a last-update time. These values are set only through constructors and read through
 * getters. Every constructor chain ends in the two-key constructor, which compares the calling
 * assembly's public-key token with this assembly's before storing anything. Dispose clears the
 * stored keys and resets the expiration.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Basics;

namespace Basics
{
    public sealed class BaseLicense: License, IDisposable
    {
        private string  LicenseKey_;
        private string  OwnerKey_;
        /// <summary>
        /// Defaults apply when a constructor does not supply the value: WorkerKey stays empty, and
        /// Expiration and LastUpdate stay at DateTime.MaxValue.
        /// </summary>
        private string  WorkerKey_ = string.Empty;
        private DateTime Expiration_ = DateTime.MaxValue;
        private DateTime LastUpdate_ = DateTime.MaxValue;

        public BaseLicense(string LicenseKey, string OwnerKey) : base()
        {
            // Each assembly full name has its spaces removed and is split on "PublicKeyToken=",
            // and the text after that marker is compared ordinally; any difference throws. A name
            // without the marker yields a single-element array, so indexing [1] throws
            // IndexOutOfRangeException instead.
            if (string.Compare(Assembly.GetCallingAssembly().FullName.Replace(" ", "").Split(new string[] { "PublicKeyToken=" }, StringSplitOptions.None)[1], typeof(BaseLicense).Assembly.FullName.Replace(" ", "").Split(new string[] { "PublicKeyToken=" }, StringSplitOptions.None)[1]) != 0)
            {
                throw new Exception("BaseLicense.ctor: Unauthorized license instantiation through '" + Assembly.GetCallingAssembly().FullName + "', contact the provider of the software.");
            }
            this.LicenseKey_ = LicenseKey;
            this.OwnerKey_ = OwnerKey;
        }

        public BaseLicense(string LicenseKey, string OwnerKey, string WorkerKey) : this(LicenseKey, OwnerKey)
        {
            this.WorkerKey_ = WorkerKey;
        }

        public BaseLicense(string LicenseKey, string OwnerKey, DateTime Expiration) : this(LicenseKey, OwnerKey)
        {
            // Rebuilding from Ticks keeps the same tick count, but the new value's Kind is
            // Unspecified whatever the argument's Kind was.
            this.Expiration_ = new DateTime(Expiration.Ticks);
        }

        public BaseLicense(string LicenseKey, string OwnerKey, DateTime Expiration, DateTime LastUpdate) : this(LicenseKey, OwnerKey)
        {
            this.Expiration_ = new DateTime(Expiration.Ticks);
            this.LastUpdate_ = new DateTime(LastUpdate.Ticks);
        }

        public BaseLicense(string LicenseKey, string OwnerKey, string WorkerKey, DateTime Expiration) : this(LicenseKey, OwnerKey, Expiration)
        {
            this.WorkerKey_ = WorkerKey;
        }

        public BaseLicense(string LicenseKey, string OwnerKey, string WorkerKey, DateTime Expiration, DateTime LastUpdate) : this(LicenseKey, OwnerKey, Expiration, LastUpdate)
        {
            this.WorkerKey_ = WorkerKey;
        }

        public override string LicenseKey
        {
            get 
            {
                return this.LicenseKey_;
            }
        }

        public string OwnerKey
        {
            get
            {
                return this.OwnerKey_;
            }
        }

        public string WorkerKey
        {
            get
            {
                return this.WorkerKey_;
            }
        }

        public DateTime Expiration
        {
            get
            {
                return this.Expiration_;
            }
        }

        public DateTime LastUpdate
        {
            get
            {
                return this.LastUpdate_;
            }
        }

        /// <summary>
        /// After Dispose the three key getters return null and Expiration returns MaxValue, while
        /// LastUpdate keeps its value.
        /// </summary>
        public override void Dispose()
        {
            this.LicenseKey_ = null;
            this.OwnerKey_ = null;
            this.WorkerKey_ = null;
            this.Expiration_ = DateTime.MaxValue;
        }
    }
}
