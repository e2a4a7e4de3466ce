namespace Basics;

/// <summary>
/// This table contains the available unit names.
/// </summary>
public class UnitNames
{
	#region Constants
	/// <summary>
	/// Unit "Acentric factor".
	/// </summary>
	public const string AcentricFactor = "Acentric factor";

	/// <summary>
	/// Unit "Area".
	/// </summary>
	public const string Area = "Area";

	/// <summary>
	/// Unit "Color channel".
	/// </summary>
	public const string ColorChannel = "Color channel";

	/// <summary>
	/// Unit "Compressibility".
	/// </summary>
	public const string Compressibility = "Compressibility";

	/// <summary>
	/// Unit "Current".
	/// </summary>
	public const string Current = "Current";

	/// <summary>
	/// Unit "Dipole momentum".
	/// </summary>
	public const string DipoleMomentum = "Dipole momentum";

	/// <summary>
	/// Unit "Energy".
	/// </summary>
	public const string Energy = "Energy";

	/// <summary>
	/// Unit "Entropy".
	/// </summary>
	public const string Entropy = "Entropy";

	/// <summary>
	/// Unit "Force".
	/// </summary>
	public const string Force = "Force";

	/// <summary>
	/// Unit "Frequency".
	/// </summary>
	public const string Frequency = "Frequency";

	/// <summary>
	/// Unit "Information".
	/// </summary>
	public const string Information = "Information";

	/// <summary>
	/// Unit "Length".
	/// </summary>
	public const string Length = "Length";

	/// <summary>
	/// Unit "Luminous Intensity".
	/// </summary>
	public const string LuminousIntensity = "Luminous Intensity";

	/// <summary>
	/// Unit "Mass".
	/// </summary>
	public const string Mass = "Mass";

	/// <summary>
	/// Unit "Mass concentration".
	/// </summary>
	public const string MassConcentration = "Mass concentration";

	/// <summary>
	/// Unit "Mass density".
	/// </summary>
	public const string MassDensity = "Mass density";

	/// <summary>
	/// Unit "Mass density square".
	/// </summary>
	public const string MassDensitySquare = "Mass density square";

	/// <summary>
	/// Unit "Mass energy".
	/// </summary>
	public const string MassEnergy = "Mass energy";

	/// <summary>
	/// Unit "Mass entropy".
	/// </summary>
	public const string MassEntropy = "Mass entropy";

	/// <summary>
	/// Unit "Mass flow".
	/// </summary>
	public const string MassFlow = "Mass flow";

	/// <summary>
	/// Unit "Mass flux".
	/// </summary>
	public const string MassFlux = "Mass flux";

	/// <summary>
	/// Unit "Mass volume".
	/// </summary>
	public const string MassVolume = "Mass volume";

	/// <summary>
	/// Unit "Mass volume square".
	/// </summary>
	public const string MassVolumeSquare = "Mass volume square";

	/// <summary>
	/// Unit "Mol number".
	/// </summary>
	public const string Mol = "Mol number";

	/// <summary>
	/// Unit "Molar concentration".
	/// </summary>
	public const string MolarConcentration = "Molar concentration";

	/// <summary>
	/// Unit "Molar density".
	/// </summary>
	public const string MolarDensity = "Molar density";

	/// <summary>
	/// Unit "Molar density square".
	/// </summary>
	public const string MolarDensitySquare = "Molar density square";

	/// <summary>
	/// Unit "Molar energy".
	/// </summary>
	public const string MolarEnergy = "Molar energy";

	/// <summary>
	/// Unit "Molar entropy".
	/// </summary>
	public const string MolarEntropy = "Molar entropy";

	/// <summary>
	/// Unit "Molar flow".
	/// </summary>
	public const string MolarFlow = "Molar flow";

	/// <summary>
	/// Unit "Molar flux".
	/// </summary>
	public const string MolarFlux = "Molar flux";

	/// <summary>
	/// Unit "Molar mass".
	/// </summary>
	public const string MolarMass = "Molar mass";

	/// <summary>
	/// Unit "Molar volume".
	/// </summary>
	public const string MolarVolume = "Molar volume";

	/// <summary>
	/// Unit "Molar volume square".
	/// </summary>
	public const string MolarVolumeSquare = "Molar volume square";

	/// <summary>
	/// Unit "Absolute".
	/// </summary>
	public const string None = "Absolute";

	/// <summary>
	/// Unit "Cost function".
	/// </summary>
	public const string NoneCostFunction = "Cost function";

	/// <summary>
	/// Unit "Fraction".
	/// </summary>
	public const string NoneFraction = "Fraction";

