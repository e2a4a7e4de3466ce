/*
 * Models a map of [0, 1] onto itself, F(x) = x + A (1 - cos 2πx) / (2π), with F(0) = 0 and F(1) =
 * 1, non-decreasing for |A| ≤ 1 since F'(x) = 1 + A sin 2πx. The A setter caches A / π in A_Pi,
 * which Fct and Fcts read instead of A_, so A should change through the setter.
 * AssignLeastSquareCoeff fits A in closed form, and Inverse picks among three inverse objects by
 * the size of |A|.
 */
namespace Numerics
{
  using Basics;
  using System;
  using System.Linq;
  using System.Reflection;

  /// <summary>The DifferentiableScalarFunction_Transformation01_Cos represents a differentiable class.: 
  /// <para>F(x) = x + A (1 - cos ( 2 Pi x)) / (2 Pi) = x + A sin ( Pi x ) sin( Pi x ) / Pi </para>
  /// </summary>
  public class DifferentiableScalarFunction_Transformation01_Cos : ObjectParameterized, IDifferentiableScalarFunction, ICloneable, IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction, IRecurSerializable
  {
    private double A_ = 0;
    public DifferentiableScalarFunction_Transformation01_Cos()
    {
      // Writing A_ directly leaves A_Pi at its default 0, which already matches A = 0.
      A_ = 0;
    }
    public DifferentiableScalarFunction_Transformation01_Cos(DifferentiableScalarFunction_Transformation01_Cos From)
      : base(From)
    {
      Range = From.Range.CloneSmart<IRangeScalar>(); // Do not forget: Pointer back to values...
      // Set through the property so A_Pi is recomputed from From's A.
      A = From.A_;
    }
    public DifferentiableScalarFunction_Transformation01_Cos(double[] x, double[] F_x)
      : this()
    {
      AssignLeastSquareCoeff(x, F_x);
    }

    #region IRecurSerializable Members

