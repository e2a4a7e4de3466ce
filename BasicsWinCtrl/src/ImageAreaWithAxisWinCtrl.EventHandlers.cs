/*
 * Event handlers for an image control with axes, which turn user input and property changes into
 * coordinate-system updates and repaints. Context-menu handlers clear and rebuild their item lists
 * each time a menu opens, so undo/redo history, pole options and toggles always show the current
 * state. Mouse, wheel, direction pad, knob and button handlers turn input into calls to ImageShift
 * or ImageRotationAtPole, each scaled by CoordinateSystemToolDecelerationFactor. Mouse moves are
 * measured against pt_CoordinateSystemToolStart, and CoordinateSystemRotationPole_IsPointDragging
 * holds the image still while the pole marker is dragged. Change handlers keep the axes, offset
 * and angle fields, stretch factors and the undo/redo buffer in step with the coordinate system.
 */
namespace BasicsWinCtrl {
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Drawing.Imaging;
  using System.Windows.Forms;
  using System.Xml.Serialization;



  using Basics;
  using BasicsWinCtrl;
  using BasicsWinCtrlUnsafe;
  using Directions=DirectionPadWinCtrl.Directions;
  using Drawing2D=System.Drawing.Drawing2D;
  using FormsAndTools=Basics;



  public partial class ImageAreaWithAxisWinCtrl:BaseControl, IAxisUnitMode, IRecurSerializable, ICoordinateTransition, IImageHitTest, IGraphicsContentControl, IGraphicsContent {


    /// <summary>
    /// Rebuilt on every opening, so the first item's icon and text match the current
    /// CoordinateSystemToolDecelerate. Clicking that item toggles the flag, and the deceleration
    /// speed items follow after a separator.
    /// </summary>
    private void xxx_Decelerate_Opening(ToolStripItemCollection tsic,System.EventArgs e) {
      tsic.Clear();
      tsic.Add (BaseControl.ToolStripMenuItemNew(
        CoordinateSystemToolDecelerate?
          Resources.Icons.PreDef.MoveFast.ToBitmap(BaseControl.ToolStripMenuItemIconSize):
          Resources.Icons.PreDef.MoveSlow.ToBitmap(BaseControl.ToolStripMenuItemIconSize),
        CoordinateSystemToolDecelerate?
          "Normal speed image movements (100%)":
          "Decelerate image movements",
        (ss,ee)=> {
          CoordinateSystemToolDecelerate=!CoordinateSystemToolDecelerate;
        }
      )
      );
      tsic.SeparatorAdd();
      tsic.AddRange (MenuItems_DecelerationSpeed);
    }

    private void bt_Alignments_ContextMenuStrip_Opening(object sender,CancelEventArgs e) {
      var Items=(sender as ContextMenuStrip).Items;
      // The shared filler clears the collection and adds the alignment items for
      // ButtonAlignments_GroupMenuItems.
      xxx_Alignments_Opening (Items,e);
      if (Items.Count==0)
        e.Cancel=false;
    }

    private void xxx_Alignments_Opening(ToolStripItemCollection tsic,EventArgs e) {
      // Clearing first keeps repeated openings from piling up duplicate items.
      tsic.Clear();
      tsic.AddRange (MenuItems_ImageAlignment (ButtonAlignments_GroupMenuItems));
    }

    /// <summary>
    /// The built-in items are added first, then ContextMenuStrip_RotationPole_Opening subscribers
    /// may change the collection, and the menu is cancelled only if it is still empty after both.
    /// </summary>
    private void bt_RotationPole_ContextMenuStrip_Opening(object sender,CancelEventArgs e) {
      var Items=(sender as ContextMenuStrip).Items;
      xxx_RotationPole_Opening (Items,e);
      if (ContextMenuStrip_RotationPole_Opening!=null)
        ContextMenuStrip_RotationPole_Opening(Items,e);
      e.Cancel=Items.Count==0;
    }

    /// <summary>
    /// Raised with the menu's item collection as sender, so a handler can cast it and add or remove
    /// pole items.
    /// </summary>
    public event CancelEventHandler ContextMenuStrip_RotationPole_Opening;

    private void xxx_RotationPole_Opening(ToolStripItemCollection tsic,EventArgs e) {
      tsic.Clear();
      MenuItems_ImageRotationPole
        .Iterate (tsix => tsic.Add (tsix))
      ;
    }

