/*
 * Models F(x) = A + B exp(C x) with derivatives of any order, parameter arrays for A, B and C, and
 * an inverse built from a logarithm function. The least-squares fit bisects for C over a private
 * CorrelationData cache of exponentially weighted sums. At that C it solves the linear normal
 * equations for B and then A. The A, B and C setters only store their value; Range is independent
 * of them.
 */
using System;
using System.Drawing;
using System.Linq;

using Basics;

namespace Numerics
{
  [System.ComponentModel.DisplayName("exponential")]
  public class DifferentiableScalarFunction_Exp : ObjectParameterized, IDifferentiableScalarFunction, IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction, IParameterizedObject
  {
    //fields ...
    private const int DoubleLength_ = 3; //A_, B_, C_
    private double A_;
    private double B_;
    private double C_;

    /// <summary>
    /// Active flags default to false, while the range defaults to unbounded.
    /// </summary>
    private bool[] Active_ = new bool[DoubleLength_];//all false
    private IRangeScalar Range_ = RangeScalar.NegInf2PosInf;

    //Constructors ...
    public DifferentiableScalarFunction_Exp() { }
    public DifferentiableScalarFunction_Exp(DifferentiableScalarFunction_Exp From) : base(From) //copy constructor
    {
      this.Range = (From.Range as ICloneable).Clone() as IRangeScalar;
      this.A_ = From.A_;
      this.B_ = From.B_;
      this.C_ = From.C_;
      this.Active_ = (bool[])From.Active_.Clone();
    }
    public DifferentiableScalarFunction_Exp(double[] x, double[] F_x) : this()
    {
      AssignLeastSquareCoeff(x, F_x);
    }

