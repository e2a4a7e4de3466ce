using System;
using System.Collections;
using System.ComponentModel;
using System.Security.Cryptography;
using System.IO;

namespace Basics
{
    /// <summary>
    /// Class to organize recurrent serialization
    /// </summary>
    [LicenseProvider(typeof(BaseLicenseProvider))]
    public class RecurSerializableCollection : ObjectBase, IDisposable
    {
		/// <summary>
        /// Returns whether the OSPlatform of the runtime is valid for running this class collection.
        /// </summary>
		public static bool ValidOS
		{
			get 
			{
                // Only Win32NT with a version above 5.0 counts as valid. For example, 5.0 gives
                // false, while 5.1 and 6.0 give true. Every other platform gives false.
                Version v = Environment.OSVersion.Version;
				switch (Environment.OSVersion.Platform)
				{
					case PlatformID.Win32NT:
                        if (v.Major > 5) 
                            return true;
						if (v.Major < 5) 
                            return false;
						return v.Minor > 0;
				}
				return false;
			}
		}

        /// <summary>
        /// Extension of the index-file.
        /// </summary>
        public const string ExtIndex = ".idx";
        // Prefixes for valued saved to / loaded from file.
        private const string prefix_Keys    = "ks";
        private const string prefix_Key     = "k";
        private const string prefix_Obj     = "o";
        private const string prefix_Poss    = "p";
        private const string prefix_guid    = "g";
        
        /// <summary>
        /// Compares two keys
        /// </summary>
        /// <param name="Key1">Key that is compared with Key2</param>
        /// <param name="Key2">Key that is compared with Key1</param>
        /// <returns>Returns 0 if keys are equal, 
        /// a value smaller than 0 if Key 1 is smaller than Key2,
        /// a value greater than 0 if Key 1 is greater than Key2</returns>
        public delegate int KeyComparer(IRecurSerializable Key1, IRecurSerializable Key2);
        
        /// <summary>
        /// Method prototype, that selects a key
        /// </summary>
        /// <param name="Key">Key that is to be selected</param>
        /// <returns>Returns true if key should be selected, false if not</returns>
        public delegate bool KeySelector(IRecurSerializable Key);
        
        private IEqualityComparer kc;
        /// <summary>
        /// Kept in step with al_KeyInMem: the object at index i belongs to the key at index i.
        /// Every add, remove and trim must change both lists alike.
        /// </summary>
        private ArrayList al_ObjInMem;
        private ArrayList al_KeyInMem;
        /// <summary>
        /// Keys listed in the index file, in the same order as pos_OnFile. al_OnFile[i] is the key
        /// of the record that starts at byte pos_OnFile[i] in the data file.
        /// </summary>
        private ArrayList al_OnFile;
        private long[] pos_OnFile = null;
        private string FileName_ = null;
        /// <summary>
        /// Holds the SetKey form of the caller's key, never the key itself. It is Guid.Empty
        /// whenever no file is attached.
        /// </summary>
        private Guid key_guid = Guid.Empty;
        /// <summary>
        /// Random for each instance and never written to file. A key_guid transformed by one
        /// instance cannot be recovered by another.
        /// </summary>
        private Guid any_guid = Guid.NewGuid();
        private bool OverrideOnAdd_ = false;

        private object AddRemoveLock = new object(); // Pseudosemaphore

        /// <summary>
        /// Class contructor
        /// </summary>
        public RecurSerializableCollection() : this((KeyComparer)null) { }

        /// <summary>
        /// Class contructor
        /// </summary>
        /// <param name="kc">Comparer for keys. All inserted keys are verified for compatibility among each other. When null, keys must inherit IComparable.</param>
        public RecurSerializableCollection(KeyComparer kc)
        {
            // The license key must equal this type's GUID string, or construction fails before any
            // list is created.
            if (LicenseManager.Validate(typeof(RecurSerializableCollection), this).LicenseKey.CompareTo(typeof(RecurSerializableCollection).GUID.ToString()) != 0)
            {
                throw new Exception("License for '" + this.GetType().FullName + "' was not granted."); // bad license
		    }
            else
            {
                // With no comparer, kc stays null and key equality falls back to IComparable in
                // ArrayList_IndexOf.
                if (kc != null) this.kc = new KeyComparer2IComparer(kc);

                this.al_ObjInMem  = new ArrayList();
                this.al_KeyInMem   = new ArrayList();
                this.al_OnFile    = new ArrayList();
            }
        }

