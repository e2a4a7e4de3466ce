using System;
using System.Collections.Generic;
using static System.Math;

namespace Numerics
{
    //////////////////////////////////////////////////////// Continuation (Scalar) ///////////////////////////////////////////////////////////

    /// <summary>
    /// The standard Euler-Newton type method for the solution of scalar-valued homotopy continuation problems.
    /// </summary>
    public class ContinuationScalar : ObjectNumerics
    {
        /// <summary>
        /// Minimum residual continuation value.
        /// </summary>
        public const double Eps_min = 6e-16;

        /// <summary>
        /// Step splitting factor.
        /// </summary>
        /// <remarks>Equals 0.7.</remarks>
        private const double StepSplitFactor = 0.7;

        /// <summary>
        /// Step size reduction factor.
        /// </summary>
        /// <remarks>Equals 0.97.</remarks>
        private const double Step_ReductionFactor = 0.97;

        /// <summary>
        /// Maximum predictor order.
        /// </summary>
        /// <remarks>Equals 6.</remarks>
        private const int PredOrder_max = 6;

        /// <summary>
        /// Maximum length of previous-step data storage.
        /// </summary>
        /// <remarks>
        /// Equals 32.
        /// </remarks>
        private const int StepData_Length_max = 32;

        /// <summary>
        /// Previous step data 
        /// </summary>
        private class StepData {
            public double  x;
            public double  dxdz;
            public double  z;
            public int     PredOrder;

            public StepData() {
            }

            public StepData(double x, double dxdz, double z, int PredOrder) {
                this.x         = x;
                this.dxdz      = dxdz;
                this.z         = z;
                this.PredOrder = PredOrder;
            }

            public override string ToString() {
                return base.ToString() + "; x(" + z.ToString("0.0000") + ") = " + x;
            }
        }

        /// <summary>
        /// Common solution.
        /// </summary>
        private double x0_;

        /// <summary>
        /// Current solution solution.
        /// </summary>
        private double x_;

        /// <summary>
        /// Current continuation parameter value.
        /// </summary>
        private double z_;

        /// <summary>
        /// List containing previous continuation data.
        /// </summary>
        private List<StepData> lst_StepData;

        /// <summary>
        /// Continuation function.
        /// </summary>
        private Func<double, double, double, double> H_;

        /// <summary>
        /// Derivative of the continuation function with respect to x.
        /// </summary>
        private Func<double, double, double, double> dHdx_;

        /// <summary>
        /// Derivative of the continuation function with respect to z.
        /// </summary>
        private Func<double, double, double, double> dHdz_;

        /// <summary>
        /// Continuation method settings.
        /// </summary>
        private IContinuationMethodScalar Method_;

        /// <summary>
        /// Default residual continuation value.
        /// </summary>
        /// <remarks>
        /// Initial and default value = 1e-10.
        /// </remarks>
        private static double Eps_default_ = 1e-10;

        /// <summary>
        /// Default residual continuation value.
        /// </summary>
        /// <remarks>
        /// Initial and default value = 1e-10
        /// </remarks>
        public static double Eps_default {
            get { return Eps_default_; }
            set {
                if (value < Eps_min) throw new Exception("GaussKronrod.set_Eps_default: Value " + value + " is less than the minimum bound " + Eps_min + ".");
                Eps_default_ = value;
            }
        }

        /// <summary>
        /// Error of the last operation, if an operation's error flag was set to true.
        /// </summary>
        private double Error_ = 0;

        /// <summary>
        /// Residual continuation value.
        /// </summary>
        private double Eps_ = Eps_default_;

        /// <summary>
        /// Initial relative continuation step size.
        /// </summary>
        /// <remarks>Intial and default value = 0.4.</remarks>
        private double Step_init_ = 0.4;

        /// <summary>
        /// Minimum relative continuation step size.
        /// </summary>
        /// <remarks>Intial and default value = 1e-5.</remarks>
        private double Step_min_ = 1e-5;

        /// <summary>
        /// Maximum relative continuation step size.
        /// </summary>
        /// <remarks>Intial and default value = 0.5.</remarks>
        private double Step_max_ = 0.5;

        /// <summary>
        /// Step ratio lower bound factor.
        /// </summary>
        /// <remarks>Intial and default value = 0.05.</remarks>
        private double StepRatio_min_ = 0.05;

        /// <summary>
        /// Step ratio upper bound factor.
        /// </summary>
        /// <remarks>Intial and default value = 9.</remarks>
        private double StepRatio_max_ = 9;

        /// <summary>
        /// Step ratio stepback repetition factor.
        /// </summary>
        /// <remarks>Intial and default value = 0.18.</remarks>
        private double StepRatio_repetition_ = 0.18;

        /// <summary>
        /// Number of continuation steps.
        /// </summary>
        private int StepNum_ = 0;

