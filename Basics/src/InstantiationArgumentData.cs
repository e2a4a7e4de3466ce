/*
 * Holds a named argument value with its Type and a Guid. It can be copied from any
 * IInstantiationArgument, cloned, and written to or read back from an ISerializationInfo. The four
 * fields are stored under keys built from a prefix the caller supplies.
 */
using System;

namespace Basics
{
    public class InstantiationArgumentData : IInstantiationArgument, IName, IRecurSerializable, ICloneable
    {
        public string  Name                                     { get; set; }
        public object  InstantiationArgument                    { get; set; }
        public Type    InstantiationArgumentType                { get; set; }
        public Guid    InstantiationArgumentGuid                { get; set; }

        public InstantiationArgumentData()
        {}

        /// <summary>
        /// Only the reference to the argument object is copied, so the source and the copy share
        /// that instance.
        /// </summary>
        public InstantiationArgumentData( IInstantiationArgument From )
        {
            Name                        = From.Name;
            InstantiationArgument       = From.InstantiationArgument;
            InstantiationArgumentType   = From.InstantiationArgumentType;
            InstantiationArgumentGuid   = From.InstantiationArgumentGuid;
        }

        public virtual void GetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
        {
            // Keys are prefix, underscore, index: prefix "arg" gives "arg_0" through "arg_3".
            // SetObjectData must receive the same prefix to find them.
            prefix += "_";
            info.AddValue( prefix + 0.ToString(), Name );
            info.AddValue( prefix + 1.ToString(), InstantiationArgument );
            info.AddValue( prefix + 2.ToString(), (object)InstantiationArgumentType );
            // The Guid is stored as text and parsed back in SetObjectData, where a malformed
            // string makes the Guid constructor throw.
            info.AddValue( prefix + 3.ToString(), InstantiationArgumentGuid.ToString() );
        }

        public virtual void SetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
        {
            prefix += "_";
            Name                        = info.GetString(   prefix + 0.ToString() );
            InstantiationArgument       = info.GetValue(    prefix + 1.ToString(), typeof(object) );
            // The "as" cast leaves the type null instead of throwing when the stored value is not
            // a Type.
            InstantiationArgumentType   = info.GetValue(    prefix + 2.ToString(), typeof(Type) ) as Type;
            InstantiationArgumentGuid   = new Guid( info.GetString(prefix + 3.ToString()) );
        }

        public virtual object Clone()
        {
            // Goes through the copy constructor, so the clone is shallow.
            return new InstantiationArgumentData( this );
        }
    }
}
