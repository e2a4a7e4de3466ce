using System;
using Basics;

namespace Numerics
{
  ///
  /// <summary>
  /// Composite scalar function with a linearly scaled power of an inner function, 
  /// written using an inner <see cref="IInvertibleScalarFunction"/>. 
  /// <para><em>
  ///   F( x ) = A + B f( x )^C
  /// </em></para>
  /// </summary>
  public class DifferentiableScalarFunction_CompositePowerOuterScaled :
  DifferentiableScalarFunction_CompositeLinear,
  IInvertibleScalarFunction,
  IDifferentiableScalarFunction,
  ICloneable,
  IDifferentiableScalarFunctionLeastSquare
  {
    /// <summary>
    /// Number of own parameters A, B and C; the parameters of the inner f follow them in every
    /// Double array.
    /// </summary>
    private const int DoubleLength_ = 3;
    private const double C_max = 15;
    private IInvertibleScalarFunction FctInner_f;
    private DifferentiableScalarFunction_PowerPlain FctInner_Power;
    /// <summary>
    /// The base linear function A + B g wraps this composite g = f(x)^C. A and B come from the
    /// base, and C is held in FctInner_Power.
    /// </summary>
    private DifferentiableScalarFunction_Composite FctInner_Composite;

    /// <summary>
    /// Protected constructor for inheritance.
    /// </summary>
    protected DifferentiableScalarFunction_CompositePowerOuterScaled() // For inheritance.
    { }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="Finner">
    /// An invertible scalar function.
    /// </param>
    /// <param name="A">
    /// Additive Value
    /// </param>
    /// <param name="B">
    /// Scale Parameter.
    /// <para><em>
    /// i.e. F( x ) = A + B f( x )^C
    /// </em></para>
    /// </param>
    /// <param name="C">
    /// Power Value.
    /// <para><em>
    /// i.e.F( x ) = A + B f( x )^C.
    /// </em></para>
    /// </param>
    public DifferentiableScalarFunction_CompositePowerOuterScaled( 
        IInvertibleScalarFunction Finner, double A, double B, double C
        ) 
        : base(
        new DifferentiableScalarFunction_Composite((IDifferentiableScalarFunction)new DifferentiableScalarFunction_PowerPlain() { A = C }, (IDifferentiableScalarFunction)Finner))

    {
        // The typed fields are set before C is assigned, because the C setter writes through
        // FctInner_Power.
        FctInner_f = Finner;
        FctInner_Composite = FctInner as DifferentiableScalarFunction_Composite;
        FctInner_Power = FctInner_Composite.FctOuter as DifferentiableScalarFunction_PowerPlain;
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
        public DifferentiableScalarFunction_CompositePowerOuterScaled(
    DifferentiableScalarFunction_CompositePowerOuterScaled From
) : base(From)
    {
        // The composite must be read first, since f and the power function are both reached
        // through it.
        FctInner_Composite = FctInner as DifferentiableScalarFunction_Composite;
        FctInner_f = FctInner_Composite.FctInner as IInvertibleScalarFunction;
        FctInner_Power = FctInner_Composite.FctOuter as DifferentiableScalarFunction_PowerPlain;

        // The flags are cloned so that the copy and the source do not share them.
        Active_ = From.Active_.CloneSmart();
    }   // Copy constructor.

    /// <summary>
    /// Least-squares constructor.
    /// </summary>
    /// <param name="Finner">
    /// An invertible scalar function.
    /// </param>
    /// <param name="x">
    /// X data values.
    /// </param>
    /// <param name="F">
    /// F = f( x ) data values.
    /// </param>
    public DifferentiableScalarFunction_CompositePowerOuterScaled(
    IInvertibleScalarFunction Finner, double[ ] x, double[ ] F
) : this(Finner, 0, 1, 1)
    {
        // Starts from A = 0, B = 1, C = 1, that is F = f(x), before fitting.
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
                   IStreamingContext context
    )
    {
        base.SetObjectData(prefix, info, context);
        // Re-reads the typed references after the base has replaced the inner composite.
        FctInner_Composite = FctInner as DifferentiableScalarFunction_Composite;
        FctInner_f = FctInner_Composite.FctInner as IInvertibleScalarFunction;
        FctInner_Power = FctInner_Composite.FctOuter as DifferentiableScalarFunction_PowerPlain;
    } ///< method>

    /// <summary>
    /// Inverse or null
    /// </summary>
    public override IDifferentiableScalarFunction Inverse
    { get {
            // Solving y = A + B f(x)^C gives x = f^-1((-A/B + y/B)^(1/C)), which is the
            // inner-scaled form with f^-1 as its outer function.
            if (B == 0 || C == 0) return null;
            else return new DifferentiableScalarFunction_CompositePowerInnerScaled( FctInner_f.Inverse as IInvertibleScalarFunction,
              -A / B, 1 / B, 1 / C );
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
        public override double AssignLeastSquareCoeff(double[] x, double[] F)
        {
            IRangeScalar[] SaveRange = DoubleRange;
            DifferentiableScalarFunction_PowerScaledOuter PowerScaledOuter = new DifferentiableScalarFunction_PowerScaledOuter();
            // Only the range for C is passed to the fitter; A and B are fitted with the fitter's
            // own ranges.
            PowerScaledOuter.DoubleRange[2] = Range_C;

            // The fit runs on u = f(x), so it finds A + B u^C.
            double returnLeastSquareApproxXDoubleD = PowerScaledOuter.AssignLeastSquareCoeff(x.Convert(dx => FctInner_f.Fct(dx)), F);
            A = PowerScaledOuter.A;
            B = PowerScaledOuter.B;
            C = PowerScaledOuter.C;
            return returnLeastSquareApproxXDoubleD;
        } //< abstract method>

        /// <summary>
        /// The mininum number of registration points.
        /// It is 3.
        /// </summary>
        public override int NumberOfLeastSquarePointsMin
        { get { return 3; } }

        /// <summary>
        /// Exponent C.
        /// </summary>
        public virtual double C
        {
            // C is stored as the parameter A of the plain power function inside the composite.
            get { return FctInner_Power.A; }
            set { FctInner_Power.A = value; }
        }

        /// <summary>
        /// Doubles.
        /// </summary>
        public override double[ ] DoubleData
        {
            get
            {
                // The layout is A, B, C followed by f's data, in the same order as the setter.
                return new double[] {A, B, C}.Append((FctInner_f as IParameterizedObject).DoubleData);
            }
            set
            {
                // An array whose length is not DoubleLength is rejected without changing anything.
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
                    (FctInner_f as IParameterizedObject).DoubleData = value.Section(DoubleLength_, (FctInner_f as IParameterizedObject).DoubleLength);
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
                return Active_.Append(((IParameterizedObject)FctInner_f).DoubleActive);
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
                    // The first three flags belong to this class; the rest are passed on to f.
                    Active_ = value.Section(0, DoubleLength_);
                    ((IParameterizedObject)FctInner_f).DoubleActive = value.Section(DoubleLength_, ((IParameterizedObject)FctInner_f).DoubleLength);
                }
            }
        } //< abstract property>

        /// <summary>
        /// Double names of the data, for user output or GUI use.
        /// </summary>
        public override string[] DoubleName
        {
            get
            {
                return new string[ ] {"A", "B", "C"}.Append(((IParameterizedObject)FctInner_f).DoubleName.Convert((sx) => "f." + sx));
            }
        } //< abstract property>

        /// <summary>
        /// A brief documentary description of the data, for user output or GUI use.
        /// </summary>
        public override string[ ] DoubleDataDescription
        {
            get
            {
                return new string[ ] {"Parameter A\nF( x ) = A + B f( x )^C",
                          "Parameter B\nF( x ) = A + B f( x )^C",
                          "Parameter C\nF( x ) = A + B f( x )^C",}.Append(((IParameterizedObject)FctInner_f).DoubleDataDescription);
            }
        } //< property>

        /// <summary>
        /// Double UnitId's of the data, for user output or GUI use.
        /// </summary>
        public override IUnitId[] DoubleUnitId
        {
            get
            {
                return (new IUnitId[DoubleLength_].AssignConst(UnitId.NoneSiOnly)).Append(((IParameterizedObject)FctInner_f).DoubleUnitId);
            }
        } //< property>

        /// <summary>
        /// Range of the parameter.
        /// </summary>
        /// <value>
        /// Double scalar range. C<null>O for no specified range.
        /// </value>
        IRangeScalar Range_C = new RangeScalar(1.0 / C_max, C_max);
        /// <summary>
        /// The base ranges are followed by C and then f. The setter keeps only entry 2.
        /// </summary>
        public override IRangeScalar[] DoubleRange
        { get { return base.DoubleRange.Append(new IRangeScalar[] { Range_C }).Append(((IParameterizedObject)FctInner_f).DoubleRange); }
            set
            {
                if (value == null)
                    ExceptionRequest(GetType().Name + ".set_DoubleRange: Value cannot be null.");
                else if (value.Length < DoubleLength)
                    ExceptionRequest(GetType().Name + ".set_DoubleRange: Parameter array size mismatch, value.Length = " +
                      value.Length + ", expected length >= " + (DoubleLength) + ".");
                else
                {
                    Range_C = value[2];
                }
            }
        } //< property>

        /// <summary>
        /// Number of Doubles that define this instance. For persistence. Including dependent values and parameters.
        /// </summary>
        public override int DoubleLength
        { get { return DoubleLength_ + (FctInner_f as IParameterizedObject).DoubleLength; } }

        /// <summary>
        /// Default Parameter.
        /// 	A = 1;
        /// 	B = 1;
        /// 	C = 1;
        /// </summary>
        public override void DataDefault()
        {
            A = 1;
            B = 1;
            C = 1;
            (FctInner_f as IParameterizedObject).DataDefault();
        } //< method>

        /// <summary>
        /// Cloner.
        /// </summary>
        /// <returns>
        /// A cloned instance of this object.
        /// </returns>
        public override object Clone()
        { return new DifferentiableScalarFunction_CompositePowerOuterScaled(this); }  //< read/write method>

    } //< class>
} //< namespace Numerics>
