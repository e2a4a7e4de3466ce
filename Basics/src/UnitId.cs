/*
 * Defines the program's catalogue of measurement-unit identities and the helpers that derive new
 * ones from them. Each UnitId has a Guid, a short name, a long name and an SI descriptor built
 * from an SI name and an SI symbol. The static constructor gives every public static IUnitId field
 * a fixed Guid, and PreDef lists those fields through reflection. Whenever two units are compared,
 * the Guids are compared, not the names. The Product, Fraction, Square and Cubic helpers build
 * composite units: SplitShortName breaks SI symbols into factors and cancels them, and
 * GetShortName joins the factors back into a symbol. GetObjectData and SetObjectData write and
 * read the same numbered keys.
 */
using System;
using System.Collections;
using System.Linq;
namespace Basics
{
    /// <summary>
    /// Apart from Used and SetObjectData, an instance does not change after construction. Two units
    /// with equal names but different Guids, such as Length and LengthSmall, count as different
    /// units in every Guid check in this class.
    /// </summary>
    public class UnitId : ObjectBase, IUnitId
    {
        /// <summary>
        /// Marks a value that has no unit assigned. Its SI symbol is "n/a", not the blank used by
        /// the dimensionless units.
        /// </summary>
        public static readonly IUnitId Null;
        /// <summary>
        /// None and the None* fields below are dimensionless. Only their Guids and their names tell
        /// them apart, because their SI name and symbol are the same blank.
        /// </summary>
        public static readonly IUnitId None;
        public static readonly IUnitId NoneSiOnly;
        public static readonly IUnitId NoneInteger;
        public static readonly IUnitId NoneCostFunction;
        public static readonly IUnitId NoneWeightFactor;
        public static readonly IUnitId NoneFraction;
        public static readonly IUnitId NoneRate;
        public static readonly IUnitId NoneGamma;
        public static readonly IUnitId Current;
        /// <summary>
        /// LengthSmall, declared next, copies Length's names and SI symbol "m" and differs only by
        /// its Guid.
        /// </summary>
        public static readonly IUnitId Length;
        public static readonly IUnitId LengthSmall;
        public static readonly IUnitId Mass;
        public static readonly IUnitId Mol;
        public static readonly IUnitId Temperature;
        public static readonly IUnitId Time;
        public static readonly IUnitId TimePerEvent;
        public static readonly IUnitId LuminousIntensity;
        public static readonly IUnitId Information;
        public static readonly IUnitId Angle;
        public static readonly IUnitId Area;
        public static readonly IUnitId DipoleMomentum;
        public static readonly IUnitId Energy;
        public static readonly IUnitId Entropy;
        public static readonly IUnitId Force;
        public static readonly IUnitId Frequency;
        public static readonly IUnitId Opacity;
        public static readonly IUnitId Power;
        public static readonly IUnitId Pressure;
        public static readonly IUnitId PressureSquare;
        public static readonly IUnitId ReciprocalPressure;
        public static readonly IUnitId ReciprocalTemperature;
        public static readonly IUnitId SurfaceEnergyDensity;
        public static readonly IUnitId ThermalConductivity;
        public static readonly IUnitId Velocity;
        public static readonly IUnitId Viscosity;
        public static readonly IUnitId ViscosityKinematicMass;
        public static readonly IUnitId ViscosityKinematicMol;
        public static readonly IUnitId Volume;
        public static readonly IUnitId ReciprocalVolume;
        public static readonly IUnitId Voltage;
        /// <summary>
        /// StandardVolume has the same SI symbol as Volume but a different Guid, so
        /// FractionId(Guid, Id) does not turn it into ReciprocalVolume.
        /// </summary>
        public static readonly IUnitId StandardVolume;
        public static readonly IUnitId Compressibility;
        public static readonly IUnitId RelativeError;
        public static readonly IUnitId RelativeLength;
        public static readonly IUnitId RelativeArea;
        public static readonly IUnitId RelativeValue;
        public static readonly IUnitId VaporLiquidRatio;
        public static readonly IUnitId Probability;
        public static readonly IUnitId RadiationActivity;
        public static readonly IUnitId RadiationAbsorbedDose;
        public static readonly IUnitId RadiationDoseEquivalent;
        public static readonly IUnitId RadiationExposure;

