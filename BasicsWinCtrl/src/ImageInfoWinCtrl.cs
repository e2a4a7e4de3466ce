/*
 * Shows and edits the metadata of one ImageInfo: pixel format, frame, resolution and physical
 * size, and for each of the R, G and B channels a name, a unit and a value range. The constructor
 * builds the child controls and wires their edit events to handlers that write straight back into
 * the assigned ImageInfo. It then assigns an empty ImageInfo so every field starts with a value.
 * Assigning ImageInfo stores the model, keeps a CloneSmart copy as ImageInfoOrg and runs
 * UpdateData, which fills the controls from the model; UpdateControl lays them out in rows and,
 * with SizeAutoAdapt, sets the height. Boolean Active flags keep UpdateControl, UpdateData,
 * UpdateUnitIdAvailable and SameRangeAllColorChannels from re-entering through the events they
 * raise, and the range context menus add reset and rescale items, the latter through one reused
 * dialog.
 */
using System.Drawing;
namespace BasicsWinCtrl
{
	#region Using directives

	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	using Basics;
	using Numerics;
	using Resources;

	#endregion

	//##############################################################################################

	//! \addtogroup Main
	//! @{
	//! \addtogroup WindowsControlGroup_BasicsWinCtrl
	//! @{

	/// <summary>
	/// Image info class with derived Windows Base Control.
	/// </summary>
	public class ImageInfoWinCtrl : BaseControl, IRecurSerializable
	{
		#region Construction

		/// <summary>
		/// Ctor.
		/// </summary>
		public ImageInfoWinCtrl()
			: this(false, null) {}

