/*
 * A control with a list of kept filters, Keep and Remove buttons, a property grid for the edited
 * filter and a preview picture. Picking a list entry makes a clone of that filter (when it is
 * ICloneable) the edited one. Setting the edited filter loads it into the grid, recomputes the
 * preview and raises BitmapConvolutionChanged; grid edits do the same. Keep adds a clone of the
 * edited filter unless an equal one (SameAs) is already kept. UpdateActive mutes selection
 * handling while the list box is refilled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
  /// <summary>
  /// Editor of a convolution filter: the list of kept filters, the parameters of the edited one,
  /// and a preview of the image convolved by it.
  /// </summary>
  public class BitmapFConvolutionWinCtrl : BaseControl
  {
    private ListBox lb_Coll;
    private Button bt_Add, bt_Remove;
    private PropertyGrid pg_Convolution;
    private PictureBox pb_Preview;
    /// <summary>
    /// True while UpdateList refills the list box, so the SelectedIndexChanged events this causes
    /// do not replace the edited filter.
    /// </summary>
    private bool UpdateActive;

    public BitmapFConvolutionWinCtrl()
    {
      SuspendLayout();
      lb_Coll = new ListBox { IntegralHeight = false };
      bt_Add = new Button { Text = "Keep" };
      bt_Remove = new Button { Text = "Remove" };
      pg_Convolution = new PropertyGrid { ToolbarVisible = false };
      pb_Preview = new PictureBox { SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle };
      Controls_AddRange(new Control[] { lb_Coll, bt_Add, bt_Remove, pg_Convolution, pb_Preview });
      lb_Coll.SelectedIndexChanged += lb_Coll_SelectedIndexChanged;
      bt_Add.Click += bt_Add_Click;
      bt_Remove.Click += bt_Remove_Click;
      // Grid edits change the filter object in place, so the setter's reference check would not
      // fire; the preview is refreshed and the event raised here instead.
      pg_Convolution.PropertyValueChanged += (s, e) => { UpdatePreview(); BitmapConvolutionChanged?.Invoke(this, EventArgs.Empty); };
      SizeChanged += (s, e) => UpdateLayout();
      Load += (s, e) => UpdateLayout();
      ResumeLayout(false);
    }

    private IBitmapFConvolution BitmapConvolution_;
    /// <summary>
    /// The filter edited.
    /// </summary>
    public IBitmapFConvolution BitmapConvolution
    {
      get { return BitmapConvolution_; }
      set
      {
        // Reference comparison: assigning the same object again skips the preview work and the
        // event.
        if (BitmapConvolution_ == value) return;
        BitmapConvolution_ = value;
        pg_Convolution.SelectedObject = value;
        UpdatePreview();
        BitmapConvolutionChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    public event EventHandler BitmapConvolutionChanged;

    /// <summary>
    /// Items are in the same order as the list box entries, which the selection handler and
    /// bt_Remove_Click rely on.
    /// </summary>
    private List<IBitmapFConvolution> BitmapConvolutionColl_ = new List<IBitmapFConvolution>();
    /// <summary>
    /// The filters kept; picking one makes a copy of it the edited filter.
    /// </summary>
    public IBitmapFConvolution[] BitmapConvolutionColl
    {
      get { return BitmapConvolutionColl_.ToArray(); }
      set
      {
        // A null value gives an empty list; the input array is copied into a new list.
        BitmapConvolutionColl_ = new List<IBitmapFConvolution>(value ?? new IBitmapFConvolution[0]);
        UpdateList();
        BitmapConvolutionCollChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    public event EventHandler BitmapConvolutionCollChanged;

    private BitmapManaged BitmapManaged_;
    /// <summary>
    /// Image the filter is previewed on.
    /// </summary>
    public BitmapManaged BitmapManaged
    {
      get { return BitmapManaged_; }
      set
      {
        if (BitmapManaged_ == value) return;
        BitmapManaged_ = value;
        UpdatePreview();
        BitmapManagedChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    public event EventHandler BitmapManagedChanged;

    void UpdateLayout()
    {
      int W = ClientSize.Width, H = ClientSize.Height;
      // The left column is a fifth of the width but at least 120 px, and the rest is split evenly
      // between grid and preview. For example, a width of 1000 gives a 200 px list column, and
      // grid and preview each get (800 - 2*dX) / 2.
      int wl = Math.Max(120, W / 5), bh = bt_Add.PreferredSize.Height;
      // The list leaves room at the bottom for the button row plus a dY gap; its height is clamped
      // at 0 for tiny controls.
      lb_Coll.Bounds = new Rectangle(0, 0, wl, Math.Max(0, H - bh - dY));
      bt_Add.Bounds = new Rectangle(0, H - bh, (wl - dX) / 2, bh);
      bt_Remove.Bounds = new Rectangle(bt_Add.Right + dX, H - bh, (wl - dX) / 2, bh);
      int x = wl + dX, w = Math.Max(0, (W - x - dX) / 2);
      pg_Convolution.Bounds = new Rectangle(x, 0, w, H);
      pb_Preview.Bounds = new Rectangle(x + w + dX, 0, w, H);
    }

    void UpdateList()
    {
      UpdateActive = true;
      try
      {
        lb_Coll.Items.Clear();
        foreach (var bcx in BitmapConvolutionColl_)
          lb_Coll.Items.Add(bcx.Name);
      }
      finally
      {
        UpdateActive = false;
      }
    }

    void lb_Coll_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (UpdateActive || lb_Coll.SelectedIndex < 0) return;
      IBitmapFConvolution bc = BitmapConvolutionColl_[lb_Coll.SelectedIndex];
      // Cloning keeps grid edits from reaching the kept filter; a filter that is not cloneable is
      // edited in place.
      BitmapConvolution = bc is ICloneable ? (bc as ICloneable).Clone() as IBitmapFConvolution : bc;
    }

    void bt_Add_Click(object sender, EventArgs e)
    {
      // Nothing happens without an edited filter or when an equal filter is already kept.
      if (BitmapConvolution_ == null || BitmapConvolutionColl_.Exists(bcx => bcx.SameAs(BitmapConvolution_))) return;
      // A copy is stored, so later edits to the edited filter do not change the kept one.
      BitmapConvolutionColl_.Add(BitmapConvolution_ is ICloneable ? (BitmapConvolution_ as ICloneable).Clone() as IBitmapFConvolution : BitmapConvolution_);
      UpdateList();
      BitmapConvolutionCollChanged?.Invoke(this, EventArgs.Empty);
    }

    void bt_Remove_Click(object sender, EventArgs e)
    {
      int i = lb_Coll.SelectedIndex;
      if (i < 0) return;
      // The selected index is used directly as the list position.
      BitmapConvolutionColl_.RemoveAt(i);
      UpdateList();
      BitmapConvolutionCollChanged?.Invoke(this, EventArgs.Empty);
    }

    void UpdatePreview()
    {
      // Without an image or a filter, the preview shows the unfiltered image, or nothing when
      // there is no image.
      if (BitmapManaged_ == null || BitmapManaged_.IsEmpty || BitmapConvolution_ == null)
      {
        pb_Preview.Image = BitmapManaged_ != null && !BitmapManaged_.IsEmpty ? BitmapManaged_.Bitmap : null;
        return;
      }
      try
      {
        IBitmapF From = BitmapManaged_.BitmapF;
        // The result goes into a clone, so the source image is left unchanged.
        IBitmapF To = From.Clone() as IBitmapF;
        BitmapConvolution_.Convolve(From, To, null, null);
        // A cloned BitmapManaged carries the result, so BitmapManaged_ keeps its own data.
        BitmapManaged bm = BitmapManaged_.Clone() as BitmapManaged;
        bm.BitmapF = To;
        pb_Preview.Image = bm.Bitmap;
      }
      catch (Exception ex)
      {
        // On failure the preview keeps its previous image and the exception is passed to
        // ExceptionRequest.
        ExceptionRequest(GetType().Name + ".UpdatePreview: Exception convolving the preview image.", ex);
      }
    }
  }
}