        /// <summary>
        /// Class contructor, reading all the keys from file. Objects can later be read from file without initially reading them.
        /// </summary>
        /// <param name="kc">Comparer for keys. All inserted keys are verified for compatibility among each other. When null, keys must inherit IComparable.</param>
        /// <param name="FileName">Name of the file that already exists as a collection, the keys are read from</param>
        /// <param name="key_guid">Unique 128 bit number (as Guid) that reads the Index-file (extension .idx).</param>
        public RecurSerializableCollection(KeyComparer kc, string FileName, Guid key_guid) : this(kc)
        {
            AccessFrom(FileName, key_guid);
        }

        /// <summary>
        /// Converts the external key (argument) into an internal key (ArrayList elements and return value) 
        /// </summary>
        /// <param name="key_guid">Unique 128 bit number (as Guid) that reads the Index-file (extension .idx).</param>
        /// <returns>Unique 128 bit number (as Guid) that reads the Index-file (extension .idx).</returns>

		private Guid GetKey(Guid key_guid)
		{
			// Turns the stored key back into the caller's key. The cipher key and IV are both
			// any_guid, which is random per instance, so only this instance can reverse a value
			// made by SetKey. A Guid is 16 bytes, one full 128-bit Rijndael block, so zero padding
			// adds nothing and the output is again exactly 16 bytes.
			RijndaelManaged rm = new RijndaelManaged();
			rm.Padding = PaddingMode.Zeros;
			ICryptoTransform cryptT =  rm.CreateDecryptor(any_guid.ToByteArray(), any_guid.ToByteArray());
			byte[] memory = key_guid.ToByteArray();
			return new Guid(cryptT.TransformFinalBlock(memory, 0, memory.Length));
		}

        /// <summary>
        /// Converts the internal key (this.key_guid) into an external key (for use by the caller by comparison) 
        /// </summary>
        /// <param name="key_guid">Unique 128 bit number (as Guid) that reads the Index-file (extension .idx).</param>
        /// <returns>Unique 128 bit number (as Guid) that reads the Index-file (extension .idx).</returns>
        
        private Guid SetKey(Guid key_guid)
		{
			// Inverse of GetKey, run with the same any_guid key and IV. AccessFrom keeps only this
			// transformed value in key_guid, and DeserializeObject and Deserialize call GetKey on
			// it before each file read.
			RijndaelManaged rm = new RijndaelManaged();
			rm.Padding = PaddingMode.Zeros;
			ICryptoTransform cryptT =  rm.CreateEncryptor(any_guid.ToByteArray(), any_guid.ToByteArray());
			byte[] memory = key_guid.ToByteArray();
			return new Guid(cryptT.TransformFinalBlock(memory, 0, memory.Length));
		}

        /// <summary>
        /// Finds out if the key is present in the keys of the current class.
        /// </summary>
        /// <param name="al_Key">Arraylist of keys that is currently contained in the RSC-class</param>
        /// <param name="Key">Key to seek in al_key (list of already known keys)</param>
        /// <returns>Returns the index for the key that is found in the arraylist.</returns>

        private int ArrayList_IndexOf(ArrayList al_Key, object Key)
        {
            // This is a linear search, so each lookup costs O(n) comparisons.
            if (this.kc != null)
            {
                for (int i = 0; i < al_Key.Count; i++)
                {
                    if (this.kc.Equals(al_Key[i], Key)) return i;
                }
                return -1;
            }
            else
            {
                // Without a comparer, the searched key must implement IComparable, since it is the
                // object CompareTo is called on.
                IComparable Key_ = Key as IComparable;
                for (int i = 0; i < al_Key.Count; i++)
                {
                    if (Key_.CompareTo(al_Key[i]) == 0) return i;
                }
                return -1;
            }
        }

        /// <summary>
        /// Get the name of the file that included the last call.
        /// </summary>
        public string FileName { get { return this.FileName_; } }

