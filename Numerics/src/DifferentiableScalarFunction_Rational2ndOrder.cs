/*
 * Models F(x) = P(x) / (1 + C1 x + C2 x²). P is a Polynomial numerator held in P_, and C1, C2 are
 * two scalar denominator coefficients. A least-squares fit solves for the numerator and both
 * coefficients in one linear system. Values and derivatives come from a Leibniz recursion over the
 * numerator's own derivatives. The parameter-list members expose the polynomial's values followed
 * by C1 and C2, and copies and clones get a polynomial of their own.
 */
using System;
using RangeScalar = Basics.RangeScalar;
using static Basics.ClassExtensions;
using static Numerics.ClassExtensions;


namespace Numerics
{



    /// <summary>
    /// Rat = P( x ) / ((x + C1)(x + C2), P( x ) = beliebige quadratische Funktion 
    /// </summary>
    [System.ComponentModel.DisplayName("rational 2-nd order")]
    public class DifferentiableScalarFunction_Rational2ndOrder : ObjectParameterized, IDifferentiableScalarFunction, System.ICloneable, IParameterizedObject
    {
        /// <summary>
        /// Smallest length DoubleData accepts: at least one polynomial value plus C1 and C2. It
        /// hides the base constant of the same name.
        /// </summary>
        new private const int DoubleDataLengthMin = 3;

        /// <summary>
        /// Numerator; each instance owns its own object, since both the copy constructor and Clone
        /// clone it.
        /// </summary>
        private Polynomial P_ = new Polynomial(0.0);
        /// <summary>
        /// Denominator coefficients: Fct divides by 1 + C1 x + C2 x², so with both at zero the
        /// function equals P.
        /// </summary>
        private double C1_, C2_;
        /// <summary>
        /// Flags for C1 and C2, appended after the polynomial's flags in DoubleActive.
        /// </summary>
        private bool Active_C1, Active_C2;


        public DifferentiableScalarFunction_Rational2ndOrder() : base() { }

        /// <summary>
        /// copy ctor: the polynomial is cloned, so editing the coefficients of a clone leaves the original.
        /// </summary>
        public DifferentiableScalarFunction_Rational2ndOrder(DifferentiableScalarFunction_Rational2ndOrder From) : base(From) { P_ = From.P_.Clone() as Polynomial;  C1_ = From.C1_; C2_ = From.C2_; Active_C1 = From.Active_C1; Active_C2 = From.Active_C2; }

        /// <summary>
        /// stellt eine Funktion exakt dar
        /// </summary>
        public DifferentiableScalarFunction_Rational2ndOrder(double[] x, double[] F_x, int order) : this() { AssignLeastSquareCoeff(x, F_x, order); }


        #region Serialization

        /// <summary>
        /// Key layout for prefix "f": base data under "f_0", polynomial "f_1", C1 "f_2", C2 "f_3".
        /// SetObjectData reads the same keys, so both methods must change together; Active_C1 and
        /// Active_C2 are not written.
        /// </summary>
        public override void GetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
        {
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);

            info.AddValue(prefix + 1.ToString(), P_);
            info.AddValue(prefix + 2.ToString(), C1_ );
            info.AddValue(prefix + 3.ToString(), C2_ );
        }

