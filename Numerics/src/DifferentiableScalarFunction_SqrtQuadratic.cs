/*
 * Evaluates F(x) = A + B x + C sqrt(|x^2 + D x + E|), its derivatives up to order six, and a
 * closed-form inverse. Fcts does all derivative work: it builds the derivatives Y[k] of the root
 * term one order at a time, each one divided by Y[0], and Fct(x, j) picks entry j out of that
 * array. Inverse isolates the root, squares, and depending on which coefficients vanish returns a
 * new instance of this class, a Polynomial or a
 * DifferentiableScalarFunction_RationalFirstOrderQuadratic. The five parameters are also exposed
 * through IParameterizedObject as an array in the order A to E, with matching names, descriptions,
 * units, ranges and active flags.
 */
using System;
using Basics;

namespace Numerics
{
    /// <summary>
    /// Maps  x |->  A + B x + C sqrt(| (x + D) x + E |)
    /// </summary>
    public class DifferentiableScalarFunction_SqrtQuadratic :
        ObjectParameterized, IParameterizedObject,
        IDifferentiableScalarFunction,
        IInvertibleScalarFunction
    {
        /// <summary>
        /// F( x ) = A + B x + C sqrt(|x^2 + D x + E|)
        /// </summary>
        public double A { get; set; }
        /// <summary>
        /// F( x ) = A + B x + C sqrt(|x^2 + D x + E|)
        /// </summary>
        public double B { get; set; }
        /// <summary>
        /// F( x ) = A + B x + C sqrt(|x^2 + D x + E|)
        /// </summary>
        public double C { get; set; }
        /// <summary>
        /// F( x ) = A + B x + C sqrt(|x^2 + D x + E|)
        /// </summary>
        public double D { get; set; }
        /// <summary>
        /// F( x ) = A + B x + C sqrt(|x^2 + D x + E|)
        /// </summary>
        public double E { get; set; }

        public DifferentiableScalarFunction_SqrtQuadratic()
        {
        }
        /// <summary>
        /// The deep copy constructor.
        /// </summary>
        public DifferentiableScalarFunction_SqrtQuadratic(DifferentiableScalarFunction_SqrtQuadratic From)
            : base(From)
        {
            // The Range setter wraps the clone in another new RangeScalar.
            Range = From.Range.Clone() as IRangeScalar;
            A = From.A;
            B = From.B;
            C = From.C;
            D = From.D;
            E = From.E;
            // The flags array is cloned so copy and original keep separate flags.
            Active_ = (bool[])From.Active_.Clone();
        }

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are prefix_0 for the base data, prefix_1 to prefix_5 for A to E and prefix_6
            // for Range; SetObjectData uses the same layout.
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            info.AddValue(prefix + 1.ToString(), A);
            info.AddValue(prefix + 2.ToString(), B);
            info.AddValue(prefix + 3.ToString(), C);
            info.AddValue(prefix + 4.ToString(), D);
            info.AddValue(prefix + 5.ToString(), E);
            info.AddValue(prefix + 6.ToString(), Range_);
        }
        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            A = info.GetDouble(prefix + 1.ToString());
            B = info.GetDouble(prefix + 2.ToString());
            C = info.GetDouble(prefix + 3.ToString());
            D = info.GetDouble(prefix + 4.ToString());
            E = info.GetDouble(prefix + 5.ToString());
            Range_ = info.GetValue(prefix + 6.ToString(), typeof(IRangeScalar)) as IRangeScalar;
        }

        /// <summary>
        /// One flag per parameter in the order A to E, all false at start.
        /// </summary>
        private bool[] Active_ = new bool[DoubleLength_];
        private IRangeScalar Range_ = RangeScalar.NegInf2PosInf;

        private double AssignLeastSquareCoeff(double[] x, double[] F)
        {
            if (x.Length != F.Length)
            {
                ((IParameterizedObject)this).DataDefault();
                ExceptionRequest("DifferentiableScalarFunction_RationalLinear.AssignLeastSquareCoeff: Array size mismatch, x.Length = "
                    + x.Length.ToString() + ", F_x.Length= " + F.Length.ToString() + ".");
                return double.NaN;
            }

            int n = 2;
            var xx = new double[n];
            var xF = new double[n];
            double a = 0;
            double b = 0;
            for (int j = 0; j < x.Length; j++)
            {
                double xj = x[j];
                double Fj = F[j];
                a += Fj * Fj;
                b += Fj * Fj * xj;
                double xki = 1;
                for (int k = 0; k < xx.Length; k++)
                {
                    xx[k] += xki;
                    xF[k] += Fj * xki;
                    xki *= xj;
                }
            }
            return 0;
        }

        public double Fct(double x, int j)
        {
            // Computes every order up to j through Fcts and keeps only entry j, so a single high
            // derivative costs as much as all lower ones.
            return Fcts(x, j)[j];
        }

        public double Fct(double x)
        {
            // Same value as F[0] in Fcts; the absolute value lets the root term continue across
            // zeros of the quadratic.
            return A + B * x + C * Math.Sqrt(Math.Abs((x + D) * x + E));
        }

        /// <summary>
        /// F_j(x) = d^j F(x)/ dx^j for j = 0,1,...,jMax
        /// </summary>
        public double[] Fcts(double x, int jMax)
        {
            if (jMax < 0)
                return new double[0];

            // Orders above jMaxMax are dropped, so the result has at most seven entries however
            // large jMax is.
            jMax = Math.Min(jMax, jMaxMax);
            var F = new double[jMax+1];
            double[] Y = new double[jMax+1];
            // Y[k] is the k-th derivative of sqrt(|q|) with q = x^2 + D x + E; each order follows
            // from differentiating Y0 * Y1 = s (x + D/2), where s is the sign of q.
            double y = (x + D) * x + E;
            // s is taken as +1 when q is exactly zero. Since Y0^2 = s q, differentiating both
            // sides n times gives s q^(n), which is zero for n ≥ 3 because q is quadratic; each
            // line from Y[3] on solves that identity for its newest Y.
            double s = y < 0 ? -1 : 1;
            Y[0] = Math.Sqrt(Math.Abs(y));
            F[0] = A + B * x + C * Y[0];
            if (jMax == 0)
                return F;
            // Y1 = s q'/(2 sqrt|q|); where q is zero Y[0] is zero and all higher orders divide by it.
            Y[1] = s * (x + 0.5 * D) / Y[0];
            F[1] = B + C * Y[1];
            if(jMax == 1)
                return F;
            // From Y0 Y1 = s (x + D/2) differentiated once: Y1^2 + Y0 Y2 = s.
            Y[2] = (s - Y[1] * Y[1]) / Y[0];
            // From order 2 on the linear term B x has no share, so F[j] is just C Y[j].
            F[2] = C * Y[2];
            if (jMax == 2)
                return F;
            // Differentiating Y1^2 + Y0 Y2 = s once more gives 3 Y1 Y2 + Y0 Y3 = 0.
            Y[3] = -3 * Y[1] * Y[2] / Y[0];
            F[3] = C * Y[3];
            if (jMax == 3)
                return F;
            // Next derivative: 3 Y2^2 + 4 Y1 Y3 + Y0 Y4 = 0. Example with D = 0, E = 1 at x = 0:
            // Y0 = 1, Y1 = 0, Y2 = 1, Y3 = 0, Y4 = -3, the fourth derivative of sqrt(1 + x^2) at
            // 0.
            Y[4] = -(3 * Y[2] * Y[2] + 4 * Y[1] * Y[3]) / Y[0];
            F[4] = C * Y[4];
            if (jMax == 4)
                return F;
            // Differentiating the order-4 identity gives 10 Y2 Y3 + 5 Y1 Y4 + Y0 Y5 = 0.
            Y[5] = -(10 * Y[2] * Y[3] + 5 * Y[1] * Y[4]) / Y[0];
            F[5] = C * Y[5];
            if (jMax == 5)
                return F;
            // The Leibniz sum of binomial(6, i) Y_i Y_(6-i) set to zero is 2 Y0 Y6 + 12 Y1 Y5 + 30
            // Y2 Y4 + 20 Y3^2 = 0; this line is that sum halved.
            Y[6] = -(10 * Y[3] * Y[3] + 15 * Y[2] * Y[4] + 6 * Y[1] * Y[5]) / Y[0];
            F[6] = C * Y[6];
            if (jMax == 6)
                return F;
            return F;
        }
        public int NumDiffMax
        {   get
            {
                // Matches the highest order Fcts has a formula for.
                return jMaxMax;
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

        public IDifferentiableScalarFunction Inverse
        {   get
            {
                // Each branch solves y = F(x) for x by isolating C sqrt(|q|) and squaring with q
                // taken as non-negative; where two solutions exist the returned object follows one
                // of them.
                double a2 = A * A;
                double b2 = B * B;
                double c2 = C * C;
                // With B = 0, completing the square gives x = -D/2 ± sqrt((y - A)^2 + C^2 (D^2 -
                // 4E)/4) / C, and the returned object uses the factor -1/C. Example A = 0, C = 1,
                // D = 0, E = 1: F(sqrt 3) = 2 and the inverse at 2 is -sqrt(|4 - 1|) = -sqrt 3.
                if (B == 0)
                    return new DifferentiableScalarFunction_SqrtQuadratic()
                    {
                        A = -0.5 * D,
                        B = 0,
                        C = -1/C,
                        D = -2 * A,
                        E = a2 + 0.25 * (D * D - 4 * E) * c2
                    };

                // With C = 0 (and B nonzero) F is linear and x = (y - A)/B, passed as the
                // coefficients -A/B and 1/B.
                if (C == 0)
                    return new Polynomial(new double[] { -A / B, 1 / B } );

                // With B^2 = C^2 squaring cancels the x^2 terms and gives x = ((y - A)^2 - C^2 E)
                // / (2B (y - A) + C^2 D); P_Coeff is that numerator divided by 2B in ascending
                // powers of y, and quad.C is the shift 0.5 C^2 D/B - A of the denominator.
                if (b2 == c2)
                {
                    var quad = new DifferentiableScalarFunction_RationalFirstOrderQuadratic();
                    quad.C = 0.5 * c2 * D / B - A;
                    quad.P_Coeff = new double[]
                    {
                        0.5 * (a2 - c2 * E) / B,
                        -A / B,
                        0.5 / B
                    };
                    return quad;
                }
                // Otherwise the squared equation is a true quadratic in x with k = 1/(C^2 - B^2):
                // x = -k B y - k E1/2 ± the root of its discriminant. The discriminant's leading
                // coefficient in y is k^2 B^2 + k = C^2 k^2, never negative, so the new C is |C
                // k|, and k3 divides the remaining coefficients by it.
                double k = 1 / (c2 - b2);
                double k2 = k * k;
                double k3 = 1 / (k2 * b2 + k);
                double E1 = c2 * D - 2 * A * B;
                var SqrtQuad = new DifferentiableScalarFunction_SqrtQuadratic()
                {
                    A = -.5 * k * E1,
                    B = -B * k,
                    C = Math.Sqrt(k2 * b2 + k),
                    D = (B * k2 * E1 - 2 * A * k) * k3,
                    E = (0.25 * k2 * E1 * E1 + (a2 - c2 * E) * k) * k3
                };
                return SqrtQuad;
            }
        }

        double[] IParameterizedObject.DoubleData
        {
            get
            {
                // A new array each call, in the order A to E used by every parameter array here.
                return new double[]{
                    A,
                    B,
                    C,
                    D,
                    E
                };
            }
            set
            {
                // Parameters are assigned only for a non-null array of exactly five entries;
                // otherwise the problem goes to ExceptionRequest.
                if (value == null)
                    ExceptionRequest("DifferentiableScalarFunction_SqrtQuadratic.set_DoubleData: Value cannot be null.");
                else
                    if (value.Length != DoubleLength_)
                        ExceptionRequest("DifferentiableScalarFunction_SqrtQuadratic.set_DoubleData: Size mismatch, value.Length = "
                            + value.Length.ToString() + ", expected Lenth = " + 5.ToString() + ".");
                    else
                    {
                        A = value[0];
                        B = value[1];
                        C = value[2];
                        D = value[3];
                        E = value[4];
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
                    ExceptionRequest("DifferentiableScalarFunction_SqrtQuadratic.set_DoubleActive: Value cannot be null.");
                else
                    if (value.Length != DoubleLength_)
                        ExceptionRequest("DifferentiableScalarFunction_SqrtQuadratic.set_DoubleActive: Parameter array size mismatch, value.Length = "
                            + value.Length.ToString() + ", expected length = " + 5.ToString() + ".");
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
                    "C",
                    "D",
                    "E"
                };
            }
        }
        string[] IParameterizedObject.DoubleDataDescription
        {
            get
            {
                return new string[]{
                    "Parameter A\nF( x ) = A + B x + C sqrt(|x^2 + D x + E|)",
                    "Parameter B\nF( x ) = A + B x + C sqrt(|x^2 + D x + E|)",
                    "Parameter C\nF( x ) = A + B x + C sqrt(|x^2 + D x + E|)",
                    "Parameter D\nF( x ) = A + B x + C sqrt(|x^2 + D x + E|)",
                    "Parameter E\nF( x ) = A + B x + C sqrt(|x^2 + D x + E|)"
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
            // All zero makes q = x^2, so the root term becomes |x| times C = 0.
            A = 0;
            B = 0;
            C = 0;
            D = 0;
            E = 0;
        }

        public virtual object Clone()
        {
            // Copies through the deep copy constructor.
            return new DifferentiableScalarFunction_SqrtQuadratic(this);
        }
        private const int DoubleLength_ = 5;
        /// <summary>
        /// Highest derivative order with a formula in Fcts; also what NumDiffMax reports.
        /// </summary>
        private const int jMaxMax = 6;
    }
}
