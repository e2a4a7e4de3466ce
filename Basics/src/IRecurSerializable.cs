using System;

namespace Basics
{
    /// <summary>
    /// Method to serializes/deserializes access internal objects.
    /// </summary>
    /// <param name="prefix">Unique prefix of the object under which its <see cref="ISerializationInfo"/> should be stored.</param>
    /// <param name="info">Location where to store the object data.</param>
    /// <param name="context">Context to use.</param>
    public delegate void RecurSerializableAccessObjectData(string prefix, ISerializationInfo info, IStreamingContext context);

    /// <summary>
    /// Interface allows user to serialize interface next to assemble (by its type name).
    /// </summary>
    public interface IRecurSerializable
    {
        /// <summary>
        /// Save object.
        /// </summary>
        /// <param name="prefix">Object prefix which should be used. It makes the name unique in its relation to other objects.</param>
        /// <param name="info">Information for serialization.</param>
        /// <param name="context">Serialization context.</param>
        void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context);

        /// <summary>
        /// Load object.
        /// </summary>
        /// <param name="prefix">Object prefix which should be used. It makes the name unique in its relation to other objects.</param>
        /// <param name="info">Information for deserialization.</param>
        /// <param name="context">Deserialization context.</param>
        void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context);
    }
}
