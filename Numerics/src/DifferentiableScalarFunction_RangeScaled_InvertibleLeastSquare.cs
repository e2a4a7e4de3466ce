/*
 * Adds least-squares fitting and inversion to a range-scaled function by delegating both to the
 * base function on [0, 1]. Fitting maps the sample x and F values into base coordinates with the
 * same (v - Min)/Width transform and lets the base function fit them. Inverse returns an
 * explicitly set function if there is one; otherwise it wraps the base function's inverse in the
 * same scaling.
 */
using Basics;
using System;

namespace Numerics
{
    /// <summary>
    /// Scaled function with least square fit and inverse taken from the base function.
    /// </summary>
    public class DifferentiableScalarFunction_RangeScaled_InvertibleLeastSquare : DifferentiableScalarFunction_RangeScaled, IDifferentiableScalarFunction, ICloneable, IRecurSerializable, IInvertibleScalarFunction, IDifferentiableScalarFunctionLeastSquare
    {    
        public DifferentiableScalarFunction_RangeScaled_InvertibleLeastSquare(IDifferentiableScalarFunction g, IRangeScalar RangeScaled)
            : base(g, RangeScaled)
        { }
     
        /// <summary>
        /// Accepts any range-scaled function; an explicit inverse is cloned only when From is of
        /// this type.
        /// </summary>
        public DifferentiableScalarFunction_RangeScaled_InvertibleLeastSquare(DifferentiableScalarFunction_RangeScaled From)
            : base(From)
        {
            DifferentiableScalarFunction_RangeScaled_InvertibleLeastSquare FromInv = From as DifferentiableScalarFunction_RangeScaled_InvertibleLeastSquare;
            if (FromInv != null)
                Inverse_ = FromInv.Inverse_.CloneSmart();
        }

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are prefix_0 for the base data and prefix_1 for the explicit inverse.
            prefix += "_";
            base.GetObjectData(prefix + 0, info, context);
            info.AddValue(prefix + 1, Inverse_);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0, info, context);
            Inverse_ = info.GetValue(prefix + 1, typeof(IDifferentiableScalarFunction)) as IDifferentiableScalarFunction;
        }

        public double AssignLeastSquareCoeff(double[] x, double[] F)
        {
            // The base function must implement IDifferentiableScalarFunctionLeastSquare, and the
            // return value is whatever its fit returns.
            IDifferentiableScalarFunction g = BaseFunction;
            IDifferentiableScalarFunctionLeastSquare Fct = g as IDifferentiableScalarFunctionLeastSquare;
            IRangeScalar Range_s = RangeScaled;
            // Both coordinates use one transform because F maps RangeScaled onto itself; for
            // RangeScaled = [10, 30], x = 20 and F = 25 become 0.5 and 0.75.
            return Fct.AssignLeastSquareCoeff(x.Convert(dx => (dx - Range_s.Min) / Range_s.Width),
                                              F.Convert(dx => (dx - Range_s.Min) / Range_s.Width));
        }

        /// <summary>
        /// Minimal number of points for <see cref="AssignLeastSquareCoeff"/>.
        /// </summary>
        public int NumberOfLeastSquarePointsMin { get { return (BaseFunction as IDifferentiableScalarFunctionLeastSquare).NumberOfLeastSquarePointsMin; } }

        public IDifferentiableScalarFunction Inverse
        {
            get
            {
                if (Inverse_ != null)
                    return Inverse_;
                IDifferentiableScalarFunction g = BaseFunction;
                if (!(g is IInvertibleScalarFunction))
                    return null;
                // This holds because the scaling is the same on both axes: if F(x) = m + w g((x -
                // m)/w), then F^-1(y) = m + w g^-1((y - m)/w). A new object is built on every
                // read.
                return new DifferentiableScalarFunction_RangeScaled_InvertibleLeastSquare((g as IInvertibleScalarFunction).Inverse, RangeScaled);
            }
            set { Inverse_ = value; }
        }

        public override object Clone() { return new DifferentiableScalarFunction_RangeScaled_InvertibleLeastSquare(this); }

        private IDifferentiableScalarFunction Inverse_;
    }
}
