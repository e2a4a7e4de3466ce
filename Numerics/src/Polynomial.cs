using System;
using System.Text;

using System.ComponentModel;






namespace Numerics
{
using Basics;

/// <summary> Real-valued polynomial function with implementation of IDifferentiableScalarFunction. </summary>
[LicenseProvider( typeof( BaseLicenseProvider ) )]
public class Polynomial : ObjectParameterized , IDifferentiableScalarFunction , IDifferentiableScalarFunctionLeastSquare
    {
    /// <summary> Static function for real-valued polynomial function evaluation </summary>
    public static double Evaluate( double x , params Double[ ] Coeff )
        {
        Double sum = 0.0;
        for ( int j = Coeff.Length-1 ; j >= 0 ; j-- ) sum = sum * x + Coeff[ j ];
        return sum;
        }

    // *******************************************
    // ***************** Data ********************
    // *******************************************

    /// <summary> Polynomial order as used for the calculation of least square coeffients of polynomial representation of sampling points.
    /// <para/> Polynomial order must be larger than 0.
    /// </summary> 
    public Int32 AssignLeastSquareCoeff_Order = 1;


    // *******************************************
    // ***************** Fields ******************
    // *******************************************

    private Double[ ] Coeff_ = new Double[ 0 ];
    private Double[ ] Faculty = new Double[ 0 ];
    private bool[ ] Active_ = new bool[ 0 ];
    private IRangeScalar Range_ = RangeScalar.NegInf2PosInf;


    // **************************************************************
    // ***************** Constructors and Cloning *******************
    // **************************************************************
    /// <summary> Protected standard constructor with initialization of 'Coeff' field with new Double[ 0 ] </summary>
    protected Polynomial()
        {
        if ( LicenseManager.Validate( typeof( Polynomial ) , this ).LicenseKey.CompareTo( typeof( Polynomial ).GUID.ToString() ) != 0 ) throw
          new System.Exception( "License for '" + GetType().FullName + "' was not granted." );
        }

    /// <summary> Copy constructor for All-Type copies </summary>
    public Polynomial( Polynomial From )
        : base( From )
        {
        Range = ( ( ICloneable ) From.Range ).Clone() as IRangeScalar;
        this.Coeff = From.Coeff.Clone() as Double[ ];
        Active_ = From.Active_.Clone() as bool[ ];
        }

    /// <summary> Constructor for least square polynomial creation from argument vector </summary>
    public Polynomial( Double[ ] x , Double[ ] P_x , int order )
        {
        AssignLeastSquareCoeff( x , P_x , order );
        }

    /// <summary> Constructor for least square polynomial creation from argument vector </summary>
    public Polynomial( Double[ ] x , Double[ ] P_x , int IndexFirst , int Length , int order )
        {
        AssignLeastSquareCoeff( x , P_x , IndexFirst , Length , order );
        }

    /// <summary> Constructor for least square polynomial creation from argument vector </summary>
    public Polynomial( Double[ ] x , Double[ ] P_x , int order_min , int order_max , Double accuracy )
        {
        AssignLeastSquareCoeff( x , P_x , order_min , order_max , accuracy );
        }

    /// <summary> Constructor for zero-order polynomial with a single constant coefficient. </summary>
    public Polynomial( Double P_x )
        {
        this.Coeff = new double[ ] { P_x };
        }

    /// <summary> Constructor with 'new Polynomial( Coeff )' where 'Coeff' is an array of polynomial coefficients. </summary>
    public Polynomial( params Double[ ] Coeff )
        {
        this.Coeff = Coeff;
        }

