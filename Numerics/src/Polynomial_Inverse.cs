/*
 * Adds an inverse to a polynomial that is fitted by least squares, given as a constant or given as
 * coefficients. The Inverse property wraps this polynomial in an inverse function object. That
 * object is seeded with InverseInitialSolution or, when it is null, with a quadratic fitted
 * through three nodes of Range with inputs and outputs swapped. Serialization stores the base
 * polynomial and the initial solution under keys derived from the prefix.
 */
using System;
using System.ComponentModel;
using Basics;

namespace Numerics
{
    public class Polynomial_Inverse : Polynomial, IInvertibleScalarFunction, IDifferentiableScalarFunction, ICloneable
    {
        #region Construction
        /// <summary>
        /// Throws unless the license key for Polynomial_Inverse matches that type's GUID string; of
        /// this class's constructors only this one makes the check.
        /// </summary>
        protected Polynomial_Inverse()
        {
            // validate license
            if (LicenseManager.Validate(typeof(Polynomial_Inverse), this).LicenseKey.CompareTo(typeof(Polynomial_Inverse).GUID.ToString()) != 0)
                throw new Exception("License for '" + this.GetType().FullName + "' was not granted.");
        }

        public Polynomial_Inverse(Polynomial_Inverse From)
            : base(From)
        {
            Range = From.Range.CloneSmart();
            Coeff = From.Coeff.CloneSmart();
            // The initial solution is copied too, so the clone's inverse starts from the same
            // guess.
            InverseInitialSolution = From.InverseInitialSolution.CloneSmart();
        }

        public Polynomial_Inverse(double[] x, double[] P_x, int order)
        {
            AssignLeastSquareCoeff(x, P_x, order);
        }

        public Polynomial_Inverse(double[] x, double[] P_x, int IndexFirst, int Length, int order)
        {
            AssignLeastSquareCoeff(x, P_x, IndexFirst, Length, order);
        }

        public Polynomial_Inverse(double[] x, double[] P_x, int order_min, int order_max, double accuracy) 
        {
            AssignLeastSquareCoeff(x, P_x, order_min, order_max, accuracy);
        }

        /// <summary>
        /// A single double binds to this overload rather than the params one, giving a constant
        /// polynomial.
        /// </summary>
        public Polynomial_Inverse(double P_x)
        {
            Coeff = new double[] { P_x };
        }

        public Polynomial_Inverse(params double[] Coeff)
        {
            this.Coeff = Coeff;
        }
        #endregion

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Base data goes under prefix_0 and the initial solution under prefix_2; SetObjectData
            // must read the same keys.
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            info.AddValue(prefix + 2.ToString(), InverseInitialSolution);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            InverseInitialSolution = info.GetValue(prefix + 2.ToString(), typeof(IDifferentiableScalarFunction)) as IDifferentiableScalarFunction;
        }

        // IInvertibleScalarFunction members

        /// <summary>
        /// returns the Inverse Function if possible
        /// P_x/ -> x
        /// </summary>
        /// <returns>Inverse function</returns>
        public IDifferentiableScalarFunction Inverse
        {
            get
            {
                double[] Nodes = Range.ToNodes(3);
                // Fitting the nodes against their function values at second order gives a rough
                // inverse mapping P(x) back to x; it is rebuilt on every get.
                IDifferentiableScalarFunction InverseInitialSolution_ = (InverseInitialSolution == null)
                    ? (IDifferentiableScalarFunction)new Polynomial(Nodes.Convert<double, double>(delegate(double dx) { return Fct(dx); }), Nodes, 2)
                    : InverseInitialSolution;
                // The inverse is limited to this polynomial's Range.
                return new DifferentiableScalarFunction_Inverse(this, InverseInitialSolution_) {Range = Range };

            }
        }

        public IDifferentiableScalarFunction InverseInitialSolution { get; set; }

        #region ICloneable Members

        public override object Clone()
        {
            return new Polynomial_Inverse(this);
        }

        #endregion

    }
}
