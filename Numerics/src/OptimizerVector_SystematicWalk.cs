namespace Numerics
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using global::Basics;
    /// <summary>
    /// Component-wise system atic walk halfing the step size in each cycle until objective function is steady or minimum step size is reached.
    /// </summary>
    /// <remarks>
    /// In the near vicinity of a local minimum of the cost function <math><msub><mi>F</mi><mi>x</mi></msub></math>, its Taylor series can be reduced to the second order. At a point 
    /// <math><msub><mi>x</mi><mi>p</mi></msub></math> around the solution 
    /// <math><msub><mi>a</mi></msub></math>
    /// <math display="block">
    /// <mtable>
    ///     <mtr>
    ///         <mtd>
    ///             <msub><mi>F</mi><mi>x</mi></msub>
    ///             <mfenced><msub><mi>x</mi><mi>p</mi></msub></mfenced>
    ///             <mo>&#x2248;</mo>
    ///             <msub><mi>F</mi><mi>x</mi></msub>
    ///             <mfenced><mi>a</mi></mfenced>
    ///             <mo>+</mo>
    ///             <mfrac>
    ///                 <mrow><mn>1</mn></mrow>
    ///                 <mrow><mn>2</mn></mrow>
    ///             </mfrac>
    ///             <mo>&gt;</mo>
    ///             <mfenced>
    ///                 <msub><mi>x</mi><mi>p</mi></msub>
    ///                 <mo>-</mo>
    ///                 <mi>a</mi>
    ///             </mfenced>
    ///             <mo>&lt;</mo>
    ///             <mi>H</mi>
    ///             <mfenced>
    ///                 <msub><mi>x</mi><mi>p</mi></msub>
    ///                 <mo>-</mo>
    ///                 <mi>a</mi>
    ///             </mfenced>
    ///         </mtd>
    ///     </mtr>
    /// </mtable>
    /// </math>
    /// <para>where <math><mi>H</mi></math> is the Hessian matrix of the cost function <math><msub><mi>F</mi><mi>x</mi></msub></math>.</para>
    /// </remarks>
    [DisplayName("Systematic walk")]
    [LicenseProvider(typeof(BaseLicenseProvider))]
    [Description("Local optimization method" + "\n"
    + "Component-wise systematic walk halfing the step size in each cycle " + "\n"
    + "until objective function is steady or minimum step size is reached.")]
    [DisplayIconName("OptimizerSystematicWalk")]
    public class OptimizerVector_SystematicWalk : ObjectParameterized, IOptimizerVector
    {
        #region Constants .............................................................................
        /// <summary>Lower bound for the accuracy limit <see cref="Eps"/>, currently <b>6e-14</b>.</summary>
        public const double Eps_min = 6e-14;
        /// <summary>Class version for deserialization, currently <b>1</b>.</summary>
        private const int ClassVersion = 1;
        #endregion
        #region Constants, Default Values .............................................................
        /// <summary>Default for the accuracy limit <see cref="Eps"/>, not below <see cref="Eps_min"/>.</summary>
        public static double Eps_default
        {
            get { return Eps_default_; }
            // The shared default cannot be set below Eps_min.
            set { Eps_default_ = Basics.ClassExtensions.Max(value, Eps_min); }
        }
        /// <summary>Backing field of <see cref="Eps_default"/>, currently <b>1e-10</b>.</summary>
        private static double Eps_default_ = 1e-10;
        /// <summary>Default for the minimum number of iterations <see cref="Iteration_min"/>, currently <b>100</b>.</summary>
        private static int Iteration_min_default = 100;
        /// <summary>Default for the maximum number of iterations <see cref="Iteration_max"/>, currently <b>1e6</b>.</summary>
        private static int Iteration_max_default = 1000000;
        /// <summary>Default for <see cref="StepSizeMinDefault"/>, currently <b>1e-5</b>.</summary>
        private static double StepSizeMinDefaultDefault = 1e-5;
        /// <summary>Default for <see cref="StepSizeMaxDefault"/>, currently <b>100.0</b>.</summary>
        private static double StepSizeMaxDefaultDefault = 100.0;
        /// <summary>Default contraction factor <see cref="StepSizeContractionFactor"/> applied to step sizes, currently <b>0.78</b>.</summary>
        private static double StepSizeContractionFactorDefault = 0.78;
        /// <summary>Default rate limit <see cref="StepSizeContractionFactorRateLimit"/> above which step sizes are contracted, currently <b>0.42</b>.</summary>
        private static double StepSizeContractionFactorRateLimitDefault = 0.42;
        /// <summary>Default for <see cref="NoIterationAtStepLevelMax"/>, currently <b>50</b>.</summary>
        private static int NoIterationAtStepLevelMaxDefault = 50;
        /// <summary>Default lower bound of the convergence rate, currently <b>0.05</b>.</summary>
        private static double Rate_Min_Default = 0.05;
        /// <summary>Default upper bound of the convergence rate, currently <b>0.98</b>.</summary>
        private static double Rate_Max_Default = 0.98;
        #endregion
        #region Constructors ..........................................................................
        /// <summary>Initialize <see cref="OptimizerVector_SystematicWalk"/> with default settings.</summary>
        public OptimizerVector_SystematicWalk() { NoIterationAtStepLevelMax = NoIterationAtStepLevelMaxDefault; }

        /// <summary>Initialize <see cref="OptimizerVector_SystematicWalk"/> with cost function and accuracy limit.</summary>
        /// <param name="F">Function object <see cref="Function"/>.</param>
        /// <param name="Eps">The accuracy to calculate unknown <see cref="x"/> until step presumed zero.</param>
        public OptimizerVector_SystematicWalk(NumericFunction.Vector2Scalar F, double Eps) : this(F) { this.Eps = Eps; }

        /// <summary>Initialize <see cref="OptimizerVector_SystematicWalk"/> with cost function.</summary>
        /// <param name="F">Function object <see cref="Function"/>.</param>
        public OptimizerVector_SystematicWalk(NumericFunction.Vector2Scalar F) : this() { this.F = F; }

        /// <summary>Initialize <see cref="OptimizerVector_SystematicWalk"/> with values from <see cref="OptimizerVector_SystematicWalk"/>.</summary>
        public OptimizerVector_SystematicWalk(OptimizerVector_SystematicWalk From)
        {
            // The copy shares the cost function delegate but clones the step-size arrays and the
            // best point, so a later run of either object does not change the other's arrays.
            // Active_ and NoIterationAtStepLevelMax are not copied, so the copy keeps its own
            // values for them.
            Error_ = From.Error_;
            Rate_ = From.Rate_;
            CancellationPending = From.CancellationPending;
            Norm_ = From.Norm_;
            F_ = From.F_;
            pt_Best = From.pt_Best.CloneSmart();

            Eps_ = From.Eps_;
            Rate_Min = From.Rate_Min;
            Rate_Max = From.Rate_Max;
            Iteration_ = From.Iteration_;
            Iteration_max_ = From.Iteration_max_;
            Iteration_min_ = From.Iteration_min_;

            StepSizeMinDefault = From.StepSizeMinDefault;
            StepSizeMaxDefault = From.StepSizeMaxDefault;
            StepSizeMin_ = From.StepSizeMin_.CloneSmart();
            StepSizeMax_ = From.StepSizeMax_.CloneSmart();
            StepSizeContractionFactor_ = From.StepSizeContractionFactor_;
            StepSizeContractionFactorRateLimit_ = From.StepSizeContractionFactorRateLimit_;
        }

        /// <summary>Recurrent, polymorphic, XML, Json and Assembly Code persistence.</summary>
        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix = prefix + "_";
            // The class version is written under key 0 so that SetObjectData can tell which of the
            // later keys are present. Raise ClassVersion when keys are added.
            info.AddValue(prefix + (0).ToString(), ClassVersion);
            base.GetObjectData(prefix + (1).ToString(), info, context);

            info.AddValue(prefix + (10).ToString(), Eps_);

            info.AddValue(prefix + (11).ToString(), Rate_Min);
            info.AddValue(prefix + (12).ToString(), Rate_Max);
            info.AddValue(prefix + (13).ToString(), Iteration_max_);
            info.AddValue(prefix + (14).ToString(), Iteration_min_);

            info.AddValue(prefix + (15).ToString(), StepSizeMinDefault);
            info.AddValue(prefix + (16).ToString(), StepSizeMaxDefault);
            // The arrays are cast to object so that null and whole arrays are passed to the
            // generic AddValue overload. SetObjectData reads them back as double[] and bool[].
            info.AddValue(prefix + (17).ToString(), (object)StepSizeMin_);
            info.AddValue(prefix + (18).ToString(), (object)StepSizeMax_);
            info.AddValue(prefix + (19).ToString(), (object)Active_);

            info.AddValue(prefix + (20).ToString(), StepSizeContractionFactor_);
            info.AddValue(prefix + (21).ToString(), StepSizeContractionFactorRateLimit_);
        }

        /// <summary>Recurrent, polymorphic, XML, Json and Assembly Code persistence.</summary>
        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // The flag prevents a nested call on the same object from reading the data again while
            // a read is in progress. It is cleared in the finally block even when reading throws.
            if (SetObjectDataActive) return;

            SetObjectDataActive = true;
            try
            {
                prefix = prefix + "_";
                // The numeric keys 0 to 21 form the stored layout and must match GetObjectData.
                // Renumbering them breaks data that has already been saved. Keys 20 and 21 are
                // read only for version 1 or later, and older data gets the default contraction
                // settings.
                var version = info.GetInt32(prefix + (0).ToString());
                base.SetObjectData(prefix + (1).ToString(), info, context);

                // This goes through the Eps property, so a stored value below Eps_min is raised to
                // Eps_min.
                Eps = info.GetDouble(prefix + (10).ToString());

                Rate_Min = info.GetDouble(prefix + (11).ToString());
                Rate_Max = info.GetDouble(prefix + (12).ToString());
                Iteration_max_ = info.GetInt64(prefix + (13).ToString());
                Iteration_min_ = info.GetInt64(prefix + (14).ToString());

                StepSizeMinDefault = info.GetDouble(prefix + (15).ToString());
                StepSizeMaxDefault = info.GetDouble(prefix + (16).ToString());
                StepSizeMin_ = info.GetValue<double[]>(prefix + (17).ToString());
                StepSizeMax_ = info.GetValue<double[]>(prefix + (18).ToString());
                Active_ = info.GetValue<bool[]>(prefix + (19).ToString());

                StepSizeContractionFactor = version >= 1 ? info.GetDouble(prefix + (20).ToString()) : StepSizeContractionFactorDefault;
                StepSizeContractionFactorRateLimit = version >= 1 ? info.GetDouble(prefix + (21).ToString()) : StepSizeContractionFactorRateLimitDefault;
            }
            catch (Exception e) { base.ExceptionRequest(GetType().Name + ".SetObjectData: Exception deserializing data.", e); }
            finally { SetObjectDataActive = false; }
        }
        private bool SetObjectDataActive = false;
        #endregion
        #region Parameters ............................................................................
        /// <summary>This is a vector of scalar <see cref="x"/> values referred to by parameter numeric base objects. It supports the recursive access to parameters of all dependent objects down the containment hierarchy.</summary>
        public override double[] DoubleData
        {
            get
            {
                // The order of these four entries is the parameter order used by DoubleName,
                // DoubleDataDescription, DoubleUnitId, DoubleRange and the DoubleData setter.
                // Change them together. A new array is built on each call.
                return new double[] { Eps_, StepSizeContractionFactor, StepSizeMinDefault, StepSizeMaxDefault };
            }
            set
            {
                if (value == null)
                    ExceptionRequest(GetType().Name + ".DoubleData: DoubleData cannot be null.");
                else if (!(value.Length == DoubleLength)) ExceptionRequest(GetType().Name + ".DoubleData: DoubleData array size mismatch, value.Length = " + value.Length + ", expected length = " + DoubleLength + ".");
                else
                {
                    // Index 0 is written to the field directly, while indices 1 to 3 go through
                    // their properties.
                    Eps_ = value[0];
                    StepSizeContractionFactor = value[1];
                    StepSizeMinDefault = value[2];
                    StepSizeMaxDefault = value[3];

                    DataChanged = true;
                }
            }
        }

        /// <summary>This is a vector of Boolean parameter active flags associated with this <see cref="OptimizerVector_SystematicWalk"/>, which correspondent to each parameter in <see cref="DoubleData"/>. Active may be set true when the formula provides a sufficiently accurate result, or if the value is not used at all e.g. when an alternative formula is chosen.</summary>
        public override bool[] DoubleActive
        {
            get
            {
                // The flags are created lazily with one entry per DoubleData parameter, all false.
                if (Active_ == null) Active_ = new bool[DoubleLength];
                return Active_;
            }
            set
            {
                if (value == null) ExceptionRequest(GetType().Name + ".set_DoubleActive: Value cannot be null.");
                else if (!(value.Length == DoubleLength))
                    ExceptionRequest(GetType().Name + ".set_DoubleActive: Parameter array size mismatch, value.Length = " + value.Length + ", expected length = " + DoubleLength + ".");
                else
                {
                    Active_ = value;
                    DoubleActiveChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        private bool[] Active_ = null;

        /// <summary>This event is fired when the <see cref="DoubleActive"/> flag has changed.</summary>
        public override event EventHandler DoubleActiveChanged;

        /// <summary>This is a vector of computer <see cref="DoubleData"/> names.</summary>
        public override string[] DoubleName
        {
            get { return new[] { "accuracy limit", "step size contraction factor", "minimum step size", "maximum step size" }; }
        }

        /// <summary>User-readable information about the list of <see cref="x"/> of this object, one-by-one. This is used to build summaries also used in parameter grids and particularly useful when the data is not exposed as public property, for example when the declared variable type is List of IDataState.</summary>
        public override string[] DoubleDataDescription
        {
            get { return new[] { "accuracy limit", "step size contraction factor", "minimum step size", "maximum step size" }; }
        }

        /// <summary>Optional delegate to an external user-implemented function that returns a measuring-unit identifier from a measuring-unit code string. <see cref="Data.UnitId">UnitId</see> is a personal choice of sequential identification numbers at the discretion of the individual programmer. The user-implemented, external measuring-unit management system has all powers to translate individual <see cref="UnitId">UnitId</see> parameters to text in any user interface.</summary>
        public override IUnitId[] DoubleUnitId
        {
            get { return new IUnitId[] { UnitId.RelativeError, UnitId.NoneFraction, UnitId.NoneSiOnly, UnitId.NoneSiOnly }; }
        }

        /// <summary>This is a vector of <see cref="RangeScalar"/> limiting the scalar <see cref="x"/> values referred to by parameter numeric base objects.</summary>
        public override IRangeScalar[] DoubleRange
        {
            get { return new IRangeScalar[] { new RangeScalar(0.0, 1.0), new RangeScalar(0.01, 0.99), RangeScalar.Zero2PosInf, RangeScalar.Zero2PosInf }; }
        }

        /// <summary>This is the number of scalar <see cref="x"/> values referred to by parameter Double base object.</summary>
        public override int DoubleLength
        {
            // This length is derived from a freshly built DoubleData array, so it stays in step
            // with that getter, but it allocates on each call.
            get { return DoubleData.Length; }
        }

        /// <summary>This is a vector of int parameters <see cref="x"/> referred to by parameter numeric base objects. It supports the recursive access to parameters of all dependent objects down the containment hierarchy.</summary>
        public override int[] IntData
        {
            // The iteration limits are stored as long and exposed here as int. The order is
            // minimum first, then maximum, matching IntName, IntDataMin and IntDataMax.
            get { return new int[] { Iteration_min_.ToInt(), Iteration_max_.ToInt() }; }
            set
            {
                if (value == null)
                    ExceptionRequest(GetType().Name + ".IntData: IntData cannot be null.");
                else if (!(value.Length == IntLength)) ExceptionRequest(GetType().Name + ".IntData: IntData array size mismatch, value.Length = " + value.Length + ", expected length = " + IntLength + ".");
                else
                {
                    Iteration_min_ = value[0];
                    Iteration_max_ = value[1];

                    DataChanged = true;
                }
            }
        }

        /// <summary>vector of upper stops of int parameters <see cref="IntData"/> referred to by parameter numeric base objects. The upper stops are determined depending on the type of value. Int32 often requires an upper stop of a number with less than half the maximum number of digits of Int32, which reads roughly 9 digits.</summary>
        public override int[] IntDataMax
        {
            get { return new int[] { 100000, 100000 }; }
        }

        /// <summary>Vector of lower stops of int parameters <see cref="IntData"/> referred to by parameter numeric base objects. The lower stops are determined depending on the type of value. Int32 often requires a lower stop of zero, if only positive numbers make sense, which can be tweaked in <see cref="DataLimits"/>.</summary>
        public override int[] IntDataMin
        {
            get { return new int[] { 1, 10 }; }
        }

        /// <summary>This is a vector of computer <see cref="IntData"/> names.</summary>
        public override string[] IntName
        {
            get { return new[] { "iterations minimum", "iterations maximum" }; }
        }

        /// <summary>User-readable information about the list of int <see cref="x"/> values of this object, one-by-one. This is used to build summaries also used in parameter grids and particularly useful when the data is not exposed as public property, for example when the declared variable type is List of IDataState.</summary>
        public override string[] IntDataDescription
        {
            get { return new[] { "Minimum number of iterations", "Maximum number of iterations." }; }
        }

        /// <summary>This is the number of int <see cref="x"/> values referred to by parameter numeric base objects.</summary>
        public override int IntLength
        {
            get { return IntData.Length; }
        }

        /// <summary>Sets the default values of parameters.</summary>
        public override void DataDefault()
        {
            Rate_Min = Rate_Min_Default;
            Rate_Max = Rate_Max_Default;
            Eps_ = Eps_default_;
            Iteration_max_ = Iteration_max_default;
            Iteration_min_ = Iteration_min_default;

            StepSizeContractionFactor = StepSizeContractionFactorDefault;
            StepSizeMinDefault = StepSizeMinDefaultDefault;
            StepSizeMaxDefault = StepSizeMaxDefaultDefault;

            DataChanged = true;
        }
        #endregion
        #region Methods ...............................................................................
        /// <summary>Creates a copy of this <see cref="OptimizerVector_SystematicWalk"/> object.</summary>
        /// <returns>The cloned <see cref="OptimizerVector_SystematicWalk"/> object.</returns>
        public object Clone() { return new OptimizerVector_SystematicWalk(this); }

        /// <summary>Converts the value of this instance to a <see cref="String"/> that displays some properties of this <see cref="OptimizerVector_SystematicWalk"/>.</summary>
        /// <returns>A string describing the calculation method.</returns>
        public override string ToString()
        {
            return GetType().DisplayName() + " - Eps = " + Eps + ", Step fac = " + StepSizeContractionFactor + ", Rate max step fac  = " + StepSizeContractionFactorRateLimit + ", Iter min = " + Iteration_min + ", Iter max = " + Iteration_max;
        }
        #endregion
        #region Management  Properties ................................................................
        /// <summary>When calling method <see cref="solve"/> from a parallel task or thread, the developer may provide a mechanism to allow the user to cancel the calculation.</summary>
        public void cancel() { CancellationPending = true; }

        /// <summary>Detects whether a running process has been cancelled, <seealso cref="cancel"/>. During the time a process is running, this property is false. A running process may be cancelled by calling method <see cref="cancel"/>. When a running process is cancelled, this property assumes value true.</summary>
        public bool Cancelled { get { return CancellationPending; } }

        /// <summary>Readonly, true while the method <see cref="solve"/> is running.</summary>
        public bool IsRunning { get; private set; } = false;

        /// <summary>Recurrence accuracy on semi-logarithmic scale, on which the <see cref="Rate"/> of convergence may safely be calculated from every added digit. On a linear scale this corresponds to the logarithmic differences between successive iterates without reducing the stepwidth.</summary>
        public double Eps { get { return Eps_; } set { if (value < Eps_min) value = Eps_min; Eps_ = value; } }
        /// <summary>
        /// The field is initialized from the shared default at construction, so changing
        /// Eps_default later does not affect existing instances until DataDefault is called.
        /// </summary>
        private double Eps_ = Eps_default;

        /// <summary>The difference <see cref="SolutionCostFunction"/> at <see cref="Solution"/> to the expected value. This is a quality estimate of the result, which to stay on semi-logarithmic scale depends on the <see cref="Rate"/> of convergence.</summary>
        public double Error { get { return Error_; } }
        private double Error_ = 0;

        /// <summary>Rate of convergence until <see cref="Error"/> falls below <see cref="Eps"/>. Slow convergence cannot reach the precision set in <see cref="Eps"/> and will be limited to the number of iterations <see cref="Iteration_max"/>, until <see cref="Error"/> is discarded.</summary>
        private double Rate_ = double.NaN;

        /// <summary>Lower bound of accelerating the convergence rate <see cref="Rate"/> at which the unknown <see cref="x"/> is being recalculated.</summary>
        private double Rate_Min = Rate_Min_Default;

        /// <summary>Upper bound of decelerating the convergence rate <see cref="Rate"/> at which the unknown <see cref="x"/> is being recalculated.</summary>
        private double Rate_Max = Rate_Max_Default;

        /// <summary>Number of iterations of the <see cref="solve"/> method. This property is set after each iterate of the <see cref="solve(double[])"/> method. This has an ordering role with respect to <see cref="Iteration_max"/> and <see cref="Iteration_min"/> in <see cref="IteratableCalculation{X}"/> objects within <see cref="Calculation{X}"/> containers.</summary>
        public long Iteration { get { return Iteration_; } }
        private long Iteration_ = 0;

        /// <summary>Maximum number of iterations of the <see cref="solve(double[])"/> method. This is usually only reached when the specified <see cref="Eps">accuracy</see> cannot be satisfied. A limit at this <see cref="Iteration_max">maximum number of iterations</see> will end the calculation.</summary>
        public long Iteration_max
        {
            get { return Iteration_max_; }
            // At least two iterations are enforced.
            set { Iteration_max_ = Math.Max(2, value); }
        }
        private long Iteration_max_ = Iteration_max_default;

        /// <summary>Minimum number of iterations of the <see cref="solve(double[])"/> method. This is the minimum number of iterations at which the calculation may stop, as long as the specified <see cref="Eps">accuracy</see> is satisfied. This property has an ordering role with respect to <see cref="Iteration_max"/> and <see cref="Iteration"/> in <see cref="IteratableCalculation{X}"/> objects within <see cref="Calculation{X}"/> containers.</summary>
        public long Iteration_min
        {
            get { return Iteration_min_; }
            // At least one iteration is enforced.
            set { Iteration_min_ = Math.Max(1L, value); }
        }
        private long Iteration_min_ = Iteration_min_default;

        /// <summary>Result vector of unknown <see cref="x"/> variables after calling the <see cref="solve"/> method. The elements of this solution may be unsorted, i.e. the smallest element of the solution is not necessarily found on the first array position. The solution quality, in the sense of error of approximation, can be estimated from the accuracy, i.e. <see cref="Eps"/> and property <see cref="Error"/>.</summary>
        public double[] Solution { get { return pt_Best == null ? null : pt_Best.x; } }

        /// <summary>Cost function value. Value of the cost function <see cref="F"/> at the solution <see cref="Solution"/>.</summary>
        public double SolutionCostFunction { get { return pt_Best == null ? double.NaN : pt_Best.F_x; } }

        /// <summary>Maximum number of successive cycles without improvement at the current step level before the iteration stops.</summary>
        public int NoIterationAtStepLevelMax { get; set; }
        #endregion
        #region Methods ...............................................................................
        /// <summary>Creates an optimum approximating <paramref name="x0"/> associated to the minimum of a non-linear multi-dimensional function <msub><mi>F</mi><mi>x</mi></msub> such that <msub><mi>F</mi><mi>x</mi></msub>(<paramref name="x0"/>) &#x26A0; min <msub><mi>F</mi><mi>x</mi></msub>(<paramref name="x0"/>). This local optimization method may be started repeatedly with different initial points <paramref name="x0"/> in order to obtain multiple solutions defining the maximum range of the cost function <msub><mi>F</mi><mi>x</mi></msub>(<paramref name="x0"/>).</summary>
        /// <param name="x0">Initial guess at the position of the minimum of cost function <msub><mi>F</mi><mi>x</mi></msub>(<paramref name="x0"/>).</param>
        /// <returns>Best fit value <paramref name="x0"/> that produces the least output value of cost function <msub><mi>F</mi><mi>x</mi></msub>(<paramref name="x0"/>).</returns>
        public double[] solve(params double[] x0)
        {
            solveStarted?.Invoke(this, EventArgs.Empty);
            // The stored step-size vectors are used only when they have at least as many entries
            // as x0, and then only their first x0.Length entries. Otherwise every component gets
            // StepSizeMinDefault or StepSizeMaxDefault. For example, with three unknowns and no
            // stored vectors, the run starts from a step of 100.0 in each direction and stops
            // refining a direction below 1e-5.
            var v = solve(new OptimizerVector_NelderMead.Point(F(x0), x0)
            , StepSizeMin.LengthSafe() >= x0.Length ? StepSizeMin.Section(0, x0.Length) : new double[x0.Length].AssignConst(StepSizeMinDefault)
            , StepSizeMax.LengthSafe() >= x0.Length ? StepSizeMax.Section(0, x0.Length) : new double[x0.Length].AssignConst(StepSizeMaxDefault));
            solveFinished?.Invoke(this, EventArgs.Empty);
            return v;
        }

        /// <summary>Event handler indicating the start of iterations.</summary>
        public event EventHandler solveStarted;
        /// <summary>Event handler called after each optimization step indicating the objective function value.</summary>
        public event CancelEventHandler solveIterated;
        /// <summary>Event handler indicating that a minimum has been found and iterations finish.</summary>
        public event EventHandler solveFinished;

        /// <summary>Creates an optimum approximating <paramref name="x0"/> associated to the minimum of a non-linear multi-dimensional function <msub><mi>F</mi><mi>x</mi></msub> such that <msub><mi>F</mi><mi>x</mi></msub>(<paramref name="x0"/>) &#x26A0; min <msub><mi>F</mi><mi>x</mi></msub>(<paramref name="x0"/>). This local optimization method may be started repeatedly with different initial points <paramref name="x0"/> in order to obtain multiple solutions defining the maximum range of the cost function <msub><mi>F</mi><mi>x</mi></msub>(<paramref name="x0"/>).
        /// </summary>
        /// <param name="x0">A point object holding unknown <see cref="OptimizerVector_NelderMead.Point.x"/> values for the iteration a and the evaluated cost function <see cref="OptimizerVector_NelderMead.Point.F_x"/>.</param>
        /// <param name="StepSizeMin">The vector of unknown <see cref="OptimizerVector_NelderMead.Point.x"/> dependent smallest step size.</param>
        /// <param name="StepSizeMax">The vector of unknown <see cref="OptimizerVector_NelderMead.Point.x"/> dependent largest step size.</param>
        /// <returns>Unknown <see cref="OptimizerVector_NelderMead.Point.x"/> values for the iteration a and the evaluated cost function <see cref="OptimizerVector_NelderMead.Point.F_x"/>.</returns>
        public double[] solve(OptimizerVector_NelderMead.Point x0, double[] StepSizeMin, double[] StepSizeMax)
        {
            // A call made while a run is already in progress returns null at once, so a handler of
            // solveIterated cannot start a nested run on the same instance.
            if (IsRunning) return null;
            IsRunning = true;
            CancellationPending = false;
            try
            {
                if (x0 == null)
                {
                    ExceptionRequest(GetType().Name + ".solve: Initial point cannot be null."); return null;
                }
                if (!(StepSizeMin.LengthSafe() == StepSizeMax.LengthSafe())) { ExceptionRequest(GetType().Name + ".solve: Array size mismatch, StepSizeMin.Length = " + StepSizeMin.LengthSafe() + ", StepSizeMax.Length = " + StepSizeMax.LengthSafe() + "."); return null; }
                if (!(x0.x.LengthSafe() == StepSizeMax.LengthSafe())) { ExceptionRequest(GetType().Name + ".solve: Array size mismatch, x0.Length = " + x0.x.LengthSafe() + ", StepSizeMax.Length = " + StepSizeMax.LengthSafe() + "."); return null; }
                solveStarted?.Invoke(this, EventArgs.Empty);
                // A limit of 1 or less is replaced by the default of 50 before the run starts.
                if (!(NoIterationAtStepLevelMax > 1)) NoIterationAtStepLevelMax = NoIterationAtStepLevelMaxDefault;

                var n = x0.x.LengthSafe();
                // The best point starts as the initial point with its supplied cost value, and
                // every trial is compared against it.
                pt_Best = x0;
                // The walk starts with the largest step sizes. StepSizeReRunFactor sets the
                // starting step of the second pass to a tenth of StepSizeMax, for example 100.0
                // becomes 10.0.
                var StepSize = StepSizeMax.CloneSmart(); const double StepSizeReRunFactor = 0.1; bool Converge = false;

                Iteration_ = 0;
                bool restart;
                // This loop runs at most twice. The first time the error criterion is met,
                // Converge is set and the search restarts from the current best point with the
                // smaller steps. The second time it is met, the run ends. A restart keeps pt_Best
                // and Iteration_, but F_x, F_x0 and F_x1 are reset to NaN, so the rate estimate
                // starts over.
                do
                {
                    restart = false;
                    double
                        F_x = double.NaN,
                        F_x0 = double.NaN,
                        F_x1 = double.NaN;
                    bool solutionFound = false;
                    int iterateAtStepLevel = 0;
                    // Each pass of this loop is one cycle over all coordinates. It ends on the
                    // second convergence, on cancellation, on a restart, when Iteration_max is
                    // reached, or after too many cycles without improvement.
                    for (; ; )
                    {
                        var improveAtStepLevel = false;
                        for (int k = 0; k < n; k++)
                        {
                            // Directions whose step has shrunk below their minimum are skipped.
                            // When every direction is skipped, no cycle can improve, and the loop
                            // ends through the no-improvement counter.
                            if (StepSize[k] >= StepSizeMin[k])
                            {
                                improveAtStepLevel |= IterateComponent(k, StepSize[k], 10);
                            }
                            if (CancellationPending) break;
                        }
                        if (improveAtStepLevel) iterateAtStepLevel = 0;
                        else
                        {
                            // The counter is checked before it is incremented, so the loop breaks
                            // on the cycle after the counter passes NoIterationAtStepLevelMax.
                            // With the default of 50, that is 52 successive cycles without
                            // improvement. Any improving cycle resets the counter to zero.
                            if (iterateAtStepLevel > NoIterationAtStepLevelMax) break;
                            else iterateAtStepLevel += 1;
                        }

                        // The cost values of the last three cycles are shifted along. The absolute
                        // value is used so that the ratio and error below stay non-negative for
                        // cost functions that take negative values.
                        F_x1 = F_x0; F_x0 = F_x; F_x = Math.Abs(pt_Best.F_x);
                        // The rate is the ratio of successive cost decreases. With F values of 10,
                        // 6 and 4 over three cycles, it is |(4-6)/(6-10)| = 0.5. Before three
                        // values exist, F_x/F_x0 is used instead. The result is clamped to
                        // [Rate_Min, Rate_Max] and then to at most 0.75. Until Iteration_ exceeds
                        // 1, or while a value is still NaN, the rate is fixed at 0.5.
                        if (Iteration_ > 1 && !double.IsNaN(F_x0) && !double.IsNaN(F_x)) Rate_ = Math.Min(Math.Min(Rate_Max, Math.Max(Rate_Min, Math.Abs(double.IsNaN(F_x1) ? F_x / F_x0 : (F_x - F_x0) / (F_x0 - F_x1)))), 0.75); else Rate_ = 0.5;
                        // A ratio of 0/0, which happens when the cost did not change over the last
                        // cycles, yields NaN here and is replaced by 0.75.
                        if (double.IsNaN(Rate_)) Rate_ = 0.75;
                        // This estimates the remaining error as the tail of a geometric series,
                        // rate/(1-rate) times the last decrease. With a rate of 0.5 and a decrease
                        // from 6 to 4, the error is 1 * 2 = 2. The rate cap of 0.75 bounds the
                        // factor at 3. On the first cycle, with no previous value, the cost itself
                        // is used.
                        Error_ = (Rate_ / (1 - Rate_)) * (!double.IsNaN(F_x0) ? Math.Abs(F_x - F_x0) : F_x);
                        // Both conditions are required. Iteration_ counts cost evaluations, not
                        // cycles, so Iteration_min_ limits the number of evaluations before
                        // convergence may be accepted.
                        if (Error_ < Eps_ && Iteration_ > Iteration_min_)
                            if (!Converge)
                            {
                                Converge = true;
                                StepSize = StepSizeMax.Convert((dx) => dx * StepSizeReRunFactor);
                                restart = true;
                                break;
                            }
                            else
                            {
                                solutionFound = true;
                                break;
                            }

                        // Steps shrink when the progress per cycle is slow or when a whole cycle
                        // found no improvement. With the default factor of 0.78, a step of 100.0
                        // becomes 78.0 and then 60.84. All components shrink together, including
                        // those already below their minimum.
                        if (Rate_ > StepSizeContractionFactorRateLimit || !improveAtStepLevel) StepSize = StepSize.Convert((dx) => StepSizeContractionFactor * dx);

                        if (CancellationPending || solutionFound || Iteration_ >= Iteration_max_) break;
                    }
                } while (restart);
                solveFinished?.Invoke(this, EventArgs.Empty);

                // The result is the coordinate array of the best point, which is also what
                // Solution returns.
                return pt_Best.x;
            }
            finally { IsRunning = false; }
        }
        /// <summary>
        /// This walks along coordinate Idx from the best point. It tries +dx first, then -dx, and
        /// keeps stepping in the successful direction for at most IterationMax further steps,
        /// stopping at the first step that does not lower the cost. It returns true when pt_Best
        /// moved and false when neither direction improved. Ties count as no improvement, because
        /// the comparison uses &gt;=.
        /// </summary>
        private bool IterateComponent(int Idx, double dx, int IterationMax)
        {
            // xk is a copy, so pt_Best.x is not changed by the trial steps. Each accepted point
            // gets its own copy, because xk keeps moving.
            var xk = pt_Best.x.CloneSmart(); xk[Idx] += dx;
            var pt = new OptimizerVector_NelderMead.Point(F(xk), xk.CloneSmart());
            if (pt.F_x >= pt_Best.F_x)
            {
                // After negating dx, adding 2*dx moves from x+dx to x-dx, which is the mirrored
                // trial point. dx stays negative for the stepping loop below.
                solveIterated_Invoke(); dx = -dx; xk[Idx] += 2 * dx;

                pt = new OptimizerVector_NelderMead.Point(F(xk), xk.CloneSmart());
                if (pt.F_x >= pt_Best.F_x)
                {
                    // Each cost evaluation calls solveIterated_Invoke once, so Iteration_ grows by
                    // one per evaluation, including rejected trial points.
                    solveIterated_Invoke(); return false;
                }
            }
            pt_Best = pt; solveIterated_Invoke();

            for (int k = 1; ; k++)
            {
                // Cancellation is checked before each further step, so a cancelled run stops after
                // the evaluation in progress.
                if (k > IterationMax || CancellationPending) break;

                xk[Idx] += dx;
                pt = new OptimizerVector_NelderMead.Point(F(xk), xk.CloneSmart());

                if (pt.F_x >= pt_Best.F_x) break;

                pt_Best = pt; solveIterated_Invoke();
            }
            return true;
        }
        private OptimizerVector_NelderMead.Point pt_Best = null;
        #endregion
        #region Management ............................................................................
        private CancelEventArgs CancelEventArg = new CancelEventArgs();
        /// <summary>
        /// The same event argument object is reused for every call, so Cancel is reset to false
        /// before each invocation. A handler that sets Cancel turns it into a pending cancellation,
        /// and the walk loops then stop at their next check.
        /// </summary>
        private void solveIterated_Invoke() { Iteration_++; if (solveIterated != null) { CancelEventArg.Cancel = false; solveIterated.Invoke(this, CancelEventArg); if (CancelEventArg.Cancel) cancel(); } }
        private bool CancellationPending = false;
        #endregion
        #region Management Properties .........................................................................
        /// <summary>Factor by which the step sizes are contracted after a cycle, limited to the range 0.01 to 0.99.</summary>
        public double StepSizeContractionFactor
        {
            get { return StepSizeContractionFactor_; }
            // The factor is held within 0.01 to 0.99, so every contraction strictly shrinks the
            // steps and never drops them to zero.
            set { StepSizeContractionFactor_ = Basics.ClassExtensions.Max(Basics.ClassExtensions.Min(value, 0.99), 0.01); }
        }
        private double StepSizeContractionFactor_ = StepSizeContractionFactorDefault;
        /// <summary>Convergence rate above which the step sizes are contracted by <see cref="StepSizeContractionFactor"/>, limited to the range 0.01 to 0.7.</summary>
        public double StepSizeContractionFactorRateLimit
        {
            get { return StepSizeContractionFactorRateLimit_; }
            // The limit is held within 0.01 to 0.7. Because the rate is capped at 0.75, a limit
            // close to 0.7 still allows contraction on slow progress.
            set { StepSizeContractionFactorRateLimit_ = Basics.ClassExtensions.Max(Basics.ClassExtensions.Min(value, 0.7), 0.01); }
        }
        private double StepSizeContractionFactorRateLimit_ = StepSizeContractionFactorRateLimitDefault;
        /// <summary>Smallest step size assumed in each unknown's direction <see cref="x"/> below which the method refers to the result as a solution.</summary>
        public double[] StepSizeMin { get { return StepSizeMin_; } }
        private double[] StepSizeMin_ = null; public double StepSizeMinDefault = StepSizeMinDefaultDefault;

        /// <summary>Largest step size assumed in each unknown's direction <see cref="x"/>, used as the initial step size.</summary>
        public double[] StepSizeMax { get { return StepSizeMax_; } }
        private double[] StepSizeMax_ = null; public double StepSizeMaxDefault = StepSizeMaxDefaultDefault;

        /// <summary>Sets a vector of smallest step size fractions <see cref="StepSizeMin"/> and largest step size <see cref="StepSizeMax"/> assumed in each unknown's direction <see cref="x"/>.</summary>
        public void StepSizeSet(double[] StepSizeMin, double[] StepSizeMax)
        {
            if (!(StepSizeMin.LengthSafe() == StepSizeMax.LengthSafe())) { ExceptionRequest(GetType().Name + ".StepSizeSet: Array size mismatch, StepSizeMin.Length = " + StepSizeMin.LengthSafe() + ", StepSizeMax.Length = " + StepSizeMax.LengthSafe() + "."); return; }
            // The arrays passed in are kept without copying, so later changes by the caller affect
            // later runs. Their length must match the number of unknowns, otherwise solve falls
            // back to the default step sizes.
            StepSizeMin_ = StepSizeMin;
            StepSizeMax_ = StepSizeMax;
        }

        /// <summary>Vector norm function, by default the maximum norm <see cref="OptimizerVector_NelderMead.Norm_Max"/>.</summary>
        public NumericFunction.Vector_Vector2Scalar Norm { get { return Norm_; } set { if (value == null) value = OptimizerVector_NelderMead.Norm_Max; Norm_ = value; } }
        private NumericFunction.Vector_Vector2Scalar Norm_ = OptimizerVector_NelderMead.Norm_Max;

        /// <summary>Function object encapsulating the cost function <msub><mi>F</mi><mi>x</mi></msub> to be minimized.</summary>
        public NumericFunction.Vector2Scalar F { get { return F_; } set { F_ = value; } }
        private NumericFunction.Vector2Scalar F_;
        #endregion
    }
}
