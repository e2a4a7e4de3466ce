using System;
using System.ComponentModel;
using Basics;
using static Numerics.NumericFunction;


namespace Numerics {

  /// <summary>
  /// Optimizer for the minimum of a function using the Nelder-Mead simplex algorithm.
  /// </summary>
  /// <seealso cref="NelderMeadSimplex"/>
  public interface IOptimizerVector : IParameterizedObject, ICloneable {

    /// <summary>
    /// <see cref="IOptimizerBase"/>
    /// </summary>
    double Error { get; }
    /// <summary>
    /// <see cref="IOptimizerBase"/>
    /// </summary>
    double[] Solution { get; }
    /// <summary>
    /// <see cref="IOptimizerBase"/>
    /// </summary>
    double SolutionCostFunction { get; }
    /// <summary>
    /// <see cref="IOptimizerBase"/>
    /// </summary>
    long Iteration { get; }
    /// <summary>
    /// <see cref="IOptimizerBase"/>
    /// </summary>
    long Iteration_max { get; set; }
    /// <summary>
    /// <see cref="IOptimizerBase"/>
    /// </summary>
    double Eps { get; set; }
    /// <summary>
    /// <see cref="IOptimizerBase"/>
    /// </summary>
    double[] solve(params double[] x0);
    /// <summary>
    /// <see cref="IOptimizerBase"/>
    /// </summary>
    void cancel(); // cancel the last optimization started
    /// <summary>
    /// <see cref="IOptimizerBase"/>
    /// </summary>
    bool Cancelled { get; } // true if last optimization was cancelled
    /// <summary>
    /// <see cref="IOptimizerBase"/>
    /// </summary>
    bool IsRunning { get; } // true if a solve is running
    /// <summary>
    /// <see cref="IOptimizerBase"/>
    /// </summary>
    Vector2Scalar  F { get; set; }
    /// <summary>
    /// <see cref="IOptimizerBase"/>.
    /// </summary>

    event EventHandler solveStarted;
    /// <summary>
    /// <see cref="IOptimizerBase"/>.
    /// </summary>
    event CancelEventHandler solveIterated;
    /// <summary>
    /// <see cref="IOptimizerBase"/>.
    /// </summary>

    event EventHandler solveFinished;
  }  // IOptimizerVector 


  /// <summary>
  /// Interface for managing a technical model which converts inputs into outputs, e.g. on a simulation platform.
  /// </summary>
  /// <remarks>Simultaneous management of inputs with OPC and outputs with CSV and optimization of model using
  /// an optimizer algorithm.</remarks>
  public interface IParameterizedObject : IOrigin, IRecurSerializable, IChangeable, IModifiable  {

    /// <summary>
    /// Any <see cref="IParameterizedObject"/> object may be embedded within the calling <see cref="IParameterizedObject"/> object.
    /// recursively.  First is level 1, within that level 2, and so on. The embedded Parameterized object may be present or not - indicated by a null.
    /// Useful for managing multiple measured pressures, temperatures or concentration collected from a simulation platform.
    /// </summary>
    IParameterizedObject[] DataEmbedded { get; }

    /// <summary>
    /// The number of double-valued inputs accessed by the DoubleData array, e.g. number of inputs
    /// such a volume flow, pressure, or temperature.
    /// </summary>
    /// <remarks>Usefull to call the collection of values required tp evaluate a model.
    /// Useful: the evaluation from a platform.
    /// </remarks>
    int DoubleLength { get; }

    /// <summary>
    /// Double-valued modeling data. If a value is not finite, an exception is thrown.
    /// </summary>
    /// <remarks>Changes may be not immediately reflected by the simulation platform.
    /// Float-valued propoerties are used in analogy to int properties to control the model.
    /// The current and DoubleMin and DoubleMax are frequently requested from the platform
    /// to react immediatly on changes that are projected inot the platform.
    /// </remarks>
    /// <exception cref="NotFiniteNumberException"></exception>
    double[] DoubleData { get; set; }

