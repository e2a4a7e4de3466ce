/*
 * Adds an inverse to a polynomial by handing the polynomial and its Range to an inverse function
 * object that works by bisection. Coefficients come from the least-squares fit helpers, from a
 * single constant or from an explicit coefficient list. The copy constructor duplicates both the
 * range and the coefficient array.
 */
using System;
using System.ComponentModel;
using Basics;

namespace Numerics
{
    public class Polynomial_InverseBisection : Polynomial, IInvertibleScalarFunction, IDifferentiableScalarFunction, ICloneable
    {
        #region Construction
        protected Polynomial_InverseBisection()
        {
            // validate license
            if (LicenseManager.Validate(typeof(Polynomial_InverseBisection), this).LicenseKey.CompareTo(typeof(Polynomial_InverseBisection).GUID.ToString()) != 0)
                throw new Exception("License for '" + this.GetType().FullName + "' was not granted.");
        }

        public Polynomial_InverseBisection(Polynomial_InverseBisection From)
            : base(From)
        {
            // Range must implement ICloneable or the cast throws; the coefficient array is copied,
            // so the clone's coefficients are independent.
            Range = ((ICloneable)From.Range).Clone() as IRangeScalar;
            Coeff = From.Coeff.Clone() as double[];
        }

        public Polynomial_InverseBisection(double[] x, double[] P_x, int order)
        {
            AssignLeastSquareCoeff(x, P_x, order);
        }

        public Polynomial_InverseBisection(double[] x, double[] P_x, int IndexFirst, int Length, int order)
        {
            AssignLeastSquareCoeff(x, P_x, IndexFirst, Length, order);
        }

        public Polynomial_InverseBisection(double[] x, double[] P_x, int order_min, int order_max, double accuracy)
        {
            AssignLeastSquareCoeff(x, P_x, order_min, order_max, accuracy);
        }

        /// <summary>
        /// A single double binds to this overload rather than the params one, giving a constant
        /// polynomial.
        /// </summary>
        public Polynomial_InverseBisection(double P_x)
        {
            Coeff = new double[] { P_x };
        }

        public Polynomial_InverseBisection(params double[] Coeff)
        {
            this.Coeff = Coeff;
        }
        #endregion

        // IInvertibleScalarFunction members

        /// <summary>
        /// returns the Inverse Function, evaluated by bisection within Range
        /// P_x/ -> x
        /// </summary>
        /// <returns>Inverse function</returns>
        public IDifferentiableScalarFunction Inverse
        {
            get
            {
                // Builds a new inverse object on each get, bound to Range at that moment; unlike
                // Polynomial_Inverse, it is given no initial guess.
                return new DifferentiableScalarFunction_InverseBisection(this, Range);
            }
        }

        #region ICloneable Members

        public override object Clone()
        {
            return new Polynomial_InverseBisection(this);
        }

        #endregion
    }
}
