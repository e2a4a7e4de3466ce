using System;

namespace Numerics
{
    /// <summary>
    /// Provides some generic delegates for mathematical functions used in the class ObjectNumerics.
    /// </summary>
    public static class NumericFunction
    {

        /// <summary>
        /// Generic delegate for a function mapping two doubles onto a new double.
        /// </summary>
        /// <param name="x">real variable.</param>
        /// <param name="y">real variable.</param>
        /// <returns>Solution of specified double function.</returns>
        public delegate double Scalar_Scalar2Scalar(double x, double y);

        /// <summary>
        /// Generic delegate for a function mapping a double and an integer onto a new double.
        /// </summary>
        /// <param name="x">real variable.</param>
        /// <param name="idx">integer parameter.</param>
        /// <returns>Solution of specified double function.</returns>
        public delegate double Scalar_Index2Scalar(double x, int idx);

        /// <summary>
        /// Generic delegate for a function mapping a double and a param onto a new scalar.
        /// </summary>
        /// <param name="x">real variable.</param>
        /// <param name="param">Additional parameter for the calculation.</param>
        /// <returns>Solution of specified double function.</returns>
        public delegate double Scalar_Param2Scalar(double x, double param);

        /// <summary>
        /// Generic delegate for a function mapping a double, an integer and a param onto a new scalar.
        /// </summary>
        /// <param name="x">Real variable.</param>
        /// <param name="idx">Integer parameter.</param>
        /// <param name="param">Additional parameter for the calculation.</param>
        /// <returns>Solution of specified double function.</returns>
        public delegate double Scalar_Index_Param2Scalar(double x, int idx, double param);

        /// <summary>
        /// Generic delegate for a function mapping three scalars onto a new scalar.
        /// </summary>
        /// <param name="x">real variable.</param>
        /// <param name="y">real variable.</param>
        /// <param name="idx">integer parameter.</param>
        /// <returns>Solution of specified double function.</returns>
        public delegate double Scalar_Scalar_Index2Scalar(double x, double y, int idx);

        /// <summary>
        /// Generic delegate for a function mapping three scalars onto a new scalar.
        /// </summary>
        /// <param name="x">real variable.</param>
        /// <param name="y">real variable.</param>
        /// <param name="idx1">integer parameter.</param>
        /// <param name="idx2">integer parameter.</param>
        /// <returns>Solution of specified double function.</returns>
        public delegate double Scalar_Scalar_Index_Index2Scalar(double x, double y, int idx1, int idx2);


        /// <summary>
        /// Generic delegate for a function mapping two 'Scalars' onto a new double.
        /// </summary>
        /// <param name="x">real variable.</param>
        /// <param name="y">real variable.</param>
        /// <param name="param">Additional parameter for the calculation.</param>
        /// <returns>Solution of specified double function.</returns>
        public delegate double Scalar_Scalar_Param2Scalar(double x, double y, double param);


        /// <summary>
        /// Generic delegate for a function mapping a vector onto new vector.
        /// </summary>
        /// <param name="x">real variable.</param>
        /// <returns>Solution of specified vector function.</returns>
        public delegate double[] Vector2Vector(double[] x);

        /// <summary>
        /// Generic delegate for a function mapping a vector onto new matrix.
        /// </summary>
        /// <param name="x">Real variable.</param>
        /// <returns>Solution of specified vector function.</returns>
        public delegate double[,] Vector2Matrix(double[] x);

        /// <summary>
        /// Generic delegate for a function mapping a double onto a vector.
        /// </summary>
        /// <param name="x">Vector of real variables.</param>
        /// <returns>Solution of the specified scalar function.</returns>
        public delegate double[] Scalar2Vector(double x);

        /// <summary>
        /// Generic delegate for a function mapping a double onto a double.
        /// </summary>
        /// <param name="x">Vector of real variables.</param>
        /// <returns>Solution of the specified scalar function.</returns>
        public delegate double Scalar2Scalar(double x);

        /// <summary>
        /// Generic delegate for a function mapping a double onto a vector.
        /// </summary>
        /// <param name="x">Real variable.</param>
        /// <param name="idx">Integer parameter.</param>
        /// <returns>Solution of the specified scalar function.</returns>
        public delegate double[] Scalar_Index2Vector(double x, int idx);

        /// <summary>
        /// Generic delegate for a function mapping a vector onto a new scalar.
        /// </summary>
        /// <param name="x">Vector of real variables.</param>
        /// <returns>Solution of the specified scalar function.</returns>
        public delegate double Vector2Scalar(double[] x);

        /// <summary>
        /// Generic delegate for a function mapping a vector and a parameter onto a new scalar.
        /// </summary>
        /// <param name="x">Vector of real variables.</param>
        /// <param name="param">Additional parameter for the calculation.</param>
        /// <returns>Solution of specified double function.</returns>
        public delegate double Vector_Param2Scalar(double[] x, double param);

