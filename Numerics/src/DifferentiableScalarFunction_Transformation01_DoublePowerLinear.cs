namespace Numerics
{
  using Basics;
  using System;
  using System.Linq;
  using System.Reflection;

  /// <summary>The Numerics.DifferentiableScalarFunction_Transformation01_DoublePowerLinear represents a differentiable class.: 
  /// <para>F(x) = x + A * x * (1 - x)^B; j = 0</para>
  /// <para>F'(x) = 1 + A ( 1 - x ) ^(B - 1) * ( 1 - (B + 1) x); j = 1</para>
  /// </summary>
  public class DifferentiableScalarFunction_Transformation01_DoublePowerLinear : ObjectParameterized , IDifferentiableScalarFunction, ICloneable, 
    IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction, IRecurSerializable
  {
    /// <summary>
    /// B_ is not set in the default constructor, so it starts at 0 and F(x) = x + A x.
    /// </summary>
    private double A_ = 0;
    private double B_;
    public DifferentiableScalarFunction_Transformation01_DoublePowerLinear()
    {
      A_ = 0;
    }
    public DifferentiableScalarFunction_Transformation01_DoublePowerLinear(DifferentiableScalarFunction_Transformation01_DoublePowerLinear From)
      : base(From)
    {
      Range = From.Range.CloneSmart<IRangeScalar>(); // Do not forget: Pointer back to values...
      A_ = From.A_;
      B_ = From.B_;
    }
    public DifferentiableScalarFunction_Transformation01_DoublePowerLinear(double[] x, double[] F_x)
      : this()
    {
      AssignLeastSquareCoeff(x, F_x);
    }

    #region IRecurSerializable Members

    public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_"; base.GetObjectData(prefix + 0, info, context);
      info.AddValue(prefix + 1, Range_);
      info.AddValue(prefix + 2, A_);
      info.AddValue(prefix + 3, B_);
    }
    public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_"; base.SetObjectData(prefix + 0, info, context);
      Range_ = info.GetValue(prefix + 1, typeof(IRangeScalar)) as IRangeScalar;
      A = info.GetDouble(prefix + 2);
      B = info.GetDouble(prefix + 3);
    }

    #endregion
    /// <summary>This function assigns this.A such that the F(x, A) fits the data pairs (x[.], F_x[.]) and is monoton, depending on bias.</summary>
    /// <param name="x"></param>
    /// <param name="F"></param>
    /// <returns></returns>
    public double AssignLeastSquareCoeff(double[] x, double[] F)
    {
      if (x.Length != F.Length)
      {
        ExceptionRequest(String.Format("DifferentiableScalarFunction_Transformation01_DoublePowerLinear.AssignLeastSquareCoeff: Array size mismatch, x.Length = {0}, F_x.Length= {1}.", x.Length, F.Length));
        A = double.NaN;
        B = double.NaN;
        return double.NaN;
      }
      #region // first part Equation (32 - 34), y_noise = y - noise ...Evaluation.2015 11 14 (....by hand ...)
      // Counts only x strictly inside (0, 1); at 0 and 1 the term x (1 - x)^B is 0 and carries no
      // information.
      int NoValues = x.Count((dx) => dx > 0 && dx < 1); // without x = 1, in x, the usual exception message of AssignLeastSquareCoeff is handled properly
      if (NoValues < NumberOfLeastSquarePointsMin) // ... first decision: no correlation based on the data...
      {
        A = 0;
        B = 1;
        return 0;
      }
      var cd = new CorrelationData();
      cd.Assign(x, F);
      // First fit with B = 1, which gives the quadratic shape A x (1 - x).
      B = 1; cd.Assign(B);
      A = cd.SfB0 / cd.SxB0;
      #endregion
      // A_B0 is the A fitted with the weights (1 - x)^(B - 1). If it agrees with A to within 8e-3
      // and |A| < 0.05, B = 1 is kept.
      double A_B0 = cd.SfB1 / cd.SxB1, dA = Math.Min ( Math.Abs( A - A_B0 ) , Math.Abs( A / A_B0 - 1 ));
      if (dA < 8e-3 && Math.Abs( A ) < 5e-2 )
        return dA;
      #region //Second part: correlation regarding B - Method: Bisector function ... Evaluation.2015 11 14 (....by hand ...)
      BisectorScalar BS = new BisectorScalar((double b) => 
        { cd.Assign(b); return cd.SfB1 * cd.SxB0 - cd.SfB0 * cd.SxB1; });
      BS.Eps = 0.000001;
      BS.StepNum_max = 6000;
      double
          Bmax = 70,
          Bmin = 0.2;
      // B is searched in [0.2, 70], with a tolerance of 1e-6 and at most 6000 steps; A is then
      // refitted for that B.
      B = BS.solve_FromMax(Bmin, Bmax, 50);
      cd.Assign(B);
      A = cd.SfB0 / cd.SxB0;
      // Returns the bisection error, not a residual of the fit.
      return BS.Error;

  #endregion
        }
    public int NumberOfLeastSquarePointsMin
    {
      get { return 2; }
    }
    public double A
    {
      get { return A_; }
      set { A_ = value; }
    }
    public double B
    {
      get { return B_; }
      set { B_ = value; }
    }
    public double Fct(double x, int j)
    {
      if (j < 0) return double.NaN;
      switch (j)
      {
        case 0: return x + A_ * x * Math.Pow((1 - x), B_);
        case 1: return 1 + A_ * Math.Pow((1 - x), B_ - 1) * (1 - (B_ + 1) * x);
        // Uses B - 2 in the exponent; with B < 2 this term is infinite at x = 1.
        case 2: return -A_ * B_ * Math.Pow(1 - x, B_ - 2) * (2 - (B_ + 1) * x);
        default:
          double Product = B_;
          // Product is B (B - 1) ... (B - (j - 2)), so for j = 3 it is B (B - 1).
          for (int i = 1; i < j - 1; i++)
            Product *= B_ - i;
          return (j % 2 == 0 ? -A_ : A_) * Product * Math.Pow(1 - x, B_ - j) * (j - (B_ + 1) * x);
      }
    }
    public double Fct(double x)
    {
      return x + A_ * x * Math.Pow((1 - x), B_);
    }

    public double[] Fcts(double x, int jMax)
    {
      if (jMax < 0) return new double[] { };
      var Res = new double[jMax + 1];
      for (int j = 0; j <= jMax; j++)
        Res[j] = Fct(x, j);
      return Res;
    }

    #region // Correlation data private class
    private class CorrelationData
    {
      public double B;
      public double[] x, F;  // Measured data
      //
      public double SfB0, SfB1, // Sum (fx - x) * x ^a*(1-x)^b
                    SxB0, SxB1; // Sum x ^2a*(1-x)^2b
      //
      public void Assign(double[] x, double[] F)
      {
        if (x.Length != F.Length) throw new Exception("CorrelationData.Assign: Array size mismatch, x.Length = " + x.Length.ToString() + ", F.Length = " + F.Length.ToString() + ".");
        this.x = x; this.F = F; B = double.NaN;
        return;
      }
      public void Assign(double B, double[] x, double[] F) { Assign(x, F); Assign(B); }
      public void Assign(double B) // Evaluations with Excel dated: 2015 11 14
      { // We leave out all constant terms independent at 1/a and pass from an maximum to a minimum evaluation
        // A repeated call with the same B keeps the cached sums. B is reset to NaN in Assign(x,
        // F), and NaN never compares equal, so new data always forces a recalculation.
        if (B == this.B) return; this.B = B;
        SfB0 = SfB1 = SxB0 = SxB1 =  0;
        for (int j = 0; j < x.Length; j++)
        {
          double xj = x[j], fx = F[j], n, d, one_m_x = 1 - xj;
          if (one_m_x == 0) continue;
          // n = (1 - x)^(B - 1) and d = (1 - x)^B, so SfB0 / SxB0 is the least-squares A for
          // exponent B.
          n = Math.Pow(1 - xj, B - 1); d = n * one_m_x;
          SfB0 += (fx - xj) * xj * d;
          SfB1 += (fx - xj) * xj * n;
          SxB0 += xj * xj * d * d;
          SxB1 += xj * xj * d * n;
        }
      }
    }

    #endregion
    #region IDifferentiableScalarFunctionLeastSquare Members


    #endregion

    #region IInvertibleScalarFunction Members

    public int NumDiffMax { get { return 2; } }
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
            return new DifferentiableScalarFunction_InverseBisection(this, new RangeScalar(0, 1)); }
    }
    #endregion
    #region ICloneable Members

    public virtual object Clone()
    {
      return new DifferentiableScalarFunction_Transformation01_DoublePowerLinear(this);
    }
    public override string ToString()
    {
      return base.ToString() + ".A=" + A.ToString() + ".B=" + B.ToString();
    }
    #endregion
  }
}
