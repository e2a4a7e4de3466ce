/*
 * Evaluates a polynomial whose coefficients depend on a scalar parameter, together with its
 * derivatives. A coefficient function maps the parameter to an array in which entry i multiplies
 * x^i. The resulting coefficients are cached until Param changes to a different value, so each Fct
 * and Fcts overload that takes a parameter first sets Param and then evaluates through the cache.
 * A factorial table, grown on demand, supplies the derivative factors for orders above two and for
 * Fcts.
 */
using System;
using System.ComponentModel;
using Basics;

namespace Numerics
{
    [LicenseProvider(typeof(BaseLicenseProvider))]
    public class PolynomialParameterized : ObjectBase, IDifferentiableScalarFunction, ICloneable
    {
        /// <summary>
        /// Maps the parameter to the coefficient array, lowest power first; the copy constructor
        /// shares it with the copy rather than copying it.
        /// </summary>
        private Func<double, double[]> CoeffFct_ = null;

        /// <summary>
        /// Coefficients for the current Param_; null means they must be recomputed from CoeffFct_
        /// before the next evaluation.
        /// </summary>
        private double[] Coeff_ = null;

        /// <summary>
        /// Faculty[i] holds i factorial; it starts empty and only UpdateFaculty enlarges it.
        /// </summary>
        private double[] Faculty = new double[0];

        private IRangeScalar Range_ = RangeScalar.NegInf2PosInf;

        private double Param_ = 0;

        #region Construction
        protected PolynomialParameterized()
        {
            // Throws unless the license key returned for Polynomial matches the GUID string of the
            // Polynomial type.
            if (LicenseManager.Validate(typeof(Polynomial), this).LicenseKey.CompareTo(typeof(Polynomial).GUID.ToString()) != 0)
                throw new Exception("License for '" + this.GetType().FullName + "' was not granted.");
        }

        public PolynomialParameterized(PolynomialParameterized From)
            : base(From)
        {
            Range = From.Range_.Clone() as IRangeScalar;
            // Coeff_ is not copied, so the copy recomputes its coefficients from the shared
            // function on first evaluation.
            CoeffFct_ = From.CoeffFct_;
            Param = From.Param_;
        }

        public PolynomialParameterized(Func<double, double[]> CoeffFct)
        {
            CoeffFct_ = CoeffFct;
        }

        public PolynomialParameterized(TchebyshevIter[] CoeffFct)
        {
            // The captured array is read on each call, so later changes to its elements change the
            // coefficients; coefficient i is the i-th iterator evaluated at the parameter.
            CoeffFct_ = delegate(double x)
            {
                double[] ret = new double[CoeffFct.Length];
                for (int i = 0; i < CoeffFct.Length; i++)
                    ret[i] = CoeffFct[i].Fct(x);
                return ret;
            };
        }

        /// <summary>
        /// Polynomial for the given parameter value
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public Polynomial Polynomial(double Param)
        {
            // Sets the parameter directly and recomputes the coefficients, so this instance's
            // cache also moves to the new parameter.
            Param_ = Param;
            Coeff_ = CoeffFct_(Param_);
            Polynomial ret = new Polynomial(Coeff_);
            ret.Range = Range_;
            return ret;
        }
        #endregion

        #region Properties casting to Polynomial
        public double Param
        {
            get { return Param_; }
            set
            {

                // Exact comparison: only a different value drops the cached coefficients, so
                // repeated calls with the same parameter reuse them.
                if (Param_ == value)
                    return;
                Param_ = value;
                Coeff_ = null;
            }
        }
        #endregion

        #region Calculation
        public double Fct(double x, double Param, int j)
        {
            // Changes the shared parameter state, so later calls without a parameter also evaluate
            // at this one.
            this.Param = Param;
            return Fct(x, j);
        }

