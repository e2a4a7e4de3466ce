/*
 * Evaluates F(x) = A + sign(C - x) B sqrt(|C - x|), a square root mirrored about the point (C, A),
 * together with its derivatives of any order. Fct(x, j) and Fcts share one closed form: with y = C
 * - x, z = sign(y) B sqrt|y| and h = 0.5/y, the j-th derivative is -z h^j times the product of the
 * odd numbers 1·3·…·(2j-3). The parameters A, B, C are exposed as properties and through
 * IParameterizedObject as a three-element array with a matching array of active flags. The copy
 * constructor carries the parameters, Range and flags; serialization stores the parameters and
 * Range.
 */
using System;
using Basics;

namespace Numerics
{
    public class DifferentiableScalarFunction_SqrtFlip :
        ObjectParameterized, IParameterizedObject,
        IDifferentiableScalarFunction
    {
        public DifferentiableScalarFunction_SqrtFlip()
        {
        }
        /// <summary>
        /// The deep copy constructor.
        /// </summary>
        public DifferentiableScalarFunction_SqrtFlip(DifferentiableScalarFunction_SqrtFlip From)
            : base(From)
        {
            // Assigning through the Range setter wraps the clone in yet another new RangeScalar.
            Range = From.Range.Clone() as IRangeScalar;
            A_ = From.A_;
            B_ = From.B_;
            C_ = From.C_;
            // The flags array is cloned, so the copy and From can change their flags
            // independently.
            Active_ = (bool[])From.Active_.Clone();
        }

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are prefix_0 for the base data, then prefix_1 to prefix_4 for A, B, C and
            // Range; SetObjectData reads the same keys in the same meaning.
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            info.AddValue(prefix + 1.ToString(), A_);
            info.AddValue(prefix + 2.ToString(), B_);
            info.AddValue(prefix + 3.ToString(), C_);
            info.AddValue(prefix + 4.ToString(), Range_);
        }
        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // The active flags are not among the keys, so reading back leaves them at their
            // current values.
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            A_ = info.GetDouble(prefix + 1.ToString());
            B_ = info.GetDouble(prefix + 2.ToString());
            C_ = info.GetDouble(prefix + 3.ToString());
            Range_ = info.GetValue(prefix + 4.ToString(), typeof(IRangeScalar)) as IRangeScalar;
        }
        public double A
        {   get
            {
                return A_;
            }
            set
            {
                A_ = value;
            }
        }
        public double B
        {   get
            {
                return B_;
            }
            set
            {
                B_ = value;
            }
        }
        public double C
        {   get
            {
                return C_;
            }
            set
            {
                C_ = value;
            }
        }
        private double A_;
        private double B_;
        private double C_;
        /// <summary>
        /// One flag per parameter in the order A, B, C; all start false.
        /// </summary>
        private bool[] Active_ = new bool[DoubleLength_];
        /// <summary>
        /// Without an assignment the function is declared on the whole real line.
        /// </summary>
        private IRangeScalar Range_ = RangeScalar.NegInf2PosInf;

        /// <summary>
        /// Orders 1 to 3 are written out and the fallback continues the same pattern, e.g. j = 4
        /// gives -15 z h^4. Example: A = 0, B = 1, C = 4, x = 0 gives y = 4, z = 2, h = 0.125, so
        /// order 0 is 2, order 1 is -0.25 and order 2 is -0.03125, the derivatives of sqrt(4 - x)
        /// at 0.
        /// </summary>
        public double Fct(double x, int j)
        {
            double y = C - x;
            // z carries the sign of C - x so one formula serves both sides of C; at x == C, z is 0
            // and h becomes infinite, so every order from 1 up evaluates to NaN while order 0 is
            // A.
            double z = Math.Sign(y) * B * Math.Sqrt(Math.Abs(y));
            // y is reused to hold h = 0.5/(C - x), the factor each further order multiplies in
            // once more.
            y = 0.5 / y;
            switch (j)
            {
                case 0:
                    return A + z;
                case 1:
                    return -z * y;
                case 2:
                    return -z * y * y;
                case 3:
                    return -3 * z * y * y * y;
            }
            // For j ≥ 4 the coefficient is taken from (2j - 3).Factorial2(), which has to equal
            // the odd-number product that Fcts builds in u.
            return -z * (2 * j - 3).Factorial2() * Math.Pow(y, j);
        }

        public double Fct(double x)
        {
            // Same value as order 0 of Fct(x, j), without computing h.
            return A + Math.Sign(C - x) * B * Math.Sqrt(Math.Abs(C - x));
        }

        /// <summary>
        /// F_j(x) = d^j F(x)/ dx^j for j = 0,1,...,jMax
        /// </summary>
        public double[] Fcts(double x, int jMax)
        {
            // jMax = -1 or lower yields an empty array rather than an error.
            if (jMax < 0)
                return new double[0];

            var F = new double[jMax+1];
            double y = C - x;
            // Same z and h as in Fct(x, j), so both methods agree order by order.
            double z = Math.Sign(y) * B * Math.Sqrt(Math.Abs(y)); y = 0.5 / y;
            // w holds -h^j and u the product of odd numbers 1·3·…·(2j-3), so F[j] = -u h^j z; for
            // j = 1, 2, 3, 4 the factor u is 1, 1, 3, 15, matching the cases in Fct(x, j).
            double w = -y;
            double u = 1;
            F[0] = A + z;
            for (int j = 1; j <= jMax; j++)
            {
                F[j] = (u * w) * z;
                w *= y;
                // u is updated after use, so at step j it still lacks the factor 2j - 1 that order
                // j + 1 needs.
                u *= 2 * j - 1;
            }
            return F;
        }
        public int NumDiffMax
        {   get
            {
                // Fcts has no upper order limit, so any order can be requested.
                return int.MaxValue;
            }
        }

        public IRangeScalar Range
        {   get
            {
                return Range_;
            }
            set
            {
                // The value is not kept; a new RangeScalar built from it is stored.
                Range_ = new RangeScalar(value);
            }
        }

        double[] IParameterizedObject.DoubleData
        {
            get
            {
                // A new array on each call, in the order A, B, C that DoubleName and the other
                // parameter arrays use.
                return new double[]{
                    A_,
                    B_,
                    C_
                };
            }
            set
            {
                // The parameters are assigned only when the array is non-null and has exactly
                // three entries; otherwise the problem is passed to ExceptionRequest.
                if (value == null)
                    ExceptionRequest("DifferentiableScalarFunction_SqrtFlip.set_DoubleData: Value cannot be null.");
                else
                    if (value.Length != DoubleLength_)
                        ExceptionRequest("DifferentiableScalarFunction_SqrtFlip.set_DoubleData: Size mismatch, value.Length = "
                            + value.Length.ToString() + ", expected Lenth = " + 3.ToString() + ".");
                    else
                    {
                        A_ = value[0];
                        B_ = value[1];
                        C_ = value[2];
                    }
            }
        }
        bool[] IParameterizedObject.DoubleActive
        {
            get
            {
                // Returns the stored array itself, so changes made by the caller alter this
                // object's flags.
                return Active_;
            }
            set
            {
                if (value == null)
                    ExceptionRequest("DifferentiableScalarFunction_SqrtFlip.set_DoubleActive: Value cannot be null.");
                else
                    if (value.Length != DoubleLength_)
                        ExceptionRequest("DifferentiableScalarFunction_SqrtFlip.set_DoubleActive: Parameter array size mismatch, value.Length = "
                            + value.Length.ToString() + ", expected length = " + 3.ToString() + ".");
                    else
                        Active_ = value;
            }
        }
        string[] IParameterizedObject.DoubleName
        {
            get
            {
                return new string[]{
                    "A",
                    "B",
                    "C"
                };
            }
        }
        string[] IParameterizedObject.DoubleDataDescription
        {
            get
            {
                return new string[]{
                    "Parameter A\nF( x ) = A + sig(C - x) B sqrt(|C - x|)",
                    "Parameter B\nF( x ) = A + sig(C - x) B sqrt(|C - x|)",
                    "Parameter C\nF( x ) = A + sig(C - x) B sqrt(|C - x|)"
                };
            }
        }
        IUnitId[] IParameterizedObject.DoubleUnitId
        {
            get
            {
                return new IUnitId[]{
                    UnitId.NoneSiOnly,
                    UnitId.NoneSiOnly,
                    UnitId.NoneSiOnly
                };
            }
        }
        IRangeScalar[] IParameterizedObject.DoubleRange
        {   get
            {
                return new IRangeScalar[]{
                    RangeScalar.NegInf2PosInf,
                    RangeScalar.NegInf2PosInf,
                    RangeScalar.NegInf2PosInf
                };
            }
        }
        int IParameterizedObject.DoubleLength
        {
            get
            {
                return DoubleLength_;
            }
        }
        void IParameterizedObject.DataDefault()
        {
            // All zero makes F the constant 0 on every order.
            A_ = 0;
            B_ = 0;
            C_ = 0;
        }

        public virtual object Clone()
        {
            // Copies through the deep copy constructor.
            return new DifferentiableScalarFunction_SqrtFlip(this);
        }
        private const int DoubleLength_ = 3;
    }
}
