/*
 * Evaluates the natural logarithm ln(x) and its derivatives, raising every argument to at least
 * ArgMin first. As a result, zero and negative inputs give the finite value ln(ArgMin) rather than
 * NaN or −∞. Only the argument range is stored and serialized, next to the base data.
 */
using System;
using Basics;

namespace Numerics
	{
	/// <summary>
	/// Plain logarithmic function.
	///				
	///				F( x ) = log( x ), arg( log ) = x,						
	///				</summary>
	public class DifferentiableScalarFunction_LnPlain : ObjectParameterized, IDifferentiableScalarFunction, ICloneable, IInvertibleScalarFunction
		{
		const	double		ArgMin = 1e-200;						// Mininmum absolute argument to calculate the natural logarithm.

		private IRangeScalar Range_ = RangeScalar.NegInf2PosInf;

		#region Construction

		public DifferentiableScalarFunction_LnPlain()
			{}

		public DifferentiableScalarFunction_LnPlain( DifferentiableScalarFunction_LnPlain From )
			: base( From ) 
			{
			// Assigns through the Range setter, which wraps the clone in another new RangeScalar.
			Range = From.Range.Clone() as IRangeScalar;
			}

		#endregion

		#region Recursive ISerializable

		public override void GetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
			{
			prefix	+=	"_";

			base.GetObjectData( prefix + 0, info, context );
			// The range goes under prefix_1, after the base data under prefix_0.
			info.AddValue( prefix + 1, Range_ );
			}

		public override void SetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
			{
			prefix	+=	"_";

			base.SetObjectData( prefix + 0, info, context );
			Range_ = info.GetValue( prefix + 1, typeof( IRangeScalar ) ) as IRangeScalar;
			}

			#endregion

		#region IDifferentiableScalarFunction Members

		public double Fct( double x, int j )
			{
			// After clamping, x is positive, so Sign(x) below is always 1 and the general case
			// equals (−1)^(j−1)·(j−1)!/x^j. For example, j = 4 and x = 1 give −6.
			x	=	System.Math.Max( ArgMin, x );

			switch( j )
				{
				case 0	: return  System.Math.Log( x );
				case 1	: return  1 / x;
				case 2	: return -1 / ( x * x );
				case 3	: return  2 / ( x * x * x );
				default	: 
				     if( j % 2 == 0 ) 
						return	-ClassExtensions.Factorial( j - 1 ) * System.Math.Sign(  x ) *  System.Math.Pow( System.Math.Abs( x ), -j );
					  else
						return	 ClassExtensions.Factorial( j - 1 ) * System.Math.Sign(  x ) *  System.Math.Pow( System.Math.Abs( x ), -j );
				}
			}

		public double Fct( double x )
			{ return  System.Math.Log( System.Math.Max( ArgMin, x ) ); }
		
		public double[] Fcts( double x, int jMax )
			{
			if( jMax < 0 )
				return new double[ 0 ];

			double[]	erg		=	new double[ jMax + 1 ];

			x	=	System.Math.Max( ArgMin, x );

			double		dx_Pow	=	1 / x;						// Component ( argument ^ j )

			erg[ 0 ]	=	System.Math.Log( x ); 

			// Uses the recurrence d(j+1) = −j·d(j)/x; with x = 2 it gives 0.5, −0.25 and 0.25 for
			// orders 1 to 3.
			for( int j=1; j<=jMax; j++ )
				{
				erg[ j ]=	dx_Pow;
				dx_Pow	*=	-j / x;
				}
				
			return erg;
			}
		
		public int NumDiffMax 
			{ get { return	int.MaxValue; } }			
		
		/// <summary>
		/// Argument range of definition
		/// </summary>
		public IRangeScalar Range
			{
			get				{ return Range_; }
			// Wraps the value in a new RangeScalar instead of keeping the given instance.
			set				{ Range_ = new RangeScalar( value ); }
			}
	
		/// <summary>
		/// Inverse function
		/// </summary>
		public IDifferentiableScalarFunction Inverse
			{
			get	{ return	new DifferentiableScalarFunction_ExpPlain(); }
			}

		#endregion

		#region IClonable

		public virtual Object Clone()
			{ return new DifferentiableScalarFunction_LnPlain( this ); }

		#endregion
		}
	}
