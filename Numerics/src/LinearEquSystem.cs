using System;

namespace Numerics
{
    /// <summary>
    /// Provides a direct solution of the a linear equation system using an
    /// LU Decomposition with pivoting.
    /// </summary>
    public class LinearEquSystem : ObjectNumerics
    {

        /// <summary>
        /// Shared default norm; the static constructor sets it to Norm_Abs before any instance
        /// copies it.
        /// </summary>
        private static Func<double[], double> Norm_Default_;
        /// <summary>
        /// Epsilon of the computer system.
        /// </summary>
        public static readonly double DoubleEps;


        private double[,] A;

        private double[,] Inverse_;


        private double[] LU;

        private int[] Pivot;


        /// <summary>
        /// Gaussian elimination method for the solution of linear equations.
        /// </summary>
        /// <param name="A">Square coefficiant tensor (A is destroyed).</param>
        /// <param name="y">right-hand coefficiants.</param>
        /// <returns>Approximation for linar equation solution.</returns>
        public static double[] GaussElimination(double[,] A, double[] y)
        {
            // Only the row count is checked against y; A is assumed square, with at least N
            // columns.
            if (y.Length != A.GetLength(0)) throw new Exception("LinearEquSystem.GaussElimination: Size mismatch matrix (" + A.GetLength(0) + ") and vector (" + y.Length + ").");

            // The right-hand side is copied, so y is left unchanged, but A is overwritten during
            // elimination.
            double[] Result = y.Clone() as double[];
            int c;
            int i;
            int j;
            int k;
            double Max;
            int row;
            int col;
            int N = y.Length;

            row = -1;
            // Forward elimination: each pivot row is scaled so its diagonal becomes 1, and the
            // entries below it are removed. Rows are never exchanged, so a zero on the diagonal at
            // step c divides by zero.
            for (c = 0; c < N; c++)
            {
                row++;
                // The reciprocal is taken once and then used as a multiplier for the rest of the
                // row and for Result[c].
                Max = 1.0 / A[row, c];
                for (i = c + 1; i < N; i++) A[row, i] *= Max;
                Result[c] *= Max;
                // The diagonal is set to exactly 1 rather than computed, so rounding cannot leave
                // it slightly off.
                A[row, c] = 1;
                for (i = row, j = c + 1; j < N; j++)
                {
                    // i walks the rows below the pivot row, and j is the matching index into
                    // Result.
                    i++;
                    for (k = c + 1; k < N; k++) A[i, k] -= A[row, k] * A[i, c];
                    Result[j] -= Result[c] * A[i, c];
                    // This must come after the Result update above, which still reads A[i, c] as
                    // the elimination factor.
                    A[i, c] = 0;
                }
            }

            // Back substitution: with a unit diagonal, each solved Result[c] is subtracted from
            // every row above it. Row 0 needs no work, so the loop stops at c = 1.
            for (c = N - 1; c > 0; c--)
            {
                i = 0;
                col = 0;
                while (i < c)
                {
                    Result[i] -= Result[c] * A[col, c];
                    i++;
                    col++;
                }
            }
            return Result;
        }// GaussElimination()


        /// <summary>
        /// Maximum norm, the largest absolute component; an empty vector gives 0.
        /// </summary>
        private static double Norm_Abs_(double[] x)
        {
            double res = 0;
            for (int i = 0; i < x.Length; i++) res = Math.Max(res, Math.Abs(x[i]));
            return res;
        }
        /// <summary>
        /// Default norm discribing the largest deviation, if Norm is not defined (set to null) for this instance.
        /// </summary>
        public static Func<double[], double> Norm_Abs { get { return new Func<double[], double>(Norm_Abs_); } }

        /// <summary>
        /// Sets the default norm used to define the error limits by the methods. Default initial value is Norm_Abs.
        /// </summary>
        public static Func<double[], double> Norm_Default { get { return Norm_Default_; } set { if (value == null) value = Norm_Abs; Norm_Default_ = value; } }


        public static double[] NaN(int Length)
        {
            double[] x = new double[Length];
            for (int i = 0; i < Length; i++) x[i] = double.NaN;
            return x;
        }


        

        /// <summary>
        /// Halves until adding it to 1 no longer changes 1. With IEEE double this stops at 2^-53,
        /// and times 4 gives 2^-51, twice the spacing of doubles next to 1.
        /// </summary>
        static LinearEquSystem()
        {
            Norm_Default_ = Norm_Abs;
            DoubleEps = 1;
            while (1 + DoubleEps > 1) DoubleEps *= 0.5;
            DoubleEps *= 4;
        }



        /// <summary>
        /// Each instance copies the default at construction; changing Norm_Default later does not
        /// affect existing instances.
        /// </summary>
        private Func<double[], double> Norm_ = Norm_Default;


