using System;
using Basics;

namespace Numerics
{
  public class DifferentiableScalarFunction_RationalFirstOrderQuadratic : DifferentiableScalarFunction_RationalFirstOrder, IInvertibleScalarFunction, IDifferentiableScalarFunctionLeastSquareWeight
  {

    public DifferentiableScalarFunction_RationalFirstOrderQuadratic() => P_Coeff = null; // Initializes to off-set 0, slope 0.

    public DifferentiableScalarFunction_RationalFirstOrderQuadratic(DifferentiableScalarFunction_RationalFirstOrderQuadratic From)
                                                 : base(From) { w = (double[])From?.w?.Clone(); x = (double[])From?.x?.Clone(); F_x = (double[])From?.F_x?.Clone(); }

    /// <summary>
    /// The fit uses order 2. The same arrays are then kept as test data for choosing the inverse
    /// branch.
    /// </summary>
    public DifferentiableScalarFunction_RationalFirstOrderQuadratic(double[] x, double[] F_x) : base(x, F_x, 2) => InverseTestSet(null, x, F_x);

    /// <summary>
    /// Same as the unweighted constructor, with the weights stored alongside the test data.
    /// </summary>
    public DifferentiableScalarFunction_RationalFirstOrderQuadratic(double[] w, double[] x, double[] F_x) : base(w, x, F_x, 2) => InverseTestSet(w, x, F_x);

    public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      // The keys follow the pattern prefix_0 for the base state, prefix_1 for x and prefix_2 for
      // F_x. SetObjectData must read them with the same keys.
      prefix = prefix + "_";
      base.GetObjectData(prefix + 0.ToString(), info, context);
      info.AddValue(prefix + 1.ToString(), x);
      info.AddValue(prefix + 2.ToString(), F_x);
      }

