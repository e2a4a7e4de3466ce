#region Using directives

using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Basics;

#endregion

namespace BasicsWinCtrl
{
    /// <summary>
    /// Labelled variant of PictureBoxMarkedArrayWinCtrl. Each item is a
    /// PictureBoxMarkedLabelledWinCtrl whose MarkerWinCtrl carries the mark, and a
    /// ControlArrayWinCtrl lays the items out. The selection rules are the same. Marker settings
    /// are not serialized here.
    /// </summary>
    public class PictureBoxMarkedLabelledArrayWinCtrl : BaseControl
    {
        #region Construction

        /// <summary>
        /// (default-) Initialization of interior objects.
        /// </summary>
        public PictureBoxMarkedLabelledArrayWinCtrl()
            : base()
        {
            BorderStyle = BorderStyle.Fixed3D;

            ca_Controls = new ControlArrayWinCtrl();
            ca_Controls.ControlsEvenlySized = false;
            Controls_Add(ca_Controls);

            // ca_Controls is not docked. UpdateControl sizes it to the client area on Load and on
            // every resize.
            Load += new EventHandler(UpdateControl);
            this.SizeChanged += new EventHandler(UpdateControl);
            this.BackColorChanged += new EventHandler(UpdateColor);
            
            // Called once directly because BackColorChanged is not raised for the initial colour.
            UpdateColor(this, EventArgs.Empty);
        }
        #endregion

        #region Internal variables


        ControlArrayWinCtrl ca_Controls;
        Image[] Images_;
        /// <summary>
        /// Never null. Each item's index is stored as text in its MarkerWinCtrl.Name, not in the
        /// item's own Name.
        /// </summary>
        PictureBoxMarkedLabelledWinCtrl[] pb_Images = new PictureBoxMarkedLabelledWinCtrl[0];

        Padding Marker_ = new Padding(0);

        Color MarkerColor_ = Color.OrangeRed;

        SelectionMode SelectionMode_ = SelectionMode.One;
        bool ImageAspectRatioEnforcement_ = false;

        #endregion

        #region Selection mode 

        /// <summary>
        /// Gets or sets a value indicating the type of selection mode used by 
        /// this <see cref='PictureBoxMarkedLabelledArrayWinCtrl'/>. 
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
                // stored.
                if (value == SelectionMode.MultiExtended)
                    value = SelectionMode.MultiSimple;

                if (SelectionMode_ == value)
                    return;

                SelectionMode_ = value;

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
        /// Gets or sets the padding surrounding each marker.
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

