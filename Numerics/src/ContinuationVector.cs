using System;
using System.Collections.Generic;
using static System.Math;

namespace Numerics
{
    //////////////////////////////////////////////////////// Continuation (Vector) ///////////////////////////////////////////////////////////

    /// <summary>
    /// The standard Euler-Newton type method for the solution of vector-valued homotopy continuation problems,
    /// the vector counterpart of <see cref="ContinuationScalar"/>.
    /// </summary>
    public class ContinuationVector : ObjectNumerics
    {
        /// <summary>
        /// Minimum residual continuation value.
        /// </summary>
        public const double Eps_min = 6e-16;

        /// <summary>
        /// Step splitting factor.
        /// </summary>
        private const double StepSplitFactor = 0.7;

        /// <summary>
        /// Step size reduction factor.
        /// </summary>
        private const double Step_ReductionFactor = 0.97;

        /// <summary>
        /// Maximum predictor order.
        /// </summary>
        private const int PredOrder_max = 6;

        /// <summary>
        /// Maximum length of previous-step data storage.
        /// </summary>
        private const int StepData_Length_max = 32;

        /// <summary>
        /// Previous step data 
        /// </summary>
        private class StepData {
            public double[] x;
            public double[] dxdz;
            public double   z;
            public int      PredOrder;

            public StepData(double[] x, double[] dxdz, double z, int PredOrder) {
                this.x         = x;
                this.dxdz      = dxdz;
                this.z         = z;
                this.PredOrder = PredOrder;
            }
        }

        /// <summary>
        /// Common solution.
        /// </summary>
        private double[] x0_;

        /// <summary>
        /// Current solution solution.
        /// </summary>
        private double[] x_;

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
        private Func<double[], double[], double, double[]> H_;

        /// <summary>
        /// Derivative of the continuation function with respect to x.
        /// </summary>
        private Func<double[], double[], double, double[,]> dHdx_;

        /// <summary>
        /// Derivative of the continuation function with respect to z.
        /// </summary>
        private Func<double[], double[], double, double[]> dHdz_;

        /// <summary>
        /// Continuation method settings.
        /// </summary>
        private IContinuationMethodVector Method_;

        /// <summary>
        /// Linear system dHdx · dx/dz = -dHdz giving the tangent of the path.
        /// </summary>
        private LinearEquSystem LinEq_dxdz = new LinearEquSystem();

        /// <summary>
        /// Collects the exceptions of LinEq_dxdz, a singular dHdx is reported by this class.
        /// </summary>
        private ExceptionCollectorNumerics ExcColl_dxdz = new ExceptionCollectorNumerics();

        /// <summary>
        /// Residual continuation value.
        /// </summary>
        private double Eps_ = 1e-10;

        /// <summary>
        /// Initial relative continuation step size.
        /// </summary>
        private double Step_init_ = 0.4;

        /// <summary>
        /// Minimum relative continuation step size.
        /// </summary>
        private double Step_min_ = 1e-5;

        /// <summary>
        /// Maximum relative continuation step size.
        /// </summary>
        private double Step_max_ = 0.5;

        /// <summary>
        /// Step ratio lower bound factor.
        /// </summary>
        private double StepRatio_min_ = 0.05;

        /// <summary>
        /// Step ratio upper bound factor.
        /// </summary>
        private double StepRatio_max_ = 9;

        /// <summary>
        /// Step ratio stepback repetition factor.
        /// </summary>
        private double StepRatio_repetition_ = 0.18;

        /// <summary>
        /// Number of continuation steps.
        /// </summary>
        private int StepNum_ = 0;

        /// <summary>
        /// Maximum number of continuation steps.
        /// </summary>
        private int StepNum_max_ = 999;

        /// <summary>
        /// Limit convergence rate for continuation step susbdivision.
        /// </summary>
        private double Newton_Rate_ = 0.18;

        /// <summary>
        /// Predictor order.
        /// </summary>
        private int PredOrder_ = 0;

