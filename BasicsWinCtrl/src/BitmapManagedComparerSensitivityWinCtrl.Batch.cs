/*
 * Static extension methods on the batch-mode enum that turn the sensitivity data blocks into the
 * values a batch varies, plus the icon, description, display label and default batch name for each
 * mode. The "type" modes collect distinct runtime types or instances over all blocks. The
 * "parameter" modes take the last block as reference and keep only blocks whose component has the
 * same runtime type as that reference. ToBatchObjects covers values taken from existing blocks,
 * and ToBatchObjectsAll covers every candidate the control offers. BatchNameDefault calls
 * ToBatchObjects and builds its name from the count of the array it returns.
 */
using System;
using System.Drawing;
using System.Linq;

using Basics;

namespace BasicsWinCtrl {
  /// <summary>
  /// Stateless helpers; each method switches on the mode and falls through to a fallback (null,
  /// Mode.ToString() or an empty icon) for a value it does not handle.
  /// </summary>
  public static class BitmapManagedComparerSensitivityBatchExtensions {
    /// <summary>
    /// Returns a typed array whose element type depends on the mode: Type objects, component
    /// instances, interpolation modes or ints. Empty input gives an empty object array, while a
    /// mode with no case gives null.
    /// </summary>
    public static Array ToBatchObjects(this BitmapManagedComparerSensitivityBatchModes Mode, BitmapManagedComparerSensitivityDataBlock[] BitmapManagedComparerSensitivityDataBlock) {
      if (BitmapManagedComparerSensitivityDataBlock.IsNullOrEmpty())
        return (new object[0]);
      // The last block's index is the reference for the parameter modes below; -1 marks that no
      // reference block exists.
      var DataBlockIndex = (BitmapManagedComparerSensitivityDataBlock != null ? BitmapManagedComparerSensitivityDataBlock.Length - 1 : -1 );
      if (DataBlockIndex < 0)
        return (new object[0]);

      switch (Mode) {
      case BitmapManagedComparerSensitivityBatchModes.DataGeneratorType:
        // Collects the runtime type of every block's generator, so two blocks with differently
        // parameterised generators of one class count once.
        return (BitmapManagedComparerSensitivityDataBlock.Convert(dbx => dbx.DataGenerator.GetType()).RemoveDoublets());
      case BitmapManagedComparerSensitivityBatchModes.DataGeneratorParameter:
        // The reference type comes from the last block; this case reads DataGenerator without a
        // null check.
        var DataGeneratorType = BitmapManagedComparerSensitivityDataBlock[DataBlockIndex].DataGenerator.GetType();
        // Only generators of the reference class are kept, and SameAs decides which instances
        // count as repeats, so the result lists the parameter variants of that one class.
        return (BitmapManagedComparerSensitivityDataBlock.Filter(dbx => dbx.DataGenerator.GetType() == DataGeneratorType).Convert(dbx => dbx.DataGenerator).RemoveDoublets((dgx1, dgx2) => dgx1.SameAs(dgx2)));
      case BitmapManagedComparerSensitivityBatchModes.BitmapComparerMappingType:
        // This mode returns the mapping instances rather than their Type objects, so each entry
        // still carries its own settings; blocks without a mapping are skipped.
        return (BitmapManagedComparerSensitivityDataBlock.Convert(dbx => dbx.BitmapComparerMapping).Filter(bcmx => bcmx != null).RemoveDoublets((bcmx1, bcmx2) => bcmx1.SameAs(bcmx2)));
      case BitmapManagedComparerSensitivityBatchModes.BitmapComparerMappingParameter:
        // If the last block has no mapping, the reference type is null, and because the filter
        // also requires a non-null mapping, the result is empty.
        var BitmapComparerMappingType = (BitmapManagedComparerSensitivityDataBlock[DataBlockIndex].BitmapComparerMapping != null ? BitmapManagedComparerSensitivityDataBlock[DataBlockIndex].BitmapComparerMapping.GetType() : null);
        return (BitmapManagedComparerSensitivityDataBlock.Filter(dbx => dbx.BitmapComparerMapping != null && dbx.BitmapComparerMapping.GetType() == BitmapComparerMappingType).Convert(dbx => dbx.BitmapComparerMapping).RemoveDoublets((bcmx1, bcmx2) => bcmx1.SameAs(bcmx2)));
      case BitmapManagedComparerSensitivityBatchModes.BitmapConvolutionFilterType:
        // Blocks without a convolution filter are left out, so a batch over filter types never
        // contains a "no filter" entry.
        return (BitmapManagedComparerSensitivityDataBlock.Filter(dbx => dbx.BitmapConvolutionFilter != null).Convert(dbx => dbx.BitmapConvolutionFilter.GetType()).RemoveDoublets());
      case BitmapManagedComparerSensitivityBatchModes.BitmapConvolutionFilterParameter:
        // Same reference rule as the mapping case: a null filter on the last block yields a null
        // type and thus an empty result.
        var BitmapConvolutionFilterType = (BitmapManagedComparerSensitivityDataBlock[DataBlockIndex].BitmapConvolutionFilter != null ? BitmapManagedComparerSensitivityDataBlock[DataBlockIndex].BitmapConvolutionFilter.GetType() : null);
        return (BitmapManagedComparerSensitivityDataBlock.Filter(dbx => dbx.BitmapConvolutionFilter != null && dbx.BitmapConvolutionFilter.GetType() == BitmapConvolutionFilterType).Convert(dbx => dbx.BitmapConvolutionFilter).RemoveDoublets((dxn1, dbn2) => dxn1.SameAs(dbn2)));
      case BitmapManagedComparerSensitivityBatchModes.BitmapInterpolationMode:
        // Interpolation modes are plain enum values, so RemoveDoublets runs without a custom
        // comparer.
        return (BitmapManagedComparerSensitivityDataBlock.Convert(dbx => dbx.BitmapInterpolationMode).RemoveDoublets());
      case BitmapManagedComparerSensitivityBatchModes.SensitivitySamplesPerParameter:
        // Only positive sample counts are kept; blocks with zero or negative counts add nothing to
        // the batch.
        return (BitmapManagedComparerSensitivityDataBlock.Filter(dbx => dbx.SensitivitySamplesPerParameter > 0).Convert(dbx => dbx.SensitivitySamplesPerParameter).RemoveDoublets());
      }

      return (null);
    }

