using System;
using Basics;

namespace Numerics {

  /// <summary>
  /// Interface for scalar functions with evaluable derivatives.
  /// </summary>
  /// <seealso cref="IRangeScalarRef"/>
  /// <seealso cref="IDifferentiableScalarFunction"/>
  /// <seealso cref="IDifferentiableScalarFunctionRef"/>
  /// <seealso cref="IInvertibleScalarFunction"/>
  /// <seealso cref="IDifferentiableScalarFunctionLeastSquare"/>
  public interface IDifferentiableScalarFunction : ICloneable {

    /// <summary>
    /// Evaluates the function. 
    /// </summary>
    /// <param name="x">Value of independent variable in the range <see cref="Range"/>.</param>
    /// <returns>Function value.</returns>
    /// <remarks>  The value of <paramref name="x"/> is restricted to the range <see cref="Range"/>,
    /// but the domain of convergence of the function evaluation may be much larger
    /// depending on the type of model used. The check for the argument is left to the user. Functions like
    /// <see cref="Logarithm"/>, <see cref="NormalDensity"/>, <see cref="Tchebyshev"/>, <see cref="PowerFunction"/>, or <see cref="SinSeriesFunction"/> check
    /// the arguments and throw exceptions.
    /// </remarks>
    double Fct(double x);

    /// <summary>
    /// Evaluates the n-th derivative of the function. 
    /// </summary>
    /// <param name="x">Value of independent variable in the range <see cref="Range"/>.</param>
    /// <param name="j">Order of derivative.</param>
    ///<returns>Function value of derivative.</returns>
    /// <remarks>Maximum derivative j-Max that can be evaluated is given by the atribute See <see cref="NumDiffMax"/>,
    ///  which is an intrinsic property of the model that is not user defined (like <see cref="CorrelationModel"/>).
    ///  The value of <paramref name="x"/> is restricted to the range <see cref="Range"/>,
    ///  but the domain of convergence of the function evaluation may be much larger
    ///  depending on the type of derivate used. The check for the argument is left to the user. Functions like
    ///  <see cref="NormalDensity"/>, <see cref="PowerFunction"/>, or <see cref="SinSeriesFunction"/> check
    ///  the arguments and throw exceptions.</remarks>
    /// <seealso cref="NumDiffMax"/>
    double Fct(double x, int j);

    /// <summary>
    /// Fct evaluates function and all derivatives up to maximum derivitive jMax
    /// in an array with (index = derivative) order where f(0) is the function value.
    /// </summary>
    /// <param name="x">Input scalar.</param>
    /// <param name="jMax">Maximum number of derivatives per point.</param>
    /// <returns>Output scalars in an array.</returns>
    /// <exception cref="ArgumentException">x out of range of model or jMax >  NumDiff_Max </exception>
    /// <remarks> Maximum derivative j-Max that can be evaluated, NumDiffMax,
    /// is an intrinsic property of the model that is not user defined,
    /// (like <see cref="CorrelationModel"/>). Instead use Fct(x,j) to evaluate and <see cref="NumDiffMax"/> to get upper limit.
    ///   If nDiffMax &lt; 0 no maximum exists. The value of <paramref name="x"/> is restricted to the range <see cref="Range"/>,
    ///  but the domain of convergence of the function evaluation may be much larger
    ///  depending on the type of derivative used. The check for the argument is left to the user. Functions like
    ///  <see cref="Logarithm"/> or <see cref="NormalDensity"/> check
    ///  the range of the arguments and throw exceptions.</remarks>
    ///  <seealso cref="NumDiffMax"/>
    ///  <seealso cref="Range"/>
    double[] Fcts(double x, int jMax);

