using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Basics;

namespace Numerics
{
    /// <summary>
    /// power function f(x)=B*x^A with the two parameters A and B.
    /// </summary>
    [DisplayName("power function")]
    public class DifferentiableScalarFunction_Power
        : ObjectParameterized, IDifferentiableScalarFunction, IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction
    {
        #region construction

        /// <summary>
        /// default ctor
        /// </summary>
        public DifferentiableScalarFunction_Power()
        {
            // The defaults give f(x)=x; A_ is set directly, while B goes through the setter that
            // also sets Range.
            this.A_ = 1.0;
            this.B = 1.0;
            return;
        }

        /// <summary>
        /// copy ctor
        /// </summary>
        /// <param name="From"></param>
        public DifferentiableScalarFunction_Power(DifferentiableScalarFunction_Power From)
            : base(From)
        {
            // Range is assigned before A_ and B_, so it is clipped with RangeMax built from this
            // object's A and B, not From's.
            this.Range = From.Range.CloneSmart();
            this.A_ = From.A_;
            this.B_ = From.B_;
            return;
        }

        /// <summary>
        /// ctor fitting the parameters to the data points by least squares
        /// </summary>
        /// <param name="x"></param>
        /// <param name="F_x"></param>
        public DifferentiableScalarFunction_Power(double[] x, double[] F_x)
            : this()
        {
            // The ctor first sets A=1, B=1 and then overwrites them with the fit.
            this.AssignLeastSquareCoeff(x, F_x);
            return;
        }

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // The base class writes under index 0, and fields go under 1 to 3.
            base.GetObjectData(prefix + 0.ToString(), info, context);
            info.AddValue(prefix + 1.ToString(), A_);
            info.AddValue(prefix + 2.ToString(), B_);
            info.AddValue(prefix + 3.ToString(), Range_);
            return;
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            A_ = info.GetDouble(prefix + 1.ToString());
            B_ = info.GetDouble(prefix + 2.ToString());
            Range_ = info.GetValue(prefix + 3.ToString(), typeof(IRangeScalar)) as IRangeScalar;
            return;
        }


        #endregion construction



        #region helper types

        /// <summary>
        /// Caches sums over x and F for an exponent a, so the solver's repeated calls at the same a
        /// cost nothing.
        /// </summary>
        private class CorrelationData
        {
            public double a;
            public double[] x;
            public double[] F;
            public double sum_f_a1;
            public double sum_f_a1_da;
            public double sum_0_2a1;
            public double sum_0_2a1_da;

            public void Assign(double a, double[] x, double[] F)
            {
                if (x.Length != F.Length)
                    throw new Exception("CorrelationData.Assign: Array size mismatch, x.Length = " + x.Length + ", F.Length = " + F.Length + ".");
                this.x = x;
                this.F = F;
                // NaN never equals any a, so the next Assign(a) always recomputes after new data
                // is set.
                this.a = double.NaN;
                Assign(a);
            }

            public void Assign(double a)
            {
                // Skips recomputing when the exponent has not changed.
                if (a == this.a)
                    return;
                this.a = a;
                this.sum_f_a1 = 0.0;
                double sum_f_a1_da = 0.0;
                sum_0_2a1 = 0.0;
                double sum_0_2a1_da = 0.0;
                double x, pow_x_a1, pow_x2_a1, Fx, x_pow_x_a1, x_pow_x2_a1;
                for (int j = 0; j < this.x.Length; j++)
                {
                    x = this.x[j];
                    // Terms hold x^(a-1), so an x of zero with a<1, or any negative x, gives
                    // infinity or NaN in the sums.
                    pow_x_a1 = Math.Pow(x, a - 1);
                    x_pow_x_a1 = pow_x_a1 * x;
                    x_pow_x2_a1 = x_pow_x_a1 * pow_x_a1;
                    Fx = this.F[j];
                    sum_f_a1 += Fx * pow_x_a1;
                    sum_f_a1_da += Fx * pow_x_a1 / x;
                    sum_0_2a1 += x_pow_x2_a1;
                    sum_0_2a1_da += x_pow_x2_a1 / x;
                }
                // The _da sums are scaled by (a-1) and (2a-1) only after the loop, so the scale is
                // applied once.
                this.sum_f_a1_da = (a - 1.0) * sum_f_a1_da;
                this.sum_0_2a1_da = (2 * a - 1.0) * sum_0_2a1_da;
            }
        }

        #endregion helper types

        #region IDifferentiableScalarFunctionLeastSquare

        public double AssignLeastSquareCoeff(double[] x, double[] F)
        {
            if (x.Length != F.Length)
            {
                ExceptionRequest(GetType() + ".AssignLeastSquareCoeff: " + "Array size mismatch" + ", x.Length = " + x.Length + ", F_x.Length= " + F.Length + ".");
                this.A = double.NaN;
                return double.NaN;
            }

            // F_mult starts at 1 and becomes -1 when F falls with x, in which case F is inverted
            // first.
            double F_mult = 1.0;
            double coeff_xF = new Polynomial(x, F, 1).Coeff[1];
            // A negative linear slope indicates falling data; fitting 1/F gives a rising curve and
            // the sign of A is flipped at the end.
            if (coeff_xF < 0)
            {
                F = F.Convert(dx => 1.0 / dx);
                F_mult = -F_mult;
            }

            // compute numerically the parameters b0 and a
            double x_max = x.ToRangeAbs().Max;
            double F_max = F.ToRangeAbs().Max;

            // normalize data
            var x_normal = x.Convert(dx => dx / x_max);
            var F_normal = F.Convert(dx => dx / F_max);

            BisectorScalar solver;
            CorrelationData cd = new CorrelationData();
            cd.Assign(F_mult, x_normal, F_normal);
            // The root of this function in a is the fitted exponent.
            Func<double, double> f = a =>
            {
                cd.Assign(a);
                return cd.sum_f_a1 - cd.sum_0_2a1;
            };
            solver = new BisectorScalar(f);
            solver.Eps = 1e-6;
            solver.StepNum_max = 6000;
            // The exponent is searched only within [1e-5, 15]; a fit needing an exponent outside
            // that span cannot be found.
            A_ = solver.solve_FromMax(1e-5, 15.0, 25);
            if (coeff_xF < 0)
            {
                A_ = -A;
                // Undoes the normalisation: B = x_max^-A / F_max for inverted data, else x_max^-A
                // * F_max.
                B = Math.Pow(x_max, -A_) / F_max;
            }
            else
                B = Math.Pow(x_max, -A_) * F_max;
            // Returns the solver's error, or NaN when the array lengths differ.
            return solver.Error;
        }

