using System;

namespace Numerics 
{
    /// <summary>
    /// A solver implementing the bisection algorithm to solve for scalar-valued functions.
    /// </summary>
    public class BisectorScalar : ObjectNumerics
    {                
        /// <summary>
        /// Minimum bound for Eps.
        /// </summary>
        public const double Eps_min = 6E-16;

        /// <summary>
        /// Stores the default convergence bound.
        /// </summary>
        private static double Eps_default_ = 1E-10;

        /// <summary>
        /// Gets or sets the default convergence bound for bisection solves.
        /// </summary>
        public static double Eps_default
        {
            get { return BisectorScalar.Eps_default_; }
            set 
            {
                // Checked against the same Eps_min as instance Eps but throws directly instead of
                // using ExceptionRequest.
                if (value < BisectorScalar.Eps_min) throw new Exception("GaussKronrod.set_Eps_default: Value " + value + " is less than the minimum bound " + BisectorScalar.Eps_min + ".");
                BisectorScalar.Eps_default_ = value;
            }
        }

        double x_min_;

        double x_max_;

        double Error_ = 0.0;

        /// <summary>
        /// Gets the lower end point of the bisection interval.
        /// </summary>
        public double x_min
        {
            get { return this.x_min_; }
        }
        /// <summary>
        /// Gets the upper end point of the bisection interval.
        /// </summary>
        public double x_max
        {
            get { return this.x_max_; }
        }
        /// <summary>
        /// Gets the absolute error of the last bisection solve. Is NaN when last solution did not converge.
        /// </summary>
        public double Error
        {
            get { return Error_; }
        }
        
        /// <summary>
        /// Stores the convergence bound.
        /// </summary>
        private double Eps_ = Eps_default_;
        /// <summary>
        /// Gets or sets the convergence bound for bisection solves. Bisection is performed until |x_max - x_min| &lt; Eps * (|x| + Eps) where x = 0.5 * (x_min + x_max).
        /// </summary>
        public double Eps
        {
            get { return Eps_; }
            set 
            {
                if (value < BisectorScalar.Eps_min)
                {
                    // With ThrowException off and no listeners the bad value is dropped and the
                    // previous Eps stays.
                    this.ExceptionRequest("NewtonScalar.set_Eps: Value " + value + " is less than the minimum bound " + BisectorScalar.Eps_min + ".");                    
                    return;
                }
                Eps_ = value;
            }
        }

        /// <summary>
        /// Stores the number of iteration steps of the last bisection solve.
        /// </summary>
        private int StepNum_ = 0;
        /// <summary>
        /// Stores the maximum number of iteration steps of a the last bisection solve.
        /// </summary>
        private int StepNum_max_ = 3999;
        /// <summary>
        /// Stores the minimum value allowed for StepNum_max_.
        /// </summary>
        private int StepNum_max_min = 9;
        /// <summary>
        /// Gets or sets the maximum number of interations taken for a bisection solve. The minimum value allowed for StepNum_max is 9.
        /// </summary>
        public int StepNum_max 
        {
            get { return StepNum_max_; }
            // Values below 9 are raised to 9 without any error.
            set { StepNum_max_ = Math.Max(StepNum_max_min, value); }
        }

        double x_;     

        Func<double, double> F_;
        /// <summary>
        /// Gets or sets the scalar-valued delegate function for which solutions are sought. This delegate must not be null for bisection solves.
        /// </summary>
        public System.Func<double,double> F {
            get { return F_; }
            set 
            {                
                // A null value leaves the previous delegate in place, which may still be null for
                // a fresh instance.
                if(value==null)
                    this.ExceptionRequest("BisectorScalar.set_F: Function delegate must not be null. Value not assigned.");
                else
                    F_ = value;
            }
        }
                
        /// <summary>
        /// Initializes a new instance of the BisectorScalar class.
        /// </summary>
        public BisectorScalar()
        {             
        }

        /// <summary>
        /// Initializes a new instance of the BisectorScalar class.
        /// </summary>
        /// <param name="F">The function F for which solutions are sought. Must not be null.</param>
        /// <param name="Eps">The convergence bound for bisection solves. See documentation of BisectorScalar.Eps.</param>
        public BisectorScalar(Func<double,double> F, double Eps)
            : this()
        {
            // Eps is set before F so a rejected Eps does not stop F from being assigned when
            // exceptions are not thrown.
            this.Eps = Eps;
            this.F = F;
        }        
        /// <summary>
        /// Initializes a new instance of the BisectorScalar class.
        /// </summary>
        /// <param name="F">The function F for which solutions are sought. Must not be null.</param>
        public BisectorScalar(Func<double, double> F)
            : this()
        {            
            this.F = F;
        }        
        #region Solve methods in x

