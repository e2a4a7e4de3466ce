using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Base of the bitmap comparer mappings: holds the parameter (and is its owner), forwards its
    /// changes, names the mapping from the type attributes and registers an unregistered client
    /// onto the reference pixels.
    /// </summary>
    public abstract class BitmapComparerMappingBase : ObjectBaseExceptionRequester, IBitmapComparerMapping, IRecurSerializable, ICloneable, IBitmapComparerParameterRef
    {
        private const int ClassVersion = 0;

        #region Icon

        public static Icon Icon { get { return Resources.Icons.PreDef.Empty; } }

        #endregion

        #region Constructor

        protected BitmapComparerMappingBase() { }

        protected BitmapComparerMappingBase(BitmapComparerMappingBase From)
        {
            if (From != null && From.Parameter != null)
                Parameter = From.Parameter.Clone() as BitmapComparerParameter;
        }

        #endregion

        #region Registration

        /// <summary>
        /// The client projected onto the pixels of the reference: pixel (x, y) of the result holds
        /// the client value at the registered location of reference pixel (x, y).
        /// </summary>
        public static IBitmapF ClientRegistered(IBitmapF Reference, IBitmapF ClientUnregistered, CoordinateSystemF CoordinateSystemRegistration, BitmapInterpolationMode BitmapInterpolationMode)
        {
            if (Reference == null || ClientUnregistered == null) return null;
            IBitmapF Registered = new BitmapFloatARGB(Reference.Size, Reference.Resolution);
            BitmapInterpolationMode.Interpolate(Registered, ClientUnregistered, CoordinateSystemRegistration != null ? CoordinateSystemRegistration : new CoordinateSystemF(), null);
            return Registered;
        }

        #endregion

        #region Mapping

        public abstract BitmapComparerData Map(IBitmapF Reference, ArrayOfAnyType<ColorChannel, IRangeScalar> ReferenceRange, IBitmapF ClientRegistered, ArrayOfAnyType<ColorChannel, IRangeScalar> ClientRegisteredRange, BitmapRegionSelector Frame, ProgressEventHandler ProgressEventHandler);

        /// <summary>
        /// Registers the client onto the reference pixels (bilinear) and maps the result.
        /// </summary>
        public virtual BitmapComparerData MapFull(IBitmapF Reference, ArrayOfAnyType<ColorChannel, IRangeScalar> ReferenceRange, IBitmapF ClientUnregistered, ArrayOfAnyType<ColorChannel, IRangeScalar> ClientUnregisteredRange, BitmapRegionSelector Frame, CoordinateSystemF CoordinateSystemRegistration, ProgressEventHandler ProgressEventHandler)
        {
            return Map(Reference, ReferenceRange, ClientRegistered(Reference, ClientUnregistered, CoordinateSystemRegistration, BitmapInterpolationMode.BiLinear), ClientUnregisteredRange, Frame, ProgressEventHandler);
        }

        /// <summary>
        /// Unit of the comparison map values.
        /// </summary>
        public virtual IUnitId BitmapComparerDataUnitId { get { return UnitId.RelativeError; } }

        #endregion

        #region Parameter

        private BitmapComparerParameter Parameter_;

        /// <summary>
        /// The parameter; this mapping becomes its owner, and its modifications are forwarded as
        /// <see cref="ParameterModified"/>.
        /// </summary>
        public virtual BitmapComparerParameter Parameter
        {
            get { return Parameter_; }
            set
            {
                if (value == Parameter_) return;
                if (Parameter_ != null)
                {
                    Parameter_.DataModified -= Parameter_DataModified;
                    if (Parameter_.Owner == this) Parameter_.Owner = null;
                }
                Parameter_ = value;
                if (Parameter_ != null)
                {
                    Parameter_.Owner = this;
                    Parameter_.DataModified += Parameter_DataModified;
                }
                if (ParameterChanged != null) ParameterChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ParameterChanged;
        public event EventHandler ParameterModified;

        private void Parameter_DataModified(object sender, EventArgs e)
        {
            if (ParameterModified != null) ParameterModified(this, EventArgs.Empty);
        }

        /// <summary>
        /// New control to edit the parameter.
        /// </summary>
        public abstract BaseControl ParameterPanel { get; }

        #endregion

        #region Names

        public virtual string DisplayName { get { return GetType().DisplayName(); } }
        public virtual string ShortName { get { return GetType().DisplayShortName(); } }

        #endregion

        #region Serialization

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            info.AddValue(prefix + 1.ToString(), Parameter);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + 0.ToString());
            Parameter = info.GetValue(prefix + 1.ToString(), typeof(BitmapComparerParameter)) as BitmapComparerParameter;
        }

        #endregion

        #region ICloneable

        /// <summary>
        /// Copies the parameter values of From into this mapping's parameter.
        /// </summary>
        public virtual void CopyFrom(IBitmapComparerMapping From)
        {
            if (From == null || From.Parameter == null) return;
            if (Parameter == null) Parameter = From.Parameter.Clone() as BitmapComparerParameter;
            else Parameter.CopyFrom(From.Parameter);
        }

        /// <summary>
        /// Same mapping type with the same parameter values.
        /// </summary>
        public virtual bool SameAs(IBitmapComparerMapping Other)
        {
            if (Other == null || Other.GetType() != GetType()) return false;
            if (Parameter == null || Other.Parameter == null) return Parameter == Other.Parameter;
            return Parameter.SameSerializationAs(Other.Parameter);
        }

        public virtual object Clone()
        {
            return Activator.CreateInstance(GetType(), this);
        }

        #endregion

        public override string ToString()
        {
            return GetType().Name + "." + (Parameter != null ? Parameter.ToString() : "null");
        }
    }
}