    /// <summary>
    /// Unlike the other openers this does not clear the menu; it inserts the stretch items in front
    /// of the Options item and appends them when that item is missing. For example, with Options at
    /// 3 and a return value of 2, the new items land at 3 and 4, the separator at 5, and Options
    /// moves to 6.
    /// </summary>
    private void un_StretchFactorImageRelative_ContextMenuStrip_Opening(object sender,CancelEventArgs e) {
      var Items=(sender as ContextMenuStrip).Items;
      var Index=BaseControl.ToolStripItemIdxFromText (BaseControl.ToolStripMenuItemText_Options,Items);
      if (Index<0)
        Index=Items.Count;
      // The return value of AddMenuItem_StretchImageRelative moves Index past the inserted items,
      // so the separator sits directly after them.
      Index+=AddMenuItem_StretchImageRelative (Items,Index);
      Items.SeparatorAdd (Index++);
      e.Cancel=Items.Count==0;
    }

    private void bt_StretchPointImageRelativeX_ContextMenuStrip_Opening(object sender,CancelEventArgs e) {
      var Items=(sender as ContextMenuStrip).Items;
      Items.Clear();
      // When X and Y share one factor, both the X and the Y button open the same combined
      // stretch-point menu.
      if (StretchFactorImageRelativeSameXY)
        AddMenuItem_StretchPointImageRelative (Items);
      else
        AddMenuItem_StretchPointImageRelativeX (Items);
      e.Cancel=Items.Count==0;
    }

    private void bt_StretchPointImageRelativeY_ContextMenuStrip_Opening(object sender,CancelEventArgs e) {
      var Items=(sender as ContextMenuStrip).Items;
      Items.Clear();
      if (StretchFactorImageRelativeSameXY)
        AddMenuItem_StretchPointImageRelative (Items);
      else
        AddMenuItem_StretchPointImageRelativeY (Items);
      e.Cancel=Items.Count==0;
    }

    private void bt_Undo_ContextMenuStrip_Opening(object sender,CancelEventArgs e) {
      var Items=(sender as ContextMenuStrip).Items;
      xxx_Undo_Opening (Items,e);
      e.Cancel=Items.Count==0;
    }

    /// <summary>
    /// Image size and resolution fall back to Size.Empty and PointF.Empty when there is no image,
    /// so the history labels can still be formatted.
    /// </summary>
    private void xxx_Undo_Opening(ToolStripItemCollection tsic,EventArgs e) {
      tsic.Clear();
      var cs_Current=CoordinateSystem;
      var ReferenceSize_pix=Image.IsNotNullOrEmpty()?Image.Size:Size.Empty;
      var Resolution_dpi=Image.IsNotNullOrEmpty()?Image.Resolution():PointF.Empty;
      tsic.Add (BaseControl.ToolStripMenuItemNew(
        Resources.Icons.PreDef.Undo.ToBitmap(BaseControl.ToolStripMenuItemIconSize),
        ToolStripItemUndoTag,
        (ss,ee)=>Undo(),
        enabled:CoordinateSystemUndoRedo.Length_Undo>0
      )
      );
      tsic.Add (BaseControl.ToolStripMenuItemNew(
        Resources.Icons.PreDef.Undo.ToBitmapOverlay(BaseControl.ToolStripMenuItemIconSize,0.7f,ContentAlignment.TopLeft).MakeTransparent(0.5f).Overlay (
        Resources.Icons.PreDef.All.ToBitmap(BaseControl.ToolStripMenuItemIconSize),0.6f,ContentAlignment.BottomRight),
        $"Undo all ({CoordinateSystemUndoRedo.Length_Undo})",
        (ss,ee)=>UndoAll(),
        enabled:CoordinateSystemUndoRedo.Length_Undo>0
      )
      );
      tsic.SeparatorAdd();
      // The submenu lists the buffer section that starts at CoordinateSystemUndoRedo.Index; ix is
      // the position inside that section and is passed straight to Undo(ix). The last argument
      // flags the entry that SameAs the current coordinate system.
      tsic.Add (BaseControl.ToolStripMenuItemNew("Select",
        CoordinateSystemUndoRedo
        .ToArray()
        .Section (CoordinateSystemUndoRedo.Index)
        .Convert ((csx,ix)=>BaseControl.ToolStripMenuItemNew(
          ToStringConverter_CoordinateSystemF (csx,StretchFactorOverlay,AxisUnitMode,Resolution_dpi,ReferenceSize_pix,UnitSystem),
          (ss,ee)=>Undo(ix),csx.SameAs (cs_Current)))
        )
      );
      tsic.SeparatorAdd();
      AddMenuItem_CoordinateSystemUndoRedoClear (tsic);
    }

