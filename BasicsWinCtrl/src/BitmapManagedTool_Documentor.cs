/*
 * Wraps a BitmapManagedDocumentor that holds the report settings of the edited image. The
 * constructor creates it and keeps its image in step with the tool's image, TabPages shows its
 * parameter panel, and the menu resets it or writes a PDF report. ReportCreate asks for a file
 * name, lets the documentor fill a PDF writer while passing on its progress messages, and saves
 * the result; any exception is reported through ExceptionRequest. The documentor's settings are
 * serialized inside this tool's data.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Holds the image report settings (<see cref="BitmapManagedDocumentor"/>) of the edited image,
    /// shows them in a tab page and makes the report (PDF) from its menu.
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
            // Each image change is passed on to the documentor, so the report always describes the
            // current image.
            BitmapManagedChanged += (ss, ee) => Documentor.BitmapManaged = BitmapManaged;
        }
        /// <summary>
        /// From is not read; the copy gets a documentor of its own from this().
        /// </summary>
        public BitmapManagedTool_Documentor(BitmapManagedTool_Documentor From) : this() { }

        /// <summary>
        /// The report settings; its image follows the edited image.
        /// </summary>
        public BitmapManagedDocumentor Documentor { get; private set; }

        private TabPageWinCtrl tp_Report;
        private TabPageWinCtrl[] TabPages_;

        public TabPageWinCtrl[] TabPages(IconSize ImageSize)
        {
            // The page is built on the first call only and wraps the documentor's parameter panel;
            // later calls just set the icon.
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
            ToolStripMenuItem miCreate = new ToolStripMenuItem("Create report as ...", Resources.Icons.PreDef.PdfRed.ToBitmap(ImageSize), (ss, ee) => ReportCreate());
            // Report creation is enabled only while an image is loaded, checked each time the menu
            // opens.
            mi.DropDownOpening += (ss, ee) => miCreate.Enabled = BitmapManaged.IsNotNullOrEmpty();
            mi.DropDownItems.Add(miCreate);
            mi.DropDownItems.Add(new ToolStripMenuItem("Reset report settings", null, (ss, ee) => Documentor.ResetToDefault()));
            return new ToolStripItem[] { mi };
        }

        private const string FileFilter = "Portable Document Format (*.pdf)|*.pdf|All files (*.*)|*.*";

        /// <summary>
        /// Asks for a PDF file name, has the documentor write the report of the edited image into
        /// a PDF writer (progress to the client control) and saves it to that file.
        /// </summary>
        private void ReportCreate()
        {
            try
            {
                ProgressStatusRequest("Accessing file dialog ...");
                // The image name is suggested as the file name.
                using (SaveFileDialog sfd = new SaveFileDialog { Filter = FileFilter, DefaultExt = "pdf", Title = "Save image report", FileName = BitmapManaged.Name })
                {
                    if (sfd.ShowDialog() != DialogResult.OK) return;
                    // Update repaints the client control before the report work starts, so the
                    // area under the closed dialog is redrawn.
                    if (ClientControl != null) ClientControl.Update();
                    using (DocumentWriterPdf dw = new DocumentWriterPdf(BitmapManaged.Name))
                    {
                        // A false result from Create ends without writing a file or a success
                        // message.
                        if (!Documentor.Create(dw, (ss, ee) => ProgressStatusRequest(ee))) return;
                        // FileMode.Create overwrites an existing file of that name.
                        using (FileStream fs = new FileStream(sfd.FileName, FileMode.Create))
                            dw.Write(fs);
                    }
                    ProgressStatusRequest("Image report saved to '" + sfd.FileName + "'");
                }
            }
            catch (Exception exc)
            {
                // ?. keeps the message from failing when there is no image.
                ExceptionRequest("Exception creating the report of image '" + BitmapManaged?.Name + "'.", exc);
            }
        }

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            // The documentor writes its own data under the prefix prefix_1, and SetObjectData must
            // read it back under the same prefix.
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
