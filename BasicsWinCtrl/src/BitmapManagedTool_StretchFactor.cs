/*
 * Controls how large a bitmap is drawn in its client control, keeping the factor within 0.1 to 30
 * and, when the parent UserControl scrolls, moving the scroll position so the point under the
 * focus stays in place. It can also fit the image to the parent's client area according to
 * AutoFitMode. Setting ClientControl wires parent resizes and coordinate-region changes, and the
 * constructor wires bitmap and content changes, so each of these reruns the fit. Several boolean
 * flags block reentry, because changing the factor or AutoScroll raises events that lead back
 * here.
 */
using BasicsWinCtrl;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DisplayName = System.ComponentModel.DisplayNameAttribute;
using Basics;
using Description = System.ComponentModel.DescriptionAttribute;
using System.Runtime.InteropServices;

namespace BasicsWinCtrl
{
    [DisplayName("Magnifier"), DisplayIconName("MagnifierRight")]
    [Description("Tool to control image maginfication and auto sizing.")]
    [ImageToolStretchFactorProvider, ImageToolReadOnly]
    public class BitmapManagedTool_StretchFactor : BitmapManagedToolBase
    {
      /// <summary>
      /// Presets offered in the drop-down; the entry equal to the mean of the X and Y factors is
      /// shown checked.
      /// </summary>
      public static float[] StretchFactorPreDef = new float[] { 0.5f, 0.75f, 1f, 1.5f, 2f, 3f, 4f, 5f };
      /// <summary>
      /// Bounds applied by Assign_StretchFactor only; menu presets and editor sync set
      /// StretchFactor directly.
      /// </summary>
      private const float StretchFactorMin = 0.1f;
      private const float StretchFactorMax = 30.0f;

      /// <summary>
      /// Parent of the client control when it is a UserControl, else null; with null, fitting and
      /// scroll correction do nothing.
      /// </summary>
      private UserControl ClientParentControl;
      private BitmapManagedEditorWinCtrl BitmapManagedEditorWinCtrl_;
      private object DataLock = new object();
      private BitmapManagedTool_AutoFitModes AutoFitMode_ = BitmapManagedTool_AutoFitModes.FullImage;
      /// <summary>
      /// Every toolbar item created here, so their tooltips can follow the factor; an item leaves
      /// the list when disposed.
      /// </summary>
      List<ToolStripMenuItem> lst_ToolStripMenuItem = new List<ToolStripMenuItem>();

      public BitmapManagedTool_StretchFactor()
        : base()
      {
        BitmapManagedChanged += new EventHandler(this_BitmapManagedChanged);
        BitmapManagedContentChanged += new EventHandler(this_BitmapManagedContentChanged);
        StretchFactorChanged += new EventHandler(this_StretchFactorChanged);
      }
      public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
      {
        // The stored key is prefix + "_1"; SetObjectData must read the same key.
        prefix += "_";
        info.AddValue(prefix + 1.ToString(), (int)AutoFitMode_);
      }
      public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
      {
        prefix += "_";
        // Goes through the property setter, so an undefined stored value becomes FullImage and the
        // fit reruns.
        AutoFitMode = (BitmapManagedTool_AutoFitModes)info.GetInt32(prefix + 1.ToString());
      }
      
