using System;
using System.Runtime.Serialization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using static Basics.RecurSerializable;

namespace Basics
{
    // Extensions to ease Programming
    public static class RecurSerializableExtension
	{
        /// <summary>
        /// Adds a serializable system-class, that does not have the programm-global base, 
        /// the IRecurSerializable.
        /// </summary>
        /// <param name="info">System.IInfo.Serialization to add the serializable class to.</param>
        /// <param name="prefix">Prefix the data to be added has in the info class. This 
        /// parameter must be the same when reading the data to be read.</param>
        /// <param name="ISerializableObj">The serialized data that is to be added.</param>
        public static void AddSystemSerializable(this ISerializationInfo info, string prefix, System.Runtime.Serialization.ISerializable ISerializableObj)
        {
	        if (ISerializableObj == null) info.AddValue(prefix, null);
	        else
	        {
		        System.Runtime.Serialization.IFormatter binFormatter_ = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		        System.IO.MemoryStream memStreamM = new MemoryStream();
		        memStreamM.Position = 0;
		        binFormatter_.Serialize(memStreamM, ISerializableObj);
		        byte[] MemByteM = memStreamM.ToArray();
		        memStreamM.Close();
		        info.AddValue(prefix, MemByteM);
	        }
        }

        /// <summary>
        /// Gets the serialized representation of a serializable system-class, that does 
        /// not have the programm-global base, the IRecurSerializable.
        /// </summary>
        /// <param name="info">System.IInfo.Serialization to add the serializable class to.</param>
        /// <param name="prefix">Prefix the data to be added has in the info class. This 
        /// parameter must be the same when the data was saved.</param>
        /// <returns>The serialized data that is to be added.</returns>
        public static System.Runtime.Serialization.ISerializable GetSystemSerializable(this ISerializationInfo info, string prefix)
        {
	        System.Runtime.Serialization.IFormatter binFormatter_ = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
	        byte[] MemByteM = info.GetValue(prefix, typeof(byte[])) as byte[];
	        if (MemByteM==null) return null;
	        System.IO.Stream memStreamM = new MemoryStream(MemByteM, false);
	        memStreamM.Position = 0;
	        System.Runtime.Serialization.ISerializable rISerializableObj = binFormatter_.Deserialize(memStreamM) as System.Runtime.Serialization.ISerializable;
	        memStreamM.Close();
	        return rISerializableObj;
        }

        /// <summary>
        /// Adds a serializable system-class, that does not have the programm-global base, 
        /// the IRecurSerializable.
        /// </summary>
        /// <param name="info">System.IInfo.Serialization to add the serializable class to.</param>
        /// <param name="prefix">Prefix the data to be added has in the info class. This 
        /// parameter must be the same when reading the data to be read.</param>
        /// <param name="ISerializableArray">The array of serialized data that is to be added.</param>
        public static void AddSystemSerializableArray(this ISerializationInfo info, string prefix, System.Runtime.Serialization.ISerializable[] ISerializableArray)
        {
	        if (ISerializableArray == null) info.AddValue(prefix, null);
	        else
	        {
		        System.Runtime.Serialization.IFormatter binFormatter_ = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		        System.IO.MemoryStream memStreamM = new MemoryStream();
		        memStreamM.Position = 0;
		        binFormatter_.Serialize(memStreamM, ISerializableArray);
		        byte[] MemByteM = memStreamM.ToArray();
		        memStreamM.Close();
		        info.AddValue(prefix, MemByteM);
	        }
        }

        /// <summary>
        /// Gets the serialized representation of a serializable system-class array, that does 
        /// not have the programm-global base, the IRecurSerializable.
        /// </summary>
        /// <param name="info">System.IInfo.Serialization to add the serializable class to.</param>
        /// <param name="prefix">Prefix the data to be added has in the info class. This 
        /// parameter must be the same when the data was saved.</param>
        /// <returns>The serialized data that is to be added.</returns>
        public static System.Runtime.Serialization.ISerializable[] GetSystemSerializableArray(this ISerializationInfo info, string prefix)
		{
            System.Runtime.Serialization.IFormatter binFormatter_ = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            byte[] MemByteM = info.GetValue(prefix, typeof(byte[])) as byte[];
            if (MemByteM == null) return null;
            System.IO.Stream memStreamM = new MemoryStream(MemByteM, false);
            memStreamM.Position = 0;
            System.Runtime.Serialization.ISerializable[] rISerializableObj = binFormatter_.Deserialize(memStreamM) as System.Runtime.Serialization.ISerializable[];
            memStreamM.Close();
            return rISerializableObj;
        }

