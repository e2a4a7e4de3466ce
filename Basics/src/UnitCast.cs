using System;
using System.Text;
using System.Reflection;

namespace Basics
{
    /// <summary>
    /// Base class for unit transformations.
    /// </summary>
    public abstract class UnitCast : ObjectBase, IUnitCast
    {
        /// <summary>
        /// Format default string.
        /// </summary>
        private static string FormatDefault_ = "0.0";
        /// <summary>
        /// Default format of the ToString() method.
        /// </summary>
        public static string FormatDefault { get { return FormatDefault_; } set { if (value == null) value = "G"; else value = value.Trim('1', '2', '3', '4', '5', '6', '7', '8', '9'); FormatDefault_ = value; } }
        /// <summary>
        /// Creator.
        /// </summary>
        protected UnitCast() : base() { }
        /// <summary>
        /// Creator.
        /// </summary>
        /// <param name="Id">Unit identification id.</param>
        /// <param name="Name">Name of the unit.</param>
        /// <param name="ShortName">Short name of the unit.</param>
        /// <param name="Range">Valid range of the unit.</param>
        /// <param name="Format">Custom format of the ToString() method.</param>
        public UnitCast(IUnitId Id, string Name, string ShortName, IRangeScalar Range, string Format)
            : base()
        {
            // Range is cloned so later changes to the caller's range do not affect this unit. A
            // null Range throws here.
            Id_ = Id; Name_ = Name; ShortName_ = ShortName; Range_ = Range.Clone() as IRangeScalar; Format_ = Format;
        }
        /// <summary>
        /// Creator.
        /// </summary>
        /// <param name="Id">Unit identification id.</param>
        /// <param name="Name">Name of the unit.</param>
        /// <param name="ShortName">Short name of the unit.</param>
        /// <param name="Range">Valid range of the unit.</param>
        public UnitCast(IUnitId Id, string Name, string ShortName, IRangeScalar Range) 
            : this(Id, Name, ShortName, Range, FormatDefault_) { }
        /// <summary>
        /// Creator.
        /// </summary>
        /// <param name="Id">Unit identification id.</param>
        /// <param name="Name">Name of the unit.</param>
        /// <param name="ShortName">Short name of the unit.</param>
        /// <param name="Format">Custom format of the ToString() method.</param>
        public UnitCast(IUnitId Id, string Name, string ShortName, string Format)
            : this(Id, Name, ShortName, new RangeScalar(Double.NegativeInfinity, Double.PositiveInfinity), Format)
        { }
        /// <summary>
        /// Creator.
        /// </summary>
        /// <param name="Id">Unit identification id.</param>
        /// <param name="Name">Name of the unit.</param>
        /// <param name="ShortName">Short name of the unit.</param>
        public UnitCast(IUnitId Id, string Name, string ShortName) : this(Id, Name, ShortName, FormatDefault_) { }
        /// <summary>
        /// Creator.
        /// </summary>
        /// <param name="uc">Copy the definitions from this unit cast.</param>
        public UnitCast(IUnitCast uc) : this(uc.Id, uc.Name, uc.ShortName, uc.Range, uc.Format) { }
        #region IUnitCast Member
        /// <summary>
        /// Unit identification id.
        /// </summary>
        public IUnitId Id { get { return Id_; } }
        private IUnitId Id_;
        /// <summary>
        /// Name of the unit.
        /// </summary>
        public string Name { get { return Name_; } }
        private string Name_;
        /// <summary>
        /// Short name of the unit.
        /// </summary>
        public string ShortName { get { return ShortName_; } }
        private string ShortName_;
        /// <summary>
        /// Custom format of the ToString() method.
        /// </summary>
        public virtual string Format
        {
            get { return Format_; }
            // Setting null falls back to the current FormatDefault; FormatChange fires only when
            // the value really changes.
            set { if (value == null) value = FormatDefault; if (Format_ == value) return; Format_ = value; if (FormatChange != null) FormatChange(this, EventArgs.Empty); }
        }
        /// <summary>
        /// Event triggered when the custom format string was changed.
        /// </summary>
        public event EventHandler FormatChange;
        private string Format_;
        /// <summary>
        /// Valid range of the unit.
        /// </summary>
        public IRangeScalar Range { get { return Range_; } }
        private IRangeScalar Range_;
        /// <summary>
        /// Transforms a value in SI unit to a value in this unit.
        /// </summary>
        /// <param name="SiVal">Value in SI unit.</param>
        /// <returns>Value in this unit.</returns>
        public abstract double FromSI(double SiVal);
        /// <summary>
        /// Transforms a value in this unit to a value in SI unit.
        /// </summary>
        /// <param name="UnitVal">Value in this unit.</param>
        /// <returns>Value in SI unit.</returns>
        public abstract double ToSI(double UnitVal);
        /// <summary>
        /// Checks weater the unit is the same as the other give unit.
        /// </summary>
        /// <param name="uc">Unit to compare to.</param>
        /// <returns>True is this instance is the same as the given unit.</returns>
        public virtual bool SameAs(IUnitCast uc) { return this.Equals(uc); }
        #endregion
        #region IRecurSerializable Member
        /// <summary>
        /// Serize this objects data into a serialization info stream.
        /// </summary>
        /// <param name="prefix">Common prefix of the serialization stream.</param>
        /// <param name="info">Serializationis info stream.</param>
        /// <param name="context">Streaming context.</param>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // Keys are the prefix, "_" and a number from 1 to 6; SetObjectData has to read them
            // under the same numbers.
            info.AddValue(prefix + 1.ToString(), Id_); info.AddValue(prefix + 2.ToString(), Range_);
            info.AddValue(prefix + 3.ToString(), Name_); info.AddValue(prefix + 4.ToString(), ShortName_); info.AddValue(prefix + 5.ToString(), Format_);
            info.AddValue(prefix + 6.ToString(), Origin);
        }
        /// <summary>
        /// Deserializes this object from a given serialization info stream.
        /// </summary>
        /// <param name="prefix">Common prefix of the serialization stream.</param>
        /// <param name="info">Serialization info stream.</param>
        /// <param name="context">Streaming context.</param>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // The id read back is passed through ToPreDef before it is stored.
            Id_ = info.GetValue<IUnitId>(prefix + 1.ToString()).ToPreDef(); Range_ = info.GetValue<IRangeScalar>(prefix + 2.ToString());
            Name_ = info.GetString(prefix + 3.ToString()); ShortName_ = info.GetString(prefix + 4.ToString()); Format_ = info.GetString(prefix + 5.ToString());
            Origin = info.GetString(prefix + 6.ToString());
        }
        #endregion
        #region ICloneable
        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>The cloned object.</returns>
        public abstract object Clone();
        #endregion
        /// <summary>
        /// Gets the readable string representation of this instance.
        /// </summary>
        /// <returns>The readable string representation.</returns>
        public override string ToString() { return base.ToString() + "." + Id_.Name + "." + ShortName_; }
        #region IComparable
        /// <summary>
        /// Compares this instance to another instance.
        /// </summary>
        /// <param name="obj">Instance to compare to.</param>
        /// <returns>The comparison result.</returns>
        public int CompareTo(object obj)
        {
            // Null sorts after this instance, because -1 puts this instance first.
            if (obj == null) return -1;
            Type t = obj.GetType();
            if (typeof(IUnitCast).IsAssignableFrom(t))
            {
                IUnitCast uc = obj as IUnitCast;
                // Units are ordered by Id first and by ShortName only when the Ids are equal.
                int res = Id_.CompareTo(uc.Id); if (res != 0) return res; else return ShortName_.CompareTo(uc.ShortName);
            }
            else if (typeof(String).IsAssignableFrom(t)) return ShortName_.CompareTo(obj);
            // Any other type sorts before this instance.
            return 1;
        }
        #endregion
    }
}