		/// <summary>
		/// Ctor.
		/// </summary>
		/// <param name="ShowRangeButton"></param>
		/// <param name="ClientControl"></param>
		public ImageInfoWinCtrl(bool ShowRangeButton, Control ClientControl)
		{
			// Help members.
			System.Drawing.Image HelpImage
				= Icons.PreDef.Undo.ToBitmap(ToolStripBarIconSize);

			// Left column.
			bt_ResetNameR = new ButtonWinCtrl
			{
				ImagePadding = ButtonImagePadding,
				PushButtonMode = true,
				Image = HelpImage
			};
			bt_ResetNameG = new ButtonWinCtrl
			{
				ImagePadding = ButtonImagePadding,
				PushButtonMode = true,
				Image = HelpImage
			};
			bt_ResetNameB = new ButtonWinCtrl
			{
				ImagePadding = ButtonImagePadding,
				PushButtonMode = true,
				Image = HelpImage
			};

			// Like the name reset buttons above, the unit reset buttons share the one Undo bitmap
			// and use push-button mode; the ShowResetButton setter later places them as label
			// counter controls of the unit rows.
			bt_ResetUnitIdR = new ButtonWinCtrl
			{
				ImagePadding = ButtonImagePadding,
				PushButtonMode = true,
				Image = HelpImage
			};
			bt_ResetUnitIdG = new ButtonWinCtrl
			{
				ImagePadding = ButtonImagePadding,
				PushButtonMode = true,
				Image = HelpImage
			};
			bt_ResetUnitIdB = new ButtonWinCtrl
			{
				ImagePadding = ButtonImagePadding,
				PushButtonMode = true,
				Image = HelpImage
			};

			// A second bitmap is made for the three range buttons, so they do not hold the same
			// image instance as the reset buttons; RangeButtonsAssign and RangeButtonsReset
			// replace it later.
			HelpImage
				= Icons.PreDef.Undo.ToBitmap(ToolStripBarIconSize);
			bt_RangeR = new ButtonWinCtrl
			{
				ImagePadding = ButtonImagePadding,
				PushButtonMode = true,
				Image = HelpImage
			};
			bt_RangeG = new ButtonWinCtrl
			{
				ImagePadding = ButtonImagePadding,
				PushButtonMode = true,
				Image = HelpImage
			};
			bt_RangeB = new ButtonWinCtrl
			{
				ImagePadding = ButtonImagePadding,
				PushButtonMode = true,
				Image = HelpImage
			};

			// The pixel format is display only; UpdateData fills it with the display name of the
			// model's PixelFormat.
			tb_PixelFormat = new TextBoxEnterWinCtrl();
			tb_PixelFormat.ReadOnly = true;
			lb_PixelFormat = new BaseControlLabelled(tb_PixelFormat);
			lb_PixelFormat.Label.Text = "pixel format";
			lb_PixelFormat.SizeAutoAdapt = true;

			rec_Frame = new RectangleWinCtrl {
				AlignmentPoint1 = ContentAlignment.TopLeft,
				AlignmentPoint2 = (ContentAlignment)(-1),
				SizeAutoAdapt = true,
				Text = "image frame",
			};
			// All four frame coordinates are read-only, and no handler here writes Frame back to
			// the model, so the frame only feeds the length and resolution arithmetic.
			rec_Frame.UnitNumberWinCtrlX1.ReadOnly = true;
			rec_Frame.UnitNumberWinCtrlX2.ReadOnly = true;
			rec_Frame.UnitNumberWinCtrlY1.ReadOnly = true;
			rec_Frame.UnitNumberWinCtrlY2.ReadOnly = true;

			// Width and height are editable; their handlers turn an entered length into a new
			// resolution for the unchanged frame size.
			un_LengthX = new UnitNumberWinCtrl
			{
				UnitId = UnitId.Length,
				ReadOnly = false,
				LabelText = "image width",
				SizeAutoAdapt = true,
				ValueRange = RangeScalar.Zero2PosInf
			};
			un_LengthY = new UnitNumberWinCtrl
			{
				UnitId = UnitId.Length,
				ReadOnly = false,
				LabelText = "image height",
				SizeAutoAdapt = true,
				ValueRange = RangeScalar.Zero2PosInf
			};

			// Resolution starts read-only; ResolutionReadOnly can make both fields editable, and
			// their entries then go through un_Resolution_ValueEntered.
			un_ResolutionX = new UnitNumberWinCtrl
			{
				UnitId = UnitId.Resolution,
				ReadOnly = true,
				LabelText = "resolution X",
				SizeAutoAdapt = true,
				ValueRange = RangeScalar.Zero2PosInf
			};
			un_ResolutionY = new UnitNumberWinCtrl
			{
				UnitId = UnitId.Resolution,
				ReadOnly = true,
				LabelText = "resolution Y",
				SizeAutoAdapt = true,
				ValueRange = RangeScalar.Zero2PosInf
			};

			// The Tag carries the channel, so the shared cb_UnitId_SelectedIndexChanged handler
			// can tell which channel a combo box edits.
			cb_UnitIdR = new ComboBox();
			cb_UnitIdR.DropDownStyle = ComboBoxStyle.DropDownList;
			cb_UnitIdR.Tag = ColorChannel.R;
			lb_UnitIdR = new BaseControlLabelled(cb_UnitIdR);
			lb_UnitIdR.SizeAutoAdapt = true;
			lb_UnitIdR.Label.Text = ColorChannel.R.DisplayName().ToLower() + txt_Unit;
			lb_UnitIdR.LabelCounterWinCtrl_AssignLabelHeight = false;
			lb_UnitIdR.LabelCounterWinCtrl_dY = 0;
			//
			cb_UnitIdG = new ComboBox();
			cb_UnitIdG.DropDownStyle = ComboBoxStyle.DropDownList;
			cb_UnitIdG.Tag = ColorChannel.G;
			lb_UnitIdG = new BaseControlLabelled(cb_UnitIdG);
			lb_UnitIdG.SizeAutoAdapt = true;
			lb_UnitIdG.Label.Text = ColorChannel.G.DisplayName().ToLower() + txt_Unit;
			lb_UnitIdG.LabelCounterWinCtrl_AssignLabelHeight = false;
			lb_UnitIdG.LabelCounterWinCtrl_dY = 0;
			//
			cb_UnitIdB = new ComboBox();
			cb_UnitIdB.DropDownStyle = ComboBoxStyle.DropDownList;
			cb_UnitIdB.Tag = ColorChannel.B;
			lb_UnitIdB = new BaseControlLabelled(cb_UnitIdB);
			lb_UnitIdB.SizeAutoAdapt = true;
			lb_UnitIdB.Label.Text = ColorChannel.B.DisplayName().ToLower() + txt_Unit;
			lb_UnitIdB.LabelCounterWinCtrl_AssignLabelHeight = false;
			lb_UnitIdB.LabelCounterWinCtrl_dY = 0;
			//
			cb_UnitId = new ArrayOfAnyType<ColorChannel, ComboBox>();
			cb_UnitId[ColorChannel.R] = cb_UnitIdR;
			cb_UnitId[ColorChannel.G] = cb_UnitIdG;
			cb_UnitId[ColorChannel.B] = cb_UnitIdB;

			// The three range controls share one ValueEntered handler, which tells them apart by
			// their inner UnitNumberArrayWinCtrl.
			rs_RangeR = new RangeScalarWinCtrl();
			rs_RangeR.SizeAutoAdapt = true;
			rs_RangeR.LabelText = ColorChannel.R.DisplayName().ToLower() + txt_Range;
			rs_RangeR.UnitNumberArrayWinCtrl.BaseControlLabelled
				.LabelCounterWinCtrl_AssignLabelHeight = false;
			rs_RangeR.UnitNumberArrayWinCtrl.BaseControlLabelled.LabelCounterWinCtrl_dY = 0;
			rs_RangeR.UnitNumberArrayWinCtrl.BaseControlLabelled
				.LabelCounterWinCtrl_Hide = false;
			//
			rs_RangeG = new RangeScalarWinCtrl();
			rs_RangeG.SizeAutoAdapt = true;
			rs_RangeG.LabelText = ColorChannel.G.DisplayName().ToLower() + txt_Range;
			rs_RangeG.UnitNumberArrayWinCtrl.BaseControlLabelled
				.LabelCounterWinCtrl_AssignLabelHeight = false;
			rs_RangeG.UnitNumberArrayWinCtrl.BaseControlLabelled.LabelCounterWinCtrl_dY = 0;
			rs_RangeG.UnitNumberArrayWinCtrl.BaseControlLabelled
				.LabelCounterWinCtrl_Hide = false;
			//
			rs_RangeB = new RangeScalarWinCtrl();
			rs_RangeB.SizeAutoAdapt = true;
			rs_RangeB.LabelText = ColorChannel.B.DisplayName().ToLower() + txt_Range;
			rs_RangeB.UnitNumberArrayWinCtrl.BaseControlLabelled
				.LabelCounterWinCtrl_AssignLabelHeight = false;
			rs_RangeB.UnitNumberArrayWinCtrl.BaseControlLabelled.LabelCounterWinCtrl_dY = 0;
			rs_RangeB.UnitNumberArrayWinCtrl.BaseControlLabelled
				.LabelCounterWinCtrl_Hide = false;
			//
			rs_Range = new ArrayOfAnyType<ColorChannel, RangeScalarWinCtrl>();
			rs_Range[ColorChannel.R] = rs_RangeR;
			rs_Range[ColorChannel.G] = rs_RangeG;
			rs_Range[ColorChannel.B] = rs_RangeB;

			// Right column.
			tb_NameR = new TextBoxEnterWinCtrl();
			// Name text boxes write to the model only from their TextEntered handlers.
			lb_NameR = new BaseControlLabelled(tb_NameR);
			lb_NameR.SizeAutoAdapt = true;
			lb_NameR.Label.Text = ColorChannel.R.DisplayName().ToLower() + txt_Name;
			lb_NameR.LabelCounterWinCtrl_AssignLabelHeight = false;
			lb_NameR.LabelCounterWinCtrl_dY = 0;
			//
			tb_NameG = new TextBoxEnterWinCtrl();
			lb_NameG = new BaseControlLabelled(tb_NameG);
			lb_NameG.SizeAutoAdapt = true;
			lb_NameG.Label.Text = ColorChannel.G.DisplayName().ToLower() + txt_Name;
			lb_NameG.LabelCounterWinCtrl_AssignLabelHeight = false;
			lb_NameG.LabelCounterWinCtrl_dY = 0;
			//
			tb_NameB = new TextBoxEnterWinCtrl();
			lb_NameB = new BaseControlLabelled(tb_NameB);
			lb_NameB.SizeAutoAdapt = true;
			lb_NameB.Label.Text = ColorChannel.B.DisplayName().ToLower() + txt_Name;
			lb_NameB.LabelCounterWinCtrl_AssignLabelHeight = false;
			lb_NameB.LabelCounterWinCtrl_dY = 0;
			//
			blank_Name = new Control();
			// Empty placeholder controls stand in for hidden reset buttons; UpdateControl gives
			// them the button size so the row keeps its width.
			blank_UnitId = new Control();

			cb_SameRange = new CheckBox {Text = "Same range for all channels"};

			// Assemble controls.
			Controls_Add(lb_PixelFormat);
			Controls_Add(rec_Frame);
			Controls_Add(un_ResolutionX);
			Controls_Add(un_ResolutionY);
			Controls_Add(un_LengthX);
			Controls_Add(un_LengthY);
			Controls_Add(lb_UnitIdR);
			Controls_Add(lb_UnitIdG);
			Controls_Add(lb_UnitIdB);
			Controls_Add(rs_RangeR);
			Controls_Add(rs_RangeG);
			Controls_Add(rs_RangeB);
			Controls_Add(lb_NameR);
			Controls_Add(lb_NameG);
			Controls_Add(lb_NameB);
			Controls.Add(cb_SameRange);

			// Event handlers.
			Load += UpdateControl;
			// Layout is recomputed on load and on every resize.
			SizeChanged += UpdateControl;
			rs_RangeR.ValueEntered += rs_Range_ValueEntered;
			rs_RangeG.ValueEntered += rs_Range_ValueEntered;
			rs_RangeB.ValueEntered += rs_Range_ValueEntered;
			un_ResolutionX.ValueEntered += un_Resolution_ValueEntered;
			un_ResolutionY.ValueEntered += un_Resolution_ValueEntered;
			un_LengthX.ValueEntered += un_LengthX_ValueEntered;
			un_LengthY.ValueEntered += un_LengthY_ValueEntered;
			cb_UnitIdR.SelectedIndexChanged += cb_UnitId_SelectedIndexChanged;
			cb_UnitIdG.SelectedIndexChanged += cb_UnitId_SelectedIndexChanged;
			cb_UnitIdB.SelectedIndexChanged += cb_UnitId_SelectedIndexChanged;
			tb_NameR.TextEntered += tb_NameR_TextEntered;
			tb_NameG.TextEntered += tb_NameG_TextEntered;
			tb_NameB.TextEntered += tb_NameB_TextEntered;
			bt_ResetNameR.Click += bt_ResetName_Click;
			bt_ResetNameG.Click += bt_ResetName_Click;
			bt_ResetNameB.Click += bt_ResetName_Click;
			bt_ResetUnitIdR.Click += bt_ResetUnitId_Click;
			bt_ResetUnitIdG.Click += bt_ResetUnitId_Click;
			bt_ResetUnitIdB.Click += bt_ResetUnitId_Click;
			cb_SameRange.CheckedChanged += cb_SameRange_CheckedChanged;
			rs_RangeR.ContextMenuStrip_Opening += rs_RangeR_ContextMenuStrip_Opening;
			rs_RangeG.ContextMenuStrip_Opening += rs_RangeG_ContextMenuStrip_Opening;
			rs_RangeB.ContextMenuStrip_Opening += rs_RangeB_ContextMenuStrip_Opening;

			// Value assignments.
			SizeAutoAdapt = true;
			// Null makes the setter create an empty ImageInfo, set ImageInfoOrg and fill the
			// controls; this has to come before anything that reads ImageInfo or ImageInfoOrg,
			// such as UpdateUnitIdAvailable.
			ImageInfo = null;
			// ShowResetButton_ starts as false, so this assigns true. That runs the setter, which
			// installs the reset buttons as label counter controls of the name and unit rows. The
			// next line then installs the placeholders while no reset target is assigned.
			ShowResetButton = !ShowResetButton;
			ShowResetButton = ImageInfoReset_ != null;
			// The ShowRangeButton setter runs its body only when false is passed, because the
			// field starts as true.
			this.ShowRangeButton = ShowRangeButton;
			// The ClientControl setter calls UpdateControl even before Load, so a client control
			// passed here is already given space.
			this.ClientControl = ClientControl;

			// Tool tip.
			UpdateToolTipTextAndLabel();
		}

		#endregion

		#region Serialization

		/// <summary>
		/// Collects all data required for de-serialization in <paramref name="info"/>.
		/// </summary>
		/// <param name="prefix">Prefix to data name to guarantee unique names
		/// if <see cref="GetObjectData(string,ISerializationInfo,IStreamingContext)"/> is invoked multiple times
		/// for the serialization of one object.</param>
		/// <param name="info">Serialization information.</param>
		/// <param name="context">Serialization context.</param>
		public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			// Add one more separator for readability.
			prefix += "_";

