using System;

using Basics;

namespace Numerics
{
// Functions -----------------------------------------------
/// <summary>
/// F(x) = A f(Bx)
/// </summary>
public class DifferentiableScalarFunction_CompositeFactorInnerOuter : DifferentiableScalarFunction_CompositeFactorOuter, IParameterizedObject 
{
	/// <summary>
	/// Counts the two own parameters A and B. The parameters of f follow after them.
	/// </summary>
	const int DoubleLength_ = Symbol.Two;			//!< This constant specifies the parameter length of this class without the numerator and denominator.
	DifferentiableScalarFunction_CompositeFactorInner Fct_CompositeFactorInner;	//!< Inner function f( B x )
	IInvertibleScalarFunction FctMiddle;	//!< Function f in F( x ) = A f( B x )
	bool[] Active_ = new bool[ DoubleLength_ ].AssignConst( true );	//!< The elements of this boolean vector indicate whether the corresponding parameter should be taken into account during the linear regression or not.

	/// <summary>
	/// Constructor for deserialization
	/// </summary>
	protected DifferentiableScalarFunction_CompositeFactorInnerOuter()
		: base()
	{
	}

	/// <summary>
	/// Constructor which evokes the fcts constructor.
	/// </summary>
	/// <param name="Fmiddle">Function f in F(x) = A f( B x )</param>
	/// <param name="Aouter">Outer factor.</param>
	/// <param name="Binner">Factor applied to the argument.</param>
	public DifferentiableScalarFunction_CompositeFactorInnerOuter( IInvertibleScalarFunction Fmiddle,  double Aouter, double Binner )
		: base( new DifferentiableScalarFunction_CompositeFactorInner(  Fmiddle, Binner ), Aouter )
	{ 
		Fct_CompositeFactorInner = FctInner as DifferentiableScalarFunction_CompositeFactorInner;
		FctMiddle = Fmiddle;
	}

	/// <summary>
	/// Copy constructor
	/// </summary>
	/// <param name="From">Instance to be cloned.</param>
	public DifferentiableScalarFunction_CompositeFactorInnerOuter( DifferentiableScalarFunction_CompositeFactorInnerOuter From )
		: base( From )
	{
		// The inner composite and f are taken from the copied base, so B and f refer to the same
		// object as the copied base's inner function.
		Fct_CompositeFactorInner = FctInner as DifferentiableScalarFunction_CompositeFactorInner;
		FctMiddle = Fct_CompositeFactorInner.FctOuter as IInvertibleScalarFunction;
		Active_ = From.Active_.CloneSmart();
	}

	/// <summary>
	/// Constructor for least-square regression.
	/// </summary>
	/// <param name="Fmiddle">Function f </param>
	/// <param name="x">Vector with x-values</param>
	/// <param name="F">Vector with F-values</param>
	public DifferentiableScalarFunction_CompositeFactorInnerOuter( IInvertibleScalarFunction Fmiddle, double[] x, double[] F ) : this( Fmiddle, Symbol.One, Symbol.One )
	{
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
		Fct_CompositeFactorInner = FctInner as DifferentiableScalarFunction_CompositeFactorInner;
		// Restores the cached references after deserialization. Without this step B and f would
		// not be reachable.
		FctMiddle = Fct_CompositeFactorInner.FctOuter as IInvertibleScalarFunction;
	}
	#endregion
	public override IDifferentiableScalarFunction Inverse 
	{ 
		get
		{
			// Solving F = A f(B x) for x gives x = (1/B) f^-1(F/A), which is again a function of
			// this form, with outer factor 1/B and inner factor 1/A.
			return new DifferentiableScalarFunction_CompositeFactorInnerOuter( FctMiddle.Inverse as IInvertibleScalarFunction, Symbol.One/B, Symbol.One/A ) { Range = Range.Map( Fct ) };
		}
	}

