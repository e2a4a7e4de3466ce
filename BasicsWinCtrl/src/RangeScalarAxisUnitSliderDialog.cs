/*
 * Builds a dialog that places a range slider and an "auto assign range" checkbox in the input
 * panel, and raises OnAssign whenever a range should be applied. While auto assign is on, each
 * value entered on the slider raises OnAssign at once and the Apply button is disabled. OK and
 * Apply always raise OnAssign. Size changes of the panel or slider re-lay out the panel and then
 * refit the dialog height, with flags that stop each layout routine from re-entering through the
 * size events it causes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
	{
	/// <summary>
	/// Dialog hosting a range slider and an "auto assign range" checkbox; OnAssign fires on every
	/// entered value while auto assign is on, and also on Apply and OK.
	/// </summary>
	public class RangeScalarAxisUnitSliderDialog: InputDialog, IAxisUnitMode
		{
		public RangeScalarAxisUnitSliderDialog()
			: base((Control)new BaseControl{SizeAutoAdapt=true,Width=200},string.Empty,true)
			{
			RangeScalarAxisUnitSliderWinCtrl_=new RangeScalarAxisUnitSliderWinCtrl{SizeAutoAdapt=true};
			RangeScalarAxisUnitSliderWinCtrl_.SizeAutoAdapt=true;
			cb_AutoAssign=new System.Windows.Forms.CheckBox();
			cb_AutoAssign.AutoCheck=true;
			cb_AutoAssign.Text="auto assign range";
			// The field initializer has already set AutoAssign_ to true, so the box starts
			// checked. CheckedChanged is not yet subscribed, so no handler runs here.
			cb_AutoAssign.Checked=AutoAssign;
			bc_Panel=InputWinCtrl.ClientControl as BaseControl;
			bc_Panel.Controls_Add(cb_AutoAssign);
			bc_Panel.Controls_Add(RangeScalarAxisUnitSliderWinCtrl_);
			Text="Range Input";
			// Width is the larger of a fifth of the primary screen's working width and 4.5 times
			// the measured width of a ten-digit string. For example, a 1920-pixel work area gives
			// 384 unless that string measures wider than about 85 pixels.
			Size=SizeFromClientSize(new Size
				(
				(0.2f*Screen.PrimaryScreen.WorkingArea.Width).Max(4.5f*BaseControl.Graphics.MeasureString("1234567890",Font).Width).ToIntMax(),
				SizeFromClientSize(InputWinCtrl.SizeFromClientControlSize(RangeScalarAxisUnitSliderWinCtrl_.SizeUsed)).Height
				));
			// Height is fitted again on Load, once the input control can lay itself out.
			Load+=UpdateDialogHeight;
			AxisUnitModeChanged+=this_AxisUnitModeChanged;
			bc_Panel.SizeChanged+=bc_Panel_UpdateControl;
			cb_AutoAssign.CheckedChanged+=cb_AutoAssign_CheckedChanged;
			InputWinCtrl.ButtonApply_Click+=InputWinCtrl_ButtonApply_Click;
			InputWinCtrl.ButtonOK_Click+=this.InputWinCtrl_ButtonOK_Click;
			RangeScalarAxisUnitSliderWinCtrl_.SizeChanged+=RangeScalarAxisUnitSliderWinCtrl_SizeChanged;
			RangeScalarAxisUnitSliderWinCtrl_.ValueEntered+=RangeScalarAxisUnitSliderWinCtrl_ValueEntered;
			// Sets the Apply button from the initial AutoAssign. No handler can be attached to
			// OnAssign yet, so only the button changes.
			UpdateAutoAssign();
			}

		public AxisUnitModes AxisUnitMode
			{
			get => RangeScalarAxisUnitSliderWinCtrl_.AxisUnitMode;
			set => RangeScalarAxisUnitSliderWinCtrl_.AxisUnitMode=value;
			}

		public event EventHandler AxisUnitModeChanged
			{
			add => RangeScalarAxisUnitSliderWinCtrl_.AxisUnitModeChanged+=value;
			remove => RangeScalarAxisUnitSliderWinCtrl_.AxisUnitModeChanged-=value;
			}

		public RangeScalarAxisUnitSliderWinCtrl RangeScalarAxisUnitSliderWinCtrl => RangeScalarAxisUnitSliderWinCtrl_;

		public bool AutoAssign
			{
			get => AutoAssign_;
			set
				{
				// Returns early for an unchanged value, so neither the button update nor
				// AutoAssignChanged runs.
				if (AutoAssign_==value)
					return;
				AutoAssign_=value;
				UpdateAutoAssign();
				AutoAssignChanged?.Invoke(this,EventArgs.Empty);
				}
			}

		public EventHandler OnAssign;
		bool AutoAssign_ = true;
		bool UpdateDialogHeightActive = false; 
		/// <summary>
		/// The flag drops nested calls made while the input control updates and the height is set.
		/// </summary>
		void UpdateDialogHeight()
			{
			if (UpdateDialogHeightActive)
				return;
			UpdateDialogHeightActive=true;
			try
				{
				InputWinCtrl.UpdateControl();
				Height=SizeFromClientSize(InputWinCtrl.Size).Height;
				}
			finally
				{
				UpdateDialogHeightActive=false;
				}
			}
		void UpdateDialogHeight(object ss,EventArgs ee)
			{
			UpdateDialogHeight();
			}

		void UpdateAutoAssign()
			{
			InputWinCtrl.ButtonApply_Enabled=!AutoAssign;
			// Switching auto assign on applies the current slider value at once, without waiting
			// for a new entry.
			if (AutoAssign)
				OnAssign?.Invoke(this,EventArgs.Empty);
			}

		public event EventHandler AutoAssignChanged;

		bool bc_Panel_UpdateControl_Active = false;
		void bc_Panel_UpdateControl()
			{
			if (bc_Panel_UpdateControl_Active)
				return;
			bc_Panel_UpdateControl_Active=true;
			try
				{
				var ParentRectangle = bc_Panel.ClientRectangle;
				// RightCenter lies just past the panel's right edge and is where the checkbox is
				// parked when Apply is hidden.
				var RightCenter = new Point(ParentRectangle.Right+10,0);
				RangeScalarAxisUnitSliderWinCtrl.Size=ParentRectangle.Size;
				RangeScalarAxisUnitSliderWinCtrl.Location=ParentRectangle.TopLeft();
				int Off = RangeScalarAxisUnitSliderWinCtrl.Bottom;
				if (InputWinCtrl.ButtonApply_Visisble)
					{
					// Width is the text width plus the caret width plus 20 pixels. The checkbox is
					// then right-aligned directly below the slider.
					cb_AutoAssign.Size
						=new Size
							(
							BaseControl.Graphics.MeasureString(cb_AutoAssign.Text,cb_AutoAssign.Font).Width.ToIntMax() + System.Windows.Forms.SystemInformation.CaretWidth + 20,
							cb_AutoAssign.Height
							);
					cb_AutoAssign.Location=new Point
						(
						ParentRectangle.Right-cb_AutoAssign.Width,
						Off
						);
					Off=cb_AutoAssign.Bottom;
					}
				else
					cb_AutoAssign.Location=RightCenter;
				// The panel ends at the checkbox bottom when it is shown, otherwise at the slider
				// bottom. The resulting SizeChanged is ignored while the flag is set.
				bc_Panel.Height=Off-ParentRectangle.Top;
				}
			finally
				{
				bc_Panel_UpdateControl_Active=false;
				}
			}
		void bc_Panel_UpdateControl(object sender,EventArgs e)
			{
			bc_Panel_UpdateControl();
			}

		void this_AxisUnitModeChanged(object sender,EventArgs e)
			{
			UpdateDialogHeight();
			}

		void InputWinCtrl_ButtonOK_Click(object sender,EventArgs e)
			{
			OnAssign?.Invoke(this,EventArgs.Empty);
			}

		void InputWinCtrl_ButtonApply_Click(object sender,EventArgs e)
			{
			OnAssign?.Invoke(this,EventArgs.Empty);
			}

		BaseControl bc_Panel;

		private void RangeScalarAxisUnitSliderWinCtrl_ValueEntered(object sender,EventArgs e)
			{
			// Entered values only reach OnAssign in auto mode; otherwise the user must press Apply
			// or OK.
			if (AutoAssign)
				OnAssign?.Invoke(this,EventArgs.Empty);
			}

		private void cb_AutoAssign_CheckedChanged(object sender,EventArgs e)
			{
			AutoAssign=cb_AutoAssign.Checked;
			}

		private void RangeScalarAxisUnitSliderWinCtrl_SizeChanged(object sender,EventArgs e)
			{
			// Ignores the slider resize made by the panel layout itself, which would otherwise lay
			// out again and refit the height mid-layout.
			if (bc_Panel_UpdateControl_Active)
				return;
			bc_Panel_UpdateControl(sender,e);
			UpdateDialogHeight();
			}

		RangeScalarAxisUnitSliderWinCtrl RangeScalarAxisUnitSliderWinCtrl_;
		CheckBox cb_AutoAssign;
		}
	}
