using System;
using Basics;

namespace Numerics
{
    /// <summary>
    /// Class to provide a solver for a linear system with parameterized coefficients.
    /// </summary>
    [System.ComponentModel.LicenseProvider(typeof(BaseLicenseProvider))]
    public class LinearEquSystemParameterized : ObjectBase
    {
        private LinearEquSystem LE;
        private LinearEquSystem dLE;

        /// <summary>
        /// Constructor.
        /// </summary>
        public LinearEquSystemParameterized():base()
        {
            // License request section.
            if (System.ComponentModel.LicenseManager.Validate(typeof(LinearEquSystemParameterized), this).LicenseKey.CompareTo(typeof(LinearEquSystemParameterized).GUID.ToString())!=0)
                throw new Exception("License for '" + this.GetType().FullName + "' was not granted.");

            // A is held in LE and its derivative dA in dLE. Both systems must have the same shape,
            // which Assign checks.
            LE=new LinearEquSystem();
            dLE=new LinearEquSystem();

            // Registering both systems routes their errors through this instance's exception
            // handling.
            ExceptionInvoker_Add(LE);
            ExceptionInvoker_Add(dLE);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="A">Coefficient matrix A</param>
        /// <param name="dA">Matrix containing the derivatives of matrix A</param>
        public LinearEquSystemParameterized(double[,] A, double[,] dA):this()
        {
            Assign(A,dA);
        }

        /// <summary>
        /// Assigns the to LinearEquSystemParameterized coefficient matrices.
        /// </summary>
        /// <param name="A">Coefficient matrix A</param>
        /// <param name="dA">Matrix containing the derivatives of matrix A</param>
        public void Assign(double[,] A, double[,] dA)
        {
            Assign(new ArrayReadOnlyDim2<double>(A), new ArrayReadOnlyDim2<double>(dA));
        }

        /// <summary>
        /// Assigns coefficient matrix A, containing all derivatives of matrix A.
        /// </summary>
        /// <param name="dA">Matrix containing the derivatives of matrix A</param>
        public void Assign(double[,] dA)
        {
            Assign(new ArrayReadOnlyDim2<double>(dA));
        }

        /// <summary>
        /// Assigns the to LinearEquSystemParameterized coefficient matrices.
        /// </summary>
        /// <param name="A">Coefficient matrix A</param>
        /// <param name="dA">Matrix containing the derivatives of matrix A</param>
        public void Assign(ArrayReadOnlyDim2<double> A, ArrayReadOnlyDim2<double> dA)
        {
            // A and dA must have exactly the same dimensions. On a mismatch nothing is assigned
            // and the previous matrices stay in place.
            if (A.GetLength(0) != dA.GetLength(0) || A.GetLength(1) != dA.GetLength(1))
                ExceptionRequest(GetType().Name + ".Assign: Size mismatch, A[" + A.GetLength(0) + "," + A.GetLength(1) + "], dA[" + dA.GetLength(0) + "," + dA.GetLength(1) + "].");
            else
            {
                // The results of the ~ operator are what the solvers hold, not the caller's
                // arrays.
                LE.Matrix = ~A;
                dLE.Matrix = ~dA;
            }
        }

        /// <summary>
        /// Assigns coefficient matrix A, containing all derivatives of matrix A.
        /// </summary>
        /// <param name="dA">Matrix containing the derivatives of matrix A</param>
        public void Assign(ArrayReadOnlyDim2<double> dA)
        {
            // A must already be assigned, because dA is checked against LE's current matrix shape.
            // Only dA is replaced here.
            if (LE.Matrix.GetLength(0) != dA.GetLength(0) || LE.Matrix.GetLength(1) != dA.GetLength(1))
                ExceptionRequest(GetType().Name + ".Assign: Size mismatch, A[" + LE.Matrix.GetLength(0) + "," + LE.Matrix.GetLength(1) + "], dA[" + dA.GetLength(0) + "," + dA.GetLength(1) + "].");
            else
                dLE.Matrix = ~dA;
        }

        /// <summary>
        /// LE system solver.
        /// </summary>
        /// <param name="A">Matrix of equation system coefficients</param>
        /// <param name="y">The right hand side(s) of the matrix equation A*x=y.</param>
        public double[] solve(double[,] A, params double[] y)
        {
                // This uses only LE, so dA plays no part and no derivative is computed.
                return LE.solve(A,y);
        }

        /// <summary>
        /// LE system solver.
        /// </summary>
        /// <param name="y">The right hand side(s) of the matrix equation A*x=y.</param>
        public double[] solve(params double[] y)
        {
            return LE.solve(y);
        }

        /// <summary>
        /// LE system solver.
        /// </summary>
        /// <param name="A">Coefficient matrix A</param>
        /// <param name="dA">Matrix containing the derivatives of matrix A</param>
        /// <param name="y">The right hand side(s) of the matrix equation A*x=y.</param>
        /// <param name="dy">The right hand side(s) of the matrix equation for the first order derivative solution from A*x'=y'+d/dz(A)*x</param>
        public double[][] solve(double[,] A, double[,] dA, double[] y, double[] dy)
        {
            try
            {
                Assign(new ArrayReadOnlyDim2<double>(A), new ArrayReadOnlyDim2<double>(dA));
                // Any failure, including a size mismatch raised as an exception, is passed to
                // ExceptionRequest, and the method returns null.
                return solve(y,dy);
            }
            catch (Exception e)
            {
                ExceptionRequest(e);
                return null;
            }
        }

        /// <summary>
        /// LE system solver.
        /// </summary>
        /// <param name="dA">Matrix containing the derivatives of matrix A</param>
        /// <param name="y">The right hand side(s) of the matrix equation A*x=y.</param>
        /// <param name="dy">The right hand side(s) of the matrix equation for the first order derivative solution from A*x'=y'+d/dz(A)*x</param>
        public double[][] solve(double[,] dA, double[] y, double[] dy)
        {
            try
            {
                Assign(new ArrayReadOnlyDim2<double>(dA));
                return solve(y,dy);
            }
            catch (Exception e)
            {
                ExceptionRequest(e);
                return null;
            }
        }

        /// <summary>
        /// Solves the parameterized linear equation system A(z)*x(z)=y(z).
        /// </summary>
        /// <param name="y">The right hand side of the matrix equation A*x=y.</param>
        /// <param name="dy">The right hand side(s) of the matrix equation for the first order derivative solution from A*x'=y'+d/dz(A)*x</param>
        /// <returns>Solution x of the matrix equation A*x=y.</returns>
        public double[][] solve(double[] y, double[] dy)
        {
            try
            {
                // The derivative of A*x = y gives A*x' = y' - A'*x. So x must be solved first and
                // then fed into the right-hand side for x'.
                var x = LE.solve(y);
                // dLE.rhs(x) supplies the A'*x term, which is subtracted from a copy of dy so the
                // caller's dy is left unchanged. For example, in 1x1 with A=2, A'=1, y=4 and y'=0,
                // x = 2 and x' = (0 - 1*2)/2 = -1.
                var dx = LE.solve(ClassExtensions.Subtract(dy.CloneSmart(), dLE.rhs(x)));
                // Element 0 is x and element 1 is dx/dz, both of the same length.
                return new double[][] { x, dx };
            }
            catch (Exception e)
            {
                ExceptionRequest(e);
                return null;
            }
        }
    }
}
