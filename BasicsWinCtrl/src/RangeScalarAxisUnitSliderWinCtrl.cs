/*
 * Keeps a range slider's value and range in pixels and shows them in the unit chosen by
 * AxisUnitMode: pixels unchanged, lengths from a dots-per-inch resolution, or values relative to
 * ValueReferenceRange. UpdateDataFromPix pushes the pixel state into the base slider after any
 * pixel setter, mode, resolution or reference change. UpdateDataFromAxisUnit does the reverse when
 * the user enters a value on the base slider. Two activity flags keep these two conversions from
 * re-entering each other. The base UnitId is set only by the mode setter, because the public
 * UnitId setter refuses.
 */
namespace BasicsWinCtrl
{
   using System;

   using Basics;
   using Numerics;

   /// <summary>
   /// Specialization of the RangeScalarSliderWinCtrl for use with axis units.
   /// </summary>
   public class RangeScalarAxisUnitSliderWinCtrl : RangeScalarSliderWinCtrl, IAxisUnitMode
      {
      /// <summary>
      /// Inch unit cast used by both conversion directions in Length mode.
      /// </summary>
      static IUnitCast uc_Inch = Unit.Length["in"];

       /// <summary>
       /// This class uses IAxisUnitMode to switch and translate the expected values for input an output. Pixel is the base unit on which the translations are performed.
       /// </summary>
       public RangeScalarAxisUnitSliderWinCtrl()
          {
          // A value entered by the user is converted back into pixels; programmatic pixel setters
          // go the other way through UpdateDataFromPix.
          base.ValueEntered += base_ValueEntered;
          base.ValueRangeChanged += base_ValueRangeChanged;

          // This first assignment differs from the -1 start value, so the setter runs and sets the
          // base unit, the watched units and the display.
          AxisUnitMode = AxisUnitModes.Pixel;
          }

       /// <summary>
       /// Axis unit modes.
       /// </summary>
       public AxisUnitModes AxisUnitMode
          {
          get {return AxisUnitMode_;}
          set
             {
             if(AxisUnitMode_ == value)
                return;

             AxisUnitMode_ = value;

             InvokeSmart( (ss,ee) =>
                {
                // Writes base.UnitId directly, because this class's own UnitId setter only raises
                // ExceptionRequest.
                IUnitId UnitId = AxisUnitMode.ToUnitId();
                base.UnitId = UnitId;
                // The control then watches only the single unit of the current mode.
                UnitsWatched = new IUnitId[] {UnitId};
                UpdateControl();
                // Re-projects the stored pixel values into the new unit; the pixel values
                // themselves stay the same.
                UpdateDataFromPix();
                });

             if(AxisUnitModeChanged != null)
                AxisUnitModeChanged(this,EventArgs.Empty);
             }
          }

       /// <summary>
       /// Fires when the axis unit mode has changed.
       /// </summary>
       public event EventHandler AxisUnitModeChanged;

       public override IUnitId UnitId
          {
          // The unit follows AxisUnitMode, so a direct assignment is refused and the base unit is
          // left as it is.
          set {ExceptionRequest(GetType().Name + ".UnitId.set: object implements IAxisUnitMode, UnitId setter not accessible.");}
          }

       /// <summary>
       /// Only required if AxisUnitMode is set to AxisUnitModes.Relative.
       /// </summary>
       public IRangeScalar ValueReferenceRange
          {
          get {return ValueReferenceRange_;}
          set
             {
             if(ValueReferenceRange_ == value)
                return;

             ValueReferenceRange_ = value;

             // Only Relative mode reads the reference range, so other modes skip the refresh.
             if(AxisUnitMode == AxisUnitModes.Relative)
                InvokeSmart((ss,ee) => UpdateDataFromPix());

             if(ValueReferenceRangeChanged != null)
                ValueReferenceRangeChanged(this,EventArgs.Empty);
             }
          }

       /// <summary>
       /// Fires when ValueReferenceRange has changed.
       /// </summary>
       public event EventHandler ValueReferenceRangeChanged;

       /// <summary>
       /// Only required if AxisUnitMode is set to AxisUnitModes.Length.
       /// </summary>
       public double ResolutionDpi
         {
         get {return ResolutionDpi_;}
         set
            {
            if(ResolutionDpi_ == value)
               return;

            ResolutionDpi_ = value;

            // Only Length mode reads the resolution; before a non-zero value is set, the
            // conversion divides by zero.
            if(AxisUnitMode == AxisUnitModes.Length)
               InvokeSmart((ss,ee) => UpdateDataFromPix());

            if(ResolutionDpiChanged != null)
               ResolutionDpiChanged(this,EventArgs.Empty);
            }
         }

       /// <summary>
       /// Firest when resolution in dpi has changed.
       /// </summary>
       public event EventHandler ResolutionDpiChanged;

       /// <summary>
       /// Get or set the value in pixel (base unit).
       /// </summary>
       public IRangeScalar Value
          {
          get {return ValuePix_;}
          set
             {
             // IRangeScalar is an interface, so this compares references: a new instance with
             // equal bounds still triggers the update and the event.
             if(ValuePix_ == value)
                return;

             ValuePix_ = value;

             UpdateDataFromPix();

             if(ValueChanged != null)
                ValueChanged(this,EventArgs.Empty);
             }
          }

