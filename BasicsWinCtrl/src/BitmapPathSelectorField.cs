using System;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Class for a bitmap path selector field.
    /// </summary>
    public class BitmapPathSelectorField : IRecurSerializable
    {
        BitmapPathSelector Path_ = null;

        /// <summary>
        /// Variable for a field description.
        /// </summary>
        public String Name = String.Empty;

        /// <summary>
        /// Property for bitmap path selector.
        /// </summary>
        public BitmapPathSelector Path
        {
            // Returns a copy made by CloneSmart, so changes a caller makes to the returned
            // selector never reach the stored one.
            get { return Path_.CloneSmart<BitmapPathSelector>(); }
            // Stores a copy rather than the caller's instance, so later edits by the caller do not
            // alter this field.
            set { Path_ = value.CloneSmart<BitmapPathSelector>(); }
        }

        /// <summary>
        /// Empty constructor.
        /// </summary>
        public BitmapPathSelectorField() { }

        /// <summary>
        /// Returns the properties of the instance in the form of a serialization info structure. Used for serialization.
        /// </summary>
        /// <param name="prefix">Prefix for the keys</param>
        /// <param name="info">Serialization info structure</param>
        public virtual void GetObjectData(String prefix, ISerializationInfo info,
            IStreamingContext context)
        {
            // With prefix "A" the keys become "A_1" and "A_2", which keeps them apart from other
            // entries written with a different prefix.
            prefix = prefix + "_";
            // Key suffix 1 holds the path and 2 holds the name; SetObjectData reads the same keys,
            // so both methods must change together.
            info.AddValue(prefix + 1.ToString(), Path);
            info.AddValue(prefix + 2.ToString(), Name);
        }

        /// <summary>
        /// Sets the properties of the instance from a serialization info structure. Used for deserialization.
        /// </summary>
        /// <param name="prefix">Prefix for the keys</param>
        /// <param name="info">Serialization info structure</param>
        public virtual void SetObjectData(String prefix, ISerializationInfo info,
            IStreamingContext context)
        {
            prefix = prefix + "_";
            // The as cast yields null when the stored value is not a BitmapPathSelector, and that
            // null then goes through the setter's CloneSmart.
            Path = info.GetValue(prefix + 1.ToString(),
                typeof(BitmapPathSelector)) as BitmapPathSelector;
            Name = info.GetString(prefix + 2.ToString());
        }

    }
}