    /// <summary> Calculation of coefficients for interpolation of real-valued function samples points at 'x[ IndexFirst],.., x[ IndexFirst+ Length-1] with polynomials of order 'order'. </summary>
    public Double AssignLeastSquareCoeff( Double[ ] x , Double[ ] P_x , int IndexFirst , int Length , int order )
        {
        if ( x.LengthSafe() < IndexFirst+ Length )
            {
            ExceptionRequest( "Polynomial.AssignLeastSquareCoeff: Array size mismatch, x.Length = " + x.LengthSafe().ToString() +
                              " does not cover index range IndexFirst = " + IndexFirst.ToString() + ", Length = " + Length.ToString() + "." );
            Coeff = null;
            return Double.NaN;
            }
        if ( P_x.LengthSafe() < IndexFirst + Length )
            {
            ExceptionRequest( "Polynomial.AssignLeastSquareCoeff: Array size mismatch, P_x.Length = " + P_x.LengthSafe().ToString() +
                              " does not cover index range IndexFirst = " + IndexFirst.ToString() + ", Length = " + Length.ToString() + "." );
            Coeff = null;
            return Double.NaN;
            }
        order = Math.Min( order , Length - 1 );
        Double[ ] S = new Double[ 2 * ( order + 1 ) ];
        Double[ ] T = new Double[ order + 1 ];
        Double el;
        Double x_k;
        for ( int k = 0 ; k < Length ; k++ )
            {
            x_k = x[ IndexFirst+k ];
            el = 1.0;
            for ( int r = 0 ; r < T.Length ; r++ )
                {
                S[ r ] += el;
                T[ r ] += el * P_x[ IndexFirst + k ];
                el *= x_k;
                }
            for ( int r = T.Length ; r < S.Length ; r++ )
                {
                S[ r ] += el;
                el *= x_k;
                }
            }
        Double[,] A = new Double[ order + 1 , order + 1 ];
        for ( int s = 0 ; s <= order ; s++ )
            for ( int t = 0 ; t <= order ; t++ ) A[ s , t ] = S[ s + t ];
        LinearEquSystem les = new LinearEquSystem();
        ExceptionInvoker_Add( les );
        Coeff = les.solve( A , T );
        ExceptionInvoker_Remove( les );
        if ( Coeff.Length == 0 ) return Double.NaN;
        Double electr = 0.0;
        for ( int k = 0 ; k < Length ; k++ ) electr = Math.Max( Math.Abs( P_x[ IndexFirst+k ] - Fct( x[ IndexFirst+k ] ) ) , electr );
        return electr;
        }

    /// <summary> Calculation of coefficients for interpolation of real-valued function samples points at 'x' with polynomials of order 'order'. </summary>
    public Double AssignLeastSquareCoeff( Double[ ] x , Double[ ] P_x , int order )
        {
        if ( x.LengthSafe() != P_x.LengthSafe() )
            {
            ExceptionRequest( "Polynomial.AssignLeastSquareCoeff: Array size mismatch, x.Length = " + x.Length.ToString() +
                              ", P_x.Length= " + ( P_x.Length ).ToString() + "." );
            Coeff = new Double[ 0 ];
            return Double.NaN;
            }
        order = Math.Max( 0 , Math.Min( order , x.Length - 1 ) );
        
        Double[ ] S = new Double[ 2 * ( order+1 ) ];
        Double[ ] T = new Double[ order+1 ];
        Double el;
        for ( int k = 0 ; k < x.Length ; k++ )
            {
            Double x_k = x[ k ];
            el = 1.0;
            for ( int r = 0 ; r < T.Length ; r++ )
                {
                S[ r ] += el;
                T[ r ] += el * P_x[ k ];
                el *= x_k;
                }
            for ( int r = T.Length ; r < S.Length ; r++ )
                {
                S[ r ] += el;
                el *= x_k;
                }
            }
        Double[ , ] A = new Double[ order + 1 , order + 1 ];
        for ( int s = 0 ; s <= order ; s++ )
            for ( int t = 0 ; t <= order ; t++ ) A[ s , t ] = S[ s + t ];
        LinearEquSystem les = new LinearEquSystem();
        ExceptionInvoker_Add( les );
        Coeff = les.solve( A , T );
        ExceptionInvoker_Remove( les );
        if ( Coeff.Length == 0 ) return Double.NaN;
        Double electr = 0.0;
        for ( int k = 0 ; k < x.Length ; k++ ) electr = Math.Max( Math.Abs( P_x[ k ] - Fct( x[ k ] ) ) , electr );
        return electr;
        }