        /// <summary>
        /// Produces different instance of a IrecurSerializable, with same values.
        /// </summary>
        /// <param name="Obj">The object to clone it.</param>
        /// <returns>The clone of the given object.</returns>
        public static IRecurSerializable Clone(this IRecurSerializable Obj) { return RecurSerializable.Clone(Obj); }
            
        /// <summary>
        /// Copies the values of the RecurSerializable into this instance.
        /// </summary>
        /// <param name="ObjFrom">The (source) object to copy the data from.</param>
        public static void CopyFrom(this IRecurSerializable ObjTo, IRecurSerializable ObjFrom)
        {
            DeserializeFlatFromMem(SerializeFlatToMem(ObjFrom.GetObjectData), ObjTo.SetObjectData);
        }
            
        /// <summary>
        /// Finds out if the values of this instance are identically coded as the parameter's values.
        /// </summary>
        /// <param name="Obj2">The object to verify compliance with.</param>
        public static bool SameSerializationAs(this IRecurSerializable Obj1, IRecurSerializable Obj2)
        {
            return SerializeFlatToMem(Obj1.GetObjectData).SameAs(SerializeFlatToMem(Obj2.GetObjectData));
        }

        /// <summary>
        /// Adds the encryption key to a serializable data collection (such as serializable classes)
        /// </summary>
        /// <param name="info">System.IInfo.Serialization to add the parameters to.</param>
        /// <param name="prefix">Prefix the data to be added has in the info class. This 
        /// parameter must be the same when reading and writing the data.</param>
        /// <param name="EncryptionKey">Encryption key to be read from / saved to the serializable collection</param>
        public static void AddRSAParameters(this ISerializationInfo info, string prefix, RSAParameters EncryptionKey)
        {
            info.AddValue(prefix, DigitalSignature.ToPrivateBytes(EncryptionKey));
        }

        /// <summary>
        /// Reads the encryption key from a serializable data collection (such as serializable classes)
        /// </summary>
        /// <param name="info">System.IInfo.Serialization to read the parameters from.</param>
        /// <param name="prefix">Prefix the data to be read from has in the class.</param>
        /// <returns>The encryption key to read</returns>
        public static RSAParameters GetRSAParameters(this ISerializationInfo info, string prefix)
		{
			byte[] MemByte_ = info.GetValue(prefix, typeof(byte[])) as byte[];
			return DigitalSignature.ToRSAParameters(MemByte_);
		}

        /// <summary>
        /// Gets a value that has a specific name and is contained in this System.Info.SerializationInfo store.
        /// </summary>
        /// <typeparam name="T">Type of information to get from this System.Info.SerializationInfo.</typeparam>
        /// <param name="info">The object to get the value from.SerializationInfo to get the value from.</param>
        /// <param name="name">Name of the element to find.</param>
        /// <returns>The value stored at position <parmref name="name"/> in this System.Info.SerializationInfo.</returns>
        /// <exception cref="InvalidCastException">If the value that is stored cannot be cast to Type <typeparamref name="T"/></exception>
		public static T GetValue<T>(this ISerializationInfo info, string Name)
		{
             return (T)info.GetValue(Name, typeof(T));
		}

        /// <summary>
        /// Adds a unit id to the serialization collection.
        /// </summary>
        /// <param name="info">System.IInfo.Serialization to add the parameters to.</param>
        /// <param name="prefix">Prefix the data to be added has in the info class. This 
        /// parameter must be the same when reading and writing the data.</param>
        /// <param name="UnitId">The unit ID to add / save.</param>
		public static void AddUnitId(this ISerializationInfo info, string prefix, IUnitId UnitId)
		{
			info.AddValue(prefix, UnitId);
		}

        /// <summary>
        /// Gets a unit id from the serialization collection.
        /// </summary>
        /// <param name="info">System.IInfo.Serialization to read the parameters from.</param>
        /// <param name="prefix">Prefix the data to be read from has in the class.</param>
        /// <returns>The unit id retreived from the serialization collection.</returns>
        public static IUnitId GetUnitId(this ISerializationInfo info, string prefix)
		{
		    return GetValue<IUnitId>(info, prefix).ToPreDef(false);
		}
    }
}
