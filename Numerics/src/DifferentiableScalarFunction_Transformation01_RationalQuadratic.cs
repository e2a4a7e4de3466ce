using System;
using System.Linq;

using Basics;

namespace Numerics
{
    ///<summary>A scalar function over the domain [0,1], useful for modation functions, with parameters A, B, so that F(0) = 0 and F(1) = 1, constructed from two polynomial functions F( x ) = x (A + B x) / (A + B - 1 + x), A &lt;> 1, A + B > 0 ensures a bijunctive transformation.</summary>
    [global::System.ComponentModel.DisplayName("rational quadratic")]
    public class DifferentiableScalarFunction_Transformation01_RationalQuadratic : ObjectParameterized, IParameterizedObject, IDifferentiableScalarFunction, ICloneable, IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction
    {

        ///<summary>Coefficient Count</summary>
        const int DoubleLength_ = 2;
        /// <summary>
        /// Parameters of F(x) = x (A + B x) / (A + B - 1 + x); F(0) = 0 and F(1) = (A + B) / (A +
        /// B) = 1 for any A, B with A + B nonzero. With A = B = 1 the denominator cancels and F(x)
        /// = x.
        /// </summary>
        double A_;
        double B_;
        bool[] Active_ = new bool[DoubleLength_];
        /// <summary>
        /// Each instance starts with its own copy of the unit range, so changing one instance's
        /// range leaves the shared Zero2One value untouched.
        /// </summary>
        IRangeScalar Range_ = RangeScalar.Zero2One.CloneSmart();


        ///<summary>Construstor used internally for deserialization.</summary>
        public DifferentiableScalarFunction_Transformation01_RationalQuadratic() { DataDefault(); }

        ///<summary>A scalar function over the domain [0,1], useful for modation functions, with parameters A, B, so that F(0) = 0 and F(1) = 1, constructed from two polynomial functions F( x ) = x (A + B x) / (A + B - 1 + x), A &lt;> 1, A + B > 0 ensures a bijunctive transformation.</summary>
        public DifferentiableScalarFunction_Transformation01_RationalQuadratic(DifferentiableScalarFunction_Transformation01_RationalQuadratic From)
            : base(From)
        {
            // The Range setter wraps the clone in a new RangeScalar, so this instance never shares
            // a range object with From.
            Range = From.Range.CloneSmart();
            A_ = From.A_;
            B_ = From.B_;
            Active_ = (bool[])From.Active_.Clone();
        }

        ///<summary>Constructor, takes least square parameters from parameters x, F_x</summary>
        public DifferentiableScalarFunction_Transformation01_RationalQuadratic(double[] x, double[] F_x)
            : this()
        {
            // The fit result goes through the A and B setters, so a degenerate fit leaves finite
            // values instead of NaN.
            AssignLeastSquareCoeff(x, F_x);
        }

        ///<summary>Serialization.</summary>
        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // Key layout is prefix + "_0" for the base data, then "_1" A, "_2" B, "_3" Range.
            // SetObjectData reads the same keys, so both methods must change together.
            base.GetObjectData(prefix + 0.ToString(), info, context);
            info.AddValue(prefix + 1.ToString(), A_);
            info.AddValue(prefix + 2.ToString(), B_);
            info.AddValue(prefix + 3.ToString(), Range_);
        }

