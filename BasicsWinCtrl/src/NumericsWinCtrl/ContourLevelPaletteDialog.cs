/*
 * Hosts a ContourLevelPaletteWinCtrl inside the generic input dialog. It exposes the control's
 * palette, level-value unit and their change events directly on the dialog. Every member forwards
 * to the hosted control, so the dialog keeps no state of its own.
 */
using System;
using System.Windows.Forms;

namespace NumericsWinCtrl
{
    public class ContourLevelPaletteDialog : BasicsWinCtrl.InputDialog
    {
        public ContourLevelPaletteDialog()
            : base(new ContourLevelPaletteWinCtrl())
        {
            Text = "Contour level";
            // The width is three times the rendered width of a sample length string in the dialog
            // font, capped at 80% of the primary monitor's maximized width; for example, a 100 px
            // sample gives 300 px unless that monitor width is under 375 px. The cast truncates
            // the float result.
            Width = (int)System.Math.Min(3 * BasicsWinCtrl.BaseControl.Graphics.MeasureString("1.234567890 mm", this.Font).Width,
                                         0.8f * SystemInformation.PrimaryMonitorMaximizedWindowSize.Width);
        }

        public ContourLevelPaletteWinCtrl ContourLevelPaletteWinCtrl
        {
            // The as-cast yields null if the hosted client control is not a
            // ContourLevelPaletteWinCtrl, and every forwarding member below depends on this
            // getter.
            get { return InputWinCtrl.ClientControl as ContourLevelPaletteWinCtrl; }
        }
        public ContourLevelPalette Palette
        {
            get { return ContourLevelPaletteWinCtrl.Palette; }
            set { ContourLevelPaletteWinCtrl.Palette = value; }
        }
        public event EventHandler PaletteChanged
        {
            // Handlers are stored on the hosted control itself, so subscribing through the dialog
            // is the same as subscribing on the control.
            add { ContourLevelPaletteWinCtrl.PaletteChanged += value; }
            remove { ContourLevelPaletteWinCtrl.PaletteChanged -= value; }
        }
        public Basics.IUnitId UnitIdLevelValues
        {
            get { return ContourLevelPaletteWinCtrl.UnitIdLevelValues; }
            set { ContourLevelPaletteWinCtrl.UnitIdLevelValues = value; }
        }
        public event EventHandler UnitIdLevelValuesChanged
        {
            add { ContourLevelPaletteWinCtrl.UnitIdLevelValuesChanged += value; }
            remove { ContourLevelPaletteWinCtrl.UnitIdLevelValuesChanged -= value; }
        }
    }
}