        /// <summary>
        /// Adds a Key-Object tuple to the RecurSerializableCollection.
        /// </summary>
        /// <param name="Key">Key part of the tuple to be added.</param>
        /// <param name="Obj">Object part of the tuple to be added.</param>
        public void Add(IRecurSerializable Key, IRecurSerializable Obj)
        {
            // The lock is a Monitor and can be entered again by the same thread. That lets Add
            // call Remove, and lets Add(rsc) call Add, while the lock is already held.
            lock (AddRemoveLock)
            { 
                // Pseudosemaphore - even if using serializable objects for parameters,
                // multiple thread level changes trigger multiple thread level changes.
                if (this.OverrideOnAdd_) Remove(Key);
                else
                { // al_KeyInMem.Contains(Key) does not work
                    if (this.al_KeyInMem.Count > 0)
                        if (ArrayList_IndexOf(this.al_KeyInMem, Key) >= 0) { ExceptionRequest("RecurSerializableCollection.Add: Collection '" + Origin + "' includes already the key '" + Key + "' (in mem)."); return; }
                    if (this.al_OnFile.Count > 0)
                        if (ArrayList_IndexOf(this.al_OnFile, Key) >= 0) { ExceptionRequest("RecurSerializableCollection.Add: Collection '" + Origin + "' includes already the key '" + Key + "' (on file)."); return; }
                }

                this.al_KeyInMem.Add(Key);
                this.al_ObjInMem.Add(Obj);

                // When over the limit, the oldest pairs at the front are dropped. For example,
                // with LengthInMemMax 3 and 5 pairs, the first 2 go. With a limit of 0, a pair is
                // added and dropped at once.
                if (this.al_KeyInMem.Count > LengthInMemMax_)
                {
                    this.al_KeyInMem.RemoveRange(0, al_KeyInMem.Count - LengthInMemMax_);
                    this.al_ObjInMem.RemoveRange(0, al_ObjInMem.Count - LengthInMemMax_);
                }
            }
        }

        /// <summary>
        /// Adds the Key-Object tuples contained in the argument to the current RecurSerializableCollection
        /// </summary>
        /// <param name="rsc">Collection from which the Key-Object tuples are to be added.</param>
        public void Add(RecurSerializableCollection rsc)
        {
            lock (AddRemoveLock)
            { 
                // Pseudosemaphore - even if using serializable objects for parameters,
                // multiple thread level changes trigger multiple thread level changes.
			    IRecurSerializable[] Key = rsc.GetKeys();
                IRecurSerializable[] Obj = rsc.GetObjects();

    			for (int i = 0; i < Key.Length; i++)
	    		{
                    this.Add(Key[i], Obj[i]);
                }
            }
        }

        /// <summary>
        /// Flag, indicating whether a key already registered when adding values to the current collection is to be overridden.
        /// </summary>
        public bool OverrideOnAdd
        {
            get { return this.OverrideOnAdd_; }
            set { this.OverrideOnAdd_ = value; }
        }

        /// <summary>
        /// Removes a key from the collection in memory. Does not remove the key from the file.
        /// </summary>
        /// <param name="Key">Key to be removed from the collection.</param>
        public void Remove(IRecurSerializable Key)
        {
            lock (AddRemoveLock)
            { 
                // Pseudosemaphore - even if using serializable objects for parameters,
                // multiple thread level changes trigger multiple thread level changes.
                int idx = ArrayList_IndexOf(this.al_KeyInMem, Key);
                if (idx < 0) return;

                this.al_KeyInMem.RemoveAt(idx);
                this.al_ObjInMem.RemoveAt(idx);
            }
        }

        /// <summary>
        /// Removes keys and data in memory from the class.
        /// </summary>
        public void Remove()
        {
            // Affects memory only. The file index stays, so Contains is still true for file keys
            // and the indexer reads them from file again.
            this.al_KeyInMem = new ArrayList();
            this.al_ObjInMem = new ArrayList();
        }