    /// <summary>
    /// Unlike ToBatchObjects, this ignores the current blocks and lists every candidate the control
    /// offers for the mode.
    /// </summary>
    public static Array ToBatchObjectsAll(this BitmapManagedComparerSensitivityBatchModes Mode) {
      switch (Mode) {
      case BitmapManagedComparerSensitivityBatchModes.DataGeneratorType:
        // Types are taken from the control's default generator list, so only classes present among
        // those defaults can appear.
        return(BitmapManagedComparerSensitivityWinCtrl.BitmapManagedComparerSensitivityDataGeneratorDefault.Convert(dgx => dgx.GetType()).RemoveDoublets());
      case BitmapManagedComparerSensitivityBatchModes.DataGeneratorParameter:
        // Parameter mode returns the default generator instances themselves, of every class, with
        // SameAs deciding repeats.
        return (BitmapManagedComparerSensitivityWinCtrl.BitmapManagedComparerSensitivityDataGeneratorDefault.RemoveDoublets((dgx1, dgx2) => dgx1.SameAs(dgx2)));
      case BitmapManagedComparerSensitivityBatchModes.BitmapComparerMappingType:
        // Each known entry's Object is cast with "as", so an entry that does not implement
        // IBitmapComparerMapping becomes null in the result.
        return ((~BitmapComparerMappingButtonWinCtrl.BitmapComparerMapping_TypesKnown).Convert(ntwox => ntwox.Object as IBitmapComparerMapping).RemoveDoublets((bcmx1, bcmx2) => bcmx1.SameAs(bcmx2)));
      case BitmapManagedComparerSensitivityBatchModes.BitmapComparerMappingParameter:
        // Both mapping modes return the same candidate list; the type and parameter cases differ
        // only in ToBatchObjects.
        return ((~BitmapComparerMappingButtonWinCtrl.BitmapComparerMapping_TypesKnown).Convert(ntwox => ntwox.Object as IBitmapComparerMapping).RemoveDoublets((bcmx1, bcmx2) => bcmx1.SameAs(bcmx2)));
      case BitmapManagedComparerSensitivityBatchModes.BitmapConvolutionFilterType:
        // Convolution filter types come from the control's list of available filters, reduced to
        // their runtime types.
        return (BitmapManagedComparerSensitivityWinCtrl.BitmapConvolutionFilterAvailable.Convert(bcx => bcx.GetType()).RemoveDoublets());
      case BitmapManagedComparerSensitivityBatchModes.BitmapConvolutionFilterParameter:
        return (BitmapManagedComparerSensitivityWinCtrl.BitmapConvolutionFilterAvailable.RemoveDoublets((bcx1, bcx2) => bcx1.SameAs(bcx2)));
      case BitmapManagedComparerSensitivityBatchModes.BitmapInterpolationMode:
        return (BitmapManagedComparerSensitivityWinCtrl.BitmapInterpolationModeAvailable.RemoveDoublets());
      case BitmapManagedComparerSensitivityBatchModes.SensitivitySamplesPerParameter:
        // Fixed choice of sample counts; editing it changes what the "all" batch offers for this
        // mode.
        return (new int[] {1, 3, 10, 25});
      }

      return (null);
    }