        /// <summary>
        /// Maximum number of continuation steps.
        /// </summary>
        /// <remarks>Intial value = 999.</remarks>
        private int StepNum_max_ = 999;

        /// <summary>
        /// Limit convergence rate for continuation step susbdivision.
        /// </summary>
        /// <remarks>Intial value = 0.18.</remarks>
        private double Newton_Rate_ = 0.18;

        /// <summary>
        /// Actual maximum predictor order used.
        /// </summary>
        private int PredOrder_max_used = 0;

        /// <summary>
        /// PredOrder_active.
        /// </summary>
        /// <remarks>Determines if predictor order is presently active. Initial and default value = true.</remarks>
        public bool PredOrder_active = true;

        /// <summary>
        /// Predictor order.
        /// </summary>
        private int PredOrder_ = 0;

        /// <summary>
        /// Continuation step eventhandler arguments.
        /// </summary>
        private ContinuationStepEventArgs ContinuationStepEventArgs = new ContinuationStepEventArgs();

        /// <summary>
        /// Initializes an instance of the continuation number class.
        /// </summary>
        public ContinuationScalar() {
        }

        /// <summary>
        /// Initializes an instance of the continuation number class.
        /// </summary>
        public ContinuationScalar(Func<double, double, double, double> H, Func<double, double, double, double> dHdx, Func<double, double, double, double> dHdz, double Eps) : this(H, dHdx, dHdz) {
            this.Eps = Eps;
        }

        /// <summary>
        /// Initializes an instance of the continuation number class.
        /// </summary>
        public ContinuationScalar(Func<double, double, double, double> H, Func<double, double, double, double> dHdx, Func<double, double, double, double> dHdz) : this(new ContinuationMethodScalar_UserDef(H, dHdx, dHdz)) {
        }

        /// <summary>
        /// Initializes an instance of the continuation number class.
        /// </summary>
        public ContinuationScalar(IContinuationMethodScalar Method, double Eps) : this(Method) {
            this.Eps = Eps;
        }

        /// <summary>
        /// Initializes an instance of the continuation number class.
        /// </summary>
        public ContinuationScalar(IContinuationMethodScalar Method) : this() {
            this.Method = Method;
        }

        /// <summary>
        /// Error of the last operation, if an operation's error flag was set to true.
        /// </summary>
        public double Error {
            get { return Error_; }
        }

        /// <summary>
        /// Residual continuation value.
        /// </summary>
        public double Eps {
            get { return Eps_; }
            set {
                if (value < Eps_min) {
                    ExceptionRequest("NewtonScalar.set_Eps: Value " + value + " is less than the minimum bound " + Eps_min + ".");
                }
                else Eps_ = value;
            }
        }

        /// <summary>
        /// Continuation function;
        /// </summary>
        public Func<double, double, double, double> H {
            get {
                return Method_.H;
            }
            set {
                // Setting any one function rebuilds a user-defined method from the stored fields,
                // which replaces any other method type that was set before.
                Method = new ContinuationMethodScalar_UserDef(value, dHdx_, dHdz_);
            }
        }
        
        /// <summary>
        /// Derivative of the continuation function with respect to x.
        /// </summary>
        public Func<double, double, double, double> dHdx {
            get {
                return Method_.dHdx;
            }
            set {
                if (value == null) {
                    ExceptionRequest("NewtonScalar.set_dHdx: Derivative must not be null. Value not assigned.");
                }
                else Method = new ContinuationMethodScalar_UserDef(H_, value, dHdz_);
            }
        }

        /// <summary>
        /// Derivative of the continuation function with respect to z.
        /// </summary>
        public Func<double, double, double, double> dHdz {
            get {
                return Method_.dHdz;
            }
            set {
                if (value == null) {
                    ExceptionRequest("NewtonScalar.set_dHdz: Derivative must not be null. Value not assigned.");
                }
                else Method = new ContinuationMethodScalar_UserDef(H_, dHdx_, value);
            }
        }

        /// <summary>
        /// Continuation method settings.
        /// </summary>
        public IContinuationMethodScalar Method {
            get { return Method_; }
            set {
                if (value == null) {
                    ExceptionRequest("NewtonScalar.set_Method: Continuation method must not be null. Value not assigned.");
                }
                else {
                    Method_ = value;
                    H_      = Method_.H;
                    dHdx_   = Method_.dHdx;
                    dHdz_   = Method_.dHdz;
                }
            }
        }

        /// <summary>
        /// Initial relative step size.
        /// </summary>
        public double Step_init {
            get { return Step_init_; }
            set {
                // The initial step is clamped to [Step_min_, 1] using the minimum that applies at
                // the time of the call; changing Step_min later does not re-clamp it.
                Step_init_ = Min(1, Max(Step_min_, value));
            }
        }