        public double Fct(double x, int j)
        {
            if(Coeff_ == null)
                Coeff_ = CoeffFct_(Param_);
            // An order above the coefficient count gives zero; an order equal to it falls through
            // and also yields 0, because no loop term runs.
            if (j > Coeff_.Length)
                return 0;
            else if (j < 0)
            {
                // If ExceptionRequest returns, NaN is the result.
                ExceptionRequest("Polynomial.Fct: Polynomial not defined for negative derivative order = " + j.ToString() + ".");
                return double.NaN;
            }
            double P_x = 0;
            // Orders 0 to 2 use dedicated Horner loops; e.g. coefficients {1, 2, 3} (1 + 2x +
            // 3x^2) at x = 2 give 3, 3*2+2 = 8, 8*2+1 = 17 for order 0, and 2*3 = 6, 6*2+1*2 = 14
            // for order 1.
            switch (j)
            {
                case 0:
                    for (int i = Coeff_.Length - 1; i >= 0; i--) // from case of cubic polynomial * xx*(a*xx+b)+c = (3*a*xx+2*b)*xx+c ; 
                        P_x = P_x * x + Coeff_[i];
                    return P_x;
                case 1:
                    for (int i = Coeff_.Length - 1; i > 0; i--) // from case of cubic polynomial * (3*a*x+2*b)*x+c = x*(x*3*a+2*b)+c = x*(x*(3*a*x+2*b)+c)+d; 
                        P_x = P_x * x + i * Coeff_[i];
                    return P_x;
                case 2:
                    // Each term is scaled by i(i-1); for {1, 2, 3} this gives 2*1*3 = 6 at any x.
                    for (int i = Coeff_.Length - 1; i > 1; i--) // from case of cubic polynomial * (6*a*x+2*b) = 2*(3*a*x+b); 
                        P_x = P_x * x + i * (i - 1.0) * Coeff_[i];
                    return P_x;
            }
            // Horner method for general j
            UpdateFaculty();
            // Horner on the j-th derivative: the coefficient of x^(i-j) is Coeff_[i]*i!/(i-j)!,
            // e.g. j = 3 and i = 4 give 24/1 = 24; stopping at i = j keeps i-j non-negative.
            for (int i = Coeff_.Length - 1; i > j - 1; i--)
                P_x = P_x*x + Coeff_[i] * Faculty[i] / Faculty[i - j];
            return P_x;
        }

        public double Fct(double x, double Param)
        {
            this.Param = Param;
            return Fct(x);
        }

        /// <summary>
        /// Same result as order 0 of Fct(x, j), without the order checks.
        /// </summary>
        public double Fct(double x)
        {
            if (Coeff_ == null)
                Coeff_ = CoeffFct_(Param_);
            double P_x = 0;
            for (int i = Coeff_.Length - 1; i >= 0; i--) // from case of cubic polynomial * xx*(a*xx+b)+c = (3*a*xx+2*b)*xx+c ; 
                P_x = P_x * x + Coeff_[i];
            return P_x;
        }

        public double[] Fcts(double x, double Param, int jMax)
        {
            this.Param = Param;
            return Fcts(x, jMax);
        }

        public double[] Fcts(double x, int jMax)
        {
            if (Coeff_ == null)
                Coeff_ = CoeffFct_(Param_);
            UpdateFaculty();
            // Entry j holds the j-th derivative; orders above the degree stay 0 because their
            // inner loop does not run.
            double[] P_xs = new double[jMax + 1];
            for (int j = 0; j <= jMax; j++)
            {
                double P_x = 0.0;
                for (int i = Coeff_.Length - 1; i > j - 1; i--)
                    P_x = P_x * x + Coeff_[i] * Faculty[i] / Faculty[i - j];
                P_xs[j] = P_x;
            }
            return P_xs;
        }

        private void UpdateFaculty()
        {
            // The table only grows; a longer table built for an earlier parameter stays valid
            // because its entries depend only on i.
            if (Faculty.Length >= Coeff_.Length)
                return;
            // E.g. four coefficients give {1, 1, 2, 6}.
            Faculty = new double[Coeff_.Length];
            double f = 1;
            for (int i = 0; i < Faculty.Length; i++)
            {
                if (i > 0)
                    f *= i;
                Faculty[i] = f;
            }
        }
        #endregion

        #region IDifferentiableScalarFunction Members

        public int NumDiffMax { get { throw new Exception("The method or operation is not implemented."); } }

        public IRangeScalar Range
        {
            get { return Range_; }
            set
            {
                // Stores a new RangeScalar built from the value rather than the given instance.
                Range_ = new RangeScalar(value);
            }
        }

        #endregion

        #region ICloneable Members

        public virtual object Clone()
        {
            // Goes through the copy constructor, so the clone shares the coefficient function but
            // keeps its own parameter and range.
            return new PolynomialParameterized(this);
        }

        #endregion
    }
}
