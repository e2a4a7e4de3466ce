using System;
using Basics;

namespace Numerics
/// <summary>
/// Name space for arithmetic functions: 
/// <see cref="DifferentiableScalarFunction_CompositePowerInnerScaled"/>,
/// <see cref="DifferentiableScalarFunction_CompositePowerOuter"/>,
/// <see cref="DifferentiableScalarFunction_CompositePowerOuterScaled"/>,
/// <see cref="DifferentiableScalarFunction_CompositeReciprocalLinearInner"/>,
/// </summary>
{
///
/// <summary>
/// Composite scalar function with a scaled power inner function, 
/// written using an outer <see cref="IInvertibleScalarFunction"/>. 
/// <para><em>
///   F( x ) = f( A + B x^C )
/// </em></para>
/// </summary>
public class DifferentiableScalarFunction_CompositePowerInnerScaled :
DifferentiableScalarFunction_Composite,
IInvertibleScalarFunction,
IDifferentiableScalarFunction,
ICloneable,
IDifferentiableScalarFunctionLeastSquare
{
    /// <summary>
    /// Number of own parameters A, B and C; the parameters of the outer f follow them in every
    /// Double array.
    /// </summary>
    private const int DoubleLength_ = 3;
    private const double C_max = 15;
    /// <summary>
    /// Typed view of the base FctOuter; it must be reassigned whenever the base replaces its
    /// functions, as the copy constructor and SetObjectData do.
    /// </summary>
    private IInvertibleScalarFunction FctOuter_f;
    private DifferentiableScalarFunction_PowerScaledInner FctInner_Power;

    /// <summary>
    /// Protected constructor for inheritance.
    /// </summary>
protected DifferentiableScalarFunction_CompositePowerInnerScaled() { }   // For inheritance.

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="Fouter">
    /// An invertible scalar function.
    /// </param>
    /// <param name="A">
    /// Additive Value
    /// </param>
    /// <param name="B">
    /// Scale Parameter.
    /// <para><em>
    /// F( x ) = f( A + B x^C )
    /// </em></para>
    /// </param>
    /// <param name="C">
    /// Power Value.
    /// <para><em>
    /// F( x ) = f( A + B x^C ).
    /// </em></para>
    /// </param>
public DifferentiableScalarFunction_CompositePowerInnerScaled(
 IInvertibleScalarFunction Fouter, double A, double B, double C
)
: base(
(IDifferentiableScalarFunction)Fouter, (IDifferentiableScalarFunction)new DifferentiableScalarFunction_PowerScaledInner()) {
    // Both typed fields must be set before A, B and C are assigned, because those properties write
    // straight through FctInner_Power.
    FctOuter_f = Fouter;
    FctInner_Power = FctInner as DifferentiableScalarFunction_PowerScaledInner;
    this.A = A;
    this.B = B;
    this.C = C;
}   // Constructor for a new instance. 

    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="From">
    /// The other object.
    /// </param>
public DifferentiableScalarFunction_CompositePowerInnerScaled(
 DifferentiableScalarFunction_CompositePowerInnerScaled From
) : base(From)
{
  // The base copy constructor has already copied the functions, so the typed views are taken from
  // this instance's own FctOuter and FctInner rather than from From.
  FctOuter_f = FctOuter as IInvertibleScalarFunction;
  FctInner_Power = FctInner as DifferentiableScalarFunction_PowerScaledInner;
  // The flags are cloned so that changing the active state of the copy does not change the source.
  Active_ = From.Active_.CloneSmart();
}   // Copy constructor.

    /// <summary>
    /// Least-squares constructor.
    /// </summary>
    /// <param name="Fouter">
    /// An invertible scalar function.
    /// </param>
    /// <param name="x">
    /// X data values.
    /// </param>
    /// <param name="F">
    /// F = f( x ) data values.
    /// </param>
public DifferentiableScalarFunction_CompositePowerInnerScaled(
 IInvertibleScalarFunction Fouter, double[ ] x, double[ ] F
) : this(Fouter, 0, 1, 1)
{
  // Starts from A = 0, B = 1, C = 1, the identity inner function x, and then fits. F is passed
  // through the inverse of f, so the fit runs on f^-1(F) = A + B x^C.
  AssignLeastSquareCoeff(x, F);
}    // Linear least-squares regression constructor.

/// <summary>
/// Internal values.
/// </summary>
bool[ ] Active_ = new bool[ DoubleLength_ ].AssignConst(true);

/// <summary>
/// Documentation - write to information.
/// </summary>
/// <param name="prefix">
/// A string prefix printed befor each line.
/// </param>
/// <param name="info">
/// Object which stores documentary information about C<this>O. Passed by reference.
/// </param>
/// <param name="context">
/// Context for recurrent serialization. Passed by reference.
/// </param>
    public override void SetObjectData(
    string prefix, ISerializationInfo info,
                   IStreamingContext context )
    {
      // The base restores FctOuter and FctInner, after which the cached typed references would
      // point at the old objects, so they are re-read here.
      base.SetObjectData(prefix, info, context);
    FctOuter_f = FctOuter as IInvertibleScalarFunction;
    FctInner_Power = FctInner as DifferentiableScalarFunction_PowerScaledInner;
    } ///< method>

/// <summary>
/// Inverse or null
/// </summary>
public virtual IDifferentiableScalarFunction Inverse
{ get {
    // With B = 0 or C = 0 the inner A + B x^C does not depend on x and cannot be inverted, so null
    // is returned instead of dividing by zero.
    if (B == 0 || C == 0) return null;
    else
    {
        // The inner function is (A + B x)^C, so solving y = f((A + B x)^C) gives
        // x = -A/B + f^-1(y)^(1/C)/B: the inverse of f followed by the inverse of the inner power.
        // For example A = 2, B = 4, C = 2 gives f^-1 followed by -0.5 + 0.25 z^0.5.
        var f = new DifferentiableScalarFunction_Composite(FctInner_Power.Inverse, FctOuter_f.Inverse);
        // The domain of the inverse is the image of this function's range under Fct.
        f.Range = Range.Map(Fct);
        return f;
    }
} } //< abstract property>

/// <summary>
/// Assign using linear least-squares fit.
/// </summary>
/// <param name="x">
/// X data values.
/// </param>
/// <param name="F">
/// F = f( x ) data values.
/// </param>
/// <returns>
   /// Returns the least-squares error of the assignment.
   /// <para></para>
/// </returns>
public virtual double AssignLeastSquareCoeff(double[] x, double[] F)
{
  // The inverse of f is fetched once, outside the lambda, so it is not rebuilt for every data
  // point.
  Func<double, double> FctOuterInv_Fct = FctOuter_f.Inverse.Fct;
  double LeastSquareApproxXDoubleD = FctInner_Power.AssignLeastSquareCoeff(x,
      Basics.ClassExtensions.Convert<double, double>(F, (double dx) => FctOuterInv_Fct(dx)));
  return LeastSquareApproxXDoubleD;
} //< abstract method>

    /// <summary>
    /// The mininum number of registration points.
    /// It is 3.
    /// </summary>
public virtual int NumberOfLeastSquarePointsMin
{ get { return 3; } }

/// <summary>
/// A.
/// </summary>
public virtual double A
{ 
  get { return FctInner_Power.A; } 
  set { FctInner_Power.A = value; } 
}

/// <summary>
/// B.
/// </summary>
public virtual double B
{ 
  get { return FctInner_Power.B; } 
  set { FctInner_Power.B = value; }
}

/// <summary>
/// Exponent C.
/// </summary>
public virtual double C 
{ 
  get { return FctInner_Power.C; }
  set { FctInner_Power.C = value; }
}

/// <summary>
/// Double data. For persistence.
/// </summary>
public override double[ ] DoubleData
{
  get
  {
    // The order A, B, C and then the data of f must match the setter, DoubleActive, DoubleName and
    // DoubleRange.
    return new double[] {A, B, C}.Append((FctOuter_f as IParameterizedObject).DoubleData);
  }
  set
  {
    // The whole array, including f's part, must have exactly DoubleLength entries; otherwise
    // nothing is assigned.
    if (value == null)
      ExceptionRequest(GetType().Name + ".set_DoubleData: Value cannot be null.");
    else if (value.Length != DoubleLength)
      ExceptionRequest(GetType().Name + ".set_DoubleData: Size mismatch, value.Length = " + value.Length +
        ", expected Lenth = " + DoubleLength + ".");
    else
    {
      A = value[0];
      B = value[1];
      C = value[2];
      (FctOuter_f as IParameterizedObject).DoubleData = value.Section(DoubleLength_, (FctOuter_f as IParameterizedObject).DoubleLength);
    }
  }
} //< abstract property>

    /// <summary>
    /// Double Active flags for aligning Data to Parameter-Dynamics. For persistence.
    /// </summary>
public override bool[ ] DoubleActive
{
  get
  {
    return Active_.Append(((IParameterizedObject)FctOuter_f).DoubleActive);
  }
  set
  {
    if (value == null)
      ExceptionRequest(GetType().Name + ".set_DoubleActive: Value cannot be null.");
    else if (value.Length != DoubleLength)
      ExceptionRequest(GetType().Name + ".set_DoubleActive: Parameter array size mismatch, value.Length = " +
        value.Length + ", expected length = " + (DoubleLength) + ".");
    else
    {
      // The first three flags belong to A, B and C; the rest are handed on to f.
      Active_ = value.Section(0,DoubleLength_);
      ((IParameterizedObject)FctOuter_f).DoubleActive = value.Section(DoubleLength_, ((IParameterizedObject)FctOuter_f).DoubleLength);
    }
  }
} //< abstract property>

/// <summary>
/// Double names of the data, for user output or GUI use.
/// </summary>
public override string[ ] DoubleName
{
  get
  {
    return new string[ ] {"A", "B", "C"}.Append(((IParameterizedObject)FctOuter_f).DoubleName.Convert((sx)=>"f."+sx));
  }
} //< abstract property>

/// <summary>
/// A brief documentary description of the data, for user output or GUI use.
/// </summary>
public override string[ ] DoubleDataDescription
{
  get
  {
    return new string[ ] {"Parameter A\nF( x ) = f( A + B x^C )",
                          "Parameter B\nF( x ) = f( A + B x^C )",
                          "Parameter C\nF( x ) = f( A + B x^C )"}.Append(((IParameterizedObject)FctOuter_f).DoubleDataDescription);
  }
} //< property>

    /// <summary>
    /// Double UnitId's of the data, for user output or GUI use.
    /// </summary>
public override IUnitId[] DoubleUnitId
{
  get
  {
    return (new  IUnitId[DoubleLength_].AssignConst(UnitId.NoneSiOnly)).Append(((IParameterizedObject)FctOuter_f).DoubleUnitId);
  }
} //< property>

    /// <summary>
    /// Range of the parameter.
    /// </summary>
    /// <value>
    /// Double scalar range. C<null>O for no specified range.
    /// </value>
IRangeScalar Range_C = new RangeScalar( 1.0/C_max, C_max);
/// <summary>
/// The base ranges are followed by Range_C and then f's ranges. The setter only keeps entry 2, the
/// range for C, and accepts longer arrays.
/// </summary>
public override IRangeScalar[] DoubleRange
{ get { return base.DoubleRange.Append(new IRangeScalar[] {Range_C}).Append(((IParameterizedObject)FctOuter_f).DoubleRange); }
  set
  {
    if (value == null)
      ExceptionRequest(GetType().Name + ".set_DoubleRange: Value cannot be null.");
    else if (value.Length < DoubleLength)
      ExceptionRequest(GetType().Name + ".set_DoubleRange: Parameter array size mismatch, value.Length = " +
        value.Length + ", expected length >= " + (DoubleLength) + ".");
    else {
     Range_C = value[2];
    }
  }
} //< property>

    /// <summary>
    /// Doubles that define this instance. For persistence. Including dependent values and parameters.
    /// </summary>
public override int DoubleLength
{ get { return DoubleLength_ + (FctOuter_f as IParameterizedObject).DoubleLength; } }

/// <summary>
/// Default Parameter.
/// </summary>
public override void DataDefault()
{
    A = 1;
    B = 1;
    C = 1;
    (FctOuter_f as IParameterizedObject).DataDefault();
} //< method>

    /// <summary>
    /// Cloner.
    /// </summary>
    /// <returns>
    /// A cloned instance of this object.
    /// </returns>
public override object Clone()
{ return new DifferentiableScalarFunction_CompositePowerInnerScaled(this); }  //< read/write method>

} //< class>
} //< namespace Numerics>