    private void bt_Redo_ContextMenuStrip_Opening(object sender,CancelEventArgs e) {
      var Items=(sender as ContextMenuStrip).Items;
      xxx_Redo_Opening (Items,e);
      e.Cancel=Items.Count==0;
    }

    /// <summary>
    /// Same layout as the undo menu, but it reads the redo counts and the leading section of the
    /// buffer.
    /// </summary>
    private void xxx_Redo_Opening(ToolStripItemCollection tsic,EventArgs e) {
      tsic.Clear();
      var cs_Current=CoordinateSystem;
      var ReferenceSize_pix=Image.IsNotNullOrEmpty()?Image.Size:Size.Empty;
      var Resolution_dpi=Image.IsNotNullOrEmpty()?Image.Resolution():PointF.Empty;
      tsic.Add (BaseControl.ToolStripMenuItemNew(
        Resources.Icons.PreDef.Redo.ToBitmap(BaseControl.ToolStripMenuItemIconSize),
        ToolStripItemRedoTag,
        (ss,ee)=>Redo(),
        enabled:CoordinateSystemUndoRedo.Length_Redo>0
      )
      );
      tsic.Add (BaseControl.ToolStripMenuItemNew(
        Resources.Icons.PreDef.Redo.ToBitmapOverlay(BaseControl.ToolStripMenuItemIconSize,0.7f,ContentAlignment.TopRight).MakeTransparent(0.5f).Overlay (
        Resources.Icons.PreDef.All.ToBitmap(BaseControl.ToolStripMenuItemIconSize),0.6f,ContentAlignment.BottomLeft),
        $"Redo all ({CoordinateSystemUndoRedo.Length_Redo})",
        (ss,ee)=>RedoAll(),
        enabled:CoordinateSystemUndoRedo.Length_Redo>0
      )
      );
      tsic.SeparatorAdd();
      // Section(0, Index+1) is reversed before Convert, so ix counts from the section's last entry
      // backwards and Redo(ix) receives that reversed position.
      tsic.Add (BaseControl.ToolStripMenuItemNew("Select",
        CoordinateSystemUndoRedo
        .ToArray()
        .Section (0,CoordinateSystemUndoRedo.Index+1)
        .Reverse()
        .Convert ((csx,ix)=>BaseControl.ToolStripMenuItemNew(
          ToStringConverter_CoordinateSystemF (csx,StretchFactorOverlay,AxisUnitMode,Resolution_dpi,ReferenceSize_pix,UnitSystem),
          (ss,ee)=>Redo(ix),csx.SameAs (cs_Current)))
        )
      );
      tsic.SeparatorAdd();
      AddMenuItem_CoordinateSystemUndoRedoClear (tsic);
    }


    /// <summary>
    /// The base painting runs first, then each visible axis draws itself on top; a snapshot of
    /// AxisVisible_ is iterated.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e) {
      base.OnPaint(e);
      try {
        AxisVisible_
          .ToArray()
          .Iterate (adx => Axis[adx].DrawAxis (e))
        ;
      } catch (Exception exc) {
        // A failure while drawing axes is reported through ExceptionRequest and does not leave
        // OnPaint.
        ExceptionRequest ($"{GetType().Name}.OnPaint: Exception drawing axes.",exc);
      }
    }