        /// <summary>
        /// Performs a bisection solve for the delegate function F. If x_min and x_max are of different signs a solution in the interval [x_min , x_max] is assumed.
        /// </summary>
        /// <param name="x_min">The lower end point of the bisection interval.</param>
        /// <param name="x_max">The upper end point of the bisection interval.</param>
        /// <returns>An approximation to a solution, i.e. a point x so that F(x) = 0 or sign(F(x_min)) * sign(F(x_max)) &lt; 0.</returns>
        public double solve(double x_min, double x_max)
        {
            // Swapping lets callers pass the bounds in either order.
            if (x_min > x_max)
            {
                double temp = x_min;
                x_min = x_max;
                x_max = temp;        
            }

            //======================================

            this.x_min_ = x_min;
            this.x_max_ = x_max;

            // Error stays NaN on every early exit, so only a converged solve leaves a number here.
            this.Error_ = double.NaN;

            double Fx_min = F(x_min);
            if (double.IsNaN(Fx_min))
            {
                ExceptionRequest("BisectorScalar.Solve: Function F returned NaN at x =" + x_min + ", bisection interval [" + x_min + " , " + x_max + "].");
                return double.NaN;
            }

            double Fx_max = F(x_max);
            if (double.IsNaN(Fx_max))
            {
                ExceptionRequest("BisectorScalar.Solve: Function F returned NaN at x =" + x_max + ", bisection interval [" + x_min + " , " + x_max + "].");
                return double.NaN;
            }

            // StepNum_ counts all F evaluations after the two end points, across the sign search
            // and the bisection.
            StepNum_ = 1;
            // search subinterval with alternating sign of function
            if (Math.Sign(Fx_max) == Math.Sign(Fx_min))
            {
                double h = x_max - x_min;
                int sFxm = Math.Sign(Fx_min);  
                double Fx = 0.0;
                while (true)
                {
                    // The scan stops when the spacing h falls below the same relative bound used
                    // for convergence, so the grid never gets finer than the answer's resolution.
                    if (h < Eps_ * (Math.Abs(0.5 * (x_min + x_max)) + Eps_))
                    {
                        ExceptionRequest("BisectorScalar.Solve: Unable to find subinterval with alternating sign of function F, F(" + x_min + ") = " + Fx_min + ", F(" + x_max + ") = " + Fx_max + ".");
                        return double.NaN;
                    }

                    // Samples at odd multiples of the current half-width, e.g. on [0,4]: h=4 tests
                    // 2, then h=2 tests 1 and 3, then h=1 tests 0.5, 1.5, ...; points already
                    // checked are revisited.
                    this.x_ = x_min + 0.5 * h;
                    do
                    {
                        Fx = F_(x_);
                        if (double.IsNaN(Fx))
                        {
                            ExceptionRequest("BisectorScalar.Solve: Function F returned NaN at x =" + x_ + ", bisection interval [" + x_min + " , " + x_max + "].");
                            return double.NaN;
                        }

                        this.StepNum_++;
                        if (StepNum_ >= StepNum_max_)
                        {
                            ExceptionRequest("BisectorScalar.Solve: Number of bisection steps reached maximum of " + StepNum_max_ + ", current solution F(" + x_ + ") = " + Fx + ", bisection interval [" + x_min + " , " + x_max + "].");
                            return double.NaN;
                        }

                        // A zero value counts as a sign change because Math.Sign gives 0 there.
                        if (Math.Sign(Fx) != sFxm) break;
                        this.x_ += h;
                    }
                    while (this.x_ < x_max);

                    if (Math.Sign(Fx) != sFxm) break;
                    h *= 0.5;
                }
                // Narrows the interval to [x_min, x_] where the sign first changes; x_min_ and
                // x_max_ still keep the caller's interval.
                x_max = this.x_;
                Fx_max = Fx;
            }

            // bisection loop
            while (true)
            {                
                x_ = 0.5 * (x_min + x_max);
                Error_ = Math.Abs(x_max - x_min);
                // Relative tolerance with Eps_ as an absolute floor, e.g. Eps 1E-10 near x=100
                // stops at width under about 1E-8, and near x=0 at about 1E-20.
                if (x_max - x_min < Eps_ * (Math.Abs(x_) + Eps_)) return (x_);

                var Fx = F_(x_);

                this.StepNum_++;
                if (StepNum_ >= StepNum_max_)
                {
                    Error_ = double.NaN;
                    ExceptionRequest("BisectorScalar.Solve: Number of bisection steps reached maximum of " + StepNum_max_ + ", current solution F(" + x_ + ") = " + Fx + ", bisection interval [" + x_min + " , " + x_max + "].");
                    return double.NaN;
                }


                // If F hits zero exactly neither sign matches and x_ is returned at once as an
                // exact root; so is an end point whose F is zero, whatever the sign of F(x_).
                if (Math.Sign(Fx) == Math.Sign(Fx_min))
                {
                    x_min = x_;
                    Fx_min = Fx;
                }
                else if (Math.Sign(Fx) == Math.Sign(Fx_max))
                {
                    x_max = x_;
                    Fx_max = Fx;
                }
                else
                {
                    return Fx_min == 0.0 ? x_min : (Fx_max == 0.0 ? x_max : x_);
                }
            }
        }