        /// <summary>
        /// Minimum relative step size.
        /// </summary>
        public double Step_min {
            get { return Step_min_; }
            set {
                // Step_min is clamped to [1e-6, 1].
                Step_min_ = Min(1, Max(1e-6, value));
            }
        }

        /// <summary>
        /// Maximum relative step size.
        /// </summary>
        public double Step_max {
            get { return Step_max_; }
            set {
                // Step_max is clamped to [1e-4, 1] and is not checked against Step_min.
                Step_max_ = Min(1, Max(1e-4, value));
            }
        }

        /// <summary>
        /// Continuation parameter.
        /// </summary>
        public double z {
            get { return z_; }
        }

        /// <summary>
        /// Computed solution at current step.
        /// </summary>
        public double x {
            get { return x_; }
        }

        /// <summary>
        /// Common solution.
        /// </summary>
        public double x0 {
            get { return x0_; }
        }

        /// <summary>
        /// Adams-Bashford predictor.
        /// </summary>
        private double AdamsBashfordPredictor(double z_target, int order) {
            // Order 0 or below means a constant predictor: the last accepted x.
            if (order < 1) return lst_StepData[0].x;

            // The abscissae are the target z followed by the stored z values, newest first. The
            // coefficients bb[1..order] weight the stored derivatives, so order must not exceed
            // the history length.
            double[] aa = new double[order + 1];
            aa[0] = z_target;
            for (int i = 0; i < order; i++) aa[i + 1] = lst_StepData[i].z;

            double[] bb = AdamsMultiStepCoefficients.AdamsBashford(aa);
            double x = lst_StepData[0].x;
            for (int i = 0; i < order; i++) x += bb[i + 1] * lst_StepData[i].dxdz;

            return x;
        }

        /// <summary>
        /// Derivative of solution with respect to z.
        /// </summary>
        private double dxdz(double x, double x0, double z) {
            // Differentiating H(x(z), z) = 0 gives dx/dz = -dHdz / dHdx. An exact zero dHdx is a
            // turning or singular point, which this method cannot pass.
            double dHdx = dHdx_(x, x0, z);
            if (double.IsNaN(dHdx)) {
                ExceptionRequest("ContinuationScalar.solve: NaN approximation for dHdx at x = " + x + ", x0 = " + x0 + " and continuation parameter z = " + z + ".");
                return double.NaN;
            }

            if (dHdx == 0) {
                ExceptionRequest("ContinuationScalar.solve: Singular dHdx at x = " + x + ", x0 = " + x0 + " and continuation parameter z = " + z + ".");
                return double.NaN;
            }

            double dHdz = dHdz_(x, x0, z);
            if (double.IsNaN(dHdz)) {
                ExceptionRequest("ContinuationScalar.solve: NaN approximation for dHdz at x = " + x + ", x0 = " + x0 + " and continuation parameter z = " + z + ".");
                return double.NaN;
            }

            return -dHdz / dHdx;
        }

        /// <summary>
        /// Function F to solve.
        /// </summary>
        private double Newton_F(double x) {
            return H_(x, x0_, z_);
        }

        /// <summary>
        /// Derivative of function to solve.
        /// </summary>
        private double Newton_dF(double x) {
            return dHdx_(x, x0_, z_);
        }

        /// <summary>
        /// Continuation step eventhandler.
        /// </summary>
        public event ContinuationStepEventHandler ContinuationStepRequested;