			// Help data.
			rs_RangeR.GetObjectData(prefix + 1, info, context);
			// Each part is stored under the prefix plus a fixed number: ranges 1 to 3, resolutions
			// 4 and 5, frame 6. Example: prefix 'a' gives keys 'a_1' to 'a_6'. SetObjectData must
			// read the same numbers.
			rs_RangeG.GetObjectData(prefix + 2, info, context);
			rs_RangeB.GetObjectData(prefix + 3, info, context);
			un_ResolutionX.GetObjectData(prefix + 4, info, context);
			un_ResolutionY.GetObjectData(prefix + 5, info, context);
			rec_Frame.GetObjectData(prefix + 6, info, context);
			// The available unit list is stored under key 20. Names, units and the ImageInfo
			// itself are not part of the stored data.
			info.AddValue(prefix + 20, UnitIdAvailable_);
		}

		/// <summary>
		/// Resets object to state in <paramref name="info"/>.
		/// </summary>
		/// <param name="prefix">Prefix to data name to guarantee unique names
		/// if <see cref="SetObjectData(string,ISerializationInfo,IStreamingContext)"/> is invoked multiple times
		/// for the serialization of one object.</param>
		/// <param name="info">Serialization information.</param>
		/// <param name="context">Serialization context.</param>
		public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			// Add one more separator for readability.
			prefix += "_";

			// Help data.
			rs_RangeR.SetObjectData(prefix + 1, info, context);
			// These keys must match the numbering in GetObjectData; each sub-control restores its
			// own state from its key prefix.
			rs_RangeG.SetObjectData(prefix + 2, info, context);
			rs_RangeB.SetObjectData(prefix + 3, info, context);
			un_ResolutionX.SetObjectData(prefix + 4, info, context);
			un_ResolutionY.SetObjectData(prefix + 5, info, context);
			rec_Frame.SetObjectData(prefix + 6, info, context);