    /// <summary>
    /// Builds the toolbar icon for a mode at the requested size; parameter modes reuse the type
    /// mode's icon with a Settings2 overlay in the bottom-left corner.
    /// </summary>
    public static Bitmap ToIconBitmap(this BitmapManagedComparerSensitivityBatchModes Mode, IconSize Size) {
      switch (Mode) {
      case BitmapManagedComparerSensitivityBatchModes.BitmapComparerMappingType:
        // The comparison icon is hue-shifted from blue to red, while the sensitivity icons below
        // shift from red to blue, so the two families stay apart by colour.
        return (Resources.Icons.PreDef.DeltaBlue.ToBitmap(Size).TransformHue(Color.Blue, Color.Red));
      case BitmapManagedComparerSensitivityBatchModes.BitmapComparerMappingParameter:
        return (Resources.Icons.PreDef.DeltaBlue.ToBitmapOverlay(Size, 0.8f, ContentAlignment.TopRight).TransformHue(Color.Blue, Color.Red).Overlay(Resources.Icons.PreDef.Settings2.ToBitmap(Size), 0.5f, ContentAlignment.BottomLeft));
      case BitmapManagedComparerSensitivityBatchModes.BitmapConvolutionFilterType:
        return (Resources.Icons.PreDef.ConvolutionFilter.ToBitmap(Size));
      case BitmapManagedComparerSensitivityBatchModes.BitmapConvolutionFilterParameter:
        return (Resources.Icons.PreDef.ConvolutionFilter.ToBitmap(Size).Overlay(Resources.Icons.PreDef.Settings2.ToBitmap(Size), 0.5f, ContentAlignment.BottomLeft));
      case BitmapManagedComparerSensitivityBatchModes.DataGeneratorType:
        return (Resources.Icons.PreDef.Sensitivity.ToBitmap(Size).TransformHue(Color.Red, Color.Blue));
      case BitmapManagedComparerSensitivityBatchModes.DataGeneratorParameter:
        return (Resources.Icons.PreDef.Sensitivity.ToBitmapOverlay(Size, 0.8f, ContentAlignment.TopRight).TransformHue(Color.Red, Color.Blue).Overlay(Resources.Icons.PreDef.Settings2.ToBitmap(Size), 0.5f, ContentAlignment.BottomLeft));
      case BitmapManagedComparerSensitivityBatchModes.BitmapInterpolationMode:
        return (Resources.Icons.PreDef.PixelInterpolationAverage.ToBitmap(Size));
      case BitmapManagedComparerSensitivityBatchModes.SensitivitySamplesPerParameter:
        // Samples-per-parameter reuses the sensitivity icon but marks it with the Numbers123
        // overlay instead of the settings overlay.
        return (Resources.Icons.PreDef.Sensitivity.ToBitmapOverlay(Size, 0.8f, ContentAlignment.TopRight).TransformHue(Color.Red, Color.Blue).Overlay(Resources.Icons.PreDef.Numbers123.ToBitmap(Size), 0.5f, ContentAlignment.BottomLeft));
      }

      // Modes without a case get the empty icon rather than null.
      return (Resources.Icons.PreDef.Empty.ToBitmap(Size));
    }