                // Applied to the inner MarkerWinCtrl of every existing item. Items created later
                // receive Marker_ through their constructor.
                IteratePictureBoxes(
                    delegate (PictureBoxMarkedLabelledWinCtrl pb, int i)
                    {
                        pb.MarkerWinCtrl.Marker = Marker_;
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

                    if (value == null)
                        value = new Image[0];

                    Images_ = value;

                    // With the same count, the existing items are reused with new images and keep
                    // their marks. Any other count rebuilds all items.
                    if (pb_Images.Length == Images_.Length)
                    {
                        for (int i = 0; i < Images_.Length; i++)
                            pb_Images[i].Image = Images_[i];
                    }
                    else
                    {
                        PictureBox_Remove();

                        pb_Images = new PictureBoxMarkedLabelledWinCtrl[Images_.Length];

                        for (int i = 0; i < Images_.Length; i++)
                        {
                            pb_Images[i] = new PictureBoxMarkedLabelledWinCtrl(Images_[i], Marker_);
                            // The name goes on MarkerWinCtrl because that is the sender
                            // MarkerWinCtrl_IsMarkedChanged receives and parses back into the
                            // index.
                            pb_Images[i].MarkerWinCtrl.Name = i.ToString();
                        }

                        // Items are configured and wired before ca_Controls receives them for
                        // layout.
                        PictureBox_Assign();
                        // ca_Controls takes the whole array. It is reassigned only when the count
                        // changes.
                        ca_Controls.ClientControls = pb_Images;
                    }

                    if (ImagesChanged != null)
                        ImagesChanged(this, EventArgs.Empty);
                }
                catch (Exception exc)
                {
                    ExceptionRequest("PictureBoxMarkedLabelledArrayWinCtrl.set_Images: Exception assigning images.", exc);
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
                    delegate (PictureBoxMarkedLabelledWinCtrl pb, int i)
                    {
                        pb.MarkerWinCtrl.MarkerColor = MarkerColor_;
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

        #region Orientation

        /// <summary>
        /// Gets or sets the orientation. Images are allocated horizontally or vertically.
        /// </summary>
        public Orientation Orientation
        {
            get
            {
                // The orientation is held only by ca_Controls; this control keeps no copy.
                return ca_Controls.Orientation;
            }
            set
            {
                ca_Controls.Orientation = value;
            }
        }
        /// <summary>
        /// Reports changes in <see cref="Orientation"/>.
        /// </summary>
        public event EventHandler OrientationChanged
        {
            add
            {
                // Handlers are attached directly to the event of ca_Controls.
                ca_Controls.OrientationChanged += value;
            }
            remove
            {
                ca_Controls.OrientationChanged -= value;
            }
        }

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
                // No equality check and no change event: every assignment is pushed to all items.
                // Each ClientControl must be a PictureBoxWinCtrl.
                IteratePictureBoxes(
                    delegate (PictureBoxMarkedLabelledWinCtrl pb, int i)
                    {
                        (pb.MarkerWinCtrl.ClientControl as PictureBoxWinCtrl).ImageAspectRatioEnforcement = value;
                    });

                // Stored so that PictureBox_Assign applies it to items created later.
                ImageAspectRatioEnforcement_ = value;
            }
        }
        #endregion

        #region Private details

        /// <summary>
        /// Iterates over all <see cref="PictureBoxMarkedLabelledWinCtrl"/>s and 
        /// returns the <see cref="PictureBoxMarkedLabelledWinCtrl"/> and its index.
        /// </summary>
        public void IteratePictureBoxes(Action<PictureBoxMarkedLabelledWinCtrl, int> Action)
        {
            for (int i = 0; i < pb_Images.Length; i++)
                Action(pb_Images[i], i);
        }

        /// <summary>
        /// Removes the <see cref="RectangleMarkerWinCtrl"/>s xN from the control.
        /// </summary>
        private void PictureBox_Remove()
        {
            // Only the selection handlers are detached here.
            IteratePictureBoxes(
                delegate (PictureBoxMarkedLabelledWinCtrl pb, int i)
                {
                    pb.MarkerWinCtrl.IsMarkedChanged -= new EventHandler(MarkerWinCtrl_IsMarkedChanged);
                });
        }
        /// <summary>
        /// Assigns the <see cref="RectangleMarkerWinCtrl"/>s xN to the control.
        /// </summary>
        private void PictureBox_Assign()
        {
            // Marker is not set here because each item already got Marker_ in its constructor.
            IteratePictureBoxes(
                delegate (PictureBoxMarkedLabelledWinCtrl pb, int i)
                {
                    pb.MarkerWinCtrl.MarkerColor = MarkerColor_;
                    pb.MarkerWinCtrl.MarkerFrameSolid = true;
                    (pb.MarkerWinCtrl.ClientControl as PictureBoxWinCtrl).ImageAspectRatioEnforcement = ImageAspectRatioEnforcement_;

                    pb.MarkerWinCtrl.IsMarkedChanged += new EventHandler(MarkerWinCtrl_IsMarkedChanged);
                });

            UpdateMarkOnClick();
        }

        /// <summary>
        /// Sets the size of the interior controls following the size of this surrounding control.
        /// </summary>
        void UpdateControl(object ss, EventArgs ee)
        {
            // Follows the client size on Load and on every SizeChanged.
            ca_Controls.Size = this.ClientSize;
        }

        private void UpdateColor(object sender, EventArgs e)
        {
            // The item area always uses the system window colour, whatever BackColor is set.
            ca_Controls.BackColor = System.Drawing.SystemColors.Window;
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
                for (int idx = 0; idx < pb_Images.Length; idx++)
                {
                    if (pb_Images[idx].MarkerWinCtrl.IsMarked)
                        return idx;
                }

                return -1;
            }
            // A non-negative value must be below the number of items. A negative value clears all
            // marks. In One, the handler unmarks the others.
            set
            {
                if (value < 0)
                {
                    IteratePictureBoxes(
                        delegate (PictureBoxMarkedLabelledWinCtrl pb, int i)
                        {
                            pb.MarkerWinCtrl.IsMarked = false;
                        });
                }
                else if (SelectionMode == System.Windows.Forms.SelectionMode.None)
                {
                    ExceptionRequest("PictureBoxMarkedLabelledArrayWinCtrl.set_SelectedIndex: " +
                        "SelectionMode = '" + SelectionMode.ToString() +
                        "' does not allow any selection.");
                }
                else
                    pb_Images[value].MarkerWinCtrl.IsMarked = true;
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
                ArrayList alIdx = new ArrayList();

                for (int idx = 0; idx < pb_Images.Length; idx++)
                {
                    if (pb_Images[idx].MarkerWinCtrl.IsMarked)
                        alIdx.Add(idx);
                }

                return alIdx.ToArray(typeof(int)) as int[];
            }
            set
            {
                if (value == null)
                    value = new int[0];

                if (value.Length == 0)
                {
                    IteratePictureBoxes(
                        delegate (PictureBoxMarkedLabelledWinCtrl pb, int i)
                        {
                            pb.MarkerWinCtrl.IsMarked = false;
                        });
                }
                else if (value.Length == 1)
                {
                    // A single index goes through SelectedIndex, so it is accepted in One.
                    SelectedIndex = value[0];
                }
                else if (SelectionMode != System.Windows.Forms.SelectionMode.MultiSimple)
                {
                    ExceptionRequest("PictureBoxMarkedLabelledArrayWinCtrl.set_SelectedIndices: " +
                        "SelectionMode = '" + SelectionMode.ToString() +
                        "' does not allow multiple selections.");
                }
                else
                {
                    // Exactly the listed items end up marked. Out-of-range and duplicate indices
                    // are ignored.
                    ArrayList alIdx = new ArrayList(value);
                    IteratePictureBoxes(
                        delegate (PictureBoxMarkedLabelledWinCtrl pb, int i)
                        {
                            pb.MarkerWinCtrl.IsMarked = alIdx.Contains(i);
                        });
                }
            }
        }
        /// <summary>
        /// Reports changes in selection.
        /// </summary>
        public event EventHandler SelectionChanged;

