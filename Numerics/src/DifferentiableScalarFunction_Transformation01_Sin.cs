using System;
using System.Linq;

using Basics;

namespace Numerics
{
    /// <summary>
    /// A scalar function over the domain [0,1], useful for modation functions, with a parameter A, so that F(0) = 0 and F(1) = 1, realized as Sin().
    /// F(x) = x + (A / Pi) Sin(Pi x)
    /// </summary>
    public class DifferentiableScalarFunction_Transformation01_Sin : ObjectParameterized, IDifferentiableScalarFunction, ICloneable, IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction
    {

        ///<summary>Decelebrations</summary>
        double A_;
        /// <summary>
        /// Cached A / Pi. Only the A setter keeps it in step with A_, so assign A through the
        /// property. The default constructor leaves both at 0, which is consistent.
        /// </summary>
        double A_Pi;
        IRangeScalar Range_ = RangeScalar.Zero2One.CloneSmart();


        ///<summary>Default constructor, A = 0.</summary>
        public DifferentiableScalarFunction_Transformation01_Sin()
        {
            // A = 0 gives F(x) = x, and A_Pi already holds 0.
            A_ = 0.0;
        }

        /// <summary>
        ///  A scalar function over the domain [0,1], useful for modation functions, with a parameter A, so that F(0) = 0 and F(1) = 1, realized as Sin().
        /// F(x) = x + (A / Pi) Sin(Pi x)
        /// </summary>
        public DifferentiableScalarFunction_Transformation01_Sin(DifferentiableScalarFunction_Transformation01_Sin From)
            : base(From)
        {
            Range = From.Range.CloneSmart();
            // Goes through the setter, so A_Pi is recomputed for the copy.
            A = From.A_;
        }

        ///<summary>Construtor. Least quare coeffs will be assigned from the arrays x[ i ], F_x[ i ], i = 0, ..., x.Length-1.</summary>
        public DifferentiableScalarFunction_Transformation01_Sin(double[] x, double[] F_x)
            : this()
        {
            AssignLeastSquareCoeff(x, F_x);
        }

        ///<summary>Serialization.</summary>
        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            // Key layout is prefix + "_0" base, "_1" A, "_2" Range. SetObjectData reads the same
            // keys.
            info.AddValue(prefix + 1.ToString(), A_);
            info.AddValue(prefix + 2.ToString(), Range_);
        }

