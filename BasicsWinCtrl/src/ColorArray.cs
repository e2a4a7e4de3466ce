/*
 * Supplies a property-grid drop-down that replaces a property's value with a new object of a
 * concrete class assignable to the property's type. EditValue finds these classes by reflection
 * over the loaded assemblies, lists them, waits for a pick, and returns either the old value or a
 * fresh instance.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Holder of the property-grid editor of the colour-array maps (IColor64ArrayToColorF,
    /// IColorFArrayToColorF).
    /// </summary>
    public class ColorArray
    {
        /// <summary>
        /// Drop-down list of the classes (with a parameterless constructor) that implement the
        /// property's type; picking one sets a new object of it.
        /// </summary>
        public class UnitsEditor : UITypeEditor
        {
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.DropDown;
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // Without a property descriptor, a service provider or an editor service, no
                // drop-down can be shown, so the value is returned unchanged.
                if (context == null || context.PropertyDescriptor == null || provider == null) return value;
                IWindowsFormsEditorService es = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
                if (es == null) return value;
                Type pt = context.PropertyDescriptor.PropertyType;
                // The catch skips assemblies whose types cannot be loaded. The list is sorted by
                // class name, not by the display names shown, and its indices match the ListBox
                // items added below.
                Type[] types = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(ax => { try { return ax.GetTypes(); } catch { return new Type[0]; } })
                    .Where(tx => pt.IsAssignableFrom(tx) && !tx.IsAbstract && !tx.IsInterface && tx.GetConstructor(Type.EmptyTypes) != null)
                    .OrderBy(tx => tx.Name).ToArray();
                ListBox lb = new ListBox { BorderStyle = BorderStyle.None };
                foreach (Type tx in types)
                {
                    DisplayNameAttribute dn = Attribute.GetCustomAttribute(tx, typeof(DisplayNameAttribute)) as DisplayNameAttribute;
                    lb.Items.Add(dn != null ? dn.DisplayName : tx.Name);
                }
                // IndexOf gives -1 when the current value's class is not listed, which leaves
                // nothing selected.
                if (value != null) lb.SelectedIndex = Array.IndexOf(types, value.GetType());
                lb.Click += (s, e) => es.CloseDropDown();
                es.DropDownControl(lb);
                // DropDownControl returns once the drop-down closes. Picking nothing, or the
                // current class, keeps the existing object and its settings.
                if (lb.SelectedIndex < 0 || (value != null && types[lb.SelectedIndex] == value.GetType())) return value;
                return Activator.CreateInstance(types[lb.SelectedIndex]);
            }
        }
    }
}
