/*
 * Evaluates the inverse of a base function numerically. For an input x, Fct finds the y with
 * base(y) = x by bisection over the interval held in Range_, and the derivative methods apply the
 * inverse-function rule to the base function's derivatives at that y. RangeMaximum maps the ends
 * of the base function's range through the base function once and caches the result. The Range
 * property falls back to RangeMaximum and its setter restricts to it.
 */
using System;
using Basics;

namespace Numerics
	{
	/// <summary>
	/// Construction of an inverse function of a given function using the bisection method.
	/// </summary>
	public class DifferentiableScalarFunction_InverseBisection : ObjectParameterized, IDifferentiableScalarFunction, ICloneable, IInvertibleScalarFunction
		{
		#region Construction

		/// <summary>
		/// Parameterless constructor, required for recursive persistency
		/// </summary>
		protected DifferentiableScalarFunction_InverseBisection()
			{}

		public DifferentiableScalarFunction_InverseBisection( IDifferentiableScalarFunction FuctionBase, IRangeScalar Range )
			{
			// Range_ is stored directly because the Range setter would read RangeMaximum, which
			// needs dsf_Base, and that is not assigned until the next line.
			Range_				=	 Range;
			this.FuctionBase	=	FuctionBase;
			}

		public DifferentiableScalarFunction_InverseBisection( DifferentiableScalarFunction_InverseBisection From )
			: base( From )
			{
			dsf_Base	=	From.dsf_Base.CloneSmart();
			Range_		=	From.Range_.CloneSmart();
			}

		#endregion

		/// <summary>
		/// Reused by every Fct call on this instance; each call replaces its target function.
		/// </summary>
		BisectorScalar							Solver			=	new BisectorScalar();
		IDifferentiableScalarFunction			dsf_Base;
		IRangeScalar							Range_;
		IRangeScalar							RangeMaximum_;

		#region Recursive ISerializable

		/// <summary>
		/// Only the base function is written. Range_, which bisection needs as its interval, is not
		/// serialized; SetObjectData takes it from the base function's range.
		/// </summary>
		public override void GetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
			{ 
			prefix	+=	"_";
	
			base.GetObjectData( prefix + 0, info, context ); 
			info.AddValue( prefix + 1, dsf_Base );
			}
	
		public override void SetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
			{ 
			prefix	+=	"_";
	
			base.SetObjectData( prefix + 0, info, context );
			dsf_Base = info.GetValue( prefix + 1, typeof( IDifferentiableScalarFunction ) ) as IDifferentiableScalarFunction;
			Range_ = dsf_Base?.Range.CloneSmart();
			}
	
			#endregion

		/// <summary>
		/// The base function
		/// </summary>
		public IDifferentiableScalarFunction FuctionBase
			{
			get					{ return dsf_Base; }
			private set				
				{ 
				if( value == null )
					throw new Exception
						(
						"DifferentiableScalarFunction_InverseBisection.FuctionBase: Base function cannot be null."
						);

				dsf_Base = value;
				}
			}

		#region IDifferentiableScalarFunction Members

		public double Fct( double x, int j )
			{
			if( j < 0 ) 
				return double.NaN;

			switch( j )
				{
				case 0	: return Fct( x );
				case 1	: return 1 / dsf_Base.Fct( Fct( x ), 1 );
				}

			// Orders 2 and up come from Fcts, which solves for y again.
			return Fcts( x, j )[ j ];
			}

		public double Fct( double x )
			{
			Func<double,int,double>		BaseFct		=	dsf_Base.Fct;

			// The root of base(y) − x is the y with base(y) = x, searched between Range_.Min and
			// Range_.Max.
			Solver.F	=	( dx ) =>		BaseFct( dx, 0 ) - x;

			return Solver.solve( Range_.Min, Range_.Max );
			}

		/// <summary>
		/// Worked check with base(y) = y² at x = 4: y = 2, base' = 4, base'' = 2 and base''' = 0.
		/// This gives 0.25, −2·0.25³ = −0.03125 and −(0 + 3·2·(−0.03125))·0.25² ≈ 0.01172, which
		/// are the first three derivatives of the square root at 4.
		/// </summary>
		public double[] Fcts( double x, int jMax )
			{
			if( jMax < 0 )
				return new double[ 0 ];

			double[]	erg		=	new double[ jMax + 1 ];
			double		y		=	Fct( x );
			double[]	dsf_y	=	dsf_Base.Fcts( y, jMax );

			erg[ 0 ]	=	y;

			if( jMax < 1 )
				return	erg;

			erg[ 1 ]	=	1 / dsf_y[ 1 ];

			if( jMax < 2 )
				return	erg;

			erg[ 2 ]	=	- dsf_y[ 2 ] * erg[ 1 ] * erg[ 1 ] * erg[ 1 ];

			if( jMax < 3 )
				return	erg;

			erg[ 3 ]	=	- ( dsf_y[ 3 ] * erg[ 1 ] * erg[ 1 ] + 3 * dsf_y[ 2 ] * erg[ 2 ] ) * erg[ 1 ] * erg[ 1 ];

			if( jMax < 4 )
				return	erg;

			// Orders 4 and above are not computed; their entries stay zero in the returned array.
			ExceptionRequest
					(
					"DifferentiableScalarFunction_InverseBisection.Fcts(double,int): " + jMax + "-th derivate not implemented."
					);
	
			return erg;
			}

		public	int NumDiffMax 
			{ get { return	3; } }			// This is just a guess, since the methods to calculate the derivatives do not know how smooth the base function is.

		public IRangeScalar RangeMaximum
			{ 
			get	
				{ 
				if( RangeMaximum_ == null )
					{
					IRangeScalar	Range = dsf_Base.Range;
	
					// Infinite ends stay infinite, while finite ends are sent through the base
					// function. For example, base(y) = y² defined on 0..2 gives 0..4.
					RangeMaximum_ = new RangeScalar
						( 
						double.IsNegativeInfinity( Range.Min ) ? double.NegativeInfinity : dsf_Base.Fct( Range.Min, 0 ),
						double.IsPositiveInfinity( Range.Max ) ? double.PositiveInfinity : dsf_Base.Fct( Range.Max, 0 )
						);
					}
				
				return RangeMaximum_;
				}
			}

		public IRangeScalar Range
			{
			get				
				{ 
				if( Range_ == null ) 
					Range_ = RangeMaximum; 
				
				return Range_; 
				}
			set				
				{ 
				if( value == null ) value = RangeMaximum;
				// The value, or RangeMaximum when the value is null, is restricted to RangeMaximum
				// before it is stored.
				Range_ = ClassExtensions.Restrict( value, RangeMaximum ); 
				}
			}
	
		public IDifferentiableScalarFunction Inverse
			{
			get	
				{
				// The base function instance itself is returned, not a copy.
				return	dsf_Base;
				}
			}

		#endregion

		#region IClonable

		public virtual Object Clone()
			{ return new DifferentiableScalarFunction_InverseBisection( this ); }
	
		#endregion

		}
	}
