/*
 * Lays out a panel of three number inputs, two shift limits and an angle limit, either stacked or
 * in a row, and can resize the panel to fit them. It keeps the X and Y shift limits equal while
 * the same-XY toggle is on and passes the panel's axis unit mode on to the two shift inputs. Each
 * child context menu gets an axis-unit submenu before the panel's own ContextMenuStrip_Opening
 * event is raised. The enums after the panel class are nested in the outer comparer control, so
 * outside code names them through that class.
 */
namespace BasicsWinCtrl {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Basics;

    public partial class BitmapManagedComparerAutoSearchWinCtrl : BitmapManagedComparerBaseWinCtrl, IBitmapManagedComparer, IBitmapComparerMappingRef, IRecurSerializable, IPausable, IAxisUnitMode {

        #region AutoSearchMaxWinCtrl

        public partial class AutoSearchMaxWinCtrl : BaseControl, IAxisUnitMode, IUnitNumberWinCtrlContainer, IReadOnly {

            #region UpdateControl

            private void UpdateControl() {
                // Setting this.Size near the end can raise resize events that call back here, and
                // the flag makes those nested calls return at once; the finally block clears it
                // even if layout throws.
                if (UpdateControlActive)
                    return;
                UpdateControlActive = true;
                this.SuspendLayout();
                try {
                    Padding padAdjust = ButtonImagePadding;
                    // The toggle button is a 32-pixel icon grown by the button image padding on
                    // each side.
                    Size szAdjust = IconSize.s32.ToSize().Inflate(padAdjust);
                    bt_SameXY.Size = szAdjust;
                    // AxisUnitNumberWinCtrlWidth
                    int anww = (UnitNumberWinCtrlWidth > 0) ? UnitNumberWinCtrlWidth : UnitNumberWinCtrlWidthMax(this.ClientRectangle.Width);
                    // AxisUnitNumberSize
                    Size ausz = new Size(anww, this.ClientRectangle.Height);
                    // SetSizes
                    aun_AutoSearchShiftMaxX.Size = ausz;
                    aun_AutoSearchShiftMaxY.Size = ausz;
                    // All three inputs share one size, and their height is the full client height,
                    // so the vertical layout asks for about three times the current height.
                    un_AutoSearchAngleMax.Size = ausz;
                    int t = this.ClientRectangle.Top, l = this.ClientRectangle.Left;
                    switch (Orientation) {
                        case Orientation.Vertical:
                            aun_AutoSearchShiftMaxX.Location = new Point(l, t);
                            // Vertical stacking: each top is the previous bottom plus dY; with top
                            // 0, height 20 and dY 4 the tops are 0, 24 and 48, leaving t at 72.
                            t = aun_AutoSearchShiftMaxX.Bottom + dY;
                            aun_AutoSearchShiftMaxY.Location = new Point(l, t);
                            t = aun_AutoSearchShiftMaxY.Bottom + dY;
                            un_AutoSearchAngleMax.Location = new Point(l, t);
                            t = un_AutoSearchAngleMax.Bottom + dY;
                            // After stacking, l is the right edge of the column plus dX, which
                            // sets the width used for auto sizing.
                            l = aun_AutoSearchShiftMaxX.Right + dX;
                            break;
                        default:
                            aun_AutoSearchShiftMaxX.Location = new Point(l, t);
                            // Horizontal row: with left 0, width 50 and dX 5 the lefts are 0, 55
                            // and 110, leaving l at 165, which still includes the trailing dX.
                            l = aun_AutoSearchShiftMaxX.Right + dX;
                            aun_AutoSearchShiftMaxY.Location = new Point(l, t);
                            l = aun_AutoSearchShiftMaxY.Right + dX;
                            un_AutoSearchAngleMax.Location = new Point(l, t);
                            l = un_AutoSearchAngleMax.Right + dX;
                            // t takes the row bottom plus dY, so the shared size step below works
                            // for both orientations.
                            t = aun_AutoSearchShiftMaxX.Bottom + dY;
                            break;
                    }
                    // Records the width that was actually used, which may have come from
                    // UnitNumberWinCtrlWidthMax rather than the set width.
                    UnitNumberWinCtrlWidthAssigned = anww;
                    // The trailing dY is subtracted from the height but the trailing dX stays in
                    // the width; in the vertical example above the client height asked for is 72 -
                    // 4 = 68. SizeAutoAdapt wins over HeightAutoAdapt, and with neither set the
                    // panel keeps its size.
                    if (SizeAutoAdapt)
                        this.Size = this.SizeFromClientSize(new Size(l - this.ClientRectangle.Left, t - dY - this.ClientRectangle.Top));
                    else if (HeightAutoAdapt)
                        this.Height = this.SizeFromClientSize(new Size(l - this.ClientRectangle.Left, t - dY - this.ClientRectangle.Top)).Height;

                }
                finally {
                    UpdateControlActive = false;
                    this.ResumeLayout();
                }
            } // UpdateControl
            private void UpdateControl(object sender, EventArgs e) {
                UpdateControl();
            }