    /// <summary>
    /// Only the comparison-map-type mode has its own text; every other mode falls back to the enum
    /// name. The block array is accepted but not read.
    /// </summary>
    public static string Description(this BitmapManagedComparerSensitivityBatchModes Mode, BitmapManagedComparerSensitivityDataBlock[] BitmapManagedComparerSensitivityDataBlock) {
      switch (Mode) {
      case BitmapManagedComparerSensitivityBatchModes.BitmapComparerMappingType:
        return ("Type of the comparison map is varied - parameter setting of first occurance is used.");
      }

      return (Mode.ToString());
    }

    /// <summary>
    /// Builds a UI label whose " (n)" suffix appears only when more than one distinct value exists,
    /// so a batch that varies nothing shows no count.
    /// </summary>
    public static string DisplayName(this BitmapManagedComparerSensitivityBatchModes Mode, BitmapManagedComparerSensitivityDataBlock[] BitmapManagedComparerSensitivityDataBlock) {
      int DataBlockIndex = (BitmapManagedComparerSensitivityDataBlock != null ? BitmapManagedComparerSensitivityDataBlock.Length - 1 : - 1);

      switch (Mode) {
      case BitmapManagedComparerSensitivityBatchModes.BitmapComparerMappingType: {
        // Counts distinct mapping classes among blocks that have a mapping; for example three
        // blocks using two mapping classes give "Type of comparison map (2)".
        var Count = BitmapManagedComparerSensitivityDataBlock.Filter(dbx => dbx != null && dbx.BitmapComparerMapping != null).RemoveDoublets((dbx1, dbx2) => dbx1.BitmapComparerMapping.GetType() == dbx2.BitmapComparerMapping.GetType()).LengthSafe();
        return ("Type of comparison map" + (Count > 1 ? " (" + Count.ToString() + ")" : string.Empty));
      }
      case BitmapManagedComparerSensitivityBatchModes.BitmapComparerMappingParameter: {
        // The parameter label is tied to the last block's mapping, the same reference
        // ToBatchObjects uses.
        var BitmapComparerMapping = (DataBlockIndex >= 0 ? BitmapManagedComparerSensitivityDataBlock[DataBlockIndex].BitmapComparerMapping : null);
        // Without a reference mapping the count is forced to 0, so the label shows no suffix.
        var Count = (BitmapComparerMapping != null ? BitmapManagedComparerSensitivityDataBlock.Filter(dbx => dbx != null && dbx.BitmapComparerMapping != null && dbx.BitmapComparerMapping.GetType() == BitmapComparerMapping.GetType()).RemoveDoublets((dbx1, dbx2) => dbx1.BitmapComparerMapping.SameAs(dbx2.BitmapComparerMapping)).LengthSafe() : 0);
        // With a reference mapping, the label quotes that mapping's display name, otherwise it uses
        // the generic "comparison map".
        return (((BitmapComparerMapping != null) ? "'" + BitmapComparerMapping.DisplayName + "'" : "comparison map").CapitalizeFirst() + " parameters" + (Count > 1 ? " (" + Count.ToString() + ")" : string.Empty));
      }
      case BitmapManagedComparerSensitivityBatchModes.BitmapConvolutionFilterType: {
        // Same counting as the mapping-type case, applied to convolution filter classes.
        var Count = BitmapManagedComparerSensitivityDataBlock.Filter(dbx => dbx != null && dbx.BitmapConvolutionFilter != null).RemoveDoublets((dbx1, dbx2) => dbx1.BitmapConvolutionFilter.GetType() == dbx2.BitmapConvolutionFilter.GetType()).LengthSafe();
        return ("Type of convolution filter" + (Count > 1 ? " (" + Count.ToString() + ")" : string.Empty));
      }
      case BitmapManagedComparerSensitivityBatchModes.BitmapConvolutionFilterParameter: {
        // The last block's filter is the reference for the quoted name and for the type filter in
        // the count.
        var BitmapConvolutionFilter = (DataBlockIndex >= 0 ? BitmapManagedComparerSensitivityDataBlock[DataBlockIndex].BitmapConvolutionFilter : null);
        var Count = (BitmapConvolutionFilter != null ? BitmapManagedComparerSensitivityDataBlock.Filter(dbx => dbx != null && dbx.BitmapConvolutionFilter != null && dbx.BitmapConvolutionFilter.GetType() == BitmapConvolutionFilter.GetType()).RemoveDoublets((dbx1, dbx2) => dbx1.BitmapConvolutionFilter.SameAs(dbx2.BitmapConvolutionFilter)).LengthSafe() : 0);
        // The quoted filter name is capitalised before " parameters" is appended; a missing filter
        // falls back to the generic wording.
        return (((BitmapConvolutionFilter != null) ? "'" + BitmapConvolutionFilter.Name + "'" : "convolution filter").CapitalizeFirst() + " parameters" + (Count > 1 ? " (" + Count.ToString() + ")" : string.Empty));
      }
      case BitmapManagedComparerSensitivityBatchModes.DataGeneratorType: {
        // Unlike the other cases, this count does not skip null blocks or null generators before
        // comparing their types.
        var Count = BitmapManagedComparerSensitivityDataBlock.RemoveDoublets((dbx1, dbx2) => dbx1.DataGenerator.GetType() == dbx2.DataGenerator.GetType()).LengthSafe();
        return ("Sensitivity type" + (Count > 1 ? " (" + Count.ToString() + ")" : string.Empty));
      }
      case BitmapManagedComparerSensitivityBatchModes.DataGeneratorParameter: {
        // Reference generator from the last block; its Name goes into the label in quotes.
        var DataGenerator = (DataBlockIndex >= 0 ? BitmapManagedComparerSensitivityDataBlock[DataBlockIndex].DataGenerator : null);
        // Counts SameAs-distinct generators of the reference class only, matching what the
        // DataGeneratorParameter case of ToBatchObjects returns.
        var Count = (DataGenerator != null ? BitmapManagedComparerSensitivityDataBlock.Filter(dbx => dbx != null && dbx.DataGenerator != null && dbx.DataGenerator.GetType() == DataGenerator.GetType()).RemoveDoublets((dbx1, dbx2) => dbx1.DataGenerator.SameAs(dbx2.DataGenerator)).LengthSafe() : 0);
        return (((DataGenerator != null) ? "'" + DataGenerator.Name + "'" : "sensitivity type").CapitalizeFirst() + " parameters" + (Count > 1 ? " (" + Count.ToString() + ")" : string.Empty));
      }
      case BitmapManagedComparerSensitivityBatchModes.BitmapInterpolationMode: {
        // Interpolation modes are compared with ==, so the count is the number of distinct enum
        // values.
        var Count = BitmapManagedComparerSensitivityDataBlock.RemoveDoublets((dbx1, dbx2) => dbx1.BitmapInterpolationMode == dbx2.BitmapInterpolationMode).LengthSafe();
        return ("Bitmap interpolation" + (Count > 1 ? " (" + Count.ToString() + ")" : string.Empty));
      }
      case BitmapManagedComparerSensitivityBatchModes.SensitivitySamplesPerParameter: {
        // Counts distinct sample counts, including non-positive ones that ToBatchObjects filters
        // out.
        var Count = BitmapManagedComparerSensitivityDataBlock.RemoveDoublets((dbx1, dbx2) => dbx1.SensitivitySamplesPerParameter == dbx2.SensitivitySamplesPerParameter).LengthSafe();
        return ("Number of sensitivity samples" + (Count > 1 ? " (" + Count.ToString() + ")" : string.Empty));
      }
      }

      return (Mode.ToString());
    }

