#region Using directives

using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using Basics;

#endregion

namespace BasicsWinCtrl
{
    /// <summary>
    /// Serializable including additional Key field <see cref="MarkerWinCtrl.Name"/> of type string which is obtained from and assigned to <b>info.Name</b>
    /// </summary>
    public class PictureBoxMarkedArrayWinCtrl : BaseControl, IRecurSerializable
    {
        #region Construction

        /// <summary>
        /// (default-) Initialization of interior objects.
        /// </summary>
        public PictureBoxMarkedArrayWinCtrl() : base()
        {
            BorderStyle = BorderStyle.Fixed3D;

            // The flow panel holds the picture boxes. It is not docked, so UpdateControl sizes it
            // to the client area on Load and on every resize.
            flp_Controls = new FlowLayoutPanel();
            flp_Controls.WrapContents = true;
            flp_Controls.AutoScroll = true;
            flp_Controls.FlowDirection = FlowDirection.LeftToRight;
            flp_Controls.Padding = Padding.Empty;
            flp_Controls.Margin = Padding.Empty;
            Controls_Add(flp_Controls);

            Load += new EventHandler(UpdateControl);
            this.SizeChanged += new EventHandler(UpdateControl);
            this.BackColorChanged += new EventHandler(UpdateColor);

            // Fills the colour history with the six default colours. SetObjectData may replace it
            // later.
            MarkerColorHistoryReset();
            
            // Called once directly because BackColorChanged is not raised for the initial colour.
            UpdateColor(this, EventArgs.Empty);
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Puts the object's fields into the provided serialization info and the provided streaming context which can be recognized with the prefix.
        /// Includes additional Key field <see cref="MarkerWinCtrl.Name"/> of type string which is obtained from and assigned to <b>info.Name</b>
        /// </summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are the prefix, an underscore and a running number. For example, prefix "pbma"
            // gives "pbma_1" to "pbma_4". SetObjectData must read the same number for the same
            // field.
            prefix += "_";

            RecurSerializableDrawing.AddPadding(info, prefix + 1.ToString(), Marker_);
            RecurSerializableDrawing.AddColor(info, prefix + 2.ToString(), MarkerColor_);
            RecurSerializableDrawing.AddColors(info, prefix + 3.ToString(), MarkerColorHistory);
            info.AddValue(prefix + 4.ToString(), MarkerFrameWidth_);
        }
        /// <summary>
        /// Extracts the object's fields from the provided serialization info and the provided streaming context which can be recognized with the prefix.
        /// Includes additional Key field <see cref="MarkerWinCtrl.Name"/> of type string which is obtained from and assigned to <b>info.Name</b>
        /// </summary>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";

            // Marker and MarkerColor are set through their properties, so existing picture boxes
            // are updated and the change events are raised. The frame width is written to the
            // field only.
            Marker = RecurSerializableDrawing.GetPadding(info, prefix + 1.ToString());
            MarkerColor = RecurSerializableDrawing.GetColor(info, prefix + 2.ToString());
            MarkerColorHistory = RecurSerializableDrawing.GetColors(info, prefix + 3.ToString());
            MarkerFrameWidth_ = info.GetInt32(prefix + 4.ToString());
        }

        #endregion

        #region Internal variables



        FlowLayoutPanel flp_Controls;
        Image[] Images_;
        /// <summary>
        /// Never null. It starts empty so iteration and the selection getters work before any
        /// images are set. Each box's Name holds its array index as text.
        /// </summary>
        PictureBoxMarkedWinCtrl[] pb_Images = new PictureBoxMarkedWinCtrl[0];

        Padding Marker_ = new Padding(0);

        /// <summary>
        /// Counted twice per axis (both sides) by SizeFullDimensionFromImageSize.
        /// </summary>
        int MarkerFrameWidth_ = 0;

        Color MarkerColor_ = Color.OrangeRed;
        Color[] MarkerColorHistory = new Color[0];

        SelectionMode SelectionMode_ = SelectionMode.One;
        bool ImageAspectRatioEnforcement_ = false;

        /// <summary>
        /// Size.Empty means the boxes keep their own sizes instead of one common size.
        /// </summary>
        Size PictureBoxMarkedPreferredSize_ = Size.Empty;

