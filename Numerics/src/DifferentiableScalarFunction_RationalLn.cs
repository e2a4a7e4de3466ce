/*
 * Represents the scalar function F(x) = A + sign(x)·B·|x|^C / ln|x|, evaluates it with its first
 * three derivatives, and fits A, B and C to sampled points. For a fixed C, the fit solves a 2×2
 * linear least-squares system for A and B from sums gathered by the nested LeastSquareData. When
 * no C is given, a root search over C_Range first picks C, and the fixed-C fit then runs with it.
 * When the array lengths match, a fit also sets Range from the sample x values. The three
 * parameters are exposed as a double array through IParameterizedObject and are written and read
 * back through keyed serialization.
 */
using Basics;
using System;
using System.ComponentModel;

namespace Numerics
{
    /// <summary>
    /// Logarithmic ration function 
    /// </summary>
    [DisplayName("rational logarithmic")]
    public class DifferentiableScalarFunction_RationalLn : ObjectParameterized, IParameterizedObject, IDifferentiableScalarFunction, IDifferentiableScalarFunctionLeastSquare
    {
        #region Constants

        /// <summary>
        /// Tolerance passed to the root search for C in the two-argument AssignLeastSquareCoeff.
        /// </summary>
        private const double C_eps = 1.0000E-06;
        /// <summary>
        /// Number of parameters (A, B, C). It is the expected array length in the DoubleData and
        /// DoubleActive setters and the size of the unit and activity arrays.
        /// </summary>
        private const Int32 DoubleLength_ = 3;

        #endregion

        #region Fields

        /// <summary>
        /// Additive offset A; Fct returns exactly A where the B-term is zero, e.g. at x = 0 where
        /// sign(x) is 0.
        /// </summary>
        private Double A_;
        /// <summary>
        /// Scale B of the term |x|^C / ln|x|.
        /// </summary>
        private Double B_;
        /// <summary>
        /// Exponent C; the fits keep it inside C_Range, [0.01, 0.99].
        /// </summary>
        private Double C_;

        #endregion

        #region Construction

        /// <summary>
        /// Parameter-free constructor
        /// </summary>
        public DifferentiableScalarFunction_RationalLn()
            { }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="From">From -- to be cloned</param>
        public DifferentiableScalarFunction_RationalLn(DifferentiableScalarFunction_RationalLn From)
            : base((ObjectParameterized)From)
        {
            // Range is taken from a clone of the source range, so later changes to From.Range do
            // not reach this copy through that object.
            Range = ((ICloneable)From.Range).Clone() as IRangeScalar;

            // Only the three parameters are copied here; the base constructor handles the
            // ObjectParameterized state.
            A_ = From.A_;
            B_ = From.B_;
            C_ = From.C_;
        }

        /// <summary>
        /// Least-square constructor
        /// </summary>
        /// <param name="x">x-coordinate array</param>
        /// <param name="F_x">F( x ) value array</param>
        public DifferentiableScalarFunction_RationalLn(Double[] x, Double[] F_x)
            : this()
        {
            // The two-argument fit also chooses C, so the new object holds A, B and C fitted to
            // the points.
            AssignLeastSquareCoeff(x, F_x);
        }

        /// <summary>
        /// Least-square constructor with fixed C_x-coordinate
        /// </summary>
        /// <param name="x">x-coordinate array</param>
        /// <param name="F_x">F( x ) value array</param>
        /// <param name="C">C_x-coordinate to be fixed</param>
        public DifferentiableScalarFunction_RationalLn(Double[] x, Double[] F_x, Double C)
            : this()
        {
            // C is moved into C_Range by the fit before use, so the stored C can differ from the
            // argument.
            AssignLeastSquareCoeff(x, F_x, C);
        }

        #endregion

        #region ISerializable Member

        //---------------------------------------------------------------------------
        // GetObjectData
        //---------------------------------------------------------------------------

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // The keys become prefix_0 … prefix_4. For example, prefix "F" gives "F_0" for the
            // base data and "F_1" to "F_4" for A, B, C and Range; SetObjectData must use the same
            // numbering.
            prefix += "_";

            // Data

            base.GetObjectData(prefix + 0.ToString(), info, context);

            info.AddValue(prefix + 1.ToString(), A_);
            info.AddValue(prefix + 2.ToString(), B_);
            info.AddValue(prefix + 3.ToString(), C_);
            info.AddValue(prefix + 4.ToString(), Range_);
        }

