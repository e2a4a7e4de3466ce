using System;
using Basics;

namespace Numerics

{
  ///
  /// <summary>
  /// Composite scalar function with a power outer function of a linearly scaled inner function, 
  /// written using an inner <see cref="IInvertibleScalarFunction"/>. 
  /// <para><em>
  ///   F( x ) = ( A + B f( x ) )^C
  /// </em></para>
  /// </summary>
  public class DifferentiableScalarFunction_CompositePowerOuter :
  DifferentiableScalarFunction_Composite,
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
    private DifferentiableScalarFunction_PowerPlain FctOuter_Power;
    /// <summary>
    /// Holds A and B, so the inner function is A + B f(x). C is kept as the exponent A of
    /// FctOuter_Power.
    /// </summary>
    private DifferentiableScalarFunction_CompositeLinearInner FctInner_CompositeLinearInner;

    /// <summary>
    /// Protected constructor for inheritance.
    /// </summary>
    protected DifferentiableScalarFunction_CompositePowerOuter() // For inheritance.
    {
      // Data defalut - Is not automaticalloy called. if needed call explicitly in inheriting class.
    }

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
    /// i.e. F( x ) = ( A + B f( x ) )^C
    /// </em></para>
    /// </param>
    /// <param name="C">
    /// Power Value.
    /// <para><em>
    /// i.e.F( x ) = ( A + B f( x ) )^C.
    /// </em></para>
    /// </param>
    public DifferentiableScalarFunction_CompositePowerOuter(
        IInvertibleScalarFunction Finner, double A, double B, double C
    )
        : base(
        (IDifferentiableScalarFunction)new DifferentiableScalarFunction_PowerPlain() { A = C },
        (IDifferentiableScalarFunction)new DifferentiableScalarFunction_CompositeLinearInner(Finner))

    {
      // The typed fields are set before A, B and C, whose setters write through them.
      FctInner_f = Finner;
        FctOuter_Power = FctOuter as DifferentiableScalarFunction_PowerPlain;
        FctInner_CompositeLinearInner = FctInner as DifferentiableScalarFunction_CompositeLinearInner;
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
        public DifferentiableScalarFunction_CompositePowerOuter(
    DifferentiableScalarFunction_CompositePowerOuter From
) : base(From)
    {
        // f is not stored directly; it is reached through the linear wrapper that the base copy
        // constructor has already cloned.
        FctInner_f = (FctInner as DifferentiableScalarFunction_CompositeLinearInner).FctInner as IInvertibleScalarFunction;
        FctOuter_Power = FctOuter as DifferentiableScalarFunction_PowerPlain;
        FctInner_CompositeLinearInner = FctInner as DifferentiableScalarFunction_CompositeLinearInner;
        // The flags are cloned so that the copy and the source do not share them.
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
    public DifferentiableScalarFunction_CompositePowerOuter(
    IInvertibleScalarFunction Fouter, double[ ] x, double[ ] F
) : this(Fouter, 0, 1, 1)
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
        // Re-reads all cached typed references after the base has restored its functions; f sits
        // inside the linear wrapper.
        FctInner_f = (FctInner as DifferentiableScalarFunction_CompositeLinearInner).FctInner as IInvertibleScalarFunction;
        FctOuter_Power = FctOuter as DifferentiableScalarFunction_PowerPlain;
        FctInner_CompositeLinearInner = FctInner as DifferentiableScalarFunction_CompositeLinearInner;
    } ///< method>

    /// <summary>
    /// Inverse or null
    /// </summary>
    public virtual IDifferentiableScalarFunction Inverse
    { get {
            // B = 0 makes the base constant and C = 0 makes F constant at 1, so neither can be
            // inverted.
            if (B == 0 || C == 0) return null;
            else return new DifferentiableScalarFunction_CompositePowerInner(FctInner_f.Inverse as IInvertibleScalarFunction,
              -A / B, 1 / B, 1 / C)
            {
              Range = Range.Map(Fct)
            };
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
            // The current ranges of A, B and C are carried over to the temporary fitter so that
            // the fit respects them.
            IRangeScalar[] SaveRange = DoubleRange;
            DifferentiableScalarFunction_PowerScaledOuter PowerScaledOuter = new DifferentiableScalarFunction_PowerScaledOuter();
            PowerScaledOuter.DoubleRange[0] = SaveRange[0];
            PowerScaledOuter.DoubleRange[1] = SaveRange[1];
            PowerScaledOuter.DoubleRange[2] = SaveRange[2];

            // The data x are mapped through f first, so the fit is (A + B u)^C over u = f(x).
            double returnLeastSquareApproxXDoubleD = PowerScaledOuter.AssignLeastSquareCoeff(x.Convert(dx => FctInner_f.Fct(dx)), F);
            // Only A, B and C are copied back; the parameters of f are left unchanged.
            A = PowerScaledOuter.A;
            B = PowerScaledOuter.B;
            C = PowerScaledOuter.C;
            return returnLeastSquareApproxXDoubleD;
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
        public double A
        {
            get { return FctInner_CompositeLinearInner.A; }
            set { FctInner_CompositeLinearInner.A = value; }
        }

        /// <summary>
        /// B.
        /// </summary>
        public double B
        {
            get { return FctInner_CompositeLinearInner.B; }
            set { FctInner_CompositeLinearInner.B = value; }
        }

        /// <summary>
        /// Exponent C.
        /// </summary>
        public virtual double C
        {
            // C is stored as the parameter A of the plain power outer function.
            get { return FctOuter_Power.A; }
            set { FctOuter_Power.A = value; }
        }

        /// <summary>
        /// Doubles.
        /// </summary>
        public override double[ ] DoubleData
        {
            get
            {
                // The layout is A, B, C followed by f's data; the setter and the other Double
                // arrays use the same order.
                return new double[] {A, B, C}.Append((FctInner_f as IParameterizedObject).DoubleData);
            }
            set
            {
                // An array whose length is not DoubleLength is rejected as a whole.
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
                return new string[ ] {"Parameter A\nF( x ) = ( A + B f( x ) )^C",
                          "Parameter B\nF( x ) = ( A + B f( x ) )^C",
                          "Parameter C\nF( x ) = ( A + B f( x ) )^C",}.Append(((IParameterizedObject)FctInner_f).DoubleDataDescription);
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
        public override IRangeScalar[] DoubleRange
        { get {
                // The ranges for A and B come from the linear wrapper, and C's range is held here.
                var _ = FctInner_CompositeLinearInner.DoubleRange;
                return new IRangeScalar[DoubleLength_] { _[0], _[1], Range_C }.Append(((IParameterizedObject)FctInner_f).DoubleRange);
            }
            set
            {
                if (value == null)
                    ExceptionRequest(GetType().Name + ".set_DoubleRange: Value cannot be null.");
                else if (value.Length < DoubleLength)
                    ExceptionRequest(GetType().Name + ".set_DoubleRange: Parameter array size mismatch, value.Length = " +
                      value.Length + ", expected length >= " + (DoubleLength) + ".");
                else
                {
                    // Only the range for C is stored; the other entries of value are ignored.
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
        { return new DifferentiableScalarFunction_CompositePowerOuter(this); }  //< read/write method>

    } //< class>
} //< namespace Numerics>
