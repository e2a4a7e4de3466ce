/*
 * Shows a color as a filled patch beside a dropper button, and lets the user pick a new color from
 * anywhere on screen. Turning the dropper on sets IsColorPicking, which installs a
 * MessageFilterClient on the thread of ClientControl. That filter sees mouse messages before the
 * controls do: pointer moves sample the screen color into Color64New as a preview, and a left
 * click commits it to Color64 and ends picking. While picking, the patch is painted split in two,
 * showing the committed color and the preview. With UseGrayOnly, painting and text go through a
 * shared gray color matrix, and the gray level is read from the red channel of the translated
 * color.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Basics;
using Resources;

using DrawingFormsExtensions = BasicsWinCtrl.DrawingFormsExtensions;
using ColorMatrix = System.Drawing.Imaging.ColorMatrix;

// Class: ColorPatchWinCtrl
// Controls to show the color, and to retrieve its value. Monochrome to grayscale conversion
// using the luminance of all R,G and B channels is provided.

namespace BasicsWinCtrl
{

public class ColorPatchWinCtrl : BaseControl
{
  public const float LabelCounterControlRatioMax = 1.25f;
  private static Cursor CursorDropperFull_ {get; set;}
  /// <summary>
  /// Built on first read and then shared by every instance through the static backing property.
  /// </summary>
  private static Cursor CursorDropperFull => CursorDropperFull_ ?? (CursorDropperFull_ = Resources.Icons.PreDef.CursorDropperFilledRed.ToCursor(new Point(3,29)));
  private static Cursor CursorDropperEmpty_ {get; set;}
  private static Cursor CursorDropperEmpty => CursorDropperEmpty_ ?? (CursorDropperEmpty_ = Resources.Icons.PreDef.CursorDropperEmpty.ToCursor(new Point(3,29)));
  /// <summary>
  /// Shared by painting, the gray properties and the text conversion; after Translate, the gray
  /// level is read from R.
  /// </summary>
  private static ColorMatrix ColorMatrixToGray = new ColorMatrix().ColorsGrayed();

  /// <summary>
  /// Committed color, shown in the whole patch, or in its first half while picking.
  /// </summary>
  private Color64 Color64_ = BasicsWinCtrl.Color64.Empty;
  /// <summary>
  /// Preview color sampled under the pointer; it is painted only while IsColorPicking is true.
  /// </summary>
  private Color64 Color64New_ = BasicsWinCtrl.Color64.Empty;

  /// <summary>
  /// Wraps the color patch with a label, carries the dropper button as its counter control, and is
  /// resized to fill this control.
  /// </summary>
  private BaseControlLabelled bcl_Label;
    private BaseControl bc_Color;
    private ButtonWinCtrl bt_Dropper;

  private bool IsColorPicking_ = false;
  private bool UseGrayOnly_ = false;

  public ColorPatchWinCtrl() : base()
  {
    bt_Dropper = new ButtonWinCtrl( Resources.Icons.PreDef.DropperFilledRed.ToBitmap(ToolStripBarIconSize), Resources.Icons.PreDef.DropperEmpty.ToBitmap(ToolStripBarIconSize).MakeTransparent(0.6f) );
      bt_Dropper.PushButtonMode = false;
      bt_Dropper.ImagePadding = new Padding(1);
      // The button state mirrors IsColorPicking both ways: button changes feed
      // bt_Dropper_StateChanged, and the property setter writes the state back.
      bt_Dropper.State = IsColorPicking;

    bc_Color = new BaseControl();

    bcl_Label = new BaseControlLabelled(bc_Color);
      bcl_Label.LabelCounterWinCtrl_AssignLabelHeight = false;
      bcl_Label.LabelCounterWinCtrl_dY = 1;
      bcl_Label.LabelCounterControl = bt_Dropper;
      Controls_Add( bcl_Label );

    // Registers the color channel unit; the UnitsWatched handlers hooked below rebuild the
    // tooltip, which is formatted in this unit.
    UnitsWatched = new IUnitId[] { UnitId.ColorChannel };

  // Events

    SizeChanged += UpdateControl;
    Load += UpdateControl;
    Disposed += ColorPatchWinCtrl_Disposed;
    UnitsWatchedChanged += ColorPatchWinCtrl_UnitsWatchedChanged;
    UnitsWatchedStandardChanged += ColorPatchWinCtrl_UnitsWatchedChanged;
    HandleDestroyed += ColorPatchWinCtrl_HandleDestroyed;
    bc_Color.Paint += bc_Color_Paint;
    // Paint layout depends on the patch size, so a resize repaints the whole patch.
    bc_Color.SizeChanged += (ss,ee) => { bc_Color.Invalidate(); };
    bt_Dropper.StateChanged += bt_Dropper_StateChanged;

    bc_Color.DoubleBuffered = true;
    // Runs the ClientControl setter with no client, which hides the dropper button until a client
    // is assigned.
    ClientControl = null;
  }

  /// <summary>
  /// Keeps one filter per host: a filter already on the same host is kept and true returned, while
  /// a filter on another host is removed first.
  /// </summary>
  bool ApplicationAddMessageFilter(Control Host)
  {
    if (ApplicationMessageFilterClient != null)
      {
      if (ApplicationMessageFilterClient.Host == Host)
        {
        return true;
        }
      else
        {
        ApplicationRemoveMessageFilter();
        }
      }

    if (ApplicationMessageFilterClient != null)
      {
      ExceptionRequest("ColorPatchWinCtrl.ApplicationAddMessageFilter: Message filter already added, current host = " 
        + ApplicationMessageFilterClient.Host + ", requested host to add = " + Host + ".");
      return false;
      }

  // Add mouse filter

    EventHandler Handler = (ss,ee) => { Application.AddMessageFilter( ApplicationMessageFilterClient = new MessageFilterClient(this,Host) ); };

    // Application.AddMessageFilter attaches to the message loop of the calling thread, so the add
    // runs on the host's thread through Invoke; the field is set inside that handler.
    Host.Invoke( Handler );
    return true;
  }

  /// <summary>
  /// Returns false when no filter is installed; otherwise it unhooks the filter and clears the
  /// field so a later add starts fresh.
  /// </summary>
  bool ApplicationRemoveMessageFilter()
  {
    if (ApplicationMessageFilterClient == null) return false;

    Application.RemoveMessageFilter( ApplicationMessageFilterClient );
    ApplicationMessageFilterClient = null;
    return true;
  }

  MessageFilterClient ApplicationMessageFilterClient;

  /// <summary>
  /// Application-wide filter that, while picking, turns pointer moves into previews and a left
  /// click into the final pick.
  /// </summary>
  class MessageFilterClient : IMessageFilter
  {
    const int WM_MOUSEMOVE = 0x0200;
    const int WM_LBUTTONDOWN = 0x0201;
    const int WM_LBUTTONUP = 0x0202;

    ColorPatchWinCtrl ColorPatchWinCtrl;
    public Control Host {get; private set;}

    public MessageFilterClient(ColorPatchWinCtrl ColorPatchWinCtrl, Control Host) : base()
    {
      this.Host = Host;
      this.ColorPatchWinCtrl = ColorPatchWinCtrl;
    }

    public Color64 ColorAtPosition(Point ScreenPosition)
    {
      // Reads the pixel color on screen at the given position and converts it to Color64.
      return (Color64)BaseControl.ScreenColor(ScreenPosition);
    }

    public bool PreFilterMessage(ref Message m)
    {
      // When picking is off, every message passes through unchanged.
      if (ColorPatchWinCtrl.IsColorPicking == false) return false;

      try
        {
        Point ScreenPosition = Control.MousePosition;

        switch (m.Msg)
          {
          case WM_MOUSEMOVE:
            // Over this control itself the cursor is normal, nothing is sampled, and the move is
            // swallowed.
            if (ColorPatchWinCtrl.Size.ToRectangle().Contains(ColorPatchWinCtrl.PointToClient(ScreenPosition)))
              {
              Host.Cursor = Cursors.Default;
              return true;
              }

            Host.Cursor = CursorDropperEmpty;

            // Where HitTestControl succeeds, or outside the host client area, the dropper cursor
            // stays but no preview is taken.
            if (ColorPatchWinCtrl.HitTestControl(ScreenPosition)) return true;
            if (!Host.HitTestClientRectangle(ScreenPosition)) return true;

            ColorPatchWinCtrl.Color64New = ColorAtPosition(ScreenPosition);
            return true;

          case WM_LBUTTONDOWN:
            // A click outside this control and inside the host commits the sampled color, ends
            // picking and raises Color64Picked; any other click only cancels picking. Both cases
            // swallow the click, so the clicked control never gets it.
            if (!ColorPatchWinCtrl.HitTestControl(ScreenPosition) && Host.HitTestClientRectangle(ScreenPosition))
              {
              Host.Cursor = Cursors.Default;
              ColorPatchWinCtrl.Color64 = this.ColorAtPosition(ScreenPosition);
              ColorPatchWinCtrl.IsColorPicking = false;
              if (ColorPatchWinCtrl.Color64Picked != null) ColorPatchWinCtrl.Color64Picked(ColorPatchWinCtrl, EventArgs.Empty);
              }
            else
              {
              Host.Cursor = Cursors.Default;
              ColorPatchWinCtrl.IsColorPicking = false;
              }

            return true;

          case WM_LBUTTONUP:
            // The release matching a swallowed press is swallowed too, so the host sees no
            // unpaired button-up.
            return true;
          }
        }
      catch (Exception ThrownException)
        {
        // Errors are reported and the message swallowed rather than passed on.
        ColorPatchWinCtrl.ExceptionRequest("ColorPatchWinCtrl.MessageFilterClient.PreFilterMessage: Exception handling mouse event.", ThrownException);
        return true;
        }

      // Messages other than these three pass on to their targets.
      return false;
    }
  }


  // public // BaseControl

    public Color64 Color64
      {
      get
        {
        return Color64_;
        }
      set
        {
        // Equal values return early, so assigning the same color causes no repaint, status or
        // Color64Changed.
        if (Color64_ == value) return;
        Color64_ = value;

        bc_Color.Invalidate();
      
        string String_Temp = ToStringConverter_Color64(Color64_);

        bc_Color.ToolTip_Caption = String_Temp;
        // Example: with Text "fill" the status reads "Fill color = R=..., G=..., B=....". With
        // empty Text, TrimStart leaves "color = ", capitalized to "Color = ". Newlines from the
        // converter become commas.
        ProgressStatusRequest(((Text + " color = ").TrimStart()).CapitalizeFirst() + String_Temp.Replace("\n", ", ") + ".");
        if (Color64Changed != null) Color64Changed(this, EventArgs.Empty);
        }
      }

    public event EventHandler Color64Changed;
    public event EventHandler Color64Picked;

    public float Color64_GrayFloat
      {
      get
        {
        // Gray level as a fraction: the red channel of the grayed color divided by
        // ColorChannelMax, so a red channel at ColorChannelMax gives 1.0.
        return ((float)Color64.Translate(ColorMatrixToGray).R) / BasicsWinCtrl.Color64.ColorChannelMax;
        }
      }

    public int Color64_Gray16
      {
      get
        {
        // Same gray level as an unscaled integer channel value.
        return Color64.Translate(ColorMatrixToGray).R;
        }
      }

    Color64 Color64New
      {
      get
        {
        return Color64New_;
        }
      set
        {
        if (Color64New_ == value) return;
        Color64New_ = value;

        // Status text follows the pointer only while picking with a client assigned; the preview
        // half is repainted only while picking.
        if (ClientControl_ != null && IsColorPicking) ProgressStatusRequest(ToStringConverter_Color64(Color64New_).Replace("\n", ", ") + ".");
        if (IsColorPicking) bc_Color.Invalidate();
        }
      }

    public bool UseGrayOnly
      {
      get
        {
        return UseGrayOnly_;
        }
      set
        {
        if (UseGrayOnly_ == value) return;
        UseGrayOnly_ = value;
        bc_Color.Invalidate();
      
        // The tooltip is rebuilt because the converter switches on this flag between one RGB entry
        // and three channel lines; no status message is sent.
        string String_Temp = ToStringConverter_Color64(Color64_);

        bc_Color.ToolTip_Caption = String_Temp;
        if (UseGrayOnlyChanged != null) UseGrayOnlyChanged(this, EventArgs.Empty);
        }
      }

    public event EventHandler UseGrayOnlyChanged;

    public Control ClientControl
      {
      get
        {
        return ClientControl_;
        }
      set
        {
        // Changing the client stops any pick in progress and removes the old host's filter before
        // the new client is stored.
        if (IsColorPicking) IsColorPicking = false;
        ApplicationRemoveMessageFilter();
        ClientControl_ = value;
        // Without a client there is nothing to pick from, so the dropper button is hidden.
        bcl_Label.LabelCounterWinCtrl_Hide = ClientControl_ == null;
        if (ClientControlChanged != null) ClientControlChanged(this, EventArgs.Empty);
        }
      }

    public event EventHandler ClientControlChanged;
    Control ClientControl_ {get; set;}

    public override string Text
      {
      get
        {
        return bcl_Label.Text;
        }
      set
        {
        bcl_Label.Text = value;
        }
      }

    public bool IsColorPicking
      {
      get
        {
        return IsColorPicking_;
        }
      set
        {
        if (value == IsColorPicking_) return;
        IsColorPicking_ = value;
        // Writing the button state raises its StateChanged, which sets this property again; the
        // equality check at the top ends that round trip.
        bt_Dropper.State = IsColorPicking;

        if (IsColorPicking_)
          {
          if (ClientControl != null) ApplicationAddMessageFilter(ClientControl);
          else
            {
            IsColorPicking_ = false; // Avoid infinite loop
            ExceptionRequest("ColorPatchWinCtrl.IsColorPicking: ClientControl not assigned.");
            return;
            }
          }
        else
          {
          ApplicationRemoveMessageFilter();
          }

        if (!IsColorPicking && ApplicationMessageFilterClient != null) ApplicationMessageFilterClient.Host.Cursor = Cursors.Default;

        // The repaint switches between the single patch and the split patch.
        bc_Color.Invalidate();
        if (IsColorPickingChanged != null) IsColorPickingChanged(this, EventArgs.Empty);
        }
      }

    public event EventHandler IsColorPickingChanged;

        void UpdateControl()
     {
        // The button side is the smaller of 1.25 label heights and the toolbar icon height plus
        // the button's image padding.
        int Radius = Math.Min((LabelCounterControlRatioMax * bcl_Label.LabelHeight("123")).ToIntMax(), ToolStripBarIconSize.ToSize().Inflate(bt_Dropper.ImagePadding).Height );

        bt_Dropper.Size = new Size(  Radius, Radius );

        bcl_Label.Size = this.ClientSize;
     }

     void UpdateControl(object ss, EventArgs ee)
     {
       UpdateControl();
     }

     void bc_Color_Paint(object sender, PaintEventArgs e)
     {
       // While picking, the patch splits along its longer side: the committed color goes top or
       // left, the preview bottom or right. Example: a 40 by 20 rectangle yields two 20 by 20
       // halves side by side.
       Color64 MyColor64  = UseGrayOnly ? Color64                .Translate(ColorMatrixToGray) : Color64;
       Color64 MyColorNew = UseGrayOnly ? Color64New             .Translate(ColorMatrixToGray) : Color64New;
       Pen     MyPen      = new Pen(ForeColor);
       Brush   MyBrush    = new SolidBrush(MyColor64.ToColor32());

       // DrawRectangle outlines one pixel beyond width and height, so the area is trimmed by one
       // pixel on the right and bottom to keep the outline visible.
       Rectangle BigRect = bc_Color.ClientRectangle.Shrink( new Padding(0,0,1,1) );

       if (IsColorPicking)
         {
         SizeF TwoRectSize = (BigRect.Height > BigRect.Width) ? new SizeF(BigRect.Width,0.5f * BigRect.Height) : new SizeF(0.5f * BigRect.Width,BigRect.Height);

         // The halves are anchored at opposite corners, so together they cover BigRect exactly.
         RectangleF RectUp   = BigRect.TopLeft().ToPointF().ToRectangle( TwoRectSize, ContentAlignment.TopLeft );
         RectangleF RectDown = BigRect.BottomRight().ToPointF().ToRectangle( TwoRectSize, ContentAlignment.BottomRight );

         e.Graphics.FillRectangle(MyBrush,RectUp);
         e.Graphics.DrawRectangle(MyPen,RectUp);

         Brush MyBrush2 = new SolidBrush( MyColorNew.ToColor32() );
         e.Graphics.FillRectangle(MyBrush2,RectDown);
         e.Graphics.DrawRectangle(MyPen,RectDown);
         MyBrush2.Dispose();

         }
       else
         {
         e.Graphics.FillRectangle(MyBrush,BigRect);
         e.Graphics.DrawRectangle(MyPen,BigRect);
         }

       MyBrush.Dispose();
     }

  // private

    private void bt_Dropper_StateChanged(object sender, EventArgs e)
    {
    // Button toggles drive the picking state; the setter resets it again when no client is
    // assigned.
    IsColorPicking = bt_Dropper.State;
    }

    private void ColorPatchWinCtrl_Disposed(object sender, EventArgs e)
    {
      try
        {
        // The filter is registered with the application, so it is removed here to stop messages
        // being routed to this control after disposal.
        if (ApplicationMessageFilterClient != null) Application.RemoveMessageFilter( ApplicationMessageFilterClient );
        }  // No handling of exception possible, since request will cause dialog box. Silent catching only.
      catch {}
    }

    private void ColorPatchWinCtrl_UnitsWatchedChanged(object sender, EventArgs e)
    {
    // Rebuilds the tooltip so the channel values show in the newly watched or standard unit.
    bc_Color.ToolTip_Caption = ToStringConverter_Color64(Color64);
    }

    private void ColorPatchWinCtrl_HandleDestroyed(object sender, EventArgs e)
    {
      try
        {
        IsColorPicking = false; // Safety device to quit previously applied mouse message filter which may exists outside scope of this object
        } // No handling of exception possible, since request will cause dialog box. Silent catching only.
      catch {}
    }

    /// <summary>
    /// Channels are scaled to fractions of ColorChannelMax and formatted in the standard unit of
    /// the color channel. Grayed colors give one RGB entry; others give three lines joined by
    /// newlines, which callers replace with commas for status text.
    /// </summary>
    string ToStringConverter_Color64(Color64 c64)
      {
      IUnitCast MyStandardUnitCast = UnitSystem[UnitId.ColorChannel].Standard;
      double VFactor = 1.0 / BasicsWinCtrl.Color64.ColorChannelMax;

      if ( UseGrayOnly )
        return "RGB=" + Unit.UnitStringFromSI(c64.Translate(ColorMatrixToGray).R * VFactor, MyStandardUnitCast);
      else
        return "R="   + Unit.UnitStringFromSI(c64.R * VFactor, MyStandardUnitCast)
             + "\nG=" + Unit.UnitStringFromSI(c64.G * VFactor, MyStandardUnitCast)
             + "\nB=" + Unit.UnitStringFromSI(c64.B * VFactor, MyStandardUnitCast);
      }

  }

}
