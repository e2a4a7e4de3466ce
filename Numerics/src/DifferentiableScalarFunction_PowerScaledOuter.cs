/*
 * Models F(x) = A + B x^C as a composite of an outer polynomial with coefficients {A, B} and an
 * inner power function whose parameter holds C, and fits A, B and C to sample data by least
 * squares. The fit normalizes the data and searches C by bisection. The condition it solves is
 * that the squared error is stationary in C while A and B sit at their linear least-squares values
 * for that C. It then solves A and B in closed form and scales them back to the original units.
 * Setting A, B or C through the properties resets Range to RangeMax, so the domain tracks the
 * current parameters. The typed references to the inner and outer functions must be taken after
 * construction and after deserialization, before any parameter is read or written.
 */
using System;
using System.ComponentModel;
using Basics;

namespace Numerics
{   
    /// <summary>
    /// F(x) = A + B x^C.
    /// </summary>
    [DisplayName("scaled power function")]
    public class DifferentiableScalarFunction_PowerScaledOuter : DifferentiableScalarFunction_Composite, IDifferentiableScalarFunction, ICloneable, IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction
    {
        /// <summary>
        /// Number of fitted parameters: index 0 is A, 1 is B and 2 is C, matching DoubleData,
        /// DoubleName and DoubleRange_.
        /// </summary>
        private const int DoubleLength_ = 3;

        /// <summary>
        /// Maximum allowed value for parameter C
        /// </summary>
        const double C_max = 15;

        /// <summary>
        /// Lower bound applied to |x| before fitting, so that Math.Log and the powers of x in
        /// CorrelationData stay finite.
        /// </summary>
        private const double x_min = 1e-10;

        /// <summary>
        /// correlation formular
        /// </summary>
        class CorrelationData
        {
            /// <summary>
            /// Exponent the sums were last computed for; Assign(C) skips the pass over the data
            /// only on an exact match, and a NaN here never matches.
            /// </summary>
            public double C;
            /// <summary>known data</summary>
            public double[] x, F;
            /// <summary>
            /// Sums over all points j of F_j, F_j x_j^C, F_j x_j^C ln x_j, 1 (the point count n),
            /// x_j^C, x_j^2C, x_j^C ln x_j and x_j^2C ln x_j, which are the terms of the normal
            /// equations for A and B and of the condition on C.
            /// </summary>
            public double sum_F, sum_F_xC, sum_F_xC_lnx, sum_x0, sum_xC, sum_x2C, sum_xC_lnx, sum_x2C_lnx;

            public void Assign(double C, double[] x, double[] F)
            {
                if (x.Length != F.Length)
                    throw new Exception("CorrelationData.Assign: Array size mismatch, x.Length = " + x.Length.ToString() + ", F.Length = " + F.Length.ToString() + ".");
                // Resetting to NaN forces the following Assign(C) to recompute, since NaN compares
                // unequal to every value including itself.
                this.C = double.NaN;
                sum_x0 = x.Length;
                this.x = x;
                this.F = F;
                Assign(C);
            }

            /// <summary>
            /// assumes x and F already to be loaded!
            ///</summary>
            public void Assign(double C)
            {
                if (C == this.C) // no need to update sums
                    return;
                this.C = C;
                sum_F = 0;
                sum_F_xC = 0;
                sum_F_xC_lnx = 0;
                sum_xC = 0;
                sum_x2C = 0;
                sum_xC_lnx = 0;
                sum_x2C_lnx = 0;
                double xC, lnx, xj, Fj;
                for (int j = 0; j < x.Length; j++)
                {
                    xj = x[j];
                    Fj = F[j];
                    // x_j must be positive for the logarithm to be finite; AssignLeastSquareCoeff
                    // ensures this by clamping to x_min and dividing by the positive maximum.
                    xC = Math.Pow(xj, C);
                    lnx = Math.Log(xj);
                    sum_xC += xC;
                    sum_x2C += xC * xC;
                    sum_xC_lnx += xC * lnx;
                    sum_x2C_lnx += xC * xC * lnx;
                    sum_F += Fj;
                    sum_F_xC += Fj * xC;
                    sum_F_xC_lnx += Fj * xC * lnx;
                }
            }
        }

