/*
 * Keeps three settings equal across all registered ITwain objects. Add subscribes to each object's
 * change events and Remove unsubscribes, and a change event copies the sender's new value to every
 * other registered object. The list is guarded by a lock, while the copying runs outside it on a
 * snapshot.
 */
using System;
using System.Collections.Generic;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Keeps the TWAIN objects of the program's controls on one configuration: when one of the
    /// registered objects changes a setting (interface use, auto rotation, device rotation
    /// detection), the others take it over.
    /// </summary>
    public static class TwainConfigurationManager
    {
        private static readonly List<ITwain> Twains = new List<ITwain>();
        /// <summary>
        /// True while values are being copied. Each assignment raises the same change event on its
        /// target, and this flag stops that event from spreading the value again.
        /// </summary>
        private static bool Synchronizing;

        public static void Add(ITwain Twain)
        {
            if (Twain == null) return;
            lock (Twains)
            {
                // Duplicates return before subscribing, so each object gets one set of handlers.
                if (Twains.Contains(Twain)) return;
                Twains.Add(Twain);
            }
            Twain.AcquireUsingInterfaceChanged += Twain_AcquireUsingInterfaceChanged;
            Twain.AutoRotateChanged += Twain_AutoRotateChanged;
            Twain.DetectDeviceAutoRotateChanged += Twain_DetectDeviceAutoRotateChanged;
        }

        public static void Remove(ITwain Twain)
        {
            if (Twain == null) return;
            // Only an object that was in the list is unsubscribed.
            lock (Twains)
                if (!Twains.Remove(Twain)) return;
            Twain.AcquireUsingInterfaceChanged -= Twain_AcquireUsingInterfaceChanged;
            Twain.AutoRotateChanged -= Twain_AutoRotateChanged;
            Twain.DetectDeviceAutoRotateChanged -= Twain_DetectDeviceAutoRotateChanged;
        }

        private static void Synchronize(object sender, Action<ITwain, ITwain> Assign)
        {
            var From = sender as ITwain;
            if (From == null || Synchronizing) return;
            ITwain[] Others;
            lock (Twains)
                Others = Twains.FindAll(twx => twx != From).ToArray();
            Synchronizing = true;
            try
            {
                foreach (var twx in Others)
                    Assign(twx, From);
            }
            finally
            {
                Synchronizing = false;
            }
        }

        private static void Twain_AcquireUsingInterfaceChanged(object sender, EventArgs e)
        {
            Synchronize(sender, (To, From) => To.AcquireUsingInterface = From.AcquireUsingInterface);
        }

        private static void Twain_AutoRotateChanged(object sender, EventArgs e)
        {
            Synchronize(sender, (To, From) => To.AutoRotate = From.AutoRotate);
        }

        private static void Twain_DetectDeviceAutoRotateChanged(object sender, EventArgs e)
        {
            Synchronize(sender, (To, From) => To.DetectDeviceAutoRotate = From.DetectDeviceAutoRotate);
        }
    }
}
