using System;
using System.Linq;
using System.Text;
using Basics;


namespace Numerics
{
    /// <summary>
    /// Implements a function of a linear argument, F( x ) = f( A + B x ).
    /// </summary>
    /// <remarks>
    /// NComposition class needed because of closure of operations applied to
    /// functions.
    /// <para>
    /// <list type="table">
    /// <listheader>
    /// <term>Serialization</term>
    /// </listheader>
    ///     <description>
    ///     Serialization information:
    ///     <list type="table">
    ///     <listheader><term>Tag</term><term>Contents</term></listheader>
    ///     <item><term>&lt;Tag of DifferentiableScalarFunction_CompositePolynomialInner&gt;[0]</term><term>ClassVersion of DifferentiableScalarFunction_CompositeFactorInner</term></item>
    ///     <item><term>&lt;Tag of DifferentiableScalarFunction_CompositePolynomialInner&gt;[1]</term><term>BaseType of DifferentiableScalarFunction_CompositeFactorInner</term></item>
    ///     <item><term>&lt;Tag of DifferentiableScalarFunction_CompositePolynomialInner&gt;[&gt;=32]</term><term>Member data fields of this class</term></item>
    ///     <item><term>&lt;DifferentiableScalarFunction_CompositePolynomialInner-Tags&gt;[(8+(class version > 0 ? 1:0)),...,9+(class version > 0 ? 1:0)+FctOuter.DoubleLength]</term><term>Parameters of outer function</term></item>
    ///     <item><term>&lt;DifferentiableScalarFunction_CompositePolynomialInner-Tags&gt;[10+(class version > 0 ? 1:0)].DoubleLength</term><term>Length of parameter arrays at tags (11+(class version > 0 ? 1:0),...,10+(class version > 0 ? 1:0)+FctInner.DoubleLength]</term></item>
    ///     <item><term>&lt;DifferentiableScalarFunction_CompositePolynomialInner-Tags&gt;[11+(class version > 0 ? 1:0),...,10+(class version > 0 ? 1:0)+FctInner.DoubleLength]</term><term>Parameters of inner function</term></item>
    ///     <item><term>&lt;DifferentiableScalarFunction_CompositePolynomialInner-Tags&gt;[(class version>0 ? 1:0)]</term><term>Polynomial coefficient degree (field for serialization)</term></item>
    ///     </list>
    ///     </description>
    /// </item>
    /// </list>
    /// </para>
    /// </remarks>
    /// <version>2.8</version>
    /// <date>16 October 2011, 27 August 2014, 28 December 2017, 12 March 2021</date>
    public class DifferentiableScalarFunction_CompositeLinearInner :
        DifferentiableScalarFunction_CompositePolynomialInner
    {
        #region Public
        //         Constructors
        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="From">Member objects are cloned.</param>
        public DifferentiableScalarFunction_CompositeLinearInner( DifferentiableScalarFunction_CompositeLinearInner From )
            : base( From )
        { Active_ = ( bool[ ] )From.Active_.Clone( ); } // DifferentiableScalarFunction_CompositeLinearInner

        /// <summary>
        /// Initializing constructor.
        /// </summary>
        /// <param name="Fouter">The outer function for the multiplication. Clone is
        /// assigned.</param>
        public DifferentiableScalarFunction_CompositeLinearInner( IDifferentiableScalarFunction Fouter )
            : base( Fouter, 1 )
        { } // DifferentiableScalarFunction_CompositeLinearInner

        /// <summary>
        /// The fit runs after the inner polynomial A + B x has been built with degree 1 by the
        /// chained constructor.
        /// </summary>
        public DifferentiableScalarFunction_CompositeLinearInner( IDifferentiableScalarFunction Fouter,
            double[] x, double[] F )
            : this( Fouter )
        {
            AssignLeastSquareCoeff( x, F );
        } // DifferentiableScalarFunction_CompositeLinearInner
        #endregion Public

        #region Protected
        //
        //
        //         Methods
        public override void GetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
        {
            // The underscore extends the prefix, so this class's tags 10 and 11 do not clash with
            // the base class's tags under the same prefix. SetObjectData must add the same suffix.
            prefix += "_";
            base.GetObjectData( prefix, info, context );
            // Tag 10 holds ClassVersion, which SetObjectData reads back as an Int32.
            info.AddValue( prefix + ( 10 ).ToString(), ClassVersion );
            // A null Inverse_ is stored too; in that case the Inverse getter computes the inverse
            // again.
            info.AddValue( prefix + ( 11 ).ToString(), Inverse_ );

        } // GetObjectData

        public override void SetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
        {
            // The same suffix as in GetObjectData must be added, or the tags are not found.
            prefix += "_";
            base.SetObjectData( prefix, info, context );
            // Tags 10 and 11 are read only when a class version was deserialized, that is when it
            // is not negative.
            if ( ClassVersionDeserialized >= 0 )
            {
                var DoubleLength_ = info.GetInt32( prefix + ( 10 ).ToString( ) );
                Inverse_ = info.GetValue( prefix + ( 11 ).ToString( ), typeof( IDifferentiableScalarFunction ) )
                    as IDifferentiableScalarFunction;
            }
        } // SetObjectData
        #endregion Protected

        #region Public
        //        Inherited properties and methods.
        // Inverse
        // Finner
        // Copy( x, y )
        // AssignLeastSquareCoeff( x, y )
        // AssignNormalization( x, y )
        // Fcts( x )
        // InitParams( FArg_0 )
        // Clone()
        // ExceptionRequest( Exception ex )
        // ExceptionRequest( Message )
        //          Properties

        public override IDifferentiableScalarFunction Inverse
        {
            get
            {
                // A set inverse takes precedence over the computed one; it is not recomputed when
                // A or B change later.
                if ( Inverse_ != null )
                    return Inverse_;
                var F = FctInner as Polynomial;
                var Coeff = F.Coeff;
                // F = f( A + B x ) has the inverse x = ( f^-1( y ) - A ) / B, which needs B to be
                // nonzero and f to be invertible; otherwise null is returned.
                if ( !( FctOuter is IInvertibleScalarFunction ) || Coeff[ 1 ] == 0 )
                    return null;
                else
                    return new DifferentiableScalarFunction_Composite(
                        new Polynomial( new double[ ] { -Coeff[ 0 ] / Coeff[ 1 ], 1 / Coeff[ 1 ] } ),
                        ( FctOuter as IInvertibleScalarFunction ).Inverse )
                    {
                        Range = Range.Map( Fct )
                    };
            } // get 
            set
            {
                Inverse_ = value;
            } // set
        } // Inverse

        //
        //
        // Properties inherited from class DifferentiableScalarFunction_CompositePolynomialInner


        /// <summary>
        /// Coeffiicent A of f( A + B x ) (offset).
        /// </summary>
        public virtual double A
        {
            // Coeff[ 0 ] of the inner polynomial is the offset and Coeff[ 1 ] is the slope.
            get { return ( FctInner as Polynomial ).Coeff[ 0 ]; }
            set { ( FctInner as Polynomial ).Coeff[ 0 ] = value; }
        } // A

        /// <summary>
        /// Coeffiicent B of f( A + B x ) (prefactor).
        /// </summary>
        public virtual double B
        {
            get { return ( FctInner as Polynomial ).Coeff[ 1 ]; }
            set { ( FctInner as Polynomial ).Coeff[ 1 ] = value; }
        } // B


        public override double[] DoubleData
        {
            get
            {
                return new double[ ] { A, B }.Append( ( FctOuter as IParameterizedObject ).DoubleData );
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
                    // The outer parameters start at index 2 and are set only for the full length.
                    if ( value.Length >= DoubleLength )
                        ( FctOuter as IParameterizedObject ).DoubleData =
                          value.Section( _DoubleLength, ( FctOuter as IParameterizedObject ).DoubleLength );
                }
            } // set
        } // DoubleData( )