    //IRecurSerializable ...
    public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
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
      // C0 is 1 over the Max of x's ToRangeAbs range and seeds the cached sums before the search.
      return this.AssignLeastSquareCoeff(x, F, 1 / x.ToRangeAbs().Max);
    }
    public double AssignLeastSquareCoeff(double[] x, double[] F, double C0)
    {
      CorrelationData cd;
      BisectorScalar fc;
      double sx, sx2, sxf, n, a;

      if (x.Length != F.Length)
      {
        ExceptionRequest
        (
          "DifferentiableScalarFunction_Exp.AssignLeastSquareCoeff: Array size mismatch, x.Length = " + x.Length.ToString() + ", F_x.Length= " + F.Length.ToString() + "."
        )
        ;
        // Reached only if ExceptionRequest returns; all three parameters become NaN.
        A = double.NaN;
        B = double.NaN;
        C = double.NaN;
        return double.NaN;
      }

      cd = new CorrelationData();
      cd.Assign(C0, x, F);
      // The expression is sum_0·det·(Σe^{cx}Fx − A·Σe^{cx}x − B·Σe^{2cx}x), with A and B solving
      // the linear normal equations at c and det = sum_0·sum_2c − sum_c²; its root makes the
      // squared residual stationary in C.
      fc = new BisectorScalar(c => //is an emprical solution
      {
        cd.Assign(c);
        return
        (
          -cd.sum_0 * cd.sum_c * cd.sum_c * cd.sum_c_fx
          - cd.sum_0 * cd.sum_f * cd.sum_c_x * cd.sum_2c
          + cd.sum_0 * cd.sum_0 * cd.sum_c_fx * cd.sum_2c
          + cd.sum_0 * cd.sum_f * cd.sum_c * cd.sum_2c_x
          + cd.sum_0 * cd.sum_c * cd.sum_c_x * cd.sum_c_f
          - cd.sum_0 * cd.sum_0 * cd.sum_c_f * cd.sum_2c_x
        )
        ;
      });
      fc.Eps = 1e-7;
      fc.StepNum_max = 6000;
      
      sx = 0;
      sx2 = 0;
      sxf = 0;
      for (int j = 0; j < x.Length; j++)
      {
        sx += x[j];
        sx2 += x[j] * x[j];
        sxf += x[j] * F[j];
      }
      
      // n is the slope of a straight-line fit of F on x; its sign selects the bracket for C, e.g.
      // F falling with x searches C in [-20, -0.00015].
      n = (cd.sum_f * sx - sxf * cd.sum_0) / (sx * sx - cd.sum_0 * sx2);
      if (n < 0)
        this.C = fc.solve_FromMax(-20, -0.00015, 20);
      else if (n > 0)
        this.C = fc.solve_FromMin(0.00015, 20, 20);
      else
        this.C = fc.solve(-1, 1);
      
      cd.Assign(C);
      // B can come from the A-eliminated normal equation or from the C-stationarity equation; a >
      // 0 means the first denominator has the larger magnitude, so the division with the larger
      // denominator is used.
      a = (Math.Abs(cd.sum_c * cd.sum_c - cd.sum_0 * cd.sum_2c) - Math.Abs(cd.sum_c * cd.sum_c_x - cd.sum_0 * cd.sum_2c_x));
      if ( a > 0 ) //a has its sign to be positiv or negative
        this.B = (cd.sum_f * cd.sum_c - cd.sum_0 * cd.sum_c_f) / (cd.sum_c * cd.sum_c - cd.sum_0 * cd.sum_2c);
      else
        this.B = (cd.sum_f * cd.sum_c_x - cd.sum_0 * cd.sum_c_fx) / (cd.sum_c * cd.sum_c_x - cd.sum_0 * cd.sum_2c_x);
      
      // A follows from the first normal equation, A·n + B·Σe^{cx} = ΣF.
      this.A = (cd.sum_f - B * cd.sum_c) / cd.sum_0;
      return fc.Error;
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
      }
    }

    //IDifferentiableScalarFunction ...
    public double Fct(double x, int j)
    {
      double A;
      // The local A holds B·exp(C x); the constant A_ appears only in the value, and every
      // derivative j ≥ 1 is C^j·B·exp(C x).
      A = B_ * Math.Exp(C_ * x);
      switch (j)
      {
        case 0:
          return A_ + A;
        case 1:
          return A * C_;
        case 2:
          return A * C_ * C_;
        case 3:
          return A * C_ * C_ * C_;
        default:
          return A * Math.Pow(C_, j);
      }
    }
    public double Fct(double x)
    {
      return A_ + B_ * Math.Exp(C_ * x);
    }
    public double[] Fcts(double x, int jMax)
    {
      double[] Fct_ = null;
      double E, A;

      if (jMax < 0)
        return new double[0];
      else
      {
        Fct_ = new double[jMax + 1];
        A = B_ * Math.Exp(C_ * x);
        E = C_;
        // E starts at C, so jMax = 2 gives {A + B e^{Cx}, C·B e^{Cx}, C²·B e^{Cx}}.
        Fct_[0] = A_ + A;
        for (int j = 1; j <= jMax; j++)
        {
          Fct_[j] = E * A;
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
        // Stores a new RangeScalar constructed from value rather than the object passed in.
        Range_ = new RangeScalar(value);
      }
    }
    public IDifferentiableScalarFunction Inverse
    {
      get
      {
        // Solving F = A + B exp(C x) for x gives x = −ln(B)/C + ln(F − A)/C, and these three
        // coefficients go to the logarithm function.
        return
        new DifferentiableScalarFunction_Ln()
        {
          A = -Math.Log(B) / C,
          B = 1 / C,
          C = -A,
          Range = Range.Map(Fct, 2)
        }
        ;
      }
    }

    //ICloneable ...
    public virtual object Clone()
    {
      return new DifferentiableScalarFunction_Exp(this);
    }

    double[] IParameterizedObject.DoubleData
    {
      get
      {
        return new double[] {
          A_,
          B_,
          C_
        };
      }
      set
      {
        if (value == null)
          ExceptionRequest(GetType().Name + ".set_DoubleData: Value cannot be null.");
        else if (value.Length != DoubleLength_)
          ExceptionRequest(GetType().Name + ".set_DoubleData: Size mismatch, value.Length = " + value.Length.ToString() + ", expected Lenth = " + DoubleLength_.ToString() + ".");
        else
        {
          // The values are written straight to the fields; a null or wrong-length array only calls
          // ExceptionRequest and leaves them unchanged.
          A_ = value[0];
          B_ = value[1];
          C_ = value[2];
        }
      }
    }
    bool[] IParameterizedObject.DoubleActive
    {
      get
      {
        return Active_;
      }
      set
      {
        if (value == null)
          ExceptionRequest(GetType().Name + ".set_DoubleActive: Value cannot be null.");
        else if (value.Length != DoubleLength_)
          ExceptionRequest(GetType().Name + ".set_DoubleActive: Parameter array size mismatch, value.Length = " + value.Length.ToString() + ", expected length = " + DoubleLength_.ToString() + ".");
        else
          Active_ = value;
      }
    }
    string[] IParameterizedObject.DoubleName
    {
      get
      {
        return new string[]
        {
          "A", 
          "B", 
          "C"
        };
      }
    }
    string[] IParameterizedObject.DoubleDataDescription
    {
      get
      {
        return new string[]
        {
          "Parameter A\nF( x ) = A + B exp(C * x)",
          "Parameter B\nF( x ) = A + B exp(C * x)",
          "Parameter C\nF( x ) = A + B exp(C * x)"
        };
      }
    }
    IUnitId[] IParameterizedObject.DoubleUnitId
    {
      get
      {
        return
        (
          new IUnitId[DoubleLength_].AssignConst(UnitId.NoneSiOnly)
        );
      }
    }
    IRangeScalar[] IParameterizedObject.DoubleRange
    {
      get
      {
        return
        (
          new IRangeScalar[] {
            RangeScalar.NegInf2PosInf,
            RangeScalar.NegInf2PosInf,
            RangeScalar.NegInf2PosInf
          }
        )
        ;
      }
    }
    int IParameterizedObject.DoubleLength
    {
      get
      {
        return DoubleLength_;
      }
    }
    void IParameterizedObject.DataDefault()
    {
      // With A and B zero, F is identically zero.
      A_ = 0;
      B_ = 0;
      C_ = 0;
    }

    //class CorrelationData ...
    private class CorrelationData
    {
      /// <summary>
      /// Exponent rate at which the sums were last computed.
      /// </summary>
      public double c;
      public double[] x, F;

      /// <summary>
      /// sum_c* are sums of e^{cx} times the named factor, sum_2c* use e^{2cx}, and the __dc fields
      /// are their derivatives with respect to c.
      /// </summary>
      public double sum_0,
        sum_f,
        sum_c,
        sum_c_f,
        sum_c_x,
        sum_c_x2,
        sum_c_fx,
        sum_c_fx2,
        sum_2c,
        sum_2c_x,
        sum_2c_x2,
        sum_c__dc,
        sum_2c__dc,
        sum_c_f__dc,
        sum_c_x__dc,
        sum_c_fx__dc,
        sum_2c_x__dc
        ;

     
      public void Assign(double c, double[] x, double[] F)
      {
        if (x.Length != F.Length)
          throw new Exception("CorrelationData.Assign: Array size mismatch, x.Length = " + x.Length.ToString() + ", F.Length = " + F.Length.ToString() + ".");

        this.x = x;
        this.F = F;
        // sum_0 is the sample count and sum_f the plain sum of F; neither depends on c, so both
        // are computed once per data set.
        sum_0 = x.Length;
        sum_f = 0;
        for (int j = 0; j < F.Length; j++)
          sum_f += F[j];
        // Setting NaN makes the following Assign(c) always run, because NaN never compares equal
        // to c.
        this.c = double.NaN;
        Assign(c);
      }
      public void Assign(double c)
      {
        double ck, ck2, Fk, xk, yk, zk;

        if (c == this.c)
          return;
        this.c = c;

        sum_c = 0;
        sum_c_f = 0;
        sum_c_x = 0;
        sum_c_x2 = 0;
        sum_c_fx = 0;
        sum_c_fx2 = 0;
        sum_2c = 0;
        sum_2c_x = 0;
        sum_2c_x2 = 0;
        

        for (int j = 0; j < x.Length; j++)
        {
          Fk = F[j];
          xk = x[j];
          zk = xk * xk;
          yk = Fk * xk;
          ck = Math.Exp(c * xk);
          ck2 = ck * ck;
          sum_c += ck;
          sum_c_f += ck * Fk;
          sum_c_fx += ck * yk;
          sum_c_fx2 += ck * Fk * zk;
          sum_c_x += ck * xk;
          sum_c_x2 += ck * zk;
          sum_2c += ck2;
          sum_2c_x += ck2 * xk;
          sum_2c_x2 += ck2 * zk;
        }

        // derivativs
        sum_c__dc = sum_c_x;
        // Differentiating e^{cx} in c gives x·e^{cx} and e^{2cx} gives 2x·e^{2cx}, so each
        // derivative is an existing sum with one more power of x.
        sum_2c__dc = 2 * sum_2c_x;
        sum_c_f__dc = sum_c_fx;
        sum_c_x__dc = sum_c_x2;
        sum_c_fx__dc = sum_c_fx2;
        sum_2c_x__dc = 2 * sum_2c_x2;
      }
    }
  }
}
