using System;
using Basics;

namespace Numerics {
  /// <summary>
  /// Equidistant iterates of Tchebyshev polynomials along a Range.
  /// </summary>
  public class TchebyshevIter : ObjectBase, IRecurSerializable {

    /// <summary>
    /// Empty constructor for serialization.
    /// </summary>
    public TchebyshevIter() {
    }


    /// <summary>
    /// Standard constructor.
    /// </summary>
    /// <param name="Approx">Array of successive Tchebyshev approximations.</param>
    public TchebyshevIter(params Tchebyshev[] Approx) : this() {
      this.Approx = Approx;
    }


    /// <summary>
    /// Copy constructor.
    /// </summary>
    public TchebyshevIter(TchebyshevIter From) : this(From.Approx_) {
    }


    /// <summary>
    /// Array of successive Tchebyshev approximations.
    /// </summary>
    public Tchebyshev[] Approx {
      get { return Approx_; }
      set {
        if (value == null) 
          ExceptionRequest("TchebyshevIter.set_Approx: Array of Tchebyshev approximation must not be null.");
        else {
          // unregister old Tchebyshev approximations:
          if (Approx_ != null) {
            for (int i = 0; i < Approx_.Length; i++)
              ExceptionInvoker_Remove(Approx_[i]);
          }

          // assignment and register Tchebyshev approximations:
          Approx_ = value;
          // The joined range runs from the first element's Min to the last element's Max, so the
          // array must be non-empty and ordered by ascending adjacent intervals; an empty array
          // throws here.
          Range_ = new RangeScalar(Approx_[0].Range.Min, Approx_[Approx_.Length - 1].Range.Max);
          Error_ = 0;
          for (int i = 0; i < Approx_.Length; i++) {
            // The combined error is the largest error of any single approximation, not their sum,
            // because each x is evaluated by one interval only.
            Error_ = Math.Max(Error_, Approx_[i].Error);
            ExceptionInvoker_Add(Approx_[i]);
          }

          // Origin is reset on every assignment, including after deserialization through
          // SetObjectData.
          Origin = Origin_Default;
        }
      }
    }


    /// <summary>
    /// Provides the information for class serialization.
    /// </summary>
    public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext StreamingContext) {
      prefix = prefix + "_";
      info.AddValue(prefix + "1", Approx);
    }


