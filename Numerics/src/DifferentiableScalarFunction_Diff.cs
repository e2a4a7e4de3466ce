/*
 * Represents the pointwise difference f1 − f2 of two functions; values, derivatives,
 * differentiability limit and range each combine both operands.
 */
using System;
using System.Linq;

using Basics;

namespace Numerics
{
  /// <summary>
  /// Function f2 subtracted from function f1 as is in f1.Fct(x) - f2.Fct(x) and the like. 
  /// </summary>
  public class DifferentiableScalarFunction_Diff : IDifferentiableScalarFunction
  {
    //constructors ...
    public DifferentiableScalarFunction_Diff(IDifferentiableScalarFunction f1, IDifferentiableScalarFunction f2)
    {
      this.f1 = f1;
      this.f2 = f2;
    }
    public DifferentiableScalarFunction_Diff(DifferentiableScalarFunction_Diff From)
    {
      // The copy shares f1 and f2 with its source, so changing either operand affects both
      // objects.
      this.f1 = From.f1;
      this.f2 = From.f2;
    }
    //IDifferentiableScalarFunction ...
    public double Fct(double x)
    {
      return f1.Fct(x) - f2.Fct(x);
    }
    public double Fct(double x, int j)
    {
      return f1.Fct(x, j) - f2.Fct(x, j);
    }
    public double[] Fcts(double x, int jMax)
    {
      double[] F1 = f1.Fcts(x, jMax);
      double[] F2 = f2.Fcts(x, jMax);
      // If the arrays differ in length, only the common prefix is subtracted and any extra entries
      // of F1 stay unchanged.
      int Len = Math.Min(F1.Length, F2.Length);
      for (int j = 0; j < Len; j++)
        F1[j] -= F2[j];
      return F1;
    }
    public int NumDiffMax
    {
      get
      {
        // Differentiable only as often as the less differentiable operand.
        return Math.Min(f1.NumDiffMax, f2.NumDiffMax);
      }
    }
    public IRangeScalar Range
    {
      get
      {
        IRangeScalar Range1 = f1.Range;
        IRangeScalar Range2 = f2.Range;

        // The range is the intersection of both ranges, and the setter ignores assignments.
        return new RangeScalar(Math.Max(Range1.Min, Range2.Min), Math.Min(Range1.Max, Range2.Max));
      }
      set
      { }
    }

    private IDifferentiableScalarFunction f1;
    private IDifferentiableScalarFunction f2;

    //ICloneable ...
    public object Clone()
    {
      return new DifferentiableScalarFunction_Diff(this);
    }
  }

}