	/// <summary>
	/// Unit "Inconvertible".
	/// </summary>
	public const string NoneSiOnly = "Inconvertible";

	/// <summary>
	/// Unit "Weight factor".
	/// </summary>
	public const string NoneWeightFactor = "Weight factor";

	/// <summary>
	/// Unit "Image pixels".
	/// </summary>
	public const string Pixel = "Image pixels";

	/// <summary>
	/// Unit "Power".
	/// </summary>
	public const string Power = "Power";

	/// <summary>
	/// Unit "Pressure".
	/// </summary>
	public const string Pressure = "Pressure";

	/// <summary>
	/// Unit "Pressure change".
	/// </summary>
	public const string PressureChange = "Pressure change";

	/// <summary>
	/// Unit "Pressure square".
	/// </summary>
	public const string PressureSquare = "Pressure square";

	/// <summary>
	/// Unit "Probability".
	/// </summary>
	public const string Probability = "Probability";

	/// <summary>
	/// Unit "Radiation absorbed dose".
	/// </summary>
	public const string RadiationAbsorbedDose = "Radiation absorbed dose  ";

	/// <summary>
	/// Unit "Radiation activity".
	/// </summary>
	public const string RadiationActivity = "Radiation activity";

	/// <summary>
	/// Unit "Radiation dose equivalent".
	/// </summary>
	public const string RadiationDoseEquivalent = "Radiation dose equivalent";

	/// <summary>
	/// Unit "Radiation exposure".
	/// </summary>
	public const string RadiationExposure = "Radiation exposure";

	/// <summary>
	/// Unit "Reciprocal pressure".
	/// </summary>
	public const string ReciprocalPressure = "Reciprocal pressure";

	/// <summary>
	/// Unit "Reciprocal temperature".
	/// </summary>
	public const string ReciprocalTemperature = "Reciprocal temperature";

	/// <summary>
	/// Unit "Reciprocal volume".
	/// </summary>
	public const string ReciprocalVolume = "Reciprocal volume";

	/// <summary>
	/// Unit "Reduced".
	/// </summary>
	public const string Reduced = "Reduced";

	/// <summary>
	/// Unit "Relative error".
	/// </summary>
	public const string RelativeError = "Relative error";

	/// <summary>
	/// Unit "Image resolution".
	/// </summary>
	public const string Resolution = "Image resolution";

	/// <summary>
	/// Unit "Standard volume".
	/// </summary>
	public const string StandardVolume = "Standard volume";

	/// <summary>
	/// Unit "Surface energy density".
	/// </summary>
	public const string SurfaceEnergyDensity = "Surface energy density";

	/// <summary>
	/// Unit "Temperature".
	/// </summary>
	public const string Temperature = "Temperature";

	/// <summary>
	/// Unit "Temperature difference per mass volume".
	/// </summary>
	public const string TemperaturePerMassVolume = "Temperature difference per mass volume";

	/// <summary>
	/// Unit "Temperature difference per molar volume".
	/// </summary>
	public const string TemperaturePerMolarVolume = "Temperature difference per molar volume";

	/// <summary>
	/// Unit "Temperature difference per pressure".
	/// </summary>
	public const string TemperaturePerPressure = "Temperature difference per pressure";

	/// <summary>
	/// Unit "Thermal conductivity".
	/// </summary>
	public const string ThermalConductivity = "Thermal conductivity";

	/// <summary>
	/// Unit "Time".
	/// </summary>
	public const string Time = "Time";

	/// <summary>
	/// Unit "Event time".
	/// </summary>
	public const string TimePerEvent = "Event time";

	/// <summary>
	/// Unit "Vapor-liquid-ratio".
	/// </summary>
	public const string VaporLiquidRatio = "Vapor-liquid-ratio";

	/// <summary>
	/// Unit "Velocity".
	/// </summary>
	public const string Velocity = "Velocity";

	/// <summary>
	/// Unit "Viscosity".
	/// </summary>
	public const string Viscosity = "Viscosity";

	/// <summary>
	/// Unit "Kinematic mass viscosity".
	/// </summary>
	public const string ViscosityKinematicMass = "Kinematic mass viscosity";

	/// <summary>
	/// Unit "Kinematic molar viscosity".
	/// </summary>
	public const string ViscosityKinematicMol = "Kinematic molar viscosity";

	/// <summary>
	/// Unit "Voltage".
	/// </summary>
	public const string Voltage = "Voltage";

	/// <summary>
	/// Unit "Volume".
	/// </summary>
	public const string Volume = "Volume";
	#endregion
}