        /// <summary>
        /// Checks whether the class instance contains the key in memory or in the file.
        /// </summary>
        /// <param name="Key">Key to look for.</param>
        /// <returns>Wherher the key is in the file or in memory</returns>
        public bool Contains(IRecurSerializable Key)
        {
            lock (AddRemoveLock)
            { 
                // Pseudosemaphore - even if using serializable objects for parameters,
                // multiple thread level changes trigger multiple thread level changes.
                if (Key == null) return false;

                if (ArrayList_IndexOf(this.al_KeyInMem, Key) >= 0) return true;

                return ArrayList_IndexOf(this.al_OnFile, Key) >= 0;
            }
        }

        /// <summary>
        /// Checks whether the class instance contains the key in memory not in the file.
        /// </summary>
        /// <param name="Key">Key to look for.</param>
        /// <returns>Wherher the key is in memory</returns>
        public bool IsInMem(IRecurSerializable Key)
        {
            lock (AddRemoveLock)
            { 
                // Pseudosemaphore - even if using serializable objects for parameters,
                // multiple thread level changes trigger multiple thread level changes.
                if (Key == null) return false;

                return ArrayList_IndexOf(this.al_KeyInMem, Key) >= 0;
            }
        }

        /// <summary>
        /// Clears the instance from all data. It is reinitialize (constructed) as if it hasn't been instantiated, with exception of keycomparer.
        /// </summary>
        public void Clear()
        {
            this.Remove();

            this.al_OnFile = new ArrayList();
            // An empty array rather than null lets the bounds check in DeserializeObject reject
            // every index after Clear.
            this.pos_OnFile = new long[] { };

            this.FileName_ = null;
            this.key_guid = Guid.Empty;
        }

        /// <summary>
        /// Gets the object corresponding to a key.
        /// </summary>
        /// <param name="Key">Returns the object component that belongs to the specified key.</param>
        /// <returns>Returns the object stored in the collection, for the specified key. Keys are automatically read from ram, if they belong to the collection but are stored in the file.</returns>
        public IRecurSerializable this[IRecurSerializable Key]
        {
            get 
            { 
                lock (AddRemoveLock)
                { // Pseudosemaphore - even if using serializable objects for parameters,
                  // multiple thread level changes trigger multiple thread level changes.
                    if (Key == null)
                    {
                        ExceptionRequest("RecurSerializableCollection.Get: Collection '" + Origin + "' does not accept null as key.");
                        return null;
                    }

                    // Memory is searched first. On a miss the object is read from file, and
                    // DeserializeObject(int) appends it to memory, so the next lookup finds it
                    // there.
                    int idx = ArrayList_IndexOf(this.al_KeyInMem, Key);
                    if (idx >= 0) return this.al_ObjInMem[idx] as IRecurSerializable;

                    return DeserializeObject(Key);
                }
            }
        }

        /// <summary>
        /// Returns all keys, pesent in memory.
        /// </summary>
        /// <returns>Keys in memory, encapsulated within an array of the interface IRecurSerializable.</returns>
        public IRecurSerializable[] GetKeysInMem()
        {
            return this.al_KeyInMem.ToArray(typeof(IRecurSerializable)) as IRecurSerializable[];
        }

        /// <summary>
        /// Returns all keys, so on file as well as in memory.
        /// </summary>
        /// <returns>All keys, encapsulated within an array of the interface IRecurSerializable.</returns>
        public IRecurSerializable[] GetKeys()
        {
			// On file OR in mem (either necessary)
			if (this.al_OnFile.Count > 0)
			{
				// Memory keys come first. File keys already present in memory are skipped, so no
				// key appears twice in the result.
				ArrayList al_KeyAll = new ArrayList(this.al_KeyInMem);
				for (int i = 0; i < this.al_OnFile.Count; i++)
                    if (ArrayList_IndexOf(this.al_KeyInMem, this.al_OnFile[i]) < 0) al_KeyAll.Add(this.al_OnFile[i]);
				return al_KeyAll.ToArray(typeof(IRecurSerializable)) as IRecurSerializable[];
			} 
			// In mem only
			else 
                return this.al_KeyInMem.ToArray(typeof(IRecurSerializable)) as IRecurSerializable[];
        }