            #endregion UpdateControl

            #region UpdateButton

            private void UpdateButton() {

                this.InvokeSmart((ss, ee) => {
                    // The button holds one image for each toggle state, and the tooltip names the
                    // mode currently selected.
                    bt_SameXY.Images[true] = Resources.Icons.PreDef.AutoSearchShiftMaxSameXY.ToBitmap(ToolStripBarIconSize);
                    bt_SameXY.Images[false] = Resources.Icons.PreDef.AutoSearchShiftMaxDifferentXY.ToBitmap(ToolStripBarIconSize);
                    bt_SameXY.ToolTip_Caption = "Same x and y limits\nClick to toggle.\n\nSelected: " + (AutoSearchShiftMaxSameXY ? "Same x, y" : "Individual x, y");
                });

            }

            #endregion UpdateButton

            #region AddMenuItem_AxisUnit

            public int AddMenuItem_AxisUnit(ToolStripItemCollection tsic) { return AddMenuItem_AxisUnit(tsic, -1); }

            /// <summary>
            /// A negative pos appends at the end. The return value is how many items were added, so
            /// callers can move their own insert position past them.
            /// </summary>
            public int AddMenuItem_AxisUnit(ToolStripItemCollection tsic, int pos) {
                int n = tsic.Count;
                if (pos < 0)
                    pos = n;
                string s = "Axis type";
                // Each AxisUnitModes value becomes one menu item whose click sets AxisUnitMode to
                // that value; the item for the current mode is shown checked.
                ToolStripItem[] tsisAxisUnit = (System.Enum.GetValues(typeof(AxisUnitModes)) as AxisUnitModes[]).Convert(aumx => ToolStripMenuItemNew(ClassExtensions.DisplayName(aumx).CapitalizeFirst(), (ss, ee) => AxisUnitMode = aumx, AxisUnitMode == aumx));
                tsic.Insert(pos++, ToolStripMenuItemNew(s, tsisAxisUnit));
                return tsic.Count - n;
            }

            #endregion AddMenuItem_AxisUnit

            #region ContextMenuStrip_Opening

            public event CancelEventHandler ContextMenuStrip_Opening;

            #endregion event ContextMenuStrip_Opening

            #region bt_SameXY_ContextMenuStrip_Opening

            private void bt_SameXY_ContextMenuStrip_Opening(object sender, CancelEventArgs e) {
                var tsic = (sender as ContextMenuStrip).Items;
                // The axis-unit submenu goes just after the first separator from the top, and a
                // new separator is then added below it.
                int pos = tsic.SeparatorIndexFromTop(1) + 1;
                pos += AddMenuItem_AxisUnit(tsic, pos);
                tsic.SeparatorAdd(pos++);
                // Raised last, so handlers see the menu with the axis-unit items already in place.
                ContextMenuStrip_Opening?.Invoke(sender, e);
            } // bt_SameXY_ContextMenuStrip_Opening

            #endregion bt_SameXY_ContextMenuStrip_Opening

            #region un__ContextMenuStrip_Opening

            /// <summary>
            /// Does the same as the toggle button's handler, for the menus of the number inputs.
            /// </summary>
            private void un_AutoSearchMax_ContextMenuStrip_Opening(object sender, CancelEventArgs e) {
                var tsic = (sender as ContextMenuStrip).Items;
                int pos = tsic.SeparatorIndexFromTop(1) + 1;
                pos += AddMenuItem_AxisUnit(tsic, pos);
                tsic.SeparatorAdd(pos++);
                ContextMenuStrip_Opening?.Invoke(sender, e);
            }

            #endregion un__ContextMenuStrip_Opening

            #region bt_SameXY_Click

            private void bt_SameXY_Click(object sender, EventArgs e) {
            }

            #endregion bt_SameXY_Click

            #region bt_SameXY_StateChanged

            private void bt_SameXY_StateChanged(object sender, EventArgs e) {
                if (AutoSearchShiftMaxSameXY) {
                    float fNew = 0.5f * (float)(AutoSearchShiftMax.X + AutoSearchShiftMax.Y);
                    fNew = (float)AutoSearchShiftMax.X;
                    // When the toggle turns same-XY on, both limits take the current X value, so Y
                    // is overwritten. Turning it off leaves both values as they are.
                    AutoSearchShiftMax = new PointF(fNew, fNew);
                }

                UpdateButton();
            }

            #endregion bt_SameXY_StateChanged

            #region this_AxisUnitModeChanged

