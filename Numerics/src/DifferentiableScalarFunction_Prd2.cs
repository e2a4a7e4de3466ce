/*
 * Multiplies two differentiable functions and computes the derivatives of the product with the
 * Leibniz rule, (f1 f2)^(j) = sum over i of j!/(i!(j-i)!) f1^(i) f2^(j-i), using derivative arrays
 * supplied by the two factors. A static factorial table shared by all instances grows on demand.
 * The copy constructor and Clone share the factor objects rather than cloning them.
 */
using Basics;
using System;

namespace Numerics
{
    /// <summary>
    /// Product of two <see cref="IDifferentiableScalarFunction"/>.
    /// </summary>
    public class DifferentiableScalarFunction_Prd2 : IDifferentiableScalarFunction, ICloneable, IRecurSerializable
    {
        public DifferentiableScalarFunction_Prd2(IDifferentiableScalarFunction f1, IDifferentiableScalarFunction f2)
        : this(f1, f2, int.MaxValue) { }

        /// <summary>
        /// NumDiffMax caps the derivative order this product reports, on top of the factors' own
        /// limits.
        /// </summary>
        public DifferentiableScalarFunction_Prd2(IDifferentiableScalarFunction f1, IDifferentiableScalarFunction f2, int NumDiffMax)
        {
            this.f1 = f1;
            this.f2 = f2;
            NumDiffMax_ = NumDiffMax;
        }

        public DifferentiableScalarFunction_Prd2(DifferentiableScalarFunction_Prd2 From)
        {
            this.f1 = From.f1;
            this.f2 = From.f2;
            NumDiffMax_ = From.NumDiffMax_;
        }

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 10, f1);
            info.AddValue(prefix + 11, f2);
            info.AddValue(prefix + 12, NumDiffMax_);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            f1 = info.GetValue(prefix + 10, typeof(IDifferentiableScalarFunction)) as IDifferentiableScalarFunction;
            f2 = info.GetValue(prefix + 11, typeof(IDifferentiableScalarFunction)) as IDifferentiableScalarFunction;
            NumDiffMax_ = info.GetInt32(prefix + 12);
        }

        /// <summary>
        /// Returns the shared table with at least n + 1 entries; when it is too short it is rebuilt
        /// with n + 5 entries, so Faculty(3) on an empty table yields {1, 1, 2, 6, 24, 120, 720,
        /// 5040}.
        /// </summary>
        static double[] Faculty(int n)
        {
            if (n >= Faculty_.Length)
            {
                Faculty_ = new double[n + 5];
                Faculty_[0] = 1;
                for (int j = 1; j < Faculty_.Length; j++)
                    Faculty_[j] = Faculty_[j - 1] * j;
            }
            return Faculty_;
        }

        static double[] Faculty_ = new double[0];

        public double Fct(double x)
            { return f1.Fct(x) * f2.Fct(x); }
    
        public double Fct(double x, int j)
            { return Fcts(x, j)[j]; }

        /// <summary>
        /// derivatives up to NumDiffMax
        ///</summary>
        public double[] Fcts(double x, int jMax)
        {  
            // Requests never exceed what this product or either factor can differentiate.
            jMax = Math.Min(NumDiffMax, jMax);
            double[] f1_jr = f1.Fcts(x, jMax);
            double[] f2_jr = f2.Fcts(x, jMax);
            int DiffMax = Math.Min(f1_jr.Length, f2_jr.Length);
            double[] F_jr = new double[DiffMax];
            double[] factorial_j = Faculty(jMax);
            double sum;
            for (int j = 0; j <= jMax; j++)
            {
                sum = 0;
                for (int i = 0; i <= j; i++)
                    sum += factorial_j[j] * f1_jr[i] * f2_jr[j - i] / (factorial_j[i] * factorial_j[j - i]);
                F_jr[j] = sum; 
            }
            return F_jr;
        }

        public int NumDiffMax { get { return Math.Min(NumDiffMax_, Math.Min(f1.NumDiffMax, f2.NumDiffMax)); } }

        public IRangeScalar Range { get
            {
                IRangeScalar Range1 = f1.Range;
                IRangeScalar Range2 = f2.Range;
                // The domain is the intersection of the factors' domains, and the setter ignores
                // its value.
                return new RangeScalar(Math.Max(Range1.Min, Range2.Min), Math.Min(Range1.Max, Range2.Max)); 
            } 
            set { } 
        }

        public object Clone() { return new DifferentiableScalarFunction_Prd2(this); }

        private int NumDiffMax_;

        private IDifferentiableScalarFunction f1;
        private IDifferentiableScalarFunction f2;
    
    }
 
}