      private bool Assign_StretchFactor_Activ = false;
      /// <summary>
      /// FocusPoint is in screen coordinates. Returns early, without scrolling, when a call is
      /// already running or the clamped factor equals the current one.
      /// </summary>
      public void Assign_StretchFactor(PointF StretchFactor, Point FocusPoint)
      {
        if (Assign_StretchFactor_Activ)
          return;
        Assign_StretchFactor_Activ = true;
        try
        {
          // Bounds the factor below by StretchFactorMin and above by StretchFactorMax, so zero or
          // huge requests end up at the limits.
          StretchFactor = StretchFactor.Max(new PointF(StretchFactorMin, StretchFactorMin));
          StretchFactor = StretchFactor.Min(new PointF(StretchFactorMax, StretchFactorMax));

          if (this.StretchFactor == StretchFactor)
            return;
          // Focus position inside the client control, taken before the factor changes.
          Point PreFocusPoint = ClientControl.PointToClient(FocusPoint);
          PointF PreStretchFactor = this.StretchFactor;

          this.StretchFactor = StretchFactor;

          ProgressStatusRequest(ToStringConverter_StretchFactor(this.StretchFactor));

          // Scroll is corrected only when the parent scrolls or the enlarged control no longer
          // fits in it.
          if (ClientParentControl != null && (ClientParentControl.AutoScroll || ClientControl.Size.Exceeds(ClientParentControl.ClientSize)))
          {
            // Scales the old focus position by the factor ratio, e.g. (100,50) going from 1 to 2
            // becomes (200,100); the scroll offset then puts that content point back under the
            // screen focus.
            Point FocusPoint2 = new PointF(PreFocusPoint.X * StretchFactor.X / PreStretchFactor.X, PreFocusPoint.Y * StretchFactor.Y / PreStretchFactor.Y).ToPoint();
            ClientParentControl.AutoScrollPosition = FocusPoint2.Subtract(ClientParentControl.PointToClient(FocusPoint));
          }
        }
        finally
        {
          // Cleared in finally so an exception does not leave the method permanently disabled.
          Assign_StretchFactor_Activ = false;
        }
      }

      /// <summary>
      /// Empty when no bitmap is set, which fails the size test in UpdateAutoFitImage so nothing is
      /// fitted.
      /// </summary>
      private Size BitmapManaged_Size
      {
        get
        {
          if (BitmapManaged != null)
            return BitmapManaged.Size;
          return Size.Empty;
        }
      }

      public BitmapManagedTool_AutoFitModes AutoFitMode
      {
        get
        {
          return AutoFitMode_;
        }
        set
        {
          // The lock covers the change and refit; the event is raised after it is released.
          lock (DataLock)
          {
            // Undefined enum values fall back to FullImage.
            if (!Enum.IsDefined(typeof(BitmapManagedTool_AutoFitModes), value))
              value = BitmapManagedTool_AutoFitModes.FullImage;
            if (AutoFitMode_ == value)
              return;
            AutoFitMode_ = value;
            UpdateAutoFitImage();
          }
          if (AutoFitModeChanged != null)
            AutoFitModeChanged(this, EventArgs.Empty);
        }
      }
      public event EventHandler AutoFitModeChanged;

      private void UpdateAutoFitImage()
      {
        UpdateAutoFitImage(AutoFitMode);
      }


