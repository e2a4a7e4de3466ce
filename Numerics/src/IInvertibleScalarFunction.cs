using System;
using Basics;

namespace Numerics {


  /// <summary>
  /// Interface for an invertible scalar functions with evaluable derivatives.
  /// </summary>
  /// <remarks>A model is invertible in the sense that a nonlinear function is evaluated f(x)
  /// uses a non-linear least-square algorithm with inverse functions to get the optimum argument
  /// x for a requested function value f.</remarks>
  /// <seealso cref="IRangeScalar"/>
  /// <seealso cref="IRangeScalarRef"/>
  /// <seealso cref="IDifferentiableScalarFunction"/>
  /// <seealso cref="IDifferentiableScalarFunctionRef"/>
  public interface IInvertibleScalarFunction :
    IDifferentiableScalarFunction, ICloneable {

    /// <summary>
    /// Returns an instance of the approximation of the inverse function y(x).
    /// </summary>
    /// <remarks>Least square algorithms have difficulites in accurately
    /// estimating the optimization of the approximated optimal parameters near the bounds
    /// of the domain ranage. To circumvent practical difficulties, a mirrored model
    /// should be used near the domain bounds to obtain correct results.</remarks>
    /// <returns>Derivable model representing the inverse function</returns>
    IDifferentiableScalarFunction Inverse { get; }
  }
}
