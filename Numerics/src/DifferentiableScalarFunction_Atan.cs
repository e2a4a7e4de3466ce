using System;
using Basics;

namespace Numerics
{

    /// <summary>
    /// The class describes the differentiable scalar function F( x ) = A + B arctan( C x )
    /// </summary>
    public class DifferentiableScalarFunction_Atan : ObjectParameterized, IParameterizedObject, IDifferentiableScalarFunction, ICloneable,
        IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction
    {
        /// <summary>
        /// The closed-form derivative in Fct(x, j) works for any order, so no cap is imposed.
        /// </summary>
        private const int NumDiffMax_ = int.MaxValue;

        /// <summary>
        /// Tolerance passed to the bisection that searches for C.
        /// </summary>
        private const double C_eps = 1e-06;

        /// <summary>
        /// Number of parameters: A, B and C.
        /// </summary>
        private const int DoubleLength_ = 3;

        /// <summary>
        /// arctan( x ) and its derivatives of all orders from zero up to and including jMax
        /// </summary>
        /// <param name="x">position</param>
        /// <param name="jMax">maximum order of derivation</param>
        /// <returns>function value and derivatives</returns>
        public static double[] Atan( double x, int jMax )
        {
            // Derivatives use the closed form d^n/dx^n atan(x) = (-1)^(n-1) (n-1)! sin(n·θ) /
            // (1+x²)^(n/2), with θ = arccot(x) in (0, π). For example, at x = 0: θ = π/2 and F1 = 1.
            // For j = 2, Factor = -1 and sin(π) = 0, giving F2 = 0. For j = 3, Factor = 2 and
            // sin(3π/2) = -1, giving F3 = -2.
            double Arg = x * x + 1.0;
            double Root = Math.Sqrt( Arg );
            double Angle = Math.Atan2( 1.0, x );
            double[] F = new double[ jMax + 1 ];
            double Factor = 1.0 / Root;
            F[ 0 ] = Math.Atan( x );
            if( jMax > 0 )
            {
                F[ 1 ] = 1.0 / Arg;
                for( int j = 2; j < F.Length; j++ )
                {
                    // Each step multiplies by -(j-1)/Root, building the signed factorial and the
                    // extra power of 1/√(1+x²).
                    Factor *= -( j - 1 ) / Root;
                    F[ j ] = Factor * Math.Sin( j * Angle );
                }
            }
            return F;
        }

        /// <summary>
        /// default constructor, F( x ) = arctan( x )
        /// </summary>
        public DifferentiableScalarFunction_Atan()
        {
            A_ = 0.0;
            B = 1.0;
            C = 1.0;
        }

        /// <summary>
        /// creates a deep copy of an instance
        /// </summary>
        /// <param name="From">the instance which the contents are taken from</param>
        public DifferentiableScalarFunction_Atan( DifferentiableScalarFunction_Atan From )
            : base( From )
        {
            // Range is copied through CloneSmart, and the active flags are copied as a new array.
            Range = From.Range.CloneSmart();
            Active_ = ( bool[] )From.Active_.Clone();
            A_ = From.A_;
            B_ = From.B_;
            C_ = From.C_;
        }

        /// <summary>
        /// creates an instance fitted to the given points by least squares
        /// </summary>
        /// <param name="x">positions</param>
        /// <param name="F_x">function values</param>
        public DifferentiableScalarFunction_Atan( double[] x, double[] F_x )
            : this()
        {
            AssignLeastSquareCoeff( x, F_x );
        }

        /// <summary>
        /// creates an instance fitted to the given points by least squares with a given parameter C
        /// </summary>
        /// <param name="x">positions</param>
        /// <param name="F_x">function values</param>
        /// <param name="C">parameter C</param>
        public DifferentiableScalarFunction_Atan( double[] x, double[] F_x, double C )
            : this()
        {
            AssignLeastSquareCoeff( x, F_x, C );
        }

        /// <summary>
        /// stores the content of the instance in a data container
        /// </summary>
        /// <param name="info">container which will hold the object data</param>
        /// <param name="context">context for the serialization process</param>
        public override void GetObjectData( string prefix,
                                            ISerializationInfo info,
                                            IStreamingContext context )
        {
            prefix += "_";
            base.GetObjectData( prefix + 0.ToString(), info, context );
            info.AddValue( prefix + 1.ToString(), A_ );
            info.AddValue( prefix + 2.ToString(), B_ );
            info.AddValue( prefix + 3.ToString(), C_ );
            info.AddValue( prefix + 4.ToString(), ( object )Range_ );
        }

        /// <summary>
        /// restores the content of the instance from a data container
        /// </summary>
        /// <param name="info">container which holds the object data</param>
        /// <param name="context">context for the deserialization process</param>
        public override void SetObjectData( string prefix,
                                            ISerializationInfo info,
                                            IStreamingContext context )
        {
            prefix += "_";
            base.SetObjectData( prefix + 0.ToString(), info, context );
            A_ = info.GetDouble( prefix + 1.ToString() );
            B_ = info.GetDouble( prefix + 2.ToString() );
            C_ = info.GetDouble( prefix + 3.ToString() );
            Range_ = info.GetValue( prefix + 4.ToString(), typeof( IRangeScalar ) ) as IRangeScalar;
        }

        /// <summary>
        /// fits all parameters to the given points by least squares
        /// </summary>
        /// <param name="x">positions</param>
        /// <param name="F">function values</param>
        /// <returns>estimate of the relative error</returns>
        public double AssignLeastSquareCoeff( double[] x, double[] F )
        {
            if( x.Length != F.Length )
            {
                this.ExceptionRequest( "DifferentiableScalarFunction_Atan.AssignLeastSquareCoeff: Array size mismatch, x.Length = " +
                    x.Length + ", F_x.Length= " + F.Length + "." );
                A = double.NaN;
                B = double.NaN;
                C = double.NaN;
                return double.NaN;
            }

            LeastSquareData lsd = new LeastSquareData();
            BisectorScalar Bisector = new BisectorScalar( ( double Cx ) =>
            {
                // The sums are recomputed for each trial C.
                lsd.Assign( x, F, Cx );
                // For a fixed C the model is linear in A and B. C is taken as the root of this
                // expression built from the sums, searched by bisection.
                return ( lsd.sum_F_cx * lsd.sum_1 - lsd.sum_F * lsd.sum_cx ) * ( lsd.sum_atan2 * lsd.sum_1 - lsd.sum_atan * lsd.sum_atan )
                     + ( lsd.sum_atan * lsd.sum_cx - lsd.sum_atan_cx * lsd.sum_1 ) * ( lsd.sum_F_atan * lsd.sum_1 - lsd.sum_F * lsd.sum_atan );
            }, C_eps );
            // The search is limited to C_Range, 0.0001 to 1000.
            double Cbest = Bisector.solve( C_Range.Min, C_Range.Max );
            // A and B are then fitted with the C that was found. That call also sets Range and
            // returns the error estimate.
            return AssignLeastSquareCoeff( x, F, Cbest );
        }

        /// <summary>
        /// fits the parameters A and B to the given points by least squares with a given parameter C
        /// </summary>
        /// <param name="x">positions</param>
        /// <param name="F">function values</param>
        /// <param name="C">parameter C</param>
        /// <returns>estimate of the relative error</returns>
        public double AssignLeastSquareCoeff( double[] x, double[] F, double C )
        {
            // The given C is first clamped into C_Range, so values at or below zero or above 1000
            // are replaced by the nearest bound.
            C = C_Range.Nearest( C );
            if( x.Length != F.Length )
            {
                this.ExceptionRequest( "DifferentiableScalarFunction_Atan.AssignLeastSquareCoeff: Array size mismatch, x.Length = " +
                    x.Length + ", F_x.Length= " + F.Length + ", C = " + C + "." );
                A = double.NaN;
                B = double.NaN;
                this.C = C;
                return double.NaN;
            }

            LeastSquareData lsd = new LeastSquareData( x, F, C );
            this.C = C;
            // These are the normal equations of linear least squares with t = atan(C·x): B =
            // (n·ΣFt − ΣF·Σt) / (n·Σt² − (Σt)²). With fewer than two distinct t values the
            // denominator is 0.
            B = ( lsd.sum_F_atan * lsd.sum_1 - lsd.sum_F * lsd.sum_atan ) / ( lsd.sum_atan2 * lsd.sum_1 - lsd.sum_atan * lsd.sum_atan );
            // A makes the mean residual zero once B is known.
            A = ( lsd.sum_F - B * lsd.sum_atan ) / lsd.sum_1;
            double[] Fitted = x.Convert( ( double dx ) => Fct( dx ) );
            // The error is relative to each sample value, so a sample with F equal to 0 gives an
            // infinite or NaN error.
            double[] RelErr = x.Convert( ( double dx, int ix ) => Fct( dx ) / F[ ix ] - 1.0 );
            ArrayStatistics Stat = new ArrayStatistics( RelErr );
            // After every fit, the valid range is replaced by one derived from the sample
            // positions.
            Range = x.ToRange().WidenRelative( 0.5 );
            // The estimate is the mean absolute relative error plus two standard deviations.
            return Stat.AbsAve + 2.0 * Stat.StdDev;
        }

        /// <summary>
        /// minimum number of points required for the least square fit
        /// </summary>
        public int NumberOfLeastSquarePointsMin
        {
            get { return 3; }
        }

        /// <summary>
        /// parameter A
        /// </summary>
        public double A
        {
            get { return A_; }
            set { A_ = value; }
        }

        /// <summary>
        /// parameter B
        /// </summary>
        public double B
        {
            get { return B_; }
            set { B_ = value; }
        }

        /// <summary>
        /// parameter C
        /// </summary>
        public double C
        {
            get { return C_; }
            set { C_ = value; }
        }

        /// <summary>
        /// function value or the j-th order derivative thereof
        /// </summary>
        /// <param name="x">position</param>
        /// <param name="j">order of the derivation</param>
        /// <returns>function value</returns>
        public double Fct( double x, int j )
        {
            if( j < 0 )
                return double.NaN;
            if( j == 0 )
                return A + B * Math.Atan( C * x );
            double Arg = 1.0 + C * C * x * x;
            double Root = Math.Sqrt( Arg );
            double Factor = -C / Root;
            // Deriv starts at C/Root. Each further order multiplies by -(n-1)·C/Root, which gives
            // (-1)^(j-1)·(j-1)!·C^j / Root^j.
            double Deriv = -Factor;
            for( int n = 2; n <= j; n++ )
                Deriv *= Factor * ( n - 1 );
            // With j = 1, sin(arccot(C·x)) = 1/Root, so the result is B·C/(1+C²x²).
            return B * Deriv * Math.Sin( j * Math.Atan2( 1.0, C * x ) );
        }

        /// <summary>
        /// function value
        /// </summary>
        /// <param name="x">position</param>
        /// <returns>function value</returns>
        public double Fct( double x )
        {
            return A + B * Math.Atan( C * x );
        }

        /// <summary>
        /// the functions and its derivativs all orders from zero up to and including jMax
        /// </summary>
        /// <param name="x">position</param>
        /// <param name="jMax">maximum order of derivation</param>
        /// <returns>the functions and its derivativs all orders from zero up to and including jMax</returns>
        public double[] Fcts( double x, int jMax )
        {
            // A negative order returns an empty array rather than NaN.
            if( jMax < 0 )
                return new double[ 0 ];
            jMax = Math.Min( jMax, NumDiffMax_ );
            // Each order is evaluated independently through Fct(x, j).
            return new double[ jMax + 1 ].Assign( ( int ix ) => Fct( x, ix ) );
        }

        /// <summary>
        /// maximum order of the derivation
        /// </summary>
        public int NumDiffMax
        {
            get { return NumDiffMax_; }
        }

        /// <summary>
        /// range of valid arguments
        /// </summary>
        public IRangeScalar Range
        {
            get { return Range_; }
            set { Range_ = value; }
        }

        /// <summary>
        /// IInvertibleFunction.Inverse: inverse function
        /// </summary>
        public IDifferentiableScalarFunction Inverse
        {
            get
            {
                // With B or C equal to zero the function is constant, so no inverse is returned.
                if( B_ == 0.0 || C_ == 0.0 )
                    return null;
                return new DifferentiableScalarFunction_Tan() { A = 0.0, B = 1.0 / C_, C = 1.0 / B_, D = -A_ / B_ };
            }
        }

        double[] IParameterizedObject.DoubleData
        {
            get
            {
                return new double[] { A_, B_, C_ };
            }
            set
            {
                if( value == null )
                    this.ExceptionRequest( "DifferentiableScalarFunction_Atan.set_DoubleData: Value cannot be null." );
                else if( value.Length != DoubleLength_ )
                    this.ExceptionRequest( "DifferentiableScalarFunction_Atan.set_DoubleData: Size mismatch, value.Length = " +
                        value.Length + ", expected Lenth = " + DoubleLength_ + "." );
                else
                {
                    // Order is A, B, C, matching DoubleName.
                    A_ = value[ 0 ];
                    B_ = value[ 1 ];
                    C_ = value[ 2 ];
                }
            }
        }

        bool[] IParameterizedObject.DoubleActive
        {
            get
            {
                return Active_;
            }
            set
            {
                if( value == null )
                    this.ExceptionRequest( "DifferentiableScalarFunction_Atan.set_DoubleActive: Value cannot be null." );
                else if( value.Length != DoubleLength_ )
                    this.ExceptionRequest( "DifferentiableScalarFunction_Atan.set_DoubleActive: Parameter array size mismatch, value.Length = " +
                        value.Length + ", expected length = " + DoubleLength_ + "." );
                else
                    Active_ = value;
            }
        }

        string[] IParameterizedObject.DoubleName
        {
            get { return new string[] { "A", "B", "C" }; }
        }

        string[] IParameterizedObject.DoubleDataDescription
        {
            get
            {
                return new string[] { "Parameter A\nF( x ) = A + B arctan(C x)",
                                      "Parameter B\nF( x ) = A + B arctan(C x)",
                                      "Parameter C\nF( x ) = A + B arctan(C x)" };
            }
        }

        IUnitId[] IParameterizedObject.DoubleUnitId
        {
            get { return new IUnitId[ DoubleLength_ ].AssignConst<IUnitId>( UnitId.NoneSiOnly ); }
        }

        IRangeScalar[] IParameterizedObject.DoubleRange
        {
            get
            {
                return new IRangeScalar[] { RangeScalar.NegInf2PosInf, RangeScalar.NegInf2PosInf, RangeScalar.NegInf2PosInf };
            }
        }

        int IParameterizedObject.DoubleLength
        {
            get { return DoubleLength_; }
        }

        void IParameterizedObject.DataDefault()
        {
            A_ = 0.0;
            B_ = 0.0;
            C_ = 0.0;
        }

        /// <summary>
        /// creates a deep copy of an instance that has been cast to the base class or interface
        /// </summary>
        /// <returns>deep copy of the instance</returns>
        public virtual object Clone()
        {
            return new DifferentiableScalarFunction_Atan( this );
        }

        /// <summary>
        /// string representation including the parameters
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + ".A=" + A.ToString() + ".B=" + B.ToString() + ".C=" + C.ToString();
        }