    /// <summary>
    /// Builds the default batch name from the mode and the entry count of ToBatchObjects; unknown
    /// modes yield null.
    /// </summary>
    public static string BatchNameDefault(this BitmapManagedComparerSensitivityBatchModes Mode, BitmapManagedComparerSensitivityDataBlock[] BitmapManagedComparerSensitivityDataBlock) {
      int DataBlockIndex = (BitmapManagedComparerSensitivityDataBlock != null ? BitmapManagedComparerSensitivityDataBlock.Length - 1 : - 1);
      // The "as object[]" cast gives null when ToBatchObjects returns an array of a value type,
      // such as the int array of the samples mode, and the count suffix is then left out.
      var BatchObjects = ToBatchObjects(Mode, BitmapManagedComparerSensitivityDataBlock) as object[];

      switch (Mode) {
      case BitmapManagedComparerSensitivityBatchModes.DataGeneratorType:
        return ("Sensitivity types" + (BatchObjects.LengthSafe() > 0 ? " (" + BatchObjects.LengthSafe().ToString() + ")" : string.Empty));
      case BitmapManagedComparerSensitivityBatchModes.DataGeneratorParameter: {
        // Each parameter mode returns a generic name when there is no reference block, before any
        // block is indexed.
        if (DataBlockIndex < 0)
          return ("Sensitivity parameter batch");
        // The generator class of the last block names the batch, for example "<class display name>
        // variations (4)" when four variants exist.
        var DataGeneratorType = BitmapManagedComparerSensitivityDataBlock[DataBlockIndex].DataGenerator.GetType();
        return (DataGeneratorType.DisplayName().CapitalizeFirst() + " variations" + (BatchObjects.LengthSafe() > 0 ? " (" + BatchObjects.LengthSafe().ToString() + ")" : string.Empty));
      }
      case BitmapManagedComparerSensitivityBatchModes.BitmapComparerMappingType:
        // Instead of a count, this joins the short type names of the mapping instances with "/",
        // giving a name made of the compared class names.
        return ("Comparison types" + (BatchObjects.LengthSafe() > 0 ? " - " + BatchObjects.Convert(ox => ox.GetType().DisplayShortName()).Concat("/") : string.Empty));
      case BitmapManagedComparerSensitivityBatchModes.BitmapComparerMappingParameter: {
        if (DataBlockIndex < 0)
          return ("Comparison parameter batch");
        // A last block without a mapping falls back to the word "Comparison" in place of a class
        // name.
        var BitmapComparerMappingType = (BitmapManagedComparerSensitivityDataBlock[DataBlockIndex].BitmapComparerMapping != null ? BitmapManagedComparerSensitivityDataBlock[DataBlockIndex].BitmapComparerMapping.GetType() : null);
        return ((BitmapComparerMappingType != null ? BitmapComparerMappingType.DisplayName().CapitalizeFirst() : "Comparison") + " variations" + (BatchObjects.LengthSafe() > 0 ? " (" + BatchObjects.LengthSafe().ToString() + ")" : string.Empty));
      }
      case BitmapManagedComparerSensitivityBatchModes.BitmapConvolutionFilterType:
        // Counts distinct filter types collected by ToBatchObjects.
        return ("Smoothing types" + (BatchObjects.LengthSafe() > 0 ? " (" + BatchObjects.LengthSafe().ToString() + ")" : string.Empty));
      case BitmapManagedComparerSensitivityBatchModes.BitmapConvolutionFilterParameter: {
        if (DataBlockIndex < 0)
          return ("Smoothing parameter batch");
        // The reference filter class comes from the last block; if it has no filter, the name
        // starts with "Comparison".
        var BitmapConvolutionFilterType = (BitmapManagedComparerSensitivityDataBlock[DataBlockIndex].BitmapConvolutionFilter != null ? BitmapManagedComparerSensitivityDataBlock[DataBlockIndex].BitmapConvolutionFilter.GetType() : null);
        return (((BitmapConvolutionFilterType != null ? BitmapConvolutionFilterType.DisplayName().CapitalizeFirst() : "Comparison") + " variations" + (BatchObjects.LengthSafe() > 0 ? " (" + BatchObjects.LengthSafe().ToString() + ")" : string.Empty)));
      }
      case BitmapManagedComparerSensitivityBatchModes.BitmapInterpolationMode:
        // The count comes from the cast array of interpolation modes, so a null cast result leaves
        // the name without a suffix.
        return ("Interpolation types" + (BatchObjects.LengthSafe() > 0 ? " (" + BatchObjects.LengthSafe().ToString() + ")" : string.Empty));
      case BitmapManagedComparerSensitivityBatchModes.SensitivitySamplesPerParameter:
        // As with interpolation, a null result of the cast means the name is shown without a
        // count.
        return ("Number of samples" + (BatchObjects.LengthSafe() > 0 ? " (" + BatchObjects.LengthSafe().ToString() + ")" : string.Empty));
      }

      return (null);
    }
  }
}