    private void ImageAreaControl_Paint(object sender,PaintEventArgs e) {
      // Do not show any cross lines and grid lines when this control is being resized at the moment
      if (ClientRectangle.Size.DimMin() < ClientRectangle_DimMaxMin)
        return;
      // Without an image there is nothing to align the grid or the cross with, so nothing is
      // drawn.
      if (Image != null) {
        var r=Image.Size.ToRectangle();
        var g=e.Graphics;

        // Resetting to the identity matrix makes every line below use plain control pixel
        // coordinates, whatever transform was set before.
        g.Transform=new Drawing2D.Matrix();
        try {
          // let the grid infont of the image and use the remain area of the axis, normally this area is not visible but we need it for the grid
          var r2=ImageAreaControl_.Size.ToRectangle();
          // Each line is drawn twice: solid in a lightened colour, then dashed in a darkened
          // colour on top, so it stays visible over light and dark image regions. A custom dash
          // pattern on GridPen_ is copied; any other style falls back to 3.9/3.9.
          if (ShowGridEnabled) {
            using (var pVisible=new Pen(GridPen_.Color.Lighten(96),GridPen_.Width)) {
              pVisible.DashStyle=Drawing2D.DashStyle.Solid;
              using (var pInvisible=new Pen(GridPen_.Color.Darken(96),GridPen_.Width)) {
                pInvisible.DashStyle=Drawing2D.DashStyle.Custom;
                if (GridPen_.DashStyle==Drawing2D.DashStyle.Custom)
                  pInvisible.DashPattern=GridPen_.DashPattern;
                else
                  pInvisible.DashPattern=new float[] {3.9f,3.9f};
                if (ShowVerticalGrid_) {
                  // The spacing comes from the top axis, else the bottom axis, else the image size
                  // divided by the top axis's TicksMajor. For example, an 800 px wide image with
                  // 10 major ticks gives 80 px between vertical lines.
                  PointF tof;
                  if (AxisVisible.Contains (AlignmentDirection.Top))
                    tof=Axis[AlignmentDirection.Top].TickMajorOffset;
                  else if (AxisVisible.Contains (AlignmentDirection.Bottom))
                    tof=Axis[AlignmentDirection.Bottom].TickMajorOffset;
                  else
                    tof=new PointF((float)(r.Width/Axis[AlignmentDirection.Top].TicksMajor),(float)(r.Height/Axis[AlignmentDirection.Top].TicksMajor));
                  var x=(float)r2.Left;
                  // x-points
                  if (tof.X>0)
                    for(;;) {
                      // The loop always draws the line at r2.Left and stops only after x passes
                      // r2.Right, so a line that lands exactly on Right is still drawn.
                      g.DrawLine (pVisible,x,r2.Top,x,r2.Bottom);
                      g.DrawLine (pInvisible,x,r2.Top,x,r2.Bottom);
                      x+=tof.X;
                      if (x>r2.Right)
                        break;
                    }
                }
                if (ShowHorizontalGrid_) {
                  // The horizontal grid takes its spacing only from the left axis, with no
                  // fallback to another axis.
                  var tof=Axis[AlignmentDirection.Left].TickMajorOffset;;
                  var y=(float)r2.Top;
                  // y-points
                  if (tof.Y>0)
                    for(;;) {
                      g.DrawLine (pVisible,r2.Left,y,r2.Right,y);
                      g.DrawLine (pInvisible,r2.Left,y,r2.Right,y);
                      y+=tof.Y;
                      if (y>r2.Bottom)
                        break;
                    }
                }
              }
            }
          }
          //
          if (CenterCrossVisible && CenterCrossEnabled) {
            using (var pVisible=new Pen(CenterCrossPen_.Color.Lighten(96),CenterCrossPen_.Width)) {
              pVisible.DashStyle=Drawing2D.DashStyle.Solid;
              using (var pInvisible=new Pen(CenterCrossPen_.Color.Darken(96),CenterCrossPen_.Width)) {
                pInvisible.DashStyle=Drawing2D.DashStyle.Custom;
                if (CenterCrossPen_.DashStyle==Drawing2D.DashStyle.Custom)
                  pInvisible.DashPattern=CenterCrossPen_.DashPattern;
                else
                  pInvisible.DashPattern=new float[] {3.9f,3.9f};
                // The cross spans the whole area r2 through CenterCrossLocationOriginal, using the
                // same light and dark pen pairing as the grid.
                var p=CenterCrossLocationOriginal;
                var x=p.X;
                var y=p.Y;
                g.DrawLine (pVisible,r2.Left,y,r2.Right,y);
                g.DrawLine (pInvisible,r2.Left,y,r2.Right,y);
                g.DrawLine (pVisible,x,r2.Top,x,r2.Bottom);
                g.DrawLine (pInvisible,x,r2.Top,x,r2.Bottom);
              }
            }
          }
        } catch (Exception exc) {
          ExceptionRequest ($"{GetType().Name}.ClientControl_Paint: Exception drawing grid lines.",exc);
        }
      }
    }

