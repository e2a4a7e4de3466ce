using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Basics;
using BasicsWinCtrl;

namespace FilmQaWinCtrl
{
    /// <summary>
    /// Base of the treatment objects: the name and serialization every object shares, the control
    /// made on first access, and the answers to the buttons of <see cref="EmptyWinCtrl"/> (scan, open
    /// file, open DICOM file, open plan) that its control shows while it has no data.
    /// </summary>
    public abstract class TreatmentObject : ITreatmentObject
    {
        /// <summary>
        /// Status strip of the main form; the treatment objects report what they did and what
        /// failed there.
        /// </summary>
        public static StatusStrip BitmapManagedCommandInvoker_StatusStrip;

        private const int ClassVersion = 0;

        protected TreatmentObject(string Name)
        {
            this.Name = Name;
        }

        #region serialization

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0, ClassVersion);
            info.AddValue(prefix + 1, Name);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + 0);
            Name = info.GetString(prefix + 1);
        }

        #endregion

        /// <summary>Name shown on the object's tab.</summary>
        public string Name { get; set; }

        private Control Control_;
        /// <summary>The control of this object, made on first access.</summary>
        public Control Control
        {
            get
            {
                if (Control_ == null)
                {
                    Control_ = ControlNew();
                    EmptyWinCtrl.FromFileButtonClicked += EmptyWinCtrl_FromFileButtonClicked;
                    EmptyWinCtrl.FromDicomFileButtonClicked += EmptyWinCtrl_FromDicomFileButtonClicked;
                    EmptyWinCtrl.ScanButtonClicked += EmptyWinCtrl_ScanButtonClicked;
                    EmptyWinCtrl.TreatmentButtonClicked += EmptyWinCtrl_TreatmentButtonClicked;
                    EmptyWinCtrl.FromCalibrationButtonClicked += EmptyWinCtrl_FromCalibrationButtonClicked;
                    // The events are static: the object stops answering when its control is gone.
                    Control_.Disposed += (ss, ee) =>
                    {
                        EmptyWinCtrl.FromFileButtonClicked -= EmptyWinCtrl_FromFileButtonClicked;
                        EmptyWinCtrl.FromDicomFileButtonClicked -= EmptyWinCtrl_FromDicomFileButtonClicked;
                        EmptyWinCtrl.ScanButtonClicked -= EmptyWinCtrl_ScanButtonClicked;
                        EmptyWinCtrl.TreatmentButtonClicked -= EmptyWinCtrl_TreatmentButtonClicked;
                        EmptyWinCtrl.FromCalibrationButtonClicked -= EmptyWinCtrl_FromCalibrationButtonClicked;
                        Control_ = null;
                    };
                }
                return Control_;
            }
        }

        /// <summary>Makes the control of this object from its data.</summary>
        protected abstract Control ControlNew();

        public override string ToString() { return Name; }

        #region EmptyWinCtrl buttons

        /// <summary>"Open from file" was clicked on this object's control.</summary>
        protected virtual void OnFromFile() { }
        /// <summary>"Open from DICOM RD file" was clicked on this object's control.</summary>
        protected virtual void OnFromDicomFile() { }
        /// <summary>"Scan" was clicked on this object's control.</summary>
        protected virtual void OnScan() { }
        /// <summary>"Open treatment plan" was clicked on this object's control.</summary>
        protected virtual void OnTreatmentPlan() { }
        /// <summary>"Open calibration data" was clicked on this object's control.</summary>
        protected virtual void OnFromCalibration() { }

        /// <summary>Whether the control raising an event sits in this object's control.</summary>
        private bool IsOwnControl(object sender)
        {
            for (Control cx = sender as Control; cx != null; cx = cx.Parent)
                if (cx == Control_) return true;
            return false;
        }

        private void Answer(object sender, Action Action, string What)
        {
            if (!IsOwnControl(sender)) return;
            try { Action(); }
            catch (Exception ex) { StatusText(Name + ": unable to " + What + ". " + ex.Message); }
        }

        private void EmptyWinCtrl_FromFileButtonClicked(object sender, EventArgs e) { Answer(sender, OnFromFile, "open the file"); }
        private void EmptyWinCtrl_FromDicomFileButtonClicked(object sender, EventArgs e) { Answer(sender, OnFromDicomFile, "open the DICOM file"); }
        private void EmptyWinCtrl_ScanButtonClicked(object sender, EventArgs e) { Answer(sender, OnScan, "scan"); }
        private void EmptyWinCtrl_TreatmentButtonClicked(object sender, EventArgs e) { Answer(sender, OnTreatmentPlan, "open the treatment plan"); }
        private void EmptyWinCtrl_FromCalibrationButtonClicked(object sender, EventArgs e) { Answer(sender, OnFromCalibration, "open the calibration data"); }

        #endregion

        #region helpers

        /// <summary>Shows a text in the status strip of the main form, if there is one.</summary>
        public static void StatusText(string Text)
        {
            StatusStrip ss = BitmapManagedCommandInvoker_StatusStrip;
            if (ss != null && ss.Items.Count > 0) ss.Items[0].Text = Text;
        }

        /// <summary>
        /// Reads an image file through the file handler registered for its extension, else
        /// through the bitmap's own reader, as the program does with an image given at start.
        /// </summary>
        public static BitmapManaged BitmapManagedFromFile(string FileName)
        {
            BitmapManaged bmt = BitmapManaged.New();
            IFileHandler<BitmapManaged> bh = BitmapManagedFileHandlerColl.FileExtensionToFileHandler(Path.GetExtension(FileName), true, false);
            if (bh != null)
            {
                BitmapManaged bm = bh.Reader(FileName);
                bmt.AssignFrom(bm);
                bmt.Name = bm.Name;
            }
            else
            {
                bmt = BitmapManaged.New(FileName, Path.GetFileNameWithoutExtension(FileName));
            }
            return bmt;
        }

        /// <summary>Asks for image files and reads them; none when the dialog is cancelled.</summary>
        public static BitmapManaged[] BitmapManagedFromFileDialog()
        {
            List<string> exts = new List<string>();
            foreach (Type tx in BitmapManagedFileHandlerColl.HandlerTypes.ToArray())
                foreach (string ext in BitmapManagedFileHandlerColl.FileExtensionFromType(tx) ?? new string[0])
                    if (!exts.Contains(ext) && BitmapManagedFileHandlerColl.FileExtensionToFileHandler(ext, true, false) != null)
                        exts.Add(ext);
            using (OpenFileDialog ofd = new OpenFileDialog
            {
                Multiselect = true,
                InitialDirectory = FileDialogs.PathManagerBitmap.Directory,
                Filter = "Images (" + string.Join(", ", exts.Select(ex => "*." + ex)) + ")|" + string.Join(";", exts.Select(ex => "*." + ex)) + "|All files (*.*)|*.*",
            })
            {
                if (ofd.ShowDialog() != DialogResult.OK) return new BitmapManaged[0];
                FileDialogs.PathManagerBitmap.Directory = Path.GetDirectoryName(ofd.FileName);
                return ofd.FileNames.Select(fx => BitmapManagedFromFile(fx)).ToArray();
            }
        }

        /// <summary>
        /// Shows the scanner control in a dialog; returns the images acquired until the scanner
        /// stopped or the dialog was closed.
        /// </summary>
        public static BitmapManaged[] BitmapManagedFromScanner()
        {
            TwainAcquisitionWinCtrl twc = new TwainAcquisitionWinCtrl();
            using (FormFromControl_Simple dlg = new FormFromControl_Simple(twc, "Scan") { Size = new System.Drawing.Size(400, 400) })
            {
                twc.TwainAcquisitionStopped += (ss, ee) => dlg.Close();
                dlg.ShowDialog();
                return twc.TwainImagesAvailable() ? ~twc.TwainImages : new BitmapManaged[0];
            }
        }

        #endregion
    }
}