        /// <summary>
        /// Returns a key from all collection keys, selected by the method 'ks'.
        /// </summary>
        /// <param name="ks">Call back method selceting the keys.</param>
        /// <returns>Keys retreived from selection method.</returns>
        public IRecurSerializable[] GetKeys(KeySelector ks)
        {
            IRecurSerializable[] al = this.GetKeys();
            ArrayList al_KeyNew = new ArrayList();

			for (int i = 0; i < al.Length; i++)
            {
                // The selector is called once per key, in the order GetKeys returns them.
                if (ks(al[i])) al_KeyNew.Add(al[i]);
            }
            return al_KeyNew.ToArray(typeof(IRecurSerializable)) as IRecurSerializable[];
        }

        /// <summary>
        /// Returns all objects, so on file as well as in memory.
        /// </summary>
        /// <returns>All objects, encapsulated within an array of the interface IRecurSerializable.</returns>
        public IRecurSerializable[] GetObjects()
        {
            // Loads every file object not yet in memory, so the result has as many entries as
            // GetKeys in the same order.
            if (ObjectsOnFile()) Deserialize();
            return new ArrayList(this.al_ObjInMem).ToArray(typeof(IRecurSerializable)) as IRecurSerializable[];
        }

        private bool ObjectsOnFile()
        {
            return this.al_OnFile.Count > 0;
        }

        /// <summary>
        /// Finds out whether the server file can be accesewit the key.
        /// </summary>
        /// <param name="FileName">Name of the file to be tested (filename.idx is tested)</param>
        /// <param name="key_guid">Unique 128 bit number (as Guid) that reads the Index-file (extension .idx).</param>
        /// <returns>Wheher the file can be accessed</returns>
        public bool AccessPossible(string FileName, Guid key_guid)
        {
            // Only the index file is checked. The data file named by FileName itself is not looked
            // at.
            if (!File.Exists(FileName + RecurSerializableCollection.ExtIndex))
            {
                ExceptionRequest("RecurSerializableCollection.AccessFrom: Collection index file " + FileName + ".idx not found.");
                return false;
            }
            return RecurSerializable.KeyValidForFile(FileName + RecurSerializableCollection.ExtIndex, new Guid[] { key_guid });
        }

        /// <summary>
        /// Provides access to serializable classes, in an colelction of classes serializable in a file.
        /// </summary>
        /// <param name="FileName">Name of the file to be accessed (filename.idx containing the keys is accessed)</param>
        /// <param name="key_guid">Unique 128 bit number (as Guid) that reads the Index-file (extension .idx).</param>
        public void AccessFrom(string FileName, Guid key_guid)
        {
            lock (AddRemoveLock)
            { 
                // Pseudosemaphore - even if using serializable objects for parameters,
                // multiple thread level changes trigger multiple thread level changes.

			    if (!File.Exists(FileName + RecurSerializableCollection.ExtIndex))
                {
                    ExceptionRequest("RecurSerializableCollection.AccessFrom: Collection index file " + FileName + ".idx not found.");
                    this.key_guid = Guid.Empty;
                    this.FileName_ = null;
                    return;
                }

                // Memory is emptied before the index is read. This also happens when reading the
                // index then fails.
                this.al_KeyInMem  = new ArrayList();
                this.al_ObjInMem  = new ArrayList();
                try
                {
				    RecurSerializable.DeserializeFlatFromFile(FileName + RecurSerializableCollection.ExtIndex, delegate(string prefix_, ISerializationInfo info_, IStreamingContext context_)
				    {
                        // Both arrays come from one index record written by Serialize, so
                        // positions and keys share length and order.
                        this.pos_OnFile = info_.GetValue(prefix_ + prefix_Poss, typeof(long[])) as long[];
                        this.al_OnFile = new ArrayList(info_.GetValue(prefix_ + prefix_Keys, typeof(IRecurSerializable[])) as IRecurSerializable[]);
                    }, new Guid[] { key_guid });
                }
                catch (Exception e)
                {
                    ExceptionRequest("RecurSerializableCollection.AccessFrom: Exception accessing collection at " + FileName + ".", e);
                    this.key_guid = Guid.Empty;
                    this.FileName_ = null;
                    return;
                }
			    // Key and file name are stored only after the index was read without an exception.
			    // FileName_ is the base name, and records are read from it without the .idx
			    // extension.
			    this.key_guid   = SetKey(key_guid);
                this.FileName_  = FileName;
            }
        }