        private void UpdateMarkOnClick()
        {
            IteratePictureBoxes(
                delegate (PictureBoxMarkedLabelledWinCtrl pb, int i)
                {
                    // In None a click neither marks nor unmarks. In One a click marks only. In
                    // MultiSimple a click toggles the mark.
                    pb.MarkerWinCtrl.MarkOnClick = SelectionMode != System.Windows.Forms.SelectionMode.None;
                    pb.MarkerWinCtrl.UnmarkOnClick = SelectionMode == System.Windows.Forms.SelectionMode.MultiSimple;
                });
        }

        private void MarkerWinCtrl_IsMarkedChanged(object sender, EventArgs e)
        {
            try
            {
                MarkerWinCtrl mrkrwc = sender as MarkerWinCtrl;

                // MarkerWinCtrl.Name holds the index set in the Images setter. A non-numeric name
                // throws and is reported below.
                int idx = Int32.Parse(mrkrwc.Name);

                switch (SelectionMode_)
                {
                    case SelectionMode.None:
                        break;
                    case SelectionMode.One:
                        {
                            // Unmarking the other items re-enters this handler with IsMarked false
                            // and does nothing, so SelectionChanged is raised once per new mark.
                            if (mrkrwc.IsMarked)
                            {
                                IteratePictureBoxes(
                                    delegate (PictureBoxMarkedLabelledWinCtrl pb, int i)
                                    {
                                        if (i != idx)
                                            pb.MarkerWinCtrl.IsMarked = false;
                                    });

                                if (SelectionChanged != null)
                                    SelectionChanged(this, EventArgs.Empty);
                            }
                        }
                        break;
                    case SelectionMode.MultiSimple:
                        {
                            if (SelectionChanged != null)
                                SelectionChanged(this, EventArgs.Empty);
                        }
                        break;
                }
            }
            catch (Exception exc)
            {
                ExceptionRequest("PictureBoxMarkedLabelledArrayWinCtrl.MarkerWinCtrl_IsMarkedChanged: Exception handling selection changed event.",
                    exc);
            }
        }

        #endregion
    }
}
