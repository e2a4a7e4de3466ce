using System;

namespace Numerics
{
    /// <summary>
    /// Provides a numerical solution algorithm for nonlinear equation systems using the method of Newton.
    /// </summary>
    public class NewtonVector : ObjectNumerics
    {
        /// <summary>
        /// Minimum bound for the error output.
        /// </summary>
        public const double Eps_min = 6e-16;

        /// <summary>
        /// This default is separate from LinearEquSystem's; setting one does not change the other.
        /// </summary>
        private static Func<double[], double> Norm_Default_ = Norm_Abs;


        private static double Eps_default_=1.0e-10;

        /// <summary>
        /// One solver is reused across iterations, and its reported exceptions are gathered by
        /// ExcColl.
        /// </summary>
        private LinearEquSystem LinEq_dF;
        private ExceptionCollectorNumerics ExcColl;

        private Func<double[], double> Norm_ = Norm_Default;
        /// <summary>
        /// Sets the norm describing the error estimate setting to norm equal null (default) relies on the norm of this class.
        /// </summary>
        public Func<double[], double> Norm { get { return Norm_; } set { if (value == null) value = Norm_Default; Norm_ = value; } }

        private Func<double[], double[]> F_;
        /// <summary>
        /// The equation to be solved.
        /// </summary>
        public Func<double[], double[]> F { get { return F_; } set { if (value == null) { ExceptionRequest("NewtonVector.set_F: Nonlinear function must not be null. Value not assigned."); } else F_ = value; } }

        private Func<double[], double[,]> dF_;
        /// <summary>
        /// The derivation tensor for the nonlinear eqution to be solved.
        /// </summary>
        public Func<double[], double[,]> dF { get { return dF_; } set { if (value == null) { ExceptionRequest("NewtonVector.set_dF: Derivative must not be null. Value not assigned."); } else dF_ = value; } }

        /// <summary>
        /// Sets an object that is invoked to generate additional exceptions within the Newton method. Defaults to not set (null) and no exceptions are gernarted.
        /// </summary>
        public object F_ParentObject { get { return F_ParentObject_; } set { ExcColl.ExceptionInvoker_Remove(F_ParentObject_); F_ParentObject_ = value; ExcColl.ExceptionInvoker_Add(F_ParentObject_); } }




        /// <summary>
        /// Calculation error estimate based on a geometrical estimate formula.
        /// </summary>
        public double Error { get { return Error_; } }

        
        private double Error_ = 0;

        private double Rate_ = double.NaN;

        private double Rate_min = 0.01;
        private double Rate_max = 0.98;

        private double Eps_ = Eps_default_;


        /// <summary>
        /// Getter for the current error limit.
        /// </summary>
        public double Eps { get { return Eps_; } set { if (value < Eps_min) { ExceptionRequest("NewtonVector.set_Eps: Value " + value + " is less than the minimum bound " + Eps_min + "."); return; } Eps_ = value; } }
        /// <summary>
        /// Default value for the desired error bound used when generating a new instance of NewtonVector.
        /// </summary>
        public static double Eps_default { get { return Eps_default_; } set { if (value < Eps_min) throw new Exception("GaussKronrod.set_Eps_default: Value " + value + " is less than the minimum bound " + Eps_min + "."); Eps_default_ = value; } }


        /// <summary>
        /// Returns the iteration count of the last calculation performed by solve().
        /// </summary>
        public long Iteration { get { return Iteration_; } }


        private long Iteration_ = 0;

        private long Iteration_max_ = 2000;

        /// <summary>
        /// Maximum number of iterations allowed. Values less then 2 are raised to 2.
        /// </summary>
        public long Iteration_max { get { return Iteration_max_; } set { Iteration_max_ = Math.Max(2, value); } }

        /// <summary>
        /// Convergence rate estimate.
        /// </summary>
        public double Rate { get { return Rate_; } }


        private object F_ParentObject_ = null;


        private static double Norm_Abs_(double[] x)
        {
            double res = 0;
            for (int i = 0; i < x.Length; i++) res = Math.Max(res, Math.Abs(x[i]));
            return res;
        }
        /// <summary>
        /// Default norm discribing the largest deviation, if Norm is not defined (set to null) for this instance.
        /// </summary>
        public static Func<double[], double> Norm_Abs { get { return new Func<double[], double>(Norm_Abs_); } }

        /// <summary>
        /// Sets the default norm used to define the error limits by the methods. Default initial value is Norm_Abs.
        /// </summary>
        public static Func<double[], double> Norm_Default { get { return Norm_Default_; } set { if (value == null) value = Norm_Abs; Norm_Default_ = value; } }

