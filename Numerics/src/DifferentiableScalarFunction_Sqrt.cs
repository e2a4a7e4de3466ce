using System;
using Basics;


namespace Numerics
{
    /// <summary>
    /// Square root scalar function
    /// F( x ) = A + sig(C + x) B sqrt(|C + x|)
    /// </summary>
    [System.ComponentModel.DisplayName( "square root" )]
    public class DifferentiableScalarFunction_Sqrt : ObjectParameterized, IParameterizedObject, IDifferentiableScalarFunction, System.ICloneable
    {
        #region AttributesPrivateData

        /// <summary>
        /// Parameter order is A, B, C for DoubleData, DoubleActive and the name arrays.
        /// </summary>
        private const int DoubleLength_ = 3;

        private double A_;

        private double B_;

        private double C_;

        private bool[] Active_ = new bool[ DoubleLength_ ];

        private IRangeScalar Range_ = RangeScalar.NegInf2PosInf;

        #endregion

        #region Construction

        /// <summary>
        /// Default constructor
        /// </summary>
        public DifferentiableScalarFunction_Sqrt()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="From"></param>
        public DifferentiableScalarFunction_Sqrt( DifferentiableScalarFunction_Sqrt From )
            :
            base( From )
        {
            Range = From.Range.Clone() as IRangeScalar;
            A_ = From.A_;
            B_ = From.B_;
            C_ = From.C_;
            Active_ = From.Active_.Clone() as bool[];
        }


        #endregion

        #region Fields

        /// <summary>
        /// Get or set approximation parameter A
        /// </summary>
        public double A
        {
            get
            {
                return A_;
            }
            set
            {
                A_ = value;
            }
        }

        /// <summary>
        /// Get or set approximation parameter B
        /// </summary>
        public double B
        {
            get
            {
                return B_;
            }
            set
            {
                B_ = value;
            }
        }


