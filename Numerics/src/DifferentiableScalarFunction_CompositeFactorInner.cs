using System;

using Basics;

namespace Numerics
{
// Functions -----------------------------------------------
/// <summary>
/// This function is very similar to <see cref="DifferentiableScalarFunction_Factor" />, except that 
/// a factor is applied to the argument instead of the function value. i.e. F( x ) = f( Ax ) instead
/// of F( x ) = A f( x ).
/// </summary>
public class DifferentiableScalarFunction_CompositeFactorInner : DifferentiableScalarFunction_Composite, IParameterizedObject, IInvertibleScalarFunction
{
	/// <summary>
	/// Number of parameters this class owns itself, not counting those of the wrapped function
	/// f, which are appended after it.
	/// </summary>
	const int DoubleLength_ = Symbol.One;			//!< This constant specifies the parameter length of this class without the numerator and denominator.
	DifferentiableScalarFunction_Factor FctInner_Factor;	//!< This instance contains the factor applied to the argument
	bool[] Active_ = new bool[ DoubleLength_ ].AssignConst( true );	//!< The elements of this boolean vector indicate whether the corresponding parameter should be taken into account during the linear regression or not.

	/// <summary>
	/// Constructor for deserialization
	/// </summary>
	protected DifferentiableScalarFunction_CompositeFactorInner()
		: base()
	{
	}

	/// <summary>
	/// Constructor which evokes the fcts constructor.
	/// </summary>
	/// <param name="Fouter">Outer function F(x) = Fouter( A x )</param>
	/// <param name="A">Factor applied to the argument.</param>
	public DifferentiableScalarFunction_CompositeFactorInner( IInvertibleScalarFunction Fouter, double A )
		: base( Fouter, new DifferentiableScalarFunction_Factor() { A = A} )
	{ 
		// Cached typed view of the inner factor function so that A can be read and written without
		// a cast each time.
		FctInner_Factor = FctInner as DifferentiableScalarFunction_Factor;
	}

	/// <summary>
	/// Copy constructor
	/// </summary>
	/// <param name="From">Instance to be cloned.</param>
	public DifferentiableScalarFunction_CompositeFactorInner( DifferentiableScalarFunction_CompositeFactorInner From )
		: base( From )
	{
		// This reference points to the factor object held by the copied base, so A is read and
		// written on the factor this instance evaluates.
		FctInner_Factor = FctInner as DifferentiableScalarFunction_Factor;
		Active_ = From.Active_.CloneSmart();
	}

	/// <summary>
	/// Constructor for least-square regression.
	/// </summary>
	/// <param name="Fouter">Outer function </param>
	/// <param name="x">Vector with x-values</param>
	/// <param name="F">Vector with F-values</param>
	public DifferentiableScalarFunction_CompositeFactorInner( IInvertibleScalarFunction Fouter, double[] x, double[] F ) : this( Fouter, Symbol.One )
	{
		// Runs after the chained constructor has set A to one and cached the factor, because the
		// fit writes A through that cached reference.
		AssignLeastSquareCoeff( x, F );
	}
	#region Implementation of Recursive Serialization
	/// <summary>
	/// Method that is to be called within deserialization by derived classes
	/// </summary>
	/// <param name="prefix">Prefix string of all serialized </param>
	/// <param name="info"></param>
	/// <param name="context"></param>
	public override void SetObjectData( string prefix, ISerializationInfo info, IStreamingContext context ) 
	{
		base.SetObjectData( prefix, info, context );
		// The cached reference is not serialized, so it must be rebuilt after the base has
		// restored the inner function.
		FctInner_Factor = FctInner as DifferentiableScalarFunction_Factor;
	}
	#endregion

	public virtual IDifferentiableScalarFunction Inverse 
	{ 
		get
		{
			// If F(x) = f(A x), then the inverse is (1/A) times the inverse of f, so the result is
			// an outer-factor composite of that inverse. A equal to zero gives an infinite factor.
			return new DifferentiableScalarFunction_CompositeFactorOuter( ( FctOuter as IInvertibleScalarFunction ).Inverse as IInvertibleScalarFunction, Symbol.One / A ) { Range = Range.Map( Fct ) };
		}
	}

	/// <summary>
	/// This method assigns the optimal parameters A <br />
	/// </summary>
	/// <param name="x">Vector with x-values </param>
	/// <param name="F">Vector with F-values</param>
	/// <returns>Residuum</returns>
	public double AssignLeastSquareCoeff( double[] x, double[] F )
	{
		// The fit relies on the outer function being invertible: applying its inverse to F reduces
		// the problem to the linear fit f^-1(F) = A x.
		Func<double, double> FctOuterInverse_Fct = ( FctOuter as IInvertibleScalarFunction ).Inverse.Fct;
		// For example, with f = exp and points (1, e^2), (2, e^4), the transformed values are 2
		// and 4, which gives A = 2.
		return FctInner_Factor.AssignLeastSquareCoeff( x, F.Convert( dx => FctOuterInverse_Fct(dx) ) );
	}

