/*
 * Represents the scalar function F(x) = A·x through a single coefficient A, together with its
 * argument range, derivatives, inverse, keyed serialization and a least-squares fit. A can be set
 * directly, copied from another instance or fitted to sample points by AssignLeastSquareCoeff.
 * Every evaluation method reads A at call time, so a later fit or assignment changes all later
 * results.
 */
using System;
using Basics;

namespace Numerics
{
	/// <summary>
	/// Scalar function
	///				F( x ) = A x
	///				</summary>
	public class DifferentiableScalarFunction_Factor : ObjectParameterized, IDifferentiableScalarFunction, ICloneable, IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction
	{
		private			IRangeScalar	Range_;
		private			double			A_;

		#region Construction

		public DifferentiableScalarFunction_Factor() 
			{
			// The defaults give the identity F(x) = x on the whole real line.
			A_				= 1.0;
			Range_			= RangeScalar.NegInf2PosInf;
			}

		public DifferentiableScalarFunction_Factor( DifferentiableScalarFunction_Factor From )
			: base( From )
			{
			Range			= From.Range.CloneSmart();
			A_				= From.A_;
			}

		public DifferentiableScalarFunction_Factor( double[] x, double[] F_x ) 
			: this()
			{
			// this() runs first, so the range already covers the whole real line before A is
			// fitted.
			AssignLeastSquareCoeff( x, F_x );
			}

		#endregion

		#region Recursive ISerializable

		public override void GetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
			{
			// Each level appends "_" and numbers its entries. With prefix "F", the base data goes
			// under "F_0", A under "F_1" and the range under "F_2", and SetObjectData must read
			// the same keys.
			prefix	+=	"_";

			base.GetObjectData( prefix + 0, info, context );
			info.AddValue( prefix + 1, A_ );
			info.AddValue( prefix + 2, Range_ );
			}

		public override void SetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
			{
			prefix	+=	"_";

			base.SetObjectData( prefix + 0, info, context );
			A_ = info.GetDouble( prefix + 1 );
			Range_ = info.GetValue( prefix + 2, typeof( IRangeScalar ) ) as IRangeScalar;
			}

			#endregion

		#region IDifferentiableScalarFunctionLeastSquare Members

		/// <summary>
		/// Fits a line through the origin by least squares, A = Σ F·x / Σ x², and returns the mean
		/// squared residual. Example: x = {1, 2} and F = {2, 4} give Σ F·x = 10 and Σ x² = 5, so A
		/// = 2 and the residual is 0.
		/// </summary>
		public double AssignLeastSquareCoeff( double[] x, double[] F )
			{
			// Check arguments

			int		N	=	x.LengthSafe();
			
			if( N != F.LengthSafe() )
				{
				ExceptionRequest( GetType().Name + ".AssignLeastSquareCoeff: Array size mismatch, x.Length = " + N + ", F_x.Length= " + F.LengthSafe() + "." );
				// On a length mismatch or empty data A becomes NaN, so every later evaluation
				// returns NaN as well.
				A = double.NaN;
				return double.NaN;
				}

			if( N == 0 )
				{
				ExceptionRequest( GetType().Name + ".AssignLeastSquareCoeff: Data cannot be null or empty." );
				A = double.NaN;
				return double.NaN;
				}

			// calculate linear regression

			double	n_x_Sum_F	=	0.0;
			double	n_x_x_Sum	=	0.0;
			double	x_n;

			for( int n=0; n<N; n++ )
				{
				x_n			=		 x[ n ];
				n_x_x_Sum	+=		 x_n * x_n;
				n_x_Sum_F	+=		 F[ n ] * x_n;
				}
			
			// If every x is zero this is 0/0 and A becomes NaN.
			A				=		n_x_Sum_F / n_x_x_Sum;
			
			double	Delta_2	=	0.0;

			for( int n=0; n<N; n++ )
				Delta_2		+=	( F[ n ] - A * x[ n ] ) * ( F[ n ] - A * x[ n ] );

			return	Delta_2 / N;
			}

		public int NumberOfLeastSquarePointsMin
			{
			get	{ return 1; }
			}

		#endregion

		#region Properties

		public double A
			{
			get				{ return A_; }
			set				{ A_ = value; }
			}

		#endregion

		#region IDifferentiableScalarFunction Members

		/// <summary>
		/// Orders above 1 return 0, because the function is linear; negative orders return NaN.
		/// </summary>
		public double Fct( double x, int j )
			{
			if( j < 0 ) 
				return double.NaN;

			switch( j )
				{
				case 0	: return A * x;
				case 1	: return A;
				}

			return 0.0;
			}

		public double Fct( double x )
			{ return A * x; }
		
		public double[] Fcts( double x, int jMax )
			{
			if( jMax < 0 )
				return new double[ 0 ];

			double[]	erg	=	new double[ jMax + 1 ];

			if( 0 <= jMax ) erg[ 0 ] = A * x;
			if( 1 <= jMax ) erg[ 1 ] = A;
	
			return erg;
			}
		
		public	int NumDiffMax 
			{ get { return	int.MaxValue; } }			
		
		/// <summary>
		/// Argument range of definition
		/// </summary>
		public IRangeScalar Range
			{
			get				{ return Range_; }
			set				{ Range_ = value; }
			}
	
		/// <summary>
		/// Inverse function
		/// </summary>
		public IDifferentiableScalarFunction Inverse
			{
			get	
				{
				// A zero factor maps every x to 0 and cannot be inverted, so null is returned.
				// Otherwise the inverse factor is 1/A; for example, A = 4 gives 0.25.
				if( A_ == 0 )	return null;

				return	new DifferentiableScalarFunction_Factor()
					{
					A		=	 1 / A,
					};
				}
			}

		#endregion

		#region IClonable

		public virtual Object Clone()
			{ return new DifferentiableScalarFunction_Factor( this ); }

		#endregion

		#region IToString

		public override string ToString()
			{ return base.ToString() + ".A=" + A; }

		#endregion
		}
	}