    /// <summary> Calculation of polynomial coefficients minimizing 'last' error evaluated over 'order_min' &lt;= order &lt;= 'order_max', terminating at error &lt; 'accurancy'. </summary>
    public Double AssignLeastSquareCoeff( Double[ ] x , Double[ ] P_x , int order_min , int order_max , Double accuracy )
        {
        // Requests
        if ( x.Length != P_x.Length )
            {
            ExceptionRequest( "Polynomial.AssignLeastSquareCoeff: Array size mismatch, x.Length = " + x.Length.ToString() +
                              ", P_x.Length= " + ( P_x.Length ).ToString() + "." );
            Coeff = null;
            return Double.NaN;
            }
        // Evalutaion
        order_max = Math.Max( 0 , Math.Min( order_max , x.Length - 1 ) );
        order_min = Math.Min( order_min , order_max - 1 );
        Double min = Double.MaxValue;
        Double[ ] Coeff_best = null;
        Double electr = 0.0;
        ThrowException = false;
        for ( int order = order_min ; order <= order_max ; order++ )
            {
            electr = this.AssignLeastSquareCoeff( x , P_x , order );
            if ( double.IsNaN( electr ) ) continue;
            if ( electr <= min )
                {
                min = electr;
                Coeff_best = Coeff;
                if ( electr <= accuracy ) break;
                }
            }
        ThrowException = true;
        this.Coeff = Coeff_best;
        return min;
        }

    /// <summary>
    /// Calculation of polynomial coefficients minimizing the error evaluated over the first sampling points until the order 'order' is reached.
    /// <para/>Boundary conditions at the point x = 'a' are defined by an array of 'd^k P( a ) / dx^k == dP_a[ k - dP_i0 ]', k = 'dP_i0' .. 'dP_i0' + 'dP_a.Lengths'.
    /// </summary> 
    public Double AssignLeastSquareCoeff( Double[ ] x , Double[ ] P_x , int order , Double a , int dP_i0 , params Double[ ] dP_a )
        {
        if ( x.Length != P_x.Length )
            {
            ExceptionRequest( "Polynomial.AssignLeastSquareCoeff: Array size mismatch, x.Length = " + x.Length.ToString() +
                              ", P_x.Length= " + ( P_x.Length ).ToString() + "." );
            Coeff = null;
            return Double.NaN;
            }
        if ( dP_i0 + dP_a.Length - 1 >= order )
            {
            ExceptionRequest( "Polynomial.AssignLeastSquareCoeff: Polynomial order mismatch, order = " + order.ToString() +
                              ", order of spline conditions = " + dP_i0.ToString() + " .. " + ( dP_i0 + dP_a.Length - 1 ).ToString() +
                              ", expected minimum order = " + ( dP_i0 + dP_a.Length ).ToString() + "." );
            Coeff = null;
            return Double.NaN;
            }
        int consts = dP_a.Length ;
        order = Math.Min( order , consts + x.Length - 1 );
        Double[ ] S = new Double[ 2 * ( order + 1 ) - consts ];
        Double[ ] T = new Double[ order + 1 ];
        Double el;
        for ( int k = 0 ; k < x.Length ; k++ )
            {
            Double x_k = x[ k ];
            el = 1.0;
            for ( int s = 0 ; s < T.Length ; s++ )
                {
                S[ s ] += el;
                T[ s ] += el * P_x[ k ];
                el *= x_k;
                }
            for ( int s = T.Length ; s < S.Length ; s++ )
                {
                S[ s ] += el;
                el *= x_k;
                }
            }
        Double[ ] facctors = new Double[ order + 1 ];
        facctors[ 0 ] = 1.0;
        for ( int k = 1 ; k < facctors.Length ; k++ ) facctors[ k ] = facctors[ k - 1 ] * a;
        if ( Faculty.Length < order+1 )
            {
            Faculty = new Double[ order+1 ];
            Faculty[ 0 ] = 1.0;
            for (int k=1 ; k < Faculty.Length ; k++) Faculty[k] = Faculty[k-1]*k ;
            }
        Double[ , ] A = new Double[ order + 1 , order + 1 ];
        for ( int s = 0 ; s < consts ; s++ )
            for ( int t = s + dP_i0 ; t <= order ; t++ ) A[ s , t ] = facctors[ t - s - dP_i0 ] * Faculty[ t ] / Faculty[ t - s - dP_i0 ];
        for ( int s = consts ; s <= order ; s++ )
            for ( int t = 0 ; t <= order ; t++ ) A[ s , t ] = S[ s + t - consts ];
        LinearEquSystem les = new LinearEquSystem();
        ExceptionInvoker_Add( les );
        Coeff = les.solve( A , dP_a.Append( T , 0 , order + 1 - consts ) );
        ExceptionInvoker_Remove( les );
        if ( Coeff.Length == 0 ) return Double.NaN;
        Double electr = 0.0;
        for ( int k = 0 ; k < x.Length ; k++ ) electr = Math.Max( Math.Abs( P_x[ k ] - Fct( x[ k ] ) ) , electr );
        return electr;
        }

