using System;
using System.Linq;
using System.Text;
using Basics;




namespace Numerics
{
    /// <summary>
    /// Implements F( x ) = a * A[ f( b + c x) ]
    /// where
    /// <list type="bullet">
    /// <item><term>A, a parameters of member DifferentiableScalarFunction_CompositeFactorOuter.</term></item>
    /// <item><term>a, b, c parameters of class DifferentiableScalarFunction_CompositeLinearInner.</term></item>
    /// </list>
    /// </summary>
    /// <remarks>
    /// <list type="table">
    /// <listheader>
    /// <term>Serialization</term>
    /// </listheader>
    ///     <description>
    ///     Serialization information:
    ///     <list type="table">
    ///     <listheader><term>Tag</term><term>Contents</term></listheader>
    ///     <item><term>&lt;Tag of DifferentiableScalarFunction_CompositeLinearInner &gt;[0]</term><term>ClassVersion of DifferentiableScalarFunction_CompositeFactorInner</term></item>
    ///     <item><term>&lt;Tag of DifferentiableScalarFunction_CompositeLinearInner&gt;[1]</term><term>BaseType of DifferentiableScalarFunction_CompositeFactorInner</term></item>
    ///     <item><term>&lt;Tag of DifferentiableScalarFunction_CompositeLinearInner&gt;&gt;=32]</term><term>Member data fields of this class</term></item>
    ///     <item><term>&lt;DifferentiableScalarFunction_CompositePolynomialInner-Tags&gt;[(8+(ClassVersion SCompositeLinearInner &gt;0 ? 1:0)),...,8+(ClassVersion SCompositeLinearInner&gt ? 1:0)+Fct_CompositeFactorOuter.DoubleLength]</term><term>Member parameters of function Fct_CompositeFactorOuter</term></item>
    ///     <item><term>&lt;Tag of DifferentiableScalarFunction_CompositeLinearInner&gt;[9+(ClassVersion SCompositeLinearInner &gt;0 ? 1:0)].DoubleLength</term><term>Parameter array length of subsequent member of polynomial</term></item>
    ///     <item><term>&lt;Tag of DifferentiableScalarFunction_CompositeLinearInner&gt;</term><term>&lt;Parameter arrays of subsequent member of linear polynomial&gt;</term><term>Member parameters of  function FctInner[1]</term></item>
    ///     </list>
    ///     </description>
    /// </item>
    /// </list>
    /// </remarks>
    /// <version>2.8</version>
    /// <date> 16 October 2011, 27 August 2014, 28 December 2017, 12 March 2021</date>
    public class DifferentiableScalarFunction_CompositeLinearInnerFactorOuter :
        DifferentiableScalarFunction_CompositeLinearInner, IParameterizedObject,
        IDifferentiableScalarFunctionLeastSquare
    {
        #region Public
        //          Constructors
        /// <summary>
        /// Copy constructor with cloning of member data.
        /// </summary>
        /// <param name="From"></param>
        public DifferentiableScalarFunction_CompositeLinearInnerFactorOuter( DifferentiableScalarFunction_CompositeLinearInnerFactorOuter From )
            : base( From )
        {
            // The outer function is cloned by the base constructor, so both references are taken
            // again from the clone rather than from From. FctMiddle has to be the clone's inner
            // function, not the middle function of From.
            Fct_CompositeFactorOuter = FctOuter as DifferentiableScalarFunction_CompositeFactorOuter;
            FctMiddle = Fct_CompositeFactorOuter.FctInner as IInvertibleScalarFunction;
            // The activity flags are cloned, so changing them on the copy leaves the source
            // unchanged.
            Active_ = From.Active_.CloneSmart( );
        } // DifferentiableScalarFunction_CompositeLinearInnerFactorOuter

        /// <summary>
        /// Initializing constructor with cloning of member data.
        /// </summary>
        /// <param name="Fmiddle">The innermost function of the composition.
        /// <list type="bullet">
        /// <item><term>It is the function f( b + c x ).</term></item>
        /// <item><term>It must be a member nd not a parameter
        /// object so that it persists if a smart wrapper that is bound
        /// to this instance becomes invalid and is replaced with another one.</term></item>
        /// </list>
        /// </param>
        /// <param name="Aouter">Factor A in the outer function. It is only a dummy for correct initialization.
        /// Because of the least square fit, its parameters are dependent and
        /// cannot be fitted independently.</param>
        /// <param name="Binner">Offset or inner shift b in the inner function.</param>
        /// <param name="Cinner">Factor in the inner function.</param>
        public DifferentiableScalarFunction_CompositeLinearInnerFactorOuter( IInvertibleScalarFunction Fmiddle,
            double Aouter, double Binner, double Cinner )
            : base( new DifferentiableScalarFunction_CompositeFactorOuter( Fmiddle, Cinner ) )
        {
            // The base stores its own outer object, so the reference is taken from FctOuter.
            Fct_CompositeFactorOuter = FctOuter as DifferentiableScalarFunction_CompositeFactorOuter;
            FctMiddle = Fmiddle;
            // A sets the outer factor, B the inner offset and C the inner slope; this order
            // matches the parameter arrays used by DoubleData.
            A = Aouter;
            B = Binner;
            C = Cinner;
        } // DifferentiableScalarFunction_CompositeLinearInnerFactorOuter

        /// <summary>
        /// Least square fitting.
        /// </summary>
        /// <param name="Fmiddle">Will not yet be assigned, Dummy with correct
        /// dimensions such that arithmetics can be applied.</param>
        /// <param name="x"></param>
        /// <param name="F"></param>
        public DifferentiableScalarFunction_CompositeLinearInnerFactorOuter( IInvertibleScalarFunction Fmiddle,
            double[] x, double[] F )
            : this( Fmiddle, 0, 1, 1 )
        {
            // The start values A = 0, B = 1 and C = 1 are overwritten by the fit.
            AssignLeastSquareCoeff( x, F );
        } // DifferentiableScalarFunction_CompositeLinearInnerFactorOuter

        public override void SetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
        {
            base.SetObjectData( prefix, info, context );
            // Deserialization rebuilds FctOuter, so both cached references must be rebound after
            // the base call.
            Fct_CompositeFactorOuter = FctOuter as DifferentiableScalarFunction_CompositeFactorOuter;
            FctMiddle = Fct_CompositeFactorOuter.FctInner as IInvertibleScalarFunction;
        } // SetObjectData


        //        Inherited properties and methods.
        // Inverse
        // Finner
        // Copy( x, y )
        // Fcts( x )
        // InitParams( FArg_0 )
        // DataDefault()         Sets A = 1, B = 0, C=1
        // Clone()
        // GetObjectData( prefix, info, context )
        // ExceptionRequest( Exception ex )
        // ExceptionRequest( Message )
        //          Properties
        /// <summary>
        /// The inverse function.
        /// </summary>
        /// <remarks>
        /// Difference to Inverse of base class: f( a x + b ) -> ( x - b )/a
        /// </remarks>
        public override IDifferentiableScalarFunction Inverse
        {
            get
            {
                // F = A f( B + C x ) inverts to x = ( f^-1( y / A ) - B ) / C. The terms -B/C and
                // 1/C form the outer linear part, and 1/A is the inner factor. A = 0 or C = 0
                // gives infinite coefficients.
                return new DifferentiableScalarFunction_CompositeFactorInnerLinearOuter(
                       FctMiddle.Inverse as IInvertibleScalarFunction, -B / C, 1 / C, 1 / A )
                {
                    Range = Range.Map( Fct )
                };

            } // Inverse
        } // Inverse

        /// <summary>
        /// Assign coefficients by applying a least square fit to a series
        /// of Cartesian points.
        /// </summary>
        /// <param name="x">Argument values of the function.</param>
        /// <param name="F">Function values at x.</param>
        public override double AssignLeastSquareCoeff( double[] x, double[] F )
        {
            // On mismatched lengths, A and B are set to NaN and NaN is returned; C is kept.
            if ( x.Length != F.Length )
            {
                ExceptionRequest( GetType( ).Name + ".AssignLeastSquareCoeff: Array size mismatch, x.Length = " + x.Length.ToString( )
                  + ", F_x.Length= " + F.Length.ToString( ) + "." );
                A = Double.NaN;
                B = Double.NaN;
                return Double.NaN;
            }
            // x and F are scaled by their largest magnitudes, so the search domain for a is
            // independent of the data scale. A data set of all zeros divides by zero.
            var F_Range = F.ToRangeAbs( );
            var x_max = x.ToRangeAbs( ).Max;
            var F_max = F_Range.Max;
            //
            var nx = x.Convert( dx => dx / x_max );
            var nF = F.Convert( dx => dx / F_max );
            var nF_min = F_Range.Min / F_Range.Max;
            var cd = new CorrelationData( );
            // The inverse of the middle function is the f of the sums, so the fit is done in the
            // variable f^-1( a F ).
            cd.Assign( nx, nF, FctMiddle.Inverse );
            // The root of this function is the value of a at which two estimates of the inner
            // slope agree. The first estimate comes from the derivative-weighted normal equation,
            // the second from an ordinary linear regression of f( a F ) on x.
            var Bis = new BisectorScalar( a =>
            {
                cd.Assign( a );
                return ( cd.sum_f_df_F * cd.sum_1 - cd.sum_f * cd.sum_df_F ) /
                  ( cd.sum_df_F_x * cd.sum_1 - cd.sum_df_F * cd.sum_x ) -
                  ( cd.sum_f_x * cd.sum_1 - cd.sum_f * cd.sum_x ) /
                  ( cd.sum_x2 * cd.sum_1 - cd.sum_x * cd.sum_x );
            } );
            Bis.Eps = 1e-6;
            Bis.StepNum_max = 6000;
            var Domain_min = 1e-4;
            var Domain_max = 100d;
            // Sign of A' = A / ( B - C*x_0 ) from slope of the asymptotes.
            A = Bis.solve_FromMax( Domain_min, Domain_max, 50 );
            // The sums must be recomputed at the root before C and B are formed from them.
            cd.Assign( A );
            // Linear regression of f( a F_k ) on x_k: C is the slope, and B below is the
            // intercept, mean(f) - C mean(x).
            C =
                ( cd.sum_f_x * cd.sum_1 - cd.sum_f * cd.sum_x ) /
                ( cd.sum_x2 * cd.sum_1 - cd.sum_x * cd.sum_x );
            B = ( cd.sum_f - C * cd.sum_x ) / cd.sum_1;
            // a multiplies F inside f^-1, so the outer factor is 1 / a.
            A = 1 / A;

            // The scaling is undone: C was fitted against x / x_max, and A against F / F_max. B is
            // unaffected because x scales only the slope. Example: with x_max = 10 and a fitted C
            // of 2, the stored C is 0.2.
            C /= x_max;
            A *= F_max;
            // The bisector's remaining error is returned, not the residual of the fit.
            return Bis.Error;
        } // AssignLeastSquareCoeff( x, y )

        #endregion Public

        #region Protected

        //
        //       Least square support
        public override int NumberOfLeastSquarePointsMin
        {
            // Three points are needed for the three coefficients A, B and C.
            get { return 3; }
        } // NumberOfLeastSquarePointsMin


        /// <summary>
        ///  Factor A in the outer function. Because of the least square fitting,
        ///  it is not an independent variable. A more suitable parameter
        ///  is the offset B
        /// </summary>
        public override double A
        {
            // A is the factor of the outer object, which in this class is F = A f( ... ).
            get { return Fct_CompositeFactorOuter.A; }
            set { Fct_CompositeFactorOuter.A = value; }
        } // A


        /// <summary>
        /// Offset or inner shift b in the inner function.
        /// </summary>
        public override double B
        {
            // The letters shift against the base class: B here is the base's A (the offset), and C
            // is the base's B (the slope).
            get { return base.A; }
            set { base.A = value; }
        } // B


        /// <summary>
        /// Factor in the inner function.
        /// </summary>
        public double C
        {
            get { return base.B; }
            set { base.B = value; }
        } // C

        double[] IParameterizedObject.DoubleData
        {
            get
            {
                // The order is A, B, C, then the middle function's parameters starting at index 3.
                return new double[ ] { A, B, C }.Append( ( FctMiddle as IParameterizedObject ).DoubleData );
            } // get
            set
            {
                if ( value is null )
                    ExceptionRequest( GetType( ).Name + ".set_DoubleData: Value cannot be null." );
                else if ( value.Length != _DoubleLength && value.Length != DoubleLength )
                    ExceptionRequest( GetType( ).Name + ".set_DoubleData: Size mismatch, value.Length = " +
                            ( value as Array ).Length.ToString( ) + ", expected Lenth = " + DoubleLength.ToString( ) + "." );
                else
                {
                    A = value[ 0 ];
                    B = value[ 1 ];
                    C = value[ 2 ];
                    if ( value.Length >= DoubleLength )
                        ( FctMiddle as IParameterizedObject ).DoubleData =
                          value.Section( _DoubleLength, ( FctMiddle as IParameterizedObject ).DoubleLength );
                }
            } // set
        } // DoubleData( )


        /// <summary>
        /// In the least square fitting, the independent variable is the inner
        /// function which is never inactive anyway.
        /// </summary>
        bool[] IParameterizedObject.DoubleActive
        {
            // The middle function's flags follow the three flags of this class.
            get { return Active_.Append( ( FctMiddle as IParameterizedObject ).DoubleActive ); }
            set
            {
                if ( value is null )
                    ExceptionRequest( GetType( ).Name + ".set_DoubleActive: Value cannot be null." );
                else if ( value.Length != _DoubleLength && value.Length != DoubleLength )
                    ExceptionRequest( GetType( ).Name + ".set_DoubleActive: Parameter array size mismatch, value.Length = " +
                          value.Length.ToString( ) + ", expected length = " + DoubleLength.ToString( ) + "." );
                else
                {
                    // The first three flags are copied; the middle function's flags start at index
                    // 3.
                    Active_ = value.Section( 0, _DoubleLength );
                    if ( value.Length >= DoubleLength )
                        ( FctMiddle as IParameterizedObject ).DoubleActive = value.Section( _DoubleLength, ( FctMiddle as IParameterizedObject ).DoubleLength );
                }
            } // set
        } // DoubleActive( )

        string[] IParameterizedObject.DoubleName
        {
            get
            {
                return new string[ ] { "A", "B", "C" }.Append( ( FctMiddle as IParameterizedObject ).DoubleName.Convert( sx => "f." + sx ) );
            } // DoubleName( )
        } // DoubleName

        string[] IParameterizedObject.DoubleDataDescription
        {
            get
            {
                return new string[ ]
                          {
                            "Offset A\n" + "F( x ) = A f( B + C x )",
                            "Outer factor B\n" + "F( x ) = A f( B + C x )",
                            "Inner factor C\n" + "F( x ) = A f( B + C x )",
                          }.Append( ( FctMiddle as IParameterizedObject ).DoubleDataDescription );
            } // DoubleDataDescription( )
        } // DoubleDataDescription


        IUnitId[] IParameterizedObject.DoubleUnitId
        {
            get
            {
                return new IUnitId[ _DoubleLength ].AssignConst( UnitId.NoneSiOnly ).Append(
                    ( FctMiddle as IParameterizedObject ).DoubleUnitId );
            } // DoubleUnitId( )
        } // DoubleUnitId( )

        IRangeScalar[] IParameterizedObject.DoubleRange
        {
            get
            {
                return new IRangeScalar[ _DoubleLength ].AssignConst( RangeScalar.NegInf2PosInf ).
                    Append( ( FctMiddle as IParameterizedObject ).DoubleRange );
            } // DoubleRange()
        } // DoubleRange

        int IParameterizedObject.DoubleLength
        {
            get
            {
                return _DoubleLength + ( FctMiddle as IParameterizedObject ).DoubleLength;
            } // DoubleLength( )
        } // DoubleLength

        //
        // Methods inherited from class DifferentiableScalarFunction_CompositeLinearInner

        void IParameterizedObject.DataDefault( )
        {
            (FctMiddle as IParameterizedObject).DataDefault();
            // A = 1, B = 0 and C = 1 make F( x ) = f( x ).
            A = 1;
            B = 0;
            C = 1;
        } // DataDefault


        public override object Clone( )
        {
            return new DifferentiableScalarFunction_CompositeLinearInnerFactorOuter( this );
        } // Clone

        #endregion Protected
        #region Private
        //
        //               Member Data
        //
        const int _DoubleLength = 3;
        DifferentiableScalarFunction_CompositeFactorOuter Fct_CompositeFactorOuter;
        /// <summary>
        /// The middle function is the inner function of the outer factor object; it must be taken
        /// from that object again after cloning or deserialization.
        /// </summary>
        IInvertibleScalarFunction FctMiddle;
        private bool[] Active_ = new bool[ _DoubleLength ].AssignConst( true );
        //
        //
        //              Least square support
        private class CorrelationData
        {
            /// <summary>
            /// The test value of the scaling factor; NaN after Assign( x, F, f ), so the first
            /// Assign( a ) always computes the sums.
            /// </summary>
            public double a;                 // Scaling factor f( a x_k F_k )

            //
            // Hide setters and getters IDifferentiableScalarFunction functions f.
            // Must be accessed with Fcts method only.
            //
            private Func<double, int, double[]> f_Fct;    // f.Fcts. Differentiable scalar function f.

            public double[] x;
            public double[] F;

            // sum_f_df_F = sum[ f'(a x_k F_k ) F_k f( a x_k ) ]}.
            // f' = df/dx( a x_k F_k)
            public double sum_f_df_F;

            // sum_f = sum[ f( a x_k F_k ) ].
            public double sum_f;

            // sum_df_F = sum[ f'( a x_k F_k ) F_k ]}.
            public double sum_df_F;

            // sum_f_x = sum[ f( a x_k F_k ) x_k ].
            public double sum_f_x;

            // sum_df_F_x = sum[ f'( a x_k F_k ) F_k x_k ]
            public double sum_df_F_x;

            // sum_x = sum[ x ]
            public double sum_x;

            // sum_x2 = sum[ x^2 ]
            public double sum_x2;

            /// <summary>
            /// sum_1 is the number of points, stored as a double for the normal equations.
            /// </summary>
            public double sum_1;

            /// <summary>
            /// To be called a priori to Assign( double[] x, double[] F, IDifferentiable... f, double a )
            /// at the mercy of library user.
            /// </summary>
            /// <param name="x">Function arguments.</param>
            /// <param name="F">Function values.</param>
            /// <param name="f">f must be one parameter smart wrapper of a parameterized object.</param>
            public void Assign( double[] x, double[] F, IDifferentiableScalarFunction f )
            {
                if ( x.Length != F.Length )
                    throw new Exception( "CorrelationData.Assign: Array size mismatch, x.Length = " + x.Length.ToString( )
                        + ", F.Length = " + F.Length.ToString( ) + "." );
                this.x = x;
                this.F = F;
                // Only the Fcts delegate is kept. It returns the value and the first derivative
                // when called with order 1.
                this.f_Fct = f.Fcts;
                sum_f_df_F = 0d;
                sum_f = 0d;
                sum_df_F = 0d;
                sum_f_x = 0d;
                sum_df_F_x = 0d;
                this.sum_1 = x.Length;
                // sum_x and sum_x2 do not depend on a, so they are computed once here and not in
                // Assign( a ).
                sum_x = x.ToSum( dx => dx );
                sum_x2 = x.ToSum( dx => dx * dx );
                this.a = Double.NaN;
            } // Assign()

            /// <summary>
            /// To be called by the minimizing procedure.
            /// </summary>
            /// <param name="a">Coefficient a in f( a x_k F_k ) that is currently tested.</param>
            /// <param name="x">Function arguments.</param>
            /// <param name="F">Function values.</param>
            /// <param name="f">f must be one parameter smart wrapper of a parameterized object.</param>
            public void Assign( double a, double[] x, double[] F, IDifferentiableScalarFunction f )
            {
                Assign( x, F, f );
                Assign( a );
            } // Assign( a..)

            /// <summary>
            /// Assign is inefficient if a identical to latest a.
            /// </summary>
            /// <param name="a"></param>
            public void Assign( double a )
            {
                // The sums are reused when the bisector passes the same a again. A NaN a never
                // matches itself, so it is always recomputed.
                if ( a == this.a )
                    return;
                this.a = a;
                sum_f_df_F = 0d;
                sum_f = 0d;
                sum_df_F = 0d;
                sum_f_x = 0d;
                sum_df_F_x = 0d;

                for ( int k = 0; k < x.Length; k++ )
                {
                    var dx = x[ k ];
                    var dF = F[ k ];
                    // The argument is a F_k; x_k only weights the sums. FDx[ 0 ] is f and FDx[ 1 ]
                    // is f'.
                    var FDx = f_Fct( a * dF, 1 );
                    sum_f_df_F += FDx[ 0 ] * FDx[ 1 ] * dF; // FDx[ 0 ] = f( a F_k ), FDx[ 1 ] = df/dx(a F_k )
                    sum_f += FDx[ 0 ];
                    sum_df_F += FDx[ 1 ] * dF;
                    sum_f_x += FDx[ 0 ] * dx;
                    sum_df_F_x += FDx[ 1 ] * dF * dx;
                } // for
            } // Assign( a )
        } // class CorrelationData

        #endregion Private
    } // DifferentiableScalarFunction_CompositeLinearInnerFactorOuter
} // Numerics
