/*
 * A composite control that sits a knob inside the inner hole of a ring of direction buttons. The
 * constructor builds both children and sets the pad to draw round ring segments with intermediate
 * directions and no centre pad. It hooks resize and colour changes so the knob is repositioned and
 * both children are recoloured from the host. Public events and properties forward straight to the
 * children.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace BasicsWinCtrl
{
    public class DirectionKnobPadWinCtrl : BaseControl
    {

        KnobWinCtrl kn_Rotor;
        DirectionPadWinCtrl dp_Dirs;

        public DirectionKnobPadWinCtrl()
        {

            kn_Rotor = new KnobWinCtrl();
            kn_Rotor.ForeColor = Color.White;

            dp_Dirs = new DirectionPadWinCtrl();
            // A relative inner radius of 0.6 leaves a hole in the ring, and the resize handler
            // fits the knob into that hole.
            dp_Dirs.ShowButtonAsRingSegments = true;
            dp_Dirs.ShowButtonPad = false;
            dp_Dirs.ShowIntermediateDirections = true;
            dp_Dirs.ButtonRingInnerRadiusRelative = 0.6f;
            dp_Dirs.ShowRoundRingSegmentButtons = true;
            dp_Dirs.RadiusButtonPadRectangle = 1f;

            Controls_Add(kn_Rotor);
            Controls_Add(dp_Dirs);

            // The pad is resized first because the knob's geometry is read from the pad's
            // RingInnerRadius and RingMiddleCenter, which follow from its size.
            SizeChanged += (s, e) =>
            {

                dp_Dirs.Size = Size;
                // Suspending layout brackets the changes to location, size and region so they
                // apply together.
                kn_Rotor.SuspendLayout();
                // The 3 pixel margin keeps the knob off the ring. For an inner radius of 60, rad
                // is 57 and the knob becomes 114 by 114.
                float rad = dp_Dirs.RingInnerRadius - 3;

                // Builds a square with a side of 2 times rad, centred on the ring's middle.
                Rectangle rec = dp_Dirs.RingMiddleCenter.ToRectangle(new SizeF(2 * rad, 2 * rad), ContentAlignment.MiddleCenter).ToRectangle();
                kn_Rotor.Location = rec.TopLeft();
                kn_Rotor.Size = rec.Size;

                GraphicsPath pa = new GraphicsPath();

                // Setting the region to an ellipse 1 pixel inside the knob's used rectangle limits
                // where the knob is drawn and clicked, so its square corners don't cover the ring
                // buttons.
                pa.AddEllipse(kn_Rotor.RectangleUsed.Shrink(1f));
                kn_Rotor.Region = new Region(pa);
                kn_Rotor.ResumeLayout();

            };

            BackColorChanged += (s, e) =>
            {
                kn_Rotor.BackColor = BackColor;
                dp_Dirs.BackColor = BackColor;
            };

            ForeColorChanged += (s, e) =>
            {
                kn_Rotor.ForeColor = ForeColor;
                dp_Dirs.ForeColor = ForeColor;
            };

            // The minimum size is taken from the knob's minimum size, inflated by 20, so the ring
            // always has room around the knob.
            MinimumSize = kn_Rotor.MinimumSize.Inflate(20, 20);

        }

        /// <summary>
        /// Handlers are added to and removed from the pad's event, so removing one needs the same
        /// delegate that was added.
        /// </summary>
        public event DirectionPadEventHandler ButtonDown
        {
            add { dp_Dirs.ButtonDown += value; }
            remove { dp_Dirs.ButtonDown -= value; }
        }

        public event DirectionPadEventHandler ButtonUp
        {
            add { dp_Dirs.ButtonUp += value; }
            remove { dp_Dirs.ButtonUp -= value; }
        }

        //--- Rotor

        [Category("Rotor")]
        public int RotorValue
        {
            get { return kn_Rotor.Value; }
            set { kn_Rotor.Value = value; }
        }

        [Category("Rotor")]
        public event EventHandler RotorValueChanged
        {
            add { kn_Rotor.ValueChanged += value; }
            remove { kn_Rotor.ValueChanged -= value; }
        }

        /// <summary>
        /// Passes the range and the total sweep angle in degrees to the knob in one call.
        /// </summary>
        public void RotorValueRange(int RotorValueMinimum, int RotorValueMaximum, float RotorValueRangeTotalDeg)
        {
            kn_Rotor.ValueRange(RotorValueMinimum, RotorValueMaximum, RotorValueRangeTotalDeg);
        }

        /// <summary>
        /// This property is read-only. Set the range through RotorValueRange.
        /// </summary>
        [Browsable(false)]
        [Category("Rotor")]
        public int RotorValueMaximum
        {
            get { return kn_Rotor.ValueMaximum; }
        }

        [Browsable(false)]
        [Category("Rotor")]
        public int RotorValueMinimum
        {
            get { return kn_Rotor.ValueMinimum; }
        }

        /// <summary>
        /// Gives direct access to the child controls and is hidden from the property grid.
        /// </summary>
        [Browsable(false)]
        [Category("Rotor")]
        public KnobWinCtrl KnobWinCtrl
        {
            get { return kn_Rotor; }
        }

        [Browsable(false)]
        [Category("DirectionPad")]
        public DirectionPadWinCtrl DirectionPadWinCtrl
        {
            get { return dp_Dirs; }
        }

        [Category("DirectionPad")]
        public bool PushButtonEventRepeater
        {
            get { return dp_Dirs.PushButtonEventRepeater; }
            set { dp_Dirs.PushButtonEventRepeater = value; }
        }

        [Category("DirectionPad")]
        public event EventHandler PushButtonEventRepeaterChanged
        {
            add { dp_Dirs.PushButtonEventRepeaterChanged += value; }
            remove { dp_Dirs.PushButtonEventRepeaterChanged -= value; }
        }

        [Category("DirectionPad")]
        public float ButtonRingInnerRadiusRelative
        {
            get { return dp_Dirs.ButtonRingInnerRadiusRelative; }
            set { dp_Dirs.ButtonRingInnerRadiusRelative = value; }
        }

        [Category("DirectionPad")]
        public event EventHandler ButtonRingInnerRadiusRelativeChanged
        {
            add { dp_Dirs.ButtonRingInnerRadiusRelativeChanged += value; }
            remove { dp_Dirs.ButtonRingInnerRadiusRelativeChanged -= value; }
        }


    }

    /// <summary>
    /// Carries the direction of the button that raised the event. The parameterless constructor
    /// leaves it as none.
    /// </summary>
    public class DirectionPadEventArgs : EventArgs
    {
        public DirectionPadWinCtrl.Directions ButtonDirection = DirectionPadWinCtrl.Directions.none;
        public DirectionPadEventArgs() { }
        public DirectionPadEventArgs(DirectionPadWinCtrl.Directions ButtonDirection)
        {
            this.ButtonDirection = ButtonDirection;
        }
    }

}
