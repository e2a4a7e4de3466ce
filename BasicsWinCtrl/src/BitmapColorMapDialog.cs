/*
 * Hosts a color-map editor control and an Ok button on a padded form, and passes the editor's
 * bitmap, color map and map collection properties and their change events through to it, so
 * callers only need the dialog. The layout is recomputed each time the panel's size changes: the
 * button goes bottom-right and the editor fills the space above it. When the form's colors change,
 * the button is reset to system colors.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace BasicsWinCtrl
{
  public class BitmapColorMapDialog : FormFromControl
  {
    BitmapColorMapWinCtrl BitmapColorMapWinCtrl_;
    Button bt_OK; 

    BaseControl bc_Panel;

    public BitmapColorMapDialog()
      : base(new BaseControl(), true, PaddingDefault.All)
    {
      BitmapColorMapWinCtrl_ = new BitmapColorMapWinCtrl();
      // The editor starts with an identity-matrix map, so colors are unchanged until a caller
      // supplies another map.
      BitmapColorMapWinCtrl_.BitmapColorMap = new BitmapColorMapFromColorMatrix(BitmapColorMatrix.Identity);
      BitmapColorMapWinCtrl_.BitmapManaged = null; 

      bt_OK = new Button();
        bt_OK.Text = "Ok";

      bc_Panel = ClientControl as BaseControl;

      bc_Panel.Controls_Add(BitmapColorMapWinCtrl_); 
      bc_Panel.Controls_Add(bt_OK); 

      bc_Panel.SizeChanged += bc_Panel_UpdateControl;
      bt_OK.Click += (s, e) => { this.Close();  }; 

      this.BackColorChanged += UpdateColor;
      this.ForeColorChanged += UpdateColor;

      this.Icon = BaseControl.IconDefault;
      this.Text = "Bitmap Color Translation Editor"; 
      this.Size = new System.Drawing.Size(900, 450); 
    }

    public BitmapColorMapWinCtrl BitmapColorMapWinCtrl
    {
      get { return BitmapColorMapWinCtrl_;  }
    }

    public BitmapManaged BitmapManaged
    {
      get { return BitmapColorMapWinCtrl_.BitmapManaged; }
      set { BitmapColorMapWinCtrl_.BitmapManaged = value; }
    }

    /// <summary>
    /// Subscriptions go straight onto the inner control's event, so handlers are stored there, not
    /// on the dialog.
    /// </summary>
    public event EventHandler BitmapManagedChanged
    {
      add    { BitmapColorMapWinCtrl_.BitmapManagedChanged += value; }
      remove { BitmapColorMapWinCtrl_.BitmapManagedChanged -= value; }
    }

    public BitmapColorMap BitmapColorMap
    {
      get { return BitmapColorMapWinCtrl_.BitmapColorMap;  }
      set { BitmapColorMapWinCtrl_.BitmapColorMap = value;  }
    }

    public event EventHandler BitmapColorMapChanged
    {
      add { BitmapColorMapWinCtrl_.BitmapColorMapChanged += value; }
      remove { BitmapColorMapWinCtrl_.BitmapColorMapChanged -= value; }
    }


    public BitmapColorMap[] BitmapColorMapColl
    {
      get { return BitmapColorMapWinCtrl_.BitmapColorMapColl; }
      set { BitmapColorMapWinCtrl_.BitmapColorMapColl = value; }
    }

    public event EventHandler BitmapColorMapCollChanged
    {
      add { BitmapColorMapWinCtrl_.BitmapColorMapCollChanged += value; }
      remove { BitmapColorMapWinCtrl_.BitmapColorMapCollChanged -= value; }
    }


    void bc_Panel_UpdateControl(object sender, EventArgs e)
    {
      Rectangle bounds = bc_Panel.ClientRectangle;

      // The button is one and a half times its default width and keeps its default height.
      bt_OK.Size = bt_OK.SizeDefault().Stretch(new PointF(1.5f, 1));
      // The right edge is inset three horizontal spacing units from the panel's right, and the
      // bottom is flush with the panel.
      bt_OK.Location = new Point(bounds.Right - bt_OK.Width - 3 * bc_Panel.dX, bounds.Bottom - bt_OK.Height);

      // The editor takes the full panel width, and its height stops two vertical spacing units
      // above the button.
      BitmapColorMapWinCtrl_.Size = new System.Drawing.Size(bounds.Width, bt_OK.Top - 2 * bc_Panel.dY - bounds.Top); 
    } 

    void UpdateColor(object s, EventArgs e)
    {
      // Whatever colors the form gets, the button keeps standard system colors.
      bt_OK.BackColor = SystemColors.Control;
      bt_OK.ForeColor = SystemColors.ControlText; 
    }

    protected override bool OnApplicationExit()
    {
      return true; 
    }
  }
}
