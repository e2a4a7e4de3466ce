/*
 * Shows a reference image and a registered client image as area histograms by wrapping one
 * BitmapManagedArrayAreaHistorgramWinCtrl child. ReferenceAndClientRegistered stores both images
 * and passes them to the child as a two-element array only when both are present, then raises
 * ReferenceAndClientRegisteredChanged. Pause, drawing, content sizing, serialization and
 * context-menu events go straight through to the child. The child is stretched to fill this
 * control on Load and SizeChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Basics;
using BasicsWinCtrl;

namespace BasicsWinCtrl
{
    [DisplayShortName("Area Hist")]
    [Description("Area histograms showing value distribution across image.")]
    public class BitmapManagedComparerAreaHistogramWinCtrl : BaseControl, IBitmapManagedComparer, IRecurSerializable, IPausable, IGraphicsContentControl, IGraphicsContent
    {
        private BitmapManagedArrayAreaHistorgramWinCtrl bmah_Chart;
        private BitmapManaged ClientRegistered_;
        private BitmapManaged Reference_;

        public BitmapManagedComparerAreaHistogramWinCtrl()
        {
            bmah_Chart = new BitmapManagedArrayAreaHistorgramWinCtrl();
            Controls_Add(bmah_Chart);
            Load += UpdateControl;
            SizeChanged += UpdateControl;
        }

        /// <summary>
        /// The child's state is stored under the prefix plus "_1", so a prefix of "Cmp" gives
        /// "Cmp_1". SetObjectData builds the same key, so the two must keep matching.
        /// </summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";

            bmah_Chart.GetObjectData(prefix + 1, info, context);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";

            bmah_Chart.SetObjectData(prefix + 1, info, context);
        }

        /// <summary>
        /// Always null, because the unregistered client passed to ReferenceAndClientRegistered is
        /// never stored.
        /// </summary>
        public BitmapManaged ClientUnregistered
        {
            get
            {
                return null;
            }
        }

        public BitmapManaged ClientRegistered
        {
            get
            {
                return ClientRegistered_;
            }
        }

        public BitmapManaged Reference
        {
            get
            {
                return Reference_;
            }
        }

        public void ReferenceAndClientRegistered(BitmapManaged Reference, BitmapManaged ClientRegistered, BitmapManaged ClientUnregistered, CoordinateSystemF CoordinateSystemRegistration)
        {
            ClientRegistered_ = ClientRegistered;
            Reference_ = Reference;

            // The array order is Reference first, then ClientRegistered. If either image is null
            // the chart gets null and shows nothing, even though the fields still keep the
            // non-null image.
            bmah_Chart.BitmapManagedArray = (Reference != null && ClientRegistered != null) ? new BitmapManaged[] { Reference, ClientRegistered } : null;

            // Raised on every call, even when the same images are passed again.
            if (ReferenceAndClientRegisteredChanged != null)
                ReferenceAndClientRegisteredChanged(this, EventArgs.Empty);
        }

        public event EventHandler ReferenceAndClientRegisteredChanged;

        public bool Pause
        {
            get
            {
                return bmah_Chart.Pause;
            }
            set
            {
                bmah_Chart.Pause = value;
            }
        }

        /// <summary>
        /// Handlers are attached to the child's event, so the sender they receive is the child, not
        /// this control.
        /// </summary>
        public event EventHandler PauseChanged
        {
            add
            {
                bmah_Chart.PauseChanged += value;
            }
            remove
            {
                bmah_Chart.PauseChanged -= value;
            }
        }

        public void DrawContentToBitmap(Bitmap Bitmap, Rectangle BitmapTargetBound)
        {
            bmah_Chart.DrawContentToBitmap(Bitmap, BitmapTargetBound);
        }

        public Size ContentSize
        {
            get
            {
                return bmah_Chart.ContentSize;
            }
        }

        public Size SizeFromContentSize(Size ContentSize)
        {
            return bmah_Chart.SizeFromContentSize(ContentSize);
        }

        public BitmapManagedArrayAreaHistorgramWinCtrl BitmapManagedArrayAreaHistorgramWinCtrl
        {
            get
            {
                return bmah_Chart;
            }
        }

        public Label Label
        {
            get
            {
                return bmah_Chart.BaseControlLabelledChart.Label;
            }
        }

        public BaseControlLabelled BaseControlLabelled
        {
            get
            {
                return bmah_Chart.BaseControlLabelledChart;
            }
        }

        public ControlArrayWinCtrl ButtonBarWinCtrl
        {
            get
            {
                return bmah_Chart.ButtonBarWinCtrl;
            }
        }

        /// <summary>
        /// Makes the child cover the whole client rectangle, starting at its top-left corner.
        /// </summary>
        private void UpdateControl()
        {
            bmah_Chart.Size = ClientRectangle.Size;

            bmah_Chart.Location = ClientRectangle.TopLeft();
        }

        private void UpdateControl(object sender, EventArgs args)
        {
            UpdateControl();
        }

        /// <summary>
        /// Guard flag for UpdateDataNow so that a nested call made while the child is refreshing
        /// does not start a second refresh.
        /// </summary>
        private bool UpdateDataNowActive = false;

        /// <summary>
        /// Returns at once if a refresh is already running. The finally block clears the flag even
        /// if the child throws, so later calls still work.
        /// </summary>
        public void UpdateDataNow()
        {
            if (UpdateDataNowActive)
                return;

            UpdateDataNowActive = true;

            try
            {
                bmah_Chart.UpdateDataNow();
            }
            finally
            {
                UpdateDataNowActive = false;
            }
        }

        /// <summary>
        /// Returns early when both images are already null, so the change event is raised only when
        /// something was actually cleared.
        /// </summary>
        private void ClearData()
        {
            if(Reference_ == null  && ClientRegistered_ == null)
                return;

            Reference_ = null;

            ClientRegistered_ = null;

            bmah_Chart.BitmapManagedArray = null;

            if (ReferenceAndClientRegisteredChanged != null)
                ReferenceAndClientRegisteredChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Forwards to the child's chart context menu Opening event. Handlers can set Cancel to
        /// stop the menu from showing.
        /// </summary>
        public event CancelEventHandler ContextMenuStrip_Opening
        {
            add
            {
                bmah_Chart.ContextMenuStrip_Chart_Opening += value;
            }
            remove
            {
                bmah_Chart.ContextMenuStrip_Chart_Opening -= value;
            }
        }
    }
}