    /// <summary>
    /// Get maximum number of derivatives per point or 
    /// -1 if there is no maximum.
    /// </summary>
    /// <remarks> Maximum derivative j-Max that can be evaluated, NumDiffMax
    /// is an intrinsic property of the model that is not user defined,
    /// (like <see cref="CorrelationModel"/>). Instead use Fct(x,j) to evaluate and NumDiffMax to get upper limit.
    /// If largest differentiation order possible on machine is reached,
    /// a zero f values is returned.
    /// Usually no exception is thrown as in other Fct(.) overloads as NumDiffMax
    /// is not defined by the modeler but intrinsic to the model.
    /// No exceptions are thrown and the evaluation of the value
    /// itself and of the derivatives may be more restricted by
    /// <see cref="CorrelationModel.Range"/> or other attributes of the model.</remarks>
    int NumDiffMax { get; }

    /// <summary>
    /// Gets and sets the validity range for the function.
    /// </summary>
    /// <exception cref="ArgumentException">Particular model implementation may check
    /// for validity of argument..</exception>
    /// <remarks>
    ///The value of <paramref name="x"/> is restricted to the range <see cref="Range"/>,
    ///  but the domain of convergence of the function evaluation may be much larger
    ///  depending on the type of derivative used. The check for the argument is left to the user. Functions like
    ///  <see cref="Logarithm"/> or <see cref="NormalDensity"/> check
    ///  the arguments and throw exceptions.</remarks>
    IRangeScalar Range { get; set; }
  }


  /// <summary>
  /// Interface for scalar functions that are derivable and that can approximate an invertible
  /// model over discrete points using a least square approach.
  /// </summary>
  /// <seealso cref="IRangeScalar"/>
  /// <seealso cref="IRangeScalarRef"/>
  /// <seealso cref="IDifferentiableScalarFunction"/>
  /// <seealso cref="IDifferentiableScalarFunctionRef"/>
  /// <seealso cref="IInvertibleScalarFunction"/>
  /// <seealso cref="IDifferentiableScalarFunctionLeastSquare"/>
  public interface IDifferentiableScalarFunctionLeastSquare
    : IDifferentiableScalarFunction, ICloneable {

    /// <summary>
    /// AssignLeastSquareCoeff adopts values to model with minimum of (y-F(x))^2.
    /// </summary>
    /// <param name="x">Arrary of input scalars; see <see cref="NumberOfLeastSquarePointsMin"/>.</param>
    /// <param name="F">Array of output scalars; see <see cref="NumberOfLeastSquarePointsMin"/> .</param>
    /// <returns>RMSD</returns>
    /// <remarks> The definition of the minimum-RMSD is not uniquely defined, e.g. relative or absolute deviations in f.
    /// Instead of estimating solutions analytically, an optimization algorithm can be used,
    /// e.g. with one of the leas square optimizers <see cref="Marquardt"/>
    /// (implemented Levenberg-Marquardt numerical method for nonlinear least squares optimisation).
    /// </remarks> 
    /// <exception cref="ArgumentException"> x-vector and f-vector are of unequal length or not framed by requested x- range.</exception>
    double AssignLeastSquareCoeff(double[] x, double[] F);

    /// <summary>
    /// The minimum number of values for least square fit of the coefficients is DifferentiableScalarFunctionLeastSquareIterator.
    /// </summary>
    int NumberOfLeastSquarePointsMin { get; }
  }

  /// <summary>
  /// Interface for scalar functions that are derivable and that can approximate an invertible
  /// model over discrete points using a weighted least square approach.
  /// </summary>
  /// <seealso cref="IRangeScalar"/>
  /// <seealso cref="IRangeScalarRef"/>
  /// <seealso cref="IDifferentiableScalarFunction"/>
  /// <seealso cref="IDifferentiableScalarFunctionRef"/>
  /// <seealso cref="IInvertibleScalarFunction"/>
  /// <seealso cref="IDifferentiableScalarFunctionLeastSquare"/>
  /// <seealso cref="IDifferentiableScalarFunctionLeastSquareWeight"/>
  /// <seealso cref="IDifferentiableScalarFunctionLeastSquareWeightedArray"/>
  public interface IDifferentiableScalarFunctionLeastSquareWeight
    : IDifferentiableScalarFunctionLeastSquare {

    /// <summary>
    /// AssignLeastSquareCoeff adopts values to model with minimum of (y-F(x))^2.
    /// </summary>
    /// <param name="w">Array[range 0 to point -1]  of weights of support points.</param>
    /// <param name="x">Array of input scalars.</param>
    /// <param name="F">Array of output scalars.</param>
    /// <returns>RMSD</returns>
    /// <exception cref="ArgumentException">If input parameter are null or out of range.</exception>
    /// <remarks> For model types that cannot be approximated by a least square approach an exception is thrown.
    /// The definition of the minimum-RMSD is not uniquely defined, e.g. relative or absolute deviations in f.
    /// Instead of estimating solutions analytically, an optimization algorithm can be used,
    /// e.g. one of the leas square optimizers <see cref="Marquardt"/>
    /// (implemented Levenberg-Marquardt numerical method for nonlinear least squares optimisation).
    /// A weighted least square behaviours with weights of support points.
    /// </remarks> 

    double AssignLeastSquareCoeff(double[] w, double[] x, double[] F);
  }