    public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      // Keys are prefix_0 for the base data, prefix_1 for the range and prefix_2 for A;
      // SetObjectData reads the same keys and sets A through the property to refresh A_Pi.
      prefix += "_"; base.GetObjectData(prefix + 0, info, context);
      info.AddValue(prefix + 1, Range_);
      info.AddValue(prefix + 2, A_);
    }
    public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_"; base.SetObjectData(prefix + 0, info, context);
      Range_ = info.GetValue(prefix + 1, typeof(IRangeScalar)) as IRangeScalar;
      A = info.GetDouble(prefix + 2);
    }

    #endregion
    /// <summary>
    /// Minimizes Σ (F_i - x_i - A c_i / (2π))^2 with c_i = 1 - cos 2πx_i, whose zero derivative
    /// gives A = 2π Σ (F_i - x_i) c_i / Σ c_i^2. For x = 0.5, F = 0.6: c = 2, the sums are 0.2 and
    /// 4, A = 0.1π ≈ 0.314, and F(0.5) is 0.6 again. Returns 0, or NaN on a length mismatch.
    /// </summary>
    public double AssignLeastSquareCoeff(double[] x, double[] F)
    {
      double fi, cos_term;
      double SFx_up = 0,
             SFx_down = 0;

      if (x.Length != F.Length)
      {
        ExceptionRequest(String.Format("DifferentiableScalarFunction_Transformation01_Cos.AssignLeastSquareCoeff: Array size mismatch, x.Length = {0}, F_x.Length= {1}.", x.Length, F.Length));
        A = double.NaN;
        return double.NaN;
      }
      int dim = x.Length;
      // No points give A = 0; points only at x = 0 make both sums 0 and A NaN.
      if (dim > 0)
      {
        for (int i = 0; i < dim; i++)
        {
          fi = x[i];
          cos_term = 1 - Math.Cos(fi * 2 * Math.PI);
          SFx_up += (F[i] - fi) * cos_term;
          SFx_down += cos_term * cos_term;
        }
        A = (2 * Math.PI * SFx_up / SFx_down);
      }
      else A = 0;

      return 0;
    }
    public int NumberOfLeastSquarePointsMin
    {
      get { return 1; }
    }
    double A_Pi;
    public double A
    {
      get { return A_; }
      set { A_ = value; A_Pi = A_ / Math.PI; }
    }
    public double Fct(double x, int j)
    {
      double sign;
      if (j < 0) return double.NaN;
      switch (j)
      {
        case 0: return x + A_Pi * 0.5 * (1 - Math.Cos(x * 2 * Math.PI));
        case 1: return 1 + A_Pi * Math.PI * Math.Sin(x * 2 * Math.PI);
        case 2: return A_Pi * 2 * Math.PI * Math.PI * Math.Cos(x * 2 * Math.PI);
        case 3: return - A_Pi * 4 * Math.PI * Math.PI * Math.PI * Math.Sin(x * 2 * Math.PI);
      }
      // from here: j >= 4
      sign = ((j - 1) / 2) % 2 == 0 ? 1 : -1;
      // The sign from ((j - 1) / 2) % 2 repeats every four orders: j = 4 gives -1 and -(2π)^3 A
      // cos 2πx, j = 5 gives +1 and (2π)^4 A sin 2πx.
      if (j % 2 == 0)
        return sign * A_Pi * 0.5 * Math.Pow(2 * Math.PI, j) * Math.Cos(x * 2 * Math.PI);
      return sign * A_Pi * 0.5 * Math.Pow(2 * Math.PI, j) * Math.Sin(x * 2 * Math.PI);
    }
    public double Fct(double x)
    {
      return x + A_Pi * 0.5 * (1 - Math.Cos(x * 2 * Math.PI));
    }

    public double[] Fcts(double x, int jMax)
    {
      if (jMax < 0) return new double[] { };
      var Res = new double[jMax + 1];
      double _2Pi = 2 * Math.PI;
      double A_Pi_sin = A_Pi * 0.5 * Math.Sin(x * _2Pi);
      double A_Pi_cos = A_Pi * 0.5 * Math.Cos(x * _2Pi);
      Res[0] = x + A_Pi * 0.5 - A_Pi_cos;
      if (jMax < 1) return Res;
      Res[1] = 1 + _2Pi * A_Pi_sin;
      if (jMax < 2) return Res;
      Res[2] = _2Pi * _2Pi * A_Pi_cos;
      if (jMax < 3) return Res;
      Res[3] = - _2Pi * _2Pi * _2Pi * A_Pi_sin;
      if (jMax < 4) return Res;
      double _2Pi_p2 = _2Pi * _2Pi;
      // Starts at 4 because Res[1] carries the constant 1 that higher orders lack; from Res[2] on,
      // each order is -(2π)^2 times the one two below.
      for (int j = 4; j < Res.Length; j++)
      {
        Res[j] = - Res[j - 2] * _2Pi_p2;
      }
      return Res;
    }

    #region IDifferentiableScalarFunctionLeastSquare Members


    #endregion

    #region IInvertibleScalarFunction Members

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
      // A null value is replaced by a fresh clone of the [0, 1] range.
      set { if (value == null) value = RangeScalar.Zero2One.CloneSmart<IRangeScalar>();
            Range_ = value;
          }
    }
    #endregion

    #region IInvertibleScalarFunction Members

    public IDifferentiableScalarFunction Inverse
    {
      get { if (A_ == 0) return new DifferentiableScalarFunction.Identity();
            // For |A| ≤ 0.8 the derivative 1 + A sin 2πx stays at least 0.2; larger |A| uses the
            // bisection inverse on [0, 1].
            if (Math.Abs(A_) <= 0.8) return new DifferentiableScalarFunction_Inverse(this);
            return new DifferentiableScalarFunction_InverseBisection(this, new RangeScalar(0, 1));
      }
    }
    #endregion
    #region ICloneable Members

    public virtual object Clone()
    {
      return new DifferentiableScalarFunction_Transformation01_Cos(this);
    }
    public override string ToString()
    {
      return base.ToString() + ".A=" + A.ToString();
    }
    #endregion
  }
}