        //---------------------------------------------------------------------------
        // SetObjectData
        //---------------------------------------------------------------------------

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Must match the key layout written by GetObjectData: base, then A, B, C, Range.
            prefix += "_";

            // Data

            base.SetObjectData(prefix + 0.ToString(), info, context);

            // The read order mirrors GetObjectData; a changed index on either side breaks
            // round-tripping.
            A_ = info.GetDouble(prefix + 1.ToString());
            B_ = info.GetDouble(prefix + 2.ToString());
            C_ = info.GetDouble(prefix + 3.ToString());
            // Assigns the backing field directly, so the value read is kept as is rather than
            // rebuilt through the Range setter.
            Range_ = info.GetValue(prefix + 4.ToString(), typeof(IRangeScalar)) as IRangeScalar;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Assigns parameters coefficents using least-square technique
        /// </summary>
        /// <param name="x">x-coordinate array</param>
        /// <param name="F">F( x ) value array</param>
        /// <param name="C">C-coordinate to be fixed</param>
        public Double AssignLeastSquareCoeff(Double[] x, Double[] F, Double C)
        {
            // The fixed C is replaced by the point of C_Range nearest to it; e.g. C = 1.5 becomes
            // 0.99.
            C = C_Range.Nearest(C);

            if (x.Length != F.Length)
            {
                // If ExceptionRequest returns instead of throwing, the parameters are set to NaN
                // and NaN is returned as the error measure.
                ExceptionRequest("DifferentiableScalarFunction_RationalLn.AssignLeastSquareCoeff: Array size mismatch, " + 
                    "x.Length = " + x.Length.ToString() + ", " +
                    "F_x.Length= " + F.Length.ToString() + " (" +
                    "C = " + C.ToString() + ").");

                A = Double.NaN;
                B = Double.NaN;
                this.C = C;

                return Double.NaN;
            }

            // The sums are built with the clamped C, so A and B are optimal for the C actually
            // stored.
            LeastSquareData lsd = new LeastSquareData(x, F, C);
            this.C = C;

            // The residual is multiplied by ln x, which makes it linear in A and B: minimise
            // Σ(F·ln x − A·ln x − B·x^C)². Setting the derivatives to zero gives A·Σln² +
            // B·Σx^C·ln = ΣF·ln² and A·Σx^C·ln + B·Σx^2C = ΣF·x^C·ln. Cramer's rule on this system
            // yields B.
            B = (lsd.sum_D_dC_lnd * lsd.sum_lnd2 - lsd.sum_D_lnd2 * lsd.sum_dC_lnd) / (lsd.sum_dC2 * lsd.sum_lnd2 - lsd.sum_dC_lnd * lsd.sum_dC_lnd);
            // Back-substitutes B into the first normal equation to obtain A.
            A = (lsd.sum_D_lnd2 - B * lsd.sum_dC_lnd) / lsd.sum_lnd2;

            // Relative error at each sample. For example, Fct(x) = 1.05 against F = 1 gives 0.05;
            // a zero F value makes its entry infinite.
            Double[] dF = x.Convert((dx, ix) => Fct(dx) / F[ix] - 1);

            var dF_ = new ArrayStatistics(dF);

            // The valid range is the span of the sample x values, widened by half and then
            // restricted by the given bounds.
            Range = x.ToRange().WidenRelative(0.5).Restrict(0.0001, 0.9999);

            // The returned fit quality is the mean absolute relative error plus twice its standard
            // deviation.
            return dF_.AbsAve + 2.0 * dF_.StdDev;
        }

