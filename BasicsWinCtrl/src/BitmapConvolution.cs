using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Base of the convolution filters: name and icon from the class's DisplayName and DisplayIcon,
    /// serialization, comparison and progress reporting of a run.
    /// </summary>
    public abstract class BitmapConvolution : ObjectBaseChangeableModifiable, IRecurSerializable, ICloneable, IComparable
    {
        public BitmapConvolution()
        {
        }

        public BitmapConvolution(BitmapConvolution From) : base(From)
        {
        }

        public virtual string Name
        {
            get { return GetType().DisplayName(); }
        }

        public virtual Icon Icon
        {
            get { return GetType().DisplayIcon(); }
        }

        /// <summary>
        /// Tool tip of the filter: the Description attribute of its type.
        /// </summary>
        public virtual string ToolTipText
        {
            get { return GetType().Description(); }
        }

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
        }

        /// <summary>
        /// Orders by type name; subclasses compare their parameters after this.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (!(obj is BitmapConvolution)) return -1;
            return string.CompareOrdinal(GetType().FullName, obj.GetType().FullName);
        }

        public virtual object Clone()
        {
            return RecurSerializable.Clone(this);
        }

        public bool SameAs(IBitmapFConvolution BitmapFConvolution)
        {
            return BitmapFConvolution != null && BitmapFConvolution.GetType() == GetType() && CompareTo(BitmapFConvolution) == 0;
        }

        public void CopyFrom(BitmapConvolution From)
        {
            DataChanged = true;
        }

        /// <summary>
        /// Reports step Step of Steps of a run on an image of size Size; returns true when the
        /// handler asks to cancel.
        /// </summary>
        public bool HandleOnProgress(ProgressEventHandler OnProgress, Size Size, int Step, int Steps)
        {
            if (OnProgress == null) return false;
            ProgressEventArgs pa = new ProgressEventArgs(Name + " (" + Size.Width + " x " + Size.Height + ")", 0, Steps) { CancelSupported = true };
            pa.Value = Step;
            OnProgress(this, pa);
            return pa.Cancel;
        }

        protected BitmapConvolutionImageInfo BitmapConvolutionImageInfoCanceled()
        {
            return new BitmapConvolutionImageInfo(Size.Empty) { Canceled = true };
        }
    }
}
