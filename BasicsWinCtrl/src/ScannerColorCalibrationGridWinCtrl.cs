/*
 * Edits the grid settings of a scanner color calibration and draws its calibrator grid over an
 * image. When a ScannerColorCalibration is assigned, UpdateDataToPanel copies its values into the
 * combo boxes, numeric up-downs and point controls. User edits run through the event handlers into
 * UpdateDataFromPanel, which rebuilds the GridX/GridY position arrays from the compensatable
 * region, re-initializes the calibration and raises ScannerColorCalibrationDataChanged. The
 * UpdateDataActive flag stops either direction from starting while the other runs.
 * BitmapRegionCompensatableActive stops the on-image frame selector, the rectangle entry control
 * and the calibrator-distance control from echoing each other's changes. The Paint methods draw
 * average regions, calibrator markers and the reference region for a host control, scaled by its
 * stretch factor.
 */
using Basics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;
namespace BasicsWinCtrl
{
    /// <summary>
    /// calibration data and controls of scanner image manager 
    /// </summary>
    public class ScannerColorCalibrationGridWinCtrl : BaseControl, 
        IBitmapManagedRef, 
        IAxisUnitMode, 
        IRecurSerializable, 
        IUpdatable
    {
        #region Dialog
        /// <summary>
        /// Static backing field, so one dialog is shared by every instance of this control and
        /// built at most once.
        /// </summary>
        private static InputDialog ScannerHeaderGridInputDialog_;

        public static InputDialog ScannerHeaderGridInputDialog
        {
            get
            {
                // Read on every access. The first open form, if there is one, is used to center
                // the dialog and to copy settings into it.
                var forms = Application.OpenForms;

                if (ScannerHeaderGridInputDialog_ == null)
                {
                    // Built only on the first access. Later accesses reuse this instance and only
                    // repeat the CopyFrom and icon steps below.
                    ScannerHeaderGridInputDialog_ = new InputDialog(new ScannerHeaderGridWinCtrl())
                    {
                        Text = "Scanner data",
                    };
                    if (forms.Count > 0)
                        ScannerHeaderGridInputDialog_.CenterToForm(forms[0]);
                }

                // Runs on every access, not only at creation, so the dialog follows whatever form
                // is first in Application.OpenForms at that moment.
                if (forms.Count > 0)
                    ScannerHeaderGridInputDialog_.CopyFrom(forms[0]);

                // The icon is reassigned on every access, after CopyFrom, so the scanner icon is
                // set last whatever CopyFrom assigned.
                ScannerHeaderGridInputDialog_.Icon         = Resources.Icons.PreDef.ScannerBlue;

                return ScannerHeaderGridInputDialog_;
            }
        }
        #endregion

        #region Predefined data
        /// <summary>
        /// Expression-bodied, so it is re-read from BaseControl on every use instead of being fixed
        /// when the type loads.
        /// </summary>
        private static IconSize                             ComboBoxIconSize                        
            => BaseControl.ComboBoxItemIconSize;

        /// <summary>
        /// A new array is built on every access. It has seven icons, the same count as the seven
        /// values in Resolution_dpi_PreDef_.
        /// </summary>
        private static Icon[]                               Resolution_dpi_PreDef_Icons             
            => new Icon[]
        {
            Resources.Icons.PreDef.Resolution02,
            Resources.Icons.PreDef.Resolution03,
            Resources.Icons.PreDef.Resolution04,
            Resources.Icons.PreDef.Resolution05,
            Resources.Icons.PreDef.Resolution06,
            Resources.Icons.PreDef.Resolution08,
            Resources.Icons.PreDef.Resolution12,
        };

        /// <summary>
        /// Backing data for the predefined resolutions. Entry [0] (36) is also the lower floor in
        /// the ScannerResolution setter, and the tooltip checks the current resolution against this
        /// array to mark it as non-standard.
        /// </summary>
        private static float[]                              Resolution_dpi_PreDef_
            = new float[] { 36, 48, 60, 72, 96, 144, 192 };
        /// <summary>
        /// Public access goes through CloneSmart instead of handing out the private array itself.
        /// </summary>
        public static float[]                               Resolution_dpi_PreDef                   
            => Resolution_dpi_PreDef_.CloneSmart();

        /// <summary>
        /// Eleven predefined horizontal calibrator counts. All lie within the up-down range
        /// X_Length_Min..X_Length_Max (3..501).
        /// </summary>
        private static int[]                                X_Length_PreDef_                        
            = new int[] { 3, 5, 7, 11, 21, 33, 51, 71, 101, 151, 201 };
        /// <summary>
        /// Exposed through an ArrayReadOnlyScalar cast instead of as the raw int array.
        /// </summary>
        public static ArrayReadOnlyScalar<int>              X_Length_PreDef                         
            => (ArrayReadOnlyScalar<int>)X_Length_PreDef_;
        /// <summary>
        /// Maps a horizontal count to an icon. Zero or negative gives the auto icon. 3, 5, 7, 9 and
        /// 11 get dedicated icons. Every other value, for example 21 or 201 from the predefined
        /// list, or 4, falls to the 11 icon.
        /// </summary>
        public static Icon                                  X_Length_PreDef_Icon(
            int                                             X_Length) 
        {
            if (X_Length <= 0) return Resources.Icons.PreDef.CalibratorHAuto; 
            switch (X_Length)
            {
                case        3: return Resources.Icons.PreDef.CalibratorH03;
                case        5: return Resources.Icons.PreDef.CalibratorH05;
                case        7: return Resources.Icons.PreDef.CalibratorH07;
                case        9: return Resources.Icons.PreDef.CalibratorH09;
                case       11: return Resources.Icons.PreDef.CalibratorH11;
                default      : return Resources.Icons.PreDef.CalibratorH11;
            }
        }

        private static int[]                                Y_Length_PreDef_
            = new int[] { 1, 3, 5, 7, 9, 11, 15, 21, 31 };
        public static ArrayReadOnlyScalar<int>              Y_Length_PreDef                         
            => (ArrayReadOnlyScalar<int>)Y_Length_PreDef_;
        /// <summary>
        /// Same scheme for vertical counts. Zero or negative gives the auto icon. 1, 2, 3, 5, 7, 9
        /// and 11 have their own icons. Counts such as 15, 21 or 31 from Y_Length_PreDef_ get the
        /// 11 icon.
        /// </summary>
        public static Icon                                  Y_Length_PreDef_Icon(
            int                                             Y_Length) 
        {
            if (Y_Length <= 0) return Resources.Icons.PreDef.CalibratorVAuto;
            switch (Y_Length)
            {
                case        1: return Resources.Icons.PreDef.CalibratorV01;
                case        2: return Resources.Icons.PreDef.CalibratorV02;
                case        3: return Resources.Icons.PreDef.CalibratorV03;
                case        5: return Resources.Icons.PreDef.CalibratorV05;
                case        7: return Resources.Icons.PreDef.CalibratorV07;
                case        9: return Resources.Icons.PreDef.CalibratorV09;
                case       11: return Resources.Icons.PreDef.CalibratorV11;
                default      : return Resources.Icons.PreDef.CalibratorV11;
            }
        }
        #endregion

        #region Constants
        /// <summary>
        /// One minimum shared by the frame selector (FrameSizeMin) and the rectangle entry control
        /// (ValueSizeMin), so dragging and typing both enforce 50 x 100.
        /// </summary>
        static Size                                         BitmapRegionCompensatable_SizeMin       
            = new Size(50, 100);
        /// <summary>
        /// Fraction of the source width used as the width of the calibrator-distance envelope. For
        /// example, a 2000-pixel-wide frame gives an envelope 700 wide.
        /// </summary>
        const float                                         CalibratorDistanceRelative_MinX         
            = 0.35f;
        /// <summary>
        /// Fraction of the source height used as the height of the calibrator-distance envelope.
        /// For example, a 3000-pixel-tall frame gives an envelope 1500 tall.
        /// </summary>
        const float                                         CalibratorDistanceRelative_MinY         
            = 0.5f;
        /// <summary>
        /// Bounds for nud_X_Length. UpdateDataToPanel clamps the current grid count into 3..501
        /// before assigning it, so an out-of-range count cannot make the up-down throw.
        /// </summary>
        const int                                           X_Length_Min                            
            = 3;
        const int                                           X_Length_Max                            
            = 501;
        /// <summary>
        /// Bounds for nud_Y_Length. The grid count is clamped to 1..101 in the same way before it
        /// is shown.
        /// </summary>
        const int                                           Y_Length_Min                            
            = 1;
        const int                                           Y_Length_Max                            
            = 101;
        /// <summary>
        /// Shown in the text box, in the tooltips and as the only combo item while no initialized
        /// calibration is assigned.
        /// </summary>
        const string                                        txt_NoData                              
            = "N/A";
        #endregion

        #region Controls
        /// <summary>
        /// The four image combo boxes are each wrapped in a labelled container. The containers are
        /// paired into two horizontal ControlArrayWinCtrl rows, which UpdateControl stacks.
        /// </summary>
        private ComboBoxImageWinCtrl                        cbi_GridInterpolation;
        private ComboBoxImageWinCtrl                        cbi_AverageRegionMode;
        private ComboBoxImageWinCtrl                        cbi_LightPath;
        private ComboBoxImageWinCtrl                        cbi_Resolution;
        private BaseControlLabelled                         bcl_GridInterpolation;
        private BaseControlLabelled                         bcl_AverageRegionMode;
        private BaseControlLabelled                         bcl_LightPath;
        private BaseControlLabelled                         bcl_Resolution;
        private ControlArrayWinCtrl                         ca_ComboBoxes1;
        private ControlArrayWinCtrl                         ca_ComboBoxes2;
        /// <summary>
        /// Horizontal calibrator count. Changing it triggers a full grid rebuild through
        /// nud_X_Length_ValueChanged.
        /// </summary>
        private NumericUpDown                               nud_X_Length;
        private NumericUpDown                               nud_Y_Length;
        private BaseControlLabelled                         bcl_X_Length;
        private BaseControlLabelled                         bcl_Y_Length;
        private ControlArrayWinCtrl                         ca_XY_Length;
        /// <summary>
        /// Numeric entry for the compensatable region. It is kept in step with
        /// brs_BitmapRegionCompensatable, which is the same rectangle drawn and dragged on the
        /// image.
        /// </summary>
        private RectangleWinCtrl                            rc_BitmapRegionCompensatable;
        private PointWinCtrl                                pc_SizeAverageRegion;
        private PointWinCtrl                                pc_CalibratorDistance;
        private PointWinCtrl                                pc_ReferenceRegion;
        /// <summary>
        /// Display-only text box. Its KeyPress handler discards typing, and UpdateDataToPanel sets
        /// its text.
        /// </summary>
        private TextBox                                     tb_ScannerHeader;
        private BaseControlLabelled                         bcl_ScannerHeader;
        private ButtonWinCtrl                               bt_ScannerHeader;
        #endregion

        #region Auxillary classes
        /// <summary>
        /// Static defaults for the drawing templates. Each instance takes its own working template
        /// from these through CloneSmart in the Parameters region. FrameDraggingAllowed is false
        /// because these are only drawn, never edited.
        /// </summary>
        static BitmapRegionSelector                         AverageRegionTemplateDefault            
            = new BitmapRegionSelector()
        {
            FrameColor                  = Color.Purple,
            FrameOpacity                = 0.30f,
            FrameDraggingAllowed        = false,
        };

        /// <summary>
        /// Default look of the reference region frame: a thin, faint goldenrod outline.
        /// </summary>
        static BitmapRegionSelector                         ReferenceRegionTemplateDefault          
            = new BitmapRegionSelector()
        {
            FrameColor                  = Color.Goldenrod,
            FrameWidth                  = 1.8f,
            FrameOpacity                = 0.20f,
            FrameDraggingAllowed        = false,
        };

        /// <summary>
        /// Default cross marker drawn at each calibrator position. PaintCalibratorMarker sizes it
        /// by PointerMarkerWidth.
        /// </summary>
        static BitmapPointSelector                          CalibratorMarkerTemplateDefault         
            = new BitmapPointSelector()
        {
            PointerStyle                = BitmapPointSelector.PointerStyles.Cross,
            PointerColor                = Color.DarkViolet,
            PointDraggingAllowed        = false,
            PointOpacity                = 0.80f,
        };

        /// <summary>
        /// Default editable rectangle for the compensatable region. Its FrameSizeMin matches the
        /// rectangle entry control's minimum. SetObjectData restores Shape from this default after
        /// loading.
        /// </summary>
        static BitmapRegionSelector                         BitmapRegionCompensatableDefault        
            = new BitmapRegionSelector()
        {
            Shape                       = BitmapRegionSelector.Shapes.Rectangle,
            FrameColor                  = Color.DarkCyan,
            FrameColorSelectdShift      = +32,
            FrameWidth                  = 2.0f,
            CursorControlInFrameOnly    = true,
            FrameSizeMin                = BitmapRegionCompensatable_SizeMin,
        };
        #endregion

        #region Construction
        /// <summary>
        /// Builds the child controls, adds them, wires events, then runs the initial updates.
        /// Layout waits for Load or SizeChanged.
        /// </summary>
        public ScannerColorCalibrationGridWinCtrl()
        {
            //### Scanner header
            bt_ScannerHeader                    = new ButtonWinCtrl()
            {
                ImagePadding                    = BaseControl.ButtonImagePadding,
                PushButtonMode                  = true,
            };

            // Its KeyPress handler below marks every key as handled, so the scanner name can only
            // change through UpdateDataToPanel.
            tb_ScannerHeader                    = new TextBox();

            // The push button is attached as the label's counter control, so the button for
            // opening the scanner dialog sits next to the text box.
            bcl_ScannerHeader                   = new BaseControlLabelled(tb_ScannerHeader)
            {
                Text                            = "Calibration target",
                LabelCounterControl             = bt_ScannerHeader,
                LabelCounterWinCtrl_AssignLabelHeight
                                                = false,
                SizeAutoAdapt                   = true,
            };

            //### Combo boxes
            cbi_GridInterpolation               = new ComboBoxImageWinCtrl()
            {
                ImagePadding                    = BaseControl.ComboBoxImagePadding,
                DropDownStyle                   = ComboBoxStyle.DropDownList,
            };

            bcl_GridInterpolation               = new BaseControlLabelled(cbi_GridInterpolation)
            {
                Text                            = "interpolation type",
                SizeAutoAdapt                   = true,
            };

            cbi_AverageRegionMode               = new ComboBoxImageWinCtrl()
            {
                ImagePadding                    = BaseControl.ComboBoxImagePadding,
                DropDownStyle                   = ComboBoxStyle.DropDownList,
            };

            bcl_AverageRegionMode               = new BaseControlLabelled(cbi_AverageRegionMode)
            {
                Text                            = "average region",
                SizeAutoAdapt                   = true,
            };

            cbi_Resolution                      = new ComboBoxImageWinCtrl()
            {
                ImagePadding                    = BaseControl.ComboBoxImagePadding,
                DropDownStyle                   = ComboBoxStyle.DropDownList,      
            };

            bcl_Resolution                      = new BaseControlLabelled(cbi_Resolution)
            {
                Text                            = "resolution",
                SizeAutoAdapt                   = true,
            };

            cbi_LightPath                       = new ComboBoxImageWinCtrl()
            {
                ImagePadding                    = BaseControl.ComboBoxImagePadding,
                DropDownStyle                   = ComboBoxStyle.DropDownList,
            };

            bcl_LightPath                       = new BaseControlLabelled(cbi_LightPath)
            {
                Text                            = "light path",
                SizeAutoAdapt                   = true,
            };

            // Interpolation and average-region selectors placed side by side in one auto-sized
            // row.
            ca_ComboBoxes1                      = new ControlArrayWinCtrl(
                Orientation.Horizontal, 
                new Control[]
                {
                    bcl_GridInterpolation,
                    bcl_AverageRegionMode,
                })
            {
                SizeAutoAdapt = true,
            };

            // Light path and resolution selectors placed side by side. UpdateDataToPanel fills
            // each of these two boxes with a single item.
            ca_ComboBoxes2                      = new ControlArrayWinCtrl(
                Orientation.Horizontal, 
                new Control[]
                {
                    bcl_LightPath,
                    bcl_Resolution,
                })
            {
                SizeAutoAdapt = true,
            };

            //### Calibration grid panel
            nud_X_Length                        = new NumericUpDown()
            {
                Minimum             = X_Length_Min,
                Maximum             = X_Length_Max,
            };

            bcl_X_Length                        = new BaseControlLabelled(nud_X_Length)
            {
                Text                            = "calibrators horizontal",
                SizeAutoAdapt                   = true,
            };

            // Vertical count, limited to 1..101. No ValueChanged handler is wired for it in the
            // constructor.
            nud_Y_Length                        = new NumericUpDown()
            {
                Minimum             = Y_Length_Min,
                Maximum             = Y_Length_Max,
            };

            bcl_Y_Length                        = new BaseControlLabelled(nud_Y_Length)
            {
                Text                            = "calibrators vertical",
                SizeAutoAdapt                   = true,
            };

            // Places the two count up-downs side by side in one row.
            ca_XY_Length                        = new ControlArrayWinCtrl(
                Orientation.Horizontal, 
                new Control[]
                {
                    bcl_X_Length,
                    bcl_Y_Length,
                })
            {
                SizeAutoAdapt = true,
            };

            // Width and height of the averaging square around each calibrator.
            // SizeAverageRegionRange and UpdateDataToPanel restrict its envelope.
            pc_SizeAverageRegion                = new PointWinCtrl()
            {
                Orientation                     = Orientation.Horizontal,
                SizeAutoAdapt                   = true,
                Text                            = "averaging region size",
            };

            // X and Y spacing between calibrators. Edits resize the compensatable region in
            // pc_CalibratorDistance_ValueChanged.
            pc_CalibratorDistance               = new PointWinCtrl()
            {
                Orientation                     = Orientation.Horizontal,
                SizeAutoAdapt                   = true,
                Text                            = "calibrator distance",
            };

            // SizeAutoAdapt is false here, unlike the other point controls, so its size comes only
            // from UpdateControl.
            pc_ReferenceRegion                  = new PointWinCtrl()
            {
                Orientation                     = Orientation.Horizontal,
                SizeAutoAdapt                   = false,
                Text                            = "reference region width",
            };

            // The minimum size matches the selector's FrameSizeMin.
            rc_BitmapRegionCompensatable        = new RectangleWinCtrl()
            {
                Text                            = "linearization region",
                ValueSizeMin                    = BitmapRegionCompensatable_SizeMin,
            };

            //### Control
            Controls_Add(pc_ReferenceRegion);
            // Adding order does not set the visual order. UpdateControl places each child
            // explicitly from top to bottom.
            Controls_Add(rc_BitmapRegionCompensatable);
            Controls_Add(ca_XY_Length);
            Controls_Add(pc_SizeAverageRegion);
            Controls_Add(pc_CalibratorDistance);
            Controls_Add(ca_ComboBoxes1);
            Controls_Add(ca_ComboBoxes2);
            Controls_Add(bcl_ScannerHeader);

            //### Event handling
            Load                                        += new EventHandler(                                                                UpdateControl);
            // Both Load and SizeChanged run the full layout. The re-entry guard in UpdateControl
            // stops the Height change it makes from starting a second pass.
            SizeChanged                                 += new EventHandler(                                                                UpdateControl);
            // A change to the watched units, or to their standard unit, refills the panel so
            // values are shown in the new units.
            UnitsWatchedChanged                         += new EventHandler(                                                                this_UnitsWatchedChanged);
            UnitsWatchedStandardChanged                 += new EventHandler(                                                                this_UnitsWatchedChanged);
            BackColorChanged                            += new EventHandler(                                                                UpdateColor);
            ForeColorChanged                            += new EventHandler(                                                                UpdateColor);
            EnabledChanged                              += new EventHandler(                                                                UpdateEnable);

            // Setting Handled on every key press throws away typed characters, which keeps the
            // text box read-only for input.
            tb_ScannerHeader.KeyPress                   += (ss, kpea) =>    kpea.Handled = true;
            // Combo box selection handlers write the chosen enum Tag back into the calibration.
            // They return early while UpdateDataActive is set.
            cbi_AverageRegionMode.SelectedIndexChanged  += new EventHandler(cbi_AverageRegionMode_SelectedIndexChanged);
            cbi_GridInterpolation.SelectedIndexChanged  += new EventHandler(cbi_GridInterpolation_SelectedIndexChanged);
            // Only the X count is wired. The handler returns early when the count already matches
            // GridX.Length.
            nud_X_Length.ValueChanged                   += new EventHandler(nud_X_Length_ValueChanged);
            bt_ScannerHeader.Click                      += new EventHandler(bt_ScannerHeader_Click);
            // These three handlers react to changes of the point controls.
            pc_CalibratorDistance.ValueChanged          += new EventHandler(pc_CalibratorDistance_ValueChanged);
            pc_SizeAverageRegion.ValueChanged           += new EventHandler(ps_SizeAverageRegion_ValueChanged);
            pc_ReferenceRegion.ValueChanged             += new EventHandler(ds_ReferenceRegionWidth_ValueChanged);
            // brs_BitmapRegionCompensatable is a field initializer, so it already exists when the
            // constructor body runs. Dragging the frame on the image therefore reaches the grid
            // rebuild.
            brs_BitmapRegionCompensatable.FrameChanged  += new EventHandler(brs_BitmapRegionCompensatable_FrameChanged);
            // ValueEntered, not ValueChanged, so the frame only moves when the user commits a
            // typed rectangle.
            rc_BitmapRegionCompensatable.ValueEntered   += new EventHandler(rc_BitmapRegionCompensatable_ValueEntered);

            //### Context menu
            bcl_Resolution.ContextMenuStrip                                         = ContextMenuStripNew(    bcl_Resolution_ContextMenuStrip_Opening);
            // Each unit-number context menu is rebuilt when it opens, using the current
            // AxisUnitMode.
            pc_CalibratorDistance.ContextMenuStrip_UnitNumber_Opening               += new CancelEventHandler(ps_CalibratorDistance_ContextMenuStrip_UnitNumber_Opening);
            pc_SizeAverageRegion.ContextMenuStrip_UnitNumber_Opening                += new CancelEventHandler(ps_SizeAverageRegion_ContextMenuStrip_UnitNumber_Opening);
            pc_ReferenceRegion.ContextMenuStrip_UnitNumber_Opening                  += new CancelEventHandler(ds_ReferenceRegionWidth_ContextMenuStrip_UnitNumber_Opening);
            rc_BitmapRegionCompensatable.ContextMenuStrip_UnitNumber_Opening        += new CancelEventHandler(rc_BitmapRegionCompensatable_ContextMenuStrip_UnitNumber_Opening);

            //### Update
            SizeAutoAdapt               = true;
            // AxisUnitMode_ starts as -1, so this Pixel assignment passes the setter's equality
            // check and reaches the three point controls.
            AxisUnitMode                = AxisUnitModes.Pixel;
            // Fills the interpolation and average-region combo boxes. Any selection events raised
            // here return early because no calibration is assigned yet.
            UpdateComboBoxes();
            // The remaining initial updates set the button image, the watched units, the tooltips
            // (showing N/A while no calibration is set) and the enable state.
            UpdateButtons();
            UpdateUnitsWatched();
            UpdateToolTip();
            UpdateEnable();
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Writes the four selector templates under keys prefix_1 to prefix_4 through their own
        /// GetObjectData. It then writes AverageRegions, the axis mode as int and the
        /// average-region range under prefix_11 to prefix_13. For prefix "grid" the keys are
        /// "grid_1" to "grid_4" and "grid_11" to "grid_13". SetObjectData must read the same keys.
        /// </summary>
        public virtual void GetObjectData(
            string                                          prefix,
            ISerializationInfo                              info,
            IStreamingContext                               context)
        {
            // The separator is appended once, so every key below is prefix + "_" + number.
            prefix += "_";

            AverageRegionTemplate.GetObjectData(prefix + 1.ToString(), info, context);
            CalibratorMarkerTemplate.GetObjectData(prefix + 2.ToString(), info, context);
            brs_BitmapRegionCompensatable.GetObjectData(prefix + 3.ToString(), info, context);
            ReferenceRegionTemplate.GetObjectData(prefix + 4.ToString(), info, context);

            info.AddValue(prefix + 11.ToString(), AverageRegions);
            // Stored as an int so SetObjectData can read it with GetInt32 and cast it back.
            info.AddValue(prefix + 12.ToString(), (int)AxisUnitMode);
            info.AddRectangle(prefix + 13.ToString(), SizeAverageRegionRange);
        }

        /// <summary>
        /// Reads the keys written by GetObjectData in the same order. It wraps the reading in
        /// SuspendLayout/ResumeLayout so that property setters that touch child controls do not
        /// relayout after each one.
        /// </summary>
        public virtual void SetObjectData(
            string                                          prefix,
            ISerializationInfo                              info,
            IStreamingContext                               context)
        {
            SuspendLayout();

            prefix += "_";

            AverageRegionTemplate.SetObjectData(prefix + 1.ToString(), info, context);
            CalibratorMarkerTemplate.SetObjectData(prefix + 2.ToString(), info, context);
            brs_BitmapRegionCompensatable.SetObjectData(prefix + 3.ToString(), info, context);
            // The stored shape is overridden with the default's, so the loaded data cannot change
            // the compensatable selector's shape.
            brs_BitmapRegionCompensatable.Shape = BitmapRegionCompensatableDefault.Shape;
            ReferenceRegionTemplate.SetObjectData(prefix + 4.ToString(), info, context);

            // The as cast gives null if the stored object is not a BitmapRegionSelector array.
            AverageRegions                                          = info.GetValue(prefix + 11.ToString(), typeof(BitmapRegionSelector[])) as BitmapRegionSelector[];
            // The AxisUnitMode setter ignores Relative and unchanged values, so a stored Relative
            // leaves the current mode in place.
            AxisUnitMode                                            = (AxisUnitModes)info.GetInt32(prefix + 12.ToString());
            // Passes through the SizeAverageRegionRange setter, which normalizes the rectangle,
            // restricts it and narrows pc_SizeAverageRegion's envelope.
            SizeAverageRegionRange                                  = info.GetRectangle(prefix + 13.ToString());

            ResumeLayout();
        }
        #endregion

        #region Parameters
        /// <summary>
        /// Working templates for this instance, taken from the static defaults through CloneSmart.
        /// SetObjectData loads into these fields, not into the defaults.
        /// </summary>
        private BitmapRegionSelector                        AverageRegionTemplate                   
            = AverageRegionTemplateDefault.CloneSmart();
        private BitmapPointSelector                         CalibratorMarkerTemplate                
            = CalibratorMarkerTemplateDefault.CloneSmart();
        private BitmapRegionSelector                        ReferenceRegionTemplate                 
            = ReferenceRegionTemplateDefault.CloneSmart();
        /// <summary>
        /// Starts as an empty array. It is persisted and restored by the serialization methods.
        /// </summary>
        private BitmapRegionSelector[]                      AverageRegions                          
            = new BitmapRegionSelector[0];
        /// <summary>
        /// The editable frame drawn on the client control. Its Frame is the compensatable region
        /// from which UpdateDataFromPanel builds the calibrator grid.
        /// </summary>
        private BitmapRegionSelector                        brs_BitmapRegionCompensatable           
            = BitmapRegionCompensatableDefault.CloneSmart();

        private BitmapManaged                               BitmapManaged_;
        /// <summary>
        /// The setter moves the BitmapChanged subscription from the old bitmap to the new one. It
        /// invokes the handler once for the new one, then refills the panel and raises
        /// BitmapManagedChanged. Null is allowed: it only drops the old subscription. The panel
        /// still refreshes, and the bitmap size fallbacks then use empty or default sizes.
        /// </summary>
        public BitmapManaged                                BitmapManaged
        {
            get
            {
                return BitmapManaged_;
            }
            set
            {
                // Unsubscribes before replacing, so a replaced bitmap no longer calls into this
                // control.
                if (BitmapManaged_ != null)
                    BitmapManaged_.BitmapChanged -= BitmapManaged_BitmapChanged;
                BitmapManaged_ = value;
                if (BitmapManaged_ != null)
                {
                    BitmapManaged_.BitmapChanged += BitmapManaged_BitmapChanged;
                    BitmapManaged_BitmapChanged(this, EventArgs.Empty);
                }
                UpdateDataToPanel();
                    BitmapManagedChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler                           BitmapManagedChanged;

        /// <summary>
        /// Flag read by UpdateDataIsSuspended and toggled by UpdateDataSuspend and
        /// UpdateDataResume.
        /// </summary>
        bool                                                UpdateDataEnabled                       = true;
        public bool                                         UpdateDataIsSuspended
            => !UpdateDataEnabled;
        public void                                         UpdateDataResume()
            => UpdateDataEnabled = true;
        public void                                         UpdateDataSuspend()
            => UpdateDataEnabled = false;

        private Control                                     ClientControl_;
        /// <summary>
        /// An unchanged reference returns early. Otherwise the old control is disconnected before
        /// the new one is connected, so mouse handlers are not attached twice.
        /// </summary>
        public Control                                      ClientControl
        {
            get
            {
                return ClientControl_;
            }
            set
            {
                if (ClientControl_ == value) return;
                ClientControlDisconnect();
                ClientControl_ = value;
                ClientControlConnect();
                ClientControlChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler                           ClientControlChanged;

        /// <summary>
        /// Removes the mouse-enter/leave handlers from the current client and detaches the frame
        /// selector. It must run before ClientControl_ is replaced, because it reads the old
        /// reference.
        /// </summary>
        private void                                        ClientControlDisconnect()
        {
            if (ClientControl_ != null)
            {
                ClientControl_.MouseEnter                               -= ClientControl_MouseEnter;
                ClientControl_.MouseLeave                               -= ClientControl_MouseLeave;
            }
            brs_BitmapRegionCompensatable.ClientControl = null;
        }

        /// <summary>
        /// Attaches mouse handlers that toggle frame dragging. For an ImageControl it also follows
        /// StretchFactorChanged and copies the current stretch factor at once, so the selector
        /// draws at the right scale before the first change.
        /// </summary>
        private void                                        ClientControlConnect()
        {
            if (ClientControl_ != null)
            {
                ClientControl_.MouseEnter                               += ClientControl_MouseEnter;
                ClientControl_.MouseLeave                               += ClientControl_MouseLeave;
                if (ClientControl_ is ImageControl)
                {
                    var ic                                              = ClientControl_ as ImageControl;
                    ic.StretchFactorChanged                             += ClientControl_StretchFactorChanged;
                    brs_BitmapRegionCompensatable.StretchFactor         = ic.StretchFactor;
                }
            }

            brs_BitmapRegionCompensatable.ClientControl = ClientControl;
            // Matches what MouseEnter or MouseLeave would have set, for the case where the pointer
            // is already inside the new client when it is connected. Without a client, dragging is
            // off.
            brs_BitmapRegionCompensatable.FrameDraggingAllowed              = ClientControl != null && brs_BitmapRegionCompensatable.ClientControl.RectangleScreen().Contains(Cursor.Position);
        }

        /// <summary>
        /// Exposes the selector so a host can draw it or add its menu items.
        /// </summary>
        public BitmapRegionSelector                         BitmapRegionCompensatableSelector
            => brs_BitmapRegionCompensatable;

        private bool                                        BitmapRegionCompensatableSelector_FrameDraggingAutoEnable_
            = true;
        /// <summary>
        /// Turning this off disables dragging at once. Turning it on enables nothing until the next
        /// MouseEnter on the client control.
        /// </summary>
        public bool                                         BitmapRegionCompensatableSelector_FrameDraggingAutoEnable
        {
            get
            {
                return BitmapRegionCompensatableSelector_FrameDraggingAutoEnable_;
            }
            set
            {
                BitmapRegionCompensatableSelector_FrameDraggingAutoEnable_ = value;

                if (!BitmapRegionCompensatableSelector_FrameDraggingAutoEnable_)
                    brs_BitmapRegionCompensatable.FrameDraggingAllowed = false;
                
                // Raised on every assignment, even when the value did not change.
                BitmapRegionCompensatableSelector_FrameDraggingAutoEnable_Changed?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler                           BitmapRegionCompensatableSelector_FrameDraggingAutoEnable_Changed;

        private ScannerColorCalibration                     ScannerColorCalibration_;
        /// <summary>
        /// Swapping the calibration updates the enable state, the tooltips and the panel contents
        /// before ScannerColorCalibrationChanged is raised. The same reference returns early. Null
        /// disables the editing controls and shows N/A.
        /// </summary>
        public ScannerColorCalibration                      ScannerColorCalibration
        {
            get
            {
                return ScannerColorCalibration_;
            }
            set
            {
                if (ScannerColorCalibration_ == value) return;
                ScannerColorCalibration_ = value;
                UpdateEnable();
                UpdateValueIncMin();
                UpdateToolTip();
                UpdateDataToPanel();
                ScannerColorCalibrationChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler                           ScannerColorCalibrationChanged;
        /// <summary>
        /// Raised after edits to the assigned calibration's contents.
        /// ScannerColorCalibrationChanged, by contrast, signals a different object being assigned.
        /// </summary>
        public event EventHandler                           ScannerColorCalibrationDataChanged;

        /// <summary>
        /// Starts as the out-of-range value -1, so the first assignment of a real mode passes the
        /// equality check in the setter.
        /// </summary>
        private AxisUnitModes                               AxisUnitMode_
            = (AxisUnitModes)(-1);
        public AxisUnitModes                                AxisUnitMode
        {
            get
            {
                return AxisUnitMode_;
            }
            set
            {
                // Relative is refused as well as unchanged values. The grid controls only take the
                // absolute modes.
                if (AxisUnitMode_ == value || value == AxisUnitModes.Relative) return;
                AxisUnitMode_                               = value;

                // The three point controls get the same mode, so all of them show values in one
                // unit system.
                pc_SizeAverageRegion.AxisUnitMode           = AxisUnitMode_;
                pc_CalibratorDistance.AxisUnitMode          = AxisUnitMode_;
                pc_ReferenceRegion.AxisUnitMode             = AxisUnitMode_;

                UpdateValueIncMin();
                // Refreshes the watched unit list so the unit for the new axis mode is watched.
                UpdateUnitsWatched();
                AxisUnitModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler                           AxisUnitModeChanged;

        Rectangle                                           SizeAverageRegionRange_                 
            = Rectangle.Empty;
        /// <summary>
        /// Limits the range the averaging-size control may use. While it is fully empty,
        /// UpdateDataToPanel derives the envelope from the scanner frame instead.
        /// </summary>
        public Rectangle                                    SizeAverageRegionRange
        {
            get
            {
                return SizeAverageRegionRange_;
            }
            set
            {
                // The value is normalized and then restricted by a rectangle starting at (1,1).
                // Equality is checked after this step, so inputs that end up the same after
                // normalizing and restricting change nothing.
                value                                       = value.Normalize().Restrict(new Rectangle(1, 1, int.MaxValue, int.MaxValue));
                if (SizeAverageRegionRange_ == value) return;
                SizeAverageRegionRange_                     = value;
                // Narrows the averaging-size control's current envelope to the new range at once,
                // without waiting for the next panel refresh.
                pc_SizeAverageRegion.ValueEnvelope          = pc_SizeAverageRegion.ValueEnvelope.Restrict(SizeAverageRegionRange_);
                SizeAverageRegionRangeChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler                           SizeAverageRegionRangeChanged;

        private bool                                        LockGridX_;
        /// <summary>
        /// When true, UpdateEnable disables the horizontal count and the X component of the
        /// calibrator distance.
        /// </summary>
        public bool                                         LockGridX
        {
            get
            {
                return LockGridX_;
            }
            set
            {
                if (LockGridX_ == value) return;
                LockGridX_ = value;
                UpdateEnable();
                LockGridXChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler                           LockGridXChanged;

        private bool                                        LockGridY_;
        /// <summary>
        /// Changing it reruns UpdateEnable and raises LockGridYChanged.
        /// </summary>
        public bool                                         LockGridY
        {
            get
            {
                return LockGridY_;
            }
            set
            {
                if (LockGridY_ == value) return;
                LockGridY_ = value;
                UpdateEnable();
                LockGridYChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler                           LockGridYChanged;

        float[]                                             Resolution_dpi_Additional_
            = new float[0];

        Icon                                                Resolution_dpi_Additional_Icon_
            = Resources.Icons.PreDef.Empty;

        /// <summary>
        /// The getter returns the mean of the calibration's X and Y dpi, for example (300, 600)
        /// gives 450, and 0 while no initialized calibration exists. The setter needs a non-null
        /// calibration. It re-initializes it with the same header, light path, grids and averaging
        /// size, but a square resolution. It then passes that resolution to the three point
        /// controls.
        /// </summary>
        private float                                       ScannerResolution
        {
            get
            {
                if (ScannerColorCalibration != null && ScannerColorCalibration.IsInitialized)
                    return 0.5f * (ScannerColorCalibration.ScannerResolution.X + ScannerColorCalibration.ScannerResolution.Y);
                return 0;
            }
            set
            {
                // NaN, or anything at or below the smallest predefined value, becomes 36. For
                // example, 0 or 20 is stored as 36 x 36 dpi.
                if (float.IsNaN(value) || value <= Resolution_dpi_PreDef_[0])
                    value = Resolution_dpi_PreDef_[0];
                ScannerColorCalibration.Initialize(
                    ScannerColorCalibration.ScannerHeader,
                    new PointF(value, value),
                    ScannerColorCalibration.ScannerLightPathMode,
                    ~ScannerColorCalibration.GridX,
                    ~ScannerColorCalibration.GridY,
                    ScannerColorCalibration.SizeAverageRegion);

                pc_CalibratorDistance.ResolutionDpi         = ScannerColorCalibration.ScannerResolution;
                pc_SizeAverageRegion.ResolutionDpi          = ScannerColorCalibration.ScannerResolution;
                pc_ReferenceRegion.ResolutionDpi            = ScannerColorCalibration.ScannerResolution;
                UpdateValueIncMin();
                UpdateToolTip();
                ScannerColorCalibrationDataChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Spacing derived from the current grid: the distance between the first two positions on
        /// each axis. With fewer than two positions it is half the bitmap size, for example 500 for
        /// a 1000-pixel-wide bitmap, or 0 without a bitmap.
        /// </summary>
        PointF                                              CalibratorDistance
        {
            get
            {
                if (ScannerColorCalibration_ == null)
                    return PointF.Empty;
                var gx                                      = ~ScannerColorCalibration_.GridX;
                var gy                                      = ~ScannerColorCalibration_.GridY;
                var s                                       = BitmapManaged_.IsNotNullOrEmpty() ? BitmapManaged_.Size
                                                                                                : Size.Empty;
                return new PointF(
                    gx.Length > 1 ? gx[1] - gx[0] : 0.50f * s.Width,
                    gy.Length > 1 ? gy[1] - gy[0] : 0.50f * s.Height);
            }
        }

        /// <summary>
        /// Envelope for the calibrator-distance control. The source size is the scanner frame in
        /// pixels if the calibration is initialized, else the bitmap size, else 100 x 100. The 100
        /// x 100 fallback gives a rectangle at (1,1) with size 35 x 50.
        /// </summary>
        RectangleF                                          CalibratorDistanceEnvelope
        {
            get
            {
                var s = ScannerColorCalibration_ != null && ScannerColorCalibration_.IsInitialized ? ScannerColorCalibration_.ScannerHeader.FramePix(ScannerColorCalibration_.ScannerResolution).Size
                        : BitmapManaged_.IsNotNullOrEmpty() ? BitmapManaged_.Size : new Size(100, 100);
                    return new RectangleF(1, 1, CalibratorDistanceRelative_MinX * s.Width, CalibratorDistanceRelative_MinY * s.Height);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Draws one averaging frame and/or one marker per grid point, that is every GridX x GridY
        /// pair. A 3 x 5 grid gives 15 of each. It returns without drawing when the calibration is
        /// missing or uninitialized, or when image coordinates are requested but no valid ImageInfo
        /// exists. Exceptions are reported through ExceptionRequest and not thrown into the paint
        /// call.
        /// </summary>
        public void                                         PaintAverageRegions(
            PaintEventArgs                                  pea, 
            PointF                                          StretchFactor,
            bool                                            UseImageCoordinates, 
            bool                                            ShowCalibratorMarker, 
            bool                                            ShowFrame)
        {
            try
            {
                if (ScannerColorCalibration_ == null || !ScannerColorCalibration_.IsInitialized)
                    return;
                if (UseImageCoordinates && BitmapManaged.ImageContext.ImageInfo.IsNullOrNotValid())
                    return;
                var gx                                      = ~ScannerColorCalibration_.GridX;
                var gy                                      = ~ScannerColorCalibration_.GridY;
                var gr                                      = pea.Graphics;
                var asz                                     = (SizeF)ScannerColorCalibration_.SizeAverageRegion;

                // Grid positions are used as they are unless image coordinates are requested. In
                // that case each point is first converted through ImageInfo.PointToImage.
                Func<int, int, PointF>                      pt = (ixx, iyx) => new PointF(ixx, iyx);
                Func<int, int, Point>                       PointToImage = null;
                if (UseImageCoordinates)
                {
                    PointToImage                            = BitmapManaged.ImageContext.ImageInfo.PointToImage;
                    pt                                      = (ixx, iyx) => PointToImage(ixx, iyx).ToPointF();
                }

                // X is the outer loop and Y the inner one. The order only affects the drawing
                // sequence, not what is drawn.
                for (int ix = 0; ix < gx.Length; ix++)
                for (int iy = 0; iy < gy.Length; iy++)
                {
                    var center = pt(gx[ix], gy[iy]);
                    if (ShowFrame)
                    {
                        // The averaging rectangle of SizeAverageRegion is centered on the point
                        // and then passed through Map with PointF.Empty and StretchFactor. This is
                        // the same transform the marker uses, so frame and marker stay aligned.
                        AverageRegionTemplate.DrawSelector(
                            gr,
                            center.ToRectangle(asz, ContentAlignment.MiddleCenter).Map(PointF.Empty, StretchFactor));
                    }
                    if (ShowCalibratorMarker)
                        PaintCalibratorMarker(
                            gr,
                            center.Map(PointF.Empty, StretchFactor));
                }
            }
            catch (Exception exc)
            {
                ExceptionRequest(this.GetType().Name + $".{nameof(PaintAverageRegions)}: Exception painting averageregions.", exc);
            }
        }

        /// <summary>
        /// Like PaintAverageRegions, but each grid rectangle is first adapted against every given
        /// calibration region with the calibration's AverageRegionMode. The calibration must be
        /// non-null here, because only IsInitialized is checked. With several regions, each grid
        /// point's marker is drawn once per non-empty region.
        /// </summary>
        public void                                         PaintAverageRegionsAdapted(
            PaintEventArgs                                  pea,
            PointF                                          StretchFactor,
            bool                                            UseImageCoordinates,
            bool                                            ShowCalibratorMarker,
            params Rectangle[]                              CalibrationRegion)
        {
            try
            {
                if (!ScannerColorCalibration_.IsInitialized)
                    return;
                if (UseImageCoordinates && BitmapManaged.ImageContext.ImageInfo.IsNullOrNotValid())
                    return;
                var gx                                      = ~ScannerColorCalibration_.GridX;
                var gy                                      = ~ScannerColorCalibration_.GridY;
                var gr                                      = pea.Graphics;
                var asz                                     = (SizeF)ScannerColorCalibration_.SizeAverageRegion;
                var mode                                    = ScannerColorCalibration_.AverageRegionMode;

                Func<int, int, PointF>                      pt = (ixx, iyx) => new PointF(ixx, iyx);
                Func<int, int, Point>                       PointToImage = null;
                if (UseImageCoordinates)
                {
                    PointToImage                            = BitmapManaged.ImageContext.ImageInfo.PointToImage;
                    pt                                      = (ixx, iyx) => PointToImage(ixx, iyx).ToPointF();
                }

                for (int ii = 0; ii < CalibrationRegion.Length; ii++)
                {
                    Rectangle calibrationRegion                   = CalibrationRegion[ii];
                    // Fully empty regions are skipped, so passing Rectangle.Empty draws nothing
                    // for that entry.
                    if (!calibrationRegion.IsFullyEmpty())
                        for (int ix = 0; ix < gx.Length; ix++)
                        for (int iy = 0; iy < gy.Length; iy++)
                        {
                            var center                      = pt(gx[ix], gy[iy]);
                            // The grid rectangle and the calibration region both pass through the
                            // same Map and are rounded to Rectangle before adaptation, so they are
                            // compared in the same scaled space.
                            AverageRegionTemplate.DrawSelector(
                                gr,
                                (ScannerColorCalibration.AverageRegionAdapted(
                                    pt(gx[ix], gy[iy])
                                        .ToRectangle(asz, ContentAlignment.MiddleCenter)
                                        .Map(PointF.Empty, StretchFactor)
                                        .ToRectangle(),
                                    calibrationRegion
                                        .ToRectangleF()
                                        .Map(PointF.Empty, StretchFactor)
                                        .ToRectangle(),
                                    mode)));

                            if (ShowCalibratorMarker)
                                PaintCalibratorMarker(gr, center.Map(PointF.Empty, StretchFactor));
                        }
                }
            }
            catch (Exception exc)
            {
                ExceptionRequest(this.GetType().Name + $".{nameof(PaintAverageRegionsAdapted)}: Exception painting averageregions.", exc);
            }
        }

        /// <summary>
        /// Draws the marker template as a square of side PointerMarkerWidth centered on the given
        /// point.
        /// </summary>
        void                                                PaintCalibratorMarker(
            Graphics                                        gr, 
            PointF                                          pt)
        {
            var sz                                          = CalibratorMarkerTemplate.PointerMarkerWidth;
            CalibratorMarkerTemplate.DrawSelector(gr, pt.ToRectangle(new SizeF(sz, sz), ContentAlignment.MiddleCenter));
        }

        /// <summary>
        /// Draws the calibration's ReferenceRegionDefault. With image coordinates it is converted
        /// through RectangleToImage first, then scaled with the same Map call as the grid frames.
        /// The early returns match PaintAverageRegions.
        /// </summary>
        public void                                         PaintReferenceRegion(
            PaintEventArgs                                  pea, 
            PointF                                          StretchFactor, 
            bool                                            UseImageCoordinates)
        {
            try
            {
                if (ScannerColorCalibration_ == null || !ScannerColorCalibration_.IsInitialized)
                    return;
                if (UseImageCoordinates && BitmapManaged.ImageContext.ImageInfo.IsNullOrNotValid())
                    return;
                var gr                                      = pea.Graphics;
                var rr                                      = ScannerColorCalibration_.ReferenceRegionDefault;
                if (UseImageCoordinates)
                    rr = BitmapManaged.ImageContext.ImageInfo.RectangleToImage(rr);
                ReferenceRegionTemplate.DrawSelector(gr, rr.ToRectangleF().Map(PointF.Empty, StretchFactor));
            }
            catch (Exception exc)
            {
                ExceptionRequest(this.GetType().Name + $".{nameof(PaintAverageRegions)}: Exception painting averageregions.", exc);
            }
        }

        /// <summary>
        /// Width and stacked content height from the last UpdateControl run. It can only be set
        /// from inside this class.
        /// </summary>
        private Size                                        SizeUsed_;
        public Size                                         SizeUsed
        {
            get
            {
                return SizeUsed_;
            }
            private set
            {
                SizeUsed_ = value;
            }
        }

        /// <summary>
        /// Re-entry guard. UpdateControl can change Height, which raises SizeChanged and calls
        /// UpdateControl again. That nested call returns at once.
        /// </summary>
        bool                                                UpdateControlActive
            = false;
        public void                                         UpdateControl()
        {
            if (UpdateControlActive)
                return;
            UpdateControlActive = true;

            try
            {
                SuspendLayout();
                Point off                                   = new Point(Right + 10, 0);
                // The button side is the larger of the header label's text height and the combo
                // icon size. For example, a label of 16 and an icon of 24 give 24, and
                // ButtonImagePadding then enlarges it.
                int si                                      = Math.Max(bcl_ScannerHeader.LabelHeight(bcl_ScannerHeader.Label.Text), ComboBoxIconSize.ToInt());
                Size sifb                                   = new Size(si, si).Inflate(ButtonImagePadding);
                bt_ScannerHeader.Size                       = sifb;

                var tp                                      = this.ClientRectangle.Top;
                var bm                                      = this.ClientRectangle.Bottom;
                var wh                                      = (ClientRectangle.Width - dX) / 2;

                // The header gets the full client size. The next row starts at whatever Bottom the
                // header has after this assignment, plus dY.
                bcl_ScannerHeader.Size                      = ClientRectangle.Size;
                bcl_ScannerHeader.Location                  = new Point(ClientRectangle.Left, tp);
                tp                                          = bcl_ScannerHeader.Bottom + dY;

                // Each row is placed at the previous row's Bottom + dY. The 100 here is only the
                // height assigned; the next row's position uses the Bottom the array has after the
                // assignment.
                ca_ComboBoxes1.Size                         = new Size(ClientRectangle.Width, 100);
                ca_ComboBoxes1.Location                     = new Point(ClientRectangle.Left, tp);
                tp                                          = ca_ComboBoxes1.Bottom + dY;

                ca_ComboBoxes2.Size                         = new Size(ClientRectangle.Width, 100);
                ca_ComboBoxes2.Location                     = new Point(ClientRectangle.Left, tp);
                tp                                          = ca_ComboBoxes2.Bottom + dY;

                // The rectangle and point controls get their own SizeUsed height and the full
                // client width.
                rc_BitmapRegionCompensatable.Size           = new Size(ClientRectangle.Width, rc_BitmapRegionCompensatable.SizeUsed.Height);
                rc_BitmapRegionCompensatable.Location       = new Point(ClientRectangle.Left, tp);
                tp                                          = rc_BitmapRegionCompensatable.Bottom + dY;

                ca_XY_Length.Size                           = new Size(ClientRectangle.Width, 100);
                ca_XY_Length.Location                       = new Point(ClientRectangle.Left, tp);
                tp                                          = ca_XY_Length.Bottom + dY;

                pc_CalibratorDistance.Size                  = new Size(ClientRectangle.Width, pc_CalibratorDistance.SizeUsed.Height);
                pc_CalibratorDistance.Location              = new Point(ClientRectangle.Left, tp);
                tp                                          = pc_CalibratorDistance.Bottom + dY;

                pc_SizeAverageRegion.Size                   = new Size(ClientRectangle.Width, pc_SizeAverageRegion.SizeUsed.Height);
                pc_SizeAverageRegion.Location               = new Point(ClientRectangle.Left, tp);
                tp                                          = pc_SizeAverageRegion.Bottom + dY;

                pc_ReferenceRegion.Size                     = new Size(ClientRectangle.Width, pc_ReferenceRegion.SizeUsed.Height);
                pc_ReferenceRegion.Location                 = new Point(ClientRectangle.Left, tp);
                tp                                          = pc_ReferenceRegion.Bottom + dY;

                // The trailing dY is removed. For example, if the last Bottom is 400 and dY is 4,
                // tp is 404 and Height becomes 400. Changing Height raises SizeChanged, which the
                // guard absorbs.
                if (HeightAutoAdapt) Height = tp - dY;
                SizeUsed                                    = new Size(Width, tp - dY);
            }
            catch (Exception exc)
            {
                ExceptionRequest(this.GetType().Name + $".{nameof(UpdateControl)}: Exception updating controls size and locations.", exc);
            }
            finally
            {
                // Runs even when layout throws, so a failure does not leave the guard set or
                // layout suspended.
                UpdateControlActive                         = false;
                ResumeLayout();
            }
        }
        void                                                UpdateControl(
            object                                          sender, 
            EventArgs                                       e)
        {
            UpdateControl();
        }

        /// <summary>
        /// Only the first combo-box row is invalidated, together with its children.
        /// </summary>
        void                                                UpdateColor()
        {
            ca_ComboBoxes1.Invalidate(true);
        }
        void                                                UpdateColor(
            object                                          sender, 
            EventArgs                                       e)
        {
            UpdateColor();
        }

        /// <summary>
        /// The button image is rendered at the combo icon size, the same size UpdateControl uses
        /// for the button.
        /// </summary>
        void                                                UpdateButtons()
        {
            bt_ScannerHeader.Image                          = Resources.Icons.PreDef.ScannerBlue.ToBitmap(ComboBoxIconSize);
        }

        bool                                                UpdateComboBoxesActive
            = false;
        /// <summary>
        /// Rebuilds both enum combo boxes from every value of their enum. Each value is stored as
        /// the item Tag, which the selection handlers cast back and SelectIndexWithTag matches. The
        /// item height is the icon size plus the vertical padding, for example 24 + 4 = 28.
        /// </summary>
        void                                                UpdateComboBoxes()
        {
            if (UpdateComboBoxesActive)
                return;
            // Clearing items can raise SelectedIndexChanged. The handlers return while no
            // calibration is assigned or UpdateDataActive is set, and this guard stops nested
            // refills.
            UpdateComboBoxesActive                          = true;
            try
            {
                var cis                                     = ComboBoxIconSize;
                var cim                                     = BaseControl.ComboBoxImagePadding;
                var cih                                     = cis.ToInt() + cim.Vertical;

                cbi_GridInterpolation.Items.Clear();
                cbi_GridInterpolation.ItemHeight            = cih;
                ((ImageColorCalibrationInterpolationModes[])Enum.GetValues(typeof(ImageColorCalibrationInterpolationModes))).Iterate(icimx => cbi_GridInterpolation.Items_Add(
                    icimx.ToIcon().ToBitmap(ComboBoxIconSize),
                    icimx.DisplayName(),
                    icimx));
                // Widens the drop-down so all item texts are fully visible.
                cbi_GridInterpolation.DropDownWidthSetAllVisible();

                cbi_AverageRegionMode.Items.Clear();
                cbi_AverageRegionMode.ItemHeight            = cih;
                ((ScannerColorCalibration.AverageRegionModes[])Enum.GetValues(typeof(ScannerColorCalibration.AverageRegionModes))).Iterate(armx => cbi_AverageRegionMode.Items_Add(
                    armx.ToIcon().ToBitmap(ComboBoxIconSize),
                    armx.DisplayName(),
                    armx));
                cbi_AverageRegionMode.DropDownWidthSetAllVisible();
            }
            catch (Exception exc)
            {
                ExceptionRequest(this.GetType().Name + $".{nameof(UpdateComboBoxes)}: Exception updating combo box items.", exc);
            }
            finally
            {
                UpdateComboBoxesActive                          = false;
            }
        }

        /// <summary>
        /// Watches the unit for the current axis mode plus the resolution unit. A change to either
        /// then reaches this_UnitsWatchedChanged and refreshes the panel.
        /// </summary>
        void                                                UpdateUnitsWatched()
        {
            UnitsWatched                                    = new IUnitId[]
            {
                AxisUnitMode_.ToUnitId(),
                UnitId.Resolution,
            };
        }

        /// <summary>
        /// Rebuilds all tooltips. The captions for average-region mode, light path and resolution
        /// end with the current selection, or N/A without a calibration, so callers rerun this
        /// after those values change.
        /// </summary>
        void                                                UpdateToolTip()
        {
            bcl_AverageRegionMode.ToolTip_Caption           = "Method to determine calibrator and its average region.\nUsed when calibrator's average region is not fully included in image's region of interest.\n\nSelected: " + (ScannerColorCalibration_ != null ? ScannerColorCalibration_.AverageRegionMode.Description() : txt_NoData);
            bcl_GridInterpolation.ToolTip_Caption           = "Method to interpolate pixel calibration between calibrators.\nFor pixels without calibrators proximal interpolation is used,\ni.e. the four nearest neighbors with calibrator are interpolated.";
            bcl_ScannerHeader.ToolTip_Caption               = "Model and manufacturer name of scanner calibration target.";
            bcl_LightPath.ToolTip_Caption                   = "Light path used to calibrate scanner.\nImages not scanned with this application do not include the light path information,\nIf 'undefined' is selected, the light pathinformation is ignored.\n\nSelected: " + (ScannerColorCalibration_ != null ? ScannerColorCalibration_.ScannerLightPathMode.DisplayName() : txt_NoData);
            // The resolution is converted with ToInt and looked up in the predefined list. A value
            // not found gets "(non-standard!)". For example, 96 is found at index 4, while 300 is
            // flagged.
            bcl_Resolution.ToolTip_Caption                  = "Scanner resolution used to calibrate scanner.\nPixel position at scanner depends on resolution, images with different resolution cannot be corrected.\n\nSelected: " + (ScannerResolution > 0 ? ImageToolBase.ToStringConverter_Resolution(ScannerResolution) + ((ScannerResolution > 0) && Resolution_dpi_PreDef_.IndexOf((float)ScannerResolution.ToInt()) < 0 ? " (non-standard!)" : "") : txt_NoData);
            bcl_X_Length.ToolTip_Caption                    = "Number of calibrators in horizontal x direction (scan area width).\nScanners sensor direction, direction where all pixels are scanned at the same time.\n\nauto - horizontal calibrator number is determined by calibrator distance and scanner width.";
            bt_ScannerHeader.ToolTip_Caption                = "Select or edit scanner calibration target.\nClick to start scanner dialog.";
            ToolTip.SetToolTip(pc_CalibratorDistance.UnitNumberWinCtrlX.Label,  "Horizontal distance between calibrators.");
            ToolTip.SetToolTip(pc_CalibratorDistance.UnitNumberWinCtrlY.Label,  "Vertical distance between calibrators.");
            ToolTip.SetToolTip(pc_ReferenceRegion.UnitNumberWinCtrlX.Label,     "Width of the scanner reference region located at vertical center of scan area.\nAverage value over reference region is considered correct color value with respect to lateral (sensor) direction.");            
        }

        /// <summary>
        /// Every editing control requires the control to be enabled and a non-null calibration that
        /// is not ReadOnly. The horizontal count and the X distance also require LockGridX to be
        /// false.
        /// </summary>
        void                                                UpdateEnable()
        {
            var Enable                                      = Enabled && ScannerColorCalibration_ != null && !ScannerColorCalibration_.ReadOnly;
            var enx                                         = Enable && !LockGridX;
            nud_X_Length.Enabled                            = enx;
            pc_CalibratorDistance.EnableX                   = enx;
            var eny                                         = Enable && !LockGridY;
            eny                                             = false;
            nud_Y_Length.Enabled                            = eny;
            pc_CalibratorDistance.EnableY                   = eny;
            ca_ComboBoxes1.Enabled                          = Enable;
            ca_ComboBoxes2.Enabled                          = Enable;
            pc_SizeAverageRegion.Enabled                    = Enable;
            pc_CalibratorDistance.Enabled                   = Enable;
            pc_ReferenceRegion.Enabled                      = Enable;
            tb_ScannerHeader.Enabled                        = Enable;
            bt_ScannerHeader.Enabled                        = Enable;
            rc_BitmapRegionCompensatable.Enabled            = Enable;
        }
        void                                                UpdateEnable(
            object                                          sender, 
            EventArgs                                       e)
        {
            UpdateEnable();
        }

        void                                                UpdateValueIncMin()
        {
            var resu                            = new PointF(1, 1);
            if (ScannerColorCalibration_ != null && ScannerColorCalibration_.IsInitialized)
                resu = resu.ToAxisUnit(AxisUnitMode_, ScannerColorCalibration_.ScannerResolution, ScannerColorCalibration_.ScannerHeader.FramePix(ScannerColorCalibration_.ScannerResolution));
        }

        bool                                                UpdateDataActive
            = false;
        /// <summary>
        /// Copies the assigned calibration into the controls. UpdateDataActive is set for the whole
        /// run, so the ValueChanged, SelectedIndexChanged and FrameChanged handlers raised by these
        /// assignments return early and do not write back. Resolution and light path are rebuilt as
        /// single display-only items.
        /// </summary>
        void                                                UpdateDataToPanel()
        {
            if (UpdateDataActive)
                return;
            UpdateDataActive                     = true;
            try
            {
                var csc                                     = ScannerColorCalibration;
                cbi_Resolution.Items.Clear();
                cbi_Resolution.ItemHeight                   = ComboBoxIconSize.ToInt() + BaseControl.ComboBoxImagePadding.Vertical;
                cbi_LightPath.Items.Clear();
                cbi_LightPath.ItemHeight                    = ComboBoxIconSize.ToInt() + BaseControl.ComboBoxImagePadding.Vertical;
                // An uninitialized calibration is treated like a missing one and shows N/A.
                if (csc != null && csc.IsInitialized)
                {
                    var icc                                     = csc.ImageColorCalibration;

                    var sh                                      = csc.ScannerHeader;
                    var sr                                      = ScannerResolution;
                    var sf                                      = sh.FramePix(csc.ScannerResolution).Normalize();
                    var cr                                      = (RectangleF)icc.BitmapRegionCompensatable;
                    var cd                                      = CalibratorDistance.ToPoint();
                    var cx                                      = ~csc.GridX;
                    var cy                                      = ~csc.GridY;
                    // Shown as product name followed by the manufacturer in parentheses.
                    tb_ScannerHeader.Text                       = sh.ProductName + " (" + sh.Manufacturer + ")";
                    // If the calibration object does not implement the interpolation-mode
                    // interface, the mode falls back to
                    // (ImageColorCalibrationInterpolationModes)-1 before the tag search.
                    ImageColorCalibrationInterpolationModes InterpolationMode = (ImageColorCalibrationInterpolationModes)(icc is IImageColorCalibrationInterpolationModeRef ? (int)(icc as IImageColorCalibrationInterpolationModeRef).InterpolationMode : -1);
                    cbi_GridInterpolation.SelectIndexWithTag<ImageColorCalibrationInterpolationModes>(icimx => icimx == InterpolationMode);
                    ScannerColorCalibration.AverageRegionModes AverageRegionMode = csc.AverageRegionMode;
                    cbi_AverageRegionMode.SelectIndexWithTag<ScannerColorCalibration.AverageRegionModes>(armx => armx == AverageRegionMode);

                    {
                    var lpm                                     = csc.ScannerLightPathMode;
                    cbi_LightPath.Items_Add(lpm.ToIcon().ToBitmap(ComboBoxIconSize), lpm.DisplayName());
                    }

                    // The single resolution item shows the mean resolution converted from SI into
                    // the standard resolution unit of the unit system.
                    cbi_Resolution.Items_Add(
                        Resources.Icons.PreDef.Film
                            .ToBitmap(ComboBoxIconSize)
                            .MakeTransparent(0.60f)
                            .Overlay(Resources.Icons.PreDef.Resolution06
                            .ToBitmap(ComboBoxIconSize)), Unit.UnitStringFromSI(sr, UnitSystem[UnitId.Resolution].Standard));
                    // The envelope is the scanner frame. The entry control and the frame selector
                    // both get the calibration's compensatable region. The selector's FrameChanged
                    // returns early here because UpdateDataActive is set.
                    rc_BitmapRegionCompensatable.ValueEnvelope  = sf;
                    rc_BitmapRegionCompensatable.Value          = cr;
                    brs_BitmapRegionCompensatable.Frame         = cr;

                    // Grid counts are clamped into the up-down range before assignment. For
                    // example, 600 positions show as 501, and an empty X grid shows as 3.
                    nud_X_Length.Value                          = Math.Max(nud_X_Length.Minimum, Math.Min(nud_X_Length.Maximum, cx.Length));
                    nud_Y_Length.Value                          = Math.Max(nud_Y_Length.Minimum, Math.Min(nud_Y_Length.Maximum, cy.Length));

                    // Without a configured range, the envelope starts at (1,1) and is the scanner
                    // frame size deflated by one. Otherwise the configured range is restricted to
                    // the frame.
                    pc_SizeAverageRegion.ValueEnvelope          = SizeAverageRegionRange.IsFullyEmpty() ? new PointF(1, 1).ToRectangle(sf.Size.Deflate(1).ToSizeF()) : SizeAverageRegionRange.Restrict(sf);
                    pc_SizeAverageRegion.Value                  = csc.SizeAverageRegion.ToSizeF().ToPointF();
                    pc_SizeAverageRegion.ResolutionDpi          = new PointF(sr, sr);

                    pc_CalibratorDistance.ValueEnvelope         = CalibratorDistanceEnvelope;
                    // Spacing is region size divided by count. For example, a width of 2000 with
                    // 11 calibrators gives about 181.8. This is not the grid-position difference
                    // used by the CalibratorDistance property.
                    pc_CalibratorDistance.Value                 = new PointF(cr.Width / csc.GridX.Length, cr.Height / csc.GridY.Length);
                    pc_CalibratorDistance.ResolutionDpi         = new PointF(sr, sr);

                    // The reference width is limited to 1..30% of the frame width. The rectangle's
                    // Y starts at 10% of the frame height and its height is the full frame height.
                    // A 2500 x 3500 frame gives (1, 350, 750, 3500).
                    pc_ReferenceRegion.ValueEnvelope            = new RectangleF(1, 0.10f * sf.Height, 0.30f * sf.Width, sf.Height);
                    // Converts the stored relative size back to pixels. UpdateDataFromPanel
                    // divides by the frame size again when writing it back.
                    pc_ReferenceRegion.Value                    = new PointF(sf.Width * csc.ReferenceRegionDefaultSizeRelative.Width, sf.Height * csc.ReferenceRegionDefaultSizeRelative.Height);
                    pc_ReferenceRegion.ResolutionDpi            = new PointF(sr, sr);

                }
                else
                {
                    // Without an initialized calibration, the combo boxes lose their selection and
                    // the grid-dependent point values are cleared.
                    tb_ScannerHeader.Text                       = txt_NoData;
                    cbi_GridInterpolation.SelectedIndex         = -1;
                    cbi_AverageRegionMode.SelectedIndex         = -1;
                    cbi_Resolution.Items_Add(Resources.Icons.PreDef.Resolution06.ToBitmap(ComboBoxIconSize), txt_NoData);
                    cbi_LightPath.Items_Add(ImageInfo.LightPathModes.Undefined.ToIcon().ToBitmap(ComboBoxIconSize), txt_NoData);

                    pc_SizeAverageRegion.Value                  = PointF.Empty;

                    pc_CalibratorDistance.Value                 = PointF.Empty;
                }
                // Index 0 exists because both branches add exactly one item to each of the two
                // boxes.
                cbi_Resolution.DropDownWidthSetAllVisible();
                cbi_Resolution.SelectedIndex                    = 0;
                cbi_LightPath.DropDownWidthSetAllVisible();
                cbi_LightPath.SelectedIndex                     = 0;
                UpdateToolTip();
            }
            catch (Exception exc)
            {
                ExceptionRequest(this.GetType().Name + $".{nameof(UpdateDataToPanel)}: Exception updating data.", exc);
            }
            finally
            {
                UpdateDataActive = false;
            }
        }
        void                                                UpdateDataToPanel(
            object                                          sender, 
            EventArgs                                       e)
        {
            UpdateDataToPanel();
        }

        /// <summary>
        /// Rebuilds the calibrator grid from the panel and re-initializes the calibration. It
        /// shares UpdateDataActive with UpdateDataToPanel, so neither starts inside the other. The
        /// empty-region check returns through finally, so the flag is still cleared.
        /// </summary>
        void                                                UpdateDataFromPanel()
        {
            if (UpdateDataActive)
                return;
            UpdateDataActive                     = true;
            try
            {
                var csc                                     = ScannerColorCalibration;
                if (csc != null)
                {
                    var sh                                      = csc.ScannerHeader;
                    var cd                                      = pc_CalibratorDistance.Value.ToPoint();
                    var asz                                     = pc_SizeAverageRegion.Value.ToPoint().Abs().ToSize();
                    // The horizontal count comes from the up-down. The vertical count keeps the
                    // calibration's current GridY length, at least 1, and nud_Y_Length is not read
                    // here.
                    var cxn                                     = (int)nud_X_Length.Value;
                    int cyn                                     = Math.Max(1, csc.GridY.Length);

                    var sf                                      = sh.FramePix(csc.ScannerResolution);
                    var br                                      = rc_BitmapRegionCompensatable.Value.ToRectangle();
                    if (br.IsEmpty)
                    {
                        ExceptionRequest(GetType().DisplayName() + ": Empty bitmap compensation region, check selection frames.");
                        return;
                    }

                    // X positions are spread evenly across the region, inset 2 pixels on each
                    // side. With Left 100, Width 1004 and 11 calibrators, the step is 1000 / 10 =
                    // 100, giving 102, 202, ..., 1102. With 3 calibrators the step is 500, giving
                    // 102, 602, 1102.
                    int GridX_offset = 2;
                    float GridX_stp = (br.Width - 2 * GridX_offset) / Math.Max(2f, cxn - 1f);
                    int[] cx                                = new int[cxn].Assign(ix => (br.Left + GridX_offset + ix * GridX_stp).ToInt());

                    int GridY_offset = 2;
                    float GridY_stp = (br.Height - 2 * GridY_offset) / Math.Max(1f, cyn - 1f);
                    // Several rows are spread like the X positions. A single row is placed at the
                    // vertical center of the scanner frame, not of the region. For example, a
                    // 3500-tall frame at top 0 gives one row at about 1750.
                    int[] cy                                = cyn > 1 ? new int[cyn].Assign(ix => (br.Top + GridY_offset + ix * GridY_stp).ToInt()) : new int[] { sf.MiddleCenter().Y };


                    // Stores the reference size relative to the scanner frame. For example, 300
                    // pixels across a 3000-pixel-wide frame is 0.1.
                    csc.ReferenceRegionDefaultSizeRelative      = new SizeF(
                        pc_ReferenceRegion.Value.X / sf.Width,
                        pc_ReferenceRegion.Value.Y / sf.Height);

                    // Header, resolution and light path are passed through unchanged. Only the
                    // grid arrays and the averaging size come from the panel.
                    csc.Initialize(csc.ScannerHeader, csc.ScannerResolution, csc.ScannerLightPathMode, cx, cy, asz);

                    // The repaint goes through InvokeSmart, so the client's average regions and
                    // markers are redrawn with the new grid.
                    if (ClientControl != null)
                        InvokeSmart(
                            (ss, ee) =>
                            {
                                ClientControl.Invalidate();
                            });
                    ScannerColorCalibrationDataChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception exc)
            {
                ExceptionRequest(this.GetType().Name + $".{nameof(UpdateDataFromPanel)}: Exception updating calibrator grid.", exc);
            }
            finally
            {
                UpdateDataActive                     = false;
            }
        }
        void                                                UpdateDataFromPanel(
            object                                          sender, 
            EventArgs                                       e)
        {
            UpdateDataFromPanel();
        }

        /// <summary>
        /// Inserts the frame selector's option items into a host menu at pos, or at the end when
        /// pos is negative. This happens only when the mouse is inside the frame grown by 20 scaled
        /// by the stretch factor, or when CheckMousePosition is false. It returns the number of
        /// items added, 0 if nothing was inserted. ClientControl must be set, because the mouse
        /// position is read through it first.
        /// </summary>
        public int                                          AddMenuItem_BitmapSelectorOptions(
            ToolStripItemCollection                         tsic,
            int                                             pos,
            bool                                            CheckMousePosition)
        {
            var cnt                             = tsic.Count;
            if (pos < 0) pos = cnt;
            var mp                                          = ClientControl_.PointToClient(Cursor.Position);

            var offs = 20;
            var so                                          = new PointF(offs, offs).Map(PointF.Empty, brs_BitmapRegionCompensatable.StretchFactor);
            // The non-short-circuit | evaluates the Contains test even when CheckMousePosition is
            // false. The result then depends only on the second operand.
            if ((brs_BitmapRegionCompensatable.FrameClientControl.Grow(so.X, so.Y).Contains(mp) | !CheckMousePosition))
            {
                ToolStrip m = new ToolStrip();
                brs_BitmapRegionCompensatable.AddMenuItem_Options(m.Items);
                // The selector's first generated item is dropped before the rest are moved into
                // the host collection.
                m.Items.RemoveAt(0);
                // pos moves past the inserted items, so the separator lands directly after them
                // and not before.
                pos                                         += tsic.InsertRange(pos, m.Items.RemoveAll());
                tsic.SeparatorAdd(pos++);
            }
            return tsic.Count - cnt;
        }

        public event CancelEventHandler                     ContextMenuStrip_BitmapRegionCompensatable_Opening;
        public event CancelEventHandler                     ContextMenuStrip_ReferenceRegion_Opening;
        public event CancelEventHandler                     ContextMenuStrip_SizeAverageRegion_Opening;
        #endregion

        #region Event handling
        /// <summary>
        /// Rebuilt on each open with a single unit selector for resolution. The menu is cancelled
        /// only if nothing was added.
        /// </summary>
        private void bcl_Resolution_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            var tsic                                        = (sender as ContextMenuStrip).Items;
            tsic.Clear();
            tsic.Add(UnitWinCtrl.ToolStripMenuItemFromUnit("Unit", UnitSystem[UnitId.Resolution]));
            if (tsic.Count == 0)
                e.Cancel                                    = true;
        }

        /// <summary>
        /// Builds the reference-width menu: a unit selector plus preset widths. The frame comes
        /// from the initialized calibration, else the bitmap's full source frame, else empty. The
        /// dpi is chosen in the same order. Presets appear only when a frame exists. The host event
        /// runs last and can change e.Cancel after the local decision.
        /// </summary>
        private void ds_ReferenceRegionWidth_ContextMenuStrip_UnitNumber_Opening(object sender, CancelEventArgs e)
        {
            var tsic                                        = (sender as ContextMenuStrip).Items;
            tsic.Clear();
            var sf = ScannerColorCalibration_ != null && ScannerColorCalibration_.IsInitialized ? ScannerColorCalibration.ScannerHeader.FramePix(ScannerColorCalibration.ScannerResolution) :
                BitmapManaged_.IsNotNullOrEmpty() && BitmapManaged_.ImageContext.SourceInfo.IsNotNullAndValid() ? BitmapManaged_.ImageContext.SourceFullFrame : Rectangle.Empty;
            var bf = BitmapManaged_.IsNotNullOrEmpty() && BitmapManaged_.ImageContext.SourceInfo.IsNotNullAndValid() ? BitmapManaged_.ImageContext.ImageInfo.FrameAbs.ToPixelFromLength(BitmapManaged_.ImageContext.ImageInfo.Resolution) : Rectangle.Empty.ToRectangleF();
            var dpi = ScannerColorCalibration_ != null && ScannerColorCalibration_.IsInitialized ? ScannerColorCalibration.ScannerResolution :
                BitmapManaged_.IsNotNullOrEmpty() && BitmapManaged_.ImageContext.SourceInfo.IsNotNullAndValid() ? BitmapManaged_.ImageContext.ImageInfo.Resolution : PointF.Empty;


            tsic.Add(UnitWinCtrl.ToolStripMenuItemFromUnit("Unit", UnitSystem[AxisUnitMode_.ToUnitId()]));

            // Preset widths: whole pixel values for Pixel mode. Length mode uses values shown with
            // UnitStringFromSI in millimetres and converted to pixels with the chosen dpi.
            var wdp = new int[] { 5, 11, 21, 31, 51, 101, 201 };
            var wdi = new float[] { 0.001f, 0.002f, 0.005f, 0.010f, 0.020f, 0.030f, 0.050f, 0.100f };
            var wdr = new float[] { 0.050f, 0.100f, 0.150f, 0.200f, 0.250f, 0.300f, 0.350f };

            if (!sf.IsEmpty)
            {
                tsic.SeparatorAdd();
                var mml                                     = Unit.Length["mm"];
                switch (AxisUnitMode)
                {
                    case AxisUnitModes.Pixel:
                        // Each preset replaces only the X width and keeps Y. It is checked when
                        // the current X equals the preset exactly.
                        tsic.AddRange(wdp.Convert(ix => BaseControl.ToolStripMenuItemNew(ix.ToString("0 pix"), (ss, ee) => pc_ReferenceRegion.Value = new PointF(ix, pc_ReferenceRegion.Value.Y), pc_ReferenceRegion.Value.X == ix)));
                        break;
                    case AxisUnitModes.Length:
                        // Length presets go through ToPixelFromLength with the chosen dpi both
                        // when applied and when checked, so the check mark matches what the item
                        // would set.
                        tsic.AddRange(wdi.Convert(fx => BaseControl.ToolStripMenuItemNew(Unit.UnitStringFromSI(fx, mml), (ss, ee) => pc_ReferenceRegion.Value = new PointF(new PointF(fx, fx).ToPixelFromLength(dpi).X, pc_ReferenceRegion.Value.Y), pc_ReferenceRegion.Value.X == new PointF(fx, fx).ToPixelFromLength(dpi).X)));
                        break;
                }
            }

            tsic.SeparatorRemoveAllOdds();
            if (tsic.Count == 0)
                e.Cancel                                    = true;
            ContextMenuStrip_ReferenceRegion_Opening?.Invoke(sender, e);
        }

        /// <summary>
        /// Unit selector only, for the axis mode. The host can add more items through
        /// ContextMenuStrip_SizeAverageRegion_Opening.
        /// </summary>
        private void ps_SizeAverageRegion_ContextMenuStrip_UnitNumber_Opening(object sender, CancelEventArgs e)
        {
            var tsic                                        = (sender as ContextMenuStrip).Items;
            tsic.Clear();
            tsic.Add(UnitWinCtrl.ToolStripMenuItemFromUnit("Unit", UnitSystem[AxisUnitMode_.ToUnitId()]));
            if (tsic.Count == 0)
                e.Cancel                                    = true;
            ContextMenuStrip_SizeAverageRegion_Opening?.Invoke(sender, e);
        }

        /// <summary>
        /// Unit selector only. No host event is raised for this menu.
        /// </summary>
        private void ps_CalibratorDistance_ContextMenuStrip_UnitNumber_Opening(object sender, CancelEventArgs e)
        {
            var tsic                                        = (sender as ContextMenuStrip).Items;
            tsic.Clear();
            tsic.Add(UnitWinCtrl.ToolStripMenuItemFromUnit("Unit", UnitSystem[AxisUnitMode_.ToUnitId()]));
            if (tsic.Count == 0)
                e.Cancel                                    = true;
        }

        /// <summary>
        /// Adds positioning items to the rectangle control's existing menu when an initialized
        /// calibration exists. Each item keeps the region's size and moves its center. Setting the
        /// selector Frame raises FrameChanged, which updates the entry control and the distance and
        /// rebuilds the grid. The host event runs before the empty check.
        /// </summary>
        private void rc_BitmapRegionCompensatable_ContextMenuStrip_UnitNumber_Opening(object sender, CancelEventArgs e)
        {
            var tsic                                        = (sender as ContextMenuStrip).Items;

            if (ScannerColorCalibration != null && ScannerColorCalibration.IsInitialized)
            {
                List<ToolStripItem> tsis                    = new List<ToolStripItem>();

                var icc                                     = ScannerColorCalibration.ImageColorCalibration;
                var sf                                      = ScannerColorCalibration_ != null && ScannerColorCalibration_.IsInitialized ? ScannerColorCalibration.ScannerHeader.FramePix(ScannerColorCalibration.ScannerResolution) :
                    BitmapManaged_.IsNotNullOrEmpty() && BitmapManaged_.ImageContext.SourceInfo.IsNotNullAndValid() ? BitmapManaged_.ImageContext.SourceFullFrame : Rectangle.Empty;
                RectangleF bf                               = BitmapManaged_.IsNotNullOrEmpty() && BitmapManaged_.ImageContext.SourceInfo.IsNotNullAndValid() ? BitmapManaged_.Frame : Rectangle.Empty;
                var br                                       = rc_BitmapRegionCompensatable.Value;
                if (!sf.IsEmpty)
                {
                    tsis.Add(new ToolStripSeparator());

                    // Centers the region on the scanner frame. The item is checked when the
                    // region's center already matches.
                    tsis.Add(BaseControl.ToolStripMenuItemNew(
                        Resources.Icons.PreDef.CenterHorizontal.ToBitmap(BaseControl.ToolStripMenuItemIconSize)
                            .Overlay(Resources.Icons.PreDef.CenterVertical.ToBitmap(BaseControl.ToolStripMenuItemIconSize)),
                        "Center to scanner", (ss, ee) => brs_BitmapRegionCompensatable.Frame = sf.MiddleCenter().ToPointF().ToRectangle(br.Size, ContentAlignment.MiddleCenter), br.MiddleCenter().ToPoint() == sf.MiddleCenter()));
                    // Horizontal centering takes X from the scanner frame and keeps the region's
                    // current Y.
                    var pbr                                 = new PointF(sf.MiddleCenter().X, rc_BitmapRegionCompensatable.Value.MiddleCenter().Y);
                    tsis.Add(BaseControl.ToolStripMenuItemNew(
                        Resources.Icons.PreDef.CenterHorizontal.ToBitmap(BaseControl.ToolStripMenuItemIconSize),
                        "Center horizontally to scanner", (ss, ee) => brs_BitmapRegionCompensatable.Frame = pbr.ToRectangle(br.Size, ContentAlignment.MiddleCenter), br.MiddleCenter().ToPoint() == pbr));
                    // Vertical centering keeps the region's current X and takes Y from the scanner
                    // frame.
                    var pbc                                 = new PointF(rc_BitmapRegionCompensatable.Value.MiddleCenter().X, sf.MiddleCenter().Y);
                    tsis.Add(BaseControl.ToolStripMenuItemNew(
                        Resources.Icons.PreDef.CenterVertical.ToBitmap(BaseControl.ToolStripMenuItemIconSize),
                        "Center vertically to scanner", (ss, ee) => brs_BitmapRegionCompensatable.Frame = pbc.ToRectangle(br.Size, ContentAlignment.MiddleCenter), br.MiddleCenter().ToPoint() == pbc));
                }
                // "Use bitmap frame" is offered only when the bitmap frame differs from the
                // scanner frame, and is checked when the region already equals it.
                if (bf != sf)
                {
                    tsis.Add(new ToolStripSeparator());
                    tsis.Add(BaseControl.ToolStripMenuItemNew(
                        Resources.Icons.PreDef.DocDoubleFilm.ToBitmap(BaseControl.ToolStripMenuItemIconSize),
                        "Use bitmap frame", (ss, ee) => brs_BitmapRegionCompensatable.Frame = bf, br == bf));
                }
                // The bitmap centering items mirror the scanner ones, with a faded film icon
                // overlaid to tell them apart.
                if (!bf.IsEmpty)
                {
                    tsis.Add(new ToolStripSeparator());

                    var bit = Resources.Icons.PreDef.Film.ToBitmap(BaseControl.ToolStripMenuItemIconSize).MakeTransparent(0.60f);
                    tsis.Add(BaseControl.ToolStripMenuItemNew(
                        bit
                        .Overlay(Resources.Icons.PreDef.CenterHorizontal.ToBitmap(BaseControl.ToolStripMenuItemIconSize))
                        .Overlay(Resources.Icons.PreDef.CenterVertical.ToBitmap(BaseControl.ToolStripMenuItemIconSize)),
                        "Center to bitmap", (ss, ee) => brs_BitmapRegionCompensatable.Frame = bf.MiddleCenter().ToRectangle(br.Size, ContentAlignment.MiddleCenter), br.MiddleCenter().ToPoint() == bf.MiddleCenter()));
                    var pbr                                 = new PointF(bf.MiddleCenter().X, rc_BitmapRegionCompensatable.Value.MiddleCenter().Y);
                    tsis.Add(BaseControl.ToolStripMenuItemNew(
                        bit.Overlay(Resources.Icons.PreDef.CenterHorizontal.ToBitmap(BaseControl.ToolStripMenuItemIconSize)),
                        "Center horizontally to bitmap", (ss, ee) => brs_BitmapRegionCompensatable.Frame = pbr.ToRectangle(br.Size, ContentAlignment.MiddleCenter), br.MiddleCenter().ToPoint() == pbr));
                    var pbc                                 = new PointF(rc_BitmapRegionCompensatable.Value.MiddleCenter().X, bf.MiddleCenter().Y);
                    tsis.Add(BaseControl.ToolStripMenuItemNew(
                        bit.Overlay(Resources.Icons.PreDef.CenterVertical.ToBitmap(BaseControl.ToolStripMenuItemIconSize)),
                        "Center vertically to bitmap", (ss, ee) => brs_BitmapRegionCompensatable.Frame = pbc.ToRectangle(br.Size, ContentAlignment.MiddleCenter), br.MiddleCenter().ToPoint() == pbc));
                }
                // The collected items are inserted at the index SeparatorIndexFromTop(1) returns,
                // not appended.
                var idx                                 = tsic.SeparatorIndexFromTop(1);
                tsic.InsertRange(
                    idx,
                    tsis.ToArray());
            }

            ContextMenuStrip_BitmapRegionCompensatable_Opening?.Invoke(sender, e);

            if (tsic.Count == 0)
                e.Cancel                            = true;
        }

        /// <summary>
        /// Leaving the client turns dragging off at once, whatever the auto-enable setting.
        /// </summary>
        private void ClientControl_MouseLeave(object sender, EventArgs e)
        {
            brs_BitmapRegionCompensatable.FrameDraggingAllowed  = false;
        }

        /// <summary>
        /// Entering the client turns dragging on only if auto-enable is set, so a host can keep the
        /// frame fixed.
        /// </summary>
        private void ClientControl_MouseEnter(object sender, EventArgs e)
        {
            if (BitmapRegionCompensatableSelector_FrameDraggingAutoEnable_)
                brs_BitmapRegionCompensatable.FrameDraggingAllowed = true;
        }

        /// <summary>
        /// Keeps the selector's scale in step with the image control's zoom, so hit-testing and
        /// drawing match the display.
        /// </summary>
        private void ClientControl_StretchFactorChanged(object sender, EventArgs e)
        {
            if (ClientControl_ is ImageControl)
                brs_BitmapRegionCompensatable.StretchFactor = (ClientControl_ as ImageControl).StretchFactor;
        }

        /// <summary>
        /// Writes the chosen interpolation mode into the calibration when it implements the mode
        /// interface. Otherwise it reports an error. It returns while the panel is being filled or
        /// no calibration is assigned. DataChanged is raised whether or not a valid index was
        /// selected.
        /// </summary>
        private void cbi_GridInterpolation_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (UpdateDataActive || ScannerColorCalibration == null)
                return;
            try
            {
                int idx = cbi_GridInterpolation.SelectedIndex;
                if (idx >= 0)
                {
                    IImageColorCalibration icc = ScannerColorCalibration.ImageColorCalibration;
                    if (icc is IImageColorCalibrationInterpolationModeRef)
                        (icc as IImageColorCalibrationInterpolationModeRef).InterpolationMode = (ImageColorCalibrationInterpolationModes)(cbi_GridInterpolation.Items[idx] as ComboBoxImageItem).Tag;
                    else ExceptionRequest($"{GetType().Name}.{nameof(cbi_GridInterpolation_SelectedIndexChanged)}: Unexpected type of scanner calibration object '{ScannerColorCalibration.GetType().Name}', expected type maust assignable to '{nameof(IImageColorCalibrationInterpolationModeRef)}'.");
                }
                ScannerColorCalibrationDataChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception exc)
            {
                ExceptionRequest($"{GetType().Name}.{nameof(cbi_GridInterpolation_SelectedIndexChanged)}: Exception assigning selected data.", exc);
            }
        }

        /// <summary>
        /// Writes the chosen average-region mode, then refreshes the tooltips, because the
        /// average-region caption shows the current mode.
        /// </summary>
        private void cbi_AverageRegionMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (UpdateDataActive || ScannerColorCalibration == null)
                return;
            try
            {
                int idx = cbi_AverageRegionMode.SelectedIndex;
                if (idx >= 0)
                    ScannerColorCalibration_.AverageRegionMode          = (ScannerColorCalibration.AverageRegionModes)(cbi_AverageRegionMode.Items[idx] as ComboBoxImageItem).Tag;
                UpdateToolTip();
                ScannerColorCalibrationDataChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception exc)
            {
                ExceptionRequest($"{GetType().Name}.{nameof(cbi_AverageRegionMode_SelectedIndexChanged)}: Exception assigning selected data.", exc);
            }
        }

        /// <summary>
        /// Rebuilds the grid only when the new count differs from GridX.Length. UpdateEnable runs
        /// before the rebuild.
        /// </summary>
        private void nud_X_Length_ValueChanged(object sender, EventArgs e)
        {
            if (UpdateDataActive || ScannerColorCalibration == null)
                return;

            try
            {
                if (ScannerColorCalibration.GridX.Length == (int)nud_X_Length.Value)
                    return;

                UpdateEnable();
                UpdateDataFromPanel();
            }
            catch (Exception exc)
            {
                ExceptionRequest($"{GetType().Name}.cbi_X_Length_SelectedIndexChanged: Exception assigning selected data.", exc);
            }
        }

        /// <summary>
        /// Writes the averaging size straight into the calibration, without a grid rebuild, using
        /// absolute values. For example, (-20, 15) becomes 20 x 15. A calibration must be assigned.
        /// The client is repainted so the frames follow.
        /// </summary>
        private void ps_SizeAverageRegion_ValueChanged(object sender, EventArgs e)
        {
            if (UpdateDataActive)
                return;
            try
            {
                ScannerColorCalibration.SizeAverageRegion       = pc_SizeAverageRegion.Value.ToPoint().Abs().ToSize();
                if (ClientControl != null)
                    ClientControl.Invalidate();
                ScannerColorCalibrationDataChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception exc)
            {
                ExceptionRequest($"{GetType().Name}.{nameof(ps_SizeAverageRegion_ValueChanged)}: Exception changing average region.", exc);
            }
        }

        /// <summary>
        /// The reference size is only stored inside UpdateDataFromPanel, so a width change goes
        /// through the full rebuild.
        /// </summary>
        private void ds_ReferenceRegionWidth_ValueChanged(object sender, EventArgs e)
        {
            if (UpdateDataActive)
                return;
            try
            {
                InvokeSmart(UpdateDataFromPanel);
                ScannerColorCalibrationDataChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception exc)
            {
                ExceptionRequest($"{GetType().Name}.{nameof(ds_ReferenceRegionWidth_ValueChanged)}: Exception changing reference region.", exc);
            }
        }

        /// <summary>
        /// Shared guard between the distance handler and the frame handlers. Each sets values the
        /// other listens to, and this flag stops that loop.
        /// </summary>
        bool                                                BitmapRegionCompensatableActive = false;
        /// <summary>
        /// Turns a new spacing into a new region size (count x spacing) capped to the envelope. The
        /// region stays centered on the current frame center and is moved back inside the envelope.
        /// The spacing is then recomputed from the capped region. For example, 11 x 200 = 2200
        /// capped to 2000 shows 181.8.
        /// </summary>
        private void pc_CalibratorDistance_ValueChanged(object sender, EventArgs e)
        {
            if (UpdateDataActive || BitmapRegionCompensatableActive)
                return;
            BitmapRegionCompensatableActive = true;
            try
            {
                if (ScannerColorCalibration != null && ScannerColorCalibration.IsInitialized)
                {
                    var cd = pc_CalibratorDistance.Value;
                    var rr = rc_BitmapRegionCompensatable.ValueEnvelope;
                    var nr = brs_BitmapRegionCompensatable.Frame.MiddleCenter()
                        .ToRectangle(
                            new SizeF(
                                ScannerColorCalibration.GridX.Length * cd.X,
                                ScannerColorCalibration.GridY.Length * cd.Y).Min(rr.Size),
                            ContentAlignment.MiddleCenter)
                        .RestrictLocation(rr);
                    // Setting Frame raises FrameChanged, but that handler returns because
                    // BitmapRegionCompensatableActive is set. The entry control is therefore
                    // updated here directly.
                    brs_BitmapRegionCompensatable.Frame = nr;
                    rc_BitmapRegionCompensatable.Value  = brs_BitmapRegionCompensatable.Frame;
                    pc_CalibratorDistance.Value = new PointF(nr.Width / ScannerColorCalibration.GridX.Length, nr.Height / ScannerColorCalibration.GridY.Length);
                    // Rebuilds the grid and re-initializes the calibration from the new region.
                    InvokeSmart(UpdateDataFromPanel);
                }
            }
            catch (Exception exc)
            {
                ExceptionRequest($"{GetType().Name}.ps_CalibratorDistance_ValueChanged: Exception changing calibrator distance.", exc);
            }
            finally
            {
                BitmapRegionCompensatableActive = false;
            }
        }

        /// <summary>
        /// Runs after the frame is dragged or set from a menu. It copies the frame into the entry
        /// control, derives the spacing as size / count and rebuilds the grid. For example, a frame
        /// 1800 wide with 9 calibrators shows a spacing of 200.
        /// </summary>
        void                                                brs_BitmapRegionCompensatable_FrameChanged(
            object                                          sender, 
            EventArgs                                       e)
        {
            if (UpdateDataActive || BitmapRegionCompensatableActive)
                return;
            BitmapRegionCompensatableActive                 = true;
            try
            {
                if (ScannerColorCalibration != null && ScannerColorCalibration.IsInitialized)
                {
                    var br                                      = brs_BitmapRegionCompensatable.Frame;
                    rc_BitmapRegionCompensatable.Value          = br;
                    pc_CalibratorDistance.Value             = new PointF(br.Width / ScannerColorCalibration.GridX.Length, br.Height / ScannerColorCalibration.GridY.Length);
                    InvokeSmart(UpdateDataFromPanel);
                }
            }
            catch (Exception exc)
            {
                ExceptionRequest($"{GetType().Name}.{nameof(brs_BitmapRegionCompensatable_FrameChanged)}: Exception changing compensatable region.", exc);
            }
            finally
            {
                BitmapRegionCompensatableActive             = false;
            }
        }

        /// <summary>
        /// Moves the on-image frame to the typed rectangle. The frame's FrameChanged handler then
        /// updates the spacing and rebuilds the grid.
        /// </summary>
        void                                                rc_BitmapRegionCompensatable_ValueEntered(
            object                                          sender, 
            EventArgs                                       e)
        {
            if (UpdateDataActive || BitmapRegionCompensatableActive)
                return;
            try
            {
                if (ScannerColorCalibration != null && ScannerColorCalibration.IsInitialized)
                    brs_BitmapRegionCompensatable.Frame         = rc_BitmapRegionCompensatable.Value;
            }
            catch (Exception exc)
            {
                ExceptionRequest($"{GetType().Name}.{nameof(rc_BitmapRegionCompensatable_ValueEntered)}: Exception changing compensatable region.", exc);
            }
        }

        void                                               BitmapManaged_BitmapChanged(
            object                                          sender, 
            EventArgs                                       e)
        {
        }

        /// <summary>
        /// Refills the whole panel so every value is shown in the newly watched units.
        /// </summary>
        void                                                this_UnitsWatchedChanged(
            object                                          sender, 
            EventArgs                                       e)
        {
            UpdateDataToPanel();
        }

        /// <summary>
        /// Opens the shared scanner dialog seeded with the current calibration's header. Cancel is
        /// hidden before the modal ShowDialog, and Apply is made visible after it closes. Nothing
        /// happens without a calibration.
        /// </summary>
        void                                                bt_ScannerHeader_Click(
            object                                          sender, 
            EventArgs                                       e)
        {
            if (ScannerColorCalibration == null)
                return;
            try
            {
                var id                                      = ScannerHeaderGridInputDialog;
                var scc                                     = id.InputWinCtrl.ClientControl as ScannerHeaderGridWinCtrl;
                scc.ScannerHeader                           = ScannerColorCalibration.ScannerHeader;
                id.InputWinCtrl.ButtonCancel_Visisble       = false;
                id.ShowDialog();
                id.InputWinCtrl.ButtonApply_Visisble        = true;
            }
            catch (Exception exc)
            {
                ExceptionRequest(this.GetType().Name + $".{nameof(bt_ScannerHeader_Click)}: Exception changing scanner header data.", exc);
            }
        }
        #endregion
    }
}
