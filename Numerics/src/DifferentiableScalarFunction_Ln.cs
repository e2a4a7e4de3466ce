/*
 * Evaluates F(x) = A + B·ln(C + x) together with its derivatives, argument range and inverse. It
 * serializes its own fields directly, including the Origin string from its base, rather than
 * delegating to a base implementation. Fct(x) and Fcts raise the log argument C + x to at least
 * ArgMin before taking the logarithm, while Fct(x, j) uses C + x as it is.
 */
using System;
using Basics;

namespace Numerics
	{
	/// <summary>
	/// Logarithmic function.
	///				
	///				F( x ) = A + B * log( C + x ), arg( log ) = ( C + x ),
	///				</summary>
	public class DifferentiableScalarFunction_Ln : Basics.ObjectBase, IDifferentiableScalarFunction, ICloneable, IInvertibleScalarFunction, IRecurSerializable
		{
		const	double		ArgMin = 1e-200;						// Mininmum absolute argument to calculate the natural logarithm.

		private double A_;
		private double B_;
		private double C_;
		private IRangeScalar Range_ = RangeScalar.NegInf2PosInf;

		#region Construction

		public DifferentiableScalarFunction_Ln()
			{}

		public DifferentiableScalarFunction_Ln( DifferentiableScalarFunction_Ln From )
			: base( From ) 
			{
			Range		=	From.Range.Clone() as IRangeScalar;
			A_			=	From.A_;
			B_			=	From.B_;
			C_			=	From.C_;
			}

		#endregion

		#region Recursive ISerializable

		public void GetObjectData( String prefix, ISerializationInfo info, IStreamingContext StreamingContext )
			{
			prefix	+=	"_";

			// Origin occupies key 0, where the other functions store their base data.
			// SetObjectData reads the same five keys back in the same order.
			info.AddValue( prefix + 0, Origin );
			info.AddValue( prefix + 1, A_ );
			info.AddValue( prefix + 2, B_ );
			info.AddValue( prefix + 3, C_ );
			info.AddValue( prefix + 4, Range_ );
			}

		public void SetObjectData( String prefix, ISerializationInfo info, IStreamingContext StreamingContext )
			{
			prefix	+=	"_";

			Origin	= info.GetString( prefix + 0 );
			A_ = info.GetDouble( prefix + 1 );
			B_ = info.GetDouble( prefix + 2 );
			C_ = info.GetDouble( prefix + 3 );
			Range_ =  info.GetValue( prefix + 4, typeof( IRangeScalar ) ) as IRangeScalar;
			}

			#endregion

		#region Properties

		public double A
			{
			get				{ return A_; }
			set				{ A_ = value; }
			}

		public double B
			{
			get				{ return B_; }
			set				{ B_ = value; }
			}

		public double C
			{
			get				{ return C_; }
			set				{ C_ = value; }
			}

		#endregion

		#region IDifferentiableScalarFunction Members

		/// <summary>
		/// Orders 4 and above use (j − 1)! with the sign chosen by parity. For example, B = 1, C +
		/// x = 2 and j = 4 give −6·2⁻⁴ = −0.375.
		/// </summary>
		public double Fct( double x, int j )
			{
			double	dx	=	C + x;

			switch( j )
				{
				case 0	: return A + B * System.Math.Log( dx );
				case 1	: return  B / dx;
				case 2	: return -B / ( dx * dx );
				case 3	: return 2 * B / ( dx * dx * dx );
				default	: 
				     if( j % 2 == 0 ) 
						return	-B * ClassExtensions.Factorial( j - 1 ) * System.Math.Sign(  dx ) *  System.Math.Pow( System.Math.Abs( dx ), -j );
					  else
						return	 B * ClassExtensions.Factorial( j - 1 ) * System.Math.Sign(  dx ) *  System.Math.Pow( System.Math.Abs( dx ), -j );
				}
			}

		public double Fct( double x )
			{ 
			return	A + B * System.Math.Log( System.Math.Max(  C + x, ArgMin ) ); 
			}
		
		public double[] Fcts( double x, int jMax )
			{
			if( jMax < 0 )
				return new double[ 0 ];

			double[]	erg		=	new double[ jMax + 1 ];
			double		dx		=	System.Math.Max( C + x, ArgMin );
			// Each derivative is the previous one multiplied by −j/dx. With B = 1 and dx = 2, the
			// loop gives 0.5, −0.25 and 0.25 for orders 1 to 3.
			double		dx_Pow	=	B / dx;								// Component ( argument ^ j )

			erg[ 0 ]	=	A + B * System.Math.Log( dx ); 

			for( int j=1; j<=jMax; j++ )
				{
				erg[ j ]=	dx_Pow;
				dx_Pow	*=	-j / dx;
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
			get
				{ 
				// The lower bound is raised to −C, where the log argument reaches zero. For
				// example, C = 3 with an unbounded stored range reports −3 to +∞, and a new object
				// is built on each read.
				return	new RangeScalar( System.Math.Max( -C, Range_.Min ), Range_.Max );
				}
			set			
				{ Range_ = new RangeScalar( value ); }
			}
	
		/// <summary>
		/// Inverse function
		/// </summary>
		public IDifferentiableScalarFunction Inverse
			{
			get	{ return	new DifferentiableScalarFunction_Exp()
							{
							A		=	-C,
							B		=	System.Math.Exp( -A / B ),
							C		=	1/B,
							}; 
				}
			}

		#endregion

		#region IClonable

		public virtual Object Clone()
			{ return new DifferentiableScalarFunction_Ln( this ); }

		#endregion
		}
	}
