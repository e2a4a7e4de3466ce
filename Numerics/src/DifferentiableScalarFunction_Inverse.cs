using System;
using Basics;

namespace Numerics
	{
	/// <summary>
	/// Construction of an inverse function of a given function
	/// </summary>
	public class DifferentiableScalarFunction_Inverse : ObjectParameterized, IDifferentiableScalarFunction, ICloneable, IInvertibleScalarFunction
		{
		#region Construction

		/// <summary>
		/// Parameterless constructor, required for recursive persistency
		/// </summary>
		protected DifferentiableScalarFunction_Inverse()
			{}

		/// <summary>
		/// Evaluates the inverse by solving FunctionBase(y) = x with Newton's method, starting from
		/// FunctionInitialSolution(x). Both arguments must be non-null.
		/// </summary>
		public DifferentiableScalarFunction_Inverse( IDifferentiableScalarFunction FunctionBase, IDifferentiableScalarFunction FunctionInitialSolution )
			{
			this.FunctionBase			=	FunctionBase;
			this.FunctionInitialSolution=	FunctionInitialSolution;
			}

		/// <summary>
		/// With the identity as initial solution, the Newton start value is y = x.
		/// </summary>
		public	DifferentiableScalarFunction_Inverse( IDifferentiableScalarFunction FunctionBase )
			: this( FunctionBase, new  DifferentiableScalarFunction.Identity() )
			{}

		public DifferentiableScalarFunction_Inverse( DifferentiableScalarFunction_Inverse From )
			: base( From )
			{
			// The copy constructor writes the fields directly, so the null checks in the property
			// setters are not run.
			dsf_Base	=	From.dsf_Base.CloneSmart();
			dsf_Init	=	From.dsf_Init.CloneSmart();
			}

			#endregion

		NewtonScalar							Solver			=	new NewtonScalar();
		IDifferentiableScalarFunction			dsf_Base;
		IDifferentiableScalarFunction			dsf_Init;
		IRangeScalar							Range_;
		IRangeScalar							RangeMaximum_;

		#region Recursive ISerializable

		/// <summary>
		/// Only the base function is written. SetObjectData sets dsf_Init to the identity and
		/// leaves Range_ and RangeMaximum_ unassigned.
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
			dsf_Init = new DifferentiableScalarFunction.Identity();
			}
	
			#endregion

		/// <summary>
		/// The base function
		/// </summary>
		public IDifferentiableScalarFunction FunctionBase
			{
			get					{ return dsf_Base; }
			private set				
				{
				if( value == null )
					throw new Exception
						(
						"DifferentiableScalarFunction_Inverse.FunctionBase_set: Base function cannot be null."
						);

				dsf_Base = value;
				}
			}

		/// <summary>
		/// The initial solution
		/// </summary>
		public IDifferentiableScalarFunction FunctionInitialSolution
			{
			get					{ return dsf_Init; }
			private set				
				{ 
				if( value == null )
					throw new Exception
						(
						"DifferentiableScalarFunction_Inverse.InitialSolution_set: Initial solution function cannot be null."
						);
				
				dsf_Init = value;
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
				// Inverse function rule: g'(x) = 1 / f'(y) with y = g(x). Example: for f(y) = y^3
				// and x = 8, y = 2, f' = 12, so g' = 1/12.
				case 1	: return 1 / dsf_Base.Fct( Fct( x ), 1 );
				}

			// Orders above 1 go through Fcts, which solves for y again.
			return Fcts( x, j )[ j ];
			}

		public double Fct( double x )
			{
			// Solver is one shared field, and each call replaces its F and dF closures, which
			// capture x. Calls on one instance must therefore not overlap.
			Func<double,int,double>		BaseFct		=	dsf_Base.Fct;

			Solver.F	=	( dx ) =>		BaseFct( dx, 0 ) - x;
			Solver.dF	=	( dx ) =>		BaseFct( dx, 1 );

			return Solver.solve( dsf_Init.Fct( x ) );
			}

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

			// g'' = -f'' g'^3.
			erg[ 2 ]	=	- dsf_y[ 2 ] * erg[ 1 ] * erg[ 1 ] * erg[ 1 ];

			if( jMax < 3 )
				return	erg;

			// g''' = -(f''' g'^2 + 3 f'' g'') g'^2, which equals 3 f''^2 / f'^5 - f''' / f'^4.
			erg[ 3 ]	=	- ( dsf_y[ 3 ] * erg[ 1 ] * erg[ 1 ] + 3 * dsf_y[ 2 ] * erg[ 2 ] ) * erg[ 1 ] * erg[ 1 ];

			if( jMax < 4 )
				return	erg;

			// Orders of 4 and above are reported through ExceptionRequest. Those entries stay zero
			// in the returned array.
			ExceptionRequest
					(
					"DifferentiableScalarFunction_Inverse.Fcts(double,int): " + jMax + "-th derivate not implemented."
					);
	
			return erg;
			}

		public	int NumDiffMax 
			{ get { return	3; } }			// This is just a guess, since the methods to calculate the derivatives do not know how smooth the base function is.

		public IRangeScalar RangeMaximum
			{ 
			get	
				{ 
				// Computed once and cached, so later changes to the base function's range are not
				// reflected. Infinite ends stay infinite, and finite ends are passed through the base function.
				if( RangeMaximum_ == null )
					{
					IRangeScalar	Range = dsf_Base.Range;
	
					RangeMaximum_ = new RangeScalar
						( 
						double.IsNegativeInfinity( Range.Min ) ? double.NegativeInfinity : dsf_Base.Fct( Range.Min ),
						double.IsPositiveInfinity( Range.Max ) ? double.PositiveInfinity : dsf_Base.Fct( Range.Max )
						);
					}
				
				return RangeMaximum_;
				}
			}

		/// <summary>
		/// Argument range of definition. Restricted to the value range of the base function.
		/// </summary>
		public IRangeScalar Range
			{
			get				{ if( Range_ == null ) Range_ = RangeMaximum; return Range_; }
			set				
				{ 
				if( value == null ) 
					value = RangeMaximum;

				Range_ = value;

				// A failure in Restrict is swallowed, leaving the unrestricted value in Range_.
				try 
					{
					Range_ = ClassExtensions.Restrict( Range_, RangeMaximum ); 
					}
				catch{}
				}
			}
	
		/// <summary>
		/// Inverse function, I.e. base function.
		/// </summary>
		public IDifferentiableScalarFunction Inverse
			{
			get	
				{
				// Returns the base object itself, not a copy, so changes to it affect this inverse
				// too.
				return	dsf_Base;
				}
			}

		#endregion

		#region IClonable

		public virtual Object Clone()
			{ return new DifferentiableScalarFunction_Inverse( this ); }
	
			#endregion
		}
	}