       /// <summary>
       /// Get the value in the axis unit.
       /// </summary>
       public IRangeScalar ValueAxisUnit
          {
          get
             {  
             switch(AxisUnitMode_)
                {
                case AxisUnitModes.Pixel:
                   return ValuePix_;
                case AxisUnitModes.Length:
                   // Pixels divided by dpi give inches, then ToSI with the inch cast; for example
                   // 192 pixels at 96 dpi give 2 inches before ToSI.
                   return ValuePix_.Multiply(1/ResolutionDpi_).ToSI(uc_Inch);
                case AxisUnitModes.Relative:
                   return new RangeScalar(ValueReferenceRange.ToRelativeValue(ValuePix_.Min),ValueReferenceRange.ToRelativeValue(ValuePix_.Max));
                default:
                   // Reached for a mode without a case here, such as the -1 start value.
                   return RangeScalar.Null;
                }
             }
          }

       /// <summary>
       /// Fires when Value of ValueAxisUnit has changed.
       /// </summary>
       public event EventHandler ValueChanged;

       /// <summary>
       /// The range of the control in pixel units (base unit).
       /// </summary>
       public IRangeScalar ValueRange
          {
          get {return ValueRangePix_;}
          set
             {
             if(ValueRangePix_ == value)
                return;

             ValueRangePix_ = value;

             UpdateDataFromPix();

             if(ValueRangeChanged != null)
                ValueRangeChanged(this,EventArgs.Empty);
             }
          }

       /// <summary>
       /// Fires when the range has changed.
       /// </summary>
       public event EventHandler ValueRangeChanged;

       /// <summary>
       /// Update from pix data.
       /// </summary>
       private void UpdateDataFromPix()
          {
          // Prevent loop.
          if(UpdateDataFromPixActive || UpdateDataFromAxisUnitActive)
             return;

          // While this flag is set, a base-setter event that leads into UpdateDataFromAxisUnit
          // returns at once instead of writing Value back.
          UpdateDataFromPixActive = true;

          try
             {
             switch(AxisUnitMode_)
                {
                case AxisUnitModes.Pixel:
                   base.ValueRange = ValueRangePix_;
                   base.Value = ValuePix_;
                   break;
                case AxisUnitModes.Length:
                   // The range and the value use the same scaling, so the slider position keeps
                   // its proportion within the range.
                   base.ValueRange = ValueRangePix_.Multiply(1/ResolutionDpi_).ToSI(uc_Inch);
                   base.Value = ValuePix_.Multiply(1/ResolutionDpi_).ToSI(uc_Inch);
                   break;
                case AxisUnitModes.Relative:
                   base.ValueRange = new RangeScalar(
                                   ValueReferenceRange.ToRelativeValue(ValueRangePix_.Min),
                                   ValueReferenceRange.ToRelativeValue(ValueRangePix_.Max));
                   base.Value = new RangeScalar(
                              ValueReferenceRange.ToRelativeValue(ValuePix_.Min),
                              ValueReferenceRange.ToRelativeValue(ValuePix_.Max));
                   break;
                default:
                   // An unknown mode clears the base slider rather than showing unconverted
                   // pixels.
                   base.ValueRange = RangeScalar.Null;
                   base.Value = RangeScalar.Null;
                   break;
                }
             }
          finally
             {
             UpdateDataFromPixActive = false;
             }
          }

       /// <summary>
       /// Update from axis data.
       /// </summary>
       private void UpdateDataFromAxisUnit()
          {
          // Prevent loop.
          if(UpdateDataFromPixActive || UpdateDataFromAxisUnitActive)
             return;

          // Setting Value below calls UpdateDataFromPix, which sees this flag and returns, so the
          // base slider keeps the value the user entered.
          UpdateDataFromAxisUnitActive = true;

          try
             {
             IRangeScalar ValueUnit = base.Value;
             switch(AxisUnitMode_)
                {
                case AxisUnitModes.Pixel:
                   // Each case assigns through the Value property, so ValueChanged fires whenever
                   // a new instance is stored.
                   Value = ValueUnit;
                   break;
                case AxisUnitModes.Length:
                   // Inverse of the Length conversion: the base value goes through FromSI with the
                   // inch cast and is multiplied by dpi, giving pixels.
                   Value = ValueUnit.Multiply(ResolutionDpi_).FromSI(uc_Inch);
                   break;
                case AxisUnitModes.Relative:
                   Value = new RangeScalar(
                              ValueReferenceRange.FromRelativeValue(ValueUnit.Min),
                              ValueReferenceRange.FromRelativeValue(ValueUnit.Max));
                   break;
                }
             }
          finally
             {
             UpdateDataFromAxisUnitActive = false;
             }
          }

       #region Event handling.

       private void base_ValueEntered( object sender, EventArgs e )
          {
          UpdateDataFromAxisUnit();
          }

       private void base_ValueRangeChanged( object sender, EventArgs e )
          {

          }
       #endregion

       /// <summary>
       /// Starts at -1 so that the constructor's first assignment is not skipped by the equality
       /// check.
       /// </summary>
       AxisUnitModes AxisUnitMode_ = (AxisUnitModes) (-1);

       IRangeScalar ValueReferenceRange_ = RangeScalar.Null;

       /// <summary>
       /// Zero until ResolutionDpi is set; Length mode needs a non-zero resolution.
       /// </summary>
       double ResolutionDpi_ = 0;

       /// <summary>
       /// Pixel value and range are the stored state; every other unit is derived from them on
       /// demand.
       /// </summary>
       IRangeScalar ValuePix_ = RangeScalar.Null;
       IRangeScalar ValueRangePix_ = RangeScalar.Null;

       /// <summary>
       /// Re-entry guards: while either flag is set, both update methods return at once.
       /// </summary>
       bool UpdateDataFromPixActive = false;
       bool UpdateDataFromAxisUnitActive = false;
      }
   }
