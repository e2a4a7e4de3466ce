/*
 * Adds any number of differentiable functions pointwise: values and derivatives of each order are
 * summed over the held array, the derivative cap is the smallest cap among the components, and
 * Range is the intersection of their ranges. The array given to the constructor is stored rather
 * than copied, so the components stay shared with the caller. An empty array gives a function that
 * is 0 everywhere.
 */
using System;
using Basics;

namespace Numerics
{
    /// <summary>
    /// F_j( x ) = dF(x) / dx^j
    /// A = sumover i of DifferentiableScalarFunctions_i
    /// </summary>
    public class DifferentiableScalarFunction_Sum :
        IDifferentiableScalarFunction
    {
        private IDifferentiableScalarFunction[] dsf;

        public DifferentiableScalarFunction_Sum(params IDifferentiableScalarFunction[] dsf)
        {
            // A null argument becomes an empty array so the loops below need no null checks.
            if (dsf == null)
                dsf = new IDifferentiableScalarFunction[0];
            this.dsf = dsf;
        }
        /// <summary>
        /// The deep copy constructor.
        /// </summary>
        public DifferentiableScalarFunction_Sum(DifferentiableScalarFunction_Sum From)
        {
            // Array.Clone copies only the array, so the copy holds the same function objects as
            // From.
            dsf = From.dsf.Clone() as IDifferentiableScalarFunction[];
        }

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // The whole component array is stored under the single key prefix_10.
            info.AddValue(prefix + 10.ToString(), dsf);
        }
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            dsf = info.GetValue(prefix + 10.ToString(), typeof(IDifferentiableScalarFunction[])) as IDifferentiableScalarFunction[];
        }
        public ArrayReadOnlyScalar<IDifferentiableScalarFunction> DifferentiableScalarFunctions
        {
            get
            {
                return new ArrayReadOnlyScalar<IDifferentiableScalarFunction>(dsf);
            }
        }

        public double Fct(double x)
        {
            double sum = 0;
            for (int i = 0; i < dsf.Length; i++)
                sum += dsf[i].Fct(x);
            return sum;
        }

        public double Fct(double x, int j)
        {
            double sum = 0;
            for (int i = 0; i < dsf.Length; i++)
                sum += dsf[i].Fct(x, j);
            return sum;
        }
        public double[] Fcts(double x, int jMax)
        {
            // A component may return fewer than jMax + 1 entries (its own cap may be lower), so
            // only the entries it returned are added and the higher orders get nothing from it.
            var sum = new double[jMax + 1];
            double[] fj;
            for (int i = 0; i < dsf.Length; i++)
            {
                fj = dsf[i].Fcts(x, jMax);
                for (int j = 0; j < fj.Length; j++)
                    sum[j] += fj[j];
            }
            return sum;
        }
        public int NumDiffMax
        {   get
            {
                // With no components the cap stays int.MaxValue.
                var s = int.MaxValue;
                for(int i=0; i<dsf.Length; i++)
                    s = Math.Min(s, dsf[i].NumDiffMax);
                return s;
            }
        }
        public IRangeScalar Range
        {   get
            {
                // Starts from the widest doubles and narrows to the intersection; components with
                // a null range are skipped, so if none has one the result spans double.MinValue to
                // double.MaxValue.
                double min = double.MinValue;
                double max = double.MaxValue;
                IRangeScalar r;
                for(int i=0; i<dsf.Length; i++)
                {
                    r = dsf[i].Range;
                    if (r == null)
                        continue;
                    min = Math.Max(min, r.Min);
                    max = Math.Min(max, r.Max);
                }
                return new RangeScalar(min, max);
            }
            set
            {
            }
        }

        public object Clone()
        {
            return new DifferentiableScalarFunction_Sum(this);
        }
    }
}
