using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Basics;

namespace BasicsWinCtrl
{
  /// <summary>
  /// The DragDropOutline is an alternative support for control drag and drop with better methods
  /// than are available in .NET.  Only a single drag and drop can be supported at a time over the
  /// entire application so made static in design.  
  ///
  /// A control is 'dragged' by selecting it a dragging it within its parent control, which is the
  /// control being refereed here and not the Windows parent.  On release of the control from the
  /// drag the control to be moved is 'dropped' at its new location.  During the drag of a control
  /// the control shows little or no dragging but instead displays a visual indication where the 
  /// control will end up as it is dragged.  The displayed indicator can be specifically managed
  /// and even changed over time to match the situation.  Should the dragged control have reached an
  /// undesirable location, the drop indicator's rectangle can be moved to any place the control is
  /// allowed to be placed and the control will naturally move to that new location.
  /// </summary>
  public static class DragDropOutline
  {
    /// <summary>
    /// Event args for drag and drop event
    /// </summary>
    public class DragDropEventArgs :
      EventArgs
    {
      /// <summary>
      /// Screen rectangle of the place the drag began
      /// </summary>
      public Rectangle RectangleDragFrom;
      /// <summary>
      /// Screen rectangle of the place the drop is currently planned
      /// </summary>
      public Rectangle RectangleDropAt;
      /// <summary>
      /// Movement in screen coordinates from drag start to now
      /// </summary>
      public Point DistanceMoved;
      /// <summary>
      /// Default constructor
      /// </summary>
      public DragDropEventArgs()
      {
      }
      /// <summary>
      /// Full constructor for this class
      /// </summary>
      /// <param name="RectangleDragFrom">Screen rectangle of drag area</param>
      /// <param name="RectangleDropAt">Screen rectangle of drop area</param>
      /// <param name="DistanceMoved">Nominal distance between drag and drop</param>
      public DragDropEventArgs(
        Rectangle RectangleDragFrom, Rectangle RectangleDropAt, Point DistanceMoved)
      {
        // All three values are in screen coordinates.
        this.RectangleDragFrom = RectangleDragFrom;
        this.RectangleDropAt = RectangleDropAt;
        this.DistanceMoved = DistanceMoved;
      }
    }
    /// <summary>
    /// Delegate for drag or drop events
    /// </summary>
    /// <param name="sender">Owner</param>
    /// <param name="args">Event args for call</param>
    public delegate void DragDropEventHandler(object sender, DragDropEventArgs args);

    #region Data Element
    //=====================

    static FrameStyle Outline_FrameStyle = FrameStyle.Thick;
    /// <summary>
    /// Colour passed to DrawReversibleFrame; changing it during a drag would stop the old frame
    /// from being erased exactly.
    /// </summary>
    public static Color Outline_Color = SystemColors.ControlDark;

    /// <summary>
    /// Cursor that appears while dragging
    /// </summary>
    public static Cursor Outline_Cursor = Cursors.Default;
    /// <summary>
    /// Cursor that appears while dropping for showing where the box to be placed
    /// </summary>
    public static Cursor Outline_IndicatorCursor = new Size(8, 8).ToCursor();

    /// <summary>
    /// Mouse position in screen coordinates when the drag started; MouseMove treats Point.Empty as
    /// no drag in progress.
    /// </summary>
    static Point pt_Start = Point.Empty;
    static Rectangle Outline_Rectangle = Rectangle.Empty;
    static Control Outline_Control = null;
    static DragDropEventHandler Outline_DropEventHandler = null;
    static DragDropEventHandler Outline_DragEventHandler = null;

    /// <summary>
    /// One shared instance is reused for every event, so handlers should not keep it after the
    /// call.
    /// </summary>
    static DragDropEventArgs Outline_DragDropEventArgs = 
      new DragDropEventArgs();

    #endregion Data Element
        
