/*
 * Models the map F(x) = (A + 1) x / (1 + A x) on [0, 1], which for A > -1 keeps F(0) = 0 and F(1)
 * = 1; the A setter clamps A to [-1, 1]. Fct and Fcts share inv = 1 / (1 + A x), from which every
 * derivative order follows in closed form, with A = 0 treated as the identity.
 * AssignLeastSquareCoeff fits A from measured pairs, Inverse returns another instance with the
 * inverted parameter, and the IParameterizedObject members expose A_ as a one-element parameter
 * vector.
 */
namespace Numerics
{
  using Basics;
  using System;
  using System.Linq;
  using System.Reflection;

  /// <summary>The DifferentiableScalarFunction_Transformation01_RationalLinear.DifferentiableScalarFunction_Quadratic represents a differentiable class.: 
  /// <para>F(x) = (A + 1) x / (1 + A x), j = 0</para>
  /// <para>F'(x) = (A + 1) / ( A x + 1 )^2, j = 1</para>
  /// <para>F''(x)= -2 (A + 1) A / (A x + 1)^3, j = 2</para>
  /// <para>F^(j)(x) = (j!) (A + 1) (-A/(A x + 1))^(j-1) /(A x + 1)^2, else</para>
  /// </summary>
  [System.ComponentModel.DisplayName("rational linear")]
  public class DifferentiableScalarFunction_Transformation01_RationalLinear : ObjectParameterized, IDifferentiableScalarFunction, ICloneable, IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction, IRecurSerializable, IParameterizedObject
  {
    /// <summary>
    /// Parameter count; sizes Active_ and is the length the DoubleData and DoubleActive setters
    /// require.
    /// </summary>
    const int DoubleLength_ = 1;
    private double A_ = 0;
    bool[] Active_ = new bool[DoubleLength_];
    public DifferentiableScalarFunction_Transformation01_RationalLinear()
    {
      DataDefault();
    }
    public DifferentiableScalarFunction_Transformation01_RationalLinear(DifferentiableScalarFunction_Transformation01_RationalLinear From)
      : base(From)
    {
      Range = From.Range.CloneSmart<IRangeScalar>(); // Do not forget: Pointer back to values...
      A_ = From.A_;
      // The flag array is cloned so the copy and From do not share it; A_ is copied past the
      // setter's clamp.
      Active_ = (bool[])From.Active_.Clone();
    }
    public DifferentiableScalarFunction_Transformation01_RationalLinear(double[] x, double[] F_x)
      : this()
    {
      AssignLeastSquareCoeff(x, F_x);
    }

    #region IRecurSerializable Members