        public override bool[] DoubleActive
        {
            get { return Active_.Append( ( FctOuter as IParameterizedObject ).DoubleActive ); }
            set
            {
                if ( value is null )
                    ExceptionRequest( GetType( ).Name + ".set_DoubleActive: Value cannot be null." );
                else if ( value.Length != DoubleLength && value.Length != _DoubleLength )
                    ExceptionRequest( GetType( ).Name + ".set_DoubleActive: Parameter array size mismatch, value.Length = " +
                          value.Length.ToString( ) + ", expected length = " + DoubleLength.ToString( ) + "." );
                else
                {
                    // The first two flags are copied; the outer function's flags go to the outer
                    // function.
                    Active_ = value.Section( 0, _DoubleLength );
                    if ( value.Length >= DoubleLength )
                        ( FctOuter as IParameterizedObject ).DoubleActive = value.Section( _DoubleLength, ( FctOuter as IParameterizedObject ).DoubleLength );
                }
            } // set
        } // DoubleActive( )

        public override string[] DoubleName
        {
            get
            {
                return new string[ ] { "A", "B" }.Append( ( FctOuter as IParameterizedObject ).DoubleName.Convert( sx => "f." + sx ) );
            } // DoubleName( )
        } // DoubleName

        public override string[] DoubleDataDescription
        {
            get
            {
                return new string[ ]
                {
                    "Offset A\n" +
                    "F( x ) = f( A + B x )",
                    "Factor B\n" +
                    "F( x ) = f( A + B x )"
                }.Append( ( FctOuter as IParameterizedObject ).DoubleDataDescription );
            } // DoubleDataDescription( )
        } // DoubleDataDescription


        public override IUnitId[] DoubleUnitId
        {
            get
            {
                return new IUnitId[ _DoubleLength ].AssignConst( UnitId.NoneSiOnly ).
                    Append( ( FctOuter as IParameterizedObject ).DoubleUnitId );
            } // DoubleUnitId( )
        } // DoubleUnitId( )


        public override IRangeScalar[] DoubleRange
        {
            get
            {
                return new IRangeScalar[ _DoubleLength ].AssignConst( RangeScalar.NegInf2PosInf ).
                    Append( ( FctOuter as IParameterizedObject ).DoubleRange );
            } // get
        } // DoubleRange

        public override int DoubleLength
        {
            get { return _DoubleLength + ( FctOuter as IParameterizedObject ).DoubleLength; }
        } // DoubleLength

        // Methods inherited from class DifferentiableScalarFunction_FctInnerFactorOuter

        /// <summary>
        /// Sets the defaults of the outer function and A = 0, B = 1.
        /// </summary>
        public override void DataDefault( )
        {
            ( FctOuter as IParameterizedObject ).DataDefault( );
            // A = 0 and B = 1 make the inner argument equal to x, so F( x ) = f( x ).
            A = 0;
            B = 1;
        } // DataDefault

        #endregion Public
        #region Private
        //        Member Data
        private const int ClassVersion = 0;
        const int _DoubleLength = 2;
        /// <summary>
        /// A set inverse replaces the computed one and is serialized under tag 11.
        /// </summary>
        IDifferentiableScalarFunction Inverse_ = null;
        private bool[] Active_ = new bool[ _DoubleLength ];
        //
        //
        //        Constructor used in deserialization

        protected DifferentiableScalarFunction_CompositeLinearInner( )
        { } // DifferentiableScalarFunction_CompositeLinearInner
        #endregion Private

    } // DifferentiableScalarFunction_CompositeLinearInner
} // Numerics