        ///<summary>Serialization set.</summary>
        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            // Assigns the fields directly, so the NaN and Infinity filtering in the A and B
            // setters does not apply to deserialized values.
            A_ = info.GetDouble(prefix + 1.ToString());
            B_ = info.GetDouble(prefix + 2.ToString());
            Range_ = info.GetValue(prefix + 3.ToString(), typeof(IRangeScalar)) as IRangeScalar;
        }


        ///<summary>Computes the least square error spline coefficients from an array of input and output pairs at at least 3 points. If F_x=x, the result is valid.</summary>
        /// <param name="x">Input array x[ i ], i = 0, ..., x.Length-1</param>
        /// <param name="F">Input array F[ i ], i = 0, ..., F.Length-1</param>
        public double AssignLeastSquareCoeff(double[] x, double[] F)
        {
            int N;
            double XF, X2, X2F, f2xx, f2xf, X2X, tI;

            // A length mismatch reports through ExceptionRequest and returns NaN. The A setter
            // turns that NaN into 0.
            if (x.Length != F.Length)
            {
                ExceptionRequest("DifferentiableScalarFunction_Transformation01_RationalQuadratic.AssignLeastSquareCoeff: Array size mismatch, x.Length = " + x.Length.ToString() + ", F_x.Length= " + F.Length.ToString() + ".");
                A = double.NaN; return double.NaN;
            }

            N = x.Length;

            XF = 0; X2 = 0;
            X2F = 0; f2xx = 0;
            f2xf = 0;
            X2X = 0;

            for (int i = 0; i < N; i++)
            {
                double xi = x[i];
                double yi = F[i];


                // Accumulates the entries of a symmetric 2x2 normal system and its right-hand
                // side. The terms are the residuals of the sample against x and against x², and
                // the weight F (1 - x).
                XF += (yi - xi) * (yi - xi);
                X2 += (yi - xi) * (yi - (xi * xi));
                // Equals X2, so the off-diagonal entries of the system match.
                X2F = X2;
                f2xx += (yi - (xi * xi)) * (yi - (xi * xi));
                f2xf += yi * (1 - xi) * (yi - xi);

                X2X += yi * (1 - xi) * (yi - (xi * xi));

            }

            // Determinant of the 2x2 system. It is zero when the sums vanish, for example with no
            // points at all. A and B then become NaN or Infinity, and the setters store 0.
            tI = (XF * f2xx) - (X2 * X2F);


            // Cramer's rule for the 2x2 system. Both results go through the setters, so only
            // finite values are stored.
            A = -((X2 * X2X) - (f2xx * f2xf)) / tI;
            B = ((XF * X2X) - (X2 * f2xf)) / tI;

            return 0;

        }




        ///<summary>The number of sampling points required to apply AssignLeastSquareCoeff(double[] x=double[]{0.0, 0.0}, double[] F_x=double[]{0.0, 0.0}).</summary>
        public int NumberOfLeastSquarePointsMin { get { return 2; } }

        /// <summary>Parameter A</summary>
        public double A
        {
            get { return A_; }
            set
            {
                // Non-finite input is stored as 0 rather than rejected. This keeps A + B - 1 in
                // Fct finite.
                if (double.IsNaN(value) || double.IsInfinity(value))
                    value = 0.0;
                A_ = value;
            }
        }

        /// <summary>Parameter B</summary>
        public double B
        {
            get { return B_; }
            set
            {
                if (double.IsNaN(value) || double.IsInfinity(value))
                    value = 0.0;
                B_ = value;
            }
        }

        /// <summary>
        /// returns the F( x ) = x (A + B x) / (A + B - 1 + x), A+B &gt; 0, nJ'th derivative of the function at x
        /// </summary>
        public double Fct(double x, int j)
        {
            double A_B_1, tI;

            // Shared offset of the denominator. tI = 1 / (x + A + B - 1) is Infinity where the
            // denominator vanishes, and every derivative then becomes non-finite.
            A_B_1 = A + B - 1;
            tI = 1 / (x + A_B_1);


            switch (j)
            {
                case 0:
                    return (A + B * x) * x * tI;

                case 1:
                    // First derivative by the quotient rule: (A (A+B-1) + 2 B (A+B-1) x + B x²) /
                    // (x + A + B - 1)².
                    return (A * A_B_1 + 2 * B * A_B_1 * x + B * x * x) * tI * tI;

                case 2:
                    // From the second derivative on, every term is c · tI^(j+1) with c = A_B_1 (B
                    // A_B_1 - A). Each further differentiation multiplies by -(j+1) tI.
                    return 2 * A_B_1 * (B * A_B_1 - A) * tI * tI * tI;

                case 3:
                    return -6 * A_B_1 * (B * A_B_1 - A) * tI * tI * tI * tI;

                default:
                    // Closed form for j ≥ 4: -j! · c · (-tI)^(j+1). For j = 2 this gives -2 c
                    // (-tI)³ = 2 c tI³, matching case 2. Negative j also lands here.
                    return -ClassExtensions.Factorial(j) * A_B_1 * (B * A_B_1 - A) * System.Math.Pow(-tI, j + 1);
            }
        }

        /// <summary>
        /// returns the F( x ) = x (A + B x) / (A + B - 1 + x) at x
        /// </summary>
        public double Fct(double x)
        {
            // Same value as Fct(x, 0), computed without caching the reciprocal.
            return ((A + (B * x)) * x) / (A + B - 1 + x);
        }

        /// <summary>
        /// returns an array of all i-th derivatives, i = 0, ..., jMax, at x
        /// </summary>
        public double[] Fcts(double x, int jMax)
        {
            double[] tRetVal;
            double A_B_1, tI;

            // A negative order yields an empty array instead of throwing.
            if (jMax < 0)
                return new double[0];

            tRetVal = new double[jMax + 1];

            A_B_1 = A + B - 1;
            tI = 1 / (x + A_B_1);

            tRetVal[0] = (A + B * x) * x * tI;

            if (jMax == 0)
                return tRetVal;


            tRetVal[1] = (A * A_B_1 + 2 * B * A_B_1 * x + B * x * x) * tI * tI;

            if (jMax == 1)
                return tRetVal;


            tRetVal[2] = 2 * A_B_1 * (B * A_B_1 - A) * tI * tI * tI;

            // Recurrence d/dx (c tI^i) = -i c tI^(i+1). With ret[2] = 2 c tI³, this gives ret[3] =
            // -6 c tI⁴, matching Fct(x, 3).
            for (int i = 3; i <= jMax; i++)
                tRetVal[i] = -i * tRetVal[i - 1] * tI;

            return tRetVal;
        }

        /// <summary>An estimation of th maximum number of differentiations that are meaningful. The maximum value is int.MaxValue .</summary>
        public int NumDiffMax { get { return int.MaxValue; } }

        /// <summary>The functions value range.</summary>
        public IRangeScalar Range
        {
            get { return Range_; }
            // Wraps the value in a new RangeScalar, so the caller's object is never stored.
            set { Range_ = new RangeScalar(value); }
        }


        /// <summary>Returns the functions inverse scalar function, if it exists.</summary>
        public IDifferentiableScalarFunction Inverse { get { return new DifferentiableScalarFunction_InverseBisection(this, new RangeScalar(0.0, 1.0)); } }

        #region IParameterizedObject Members

        double[] IParameterizedObject.DoubleData
        {
            get
            {
                // A fresh array on each get, so writing into it does not change A or B. Use the
                // setter instead.
                return new double[] {A_, B_};
            }
            set
            {
                if (value == null)
                {
                    ExceptionRequest("DifferentiableScalarFunction_Transformation01_RationalQuadratic.set_DoubleData: Value cannot be null.");
                    return;
                }
                if (value.Length != DoubleLength_)
                {
                    ExceptionRequest("DifferentiableScalarFunction_Transformation01_RationalQuadratic.set_DoubleData: Size mismatch, value.Length = " + value.Length.ToString() + ", expected Lenth = " + DoubleLength_.ToString() + ".");
                    return;
                }
                // Bypasses the A and B setters, so non-finite values are stored here unfiltered.
                A_ = value[0];
                B_ = value[1];
            }
        }

        bool[] IParameterizedObject.DoubleActive
        {
            get
            {
                // Returns the live array. Changes to its elements change the active flags
                // directly.
                return Active_;
            }
            set
            {
                if (value == null)
                {
                    ExceptionRequest("DifferentiableScalarFunction_Transformation01_RationalQuadratic.set_DoubleActive: Value cannot be null."); return;
                }
                if (value.Length != DoubleLength_)
                {
                    ExceptionRequest("DifferentiableScalarFunction_Transformation01_RationalQuadratic.set_DoubleActive: Parameter array size mismatch, value.Length = " + value.Length.ToString() + ", expected length = " + DoubleLength_.ToString() + "."); return;
                }
                // Keeps the caller's array by reference.
                Active_ = value;
            }

        }

        string[] IParameterizedObject.DoubleName
        {
            get { return new string[] { "A", "B" }; }
        }

        string[] IParameterizedObject.DoubleDataDescription
        {
            get { return new string[] { "Parameter A\nF( x ) = x (A + B x) / (A + B - 1 + x)", 
"Parameter B\nF( x ) = x (A + B x) / (A + B - 1 + x)"
}; }
        }

        IUnitId[] IParameterizedObject.DoubleUnitId
        {
            get { return new IUnitId[DoubleLength_].AssignConst(UnitId.NoneSiOnly); }
        }

        IRangeScalar[] IParameterizedObject.DoubleRange
        {
            // Order follows DoubleName: A is restricted to [0, +inf), B is unrestricted.
            get { return new IRangeScalar[] { RangeScalar.Zero2PosInf, RangeScalar.NegInf2PosInf }; }
        }

        int IParameterizedObject.DoubleLength { get { return DoubleLength_; } }

        void IParameterizedObject.DataDefault()
        {
            // A = B = 1 makes F the identity on [0, 1] (see the A_ field).
            A = 1.0;
            B = 1.0;
        }

        #endregion

        #region ICloneable Members

        ///<summary>Clones the object.</summary>
        public virtual object Clone()
        {
            return new DifferentiableScalarFunction_Transformation01_RationalQuadratic(this);
        }

        #endregion

        ///<summary>Returns the objects data as a text string.</summary>
        public override string ToString()
        {
            return base.ToString() + ".A=" + A.ToString() +  ".B=" + B.ToString();
        }

    }
}