	/// <summary>
	/// Number of minimum data points in x and y which are required to perform regression
	/// </summary>
	public int NumberOfLeastSquarePointsMin 
	{ 
		get
		{ 
			// Because of that reduction, the minimum number of points is the same as for the plain
			// factor fit.
			return FctInner_Factor.NumberOfLeastSquarePointsMin;
		}
	}

	#region Implementation of IParameterizedObject
	/// <summary>
	/// Factor
	/// Parameter vector that completely describes the parameterization of the current instance.<br />
	/// F( x ) = f( A x )
	/// </summary>
	public virtual double A
	{
		get
		{
			return FctInner_Factor.A;
		}
set
		{
			FctInner_Factor.A = value;
		}
	}

	double[] IParameterizedObject.DoubleData
	{
		get
		{
			// Parameter layout: A comes first, followed by all parameters of the wrapped function f
			// in that function's own order.
			return new double[] { A }.Append( ( FctOuter as IParameterizedObject ).DoubleData );
		}
		set	
		{
			if( value == null )
				ExceptionRequest( GetType().Name + ".set_DoubleData: Value cannot be null." );
			else if( value.Length != ( this as IParameterizedObject ).DoubleLength )
				ExceptionRequest( GetType().Name + ".set_DoubleData: Size mismatch, value.Length = " + value.Length + ", expected Lenth = " + ( this as IParameterizedObject ).DoubleLength + "." );
			else
			{
				// A is written through the property, so it goes into the factor object. The
				// remaining parameters are passed on to the wrapped function f.
				A = value[ 0 ];	
				( FctOuter as IParameterizedObject ).DoubleData = value.Section( Symbol.One, ( FctOuter as IParameterizedObject ).DoubleLength );
			}
		}
	}

	bool[] IParameterizedObject.DoubleActive
	{
		get
		{
			return Active_.Append( ( FctOuter as IParameterizedObject ).DoubleActive );
		}
		set
		{
			if( value == null )
				ExceptionRequest( GetType().Name + ".set_DoubleActive: Value cannot be null." );
			else if( value.Length != ( this as IParameterizedObject ).DoubleLength )
				ExceptionRequest( GetType().Name + ".set_DoubleActive: Parameter array size mismatch, value.Length = " + value.Length + ", expected length = " + ( this as IParameterizedObject ).DoubleLength + "." );
			else
			{
				// Only the first flag is kept as this class's own. The rest belong to the wrapped
				// function f.
				Active_ = value.Section( Symbol.Zero, Symbol.One );
				( FctOuter as IParameterizedObject ).DoubleActive = value.Section( Symbol.One, ( FctOuter as IParameterizedObject ).DoubleLength );
			}
		}
	}

	string[] IParameterizedObject.DoubleName
	{
		get
		{
			return new string[] { "A" }.Append( (FctOuter as IParameterizedObject ).DoubleName );
		}
	}

	string[] IParameterizedObject.DoubleDataDescription
	{
		get
		{
			return new string[] { "Factor A\nF( x ) = f( A x )" }.Append( (FctOuter as IParameterizedObject ).DoubleDataDescription );
		}
	}

	IUnitId[] IParameterizedObject.DoubleUnitId
	{
		get
		{
			return new IUnitId[ Symbol.One ].AssignConst( UnitId.NoneSiOnly ).Append( (FctOuter as IParameterizedObject ).DoubleUnitId );
		}
	}

	IRangeScalar[] IParameterizedObject.DoubleRange
	{
		get
		{
			return new IRangeScalar[] { RangeScalar.NegInf2PosInf }.Append( (FctOuter as IParameterizedObject ).DoubleRange );
		}
	}

	int IParameterizedObject.DoubleLength
	{
		get
		{
			return Symbol.One + ( FctOuter as IParameterizedObject ).DoubleLength;
		}
	}

	/// <summary>
	/// This method sets all the properties of the current instance to their default values.
	/// </summary>
	void IParameterizedObject.DataDefault()
	{
		// The default factor is one, which makes F(x) equal to f(x).
		A = Symbol.One;
		(FctOuter as IParameterizedObject).DataDefault();
	}
	#endregion

	#region ICloneable
	/// <summary>
	/// This method clones the current instance. Derived classes must overwrite this method.
	/// </summary>
	/// <returns>Copy of the current instance.</returns>
	public override object Clone()
	{
		return new DifferentiableScalarFunction_CompositeFactorInner( this );
	}
	#endregion
}
}
