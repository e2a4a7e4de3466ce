using System;
using System.ComponentModel;
using Numerics;
using Xunit;

namespace FilmQaPro.Tests
{
    public class NumericsTests
    {
        // F(x) = (A + B x) / (x + C) with A = 2, B = 3, C = 1.
        static readonly double[] RationalX = { 0, 1, 2, 3, 4 };
        static readonly double[] RationalF = { 2, 2.5, 8.0 / 3, 11.0 / 4, 14.0 / 5 };

        [Fact]
        public void RationalLinearFitRecoversCoefficientsAndInverts()
        {
            var f = new DifferentiableScalarFunction_RationalLinear(RationalX, RationalF);

            Assert.Equal(2, f.A, 9);
            Assert.Equal(3, f.B, 9);
            Assert.Equal(1, f.C, 9);
            // F(2.5) = 9.5 / 3.5
            Assert.Equal(2.5, f.Inverse.Fct(9.5 / 3.5), 9);
        }

        [Fact]
        public void SaturatingRationalInverseReturnsArgument()
        {
            // F(x) = A x / (1 + B x) with A = 2, B = 0.5: F(3) = 2.4
            var f = new DifferentiableScalarFunction_00_RationalLinear { A = 2, B = 0.5 };

            Assert.Equal(3, f.Inverse.Fct(2.4), 12);
        }

        [Fact]
        public void RationalQuadraticInverseFindsArgumentAboveOne()
        {
            // F(x) = (1 + x) x / (1 + x): F(3) = 3
            var f = new DifferentiableScalarFunction_00_RationalQuadratic { A = 1, B = 1, C = 1 };

            Assert.Equal(3, f.Inverse.Fct(3), 6);
        }

        [Fact]
        public void RationalLinearWeightedArrayFitRunsThroughVectorContinuation()
        {
            // Two samples per data point; the fit is solved by ContinuationVector.
            double[][] x = Array.ConvertAll(RationalX, dx => new[] { dx, dx });
            double[] w = { 1, 1, 1, 1, 1 };

            var f = new DifferentiableScalarFunction_RationalLinear(w, x, RationalF);

            Assert.Equal(2, f.A, 6);
            Assert.Equal(3, f.B, 6);
            Assert.Equal(1, f.C, 6);
        }

        [Fact]
        public void PowerInnerScaledInverseReturnsArgument()
        {
            // F(x) = f((2 + 4x)^2) with f(z) = 1 + 2z: F(1.5) = 129
            var f = new DifferentiableScalarFunction_CompositePowerInnerScaled(new DifferentiableScalarFunction_Linear { A = 1, B = 2 }, 2, 4, 2);

            Assert.Equal(1.5, f.Inverse.Fct(f.Fct(1.5)), 9);
        }

        [Fact]
        public void FactorInnerCloneHasItsOwnFactor()
        {
            // F(x) = f(A x) with f(z) = 1 + 2z and A = 3
            var f = new DifferentiableScalarFunction_CompositeFactorInner(new DifferentiableScalarFunction_Linear { A = 1, B = 2 }, 3);
            var clone = (DifferentiableScalarFunction_CompositeFactorInner)f.Clone();

            clone.A = 5;

            Assert.Equal(3, f.A);
            Assert.Equal(7, f.Fct(1), 12);
            Assert.Equal(11, clone.Fct(1), 12);
        }

        [Fact]
        public void PiecewiseInverseMapsBoundariesThroughThePieces()
        {
            // f = 2x on [0,1), x + 1 on [1,3]: the inverse has its boundaries at y = 0, 2, 4.
            var f = new DifferentiableScalarFunction_PiecewiseInvertible(new IInvertibleScalarFunction[]
                {
                    new DifferentiableScalarFunction_Linear { A = 0, B = 2 },
                    new DifferentiableScalarFunction_Linear { A = 1, B = 1 },
                }, new double[] { 0, 1, 3 });

            Assert.Equal(0.75, f.Inverse.Fct(1.5), 12);
            Assert.Equal(2.5, f.Inverse.Fct(3.5), 12);
        }

        [Fact]
        public void AtanSecondDerivativeAtNegativeArgument()
        {
            // d2/dx2 atan(x) = -2x / (1 + x^2)^2, which is 0.5 at x = -1.
            var f = new DifferentiableScalarFunction_Atan { A = 0, B = 1, C = 1 };

            Assert.Equal(0.5, f.Fct(-1, 2), 12);
        }

        [Fact]
        public void PolynomialFitReproducesQuadratic()
        {
            double[] x = { -1, 0, 1, 2, 3, 4 };
            double[] P = Array.ConvertAll(x, dx => 1 - 2 * dx + 0.5 * dx * dx);

            var p = new Polynomial(x, P, 2);

            Assert.Equal(new[] { 1.0, -2.0, 0.5 }, Array.ConvertAll(p.Coeff, c => Math.Round(c, 9)));
            Assert.Equal(1 - 5 + 3.125, p.Fct(2.5), 9);
        }

        [Fact]
        public void ZeroLinearFitOfPointsAroundZeroFindsSlope()
        {
            var f = new DifferentiableScalarFunction_00_Linear(new double[] { -2, -1, 1, 2 }, new double[] { -4, -2, 2, 4 });

            Assert.Equal(2, f.A, 12);
        }

        [Fact]
        public void ChebyshevApproximationNeedsLicence()
        {
            // The approximation builds its coefficients, then the Tchebyshev constructor asks the
            // licence provider, which grants nothing here.
            Assert.ThrowsAny<LicenseException>(() => Tchebyshev.ApproximateFixRange(0, 1, Math.Exp, 1e-8));
        }