    private void ImageAreaControl_MouseMove(object sender,MouseEventArgs e) {
      if (!MouseEventHandlingPermitted)
        return;
      try {
        var p_mouse=ImageAreaControl_.PointToClient (MousePosition);
        // The pole marker is hit-tested with tolerances 15 and 15. Over the pole the image area
        // keeps its cursor; elsewhere the default cursor is restored at the end.
        var hp_cs=bps_CoordinateSystemRotationPole.HitTest (p_mouse,15,15);
        var nc=hp_cs.InFrame?ImageAreaControl_.Cursor:Cursors.Default;
        var pc=CoordinateSystemRotationPoleOriginal;

        // Dragging the pole is allowed only while the pointer is over it and
        // CoordinateSystemRotationPoleDraggingAllowed is set.
        bps_CoordinateSystemRotationPole.PointDraggingAllowed=hp_cs.InFrame && CoordinateSystemRotationPoleDraggingAllowed;
        // Once set, the flag stays true until MouseDown, MouseUp or MouseEnter clears it, so the
        // image does not move even after the pointer leaves the pole frame during a drag.
        if (bps_CoordinateSystemRotationPole.IsPointDragging)
          CoordinateSystemRotationPole_IsPointDragging=true;
        switch (CoordinateSystemToolMode) {
        case CoordinateSystemToolModes.Move:
          if (ImageDraggingAllowed_ && !CoordinateSystemRotationPole_IsPointDragging && !hp_cs.InFrame && e.Button==MouseButtons.Left) {
            // Move mode shifts by the pointer's movement since the previous event, scaled by the
            // deceleration factor. For example, 10 px to the right at factor 0.5 shifts the image
            // by 5 px.
            var d=p_mouse.Subtract (pt_CoordinateSystemToolStart).ToPointF().Multiply (CoordinateSystemToolDecelerationFactor);
            ImageShift(d);
          }
          break;
        case CoordinateSystemToolModes.Rotate:
          if (ImageDraggingAllowed_ && !CoordinateSystemRotationPole_IsPointDragging && !hp_cs.InFrame && !bps_CoordinateSystemRotationPole.IsPointDragging && e.Button==MouseButtons.Left) {
            // Rotate mode turns the image by the change in polar angle of the pointer around the
            // pole between the previous and current event. For example, a 12° sweep at factor 0.5
            // rotates by 6°.
            ImageRotationAtPole((p_mouse.ToPointF().Subtract (pc).ToPointPolarF().AlphaDeg - pt_CoordinateSystemToolStart.ToPointF().Subtract (pc).ToPointPolarF().AlphaDeg) * CoordinateSystemToolDecelerationFactor);
          }
          break;
        }
        // The reference point is updated on every move, so each event applies only the movement
        // since the last one and the steps add up over a drag.
        pt_CoordinateSystemToolStart=p_mouse;
        ImageAreaControl_.Cursor=nc;
      } catch (Exception exc) {
        ExceptionRequest ($"{GetType().Name}.ImageAreaControl_MouseMove: Exception handling mouse action.",exc);
      }
    }

    private void ImageAreaControl_MouseEnter(object sender,EventArgs e) {
      CoordinateSystemRotationPole_IsPointDragging=false;
    }

    private void ImageAreaControl_MouseUp(object sender,MouseEventArgs e) {
      CoordinateSystemRotationPole_IsPointDragging=false;
    }

    /// <summary>
    /// A single press records the drag start point. A double click on the pole switches the tool
    /// mode to its Flip() counterpart.
    /// </summary>
    private void ImageAreaControl_MouseDown(object sender,MouseEventArgs e) {
      if (!MouseEventHandlingPermitted)
        return;
      try {
        CoordinateSystemRotationPole_IsPointDragging=false;
        switch (e.Clicks) {
        case 1:
          pt_CoordinateSystemToolStart=ImageAreaControl_.PointToClient (MousePosition);
          break;
        case 2:
          var hp_cs=bps_CoordinateSystemRotationPole.HitTest (ImageAreaControl_.PointToClient (MousePosition));
          if (hp_cs.InFrame)
            CoordinateSystemToolMode=CoordinateSystemToolMode.Flip();
          break;
        default:
          break;
        }
      } catch (Exception exc) {
        ExceptionRequest($"{GetType().Name}.ImageAreaControl_MouseDown: Exception handling mouse action.", exc);
      }
    }

    private void ImageAreaControl_MouseWheel(object sender,MouseEventArgs e) {
      if (!MouseEventHandlingPermitted)
        return;
      // The wheel rotates about the pole, converted through CoordinateSystem.FromOrg. One notch
      // with Delta 120 gives 120 × −0.005 = −0.6 × StepRotate × deceleration factor.
      const float Factor=-0.005f;
      ImageAreaControl_.RelativeRotationAt (e.Delta*Factor*StepRotate*CoordinateSystemToolDecelerationFactor,CoordinateSystem.FromOrg (CoordinateSystemRotationPoleOriginal));
    }

