/*
 * Models F(x) = A cosh(B + C x), giving values and derivatives of any order and fitting A, B and C
 * to samples. Every setter of A, B or C resets Range to RangeMax, whereas the copy constructor and
 * deserialization write the fields directly and keep the stored range. The fit scales the samples
 * and searches a scale factor with a bisector over a private CorrelationData cache of sums. It
 * then takes B and C from a linear regression of arccosh values at that factor.
 */
using System;

using Basics;

namespace Numerics
{
  /// <summary>
  /// F( x ) = A cosh( B + C x ) = 0.5 A exp( B + C x) + 0.5 A exp( -B - C x )
  /// </summary>
  public class DifferentiableScalarFunction_Cosh : ObjectParameterized, IDifferentiableScalarFunction, IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction
  {
    //fields ...
    private IRangeScalar Range_;
    private double A_;
    private double B_;
    private double C_;

    //constructors ...
    public DifferentiableScalarFunction_Cosh()
    {
      A_ = 1;
      // B and C go through their setters, so Range is set to RangeMax; the default is plain
      // cosh(x).
      B = 0;
      C = 1;
    }
    public DifferentiableScalarFunction_Cosh(DifferentiableScalarFunction_Cosh From) : base(From)
    {
      // Fields are copied directly rather than through the setters, which would replace the copied
      // range.
      Range = From.Range.CloneSmart();
      A_ = From.A_;
      B_ = From.B_;
      C_ = From.C_;
    }
    public DifferentiableScalarFunction_Cosh(double[] x, double[] F_x) : this()
    {
      this.AssignLeastSquareCoeff(x, F_x);
    }
    //IRecurSerializable ...
    public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      // Keys are prefix_0 for the base and prefix_1 to prefix_4 for A, B, C and Range;
      // SetObjectData must read the same keys.
      prefix += "_"; 
      base.GetObjectData(prefix + (0).ToString(), info, context);
      info.AddValue(prefix + (1).ToString(), A_);
      info.AddValue(prefix + (2).ToString(), B_);
      info.AddValue(prefix + (3).ToString(), C_);
      info.AddValue(prefix + (4).ToString(), Range_);
      
    }
    public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_";
      base.SetObjectData(prefix + (0).ToString(), info, context);
      A_ = info.GetDouble(prefix + (1).ToString());
      B_ = info.GetDouble(prefix + (2).ToString());
      C_ = info.GetDouble(prefix + (3).ToString());
      Range_ = info.GetValue(prefix + (4).ToString(), typeof(IRangeScalar)) as IRangeScalar;
    }

    //IDifferentiableScalarFunctionLeastSquare ...
    public double AssignLeastSquareCoeff(double[] x, double[] F)
    {
      double x_max, F_max;
      IRangeScalar Fct_range;
      double[] ax, aF;
      double FaRatio;
      BisectorScalar b;
      double a0, amax;

      if (x.Length != F.Length)
      {
        ExceptionRequest
        (
          "DifferentiableScalarFunction_Cosh.AssignLeastSquareCoeff: Array size mismatch, x.Length = " + x.Length.ToString() + ", F_x.Length= " + F.Length.ToString() + "."  
        )
        ;
        // Reached only if ExceptionRequest returns; NaN in A marks the failed fit.
        A = double.NaN;
        return double.NaN;
      }
      // Samples are scaled by x_max and F_max; at the end C is rescaled by x_max and A by F_max.
      Fct_range = F.ToRangeAbs();
      x_max = x.ToRangeAbs().Max;
      F_max = Fct_range.Max;
      ax = x.Convert(dx => dx / x_max);
      aF = F.Convert(dx => dx / F_max);
      // FaRatio is Min over Max of F's ToRangeAbs range and sets the lowest admissible scale
      // factor a0.
      FaRatio = Fct_range.Min / Fct_range.Max;
      CorrelationData cd = new CorrelationData();
      cd.Assign(ax, aF);
      
      // The expression equals det·Σ(Aj − B − C·xj)·Fj/√(a²Fj² − 1), with B and C the regression
      // values at a and det their shared denominator; since Fj/√(a²Fj² − 1) is d arccosh(a·Fj)/da,
      // the root makes the squared residual of the arccosh fit stationary in a.
      b = new BisectorScalar(a => //is an emprical solution
      {
        cd.Assign(a);
        return
        (
          cd.Safq * (cd.Sx0 * cd.Sx2 - cd.Sx1 * cd.Sx1)
          - cd.Sfq * (cd.Sa * cd.Sx2 - cd.Sax * cd.Sx1)
          - cd.Sxfq * (cd.Sx0 * cd.Sax - cd.Sx1 * cd.Sa)
        )
        ;
      });
      b.Eps = 1e-6;
      b.StepNum_max = 6000;
      // a0 keeps a times the smallest scaled magnitude at 1.001, so the square root inside arccosh
      // stays real; e.g. F = {2, 4, 8} gives FaRatio = 0.25, a0 = 4.004 and amax = 200.
      a0 = 1.001 / FaRatio;
      amax = 25 * F_max;
      // For small data the upper end can fall below a0: F_max = 0.05 with FaRatio = 0.5 gives a0 =
      // 2.002 and amax = 1.25, so amax becomes 50.05.
      if (amax <= a0)
        amax = 25 * a0;
      A = b.solve_FromMax(a0, amax, 50);
      // The sums are recomputed at the root; B and C are the intercept and slope of the
      // least-squares line through (ax_j, arccosh(A·aF_j)).
      cd.Assign(A);
      B = (cd.Sa * cd.Sx2 - cd.Sax * cd.Sx1) / (cd.Sx0 * cd.Sx2 - cd.Sx1 * cd.Sx1);
      C = (cd.Sx0 * cd.Sax - cd.Sx1 * cd.Sa) / (cd.Sx0 * cd.Sx2 - cd.Sx1 * cd.Sx1);

      // Dividing by x_max makes C apply to raw x, and A = F_max / a because arccosh(a·F/F_max)
      // equals arccosh(F/A).
      C /= x_max;
      A = F_max / A;
      return b.Error;
    }
    public int NumberOfLeastSquarePointsMin
    {
      get
      {
        return 3;
      }
    }

    //Data ...
    public double A
    {
      get
      {
        return A_;
      }
      set
      {
        A_ = value;
        // Any parameter change discards the current range and widens it to RangeMax.
        Range = RangeMax;
      }
    }
    public double B
    {
      get
      {
        return B_;
      }
      set
      {
        B_ = value;
        Range = RangeMax;
      }
    }
    public double C
    {
      get
      {
        return C_;
      }
      set
      {
        C_ = value;
        Range = RangeMax;
      }
    }

    //IDifferentiableScalarFunction ...
    public double Fct(double x, int j)
    {
      if (j < 0)
        return double.NaN;

      switch (j)
      {
        case 0:
          // Derivative j is A·C^j times cosh for even j and times sinh for odd j; the cases up to
          // 4 avoid Math.Pow.
          return A_ * Math.Cosh(B_ + C_ * x);
        case 1:
          return A_ * C_ * Math.Sinh(B_ + C_ * x);
        case 2:
          return A_ * C_ * C_ * Math.Cosh(B_ + C_ * x);
        case 3:
          return A_ * C_ * C_ * C_ * Math.Sinh(B_ + C_ * x);
        case 4:
          return A_ * C_ * C_ * C_ * C_ * Math.Cosh(B_ + C_ * x);
        default:
          return A_ * Math.Pow(C_, j) * (j % 2 == 0 ? Math.Cosh(B_ + C_ * x) : Math.Sinh(B_ + C_ * x));
      }
    }
    public double Fct(double x)
    {
      return A_ * Math.Cosh(B_ + C_ * x);
    }
    public double[] Fcts(double x, int jMax)
    {
      double[] Fct_ = null;
      double Sinh, Cosh;
      double E;

      if (jMax < 0)
        return new double[0];
      else
      {
        Fct_ = new double[jMax + 1];
        // Sinh and cosh are computed once and E runs through C^0, C^1, …; jMax = 2 gives {A cosh
        // u, A C sinh u, A C² cosh u} with u = B + C x.
        Sinh = (A_ * Math.Sinh(B_ + C_ * x));
        Cosh = (A_ * Math.Cosh(B_ + C_ * x));
        E = 1;
        for (int j = 0; j < Fct_.Length; j++)
        {
          Fct_[j] = E * (j % 2 == 0 ? Cosh : Sinh);
          E *= C_;
        }
      }
      return Fct_;
    }
    public int NumDiffMax
    {
      get
      {
        return int.MaxValue;
      }
    }
    public IRangeScalar Range
    {
      get
      {
        return Range_;
      }
      set
      {
        // Any assigned range is clipped to RangeMax.
        Range_ = value.Restrict(RangeMax);
      }
    }
    public IRangeScalar RangeMax
    {
      get
      {
        // Symmetric interval of plus and minus the natural log of the constant.
        double LnFltMax = Math.Log(1.7797162035136925e+308);
        return new RangeScalar(-LnFltMax, LnFltMax);
      }
    }
    public IDifferentiableScalarFunction Inverse
    {
      get
      {
        // With A or C equal to zero the function is constant and has no inverse.
        if (A_ == 0 || C_ == 0)
          return null;
        
        return new DifferentiableScalarFunction_Inverse(this);
      }
    }

    //ICloneable ...
    public virtual object Clone()
    {
      return new DifferentiableScalarFunction_Cosh(this);
    }

    public override string ToString()
    {
      return base.ToString() + ".A=" + A.ToString() + ".B=" + B.ToString() + ".C=" + C.ToString();
    }

    //class CorrelationData ...
    private class CorrelationData
    {
      /// <summary>
      /// Scale factor at which the sums were last computed; NaN forces the next computation.
      /// </summary>
      public double A;
      public double[] x, F;

      /// <summary>
      /// Sx* are power sums of x, Sa and Sax are sums of arccosh(A·F) alone and times x, and the
      /// *fq sums carry the weight F/√(A²F² − 1).
      /// </summary>
      public double Sx0, Sx1, Sx2,
        Sa, Sax, 
        Sfq, Safq, Sxfq
        ;

      public void Assign(double[] x, double[] F)
      {
        if (x.Length != F.Length)
          throw new Exception("CorrelationData.Assign: Array size mismatch, x.Length = " + x.Length.ToString() + ", F.Length = " + F.Length.ToString() + ".");

        this.x = x;
        this.F = F;
        this.Sx0 = x.Length;
        this.Sx1 = 0;
        this.Sx2 = 0;
        foreach (double xj in x)
        {
          Sx1 += xj;
          Sx2 += xj * xj;
        }
        this.A = double.NaN;
      }
      public void Assign(double A, double[] x, double[] F)
      {
        this.Assign(x, F);
        this.Assign(A);
      }
      public void Assign(double A)
      {
        double A2, aj, Fj, FTj, Aj;

        // Skips the loop when A is unchanged; Assign(x, F) sets A to NaN, which never compares
        // equal, so the first call always computes.
        if (A == this.A)
          return;
        this.A = A;

        Sa = 0;
        Sax = 0;
        Sfq = 0;
        Safq = 0;
        Sxfq = 0;
        A2 = A * A;
        for (int j = 0; j < x.Length; j++)
        {
          aj = x[j];
          Fj = F[j];
          // Aj = ln(A·Fj + √(A²Fj² − 1)) is arccosh(A·Fj), real only when |A·Fj| ≥ 1.
          FTj = Math.Sqrt(A2 * Fj * Fj - 1);
          Aj = Math.Log(A * Fj + FTj); //A in his own
          Sa += Aj;
          Sax += Aj * aj;
          Sfq += Fj / FTj;
          Safq += Aj * Fj / FTj;
          Sxfq += aj * Fj / FTj;
        }
      }
    }
  }
}
