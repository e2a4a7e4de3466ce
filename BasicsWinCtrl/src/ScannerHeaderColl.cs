using System;
using System.Collections.Generic;
using System.IO;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// The known scanners of the program, one ScannerHeader per product name. Kept with the
    /// program's static settings (RecurSerializableStatic) and saved to / read from its own files.
    /// </summary>
    public static class ScannerHeaderColl
    {
        private static readonly List<ScannerHeader> ScannerHeaders_ = new List<ScannerHeader>();

        /// <summary>
        /// A copy of the list of known scanners.
        /// </summary>
        public static List<ScannerHeader> ScannerHeaderAvailable
        {
            get { lock (ScannerHeaders_) return new List<ScannerHeader>(ScannerHeaders_); }
        }

        public static int Length
        {
            get { lock (ScannerHeaders_) return ScannerHeaders_.Count; }
        }

        /// <summary>
        /// File last saved to or read from.
        /// </summary>
        public static string LastKnownFileName { get; private set; } = string.Empty;

        private static bool DataChanged_;
        /// <summary>
        /// True while the list holds changes not yet saved to file.
        /// </summary>
        public static bool DataChanged
        {
            get { return DataChanged_; }
            private set
            {
                if (DataChanged_ == value) return;
                DataChanged_ = value;
                DataChangedChanged?.Invoke(null, EventArgs.Empty);
            }
        }
        public static event EventHandler DataChangedChanged;

        public static event EventHandlerWithObj<ScannerHeader> Added;
        public static event EventHandlerWithObj<ScannerHeader[]> Removed;
        /// <summary>
        /// Raised when a header with the product name of a listed one is added; it replaces the
        /// listed one only when a handler sets Replace.
        /// </summary>
        public static event EventHandlerWithObjReplacement<ScannerHeader> Replacing;

        public static void Add(ScannerHeader ScannerHeader)
        {
            if (ScannerHeader == null) return;
            int idx;
            lock (ScannerHeaders_)
                idx = ScannerHeaders_.FindIndex(shx => shx.ProductName == ScannerHeader.ProductName);
            if (idx >= 0)
            {
                var args = new EventArgsWithObjReplacement<ScannerHeader>();
                args.OldData = ScannerHeaders_[idx];
                args.NewData = ScannerHeader;
                args.Replace = false;
                Replacing?.Invoke(null, args);
                if (!args.Replace) return;
                lock (ScannerHeaders_)
                    ScannerHeaders_[idx] = args.NewData;
            }
            else
                lock (ScannerHeaders_)
                    ScannerHeaders_.Add(ScannerHeader);
            DataChanged = true;
            Added?.Invoke(null, new EventArgsWithObj<ScannerHeader>(ScannerHeader));
        }

        public static void Remove(ScannerHeader[] ScannerHeaders)
        {
            if (ScannerHeaders == null || ScannerHeaders.Length == 0) return;
            lock (ScannerHeaders_)
                foreach (var shx in ScannerHeaders)
                    ScannerHeaders_.Remove(shx);
            DataChanged = true;
            Removed?.Invoke(null, new EventArgsWithObj<ScannerHeader[]>(ScannerHeaders));
        }

        public static void Clear()
        {
            lock (ScannerHeaders_)
                ScannerHeaders_.Clear();
            LastKnownFileName = string.Empty;
            DataChanged = false;
        }

        /// <summary>
        /// The listed headers the selector picks.
        /// </summary>
        public static ScannerHeader[] Query(RecurSerializableCollection.KeySelector Selector)
        {
            lock (ScannerHeaders_)
                return ScannerHeaders_.FindAll(shx => Selector(shx)).ToArray();
        }

        /// <summary>
        /// Saves the list to the file and remembers it as LastKnownFileName.
        /// </summary>
        public static void Save(string FileName)
        {
            using (var fs = new FileStream(FileName, FileMode.Create, FileAccess.Write))
                RecurSerializable.SerializeFlatToStream(fs, GetObjectData);
            LastKnownFileName = FileName;
            DataChanged = false;
        }

        /// <summary>
        /// Replaces the list by the one saved in the file.
        /// </summary>
        public static void Access(string FileName)
        {
            using (var fs = new FileStream(FileName, FileMode.Open, FileAccess.Read))
                RecurSerializable.DeserializeFlatFromStream(fs, SetObjectData);
            LastKnownFileName = FileName;
            DataChanged = false;
        }

        public static void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 1.ToString(), ScannerHeaderAvailable.ToArray());
            info.AddValue(prefix + 2.ToString(), LastKnownFileName);
        }

        public static void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            var sh = info.GetValue(prefix + 1.ToString(), typeof(ScannerHeader[])) as ScannerHeader[];
            lock (ScannerHeaders_)
            {
                ScannerHeaders_.Clear();
                if (sh != null)
                    ScannerHeaders_.AddRange(sh);
            }
            LastKnownFileName = info.GetString(prefix + 2.ToString());
            DataChanged = false;
            DataChangedChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
