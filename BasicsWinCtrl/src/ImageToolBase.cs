/*
 * Serves as the shared base for image tools. It supplies default, mostly empty implementations of
 * the tool interfaces, static helpers that format points, rectangles, sizes, stretch factors,
 * resolutions and colors as display text, and observable state. The setters of ClientControl,
 * Lock, Hide, StretchFactor and Paths take ObjectLock, store the value and raise the matching
 * Changed event; Frames does the same without taking the lock. Exceptions thrown inside these
 * setters, including those from event handlers, go to ExceptionRequest instead of propagating.
 * Progress messages are forwarded to ClientControl when it implements IProgressReporter.
 */
using Basics;
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
	/// <summary>
	/// Helper class for basic tool implementation.
	/// </summary>
	public abstract class ImageToolBase : ObjectBaseExceptionRequester, IImageTool, IBitmapRegionSelectorArrayRef, IContextMenuStripItemsRef, IRecurSerializable, ICloneable, IBitmapPathSelectorArrayRef
  {
		/// <summary>
		/// Shared tooltip line for derived tools that offer options through a right-click menu.
		/// </summary>
		protected const string ToolTipText_RightClick = "Right click this icon to get tool options.";

		public ImageToolBase() : base() { }
		public ImageToolBase(ImageToolBase From) : base(From) { }

		/// <summary>
		/// Both serialization hooks are empty, so the base writes and restores no state; a derived
		/// tool must override both to persist anything.
		/// </summary>
		public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
		}

		public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
		}

		#region Formatting conversions
		/// <summary>
		/// Without a unit, each coordinate uses default number formatting: (1, 2) becomes "[1, 2]".
		/// With a unit, each value is converted with FromSI, formatted with the unit's Format, and
		/// followed by its ShortName. TrimEnd drops the trailing space when ShortName is empty.
		/// </summary>
		public static string ToStringConverter_Point(PointF ptF) => "[" + ptF.X.ToString() + ", " + ptF.Y.ToString() + "]";
		public static string ToStringConverter_Point(PointF ptF, IUnitCast unit)
		{
			var f = unit.Format;
			return ("[" + unit.FromSI(ptF.X).ToString(f) + ", " + unit.FromSI(ptF.Y).ToString(f) + "] " + unit.ShortName).TrimEnd();
		}

		/// <summary>
		/// Prints the horizontal extent, then the vertical extent, then the size. For example, Left
		/// 0, Right 10, Top 5, Bottom 25 gives "[0, 10] x [5, 25] = {W=10, H=20}".
		/// </summary>
		public static string ToStringConverter_Rectangle(RectangleF Frame) => "[" + Frame.Left.ToString() + ", " + Frame.Right.ToString() + "] x [" + Frame.Top.ToString() + ", " + Frame.Bottom.ToString() + "] = " + ToStringConverter_Size(Frame.Size);
		public static string ToStringConverter_Rectangle(RectangleF Frame, string DblFormat) => "[" + Frame.Left.ToString(DblFormat) + ", " + Frame.Right.ToString(DblFormat) + "] x [" + Frame.Top.ToString(DblFormat) + ", " + Frame.Bottom.ToString(DblFormat) + "] = " + ToStringConverter_Size(Frame.Size, DblFormat);

		public static string ToStringConverter_Size(SizeF sz) => "{" + "W=" + sz.Width.ToString() + ", H=" + sz.Height.ToString() + "}";
		public static string ToStringConverter_Size(SizeF sz, string DblFormat) => "{" + "W=" + sz.Width.ToString(DblFormat) + ", H=" + sz.Height.ToString(DblFormat) + "}";

		/// <summary>
		/// Formats the factor with a clone of the "%" unit taken from Unit.None, using format "0".
		/// The PointF overload prints one value when both components are equal and separate x and y
		/// values otherwise.
		/// </summary>
		public static string ToStringConverter_StretchFactor(float StretchFactor)
		{
			var unit = ((ICloneable)Unit.None["%"]).Clone() as IUnitCast;
			return Unit.UnitStringFromSI(StretchFactor, unit, "0");
		}
		public static string ToStringConverter_StretchFactor(PointF StretchFactor)
		{
			if (StretchFactor.X == StretchFactor.Y) return ToStringConverter_StretchFactor(StretchFactor.X);
			else
			{
				var unit = ((ICloneable)Unit.None["%"]).Clone() as IUnitCast;
				return "x = " + Unit.UnitStringFromSI(StretchFactor.X, unit, "0") + ",  y = " + Unit.UnitStringFromSI(StretchFactor.Y, unit, "0");
			}
		}

		public static string ToStringConverter_Resolution(float Resolution) => ToStringConverter_Resolution(Resolution, true);
		/// <summary>
		/// WithPrefix adds a leading label. The PointF overload delegates equal components to this
		/// single-value form. Otherwise it converts both components from SI and joins them in
		/// parentheses, followed by the unit's short name.
		/// </summary>
		public static string ToStringConverter_Resolution(float Resolution, bool WithPrefix)
		{
			var unit = Unit.Resolution.Standard;
			return (WithPrefix ? "Resolution  " : string.Empty) + Unit.UnitStringFromSI(Resolution, unit, "0");
		}
		public static string ToStringConverter_Resolution(PointF Resolution) => ToStringConverter_Resolution(Resolution, true);
		public static string ToStringConverter_Resolution(PointF Resolution, bool WithPrefix)
		{
			if (Resolution.X == Resolution.Y) return ToStringConverter_Resolution(Resolution.X , WithPrefix);
			else
			{
				var unit = Unit.Resolution.Standard;
				return (WithPrefix ? "Resolution  (x,y) = " : string.Empty) + "(" + unit.FromSI(Resolution.X).ToString("0") + ", " + unit.FromSI(Resolution.Y).ToString("0") + ") " + unit.ShortName;
			}
		}

		public static string ToStringConverter_ColorF(ColorF ColF) => "R=" + ColF.R.ToString() + ", G=" + ColF.G.ToString() + ", B=" + ColF.B.ToString();
		public static string ToStringConverter_ColorF(ColorF ColF, IUnitCast unit)
		{
			var f = unit.Format;
			return ("R=" + unit.FromSI(ColF.R).ToString(f) + ", G=" + unit.FromSI(ColF.G).ToString(f) + ", B=" + unit.FromSI(ColF.B).ToString(f) + " " + unit.ShortName).TrimEnd();
		}
		/// <summary>
		/// Indices 0, 1 and 2 select R, G and B, so both arrays need at least three entries in that
		/// order. Each channel is passed through its range's ScaleFrom01, converted with FromSI,
		/// and formatted with that channel's own unit format and short name.
		/// </summary>
		public static string ToStringConverter_ColorF(ColorF ColF, IRangeScalar[] RangeRGB, IUnitCast[] unitRGB)
		{
			var iR = 0;
			var iG = 1;
			var iB = 2;
			return ("R=" + unitRGB[iR].FromSI(RangeRGB[iR].ScaleFrom01(ColF.R)).ToString(unitRGB[iR].Format) + " " + unitRGB[iR].ShortName + ", G=" + unitRGB[iG].FromSI(RangeRGB[iG].ScaleFrom01(ColF.G)).ToString(unitRGB[iG].Format) + " " + unitRGB[iG].ShortName + ", B=" + unitRGB[iB].FromSI(RangeRGB[iB].ScaleFrom01(ColF.B)).ToString(unitRGB[iB].Format) + " " + unitRGB[iB].ShortName).TrimEnd();
		}

		/// <summary>
		/// Takes the per-channel ranges and unit ids for R, G and B from ImageInfo. Each unit id is
		/// then replaced by the Standard unit that UnitSystem holds for it.
		/// </summary>
		public static string ToStringConverter_ColorF(ColorF ColF, ImageInfo ImageInfo                   , IUnitSystem UnitSystem) => ToStringConverter_ColorF(ColF, ImageInfo.Range.ToObjectArray(ColorsRGB.RGB.ToColorChannels()), ImageInfo.UnitId.ToObjectArray(ColorsRGB.RGB.ToColorChannels()).Convert(uix => UnitSystem[uix].Standard));

    public static string ToStringConverter_ColorDbl(ColorDbl ColDbl) => "R=" + ColDbl.R.ToString() + ", G=" + ColDbl.G.ToString() + ", B=" + ColDbl.B.ToString();
		public static string ToStringConverter_ColorDbl(ColorDbl ColDbl, IUnitCast unit)
		{
			var f = unit.Format;
			return ("R=" + unit.FromSI(ColDbl.R).ToString(f) + ", G=" + unit.FromSI(ColDbl.G).ToString(f) + ", B=" + unit.FromSI(ColDbl.B).ToString(f) + " " + unit.ShortName).TrimEnd();
		}
		#endregion

		/// <summary>
		/// Icon sizes are read from the form and control helpers, so tools using them match those
		/// helpers.
		/// </summary>
		protected static IconSize ToolStripMenuItemIconSize => FormFromControl.ToolStripMenuItemIconSize;
    protected static IconSize ComboBoxIconSize => BaseControl.ComboBoxItemIconSize;

    private Control ClientControl_;
		/// <summary>
		/// The equality check and the assignment both happen inside the lock. Two concurrent
		/// assignments of the same control therefore raise ClientControlChanged only once.
		/// </summary>
		public virtual Control ClientControl
		{
			get => ClientControl_;
			set
			{
				lock (ObjectLock)
				{
						try
					{
						if (ClientControl_ == value) return;
						ClientControl_ = value;
						ClientControlChanged?.Invoke(this, new EventArgs());
					}
					catch (Exception e) {ExceptionRequest(GetType().Name + ".set_ClientControl: Exception assigning ClientControl '" + value + "'.", e); }
				}
			}
		}
		public virtual event EventHandler ClientControlChanged;	

		/// <summary>
		/// Guards the state setters below; being protected, it is also available to derived tools.
		/// </summary>
		protected object ObjectLock = new object();

		private bool Lock_ = false;
		/// <summary>
		/// A repeated value returns before the lock, so no event is raised. Only a real change is
		/// assigned under ObjectLock and announced through LockChanged; Hide follows the same
		/// pattern.
		/// </summary>
		public virtual bool Lock
		{
			get => Lock_;
			set
			{
				if (value == Lock_) return;
				lock (ObjectLock)
				{
						try
					{
						Lock_ = value;
						LockChanged?.Invoke(this, new EventArgs());
					}
					catch (Exception e) {ExceptionRequest(GetType().Name + ".set_Lock: Exception locking tool.", e); }
				}
			}
		}
		/// <summary>
		/// Is invoked when the tool is locked.
		/// </summary> 
		public virtual event EventHandler LockChanged;

		private bool Hide_ = false;
		public bool Hide
		{
			get => Hide_;
			set
			{
				if (value == Hide_) return;
				lock (ObjectLock)
				{
						try
					{
						Hide_ = value;
						HideChanged?.Invoke(this, new EventArgs());
					}
					catch (Exception e) {ExceptionRequest(GetType().Name + ".set_Hide: Exception hiding tool.", e); }
				}
			}
		}
		public virtual event EventHandler HideChanged;

		public virtual bool ToolApplicable => true;

		/// <summary>
		/// Starts at 1 in both directions, meaning the view is unscaled.
		/// </summary>
		private PointF StretchFactor_ = new PointF(1f, 1f);
		/// <summary>
		/// Operates as a view transformation. Changes in StetchFactor affect the scale of the screen image.
		/// </summary> 
		public virtual PointF StretchFactor
		{
			get => StretchFactor_;
			set
			{
				if (StretchFactor_ == value) return;
				// A zero or negative component is reported to ExceptionRequest and the old value
				// is kept. For example, (1, 0) is refused because of its y component.
				if (value.X <= 0f) {ExceptionRequest("ImageToolBase.set_StretchFactor: Non-positive stretch factor = " + value.X.ToString() + " for x component."); return;}
				if (value.Y <= 0f) {ExceptionRequest("ImageToolBase.set_StretchFactor: Non-positive stretch factor = " + value.Y.ToString() + " for y component."); return;}
				lock (ObjectLock)
				{
						try
					{
						// The check is repeated inside the lock because another caller may have
						// stored the same value after the first check.
						if (StretchFactor == value) return;
						StretchFactor_ = value;
						StretchFactorChanged?.Invoke(this, new EventArgs());
					}
						catch (Exception e) {ExceptionRequest(GetType().Name + ".set_StretchFactor: Exception assigning StretchFactor=" + value.ToString() + ".", e); }
				}
			}
		}
		public virtual event EventHandler StretchFactorChanged;

		/// <summary>
		/// Gets the tool strip bar items of the tool.
		/// </summary>
		public virtual ToolStripItem[] ToolStripBarItems(IconSize ImageSize)
		{
			// An empty ToolStripSelectorItem array can be returned as ToolStripItem[] through
			// array covariance. The base tool contributes no bar items.
			return new ToolStripSelectorItem[0];
		}
		public virtual event EventHandler ToolStripBarItemsOpening;

		/// <summary>
		/// Gets the context menu items of the tool.
		/// </summary>
		/// <param name="sender">In many programming cases, this parameter would be self referent, however the parameter 'sender' may be different in view
		/// of iteration of calls across GUI elements at different levels.</param>
		public virtual ToolStripItem[] ContextMenuStripItems(ToolStripItem sender) => new ToolStripItem[0];
		public virtual event EventHandler ContextMenuStripItemOpening;

		public virtual void Reset()
		{
		}

		private BitmapRegionSelector[] Frames_ = new BitmapRegionSelector[0];
		/// <summary>
		/// Region Frames from which to retrieve data to display in image information lists of the various image tools.
		/// </summary>
		public virtual ArrayReadOnlyScalar<BitmapRegionSelector> Frames
		{
			get => Frames_;
			// A null assignment stores an empty set. The ~ operator turns the read-only wrapper
			// into the stored array. Unlike Paths, this setter does not take ObjectLock.
			set
			{
					try
				{
					if (value == null) value = new BitmapRegionSelector[0];
					Frames_ = ~value;
					FramesChanged?.Invoke(this, new EventArgs());
				}
					catch (Exception e) {ExceptionRequest(GetType().Name + ".set_Frames: Exception assigning frames.", e); }
			}
		}
		public virtual event EventHandler FramesChanged;
		/// <summary>
		/// By default there is no limit: the getter returns int.MaxValue and the setter discards
		/// assignments. The region type lists likewise report every RegionTypes value and ignore
		/// assignment.
		/// </summary>
		public virtual int FramesLengthMax { get => int.MaxValue; set { } }
		public virtual event EventHandler FramesLengthMaxChanged;
		public virtual ArrayReadOnlyScalar<BitmapRegionSelector.RegionTypes> FramesRegionTypesAvailable          { get => (BitmapRegionSelector.RegionTypes[])Enum.GetValues(typeof(BitmapRegionSelector.RegionTypes)); set { } }
		public virtual event EventHandler FramesRegionTypesAvailableChanged;
		public virtual ArrayReadOnlyScalar<BitmapRegionSelector.RegionTypes> FramesRegionTypesEnableChangeable { get => (BitmapRegionSelector.RegionTypes[])Enum.GetValues(typeof(BitmapRegionSelector.RegionTypes)); set { } }
		public virtual event EventHandler FramesRegionTypesEnableChangeableChanged;
		/// <summary>
		/// Returns a new, empty mapping on every read.
		/// </summary>
		public virtual ArrayOfAnyType<BitmapRegionSelector.RegionTypes, IUnitId> FramesUnitIdDefault => new ArrayOfAnyType<BitmapRegionSelector.RegionTypes, IUnitId>();

		private BitmapPathSelector[] Paths_ = new BitmapPathSelector[0];
		/// <summary>
		/// Paths from which to retrieve data to display in image information lists of the various image tools.
		/// </summary>
		public virtual ArrayReadOnlyScalar<BitmapPathSelector> Paths
		{
			get => Paths_;
			set
			{
				lock (ObjectLock)
				{
						try
					{
						// Handles null the same way as Frames, but under ObjectLock.
						if (value == null) value = new BitmapPathSelector[0];
						Paths_ = ~value;
						PathsChanged?.Invoke(this, new EventArgs());
					}
					catch (Exception e) { ExceptionRequest(GetType().Name + ".set_Paths: Exception assigning frames.", e); }
				}
			}
		}
		public virtual event EventHandler PathsChanged;
		public virtual int PathsLengthMax { get => int.MaxValue; set {} }
		public virtual event EventHandler PathsLengthMaxChanged;
		public virtual ArrayReadOnlyScalar<BitmapPathSelector.PathTypes> PathTypesAvailable { get => (BitmapPathSelector.PathTypes[])Enum.GetValues(typeof(BitmapPathSelector.PathTypes)); set { } }
		public virtual event EventHandler PathTypesAvailableChanged;

		/// <summary>
		/// Does nothing when ClientControl is null or is not an IProgressReporter.
		/// </summary>
		protected void ProgressStatusRequest(string txt)
		{
			if (ClientControl is IProgressReporter) ((IProgressReporter)ClientControl).ProgressStatusRequest(txt);
		}
		protected void ProgressStatusRequest(ProgressEventArgs args)
		{
			if (ClientControl is IProgressReporter) ((IProgressReporter)ClientControl).ProgressStatusRequest(args);
		}
		public void ProgressStatusRequest(string Message, int Max)
		{
			if (ClientControl is IProgressReporter) ((IProgressReporter)ClientControl).ProgressStatusRequest(Message, Max);
		}

		#region ICloneable Members
		/// <summary>
		/// The clone is created from the runtime type, so a derived tool clones as its own class
		/// rather than as ImageToolBase.
		/// </summary>
		public virtual object Clone() => GetType().New();
		#endregion
	}

}