	/// <summary>
	/// This method assigns the optimal parameters A and B<br />
	/// </summary>
	/// <param name="x">Vector with x-values </param>
	/// <param name="F">Vector with F-values</param>
	/// <returns>Residuum</returns>
	public override double AssignLeastSquareCoeff( double[] x, double[] F )
	{
		if( x.Length != F.Length )
		{
			ExceptionRequest( GetType().Name + ".AssignLeastSquareCoeff: Array size mismatch, x.Length = " + x.Length + ", F_x.Length= " + F.Length + "." );
			A = double.NaN;
			B = double.NaN;
			return double.NaN;
		}

		IRangeScalar Range_X = x.ToRangeAbs();
		IRangeScalar Range_Fx = F.ToRangeAbs();
		double x_max = Range_X.Max;
		double F_max = Range_Fx.Max;
		// Normalising by the largest absolute values keeps the search range 1e-5 to 1e4 for B
		// independent of scale. All-zero data divides by zero.
		double[] x_norm = x.Convert( dx => dx/x_max );
		double[] F_norm = F.Convert( dx => dx/F_max );
		
		CorrelationData cd = new CorrelationData();
		cd.Assign( x_norm, F_norm, FctMiddle );

		BisectorScalar bisector = new BisectorScalar( b =>
		    {
		    	cd.Assign( b );
		    	// After eliminating A = SFf/Sf2, the optimality condition for B reduces to
		    	// SFf*Sfdfx - SFdfx*Sf2 = 0, and the bisector finds its root.
		    	return cd.SFf * cd.Sfdfx - cd.SFdfx * cd.Sf2; 
		    }  );

		bisector.Eps = 1E-6;
		bisector.StepNum_max = 6000;
		double lowMin = 1E-5;
		double highMax = 10000;
		B	= bisector.solve_FromMax( lowMin, highMax, Symbol.Fifty );
		// Makes the sums match the returned B before A is computed from them.
		cd.Assign( B );

		// Least squares A for a fixed B. It is undefined if f(B x) is zero at every point.
		A = cd.SFf/cd.Sf2;

		// Rescale A and B
		B	= B/x_max;
		// Undoes the normalisation. For example, F_max = 5 and A_norm = 0.4 give A = 2.
		A	= A*F_max;

		return bisector.Error;
	}
	
	/// <summary>
	/// Number of minimum data points in x and y which are required to perform regression
	/// </summary>
	public override int NumberOfLeastSquarePointsMin 
	{ 
		get
		{ 
			// Two points are needed because two parameters A and B are fitted.
			return 2;
		}
	}

	#region Implementation of IParameterizedObject
	/// <summary>
	/// Outer factor
	/// Parameter vector that completely describes the parameterization of the current instance.<br />
	/// F( x ) = A f( B x )
	/// </summary>
	public override double A
	{
		get
		{
			return (FctOuter as DifferentiableScalarFunction_Factor ).A;
		}
		set
		{
			(FctOuter as DifferentiableScalarFunction_Factor ).A = value;
		}
	}

	/// <summary>
	/// Inner factor
	/// Parameter vector that completely describes the parameterization of the current instance.<br />
	/// F( x ) = A f( B x )
	/// </summary>
	public double B
	{
		get
		{
			// B is stored as the factor of the inner factor function within the inner composite.
			return (Fct_CompositeFactorInner.FctInner as DifferentiableScalarFunction_Factor).A;
		}
		set
		{
			(Fct_CompositeFactorInner.FctInner as DifferentiableScalarFunction_Factor).A = value;
		}
	}

	double[] IParameterizedObject.DoubleData
	{
		get
		{
			return new double[] { A, B }.Append( ( FctMiddle as IParameterizedObject ).DoubleData );
		}
		set	
		{
			if( value == null )
				ExceptionRequest( GetType().Name + ".set_DoubleData: Value cannot be null." );
			else if( value.Length != DoubleLength )
				ExceptionRequest( GetType().Name + ".set_DoubleData: Size mismatch, value.Length = " + value.Length + ", expected Lenth = " + DoubleLength + "." );
			else
			{
				// A and B are written first. The parameters of f that come after them in the value
				// array are passed on to f.
				A = value[ Symbol.Zero ];	
				B = value[ Symbol.One ];	
				( FctMiddle as IParameterizedObject ).DoubleData = value.Section( Symbol.Two, ( FctMiddle as IParameterizedObject ).DoubleLength );
			}
		}
	}

	bool[] IParameterizedObject.DoubleActive
	{
		get
		{
			return Active_.Append( ( FctMiddle as IParameterizedObject ).DoubleActive );
		}
		set
		{
			if( value == null )
				ExceptionRequest( GetType().Name + ".set_DoubleActive: Value cannot be null." );
			else if( value.Length != DoubleLength  )
				ExceptionRequest( GetType().Name + ".set_DoubleActive: Parameter array size mismatch, value.Length = " + value.Length + ", expected length = " + DoubleLength + "." );
			else
			{
				// The first two flags belong to A and B, and the rest go to f.
				Active_ = value.Section( Symbol.Zero, DoubleLength_ );
				( FctMiddle as IParameterizedObject ).DoubleActive = value.Section( Symbol.Two, ( FctMiddle as IParameterizedObject ).DoubleLength );
			}
		}
	}

	string[] IParameterizedObject.DoubleName
	{
		get
		{
			return new string[] { "A", "B"  }.Append( ( FctMiddle as IParameterizedObject ).DoubleName.Convert( sx => "f." + sx ) );
		}
	}

	string[] IParameterizedObject.DoubleDataDescription
	{
		get
		{
			return new string[] { "Offset A\nF( x ) = A + B f( x )", "Factor B\nF( x ) = A + B f( x )" }.Append( ( FctMiddle as IParameterizedObject ).DoubleDataDescription );
		}
	}

	IUnitId[] IParameterizedObject.DoubleUnitId
	{
		get
		{
			return new IUnitId[ DoubleLength_ ].AssignConst( UnitId.NoneSiOnly).Append( ( FctMiddle as IParameterizedObject ).DoubleUnitId );
		}
	}

