/*
 * Models F(x) = (A + B·x)/(x + C) as a differentiable, invertible scalar function with closed-form
 * derivatives of every order, and fits its three coefficients to data. When each F has one x
 * value, the fit is a linear least-squares solve on the rearranged form x·F = A + B·x − C·F, built
 * from weighted moments that CorrelationDataWeight computes. When each F has several x samples,
 * the data are scaled to 0..1 and fitted by that linear method on each point's x average to get a
 * starting point. A continuation solver then refines B and C from the gradient and second
 * derivatives of a combined vertical-plus-horizontal squared-residual objective, which
 * CorrelationDataWeightedArray holds. The nested class uses the form (A + B·x)/(x − C), so C
 * changes sign whenever values pass between the two classes.
 */
using System;
using System.Text;
using System.Linq;
using System.ComponentModel;
using Basics;

namespace Numerics
{
    /// <summary>
    /// F = ( A + B × x ) / ( x + C )
    /// </summary>
    [DisplayName("rational linear")]
    public class DifferentiableScalarFunction_RationalLinear : ObjectParameterized, IDifferentiableScalarFunction, ICloneable, IInvertibleScalarFunction, IDifferentiableScalarFunctionLeastSquare, IDifferentiableScalarFunctionLeastSquareWeight, IDifferentiableScalarFunctionLeastSquareWeightedArray, IParameterizedObject
    {
        /// <summary>
        /// Number of coefficients (A, B, C); it sizes every array exchanged through
        /// IParameterizedObject and the Active_ flags.
        /// </summary>
        private const int DoubleLength_ = 3;
        double A_ = 0.0;
        double B_ = 0.0;
        double C_ = 0.0;
        /// <summary>
        /// Per-coefficient active flags, all false on construction; the copy constructor
        /// deep-copies them and DoubleActive exposes the array itself.
        /// </summary>
        bool[] Active_ = new bool[DoubleLength_];
        /// <summary>
        /// Domain range; it starts unbounded and is replaced by a new RangeScalar whenever it is
        /// assigned through Range.
        /// </summary>
        IRangeScalar Range_ = Basics.RangeScalar.NegInf2PosInf;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DifferentiableScalarFunction_RationalLinear() { }

        #region ICloneable Member

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="From"></param>
        public DifferentiableScalarFunction_RationalLinear(DifferentiableScalarFunction_RationalLinear From): base(From) 
        {
            // Going through the Range setter wraps the clone in a new RangeScalar, so the copy
            // never holds the source's range instance.
            Range = From.Range.Clone() as IRangeScalar;
            A_ = From.A_;
            B_ = From.B_;
            C_ = From.C_;
            // Cloning the flag array keeps the two instances' active flags independent; the
            // coefficients are plain value copies.
            Active_ = (bool[])From.Active_.Clone();
        }

        #endregion

        /// <summary>
        /// Constructor that performs least square approximation.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="F_x"></param>
        public DifferentiableScalarFunction_RationalLinear( double[] x, double[] F_x): this()
        {
            // Fits with every weight equal to one. The returned error is discarded, so a
            // degenerate fit shows only as NaN or infinite coefficients.
            AssignLeastSquareCoeff( x, F_x);
        }

        /// <summary>
        /// Constructor that performs weighted least square approximation.
        /// </summary>
        /// <param name="w"></param>
        /// <param name="x"></param>
        /// <param name="F_x"></param>
        public DifferentiableScalarFunction_RationalLinear(double[] w, double[] x, double[] F_x): this()
        {
            // Weighted single-x fit; CorrelationDataWeight treats a null w as all ones.
            AssignLeastSquareCoeff(w, x, F_x);
        }

        /// <summary>
        /// Constructor that performs weighted, multi variable, least square approximation.
        /// </summary>
        /// <param name="w"></param>
        /// <param name="x"></param>
        /// <param name="F_x"></param>
        public DifferentiableScalarFunction_RationalLinear(double[] w, double[][] x, double[] F_x): this()
        {
            // Multi-sample fit; failures inside it are routed through ExceptionRequest, and the
            // returned error is discarded here.
            AssignLeastSquareCoeff( w, x, F_x);
        }

        /// <summary>
        /// Store object information.
        /// </summary>
        /// <param name="prefix">Object name prefix.</param>
        /// <param name="info">Object info.</param>
        /// <param name="context">Streaming context.</param>
        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys follow the pattern prefix + "_" + index. The base object writes under "_0", and
            // A, B, C and the range go to "_1" through "_4"; SetObjectData must read the same
            // indices with the same meaning.
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);