        public DifferentiableScalarFunction_PowerScaledOuter()
        : base(new Polynomial(new double[] { 0, 1 }), new DifferentiableScalarFunction_PowerPlain() { A = 1 })
        {
            // Typed shortcuts to the base class's inner and outer functions; they must be set
            // before A, B and C are assigned below, because those properties read and write
            // through them.
            FctInner_PowerPlain = FctInner as DifferentiableScalarFunction_PowerPlain;
            FctOuter_Polynomial = FctOuter as Polynomial;
            A = 0;
            B = 1;
            C = 1;
        }

        public DifferentiableScalarFunction_PowerScaledOuter(DifferentiableScalarFunction_PowerScaledOuter From)
        : base(From)
        {
            FctInner_PowerPlain = FctInner as DifferentiableScalarFunction_PowerPlain;
            FctOuter_Polynomial = FctOuter as Polynomial;
            // Range and the active flags are cloned so the copy does not share them with From;
            // DoubleRange_ starts from its field defaults.
            Range = From.Range.CloneSmart();
            Active_ = (bool[])From.Active_.Clone();
        }
        
        public DifferentiableScalarFunction_PowerScaledOuter(double[] x, double[] F_x, IRangeScalar Range_C)
            : this()
        {
            // Sets the search interval for C before fitting; DoubleRange returns the instance
            // array itself, so this writes into DoubleRange_.
            DoubleRange[2] = Range_C;
            AssignLeastSquareCoeff(x, F_x);
        }

