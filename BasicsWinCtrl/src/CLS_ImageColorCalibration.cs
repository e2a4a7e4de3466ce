using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Holder of the property-grid editor of image colour calibrations (IImageColorCalibration).
    /// </summary>
    public class CLS_ImageColorCalibration
    {
        /// <summary>
        /// Shows the calibration's properties read-only in a drop-down; the value is never
        /// changed, a calibration is made by measuring, not by editing.
        /// </summary>
        public class ConstEditor : UITypeEditor
        {
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.DropDown;
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                if (value == null || provider == null) return value;
                IWindowsFormsEditorService es = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
                if (es == null) return value;
                TextBox tb = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Size = new Size(320, 200) };
                string Text = value.GetType().DisplayName();
                foreach (PropertyDescriptor pdx in TypeDescriptor.GetProperties(value))
                {
                    object v;
                    try { v = pdx.GetValue(value); } catch (Exception) { continue; }
                    Text += Environment.NewLine + pdx.DisplayName + " = " + v;
                }
                tb.Text = Text;
                es.DropDownControl(tb);
                return value;
            }
        }
    }
}