    private void dkp_MoveRotate_ButtonDown(object sender,DirectionPadEventArgs args) {
      // Straight directions reuse the button handlers; diagonals shift both axes by full steps at
      // once. North and west use negative offsets.
      switch (args.ButtonDirection) {
      case Directions.E:
        ButtonMoveRight_Click (null,System.EventArgs.Empty);
        break;
      case Directions.W:
        ButtonMoveLeft_Click (null,System.EventArgs.Empty);
        break;
      case Directions.N:
        ButtonMoveUp_Click (null,System.EventArgs.Empty);
        break;
      case Directions.S:
        ButtonMoveDown_Click (null,System.EventArgs.Empty);
        break;
      case Directions.SE:
        ImageShift (StepHorizontal*CoordinateSystemToolDecelerationFactor,StepVertical*CoordinateSystemToolDecelerationFactor);
        break;
      case Directions.NE:
        ImageShift (StepHorizontal*CoordinateSystemToolDecelerationFactor,-StepVertical*CoordinateSystemToolDecelerationFactor);
        break;
      case Directions.SW:
        ImageShift (-StepHorizontal*CoordinateSystemToolDecelerationFactor,StepVertical*CoordinateSystemToolDecelerationFactor);
        break;
      case Directions.NW:
        ImageShift (-StepHorizontal*CoordinateSystemToolDecelerationFactor,-StepVertical*CoordinateSystemToolDecelerationFactor);
        break;
      }
    }

    private void kn_Rotate_ValueChanged(object sender,EventArgs e) {
      // Only the change since the stored knob value is applied, in quarter units. A move from 10
      // to 14 rotates by 1 × StepRotate × deceleration factor.
      var Angle=(kn_Rotate.Value-kn_Rotate_Value)*0.25f;
      kn_Rotate_Value=kn_Rotate.Value;
      ImageRotationAtPole (Angle*StepRotate*CoordinateSystemToolDecelerationFactor);
    }

    private void dkp_MoveRotate_RotorValueChanged(object sender,EventArgs e) {
      // Same incremental scheme as the knob, applied to the direction pad's rotor value.
      var Angle=(dkp_MoveRotate.RotorValue-dkp_MoveRotate_RotorValue)*0.25f;
      dkp_MoveRotate_RotorValue=dkp_MoveRotate.RotorValue;
      ImageRotationAtPole (Angle*StepRotate*CoordinateSystemToolDecelerationFactor);
    }

    private void ButtonRotateRight_Click(object ss,EventArgs ee) {
      ImageRotationAtPole (StepRotate*CoordinateSystemToolDecelerationFactor);
    }

    private void ButtonRotateLeft_Click(object ss,EventArgs ee) {
      ImageRotationAtPole (-StepRotate*CoordinateSystemToolDecelerationFactor);
    }

    private void ButtonMoveDown_Click(object ss,EventArgs ee) {
      ImageShift (0,StepVertical*CoordinateSystemToolDecelerationFactor);
    }

    private void ButtonMoveUp_Click(object ss,EventArgs ee) {
      ImageShift (0,-StepVertical*CoordinateSystemToolDecelerationFactor);
    }

    private void ButtonMoveRight_Click(object ss,EventArgs ee) {
      ImageShift (StepHorizontal*CoordinateSystemToolDecelerationFactor,0);
    }

    private void ButtonMoveLeft_Click(object ss,EventArgs ee) {
      ImageShift (-StepHorizontal*CoordinateSystemToolDecelerationFactor,0);
    }

    private void ButtonUndo_Click(object ss,EventArgs ee) {
      // With Shift held, up to 10 steps are undone, limited to what the buffer holds. With 4 undo
      // entries, Shift undoes 4.
      var n=(ModifierKeys == Keys.Shift ? 10 : 1).Min (CoordinateSystemUndoRedo.Length_Undo);
      Undo (n);
    }

    private void ButtonRedo_Click(object ss,EventArgs ee) {
      var n=(ModifierKeys == Keys.Shift ? 10 : 1).Min (CoordinateSystemUndoRedo.Length_Redo);
      Redo (n);
    }

    /// <summary>
    /// When X and Y are linked, the entered X value is written to both components; otherwise Y
    /// keeps its current value.
    /// </summary>
    private void un_StretchFactorImageRelativeX_ValueEntered(object sender,EventArgs e) {
      var s=un_StretchFactorImageRelativeX.Value.ToFloat();
      StretchFactorImageRelative=new PointF(s,StretchFactorImageRelativeSameXY?s:StretchFactorImageRelative.Y);
    }

