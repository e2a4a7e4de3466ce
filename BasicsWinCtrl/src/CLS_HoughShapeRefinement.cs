using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Holder of the property-grid editor of Hough shape refinements (IHoughShapeRefinement).
    /// </summary>
    public class CLS_HoughShapeRefinement
    {
        /// <summary>
        /// Edits the parameters of the property's object on a copy in a modal dialog: its own
        /// parameter panel when it has one (IParameterPanel), else a property grid. OK takes the
        /// copy, Cancel keeps the object.
        /// </summary>
        public class ParametersEditor : UITypeEditor
        {
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                if (value == null || provider == null) return value;
                IWindowsFormsEditorService es = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
                if (es == null) return value;
                object Copy = value is ICloneable ? (value as ICloneable).Clone() : value;
                Control Panel = Copy is IParameterPanel ? (Copy as IParameterPanel).ParameterPanel : null;
                if (Panel == null)
                    Panel = new PropertyGrid { SelectedObject = Copy, ToolbarVisible = false, Size = new Size(360, 320) };
                using (Form dlg = new Form())
                {
                    dlg.Text = Copy.GetType().DisplayName();
                    dlg.FormBorderStyle = FormBorderStyle.SizableToolWindow;
                    dlg.StartPosition = FormStartPosition.CenterParent;
                    Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                    Panel.Dock = DockStyle.Fill;
                    dlg.Controls.Add(Panel);
                    dlg.Controls.Add(ok);
                    dlg.AcceptButton = ok;
                    dlg.ClientSize = new Size(Math.Max(300, Panel.Width), Panel.Height + ok.Height);
                    return es.ShowDialog(dlg) == DialogResult.OK ? Copy : value;
                }
            }
        }
    }
}
