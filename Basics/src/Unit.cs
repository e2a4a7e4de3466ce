/*
 * Defines a unit of measure as an ordered array of casts for one quantity, each converting between
 * an SI value and one named scale, with one cast marked as the standard used for display and
 * parsing. The static constructor first validates a license and then builds every predefined unit
 * in a fixed order. Its casts often refer to earlier casts of the same unit or read multipliers of
 * units built before, so the blocks must keep their order. Static helpers format SI values as text
 * with a cast's short name, parse such text back to SI, find units by name or Guid, and build
 * product, fraction, square and cubic units by pairing linear casts. Instance members edit the
 * cast array through IUnitManager, keep the standard index consistent on insert and removal,
 * forward format changes, and serialize id, format, casts, quantity, standard index and origin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Guid = System.Guid;

namespace Basics
{

   /// <summary>
   /// General physical unit (no physical quntity, just count of units).
   /// </summary>
   [LicenseProvider(typeof(Basics.BaseLicenseProvider))]
   public class Unit : Basics.ObjectBase, IUnit, IRecurSerializable, ICloneable, IComparable, IUnitManager
   {

      /// <summary>
      /// Path manager for unit files.
      /// </summary>
      private static IPathManager _pathManager = null;

      /// <summary>
      /// Creates the path manager for unit files on the first read and returns that same object on
      /// every later read. The environment variable name and the two directory names are copied
      /// from UnitSystem.PathManager at that moment. Changes made there afterwards do not reach
      /// this object.
      /// </summary>
      public static IPathManager PathManager 
      {
         get 
         {
            if (_pathManager == null)
            {
               // Defaults used when UnitSystem.PathManager is not a PathManager instance.
               string nameOfEnvironmentVariable = "UnitPath";
               string nameOfDirEntrance = "Units";
               string nameOfDirSharedData = "Units";

               // The "as" cast gives null both for a null manager and for any other IPathManager
               // implementation, and in both cases the defaults above are kept.
               PathManager pm = UnitSystem.PathManager as PathManager;

               if (pm != null)
               {
                  nameOfEnvironmentVariable = pm.Name_EnvironmentVarariable;
                  nameOfDirEntrance = pm.Directory_EntryApplication;
                  nameOfDirSharedData = pm.Directory_Shared;
               }
               
               // The first argument names this manager "Unit". The other three are either the
               // defaults or the values copied from the system manager.
               _pathManager = new PathManager("Unit", nameOfEnvironmentVariable,
                  nameOfDirEntrance, nameOfDirSharedData);
            }
            return _pathManager; 
         }
      }

      /// <summary>
      /// Pressure of 1 atm (1.013 250 bar) (SI-value).
      /// </summary>
      public static readonly double p_SI_1atm;

      /// <summary>
      /// Thermodynamic ambient temperature (SI-value, K).
      /// </summary>
      /// <remarks>Default value = 298 K.</remarks>
      public static readonly double T_SI_ambient = 298.0;

      #region License

      /// <summary>
      /// Static constructor that validates the license and builds all predefined units.
      /// </summary>
      static Unit()
      {
         // LicenseManager.Validate throws a LicenseException when the provider grants no license.
         // A granted license must also carry this type's GUID string as its key. The throwaway
         // instance comes from the protected constructor, so it has no id and no casts. An
         // exception anywhere in this constructor reaches callers as a TypeInitializationException
         // on first use of Unit, and the static units stay unusable after that.
         License l = LicenseManager.Validate(typeof(Unit), new Unit());
         // string.CompareTo is culture-sensitive. Any key that does not compare equal to the GUID
         // text aborts type initialization.
         if (l.LicenseKey.CompareTo(typeof(Unit).GUID.ToString()) != 0)
            throw new Exception("License for 'Unit' was not granted.");

         // u is the working handle for every block: each block assigns a new unit to its static
         // field and to u at once, then appends casts through u. A unit field is null until its
         // block runs. That is why blocks that read other units (NoneRate, Power, Velocity,
         // Viscosity, ThermalConductivity, Resolution, MassFlow and the Square units) must stay
         // below the blocks they read.
         Unit u;

         // Scale prefixes are stored as casts of a unit built on UnitId.None, the same id None
         // uses below. ScaleCast looks a prefix up here by name or short name and copies its
         // multiplier. "kilo" gets 0.001 and "milli" gets 1000, so each multiplier counts prefixed
         // units per base unit. The unit is not listed in Predefined.
         ScaleFactor = u = new Unit(UnitId.None);
         u.Append("atto", "a", 1e+18);
         u.Append("femto", "f", 1e+15);
         u.Append("pico", "p", 1e+12);
         u.Append("nano", "n", 1e+09);
         u.Append("micro", "µ", 1e+06);
         u.Append("milli", "m", 1000.0);
         u.Append("centi", "c", 100.0);
         u.Append("kilo", "k", 0.001);
         u.Append("mega", "M", 1e-06);
         u.Append("giga", "G", 1e-09);
         u.Append("tera", "T", 1e-12);
         u.Append("peta", "P", 1e-15);
         u.Append("exa", "E", 1e-18);

         // A unit created without casts receives its id's SI cast at index 0 from the constructor,
         // and that cast stays the standard. Appends only add the percentage-style casts after it.
         None = u = new Unit(UnitId.None);
         u.Append("per cent", "%", 100.0);
         u.Append("per thousand", "‰", 1000.0);
         u.Append("parts per million", "ppm", 1e+06);
         u.Append("parts per billion", "ppb", 1e+09);

         // Only the SI cast is present, so setting Format here changes just that one cast.
         NoneSiOnly = u = new Unit(UnitId.NoneSiOnly);
         u.Format = "0.000";

         // Format "0" prints whole numbers. The unit still holds a double value; only its display
         // is rounded.
         NoneInteger = u = new Unit(UnitId.NoneInteger);
         u.Format = "0";

         // "g" is the .NET general numeric format, so the number of digits adapts to the value.
         NoneCostFunction = u = new Unit(UnitId.NoneCostFunction);
         u.Format = "g";

         NoneWeightFactor = u = new Unit(UnitId.NoneWeightFactor);
         u.Append("per cent", "%", 100.0);
         u.Append("per thousand", "‰", 1000.0);
         // The Format assignment runs after the appends, so it reaches the SI, "%" and "‰" casts
         // alike.
         u.Format = "0.00###";

         NoneFraction = u = new Unit(UnitId.NoneFraction);
         u.Append("per cent", "%", 100.0);
         u.Append("per thousand", "‰", 1000.0);
         // The indexer matches by name or short name, so "%" finds the "per cent" cast. Making it
         // the standard means a plain UnitStringFromSI(SI, NoneFraction) prints percent.
         u.Standard = u["%"];
         u.Format = "0.##";

         NoneRate = u = new Unit(UnitId.NoneRate);
         u.Append("per cent", "%", 100.0);
         u.Append("per thousand", "‰", 1000.0);
         // The cast passed in belongs to NoneFraction, not to this unit. The Standard setter
         // resolves it by short name, so "%" selects NoneRate's own "per cent" cast. NoneFraction
         // must therefore already exist.
         u.Standard = NoneFraction["%"];
         u.Format = "0.##";

         NoneGamma = u = new Unit(UnitId.NoneGamma);
         u.Append("per cent", "%", 100.0);
         u.Append("per thousand", "‰", 1000.0);
         u.Format = "0.00";

         // A four-argument Append names a reference cast. The reference is looked up by name or
         // short name among the casts appended so far, so it must be appended first: foot refers
         // to inch, and yard refers to foot. An unknown reference makes IndexOf return -1, and the
         // array access then throws.
         Length = u = new Unit(UnitId.Length);
         u.Append("Decimeter", "dm", 10.0);
         u.Append("Centimeter", "cm", 100.0);
         u.Append("Millimeter", "mm", 1000.0);
         u.Append("Micrometer", "µm", 1e+06);
         u.Append("Kilometer", "km", 0.001);
         u.Append("inch", "in", 39.37007874015748);
         // The multiplier is handed to UnitLinearCast together with the inch cast rather than
         // being taken against SI on its own.
         u.Append("foot", "ft", 0.08333333333333333, "inch");
         u.Append("yard", "yd", 0.3333333333333333, "foot");
         u.Append("British mile", "mi", 0.0006213699494966627);
         // Setting the unit Format overwrites the format of every cast already present. The
         // per-cast formats must therefore come after it: dm ends as "0.00", while km and mi keep
         // "0.0".
         u.Format = "0.0";
         u["dm"].Format = "0.00";
         u["cm"].Format = "0.0";
         u["mm"].Format = "0.0";
         u["in"].Format = "0.0";
         // Standard mm is used by every helper that formats or parses through the unit's standard,
         // for example UnitStringFromSI(SI, Length) and SI_FromUnitString for plain numbers.
         u.Standard = u["mm"];

         // Holds its own cast objects, separate from Length, so formats and standard can differ.
         // Its default Format is finer, and the SI cast keeps "0.00".
         LengthSmall = u = new Unit(UnitId.LengthSmall);
         u.Append("Centimeter", "cm", 100.0);
         u.Append("Millimeter", "mm", 1000.0);
         u.Append("Micrometer", "µm", 1e+06);
         u.Append("inch", "in", 39.37007874015748);
         u.Format = "0.00";
         u["cm"].Format = "0.0";
         u["mm"].Format = "0.0";
         u["in"].Format = "0.0";
         u.Standard = u["mm"];

         // No Format or Standard is set, so every cast keeps UnitCast.FormatDefault and the SI
         // cast stays the standard. Several casts refer to "pound", directly or through ounce. The
         // pound cast is read again by MassFlow and Viscosity, so it must keep that name.
         Mass = u = new Unit(UnitId.Mass);
         u.Append("kilo gram", "kg", 0.001);
         u.Append("milli gram", "mg", 1000.0);
         u.Append("carats", "ct", 5.0);
         u.Append("carats (brit)", "ct (UK)", 4.878048780487805);
         u.Append("pound", "lb", 0.002204622621848776);
         u.Append("ounce", "oz", 16.0, "pound");
         u.Append("dram", "dr", 16.0, "ounce");
         u.Append("ton", "t", 1e-06);
         u.Append("assay ton", "AT", 0.034285322453457674);
         u.Append("short ton (US)", "tn", 0.0005, "pound");
         u.Append("long ton (UK)", "t (UK)", 0.0004464285714285714, "pound");
         u.Append("stone", "stone", 0.07142857142857142, "pound");
         u.Append("grain", "gr", 7000.0, "pound");
         u.Append("kin (jap)", "kin", 0.7558578987150416, "pound");

         // Only pure multipliers against the SI cast, with the default format.
         Mol = u = new Unit(UnitId.Mol);
         u.Append("Millimol", "mmol", 1000.0);
         u.Append("Kilomol", "kmol", 0.001);

         Temperature = u = new Unit(UnitId.Temperature);
         // Celsius and Farenheit use the overload with a setoff, so their relation to SI has an
         // offset as well as a multiplier. Rankin has a multiplier only.
         u.Append("Celsius", "C", 1.0, -273.15);
         u.Append("Rankin", "R", 1.8);
         u.Append("Farenheit", "F", 1.8, -459.66999999999996);
         u.Format = "0.0";
         // This cast is appended after the Format assignment, so it keeps the format it was
         // created with rather than "0.0".
         u.Append(new UnitTransformationCast_Invers(u.Id.SI, 1000.0));

         // A single cast besides SI. The Format assignment follows the append, so both casts show
         // two decimals.
         ReciprocalTemperature = u = new Unit(UnitId.ReciprocalTemperature);
         u.Append("per Rankin", "1/R", 0.5555555555555556);
         u.Format = "0.00";

         // Casts chain through references: hour refers to minute, day to hour, week and year to
         // day. The minute cast must stay appended before hour, and hour before day.
         Time = u = new Unit(UnitId.Time);
         u.Append("millisecond", "ms", 1000.0);
         u.Append("minute", "min", 0.016666666666666666);
         u.Append("hour", "h", 0.016666666666666666, "minute");
         u.Append("day", "d", 0.041666666666666664, "hour");
         u.Append("week", "w", 0.14285714285714285, "day");
         u.Append("year (calendar)", "yr", 0.0027397260273972603, "day");

         // Same chain as Time, plus microseconds, with "ms" as the standard, so display and
         // plain-number parsing use milliseconds.
         TimePerEvent = u = new Unit(UnitId.TimePerEvent);
         u.Append("microsecond", "µs", 1e+06);
         u.Append("millisecond", "ms", 1000.0);
         u.Append("minute", "min", 0.016666666666666666);
         u.Append("hour", "h", 0.016666666666666666, "minute");
         u.Append("day", "d", 0.041666666666666664, "hour");
         u.Format = "0.0";
         u.Standard = u["ms"];

         LuminousIntensity = u = new Unit(UnitId.LuminousIntensity);
         u.Append("Hefner candle", "HK", 1.0869565217391304);

         // Plain multiplier casts against the SI cast with the default format and SI standard, as
         // in LuminousIntensity above.
         Current = u = new Unit(UnitId.Current);
         u.Append("milli Ampere", "mA", 1000.0);
         u.Append("micro Ampere", "µA", 1e+06);

         // The byte-based casts refer to "byte", while the bit-based casts are plain multipliers
         // against the SI cast.
         Information = u = new Unit(UnitId.Information);
         u.Append("byte", "B", 0.125);
         u.Append("kilo byte", "kB", 0.001, "byte");
         u.Append("mega byte", "MB", 1e-06, "byte");
         u.Append("giga byte", "GB", 1e-09, "byte");
         u.Append("tera byte", "TB", 1e-12, "byte");
         u.Append("kilo bit", "kb", 0.001);
         u.Append("mega bit", "Mb", 1e-06);
         u.Append("giga bit", "Gb", 1e-09);
         u.Format = "g";
         // The SI cast is found by the name of the id's SI cast. Its format is set after the
         // unit-wide "g", so only this cast prints whole numbers.
         u[u.Id.SI.Name].Format = "0";
         u["B"].Format = "0";
         u["kB"].Format = "0.0";
         u["MB"].Format = "0.00";
         // With "kB" as the standard, UnitStringFromSI(SI, Information) prints kilobytes with one
         // decimal.
         u.Standard = u["kB"];

         // The multipliers of "Btu", "cal" and "Wh" are read later by Power, SurfaceEnergyDensity
         // and ThermalConductivity. Editing these values changes those units too, but only as long
         // as this block stays before them.
         Energy = u = new Unit(UnitId.Energy);
         u.Append("kilo Joule", "kJ", 0.001);
         u.Append("Watt hour", "Wh", 0.0002777777777777778);
         u.Append("erg", "erg", 1e+07);
         u.Append("calorie", "cal", 0.23884589662749595);
         u.Append("British thermal unit", "Btu", 0.0009478171203133172);

         Force = u = new Unit(UnitId.Force);
         u.Append("kilo-Newton", "kN", 0.001);
         u.Append("gram force", "gf", 101.971621);
         u.Append("dyne (gram cm/s²)", "dyne", 100000.0);
         // The reference is given by full name, "gram force". IndexOf compares against both Name
         // and ShortName, so either form finds the cast.
         u.Append("pound force", "lbf", 0.002204622621848776, "gram force");

         Entropy = u = new Unit(UnitId.Entropy);
         u.Append("kilo Joule per K", "kJ/K", 0.001);
         u.Append("Watt hour per K", "Wh/K", 0.0002777777777777778);
         u.Append("erg per K", "erg/K", 1e+07);
         u.Append("calorie per K", "cal/K", 0.23884589662749595);
         u.Append("British thermal unit per K", "Btu/K", 0.0009478171203133172);

         // "mrad" refers to the "rad" cast by short name, so rad must be appended first. The
         // remaining casts are plain multipliers.
         Angle = u = new Unit(UnitId.Angle);
         u.Append("radians", "rad", 0.017453292519943295);
         u.Append("milliradians", "mrad", 1000.0, "rad");
         u.Append("arcminute", "'", 60.0);
         u.Append("arcsecond", "\"", 3600.0);
         u.Append("quadrant", "quad", 0.06666666666666667);

         // Casts from ft² on are defined through references by short name: ft² to in², yd² and
         // square to ft², acre to yd². The standard is cm².
         Area = u = new Unit(UnitId.Area);
         u.Append("square kilometer", "km²", 1e-06);
         u.Append("hectar", "h", 0.0001);
         u.Append("are", "a", 0.01);
         u.Append("square centimeter", "cm²", 10000.0);
         u.Append("square millimeter", "mm²", 1e+06);
         u.Append("square inch", "in²", 1550.0031000062002);
         u.Append("Square food", "ft²", 0.006944444444444444, "in²");
         u.Append("Square yard", "yd²", 0.1111111111111111, "ft²");
         u.Append("acre", "acre", 0.00020661157024793388, "yd²");
         u.Append("square", "square", 0.01, "ft²");
         u.Standard = u["cm²"];

         // Volume and StandardVolume get the same cast list but are separate objects. Changing a
         // format or the standard of one leaves the other as it is.
         Volume = u = new Unit(UnitId.Volume);
         u.Append("cubic cm", "cm³", 1e+06);
         u.Append("liter", "l", 1000.0);
         u.Append("cubic inch", "in³", 61023.74409473229);
         u.Append("cubic foot", "ft³", 0.0005787037037037037, "in³");
         u.Append("gallon (UK)", "gal UK", 0.003604649926311944, "in³");
         u.Append("gallon (US)", "gal", 0.004329004329004329, "in³");
         u.Append("barrel", "barrel", 0.031746031746031744, "gal");
         u.Append("quart", "qt", 4.0, "gal");
         u.Append("pint", "pt", 8.0, "gal");
         u.Append("cup", "cu", 16.0, "gal");
         u.Append("gill", "gill", 32.0, "gal");
         u.Append("once (fluid)", "oz fl", 128.0, "gal");
         u.Append("dram (fluid)", "dr fl", 1024.0, "gal");

         StandardVolume = u = new Unit(UnitId.StandardVolume);
         u.Append("cubic cm", "cm³", 1e+06);
         u.Append("liter", "l", 1000.0);
         u.Append("cubic inch", "in³", 61023.74409473229);
         u.Append("cubic foot", "ft³", 0.0005787037037037037, "in³");
         u.Append("gallon (UK)", "gal UK", 0.003604649926311944, "in³");
         u.Append("gallon (US)", "gal", 0.004329004329004329, "in³");
         u.Append("barrel", "barrel", 0.031746031746031744, "gal");
         u.Append("quart", "qt", 4.0, "gal");
         u.Append("pint", "pt", 8.0, "gal");
         u.Append("cup", "cu", 16.0, "gal");
         u.Append("gill", "gill", 32.0, "gal");
         u.Append("once (fluid)", "oz fl", 128.0, "gal");
         u.Append("dram (fluid)", "dr fl", 1024.0, "gal");

         ReciprocalVolume = u = new Unit(UnitId.ReciprocalVolume);
         u.Append("per cubic cm", "1/cm³", 1e-06);
         u.Append("per liter", "1/l", 0.001);
         u.Append("per cubic inch", "1/in³", 1.6387064e-05);
         u.Append("per cubic foot", "1/ft³", 1728.0, "1/in³");
         u.Format = "0.00";

         // The absolute pressure casts come first because the gauge casts below read their FromSI
         // results.
         Pressure = u = new Unit(UnitId.Pressure);
         u.Append("kilo Pascal", "kPa", 0.001);
         u.Append("mega Pascal", "MPa", 1e-06);
         u.Append("kilogram per square centimeter", "kg/cm²", 1.0197162129779282e-05);
         u.Append("kilogram per square millimeter", "kg/mm²", 1.0197162129779283e-07);
         u.Append("atmosphere", "atm", 9.869232667160129e-06);
         u.Append("bar", "bar", 1e-05);
         u.Append("millibar", "mbar", 0.01);
         u.Append("torr", "torr", 0.007500616827044659);
         u.Append("millimeters of mercury", "mmHg", 1.0, "torr");
         u.Append("pounds per square inch", "psi", 0.00014503773773020924);
         u.Append("inches of water", "inH2O", 0.004014630759755623);
         // The SI value of one atmosphere, taken from the atm cast just appended. It feeds the
         // setoffs of the gauge casts.
         double atmSI = u["atm"].ToSI(1.0);
         // Each gauge cast has the same multiplier as its absolute cast, and a setoff equal to
         // minus one atmosphere expressed in that cast. The two casts therefore differ by one
         // atmosphere.
         u.Append("kilo Pascal gauge", "kPa g", 0.001, -u["kPa"].FromSI(atmSI));
         u.Append("mega Pascal gauge", "MPa g", 1e-06, -u["MPa"].FromSI(atmSI));
         // One atmosphere expressed in atm is exactly 1, so the setoff is written directly as -1.0
         // instead of going through FromSI.
         u.Append("atmosphere gauge", "atm g", 9.869232667160129e-06, -1.0);
         u.Append("bar gauge", "bar g", 1e-05, -u["bar"].FromSI(atmSI));
         u.Append("pounds per square inch gauge", "psi g", 0.00014503773773020924, -u["psi"].FromSI(atmSI));
         // Setting the standard to kPa affects display and the parsing of plain numbers only. The
         // SI cast stays at index 0.
         u.Standard = u["kPa"];
         // The logarithmic casts are appended last, after the standard is chosen, so later
         // index-based lookups of the linear casts are unaffected.
         u.Append(new UnitTransformationCast_Log(u.Id.SI));
         u.Append(new UnitTransformationCast_Ln(u.Id.SI));

         // PressureSquare is built from every pair of Pressure's linear casts: only-standard mode
         // is off, setoffs are not ignored, and similar casts are dropped after the first. It
         // takes the casts Pressure has at this moment. Casts appended to Pressure later do not
         // appear in it.
         PressureSquare = ProductUnit(UnitId.PressureSquare, Pressure, Pressure, false, false, true);

         // Its multipliers are literals and are not derived from Pressure, so editing Pressure
         // casts does not update this unit.
         ReciprocalPressure = u = new Unit(UnitId.ReciprocalPressure);
         u.Append("per kilo Pascal", "1/kPa", 1000.0);
         u.Append("per mega Pascal", "1/MPa", 1e+06);
         u.Append("per atmosphere", "1/atm", 101325.0);
         u.Append("per bar", "1/bar", 100000.0);
         u.Append("per millibar", "1/mbar", 100.0);
         u.Append("per pounds per square inch", "1/psi", 6894.75729316836);
         u.Append("per torr", "1/torr", 133.322368421);
         u.Append("per millimeters of mercury", "1/mmHg", 133.322368421);
         u.Append("per inches of water", "1/in H2O", 249.08891);
         u.Standard = u["1/kPa"];

         Voltage = u = new Unit(UnitId.Voltage);
         u.Append("milli Volt", "mV", 1000.0);
         u.Append("micro Volt", "µV", 1e+06);
         u.Append("kilo Volt", "kV", 0.001);

         Frequency = u = new Unit(UnitId.Frequency);
         u.Append("kilo Hertz", "kHz", 0.001);
         u.Append("mega Hertz", "MHz", 1e-06);
         u.Append("giga Hertz", "GHz", 1e-09);

         // Per-cast formats are set without a unit-wide Format, so the SI and ppm casts keep the
         // default format.
         Opacity = u = new Unit(UnitId.Opacity);
         u.Append("per cent", "%", 100.0);
         u.Append("per thousand", "‰", 1000.0);
         u.Append("parts per million", "ppm", 1e+06);
         u["%"].Format = "0.0";
         u["‰"].Format = "0.0";
         u.Standard = u["%"];

         // Mixes plain multipliers with two derived ones, so Energy must already exist.
         Power = u = new Unit(UnitId.Power);
         u.Append("milli Watt", "mW", 1000.0);
         u.Append("kilo Watt", "kW", 0.001);
         u.Append("mega Watt", "MV", 1e-06);
         u.Append("horsepower", "HP", 0.0013410220895950283);
         // The multiplier is the ratio of Energy's Btu and Wh multipliers. With the values above
         // this is 0.0009478171203133172 / 0.0002777777777777778 ≈ 3.4121.
         u.Append("British thermal units per hour", "Btu/h",
            (Energy["Btu"] as IUnitLinearCast).Multiplier / (Energy["Wh"] as IUnitLinearCast).Multiplier);
         // Defined against the "HP" cast appended two lines above, so its final scale follows from
         // horsepower.
         u.Append("foot pound per second", "lb ft/s", 550.0, "HP");

         Velocity = u = new Unit(UnitId.Velocity);
         u.Append("meter per minute", "m/min", 60.0);
         u.Append("Kilometer per s", "km/s", 0.001);
         u.Append("Kilometer per hour", "km/h", 3600.0, "km/s");
         // 3600 times the British mile multiplier of Length, that is 3600 × 0.0006213699494966627
         // ≈ 2.2369. It reads Length, which was built earlier.
         u.Append("miles per hour", "mi/h", 3600.0 * (Length["mi"] as IUnitLinearCast).Multiplier);

         DipoleMomentum = u = new Unit(UnitId.DipoleMomentum);
         u.Append("Franklin centimeters", "Fr cm", 2.9979254355985657e+11);
         u.Append("debye", "D", 1e+18, "Fr cm");

         // "kg/(m s)" and "Pa s" both carry multiplier 1.0, like the SI cast. With
         // SuppressSimilarUnits, product or fraction units built from Viscosity would keep only
         // the first of such casts.
         Viscosity = u = new Unit(UnitId.Viscosity);
         u.Append("Kilogram per meter and second", "kg/(m s)", 1.0);
         u.Append("Pascal second", "Pa s", 1.0);
         u.Append("Milli Pascal second", "mPa s", 1000.0);
         u.Append("Micro Pascal second", "µPa s", 1e+06);
         u.Append("Poise", "P", 10.0);
         // ScaleCast builds "centi Poise" with short name "cP" from ScaleFactor's "centi"
         // multiplier of 100, with the Poise cast as reference. The "micro" call likewise gives
         // "µP".
         u.Append(ScaleCast(u["P"] as IUnitLinearCast, "centi"));
         u.Append(ScaleCast(u["P"] as IUnitLinearCast, "micro"));
         // Reads the Multiplier of Mass "lb" and Length "ft". The ft cast was created with a
         // reference to inch, so its value comes from whatever UnitLinearCast.Multiplier reports
         // for a referenced cast.
         u.Append("Pound per foot and second", "lb/(ft s)",
            1000.0 * (Mass["lb"] as IUnitLinearCast).Multiplier / (Length["ft"] as IUnitLinearCast).Multiplier);

         // Cached once for the kinematic viscosity and thermal conductivity casts below.
         double inch = (Length["in"] as IUnitLinearCast).Multiplier;
         double foot = (Length["ft"] as IUnitLinearCast).Multiplier;

         ViscosityKinematicMass = u = new Unit(UnitId.ViscosityKinematicMass);
         u.Append("Square centimeter per second", "cm²/s", 10000.0);
         u.Append("Stokes", "St", 10000.0);
         u.Append(ScaleCast(u["St"] as IUnitLinearCast, "centi"));
         // inch × inch = 39.37007874015748² ≈ 1550.0031, the same value Area uses for its "in²"
         // cast.
         u.Append("Square inch per second", "in²/s", inch * inch);
         // The per-minute and per-hour casts refer to the per-second cast by short name, so they
         // must follow it.
         u.Append("Square inch per minute", "in²/min", 60.0, "in²/s");
         u.Append("Square inch per hour", "in²/h", 3600.0, "in²/s");
         u.Append("Square foot per second", "ft²/s", foot * foot);
         u.Append("Square foot per minute", "ft²/min", 60.0, "ft²/s");
         u.Append("Square foot per hour", "ft²/h", 3600.0, "ft²/s");

         ViscosityKinematicMol = u = new Unit(UnitId.ViscosityKinematicMol);
         u.Append("square centimeter grams per second and mol", "cm g/(m s)", 100.0);

         // Read from Energy once. SurfaceEnergyDensity and ThermalConductivity both use these
         // locals.
         double btu = (Energy["Btu"] as IUnitLinearCast).Multiplier;
         double cal = (Energy["cal"] as IUnitLinearCast).Multiplier;
         double wh = (Energy["Wh"] as IUnitLinearCast).Multiplier;

         SurfaceEnergyDensity = u = new Unit(UnitId.SurfaceEnergyDensity);
         u.Append("Joule per square centimeter", "J/cm²", 0.0001);
         u.Append("Newton per meter", "N/m", 1.0);
         u.Append("Newton per centimeter", "N/cm", 0.01);
         u.Append("dyne per meter", "dyn/m", 100000.0);
         u.Append("erg per square meter", "erg/m²", 1e+07);
         u.Append("erg per square centimeter", "erg/cm²", 1000.0);
         u.Append("Calories per square meter", "cal/m²", cal);
         // Refers to "cal/m²" by short name, so it must be appended after that cast.
         u.Append("Calories per square centimeter", "cal/cm²", 0.0001, "cal/m²");
         u.Append("Watt hours per square meter", "Wh/m²", wh);
         u.Append("British thermal units per square meter", "Btu/m²", btu);

         ThermalConductivity = u = new Unit(UnitId.ThermalConductivity);
         // All four multipliers are derived from the Energy locals and the foot multiplier.
         // "Btu/(h ft F)" is the "Btu/(h ft K)" value divided by 1.8, and "Btu in/(h ft² F)" is
         // that result times 12.
         u.Append("Calories per second, meter and Kelvin", "cal/(s m K)", cal / wh / 3600.0);
         u.Append("British thermal units per hour, food and Kelvin", "Btu/(h ft K)", btu / wh / foot);
         u.Append("British thermal units per hour, food and Farenheit", "Btu/(h ft F)", btu / wh / foot / 1.8);
         u.Append("British thermal units inch per hour, square food and Farenheit", "Btu in/(h ft² F)", btu / wh / foot / 1.8 * 12.0);

         // Assigned without u, so AcentricFactor holds only its SI cast with the default format.
         AcentricFactor = new Unit(UnitId.AcentricFactor);

         ColorChannel = u = new Unit(UnitId.ColorChannel);
         u.Append("per cent color", "%", 100.0);
         u.Append("per thousand color", "‰", 1000.0);
         // A logarithmic cast added through the constructor form that takes a name and a short
         // name. The numeric arguments are passed as given.
         u.Append(new UnitTransformationCast_Log("optical density", "OD", -1.0, 1.0, u.Id.SI));
         u.Append("per 4 bit channel", "(4 bpch)", 15.0);
         u.Append("per 8 bit channel", "(8 bpch)", 255.0);
         u.Append("per 16 bit channel", "(16 bpch)", 65535.0);
         u.Append("per 24 bit channel", "(24 bpch)", 1.6777215e+07);
         u.Append("per 32 bit channel", "(32 bpch)", 4.294967295e+09);
         // The unit-wide "0" is applied first. The SI, "%", "‰" and "OD" casts then get finer
         // formats, while the bit-depth casts keep "0".
         u.Format = "0";
         // Sets the format through the id's SI cast instead of the unit indexer.
         u.Id.SI.Format = "0.000";
         u["%"].Format = "0.0";
         u["‰"].Format = "0.0";
         u["OD"].Format = "0.000";
         u.Standard = u["%"];

         // "dpcm" and "dpmm" refer to "Dots per meter" by full name. The three
         // UnitCast_LengthResolution casts are built from Length casts, so Length must already
         // exist.
         Resolution = u = new Unit(UnitId.Resolution);
         u.Append("Dots per meter", "dpm", 39.37007874015748);
         u.Append("Dots per centimeter", "dpcm", 0.01, "Dots per meter");
         u.Append("Dots per millimeter", "dpmm", 0.001, "Dots per meter");
         u.Format = "0";
         // These casts come after the Format assignment, so they keep their own formats.
         u.Append(new UnitCast_LengthResolution(Length["cm"]));
         u.Append(new UnitCast_LengthResolution(Length["mm"]));
         u.Append(new UnitCast_LengthResolution(Length["µm"]));

         Pixel = u = new Unit(UnitId.Pixel);
         u.Append("kilo pixel", "kpix", 0.001);
         u.Append("mega pixel", "Mpix", 1e-06);
         u.Append("giga pixel", "Gpix", 1e-09);
         u.Format = "0";
         u["kpix"].Format = "0.0";
         u["Mpix"].Format = "0.00";
         // kpix as the standard makes default display use one-decimal kilopixels.
         u.Standard = u["kpix"];

         PixelSiOnly = u = new Unit(UnitId.PixelSiOnly);
         u.Format = "0";

         // The only extra cast uses the bare short name "k", so u["k"] finds it.
         PixelLocation = u = new Unit(UnitId.PixelLocation);
         u.Append("kilo pixel", "k", 0.001);
         u.Format = "0.#";
         u["k"].Format = "0.##";

         PixelSmall = u = new Unit(UnitId.PixelSmall);
         u.Append("milli pixel", "mpix", 1000.0);
         u.Format = "0.0";
         // Only "mpix" is appended, so "pix" must be the name or short name of the id's SI cast.
         // Otherwise the indexer reports a missing cast.
         u["pix"].Format = "0.00";
         u["mpix"].Format = "0.0";
         u.Standard = u["pix"];

         CounterIndex = u = new Unit(UnitId.CounterIndex);
         u.Format = "0";

         // Logarithmic casts are appended before the standard and format are set. The unit-wide
         // "0.0" therefore reaches them as well.
         RelativeError = u = new Unit(UnitId.RelativeError);
         u.Append("per cent", "%", 100.0);
         u.Append("per thousand", "‰", 1000.0);
         u.Append("parts per million", "ppm", 1e+06);
         u.Append("parts per billion", "ppb", 1e+09);
         u.Append("parts per trillion", "ppt", 1e+12);
         u.Append(new UnitTransformationCast_Log(u.Id.SI));
         u.Append(new UnitTransformationCast_Ln(u.Id.SI));
         u.Standard = u["%"];
         u.Format = "0.0";

         // Same pattern as RelativeArea below: SI, percent and a log cast. The cast format "0.0"
         // for "%" is set after the unit-wide "0.00", so the per-cast value wins.
         RelativeLength = u = new Unit(UnitId.RelativeLength);
         u.Append("per cent", "%", 100.0);
         u.Append(new UnitTransformationCast_Log(u.Id.SI));
         u.Standard = u["%"];
         u.Format = "0.00";
         u["%"].Format = "0.0";

         RelativeArea = u = new Unit(UnitId.RelativeArea);
         u.Append("per cent", "%", 100.0);
         u.Append(new UnitTransformationCast_Log(u.Id.SI));
         u.Standard = u["%"];
         u.Format = "0.00";
         u["%"].Format = "0.0";

         RelativeValue = u = new Unit(UnitId.RelativeValue);
         u.Append("per cent", "%", 100.0);
         u.Standard = u["%"];
         u.Format = "0.00";
         u["%"].Format = "0.0";

         // Standard "%" with the default format; no Format is assigned.
         Probability = u = new Unit(UnitId.Probability);
         u.Append("per cent", "%", 100.0);
         u.Append("per thousand", "‰", 1000.0);
         u.Append("parts per million", "ppm", 1e+06);
         u.Append("parts per billion", "ppb", 1e+09);
         u.Standard = u["%"];

         // VaporLiquidRatio and Compressibility keep the SI cast as the standard and use the
         // default format.
         VaporLiquidRatio = u = new Unit(UnitId.VaporLiquidRatio);
         u.Append("per cent", "%", 100.0);
         u.Append("per thousand", "‰", 1000.0);
         u.Append("parts per million", "ppm", 1e+06);
         u.Append("parts per billion", "ppb", 1e+09);

         Compressibility = u = new Unit(UnitId.Compressibility);
         u.Append("per cent", "%", 100.0);
         u.Append("per thousand", "‰", 1000.0);

         // "dps" has multiplier 1.0, so it scales like the SI cast.
         RadiationActivity = u = new Unit(UnitId.RadiationActivity);
         u.Append("disintegration per second", "dps", 1.0);
         u.Append("Curie", "Ci", 2.7027027027027027e-11);

         // The Rad casts refer to "rad" by short name. This "rad" belongs to this unit and is
         // separate from Angle's "rad".
         RadiationAbsorbedDose = u = new Unit(UnitId.RadiationAbsorbedDose);
         u.Append("centi Gray", "cGy", 100.0);
         u.Append("milli Gray", "mGy", 1000.0);
         u.Append("micro Gray", "µGy", 1e+06);
         u.Append("kilo Gray", "kGy", 0.001);
         u.Append("Joule per kilogram", "J/kg", 1.0);
         u.Append("Rad", "rad", 100.0);
         u.Append("centi Rad", "crad", 100.0, "rad");
         u.Append("milli Rad", "mrad", 1000.0, "rad");
         u.Append("micro Rad", "µrad", 1e+06, "rad");
         u.Standard = u["cGy"];

         // The Rem-based casts refer to the "Rem" cast by its full name.
         RadiationDoseEquivalent = u = new Unit(UnitId.RadiationDoseEquivalent);
         u.Append("milli Sievert", "mSv", 1000.0);
         u.Append("micro Sievert", "µSv", 1e+06);
         u.Append("nano Sievert", "nSv", 1e+09);
         u.Append("Rem", "rem", 100.0);
         u.Append("milli Rem", "mrem", 1000.0, "Rem");
         u.Append("micro Rem", "µrem", 1e+06, "Rem");
         u.Append("kilo Rem", "krem", 0.001, "Rem");

         RadiationExposure = u = new Unit(UnitId.RadiationExposure);
         u.Append("Coulomb per kg", "C/kg", 3875.9689922480625);
         u.Append("milli Röntgen", "mR", 1000.0);
         u.Append("micro Röntgen", "µR", 1e+06);
         u.Append("kilo Röntgen", "kR", 0.001);

         // Same ratio casts as MassConcentration. Neither sets a standard, so both display in the
         // SI cast.
         MolarConcentration = u = new Unit(UnitId.MolarConcentration);
         u.Append("per cent", "%", 100.0);
         u.Append("per thousand", "‰", 1000.0);
         u.Append("parts per million", "ppm", 1e+06);
         u.Append("parts per billion", "ppb", 1e+09);
         u.Append("parts per trillion", "ppt", 1e+12);

         MassConcentration = u = new Unit(UnitId.MassConcentration);
         u.Append("per cent", "%", 100.0);
         u.Append("per thousand", "‰", 1000.0);
         u.Append("parts per million", "ppm", 1e+06);
         u.Append("parts per billion", "ppb", 1e+09);
         u.Append("parts per trillion", "ppt", 1e+12);

         // Per-cubic-foot and per-gallon casts refer to "mol/in³", which must be appended before
         // them. The standard is mol/l.
         MolarDensity = u = new Unit(UnitId.MolarDensity);
         u.Append("mol per cubic centimeter", "mol/cm³", 1e-06);
         u.Append("mol per liter", "mol/l", 0.001);
         u.Append("mol per milliliter", "mol/ml", 1e-06);
         u.Append("kilomol per liter", "kmol/l", 1e-06);
         u.Append("kilomol per cubic meter", "kmol/m³", 0.001);
         u.Append("mol per cubic inch", "mol/in³", 1.6387064e-05);
         u.Append("mol per cubic foot", "mol/ft³", 1728.0, "mol/in³");
         u.Append("mol per gallon (US)", "mol/gal", 231.0, "mol/in³");
         u.Append("mol per gallon (UK)", "mol/gal UK", 277.41945, "mol/in³");
         u.Append(new UnitTransformationCast_Log(u.Id.SI));
         u.Append(new UnitTransformationCast_Ln(u.Id.SI));
         u.Standard = u["mol/l"];

         // Built like PressureSquare, from every pair of MolarDensity's linear casts with similar
         // products dropped, so MolarDensity must be complete here.
         MolarDensitySquare = ProductUnit(UnitId.MolarDensitySquare, MolarDensity, MolarDensity, false, false, true);

         // The pound casts chain through "g/in³" and then "lb/in³". The standard is g/l.
         MassDensity = u = new Unit(UnitId.MassDensity);
         u.Append("gram per cubic centimeter", "g/cm³", 1e-06);
         u.Append("gram per liter", "g/l", 0.001);
         u.Append("gram per milliliter", "g/ml", 1e-06);
         u.Append("milligram per cubic meter", "mg/m³", 1000.0);
         u.Append("microgram per cubic meter", "µg/m³", 1e+06);
         u.Append("kilogram per liter", "kg/l", 1e-06);
         u.Append("kilogram per cubic meter", "kg/m³", 0.001);
         u.Append("gram per cubic inch", "g/in³", 1.6387064e-05);
         u.Append("pound per cubic inch", "lb/in³", 0.002204622621848776, "g/in³");
         u.Append("pound per cubic foot", "lb/ft³", 1728.0, "lb/in³");
         u.Append("pound per gallon (US)", "lb/gal", 231.0, "lb/in³");
         u.Append("pound per gallon (UK)", "lb/gal UK", 277.41945, "lb/in³");
         u.Append(new UnitTransformationCast_Log(u.Id.SI));
         u.Append(new UnitTransformationCast_Ln(u.Id.SI));
         u.Standard = u["g/l"];

         // Same construction as MolarDensitySquare, over MassDensity.
         MassDensitySquare = ProductUnit(UnitId.MassDensitySquare, MassDensity, MassDensity, false, false, true);

         // Imperial casts refer to "in³/mol". MolarVolumeSquare below squares the state of this
         // unit as it is at that point.
         MolarVolume = u = new Unit(UnitId.MolarVolume);
         u.Append("cubic centimeter per mol", "cm³/mol", 1e+06);
         u.Append("liter per mol", "l/mol", 1000.0);
         u.Append("milliliter per mol", "ml/mol", 1e+06);
         u.Append("per kilomol liter", "l/kmol", 1e+06);
         u.Append("per kilomol cubic meter", "m³/kmol", 1000.0);
         u.Append("cubic inch per mol", "in³/mol", 61023.74409473229);
         u.Append("cubic foot per mol", "ft³/mol", 0.0005787037037037037, "in³/mol");
         u.Append("gallon (US) per mol", "gal/mol", 0.004329004329004329, "in³/mol");
         u.Append("gallon (UK) per mol", "gal UK/mol", 0.003604649926311944, "in³/mol");
         u.Append(new UnitTransformationCast_Log(u.Id.SI));
         u.Append(new UnitTransformationCast_Ln(u.Id.SI));
         u.Standard = u["l/mol"];

         MolarVolumeSquare = ProductUnit(UnitId.MolarVolumeSquare, MolarVolume, MolarVolume, false, false, true);

         // "in³/lb" refers to "in³/g", and the foot and gallon casts refer to "in³/lb", so the
         // order of these appends matters.
         MassVolume = u = new Unit(UnitId.MassVolume);
         u.Append("cubic centimeter per gram", "cm³/g", 1e+06);
         u.Append("liter per gram", "l/g", 1000.0);
         u.Append("milliliter per gram", "ml/g", 1e+06);
         u.Append("liter per kilogram", "l/kg", 1e+06);
         u.Append("cubic meter per kilogram", "m³/kg", 1000.0);
         u.Append("cubic inch per gram", "in³/g", 61023.74409473229);
         u.Append("cubic inch per pound", "in³/lb", 453.59237, "in³/g");
         u.Append("cubic foot per pound", "ft³/lb", 0.0005787037037037037, "in³/lb");
         u.Append("gallon (US) per pound", "gal/lb", 0.004329004329004329, "in³/lb");
         u.Append("gallon (UK) per pound", "gal UK/lb", 0.003604649926311944, "in³/lb");
         u.Append(new UnitTransformationCast_Log(u.Id.SI));
         u.Append(new UnitTransformationCast_Ln(u.Id.SI));
         u.Standard = u["l/kg"];

         MassVolumeSquare = ProductUnit(UnitId.MassVolumeSquare, MassVolume, MassVolume, false, false, true);

         MolarEntropy = u = new Unit(UnitId.MolarEntropy);
         u.Append("Joule per kilomol and Kelvin", "J/(kmol K)", 1000.0);
         u.Append("kilo-Joule per mol and Kelvin", "kJ/(mol K)", 0.001);
         u.Append("mega-Joule per mol and Kelvin", "MJ/(mol K)", 1e-06);
         u.Append("tera-Joule per mol and Kelvin", "TJ/(mol K)", 1e-09);
         u.Append("Joule per mol and Rankin", "J/(mol R)", 0.5555555555555556);
         u.Append("Joule per mol and Rankin", "kJ/(mol R)", 0.0005555555555555556);

         MassEntropy = u = new Unit(UnitId.MassEntropy);
         u.Append("Joule per kilogram and Kelvin", "J/(kg K)", 1000.0);
         u.Append("kilo-Joule per gram and Kelvin", "kJ/(g K)", 0.001);
         u.Append("mega-Joule per gram and Kelvin", "MJ/(g K)", 1e-06);
         u.Append("Joule per pound and Kelvin", "J/(lb K)", 453.59237);
         u.Append("Joule per pound and Rankin", "J/(lb R)", 251.9957611111111);
         u.Append("kilo-Joule per pound and Rankin", "kJ/(lb R)", 0.2519957611111111);

         // Standard kJ/mol, otherwise plain multiplier casts.
         MolarEnergy = u = new Unit(UnitId.MolarEnergy);
         u.Append("Joule per kilomol", "J/kmol", 1000.0);
         u.Append("kilo-Joule per mol", "kJ/mol", 0.001);
         u.Append("mega-Joule per mol", "MJ/mol", 1e-06);
         u.Append("tera-Joule per mol", "TJ/mol", 1e-09);
         u.Standard = u["kJ/mol"];

         MassEnergy = u = new Unit(UnitId.MassEnergy);
         u.Append("Joule per kilogram", "J/kg", 1000.0);
         u.Append("kilo-Joule per gram", "kJ/g", 0.001);
         u.Append("mega-Joule per gram", "MJ/g", 1e-06);
         u.Append("Joule per pound", "J/lb", 453.59237);
         u.Append("Watt hour per gram", "Wh/g", 0.0002777777777777778);
         u.Append("calorie per gram", "cal/g", 0.23884589662749595);
         u.Append("British thermal unit per gram", "Btu/g", 0.0009478171203133172);
         u.Append("British thermal unit per pound", "Btu/lb", 0.4299226139294927);

         MolarFlow = u = new Unit(UnitId.MolarFlow);
         u.Append("kilomol per second", "kmol/s", 0.001);
         u.Append("millimol per second", "mmol/s", 1000.0);
         u.Append("mol per minute", "mol/min", 60.0);
         u.Append("kilomol per minute", "kmol/min", 0.06);

         // The pound-based casts start from Mass's "pound" multiplier, looked up by full name. The
         // per-minute and per-hour casts then refer to "lb/s".
         MassFlow = u = new Unit(UnitId.MassFlow);
         u.Append("gram per minute", "g/min", 60.0);
         u.Append("milligram per second", "mg/s", 1000.0);
         u.Append("kilogram per second", "kg/s", 0.001);
         u.Append("kilogram per minute", "kg/min", 0.06);
         u.Append("kilogram per hour", "kg/h", 3.6);
         u.Append("ton per minute", "t/min", 6e-05);
         u.Append("ton per hour", "t/h", 0.0036);
         u.Append("pound per second", "lb/s", (Mass["pound"] as IUnitLinearCast).Multiplier);
         u.Append("pound per minute", "lb/min", 60.0, "lb/s");
         u.Append("pound per hour", "lb/h", 3600.0, "lb/s");

         MolarFlux = u = new Unit(UnitId.MolarFlux);
         u.Append("kilomol per second and square meter", "kmol/(s m²)", 0.001);
         u.Append("millimol per second and square meter", "mmol/(s m²)", 1000.0);

         MassFlux = u = new Unit(UnitId.MassFlux);
         u.Append("kilogram per second and square meter", "kg/(s m²)", 0.001);
         u.Append("milligram per second and square meter", "mg/(s m²)", 1000.0);

         MolarMass = u = new Unit(UnitId.MolarMass);
         u.Append("kilogram per mol", "kg/mol", 0.001);
         u.Append("milligram per mol", "mg/mol", 1000.0);
         u.Append("gram per millimol", "g/mmol", 0.001);
         u.Append("gram per kmol", "g/kmol", 1000.0);

         // Every multiplier here is a literal, so none of these casts follows later edits to
         // Pressure or Time.
         PressureChange = u = new Unit(UnitId.PressureChange);
         u.Append("Pascal per minute", "Pa/min", 60.0);
         u.Append("kilo Pascal per second", "kPa/s", 0.001);
         u.Append("kilo Pascal per minute", "kPa/min", 0.06);
         u.Append("mega Pascal per minute", "MPa/min", 6e-05);
         u.Append("mega Pascal per hour", "MPa/h", 0.0036);
         u.Append("atmosphere per second", "atm/s", 9.869232667160129e-06);
         u.Append("atmosphere per minute", "atm/min", 0.0005921539600296077);
         u.Append("atmosphere per hour", "atm/h", 0.03552923760177646);
         u.Append("bar per second", "bar/s", 1e-05);
         u.Append("bar per minute", "bar/min", 0.0006);
         u.Append("bar per hour", "bar/h", 0.036);
         u.Append("pounds per square inch and second", "psi/s", 0.00014503773773020924);
         u.Append("pounds per square inch and minute", "psi/min", 0.008702264263812555);
         u.Append("torr per second", "torr/s", 0.007500616827044659);
         u.Append("torr per minute", "torr/min", 0.4500370096226795);
         u.Append("Pascal per minute", "Pa/min", 60.0);
         u.Append("kilogram per square centimeter and minute", "kg/(cm² min)", 0.0006118297277867569);

         // "R/psi" refers to "K/psi" by short name. The standard is K/MPa.
         TemperaturePerPressure = u = new Unit(UnitId.TemperaturePerPressure);
         u.Append("Rankin per Pascal", "R/Pa", 1.8);
         u.Append("Kelvin per kilo Pascal", "K/kPa", 1000.0);
         u.Append("Kelvin per mega Pascal", "K/MPa", 1e+06);
         u.Append("Kelvin per atmosphere", "K/atm", 101325.0);
         u.Append("Kelvin per bar", "K/bar", 100000.0);
         u.Append("Kelvin and square inch per pounds", "K/psi", 6894.75729316836);
         u.Append("Rankin and square inch per pounds", "R/psi", 1.8, "K/psi");
         u.Standard = u["K/MPa"];

         // The Rankin casts refer to their Kelvin counterparts, so each Kelvin cast must be
         // appended first.
         TemperaturePerMolarVolume = u = new Unit(UnitId.TemperaturePerMolarVolume);
         u.Append("Kelvin and mol per liter", "(mol K)/l", 0.001);
         u.Append("Kelvin and kilomol per liter", "(kmol K)/l", 1e-06);
         u.Append("Kelvin mol per cubic inch", "(mol K)/in³", 1.6387064e-05);
         u.Append("Kelvin mol per cubic foot", "(mol K)/ft³", 1728.0, "(mol K)/in³");
         u.Append("Rankin and mol per liter", "(mol R)/l", 1.8, "(mol K)/l");
         u.Append("Rankin mol per cubic inch", "(mol R)/in³", 1.8, "(mol K)/in³");
         u.Append("Rankin mol per cubic foot", "(mol R)/ft³", 1.8, "(mol K)/ft³");

         TemperaturePerMassVolume = u = new Unit(UnitId.TemperaturePerMassVolume);
         u.Append("Kelvin and gram per liter", "(g K)/l", 0.001);
         u.Append("Kelvin and milligram per cubic meter", "(mg K)/m³", 1000.0);
         u.Append("Kelvin and microgram per cubic meter", "(µg K)/m³", 1e+06);
         u.Append("Kelvin and kilogram per liter", "(kg K)/l", 1e-06);
         u.Append("Kelvin and kilogram per cubic meter", "(kg K)/m³", 0.001);
         u.Append("Kelvin and gram per cubic inch", "(g K)/in³", 1.6387064e-05);
         u.Append("Kelvin and pound per cubic inch", "(lb K)/in³", 0.002204622621848776, "(g K)/in³");
         u.Append("Kelvin and pound per cubic foot", "(lb K)/ft³", 1728.0, "(lb K)/in³");

         // Besides the SI cast there is an explicit "(r)" cast with multiplier 1.0. The SI cast
         // stays the standard.
         Reduced = u = new Unit(UnitId.Reduced);
         u.Append("reduced", "(r)", 1.0);
         u.Append("reduced per cent", "%(r)", 100.0);
         u.Append("reduced per thousand", "‰(r)", 1000.0);
         u.Append(new UnitTransformationCast_Log(u.Id.SI));
         u.Append(new UnitTransformationCast_Ln(u.Id.SI));

         // RateSpatialSensitivity and ErrorSpatialSensitivity get identical cast lists but are
         // separate objects. The standard is "%/mm" and the unit-wide format is "0.0".
         RateSpatialSensitivity = u = new Unit(UnitId.RateSpatialSensitivity);
         u.Append("Change per centimeter", "1/cm", 0.01);
         u.Append("Change per millimeter", "1/mm", 0.001);
         u.Append("Cahne per inch", "1/in", 0.0254);
         u.Append("Percent per meter", "%/m", 100.0);
         u.Append("Percent per centimeter", "%/cm", 1.0);
         u.Append("Percent per millimeter", "%/mm", 0.1);
         u.Append("Percent per inch", "%/in", 2.54);
         u.Append("Per thousand per centimeter", "‰/cm", 10.0);
         u.Format = "0.0";
         u.Standard = u["%/mm"];

         ErrorSpatialSensitivity = u = new Unit(UnitId.ErrorSpatialSensitivity);
         u.Append("Change per centimeter", "1/cm", 0.01);
         u.Append("Change per millimeter", "1/mm", 0.001);
         u.Append("Cahne per inch", "1/in", 0.0254);
         u.Append("Percent per meter", "%/m", 100.0);
         u.Append("Percent per centimeter", "%/cm", 1.0);
         u.Append("Percent per millimeter", "%/mm", 0.1);
         u.Append("Percent per inch", "%/in", 2.54);
         u.Append("Per thousand per centimeter", "‰/cm", 10.0);
         u.Format = "0.0";
         u.Standard = u["%/mm"];

         // Runs last, after Pressure exists: it stores one atmosphere converted to SI through the
         // atm cast.
         p_SI_1atm = Pressure["atm"].ToSI(1.0);
      }
      #endregion

      #region Scale Unit

      /// <summary>
      /// Scale factors.
      /// </summary>
      public static readonly IUnit ScaleFactor;


      #endregion



      #region None Unit

      public static readonly IUnit Null;

      /// <summary>
      /// None (use for all quantites that are none in terms of dimensional analysis; is the identity in multiplication).
      /// </summary>
      public static readonly IUnit None;

      /// <summary>
      /// None. Use for all quantites that are none in terms of dimensional analysis but don't have a none related unit.
      /// Units casts of NoneSiOnly will give NaN, PInfinity or NInfinity.
      /// Note: 
      /// To get a real none use 'None'  instead. 'None' is the identity in multiplication, 'NoneSiOnly' is not.
      /// </summary>
      public static readonly IUnit NoneSiOnly;

      /// <summary>
      /// None. Use for all cost function quantites that don't have a none related unit.
      /// Units casts of NoneCostFunction might fail by divergent def domains.
      /// </summary>
      public static readonly IUnit NoneCostFunction;

      /// <summary>
      /// None. Use for all weight faktors.
      /// </summary>
      public static readonly IUnit NoneWeightFactor;

      /// <summary>
      /// None. Use for all fraction quantites.
      /// </summary>
      public static readonly IUnit NoneFraction;
      public static readonly IUnit NoneRate;
      public static readonly IUnit NoneGamma;

      /// <summary>
      /// None. Use for all integer quantites. Don't use for coordinates in images, used pixel coordinates instead.
      /// </summary>
      public static readonly IUnit NoneInteger;

      #endregion

      #region Physical scale Unit


      /// <summary>
      /// Assigned once in the static constructor. The fields are readonly, but the units remain
      /// mutable through Format, Standard and IUnitManager, and every holder of the reference sees
      /// such changes.
      /// </summary>
      public static readonly IUnit Current;
      public static readonly IUnit Length;
      public static readonly IUnit LengthSmall;
      public static readonly IUnit Mass;
      public static readonly IUnit Mol;
      public static readonly IUnit Temperature;
      public static readonly IUnit Time;
      public static readonly IUnit TimePerEvent;
      public static readonly IUnit LuminousIntensity;
      public static readonly IUnit Information;

      #endregion

      #region Physical non-scale Unit



      /// <summary>
      /// Derived-quantity units, all assigned in the static constructor. Some are built from others
      /// there, for example PressureSquare from Pressure.
      /// </summary>
      public static readonly IUnit Angle;
      public static readonly IUnit Area;
      public static readonly IUnit DipoleMomentum;
      public static readonly IUnit Energy;
      public static readonly IUnit SurfaceEnergyDensity;
      public static readonly IUnit Entropy;
      public static readonly IUnit Force;
      public static readonly IUnit Frequency;
      public static readonly IUnit Opacity;
      public static readonly IUnit Power;
      public static readonly IUnit Pressure;
      public static readonly IUnit PressureSquare;
      public static readonly IUnit RadiationActivity;
      public static readonly IUnit RadiationAbsorbedDose;
      public static readonly IUnit RadiationDoseEquivalent;
      public static readonly IUnit RadiationExposure;
      public static readonly IUnit ReciprocalPressure;
      public static readonly IUnit ReciprocalTemperature;
      public static readonly IUnit ReciprocalVolume;
      public static readonly IUnit ThermalConductivity;
      public static readonly IUnit Velocity;
      public static readonly IUnit Viscosity;
      public static readonly IUnit ViscosityKinematicMass;
      public static readonly IUnit ViscosityKinematicMol;
      public static readonly IUnit Volume;
      public static readonly IUnit Voltage;
      public static readonly IUnit StandardVolume;

      #endregion

      #region Physical non-scale pure Unit

      /// <summary>
      /// Dimensionless or counting units. Most of them use "%" or a pixel cast as the standard.
      /// </summary>
      public static readonly IUnit AcentricFactor;
      public static readonly IUnit ColorChannel;
      public static readonly IUnit Compressibility;
      public static readonly IUnit CounterIndex;
      public static readonly IUnit RelativeError;
      public static readonly IUnit RelativeLength;
      public static readonly IUnit RelativeArea;
      public static readonly IUnit RelativeValue;
      public static readonly IUnit Probability;
      public static readonly IUnit VaporLiquidRatio;
      public static readonly IUnit Reduced;
      public static readonly IUnit Resolution;
      public static readonly IUnit Pixel;
      public static readonly IUnit PixelSiOnly;
      public static readonly IUnit PixelLocation;
      public static readonly IUnit PixelSmall;

      #endregion

      #region Physical non-scale 1-Unit that are a product, fraction, square or cubic of 1-Units.

      /// <summary>
      /// Single unit whose casts are literal pressure-per-time multipliers.
      /// </summary>
      public static readonly IUnit PressureChange;
      #endregion

      #region Physical non-scale 2-Units that are a product, fraction, square or cubic of 1-Units.

      /// <summary>
      /// Ratios of temperature to another quantity. Their Rankin casts are defined against the
      /// Kelvin casts.
      /// </summary>
      public static readonly IUnit TemperaturePerPressure;
      public static readonly IUnit TemperaturePerMolarVolume;
      public static readonly IUnit TemperaturePerMassVolume;

      /// <summary>
      /// Two separate units with identical casts, so each can take its own format or standard.
      /// </summary>
      public static readonly IUnit RateSpatialSensitivity;
      public static readonly IUnit ErrorSpatialSensitivity;
      #endregion

      #region Physical non-scale 3-Units that are a product, fraction, square or cubic of 1-Units.

      /// <summary>
      /// Molar units. The three Square units are products of their base unit with itself.
      /// </summary>
      public static readonly IUnit MolarMass;
      public static readonly IUnit MolarConcentration;
      public static readonly IUnit MolarDensity;
      public static readonly IUnit MolarDensitySquare;
      public static readonly IUnit MolarVolume;
      public static readonly IUnit MolarVolumeSquare;
      public static readonly IUnit MolarEntropy;
      public static readonly IUnit MolarEnergy;
      public static readonly IUnit MolarFlow;
      public static readonly IUnit MolarFlux;

      /// <summary>
      /// Mass-based counterparts of the molar units above, built the same way.
      /// </summary>
      public static readonly IUnit MassConcentration;
      public static readonly IUnit MassDensity;
      public static readonly IUnit MassDensitySquare;
      public static readonly IUnit MassVolume;
      public static readonly IUnit MassVolumeSquare;
      public static readonly IUnit MassEntropy;
      public static readonly IUnit MassEnergy;
      public static readonly IUnit MassFlow;
      public static readonly IUnit MassFlux;

      #endregion

      /// <summary>
      /// All predefined units.
      /// </summary>
      public static IUnit[] Predefined
      {
         // Builds a new array on each call, so callers may reorder or replace entries without
         // affecting the static fields; the unit objects in it are shared. ScaleFactor is not in
         // the list. Every field read here is assigned in the static constructor, which runs
         // before this getter can execute.
         get
         {
            IUnit[] pdu = new IUnit[]
                    {
                        None,NoneSiOnly,
                        
                        NoneCostFunction, NoneWeightFactor, NoneFraction, 
                        NoneInteger, NoneRate, NoneGamma,

                        Current, Length, LengthSmall,
                        Mass, Mol, Temperature, Time, TimePerEvent,
                        LuminousIntensity, Information,

                        Angle, Area,
                        DipoleMomentum, Energy, Entropy,
                        Force, Frequency, 
                        Opacity, Power, Pressure, PressureSquare,
                        RadiationActivity, RadiationAbsorbedDose, RadiationDoseEquivalent, RadiationExposure,
                        ReciprocalPressure, ReciprocalTemperature, ReciprocalVolume,
                        SurfaceEnergyDensity, ThermalConductivity, 
                        Velocity, Viscosity, ViscosityKinematicMass, ViscosityKinematicMol,
                        Volume, Voltage, 
                        
                        StandardVolume,

                        AcentricFactor, ColorChannel,
                        Compressibility, CounterIndex, RelativeError, RelativeLength, RelativeArea, RelativeValue, Probability,
                        VaporLiquidRatio, Reduced, Resolution,
                        Pixel, PixelSiOnly, PixelLocation, PixelSmall,

                        PressureChange,

                        MolarMass, MolarConcentration, MolarDensity, MolarVolume,
                        MolarDensitySquare, MolarVolumeSquare, MolarEntropy, MolarEnergy,
                        MolarFlow,
                        MolarFlux,

                        MassConcentration, MassDensity, MassVolume,
                        MassDensitySquare, MassVolumeSquare, MassEntropy, MassEnergy,
                        MassFlow,
                        MassFlux,

                        TemperaturePerPressure, TemperaturePerMolarVolume, TemperaturePerMassVolume,

                        RateSpatialSensitivity, ErrorSpatialSensitivity
                };

            return pdu;
         }
      }


      /// <summary>
      /// UnitString idendtity of SI value.
      /// </summary>
      /// <param name="SI">Value in SI base.</param>
      /// <param name="uc">Unit cast.</param>
      /// <returns>SI value as string in unit base.</returns>
      static public string UnitStringFromSI(double SI, IUnitCast uc, bool TryDifferential)
      {
         // Linear casts are formatted through FromSI_diff when TryDifferential is set; all other
         // cases go through FromSI.
         if (TryDifferential && uc is IUnitLinearCast)
            return (uc as IUnitLinearCast).FromSI_diff(SI).ToString(uc.Format) + " " + uc.ShortName;
         else
            return uc.FromSI(SI).ToString(uc.Format) + " " + uc.ShortName;
      }

      /// <summary>
      /// UnitString identity of SI value.
      /// </summary>
      /// <param name="SI">Value in SI base.</param>
      /// <param name="uc">Unit cast.</param>
      /// <returns>SI value as string in unit base.</returns>
      static public string UnitStringFromSI(double SI, IUnitCast uc)
      {
         // The value is formatted with the cast's Format, followed by a space and the cast's short
         // name. For example, a converted 12.34 with format "0.0" and short name "mm" gives "12.3
         // mm" (the decimal separator follows the current culture).
         return uc.FromSI(SI).ToString(uc != null ? uc.Format : "") + (uc != null ? " " + uc.ShortName : "");
      }

      /// <summary>
      /// UnitString identity of SI value.
      /// </summary>
      /// <param name="SI">Value in SI base.</param>
      /// <param name="uc">Unit cast.</param>
      /// <param name="Format">Format of showed value.</param>
      /// <returns>SI value as string in unit base.</returns>
      /// <remarks>Format of the cast is used if the provided format is empty.</remarks>
      static public string UnitStringFromSI(double SI, IUnitCast uc, string Format)
      {
         // The unit suffix is prepared once for both branches.
         string su = (uc != null ? " " + uc.ShortName : "");
         // An explicit format wins over the cast's own. IsNullOrTrimmedEmpty also treats null and
         // whitespace-only text as missing.
         if (!Format.IsNullOrTrimmedEmpty())
         {
            return uc.FromSI(SI).ToString(Format) + su;
         }
         else
         {
            // Reached when the caller passed no usable format, so the cast's format is used.
            return uc.FromSI(SI).ToString(uc != null ? uc.Format : Format) + su;
         }
      }

      /// <summary>
      /// Unit string of SI value.
      /// </summary>
      /// <param name="SI">Value in SI base.</param>
      /// <param name="uc">Unit cast.</param>
      /// <param name="ShowUnitText"> Show unit text at the end of the value string (space + shortname).</param>
      /// <returns>SI value as string in unit base.</returns>
      static public string UnitStringFromSI(double SI, bool ShowUnitText, IUnitCast uc)
      {
         // With ShowUnitText false only the number is returned, which suits fields whose unit is
         // shown elsewhere.
         return uc.FromSI(SI).ToString(uc.Format) + (ShowUnitText ? " " + uc.ShortName : "");
      }

      /// <summary>
      /// Unit string of SI value.
      /// </summary>
      /// <param name="SI">Value in SI base.</param>
      /// <param name="unit">Unit.</param>
      /// <returns>SI value as string in unit base.</returns>
      static public string UnitStringFromSI(double SI, IUnit unit)
      {
         // Formats through the unit's current standard cast. Changing Standard changes the text
         // this returns.
         return UnitStringFromSI(SI,
                                        unit.Standard);
      }

      /// <summary>
      /// Unit string of SI value.
      /// </summary>
      /// <param name="SI">Value in SI base.</param>
      /// <param name="unit">Unit.</param>
      /// <param name="Format">Format of showed value.</param>
      /// <returns>SI value as string in unit base.</returns>
      /// <remarks>Format of unit is used if the frovided format dis an empy string.</remarks>
      static public string UnitStringFromSI(double SI, IUnit unit, string Format)
      {
         // Same as above, but with the caller's format taking precedence when it is not blank.
         return UnitStringFromSI(SI,
                                 unit.Standard,
                                 Format);
      }

      /// <summary>
      /// SI value of a unit string.
      /// </summary>
      /// <param name="UnitString">Value followed by the short name of the cast.</param>
      /// <param name="uc">Unit cast.</param>
      /// <returns>SI value, NaN if the short name is not found.</returns>
      static public double SI_FromUnitString(string UnitString, IUnitCast uc)
      {
         // The trimmed text is split at the last occurrence of the short name, and everything
         // before it is parsed. "12.5 mm" with cast "mm" gives index 5 and parses "12.5 ".
         // double.Parse uses the current culture and throws FormatException when that prefix is
         // not a number.
         UnitString = UnitString.Trim();
         int si = UnitString.LastIndexOf(uc.ShortName);
         if (si < 0)
            return double.NaN;
         return uc.ToSI(double.Parse(UnitString.Substring(0, si)));
      }

      /// <summary>
      /// Tries the whole text as a plain number first, then each cast in array order. It returns
      /// NaN when nothing matches.
      /// </summary>
      static public double SI_FromUnitString(string UnitString, IUnit unit)
      {
         double v;
         // A bare number such as "3.5" is taken as a value in the standard cast, not in SI.
         if (double.TryParse(UnitString, out v))
            return unit.Standard.ToSI(v);
         // The first cast whose short name ends the text and leaves a parseable prefix wins, so
         // order matters. For "2 mbar" against Pressure, the earlier "bar" cast matches the
         // ending, but its prefix "2 m" fails TryParse. The loop then reaches "mbar" and converts
         // 2.
         foreach (IUnitCast uc in unit.Casts)
         {
            if (UnitString.EndsWith(uc.ShortName))
            {
               if (double.TryParse(UnitString.Substring(0, UnitString.LastIndexOf(uc.ShortName)), out v))
                  return uc.ToSI(v);
            }
         }
         return double.NaN;
      }

      #region IUnits list

      /// <summary>
      /// Linear search by unit id name with culture-sensitive CompareTo. It returns the first
      /// match, or null for a null name, a null array or no match. A null element in the array
      /// throws.
      /// </summary>
      static public IUnit FindUnit(IUnit[] Units, string Name)
      {
         if (Name == null || Units == null)
            return null;
         for (int idx = 0; idx < Units.Length; ++idx)
            if (Name.CompareTo(Units[idx].Id.Name) == 0)
               return Units[idx];
         return null;
      }

      /// <summary>
      /// Add <c>UnitCast</c> to <c>ArrayList</c> if a similar <c>UnitCast</c> is not already included.
      /// </summary>
      /// <param name="al_Unit"><c>ArrayList</c> to be added to.</param>
      /// <param name="uc"><c>UnitCast</c> to be added.</param>
      /// <remarks>Similar means the casts have the same multiplier and setoff.</remarks>
      private static void ArrayList_Add_NonSimilarUnitCast(ArrayList al_Unit, IUnitCast uc)
      {
         // Only linear casts are checked. A new linear cast is dropped when any linear cast
         // already in the list is similar to it, which means the first of equivalent casts is
         // kept. Non-linear casts are always added. The scan is linear, so building n casts costs
         // about n²/2 comparisons.
         if (uc is IUnitLinearCast)
         {
            IUnitLinearCast ulc_a = uc as IUnitLinearCast;
            for (int idx = 0; idx < al_Unit.Count; ++idx)
            {
               if (al_Unit[idx] is IUnitLinearCast)
               {
                  if (UnitLinearCast.CastsAreSimilar(ulc_a, al_Unit[idx] as IUnitLinearCast))
                     return;
               }
            }
         }
         al_Unit.Add(uc);
      }



      /// <summary>
      /// Generate product unit.
      /// </summary>
      /// <param name="Unit1">First factor unit.</param>
      /// <param name="Unit2">Seconds factor unit.</param>
      /// <returns>Product unit.</returns>
      /// <remarks>Ids of first factor unit and second factor unit are combined to the product unit id.</remarks>
      static public IUnit ProductUnit(IUnit Unit1, IUnit Unit2, bool OnlyStandardRelatedUnits, bool IgnoreSetoff)
      {
         // This overload keeps every product cast; similar casts are not suppressed.
         return ProductUnit(Unit1, Unit2, OnlyStandardRelatedUnits, IgnoreSetoff, false);
      }

      /// <summary>
      /// Generate product unit.
      /// </summary>
      /// <param name="Unit1">First factor unit.</param>
      /// <param name="Unit2">Seconds factor unit.</param>
      /// <returns>Product unit.</returns>
      /// <remarks>Ids of first factor unit and second factor unit are combined to the product unit id.</remarks>
      static public IUnit ProductUnit(IUnit Unit1, IUnit Unit2, bool OnlyStandardRelatedUnits, bool IgnoreSetoff, bool SuppressSimilarUnits)
      {
         // The product id is combined from both factor ids before the casts are built.
         IUnitId Id = UnitId.ProductId(Unit1.Id, Unit2.Id);
         return ProductUnit(Id, Unit1, Unit2, OnlyStandardRelatedUnits, IgnoreSetoff, SuppressSimilarUnits);
      }

      /// <summary>
      /// Generate product unit.
      /// </summary>
      /// <param name="Unit1">First factor unit.</param>
      /// <param name="Unit2">Seconds factor unit.</param>
      /// <param name="Id">Id of product unit.</param>
      /// <returns>Product unit.</returns>
      static public IUnit ProductUnit(IUnitId Id, IUnit Unit1, IUnit Unit2, bool OnlyStandardRelatedUnits, bool IgnoreSetoff, bool SuppressSimilarUnits)
      {
         // Collects the product casts. Their order decides which cast becomes the standard at
         // index 0.
         ArrayList al_Unit = new ArrayList();

         IUnitCast[] iu1 = Unit1.Casts;
         IUnitCast[] iu2 = Unit2.Casts;

         IUnitCast uc;
         // Standard-only mode pairs Unit1's standard with every cast of Unit2, then every other
         // cast of Unit1 with Unit2's standard. With casts {a,b} (standard a) and {x,y} (standard
         // x), it builds a·x, a·y, then b·x, which is 3 products instead of 4.
         if (OnlyStandardRelatedUnits)
         {
            // A standard that is not linear is replaced by the id's SI cast, so both loops still
            // have a linear partner.
            IUnitLinearCast std1 = Unit1.Standard as IUnitLinearCast;
            if (std1 == null)
               std1 = Unit1.Id.SI;

            IUnitLinearCast std2 = Unit2.Standard as IUnitLinearCast;
            if (std2 == null)
               std2 = Unit2.Id.SI;

            if (std1 != null)
            {
               for (int idx = 0; idx < iu2.Length; idx++)
               {
                  if ((iu2[idx] is IUnitLinearCast))
                  {
                     uc = UnitLinearCast.Product(Id,
                                                       (std1),
                                                       iu2[idx] as IUnitLinearCast,
                                                       IgnoreSetoff);
                     // Product may return null, and such pairs are skipped. The first product
                     // added becomes the standard of the result.
                     if (uc != null)
                        if (SuppressSimilarUnits)
                           ArrayList_Add_NonSimilarUnitCast(al_Unit, uc);
                        else
                           al_Unit.Add(uc);
                  }
               }
            }
            if (std2 != null)
            {
               for (int idx = 0; idx < iu1.Length; idx++)
               {
                  // Skipping std1 by reference avoids producing std1·std2 a second time, since the
                  // first loop already paired std1 with every cast of Unit2.
                  if (std1 != iu1[idx] && iu1[idx] is IUnitLinearCast)
                  {
                     uc = UnitLinearCast.Product(Id,
                                                       iu1[idx] as IUnitLinearCast,
                                                       std2,
                                                       IgnoreSetoff);
                     if (uc != null)
                        if (SuppressSimilarUnits)
                           ArrayList_Add_NonSimilarUnitCast(al_Unit, uc);
                        else
                           al_Unit.Add(uc);
                  }

               }
            }
         }
         else
         {
            // Full mode builds every pair of linear casts in order: all of Unit2 for Unit1's first
            // cast, then for its second, and so on. Two units with 3 and 4 linear casts give up to
            // 12 products before similar ones are dropped.
            for (int idx1 = 0; idx1 < iu1.Length; idx1++)
            {
               if (iu1[idx1] is IUnitLinearCast)
               {
                  for (int idx2 = 0; idx2 < iu2.Length; idx2++)
                  {
                     if ((iu2[idx2] is IUnitLinearCast))
                     {
                        uc = UnitLinearCast.Product(Id,
                                                          iu1[idx1] as IUnitLinearCast,
                                                          iu2[idx2] as IUnitLinearCast,
                                                          IgnoreSetoff);
                        if (uc != null)
                           if (SuppressSimilarUnits)
                              ArrayList_Add_NonSimilarUnitCast(al_Unit, uc);
                           else
                              al_Unit.Add(uc);
                     }
                  }
               }

            }
         }

         // The new unit's standard is index 0. If no product was produced, the constructor
         // substitutes the id's SI cast.
         return new Unit(Id, al_Unit.ToArray(typeof(IUnitCast)) as IUnitCast[]);
      }

      /// <summary>
      /// Generate product unit of two units. Fraction Numerator/Denonimator.
      /// </summary>
      /// <param name="UnitNumerator">Factor unit.</param>
      /// <param name="UnitDenominator">Divisor unit.</param>
      /// <param name="OnlyStandardRelatedUnits">Only use standards, otherwise all combinations.</param>
      /// <param name="IgnoreSetoff">Ignore setoffs, otherwise use setoffs if required and possible.</param>
      /// <returns>Product unit of two units.</returns>
      /// <remarks>Ids of factor and divisor units are combined to the product unit id.</remarks>
      static public IUnit FractionUnit(IUnit UnitNumerator, IUnit UnitDenominator, bool OnlyStandardRelatedUnits, bool IgnoreSetoff)
      {
         // Unlike ProductUnit, this overload drops similar casts by default.
         return FractionUnit(UnitNumerator, UnitDenominator, OnlyStandardRelatedUnits, IgnoreSetoff, true);
      }

      /// <summary>
      /// Generate product unit of two units.
      /// </summary>
      /// <param name="UnitNumerator">Factor unit.</param>
      /// <param name="UnitDenominator">Divisor unit.</param>
      /// <param name="OnlyStandardRelatedUnits">Only use standards, otherwise all combinations.</param>
      /// <param name="IgnoreSetoff">Ignore setoffs, otherwise use setoffs if required and possible.</param>
      /// <param name="SuppressSimilarUnits">Only non-similar units are added; first unit is kept.</param>
      /// <returns>Product unit of two units.</returns>
      /// <remarks>Ids of factor and divisor units are combined to the product unit id.</remarks>
      static public IUnit FractionUnit(IUnit UnitNumerator, IUnit UnitDenominator, bool OnlyStandardRelatedUnits, bool IgnoreSetoff, bool SuppressSimilarUnits)
      {
         // The fraction id is built from numerator and denominator ids before the casts.
         IUnitId Id = UnitId.FractionId(UnitNumerator.Id, UnitDenominator.Id);
         return FractionUnit(Id, UnitNumerator, UnitDenominator, OnlyStandardRelatedUnits, IgnoreSetoff, SuppressSimilarUnits);
      }

      /// <summary>
      /// Generate product unit of two units.
      /// </summary>
      /// <param name="Id">Id of fraction unit.</param>
      /// <param name="UnitNumerator">Factor unit.</param>
      /// <param name="UnitDenominator">Divisor unit.</param>
      /// <returns>Product unit of two units.</returns>
      /// <remarks>A cast with an empty short name becomes the standard.</remarks>
      static public IUnit FractionUnit(IUnitId Id, IUnit UnitNumerator, IUnit UnitDenominator, bool OnlyStandardRelatedUnits, bool IgnoreSetoff, bool SuppressSimilarUnits)
      {
         // Same two modes as ProductUnit, but pairs go through UnitLinearCast.Fraction.
         ArrayList al_Unit = new ArrayList();

         IUnitCast[] iu1 = UnitNumerator.Casts;
         IUnitCast[] iu2 = UnitDenominator.Casts;

         IUnitCast uc;
         if (OnlyStandardRelatedUnits)
         {
            // Unlike ProductUnit, there is no fallback to the SI cast here. A standard that is not
            // linear leaves std1 or std2 null, and the matching loop is skipped.
            IUnitLinearCast std1 = UnitNumerator.Standard as IUnitLinearCast;
            IUnitLinearCast std2 = UnitDenominator.Standard as IUnitLinearCast;

            if (std1 != null)
            {
               for (int idx2 = 0; idx2 < iu2.Length; idx2++)
               {

                  uc = UnitLinearCast.Fraction(Id, (std1), iu2[idx2] as IUnitLinearCast, IgnoreSetoff);
                  if (uc != null)
                     if (SuppressSimilarUnits)
                        ArrayList_Add_NonSimilarUnitCast(al_Unit, uc);
                     else
                        al_Unit.Add(uc);
               }
            }
            if (std2 != null)
            {
               for (int idx1 = 0; idx1 < iu1.Length; idx1++)
               {
                  // Skips pairing the numerator standard with std2 again, since the first loop
                  // already produced that pair.
                  if (std1 != iu1[idx1])
                  {
                     uc = UnitLinearCast.Fraction(Id, iu1[idx1] as IUnitLinearCast, std2, IgnoreSetoff);
                     if (uc != null)
                        if (SuppressSimilarUnits)
                           ArrayList_Add_NonSimilarUnitCast(al_Unit, uc);
                        else
                           al_Unit.Add(uc);
                  }
               }
            }
         }
         else
         {
            for (int idx1 = 0; idx1 < iu1.Length; idx1++)
            {
               for (int idx2 = 0; idx2 < iu2.Length; idx2++)
               {
                  uc = UnitLinearCast.Fraction(Id, (iu1[idx1] as IUnitLinearCast), iu2[idx2] as IUnitLinearCast, IgnoreSetoff);
                  if (uc != null)
                     if (SuppressSimilarUnits)
                        ArrayList_Add_NonSimilarUnitCast(al_Unit, uc);
                     else
                        al_Unit.Add(uc);
               }
            }
         }

         // A fraction of equal scales, such as a quantity divided by itself, may give a cast with
         // an empty short name. The first such cast replaces index 0 as the standard.
         Unit pdu = new Unit(Id, al_Unit.ToArray(typeof(IUnitCast)) as IUnitCast[]);
         // The first cast whose short name is empty or whitespace is taken.
         int idxShort = pdu.Casts.IndexOfFirst(ucx => ucx.ShortName.Trim().Length == 0);
         if (idxShort >= 0)
            pdu.Standard = pdu[idxShort];
         return pdu;
      }

      /// <summary>
      /// Generate fraction unit of universe and denominator.
      /// </summary>
      /// <param name="UnitDenominator">Divisor unit.</param>
      /// <returns>Fraction unit of two denominator.</returns>
      /// <remarks>Ids of factor and divisor units are combined to the product unit id.</remarks>
      static public IUnit FractionUnit(IUnit UnitDenominator, bool IgnoreSetoff)
      {
         // The reciprocal id is built from the denominator id alone.
         IUnitId Id = UnitId.FractionId(UnitDenominator.Id);
         return FractionUnit(Id, UnitDenominator, IgnoreSetoff);
      }

      /// <summary>
      /// Generate fraction unit of denominator.
      /// </summary>
      /// <param name="Id">Id of fraction unit.</param>
      /// <param name="UnitDenominator">Divisor unit.</param>
      /// <returns>Reciprocal unit.</returns>
      /// <remarks>A cast with an empty short name becomes the standard.</remarks>
      static public IUnit FractionUnit(IUnitId Id, IUnit UnitDenominator, bool IgnoreSetoff)
      {
         ArrayList al_Unit = new ArrayList();

         IUnitCast[] iu2 = UnitDenominator.Casts;

         IUnitCast uc;

         for (int idx2 = 0; idx2 < iu2.Length; idx2++)
         {

            // Each denominator cast is turned into its reciprocal on its own. Null results are
            // skipped, and there is no similarity check here.
            uc = UnitLinearCast.Fraction(Id, iu2[idx2] as IUnitLinearCast, IgnoreSetoff);
            if (uc != null)
               al_Unit.Add(uc);
         }

         // If no cast has an empty short name, the first reciprocal cast stays the standard.
         Unit pdu = new Unit(Id, al_Unit.ToArray(typeof(IUnitCast)) as IUnitCast[]);
         int idxShort = pdu.Casts.IndexOfFirst(ucx => ucx.ShortName.Trim().Length == 0);
         if (idxShort >= 0)
            pdu.Standard = pdu[idxShort];
         return pdu;
      }

      /// <summary>
      /// Generate square unit.
      /// </summary>
      /// <param name="Unit">Unit to be squared.</param>
      /// <returns>Unit squared.</returns>
      static public IUnit UnitSquare(IUnit Unit, bool IgnoreSetoff)
      {
         return UnitSquare(UnitId.UnitIdSquare(Unit.Id), Unit, IgnoreSetoff);
      }

      /// <summary>
      /// Generate square unit.
      /// </summary>
      /// <param name="Unit">Unit to be squared.</param>
      /// <param name="Id">Id of squared unit.</param>
      /// <returns>Unit squared.</returns>
      static public IUnit UnitSquare(IUnitId Id, IUnit Unit, bool IgnoreSetoff)
      {
         // Each source cast is multiplied by itself, so the result keeps the source order. Its
         // standard is therefore the square of the first source cast, not of the source standard.
         IUnitCast[] newCasts = Unit.Casts.Convert(ucx => UnitLinearCast.Product(Id,
                                                            ucx as IUnitLinearCast,
                                                            ucx as IUnitLinearCast,
                                                            IgnoreSetoff));
         // The result has one cast per source cast and starts with the default unit format.
         return new Unit(Id, newCasts);
      }

      /// <summary>
      /// Generate cubic unit.
      /// </summary>
      /// <param name="Unit">Unit to be cubed.</param>
      /// <returns>Unit cubed.</returns>
      static public IUnit UnitCubic(IUnit Unit, bool IgnoreSetoff)
      {
         return UnitCubic(UnitId.UnitIdCubic(Unit.Id), Unit, IgnoreSetoff);
      }

      /// <summary>
      /// Generate cubic unit.
      /// </summary>
      /// <param name="Unit">Unit to be cubed.</param>
      /// <param name="Id">Id of cubed unit.</param>
      /// <returns>Unit cubed.</returns>
      static public IUnit UnitCubic(IUnitId Id, IUnit Unit, bool IgnoreSetoff)
      {
         // The square of each cast is multiplied once more by the cast itself, giving the cube.
         // Cast order again follows the source.
         IUnitCast[] newCasts = Unit.Casts.Convert(ucx => UnitLinearCast.Product(Id,
                                                            UnitLinearCast.Product(Id,
                                                               ucx as IUnitLinearCast,
                                                               ucx as IUnitLinearCast,
                                                               IgnoreSetoff),
                                                            ucx as IUnitLinearCast,
                                                            IgnoreSetoff));

         return new Unit(Id, newCasts);
      }

      #endregion

      #region Static members

      /// <summary>
      /// Generate cast with scale.
      /// </summary>
      /// <param name="ulc">Unit linear cast.</param>
      /// <param name="AnyNameScale">Name or ShortName of scale (e.g. "centi").</param>
      /// <returns>Produced cast.</returns>
      static public IUnitLinearCast ScaleCast(IUnitLinearCast ulc, string AnyNameScale)
      {
         // The prefix is looked up in ScaleFactor by name or short name, so "centi" and "c" both
         // work. Its name and short name are prepended with and without a space, and its
         // multiplier is used with ulc as the reference. Poise with "centi" gives "centi Poise",
         // "cP", 100.
         IUnitLinearCast ulcScaleRef = ScaleFactor[AnyNameScale] as IUnitLinearCast;
         return new UnitLinearCast(ulc.Id,
                                   ulcScaleRef.Name + " " + ulc.Name,
                                   ulcScaleRef.ShortName + ulc.ShortName,
                                   ulcScaleRef.Multiplier,
                                   ulc);
      }

      /// <summary>
      /// Get array of Unit Ids from array of units.
      /// </summary>
      /// <param name="Units">Array of units.</param>
      /// <returns>Ids array.</returns>
      static public IUnitId[] UnitIdsFromUnits(params IUnit[] Units)
      {
         // A null array gives an empty result. Null entries are skipped, so the result can be
         // shorter than the input, and order and duplicates are kept.
         if (Units == null)
            return new IUnitId[] { };

         List<IUnitId> al = new List<IUnitId>();
         for (int idx = 0; idx < Units.Length; idx++)
            if (Units[idx] != null)
               al.Add(Units[idx].Id);

         return al.ToArray();
      }

      /// <summary>
      /// Get array of unique Unit Ids from array of units.
      /// </summary>
      /// <param name="Units">Array of units.</param>
      /// <returns>Ids array.</returns>
      static public IUnitId[] UnitIdsFromUnits_Unique(params IUnit[] Units)
      {
         // Like UnitIdsFromUnits, but an id already in the list is skipped. ArrayList.Contains
         // compares with Equals, so uniqueness follows the id type's Equals.
         if (Units == null)
            return new IUnitId[] { };

         ArrayList al = new ArrayList();
         for (int idx = 0; idx < Units.Length; idx++)
            if (Units[idx] != null)
               if (!al.Contains(Units[idx].Id))
                  al.Add(Units[idx].Id);

         return al.ToArray(typeof(IUnitId)) as IUnitId[];
      }

      /// <summary>
      /// Get array of Unit Ids.
      /// </summary>
      /// <param name="UnitCasts">Array of IUnitCast.</param>
      /// <returns>Ids array.</returns>
      static public IUnitId[] UnitIdsFromUnits(params IUnitCast[] UnitCasts)
      {
         // Collects each non-null cast's Id in order; a null array gives an empty result.
         if (UnitCasts == null)
            return new IUnitId[] { };

         List<IUnitId> al = new List<IUnitId>();
         for (int idx = 0; idx < UnitCasts.Length; idx++)
            if (UnitCasts[idx] != null)
               al.Add(UnitCasts[idx].Id);

         return al.ToArray();
      }

      /// <summary>
      /// Get array of equivalent casts to an array of units.
      /// </summary>
      /// <param name="Units">Array of units.</param>
      /// <returns>Casts array.</returns>
      static public IUnitCast[] UnitCastsFromUnits(params IUnit[] Units)
      {
         // Each non-null unit contributes its current standard cast, so the result follows later
         // Standard changes only if it is rebuilt.
         if (Units == null)
            return new IUnitCast[] { };

         List<IUnitCast> al = new List<IUnitCast>();
         for (int idx = 0; idx < Units.Length; idx++)
            if (Units[idx] != null)
               al.Add(Units[idx].Standard);

         return al.ToArray();
      }

      /// <summary>
      /// Get unit for Guid from Array of tables.
      /// </summary>
      /// <param name="Guid">Unit by id.Guid-Property.</param>
      /// <param name="Units">Tables with units.</param>
      /// <returns>Unit corresponding to <c>Guid</c>.</returns>
      static public IUnit UnitFromGuid(Guid Guid, params IUnit[] Units)
      {
         // Returns the first unit whose id Guid equals the argument, or null. A null array or a
         // null element throws.
         for (int idx = 0; idx < Units.Length; idx++)
            if (Units[idx].Id.Guid == Guid)
               return Units[idx];

         return null;
      }

      /// <summary>
      /// Get unit for id name from Array of tables.
      /// </summary>
      /// <param name="UnitIdName">Unit by id.Name-Property.</param>
      /// <param name="Units">Tables with units.</param>
      /// <returns>Unit corresponding to <c>UnitIdName</c>.</returns>
      static public IUnit UnitFromIdName(string UnitIdName, params IUnit[] Units)
      {
         // Culture-sensitive CompareTo on the id name. The first match wins, and a null name or
         // null element throws.
         for (int idx = 0; idx < Units.Length; idx++)
            if (UnitIdName.CompareTo(Units[idx].Id.Name) == 0)
               return Units[idx];

         return null;
      }

      #endregion

      #region ctors

      /// <summary>
      /// Working cast array. It is replaced on each insert and removal, so arrays handed out by
      /// Casts stay unchanged.
      /// </summary>
      private IUnitId Id_;
      private IUnitCast[] Casts_;
      private string DedicatedQuantity_;
      /// <summary>
      /// Created once so that the same delegate instance can be attached to and detached from
      /// whichever cast is the standard.
      /// </summary>
      private EventHandler eh_Standard_FormatChange;

      /// <summary>
      /// Creates only the format-change handler. Id and casts stay unset until a public constructor
      /// or SetObjectData fills them.
      /// </summary>
      protected Unit() : base()
      {
         eh_Standard_FormatChange = new EventHandler(Standard_FormatChange);
      }

      /// <summary>
      /// Constructor a unit.
      /// </summary>
      /// <param name="Id">Id of unit.</param>
      /// <param name="Format">Format of unit.</param>
      /// <param name="Casts">Raw unit casts.</param>
      public Unit(IUnitId Id, string Format, params IUnitCast[] Casts) : this()
      {
         // A null array is treated like an empty one.
         if (Casts == null)
            Casts = new IUnitCast[0];

         // An empty cast list is replaced by the id's SI cast, so every unit has at least one cast
         // and a valid standard.
         if (Casts.Length == 0)
            Casts = new IUnitCast[] { Id.SI };

         this.Id_ = Id;
         this.DedicatedQuantity_ = Id.Name;
         // The array itself is copied, but the cast objects are shared with the caller. Later
         // edits to the caller's array do not reach the unit, while edits to a cast object do.
         this.Casts_ = Casts.Clone() as IUnitCast[];
         // Assigned to the field directly, not through the Format property, so the casts keep
         // their own formats.
         this.Format_ = Format;

         // idx_std is still -1, so the setter selects index 0, attaches the format handler and
         // raises StandardChange.
         this.Standard = Casts_[0];
      }

      /// <summary>
      /// Constructor a unit.
      /// </summary>
      /// <param name="Id">Id of unit</param>
      /// <param name="Casts">Raw unit casts.</param>
      public Unit(IUnitId Id, params IUnitCast[] Casts) : this(Id, UnitCast.FormatDefault, Casts) { }

      /// <summary>
      /// Constructor a unit.
      /// </summary>
      /// <param name="Unit">Unit to be cloned; its casts are cloned too.</param>
      public Unit(IUnit Unit) : this(Unit.Id, Unit.Format, Unit.Casts.CloneSmart())
      {
         // The other unit's standard cast is matched here by short name among the cloned casts, so
         // the clone's standard has the same short name.
         this.Standard = Unit.Standard;
      }

      #endregion

      #region Serialization

      public virtual void GetObjectData(
         string prefix,
         ISerializationInfo info, IStreamingContext context)
      {
         // Values are stored under keys prefix_0 to prefix_5. SetObjectData reads the same keys,
         // so both lists must stay in step.
         prefix += "_";
         info.AddValue(prefix + 0.ToString(), Id_);
         info.AddValue(prefix + 1.ToString(), Format_);
         info.AddValue(prefix + 2.ToString(), Casts_);
         info.AddValue(prefix + 3.ToString(), DedicatedQuantity_);
         // Stored as an index, not as a cast, so the reader can map it back onto the deserialized
         // array.
         info.AddValue(prefix + 4.ToString(), idx_std);
         info.AddValue(prefix + 5.ToString(), Origin);
      }

      /// <summary>
      /// Serialization facility used by Remoting. Not for direct use.
      /// </summary>
      /// <param name="info"><c>ISerializationInfo</c> parameter for deserializing.</param>
      /// <param name="context"><c>IStreamingContext</c> parameter (not used).</param>
      public virtual void SetObjectData(
         string prefix,
         ISerializationInfo info, IStreamingContext context)
      {
         prefix += "_";
         Id_ = info.GetValue(prefix + 0.ToString(), typeof(IUnitId)) as IUnitId;
         Format_ = info.GetString(prefix + 1.ToString());
         // Casts are read before the standard, which indexes into them.
         Casts_ = info.GetValue(prefix + 2.ToString(), typeof(IUnitCast[])) as IUnitCast[];
         DedicatedQuantity_ = info.GetString(prefix + 3.ToString());

         int idx_std_rd = info.GetInt32(prefix + 4.ToString());
         // The stored index is clamped into range: -1 becomes 0, and 7 with 5 casts becomes 4. The
         // Standard setter then finds the cast by short name and attaches the format handler.
         Standard = Casts_[Math.Min(Math.Max(0, idx_std_rd), Casts_.Length - 1)];

         Origin = info.GetString(prefix + 5.ToString());
      }
      #endregion

      #region IUnit implementation

      /// <summary>
      /// <b>Dedicated phyiscal quantity</b> string.
      /// </summary>
      /// <remarks>
      /// An assigned <c>null</c> or empty string is replaced by the name of the unit id.
      /// </remarks>
      public virtual string DedicatedQuantity
      {
         get
         {
            return DedicatedQuantity_;
         }
         set
         {
            // Null and empty text both fall back to the id name; text made only of spaces is kept
            // as it is.
            if (value == null)
               value = Id.Name;
            if (value.Length == 0)
               value = Id.Name;

            DedicatedQuantity_ = value;
         }
      }

      /// <summary>
      /// Format output of value (standard <c>UnitCast.FormatDefault</c> if omitted).
      /// </summary>
      /// <see cref="UnitCast.Format"/>
      public string Format
      {
         get { return Format_; }
         set
         {
            // Re-entry guard. Setting cast formats below can raise the standard cast's
            // FormatChange, which leads back to this unit. The flag stops a nested call and,
            // through Standard_FormatChange, a second event.
            if (FormatActive)
               return;
            FormatActive = true;
            try
            {
               // Null resets to UnitCast.FormatDefault instead of being stored.
               if (value == null)
                  value = UnitCast.FormatDefault;
               Format_ = value;
               // Every cast present now gets the unit format, which overwrites any per-cast format
               // set earlier. Casts appended later are not touched.
               for (int idx = 0; idx < Casts_.Length; idx++)
                  Casts_[idx].Format = Format_;
               if (FormatChange != null)
                  FormatChange(this, EventArgs.Empty);
            }
            finally
            {
               // Cleared in finally so that an exception from a cast or a handler does not leave
               // the unit deaf to later changes.
               FormatActive = false;
            }
         }
      }

      /// <summary>
      /// FormatActive is true only while the Format setter runs.
      /// </summary>
      private string Format_ = UnitCast.FormatDefault; bool FormatActive = false;
      public event EventHandler FormatChange;

      #endregion

      #region IUnitManager Members


      /// <summary>
      /// Id of unit.
      /// </summary>
      public IUnitId Id
      {
         get
         {
            return Id_;
         }
      }

      #region Standard array

      /// <summary>
      /// Change the standard using the reletive index.
      /// </summary>
      public int StandardIndex
      {
         get
         {
            return idx_std;
         }
         set
         {
            // Out-of-range values are clamped rather than rejected: -2 becomes 0, and 10 with 4
            // casts becomes 3. With no casts the index is -1 and the array access throws.
            Standard = Casts_[Math.Min(Math.Max(value, 0), Casts_.Length - 1)];
         }
      }

      /// <summary>
      /// The standard equivalent cast (default = 0).
      /// </summary>
      public IUnitCast Standard
      {
         // idx_std is -1 only before the first assignment or after the last cast is removed. In
         // those states this getter throws.
         get { return Casts_[idx_std]; }
         set
         {
            // The lookup is by short name. A cast from another unit with the same short name
            // therefore selects this unit's cast, and duplicate short names resolve to the first.
            int i = IndexOf(value);
            // Selecting the current standard again does nothing and raises no event.
            if (idx_std == i) return;
            if (i < 0)
            {
               // A cast that is not found is reported through ExceptionRequest, and the standard
               // stays unchanged.
               ExceptionRequest("Unit.set_Standard: '" + value.Name + "' is not a valid unit cast of '" +
                  Id_.Name + "' and cannot be selected as standard.");
            }
            else
            {
               // The handler moves from the old standard to the new one, so only the current
               // standard forwards format changes.
               if (idx_std >= 0) Casts_[idx_std].FormatChange -= eh_Standard_FormatChange;
               idx_std = i;
               Casts_[idx_std].FormatChange += eh_Standard_FormatChange;
               if (StandardChange != null) StandardChange(this, EventArgs.Empty);
            }
         }
      }
      public event EventHandler StandardChange;
      /// <summary>
      /// Starts at -1, which tells the setter that no handler is attached yet.
      /// </summary>
      private int idx_std = -1;


      #endregion

      #region Cast array


      /// <summary>
      /// Array of cast of unit.
      /// </summary>
      public IUnitCast[] Casts
      {
         get
         {
            // Returns a copy of the array. Replacing entries in it has no effect on the unit, but
            // changing a cast object does.
            return Casts_.Clone() as IUnitCast[];
         }
      }

      #region Find

      /// <summary>
      /// Index of unit cast with given name and / or short name (UnitString). Case-sensitive.
      /// </summary>
      /// <param name="AnyName">Name or shortname.</param>
      /// <returns>Index in array.</returns>
      /// <remarks>Equivalent to <c>IndexOf(AnyName, false)</c>.</remarks>
      public int IndexOf(string AnyName)
      {
         return IndexOf(AnyName, false);
      }

      /// <summary>
      /// Index of unit cast with given name and / or short name (UnitString). Case-sensitivity is switchable.
      /// </summary>
      /// <param name="AnyName">Name or shortname.</param>
      /// <param name="IgnoreCase">Ignore case in comparisson.</param>
      /// <returns>Index in array.</returns>
      public int IndexOf(string AnyName, bool IgnoreCase)
      {
         // A null name never matches and returns -1 rather than throwing.
         if (AnyName == null)
            return -1;
         for (int idx = 0; idx < Casts_.Length; idx++)
         {
            // Name and ShortName are checked together for each cast in order, so the first cast
            // that matches either one wins. String.Compare with a bool is culture-sensitive.
            if (String.Compare(AnyName, Casts_[idx].Name, IgnoreCase) == 0
               || String.Compare(AnyName, Casts_[idx].ShortName, IgnoreCase) == 0)
               return idx;
         }
         return -1;
      }

      public int IndexOf(IUnitCast uc)
      {
         // The lookup is by the cast's short name only, not by reference. Standard, Remove and the
         // copy constructor all depend on this.
         return IndexOf(uc.ShortName);
      }

      /// <summary>
      /// Unit cast with given name and / or short name. Case-sensitive.
      /// </summary>
      /// <param name="AnyName">Name or short name of unit.</param>
      /// <returns>Unit cast.</returns>
      /// <remarks>Equivalent to <c>this[AnyName , false]</c>.</remarks>
      public IUnitCast this[string AnyName]
      {
         get
         {
            return this[AnyName, false];
         }
      }

      /// <summary>
      /// Unit cast with given name and / or short name. Case-sensitiv is switchable.
      /// </summary>
      /// <param name="AnyName">Name or short name of unit.</param>
      /// <param name="IgnoreCase">Ignore case in comparisson.</param>
      /// <returns>Unit cast.</returns>

      public IUnitCast this[string AnyName, bool IgnoreCase]
      {
         get
         {
            // A miss builds a "; "-separated list of the available short names for the message,
            // reports it through ExceptionRequest, and returns null if that call returns.
            int i = IndexOf(AnyName, IgnoreCase);
            if (i < 0)
            {
               string s = string.Empty;
               if (Casts_.Length != 0)
               {
                  s = Casts_[0].ShortName;
                  for (int idx = 1; idx < Casts_.Length; ++idx)
                     s += "; " + Casts_[idx].ShortName;
               }
               ExceptionRequest("Unit.this[]: Unit '" + Id_.Name + "' does not have a cast '" +
                  AnyName + "'. Available casts: " + s + ".");
               return null;
            }
            return Casts_[i];
         }
      }


      #endregion


      /// <summary>
      /// Length of Casts array (casts count).
      /// </summary>
      public int CastsLength
      {
         get
         {
            return Casts_.Length;
         }
      }

      /// <summary>
      /// Unit cast with indexer.
      /// </summary>
      /// <param name="idx">Index, e.g. standard index.</param>
      /// <returns>Unit cast.</returns>
      public IUnitCast this[int idx]
      {
         get
         {
            // No range check of its own; an index outside the array throws
            // IndexOutOfRangeException.
            return Casts_[idx];
         }
      }

      /// <summary>
      /// Append lineat unit cast that is linear translation.
      /// </summary>
      /// <param name="Name">Name of cast.</param>
      /// <param name="ShortName">Short name of cast (symbol).</param>
      /// <param name="Multiplier">Scale multiplier.</param>
      /// <param name="Setoff">Setoff.</param>
      private void Append(string Name, string ShortName, double Multiplier, double Setoff)
      {
         ((IUnitManager)this).Append(new UnitLinearCast(Id_, Name, ShortName, Multiplier, Setoff));
      }

      /// <summary>
      /// Append lineat unit cast that is multiplicative translation.
      /// </summary>
      /// <param name="Name">Name of cast.</param>
      /// <param name="ShortName">Short name of cast (symbol).</param>
      /// <param name="Multiplier">Scale multiplier.</param>
      private void Append(string Name, string ShortName, double Multiplier)
      {
         ((IUnitManager)this).Append(new UnitLinearCast(Id_, Name, ShortName, Multiplier, 0));
      }


      /// <summary>
      /// Append lineat unit cast that is linear translation using a reference unit cast.
      /// </summary>
      /// <param name="Name">Name of cast.</param>
      /// <param name="ShortName">Short name of cast (symbol).</param>
      /// <param name="Multiplier">Scale multiplier.</param>
      /// <param name="Setoff">Setoff.</param>
      /// <param name="RefName">Name to reference unit</param>
      private void Append(string Name, string ShortName, double Multiplier, double Setoff, string RefName)
      {
         ((IUnitManager)this).Append(new UnitLinearCast(Id_, Name, ShortName, Multiplier, Setoff, Casts_[IndexOf(RefName)] as IUnitLinearCast));
      }

      /// <summary>
      /// Append lineat unit cast that is linear multiplication using a reference unit cast.
      /// </summary>
      /// <param name="Name">Name of cast.</param>
      /// <param name="ShortName">Short name of cast (symbol).</param>
      /// <param name="Multiplier">Scale multiplier.</param>
      /// <param name="RefName">Name to reference unit</param>
      private void Append(string Name, string ShortName, double Multiplier, string RefName)
      {
         ((IUnitManager)this).Append(new UnitLinearCast(Id_, Name, ShortName, Multiplier, Casts_[IndexOf(RefName)] as IUnitLinearCast));
      }



      /// <summary>
      /// Append any unit cast.
      /// </summary>
      /// <param name="uc">Unit cast.</param>
      private void Append(IUnitCast uc)
      {
         ((IUnitManager)this).Append(uc);
      }

      #endregion

      #region IUnitManager Members

      /// <summary>
      /// Every invalid argument is reported through ExceptionRequest and then returned from, so the
      /// cast array stays unchanged. idx may equal the length, which appends. The array is rebuilt
      /// rather than grown in place. UnitAdded_ is raised after the new array is in place.
      /// </summary>
      void IUnitManager.Add(IUnitCast uc, int idx)
      {
         if (uc == null)
         {
            ExceptionRequest("Unit.Add: Cannot add 'null' as unit cast to '" +
               Id_.Name + "' unit.");
            return;
         }
         if (idx < 0)
         {
            ExceptionRequest("Unit.Add: Cannot add unit cast '" + uc + "' at negative position " +
               idx.ToString() + " to '" + Id_.Name + "' unit.");
            return;
         }
         if (idx > Casts_.Length)
         {
            ExceptionRequest("Unit.Add: Cannot add unit cast '" + uc + "' at position " +
               idx.ToString() + " (maximum is " + Casts_.Length.ToString () + 
               ") to '" + Id_.Name + "' unit.");
            return;
         }

         ArrayList al = new ArrayList(Casts_);
         al.Insert(idx, uc);
         Casts_ = al.ToArray(typeof(IUnitCast)) as IUnitCast[];
         if (UnitAdded_ != null) UnitAdded_(this, uc, idx);
      }

      /// <summary>
      /// Inserting at the current length places the cast last, so Append goes through the same
      /// checks and event as Add.
      /// </summary>
      void IUnitManager.Append(IUnitCast uc)
      {
         ((IUnitManager)this).Add(uc, Casts_.Length);
      }

      /// <summary>
      /// Invalid indices are reported and ignored. After removal the standard index is kept in
      /// step. A cast before the standard shifts it down by one. Removing the standard itself
      /// detaches the handler and selects index 0: with [SI, kPa, MPa] and kPa as the standard,
      /// removing kPa makes SI the standard.
      /// </summary>
      void IUnitManager.Remove(int idx)
      {
         if (idx < 0)
         {
            ExceptionRequest("Unit.Remove: Cannot remove unit cast with negative position " +
               idx.ToString() + " from '" + Id_.Name + "' unit.");
            return;
         }
         if (idx >= Casts_.Length)
         {
            ExceptionRequest("Unit.Remove: Cannot remove unit cast at position " +
               idx.ToString() + " (maximum is " + (Casts_.Length - 1).ToString () +
               ") from '" + Id_.Name + "' unit.");
            return;
         }
         IUnitCast uc = Casts_[idx];
         ArrayList al = new ArrayList(Casts_);
         al.RemoveAt(idx);
         Casts_ = al.ToArray(typeof(IUnitCast)) as IUnitCast[];
         if (idx < idx_std)
            idx_std--;
         else if (idx == idx_std)
         {
            uc.FormatChange -= eh_Standard_FormatChange;
            // Set to -1 first, so the setter below neither detaches from a cast that is no longer
            // in the array nor sees the old index as unchanged.
            idx_std = -1;
            // When the last cast is removed, idx_std stays -1 and reading Standard throws until a
            // cast is added and selected.
            if (Casts_.Length > 0)
               StandardIndex = 0;
         }
         if (UnitRemoved_ != null) UnitRemoved_(this, uc, idx);
      }

      void IUnitManager.Remove(IUnitCast uc)
      {
         // Found by short name. An unknown cast is ignored without a report.
         int i = IndexOf(uc);
         if (i < 0)
            return;
         ((IUnitManager)this).Remove(i);
      }

      /// <summary>
      /// The interface events forward to private events, so handlers are reached only through
      /// IUnitManager.
      /// </summary>
      event UnitEventHandler IUnitManager.UnitAdded
      {
         add
         {
            UnitAdded_ += value;
         }
         remove
         {
            UnitAdded_ -= value;
         }
      }
      private event UnitEventHandler UnitAdded_;
      event UnitEventHandler IUnitManager.UnitRemoved
      {
         add
         {
            UnitRemoved_ += value;
         }
         remove
         {
            UnitRemoved_ -= value;
         }
      }
      private event UnitEventHandler UnitRemoved_;

      /// <summary>
      /// Forwards a format change of the standard cast as a change of the unit. It stays silent
      /// while the Format setter runs, because that setter raises FormatChange once itself.
      /// </summary>
      private void Standard_FormatChange(object sender, EventArgs args)
      {
         if (!FormatActive && FormatChange != null)
            FormatChange(this, EventArgs.Empty);
      }

      #endregion

      #endregion

      #region Object implementation

      /// <summary>
      /// Compares the parameter with this instance.
      /// </summary>
      /// <param name="obj">A Name (string) or Unit (<code>IUnit</code>).</param>
      /// <returns>Integer comparison of <c>Id.Name</c>.</returns>
      /// <remarks>No other compare scheme supported as UnitId implements the more capable
      /// ICompareable interface.</remarks>
      public int CompareTo(object obj)
      {
         // Other units are compared by id, strings by id name, and any other type compares
         // greater. A null argument makes GetType throw a NullReferenceException.
         Type tob = obj.GetType();
         if (typeof(IUnit).IsAssignableFrom(tob))
            return Id_.CompareTo((obj as IUnit).Id);
         else if (typeof(string).IsAssignableFrom(tob))
            return Id_.Name.CompareTo(obj);
         else
            return 1;
      }

      #region ToString

      public override string ToString()
      {
         // Text is built from the base text, the id name, the cast count, the standard's short
         // name (or N/A while no standard is set) and the SI cast's short name and name, in the
         // form "<base>.<name>.<n> casts.Std=<short>.SI=<short>{<name>}".
         string s = base.ToString() + "." +
            Id_.Name + "." + Casts_.Length.ToString() + " casts." +
            "Std=";

         if (idx_std < 0)
            s += "N/A";
         else
            s += Casts_[idx_std].ShortName;

         s += ".SI=" + Id_.SI.ShortName + "{" + Id_.SI.Name + "}";
         return s;
      }

      #endregion

      /// <summary>
      /// Deep cloning of unit and all of his casts.
      /// </summary>
      /// <returns>Clone of instance.</returns>
      public virtual object Clone()
      {
         // Goes through the copy constructor, which copies the id, format, CloneSmart copies of
         // the casts and the standard's short name. Events and the dedicated quantity are not
         // copied; the quantity starts again as the id name.
         return new Unit(this);
      }

      #endregion
   }
}
