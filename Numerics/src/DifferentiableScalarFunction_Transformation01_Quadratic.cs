namespace Numerics
{
  using Basics;
  using System;
  using System.Reflection;

  /// <summary>The DifferentiableScalarFunction_Transformation01_Quadratic.DifferentiableScalarFunction_Quadratic represents a differentiable class.: 
  /// <para>F(x) = x + A x (1 - x), j = 0</para>
  /// <para>F'(x) = 1 + A (1 - 2x), j = 1</para>
  /// <para>F''(x)= -2 A, j = 2</para>
  /// <para>F^(j) = 0, else</para>
  /// </summary>
  /// <remarks>The square distance to points (x,F(x)) is 
  /// <para> d^2 = A^2 x^2 (x - 1)^2 - 2 (x - F) A x (x - 1) + (x - F)^2</para>
  /// <para>The derivative with respect to A is</para>
  /// <para>d^2(A)/dA = 2 A x^2 (x - 1)^2 - 2 (x - F) x (x - 1) = 0</para>
  /// <para>and thus A(x,F) = (x - F)(x - 1) / (A x (x - 1)). </para>
  /// <para>We substitute in d^2, A = (x - F)(x - 1) / (A x (x - 1)) which yields</para>
  /// <para>d^2(x,F) = (x - F)^2 - [ (x - F)(x - 1) ]^2 / [ x ( x - 1)] = (x - F)^2 ( x(x - 1) - x + 1 ) / [x (x - 1)]</para>
  /// </remarks>
  public class DifferentiableScalarFunction_Transformation01_Quadratic : ObjectParameterized, IDifferentiableScalarFunction, ICloneable, IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction, IRecurSerializable
  {
    private double A_ = 0;
    public DifferentiableScalarFunction_Transformation01_Quadratic()
    {
      A_ = 0;
    }
    public DifferentiableScalarFunction_Transformation01_Quadratic(DifferentiableScalarFunction_Transformation01_Quadratic From)
      : base(From)
    {
      Range = From.Range.CloneSmart<IRangeScalar>(); // Do not forget: Pointer back to values...
      A_ = From.A_;
    }
    public DifferentiableScalarFunction_Transformation01_Quadratic(double[] x, double[] F_x)
      : this()
    {
      AssignLeastSquareCoeff(x, F_x);
    }

    #region IRecurSerializable Members

    public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_"; base.GetObjectData(prefix + 0, info, context);
      // The key order here is A then Range, the reverse of the other transformation classes; the
      // reader must follow the same order.
      info.AddValue(prefix + 1, A_);
      info.AddValue(prefix + 2, Range_);
    }
    public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_"; base.SetObjectData(prefix + 0, info, context);
      // Written to the field directly; that is enough here because A has no cached values.
      A_ = info.GetDouble(prefix + 1);
      Range_ = info.GetValue(prefix + 2, typeof(IRangeScalar)) as IRangeScalar;
      
    }

    #endregion
    /// <summary>
    /// Closed-form least squares for F - x = A x (1 - x): A = Sum (F - x) x (1 - x) / Sum x^2 (1 -
    /// x)^2. Points at x = 0 or x = 1 add nothing to either sum.
    /// </summary>
    public double AssignLeastSquareCoeff(double[] x, double[] F)
    {
      double Fx;
      double
             SFx = 0,
             SFxFxx = 0;
      int dim;
      
      if (x.Length != F.Length)
      {
        ExceptionRequest(String.Format("DifferentiableScalarFunction_Transformation01_Quadratic.AssignLeastSquareCoeff: Array size mismatch, x.Length = {0}, F_x.Length= {1}.", x.Length, F.Length));
        A = double.NaN;
        return double.NaN;
      }
      dim = x.Length;
      if (dim > 0)
      {
        for (int i = 0; i < dim; i++)
        {
          Fx = x[i];
          SFx += (F[i] - Fx) * Fx * (1- Fx);
          SFxFxx += Fx * Fx * ( 1- Fx) * ( 1- Fx);
        }
        // If every x is 0 or 1, both sums are 0 and A becomes NaN.
        A = (SFx / SFxFxx);
      }
      else A = 0;

      return 0;
    }
    public int NumberOfLeastSquarePointsMin
    {
      get { return 1; }
    }
    public double A
    {
      get { return A_; }
      set { A_ = value; }
    }
    public double Fct(double x, int j)
    {
      if (j < 0) return double.NaN;
      switch (j)
      {
        // Expanded form of x + A x (1 - x). At x = 0.5 with A = 1 it gives 0.75.
        case 0: return (A + 1) * x  - A * x * x;
        // F'(0) = 1 + A and F'(1) = 1 - A, so F is monotone on [0, 1] only for |A| <= 1.
        case 1: return A + 1 - 2 * A * x;
        case 2: return - 2 * A;
      }
      // Derivatives of order 3 and higher are 0 for a quadratic.
      return 0;
    }
    public double Fct(double x)
    {
      return x + A * x * ( 1 - x );
    }

    public double[] Fcts(double x, int jMax)
    {
      if (jMax < 0) return new double[] { };
      var Res = new double[jMax + 1];
      Res[0] = (A + 1) * x - A * x * x;
      if (jMax < 1) return Res;
      Res[1] = A + 1 - 2 * A * x;
      if (jMax < 2) return Res;
      Res[2] = -2.0 * A;
      if (jMax < 3) return Res;
      return Res;
    }

    #region IDifferentiableScalarFunctionLeastSquare Members


    #endregion

    #region IInvertibleScalarFunction Members

    /// <summary>
    /// Any order is allowed because higher derivatives are exactly 0.
    /// </summary>
    public int NumDiffMax { get { return int.MaxValue; } }
    #endregion

    #region IScalarFunction Members
    IRangeScalar Range_ = RangeScalar.Zero2One.CloneSmart<IRangeScalar>();

    /// <summary>The range [x_min, ..., x_max].
    /// <para>The function is evaluated Fct(x, j)/Fct(x) if is in range, if not a value according to Range.OutOfRange (FareAs) is returned.</para>
    /// </summary>
    public IRangeScalar Range
    {
      get { return Range_; }
      set { if (value == null) value = RangeScalar.Zero2One.CloneSmart<IRangeScalar>();
            Range_ = value;
          }
    }
    #endregion

    #region IInvertibleScalarFunction Members

    public IDifferentiableScalarFunction Inverse
    {
      get { if (A_ == 0) return new DifferentiableScalarFunction.Identity();
            return new DifferentiableScalarFunction_Inverse(this); }
    }
    #endregion
    #region ICloneable Members

    public virtual object Clone()
    {
      return new DifferentiableScalarFunction_Transformation01_Quadratic(this);
    }
    public override string ToString()
    {
      return base.ToString() + ".A=" + A.ToString();
    }
    #endregion
  }
}
