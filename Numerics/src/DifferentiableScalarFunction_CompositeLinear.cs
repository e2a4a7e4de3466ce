using System;
using System.Linq;
using System.Text;
using Basics;


namespace Numerics
{
    /// <summary>
    /// Implements the linear function F( x ) = A + B * f( x ).
    /// </summary>
    /// <remarks>
    /// The class DifferentiableScalarFunction_CompositeLinear simply
    /// simplifies the use of DifferentiableScalarFunction_CompositePolynomial
    /// for an offset A plus prefactor B.
    /// <para>
    /// <list type="table">
    /// <listheader>
    /// <term>Serialization</term>
    /// </listheader>
    ///     <description>
    ///     Serialization information:
    ///     <list type="table">
    ///     <listheader><term>Tag</term><term>Contents</term></listheader>
    ///     <item><term>&lt;Tag of DifferentiableScalarFunction_CompositePolynomial&gt;[0]</term><term>ClassVersion of DifferentiableScalarFunction_CompositePolynomial</term></item>
    ///     <item><term>&lt;Tag of DifferentiableScalarFunction_CompositePolynomial&gt;[1]</term><term>BaseType of DifferentiableScalarFunction_CompositePolynomial</term></item>
    ///     <item><term>&lt;Tag of DifferentiableScalarFunction_CompositePolynomial&gt;[&gt;=32]</term><term>Member data fields of this class</term></item>
    ///     <item><term>&lt;DifferentiableScalarFunction_CompositePolynomial-Tags&gt;[(8+(class version > 0 ? 1:0)),...,9+(class version > 0 ? 1:0)+FctOuter.DoubleLength]</term><term>Ant parameters of inner class</term></item>
    ///     <item><term>&lt;DifferentiableScalarFunction_CompositePolynomial-Tags&gt;[10+(class version > 0 ? 1:0)].DoubleLength</term><term>Length of parameter arrays at tags (11+(class version > 0 ? 1:0),...,10+(class version > 0 ? 1:0]</term></item>
    ///     <item><term>&lt;DifferentiableScalarFunction_CompositePolynomial-Tags&gt;[11+(class version > 0 ? 1:0),...,10+(class version > 0 ? 1:0)+FctInner.DoubleLength]</term><term>Parameters of inner function</term></item>
    ///     <item><term>&lt;DifferentiableScalarFunction_CompositePolynomial-Tags&gt;[(class version>0 ? 1:0)]</term><term>Polynomial coefficient degree (field for serialization)</term></item>
    ///     </list>
    ///     </description>
    /// </item>
    /// </list>
    /// </para>
    /// </remarks>
    /// <version>2.8</version>
    /// <date>16 October 2011, 27 August 2014, 28 December 2017, 12 March 2021</date>
    public class DifferentiableScalarFunction_CompositeLinear :
        DifferentiableScalarFunction_CompositePolynomial
    {
        #region Public
        //                  Constructors
        /// <summary>
        /// Copy constructor. Member data are cloned.
        /// </summary>
        /// <param name="From">Member objects are cloned, In particular, the
        /// outer and inner function.</param>
        public DifferentiableScalarFunction_CompositeLinear( DifferentiableScalarFunction_CompositeLinear From )
            : base( From )
        { Active_ = ( bool[ ] )From.Active_.Clone( ); } // DifferentiableScalarFunction_CompositeLinear

        /// <summary>
        /// Initializing constructor.
        /// </summary>
        /// <param name="Finner">The inner function object. It is cloned
        /// for assignment. Differentiability required for calculation
        /// of the derivative method and indirectly for the Picard method.</param>
        public DifferentiableScalarFunction_CompositeLinear( IDifferentiableScalarFunction Finner )
            : base( Finner, 1 )
        {
            // Both A and B are marked active for fitting in the outer polynomial; this is separate
            // from the Active_ field of this class.
            Fouter_Polynomial.DoubleActive = new bool[ ] { true, true };
        } // DifferentiableScalarFunction_CompositeLinear

        /// <summary>
        /// Least square fitting
        /// </summary>
        /// <param name="Finner">Will not yet be assigned, Dummy with correct
        /// dimensions such that arithmetics can be applied.</param>
        /// <param name="x"></param>
        /// <param name="F"></param>
        public DifferentiableScalarFunction_CompositeLinear( IDifferentiableScalarFunction Finner, double[] x, double[] F )
            : this( Finner )
        {
            // The fit runs after the outer function A + B f has been built with degree 1 by the
            // chained constructor.
            AssignLeastSquareCoeff( x, F );
        } // DifferentiableScalarFunction_CompositeLinear
        #endregion Public
        #region Private
        //
        //                   Member data

        private const int _DoubleLength = 2;
        /// <summary>
        /// All flags start as false; DoubleActive returns this array followed by the inner
        /// function's flags, not the polynomial's flags.
        /// </summary>
        private bool[] Active_ = new bool[ _DoubleLength ];
        //
        //
        //                  Constructor used in deserialization

        protected DifferentiableScalarFunction_CompositeLinear( )
        { } // DifferentiableScalarFunction_CompositeLinear
        //
        //
        //
        // Inherited properties and methods.
        // Inverse { get; }
        // Finner
        // Copy( x, y )
        // AssignLeastSquareCoeff( x, y )
        // AssignNormalization( x, y )
        // Fct( x )
        // DFct( x )
        // Fcts( x )
        // InitParams( FArg_0 )
        // DataDefault()         Sets A = 0, B = 1
        // Clone()
        // GetObjectData( prefix, info, context )
        // ExceptionRequest( Exception ex )
        // ExceptionRequest( Message )
        // Default value of X0 calculated at construction

        public override IDifferentiableScalarFunction Inverse
        {
            get
            {
                // The outer polynomial is A + B y, with Coeff[ 0 ] = A and Coeff[ 1 ] = B.
                var F = FctOuter as Polynomial;
                var Coeff = F.Coeff;
                // No inverse exists when B = 0, because F is then constant, or when the inner
                // function cannot be inverted; null is returned in both cases.
                if ( !( FctInner is IInvertibleScalarFunction ) ||
                    Coeff[ 1 ] == 0 )
                    return null;
                else
                    return
                        new DifferentiableScalarFunction_Composite( (FctInner as IInvertibleScalarFunction).Inverse,
                            new Polynomial( new double[ ] { -Coeff[ 0 ] / Coeff[ 1 ], 1 / Coeff[ 1 ] } ) )
                {
                    // The range of the inverse is the image of this function's range; for example,
                    // with A = 1, B = 2 and f(x) = x, the range [0, 1] maps to [1, 3].
                    Range = Range.Map( Fct )
                };
            }
        } // Inverse

        //
        //
        // Properties inherited from class DifferentiableScalarFunction_CompositePolynomial
        //
        //                  Properties

        //
        /// <summary>
        /// Coefficient A of A + B f( x ) (offset).
        /// </summary>
        public double A
        {
            get { return ( FctOuter as Polynomial ).Coeff[ 0 ]; }
            set { ( FctOuter as Polynomial ).Coeff[ 0 ] = value; }
        } // A

        /// <summary>
        /// Coefficient B of A + B f( x ) (prefactor).
        /// </summary>
        public double B
        {
            get { return ( FctOuter as Polynomial ).Coeff[ 1 ]; }
            set { ( FctOuter as Polynomial ).Coeff[ 1 ] = value; }
        } // B

        public override double[] DoubleData
        {
            get
            {
                // The order is A, B, then the inner parameters; the setters below take the same
                // order.
                return new double[ ] { A, B }.Append( ( FctInner as IParameterizedObject ).DoubleData );
            } // get
            set
            {
                if ( value is null )
                    ExceptionRequest( GetType( ).Name + ".set_DoubleData: Value cannot be null." );
                else if ( value.Length != DoubleLength && value.Length != _DoubleLength )
                    ExceptionRequest( GetType( ).Name + ".set_DoubleData: Size mismatch, value.Length = " +
                            ( value as Array ).Length.ToString( ) + ", expected Lenth = " + DoubleLength.ToString( ) + "." );
                else
                {
                    A = value[ 0 ];
                    B = value[ 1 ];
                    // The inner data start at index 2 and are set only when the full length is
                    // passed.
                    if ( value.Length >= DoubleLength )
                        (FctInner as IParameterizedObject).DoubleData =
                          value.Section( _DoubleLength, ( FctInner as IParameterizedObject ).DoubleLength );
                }
            } // set
        } // DoubleData( )



        public override bool[] DoubleActive
        {
            get { return Active_.Append( ( FctInner as IParameterizedObject ).DoubleActive ); }
            set
            {
                if ( value is null )
                    ExceptionRequest( GetType( ).Name + ".set_DoubleActive: Value cannot be null." );
                else if ( value.Length != DoubleLength && value.Length != _DoubleLength )
                    ExceptionRequest( GetType( ).Name + ".set_DoubleActive: Parameter array size mismatch, value.Length = " +
                          value.Length.ToString( ) + ", expected length = " + DoubleLength.ToString( ) + "." );
                else
                {
                    // Section copies the first two flags, so the caller's array is not kept.
                    Active_ = value.Section( 0, _DoubleLength );
                    if ( value.Length >= DoubleLength )
                        ( FctInner as IParameterizedObject ).DoubleActive = value.Section( _DoubleLength, ( FctInner as IParameterizedObject ).DoubleLength );
                }
            } // set
        } // DoubleActive( )

        public override string[] DoubleName
        {
            get
            {
                return new string[ ] { "A", "B" }.Append(
                             ( FctInner as IParameterizedObject ).DoubleName.Convert( sx => "f." + sx ) );
            } // DoubleName( )
        } // DoubleName

        public override string[] DoubleDataDescription
        {
            get
            {
                return new string[ ]
                          {
                            "Offset A\n" + "F( x ) = A + B f( x )",
                            "Factor B\n" + "F( x ) = A + B f( x )"
                          }.Append( ( FctInner as IParameterizedObject ).DoubleDataDescription );
            } // DoubleDataDescription( )
        } // DoubleDataDescription


        public override IUnitId[] DoubleUnitId
        {
            get
            {
                return new IUnitId[ _DoubleLength ].AssignConst( UnitId.NoneSiOnly ).
                    Append( ( FctInner as IParameterizedObject ).DoubleUnitId );
            } // DoubleUnitId( )
        } // DoubleUnitId( )


        public override IRangeScalar[] DoubleRange
        {
            get
            {
                return new IRangeScalar[ _DoubleLength ].AssignConst( RangeScalar.NegInf2PosInf ).
                    Append( ( FctInner as IParameterizedObject ).DoubleRange );
            } // DoubleRange()
        } // DoubleRange

        public override int DoubleLength
        {
            get
            {
                // Example: an inner function with 3 parameters gives 5.
                return _DoubleLength + ( FctInner as IParameterizedObject ).DoubleLength;
            } // get
        } // DoubleLength( )

        //
        // Methods inherited from class DifferentiableScalarFunction_FctInnerFactorOuter


        public override void DataDefault( )
        {
            (FctInner as IParameterizedObject).DataDefault();
            // A = 0 and B = 1 make F( x ) equal to f( x ).
            A = 0;
            B = 1;
        } // DataDefault

        #endregion // Private
    } // DifferentiableScalarFunction_CompositeLinear
} // Numerics