        /// <summary>
        /// Get or set approximation parameter C
        /// </summary>
        public double C
        {
            get
            {
                return C_;
            }
            set
            {
                C_ = value;
            }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// The key layout matches SetObjectData: prefix_0 for the base data, then 1 to 4 for A, B,
        /// C and Range.
        /// </summary>
        public override void GetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
        {
            prefix += "_";
            base.GetObjectData( prefix + 0, info, context );

            info.AddValue( prefix + 1, A_ );
            info.AddValue( prefix + 2, B_ );
            info.AddValue( prefix + 3, C_ );
            info.AddValue( prefix + 4, Range_ );
        }

        public override void SetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
        {
            prefix += "_";
            base.SetObjectData( prefix + 0, info, context );

            A_ = info.GetDouble( prefix + 1 );
            B_ = info.GetDouble( prefix + 2 );
            C_ = info.GetDouble( prefix + 3 );
            Range_ = info.GetValue( prefix + 4, typeof( IRangeScalar ) ) as IRangeScalar;
        }

        #endregion

        #region Fct
        /// <summary>
        /// Function value and derivative approximation at x and derivative j, F'/'(x)
        /// </summary>
        /// <param name="x">Argument</param>
        /// <param name="j">Derivative numer</param>
        /// <returns>Function value and derivatives</returns>
        public double Fct( double x, int j )
        {
            double x0_x = C + x;
            // Math.Sign throws for NaN input, so a NaN x or NaN C raises an exception here.
            double sqrt = Math.Sign( x0_x ) * B * Math.Sqrt( Math.Abs( x0_x ) );
            // The variable is reused to hold 1/(2u). For example, u = 4 and B = 1 give f = 2, h =
            // 0.125 and f' = 0.25.
            x0_x = 0.5 / x0_x;

            switch ( j )
            {
                case 0:
                    return A + sqrt;
                case 1:
                    return sqrt * x0_x;
                case 2:
                    return -sqrt * x0_x * x0_x;
                case 3:
                    return 3.0 * sqrt * x0_x * x0_x * x0_x;
                default:
                    // Factorial2 is the double factorial (2j−3)!!, and the sign alternates with j.
                    // For example, j = 4 gives −15·f·h⁴.
                    if ( j % 2 == 0 )
                        return -sqrt * ClassExtensions.Factorial2( 2 * j - 3 ) * Math.Pow( x0_x, j );
                    else
                        return sqrt * ClassExtensions.Factorial2( 2 * j - 3 ) * Math.Pow( x0_x, j );

            }
        }

        /// <summary>
        /// Function value approximation at x, F'(x)
        /// </summary>
        /// <param name="x">Argument</param>
        /// <returns>Function value and derivatives</returns>
        public double Fct( double x )
        {
            return A + Math.Sign( C + x ) * B * Math.Sqrt( Math.Abs( C + x ) );
        }


        /// <summary>
        /// Function value and derivative approximation up to order jMax, F'/'(x)
        /// Faster than repeated calls of iterative call of Fct( x, j)
        /// </summary>
        /// <param name="x">Argument</param>
        /// <param name="jMax">Highest derivative required</param>
        /// <returns>Function value and derivatives</returns>
        public double[] Fcts( double x, int jMax )
        {
            if ( jMax < 0 )
                return new double[ 0 ];

            double[] Fcts = new double[ jMax + 1 ];

            double x0_x = C + x;
            // The sign factor makes the curve odd about u = 0, so negative u is defined and not
            // NaN.
            double sign = Math.Sign( x0_x );
            double sqrt = sign * B * Math.Sqrt( Math.Abs( x0_x ) );
            x0_x = 0.5 / x0_x;
            double x0_x_j = x0_x;
            double factorial = 1.0;


            Fcts[ 0 ] = A + sqrt;
            // At step j the loop multiplies by −h and by (2j−1). This gives the signs +, −, + and
            // the factors 1, 1, 3, 15, the same as in Fct(x, j).
            for ( int j = 1; j <= jMax; j++ )
            {
                Fcts[ j ] = factorial * x0_x_j * sqrt;
                x0_x_j *= -x0_x;
                factorial *= ( 2 * j - 1 );
            }

            return Fcts;
        }

        /// <summary>
        /// Maximal index (order) of derivative which can be calculated by Fct( x, j) and Fcts( x, jMax), where j <= jMax
        /// </summary>
        public int NumDiffMax
        {
            get
            {
                return int.MaxValue;
            }
        }
        #endregion

        #region Region

        /// <summary>
        /// Function range (subset of real numbers), scalar function is defined within range only
        /// Argument range may be set to be negative if no range is sufficient
        /// </summary>
        public IRangeScalar Range
        {
            get
            {
                return Range_;
            }
            set
            {
                Range_ = new RangeScalar( value );
            }
        }
        #endregion
        #region ParameterizedObject

        /// <summary>
        /// Double data used in Get() and returned by Get()
        /// </summary>
        double[] IParameterizedObject.DoubleData
        {
            get
            {
                // Returns a new array on each call. The setter reports a null value or a wrong
                // length and then leaves A, B and C unchanged.
                return new double[] { A_, B_, C_ };
            }
            set
            {
                if ( value == null )
                    ExceptionRequest( "DifferentiableScalarFunction_Sqrt.set_DoubleData: Value cannot be null." );
                else
                {
                    if ( value.Length != DoubleLength_ )
                        ExceptionRequest( "DifferentiableScalarFunction_Sqrt.set_DoubleData: Size mismatch, value.Length = " + value.Length + ", expected Lenth = " + DoubleLength_ + "." );
                    else
                    {
                        A_ = value[ 0 ];
                        B_ = value[ 1 ];
                        C_ = value[ 2 ];
                    }
                }
            }
        }

        /// <summary>
        /// Flag array indicating elements of DoubleData active in optimization to be set
        /// </summary>
        bool[] IParameterizedObject.DoubleActive
        {
            get
            {
                // Returns the internal array, so changes made by the caller apply directly. The
                // setter stores the given reference.
                return Active_;
            }
            set
            {
                if ( value == null )
                    ExceptionRequest( "DifferentiableScalarFunction_Sqrt.set_DoubleActive: Value cannot be null." );
                else
                {
                    if ( value.Length != DoubleLength_ )
                        ExceptionRequest( "DifferentiableScalarFunction_Sqrt.set_DoubleActive: Parameter array size mismatch, value.Length = " + value.Length + ", expected length = " + DoubleLength_ + "." );
                    else
                        Active_ = value;
                }
            }
        }

        /// <summary>
        /// Array of variable names associated with member DoubleArrayData to put substance into configuration display
        /// </summary>
        string[] IParameterizedObject.DoubleName
        {
            get
            {
                return new[] { "A", "B", "C" };
            }
        }

        /// <summary>
        /// Array of variable descriptions associated with member DoubleArrayData to put substance into configuration display
        /// </summary>
        string[] IParameterizedObject.DoubleDataDescription
        {
            get
            {
                return new[] { "Parameter A\nF( x ) = A + sig(C + x) B sqrt(|C + x|)", "Parameter B\nF( x ) = A + sig(C + x) B sqrt(|C + x|)", "Parameter C\nF( x ) = A + sig(C + x) B sqrt(|C + x|)" };
            }
        }

        /// <summary>
        /// Get unit of doude data
        /// </summary>
        IUnitId[] IParameterizedObject.DoubleUnitId
        {
            get
            {
                return new IUnitId[ DoubleLength_ ].AssignConst( UnitId.NoneSiOnly );
            }
        }

        /// <summary>
        /// Get range of double data
        /// </summary>
        IRangeScalar[] IParameterizedObject.DoubleRange
        {
            get
            {
                return new IRangeScalar[ DoubleLength_ ].AssignConst( RangeScalar.NegInf2PosInf );
            }
        }

        /// <summary>
        /// Array length of DoubleData array
        /// </summary>
        int IParameterizedObject.DoubleLength
        {
            get
            {
                return DoubleLength_;
            }
        }

        /// <summary>
        /// Assign default data and no change status 
        /// </summary>
        void IParameterizedObject.DataDefault()
        {
            A_ = 0;
            B_ = 0;
            C_ = 0;
        }
        #endregion

        #region Clone
        /// <summary>
        /// Create new object with same content
        /// </summary>
        /// <returns>New object</returns>
        public virtual object Clone()
        {
            return new DifferentiableScalarFunction_Sqrt( this );
        }
        #endregion
    }
}
