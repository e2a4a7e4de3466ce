/*
 * Uses a tab control as a stack of workflow pages. At run time the tab headers are hidden, and the
 * Ctrl+Tab, Ctrl+PageUp and Ctrl+PageDown shortcuts are swallowed, so pages change only when code
 * selects them. In the designer the tabs stay visible so that pages can still be edited there.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PointDoseCtrl.Workflow
{
  public class WorkflowPages : TabControl
  {
    #region Constructor/Destructor

    public WorkflowPages ()
    {
      InitializeComponent ();
    }

    #endregion

    #region Hide tabs and turn off keyboard shortcuts that change tabs

    protected override void WndProc (ref Message m)
    {
      const int TCM_ADJUSTRECT = 0x1328;
      // TCM_ADJUSTRECT asks for the page area; answering it without calling the base keeps that
      // area from being shrunk to make room for the headers.
      if (TCM_ADJUSTRECT == m.Msg && !DesignMode) /* keep the tabs visible in the designer */
      {
        m.Result = (IntPtr) 1; /* hide the tab headers at run time */
        return;
      }
      base.WndProc(ref m);
    }

    protected override void OnKeyDown (KeyEventArgs ke)
    {
      if (ke.Control) {
        // Prior and Next are PageUp and PageDown; returning skips the base handler, which is where
        // the tab switch happens.
        if (Keys.Tab == ke.KeyCode || Keys.Prior == ke.KeyCode || Keys.Next == ke.KeyCode) {
          return;
        }
      }
      base.OnKeyDown(ke);
    }

    #endregion

    #region Component Designer generated code
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent ()
    {
      this.components = new System.ComponentModel.Container();
    }
    #endregion
  }
}