        /// <summary>
        /// Solves a continuation problem.
        /// </summary>
        public double solve(double x0) {
            // Methods that cache values at x0, such as F(x0) or G(x0), must be reset before any H
            // evaluation.
            Method_.Initialize(x0);

            x0_ = x0;
            double x00 = x0;
            x_ = x0;
            double z0 = 0;
            double Step = Step_init_;
            z_ = 0;
            PredOrder_ = 1;
            PredOrder_max_used = PredOrder_;
            StepNum_ = 0;
            ContinuationStepEventArgs.Cancel = false;

            // The Newton tolerance is half of Eps, so the corrector is stricter than the requested
            // residual.
            NewtonScalar Newton = new NewtonScalar(Newton_F, Newton_dF, 0.5 * Eps_);
            ExceptionCollectorNumerics E = new ExceptionCollectorNumerics();
            E.ExceptionInvoker_Add(Newton);

            lst_StepData = new List<StepData>(StepData_Length_max);

            // At z = 0 the start point x0 must already solve H; only its tangent is needed to seed
            // the history at order 1.
            double dxdz0 = dxdz(x0, x0, 0);
            if (double.IsNaN(dxdz0)) return double.NaN;
            lst_StepData.Add(new StepData(x0, dxdz0, 0, 1));

            double x00pred;

            while (true) {
                // The step only shrinks through rejected attempts, so repeated Newton failures end
                // here with NaN rather than looping forever.
                if (Step < Step_min_) {
                    ExceptionRequest("ContinuationVector.solve: Minimum continuation step size = " + Step_min_ + " reached, x = " + x_ + ", x0 = " + x0 + " and continuation parameter z = " + z_ + ".");
                    return double.NaN;
                }

                // Each attempt targets z0 + Step from the last accepted point; on rejection z0 is
                // unchanged, so the retry starts from the same base with a smaller Step.
                z_ = z0 + Step;
                // The predictor extrapolates from the stored history, which is newest first, so
                // index 0 is always the last accepted point (z0, x00).
                x00pred = AdamsBashfordPredictor(z_, PredOrder_);

                // Newton runs on H(x, x0, z_) through Newton_F and Newton_dF, which read x0_ and
                // z_ from fields, so z_ must be set before this call.
                x_ = Newton.solve(x00pred);

                // Newton reports failure through the exception collector rather than by return
                // value, so an empty collector is the only sign the step was accepted.
                if (E.Exceptions_Length == 0) {
                    if (ContinuationStepRequested != null) {
                        // With a handler attached, the loop never stops on z_ >= 1; it ends only
                        // when the handler sets Cancel, which this check sees on the pass after
                        // the handler ran.
                        if (ContinuationStepEventArgs.Cancel) {
                            // The stored derivative is dxdz0 from the previous accepted point, not
                            // one evaluated at the new x_, because the return skips that
                            // evaluation.
                            lst_StepData.Insert(0, new StepData(x_, dxdz0, z_, PredOrder_));
                            Error_ = Newton.Error;
                            return x_;
                        }
                    }
                    else if (z_ >= 1) {
                        lst_StepData.Insert(0, new StepData(x_, dxdz0, z_, PredOrder_));
                        Error_ = Newton.Error;
                        return x_;
                    }
                    
                    StepNum_++;

                    // The count only includes accepted steps, so rejected retries do not use up
                    // StepNum_max_.
                    if (StepNum_ > StepNum_max_) {
                        ExceptionRequest("ContinuationScalar.solve: Maximum number of continuation steps = " + StepNum_max_ + " reached, x = " + x_ + ", x0 = " + x0 + " and continuation parameter z = " + z_ + ".");
                        return double.NaN;
                    }

                    // The order is adapted by checking which of order-1, order or order+1 would
                    // have predicted the corrected x_ most closely. For example, if order 2 missed
                    // by 1e-4 and order 3 by 1e-6, the next step uses order 3.
                    if (PredOrder_active) {
                        // This local shadows the field so the three comparisons below all use the
                        // old order; the field is only updated after the choice is made.
                        int PredOrder_ = this.PredOrder_;
                        double dist_0 = Abs(x_ - x00pred), dist_M1 = double.MaxValue;
                        // Order 0 is allowed and predicts the previous x unchanged, since
                        // AdamsBashfordPredictor returns lst_StepData[0].x for order < 1.
                        if (this.PredOrder_ > 0) {
                            dist_M1 = Abs(x_ - AdamsBashfordPredictor(z_, this.PredOrder_ - 1));
                            if (dist_M1 < dist_0) PredOrder_ = this.PredOrder_ - 1;
                        }
                        // The order is capped by both PredOrder_max and the number of accepted
                        // steps, so the predictor never reads more history entries than exist.
                        // After the first step only orders up to 1 are tried.
                        if (this.PredOrder_ < Min(PredOrder_max, StepNum_)) {
                            double dist_P1 = Abs(x_ - AdamsBashfordPredictor(z_, this.PredOrder_ + 1));
                            // A higher order must beat both the current order and the lower one,
                            // so ties keep the lower or current order.
                            if (dist_P1 < Min(dist_0, dist_M1)) PredOrder_ = this.PredOrder_ + 1;
                        }

                        this.PredOrder_ = PredOrder_;
                        PredOrder_max_used = Max(this.PredOrder_, PredOrder_max_used);
                    }

                    // The saved entry holds the order in effect at this point, which is the local
                    // shadow just chosen. The tangent dx/dz at the new point is stored with it and
                    // feeds the next predictor; if it is singular or NaN, the solve stops with NaN.
                    dxdz0 = dxdz(x_, x0, z_);
                    if (double.IsNaN(dxdz0)) return double.NaN;
                    lst_StepData.Insert(0, new StepData(x_, dxdz0, z_, PredOrder_));

                  // The history is kept to at most StepData_Length_max entries by dropping the
                  // oldest. This stays well above PredOrder_max + 1, the most entries any
                  // predictor call reads.
                  if (lst_StepData.Count > StepData_Length_max) lst_StepData.RemoveAt(lst_StepData.Count - 1);

                    // If Newton gives no usable rate (zero, or only one iteration), the step grows
                    // by the largest ratio, damped by Step_ReductionFactor.
                    double StepRatio = StepRatio_max_;
                    if (Newton.Rate > 0 && Newton.Iteration > 1) {
                        // Fast convergence (small Rate) enlarges the step and slow convergence
                        // shrinks it, relative to the target rate Newton_Rate_. For example, a
                        // rate of 0.09 gives 0.18 / 0.09 = 2, so the step becomes 0.97 * 2 = 1.94
                        // times larger.
                        StepRatio = Max(StepRatio_min_, Min(StepRatio_max_, Newton_Rate_ / Newton.Rate));
                    }
                    Step *= Step_ReductionFactor * StepRatio;
                    // The clamp keeps Step within [Step_min_, Step_max_] before any handler or
                    // end-of-path adjustment changes it.
                    Step = Min(Max(Step, Step_min_), Step_max_);

                    if (ContinuationStepRequested != null) {
                        // Cancel is cleared before each call, so a handler must set it again on
                        // every step if it wants to stop.
                        ContinuationStepEventArgs.Cancel       = false;
                        ContinuationStepEventArgs.z            = z_;
                        ContinuationStepEventArgs.Step         = Step;
                        ContinuationStepRequested(this, ContinuationStepEventArgs);

                        if (ContinuationStepEventArgs.Cancel) {
                            lst_StepData.Insert(0, new StepData(x_, dxdz0, z_, PredOrder_));
                            Error_ = Newton.Error;
                            return x_;
                        }

                        // The handler may change Step. A negative value becomes 0, and then the
                        // minimum-step check at the top of the loop ends the solve with NaN.
                        Step = Max(0, ContinuationStepEventArgs.Step);
                    }
                    else {
                        // If the next step would reach within half a minimum step of 1, it is
                        // stretched to land on z = 1 exactly, so no tiny final step is left.
                        if (z_ + Step >= 1 - 0.5 * Step_min_) {
                            Step = 1 - z_;
                        }
                        else if (z_ + Step + Step >= 1) {
                            Step = Min(Step, StepSplitFactor * (1 - z_));
                        }
                    }

                    z0 = z_;
                    x00 = x_;
                }
                else {
                    // After a failed Newton run the step is cut to at most StepRatio_repetition_
                    // times its size, and less if Newton diverged clearly (Rate > 1 over more than
                    // two iterations).
                    double StepRatio = StepRatio_repetition_;
                    if (Newton.Rate > 1 && Newton.Iteration > 2) {
                        StepRatio = Max(StepRatio_min_, Min(StepRatio_repetition_, Newton_Rate_ / Newton.Rate));
                    }
                    Step *= StepRatio;
                    // The collector must be cleared, or the next attempt would look failed as
                    // well.
                    E.Exceptions_Reset();
                }
            }
        }

