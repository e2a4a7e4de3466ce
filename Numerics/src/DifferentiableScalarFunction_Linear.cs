/*
 * Represents the straight line F(x) = A + B·x, with intercept A and slope B, together with its
 * derivatives, inverse, keyed serialization and an ordinary least-squares fit.
 * IParameterizedObject exposes the two coefficients as a length-2 array in the order A, B, with
 * matching names, units, ranges and per-parameter activity flags. The fit and the DoubleData
 * setter overwrite A and B, and every evaluation reads them at call time.
 */
using System;
using Basics;

namespace Numerics
{
	/// <summary>
	/// Linear function.
	///				
	///				F( x ) = Par_0 + Par_1 x
	///				
	///				</summary>
	public class DifferentiableScalarFunction_Linear : ObjectParameterized, IDifferentiableScalarFunction, ICloneable, IInvertibleScalarFunction, IDifferentiableScalarFunctionLeastSquare, IParameterizedObject
	{
		private const	int		NumDiffMax_		=	int.MaxValue;
		private const	int		DoubleLength_	=	2;
		private			double	A_;
		private			double	B_;
		private			IRangeScalar
								Range_				=	RangeScalar.NegInf2PosInf;
		/// <summary>
		/// Holds one activity flag per parameter, A at index 0 and B at index 1, exposed through
		/// DoubleActive.
		/// </summary>
		private			bool[]	Active_				=	new bool[ DoubleLength_ ];						// all false by default.

		#region Construction

		public DifferentiableScalarFunction_Linear() 
			{}

		public DifferentiableScalarFunction_Linear( DifferentiableScalarFunction_Linear From )
			: base( From ) 
		{
		Range		= From.Range.Clone() as IRangeScalar;
			A_			=	From.A_;
			B_			=	From.B_;
			// The flag array is cloned, so toggling flags on the copy leaves the source's flags
			// unchanged.
			Active_		=	( bool[] )From.Active_.Clone();
		}

		/// <summary>
		/// Field initializers still run, so the range covers the whole real line before the fit.
		/// </summary>
		public DifferentiableScalarFunction_Linear( double[] x, double[] F )
			{
			AssignLeastSquareCoeff( x, F );
			}

		#endregion

		#region Recursive ISerializable

		public override void GetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
			{
			// The keys are prefix_0 for the base data, prefix_1 for A, prefix_2 for B and prefix_3
			// for the range.
			prefix	+=	"_";

			base.GetObjectData( prefix + 0, info, context );
			info.AddValue( prefix + 1, A_ );
			info.AddValue( prefix + 2, B_ );
			info.AddValue( prefix + 3, Range_ );
			}

		public override void SetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
			{
			prefix	+=	"_";

			base.SetObjectData( prefix + 0, info, context );
			A_ = info.GetDouble( prefix + 1 );
			B_ = info.GetDouble( prefix + 2 );
			Range_ = info.GetValue( prefix + 3, typeof( IRangeScalar ) ) as IRangeScalar;
			}

			#endregion

		#region Properties

		public double A
			{
			set			{ A_ = value; }
			get			{ return A_; }
			}

		public double B
			{
			set			{ B_ = value; }
			get			{ return B_; }
			}

		#endregion

		#region IDifferentiableScalarFunctionLeastSquare Members

		/// <summary>
		/// Solves the normal equations of ordinary least squares for A and B and returns the
		/// largest absolute residual. Example: x = {0, 1, 2} and F = {1, 3, 5} give the sums 3, 5,
		/// 9 and 13 and the denominator 3·5 − 3² = 6. That yields A = (45 − 39)/6 = 1 and B = (39 −
		/// 27)/6 = 2, with residual 0.
		/// </summary>
		public virtual double AssignLeastSquareCoeff( double[] x, double[] F )
			{
			// Both coefficients become NaN first, so an early return on bad input leaves NaN in
			// them.
			A	=	double.NaN;
			B	=	double.NaN;

			// Check arguments

			if( x.Length != F.Length )
				{
				ExceptionRequest( GetType().Name + ".AssignLeastSquareCoeff: Array size mismatch, x.Length = " + x.Length + ", F_x.Length= " + F.Length + "." );
				return double.NaN;
				}

			if( x.Length == 0 )
				{
				ExceptionRequest( GetType().Name + ".AssignLeastSquareCoeff: Array cannot be empty." );
				return double.NaN;
				}

			// calculate linear regression

			double	numPoints		=	x.Length;
			double	xSum			=	0.0;
			double	x2Sum			=	0.0;
			double	ySum			=	0.0;
			double	xySum			=	0.0;

			for( int n=0; n<x.Length; n++ )
				{
				double	dx		=		 x[ n ];
				double	dy		=		 F[ n ];
				xSum			+=		 dx;
				x2Sum			+=		 dx * dx;
				ySum			+=		 dy;
				xySum			+=		 dx * dy;
				}
			
			// The shared denominator N·Σx² − (Σx)² is zero when all x are equal, so at least two
			// distinct x values are needed.
			A				=		( ySum * x2Sum - xySum * xSum ) / ( x2Sum * numPoints - xSum * xSum );
			B				=		( xySum * numPoints - xSum * ySum ) / ( x2Sum * numPoints - xSum * xSum );
			
			double	Delta	=	0.0;

			for( int n=0; n<x.Length; n++ )
				Delta		=	System.Math.Max( System.Math.Abs( F[ n ] - Fct( x[ n ] ) ), Delta );

			return	Delta;
			}

