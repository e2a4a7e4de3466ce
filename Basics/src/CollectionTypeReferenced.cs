/*
 * Keeps a map from each Type key to an array of objects, with add, remove, count and lookup
 * operations, a copy constructor that can deep-clone entries, and prefix-keyed serialization. The
 * parameterless constructor checks a license and throws unless the granted key equals the class
 * GUID string. Objects entering the map through Add or SetObjectData are passed to
 * ExceptionInvoker_Add, objects removed are passed to ExceptionInvoker_Remove, and Dispose calls
 * ExceptionInvoker_RemoveAll before base disposal. Lookups of missing keys are reported through
 * ExceptionRequest rather than a direct throw.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

namespace Basics
{
    [LicenseProvider(typeof(BaseLicenseProvider))]
    public class CollectionTypeReferenced : ObjectBase, IOrigin, IRecurSerializable, ICloneable, IDisposable
    {
        string Name_;
        /// <summary>
        /// Add and Remove(Type, object[]) replace the stored array with a new one instead of
        /// editing it in place.
        /// </summary>
        Dictionary<Type, object[]> Dic = new Dictionary<Type, object[]>();

        public CollectionTypeReferenced()
        {
            // The license key string must match the type's GUID string exactly (ordinal CompareTo
            // of zero), otherwise construction fails.
            if (LicenseManager.Validate(typeof(CollectionTypeReferenced), this).LicenseKey.
                CompareTo(typeof(CollectionTypeReferenced).GUID.ToString()) != 0)
            {
                throw new Exception("License for '" + GetType().FullName + "' was not granted.");
            }
        }
        public CollectionTypeReferenced(string Name) : this() { this.Name = Name; }
        public CollectionTypeReferenced(CollectionTypeReferenced From) : this(From, false) { }
        /// <summary>
        /// Chains to base(From), not this(), so copying skips the license check. Each array is
        /// shallow-copied. With CloneIfPossible, ICloneable is preferred over IRecurSerializable
        /// and other objects stay shared. Copied objects are not passed to ExceptionInvoker_Add.
        /// </summary>
        public CollectionTypeReferenced(CollectionTypeReferenced From, bool CloneIfPossible) : base(From)
        {
            Dic = new Dictionary<Type, object[]>(From.Dic.Count);
            object[] obj;
            Type[] keys = From.ToKeys();
            for (int i = 0; i < keys.Length; i++)
            {
                obj = From.ToArray(keys[i]).Clone() as object[];
                if (CloneIfPossible)
                {
                    for (int j = 0; j < obj.Length; j++)
                    {
                        if (obj[j] is ICloneable) obj[j] = (obj[j] as ICloneable).Clone();
                        else if (obj[j] is IRecurSerializable)
                            obj[j] = RecurSerializable.Clone(obj[j] as IRecurSerializable);
                    }
                }
                Dic.Add(keys[i], obj);
            }
            Name_ = From.Name_;
        }

        /// <summary>
        /// Key layout for prefix "A": "A_1" origin, "A_2" name, "A_3" count, then per key index i
        /// "A_3_i_" for the Type and "A_3_i" for its array, e.g. "A_3_0_" and "A_3_0".
        /// </summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 1.ToString(), Origin);
            info.AddValue(prefix + 2.ToString(), Name_);
            info.AddValue(prefix + 3.ToString(), Dic.Count);
            string prefix2 = prefix + 3.ToString() + "_";
            Type[] types = ToKeys();
            for (int i = 0; i < types.Length; i++)
            {
                info.AddValue(prefix2 + i.ToString() + "_", types[i]);
                info.AddValue(prefix2 + i.ToString(), ToArray(types[i]));
            }
        }

        /// <summary>
        /// Reads the same keys GetObjectData writes and replaces Dic wholesale, so earlier contents
        /// are dropped. Any failure is handed to ExceptionRequest.
        /// </summary>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            try
            {
                prefix += "_";
                Origin = info.GetString(prefix + 1.ToString());
                Name_ = info.GetString(prefix + 2.ToString());
                int count = info.GetInt32(prefix + 3.ToString());
                string prefix2 = prefix + 3.ToString() + "_";
                Dic = new Dictionary<Type, object[]>(count);
                Type Key;
                object[] obj;
                for (int i = 0; i < count; i++)
                {
                    Key = info.GetValue(prefix2 + i.ToString() + "_", typeof(Type)) as Type;
                    obj = info.GetValue(prefix2 + i.ToString(), typeof(object[])) as object[];
                    Dic.Add(Key, obj);
                    for (int j = 0; j < obj.Length; j++) ExceptionInvoker_Add(obj[j]);
                }
            }
            catch (Exception E)
            {
                ExceptionRequest("CollectionTypeReferenced.SetObjectData: Exception deserializing data.", E);
            }
        }

        public string Name
        {
            get { return Name_; }
            set
            {
                // Null names fall back to Origin_Default, so Name is never set to null here.
                if (value == null) value = Origin_Default;
                Name_ = value;
            }
        }

        /// <summary>
        /// Appends to an existing key's array, keeping duplicates: [a, b] plus Add(t, c) gives [a,
        /// b, c]. Every passed object goes to ExceptionInvoker_Add.
        /// </summary>
        public virtual void Add(Type TypeKey, params object[] Obj)
        {
            object[] obj;
            if (Dic.TryGetValue(TypeKey, out obj))
            {
                ArrayList TL = new ArrayList(obj);
                TL.AddRange(Obj);
                Dic.Remove(TypeKey);
                Dic.Add(TypeKey, TL.ToArray());
            }
            else Dic.Add(TypeKey, Obj);
            for (int i = 0; i < Obj.Length; i++) ExceptionInvoker_Add(Obj[i]);
        }
        public virtual void Remove(Type TypeKey)
        {
            object[] obj;
            if (Dic.TryGetValue(TypeKey, out obj))
            {
                for (int i = 0; i < obj.Length; i++) ExceptionInvoker_Remove(obj[i]);
                Dic.Remove(TypeKey);
            }
        }
        /// <summary>
        /// ArrayList.Remove drops only the first match, so [a, a, b] minus a gives [a, b]. The key
        /// stays even if its array becomes empty, and ExceptionInvoker_Remove runs for each
        /// requested object whether or not it was found.
        /// </summary>
        public virtual void Remove(Type TypeKey, params object[] Obj)
        {
            object[] obj;
            if (Dic.TryGetValue(TypeKey, out obj))
            {
                ArrayList TL = new ArrayList(obj);
                for (int i = 0; i < Obj.Length; i++) TL.Remove(Obj[i]);
                Dic.Remove(TypeKey);
                Dic.Add(TypeKey, TL.ToArray());
                for (int i = 0; i < Obj.Length; i++) ExceptionInvoker_Remove(Obj[i]);
            }
        }
        public int CountKeys { get { return Dic.Count; } }
        public int CountObjs(Type TypeKey)
        {
            object[] obj;
            if (!Dic.TryGetValue(TypeKey, out obj)) return 0;
            return obj.Length;
        }
        public int CountObjs()
        {
            Type[] types = ToKeys();
            int output = 0;
            for (int i = 0; i < types.Length; i++) output += CountObjs(types[i]);
            return output;
        }
        public virtual Type[] ToKeys()
        {
            // Returns a fresh array, so callers may add or remove keys while iterating it.
            return new ArrayList(Dic.Keys).ToArray(typeof(Type)) as Type[];
        }
        public virtual bool IsAvailable(Type TypeKey)
        {
            return Dic.ContainsKey(TypeKey);
        }
        public virtual object[][] ToArray()
        {
            return new ArrayList(Dic.Values).ToArray(typeof(object[])) as object[][];
        }
        public virtual object[] ToArray(Type TypeKey)
        {
            object[] obj;
            if (!Dic.TryGetValue(TypeKey, out obj))
            {
                ExceptionRequest("CollectionTypeReferenced.ToArray(Type): Type key '" + TypeKey.FullName + "' does not exists.");
                return new object[0];
            }
            // This is the stored array itself, so changes to its elements show up in the
            // collection.
            return obj;

        }
        /// <summary>
        /// Missing keys are skipped, so the result can be shorter than TypeKey and its indices may
        /// not line up with the requested keys.
        /// </summary>
        public virtual object[][] ToArray(params Type[] TypeKey)
        {
            object[] obj;
            ArrayList AL = new ArrayList();
            for (int i = 0; i < TypeKey.Length; i++)
            {
                if (Dic.TryGetValue(TypeKey[i], out obj)) AL.Add(obj);
                else ExceptionRequest("CollectionTypeReferenced.ToArray(Type[]): Type key '" + TypeKey[i].FullName + "' does not exists.");
            }
            return AL.ToArray(typeof(object[])) as object[][];
        }

        public override string ToString()
        {
            // Produces, for example, "<base>.2 keys.5 objects".
            return base.ToString() + "." + CountKeys.ToString() + " keys." + CountObjs().ToString() + " objects";
        }

        public override void Dispose()
        {
            ExceptionInvoker_RemoveAll();
            base.Dispose();
        }

        /// <summary>
        /// Uses the copy constructor with CloneIfPossible false, so contained objects are shared,
        /// not cloned.
        /// </summary>
        public virtual object Clone() { return new CollectionTypeReferenced(this); }
    }
}