    private void un_StretchFactorImageRelativeY_ValueEntered(object sender,EventArgs e) {
      var s=un_StretchFactorImageRelativeY.Value.ToFloat();
      StretchFactorImageRelative=new PointF(StretchFactorImageRelativeSameXY?s:StretchFactorImageRelative.X,s);
    }

    /// <summary>
    /// Ignored until the control has loaded, when layout data may not exist yet.
    /// </summary>
    private void this_UnitsWatchedStandardChanged(object sender,EventArgs e) {
      if (Loaded) {
        UpdateControl ();
        InvalidateAxis();
      }
    }

    private void this_ForeColorChanged(object sender,EventArgs e) {
      UpdateAxisGeneralData();
    }

    private void this_SizeChanged(object ss,EventArgs ee) {
      if (Loaded) {
        UpdateControl();
        UpdateStretchFactor();
      }
    }

    /// <summary>
    /// UpdateControl runs again after the stretch factor and pole point have been updated, so it
    /// works with their new values.
    /// </summary>
    private void this_Load(object sender,EventArgs e) {
      UpdateControl();
      UpdateStretchFactor();
      UpdateCoordinateSystemRotationPolePointToLastKnown();
      UpdateControl ();
    }

    /// <summary>
    /// Undo and redo set CoordinateSystemUndoRedoActive, so the states they restore are not
    /// recorded again. Every other change stores a CloneSmart copy of the system.
    /// </summary>
    private void this_CoordinateSystemChanged(object sender,EventArgs e) {
      // ItSelf; store changes in the undo/redo buffer
      if (!CoordinateSystemUndoRedoActive)
        CoordinateSystemUndoRedo.Add (CoordinateSystem.CloneSmart());
      // Sync Axis and Grid
      if (CoordinateSystemActive)
        return;
      // The axes are rebuilt only when the stretch factor differs noticeably from the last known
      // one. Pure shifts and rotations skip that step and refresh only the offset, angle and
      // stretch fields.
      if (!CoordinateSystem_StretchFactorSystem_LastKnown.Subtract (CoordinateSystem.StretchFactorSystem).IsNearEmpty()) {
        UpdateAxisImageData (false);
        InvalidateAxis ();
        CoordinateSystem_StretchFactorSystem_LastKnown=CoordinateSystem.StretchFactorSystem;
      }
      UpdateOffsetAndAngle ();
      xxx_StretchFactor_Update ();
    }

    /// <summary>
    /// Skipped while SetObjectDataActive is set. Otherwise the pole marker takes the new overlay
    /// stretch factor before the stretch fields and axes are refreshed.
    /// </summary>
    private void this_StretchFactorOverlayChanged(object sender,EventArgs e) {
      if (SetObjectDataActive)
        return;
      bps_CoordinateSystemRotationPole.StretchFactor=StretchFactorOverlay;
      // update
      xxx_StretchFactor_Update();
      UpdateAxisImageData (false);
      InvalidateAxis();
    }

    private void this_StretchFactorImageRelativeChanged(object sender,EventArgs e) {
      xxx_StretchFactor_Update();
    }

    private void this_AdjustForResolutionImageVsImageOverlayChanged(object sender,EventArgs e) {
      // When the pole moves with the image, it is set back to its last known image pixel so it
      // stays on the same spot after the resolution setting changes.
      if (CoordinateSystemRotationPoleMoveWithImage)
        CoordinateSystemRotationPoleImagePixel=CoordinateSystemRotationPolePointImagePixelLastKnown;
      UpdateOffsetAndAngle ();
    }