      private bool UpdateAutoFitImageActive = false;
      private void UpdateAutoFitImage(BitmapManagedTool_AutoFitModes AutoFitMode)
      {
        // Reentry guard: the fit changes the factor and AutoScroll, which can fire size events
        // that call back here. Without a parent UserControl there is nothing to fit to.
        if (UpdateAutoFitImageActive || ClientParentControl == null)
          return;
        UpdateAutoFitImageActive = true;
        // The parent's AutoScroll is switched off during the fit and restored from this copy in
        // finally.
        bool ClientParentControl_AutoScroll = ClientParentControl.AutoScroll;
        Size ISize = BitmapManaged_Size;
        // When the image control shows a coordinate region, the fit uses that region's size
        // instead of the bitmap size.
        if (ClientControl is ImageControl && (ClientControl as ImageControl).CoordinateRegionUsed)
          ISize = (ClientControl as ImageControl).CoordinateRegion.Size;
        try
        {
          try
          {
            ClientParentControl.AutoScroll = false;
            // Images or parent areas of 10 pixels or less on either axis are left unchanged.
            if (ISize.Width > 10 && ISize.Height > 10)
            {
              if (ClientParentControl.ClientSize.Width > 10 && ClientParentControl.ClientSize.Height > 10)
              {
                // One pixel is held back on each axis. Example: client 801x601, image 400x200
                // gives SFx 2 and SFy 3, so FullImage picks 2 and the whole image fits.
                float SFx = (float)(ClientParentControl.ClientSize.Width - 1) / (float)ISize.Width;
                float SFy = (float)(ClientParentControl.ClientSize.Height - 1) / (float)ISize.Height;
                switch (AutoFitMode)
                {
                  case BitmapManagedTool_AutoFitModes.FullImage:
                    float SF = Math.Min(SFx, SFy);
                    Assign_StretchFactor(new PointF(SF, SF), Point.Empty);
                    break;
                  case BitmapManagedTool_AutoFitModes.Height:
                    // A larger SFy means the width will overflow and a horizontal scrollbar will
                    // appear, so its height is taken from the available height; with SFy 3 over
                    // SFx 2 this applies.
                    if (SFy > SFx)
                      SFy = (float)(ClientParentControl.ClientSize.Height - (SystemInformation.HorizontalScrollBarHeight + 1)) / (float)ISize.Height;
                    Assign_StretchFactor(new PointF(SFy, SFy), Point.Empty);
                    break;
                  case BitmapManagedTool_AutoFitModes.Width:
                    // The reverse case: fitting the width makes the height overflow, so the
                    // vertical scrollbar width is reserved.
                    if (SFx > SFy)
                      SFx = (float)(ClientParentControl.ClientSize.Width - (SystemInformation.VerticalScrollBarWidth + 1)) / (float)ISize.Width;
                    Assign_StretchFactor(new PointF(SFx, SFx), Point.Empty);
                    break;
                  case BitmapManagedTool_AutoFitModes.Stretch:
                    // Stretch scales each axis on its own, so the aspect ratio can change.
                    Assign_StretchFactor(new PointF(SFx, SFy), Point.Empty);
                    break;
                }
              }
            }
          }
          catch (Exception exc)
          {
            // Failures are passed to the parent when it implements IExceptionRequester and
            // otherwise ignored.
            if (ClientParentControl is IExceptionRequester)
              (ClientParentControl as IExceptionRequester).ExceptionRequest("BitmapManagedTool_StretchFactor.UpdateAutoFitImage: Exception fitting image to control size.", exc);
          }
        }
        finally
        {
          ClientParentControl.AutoScroll = ClientParentControl_AutoScroll;
          UpdateAutoFitImageActive = false;
        }
      }
      /// <summary>
      /// EventHandler-shaped wrapper used by the "Fit full image" entry; it fits with the current
      /// AutoFitMode.
      /// </summary>
      private void UpdateAutoFitImage(object ss, EventArgs ee)
      {
        UpdateAutoFitImage();
      }

      public override Control ClientControl
      {
        get
        {
          return base.ClientControl;
        }
        set
        {
          lock (DataLock)
          {
            // Old parent and client handlers are removed before the control is replaced, so no
            // handler stays attached to a control this tool no longer uses.
            if (ClientParentControl != null)
              ClientParentControl.SizeChanged -= new EventHandler(ClientParentControl_SizeChanged);
            ClientControlDisconnectEvents();

            ClientParentControl = null;
            base.ClientControl = value;

            ClientControlConnectEvents();
            if (value != null)
            {
              ClientParentControl = value.Parent as UserControl;
              // The enclosing editor is searched among the ancestors; its setter moves the
              // factor-change subscription.
              BitmapManagedEditorWinCtrl = value.FindParentOfType<BitmapManagedEditorWinCtrl>();
            }
            if (ClientParentControl != null)
            {
              ClientParentControl.SizeChanged += new EventHandler(ClientParentControl_SizeChanged);
              // A parent ImageWinCtrl has its own auto-fit turned off, leaving fitting to this
              // tool.
              if (ClientParentControl is ImageWinCtrl)
                (ClientParentControl as ImageWinCtrl).AutoFitMode = BitmapManagedTool_AutoFitModes.None;
            }
          }
          if (ClientControlChanged != null)
            ClientControlChanged(this, EventArgs.Empty);
        }
      }
      public override event EventHandler ClientControlChanged;

      public override ToolStripItem[] ToolStripBarItems(IconSize ImageSize)
      {
        ToolStripMenuItem tsi_MagnifierRight = ToolStripBarItem_StretchFactor(ImageSize);
        return new ToolStripItem[] { tsi_MagnifierRight };
      }