    /// <summary> Storing of data related to ancestor objects in the member 'SerializationInfo info' of the ancestor parameter according to the numbering scheme 'prefix + "_" + 0 , prefix + "_" + 1, ...'. </summary>
    public override void GetObjectData( string prefix , Basics.ISerializationInfo info , Basics.IStreamingContext context )
        {
        prefix += "_";
        base.GetObjectData( prefix + 0 , info , context );
        info.AddValue( prefix + 2 , Coeff );
        info.AddValue( prefix + 3 , Range_ );

        }

    /// <summary> Recalling of data related to ancestor objects from the member 'SerializationInfo info' of the ancestor parameter according to the numbering scheme 'prefix + "_" + 0 , prefix + "_" + 1, ...'. </summary>
    public override void SetObjectData( string prefix , Basics.ISerializationInfo info , Basics.IStreamingContext context )
        {
        prefix += "_";
        base.SetObjectData( prefix + 0 , info , context );
        Coeff = info.GetValue( prefix + 2 , typeof( double[] ) ) as double[];
        Range_ = info.GetValue( prefix + 3 , typeof( IRangeScalar ) ) as IRangeScalar;
        }

    /// <summary> Calculation of least square coeffients of polynomial representation of sampling points 'x' with values 'F',
    /// <para/> using a polynomial order of at most 20.
    /// <para/> It returns the maximum error evaluated.
    /// </summary>
    public virtual Double AssignLeastSquareCoeff( Double[ ] x , Double[ ] F )
        {
        if ( x.Length != F.Length )
            {
            ExceptionRequest( GetType().Name + ".AssignLeastSquareCoeff: Array size mismatch, x.Length = " + x.Length.ToString() +
                              ", F_x.Length= " + ( F.Length ).ToString() + "." );
            Coeff = null;
            return Double.NaN;
            }
        if ( x.Length == 0 )
            {
            ExceptionRequest( GetType().Name + ".AssignLeastSquareCoeff: Array cannot be empty." );
            Coeff = null;
            return Double.NaN;
            }
        return AssignLeastSquareCoeff( x , F , ( x.Length - 1 ).Min( 20 ) );
        }

    /// <summary> Number of the minimum count of sampling points required to create least square function. </summary>
    public virtual int NumberOfLeastSquarePointsMin
        {
        get
            {
            return 1;
            }
        }


    // *******************************************
    // ***************** Properties **************
    // *******************************************

    /// <summary> Coefficients for polynomial representaion. The coefficient Coeff[ j ] is the weight parameter for a polynomial term of order j.
    /// <para/> The highest polynomial order is equal to Coeff.Length - 1.
    /// <para/> Returns: Coeff_. </summary>
    public Double[] Coeff
        {
        get
            {
            return Coeff_;
            }
        set
            {
            if ( value == null ) value = new Double[ 0 ];
            Coeff_ = value;
            Faculty = new Double[ Coeff_.Length + 1 ];
            Faculty[ 0 ] = 1.0;
            for ( int k = 1 ; k < Faculty.Length ; k++ ) Faculty[ k ] = Faculty[ k - 1 ] * k;
            if ( Active_.Length != Coeff_.Length ) Active_ = new bool[ Coeff_.Length ];
            DataChanged = true;
            }
        }