	IRangeScalar[] IParameterizedObject.DoubleRange
	{
		get
		{
			return new IRangeScalar[ DoubleLength_ ].AssignConst( RangeScalar.NegInf2PosInf ).Append( ( FctMiddle as IParameterizedObject ).DoubleRange );
		}
	}

	int IParameterizedObject.DoubleLength
	{
		get
		{
			return DoubleLength_ + ( FctMiddle as IParameterizedObject ).DoubleLength;
		}
	}

	/// <summary>
	/// This method sets all the properties of the current instance to their default values.
	/// </summary>
	void IParameterizedObject.DataDefault()
	{
		(FctMiddle as IParameterizedObject ).DataDefault();

		A = Symbol.One;
		B = Symbol.One;
	}
	#endregion

	#region ICloneable
	/// <summary>
	/// This method clones the current instance. Derived classes must overwrite this method.
	/// </summary>
	/// <returns>Copy of the current instance.</returns>
	public override object Clone()
	{
		return new DifferentiableScalarFunction_CompositeFactorInnerOuter( this );
	}
	#endregion
	
	// internal class ----------------------------
	#region Internal structure for the correlation factors
	/// <summary>
	/// Correlation factors used to assign unknown to paramters to vectors 
	/// Intention is to avoid typical summation errors within the Newton method.
	/// </summary>
	class CorrelationData 
	{
		public double B;				//!< Current value of parameter B
		Func<double, int, double[]> f_Fct;	//!< f_Fct( x ).
		// Variables x and F are assigned within the method Assign( x, F, f )
		public double[] x;				//!< Vector with the current x (argument) values
		public double[] F;				//!< Vector with the current F (measured) values

		public double SFf;				//!< Correlation S( F * f )
		public double SFdfx;			//!< Correlation S( F * f_dfdx( x ) )

		// The factors depend on the parameter B
		public double Sf2;
		public double Sfdfx;

		// Constant factor because x and F are assigned within the method Assign( x, F, f )
		public double Sx2;				//!< S( x * x  )
		public double SF2;				//!< S( F * F  )

		/// <summary>
		/// Assigns vector x and F to the instance of this class
		/// </summary>
		/// <param name="x">Vector with x (argument) values</param>
		/// <param name="F">Vector with F (measured values)</param>
		/// <param name="f">Function f that is used to model the data pairs (x,F)</param>
		public void Assign( double[] x, double[] F, IDifferentiableScalarFunction f ) 
		{
			if( x.Length != F.Length )
				throw new Exception( "CorrelationData.Assign: Array size mismatch, x.Length = " + x.Length + ", F.Length = " + F.Length + "." );
			this.x = x;
			this.F = F;
			f_Fct = f.Fcts;
			SFf = Symbol.Zero;
			SFdfx = Symbol.Zero;
			Sf2 = Symbol.Zero;
			Sfdfx = Symbol.Zero;
			// Sx2 and SF2 do not depend on B, so they are computed once per data set.
			Sx2 = x.ToSum( dx => dx * dx );
			SF2 = F.ToSum( dx => dx * dx );
			// Setting B to NaN guarantees that the next Assign(B) runs the summation, because NaN
			// never compares equal.
			B = double.NaN;
		}

		/// <summary>
		/// This method assigns parameter B and vectors x and F to the instance of this class
		/// </summary>
		/// <param name="B">Parameter in function f</param>
		/// <param name="x">Vector with x (argument) values</param>
		/// <param name="F">Vector with F (measured values)</param>
		/// <param name="f">Function f that is used to model the data pairs (x,F)</param>
		public void Assign( double B, double[] x, double[] F, IDifferentiableScalarFunction f ) 
		{
			Assign( x, F, f );
			Assign( B );
		}

		/// <summary>
		/// This method assigns parameter B to the instance of this class
		/// </summary>
		/// <param name="B">Parameter of the assigned function f.</param>
		public void Assign( double B ) 
		{
			if( B == this.B )
				return;	// No need to recalculate the summations

			this.B = B;
			SFf = Symbol.Zero;
			SFdfx = Symbol.Zero;
			Sf2 = Symbol.Zero;
			Sfdfx = Symbol.Zero;

			double Bx;
			double[] fdfx;
			for( int i=0; i<x.Length; i++ )
			{
				Bx = B*x[i];
				fdfx = f_Fct( Bx, Symbol.One );
				SFf += F[i] * fdfx[ Symbol.Zero ];
				// The extra factor x comes from d/dB f(B x) = x f'(B x).
				SFdfx += F[i] * fdfx[ Symbol.One ] * x[i];
				Sf2 += fdfx[ Symbol.Zero ] * fdfx[ Symbol.Zero ];
				Sfdfx += fdfx[ Symbol.Zero ] * fdfx[ Symbol.One ] * x[i];
			}
		}
	}
	#endregion
}
}
