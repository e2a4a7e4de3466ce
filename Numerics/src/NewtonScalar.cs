using System;

namespace Numerics
{
    /// <summary>
    /// Provides a numerical solution algorithm for equations of one variable using the method of Newton.
    /// </summary>
    public class NewtonScalar : ObjectNumerics
    {

        /// <summary>
        /// Minimum bound for the error output.
        /// </summary>
        public const double Eps_min = 6e-16;

        /// <summary>
        /// Copied into Eps_ when each instance is created; later changes only affect new instances.
        /// </summary>
        private static double Eps_default_ = 1.0e-10;

        private Func<double, double> F_;
        /// <summary>
        /// Equation to be solved.
        /// </summary>
        public Func<double, double> F { get { return F_; } set { if (value == null) { ExceptionRequest("NewtonScalar.set_F: Nonlinear function must not be null. Value not assigned."); } else F_ = value; } }

        private Func<double, double> dF_;
        /// <summary>
        /// Derivation of the equation to be solved.
        /// </summary>
        public Func<double, double> dF { get { return dF_; } set { if (value == null) { ExceptionRequest("NewtonScalar.set_dF: Derivative must not be null. Value not assigned."); } else dF_ = value; } }

        /// <summary>
        /// Last iterate reached, read by ToString.
        /// </summary>
        private double x;

        /// <summary>
        /// Calculation error estimate based on a geometrical estimate formula.
        /// </summary>
        public double Error { get { return Error_; } }

        /// <summary>
        /// Default value for the desired error bound used when generating a new instance of NewtonScalar.
        /// </summary>
        public static double Eps_default { get { return Eps_default_; } set { if (value < Eps_min) throw new Exception("GaussKronrod.set_Eps_default: Value " + value + " is less than the minimum bound " + Eps_min + "."); Eps_default_ = value; } }

        /// <summary>
        /// Counter for the number of iterations used in the last calculation.
        /// </summary>
        public long Iteration { get { return Iteration_; } }

        /// <summary>
        /// Maximum number of iterations allowed. Values less then 2 are raised to 2.
        /// </summary>
        public long Iteration_max { get { return Iteration_max_; } set { Iteration_max_ = Math.Max(2, value); } }

        /// <summary>
        /// Convergence rate estimate.
        /// </summary>
        public double Rate { get { return Rate_; } }


        private double Error_ = 0;

        private double Rate_ = double.NaN;

        /// <summary>
        /// The rate estimate is kept at or above Rate_min, so the error estimate never collapses to
        /// zero. A rate above Rate_max ends the iteration as divergent.
        /// </summary>
        private double Rate_min = 0.01;
        private double Rate_max = 0.98;

        private double Eps_ = Eps_default_;
        /// <summary>
        /// Error limit.
        /// </summary>
        public double Eps { get { return Eps_; } set { if (value < Eps_min) { ExceptionRequest("NewtonScalar.set_Eps: Value " + value + " is less than the minimum bound " + Eps_min + "."); return; } Eps_ = value; } }

        private long Iteration_ = 0;

        private long Iteration_max_ = 2000;





        /// <summary>
        /// Default constructor.
        /// </summary>
        public NewtonScalar() : base() { }
        /// <summary>
        /// Constructor setting the default equation to be solved, its derivation along with an error limit.
        /// </summary>
        /// <param name="F">The equation to be solved.</param>
        /// <param name="dF">The derivation of the Equation "F".</param>
        /// <param name="Eps">Error limit</param>
        public NewtonScalar(Func<double, double> F, Func<double, double> dF, double Eps) : this(F, dF) { this.Eps = Eps; }
        /// <summary>
        /// Constructor setting the default equation to be solved along with its derivation.
        /// </summary>
        /// <param name="F">The equation to be solved.</param>
        /// <param name="dF">The derivation of the Equation "F".</param>
        public NewtonScalar(Func<double, double> F, Func<double, double> dF) : this() { this.F = F; this.dF = dF; }



