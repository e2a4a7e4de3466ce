/*
 * Models the fixed function exp(x) with no parameters. Every derivative equals the value, the
 * inverse is the plain logarithm function, and only the range is stored and serialized.
 */
using System;

using Basics;

namespace Numerics
{
  [System.ComponentModel.DisplayName("exponential (natural)")]
  public class DifferentiableScalarFunction_ExpPlain : ObjectParameterized, IDifferentiableScalarFunction, IInvertibleScalarFunction
  {
    //constructors ...
    public DifferentiableScalarFunction_ExpPlain() { }
    public DifferentiableScalarFunction_ExpPlain(DifferentiableScalarFunction_ExpPlain From) : base(From)
    {
      Range = (From.Range as ICloneable).Clone() as IRangeScalar;
    }
    //IRecurSerializable ...
    public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      // Key prefix_0 holds the base data and prefix_1 the range; SetObjectData reads the same
      // keys.
      prefix += "_";
      base.GetObjectData(prefix + (0).ToString(), info, context);
      info.AddValue(prefix + (1).ToString(), Range_);

    }
    public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_";
      base.SetObjectData(prefix + (0).ToString(), info, context);
      Range_ = info.GetValue(prefix + (1).ToString(), typeof(IRangeScalar)) as IRangeScalar;
    }

    //IDifferentiableScalarFunction ...
    public double Fct(double x, int j)
    {
      // Every derivative of exp is exp itself, so j does not change the result.
      return Math.Exp(x);
    }
    public double Fct(double x)
    {
      return Math.Exp(x);
    }
    public double[] Fcts(double x, int jMax)
    {
      // jMax = 2 gives three equal entries {e^x, e^x, e^x}; a negative jMax gives an empty array.
      if (jMax < 0)
        return new double[0];
      else
        return (new double[jMax + 1]).AssignConst(Math.Exp(x));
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
        Range_ = new RangeScalar(value);
      }
    }

    /// <summary>
    /// The default range is plus and minus ExponentMax, the natural log of the constant; as a
    /// static field ExponentMax is set before any instance initializer runs.
    /// </summary>
    private IRangeScalar Range_ = new RangeScalar(-ExponentMax, ExponentMax);
    static private readonly double ExponentMax = Math.Log(1.7078084781191998e+308);

    public IDifferentiableScalarFunction Inverse
    {
      get
      {
        return new DifferentiableScalarFunction_LnPlain();
      }
    }

    //ICloneable ...
    public virtual object Clone()
    {
      return new DifferentiableScalarFunction_ExpPlain(this);
    }
  }
}
