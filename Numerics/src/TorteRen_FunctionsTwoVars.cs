namespace Numerics
{
    using System;
    using Basics;

    /// <summary>
    /// <para>Models a derivable linear scalar function with 1 parameter y = F(x) = 1 - A + A x.</para>
    /// <para>The following boundaries are defined: x &isin; [0,1]^1, y &isin; [0,1]^1.</para>
    /// </summary>
    public class DifferentiableScalarFunction_1_Linear : 
        ObjectParameterized, IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction, IRecurSerializable
    {
        /// <summary>
        /// <para>Constructor for 'DifferentiableScalarFunction_1_Linear'.</para>
        /// </summary>
        public DifferentiableScalarFunction_1_Linear()
        {
            A_ = 1.0;
        }

        /// <summary>
        /// <para>Copy constructor for 'DifferentiableScalarFunction_1_Linear'.</para>
        /// </summary>
        /// <param name="From">Instance to be copied.</param>
        public DifferentiableScalarFunction_1_Linear(DifferentiableScalarFunction_1_Linear From)
            : base(From)
        {
            // The Range setter replaces a null source range with Zero2One. A cloned range keeps
            // the two instances independent.
            Range = From.Range.CloneSmart(); // use 'RangeScalar.Zero2One' for reasonability
            A_ = From.A_;
        }

        /// <summary>
        /// <para>Constructor for 'DifferentiableScalarFunction_1_Linear'.</para>
        /// </summary>
        /// <param name="x"><para>x-values of points to fit.</para>
        /// <para>'LeastSquareCoefficientsAssign(x, F_x)' is called.</para></param>
        /// <param name="F_x"><para>f(x)-values of points to fit.</para></param>
        public DifferentiableScalarFunction_1_Linear(double[] x, double[] F_x) : this()
        {
            AssignLeastSquareCoeff(x, F_x);
        }

        /// <summary>
        /// <para>Adds object data to <paramref name="info"/>.</para>
        /// </summary>
        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // The suffix "_" plus index numbers build keys like "p_0", "p_1", so nested objects
            // get their own key space. SetObjectData must read the same indices in the same order.
            prefix += "_";
            // Index 0 is kept for the base class, so this class's own values start at 1.
            base.GetObjectData(prefix + 0, info, context);
            info.AddValue(prefix + 1, A_);
            info.AddValue(prefix + 2, Range_);
        }

        /// <summary>
        /// <para>Assigns object data by values of <paramref name="info"/>.</para>
        /// </summary>
        /// <seealso cref="IRecurSerializable.GetObjectData(string, ISerializationInfo, IStreamingContext)"/>
        /// <param name="prefix"><inheritdoc cref="IRecurSerializable.GetObjectData(String, ISerializationInfo, IStreamingContext)" path="//param[@name= 'prefix']"/></param>
        /// <param name="info"><inheritdoc cref="IRecurSerializable.GetObjectData(String, ISerializationInfo, IStreamingContext)" path="//param[@name= 'info']"/></param>
        /// <param name="context"><inheritdoc cref="IRecurSerializable.GetObjectData(String, ISerializationInfo, IStreamingContext)" path="//param[@name= 'context']"/></param>
        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // The keys must match GetObjectData exactly: 0 for the base, 1 for A, 2 for the range.
            prefix += "_";
            base.SetObjectData(prefix + 0, info, context);
            A_ = info.GetDouble(prefix + 1);
            // This assigns the field directly and skips the Range setter, so a missing or mistyped
            // entry leaves a null range instead of the Zero2One default.
            Range_ = info.GetValue(prefix + 2, typeof(IRangeScalar)) as IRangeScalar;
        }

        /// <summary>
        /// <para>Assigns coefficients by least square fit.</para>
        /// </summary>
        /// <param name="x"><para>x-values of points to fit.</para>
        /// 'x[i]' == 'preimage[i, j]' with 'j=0'.</param>
        /// <param name="F"><para>F(x)-values of points to fit.</para></param>
        /// <returns><para>Returns 'Double.NaN' if <paramref name="x"/> and <paramref name="F"/> are of different lengths.</para>
        /// Otherwise '0.0'.</returns>
        public double AssignLeastSquareCoeff(double[] x, double[] F)
        {
            // Mismatched lengths cannot be paired point by point. If ExceptionRequest returns, A
            // becomes NaN and NaN is returned.
            if (x.Length != F.Length)
            {
                ExceptionRequest(
                    @"DifferentiableScalarFunction_1_Linear.AssignLeastSquareCoeff: " +
                    @"Array size mismatch, x.Length = " + x.Length.ToString() + 
                    @", F_x.Length= " + F.Length.ToString() + ".");
                A = Double.NaN;
                return Double.NaN;
            }

            // Empty input falls through to A = 0, which makes F(x) = 1 for every x.
            int iLen = x.Length;
            if (0 < iLen)
            {
                double nominator = 0.0,
                    denominator = 0.0;
                double xi, Fi;

                // The sums use the single basis term (x - 1) and the shifted target (F - 1), since
                // F(x) - 1 depends only on A times (x - 1). Every curve of this family passes
                // through (1, 1).
                for (int i = 0; i < iLen; i++)
                {
                    Fi = F[i];
                    xi = x[i];
                    nominator += (Fi - 1.0) * (xi - 1.0);
                    // Points at x = 1 add nothing to the denominator. If every x is 1, the
                    // division is 0/0 and gives NaN rather than throwing.
                    denominator += (1.0 - xi) * (1.0 - xi);
                }
                // Example with one point x = 0, F = 0.5: the numerator is (0.5 - 1)(0 - 1) = 0.5,
                // the denominator is 1, so A = 0.5.
                A = nominator / denominator;
            }
            else
                A = 0.0;

           return 0.0;
        }

        /// <summary>
        /// <para>Returns the minimum number of parameters of scalar function
        ///  allowed for least square fits (LSqF).</para>
        /// </summary>
        public int NumberOfLeastSquarePointsMin
        {
            get
            {
                // One coefficient, so one point is the least count for a fit.
                return 1;
            }
        }

        /// <summary>
        /// <para>Coefficient of y = F(x) = 1 - A + A x.</para>
        /// </summary>
        public double A
        {
            get
            {
                return A_;
            }
            set
            {
                A_ = value;
            }
        }

        /// <summary>
        /// <para>Product term prefactor of y = F(x) = 1 - A + A x.</para>
        /// </summary>
        private double A_;

        /// <summary>
        /// <para>Evaluation of function.</para>
        /// </summary>
        /// <param name="x">x instance.</param>
        /// <returns>f(x).</returns>
        /// <param name="j"><inheritdoc cref="IDifferentiableScalarFunction.Fct(Double, Int32)" path="//param[@name='j']"/></param>
        public double Fct(
            double x,
            int j)
        {
            // A negative derivative order has no meaning and yields NaN.
            if (j < 0)
                return Double.NaN;

            switch (j)
            {
                // 1 - A (1 - x) is the same as 1 - A + A x, written with one multiplication fewer.
                case 0: return 1.0 - A * (1.0 - x);
                case 1: return A;
            }
            // Orders 2 and above are zero for a linear function.
            return 0.0;
        }

        /// <summary>
        /// <para>Evaluation of function.</para>
        /// </summary>
        /// <param name="x">x instance.</param>
        /// <returns><para>f(x).</para></returns>
        public double Fct(double x)
        {
            return 1.0 - A * (1.0 - x);
        }

        /// <summary>
        /// <para>Number of derivatives possibile.</para>
        /// </summary>
        public int NumDiffMax
        {
            get { return Int32.MaxValue; }
        }

        /// <summary>
        /// <para>Retrieves multiple evaluations of a function and its derivatives.</para>
        /// </summary>
        /// <param name="x">x instance.</param>
        /// <param name="jMax">Maximum derivative order.</param>
        /// <returns><para>Array of functuiuon eval0uation 'f(x), ..., f_[jMax](x)'.</para></returns>
        public double[] Fcts(double x, int jMax)
        {
            // A negative order yields an empty array, not null.
            if (jMax < 0)
                return new double[0];

            double[] values = new double[jMax + 1];
            values[0] = 1.0 - A * (1.0 - x);
            // Entries of order 2 and above stay at the array's default 0, which is their true
            // value for a linear function.
            if (jMax < 1)
                return values;
            values[1] = A;
            if (jMax < 2)
                return values;

            return values;
        }

        /// <summary>
        /// <para>Range of validity for argument 'x'.</para>
        /// </summary>
        public IRangeScalar Range
        {
            get { return Range_; }
            set
            {
                // Null falls back to a fresh copy of Zero2One, so Range is never null after the
                // setter runs.
                if (value == null)                                   
                    value = RangeScalar.Zero2One.CloneSmart<IRangeScalar>();
                Range_ = value;
            }
        }

        /// <summary>
        /// <para>Stores 'RangeScalar.Zero2One'.</para>
        /// </summary>
        private IRangeScalar Range_ = RangeScalar.Zero2One.CloneSmart<IRangeScalar>();

        /// <summary>
        /// <para>Retrieves the inverse of the instance, if defined.</para>
        /// </summary>
        /// <exception cref="NumericsException">Generic Exception.</exception>
        /// <returns><para>The inverse if available.</para>
        /// <para>Otherwise 'null' is returned, but it does not i<see langword="mpl"/> that the function function is not invertible.</para></returns>
        public IDifferentiableScalarFunction Inverse
        {
            get
            {
                // For A = 0 the function is the constant 1. This branch avoids 1 / 0 and returns
                // the identity.
                if(A_ == 0.0)
                    return new DifferentiableScalarFunction.Identity();
                else
                    return new DifferentiableScalarFunction_1_Linear() { A = 1.0 / A };
            }
        }

        /// <summary>
        /// <para>Cloning via copy constructor.</para>
        /// </summary>
        /// <returns><para>Clo9ned object.</para></returns>
        public virtual object Clone()
        {
            return new DifferentiableScalarFunction_1_Linear(this);
        }

        /// <summary>
        /// <para>Fibst part of 'ToString()'.</para>
        /// </summary>
        /// <returns><para>String representation.</para></returns>
        public override string ToString()
        {
            // The output is the base text followed by ".A=" and the value in the current culture's
            // number format.
            return base.ToString() + ".A=" + A.ToString();
        }
    }

    /// <summary>
    /// <para>Models a derivable quadratic polynomial with 2 parameters y = F(x) = 1 - A - B + x (A + B x).</para>
    /// <para>The following bounds are set: x &isin; [0,1]^1, y &isin; [0,1]^1.</para>
    /// </summary>
    public class DifferentiableScalarFunction_1_Quadratic : ObjectParameterized,
        IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction, IRecurSerializable
    {
        /// <summary>
        /// <para>Constructor for 'DifferentiableScalarFunction_1_Quadratic'.</para>
        /// </summary>
        public DifferentiableScalarFunction_1_Quadratic()
        {
            // A = 1, B = 0 makes F(x) = x, the identity.
            A_ = 1.0;
            B_ = 0.0;
        }

        /// <summary>
        /// <para>Copy constructor for 'DifferentiableScalarFunction_1_Quadratic'.</para>
        /// </summary>
        /// <param name="From">Instnae to be copied.</param>
        public DifferentiableScalarFunction_1_Quadratic(DifferentiableScalarFunction_1_Quadratic From)
            : base(From)
        {
            // The Range setter replaces a null source range with Zero2One.
            Range = From.Range.CloneSmart(); // use 'RangeScalar.Zero2One' for reasonability
            A_ = From.A_;
            B_ = From.B_;
        }

        /// <summary>
        /// <para>Constructor for 'DifferentiableScalarFunction_1_Quadratic'.</para>
        /// </summary>
        /// <param name="x"><para>x-values of points to fit.</para>
        /// <para>'LeastSquareCoefficientsAssign(x, F_x)' is called.</para></param>
        /// <param name="F_x"><para>f(x)-values of points to fit.</para></param>
        public DifferentiableScalarFunction_1_Quadratic(double[] x, double[] F_x) : this()
        {
            AssignLeastSquareCoeff(x, F_x);
        }

        /// <summary>
        /// <para>Adds object data to <paramref name="info"/>.</para>
        /// </summary>
        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Index layout: 0 is the base, 1 is A, 2 is B, 3 is the range. SetObjectData must use
            // the same layout.
            prefix += "_";
            base.GetObjectData(prefix + 0, info, context);
            info.AddValue(prefix + 1, A_);
            info.AddValue(prefix + 2, B_);
            info.AddValue(prefix + 3, Range_);
        }

        /// <summary>
        /// <para>Assigns object data by values of <paramref name="info"/>.</para>
        /// </summary>
        /// <seealso cref="IRecurSerializable.GetObjectData(string, ISerializationInfo, IStreamingContext)"/>
        /// <param name="prefix"><inheritdoc cref="IRecurSerializable.GetObjectData(String, ISerializationInfo, IStreamingContext)" path="//param[@name= 'prefix']"/></param>
        /// <param name="info"><inheritdoc cref="IRecurSerializable.GetObjectData(String, ISerializationInfo, IStreamingContext)" path="//param[@name= 'info']"/></param>
        /// <param name="context"><inheritdoc cref="IRecurSerializable.GetObjectData(String, ISerializationInfo, IStreamingContext)" path="//param[@name= 'context']"/></param>
        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0, info, context);
            A_ = info.GetDouble(prefix + 1);
            B_ = info.GetDouble(prefix + 2);
            // This assigns the field directly, so a missing entry gives a null range, not
            // Zero2One.
            Range_ = info.GetValue(prefix + 3, typeof(IRangeScalar)) as IRangeScalar;
        }

        /// <summary>
        /// <para>Assigns coefficients by least square fit.</para>
        /// </summary>
        /// <param name="x"><para>x-values of points to fit.</para>
        /// 'x[i]' == 'preimage[i, j]' with 'j=0'.</param>
        /// <param name="F"><para>F(x)-values of points to fit.</para></param>
        /// <returns><para>Returns 'Double.NaN' if <paramref name="x"/> and <paramref name="F"/> are of different lengths.</para>
        /// Otherwise '0.0'.</returns>
        public double AssignLeastSquareCoeff(double[] x, double[] F)
        {
            // If ExceptionRequest returns, only A is set to NaN; B keeps its previous value.
            if (x.Length != F.Length)
            {
                ExceptionRequest(
                    @"DifferentiableScalarFunction_1_Quadratic.AssignLeastSquareCoeff: " +
                    @"Array size mismatch, x.Length = " + x.Length.ToString() +
                    @", F_x.Length= " + F.Length.ToString() + ".");
                A = Double.NaN;
                return Double.NaN;
            }

            // Empty input sets A = B = 0, so F(x) = 1.
            int iLen = x.Length;
            if (0 < iLen)
            {
                double _xi, _F_xi,
                    i_x = 0.0, i_x2, i_x3 = 0.0,
                    F_x = 0.0, F_x_x = 0.0, F_x_x2 = 0.0,
                    x2_x = 0.0, x2_x2 = 0.0,
                    nmnc_C, p_p, d_d;
                // F(x) - 1 = A (x - 1) + B (x^2 - 1), so the fit is linear least squares in the
                // bases u = x - 1 and v = x^2 - 1 against r = F - 1. The loop gathers the raw
                // power sums they expand into.
                for (int i = 0; i < iLen; i++)
                {
                    _F_xi = F[i];
                    _xi = x[i];
                    i_x2 = _xi * _xi;
                    F_x += _F_xi;
                    F_x_x += _F_xi * _xi;
                    F_x_x2 += _F_xi * i_x2;
                    i_x += _xi;
                    x2_x += i_x2;
                    x2_x2 += i_x2 * i_x2;
                    i_x3 += i_x2 * _xi;
                }

                // p_p = sum u^2 = n - 2 sum x + sum x^2.
                p_p = iLen - 2.0 * i_x + x2_x;
                // d_d = sum u v = n - sum x - sum x^2 + sum x^3. denC_nC holds the same value.
                d_d = iLen - i_x - x2_x + i_x3;
                // nmnc_1 = sum u r and nmnc_C = sum v r, each expanded into power sums.
                double nmnc_1 = iLen - i_x - F_x + F_x_x;
                    nmnc_C = iLen - x2_x - F_x + F_x_x2;
                double denC_nC = iLen - i_x - x2_x + i_x3;
                // denC_pC = sum v^2 = n - 2 sum x^2 + sum x^4.
                double denC_pC = iLen - 2.0 * x2_x + x2_x2;
                
                // This is Cramer's rule on the 2x2 normal equations, with both numerator and
                // denominator negated. The denominator equals d^2 - p q, the negative Gram
                // determinant. It is zero when all x values coincide, and then A and B become NaN
                // or infinite.
                A = (nmnc_C * denC_nC - nmnc_1 * denC_pC) /
                    (denC_nC * d_d - denC_pC * p_p);

                // B uses the same denominator as A, so both become non-finite together when the
                // points are degenerate.
                B = (nmnc_1 * d_d - nmnc_C * p_p) /
                    (denC_nC * d_d - denC_pC * p_p);
            }
            else
            {
                A = 0.0;
                B = 0.0;
            }

            return 0.0;
        }

        /// <summary>
        /// <para>Returns the minimum number of parameters of scalar function
        ///  allowed for least square fits (LSqF).</para>
        /// </summary>
        public int NumberOfLeastSquarePointsMin
        {
            get
            {
                // Two coefficients, so two points are the least count for a fit.
                return 2;
            }
        }

        /// <summary>
        /// <para>Product term prefactor of y = F(x) = 1 - A - B + x (A + B x).</para>
        /// </summary>
        public double A
        {
            get
            {
                return A_;
            }
            set
            {
                A_ = value;
            }
        }

        /// <summary>
        /// <para>Stores <see cref="A"/>.</para>
        /// </summary>
        private double A_;

        /// <summary>
        /// <para>Product term prefactor of y = F(x) = 1 - A - B + x (A + B x).</para>
        /// </summary>
        public double B
        {
            get
            {
                return B_;
            }
            set
            {
                B_ = value;
            }
        }

        /// <summary>
        /// <para>Stores <see cref="B"/>.</para>
        /// </summary>
        private double B_;

        /// <summary>
        /// <para>Evaluation of function.</para>
        /// </summary>
        /// <param name="x">x instance.</param>
        /// <param name="j"><inheritdoc cref="IDifferentiableScalarFunction.Fct(Double, Int32)" path="//param[@name='j']"/></param>
        /// <returns>f(x).</returns>
        public double Fct(
            double x,
            int j)
        {
            if (j < 0)
                return Double.NaN;

            switch (j)
            {
                // Written in nested (Horner) form. F(1) = 1 for every A and B.
                case 0: return 1.0 - A_ - B_ + x * (A_ + B_ * x);
                case 1: return A_ + 2.0 * B_ * x;
                case 2: return 2.0 * B_;
            }
            // Orders 3 and above are zero for a quadratic.
            return 0.0;
        }

        /// <summary>
        /// <para>Evaluation of function.</para>
        /// </summary>
        /// <param name="x">x instance.</param>
        /// <returns><para>f(x).</para></returns>
        public double Fct(double x)
        {
            return 1.0 - A_ - B_ + x * (A_ + B_ * x);
        }

        /// <summary>
        /// <para>Number of derivatives possibile.</para>
        /// </summary>
        public int NumDiffMax
        {
            get { return Int32.MaxValue; }
        }

        /// <summary>
        /// <para>Retrieves multiple evaluations of a function and its derivatives.</para>
        /// </summary>
        /// <param name="x">x instance.</param>
        /// <param name="jMax">Maximum derivative order.</param>
        /// <returns><para>Array of functuiuon eval0uation 'f(x), ..., f_[jMax](x)'.</para></returns>
        public double[] Fcts(double x, int jMax)
        {
            if (jMax < 0)
                return new double[0];

            double[] values = new double[jMax + 1];
            values[0] = 1.0 - A_ - B_ + x * (A_ + B_ * x);
            if (jMax < 1)
                return values;
            values[1] = A_ + 2.0 * B_ * x;
            if (jMax < 2)
                return values;
            values[2] = 2.0 * B_;
            // Entries of order 3 and above stay at the array default 0.
            if (jMax < 3)
                return values;

            return values;
        }

        /// <summary>
        /// <para>Range of validity for argument 'x'.</para>
        /// </summary>
        public IRangeScalar Range
        {
            get { return Range_; }
             set
            {
                // Null falls back to a fresh Zero2One copy, so Range is never null after the
                // setter runs.
                if (value == null)
                   value = RangeScalar.Zero2One.CloneSmart<IRangeScalar>();
                Range_ = value;
            }
        }

        /// <summary>
        /// <para>Stores 'RangeScalar.Zero2One'.</para>
        /// </summary>
        private IRangeScalar Range_ = RangeScalar.Zero2One.CloneSmart<IRangeScalar>();

        /// <summary>
        /// <para>Retrieves the inverse of the instance, if defined.</para>
        /// </summary>
        /// <exception cref="NumericsException">Generic Exception.</exception>
        /// <returns><para>The inverse if available.</para>
        /// <para>Otherwise 'null' is returned, but it does not i<see langword="mpl"/> that the function function is not invertible.</para></returns>
        public IDifferentiableScalarFunction Inverse
        {
            get
            {
                // Only A = 1, B = 0 is exactly F(x) = x. Any other pair gets a general inverse
                // wrapper around this instance.
                if (A_ == 1.0 && B_ == 0.0)
                    return new DifferentiableScalarFunction.Identity();
                else
                    return new DifferentiableScalarFunction_Inverse(this);
            }
        }

        /// <summary>
        /// <para>Cloning via copy constructor.</para>
        /// </summary>
        /// <returns><para>Clo9ned object.</para></returns>
        public virtual object Clone()
        {
            return new DifferentiableScalarFunction_1_Quadratic(this);
        }

        /// <summary>
        /// <para>Fibst part of 'ToString()'.</para>
        /// </summary>
        /// <returns><para>String representation.</para></returns>
        public override string ToString()
        {
            return base.ToString() + ".A=" + A.ToString() + ".B=" + B.ToString();
        }
    }

    /// <summary>
    /// <para>Models a derivable rational function with '2' parameters y = F(x) = (1 + B - A + A x) / (x + B).</para>
    /// <para>The following bounds are set, x &isin; [0,&infin;)^1, y &isin; [0,1]^1.</para>
    /// </summary>
    public class DifferentiableScalarFunction_1_RationalLinear : ObjectParameterized,
        IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction, IRecurSerializable, IParameterizedObject
    {
        /// <summary>
        /// <para>Constructor for 'DifferentiableScalarFunction_1_RationalLinear'.</para>
        /// </summary>
        public DifferentiableScalarFunction_1_RationalLinear()
        {
        }

        /// <summary>
        /// <para>Copy constructor for 'DifferentiableScalarFunction_1_RationalLinear'.</para>
        /// </summary>
        /// <param name="From">Instnae to be copied.</param>
        public DifferentiableScalarFunction_1_RationalLinear(DifferentiableScalarFunction_1_RationalLinear From)
            : base(From)
        {
            // This goes through the Range setter, which wraps the clone in a new RangeScalar.
            Range = From.Range.Clone() as IRangeScalar; // use 'RangeScalar.Zero2One' for reasonability
            A_ = From.A_;
            B_ = From.B_;
            Active_ = (bool[])From.Active_.Clone();
        }

        /// <summary>
        /// <para>Constructor for 'DifferentiableScalarFunction_1_RationalLinear'.</para>
        /// </summary>
        /// <param name="x"><para>x-values of points to fit.</para>
        /// <para>'LeastSquareCoefficientsAssign(x, F_x)' is called.</para></param>
        /// <param name="F_x"><para>f(x)-values of points to fit.</para></param>
        public DifferentiableScalarFunction_1_RationalLinear(double[] x, double[] F_x) : this()
        {
            AssignLeastSquareCoeff(x, F_x);
        }

        /// <summary>
        /// <para>Adds object data to <paramref name="info"/>.</para>
        /// </summary>
        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Index layout: 0 is the base, 1 is A, 2 is B, 3 is the range.
            prefix += "_";
            base.GetObjectData(prefix + 0, info, context);
            info.AddValue(prefix + 1, A_);
            info.AddValue(prefix + 2, B_);
            info.AddValue(prefix + 3, Range_);
        }

        /// <summary>
        /// <para>Assigns object data by values of <paramref name="info"/>.</para>
        /// </summary>
        /// <seealso cref="IRecurSerializable.GetObjectData(string, ISerializationInfo, IStreamingContext)"/>
        /// <param name="prefix"><inheritdoc cref="IRecurSerializable.GetObjectData(String, ISerializationInfo, IStreamingContext)" path="//param[@name= 'prefix']"/></param>
        /// <param name="info"><inheritdoc cref="IRecurSerializable.GetObjectData(String, ISerializationInfo, IStreamingContext)" path="//param[@name= 'info']"/></param>
        /// <param name="context"><inheritdoc cref="IRecurSerializable.GetObjectData(String, ISerializationInfo, IStreamingContext)" path="//param[@name= 'context']"/></param>
        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix+0, info, context);
            A_ = info.GetDouble(prefix + 1);
            B_ = info.GetDouble(prefix + 2);
            // This assigns the field directly and skips the wrapping the Range setter would do.
            Range_ = info.GetValue(prefix + 3, typeof(IRangeScalar)) as IRangeScalar;
        }

        /// <summary>
        /// <para>Assigns coefficients by least square fit.</para>
        /// </summary>
        /// <param name="x"><para>x-values of points to fit.</para>
        /// 'x[i]' == 'preimage[i, j]' with 'j=0'.</param>
        /// <param name="F"><para>F(x)-values of points to fit.</para></param>
        /// <returns><para>Returns 'Double.NaN' if <paramref name="x"/> and <paramref name="F"/> are of different lengths.</para>
        /// Otherwise '0.0'.</returns>
        public double AssignLeastSquareCoeff(double[] x, double[] F)
        {
            // If ExceptionRequest returns, both coefficients become NaN.
            if (x.Length != F.Length)
            {
                ExceptionRequest(
                    @"DifferentiableScalarFunction_1_RationalLinear.AssignLeastSquareCoeff: " +
                    @"Array size mismatch, x.Length = " + x.Length.ToString() +
                    @", F_x.Length= " + F.Length.ToString() + ".");
                A = Double.NaN;
                B = Double.NaN;
                return Double.NaN;
            }

            int iLen = x.Length;

            // Multiplying F = (1 + B - A + A x)/(x + B) by (x + B) gives F x - 1 = -A (1 - x) - B
            // (F - 1). This is linear in A and B with bases (1 - x), (F - 1) and target V = F x -
            // 1. The sums are the entries of the normal equations.
            double S_1_1 = 0.0,
                S_1_x = 0.0,
                S_x_1 = 0.0,
                S_x_x = 0.0,
                S_1_V = 0.0,
                S_x_V = 0.0,
                S_x2 = 0.0,
                S_x2_V = 0.0;
            double i_x, i_F_x;
            for (int i = 0; i < iLen; i++)
            {
                i_F_x = F[i];
                i_x = x[i];
                S_1_1 += (1.0 - i_x) * (1.0 - i_x);
                // S_1_x and S_x_1 are the same off-diagonal entry; they always hold equal values.
                S_1_x += (1.0 - i_x) * (i_F_x - 1.0);
                S_x_1 += (1.0 - i_x) * (i_F_x - 1.0);
                S_x_x += (i_F_x - 1.0) * (i_F_x - 1.0);
                S_1_V += (i_F_x * i_x - 1.0) * (1.0 - i_x);
                S_x_V += (i_F_x * i_x - 1.0) * (i_F_x - 1.0);
                // S_x2 and S_x2_V feed only the fallback branch and the scale of the threshold.
                S_x2 += i_x * i_x;
                S_x2_V += i_x * i_F_x;
            }

            // This is the determinant of the 2x2 normal matrix. It is near zero when the two bases
            // are close to proportional, for example when every F equals 1.
            double denominator = S_1_1 * S_x_x - S_1_x * S_x_1;

            // The threshold scales with sum x^2, so it does not depend on how large the x values
            // are. Empty input makes both sides 0, so the fallback runs with 0/0 and A becomes
            // NaN.
            if(Math.Abs(denominator) > 1.0E-08 * S_x2)
            {
                // The solution is negated because the model carries -A and -B in front of the
                // bases.
                A = -(S_1_V * S_x_x - S_x_V * S_x_1) / denominator;
                B = (S_1_V * S_1_x - S_x_V * S_1_1) / denominator;
            }
            else
            {
                // The fallback fixes B = 0 and takes A = sum xF / sum x^2. If every x is 0 this is
                // a division by zero.
                A = S_x2_V / S_x2;
                B = 0.0;
            }

           return 0.0;
        }

        /// <summary>
        /// <para>Returns the minimum number of parameters of scalar function
        ///  allowed for least square fits (LSqF).</para>
        /// </summary>
        public int NumberOfLeastSquarePointsMin
        {
            get
            {
                // Two coefficients, so two points are the least count for a fit.
                return 2;
            }
        }

        /// <summary>
        /// <para>Product term prefactor of F(x) = (1 + B - A + A x) / (x + B).</para>
        /// </summary>
        public double A
        {
            get
            {
                return A_;
            }
            set
            {
                A_ = value;
            }
        }

        /// <summary>
        /// <para>Stores <see cref="A"/>.</para>
        /// </summary>
        private double A_;

        /// <summary>
        /// <para>Product term prefactor of F(x) = (1 + B - A + A x) / (x + B).</para>
        /// </summary>
        public double B
        {
            get
            {
                return B_;
            }
            set
            {
                B_ = value;
            }
        }

        /// <summary>
        /// <para>Stores <see cref="B"/>.</para>
        /// </summary>
        private double B_;

        /// <summary>
        /// <para>Evaluation of function.</para>
        /// </summary>
        /// <param name="x">x instance.</param>
        /// <param name="j"><inheritdoc cref="IDifferentiableScalarFunction.Fct(Double, Int32)" path="//param[@name='j']"/></param>
        /// <returns>f(x).</returns>
        public double Fct(
            double x,
            int j)
        {
            // At x = -B the reciprocal is infinite, and every order returns a non-finite value.
            double xPBinv = 1.0 / (x + B);

            switch (j)
            {
                // F(1) = 1 for every A and B with B != -1.
                case 0: return (1.0 + B - A + A * x) * xPBinv;
                // F - A = (1 + B - A - A B)/(x + B). Its j-th derivative is (F - A) j! (-1/(x +
                // B))^j. Cases 1 to 3 write that out with the factorial folded in.
                case 1: return -((1.0 + B - A + A * x) * xPBinv - A) * xPBinv;
                case 2: return 2.0 * ((1.0 + B - A + A * x) * xPBinv - A) * xPBinv * xPBinv;
                case 3: return -6.0 * ((1.0 + B - A + A * x) * xPBinv - A) * xPBinv * xPBinv * xPBinv;
            }
            // The general case uses the same formula. A negative j also lands here, with Factorial
            // and Math.Pow taking a negative argument.
            return ClassExtensions.Factorial(j) * ((1.0 + B - A + A * x) * xPBinv - A) * Math.Pow(-xPBinv, j);
        }

        /// <summary>
        /// <para>Evaluation of function.</para>
        /// </summary>
        /// <param name="x">x instance.</param>
        /// <returns>f(x).</returns>
        public double Fct(double x)
        {
            return (1.0 + B - A + A * x) / (x + B);
        }

        /// <summary>
        /// <para>Number of derivatives possibile.</para>
        /// </summary>
        public int NumDiffMax
        {
            get { return Int32.MaxValue; }
        }

        /// <summary>
        /// <para>Retrieves multiple evaluations of a function and its derivatives.</para>
        /// </summary>
        /// <param name="x">x instance.</param>
        /// <param name="jMax">Maximum derivative order.</param>
        /// <returns><para>Array of functuiuon eval0uation 'f(x), ..., f_[jMax](x)'.</para></returns>
        public double[] Fcts(double x, int jMax)
        {
            if (jMax < 0)
                return new double[0];

            double[] values = new double[jMax + 1];
            double xPBinv = 1.0 / (x + B);
            values[0] = (1.0 + B - A + A * x) * xPBinv;
            if (jMax == 0)
                return values;

            values[1] = -((1.0 + B - A + A*x) * xPBinv - A) * xPBinv;
            // Each order is -j times the previous one divided by (x + B). Example: with F - A = 2
            // and x + B = 1 this gives -2, 4, -12.
            for (int j = 2; j <= jMax; j++)
                values[j] = -j * values[j - 1] * xPBinv;
            return values;
        }

        /// <summary>
        /// <para>Range of validity for argument 'x'.</para>
        /// </summary>
        public IRangeScalar Range
        {
            get { return Range_; }
            set
            {
                // Every assignment wraps the value in a new RangeScalar, so callers never share
                // the stored range.
                Range_ = new RangeScalar(value);
            }
        }

        /// <summary>
        /// <para>Stores 'RangeScalar.NegInf2PosInf'.</para>
        /// </summary>
        private IRangeScalar Range_ = RangeScalar.NegInf2PosInf;

        /// <summary>
        /// <para>Retrieves the inverse of the instance, if defined.</para>
        /// </summary>
        /// <exception cref="NumericsException">Generic Exception.</exception>
        /// <returns><para>The inverse if available.</para>
        /// <para>Otherwise 'null' is returned, but it does not i<see langword="mpl"/> that the function function is not invertible.</para></returns>
        public IDifferentiableScalarFunction Inverse
        {
            get
            {
                // Solving y = (1 + B - A + A x)/(x + B) gives x = (1 - A + B - B y)/(y - A). That
                // is the same form with A' = -B and B' = -A. The valid x range maps through Fct to
                // the inverse's argument range.
                return new DifferentiableScalarFunction_1_RationalLinear()
                { A = -B, B = -A, Range = Range.Map(Fct) };
            }
        }

        private const int DoubleLength_ = 2;

        #region IParameterizedObject

        double[] IParameterizedObject.DoubleData
        {
            get
            {
                // The order is fixed: index 0 is A, index 1 is B. The setter and DataDefault use
                // the same layout.
                double[] Data = new double[DoubleLength_];
                Data[0] = A_;
                Data[1] = B_;
                return Data;
            }
            set
            {
                // If ExceptionRequest returns, the coefficients are left unchanged.
                if (value == null)
                    ExceptionRequest(
                        @"DifferentiableScalarFunction_1_RationalLinear.set_DoubleData: " +
                        @"Value cannot be null.");
                else
                    if(value.Length != DoubleLength_)
                        ExceptionRequest(
                            @"DifferentiableScalarFunction_1_RationalLinear.set_DoubleData: " +
                            @"Size mismatch, value.Length = " + value.Length.ToString() + 
                            @", expected Lenth = " + DoubleLength_.ToString() + ".");
                    else
                    {
                        A_ = value[0];
                        B_ = value[1];
                    }
            }
        }

        private bool[] Active_ = new bool[DoubleLength_];
        bool[] IParameterizedObject.DoubleActive
        {
            get { return Active_; }
            set
            {
                if (value == null)
                    ExceptionRequest(
                        @"DifferentiableScalarFunction_1_RationalLinear.set_DoubleActive: " +
                        @"Value cannot be null.");
                else
                    if (value.Length != DoubleLength_)
                        ExceptionRequest(
                            @"DifferentiableScalarFunction_1_RationalLinear.set_DoubleActive: " +
                            @"Parameter array size mismatch, value.Length = " + value.Length.ToString() +
                            @", expected length = " + DoubleLength_.ToString() + ".");
                    else
                        Active_ = value;
            }
        }

        string[] IParameterizedObject.DoubleName
        {
            get
            {
                return new string[] { "A", "B", "C" };
            }
        }

        string[] IParameterizedObject.DoubleDataDescription
        {
            get
            {
                return new string[] { "Parameter A\nF( x ) = (A + B x) / (x + C)", "Parameter B\nF( x ) = (A + B x) / (x + C)", "Parameter C\nF( x ) = (A + B x) / (x + C)" };
            }
        }

        IUnitId[] IParameterizedObject.DoubleUnitId
        {
            get
            {
                return new IUnitId[DoubleLength_].AssignConst(UnitId.NoneSiOnly);
            }
        }
        IRangeScalar[] IParameterizedObject.DoubleRange
        {
            get
            {
                return new IRangeScalar[] { RangeScalar.NegInf2PosInf, RangeScalar.NegInf2PosInf, RangeScalar.NegInf2PosInf};
            }
        }

        int IParameterizedObject.DoubleLength
        {
            get { return DoubleLength_; }
        }

        void IParameterizedObject.DataDefault()
        {
            // A = B = 0 gives F(x) = 1/x.
            A_ = 0.0;
            B_ = 0.0;
        }

        #endregion

        /// <summary>
        /// <para>Fibst part of 'ToString()'.</para>
        /// </summary>
        /// <returns><para>String representation.</para></returns>
        public override string ToString()
        {
            return base.ToString() + ".A=" + A.ToString() + ".B=" + B.ToString();
        }

        /// <summary>
        /// <para>Cloning via copy constructor.</para>
        /// </summary>
        /// <returns><para>Clo9ned object.</para></returns>
        public virtual object Clone()
        {
            return new DifferentiableScalarFunction_1_RationalLinear(this);
        }
    }

    /// <summary>
    /// <para>Models a derivable acosh function with '3' parameters y = F(x) = A acosh( B + C x).</para>
    /// <para>The following bounds are set: x &isin; [0,&infin;)^1, y &isin; [0,&infin;)^1.</para>
    /// </summary>
    public class DifferentiableScalarFunction_Acosh : ObjectParameterized, 
        IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction, IRecurSerializable
    {
        private const int NumDiffMax_ = 6;

        /// <summary>
        /// <para>Constructor for 'DifferentiableScalarFunction_Acosh'.</para>
        /// </summary>
        public DifferentiableScalarFunction_Acosh()
        {
            // A_ is set on the field, but B and C go through their setters, so the range is set
            // from RangeMax on construction.
            A_ = 1.0;
            B = 0.0;
            C = 1.0;
        }

        /// <summary>
        /// <para>Copy constructor for 'DifferentiableScalarFunction_Acosh'.</para>
        /// </summary>
        /// <param name="From">Instnae to be copied.</param>
        public DifferentiableScalarFunction_Acosh(DifferentiableScalarFunction_Acosh From)
            : base(From)
        {
            // The coefficients are then copied into the fields directly, so the copied range is
            // not reset to RangeMax.
            Range = From.Range.CloneSmart(); // use 'RangeScalar.Zero2One' for reasonability
            A_ = From.A_;
            B_ = From.B_;
            C_ = From.C_;
        }

        /// <summary>
        /// <para>Constructor for 'DifferentiableScalarFunction_Acosh'.</para>
        /// </summary>
        /// <param name="x"><para>x-values of points to fit.</para>
        /// <para>'LeastSquareCoefficientsAssign(x, F_x)' is called.</para></param>
        /// <param name="F_x"><para>f(x)-values of points to fit.</para></param>
        public DifferentiableScalarFunction_Acosh(double[] x, double[] F_x) : this()
        {
            AssignLeastSquareCoeff(x, F_x);
        }

        /// <summary>
        /// <para>Adds object data to <paramref name="info"/>.</para>
        /// </summary>
        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Index layout: 0 is the base, 1 to 3 are A, B and C, 4 is the range.
            prefix += "_";
            base.GetObjectData(prefix + 0, info, context);
            info.AddValue(prefix + 1, A_);
            info.AddValue(prefix + 2, B_);
            info.AddValue(prefix + 3, C_);
            info.AddValue(prefix + 4, Range_);
        }

        /// <summary>
        /// <para>Assigns object data by values of <paramref name="info"/>.</para>
        /// </summary>
        /// <seealso cref="IRecurSerializable.GetObjectData(string, ISerializationInfo, IStreamingContext)"/>
        /// <param name="prefix"><inheritdoc cref="IRecurSerializable.GetObjectData(ISerializationInfo, IStreamingContext)" path="//param[@name= 'prefix']"/></param>
        /// <param name="info"><inheritdoc cref="IRecurSerializable.GetObjectData(ISerializationInfo, IStreamingContext)" path="//param[@name= 'info']"/></param>
        /// <param name="context"><inheritdoc cref="IRecurSerializable.GetObjectData(ISerializationInfo, IStreamingContext)" path="//param[@name= 'context']"/></param>
        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0, info, context);
            A_ = info.GetDouble(prefix + 1);
            B_ = info.GetDouble(prefix + 2);
            C_ = info.GetDouble(prefix + 3);
            // This assigns the field directly, bypassing the restriction to RangeMax the Range
            // setter applies.
            Range_ = info.GetValue(prefix + 4, typeof(IRangeScalar)) as IRangeScalar;
        }

        /// <summary>
        /// <para>Assigns coefficients by least square fit.</para>
        /// </summary>
        /// <param name="x"><para>x-values of points to fit.</para>
        /// 'x[i]' == 'preimage[i, j]' with 'j=0'.</param>
        /// <param name="F"><para>F(x)-values of points to fit.</para></param>
        /// <returns><para>Returns 'Double.NaN'.</para></returns>
        public double AssignLeastSquareCoeff(double[] x, double[] F)
        {
            if (x.Length != F.Length)
            {
                ExceptionRequest(
                    @"DifferentiableScalarFunction_Acosh.AssignLeastSquareCoeff: " +
                    @"Array size mismatch, x.Length = " + x.Length.ToString() +
                    @", F_x.Length= " + F.Length.ToString() + ".");
                A = Double.NaN;
                return Double.NaN;
            }

            return Double.NaN;
        }

        /// <summary>
        /// <para>Returns the minimum number of parameters of scalar function
        ///  allowed for least square fits (LSqF).</para>
        /// </summary>
        public int NumberOfLeastSquarePointsMin
        {
            get
            {
                // Three coefficients, so three points are the least count for a fit.
                return 3;
            }
        }

        /// <summary>
        /// <para>Product term prefactor of y = F(x) = A acosh(B + C x).</para>
        /// </summary>
        public double A
        {
            get
            {
                return A_;
            }
            set
            {
                A_ = value;
                // Changing any coefficient resets Range to RangeMax, discarding any narrower range
                // set before. Assign coefficients first and a custom Range afterwards.
                Range = RangeMax;
            }
        }

        /// <summary>
        /// <para>Stores <see cref="A"/>.</para>
        /// </summary>
        private double A_;

        /// <summary>
        /// <para>Product term prefactor of y = F(x) = A acosh(B + C x).</para>
        /// </summary>
        public double B
        {
            get
            {
                return B_;
            }
            set
            {
                B_ = value;
                Range = RangeMax;
            }
        }

        /// <summary>
        /// <para>Stores <see cref="B"/>.</para>
        /// </summary>
        private double B_;

        /// <summary>
        /// <para>Product term prefactor of y = F(x) = A acosh(B + C x).</para>
        /// </summary>
        public double C
        {
            get
            {
                return C_;
            }
            set
            {
                C_ = value;
                Range = RangeMax;
            }
        }

        /// <summary>
        /// <para>Stores <see cref="C"/>.</para>
        /// </summary>
        private double C_;

        /// <summary>
        /// <para>Evaluation of function.</para>
        /// </summary>
        /// <param name="x">x instance.</param>
        /// <param name="j"><para>Order of derivative. '0' refers to teh function itself, '1' to the first derivative, et&#160;c.</para></param>
        /// <returns>f(x).</returns>
        public double Fct(
            double x,
            int j)
        {
            if (j < 0)
                return Double.NaN;
            double value;
            // z = B + C x is the argument of acosh. For z in (-1, 1) the square root of z^2 - 1 is
            // NaN, and so is every order.
            double xFinal = B + C * x;
            // Only orders up to j are computed, as the j-th derivative needs sqrt[0] to sqrt[j].
            double[] sqrt = this.sqrt(xFinal * xFinal - 1.0, j);

            switch (j)
            {
                // acosh(z) = ln(z + sqrt(z^2 - 1)). Example: z = 1 gives ln 1 = 0.
                case 0: value = A * Math.Log(xFinal + sqrt[0]);
                    break;
                // The derivative is A C / sqrt(z^2 - 1). sqrt[1] is 0.5 (z^2 - 1)^(-1/2), hence
                // the factor 2. At z = +-1 this is infinite.
                case 1: value = A * C * 2.0 * sqrt[1];
                    break;
                // Higher orders apply the chain rule to (z^2 - 1)^(-1/2) with inner derivatives 2z
                // and 2 times powers of C. sqrt[k] are the derivatives with respect to the square
                // root's argument.
                case 2: value = A * C * C * 2.0 * (sqrt[2] * 2.0 * xFinal);
                    break;
                case 3: value = A * C * C * C * 2.0 * (sqrt[3] * 4.0 * xFinal * xFinal + sqrt[2] * 2.0);
                    break;
                case 4: value = A * C * C * C * C * 2.0 * (sqrt[4] * 8.0 * xFinal * xFinal * xFinal + sqrt[3] * 12.0 * xFinal);
                    break;
                case 5: value = A * C * C * C * C * C * 2.0 * (sqrt[5] * 16.0 * xFinal * xFinal * xFinal * xFinal + sqrt[4] * 48.0 * xFinal * xFinal + sqrt[3] * 12.0);
                    break;
                case 6: value = A * C * C * C * C * C * C * 2.0 * (sqrt[6] * 32.0 * xFinal * xFinal * xFinal * xFinal * xFinal + sqrt[5] * 160.0 * xFinal * xFinal * xFinal + sqrt[4] * 120.0 * xFinal);
                        break;
                // Orders above NumDiffMax_ (6) are not derived and yield NaN.
                default: value = Double.NaN;
                    break;
            }
            return value;
        }

        /// <summary>
        /// <para>Derivatives of 'sqrt(y)' with respect to <paramref name="y"/> up to order <paramref name="jMax"/>.</para>
        /// </summary>
        /// <param name="y"><para>Argument of the square root.</para></param>
        /// <param name="jMax"><para>Maximum derivative order.</para></param>
        /// <returns><para>Array of the derivatives of orders '0, ..., jMax'.</para></returns>
        private double[] sqrt(double y, int jMax)
        {
            // value[n] is the n-th derivative of y^(1/2): 0.5 (0.5 - 1) ... (0.5 - n + 1) y^(1/2 -
            // n). b_1 carries the falling product and sqrt the power.
            double[] value = new double[jMax + 1];
            double sqrt = Math.Sqrt(y);
            double b_1 = 1.0;
            double n05_n = 0.5;
            for (int n = 0; n < value.Length; n++)
            {
                value[n] = b_1 * sqrt;
                // Example y = 4: 2, then 0.5 * 2/4 = 0.25, then -0.25 * 2/16 = -0.03125. At y = 0
                // the division gives infinity or NaN.
                sqrt /= y;
                b_1 *= n05_n;
                n05_n--;
            }
            return value;
        }

        /// <summary>
        /// <para>Evaluation of function.</para>
        /// </summary>
        /// <param name="x">x instance.</param>
        /// <returns>f(x).</returns>
        public double Fct(double x)
        {
            double xFinal = B + C * x;
            return A * Math.Log(xFinal + Math.Sqrt(xFinal * xFinal - 1.0));
        }

        /// <summary>
        /// <para>Number of derivatives possibile.</para>
        /// </summary>
        public int NumDiffMax
        {
            get { return NumDiffMax_; }
        }

        /// <summary>
        /// <para>Retrieves multiple evaluations of a function and its derivatives.</para>
        /// </summary>
        /// <param name="x">x instance.</param>
        /// <param name="jMax"><para>Maximum derivative order.</para>
        /// <para>It is reset to <see cref="NumDiffMax"/> if it exceeds it.</para></param>
        /// <returns><para>Array of functuiuon eval0uation 'f(x), ..., f_[jMax](x)'.</para></returns>
        public double[] Fcts(double x, int jMax)
        {
            if (jMax < 0)
                return new double[0];

            // Orders are capped at 6, so the array can be shorter than jMax + 1 as requested.
            jMax = Math.Min(jMax, NumDiffMax_);
            double xFinal = B + C * x;
            double[] sqrt = this.sqrt(xFinal * xFinal - 1.0, jMax);
            double[] values = new double[jMax + 1];
            values[0] = A * Math.Log(xFinal + sqrt[0]);
            if (jMax == 0)
                return values;

            values[1] = A * C * 2.0 * sqrt[1];
            if (jMax == 1)
                return values;

            values[2] = A * C * C * 2.0 * (sqrt[2] * 2.0 * xFinal);
            if (jMax == 2)
                return values;

            values[3] = A * C * C * C * 2.0 * (sqrt[3] * 4.0 * xFinal * xFinal + sqrt[2] * 2.0);
            if (jMax == 3)
                return values;

            values[4] = A * C * C * C * C * 2.0 * (sqrt[4] * 8.0 * xFinal * xFinal * xFinal + sqrt[3] * 12.0 * xFinal);
            if (jMax == 4)
                return values;

            values[5] = A * C * C * C * C * C * 2.0 * (sqrt[5] * 16.0 * xFinal * xFinal * xFinal * xFinal + sqrt[4] * 48.0 * xFinal * xFinal + sqrt[3] * 12.0);
            if (jMax == 5)
                return values;

            values[6] = A * C * C * C * C * C * C * 2.0 * (sqrt[6] * 32.0 * xFinal * xFinal * xFinal * xFinal * xFinal + sqrt[5] * 160.0 * xFinal * xFinal * xFinal + sqrt[4] * 120.0 * xFinal);
            return values;
        }

        /// <summary>
        /// <para>Range of validity for argument 'x'.</para>
        /// </summary>
        public IRangeScalar Range
        {
            get { return Range_; }
            set
            {
                // Restrict clips any assigned range to RangeMax, so the stored range never extends
                // beyond it.
                Range_ = ClassExtensions.Restrict(value, RangeMax);
            }
        }

        private IRangeScalar Range_;

        /// <summary>
        /// <para>Maximum range of validity for argument 'x'.</para>
        /// </summary>
        public IRangeScalar RangeMax
        {
            get
            {
                double radius = Math.Log(1.7797162035136925E+308);
                return new RangeScalar(-radius, radius);
            }
        }

        /// <summary>
        /// <para>Retrieves the inverse of the instance, if defined.</para>
        /// </summary>
        /// <exception cref="NumericsException">Generic Exception.</exception>
        /// <returns><para>The inverse if available.</para>
        /// <para>Otherwise 'null' is returned, but it does not i<see langword="mpl"/> that the function function is not invertible.</para></returns>
        public IDifferentiableScalarFunction Inverse
        {
            get 
            {
                // A = 0 or C = 0 makes F constant, so no inverse is returned.
                if (A_ == 0.0 || C_ == 0.0)
                    return null;
                else
                    return new DifferentiableScalarFunction_Inverse(this);
            }
        }

        /// <summary>
        /// <para>Cloning via copy constructor.</para>
        /// </summary>
        /// <returns><para>Clo9ned object.</para></returns>
        public virtual object Clone()
        {
            return new DifferentiableScalarFunction_Acosh(this);
        }

        /// <summary>
        /// <para>Fibst part of 'ToString()'.</para>
        /// </summary>
        /// <returns><para>String representation.</para></returns>
        public override string ToString()
        {
            // The output is the base text followed by ".A=", ".B=" and ".C=" with their values in
            // the current culture's number format.
            return base.ToString() + ".A=" + A.ToString() + ".B=" + B.ToString() + ".C=" + C.ToString();
        }
    }
}