        /// <summary>
        /// Seralizes all data on file. Data already on file kept.
        /// </summary>
        /// <param name="FileName">Name of the file to be serialized to (filename.idx is craeated)</param>
        /// <param name="key_guid">Unique 128 bit number (as Guid) that writes the Index-file (extension .idx).</param>
        public void Serialize(string FileName, Guid key_guid)
        {
            lock (AddRemoveLock)
            { 
                // Pseudosemaphore - even if using serializable objects for parameters,
                // multiple thread level changes trigger multiple thread level changes.

                IRecurSerializable[] Keys = GetKeys();
                IRecurSerializable[] Objs = GetObjects();

                if (Keys.Length != Objs.Length)
                {
                    ExceptionRequest("RecurSerializableCollection.SerializeTo: Collection '" + Origin + "', size mismatch Keys.Length = " + Keys.Length + ", Objects.Length = " + Objs.Length + ".");
                    return;
                }

                Stream Stream_ = null;
                try
                {
                    long[] pos = new long[Keys.Length];

                    // The data file is rebuilt from scratch. Every object, including those read
                    // from the old file, is written again.
                    if (File.Exists(FileName)) File.Delete(FileName);

                    for (int i = 0; i < Objs.Length; i++)
                    {
                        // Append mode places the stream at the end of the file, so Position is the
                        // offset where this record starts. For example, the first record is at 0,
                        // and the second starts at the file length after the first.
                        Stream_ = new FileStream(FileName, FileMode.Append, FileAccess.Write, FileShare.None);

                        // Raised before each record is written, with the zero-based index and the
                        // total count.
                        if (this.SerializeProgress != null)
                            SerializeProgress(this, new SerializeEventArgs(Keys[i], i, Objs.Length));

                        pos[i] = Stream_.Position;
                        RecurSerializable.SerializeFlatToStream(Stream_, (prefix_, info_, context_) =>
					    {
                            info_.AddValue(prefix_ + prefix_Key, Keys[i]);
                            info_.AddValue(prefix_ + prefix_Obj, Objs[i]);
                        }, key_guid);
                        Stream_.Close();
                        Stream_ = null;
                    }

				    // The index is written only after all records, so it lists one position per
				    // key in the same order. The collection's own file name, key and file lists
				    // are not updated by this call.
				    RecurSerializable.SerializeFlatToFile(FileName + RecurSerializableCollection.ExtIndex, delegate(string prefix_, ISerializationInfo info_, IStreamingContext context_)
				    {
                        info_.AddValue(prefix_ + prefix_Poss, pos);
                        info_.AddValue(prefix_ + prefix_Keys, Keys);
                    }, key_guid);
                }
                catch (Exception e)
                {
                    ExceptionRequest("RecurSerializableCollection.SerializeTo: Exception serializing collection '" + Origin + "' to " + FileName + ".", e);
                }
            }
        }

        /// <summary>
        /// Event that is called repeatedly during serialization of objects, and allows control of the serialization progress.
        /// </summary>
        public event SerializeEventHandler SerializeProgress;

        /// <summary>
        /// Arguments for events occuring during serialization and descrialization
        /// </summary>
        public class SerializeEventArgs : EventArgs
        {
            /// <summary>
            /// Key of the Key, Object relation serialzed / deserialized
            /// </summary>
            public IRecurSerializable Key;

            /// <summary>
            /// Index of the index, Object relation serialzed / deserialized
            /// </summary>
            public int ObjIndex;

            /// <summary>
            /// Number of objects being serialzed / deserialized at the call
            /// </summary>
            public int ObjIndexMax;

            /// <summary>
            /// Class constructor
            /// </summary>
            /// <param name="Key">Key being serialzed / deserialized</param>
            /// <param name="Index">Index being serialzed / deserialized</param>
            /// <param name="IndexMax">Number of objects being serialzed / deserialized at the call</param>
            public SerializeEventArgs(IRecurSerializable Key, int Index, int IndexMax)
            {
                this.Key = Key;
                this.ObjIndex = Index;
                this.ObjIndexMax = IndexMax;
            }
        }

