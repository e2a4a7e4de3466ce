using System;

using Basics;

namespace Numerics
{
// Functions -----------------------------------------------
/// <summary>
/// F(x) = A + B f( c x )
/// </summary>
public class DifferentiableScalarFunction_CompositeFactorInnerLinearOuter : DifferentiableScalarFunction_CompositeLinear, IParameterizedObject
{
	/// <summary>
	/// Counts only the three parameters A, B and C owned here. The parameters of f are appended
	/// after them.
	/// </summary>
	const int DoubleLength_ = Symbol.Three;			//!< This constant specifies the parameter length of this class without the numerator and denominator.
	DifferentiableScalarFunction_CompositeFactorInner Fct_CompositeFactorInner;	//!< Inner function f( C x )
	IInvertibleScalarFunction FctMiddle;	//!< Function f in F( x ) = A + B f( C x )
	bool[] Active_ = new bool[ DoubleLength_ ].AssignConst( true );	//!< The elements of this boolean vector indicate whether the corresponding parameter should be taken into account during the linear regression or not.

	/// <summary>
	/// Constructor for deserialization
	/// </summary>
	protected DifferentiableScalarFunction_CompositeFactorInnerLinearOuter()
		: base()
	{
	}

	/// <summary>
	/// Constructor which evokes the fcts constructor.
	/// </summary>
	/// <param name="Fmiddle">Function f in F(x) = A + B f( C x )</param>
	/// <param name="Aouter">DC offset </param>
	/// <param name="Bouter">Outer factor.</param>
	/// <param name="Cinner">Factor applied to the argument.</param>
	public DifferentiableScalarFunction_CompositeFactorInnerLinearOuter( IInvertibleScalarFunction Fmiddle, double Aouter, double Bouter, double Cinner )
		: base( new DifferentiableScalarFunction_CompositeFactorInner( Fmiddle, Cinner ) )
	{ 
		// A and B are stored in the linear outer part inherited from the base. C lives in the
		// inner factor composite.
		A = Aouter;
		B = Bouter;
		Fct_CompositeFactorInner = FctInner as DifferentiableScalarFunction_CompositeFactorInner;
		FctMiddle = Fmiddle;
	}

	/// <summary>
	/// Copy constructor
	/// </summary>
	/// <param name="From">Instance to be cloned.</param>
	public DifferentiableScalarFunction_CompositeFactorInnerLinearOuter( DifferentiableScalarFunction_CompositeFactorInnerLinearOuter From )
		: base( From )
	{
		// This copy takes the inner composite and f from the copied base rather than from the
		// source object.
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
	public DifferentiableScalarFunction_CompositeFactorInnerLinearOuter( IInvertibleScalarFunction Fmiddle, double[] x, double[] F ) : this( Fmiddle, Symbol.Zero, Symbol.One, Symbol.One )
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
		// f is recovered as the outer function of the inner composite, which makes it the same
		// object the fit evaluates.
		FctMiddle = Fct_CompositeFactorInner.FctOuter as IInvertibleScalarFunction;
	}
	#endregion
	public override IDifferentiableScalarFunction Inverse 
	{ 
		get
		{
			// Solving F = A + B f(C x) for x gives x = (1/C) f^-1((F - A)/B). Zero values of B or
			// C produce infinities.
			return new DifferentiableScalarFunction_CompositeLinearInnerFactorOuter( FctMiddle.Inverse as IInvertibleScalarFunction, Symbol.One/C, -A/B, Symbol.One/B ) { Range = Range.Map( Fct ) };
		}
	}

	/// <summary>
	/// This method assigns the optimal parameters A, B, and C<br />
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

		// The function f = A + B Finner(Cx) 
		//   can be expressed as a function of Finner(Cx)
		//		y(Finner) = A + B Finner
		//   This can easily be solved with the standard linear regression by constructing a vector
		//		t_i = Finner( C x_i )

		IRangeScalar Range_X = x.ToRangeAbs();
		// Both axes are divided by their largest absolute value, which keeps the search range for
		// C independent of the data's scale. An all-zero x or F divides by zero.
		IRangeScalar Range_Fx = F.ToRangeAbs();
		double x_max = Range_X.Max;
		double F_max = Range_Fx.Max;
		double[] x_norm = x.Convert( dx => dx/x_max );
		double[] F_norm = F.Convert( dx => dx/F_max );
		