        public static readonly IUnitId Resolution;
        /// <summary>
        /// Pixel, PixelSiOnly and PixelSmall share the SI symbol "pix". PixelLocation has a blank
        /// symbol, so it drops out of composed symbols the way the dimensionless units do.
        /// </summary>
        public static readonly IUnitId Pixel;
        public static readonly IUnitId PixelSiOnly;
        public static readonly IUnitId PixelLocation;
        public static readonly IUnitId PixelSmall;
        public static readonly IUnitId CounterIndex;
        public static readonly IUnitId Reduced;
        public static readonly IUnitId ColorChannel;
        public static readonly IUnitId AcentricFactor;
        public static readonly IUnitId PressureChange;
        public static readonly IUnitId TemperaturePerPressure;
        public static readonly IUnitId TemperaturePerMolarVolume;
        public static readonly IUnitId TemperaturePerMassVolume;
        public static readonly IUnitId RateSpatialSensitivity;
        public static readonly IUnitId ErrorSpatialSensitivity;
        public static readonly IUnitId MolarMass;
        public static readonly IUnitId MolarConcentration;
        public static readonly IUnitId MolarDensity;
        public static readonly IUnitId MolarDensitySquare;
        public static readonly IUnitId MolarVolume;
        public static readonly IUnitId MolarVolumeSquare;
        public static readonly IUnitId MolarEntropy;
        public static readonly IUnitId MolarEnergy;
        public static readonly IUnitId MolarFlow;
        public static readonly IUnitId MolarFlux;
        public static readonly IUnitId MassConcentration;
        public static readonly IUnitId MassDensity;
        public static readonly IUnitId MassDensitySquare;
        public static readonly IUnitId MassVolume;
        public static readonly IUnitId MassVolumeSquare;
        public static readonly IUnitId MassEntropy;
        public static readonly IUnitId MassEnergy;
        public static readonly IUnitId MassFlow;
        public static readonly IUnitId MassFlux;
        // MolarToAbsoluteUnitId
        public static IUnitId MolarToAbsoluteUnitId(IUnitId Id)
        {
            // Maps a per-mol unit to the unit that remains when the amount is dropped, matching by
            // Guid. For example, MolarVolume m³/mol gives Volume, and MolarDensity mol/m³ gives
            // ReciprocalVolume. Any other unit, such as MolarFlow or MolarFlux, returns null, and
            // so does a null argument.
            if (Id == null)
                return null;
            else if (Id.Guid == MolarMass.Guid)
                return Mass;
            else if (Id.Guid == MolarVolume.Guid)
                return Volume;
            else if (Id.Guid == MolarDensity.Guid)
                return ReciprocalVolume;
            else if (Id.Guid == MolarEntropy.Guid)
                return Entropy;
            else if (Id.Guid == MolarEnergy.Guid)
                return Energy;
            else
                return null;
        }
        // MassToAbsoluteUnitId
        public static IUnitId MassToAbsoluteUnitId(IUnitId Id)
        {
            // Per-gram counterpart of MolarToAbsoluteUnitId that covers only MassVolume,
            // MassEntropy and MassEnergy. MassDensity and every other unit return null.
            if (Id == null)
                return null;
            else if (Id.Guid == MassVolume.Guid)
                return Volume;
            else if (Id.Guid == MassEntropy.Guid)
                return Entropy;
            else if (Id.Guid == MassEnergy.Guid)
                return Energy;
            else
                return null;
        }
        // SplitShortName
        private static void SplitShortName(string ShortName, ArrayList numerator, ArrayList denominator)
        {
            // Adds the factors of one SI symbol to the given lists and then normalises both lists
            // as a whole. The steps are: split at '/', split each side at spaces, strip brackets,
            // expand powers into repeated tokens, cancel tokens found on both sides, then fold
            // repeats back into ², ³ or ^n. Because every pass also covers tokens already in the
            // lists, a second call on the same lists combines and simplifies both symbols.
            var ss = ShortName.Trim().Split('/');
            // A symbol may contain at most one '/', so "J/g/K" throws. A compound denominator must
            // be bracketed instead, as in "J/(g K)".
            if (ss.Length > 2)
                throw new Exception("UnitId.SplitShortName: Name '" + ShortName + "' includes more than one '/'.");
            // The side is split only when it contains a space after its first character, so "(g
            // K)" becomes "(g" and "K)". A blank symbol trims to "" and is added as an empty
            // token, which the bracket pass then removes.
            if (ss[0].IndexOf(' ') > 0)
                numerator.AddRange(ss[0].Split(' '));
            else
                numerator.Add(ss[0]);
            // With no '/', nothing is added to the denominator list.
            if (ss.Length == 2)
            {
                if (ss[1].IndexOf(' ') > 0)
                    denominator.AddRange(ss[1].Split(' '));
                else
                    denominator.Add(ss[1]);
            }
            // remove '()'
            string s;
            // Strips leading and trailing brackets from each token, so "(g" becomes "g" and "K)"
            // becomes "K". A token left empty is removed, and the index steps back so the token
            // that shifts into this slot is still visited.
            for (var i = 0; i < numerator.Count; i++)
            {
                s = (numerator[i] as string).Trim('(', ')');
                if (s.Length > 0)
                    numerator[i] = s;
                else
                {
                    numerator.RemoveAt(i);
                    i--;
                }
            }
            for (var i = 0; i < denominator.Count; i++)
            {
                s = (denominator[i] as string).Trim('(', ')');
                if (s.Length > 0)
                    denominator[i] = s;
                else
                {
                    denominator.RemoveAt(i);
                    i--;
                }
            }
            // remove ^
            uint p;
            // Replaces each powered token with plain copies appended at the end of the list: "m²"
            // becomes m, m, and "m^6" becomes six m tokens. The index steps back so the slot
            // emptied by the removal is visited again, and the appended copies are checked later
            // in the same loop.
            for (var i = 0; i < numerator.Count; i++)
            {
                s = numerator[i] as string;
                // remove ² and ³
                if (s.EndsWith("²"))
                {
                    numerator.RemoveAt(i);
                    i--;
                    s = s.TrimEnd('²');
                    numerator.Add(s);
                    numerator.Add(s);
                }
                if (s.EndsWith("³"))
                {
                    numerator.RemoveAt(i);
                    i--;
                    s = s.TrimEnd('³');
                    numerator.Add(s);
                    numerator.Add(s);
                    numerator.Add(s);
                }
                // remove ^
                if (s.IndexOf('^') >= 0)
                {
                    // Only a single '^' followed by an unsigned integer is expanded. A token such
                    // as "m^x" stays as it is and can cancel only against an identical token.
                    ss = s.Split('^');
                    if (ss.Length == 2)
                    {
                        if (uint.TryParse(ss[1], out p))
                        {
                            numerator.RemoveAt(i);
                            i--;
                            for (var j = 0; j < p; j++)
                                numerator.Add(ss[0]);
                        }
                    }
                }
            }
            // Expands the denominator the same way, so both sides hold only first-power tokens
            // before cancelling.
            for (var i = 0; i < denominator.Count; i++)
            {
                s = denominator[i] as string;
                // remove ² and ³
                if (s.EndsWith("²"))
                {
                    denominator.RemoveAt(i);
                    i--;
                    s = s.TrimEnd('²');
                    denominator.Add(s);
                    denominator.Add(s);
                }
                if (s.EndsWith("³"))
                {
                    denominator.RemoveAt(i);
                    i--;
                    s = s.TrimEnd('³');
                    denominator.Add(s);
                    denominator.Add(s);
                    denominator.Add(s);
                }
                // remove ^
                if (s.IndexOf('^') >= 0)
                {
                    ss = s.Split('^');
                    if (ss.Length == 2)
                    {
                        if (uint.TryParse(ss[1], out p))
                        {
                            denominator.RemoveAt(i);
                            i--;
                            for (var j = 0; j < p; j++)
                                denominator.Add(ss[0]);
                        }
                    }
                }
            }
            // compare numerator with denominator
            for (var i = 0; i < numerator.Count; i++)
            {
                // Cancels one numerator token against one equal denominator token at a time, using
                // culture-aware string comparison. After a match the index steps back, so the
                // token now in this slot is checked too. Example: numerator N, s, m, m against
                // denominator s, m, m leaves N alone.
                s = numerator[i] as string;
                for (var j = 0; j < denominator.Count; j++)
                    if (s.CompareTo(denominator[j]) == 0)
                    {
                        numerator.RemoveAt(i);
                        denominator.RemoveAt(j);
                        i--;
                        j--;
                        break;
                    }
            }
            // sort numerator
            for (var i = 0; i < numerator.Count; i++)
            {
                // Folds repeated tokens back into a power. Later copies of this token are removed
                // and counted, and the first copy is renamed, so m, s, m, m becomes m³, s. Tokens
                // keep the order of their first appearance.
                s = numerator[i] as string;
                p = 0;
                for (var j = i + 1; j < numerator.Count; j++)
                    if (s.CompareTo(numerator[j]) == 0)
                    {
                        numerator.RemoveAt(j);
                        j--;
                        p++;
                    }
                // p counts only the extra copies, so adding one gives the total. A total of 2 or 3
                // uses a superscript, and anything higher uses '^'; six m tokens become "m^6".
                if (p > 0)
                {
                    p++;
                    switch (p)
                    {
                        case 2:
                            numerator[i] = s + "²";
                            break;
                        case 3:
                            numerator[i] = s + "³";
                            break;
                        default:
                            numerator[i] = s + "^" + p.ToString();
                            break;
                    }
                }
            }
            // sort denominator
            for (var i = 0; i < denominator.Count; i++)
            {
                // Folds the denominator the same way.
                s = denominator[i] as string;
                p = 0;
                for (var j = i + 1; j < denominator.Count; j++)
                    if (s.CompareTo(denominator[j]) == 0)
                    {
                        denominator.RemoveAt(j);
                        j--;
                        p++;
                    }
                if (p > 0)
                {
                    p++;
                    switch (p)
                    {
                        case 2:
                            denominator[i] = s + "²";
                            break;
                        case 3:
                            denominator[i] = s + "³";
                            break;
                        default:
                            denominator[i] = s + "^" + p.ToString();
                            break;
                    }
                }
            }
        }
        // GetShortName
        private static string GetShortName(ArrayList numerator, ArrayList denominator)
        {
            // Both lists are empty when every factor cancelled or all inputs were blank. The
            // result is then the single-space symbol that the dimensionless units use.
            if (denominator.Count == 0 && numerator.Count == 0)
                return " ";
            // Numerator tokens are joined with single spaces in list order, as in "N s".
            var n = string.Empty;
            if (numerator.Count > 0)
                n = numerator[0] as string;
            for (var i = 1; i < numerator.Count; i++)
                n = n + " " + (numerator[i] as string);
            if (denominator.Count == 0)
                return n;
            // When no numerator factor is left, the fraction is written with 1, as in "1/K".
            if (n.Length == 0)
                n = "1";
            var d = denominator[0] as string;
            // A single denominator factor is written bare, as in "J/K". Two or more are bracketed
            // so the slash covers all of them, as in "J/(g K)", which is the form SplitShortName
            // accepts as input.
            if (denominator.Count == 1)
                return n + "/" + d;
            for (var i = 1; i < denominator.Count; i++)
                d = d + " "+(denominator[i] as string);
            return n + "/(" + d + ")";
        }
        // FractionShortName
        public static string FractionShortName(string ShortNameNumerator, string ShortNameDenominator)
        {
            // The denominator symbol is passed with the two lists swapped, so its numerator
            // factors join the result's denominator and its denominator factors join the result's
            // numerator. The second call then cancels across both symbols. Example: "J/(mol K)"
            // over "J/mol" cancels J and mol, leaves K in the denominator and gives "1/K".
            var numerator = new ArrayList();
            var denominator = new ArrayList();
            SplitShortName(ShortNameNumerator, numerator, denominator);
            SplitShortName(ShortNameDenominator, denominator, numerator);
            return GetShortName(numerator, denominator);
        }
        // FractionShortName
        public static string FractionShortName(string ShortNameDenominator)
        {
            // Reciprocal of one symbol. The blank first call adds nothing, so "m³" gives "1/m³"
            // and "m/s" gives "s/m".
            var numerator = new ArrayList();
            var denominator = new ArrayList();
            SplitShortName(" ", numerator, denominator);
            SplitShortName(ShortNameDenominator, denominator, numerator);
            return GetShortName(numerator, denominator);
        }
        // ProductShortName
        public static string ProductShortName(string ShortName1, string ShortName2)
        {
            // Both symbols go into the same lists, so their factors multiply and cancel. "N s/m²"
            // times "m²/s" gives "N", and "Pa" times "Pa" gives "Pa²".
            var numerator = new ArrayList();
            var denominator = new ArrayList();
            SplitShortName(ShortName1, numerator, denominator);
            SplitShortName(ShortName2, numerator, denominator);
            return GetShortName(numerator, denominator);
        }
        // ProductName
        public static string ProductName(string Name1, string Name2)
        {
            // Long names are joined literally without simplification, so equal inputs give "X
            // times X".
            return Name1 + " times " + Name2;
        }
        // FractionName
        public static string FractionName(string Name1, string Name2)
        {
            // Equal names cancel to the single-space blank used by dimensionless units. The
            // comparison ignores surrounding spaces but not case.
            if (Name1.Trim() == Name2.Trim())
                return " ";
            return Name1 + " per " + Name2;
        }
        // FractionName
        public static string FractionName(string Name)
        {
            // A blank name stays blank instead of becoming "per ".
            if (Name.Trim().Length == 0)
                return " ";
            return "per " + Name;
        }
        // FractionId
        public static IUnitId FractionId(IUnitId DenominatorId)
        {
            // The overloads without a Guid use Guid.NewGuid. Every call therefore returns a unit
            // that differs from all others, even for the same inputs. Pass a fixed Guid when the
            // result must be recognised again.
            return FractionId(Guid.NewGuid(), DenominatorId);
        }
        // FractionId
        public static IUnitId FractionId(IUnitId NumeratorId, IUnitId DenominatorId)
        {
            return FractionId(Guid.NewGuid(), NumeratorId, DenominatorId);
        }
        // FractionId
        public static IUnitId FractionId(Guid Guid, IUnitId NumeratorId, IUnitId DenominatorId)
        {
            // ShortName and Name are joined with " per " through FractionName, while the SI symbol
            // is simplified by FractionShortName. The SI names are wrapped in quotes before
            // FractionName compares them, so two units with the same SI name still give a blank SI
            // name.
            return new UnitId(
                Guid,
                FractionName(NumeratorId.ShortName, DenominatorId.ShortName),
                FractionName(NumeratorId.Name, DenominatorId.Name),
                FractionName("'" + NumeratorId.SI.Name + "'", "'" + DenominatorId.SI.Name + "'"),
                FractionShortName(NumeratorId.SI.ShortName, DenominatorId.SI.ShortName));
        }
        // FractionId
        public static IUnitId FractionId(Guid Guid, IUnitId DenominatorId)
        {
            // The reciprocal of Volume, matched by Guid, returns the shared ReciprocalVolume
            // instance and ignores the Guid argument. Any other unit, StandardVolume included,
            // gets a new unit with the given Guid.
            if (DenominatorId.Guid == Volume.Guid)
                return ReciprocalVolume;
            // The quoted SI name is never blank, so the SI name always reads "per '...'", even
            // when the denominator is dimensionless.
            return new UnitId(
                Guid,
                FractionName(DenominatorId.ShortName),
                FractionName(DenominatorId.Name),
                FractionName("'" + DenominatorId.SI.Name + "'"),
                FractionShortName(DenominatorId.SI.ShortName));
        }
        // ProductId
        public static IUnitId ProductId(IUnitId Id1, IUnitId Id2)
        {
            // Gives the product a fresh random Guid; see the Guid-less FractionId overloads.
            return ProductId(Guid.NewGuid(), Id1, Id2);
        }
        // ProductId
        public static IUnitId ProductId(Guid Guid, IUnitId Id1, IUnitId Id2)
        {
            // Names are joined literally with " times ", and only the SI symbol is simplified
            // through ProductShortName.
            return new UnitId(
                Guid,
                Id1.ShortName + " times " + Id2.ShortName,
                Id1.Name + " times " + Id2.Name,
                "'" + Id1.SI.Name + "' times '" + Id2.SI.Name + "'",
                ProductShortName(Id1.SI.ShortName, Id2.SI.ShortName));
        }
        // UnitIdSquare
        public static IUnitId UnitIdSquare(IUnitId Id)
        {
            return UnitIdSquare(Guid.NewGuid(), Id);
        }
        // UnitIdSquare
        public static IUnitId UnitIdSquare(Guid Guid, IUnitId Id)
        {
            // Short symbols of up to 3 characters are suffixed directly, such as "Pa²". Longer
            // ones are bracketed so the power covers the whole unit, such as "(J/K)²". Symbols
            // with a '/' or an inner space are always bracketed, so "m/s" becomes "(m/s)²".
            return new UnitId(Guid, Id.ShortName + " square", Id.Name + " square", "Square " + Id.SI.Name,
                (Id.SI.ShortName.Length <= 3 && Id.SI.ShortName.Trim().IndexOfAny(new[] { '/', ' ' }) < 0 ? Id.SI.ShortName : '(' + Id.SI.ShortName + ')') + "²");
        }
        // UnitIdCubic
        public static IUnitId UnitIdCubic(IUnitId Id)
        {
            return UnitIdCubic(Guid.NewGuid(), Id);
        }
        // UnitIdCubic
        public static IUnitId UnitIdCubic(Guid Guid, IUnitId Id)
        {
            // Follows the same bracketing rule as UnitIdSquare but with ³. "m" gives "m³", while
            // "J/g", three characters long but containing '/', gives "(J/g)³".
            return new UnitId(Guid, Id.ShortName + " cubic", Id.Name + " cubic", "Cubic " + Id.SI.Name,
                (Id.SI.ShortName.Length <= 3 && Id.SI.ShortName.Trim().IndexOfAny(new[] { '/', ' ' }) < 0 ? Id.SI.ShortName : '(' + Id.SI.ShortName + ')') + "³");
        }
        // UniqueUnitIds
        public static IUnitId[] UniqueUnitIds(IUnitId[] UnitIds)
        {
            // Keeps one unit per Guid. A later duplicate replaces the earlier entry and moves to
            // the end, so A, B, A2, where A2 shares A's Guid, gives B, A2. Elements must be
            // non-null for the Guid reads.
            var r = new ArrayList();
            for (var i = 0; i < UnitIds.Length; i++)
            {
                for (var j = 0; j < r.Count; j++)
                    if ((r[j] as IUnitId).Guid == UnitIds[i].Guid)
                    {
                        r.RemoveAt(j);
                        break;
                    }
                r.Add(UnitIds[i]);
            }
            // An empty input gives an empty array.
            return r.ToArray(typeof(IUnitId)) as IUnitId[];
        }
        // PreDef
        public static ArrayReadOnlyScalar<IUnitId> PreDef
        {
            get
            {
                // The list is built on first access and cached. GetFields returns public fields,
                // which are filtered to static IUnitId fields, so Null and the None family are
                // included. GetValue ignores its target argument for static fields. The static
                // constructor has run before this getter, so each field already holds its
                // instance. Reflection does not promise that fields come back in declaration
                // order.
                if (PreDef_ == null)
                    PreDef_ = typeof(UnitId).GetFields().Filter(fix => fix.IsStatic && fix.FieldType == typeof(IUnitId))
                        .Convert(fix => fix.GetValue(fix) as IUnitId);
                return PreDef_;
            }
        }
        // ClassVersion
        private static int ClassVersion = 1;
        // PreDef_
        private static IUnitId[] PreDef_;
        // UnitId
        static UnitId()
        {
            // Guid
            var NullGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39A099");
            // Every Guid is a fixed literal, so a unit keeps the same identity between runs.
            // SetObjectData restores the stored Guid, and the Guid comparisons in this class
            // recognise a predefined unit only while its literal stays the same. Guid parsing
            // ignores hex case.
            var NoneGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA00");
            var CurrentGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA01");
            var LengthGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA02");
            var MassGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA03");
            var MolGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA04");
            var TemperatureGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA05");
            var TimeGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA06");
            var LuminosityGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA07");
            var InformationGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA08");
            var NoneSiOnlyGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA09");
            var NoneCostGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA10");
            var NoneWeightFactorGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA11");
            var NoneFractiongGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA13");
            var NoneIntegerGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA14");
            var NoneRateGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA15");
            var NoneGammaGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA16");
            // UnitId
            // Null
            Null = new UnitId(NullGuid, "not assigned", "Not assigned", "not assigned", "n/a");
            // Dimensionless entries pass a single space as SI name and symbol. This matches the
            // blank that GetShortName and FractionName produce, and SplitShortName trims it away.
            None = new UnitId(NoneGuid, "absolute", "Absolute", " ", " ");
            NoneSiOnly = new UnitId(NoneSiOnlyGuid, "inconvertible", "Inconvertible", " ", " ");
            NoneCostFunction = new UnitId(NoneCostGuid, "cost", "Cost function", " ", " ");
            NoneWeightFactor = new UnitId(NoneWeightFactorGuid, "weight", "Weight factor", " ", " ");
            NoneFraction = new UnitId(NoneFractiongGuid, "fraction", "Fraction", " ", " ");
            NoneInteger = new UnitId(NoneIntegerGuid, "integer", "Integer", " ", " ");
            NoneRate = new UnitId(NoneRateGuid, "rate", "Rate", " ", " ");
            NoneGamma = new UnitId(NoneGammaGuid, "gamma", "Gamma", " ", " ");
            Current = new UnitId(CurrentGuid, "current", "Current", "Ampere", "A");
            // ==================================
            // SI units
            Length = new UnitId(LengthGuid, "length", "Length", "meter", "m");
            var LengthSmallGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA17");
            // Gets its own Guid but repeats Length's names and SI symbol.
            LengthSmall = new UnitId(LengthSmallGuid, "length", "Length", "meter", "m");
            // Mass uses gram, not kilogram, as its SI unit, so the mass-based symbols below are
            // per gram, as in "g/mol" and "J/(g K)".
            Mass = new UnitId(MassGuid, "mass", "Mass", "gram", "g");
            Mol = new UnitId(MolGuid, "mol", "Mol number", "mol", "mol");
            Temperature = new UnitId(TemperatureGuid, "temperature", "Temperature", "Kelvin", "K");
            Time = new UnitId(TimeGuid, "time", "Time", "second", "s");
            var TimePerEventGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA12");
            // Shares Time's names for second and its symbol "s", but has its own Guid.
            TimePerEvent = new UnitId(TimePerEventGuid, "time", "Event time", "second", "s");
            LuminousIntensity = new UnitId(LuminosityGuid, "intensity", "Luminous Intensity", "candela", "cd");
            Information = new UnitId(InformationGuid, "information", "Information", "bit", "b");
            // ==================================
            var DipoleMomentumGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA20");
            var ThermalConductivityGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA21");
            var ViscosityGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA22");
            var StandardVolumeGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA23");
            var ReciprocalPressureGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA24");
            var ReciprocalTemperatureGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA25");
            var PressureSquareGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA26");
            var AreaGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA30");
            var EnergyGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA31");
            var ForceGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA32");
            var FrequencyGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA33");
            var EntropyGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA34");
            var PowerGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA35");
            var PressureGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA36");
            var VolumeGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA37");
            var VoltageGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA38");
            var VelocityGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA39");
            var ReciprocalVolumeGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA3A");
            var ViscosityKinematicMassGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA3B");
            var ViscosityKinematicMolGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA3C");
            var SurfaceEnergyDensityGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA3D");
            var AngleGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA3E");
            var OpacityGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA3F");
            // SI derived units
            Angle = new UnitId(AngleGuid, "angle", "Angle", "degree", "°");
            Area = new UnitId(AreaGuid, "area", "Area", "square meter", "m²");
            DipoleMomentum = new UnitId(DipoleMomentumGuid, "momentum", "Dipole momentum", "Coulomb meter", "C m");
            Energy = new UnitId(EnergyGuid, "energy", "Energy", "Joule", "J");
            Force = new UnitId(ForceGuid, "force", "Force", "Newton", "N");
            Frequency = new UnitId(FrequencyGuid, "frequency", "Frequency", "Hertz", "Hz");
            Entropy = new UnitId(EntropyGuid, "entropy", "Entropy", "Joule per Kelvin", "J/K");
            Opacity = new UnitId(OpacityGuid, "opacity", "Image opacity", " ", " ");
            Power = new UnitId(PowerGuid, "power", "Power", "Watt", "W");
            Pressure = new UnitId(PressureGuid, "pressure", "Pressure", "Pascal", "Pa");
            Volume = new UnitId(VolumeGuid, "volume", "Volume", "cubic meter", "m³");
            Voltage = new UnitId(VoltageGuid, "voltage", "Voltage", "Volt", "V");
            Velocity = new UnitId(VelocityGuid, "velocity", "Velocity", "meter per second", "m/s");
            Viscosity = new UnitId(ViscosityGuid, "viscosity", "Viscosity", "Newton second per square meter", "N s/m²");
            ViscosityKinematicMass = new UnitId(ViscosityKinematicMassGuid, "viscosity", "Kinematic mass viscosity", "square meter per second", "m²/s");
            ViscosityKinematicMol = new UnitId(ViscosityKinematicMolGuid, "viscosity", "Kinematic mol viscosity", "square meter grams per second and mol", "m²g/s mol");
            ReciprocalPressure = new UnitId(ReciprocalPressureGuid, "reciprocal pressure", "Reciprocal pressure", "per Pascal", "1/Pa");
            ReciprocalTemperature = new UnitId(ReciprocalTemperatureGuid, "reciprocal temperature", "Reciprocal temperature", "per Kelvin", "1/K");
            PressureSquare = new UnitId(PressureSquareGuid, "pressure square", "Pressure square", "Pascal square", "Pa²");
            ReciprocalVolume = new UnitId(ReciprocalVolumeGuid, "reciprocal volume", "Reciprocal volume", "per cubic meter", "1/m³");
            StandardVolume = new UnitId(StandardVolumeGuid, "volume", "Standard volume", "cubic meter", "m³");
            SurfaceEnergyDensity = new UnitId(SurfaceEnergyDensityGuid, "density", "Surface energy density", "Joule per square meter", "J/m²");
            // Thermal conductivity
            // W/mt/K - SI
            ThermalConductivity = new UnitId(ThermalConductivityGuid, "conductivity", "Thermal conductivity", "Watt per meter degree Kelvin", "W/(m K)");
            var MassDensityGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA40");
            var MassVolumeGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA41");
            var MassEntropyGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA42");
            var MassEnergyGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA43");
            var MassFluxGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA44");
            var MassFlowGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA45");
            var MassConcentrationGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA46");
            var MassDensitySquareGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA47");
            var MassVolumeSquareGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA48");
            var MolarDensityGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA80");
            var MolarVolumeGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA81");
            var MolarEntropyGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA82");
            var MolarEnergyGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA83");
            var MolarFluxGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA84");
            var MolarFlowGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA85");
            var MolarConcentrationGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA86");
            var MolarMassGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA87");
            var MolarDensitySquareGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA88");
            var MolarVolumeSquareGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AA89");
            var CompressibilityGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAa1");
            var ReducedGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAa2");
            var AcentricFactorGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAa3");
            var PressureChangeGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAa4");
            var RelativeErrorGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAa5");
            var TemperaturePerPressureGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAa6");
            var TemperaturePerMolarVolumeGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAa7");
            var TemperaturePerMassVolumeGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAa8");
            var ProbabilityGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAa9");
            var VaporLiquidRatioGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAb0");
            var RadiationActivityGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAb1");
            var RadiationAbsorbedDoseGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAb2");
            var RadiationDoseEquivalentGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAb3");
            var RadiationExposureGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAb4");
            var ColorChannelGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAb5");
            var ResolutionGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAb6");
            var PixelGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAb7");
            var CounterIndexGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAb8");
            var RelativeLengthGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAb9");
            var PixelLocationGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAc0");
            var PixelSiOnlyGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAc1");
            var RelativeAreaGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAc2");
            var RelativeValueGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAc3");
            var PixelSmallGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAc4");
            var RateSpatialSensitivityGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAc5");
            var ErrorSpatialSensitivityGuid = new Guid("206128F8-F940-4663-B63C-EBB4EA39AAc6");
            // not SI derived
            Compressibility = new UnitId(CompressibilityGuid, "compressibility", "Compressibility", " ", " ");
            Reduced = new UnitId(ReducedGuid, "reduced", "Reduced", " ", " ");
            ColorChannel = new UnitId(ColorChannelGuid, "color", "Color channel", " ", " ");
            CounterIndex = new UnitId(CounterIndexGuid, "index", "Counter index", " ", " ");
            Resolution = new UnitId(ResolutionGuid, "resolution", "Image resolution", "Dots per inch", "dpi");
            Pixel = new UnitId(PixelGuid, "pixels", "Pixel amount", "Pixels", "pix");
            PixelSiOnly = new UnitId(PixelSiOnlyGuid, "pixels", "Pixels", "Pixels", "pix");
            PixelLocation = new UnitId(PixelLocationGuid, "pixels", "Pixels", "Pixels", " ");
            PixelSmall = new UnitId(PixelSmallGuid, "pixels", "Pixels", "Pixels", "pix");
            AcentricFactor = new UnitId(AcentricFactorGuid, "factor", "Acentric factor", " ", " ");
            PressureChange = new UnitId(PressureChangeGuid, "pressure", "Pressure change", "Pascal per second", "Pa/s");
            RadiationActivity = new UnitId(RadiationActivityGuid, "radiation", "Radiation activity", "Becquerel", "Bq");
            RadiationAbsorbedDose = new UnitId(RadiationAbsorbedDoseGuid, "dose", "Absorbed dose", "Gray", "Gy");
            RadiationDoseEquivalent = new UnitId(RadiationDoseEquivalentGuid, "dose", "Dose equivalent", "Sievert", "Sv");
            RadiationExposure = new UnitId(RadiationExposureGuid, "radiation", "Radiation exposure", "Röntgen", "R");
            RelativeError = new UnitId(RelativeErrorGuid, "error", "Relative error", " ", " ");
            RelativeLength = new UnitId(RelativeLengthGuid, "length", "Relative length", " ", " ");
            RelativeArea = new UnitId(RelativeAreaGuid, "area", "Relative area", " ", " ");
            RelativeValue = new UnitId(RelativeValueGuid, "relative value", "Relative value", " ", " ");
            Probability = new UnitId(ProbabilityGuid, "probability", "Probability", " ", " ");
            VaporLiquidRatio = new UnitId(VaporLiquidRatioGuid, "ratio", "Vapor-liquid-ratio", " ", " ");
            TemperaturePerPressure = new UnitId(TemperaturePerPressureGuid, "temperature per pressure", "Temperature difference per pressure", "Kelvin per Pascal", "K/Pa");
            TemperaturePerMolarVolume = new UnitId(TemperaturePerMolarVolumeGuid, "temperature per volume", "Temperature difference per molar volume", "Kelvin and mol per cubic meter", "(mol K)/m³");
            TemperaturePerMassVolume = new UnitId(TemperaturePerMassVolumeGuid, "temperature per volume", "Temperature difference per mass volume", "Kelvin and gram per cubic meter", "(g K)/m³");
            // RateSpatialSensitivity and ErrorSpatialSensitivity share the SI name and the symbol
            // "1/m" and differ only by Guid.
            RateSpatialSensitivity = new UnitId(RateSpatialSensitivityGuid, "sensitivity", "Rate spatial sensitivity", "Change per meter", "1/m");
            ErrorSpatialSensitivity = new UnitId(ErrorSpatialSensitivityGuid, "sensitivity", "Error spatial sensitivity", "Change per meter", "1/m");
            MassConcentration = new UnitId(MassConcentrationGuid, "concentration", "Mass concentration", " ", " ");
            MassDensity = new UnitId(MassDensityGuid, "density", "Mass density", "gram per cubic meter", "g/m³");
            MassVolume = new UnitId(MassVolumeGuid, "volume", "Mass volume", "cubic meter per gram", "m³/g");
            MassEntropy = new UnitId(MassEntropyGuid, "entropy", "Mass entropy", "Joule per gram and Kelvin", "J/(g K)");
            MassEnergy = new UnitId(MassEnergyGuid, "energy", "Mass energy", "Joule per gram", "J/g");
            MassFlux = new UnitId(MassFluxGuid, "flux", "Mass flux", "gram per second and square meter", "g/(s m²)");
            MassFlow = new UnitId(MassFlowGuid, "flow", "Mass flow", "gram per second", "g/s");
            // Uses "^6" because only ² and ³ have superscripts here. SplitShortName expands this
            // into repeated factors and folds them back into the same form.
            MassDensitySquare = new UnitId(MassDensitySquareGuid, "density square", "Mass density square", "square gram per meter by the power 6", "g²/m^6");
            MassVolumeSquare = new UnitId(MassVolumeSquareGuid, "volume square", "Mass volume square", "meter by the power 6 per square gram", "m^6/g²");
            MolarConcentration = new UnitId(MolarConcentrationGuid, "concentration", "Molar concentration", " ", " ");
            MolarDensity = new UnitId(MolarDensityGuid, "density", "Molar density", "mol per cubic meter", "mol/m³");
            MolarVolume = new UnitId(MolarVolumeGuid, "volume", "Molar volume", "cubic meter per mol", "m³/mol");
            MolarEntropy = new UnitId(MolarEntropyGuid, "entropy", "Molar entropy", "Joule per mol and Kelvin", "J/(mol K)");
            MolarEnergy = new UnitId(MolarEnergyGuid, "energy", "Molar energy", "Joule per mol", "J/mol");
            MolarFlux = new UnitId(MolarFluxGuid, "flux", "Molar flux", "mol per second and square meter", "mol/(s m²)");
            MolarFlow = new UnitId(MolarFlowGuid, "flow", "Molar flow", "mol per second", "mol/s");
            MolarMass = new UnitId(MolarMassGuid, "mass", "Molar mass", "gram per mol", "g/mol");
            MolarDensitySquare = new UnitId(MolarDensitySquareGuid, "density square", "Molar density square", "mol per meter by the power 6", "mol²/m^6");
            MolarVolumeSquare = new UnitId(MolarVolumeSquareGuid, "volume square", "Molar volume square", "meter by the power 6 per mol", "m^6/mol²");
        }
        // Used_
        private bool Used_ = false;
        // UnitId
        protected UnitId()
        {
        }
        // UnitId
        public UnitId(Guid Guid, string ShortName, string Name, string SI_Name, string SI_ShortName)
        {
            // Guid
            Guid_ = Guid;
            ShortName_ = ShortName;
            Name_ = Name;
            // The SI descriptor refers back to this unit and is created with 1 and 0 as its last
            // two arguments. SetObjectData rebuilds it the same way, and only its name and symbol
            // are serialized.
            SI_ = new UnitLinearCast(this, SI_Name, SI_ShortName, 1d, 0d);
        }
        // UnitId
        public UnitId(string ShortName, string Name, string SI_Name, string SI_ShortName)
            : this(Guid.NewGuid(), ShortName, Name, SI_Name, SI_ShortName)
        {
        }
        #region IBasicsUnitId Members
        // Guid
        public virtual Guid Guid
        {
            // The Guid used by every unit-to-unit comparison in this class. It is Guid.Empty after
            // the protected constructor until SetObjectData sets it.
            get { return Guid_; }
        }
        // Guid_
        private Guid Guid_ = Guid.Empty;
        // Name
        public virtual string Name
        {
            get { return Name_; }
        }
        // Name_
        private string Name_ = string.Empty;
        // ShortName
        public virtual string ShortName
        {
            get { return ShortName_; }
        }
        // ShortName_
        private string ShortName_ = string.Empty;
        // SI
        public virtual IUnitLinearCast SI
        {
            // Null on an instance made by the protected constructor until SetObjectData runs.
            // GetObjectData and ToString both read it.
            get { return SI_; }
        }
        // SI_
        private IUnitLinearCast SI_ = null;
        #endregion
        #region IBasicsUnitId Members
        // Used
        public bool Used
        {
            // A plain flag. Nothing in this class reads it, and it is not serialized.
            get { return Used_; }
            set { Used_ = value; }
        }
        #endregion
        #region IBasicsIRecurSerializable Members
        // GetObjectData
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext StreamingContext)
        {
            // Each value is stored under the prefix, an underscore and a slot number. For example,
            // prefix "u" writes "u_1", "u_1a" and "u_2" through "u_6".
            prefix += "_";
            // Slot 1 holds ClassVersion and slot 1a holds the Guid. SetObjectData checks whether
            // slot 1 parses as an integer to choose how it reads the rest.
            info.AddValue(prefix + 1.ToString(), ClassVersion.ToString());
            info.AddValue(prefix + 1.ToString() + "a", Guid_.ToString());
            info.AddValue(prefix + 2.ToString(), Name_);
            info.AddValue(prefix + 3.ToString(), SI_.Name);
            info.AddValue(prefix + 4.ToString(), SI_.ShortName);
            // Origin comes from the base class. The SI descriptor is saved only as its name and
            // symbol.
            info.AddValue(prefix + 5.ToString(), Origin);
            info.AddValue(prefix + 6.ToString(), ShortName_);
        }
        // SetObjectData
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext StreamingContext)
        {
            prefix += "_";
            // Slot 1 holds either a non-negative version number or a Guid string. With a version
            // number, the Guid is read from slot 1a; with a Guid string, the Guid is read from
            // slot 1 itself and the version is set to -1.
            var s = info.GetString(prefix + 1.ToString());
            var i = 0;
            if (int.TryParse(s, out i) && i >= 0)
                Guid_ = new Guid(info.GetString(prefix + 1.ToString() + "a"));
            else
            {
                i = -1;
                Guid_ = new Guid(s);
            }
            Name_ = info.GetString(prefix + 2.ToString());
            // Rebuilds the SI descriptor from its stored name and symbol with the same 1 and 0 the
            // constructor passes.
            SI_ = new UnitLinearCast(this, info.GetString(prefix + 3.ToString()), info.GetString(prefix + 4.ToString()), 1d, 0d);
            Origin = info.GetString(prefix + 5.ToString());
            // ShortName is read from slot 6 only for version 1 or later. For version 0, or when
            // slot 1 held the Guid, it falls back to Name.
            ShortName_ = (i >= 1 ? info.GetString(prefix + 6.ToString()) : Name_);
        }
        #endregion
        #region ISerializable Members
        #endregion
        #region object Members
        // ToString
        public override string ToString()
        {
            // Needs SI_ to be set. InstanceId comes from the base class.
            return "Obj=" + InstanceId.ToString() + ".SI=" + SI_.ShortName + ".ShortName=" + ShortName + ".Name=" + Name + ".Guid=" + Guid_.ToString();
        }
        #endregion
        #region IComparable Members
        // CompareTo
        public int CompareTo(object obj)
        {
            // Returning -1 makes null sort after any unit.
            if (obj == null)
                return -1;
            var Type = obj.GetType();
            // Two units compare by Guid, so their order follows Guid order, not names. A string is
            // compared with the long Name, not ShortName, using culture-aware ordering.
            if (typeof(IUnitId).IsAssignableFrom(Type))
                return Guid_.CompareTo((obj as IUnitId).Guid);
            else if (typeof(string).IsAssignableFrom(Type))
                return Name_.CompareTo(obj);
            // Any other type of object sorts before this unit.
            return 1;
        }
        #endregion
    }
}
