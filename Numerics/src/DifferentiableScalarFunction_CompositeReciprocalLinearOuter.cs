/*
 * Combines a reciprocal-linear outer function with an invertible inner function f, so F(x) is the
 * outer function evaluated at f(x). The outer function is held by the base composite and also kept
 * in a typed field, through which A, B and C are read and written. Each constructor and
 * deserialization must refresh that field after the base has set its outer function. Fitting keeps
 * f fixed and fits only the outer coefficients to the f-mapped samples. Parameter arrays list A, B
 * and C first, then append the inner function's parameters in its own order.
 */
using System;
using System.Drawing;
using System.Linq;

using Basics;

namespace Numerics
{
  public class DifferentiableScalarFunction_CompositeReciprocalLinearOuter : DifferentiableScalarFunction_Composite, IInvertibleScalarFunction, IDifferentiableScalarFunctionLeastSquare, IParameterizedObject
  {
    /// <summary>
    /// Count of own parameters; the inner function's entries start at this index in every combined
    /// parameter array.
    /// </summary>
    private const int DoubleLength_ = 3; //A, B, C

    /// <summary>
    /// Typed view of the base's outer function; A, B, C and the fit all go through it, so it must
    /// refer to the same object the base evaluates.
    /// </summary>
    private DifferentiableScalarFunction_ReciprocalLinear FctOuter_ReciprocalLinear;
    /// <summary>
    /// Active flags for A, B and C only, all true by default; the inner function keeps its own
    /// flags.
    /// </summary>
    private bool[] Active_ = new bool[DoubleLength_].AssignConst(true);

    //Constructors ...
    protected DifferentiableScalarFunction_CompositeReciprocalLinearOuter() { }
    /// <summary>
    /// Builds the outer function from A, B and C and passes it to the base together with the inner
    /// function.
    /// </summary>
    public DifferentiableScalarFunction_CompositeReciprocalLinearOuter(IInvertibleScalarFunction Finner, double A, double B, double C) : 
      base
      (
      new DifferentiableScalarFunction_ReciprocalLinear() {A = A, B = B, C = C },
      Finner
      )
    {
      // The base exposes the outer function through its general type; the cast recovers the
      // concrete type needed for parameter access.
      this.FctOuter_ReciprocalLinear = this.FctOuter as DifferentiableScalarFunction_ReciprocalLinear;
    }
    public DifferentiableScalarFunction_CompositeReciprocalLinearOuter(DifferentiableScalarFunction_CompositeReciprocalLinearOuter From) : base(From)
    {
      // The typed reference points to the outer function held by the copied base, so A, B and C
      // reach the function this instance evaluates.
      this.FctOuter_ReciprocalLinear = this.FctOuter as DifferentiableScalarFunction_ReciprocalLinear;
      this.Active_ = From.Active_.CloneSmart();
    }
    //AssignLeastSquareCoeff ...
    public DifferentiableScalarFunction_CompositeReciprocalLinearOuter(IInvertibleScalarFunction Finner, double[] x, double[] F) : this(Finner, 0, 0, 0)
    {
      // Starts from A = B = C = 0 and replaces them by the least-squares fit; the inner function
      // keeps its parameters.
      this.AssignLeastSquareCoeff(x, F);
    }

    public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      base.SetObjectData(prefix, info, context);
      // After the base has read its state, the typed alias is fetched again so that A, B and C act
      // on the outer function the base now holds.
      this.FctOuter_ReciprocalLinear = FctOuter as DifferentiableScalarFunction_ReciprocalLinear;
    }

    /// <summary>
    /// Needs the inner function's inverse to be invertible itself; the new function's range is this
    /// function's range mapped through Fct.
    /// </summary>
    public virtual IDifferentiableScalarFunction Inverse
    {
      get
      {
        // Solving F = A + B / (f(x) - C) for x gives x = f^-1(C + B / (F - A)), the
        // reciprocal-linear function with A and C swapped applied inside f's inverse.
        return new DifferentiableScalarFunction_CompositeReciprocalLinearInner
        (
          (this.FctInner as IInvertibleScalarFunction).Inverse as IInvertibleScalarFunction,
          this.C, this.B, this.A
        )
        {
          Range = Range.Map(Fct)
        }
        ;
      }
    }
    /// <summary>
    /// Maps each x through the inner function and then fits the outer
    /// reciprocal-linear function against F; the error of that fit is returned.
    /// </summary>
    public virtual double AssignLeastSquareCoeff(double[] x, double[] F)
    {
      // The inner function is evaluated once per sample, e.g. with f(x) = x² the samples x = {1,
      // 2, 3} are fitted as {1, 4, 9}; only A, B and C change.
      Func<double, double> FctInner_Fct = this.FctInner.Fct;
      
      return FctOuter_ReciprocalLinear.AssignLeastSquareCoeff(x.Convert(dx => FctInner_Fct(dx)), F);
    }
    public virtual int NumberOfLeastSquarePointsMin
    {
      get
      {
        // The minimum point count is the outer function's, because the inner function is not
        // fitted.
        return FctOuter_ReciprocalLinear.NumberOfLeastSquarePointsMin;
      }
    }
    public virtual double A
    {
      get
      {
        return FctOuter_ReciprocalLinear.A;
      }
      set
      {
        FctOuter_ReciprocalLinear.A = value;
      }
    }
    public virtual double B
    {
      get
      {
        return FctOuter_ReciprocalLinear.B;
      }
      set
      {
        FctOuter_ReciprocalLinear.B = value;
      }
    }
    public virtual double C
    {
      get
      {
        return FctOuter_ReciprocalLinear.C;
      }
      set
      {
        FctOuter_ReciprocalLinear.C = value;
      }
    }