        /// <summary>
        /// Generic delegate for a function mapping two vectors and a parameter onto a new scalar.
        /// </summary>
        /// <param name="x">Vector of real variables.</param>
        /// <param name="y">Vector of real variables.</param>
        /// <param name="param">Additional parameter for the calculation.</param>
        /// <returns>Solution of specified double function.</returns>
        public delegate double Vector_Vector_Param2Scalar(double[] x, double[] y, double param);

        /// <summary>
        /// Generic delegate for a function mapping two vectors onto a new scalar.
        /// </summary>
        /// <param name="x">Vector of real variables.</param>
        /// <param name="y">Vector of real variables.</param>
        /// <returns>Solution of the specified scalar function.</returns>
        public delegate double Vector_Vector2Scalar(double[] x, double[] y);

        /// <summary>
        /// Generic delegate for a function mapping two vectors onto a new vector.
        /// </summary>
        /// <param name="x">Vector of real variables.</param>
        /// <param name="y">Vector of real variables.</param>
        /// <returns>Solution of specified vector to vector function.</returns>
        public delegate double[] Vector_Vector2Vector(double[] x, double[] y);

        /// <summary>
        /// Generic delegate for a function mapping a vector and a parameter onto a new vector.
        /// </summary>
        /// <param name="x">Vector of real variables.</param>
        /// <param name="param">Additional parameter for the calculation.</param>
        /// <returns>Solution of specified vector to vector function.</returns>
        public delegate double[] Vector_Param2Vector(double[] x, double param);

        /// <summary>
        /// Generic delegate for a function mapping a vector and param onto a new vector.
        /// </summary>
        /// <param name="x">Vector of real variables.</param>
        /// <param name="y">Vector of real variables.</param>
        /// <param name="param">Additional parameter for the calculation.</param>
        /// <returns>Solution of specified vector to vector function.</returns>
        public delegate double[] Vector_Vector_Param2Vector(double[] x, double[] y, double param);


        /// <summary>
        /// Generic delegate for a function mapping a vector onto a new matrix.
        /// </summary>
        /// <param name="x">Vector of real variables.</param>
        /// <param name="param">Additional parameter for the calculation.</param>
        /// <returns>Solution of specified vector to matrix function.</returns>
        public delegate double[,] Vector_Param2Matrix(double[] x, double param);

        /// <summary>
        /// Generic delegate for a function mapping two vectors onto a new matrix.
        /// </summary>
        /// <param name="x">Vector of real variables.</param>
        /// <param name="y">Vector of real variables.</param>
        /// <param name="param">Additional parameter for the calculation.</param>
        /// <returns>Solution of specified vector to matrix function.</returns>
        public delegate double[,] Vector_Vector_Param2Matrix(double[] x, double[] y, double param);

        /// <summary>
        /// Generic delegate for generating a array of functions.
        /// </summary>
        /// <param name="length">Length.</param>
        /// <returns>Solution of the specified scalar function.</returns>
        public delegate Scalar2Scalar[] Scalar2Scalar_Differentiable(int length);

        // Generating methods

        /// <summary>
        /// Converter for Scalar2Scalar on Vector2Vector, if applied to vectors of argument.
        /// </summary>
        /// <param name="Fct">Function to convert from.</param>
        /// <returns>Return a vector.</returns>
        public static Vector2Vector Scalar2Scalar_2_Vector2Vector(Scalar2Scalar Fct)
        {
            // Fct is called once per element each time the result runs; an empty argument array
            // gives an empty result.
            return new Vector2Vector(args =>
              {
                  double[] res = new double[args.Length];
                  for (int i = 0; i < args.Length; i++) res[i] = Fct(args[i]);
                  return res;
              });
        } // Transform 1d Function in slower vetorized function.

        /// <summary>
        /// Converter for Scalar2Vector on Vector2Matrix, if applied to vectors of argument.
        /// </summary>
        /// <param name="Fct">Function to convert from.</param>
        /// <returns>Return a matrix.</returns>
        public static Vector2Matrix Scalar2Vector_2_Vector2Matrix(Scalar2Vector Fct)
        {
            return new Vector2Matrix(args =>
              {
                  // The first call fixes the row width. An empty args array throws on args[0]. A
                  // later, longer result is out of range, and a shorter one leaves zeros in the
                  // rest of its row.
                  double[] tmp = Fct(args[0]);
                  double[,] res = new double[args.Length, tmp.Length];
                  int j = 0;
                  for (int i = 0; i < args.Length; i++)
                  {
                      for (int k = 0; k < tmp.Length; k++) res[j, k] = tmp[k];
                      j++;
                      // Breaks after the last row so that Fct is never called past the end of
                      // args.
                      if (j >= args.Length) break;
                      tmp = Fct(args[j]);
                  }
                  return res;
              });
        } // Transform a 1d Function into a 2d one
    } // class NumericFunction
} // namespace Numerics