    /// <summary>
    /// Start a drag drop session in which the drag portion fires no events and only handles
    /// the movement of the drop display.
    /// </summary>
    /// <param name="Control">Control to drag</param>
    /// <param name="DropEventHandler">Event handler to call when the control is dropped</param>
    public static void Outline_Start(Control Control, DragDropEventHandler DropEventHandler)
    {
      Outline_Start(Control, null, DropEventHandler);
    }
    /// <summary>
    /// Start a drag drop session in which the drag portion fires an event handler to handle
    /// drag movement updating.
    /// </summary>
    /// <param name="Control">Control to drag</param>
    /// <param name="DragEventHandler">Event handler on drag to call (may be null)</param>
    /// <param name="DropEventHandler">Event handler on drop to call (may be null)</param>
    public static void Outline_Start(
      Control Control, 
      DragDropEventHandler DragEventHandler, 
      DragDropEventHandler DropEventHandler)
    {      
      // The drag has to begin while a button is held down; otherwise no MouseUp would arrive to
      // end it.
      if (Control == null)
        throw new Exception("DragDropOutline.Start: Cannot drag from a null control.");

      if (Control.MouseButtons == MouseButtons.None)
        throw new Exception(
          "DragDropOutline.Start: Cannot drag from a control without pressing a mouse button.");

      // Only one drag can be active at a time; any earlier drag is stopped and its frame erased
      // first.
      Outline_Stop();

      Outline_Control = Control;
      if (Outline_Cursor != null)
        Cursor.Current = Outline_Cursor;

      Outline_DropEventHandler = DropEventHandler;
      Outline_DragEventHandler = DragEventHandler;

      Control.MouseMove += Control_MouseMove;
      Control.MouseUp += Control_MouseUp;

      // Recorded after the handlers are attached, and is what makes MouseMove treat the drag as
      // active.
      pt_Start = Control.MousePosition;

      // A reversible frame is drawn in XOR mode, so the same call made a second time erases it;
      // every draw must be paired with one.
      Outline_Rectangle = Outline_Control.PointToScreen(Point.Empty).ToRectangle(Outline_Control.Size);
      ControlPaint.DrawReversibleFrame(Outline_Rectangle, Outline_Color, Outline_FrameStyle);
    }
    /// <summary>
    /// Immediately stop the outline drag.  
    /// </summary>
    public static void Outline_Stop()
    {
      // Does nothing when no drag is active, so calling it twice is harmless.
      if (Outline_Control != null)
      {
        Outline_Control.MouseMove -= Control_MouseMove;
        Outline_Control.MouseUp -= Control_MouseUp;

        // Erases the last frame drawn. This must run before Outline_Rectangle changes again.
        ControlPaint.DrawReversibleFrame(Outline_Rectangle, Outline_Color, Outline_FrameStyle);

        pt_Start = Point.Empty;
        Outline_Control = null;
        Outline_DropEventHandler = null;
        Outline_DragEventHandler = null;
      }
    }
    /// <summary>
    /// Upon mouse up the drag ends and the outline stops being drawn.  The drop event handler is called.
    /// </summary>
    /// <param name="sender">Unused</param>
    /// <param name="e">Unused</param>
    static void Control_MouseUp(object sender, MouseEventArgs e)
    {
      // The values are read before Outline_Stop clears the shared state.
      Control ctl = Outline_Control;
      if (ctl != null)
      {
        Outline_DragDropEventArgs.DistanceMoved = Control.MousePosition.Subtract(pt_Start);
        Outline_DragDropEventArgs.RectangleDragFrom = ctl.RectangleScreen();
        Outline_DragDropEventArgs.RectangleDropAt = Outline_Rectangle;

        DragDropEventHandler evt = Outline_DropEventHandler;
        DragDropEventArgs args = Outline_DragDropEventArgs;

        // Stopping before the handler runs means the handler sees a screen with no frame and may
        // start a new drag.
        Outline_Stop();

        if (evt != null)
          evt(ctl, args);
      }
    }
    /// <summary>
    /// Upon mouse move the outline is moved to where it is to be drawn and, if a drag handler is assigned,
    /// it is called.
    /// </summary>
    /// <param name="sender">Unused</param>
    /// <param name="e">Unused</param>
    static void Control_MouseMove(object sender, MouseEventArgs e)
    {
      // Moves that arrive after Outline_Stop, or before the start point is recorded, are ignored.
      if (pt_Start != Point.Empty)
      {
        //Erase outline at old position
        ControlPaint.DrawReversibleFrame(Outline_Rectangle, Outline_Color, Outline_FrameStyle);

        //Compute new position
        Point pt_now = Control.MousePosition;
        // The offset from the start point is converted from this control's client area to the
        // screen to give the frame's new top-left corner.
        Point pt_move = Outline_Control.PointToScreen(pt_now.Subtract(pt_Start));
        Outline_Rectangle = pt_move.ToRectangle(Outline_Control.Size);

        //If the drag event is set then inform the handler of this potential movement
        //and allow them to update the location and size to be used.
        if (Outline_DragEventHandler != null)
        {
          // The handler may change RectangleDropAt to adjust or snap the place where the drop will
          // land.
          Outline_DragDropEventArgs.RectangleDropAt = Outline_Rectangle;
          Outline_DragDropEventArgs.RectangleDragFrom = Outline_Control.RectangleScreen();
          Outline_DragDropEventArgs.DistanceMoved = pt_now.Subtract(pt_Start);

          Outline_DragEventHandler(Outline_Control, Outline_DragDropEventArgs);
          //So drag event handle sees the rectangle, rather than the move, then update here
          Outline_Rectangle = Outline_DragDropEventArgs.RectangleDropAt;
        }

        //Draw outline at new location
        ControlPaint.DrawReversibleFrame(Outline_Rectangle, Outline_Color, Outline_FrameStyle);
      }
    }
  }
}
