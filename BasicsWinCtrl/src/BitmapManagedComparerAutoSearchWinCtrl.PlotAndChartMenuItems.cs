/*
 * Builds the auto search progress chart and its statistics, and the menu items that choose the
 * search target, chart layout and search method. UpdateAutoSearch_Plot reads the shared
 * SearchDataBlock_ and may swap its SearchData for a filtered or shortened array while it builds
 * the chart. It then gives unc_Chart one series per color channel, puts the original array back in
 * its finally block and calls UpdateAutoSearch_Stat. Both update methods use an _Active flag to
 * ignore calls made while they are already running. Every AddMenuItem_* method inserts at pos, or
 * appends when pos is negative, and returns how many items tsic gained.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Basics;
using Numerics;
using Resources;

namespace BasicsWinCtrl
  {
  /// <summary>
  /// Auto search client location to optimize passing rate.
  /// </summary>
  public partial class BitmapManagedComparerAutoSearchWinCtrl: BitmapManagedComparerBaseWinCtrl, IBitmapManagedComparer, IBitmapComparerMappingRef, IRecurSerializable, IPausable, IAxisUnitMode
    {
    #region Plot

    void UpdateAutoSearch_Plot()
      {
      // A call made while a plot update is running returns at once, and that skipped call does not
      // reach UpdateAutoSearch_Stat either; the flag is cleared in finally, so an exception cannot
      // leave it set.
      if(UpdateAutoSearch_Plot_Active)
        return;
      UpdateAutoSearch_Plot_Active =
      true;

      // Stays false unless the chart data was fully built; finally relies on it to show the
      // no-data state instead.
      bool PlotDataSourcePresent = false;
      // sdbPlot and sdPlotOrig keep the block and its original array so finally can restore
      // SearchData even if an exception is thrown after it was replaced.
      SearchDataBlock sdbPlot = null;
      SearchData[] sdPlotOrig = null;

      try
        {
        // A local copy, so the whole update works on one block even if SearchDataBlock_ is
        // reassigned meanwhile.
        SearchDataBlock sdb = SearchDataBlock_;
        sdbPlot = sdb;
        sdPlotOrig = sdb?.SearchData;
        // If sdb is null, the lifted comparison null > 0 is false, so the chart is not built.
        if(sdb?.SearchData.LengthSafe() > 0) // not worried about worker thread changes
          {
          unc_Chart.DataSource_Clear();

          AutoSearchTargetValues astv = AutoSearchTargetValue;
          ChartArguments sca = ChartArgument;
          ChartFunctions scf = ChartFunction;
          BitmapManagedComparerPassingRateVsParameterWinCtrl.FunctionTypes PassingRateVsParameterFunctionType = scf.ToFunctionType(astv);


          // Channels are the full RGB set when ChartShowAllColorChannels is on, otherwise the
          // selected Colors; series, colors and objective values all use this array.
          ColorChannel[] cc = (ChartShowAllColorChannels ? ColorsRGB.RGB : Colors).ToColorChannels();

          BitmapComparerParameter bcp = null;

          Type bcmt = sdb.BitmapComparerMappingType;
          // Suppress mode keeps SearchData0 plus only points whose objective value is strictly
          // below the last kept one. For example, starting from 7, the values 5, 4, 6, 3 keep 5, 4
          // and 3. Every point gets ObjectiveFctValueUsed written as a side effect.
          if(ChartFailedIterationMode.Suppress())
            {
            sdb.SearchData0.ObjectiveFctValueUsed = ObjectiveFct(sdb.SearchData0.BitmapComparerData, astv, AutoSearchTargetMode, cc);
            var sdTmpL = new System.Collections.Generic.List<SearchData>();
            sdTmpL.Add(sdb.SearchData0);
            double ObjectiveFctValLast = sdTmpL[0].ObjectiveFctValueUsed;
            foreach(var sdx in sdb.SearchData)
              {
              sdx.ObjectiveFctValueUsed = ObjectiveFct(sdx.BitmapComparerData, astv, AutoSearchTargetMode, cc);
              // A point is dropped only when it does not improve and there are more than two
              // points, so with two or fewer points all are kept. The newest point is still kept
              // while the worker runs with AutoSearch on, so the current iteration stays visible.
              // A NaN value never passes the < test.
              if((!(sdx.ObjectiveFctValueUsed < ObjectiveFctValLast) && sdb.SearchData.Length > 2) && !(UpdateAutoSearch_Worker_Active && AutoSearch && sdx == sdb.SearchData.Last()))
                continue;
              sdTmpL.Add(sdx);
              ObjectiveFctValLast = sdx.ObjectiveFctValueUsed;
              }
            // This replaces SearchData on the shared block itself only while the chart is built;
            // the full points are put back in the finally block.
            sdb.SearchData = sdTmpL.ToArray();
            }

          int MaxShowValues = ChartMaxNumberOfShownValues;
          // A limit of zero or less means no limit. Otherwise the section starts at Length -
          // MaxShowValues, for example at index 400 for 500 points with a limit of 100.
          if(MaxShowValues > 0 && sdb.SearchData.Length > MaxShowValues)
            sdb.SearchData = sdb.SearchData.Section(sdb.SearchData.Length - MaxShowValues);

          // The title is the function name, " vs. " and the argument name, plus a second line with
          // the mapping type's name when one is set.
          string tl_Main = PassingRateVsParameterFunctionType.DisplayName(bcmt) + " vs. " + sca.DisplayName() + (bcmt != null ? "\n" + bcmt.DisplayName() : string.Empty);
          string xtl = PassingRateVsParameterFunctionType.DisplayName(bcmt);
          string xtls = PassingRateVsParameterFunctionType.DisplayShortName(bcmt);
          unc_Chart.DataSource_Label(tl_Main, UnitSystem[sca.ToUnitId(AxisUnitMode)], UnitSystem[PassingRateVsParameterFunctionType.ToUnitId(bcp)], sca.DisplayName(), xtl, sca.DisplayShortName(), xtls);

          unc_Chart.LabelChart.Text = "progress '" + Optimizer.GetType().DisplayName() + "' optimization";

          var co = new System.Collections.Generic.List<Color>();

          // The x values are computed once and shared by all channel series. The index passed to
          // ValueGet refers to sdb.SearchData as it is now, which is the filtered or shortened
          // array.
          var xvals = sdb.SearchData.Convert((SearchData sdx, int ix) => sca.ValueGet(sdb, ix, AxisUnitMode, ChartFailedIterationMode)); // order is important, therefore no InvokeSmart
          // Each color is added in the same order as its series, so ColorsUserDef index i matches
          // series i.
          for(int ic = 0; ic < cc.Length; ic++)
            {
            var ccx = cc[ic];
            var yvals = sdb.SearchData.Convert(sdx => PassingRateVsParameterFunctionType.ValueGet(sdx.BitmapComparerData, ccx));
            unc_Chart.DataSource_Value(xtls + " " + ccx.DisplayShortName(), xvals, yvals);
            co.Add(ccx.ToColor());
            }
          unc_Chart.ColorsUserDef = co.ToArray();

          PlotDataSourcePresent = true;
          // Only the final chart refresh is marshalled through InvokeSmart; the data source calls
          // above run on the calling thread.
          InvokeSmart((ss, ee) => { unc_Chart.DataSource_Update(); });
          }
        }
      catch(Exception exc)
        {
        // Errors are reported through ExceptionRequest rather than rethrown; finally still
        // restores the array and clears the flag.
        ExceptionRequest(GetType().Name + ".UpdateAutoSearch_Plot: Exception charting data.", exc);
        }
      finally
        {
        // Restores the block only if its array was replaced, putting back every point the filter
        // or the limit removed.
        if(sdbPlot != null && sdbPlot.SearchData != sdPlotOrig)
          sdbPlot.SearchData = sdPlotOrig;
        UpdateAutoSearch_Plot_Active =
        false;
        if(!PlotDataSourcePresent)
          {
          // When no chart data was produced, whether from empty data or an exception, the chart
          // shows txt_NoData and a generic label.
          InvokeSmart((ss, ee) =>
          {
          unc_Chart.DataSource_Clear(txt_NoData);
          unc_Chart.LabelChart.Text = "progress optimization";
          });
          }
        }
      // Runs after every plot attempt that got past the reentry guard, whether it succeeded or
      // not.
      UpdateAutoSearch_Stat();
      }

    void UpdateAutoSearch_Plot(object ss, EventArgs ee) => UpdateAutoSearch_Plot();

    void UpdateAutoSearch_Stat()
      {
      // A call made while the statistics update is running returns at once; finally clears the
      // flag.
      if(UpdateAutoSearch_Stat_Active)
        return;
      UpdateAutoSearch_Stat_Active =
      true;

      try
        {
        SearchDataBlock sdb = SearchDataBlock_;
        InvokeSmart((ss, ee) =>
        {

        // All reads of the block happen inside the InvokeSmart callback, on the same thread that
        // sets the display values.
        if(sdb?.SearchData.LengthSafe() > 0) // not worried about worker thread changes
          {
          // sdr is the last point with ObjectiveFctValueReduced. sda is SearchData0 in global
          // mode, otherwise the Last(2, ...) selection among the reduced points.
          var sdr = sdb.SearchData.Last(sdx => sdx.ObjectiveFctValueReduced);
          var sda = StatSpatialSensitivityGlobal ? sdb.SearchData0 : sdb.SearchData.Last(2, sdx => sdx.ObjectiveFctValueReduced);
          un_StatTimeTotal.Value = sdb.SearchData.Last().DateTime.Subtract(sdb.SearchData0.DateTime).TotalSeconds;
          // Total seconds are divided by the last point's CounterIndex; for example, 30 s at
          // counter 60 gives 0.5 s.
          un_StatTimePerIteration.Value = un_StatTimeTotal.Value / sdb.SearchData.Last().CounterIndex;
          un_StatError.Value = sdb.SearchData.Last().Error;
          // Sensitivity is the absolute objective change divided by the squared length of the
          // shift difference, using the first point's resolution. For example, a change of 0.02
          // over a 0.1 shift gives 0.02 / 0.01 = 2. It is NaN when either point is missing.
          un_StatSpatialSensitivity.Value = sdr != null && sda != null ? Math.Abs(sdr.ObjectiveFctValueUsed - sda.ObjectiveFctValueUsed) / sdr.ShiftPix.Subtract(sda.ShiftPix).ToLength(sdb.SearchData0.BitmapComparerData.BitmapF_Resolution).NormSqr() : double.NaN;
          un_StatIterations.Value = StatIterationNumberDisplayMode.GetValue(sdb);
          }
        else
          {
          // With no data, the time fields read 0 and all other fields read NaN.
          un_StatTimeTotal.Value = 0;
          un_StatTimePerIteration.Value = 0;
          un_StatError.Value = double.NaN;
          un_StatSpatialSensitivity.Value = double.NaN;
          un_StatIterations.Value = double.NaN;
          }
        });
        }
      catch(Exception exc)
        {
        ExceptionRequest(GetType().Name + ".UpdateAutoSearch_Stat: Exception statistics data.", exc);
        }
      finally
        {
        UpdateAutoSearch_Stat_Active =
        false;
        }
      }

    void UpdateAutoSearch_Stat(object ss, EventArgs ee) => UpdateAutoSearch_Stat();

    /// <summary>
    /// Reduces the per-channel values to one number where lower is better. Passing rate is negated
    /// so a higher rate scores lower; the mean comparison value is used as is. For passing rates
    /// 0.9, 0.8 and 0.95, Extremum gives -0.8 (the worst channel) and ArithmeticAverage gives about
    /// -0.883.
    /// </summary>
    double ObjectiveFct(BitmapComparerData bcd, AutoSearchTargetValues AutoSearchTargetValue, AutoSearchTargetModes AutoSearchTargetMode, ColorChannel[] cc)
      {
      switch(AutoSearchTargetMode)
        {
        case AutoSearchTargetModes.Extremum:
          {
          switch(AutoSearchTargetValue)
            {
            case AutoSearchTargetValues.PassingRate:
              return -cc.Convert(ccx => bcd.PassingRate(ccx)).ToRange().Min;
            case AutoSearchTargetValues.AverageComparisonValue:
              return cc.Convert(ccx => bcd.Mean(ccx)).ToRange().Max;
            default:
              break;
            }
          }
          break;
        case AutoSearchTargetModes.ArithmeticAverage:
          {
          switch(AutoSearchTargetValue)
            {
            case AutoSearchTargetValues.PassingRate:
              return -cc.Convert(ccx => bcd.PassingRate(ccx)).Statistics().Ave;
            case AutoSearchTargetValues.AverageComparisonValue:
              return cc.Convert(ccx => bcd.Mean(ccx)).Statistics().Ave;
            default:
              break;
            }
          }
          break;
        case AutoSearchTargetModes.GeometricAverage:
          {
          switch(AutoSearchTargetValue)
            {
            case AutoSearchTargetValues.PassingRate:
              return -cc.Convert(ccx => bcd.PassingRate(ccx)).AverageGeometric();
            case AutoSearchTargetValues.AverageComparisonValue:
              return cc.Convert(ccx => bcd.Mean(ccx)).AverageGeometric();
            }
          }
          break;
        }

      // Any mode and target combination not handled above returns ObjectiveFctValueUsedDefault.
      return ObjectiveFctValueUsedDefault;
      }

    #endregion


    #region Menu

    /// <summary>
    /// Builds one submenu with a checked entry per AutoSearchTargetValues value; clicking an entry
    /// sets AutoSearchTargetValue.
    /// </summary>
    public int AddMenuItem_AutoSearchTargetValue(ToolStripItemCollection tsic, int pos)
      {
      int tsiOldCount = tsic.Count;
      if(pos < 0)
        pos = tsiOldCount;

      // The type is null when no mapping is set, and is passed to DisplayName to phrase the entry
      // texts.
      Type BitmapComparerMappingType = BitmapComparerMapping != null ? BitmapComparerMapping.GetType() : null;

      var tsi = ToolStripMenuItemNew(
        AutoSearchTargetValue.ToFunctionType().ToIconBitmap(ToolStripBarIconSize),
        "Optimization target value",
        (typeof(AutoSearchTargetValues).GetEnumValues() as AutoSearchTargetValues[]).Convert(astvx => ToolStripMenuItemNew(
        image: astvx.ToFunctionType().ToIconBitmap(ToolStripBarIconSize),
        text: astvx.ToFunctionType().DisplayName(BitmapComparerMappingType).CapitalizeFirst(),
        action: new EventHandler((ss, ee) => AutoSearchTargetValue = astvx),
        check: AutoSearchTargetValue == astvx,
        enable: true,
        tooltiptext: astvx.ToFunctionType().Description()
        )));

      tsic.Insert(pos++, tsi);

      return tsic.Count - tsiOldCount;
      }

    public int AddMenuItem_AutoSearchTargetMode(ToolStripItemCollection tsic, int pos)
      {
      int tsiOldCount = tsic.Count;
      if(pos < 0)
        pos = tsiOldCount;

      var tsi = ToolStripMenuItemNew(
        AutoSearchTargetMode.ToIconBitmap(ToolStripBarIconSize),
        "Target value composition",
        (typeof(AutoSearchTargetModes).GetEnumValues() as AutoSearchTargetModes[]).Convert(astmx => ToolStripMenuItemNew(
        image: astmx.ToIconBitmap(ToolStripBarIconSize),
        text: astmx.DisplayName().CapitalizeFirst(),
        action: new EventHandler((ss, ee) => AutoSearchTargetMode = astmx),
        check: AutoSearchTargetMode == astmx,
        enable: ColorChannelSelectorWinCtrl.ColorChannels.LengthSafe() > 1,
        tooltiptext: astmx.Description()
        )));
      // The submenu and its entries are enabled only when more than one color channel is selected,
      // since composition combines values across channels.
      tsi.Enabled = ColorChannelSelectorWinCtrl.ColorChannels.LengthSafe() > 1;
      tsic.Insert(pos++, tsi);

      return tsic.Count - tsiOldCount;
      }

    /// <summary>
    /// One entry per AutoSearchParameters value; the current value is checked.
    /// </summary>
    public int AddMenuItem_AutoSearchParameter(ToolStripItemCollection tsic, int pos)
      {
      int tsiOldCount = tsic.Count;
      if(pos < 0)
        pos = tsiOldCount;

      var tsi = ToolStripMenuItemNew(
        AutoSearchParameter.ToIconBitmap(ToolStripBarIconSize),
        "Search modifications",
        (typeof(AutoSearchParameters).GetEnumValues() as AutoSearchParameters[]).Convert(aspx => ToolStripMenuItemNew(
        image: aspx.ToIconBitmap(ToolStripBarIconSize),
        text: aspx.DisplayName().CapitalizeFirst(),
        action: new EventHandler((ss, ee) => AutoSearchParameter = aspx),
        check: AutoSearchParameter == aspx,
        enable: true,
        tooltiptext: aspx.Description()
        )));
      tsic.Insert(pos++, tsi);

      return tsic.Count - tsiOldCount;
      }

    /// <summary>
    /// One entry per ChartArguments value; choosing one sets the chart's x axis argument.
    /// </summary>
    public int AddMenuItem_ChartArgument(ToolStripItemCollection tsic, int pos)
      {
      int tsiOldCount = tsic.Count;
      if(pos < 0)
        pos = tsiOldCount;

      var tsi = ToolStripMenuItemNew(
        (ChartArgument).ToIconBitmap(ToolStripBarIconSize),
        "Chart argument",
        (typeof(ChartArguments).GetEnumValues() as ChartArguments[]).Convert(ascax => ToolStripMenuItemNew(
        image: ascax.ToIconBitmap(ToolStripBarIconSize),
        text: ascax.DisplayName().CapitalizeFirst(),
        action: new EventHandler((ss, ee) => ChartArgument = ascax),
        check: ChartArgument == ascax,
        enable: true,
        tooltiptext: ascax.Description()
        )));
      tsic.Insert(pos++, tsi);

      return tsic.Count - tsiOldCount;
      }

    /// <summary>
    /// One entry per ChartFunctions value; the texts depend on the current mapping type.
    /// </summary>
    public int AddMenuItem_ChartFunction(ToolStripItemCollection tsic, int pos)
      {
      int tsiOldCount = tsic.Count;
      if(pos < 0)
        pos = tsiOldCount;

      Type BitmapComparerMappingType = BitmapComparerMapping != null ? BitmapComparerMapping.GetType() : null;

      var tsi = ToolStripMenuItemNew(
        (ChartFunction).ToIconBitmap(ToolStripBarIconSize),
        "Chart function value",
        (typeof(ChartFunctions).GetEnumValues() as ChartFunctions[]).Convert(ascfx => ToolStripMenuItemNew(
        image: ascfx.ToIconBitmap(ToolStripBarIconSize),
        text: ascfx.DisplayName(BitmapComparerMappingType).CapitalizeFirst(),
        action: new EventHandler((ss, ee) => ChartFunction = ascfx),
        check: ChartFunction == ascfx,
        enable: true,
        tooltiptext: ascfx.Description()
        )));
      tsic.Insert(pos++, tsi);

      return tsic.Count - tsiOldCount;
      }

    /// <summary>
    /// When ExpandGroup is true, the option items are placed straight into tsic instead of under
    /// one "Chart options" item, so the returned count is 3 rather than 1.
    /// </summary>
    public int AddMenuItem_ChartOptions(ToolStripItemCollection tsic, int pos, bool ExpandGroup)
      {
      int tsiOldCount = tsic.Count;
      if(pos < 0)
        pos = tsiOldCount;

      Type BitmapComparerMappingType = BitmapComparerMapping != null ? BitmapComparerMapping.GetType() : null;

      // Used only for the icon of the show-all-channels entry.
      ColorChannel[] cTmp = ~ColorChannelSelectorWinCtrl.ColorChannels;

      var tsi = ToolStripMenuItemNew(
        image: ToolStripMenuItemText_Options_Icon.ToBitmap(ToolStripMenuItemIconSize),
        text: "Chart options"
        );

      #region Max Shown Chart Values 

      var tsic_0 = tsi.DropDownItems;
      Image imt = Icons.PreDef.Max.ToBitmap(ToolStripMenuItemIconSize).Overlay(Icons.PreDef.Numbers123.ToBitmap(ToolStripMenuItemIconSize), 0.5f, ContentAlignment.BottomRight);
      string txt = "Maximum number of chart values (" + ChartMaxNumberOfShownValues.ToString() + ")";
      // Values of zero or less are labelled "All", matching the plot's rule that a non-positive
      // limit shows every point.
      ToolStripItem[] ctis = ChartMaxNumberOfShownValues_PreDef.Convert(ix => ToolStripMenuItemNew((ix > 0 ? ix.ToString() : "All"), new EventHandler((ss, ee) => ChartMaxNumberOfShownValues = ix), ChartMaxNumberOfShownValues == ix));
      tsic_0.Add(ToolStripMenuItemNew(imt, txt, ctis));

      #endregion

      #region Failed Iterations

      // tsic_2 is the same collection as tsic_0, so the failed iteration submenu follows the
      // maximum values submenu.
      var tsic_2 = tsi.DropDownItems;
      string tis = "Failed iterations";
      ctis = (typeof(ChartFailedIterationModes).GetEnumValues() as ChartFailedIterationModes[]).Convert(cfimx => ToolStripMenuItemNew(cfimx.DisplayName(), new EventHandler((ss, ee) => ChartFailedIterationMode = cfimx), ChartFailedIterationMode == cfimx, true, cfimx.Description()));
      tsic_2.Add(ToolStripMenuItemNew(tis, ctis));

      #endregion

      // Toggles ChartShowAllColorChannels; this changes only which series are plotted.
      tsi.DropDownItems.Add(
        ToolStripMenuItemNew(
        (ChartShowAllColorChannels ? ColorsRGB.RGB : cTmp.ToColorsRGB()).ToIcon().ToBitmap(ToolStripMenuItemIconSize),
        "Always show all color channels",
        new EventHandler((ss, ee) => ChartShowAllColorChannels = !ChartShowAllColorChannels),
        ChartShowAllColorChannels,
        true,
        "If selected, values for all color channels are shown in the chart.\nThis option does not affect the way how the values are calculated."
        )
      );
      // RemoveAll moves the built children out of tsi so they can be inserted into tsic.
      if(ExpandGroup)
        tsic.InsertRange(pos++, tsi.DropDownItems.RemoveAll());
      else
        tsic.Insert(pos++, tsi);

      return tsic.Count - tsiOldCount;
      }

    /// <summary>
    /// One entry per optimizer in OptimizersAvailable. An entry is checked by reference equality
    /// with Optimizer, and the entry whose type matches OptimizersDefault gets the New1 overlay.
    /// </summary>
    public int AddMenuItem_Optimizer(ToolStripItemCollection tsic, int pos)
      {
      int tsiOldCount = tsic.Count;
      if(pos < 0)
        pos = tsiOldCount;

      // Falls back to the MinimizeFunction icon when no optimizer is set.
      var tsi = ToolStripMenuItemNew(
        Optimizer != null ? Optimizer.GetType().DisplayIcon().ToBitmap(ToolStripBarIconSize) : Icons.PreDef.MinimizeFunction.ToBitmap(ToolStripBarIconSize),
        "Search method",
        (~OptimizersAvailable).Convert(ovx => ToolStripMenuItemNew(
        image: ovx.GetType().DisplayIcon(Icons.PreDef.MinimizeFunction).ToBitmap(ToolStripBarIconSize).Overlay((OptimizersDefault.GetType() == ovx.GetType() ? Icons.PreDef.New1 : Icons.PreDef.Empty).ToBitmap(ToolStripBarIconSize), 0.5f, ContentAlignment.BottomLeft),
        text: ovx.GetType().DisplayName().CapitalizeFirst(),
        action: new EventHandler((ss, ee) => Optimizer = ovx),
        check: Optimizer == ovx,
        enable: true,
        tooltiptext: ovx.GetType().Description()
        )));
      tsic.Insert(pos++, tsi);

      return tsic.Count - tsiOldCount;
      }
    #endregion
    }
  }
