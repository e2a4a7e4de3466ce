using System;
using System.ComponentModel;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Holds the image report settings (<see cref="BitmapManagedDocumentor"/>) of the edited image
    /// and shows them in a tab page.
    /// </summary>
    [DisplayName("Image report")]
    [DisplayIconName("DocNew")]
    [Description("Settings of the report of the image.")]
    [ImageToolReadOnly]
    public class BitmapManagedTool_Documentor : BitmapManagedToolBase, IBitmapManagedTool, IImageToolWithTabPage
    {
        private const int ClassVersion = 0;

        public BitmapManagedTool_Documentor()
        {
            Documentor = new BitmapManagedDocumentor();
            BitmapManagedChanged += (ss, ee) => Documentor.BitmapManaged = BitmapManaged;
        }
        public BitmapManagedTool_Documentor(BitmapManagedTool_Documentor From) : this() { }

        /// <summary>
        /// The report settings; its image follows the edited image.
        /// </summary>
        public BitmapManagedDocumentor Documentor { get; private set; }

        private TabPageWinCtrl tp_Report;
        private TabPageWinCtrl[] TabPages_;

        public TabPageWinCtrl[] TabPages(IconSize ImageSize)
        {
            if (TabPages_ == null)
            {
                tp_Report = new TabPageWinCtrl { Text = "report", ClientControl = Documentor.ParameterPanel };
                TabPages_ = new TabPageWinCtrl[] { tp_Report };
                TabPagesChanged?.Invoke(this, new EventArgsWithObjReplacement<TabPageWinCtrl[]> { OldData = null, NewData = TabPages_ });
            }
            tp_Report.Image = Resources.Icons.PreDef.DocNew.ToBitmap(ImageSize);
            return TabPages_;
        }
        public event EventHandlerWithObjReplacement<TabPageWinCtrl[]> TabPagesChanged;

        public override ToolStripItem[] ToolStripBarItems(IconSize ImageSize)
        {
            ToolStripMenuItem mi = new ToolStripMenuItem(Resources.Icons.PreDef.DocNew.ToBitmap(ImageSize)) { ToolTipText = "Image report settings." };
            mi.DropDownItems.Add(new ToolStripMenuItem("Reset report settings", null, (ss, ee) => Documentor.ResetToDefault()));
            return new ToolStripItem[] { mi };
        }

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            Documentor.GetObjectData(prefix + 1.ToString(), info, context);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + 0.ToString());
            Documentor.SetObjectData(prefix + 1.ToString(), info, context);
        }
    }
}