        /// <summary>
        /// Default constructor
        /// </summary>
        public LinearEquSystem() : base() { }
        /// <summary>
        /// Constructor witht the coefficiants of the linear equation system.
        /// </summary>
        /// <param name="A">Coefficiants of the linear equation system.</param>
        public LinearEquSystem(double[,] A) : this()
        {
            Matrix = A;
        }


        /// <summary>
        /// Sets the norm describing the error estimate setting to norm equal null (default) relies on the norm of this class.
        /// </summary>
        public Func<double[], double> Norm { get { return Norm_; } set { if (value == null) value = Norm_Default; Norm_ = value; } }


        /// <summary>
        /// Strided dot product of N terms starting at A[Ia] and B[Ib], stepping by Ja and Jb. A
        /// stride of N walks a column of the row-major N×N array; N = 0 gives 0.
        /// </summary>
        private double Scalar(double[] A, int Ia, int Ja, double[] B, int Ib, int Jb, int N)
        {
            int i = Ia;
            int j = Ib;
            double res = 0;

            for (int k = 0; k < N; k++)
            {
                res += A[i] * B[j];
                i += Ja;
                j += Jb;
            }
            return res;
        }// Scalar()


        /// <summary>
        /// Swaps N strided elements between A and B. The two may be the same array, as when it is
        /// used for transposing.
        /// </summary>
        private void Cross(double[] A, int Ia, int Ja, double[] B, int Ib, int Jb, int N)
        {
            int i = Ia;
            int j = Ib;
            double f;

            for (int k = 0; k < N; k++)
            {
                f = A[i];
                A[i] = B[j];
                B[j] = f;

                i += Ja;
                j += Jb;
            }
        }// Cross()


        /// <summary>
        /// Coefficiants of the linear equation system. Setting a new value discards the decomposition and the inverse.
        /// </summary>
        public double[,] Matrix
        {
            get { return A; }
            set
            {
                // The array is kept by reference. Any assignment drops the cached LU, pivots and
                // inverse, but later edits to elements of the same array are not detected.
                A = value;
                LU = null;
                Pivot = null;
                Inverse_ = null;
            }
        }

        /// <summary>
        /// The resulting inverse of the Matrix given by the property "Matrix", usable after calling solve() for any value of Matrix.
        /// </summary>
        public double[,] Inverse
        {
            get
            {
                // Built lazily, one column at a time, by solving against unit vectors. The 1 from
                // the previous column is cleared before the next is set; for N = 3 and j = 1, x =
                // {0, 1, 0}.
                if (Inverse_ == null)
                {
                    int N = A.GetLength(0);
                    double[] x = new double[N];
                    Inverse_ = new double[N, N];
                    for (int j = 0; j < N; j++)
                    {
                        if (j > 0) x[j - 1] = 0;
                        x[j] = 1;
                        double[] xx = solve(x);
                        if (xx == null) { Inverse_ = null; return null; }
                        for (int i = 0; i < N; i++)
                            Inverse_[i, j] = xx[i];
                    }
                }

                return Inverse_;
            }
        }

        private void Generate_LU()
        {
            int i, k, m, n, kk, u;
            int N = A.GetLength(0);
            // LU is a flat row-major N×N copy of A.
            LU = new double[N * N];
            Pivot = new int[N];

            double f, ff, h, hh;
            double[] T1;

            int c = 0;

            for (i = 0; i < N; i++)
            {
                for (k = 0; k < N; k++)
                {
                    LU[c] = A[i, k];
                    c++;
                }
            }

            // In-place transpose: from each diagonal element, the rest of its row is swapped with
            // the rest of its column. c shrinks by one per diagonal step, and k advances by N + 1
            // along the diagonal.
            c = N;
            k = 0;
            for (i = 0; i < N; i++)
            {
                Cross(LU, k, 1, LU, k, N, c);
                c--;
                k += N + 1;
            }

            T1 = new double[N];
            // T1[k] is the reciprocal Euclidean length of row k of A, used to scale the pivot
            // search. A zero row gives infinity.
            for (k = 0; k < N; k++) T1[k] = 1.0 / Math.Sqrt(Scalar(LU, k, N, LU, k, N, N));

            k = 0;
            // Crout-style elimination with 1-based i. Row k offset (i - 1) * N holds the current
            // column of the transposed data.
            for (i = 1; i <= N; i++)
            {
                m = i;
                u = i + 1;

                f = 0;
                for (n = i; n <= N; n++)
                {
                    // ff is the negated residual of candidate n after subtracting the already
                    // computed part. It is stored negated back into LU.
                    ff = Scalar(LU, n - 1, N, LU, k, 1, i - 1) - LU[k + n - 1];
                    h = T1[n - 1];
                    hh = Math.Abs(ff * h);

                    // The pivot is chosen by scaled magnitude |ff| * T1, not by raw size.
                    if (hh > f)
                    {
                        f = hh;
                        m = n;
                    }
                    LU[k + n - 1] = -ff;
                }// n

                if (m != i)
                {
                    // Rows i and m are swapped in full. Only T1[m - 1] needs updating, because row
                    // i's old scale is not used again.
                    Cross(LU, i - 1, N, LU, m - 1, N, N);
                    T1[m - 1] = T1[i - 1];
                }// if()

                // Pivot records the zero-based row chosen at each step; solve applies the swaps in
                // the same order.
                Pivot[i - 1] = m - 1;

                ff = LU[k + i - 1];

                // If the best scaled pivot is not above DoubleEps, the matrix is treated as
                // singular. LU and Pivot are cleared so that solve returns null.
                if (f > DoubleEps)
                {
                    h = -1 / ff;
                    kk = k;
                    for (n = u; n <= N; n++)
                    {
                        kk += N;
                        LU[kk + i - 1] = h * (Scalar(LU, i - 1, N, LU, kk, 1, i - 1) - LU[kk + i - 1]);
                    }// n
                }
                else
                {
                    ExceptionRequest("LinearEquSystem.Generate_LU: Singular matrix.");
                    LU = null;
                    Pivot = null;
                    return;
                }
                k += N;
            }// i
        }// Generate_LU()