        public DifferentiableScalarFunction_PowerScaledOuter(double[] x, double[] F_x)
            : this() { AssignLeastSquareCoeff(x, F_x); }

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are prefix_0 for the base data, prefix_1 for Range_ and prefix_2 for
            // DoubleRange_; SetObjectData reads the same keys.
            prefix += "_";
            base.GetObjectData(prefix + 0, info, context);
            info.AddValue(prefix + 1, Range_);
            info.AddValue(prefix + 2, DoubleRange_);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0, info, context);
            Range_ = info.GetValue(prefix + 1, typeof(IRangeScalar)) as IRangeScalar;
            DoubleRange_ = info.GetValue(prefix + 2, typeof(IRangeScalar[])) as IRangeScalar[];
            // The base call restores FctInner and FctOuter, so the typed shortcuts are taken
            // again; otherwise A, B and C would not act on the restored functions.
            FctInner_PowerPlain = FctInner as DifferentiableScalarFunction_PowerPlain;
            FctOuter_Polynomial = FctOuter as Polynomial;
        }

        /// <summary>
        /// Returns the bisection's Error; on a length mismatch it reports through ExceptionRequest,
        /// sets C to NaN and returns NaN.
        /// </summary>
        public double AssignLeastSquareCoeff(double[] x, double[] F)
        {
            if (x.Length != F.Length)
            {
                ExceptionRequest("DifferentiableScalarFunction_PowerScaledOuter.AssignLeastSquareCoeff: Array size mismatch, x.Length = " + x.Length.ToString() + ", F_x.Length= " + F.Length.ToString() + ".");
                C = double.NaN;
                return double.NaN;
            }
            // to avoid singularities
            x = x.Convert(dx => Math.Abs(dx).Max(x_min));
            F = F.Convert(dx => Math.Abs(dx));
            double xmax = ClassExtensions.ToRange(x).Max;
            double Fmax = ClassExtensions.ToRange(F).Max;
            CorrelationData cd = new CorrelationData();
            // Fits on x/xmax, which lies in (0, 1], and F/Fmax, which lies in [0, 1]; for example
            // x = {1, 2, 4} becomes {0.25, 0.5, 1}.
            cd.Assign(double.NaN, x.Convert(dx => dx / xmax), F.Convert(dx => dx / Fmax));

            BisectorScalar b = new BisectorScalar();
            b.Eps = 1E-6;
            b.StepNum_max = 6000;
            // C is searched only within DoubleRange[2], which defaults to [4/60, C_max].
            IRangeScalar Range_C = DoubleRange[2];
            try
            {
                b.F = c =>
                {
                    cd.Assign(c);
                    // Zero where the derivative of the squared error with respect to C vanishes,
                    // with A and B at their least-squares values for this C. It is the condition B
                    // (n S_x2Cl - S_xC S_xCl) = n S_FxCl - S_F S_xCl, multiplied through by the
                    // denominator of B.
                    return ((cd.sum_F_xC_lnx * cd.sum_x0 - cd.sum_F * cd.sum_xC_lnx) * (cd.sum_x0 * cd.sum_x2C - cd.sum_xC * cd.sum_xC)
                      + (-(cd.sum_F_xC * cd.sum_x0 - cd.sum_F * cd.sum_xC)) * (cd.sum_x2C_lnx * cd.sum_x0 - cd.sum_xC * cd.sum_xC_lnx));
                };
                C = b.solve_FromMax(Range_C.Min, Range_C.Max, 25);
                // Recomputes the sums at the solved C, since the last bisection evaluation may
                // have been at a different point.
                cd.Assign(C);
                // Ordinary linear regression of F on x^C: B = (n S_FxC - S_F S_xC) / (n S_x2C -
                // S_xC^2), then A = (S_F - B S_xC) / n.
                B = (cd.sum_F_xC * cd.sum_x0 - cd.sum_F * cd.sum_xC) / (cd.sum_x0 * cd.sum_x2C - cd.sum_xC * cd.sum_xC);
                A = (cd.sum_F - B * cd.sum_xC) / cd.sum_x0;
            }
            catch
            {
                // If the full fit throws, falls back to a model through the origin with A = 0.
                // Here C solves S_FxCl S_x2C = S_FxC S_x2Cl, the stationarity condition when B =
                // S_FxC / S_x2C.
                b.F = c => { cd.Assign(c); return cd.sum_F_xC_lnx * cd.sum_x2C - cd.sum_F_xC * cd.sum_x2C_lnx; };
                C = b.solve_FromMax(Range_C.Min, Range_C.Max, 25);
                cd.Assign(C);
                B = cd.sum_F_xC / cd.sum_x2C;
                A = 0;
            }
            // Undoes the normalization: a + b (x/xmax)^C in scaled units gives F = Fmax a + (Fmax
            // b / xmax^C) x^C. Example: xmax = 4, Fmax = 10, C = 2 and b = 0.5 give B = 10 * 0.5 /
            // 16 = 0.3125.
            double h = Math.Pow(xmax, C);
            A *= Fmax;
            B *= Fmax / h;
            return b.Error;
        }

        /// <summary>
        /// Minimal number of points for <see cref="AssignLeastSquareCoeff"/>. == 3.
        /// </summary>
        public int NumberOfLeastSquarePointsMin { get { return 3; } }

        /// <summary>
        /// A in F( x ) = A + B x^C.
        ///</summary>
        public double A { get { return FctOuter_Polynomial.Coeff[0]; } set { FctOuter_Polynomial.Coeff[0] = value; Range = RangeMax; } }

        /// <summary>
        /// C in F( x ) = A + B x^C.
        ///</summary>
        public double C { get { return FctInner_PowerPlain.A; } set { FctInner_PowerPlain.A = value; Range = RangeMax; } }

        /// <summary>
        /// B in F( x ) = A + B x^C.
        ///</summary>
        public double B { get { return FctOuter_Polynomial.Coeff[1]; } set { FctOuter_Polynomial.Coeff[1] = value; Range = RangeMax; } }

        /// <summary>
        /// Due to numeric reasons the inverse function might be defined on a smaller domain, therefore re-sizes <see cref="Range"/> accordingly.
        /// </summary>
        public override IRangeScalar Range { get { return Range_; } set { Range_ = value.Restrict(RangeMax); } }
        
        /// <summary>
        /// maximal range according to parameters.
        /// </summary>
        public IRangeScalar RangeMax
        { get { return new RangeScalar(0, C > 1 ? Math.Exp(Math.Log(1.7797162035136925e+308 / Math.Abs(B))/C): 1.7797162035136925e+308 / Math.Abs(B)); } }

        /// <summary>
        /// Returns null when B or C is zero, since 1/B or 1/C would be undefined. Otherwise -A/B,
        /// 1/B and 1/C are the parameters of x = (-A/B + y/B)^(1/C), which solves y = A + B x^C.
        /// The allowed ranges for B and C are mapped through the reciprocal to match.
        /// </summary>
        public IDifferentiableScalarFunction Inverse 
        {
            get {
                if (C == 0 ||  B == 0) return null;
                DifferentiableScalarFunction_PowerScaledInner Inv_Inner = new DifferentiableScalarFunction_PowerScaledInner()
                     { A = -A / B,       B = 1 / B, C = 1 / C };
                Inv_Inner.DoubleRange[1] = DoubleRange[1].Map(dx => 1 / dx);
                Inv_Inner.DoubleRange[2] = DoubleRange[2].Map(dx => 1 / dx);
                return Inv_Inner;
            } 
        }

        public override double[] DoubleData
        {
            get
            {
                return new double[] { A, B, C };
            }
            set
            {
                // Values are applied only when the length is exactly DoubleLength; each property
                // setter also resets Range, so the final Range reflects all three new values.
                if (value == null)
                    ExceptionRequest(GetType().Name + ".set_DoubleData: Value cannot be null.");
                else if (value.Length != DoubleLength)
                    ExceptionRequest(GetType().Name + ".set_DoubleData: Size mismatch, value.Length = " + value.Length.ToString() + ", expected Lenth = " + DoubleLength.ToString() + ".");
                else
                {
                    this.A = value[0];
                    this.B = value[1];
                    this.C = value[2];
                }
            }
        }

        public override bool[] DoubleActive
        { get { return Active_; } set
            {
                // The array is stored as given rather than copied, so later changes by the caller
                // affect this function.
                if (value == null)
                    ExceptionRequest(GetType().Name + ".set_DoubleActive: Value cannot be null.");
                else if (value.Length != DoubleLength)
                    ExceptionRequest(GetType().Name + ".set_DoubleActive: Parameter array size mismatch, value.Length = " + value.Length.ToString() + ", expected length = " + DoubleLength.ToString() + ".");
                else
                    Active_ = value; 
            } }

        public override string[] DoubleName { get { return new string[] { "A", "B", "C" }; } }

        public override string[] DoubleDataDescription { get { return new string[]
        {
            "Parameter A\nF( x ) = A + B x^C",
            "Parameter B\nF( x ) = A + B x^C",
            "Parameter C\nF( x ) = A + B x^C"
        }; } }

        public override IUnitId[] DoubleUnitId { get { return new IUnitId[DoubleLength].AssignConst(UnitId.NoneSiOnly); } }

        public override IRangeScalar[] DoubleRange { get { return DoubleRange_; } }

        public override int DoubleLength { get { return DoubleLength_; } }

        /// <summary>
        /// Same defaults as the parameterless constructor, giving F(x) = x.
        /// </summary>
        public override void DataDefault() { A = 0; B = 1; C = 1; }
        
        public override object Clone() { return new DifferentiableScalarFunction_PowerScaledOuter(this); }

        public override string ToString() { return base.ToString() + ".A=" + A.ToString() + ".B=" + B.ToString() + ".C=" + C.ToString(); }

        /// <summary>
        /// domain, restricted to <see cref="RangeMax"/>.
        /// </summary>
        private IRangeScalar Range_;

        /// <summary>
        /// All three parameters start active.
        /// </summary>
        private bool[] Active_ = new bool[DoubleLength_].AssignConst(true);
       
        /// <summary>
        /// A and B use RangeScalar.Zero2PosInf and C spans 4/60 to C_max; the fit reads index 2 as
        /// its search interval for C.
        /// </summary>
        private IRangeScalar[] DoubleRange_ = new IRangeScalar[DoubleLength_] { RangeScalar.Zero2PosInf, RangeScalar.Zero2PosInf, new RangeScalar(4d / 60, C_max) };

        private DifferentiableScalarFunction_PowerPlain FctInner_PowerPlain;

        private Polynomial FctOuter_Polynomial;
    }
}
