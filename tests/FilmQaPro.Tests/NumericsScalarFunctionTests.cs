/*
 * xUnit tests for the Numerics differentiable scalar functions. Each test builds its own function,
 * either from parameters or by fitting it to sample points, and shares no state with the others.
 * It then checks values, derivatives, inverses, ranges, fitted coefficients, clones or parameter
 * data against numbers worked out by hand. Fct(x, n) gives the n-th derivative, and Fcts(x, n)
 * gives the value and derivatives 0 to n in one array.
 */
using System;
using Basics;
using Numerics;
using Xunit;

namespace FilmQaPro.Tests
{
    public class NumericsScalarFunctionTests
    {
        [Fact]
        public void InverseRangeIsTheBaseFunctionsValueRange()
        {
            // f(y) = 1 + 2 y on [0, 1] takes the values 1 to 3.
            var f = new DifferentiableScalarFunction_Linear { A = 1, B = 2 };
            // The range has to be set before the inverse wraps f, because the inverse's range is
            // asserted to be f's values over it: f(0) = 1 and f(1) = 3.
            f.Range = new RangeScalar(0, 1);

            var g = new DifferentiableScalarFunction_Inverse(f);

            Assert.Equal(1, g.Range.Min, 12);
            Assert.Equal(3, g.Range.Max, 12);
        }

        [Fact]
        public void OffsetZeroHasTheIdentityAsInverse()
        {
            // With A = 0 the inverse must hand back its argument unchanged.
            var f = new DifferentiableScalarFunction_Offset { A = 0 };

            Assert.Equal(2.5, f.Inverse.Fct(2.5), 12);
        }

        [Fact]
        public void OneLinearFitFindsCoefficientOfPointsBelowOne()
        {
            // F(x) = 1 - A + A x with A = 0.5 passes through (0, 0.5) and (0.5, 0.75).
            var f = new DifferentiableScalarFunction_1_Linear(new double[] { 0, 0.5 }, new double[] { 0.5, 0.75 });

            // Tracing the formula: F(0) = 1 - A = 0.5 gives A = 0.5, and F(0.5) = 0.5 + 0.25 =
            // 0.75 agrees.
            Assert.Equal(0.5, f.A, 12);
        }

        [Fact]
        public void PiecewiseLinearDescendingTableInverts()
        {
            // f falls from 4 to 0 on [0, 2]: f(0.5) = 3.
            var f = new DifferentiableScalarFunction_PiecewiseLinear(new double[] { 0, 1, 2 }, new double[] { 4, 2, 0 });

            // y = 3 lies halfway along the first falling segment from (0, 4) to (1, 2), so the
            // inverse gives x = 0.5.
            Assert.Equal(0.5, f.Inverse.Fct(3), 12);
        }

        [Fact]
        public void PowerDerivativesOfConstantAndAtOrigin()
        {
            // 3 x^0 is constant; 2 x^1 has the slope 2 at x = 0.
            Assert.Equal(0, new DifferentiableScalarFunction_Power { A = 0, B = 3 }.Fct(2, 1), 12);
            // Here A is the exponent and B the factor. Fcts(0, 1) returns the value 2·0 = 0
            // followed by the slope 2.
            Assert.Equal(new[] { 0.0, 2.0 }, new DifferentiableScalarFunction_Power { A = 1, B = 2 }.Fcts(0, 1));
        }

        [Fact]
        public void PowerPlainIdentityHasSlopeOneAtOrigin()
        {
            // With A = 1 the function is x itself: value 0 and slope 1 at the origin.
            Assert.Equal(new[] { 0.0, 1.0 }, new DifferentiableScalarFunction_PowerPlain { A = 1 }.Fcts(0, 1));
        }

        [Fact]
        public void PowerScaledInnerFitKeepsExponentInItsRange()
        {
            // F = (1 + x)^3, fitted with the exponent range [2, 5].
            double[] x = { 1, 2, 3, 4, 5, 6 };
            // The samples are exact: x = 1 gives 8 and x = 6 gives 343.
            double[] F = Array.ConvertAll(x, dx => Math.Pow(1 + dx, 3));

            var f = new DifferentiableScalarFunction_PowerScaledInner(x, F, new RangeScalar(2, 5));

            // An exponent of 3, checked to 3 decimals, lies inside the allowed range [2, 5].
            Assert.Equal(3, f.C, 3);
        }

        [Fact]
        public void RationalFirstOrderFitsOrderZero()
        {
            // F = 6 / (x + 2)
            double[] x = { 0, 1, 2, 4 };
            // Traced: 6/2 = 3, 6/3 = 2, 6/4 = 1.5 and 6/6 = 1.
            double[] F = { 3, 2, 1.5, 1 };

            // Order 0 leaves one numerator coefficient, P_Coeff[0] = 6, while C is the denominator
            // offset 2.
            var f = new DifferentiableScalarFunction_RationalFirstOrder(x, F, 0);

            Assert.Equal(6, f.P_Coeff[0], 9);
            Assert.Equal(2, f.C, 9);
        }

