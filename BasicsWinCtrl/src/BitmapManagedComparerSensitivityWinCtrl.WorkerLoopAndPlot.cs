/*
 * Runs a parameter sweep that measures how a bitmap comparison responds to changes, and charts the
 * results. The worker loop builds one BitmapManagedComparerSensitivityData per swept value. It
 * either sets the data generator's own parameter directly, or first changes the comparer
 * parameter, the client image or the client coordinate system. It republishes the growing results
 * as one data block, keyed by a single Guid, into the BitmapManagedComparerSensitivityDataBlock
 * property. The plot method reads those blocks and pushes sorted, unit-converted series to
 * unc_Chart. The two sides share UpdateDetermineSensitivity_Plot_Active: the plot method sets it
 * for the length of a redraw, and the worker skips its intermediate publishes while it is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Basics;
using EDT = System.DateTime;
using Numerics;

namespace BasicsWinCtrl
{    
    public partial class BitmapManagedComparerSensitivityWinCtrl : BitmapManagedComparerBaseWinCtrl, IBitmapManagedComparer, IBitmapComparerMappingRef, IRecurSerializable, IPausable, IAxisUnitMode
    {
        #region Behavior
        /// <summary>
        /// Each swept point calls DataGenerator.SensitivityData, which does the heavy work.
        /// UpdateDetermineSensitivity_Worker_Cancel is checked after each point and ends the sweep
        /// early, but the final AddSensitivityBlock call still publishes whatever was computed. In
        /// the non-parameter branch, Client_BitmapF and CoordinateSystemClient are reassigned
        /// locally per point, so the caller's references are left untouched.
        /// </summary>
        private void UpdateDetermineSensitivity_WorkerLoop(IBitmapF Reference_BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> Reference_Range, IBitmapF Client_BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> Client_Range, PointF Client_Resolution, BitmapRegionSelector Reference_Frame,
            CoordinateSystemF CoordinateSystemClient, int SensitivityParameterPoints, IRangeScalar SensitivityDependencyRange, BitmapManagedComparerSensitivityDataGenerator DataGenerator, IBitmapComparerMapping BitmapComparerMapping, BitmapInterpolationMode BitmapInterpolationMode, int SensitivitySamplesPerParameter, IBitmapFConvolution BitmapConvolutionFilter)
        {
            // Stays null, so every SensitivityData and Convolve call below gets no progress
            // handler.
            ProgressEventHandler ProgressEventHandler = null;
            // Left null unless the ClientSmoothing case runs, so the published block records a
            // convolution filter only when smoothing was actually swept.
            IBitmapFConvolution BitmapConvolutionFilter_Copy = null;            
            // The swept dependency values span SensitivityDependencyRange with
            // SensitivityParameterPoints entries, bounds included. The negated
            // ScrambleParameterSequence flag is the fourth argument, so the order of the values,
            // and hence of the computed points, may not be ascending; the plot method sorts them
            // later.
            double[] ParameterRefValue = BitmapManagedComparerPassingRateVsParameterWinCtrl.WorkingSequence(SensitivityDependencyRange, SensitivityParameterPoints, includeBounds: true, !ScrambleParameterSequence);
            List<BitmapManagedComparerSensitivityData> lst_SensitivityData = new List<BitmapManagedComparerSensitivityData>();
            List<BitmapManagedComparerSensitivityData> lst_SensitivityDataRef = new List<BitmapManagedComparerSensitivityData>();
            // Every data point is stamped with this unit id; the plot method later compares it
            // across blocks to decide which blocks can share an axis.
            IUnitId SensitivityDependencyUnitId = SensitivityDependencyType.ToUnitId(DataGenerator, BitmapComparerMapping);
            // Starting at tick zero makes the first elapsed-time test pass at once, so the first
            // publish happens as soon as two points exist.
            DateTime ActivityTick = new DateTime(0L);
            DateTime ActivityTick0 = new DateTime(0L);
            // Minimum interval in milliseconds between intermediate publishes, which limits how
            // often the chart redraws while the sweep runs.
            double DisplayWait = 2000.0;
            // One Guid for the whole run, so each publish replaces this run's earlier block
            // instead of adding another one.
            Guid GuidBlock = Guid.NewGuid();
            // Read once at the start; in the non-parameter branch it is the generator argument for
            // every measured point, while the swept value itself goes into the inputs.
            double ParameterValueReference = ParameterValueFromSensitivityParameterValue;
            // Snapshot of the two lists, taken in the middle of the run and again at its end. Both
            // branches call it at these times, so it must tolerate partially filled lists.
            Action AddSensitivityBlock = () =>
            {
                BitmapManagedComparerSensitivityDataBlock lp_SensitivityDataBlock;

                // A single reference entry (parameter branch) is repeated to match
                // SensitivityData's length, e.g. 5 points and 1 reference give 5 copies. With
                // several reference entries (one per point in the other branch) the list is copied
                // as it is, so both arrays line up index by index.
                lp_SensitivityDataBlock = new BitmapManagedComparerSensitivityDataBlock()
                {
                    SensitivityData = lst_SensitivityData.ToArray(),
                    SensitivityDataRef = lst_SensitivityDataRef.Count == 1 ? new BitmapManagedComparerSensitivityData[lst_SensitivityData.Count].AssignConst(lst_SensitivityDataRef[0]) : lst_SensitivityDataRef.ToArray(),
                    DataGenerator = DataGenerator,
                    BitmapComparerMapping = BitmapComparerMapping,
                    Guid = GuidBlock,
                    ReferenceSizePix = Reference_BitmapF.Size,
                    ReferenceResolutionDpi = Reference_BitmapF.Resolution,
                    SensitivityDependencyType = SensitivityDependencyType,
                    SensitivityParameterPointsMax = SensitivityParameterPoints,
                    ReferenceBitmapProjectionMode = this.ReferenceBitmapProjectionMode,
                    BitmapConvolutionFilter = BitmapConvolutionFilter_Copy,
                    BitmapInterpolationMode = BitmapInterpolationMode,
                    Active = true
                };

                // The display name is derived from the finished block, so it must be set after the
                // initializer has filled all fields.
                lp_SensitivityDataBlock.DisplayName = BasicsWinCtrl.BitmapManagedComparerSensitivityDataBlock.DisplayNameDefault(lp_SensitivityDataBlock, this.UnitSystem, ColorsRGB.xxx);

                // Drops the bitmaps held by every comparer result, so stored blocks keep only the
                // numbers and not image copies.
                lp_SensitivityDataBlock.SensitivityData.Iterate((csdx) => csdx.BitmapComparerData.Iterate((bcdx) => bcdx.BitmapF = null));

                // Remove-then-Append keeps exactly one block per run and moves it to the end. The
                // plot method treats the last block as the default master.
                this.BitmapManagedComparerSensitivityDataBlock = this.BitmapManagedComparerSensitivityDataBlock.Remove((sdbx) => sdbx.Guid == GuidBlock).Append(new BitmapManagedComparerSensitivityDataBlock[] { lp_SensitivityDataBlock });
            };
            BitmapManagedComparerSensitivityData lp_SensitivityData;

            // Parameter branch: the generator's own parameter is the swept quantity and the
            // comparison inputs stay fixed.
            if (SensitivityDependencyType == BitmapManagedComparerSensitivityData.SensitivityDependencyTypes.SensitivityParameter)
            {
                double SensitivityDependencyValue;
                double ParameterRef;                

                // The reference point is computed once at the generator's ParameterRefValue and
                // serves as the single reference entry for all points.
                SensitivityDependencyValue = DataGenerator.ParameterRefValue;

                lp_SensitivityData = DataGenerator.SensitivityData(SensitivityDependencyValue, 
                    SensitivitySamplesPerParameter, BitmapComparerMapping, Reference_BitmapF, Reference_Range, 
                    Client_BitmapF, Client_Range, Reference_Frame, CoordinateSystemClient, 
                    BitmapInterpolationMode, ProgressReport: ProgressEventHandler);
                // The returned data is tagged with dependency value, type and unit so the plot
                // method can place it on the x axis and group it.
                lp_SensitivityData.SensitivityDependencyValue = SensitivityDependencyValue;
                lp_SensitivityData.SensitivityDependencyType = SensitivityDependencyType;
                lp_SensitivityData.SensitivityDependencyUnitId = SensitivityDependencyUnitId;

                // The bitmaps are released right away so memory does not grow with the number of
                // points.
                lp_SensitivityData.BitmapComparerData.Iterate((bcdx) => bcdx.BitmapF = null);
                lst_SensitivityDataRef.Add(lp_SensitivityData);

                for (int pi = 0; pi < ParameterRefValue.Length; pi++)
                {                    
                    // A swept value that equals the reference within IsNearZero reuses the
                    // reference result instead of running SensitivityData a second time. The same
                    // object then sits in both lists.
                    if ((ParameterRefValue[pi] - SensitivityDependencyValue).IsNearZero())
                        lst_SensitivityData.Add(lst_SensitivityDataRef[0]);
                    else
                    {
                        ParameterRef = ParameterRefValue[pi];
                        
                        lp_SensitivityData = DataGenerator.SensitivityData(ParameterRef,
                            SensitivitySamplesPerParameter, BitmapComparerMapping, Reference_BitmapF, Reference_Range, 
                            Client_BitmapF, Client_Range, Reference_Frame, CoordinateSystemClient, 
                            BitmapInterpolationMode, ProgressReport: ProgressEventHandler);                            

                        lp_SensitivityData.SensitivityDependencyValue = ParameterRefValue[pi];
                        lp_SensitivityData.SensitivityDependencyType = SensitivityDependencyType;
                        lp_SensitivityData.SensitivityDependencyUnitId = SensitivityDependencyUnitId;

                        lp_SensitivityData.BitmapComparerData.Iterate((bcdx) => bcdx.BitmapF = null);
                        lst_SensitivityData.Add(lp_SensitivityData);
                    }

                    // Intermediate publish happens only when no plot is in progress, more than
                    // DisplayWait ms have passed and at least two points exist, because a single
                    // point gives no curve.
                    if (!UpdateDetermineSensitivity_Plot_Active && EDT.Now.Subtract(ActivityTick).TotalMilliseconds > DisplayWait && lst_SensitivityData.Count > 1)
                    {
                        ActivityTick = EDT.Now;

                        AddSensitivityBlock();
                    }

                    // Cancellation is checked only between points, so a point that is already
                    // running finishes first.
                    if (UpdateDetermineSensitivity_Worker_Cancel)
                        break;
                }
            }
            else
            {
                // In this branch the reference measurement of every point is made at dependency
                // value 0.0, against the same modified inputs as the measured point.
                double ParameterRefValueReference = 0.0;
                BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes ParameterType = SensitivityDependencyType.ToParameterType();
                // This is the mapping's live Parameter object, so the Tolerance and Distance cases
                // below change the mapping that is passed to SensitivityData.
                BitmapComparerParameter ParameterComparerRef = ((IBitmapComparerParameterRef)BitmapComparerMapping).Parameter;
                BitmapComparerParameter ParameterComparer = ((IBitmapComparerParameterRef)BitmapComparerMapping).Parameter.CloneSmart();
                // Pristine copy of the client image; the noise and resolution cases always start
                // from it, so changes from earlier points do not pile up.
                IBitmapF Client_BitmapF_0 = Client_BitmapF.CloneSmart();
                IBitmapF Client_BitmapF_Convoluted = null;
                // Copy of the incoming client coordinate system, kept so the ClientResolution case
                // can rebuild from the original each time instead of composing onto the previous
                // point's result.
                CoordinateSystemF CoordinateSystemClient_Recompiled = CoordinateSystemClient.CloneSmart();
                PointF Client_Resolution_New;
                // Physical extent of the client image, derived from its pixel size and resolution.
                // A new pixel size is computed from this fixed extent for each swept resolution.
                SizeF Client_Actual_Live = Client_BitmapF.Size.ToLength(Client_BitmapF.Resolution);
                Size Client_Size_Raw;

                for (int pi = 0; pi < ParameterRefValue.Length; pi++)
                {
                    switch (ParameterType)
                    {
                        case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.Tolerance:
                            // Writes the swept value into the comparer parameter; the image and
                            // coordinate system stay unchanged.
                            ParameterType.ParameterSet(ParameterComparerRef, null, ParameterRefValue[pi], SensitivityDependencyRange);
                            break;
                        case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.Distance:
                            // When the mapping's parameter does not accept a distance, nothing is
                            // set and the point is still computed with the unchanged parameter.
                            if (ParameterType.IsValidParameter(ParameterComparerRef))
                                ParameterType.ParameterSet(ParameterComparerRef, null, ParameterRefValue[pi], SensitivityDependencyRange);
                            break;
                        case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientNoiseAbsolute:
                            // A fresh clone of the original is taken per point, so each noise
                            // amplitude is applied to clean data only.
                            Client_BitmapF = Client_BitmapF_0.CloneSmart();
                            Client_BitmapF.AddNoiseAbsolute(ParameterRefValue[pi].ToFloat());
                            break;
                        case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientNoiseRelative:
                            Client_BitmapF = Client_BitmapF_0.CloneSmart();
                            Client_BitmapF.AddNoiseRelative(ParameterRefValue[pi].ToFloat());
                            break;
                        case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientSmoothing:
                            // The convolution is done only on the first smoothing point and
                            // cached. Later points reuse the same smoothed image, and their swept
                            // value does not enter the filter.
                            if (Client_BitmapF_Convoluted == null)
                            {
                                BitmapConvolutionFilter_Copy = BitmapConvolutionFilter;
                                Client_BitmapF_Convoluted = Client_BitmapF_0.CloneSmart();
                                BitmapConvolutionFilter_Copy.Convolve(Client_BitmapF_0, Client_BitmapF_Convoluted, null, ProgressReport: ProgressEventHandler);
                                ProgressStatusRequest("'" + ((IName)BitmapConvolutionFilter_Copy).Name + "' applied to smooth registered client image " + Client_BitmapF_Convoluted.Size.ToString() + ".");
                            }
                            // The cached image is shared among the smoothing points rather than
                            // cloned per point.
                            Client_BitmapF = Client_BitmapF_Convoluted;
                            break;
                        case BitmapManagedComparerPassingRateVsParameterWinCtrl.ParameterTypes.ClientResolution:
                            // The swept value is used as an equal X and Y resolution.
                            Client_Resolution_New = new PointF(ParameterRefValue[pi].ToFloat(), ParameterRefValue[pi].ToFloat());
                            // Pixel size for the new resolution, computed from the fixed physical
                            // extent.
                            Client_Size_Raw = Client_Actual_Live.ToPixelFromLength(Client_Resolution_New).ToSize();
                            Client_BitmapF = new BitmapFloatARGB(Client_Size_Raw, Client_Resolution_New);
                            // Transition from the original client resolution to the new one;
                            // Interpolate uses it to resample the pristine image into the new
                            // bitmap.
                            CoordinateSystemClient = CoordinateSystemF.OrthonormalResolutionTransition(Client_Resolution, Client_Resolution_New);
                            BitmapInterpolationMode.Interpolate(Client_BitmapF, Client_BitmapF_0, CoordinateSystemClient, null);
                            // The client system becomes the original system composed with the
                            // inverse transition, so coordinates from the resampled bitmap still
                            // map into the original frame.
                            CoordinateSystemClient = CoordinateSystemClient_Recompiled.Composite(CoordinateSystemClient.Inverse);
                            break;
                        default:
                            break;
                    };

                    // Reference measurement at dependency 0.0 on the modified inputs; one is
                    // stored per point, so SensitivityDataRef matches SensitivityData entry for
                    // entry.
                    lp_SensitivityData = DataGenerator.SensitivityData(ParameterRefValueReference,
                        SensitivitySamplesPerParameter, BitmapComparerMapping, Reference_BitmapF, Reference_Range,
                        Client_BitmapF, Client_Range, Reference_Frame, CoordinateSystemClient,
                        BitmapInterpolationMode, ProgressReport: ProgressEventHandler);

                    lp_SensitivityData.SensitivityDependencyValue = ParameterRefValueReference;
                    lp_SensitivityData.SensitivityDependencyType = SensitivityDependencyType;
                    lp_SensitivityData.SensitivityDependencyUnitId = SensitivityDependencyUnitId;

                    lp_SensitivityData.BitmapComparerData.Iterate((bcdx) => bcdx.BitmapF = null);
                    lst_SensitivityDataRef.Add(lp_SensitivityData);

                    // The measured point is computed at the fixed ParameterValueReference, but it
                    // is tagged below with the swept value so the chart's x axis shows the input
                    // change.
                    lp_SensitivityData = DataGenerator.SensitivityData(ParameterValueReference,
                            SensitivitySamplesPerParameter, BitmapComparerMapping, Reference_BitmapF, Reference_Range,
                            Client_BitmapF, Client_Range, Reference_Frame, CoordinateSystemClient,
                            BitmapInterpolationMode, ProgressReport: ProgressEventHandler);

                    // The swept value, not the generator argument, becomes the x coordinate.
                    lp_SensitivityData.SensitivityDependencyValue = ParameterRefValue[pi];
                    lp_SensitivityData.SensitivityDependencyType = SensitivityDependencyType;
                    lp_SensitivityData.SensitivityDependencyUnitId = SensitivityDependencyUnitId;

                    lp_SensitivityData.BitmapComparerData.Iterate((bcdx) => bcdx.BitmapF = null);
                    lst_SensitivityData.Add(lp_SensitivityData);

                    // Same publish throttle as in the parameter branch.
                    if (!UpdateDetermineSensitivity_Plot_Active && EDT.Now.Subtract(ActivityTick).TotalMilliseconds > DisplayWait && lst_SensitivityData.Count > 1)
                    {
                        ActivityTick = EDT.Now;

                        AddSensitivityBlock();
                    }

                    // Checked after both measurements of the point, so the lists never hold a
                    // point without its matching reference.
                    if (UpdateDetermineSensitivity_Worker_Cancel)
                        break;
                }
            }

            // Final publish, made whatever the elapsed time or the plot flag, so the complete or
            // cancelled result always lands in the block array.
            AddSensitivityBlock();
        }

        /// <summary>
        /// The -1 index falls into the clamp of the indexed overload and selects the last block as
        /// master.
        /// </summary>
        private void UpdateDetermineSensitivity_Plot()
        {
            UpdateDetermineSensitivity_Plot(-1);
        }
        /// <summary>
        /// The master block decides the dependency unit, the axis names and, for
        /// SensitivityParameter sweeps, the unit filter. Any block whose dependency unit does not
        /// match the master's is skipped. The chart is cleared to "no data" in the finally clause
        /// when nothing could be charted, including after an exception.
        /// </summary>
        private void UpdateDetermineSensitivity_Plot(int MasterIndex_BitmapManagedComparerSensitivityDataBlock)
        {
            // Guards against re-entry; while this flag is set, the worker also skips its
            // intermediate publishes.
            if (UpdateDetermineSensitivity_Plot_Active)
                return;
            
            UpdateDetermineSensitivity_Plot_Active = true;

            Boolean lp_ActiveDataSets = false;

            try
            {
                ColorChannel[] Colors = this.Colors.ToColorChannels();
                BitmapManagedComparerSensitivityData.SensitivityValueTypes SensitivityValueType = this.SensitivityValueType;
                BitmapManagedComparerSensitivityData.SensitivityValueModes SensitivityValueMode = this.SensitivityValueMode;
                AxisUnitModes AxisUnitMode = this.AxisUnitMode;
                BitmapManagedComparerSensitivityData.SensitivityDependencyTypes SensitivityDependencyType = this.SensitivityDependencyType;
                BitmapManagedComparerAutoSearchWinCtrl.AutoSearchTargetModes SensitivityCompoundingMode = this.SensitivityCompoundingMode;
                BitmapManagedComparerSensitivityDataBlock[] BitmapManagedComparerSensitivityDataBlock = this.BitmapManagedComparerSensitivityDataBlock;
                BitmapManagedComparerSensitivityDataBlock lp_SensitivityDataBlock;                
                AxisUnitModes SensitivityDependency_AxisUnitMode;
                AxisUnitModes SensitivityValue_AxisUnitMode;
                String FctName;                

                // A negative index selects the last block. With an empty array the index becomes
                // -1, but the next line then yields null and does not read the array.
                if (MasterIndex_BitmapManagedComparerSensitivityDataBlock < 0 || MasterIndex_BitmapManagedComparerSensitivityDataBlock > BitmapManagedComparerSensitivityDataBlock.LengthSafe())
                    MasterIndex_BitmapManagedComparerSensitivityDataBlock = BitmapManagedComparerSensitivityDataBlock.LengthSafe() - 1;

                // May stay null here; both branches below fall back to the last block.
                lp_SensitivityDataBlock = BitmapManagedComparerSensitivityDataBlock.LengthSafe() > 0 ? BitmapManagedComparerSensitivityDataBlock[MasterIndex_BitmapManagedComparerSensitivityDataBlock] : null;

                // For parameter sweeps, only blocks whose generator parameter units fit the
                // master's are kept, because their x values must share one axis.
                if (BitmapManagedComparerSensitivityDataBlock.IsNotNullOrEmpty() && SensitivityDependencyType == BitmapManagedComparerSensitivityData.SensitivityDependencyTypes.SensitivityParameter)                
                {                                       
                    if (lp_SensitivityDataBlock == null)
                        lp_SensitivityDataBlock = BitmapManagedComparerSensitivityDataBlock.Last();

                    IUnitId ParameterUnitId = lp_SensitivityDataBlock.DataGenerator.ParameterUnitRange.UnitId;
                     
                    // Axis units such as pixel and length can be converted into each other, so all
                    // axis-unit blocks are kept together; any other unit must match exactly via
                    // SameAs.
                    if (ParameterUnitId.IsSomeAxisUnit())
                        BitmapManagedComparerSensitivityDataBlock = BitmapManagedComparerSensitivityDataBlock.Filter((sdbx) => sdbx.DataGenerator.ParameterUnitRange.UnitId.IsSomeAxisUnit());
                    else
                        BitmapManagedComparerSensitivityDataBlock = BitmapManagedComparerSensitivityDataBlock.Filter((sdbx) => ParameterUnitId.SameAs(sdbx.DataGenerator.ParameterUnitRange.UnitId));
                }

                if (BitmapManagedComparerSensitivityDataBlock.IsNotNullOrEmpty())
                {
                    if (lp_SensitivityDataBlock == null)
                        lp_SensitivityDataBlock = BitmapManagedComparerSensitivityDataBlock.Last();                    

                    IUnitId ParameterUnitId_Master = lp_SensitivityDataBlock.DataGenerator.ParameterUnitRange.UnitId;
                    // A block with no points gives NoneSiOnly, which then only matches other empty
                    // or unitless blocks in the series loop.
                    IUnitId SensitivityDependencyUnitId = lp_SensitivityDataBlock.SensitivityData.LengthSafe() > 0 ? lp_SensitivityDataBlock.SensitivityData[0].SensitivityDependencyUnitId : UnitId.NoneSiOnly;
                    IUnitId SensitivityDependencyUnitIdPlot0 = AxisUnitMode.ToUnitId();
                    // Pixel axis mode is plotted with the PixelSmall unit instead of the mode's
                    // own pixel unit id.
                    IUnitId SensitivityDependencyUnitIdPlot = SensitivityDependencyUnitIdPlot0.IsPixelAxisUnit() ? UnitId.PixelSmall : SensitivityDependencyUnitIdPlot0;
                    
                    Boolean SensitivityValueRelative = this.SensitivityValueRelative;
                    BitmapManagedComparerSensitivityDataGenerator DataGenerator_Master = lp_SensitivityDataBlock.DataGenerator;
                    // The generator is passed on for naming only if every block serializes the
                    // same as the master; otherwise null gives generic labels.
                    BitmapManagedComparerSensitivityDataGenerator DataGenerator = BitmapManagedComparerSensitivityDataBlock.First((sdbx) => !DataGenerator_Master.SameSerializationAs(sdbx.DataGenerator)) == null ? DataGenerator_Master : null;

                    IBitmapComparerMapping BitmapComparerMapping_Master = lp_SensitivityDataBlock.BitmapComparerMapping;
                    // Same test for the comparer mapping. When it holds, the chart title below
                    // also shows the mapping's name.
                    Boolean SameComparerMapping = BitmapManagedComparerSensitivityDataBlock.First((sdbx) => !BitmapComparerMapping_Master.SameSerializationAs(sdbx.BitmapComparerMapping)) == null;
                    IBitmapComparerMapping BitmapComparerMapping = SameComparerMapping ? BitmapComparerMapping_Master : null;
                    Type TypeBitmapComparer = BitmapComparerMapping == null ? null : BitmapComparerMapping.GetType();
                    String SensitivityValueMsg = SensitivityValueRelative ? "rel " : String.Empty;
                    String SensitivityValueName = SensitivityValueMsg + SensitivityValueType.DisplayName(BitmapComparerMapping);
                    String SensitivityValueShortName = SensitivityValueMsg + SensitivityValueType.DisplayShortName(BitmapComparerMapping);
                    String SensitivityDependencyName = lp_SensitivityDataBlock.SensitivityDependencyType.DisplayName(DataGenerator, BitmapComparerMapping);
                    String SensitivityDependencyShortName = lp_SensitivityDataBlock.SensitivityDependencyType.DisplayShortName(DataGenerator, BitmapComparerMapping);
                    IUnitId ParameterUnitId = DataGenerator_Master.ParameterUnitRange.UnitId;
                    IUnit ParameterUnit = this.UnitSystem[ParameterUnitId];
                    IUnitId ParameterComparerUnitId = SensitivityValueType.ToFunctionType().ToUnitId(((IBitmapComparerParameterRef)lp_SensitivityDataBlock.BitmapComparerMapping).Parameter);
                    String ParameterComparerUnitName = SensitivityValueType.ToFunctionType().DisplayName(TypeBitmapComparer);
                    String ParameterComparerShortUnitName = SensitivityValueType.ToFunctionType().DisplayShortName(TypeBitmapComparer);
                    // Axis-unit dependencies are labelled in the current plot unit, because the
                    // series loop converts them to it.
                    IUnit SensitivityDependencyUnit = this.UnitSystem[SensitivityDependencyUnitId.IsSomeAxisUnit() ? SensitivityDependencyUnitIdPlot : SensitivityDependencyUnitId];
                    IUnit SensitivityValueUnit = null;
                    IUnitId SensitivityValueUnitId = null;

                    // In Sensitivity mode the value is a ratio, so its unit is a fraction:
                    // comparer unit over parameter unit, or a fraction id built from the parameter
                    // unit alone when relative.
                    if (SensitivityValueMode == BitmapManagedComparerSensitivityData.SensitivityValueModes.Sensitivity)
                    {
                        SensitivityValueUnitId = SensitivityValueRelative ? UnitId.FractionId(ParameterUnitId) : UnitId.FractionId(ParameterComparerUnitId, ParameterUnitId);                        
                                                
                        // An equivalent id already in the unit system is preferred, so the lookup
                        // on the next step finds the registered unit.
                        IUnitId SensitivityValueUnitIdExisting = this.UnitSystem.Ids.First((uix) => SensitivityValueUnitId.EquivalentTo(uix));

                        if (SensitivityValueUnitIdExisting != null)
                            SensitivityValueUnitId = SensitivityValueUnitIdExisting;

                        SensitivityValueUnit = this.UnitSystem[SensitivityValueUnitId];

                        if (SensitivityValueUnit == null)
                        {
                            // No unit matched, so one is built. Its standard cast is chosen at the
                            // same index as the parameter unit's standard, so both use the same
                            // scale.
                            SensitivityValueUnit = SensitivityValueRelative ? Unit.FractionUnit(ParameterUnit, true) : Unit.FractionUnit(this.UnitSystem[ParameterComparerUnitId], ParameterUnit, true, false);
                            // Indexes Casts with the position of ParameterUnit's standard, which
                            // assumes the fraction unit lists its casts in the parameter unit's
                            // order.
                            SensitivityValueUnit.Standard = SensitivityValueUnit.Casts[ParameterUnit.IndexOf(ParameterUnit.Standard)];

                            // Registration happens only when the unit system can be modified;
                            // otherwise the new unit is used for this plot only and built again
                            // next time.
                            if (this.UnitSystem is IUnitSystemManager)
                                (this.UnitSystem as IUnitSystemManager).Add(SensitivityValueUnit);
                        }
                    }
                    else if (SensitivityValueRelative)
                        SensitivityValueUnitId = UnitId.RelativeValue;
                    else
                    {
                        // Argument modes show dependency values and take the dependency unit;
                        // value modes show comparer results and take the comparer's unit. The
                        // names get "reference"/"ref", "differential"/"δ" or absolute bars to
                        // match.
                        switch (SensitivityValueMode)
                        {
                            case BitmapManagedComparerSensitivityData.SensitivityValueModes.ReferenceArgument:
                                SensitivityValueUnitId = SensitivityDependencyUnitId;
                                SensitivityValueName = SensitivityValueMsg + "reference " + SensitivityDependencyName;
                                SensitivityValueShortName = SensitivityValueMsg + "ref " + SensitivityDependencyShortName;
                                break;
                            case BitmapManagedComparerSensitivityData.SensitivityValueModes.DifferentialArgument:
                                SensitivityValueUnitId = SensitivityDependencyUnitId;
                                SensitivityValueName = SensitivityValueMsg + "differential " + SensitivityDependencyName;
                                SensitivityValueShortName = SensitivityValueMsg + "δ " + SensitivityDependencyShortName;
                                break;
                            case BitmapManagedComparerSensitivityData.SensitivityValueModes.AbsoluteArgument:
                                SensitivityValueUnitId = SensitivityDependencyUnitId;
                                SensitivityValueName = SensitivityValueMsg + SensitivityDependencyName;
                                SensitivityValueShortName = SensitivityValueMsg + SensitivityDependencyShortName;
                                break;
                            case BitmapManagedComparerSensitivityData.SensitivityValueModes.ReferenceValue:
                                SensitivityValueUnitId = ParameterComparerUnitId;
                                SensitivityValueName = SensitivityValueMsg + "reference " + ParameterComparerUnitName;
                                SensitivityValueShortName = SensitivityValueMsg + "ref " + ParameterComparerShortUnitName;
                                break;
                            case BitmapManagedComparerSensitivityData.SensitivityValueModes.DifferentialValue:
                                SensitivityValueUnitId = ParameterComparerUnitId;
                                SensitivityValueName = SensitivityValueMsg + "differential " + ParameterComparerUnitName;
                                SensitivityValueShortName = SensitivityValueMsg + "δ " + ParameterComparerShortUnitName;
                                break;
                            case BitmapManagedComparerSensitivityData.SensitivityValueModes.AbsoluteDifferentialValue:
                                SensitivityValueUnitId = ParameterComparerUnitId;
                                SensitivityValueName = SensitivityValueMsg + "|" + "differential " + ParameterComparerUnitName + "|";
                                SensitivityValueShortName = SensitivityValueMsg + "|" + "δ " + ParameterComparerShortUnitName + "|";
                                break;
                            case BitmapManagedComparerSensitivityData.SensitivityValueModes.AbsoluteValue:
                                SensitivityValueUnitId = ParameterComparerUnitId;
                                SensitivityValueName = SensitivityValueMsg + ParameterComparerUnitName;
                                SensitivityValueShortName = SensitivityValueMsg + ParameterComparerShortUnitName;
                                break;
                        };
                    }

                    // Modes that set no unit fall back to unitless, so the unit lookup below
                    // always has an id.
                    if (SensitivityValueUnitId == null)
                        SensitivityValueUnitId = UnitId.NoneSiOnly;

                    if (SensitivityValueUnit == null)
                        SensitivityValueUnit = this.UnitSystem[SensitivityValueUnitId];

                    // Title reads value name vs. dependency name, adding the current mapping's
                    // name on a second line only when all blocks share one mapping.
                    String ChartName = SensitivityValueName.CapitalizeFirst() + " vs. " + lp_SensitivityDataBlock.SensitivityDependencyType.DisplayName(DataGenerator_Master, BitmapComparerMapping_Master).CapitalizeFirst() + (SameComparerMapping && this.BitmapComparerMapping != null ? "\n" + this.BitmapComparerMapping.DisplayName.CapitalizeFirst() : String.Empty);                    
                    // An axis-unit value is labelled in the plot unit, because the series loop
                    // converts values to AxisUnitMode.
                    unc_Chart.DataSource_Label(ChartName, SensitivityDependencyUnit, SensitivityValueUnit.Id.IsSomeAxisUnit() ? UnitSystem[SensitivityDependencyUnitIdPlot] : SensitivityValueUnit, SensitivityDependencyName, SensitivityValueName, SensitivityDependencyShortName, SensitivityValueShortName);
                    // A run still in progress shows its count, e.g. a master block of 7 points
                    // with 20 requested gives "(7/20)".
                    unc_Chart.LabelChart.Text = "dependency of '" + SensitivityValueName.LowerFirst() + "'" + (lp_SensitivityDataBlock.SensitivityData.LengthSafe() < SensitivityParameterPoints ? " (" + lp_SensitivityDataBlock.SensitivityData.LengthSafe().ToString() + "/" + SensitivityParameterPoints.ToString() + ")" : String.Empty); 
                    unc_Chart.ToolTip.SetToolTip(unc_Chart.BaseControlLabelledChart.Label, "Sensitivity of the comparison mapping with respect to modifications (" + SensitivityDependencyType.DisplayName(DataGenerator, BitmapComparerMapping) + ").");                    
                    unc_Chart.DataSource_Clear();

                    // All display names are collected up front so duplicates can be numbered in
                    // the series loop.
                    string[] FctNames = BitmapManagedComparerSensitivityDataBlock.Convert((sdbx) => sdbx.DisplayName);

                    List<Color> ChartColors = new List<Color>();
                    List<ColorChannel[]> ColorChannels = new List<ColorChannel[]>();

                    // The combined set of all channels forms one channel group, and each single
                    // channel forms another. The chart gets one series per channel group and
                    // matching block.
                    if (ColorChartingMode.IncludesCombined())
                        ColorChannels.Add(Colors);

                    if (ColorChartingMode.IncludesSingle())
                        ColorChannels.AddRange(Colors.Convert<ColorChannel, ColorChannel[]>((ColorChannel ccx) => new ColorChannel[] { ccx }));
                    
                    int ChartColorIndex = 0;

                    // Channel groups form the outer loop, so all blocks of one group appear next
                    // to each other in the chart's series order.
                    for (int ColorIndex = 0; ColorIndex < ColorChannels.Count; ColorIndex++)
                    {
                        for (int FunctionIndex = 0; FunctionIndex < BitmapManagedComparerSensitivityDataBlock.Length; FunctionIndex++)
                        {
                            BitmapManagedComparerSensitivityDataBlock SensitivityDataBlock = BitmapManagedComparerSensitivityDataBlock[FunctionIndex];

                            IUnitId SensitivityDependencyUnitIdBlock = SensitivityDataBlock.SensitivityData.LengthSafe() > 0 ? SensitivityDataBlock.SensitivityData[0].SensitivityDependencyUnitId : UnitId.NoneSiOnly;

                            // Inactive blocks are hidden, and so are blocks whose dependency unit
                            // differs from the master's, since their x values would not be
                            // comparable.
                            if (SensitivityDataBlock.Active && SensitivityDependencyUnitIdBlock.EquivalentTo(SensitivityDependencyUnitId))
                            {
                                double[] SensitivityDependency = SensitivityDataBlock.SensitivityData.Convert((sdx) => sdx.SensitivityDependencyValue);
                                // Swept values may be scrambled, so a sort index is built. The
                                // same index is applied to the y values later, which keeps each x
                                // with its y.
                                int[] SortingIndex = SortingExtension.SortIndex<double>(SensitivityDependency, SensitivityDependency.Length, ((dx1, dx2) => dx1.CompareTo(dx2)));
                                SensitivityDependency = SortingExtension.SortFromIndex<double>(SensitivityDependency, SortingIndex);

                                // Each block keeps the x unit it was computed in. Here it is
                                // converted to the current AxisUnitMode using the block's average
                                // dpi and a range from 0 to its largest pixel dimension.
                                if (SensitivityDependencyUnitIdBlock.IsSomeAxisUnit())
                                {
                                    SensitivityDependency_AxisUnitMode = SensitivityDependencyUnitIdBlock.ToAxisUnitMode();
                                    
                                    if (SensitivityDependency_AxisUnitMode != AxisUnitMode)
                                    {
                                        // X and Y dpi are averaged, so anisotropic resolutions are
                                        // converted with a single factor.
                                        double ResolutionDpi = SensitivityDataBlock.ReferenceResolutionDpi.XY().Average();
                                        RangeScalar RangeRel = new RangeScalar(0.0, SensitivityDataBlock.ReferenceSizePix.DimMax());

                                        SensitivityDependency = SensitivityDependency.Convert((dx) => AxisUnitMode.ToAxisUnitValue(SensitivityDependency_AxisUnitMode.FromAxisUnitValue(dx, ResolutionDpi, RangeRel), ResolutionDpi, RangeRel));                                        
                                    }
                                }

                                // Values are derived from the block's data, and its reference
                                // data, for the chosen type, mode, relative flag, compounding mode
                                // and channel group.
                                double[] SensitivityValue = SensitivityValueType.SensitivityValues(SensitivityValueMode, SensitivityValueRelative, SensitivityCompoundingMode, ColorChannels[ColorIndex], SensitivityDataBlock);
                                
                                // Converted the same way as the x values, before sorting. The
                                // conversion works per element, so the sort index built from the
                                // unsorted x values still applies.
                                if (SensitivityValueUnit.Id.IsSomeAxisUnit())
                                {
                                    SensitivityValue_AxisUnitMode = SensitivityValueUnit.Id.ToAxisUnitMode();
                                    
                                    if (SensitivityValue_AxisUnitMode != AxisUnitMode)
                                    {
                                        double ResolutionDpi = SensitivityDataBlock.ReferenceResolutionDpi.XY().Average();
                                        RangeScalar RangeRel = new RangeScalar(0.0, SensitivityDataBlock.ReferenceSizePix.DimMax());

                                        SensitivityValue = SensitivityValue.Convert((dx) => AxisUnitMode.ToAxisUnitValue(SensitivityValue_AxisUnitMode.FromAxisUnitValue(dx, ResolutionDpi, RangeRel), ResolutionDpi, RangeRel));
                                    }
                                }

                                // The y values are reordered with the x values' sort index.
                                SensitivityValue = SortingExtension.SortFromIndex<double>(SensitivityValue, SortingIndex);
                                FctName = SensitivityDataBlock.DisplayName;
                                
                                // Channel suffixes are added only when the naming flag asks for
                                // them, which separates the combined and single-channel series of
                                // one block.
                                if (BasicsWinCtrl.BitmapManagedComparerSensitivityDataBlock.NamingFlag[BasicsWinCtrl.BitmapManagedComparerSensitivityDataBlock.NamingFlags.Colors])
                                    FctName = FctName + " " + ColorChannels[ColorIndex].ToColorsRGB().DisplayShortName();

                                // Duplicate display names get the 1-based block position, e.g. two
                                // blocks named the same at positions 0 and 2 become "... 1" and
                                // "... 3".
                                if (FctNames.Count((sx) => sx == SensitivityDataBlock.DisplayName) > 1)
                                    FctName = FctName + " " + (FunctionIndex + 1).ToString();

                                unc_Chart.DataSource_Value(FctName, SensitivityDependency, SensitivityValue);
                                // Colour precedence: the channel colour if UseColorChannelColor is
                                // set, else the block's preference, else the default palette in
                                // turn. ChartColorIndex only advances when the palette is used.
                                ChartColors.Add(this.UseColorChannelColor ? ColorChannels[ColorIndex].ToColorsRGB().ToColor() : SensitivityDataBlock.ColorPreference.IsEmpty ? BitmapManagedComparerSensitivityWinCtrl.Chart_ColorsUserDef_Default[ChartColorIndex++ % BitmapManagedComparerSensitivityWinCtrl.Chart_ColorsUserDef_Default.Length] : SensitivityDataBlock.ColorPreference);
                            }
                        }
                    }
                    unc_Chart.ColorsUserDef = ChartColors.ToArray();

                    // Set before the update call, so the finally clause does not reset the chart
                    // once series have been loaded.
                    lp_ActiveDataSets = true;

                    // Only the final DataSource_Update is passed through InvokeSmart; the data was
                    // loaded into unc_Chart on the calling thread.
                    InvokeSmart((ss, ee) =>
                    {
                        unc_Chart.DataSource_Update();
                    }
                    );
                }
            }
            catch (Exception exc)
            {
                // Exceptions are reported instead of thrown; the finally clause then clears the
                // flag and shows "no data".
                ExceptionRequest(this.GetType().Name + ".UpdateDetermineSensitivity_Plot: Exception charting data.", exc);
            }
            finally
            {
                // Cleared in every case, so neither later plots nor the worker's publishes are
                // blocked after an error.
                UpdateDetermineSensitivity_Plot_Active = false;

                // Covers an empty or fully filtered block array and exceptions before loading
                // ended; labels and tooltip go back to their defaults.
                if (!lp_ActiveDataSets)
                {
                    InvokeSmart((ss, ee) =>
                    {
                        unc_Chart.DataSource_Clear("no data");
                        unc_Chart.LabelChart.Text = "sensitivity";
                        unc_Chart.ToolTip.SetToolTip(unc_Chart.BaseControlLabelledChart.Label, "Sensitivity of the comparison mapping with respect to modifications.");
                    }
                    );
                }
            }
        }

        /// <summary>
        /// Event-handler form that lets a timer or control event trigger a plot of the last block.
        /// </summary>
        private void UpdateDetermineSensitivity_Plot(Object ss, EventArgs ee)
        {
            UpdateDetermineSensitivity_Plot();
        }
        #endregion Behavior
    }
}
