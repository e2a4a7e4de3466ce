/*
 * Lists the known registration templates and draws the selected one's reference rectangle with
 * each template region and marker. A zoom bar and a read-only text summary can be shown as well.
 * The list is rebuilt on Load and, through InvokeSmart, when the shared KnownTemplates collection
 * changes; the handler is removed on Disposed. Selecting a template refreshes the text and
 * repaints, while the zoom and the two Show flags only change painting or layout.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
  /// <summary>
  /// Viewer of the known registration templates (RegistrationTemplate.KnownTemplates): the list,
  /// the selected template's regions drawn within its reference rectangle, its data as text
  /// (ShowTemplateData) and a zoom track bar (ShowTrackBars).
  /// </summary>
  public class RegistrationTemplateViewerWinCtrl : BaseControl
  {
    private ListBox lb_Templates;
    private PictureBox pb_Template;
    private TextBox tb_TemplateData;
    private TrackBar tb_Zoom;

    public RegistrationTemplateViewerWinCtrl()
    {
      SuspendLayout();
      lb_Templates = new ListBox { IntegralHeight = false };
      pb_Template = new PictureBox { BorderStyle = BorderStyle.FixedSingle };
      tb_TemplateData = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
      // Zoom is in percent: 10 to 400 multiplies the fit scale by 0.1 to 4, and 100 makes the
      // reference rectangle just fit.
      tb_Zoom = new TrackBar { Minimum = 10, Maximum = 400, Value = 100, TickFrequency = 50 };
      Controls_AddRange(new Control[] { lb_Templates, pb_Template, tb_TemplateData, tb_Zoom });
      lb_Templates.SelectedIndexChanged += (s, e) => UpdateTemplate();
      tb_Zoom.ValueChanged += (s, e) => pb_Template.Invalidate();
      pb_Template.Paint += pb_Template_Paint;
      RegistrationTemplate.KnownTemplates.ObjectsChanged += KnownTemplates_ObjectsChanged;
      Disposed += (s, e) => RegistrationTemplate.KnownTemplates.ObjectsChanged -= KnownTemplates_ObjectsChanged;
      Load += (s, e) => { UpdateList(); UpdateLayout(); };
      SizeChanged += (s, e) => UpdateLayout();
      ResumeLayout(false);
    }

    private bool ShowTemplateData_;
    public bool ShowTemplateData
    {
      get { return ShowTemplateData_; }
      set { ShowTemplateData_ = value; UpdateLayout(); }
    }

    private bool ShowTrackBars_;
    public bool ShowTrackBars
    {
      get { return ShowTrackBars_; }
      set { ShowTrackBars_ = value; UpdateLayout(); }
    }

    RegistrationTemplate Selected => lb_Templates.SelectedItem as RegistrationTemplate;

    void KnownTemplates_ObjectsChanged(object sender, EventArgs e)
    {
      InvokeSmart((ss, ee) => UpdateList());
    }

    void UpdateLayout()
    {
      int W = ClientSize.Width, H = ClientSize.Height;
      int wl = Math.Max(120, W / 4);
      lb_Templates.Bounds = new Rectangle(0, 0, wl, H);
      tb_Zoom.Visible = ShowTrackBars_;
      tb_TemplateData.Visible = ShowTemplateData_;
      int x = wl + dX, w = Math.Max(0, W - x);
      int ht = ShowTrackBars_ ? tb_Zoom.PreferredSize.Height : 0;
      int hd = ShowTemplateData_ ? H / 3 : 0;
      // The picture takes what is left after the zoom bar, a third of the height for the text, and
      // a dY gap for each shown part. With H = 600, only the text shown and dY = 6, the picture is
      // 600 - 200 - 6 = 394 high.
      pb_Template.Bounds = new Rectangle(x, 0, w, Math.Max(0, H - ht - hd - (ht > 0 ? dY : 0) - (hd > 0 ? dY : 0)));
      if (ShowTrackBars_) tb_Zoom.Bounds = new Rectangle(x, pb_Template.Bottom + dY, w, ht);
      if (ShowTemplateData_) tb_TemplateData.Bounds = new Rectangle(x, H - hd, w, hd);
      pb_Template.Invalidate();
    }

    void UpdateList()
    {
      lb_Templates.Items.Clear();
      foreach (var rtx in RegistrationTemplate.KnownTemplates.Objects)
        lb_Templates.Items.Add(rtx);
      // After Clear the selection is -1, so setting index 0 raises SelectedIndexChanged and
      // UpdateTemplate. An empty list calls it directly so the old text and drawing are cleared.
      if (lb_Templates.Items.Count > 0) lb_Templates.SelectedIndex = 0;
      else UpdateTemplate();
    }

    void UpdateTemplate()
    {
      RegistrationTemplate rt = Selected;
      // The summary is empty when nothing is selected, and it is filled even while the text box is
      // hidden.
      tb_TemplateData.Text = rt == null ? string.Empty :
        rt.Name + Environment.NewLine
        + "Reference: " + rt.RegionTemplateReference_pix + " px @ " + rt.RegionTemplateReferenceResolution_dpi + " dpi" + Environment.NewLine
        + "Regions/markers: " + rt.Templates.Length + "/" + rt.Markers.Length + Environment.NewLine
        + "Scaling: " + rt.RegionTemplateAxisUnitMode + Environment.NewLine
        + "Assignment: " + rt.PatternAssignmentMode;
      pb_Template.Invalidate();
    }

    void pb_Template_Paint(object sender, PaintEventArgs e)
    {
      RegistrationTemplate rt = Selected;
      if (rt == null || rt.RegionTemplateReference_pix.Width <= 0 || rt.RegionTemplateReference_pix.Height <= 0) return;
      Rectangle rr = rt.RegionTemplateReference_pix;
      Rectangle rc = pb_Template.ClientRectangle;
      // Fits the reference rectangle into the client area less 2 border pixels, then applies the
      // zoom percentage.
      float scale = Math.Min((rc.Width - 2f) / rr.Width, (rc.Height - 2f) / rr.Height) * tb_Zoom.Value / 100f;
      if (scale <= 0) return;
      Graphics gr = e.Graphics;
      // Image points are shifted so the reference rectangle's top-left lands at the picture's
      // origin before scaling.
      Func<PointF, PointF> ToClient = pt => new PointF((pt.X - rr.Left) * scale, (pt.Y - rr.Top) * scale);
      gr.DrawRectangle(Pens.Gray, 0, 0, rr.Width * scale, rr.Height * scale);
      foreach (BitmapPointSelector bpsx in ~rt.TemplatesAndMarkers)
      {
        PointF p = ToClient(bpsx.Point);
        // The isocenter is red, orientation fiducials are dark green and all other point types are
        // blue. A point with a region also gets its envelope outlined in the same colour.
        Pen pen = bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter ? Pens.Red : bpsx.PointType == BitmapPointSelector.PointTypes.FiducialOrientation ? Pens.DarkGreen : Pens.Blue;
        if (bpsx.Region != null)
        {
          RectangleF re = bpsx.RegionEnvelope;
          PointF p1 = ToClient(re.Location);
          gr.DrawRectangle(pen, p1.X, p1.Y, re.Width * scale, re.Height * scale);
        }
        gr.DrawLine(pen, p.X - 4, p.Y, p.X + 4, p.Y);
        gr.DrawLine(pen, p.X, p.Y - 4, p.X, p.Y + 4);
      }
    }
  }
}