    /// <summary>
    /// The Optimizer uses the IRange to specify the seaarch range (<see cref="DoubleActive"/>).
    /// </summary>
    IRangeScalar[] DoubleRange { get; }

    /// <summary>
    /// Optimizer may use a name identification of the Parameters in the optimizer logger output.
    /// </summary>
    string[] DoubleName { get; }

    /// <summary>
    /// Optimizer may use a description identification of the Parameters in the optimizer logger output.
    /// </summary>
    string[] DoubleDataDescription { get; }

    /// <summary>
    /// Optimizer may use a unit id.
    /// </summary>
    IUnitId[] DoubleUnitId { get; }

    /// <summary>
    /// Flags should overwrite the new values when the function DataOptimized is called.
    /// The flags should be false when DataInitialize is called.
    /// </summary>
    bool[] DoubleActive { get; set; }

    /// <summary>
    /// Property used for Boolean - valued parameters to direct, activate or deactivate model options.
    /// </summary>
    /// <remarks>General control ints of the device, e.g. on/off or central/forward/backward.
    /// Changes are immediately reflected in the simulation.
    /// For the corresponding float-valued meanings, Double... properties are used. Device name and description are fixed and belong to starting conditions,
    ///             as well as lower and upper bounds for these controls. int controls may not be relevant for System identification and are not used there.</remarks>
    ///
    int[] IntData { get; set; }

    /// <summary>
    /// Provides minimum values of model double-valued data on the platform, e.g. for live adjusting of slide-controls.
    /// </summary>
    int[] IntDataMin { get; }

    /// <summary>
    /// Provides maximum values of model double-valued data on the platform,
    /// e.g. for live adjusting of slide-controls.
    /// </summary>
    int[] IntDataMax { get; }

    /// <summary>
    /// Provides a name identification of the int - parameters. Each name should be unique.
    /// </summary>
    string[] IntName { get; }

    /// <summary>
    /// Provides the number of ints used in the model. Number of ints provided by a platform should match this number.
    /// </summary>
    int IntLength { get; }

    /// <summary>
    /// A description identification of the Parameters in the optimizer logger output.
    /// </summary>
    string[] IntDataDescription { get; }


    /// <summary>
    /// Initialize data, e.g. allocate data arrays with valid default values but no acutal data.
    /// Typically after an empty constructor.
    /// </summary>
    /// <remarks>Double and integer data are maintained in arrays <see cref="DoubleLength"/> and <see cref="IntLength"/>
    /// The arrays are only defined if the data have been RetrieveData()'ed
    /// from the platform or a project file. Before this is not the case (after empty constructor)
    /// and a call to DataInitialize will establish the inter arrays with the valid default values.
    /// The default values are independent from any particular simulation platform.
    /// Subsequently a call to DataInitialize has no effect.</remarks>
    void DataInitialize();

    /// <summary>
    /// Assigns default data to  last retreived data from the simulation
    /// media, such as a simulation platform or project file -  as specified by DataRef.
    /// </summary>
    /// <remarks>Default data refer to the values when the model was initially constructed.
    /// However, if initial data have been retrieved from the simulation platform, those data replace the
    /// hard coded default values. The default values may be data from the project file if it was
    /// the last medium to be retrieved. The method does not updated the simulation platform.
    /// The data inside the media will change and a subsequent call to DataUpdate updates the platform.</remarks>
    void DataDefault();

    /// <summary>
    /// Designation of a data file or connection to a simuation platform with parameter data.
    /// </summary>

    string DataRef { get; set; }

    /// <summary>
    /// The length DoubleLength of DoubleData Array has chanqued.
    /// </summary>
    event EventHandler DataLengthChanged;

    /// <summary>
    /// Called when some elements in DoubleActive are changed.
    /// </summary>
    event EventHandler DoubleActiveChanged;


  }  // IParameterizedObject
}
