using System;
using System.Linq;
using System.Text;
using Basics;




namespace Numerics
{
    /// <summary>
    /// This function F(x) = A f(x) with  A fixed coefficient.
    /// </summary>
    /// <remarks>
    /// Serialization information:
    /// <list type="table">
    /// <listheader><term>Tag</term><term>Contents</term></listheader>
    /// <item><term>0</term><term>ClassVersion</term></item>
    /// <item><term>1</term><term>BaseType</term></item>
    /// <item><term>&gt32</term><term>Member data fields of this class</term></item>
    /// </list>
    /// </remarks>
    /// <version>2.8</version>
    /// <date>16 October 2011, 27 August 2014, 28 December 2017, 12 March 2021</date>
    public class DifferentiableScalarFunction_CompositeFactorOuter :
        DifferentiableScalarFunction_Composite, IParameterizedObject, IDifferentiableScalarFunctionLeastSquare
    {
        #region Public
        //                 Constructors

        /// <summary>
        /// Copy constructor. Member data are cloned.
        /// </summary>
        /// <param name="From">Member objects are cloned, In particular, the
        /// inner function.</param> 
        public DifferentiableScalarFunction_CompositeFactorOuter( DifferentiableScalarFunction_CompositeFactorOuter From )
            : base( From )
        {
            // The outer function was cloned by the base constructor, so the typed reference must
            // be taken again from FctOuter; keeping From's reference would let two instances share
            // one factor object.
            FctOuter_Factor = FctOuter as DifferentiableScalarFunction_Factor;
            // The activity flags are cloned, so changing them on the copy leaves the source
            // unchanged.
            Active_ = From.Active_.CloneSmart( );
        } // DifferentiableScalarFunction_CompositeFactorOuter

        /// <summary>
        /// Initializing constructor.
        /// </summary>
        /// <param name="Finner">The inner function object. It is cloned
        /// for assignment.</param>
        /// <param name="A">Factor A in the outer function.</param>
        public DifferentiableScalarFunction_CompositeFactorOuter( IInvertibleScalarFunction Finner,
            double A )
            : base( new DifferentiableScalarFunction_Factor( ) { A = A }, Finner )
        {

            // FctOuter_Factor is a typed alias of the outer function that the base stores; A, the
            // least square fit and the point count all go through it.
            FctOuter_Factor = FctOuter as DifferentiableScalarFunction_Factor;
        } // DifferentiableScalarFunction_CompositeFactorOuter

        /// <summary>
        /// Initializing constructor. The least square fit is applied.
        /// </summary>
        /// <remarks>
        /// In order to avoid degeneracy of the factors, the factor of the
        /// outer function is set to 1.
        /// 
        /// </remarks>
        /// <param name="Finner">The inner function object. It is cloned
        /// for assignment.</param>
        /// <param name="x">Array of argument values for the least square
        /// fit. For applying the least square fit, the inner function must
        /// be invertible because we have to calculate the inner function
        /// values from the function values F.</param>
        /// <param name="F">Array of function values associated with
        /// the argument values. For applying the least square fit, the
        /// inner function must
        ///  be invertible because we have to calculate the inner function
        /// values from the function values F.</param>
        public DifferentiableScalarFunction_CompositeFactorOuter( IInvertibleScalarFunction Finner,
            double[] x, double[] F )
            : this( Finner, 1 )
        {
            // The factor was set to 1 by the chained constructor before the fit, so the fit starts
            // from a defined outer function.
            AssignLeastSquareCoeff( x, F );
        } // DifferentiableScalarFunction_CompositeFactorOuter
        //
        //                    Deserialization constructor

        // Not needed further than the base class.


        //
        //                 Methods

        public override void SetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
        {
            // Deserialization rebuilds FctOuter in the base, so the typed alias has to be
            // refreshed after the base call, not before it.
            base.SetObjectData( prefix, info, context );
            FctOuter_Factor = FctOuter as DifferentiableScalarFunction_Factor;
        } // SetObjectData( ... )
        //
        //
        //                 Properties

        /// <summary>
        /// The inverse function. 
        /// </summary>
        public virtual IDifferentiableScalarFunction Inverse
        {
            get
            {
                // F = A f(x) is inverted as f^-1(x / A), which is why the factor passed is 1 / A;
                // A = 0 gives an infinite factor. The inner function must be an
                // IInvertibleScalarFunction, or the cast yields null and the call throws.
                return new DifferentiableScalarFunction_CompositeFactorInner(
                       ( FctInner as IInvertibleScalarFunction ).Inverse as IInvertibleScalarFunction, 1 / A )
                {
                    Range = Range.Map( Fct )
                };
            } // get
        } // Inverse

        //
        //
        // Properties inherited from class DifferentiableScalarFunction_FctInnerFactor


        /// <summary>
        /// Assigns factor A of A f( x ) by a least square fit.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="F"></param>
        /// <returns></returns>
        public virtual double AssignLeastSquareCoeff( double[] x, double[] F )
        {
            // The inverse of the inner function is applied to x, and the outer factor is then
            // fitted against F; this takes the inner function as invertible.
            Func<double, double> FctInnerInverse_Fct = ( FctInner as IInvertibleScalarFunction ).Inverse.Fct;
            return FctOuter_Factor.AssignLeastSquareCoeff(
                x.Convert( dx => FctInnerInverse_Fct( dx ) ), F );
        } // AssignLeastSquareCoeff

        /// <summary>
        /// The minimum number of points is that of the outer factor alone, since only A is fitted.
        /// </summary>
        public virtual int NumberOfLeastSquarePointsMin
        {
            get { return FctOuter_Factor.NumberOfLeastSquarePointsMin; }
        } // NumberOfLeastSquarePointsMin

        public virtual double A
        {
            get { return FctOuter_Factor.A; }
            set { FctOuter_Factor.A = value; }
        } // A

        /// <summary>
        /// Explicit interface implementation: the single parameter A is exposed only through
        /// IParameterizedObject, and the inner function's parameters are not included.
        /// </summary>
        double[] IParameterizedObject.DoubleData
        {
            get
            {
                return new double[ ] { A };
            } // get
            set
            {
                // ExceptionRequest reports the error, and in each error case A is left unchanged.
                if ( value is null )
                    ExceptionRequest( GetType( ).Name + ".set_DoubleData: Value cannot be null." );
                else if ( value.Length != _DoubleLength )
                    ExceptionRequest( GetType( ).Name + ".set_DoubleData: Size mismatch, value.Length = " +
                            ( value as Array ).Length.ToString( ) + ", expected Lenth = " + _DoubleLength.ToString( ) + "." );
                else
                {
                    A = value[ 0 ];
                }
            } // set
        } // DoubleData( )


        /// <summary>
        /// In the least square fitting, the independent variable is the inner
        /// function which is never inactive anyway.
        /// </summary>
        bool[] IParameterizedObject.DoubleActive
        {
            // The live array is returned and stored without copying, so outside changes to it
            // alter this object's flags.
            get { return Active_; }
            set
            {
                if ( value is null )
                    ExceptionRequest( GetType( ).Name + ".set_DoubleActive: Value cannot be null." );
                else if ( value.Length != _DoubleLength )
                    ExceptionRequest( GetType( ).Name + ".set_DoubleActive: Parameter array size mismatch, value.Length = " +
                          value.Length.ToString( ) + ", expected length = " + _DoubleLength.ToString( ) + "." );
                else
                    Active_ = value;
            } // set
        } // DoubleActive( )

        string[] IParameterizedObject.DoubleName
        {
            get
            {
                return new string[ ] { "A" };
            } // DoubleName( )
        } // DoubleName

        string[] IParameterizedObject.DoubleDataDescription
        {
            get
            {
                return new string[ ]
                          {
                            "Factor A\n" + "F( x ) = A f( x )",
                          };
            } // DoubleDataDescription( )
        } // DoubleDataDescription


        IUnitId[] IParameterizedObject.DoubleUnitId
        {
            get
            {
                // A is a pure factor and carries no unit.
                return new IUnitId[ _DoubleLength ].AssignConst( UnitId.NoneSiOnly );
            } // DoubleUnitId( )
        } // DoubleUnitId( )

        IRangeScalar[] IParameterizedObject.DoubleRange
        {
            get
            {
                return new IRangeScalar[ ] { RangeScalar.NegInf2PosInf };
            } // DoubleRange()
        } // DoubleRange

        int IParameterizedObject.DoubleLength
        {
            get
            {
                return _DoubleLength;
            } // get
        } // DoubleLength( )

        /// <summary>
        /// A = 1 makes F equal to the inner function.
        /// </summary>
        void IParameterizedObject.DataDefault( ) => A = 1;

        /// <summary>
        /// Clone method
        /// </summary>
        /// <remarks>
        /// Closes loop CloneSmart &lt--&gt Clone. 
        /// </remarks>
        /// <returns></returns>
        public override object Clone( )
        {
            // The copy constructor closes the Clone / CloneSmart loop; it clones the members and
            // re-binds the typed alias.
            return new DifferentiableScalarFunction_CompositeFactorOuter( this );
        } // Clone

        #endregion // Public
        #region Private
        //                 Member Data
        private const int _DoubleLength = 1;
        private DifferentiableScalarFunction_Factor FctOuter_Factor;
        /// <summary>
        /// By default the one parameter is active.
        /// </summary>
        private bool[] Active_ = new bool[ _DoubleLength ].AssignConst( true );
        //
        //
        //              Constructor used in deserialization

        /// <summary>
        /// Constructor used in deserialization.
        /// </summary>
        /// <remarks>
        /// Only called by the base class after registering itself as deserialization
        /// candidate.
        /// </remarks>
        protected DifferentiableScalarFunction_CompositeFactorOuter( )
        { } // DifferentiableScalarFunction_CompositeFactorOuter
        #endregion Private
    } // class DifferentiableScalarFunction_CompositeFactorOuter
} // namespace Numerics