        [Fact]
        public void LocalMinRangeOfFlatPeriodicDataEndsAfterOnePeriod()
        {
            // Every sample lies within dy of the minimum, so the walk goes once around the period.
            double[] x = new double[36], y = new double[36];
            for (int i = 0; i < 36; i++) { x[i] = 10 * i; y[i] = Math.Cos(x[i] * Math.PI / 90); }
            var m = new ArrayLocalMinMax(x, y, 3, 3, ArrayLocalMinMax.ConsolidationModes.AverageAll, new Basics.RangeScalar(0, 360));

            var walk = System.Threading.Tasks.Task.Run(() => m.MinRangeX(0, 5, 2));

            Assert.True(walk.Wait(10000));
            Assert.Equal(0, walk.Result.Min);
            Assert.Equal(350, walk.Result.Max);
        }

        [Fact]
        public void NelderMeadFindsMinimum()
        {
            var opt = new OptimizerVector_NelderMead(v => (v[0] - 1) * (v[0] - 1) + 2 * (v[1] + 0.5) * (v[1] + 0.5), 1e-10);

            double[] sol = opt.solve(0, 0);

            Assert.Equal(1, sol[0], 3);
            Assert.Equal(-0.5, sol[1], 3);
        }

        [Fact]
        public void BisectionFindsRoot()
        {
            var b = new BisectorScalar(x => x * x - 2, 1e-12);

            Assert.Equal(Math.Sqrt(2), b.solve(0, 2), 9);
        }

        [Fact]
        public void NewtonFindsRoot()
        {
            var n = new NewtonScalar(x => x * x - 2, x => 2 * x, 1e-12);

            Assert.Equal(Math.Sqrt(2), n.solve(1), 12);
        }

        [Fact]
        public void ReciprocalLinearOuterTakesFullParameterData()
        {
            // F(x) = A + B / (f(x) - C) with f(x) = a + b x; the data are A, B, C, a, b.
            var f = new DifferentiableScalarFunction_CompositeReciprocalLinearOuter(new DifferentiableScalarFunction_Linear { A = 1, B = 2 }, 1, 2, 3);

            ((IParameterizedObject)f).DoubleData = new double[] { 4, 5, 6, 7, 8 };

            Assert.Equal(4 + 5.0 / 9, f.Fct(1), 12);
        }

        [Fact]
        public void LinearEquSystemSolvesSmallSystem()
        {
            // 2x + y - z = 8, -3x - y + 2z = -11, -2x + y + 2z = -3  ->  (2, 3, -1)
            double[,] A = { { 2, 1, -1 }, { -3, -1, 2 }, { -2, 1, 2 } };

            double[] x = new LinearEquSystem().solve(A, 8, -11, -3);

            Assert.Equal(2, x[0], 12);
            Assert.Equal(3, x[1], 12);
            Assert.Equal(-1, x[2], 12);
        }

        [Fact]
        public void LinearEquSystemReportsSingularMatrix()
        {
            double[,] A = { { 1, 2 }, { 2, 4 } };

            Assert.ThrowsAny<Exception>(() => new LinearEquSystem().solve(A, 1, 2));
        }

        [Fact]
        public void GaussKronrodIntegratesSine()
        {
            var gk = new GaussKronrod(Math.Sin);

            Assert.Equal(2, gk.Integral(0, Math.PI), 9);
        }

        [Fact]
        public void ArrayStatisticsOfConstantDecimalsHasZeroDeviation()
        {
            var s = new ArrayStatistics(new[] { 0.1, 0.1, 0.1 }, i => true);

            Assert.Equal(0, s.StdDev);
        }

        [Fact]
        public void ArrayStatisticsBoundsSkipLeadingNaN()
        {
            var s = new ArrayStatistics(double.NaN, 3, 1, 2);

            Assert.Equal(1, s.Min);
            Assert.Equal(3, s.Max);
        }

        [Fact]
        public void ArrayStatisticsGivesMeanAndDeviation()
        {
            var s = new ArrayStatistics(2, 4, 4, 4, 5, 5, 7, 9, double.NaN);

            Assert.Equal(8, s.Length);
            Assert.Equal(5, s.Ave, 12);
            Assert.Equal(2, s.StdDev, 12);
            Assert.Equal(2, s.Min);
            Assert.Equal(9, s.Max);
        }

        [Fact]
        public void MergedStatisticsOfMixedSignsKeepDeviation()
        {
            // {-1, 3} and {1} merged are {-1, 3, 1}: mean 1, deviation sqrt(8/3).
            var merged = new[] { new ArrayStatistics(-1, 3), new ArrayStatistics(1.0) }.Merge();

            Assert.Equal(1, merged.Ave, 12);
            Assert.Equal(Math.Sqrt(8.0 / 3), merged.StdDev, 12);
        }

        [Fact]
        public void HistogramCountsValuesPerBin()
        {
            // Sorted values, bins [0,1) [1,2) [2,3) [3,4); 4.0 is at the last edge and not counted.
            HistogramData hd = Histogram.DataFromX(new[] { 0.5, 1.5, 1.7, 2.2, 3.9, 4.0 }, new double[] { 0, 1, 2, 3, 4 });

            Assert.Equal(new[] { 0.2, 0.4, 0.2, 0.2 }, Array.ConvertAll(hd.y, y => Math.Round(y, 12)));
        }
    }
}
