/*
 * Holds the auto-search comparer control's settings and lays out its panel. Most setters coerce
 * their input, return early when the value is unchanged, and only then update the control and
 * raise their matching Changed event. Settings that change the search target or the optimizer
 * either restart the search through AutoSearch, when StartOptimizerOnChange is set, or replot
 * through UpdateAutoSearch_Plot once the control is Loaded and not paused. The display toggles
 * route through bc_Panel_UpdateControl, which places the statistics row, the limits editor and the
 * optimizer parameter panel from the bottom up and gives the rest to the chart. Two helpers derive
 * a rotation pole from the reference image and a registration that maps one point onto another.
 */
using Basics;
using Numerics;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
	/// <summary>
	/// Auto search client location to optimize passing rate.
	/// </summary>
	public partial class BitmapManagedComparerAutoSearchWinCtrl : BitmapManagedComparerBaseWinCtrl, IBitmapManagedComparer, IBitmapComparerMappingRef, IRecurSerializable, IPausable, IAxisUnitMode
	{
		/// <summary>
		/// An undefined enum value falls back to ArithmeticAverage. A new mode starts the search
		/// only if it is idle and StartOptimizerOnChange is set; in every other case the existing
		/// plot is redrawn if the control is loaded and not paused.
		/// </summary>
		public AutoSearchTargetModes AutoSearchTargetMode { get { return AutoSearchTargetMode_; } set { if (!Enum.IsDefined(typeof(AutoSearchTargetModes), value)) value = AutoSearchTargetModes.ArithmeticAverage; if (AutoSearchTargetMode_ == value) return; AutoSearchTargetMode_ = value; if (StartOptimizerOnChange && !AutoSearch) AutoSearch = true; else if (Loaded && !Pause) UpdateAutoSearch_Plot(); AutoSearchTargetModeChanged?.Invoke(this, EventArgs.Empty); } }
		public event EventHandler AutoSearchTargetModeChanged;

		/// <summary>
		/// Unlike the target mode, a new parameter always sets AutoSearch, to true or false from
		/// StartOptimizerOnChange, so a running search stops when restarting is off. The plot is
		/// refreshed only when the search ends up stopped.
		/// </summary>
		public AutoSearchParameters AutoSearchParameter { get { return AutoSearchParameter_; } set { if (!Enum.IsDefined(typeof(AutoSearchParameters), value)) value = AutoSearchParameters.ShiftAndRotate; if (AutoSearchParameter_ == value) return; AutoSearchParameter_ = value; if (StartOptimizerOnChange) AutoSearch = true; else AutoSearch = false; if (!AutoSearch && Loaded && !Pause) UpdateAutoSearch_Plot(); AutoSearchParameterChanged?.Invoke(this, EventArgs.Empty); } }
		public event EventHandler AutoSearchParameterChanged;

		/// <summary>
		/// The target value also drives the button and the unit of the spatial sensitivity
		/// statistic, so both are refreshed before the search is started or the plot redrawn.
		/// </summary>
		public AutoSearchTargetValues AutoSearchTargetValue { get { return AutoSearchTargetValue_; } set { if (!Enum.IsDefined(typeof(AutoSearchTargetValues), value)) value = AutoSearchTargetValues.PassingRate; if (AutoSearchTargetValue_ == value) return; AutoSearchTargetValue_ = value; UpdateButton(); UpdateStatSpatialSensitivityUnit(); if (StartOptimizerOnChange && !AutoSearch) AutoSearch = true; if (!AutoSearch && Loaded && !Pause) UpdateAutoSearch_Plot(); AutoSearchTargetValueChanged?.Invoke(this, EventArgs.Empty); } }
		public event EventHandler AutoSearchTargetValueChanged;

		/// <summary>
		/// These three limits are kept by asm_AutoSearchMax alone; the control keeps no copy of
		/// them.
		/// </summary>
		public PointF AutoSearchShiftMax { get { return asm_AutoSearchMax.AutoSearchShiftMax; } set { asm_AutoSearchMax.AutoSearchShiftMax = value; } }
		public float AutoSearchAngleMax { get { return asm_AutoSearchMax.AutoSearchAngleMax; } set { asm_AutoSearchMax.AutoSearchAngleMax = value; } }
		public bool AutoSearchShiftMaxSameXY { get { return asm_AutoSearchMax.AutoSearchShiftMaxSameXY; } set { asm_AutoSearchMax.AutoSearchShiftMaxSameXY = value; } }

		/// <summary>
		/// Null selects the default set. With single selection on, the incoming set is cut to its
		/// first entry, and its contents are then assigned into the stored set, so the stored
		/// instance stays the same once created. No Changed event is raised here.
		/// </summary>
		public EnumSet<AutoSearchInitialPositions> AutoSearchInitialPositionSet { get { return AutoSearchInitialPositionSet_; } set { if (value == null) value = AutoSearchInitialPositionSetDefault; if (AutoSearchInitialPositionSet_ == null) AutoSearchInitialPositionSet_ = new EnumSet<AutoSearchInitialPositions>(); if (AutoSearchInitialPositionSetSingleSelection && value.Count > 1) value.Assign(new AutoSearchInitialPositions[] { value[0] }); AutoSearchInitialPositionSet_.Assign(value.ToArray()); } }

		/// <summary>
		/// Turning single selection on trims the current set to its first entry at once; turning it
		/// off leaves the set as it is.
		/// </summary>
		public bool AutoSearchInitialPositionSetSingleSelection { get { return AutoSearchInitialPositionSetSingleSelection_; } set { if (AutoSearchInitialPositionSetSingleSelection_ != value) { AutoSearchInitialPositionSetSingleSelection_ = value; if (AutoSearchInitialPositionSetSingleSelection_ && AutoSearchInitialPositionSet.Count > 1) AutoSearchInitialPositionSet.Assign(new AutoSearchInitialPositions[] { AutoSearchInitialPositionSet[0] }); else { } AutoSearchInitialPositionSetSingleSelectionChanged?.Invoke(this, EventArgs.Empty); } else { } } }
		public event EventHandler AutoSearchInitialPositionSetSingleSelectionChanged;

		/// <summary>
		/// Invalid values fall back to IterationIndex; a change only redraws the plot and never
		/// starts or stops the search.
		/// </summary>
		public ChartArguments ChartArgument { get { return ChartArgument_; } set { if (!Enum.IsDefined(typeof(ChartArguments), value)) value = ChartArguments.IterationIndex; if (ChartArgument_ == value) return; ChartArgument_ = value; if (Loaded && !Pause) UpdateAutoSearch_Plot(); ChartArgumentChanged?.Invoke(this, EventArgs.Empty); } }
		public event EventHandler ChartArgumentChanged;

		public ChartFunctions ChartFunction { get { return ChartFunction_; } set { if (!Enum.IsDefined(typeof(ChartFunctions), value)) value = ChartFunctions.AutoSearchTargetValue; if (ChartFunction_ == value) return; ChartFunction_ = value; if (Loaded && !Pause) UpdateAutoSearch_Plot(); ChartFunctionChanged?.Invoke(this, EventArgs.Empty); } }
		public event EventHandler ChartFunctionChanged;

		public ChartFailedIterationModes ChartFailedIterationMode { get { return ChartFailedIterationMode_; } set { if (!Enum.IsDefined(typeof(ChartFailedIterationModes), value)) value = ChartFailedIterationModes.SuppressButCount; if (ChartFailedIterationMode_ == value) return; ChartFailedIterationMode_ = value; if (Loaded && !Pause) UpdateAutoSearch_Plot(); ChartFailedIterationModeChanged?.Invoke(this, EventArgs.Empty); } }
		public event EventHandler ChartFailedIterationModeChanged;

		public bool ChartShowAllColorChannels { get { return ChartShowAllColorChannels_; } set { if (ChartShowAllColorChannels_ != value) { ChartShowAllColorChannels_ = value; if (Loaded && !Pause) UpdateAutoSearch_Plot(); else { } ChartShowAllColorChannelsChanged?.Invoke(this, EventArgs.Empty); } else { } } }
		public event EventHandler ChartShowAllColorChannelsChanged;

		/// <summary>
		/// No range check is done here; whatever count is set goes straight to the next plot
		/// update.
		/// </summary>
		public int ChartMaxNumberOfShownValues { get { return ChartMaxNumberOfShownValues_; } set { if (ChartMaxNumberOfShownValues_ != value) { ChartMaxNumberOfShownValues_ = value; if (Loaded && !Pause) UpdateAutoSearch_Plot(); else { } ChartMaxNumberOfShownValuesChanged?.Invoke(this, EventArgs.Empty); } else { } } }
		public event EventHandler ChartMaxNumberOfShownValuesChanged;

		/// <summary>
		/// Only the panel layout is refreshed; a running search is left untouched.
		/// </summary>
		public bool StartOptimizerOnChange { get { return StartOptimizerOnChange_; } set { if (StartOptimizerOnChange != value) { StartOptimizerOnChange_ = value; InvokeSmart(new EventHandler(bc_Panel_UpdateControl)); StartOptimizerOnChangeChanged?.Invoke(this, EventArgs.Empty); } else { } } }
		public event EventHandler StartOptimizerOnChangeChanged;

		public bool ShowOptimizerParmeters { get { return ShowOptimizerParmeters_; } set { if (ShowOptimizerParmeters != value) { ShowOptimizerParmeters_ = value; InvokeSmart(new EventHandler(bc_Panel_UpdateControl)); ShowOptimizerParmetersChanged?.Invoke(this, EventArgs.Empty); } else { } } }
		public event EventHandler ShowOptimizerParmetersChanged;

		/// <summary>
		/// Only when the control is loaded, not paused and searching is the registrant's rotation
		/// pole made visible right away; otherwise the flag is just stored.
		/// </summary>
		public bool ShowRotationPoleWhenOptimizing { get { return ShowRotationPoleWhenOptimizing_; } set { if (ShowRotationPoleWhenOptimizing != value) { ShowRotationPoleWhenOptimizing_ = value; if (Loaded && !Pause && AutoSearch) BitmapManagedRegistrationWinCtrl.ImageAreaWithAxisWinCtrl_Registrant.CoordinateSystemRotationPoleVisible=true; else { } ShowRotationPoleWhenOptimizingChanged?.Invoke(this, EventArgs.Empty); } else { } } }
		public event EventHandler ShowRotationPoleWhenOptimizingChanged;

		public bool ShowAutoSearchMax { get { return ShowAutoSearchMax_; } set { if (ShowAutoSearchMax != value) { ShowAutoSearchMax_ = value; InvokeSmart(new EventHandler(bc_Panel_UpdateControl)); ShowAutoSearchMaxChanged?.Invoke(this, EventArgs.Empty); } else { } } }
		public event EventHandler ShowAutoSearchMaxChanged;

		public bool ShowAutoSearchStatistics { get { return ShowAutoSearchStatistics_; } set { if (ShowAutoSearchStatistics != value) { ShowAutoSearchStatistics_ = value; InvokeSmart(new EventHandler(bc_Panel_UpdateControl)); ShowAutoSearchStatisticsChanged?.Invoke(this, EventArgs.Empty); } else { } } }
		public event EventHandler ShowAutoSearchStatisticsChanged;

		/// <summary>
		/// Values under 10 are raised to 10, e.g. 3 becomes 10, so the search can always fail at
		/// least ten times before the limit applies.
		/// </summary>
		public int StopOptimizerFailedIterationMax { get { return StopOptimizerFailedIterationMax_; } set { value = Basics.ClassExtensions.Max(value, 10); if (StopOptimizerFailedIterationMax_ == value) return; StopOptimizerFailedIterationMax_ = value; StopOptimizerFailedIterationMaxChanged?.Invoke(this, EventArgs.Empty); } }
		public event EventHandler StopOptimizerFailedIterationMaxChanged;

		/// <summary>
		/// Both statistic setters refresh the statistics and the button through InvokeSmart.
		/// </summary>
		public IterationNumberDisplayModes StatIterationNumberDisplayMode { get { return StatIterationNumberDisplayMode_; } set { if (StatIterationNumberDisplayMode != value) { StatIterationNumberDisplayMode_ = value; InvokeSmart(new EventHandler((ss, ee) => { UpdateAutoSearch_Stat(); UpdateButton(); })); StatIterationNumberDisplayModeChanged?.Invoke(this, EventArgs.Empty); } else { } } }
		public event EventHandler StatIterationNumberDisplayModeChanged;

		public bool StatSpatialSensitivityGlobal { get { return StatSpatialSensitivityGlobal_; } set { if (StatSpatialSensitivityGlobal != value) { StatSpatialSensitivityGlobal_ = value; InvokeSmart(new EventHandler((ss, ee) => { UpdateAutoSearch_Stat(); UpdateButton(); })); StatSpatialSensitivityGlobalChanged?.Invoke(this, EventArgs.Empty); } else { } } }
		public event EventHandler StatSpatialSensitivityGlobalChanged;

		/// <summary>
		/// Stored only; no update runs when this changes.
		/// </summary>
		public bool AssignFiducialZeroReferenceWhenOptimizerStarts { get { return AssignFiducialZeroReferenceWhenOptimizerStarts_; } set { if (AssignFiducialZeroReferenceWhenOptimizerStarts != value) { AssignFiducialZeroReferenceWhenOptimizerStarts_ = value; AssignFiducialZeroReferenceWhenOptimizerStartsChanged?.Invoke(this, EventArgs.Empty); } else { } } }
		public event EventHandler AssignFiducialZeroReferenceWhenOptimizerStartsChanged;

		/// <summary>
		/// Null selects the type of the first available optimizer. The optimizer set is the first
		/// available instance of that type, not a new one.
		/// </summary>
		public Type OptimizerType { get { return Optimizer?.GetType(); } set { if (value == null) value = OptimizersAvailable[0].GetType(); if (OptimizerType == value) return; Optimizer = (~OptimizersAvailable).First(ovx => ovx.GetType() == value); } }
		/// <summary>
		/// Null selects the first available optimizer. The DataModified handler moves from the old
		/// optimizer to the new one, so edits in the parameter panel reach Optimizer_DataModified
		/// only for the current optimizer. An instance whose type is not yet available is appended
		/// to OptimizersAvailable. Its type's display name goes into the parameter panel's label,
		/// and the search is then restarted or stopped by StartOptimizerOnChange.
		/// </summary>
		public IOptimizerVector Optimizer { get { return Optimizer_; } set { if (value == null) value = OptimizersAvailable[0]; if (Optimizer_ == value) return; if (Optimizer_ != null) ((IModifiable)Optimizer_).DataModified -= Optimizer_DataModified; Type value_Type = value.GetType(); if ((~OptimizersAvailable).IndexOfFirst(ovx => ovx.GetType() == value_Type) < 0) OptimizersAvailable = (ArrayReadOnlyScalar<IOptimizerVector>)(~OptimizersAvailable).Append(value); Optimizer_ = value; pog_ParameterPanel.Data = Optimizer; pog_ParameterPanel.Label.Text = "optimizer '" + (Optimizer != null ? Optimizer.GetType().DisplayName() + "' " : string.Empty) + "parameters"; if (Optimizer_ != null) ((IModifiable)Optimizer_).DataModified += Optimizer_DataModified; if (Loaded && !Pause) InvokeSmart(new EventHandler(bc_Panel_UpdateControl)); UpdateButton(); if (StartOptimizerOnChange) AutoSearch = true; else AutoSearch = false; OptimizerChanged?.Invoke(this, EventArgs.Empty); } }
		public event EventHandler OptimizerChanged;

		/// <summary>
		/// Nulls are filtered out and an empty result falls back to a copy of the defaults. The
		/// current optimizer's type must stay in the list, so the current instance is appended when
		/// missing; this reads Optimizer.GetType() and so needs an optimizer already assigned.
		/// </summary>
		public ArrayReadOnlyScalar<IOptimizerVector> OptimizersAvailable { get { return (ArrayReadOnlyScalar<IOptimizerVector>)OptimizersAvailable_; } set { value = (ArrayReadOnlyScalar<IOptimizerVector>)value.Filter(v => v != null); if (value.LengthSafe() == 0) value = (ArrayReadOnlyScalar<IOptimizerVector>)OptimizersAvailableDefault.CloneArray(); System.Type Optimizer_Type = Optimizer.GetType(); if ((~value).IndexOfFirst(ovx => ovx.GetType() == Optimizer_Type) < 0) value = (ArrayReadOnlyScalar<IOptimizerVector>)(~value).Append(Optimizer); if (OptimizersAvailable_.SameAs(~value)) return; OptimizersAvailable_ = ~value; OptimizersAvailableChanged?.Invoke(this, EventArgs.Empty); } }
		public event EventHandler OptimizersAvailableChanged;

		/// <summary>
		/// Returns the overlay point that the given pole mode stands for, or PointF.Empty when
		/// there is no reference, no registration control or no matching mode.
		/// </summary>
		PointF CoordinateSystemRotationPoleOverlayFromAutoSearchRotationPoleMode(AutoSearchRotationPoleModes mode, AutoSearchTargetModes AutoSearchTargetMode, ColorChannel[] cc)
		{
			// The frame is the reference's first frame if it has any, else its whole size, and
			// empty when there is no reference.
			RectangleF csr_Frame = Reference.IsNotNullOrEmpty() ? Reference.Frames.LengthSafe() > 0 ? Reference.Frames[0].Frame : Reference.SizeF.ToRectangleF() : RectangleF.Empty;
			switch (mode)
			{
				// Both pole modes read the registrant's present rotation pole overlay.
				case AutoSearchRotationPoleModes.InitialPole:
				case AutoSearchRotationPoleModes.CurrentPole:
					return BitmapManagedRegistrationWinCtrl?.ImageAreaWithAxisWinCtrl_Registrant.CoordinateSystemRotationPoleOverlay ?? PointF.Empty;
				case AutoSearchRotationPoleModes.ReferenceIsoCenter:
					return BitmapManagedRegistrationWinCtrl?.ImageAreaWithAxisWinCtrl_Registrant.CenterCrossLocationOverlay ?? PointF.Empty;
				case AutoSearchRotationPoleModes.ReferenceFrameCenter:
					return csr_Frame.MiddleCenter();
				case AutoSearchRotationPoleModes.ReferenceValueCenter:
					if (csr_Frame.IsEmpty)
						return PointF.Empty;
					// The value centre is taken over the whole reference, not just its first
					// frame.
					csr_Frame = Reference.SizeF.ToRectangleF();
					break;
				// The value centre is taken over the frame found above.
				case AutoSearchRotationPoleModes.ReferenceValueCenterAtFrame:
					break;
				default:
					return PointF.Empty;
			}
			if (csr_Frame.IsEmpty)
				return PointF.Empty;
			// The value centre holds a point per channel (x and y). Only the requested channels
			// are combined.
			var valueCenter = Reference_BitmapF.ValueCenter(csr_Frame.ToRectangle());
			// db holds each requested channel's X and df its Y, in the order of cc.
			double[] db = cc.Convert(c => (double)valueCenter[c].X);
			double[] df = cc.Convert(c => (double)valueCenter[c].Y);
			// Example with two channels whose X centres are 10 and 14: Extremum gives the minimum
			// 10, ArithmeticAverage 12 and GeometricAverage about 11.83; Y is combined the same
			// way.
			switch (AutoSearchTargetMode)
			{
				case AutoSearchTargetModes.Extremum:
					return new PointF(db.ToRange().Min.ToFloat(), df.ToRange().Min.ToFloat());
				case AutoSearchTargetModes.ArithmeticAverage:
					return new PointF(db.Statistics().Ave.ToFloat(), df.Statistics().Ave.ToFloat());
				case AutoSearchTargetModes.GeometricAverage:
					return new PointF(db.AverageGeometric().ToFloat(), df.AverageGeometric().ToFloat());
				default:
					return PointF.Empty;
			}
		}

		/// <summary>
		/// The reference point is first divided by the registrant versus reference stretch factor.
		/// The registration's origin, taken from the result of CloneSmart, is then shifted by the
		/// gap between that point and the registrant point as ToOrg places it. The shifted system
		/// is returned and not assigned back to the registration control.
		/// </summary>
		public CoordinateSystemF CoordinateSystemRegistrationToMatchPoints(PointF ReferencePoint,PointF RegistrantPoint){ReferencePoint=ReferencePoint.Divide(BitmapManagedRegistrationWinCtrl.ImageRegistrationWinCtrl.StretchFactorResolutionRegistrantVsReference);CoordinateSystemF csr_Registrant=BitmapManagedRegistrationWinCtrl.ImageRegistrationWinCtrl.CoordinateSystemRegistration.CloneSmart();csr_Registrant.ShiftOrg(ReferencePoint.Subtract(csr_Registrant.ToOrg(RegistrantPoint)));return csr_Registrant;}

		/// <summary>
		/// Lays out bc_Panel from the bottom up: yBottom starts at the client bottom and moves up
		/// past each shown block, and xLeft moves right past a vertical limits editor. Hidden
		/// blocks are parked at ppLocationOutside, 10 pixels right of the client area.
		/// </summary>
		void bc_Panel_UpdateControl(object sender, EventArgs e)
		{
			var bps = BaseControl.ButtonImagePadding;
			var s = IconSize.s32.ToSize().Inflate(bps);
			bt_StatSpatialSensitivity.Size = s;
			var db = bc_Panel.ClientRectangle;
			int dx = pog_ParameterPanel.dX, dy = pog_ParameterPanel.dY;
			var ppLocationOutside = new Point(db.Right + 10, db.Top);
			// Default field width is a third of the width after two gaps; e.g. width 600 and dx 6
			// give 196.
			var wd = (db.Width - (2 * dx)) / 3;
			// The width set in PassingRatesWinCtrl wins, so fields line up with it; zero means
			// none is set and the computed width is used.
			var w = this.PassingRatesWinCtrl.UnitNumberWinCtrlWidthAssigned;
			if (w == 0)
				w = wd;
			// Half width for the three time and count fields, e.g. (196 - 6) / 2 = 95.
			var wh = (w - dx) / 2;
			asm_AutoSearchMax.UnitNumberWinCtrlWidth = w;
			int yBottom = db.Bottom, xLeft = db.Left;
			if (ShowAutoSearchStatistics)
			{
				un_StatError.Width = w;
				un_StatSpatialSensitivity.Width = w;
				un_StatTimePerIteration.Width = wh;
				un_StatTimeTotal.Width = wh;
				un_StatIterations.Width = wh;
				// The row is bottom-aligned on its tallest field, so no field drops below the
				// client area.
				var hm = ClassExtensions.Max(un_StatError.Height, un_StatSpatialSensitivity.Height, un_StatTimePerIteration.Height, un_StatTimeTotal.Height, un_StatIterations.Height);
				un_StatError.Location = new Point(db.Left, db.Bottom- hm);
				un_StatSpatialSensitivity.Location = new Point(un_StatError.Right + dx, un_StatError.Top);
				un_StatTimePerIteration.Location = new Point(un_StatSpatialSensitivity.Right + dx, un_StatError.Top);
				un_StatTimeTotal.Location = new Point(un_StatTimePerIteration.Right + dx, un_StatError.Top);
				un_StatIterations.Location = new Point(un_StatTimeTotal.Right + dx, un_StatError.Top);
				yBottom = un_StatError.Top - dy;
			}
			else
			{
				un_StatError.Location = ppLocationOutside;
				un_StatSpatialSensitivity.Location = ppLocationOutside;
				un_StatTimePerIteration.Location = ppLocationOutside;
				un_StatTimeTotal.Location = ppLocationOutside;
				un_StatIterations.Location = ppLocationOutside;
			}
			// The parameter panel is shown only when it is switched on and bound to an optimizer.
			var showParameterPanel = ShowOptimizerParmeters && pog_ParameterPanel.Data != null;
			if (showParameterPanel)
			{
				if (ShowAutoSearchMax)
				{
					// Beside the parameter panel the limits editor is a vertical column of field
					// width on the left, its bottom on yBottom.
					asm_AutoSearchMax.Orientation = Orientation.Vertical;
					asm_AutoSearchMax.Size = new Size(w, db.Height);
					asm_AutoSearchMax.Location = new Point(db.Left, yBottom - asm_AutoSearchMax.Height);
					xLeft = asm_AutoSearchMax.Right + dx;
				}
				// The parameter panel fills the width right of xLeft and is tall enough for every
				// row.
				pog_ParameterPanel.Size = new Size(db.Right - xLeft, pog_ParameterPanel.HeightAllRowsVisible());
				pog_ParameterPanel.Location = new Point(xLeft, yBottom - pog_ParameterPanel.Height);
				yBottom = pog_ParameterPanel.Top;
				if (ShowAutoSearchMax)
					yBottom = Basics.ClassExtensions.Min(yBottom, asm_AutoSearchMax.Top);
				yBottom -= dy;
			}
			else
			{
				pog_ParameterPanel.Location = ppLocationOutside;
				if (ShowAutoSearchMax)
				{
					// Without the parameter panel, the limits editor runs horizontally across the
					// full width and is bottom-aligned on the client area.
					asm_AutoSearchMax.Orientation = Orientation.Horizontal;
					asm_AutoSearchMax.Size = new Size(db.Width, db.Height);
					asm_AutoSearchMax.Location = new Point(db.Left, db.Bottom - asm_AutoSearchMax.Height);
					xLeft = asm_AutoSearchMax.Right + dx;
					yBottom = asm_AutoSearchMax.Top - dy;
				}
			}
			if (!ShowAutoSearchMax)
				asm_AutoSearchMax.Location = ppLocationOutside;
			// The chart gets the full width and all the height left above yBottom.
			unc_Chart.Size = new Size(db.Width, yBottom - db.Top);
		}

		protected override void UpdateData()
		{
			var bcd = BitmapComparerData;
		}

		void UpdateUnitsWatched()
		{
			var ua = new IUnitId[0];
		}
	}
}