        /// <summary>
        /// Default constructor.
        /// </summary>
       public NewtonVector() : base()
        {
            LinEq_dF = new LinearEquSystem();
            ExcColl = new ExceptionCollectorNumerics();
            ExcColl.ExceptionInvoker_Add(LinEq_dF);
        }
        /// <summary>
        /// Constructor setting the default equation to be solved along with its derivation and a specified error limit.
        /// </summary>
        /// <param name="F">The equation to be solved.</param>
        /// <param name="dF">The derivation of the Equation "F".</param>
        /// <param name="Eps">Error limit greater then 6*10^-16.</param>
        public NewtonVector(Func<double[], double[]> F, Func<double[], double[,]> dF, double Eps) : this(F, dF) { this.Eps = Eps; }
        /// <summary>
        /// Constructor setting the default equation to be solved along with its derivation.
        /// </summary>
        /// <param name="F">The equation to be solved.</param>
        /// <param name="dF">The derivation of the Equation "F".</param>
        public NewtonVector(Func<double[], double[]> F, Func<double[], double[,]> dF) : this() { this.F = F; this.dF = dF; }




        /// <summary>
        /// Calculates a solution around the starting point 'x0'.
        /// </summary>
        /// <param name="x0">Initial guess for the desired solution.</param>
        /// <returns>Solution of F.</returns>
        public double[] solve(params double[] x0)
        {
            double[] x;
            double[] y;
            double[] h;
            double xlast;
            double ErrorLast = double.NaN;

            Iteration_ = 0;
            x = x0.Clone() as double[];
            // Cleared at the start so exceptions from an earlier run do not abort this one.
            ExcColl.Exceptions_Reset();
            while (true)
            {
                double[,] dFx = dF_(x);
                // Checked after each call, so a failing dF stops the run before F is evaluated.
                if (ExcColl.Exceptions_Length > 0) { ExceptionRequest("Newton.solve: Exception calculating dF.", ExcColl.Exceptions[0]); return null; }; // if()

                y = F_(x);
                if (ExcColl.Exceptions_Length > 0) { ExceptionRequest("Newton.solve: Exception calculating F.", ExcColl.Exceptions[0]); return null; }; // if()

                // Passing the matrix resets Matrix and forces a new LU in every iteration. h
                // solves dF(x) h = F(x).
                h = LinEq_dF.solve(dFx, y);
                // A singular Jacobian makes solve return null; the collected exception is what
                // stops the run here.
                if (ExcColl.Exceptions_Length > 0) { ExceptionRequest("Newton.solve: Exception inverting dF.", ExcColl.Exceptions[0]); return null; }; // if()

                // x is a private copy, so x0 is never modified.
                for (int i = 0; i < x.Length; i++) x[i] -= h[i];

                Iteration_++;
                // The step size is measured with the instance norm, so the convergence test
                // depends on which norm is chosen.
                xlast = Norm_.Invoke(h);
                if (Iteration_ < 2) Rate_ = 0.5; else Rate_ = Math.Max(Rate_min, xlast / ErrorLast); // approximation of convergence rate.
                if (Rate_ > Rate_max)
                {
                    // A rate between Rate_max and 1 is reported as too slow; a rate of 1 or more
                    // is reported as divergence.
                    if (Rate_ < 1) ExceptionRequest("Newton.solve: Method converges to slowly, convergence rate = " + Rate_ + " exceeds maximum rate = " + Rate_max + " after " + Iteration_ + " iterations.");
                    else ExceptionRequest("Newton.solve: Method divergent with rate = " + Rate_ + " after " + Iteration_ + " iterations.");
                    
                    return null;
                }
                // Same geometric bound as in the scalar case: step norm * q / (1 - q).
                Error_ = xlast * Rate_ / (1 - Rate_);
                // The returned array is the one this call allocated, so later calls do not alias
                // it.
                if (Error_ < Eps_) return x;
                ErrorLast = xlast;

                // Checked after the step, so up to Iteration_max + 1 steps can run.
                if (Iteration_ > Iteration_max_) { ExceptionRequest("Newton.solve: Maximum number of iterations = " + Iteration_max_ + " exceeded."); return null; }
            } // loop
        } // solve()


        /// <summary>
        /// Calculates a solution around the starting point 'x0' with a specified error limit given by 'Eps'.
        /// </summary>
        /// <param name="x0">Initial guess for the desired solution.</param>
        /// <param name="Eps">Error limit greater then 6*10^-16.</param>
        /// <returns>Solution of F.</returns>
        public double[] solve(double[] x0, double Eps) { this.Eps = Eps; return solve(x0); }  // solve.

        /// <summary>
        /// The overloads chain: this one sets F and dF, the next sets Eps, and the last runs the
        /// iteration.
        /// </summary>
        public double[] solve(double[] x0, Func<double[], double[]> F, Func<double[], double[,]> dF, double Eps) { this.F = F; this.dF = dF; return solve(x0, Eps); } // solve.
    } // class NewtonVector


}