        /// <summary>
        /// Handles the serialization of data, so a Serialization-progress monitor may be informed, that serises a progress bar continuously for example.
        /// </summary>
        /// <param name="sender">Sending object of the event. Additional data see in arguments.</param>
        /// <param name="args">Arguments to the event, containing the describisation status data.</param>
        public delegate void SerializeEventHandler(object sender, SerializeEventArgs args);

        /// <summary>
        /// Deserializes also all objects, that should be not in memory at the moment.
        /// </summary>
        public void Deserialize()
        {
            lock (AddRemoveLock)
            { 
                // Pseudosemaphore - even if using serializable objects for parameters,
                // multiple thread level changes trigger multiple thread level changes.

                if (!ObjectsOnFile())
                {
                    ExceptionRequest("RecurSerializableCollection.DeserializeAll: Collection '" + Origin + "' has no libary file to access.");
                    return;
                }

                Stream Stream_ = null;
                IRecurSerializable Obj = null;
                IRecurSerializable key = null;
                try
                {
                    // Records are gathered in separate lists and appended only after all reads
                    // succeed. A failure part way through leaves memory as it was.
                    ArrayList al_KeyNew = new ArrayList();
                    ArrayList al_ObjNew = new ArrayList();

                    for (int i = 0; i < this.pos_OnFile.Length; i++)
                    {
                        // Keys already in memory are not read again. Their memory copy is kept.
                        if (ArrayList_IndexOf(this.al_KeyInMem, this.al_OnFile[i]) < 0)
                        {
                            // Each record gets its own stream, which is opened, positioned at its
                            // offset and closed again.
                            Stream_ = new FileStream(this.FileName_, FileMode.Open, FileAccess.Read, FileShare.Read);

                            Stream_.Position = pos_OnFile[i];
                            key = null;

                            RecurSerializable.DeserializeFlatFromStream(Stream_, delegate(string prefix_, ISerializationInfo info_, IStreamingContext context_)
                            {
                                key = info_.GetValue(prefix_ + prefix_Key, typeof(IRecurSerializable)) as IRecurSerializable;
                                Obj = info_.GetValue(prefix_ + prefix_Obj, typeof(IRecurSerializable)) as IRecurSerializable;
                                al_KeyNew.Add(key);
                                al_ObjNew.Add(Obj);
                            }, new Guid[] { GetKey(key_guid) });
                        
                            Stream_.Close(); 
                            Stream_ = null;

                            // Raised after each record read. Keys skipped because they are in
                            // memory raise no event.
                            if (this.DeserializeProgress != null) DeserializeProgress(this, new SerializeEventArgs(key, i, this.pos_OnFile.Length));
                        }
				    }
				    this.al_KeyInMem.AddRange(al_KeyNew);
				    this.al_ObjInMem.AddRange(al_ObjNew);
                }
                catch (Exception e)
                {
                    ExceptionRequest("RecurSerializableCollection.DeserializeObject: Exception deserializing objects from collection '" + Origin + "' accessing " + FileName_ + ".", e);
                    return;
                }
                finally
                {
                    if (Stream_ != null) Stream_.Close();
                }
            }
        }

        /// <summary>
        /// Event that is called repeatedly during deserialization of objects, and allows control of the deserialization progress.
        /// </summary>
        public event SerializeEventHandler DeserializeProgress;

        // Deserialize an object from file under given key
        private IRecurSerializable DeserializeObject(IRecurSerializable Key) 
        {
            int idx = ArrayList_IndexOf(this.al_OnFile, Key);
            if (idx < 0) 
            {
                ExceptionRequest("RecurSerializableCollection.DeserializeObject: Collection '" + Origin + "' does not include key '" + Key + "'.");
                return null;
            }
            return DeserializeObject(idx);
        }