    private void pt_Offset_UnitNumberWinCtrl_ValueEntered(object sender,EventArgs e) {
      if (pt_Offset!=null) {
        // The pole's image pixel is saved before the shift and restored afterwards when the pole
        // moves with the image, so the pole keeps that pixel.
        var p0=CoordinateSystemRotationPoleImagePixel;
        var sr=StretchFactorRatioImageVsImageOverlay;
        var sa=StretchFactorResolutionImageVsImageOverlay;
        switch (AxisScalingMode) {
        case AxisScalingModes.ImageOverlay:
          // Both the current pole position and the entered value are divided by the stretch ratio,
          // and by the resolution ratio when that adjustment is on. The difference is scaled back
          // and applied as a relative shift. For example, sr=(2,2) with no adjustment, pole
          // (10,10), entry (14,10) and StretchFactorOverlay 1 give (7−5, 5−5) × 2 = (4,0).
          var ro0=CoordinateSystemRotationPoleOverlay.Divide (sr);
          var r50=pt_Offset.Value.Divide (sr);
          if (AdjustForResolutionImageVsImageOverlay) {
            ro0=ro0.Divide (sa);
            r50=r50.Divide (sa);
          }
          ImageAreaControl_.RelativeShift (r50.Subtract (ro0).Multiply (sr).Multiply (StretchFactorOverlay));
          break;
        case AxisScalingModes.Image:
          var ri0=CoordinateSystemRotationPoleOverlay.Divide (sr);
          var r5i=pt_Offset.Value.Divide (sr);
          // In Image mode only the pole is divided by the resolution ratio when the adjustment is
          // on; otherwise the entered value is multiplied by it.
          if (AdjustForResolutionImageVsImageOverlay)
            ri0=ri0.Divide (sa);
          else
            r5i=r5i.Multiply (sa);
          ImageAreaControl_.RelativeShift (r5i.Subtract (ri0).Multiply (sr).Multiply (StretchFactorOverlay));
          break;
        default:
          // For any other enum value the field is set to NaN and no shift is made.
          pt_Offset.Value=new PointF (float.NaN,float.NaN);
          break;
        }
        if (CoordinateSystemRotationPoleMoveWithImage)
          CoordinateSystemRotationPoleImagePixel=p0;
      }
    }

    private void un_Angle_ValueEntered(object sender,EventArgs e) {
      if (un_Angle!=null) {
        // Sets an absolute angle, turning about the pole's image pixel rather than by a relative
        // step.
        ImageAreaControl_.AbsoluteRotationAt ((float)un_Angle.Value,CoordinateSystemRotationPoleImagePixel);
      }
    }

    private void bps_CoordinateSystemRotationPole_PointChanged(object sender,EventArgs e) {
      if (SetObjectDataActive)
        return;
      // A pole point that is not regular resets the pole to its default position relative to the
      // image. A valid point is stored as last known and then refreshes the offset and angle
      // fields.
      if (!bps_CoordinateSystemRotationPole.Point.IsRegular())
        CoordinateSystemRotationPoleRelativeImage=CoordinateSystemRotationPoleRelativeImage_Default;
      else {
        UpdateCoordinateSystemRotationPolePointToLastKnown ();
        UpdateOffsetAndAngle ();
      }
    }

    private void ImageAreaControl_Scroll(object sender,ScrollEventArgs e) {
      UpdateAxisImageData(false);
      InvalidateAxis();
      // The axes always follow the scroll. The image area is repainted only when a grid or the
      // centre cross is drawn, because those lines use control coordinates.
      if (Image!=null && (ShowHorizontalGrid_ || ShowVerticalGrid_ || (CenterCrossVisible && CenterCrossEnabled)))
        ImageAreaControl_.Invalidate();
    }

    private void Axis_UnitFormatRequested(object sender,UnitFormatRequestedEventArgs args) {
      // Forwards the axis request with this control as sender, so subscribers do not deal with the
      // individual axes.
      AxisUnitFormatRequested?.Invoke (this,args);
    }

    private void ImageAreaControl_ImageChanged(object sender, EventArgs e) {
      // The stretch factor is recomputed only when an auto-fit mode is active; with None a new
      // image keeps the current scale.
      if (StretchFactorAutoFitMode != BitmapManagedTool_AutoFitModes.None)
        UpdateStretchFactor();
    }

    private void ImageAreaControl_ImageOverlayChanged(object sender, EventArgs e) {
      if (StretchFactorAutoFitMode != BitmapManagedTool_AutoFitModes.None)
        UpdateStretchFactor();
    }

    private void CoordinateSystemUndoRedo_BufferChanged(object sender, EventArgs e) {
      // Keeps the enabled state of the undo and redo buttons and toolbar items in step with the
      // buffer; each may be null and is then skipped.
      if (bt_Redo!=null)
        bt_Redo.Enabled=CoordinateSystemUndoRedo.CanRedo;
      if (bt_Undo!=null)
        bt_Undo.Enabled=CoordinateSystemUndoRedo.CanUndo;
      if (tsb_Redo!=null)
        tsb_Redo.Enabled=CoordinateSystemUndoRedo.CanRedo;
      if (tsb_Undo!=null)
        tsb_Undo.Enabled=CoordinateSystemUndoRedo.CanUndo;
    }

    /// <summary>
    /// Chooses which pixel grid pt_Offset values refer to when an offset is entered: the image or
    /// the image overlay.
    /// </summary>
    public enum AxisScalingModes { 
      Image, 
      ImageOverlay,
    }
  }
}