        /// <summary>
        /// minimum number of data points required to be specified for approximation
        /// </summary>
        public int NumberOfLeastSquarePointsMin { get { return 2; } }

        #endregion IDifferentiableScalarFunctionLeastSquare

        #region functionality

        private double A_;

        /// <summary>
        /// A 
        /// </summary>
        public double A
        {
            get { return A_; }
            set
            {
                A_ = value;
                // Every change of A resets Range to the full finite range for the new parameters,
                // dropping any narrower range.
                this.Range = RangeMax;
            }
        }

        private double B_;

        /// <summary>
        /// B 
        /// </summary>
        public double B
        {
            get { return B_; }
            set
            {
                B_ = value;
                // Same as A: setting B also resets Range to RangeMax.
                this.Range = RangeMax;
            }
        }

        /// <summary>
        /// function returning j-th derivative of the function at x
        /// </summary>
        /// <param name="x"></param>
        /// <param name="j"></param>
        /// <returns></returns>
        public double Fct(double x, int j)
        {
            if (j < 0)
                return double.NaN;
            // A=0 returns B for j=0 and zero for every derivative.
            if (A == 0.0)
                return j == 0 ? B : 0.0;
            else if (x == 0.0 && A > j)
                return 0.0;
            // The j-th derivative is B*A*(A-1)*...*(A-j+1)*x^(A-j); e.g. A=3, j=2 gives 6*B*x.
            double ret = B;
            for (int k = 0; k < j; k++)
                ret *= (A - k);
            if (ret != 0.0)
                ret *= Math.Pow(x, A - j);
            return ret;
        }
        /// <summary>
        /// returns function value f(x)
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public double Fct(double x)
        {
            if (A == 0.0)
                return B;
            else
                return B * Math.Pow(x, A);
        }

        /// <summary>
        /// function which returns an array of function values, from 0-th to j-max derivative.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="jMax"></param>
        /// <returns></returns>
        public double[] Fcts(double x, int jMax)
        {
            if (jMax < 0)
                return new double[0];
            // Same special cases as Fct(x, j): A=0 gives B followed by zeros, and x=0 takes each value from Fct.
            if (A == 0.0)
            {
                double[] c = new double[jMax + 1];
                c[0] = B;
                return c;
            }
            else if (x == 0.0)
            {
                double[] z = new double[jMax + 1];
                for (int k = 0; k <= jMax; k++)
                    z[k] = Fct(x, k);
                return z;
            }
            double[] ret = new double[jMax + 1];
            ret[0] = B * Math.Pow(x, A);
            for (int k = 1; k < ret.Length; k++)
                ret[k] = ret[k - 1] * (A - k + 1) / x;
            return ret;
        }

        /// <summary>
        /// maximum function derivative, inf (an int.MaxValue) if general f(x)
        /// </summary>
        public int NumDiffMax
        {
            get { return int.MaxValue; }
        }

        private IRangeScalar Range_;

        /// <summary>
        /// the range of the function, i.e. the values for which the function is accepted. It should return a RangeScalarDescretized or RangeScalarStep by default
        /// </summary>
        public IRangeScalar Range
        {
            get { return this.Range_; }
            // The range is always clipped to RangeMax; value is dereferenced directly.
            set { Range_ = value.Restrict(RangeMax); }
        }

        /// <summary>
        /// maximum range for which the function values remain finite
        /// </summary>
        public IRangeScalar RangeMax
        {
            get
            {
                // The upper bound is taken so that B*x^A stays finite; for A<=1 only the division
                // by |B| limits it.
                return new RangeScalar(0.0,
                    A > 1.0 ? Math.Exp(Math.Log(1.7797162035136925e+308 / Math.Abs(B)) / A) : 1.7797162035136925e+308 / Math.Abs(B));
            }
        }

        /// <summary>
        /// returns the inverse fucntion
        /// </summary>
        /// 
        public IDifferentiableScalarFunction Inverse
        {
            get
            {
                // A power with A=0 or B=0 has no inverse and null is returned.
                if (A_ == 0.0 || B_ == 0.0)
                    return null;
                else
                    return new DifferentiableScalarFunction_Power()
                    {
                        A = 1.0 / A_,
                        B = Math.Pow(B, -1.0 / A_)
                    };
            }
        }
        /// <summary>
        /// clone function
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            return new DifferentiableScalarFunction_Power(this);
        }

        public override string ToString()
        {
            return base.ToString() + ".A=" + A.ToString() + ".B=" + B.ToString();
        }

        #endregion functionality
    }
}
