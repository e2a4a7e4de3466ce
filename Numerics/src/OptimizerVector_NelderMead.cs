/*
 * Minimizes a scalar function of a vector with a Nelder–Mead simplex search whose vertices are
 * kept sorted by function value, best first. A solve overload either builds a random simplex
 * around a start vector or takes a given one. Solve then repeats reflection, expansion,
 * contraction and shrink steps, and on each pass it computes a weighted center and estimates the
 * remaining error from how fast the simplex diameter shrinks. It stops once that estimate and the
 * spread of function values both fall below their limits after a minimum number of iterations, or
 * when cancelled or at the iteration cap. It also rebuilds the simplex around the best point now
 * and then, and the run state (best point, error, iteration count) stays on the instance
 * afterwards.
 */
using Basics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

namespace Numerics
{
    /// <summary>
    /// Optimizer configured through the parameter arrays DoubleData and IntData, plus the
    /// properties below. The simplex array, best point and counters are instance state that a run
    /// overwrites, so one instance runs one search at a time; IsRunning makes a nested call return
    /// null.
    /// </summary>
    [DisplayName("Nelder Mead simplex")]
    [DisplayIconName("OptimizerNelderMead")]
    [Description("Global Nelder Mead simplex method \n"
                + "applied until objective function is steady or minimum simlex diameter is reached."
    )]
    [LicenseProvider(typeof(BaseLicenseProvider))]
    public class OptimizerVector_NelderMead : ObjectParameterized, IOptimizerVector, ICloneable
    {
        #region Public Norm Methods
        /// <summary>
        /// Largest absolute component difference, starting from 0, so empty vectors give 0.
        /// Example: x={1,5}, y={3,4} gives max(2,1)=2. It is the default Norm used by
        /// SimplexDiameter_x; y must be at least as long as x.
        /// </summary>
        public static double Norm_Max(double[] x, double[] y)
        {
            double d = 0;
            for (int i = 0; i < x.Length; i++)
                d = Math.Max(d, Math.Abs(x[i] - y[i]));
            return d;
        }

        /// <summary>
        /// Sum of absolute component differences. Example: x={1,5}, y={3,4} gives 2+1=3.
        /// </summary>
        public static double Norm_SumAbs(double[] x, double[] y)
        {
            double d = 0;
            for (int i = 0; i < x.Length; i++)
                d += Math.Abs(x[i] - y[i]);
            return d;
        }

        /// <summary>
        /// Square root of the summed squared differences, i.e. the Euclidean distance. Example:
        /// x={1,5}, y={3,4} gives sqrt(4+1)≈2.236.
        /// </summary>
        public static double Norm_SumSqr(double[] x, double[] y)
        {
            double d = 0;
            for (int i = 0; i < x.Length; i++)
                d += (x[i] - y[i]) * (x[i] - y[i]);
            return Math.Sqrt(d);
        }
        #endregion

        #region Private Fields

        /// <summary>
        /// Lower floor applied by the Eps and Eps_default setters; a request of 1e-20 becomes
        /// 6e-14.
        /// </summary>
        public const double Eps_min = 6e-14;

        /// <summary>
        /// Starting value of Eps_ for instances constructed later; changing it does not touch
        /// existing instances.
        /// </summary>
        private static double Eps_default_ = 1e-10;

        /// <summary>
        /// Used both by the Error_regularize_ field initializer and by DataDefault.
        /// </summary>
        private static double Error_regularize_default = 6e-15;

        #endregion

        #region Obligatory data
        private const int ClassVersion = 0;
        #endregion

        #region Serialization

