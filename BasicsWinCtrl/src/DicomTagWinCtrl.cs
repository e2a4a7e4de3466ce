/*
 * Shows an array of DICOM tag records as a read-only three-column grid that fills the control.
 * Assigning DicomTagData stores the array, rebuilds the grid's string table in UpdateData and only
 * then raises DicomTagDataChanged, so listeners always see the grid already refreshed. Load and
 * SizeChanged both resize the grid to the client area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    public class DicomTagWinCtrl : BaseControl, IRecurSerializable
    {
        DataGridViewWinCtrl dgv_Grid;
        DicomTagData[] DicomTagData_;
        /// <summary>
        /// Produces lowercase hex with a "0x" prefix, padded on the left to at least four digits:
        /// 0x1F gives "0x001f", while 0x12345 keeps all five digits as "0x12345".
        /// </summary>
        public static string ToStringConverter_Hex (UInt32 val)
        { 
            var sb = new StringBuilder ("0x");
            sb.Append (Convert.ToString (val, 16).PadLeft (4, '0'));
            return sb.ToString ();
        }
        public DicomTagWinCtrl() : base() {
            dgv_Grid = new DataGridViewWinCtrl ();
            dgv_Grid.DataGridView.ReadOnly = true;
            dgv_Grid.DataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCellsExceptHeader;
            Controls_Add (dgv_Grid);

            Load += UpdateControl;
            SizeChanged += UpdateControl;
        }
        /// <summary>
        /// Both serialization hooks only extend the prefix locally; nothing of this control is
        /// written to or read from info.
        /// </summary>
        public virtual void GetObjectData (string prefix, ISerializationInfo info, IStreamingContext context) 
        {
            prefix += "_";
        }
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) 
        { 
            prefix += "_";
        }
        public DataGridViewWinCtrl DataGridViewWinCtrl {
            get {
                return dgv_Grid;
            }
        }
        public ArrayReadOnlyScalar<DicomTagData> DicomTagData {
            get {
                return DicomTagData_;
            }
            // Null clears the stored array; otherwise the array obtained through
            // ArrayReadOnlyScalar's ~ operator is kept, and the grid is rebuilt before the change
            // event fires.
            set {
                if (value == null)
                    DicomTagData_ = null;
                else
                    DicomTagData_ = ~value;

                UpdateData ();

                if (DicomTagDataChanged != null)
                    DicomTagDataChanged (this, EventArgs.Empty);
            }
        }
        public event EventHandler DicomTagDataChanged;
        private void UpdateControl(Object? ss, EventArgs ee) { 
            dgv_Grid.Size = ClientSize;
        }
        /// <summary>
        /// Row 0 is always the header row, followed by one row per tag; a null or empty array sets
        /// DataSource to null, so even the header disappears. Any exception is passed to
        /// ExceptionRequest instead of escaping the property setter.
        /// </summary>
        private void UpdateData () { 
            try {
                Func<UInt32, String> ToHex = ToStringConverter_Hex;
                var dt = new List<String[]> ((DicomTagData_ == null) ? 1 : DicomTagData_.Length);
                dt.Add (new String[] { "Dicom Id", "Name", "Value" } );
                if ((DicomTagData_ != null) && (DicomTagData_.Length > 0))
                {
                    // The Dicom Id cell is built from both ids, e.g. group 0x10 and element 0x20
                    // give "(0x0010, 0x0020)".
                    dt.AddRange (DicomTagData_.Convert ((dtdx => new String[] { "(" + ToHex (dtdx.GroupId) + ", " + ToHex (dtdx.ElementId) + ")", dtdx.Name, dtdx.strData})));
                    dgv_Grid.DataSource = DataGridViewWinCtrl.DataTableFromString (DataGridViewWinCtrl.StringArrayToStringMatrix (dt.ToArray ()), true);
                } else
                {
                    dgv_Grid.DataSource = null;
                }
            } catch (Exception e) {
                ExceptionRequest ("DicomTagWinCtrl.UpdateData: Exception assigning grid data.", e);
            }
        }
    }
}