    public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_"; base.GetObjectData(prefix + 0, info, context);
      info.AddValue(prefix + 1, A_);
      info.AddValue(prefix + 2, Range_);
    }
    /// <summary>
    /// Both fields are written directly, so A is not clamped and the range is not rewrapped as the
    /// Range setter does.
    /// </summary>
    public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_"; base.SetObjectData(prefix + 0, info, context);
      A_ = info.GetDouble(prefix + 1);
      Range_ = info.GetValue(prefix + 2, typeof(IRangeScalar)) as IRangeScalar;
      
    }

    #endregion
    /// <summary>
    /// Rewrites F (1 + A x) = (A + 1) x as A x (F - 1) = x - F, linear in A, and minimizes Σ (A x_i
    /// (F_i - 1) - (x_i - F_i))^2. For x = 0.5, F = 2/3: fx_x = -1/6, SFx = -1/36, SFxFxx = 1/36,
    /// so A = 1. Points at x = 0 or F = 1 add nothing to either sum.
    /// </summary>
    public double AssignLeastSquareCoeff(double[] x, double[] F)
    {
      double fx_x;
      double
             SFx = 0,
             SFxFxx = 0;
      int dim;
      
      if (x.Length != F.Length)
      {
        ExceptionRequest(String.Format("DifferentiableScalarFunction_Transformation01_RationalLinear.AssignLeastSquareCoeff: Array size mismatch, x.Length = {0}, F_x.Length= {1}.", x.Length, F.Length));
        A = double.NaN;
        return double.NaN;
      }
      dim = x.Length;
      for (int i = 0; i < dim; i++)
      {
          fx_x = (F[i] - 1) * x[i];
          SFx +=  x[i]* (F[i] - x[i]) * (F[i] - 1);
          SFxFxx += fx_x * fx_x;
      }
      // With no usable points this is NaN, which the setter turns into 0; fits beyond ±1 are
      // clamped.
      A = -(SFx / SFxFxx);
      return 0;
    }
    public int NumberOfLeastSquarePointsMin
    {
      get { return 1; }
    }
    public double A
    {
      get { return A_; }
      // NaN and infinity become 0, then the value is clamped: 1.7 gives 1.
      set { if (double.IsNaN(value) || double.IsInfinity(value)) value = 0; A_ = Math.Max(-1, Math.Min(1, value)); }
    }
    public double Fct(double x, int j)
    {
      if (A_ == 0) return j == 0 ? x : j == 1 ? 1.0 : 0.0;
      var a = A_;
      // F^(j) = j! (A + 1) (-A)^(j - 1) inv^(j + 1); cases 1 to 3 write this out, the default uses
      // the factorial and a power.
      var inv = 1.0 / (1 + a * x);
      switch (j)
      {
        case 0: return (a + 1) * x * inv;
        case 1: return (a + 1) * inv * inv;
        case 2: return -2 * (a + 1) * a * inv * inv * inv;
        case 3: return 6 * (a + 1)* a * a * inv * inv * inv * inv;
        default: return ClassExtensions.Factorial(j) * (a + 1) * Math.Pow(-inv * a, j - 1) * inv * inv;
      }
    }
    public double Fct(double x)
    {
      double a = A_;
      return (a + 1) * x / (1 + a * x);
    }

    public double[] Fcts(double x, int jMax)
    {
      if (jMax < 0) return new double[] { };
      var res = new double[jMax + 1];
      // Identity case: orders above 1 stay 0 from the array's initial values.
      if (A_ == 0)
      {
        res[0] = x;
        if (jMax == 0) return res;
        res[1] = 1.0;
        return res;
      }
      var a = A_;
      var inv = 1.0 / (1 + a * x);
      res[0] = (a + 1) * x * inv;
      if (jMax == 0) return res;
      res[1] = (a + 1) * inv * inv;
      // Each order is the previous one times -i A inv, the ratio of consecutive terms of the
      // closed form; A = 1, x = 0 gives 0, 2, -4, 12.
      for (int i = 2; i <= jMax; ++i)
        res[i] = -i * res[i - 1] * inv * a;
      return res;
    }




    // IParaObj Members
    #region IparameterizedObject
    double[] IParameterizedObject.DoubleData { get { return new double[] { A_ }; }
      // Writes A_ directly, so unlike the A setter it neither clamps nor replaces NaN.
      set { if (value == null)  ExceptionRequest(String.Format("DifferentiableScalarFunction_Transformation01_RationalLinear.set_DoubleData: Value cannot be null."));
            else if (value.Length != DoubleLength_) ExceptionRequest(String.Format("DifferentiableScalarFunction_Transformation01_RationalLinear.set_DoubleData: Size mismatch, value.Length = {0}, expected Lenth = {1}.", value.Length, DoubleLength_));
            else {
              A_ = value[0];
            }
        } }
    /// <summary>
    /// The getter returns the stored array itself and the setter keeps the caller's array, so the
    /// flags are shared with the caller.
    /// </summary>
    bool[] IParameterizedObject.DoubleActive { get { return Active_;} set { if (value == null) ExceptionRequest(String.Format("DifferentiableScalarFunction_Transformation01_RationalLinear.set_DoubleActive: Value cannot be null.") );
                            else if (value.Length != DoubleLength_) ExceptionRequest(String.Format("DifferentiableScalarFunction_Transformation01_RationalLinear.set_DoubleActive: Parameter array size mismatch, value.Length = {0}, expected length = {1}.", value.Length, DoubleLength_));
                            else Active_ = value; } }
    string[] IParameterizedObject.DoubleName { get { return new string[] {"A"} ; } }
    string[] IParameterizedObject.DoubleDataDescription { get { return new string[] { "Parameter A\nF( x ) = (A + 1) x) / (A + x)" }; } }
    IUnitId[] IParameterizedObject.DoubleUnitId { get { return new IUnitId[DoubleLength_].AssignConst<IUnitId>(UnitId.NoneSiOnly) ; } }
    IRangeScalar[] IParameterizedObject.DoubleRange { get { return new IRangeScalar[] { RangeScalar.NegInf2PosInf, RangeScalar.NegInf2PosInf }; } }
    int IParameterizedObject.DoubleLength { get { return DoubleLength_; } }
    /// <summary>
    /// Goes through the A setter, giving the identity map.
    /// </summary>
    void IParameterizedObject.DataDefault()
    {
      A = 0;
    }
    #endregion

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
      // Stores a new RangeScalar built from value, not the object passed in.
      set { Range_ = new RangeScalar(value); }
    }
    #endregion

    #region IInvertibleScalarFunction Members

    /// <summary>
    /// The initializer writes A_, skipping the setter's clamp, so A below -0.5 keeps an inverse
    /// parameter above 1: A = -0.75 gives 3.
    /// </summary>
    public IDifferentiableScalarFunction Inverse
    {
      // Solving y = (A + 1) x / (1 + A x) for x gives the same form with parameter -A / (A + 1).
      // For example A = 1 gives -0.5, and F^-1(F(0.5)) = 0.5. At A = -1 this divides by zero, and
      // the infinity is turned into 0.
      get { var a = -A_ / (A_ + 1); return new DifferentiableScalarFunction_Transformation01_RationalLinear { A_ = double.IsNaN(a) || double.IsInfinity(a) ? 0 : a, Range = new RangeScalar(0, 1) }; }
    }
    #endregion
    #region ICloneable Members

    public virtual object Clone()
    {
      // The copy constructor clones the flags and rebuilds the range.
      return new DifferentiableScalarFunction_Transformation01_RationalLinear(this);
    }
    public override string ToString()
    {
      return base.ToString() + ".A=" + A.ToString();
    }
    #endregion
  }
}
