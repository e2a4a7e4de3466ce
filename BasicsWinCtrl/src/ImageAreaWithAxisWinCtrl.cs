/*
 * Provides the part of an image-with-axes control that holds the center cross and grid settings
 * and builds the toolbar buttons, menu items, pads, knobs and number fields that drive zoom, grid,
 * alignment, moving, rotating, undo/redo and stretch. Property setters return early when the value
 * is unchanged. Otherwise they repaint the inner ImageAreaControl_ only when an image is loaded
 * and the affected overlay is shown, and most of them then raise a change event. Each UI part is
 * created lazily on first access and cached in a field that stays null until then. Creation wires
 * its handlers and then calls a shared update routine that sets icons and tooltips, so those
 * routines must tolerate null fields for parts not yet built.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;


namespace BasicsWinCtrl
	{
	public partial class ImageAreaWithAxisWinCtrl : BaseControl, IAxisUnitMode, IRecurSerializable, ICoordinateTransition, IImageHitTest, IGraphicsContentControl, IGraphicsContent
		{
		#region CenterCross

		/// <summary>
		/// Repaints only when an image is loaded and CenterCrossVisible_ is set; unlike the name
		/// and location setters, it raises no change event.
		/// </summary>
		public bool CenterCrossEnabled
			{
			get {return CenterCrossEnabled_; }
			set {
				if (CenterCrossEnabled_==value) return;
				CenterCrossEnabled_ = value;
				if (Image!=null && CenterCrossVisible_) ImageAreaControl_.Invalidate();
				}
			}

		public string CenterCrossName
			{
			// Only raises CenterCrossNameChanged; a new name never triggers a repaint here.
			set {
				if (CenterCrossName_==value) return;
				CenterCrossName_ = value;
				if (CenterCrossNameChanged!=null) CenterCrossNameChanged(this, EventArgs.Empty);
				}
			get {return CenterCrossName_; }
			}
		public event EventHandler CenterCrossNameChanged;

		/// <summary>
		/// Bridge member: CenterCrossLocation_ is in overlay coordinates.
		/// Returns/receives image coordinates.
		/// </summary>
		public PointF CenterCrossLocationOriginal
			{
			// Converts by multiplying by StretchFactorOverlay: with a factor of 2 in both axes, an
			// overlay point (10, 20) reads as (20, 40).
			get {return CenterCrossLocationOverlay.Multiply(StretchFactorOverlay); }
			// Goes through the CenterCrossLocationOverlay setter, so the equality check, the
			// repaint and the change event all still apply.
			set {CenterCrossLocationOverlay = value.Divide(StretchFactorOverlay); }
			}

		public PointF CenterCrossLocationOverlay
			{
			set {
				// PointF equality is exact, so even a tiny floating-point difference counts as a
				// change and repaints.
				if (CenterCrossLocation_==value) return;
				CenterCrossLocation_ = value;
				// Repaint comes before the event, so handlers of CenterCrossLocationChanged run
				// after the new position has been queued for drawing.
				if (Image!=null) ImageAreaControl_.Invalidate();
				if (CenterCrossLocationChanged!=null) CenterCrossLocationChanged(this, EventArgs.Empty);
				}
			get {return CenterCrossLocation_; }
			}
		public event EventHandler CenterCrossLocationChanged;
		#endregion

		public Pen GridPen
			{
			set {
				// Passing null restores GridPenDefault, so this setter never stores null.
				if (value==null) value = GridPenDefault;
				// Pen does not override ==, so this compares references: a new Pen with identical
				// settings still counts as a change and repaints.
				if (GridPen_==value) return;
				GridPen_ = value;
				// While SetObjectDataActive is set the repaint is skipped, but GridPenChanged
				// below still fires; the repaint also needs at least one grid direction shown.
				if (!SetObjectDataActive && Image!=null && (ShowHorizontalGrid_ || ShowVerticalGrid_)) ImageAreaControl_.Invalidate();
				if (GridPenChanged!=null) GridPenChanged(this, EventArgs.Empty);
				}
			get {return GridPen_; }
			}
		public event EventHandler GridPenChanged;

		public Pen CenterCrossPen
			{
			set {
				// Unlike GridPen, null is stored as given here, with no default substituted.
				if (CenterCrossPen_==value) return;
				CenterCrossPen_ = value;
				// Same gating as GridPen, except the repaint depends on CenterCrossVisible_ rather
				// than on the grid flags.
				if (!SetObjectDataActive && Image!=null && CenterCrossVisible_) ImageAreaControl_.Invalidate();
				if (CenterCrossPenChanged!=null) CenterCrossPenChanged(this, EventArgs.Empty);
				}
			get {return CenterCrossPen_; }
			}
		public event EventHandler CenterCrossPenChanged;

		#region Units interpreter

		public event UnitFormatRequestedEventHandler AxisUnitFormatRequested;
		#endregion

		#region ClientControl

		public ImageAreaControl ImageAreaControl
			{
			get {return ImageAreaControl_;} 
			}
		/// <summary>
		/// Returns the same field as the ImageAreaControl property above.
		/// </summary>
		public ImageAreaControl ClientControl => ImageAreaControl_;
		#endregion

		#region WinCtrlStretchFactor

		/// <summary>
		/// Built once on first read. Clicking opens the button's context menu at the mouse position
		/// shifted by ContextMenuStripOffset, and the menu's Opening handler supplies its entries.
		/// </summary>
		public ButtonWinCtrl ButtonStretchFactor
			{
			get {
				if (bt_StretchFactor==null)
					{
					bt_StretchFactor = new ButtonWinCtrl();
					bt_StretchFactor.ImagePadding = ButtonImagePadding;
					bt_StretchFactor.PushButtonMode = true;
					// The Click handler reads ContextMenuStrip when it fires, so it is safe that
					// the menu is assigned only on the next line.
					bt_StretchFactor.Click += delegate {bt_StretchFactor.ContextMenuStrip.Show(Control.MousePosition.Add(ContextMenuStripOffset));};
					bt_StretchFactor.ContextMenuStrip = ContextMenuStripNew(bt_StretchFactor_ContextMenuStrip_Opening);
					bt_StretchFactor.ToolTip_Active = true;

					// Must follow the field assignment, because the update routine skips any part
					// whose field is still null.
					xxx_StretchFactor_Update();
					}

				return bt_StretchFactor;				
				}
			}

		/// <summary>
		/// The item is cached on the first call, so IconSize only affects the icon drawn then;
		/// later calls return the same item whatever size is passed.
		/// </summary>
		public ToolStripMenuItem ToolStripItemStretchFactor(IconSize IconSize)
			{
			if (tsmi_StretchFactor==null)
				{
				tsmi_StretchFactor = new ToolStripMenuItem(Resources.Icons.PreDef.MagnifierRight.ToBitmap(IconSize));
				tsmi_StretchFactor.Tag = ToolStripItemStretchFactorTag;
				// Each time the drop-down opens, its own item collection is handed to
				// xxx_StretchFactor_Opening to be filled.
				tsmi_StretchFactor.DropDownOpening += delegate(Object ss, EventArgs ee) {xxx_StretchFactor_Opening((ss as ToolStripMenuItem).DropDownItems, ee); };

				// Sets the tooltip; the image is assigned only on the first update, guarded by
				// tsmi_StretchFactor_Image_Assigned.
				xxx_StretchFactor_Update();
				}

			return tsmi_StretchFactor;
			}

		#endregion

		#region WinCtrlGrid

		/// <summary>
		/// Same lazy pattern as ButtonStretchFactor; its icon comes from ImageGridIcon, so it
		/// reflects which grid directions are shown.
		/// </summary>
		public ButtonWinCtrl ButtonGrid
			{
			get {
				if (bt_Grid==null)
					{
					bt_Grid = new ButtonWinCtrl();
					bt_Grid.ImagePadding = ButtonImagePadding;
					bt_Grid.PushButtonMode = true;
					bt_Grid.Click += delegate {bt_Grid.ContextMenuStrip.Show(Control.MousePosition.Add(ContextMenuStripOffset));};
					bt_Grid.ContextMenuStrip = ContextMenuStripNew(bt_Grid_ContextMenuStrip_Opening);
					// Needed after creation because grid icons are recomputed from the current
					// grid flags on every update.
					xxx_Grid_Update();
					}

				return bt_Grid;
				}
			}

		public ToolStripMenuItem ToolStripItemGrid(IconSize IconSize)
			{
			if (tsmi_Grid==null)
				{
				// The initial icon matches the current grid state; xxx_Grid_Update below replaces
				// it whenever it runs.
				tsmi_Grid = new ToolStripMenuItem(ImageGridIcon.ToBitmap(IconSize));
				tsmi_Grid.Tag = ToolStripItemGridTag;
				tsmi_Grid.DropDownOpening += delegate(Object ss, EventArgs ee) {xxx_Grid_Opening((ss as ToolStripMenuItem).DropDownItems, ee); };

				xxx_Grid_Update();
				}

			return tsmi_Grid;
			}

		#endregion

		#region WinCtrlAlignments

		/// <summary>
		/// Same lazy pattern, with event repeating explicitly turned off so one press gives one
		/// click.
		/// </summary>
		public ButtonWinCtrl ButtonAlignments
			{
			get {
				if (bt_Alignments==null)
					{
					bt_Alignments = new ButtonWinCtrl();
					bt_Alignments.ImagePadding = ButtonImagePadding;
					bt_Alignments.PushButtonMode = true;
					bt_Alignments.PushButtonEventRepeater = false;
					bt_Alignments.ContextMenuStrip = ContextMenuStripNew(bt_Alignments_ContextMenuStrip_Opening);
					bt_Alignments.Click += delegate {bt_Alignments.ContextMenuStrip.Show(Control.MousePosition.Add(ContextMenuStripOffset));};
					xxx_Alignments_Update();
					}

				return bt_Alignments;				
				}
			}

		public ToolStripMenuItem ToolStripItemAlignments(IconSize IconSize)
			{
			if (tsmi_Alignments==null)
				{
				tsmi_Alignments = new ToolStripMenuItem();
				tsmi_Alignments.Tag = ToolStripItemAlignmentsTag;
				tsmi_Alignments.DropDownOpening += delegate(Object ss, EventArgs ee) {xxx_Alignments_Opening((ss as ToolStripMenuItem).DropDownItems, ee); };

				xxx_Alignments_Update();
				}

			return tsmi_Alignments;
			}

		#endregion

		#region WinCtrlMoveRotate

		public ButtonWinCtrl ButtonRotationPole
			{
			get {
				if (bt_RotationPole==null)
					{
					bt_RotationPole = new ButtonWinCtrl();
					bt_RotationPole.ImagePadding = ButtonImagePadding;
					bt_RotationPole.PushButtonMode = true;
					bt_RotationPole.Click += delegate {bt_RotationPole.ContextMenuStrip.Show(Control.MousePosition.Add(ContextMenuStripOffset));};
					bt_RotationPole.ContextMenuStrip = ContextMenuStripNew(bt_RotationPole_ContextMenuStrip_Opening);

					xxx_RotationPole_Update();
					}

				return bt_RotationPole;				
				}
			}

		/// <summary>
		/// Returns a selector item rather than a button. Its checked state mirrors
		/// ImageDraggingAllowed, and each check change writes that flag back and then refreshes the
		/// rotation-pole parts.
		/// </summary>
		public ToolStripItem ToolStripItemRotationPole(IconSize IconSize)
			{
			if (tssi_RotationPole==null)
				{
				tssi_RotationPole = new ToolStripSelectorItem();
				tssi_RotationPole.Tag = ToolStripItemRotationPoleTag;
				tssi_RotationPole.CheckedChanged += delegate {
					ImageDraggingAllowed = tssi_RotationPole.Checked;
					xxx_RotationPole_Update();
					};
				tssi_RotationPole.MouseDown += delegate(Object ss, MouseEventArgs ee) {
					// A right click, or any click while checked, opens a freshly built context
					// menu at the raw mouse position, without ContextMenuStripOffset.
					if (ee.Button==MouseButtons.Right || tssi_RotationPole.Checked)
						{
						var ctxm = ContextMenuStripNew(bt_RotationPole_ContextMenuStrip_Opening);
						ctxm.Show(Control.MousePosition);
						}
					};

				xxx_RotationPole_Update();
				// Set after the handlers are wired. If this raises CheckedChanged, the handler
				// only writes the same ImageDraggingAllowed value back and updates again.
				tssi_RotationPole.Checked = ImageDraggingAllowed;
				}

			return tssi_RotationPole;
			}
			
		/// <summary>
		/// Each move and rotate button enables event repeating and has its own click handler. The
		/// shared bt_MoveRotate_Update runs after each creation so the new button picks up the
		/// current state.
		/// </summary>
		public ButtonWinCtrl ButtonMoveLeft
			{
			get {
				if (bt_MoveLeft==null)
					{
					bt_MoveLeft = new ButtonWinCtrl();
					bt_MoveLeft.ImagePadding = ButtonImagePadding;
					bt_MoveLeft.PushButtonMode = true;
					bt_MoveLeft.PushButtonEventRepeater = true;
					bt_MoveLeft.PushButtonClick += ButtonMoveLeft_Click;					
					bt_MoveRotate_Update();
					}

				return bt_MoveLeft;				
				}
			}

		public ButtonWinCtrl ButtonMoveRight
			{
			get {
				if (bt_MoveRight==null)
					{
					bt_MoveRight = new ButtonWinCtrl();
					bt_MoveRight.ImagePadding = ButtonImagePadding;
					bt_MoveRight.PushButtonMode = true;
					bt_MoveRight.PushButtonEventRepeater = true;
					bt_MoveRight.PushButtonClick += ButtonMoveRight_Click;					
					bt_MoveRotate_Update();
					}

				return bt_MoveRight;				
				}
			}

		public ButtonWinCtrl ButtonMoveUp
			{
			get {
				if (bt_MoveUp==null)
					{
					bt_MoveUp = new ButtonWinCtrl();
					bt_MoveUp.ImagePadding = ButtonImagePadding;
					bt_MoveUp.PushButtonMode = true;
					bt_MoveUp.PushButtonEventRepeater = true;
					bt_MoveUp.PushButtonClick += ButtonMoveUp_Click;					
					bt_MoveRotate_Update();
					}

				return bt_MoveUp;				
				}
			}

		public ButtonWinCtrl ButtonMoveDown
			{
			get {
				if (bt_MoveDown==null)
					{
					bt_MoveDown = new ButtonWinCtrl();
					bt_MoveDown.ImagePadding = ButtonImagePadding;
					bt_MoveDown.PushButtonMode = true;
					bt_MoveDown.PushButtonEventRepeater = true;
					bt_MoveDown.PushButtonClick += ButtonMoveDown_Click;					
					bt_MoveRotate_Update();
					}

				return bt_MoveDown;				
				}
			}

		public ButtonWinCtrl ButtonRotateLeft
			{
			get {
				if (bt_RotateLeft==null)
					{
					bt_RotateLeft = new ButtonWinCtrl();
					bt_RotateLeft.ImagePadding = ButtonImagePadding;
					bt_RotateLeft.PushButtonMode = true;
					bt_RotateLeft.PushButtonEventRepeater = true;
					bt_RotateLeft.PushButtonClick += ButtonRotateLeft_Click;					
					bt_MoveRotate_Update();
					}

				return bt_RotateLeft;				
				}
			}

		public ButtonWinCtrl ButtonRotateRight
			{
			get {
				if (bt_RotateRight==null)
					{
					bt_RotateRight = new ButtonWinCtrl();
					bt_RotateRight.ImagePadding = ButtonImagePadding;
					bt_RotateRight.PushButtonMode = true;
					bt_RotateRight.PushButtonEventRepeater = true;
					bt_RotateRight.PushButtonClick += ButtonRotateRight_Click;					
					bt_MoveRotate_Update();
					}

				return bt_RotateRight;				
				}
			}


		public ButtonWinCtrl ButtonDecelerate
			{
			get {
				if (bt_Decelerate==null)
					{
					bt_Decelerate = new ButtonWinCtrl();
					bt_Decelerate.ImagePadding = ButtonImagePadding;
					bt_Decelerate.PushButtonMode = true;
					bt_Decelerate.PushButtonEventRepeater = false;
					// A press toggles CoordinateSystemToolDecelerate and then refreshes both this
					// button and the move/rotate buttons, whose state depends on the flag.
					bt_Decelerate.PushButtonClick += delegate {
						CoordinateSystemToolDecelerate = !CoordinateSystemToolDecelerate;
						xxx_Decelerate_Update();
						bt_MoveRotate_Update();
						};
					bt_Decelerate.ContextMenuStrip = ContextMenuStripNew(bt_Decelerate_ContextMenuStrip_Opening);

					xxx_Decelerate_Update();
					}

				return bt_Decelerate;				
				}
			}

		public ToolStripItem ToolStripItemDecelerate(IconSize IconSize)
			{
			if (tsboo_Decelerate==null)
				{
				// Both on and off images are the empty predefined icon; the look is left to
				// xxx_Decelerate_Update.
				tsboo_Decelerate = new ToolStripButtonOnOff(Resources.Icons.PreDef.Empty.ToBitmap(IconSize), Resources.Icons.PreDef.Empty.ToBitmap(IconSize));
				tsboo_Decelerate.Tag = ToolStripItemDecelerateTag;
				tsboo_Decelerate.MouseDown += delegate(Object ss, MouseEventArgs ee) {
					// Only the left button toggles, with the same steps in the same order as the
					// ButtonDecelerate click.
					if (ee.Button==MouseButtons.Left)
						{
						CoordinateSystemToolDecelerate = !CoordinateSystemToolDecelerate;
						xxx_Decelerate_Update();
						bt_MoveRotate_Update();
						tsboo_Decelerate.Checked = true;
						}
					};
				xxx_Decelerate_Update();
				}

			return tsboo_Decelerate;
			}
		#endregion

		#region WinCtrlUndoRedo
		public ButtonWinCtrl ButtonUndo
			{
			get
				{
				if (bt_Undo==null)
					{
					bt_Undo = new ButtonWinCtrl(Resources.Icons.PreDef.Undo.ToBitmap(ComboBoxItemIconSize));
					bt_Undo.ImagePadding = ButtonImagePadding;
					bt_Undo.PushButtonMode = true;
					bt_Undo.PushButtonEventRepeater = false;
					bt_Undo.PushButtonClick += ButtonUndo_Click;
					bt_Undo.ContextMenuStrip = ContextMenuStripNew(bt_Undo_ContextMenuStrip_Opening);
					// Enabled only if the undo stack holds at least one step when the button is
					// created.
					bt_Undo.Enabled = CoordinateSystemUndoRedo.Length_Undo>0;
					bt_Undo.ToolTip_Caption = "Undo client image position change\nClick to undo coordinate change step and moves client image back to previous position.";
					}

				return bt_Undo;
				}
			}
		public ButtonWinCtrl ButtonRedo
			{
			get
				{
				if (bt_Redo==null)
					{
					bt_Redo = new ButtonWinCtrl(Resources.Icons.PreDef.Redo.ToBitmap(ComboBoxItemIconSize));
					bt_Redo.ImagePadding = ButtonImagePadding;
					bt_Redo.PushButtonMode = true;
					bt_Redo.PushButtonEventRepeater = false;
					bt_Redo.PushButtonClick += ButtonRedo_Click;
					bt_Redo.ContextMenuStrip = ContextMenuStripNew(bt_Redo_ContextMenuStrip_Opening);
					bt_Redo.Enabled = CoordinateSystemUndoRedo.Length_Redo>0;
					bt_Redo.ToolTip_Caption = "Redo client image position change\nClick to redo coordinate change step and moves client image to compensate undo step.";
					}

				return bt_Redo;
				}
			}
		public ToolStripItem ToolStripItemUndo(IconSize IconSize)
			{
			if (tsb_Undo==null)
				{
				tsb_Undo = new ToolStripButton(Resources.Icons.PreDef.Undo.ToBitmap(ComboBoxItemIconSize));
				tsb_Undo.Tag = ToolStripItemUndoTag;
				// Left mouse-down calls the same ButtonUndo_Click handler as the button, passing
				// this item as sender.
				tsb_Undo.MouseDown += delegate(Object ss, MouseEventArgs ee) {if (ee.Button==MouseButtons.Left) ButtonUndo_Click(tsb_Undo, EventArgs.Empty);};
				// Starts enabled from CanUndo, whereas ButtonUndo uses Length_Undo.
				tsb_Undo.Enabled = CoordinateSystemUndoRedo.CanUndo;
				tsb_Undo.ToolTipText = "Undo change of image position\nClick to undo.";
				}

			return tsb_Undo;
			}

		public ToolStripItem ToolStripItemRedo(IconSize IconSize)
			{
			if (tsb_Redo==null)
				{
				tsb_Redo = new ToolStripButton(Resources.Icons.PreDef.Redo.ToBitmap(ComboBoxItemIconSize));
				tsb_Redo.Tag = ToolStripItemRedoTag;
				// Mirrors ToolStripItemUndo, calling ButtonRedo_Click on left mouse-down.
				tsb_Redo.MouseDown += delegate(Object ss, MouseEventArgs ee) {if (ee.Button==MouseButtons.Left) ButtonRedo_Click(tsb_Redo, EventArgs.Empty);};
				tsb_Redo.Enabled = CoordinateSystemUndoRedo.CanRedo;
				tsb_Redo.ToolTipText = "Redo change of image position\nClick to redo.";
				}

			return tsb_Redo;
			}
		#endregion

		public DirectionPadWinCtrl WinCtrlDirectionPad
			{
			get {
				if (dp_Move==null)
					{
					dp_Move = new DirectionPadWinCtrl();
					dp_Move.PushButtonEventRepeater = true;
					// Shares dkp_MoveRotate_ButtonDown with the knob pad, so direction presses
					// from either control take the same path.
					dp_Move.ButtonDown += dkp_MoveRotate_ButtonDown;
					dp_Move.ForeColor = Color.LightSteelBlue;
					}

				return dp_Move;				
				}
			}

		public DirectionKnobPadWinCtrl WinCtrlDirectionKnobPad
			{
			get {
				if (dkp_MoveRotate==null)
					{
					dkp_MoveRotate = new DirectionKnobPadWinCtrl();
					dkp_MoveRotate.PushButtonEventRepeater = true;
					// Uses the same range as WinCtrlKnob below, so both rotation controls work on
					// one value scale; rotor changes go to their own handler.
					dkp_MoveRotate.RotorValueRange(-1800000, 1800000, 3600000f);					
					dkp_MoveRotate.ButtonDown += dkp_MoveRotate_ButtonDown;
					dkp_MoveRotate.RotorValueChanged += dkp_MoveRotate_RotorValueChanged;
					dkp_MoveRotate.ForeColor = Color.LightSteelBlue;
					}

				return dkp_MoveRotate;				
				}
			}

		public KnobWinCtrl WinCtrlKnob
			{
			get {
				if (kn_Rotate==null)
					{
					kn_Rotate = new KnobWinCtrl();
					kn_Rotate.ValueRange(-1800000, 1800000, 3600000f);					
					kn_Rotate.ForeColor = Color.LightSteelBlue;
					kn_Rotate.ValueChanged += kn_Rotate_ValueChanged;
					}

				return kn_Rotate;
				}
			}

		#region Offset and angle info

		public PointWinCtrl WinCtrlOffset
			{
			get {
				if (pt_Offset==null)
					{
					pt_Offset = new PointWinCtrl();
					pt_Offset.Orientation = Orientation.Vertical;
					pt_Offset.AxisUnitMode = AxisUnitMode;
					// The rectangle starts at (-5000, -5000) and spans 10000 in each axis, so both
					// offsets are enveloped to -5000 through 5000.
					pt_Offset.ValueEnvelope = new RectangleF(-5000f, -5000f, 10000f, 10000f);
					pt_Offset.Text = "offset";
					
					pt_Offset.UnitNumberWinCtrlX.BaseControlLabelled.ToolTip_Caption = "Horizontal offset between reference and client image at rotation pole.";
					pt_Offset.UnitNumberWinCtrlY.BaseControlLabelled.ToolTip_Caption = "Vertical offset between reference and client image at rotation pole.";
					
					// Both axis fields share one handler, so entering either value goes through
					// the same path.
					pt_Offset.UnitNumberWinCtrlX.ValueEntered += pt_Offset_UnitNumberWinCtrl_ValueEntered;
					pt_Offset.UnitNumberWinCtrlY.ValueEntered += pt_Offset_UnitNumberWinCtrl_ValueEntered;
					// Called after the handlers are attached, so the new control shows the current
					// offset and angle at once.
					UpdateOffsetAndAngle();
					}

				return pt_Offset;				
				}
			}

		public UnitNumberWinCtrl WinCtrlAngle
			{
			get {
				if (un_Angle==null)
					{
					un_Angle = new UnitNumberWinCtrl();
					un_Angle.UnitId = UnitId.Angle;
					// Allows -360 to 360 degrees; the starting value is the current AngleDegX of
					// the relative coordinate system.
					un_Angle.ValueRange = new RangeScalar(-360d,360d);
					un_Angle.Value = CoordinateSystemWithStretchImageRelative.AngleDegX;
					un_Angle.ValueEntered += un_Angle_ValueEntered;
					un_Angle.LabelText = "rotation angle";
					}

				return un_Angle;				
				}
			}
		#endregion

		#region StretchImageRelative

		/// <summary>
		/// Creates the companion stretch-point button first, because the field below refers to it
		/// as its label counter control and sizes it from its label.
		/// </summary>
		public UnitNumberWinCtrl WinCtrlStretchFactorImageRelativeX
			{
			get {
				if (un_StretchFactorImageRelativeX==null)
					{
					bt_StretchPointImageRelativeX = new ButtonWinCtrl();
					bt_StretchPointImageRelativeX.ImagePadding = ButtonImagePadding;
					bt_StretchPointImageRelativeX.PushButtonMode = true;
					bt_StretchPointImageRelativeX.PushButtonEventRepeater = false;
					bt_StretchPointImageRelativeX.Click += delegate {bt_StretchPointImageRelativeX.ContextMenuStrip.Show(Control.MousePosition.Add(ContextMenuStripOffset));};
					bt_StretchPointImageRelativeX.ContextMenuStrip = ContextMenuStripNew(bt_StretchPointImageRelativeX_ContextMenuStrip_Opening);

					un_StretchFactorImageRelativeX = new UnitNumberWinCtrl();
					un_StretchFactorImageRelativeX.UnitId = UnitId.RelativeLength;
					un_StretchFactorImageRelativeX.ValueRange = StretchFactorImageRelative_ValueRange;
					un_StretchFactorImageRelativeX.Value = StretchFactorImageRelative.X;
					un_StretchFactorImageRelativeX.ValueEntered += un_StretchFactorImageRelativeX_ValueEntered;
					un_StretchFactorImageRelativeX.ContextMenuStrip_Opening += un_StretchFactorImageRelative_ContextMenuStrip_Opening;
					un_StretchFactorImageRelativeX.LabelCounterControl = bt_StretchPointImageRelativeX;
					// Turned off so the button's height is not taken from the label; the size
					// handler sets it instead.
					un_StretchFactorImageRelativeX.BaseControlLabelled.LabelCounterWinCtrl_AssignLabelHeight = false;

					un_StretchFactorImageRelativeX.SizeChanged += un_StretchFactorImageRelativeX_SizeChanged;
					// Called once directly so the button has a size before the field ever raises
					// SizeChanged.
					un_StretchFactorImageRelativeX_SizeChanged(un_StretchFactorImageRelativeX, EventArgs.Empty);

					// Runs only after the X field exists; it is also called when the Y field is
					// created.
					UpdateStretchFactorImageRelativeSameXY();
					}

				return un_StretchFactorImageRelativeX;				
				}
			}
		/// <summary>
		/// Makes the button a square with a side of 1.5 times the label height: a 14-pixel label
		/// gives a 21 by 21 button.
		/// </summary>
		private void un_StretchFactorImageRelativeX_SizeChanged(Object ss, EventArgs ee)
			{
			Int32 a = (1.5f*un_StretchFactorImageRelativeX.BaseControlLabelled.LabelHeight(un_StretchFactorImageRelativeX.BaseControlLabelled.Label.Text)).ToInt();
			bt_StretchPointImageRelativeX.Size = new Size(a,a);
			}

		public UnitNumberWinCtrl WinCtrlStretchFactorImageRelativeY
			{
			get {
				if (un_StretchFactorImageRelativeY==null)
					{
					bt_StretchPointImageRelativeY = new ButtonWinCtrl();
					bt_StretchPointImageRelativeY.ImagePadding = ButtonImagePadding;
					bt_StretchPointImageRelativeY.PushButtonMode = true;
					bt_StretchPointImageRelativeY.PushButtonEventRepeater = false;
					bt_StretchPointImageRelativeY.Click += delegate {bt_StretchPointImageRelativeY.ContextMenuStrip.Show(Control.MousePosition.Add(ContextMenuStripOffset));};
					bt_StretchPointImageRelativeY.ContextMenuStrip = ContextMenuStripNew(bt_StretchPointImageRelativeY_ContextMenuStrip_Opening);

					un_StretchFactorImageRelativeY = new UnitNumberWinCtrl();
					un_StretchFactorImageRelativeY.UnitId = UnitId.RelativeLength;
					un_StretchFactorImageRelativeY.ValueRange = StretchFactorImageRelative_ValueRange;
					un_StretchFactorImageRelativeY.Value = StretchFactorImageRelative.Y;
					un_StretchFactorImageRelativeY.ValueEntered += un_StretchFactorImageRelativeY_ValueEntered;
					// Sets a label text here; the X field sets none in its own creation block.
					un_StretchFactorImageRelativeY.LabelText = "image y stretch";
					un_StretchFactorImageRelativeY.ContextMenuStrip_Opening += un_StretchFactorImageRelative_ContextMenuStrip_Opening;
					un_StretchFactorImageRelativeY.LabelCounterControl = bt_StretchPointImageRelativeY;
					un_StretchFactorImageRelativeY.BaseControlLabelled.LabelCounterWinCtrl_AssignLabelHeight = false;

					un_StretchFactorImageRelativeY.SizeChanged += un_StretchFactorImageRelativeY_SizeChanged;
					un_StretchFactorImageRelativeY_SizeChanged(un_StretchFactorImageRelativeY, EventArgs.Empty);

					UpdateStretchFactorImageRelativeSameXY();

					}

				return un_StretchFactorImageRelativeY;				
				}			
			}

		/// <summary>
		/// Same sizing rule as the X handler, applied to the Y button.
		/// </summary>
		private void un_StretchFactorImageRelativeY_SizeChanged(Object ss, EventArgs ee)
			{
			Int32 a = (1.5f*un_StretchFactorImageRelativeY.BaseControlLabelled.LabelHeight(un_StretchFactorImageRelativeY.BaseControlLabelled.Label.Text)).ToInt();
			bt_StretchPointImageRelativeY.Size = new Size(a,a);
			}
		#endregion

		#region Icons
		/// <summary>
		/// Returns the full grid icon when both directions are shown, a one-direction icon when
		/// only one is, and an empty table icon when neither is.
		/// </summary>
		Icon ImageGridIcon
			{
			get {
				if (ShowHorizontalGrid_ && ShowVerticalGrid_) return Resources.Icons.PreDef.GridFull;
				else if (ShowHorizontalGrid_) return Resources.Icons.PreDef.GridHorizontal;
				else if (ShowVerticalGrid_) return Resources.Icons.PreDef.GridVertical;
				else return Resources.Icons.PreDef.TableEmpty;
				}
			}
		#endregion

		#region Update

		/// <summary>
		/// Builds one tooltip and, if needed, one image, and applies them to whichever of the
		/// stretch-factor button and menu item already exist.
		/// </summary>
		private void xxx_StretchFactor_Update()
			{
			var sfir = StretchFactorImageRelative;
			var sfo = StretchFactorOverlay;

			String ToolTipText = "Image scaling\nSelect scaling factor to view image.\nClick to select scaling factor\n\n"
					+ "Selected:" 
					+ (sfir.Subtract(StretchFactorNeutral).IsNearEmpty() ? ImageToolBase.ToStringConverter_StretchFactor(StretchFactorOverlay) :
					 "\n  Image  : "+ImageToolBase.ToStringConverter_StretchFactor(sfir.Multiply(StretchFactorOverlay))
					+ "\n  Overlay: "+ImageToolBase.ToStringConverter_StretchFactor(StretchFactorOverlay))
					+ "\nAuto fit: "+StretchFactorAutoFitMode.DisplayName()
					;

			Bitmap img = Resources.Icons.PreDef.MagnifierRight.ToBitmap(ComboBoxItemIconSize);

			if (bt_StretchFactor!=null)
				{
				// The button work goes through InvokeSmart, while the menu-item branch below runs
				// directly on the calling thread.
				InvokeSmart(delegate {
					// Images are set only once per button; later calls only refresh the tooltip.
					// The true entry gets a copy with saturation 0.7.
					if (!bt_StretchFactor_Images_Assigned)
						{
						bt_StretchFactor.Images[false] = img;
						bt_StretchFactor.Images[true] = img.TransformSaturation(0.7f);
						bt_StretchFactor.Invalidate();

						bt_StretchFactor_Images_Assigned = true;
						}

					bt_StretchFactor.ToolTip_Caption = ToolTipText;
					});
				}

			if (tsmi_StretchFactor!=null)
				{
				if (!tsmi_StretchFactor_Image_Assigned)
					{
					tsmi_StretchFactor.Image = img;
					tsmi_StretchFactor_Image_Assigned = true;
					}

				tsmi_StretchFactor.ToolTipText = ToolTipText;
				}
			}

		/// <summary>
		/// Unlike the stretch-factor update, the images are reassigned on every call, because the
		/// grid icon changes with the grid flags.
		/// </summary>
		private void xxx_Grid_Update()
			{
			Bitmap img = ImageGridIcon.ToBitmap(ComboBoxItemIconSize);
			String ToolTipText = "Image scaling grid\nSelect whether horizontal and vertical scaling lines are shown.\nClick to change settings.";

			if (bt_Grid!=null)
				{
				// Both the button and the menu item are updated through InvokeSmart; each true
				// image is a copy with saturation 0.7.
				InvokeSmart(delegate {
					bt_Grid.Images[false] = img;
					bt_Grid.Images[true] = img.TransformSaturation(0.7f);
					bt_Grid.Invalidate();
					bt_Grid.ToolTip_Caption = ToolTipText;
					});
				}

			if (tsmi_Grid!=null)
				{
				InvokeSmart(delegate {
					tsmi_Grid.Image = img;
					tsmi_Grid.ToolTipText = ToolTipText;
					});
				}
			}
		#endregion
		}
	}