        Orientation Orientation_ = Orientation.Horizontal;

        #endregion

        #region Selection mode 

        /// <summary>
        /// Gets or sets a value indicating the type of selection mode used by 
        /// this <see cref='PictureBoxMarkedArrayWinCtrl'/>. 
        /// This value is from the <see cref='SelectionMode'/> and must be either <see cref='SelectionMode.None'/>, 
        /// <see cref='SelectionMode.One'/>, or <see cref='SelectionMode.MultiSimple'/>. 
        /// </summary>
        public SelectionMode SelectionMode
        {
            get
            {
                return SelectionMode_;
            }
            set
            {
                // MultiExtended is folded into MultiSimple, so only None, One and MultiSimple are
                // ever stored and handled by the selection code.
                if (value == SelectionMode.MultiExtended)
                    value = SelectionMode.MultiSimple;

                if (SelectionMode_ == value)
                    return;

                SelectionMode_ = value;

                // Click behaviour of the existing boxes must follow the new mode. Boxes created
                // later get it in PictureBox_Assign.
                UpdateMarkOnClick();

                if (SelectionModeChanged != null)
                    SelectionModeChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Reports changes in <see cref="SelectionMode"/>.
        /// </summary>
        public event EventHandler SelectionModeChanged;

        #endregion

        #region Marker and marker color

        /// <summary>
        /// Gets or sets the marker surrounding each image.
        /// </summary>
        public Padding Marker
        {
            get
            {
                return Marker_;
            }
            set
            {
                if (Marker_ == value)
                    return;

                Marker_ = value;

                // Pushed to every existing box. Boxes created later receive Marker_ through their
                // constructor.
                IteratePictureBoxes(
                    delegate (PictureBoxMarkedWinCtrl pb, int i)
                    {
                        pb.Marker = Marker_;
                    });

                if (MarkerChanged != null)
                    MarkerChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Reports changes in <see cref="Marker"/>.
        /// </summary>
        public event EventHandler MarkerChanged;

        /// <summary>
        /// Gets or sets the array of images.
        /// </summary>
        public System.Drawing.Image[] Images
        {
            get
            {
                return Images_;
            }
            set
            {
                // A re-entrant assignment, e.g. from an ImagesChanged handler, is ignored while
                // the flag is set.
                if (ImagesActive)
                    return;

                try
                {
                    ImagesActive = true;

                    // null is stored as an empty array, so after any assignment the getter does
                    // not return null.
                    if (value == null)
                        value = new Image[0];

                    Images_ = value;

                    // With the same count, the existing boxes are reused and only their images are
                    // replaced, so marks, handlers and sizes are kept. Any other count, including
                    // going to or from zero, rebuilds all boxes and drops the selection.
                    if (pb_Images.Length == Images_.Length)
                    {
                        for (int i = 0; i < Images_.Length; i++)
                            pb_Images[i].Image = Images_[i];
                    }
                    else
                    {
                        PictureBox_Remove();

                        pb_Images = new PictureBoxMarkedWinCtrl[Images_.Length];

                        for (int i = 0; i < Images_.Length; i++)
                        {
                            pb_Images[i] = new PictureBoxMarkedWinCtrl(Images_[i], Marker_);
                            // The name is the index as text. MarkerWinCtrl_IsMarkedChanged parses
                            // it back, so it must stay a plain number equal to the array position.
                            pb_Images[i].Name = i.ToString();
                        }

                        PictureBox_Assign();
                    }

                    if (ImagesChanged != null)
                        ImagesChanged(this, EventArgs.Empty);
                }
                catch (Exception exc)
                {
                    // Exceptions, including those from ImagesChanged handlers, are reported and
                    // not rethrown. The finally block clears the guard either way.
                    ExceptionRequest("PictureBoxMarkedArrayWinCtrl.set_Images: Exception assigning images.", exc);
                }
                finally
                {
                    ImagesActive = false;
                }
            }
        }
        bool ImagesActive = false;
        /// <summary>
        /// Reports changes in <see cref="Images"/>.
        /// </summary>
        public event EventHandler ImagesChanged;

        /// <summary>
        /// Gets or sets the color of the markers.
        /// </summary>
        public System.Drawing.Color MarkerColor
        {
            get
            {
                return MarkerColor_;
            }
            set
            {
                if (MarkerColor_ == value)
                    return;

                MarkerColor_ = value;

                IteratePictureBoxes(
                    delegate (PictureBoxMarkedWinCtrl pb, int i)
                    {
                        pb.MarkerColor = MarkerColor_;
                    });

                if (MarkerColorChanged != null)
                    MarkerColorChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Reports changes in <see cref="MarkerColor"/>.
        /// </summary>
        public event EventHandler MarkerColorChanged;

        #endregion

        #region Sizes and Orientation

        /// <summary>
        /// Determines the size of <see cref="Controls"/> in the orientation of the container 
        /// control <see cref="FlowLayoutPanel"/> <b>flp_Controls</b>
        /// for display. The full dimension depends on its <see cref="Padding"/> or <see cref="Margin"/> 
        /// setting.
        /// </summary>
        public int ControlsSizeFullDimension
        {
            get
            {
                // Cross-axis extent: a horizontal row is limited by the panel's height, a vertical
                // column by its width.
                switch(Orientation_)
                {
                    case Orientation.Horizontal:
                        return flp_Controls.ClientRectangle.Height;
                    case Orientation.Vertical:
                        return flp_Controls.ClientRectangle.Width;
                }
                // not allowed;
                return 0;
            }
        }
        /// <summary>
        /// The <see cref="Control"/> of type <see cref="PictureBoxMarkedArrayWinCtrl"/> requires for
        /// display the provided full side lenght in the orientation of the container 
        /// control <see cref="FlowLayoutPanel"/> <b>flp_Controls</b>. The full lenght
        /// may depend on the <see cref="ContainerControl.Padding"/>,
        /// <see cref="ScrollableControl.AutoScrollPosition"/>, <see cref="Control.Margin"/> setting.
        /// </summary>
        /// <param name="ControlsSizeFullDimension"></param>
        /// <returns></returns>
        public int SizeFullDimension(int ControlsSizeFullDimension)
        {
            try
            {
                // The same value is used for both sides. Only the cross-axis component is read at
                // the end.
                Size size = new Size(ControlsSizeFullDimension, ControlsSizeFullDimension);

                // accessing the method must be done this way as it is protected
                // while all e.g. container controls are not permitted to access it;
                // nevertheless..., it is from the central container control class;
                Type type = typeof(Control);
                // SizeFromClientSize is protected on Control, so it is reached by reflection. This
                // gives the panel's outer size for the given client size.
                MethodInfo method = type.GetMethod("SizeFromClientSize", BindingFlags.Instance | BindingFlags.NonPublic,
                    null, new Type[] { typeof(Size) }, null);
                Size sizeClient = (Size)method.Invoke(flp_Controls, new object[] { size });

                switch (Orientation_)
                {
                    case Orientation.Horizontal:
                        {
                            // The second step adds this control's own border (Fixed3D from the
                            // constructor) on top of the panel's outer size.
                            sizeClient = SizeFromClientSize(sizeClient);
                            return sizeClient.Height;
                        }
                    case Orientation.Vertical:
                        {
                            sizeClient = SizeFromClientSize(sizeClient);
                            return sizeClient.Width;
                        }
                }
                // not allowed;
                return 0;
            }
            catch (Exception exc)
            {
                // Reflection or layout failures are reported and 0 is returned, the same as for an
                // unknown orientation.
                ExceptionRequest("PictureBoxMarkedArrayWinCtrl.SizeFullDimension: Exception determining size parameter.", exc);
                // not allowed;
                return 0;
            }
        }
        /// <summary>
        /// The <see cref="Control"/> of type <see cref="PictureBoxMarkedArrayWinCtrl"/> uses the full side lenght
        /// of the provided <see cref="Size"/> in the orientation of the container 
        /// control <see cref="FlowLayoutPanel"/> <b>flp_Controls</b>. The full lenght
        /// may depend on the <see cref="Marker"/> setting and the borders.
        /// </summary>
        /// <returns></returns>
        public int SizeFullDimensionFromImageSize(Size ImageSize)
        {
            switch (Orientation_)
            {
                case Orientation.Horizontal:
                    // Example: image height 100, Marker top and bottom 4 each, frame width 2. This
                    // gives 100 + 8 + 4 = 112 as the panel client height, to which both border
                    // layers are then added.
                    return SizeFullDimension(ImageSize.Height + Marker_.Vertical + 2 * MarkerFrameWidth_);
                case Orientation.Vertical:
                    return SizeFullDimension(ImageSize.Width + Marker_.Horizontal + 2 * MarkerFrameWidth_);
            }
            // not allowed;
            return 0;
        }
        /// <summary>
        /// Gets or sets the orientation. Images are allocated horizontally or vertically.
        /// </summary>
        public Orientation Orientation
        {
            get
            {
                return Orientation_;
            }
            set
            {
                try
                {
                    if (Orientation_ == value)
                        return;

                    Orientation_ = value;

                    switch (Orientation_)
                    {
                        case Orientation.Horizontal:
                            // Only the flow direction changes. The boxes keep their order and
                            // size.
                            flp_Controls.FlowDirection = FlowDirection.LeftToRight;
                            break;
                        case Orientation.Vertical:
                            flp_Controls.FlowDirection = FlowDirection.TopDown;
                            break;
                    }

                    if (OrientationChanged != null)
                        OrientationChanged(this, EventArgs.Empty);
                }
                catch (Exception exc)
                {
                    ExceptionRequest("PictureBoxMarkedArrayWinCtrl.Orientation: Exception changing controls orientation.", exc);
                }
            }
        }
        /// <summary>
        /// Reports changes in <see cref="Orientation"/>.
        /// </summary>
        public event EventHandler OrientationChanged;

        /// <summary>
        /// Gets or sets the value indicating whether an image will be resized to match the aspect ratio of 
        /// the original image, when the picture box width or height is changed using the methods of the 
        /// <see cref="PictureBoxWinCtrl"/>.
        /// </summary>
        public bool ImageAspectRatioEnforcement
        {
            get
            {
                return ImageAspectRatioEnforcement_;
            }
            set
            {
                if (ImageAspectRatioEnforcement_ == value)
                    return;

                ImageAspectRatioEnforcement_ = value;

                IteratePictureBoxes(
                    delegate (PictureBoxMarkedWinCtrl pb, int i)
                    {
                        // Each box gets the flag and, unless it is empty, is reset to
                        // PictureBoxMarkedPreferredSize_. UpdateControl then recomputes its layout.
                        pb.SizeAutoAdapt = ImageAspectRatioEnforcement_;
                        pb.PictureBoxWinCtrl.ImageAspectRatioEnforcement = ImageAspectRatioEnforcement_;
                        if (!PictureBoxMarkedPreferredSize_.IsEmpty)
                            pb.Size = PictureBoxMarkedPreferredSize_;

                        pb.UpdateControl();
                    });

                if (ImageAspectRatioEnforcementChanged != null)
                    ImageAspectRatioEnforcementChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Reports changes in <see cref="ImageAspectRatioEnforcement"/>.
        /// </summary>
        public event EventHandler ImageAspectRatioEnforcementChanged;

        /// <summary>
        /// If <see cref="Size.IsEmpty"/> is <b>true</b> the images are shown in the original size and are
        /// scaled to fit the size of the control only if the images as a whole are larger than the
        /// control.
        /// If <see cref="Size.IsEmpty"/> is <b>false</b> all images are assigned this size and are
        /// hence stretched or shrinked.
        /// </summary>
        public Size PictureBoxMarkedPreferredSize
        {
            get
            {
                return PictureBoxMarkedPreferredSize_;
            }
            set
            {
                // Compared by width and height. An equal size raises no event.
                if (PictureBoxMarkedPreferredSize_.Height == value.Height &&
                    PictureBoxMarkedPreferredSize_.Width == value.Width)
                    return;

                PictureBoxMarkedPreferredSize_ = value;

                // An empty size only records the setting, and the boxes keep their current sizes.
                if (!PictureBoxMarkedPreferredSize_.IsEmpty)
                {
                    // Boxes are taken out and added back inside one SuspendLayout/ResumeLayout
                    // pair, so the flow panel lays them out once at the new size.
                    flp_Controls.SuspendLayout();

                    flp_Controls.Controls.Clear();

                    IteratePictureBoxes(
                        delegate (PictureBoxMarkedWinCtrl pb, int i)
                        {
                            pb.Size = PictureBoxMarkedPreferredSize_;
                        });

                    flp_Controls.Controls.AddRange(pb_Images);

                    flp_Controls.ResumeLayout();
                }

                if (PictureBoxMarkedPreferredSizeChanged != null)
                    PictureBoxMarkedPreferredSizeChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Reports changes in <see cref="PictureBoxMarkedPreferredSize"/>.
        /// </summary>
        public event EventHandler PictureBoxMarkedPreferredSizeChanged;

        #endregion

        #region Private details

        /// <summary>
        /// Iterates over all <see cref="PictureBoxMarkedWinCtrl"/>s and 
        /// returns the <see cref="PictureBoxMarkedWinCtrl"/> and its index.
        /// </summary>
        public void IteratePictureBoxes(Action<PictureBoxMarkedWinCtrl, int> Action)
        {
            // Visits the boxes in index order. The index passed is the array position that also
            // appears in each box's Name.
            for (int i = 0; i < pb_Images.Length; i++)
                Action(pb_Images[i], i);
        }

        /// <summary>
        /// Removes the <see cref="RectangleMarkerWinCtrl"/>s xN from the control.
        /// </summary>
        private void PictureBox_Remove()
        {
            // Boxes leave the associated controls first. Each box then loses its selection handler
            // and leaves the panel, so a discarded box no longer raises SelectionChanged here.
            ControlsAssociated_RemoveRange(pb_Images);

            IteratePictureBoxes(
                delegate (PictureBoxMarkedWinCtrl pb, int i)
                {
                    // A new delegate to the same method and target compares equal, so this removes
                    // the handler added in PictureBox_Assign.
                    pb.IsMarkedChanged -= new EventHandler(MarkerWinCtrl_IsMarkedChanged);

                    flp_Controls.Controls.Remove(pb);
                });
        }

        private static readonly Color MarkerColorDefault = Color.Coral;
        private void MarkerColorHistoryReset()
        {
            // The first entry is MarkerColorDefault. The history is replaced as a whole array, not
            // edited in place.
            MarkerColorHistory = new Color[]
            {
                MarkerColorDefault,
                Color.Red,
                Color.Green,
                Color.Blue,
                Color.Yellow,
                Color.DarkGray
            };
        }

        /// <summary>
        /// Assigns the <see cref="RectangleMarkerWinCtrl"/>s xN to the control.
        /// </summary>
        private void PictureBox_Assign()
        {
            // The panel is emptied first so that it ends up holding exactly the current boxes, in
            // index order.
            flp_Controls.Controls.Clear();

            IteratePictureBoxes(
                delegate (PictureBoxMarkedWinCtrl pb, int i)
                {
                    // Each box is configured with layout suspended, so its size, marker and frame
                    // settings take effect in one layout pass.
                    pb.SuspendLayout();

                    pb.SizeAutoAdapt = ImageAspectRatioEnforcement_;
                    pb.MarkerColor = MarkerColor_;
                    pb.MarkerFrameSolid = true;

                    pb.Marker = Marker_;
                    pb.MarkerFrameWidth = MarkerFrameWidth_;

                    pb.PictureBoxWinCtrl.ImageAspectRatioEnforcement = ImageAspectRatioEnforcement_;
                    // An empty preferred size leaves each box at the size it chose for its own
                    // image.
                    if (!PictureBoxMarkedPreferredSize_.IsEmpty)
                        pb.Size = PictureBoxMarkedPreferredSize_;
                    // No margin, so neighbouring frames touch and the cross-axis size matches
                    // SizeFullDimensionFromImageSize, which counts no margin.
                    pb.Margin = Padding.Empty;

                    pb.ResumeLayout();

                    pb.IsMarkedChanged += new EventHandler(MarkerWinCtrl_IsMarkedChanged);
                });

            // Click behaviour is set before the boxes are shown.
            UpdateMarkOnClick();

            ControlsAssociated_AddRange(pb_Images);
            flp_Controls.Controls.AddRange(pb_Images);
        }

        /// <summary>
        /// Sets the size of the interior controls following the size of this surrounding control.
        /// </summary>
        void UpdateControl(object ss, EventArgs ee)
        {
            // The panel is not docked. It follows the client size here, on Load and on every
            // SizeChanged.
            flp_Controls.Size = this.ClientSize;
        }
        private void UpdateColor(object sender, EventArgs e)
        {
            // The panel always uses the system window colour, whatever BackColor is set.
            flp_Controls.BackColor = System.Drawing.SystemColors.Window;
        }
        private void UpdateMarkOnClick()
        {
            // In None a click neither marks nor unmarks. In One a click marks but never unmarks.
            // In MultiSimple a click toggles the mark.
            IteratePictureBoxes(
                delegate (PictureBoxMarkedWinCtrl pb, int i)
                {
                    pb.MarkOnClick = SelectionMode != System.Windows.Forms.SelectionMode.None;
                    pb.UnmarkOnClick = SelectionMode == System.Windows.Forms.SelectionMode.MultiSimple;
                });
        }

        #endregion

        #region Selection

        /// <summary>
        /// Gets or sets the zero-based index of the currently selected item. 
        /// A value of negative one (-1) is returned if no item is currently selected.
        /// Items can only selected if the <see cref="SelectionMode"/> is <see cref="SelectionMode.One"/>
        /// or <see cref="SelectionMode.MultiSimple"/>; another setting will cause an exception of type <see cref="Exception"/>.
        /// </summary>
        public System.Int32 SelectedIndex
        {
            get
            {
                // Returns the lowest marked index. In MultiSimple with several marks, the others
                // are not reported here.
                for (int idx = 0; idx < pb_Images.Length; idx++)
                {
                    if (pb_Images[idx].IsMarked)
                        return idx;
                }

                return -1;
            }
            // A non-negative value must be below the number of images. In One, marking this box
            // makes MarkerWinCtrl_IsMarkedChanged unmark the others. In MultiSimple the existing
            // marks stay.
            set
            {
                // Any negative value clears every mark.
                if (value < 0)
                {
                    IteratePictureBoxes(
                        delegate (PictureBoxMarkedWinCtrl pb, int i)
                        {
                            pb.IsMarked = false;
                        });
                }
                else if (SelectionMode == System.Windows.Forms.SelectionMode.None)
                {
                    // In None the request is reported through ExceptionRequest and no box is
                    // marked.
                    ExceptionRequest("PictureBoxMarkedArrayWinCtrl.set_SelectedIndex: " +
                        "SelectionMode = '" + SelectionMode.ToString() +
                        "' does not allow any selection.");
                }
                else
                    pb_Images[value].IsMarked = true;
            }
        }
        /// <summary>
        /// Gets or sets the indices of the currently selected items. 
        /// An empty array is returned if no item is currently selected.
        /// Items can only selected if the <see cref="SelectionMode"/> is <see cref="SelectionMode.One"/>
        /// or <see cref="SelectionMode.MultiSimple"/>; another setting will cause an exception of type <see cref="Exception"/>.
        /// </summary>
        public System.Int32[] SelectedIndices
        {
            get
            {
                // The result is in ascending index order. It is empty, not null, when nothing is
                // marked.
                ArrayList alIdx = new ArrayList();

                for (int idx = 0; idx < pb_Images.Length; idx++)
                {
                    if (pb_Images[idx].IsMarked)
                        alIdx.Add(idx);
                }

                return alIdx.ToArray(typeof(int)) as int[];
            }
            set
            {
                // null is treated like an empty array and clears every mark.
                if (value == null)
                    value = new int[0];

                if (value.Length == 0)
                {
                    IteratePictureBoxes(
                        delegate (PictureBoxMarkedWinCtrl pb, int i)
                        {
                            pb.IsMarked = false;
                        });
                }
                else if (value.Length == 1 && SelectionMode != System.Windows.Forms.SelectionMode.MultiSimple)
                {
                    // A single index goes through SelectedIndex. So it is accepted in One, and a
                    // negative index clears all marks.
                    SelectedIndex = value[0];
                }
                else if (SelectionMode != System.Windows.Forms.SelectionMode.MultiSimple)
                {
                    // Two or more indices are accepted only in MultiSimple. Otherwise the request
                    // is reported and nothing changes.
                    ExceptionRequest("PictureBoxMarkedArrayWinCtrl.set_SelectedIndices: " +
                        "SelectionMode = '" + SelectionMode.ToString() + 
                        "' does not allow multiple selections.");
                }
                else
                {
                    // Exactly the listed boxes end up marked. Indices outside the range and
                    // duplicates are ignored. Example with four images: {2, 0, 2} marks boxes 0
                    // and 2, and the getter then returns {0, 2}.
                    ArrayList alIdx = new ArrayList(value);
                    IteratePictureBoxes(
                        delegate (PictureBoxMarkedWinCtrl pb, int i)
                        {
                            pb.IsMarked = alIdx.Contains(i);
                        });
                }
            }
        }

        /// <summary>
        /// Reports changes in selection.
        /// </summary>
        public event EventHandler SelectionChanged;

        #endregion

        #region ContextMenuStrip

        /// <summary>
        /// Adds <see cref="ToolStripItem"/>s to and earlier instance of 
        /// <see cref="ToolStripMenuItem"/> <b><see cref="BaseControl.ToolStripMenuItemText_Options"/></b>
        /// contained in the provided <see cref="ToolStripItemCollection"/> <paramref name="tsic"/>,
        /// where new <see cref="ToolStripMenuItem"/>s are used to assign all options 
        /// of this control. 
        /// If no such earlier instance is present the method allocates a new one and adds it to
        /// the provided <see cref="ToolStripItemCollection"/> <paramref name="tsic"/>.
        /// Actual <see cref="Image"/> files for e.g. <see cref="ToolStripItem"/> visualization are taken from
        /// <see cref="Resources.Icons"/>.<see cref="Resources.Icons.PreDef"/>.
        /// </summary>
        /// <param name="tsic"></param>
        /// <returns>the number of new <see cref="ToolStripMenuItem"/>s contained in the provided <see cref="ToolStripItemCollection"/></returns>
        public int AddMenuItem_Options(ToolStripItemCollection tsic)
        {
            // Returns how many items were added to tsic. This is 0 when an existing Options item
            // was reused and 1 when a new one was appended.
            int tsicCount_0 = tsic.Count;

            ToolStripMenuItem tsmiOptions;

            // An existing Options item is emptied and refilled, so repeated calls do not stack
            // duplicate entries.
            int idxOptions = ToolStripItemIdxFromText(ToolStripMenuItemText_Options, tsic);
            if (0 <= idxOptions)
            {
                tsmiOptions = tsic[idxOptions] as ToolStripMenuItem;
                tsmiOptions.DropDownItems.Clear();
            }
            else
                tsmiOptions = ToolStripMenuItemNew(ToolStripMenuItemText_Options);

            tsmiOptions.Image = Resources.Icons.PreDef.Settings2.ToBitmap(FormFromControl.ToolStripMenuItemIconSize);

            tsmiOptions.DropDownItems.SeparatorAddIfNonEmpty();

            tsmiOptions.DropDownItems.Add(
                ToolStripMenuItemNew(
                        "Tool tip",
                        delegate (Object ss, EventArgs ee)
                        {
                            ToolTip_Active = !ToolTip_Active;
                        },
                        ToolTip_Active));

            tsmiOptions.DropDownItems.Add(
                ToolStripMenuItemNew(
                        "Keep aspect ratio",
                        delegate (Object ss, EventArgs ee)
                        {
                            ImageAspectRatioEnforcement = !ImageAspectRatioEnforcement;
                        },
                        ImageAspectRatioEnforcement));

            ToolStripMenuItem tsmiMarkerColor = ToolStripMenuItemNew_ColorSelector(
                    "Marker color",
                    MarkerColorHistory,
                    MarkerColor,
                    delegate (Object s, EventArgs e)
                    {
                        // The picked colour becomes the marker colour and is added to the history,
                        // with FormFromControl.ColorHistory_LengthMax passed as the limit.
                        MarkerColor = (s as ColorToolStripMenuItem).Color;
                        MarkerColorHistory = MarkerColorHistory.Add(MarkerColor, FormFromControl.ColorHistory_LengthMax);
                    });
            tsmiMarkerColor.Image = Resources.Icons.PreDef.Colors.ToBitmap(FormFromControl.ToolStripMenuItemIconSize);

            tsmiMarkerColor.DropDownItems.SeparatorAddIfNonEmpty();

            tsmiMarkerColor.DropDownItems.Add(
                ToolStripMenuItemNew_ColorDialog(
                    "Pick new color",
                    MarkerColorHistory,
                    MarkerColor,
                    delegate (Object s, ColorEventArgs e)
                    {
                        MarkerColor = e.Color;
                        MarkerColorHistory = MarkerColorHistory.Add(e.Color, FormFromControl.ColorHistory_LengthMax);
                    }));

            tsmiMarkerColor.DropDownItems.Add(
                ToolStripMenuItemNew(
                    Resources.Icons.PreDef.Undo.ToBitmap(FormFromControl.ToolStripMenuItemIconSize),
                    "Reset color history", 
                    delegate(Object s, EventArgs e)
                    {
                        // Restores the six default colours. It does not change the current
                        // MarkerColor.
                        MarkerColorHistoryReset();
                    }));

            tsmiOptions.DropDownItems.Add(tsmiMarkerColor);

            // A newly created item is appended only here, after it has been filled.
            if (idxOptions < 0)
                tsic.Add(tsmiOptions);

            int tsicCount_Added = tsic.Count - tsicCount_0;
            return tsicCount_Added;
        }
        
        public override System.Windows.Forms.ContextMenuStrip ContextMenuStrip
        {
            get
            {
                // The panel covers the client area, so its menu is the one reported.
                return flp_Controls.ContextMenuStrip;
            }
            set
            {
                // Set on the panel, on each existing box and on the base control, so a right click
                // on any of them opens the same menu.
                flp_Controls.ContextMenuStrip = value;

                IteratePictureBoxes(
                    delegate (PictureBoxMarkedWinCtrl pb, int i)
                    {
                        pb.ContextMenuStrip = value;
                    });

                base.ContextMenuStrip = value;
            }
        }

        #endregion

        #region Event heandling

        private void MarkerWinCtrl_IsMarkedChanged(object sender, EventArgs e)
        {
            try
            {
                MarkerWinCtrl mrkrwc = sender as MarkerWinCtrl;

                // The sender's Name is its index, set in the Images setter. A non-numeric name
                // throws and is reported below.
                int idx = Int32.Parse(mrkrwc.Name);

                switch (SelectionMode_)
                {
                    case SelectionMode.None:
                        break;
                    case SelectionMode.One:
                        {
                            // Only a newly marked box counts here. Unmarking the others re-enters
                            // this handler with IsMarked false and does nothing, so
                            // SelectionChanged is raised once per new mark. In One, an unmark
                            // alone raises no event.
                            if (mrkrwc.IsMarked)
                            {
                                IteratePictureBoxes(
                                    delegate (PictureBoxMarkedWinCtrl pb, int i)
                                    {
                                        if (i != idx)
                                            pb.IsMarked = false;
                                    });

                                if (SelectionChanged != null)
                                    SelectionChanged(this, EventArgs.Empty);
                            }
                        }
                        break;
                    case SelectionMode.MultiSimple:
                        {
                            // Every mark and unmark raises SelectionChanged, so one
                            // SelectedIndices assignment can raise it several times.
                            if (SelectionChanged != null)
                                SelectionChanged(this, EventArgs.Empty);
                        }
                        break;
                }
            }
            catch (Exception exc)
            {
                ExceptionRequest("PictureBoxMarkedArrayWinCtrl.MarkerWinCtrl_IsMarkedChanged: Exception handling selection changed event.",
                    exc);
            }
        }

        #endregion
    }
}