        [Fact]
        public void RationalLinearInverseInvertsBelowMinusOneHalf()
        {
            // A = -0.75 has the inverse parameter 0.75 / 0.25 = 3, outside the range [-1, 1] of A.
            var f = new DifferentiableScalarFunction_Transformation01_RationalLinear { A = -0.75 };

            // Round trip: the inverse of F(0.5) must come back to 0.5.
            Assert.Equal(0.5, f.Inverse.Fct(f.Fct(0.5)), 12);
        }

        [Fact]
        public void RationalLnOddDerivativesAtNegativeArgument()
        {
            // The function is odd about A, so its first and third derivatives are even.
            var f = new DifferentiableScalarFunction_RationalLn { A = 0, B = 1, C = 0.5 };

            // x = 2 and x = -2 mirror each other about A = 0, so the odd-order derivatives must
            // match there.
            Assert.Equal(f.Fct(2, 1), f.Fct(-2, 1), 12);
            Assert.Equal(f.Fct(2, 3), f.Fct(-2, 3), 12);
        }

        [Fact]
        public void SqrtQuadraticDerivativesWhereQuadraticIsNegative()
        {
            // sqrt(|x^2 - 4|) = sqrt(4 - x^2) at x = 1: slope -1/sqrt(3), curvature -4/3^1.5.
            var f = new DifferentiableScalarFunction_SqrtQuadratic { C = 1, E = -4 };

            // Fcts(1, 2) gives the value, slope and curvature. The curvature follows from -4 / (4
            // - x^2)^1.5 at x = 1.
            double[] F = f.Fcts(1, 2);

            Assert.Equal(-1 / Math.Sqrt(3), F[1], 12);
            Assert.Equal(-4 / Math.Pow(3, 1.5), F[2], 12);
        }

        [Fact]
        public void SumRangeSkipsSummandWithoutRange()
        {
            var lin = new DifferentiableScalarFunction_Linear { A = 0, B = 1 };
            lin.Range = new RangeScalar(0, 1);

            // The Tan summand is built without a range, and the sum's range must equal lin's [0,
            // 1].
            var s = new DifferentiableScalarFunction_Sum(new DifferentiableScalarFunction_Tan(), lin);

            Assert.Equal(0, s.Range.Min);
            Assert.Equal(1, s.Range.Max);
        }

        [Fact]
        public void TransformationCircularFctsAgreesWithFctOnBothArcs()
        {
            // A > 0 takes the upper arc, A < 0 the lower one.
            foreach (double A in new[] { 0.3, -0.4 })
            {
                var f = new DifferentiableScalarFunction_Transformation01_Circular { A = A };

                double[] F = f.Fcts(0.2, 2);

                // For both arcs, each order 0 to 2 from Fct must equal the matching entry of Fcts.
                for (int j = 0; j <= 2; j++) Assert.Equal(f.Fct(0.2, j), F[j], 12);
            }
        }

        [Fact]
        public void TransformationDoublePowerLinearDerivativesAndFitWithPointAtOne()
        {
            // x + x (1 - x)^3 = 2 x - 3 x^2 + 3 x^3 - x^4: at x = 0.25 slope 1, curvature -2.25, third derivative 12.
            var f = new DifferentiableScalarFunction_Transformation01_DoublePowerLinear { A = 1, B = 3 };

            // Fcts(0.25, 3) returns the value and derivatives 0 to 3, with A = 1 and B = 3 as the
            // factor and exponent of the second term.
            double[] F = f.Fcts(0.25, 3);

            Assert.Equal(1, F[1], 12);
            Assert.Equal(-2.25, F[2], 12);
            Assert.Equal(12, F[3], 12);

            // Fitting F(x) = x + 0.3 x (1 - x)^0.5 on 0, 0.1, ..., 1, with a point at x = 1.
            double[] x = { 0, 0.1, 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9, 1 };
            // At x = 1 the square root is 0, so that sample is exactly 1.
            double[] G = Array.ConvertAll(x, dx => dx + 0.3 * dx * Math.Sqrt(1 - dx));

            // The fit from the eleven samples must recover A = 0.3 and B = 0.5 to 4 decimals.
            var g = new DifferentiableScalarFunction_Transformation01_DoublePowerLinear(x, G);

            Assert.Equal(0.3, g.A, 4);
            Assert.Equal(0.5, g.B, 4);
        }