		CorrelationData cd = new CorrelationData();
		// The sums S1 and SF do not depend on C, so they are computed once here.
		cd.Assign( x_norm, F_norm, FctMiddle );

		BisectorScalar bisector = new BisectorScalar( b =>
			{
				cd.Assign( b );

				// This is the derivative condition for C after A and B have been eliminated by the
				// linear least squares solution. Its root is the optimal normalised C.
				return ( cd.SFdfx * cd.S1 - cd.SF * cd.Sdfx ) * ( cd.Sf2 * cd.S1 - cd.Sf * cd.Sf ) - ( cd.SFf*cd.S1 - cd.SF * cd.Sf ) * ( cd.Sfdfx * cd.S1 - cd.Sf * cd.Sdfx );
			}  );

		// The bisection looks for the root of the normalised C only within 0.001 to 100. A best
		// fit outside that range cannot be found.
		bisector.Eps = 1E-6;
		bisector.StepNum_max = 6000;

		double b_lowMin = 0.001;
		double b_highMax = 100;
		// Any C found here is passed to cd.Assign(C) so that the sums match the chosen C before A
		// and B are computed.
		C = bisector.solve_FromMax( b_lowMin, b_highMax, Symbol.Fifty );
		cd.Assign( C );

		// These are the normal equations of a straight-line fit of F_norm against f(C x_norm). If
		// all f values are equal, the denominator is zero.
		B = ( cd.SFf * cd.S1 - cd.SF * cd.Sf) / ( cd.Sf2 * cd.S1 - cd.Sf * cd.Sf );
		A = (cd.SF - B * cd.Sf ) / cd.S1 ;

		// Rescale A, B, C
		C = C/x_max;
		// The fit was done on F/F_max and x/x_max, so A and B scale back by F_max and C by
		// 1/x_max. For example, x_max = 10 and C_norm = 2 give C = 0.2.
		B = B*F_max;
		A = A*F_max;
		return bisector.Error;
	}
	
	/// <summary>
	/// Number of minimum data points in x and y which are required to perform regression
	/// </summary>
	public override int NumberOfLeastSquarePointsMin 
	{ 
		get
		{ 
			// Three points are needed because three parameters A, B and C are fitted.
			return 3;
		}
	}

	#region Implementation of IParameterizedObject
	new public double C
	{
		get
		{
			// C is the factor A of the inner composite, which is why it hides the base C with new.
			return Fct_CompositeFactorInner.A;
		}
set
		{
			Fct_CompositeFactorInner.A = value;
		}
	}

