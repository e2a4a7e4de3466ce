/*
 * Shows one parameter of a scaled-difference sensitivity generator, its scaling direction, as an
 * image combo box with a label, and keeps the two in sync. The constructor fills the combo with
 * every enum value before it selects the parameter's current value, so that lookup has items to
 * search. Edits in the combo go to the parameter, and the parameter's DataModified event brings
 * changes back. The UpdateDataToParameterActive flag stops those two paths from feeding each
 * other. Layout sizes the combo either from an externally given width or from the panel's own
 * width, and reports the width it used.
 */
using Basics;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    public class BitmapManagedComparerSensitivityDataParameterPanel_ScaledDifference : BaseControl, IUnitNumberWinCtrlContainer
    {

        ComboBoxImageWinCtrl cbi_ScalingDirection;
        BaseControlLabelled bcl_ScalingDirection;


        /// <summary>
        /// The generator whose ScalingDirection this panel edits; the panel subscribes to its
        /// events in the constructor.
        /// </summary>
        BitmapManagedComparerSensitivityDataGenerator_ScaledDifference Parameter;

        /// <summary>
        /// Zero or less means no outside width is set, and UpdateControl falls back to a width
        /// derived from the client area.
        /// </summary>
        int UnitNumberWinCtrlWidth_ = 0;
        /// <summary>
        /// Width actually given to the labelled combo on the last layout, readable by the
        /// container.
        /// </summary>
        int UnitNumberWinCtrlWidthAssigned_ = 0;


        public BitmapManagedComparerSensitivityDataParameterPanel_ScaledDifference(BitmapManagedComparerSensitivityDataGenerator_ScaledDifference Parameter)
        {
            this.Parameter = Parameter;


            cbi_ScalingDirection = new ComboBoxImageWinCtrl();
            cbi_ScalingDirection.ImagePadding = ComboBoxImagePadding;
            cbi_ScalingDirection.DropDownStyle = ComboBoxStyle.DropDownList;
            bcl_ScalingDirection = new BaseControlLabelled(cbi_ScalingDirection);
            bcl_ScalingDirection.SizeAutoAdapt = true;
            bcl_ScalingDirection.Text = "rotation direction";
            ToolTip.SetToolTip(cbi_ScalingDirection, "Rotate directions of the image to determine sensitivity.");

            Controls_Add(bcl_ScalingDirection);


            Load += UpdateControl;
            SizeChanged += UpdateControl;
            cbi_ScalingDirection.SelectedIndexChanged += cbi_ScalingDirection_SelectedIndexChanged;

            Parameter.ReferenceIntializationInvoked += Parameter_ReferenceIntializationInvoked;
            Parameter.DataModified += Parameter_DataModified;


            // Order matters: items must exist before UpdateDataFromParameter searches them for the
            // current direction.
            UpdateReferenceIntialization();
            UpdateScalingDirection();
            UpdateDataFromParameter();
            DoubleBuffered = true;
        }


        public int UnitNumberWinCtrlWidth
        {
            get => UnitNumberWinCtrlWidth_;
            set
            {
                if (UnitNumberWinCtrlWidth_ == value)
                    return;
                UnitNumberWinCtrlWidth_ = value;
                // Only a positive width triggers an immediate relayout; setting it to zero keeps
                // the old layout until the next Load or SizeChanged.
                if (UnitNumberWinCtrlWidth_ > 0)
                    UpdateControl();
                UnitNumberWinCtrlWidthChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler UnitNumberWinCtrlWidthChanged;

        public int UnitNumberWinCtrlWidthAssigned
        {
            get => UnitNumberWinCtrlWidthAssigned_;
            private set
            {
                if (UnitNumberWinCtrlWidthAssigned_ == value)
                    return;
                UnitNumberWinCtrlWidthAssigned_ = value;
                UnitNumberWinCtrlWidthAssignedChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler UnitNumberWinCtrlWidthAssignedChanged;


        bool UpdateDataToParameterActive = false;
        /// <summary>
        /// Selects the combo item whose Tag equals the parameter's current direction; skipped while
        /// this panel is itself writing the parameter.
        /// </summary>
        void UpdateDataFromParameter()
        {
            if (UpdateDataToParameterActive)
                return;

            cbi_ScalingDirection.SelectedIndex = cbi_ScalingDirection.Items.ToArray<ComboBoxImageItem>().
                IndexOfFirst(cbix => Parameter.ScalingDirection == (BitmapManagedComparerSensitivityDataGenerator_ScaledDifference.ScalingDirections)cbix.Tag);
        }
        void UpdateDataFromParameter(object sender, EventArgs args)
        {
            UpdateDataFromParameter();
        }
        /// <summary>
        /// Writes the selected item's direction to the parameter, or ScalingDirectionDefault when
        /// nothing is selected (index below zero), then shows that direction's description as the
        /// label's tooltip. The flag is cleared in finally so an exception cannot leave later
        /// updates blocked.
        /// </summary>
        void UpdateDataToParameter()
        {
            if (UpdateDataToParameterActive)
                return;
            UpdateDataToParameterActive = true;
            try
            {
                var index = cbi_ScalingDirection.SelectedIndex;
                Parameter.ScalingDirection = index >= 0 ? (BitmapManagedComparerSensitivityDataGenerator_ScaledDifference.ScalingDirections)((cbi_ScalingDirection.Items[index]) as ComboBoxImageItem).Tag :
                    BitmapManagedComparerSensitivityDataGenerator_ScaledDifference.ScalingDirectionDefault;
                ToolTip.SetToolTip(bcl_ScalingDirection.Label, Parameter.ScalingDirection.Description());
            }
            finally
            {
                UpdateDataToParameterActive = false;
            }
        }
        void UpdateDataToParameter(object sender, EventArgs args)
        {
            UpdateDataToParameter();
        }

        /// <summary>
        /// Guards against re-entry, since resizing inside UpdateControl can raise SizeChanged
        /// again.
        /// </summary>
        bool UpdateControlActive = false;
        void UpdateControl()
        {
            if (UpdateControlActive)
                return;
            UpdateControlActive = true;
            try
            {
                this.SuspendLayout();
                // Without an outside width, uses 15% of the client width clamped to 40..500: 200
                // px gives 30, raised to 40; 1000 px gives 150; 5000 px gives 750, cut to 500.
                var w = (UnitNumberWinCtrlWidth > 0) ? UnitNumberWinCtrlWidth : (0.15f * ClientRectangle.Width).ToInt().Max(40).Min(500);
                bcl_ScalingDirection.Width = w;
                bcl_ScalingDirection.Location = ClientRectangle.TopLeft();
                int bottom = bcl_ScalingDirection.Bottom;
                UnitNumberWinCtrlWidthAssigned = bcl_ScalingDirection.Width;
                // With auto-sizing, the panel height shrinks or grows to end at the bottom of the
                // labelled combo.
                if (SizeAutoAdapt || HeightAutoAdapt)
                    Height = SizeFromClientSize(new Size(ClientRectangle.Width, bottom - ClientRectangle.Top)).Height;
            }
            finally
            {
                this.ResumeLayout();
                UpdateControlActive = false;
            }
        }
        void UpdateControl(object sender, EventArgs args)
        {
            UpdateControl();
        }


        bool UpdateScalingDirectionActive = false;
        void UpdateScalingDirection()
        {
            if (UpdateScalingDirectionActive)
                return;
            try
            {
                UpdateScalingDirectionActive = true;

                var iconSize = ComboBoxItemIconSize;
                var padding = cbi_ScalingDirection.ImagePadding;
                // Each row must fit an icon plus the combo's top and bottom image padding.
                cbi_ScalingDirection.ItemHeight = iconSize.ToInt() + padding.Vertical;

                // Adds one item per enum value, with the value itself as Tag; the data methods
                // rely on that Tag to map between index and direction.
                var sms = Enum.GetValues(typeof(BitmapManagedComparerSensitivityDataGenerator_ScaledDifference.ScalingDirections)) as BitmapManagedComparerSensitivityDataGenerator_ScaledDifference.ScalingDirections[];
                sms.Iterate(smx => cbi_ScalingDirection.Items.Add(new ComboBoxImageItem
                {
                    Text = smx.DisplayName(),
                    Tag = smx,
                    Image = smx.ToIconBitmap(ComboBoxItemIconSize)
                }));
                cbi_ScalingDirection.DropDownWidthSetAllVisible();
            }
            finally
            {
                UpdateScalingDirectionActive = false;
            }
        }


        void UpdateReferenceIntialization()
        {
        }


        /// <summary>
        /// Ignored while the panel writes the parameter, so selection changes made during that
        /// write are not pushed back.
        /// </summary>
        private void cbi_ScalingDirection_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (UpdateDataToParameterActive)
                return;
            InvokeSmart(new EventHandler(UpdateDataToParameter));
        }

        private void Parameter_ReferenceIntializationInvoked(object sender, EventArgs e)
        {
            UpdateReferenceIntialization();
        }

        /// <summary>
        /// A change caused by this panel's own write is skipped; other changes refresh the combo
        /// through InvokeSmart.
        /// </summary>
        private void Parameter_DataModified(object sender, EventArgs e)
        {
            if (UpdateDataToParameterActive)
                return;
            InvokeSmart(new EventHandler(UpdateDataFromParameter));
        }

    }
}
