using System;

namespace Basics
{
    /// <summary>
    /// Solves a linear system of equations by Gauss elimination algorithm.
    /// </summary>
    public class GaussElimination
    {
        /// <summary>
        /// Solves a linear system of equations. Equation:  A * x = y.
        /// </summary>
        /// <param name="A">Square system coefficient matrix.</param>
        /// <param name="y">Forcing term vector.</param>
        /// <returns>Result vector.</returns>
        public static double[] Solve(double[,] A, double[] y)
        {
            // A non-square matrix is rejected before any of A is changed.
            if (A.GetLength(0) != A.GetLength(1)) throw new Exception("GaussElimination: Non-quadratic system matrix A, typeof(A) = double[" + A.GetLength(0) + "," + A.GetLength(1) + "].");
            if (y.Length != A.GetLength(0)) throw new Exception("GaussElimination: Size mismatch matrix double[" + A.GetLength(0) + "," + A.GetLength(0) + "] and double vector [" + y.Length + "].");
            // A is modified in place and holds the reduced matrix afterwards; y is cloned and
            // stays unchanged.
            double[] b = y.Clone() as double[]; int i, j, k, n = b.Length; double F;
            // Forward elimination
            for (i = 0; i < n; i++)
            {
                // No pivoting is done, so a zero on the diagonal gives infinities or NaN in the
                // result.
                F = 1 / A[i, i];
                for (j = i + 1; j < n; j++) A[i, j] *= F;
                // Row i is scaled so its pivot becomes 1; for A = [[2,4],[1,3]] and y = [2,1] row
                // 0 becomes [1,2] with b = [1].
                b[i] *= F; A[i, i] = 1;
                for (j = i + 1; j < n; j++) // rows to deal with pivot[i,i]
                {
                    for (k = i + 1; k < n; k++) A[j, k] -= A[i, k] * A[j, i];
                    // Row j loses A[j,i] times row i; in the example row 1 becomes [0,1] with b =
                    // [0], so x = [1,0].
                    b[j] -= b[i] * A[j, i]; A[j, i] = 0;
                }
            }
            // Reverse substitution
            for (i = n - 1; i > 0; i--)
            {
                for (j = 0; j < i; j++)
                {
                    // A is upper unit-triangular here, so each solved b[i] is subtracted from the
                    // rows above it.
                    b[j] -= b[i] * A[j, i];
                }
            }
            return b;
        }
    }
}