        /// <summary>
        /// Solves a continuation problem.
        /// </summary>
        public double solve(double x0, double Eps) {
            this.Eps = Eps;
            return solve(x0);
        }

        /// <summary>
        /// Solves a continuation problem.
        /// </summary>
        public double solve(double x0, Func<double, double, double, double> H, Func<double, double, double, double> dHdx, Func<double, double, double, double> dHdz, double Eps) {
            Method = new ContinuationMethodScalar_UserDef(H, dHdx, dHdz);
            return solve(x0, Eps);
        }

        /// <summary>
        /// Solves a continuation problem.
        /// </summary>
        public double solve(double x0, IContinuationMethodScalar Method, double Eps) {
            this.Method = Method;
            return solve(x0, Eps);
        }

        public override string ToString() {
            return base.ToString() + "; x(z[" + StepNum_ + "]=" + z_.ToString("0.0000") + ") = " + x_;
        }
    }

    /// <summary>
    /// Continuation method settings.
    /// </summary>
    public class ContinuationMethodScalar_UserDef : ObjectNumerics, IContinuationMethodScalar, ICloneable {
        /// <summary>
        /// Continuation function.
        /// </summary>
        private Func<double, double, double, double> H_;

        /// <summary>
        /// Derivative of the continuation function with respect to x.
        /// </summary>
        private Func<double, double, double, double> dHdx_;

        /// <summary>
        /// Derivative of the continuation function with respect to z.
        /// </summary>
        private Func<double, double, double, double> dHdz_;

        /// <summary>
        /// Initializes an instance of the continuation method settings class.
        /// </summary>
        public ContinuationMethodScalar_UserDef() {
        }

        /// <summary>
        /// Initializes an instance of the continuation method settings class.
        /// </summary>
        public ContinuationMethodScalar_UserDef(Func<double, double, double, double> H, Func<double, double, double, double> dHdx, Func<double, double, double, double> dHdz) {
            H_ = H;
            dHdx_ = dHdx;
            dHdz_ = dHdz;
        }
        
        /// <summary>
        /// Initializes method-specific data.
        /// </summary>
        public void Initialize(double x0) {
        }

        /// <summary>
        /// Continuation function;
        /// </summary>
        public Func<double, double, double, double> H {
            get { return H_; }
            set {
                if (value == null) {
                    ExceptionRequest("NewtonScalar.set_H: Continuation function must not be null. Value not assigned.");
                }
                else H_ = value;
            }
        }

