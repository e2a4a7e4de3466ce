/*
 * Defines a page hosted in a tab of a TabWinCtrl; it keeps one client control sized and coloured
 * like itself. The page tracks whether its tab is selected by listening to the owner's
 * SelectedIndexChanged. With ClientControlRemoveOnUnselect on, the client is taken out of Controls
 * while the page is unselected, registered as an associated control instead, and put back on
 * selection. Text and ToolTipText are pushed to the wrapped TabPage. Tab-strip clicks and
 * context-menu openings are forwarded only for this page's own tab. The TabWinCtrl and TabPage
 * setters are internal, so the owner is the one that connects them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl {

  public class TabPageWinCtrl : BaseControl {

    /// <summary>
    /// Read once per instance when its field initialises, so changing it affects only pages created
    /// afterwards.
    /// </summary>
    public static bool ClientControlRemoveOnUnselectDefault = true;

    public TabPageWinCtrl()
      : base() {
      SizeChanged += UpdateControl;
      ForeColorChanged += UpdateColor;
      BackColorChanged += UpdateColor;
    }

    public override string ToString() {
      return base.ToString() + ".Text=" + this.Text;
    }

    #region Bound data - SelectedTab etc.

    /// <summary>
    /// An equal value does nothing. ClientControlChanging subscribers can veto the change by
    /// setting Replace to false. Otherwise the client is swapped and Controls updated, and an
    /// unselected BaseControl client has its handle destroyed. The client is then resized to the
    /// page if an owner exists, and ClientControlChanged is raised.
    /// </summary>
    public Control ClientControl {
      get { return ClientControl_; }
      set {
        Control NewClientControl = value, OldClientControl = ClientControl_;
        if (Equals(OldClientControl, NewClientControl)) return;

        if (ClientControlChanging != null) {
          ClientControlChangingArgs.NewData = NewClientControl;
          ClientControlChangingArgs.OldData = OldClientControl;
          ClientControlChangingArgs.Replace = true;
          ClientControlChanging(this, ClientControlChangingArgs);
          if (!ClientControlChangingArgs.Replace) return;
        }

        ClientControl_ = NewClientControl;
        UpdateClientControl();

        if (ClientControl_ is BaseControl && !IsSelected)
          (ClientControl_ as BaseControl).DestroyHandle();

        if (TabWinCtrl_ != null)
          UpdateControl();
        if (ClientControlChanged != null)
          ClientControlChanged(this, EventArgs.Empty);
      }
    }
    public event EventHandlerWithObjReplacement<Control> ClientControlChanging;
    public event EventHandler ClientControlChanged;
    private Control ClientControl_;
    private EventArgsWithObjReplacement<Control> ClientControlChangingArgs = new EventArgsWithObjReplacement<Control>();

    public Image Image {
      get { return Image_; }
      set {
        if (Equals(Image_, value)) return;
        Image_ = value;
        if (TabWinCtrl_ != null) TabWinCtrl_.Invalidate();
        if (ImageChanged != null)
          ImageChanged(this, EventArgs.Empty);
      }
    }
    public event EventHandler ImageChanged;
    private Image Image_;

    public Image ImageSelected {
      get { return ImageSelected_; }
      set {
        if (Equals(ImageSelected_, value)) return;
        ImageSelected_ = value;
        if (TabWinCtrl_ != null) TabWinCtrl_.Invalidate();
        if (ImageSelectedChanged != null)
          ImageSelectedChanged(this, EventArgs.Empty);
      }
    }
    public event EventHandler ImageSelectedChanged;
    private Image ImageSelected_;

    /// <summary>
    /// Null is stored as empty. A change is forwarded to the TabPage and repaints the owner so the
    /// tab header shows it.
    /// </summary>
    public override string Text {
      get { return Text_; }
      set {
        if (value == null) value = string.Empty;
        if (Text_ == value) return;
        Text_ = value;
        if (TabPage != null)
          TabPage.Text = value;
        if (TabWinCtrl_ != null) TabWinCtrl_.Invalidate();
        base.Text = Text_;
      }
    }
    private string Text_ = string.Empty;

    public string ToolTipText {
      get { return ToolTipText_; }
      set {
        if (value == null) value = string.Empty;
        if (ToolTipText_ == value) return;
        ToolTipText_ = value;
        if (TabPage != null)
          TabPage.ToolTipText = value;
        if (ToolTipTextChanged != null)
          ToolTipTextChanged(this, EventArgs.Empty);
      }
    }
    public event EventHandler ToolTipTextChanged;
    private string ToolTipText_ = string.Empty;

    private bool IsSelected_ = false;

    /// <summary>
    /// Returns false without an owner or when this page is not in Tabs. Otherwise it compares this
    /// page's index with tc_Tabs.SelectedIndex. IsSelected_ caches the result.
    /// </summary>
    private bool IsSelected_Get() {
      if (TabWinCtrl_ == null) return false;
      int Idx = TabWinCtrl_.Tabs.IndexOf(this);
      if (Idx < 0) return false;
      return (TabWinCtrl_.tc_Tabs.SelectedIndex == Idx);
    }

    public int TabPageIndex {
      get {
        if (TabWinCtrl_ == null) return -1;
        return TabWinCtrl_.Tabs.IndexOf(this);
      }
    }

    /// <summary>
    /// True only when the point hits the tab header at this page's own index.
    /// </summary>
    public bool TabItemHitTest(Point PointHit) {
      if (TabWinCtrl_ == null) return false;
      int Idx = TabPageIndex;
      if (Idx < 0) return false;
      return (this.TabWinCtrl.TabHitTest(PointHit) == Idx);
    }

    /// <summary>
    /// Selects this page's tab if it is in Tabs, then recomputes IsSelected either way.
    /// </summary>
    public void SelectPage() {
      if (TabWinCtrl_ != null) {
        int Idx = TabWinCtrl_.Tabs.IndexOf(this);
        if (Idx >= 0)
          TabWinCtrl_.tc_Tabs.SelectedIndex = Idx;
      }
      IsSelected = IsSelected_Get();
    }

    /// <summary>
    /// On a change, the client is re-placed when removal on unselect is enabled, and
    /// IsSelectedChanged is raised.
    /// </summary>
    public bool IsSelected {
      get { return IsSelected_; }
      internal set {
        if (IsSelected_ == value) return;
        IsSelected_ = value;

        if (ClientControlRemoveOnUnselect_)
          UpdateClientControl();

        if (IsSelectedChanged != null)
          IsSelectedChanged(this, EventArgs.Empty);
      }
    }
    public event EventHandler IsSelectedChanged;

    public TabWinCtrl TabWinCtrl {
      get { return TabWinCtrl_; }
      // The three handlers are removed from the old owner before being added to the new one, so
      // the page listens to only one owner. Selection is then recomputed against the new owner.
      internal set {
        if (Equals(TabWinCtrl_, value)) return;

        if (TabWinCtrl_ != null) {
          TabWinCtrl_.SelectedIndexChanged -= TabWinCtrl_SelectedIndexChanged;
          TabWinCtrl_.tc_Tabs.MouseClick -= TabWinCtrl_MouseClick;
          TabWinCtrl_.ContextMenuStrip.Opening -= TabWinCtrl_ContextMenuStrip_Opening;
        }

        TabWinCtrl_ = value;

        if (TabWinCtrl_ != null) {
          TabWinCtrl_.SelectedIndexChanged += TabWinCtrl_SelectedIndexChanged;
          TabWinCtrl_.tc_Tabs.MouseClick += TabWinCtrl_MouseClick;
          TabWinCtrl_.ContextMenuStrip.Opening += TabWinCtrl_ContextMenuStrip_Opening;
        }

        IsSelected = IsSelected_Get();

        if (TabWinCtrlChanged != null)
          TabWinCtrlChanged(this, EventArgs.Empty);
      }
    }
    public event EventHandler TabWinCtrlChanged;
    private TabWinCtrl TabWinCtrl_;

    public event MouseEventHandler TabItemClick;
    public event CancelEventHandler ContextMenuStrip_Opening;

    /// <summary>
    /// Detaches from the old TabPage first, which clears its Tag, Text and ToolTipText and removes
    /// this control. It then attaches to the new one.
    /// </summary>
    public TabPage TabPage {
      get { return TabPage_; }
      internal set {
        TabPageDisconnect();
        TabPage_ = value;
        TabPageConnect();
      }
    }
    private TabPage TabPage_;

    private void TabPageConnect() {
      if (TabPage_ == null) return;

      TabPage_.Tag = this;
      TabPage_.Text = Text;
      TabPage_.ToolTipText = ToolTipText;
      TabPage_.UseVisualStyleBackColor = true;
      TabPage_.SizeChanged += TabPage_SizeChanged;
      TabPage_.Controls.Add(this);
    }

    private void TabPageDisconnect() {
      if (TabPage_ == null) return;

      TabPage_.Tag = null;
      TabPage_.Text = string.Empty;
      TabPage_.ToolTipText = string.Empty;
      TabPage_.SizeChanged -= TabPage_SizeChanged;
      TabPage_.Controls.Remove(this);
    }

    public bool ClientControlRemoveOnUnselect {
      get { return ClientControlRemoveOnUnselect_; }
      set {
        if (ClientControlRemoveOnUnselect_ == value) return;
        ClientControlRemoveOnUnselect_ = value;
        UpdateClientControl();
      }
    }

    private bool ClientControlRemoveOnUnselect_ = ClientControlRemoveOnUnselectDefault;

    /// <summary>
    /// Has two states. When removal is on and the page is unselected, all children are removed one
    /// by one and a BaseControl client is kept as associated. Otherwise the association is dropped,
    /// and the child list is left alone if the client is already first; if not, it is cleared and
    /// the client added.
    /// </summary>
    private void UpdateClientControl() {
      if (ClientControlRemoveOnUnselect_ && !IsSelected) {
        while (Controls.Count > 0)
          Controls.RemoveAt(0);
        if (ClientControl_ is BaseControl)
          ControlsAssociated_Add((ClientControl_ as BaseControl));
      }
      else {
        if (ClientControl_ is BaseControl) ControlsAssociated_Remove((ClientControl_ as BaseControl));
        if (Controls.Count > 0 && (Controls[0] == ClientControl_)) return;
        Controls_Clear();
        Controls_Add(ClientControl_);
      }
    }

    #endregion

    private void UpdateControl() {
      Control Ctr = ClientControl;
      if (Ctr != null)
        Ctr.Size = Size;
    }

    private void UpdateControl(object sender, EventArgs e) {
      UpdateControl();
    }

    private void UpdateColor(object sender, EventArgs e) {
      Control Ctr = ClientControl;
      if (Ctr != null) {
        Ctr.BackColor = BackColor;
        Ctr.ForeColor = ForeColor;
      }
    }

    /// <summary>
    /// Only the selected page answers, and only if it has subscribers. Opening is first allowed,
    /// then cancelled if the subscribers leave the menu empty. Exceptions are reported through
    /// ExceptionRequest rather than thrown.
    /// </summary>
    private void TabWinCtrl_ContextMenuStrip_Opening(object sender, CancelEventArgs e) {
      try {
        if (IsSelected && (ContextMenuStrip_Opening != null)) {
          ToolStripItemCollection Items = (sender as ContextMenuStrip).Items;
          e.Cancel = false;
          ContextMenuStrip_Opening(sender, e);
          if ((sender as ContextMenuStrip).Items.Count == 0)
            e.Cancel = true;
        }
      }
      catch (Exception ex) {
        ExceptionRequest("TabPageWinCtrl.TabWinCtrl_ContextMenuStrip_Opening: Exception adding context menu items.", ex);
      }
    }

    /// <summary>
    /// The page follows the TabPage's client area, but only while it has a client control.
    /// </summary>
    private void TabPage_SizeChanged(object sender, EventArgs e) {
      if (ClientControl != null) {
        Location = TabPage_.ClientRectangle.Location;
        Size = TabPage_.ClientSize;
      }
    }

    private void TabWinCtrl_SelectedIndexChanged(object sender, EventArgs e) {
      IsSelected = IsSelected_Get();
    }

    /// <summary>
    /// Clicks on the tab strip are forwarded only when the hit tab index equals this page's index.
    /// </summary>
    private void TabWinCtrl_MouseClick(object sender, MouseEventArgs e) {
      if (TabItemClick != null) {
        int Idx = TabWinCtrl_.Tabs.IndexOf(this);
        if (Idx < 0) return;

        int PageIdxHit = TabWinCtrl_.TabHitTest(e.Location);
        if (PageIdxHit == Idx)
          TabItemClick(this, e);
      }
    }
  }
}