        /// <summary>
        /// Writes the class version at key "_0", the base data under prefix "_1", and the settings
        /// at "_10" to "_27". SetObjectData reads the same keys with matching types (the iteration
        /// counts as Int64), so a key number or type changed here must change there too. Run state
        /// such as Simplex, pt_Best and Iteration_ is not written.
        /// </summary>
        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0, ClassVersion);
            base.GetObjectData(prefix + 1, info, context);
            info.AddValue(prefix + 10, alpha_default);
            info.AddValue(prefix + 11, Error_regularize_);
            info.AddValue(prefix + 12, Active_);
            info.AddValue(prefix + 13, Retry_NaN_Max_);
            info.AddValue(prefix + 14, Retry_NaN_);
            info.AddValue(prefix + 15, Eps_);
            info.AddValue(prefix + 16, Eps_Zero_);
            info.AddValue(prefix + 17, Rate_Min);
            info.AddValue(prefix + 18, Rate_Max);
            info.AddValue(prefix + 19, Iteration_max_);
            info.AddValue(prefix + 20, Iteration_min_);
            info.AddValue(prefix + 21, Iteration_regularize_min_);
            info.AddValue(prefix + 22, Iteration_regularize_max_);
            info.AddValue(prefix + 23, (int)CenterMode);
            info.AddValue(prefix + 24, w_Reflect);
            info.AddValue(prefix + 25, w_Expand);
            info.AddValue(prefix + 26, w_Contract);
            info.AddValue(prefix + 27, w_Shrink);
        }

        /// <summary>
        /// Set while SetObjectData runs, so that a nested call made during deserialization returns
        /// at once instead of reading the data again.
        /// </summary>
        private bool SetObjectDataActive = false;

        /// <summary>
        /// Reads the keys written by GetObjectData. Error_regularize goes through its setter, which
        /// floors it at 0, while the other values go straight into the fields without the property
        /// clamps. A failure is passed to ExceptionRequest with the original exception, and the
        /// finally block always clears the re-entry flag.
        /// </summary>
        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            if (SetObjectDataActive)
                return;

            SetObjectDataActive = true;
            try
            {
                prefix += "_";
                int version = info.GetInt32(prefix + 0);
                base.SetObjectData(prefix + 1, info, context);
                alpha_default = info.GetDouble(prefix + 10);
                Error_regularize = info.GetDouble(prefix + 11);
                Active_ = info.GetValue<bool[]>(prefix + 12);
                Retry_NaN_Max_ = info.GetInt32(prefix + 13);
                Retry_NaN_ = info.GetInt32(prefix + 14);
                Eps_ = info.GetDouble(prefix + 15);
                Eps_Zero_ = info.GetDouble(prefix + 16);
                Rate_Min = info.GetDouble(prefix + 17);
                Rate_Max = info.GetDouble(prefix + 18);
                Iteration_max_ = info.GetInt64(prefix + 19);
                Iteration_min_ = info.GetInt64(prefix + 20);
                Iteration_regularize_min_ = info.GetInt64(prefix + 21);
                Iteration_regularize_max_ = info.GetInt64(prefix + 22);
                CenterMode = (CenterModes)info.GetInt32(prefix + 23);
                w_Reflect = info.GetDouble(prefix + 24);
                w_Expand = info.GetDouble(prefix + 25);
                w_Contract = info.GetDouble(prefix + 26);
                w_Shrink = info.GetDouble(prefix + 27);
            }
            catch (Exception ex)
            {
                ExceptionRequest(GetType().Name + ".SetObjectData: Exception deserializing data.", ex);
            }
            finally
            {
                SetObjectDataActive = false;
            }
        }

        #endregion

        #region Properties

        public override double[] DoubleData
        {
            get
            {
                // A new array on every read, ordered accuracy limit, stretch factor α,
                // regularization bound. DoubleName, DoubleDataDescription, DoubleUnitId and
                // DoubleRange use the same order.
                return new double[] { Eps_, alpha_default, Error_regularize };
            }
            set
            {
                if (value == null)
                    ExceptionRequest("OptimizerVector_NelderMead.DoubleData: DoubleData cannot be null.");
                else if (value.Length != DoubleLength)
                    ExceptionRequest("OptimizerVector_NelderMead.DoubleData: DoubleData array size mismatch, value.Length = " + value.Length.ToString()
                                                                                  + ", expected length = " + DoubleLength.ToString() + ".");
                else
                {
                    // Eps_ is assigned directly, so the Eps_min floor of the Eps setter does not
                    // apply here, whereas Error_regularize goes through its setter and is floored
                    // at 0.
                    Eps_ = value[0];
                    alpha_default = value[1];
                    Error_regularize = value[2];
                    DataChanged = true;
                }
            }
        }

        /// <summary>Interface IParameterized</summary>
		public override bool[] DoubleActive
        {
            // Created on first read as an all-false array whose length comes from DoubleLength,
            // which is 3.
            get
            {
                if (Active_ == null)
                    Active_ = new bool[DoubleLength];
                return Active_;
            }
            set
            {
                if (value == null)
                    ExceptionRequest(GetType().Name + ".set_DoubleActive: Value cannot be null.");
                else if (value.Length != DoubleLength)
                    ExceptionRequest(GetType().Name + ".set_DoubleActive: Parameter array size mismatch, value.Length = " + value.Length.ToString()
                                                                         + ", expected length = " + DoubleLength.ToString() + ".");
                else
                {
                    // The caller's array is stored as given, so later changes to it by the caller
                    // show through here.
                    Active_ = value;
                    if (DoubleActiveChanged != null)
                        DoubleActiveChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>Interface IParameterized</summary>
		public override event EventHandler DoubleActiveChanged;

        public override string[] DoubleName { get { return new string[] { "accuracy limit", "stretch factor α", "regularization proximity bound" }; } }

        public override string[] DoubleDataDescription
        {
            get
            {
                return new string[] { "Accuracy limit",
																	 "Expansion factor to regularize simplex. " + nl
																	+"Regular simplex is spanned by x[i] * (1  ± α) where x is a solution vector." + nl
																	+"Higher values lets optimizer search in a bigger range, but requires additional number of iterations to shrink simplex to applicable size." + nl
																	+"Smaller values improve solution locally with less iterations.",
																     "Proximity bound to regulariz simplex, i.e. if local solution is closer than specified limit simplex is regularized if minimum number of iterations is carried out."
				};
            }
        }
        /// <summary>
        /// Shared line break used to build the multi-line description above.
        /// </summary>
        static string nl = Environment.NewLine;

        public override IUnitId[] DoubleUnitId
        {
            get
            {
                return new IUnitId[] { UnitId.RelativeError
                                     , UnitId.NoneSiOnly
                                     , UnitId.RelativeError
                                    };
            }
        }

        public override IRangeScalar[] DoubleRange
        {
            get
            {
                return new IRangeScalar[]
                {
                        new RangeScalar(0.0, 1.0)
                    ,   new RangeScalar(0.00001, 1000000)
                    ,   new RangeScalar(0.0, 1.0)
                };
            }
        }

        /// <summary>
        /// Derived by building a DoubleData array, so it is 3 and allocates on each read.
        /// </summary>
        public override int DoubleLength
        {
            get { return DoubleData.Length; }
        }

        public override int[] IntData
        {
            get
            {
                // Iteration_min is cast from long to int for this array.
                return new int[] { Iteration_regularize_min, Iteration_regularize_max, (int)Iteration_min };
            }
            set
            {
                if (value == null)
                    ExceptionRequest("OptimizerVector_NelderMead.IntData: IntData cannot be null.");
                else if (value.Length != IntLength)
                    ExceptionRequest("OptimizerVector_NelderMead.IntData: IntData array size mismatch, value.Length = " + value.Length.ToString()
                                     + ", expected length = " + IntLength.ToString() + ".");
                else
                {
                    // The backing fields are written directly, so the floors in the property
                    // setters (40, 100 and 1) are not applied on this path.
                    Iteration_regularize_min_ = value[0];
                    Iteration_regularize_max_ = value[1];
                    Iteration_min_ = value[2];
                    DataChanged = true;
                }
            }
        }

        /// <summary>
        /// Bounds per IntData entry, in the same order as IntData.
        /// </summary>
        public override int[] IntDataMax { get { return new int[] { 100000, 10000000, 10000000 }; } }
        public override int[] IntDataMin { get { return new int[] { 20, 50, 1 }; } }
        public override string[] IntName { get { return new string[] { "minimum iterations to regularize", "maximum iterations to regularize", "iterations minimum" }; } }
        public override string[] IntDataDescription
        {
            get
            {
                return new string[] { "Minimum number of iterations between simplex regularizations. ",
                                     "Maximum number of iterations between simplex regularizations using stretch factor α. ",
                                     "Minimum number of iterations."
                };
            }
        }

        /// <summary>
        /// Derived by building an IntData array, so it is 3.
        /// </summary>
        public override int IntLength
        {
            get { return IntData.Length; }
        }

        /// <summary>
        /// Restores alpha, the regularization bound and the iteration limits. Eps_, Retry_NaN_Max_,
        /// CenterMode and the step weights keep their current values.
        /// </summary>
        public override void DataDefault()
        {
            alpha_default = alpha_default_default;
            Error_regularize = Error_regularize_default;
            Iteration_regularize_min = Iteration_regularize_min_default;
            Iteration_regularize_max = Iteration_regularize_max_default;
            Iteration_min_ = Iteration_min_default;
            Iteration_max_ = Iteration_max_default;
            DataChanged = true;
        }
        #endregion

        #region Constructors

        public OptimizerVector_NelderMead()
            : base()
        {
            DataRef = "Nelder J.A., Mead R., A simplex method for function minimization, Comput. J. 7(1965), pp 308 - 313.";
        }

        /// <summary>
        /// Eps goes through its setter, so values below Eps_min are raised to it.
        /// </summary>
        public OptimizerVector_NelderMead(NumericFunction.Vector2Scalar F, double Eps)
            : this(F)
        {
            this.Eps = Eps;
        }

        public OptimizerVector_NelderMead(NumericFunction.Vector2Scalar F)
            : this()
        {
            this.F = F;
        }

        /// <summary>
        /// Copies settings and run state from From. The F_ and Norm_ delegates are shared, not
        /// duplicated, and event subscribers are not carried over, so solveStarted, solveIterated,
        /// solveFinished and DoubleActiveChanged start empty on the copy.
        /// </summary>
        public OptimizerVector_NelderMead(OptimizerVector_NelderMead From)
        {
            alpha_default = From.alpha_default;
            Error_regularize_ = From.Error_regularize_;
            Error_ = From.Error_;
            Active_ = From.Active_.CloneSmart();
            Rate_ = From.Rate_;
            Retry_NaN_Max_ = From.Retry_NaN_Max_;
            Retry_NaN_ = From.Retry_NaN_;
            Eps_ = From.Eps_;
            Eps_Zero_ = From.Eps_Zero_;
            Rate_Min = From.Rate_Min;
            Rate_Max = From.Rate_Max;
            Iteration_ = From.Iteration_;
            Iteration_max_ = From.Iteration_max_;
            Iteration_min_ = From.Iteration_min_;
            Iteration_regularize_0 = From.Iteration_regularize_0;
            Iteration_regularize_min_ = From.Iteration_regularize_min_;
            Iteration_regularize_max_ = From.Iteration_regularize_max_;
            CancellationPending = From.CancellationPending;
            Norm_ = From.Norm_;
            F_ = From.F_;
            Simplex = From.Simplex.Convert(px => new Point(px.F_x, px.x.CloneSmart())) as Point[];
            CenterMode = From.CenterMode;
            w_Reflect = From.w_Reflect;
            w_Expand = From.w_Expand;
            w_Contract = From.w_Contract;
            w_Shrink = From.w_Shrink;
            pt_Best = From.pt_Best.CloneSmart();
        }

        /// <summary>
        /// Delegates to the copy constructor above.
        /// </summary>
        public virtual object Clone()
        {
            return new OptimizerVector_NelderMead(this);
        }
        #endregion

        public override string ToString()
        {
            return GetType().DisplayName() + " - Eps = " + Eps
                   + ", Eps reg = " + Error_regularize
                   + ", Iter min reg = " + Iteration_regularize_min
                   + ", Iter max reg = " + Iteration_regularize_max
                   + ", Iter min = " + Iteration_min
                   + ", Iter max = " + Iteration_max;
        }

        #region Static members

        /// <summary>
        /// One generator shared by every instance and seeded from the millisecond part of the
        /// current time. InitialSimplex draws its random offsets from it, so each run starts from a
        /// different simplex.
        /// </summary>
        static Random random = new Random(DateTime.Now.Millisecond);

        #endregion

        /// <summary>
        /// Only sets a flag. Solve checks it twice per iteration and returns the best point so far,
        /// and it resets the flag when it starts, so a cancel issued before a run has no effect on
        /// that run.
        /// </summary>
        public void cancel()
        {
            CancellationPending = true;
        }


        /// <summary>
        /// Norm selector 
        /// </summary>
        public NumericFunction.Vector_Vector2Scalar Norm
        {
            get { return Norm_; }
            // A null value falls back to Norm_Max, so Norm_ always holds a delegate for
            // SimplexDiameter_x.
            set
            {
                if (value == null)
                    value = Norm_Max;
                Norm_ = value;
            }
        }

        /// <summary>
        /// Objective function
        /// </summary>
        public NumericFunction.Vector2Scalar F
        {
            get { return F_; }
            set { F_ = value; }
        }

        public bool Cancelled { get { return CancellationPending; } }
        public bool IsRunning { get; private set; }

        /// <summary>
        /// Main loop. It relies on Simplex being sorted by F_x ascending, with index 0 the best and
        /// the last entry the worst. Points_Add, Points_ReplaceWorst and ShrinkSimplex keep that
        /// order, but a caller-supplied initial simplex is used in the order given. It returns the
        /// best point's vector, or null on re-entry or when no best point exists.
        /// </summary>
        private double[] Solve(params Point[] SimplexInit)
        {
            if (IsRunning)
                return null;

            IsRunning = true;
            try
            {
                Retry_NaN_ = 0;
                Iteration_ = 0;
                Iteration_regularize_0 = 0;
                CancellationPending = false;
                // Only the array is copied, so the Point objects are shared with the caller's
                // array.
                Simplex = SimplexInit.Clone() as Point[];
                pt_Best = null;
                Point pt_Reflect, pt_Expand, pt_Contract, pt, pt_Worst;
                double diameter = double.NaN, diameterBefore;
                // Threshold on the spread of function values. With the defaults it is 1e-10 × 1e-4
                // = 1e-14.
                double Eps_crit = Eps_ * Eps_Zero_;
                double Error_old = double.NaN;

                while (true)
                {
                    // A NaN function value anywhere, or a null simplex, uses up one retry: the
                    // simplex is rebuilt around the last best point using alpha_default. Once
                    // Retry_NaN_ goes past Retry_NaN_Max, the last best point is returned (or null
                    // if there is none). Error_ is then set back to the value of the iteration
                    // before, because the latest estimate came from the failing simplex.
                    if (Simplex_IsNaN(Simplex))
                    {
                        Retry_NaN_++;

                        if (Retry_NaN_ > Retry_NaN_Max)
                        {
                            if (Retry_NaN_Max > 0)
                                ExceptionRequest("OptimizerVector_NelderMead.solve: Simplex holds NaN assignment, " + Retry_NaN_Max.ToString() + " retries were made.");
                            else
                                ExceptionRequest("OptimizerVector_NelderMead.solve: Simplex holds NaN assignment.");

                            if (pt_Best != null)
                            {
                                Error_ = Error_old;
                                return pt_Best.x;
                            }
                            return null;
                        }

                        if (Simplex_IsNaN(pt_Best))
                        {
                            ExceptionRequest("OptimizerVector_NelderMead.solve: Simplex holds NaN assignment, "
                                              + Retry_NaN_.ToString() + " of " + Retry_NaN_Max.ToString() + " possible retries were made.  Unable to continue because best known solutions holds NaN assignment too.");
                            Error_ = Error_old;
                            return pt_Best.x;
                        }

                        Simplex = InitialSimplex(pt_Best.x, alpha_default, F_);

                        if (Simplex_IsNaN(Simplex))
                        {
                            ExceptionRequest("OptimizerVector_NelderMead.solve: Simplex holds NaN assignment, "
                                              + Retry_NaN_.ToString() + " of " + Retry_NaN_Max.ToString() + " possible retries were made.  Unable to continue because retry simplex holds NaN assignment too.");
                            Error_ = Error_old;
                            return pt_Best.x;
                        }
                    }

                    // The center is itself evaluated with F, so each iteration costs one call for
                    // it plus the calls for the trial points.
                    pt = CenterPoint(Simplex, CenterMode);

                    pt_Worst = Points_Worst(Simplex);
                    pt_Best = Points_Best(Simplex);

                    if (CancellationPending)
                        return pt_Best.x;

                    // diameterBefore is NaN on the first pass, which is why the rate below uses a
                    // fixed 0.5 until Iteration_ exceeds 1.
                    diameterBefore = diameter;
                    diameter = SimplexDiameter_x(Simplex, pt);

                    if (Iteration_ > 1)
                    {
                        // Shrink rate of the diameter between iterations, clamped to [Rate_Min,
                        // Rate_Max] = [0.05, 0.98]. A NaN ratio, for example 0/0 once the diameter
                        // reaches zero, is replaced by 0.75.
                        Rate_ = Math.Min(Rate_Max, Math.Max(Rate_Min, diameter / diameterBefore));
                        if (double.IsNaN(Rate_))
                            Rate_ = 0.75;
                    }
                    else
                        Rate_ = 0.5;

                    Error_old = Error_;
                    // Treats future shrinking as a geometric series, so the remaining travel is
                    // diameter·r/(1−r). Example: r = 0.5 and diameter = 1e-9 give 1e-9, while r =
                    // 0.98 gives 49 times the diameter.
                    Error_ = Rate_ / (1 - Rate_) * diameter;

                    // Convergence needs three things: a small error estimate, function values
                    // within Eps_crit of the center's value (RMS), and more than Iteration_min_
                    // iterations since the last regularization. Each regularization therefore
                    // pushes the earliest possible stop back by Iteration_min_ iterations (1000 by
                    // default).
                    if (Error_ < Eps_
                        && SimplexDiameter_F_x(Simplex, pt) < Eps_crit
                        && Iteration_ > Iteration_regularize_0 + Iteration_min_)
                        return pt_Best.x;

                    Iteration_++;

                    if (Iteration_ > Iteration_max_)
                    {
                        ExceptionRequest("OptimizerVector_NelderMead.solve: Number of iterations = "
                                         + Iteration_.ToString() + " exceeds maximum number = " + Iteration_max_.ToString() + ".");
                        return pt_Best.x;
                    }

                    // The same CancelEventArgs object is reused on every pass, so Cancel is
                    // cleared before each call. A handler that sets it stops the run through
                    // cancel().
                    if (solveIterated != null)
                    {
                        CancelEventArg.Cancel = false;
                        solveIterated(this, CancelEventArg);
                        if (CancelEventArg.Cancel)
                            cancel();
                    }

                    if (CancellationPending)
                        return pt_Best.x;

                    // Reflection
                    pt_Reflect = new Point(F, Combine(pt.x, pt_Worst.x, (1 + w_Reflect), -w_Reflect));
                    if (pt_Reflect.F_x < pt_Best.F_x)
                    {
                        // Expansion
                        pt_Expand = new Point(F, Combine(pt_Reflect.x, pt_Worst.x, w_Expand, 1 - w_Expand));
                        if (pt_Expand.F_x < pt_Best.F_x)
                        {
                            Simplex = Points_ReplaceWorst(pt_Expand, Simplex);
                        }
                        else
                        {
                            Simplex = Points_ReplaceWorst(pt_Reflect, Simplex);
                        }
                    }
                    else if (Points_SecondWorst(Simplex).F_x < pt_Reflect.F_x)
                    {
                        // Beginnig of contraction
                        if (pt_Reflect.F_x < pt_Worst.F_x)
                        {
                            Simplex = Points_ReplaceWorst(pt_Reflect, Simplex);
                        }

                        // Contraction
                        pt_Contract = new Point(F, Combine(pt_Worst.x, pt.x, w_Contract, 1 - w_Contract));
                        if (pt_Contract.F_x > pt_Worst.F_x)
                        {
                            Simplex = ShrinkSimplex(Simplex, w_Shrink);
                        }
                        else
                        {
                            Simplex = Points_ReplaceWorst(pt_Contract, Simplex);
                        }
                    }
                    else
                    {
                        // The reflected point lies between the best and the second-worst, so it
                        // simply replaces the worst.
                        Simplex = Points_ReplaceWorst(pt_Reflect, Simplex);
                    }

                    // A rebuild is due after more than Iteration_regularize_max_ iterations since
                    // the last one, or when the error estimate drops below Error_regularize. It is
                    // allowed only while at least Iteration_regularize_max_ iterations remain
                    // before the cap, and never within Iteration_regularize_min_ iterations of the
                    // previous rebuild. With the defaults, the earliest is 500 iterations after
                    // the last rebuild and the latest is after 2001.
                    bool Regularize = Iteration_ - Iteration_regularize_0 > Iteration_regularize_max_ || Error_ < Error_regularize;
                    Regularize = Regularize && Iteration_ < Iteration_max_ - Iteration_regularize_max_;
                    if (Iteration_ - Iteration_regularize_0 < Iteration_regularize_min_)
                        Regularize = false;

                    if (Regularize)
                    {
                        Iteration_regularize_0 = Iteration_;
                        // pt_Best was read before this iteration's step, so the new simplex is
                        // centered on that point even when the step just found a better one.
                        Simplex = InitialSimplex(pt_Best.x, alpha_default, F_);
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception ends the run and is handed to ExceptionRequest, and the best point
                // found so far is still returned if there is one.
                ExceptionRequest("OptimizerVector_NelderMead.solve: Exception optimizing, iterations = " + Iteration_.ToString() + ", error = " + Error_.ToString() + ".", ex);
                return (pt_Best != null) ? pt_Best.x : null;
            }
            finally
            {
                // Cleared on every exit path, so a failed run does not block later calls.
                IsRunning = false;
            }
        }

        #region Properties

        public event EventHandler solveStarted;
        /// <summary>
        /// Raised once per iteration before the trial steps. Setting Cancel in the handler stops
        /// the run with the current best point.
        /// </summary>
        public event CancelEventHandler solveIterated;
        public event EventHandler solveFinished;

        /// <param name="x0">
        /// Solve from initial point, a new simplex is created.
        /// Simplex dimension should be affine for higher search accurracy.
        /// </param>
        public double[] solve(params double[] x0)
        {
            // The initial simplex calls F_ once per vertex, n+1 times for n dimensions, so F must
            // be set before this overload is used.
            Iteration_ = 0;
            return solve(InitialSimplex(x0, alpha_default, F_));
        }

        /// <param name="SimplexInit">Initial simplex, may be created from initial vector, anyway.</param>
        public double[] solve(params Point[] SimplexInit)
        {
            // solveStarted and solveFinished are raised around Solve even when it returns null at
            // once because a run is already in progress.
            if (solveStarted != null)
                solveStarted(this, EventArgs.Empty);

            double[] result = Solve(SimplexInit);

            if (solveFinished != null)
                solveFinished(this, EventArgs.Empty);

            return result;
        }

        /// <param name="x0">Solve from initial point.</param>
        /// <param name="Eps">Accuracy limit.</param>
        public double[] solve(double[] x0, double Eps)
        {
            // Changes Eps for this and later runs, not just this call.
            this.Eps = Eps;
            return solve(x0);
        }

        /// <param name="x0">Solve from initial point.</param>
        /// <param name="Eps">Accuracy limit.</param>
        public double[] solve(double[] x0, NumericFunction.Vector2Scalar F, double Eps)
        {
            this.F = F;
            return solve(x0, Eps);
        }

        /// <summary>
        /// Error estimate from the last iteration that computed one, in the same units as the Norm
        /// distance.
        /// </summary>
        public double Error { get { return Error_; } }

        public long Iteration { get { return Iteration_; } }
        public int Retry_NaN { get { return Retry_NaN_; } }

        public int Retry_NaN_Max
        {
            get
            {
                return Retry_NaN_Max_;
            }
            // Negative counts become 0, meaning the first NaN ends the run.
            set { Retry_NaN_Max_ = Math.Max(0, value); }
        }

        public long Iteration_max
        {
            get
            { return Iteration_max_; }
            // Floored at 2.
            set
            { Iteration_max_ = Math.Max(2, value); }
        }

        public long Iteration_min
        {
            get
            { return Iteration_min_; }
            // Floored at 1.
            set
            { Iteration_min_ = Math.Max(1, value); }
        }

        public int Iteration_regularize_min
        {
            get
            { return (int)Iteration_regularize_min_; }
            // Floored at 40 on this path. IntData writes the field without this floor.
            set { Iteration_regularize_min_ = Math.Max(40, value); }
        }

        public int Iteration_regularize_max
        {
            get
            { return (int)Iteration_regularize_max_; }
            // Floored at 100, and the getter casts the long field back to int.
            set { Iteration_regularize_max_ = Math.Max(100, value); }
        }

        public double Error_regularize
        {
            get { return Error_regularize_; }
            // Negative bounds become 0, which leaves only the iteration-count trigger for
            // regularization.
            set { Error_regularize_ = Math.Max(0, value); }
        }

        public double Rate { get { return Rate_; } }

        public static double Eps_default
        {
            get { return Eps_default_; }
            // Affects only instances created after the change, because Eps_ copies this value when
            // the instance is constructed.
            set { Eps_default_ = value.Max(new double[] { Eps_min }); }
        }

        public double Eps
        {
            get { return Eps_; }
            set
            {
                if (value < Eps_min)
                    value = Eps_min;
                Eps_ = value;
            }
        }

        public double SimplexStretchFactorAlpha
        {
            get { return alpha_default; }
            // Stored without the range check that DoubleRange advertises.
            set { alpha_default = value; }
        }
        #endregion


        /// <summary>
        /// Inserts before the first point whose F_x is greater than or equal to pt.F_x, keeping
        /// ascending order; among equal values the new point goes first. A NaN value fails every
        /// comparison and is appended at the end.
        /// </summary>
        private void Points_Add(Point pt, ArrayList Points)
        {
            for (int i = 0; i < Points.Count; i++)
            {
                if (pt.F_x <= (Points[i] as Point).F_x)
                {
                    Points.Insert(i, pt);
                    return;
                }
            }
            Points.Add(pt);
        }

        /// <summary>
        /// Works on a copy, so the input array is left unchanged. Remove drops the last entry by
        /// reference, then the new point is inserted in sorted position. Example: values {1,4,9}
        /// with a new value 3 give {1,3,4}.
        /// </summary>
        private Point[] Points_ReplaceWorst(Point pt, Point[] Points)
        {
            ArrayList ar = new ArrayList(Points);
            ar.Remove(Points_Worst(Points));
            Points_Add(pt, ar);
            return ar.ToArray(typeof(Point)) as Point[];
        }

        /// <summary>
        /// These three rely on the ascending order of the array, and the second-worst needs at
        /// least two vertices.
        /// </summary>
        private Point Points_Worst(Point[] Points) { return Points[Points.Length - 1]; }
        private Point Points_SecondWorst(Point[] Points) { return Points[Points.Length - 2]; }
        private Point Points_Best(Point[] Points) { return Points[0]; }

        /// <summary>
        /// Checks only the stored function values, not the coordinates, and treats a null array as
        /// NaN.
        /// </summary>
        private static bool Simplex_IsNaN(params Point[] Simplex)
        {
            if (Simplex == null)
                return true;

            for (int i = 0; i < Simplex.Length; i++)
            {
                if (double.IsNaN(Simplex[i].F_x))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps the best vertex and moves every other one toward it: xi' = w·xi + (1−w)·x0. With w
        /// = 0.5, x0 = 0 and xi = 4, the new xi is 2. Every moved vertex is evaluated again, and
        /// the result is re-sorted because the order can change. The function used is the F
        /// property, not a parameter.
        /// </summary>
        public Point[] ShrinkSimplex(Point[] Simplex, double w_Shrink)
        {
            var result = new Point[Simplex.Length];
            var x0 = Simplex[0].x;
            result[0] = Simplex[0];
            for (int i = 1; i < Simplex.Length; i++)
            {
                result[i] = new Point(F, Combine(Simplex[i].x, x0, w_Shrink, 1 - w_Shrink));
            }
            Array.Sort(result, (a, b) => a.F_x.CompareTo(b.F_x));
            return result;
        }

        /// <summary>
        /// Each component is drawn uniformly from [−1, 1).
        /// </summary>
        public double[] RandomDirection(int Length)
        {
            double[] result = new double[Length];
            for (int i = 0; i < result.Length; i++)
                result[i] = 2 * random.NextDouble() - 1;
            return result;
        }

        /// <summary>
        /// Builds n+1 vertices: x0 itself (its array is stored, not copied) plus n points that each
        /// perturb every component with a fresh random direction. A zero component gets an absolute
        /// offset deltaX·alpha; any other component is scaled by (1 + deltaX·alpha). Example: x0 =
        /// {0, 10}, alpha = 0.02 and deltaX = {0.5, −1} give {0.01, 9.8}. Because the directions
        /// are random, the vertices are not placed along the coordinate axes.
        /// </summary>
        public Point[] InitialSimplex(double[] x0, double alpha, NumericFunction.Vector2Scalar F)
        {
            ArrayList Points = new ArrayList();
            Points.Add(new Point(F, x0));
            Point pt;
            double[] deltaX;
            for (int i = 0; i < x0.Length; i++)
            {
                deltaX = RandomDirection(x0.Length);
                pt = new Point(x0.Length);
                for (int j = 0; j < x0.Length; j++)
                {
                    if (x0[j] == 0)
                        pt.x[j] = deltaX[j] * alpha;
                    else
                        pt.x[j] = (1 + deltaX[j] * alpha) * x0[j];
                }
                pt.F_x = F(pt.x);
                Points_Add(pt, Points);
            }
            return Points.ToArray(typeof(Point)) as Point[];
        }

        public Point[] InitialSimplex(double[] x0, double alpha) { return InitialSimplex(x0, alpha, F_); }

        public Point[] InitialSimplex(double[] x0) { return InitialSimplex(x0, alpha_default); }

        /// <summary>
        /// Component-wise w1·x1 + w2·x2 into a new array. The lengths must match, otherwise it
        /// throws.
        /// </summary>
        static double[] Combine(double[] x1, double[] x2, double w1, double w2)
        {
            if (x1.Length != x2.Length)
                throw new Exception("OptimizerVector_NelderMead.Combine.Array size mismatch, x1.Length = " + x1.Length.ToString()
                    + ", x2.Length = " + x2.Length.ToString() + ".");
            var result = new double[x1.Length];
            for (int i = 0; i < result.Length; i++)
                result[i] = w1 * x1[i] + w2 * x2[i];
            return result;
        }

        /// <summary>
        /// Weighted average of the vertices, with each weight divided by the sum of all weights so
        /// they need not add up to 1. w must have at least one entry per vertex, and zero weights
        /// are skipped.
        /// </summary>
        static double[] Combine(Point[] Simplex, double[] w)
        {
            var result = new double[Simplex[0].x.Length];
            double sum = 0;
            for (int j = 0; j < w.Length; j++)
                sum += w[j];
            double weight;
            Point pt;
            for (int i = 0; i < Simplex.Length; i++)
            {
                weight = w[i] / sum;
                if (weight != 0)
                {
                    pt = Simplex[i];
                    for (int j = 0; j < result.Length; j++)
                        result[j] += weight * pt.x[j];
                }
            }
            return result;
        }

        /// <summary>
        /// Plain centroid of all vertices, the worst one included.
        /// </summary>
        static double[] Average(Point[] Simplex)
        {
            double[] result = new double[Simplex[0].x.Length];
            double weight = 1.0 / (double)(Simplex.Length);
            Point pt;
            for (int i = 0; i < Simplex.Length; i++)
            {
                pt = Simplex[i];
                for (int j = 0; j < result.Length; j++)
                    result[j] += weight * pt.x[j];
            }
            return result;
        }

        /// <summary>
        /// Returns a new array with each component multiplied by w.
        /// </summary>
        static double[] Scale(double[] x, double w)
        {
            var result = new double[x.Length];
            for (int i = 0; i < x.Length; i++)
                result[i] = w * x[i];
            return result;
        }

        static double PointToF(Point pt)
        {
            // Square of the stored function value.
            return pt.F_x * pt.F_x;
        }

        static double PointToFneg(Point pt)
        {
            // Unary minus binds to pt.F_x before the multiplication, so the result is −F_x².
            return -pt.F_x * pt.F_x;
        }

        /// <summary>
        /// Vertex of the simplex: a coordinate vector and the function value at it.
        /// </summary>
        public class Point : ICloneable
        {
            /// <summary>
            /// Argument value to function value.
            /// </summary>
            public double[] x;
            /// <summary>
            /// Function value to argument value.
            /// </summary>
            public double F_x;

            public Point()
                : base()
            { }

            /// <summary>
            /// A NaN value marks the point as not yet evaluated; Simplex_IsNaN would count it as
            /// NaN.
            /// </summary>
            public Point(int Length)
            {
                this.x = new double[Length];
                this.F_x = double.NaN;
            }

            /// <summary>
            /// Stores the given array itself, so later changes to that array change this point.
            /// </summary>
            public Point(double F_x, params double[] x)
            {
                this.x = x;
                this.F_x = F_x;
            }

            /// <summary>
            /// Evaluates F exactly once, at construction.
            /// </summary>
            public Point(NumericFunction.Vector2Scalar F, params double[] x)
                : this(F(x), x)
            { }

            public override string ToString()
            {
                // Expects x to have at least one component.
                string s = x[0].ToString();
                for (int i = 1; i < x.Length; i++)
                    s += "; " + x[i];
                return "F(x)=" + F_x.ToString() + "; x={" + s + "}";
            }

            public object Clone()
            {
                // Copies the coordinate array, so the clone does not share it with this point.
                return new Point(F_x, x.Clone() as double[]);
            }
        }

        private enum CenterModes
        {
            SimpleWeight,
            BestValueBestWeight,
            FarestFromWorstValueBestWeight,
            UserDefined
        }

        /// <summary>
        /// Default center rule, which weights better vertices more (see CenterPoint).
        /// </summary>
        private CenterModes CenterMode = CenterModes.BestValueBestWeight;

        /// <summary>
        /// Step weights used by the reflection, expansion, contraction and shrink formulas in Solve
        /// and ShrinkSimplex.
        /// </summary>
        private double w_Reflect = 1;
        private double w_Expand = 2;
        private double w_Contract = 0.5;
        private double w_Shrink = 0.5;

        /// <summary>
        /// Simplex stretch factor alpha to deform simplex for better accuracy in proximity of solution.
        /// </summary>
        private double alpha_default = alpha_default_default;
        /// <summary>
        /// Default stretch factor, also restored by DataDefault.
        /// </summary>
        private static double alpha_default_default = 0.02;

        /// <summary>
        /// One flag per DoubleData entry, created lazily by DoubleActive.
        /// </summary>
        private bool[] Active_ = null;

        /// <summary>
        /// Best vertex as of the last iteration. It survives the run and backs Solution and
        /// SolutionCostFunction.
        /// </summary>
        private Point pt_Best = null;

        private CancelEventArgs CancelEventArg = new CancelEventArgs();

        private double Error_ = 0;

        private double Rate_ = double.NaN;

        private double Eps_ = Eps_default_;

        /// <summary>
        /// Multiplies Eps_ to give the bound on the function-value spread used in the convergence
        /// test.
        /// </summary>
        private double Eps_Zero_ = 1e-4;

        /// <summary>
        /// Bounds on the diameter shrink rate. The upper bound caps the error factor r/(1−r) at 49.
        /// </summary>
        private double Rate_Min = 0.05;

        private double Rate_Max = 0.98;

        private int Retry_NaN_Max_ = 10;

        private int Retry_NaN_ = 0;

        private long Iteration_ = 0;

        /// <summary>
        /// Iteration at which the simplex was last rebuilt, 0 for none. The regularization spacing
        /// and the minimum-iteration stop rule both count from it.
        /// </summary>
        private long Iteration_regularize_0;

        private long Iteration_max_ = Iteration_max_default;
        private static int Iteration_max_default = 1000000;

        private long Iteration_min_ = Iteration_min_default;
        private static int Iteration_min_default = 1000;

        private long Iteration_regularize_min_ = Iteration_regularize_min_default;
        private static int Iteration_regularize_min_default = 500;

        private long Iteration_regularize_max_ = Iteration_regularize_max_default;
        private static int Iteration_regularize_max_default = 2000;

        private double Error_regularize_ = Error_regularize_default;

        private bool CancellationPending = false;

        private NumericFunction.Vector_Vector2Scalar Norm_ = Norm_Max;

        private NumericFunction.Vector2Scalar F_;

        /// <summary>
        /// Current simplex, sorted by function value ascending. Each step replaces it with a new
        /// array.
        /// </summary>
        private Point[] Simplex = null;

        /// <summary>
        /// Returns the best point's own array, not a copy.
        /// </summary>
        public double[] Solution { get { return (pt_Best != null) ? pt_Best.x : null; } }
        public double SolutionCostFunction { get { return (pt_Best != null) ? pt_Best.F_x : double.NaN; } }

        /// <summary>
        /// RMS deviation of the vertex values from the center's value. Example: values 1 and 3 with
        /// a center value of 2 give sqrt((1+1)/2) = 1.
        /// </summary>
        private double SimplexDiameter_F_x(Point[] Simplex, Point Center)
        {
            double d2 = 0;
            for (int i = 0; i < Simplex.Length; i++)
                d2 += (Simplex[i].F_x - Center.F_x) * (Simplex[i].F_x - Center.F_x);
            d2 /= (double)(Simplex.Length);
            return Math.Sqrt(d2);
        }

        /// <summary>
        /// RMS of the Norm distances from each vertex to the center. Example with Norm_Max:
        /// distances 1 and 3 give sqrt((1+9)/2) ≈ 2.236.
        /// </summary>
        private double SimplexDiameter_x(Point[] Simplex, Point Center)
        {
            double d2 = 0, dx;
            for (int i = 0; i < Simplex.Length; i++)
            {
                dx = Norm_(Simplex[i].x, Center.x);
                d2 += dx * dx;
            }
            d2 /= (double)(Simplex.Length);
            return Math.Sqrt(d2);
        }

        /// <summary>
        /// Returns the center evaluated with F. SimpleWeight uses the centroid, and
        /// BestValueBestWeight falls back to the centroid when all values are equal; any other mode
        /// goes to ExceptionRequest and returns null.
        /// </summary>
        private Point CenterPoint(Point[] Simplex, CenterModes CenterMode)
        {
            switch (CenterMode)
            {
                case CenterModes.SimpleWeight:
                    return new Point(F, Average(Simplex));

                case CenterModes.BestValueBestWeight:
                    Point pt_Worst = Points_Worst(Simplex);
                    Point pt_Best = Points_Best(Simplex);
                    if (pt_Worst.F_x - pt_Best.F_x <= 0)
                        return new Point(F, Average(Simplex));
                    double[] weight = new double[Simplex.Length];
                    for (int i = 0; i < Simplex.Length; i++)
                        weight[i] = (2 - (Simplex[i].F_x - pt_Best.F_x) / (pt_Worst.F_x - pt_Best.F_x));
                    return new Point(F, Combine(Simplex, weight));
            }
            ExceptionRequest("OptimizerVector_NelderMead.CenterPoint: CenterMode '" + CenterMode.ToString() + "' not implemented.");
            return null;
        }

    }
}