        /// <summary>
        /// Solves the system with a specified matrix for the given linear equation system. requieres at least n*n Operations during the accumulation of LU (preparation for subsequent calls) and then approximate 5.5*n flops per call.
        /// </summary>
        /// <param name="A">Matrix for the linear equation system.</param>
        /// <param name="y">Right-hand side of the linear equation system.</param>
        /// <returns>Approximation for the solution from the preceeding linear equation system.</returns>
        public double[] solve(double[,] A, params double[] y)
        {
            Matrix = A;
            return solve(y);
        }


        /// <summary>
        /// Solves the system with the currently valid Matrix A for the given linear equation system. requieres at least n*n Operations during the acucmulation of LU (preparation for subsequent calls) and then approximate 5.5n flops per call.
        /// </summary>
        /// <param name="y">Right-hand side of the linear equation system.</param>
        /// <returns>Approximation for the solution from the preceeding linear equation system.</returns>
        public double[] solve(params double[] y)
        {
            // Matrix must have been set, and y is assumed to have length N.
            int N = A.GetLength(0);
            if (LU == null) Generate_LU();
            // LU is still null only when the decomposition found a singular matrix.
            if (LU == null) return null;

            double[] Result = y.Clone() as double[];
            double f;
            // N + 1 is the stride between consecutive diagonal elements of the flat LU array; n
            // walks the diagonal.
            int i = N + 1;
            int j, k;
            int n = 0;
            j = 0;
            // Forward substitution, applying each recorded row swap to the right-hand side just
            // before that row is solved.
            for (j = 0; j < N; j++)
            {
                k = Pivot[j];
                f = Result[k];
                Result[k] = Result[j];
                Result[j] = -(f + Scalar(LU, j, N, Result, 0, 1, j)) / LU[n];
                n += i;
            }
            n = N;
            // Back substitution with a unit diagonal from the last row up. For N = 2, start
            // becomes 5 and then 2; the first pass sums 0 terms, and the second reads LU[2]
            // against Result[1].
            int start = i * i - 1;
            for (j = 0; j < N; j++)
            {
                start -= i;
                n--;
                Result[n] = -(Result[n] + Scalar(LU, start, N, Result, n + 1, 1, j));
            }
            return Result;
        }// solve



        /// <summary>
        /// Calculates the result on the current Matrix given by the property "Matrix" with coefficiants 'x'.
        /// </summary>
        /// <param name="x">Coefficiants for the current Matrix 'Matrix'.</param>
        /// <returns>Product of the current Matrix and 'x'.</returns>
        public double[] rhs(double[] x)
        {
            int N = A.GetLength(0);
            // A length mismatch is reported, and null is returned instead of a product.
            if (N != x.Length)
            {
                ExceptionRequest("LinearEquSystem.rhs: array length mismatch, vector length = " + x.Length + ", matrix dimension = " + N + ".");
                return null;
            }/*if()*/


            double[] xx = new double[N];
            for (int i = 0; i < N; i++)
            {
                xx[i] = 0;
                for (int k = 0; k < N; k++)
                {
                    xx[i] += A[i, k] * x[k];
                }// k
            }// i

            return xx;
        }// rhs()

    }// class LinEquSystem
}