        /// <summary>
        /// Assigns parameters coefficents using least-square technique
        /// </summary>
        /// <param name="x">x-coordinate array</param>
        /// <param name="F">F( x ) value array</param>
        public Double AssignLeastSquareCoeff(Double[] x, Double[] F)
        {
            // Same error handling as the fixed-C overload, except that C is also set to NaN
            // because none was chosen.
            if (x.Length != F.Length)
            {
                ExceptionRequest("DifferentiableScalarFunction_RationalLn.AssignLeastSquareCoeff: Array size mismatch, " +
                    "x.Length = " + x.Length.ToString() + ", " +
                    "F_x.Length= " + F.Length.ToString() + ".");

                A = Double.NaN;
                B = Double.NaN;
                this.C = Double.NaN;

                return Double.NaN;
            }

            // One accumulator object is reused on every evaluation of the root function; Assign
            // resets its sums each time.
            LeastSquareData lsd = new LeastSquareData();

            BisectorScalar bis = new BisectorScalar(Cx =>
            {
                // Recomputes all sums for the trial exponent Cx.
                lsd.Assign(x, F, Cx);

                // This expression is the condition d/dC Σ(F·ln x − A·ln x − B·x^C)² = 0. A is
                // eliminated through the first normal equation, the result is multiplied by Σln²,
                // and B's numerator and denominator are multiplied out so no division occurs.
                return (lsd.sum_D_dC_lnd2 * lsd.sum_lnd2 - lsd.sum_D_lnd2 * lsd.sum_dC_lnd2) *
                        (lsd.sum_dC2 * lsd.sum_lnd2 - lsd.sum_dC_lnd * lsd.sum_dC_lnd) +
                    (lsd.sum_dC_lnd * lsd.sum_dC_lnd2 - lsd.sum_dC2_lnd * lsd.sum_lnd2) *
                        (lsd.sum_D_dC_lnd * lsd.sum_lnd2 - lsd.sum_D_lnd2 * lsd.sum_dC_lnd);
            }, C_eps);

            // C is searched between C_Range.Min and C_Range.Max, i.e. 0.01 and 0.99.
            Double C = bis.solve(C_Range.Min, C_Range.Max);

            // The final A, B, the returned error measure and Range all come from the fixed-C fit
            // at the found C.
            return AssignLeastSquareCoeff(x, F, C);
        }

        /// <summary>
        /// Accumulates the sums for the ln-weighted least-squares system. In the names, D is the
        /// data value F, dC is x^C, lnd is ln x, and a trailing 2 means squared.
        /// </summary>
        private class LeastSquareData
        {
            /// <summary>
            /// Exponent the sums were last built for; NaN until Assign runs.
            /// </summary>
            public Double C;
            public Double sum_D_lnd2;
            public Double sum_D_dC_lnd;
            public Double sum_D_dC_lnd2;
            public Double sum_dC_lnd;
            public Double sum_dC_lnd2;
            public Double sum_dC2;
            public Double sum_dC2_lnd;
            public Double sum_lnd2;

            public LeastSquareData()
            {
                C = Double.NaN;

                sum_D_lnd2 = 0.0;
                sum_D_dC_lnd = 0.0;
                sum_D_dC_lnd2 = 0.0;
                sum_dC_lnd = 0.0;
                sum_dC_lnd2 = 0.0;
                sum_dC2 = 0.0;
                sum_dC2_lnd = 0.0;
                sum_lnd2 = 0.0;
            }

            public LeastSquareData(Double[] x, Double[] F, Double C)
            {
                Assign(x, F, C);
            }