        private IRangeScalar Range_;

        private double A_;

        private double B_;

        private double C_;

        private bool[] Active_ = new bool[ DoubleLength_ ];

        /// <summary>
        /// Shared bounds for C, used both for clamping and as the bisection interval.
        /// </summary>
        private static IRangeScalar C_Range = new RangeScalar( 0.0001, 1000.0 );

        /// <summary>
        /// sums needed for the least square fit
        /// </summary>
        private class LeastSquareData
        {
            public double C;
            /// <summary>
            /// Number of points summed. It is stored as double for use in the normal equations.
            /// </summary>
            public double sum_1;
            public double sum_F;
            public double sum_F_atan;
            public double sum_F_cx;
            public double sum_atan;
            public double sum_atan2;
            public double sum_atan_cx;
            public double sum_cx;

            public LeastSquareData()
            {
                C = double.NaN;
                sum_1 = 0.0;
                sum_F = 0.0;
                sum_F_atan = 0.0;
                sum_F_cx = 0.0;
                sum_atan = 0.0;
                sum_atan2 = 0.0;
                sum_atan_cx = 0.0;
                sum_cx = 0.0;
            }

            public LeastSquareData( double[] x, double[] F, double C )
            {
                Assign( x, F, C );
            }

            public void Assign( double[] x, double[] F, double C )
            {
                this.C = C;
                sum_1 = 0.0;
                sum_F = 0.0;
                sum_F_atan = 0.0;
                sum_F_cx = 0.0;
                sum_atan = 0.0;
                sum_atan2 = 0.0;
                sum_atan_cx = 0.0;
                sum_cx = 0.0;
                // Only the common length is summed, so surplus entries in the longer array are
                // ignored.
                int Count = Math.Min( x.Length, F.Length );
                for( int i = 0; i < Count; i++ )
                {
                    double xi = x[ i ];
                    double Fi = F[ i ];
                    double AtanCx = Math.Atan( C * xi );
                    // This is x/(1+C²x²), the derivative of atan(C·x) with respect to C.
                    double Cx = xi / ( 1.0 + C * C * xi * xi );
                    sum_1++;
                    sum_F += Fi;
                    sum_F_atan += Fi * AtanCx;
                    sum_F_cx += Fi * Cx;
                    sum_atan += AtanCx;
                    sum_atan2 += AtanCx * AtanCx;
                    sum_atan_cx += AtanCx * Cx;
                    sum_cx += Cx;
                }
            }
        }
    }
}
