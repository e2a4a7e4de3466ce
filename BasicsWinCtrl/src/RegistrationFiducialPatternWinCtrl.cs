/*
 * Shows the known fiducial patterns in a list on the left and draws the selected one on the right,
 * scaled to fit. The list is filled on Load and refilled through InvokeSmart whenever the shared
 * KnownPattern collection reports a change. The handler is removed on Disposed so the shared
 * collection no longer calls a disposed control. Selection and size changes only repaint, and each
 * Paint reads the selected pattern afresh.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
  /// <summary>
  /// Viewer of the known fiducial patterns (RegistrationFiducialPattern.KnownPattern): the list,
  /// and the selected pattern drawn to scale with its fiducials (active ones as crosses,
  /// orientation fiducials as circles, the isocenter as a red cross).
  /// </summary>
  public class RegistrationFiducialPatternWinCtrl : BaseControl
  {
    private ListBox lb_Pattern;
    private PictureBox pb_Pattern;

    public RegistrationFiducialPatternWinCtrl()
    {
      SuspendLayout();
      lb_Pattern = new ListBox { IntegralHeight = false };
      pb_Pattern = new PictureBox { BorderStyle = BorderStyle.FixedSingle };
      Controls_AddRange(new Control[] { lb_Pattern, pb_Pattern });
      lb_Pattern.SelectedIndexChanged += (s, e) => pb_Pattern.Invalidate();
      pb_Pattern.Paint += pb_Pattern_Paint;
      RegistrationFiducialPattern.KnownPattern.ObjectsChanged += KnownPattern_ObjectsChanged;
      Disposed += (s, e) => RegistrationFiducialPattern.KnownPattern.ObjectsChanged -= KnownPattern_ObjectsChanged;
      Load += (s, e) => { UpdateList(); UpdateLayout(); };
      SizeChanged += (s, e) => UpdateLayout();
      ResumeLayout(false);
    }

    void KnownPattern_ObjectsChanged(object sender, EventArgs e)
    {
      InvokeSmart((ss, ee) => UpdateList());
    }

    void UpdateLayout()
    {
      // The list takes a quarter of the width but at least 120 pixels: 800 wide gives 200, 400
      // wide gives 120. The picture gets the rest after the dX gap.
      int wl = Math.Max(120, ClientSize.Width / 4);
      lb_Pattern.Bounds = new Rectangle(0, 0, wl, ClientSize.Height);
      pb_Pattern.Bounds = new Rectangle(wl + dX, 0, Math.Max(0, ClientSize.Width - wl - dX), ClientSize.Height);
      pb_Pattern.Invalidate();
    }

    void UpdateList()
    {
      lb_Pattern.Items.Clear();
      foreach (var rfpx in RegistrationFiducialPattern.KnownPattern.Objects)
        lb_Pattern.Items.Add(rfpx);
      // After Clear nothing is selected, so choosing the first item raises SelectedIndexChanged
      // and repaints the picture.
      if (lb_Pattern.Items.Count > 0) lb_Pattern.SelectedIndex = 0;
    }

    void pb_Pattern_Paint(object sender, PaintEventArgs e)
    {
      RegistrationFiducialPattern rfp = lb_Pattern.SelectedItem as RegistrationFiducialPattern;
      if (rfp == null || rfp.BitmapSize.Width <= 0 || rfp.BitmapSize.Height <= 0) return;
      Rectangle rc = pb_Pattern.ClientRectangle;
      // Fits the bitmap into the client area less 2 pixels for the border, keeping its aspect
      // ratio. A 1000 x 500 bitmap in 402 x 302 gives min(0.4, 0.6) = 0.4.
      float scale = Math.Min((rc.Width - 2f) / rfp.BitmapSize.Width, (rc.Height - 2f) / rfp.BitmapSize.Height);
      if (scale <= 0) return;
      Graphics gr = e.Graphics;
      gr.DrawRectangle(Pens.Gray, 0, 0, rfp.BitmapSize.Width * scale, rfp.BitmapSize.Height * scale);
      Func<PointF, PointF> ToClient = pt => new PointF(pt.X * scale, pt.Y * scale);
      // Active fiducials are drawn as blue crosses 8 pixels wide, orientation fiducials as 8-pixel
      // dark green circles, and the isocenter as a larger red cross.
      foreach (PointF ptx in ~rfp.FiducialPointsActive)
      {
        PointF p = ToClient(ptx);
        gr.DrawLine(Pens.Blue, p.X - 4, p.Y, p.X + 4, p.Y);
        gr.DrawLine(Pens.Blue, p.X, p.Y - 4, p.X, p.Y + 4);
      }
      foreach (PointF ptx in ~rfp.FiducialPointsOrientation)
      {
        PointF p = ToClient(ptx);
        gr.DrawEllipse(Pens.DarkGreen, p.X - 4, p.Y - 4, 8, 8);
      }
      if (rfp.FiducialIsocenter != null)
      {
        PointF p = ToClient(rfp.FiducialIsocenter.Point);
        gr.DrawLine(Pens.Red, p.X - 6, p.Y, p.X + 6, p.Y);
        gr.DrawLine(Pens.Red, p.X, p.Y - 6, p.X, p.Y + 6);
      }
    }
  }
}
