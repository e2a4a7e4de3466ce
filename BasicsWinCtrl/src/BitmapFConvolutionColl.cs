/*
 * Keeps one process-wide list of convolution filters behind a lock and hands out snapshot arrays
 * of it. Replacing the list through the property raises Changed with the new contents.
 * GetObjectData writes the count and each filter under keys built from the prefix. SetObjectData
 * reads them back and assigns the result through the same property, so a load also raises Changed.
 */
using System;
using System.Collections.Generic;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// The convolution filters the user keeps; saved with the program's static settings
    /// (RecurSerializableStatic).
    /// </summary>
    public static class BitmapFConvolutionColl
    {
        /// <summary>
        /// Guarded by locking on itself and reached only through the property, so callers never
        /// hold the live list.
        /// </summary>
        private static readonly List<IBitmapFConvolution> BitmapFConvolutions_ = new List<IBitmapFConvolution>();

        public static IBitmapFConvolution[] BitmapFConvolutions
        {
            // Returns a snapshot, so changing the returned array leaves the collection as it is.
            get { lock (BitmapFConvolutions_) return BitmapFConvolutions_.ToArray(); }
            set
            {
                lock (BitmapFConvolutions_)
                {
                    BitmapFConvolutions_.Clear();
                    // A null value leaves the collection empty.
                    if (value != null)
                        BitmapFConvolutions_.AddRange(value);
                }
                // Raised after the lock is released, with a fresh snapshot read through the
                // getter; sender is null because the class is static.
                Changed?.Invoke(null, new BitmapFConvolutionArrayEventArgs { BitmapFConvolutionArray = BitmapFConvolutions });
            }
        }

        /// <summary>
        /// Raised with the whole collection after it changed.
        /// </summary>
        public static event EventHandler<BitmapFConvolutionArrayEventArgs> Changed;

        public static void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            IBitmapFConvolution[] bfc = BitmapFConvolutions;
            // Keys are prefix + "_1" for the count and prefix + "_2_" + index for each filter; for
            // example, prefix "Conv" with two filters writes Conv_1 = 2, Conv_2_0 and Conv_2_1.
            info.AddValue(prefix + 1.ToString(), bfc.Length);
            for (int i = 0; i < bfc.Length; i++)
                info.AddValue(prefix + 2.ToString() + "_" + i.ToString(), (object)bfc[i]);
        }

        public static void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            int n = info.GetInt32(prefix + 1.ToString());
            List<IBitmapFConvolution> bfc = new List<IBitmapFConvolution>();
            // Stored values that are not IBitmapFConvolution are skipped, so the loaded list can
            // be shorter than n.
            for (int i = 0; i < n; i++)
                if (info.GetValue(prefix + 2.ToString() + "_" + i.ToString(), typeof(object)) is IBitmapFConvolution bfcx)
                    bfc.Add(bfcx);
            BitmapFConvolutions = bfc.ToArray();
        }
    }
}
