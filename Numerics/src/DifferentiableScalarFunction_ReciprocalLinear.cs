/*
 * Models F(x) = A + B/(x − C) and fits A, B and C to data. Fct and Fcts evaluate values and
 * derivatives from d = 1/(x − C), and Inverse swaps A and C. The single-x fits multiply the model
 * by (x − C) to get a linear problem, solved in closed form from weighted means held in
 * CorrelationDataWeight. The fit with several x samples per F value scales the data into [0, 1]
 * and starts from the closed-form fit of row averages. A continuation solver then zeroes the
 * gradient of a two-sided squared residual from CorrelationDataWeightedArray, first on row
 * averages and then on all samples, and the result is mapped back.
 */
using System;
using System.Linq;
using System.Text;
using Basics;


namespace Numerics
{
    /// <summary>
    /// Reciprocal linear scalar function
    /// F( x ) = A + B / (x-C)
    /// </summary>
    [System.ComponentModel.DisplayName("reciprocal linear")]
    public class DifferentiableScalarFunction_ReciprocalLinear : ObjectParameterized, IParameterizedObject, 
        IDifferentiableScalarFunction, System.ICloneable, IInvertibleScalarFunction,
        IDifferentiableScalarFunctionLeastSquare, IDifferentiableScalarFunctionLeastSquareWeight,
        IDifferentiableScalarFunctionLeastSquareWeightedArray
    {
        #region CorrelationData

        /// <summary>
        /// Holds the weighted moments used by the closed-form fit: sum_p_q is the weighted mean of
        /// x^p·F^q. For example, sum_2_1 is the sum of w·x²·F divided by the total weight. Assign
        /// fills all of them.
        /// </summary>
        private class CorrelationDataWeight
        {
            public double[] w;
            public double[] x;
            public double[] F;

            public double sum_0_1;

            public double sum_1_0;

            public double sum_1_1;

            public double sum_0_2;

            public double sum_2_0;

            public double sum_1_2;

            public double sum_2_1;

            public CorrelationDataWeight()
            {
            }

            public CorrelationDataWeight( double[] w, double[] x, double[] F )
                :
                this()
            {
                Assign( w, x, F );
            }

            /// <summary>
            /// Checks the array lengths, fills missing weights and accumulates every moment in one
            /// pass. Each sum is then divided by the total weight, so the results are weighted
            /// means. If the weights sum to zero, these divisions give non-finite values.
            /// </summary>
            public void Assign( double[] w, double[] x, double[] F )
            {
                if ( x.Length != F.Length )
                    throw new Exception( "CorrelationDataWeight.Assign: Array size mismatch, x.Length = " + x.Length + ", F.Length = " + F.Length + "." );

                // A null weight array makes every point count equally. For three points w becomes
                // {1, 1, 1} and each moment is a plain average.
                if ( w == null )
                    w = new double[ x.Length ].AssignConst( 1.0 );
                else
                {
                    if ( x.Length != w.Length )
                        throw new Exception( "CorrelationDataWeight.Assign: Array size mismatch, x.Length = " + x.Length + ", w.Length = " + w.Length + "." );
                }

                this.w = w;
                this.x = x;
                this.F = F;

                int length = x.Length;
                double sum_0_0 = 0.0;
                sum_0_1 = 0.0;
                sum_1_0 = 0.0;
                sum_1_1 = 0.0;
                sum_0_2 = 0.0;
                sum_2_0 = 0.0;
                sum_1_2 = 0.0;
                sum_2_1 = 0.0;
                double w_j_x_j;
                double x_j;
                double F_j;
                double x_j_2;
                double F_j_2;
                for ( int j = 0; j < length; j++ )
                {
                    // w_j_x_j holds only the weight w[j]; the x and F factors are applied in each
                    // sum below.
                    w_j_x_j = w[ j ];
                    x_j = x[ j ];
                    F_j = F[ j ];
                    x_j_2 = x_j * x_j;
                    F_j_2 = F_j * F_j;

                    sum_0_0 += w_j_x_j;

                    sum_1_0 += w_j_x_j * x_j;
                    sum_0_1 += w_j_x_j * F_j;
                    sum_1_1 += w_j_x_j * x_j * F_j;

                    sum_2_0 += w_j_x_j * x_j * x_j;
                    sum_0_2 += w_j_x_j * F_j * F_j;

                    sum_2_1 += w_j_x_j * x_j * x_j * F_j;
                    sum_1_2 += w_j_x_j * x_j * F_j * F_j;
                }

                //normalisation to make sums independent of the number of points
                //sum00 = 1
                sum_1_0 /= sum_0_0;
                sum_0_1 /= sum_0_0;
                sum_1_1 /= sum_0_0;
                sum_2_0 /= sum_0_0;
                sum_0_2 /= sum_0_0;
                sum_2_1 /= sum_0_0;
                sum_1_2 /= sum_0_0;
            }
        }

        /// <summary>
        /// For fixed data and a trial (A, C), evaluates the objective of the row-wise fit and its
        /// derivatives. Data point i has one value F[i], one weight w[i] and a row x[i] of samples.
        /// ϕ is the weighted mean over rows of the row mean of (F − A − B/(x − C))² + (x − C − B/(F
        /// − A))², so deviations in both F and x count. B is not free: it is taken where ∂ϕ/∂B = 0.
        /// </summary>
        private class CorrelationDataWeightedArray
        {
            /// <summary>
            /// Weighted means over rows of the row means of x and x².
            /// </summary>
            public double sum_x1;
            public double sum_x2;

            /// <summary>
            /// Weighted means of F and F².
            /// </summary>
            public double sum_f1;
            public double sum_f2;

            /// <summary>
            /// Weighted means of the row mean of 1/(x − C)^k for k = 1 to 4.
            /// </summary>
            public double sum_xC1;
            public double sum_xC2;
            public double sum_xC3;
            public double sum_xC4;

            /// <summary>
            /// Weighted means of 1/(F − A)^k for k = 1 to 4.
            /// </summary>
            public double sum_fA1;
            public double sum_fA2;
            public double sum_fA3;
            public double sum_fA4;

            /// <summary>
            /// Weighted means of (F − A) times the row mean of 1/(x − C)^k for k = 1 to 3.
            /// </summary>
            public double sum_fA_xC1;
            public double sum_fA_xC2;
            public double sum_fA_xC3;

            /// <summary>
            /// Weighted means of the row mean of (x − C) divided by (F − A)^k for k = 1 to 3.
            /// </summary>
            public double sum_xC_fA1;
            public double sum_xC_fA2;
            public double sum_xC_fA3;

            public double[] w;
            public double[] F;
            /// <summary>
            /// Per-row averages of x, set by Assign(w, x, F) and used to build a one-sample-per-row
            /// start problem.
            /// </summary>
            public double[] x_ave;
            public double[][] x;

            public CorrelationDataWeightedArray()
            {
            }

            public CorrelationDataWeightedArray( double[] w, double[][] x, double[] F )
                :
                this()
            {
                Assign( w, x, F );
            }

            public double A
            {
                get;
                private set;
            }

            public double C
            {
                get;
                private set;
            }

            /// <summary>
            /// The optimal B for the current A and C: B = S/T, where S = sum_xC_fA1 + sum_fA_xC1
            /// and T = sum_xC2 + sum_fA2.
            /// </summary>
            public double B
            {
                get;
                private set;
            }

            /// <summary>
            /// B moves whenever A or C moves, so the second derivatives of ϕ need these derivatives
            /// of the optimal B.
            /// </summary>
            public double dB_dA
            {
                get;
                private set;
            }

            public double dB_dC
            {
                get;
                private set;
            }

            public int Length
            {
                get;
                private set;
            }

            /// <summary>
            /// Objective value at the last (A, C) passed to Assign, with B at its optimum.
            /// </summary>
            public double ϕ
            {
                get;
                private set;
            }

            /// <summary>
            /// Gradient of ϕ with B held at its optimum. Because ∂ϕ/∂B is zero there, these also
            /// equal the derivatives along A and C with B following.
            /// </summary>
            public double dϕ_dA
            {
                get;
                private set;
            }

            /// <summary>
            /// Equals S − B·T, which is −½·∂ϕ/∂B. It is zero up to rounding because B = S/T.
            /// </summary>
            public double dϕ_dB
            {
                get;
                private set;
            }

            public double dϕ_dC
            {
                get;
                private set;
            }

            /// <summary>
            /// The second derivatives include the change of B through dB_dA and dB_dC.
            /// </summary>
            public double d2ϕ_dA2
            {
                get;
                private set;
            }

            public double d2ϕ_dAdC
            {
                get;
                private set;
            }

            public double d2ϕ_dCdA
            {
                get;
                private set;
            }

            public double d2ϕ_dC2
            {
                get;
                private set;
            }


            /// <summary>
            /// Binds new data. It first clears the cached values to NaN, then checks that x, F and
            /// w have one entry per row and that no row is empty. Finally it stores the arrays and
            /// the row averages. The sums, B and the derivatives are filled only by a later
            /// Assign(A, C).
            /// </summary>
            public void Assign( double[] w, double[][] x, double[] F )
            {
                this.w = null;
                this.x = null;
                this.F = null;
                Length = 0;
                A = double.NaN;
                C = double.NaN;
                B = double.NaN;
                dB_dA = double.NaN;
                dB_dC = double.NaN;
                sum_x1 = double.NaN;
                sum_x2 = double.NaN;
                sum_f1 = double.NaN;
                sum_f2 = double.NaN;
                sum_xC1 = double.NaN;
                sum_xC2 = double.NaN;
                sum_xC3 = double.NaN;
                sum_xC4 = double.NaN;
                sum_fA1 = double.NaN;
                sum_fA2 = double.NaN;
                sum_fA3 = double.NaN;
                sum_fA4 = double.NaN;
                sum_fA_xC1 = double.NaN;
                sum_fA_xC2 = double.NaN;
                sum_fA_xC3 = double.NaN;
                sum_xC_fA1 = double.NaN;
                sum_xC_fA2 = double.NaN;
                sum_xC_fA3 = double.NaN;

                String Message = "CorrelationDataWeightedArray.Assign: ";

                if ( x.Length != F.Length )
                    throw new Exception( Message + "Array size mismatch, x.Length = " + x.Length + ", F.Length = " + F.Length + "." );

                // A null weight array gives every row the weight 1.
                if ( w == null )
                    w = new double[ x.Length ].AssignConst( 1.0 );
                else
                {
                    if ( x.Length != w.Length )
                        throw new Exception( Message + "Array size mismatch, x.Length = " + x.Length + ", w.Length = " + w.Length + "." );
                }

                for ( int j = 0; j < x.Length; j++ )
                {
                    // An empty row would make the per-row means below divide by zero.
                    if ( ( (double[])x[ j ] ).LengthSafe() == 0 )
                        throw new Exception( Message + "Argument array x[" + j + "] is empty." );
                }

                this.w = w;
                this.x = x;
                this.F = F;

                Length = x.Length;

                x_ave = x.Convert( ( dx ) => dx.Average() );
            }

            /// <summary>
            /// Recomputes every sum and derived value for the trial (A, C) in one pass over all
            /// samples. Row means are taken first, then weighted by w[i] and divided by the total
            /// weight. A sample with x = C, or a row with F = A, makes the sums infinite or NaN.
            /// </summary>
            public void Assign( double A, double C )
            {
                // The gradient and Hessian callbacks both call Assign at the same point. A match
                // within the IsNearZero tolerance therefore reuses the cached values instead of
                // repeating the pass.
                if ( ( this.A - A ).IsNearZero() && ( this.C - C ).IsNearZero() )
                    return;

                // A and C are written only after all sums are complete, so the cache check above
                // compares against the point the sums belong to.
                this.A = double.NaN;
                this.C = double.NaN;
                B = double.NaN;
                dB_dA = double.NaN;
                dB_dC = double.NaN;

                sum_x1 = 0.0;
                sum_x2 = 0.0;

                sum_f1 = 0.0;
                sum_f2 = 0.0;

                sum_xC1 = 0.0;
                sum_xC2 = 0.0;
                sum_xC3 = 0.0;
                sum_xC4 = 0.0;

                sum_fA1 = 0.0;
                sum_fA2 = 0.0;
                sum_fA3 = 0.0;
                sum_fA4 = 0.0;

                sum_fA_xC1 = 0.0;
                sum_fA_xC2 = 0.0;
                sum_fA_xC3 = 0.0;

                sum_xC_fA1 = 0.0;
                sum_xC_fA2 = 0.0;
                sum_xC_fA3 = 0.0;

                double w_i_sum = 0;
                double w_ij;
                double[] x_i;
                double F_i;
                double f_i;
                double f_i_2;
                double x_ij;
                double Dx_ij;
                double Dx_ij_2;
                double x_ij_sum_i;
                double x_ij_2_sum_i;
                double Dx_ij_sum_i;
                double Dx_ij_inv_sum;
                double Dx_ij_inv_2_sum;
                double Dx_ij_inv_3_sum;
                double Dx_ij_inv_4_sum;

                for ( int i = 0; i < Length; i++ )
                {
                    w_ij = w[ i ];
                    x_i = x[ i ];
                    F_i = F[ i ];
                    // f_i is the offset F − A. Its reciprocal powers feed sum_fA* and the
                    // x-residual terms.
                    f_i = F_i - A;
                    f_i_2 = f_i * f_i;

                    Dx_ij_sum_i = 0;
                    Dx_ij_inv_sum = 0;
                    Dx_ij_inv_2_sum = 0;
                    Dx_ij_inv_3_sum = 0;
                    Dx_ij_inv_4_sum = 0;
                    x_ij_sum_i = 0;
                    x_ij_2_sum_i = 0;

                    for ( int j = 0; j < x_i.Length; j++ )
                    {
                        x_ij = x_i[ j ];
                        // Dx_ij is the offset from the pole C. Its reciprocal powers feed sum_xC*.
                        Dx_ij = x_ij - C;
                        Dx_ij_2 = Dx_ij * Dx_ij;

                        x_ij_sum_i += x_ij;
                        x_ij_2_sum_i += x_ij * x_ij;

                        Dx_ij_sum_i += Dx_ij;
                        Dx_ij_inv_sum += 1.0 / Dx_ij;
                        Dx_ij_inv_2_sum += 1.0 / Dx_ij_2;
                        Dx_ij_inv_3_sum += 1.0 / ( Dx_ij_2 * Dx_ij );
                        Dx_ij_inv_4_sum += 1.0 / ( Dx_ij_2 * Dx_ij_2 );
                    }

                    // Row sums become row means, so a row of many samples weighs the same as a
                    // single sample. For example, the row {1, 3} with C = 0 gives a Dx mean of 2
                    // and a 1/Dx mean of (1 + 1/3)/2 = 2/3.
                    Dx_ij_sum_i /= x_i.Length;
                    Dx_ij_inv_sum /= x_i.Length;
                    Dx_ij_inv_2_sum /= x_i.Length;
                    Dx_ij_inv_3_sum /= x_i.Length;
                    Dx_ij_inv_4_sum /= x_i.Length;
                    x_ij_sum_i /= x_i.Length;
                    x_ij_2_sum_i /= x_i.Length;

                    // Weights belong to rows, not to samples.
                    w_i_sum += w_ij;

                    sum_f1 += w_ij * F_i;
                    sum_f2 += w_ij * F_i * F_i;

                    sum_x1 += w_ij * x_ij_sum_i;
                    sum_x2 += w_ij * x_ij_2_sum_i;

                    sum_fA1 += w_ij / f_i;
                    sum_fA2 += w_ij / f_i_2;
                    sum_fA3 += w_ij / ( f_i_2 * f_i );
                    sum_fA4 += w_ij / ( f_i_2 * f_i_2 );

                    sum_xC_fA1 += w_ij * Dx_ij_sum_i / f_i;
                    sum_xC_fA2 += w_ij * Dx_ij_sum_i / f_i_2;
                    sum_xC_fA3 += w_ij * Dx_ij_sum_i / ( f_i_2 * f_i );

                    sum_xC1 += w_ij * Dx_ij_inv_sum;
                    sum_xC2 += w_ij * Dx_ij_inv_2_sum;
                    sum_xC3 += w_ij * Dx_ij_inv_3_sum;
                    sum_xC4 += w_ij * Dx_ij_inv_4_sum;
                    sum_fA_xC1 += w_ij * f_i * Dx_ij_inv_sum;
                    sum_fA_xC2 += w_ij * f_i * Dx_ij_inv_2_sum;
                    sum_fA_xC3 += w_ij * f_i * Dx_ij_inv_3_sum;
                }

                // Dividing by the weight total turns every sum into a weighted mean, so ϕ does not
                // grow with the number of rows.
                sum_x1 /= w_i_sum;
                sum_x2 /= w_i_sum;

                sum_xC1 /= w_i_sum;
                sum_xC2 /= w_i_sum;
                sum_xC3 /= w_i_sum;
                sum_xC4 /= w_i_sum;

                sum_f1 /= w_i_sum;
                sum_f2 /= w_i_sum;

                sum_fA1 /= w_i_sum;
                sum_fA2 /= w_i_sum;
                sum_fA3 /= w_i_sum;
                sum_fA4 /= w_i_sum;

                sum_fA_xC1 /= w_i_sum;
                sum_fA_xC2 /= w_i_sum;
                sum_fA_xC3 /= w_i_sum;
                sum_xC_fA1 /= w_i_sum;
                sum_xC_fA2 /= w_i_sum;
                sum_xC_fA3 /= w_i_sum;

                this.A = A;
                this.C = C;
                // Setting ∂ϕ/∂B = 2(B·T − S) to zero gives this B. For example, S = 0.6 and T =
                // 1.5 give B = 0.4.
                B = ( sum_xC_fA1 + sum_fA_xC1 ) / ( sum_xC2 + sum_fA2 );
                // Quotient rule on B = S/T, using ∂S/∂A = sum_xC_fA2 − sum_xC1 and ∂T/∂A =
                // 2·sum_fA3, since ∂(F − A)/∂A = −1. dB_dC follows the same way with the x and F
                // terms swapped.
                dB_dA = ( ( sum_xC_fA2 - sum_xC1 ) * ( sum_xC2 + sum_fA2 ) - 2 * ( sum_xC_fA1 + sum_fA_xC1 ) * sum_fA3 ) / ( ( sum_xC2 + sum_fA2 ) * ( sum_xC2 + sum_fA2 ) );
                dB_dC = ( ( sum_fA_xC2 - sum_fA1 ) * ( sum_xC2 + sum_fA2 ) - 2 * ( sum_xC_fA1 + sum_fA_xC1 ) * sum_xC3 ) / ( ( sum_xC2 + sum_fA2 ) * ( sum_xC2 + sum_fA2 ) );

                // Expanded form of the weighted mean of (F − A − B/(x − C))² + (x − C − B/(F −
                // A))² over rows and their samples.
                ϕ = sum_x2 + sum_f2 - 2 * ( A * sum_f1 + B * ( sum_xC_fA1 + sum_fA_xC1 ) + C * sum_x1 )
                    + ( A * A + B * B * ( sum_xC2 + sum_fA2 ) + C * C );

                // Partial derivatives at fixed B. Because ∂ϕ/∂B = 0 at this B, they are also the
                // derivatives of ϕ with B following A and C.
                dϕ_dA = 2.0 * ( A - sum_f1 - B * ( sum_xC_fA2 - sum_xC1 ) + B * B * sum_fA3 );
                dϕ_dC = 2.0 * ( C - sum_x1 - B * ( sum_fA_xC2 - sum_fA1 ) + B * B * sum_xC3 );
                dϕ_dB = sum_xC_fA1 + sum_fA_xC1 - B * ( sum_xC2 + sum_fA2 );
                // Derivative of dϕ_dA in A, including the change of B. The factors 4 and 6 come
                // from ∂(sum_xC_fA2)/∂A = 2·sum_xC_fA3 and ∂(sum_fA3)/∂A = 3·sum_fA4. d2ϕ_dC2
                // mirrors this in C.
                d2ϕ_dA2 = 2.0 - 2.0 * dB_dA * ( sum_xC_fA2 - sum_xC1 ) - 4.0 * B * sum_xC_fA3 + 4.0 * B * dB_dA * sum_fA3 + 6.0 * B * B * sum_fA4;
                d2ϕ_dC2 = 2.0 - 2.0 * dB_dC * ( sum_fA_xC2 - sum_fA1 ) - 4.0 * B * sum_fA_xC3 + 4.0 * B * dB_dC * sum_xC3 + 6.0 * B * B * sum_xC4;

                double dB_dA_sum_xC_fA3 = dB_dA * sum_xC3;
                double dB_dC_sum_fA3 = dB_dC * sum_fA3;
                d2ϕ_dCdA = 2.0 * ( -dB_dA * ( sum_fA_xC2 - sum_fA1 ) + B * ( sum_fA2 + sum_xC2 ) + 2.0 * B * dB_dA * sum_xC3 );
                // Derivative of dϕ_dA in C. ∂(sum_xC_fA2 − sum_xC1)/∂C = −T, which produces the
                // B·T term.
                d2ϕ_dAdC = 2.0 * ( -dB_dC * ( sum_xC_fA2 - sum_xC1 ) + B * ( sum_xC2 + sum_fA2 ) + 2.0 * B * dB_dC * sum_fA3 );
            }

            public override string ToString()
            {
                // Reports the last trial point. A, B and C read NaN after Assign(w, x, F) until
                // Assign(A, C) runs.
                return GetType().Name + ".A=" + A + ".B=" + B + ".C=" + C + ".Length=" + Length + ".ϕ=" + ϕ;
            }
        }
        #endregion

        #region AttributesPrivateData

        /// <summary>
        /// Number of parameters. It fixes the A, B, C layout of DoubleData, DoubleActive, the
        /// names, the units and the ranges.
        /// </summary>
        private const int DoubleLength_ = 3;

        private double A_;

        private double B_;

        private double C_;

        /// <summary>
        /// Per-parameter flags in A, B, C order; every flag starts false.
        /// </summary>
        private bool[] Active_ = new bool[ DoubleLength_ ];

        /// <summary>
        /// The default range is the whole real line; Fct and Fcts do not check the range.
        /// </summary>
        private IRangeScalar Range_ = RangeScalar.NegInf2PosInf;

        #endregion

        #region Construction

        /// <summary>
        /// Default constructor
        /// </summary>
        public DifferentiableScalarFunction_ReciprocalLinear()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="From"></param>
        public DifferentiableScalarFunction_ReciprocalLinear( DifferentiableScalarFunction_ReciprocalLinear From )
            :
            base( From )
        {
            // The range goes through Clone and the Range setter. The flag array is cloned, so the
            // copy has its own array.
            Range = From.Range.Clone() as IRangeScalar;
            A_ = From.A_;
            B_ = From.B_;
            C_ = From.C_;
            Active_ = (bool[])From.Active_.Clone();
        }


        /// <summary>
        /// Constructor, approximate points with least squares
        /// </summary>
        /// <param name="x"></param>
        /// <param name="F_x"></param>
        public DifferentiableScalarFunction_ReciprocalLinear( double[] x, double[] F_x )
            :
            this()
        {
            // Unweighted closed-form fit; the returned mean deviation is discarded.
            AssignLeastSquareCoeff( x, F_x );
        }

        /// <summary>
        /// Constructor, approximate points with weighted least squares
        /// </summary>
        /// <param name="w"></param>
        /// <param name="x"></param>
        /// <param name="F_x"></param>
        public DifferentiableScalarFunction_ReciprocalLinear( double[] w, double[] x, double[] F_x )
            :
            this()
        {
            // Weighted closed-form fit; the returned mean deviation is discarded.
            AssignLeastSquareCoeff( w, x, F_x );
        }

        /// <summary>
        /// Constructor, single-range weighted multi-point least squares from array of datasets (radial distribution functions)
        /// </summary>
        /// <param name="w">Weights</param>
        /// <param name="x">Sample points</param>
        /// <param name="F_x">Sample data</param>
        public DifferentiableScalarFunction_ReciprocalLinear( double[] w, double[][] x, double[] F_x )
            :
            this()
        {
            // Row-wise iterative fit. On failure the parameters become NaN and ExceptionRequest is
            // called.
            AssignLeastSquareCoeff( w, x, F_x );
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

        public override void GetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
        {
            // Keys are prefix + "_" + index: base data at 0, A, B and C at 1 to 3, and the range
            // at 4. For example, prefix "f" stores A under "f_1". SetObjectData reads the same
            // keys.
            prefix += "_";
            base.GetObjectData( prefix + 0, info, context );

            info.AddValue( prefix + 1, A_ );
            info.AddValue( prefix + 2, B_ );
            info.AddValue( prefix + 3, C_ );
            info.AddValue( prefix + 4, Range_ );
        }

        public override void SetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
        {
            // Reads back the key layout written by GetObjectData.
            prefix += "_";
            base.SetObjectData( prefix + 0, info, context );

            A_ = info.GetDouble( prefix + 1 );
            B_ = info.GetDouble( prefix + 2 );
            C_ = info.GetDouble( prefix + 3 );
            Range_ = info.GetValue( prefix + 4, typeof( IRangeScalar ) ) as IRangeScalar;
        }

        #endregion

        #region LeastSquare

        /// <summary>
        /// Approximate data points with scalar function with least squares, return average deviation
        /// </summary>
        /// <param name="x"></param>
        /// <param name="F"></param>
        /// <returns></returns>
        public double AssignLeastSquareCoeff( double[] x, double[] F )
        {
            // A null weight array makes every point weigh 1.
            return AssignLeastSquareCoeff( null, x, F );
        }


        /// <summary>
        /// Minimum number of points required to determine the approximation parameter
        /// </summary>
        public int NumberOfLeastSquarePointsMin
        {
            get
            {
                // Three parameters A, B and C need at least three points.
                return 3;
            }
        }

        /// <summary>
        /// Approximate data points with weighted scalar function with least squares, return average deviation
        /// </summary>
        /// <param name="w">Weights</param>
        /// <param name="x">Sample points</param>
        /// <param name="F">Sample data</param>
        /// <returns></returns>
        public double AssignLeastSquareCoeff( double[] w, double[] x, double[] F )
        {
            // Multiplying the model by (x − C) gives x·F = A·x + C·F + D with D = B − A·C, which
            // is linear in A, C and D. Eliminating D = ⟨xF⟩ − A⟨x⟩ − C⟨F⟩ leaves A = A_C_ − A_x_·C
            // and C = C_A_ − C_x_·A, which are solved by substitution. The residuals minimized are
            // those of x·F, not of F.
            CorrelationDataWeight cd_v = new CorrelationDataWeight( w, x, F );
            // The denominators are minus the weighted variances of x and of F. They are zero when
            // all x or all F are equal, and the fit is then non-finite.
            double A_C_ = ( cd_v.sum_1_1 * cd_v.sum_1_0 - cd_v.sum_2_1 ) / ( cd_v.sum_1_0 * cd_v.sum_1_0 - cd_v.sum_2_0 );
            double A_x_ = ( cd_v.sum_1_0 * cd_v.sum_0_1 - cd_v.sum_1_1 ) / ( cd_v.sum_1_0 * cd_v.sum_1_0 - cd_v.sum_2_0 );
            double C_A_ = ( cd_v.sum_1_1 * cd_v.sum_0_1 - cd_v.sum_1_2 ) / ( cd_v.sum_0_1 * cd_v.sum_0_1 - cd_v.sum_0_2 );
            double C_x_ = ( cd_v.sum_1_0 * cd_v.sum_0_1 - cd_v.sum_1_1 ) / ( cd_v.sum_0_1 * cd_v.sum_0_1 - cd_v.sum_0_2 );

            // For example, A_C_ = 2, A_x_ = 0.5, C_A_ = 1 and C_x_ = 0.4 give A = (2 − 0.5)/(1 −
            // 0.2) = 1.875 and C = (1 − 0.8)/0.8 = 0.25.
            A = ( A_C_ - A_x_ * C_A_ ) / ( 1.0 - A_x_ * C_x_ );
            C = ( C_A_ - C_x_ * A_C_ ) / ( 1.0 - A_x_ * C_x_ );
            // Recovers B from D = B − A·C, with D taken from the weighted means.
            B = A * C + cd_v.sum_1_1 - ( A * cd_v.sum_1_0 + C * cd_v.sum_0_1 );

            // The returned value is the unweighted mean absolute error of the fitted F at the
            // given x.
            double[] delta_x = x.Convert( ( dx, ix ) => Fct( dx ) - F[ ix ] );
            return delta_x.AverageAbs();
        }

        /// <summary>
        /// Approximate concatenated and weighted data points with a scalar function with least squares, return average deviation
        /// </summary>
        /// <param name="w">Weights</param>
        /// <param name="x">Sample points</param>
        /// <param name="F">Sample data</param>
        /// <returns></returns>
        public double AssignLeastSquareCoeff( double[] w, double[][] x, double[] F )
        {
            try
            {
                // The solver runs on data scaled with these ranges, and the results are mapped
                // back with the *_FromNorm helpers.
                IRangeScalar Range_x = x.ToRange();
                IRangeScalar Range_F = F.ToRange();

                CorrelationDataWeightedArray cd_v = new CorrelationDataWeightedArray( w,
                    x.CloneArray().ScaleTo01( Range_x ),
                    F.CloneSmart().ScaleTo01( Range_F ) );

                // Correlation data of normalized points with averaged x vectors, used for the start solution
                CorrelationDataWeightedArray cd_vave = new CorrelationDataWeightedArray( cd_v.w,
                    cd_v.x_ave.Convert( dx => new double[] { dx } ),
                    cd_v.F );

                // This closed-form fit on row averages overwrites A, B and C with normalized
                // values that serve only as the start point.
                AssignLeastSquareCoeff( cd_v.w, cd_v.x_ave, cd_v.F );

                double[] A_C_vave = new double[] { A, C };

                CorrelationDataWeightedArray cd_cv = null;
                // Both callbacks read cd_cv, which the lambdas capture as a variable. The same
                // solver therefore evaluates whichever data object cd_cv refers to when solve
                // runs. The gradient is (dϕ_dA, dϕ_dC), and the Jacobian is a symmetric Hessian
                // built from d2ϕ_dAdC.
                ContinuationVector cVector = new ContinuationVector( new ContinuationMethodVector_DefectReducing(
                    ( dx ) =>
                    {
                        cd_cv.Assign( dx[ 0 ], dx[ 1 ] );
                        return new[] { cd_cv.dϕ_dA, cd_cv.dϕ_dC };
                    },
                    ( dx ) =>
                    {
                        cd_cv.Assign( dx[ 0 ], dx[ 1 ] );
                        return new double[,]
                        {
                            { cd_cv.d2ϕ_dA2, cd_cv.d2ϕ_dAdC },
                            { cd_cv.d2ϕ_dAdC, cd_cv.d2ϕ_dC2 }
                        };
                    } ) );

                // The first solve runs on the averaged problem, one sample per row, from the
                // closed-form start. The Assign call primes the cache at that point.
                cd_cv = cd_vave;
                cd_cv.Assign( A_C_vave[ 0 ], A_C_vave[ 1 ] );
                double[] A_C_v = cVector.solve( A_C_vave );

                // Refine the solution with the full normalized data
                cd_cv = cd_v;
                // The second solve uses every sample, starting from the averaged solution.
                cd_cv.Assign( A_C_v[ 0 ], A_C_v[ 1 ] );

                double[] A_C_return = cVector.solve( A_C_v );
                // A null result is treated as failure, and A, B and C are set to NaN.
                if ( A_C_return != null )
                {
                    // Assign at the solution yields the matching optimal B before all three
                    // parameters are mapped back.
                    cd_v.Assign( A_C_return[ 0 ], A_C_return[ 1 ] );
                    A = A_FromNorm( cd_v.A, Range_x, Range_F );
                    B = B_FromNorm( cd_v.B, Range_x, Range_F );
                    C = C_FromNorm( cd_v.C, Range_x, Range_F );
                }
                else
                {
                    A = double.NaN;
                    B = double.NaN;
                    C = double.NaN;
                    ExceptionRequest( GetType().Name + ".AssignLeastSquareCoeff: Unable to calculate least square solution." );
                    return double.NaN;
                }

                // Each row's deviation is the mean of Fct(x) − F[i] over its samples, so errors of
                // opposite sign within a row cancel before the absolute mean over rows is taken.
                double[] delta_dax = x.Convert( ( dax, i ) => dax.Convert( dx => Fct( dx ) - F[ i ] ).Average() );

                return delta_dax.AverageAbs();
            }
            catch ( Exception Exception )
            {
                // Any exception, such as a size mismatch, is passed to ExceptionRequest and NaN is
                // returned. A, B and C keep whatever values were last assigned.
                ExceptionRequest( GetType().Name + ".AssignLeastSquareCoeff: Exception calculating least square solution.", Exception );
                return double.NaN;
            }

        }

        private static double A_ToNorm( double A, IRangeScalar Range_x, IRangeScalar Range_F )
        {
            // A is a value of F, so it is scaled with the F range.
            return Range_F.ScaleTo01( A );
        }

        private static double A_FromNorm( double A_norm, IRangeScalar Range_x, IRangeScalar Range_F )
        {
            return Range_F.ScaleFrom01( A_norm );
        }

        private static double B_ToNorm( double B, IRangeScalar Range_x, IRangeScalar Range_F )
        {
            // Inverse of B_FromNorm.
            return B / ( Range_x.Width * Range_F.Width );
        }

        private static double B_FromNorm( double B_norm, IRangeScalar Range_x, IRangeScalar Range_F )
        {
            // The F scaling multiplies B by the F width, and the x scaling of the denominator
            // multiplies it by the x width. For example, B_norm = 0.5 with x width 2 and F width
            // 10 gives B = 10.
            return B_norm * ( Range_x.Width * Range_F.Width );
        }

        private static double C_ToNorm( double C, IRangeScalar Range_x, IRangeScalar Range_F )
        {
            // C is a position on the x axis, so it is scaled with the x range.
            return Range_x.ScaleTo01( C );
        }

        private static double C_FromNorm( double C_norm, IRangeScalar Range_x, IRangeScalar Range_F )
        {
            return Range_x.ScaleFrom01( C_norm );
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
            // One reciprocal serves every order. At x = C it is infinite, and the results are
            // infinite or NaN.
            double DeltaReziprok = 1.0 / ( x - C );
            switch ( j )
            {
                case 0:
                    return A + B * DeltaReziprok;
                case 1:
                    return -B * DeltaReziprok * DeltaReziprok;
                case 2:
                    return 2.0 * B * DeltaReziprok * DeltaReziprok * DeltaReziprok;
                case 3:
                    return -6.0 * B * DeltaReziprok * DeltaReziprok * DeltaReziprok * DeltaReziprok;
                default:
                    // The j-th derivative of B/(x − C) is B·(−1)^j·j!/(x − C)^(j+1). For example,
                    // j = 4 gives 24·B·d^5, continuing the sign pattern of cases 1 to 3.
                    return -B * ClassExtensions.Factorial( j ) * Math.Pow( -DeltaReziprok, j + 1 );
            }
        }

        /// <summary>
        /// Function value approximation at x, F'(x)
        /// </summary>
        /// <param name="x">Argument</param>
        /// <returns>Function value and derivatives</returns>
        public double Fct( double x )
        {
            return A + B / ( x - C );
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
            // A negative order yields an empty array.
            if ( jMax < 0 )
                return new double[ 0 ];

            double[] Fcts = new double[ jMax + 1 ];
            double DeltaReziprok = 1.0 / ( x - C );

            Fcts[ 0 ] = A + B * DeltaReziprok;
            if ( jMax == 0 )
                return Fcts;

            Fcts[ 1 ] = -B * DeltaReziprok * DeltaReziprok;
            // Each order follows from the previous one by multiplying with −j·d. For example, F1 =
            // −B·d² gives F2 = 2B·d³ and F3 = −6B·d⁴.
            for ( int j = 2; j <= jMax; j++ )
                Fcts[ j ] = -Fcts[ j - 1 ] * j * DeltaReziprok;

            return Fcts;
        }

        /// <summary>
        /// Maximal index (order) of derivative which can be calculated by Fct( x, j) and Fcts( x, jMax), where j <= jMax
        /// </summary>
        public int NumDiffMax
        {
            get
            {
                // Fct and Fcts accept any order.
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
                // Stores a new RangeScalar built from value rather than value itself.
                Range_ = new RangeScalar( value );
            }
        }
        #endregion

        #region Inversion

        /// <summary>
        /// Scalar function operator derived from reciprocal linear scalar, assuming InverseRange_ = Range_
        /// </summary>
        public IDifferentiableScalarFunction Inverse
        {
            get
            {
                // Solving y = A + B/(x − C) for x gives x = C + B/(y − A), so the inverse swaps A
                // and C and keeps B. Its range is the current range mapped through Fct.
                return new DifferentiableScalarFunction_ReciprocalLinear
                {
                    A = C,
                    B = B,
                    C = A,
                    Range = Range.Map( Fct, 2 )
                };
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
                // The A, B, C order matches DoubleName and DoubleDataDescription.
                return new double[] { A_, B_, C_ };
            }
            set
            {
                // On null or a wrong length the parameters are not written.
                if ( value == null )
                    ExceptionRequest( "DifferentiableScalarFunction_ReciprocalLinear.set_DoubleData: Value cannot be null." );
                else
                {
                    if ( value.Length != DoubleLength_ )
                        ExceptionRequest( "DifferentiableScalarFunction_ReciprocalLinear.set_DoubleData: Size mismatch, value.Length = " + value.Length + ", expected Lenth = " + DoubleLength_ + "." );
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
                // Returns the internal array, so changing its elements changes this object's
                // flags.
                return Active_;
            }
            set
            {
                if ( value == null )
                    ExceptionRequest( "DifferentiableScalarFunction_ReciprocalLinear.set_DoubleActive: Value cannot be null." );
                else
                {
                    // A valid array is stored as is, so the caller and this object share it.
                    if ( value.Length != DoubleLength_ )
                        ExceptionRequest( "DifferentiableScalarFunction_ReciprocalLinear.set_DoubleActive: Parameter array size mismatch, value.Length = " + value.Length + ", expected length = " + DoubleLength_ + "." );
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
                return new[] { "Parameter A\nF( x ) = A + B / (x - C)", "Parameter B\nF( x ) = A + B / (x - C)", "Parameter C\nF( x ) = A + B / (x - C)" };
            }
        }

        /// <summary>
        /// Get unit of doude data
        /// </summary>
        IUnitId[] IParameterizedObject.DoubleUnitId
        {
            get
            {
                // Every parameter is unitless.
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
                // No parameter is bounded.
                return new[] { RangeScalar.NegInf2PosInf, RangeScalar.NegInf2PosInf, RangeScalar.NegInf2PosInf };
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
            // With all parameters zero, F is 0 everywhere except at x = 0, where 0/0 gives NaN.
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
            // Uses the copy constructor, so the clone gets its own flag array.
            return new DifferentiableScalarFunction_ReciprocalLinear( this );
        }
        #endregion

        #region Report
        public override string ToString()
        {
            // Appends the three parameters to the base report.
            return base.ToString() + ".A=" + A + ".B=" + B + ".C=" + C;
        }
        #endregion
    }
}