        /// <summary>
        /// Derivative of the continuation function with respect to x.
        /// </summary>
        public Func<double, double, double, double> dHdx {
            get {
                return dHdx_;
            }
            set {
                if (value == null) {
                    ExceptionRequest("NewtonScalar.set_dHdx: Derivative must not be null. Value not assigned.");
                }
                else dHdx_ = value;
            }
        }

        /// <summary>
        /// Derivative of the continuation function with respect to z.
        /// </summary>
        public Func<double, double, double, double> dHdz {
            get {
                return dHdz_;
            }
            set {
                if (value == null) {
                    ExceptionRequest("NewtonScalar.set_dHdz: Derivative must not be null. Value not assigned.");
                }
                else dHdz_ = value;
            }
        }

        public object Clone() {
            return new ContinuationMethodScalar_UserDef(H_, dHdx_, dHdz_);
        }
    }

    /// <summary>
    /// Continuation method settings with a "defect reducing" character.
    /// </summary>
    public class ContinuationMethodScalar_DefectReducing : ObjectNumerics, IContinuationMethodScalar, ICloneable {
        /// <summary>
        /// Function F.
        /// </summary>
        private Func<double, double> F_;

        /// <summary>
        /// Derivative of function F.
        /// </summary>
        private Func<double, double> dF_;

        /// <summary>
        /// Continuation function;
        /// </summary>
        private Func<double, double, double, double> H_;

        /// <summary>
        /// Derivative of the continuation function with respect to x.
        /// </summary>
        private Func<double, double, double, double> dHdx_;

        /// <summary>
        /// Derivative of the continuation function with respect to z.
        /// </summary>
        private Func<double, double, double, double> dHdz_;

        /// <summary>
        /// F at x0.
        /// </summary>
        private double F_x0;

        /// <summary>
        /// Common solution x0.
        /// </summary>
        private double x0;

        /// <summary>
        /// Initializes an instance of the continuation method settings class of "defect reducing" character:
        /// H(x, z) = F(x) - (1 - z) * F(x0)
        /// <para>dHdx(x, z) = dF(x)</para>
        /// <para>dHdz(x, z) = F(x0)</para>
        /// </summary>
        public ContinuationMethodScalar_DefectReducing(Func<double, double> F, Func<double, double> dF) {
            F_ = F;
            dF_ = dF;

            H_ = h;
            dHdx_ = dhdx;
            dHdz_ = dhdz;
        }

        /// <summary>
        /// Continuation function;
        /// </summary>
        private double h(double x, double x0, double z) {
            // H is the first function Newton calls at a new x0, so a changed x0 refreshes the
            // cached F(x0) here. dhdz relies on this having happened or on Initialize.
            if (this.x0 != x0) Initialize(x0);
            // At z = 0 the start x0 is an exact root, and at z = 1 this is F(x) = 0.
            return F_(x) - (1 - z) * F_x0;
        }

        /// <summary>
        /// Derivative of the continuation function with respect to x.
        /// </summary>
        private double dhdx(double x, double x0, double z) {
            return dF_(x);
        }

        /// <summary>
        /// Derivative of the continuation function with respect to z.
        /// </summary>
        private double dhdz(double x, double x0, double z) {
            // dH/dz is constant along the path, which makes dx/dz = -F(x0) / F'(x).
            return F_x0;
        }

        /// <summary>
        /// Initializes method-specific data.
        /// </summary>
        public void Initialize(double x0) {
            this.x0 = x0;
            this.F_x0 = F_(x0);
        }

        /// <summary>
        /// Continuation function;
        /// </summary>
        public Func<double, double, double, double> H {
            get { return H_; }
            set {
                if (value == null) {
                    ExceptionRequest("ContinuationMethodScalar_DefectReducing.set_H: Continuation function must not be null. Value not assigned.");
                }
                else H_ = value;
            }
        }

        /// <summary>
        /// Derivative of the continuation function with respect to x.
        /// </summary>
        public Func<double, double, double, double> dHdx {
            get {
                return dHdx_;
            }
            set {
                if (value == null) {
                    ExceptionRequest("ContinuationMethodScalar_DefectReducing.set_dHdx: Derivative must not be null. Value not assigned.");
                }
                else dHdx_ = value;
            }
        }

        /// <summary>
        /// Derivative of the continuation function with respect to z.
        /// </summary>
        public Func<double, double, double, double> dHdz {
            get {
                return dHdz_;
            }
            set {
                if (value == null) {
                    ExceptionRequest("ContinuationMethodScalar_DefectReducing.set_dHdz: Derivative must not be null. Value not assigned.");
                }
                else dHdz_ = value;
            }
        }

        /// <summary>
        /// Original function;
        /// </summary>
        public Func<double, double> F {
            get { return F_; }
        }