		public virtual int NumberOfLeastSquarePointsMin
			{
			get	{ return 2; }
			}

		#endregion
		
		#region IDifferentiableScalarFunction Members

		/// <summary>
		/// Any order other than 0 and 1, including a negative one, returns 0.
		/// </summary>
		public double Fct( double x, int j )
			{
			switch( j )
				{
				case 0	: return A + B * x;
				case 1	: return B;
				}

			return 0.0;
			}

		public double Fct( double x )
			{ return A + B * x; }
		
		public double[] Fcts( double x, int jMax )
			{
			if( jMax < 0 )
				return new double[ 0 ];

			double[]	erg		=	new double[ jMax + 1 ];

			erg[ 0 ]	=	A + B * x;

			// Entries from index 2 on keep their default zero.
			if( jMax > 0 )
				erg[ 1 ]	=	B;
	
			return erg;
			}
		
		public int NumDiffMax 
			{ get { return NumDiffMax_; } }			
		
		/// <summary>
		/// Argument range of definition
		/// </summary>
		public IRangeScalar Range
			{
			get			
				{ return Range_; }
			// Wraps the value in a new RangeScalar instead of keeping the given instance.
			set			
				{ Range_ = new RangeScalar( value ); }
			}
	
		#endregion

		#region IParameterized  ---------------------------------------------

		double[] IParameterizedObject.DoubleData
			{
			get		
				{
				// Builds a fresh array on each read, so editing it does not change A or B; changes
				// must go back through the setter.
				double[]	v	=	new double[ DoubleLength_ ];

				v[ 0 ]	=	A_;
				v[ 1 ]	=	B_;
				return v;
				}
			set		
				{
				if( value == null )
					{
					ExceptionRequest( GetType().Name + ".set_DoubleData: Value cannot be null." );
					return;
					}

				if( value.Length != DoubleLength_ )
					{
					ExceptionRequest( GetType().Name + ".set_DoubleData: Size mismatch, value.Length = " + value.Length + ", expected Lenth = " + DoubleLength_ + "." );
					return;
					}

				A_	=	value[ 0 ];
				B_	=	value[ 1 ];
				}
			}


		/// <summary>
		/// Indicates if a double value is active.
		/// </summary>
		bool[] IParameterizedObject.DoubleActive
			{
			// Returns the internal array itself, so callers can toggle flags in place.
			get				{ return Active_; }
			set				
				{ 
				if( value == null )
					{
					ExceptionRequest( GetType().Name + ".set_DoubleActive: Value cannot be null." );
					return;
					}


				if( value.Length != DoubleLength_ )
					{
					ExceptionRequest( GetType().Name + ".set_DoubleActive: Parameter array size mismatch, value.Length = " + value.Length + ", expected length = " + DoubleLength_ + "." );
					return;
					}

				// Stores the caller's array reference.
				Active_ = value; 
				}
			}

		string[]	IParameterizedObject.DoubleName
			{
			get	{ return new string[]
					{
					"A",
					"B",
					}; }
			}

		string[] IParameterizedObject.DoubleDataDescription
			{
			get	{ return new string[]
				{
				"Parameter A" + "\n" + "F( x ) = A + B x",
				"Parameter B" + "\n" + "F( x ) = A + B x",
				}; }
			}

		IUnitId[]	IParameterizedObject.DoubleUnitId
			{
			get	{ return new IUnitId[ DoubleLength_ ].AssignConst( UnitId.NoneSiOnly ); }
			}

		IRangeScalar[]	IParameterizedObject.DoubleRange
			{
			get	{ return new IRangeScalar[ DoubleLength_ ].AssignConst( RangeScalar.NegInf2PosInf ); }
			}


		/// <summary>
		/// Indicates the number of value in the double array: ValueDouble.Length
		/// </summary>
		int	IParameterizedObject.DoubleLength
			{
			get { return DoubleLength_; }
			}

		/// <summary>
		/// Default assignment
		/// </summary>
		void IParameterizedObject.DataDefault()
			{
			// These defaults make the function the identity F(x) = x.
			A_	=	0.0;
			B_	=	1.0;
			}

		#endregion


		/// <summary>
		/// Inverse function
		/// </summary>
		public IDifferentiableScalarFunction Inverse
			{
			// Solving y = A + B·x for x gives x = −A/B + y/B. Example: A = 1 and B = 2 map 3 to 7,
			// and the inverse −0.5 + 0.5·7 returns 3.
			get	{ return	new DifferentiableScalarFunction_Linear()
							{
							A		=	-A / B,
							B		=	1 / B,
							}; 
				}
			}

		#region IClonable

		public virtual Object Clone()
			{ return new DifferentiableScalarFunction_Linear( this ); }

		#endregion
		}
	}