    /// <summary>
    /// Own values come first, then the inner function's; with a two-parameter inner function the
    /// array is [A, B, C, p0, p1].
    /// </summary>
    double[] IParameterizedObject.DoubleData
    {
      get
      {
        return
        (
          new double[] { A, B, C}
        )
        .Append
        (
          (this.FctInner as IParameterizedObject).DoubleData
        )
        ;
      }
      set
      {
        if (value == null)
          ExceptionRequest(GetType().Name + ".set_DoubleData: Value cannot be null.");
        else if (value.Length != DoubleLength)
          ExceptionRequest(GetType().Name + ".set_DoubleData: Size mismatch, value.Length = " + value.Length.ToString() + ", expected Lenth = " + DoubleLength.ToString() + ".");
        else
        {
          // Entries 0 to 2 go to the outer function; the rest, starting at DoubleLength_, is cut
          // to the inner function's length and passed on.
          A = value[0];
          B = value[1];
          C = value[2];
          (this.FctInner as IParameterizedObject).DoubleData = value.Section(DoubleLength_, (this.FctInner as IParameterizedObject).DoubleLength);
        }
      }
    }
    /// <summary>
    /// Same layout as DoubleData: three own flags followed by the inner function's flags.
    /// </summary>
    bool[] IParameterizedObject.DoubleActive
    {
      get
      {
        return
        Active_
        .Append
        (
          (this.FctInner as IParameterizedObject).DoubleActive 
        )
        ;
      }
      set
      {
        if (value == null)
          ExceptionRequest(GetType().Name + ".set_DoubleActive: Value cannot be null.");
        else if (value.Length != DoubleLength)
          ExceptionRequest(GetType().Name + ".set_DoubleActive: Parameter array size mismatch, value.Length = " + value.Length.ToString() + ", expected length = " + DoubleLength.ToString() + ".");
        else
        {
          // Keeps the first three entries as own active flags.
          Active_ = value.Section(0, DoubleLength_);
          (this.FctInner as IParameterizedObject).DoubleActive = value.Section(DoubleLength_, (this.FctInner as IParameterizedObject).DoubleLength);
        }
      }
    }
    string[] IParameterizedObject.DoubleName
    {
      get
      {
        return
        (
          new string[] { "A", "B", "C" }
        )
        .Append
        (
          (this.FctInner as IParameterizedObject).DoubleName
        )
        ;
      }
    }
    string[] IParameterizedObject.DoubleDataDescription
    {
      get
      {
        return
        (
          new string[]
          {
            "Parameter A\nF( x ) = A + B /( f( x ) + C)",
            "Parameter B\nF( x ) = A + B /( f( x ) + C)",
            "Parameter C\nF( x ) = A + B /( f( x ) + C)"
          }
        )
        .Append
        (
          (this.FctInner as IParameterizedObject).DoubleDataDescription
        )
        ;
      }
    }
    IUnitId[] IParameterizedObject.DoubleUnitId
    {
      get
      {
        return
        (
          new IUnitId[DoubleLength_].AssignConst(UnitId.NoneSiOnly)
        )
        .Append
        (
          (this.FctInner as IParameterizedObject).DoubleUnitId
        )
        ;
      }
    }
    IRangeScalar[] IParameterizedObject.DoubleRange
    {
      get
      {
        return
        (
          new IRangeScalar[] { RangeScalar.NegInf2PosInf, RangeScalar.NegInf2PosInf, RangeScalar.NegInf2PosInf }
        )
        .Append
        (
          (this.FctInner as IParameterizedObject).DoubleRange
        )
        ;
      }
    }
    int IParameterizedObject.DoubleLength
    {
      get
      {
        // Three plus the inner parameter count, matching the concatenated arrays above.
        return DoubleLength_ + (this.FctInner as IParameterizedObject).DoubleLength;
      }
    }
    void IParameterizedObject.DataDefault()
    {
      // Resets the own parameters to 1 and delegates the inner defaults; active flags are left as
      // they are.
      A = 1;
      B = 1;
      C = 1;
      (this.FctInner as IParameterizedObject).DataDefault();
    }
    public override object Clone()
    {
      return new DifferentiableScalarFunction_CompositeReciprocalLinearOuter(this);
    }


  }
}