        /// <summary>
        /// Derivative of the original function;
        /// </summary>
        public Func<double, double> dF {
            get { return dF_; }
        }

        public object Clone() {
            return new ContinuationMethodScalar_DefectReducing(F_, dF_);
        }
    }

    /// <summary>
    /// Continuation method settings with a "regularizing" character.
    /// </summary>
    public class ContinuationMethodScalar_Regularizing : ObjectNumerics, IContinuationMethodScalar, ICloneable {
        /// <summary>
        /// Function F.
        /// </summary>
        private Func<double, double> F_;

        /// <summary>
        /// Derivative of function F.
        /// </summary>
        private Func<double, double> dF_;

        /// <summary>
        /// Continuation function;
        /// </summary>
        private Func<double, double, double, double> H_;

        /// <summary>
        /// Derivative of the continuation function with respect to x.
        /// </summary>
        private Func<double, double, double, double> dHdx_;

        /// <summary>
        /// Derivative of the continuation function with respect to z.
        /// </summary>
        private Func<double, double, double, double> dHdz_;

        /// <summary>
        /// Initializes an instance of the continuation method settings class of "regularizing" character:
        /// <para>H(x, z) = z F(x) + (1 - z) (x - x0)</para>
        /// <para>dHdx(x, z) = z dF(x) + (1 - z)</para>
        /// <para>dHdz(x, z) = F(x) - (x - x0)</para>
        /// </summary>
        public ContinuationMethodScalar_Regularizing(Func<double, double> F, Func<double, double> dF) {
            F_ = F;
            dF_ = dF;

            H_ = h;
            dHdx_ = dhdx;
            dHdz_ = dhdz;
        }
        
        /// <summary>
        /// Continuation function;
        /// </summary>
        private double h(double x, double x0, double z) {
            // At z = 0 the only root is x0, and dH/dx = 1 there, so the start is never singular.
            return z * F_(x) + (1 - z) * (x - x0);
        }

        /// <summary>
        /// Derivative of the continuation function with respect to x.
        /// </summary>
        private double dhdx(double x, double x0, double z) {
            return z * dF_(x) + (1 - z);
        }

        /// <summary>
        /// Derivative of the continuation function with respect to z.
        /// </summary>
        private double dhdz(double x, double x0, double z) {
            return F_(x) - (x - x0);
        }

        /// <summary>
        /// Initializes method-specific data.
        /// </summary>
        public void Initialize(double x0) {
        }

        /// <summary>
        /// Continuation function;
        /// </summary>
        public Func<double, double, double, double> H {
            get { return H_; }
            set {
                if (value == null) {
                    ExceptionRequest("ContinuationMethodScalar_Regularizing.set_H: Continuation function must not be null. Value not assigned.");
                }
                else H_ = value;
            }
        }

        /// <summary>
        /// Derivative of the continuation function with respect to x.
        /// </summary>
        public Func<double, double, double, double> dHdx {
            get {
                return dHdx_;
            }
            set {
                if (value == null) {
                    ExceptionRequest("ContinuationMethodScalar_Regularizing.set_dHdx: Derivative must not be null. Value not assigned.");
                }
                else dHdx_ = value;
            }
        }

        /// <summary>
        /// Derivative of the continuation function with respect to z.
        /// </summary>
        public Func<double, double, double, double> dHdz {
            get {
                return dHdz_;
            }
            set {
                if (value == null) {
                    ExceptionRequest("ContinuationMethodScalar_Regularizing.set_dHdz: Derivative must not be null. Value not assigned.");
                }
                else dHdz_ = value;
            }
        }

        /// <summary>
        /// Original function;
        /// </summary>
        public Func<double, double> F {
            get { return F_; }
        }

        /// <summary>
        /// Derivative of the original function;
        /// </summary>
        public Func<double, double> dF {
            get { return dF_; }
        }

        public object Clone() {
            return new ContinuationMethodScalar_Regularizing(F_, dF_);
        }
    }

    /// <summary>
    /// Continuation method settings with a "natural" character.
    /// </summary>
    public class ContinuationMethodScalar_Natural : ObjectNumerics, IContinuationMethodScalar, ICloneable {
        /// <summary>
        /// Function F.
        /// </summary>
        private Func<double, double> F_;

        /// <summary>
        /// Derivative of function F.
        /// </summary>
        private Func<double, double> dF_;

        /// <summary>
        /// Function G.
        /// </summary>
        private Func<double, double> G_;

        /// <summary>
        /// Derivative of function G.
        /// </summary>
        private Func<double, double> dG_;

        /// <summary>
        /// Continuation function;
        /// </summary>
        private Func<double, double, double, double> H_;

        /// <summary>
        /// Derivative of the continuation function with respect to x.
        /// </summary>
        private Func<double, double, double, double> dHdx_;

