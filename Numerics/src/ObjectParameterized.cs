using System;
using System.Text;
using Basics;

namespace Numerics
{
    /// <summary>
    /// Use this class as the base class for any object, which comprises Integers and Doubles.
    /// Suitable for the use in order to intialize an instance of an object with user defined values.
    /// </summary>
	public class ObjectParameterized : ObjectBaseChangeableModifiable,
                                                                          IParameterizedObject
	{

        /// <summary>
        /// Constructor.
        /// </summary>
		public ObjectParameterized()
			:base()
		{
		}

        /// <summary>
        /// Clone constructor.
        /// </summary>
        /// <param name="From">The instance to clone from.</param>
        public ObjectParameterized(ObjectParameterized From)
            : base(From)
        {
            DataRef_ = From.DataRef_;
        }

        #region IRecurSerializable Members

        /// <summary>
        /// Writes the data of this instance to the serialization information.
        /// </summary>
        /// <param name="info">The serialization information.</param>
        /// <param name="context">The serialization context.</param>
        /// <param name="prefix">Prefix for the child instances.</param>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are prefix + "_1" for Origin and prefix + "_2" for DataRef_. SetObjectData
            // reads the same keys, so the numbering must stay the same in both methods.
            prefix += "_";
            info.AddValue(prefix + 1.ToString(), Origin);
            info.AddValue(prefix + 2.ToString(), DataRef_);
            // After saving, the instance counts as unchanged.
            DataChanged = false;
        }

        /// <summary>
        /// Implements the System.Runtime.Serialization.ISerializable interface and is
        /// called back by the deserialization event.
        /// </summary>
        /// <param name="info">The serialization information.</param>
        /// <param name="context">The serialization context.</param>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Must use the same key scheme as GetObjectData. Overrides that add values should keep
            // these two keys intact.
            prefix += "_";
            Origin = info.GetString(prefix + 1.ToString());
            DataRef_ = info.GetString(prefix + 2.ToString());
            // Freshly restored data counts as unchanged.
            DataChanged = false;
        }

        #endregion

        /// <summary>
        /// Never null. The DataRef setter maps null to empty, and this initial value keeps the
        /// saved value a string.
        /// </summary>
        private string DataRef_ = string.Empty;

        #region IParameterizedObject Members

        /// <summary>
        /// Sets and retrieves an array of the double parameters related to this instance.
        /// Array range is identical to DoubleRange.
        /// </summary>
        public virtual double[] DoubleData
        {
            // The base class has no double parameters. Overrides of DoubleData, DoubleActive,
            // DoubleName, DoubleDataDescription, DoubleUnitId and DoubleRange must keep all these
            // arrays the length given by DoubleLength.
            get { return new double[] { }; } 
            set {}
        }

        /// <summary>
        /// Sets and retrieves an array of indicators whether the double parameters of an instance are the active or passive variables of the object.
        /// An active variable is changeable and can be part of a numerical optimization. The range of this array is identical to DoubleRange
        /// </summary>
        public virtual bool[] DoubleActive
        {
            get 
            {
                return new bool[]{};
            }
            set
            {
                // The base class stores nothing. A null value is reported, and then the event is
                // raised after the check.
                if (value == null)
                    ExceptionRequest("ObjectSubstanceParameterized.set_DoubleActive: Value cannot be null.");
                if (DoubleActiveChanged != null)
                    DoubleActiveChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The names of the parameters, which also identify the solver dialog. 
        /// Array range is identical to DoubleRange.
        /// </summary>
        public virtual string[] DoubleName
        {
            get { return new string[] { }; }
        }

        /// <summary>
        /// A short description of the parameters.
        /// Array range is identical to DoubleRange.
        /// </summary>
        public virtual string[] DoubleDataDescription
        {
            get { return new string[] { }; }
        }

        /// <summary>
        /// The units of the parameters.
        /// Array range is identical to DoubleRange.
        /// </summary>
        public virtual IUnitId[] DoubleUnitId
        {
            get { return new IUnitId[] { }; }
        }

        /// <summary>
        /// The range allowed for the parameters of the instance in order to be considered physical correct.
        /// Array range is identical to DoubleRange.
        /// </summary>
        public virtual IRangeScalar[] DoubleRange
        {
            get { return new IRangeScalar[] { }; }
            set { }
        }

        /// <summary>
        /// Returns the number of parameters of the object, i.e. the length of the array property DoubleData.
        /// </summary>
        public virtual int DoubleLength
        {
            // Must match the DoubleData length in derived classes. It is 0 here, consistent with
            // the empty arrays.
            get { return 0; }
        }

        /// <summary>
        /// Returns the number of integer parameters of the object, i.e. the length of the array property IntData.
        /// </summary>
        public virtual int IntLength
        {
            // Derived classes must keep IntData, IntName, IntDataMin, IntDataMax and
            // IntDataDescription at this length.
            get { return 0; }
        }

        /// <summary>
        /// The names of the integer parameters of the object.
        /// Array range is identical to IntLength.
        /// </summary>
        public virtual string[] IntName
        {
            get { return new string[] { }; }
        }

        /// <summary>
        /// Array of integer control parameters of the object as mentioned in the class description.
        /// Array size is identical to IntLength.
        /// </summary>
        public virtual int[] IntData
        {
            get { return new int[] { }; }
            set 
            {
                // Null is treated as an empty array. With no integer parameters in the base class,
                // only length 0 passes without an error request.
                if (value == null)
                    value = new int[] { };
                if (value.Length != 0)
                    ExceptionRequest("ObjectSubstanceParameterized.set_IntData: Array size mismatch, IntData.Length = "
                        + value.Length + ", expected length is 0.");
            }
        }

        /// <summary>
        /// Array of minimum integer values allowed for the object. 
        /// Array size is identical to IntLength.
        /// </summary>
        public virtual int[] IntDataMin
        { get { return new int[] { }; } }

        /// <summary>
        /// Array of maximum integer values allowed for the object. 
        /// Array size is identical to IntLength.
        /// </summary>
        public virtual int[] IntDataMax
        { get { return new int[] { }; } }

        /// <summary>
        /// Array of descriptions of the integer parameters given by strings.
        /// Array size is identical to IntLength.
        /// </summary>
        public virtual string[] IntDataDescription
        { get { return new string[] { }; } }

        /// <summary>
        /// Initializes the object.
        /// </summary>
        public virtual void DataInitialize()
        {
        }

        /// <summary>
        /// Initializes the object members according to default values.
        /// </summary>
        public virtual void DataDefault()
        {
        }

        /// <summary>
        /// Returns an array of embedded parameterized objects. Use this array in order to build a tree of
        /// embedded classes.
        /// </summary>
        public virtual IParameterizedObject[] DataEmbedded
        {
            // An empty array makes this object a leaf in the tree of embedded parameterized
            // objects.
            get { return new IParameterizedObject[] { }; }
        }

        /// <summary>
        /// Always raised, when the size of the parameter array, i.e. the of IntLength or DoubleLength has been changed.
        /// </summary>
        public virtual event EventHandler DataLengthChanged;
        
        /// <summary>
        /// Always raised, when the active mode of an item in the DoubleParameter array has been changed.
        /// </summary>
        public virtual event EventHandler DoubleActiveChanged;

        /// <summary>
        /// String identifying the class for the user.
        /// </summary>
        public virtual string DataRef
        {
            get { return DataRef_; }
            set 
            {
                // Null is normalized to empty, so DataRef_ stays non-null for serialization.
                if (value == null)
                    value = string.Empty;
                DataRef_ = value;
            }
        }

        #endregion
    }
}