            /// <summary>
            /// Clears every sum before accumulating, which is what allows one instance to be reused
            /// across many trial exponents.
            /// </summary>
            public void Assign(Double[] x, Double[] F, Double C)
            {
                this.C = C;

                sum_D_lnd2 = 0.0;
                sum_D_dC_lnd = 0.0;
                sum_D_dC_lnd2 = 0.0;
                sum_dC_lnd = 0.0;
                sum_dC_lnd2 = 0.0;
                sum_dC2 = 0.0;
                sum_dC2_lnd = 0.0;
                sum_lnd2 = 0.0;

                // Only the common length is used, so extra entries in the longer array are
                // ignored.
                Int32 N = Math.Min(x.Length, F.Length);

                Double d_lnd;
                Double d_lnd2;
                Double d_dC;
                Double d;
                Double D;

                for (Int32 i = 0; i < N; i++)
                {
                    d = x[i];
                    D = F[i];

                    // ln x is taken directly, so a non-positive x gives NaN or −∞ and that
                    // propagates into every sum.
                    d_lnd = Math.Log(d);
                    d_lnd2 = d_lnd * d_lnd;
                    // x^C is the only factor that depends on the trial exponent.
                    d_dC = Math.Pow(d, C);

                    sum_lnd2 += d_lnd2;
                    sum_dC_lnd += d_dC * d_lnd;
                    sum_dC_lnd2 += d_dC * d_lnd2;
                    sum_dC2 += d_dC * d_dC;
                    sum_dC2_lnd += d_dC * d_dC * d_lnd;

                    sum_D_dC_lnd += D * d_dC * d_lnd;
                    sum_D_dC_lnd2 += D * d_dC * d_lnd2;
                    sum_D_lnd2 += D * d_lnd2;
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Least-square minimum number of points
        /// </summary>
        public Int32 NumberOfLeastSquarePointsMin
            { get { return 3; } }

        /// <summary>
        /// parameter A
        /// </summary>
        public Double A
        {
            // Plain accessor; setting A does not update Range or any other state.
            get { return A_; }
            set { A_ = value; }
        }

        /// <summary>
        /// parameter B
        /// </summary>
        public Double B
        {
            get { return B_; }
            set { B_ = value; }
        }

        /// <summary>
        /// parameter C
        /// </summary>
        public Double C
        { 
            get { return C_; }
            set { C_ = value; }
        }

        /// <summary>
        /// Evaluation of derivative
        /// </summary>
        /// <param name="x">Argument</param>
        /// <param name="j">Index of derivative, j = 0 ... NumDifferentiableMax</param>
        public Double Fct(Double x, Int32 j)
        {
            // Evaluation uses t = |x|; sign(x) restores the odd part. For x = 0 the sign is 0, so
            // the value reduces to A.
            Double sign = Math.Sign(x);
            Double abs = Math.Abs(x);
            Double xCn = Math.Pow(abs, C);
            Double ln_x = Math.Log(abs);
            // v is the B-term at t. With B = 1, C = 0.6667 and x = e, ln t = 1 and v ≈ e^0.6667 ≈
            // 1.948.
            Double v = B * xCn / ln_x;

            if (j == 0)
                return A + sign * v;

            // Odd in x: for negative x the value is A - B|x|^C/ln|x|, so even-order derivatives of
            // the B-term are multiplied by the sign of x, odd-order ones are not. Derivatives are
            // taken on v(|x|) = B |x|^C / ln|x|; here dv = v (C - 1/ln x) / x.
            Double dv = -(-C + 1.0 / ln_x) * v / abs; 

            if (j == 1)
                return dv;

            // Product-rule derivative of dv = (C − 1/ln t)·v/t. It uses d/dt(−1/ln t) = 1/(t·ln²
            // t), which yields the extra 1/ln² term.
            Double dv2 = -(-C + 1.0 / ln_x) * dv / abs + (-C + 1.0 / ln_x + 1.0 / (ln_x * ln_x)) * v / (abs * abs);

            if (j == 2)
                return sign * dv2;

            // Third derivative obtained by differentiating dv2 in the same way; like dv it carries
            // no sign factor.
            Double dv3 = -(-C + 1.0 / ln_x) * dv2 / abs + 2.0 * (-C + 1.0 / ln_x + 1.0 / (ln_x * ln_x)) * dv / (abs * abs)
                - (-2.0 * C + 2.0 / ln_x + 3.0 / (ln_x * ln_x) + 2.0 / (ln_x * ln_x * ln_x)) * v / (abs * abs * abs);

            if (j == 3)
                return dv3;

            // Orders above NumDiffMax (3) are returned as 0.
            return 0.0;
        }

        /// <summary>
        /// Evaluation
        /// </summary>
        /// <param name="x">Argument</param>
        public Double Fct(Double x)
        {
            // Same formula as Fct(x, 0). With A = 0, B = 1, C = 0.6667, x = −e gives −1.948 and x
            // = e gives 1.948.
            Double sign = Math.Sign(x);
            x = Math.Abs(x);

            return A + sign * B * Math.Pow(x, C) / Math.Log(x);
        }

        /// <summary>
        /// Evaluation of array
        /// </summary>
        /// <param name="x">Arguments</param>
        /// <param name="jMax">Maximal index of derivative</param>
        public Double[] Fcts(Double x, Int32 jMax)
        {
            // A negative jMax returns an empty array. Otherwise the array holds orders 0 … jMax,
            // and entries above 3 are 0.
            if (jMax < 0)
                return new Double[0];

            return new Double[jMax + 1].Assign(ix => Fct(x, ix));
        }

        /// <summary>
        /// Maximum order of differentiability
        /// </summary>
        public Int32 NumDiffMax
            { get { return 3; } }

        /// <summary>
        /// Range where valid
        /// </summary>
        public IRangeScalar Range
        {
            get { return Range_; }
            // The setter stores a new RangeScalar built from the given value rather than the
            // passed object itself.
            set { Range_ = new RangeScalar(value); }
        }
        private IRangeScalar Range_ = RangeScalar.NegInf2PosInf;

        /// <summary>
        /// Range of C-function
        /// </summary>
        private readonly IRangeScalar C_Range = new RangeScalar(0.01, 0.99);

        /// <summary>
        /// Inverse function
        /// </summary>
        public IDifferentiableScalarFunction Inverse
        {
            get
            {
                // Five sample nodes in [0.001, 0.999], where ln x is negative and nonzero.
                Double[] x = new RangeScalar(0.001, 0.999).ToNodes(5); // Test-nodes
                Double[] F = x.Convert(dx => Fct(dx));

                // The inverse gets this function together with a polynomial built from the (F, x)
                // pairs, that is, x expressed in terms of F.
                var res = new DifferentiableScalarFunction_Inverse((IDifferentiableScalarFunction)this, new Polynomial(F, x, 2));
                // The inverse's range is this function's Range mapped through Fct.
                res.Range = Range.Map(Fct, 2);

                return res;
            }
        }
        #endregion

        #region IParameterizedObject

        /// <summary>
        /// Gets or sets data as double values
        /// </summary>
        Double[] IParameterizedObject.DoubleData
        {
            // A new array is returned on each call, so changing it leaves A, B and C unchanged.
            get { return new Double[] { A_, B_, C_ }; }

            set
            {
                // If ExceptionRequest returns, the setter leaves the parameters unchanged.
                if (value == null)
                                  {
                    ExceptionRequest("DifferentiableScalarFunction_RationalLn.set_DoubleData: Value cannot be null.");
                 return; }

                if (value.Length != DoubleLength_)
                                            {
                    ExceptionRequest("DifferentiableScalarFunction_RationalLn.set_DoubleData: Size mismatch, " +
                        "value.Length = " + value.Length + ", expected Lenth = " + DoubleLength_ + ".");
                return; }

                // Element order is A, B, C, matching DoubleName.
                A_ = value[0];
                B_ = value[1];
                C_ = value[2];
            }
        }

        /// <summary>
        /// Gets or sets activity of DoubleData
        /// </summary>
        Boolean[] IParameterizedObject.DoubleActive
        {
            // Returns the stored array itself, so writes to its elements change the activity flags
            // directly.
            get { return Active_; }

            set
            {
                if (value == null)
                                  {
                    ExceptionRequest("DifferentiableScalarFunction_RationalLn.set_DoubleActive: Value cannot be null.");
                return; }

                if (value.Length != DoubleLength_)
                                            {
                    ExceptionRequest("DifferentiableScalarFunction_RationalLn.set_DoubleActive: Parameter array size mismatch, " +
                        "value.Length = " + value.Length.ToString() + ", " +
                        "expected length = " + DoubleLength_.ToString() + ".");
                return; }
                // The passed array is stored by reference, and later changes by the caller are
                // seen here.
                Active_ = value;
            }
        }
        /// <summary>
        /// Starts as three false flags.
        /// </summary>
        private Boolean[] Active_ = new Boolean[DoubleLength_];

        /// <summary>
        /// Gets names of the double data
        /// </summary>
        String[] IParameterizedObject.DoubleName
            { get { return new String[] { "A", "B", "C" }; } }

        /// <summary>
        /// Gets data descriptions
        /// </summary>
        String[] IParameterizedObject.DoubleDataDescription =>
            new String[] { "Parameter A\nF( x ) = (A + B x^C) / ln(x)", "Parameter B\nF( x ) = (A + B x^C) / ln(x)", "Parameter C\nF( x ) = (A + B x^C) / ln(x)" };

        /// <summary>
        /// Gets physical unit of the data
        /// </summary>
        IUnitId[] IParameterizedObject.DoubleUnitId
            { get { return new IUnitId[DoubleLength_].AssignConst(UnitId.NoneSiOnly); } }

        /// <summary>
        /// No bounds are reported for any parameter, although the fits keep C inside C_Range.
        /// </summary>
        IRangeScalar[] IParameterizedObject.DoubleRange
        { get { return new IRangeScalar[] { RangeScalar.NegInf2PosInf, RangeScalar.NegInf2PosInf, RangeScalar.NegInf2PosInf } ; } }

        /// <summary>
        /// Gets data length
        /// </summary>
        Int32 IParameterizedObject.DoubleLength
            { get { return DoubleLength_; } }

        /// <summary>
        /// Default values: A = 0, B = 1, C = 0.6667, with C inside C_Range.
        /// </summary>
        void IParameterizedObject.DataDefault()
        {
            A_ = 0;
            B_ = 1;
            C_ = 0.6667;
        }

        #endregion

        #region ICloneable Member

        /// <summary>
        /// Clone
        /// </summary>
        public virtual Object Clone()
            { return new DifferentiableScalarFunction_RationalLn(this); }

        #endregion

        #region Object Member

        /// <summary>
        /// Conversion to string
        /// </summary>
        public override String ToString()
            { return base.ToString() + ".A=" + A.ToString() + ".B=" + B.ToString() + ".C=" + C.ToString(); }

        #endregion
    }
}