  /// <summary>
  /// Least square data sets: For each index the data are describe by
  /// a scalar weight (0 to 1), a scalar dependent variable (function value)
  /// and an independent variable (vector). The number of elements in each index may be different.
  /// </summary>
  /// <seealso cref="IRangeScalar"/>
  /// <seealso cref="IRangeScalarRef"/>
  /// <seealso cref="IDifferentiableScalarFunction"/>
  /// <seealso cref="IDifferentiableScalarFunctionRef"/>
  /// <seealso cref="IInvertibleScalarFunction"/>
  /// <seealso cref="IDifferentiableScalarFunctionLeastSquare"/>
  /// <seealso cref="IDifferentiableScalarFunctionLeastSquareWeight"/>
  public interface IDifferentiableScalarFunctionLeastSquareWeightedArray
    : IDifferentiableScalarFunctionLeastSquare {

    /// <summary>
    /// LeastSquareCoeff_MathModel2Point adopts values to model with minimum of (y-F(x))^2.
    /// </summary>
    /// <param name="w">Vector [range 0 to points -1] of weights of support vectors.</param>
    /// <param name="x">Vector[range 0 to points -1,0 to input variables-1].</param>
    /// <param name="F">Vetor[range 0 to points -1].</param>
    /// <returns>RMSD</returns>
    /// <exception cref="ArgumentException">If input parameter are null or out of range.</exception>
    /// <remarks>If an array of support points is unsuitable for the fit, an exception is thrown.
    /// Such exception may be caused if the inverse of model's Jacobi matrix is numerically undefined.
    /// The definition of the minimum-RMSD is not uniquely defined, e.g. relative or absolute deviations in f.
    /// Instead of estimating solutions analytically, an optimization algorithm can be used,
    /// e.g. one of the least square optimizers <see cref="Marquardt"/>
    /// (implemented Levenberg-Marquardt numerical method for nonlinear least squares optimisation).
    /// A weighted least square behaviours with weights of support points.
    /// </remarks> 
    double AssignLeastSquareCoeff(double[] w, double[][] x, double[] F);
  }

  /// <summary>
  /// Interface for a simple reference to a <see cref="IDifferentiableScalarFunction"/> object.
  /// </summary>
  /// <seealso cref="IRangeScalar"/>
  /// <seealso cref="IRangeScalarRef"/>
  /// <seealso cref="IDifferentiableScalarFunction"/>
  /// <seealso cref="IDifferentiableScalarFunctionRef"/>
  /// <seealso cref="IInvertibleScalarFunction"/>
  /// <seealso cref="IDifferentiableScalarFunctionLeastSquare"/>
  public interface IDifferentiableScalarFunctionRef {

    /// <summary>
    /// Gets and sets a reference to an object of type <see cref="IDifferentiableScalarFunction"/>.
    /// </summary>
    IDifferentiableScalarFunction DifferentiableScalarFunction {
      // Implementers raise DifferentiableScalarFunctionChanged whenever this reference is set to
      // another object.
      get; set;
    }
    

    /// <summary>
    /// Method <see cref="EventHandler"/> called whenever the value <see cref="DifferentiableScalarFunction"/> changes.
    /// </summary>
    event EventHandler DifferentiableScalarFunctionChanged;

  }
}
