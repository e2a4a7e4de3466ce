/*
 * Hosts a ContourLevelPaletteWinCtrl as the client of an InputDialog. Its Palette and
 * UnitIdLevelValues properties, and their change events, forward every get, set, add and remove to
 * that inner control, so the dialog keeps no state of its own.
 */
using Basics;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;



namespace BasicsWinCtrl
{
    public class ContourLevelPaletteDialog : InputDialog
    {
        public ContourLevelPaletteDialog()
            : base(new ContourLevelPaletteWinCtrl())
        {
            Text = "Contour level";
            // The width is three times the measured width of a sample length string in the dialog
            // font, capped at 80% of the primary monitor's maximized window width.
            Width = (int)Math.Min(3 * BaseControl.Graphics.MeasureString("1.234567890 mm", Font).Width,
                0.8f * SystemInformation.PrimaryMonitorMaximizedWindowSize.Width);

        }


        public ContourLevelPaletteWinCtrl ContourLevelPaletteWinCtrl
        {
            get { return InputWinCtrl.ClientControl as ContourLevelPaletteWinCtrl; }
        }

        public ContourLevelPalette Palette
        {
            get { return ContourLevelPaletteWinCtrl.Palette; }
            set { ContourLevelPaletteWinCtrl.Palette = value; }
        }

        public event EventHandler PaletteChanged
        {
            add { ContourLevelPaletteWinCtrl.PaletteChanged += value; }
            remove { ContourLevelPaletteWinCtrl.PaletteChanged -= value; }
        }


        public IUnitId UnitIdLevelValues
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