    /// <summary> Evaluates the 'j'-fold indefinite integral of the polynomial with all integration constants zero.
    /// <para/> Returns 0.0 if there are no coefficients.
    /// <para/> Returns NaN if 'j' &lt; 1.
    /// </summary> 
    public double Int_Fct( double x , int j )
        {
        if ( j > 0 && Coeff_.Length == 0 ) return 0.0;
        if ( j < 1 )
            {
            ExceptionRequest( "Polynomial.Int_Fct: Polynomial not defined for non-positive integration order = " + j.ToString() + "." );
            return Double.NaN;
            }
        Double sum = 0.0;
        switch ( j )
            {
            case 1:
            for ( int i = Coeff_.Length- 1 ; i >= 0 ; i-- ) sum = sum * x + Coeff_[ i ] / ( i + 1.0 );
            return sum * x;
            case 2:
            for ( int i = Coeff_.Length - 1 ; i >= 0 ; i-- ) sum = sum * x + Coeff_[ i ] / ( ( i + 1.0 ) * ( i + 2.0 ) );
            return sum * x*x;
            default:
            for ( int i = Coeff_.Length - 1 ; i >= 0 ; i-- )
                {
                Double f = 1.0;
                for ( int m = 1 ; m <= j ; m++ ) f *= i + m;
                sum = sum * x + Coeff_[ i ] / f;
                }
            for ( int s = 0 ; s < j ; s++ ) sum *= x;
            return sum;
            }
        }

    /// <summary> Evaluates the 'j'-th derivative d^j Fct( x ) / dx^j.
    /// <para/> Returns 0.0 for 'j'  greater than the order of the polynomial.
    /// <para/> Returns NaN if 'j' &lt; 0.
    /// </summary>
    public double Fct( double x , int j )
        {
        if ( j > Coeff_.Length ) return 0.0;
        if ( j < 0 )
            {
            ExceptionRequest( "Polynomial.Fct: Polynomial not defined for negative derivative order = " + j.ToString() + "." );
            return Double.NaN;
            }
        Double sum = 0.0;
        switch ( j )
            {
            case 0:
            for ( int i = Coeff_.Length - 1 ; i >= 0 ; i-- ) sum = sum * x + Coeff_[ i ];
            return sum;
            case 1:
            for ( int i = Coeff_.Length - 1 ; i > 0 ; i-- ) sum = sum * x + i * Coeff_[ i ];
            return sum;
            case 2:
            for ( int i = Coeff_.Length - 1 ; i > 1 ; i-- ) sum = sum * x + i * ( i - 1.0 ) * Coeff_[ i ];
            return sum;
            default:
            for ( int i = Coeff_.Length - 1 ; i > j-1 ; i-- ) sum = sum * x + Coeff_[ i ] * Faculty[ i ] / Faculty[ i - j ];
            return sum;
            }
        }
    
    /// <summary> Evaluates the polynomial at 'x'.
    /// <para/> Returns: ( Coeff_[ 0 ] + Coeff_[ 1 ] x + ... + Coeff_[ n ] x^n ), n = Coeff_.Length - 1. </summary>
    public Double Fct( Double x )
        {
        Double sum = 0.0;
        for ( int j = Coeff_.Length - 1 ; j >= 0 ; j-- ) sum = sum * x + Coeff_[ j ];
        return sum;
        }

    /// <summary>  Calculates f^j( x ) , j = 0 .. jMax. </summary>
    public Double[ ] Fcts( Double x , int jMax )
        {
        Double[ ] fcts = new Double[ jMax + 1 ];
        Double sum;
        for ( int j = 0 ; j <= jMax ; j++ )
            {
            sum = 0.0;
            for ( int i = Coeff_.Length - 1 ; i > j - 1 ; i-- ) sum = sum * x + Coeff_[ i ] * Faculty[ i ] / Faculty[ i - j ];
            fcts[ j ] = sum;
            }
        return fcts;
        }