        /// <summary>
        /// Reads (deserializes) an object by the index, asked for
        /// </summary>
        /// <param name="idx">Index at which the object must be located</param>
        /// <returns>The object, corresponing to the index</returns>
        private IRecurSerializable DeserializeObject(int idx) 
        {
            lock (AddRemoveLock)
            { 
                // Pseudosemaphore - even if using serializable objects for parameters,
                // multiple thread level changes trigger multiple thread level changes.

                if (idx >= this.pos_OnFile.Length || idx < 0)
                {
                    ExceptionRequest("RecurSerializableCollection.DeserializeObject: Index = " + idx + " out of range, collection ' includes " + this.pos_OnFile.Length + " objects.");
                    return null;
                } 

                Stream Stream_ = null;
                IRecurSerializable Obj = null;
                IRecurSerializable key = null;
                try
                {
                    Stream_ = new FileStream(this.FileName_, FileMode.Open, FileAccess.Read, FileShare.Read);

                    Stream_.Position = pos_OnFile[idx];

                    RecurSerializable.DeserializeFlatFromStream(Stream_, delegate(string prefix_, ISerializationInfo info_, IStreamingContext context_)
                    {
                        key = info_.GetValue(prefix_ + prefix_Key, typeof(IRecurSerializable)) as IRecurSerializable;
                        Obj = info_.GetValue(prefix_ + prefix_Obj, typeof(IRecurSerializable)) as IRecurSerializable;
                    }, new Guid[] { GetKey(key_guid) });
                    
                    // The key stored in memory is the one read from the record, not the al_OnFile
                    // entry. This append does not apply LengthInMemMax.
                    this.al_KeyInMem.Add(key);
                    this.al_ObjInMem.Add(Obj);
                }
                catch (Exception e)
                {
                    ExceptionRequest("RecurSerializableCollection.DeserializeObject: Exception deserializing object with key '" + this.al_OnFile[idx] + "' from collection '" + Origin + "' accessing " + FileName_ + ".", e);
                    return null;
                }
                finally
                {
                    if (Stream_ != null) Stream_.Close();
                }
                return Obj;
            }
        }

        /// <summary>
        /// Gets the actual length of the collection Key,Object in Memory.
        /// </summary>
        public int LengthInMem
        {
            get { return this.al_KeyInMem.Count; }
        }

        // Maximum number of Key,Object pairs kept in memory
        private int LengthInMemMax_ = Int32.MaxValue - 1;

        /// <summary>
        /// Gets or sets the maximum of the length for the collection in memory.
        /// </summary>
        public int LengthInMemMax
        {
            get { return this.LengthInMemMax_; }
            set 
            { 
                this.LengthInMemMax_ = value;
                // A lower limit takes effect at once and drops the oldest pairs first, as in Add.
                if (this.al_KeyInMem.Count > LengthInMemMax_)
                {
                    this.al_KeyInMem.RemoveRange(0, al_KeyInMem.Count - LengthInMemMax_);
                    this.al_ObjInMem.RemoveRange(0, al_ObjInMem.Count - LengthInMemMax_);
                }
            }
        }

        /// <summary>
        /// Gets the length of the collection Key,File.
        /// </summary>
        public int LengthOnFile
        {
            get { return this.al_OnFile.Count; }
        }

        // Converts RecurSerializableCollection.KeyComparer into IComparer
        private class KeyComparer2IComparer : IEqualityComparer, IComparer
        {
            private KeyComparer kc;

            public KeyComparer2IComparer(KeyComparer kc)
            {
                this.kc = kc;
            }

            bool IEqualityComparer.Equals(object x, object y)
            {
                // Arguments that are not IRecurSerializable reach kc as null.
                return kc(x as IRecurSerializable, y as IRecurSerializable) == 0;
            }

            int IEqualityComparer.GetHashCode(object obj)
            {
                // The hash comes from the object, not from kc. Only the Equals search in
                // ArrayList_IndexOf uses this class.
                return obj.GetHashCode();
            }

            int IComparer.Compare(object x, object y)
            {
                return kc(x as IRecurSerializable, y as IRecurSerializable);
            }
        }

        /// <summary>
        /// Releases the keys and objects held in memory and the file access.
        /// </summary>
        public override void Dispose()
        {
            // A second Dispose call returns here and does nothing.
            if (this.Disposed) return;
            base.Dispose();

            // Only the memory lists are cleared. The list of file keys is left as it was.
            this.al_KeyInMem.Clear();
            this.al_ObjInMem.Clear();
            {
                key_guid = Guid.Empty;
                FileName_ = null;
            }
        }
    }
}
