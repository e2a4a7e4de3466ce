/*
 * Represents F(x) = A + x, a shift by the single coefficient A, together with its derivatives,
 * inverse, keyed serialization and a least-squares fit of A. The fit and the A setter overwrite
 * the coefficient, and every evaluation reads it at call time.
 */
using System;
using Basics;

namespace Numerics
	{
	/// <summary>
	/// Linear function.
	///				
	///				F( x ) = A + x,														
	///				</summary>
	public class DifferentiableScalarFunction_Offset : ObjectParameterized, IDifferentiableScalarFunction, ICloneable, IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction
	{
		private			double	A_;
		private			IRangeScalar
								Range_				=	RangeScalar.NegInf2PosInf;

		#region Construction

		public DifferentiableScalarFunction_Offset() 
			{
			// The default shift is 1, not 0, so a new instance computes x + 1.
			A_ = 1;
				Range_	=	RangeScalar.NegInf2PosInf;
			}

		public DifferentiableScalarFunction_Offset( DifferentiableScalarFunction_Offset From )
			: base( From ) 
		{
		Range		= From.Range.CloneSmart();
			A_			=	From.A_;
		}

		public DifferentiableScalarFunction_Offset( double[] x, double[] F_x ) 
			: this()
			{
			AssignLeastSquareCoeff( x, F_x );
			}

		#endregion

		#region Recursive ISerializable

		public override void GetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
			{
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
		/// The least-squares shift is the mean of F − x. Example: x = {1, 2} and F = {3, 5} give
		/// the differences 2 and 3, so A = 2.5.
		/// </summary>
		public double AssignLeastSquareCoeff( double[] x, double[] F )
			{
			// Check arguments

			int		N	=	x.LengthSafe();
			
			if( N != F.LengthSafe() )
				{
				ExceptionRequest( GetType().Name + ".AssignLeastSquareCoeff: Array size mismatch, x.Length = " + N + ", F_x.Length= " + F.LengthSafe() + "." );
				// Bad input leaves A as NaN.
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

			double	A_Sum	=	0.0;
			
			for( int n=0; n<N; n++ )
				A_Sum		+=		 F[ n ] - x[ n ];

			A				=		A_Sum / N;
			
			// The error is built from each point's relative deviation Fct(x)/F − 1 and reduced by
			// ToRangeAbs().Max. In the example above, the deviations are 3.5/3 − 1 ≈ 0.167 and
			// 4.5/5 − 1 = −0.1.
			return	x.Convert
				(
				( dx, ix ) => Fct( dx ) / F[ ix ] - 1
				)
				.ToRangeAbs().Max;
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
		/// Orders above 1 return 0, and negative orders return NaN.
		/// </summary>
		public double Fct( double x, int j )
			{
			if( j < 0 ) 
				return double.NaN;

			switch( j )
				{
				case 0	: return A + x;
				case 1	: return 1;
				}

			return 0.0;
			}

		public double Fct( double x )
			{ return A + x; }
		
		public double[] Fcts( double x, int jMax )
			{
			if( jMax < 0 )
				return new double[ 0 ];

			double[]	erg	=	new double[ jMax + 1 ];

			if( 0 <= jMax ) erg[ 0 ] = A + x;
			if( 1 <= jMax ) erg[ 1 ] = 1;
	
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
			// Stores the given instance itself, unlike Linear and Ln, which wrap it in a new
			// RangeScalar.
			set				{ Range_ =  value; }
			}
	
		/// <summary>
		/// Inverse function
		/// </summary>
		public IDifferentiableScalarFunction Inverse
			{
			get	
				{
				// Subtracting A undoes the shift. For example, A = 2 maps 5 to 7, and the inverse
				// maps 7 back to 5.
				return	new DifferentiableScalarFunction_Offset()
					{
					A		=	-A,
					};
				}
			}

		#endregion

		#region IClonable

		public virtual Object Clone()
			{ return new DifferentiableScalarFunction_Offset( this ); }

		#endregion

		#region IToString

		public override string ToString()
			{ return base.ToString() + ".A=" + A; }

		#endregion
		}
	}
