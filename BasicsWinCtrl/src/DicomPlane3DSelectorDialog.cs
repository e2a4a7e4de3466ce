/*
 * Hosts a DicomPlane3DSelectorWinCtrl inside a multi-button dialog with Ok, Cancel, Assign and
 * Dicom file buttons, and sizes the dialog from the primary monitor. The selector's two
 * bitmap-change events drive UpdateEnable, which enables Ok and Assign only while an interpolated
 * bitmap exists. Showing the dialog unpauses the selector and can open the file dialog at once;
 * closing it pauses the selector again. Ok and Assign raise Assigned, and Ok then closes the
 * dialog with OK.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Inherits from InputMultiButtonDialog.
    /// </summary>
    public class DicomPlane3DSelectorDialog: InputMultiButtonDialog
    {
        /// <summary>
        /// The captions also identify the buttons: UpdateEnable fetches buttons by them, and the
        /// click handler switches on a button's Text, so each caption must stay unique.
        /// </summary>
        const string
            txt_Ok      = "Ok",
            txt_Cancel  = "Cancel",
            txt_Assign  = "Assign",
            txt_File    = "Dicom file";

        DicomPlane3DSelectorWinCtrl DicomPlane3DSelectorWinCtrl_;

        /// <summary>
        /// Read only in the Shown handler, so it must be set before the dialog is shown to take
        /// effect.
        /// </summary>
        public bool AutoOpenFileDialog = false;

        public DicomPlane3DSelectorDialog():
            base(
            // DicomPlane3DSelectorWinCtrl
            new DicomPlane3DSelectorWinCtrl(),
            // show Ok and Cancel Buttons horizontal
            true,
            // paddings for client on dialog as 6x5=30pix
            FormFromControl.PaddingDefault.All, 
            // no ControlClient label
            String.Empty
            , txt_Ok, txt_Cancel, txt_Assign, txt_File
            )
        {
            // Recovers the control that was passed to the base constructor, giving typed access to
            // its members.
            DicomPlane3DSelectorWinCtrl_ = this.InputMultiButtonWinCtrl.ClientControl as DicomPlane3DSelectorWinCtrl;

            DicomPlane3DSelectorWinCtrl_.Plane3DPerpendicularSelectorWinCtrl.ShowAxisLabel = false;
            DicomPlane3DSelectorWinCtrl_.Plane3DPerpendicularSelectorWinCtrl.ShowTickLabel = false;

            DicomPlane3DSelectorWinCtrl_.Size = new Size(300, 300);
            this.InputMultiButtonWinCtrl.ButtonWidthMaximize = true;
            this.Text = "Dicom Dialog";
            // Width is 40% of the monitor width. Height is three selector block heights, raised to
            // at least 70% of the screen height and capped at screen height minus 10. On a
            // 1080-pixel screen a 300-pixel block gives 900, and a 400-pixel block gives 1200,
            // capped to 1070.
            Size = new Size(
                (0.4f * SystemInformation.PrimaryMonitorSize.Width).ToInt(),
                // ~ height of Picture
                (3d * DicomPlane3DSelectorWinCtrl_.Plane3DPerpendicularSelectorWinCtrl.SizeControlBlock.Height).ToInt().
                    Max((0.7f * SystemInformation.PrimaryMonitorSize.Height).ToInt()).
                    Min(SystemInformation.PrimaryMonitorSize.Height - 10)
                );
            Shown += new EventHandler(this_Shown);
            FormClosing += new FormClosingEventHandler(this_FormClosing);
            InputMultiButtonWinCtrl.ButtonClick += new EventHandler(InputMultiButtonWinCtrl_ButtonClick);
            // Both bitmap events refresh the buttons, so Ok and Assign follow whether an
            // interpolated bitmap exists.
            DicomPlane3DSelectorWinCtrl_.Plane3DPerpendicularSelectorWinCtrl.BitmapInterpolatedChanged += UpdateEnable;
            DicomPlane3DSelectorWinCtrl_.Plane3DPerpendicularSelectorWinCtrl.BitmapCube3DChanged += UpdateEnable;
            // Sets the starting button state, since no change event has fired yet.
            UpdateEnable();
        }

        public DicomPlane3DSelectorWinCtrl DicomPlane3DSelectorWinCtrl { get { return DicomPlane3DSelectorWinCtrl_; } }

        public void Clear()
        {
            DicomPlane3DSelectorWinCtrl_.Clear();
            // Re-evaluates the buttons right after clearing rather than waiting for a change
            // event.
            UpdateEnable();
        }

        /// <summary>
        /// The interpolated bitmap of the selected plane.
        /// </summary>
        public BitmapManaged BitmapInterpolated { get { return DicomPlane3DSelectorWinCtrl_.Plane3DPerpendicularSelectorWinCtrl.BitmapInterpolated; } }

        /// <summary>
        /// Occurs when the value of the <see cref="BitmapInterpolated"/> property changes.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Property Changed")]
        [System.ComponentModel.Description("Occurs when the value of the BitmapInterpolated property changes.")]
        public event EventHandler BitmapInterpolatedChanged
        {
            add { DicomPlane3DSelectorWinCtrl_.Plane3DPerpendicularSelectorWinCtrl.BitmapInterpolatedChanged += value; }
            remove { DicomPlane3DSelectorWinCtrl_.Plane3DPerpendicularSelectorWinCtrl.BitmapInterpolatedChanged -= value; }
        }
        /// <summary>
        /// Occurs when the <see cref="BitmapInterpolated"/> is assigned by the Ok or Assign button.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Property Changed")]
        [System.ComponentModel.Description("Occurs when the BitmapInterpolated is assigned.")]
        public event EventHandler Assigned;

        void UpdateEnable()
        {
            // Ok and Assign share this condition, so neither can raise Assigned while
            // BitmapInterpolated has nothing to return.
            bool isNotNull = DicomPlane3DSelectorWinCtrl_.Plane3DPerpendicularSelectorWinCtrl.BitmapInterpolated.IsNotNullOrEmpty();
            InputMultiButtonWinCtrl.Button(txt_Assign).Enabled = isNotNull;
            InputMultiButtonWinCtrl.Button(txt_Ok).Enabled = isNotNull;
        }

        /// <summary>
        /// Adapter with the EventHandler signature, so the parameterless UpdateEnable can subscribe
        /// to the selector's events.
        /// </summary>
        void UpdateEnable(object sender, EventArgs e)
        {
            UpdateEnable();
        }
        void this_Shown(object sender, EventArgs e)
        {
            // Pause is cleared here and set again in FormClosing, bracketing the time the dialog
            // is on screen.
            DicomPlane3DSelectorWinCtrl_.Pause = false;
            if (AutoOpenFileDialog)
                DicomPlane3DSelectorWinCtrl_.InvokeOpenFileDialog();
        }
        void this_FormClosing(object sender, FormClosingEventArgs e)
        {
            DicomPlane3DSelectorWinCtrl_.Pause = true;
        }
        void InputMultiButtonWinCtrl_ButtonClick(object sender, EventArgs e)
        {
            // Dispatches on the clicked button's caption; any caption matching no case falls to
            // default and does nothing.
            switch ((sender as Button).Text)
            {
            case txt_Ok:
                // Assigned is raised before closing, so handlers can still read BitmapInterpolated
                // while the selector is unpaused.
                if (Assigned != null)
                    Assigned(this, EventArgs.Empty);
                DialogResult = DialogResult.OK;
                Close();
                break;
            // Raises Assigned but leaves the dialog open for further selections.
            case txt_Assign:
                if (Assigned != null)
                    Assigned(this, EventArgs.Empty);
                break;
            case txt_Cancel:
                // Closes without raising Assigned.
                DialogResult = DialogResult.Cancel;
                Close();
                break;
            case txt_File:
                DicomPlane3DSelectorWinCtrl_.InvokeOpenFileDialog();
                break;
            default:
                break;
            }
        }
    }
}