        /// <summary>
        /// Performs a bisection solve for the delegate function F. If x_min and x_max are of different signs a solution in the interval [x_min , x_max] is assumed.
        /// </summary>
        /// <param name="x_min">The lower end point of the bisection interval.</param>
        /// <param name="x_max">The upper end point of the bisection interval.</param>
        /// <param name="Eps">Convergence bound for this solve. See documentation of BisectorScalar.Eps.</param>
        /// <returns>An approximation to a solution, i.e. a point x so that F(x) = 0 or sign(F(x_min)) * sign(F(x_max)) &lt; 0.</returns>
        public double solve(double x_min, double x_max, double Eps)
        {
            this.Eps = Eps;
            return solve(x_min, x_max);
        }

        /// <summary>
        /// Performs a bisection solve for the delegate function F. If x_min and x_max are of different signs a solution in the interval [x_min , x_max] is assumed.
        /// </summary>
        /// <param name="x_min">The lower end point of the bisection interval.</param>
        /// <param name="x_max">The upper end point of the bisection interval.</param>
        /// <param name="F">The function for which solutions are sought. Must not be null.</param>
        /// <param name="Eps">Convergence bound for this solve. See documentation of BisectorScalar.Eps.</param>
        /// <returns>An approximation to a solution, i.e. a point x so that F(x) = 0 or sign(F(x_min)) * sign(F(x_max)) &lt; 0.</returns>
        public double solve(double x_min, double x_max, Func<double,double> F, double Eps)
        {
            this.F = F;
            return solve(x_min, x_max, Eps);
        }

        /// <summary>
        /// Performs a bisection solve with equally spaced starting intervals. The first time two points with values bracketing sign lead to a bisection interval that is being solved.
        /// </summary>
        /// <param name="x_min">Lower end point of the search interval.</param>
        /// <param name="x_max">Upper end point of the search interval.</param>
        /// <param name="n_step">Number of equally spaced sample points. Must be at least 2.</param>
        /// <returns>An approximation to a solution, i.e. a point x so that F(x) = 0 or sign(F(x_min)) * sign(F(x_max)) &lt; 0.</returns>
        public double solve_FromMax(double x_min, double x_max, int n_step)
        {
            if (x_min > x_max)
            {
                double temp = x_min;
                x_min = x_max;
                x_max = temp;
            }

            //======================================
            n_step = Math.Max(n_step, 2);

            double x1 = x_max;
            double x2;

            // d is the grid spacing, e.g. [0,10] with n_step 5 gives samples at 10, 8, 6, 4, 2, 0.
            double d = (x_max - x_min) / n_step;

            double Fx1 = F(x1);            
            while (true)
            {
                // Clamped so the last sample lands exactly on x_min despite rounding in d.
                x2 = Math.Max(x1 - d, x_min);
                double Fx2 = F(x2);

                if (Math.Sign(Fx2) != Math.Sign(Fx1))
                {                    
                    double sol=solve(x2, x1);
                    // Restores the upper end of the full search interval; x_min_ stays at the
                    // bracket's lower end.
                    x_max_ = x_max;
                    return sol;
                }

                if (x2 <= x_min) break;

                x1 = x2;
                Fx1 = Fx2;
            }

            // When no grid pair changes sign, the full interval goes to solve, whose finer
            // subinterval search may still find a bracket.
            return this.solve(x_min, x_max);
        }

        /// <summary>
        /// Performs a bisection solve with equally spaced starting intervals. The first time two points with values bracketing sign lead to a bisection interval that is being solved.
        /// </summary>
        /// <param name="x_min">Lower end point of the search interval. Must be less or equal x_max.</param>
        /// <param name="x_max">Upper end point of the search interval. Must be greater or equal x_min.</param>
        /// <param name="n_step">Number of equally spaced sample points. Must be at least 2.</param>
        /// <returns>An approximation to a solution, i.e. a point x so that F(x) = 0 or sign(F(x_min)) * sign(F(x_max)) &lt; 0.</returns>
        public double solve_FromMin(double x_min, double x_max, int n_step)
        {
            if (x_min > x_max)
            {
                double temp = x_min;
                x_min = x_max;
                x_max = temp;
            }

            //===========================
            n_step = Math.Max(n_step, 2);

            double x1 = x_min;
            double x2;

            double d = (x_max - x_min) / n_step;
         
            double Fx1 = F(x1);
            while (true)
            {
                // Clamped so the last sample lands exactly on x_max despite rounding in d.
                x2 = Math.Min(x1 + d, x_max);
                double Fx2 = F(x2);

                if (Math.Sign(Fx2) != Math.Sign(Fx1))                
                {
                    double sol = solve(x1, x2);
                    // Restores the lower end of the full search interval; x_max_ stays at the
                    // bracket's upper end.
                    x_min_ = x_min;
                    return sol;
                }

                if (x2 >= x_max) break;

                x1 = x2;
                Fx1 = Fx2;
            }

            return this.solve(x_min, x_max);
        }        
        #endregion
    }
}
