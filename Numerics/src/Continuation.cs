using System;

namespace Numerics
{
  #region Events
  public delegate void ContinuationStepEventHandler(object sender, ContinuationStepEventArgs args);

  #endregion

  #region Interfaces
  /// <summary>
  /// Interface for scalar continuation methods.
  /// </summary>
  public interface IContinuationMethodScalar : ICloneable
  {
   /// <summary>
   /// Initializes memorable values.
   /// </summary>
   void Initialize(double x0);
   /// <summary>
   /// Method returning the defining function for particular continuation method.
   /// </summary>
   Func<double, double, double, double> H{get;}
   /// <summary>
   /// Method returning the derivative of the defining function with respect to the spatial component x at the point
   /// (x,x0,z0).
   /// </summary>
   Func<double, double, double, double> dHdx { get;}
   /// <summary>
   /// Method returning the derivative of the defining function with respect to the pseudotime component z at the point
   /// (x,x0,z0).
   /// </summary>
   Func<double, double, double, double> dHdz { get; }
  }

  /// <summary>
  /// Interface for vector continuation methods.
  /// </summary>
  public interface IContinuationMethodVector : ICloneable
  {
   /// <summary>
   /// Initializes memorable values.
   /// </summary>
   void Initialize(double[] x0);
   /// <summary>
   /// Method returning the defining function for particular continuation method.
   /// </summary>
   Func<double[], double[], double, double[]> H { get; }
   /// <summary>
   /// Method returning the derivative of the defining function with respect to the spatial component x at the point
   /// (x,x0,z0).
   /// </summary>
   Func<double[], double[], double, double[,]> dHdx { get; }
   /// <summary>
   /// Method returning the derivative of the defining function with respect to the pseudotime component z at the point
   /// (x,x0,z0).
   /// </summary>
   Func<double[], double[], double, double[]> dHdz { get; }
  }
  #endregion

}