            private void this_AxisUnitModeChanged(object sender, EventArgs e) {
                // The guard stops a second pass if setting a child's mode leads back into this
                // handler.
                if (this_AxisUnitModeChangedActive) return;
                this_AxisUnitModeChangedActive = true;
                try {
                    AxisUnitModes aum = AxisUnitMode;
                    // Only the two shift inputs follow the axis unit mode; the angle input is not
                    // an axis-unit control and is left unchanged.
                    aun_AutoSearchShiftMaxX.AxisUnitMode = aum;
                    aun_AutoSearchShiftMaxY.AxisUnitMode = aum;
                }
                finally {
                    this_AxisUnitModeChangedActive = false;
                }
            }

            #endregion this_AxisUnitModeChanged

            #region aun_AutoSearchShiftMax_ValueEntered
            private void aun_AutoSearchShiftMax_ValueEntered(object sender, EventArgs e) {
                AxisUnitNumberWinCtrl aun = sender as AxisUnitNumberWinCtrl;
                // While same-XY is on, a value typed into either shift input is copied to both;
                // senders that are not axis-unit controls are ignored.
                if (AutoSearchShiftMaxSameXY && (null != aun)) {
                    double d = aun.Value;
                    aun_AutoSearchShiftMaxX.Value = d;
                    aun_AutoSearchShiftMaxY.Value = d;
                }
            }
            #endregion aun_AutoSearchShiftMax_ValueEntered

        } // class AutoSearchMaxWinCtrl

        #endregion AutoSearchMaxWinCtrl

    #region enum AutoSearchParameters

    /// <summary>
    /// Declared inside the outer control class; the values count up from zero in the order written.
    /// </summary>
    public enum AutoSearchParameters {
      ShiftOnly,
      RotateOnly,
      ShiftAndRotate,
    } // enum AutoSearchParameters

    #endregion enum AutoSearchParameters
    #region enum AutoSearchTargetValues

    public enum AutoSearchTargetValues {
      PassingRate,
      AverageComparisonValue,
    } // enum AutoSearchTargetValues

    #endregion enum AutoSearchTargetValues
    #region enum ChartFunctions

    /// <summary>
    /// PassingRate to FailedPixels take 0 to 7, and AutoSearchTargetValue is set apart at 101, so
    /// casting it to int gives 101 rather than 8.
    /// </summary>
    public enum ChartFunctions {
      PassingRate,
      Mean,
      StdDev,
      FailingRate,
      FailingRateNeg,
      FailingRatePos,
      PassedPixels,
      FailedPixels,
      AutoSearchTargetValue = 101,
    } // enum ChartFunctions

    #endregion enum ChartFunctions
    #region enum ChartFailedIterationModes

    /// <summary>
    /// Show, SuppressButCount and SupressDoNotCount take 0, 1 and 2; the enum name is spelled
    /// differently in the closing comment, but the declaration here is the real name.
    /// </summary>
    public enum ChartFailedIterationModes {
      Show,
      SuppressButCount,
      SupressDoNotCount,
    } // enum ChartFaildIterationModes

    #endregion enum ChartFailedIterationModes
    #region enum ChartArguments

    /// <summary>
    /// Reordering these members would change their integer values, as with the other enums here.
    /// </summary>
    public enum ChartArguments {
      CounterIndex,
      IterationIndex,
      DifferentialAngleChange,
      AccumulatedAngleChange,
      DifferentialShiftedDistance,
      AccumulatedShiftedDistance,
      DistanceToIsocenterInitialPosition,
      TimeSinceStart,
    } // enum ChartArguments

    #endregion enum ChartArguments
    #region enum AutoSearchTargetModes

    public enum AutoSearchTargetModes {
      ArithmeticAverage,
      GeometricAverage,
      Extremum,
    } // enum AutoSearchTargetModes

    #endregion enum AutoSearchTargetModes
    #region enum AutoSearchInitialPositions

    public enum AutoSearchInitialPositions {
      CurrentPosition,
      MatchFrameValueCenter,
      MatchImageValueCenter,
      MatchIsocenters,
      CenterImages,
      FitFiducials,
    } // enum AutoSearchInitialPositions

    #endregion enum AutoSearchInitialPositions
    #region enum AutoSearchRotationPoleModes

    public enum AutoSearchRotationPoleModes {
      InitialPole,
      CurrentPole,
      ReferenceIsoCenter,
      ReferenceFrameCenter,
      ReferenceValueCenter,
      ReferenceValueCenterAtFrame,
    } // enum AutoSearchRotationPoleModes

    #endregion enum AutoSearchRotationPoleModes
    #region enum IterationNumberDisplayModes

    public enum IterationNumberDisplayModes {
      Total,
      Succeeded,
      Failed,
    } // enum IterationNumberDisplayModes

    #endregion enum IterationNumberDisplayModes
  } // public class BitmapManagedComparerAutoSearchWinCtrl
} // BasicsWinCtrl
