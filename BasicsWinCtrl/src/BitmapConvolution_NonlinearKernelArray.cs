using System;
using System.ComponentModel;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Non-linear convolution built from an array of linear kernels: the image (optionally
    /// pre-filtered) is filtered by each kernel, and per pixel and colour channel the
    /// ConvolutionFunction combines the original value, the pre-filtered value and the kernel
    /// responses into the result (BitmapConvolution_NonlinearKernelArray_Extension.Convolve).
    /// </summary>
    [DisplayName("Non-linear kernel array")]
    [DisplayIconName("ConvolutionFilter")]
    public class BitmapConvolution_NonlinearKernelArray : BitmapConvolution
    {
        public BitmapConvolution_NonlinearKernelArray()
        {
        }

        public BitmapConvolution_NonlinearKernelArray(BitmapConvolution_NonlinearKernelArray From) : base(From)
        {
            Kernels = From.Kernels;
            KernelPreFilter = From.KernelPreFilter;
            ColorChannels = From.ColorChannels;
            ConvolutionFunction = From.ConvolutionFunction;
        }

        /// <summary>
        /// The linear kernels whose responses the function combines.
        /// </summary>
        public ArrayReadOnlyScalar<BitmapFilter> Kernels { get; set; } = new BitmapFilter[0];

        public int KernelsLength
        {
            get { return (~Kernels).Length; }
        }

        /// <summary>
        /// Filter applied to the image before the kernels, or null.
        /// </summary>
        public BitmapFilter KernelPreFilter { get; set; }

        /// <summary>
        /// The channels convolved; the others are copied.
        /// </summary>
        public ColorChannel[] ColorChannels { get; set; } = new[] { ColorChannel.R, ColorChannel.G, ColorChannel.B };

        /// <summary>
        /// Result of a pixel from (value, pre-filtered value, kernel responses).
        /// </summary>
        public Func<double, double, double[], double> ConvolutionFunction { get; set; } = (Value, ValuePreFiltered, Responses) => Value;

        public override object Clone()
        {
            return new BitmapConvolution_NonlinearKernelArray(this);
        }
    }
}