        /// <summary>
        /// Initializes an instance of the continuation vector class.
        /// </summary>
        public ContinuationVector(IContinuationMethodVector Method) {
            ExcColl_dxdz.ExceptionInvoker_Add(LinEq_dxdz);
            if (Method == null) {
                ExceptionRequest("ContinuationVector.ctor: Continuation method must not be null.");
            }
            else {
                Method_ = Method;
                H_      = Method_.H;
                dHdx_   = Method_.dHdx;
                dHdz_   = Method_.dHdz;
            }
        }

        /// <summary>
        /// Residual continuation value.
        /// </summary>
        public double Eps {
            get { return Eps_; }
            set {
                if (value < Eps_min) {
                    ExceptionRequest("ContinuationVector.set_Eps: Value " + value + " is less than the minimum bound " + Eps_min + ".");
                }
                else Eps_ = value;
            }
        }

        /// <summary>
        /// Adams-Bashford predictor.
        /// </summary>
        private double[] AdamsBashfordPredictor(double z_target, int order) {
            double[] x = lst_StepData[0].x.Clone() as double[];
            if (order < 1) return x;

            double[] aa = new double[order + 1];
            aa[0] = z_target;
            for (int i = 0; i < order; i++) aa[i + 1] = lst_StepData[i].z;

            double[] bb = AdamsMultiStepCoefficients.AdamsBashford(aa);
            for (int i = 0; i < order; i++)
                for (int k = 0; k < x.Length; k++) x[k] += bb[i + 1] * lst_StepData[i].dxdz[k];

            return x;
        }

        /// <summary>
        /// Derivative of solution with respect to z, i.e. the solution v of dHdx · v = -dHdz, null if dHdx is singular.
        /// </summary>
        private double[] dxdz(double[] x, double[] x0, double z) {
            double[,] dHdx = dHdx_(x, x0, z);
            double[] dHdz = dHdz_(x, x0, z);

            ExcColl_dxdz.Exceptions_Reset();
            double[] v = LinEq_dxdz.solve(dHdx, dHdz);
            if (v == null || ExcColl_dxdz.Exceptions_Length > 0) {
                ExceptionRequest("ContinuationVector.solve: Singular dHdx at continuation parameter z = " + z + ".");
                return null;
            }
            for (int k = 0; k < v.Length; k++) {
                if (double.IsNaN(v[k])) {
                    ExceptionRequest("ContinuationVector.solve: NaN approximation for dx/dz at continuation parameter z = " + z + ".");
                    return null;
                }
                v[k] = -v[k];
            }
            return v;
        }

        /// <summary>
        /// Function F to solve.
        /// </summary>
        private double[] Newton_F(double[] x) {
            return H_(x, x0_, z_);
        }

        /// <summary>
        /// Derivative of function to solve.
        /// </summary>
        private double[,] Newton_dF(double[] x) {
            return dHdx_(x, x0_, z_);
        }

