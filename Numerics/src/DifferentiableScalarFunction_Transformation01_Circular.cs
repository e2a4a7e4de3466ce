namespace Numerics
{
  using Basics;
  using System;
  using System.Linq;
  using System.Reflection;


  /// <summary>The DifferentiableScalarFunction_Transformation01_Circular represents a differentiable class.: 
  /// <para>F(x) = (1 - |A|) x + |A| sqrt(1 - (1 - x)^2), A > 0</para>
  /// <para>F(x) = (1 - |A|) x + |A| (1 - sqrt(1 - x^2)), else</para>
  /// </summary>
  public class DifferentiableScalarFunction_Transformation01_Circular : ObjectParameterized, IDifferentiableScalarFunction, ICloneable, IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction, IRecurSerializable
  {
    /// <summary>
    /// A_ is written directly here, so the cached A_abs and A_max0
    /// keep their field defaults of 0 until the A setter runs; with A = 0 those defaults already
    /// match.
    /// </summary>
    private double A_ = 0;
    public DifferentiableScalarFunction_Transformation01_Circular()
    {
      A_ = 0;
    }
    public DifferentiableScalarFunction_Transformation01_Circular(DifferentiableScalarFunction_Transformation01_Circular From)
      : base(From)
    {
      Range = From.Range.CloneSmart<IRangeScalar>(); // Do not forget: Pointer back to values...
      // Goes through the property so the cached A_abs and A_max0 match From.
      A = From.A_;
    }
    public DifferentiableScalarFunction_Transformation01_Circular(double[] x, double[] F_x)
      : this()
    {
      AssignLeastSquareCoeff(x, F_x);
    }

    #region IRecurSerializable Members

    public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      // Keys are prefix_0 for the base, prefix_1 for the range and prefix_2 for A; SetObjectData
      // must read them in the same numbering.
      prefix += "_"; base.GetObjectData(prefix + 0, info, context);
      info.AddValue(prefix + 1, Range_);
      info.AddValue(prefix + 2, A_);
    }
    public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_"; base.SetObjectData(prefix + 0, info, context);
      Range_ = info.GetValue(prefix + 1, typeof(IRangeScalar)) as IRangeScalar;
      // Goes through the property so the cached A_abs and A_max0 are rebuilt after loading.
      A = info.GetDouble(prefix + 2);
    }

    #endregion
    /// <summary>
    /// Picks the branch from the sign of the current A, then fits A on that branch by linear least
    /// squares: A = Sum (F - x) g(x) / Sum g(x)^2. Returns 0 on success and NaN on a length
    /// mismatch.
    /// </summary>
    public double AssignLeastSquareCoeff(double[] x, double[] F)
    {
      double Fx, Fx_sqrt;
      double SFx = 0, SFxFxx = 0;
      int dim;

      if (x.Length != F.Length)
      {
        ExceptionRequest(String.Format("DifferentiableScalarFunction_Transformation01_Circular.AssignLeastSquareCoeff: Array size mismatch, x.Length = {0}, F_x.Length= {1}.", x.Length, F.Length));
        A = double.NaN;
        return double.NaN;
      }
      dim = x.Length;
      if (dim > 0)
      {
        // The sign of A chooses between the upper arc sqrt(1 - (1 - x)^2) and the lower arc 1 -
        // sqrt(1 - x^2), so the fit never crosses from one shape to the other.
        if (A_ > 0)
        {
          for (int i = 0; i < dim; i++)
          {
            Fx = x[i]; // = Transformation(x) is usually measured
            Fx_sqrt = Math.Sqrt(1 - (1 - Fx) * (1 - Fx));
            SFx += (F[i] - Fx) * (Fx_sqrt - Fx);
            SFxFxx += (Fx_sqrt - Fx) * (Fx_sqrt - Fx);
          }
          // If every x gives g(x) = 0, for example only x = 0 or x = 1, the ratio is 0/0 and A
          // becomes NaN.
          A = (SFx / SFxFxx);
        }
        else
        {
          for (int i = 0; i < dim; i++)
          {
            Fx = x[i]; // = Transformation(x) is usually measured
            Fx_sqrt = Math.Sqrt(1 - Fx * Fx);
            SFx += (F[i] - Fx) * (1 - Fx - Fx_sqrt);
            SFxFxx += (1 - Fx - Fx_sqrt) * (1 - Fx - Fx_sqrt);
          }
          // On the lower branch g(x) = 1 - x - sqrt(1 - x^2) enters with the opposite sign, so the
          // ratio is negated.
          A = -(SFx / SFxFxx);
        }
      }
      else A = 0;

      return 0;
    }
    public int NumberOfLeastSquarePointsMin
    {
      get { return 1; }
    }
    double A_abs;
    double A_max0;
    public double A
    {
      get { return A_; }
      // Caches |A|, and -A when A is negative (otherwise 0), for the evaluation methods.
      set { A_ = value; A_abs = Math.Abs(A_); A_max0 = Math.Max(0, -A_); }
    }
    public double Fct(double x, int j)
    {
      if (j < 0) return double.NaN;
      if (A_ > 0)
        switch (j)
        {
          case 0: return (1 - A_abs) * x + A_abs * Math.Sqrt(1 - (1 - x) * (1 - x));
          case 1: return 1 - A_abs + A_abs * (1 - x) / Math.Sqrt(1 - (1 - x) * (1 - x));
          // The square root in the denominator is 0 at x = 0, so derivatives 1 and 2 are infinite
          // there; on the other branch the same happens at x = 1.
          case 2: return -A_abs / (Math.Sqrt(1 - (1 - x) * (1 - x)) * (1 - (1 - x) * (1 - x)));
          default: return double.NaN;
        }
      else
        switch (j)
        {
          case 0: return (1 - A_abs) * x + A_abs * (1 - Math.Sqrt(1 - x * x));
          case 1: return 1 - A_abs + A_abs * x / Math.Sqrt(1 - x * x);
          case 2: return A_abs / (Math.Sqrt(1 - x * x) * (1 - x * x));
        }
      return double.NaN;
    }
    public double Fct(double x)
    {
      if (A_ > 0)
        return (1 - A_abs) * x + A_abs * Math.Sqrt(1 - (1 - x) * (1 - x));
      else
        return (1 - A_abs) * x + A_abs * (1 - Math.Sqrt(1 - x * x));
    }

    public double[] Fcts(double x, int jMax)
    {
      if (jMax < 0) return new double[] { };
      var Res = new double[jMax + 1];
      // Uses t = 1 - (1 - x)^2 (upper arc) when A > 0, else t = 1 - x^2 (lower arc), as Fct does.
      double u = A_ > 0 ? 1 - x : x;
      double t = 1 - u * u;
      double sqrt_t = Math.Sqrt(t);
      Res[0] = (1 - A_abs) * x + (A_ > 0 ? A_abs * sqrt_t : A_max0 - A_abs * sqrt_t);
      if (jMax < 1) return Res;
      Res[1] = 1 - A_abs + A_abs * u / sqrt_t;
      if (jMax < 2) return Res;
      Res[2] = (A_ > 0 ? -A_abs : A_abs) / (sqrt_t * t);
      if (jMax < 3) return Res;
      return Res;
    }

    #region IDifferentiableScalarFunctionLeastSquare Members


    #endregion

    #region IInvertibleScalarFunction Members

    public int NumDiffMax { get { return 2; } }
    #endregion

    #region IScalarFunction Members
    /// <summary>
    /// Each instance gets its own copy of [0, 1], so changing one instance's range leaves the
    /// shared constant untouched.
    /// </summary>
    IRangeScalar Range_ = RangeScalar.Zero2One.CloneSmart<IRangeScalar>();

    /// <summary>The range [x_min, ..., x_max].
    /// <para>The function is evaluated Fct(x, j)/Fct(x) if is in range, if not a value according to Range.OutOfRange (FareAs) is returned.</para>
    /// </summary>
    public IRangeScalar Range
    {
      get { return Range_; }
      // Null falls back to a fresh [0, 1] range, so Range is never null after this setter.
      set { if (value == null) value = RangeScalar.Zero2One.CloneSmart<IRangeScalar>();
            Range_ = value;
          }
    }
    #endregion

    #region IInvertibleScalarFunction Members

    public IDifferentiableScalarFunction Inverse
    {
      get { if (A_ == 0) return new DifferentiableScalarFunction.Identity();
            // No closed-form inverse is used; the inverse is found by bisection on [0, 1].
            return new DifferentiableScalarFunction_InverseBisection(this, new RangeScalar(0, 1)); }
    }
    #endregion
    #region ICloneable Members

    public virtual object Clone()
    {
      return new DifferentiableScalarFunction_Transformation01_Circular(this);
    }
    public override string ToString()
    {
      return base.ToString() + ".A=" + A.ToString();
    }
    #endregion
  }
}