        ///<summary>Serrialization set.</summary>
        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            // Uses the setter rather than the field, so the cached A_Pi is restored as well.
            A = info.GetDouble(prefix + 1.ToString());
            Range_ = info.GetValue(prefix + 2.ToString(), typeof(IRangeScalar)) as IRangeScalar;
        }

        ///<summary>Calculates least square collocation parameters for a least square best fit. x.Length must be at least NumberOfLeeastSqaurePointsMin == 1.</summary>
        public double AssignLeastSquareCoeff(double[] x, double[] F)
        {
            int N;
            double XF, X2, X2F_X, xi;

            if (x.Length != F.Length)
            {
                ExceptionRequest("DifferentiableScalarFunction_Transformation01_Sin.AssignLeastSquareCoeff: Array size mismatch, x.Length = " + x.Length.ToString() + ", F_x.Length= " + F.Length.ToString() + "."); A = double.NaN; return double.NaN;
            }

            N = x.Length;

            // With no points the fit falls back to A = 0, the identity.
            if (N > 0)
            {
                XF = 0; X2 = 0;
                for (int i = 0; i < N; i++)
                {
                    xi = x[i];
                    // Basis function of the one-parameter model F(x) - x = (A / Pi) sin(Pi x). It
                    // is zero at x = 0 and x = 1, so such samples add nothing to either sum.
                    X2F_X = System.Math.Sin(xi * Math.PI);
                    XF += (F[i] - xi) * X2F_X;
                    X2 += X2F_X * X2F_X;
                }

                // Closed-form one-parameter least squares: A / Pi = Σ (F - x) s / Σ s². If every x
                // is 0 or 1, X2 is 0 and A becomes NaN or Infinity.
                A = Math.PI * XF / X2;
            }
            else
            {
                A = 0.0;
            }

            return 0;
        }

        ///<summary>The number of sampling points required to apply AssignLeastSquareCoeff(double[] x=double[]{0.0, 0.0}, double[] F_x=double[]{0.0, 0.0}).</summary>
        public int NumberOfLeastSquarePointsMin { get { return 1; } }

        /// <summary>Parameter A</summary>
        public double A
        {
            get { return A_; }
            set
            {
                A_ = value;
                // Keeps the cached A / Pi consistent with A on every assignment.
                A_Pi = A_ / Math.PI;
            }
        }

        /// <summary>
        /// returns the F( x ) = x + (A / Pi) * Sin(x * Pi), nJ'th derivative of the function at x
        /// </summary>
        public double Fct(double x, int j)
        {

            // Negative orders yield NaN rather than an exception.
            if (j < 0) return double.NaN;

            switch (j)
            {
                case 0:
                    return x + A_Pi * Math.Sin(x * Math.PI);

                case 1:
                    // F'(x) = 1 + A cos(Pi x). It stays positive on [0, 1] for |A| < 1, so F is
                    // monotone there.
                    return 1 + (A_Pi * Math.PI) * Math.Cos(x * Math.PI);

                case 2:
                    return -(A_Pi * Math.PI * Math.PI) * Math.Sin(x * Math.PI);

                case 3:
                    return -(A_Pi * Math.PI * Math.PI * Math.PI) * Math.Cos(x * Math.PI);

                default:
                    // Derivatives of sin cycle with period 4. The sign is + when j/2 is even, for
                    // example j = 4 → +sin and j = 5 → +cos. The x term has vanished for j ≥ 2.
                    double p = ((j / 2) % 2 == 0) ? 1 : -1;
                    if (j % 2 == 0)
                        return p * A_Pi * System.Math.Pow(Math.PI, j) * Math.Sin(x * Math.PI);
                    else
                        return p * A_Pi * System.Math.Pow(Math.PI, j) * Math.Cos(x * Math.PI);
            }
        }

        /// <summary>
        /// returns the F( x ) = x + (A / Pi) * Sin(x * Pi) at x
        /// </summary>
        public double Fct(double x)
        {
            return x + (A_Pi * System.Math.Sin(x * Math.PI));
        }

        /// <summary>
        /// returns an array of all i-th derivatives, i = 0, ..., jMax, at x
        /// </summary>
        public double[] Fcts(double x, int jMax)
        {
            double[] tRetVal;
            double tSin, tCos;

            if (jMax < 0)
                return new double[0];

            tRetVal = new double[jMax + 1];

            // The scaled sin and cos are evaluated once and reused for every order.
            tSin = A_Pi * System.Math.Sin(x * Math.PI);
            tCos = A_Pi * System.Math.Cos(x * Math.PI);

            tRetVal[0] = x + tSin;

            if (jMax < 1)
                return tRetVal;


            tRetVal[1] = 1 + (tCos * Math.PI);

            if (jMax < 2)
                return tRetVal;


            tRetVal[2] = -(tSin * Math.PI * Math.PI);

            if (jMax < 3)
                return tRetVal;


            tRetVal[3] = -(tCos * Math.PI * Math.PI * Math.PI);

            if (jMax < 4)
                return tRetVal;


            double tPiSq = Math.PI * Math.PI;

            // For i ≥ 4 only the sine term remains, and its derivatives obey f^(i) = -Pi² f^(i-2).
            for (int i = 4; i < tRetVal.Length; i++)
                tRetVal[i] = -(tRetVal[i - 2] * tPiSq);

            return tRetVal;
        }

        /// <summary>An estimation of th maximum number of differentiations that are meaningful. The maximum value is int.MaxValue .</summary>
        public int NumDiffMax { get { return int.MaxValue; } }

        /// <summary>The functions value range.</summary>
        public IRangeScalar Range
        {
            get { return Range_; }
            set
            {
                // Null resets the range to a fresh unit range.
                if (value == null)
                    value = RangeScalar.Zero2One.CloneSmart();

                Range_ = value;
            }
        }

        /// <summary>Returns the functions inverse scalar function, if it exists.</summary>
        public IDifferentiableScalarFunction Inverse
        {
            get
            {
                // A = 0 is exactly the identity, so no numeric inversion is needed.
                if (A_ == 0)
                    return new DifferentiableScalarFunction.Identity();

                // For |A| ≤ 0.8, F'(x) = 1 + A cos(Pi x) stays within [0.2, 1.8], so the slope is
                // bounded away from zero. Larger |A| falls back to bisection on [0, 1].
                if (System.Math.Abs(A_) <= 0.8)
                    return new DifferentiableScalarFunction_Inverse(this);

                return new DifferentiableScalarFunction_InverseBisection(this, new RangeScalar(0.0, 1.0));
            }
        }

        ///<summary>Clones this object.</summary>
        public virtual object Clone()
        {
            return new DifferentiableScalarFunction_Transformation01_Sin(this);
        }

        ///<summary>String</summary>
        public override string ToString()
        {
            return base.ToString() + ".A=" + A.ToString();
        }

    }
}
