/*
 * Builds the icons and tooltip texts of the auto-search control's buttons from its current
 * settings, and keeps the parameter panel colour, the sensitivity unit and the lock state in step
 * with those settings. UpdateButton composes every bitmap and caption first, then hands only the
 * assignments to InvokeSmart in one delegate. Any exception while composing is reported through
 * ExceptionRequest instead of being thrown.
 */
using Basics;
using System;
using System.Drawing;
using System.Xml.Serialization;
using System.Timers;
using System.ComponentModel;
using ButtonState = System.Windows.Forms.ButtonState;

namespace BasicsWinCtrl
{
    public partial class BitmapManagedComparerAutoSearchWinCtrl : BitmapManagedComparerBaseWinCtrl, IBitmapManagedComparer, IBitmapComparerMappingRef, IRecurSerializable, IPausable, IAxisUnitMode
    {
        private void UpdateButton()
        {
            try
            {
                // When running, the plain SearchRunning icon is used. When idle, SearchStart gets
                // a corner overlay at bottom right with factor 0.5: DataBase if
                // AutoSearchKeepDataAlways is set, Empty otherwise.
                var img_AutoSearch = AutoSearch ? Resources.Icons.PreDef.SearchRunning.ToBitmap(BaseControl.ComboBoxItemIconSize) : Resources.Icons.PreDef.SearchStart.ToBitmap(BaseControl.ComboBoxItemIconSize).Overlay(((AutoSearchKeepDataAlways ? Resources.Icons.PreDef.DataBase : Resources.Icons.PreDef.Empty)).ToBitmap(BaseControl.ComboBoxItemIconSize), 0.5f, ContentAlignment.BottomRight);
                // The mapping's runtime type is used to name both the target value here and the
                // chart value below.
                var typeRef = this.BitmapComparerMapping?.GetType();
                var targetValueType = AutoSearchTargetValue.ToFunctionType();
                var targetValueName = targetValueType.DisplayName(typeRef);
                // The keep-data suffix joins only the idle branch, e.g. idle with keep data ends
                // in "Status: Idle (keep data at start)", while running ends in "Status: Running"
                // whatever the flag.
                var txt_AutoSearch = "Auto optimize " + targetValueName + "\n" +  (AutoSearch ? "Click to stop" : "Click to start") + " " + targetValueName + " passing rate optimization\n" + (Optimizer != null ? "using " + Optimizer.GetType().DisplayName(): "Optimizer not assigned!") + "\n\nStatus: " + (AutoSearch ? "Running" : "Idle" + (AutoSearchKeepDataAlways ? " (keep data at start)" : string.Empty));

                var img_ChartOptions = Resources.Icons.PreDef.MinimizeFunction.ToBitmap(BaseControl.ComboBoxItemIconSize, RotateFlipType.Rotate180FlipX).Overlay(Resources.Icons.PreDef.Settings2.ToBitmap(BaseControl.ComboBoxItemIconSize), 0.5f, ContentAlignment.BottomLeft);
                // As above, a null mapping gives a null type, which is passed on to DisplayName.
                var txt_ChartOptions = "Chart parameters\nClick to change chart parameters.\n\nSelected: \n  Chart argument = " + ChartArgument.DisplayName() + "\n  Chart value = " + ChartFunction.DisplayName(typeRef);

                // With no optimizer this stays null, and DisplayIcon then gets Empty as its
                // fallback icon.
                var optimizerType = (Optimizer != null) ? Optimizer.GetType() : null;

                var img_OptimizerOptions = optimizerType.DisplayIcon(Resources.Icons.PreDef.Empty).ToBitmap(BaseControl.ComboBoxItemIconSize).Overlay(Resources.Icons.PreDef.Settings2.ToBitmap(BaseControl.ComboBoxItemIconSize), 0.5f, ContentAlignment.BottomLeft);
                // The colours listed come from the bitwise complement of the selector's
                // ColorChannels, not from the value itself.
                var txt_OptimizerOptions = "Optimization parameters" + "\n" + "Click to change optimization parameters." + "\n\n" + "Selected: " + "\n  " + "Optimizer = " + optimizerType.DisplayName() + "\n  " + "Target = " + AutoSearchTargetMode.DisplayName() + "\n  " + "Colors = " + (~this.ColorChannelSelectorWinCtrl.ColorChannels).ToColorsRGB().DisplayName() + "\n  " + "Parameter = " + AutoSearchParameter.DisplayName();

                var txt_StatSpatialSensitivity = "Local or global sensitivity" + "\n" + "Click to Toggle." + "\n\n" + "Selected: " + (StatSpatialSensitivityGlobal ? "global" : "local");

                // Everything the delegate needs is computed above, so the delegate itself only
                // assigns images, captions and repaints.
                InvokeSmart(new EventHandler((ss, ee) =>
                {
                    bt_AutoSearch.Images[false] = img_AutoSearch;
                    // Each button's true-state image is a copy of its false-state image
                    // transformed with saturation factor 0.7.
                    bt_AutoSearch.Images[true] = img_AutoSearch.TransformSaturation(0.7f);
                    bt_AutoSearch.Invalidate();
                    bt_AutoSearch.ToolTip_Caption = txt_AutoSearch;

                    bt_ChartOptions.Images[false] = img_ChartOptions;
                    bt_ChartOptions.Images[true] = img_ChartOptions.TransformSaturation(0.7f);
                    bt_ChartOptions.Invalidate();
                    bt_ChartOptions.ToolTip_Caption = txt_ChartOptions;

                    bt_OptimizerOptions.Images[false] = img_OptimizerOptions;
                    bt_OptimizerOptions.Images[true] = img_OptimizerOptions.TransformSaturation(0.7f);
                    bt_OptimizerOptions.Invalidate();
                    bt_OptimizerOptions.ToolTip_Caption = txt_OptimizerOptions;

                    // This toggle gets fixed icons, Sum for true and DeltaBlue for false; which
                    // one shows depends on the button's state, not on this method.
                    bt_StatSpatialSensitivity.Images[true] = Resources.Icons.PreDef.Sum.ToBitmap(BaseControl.ComboBoxItemIconSize);
                    bt_StatSpatialSensitivity.Images[false] = Resources.Icons.PreDef.DeltaBlue.ToBitmap(BaseControl.ComboBoxItemIconSize);
                    bt_StatSpatialSensitivity.Invalidate();
                    bt_StatSpatialSensitivity.ToolTip_Caption = txt_StatSpatialSensitivity;

                    un_StatTimeTotal.BaseControlLabelled.ToolTip_Caption = "Total iteration time.";
                }));
            }
            catch (Exception ex)
            {
                // The type name prefixes the message; buttons keep their previous images and
                // captions.
                ExceptionRequest(GetType().Name + ".UpdateButton: Exception updating button image.", ex);
            }
        }

        private void UpdateColor(object sender, EventArgs e)
        {
            // The panel follows the control's own back colour after NonTranparent is applied to
            // it.
            pog_ParameterPanel.BackColor = this.BackColor.NonTranparent();
        }

        private void UpdateStatSpatialSensitivityUnit()
        {
            // The unit follows AutoSearchTargetValue, so it needs calling again whenever that
            // value changes.
            un_StatSpatialSensitivity.UnitId = AutoSearchTargetValue.ToSensitivityUnitId();
        }

        private void UpdateAutoSearch_Enable()
        {
            // While the search runs the control is locked; es_AutoSearch is invalidated while
            // running and has pending invalidation cancelled when stopped.
            Locked = AutoSearch;

            if (AutoSearch)
                es_AutoSearch.Invalidate();
            else
                es_AutoSearch.CancelInvalidation();
        }
    }
}