    /// <summary> Range( min , max ) is a comparison interval for parameter rating. </summary>
    public IRangeScalar Range
        {
        get
            {
            return Range_;
            }
        set
            {
            Range_ = new RangeScalar( value );
            }
        }


    // ***************** Functions IDifferentiableScalarFunction *****************


    /// <summary> Highest contineous differentiation order; int.MaxValue for polynomial functions. </summary>
    public int NumDiffMax
        {
        get
            {
            return Int32.MaxValue;
            }
        }


    // ***************** Functions IParameterizedObject *****************

    /// <summary> Scalar Double type parameters affecting the sort and purpose of the function's application. </summary>
    public override Double[] DoubleData
        {
        get
            {
            return Coeff;
            }
        set
            {
            Coeff = value;
            }
        }

    /// <summary> Specifies which of the double parameters are varied during optimization. If 'DoubleActive[ i ]' == true, then 'DoubleData[ i ]' is varied. </summary>
    public override bool[] DoubleActive
        {
        get
            {
            return Active_;
            }
        set
            {
            // Requests
            if ( value == null )
                ExceptionRequest( "Polynomial.set_DoubleActive: Value cannot be null." );
            else if ( value.Length != Coeff.Length )
                ExceptionRequest( "Polynomial.set_DoubleActive: Parameter array size mismatch, value.Length = " + value.Length.ToString() +
                                  ", expected length = " + Coeff.Length.ToString() + "." );
            else
                Active_ = value;
            }
        }

    /// <summary> The string describes the purpose of the double parameter. </summary>
    public override string[] DoubleName
        {
        get
            {
            return Coeff_.Convert( ( dx , ix ) => "A[" + ix.ToString() + "]" );
            }
        }

    /// <summary> The string describes the purpose of the double parameter. </summary>
    public override string[] DoubleDataDescription
        {
        get
            {
            return Coeff_.Convert( ( dx , ix ) => "Coefficient A[" + ix.ToString() + "] for " + ix.ToString() + "-th order polynomial term." + 
                                                  "\nF( x ) = ∑ Ai x^i  " );
            }
        }

    /// <summary> Unit identifiers of the double parameters; 'UnitId.NoneSiOnly' for each coefficient. </summary> 
    public override IUnitId[] DoubleUnitId
        {
        get
            {
            return Coeff_.Convert( dx => UnitId.NoneSiOnly );
            }
        }

    /// <summary> Range_i gives a range in which the double parameters should be variied.</summary>
    public override IRangeScalar[] DoubleRange   
        {
        get
            {
            IRangeScalar[] DoubleRange_ = new IRangeScalar[ Coeff_.Length ];
            for ( int ix = 0 ; ix < Coeff_.Length ; ix++ )
                DoubleRange_[ ix ] = RangeScalar.NegInf2PosInf;
            return DoubleRange_;
            }
        }

    /// <summary> Returns the number of double values that are referenced by the object. This number is equal to the lengths of the arrays 'DoubleData', 'Names', 'DoubleActive', 'DoubleRange' and 'DoubleUnitId'.  </summary>
    public override int DoubleLength
        {
        get
            {
            if ( Coeff_ != null ) return Coeff_.Length;
            else
                return 0;
            }
        }


    // *********************************************
    // ***************** Interface *****************
    // *********************************************

    /// <summary>   'DataDefault' functions set all object-valid variables and modes to default values. Afterwards 'IsConsistent = true' has to be fulfilled. </summary>
    public override void DataDefault()
        {
        Coeff = new double[ 0 ];
        }

    /// <summary>   Deep copy method ( recusive clone ). The copy belongs exclusively to its caller. </summary>
    public virtual object Clone()
        {
        return new Polynomial( this );
        }
    


    }
}
