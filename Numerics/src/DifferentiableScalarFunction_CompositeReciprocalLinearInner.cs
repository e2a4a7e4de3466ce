using System;
using Basics;

namespace Numerics

{
  ///
  /// <summary>
  /// Composite scalar function with reciprocal linear inner function, 
  /// written using the inverse of <see cref="IInvertibleScalarFunction"/> and inner function reciprocal. 
  /// <para><em>
  ///   F( x ) = f( A + B / ( x + C) ) 
  /// </em></para>
  /// </summary>
  public class DifferentiableScalarFunction_CompositeReciprocalLinearInner :
  DifferentiableScalarFunction_Composite, IParameterizedObject,
  IInvertibleScalarFunction,
  IDifferentiableScalarFunction,
  ICloneable,
  IDifferentiableScalarFunctionLeastSquare
  {
    private const int DoubleLength_ = 3;
    /// <summary>
    /// Holds A, B and C; the inner function is A + B / (x + C).
    /// </summary>
    DifferentiableScalarFunction_ReciprocalLinear FctInner_ReciprocalLinear;

    /// <summary>
    /// Protected constructor for inheritance.
    /// </summary>
    protected DifferentiableScalarFunction_CompositeReciprocalLinearInner() { } // For inheritance.

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="Fouter">
    /// An invertible scalar function.
    /// </param>
    /// <param name="A">
    /// Linear inner function offset Value.
    /// <para><em>
    /// F( x ) = f( A + B / ( x + C ) ).
    /// </em></para>
    /// </param>
    /// <param name="B">
    /// Linear inner function scale Parameter.
    /// <para><em>
    /// F( x ) = f( A + B / ( x + C ) ).
    /// </em></para>
    /// </param>
    /// <param name="C">
    /// Linear inner function power Value.
    /// <para><em>
    /// F( x ) = f( A + B / ( x + C ) ).
    /// </em></para>
    /// </param>
    public DifferentiableScalarFunction_CompositeReciprocalLinearInner(
        IInvertibleScalarFunction Fouter, double A, double B, double C
    )
        : base(
        (IDifferentiableScalarFunction)Fouter,
        new DifferentiableScalarFunction_ReciprocalLinear() { A = A, B = B, C = C })
    {
      // The parameters were already passed to the inner function at construction, so only the
      // typed reference is stored here.
      FctInner_ReciprocalLinear = FctInner as DifferentiableScalarFunction_ReciprocalLinear;
    }   // Constructor for a new instance. 

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="From">
        /// The other object.
        /// </param>
        public DifferentiableScalarFunction_CompositeReciprocalLinearInner(
    DifferentiableScalarFunction_CompositeReciprocalLinearInner From
) : base(From)
    {
        // This takes the inner function held by base(From), so A, B and C reach the function
        // this instance evaluates.
        FctInner_ReciprocalLinear = FctInner as DifferentiableScalarFunction_ReciprocalLinear;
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
    public DifferentiableScalarFunction_CompositeReciprocalLinearInner(
    IInvertibleScalarFunction Fouter, double[ ] x, double[ ] F
) : this(Fouter, 0, 1, 1)
    {
        // Starts from A = 0, B = 1, C = 1 before fitting.
        AssignLeastSquareCoeff(x, F);
    }    // Linear least-squares regression constructor.

    /// <summary>
    /// Internal values.
    /// </summary>
    bool[ ] Active_ = new bool[DoubleLength_]{true , true, true};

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
        // Re-reads the typed inner reference after the base has restored its functions.
        FctInner_ReciprocalLinear = FctInner as DifferentiableScalarFunction_ReciprocalLinear;
    } ///< method>

    /// <summary>
    /// Inverse.
    /// </summary>
    public virtual IDifferentiableScalarFunction Inverse
    { get {
            // Solving F = f(A + B / (x - C)) for x gives x = C + B / (f^-1(F) - A), the
            // reciprocal-linear function with A and C swapped applied outside f's inverse.
            return new DifferentiableScalarFunction_CompositeReciprocalLinearOuter(
                (FctOuter as IInvertibleScalarFunction).Inverse as IInvertibleScalarFunction, C, B, A )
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
          // F is mapped through the inverse of the outer f, so the fit runs on A + B / (x + C).
          Func<double, double> FctInnerInverse_Fct = (FctOuter as IInvertibleScalarFunction).Inverse.Fct;
          return FctInner_ReciprocalLinear.AssignLeastSquareCoeff(x, 
              Basics.ClassExtensions.Convert<double, double>(F, (double dx) => FctInnerInverse_Fct(dx)));
        } //< abstract method>

        /// <summary>
        /// The mininum number of registration points.
        /// It is 3.
        /// </summary>
        public virtual int NumberOfLeastSquarePointsMin
        { get { return FctInner_ReciprocalLinear.NumberOfLeastSquarePointsMin; } }

        /// <summary>
        /// Linear inner function offset Value.
        /// </summary>
        public virtual double A
        {
            get { return FctInner_ReciprocalLinear.A; }
            set { FctInner_ReciprocalLinear.A = value; }
        }

        /// <summary>
        /// Linear inner function scale Parameter.
        /// </summary>
        public virtual double B
        {
            get { return FctInner_ReciprocalLinear.B; }
            set { FctInner_ReciprocalLinear.B = value; }
        }

        /// <summary>
        /// Linear inner function power Exponent C.
        /// </summary>
        public virtual double C
        {
            get { return FctInner_ReciprocalLinear.C; }
            set { FctInner_ReciprocalLinear.C = value; }
        }

        /// <summary>
        /// Parameter array data for optimizers, persistence, and other data exchange.
        /// </summary>
        /// <value>
        /// A double data array:
        ///   [0] = A,
        ///   [1] = B,
        ///   [2] = C.
        /// </value>
        double[ ] IParameterizedObject.DoubleData
        {
            get
            {
                // A, B and C are followed by the inner function's data, which again holds the same
                // A, B and C.
                return new  double[] {A, B, C}.Append(((IParameterizedObject)FctInner).DoubleData);
            }
            set
            {
                if (value == null)
                    ExceptionRequest(GetType().Name + ".set_DoubleData: Value cannot be null.");
                else if (value.Length != DoubleLength)
                    ExceptionRequest(GetType().Name + ".set_DoubleData: Size mismatch, value.Length = " + value.Length +
                      ", expected Lenth = " + DoubleLength + ".");
                else
                {
                    // The inner function's own data from index 3 is written first, and then
                    // A, B and C are written from the first three values.
                    ((IParameterizedObject)FctInner).DoubleData = value.Section(DoubleLength_, ((IParameterizedObject)FctInner).DoubleLength);
                    A = value[0];
                    B = value[1];
                    C = value[2];
                }
            }
        } //< abstract property>

        /// <summary>
        /// Active flags for aligning Data to Parameter-Dynamics. For persistence.
        /// </summary>
        /// <value>
        /// A boolean data array:
        ///   [0] = A Active,
        ///   [1] = B Active,
        ///   [2] = C Active.
        /// </value>
        bool[ ] IParameterizedObject.DoubleActive
        {
            get
            {
                return Active_.Append(((IParameterizedObject)FctInner).DoubleActive);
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
                    // The first three flags are kept here, and the rest go to the inner function.
                    Active_ = value.Section(0, DoubleLength_);
                    ((IParameterizedObject)FctInner).DoubleActive = value.Section(DoubleLength_, ((IParameterizedObject)FctInner).DoubleLength);
                }
            }
        } //< abstract property>

        /// <summary>
        /// Names of the double data, for user output or GUI use.
        /// </summary>
        /// <value>
        /// A string of the data description.
        /// </value>
        string[]IParameterizedObject.DoubleName
        {
            get
            {
                return new string[ ] {"A", "B", "C"}.Append(((IParameterizedObject)FctInner).DoubleName);
            }
        } //< abstract property>

        /// <summary>
        /// A brief documentary description of the data, for user output or GUI use.
        /// </summary>
        /// <value>
        /// A string of the data description.
        /// </value>
        string[] IParameterizedObject.DoubleDataDescription
        {
            get
            {
                return new string[ ]  {"Parameter A\nF( x ) = A + B /( f( x ) + C)",
                          "Parameter B\nF( x ) = A + B /( f( x ) + C)",
                          "Parameter C\nF( x ) = A + B /( f( x ) + C)"}.Append(((IParameterizedObject)FctInner).DoubleDataDescription);
            }
        } //< property>

        /// <summary>
        /// Doublee UnitId's of the data, for user output or GUI use.
        /// </summary>
        /// <value>
        /// A <see ccref="Unit"/> array of the parameter units.
        /// </value>
        IUnitId[] IParameterizedObject.DoubleUnitId
        {
            get
            {
                return (new IUnitId[DoubleLength_].AssignConst(UnitId.NoneSiOnly)).Append(((IParameterizedObject)FctInner).DoubleUnitId);
            }
        } //< property>

        /// <summary>
        /// Range of the parameter.
        /// </summary>
        /// <value>
        /// An <see cref="RangeScalar"/> array of the data.
        /// </value>
        IRangeScalar[] IParameterizedObject.DoubleRange
        {
            get
            {
                // One range entry each for A, B and C is added before the inner function's ranges.
                return new IRangeScalar[DoubleLength_]{RangeScalar.NegInf2PosInf, RangeScalar.NegInf2PosInf, RangeScalar.NegInf2PosInf}.Append(((IParameterizedObject)FctInner).DoubleRange);
            }
        } //< property>

        /// <summary>
        /// Number of Doubles that define this instance. For persistence. Including dependent values and parameters.
        /// </summary>
        int IParameterizedObject.DoubleLength
        { get { return DoubleLength_ + ((IParameterizedObject)FctInner).DoubleLength; } }

        /// <summary>
        /// Default Parameter.
        /// Assigns default values to A, B and C.
        /// </summary>
        void IParameterizedObject.DataDefault()
        {
            A = 1;
            B = 1;
            C = 1;
            ((IParameterizedObject)FctInner).DataDefault(); ;
        } //< method>

        /// <summary>
        /// Cloner.
        /// </summary>
        /// <returns>
        /// A cloned instance of this object.
        /// </returns>
        public override object Clone()
        { return new DifferentiableScalarFunction_CompositeReciprocalLinearInner(this); }  //< read/write method>

    } //< class>
} //< namespace Numerics>