    /// <summary>
    /// Provides complete object restoration for class deserilization.
    /// </summary>
    public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext StreamingContext) {
      prefix = prefix + "_";
      // A missing or mistyped entry yields null through "as", which the Approx setter reports as
      // an exception request.
      Approx = info.GetValue(prefix + "1", typeof(Tchebyshev[])) as Tchebyshev[];
    }


    /// <summary>
    /// Maximum error in the interval of the approximation.
    /// </summary>
    public double Error {
      get { return Error_; }
    }


    /// <summary>
    /// Interval of approximation.
    /// </summary>
    public IRangeScalar Range {
      get { return Range_; }
      // Only the stored range is replaced; Approx and Error are left untouched, so this range may
      // differ from the one derived from the approximations.
      set { Range_ = new RangeScalar(value); }
    }


    /// <summary>
    /// Evaluates the Tchebyshev approximation.
    /// </summary>
    /// <param name="x">Independent variable.</param>
    /// <returns>Function value of Tchebyshev approximation.</returns>
    public double Fct(double x) {
      // Evaluation delegates to all approximations at once; Range_ set through the Range property
      // takes no part in it.
      return Tchebyshev.Evaluate(x, Approx_);
    }


    public override string ToString() {
      return base.ToString() + ".[" + Range_.Min.ToString()
        + "," + Range_.Max.ToString() + "]; " + Approx.Length.ToString()
        + " approxs; err = " + Error.ToString();
    }


    /// <summary>
    /// Returns a deep copy of the <see cref="TchebyshevIter"/> object.
    /// </summary>
    public virtual object Clone() {
      return new TchebyshevIter(this);
    }


    private Tchebyshev[] Approx_;
    private RangeScalar Range_;
    private double Error_;

  } // TchebyshevIter


  /// <summary>
  /// Functions of class <see cref="Tchebyshev2"/>
  /// generate an instance of class <see cref="Tchebyshev"/> which allow to evaluate an
  /// scalar based on Tchebyshev polynomials. The accuracy is specified 
  /// by the method <see cref="Tchebyshev.Approximate"/>.
  /// </summary>
  /// <remarks>Storage for Tchebyshev coefficients is static. Thus, the evaluation methods are
  /// not suitable for intensive concurrent computations. In such cases use
  /// classes derivied from IDifferentiableScalarFunction.</remarks>
  /// <seealso cref="Tchebyshev"/>
  public static class Tchebyshev2 {

    /// <summary>
    /// Minimum value accepted for default coefficient tolerance. If the value
    /// is set below this limit, an error message is thrown.
    /// </summary>
    /// <see cref="Eps_default"/>
    public const double Eps_min = 6e-16;


    /// <summary>
    /// Minimum value accepted for the number of Tchebyshev polynomials used.
    /// </summary>
    public const int Coeff_Length_min = 3;


    /// <summary>
    /// Default value used for the number of Tchebyshev polynomials used.
    /// </summary>
    public const int Coeff_Length_default = 11;


    /// <summary>
    /// Default value used for evaluating the coefficients of the Tchebyshev polynomials.
    /// </summary> 
    public static double Eps_default {
      get { return Eps_default_; }
      set {
        // Below Eps_min the coefficient tail is dominated by double rounding, so the error
        // estimate cannot certify the accuracy.
        if (value < Eps_min)
          throw new Exception("Tchebyshev.set_Eps_default: Value " + value.ToString() +
            " is less than the minimum bound " + Eps_min.ToString() + ".");
        Eps_default_ = value;
      }
    }
    private static double Eps_default_ = 10e-12;


    /// <summary>
    /// Maximum value accepted for the number of Tchebyshev polynomials used.
    /// </summary>
    public static int Coeff_Length_max = 129;


    /// <summary>
    /// Factory method to create a new instance of a <see cref="Tchebyshev"/> object. Sets the
    /// Tchebyshev coefficients to achieve a specified accuracy. 
    /// </summary>
    /// <param name="Range">Approximation domain of the function to Approximated.</param>
    /// <param name="Fct_RangeMin">Minimum function value in the approximation domain.</param>
    /// <param name="dFct">Scalar function evaluating the derivative of the function to be approximated.</param>
    /// <param name="Eps">Requested maximum deviation in the Tchebyshev approximation from 
    ///   function values uses in approximation.</param>
    /// <returns>New instance of class <see cref="Tchebyshev"/>.</returns>
    /// <remarks>The number of Tchebyshev polynomial is determined by searching the number
    /// of Tchebyshev polynomials starting from the default number <see cref="Tchebyshev2.Coeff_Length_default"/>
    /// until the requested accuracy is reached.</remarks>
    /// <exception cref="Exception">The exception is thrown if <paramref name="Eps"/> is below
    ///   the limit <see cref="Tchebyshev2.Eps_min"/> or the exception is thrown if the Tchebyshev
    ///   approximation cannot reach the accuracy <paramref name="Eps"/> with the maximum
    ///   number of approximating polynomials.</exception>
    /// <seealso cref="Tchebyshev2"/>
    public static Tchebyshev ApproximateFixRange(IRangeScalar Range, double Fct_RangeMin,
        Func<double, double> dFct, double Eps) {

      return ApproximateFixRange(Range, Fct_RangeMin, dFct, Eps, null);
    }


    /// <summary>
    /// Factory method to create a new instance of a <see cref="Tchebyshev"/> object. Sets the
    /// Tchebyshev coefficients to achieve a specified accuracy. 
    /// </summary>
    /// <param name="Range">Approximation domain of the function to Approximated.</param>
    /// <param name="Fct_RangeMin">Minimum function value in the approximation domain.</param>
    /// <param name="dFct">Scalar function evaluating the derivative of the function to be approximated.</param>
    /// <param name="Eps">Requested maximum deviation in the Tchebyshev approximation from 
    ///   function values uses in approximation.</param>
    /// <param name="ec">Exception collector.</param>
    /// <returns>New instance of class <see cref="Tchebyshev"/>.</returns>
    /// <remarks>The number of Tchebyshev polynomial is determined by searching the number
    /// of Tchebyshev polynomials starting from the default number <see cref="Tchebyshev2.Coeff_Length_default"/>
    /// until the requested accuracy is reached.</remarks>
    /// <exception cref="Exception">The exception is thrown if <paramref name="Eps"/> is below
    ///   the limit <see cref="Tchebyshev2.Eps_min"/> or the exception is thrown if the Tchebyshev
    ///   approximation cannot reach the accuracy <paramref name="Eps"/> with the maximum
    ///   number of approximating polynomials.</exception>
    /// <seealso cref="Tchebyshev2"/>
    public static Tchebyshev ApproximateFixRange(IRangeScalar Range, double Fct_RangeMin,
        Func<double, double> dFct, double Eps, IExceptionRequester ec) {

      // Without a collector, requests throw at once, so the later "return null" lines are reached
      // only when a caller-supplied collector does not throw.
      if (ec == null)
        ec = new ExceptionCollector(ExceptionCollector.ExceptionThrower);
      if (Eps < Eps_min) {
        ec.ExceptionRequest("Error request = " + Eps.ToString() + " below minum error bound of "
          + Eps_min.ToString());
        return null;
      }

      var Nmin = Coeff_Length_min;
      var Nmax = Coeff_Length_max;
      // N0 is -1 until the first N that meets Eps; if the search never meets Eps it ends by
      // reaching Nmax, and the final error check then rejects the result.
      var N0 = -1;
      var N = Coeff_Length_default;
      var c = Coefficients(Range, Fct_RangeMin, N, dFct);
      var dN = N;
      for (; ; ) {
        // Binary search on the number of coefficients: meeting Eps makes N the new upper bound and
        // moves halfway down toward Nmin, e.g. N=11, Nmin=3 gives N=7.
        if (Coefficients2Error(c) <= Eps) {  // search smaller N
          Nmax = N;
          N0 = N;
          // With N one above Nmin, halving would leave N unchanged, so the lower bound is tried
          // directly.
          if (N == Nmin + 1)
            N = Nmin;
          else
            N = N - (N - Nmin) / 2;

          dN = N - N0;
        }
        else {                              // search larger N
          Nmin = N;
          // A step of -1 that failed means N0 (one larger) is the smallest passing count, so its
          // coefficients are recomputed and kept.
          if (dN == -1) {
            c = Coefficients(Range, Fct_RangeMin, N0, dFct);
            break;
          }
          // After a failed downward step the step is reversed and halved, at least 1; a run of
          // failures grows the step by half each time, e.g. 11, 16, 24.
          if (dN < -1)
            dN = Math.Max(1, -dN / 2);
          else
            dN = dN + dN / 2;

          N0 = N;
          N = N + dN;
          // The step never passes the smallest N known to pass, or Coeff_Length_max when none has
          // passed yet.
          N = Math.Min(Nmax, N);
        }
        dN = N - N0;
        // Zero step means N is pinned at Nmax or the bounds have met; c then holds the
        // coefficients of the last N tried.
        if (dN == 0) {
          break;
        }
        c = Coefficients(Range, Fct_RangeMin, N, dFct);
      }

      // The estimate is checked again because the loop can stop on a count that never met Eps.
      if (Coefficients2Error(c) > Eps) {
        ec.ExceptionRequest("Tchebyshev2.ApproximateFixRange: Error limit " + Eps.ToString()
          + " cannot be reached, last error "
          + Coefficients2Error(c).ToString() + ".");
        return null;
      }

      return new Tchebyshev(Range, c);
    } // ApproximateFixRange


    /// <summary>
    /// Evaluation of Chebychev coefficients.
    /// </summary>
    private static double[] Coefficients(IRangeScalar Range, double Fct_RangeMin, int nCoeff, Func<double, double> dFct) {
      double a = Range.Min;
      double b = Range.Max;
      double[] c = new double[nCoeff];
      double[] x = new double[nCoeff];
      double[] y = new double[nCoeff];
      double[] f = new double[nCoeff];

      // calculate chebyshev x(i), y(i) and associated function values
      double theta = Math.PI / nCoeff;
      double h = 0.5 * (b - a);
      double costh = Math.Cos(theta);
      double sinth = Math.Sin(theta);
      double xp = 1.0;
      double yp = 0.0;
      for (int i = 0; i < nCoeff; i++) {
        // Rotating the point by theta each step gives cos((i+1)·theta) and sin((i+1)·theta)
        // without calling Cos and Sin in the loop.
        x[i] = xp * costh - yp * sinth;
        y[i] = yp * costh + xp * sinth;
        yp = y[i];
        xp = x[i];
        // The derivative is sampled at the mapped node in [a,b]; the factor h converts d/dx to
        // d/dt on [-1,1], and yp weights it for the second-kind sum.
        f[i] = dFct(a + h * (1.0 + x[i])) * yp * h;
      }

      // evaluate second kind chebyshev coefficients
      bool isOdd = false;
      double SumOdd = 0;
      for (int j = 1; j < nCoeff; j++) {
        double csum = EvaluateSecondKind(x[j - 1], f);
        // Dividing by j integrates the second-kind series term by term into first-kind
        // coefficients of the function itself.
        csum = (csum + csum) * y[j - 1] / ((double)j * nCoeff);
        c[j] = csum;
        if (isOdd)
          SumOdd -= csum;
        else
          SumOdd += csum;

        isOdd = !isOdd;
      }
      // The alternating sum is the series value at the range start minus the constant term, so
      // adding Fct_RangeMin makes the approximation equal Fct_RangeMin at Range.Min.
      SumOdd = SumOdd + Fct_RangeMin;
      // The constant coefficient is stored doubled, matching the 0.5 factor in EvaluateFirstKind.
      c[0] = SumOdd + SumOdd;

      return c;
    } // Coefficients


    /// <summary>
    /// Returns an estimator for the approximation error.
    /// </summary>
    /// <param name="Coeff">Coefficients of the Tchebyshev polynomials.</param>
    /// <returns>Twice of the absolute value of the last coefficient.</returns>
    public static double Coefficients2Error(double[] Coeff) {
      if (Coeff == null)
        return double.NaN;
      if (Coeff.Length < 1)
        return double.NaN;

      // The last coefficient stands in for the truncation error; twice it gives a conservative
      // bound. Null or empty input yields NaN, which fails every "<= Eps" comparison.
      return 2 * Math.Abs(Coeff[Coeff.Length - 1]);
    }


    /// <summary>
    /// Evaluates Tchebyshev polynomials of first kind Tk
    /// </summary>
    private static double EvaluateFirstKind(double x, double[] Coeff) {
      double fn = 0;
      double fn1 = 0;
      double fn2 = 0;
      for (int i = Coeff.Length - 1; i >= 0; i--) {
        fn2 = fn1;
        fn1 = fn;
        fn = 2 * x * fn1 - fn2 + Coeff[i];
      }
      // Clenshaw recurrence: 0.5·(fn - fn2) halves the c[0] term, so c[0] is stored at twice the
      // constant value.
      return 0.5 * (fn - fn2);
    }


    /// <summary>
    /// Evaluates Tchebyshev polynomials of second kind Uk
    /// </summary>
    private static double EvaluateSecondKind(double x, double[] Coeff) {
      double fn = 0;
      double fn1 = 0;
      double fn2 = 0;
      for (int i = Coeff.Length - 1; i >= 0; i--) {
        fn2 = fn1;
        fn1 = fn;
        fn = 2 * x * fn1 - fn2 + Coeff[i];
      }
      return fn;
    }


  } // Tchebyshev2
} // Numerics
