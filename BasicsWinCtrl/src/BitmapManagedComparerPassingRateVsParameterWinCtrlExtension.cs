/*
 * Supplies labels, descriptions, icons, units and value access for the ParameterTypes and
 * FunctionTypes enumerations nested in BitmapManagedComparerPassingRateVsParameterWinCtrl, plus a
 * compact name builder for an array of comparison results. ParameterSet writes one swept value
 * into a BitmapComparerParameter or a BitmapComparerData, and ParameterGet reads the same quantity
 * back, so a value set for a sweep can be recovered later for display. ToUnitId chooses the unit
 * that a parameter or result value is formatted in. DisplayName for a BitmapComparerData array
 * combines DisplayShortName, ParameterGet and ToUnitId into one label. ValueGet for FunctionTypes
 * reads the result statistics per color channel. The methods keep no state of their own; they only
 * read or change the objects passed to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;


using Basics;
using BasicsWinCtrl;


using ParameterTypes = BasicsWinCtrl.BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes;

namespace BasicsWinCtrl
{
    #region BitmapManagedComparerPassingRateVsParameterWinCtrl
        #region Class Extension Methods
    /// <summary>
    /// Stateless extension methods. Each call works only on its arguments, so the methods can be
    /// called in any order, except that a Distance value must only be set or read on a parameter
    /// that passes IsValidParameter.
    /// </summary>
    public static class BitmapManagedComparerPassingRateVsParameterWinCtrlExtension
    {
        #region BitmapManagedComparerPassingRateVsParameterWinCtrl
        #region Name creation
        /// <summary>
        /// Builds a compact label for a set of comparison results, reading only the first element.
        /// The label is the mapping type's short name with an abs/rel marker, followed by entries
        /// for the tolerance, the swept parameter and any added client noise. All spaces are
        /// removed at the end. A null array yields "N/A". ClientUnregistered may be null or empty;
        /// that drops the noise entry and makes the mapped-value unit fall back to the color
        /// channel.
        /// </summary>
        public static string DisplayName(this BitmapComparerData[] bcd, IUnitSystem UnitSystem, BitmapManaged ClientUnregistered)
        {
            if (bcd == null) return "N/A";
            // The noise entry appears only when the client's "dose noise" tag holds a
            // BitmapColorMapGaussianNoise; any other tag value becomes null through the as cast
            // and adds nothing.
            BitmapColorMapGaussianNoise gn = ClientUnregistered.IsNotNullOrEmpty() ? ClientUnregistered.Tags["dose noise"] as BitmapColorMapGaussianNoise : null;

            // The swept parameter type comes from the first result's Tag. A Tag that is not
            // ParameterData gives undefined, which matches no case in the switch below, so only
            // the tolerance entry is added.
            BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes p = bcd[0].Tag is BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterData ? ((BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterData)bcd[0].Tag).ParameterType : BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.undefined;
            BitmapComparerToleranceModes t = bcd[0].Parameter.ToleranceMode;
            // The comparer parameter of the first result supplies every value, flag and step shown
            // in the label.
            BitmapComparerParameter c = bcd[0].Parameter;

            // Marks the tolerance mode: relative gives "rel", and every other mode gives "abs".
            string FileType = t == BitmapComparerToleranceModes.relative ? "rel" : "abs";
            ImageInfo ii = ClientUnregistered.IsNotNullOrEmpty() ? ClientUnregistered.ImageContext.ImageInfo : null;
            // Takes the first unit of the client's image info and uses UnitId.ColorChannel when
            // there is no image info.
            IUnitId UnitIdMapValue = ii != null ? ii.UnitId.ToObjectArray()[0] : UnitId.ColorChannel;
            // The base of the label is the short name of the mapping type, with its first letter
            // capitalized.
            string Type = bcd[0].BitmapComparerMappingType.DisplayShortName().CapitalizeFirst();

            // The mode marker goes inside an existing bracket, or a new bracket is appended:
            // "Name(x)" becomes "Name(x,abs)" and "Name" becomes "Name(abs)". Only the first ')'
            // is used.
            int closingBracket = Type.IndexOf(')');
            if (closingBracket >= 0) Type = Type.Insert(closingBracket, "," + FileType);
            else Type = Type + "(" + FileType + ")";
    
            // append figures of merit

            List<string> af = new List<string>();

            // tolerance added to any map

            if (p != ParameterTypes.Tolerance)
            {
                // Every swept parameter other than the tolerance itself gets a tolerance entry,
                // built from the short name "tol".
                string tName = ParameterTypes.Tolerance.DisplayShortName(UnitIdMapValue);
                // The tolerance is converted from SI into the unit that the unit system maps to
                // the tolerance unit id (RelativeError), so the label follows the unit system
                // passed in.
                string tolerance = tName.CapitalizeAllFirst() + "=" + (ParameterGet(ParameterTypes.Tolerance, c, bcd[0])).UnitStringFromSI(UnitSystem[ParameterTypes.Tolerance.ToUnitId(c)]);
                // Here the marker is inserted before the first closing bracket of the formatted
                // tolerance with no comma in front, or is appended in a new bracket when the text
                // has none.
                int closingBracket2 = tolerance.IndexOf(')');
                if (closingBracket2 >= 0) tolerance = tolerance.Insert(closingBracket2, FileType);
                else tolerance = tolerance + "(" + FileType + ")";

                af.Add(tolerance);
            }

            // Only the five listed parameter types add an entry of their own; resolution, noise,
            // smoothing and tolerance sweeps add nothing in this switch.
            switch (p)
            {
                case ParameterTypes.Distance:
                    // The IsValidParameter check comes first, so ParameterGet only reads Distance
                    // from a parameter of the distance type.
                    if (ParameterTypes.Distance.IsValidParameter(c)) af.Add(p.DisplayShortName(UnitIdMapValue).CapitalizeAllFirst().Replace(" ", "") + "=" + (ParameterGet(p, c, bcd[0])).UnitStringFromSI(UnitSystem[p.ToUnitId(c)]));
                    break;

                case ParameterTypes.ReferenceMappingRangeRelativeMin:
                    // A relative threshold is listed only when the range is relative, the cutoff
                    // flag is on and the threshold is above 0.0. A threshold of zero or less is
                    // left out.
                    if (!c.ReferenceMappingRangeIsAbsolute && c.ReferenceMappingRangeCutoffValue && ParameterGet(p, c, bcd[0]) > 0.0) af.Add(ParameterTypes.ReferenceMappingRangeRelativeMin.DisplayShortName(UnitIdMapValue).CapitalizeAllFirst() + "=" + (ParameterGet(p, c, bcd[0])).UnitStringFromSI(UnitSystem[p.ToUnitId(c)]));
                    break;

                case ParameterTypes.ReferenceMappingRangeAbsoluteMin:
                    // The absolute threshold follows the same rule as the relative one, but only
                    // when the range is in absolute mode.
                    if (c.ReferenceMappingRangeIsAbsolute && c.ReferenceMappingRangeCutoffValue && ParameterGet(p, c, bcd[0]) > 0.0) af.Add(ParameterTypes.ReferenceMappingRangeAbsoluteMin.DisplayShortName(UnitIdMapValue).CapitalizeAllFirst() + "=" + (ParameterGet(p, c, bcd[0])).UnitStringFromSI(UnitSystem[p.ToUnitId(c)]));
                    break;

                case ParameterTypes.ReferenceMappedValueAbsolute:
                    // A mapped-value sweep shows its step width instead of its current value, and
                    // only when the range mode matches the type. Absolute uses
                    // ReferenceMappingStepAbsolute.
                    if (c.ReferenceMappingRangeIsAbsolute) af.Add("Step=" + c.ReferenceMappingStepAbsolute.UnitStringFromSI(UnitSystem[p.ToUnitId(c)]));
                    break;

                case ParameterTypes.ReferenceMappedValueRelative:
                    // The relative counterpart shows ReferenceMappingStepRelative, and only when
                    // the range mode is relative.
                    if (!c.ReferenceMappingRangeIsAbsolute) af.Add("Step=" + c.ReferenceMappingStepRelative.UnitStringFromSI(UnitSystem[p.ToUnitId(c)]));
                    break;
            }

            // The Gaussian standard deviation is formatted in the "%" unit of RelativeValue after
            // a ± sign, and spaces inside the value are removed.
            if (gn != null) af.Add("Noise=±" + ((double)gn.StandardDeviation).UnitStringFromSI(Unit.RelativeValue["%"]).Replace(" ", string.Empty));
            // The entries are combined through Concat with "-" and followed by a trailing "-",
            // directly after the bracketed name. With no entries, the name stays unchanged.
            if (af.Count > 0) Type = Type + af.ToArray().Concat("-") + "-";

            // finish

            return Type.Replace(" ", "");
        }

        /// <summary>
        /// Gives the long lowercase label of a parameter type. Only the two mapped-value types
        /// depend on the unit: they use its short name and fall back to fixed text when the unit is
        /// null. Unlisted values, such as undefined, return the enum name.
        /// </summary>
        public static string DisplayName(this BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes Type, IUnitId UnitIdMapValue)
        {
            // The unit is converted with ToPreDef before its short name is read. DisplayShortName
            // and the other methods use the unit exactly as given.
            UnitIdMapValue = UnitIdMapValue.ToPreDef();
            switch (Type)
            {
                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.Tolerance:
                    return "tolerance";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.Distance:
                    return "distance";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappingRangeAbsoluteMin:
                    return "absolute minimum threshold";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappingRangeRelativeMin:
                    return "relative minimum threshold";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceResolution:
                    return "reference resolution";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientResolution:
                    return "client resolution";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientNoiseAbsolute:
                    return "client global noise";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientNoiseRelative:
                    return "client local noise";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientSmoothing:
                    return "client smoothing";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappedValueAbsolute:
                    return UnitIdMapValue != null ? UnitIdMapValue.ShortName : "absolute reference value";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappedValueRelative:
                    return UnitIdMapValue != null ? "relative " + UnitIdMapValue.ShortName : "relative reference value";

                default:
                    return Type.ToString();
            }
        }

        /// <summary>
        /// Gives the abbreviated labels used when names are built. Spaces such as the one in "abs
        /// min" are kept here and are only stripped by the final Replace in DisplayName for result
        /// arrays.
        /// </summary>
        public static string DisplayShortName(this BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes Type, IUnitId UnitIdMapValue)
        {
            switch (Type)
            {
                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.Tolerance:
                    return "tol";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.Distance:
                    return "dis";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappingRangeAbsoluteMin:
                    return "abs min";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappingRangeRelativeMin:
                    return "rel min";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceResolution:
                    return "ref res";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientResolution:
                    return "res";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientNoiseAbsolute:
                    return "global noise";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientNoiseRelative:
                    return "local noise";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientSmoothing:
                    return "smoothing";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappedValueAbsolute:
                    // With a unit, the absolute mapped value is labelled by the unit's short name
                    // alone; "abs ref" is used only when the unit is null.
                    return UnitIdMapValue != null ? UnitIdMapValue.ShortName : "abs ref";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappedValueRelative:
                    // The relative variant prefixes the unit's short name with "rel ", or uses
                    // "rel ref" when the unit is null.
                    return UnitIdMapValue != null ? "rel " + UnitIdMapValue.ShortName : "rel ref";

                default:
                    return Type.ToString();
            }
        }

        /// <summary>
        /// Gives one explanatory sentence per parameter type. Unlisted values return the enum name.
        /// </summary>
        public static string Description(this BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes Type, IUnitId UnitIdMapValue)
        {
            switch (Type)
            {
                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.Tolerance:
                    return "Test tolerance to calculate comparison map.";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.Distance:
                    return "Test distance to calculate distance to agreement used in the comparison map.";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappingRangeAbsoluteMin:
                    return "Comparison points with values below this absolute minimum threshold are ignored.";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappingRangeRelativeMin:
                    return "Comparison points with values below this absolute minimum threshold are ignored, limitation is relative to maximum range value.";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceResolution:
                    return "Resolution of reference image is varied. Note that client is projected to reference coordinates.";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientResolution:
                    return "Resolution of client image is varied.";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientNoiseAbsolute:
                    return "Noise proportional to client global maximum is added to client image.";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientNoiseRelative:
                    return "Noise proportional to local client value is added to client image.";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientSmoothing:
                    return "Client image is smoothed using a convolution filter. Smoothing is controlled by a weight factor.";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappedValueRelative:
                    return "Comparison points as function of relative reference values.";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappedValueAbsolute:
                    return "Comparison points as function of absolute reference values.";

                default:
                    return Type.ToString();
            }
        }

        /// <summary>
        /// Composes an icon from predefined images. ToBitmapOverlay prepares a base image with the
        /// given factor and alignment, and each Overlay call lays a second image over the result
        /// with its own factor and alignment. Unlisted values give the empty icon.
        /// </summary>
        public static Bitmap ToIconBitmap(this BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes Type, IconSize Size, IUnitId UnitIdMapValue)
        {
            switch (Type)
            {
                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.Tolerance:
                    return Resources.Icons.PreDef.Epsilon.ToBitmap(Size);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.Distance:
                    return Resources.Icons.PreDef.RangeAbsoluteMm.ToBitmap(Size);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappingRangeAbsoluteMin:
                    return Resources.Icons.PreDef.Threshold.ToBitmapOverlay(Size, 0.7f, ContentAlignment.TopRight).Overlay(Resources.Icons.PreDef.AbsoluteBlue.ToBitmap(Size), 0.5f, ContentAlignment.BottomLeft);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappingRangeRelativeMin:
                    return Resources.Icons.PreDef.Threshold.ToBitmapOverlay(Size, 0.7f, ContentAlignment.TopRight).Overlay(Resources.Icons.PreDef.Percent.ToBitmap(Size), 0.5f, ContentAlignment.BottomLeft);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceResolution:
                    return Resources.Icons.PreDef.ResolutionDpi.ToBitmap(Size);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientResolution:
                    // The client resolution icon is the reference resolution icon with a second
                    // image added at the bottom center, which tells the two apart.
                    return Resources.Icons.PreDef.ResolutionDpi.ToBitmap(Size).Overlay(Resources.Icons.PreDef.Radiation.ToBitmap(Size), 0.5f, ContentAlignment.BottomCenter);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientNoiseAbsolute:
                    return Resources.Icons.PreDef.Noise2.ToBitmapOverlay(Size, 0.85f, ContentAlignment.TopCenter).Overlay(Resources.Icons.PreDef.Max.ToBitmap(Size), 0.65f, ContentAlignment.BottomCenter);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientNoiseRelative:
                    return Resources.Icons.PreDef.Noise3.ToBitmapOverlay(Size, 0.85f, ContentAlignment.TopCenter);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientSmoothing:
                    return Resources.Icons.PreDef.NoiseSmoothed.ToBitmapOverlay(Size, 0.85f, ContentAlignment.TopCenter);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappedValueAbsolute:
                    // Mapped-value icons start from the unit's own display icon, or from the
                    // color-channel icon when the unit is null, and then carry a reference mark at
                    // the top right.
                    return (UnitIdMapValue != null ? UnitIdMapValue : UnitId.ColorChannel).DisplayIcon().ToBitmap(Size).Overlay(Resources.Icons.PreDef.ReferenceBlue.ToBitmap(Size), 0.5f, ContentAlignment.TopRight);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappedValueRelative:
                    // The relative mapped-value icon is the absolute one with a percent image
                    // added at the bottom left, the same marker used for the relative threshold.
                    return ((UnitIdMapValue != null ? UnitIdMapValue : UnitId.ColorChannel).DisplayIcon().ToBitmap(Size).Overlay(Resources.Icons.PreDef.ReferenceBlue.ToBitmap(Size), 0.5f, ContentAlignment.TopRight)).Overlay(Resources.Icons.PreDef.Percent.ToBitmap(Size), 0.5f, ContentAlignment.BottomLeft);

                default:
                    return Resources.Icons.PreDef.Empty.ToBitmap(Size);
            }
        }

        /// <summary>
        /// Chooses the unit used to convert and format a parameter value, and DisplayName for
        /// result arrays indexes the unit system with it. The absolute threshold and the absolute
        /// mapped value take the parameter's ToleranceReferenceUnitId, so their unit depends on the
        /// comparer parameter. Their relative counterparts use RelativeValue, and unlisted values
        /// give UnitId.None.
        /// </summary>
        public static IUnitId ToUnitId(this BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes Type, BitmapComparerParameter Parameter)
        {
            switch (Type)
            {
                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.Tolerance:
                    return UnitId.RelativeError;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.Distance:
                    return UnitId.Length;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappingRangeAbsoluteMin:
                    return Parameter.ToleranceReferenceUnitId;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappingRangeRelativeMin:
                    return UnitId.RelativeValue;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceResolution:
                    return UnitId.Resolution;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientResolution:
                    return UnitId.Resolution;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientNoiseAbsolute:
                    return UnitId.RelativeError;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientNoiseRelative:
                    return UnitId.RelativeError;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientSmoothing:
                    return UnitId.NoneWeightFactor;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappedValueAbsolute:
                    return Parameter.ToleranceReferenceUnitId;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappedValueRelative:
                    return UnitId.RelativeValue;

                default:
                    return UnitId.None;
            }
        }

        /// <summary>
        /// Only Distance needs the distance subclass of the comparer parameter; every other type,
        /// including undefined, works with the base class.
        /// </summary>
        public static Type BitmapComparerParameterTypeRequired(this BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes Type)
        {
            switch (Type)
            {
                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.Distance:
                    return typeof(BitmapComparerParameterDistance);

                default:
                    return typeof(BitmapComparerParameter);
            }
        }

        /// <summary>
        /// Returns false for a null parameter. Otherwise IsAssignableFrom accepts the required type
        /// and any type derived from it.
        /// </summary>
        public static bool IsValidParameter(this BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes Type, BitmapComparerParameter Parameter)
        {
            return Parameter != null && Type.BitmapComparerParameterTypeRequired().IsAssignableFrom(Parameter.GetType());
        }

        /// <summary>
        /// Writes one swept value into either the comparer parameter or the comparison data,
        /// depending on the type. Parameter must not be null, because its relative step is read
        /// before the switch. Parameter_Range is the full range of the sweep and may be null. Types
        /// stored in the data do nothing when BitmapComparerData is null.
        /// </summary>
        public static void ParameterSet(this BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes Type, BitmapComparerParameter Parameter, BitmapComparerData BitmapComparerData, double Value, IRangeScalar Parameter_Range)
        {
            // step is half the relative mapping step, and sigma applies the same fraction to the
            // range width. For example, a relative step of 0.1 and a range width of 200 give a
            // step of 0.05 and a sigma of 10.
            double step = 0.5 * Parameter.ReferenceMappingStepRelative;
            // Without a range, sigma is 0.0, so an absolute mapped-value window collapses to a
            // single value.
            double sigma = Parameter_Range != null ? Parameter_Range.Width * step : 0.0;

            switch (Type)
            {
                // Parameter must be the distance subclass here, as IsValidParameter checks,
                // because the as cast yields null otherwise.
                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.Distance:
                    (Parameter as BitmapComparerParameterDistance).Distance = Value;
                    break;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappingRangeAbsoluteMin:
                    // Setting a threshold switches the parameter to absolute mode with the cutoff
                    // on, and it stores the sweep range, or null, as the full absolute range.
                    Parameter.ReferenceMappingRangeIsAbsolute = true;
                    Parameter.ReferenceMappingRangeCutoffValue = true;
                    Parameter.ReferenceMappingRangeAbsoluteFull = Parameter_Range;
                    // The threshold becomes the lower end of a range that reaches up to the sweep
                    // range's maximum. For example, Value 20 with a range ending at 200 gives [20,
                    // 200]. Without a range, only the flags and the full range change.
                    if (Parameter_Range != null) Parameter.ReferenceMappingRangeAbsolute = new RangeScalar(Value, Parameter_Range.Max);
                    break;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappingRangeRelativeMin:
                    Parameter.ReferenceMappingRangeIsAbsolute = false;
                    Parameter.ReferenceMappingRangeCutoffValue = true;
                    Parameter.ReferenceMappingRangeAbsoluteFull = Parameter_Range;
                    // The relative threshold is also paired with Parameter_Range.Max, while the
                    // mode flag is set to relative.
                    if (Parameter_Range != null) Parameter.ReferenceMappingRangeRelative = new RangeScalar(Value, Parameter_Range.Max);
                    break;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappedValueAbsolute:
                    Parameter.ReferenceMappingRangeIsAbsolute = true;
                    Parameter.ReferenceMappingRangeCutoffValue = true;
                    Parameter.ReferenceMappingRangeAbsoluteFull = Parameter_Range;
                    // Selects a window of ±sigma around Value. With the numbers above, Value 50
                    // gives [40, 60]; with a null range it gives [50, 50].
                    Parameter.ReferenceMappingRangeAbsolute = new RangeScalar(Value - sigma, Value + sigma);
                    break;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappedValueRelative:
                    Parameter.ReferenceMappingRangeIsAbsolute = false;
                    Parameter.ReferenceMappingRangeCutoffValue = true;
                    Parameter.ReferenceMappingRangeAbsoluteFull = Parameter_Range;
                    // The relative window uses ±step directly, so Value 0.5 with a relative step
                    // of 0.1 gives [0.45, 0.55].
                    Parameter.ReferenceMappingRangeRelative = new RangeScalar(Value - step, Value + step);
                    break;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientNoiseAbsolute:
                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientNoiseRelative:
                    // Both noise types write the same added-noise field; which of the two was
                    // swept is not recorded in the data.
                    if (BitmapComparerData != null) BitmapComparerData.ComparisonNoiseRelativeAdded = Value;
                    break;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceResolution:
                    // Resolution sweeps store the same value, converted to float, in both X and Y.
                    if (BitmapComparerData != null)
                        BitmapComparerData.BitmapF_Resolution = new PointF(Value.ToFloat(), Value.ToFloat());
                    break;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientResolution:
                    if (BitmapComparerData != null)
                        BitmapComparerData.Client_Resolution = new PointF(Value.ToFloat(), Value.ToFloat());
                    break;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientSmoothing:
                    // Smoothing is stored as the convolution weight of the comparison data.
                    if (BitmapComparerData != null) BitmapComparerData.BitmapConvolutionWeight = Value;
                    break;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.Tolerance:
                    // Tolerance is the only type stored in the parameter that needs no mode flags.
                    Parameter.Tolerance = Value;
                    break;
            }
        }

        /// <summary>
        /// Reads back the quantity that ParameterSet writes. Thresholds return the minimum of their
        /// range, and mapped values return the midpoint of their window, so [40, 60] returns 50
        /// again. Types stored in the data return NaN when BitmapComparerData is null. Tolerance
        /// and every unlisted type return Parameter.Tolerance.
        /// </summary>
        public static double ParameterGet(this BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes Type, BitmapComparerParameter Parameter, BitmapComparerData BitmapComparerData)
        {
            switch (Type)
            {
                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.Distance:
                    // Requires the distance subclass, as the as cast yields null otherwise.
                    // DisplayName for result arrays calls this only after IsValidParameter.
                    return (Parameter as BitmapComparerParameterDistance).Distance;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappingRangeAbsoluteMin:
                    // Returns the lower end even when the range was set by a mapped-value sweep,
                    // because both types share ReferenceMappingRangeAbsolute.
                    return Parameter.ReferenceMappingRangeAbsolute.Min;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappingRangeRelativeMin:
                    return Parameter.ReferenceMappingRangeRelative.Min;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappedValueAbsolute:
                    // The midpoint undoes the symmetric ±sigma window: (50 − 10 + 50 + 10) / 2 =
                    // 50.
                    return 0.5 * (Parameter.ReferenceMappingRangeAbsolute.Min + Parameter.ReferenceMappingRangeAbsolute.Max);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceMappedValueRelative:
                    return 0.5 * (Parameter.ReferenceMappingRangeRelative.Min + Parameter.ReferenceMappingRangeRelative.Max);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientNoiseAbsolute:
                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientNoiseRelative:
                    // Both noise types read the same field, matching ParameterSet.
                    return BitmapComparerData != null ? BitmapComparerData.ComparisonNoiseRelativeAdded : double.NaN;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ReferenceResolution:
                    // Multiplies 0.5 by the float value of XY().ToSum() of the stored resolution.
                    // ParameterSet writes the same value into X and Y.
                    return BitmapComparerData != null ? 0.5f * BitmapComparerData.BitmapF_Resolution.XY().ToSum().ToFloat() : double.NaN;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientResolution:
                    return BitmapComparerData != null ? 0.5f * BitmapComparerData.Client_Resolution.XY().ToSum().ToFloat() : double.NaN;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientSmoothing:
                    return BitmapComparerData != null ? BitmapComparerData.BitmapConvolutionWeight : double.NaN;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.Tolerance:
                default:
                    return Parameter.Tolerance;
            }
        }

        #endregion // BitmapManagedComparerPassingRateVsParameterWinCtrl

        #region BitmapManagedComparerPassingRateVsParameterWinCtrl FunctionTypes
        #region Name creation
       
        /// <summary>
        /// Gives the long label of a result function. When a mapping type is given, its short name
        /// and a space come first. Unlisted values return the bare enum name without that prefix.
        /// </summary>
        public static string DisplayName(this BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes Type, System.Type BitmapComparerMappingType)
        {
            // A null mapping type gives an empty prefix, so the label is the plain function name.
            string bc = BitmapComparerMappingType != null ? BitmapComparerMappingType.DisplayShortName() + " " : string.Empty;

            switch (Type)
            {
                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.PassingRate:
                    return bc + "passing rate";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.Mean:
                    return bc + "average";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.StdDev:
                    return bc + "std dev";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRate:
                    return bc + "failing rate";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRatePos:
                    return bc + "failing rate (positive)";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRateNeg:
                    return bc + "failing rate (negative)";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.PassedPixels:
                    return bc + "passed pixel";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailedPixels:
                    return bc + "failed pixel";

                default:
                    return Type.ToString();
            }
        }

        /// <summary>
        /// Gives the abbreviated labels. Unlike DisplayName, the mapping-type prefix is also put in
        /// front of unlisted values.
        /// </summary>
        public static string DisplayShortName(this BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes Type, System.Type BitmapComparerMappingType)
        {
            string bc = BitmapComparerMappingType != null ? BitmapComparerMappingType.DisplayShortName() + " " : string.Empty;

            switch (Type)
            {
                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.PassingRate:
                    return bc + "PR";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.Mean:
                    return bc + "ave";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.StdDev:
                    return bc + "std dev";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRate:
                    return bc + "FR";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRatePos:
                    return bc + "FR+";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRateNeg:
                    return bc + "FR-";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.PassedPixels:
                    return bc + "passed";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailedPixels:
                    return bc + "failed";

                default:
                    return bc + Type.ToString();
            }
        }

        /// <summary>
        /// Gives the explanatory text per result function. The \n in the rate texts splits them
        /// over two lines.
        /// </summary>
        public static string Description(this BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes Type)
        {
            switch (Type)
            {
                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.PassingRate:
                    return "Passing rate is the number of pixel passing the comparison test\nrelative to the number of all tested pixel.";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.Mean:
                    return "Average of the comparison map values.";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.StdDev:
                    return "Standard deviation of the comparison map values.";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRate:
                    return "Failing rate is the number of pixel failing the comparison test\nrelative to the number of all tested pixel.";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRatePos:
                    return "Positive failing rate is the number of pixel failing the comparison test\nwith a client value above the reference value relative to the number of all tested pixel.";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRateNeg:
                    return "Negative failing rateis the number of pixel failing the comparison test\nwith a client value below the reference value relative to the number of all tested pixel.";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.PassedPixels:
                    return "Number of pixel that passed the comparison test.";

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailedPixels:
                    return "Number of pixel that failed the comparison test.";

                default:
                    return Type.ToString();
            }
        }

        /// <summary>
        /// Failing-rate icons are the passing-rate icon transformed with Rotate180FlipX, which
        /// equals a vertical flip. Plus, minus and color-block overlays at different corners tell
        /// the variants apart.
        /// </summary>
        public static Bitmap ToIconBitmap(this BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes Type, IconSize Size)
        {
            switch (Type)
            {
                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.PassingRate:
                    return Resources.Icons.PreDef.PassingRates.ToBitmap(Size);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.Mean:
                    return Resources.Icons.PreDef.Average.ToBitmap(Size);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.StdDev:
                    return Resources.Icons.PreDef.NormalDistribution.ToBitmap(Size);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRate:
                    // The bare flipped icon stands for the total failing rate; the signed variants
                    // below add their sign at the top right.
                    return Resources.Icons.PreDef.PassingRates.ToBitmap(Size, RotateFlipType.Rotate180FlipX);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRatePos:
                    return Resources.Icons.PreDef.PassingRates.ToBitmap(Size, RotateFlipType.Rotate180FlipX)
                                .Overlay(Resources.Icons.PreDef.Plus.ToBitmap(Size), 0.5f, ContentAlignment.TopRight);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRateNeg:
                    return Resources.Icons.PreDef.PassingRates.ToBitmap(Size, RotateFlipType.Rotate180FlipX)
                                .Overlay(Resources.Icons.PreDef.Minus.ToBitmap(Size), 0.5f, ContentAlignment.TopRight);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.PassedPixels:
                    return Resources.Icons.PreDef.PassingRates.ToBitmap(Size)
                                .Overlay(Resources.Icons.PreDef.ColorBlocksRGBYW.ToBitmap(Size), 0.5f, ContentAlignment.BottomRight);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailedPixels:
                    return Resources.Icons.PreDef.PassingRates.ToBitmap(Size, RotateFlipType.Rotate180FlipX)
                                .Overlay(Resources.Icons.PreDef.ColorBlocksRGBYW.ToBitmap(Size), 0.5f, ContentAlignment.TopRight);

                default:
                    return Resources.Icons.PreDef.Empty.ToBitmap(Size);
            }
        }

        /// <summary>
        /// Chooses the unit of a result value. Mean and StdDev use RelativeError, pixel counts use
        /// Pixel, and every rate, as well as any unlisted value, uses NoneRate.
        /// </summary>
        public static IUnitId ToUnitId(this BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes Type, BitmapComparerParameter Parameter)
        {
            switch (Type)
            {
                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.Mean:
                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.StdDev:
                    return UnitId.RelativeError;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.PassedPixels:
                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailedPixels:
                    return UnitId.Pixel;

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.PassingRate:
                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRate:
                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRatePos:
                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRateNeg:
                default:
                    return UnitId.NoneRate;
            }
        }

        /// <summary>
        /// Reads one statistic for one color channel from the comparison data; Data must not be
        /// null. FailingRate is the sum of the positive and negative failing rates, for example
        /// 0.03 + 0.02 = 0.05.
        /// </summary>
        public static double ValueGet(this BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes Type, BitmapComparerData Data, ColorChannel ColorChannel)
        {
            switch (Type)
            {
                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.Mean:
                    return Data.Mean(ColorChannel);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.StdDev:
                    return Data.StdDev(ColorChannel);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRate:
                    return Data.FailingRatePos(ColorChannel) + Data.FailingRateNeg(ColorChannel);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRatePos:
                    return Data.FailingRatePos(ColorChannel);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRateNeg:
                    return Data.FailingRateNeg(ColorChannel);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.PassedPixels:
                    // Pixel counts are derived from rates instead of being counted, for example
                    // 1000 pixels at a passing rate of 0.95 give 950, and the result is returned
                    // as a double.
                    return Data.NumberOfPixels(ColorChannel) * Data.PassingRate(ColorChannel);

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailedPixels:
                    // Failed pixels use the same sum as FailingRate, for example 1000 × (0.03 +
                    // 0.02) = 50.
                    return Data.NumberOfPixels(ColorChannel) * (Data.FailingRatePos(ColorChannel) + Data.FailingRateNeg(ColorChannel));

                case BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.PassingRate:
                default:
                    // PassingRate and every unlisted function fall through to the plain passing
                    // rate.
                    return Data.PassingRate(ColorChannel);
            }
        }
        #endregion

        #endregion // BitmapManagedComparerPassingRateVsParameterWinCtrl FunctionTypes
 
        #endregion

    }
        #endregion // Class Extension Methods

    #endregion // BitmapManagedComparerPassingRateVsParameterWinCtrl
}