        /// <summary>
        /// Solves a continuation problem from the start point x0, returns null if it fails.
        /// </summary>
        public double[] solve(double[] x0) {
            x0_ = x0.Clone() as double[];
            // Methods that cache values at x0, such as F(x0), must be reset before any H
            // evaluation.
            Method_.Initialize(x0_);

            x_ = x0_;
            double z0 = 0;
            double Step = Step_init_;
            z_ = 0;
            PredOrder_ = 1;
            StepNum_ = 0;

            NewtonVector Newton = new NewtonVector(Newton_F, Newton_dF, 0.5 * Eps_);
            ExceptionCollectorNumerics E = new ExceptionCollectorNumerics();
            E.ExceptionInvoker_Add(Newton);

            lst_StepData = new List<StepData>(StepData_Length_max);

            // At z = 0 the start point x0 solves H; only its tangent is needed to seed the history.
            double[] dxdz0 = dxdz(x0_, x0_, 0);
            if (dxdz0 == null) return null;
            lst_StepData.Add(new StepData(x0_, dxdz0, 0, 1));

            double[] x00pred;

            while (true) {
                if (Step < Step_min_) {
                    ExceptionRequest("ContinuationVector.solve: Minimum continuation step size = " + Step_min_ + " reached, continuation parameter z = " + z_ + ".");
                    return null;
                }

                z_ = z0 + Step;
                x00pred = AdamsBashfordPredictor(z_, PredOrder_);

                // Newton runs on H(x, x0, z_) through Newton_F and Newton_dF, which read x0_ and
                // z_ from fields.
                E.Exceptions_Reset();
                double[] x = Newton.solve(x00pred);

                if (x != null && E.Exceptions_Length == 0) {
                    x_ = x;
                    if (z_ >= 1) {
                        lst_StepData.Insert(0, new StepData(x_, dxdz0, z_, PredOrder_));
                        return x_;
                    }

                    StepNum_++;

                    if (StepNum_ > StepNum_max_) {
                        ExceptionRequest("ContinuationVector.solve: Maximum number of continuation steps = " + StepNum_max_ + " reached, continuation parameter z = " + z_ + ".");
                        return null;
                    }

                    // The order is adapted by checking which of order-1, order or order+1 would
                    // have predicted the corrected x_ most closely.
                    int PredOrder = PredOrder_;
                    double dist_0 = Distance(x_, x00pred), dist_M1 = double.MaxValue;
                    if (PredOrder_ > 0) {
                        dist_M1 = Distance(x_, AdamsBashfordPredictor(z_, PredOrder_ - 1));
                        if (dist_M1 < dist_0) PredOrder = PredOrder_ - 1;
                    }
                    if (PredOrder_ < Min(PredOrder_max, StepNum_)) {
                        double dist_P1 = Distance(x_, AdamsBashfordPredictor(z_, PredOrder_ + 1));
                        if (dist_P1 < Min(dist_0, dist_M1)) PredOrder = PredOrder_ + 1;
                    }
                    PredOrder_ = PredOrder;

                    // The tangent at the new point is stored with it and feeds the next predictor.
                    dxdz0 = dxdz(x_, x0_, z_);
                    if (dxdz0 == null) return null;
                    lst_StepData.Insert(0, new StepData(x_, dxdz0, z_, PredOrder_));
                    if (lst_StepData.Count > StepData_Length_max) lst_StepData.RemoveAt(lst_StepData.Count - 1);

                    double StepRatio = StepRatio_max_;
                    if (Newton.Rate > 0 && Newton.Iteration > 1) {
                        StepRatio = Max(StepRatio_min_, Min(StepRatio_max_, Newton_Rate_ / Newton.Rate));
                    }
                    Step *= Step_ReductionFactor * StepRatio;
                    Step = Min(Max(Step, Step_min_), Step_max_);

                    // If the next step would reach within half a minimum step of 1, it is
                    // stretched to land on z = 1 exactly.
                    if (z_ + Step >= 1 - 0.5 * Step_min_) {
                        Step = 1 - z_;
                    }
                    else if (z_ + Step + Step >= 1) {
                        Step = Min(Step, StepSplitFactor * (1 - z_));
                    }

                    z0 = z_;
                }
                else {
                    // After a failed Newton run the step is cut, more so if Newton diverged
                    // clearly.
                    double StepRatio = StepRatio_repetition_;
                    if (Newton.Rate > 1 && Newton.Iteration > 2) {
                        StepRatio = Max(StepRatio_min_, Min(StepRatio_repetition_, Newton_Rate_ / Newton.Rate));
                    }
                    Step *= StepRatio;
                }
            }
        }

        /// <summary>
        /// Largest absolute component of the difference a - b.
        /// </summary>
        private static double Distance(double[] a, double[] b) {
            double res = 0;
            for (int k = 0; k < a.Length; k++) res = Max(res, Abs(a[k] - b[k]));
            return res;
        }

        public override string ToString() {
            return base.ToString() + "; z[" + StepNum_ + "]=" + z_.ToString("0.0000");
        }
    }
}