			// The array goes to the field directly and bypasses the UnitIdAvailable setter, so the
			// combo boxes are not rebuilt and UnitIdAvailableChanged is not raised; a stored value
			// of another type yields null through the as cast.
			UnitIdAvailable_ = info.GetValue(prefix + 20, typeof(IUnitId[])) as IUnitId[];
		}

		#endregion

		#region Properties

		/// <summary>
		/// Image info that is display in the image info window.
		/// </summary>
		public ImageInfo ImageInfo
		{
			get { return ImageInfo_; }
			set
			{
				// Null is replaced by an empty ImageInfo, so after the first assignment UpdateData
				// and the handlers can read ImageInfo without null checks.
				if (value == null)
					value = new ImageInfo();
				// Unsubscribing from the previous model keeps its later edits from raising
				// ImageInfoDataModified here.
				if (ImageInfo_ != null)
					ImageInfo_.DataModified -= ImageInfo_DataModified;
				ImageInfo_ = value;
				// ImageInfoOrg holds the CloneSmart result of the assigned value;
				// UpdateUnitIdAvailable and the unit lookups take each channel's original unit
				// from it.
				ImageInfoOrg = value.CloneSmart();
				// A new model drops any reset target, and through the ImageInfoReset setter this
				// hides the reset buttons, so callers assign ImageInfoReset after ImageInfo.
				ImageInfoReset = null;
				if (ImageInfo_ != null)
					ImageInfo_.DataModified += ImageInfo_DataModified;
				// The controls are filled from the new model before either event is raised, so
				// listeners already see the updated controls.
				UpdateData();
				if (ImageInfoDataModified != null)
					ImageInfoDataModified(this, EventArgs.Empty);
				if (ImageInfoChanged != null)
					ImageInfoChanged(this, EventArgs.Empty);
			}
		}
		private ImageInfo ImageInfo_;

		/// <summary>
		/// Model edits are forwarded with this control as sender, so listeners need not track which
		/// ImageInfo is current.
		/// </summary>
		private void ImageInfo_DataModified(object sender, EventArgs e)
		{
			if (ImageInfoDataModified != null)
				ImageInfoDataModified(this, e);
		}

		/// <summary>
		/// Signals changes of <see cref="BasicsWinCtrl.ImageInfoWinCtrl.ImageInfo"/>.
		/// </summary>
		public event EventHandler ImageInfoChanged = null;

		/// <summary>
		/// Triggered by data modification in <see cref="ImageInfo"/>.
		/// </summary>
		public event EventHandler ImageInfoDataModified = null;

		/// <summary>
		/// Image information value that is used in case of resets.
		/// </summary>
		public ImageInfo ImageInfoReset
		{
			get { return ImageInfoReset_; }
			set
			{
				// Reset buttons are shown exactly when a reset target exists, and the tool tips
				// are rebuilt so they name the reset values.
				ImageInfoReset_ = value;
				ShowResetButton = ImageInfoReset_ != null;
				UpdateToolTipTextAndLabel();
				if (ImageInfoResetChanged != null)
					ImageInfoResetChanged(this, EventArgs.Empty);
			}
		}
		private ImageInfo ImageInfoReset_ = null;

		/// <summary>
		/// Signals changes of <see cref="ImageInfoReset"/>.
		/// </summary>
		public event EventHandler ImageInfoResetChanged = null;

		/// <summary>
		/// Resets <see cref="ImageInfo"/> to <see cref="ImageInfoReset"/>.
		/// </summary>
		public void Reset()
		{
			// State is copied between ImageInfo_ and ImageInfoReset by the recursive serialization
			// copy; UpdateData then refreshes every control from the model.
			RecurSerializable.Copy(ImageInfo_, ImageInfoReset);
			UpdateData();
		}

		/// <summary>
		/// Display <see cref="ImageInfoReset"/> buttons.
		/// </summary>
		bool ShowResetButton { get { return ShowResetButton_; }
			set
			{
				// An equal value returns early, which is why the constructor first toggles the
				// flag to force this body to run.
				if (ShowResetButton_ == value)
					return;
				ShowResetButton_ = value;
				if (ShowResetButton_)
				{
					// Each reset button becomes the counter control at the end of its name or unit
					// label.
					lb_NameR.LabelCounterControl = bt_ResetNameR;
					lb_NameG.LabelCounterControl = bt_ResetNameG;
					lb_NameB.LabelCounterControl = bt_ResetNameB;
					lb_UnitIdR.LabelCounterControl = bt_ResetUnitIdR;
					lb_UnitIdG.LabelCounterControl = bt_ResetUnitIdG;
					lb_UnitIdB.LabelCounterControl = bt_ResetUnitIdB;
				}
				else
				{
					// Without reset buttons only the R name and unit rows keep a placeholder of
					// button size; the G and B rows get no counter control.
					lb_NameR.LabelCounterControl = blank_Name;
					lb_NameG.LabelCounterControl = null;
					lb_NameB.LabelCounterControl = null;
					lb_UnitIdR.LabelCounterControl = blank_UnitId;
					lb_UnitIdG.LabelCounterControl = null;
					lb_UnitIdB.LabelCounterControl = null;
				}
				// Layout is recomputed here only after Load; before that, the Load handler does
				// it.
				if (Loaded)
					UpdateControl();
			}
		}
		private bool ShowResetButton_ = false;

		/// <summary>
		/// Display <see cref="RangeButtonR"/>, <see cref="RangeButtonG"/> and <see cref="RangeButtonB"/> buttons.
		/// </summary>
		public bool ShowRangeButton { get { return ShowRangeButton_; }
			set
			{
				if (ShowRangeButton_ == value)
					return;
				ShowRangeButton_ = value;
				// Range button visibility is switched through the hide flag on the label counter
				// of each range control's inner labelled control.
				rs_RangeR.UnitNumberArrayWinCtrl.BaseControlLabelled
					.LabelCounterWinCtrl_Hide = !ShowRangeButton_;
				rs_RangeG.UnitNumberArrayWinCtrl.BaseControlLabelled
					.LabelCounterWinCtrl_Hide = !ShowRangeButton_;
				rs_RangeB.UnitNumberArrayWinCtrl.BaseControlLabelled
					.LabelCounterWinCtrl_Hide = !ShowRangeButton_;
				if (Loaded)
					UpdateControl();
			}
		}
		/// <summary>
		/// Because this starts as true, the constructor's assignment changes anything only when
		/// false is passed.
		/// </summary>
		private bool ShowRangeButton_ = true;

		/// <summary>
		/// Unit IDs that are available for selection.
		/// Service code does not check if value of <see cref="ImageInfo"/> contains unit not in
		/// this array.
		/// </summary>
		public IUnitId[] UnitIdAvailable
		{
			get { return UnitIdAvailable_; }
			set
			{
				// Null becomes an empty array; with UnitIdAddCurrent set, each combo box then
				// lists only the inserted original unit of its channel.
				if (value == null)
					value = new IUnitId[] { };
				UnitIdAvailable_ = value;
				UpdateUnitIdAvailable();
				if (UnitIdAvailableChanged != null)
					UnitIdAvailableChanged(this, EventArgs.Empty);	
			}
		}
		private IUnitId[] UnitIdAvailable_ = new IUnitId[] { };

		/// <summary>
		/// Signals change of <see cref="UnitIdAvailable"/>.
		/// </summary>
		public event EventHandler UnitIdAvailableChanged = null;

		/// <summary>
		/// Indicates if currently selected unit is added to the list of available units, even it is not in list.
		/// </summary>
		private bool UnitIdAddCurrent = true;

		/// <summary>
		/// Indicates if #ImageInfo#Range shall be identical for all color channels.
		/// </summary>
		public bool SameRangeAllColorChannels
		{
			get { return SameRangeAllColorChannels_; }
			set
			{
				// The Active flag blocks re-entry: setting cb_SameRange.Checked raises
				// CheckedChanged, and its handler would otherwise call this setter again.
				if (SameRangeAllColorChannels_ == value || SameRangeAllColorChannelsActive)
					return;
				SameRangeAllColorChannelsActive = true;
				try {
					SameRangeAllColorChannels_ = value;
					cb_SameRange.Checked = SameRangeAllColorChannels_;
					// Switching on copies R's range and unit to G and B by replaying R's edit
					// handlers, which now see the flag set and pass the values on to the other
					// channels.
					if (SameRangeAllColorChannels_)
					{
						rs_Range_ValueEntered(rs_RangeR.UnitNumberArrayWinCtrl, EventArgs.Empty);
						cb_UnitId_SelectedIndexChanged(cb_UnitIdR, EventArgs.Empty);
					}
					// The relayout shows either one full-width unit and range row or three
					// columns, and the labels drop the channel name in same-range mode.
					UpdateControl();
					UpdateToolTipTextAndLabel();
					if (SameRangeAllColorChannelsChanged != null)
						SameRangeAllColorChannelsChanged(this, EventArgs.Empty);
				}
				catch (Exception e)
				{
					// Failures go to ExceptionRequest instead of propagating; the finally block
					// still clears the Active flag.
					ExceptionRequest(this.GetType().Name + ".SameRangeAllColorChannels: "
						+ "Exception assigning flag = " + value + ".", e);
				}
				finally {
					SameRangeAllColorChannelsActive = false;
				}
			}
		}
		bool SameRangeAllColorChannels_ = false;
		bool SameRangeAllColorChannelsActive = false;

		/// <summary>
		/// Signals changes of <see cref="SameRangeAllColorChannels"/>.
		/// </summary>
		public event EventHandler SameRangeAllColorChannelsChanged;

		/// <summary>
		/// Indicates if resolution values are read-only.
		/// </summary>
		public bool ResolutionReadOnly
		{
			get { return un_ResolutionX.ReadOnly && un_ResolutionY.ReadOnly; }
			set
			{
				// Changed holds the previous combined state, which is true only if both fields
				// were read-only, and the event fires only when that differs from the new value.
				// Example: with X read-only and Y editable it reads false, so assigning false
				// makes X editable without raising the event.
				bool Changed = ResolutionReadOnly;
				un_ResolutionX.ReadOnly = value;
				un_ResolutionY.ReadOnly = value;
				if (Changed == value)
					return;
				if (ResolutionReadOnlyChanged != null)
					ResolutionReadOnlyChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Signals changes of <see cref="ResolutionReadOnly"/>.
		/// </summary>
		public event EventHandler ResolutionReadOnlyChanged;

		#region Dialog.

		/// <summary>
		/// Helper class for scaling dialog.
		/// </summary>
		class RangeColumnRescaleDialog : InputDialog
		{
			/// <summary>
			/// Ctor.
			/// </summary>
			public RangeColumnRescaleDialog(IUnitId UnitIdTarget) :
				base(new RangeScalarRescaleWinCtrl { SizeAutoAdapt = true }, "Enter two values pairs to map the '"
					+ UnitIdTarget.Name + "' range.")
			{
				// The base dialog wraps the rescale control in an InputWinCtrl, so the control is
				// fetched back through that wrapper's ClientControl.
				RangeScalarRescaleWinCtrl_ = (ClientControl as InputWinCtrl).ClientControl as RangeScalarRescaleWinCtrl;
				// This default value name is overwritten with the channel name each time the scale
				// menu item opens the dialog.
				RangeScalarRescaleWinCtrl_.ValueName = "dose";
				UnitId = UnitIdTarget;
				// Apply and Reset are shown; the scale menu item wires Apply and OK to map the
				// range, and Cancel and Reset to restore it.
				InputWinCtrl.ButtonApply_Visisble = true;
				InputWinCtrl.ButtonReset_Visisble = true;
				Icon = Icons.PreDef.Rescale;
			}

			/// <summary>
			/// For external access.
			/// </summary>
			public RangeScalarRescaleWinCtrl RangeScalarRescaleWinCtrl
			{
				get { return RangeScalarRescaleWinCtrl_; }
			}

			/// <summary>
			/// Target unit.
			/// </summary>
			public IUnitId UnitId
			{
				get { return RangeScalarRescaleWinCtrl_.UnitId; }
				set { RangeScalarRescaleWinCtrl_.UnitId = value; }
			}

			/// <summary>
			/// Scales <paramref name="Range"/> according to inputs.
			/// </summary>
			/// <param name="Range"></param>
			/// <returns></returns>
			public IRangeScalar RangeTo(IRangeScalar Range)
			{
				// The range is mapped through the conversion function the rescale control builds
				// from its entered value pairs.
				return Range.Map(RangeScalarRescaleWinCtrl_.ConversionFct.Fct);
			}

			RangeScalarRescaleWinCtrl RangeScalarRescaleWinCtrl_;
		}
		
		/// <summary>
		/// The dialog is created on first use and then reused, so value pairs entered once are kept
		/// for the next opening.
		/// </summary>
		RangeColumnRescaleDialog RangeRescaleDialog_;
		RangeColumnRescaleDialog RangeRescaleDialog(IUnitId UnitIdTarget)
		{
			// The start pairs 0 to 0 and 1 to 1 each pair a value with itself and are set only at
			// creation.
			if (RangeRescaleDialog_ == null)
			{
				RangeRescaleDialog_ = new RangeColumnRescaleDialog(UnitIdTarget);
				RangeRescaleDialog_.RangeScalarRescaleWinCtrl.From1 = 0;
				RangeRescaleDialog_.RangeScalarRescaleWinCtrl.To1 = 0;
				RangeRescaleDialog_.RangeScalarRescaleWinCtrl.From2 = 1;
				RangeRescaleDialog_.RangeScalarRescaleWinCtrl.To2 = 1;
			}
			// Each call retargets the unit, copies from this control and centres the dialog on it.
			RangeRescaleDialog_.UnitId = UnitIdTarget;
			RangeRescaleDialog_.CopyFrom(this);
			RangeRescaleDialog_.CenterToControl(this);
			return RangeRescaleDialog_;
		}
		#endregion

		/// <summary>
		/// Assigns icons to range buttons and makes the buttons visible.
		/// If ShowRangeButtons = false in construction and #Range### are set to PreDef.Empty when ShowRangeButton is set to false,
		/// the central position range buttons will actually not appear.
		/// </summary>
		/// <param name="RangeIconR"></param>
		/// <param name="RangeIconG"></param>
		/// <param name="RangeIconB"></param>
		public void RangeButtonsAssign(Icon RangeIconR, Icon RangeIconG, Icon RangeIconB)
		{
			// Icons are converted to bitmaps of the toolbar icon size before the Image overload
			// applies them.
			RangeButtonsAssign(RangeIconR.ToBitmap(ToolStripBarIconSize),
				RangeIconG.ToBitmap(ToolStripBarIconSize),
				RangeIconB.ToBitmap(ToolStripBarIconSize));
		}

		/// <summary>
		/// Assigns icons to range buttons and makes the buttons visible.
		/// If ShowRangeButtons = false in construction and #Range### are set to PreDef.Empty when ShowRangeButton is set to false,
		/// the central position range buttons will actually not appear.
		/// </summary>
		/// <param name="RangeIconR"></param>
		/// <param name="RangeIconG"></param>
		/// <param name="RangeIconB"></param>
		public void RangeButtonsAssign(Image RangeIconR, Image RangeIconG, Image RangeIconB)
		{
			bt_RangeR.Image = RangeIconR;
			bt_RangeG.Image = RangeIconG;
			bt_RangeB.Image = RangeIconB;
			// If the buttons were hidden, the ShowRangeButton setter does the relayout; otherwise
			// the new images only need UpdateControl.
			if (!ShowRangeButton)
				ShowRangeButton = true;
			else
				UpdateControl();
		}

		/// <summary>
		/// Hides data range buttons.
		/// </summary>
		public void RangeButtonsReset()
		{
			// 2024-01-23:
			// We have to assign some dummy image, otherwise the button might have a size
			// of zero for a long time, even restoring dialog, raising Invalid parameter
			// exception.
			System.Drawing.Image HelpImage
				= Icons.PreDef.Empty.ToBitmap(ToolStripBarIconSize);
			bt_RangeR.Image = HelpImage;
			bt_RangeG.Image = HelpImage;
			bt_RangeB.Image = HelpImage;
			// This mirrors RangeButtonsAssign: hiding through the setter relayouts, and an already
			// hidden state relayouts directly.
			if (ShowRangeButton)
				ShowRangeButton = false;
			else
				UpdateControl();
		}

		/// <summary>
		/// Access to data range button for color channel R.
		/// </summary>
		public ButtonWinCtrl RangeButtonR
		{
			get { return bt_RangeR; }
		}

		/// <summary>
		/// Access to data range button for color channel G.
		/// </summary>
		public ButtonWinCtrl RangeButtonG
		{
			get { return bt_RangeG; }
		}

		/// <summary>
		/// Access to data range button for color channel B.
		/// </summary>
		public ButtonWinCtrl RangeButtonB
		{
			get { return bt_RangeB; }
		}

		/// <summary>
		/// Outside control on right hand side of color frame.
		/// UpdateControl() might change Size and Location of this control.
		/// Code does nothing with this control.
		/// </summary>
		public Control ClientControl
		{
			get { return ClientControl_; }
			set
			{
				// The same control returns early; otherwise the old one is removed before the new
				// one is added, and layout runs at once so the client takes the space below the
				// check box.
				if (ClientControl_ == value)
					return;
				if (ClientControl_ != null)
					Controls_Remove(ClientControl_);
				ClientControl_ = value;
				if (ClientControl_ != null)
					Controls_Add(ClientControl_);
				UpdateControl();
				if (ClientControlChanged != null)
					ClientControlChanged(this, EventArgs.Empty);
			}
		}
		private Control ClientControl_ = null;

		/// <summary>
		/// Signals changes of <see cref="ClientControl"/>.
		/// </summary>
		public event EventHandler ClientControlChanged = null;

		#endregion

		#region Controls
		private TextBox tb_PixelFormat;
		private BaseControlLabelled lb_PixelFormat;

		private RectangleWinCtrl rec_Frame;
		private UnitNumberWinCtrl un_ResolutionX;
		private UnitNumberWinCtrl un_ResolutionY;

		private UnitNumberWinCtrl un_LengthX;
		private UnitNumberWinCtrl un_LengthY;

		private ComboBox cb_UnitIdR;
		private ComboBox cb_UnitIdG;
		private ComboBox cb_UnitIdB;
		private BaseControlLabelled lb_UnitIdR;
		private BaseControlLabelled lb_UnitIdG;
		private BaseControlLabelled lb_UnitIdB;

		private RangeScalarWinCtrl rs_RangeR;
		private RangeScalarWinCtrl rs_RangeG;
		private RangeScalarWinCtrl rs_RangeB;

		private TextBoxEnterWinCtrl tb_NameR;
		private TextBoxEnterWinCtrl tb_NameG;
		private TextBoxEnterWinCtrl tb_NameB;
		private BaseControlLabelled lb_NameR;
		private BaseControlLabelled lb_NameG;
		private BaseControlLabelled lb_NameB;

		/// <summary>
		/// These suffixes follow the lower-cased channel display name in the row labels; in
		/// same-range mode UpdateToolTipTextAndLabel uses them alone.
		/// </summary>
		private const string txt_Name = " channel name";
		private const string txt_Unit = " channel unit";
		private const string txt_Range = " channel range";

		private ButtonWinCtrl bt_ResetNameR;
		private ButtonWinCtrl bt_ResetNameG;
		private ButtonWinCtrl bt_ResetNameB;
		private ButtonWinCtrl bt_ResetUnitIdR;
		private ButtonWinCtrl bt_ResetUnitIdG;
		private ButtonWinCtrl bt_ResetUnitIdB;

		private ButtonWinCtrl bt_RangeR;
		private ButtonWinCtrl bt_RangeG;
		private ButtonWinCtrl bt_RangeB;

		private CheckBox cb_SameRange;

		private Control blank_Name;
		private Control blank_UnitId;

		// Does not get assiged in ImageInfo. Needed for context menu entry.
		ImageInfo ImageInfoOrg;
		#endregion

		#region Implementation

		private ArrayOfAnyType<ColorChannel, RangeScalarWinCtrl> rs_Range;
		private ArrayOfAnyType<ColorChannel, ComboBox> cb_UnitId;

		/// <summary>
		/// Updates controls.
		/// </summary>
		void UpdateControl()
		{
			// The Active flag stops nested layout passes, for example when setting Height raises
			// SizeChanged, which calls UpdateControl again.
			if (UpdateControlActive)
				return;
			UpdateControlActive = true;
			SuspendLayout();
			try {
				// Local variables.
				Point pt0 = new System.Drawing.Point(ClientRectangle.Right + 10, 0);
				// W_LL is the width of each of two columns with one dX gap, and W_RR the width of
				// each of three columns with two gaps. Example: a width of 400 with dX 10 gives
				// W_LL = 195 and W_RR = 126.
				int W_LL = (ClientRectangle.Width - dX) / 2;
				int W_RR = (ClientRectangle.Width - 2 * dX) / 3;
				// The height of 10 is only a starting value; each row advances y by the Bottom the
				// control reports after sizing, so auto-adapting controls set their own height.
				int H_Control = 10;
				Size szLL = new Size(W_LL, H_Control);
				Size szRR = new Size(W_RR, H_Control);
				int y = ClientRectangle.Top;

				// Button sizes.
				Size szButton = ToolStripBarIconSize.ToSize().Inflate(ButtonImagePadding);
				// Reset buttons, range buttons and placeholders all get the toolbar icon size
				// grown by the button padding, so a placeholder reserves the same width as a
				// button.
				bt_ResetNameR.Size = szButton;
				bt_ResetNameG.Size = szButton;
				bt_ResetNameB.Size = szButton;
				bt_ResetUnitIdR.Size = szButton;
				bt_ResetUnitIdG.Size = szButton;
				bt_ResetUnitIdB.Size = szButton;
				bt_RangeR.Size = szButton;
				bt_RangeG.Size = szButton;
				bt_RangeB.Size = szButton;
				blank_Name.Size = szButton;
				blank_UnitId.Size = szButton;

				// Rows.
				lb_PixelFormat.Size = new System.Drawing.Size(ClientRectangle.Width, H_Control);
				tb_PixelFormat.Location = new Point(ClientRectangle.Left, y);
				y = lb_PixelFormat.Bottom + dY;

				// Frame.
				rec_Frame.Size = new System.Drawing.Size(2 * W_LL + dX, H_Control);
				// The frame, sized above to span both columns and their gap (2 * 195 + 10 = 400 in
				// the example), starts at the left edge.
				rec_Frame.Location = new Point(ClientRectangle.Left, y);
				y = rec_Frame.Bottom + dY;

				// Length.
				un_LengthX.Size = szLL;
				un_LengthX.Location = new System.Drawing.Point(ClientRectangle.Left, y);
				un_LengthY.Size = szLL;
				un_LengthY.Location = new System.Drawing.Point(un_LengthX.Right + dX, y);
				y = Math.Max(un_LengthX.Bottom, un_LengthY.Bottom) + dY;

				// Resolution.
				un_ResolutionX.Size = szLL;
				un_ResolutionX.Location = new Point(ClientRectangle.Left, y);
				un_ResolutionY.Size = szLL;
				un_ResolutionY.Location = new Point(un_ResolutionX.Right + dX, y);
				y = Math.Max(un_ResolutionX.Bottom, un_ResolutionY.Bottom) + dY;

				// Name.
				lb_NameR.Size = szRR;
				lb_NameG.Size = szRR;
				lb_NameB.Size = szRR;
				lb_NameR.Location = new Point(ClientRectangle.Left, y);
				lb_NameG.Location = new Point(lb_NameR.Right + dX, lb_NameR.Top);
				// B is right-aligned, so the remainder from the integer division widens the G to B
				// gap: with 400 and dX 10, R spans 0 to 126, G spans 136 to 262 and B spans 274 to
				// 400.
				lb_NameB.Location = new Point(ClientRectangle.Right - lb_NameG.Width, lb_NameR.Top);
				// Math.Min(1, dY) leaves at most one pixel between the name row and the unit row
				// below, and less if dY is smaller.
				y = Math.Max(lb_NameR.Bottom, lb_NameG.Bottom) + Math.Min(1, dY);

				// Unit combo boxes.
				if (SameRangeAllColorChannels)
				{
					// In same-range mode a single full-width R unit row and R range row stand for
					// all three channels.
					szRR = new System.Drawing.Size(ClientRectangle.Width, H_Control);
					lb_UnitIdR.Size = szRR;
					rs_RangeR.Size = szRR;
					lb_UnitIdR.Location = new Point(lb_NameR.Left, y);
					y = lb_UnitIdR.Bottom + Math.Min(1, dY);
					rs_RangeR.Location = new Point(lb_NameR.Left, y);
					y = rs_RangeR.Bottom + dY;
					lb_UnitIdG.Location = pt0;
					lb_UnitIdB.Location = pt0;
					rs_RangeG.Location = pt0;
					rs_RangeB.Location = pt0;
				}
				else
				{
					lb_UnitIdR.Size = szRR;
					lb_UnitIdG.Size = szRR;
					lb_UnitIdB.Size = szRR;
					rs_RangeR.Size = szRR;
					rs_RangeG.Size = szRR;
					rs_RangeB.Size = szRR;
					lb_UnitIdR.Location = new Point(lb_NameR.Left, y);
					lb_UnitIdG.Location = new Point(lb_NameG.Left, lb_UnitIdR.Top);
					lb_UnitIdB.Location = new Point(lb_NameB.Left, lb_UnitIdR.Top);
					y = Math.Max(lb_UnitIdR.Bottom, lb_UnitIdG.Bottom) + Math.Min(1, dY);
					rs_RangeR.Location = new Point(lb_NameR.Left, y);
					rs_RangeG.Location = new Point(lb_NameG.Left, rs_RangeR.Top);
					rs_RangeB.Location = new Point(lb_NameB.Left, rs_RangeR.Top);
					// The next y follows the lowest bottom of the three range controls, because
					// their heights can differ.
					y = new int[] { rs_RangeR.Bottom, rs_RangeG.Bottom, rs_RangeB.Bottom }.Max() + dY;
				}

				// SameRangeForAllColorChannels check box.
				cb_SameRange.Width = ClientRectangle.Width;
				cb_SameRange.Location = new Point(ClientRectangle.Left, y);
				y = cb_SameRange.Bottom + 1 + dY;

				// Final controls.
				if (ClientControl_ != null)
				{
					// The client control takes the remaining height, but at least 10 pixels.
					ClientControl_.Size = new System.Drawing.Size(
						ClientRectangle.Width, new int[] { ClientRectangle.Bottom - y, 10 }.Max());
					ClientControl_.Location = new Point(ClientRectangle.Left, y);
					y = ClientControl_.Bottom + 1 + dY;
				}
				// With SizeAutoAdapt the height is cut to the last row, because the trailing dY
				// added after it is subtracted again.
				if (SizeAutoAdapt)
					Height = y + 1 - dY;
			} catch (Exception exc) {
				// Errors are reported through ExceptionRequest; the finally block always resumes
				// layout and clears the flag.
				ExceptionRequest(this.GetType().Name + ": Exception updating controls size and locations.", exc);
			} finally {
				ResumeLayout();
				UpdateControlActive = false;
			}
		}
		bool UpdateControlActive = false;
		void UpdateControl(object sender, EventArgs e) { UpdateControl(); }

		/// <summary>
		/// Updates data. 
		/// </summary>
		void UpdateData()
		{
			// A nested call returns at once, which covers handlers that call UpdateData while it
			// is still filling controls.
			if (UpdateDataActive)
				return;
			try {
				UpdateDataActive = true;
				ImageInfo I = ImageInfo;
				// Lengths go through the inch unit cast: frame pixels divided by the resolution
				// give inches, and ToSI converts them to the SI value the length controls hold.
				// Example: a width of 600 at resolution 300 gives 2 inches.
				IUnitCast cLength = UnitSystem[UnitId.Length]["inch"];
				tb_PixelFormat.Text = I.PixelFormat.DisplayName();
				rec_Frame.Value = (RectangleF)I.Frame;
				un_ResolutionX.Value = I.Resolution.X;
				un_ResolutionY.Value = I.Resolution.Y;
				un_LengthX.Value = cLength.ToSI(I.Frame.Width / I.Resolution.X);
				un_LengthY.Value = cLength.ToSI(I.Frame.Height / I.Resolution.Y);
				tb_NameR.Text = I.Name[ColorChannel.R];
				tb_NameG.Text = I.Name[ColorChannel.G];
				tb_NameB.Text = I.Name[ColorChannel.B];
				rs_RangeR.UnitId = I.UnitId[ColorChannel.R];
				rs_RangeG.UnitId = I.UnitId[ColorChannel.G];
				rs_RangeB.UnitId = I.UnitId[ColorChannel.B];
				rs_RangeR.Value = I.Range[ColorChannel.R].CloneSmart();
				rs_RangeG.Value = I.Range[ColorChannel.G].CloneSmart();
				rs_RangeB.Value = I.Range[ColorChannel.B].CloneSmart();
				UpdateToolTipTextAndLabel();
				// The unit combo boxes are rebuilt last, from UnitIdAvailable and the model's
				// current units.
				UpdateUnitIdAvailable();
			}
			finally {
				UpdateDataActive = false;
			}
		}
		bool UpdateDataActive = false;
		void UpdateData(object sender, EventArgs args)
		{
			UpdateData();
		}

		/// <summary>
		/// Updates tool tip text of ResetUndo buttons and range labels.
		/// </summary>
		void UpdateToolTipTextAndLabel()
		{
			bool SameRange = SameRangeAllColorChannels;
			// Reset tool tips are written only while the reset buttons exist; X and Y in the
			// templates are replaced by the channel display name and the reset value, and a null
			// reset unit shows as N/A.
			if (ShowResetButton && ImageInfoReset_ != null)
			{
				string ttx1 = "Reset name of 'X' channel\n\nClick to reset value to 'Y'.";
				bt_ResetNameR.ToolTip_Caption = ttx1.Replace(
					"X", ColorChannel.R.DisplayName()).Replace("Y", ImageInfoReset_.Name[ColorChannel.R].DefaultIfEmpty(""));
				bt_ResetNameG.ToolTip_Caption = ttx1.Replace(
					"X", ColorChannel.G.DisplayName()).Replace("Y", ImageInfoReset_.Name[ColorChannel.G].DefaultIfEmpty(""));
				bt_ResetNameB.ToolTip_Caption = ttx1.Replace(
					"X", ColorChannel.B.DisplayName()).Replace("Y", ImageInfoReset_.Name[ColorChannel.B].DefaultIfEmpty(""));

				// In same-range mode the unit template has neither X nor Y, so the replacements
				// leave it unchanged and all three unit tool tips read the same.
				string ttx2 = "Reset " + (SameRange ? String.Empty : "'X' ") + "channel unit\n\nClick to reset unit to "
					+ (SameRange ? String.Empty : "'Y' ") + ".";
				bt_ResetUnitIdR.ToolTip_Caption = ttx2.Replace(
					"X", ColorChannel.R.DisplayName()).Replace("Y", ImageInfoReset_.UnitId[ColorChannel.R] != null
						? ImageInfoReset_.UnitId[ColorChannel.R].Name : "N/A");
				bt_ResetUnitIdG.ToolTip_Caption = ttx2.Replace(
					"X", ColorChannel.G.DisplayName()).Replace("Y", ImageInfoReset_.UnitId[ColorChannel.G] != null
						? ImageInfoReset_.UnitId[ColorChannel.G].Name : "N/A");
				bt_ResetUnitIdB.ToolTip_Caption = ttx2.Replace(
					"X", ColorChannel.B.DisplayName()).Replace("Y", ImageInfoReset_.UnitId[ColorChannel.B] != null
						? ImageInfoReset_.UnitId[ColorChannel.B].Name : "N/A");
			}

			// 2024-01-24:
			// Since lables show the name of the actual channel, they have to be updated.
			rs_RangeR.LabelText = ((SameRange ? String.Empty
				: ColorChannel.R.DisplayName().ToLower()) + txt_Range).Trim();
			// Only the R labels change, since R's row is the one kept visible in same-range mode;
			// Trim removes the leading space left when the channel name is omitted, so ' channel
			// unit' becomes 'channel unit'.
			lb_UnitIdR.Label.Text = ((SameRange ? String.Empty
				: ColorChannel.R.DisplayName().ToLower()) + txt_Unit).Trim();
		}

		#region Context menu

		/// <summary>
		/// Formats unit id as forwarded by this class.
		/// </summary>
		/// <param name="UnitId"></param>
		/// <returns></returns>
		string ToStringConverter_UnitId(IUnitId UnitId)
		{
			// Example: a unit named Length whose SI short name is m gives 'Length (m)', and a
			// blank short name gives the name alone. These strings are the key that maps combo box
			// items back to units, so the first unit with an equal string is the one chosen.
			return UnitId.Name +
				(UnitId.SI.ShortName.Trim().Length > 0 ? " (" + UnitId.SI.ShortName.Trim() + ")" : String.Empty);
		}

		/// <summary>
		/// Updates ComboBoxes if unit is selected from ContextMenu.
		/// </summary>
		void UpdateUnitIdAvailable()
		{
			// The Active flag also makes cb_UnitId_SelectedIndexChanged ignore the selection
			// changes made here.
			if (UpdateUnitIdAvailableActive)
				return;
			try {
				UpdateUnitIdAvailableActive = true;
				ImageInfo I = ImageInfo;
				string[] s = UnitIdAvailable.Convert(uix => ToStringConverter_UnitId(uix));
				int j = -1;
				//
				cb_UnitIdR.Items.Clear();
				cb_UnitIdR.Items.AddRange(s);
				// The current unit's position in the available list becomes the selection. If the
				// unit is missing and UnitIdAddCurrent is set, the channel's unit from
				// ImageInfoOrg is inserted first and selected; otherwise an index of -1 clears the
				// selection.
				j = s.IndexOf(ToStringConverter_UnitId(I.UnitId[ColorChannel.R]));
				if (UnitIdAddCurrent && j < 0)
				{
					cb_UnitIdR.Items.Insert(0, ToStringConverter_UnitId(ImageInfoOrg.UnitId[ColorChannel.R]));
					j = 0;
				}
				cb_UnitIdR.SelectedIndex = j;
				//
				cb_UnitIdG.Items.Clear();
				cb_UnitIdG.Items.AddRange(s);
				j = s.IndexOf(ToStringConverter_UnitId(I.UnitId[ColorChannel.G]));
				if (UnitIdAddCurrent && j < 0)
				{
					cb_UnitIdG.Items.Insert(0, ToStringConverter_UnitId(ImageInfoOrg.UnitId[ColorChannel.G]));
					j = 0;
				}
				cb_UnitIdG.SelectedIndex = j;
				//
				cb_UnitIdB.Items.Clear();
				cb_UnitIdB.Items.AddRange(s);
				j = s.IndexOf(ToStringConverter_UnitId(I.UnitId[ColorChannel.B]));
				if (UnitIdAddCurrent && j < 0)
				{
					cb_UnitIdB.Items.Insert(0, ToStringConverter_UnitId(ImageInfoOrg.UnitId[ColorChannel.B]));
					j = 0;
				}
				cb_UnitIdB.SelectedIndex = j;
			}
			catch (Exception exc)
			{
				// A failure while rebuilding is reported, and the finally block clears the flag so
				// later selections are handled again.
				ExceptionRequest("ImageInfoWinCtrl.UpdateUnitIdAvailable: "
					+ "Exception updating unit combo boxes.", exc);
			}
			finally {
				UpdateUnitIdAvailableActive = false;
			}
		}
		bool UpdateUnitIdAvailableActive = false;

		/// <summary>
		/// Adds items to the ToolStripItemCollection dependent on selected color channel.
		/// </summary>
		/// <param name="tsic">Target collection to which the items are added.</param>
		/// <param name="pos">Position where to add the items. Negative values are
		/// accepted which stands for add at end.</param>
		/// <param name="SelectedColorChannel">If != <see cref="ColorChannel.Undefined"/>,
		/// then the unit from this color channel is referred to.</param>
		/// <returns>Number of added items.</returns>
		public int AddMenuItem_ScaleRangeColumn(ToolStripItemCollection tsic, int pos,
			ColorChannel SelectedColorChannel)
		{
			// Argument check.
			int n_Added = tsic.Count;
			// n_Added first holds the starting count, so the return value is the number of items
			// inserted; a negative pos means appending at the current end.
			if (pos < 0)
				pos = n_Added;

			// Identify color channel.
			var cb = cb_UnitId[SelectedColorChannel];
			// If the lookup yields no combo box, or the box has no selection, nothing is added.
			if (cb == null)
				return 0;
			int i = cb.SelectedIndex;
			if (i < 0)
				return 0;
			string UnitIdTargetName = cb.Items[i] as string;
			// The selected text is matched against the available units plus the channel's original
			// unit, which are the same candidates UpdateUnitIdAvailable can list.
			IUnitId UnitIdTarget = UnitIdAvailable.Append(ImageInfoOrg.UnitId[SelectedColorChannel]).First(
				uix => (ToStringConverter_UnitId(uix) == UnitIdTargetName));
			if (UnitIdTarget == null)
				return 0;

			// Item 'Scale column'.
			tsic.Insert(pos++,
				ToolStripMenuItemNew(Icons.PreDef.Rescale.ToBitmap(ToolStripMenuItemIconSize), "Scale '"
					+ UnitIdTarget.Name + "' range dialog", (s,e) => {
				RangeScalarWinCtrl rs_Range = this.rs_Range[SelectedColorChannel];
				var dlg = RangeRescaleDialog(UnitIdTarget);
				dlg.RangeScalarRescaleWinCtrl.ValueName = SameRangeAllColorChannels ?
					"color channel" : SelectedColorChannel.DisplayName().ToLower() + " channel";
				dlg.Text = "Scale " + rs_Range.Label.Text;
				// RangeOrg is captured when the dialog opens. Cancel and Reset restore it, while
				// Apply and OK map the current value, so two Apply clicks map the range twice.
				IRangeScalar RangeOrg = rs_Range.Value.CloneSmart();
				EventHandler f = (ss,ee) => {
					rs_Range.Value = dlg.RangeTo(rs_Range.Value);
					// Replaying the entered handler writes the mapped range to the model and, for
					// R in same-range mode, also to G and B.
					rs_Range_ValueEntered(rs_Range.UnitNumberArrayWinCtrl, ee);
				};
				EventHandler g = (ss,ee) => {
					rs_Range.Value = RangeOrg.CloneSmart();
					rs_Range_ValueEntered(rs_Range.UnitNumberArrayWinCtrl, ee);
				};
				// The dialog is shared, so these handlers are attached for this showing only and
				// detached once ShowDialog returns.
				dlg.InputWinCtrl.ButtonApply_Click += f;
				dlg.InputWinCtrl.ButtonOK_Click += f;
				dlg.InputWinCtrl.ButtonCancel_Click += g;
				dlg.InputWinCtrl.ButtonReset_Click += g;
				dlg.ShowDialog();
				dlg.InputWinCtrl.ButtonApply_Click -= f;
				dlg.InputWinCtrl.ButtonOK_Click -= f;
				dlg.InputWinCtrl.ButtonCancel_Click -= g;
				dlg.InputWinCtrl.ButtonReset_Click -= g;
			}));

			// Finish.
			return tsic.Count - n_Added;
		}

		void rs_RangeR_ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
			// The reset item is inserted at the top only while reset buttons show, which after
			// construction means only while ImageInfoReset is set; its last argument tells whether
			// the current range already equals the reset range.
			if (ShowResetButton)
			{
				tsic.Insert(0, ToolStripMenuItemNew(Icons.PreDef.Undo.ToBitmap(
						ToolStripMenuItemIconSize), "Reset range",
					(ss, ee) => rs_RangeR.Value = ImageInfoReset.Range[ColorChannel.R].CloneSmart(),
					object.Equals(rs_RangeR.Value, ImageInfoReset.Range[ColorChannel.R])));
			}
			// The scale item goes right after the first separator from the top, and a new
			// separator follows it.
			int pos = tsic.SeparatorIndexFromTop(1) + 1;
			pos += AddMenuItem_ScaleRangeColumn(tsic, pos, ColorChannel.R);
			tsic.SeparatorAdd(pos++);
		}

		void rs_RangeG_ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
			// Same steps as the R handler, for channel G.
			if (ShowResetButton)
			{
				tsic.Insert(0, ToolStripMenuItemNew(Icons.PreDef.Undo.ToBitmap(
						ToolStripMenuItemIconSize), "Reset range",
					(ss, ee) => rs_RangeG.Value = ImageInfoReset.Range[ColorChannel.G].CloneSmart(),
					object.Equals(rs_RangeG.Value, ImageInfoReset.Range[ColorChannel.G])));
			}
			int pos = tsic.SeparatorIndexFromTop(1) + 1;
			pos += AddMenuItem_ScaleRangeColumn(tsic, pos, ColorChannel.G);
			tsic.SeparatorAdd(pos++);
		}

		void rs_RangeB_ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
			// Same steps as the R handler, for channel B.
			if (ShowResetButton)
			{
				tsic.Insert(0, ToolStripMenuItemNew(Icons.PreDef.Undo.ToBitmap(
						ToolStripMenuItemIconSize), "Reset range",
					(ss, ee) => rs_RangeB.Value = ImageInfoReset.Range[ColorChannel.B].CloneSmart(),
					object.Equals(rs_RangeB.Value, ImageInfoReset.Range[ColorChannel.B])));
			}
			int pos = tsic.SeparatorIndexFromTop(1) + 1;
			pos += AddMenuItem_ScaleRangeColumn(tsic, pos, ColorChannel.B);
			tsic.SeparatorAdd(pos++);
		}
		#endregion

		void rs_Range_ValueEntered(object sender, EventArgs e)
		{
			// The sender is the inner UnitNumberArrayWinCtrl of a range control, which
			// SameRangeAllColorChannels and the scale dialog also pass. In same-range mode an R
			// entry is copied to the G and B controls and model channels; G and B entries change
			// only their own channel.
			if (sender == rs_RangeR.UnitNumberArrayWinCtrl)
			{
				IRangeScalar Range = rs_RangeR.Value;
				ImageInfo.Range[ColorChannel.R] = Range;
				if (SameRangeAllColorChannels)
				{
					rs_RangeG.Value = Range;
					rs_RangeB.Value = Range;
					ImageInfo.Range[ColorChannel.G] = Range;
					ImageInfo.Range[ColorChannel.B] = Range;
				}
			}
			else if (sender == rs_RangeG.UnitNumberArrayWinCtrl)
				ImageInfo.Range[ColorChannel.G] = rs_RangeG.Value;
			else if (sender == rs_RangeB.UnitNumberArrayWinCtrl)
				ImageInfo.Range[ColorChannel.B] = rs_RangeB.Value;
		}
		
		void un_Resolution_ValueEntered(object sender, EventArgs e)
		{
			// Both resolution fields are read, so an entry on one axis keeps the other; UpdateData
			// then recalculates the displayed lengths.
			ImageInfo.Resolution = new PointF(
				un_ResolutionX.Value.ToFloat(), un_ResolutionY.Value.ToFloat());
			UpdateData();
		}
		void un_LengthX_ValueEntered(object sender, EventArgs e)
		{
			// This inverts UpdateData: the entered SI length is converted to inches and the frame
			// width divided by it, so a width of 600 at 2 inches gives a resolution of 300, while
			// the Y resolution is kept.
			IUnitCast cLength = UnitSystem[UnitId.Length]["inch"];
			ImageInfo.Resolution = new PointF(
				(ImageInfo.Frame.Width / cLength.FromSI(un_LengthX.Value)).ToFloat(), un_ResolutionY.Value.ToFloat());
			UpdateData();
		}

		void un_LengthY_ValueEntered(object sender, EventArgs e)
		{
			// Same inversion for the height, keeping the X resolution.
			IUnitCast cLength = UnitSystem[UnitId.Length]["inch"];
			ImageInfo.Resolution = new PointF(un_ResolutionX.Value.ToFloat(),
				(ImageInfo.Frame.Height / cLength.FromSI(un_LengthY.Value)).ToFloat());
			UpdateData();
		}

		void cb_UnitId_SelectedIndexChanged(object sender, EventArgs e)
		{
			ComboBox cb = sender as ComboBox;
			// Selection changes made while UpdateUnitIdAvailable rebuilds the lists are ignored.
			if (UpdateUnitIdAvailableActive || cb == null)
				return;
			ColorChannel Channel = (ColorChannel)cb.Tag;
			int i = cb.SelectedIndex;
			if (i < 0)
				return;
			string UnitIdName = cb.Items[i] as string;
			// The candidates are the available units plus the channel's original unit, matched by
			// their display string.
			IUnitId UnitId = UnitIdAvailable.Append(ImageInfoOrg.UnitId[Channel]).First(
				uix => (ToStringConverter_UnitId(uix) == UnitIdName));
			if (UnitId == null)
				return;
			ImageInfo.UnitId[Channel] = UnitId;
			rs_Range[Channel].UnitId = UnitId;
			// In same-range mode an R choice is copied to G and B. Setting their SelectedIndex to
			// R's index presumes the three lists have the same order, and it can re-enter this
			// handler for G and B, which then write only their own channel.
			if (SameRangeAllColorChannels && Channel == ColorChannel.R)
			{
				rs_Range[ColorChannel.G].UnitId = UnitId;
				rs_Range[ColorChannel.B].UnitId = UnitId;
				ImageInfo.UnitId[ColorChannel.G] = UnitId;
				ImageInfo.UnitId[ColorChannel.B] = UnitId;
				cb_UnitIdG.SelectedIndex = i;
				cb_UnitIdB.SelectedIndex = i;
			}
		}

		void tb_NameR_TextEntered(object sender, EventArgs e)
		{
			// Names go straight into the model; no other control depends on them.
			ImageInfo.Name[ColorChannel.R] = tb_NameR.Text;
		}

		void tb_NameG_TextEntered(object sender, EventArgs e)
		{
			ImageInfo.Name[ColorChannel.G] = tb_NameG.Text;
		}

		void tb_NameB_TextEntered(object sender, EventArgs e)
		{
			ImageInfo.Name[ColorChannel.B] = tb_NameB.Text;
		}

		void cb_SameRange_CheckedChanged(object sender, EventArgs e)
		{
			// Changes the SameRangeAllColorChannels setter makes to the check box itself are
			// ignored.
			if (!SameRangeAllColorChannelsActive)
				SameRangeAllColorChannels = cb_SameRange.Checked;
		}

		void bt_ResetUnitId_Click(object sender, EventArgs e)
		{
			// In same-range mode, resetting R's unit also gives G and B the R reset unit;
			// UpdateData then refreshes the combo boxes and range controls.
			if (sender == bt_ResetUnitIdR)
			{
				IUnitId UnitId = ImageInfoReset_.UnitId[ColorChannel.R];
				ImageInfo_.UnitId[ColorChannel.R] = UnitId;
				if (SameRangeAllColorChannels)
				{
					ImageInfo_.UnitId[ColorChannel.G] = UnitId;
					ImageInfo_.UnitId[ColorChannel.B] = UnitId;
				}
			}
			else if (sender == bt_ResetUnitIdG)
				ImageInfo_.UnitId[ColorChannel.G] = ImageInfoReset_.UnitId[ColorChannel.G];
			else if (sender == bt_ResetUnitIdB)
				ImageInfo_.UnitId[ColorChannel.B] = ImageInfoReset_.UnitId[ColorChannel.B];
			UpdateData();
		}

		void bt_ResetName_Click(object sender, EventArgs e)
		{
			// An unknown sender returns before UpdateData runs.
			if (sender == bt_ResetNameR)
				ImageInfo_.Name[ColorChannel.R] = ImageInfoReset_.Name[ColorChannel.R];
			else if (sender == bt_ResetNameG)
				ImageInfo_.Name[ColorChannel.G] = ImageInfoReset_.Name[ColorChannel.G];
			else if (sender == bt_ResetNameB)
				ImageInfo_.Name[ColorChannel.B] = ImageInfoReset_.Name[ColorChannel.B];
			else
				return;
			UpdateData();
		}
		#endregion
	}

	//##############################################################################################

	//! @} BasicsWinCtrl
	//! @} Main
}