            info.AddValue(prefix + 1.ToString(), A_);
            info.AddValue(prefix + 2.ToString(), B_);
            info.AddValue(prefix + 3.ToString(), C_);
            info.AddValue(prefix + 4.ToString(), Range_);
        }

        /// <summary>
        /// Retrieve object information.
        /// </summary>
        /// <param name="prefix">Object name prefix.</param>
        /// <param name="info">Object info.</param>
        /// <param name="context">Streaming context.</param>
        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Mirrors the key layout of GetObjectData; the range is assigned to Range_ directly
            // instead of through the copying Range setter.
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);

            A_ = info.GetDouble(prefix + 1.ToString());
            B_ = info.GetDouble(prefix + 2.ToString());
            C_ = info.GetDouble(prefix + 3.ToString());
            // The "as" cast yields null if the stored value is not an IRangeScalar, which leaves
            // Range_ null.
            Range_ = info.GetValue(prefix + 4.ToString(), typeof(IRangeScalar)) as IRangeScalar;
        }

        #region Coefficient Calculation

        /// <summary>
        /// Performs a least square approximation of the
        /// rational linear function (A + B × x) / (x + C)
        /// </summary>
        /// <param name="x">x data.</param>
        /// <param name="F">F(x) data.</param>
        /// <returns>Function value error.</returns>
        public double AssignLeastSquareCoeff(double[] x, double[] F)
        {
            // Null weights make CorrelationDataWeight use weight 1 for every point.
            return AssignLeastSquareCoeff(null, x, F);
        }

        /// <summary>
        /// See interface definition.
        /// </summary>
        public int NumberOfLeastSquarePointsMin
        {
            // Three unknowns A, B and C need at least three points for the linear system in the
            // single-x fit to be determined.
            get { return 3; }
        }

        /// <summary>
        /// Performs a weighted least square approximation of the
        /// rational linear function (A + B × x) / (x + C)
        /// </summary>
        /// <param name="w">weight.</param>
        /// <param name="x">x data.</param>
        /// <param name="F">F(x) data.</param>
        /// <returns>Function value error.</returns>
        public double AssignLeastSquareCoeff(double[] w, double[] x, double[] F)
        {
            // Calc supplies weighted means E[·] of x, F, xF, x², F², x²F and xF²; it throws if the
            // array lengths differ.
            CorrelationDataWeight Calc = new CorrelationDataWeight( w, x, F);

            // Multiplying out F = (A + B·x)/(x + C) gives x·F = A + B·x − C·F, which is linear in
            // A, B and −C, so the fit is an ordinary regression of x·F on x and F; c and e are the
            // covariances of x·F with x and with F.
            double c = Calc.sum_2_1 - Calc.sum_1_0 * Calc.sum_1_1;
            double e = Calc.sum_1_2 - Calc.sum_0_1 * Calc.sum_1_1;
            // f = Var(x), n = Var(F), and g and j are both Cov(x, F); together they form the
            // normal-equation matrix [f g; j n] acting on [B; −C].
            double f = Calc.sum_2_0 - Calc.sum_1_0 * Calc.sum_1_0;
            double g = Calc.sum_1_1 - Calc.sum_1_0 * Calc.sum_0_1;
            double j = Calc.sum_1_1 - Calc.sum_1_0 * Calc.sum_0_1;
            double n = Calc.sum_0_2 - Calc.sum_0_1 * Calc.sum_0_1;

            // Cramer's rule on [f g; j n]·[B; −C] = [c; e]. The determinant f·n − g·j is zero when
            // all x are equal or F is exactly affine in x, which yields infinite or NaN
            // coefficients. Example: the points (0, 2), (1, 2.5) and (3, 2.75) satisfy x·F = 2 +
            // 3x − F exactly, so the fit returns A = 2, B = 3, C = 1.
            B = (c * n - e * j) / (f * n - g * j);
            // The leading minus appears because the regression coefficient found for F is −C.
            C = -(e * f - c * g) / (f * n - g * j);
            // The intercept comes from the means, since E[xF] = A + B·E[x] − C·E[F].
            A = Calc.sum_1_1 - (B * Calc.sum_1_0 - C*Calc.sum_0_1);

            // Residuals are measured against the original F values with the new coefficients; the
            // weights do not enter the returned error.
            double[] ED = x.Convert((dx, ix) => Fct(dx) - F[ix]);
            return ED.AverageAbs();
        }

        /// <summary>
        /// Performs a weighted, multi variable, least square approximation of the
        /// rational linear function (A + B × x) / (x + C)
        /// </summary>
        /// <param name="w">weight.</param>
        /// <param name="x">x data.</param>
        /// <param name="F">F(x) data.</param>
        /// <returns>Function value error.</returns>
        public double AssignLeastSquareCoeff(double[] w, double[][] x, double[] F)
        {
            try
            {
                // The ranges of x and of F serve twice: to scale the data into 0..1 and later to
                // map the normalized coefficients back.
                IRangeScalar Range_xNorm = x.ToRange();
                IRangeScalar Range_FNorm = F.ToRange();

                // Calc holds the normalized data; CorrelationDataWeightedArray averages each
                // point's x samples into x_ave and substitutes unit weights for a null w.
                CorrelationDataWeightedArray Calc = new CorrelationDataWeightedArray(w, x.CloneArray().ScaleTo01(Range_xNorm), F.CloneSmart().ScaleTo01(Range_FNorm));

                // A second data set in which each point's samples collapse to their single
                // normalized average, so the first refinement stage works on one x per F.
                CorrelationDataWeightedArray ϕ = new CorrelationDataWeightedArray(w, Calc.x_ave.Convert(dx => new double[1] { dx }), Calc.F);

                // single variable approximation as initial guess
                AssignLeastSquareCoeff(Calc.w, Calc.x_ave, Calc.F);

                // The single-x fit above has just overwritten A, B and C with normalized values,
                // which serve only as the starting guess. B carries over unchanged, and C is
                // negated because CorrelationDataWeightedArray puts the pole at x − C.
                double[] guess_1 = new double[2] { B, -C };

                // Declared before the lambdas because they capture this variable rather than its
                // value; it is set before the first solve.
                CorrelationDataWeightedArray Current = null;
                // The solver receives, as functions of [B, C], the gradient (dϕ_dB, dϕ_dC) and its
                // symmetric matrix of second derivatives. A is not a solver variable because
                // Assign(B, C) sets it to its optimal value. Since the lambdas capture Current,
                // reassigning Current below switches the data set they evaluate.
                ContinuationVector cmv = new ContinuationVector( 
                    new ContinuationMethodVector_DefectReducing(
                        (double[] dx) => { Current.Assign(dx[0], dx[1]); return new double[] { Current.dϕ_dB, Current.dϕ_dC }; },
                        (double[] dx) => { Current.Assign(dx[0], dx[1]); return new double[,] { { Current.d2ϕ_dB2, Current.d2ϕ_dBdC }, { Current.d2ϕ_dBdC, Current.d2ϕ_dC2 } };}
                    )
                );

                // averaged x values
                Current = ϕ;
                // Primes Current at the guess; Assign(B, C) caches its results, so an evaluation
                // at the same point reuses them.
                Current.Assign(guess_1[0], guess_1[1]);
                // Stage one runs on the averaged x values and provides the starting point for
                // stage two on every sample.
                double[] sol_1 = cmv.solve(guess_1);

                // all x values
                Current = Calc;
                // Stage two points the captured variable at the full sample set and starts from
                // the stage-one result.
                Current.Assign(sol_1[0], sol_1[1]);
                double[] sol = cmv.solve(sol_1);

                // A null result from the solver means no solution was found.
                if (sol != null)
                {
                    // Re-evaluates at the solution so that Current.A is the optimal A for the
                    // final B and C before denormalizing.
                    Current.Assign(sol[0], sol[1]);
                    // With u = (x − xmin)/wx and v = (F − Fmin)/wF, the normalized fit v·(u − c) =
                    // a + b·u maps back to A = a·wx·wF − b·xmin·wF − c·wx·Fmin − xmin·Fmin, as
                    // A_FromNorm computes.
                    A = A_FromNorm(Current.A, Current.B, Current.C, Range_xNorm, Range_FNorm);
                    // b is a level of F, so it maps back with the F range.
                    B = B_FromNorm(Current.B, Range_xNorm, Range_FNorm);
                    // c is a pole position in x, so it maps back with the x range and is then
                    // negated into this class's x + C form.
                    C = -C_FromNorm(Current.C, Range_xNorm, Range_FNorm);
                }
                else
                {
                    // no solution was found
                    A = double.NaN;
                    B = double.NaN;
                    C = double.NaN;

                    // The coefficients are already NaN before ExceptionRequest runs, so they stay
                    // NaN if it throws into the catch below.
                    ExceptionRequest(GetType().Name + ".AssignLeastSquareCoeff: Unable to calculate least square solution.");

                    // error.
                    return double.NaN;
                }

                // calculate error         
                double[] ED = x.Convert((dax, ix) => dax.Convert(dx => Fct(dx) - F[ix]).Average());
                // Each point's error is the mean over its x samples of Fct(x) − F on the original
                // data, and the result is the AverageAbs of these per-point means. Sample errors
                // of opposite sign within one point can therefore cancel.
                return ED.AverageAbs();

            }
            catch (Exception ex)
            {
                // Every exception ends here, including the length checks of
                // CorrelationDataWeightedArray. A, B and C then hold whatever the last completed
                // step assigned, for example the normalized starting guess.
                ExceptionRequest(GetType().Name + ".AssignLeastSquareCoeff: Exception calculating least square solution.", ex);
            }

            // error.
            return double.NaN;
        }

        /// <summary>
        /// Weighted moments for the single-x fit: sum_p_q is the weighted mean of x^p·F^q.
        /// </summary>
        private class CorrelationDataWeight
        {
            /// <summary>
            /// These fields store references to the caller's arrays, or to the generated unit
            /// weights, rather than copies.
            /// </summary>
            public double[] w;
            public double[] x;
            public double[] F;

            public double sum_0_1;
            public double sum_1_0;
            public double sum_1_1;
            public double sum_0_2;
            public double sum_2_0;
            public double sum_1_2;
            public double sum_2_1;

            public CorrelationDataWeight() { }
            public CorrelationDataWeight(double[] w, double[] x, double[] F): this()
            {
                Assign(w, x, F);
            }

            public void Assign(double[] w, double[] x, double[] F)
            {
                #region

                if (x.Length != F.Length)
                    throw new System.Exception("CorrelationDataWeight.Assign: Array size mismatch, x.Length = " + x.Length.ToString() + ", F.Length = " + F.Length.ToString() + ".");

                // A null w becomes an array of ones, so every point counts equally.
                if (w == null)
                    w = new double[x.Length].AssignConst(1.0);

                if (x.Length != w.Length)
                    throw new System.Exception("CorrelationDataWeight.Assign: Array size mismatch, x.Length = " + x.Length.ToString() + ", w.Length = " + w.Length.ToString() + ".");

                #endregion

                this.w = w;
                this.x = x;
                this.F = F;

                int Length = x.Length;

                double sum_w = 0.0;
                sum_0_1 = 0.0;
                sum_1_0 = 0.0;
                sum_1_1 = 0.0;
                sum_0_2 = 0.0;
                sum_2_0 = 0.0;
                sum_1_2 = 0.0;
                sum_2_1 = 0.0;

                double wi, xi, Fi;
                for (int n = 0; n < Length; n++)
                {
                    wi = w[n];
                    xi = x[n];
                    Fi = F[n];

                    sum_w += wi;

                    sum_1_0 += wi * xi;
                    sum_0_1 += wi * Fi;
                    sum_1_1 += wi * xi * Fi;
                    sum_2_0 += wi * xi * xi;
                    sum_0_2 += wi * Fi * Fi;
                    sum_2_1 += wi * xi * xi * Fi;
                    sum_1_2 += wi * xi * Fi * Fi;
                }

                // Dividing by the total weight turns the sums into means; empty input or a zero
                // total weight makes them NaN or infinite.
                sum_1_0 /= sum_w;
                sum_0_1 /= sum_w;
                sum_1_1 /= sum_w;
                sum_2_0 /= sum_w;
                sum_0_2 /= sum_w;
                sum_2_1 /= sum_w;
                sum_1_2 /= sum_w;
            }
        }

        #endregion


        /// <summary>
        /// The coefficient A within (A + B × x) / (x + C)
        /// </summary>
        public double A
        {
            get { return A_; }
            set { A_ = value; }
        }

        /// <summary>
        /// The coefficient B within (A + B × x) / (x + C)
        /// </summary>
        public double B
        {
            get { return B_; }
            set { B_ = value; }
        }

        /// <summary>
        /// The coefficient C within (A + B × x) / (x + C)
        /// </summary>
        public double C
        {
            get { return C_; }
            set { C_ = value; }
        }
        /// <summary>
        /// Inverse of A_FromNorm when B and C are given in the (A + B·x)/(x − C) form in data
        /// units: a = (A + B·xmin + C·Fmin − xmin·Fmin)/(wx·wF).
        /// </summary>
        private static double A_ToNorm(double A, double B, double C, IRangeScalar Range_x, IRangeScalar Range_F)
        {
            return (A + B * Range_x.Min + C * Range_F.Min - Range_x.Min * Range_F.Min) / (Range_x.Width * Range_F.Width);
        }
        /// <summary>
        /// Derived by substituting x = xmin + wx·u and F = Fmin + wF·v into F·(x − C) = A + B·x and
        /// matching constant terms with v·(u − c) = a + b·u.
        /// </summary>
        private static double A_FromNorm(double A_norm, double B_norm, double C_norm, IRangeScalar Range_x, IRangeScalar Range_F)
        {
            return A_norm * Range_x.Width * Range_F.Width - B_norm * Range_x.Min * Range_F.Width - C_norm * Range_x.Width * Range_F.Min - Range_x.Min * Range_F.Min;
        }
        /// <summary>
        /// B is an asymptotic F level, so it normalizes with the F range.
        /// </summary>
        private static double B_ToNorm(double B, IRangeScalar Range_x, IRangeScalar Range_F)
        {
            return Range_F.ScaleTo01(B);
        }
        private static double B_FromNorm(double B_norm, IRangeScalar Range_x, IRangeScalar Range_F)
        {
            return Range_F.ScaleFrom01(B_norm);
        }
        /// <summary>
        /// C is a pole position in x, so it normalizes with the x range.
        /// </summary>
        private static double C_ToNorm(double C, IRangeScalar Range_x, IRangeScalar Range_F)
        {
            return Range_x.ScaleTo01(C);
        }
        private static double C_FromNorm(double C_norm, IRangeScalar Range_x, IRangeScalar Range_F)
        {
            return Range_x.ScaleFrom01(C_norm);
        }
        #region IDifferentiableScalarFunction Member

        /// <summary>
        /// Function term.
        /// </summary>
        public double Fct(double x, int j)
        {
            // Because F − B = (A − B·C)/(x + C), the j-th derivative is j!·(F − B)·(−1/(x + C))^j,
            // and cases 1 to 3 expand this formula. Example: A = 2, B = 3, C = 1, x = 1 gives F =
            // 2.5 and F′ = −(2.5 − 3)/2 = 0.25. At x = −C the reciprocal is infinite, so the
            // results are infinite or NaN.
            double param_x_xC_Inv = 1.0 / (x + C);

            switch (j)
            {
                case 0:
                    return (A + B * x) * param_x_xC_Inv;
                case 1:
                    return -((A + B * x) * param_x_xC_Inv - B) * param_x_xC_Inv;
                case 2:
                    return  2.0 * ((A + B * x) * param_x_xC_Inv - B) * param_x_xC_Inv* param_x_xC_Inv;
                case 3:
                    return -6.0 * ((A + B * x) * param_x_xC_Inv - B) * param_x_xC_Inv * param_x_xC_Inv * param_x_xC_Inv;
                default:
                    // Orders not covered by the explicit cases use the general formula.
                    return j.Factorial() *((A + B * x) * param_x_xC_Inv - B) * Math.Pow( -param_x_xC_Inv, j);

            }
        }

        /// <summary>
        /// Function term.
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public double Fct(double x)
        {
            // Same value as Fct(x, 0), computed by a direct division.
            return (A + B * x) / (x + C);
        }

        /// <summary>
        /// Array of function terms with increasing derivation order.
        /// </summary>
        public double[] Fcts(double x, int jMax)
        {
            // A negative order yields an empty array.
            if (jMax < 0)
                return new double[0];

            double[] r_ = new double[jMax + 1];   // 0,1,2,3,j..

            // x and jth order derivation
            double param_x_xC_Inv = 1.0 / (x + C);
            r_[0] = (A + B * x) * param_x_xC_Inv;

            if (jMax == 0)
                return r_;

            r_[1] = -((A + B * x) * param_x_xC_Inv - B) * param_x_xC_Inv;

            if (jMax == 1)
                return r_;

            // Consecutive derivatives differ by the factor −j/(x + C), which follows from the
            // closed form; for example r_[2] = −2·r_[1]/(x + C).
            for (int j = 2; j <= jMax; j++)
                r_[j] = -j*r_[j-1]* param_x_xC_Inv;

            return r_;
        }

        /// <summary>
        /// Maximum Differentiation Order. 
        /// </summary>
        public int NumDiffMax
        {
            // The closed form in Fct(x, j) holds for every order, so no maximum order is imposed.
            get { return int.MaxValue; }
        }

        /// <summary>
        /// See interface definition.
        /// </summary>
        public IRangeScalar Range
        {
            get { return Range_; }
            set
            {
                // Clone for independence.
                Range_ = new RangeScalar(value);
            }
        }

        /// <summary>
        /// F = (A - C × x) / (x - B)
        /// </summary>
        public IDifferentiableScalarFunction Inverse
        {
            get
            {
                // Example: A = 2, B = 3, C = 1 gives (2 − y)/(y − 3), stored as A = 2, B = −1, C =
                // −3; y = 2.5 returns x = 1. The new range is obtained by mapping this function's
                // range through Fct.
                return new DifferentiableScalarFunction_RationalLinear()
                {
                    // y = (A + B x) / (x + C)
                    // A - C y = (y - B) x
                    // x = (A - C y) / (y - B)
                    A = A,
                    B = -C,
                    C = -B,
                    Range = Range.Map( Fct, 2)
                };
            }
        }

        #endregion

        #region IParameterizedObject Member

        /// <summary>
        /// Coefficients are packed in the order A, B, C, matching DoubleName; the getter builds a
        /// fresh array on each call.
        /// </summary>
        double[] IParameterizedObject.DoubleData
        {
            get 
            {
                return new double[DoubleLength_] { A_, B_, C_ };    
            }
            set 
            {
                // Null or wrong-length input is reported through ExceptionRequest, and the
                // coefficients are left unchanged.
                if (value == null)
                    ExceptionRequest("DifferentiableScalarFunction_RationalLinear.set_DoubleData: Value cannot be null.");

                else if (value.Length != DoubleLength_)
                    ExceptionRequest("DifferentiableScalarFunction_RationalLinear.set_DoubleData: Size mismatch, value.Length = " + value.Length.ToString()
                        + ", expected Lenth = " + DoubleLength_.ToString() + ".");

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
            // The getter returns the internal array and the setter stores the given array itself,
            // so the caller and this instance share it.
            get { return Active_; }
            set 
            {
                if (value == null)
                    ExceptionRequest("DifferentiableScalarFunction_RationalLinear.set_DoubleActive: Value cannot be null.");

                else if (value.Length != DoubleLength_)
                    ExceptionRequest("DifferentiableScalarFunction_RationalLinear.set_DoubleActive: Parameter array size mismatch, value.Length = " + value.Length.ToString()
                        + ", expected length = " + DoubleLength_.ToString() + ".");

                else
                    Active_ = value;
            }
        }

        string[] IParameterizedObject.DoubleName
        {
            get 
            {
                return new string[DoubleLength_] { "A", "B", "C" };      
            }
        }

        string[] IParameterizedObject.DoubleDataDescription
        {
            get 
            {
                return new string[DoubleLength_] { "Parameter A\nF( x ) = (A + B x) / (x + C)", "Parameter B\nF( x ) = (A + B x) / (x + C)" ,"Parameter C\nF( x ) = (A + B x) / (x + C)"};
            }
        }

        IUnitId[] IParameterizedObject.DoubleUnitId
        {
            // The three coefficients are dimensionless, and DoubleRange leaves each one unbounded.
            get { return new IUnitId[DoubleLength_].AssignConst(UnitId.NoneSiOnly); }
        }

        IRangeScalar[] IParameterizedObject.DoubleRange
        {
            get 
            {
                return new IRangeScalar[DoubleLength_] { RangeScalar.NegInf2PosInf, RangeScalar.NegInf2PosInf, RangeScalar.NegInf2PosInf };
                       
            }
        }

        int IParameterizedObject.DoubleLength
        {
            get { return DoubleLength_; }
        }

        /// <summary>
        /// With all three set to zero, F is 0 everywhere except at x = 0, where 0/0 gives NaN.
        /// </summary>
        void IParameterizedObject.DataDefault()
        {
            // No sensible default.
            A_ = 0.0;
            B_ = 0.0;
            C_ = 0.0;
        }

        #endregion

        #region IClone Member

        /// <summary>
        /// Clone Method
        /// </summary>
        /// <returns>Clone of the current object.</returns>
        public virtual object Clone()
        {
            // Delegates to the copy constructor, so the range and the active flags are independent
            // copies.
            return new DifferentiableScalarFunction_RationalLinear(this);
        }

        #endregion

        /// <summary>
        /// Output to string.
        /// </summary>
        /// <returns>String of evolution variables.</returns>
        public override string ToString()
        {
            return base.ToString() + ".A=" + A.ToString() + ".B=" + B.ToString() + ".C=" + C.ToString();
        }

        #region Condition Function Classes

        /// <summary>
        /// For data in which point i has one F_i and several x samples, evaluates ϕ(B, C): the
        /// weighted mean over every sample of (F − (A + B·x)/(x − C))² + (x − (A + C·F)/(F − B))²,
        /// with A set to the value that minimizes ϕ for the given B and C. It also computes the
        /// first and second derivatives of ϕ in B and C. Terms in x are first averaged over a
        /// point's samples, then weighted by w_i.
        /// </summary>
        private class CorrelationDataWeightedArray
        {
            public double[] w;
            public double[] F;
            /// <summary>
            /// Mean of each point's x samples, filled by Assign(w, x, F).
            /// </summary>
            public double[] x_ave;
            public double[][] x;
            public double sum_x1;
            public double sum_x2;
            public double sum_f1;
            public double sum_f2;

            /// <summary>
            /// sum_xCk and sum_xp_xCk are weighted means of 1/(x − C)^k and x^p/(x − C)^k.
            /// </summary>
            public double sum_xC1;
            public double sum_xC2;
            public double sum_xC3;
            public double sum_xC4;

            /// <summary>
            /// sum_fBk and sum_fp_fBk are weighted means of 1/(F − B)^k and F^p/(F − B)^k;
            /// sum_x1f1_* multiply by x·F, and the mixed names combine the powers in the same way.
            /// </summary>
            public double sum_fB1;
            public double sum_fB2;
            public double sum_fB3;
            public double sum_fB4;

            public double sum_x1_xC1;
            public double sum_x1_xC2;
            public double sum_x1_xC3;
            public double sum_x1_xC4;

            public double sum_x1f1_xC1;
            public double sum_x1f1_xC2;
            public double sum_x1f1_xC3;
            public double sum_x1f1_fB1;
            public double sum_x1f1_fB2;
            public double sum_x1f1_fB3;

            public double sum_x1_fB1;
            public double sum_x1_fB2;
            public double sum_x1_fB3;

            public double sum_f1_xC1;
            public double sum_f1_xC2;
            public double sum_f1_xC3;
            public double sum_f1_fB1;
            public double sum_f1_fB2;
            public double sum_f1_fB3;
            public double sum_f1_fB4;

            public double sum_x2_xC1;
            public double sum_x2_xC2;
            public double sum_x2_xC3;
            public double sum_x2_xC4;

            public double sum_f2_fB1;
            public double sum_f2_fB2;
            public double sum_f2_fB3;
            public double sum_f2_fB4;

            public CorrelationDataWeightedArray() { }
            public CorrelationDataWeightedArray(double[] w, double[][] x, double[] F)
                : this()
            {
                Assign(w, x, F);
            }

            /// <summary>
            /// Coefficients in the (A + B·x)/(x − C) form; they are NaN until Assign(B, C) has
            /// completed.
            /// </summary>
            public double A { get; private set; }
            public double C { get; private set; }
            public double B { get; private set; }

            /// <summary>
            /// Derivatives of the optimal A with respect to B and C, which feed the chain-rule
            /// terms of the ϕ derivatives.
            /// </summary>
            public double dA_dB { get; private set; }
            public double dA_dC { get; private set; }
            public double d2A_dB2 { get; private set; }
            public double d2A_dBdC { get; private set; }
            public double d2A_dC2 { get; private set; }

            public int Length { get; private set; }

            /// <summary>
            /// Objective value at the current B and C with the optimal A.
            /// </summary>
            public double ϕ { get; private set; }
            public double dϕ_dA { get; private set; }
            public double dϕ_dB { get; private set; }
            public double dϕ_dC { get; private set; }
            public double d2ϕ_dB2 { get; private set; }
            public double d2ϕ_dBdC { get; private set; }
            public double d2ϕ_dCdA { get; private set; }
            public double d2ϕ_dC2 { get; private set; }

            /// <summary>
            /// Must run before Assign(B, C), which reads w, x, F and Length. It first sets every
            /// cached result to NaN so that nothing from earlier data is reused.
            /// </summary>
            public void Assign(double[] w, double[][] x, double[] F)
            {
                #region reset all

                this.w = null;
                this.x = null;
                this.F = null;

                Length = 0;

                A = double.NaN;
                B = double.NaN;
                C = double.NaN;
                dA_dB = double.NaN;
                dA_dC = double.NaN;
                d2A_dB2 = double.NaN;
                d2A_dBdC = double.NaN;
                d2A_dC2 = double.NaN;

                sum_x1 = double.NaN;
                sum_x2 = double.NaN;
                sum_f1 = double.NaN;
                sum_f2 = double.NaN;

                sum_xC1 = double.NaN;
                sum_xC2 = double.NaN;
                sum_xC3 = double.NaN;
                sum_xC4 = double.NaN;

                sum_fB1 = double.NaN;
                sum_fB2 = double.NaN;
                sum_fB3 = double.NaN;
                sum_fB4 = double.NaN;

                sum_x1_xC1 = double.NaN;
                sum_x1_xC2 = double.NaN;
                sum_x1_xC3 = double.NaN;
                sum_x1_xC4 = double.NaN;

                sum_x2_xC1 = double.NaN;
                sum_x2_xC2 = double.NaN;
                sum_x2_xC3 = double.NaN;
                sum_x2_xC4 = double.NaN;

                sum_f1_fB1 = double.NaN;
                sum_f1_fB2 = double.NaN;
                sum_f1_fB3 = double.NaN;
                sum_f1_fB4 = double.NaN;

                sum_f2_fB1 = double.NaN;
                sum_f2_fB2 = double.NaN;
                sum_f2_fB3 = double.NaN;
                sum_f2_fB4 = double.NaN;

                sum_x1f1_xC1 = double.NaN;
                sum_x1f1_fB1 = double.NaN;
                sum_x1f1_xC2 = double.NaN;
                sum_x1f1_fB2 = double.NaN;
                sum_x1f1_xC3 = double.NaN;
                sum_x1f1_fB3 = double.NaN;

                sum_f1_xC1 = double.NaN;
                sum_x1_fB1 = double.NaN;
                sum_f1_xC2 = double.NaN;
                sum_x1_fB2 = double.NaN;
                sum_f1_xC3 = double.NaN;
                sum_x1_fB3 = double.NaN;

                #endregion

                string Header = "CorrelationDataWeightedArray.Assign: ";

                if (x.Length != F.Length)
                    throw new System.Exception(Header + "Array size mismatch, x.Length = " + x.Length.ToString()
                    + ", F.Length = " + F.Length.ToString() + ".");

                if (w == null)
                    w = new double[x.Length].AssignConst(1.0);

                if (x.Length != w.Length)
                    throw new System.Exception(Header + "Array size mismatch, x.Length = " + x.Length.ToString()
                    + ", w.Length = " + w.Length.ToString() + ".");

                for (int n = 0; n < x.Length; n++)
                {
                    // Every point needs at least one x sample, because its inner means divide by
                    // the sample count.
                    if (x[n].LengthSafe() == 0)
                        throw new System.Exception(Header + "Argument array x[" + n.ToString() + "] is empty.");
                }

                this.w = w;
                this.x = x;
                this.F = F;

                Length = x.Length;

                // Averages are taken over the stored arrays, which are shared with the caller and
                // not copied.
                this.x_ave = x.Convert(dx => dx.Average());
            }

            public void Assign(double B, double C)
            {
                
                // Calls at a B and C that differ negligibly from the stored ones reuse the cached
                // results, so the gradient and matrix lambdas evaluated at one solver point
                // compute everything only once.
                if ((this.B - B).IsNearZero() && (this.C - C).IsNearZero())
                    return;

                // reset all
                A = double.NaN;
                // The coefficients stay NaN until the end of the computation, and every sum
                // restarts from zero because it accumulates.
                this.C = double.NaN;
                this.B = double.NaN;
                dA_dB = double.NaN;
                dA_dC = double.NaN;
                d2A_dB2 = double.NaN;
                d2A_dBdC = double.NaN;
                d2A_dC2 = double.NaN;

                sum_x1 = 0;
                sum_x2 = 0;
                sum_f1 = 0;
                sum_f2 = 0;

                sum_xC1 = 0;
                sum_xC2 = 0;
                sum_xC3 = 0;
                sum_xC4 = 0;

                sum_fB1 = 0;
                sum_fB2 = 0;
                sum_fB3 = 0;
                sum_fB4 = 0;

                sum_x1_xC1 = 0;
                sum_x1_xC2 = 0;
                sum_x1_xC3 = 0;
                sum_x1_xC4 = 0;

                sum_x2_xC1 = 0;
                sum_x2_xC2 = 0;
                sum_x2_xC3 = 0;
                sum_x2_xC4 = 0;

                sum_f1_fB1 = 0;
                sum_f1_fB2 = 0;
                sum_f1_fB3 = 0;
                sum_f1_fB4 = 0;

                sum_f2_fB1 = 0;
                sum_f2_fB2 = 0;
                sum_f2_fB3 = 0;
                sum_f2_fB4 = 0;

                sum_x1f1_xC1 = 0;
                sum_x1f1_fB1 = 0;
                sum_x1f1_xC2 = 0;
                sum_x1f1_fB2 = 0;
                sum_x1f1_xC3 = 0;
                sum_x1f1_fB3 = 0;

                sum_f1_xC1 = 0;
                sum_x1_fB1 = 0;
                sum_f1_xC2 = 0;
                sum_x1_fB2 = 0;
                sum_f1_xC3 = 0;
                sum_x1_fB3 = 0;

                double sum_w = 0;
                
                for (int n = 0; n < Length; n++)
                {
                    double wi = w[n];
                    double[] xi = x[n];
                    double Fi = F[n];

                    // Reciprocal distance of F_i from the horizontal asymptote B; F_i equal to B
                    // makes it infinite.
                    double param_xi_CInv_i = 1 / (Fi - B);

                    double param_xi_CInv_i_2 = param_xi_CInv_i * param_xi_CInv_i;

                    double sum_x1_i = 0;
                    double sum_x2_i = 0;

                    double sum_x1_xC1_i = 0;
                    double sum_x1_xC2_i = 0;
                    double sum_x1_xC3_i = 0;
                    double sum_x1_xC4_i = 0;

                    double sum_xC1_i = 0;
                    double sum_xC2_i = 0;
                    double sum_xC3_i = 0;
                    double sum_xC4_i = 0;

                    double sum_x2_xC1_i = 0;
                    double sum_x2_xC2_i = 0;
                    double sum_x2_xC3_i = 0;
                    double sum_x2_xC4_i = 0;

                    // Inner per-point means make each point count with weight w_i regardless of
                    // how many samples it has.
                    for (int m = 0; m < xi.Length; m++)
                    {
                        double xim = xi[m];
                        // Reciprocal distance of the sample from the pole C; a sample lying on the
                        // pole makes it infinite.
                        double param_xim_CInv_m = 1 / (xim - C);

                        double param_xim_CInv_m_2 = param_xim_CInv_m * param_xim_CInv_m;
                        double param_xim_CInv_m_3 = param_xim_CInv_m * param_xim_CInv_m_2;

                        sum_x1_i += xim;
                        sum_x2_i += xim * xim;
                        sum_x1_xC1_i += xim * param_xim_CInv_m;
                        sum_x1_xC2_i += xim * param_xim_CInv_m_2;
                        sum_x1_xC3_i += xim * param_xim_CInv_m_3;
                        sum_x1_xC4_i += xim * param_xim_CInv_m_2 * param_xim_CInv_m_2;
                        sum_x2_xC1_i += xim * xim * param_xim_CInv_m;
                        sum_x2_xC2_i += xim * xim * param_xim_CInv_m_2;
                        sum_x2_xC3_i += xim * xim * param_xim_CInv_m_3;
                        sum_x2_xC4_i += xim * xim * param_xim_CInv_m_2 * param_xim_CInv_m_2;

                        sum_xC1_i += param_xim_CInv_m;
                        sum_xC2_i += param_xim_CInv_m_2;
                        sum_xC3_i += param_xim_CInv_m_3;
                        sum_xC4_i += param_xim_CInv_m_2 * param_xim_CInv_m_2;
                    }

                    // Converts the inner sums into means over the point's samples.
                    sum_xC1_i /= xi.Length;
                    sum_xC2_i /= xi.Length;
                    sum_xC3_i /= xi.Length;
                    sum_xC4_i /= xi.Length;

                    sum_x1_i /= xi.Length;
                    sum_x2_i /= xi.Length;

                    sum_x1_xC1_i /= xi.Length;
                    sum_x1_xC2_i /= xi.Length;
                    sum_x1_xC3_i /= xi.Length;
                    sum_x1_xC4_i /= xi.Length;

                    sum_x2_xC1_i /= xi.Length;
                    sum_x2_xC2_i /= xi.Length;
                    sum_x2_xC3_i /= xi.Length;
                    sum_x2_xC4_i /= xi.Length;


                    // Outer accumulation weights each point's values by w_i; sum_w normalizes them
                    // afterwards.
                    sum_w += wi;
                    sum_f1 += wi * Fi;
                    sum_f2 += wi * Fi * Fi;
                    sum_x1 += wi * sum_x1_i;
                    sum_x2 += wi * sum_x2_i;
                    sum_fB1 += wi * param_xi_CInv_i; // Fi-B & inverted
                    sum_fB2 += wi * param_xi_CInv_i_2;// Fi-B & inverted
                    sum_fB3 += wi * (param_xi_CInv_i_2 * param_xi_CInv_i);// Fi-B & inverted
                    sum_fB4 += wi * (param_xi_CInv_i_2 * param_xi_CInv_i_2);// Fi-B & inverted

                    sum_f1_fB1 += wi * Fi * param_xi_CInv_i;// Fi-B & inverted
                    sum_f1_fB2 += wi * Fi * param_xi_CInv_i_2;// Fi-B & inverted
                    sum_f1_fB3 += wi * Fi * (param_xi_CInv_i_2* param_xi_CInv_i);// Fi-B & inverted
                    sum_f1_fB4 += wi * Fi * (param_xi_CInv_i_2 * param_xi_CInv_i_2);// Fi-B & inverted

                    sum_f2_fB1 += wi * Fi * Fi * param_xi_CInv_i;// Fi-B & inverted
                    sum_f2_fB2 += wi * Fi * Fi * param_xi_CInv_i_2;// Fi-B & inverted
                    sum_f2_fB3 += wi * Fi * Fi * (param_xi_CInv_i_2* param_xi_CInv_i);// Fi-B & inverted
                    sum_f2_fB4 += wi * Fi * Fi * (param_xi_CInv_i_2 * param_xi_CInv_i_2);// Fi-B & inverted

                    sum_xC1 += wi * sum_xC1_i;
                    sum_xC2 += wi * sum_xC2_i;
                    sum_xC3 += wi * sum_xC3_i;
                    sum_xC4 += wi * sum_xC4_i;

                    sum_x1_xC1 += wi * sum_x1_xC1_i;
                    sum_x1_xC2 += wi * sum_x1_xC2_i;
                    sum_x1_xC3 += wi * sum_x1_xC3_i;
                    sum_x1_xC4 += wi * sum_x1_xC4_i;

                    sum_x2_xC1 += wi * sum_x2_xC1_i;
                    sum_x2_xC2 += wi * sum_x2_xC2_i;
                    sum_x2_xC3 += wi * sum_x2_xC3_i;
                    sum_x2_xC4 += wi * sum_x2_xC4_i;


                    // Products with F_i use the per-point sample means; for example, sum_x1f1_xC1
                    // accumulates w_i·F_i·mean(x/(x − C)).
                    sum_x1f1_xC1 += wi * Fi * sum_x1_xC1_i;
                    sum_x1f1_xC2 += wi * Fi * sum_x1_xC2_i;
                    sum_x1f1_xC3 += wi * Fi * sum_x1_xC3_i;

                    sum_x1f1_fB1 += wi * Fi * sum_x1_i * param_xi_CInv_i;
                    sum_x1f1_fB2 += wi * Fi * sum_x1_i * param_xi_CInv_i_2;
                    sum_x1f1_fB3 += wi * Fi * sum_x1_i * param_xi_CInv_i_2 * param_xi_CInv_i;

                    sum_f1_xC1 += wi * Fi * sum_xC1_i;
                    sum_f1_xC2 += wi * Fi * sum_xC2_i;
                    sum_f1_xC3 += wi * Fi * sum_xC3_i;

                    sum_x1_fB1 += wi * sum_x1_i * param_xi_CInv_i;
                    sum_x1_fB2 += wi * sum_x1_i * param_xi_CInv_i_2;
                    sum_x1_fB3 += wi * sum_x1_i * param_xi_CInv_i_2 * param_xi_CInv_i;
                }

                // Dividing by sum_w gives weighted means; a zero total weight makes them NaN or
                // infinite.
                sum_x1 /= sum_w;
                sum_x2 /= sum_w;

                sum_xC1 /= sum_w;
                sum_xC2 /= sum_w;
                sum_xC3 /= sum_w;
                sum_xC4 /= sum_w;

                sum_f1 /= sum_w;
                sum_f2 /= sum_w;

                sum_fB1 /= sum_w;
                sum_fB2 /= sum_w;
                sum_fB3 /= sum_w;
                sum_fB4 /= sum_w;

                sum_x1_xC1 /= sum_w;
                sum_x1_xC2 /= sum_w;
                sum_x1_xC3 /= sum_w;
                sum_x1_xC4 /= sum_w;

                sum_x2_xC1 /= sum_w;
                sum_x2_xC2 /= sum_w;
                sum_x2_xC3 /= sum_w;
                sum_x2_xC4 /= sum_w;

                sum_f1_fB1 /= sum_w;
                sum_f1_fB2 /= sum_w;
                sum_f1_fB3 /= sum_w;
                sum_f1_fB4 /= sum_w;

                sum_f2_fB1 /= sum_w;
                sum_f2_fB2 /= sum_w;
                sum_f2_fB3 /= sum_w;
                sum_f2_fB4 /= sum_w;

                sum_x1f1_xC1 /= sum_w;
                sum_x1f1_xC2 /= sum_w;
                sum_x1f1_xC3 /= sum_w;
                sum_x1f1_fB1 /= sum_w;
                sum_x1f1_fB2 /= sum_w;
                sum_x1f1_fB3 /= sum_w;

                sum_f1_xC1 /= sum_w;
                sum_f1_xC2 /= sum_w;
                sum_f1_xC3 /= sum_w;

                sum_x1_fB1 /= sum_w;
                sum_x1_fB2 /= sum_w;
                sum_x1_fB3 /= sum_w;

                // combination parameters
                this.B = B;
                // B and C are stored before the derived quantities, so later cache checks compare
                // against this point.
                this.C = C;

                // ϕ is quadratic in A, so setting ∂ϕ/∂A to zero gives A = (E[F/(x − C)] + E[x/(F −
                // B)] − B·E[x/(x − C)²] − C·E[F/(F − B)²]) / (E[1/(x − C)²] + E[1/(F − B)²]).
                A = (sum_f1_xC1 + sum_x1_fB1 - (B * sum_x1_xC2 + C * sum_f1_fB2)) / ((sum_xC2 + sum_fB2));

                // pϕpB'
                double on = ((sum_xC2 + sum_fB2) * (sum_x1_fB2 - sum_x1_xC2 - 2.0 * C * sum_f1_fB3)
                    - 2.0 * (sum_f1_xC1 + sum_x1_fB1 - B * sum_x1_xC2 - C * sum_f1_fB2) * (sum_fB3));

                // pϕpC'
                double or = ((sum_xC2 + sum_fB2) * (sum_f1_xC2 - sum_f1_fB2 - 2.0 * B * sum_x1_xC3)
                    - 2.0 * (sum_f1_xC1 + sum_x1_fB1 - B * sum_x1_xC2 - C * sum_f1_fB2) * (sum_xC3));

                // p2ϕpB'2
                double pd = (((2.0 * sum_fB3) * (sum_x1_fB2 - sum_x1_xC2 - 2.0 * C * sum_f1_fB3)
                + (sum_xC2 + sum_fB2) * (2.0 * sum_x1_fB3 - 6.0 * C * sum_f1_fB4)
                + (2.0 * sum_fB3) * (2.0 * C * sum_f1_fB3 + sum_x1_xC2 - sum_x1_fB2)
                + (6.0 * sum_fB4) * (B * sum_x1_xC2 + C * sum_f1_fB2 - sum_x1_fB1 - sum_f1_xC1)));

                // p2ϕpBpC
                double pt = ((2.0 * sum_xC3) * (sum_x1_fB2 - sum_x1_xC2 - 2.0 * C * sum_f1_fB3)
                            + -2.0 * (sum_xC2 + sum_fB2) * (sum_x1_xC3 + sum_f1_fB3)
                            + 2.0 * sum_fB3 * (2.0 * B * sum_x1_xC3 + sum_f1_fB2 - sum_f1_xC2));

                // p2ϕpC2
                double px = ((2.0 * sum_xC3) * (sum_f1_xC2 - sum_f1_fB2 - 2.0 * B * sum_x1_xC3)
                        + (sum_fB2 + sum_xC2) * (2.0 * sum_f1_xC3 - 6.0 * B * sum_x1_xC4)
                        + (2.0 * sum_xC3) * (2.0 * B * sum_x1_xC3 + sum_f1_fB2 - sum_f1_xC2)
                        + (6.0 * sum_xC4) * (C * sum_f1_fB2 + B * sum_x1_xC2 - sum_f1_xC1 - sum_x1_fB1));

                // With A = N/D, "on" and "or" are the quotient-rule numerators D·∂N − N·∂D, where
                // ∂D/∂B = 2·sum_fB3 and ∂D/∂C = 2·sum_xC3; hence the division by D².
                dA_dB = on / ((sum_xC2 + sum_fB2) * (sum_xC2 + sum_fB2));
                dA_dC = or / ((sum_xC2 + sum_fB2) * (sum_xC2 + sum_fB2));

                // Differentiating on/D² again gives (D·∂on − 2·on·∂D)/D³, and ∂D = 2·sum_fB3 or
                // 2·sum_xC3 supplies the factor 4. pd, pt and px are the derivatives of "on" with
                // respect to B and to C, and of "or" with respect to C.
                d2A_dB2 = (((sum_xC2 + sum_fB2) * pd - 4.0 * on * (sum_fB3))
                        / ((sum_xC2 + sum_fB2) * (sum_xC2 + sum_fB2) * (sum_xC2 + sum_fB2)));

                d2A_dBdC = (((sum_xC2 + sum_fB2) * pt - 4.0 * on * (sum_xC3))
                        / ((sum_xC2 + sum_fB2) * (sum_xC2 + sum_fB2) * (sum_xC2 + sum_fB2)));

                d2A_dC2 = (((sum_xC2 + sum_fB2) * px - 4.0 * or * (sum_xC3))
                        / ((sum_xC2 + sum_fB2) * (sum_xC2 + sum_fB2) * (sum_xC2 + sum_fB2)));

                // target value

                ϕ = ((sum_x2 + sum_f2) +
                    2.0 * (A * (B * sum_x1_xC2 + C * sum_f1_fB2 - (sum_f1_xC1 + sum_x1_fB1))
                    - B * sum_x1f1_xC1 - C * sum_x1f1_fB1) +

                    (A * A * (sum_xC2 + sum_fB2) + B * B * (sum_x2_xC2) + C * C * sum_f2_fB2));

                // pϕpA
                dϕ_dA = 2.0 * (A * (sum_xC2 + sum_fB2) + B * sum_x1_xC2 + C * sum_f1_fB2 - (sum_f1_xC1 + sum_x1_fB1));

                // pϕpB
                double qd = sum_x1_xC2 - sum_x1_fB2 + (2.0 * C * sum_f1_fB3);
                // qd through ql are shared factors of the B and C derivatives of ϕ, combined below
                // into dϕ_dB, d2ϕ_dB2 and d2ϕ_dBdC.
                double qe = -2.0 * sum_x1_fB3 + 6.0 * C * sum_f1_fB4;
                double qf = 2.0 * sum_x1_xC3 + 2.0 * sum_f1_fB3;
                // qg equals half of dϕ_dA, so it vanishes, up to rounding, at the A computed
                // above; its products with dA_dB, d2A_dB2 and d2A_dBdC therefore contribute almost
                // nothing.
                double qg = A * (sum_xC2 + sum_fB2) + B * sum_x1_xC2 + C * sum_f1_fB2 - (sum_f1_xC1 + sum_x1_fB1);
                double qh = dA_dB * (sum_xC2 + sum_fB2) + 2.0 * A * sum_fB3 + sum_x1_xC2 + 2.0 * C * sum_f1_fB3 - sum_x1_fB2;
                double qi = dA_dC * (sum_xC2 + sum_fB2) + 2.0 * A * sum_xC3 + 2.0 * B * sum_x1_xC3 + sum_f1_fB2 - sum_f1_xC2;
                double qj = B * sum_x2_xC2 + C*C*sum_f2_fB3 - C*sum_x1f1_fB2 - sum_x1f1_xC1;
                double qk = sum_x2_xC2 + 3.0*C*C*sum_f2_fB4 - 2.0*C*sum_x1f1_fB3;
                double ql = 2.0*B*sum_x2_xC3 + 2.0*C*sum_f2_fB3 - sum_x1f1_fB2 - sum_x1f1_xC2;

                // Total derivative that includes A's dependence on B; with qg near zero it equals
                // the partial derivative at fixed A.
                dϕ_dB = 2.0 * (
                    A * A * sum_fB3 + A * qd + dA_dB* qg + qj
                    );

                // p2ϕpB2
                d2ϕ_dB2 = 2.0 * (
                    2.0 * A * dA_dB * sum_fB3 + 3.0 * A * A * sum_fB4 + A * qe + dA_dB * qd + d2A_dB2 * qg + dA_dB * qh + qk
                    );

                // p2ϕpBpC
                d2ϕ_dBdC = 2.0 * (
                    2.0 * A * dA_dC * sum_fB3 + A * qf + dA_dC * qd + d2A_dBdC * qg + dA_dB * qi + ql
                    );

                // pϕpC
                dϕ_dC = 2.0 * (
                    A * A * sum_xC3 + A * (sum_f1_fB2 - sum_f1_xC2 + 2.0 * B * sum_x1_xC3) + dA_dC * (A * (sum_xC2 + sum_fB2) + B * sum_x1_xC2 + C * sum_f1_fB2 - (sum_f1_xC1 + sum_x1_fB1)) + (C * sum_f2_fB2 + B * B * sum_x2_xC3 - B * sum_x1f1_xC2 - sum_x1f1_fB1));


                // The term dA_dC²·(sum_fB2 + sum_xC2) is the curvature contributed by A's
                // dependence on C, in addition to the fixed-A second derivative.
                d2ϕ_dC2 = 2.0 * (3.0 * A * A * sum_xC4
                            + A * (-2.0 * sum_f1_xC3 + 6.0 * B * sum_x1_xC4)
                            + dA_dC * (2.0 * sum_f1_fB2 - 2.0 * sum_f1_xC2 + 4.0 * B * sum_x1_xC3 + 4.0 * A * sum_xC3)
                            + dA_dC * dA_dC * (sum_fB2 + sum_xC2)
                            + d2A_dC2 * (A * (sum_fB2 + sum_xC2) + C * sum_f1_fB2 + B * sum_x1_xC2 - sum_f1_xC1 
                            - sum_x1_fB1) + (sum_f2_fB2 + 3.0 * B * B * sum_x2_xC4 - 2.0 * B * sum_x1f1_xC3));
            }

            /// <summary>
            /// Model in this class's form (A + B·x)/(x − C), whose C is the negative of the outer
            /// class's C.
            /// </summary>
            public static double Fct(double x, double A, double B, double C)
            {
                return (A + B * x) / (x - C);
            }

            /// <summary>
            /// Inverse of Fct: solving y·(x − C) = A + B·x for x gives (A + C·y)/(y − B).
            /// </summary>
            public static double FctInv(double y, double A, double B, double C)
            {
                return (A + C * y) / (y - B);
            }

            /// <summary>
            /// Evaluates the same objective as ϕ directly from the data for any given A, B and C,
            /// without the cached sums. Each sample is weighted by w_i divided by its point's
            /// sample count, and the horizontal residual uses one inverse value per point.
            /// </summary>
            public double ϕ_(double A, double B, double C)
            {
                double sumD = 0;
                double sumw = 0;
                for (int n = 0; n < Length; n++)
                {
                    double wi = w[n];
                    double[] xi = x[n];
                    double Fi = F[n];
                    double xIn = FctInv(Fi, A, B, C);
                    double wiNorm = wi / xi.Length;

                    for (int m = 0; m < xi.Length; m++)
                    {
                        double dx = xi[m];
                        double dF = Fct(dx, A, B, C);
                        sumD += wiNorm * ((dx - xIn) * (dx - xIn) + (Fi - dF) * (Fi - dF));
                        sumw += wiNorm;
                    }
                }
                return sumD / sumw;
            }

            public override string ToString()
            {
                return GetType().Name + ".A=" + A.ToString()
                    + ".B=" + B.ToString()
                    + ".C=" + C.ToString()
                    + ".Length=" + Length.ToString()
                    + ".ϕ=" + ϕ.ToString();
            }
        }

        #endregion
    }
}