      private bool StretchFactorActive = false;
      /// <summary>
      /// The guard drops a nested set, such as one coming back through the editor's factor-change
      /// handler while base.StretchFactor runs.
      /// </summary>
      public override PointF StretchFactor
      {
        set
        {
          if (StretchFactorActive) return;
          StretchFactorActive = true;
          try
          {
            base.StretchFactor = value;
          }
          finally
          {
            StretchFactorActive = false;
          }
        }
      }

      public BitmapManagedEditorWinCtrl BitmapManagedEditorWinCtrl
      {
        get
        {
          return BitmapManagedEditorWinCtrl_;
        }
        private set
        {
          // Same instance: the subscription is left as it is so the handler is not attached twice.
          if (BitmapManagedEditorWinCtrl_ == value) return;
          if (BitmapManagedEditorWinCtrl_ != null)
          {
            BitmapManagedEditorWinCtrl_.ImageWithAxisWinCtrl.StretchFactorChanged -= BitmapManagedEditorWinCtrl_ImageWithAxisWinCtrl_StretchFactorChanged;
          }
          BitmapManagedEditorWinCtrl_ = value;
          if (BitmapManagedEditorWinCtrl_ != null)
          {
            BitmapManagedEditorWinCtrl_.ImageWithAxisWinCtrl.StretchFactorChanged += BitmapManagedEditorWinCtrl_ImageWithAxisWinCtrl_StretchFactorChanged;
          }
        }
      }

      public override string ToString()
      {
        return base.ToString() + ".StretchFactor = " + StretchFactor.ToString();
      }

      void ClientControlDisconnectEvents()
      {
        Control clientControl = ClientControl;
        if (clientControl is ImageControl)
          (clientControl as ImageControl).UseImageCoordinatesChanged -= ClientControl_UseImageCoordinatesChanged;
      }
      void ClientControlConnectEvents()
      {
        Control clientControl = ClientControl;
        if (clientControl is ImageControl)
          (clientControl as ImageControl).UseImageCoordinatesChanged += ClientControl_UseImageCoordinatesChanged;
      }