        /// <summary>
        /// Reads back the keys GetObjectData writes; the active flags keep whatever values they
        /// already had.
        /// </summary>
        public override void SetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);

            P_ = info.GetValue(prefix + 1.ToString(), typeof(Polynomial)) as Polynomial;
            C1_ = info.GetDouble(prefix + 2.ToString());
            C2_ = info.GetDouble(prefix + 3.ToString());
        }

        #endregion



        #region Summary report

        #endregion



        #region DifferentiableScalarFunction_Parameterized


        /// <summary>
        /// fits the siffeable function to a least-square approximation of a specified function.
        /// </summary>
        public virtual double AssignLeastSquareCoeff(double[] x, double[] F, int order)
        {
            // Mismatched lengths are reported through ExceptionRequest, leaving null coefficients
            // and NaN constants and returning NaN.
            if (x.Length != F.Length)
            {
                ExceptionRequest("DifferentiableScalarFunction_RationalLinear.AssignLeastSquareCoeff: Array size mismatch, x.Length = " + x.Length.ToString() + ", F_x.Length= " + F.Length.ToString() + ".");
                P_.Coeff = null;
                C1_ = C2_ = double.NaN;
                return double.NaN;
            }

            double x_max = x.ToRangeAbs().Max;
            double F_max = F.ToRangeAbs().Max;
            double[] x_nd = x.Convert(dx => (dx / x_max));
            double[] F_nd = F.Convert(dx => (dx / F_max));

            // Here order counts numerator coefficients (degree order - 1) and is capped at one
            // less than the number of points.
            order = Math.Min(order, x.Length - 1);

            // The normal equations need power sums up to x^(2 order - 2) for the polynomial and up
            // to x^4 for the denominator terms (q[4]), so at least M = 5 sums.
            int M = Math.Max(2 * order, 5);                      // quadratische Residuen erfordern doppelten Polynomondrade

            // Power sums over the raw inputs for i = 0 .. M - 1: g[i] = Σ x^i, h[i] = Σ F x^i,
            // q[i] = Σ F² x^i.
            var g = new double[M];
            var h = new double[M];
            var q = new double[M];

            for (int j = 0; j < x.Length; j++)
            {
                var p = x[j];
                var m = F[j];

                var q1 = 1.0;                                       // p^i
                for (int i = 0; i < M; i++)
                {
                    g[i] += q1;
                    h[i] += m * q1;
                    q[i] += m * m * q1;

                    q1 = q1 * p;
                }
            }

            // Unknowns are a_0 .. a_(order-1), then C1, C2. The fit minimises Σ (P(x) - F (1 + C1
            // x + C2 x²))², the error multiplied by the denominator, which is linear in every
            // unknown; order = 3 gives a 5×5 system in a0, a1, a2, C1, C2 with sums up to x^5.
            var A = new double[order + 2, order + 2];           // Parameter order min order fuer Parameter in den ausgelassenen Termen
            var b = new double[order + 2];                      // + 2 fuer lamda_1, lamda_2

            // Row i is the normal equation for a_i: Σ_k a_k g[i+k] - C1 h[i+1] - C2 h[i+2] = h[i].
            for (int i = 0; i < order; i++)
            {
                for (int j = 0; j < order; j++)
                    A[i, j] = g[i + j];

                A[i, order] = -h[i + 1];  //negative
                A[i, order + 1] = -h[i + 2]; //negative
                b[i] = h[i];
            }
            // The C1 row comes from weighting the residual by F x, the C2 row by F x²; their
            // polynomial entries are +h while the matching column entries above are -h.
            for (int j = 0; j < order; j++)
            {
                A[order, j] = h[j + 1];
                A[order + 1, j] = h[j + 2];
            }
            // Denominator block: -Σ F² x², -Σ F² x³, -Σ F² x⁴, with right sides Σ F² x and Σ F²
            // x².
            A[order, order] = -q[2];
            A[order, order + 1] = -q[3];
            A[order + 1, order] = -q[3];
            A[order + 1, order + 1] = -q[4];
            b[order] = q[1];
            b[order + 1] = q[2];

            var lse = new LinearEquSystem(A);
            var c = lse.solve(b);

            // The solution is read back in column order: the first order values are numerator
            // coefficients, the last two C1 and C2.
            P_.Coeff = c.Section(0, order);
            C1_ = c[order];
            C2_ = c[order + 1];

            // Success returns 0.0, not a residual.
            return 0.0;
        }

        /// <summary>
        /// Numerator coefficients in ascending powers, matching P(x) = Σ Ai x^i in
        /// DoubleDataDescription.
        /// </summary>
        public double[] P_Coeff
        {
            get { return P_.Coeff; }
            set
            {
                P_.Coeff = value;
            }
        }

        public double C1
        {
            get { return C1_; }
            set { C1_ = value; }
        }
        public double C2
        {
            get { return C2_; }
            set { C2_ = value; }
        }
        #endregion



        #region IDifferentiableScalarFunction - Member

        /// <summary>
        /// Builds the whole derivative list up to order j with Fcts and keeps only entry j.
        /// </summary>
        public double Fct(double x, int j) { return Fcts(x, j)[j]; }

        public double Fct(double x)
        {
            return P_.Fct(x) / (1.0 + (C1 + C2_ * x) * x);
        }

        public double[] Fcts(double x, int jMax)
        {
            // A negative order yields an empty list.
            if (jMax < 0) return new double[0];

            // Zaehler Polynomabl.
            var d = 1.0 + (C1 + C2_ * x) * x;
            // d1 and d2 are the denominator's first and second derivatives; all higher ones
            // vanish. Leibniz's rule on P = F·d therefore has only three terms, and each step
            // solves it for F^(i).
            var d1 = C1 + 2.0 * C2_ * x;
            var d2 = 2.0 * C2_;
            var zaehler = P_.Fcts(x, jMax);
            var erg = new double[jMax + 1];
            erg[0] = zaehler[0] / d;
            if (erg.Length > 1) erg[1] = (zaehler[1] - erg[0] * d1) / d;
            // Example at x = 0 with P = 1, C1 = 1, C2 = 0: d = 1, d1 = 1, so F = 1, F' = -1, F'' =
            // (0 - 2·(-1)·1)/1 = 2, as for 1/(1+x).
            for (int i = 2; i < erg.Length; i++)
                erg[i] = (zaehler[i] - i * erg[i - 1] * d1 - 0.5 * i * (i - 1) * erg[i - 2] * d2) / d;

            return erg;
        }

        /// <summary>
        /// Unlimited, because the recursion extends to any derivative order.
        /// </summary>
        public int NumDiffMax { get { return int.MaxValue; } }

        /// <summary>
        /// The range is delegated to the numerator polynomial.
        /// </summary>
        public Basics.IRangeScalar Range
        {
            get
            {
                return P_.Range;
            }
            set
            {
                P_.Range = value;
            }
        }

        #endregion



        #region IParameterized - Member

        public override double[] DoubleData
        {
            // Layout: the polynomial's values, then C1, then C2.
            get { return P_.DoubleData.Append<double>(C1_, C2_); }

            set
            {
                if (value == null) ExceptionRequest("DifferentiableScalarFunction_Rational2ndOrder.set_DoubleData: Value cannot be null.");
                else if (value.Length < DoubleDataLengthMin) ExceptionRequest("DifferentiableScalarFunction_Rational2ndOrder.set_DoubleData: Size mismatch, value.Length = " + value.Length.ToString() + ", expected Lenth >= " + DoubleDataLengthMin.ToString() + ".");
                else
                {
                    // The last two entries become C1 and C2 and everything before them goes to the
                    // polynomial, so the length sets the numerator size; 5 values give 3
                    // polynomial values.
                    P_.DoubleData = value.Section(0, value.Length - 2);
                    C1_ = value[value.Length - 2];
                    C2_ = value[value.Length - 1];
                }
            }
        }

        public override bool[] DoubleActive
        {
            get { return P_.DoubleActive.Append<bool>(Active_C1, Active_C2); }

            set
            {
                // Unlike DoubleData, the length must equal the current DoubleLength, so any resize
                // has to go through DoubleData first.
                if (value == null) ExceptionRequest("DifferentiableScalarFunction_RationalLinear.set_DoubleActive: Value cannot be null.");
                else if (value.Length != DoubleLength) ExceptionRequest("DifferentiableScalarFunction_RationalLinear.set_DoubleActive: Parameter array size mismatch, value.Length = " + value.Length.ToString() + ", expected length = " + DoubleLength.ToString() + ".");
                else
                {
                    P_.DoubleActive = value.Section(0, value.Length - 2);
                    Active_C1 = value[value.Length - 2];
                    Active_C2 = value[value.Length - 1];

                }
            }
        }

        public override string[] DoubleName { get { return P_.DoubleName.Append<string>("C1", "C2"); } }

        public override string[] DoubleDataDescription
        {
            get
            {
                // One description per polynomial value, then one each for C1 and C2, in DoubleData
                // order.
                return (new string[P_.DoubleLength].Assign(ix => "Polynomial coefficient A" + ix.ToString() + "\nF( x ) = P( x ) / (1 + C1 x + C2 x^2),  P( x ) = = ∑ Ai x^i")).
                    Append<string>("Parameter C1\nF( x ) = P( x ) / (1 + C1 x + C2 x^2),  P( x ) = = ∑ Ai x^i",
                                   "Parameter C2\nF( x ) = P( x ) / (1 + C1 x + C2 x^2),  P( x ) = = ∑ Ai x^i");
            }
        }

        Basics.IUnitId[] IParameterizedObject.DoubleUnitId
        {
            // Every parameter is dimensionless.
            get { return new Basics.IUnitId[DoubleLength].AssignConst(Basics.UnitId.NoneSiOnly); }
        }

        /// <summary>
        /// Every parameter is unbounded.
        /// </summary>
        public override Basics.IRangeScalar[] DoubleRange { get { return new Basics.IRangeScalar[DoubleLength].AssignConst(RangeScalar.NegInf2PosInf); } }

        public override int DoubleLength { get { return P_.DoubleLength + 2; } }

        /// <summary>
        /// Zero constants reduce the denominator to 1, leaving F = P.
        /// </summary>
        public override void DataDefault()
        {
            P_.DataDefault();
            C1_ = 0.0;
            C2_ = 0.0;
        }

        #endregion


        #region Clone

        /// <summary>
        /// Goes through the copy constructor, so the clone's polynomial is separate from this one.
        /// </summary>
        public virtual object Clone() { return new DifferentiableScalarFunction_Rational2ndOrder(this); }

        #endregion

    }
}
