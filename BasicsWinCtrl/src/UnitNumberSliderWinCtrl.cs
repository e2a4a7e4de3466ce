/*
 * A composite WinForms control that pairs a unit-aware number field with a trackbar, both hosted
 * in a split container. The slider's integer positions 0..1000 map linearly onto SliderRange,
 * whose values are compared with the field's value and converted for display with FromSI. Changes
 * from either side go through AssignValue. It is guarded by AssignValueActive, writes the field,
 * makes sure the slider range is usable, and positions the slider and its tooltip. Every range
 * assignment through SliderRange is recorded in a most-recent-first history, and the history is
 * offered in a context menu that is rebuilt each time it opens. IRecurSerializable saves and
 * restores the child controls and the slider state under numbered keys.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using Basics;
using Numerics;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    public static class UnitNumberSliderWinCtrlExtensions
    {
        /// <summary>
        /// Any value outside the four named members, such as the initial (DisplayModes)(-1), falls
        /// back to the enum's own name.
        /// </summary>
        public static string DisplayName(this UnitNumberSliderWinCtrl.DisplayModes mode)
        {
            switch (mode)
            {
                case UnitNumberSliderWinCtrl.DisplayModes.NumberOnly:  return "Number field only";
                case UnitNumberSliderWinCtrl.DisplayModes.SliderLeft:  return "Slider at left";
                case UnitNumberSliderWinCtrl.DisplayModes.SliderRight: return "Slider at right";
                case UnitNumberSliderWinCtrl.DisplayModes.SliderOnly:  return "Slider only";
                default: return mode.ToString();
            }
        }
    }

    /// <summary>
    /// UnitNumberWinCtrl extended by a slider with predefined range
    /// </summary>
    public class UnitNumberSliderWinCtrl : BaseControl, IRecurSerializable
    {

        /// <summary>
        /// The numeric values 0..3 double as indices into DisplayMode_Names, because
        /// AddMenuItem_DisplayModes casts the array index straight back to this enum.
        /// </summary>
        public enum DisplayModes { SliderRight = 0, SliderLeft, NumberOnly, SliderOnly }
        /// <summary>
        /// The order must stay aligned with DisplayModes: index 0 is SliderRight, 1 SliderLeft, 2
        /// NumberOnly and 3 SliderOnly. The menu click handler finds the clicked text here and uses
        /// its index as the mode.
        /// </summary>
        public static string[] DisplayMode_Names = 
        {
            "Slider at right", 
            "Slider at left", 
            "Slider hidden", 
            "Input field hidden", 
        };

        private UnitNumberWinCtrl un_Value;
        private System.Windows.Forms.TrackBar tb_Slider;
        private SplitContainerWinCtrl sc_Splitter;


        /// <summary>
        /// When true, both the number field's and the slider's context menus get the display mode
        /// submenu.
        /// </summary>
        public bool DisplayModeContextMenuChangeable;               // display mode can be changed via contextmenu

        /// <summary>
        /// A zero-width or non-finite range counts as unset; AsureSliderRange replaces it with one
        /// derived from the current value.
        /// </summary>
        private IRangeScalar SliderRange_ = new RangeScalar ( 0.0, 0.0 );
        /// <summary>
        /// Kept most recent first, without entries within 0.0001 of each other, and capped at
        /// SliderRangeHistoryLength by the SliderRange setter.
        /// </summary>
        private IRangeScalar[] SliderRangeHistory_ = new IRangeScalar[0];
        private IRangeScalar[] SliderRangePreDef_  = new IRangeScalar[0];
        /// <summary>
        /// Maximum number of ranges the SliderRange setter keeps in the history.
        /// </summary>
        private int SliderRangeHistoryLength = 12;
        /// <summary>
        /// When true, a typed value outside SliderRange stretches the range to include it.
        /// </summary>
        private bool SliderRange_AutoWiden = true;

        /// <summary>
        /// Set while the slider is moved with a mouse button held, so that the MouseUp handler
        /// raises ValueEntered once at release instead of at every intermediate position.
        /// </summary>
        private bool SliderValueChanging = false;
        /// <summary>
        /// Step sizes are in trackbar units. With the 0..1000 scale, 5 is half a percent of the
        /// slider range.
        /// </summary>
        private int[] SliderSmallChange_Predef = new int[] { 1, 2, 5, 10, 20, 50 };


        /// <summary>
        /// (DisplayModes)(-1) is not a defined member, so the constructor's first DisplayMode
        /// assignment never hits the setter's equality shortcut and always configures the panels.
        /// </summary>
        private DisplayModes DisplayMode_ = (DisplayModes)(-1);
        /// <summary>
        /// Shared lock for the two input handlers. Monitor locks are reentrant, so nested calls on
        /// the UI thread do not block.
        /// </summary>
        private object ValueBlock = new object();

        /// <summary>
        /// Selects which of the four tooltip layouts UpdateSliderToolTip builds.
        /// </summary>
        private SliderToolTip SliderToolTip_ = SliderToolTip.FormatedNumber;

        /// <summary>
        /// Reentrancy guard. Setting un_Value.Value or tb_Slider.Value inside AssignValue fires the
        /// input handlers, and they return at once while this is true.
        /// </summary>
        private bool AssignValueActive = false;

    #region constructor

        /// <summary>Slider widget for <see cref="UnitNumber"/></summary>
        public UnitNumberSliderWinCtrl(): base()
        {
            // HeightAutoAdapt lets the field size itself, and the splitter and this control then
            // follow its height.
            un_Value = new UnitNumberWinCtrl ( );
            un_Value.HeightAutoAdapt = true;
           
            // 
            // tb_Slider
            // 
            tb_Slider = new System.Windows.Forms.TrackBar();
            // The fixed 0..1000 scale gives a resolution of 1/1000 of SliderRange. AssignValue and
            // both handlers derive fractions from Minimum and Maximum.
            tb_Slider.AutoSize = true;
            tb_Slider.Minimum     =   0;
            tb_Slider.Maximum     = 1000;
            tb_Slider.TickFrequency  =  100;
            tb_Slider.LargeChange    =   33;
            tb_Slider.SmallChange    =    5;
            tb_Slider.Location = new System.Drawing.Point(51, 56);
            tb_Slider.Name = "tb_Slider";
            tb_Slider.Size = new System.Drawing.Size(213, 45);
            tb_Slider.TabIndex = 8;
            tb_Slider.Tag = "123";
            tb_Slider.TickStyle = System.Windows.Forms.TickStyle.Both;
            // Only a placeholder. AssignValue recomputes the position once a value and range
            // exist.
            tb_Slider.Value = 10;

            // The number field becomes panel 1 and the slider panel 2, which is what the
            // DisplayMode setter's HidePanel1 and HidePanel2 refer to.
            sc_Splitter = new SplitContainerWinCtrl( un_Value, tb_Slider );

            // Starts left-right with the field first; the DisplayMode setter switches orientation
            // for SliderLeft and SliderRight.
            sc_Splitter.Orientation = SplitContainerWinCtrl.PanelOrientation.LeftRight; // top panel (unit num)
            // This uses the control's width at construction time, before any parent sizing.
            sc_Splitter.SplitContainer.SplitterDistance = this.Width / 2;               // divide evenly
            sc_Splitter.HeightAutoAdapt = true;
            sc_Splitter.GripStyle = SplitContainerWithGrip.GripStyles.None;

            Controls_Add ( sc_Splitter );


            // The slider gets a fresh strip that its opening handler rebuilds every time, while
            // the field keeps its own strip and only gets items appended.
            tb_Slider  .ContextMenuStrip = ContextMenuStripNew ( tb_Slider_ContextMenuStrip_Opening );
            un_Value.ContextMenuStrip.Opening += new CancelEventHandler( un_Value_ContextMenuStrip_Opening );
            // Both resizing and loading re-run the layout, so the splitter always fills the client
            // area.
            SizeChanged                  += new EventHandler( UpdateControl );
            base.Load                    += new EventHandler( UpdateControl );
            un_Value.ValueEntered        += new EventHandler( un_Value_ValueEntered );
            tb_Slider.ValueChanged       += new EventHandler( tb_Slider_ValueChanged );
            // Does nothing unless a drag was flagged in tb_Slider_ValueChanged. Otherwise it
            // clears the flag and reports the final slider value as entered.
            tb_Slider.MouseUp            += (s, e) => { if (!SliderValueChanging) return;  SliderValueChanging = false;  if (ValueEntered != null) ValueEntered(this, EventArgs.Empty); };

            // A zero-width range makes AsureSliderRange derive a real one on first use.
            SliderRange_ = new RangeScalar(0.0, 0.0);
            // Because DisplayMode_ starts at -1, this assignment runs the setter fully and hides
            // the slider panel.
            DisplayMode = DisplayModes.NumberOnly;

        } // UnitNumberSliderWinCtrl - constructor

    #endregion

        #region IRecurSerializable

        /// <summary>
        /// Children are stored under prefix_1 and prefix_2 and the control's own state under
        /// prefix_10..prefix_14. SetObjectData must read the same keys with the same types.
        /// </summary>
        public virtual void GetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
        {
            prefix += "_";
            un_Value   .GetObjectData ( prefix + (1).ToString (), info, context );
            sc_Splitter.GetObjectData ( prefix + (2).ToString (), info, context );

            // Enums are stored as int and cast back on restore.
            info.AddValue ( prefix + (10).ToString (), (int)DisplayMode_ );
            info.AddValue ( prefix + (11).ToString (), (int)SliderToolTip_ );
            info.AddValue ( prefix + (12).ToString (), SliderRange_AutoWiden );
            info.AddValue ( prefix + (13).ToString (), SliderRangeHistory );
            info.AddValue ( prefix + (14).ToString (), SliderRange_ );
        }

        /// <summary>
        /// Restores in the same key order. DisplayMode and SliderRangeHistory go through their
        /// properties, so panels update and change events fire, while the range is written to the
        /// field and so bypasses the history and SliderRangeChanged.
        /// </summary>
        public virtual void SetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
        {
            prefix += "_";
            un_Value   .SetObjectData ( prefix + (1).ToString (), info, context );
            sc_Splitter.SetObjectData ( prefix + (2).ToString (), info, context );

            // If this calls AsureSliderRange before the range is restored, the derived range is
            // overwritten at the next step.
            DisplayMode        = (DisplayModes)info.GetInt32 ( prefix + (10).ToString () );
            SliderToolTip_     =  (SliderToolTip)info.GetInt32 ( prefix + (11).ToString () );
            SliderRange_AutoWiden =         info.GetBoolean ( prefix + (12).ToString () );
            SliderRangeHistory = info.GetValue ( prefix + (13).ToString (), typeof ( IRangeScalar[] ) ) as IRangeScalar[];
            SliderRange_ = info.GetValue     ( prefix + (14).ToString (), typeof ( IRangeScalar   ) ) as IRangeScalar;

            // Repositions the slider and tooltip for the restored value and range without changing
            // the value.
            AssignValue ( un_Value.Value );
        } // virtual void SetObjectData

        #endregion


        #region properties 
        // --- properties ---
        // ------------------

        public UnitNumberWinCtrl UnitNumberWinCtrl 
        { get { return un_Value; } }

        public SplitContainerWinCtrl SplitContainerWinCtrl 
        { get { return sc_Splitter; } }


        public System.Windows.Forms.TrackBar TrackBar
        { get { return tb_Slider; } }

        
        /// <summary>
        /// The getter reads the number field. The setter goes through AssignValue, so the slider
        /// follows, but ValueEntered is not raised.
        /// </summary>
        public double Value
        {
            get { return un_Value.Value; }

            set { AssignValue ( value ); }
        }

        /// <summary>
        /// Forwarded to the number field, so it also fires when AssignValue writes a new value
        /// there.
        /// </summary>
        public event EventHandler ValueChanged
        {
            add { un_Value.ValueChanged += value; }
            remove { un_Value.ValueChanged -= value; }
        }

        /// <summary>
        /// Raised by this control only for user input, from the field or the slider, never by the
        /// Value setter.
        /// </summary>
        public event EventHandler ValueEntered;

        public event EventHandler ValueEscaped
        {
            add { un_Value.ValueEscaped += value; }
            remove { un_Value.ValueEscaped -= value; }
        }

        /// <summary>
        /// The field's allowed range. AsureSliderRange restricts a derived slider range to it.
        /// </summary>
        public IRangeScalar ValueRange
        {
            get { return un_Value.ValueRange; }

            set { un_Value.ValueRange = value; }
        }

        public event EventHandler ValueRangeChanged
        {
            add { un_Value.ValueRangeChanged += value; }

            remove { un_Value.ValueRangeChanged -= value; }
        }

        /// <summary>
        /// Null becomes 0..1. The new range is moved to the front of the history after dropping any
        /// entries within 0.0001 of it: history [A,B,C] set to B' close to B becomes [B',A,C]. The
        /// slider is then repositioned for the unchanged value and SliderRangeChanged fires.
        /// </summary>
        public IRangeScalar SliderRange
        {
            get { return SliderRange_; }

            set {
                if ( value == null )
                    value = new RangeScalar ( 0.0, 1.0 );

                // An equal range exits early, so nothing is recorded and no event fires.
                if ( object.Equals (SliderRange_, value ) ) return;

                SliderRange_ = value;

                // Works on a copy so the array handed out by SliderRangeHistory is never changed
                // in place. The result is assigned back through the property so that
                // SliderRangeHistoryChanged fires.
                ArrayList rrn = new ArrayList ( SliderRangeHistory_ );

                for ( int i = 0; i < rrn.Count; i++ ) {
                    // The i-- compensates for RemoveAt shifting later items down, so no neighbour
                    // is skipped.
                    if ( SliderRange_.SameAs ( rrn[i] as IRangeScalar, 0.0001 ) ) {
                        rrn.RemoveAt ( i );
                        i--;
                    }
                }

                rrn.Insert ( 0, value );
                
                // Only the newest SliderRangeHistoryLength entries are kept, counting the one just
                // inserted.
                if ( rrn.Count > SliderRangeHistoryLength )
                    rrn.RemoveRange (SliderRangeHistoryLength, rrn.Count - SliderRangeHistoryLength );

                SliderRangeHistory = rrn.ToArray ( typeof(IRangeScalar) ) as IRangeScalar[];

                // The value is unchanged, but its relative position within the new range has
                // moved, so the slider must be recomputed.
                AssignValue ( un_Value.Value );

                if ( SliderRangeChanged != null )
                    SliderRangeChanged ( this, EventArgs.Empty );
            } // set
        } // Range

        public event EventHandler SliderRangeChanged;

        public IUnitId UnitId
        {
            get { return un_Value.UnitId; }

            set { un_Value.UnitId = value; }
        }

        public event EventHandler UnitIdChanged
        {
            add { un_Value.UnitIdChanged += value; }

            remove { un_Value.UnitIdChanged -= value; }
        }

        /// <summary>
        /// Null becomes an empty array. Unlike the history, no event is raised and no ordering is
        /// applied; the slider menu lists the entries as given.
        /// </summary>
        public IRangeScalar[] SliderRangePreDef
        {
            get { return SliderRangePreDef_; }

            set {
                if ( value == null )
                    value = new IRangeScalar[0];

                SliderRangePreDef_ = value;
            }
        } // SliderRangePreDef

        /// <summary>
        /// Null becomes an empty array. SliderRangeHistoryChanged fires on every assignment, even
        /// when the same array is assigned again.
        /// </summary>
        public IRangeScalar[] SliderRangeHistory
        {
            get { return SliderRangeHistory_; }

            set {
                if ( value == null )
                    value = new IRangeScalar[0];

                SliderRangeHistory_ = value;

                if ( SliderRangeHistoryChanged != null )
                    SliderRangeHistoryChanged ( this, EventArgs.Empty );
            }
        } // SliderRangeHistory

        public event EventHandler SliderRangeHistoryChanged;


        public string LabelText
        {
            get { return un_Value.LabelText; }

            set { un_Value.LabelText = value; }
        }

        /// <summary>
        /// SliderRight and SliderLeft show both panels and set the order; NumberOnly and SliderOnly
        /// each only hide one panel. Any mode that shows the slider first ensures a usable range.
        /// </summary>
        public DisplayModes DisplayMode
        {
            get { return DisplayMode_; }

            set {
                if ( DisplayMode_ == value ) return;
                DisplayMode_ = value;

                switch ( DisplayMode_ ) {
                    case DisplayModes.NumberOnly:
                        SplitContainerWinCtrl.HidePanel2 = true;   // slider
                        break;

                    case DisplayModes.SliderOnly:
                        SplitContainerWinCtrl.HidePanel1 = true;   // unit
                        break;

                    case DisplayModes.SliderRight:
                        SplitContainerWinCtrl.HidePanel1 = false;
                        SplitContainerWinCtrl.HidePanel2 = false;
                        sc_Splitter.Orientation = SplitContainerWinCtrl.PanelOrientation.LeftRight; // top panel (unit num)
                        break;

                    case DisplayModes.SliderLeft:
                        SplitContainerWinCtrl.HidePanel1 = false;
                        SplitContainerWinCtrl.HidePanel2 = false;
                        sc_Splitter.Orientation = SplitContainerWinCtrl.PanelOrientation.RightLeft; // top panel (unit num)
                        break;
                }

                if ( DisplayMode_ != DisplayModes.NumberOnly ) AsureSliderRange ();

                if ( DisplayModeChanged != null )
                    DisplayModeChanged ( this, EventArgs.Empty );
            }
        } // DisplayMode

        /// <summary>
        /// Raised after the panels are configured, only when the mode actually changes.
        /// </summary>
        public event EventHandler DisplayModeChanged;

    #endregion

        #region methods
        // --- methods ---
        // ---------------

        private void UpdateControl ( )
        {
            // The splitter fills the client area. With HeightAutoAdapt the control's height then
            // follows the splitter, whose height follows the auto-sizing number field.
            sc_Splitter.Size = ClientSize;
            sc_Splitter.Location = new Point ( 0, 0 );
            if ( HeightAutoAdapt )
                Height = sc_Splitter.Height;
        }

        private void UpdateControl ( object sender, EventArgs args )
        {
            UpdateControl();
        }

        /// <summary>
        /// The position shown comes from the slider, not from the field: with the slider at 250 of
        /// 0..1000 and range 2..10 it is 2 + 0.25 * 8 = 4. Values are converted from SI into the
        /// unit's standard cast. Differential values use the linear cast's FromSI_diff, and the
        /// Full modes use the general "g" format instead of the unit's own.
        /// </summary>
        private void UpdateSliderToolTip ()
        {
            IUnit u = UnitSystem[un_Value.UnitId];
            IUnitCast uc = u.Standard;
            string unitname = uc.ShortName;
            string tt = string.Empty;
            string nl = "\n";
            string f = "g"; // value format

            // Fraction of the trackbar's travel, 0 at Minimum and 1 at Maximum.
            double pr = (tb_Slider.Value - tb_Slider.Minimum) / (double)( tb_Slider.Maximum - tb_Slider.Minimum );
            double tobevalue = SliderRange_.Min + pr * SliderRange_.Width;

            switch ( SliderToolTip_ ) {
                case SliderToolTip.FormatedNumber :
 
                    if ( un_Value.ValueIsDifferential ) {
                        IUnitLinearCast uc_ = uc as IUnitLinearCast;
                        tt = uc_.FromSI_diff ( tobevalue ).ToString ( uc.Format ) + " " + unitname;
                    }
                    else {
                        tt = uc.FromSI ( tobevalue ).ToString ( uc.Format ) + " " + unitname; // value
                    }
                    break;

                case SliderToolTip.FormatedNumberAndRange :

                    if ( un_Value.ValueIsDifferential ) {
                        IUnitLinearCast uc_ = uc as IUnitLinearCast;
                        tt = "pos: " + uc_.FromSI_diff ( tobevalue ).ToString ( uc.Format ) + " " + unitname;  // value
                        tt += nl + "min: "+ uc_.FromSI_diff ( SliderRange_.Min ).ToString ( uc.Format ) + " " + unitname;                    // SliderRange.Min
                        tt += nl + "max: "+ uc_.FromSI_diff ( SliderRange_.Max ).ToString ( uc.Format ) + " " + unitname;                    // SliderRange.Max
                    }
                    else {
                        tt = "pos: " + uc.FromSI ( tobevalue ).ToString ( uc.Format ) + " " + unitname;     // value
                        tt += nl + "min: "+ uc.FromSI ( SliderRange_.Min ).ToString ( uc.Format ) + " " + unitname;                          // SliderRange.Min
                        tt += nl + "max: "+ uc.FromSI ( SliderRange_.Max ).ToString ( uc.Format ) + " " + unitname;                          // SliderRange.Max
                    }
                    
                    break;

                case SliderToolTip.FullNumber :

                    if ( un_Value.ValueIsDifferential ) {
                        IUnitLinearCast uc_ = uc as IUnitLinearCast;
                        tt = uc_.FromSI_diff ( tobevalue ).ToString ( f ) + " " + unitname;
                    }
                    else {
                        tt = uc.FromSI ( tobevalue ).ToString ( f ) + " " + unitname; // value
                    }
                    break;

                case SliderToolTip.FullNumberAndRange :
                    
                    if ( un_Value.ValueIsDifferential ) {
                        IUnitLinearCast uc_ = uc as IUnitLinearCast;
                        tt = "pos: " + uc_.FromSI_diff ( tobevalue ).ToString ( f ) + " " + unitname;  // value
                        tt += nl + "min: "+ uc_.FromSI_diff ( SliderRange_.Min ).ToString ( f ) + " " + unitname;                    // SliderRange.Min
                        tt += nl + "max: "+ uc_.FromSI_diff ( SliderRange_.Max ).ToString ( f ) + " " + unitname;                    // SliderRange.Max
                    }
                    else {
                        tt = "pos: " + uc.FromSI ( tobevalue ).ToString ( f ) + " " + unitname;     // value
                        tt += nl + "min: "+ uc.FromSI ( SliderRange_.Min ).ToString ( f ) + " " + unitname;                          // SliderRange.Min
                        tt += nl + "max: "+ uc.FromSI ( SliderRange_.Max ).ToString ( f ) + " " + unitname;                          // SliderRange.Max
                    }

                    break;
            }
            // ToolTip is the inherited tooltip component, shared with the other controls.
            ToolTip.SetToolTip ( tb_Slider, tt );
        }

        /// <summary>
        /// Menu label text of the form "min ... max", with both ends converted from SI into the
        /// given cast.
        /// </summary>
        private string Range2string(IRangeScalar r, IUnitCast uc)
        {
            var f = uc.Format;
            return Unit.UnitStringFromSI(r.Min, uc) + " ... " + Unit.UnitStringFromSI(r.Max, uc);
        }

        /// <summary>
        /// Assigns the given value to un_Value and tb_Slider.
        /// Adapts the SliderRange if necessary
        /// </summary>
        /// <param name="val">value to assign</param>
        private void AssignValue ( double val )
        {
            // Returns at once when reentered from a change event raised by the assignments below.
            if ( AssignValueActive ) return;
            AssignValueActive = true;
            try {
                // Writing only on a real change avoids firing the field's change events for an
                // equal value.
                if ( un_Value.Value != val )
                    un_Value.Value = val;
                
                // The range must be usable before its width is used as a divisor below.
                AsureSliderRange ();

                // Example: a value of 4 in the range 2..10 gives (4 - 2) / 8 = 0.25, which is
                // position 250. Values outside the range clamp to 0 or 1, pinning the slider at an
                // end, and the int cast truncates, so 249.9 becomes 249.
                var trackValue = tb_Slider.Minimum + (int)((tb_Slider.Maximum - tb_Slider.Minimum) * Math.Max(0, Math.Min(1, (val - SliderRange_.Min) / SliderRange_.Width)));
                // This keeps the result within the trackbar's bounds, since TrackBar.Value throws
                // ArgumentOutOfRangeException outside Minimum..Maximum.
                tb_Slider.Value = Math.Min( tb_Slider.Maximum, Math.Max( tb_Slider.Minimum, trackValue ) );

                UpdateSliderToolTip ();
            }
            finally {
                // The finally block resets the guard even if an assignment throws, so later
                // updates are not silently ignored.
                AssignValueActive = false;
            }
        }

        /// <summary>
        /// Writes the field directly, so a derived range is not added to the history and raises no
        /// event. For a value of 4 it becomes 2..8 restricted to the field's ValueRange, and for a
        /// value of 0 it becomes 0..1.
        /// </summary>
        private void AsureSliderRange()
        {
            if ( SliderRange_.IsFinite() == false || SliderRange_.Width == 0.0 ) {
                double val = un_Value.Value;
                if ( val != 0.0 ) {
                    SliderRange_ = new RangeScalar ( 0.5 * val, 2.0 * val ).Restrict ( un_Value.ValueRange );
                } else {
                    SliderRange_ = new RangeScalar ( 0.0, 1.0 );
                }
            }
        }

        /// <summary>
        /// Adds a submenu with one item per DisplayMode_Names entry and passes whether each item
        /// matches the current mode. A click maps the item's text back to its index and sets
        /// DisplayMode.
        /// </summary>
        public void AddMenuItem_DisplayModes ( ToolStripItemCollection tsic )
        {
            // Sub menu

            ToolStripMenuItem md = BaseControl.ToolStripMenuItemNew ( "Display mode" );
            EventHandler dmmie = (s, e) => {
                string itemtext = ( s as ToolStripMenuItem ).Text;
                for ( int i = 0; i < DisplayMode_Names.Length; i++ ) {
                    if ( itemtext.CompareTo ( DisplayMode_Names[i] ) == 0 ) {
                        DisplayMode = (DisplayModes)i;
                        return;
                    }
                }
            };
            for ( int i = 0; i < DisplayMode_Names.Length; i++ )
                md.DropDownItems.Add ( BaseControl.ToolStripMenuItemNew ( DisplayMode_Names[i], dmmie, i == (int)DisplayMode_ ) );

            tsic.Add ( md );
        } // AddMenuItem_DisplayModes


        // overwrite ContextMenuStrip to support bidirectional assignment
        public override ContextMenuStrip ContextMenuStrip
        {
            get { return base.ContextMenuStrip; }
            // The same strip is assigned to this control and to both children. The opening
            // handlers wired in the constructor belong to the earlier strips, so they are not
            // attached to this one.
            set { 
                base.ContextMenuStrip = value;
                un_Value.ContextMenuStrip = value;
                tb_Slider.ContextMenuStrip = value;
            }
        }
            
        /// <summary>
        /// Raised after the display mode items are added, so subscribers can append further items
        /// or cancel through args.
        /// </summary>
        public event CancelEventHandler ContextMenuStrip_Value_Opening;

        /// <summary>
        /// Raised last, after the slider menu is fully built.
        /// </summary>
        public event CancelEventHandler ContextMenuStrip_Slider_Opening;

        private void un_Value_ContextMenuStrip_Opening ( object sender, CancelEventArgs args )
        {
            var tsic = (sender as ContextMenuStrip).Items;

            if (DisplayModeContextMenuChangeable)
                AddMenuItem_DisplayModes(tsic);
            if (ContextMenuStrip_Value_Opening != null)
                ContextMenuStrip_Value_Opening(sender, args);
        }

        /// <summary>
        /// The menu is cleared and rebuilt on every opening, so the checked items reflect the
        /// current range, step and tooltip state.
        /// </summary>
        private void tb_Slider_ContextMenuStrip_Opening ( object sender, CancelEventArgs args )
        {
            var tsic = (sender as ContextMenuStrip).Items;
            tsic.Clear();


            // Standard cast of the current unit, used to label the range entries.
            IUnitCast unit = UnitSystem[UnitId].Standard;


            // SliderRange

            // popup
            tsic.Add ( ToolStripMenuItemNew ( "Slider range", (s, e) => {
                // The dialog edits a range bounded by the field's ValueRange. Only OK assigns it
                // through SliderRange, which records it in the history.
                RangeScalarWinCtrl rscw = new RangeScalarWinCtrl ( un_Value );
                rscw.Value = SliderRange_;
                rscw.ValueRange = un_Value.ValueRange;
                rscw.LabelText = "'" + un_Value.LabelText + "' slider range";
                rscw.HeightAutoAdapt = true;
                InputDialog id = new InputDialog ( rscw );
                id.Text = "Slider range";
                id.SizeAutoAdapt = true;
                id.Width = Width;
                id.CenterToForm ( ParentForm );

                if ( id.ShowDialog () == DialogResult.OK )
                    SliderRange = rscw.Value;
            } ) );


            // history
            if ( SliderRangeHistory.Length != 0 ) {
                // Clicking an entry assigns it through SliderRange and moves it to the front of
                // the history. The == is a reference comparison on the interface type, so only the
                // very object that was last set is checked.
                tsic.Add ( ToolStripMenuItemNew ( "Predefined ranges", SliderRangeHistory.Convert ( rsx => ToolStripMenuItemNew ( Range2string(rsx, unit), (ss, ee) => SliderRange = rsx, SliderRange == rsx ) ) ) );
            }

            // predef
            if ( SliderRangePreDef_.Length != 0 ) {
                tsic.Add ( ToolStripMenuItemNew ( "Predefined ranges", SliderRangePreDef_.Convert ( rsx => ToolStripMenuItemNew ( Range2string(rsx, unit), (ss, ee) => SliderRange = rsx, SliderRange == rsx ) ) ) );
            } // predefined SliderRanges


            tsic.SeparatorAdd ();


            // more options

            if (DisplayModeContextMenuChangeable)
                AddMenuItem_DisplayModes(tsic);

            var omd = ToolStripMenuItemNew ( ToolStripMenuItemText_Options );
            // Toggles whether typed values outside the range widen it.
            omd.DropDownItems.Add ( ToolStripMenuItemNew ( "Auto widen range",  (s, e) => SliderRange_AutoWiden = !SliderRange_AutoWiden, SliderRange_AutoWiden ) );

            // Each entry sets the trackbar's SmallChange to that many units out of 1000.
            omd.DropDownItems.Add ( ToolStripMenuItemNew ( "Slider step size",  SliderSmallChange_Predef.Convert ( ix => ToolStripMenuItemNew ( ix.ToString ( "0.# %" ), (ss, ee) => tb_Slider.SmallChange = ix, tb_Slider.SmallChange == ix ) ) ) );
            // Lists every SliderToolTip value. Choosing one rebuilds the tooltip immediately
            // instead of waiting for the next value change.
            omd.DropDownItems.Add ( ToolStripMenuItemNew ( "Slider tool tip",   ( (SliderToolTip[])Enum.GetValues( typeof(SliderToolTip) )).Convert ( sttx => ToolStripMenuItemNew ( sttx.DisplayName (), (ss, ee) => { SliderToolTip_ = sttx; UpdateSliderToolTip (); }, SliderToolTip_ == sttx ) ) ) );

            tsic.Add ( omd );


            if (ContextMenuStrip_Slider_Opening != null)
                ContextMenuStrip_Slider_Opening(sender, args);
        } // tb_Slider_ContextMenuStrip_Opening

        /// <summary>
        /// Ignores entries caused by AssignValue. With auto-widen on, range 2..10 and an entered
        /// 15, the range becomes 2..15 through SliderRange, which records it in the history, before
        /// the value is applied and ValueEntered is raised.
        /// </summary>
        private void un_Value_ValueEntered ( object sender, EventArgs e )
        {
            if ( AssignValueActive ) return;

            lock ( ValueBlock ) {
                var v = un_Value.Value;

                if ( SliderRange_AutoWiden && SliderRange.Includes ( v ) == false ) {
                    SliderRange = new RangeScalar(Math.Min(SliderRange.Min, v), Math.Max(SliderRange.Max, v));
                }

                AssignValue ( v );

                if ( ValueEntered != null )
                    ValueEntered ( this, EventArgs.Empty );
            }
        } // un_Value_ValueEntered

        /// <summary>
        /// Maps the slider position back to a value: 750 of 0..1000 in range 2..10 gives 2 + 8 *
        /// 0.75 = 8. With no mouse button held, as for keyboard changes, ValueEntered fires
        /// immediately; during a drag only the flag is set, and MouseUp raises the event.
        /// </summary>
        private void tb_Slider_ValueChanged( object sender, EventArgs e )
        {
            if ( AssignValueActive ) return;

            lock ( ValueBlock ) {
                double tobepr = (tb_Slider.Value - tb_Slider.Minimum)/(double)( tb_Slider.Maximum - tb_Slider.Minimum );

                AssignValue ( SliderRange_.Min + SliderRange_.Width * tobepr );

                if ( System.Windows.Forms.Control.MouseButtons == MouseButtons.None ) {
                    SliderValueChanging = false;
                    if ( ValueEntered != null )
                        ValueEntered ( this, EventArgs.Empty );
                }
                else
                    SliderValueChanging = true;
            }
        } // tb_Slider_ValueChanged

    #endregion

    } // class UnitNumberSliderWinCtrl
} // namespace BasicsWinCtrl
