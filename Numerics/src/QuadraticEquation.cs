using System;

namespace Numerics
{
    /// <summary>
    /// Solves quadratic equations analytically in real and if necessary imaginary parts.
    /// </summary>
    public static class QuadraticEquation
    {

        /// <summary>
        /// Solves equations of type c2 x^2 + c1 x + c0 = 0. If the second coefficient is zero, the linear case is computed.
        /// </summary>
        /// <param name="c2">Coefficient in front of 2. power.</param>
        /// <param name="c1">Coefficient in front of 1. power.</param>
        /// <param name="c0">Constant coefficient.</param>
        /// <param name="y1re">Real part of the first solution.</param>
        /// <param name="y2re">Real part of the second solution.</param>
        /// <param name="y12im">Imaginary part of both solutions.</param>
        public static void Solve(double c2, double c1, double c0, out double y1re, out double y2re, out double y12im)
        {
            // With c2 == 0 the equation is solved as linear. c1 == 0 as well gives an infinite or
            // NaN root.
            if (c2 == 0)
            {
                y1re = -c0 / c1;
                // NaN marks that there is no second root in the linear case.
                y2re = double.NaN;
                y12im = 0;
            }
            else Solve(c1 / c2, c0 / c2, out y1re, out y2re, out y12im);
        } // Solve()


        /// <summary>
        /// Solves equations of type x^2 + c1 x + c0 = 0.
        /// </summary>
        /// <param name="c1">Coefficient in front of 1. power.</param>
        /// <param name="c0">Constant coefficient.</param>
        /// <param name="y1re">Real part of the first solution.</param>
        /// <param name="y2re">Real part of the second solution.</param>
        /// <param name="y12im">Imaginary part of both solutions.</param>
        public static void Solve(double c1, double c0, out double y1re, out double y2re, out double y12im)
        {
            // Quarter discriminant (c1/2)^2 - c0. For x^2 - 3x + 2 it is 0.25, giving roots 1 and
            // 2.
            double y = 0.25 * c1 * c1 - c0; // should be positive for it to not have imaginary values
            if (y < 0)
            {
                // Complex pair: both roots share the real part, and the roots are y1re ± i*y12im,
                // with y12im positive.
                y1re = -0.5 * c1;
                y2re = y1re;
                y12im = Math.Sqrt(-y);
            }
            else
            {
                double wert = Math.Sqrt(y);
                // Real roots are ordered so that y1re <= y2re; a zero discriminant gives equal
                // roots.
                y1re = -0.5 * c1 - wert;
                y2re = -0.5 * c1 + wert;
                y12im = 0;
            } // if
        }// SolveQuadraticEquation().
    }
}
