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
        public void PolynomialOrderSelectionStaysWithinMaximumOrder()
        {
            double[] x = { 0, 1, 2, 3, 4, 5 };
            double[] P = Array.ConvertAll(x, dx => 1 + dx * dx * dx);

            var p = new Polynomial(x, P, 0, 1, 0.0);

            Assert.Equal(2, p.Coeff.Length);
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
        public void ChebyshevApproximationReportsNaNAtRangeMax()
        {
            // The first node is Range.Max; a NaN there is reported and no series is built.
            var ec = new Basics.ExceptionCollector();

            Assert.Null(Tchebyshev.ApproximateFixRange(new Basics.RangeScalar(0, 1), x => x < 1 ? x : double.NaN, 1e-8, ec));
            Assert.Equal(1, ec.Exceptions_Length);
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
        public void LocalMinMaxOfPeriodicData_SerializedAndRead_KeepsItsPeriod()
        {
            double[] x = new double[36], y = new double[36];
            for (int i = 0; i < 36; i++) { x[i] = 10 * i; y[i] = Math.Cos(x[i] * Math.PI / 90); }
            var m = new ArrayLocalMinMax(x, y, 3, 3, ArrayLocalMinMax.ConsolidationModes.AverageAll, new Basics.RangeScalar(0, 360));

            var back = (ArrayLocalMinMax)Basics.RecurSerializable.DeserializeFromMem(Basics.RecurSerializable.SerializeToMem(m));

            Assert.Equal(360, back.Period.Max);
            back.ConsolidationMode = ArrayLocalMinMax.ConsolidationModes.Extremum;
            Assert.Equal(m.MinData.Length, back.MinData.Length);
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
        public void NelderMeadShrinkKeepsBestPointFirst()
        {
            // Shrinking [x=-1 (F=1), x=2 (F=4)] halfway towards x=-1 gives x=0.5 (F=0.25), the new best.
            var opt = new OptimizerVector_NelderMead(v => v[0] * v[0], 1e-10);

            var shrunk = opt.ShrinkSimplex(new[] { new OptimizerVector_NelderMead.Point(1, -1.0), new OptimizerVector_NelderMead.Point(4, 2.0) }, 0.5);

            Assert.Equal(0.25, shrunk[0].F_x, 12);
            Assert.Equal(1, shrunk[1].F_x, 12);
        }

        [Fact]
        public void SystematicWalkRunsAgainAfterCancelAndStopsAtIterationMax()
        {
            var walk = new OptimizerVector_SystematicWalk(v => (v[0] - 1) * (v[0] - 1), 1e-10);
            CancelEventHandler stop = (s, e) => e.Cancel = true;
            walk.solveIterated += stop;
            walk.solve(10.0);
            walk.solveIterated -= stop;

            Assert.Equal(1, walk.solve(10.0)[0], 3);

            // Iteration counts cost evaluations; one cycle over a single coordinate takes at most 12.
            walk.Iteration_max = 20;
            walk.solve(10.0);
            Assert.InRange(walk.Iteration, 20, 32);
        }

        [Fact]
        public void ContinuationRunsToTheEndAfterCancelledRun()
        {
            // H(x, z) = x^2 - (1 + 3z) from x0 = 1 ends at x = 2 for z = 1. The handler stops the
            // first run at its first step and the second run at z = 1.
            var c = new ContinuationScalar((x, x0, z) => x * x - (1 + 3 * z), (x, x0, z) => 2 * x, (x, x0, z) => -3);
            bool cancel = true;
            c.ContinuationStepRequested += (s, e) => { e.Cancel = cancel || e.z >= 1 - 1e-9; e.Step = Math.Min(e.Step, 1 - e.z); };
            c.solve(1);
            cancel = false;

            Assert.Equal(2, c.solve(1), 9);
        }

        [Fact]
        public void SortDescendingPutsLargestFirst()
        {
            double[] a = { 5, 1, 9, 3, 7 };
            double[] b = { 0, 5, 1, 9, 3, 0 };
            string[] s = { null, "b", "a" };

            a.Sort(false);
            b.Sort(1, 4, -4);
            SortingExtension.Sort(s, true);

            Assert.Equal(new double[] { 9, 7, 5, 3, 1 }, a);
            Assert.Equal(new double[] { 0, 9, 5, 3, 1, 0 }, b);
            Assert.Equal(new[] { null, "a", "b" }, s);
        }

        [Fact]
        public void BisectionFindsRoot()
        {
            var b = new BisectorScalar(x => x * x - 2, 1e-12);

            Assert.Equal(Math.Sqrt(2), b.solve(0, 2), 9);

            // F(1) = 0 at the end point, and F(0.5) has the sign opposite to F(0): the root 1 comes
            // back, not the midpoint.
            var e = new BisectorScalar(x => (x - 1) * (x - 0.25), 1e-12);
            Assert.Equal(1, e.solve(0, 1));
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
        public void GrandchildExceptionReachesCollectorOnceUntilChildIsRemoved()
        {
            // The grandchild joins after the child has joined the collector.
            var collector = new ExceptionCollectorNumerics();
            var child = new ExceptionCollectorNumerics();
            var grandchild = new ExceptionCollectorNumerics();
            collector.ExceptionInvoker_Add(child);
            child.ExceptionInvoker_Add(grandchild);

            grandchild.ExceptionRequest("fault");
            Assert.Equal(1, collector.Exceptions_Length);

            // Once the child is removed, its invokers no longer reach the collector.
            collector.ExceptionInvoker_Remove(child);
            grandchild.ExceptionRequest("fault");
            Assert.Equal(1, collector.Exceptions_Length);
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
            // Sorted values, bins [0,1) [1,2) [2,3) [3,4]; 4.0 is at the last edge and counted in the last bin.
            HistogramData hd = Histogram.DataFromX(new[] { 0.5, 1.5, 1.7, 2.2, 3.9, 4.0 }, new double[] { 0, 1, 2, 3, 4 });

            Assert.Equal(Array.ConvertAll(new[] { 1.0, 2, 1, 2 }, c => Math.Round(c / 6, 12)), Array.ConvertAll(hd.y, y => Math.Round(y, 12)));
        }

        [Fact]
        public void HistogramMedianOfSkewedValues()
        {
            Assert.Equal(2, Histogram.Median(new double[] { 10, 1, 2 }));
        }
    }
}
