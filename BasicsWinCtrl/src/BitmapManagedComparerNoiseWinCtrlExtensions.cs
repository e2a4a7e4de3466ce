/*
 * Supplies display text, icons, unit ids and value lookup for the enums of the noise comparison
 * control: function types, parameter types, image types, noise types and display modes. A function
 * type that the integer test finds defined in the passing-rate-vs-parameter control's function
 * enum is converted to that enum. It is then answered wholly by that enum's extensions, so both
 * controls share names, icons, units and values for it. Only the two noise functions are answered
 * here, by reusing the parameter type extensions. Most members fall back to the enum name, an
 * empty icon or a default value when a value has no case. Icons are composed by scaling a base
 * glyph and overlaying smaller badges in chosen corners.
 */
using System;
using System.Data.Linq;
using System.Drawing;
using Basics;
using Numerics;
using Resources;

namespace BasicsWinCtrl
{
  /// <summary>
  /// Holds no state; every method is a pure switch over its enum argument plus calls into the icon,
  /// unit and statistics helpers.
  /// </summary>
  public static class BitmapManagedComparerNoiseWinCtrlExtensions
  {
    #region FunctionTypes Extensions

    /// <summary>
    /// Maps by name for the eight shared members listed. Every caller in this class runs it only
    /// after the integer-based test below returned true, so NoiseAdded and NoiseEstimated never
    /// reach it from here.
    /// </summary>
    public static BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes
      ToBitmapManagedComparerPassingRateVsParameterWinCtrlFunctionTypes(
        this BitmapManagedComparerNoiseWinCtrl.FunctionTypes Type)
    {
      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.PassingRate:
          return BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.PassingRate;
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.Mean:
          return BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.Mean;
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.StdDev:
          return BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.StdDev;
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.FailingRate:
          return BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRate;
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.FailingRatePos:
          return BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRatePos;
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.FailingRateNeg:
          return BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailingRateNeg;
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.PassedPixels:
          return BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.PassedPixels;
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.FailedPixels:
          return BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes.FailedPixels;
        default:
          // Values without a named match keep their integer value, matching the by-number test
          // in IsBitmapManagedComparerPassingRateVsParameterWinCtrlFunctionTypes.
          return (BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes)(int)Type;
      }
    }

    /// <summary>
    /// Decides sharing purely by integer value: the noise value is cast to the other enum and
    /// checked with Enum.IsDefined, so names play no part. For example, if NoiseAdded's integer
    /// were also defined in the passing-rate enum, every method below would treat it as shared and
    /// skip its own noise case.
    /// </summary>
    public static bool IsBitmapManagedComparerPassingRateVsParameterWinCtrlFunctionTypes(
      this BitmapManagedComparerNoiseWinCtrl.FunctionTypes Type)
    {
      // An enum cast only reinterprets the integer and cannot fail; Enum.IsDefined then returns
      // false for a number with no named member.
      var Type2 = (BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes)Type;

      return Enum.IsDefined(typeof(BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes), Type2);
    }

    /// <summary>
    /// True only for the two noise function members; shared and undefined values give false.
    /// </summary>
    public static bool IsNoise(
      this BitmapManagedComparerNoiseWinCtrl.FunctionTypes Type)
    {
      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.NoiseAdded:
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.NoiseEstimated:
          return true;
      }