        [Fact]
        public void Transformation01ClonesComputeTheOriginalsFunction()
        {
            // Each clone must keep every parameter and the values cached from them.
            var c = new DifferentiableScalarFunction_Transformation01_Cos { A = 0.5 };
            var q = new DifferentiableScalarFunction_Transformation01_RationalQuadratic { A = 2, B = 3 };
            var r = new DifferentiableScalarFunction_Transformation01_Circular { A = 0.3 };

            // Each clone is compared with its original at x = 0.3 to 12 digits.
            Assert.Equal(c.Fct(0.3), ((IDifferentiableScalarFunction)c.Clone()).Fct(0.3), 12);
            Assert.Equal(r.Fct(0.3), ((IDifferentiableScalarFunction)r.Clone()).Fct(0.3), 12);
            Assert.Equal(q.Fct(0.3), ((IDifferentiableScalarFunction)q.Clone()).Fct(0.3), 12);
        }

        [Fact]
        public void Rational2ndOrderFitOfOrderTwoFindsTheDenominator()
        {
            // F(x) = (1 + 2 x) / (1 + 0.5 x + 0.1 x^2): a numerator with two coefficients.
            double[] x = { 0, 0.5, 1, 1.5, 2, 3, 4 };
            double[] F = Array.ConvertAll(x, v => (1 + 2 * v) / (1 + 0.5 * v + 0.1 * v * v));
            // Only the denominator coefficients C1 = 0.5 and C2 = 0.1 are checked, to 9 digits,
            // from seven exact samples.
            var f = new DifferentiableScalarFunction_Rational2ndOrder(x, F, 2);
            Assert.Equal(0.5, f.C1, 9);
            Assert.Equal(0.1, f.C2, 9);
        }

        [Fact]
        public void CompositeReciprocalLinearInversesReturnTheArgument()
        {
            // f(u) = 1 + 2 u, with the reciprocal-linear part A = 1, B = 2, C = -3 inside and outside.
            var f = new DifferentiableScalarFunction_Linear { A = 1, B = 2 };
            // Both composites wrap the same f with A = 1, B = 2, C = -3, and each must invert its
            // own value at 0.5.
            var inner = new DifferentiableScalarFunction_CompositeReciprocalLinearInner(f, 1, 2, -3);
            var outer = new DifferentiableScalarFunction_CompositeReciprocalLinearOuter(f, 1, 2, -3);
            Assert.Equal(0.5, inner.Inverse.Fct(inner.Fct(0.5)), 9);
            Assert.Equal(0.5, outer.Inverse.Fct(outer.Fct(0.5)), 9);
        }

        [Fact]
        public void ClonesOfPiecewiseAndRational2ndOrderStandApartFromTheOriginal()
        {
            // A piecewise function whose Range was never set clones too.
            var pieces = new IDifferentiableScalarFunction[] { new DifferentiableScalarFunction_Linear { A = 0, B = 1 }, new DifferentiableScalarFunction_Linear { A = 1, B = 0 } };
            // x = 1.5 falls in the second piece, the constant 1 + 0x, so both original and clone
            // should give 1.
            var p = new DifferentiableScalarFunction_Piecewise(pieces, new double[] { 0, 1, 2 });
            Assert.Equal(p.Fct(1.5), ((IDifferentiableScalarFunction)p.Clone()).Fct(1.5), 12);

            // Changing the clone's numerator leaves the original.
            var r = new DifferentiableScalarFunction_Rational2ndOrder(new double[] { 0, 1, 2, 3, 4 }, new double[] { 1, 2, 3, 4, 5 }, 2);
            // The original's value at 2 is recorded before the clone is changed.
            double r2 = r.Fct(2);
            ((DifferentiableScalarFunction_Rational2ndOrder)r.Clone()).P_Coeff = new double[] { 7, 7 };
            // The original must not see the clone's new numerator.
            Assert.Equal(r2, r.Fct(2), 12);
        }

        [Fact]
        public void CompositeFactorInnerParametersAreTheFactorThenTheWrappedFunctions()
        {
            // F(x) = f(A x) with f(u) = 1 + 3 u and A = 2.
            var F = (IParameterizedObject)new DifferentiableScalarFunction_CompositeFactorInner(new DifferentiableScalarFunction_Linear { A = 1, B = 3 }, 2);
            // DoubleData lists the factor 2 first, then the wrapped f's A = 1 and B = 3.
            Assert.Equal(new double[] { 2, 1, 3 }, F.DoubleData);
            F.DoubleData = new double[] { 4, 1, 5 };
            // After writing {4, 1, 5}: F(1) = 1 + 5·(4·1) = 21.
            Assert.Equal(21, ((IDifferentiableScalarFunction)F).Fct(1), 12);
        }
    }
}
