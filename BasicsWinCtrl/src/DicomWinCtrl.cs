/*
 * Combines a DICOM tag grid and a bitmap selector in a split container, with a strip of Clear and
 * Open buttons placed at the bottom-right corner. Loading a file goes through an IDicom object
 * created lazily from the static DicomType, which the static constructor tries to fill from an
 * assembly stored beside the executing one; if none is set, loading reports an exception instead.
 * Most public properties and events forward directly to the inner tag control or bitmap selector,
 * so their change events are raised by those controls. DicomDialog hosts one such control in an
 * input dialog and can open the file dialog as soon as it is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Basics;
using System.IO;

namespace BasicsWinCtrl
{
    public class DicomWinCtrl : BaseControl, IRecurSerializable, IBitmapManagedArrayRef
    {
        /// <summary>
        /// Shared by every instance; each control creates its own IDicom from it on first use.
        /// </summary>
        static Type DicomType_;
        DicomTagData[] DicomTagDataArray_ = new DicomTagData[0];
        DicomTagWinCtrl dt_Tags;
        BaseControlLabelled bcl_Tags;

        BitmapManagedSelectorWinCtrl bms_Bitmaps;
        BaseControlLabelled bcl_Bitmaps;

        ButtonWinCtrl bt_OpenFile;
        ButtonWinCtrl bt_Clear;
        ControlArrayWinCtrl ca_Buttons;

        SplitContainerWinCtrl sc_TagsBitmaps;

        /// <summary>
        /// Created on the first read of Dicom and then reused for every later file.
        /// </summary>
        IDicom? Dicom_;
        String Name_ = "Dicom";
        private Object DataLock = new Object();
        public Boolean ProgressStatusReporting = true;

        public static Type DicomType {
            get {
                return DicomType_;
            }
            set {
                // Null or any type implementing IDicom is accepted; any other type throws, naming
                // the rejected type.
                if (typeof (IDicom).IsAssignableFrom (value) || (value == null))
                    DicomType_ = value ?? (Type)null!;
                else {
                    var TypeName = (value == null) ? "null" : value.Name;
                    throw new Exception ("DicomWinCtrl.set_DicomType: Type '" + TypeName + "' is not assignable to IDicom.");
                }
            }
        }
        /// <summary>
        /// Looks for the DLL in the directory of the executing assembly's CodeBase and, if it
        /// exists, takes the first exported type with the given full name. First throws when no
        /// type matches, and the catch swallows that and any load failure, so DicomType simply
        /// stays null.
        /// </summary>
        static DicomWinCtrl () {
            DicomType_ = null!;
            try {
                DicomType_ = null!;
                var FNdll = Path.Combine (Path.GetDirectoryName (new Uri (System.Reflection.Assembly.GetExecutingAssembly ().CodeBase).AbsoluteOrFilePath ())!, "TorteRenBasicsAtalaWinCtrl.dll");
                if (File.Exists (FNdll)) {
                    var assembly = System.Reflection.Assembly.LoadFile (FNdll);
                    if (assembly != null)
                        DicomType = assembly.GetExportedTypes ().First (t => t.FullName == "BasicsWinCtrl.DicomAtala");
                }
            } catch { } // non serious
        }
        public DicomWinCtrl() : base ()
        {
            dt_Tags = new DicomTagWinCtrl ();
            dt_Tags.DataGridViewWinCtrl.DataGridView.BorderStyle = BorderStyle.None;

            bcl_Tags = new BaseControlLabelled (dt_Tags);
            bcl_Tags.Text = "tags";

            bt_Clear = new ButtonWinCtrl (Resources.Icons.PreDef.DeleteRed);
            bt_OpenFile = new ButtonWinCtrl (Resources.Icons.PreDef.FolderOpenRadiation);
            // Buttons start in the order Clear, then Open; the toggles below append at the end, so
            // this order can change.
            ca_Buttons = new ControlArrayWinCtrl (System.Windows.Forms.Orientation.Horizontal, bt_Clear, bt_OpenFile);
            // Zero spacing with dXYconst keeps the buttons packed edge to edge, which
            // UpdateControl relies on when it sizes the strip.
            ca_Buttons.dX = 0;
            ca_Buttons.dY = 0;
            ca_Buttons.dXYconst = true;

            bms_Bitmaps = new BitmapManagedSelectorWinCtrl ();
            bms_Bitmaps.BorderStyle = BorderStyle.None;

            bcl_Bitmaps = new BaseControlLabelled (bms_Bitmaps);
            bcl_Bitmaps.Text = "images";
            bcl_Bitmaps.LabelCounterWinCtrl_AssignLabelHeight = false;

            sc_TagsBitmaps = new SplitContainerWinCtrl (SplitContainerWinCtrl.PanelOrientation.TopBottom, bcl_Tags, bcl_Bitmaps);

            Controls_Add (sc_TagsBitmaps);
            Controls_Add (ca_Buttons);

            Load += UpdateControl;
            SizeChanged += UpdateControl;
            bt_OpenFile.Click += bt_OpenFile_Click;
            bt_Clear.Click += bt_Clear_Click;
            // Adding or removing buttons changes the strip's width, so layout is redone.
            ca_Buttons.ClientControlsChanged += UpdateControl;
            // Both content events feed UpdateClear, so the Clear button is enabled only while
            // something is loaded.
            BitmapManagedArrayChange += UpdateClear;
            DicomTagDataArrayChanged += UpdateClear;

            // Sets the initial enabled state, since no change event has fired yet.
            UpdateClear ();
        }
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) 
        { 
            prefix += "_";
            // Name_ is stored under the key prefix + "_1"; SetObjectData reads the same key, so
            // both must change together. SetObjectData writes Name_ directly, so base.Name and
            // NameChange are not touched on restore.
            info.AddValue (prefix + 1.ToString (), Name_);
        }
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) 
        { 
            prefix += "_";
            Name_ = info.GetString (prefix + 1.ToString ());
        }
        public Boolean ButtonsOpenFileVisible {
            get {
                return ca_Buttons.ClientControls.IndexOf (bt_OpenFile) >= 0;
            }
            set { 
                // Equal values return early, so the event fires only on a real change. Showing
                // appends at the end: hiding Clear and showing it again yields the order Open,
                // Clear.
                if (ButtonsOpenFileVisible == value)
                    return;

                if (value)
                    ca_Buttons.ClientControls = ca_Buttons.ClientControls.Append (bt_OpenFile);
                else
                    ca_Buttons.ClientControls = ca_Buttons.ClientControls.Remove (bt_OpenFile);

                if (ButtonsOpenFileVisibleChanged != null)
                    ButtonsOpenFileVisibleChanged (this, EventArgs.Empty);
            }
        }
        public event EventHandler ButtonsOpenFileVisibleChanged;
        public Boolean ButtonsClearVisible {
            get {
                return ca_Buttons.ClientControls.IndexOf (bt_Clear) >= 0;
            }
            set { 
                if (ButtonsClearVisible == value)
                    return;

                if (value)
                    ca_Buttons.ClientControls = ca_Buttons.ClientControls.Append (bt_Clear);
                else
                    ca_Buttons.ClientControls = ca_Buttons.ClientControls.Remove (bt_Clear);

                if (ButtonsClearVisibleChanged != null)
                    ButtonsClearVisibleChanged (this, EventArgs.Empty);
            }
        }
        public event EventHandler ButtonsClearVisibleChanged;
        public ButtonWinCtrl ButtonOpenFile {
            get {
                return bt_OpenFile;
            }
        }
        public ButtonWinCtrl ButtonClear {
            get {
                return bt_Clear;
            }
        }
        /// <summary>
        /// Allows a single file; on OK the file's folder becomes the dialog's InitialDirectory for
        /// the next call. The same stream is read twice, first for tags (ParseTagsAvailable then
        /// ParseTags) and then for images, and tags are assigned before bitmaps. Every failure,
        /// including a null Dicom when DicomType is unset, goes to ExceptionRequest, and the stream
        /// is disposed in finally either way.
        /// </summary>
        public void InvokeOpenFileDialog() {
            var FD = FileDialogs.DicomFileSelectionDialog;
            FD.Multiselect = false;
            if (FD.ShowDialog () == DialogResult.OK) {
                FD.InitialDirectory = Path.GetDirectoryName (FD.FileName);
                Stream? s = null;
                try {
                    s = FD.OpenFile ();
                    var d = Dicom;
                    ProgressStatusRequest ("Loading Dicom '" + FD.FileName + "'.");
                    DicomTagDataArray = d.ParseTags (s, d.ParseTagsAvailable (s)!);
                    BitmapManagedArray = d.Read (s);
                    // The status text pluralizes by count: 1 gives "1 image", 3 gives "3 images".
                    ProgressStatusRequest ("Dicom file with " + BitmapManagedArray.Length.ToLongString () + " image" + "s".If (BitmapManagedArray.Length != 1) + " loaded from '" + FD.FileName + "'.");
                } catch (Exception e) {
                    ExceptionRequest ("DicomWinCtrl.bt_OpenFile_Click: Exception opening Dicom file '" + FD.FileName + "'.", e);
                } finally {
                    if (s != null)
                        s.Dispose ();
                }
            }
        }
        /// <summary>
        /// The getter reports only the selector's style, while the setter applies the value to both
        /// panels.
        /// </summary>
        public BorderStyle BorderStylePanel {
            get {
                return bms_Bitmaps.BorderStyle;
            }
            set { 
                bms_Bitmaps.BorderStyle = value;
                dt_Tags.BorderStyle = value;
            }
        }
        public SplitContainerWinCtrl.PanelOrientation Orientation {
            get {
                return sc_TagsBitmaps.Orientation;
            }
            set { 
                // An unchanged value returns early; otherwise the split orientation is set and the
                // selector gets the flipped Orientation derived from it.
                if (value == Orientation)
                    return;

                sc_TagsBitmaps.Orientation = value;
                bms_Bitmaps.Orientation = value.ToOrientation ().Flip ();
            }
        }
        /// <summary>
        /// Forwarded to the selector, so it fires when the selector's orientation changes, which
        /// the Orientation setter triggers.
        /// </summary>
        public event EventHandler OrientationChanged {
            add {
                bms_Bitmaps.OrientationChanged += value;
            }
            remove {
                bms_Bitmaps.OrientationChanged -= value;
            }
        }
        /// <summary>
        /// With no DicomType the request is reported and null is returned, so callers must handle
        /// null. If New() yields an object that is not an IDicom, the as cast leaves Dicom_ null
        /// and the next access tries again.
        /// </summary>
        private IDicom Dicom {
            get {
                if (Dicom_ == null) {
                    if (DicomType == null) {
                        ExceptionRequest ("DicomWinCtrl.get_Dicom: DicomWinCtrl.DicomType not assigned, unable to provide IDicom object.");
                        return null!;
                    }
                    Dicom_ = DicomType.New () as IDicom;
                }
                return Dicom_!;
            }
        }
        /// <summary>
        /// Stored in the tag control, whose DicomTagDataChanged is what DicomTagDataArrayChanged
        /// forwards.
        /// </summary>
        public ArrayReadOnlyScalar<DicomTagData> DicomTagDataArray {
            get {
                return dt_Tags.DicomTagData;
            }
            set {
                dt_Tags.DicomTagData = value;
            }
        }
        public event EventHandler DicomTagDataArrayChanged {
            add {
                dt_Tags.DicomTagDataChanged += value;
            }
            remove {
                dt_Tags.DicomTagDataChanged -= value;
            }
        }
        public ArrayReadOnlyScalar<BitmapManaged> BitmapManagedArray {
            get {
                return bms_Bitmaps.BitmapManagedArray;
            }
            set {
                bms_Bitmaps.BitmapManagedArray = value;
            }
        }
        public event EventHandler BitmapManagedArrayChange {
            add {
                bms_Bitmaps.BitmapManagedArrayChange += value;
            }
            remove {
                bms_Bitmaps.BitmapManagedArrayChange -= value;
            }
        }
        public Int32 BitmapManagedSelectedIndex {
            get {
                return bms_Bitmaps.BitmapManagedSelectedIndex;
            }
            set {
                bms_Bitmaps.BitmapManagedSelectedIndex = value;
            }
        }
        public event EventHandlerWithIndex BitmapChanged {
            add {
                bms_Bitmaps.BitmapChanged += value;
            }
            remove {
                bms_Bitmaps.BitmapChanged -= value;
            }
        }
        public event EventHandler BitmapManagedSelectedIndexChanged {
            add {
                bms_Bitmaps.BitmapManagedSelectedIndexChanged += value;
            }
            remove {
                bms_Bitmaps.BitmapManagedSelectedIndexChanged -= value;
            }
        }
        /// <summary>
        /// Null becomes an empty string; the value is mirrored to base.Name, and NameChange fires
        /// only when the name actually differs.
        /// </summary>
        public virtual String Name { 
            get { 
                return Name_;
            } 
            set {
                if (value == null)
                    value = String.Empty;
                if (Name_ == value)
                    return;
                Name_ = value;
                base.Name = value;
                if (NameChange != null)
                    NameChange (this, EventArgs.Empty);
            }
        }
        public virtual event EventHandler NameChange;
        /// <summary>
        /// Lists the names of the currently held bitmaps, in array order.
        /// </summary>
        public virtual String[] BitmapManagedArrayNameDefault {
            get {
                return (~BitmapManagedArray).Convert (bmx => bmx.Name);
            }
        }
        public Boolean BitmapManagedMultiSelection {
            get {
                return bms_Bitmaps.BitmapManagedMultiSelection;
            }
            set {
                bms_Bitmaps.BitmapManagedMultiSelection = value;
            }
        }
        public event EventHandler BitmapManagedMultiSelectionChanged {
            add {
                bms_Bitmaps.BitmapManagedMultiSelectionChanged += value;
            }
            remove {
                bms_Bitmaps.BitmapManagedMultiSelectionChanged -= value;
            }
        }
        public ArrayReadOnlyScalar<Int32> BitmapManagedSelectedIndices {
            get {
                return bms_Bitmaps.BitmapManagedSelectedIndices;
            }
            set {
                bms_Bitmaps.BitmapManagedSelectedIndices = value;
            }
        }
        /// <summary>
        /// Button side h is the larger of the images label height and the s24 icon size, inflated
        /// by ButtonImagePadding; the strip is count × (padded width + dX) wide. For example, two
        /// buttons at padded width 30 with dX 0 give a 60-pixel strip in the bottom-right corner,
        /// and the split container takes the height above it.
        /// </summary>
        private void UpdateControl() {
            if (ca_Buttons.ClientControls.Length > 0) {
                var h = Math.Max (bcl_Bitmaps.LabelHeight (bcl_Bitmaps.Label.Text), IconSize.s24.ToInt ());
                var sb = new Size (h, h).Inflate (BaseControl.ButtonImagePadding);

                ca_Buttons.Size = new Size (ca_Buttons.ClientControls.Length * (sb.Width + ca_Buttons.dX), sb.Height);
                ca_Buttons.Location = new Point (ClientRectangle.Right - ca_Buttons.Width, ClientRectangle.Bottom - ca_Buttons.Height);

                sc_TagsBitmaps.Size = new Size (ClientSize.Width, ClientSize.Height - ca_Buttons.Height);
            } else {
                sc_TagsBitmaps.Size = ClientSize;
                // With no buttons, the split container fills the control and the empty strip is
                // moved past the right edge instead of being resized.
                ca_Buttons.Location = new Point (Right + 100, 0);
            }
        }
        private void UpdateControl(Object sender, EventArgs args) {
            UpdateControl ();
        }
        private void UpdateClear() {
            // Enabled when either images or tags are present.
            bt_Clear.Enabled = (BitmapManagedArray.Length > 0) || (DicomTagDataArray.Length > 0);
        }
        private void UpdateClear(Object sender, EventArgs e) {
            UpdateClear ();
        }
        private void bt_OpenFile_Click(Object? sender, EventArgs? e) {
            InvokeOpenFileDialog ();
        }
        /// <summary>
        /// Each null assignment raises its own change event, which re-runs UpdateClear.
        /// </summary>
        private void bt_Clear_Click(Object? sender, EventArgs? e) { 
            BitmapManagedArray = null!;
            DicomTagDataArray = null!;
        }
    }
    /// <summary>
    /// Input dialog that hosts a DicomWinCtrl and forwards its image, tag and multi-selection
    /// members.
    /// </summary>
    public class DicomDialog : InputDialog {
        DicomWinCtrl DicomWinCtrl_;
        public Boolean AutoOpenFileDialog = false;
        public DicomDialog() : base (new DicomWinCtrl(), String.Empty, true) {
            // The DicomWinCtrl passed to the base constructor is read back as the dialog's client
            // control.
            DicomWinCtrl_ = InputWinCtrl.ClientControl as DicomWinCtrl;
            Text = "Dicom Dialog";
            Size = new Size (1100, 450);
            Shown += this_Shown;
        }
        public DicomWinCtrl DicomWinCtrl {
            get {
                return DicomWinCtrl_;
            }
        }
        public ArrayReadOnlyScalar<BitmapManaged> BitmapManagedArray {
            get {
                return DicomWinCtrl_.BitmapManagedArray;
            }
            set {
                DicomWinCtrl_.BitmapManagedArray = value;
            }
        }
        public event EventHandler BitmapManagedArrayChanged {
            add {
                DicomWinCtrl_.BitmapManagedArrayChange += value;
            }
            remove {
                DicomWinCtrl_.BitmapManagedArrayChange -= value;
            }
        }
        public ArrayReadOnlyScalar<DicomTagData> DicomTagDataArray {
            get {
                return DicomWinCtrl_.DicomTagDataArray;
            }
            set {
                DicomWinCtrl_.DicomTagDataArray = value;
            }
        }
        public event EventHandler DicomTagDataArrayChanged {
            add {
                DicomWinCtrl_.DicomTagDataArrayChanged += value;
            }
            remove {
                DicomWinCtrl_.DicomTagDataArrayChanged -= value;
            }
        }
        public Boolean BitmapManagedMultiSelection {
            get {
                return DicomWinCtrl_.BitmapManagedMultiSelection;
            }
            set {
                DicomWinCtrl_.BitmapManagedMultiSelection = value;
            }
        }
        public event EventHandler BitmapManagedMultiSelectionChanged {
            add {
                DicomWinCtrl_.BitmapManagedMultiSelectionChanged += value;
            }
            remove {
                DicomWinCtrl_.BitmapManagedMultiSelectionChanged -= value;
            }
        }
        /// <summary>
        /// Runs on Shown, so the file dialog opens after this dialog is already on screen.
        /// </summary>
        private void this_Shown(Object sender, EventArgs e) {
            if (AutoOpenFileDialog)
                DicomWinCtrl.InvokeOpenFileDialog ();
        }
    }
}