	double[] IParameterizedObject.DoubleData
	{
		get
		{
			return new double[] { A, B, C }.Append( ( FctMiddle as IParameterizedObject ).DoubleData );
		}
		set	
		{
			if( value == null )
				ExceptionRequest( GetType().Name + ".set_DoubleData: Value cannot be null." );
			else if( value.Length != DoubleLength && value.Length != DoubleLength_ )
				ExceptionRequest( GetType().Name + ".set_DoubleData: Size mismatch, value.Length = " + value.Length + ", expected Lenth = " + DoubleLength + "." );
			else
			{
				A = value[ Symbol.Zero ];	
				B = value[ Symbol.One ];	
				C = value[ Symbol.Two ];	
				if( value.Length >= DoubleLength )
					( FctMiddle as IParameterizedObject ).DoubleData = value.Section( Symbol.Three, ( FctMiddle as IParameterizedObject ).DoubleLength );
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
			else if( value.Length != DoubleLength && value.Length != DoubleLength_ )
				ExceptionRequest( GetType().Name + ".set_DoubleActive: Parameter array size mismatch, value.Length = " + value.Length + ", expected length = " + DoubleLength + "." );
			else
			{
				Active_ = value.Section( Symbol.Zero, DoubleLength_ );
				if( value.Length >= DoubleLength )
					( FctMiddle as IParameterizedObject ).DoubleActive = value.Section( Symbol.Three, ( FctMiddle as IParameterizedObject ).DoubleLength );
			}
		}
	}

	string[] IParameterizedObject.DoubleName
	{
		get
		{
			// The parameters of f are given the prefix "f." so their names do not clash with A, B
			// and C.
			return new string[] { "A", "B", "C" }.Append( ( FctMiddle as IParameterizedObject ).DoubleName.Convert( sx => "f." + sx ) );
		}
	}

	string[] IParameterizedObject.DoubleDataDescription
	{
		get
		{
			return new string[] { "Offset A\nF( x ) = A + B f( C x )",
				"Outer factor B\nF( x ) = A + B f( C x )", "Inner factor C\nF( x ) = A + B f( C x )" }.Append( 
				( FctMiddle as IParameterizedObject ).DoubleDataDescription );
		}
	}

	IUnitId[] IParameterizedObject.DoubleUnitId
	{
		get
		{
			return new IUnitId[ DoubleLength_ ].AssignConst( UnitId.NoneSiOnly ).Append( ( FctMiddle as IParameterizedObject ).DoubleUnitId );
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

		// Defaults of f are reset first, then the own parameters. With A = 1, B = 1 and C = 1 the
		// function is F(x) = 1 + f(x).
		A = Symbol.One;
		B = Symbol.One;
		C = Symbol.One;
	}
	#endregion

	#region ICloneable
	/// <summary>
	/// This method clones the current instance. Derived classes must overwrite this method.
	/// </summary>
	/// <returns>Copy of the current instance.</returns>
	public override object Clone()
	{
		return new DifferentiableScalarFunction_CompositeFactorInnerLinearOuter( this );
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
		public double C;				//!< Current value of parameter C
		Func<double, int, double[]> f_Fct;	//!< f_Fct( x, 0 ) returns f( x )

		public double[] x;				//!< Vector with the current x (argument) values
		public double[] F;				//!< Vector with the current F (measured) values

		public double SF;				//!< Correlation S( F )
		public double SFf;				//!< Correlation S( F * f( C x ) )
		public double SFdfx;			//!< Correlation S( F * dfdx( C x ) * x )

		public double Sf;				//!< Correlation S( f( C x ) )
		public double Sf2;				//!< Correlation S( square( f( C x ) ) )
		public double Sfdfx;			//!< Correlation S( f( C x ) * dfdx( C x ) * x )
		public double Sdfx;				//!< Correlation S( dfdx( C x ) * x )
		public double S1;				//!< Counts the number of values in x and F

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
			Sf = Symbol.Zero;
			Sf2 = Symbol.Zero;
			Sfdfx = Symbol.Zero;
			Sdfx = Symbol.Zero;
			// S1 holds the point count as a double so that it can go straight into the normal
			// equations.
			S1 = x.Length;
			SF = F.ToSum( dx => dx );
			// Setting C to NaN forces the next Assign(C) to recompute, because NaN never compares
			// equal to anything.
			C = double.NaN;
		}

		/// <summary>
		/// This method assigns parameter C and vectors x and F to the instance of this class
		/// </summary>
		/// <param name="C">Parameter in function f</param>
		/// <param name="x">Vector with x (argument) values</param>
		/// <param name="F">Vector with F (measured values)</param>
		/// <param name="f">Function f that is used to model the data pairs (x,F)</param>
		public void Assign( double C, double[] x, double[] F, IDifferentiableScalarFunction f ) 
		{
			Assign( x, F, f );
			Assign( C );
		}

		/// <summary>
		/// This method assigns parameter C to the instance of this class
		/// </summary>
		/// <param name="C">Parameter of the assigned function f.</param>
		public void Assign( double C ) 
		{
			// The bisector may evaluate the same C twice, and this check skips the O(n) pass over
			// the data.
			if( C == this.C )
				return;	// No need to recalculate the summations

			this.C = C;

			SFf = Symbol.Zero;
			SFdfx = Symbol.Zero;
			Sf = Symbol.Zero;
			Sf2 = Symbol.Zero;
			Sfdfx = Symbol.Zero;
			Sdfx = Symbol.Zero;

			double Cx;
			double[] fdfx;
			for( int i=0; i<x.Length; i++ )
			{
				Cx = C*x[i];
				// Order one is requested so that element 0 holds f(C x) and element 1 holds f'(C
				// x).
				fdfx = f_Fct( Cx, Symbol.One );
				SFf += F[i] * fdfx[ Symbol.Zero ];
				// Terms with the derivative carry an extra factor x, because d/dC f(C x) = x f'(C
				// x).
				SFdfx += F[i] * fdfx[ Symbol.One ] * x[i];
				Sf += fdfx[ Symbol.Zero ];
				Sf2 += fdfx[ Symbol.Zero ] * fdfx[ Symbol.Zero ];
				Sfdfx += fdfx[ Symbol.Zero ] * fdfx[ Symbol.One ] * x[i];
				Sdfx += fdfx[ Symbol.One ] * x[i];
			}
		}
	}
	#endregion
}
}