      return false;
    }

    /// <summary>
    /// BitmapComparerMappingType only matters for shared functions, where it is passed on to the
    /// passing-rate DisplayName; the noise functions reuse the ParameterTypes labels and ignore it.
    /// </summary>
    public static string DisplayName(
      this BitmapManagedComparerNoiseWinCtrl.FunctionTypes Type,
      Type BitmapComparerMappingType)
    {
      // The shared test must come first: a value passing it is answered entirely by the
      // passing-rate extensions and the switch below is never reached.
      if (Type.IsBitmapManagedComparerPassingRateVsParameterWinCtrlFunctionTypes())
        return Type.ToBitmapManagedComparerPassingRateVsParameterWinCtrlFunctionTypes()
          .DisplayName(BitmapComparerMappingType);

      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.NoiseAdded:
          return BitmapManagedComparerNoiseWinCtrl.ParameterTypes.AddedNoise.DisplayName();
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.NoiseEstimated:
          return BitmapManagedComparerNoiseWinCtrl.ParameterTypes.EstimatedNoise.DisplayName();
      }

      // Values that are neither shared nor noise show their enum name, or their number if the
      // value is undefined.
      return Type.ToString();
    }

    /// <summary>
    /// Same three-step order as DisplayName, but the noise branches give the short labels, e.g.
    /// NoiseEstimated yields "est noise" instead of "noise estimated".
    /// </summary>
    public static string DisplayShortName(
      this BitmapManagedComparerNoiseWinCtrl.FunctionTypes Type,
      Type BitmapComparerMappingType)
    {
      if (Type.IsBitmapManagedComparerPassingRateVsParameterWinCtrlFunctionTypes())
        return Type.ToBitmapManagedComparerPassingRateVsParameterWinCtrlFunctionTypes()
          .DisplayShortName(BitmapComparerMappingType);

      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.NoiseAdded:
          return BitmapManagedComparerNoiseWinCtrl.ParameterTypes.AddedNoise.DisplayShortName();
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.NoiseEstimated:
          return BitmapManagedComparerNoiseWinCtrl.ParameterTypes.EstimatedNoise.DisplayShortName();
      }

      return Type.ToString();
    }

    /// <summary>
    /// Same order again; no mapping type is needed because descriptions on both enums take none.
    /// </summary>
    public static string Description(
      this BitmapManagedComparerNoiseWinCtrl.FunctionTypes Type)
    {
      if (Type.IsBitmapManagedComparerPassingRateVsParameterWinCtrlFunctionTypes())
        return Type.ToBitmapManagedComparerPassingRateVsParameterWinCtrlFunctionTypes().Description();

      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.NoiseAdded:
          return BitmapManagedComparerNoiseWinCtrl.ParameterTypes.AddedNoise.Description();
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.NoiseEstimated:
          return BitmapManagedComparerNoiseWinCtrl.ParameterTypes.EstimatedNoise.Description();
      }

      return Type.ToString();
    }

    /// <summary>
    /// Noise functions borrow the parameter icons, so the NoiseAdded function and the AddedNoise
    /// parameter show the same glyph. Unknown values get the empty icon at the requested size
    /// rather than null.
    /// </summary>
    public static Bitmap ToIconBitmap(
      this BitmapManagedComparerNoiseWinCtrl.FunctionTypes Type,
      IconSize Size)
    {
      if (Type.IsBitmapManagedComparerPassingRateVsParameterWinCtrlFunctionTypes())
        return Type.ToBitmapManagedComparerPassingRateVsParameterWinCtrlFunctionTypes().ToIconBitmap(Size);

      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.NoiseAdded:
          return BitmapManagedComparerNoiseWinCtrl.ParameterTypes.AddedNoise.ToIconBitmap(Size);
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.NoiseEstimated:
          return BitmapManagedComparerNoiseWinCtrl.ParameterTypes.EstimatedNoise.ToIconBitmap(Size);
      }

      return Icons.PreDef.Empty.ToBitmap(Size);
    }

    /// <summary>
    /// Parameter is only used for shared functions. Both noise functions are measured as
    /// UnitId.RelativeError, and unknown values get UnitId.NoneSiOnly.
    /// </summary>
    public static IUnitId ToUnitId(
      this BitmapManagedComparerNoiseWinCtrl.FunctionTypes Type, BitmapComparerParameter Parameter)
    {
      if (Type.IsBitmapManagedComparerPassingRateVsParameterWinCtrlFunctionTypes())
        return Type.ToBitmapManagedComparerPassingRateVsParameterWinCtrlFunctionTypes().ToUnitId(Parameter);

      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.NoiseAdded:
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.NoiseEstimated:
          return UnitId.RelativeError;
      }

      return UnitId.NoneSiOnly;
    }

    /// <summary>
    /// Shared functions read the data set's ComparisonData for the channel. NoiseAdded returns
    /// NoiseRelativeMaxAdded and ignores ColorChannel, NoiseIsGlobal and StatisticsDataType.
    /// NoiseEstimated picks the channel's noise, global or local, and reads the requested statistic
    /// from it.
    /// </summary>
    public static double ValueGet(this BitmapManagedComparerNoiseWinCtrl.FunctionTypes Type,
      BitmapManagedComparerNoiseWinCtrl.BitmapNoiseDataSet BitmapNoiseDataSet,
      ColorChannel ColorChannel,
      bool NoiseIsGlobal,
      Numerics.ArrayStatistics.DataTypes StatisticsDataType)
    {
      if (Type.IsBitmapManagedComparerPassingRateVsParameterWinCtrlFunctionTypes())
        return Type.ToBitmapManagedComparerPassingRateVsParameterWinCtrlFunctionTypes()
          .ValueGet(BitmapNoiseDataSet.ComparisonData, ColorChannel);

      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.NoiseAdded:
          return BitmapNoiseDataSet.NoiseRelativeMaxAdded;
        case BitmapManagedComparerNoiseWinCtrl.FunctionTypes.NoiseEstimated:
          // NoiseIsGlobal and StatisticsDataType take effect only on this path; Noise selects the
          // global or local noise of the channel and Get picks the statistic, such as a mean or a
          // deviation, from the ArrayStatistics data types.
          return BitmapNoiseDataSet.Noise(ColorChannel, NoiseIsGlobal).Get(StatisticsDataType);
      }

      // Values neither shared nor noise fall back to the channel's passing rate instead of
      // throwing.
      return BitmapNoiseDataSet.ComparisonData.PassingRate(ColorChannel);
    }

    #endregion


    #region ParameterTypes Extensions

    /// <summary>
    /// These labels are used directly and also by the noise function types above, so changing them
    /// renames both.
    /// </summary>
    public static string DisplayName(this BitmapManagedComparerNoiseWinCtrl.ParameterTypes Type)
    {
      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.ParameterTypes.AddedNoise:
          return "noise added";
        case BitmapManagedComparerNoiseWinCtrl.ParameterTypes.EstimatedNoise:
          return "noise estimated";
      }

      return Type.ToString();
    }

    /// <summary>
    /// Only EstimatedNoise has a shorter form; AddedNoise keeps its full label.
    /// </summary>
    public static string DisplayShortName(this BitmapManagedComparerNoiseWinCtrl.ParameterTypes Type)
    {
      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.ParameterTypes.AddedNoise:
          return "noise added";
        case BitmapManagedComparerNoiseWinCtrl.ParameterTypes.EstimatedNoise:
          return "est noise";
      }

      return Type.ToString();
    }

    /// <summary>
    /// The AddedNoise text states its purpose: noise is added to the client image to check how the
    /// comparison mapping reacts.
    /// </summary>
    public static string Description(this BitmapManagedComparerNoiseWinCtrl.ParameterTypes Type)
    {
      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.ParameterTypes.AddedNoise:
          return "Noise added to client image to verify comparison mapping.";
        case BitmapManagedComparerNoiseWinCtrl.ParameterTypes.EstimatedNoise:
          return "Estimated Noise in client image.";
      }

      return Type.ToString();
    }

    /// <summary>
    /// Both parameters draw Noise3 at 0.8 scale anchored top center. AddedNoise fades it with
    /// MakeTransparent(0.4f) and overlays a blue plus at 0.4 scale in the bottom-left corner, while
    /// EstimatedNoise keeps the plain glyph.
    /// </summary>
    public static Bitmap ToIconBitmap(this BitmapManagedComparerNoiseWinCtrl.ParameterTypes Type, IconSize Size)
    {
      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.ParameterTypes.AddedNoise:
          return Icons.PreDef.Noise3.ToBitmapOverlay(Size, 0.8f, ContentAlignment.TopCenter).MakeTransparent(0.4f)
            .Overlay(Icons.PreDef.PlusBlue.ToBitmap(Size), 0.4f, ContentAlignment.BottomLeft);
        case BitmapManagedComparerNoiseWinCtrl.ParameterTypes.EstimatedNoise:
          return Icons.PreDef.Noise3.ToBitmapOverlay(Size, 0.8f, ContentAlignment.TopCenter);
      }

      return Icons.PreDef.Empty.ToBitmap(Size);
    }

    #endregion


    #region ImageTypes Extensionss

    /// <summary>
    /// Eight labels: three client variants, three comparison map variants, the client noise and the
    /// reference image.
    /// </summary>
    public static string DisplayName(this BitmapManagedComparerNoiseWinCtrl.ImageTypes Type)
    {
      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.Client:
          return "Original client image";
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.Client_Smoothed:
          return "Smoothed client image";
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.Client_NoiseAdded:
          return "Client image with added noise";
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.ComparisonMap:
          return "Original comparison map";
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.ComparisonMap_Smoothed:
          return "Comparison map smoothed dose";
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.ComparisonMap_NoiseAdded:
          return "Comparison map added noise";
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.Noise_Client:
          return "Noise of original client image";
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.Reference:
          return "Reference image";
      }

      return Type.ToString();
    }

    /// <summary>
    /// StandardScale sizes the main glyph at three quarters of the icon and StandardOverlayScale
    /// sizes the corner badge at half.
    /// </summary>
    public static Bitmap ToIconBitmap(this BitmapManagedComparerNoiseWinCtrl.ImageTypes Type, IconSize Size)
    {
      var StandardScale = 0.75f;
      var StandardOverlayScale = 0.5f;

      switch (Type)
      {
        // Reference and Client use the same centered dose map glyph; only the
        // MakeTransparent(0.5f) fading on Client tells them apart.
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.Reference:
          return Icons.PreDef.DoseMap.ToBitmapOverlay(Size, StandardScale, ContentAlignment.MiddleCenter);
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.Client:
          return Icons.PreDef.DoseMap.ToBitmapOverlay(Size, StandardScale, ContentAlignment.MiddleCenter)
            .MakeTransparent(0.5f);
        // Variants with a badge anchor the main glyph at the top, TopCenter here and TopRight for
        // comparison maps, leaving the bottom-left corner free for the half-scale badge. Colour
        // blocks mark smoothing and Noise3 marks added noise.
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.Client_Smoothed:
          return Icons
            .PreDef.DoseMap.ToBitmapOverlay(Size, StandardScale, ContentAlignment.TopCenter).MakeTransparent(0.5f)
            .Overlay(Icons.PreDef.ColorBlocksRGBYW.ToBitmap(Size), StandardOverlayScale,
              ContentAlignment.BottomLeft);
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.Client_NoiseAdded:
          return Icons
            .PreDef.DoseMap.ToBitmapOverlay(Size, StandardScale, ContentAlignment.TopCenter).MakeTransparent(0.5f)
            .Overlay(Icons.PreDef.Noise3.ToBitmap(Size), StandardOverlayScale, ContentAlignment.BottomLeft);
        // Comparison map icons use the DeltaBlue glyph and, unlike the client icons, are never
        // faded.
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.ComparisonMap:
          return Icons.PreDef.DeltaBlue.ToBitmapOverlay(Size, StandardScale, ContentAlignment.MiddleCenter);
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.ComparisonMap_Smoothed:
          return Icons
            .PreDef.DeltaBlue.ToBitmapOverlay(Size, StandardScale, ContentAlignment.TopRight).Overlay(
              Icons.PreDef.ColorBlocksRGBYW.ToBitmap(Size), StandardOverlayScale, ContentAlignment.BottomLeft);
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.ComparisonMap_NoiseAdded:
          return Icons.PreDef.DeltaBlue.ToBitmapOverlay(Size, StandardScale, ContentAlignment.TopRight)
            .Overlay(
              Icons.PreDef.Noise3.ToBitmap(Size), StandardOverlayScale, ContentAlignment.BottomLeft);
        // Noise_Client swaps the roles: Noise3 is the main glyph at 0.7 scale, top right, and a
        // faded dose map becomes the bottom-left badge.
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.Noise_Client:
          return Icons
            .PreDef.Noise3.ToBitmapOverlay(Size, 0.7f, ContentAlignment.TopRight).Overlay(
              Icons.PreDef.DoseMap.ToBitmap(Size).MakeTransparent(0.4f), StandardOverlayScale,
              ContentAlignment.BottomLeft);
      }

      return Icons.PreDef.Empty.ToBitmap(Size);
    }

    /// <summary>
    /// Descriptions are fuller than DisplayName and say what the view shows.
    /// </summary>
    public static string Description(this BitmapManagedComparerNoiseWinCtrl.ImageTypes Type)
    {
      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.Reference:
          return "Reference image the client is compared to.";
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.Client:
          return "Original client image is displayed.";
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.Client_Smoothed:
          return "Client image smoothed using (convolution) filter is shown.";
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.Client_NoiseAdded:
          return "Client image with added noise is displayed.";
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.ComparisonMap:
          return "Comparison mapping based on original dose map is shown.";
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.ComparisonMap_Smoothed:
          return "Comparison mapping based on smoothed dose map is shown.";
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.ComparisonMap_NoiseAdded:
          return "Comparison mapping based on dose map with added noise is shown.";
        case BitmapManagedComparerNoiseWinCtrl.ImageTypes.Noise_Client:
          // The "\n" splits the text into two lines, the second giving the estimate as original
          // minus smoothed dose map.
          return "Estimated noise of original client image is shown.\nEstimated noise = original dose map - smoothed dose map";
      }

      return Type.ToString();
    }

    #endregion


    #region NoiseTypes Extensionss

    /// <summary>
    /// The four members combine a distribution, equi or normal, with a scope, global or local.
    /// </summary>
    public static string DisplayName(this BitmapManagedComparerNoiseWinCtrl.NoiseTypes Type)
    {
      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.EquiDistributedGlobal:
          return "Equi-distributed global noise";
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.EquiDistributedLocal:
          return "Equi-distributed local noise";
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.NormalDistributedGlobal:
          return "Normal distributed global noise";
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.NormalDistributedLocal:
          return "Normal distributed local noise";
      }

      return Type.ToString();
    }

    /// <summary>
    /// "eq" marks equi-distributed and "σ" marks normal distribution; "glo" and "loc" mark the
    /// scope.
    /// </summary>
    public static string DisplayShortName(this BitmapManagedComparerNoiseWinCtrl.NoiseTypes Type)
    {
      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.EquiDistributedGlobal:
          return "eq glo noise";
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.EquiDistributedLocal:
          return "eq loc noise";
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.NormalDistributedGlobal:
          return "σ glo noise";
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.NormalDistributedLocal:
          return "σ loc noise";
      }

      return Type.ToString();
    }

    /// <summary>
    /// Each icon is layered on an empty canvas of the requested Size. A faded noise layer sits at
    /// half scale, top center. A hue-shifted Gauss badge follows at 0.35 scale, bottom left:
    /// GaussNone for equi, GaussHigh for normal. Local types add a Percent badge bottom right.
    /// </summary>
    public static Bitmap ToIconBitmap(this BitmapManagedComparerNoiseWinCtrl.NoiseTypes Type, IconSize Size)
    {
      // Built once before the switch so all four cases overlay the same faded noise layer.
      var Noise = Icons.PreDef.Noise3.ToBitmap(Size).MakeTransparent(0.5f);

      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.EquiDistributedGlobal:
          return Icons.PreDef.Empty.ToBitmap(Size)
            .Overlay(Noise, 0.5f, ContentAlignment.TopCenter)
            .Overlay(Icons.PreDef.GaussNone.ToBitmap(Size).TransformHue(Color.Green, Color.Blue), 0.35f,
              ContentAlignment.BottomLeft);
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.EquiDistributedLocal:
          return Icons.PreDef.Empty.ToBitmap(Size)
            .Overlay(Noise, 0.5f, ContentAlignment.TopCenter)
            .Overlay(Icons.PreDef.GaussNone.ToBitmap(Size).TransformHue(Color.Green, Color.Blue), 0.35f,
              ContentAlignment.BottomLeft)
            .Overlay(Icons.PreDef.Percent.ToBitmap(Size), 0.35f, ContentAlignment.BottomRight);
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.NormalDistributedGlobal:
          return Icons.PreDef.Empty.ToBitmap(Size)
            .Overlay(Noise, 0.5f, ContentAlignment.TopCenter)
            .Overlay(Icons.PreDef.GaussHigh.ToBitmap(Size).TransformHue(Color.Green, Color.Blue), 0.35f,
              ContentAlignment.BottomLeft);
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.NormalDistributedLocal:
          return Icons.PreDef.Empty.ToBitmap(Size)
            .Overlay(Noise, 0.5f, ContentAlignment.TopCenter)
            .Overlay(
              Icons.PreDef.GaussHigh.ToBitmap(Size).TransformHue(Color.Green, Color.Blue), 0.35f,
              ContentAlignment.BottomLeft)
            .Overlay(Icons.PreDef.Percent.ToBitmap(Size), 0.35f, ContentAlignment.BottomRight);
      }

      return Icons.PreDef.Empty.ToBitmap(Size);
    }

    /// <summary>
    /// The scope is renamed here: global is described as absolute and local as relative noise,
    /// matching the percent badge on local icons.
    /// </summary>
    public static string Description(this BitmapManagedComparerNoiseWinCtrl.NoiseTypes Type)
    {
      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.EquiDistributedGlobal:
          return "Equi-distributed absolute noise";
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.EquiDistributedLocal:
          return "Equi-distributed relative noise";
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.NormalDistributedGlobal:
          return "Normal distributed absolute noise";
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.NormalDistributedLocal:
          return "Normal distributed relative noise";
      }

      return Type.ToString();
    }

    /// <summary>
    /// The four predicates split the members along two axes. Each named member is true for exactly
    /// one of IsLocal and IsGlobal, and exactly one of IsNormalDistributed and IsEquiDistributed. A
    /// value outside the four gives false for all four predicates.
    /// </summary>
    public static bool IsLocal(this BitmapManagedComparerNoiseWinCtrl.NoiseTypes Type)
    {
      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.NormalDistributedLocal:
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.EquiDistributedLocal:
          return true;
      }

      return false;
    }

    /// <summary>
    /// Complement of IsLocal for the four named members only.
    /// </summary>
    public static bool IsGlobal(this BitmapManagedComparerNoiseWinCtrl.NoiseTypes Type)
    {
      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.NormalDistributedGlobal:
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.EquiDistributedGlobal:
          return true;
      }

      return false;
    }

    /// <summary>
    /// Distribution axis; independent of the global or local scope.
    /// </summary>
    public static bool IsNormalDistributed(this BitmapManagedComparerNoiseWinCtrl.NoiseTypes Type)
    {
      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.NormalDistributedGlobal:
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.NormalDistributedLocal:
          return true;
      }

      return false;
    }

    /// <summary>
    /// Complement of IsNormalDistributed for the four named members only.
    /// </summary>
    public static bool IsEquiDistributed(this BitmapManagedComparerNoiseWinCtrl.NoiseTypes Type)
    {
      switch (Type)
      {
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.EquiDistributedLocal:
        case BitmapManagedComparerNoiseWinCtrl.NoiseTypes.EquiDistributedGlobal:
          return true;
      }

      return false;
    }

    #endregion


    #region DisplayModes Extensionss

    /// <summary>
    /// None still shows the noise analysis, so it is labelled "Noise analysis only" rather than as
    /// an empty choice.
    /// </summary>
    public static string DisplayName(this BitmapManagedComparerNoiseWinCtrl.DisplayModes Mode)
    {
      switch (Mode)
      {
        case BitmapManagedComparerNoiseWinCtrl.DisplayModes.Histogram:
          return "Histogram";
        case BitmapManagedComparerNoiseWinCtrl.DisplayModes.IsoMap:
          return "Isomap";
        case BitmapManagedComparerNoiseWinCtrl.DisplayModes.IsoMapAndHistogram:
          return "Isomap and histogram";
        case BitmapManagedComparerNoiseWinCtrl.DisplayModes.None:
          return "Noise analysis only";
      }

      return Mode.ToString();
    }

    /// <summary>
    /// None is mapped explicitly to the empty icon, the same result as the fallback for unknown
    /// modes.
    /// </summary>
    public static Bitmap ToIconBitmap(this BitmapManagedComparerNoiseWinCtrl.DisplayModes Mode, IconSize Size)
    {
      switch (Mode)
      {
        case BitmapManagedComparerNoiseWinCtrl.DisplayModes.IsoMapAndHistogram:
          return Icons.PreDef.IsoMapAndStat.ToBitmap(Size);
        case BitmapManagedComparerNoiseWinCtrl.DisplayModes.IsoMap:
          return Icons.PreDef.IsoMap.ToBitmap(Size);
        case BitmapManagedComparerNoiseWinCtrl.DisplayModes.Histogram:
          return Icons.PreDef.StatisticsRed.ToBitmap(Size);
        case BitmapManagedComparerNoiseWinCtrl.DisplayModes.None:
          return Icons.PreDef.Empty.ToBitmap(Size);
      }

      return Icons.PreDef.Empty.ToBitmap(Size);
    }

    /// <summary>
    /// Every description names the noise analysis, since each mode shows it; the modes differ only
    /// in adding an isomap, a histogram or both.
    /// </summary>
    public static string Description(this BitmapManagedComparerNoiseWinCtrl.DisplayModes Mode)
    {
      switch (Mode)
      {
        case BitmapManagedComparerNoiseWinCtrl.DisplayModes.Histogram:
          return "Noise analysis and histogram are displayed.";
        case BitmapManagedComparerNoiseWinCtrl.DisplayModes.IsoMap:
          return "Noise analysis and isomap are displayed.";
        case BitmapManagedComparerNoiseWinCtrl.DisplayModes.IsoMapAndHistogram:
          return "Noise analysis, isomap and histogram are displayed.";
        case BitmapManagedComparerNoiseWinCtrl.DisplayModes.None:
          return "Only noise analysis is displayed.";
      }

      return Mode.ToString();
    }

    #endregion
  }
}