    public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix = prefix + "_";
      // The base state is restored first, under the same sub-prefix that GetObjectData used.
      base.SetObjectData(prefix + 0.ToString(), info, context);
      int version = SetObjectData_ClassVersion;
           x = info.GetValue(prefix + 1.ToString(), typeof( double[])) as double[];
           F_x = info.GetValue(prefix + 2.ToString(), typeof( double[])) as double[];
    }

    /// <summary>
    /// Array of 3 or less elements that determine the rational function, e.g., P_Coeff = { A0, A1, A2 } for f(x) = (A0 + A1 (x - X0) + A2 (x - X0)^2 ) / (1 - C (x - X0)).
    /// All missing array elements are assumed to be 0.
    /// </summary>
    public override double[] P_Coeff
    {
      // A null array is treated as empty, so all coefficients count as 0.
      set { if (value == null) value = new double[0];
            // More than three coefficients would exceed a quadratic numerator, so the request is
            // reported.
            if( value.LengthSafe() > 3)
              ExceptionRequest(GetType()?.ToString() + ".P_Coeff.set: Array size mismatch, value.Length = " + value.LengthSafe().ToString() + " cannot exceed 3 (max. quadratic polynomial order.");
            base.P_Coeff = value.Section<double>(0, 3); }
    }

    /// <summary>
    /// f(x) = (A0 + A1 (x - X0) + A2 (x - X0)^2 ) / (1 - C (x - X0))
    /// </summary>
    public double A0 { get => P_Coeff[0]; set => P_Coeff[0] = value; }
    /// <summary>
    /// f(x) = (A0 + A1 (x - X0) + A2 (x - X0)^2 ) / (1 - C (x - X0))
    /// </summary>
    public double A1 { get => P_Coeff[1]; set => P_Coeff[1] = value; }
    /// <summary>
    /// f(x) = (A0 + A1 (x - X0) + A2 (x - X0)^2 ) / (1 - C (x - X0))
    /// </summary>
    public double A2 { get => P_Coeff[2]; set => P_Coeff[2] = value; }

    /// <summary>
    /// Stores references to the given arrays without copying them, so later changes by the caller
    /// affect how the inverse is chosen. The arrays must have equal length.
    /// </summary>
    public void InverseTestSet(double[] w, double[] x, double[] F_x)
    {
      if (x.LengthSafe() != F_x.LengthSafe())
        ExceptionRequest(GetType().Name +  ".InverseTestSet: Array size mismatch x.Length = "
                                          + x.LengthSafe().ToString() + ", F(x).Length = "
                                          + F_x.LengthSafe().ToString() + ".");
      this.w = w;
      this.x = x;
      this.F_x = F_x;
    }

    public ArrayReadOnlyScalar<double> Inverse_w => w;
    public ArrayReadOnlyScalar<double> Inverse_x => x;
    public ArrayReadOnlyScalar<double> Inverse_F_x => F_x;

    private double[] w, x, F_x;

    /// <summary>
    /// Obtain the inverse function of this object.
    /// </summary>
    public IDifferentiableScalarFunction Inverse
    {
      get
      {
        double a = A0;
        double b = A1;
        double c = A2;
        double e = C;
        // Computed before the zero check. Double division by zero gives infinity rather than
        // throwing, and f is used only in the branches where c is non-zero.
        double f = 1/c;
        // Simple rational function without quadratic terms:
        if (c == 0d)
        {
          // The returned object is new and does not share coefficient arrays with this one.
          DifferentiableScalarFunction_RationalFirstOrder bs = new DifferentiableScalarFunction_RationalFirstOrder();
          bs.P_Coeff = new double[] { a, -e};
          bs.C = -b;
          return bs;
        }

        // Quadratic function: find inverse function that has smallest distance to x, F_x data points
        else if (x.LengthSafe() > 0)
        {
          // The two candidates differ only in the sign of C, which selects the root branch. A, B,
          // D and E are shared.
          DifferentiableScalarFunction_SqrtQuadratic bs1 = new DifferentiableScalarFunction_SqrtQuadratic()
            { A = - 0.5 * b * f, B = 0.5 * f, C = 0.5 * f, D = 4*e*c - 2*b, E = b*b - 4*a*c};
          DifferentiableScalarFunction_SqrtQuadratic bs2 = new DifferentiableScalarFunction_SqrtQuadratic()
            { A = - 0.5*b*f, B = 0.5*f, C = -0.5*f, D = 4*e*c - 2*b, E = b*b - 4*a*c};
          double sum1 = 0d;
          double sum2 = 0d;
          double diff;

          // Each candidate is evaluated at the measured output and compared with the tested input,
          // because the inverse maps F_x back to x.
          for (int i = 0; i < x.Length; i++) // F_x corresponds to measured data, x to the function, evaluating the function with measured data point.
          {
            diff = bs1.Fct(F_x[i]) - x[i];
            sum1 += diff*diff;
            diff = bs2.Fct(F_x[i]) - x[i];
            sum2 += diff*diff;
          }
          // On equal sums, bs2 is returned.
          return sum1 < sum2 ? bs1 : bs2;
          
        }
        // Quadratic function: Invert function with Sqrt function.
        else
        {
          // Without test data, the sign of c picks the branch, giving C the same sign rule in
          // every case.
          return new DifferentiableScalarFunction_SqrtQuadratic()
          { A = -0.5 * b * f, B = 0.5 * f, C = Math.Sign(c) * 0.5 * f, D = 4 * e * c - 2 * b, E = b * b - 4 * a * c};
        }
      }
    }

    /// <summary>
    /// Cloning goes through the copy constructor, so it copies what that constructor copies,
    /// including the inverse test data.
    /// </summary>
    public override object Clone() => new DifferentiableScalarFunction_RationalFirstOrderQuadratic(this);

    #region Least-Square: IDifferentiableFunctionLeastSquare

    /// <summary>
    /// Perform least square curve fit and assign coefficients to the first non-zero values of P_Coeff.
    /// The order and the number of the non-zero coefficient values of the quadratic, i.e. highest exponent determines the maximum order of the
    /// least-square fit, e.g. if P_Coeff = { a, b, c} then a,b, c are non-zero and a quadratic least-square fit is performed.
    /// Referring to the Convenience functions for access to the off-set and the slope coefficients in the form of properties.
    /// </summary>
    /// <param name="x">tested input values</param>
    /// <param name="F">measured output values</param>
    public double AssignLeastSquareCoeff(double[] x, double[] F) => AssignLeastSquareCoeff(null, x, F);

    /// <summary>
    /// Minimum number of points required for the least-square fit, determines also the highest exponent of least square fit.
    /// Note that the actual number may be larger. Number is >= 2.
    /// </summary>
    public int NumberOfLeastSquarePointsMin { get => 4; }

    /// <summary>
    /// Perform least square curve fit with weight factors and assign coefficients to the first non-zero values of P_Coeff.
    /// The order and the number of the non-zero coefficient values of the quadratic, i.e. highest exponent determines the maximum order of the
    /// least-square fit, e.g. if P_Coeff = { a, b, c} then a,b, c are non-zero and a quadratic least-square fit is performed.
    /// Referring to the Convenience functions for access to the off-set and the slope coefficients in the form of properties.
    /// </summary>
    /// <param name="w">weight values</param>
    /// <param name="x">tested input values</param>
    /// <param name="F">measured output values</param>
    /// <returns></returns>
    public double AssignLeastSquareCoeff(double[] w, double[] x, double[] F) => AssignLeastSquareCoeff(w, x, F, 2);

    #endregion



  }
}