      /// <summary>
      /// Each call builds a new item. Its drop-down is cleared and rebuilt from current state every
      /// time it opens, and stays empty without a parent UserControl.
      /// </summary>
      public ToolStripMenuItem ToolStripBarItem_StretchFactor(IconSize ImageSize)
      {
        IUnitCast p = Unit.None["%"].Clone() as IUnitCast;
        ToolStripMenuItem mi = new ToolStripMenuItem();
        mi.ToolTipText = "Magnifier\nScales view of the image.";
        mi.Image = Resources.Icons.PreDef.MagnifierRight.ToBitmap(ImageSize);
        lst_ToolStripMenuItem.Add(mi);
        mi.DropDownOpening += (s, e) =>
            {
              ToolStripItemCollection tsic = (s as ToolStripMenuItem).DropDownItems;
              tsic.Clear();
              if (ClientParentControl != null)
              {
                BitmapRegionSelector[] brsl = Frames.Filter(brsx => brsx.FrameDraggingAllowed);
                int Pos = 0;
                ToolStripMenuItem tsmi_AutoFit = BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.OKGraySmall.If(AutoFitMode != BitmapManagedTool_AutoFitModes.None).ToBitmap(ImageSize), "Auto fit");
                // Choosing the already-checked mode switches auto-fit to None; choosing another
                // mode selects it.
                tsmi_AutoFit.DropDownItems.AddRange((Enum.GetValues(typeof(BitmapManagedTool_AutoFitModes)) as BitmapManagedTool_AutoFitModes[]).Convert(afmx => BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.OKGraySmall.If(AutoFitMode == afmx).ToBitmap(ImageSize), afmx.DisplayName().CapitalizeFirst(), (ss, ee) => { if (AutoFitMode == afmx) AutoFitMode = BitmapManagedTool_AutoFitModes.None; else AutoFitMode = afmx; }, AutoFitMode == afmx)));
                tsic.Insert(Pos++, tsmi_AutoFit);
                tsic.SeparatorAdd(Pos++);
                // The three entries below apply one fit once without changing AutoFitMode.
                tsic.Insert(Pos++, BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.ImageFullWH.ToBitmap(ImageSize), "Fit full image", UpdateAutoFitImage));
                tsic.Insert(Pos++, BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.ImageFullW.ToBitmap(ImageSize), "Fit image width", (ss, ee) => UpdateAutoFitImage(BitmapManagedTool_AutoFitModes.Width)));
                tsic.Insert(Pos++, BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.ImageFullH.ToBitmap(ImageSize), "Fit image height", (ss, ee) => UpdateAutoFitImage(BitmapManagedTool_AutoFitModes.Height)));
                tsic.Insert(Pos++, BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.ImageStrech.ToBitmap(ImageSize), "Stretch image", (ss, ee) => UpdateAutoFitImage(BitmapManagedTool_AutoFitModes.Stretch)));
                tsic.SeparatorAdd(Pos++);
                float StretchFactor_f = 0.5f * (StretchFactor.X + StretchFactor.Y);
                // Icons: exactly 1 shows the original icon, below 0.5 red minus, below 1 gray
                // minus, above 2 green plus, above 1 grey plus; presets 3, 4 and 5 get green.
                // Clicking sets StretchFactor directly, without the clamp or scroll correction.
                tsic.InsertRange(Pos, StretchFactorPreDef.Convert(sfx => BaseControl.ToolStripMenuItemNew((sfx == 1 ? Resources.Icons.PreDef.ImageOriginal.ToBitmap(ImageSize) :
                                                                                                                                             (sfx < 0.5f ? Resources.Icons.PreDef.MagnifierRightMinusRed.ToBitmap(ImageSize) :
                                                                                                                                             (sfx < 1 ? Resources.Icons.PreDef.MagnifierRightMinusGray.ToBitmap(ImageSize) :
                                                                                                                                             (sfx > 2 ? Resources.Icons.PreDef.MagnifierRightPlusGreen.ToBitmap(ImageSize) :
                                                                                                                                             (sfx > 1 ? Resources.Icons.PreDef.MagnifierRightPlusGrey.ToBitmap(ImageSize) :
                                                                                                                                                         Resources.Icons.PreDef.Empty.ToBitmap(ImageSize)))))),
                                                                                ToStringConverter_StretchFactor(sfx), (ss, ee) => StretchFactor = new PointF(sfx, sfx), StretchFactor_f == sfx)));
                Pos += StretchFactorPreDef.Length;
              }
            };
        mi.Disposed += (ss, ee) => lst_ToolStripMenuItem.Remove(mi);
        return mi;
      }

      void ClientParentControl_SizeChanged(object sender, EventArgs e)
      {
        UpdateAutoFitImage();
      }
      void ClientControl_UseImageCoordinatesChanged(object sender, EventArgs e)
      {
        UpdateAutoFitImage();
      }
      void this_BitmapManagedChanged(object sender, EventArgs e)
      {
        UpdateAutoFitImage();
      }
      void this_BitmapManagedContentChanged(object sender, EventArgs e)
      {
        UpdateAutoFitImage();
      }
      void this_StretchFactorChanged(object sender, EventArgs e)
      {
        // Copies the selected factor into the tooltip of every toolbar item still alive.
        string Tooltip = "Magnifier\nScales view of the image.\n\nSelected: " + ToStringConverter_StretchFactor(StretchFactor);
        for (int i = 0; i < lst_ToolStripMenuItem.Count; i++)
          lst_ToolStripMenuItem[i].ToolTipText = Tooltip;
      }
      void BitmapManagedEditorWinCtrl_ImageWithAxisWinCtrl_StretchFactorChanged(object sender, EventArgs e)
      {
        // Mirrors the editor's axis control factor; the reentry guard in the StretchFactor setter
        // stops a change from being applied again while one is already in progress.
        this.StretchFactor = BitmapManagedEditorWinCtrl_.ImageWithAxisWinCtrl.StretchFactor;
      }
    }
}
