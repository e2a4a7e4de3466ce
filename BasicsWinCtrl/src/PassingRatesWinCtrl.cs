/*
 * Shows read-only passing rates for the red, green and blue channels as three unit-number fields
 * laid out in a single row. The Colors setting decides which channels appear. UpdateControl places
 * the chosen fields left to right at a shared width and parks the others just outside the right
 * edge instead of hiding them. Values and tooltips are set for all three channels at once through
 * InvokeSmart. The fields persist themselves under the caller's prefix with fixed per-channel
 * suffixes. Layout reruns on Load, on resize, and whenever Colors changes.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// for 3 color channels
    /// </summary>
    public class PassingRatesWinCtrl : BaseControlUnitNumberWinCtrlContainer,  IRecurSerializable, IUnitNumberWinCtrlContainer
    {
        private UnitNumberWinCtrl
            un_PassingRateR, un_PassingRateG, un_PassingRateB;
        /// <summary>
        /// Lookup by channel over the same three controls, used by the layout loop and handed out
        /// through PassingRateUnitNumberWinCtrl.
        /// </summary>
        private ArrayOfAnyType<ColorChannel, UnitNumberWinCtrl>
            un_PassingRate;

        public PassingRatesWinCtrl()
        {
            var p = "passing rate";
            un_PassingRateR = new UnitNumberWinCtrl();
            un_PassingRateR.SizeAutoAdapt = true;
            un_PassingRateR.LabelText = p + " '" + ColorChannel.R.DisplayName().ToLower() + "'";
            un_PassingRateR.UnitId = UnitId.NoneRate;
            un_PassingRateR.ReadOnly = true;

            un_PassingRateG = new UnitNumberWinCtrl();
            un_PassingRateG.SizeAutoAdapt = true;
            un_PassingRateG.LabelText = p + " '" + ColorChannel.G.DisplayName().ToLower() + "'";
            un_PassingRateG.UnitId = UnitId.NoneRate;
            un_PassingRateG.ReadOnly = true;

            un_PassingRateB = new UnitNumberWinCtrl();
            un_PassingRateB.SizeAutoAdapt = true;
            un_PassingRateB.LabelText = p + " '" + ColorChannel.B.DisplayName().ToLower() + "'";
            un_PassingRateB.UnitId = UnitId.NoneRate;
            un_PassingRateB.ReadOnly = true;

            // Every channel that Colors can name must be filled in here, because UpdateControl
            // indexes this map with both the assigned and the unassigned channels.
            un_PassingRate = new ArrayOfAnyType<ColorChannel, UnitNumberWinCtrl>();
            un_PassingRate[ColorChannel.R] = un_PassingRateR;
            un_PassingRate[ColorChannel.G] = un_PassingRateG;
            un_PassingRate[ColorChannel.B] = un_PassingRateB;

            Controls_Add(un_PassingRateR);
            Controls_Add(un_PassingRateG);
            Controls_Add(un_PassingRateB);

            Load += UpdateControl;
            SizeChanged += UpdateControl;
        }

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // With prefix "Rates" the keys become "Rates_4", "Rates_5" and "Rates_6".
            // SetObjectData builds the same keys, so the two methods must stay in step.
            prefix = prefix + "_";
            un_PassingRateR.GetObjectData(prefix + 4.ToString(), info, context);
            un_PassingRateG.GetObjectData(prefix + 5.ToString(), info, context);
            un_PassingRateB.GetObjectData(prefix + 6.ToString(), info, context);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix = prefix + "_";
            un_PassingRateR.SetObjectData(prefix + 4.ToString(), info, context);
            un_PassingRateG.SetObjectData(prefix + 5.ToString(), info, context);
            un_PassingRateB.SetObjectData(prefix + 6.ToString(), info, context);
        }


        private ColorsRGB Colors_ = ColorsRGB.xxx;
        public ColorsRGB Colors
        {
            get => Colors_;
            set
            {
                // Setting an equal value does nothing: it triggers no relayout and raises no
                // ColorsChanged.
                if (Colors_ == value) return;
                Colors_ = value;
                UpdateControl();
                ColorsChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler ColorsChanged;

        private bool UpdateControlActive = false;

        public ArrayOfAnyType<ColorChannel, UnitNumberWinCtrl> PassingRateUnitNumberWinCtrl => un_PassingRate;

        public void ValueSet(double RateR, double RateG, double RateB)
        {
            // All three values go through one InvokeSmart call, so they are applied together
            // rather than channel by channel.
            InvokeSmart(delegate (object ss, EventArgs ee)
            {
                un_PassingRateR.Value = RateR;
                un_PassingRateG.Value = RateG;
                un_PassingRateB.Value = RateB;
            });
        }

        public void ToolTipSet(string ToolTipR, string ToolTipG, string ToolTipB)
        {
            InvokeSmart(delegate (object ss, EventArgs ee)
            {
                un_PassingRateR.BaseControlLabelled.ToolTip_Caption = ToolTipR;
                un_PassingRateG.BaseControlLabelled.ToolTip_Caption = ToolTipG;
                un_PassingRateB.BaseControlLabelled.ToolTip_Caption = ToolTipB;
            });
        }

        private void UpdateControl()
        {
            if (UpdateControlActive) return;
            UpdateControlActive = true;
            this.SuspendLayout();
            try
            {
                UnitNumberWinCtrl un;
                var FarAway = new Point(ClientRectangle.Right + 10, 0);

                int Y_Top = ClientRectangle.Top;
                int X_Left = ClientRectangle.Left;

                ColorChannel[] ccs_Assigned =  Colors.ToColorChannels();
                
                // These are the RGB channels left over after the assigned ones are removed; they
                // get moved out of view further down.
                ColorChannel[] ccs_NotAssigned = ColorsRGB.RGB.ToColorChannels().Remove(ccs_Assigned);

                var Graphics = BaseControl.Graphics;
                // The minimum width is the larger of three quarters of the green label's text
                // width and the width of a sample four-decimal number. The maximum is 1.5 times
                // that.
                var uw_Min = Math.Max(Graphics.MeasureString(un_PassingRateG.LabelText,
                    un_PassingRateR.FontLabel).Width*0.75f,
                    Graphics.MeasureString("0.1234", un_PassingRateR.Font).Width).ToInt();
                var uw_Max = (int)(uw_Min * 1.5f);

                // Client width is shared among the assigned fields, with dX between them, then
                // clamped to the range from minimum to maximum. Example: width 300, dX 5, three
                // channels gives (305 / 3) - 5 = 96. With minimum 60 and maximum 90 the result is
                // 90. With no channels the divisor falls back to 1 to avoid dividing by zero.
                var un_Width = Math.Min(uw_Max, (ClientRectangle.Width + dX) / Math.Max(1, ccs_Assigned.Length) - dX).Max(
                    uw_Min);
                var UnitNumberWinCtrlWidth_Requested = UnitNumberWinCtrlWidth;
                // A positive UnitNumberWinCtrlWidth overrides the computed width entirely,
                // including the clamping.
                if (UnitNumberWinCtrlWidth_Requested > 0)
                    un_Width = UnitNumberWinCtrlWidth_Requested;

                X_Left = ClientRectangle.Left;
                int Y_TopNew = Y_Top;
                // Fields go on one row. X_Left advances past each field plus dX, and Y_TopNew
                // tracks the lowest bottom plus dY, so a taller field sets the row height.
                ccs_Assigned.Iterate(ccx =>
                {
                    un = un_PassingRate[ccx];
                    un.Width = un_Width;
                    un.Location = new Point(X_Left, Y_Top);
                    X_Left = un.Right + dX;
                    Y_TopNew = Math.Max(Y_TopNew, un.Bottom + dY);
                });
                Y_Top = Y_TopNew;

                // Unassigned fields stay visible but sit 10 pixels beyond the right edge of the
                // client area.
                ccs_NotAssigned.Iterate(ccx => un_PassingRate[ccx].Location = FarAway);

                // Reports the width actually used, which can differ from the requested one when
                // none was requested.
                UnitNumberWinCtrlWidthAssigned = un_Width;

                if (HeightAutoAdapt)
                {
                    // Removing the trailing dY leaves the height at the bottom of the tallest
                    // field. With no assigned channels the height collapses to zero.
                    if (ccs_Assigned.Length == 0) Height = 0;
                    else Height = Y_Top - dY;
                }
            }
            catch (Exception exc)
            {
                // Layout errors are reported through ExceptionRequest rather than thrown. The
                // finally block then clears the guard and resumes layout either way.
                this.ExceptionRequest(
                    "BitmapManagedComparerMapWinCtrl.UpdateControl: Exception assigning controls size and locations.", exc);
            }
            finally
            {
                UpdateControlActive = false;
                this.ResumeLayout();
            }
        }

        private void UpdateControl(object sender, EventArgs args)
        {
            UpdateControl();
        }
    }
}