        /// <summary>
        /// Calculates a solution around the starting point 'x0'.
        /// </summary>
        /// <param name="x0">Initial guess for the desired solution.</param>
        /// <returns>Solution of F.</returns>
        public double solve(double x0)
        {
            double xcurr;
            double xlast;
            double dFx;
            double ErrorLast = double.NaN;

            Iteration_ = 0;
            x = x0;
            while (true)
            {
                dFx = dF_(x);
                // On failure dF or F is evaluated again to build the message, so the callback runs
                // twice at that point.
                if (double.IsNaN(dFx)) { ExceptionRequest("Newton.solve: NaN approximation for dF at x = " + x + ", dF(x) = " + dF_(x) + "."); return double.NaN; }
                // A zero derivative would make the Newton step infinite, so the search stops with
                // NaN.
                if (dFx == 0) { ExceptionRequest("Newton.solve: Singular dF at x = " + x + ", dF(x) = " + dF_(x) + "."); return double.NaN; }

                xcurr = x - F_(x) / dFx;

                if (double.IsNaN(xcurr)) { ExceptionRequest("Newton.solve: NaN approximation for F at x = " + x + ", F(x) =" + F_(x) + "."); return double.NaN; }
                Iteration_++;
                xlast = Math.Abs(xcurr - x);
                // The first step has no previous step to compare with, so 0.5 is assumed. After
                // that the rate is the ratio of successive step sizes.
                if (Iteration_ < 2) Rate_ = 0.5; else Rate_ = Math.Max(Rate_min, xlast / ErrorLast); // approximation of convergence rate.
                if (Rate_ > Rate_max)
                {
                    ExceptionRequest("Newton.solve: Method divergent, convergence rate = " + Rate_ + " exceeds maximum rate = " + Rate_max + " after " + Iteration_ + " iterations.");
                    return double.NaN;
                }
                // Geometric-series bound on the remaining distance: step * q / (1 - q). A step of
                // 1e-6 with q = 0.5 gives 1e-6; with q = 0.01 it gives about 1.01e-8.
                Error_ = xlast * Rate_ / (1 - Rate_);
                // The new iterate is returned, not x, so the final step is included.
                if (Error_ < Eps_) return xcurr;
                x = xcurr;
                ErrorLast = xlast;

                // Checked after the step, so up to Iteration_max + 1 steps can run.
                if (Iteration_ > Iteration_max_) { ExceptionRequest("Newton.solve: Maximum number of iterations = " + Iteration_max_ + " exceeded."); return double.NaN; }
            } // loop
        } // solve()


        /// <summary>
        /// Calculates a solution around the starting point 'x0' with a specified error limit given by 'Eps'.
        /// </summary>
        /// <param name="x0">Initial guess for the desired solution.</param>
        /// <param name="Eps">Error limit greater then 6*10^-16.</param>
        /// <returns>Solution of F.</returns>
        public double solve(double x0, double Eps) { this.Eps = Eps; return solve(x0); }  // solve.


        /// <summary>
        /// Calculates a solution around the starting point 'x0' with a specified error limit given by 'Eps' to solve a given equation 'F' along with its derivation given by 'dF'.
        /// </summary>
        /// <param name="x0">Initial guess for the desired solution.</param>
        /// <param name="F">The equation to be solved.</param>
        /// <param name="dF">The derivation of the Equation "F".</param>
        /// <param name="Eps">Error limit greater then 6*10^-16.</param>
        /// <returns>Solution of F.</returns>
        public double solve(double x0, Func<double, double> F, Func<double, double> dF, double Eps) { this.F = F; this.dF = dF; return solve(x0, Eps); } // solve.



        /// <summary>
        /// Overridden default string converter.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return base.ToString() + "; x[" + Iteration_ + "] = " + x + "; F(x) = " + F_(x) + "; Rate = " + Rate_;
        } // ToString()
    } // class NewtonScalar
} // namespace Numerics
