/*
 * Adds exactly two differentiable functions pointwise: value, single derivatives and derivative
 * arrays are the sums of f1 and f2, the derivative cap is the smaller of their caps and Range is
 * the intersection of their ranges. Both functions are held by reference, also by the copy
 * constructor, so a copy shares them with its original.
 */
using System;
using Basics;

namespace Numerics
{
    /// <summary>
    /// F_j( x ) = dF(x) / dx^j
    /// A = sumover i of DifferentiableScalarFunctions_i
    /// </summary>
    public class DifferentiableScalarFunction_Sum2 :
        IDifferentiableScalarFunction
    {
        private IDifferentiableScalarFunction f1;
        private IDifferentiableScalarFunction f2;

        public DifferentiableScalarFunction_Sum2(IDifferentiableScalarFunction f1,
            IDifferentiableScalarFunction f2)
        {
            this.f1 = f1; this.f2 = f2;
        }
        /// <summary>
        /// The deep copy constructor.
        /// </summary>
        public DifferentiableScalarFunction_Sum2(DifferentiableScalarFunction_Sum2 From)
        {
            // Only the references are copied; both instances then use the same f1 and f2.
            f1 = From.f1;
            f2 = From.f2;
        }

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // f1 and f2 are stored under prefix_10 and prefix_11, which SetObjectData reads back
            // in the same order.
            info.AddValue(prefix + 10.ToString(), f1);
            info.AddValue(prefix + 11.ToString(), f2);
        }
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            f1 = info.GetValue(prefix + 10.ToString(), typeof(IDifferentiableScalarFunction)) as IDifferentiableScalarFunction;
            f2 = info.GetValue(prefix + 11.ToString(), typeof(IDifferentiableScalarFunction)) as IDifferentiableScalarFunction;
        }

        public double Fct(double x)
        {
            return f1.Fct(x) + f2.Fct(x);
        }

        public double Fct(double x, int j)
        {
            return f1.Fct(x, j) + f2.Fct(x, j);
        }
        public double[] Fcts(double x, int jMax)
        {
            // The array returned by f1 becomes the result and f2's values are added into it in
            // place; its length is f1's, and entries beyond f2's length keep f1's values only.
            var sum = f1.Fcts(x, jMax);
            var f = f2.Fcts(x, jMax);
            var n = Math.Min(sum.Length, f.Length);
            for (int j = 0; j < n; j++)
                sum[j] += f[j];
            return sum;
        }
        public int NumDiffMax
        {   get
            {
                return Math.Min(f1.NumDiffMax, f2.NumDiffMax);
            }
        }
        public IRangeScalar Range
        {   get
            {
                var r1 = f1.Range;
                var r2 = f2.Range;
                // Intersection, e.g. ranges [0, 10] and [5, 20] give [5, 10].
                return new RangeScalar(Math.Max(r1.Min, r2.Min),
                    Math.Min(r1.Max, r2.Max));
            }
            set
            {
            }
        }

        public object Clone()
        {
            return new DifferentiableScalarFunction_Sum2(this);
        }
    }
}