        /// <summary>
        /// Derivative of the continuation function with respect to z.
        /// </summary>
        private Func<double, double, double, double> dHdz_;

        /// <summary>
        /// G at x0.
        /// </summary>
        private double G_x0;

        /// <summary>
        /// Common solution x0.
        /// </summary>
        private double x0;

        /// <summary>
        /// Initializes an instance of the continuation method settings class of "natural" character:
        /// <para>H(x, z) = z F(x) + (1 - z) (G(x) - G(x0))</para>
        /// <para>dHdx(x, z) = z dF(x) + (1 - z) dG(x)</para>
        /// <para>dHdz(x, z) = F(x) - (G(x) - G(x0))</para>
        /// </summary>
        public ContinuationMethodScalar_Natural(Func<double, double> F, Func<double, double> dF, Func<double, double> G, Func<double, double> dG) {
            F_ = F;
            dF_ = dF;
            G_ = G;
            dG_ = dG;

            H_ = h;
            dHdx_ = dhdx;
            dHdz_ = dhdz;
        }
        
        /// <summary>
        /// Continuation function;
        /// </summary>
        private double h(double x, double x0, double z) {
            // The cached G(x0) is refreshed here when x0 changes, in the same way as in the
            // defect-reducing method.
            if (this.x0 != x0) Initialize(x0);
            // At z = 0 this has a root at x0, but it is regular there only if G'(x0) is not zero.
            return z * F_(x) + (1 - z) * (G_(x) - G_x0);
        }

        /// <summary>
        /// Derivative of the continuation function with respect to x.
        /// </summary>
        private double dhdx(double x, double x0, double z) {
            return z * dF_(x) + (1 - z) * dG_(x);
        }

        /// <summary>
        /// Derivative of the continuation function with respect to z.
        /// </summary>
        private double dhdz(double x, double x0, double z) {
            // This is dH/dz for H = z F + (1 - z)(G(x) - G(x0)), and it uses the cached G(x0).
            return F_(x) - (G_(x) - G_x0);
        }

        /// <summary>
        /// Initializes method-specific data.
        /// </summary>
        public void Initialize(double x0) {
            this.x0 = x0;
            this.G_x0 = G_(x0);
        }

        /// <summary>
        /// Continuation function;
        /// </summary>
        public Func<double, double, double, double> H {
            get { return H_; }
            set {
                if (value == null) {
                    ExceptionRequest("ContinuationMethodScalar_Regularizing.set_H: Continuation function must not be null. Value not assigned.");
                }
                else H_ = value;
            }
        }

        /// <summary>
        /// Derivative of the continuation function with respect to x.
        /// </summary>
        public Func<double, double, double, double> dHdx {
            get {
                return dHdx_;
            }
            set {
                if (value == null) {
                    ExceptionRequest("ContinuationMethodScalar_Regularizing.set_dHdx: Derivative must not be null. Value not assigned.");
                }
                else dHdx_ = value;
            }
        }

        /// <summary>
        /// Derivative of the continuation function with respect to z.
        /// </summary>
        public Func<double, double, double, double> dHdz {
            get {
                return dHdz_;
            }
            set {
                if (value == null) {
                    ExceptionRequest("ContinuationMethodScalar_Regularizing.set_dHdz: Derivative must not be null. Value not assigned.");
                }
                else dHdz_ = value;
            }
        }

        /// <summary>
        /// Original function;
        /// </summary>
        public Func<double, double> F {
            get { return F_; }
        }

        /// <summary>
        /// Derivative of the original function;
        /// </summary>
        public Func<double, double> dF {
            get { return dF_; }
        }

        /// <summary>
        /// Continuation function;
        /// </summary>
        public Func<double, double> G {
            get { return G_; }
        }

        /// <summary>
        /// Derivative of the original function;
        /// </summary>
        public Func<double, double> dG {
            get { return dG_; }
        }

        public object Clone() {
            return new ContinuationMethodScalar_Natural(F_, dF_, G_, dG_);
        }
    }

    /// <summary>
    /// Continuation step eventhandler arguments.
    /// </summary>
    public class ContinuationStepEventArgs : EventArgs {
        /// <summary>
        /// Current continuation parameter.
        /// </summary>
        public double z;

        /// <summary>
        /// Continuation step size.
        /// </summary>
        /// <remarks>Input/output argument.</remarks>
        public double Step;

        /// <summary>
        /// Set to true if continuation must be terminated.
        /// <para></para>
        /// If <see cref="ContinuationScalar.ContinuationStepRequested"/> eventhandler is assigned, <see cref="ContinuationScalar.ContinuationStepEventArgs.Cancel"/> is set to false by default;
        /// otherwise, it is ignored.
        /// </summary>
        /// <remarks>Input/output argument.</remarks>
        public bool Cancel = false;

        public ContinuationStepEventArgs() {
        }
    }
}
