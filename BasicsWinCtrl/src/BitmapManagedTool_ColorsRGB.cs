/*
 * Lets the user change how an image control displays colors without touching the bitmap. It offers
 * three toolbar items: channel selection with gray and invert, mouse-drag brightness/contrast
 * leveling, and a color range spreader. Each item's state is pushed into the attached ImageControl
 * through ColorChannels, Gray, Invert, ColorMatrixBase and ColorRange. The control's change events
 * are relayed back so the item icons and tooltips stay current. Color ranges come from per-channel
 * min/max statistics over a frame, the union of frames or the whole image. With auto mode on, an
 * EventSynchronizer recomputes the range after frame edits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Basics;
using Numerics;
using Resources;

namespace BasicsWinCtrl {
using static ClassExtensions;


	/// <summary>
	/// Tool that lets the user pick viewed channels, level brightness/contrast by dragging, and
	/// stretch channel ranges. The client control must be an ImageControl; all view changes go
	/// through it, and the image data changes only through the "Apply scaling to image data" menu
	/// action.
	/// </summary>
	[System.ComponentModel.DisplayName ("Color channel management")]
	[DisplayIconName("ColorsRGBLevelingCone")]
	[System.ComponentModel.Description ("Color channel selection, Windows leveling and color stretching tools.")]
	[ImageToolReadOnly]
	[ImageToolExclusive]
	public class BitmapManagedTool_ColorsRGB: BitmapManagedToolBase, IImageTool, IBitmapRegionSelectorArrayRef, IContextMenuStripItemsRef, IRecurSerializable, ICloneable, IDisposable, IPausable {




	/// <summary>
	/// Item names double as switch keys in ContextMenuStripItems, which dispatches on the sender's
	/// Name.
	/// </summary>
	private const string txt_ToolStripBarItem_Leveling = "Leveling";
	private const string txt_ToolStripBarItem_ColorsRGB = "ColorsRGB";
	private const string txt_ToolStripBarItem_ColorRange = "ColorRange";

	private bool AutoSelectedFrame_ = false;
	/// <summary>
	/// Validation period in milliseconds handed to the frame-change synchronizer in the
	/// constructor.
	/// </summary>
	private int AssignColorRangeSelectedFrame_ms = 555;
	private bool IsLeveling_ = false;
	private bool IsFrozenLeveling_ = false;
	/// <summary>
	/// True only between a mouse-down and the matching mouse-up or leave while leveling is on;
	/// mouse moves adjust the matrix only in that state.
	/// </summary>
	private bool LevelingActive = false;
	/// <summary>
	/// Last mouse position in screen coordinates; each move applies only the delta since this point
	/// and then replaces it.
	/// </summary>
	private Point LevelingMousePosition = Point.Empty;
	/// <summary>
	/// Brightness accumulated by leveling, clamped to [-1, 1] in AssignLevelingColorMatrixBase.
	/// </summary>
	private Single LevelingBrightness = 0;
	/// <summary>
	/// Contrast accumulated by leveling, clamped to [0, 1]; 1 leaves the scale unchanged.
	/// </summary>
	private Single LevelingContrast = 1;
	private bool disposed = false;
	/// <summary>
	/// Multiplier on drag sensitivity, applied together with the Shift damping in
	/// ClientControl_MouseMove.
	/// </summary>
	private float LevelingFactor = 1;
	/// <summary>
	/// Backing field of the shared dialog, created on first use and kept for all instances.
	/// </summary>
	private static ColorRangeDialog ColorRangeDialog_;

	private ImageControl ClientControl_;
	private BitmapRegionSelector[] Frames_;
	private UnitWatcher UnitWatch;

	private EventSynchronizer es_AssignColorRangeSelectedFrame;


	/// <summary>
	/// Dialog instance shared by all tools. Its reset button is made visible and closes it with
	/// DialogResult.No, which the menu handler treats as "clear the color range".
	/// </summary>
	public static ColorRangeDialog ColorRangeDialog =>
		ColorRangeDialog_ ??= new ColorRangeDialog().F (
			dlgx => dlgx.InputWinCtrl.ButtonReset_Visisble = true).F (
			dlgx => dlgx.InputWinCtrl.ButtonReset_Click += (s, e) => {
				dlgx.DialogResult = DialogResult.No;
				dlgx.Close ();
			});

	/// <summary>
	/// History shared by all tools; assigning null replaces it with a fresh empty buffer, so
	/// readers never see null.
	/// </summary>
	public static HistoryBuffer<ColorRange> ColorRange_History {
		get => ColorRange_History_;
		private set => ColorRange_History_ = value ?? new HistoryBuffer<ColorRange> ();
	}
	private static HistoryBuffer<ColorRange> ColorRange_History_ = new HistoryBuffer<ColorRange> ();

	/// <summary>
	/// Builds a GDI+ 5x5 matrix that scales R, G and B by Contrast and adds Brightness through the
	/// translation row, leaving alpha alone. For example, Contrast 0.5 and Brightness 0.25 map
	/// normalized black 0 to 0.25 and white 1 to 0.75.
	/// </summary>
	static ColorMatrix ColorMatrixFromBrightnessContrast (Single Contrast, Single Brightness) =>
		new ColorMatrix (new Single [][] {
			new Single[] { Contrast, 0, 0, 0, 0 },
			new Single[] { 0, Contrast, 0, 0, 0 },
			new Single[] { 0, 0, Contrast, 0, 0 },
			new Single[] { 0, 0, 0, 1, 0 },
			new Single[] { Brightness, Brightness, Brightness, 0, 1 }});

	/// <summary>
	/// Derives a color range by passing black and full white through the brightness/contrast
	/// matrix; with Contrast 0.5 and Brightness 0.25 the range spans the images of 0 and 1, about a
	/// quarter to three quarters of full scale.
	/// </summary>
	static ColorRange ColorRangeFromBrightnessContrast (Single Contrast, Single Brightness) {
		var ColorMatrix = ColorMatrixFromBrightnessContrast (Contrast, Brightness);
		return new ColorRange (
			Color64.Empty.Translate (ColorMatrix),
			Color64.FromArgb (Color64.ColorChannelMax, Color64.ColorChannelMax, Color64.ColorChannelMax).Translate (ColorMatrix));
	}

	/// <summary>
	/// Same black-and-white mapping as above, but for any matrix; used to report the range the
	/// control currently shows.
	/// </summary>
	static ColorRange ColorRangeFromColorMatrix (ColorMatrix ColorMatrix) => new ColorRange (
		Color64.Empty.Translate (ColorMatrix),
		Color64.FromArgb (Color64.ColorChannelMax, Color64.ColorChannelMax, Color64.ColorChannelMax).Translate (ColorMatrix));

	/// <summary>
	/// Range in normalized units: Brightness to Brightness + Contrast, e.g. 0.25 to 0.75 for
	/// Contrast 0.5 and Brightness 0.25.
	/// </summary>
	static RangeScalar<Single> FloatRangeFromBrightnessContrast (Single Contrast, Single Brightness) => new RangeScalar<Single> (Brightness, Contrast + Brightness);


	/// <summary>
	/// The synchronizer starts disabled and is enabled only through AutoSelectedFrame or Pause. Its
	/// validation event is the single place that recomputes the auto range.
	/// </summary>
	public BitmapManagedTool_ColorsRGB () {
		es_AssignColorRangeSelectedFrame = new();
		es_AssignColorRangeSelectedFrame.Enabled = false;
		es_AssignColorRangeSelectedFrame.EnableOnInvalidation = true;
		es_AssignColorRangeSelectedFrame.ValidationPeriod_ms = AssignColorRangeSelectedFrame_ms;
		es_AssignColorRangeSelectedFrame.ValidationEvent += es_AssignColorRangeSelectedFrame_ValidationEvent;
		// Registers the synchronizer with the base class's exception handling.
		ExceptionInvoker_Add(es_AssignColorRangeSelectedFrame);

		// The unit watcher tracks the color channel unit so the range tooltip can be rebuilt when
		// units change; its unit system is replaced by the client control's when one is attached.
		UnitWatch = new();
		UnitWatch.UnitsWatched = new IUnitId[] { UnitId.ColorChannel };
		UnitWatch.UnitSystem = UnitSystem.Default;
	}

	/// <summary>
	/// Finalizer routes to Dispose, which is guarded by the disposed flag so a second run does
	/// nothing.
	/// </summary>
	~BitmapManagedTool_ColorsRGB () {
		((IDisposable) this).Dispose ();
	}

	/// <summary>
	/// Keys are namespaced by appending "_": with prefix "T" the base writes under "T_1" and this
	/// class stores AutoSelectedFrame under "T_10". SetObjectData must read with the same scheme.
	/// </summary>
	public override void GetObjectData (string prefix, ISerializationInfo info, IStreamingContext context) {
		prefix += "_";
		base.GetObjectData (prefix + 1.ToString (), info, context);
		info.AddValue (prefix + 10.ToString (), AutoSelectedFrame);
	}
	/// <summary>
	/// Mirrors GetObjectData's keys; assigning AutoSelectedFrame runs its setter, so restoring true
	/// enables the synchronizer and hooks the frames.
	/// </summary>
	public override void SetObjectData (string prefix, ISerializationInfo info, IStreamingContext context) {
		prefix += "_";
		base.SetObjectData (prefix + 1.ToString (), info, context);
		AutoSelectedFrame = info.GetBoolean (prefix + 10.ToString ());
	}
	



	/// <summary>
	/// Handlers are detached from the previous control before the new one is stored; otherwise the
	/// old control would keep notifying this tool and the handlers would stack on repeated
	/// assignment.
	/// </summary>
	public override Control ClientControl {
		set {
			if (ClientControl_ != null) {
				ClientControl_.ColorMatrixUsedChanged -= ClientControl_ColorMatrixUsedChanged;
				ClientControl_.ColorChannelsChanged -= ClientControl_ColorChannelsChanged;
				ClientControl_.ColorRangeChanged -= ClientControl_ColorRangeChanged;
				ClientControl_.InvertChanged -= ClientControl_InvertChanged;
				ClientControl_.GrayChanged -= ClientControl_GrayChanged;
				ClientControl.MouseEnter -= ClientControl_MouseEnter;
				ClientControl.MouseLeave -= ClientControl_MouseLeave;
				ClientControl.MouseMove -= ClientControl_MouseMove;
				ClientControl.MouseUp -= ClientControl_MouseUp;
				ClientControl.MouseDown -= ClientControl_MouseDown;
			}
			// Null is accepted and clears the tool. A control of another type leaves
			// ClientControl_ null, reports an error and does not pass the value to the base.
			if (value == null || value is ImageControl) {
				ClientControl_ = value as ImageControl;
				base.ClientControl = value;
			} else {
				ClientControl_ = null;
				ExceptionRequest ("BitmapManagedTool_ColorsRGB.set_ClientControl: Type mismatch, value.GetType() = " + value.GetType () + ", client control must be assignable to ''.");
			}
			// After attaching, the unit watcher follows the control's unit system. Without a
			// control it falls back to the default.
			if (ClientControl_ != null) {
				ClientControl_.ColorMatrixUsedChanged += ClientControl_ColorMatrixUsedChanged;
				ClientControl_.ColorChannelsChanged += ClientControl_ColorChannelsChanged;
				ClientControl_.ColorRangeChanged += ClientControl_ColorRangeChanged;
				ClientControl_.InvertChanged += ClientControl_InvertChanged;
				ClientControl_.GrayChanged += ClientControl_GrayChanged;
				ClientControl.MouseEnter += ClientControl_MouseEnter;
				ClientControl.MouseLeave += ClientControl_MouseLeave;
				ClientControl.MouseMove += ClientControl_MouseMove;
				ClientControl.MouseUp += ClientControl_MouseUp;
				ClientControl.MouseDown += ClientControl_MouseDown;
				UnitWatch.UnitSystem = ClientControl_.UnitSystem;
			}else
				UnitWatch.UnitSystem = UnitSystem.Default;
		}
	}



	/// <summary>
	/// Order of the returned toolbar items: leveling, channel selector, range spreader.
	/// </summary>
	public override ToolStripItem[] ToolStripBarItems (IconSize ImageSize) => new [] {
		ToolStripBarItem_Leveling (ImageSize), ToolStripBarItem_ColorsRGB (ImageSize), ToolStripBarItem_ColorRange (ImageSize)};



	/// <summary>
	/// Frames_ keeps the raw array so frame events can be unhooked from exactly the array they were
	/// hooked on.
	/// </summary>
	public override ArrayReadOnlyScalar<BitmapRegionSelector> Frames {
		get => base.Frames;
		set {
			// Null is normalized to an empty array so later Length checks and loops work.
			if (value == null)
				value = new ArrayReadOnlyScalar<BitmapRegionSelector> (System.Array.Empty<BitmapRegionSelector> ());
			// Reassigning the same underlying array returns early and avoids unhooking and
			// rehooking events.
			if ((Frames_ != null) && Frames_ == ~value)
				return;
			Frames_Disconnect ();
			Frames_ = ~value;
			Frames_Connect ();
			base.Frames = value;
		}
	}

	/// <summary>
	/// Only rectangular region selectors are offered for this tool.
	/// </summary>
	public override ArrayReadOnlyScalar<BitmapRegionSelector.RegionTypes> FramesRegionTypesAvailable =>
		(ArrayReadOnlyScalar<BitmapRegionSelector.RegionTypes>) new[] { BitmapRegionSelector.RegionTypes.Rectangle };



	/// <summary>
	/// Builds the drop-down for the toolbar item named by sender.Name. Any trailing separator is
	/// trimmed before returning, and unknown senders yield an empty array.
	/// </summary>
	public override ToolStripItem[] ContextMenuStripItems (ToolStripItem sender) {
		var iconSize = ToolStripMenuItemIconSize;
		var l = new List<ToolStripItem> ();
		switch (sender.Name) {
			#region ColorRange
			case txt_ToolStripBarItem_ColorRange: {
				// Every ColorRange entry needs an attached ImageControl; without one the menu
				// stays empty.
				if (ClientControl_ != null) {
					// The delete entry appears only while a range is active.
					if (ClientControl_.ColorRange != null) {
						l.Add (BaseControl.ToolStripMenuItemNew (
							Resources.Icons.PreDef.ColorConeRGB.ToBitmap (iconSize).TransformSaturation (0).Overlay (Resources.Icons.PreDef.DeleteRed.ToBitmap (iconSize)),
							"Delete color channel scaling",
							(sss,eee) => ClientControl_.ColorRange = null
							));
					}
					l.Add (BaseControl.ToolStripMenuItemNew (
						Resources.Icons.PreDef.ColorConeRGB.ToBitmap (iconSize),
						"Color channel scaling dialog",
						(sss,eee) => {
							// The shared dialog is loaded from the control's current state before
							// showing. OK applies its range and, unless it is the full range,
							// records it in history. No, from the reset button, removes the range;
							// other results leave things as they were.
							var dlg = ColorRangeDialog;
							dlg.CopyFrom (ClientControl_);
							switch (dlg.ShowDialog ()) {
								case DialogResult.OK:
									ClientControl_.ColorRange = dlg.ColorRange;
									if ((!dlg.ColorRange.IsFullRange))
										ColorRange_History.Add (dlg.ColorRange);
									break;
								case DialogResult.No:
									ClientControl_.ColorRange = null;
									break;
							}
						}));
					// The frame-based and image-wide entries need image data to compute
					// statistics.
					if (BitmapManaged != null) {
						// Prefers a selected frame; when nothing is selected and exactly one frame
						// exists, that frame is used.
						var SelectedFrame = Frames.First (brsx => brsx.IsSelected ());
						if (SelectedFrame == null && Frames.Length == 1)
							SelectedFrame = Frames [0];
						if (SelectedFrame != null) {
							l.Add (BaseControl.ToolStripMenuItemNew (
								SelectedFrame.Shape.ToIcon ().ToBitmap (iconSize).Overlay (Resources.Icons.PreDef.RangeMaximize.ToBitmap (iconSize)),
								"Scale color channels to " + (SelectedFrame.IsSelected () ? "selected " : "") + "frame range",
								(sss,eee) => AssignColorRange (SelectedFrame)));
						}
						// Toggles auto mode; the icon shows a check mark while it is on.
						l.Add (BaseControl.ToolStripMenuItemNew (
							(AutoSelectedFrame ? Resources.Icons.PreDef.OKGraySmall : Resources.Icons.PreDef.EmptyIcon).ToBitmap (iconSize),
							"Auto scale color channels to range of selected frame",
							(sss,eee) => AutoSelectedFrame = !AutoSelectedFrame));
						// The union entry is offered only with more than one frame and when the
						// chosen frame is not the first one.
						if (Frames.Length > 1 && SelectedFrame != Frames [0]) {
							l.Add (BaseControl.ToolStripMenuItemNew (
								Resources.Icons.PreDef.Frames.ToBitmap (iconSize).Overlay (Resources.Icons.PreDef.RangeMaximize.ToBitmap (iconSize)),
								"Scale color channels to union of frames",
								(sss,eee) => {
									// The bounding envelope of all frames limits the scan. The
									// predicate then counts a pixel only if at least one frame
									// contains it, so pixels between separate frames are left out.
									var Envelope = RectangleF.Empty;
									(~Frames).Iterate (brsx => Envelope = brsx.Frame.ToEnvelope (Envelope));
									var stat = BitmapManaged.Bitmap64.Statistics (
										Envelope.ToRectangle (),
										(ixx, iyx) => {
											var pt = new PointF (ixx, iyx);
											for (int i = 0; i < Frames.Length; i++) {
												if (Frames [i].InSelector (pt))
													return true;
											}
											return false;
										});
									// Each channel's range is the min and max found in the union;
									// the range is also pushed into the shared dialog so it opens
									// with these values.
									var CFull = (double) Color64.ColorChannelMax;
									var crng = new ColorRange {
										RangeR = new RangeScalar (stat [ColorChannel.R].Min, stat [ColorChannel.R].Max)
										,
										RangeG = new RangeScalar (stat [ColorChannel.G].Min, stat [ColorChannel.G].Max)
										,
										RangeB = new RangeScalar (stat [ColorChannel.B].Min, stat [ColorChannel.B].Max)
									};
									ColorRangeDialog.ColorRange = crng;
									ClientControl_.ColorRange = crng;
									// A full range means no scaling, so it is not kept in history.
									if ((!crng.IsFullRange))
										ColorRange_History.Add (crng);
								}));
						}
						l.Add (BaseControl.ToolStripMenuItemNew (
							Resources.Icons.PreDef.ColorConeRGB.ToBitmap (iconSize).TransformSaturation (0.5f).Overlay (Resources.Icons.PreDef.RangeMaximize.ToBitmap (iconSize)),
							"Scale color channels to image range",
							(sss,eee) => AssignColorRangeFullImage ()));
					}
					// Burning the scaling into the pixels and its separator require a non-empty
					// bitmap.
					if (BitmapManaged.IsNotNullOrEmpty ()) {
						l.Add (new ToolStripSeparator ());
						l.Add (BaseControl.ToolStripMenuItemNew (
							this.BitmapManaged.BitmapUserSize (iconSize.ToSize ()).Overlay (Resources.Icons.PreDef.ColorBlocksRGBYW.ToBitmap (iconSize), 0.5f, ContentAlignment.BottomLeft),
							"Apply scaling to image data",
							(sss,eee) => {
								try {
									// The matrix in use is burned into a copy of the pixels. The
									// view settings are reset before the copy goes back, so the
									// scaling is not applied twice on screen.
									var ColorMap = new BitmapColorMapFromColorMatrix (new BitmapColorMatrix { ColorMatrix = ClientControl_.ColorMatrixUsed });
									var ImgNew = BitmapManaged.CloneSmart ();
									ColorMap.Map (ImgNew, true);
									// The range is captured first because AssignColorRangeFull
									// sets it to null before the status message is built.
									var colRng = ClientControl_.ColorRange;
									AssignColorRangeFull ();
									BitmapManaged.CopyFrom (ImgNew);
									ProgressStatusRequest ("Image color range = " + colRng.ToString (ClientControl_.UnitSystem) + " spread to full range.");
								} catch (Exception exc) {
									ExceptionRequest (GetType ().Name + ".ContextMenuStripItems: Exception rescaling image.", exc);
								}
							}, false, !ClientControl_.ColorRange.IsEmptyOrFullRange ()));
					}
					l.Add (new ToolStripSeparator ());
					// Recent ranges are shown by their text in the default unit system; a pick is
					// matched back by that text and added again so it moves to the history's
					// newest slot.
					if (ColorRange_History.Length > 0) {
						l.Add (BaseControl.ToolStripMenuItemNew_NameSelector (
							"Recently used color channel scaling",
							ColorRange_History.Objects.Convert<ColorRange,string> (crx => crx.ToString (UnitSystem.Default)),
							string.Empty,
							(ss,ee) => {
								var Name = (ss as ToolStripItem).Text;
								var CRng = ColorRange_History.Objects.First (crx => crx.ToString (UnitSystem.Default) == Name);
								ClientControl_.ColorRange = CRng;
								ColorRange_History.Add (CRng);
							}));
					}
					l.Add (new ToolStripSeparator ());
					l.Add (BaseControl.ToolStripMenuItemNew (Resources.Icons.PreDef.DocDouble.ToBitmap (ToolStripMenuItemIconSize),
						"Copy scaling", (s,e) => {
							// The range is placed under its type's full name as serialized bytes;
							// Paste looks for the same format name and deserializes it.
							Clipboard.SetData (typeof (ColorRange).FullName, RecurSerializable.SerializeToMem (ClientControl_.ColorRange));
							ProgressStatusRequest ("Clipboard copy: Color range = " + ClientControl_.ColorRange.ToString (ClientControl_.UnitSystem) + " .");
						},
						false, ClientControl_.ColorRange != null));
					l.Add (BaseControl.ToolStripMenuItemNew (Resources.Icons.PreDef.Paste.ToBitmap (ToolStripMenuItemIconSize),
						"Paste scaling", (s,e) => {
							try {
								// Clipboard data that is missing, not a byte array or not a
								// ColorRange is ignored or reported; it is never applied.
								if (Clipboard.ContainsData (typeof (ColorRange).FullName)) {
									if (Clipboard.GetData (typeof (ColorRange).FullName) is byte[] byte_cliprange) {
										if (RecurSerializable.DeserializeFromMem (byte_cliprange) is ColorRange crng) {
											ClientControl_.ColorRange = crng;
											ColorRange_History.Add (crng);
										} else
											ExceptionRequest ("Unable to read clipboard data as color range.");
									}
								}
							} catch (Exception exc) {
								ExceptionRequest ("Exception copying color range from clipboard.", exc);
							}
						},
						false, Clipboard.ContainsData (typeof (ColorRange).FullName)));
				}
				break;
			}
			#endregion ColorRange
			#region Leveling
			// The lock/unlock entry exists only while leveling is active or locked.
			case txt_ToolStripBarItem_Leveling: {
				if (ClientControl_ != null && (IsLeveling || IsFrozenLeveling)) {
					var ColorMatrixUsed = ClientControl_.ColorMatrixUsed;   // Cannot be moved inside lambda due to continuation flags (otherwise colormatrix gets copied by reference).
					// Captured so the label, icon and action all use the state at the time the
					// menu was built.
					var IsFrozenLeveling = this.IsFrozenLeveling;
					l.Add (BaseControl.ToolStripMenuItemNew (
						(IsFrozenLeveling ? Resources.Icons.PreDef.LockUnlocked : Resources.Icons.PreDef.Lock).ToBitmap (iconSize),
						IsFrozenLeveling ? "Unlock color channel scaling" : "Lock color channel scaling",
						(sss,eee) => {
							// Unlocking resets brightness and contrast. Locking ends interactive
							// leveling and keeps the current matrix as the control's base matrix
							// with the range removed.
							if (IsFrozenLeveling)
								ResetLevelingColorMatrixBase ();
							else {
								IsLeveling = false;
								this.IsFrozenLeveling = true;
								ClientControl_.ColorRange = null;
								ClientControl_.ColorMatrixBase = ColorMatrixUsed;
							}
						}));
				}
				break;
			}
			#endregion Leveling
			default:
				break;
		}
		// A separator at the end would be left dangling by the conditional entries above.
		if (l.Count > 0 && l [l.Count - 1] is ToolStripSeparator)
			l.RemoveAt (l.Count - 1);
		return l.ToArray ();
	}




	/// <summary> Stops image tracking. Have to prevent GUI invalidation, when image control gets updated by ImageConnectionPool. </summary>
	public bool Pause {
		// Paused means the synchronizer is disabled, so frame changes no longer trigger range
		// updates.
		get => !es_AssignColorRangeSelectedFrame.Enabled;
		set => es_AssignColorRangeSelectedFrame.Enabled = !value;
	}
	/// <summary>
	/// Pause changes are reported through the synchronizer's own EnabledChanged event.
	/// </summary>
	public event EventHandler PauseChanged {
		add => es_AssignColorRangeSelectedFrame.EnabledChanged += value;
		remove => es_AssignColorRangeSelectedFrame.EnabledChanged -= value;
	}




	/// <summary>
	/// Detaches frame events, disposes the unit watcher and shuts down the synchronizer. The
	/// disposed flag makes repeated calls, including the one from the finalizer, return at once.
	/// </summary>
	void IDisposable.Dispose () {
		if (disposed) return;
		disposed = true;
		Frames_Disconnect ();
		UnitWatch?.Dispose ();
		if (es_AssignColorRangeSelectedFrame != null) {
			es_AssignColorRangeSelectedFrame.Enabled = false;
			es_AssignColorRangeSelectedFrame.Dispose ();
			es_AssignColorRangeSelectedFrame = null;
		}
		GC.SuppressFinalize (this);
	}


	/// <summary>
	/// Shared cursor shown while a leveling drag is in progress.
	/// </summary>
	static Cursor CursorLeveling = Resources.Icons.PreDef.CursorLeveling.ToCursor ();




	/// <summary>
	/// Icon for the channel selector reflecting channels, gray and invert; it reads ClientControl_
	/// without a null check.
	/// </summary>
	Image ImageToolStripBar_ColorsRGB (IconSize ImageSize) => ClientControl_.ColorChannels.ToBitmap (ImageSize, ClientControl_.Gray, ClientControl_.Invert);

	/// <summary>
	/// Base cone icon, overlaid with the range marker whenever any range object is set.
	/// </summary>
	Image ImageToolStripBar_ColorRange (IconSize ImageSize) {
		var img = Resources.Icons.PreDef.ColorConeRGB.ToBitmap (ImageSize);
		if (ClientControl_ != null && ClientControl_.ColorRange != null) {
			img = img.Overlay (Resources.Icons.PreDef.RangeMaximize.ToBitmap (ImageSize)); // Equal, empty, or full range is treated equal
		}
		return img;
	}

	/// <summary>
	/// Checking the item turns leveling on and unchecking turns it off. Clicking while leveling
	/// resets brightness and contrast to neutral. The second icon gets a lock overlay while the
	/// leveling is frozen.
	/// </summary>
	public ToolStripMenuItem ToolStripBarItem_Leveling (IconSize ImageSize) {
		var mi = new ToolStripSelectorItem {
			ToolTipText = "Color leveling\nSelect, then click and draw image to change brightness and contrast."
			+ "\nPress Shift key to decelerate speed of change.\n\nTool does NOT change the bitmap itself, only the screen view. To change bitmap use Color translation tool.",
			Name = txt_ToolStripBarItem_Leveling
		};
		Action UpdateIcon = () => mi.Images (
				Resources.Icons.PreDef.Leveling.ToBitmap (ImageSize),
				Resources.Icons.PreDef.LevelingOff.ToBitmap (ImageSize).Overlay (
					(IsFrozenLeveling ? Resources.Icons.PreDef.Lock : Resources.Icons.PreDef.EmptyIcon).ToBitmap (ImageSize), 0.75f, ContentAlignment.BottomLeft)
			);
		UpdateIcon ();
		// Keeps IsLeveling in step with the check state, refreshing the lock overlay too.
		mi.CheckedChanged += (ss, ee) => {
			IsLeveling = mi.Checked;
			UpdateIcon ();
		};
		mi.Click += (ss, ee) => {
			if (IsLeveling)
				ResetLevelingColorMatrixBase ();
		};
		// Synchronize informally ...
		EventHandler AutoSelectedFrameChanged = (ss, ee) => {
			// Turning on auto frame mode unchecks leveling, which in turn sets IsLeveling to
			// false.
			if (AutoSelectedFrame) mi.Checked = false;
		};
		this.AutoSelectedFrameChanged += AutoSelectedFrameChanged;
		EventHandler IsLevelingChanged = (ss, ee) => {
			if (!IsLeveling) mi.Checked = false;
		};
		this.IsLevelingChanged += IsLevelingChanged;
		EventHandler IsFrozenLevelingChanged = (ss, ee) => {
			UpdateIcon ();
		};
		this.IsFrozenLevelingChanged += IsFrozenLevelingChanged;
		// Detaches the tool's handlers when the item is disposed so the tool does not keep
		// updating a dead item.
		mi.Disposed += (ss, ee) => {
			this.AutoSelectedFrameChanged -= AutoSelectedFrameChanged;
			this.IsLevelingChanged -= IsLevelingChanged;
		};
		return mi;
	}

	/// <summary>
	/// Offers seven channel combinations, all three channels down to single channels and pairs,
	/// with RGB preselected. The drop-down is refreshed before opening.
	/// </summary>
	public ToolStripMenuItem ToolStripBarItem_ColorsRGB (IconSize ImageSize) {
		var Unit_Percent = Unit.None["%"].Clone () as IUnitCast;
		var mi = new ToolStripPropertySelector<ColorsRGB> (ToolStripPropertySelectorExtensions.ToolStripPropertySelectorData (
			new[] { ColorsRGB.RGB, ColorsRGB.Rxx, ColorsRGB.xGx, ColorsRGB.xxB, ColorsRGB.RGx, ColorsRGB.RxB, ColorsRGB.xGB },
			ColorsRGB.RGB, ImageSize)) {
			Name = txt_ToolStripBarItem_ColorsRGB,
			ToolTipText = "Color channel selector\nSelect viewed color channels of the image - color selection, inverting and graying." + "\nTool does NOT change the bitmap itself, only the screen view. To change bitmap use Color translation tool.",
			CheckedEnablesDropDownItems = false, // when image is gray, cannot choose another colorRGB
			UpdateBeforeOpening = true,
			UpdateTopLevelImageOnSelection = false
		};
		// Selecting a combination writes it to the control and refreshes both item images.
		mi.Assign += colx => {
			ClientControl_.ColorChannels = colx;
			mi.Images (ImageToolStripBar_ColorsRGB (ImageSize), ImageToolStripBar_ColorsRGB (ImageSize));
			return true;
		};
		// Called once right away to set the initial icon and then on every relayed change of
		// channels, range, gray or invert.
		EventHandler ColorChannelsChanged = (ss, ee) => {
			if (ClientControl_ != null) {
				mi.PropObjSelected = ClientControl_.ColorChannels;
				mi.Images (ImageToolStripBar_ColorsRGB (ImageSize), ImageToolStripBar_ColorsRGB (ImageSize));
			}
		};
		ColorChannelsChanged (this, EventArgs.Empty); // update icon
		ClientControlColorRGBChanged += ColorChannelsChanged;
		mi.Disposed += (ss, ee) => ClientControlColorRGBChanged -= ColorChannelsChanged;
		// Appends Gray, Invert and Normal view entries each time the drop-down opens; the check
		// icons reflect the control's state at that moment.
		mi.DropDownOpening += (s,e) => {
			var cll = (s as ToolStripMenuItem).DropDownItems;
			if (ClientControl_ != null) {
				cll.SeparatorAdd ();
				cll.Add (BaseControl.ToolStripMenuItemNew (
					(ClientControl_.Gray ? Resources.Icons.PreDef.OKGraySmall : Resources.Icons.PreDef.EmptyIcon).ToBitmap (ImageSize),
					"Gray",
					(sss,eee) => {
						ClientControl_.Gray = !ClientControl_.Gray;
						mi.Images (ImageToolStripBar_ColorsRGB (ImageSize), ImageToolStripBar_ColorsRGB (ImageSize));
					}));
				cll.Add (BaseControl.ToolStripMenuItemNew (
					(ClientControl_.Invert ? Resources.Icons.PreDef.OKGraySmall : Resources.Icons.PreDef.EmptyIcon).ToBitmap (ImageSize),
					"Invert",
					(sss,eee) => {
						ClientControl_.Invert = !ClientControl_.Invert;
						mi.Images (ImageToolStripBar_ColorsRGB (ImageSize), ImageToolStripBar_ColorsRGB (ImageSize));
					}));
				cll.SeparatorAdd ();
				// Normal view clears leveling and restores plain RGB without gray, invert, base
				// matrix or range. Its trailing condition is true only when invert, gray or a
				// channel subset is active.
				cll.Add (BaseControl.ToolStripMenuItemNew (
					Resources.Icons.PreDef.Undo.ToBitmap (ImageSize),
					"Normal view",
					(sss,eee) => {
						ResetLevelingColorMatrixBase ();
						AssignColorRangeFull ();
						mi.Images (ImageToolStripBar_ColorsRGB (ImageSize), ImageToolStripBar_ColorsRGB (ImageSize));
					}, false, ClientControl_.Invert || ClientControl_.Gray || ClientControl_.ColorChannels != ColorsRGB.RGB));
			}
		};
		return mi;
	}

	/// <summary>
	/// Clicking toggles the range: an active range is removed, otherwise a range is computed. The
	/// tooltip lists the current per-channel ranges.
	/// </summary>
	public ToolStripMenuItem ToolStripBarItem_ColorRange (IconSize ImageSize) {
		var mi_ColorRange = BaseControl.ToolStripMenuItemNew (ImageToolStripBar_ColorRange (ImageSize), string.Empty);
		mi_ColorRange.Name = txt_ToolStripBarItem_ColorRange;
		// Builds the tooltip from visible channels and the current color channel unit. Each
		// channel part has the unit's short name stripped, and one short name is appended at the
		// end, or "none" when no channel is shown. Without a range it reads "full color range".
		EventHandler ToolTipChanged = (ss, ee) => {
			var crw = ClientControl_ != null ? ClientControl_.ColorChannels : ColorsRGB.RGB;
			var crng = ClientControl_ != null ? ClientControl_.ColorRange : null;
			var Unit = (ClientControl_ != null ? ClientControl_.UnitSystem : UnitSystem.Default) [UnitId.ColorChannel].Standard;
			mi_ColorRange.ToolTipText = "Color range spreader\nSelects range of the viewed color channels of the image."
			 + "\nTool does NOT change the bitmap itself, only the screen view. To change bitmap use Color translation tool."
			 + "\n\nSelected: " + (crng != null ?
				(("R=" + crng.RangeR.ToString (Unit) + " ").If (crw.Contains (ColorChannel.R))
				+ ("G=" + crng.RangeG.ToString (Unit) + " ").If (crw.Contains (ColorChannel.G))
				+ ("B=" + crng.RangeB.ToString (Unit) + " ").If (crw.Contains (ColorChannel.B))
				).Replace (Unit.ShortName, string.Empty)
				+ (crw.ToColorChannels ().Length != 0 ? Unit.ShortName : "none")
				: "full color range");
		};
		// Called once to set the initial icon and tooltip, then on each range change; unit changes
		// refresh only the tooltip.
		EventHandler ColorRangeChanged = (ss, ee) => {
			mi_ColorRange.Image = ImageToolStripBar_ColorRange (ImageSize);
			ToolTipChanged (ss, ee);
		};
		ColorRangeChanged (this, EventArgs.Empty); // update icon and tooltip
		ClientControlColorRangeChanged += ColorRangeChanged;
		UnitWatch.UnitsWatchedChanged += ToolTipChanged;
		UnitWatch.UnitsWatchedStandardChanged += ToolTipChanged;
		mi_ColorRange.Disposed += (ss, ee) => {
			ClientControlColorRangeChanged -= ColorRangeChanged;
			UnitWatch.UnitsWatchedChanged -= ToolTipChanged;
			UnitWatch.UnitsWatchedStandardChanged -= ToolTipChanged;
		};
		// The drop-down is emptied on opening; the range entries come from the separate context
		// menu.
		mi_ColorRange.DropDownOpening += (s,e) => {
			var cll = (s as ToolStripMenuItem).DropDownItems;
			cll.Clear ();
		};
		// Any click turns auto mode off first. With a range present the click only removes it.
		// Otherwise leveling is stopped and a range is computed from the selected frame, else the
		// single non-empty frame, else the whole image.
		mi_ColorRange.Click += (s,e) => {
			if (ClientControl_ != null) {
				var HadColorRange = ClientControl_.ColorRange != null;
				AutoSelectedFrame = false;
				if (HadColorRange) {
					ClientControl_.ColorRange = null;
					return;
				}
				if (BitmapManaged.IsNullOrEmpty ())
					return;
				IsLeveling = false;
				var SelFrame = Frames.First (brsx => brsx.IsSelected ());
				if (SelFrame == null && (~Frames).Count (brsx => !brsx.IsNullOrEmpty ()) == 1)
					SelFrame = Frames.First (brsx => !brsx.IsNullOrEmpty ());
				if (SelFrame != null) AssignColorRange (SelFrame);
				else AssignColorRangeFullImage ();
			 }
		};
		return mi_ColorRange;
	}

	/// <summary>
	/// Turning leveling on clears auto mode, the base matrix and the range so dragging starts from
	/// the unmodified view. Turning it off also unfreezes. Every change resets brightness and
	/// contrast to neutral.
	/// </summary>
	public bool IsLeveling {
		get => IsLeveling_;
		set {
			if (IsLeveling_ == value) return;
			IsLeveling_ = value;
			if (IsLeveling_) {
				AutoSelectedFrame = false;
				if (ClientControl_ != null) {
					ClientControl_.ColorMatrixBase = null;
					ClientControl_.ColorRange = null;
				}
			} else
				IsFrozenLeveling = false;
			ResetLevelingColorMatrixBase ();
			IsLevelingChanged?.Invoke (this, EventArgs.Empty);
		}
	}
	public event EventHandler IsLevelingChanged;

	/// <summary>
	/// Only raises the change event when the value differs.
	/// </summary>
	public bool IsFrozenLeveling {
		get => IsFrozenLeveling_;
		set {
			if (IsFrozenLeveling_ == value) return;
			IsFrozenLeveling_ = value;
			IsFrozenLevelingChanged?.Invoke (this, EventArgs.Empty);
		}
	}
	public event EventHandler IsFrozenLevelingChanged;

	/// <summary>
	/// The synchronizer is enabled only while auto mode is on. Enabling hooks frame events and
	/// invalidates at once, so the range follows the current selection without waiting for a frame
	/// edit. Disabling restores the full normal view.
	/// </summary>
	public bool AutoSelectedFrame {
		get => AutoSelectedFrame_;
		set {
			if (AutoSelectedFrame_ == value) return;
			AutoSelectedFrame_ = value;
			es_AssignColorRangeSelectedFrame.Enabled = value;
			if (AutoSelectedFrame_) {
				Frames_Connect ();
				es_AssignColorRangeSelectedFrame.Invalidate ();
			} else {
				Frames_Disconnect ();
				AssignColorRangeFull ();
			}
			AutoSelectedFrameChanged?.Invoke (this, EventArgs.Empty);
		}
	}
	public event EventHandler AutoSelectedFrameChanged;


	/// <summary>
	/// Hooks shape, frame and drag-permission changes of every frame, but only while auto mode is
	/// on.
	/// </summary>
	void Frames_Connect () {
		if (Frames_ != null && AutoSelectedFrame) {
			for (int i = 0; i < Frames_.Length; i++) {
				Frames_ [i].ShapeChanged += Frames_SomethingChanged;
				Frames_ [i].FrameChanged += Frames_SomethingChanged;
				Frames_ [i].FrameDraggingAllowedChanged += Frames_SomethingChanged;
			}
		}
	}
	/// <summary>
	/// Counterpart of Frames_Connect with the same condition; frames hooked under auto mode must be
	/// unhooked while it is still on.
	/// </summary>
	void Frames_Disconnect () {
		if (Frames_ != null && AutoSelectedFrame) {
			for (int i = 0; i < Frames_.Length; i++) {
				Frames_ [i].ShapeChanged -= Frames_SomethingChanged;
				Frames_ [i].FrameChanged -= Frames_SomethingChanged;
				Frames_ [i].FrameDraggingAllowedChanged -= Frames_SomethingChanged;
			}
		}
	}

	/// <summary>
	/// Computes per-channel min/max inside the given frame and applies it as the control's range.
	/// Empty statistics and a full range both clear the range instead. Errors are reported, not
	/// thrown.
	/// </summary>
	void AssignColorRange (BitmapRegionSelector SelectedFrame) {
		try {
			if (BitmapManaged.IsNotNullOrEmpty () && SelectedFrame != null) {
				ArrayOfAnyType<ColorChannel, Numerics.ArrayStatistics> stat = null;
				// Rectangles use the plain rectangle statistics. Other shapes scan the bounding
				// rectangle and test each pixel against the frame captured once before the scan.
				if (SelectedFrame.Shape.IsRectangular ()) // Optimized
					stat = BitmapManaged.Bitmap64.Statistics (SelectedFrame.Frame.ToRectangle ());
				else {
					var SelectedFrame_Frame = SelectedFrame.Frame;
					stat = BitmapManaged.Bitmap64.Statistics (SelectedFrame_Frame.ToRectangle (), (ixx, iyx) => SelectedFrame.InSelector (new PointF (ixx, iyx), SelectedFrame_Frame));
				}
				var CFull = (double) Color64.ColorChannelMax;
				// The red channel's sample count stands for all three channels; zero means the
				// frame covered no pixels.
				int cnt = stat [ColorChannel.R].Length;
				var min_max = new ColorRange {
					RangeR = (cnt <= 0) ? RangeScalar.Null : new RangeScalar (stat [ColorChannel.R].Min, stat [ColorChannel.R].Max),
					RangeG = (cnt <= 0) ? RangeScalar.Null : new RangeScalar (stat [ColorChannel.G].Min, stat [ColorChannel.G].Max),
					RangeB = (cnt <= 0) ? RangeScalar.Null : new RangeScalar (stat [ColorChannel.B].Min, stat [ColorChannel.B].Max)
				};
				if (cnt == 0) {
					ClientControl_.ColorRange = null;
					ProgressStatusRequest ("Frame's color statistics is empty, full range assigned.");
					return;
				}
				// The shared dialog is updated even when the range is full, so it opens with the
				// last computed values.
				ColorRangeDialog.ColorRange = min_max;
				if (min_max.IsFullRange) {
					ClientControl_.ColorRange = null;
					ProgressStatusRequest ("Frame's color spread range is full range.");
				} else {
					ClientControl_.ColorRange = min_max;
					ColorRange_History.Add (min_max);
					var Unit = ClientControl_ != null ? ClientControl_.UnitSystem : UnitSystem.Default;
				}
			}
		} catch (Exception exc) {
			ExceptionRequest ("BitmapManagedTool_ColorsRGB.AssignColorRangeSelectedFrame: Exception updating color range.", exc);
		}
	}

	/// <summary>
	/// Like AssignColorRange but over the whole bitmap, with a status message giving the resulting
	/// range.
	/// </summary>
	void AssignColorRangeFullImage () {
		var stat = BitmapManaged.Bitmap64.Statistics (BitmapManaged.Size.ToRectangle ());
		var CFull = (double) Color64.ColorChannelMax;
		var min_max = new ColorRange {
			RangeR = new RangeScalar (stat [ColorChannel.R].Min, stat [ColorChannel.R].Max),
			RangeG = new RangeScalar (stat [ColorChannel.G].Min, stat [ColorChannel.G].Max),
			RangeB = new RangeScalar (stat [ColorChannel.B].Min, stat [ColorChannel.B].Max)
		};
		ColorRangeDialog.ColorRange = min_max;
		if (min_max.IsFullRange) {
			ClientControl_.ColorRange = null;
			ProgressStatusRequest ("Full image color spread range is full range.");
		} else {
			ClientControl_.ColorRange = min_max;
			ColorRange_History.Add (min_max);
			var Unit = ClientControl_ != null ? ClientControl_.UnitSystem : UnitSystem.Default;
			ProgressStatusRequest ("Full image color spread range = " + min_max.ToString (Unit) + " .");
		}
	}

	/// <summary>
	/// Restores the unmodified view: all channels, no gray, no invert, no base matrix and no range.
	/// </summary>
	void AssignColorRangeFull () {
		ClientControl_.Invert = false;
		ClientControl_.Gray = false;
		ClientControl_.ColorChannels = ColorsRGB.RGB;
		ClientControl_.ColorMatrixBase = null;
		ClientControl_.ColorRange = null;
	}

	/// <summary>
	/// Sets brightness to 0 and contrast to 1, then writes the matching identity scaling as the
	/// base matrix.
	/// </summary>
	void ResetLevelingColorMatrixBase () {
		LevelingBrightness = 0;
		LevelingContrast = 1;
		AssignLevelingColorMatrixBase (0, 0);
	}

	/// <summary>
	/// Adds the deltas to the stored values, clamps them and rebuilds the base matrix. For example,
	/// contrast 0.9 plus 0.2 clamps to 1, and brightness -0.95 minus 0.1 clamps to -1.
	/// </summary>
	void AssignLevelingColorMatrixBase (float dContrast, float dBrightness) {
		LevelingBrightness = (LevelingBrightness + dBrightness).Max (-1).Min (1);
		LevelingContrast = (LevelingContrast + dContrast).Max (0).Min (1);
		ClientControl_.ColorMatrixBase = ColorMatrixFromBrightnessContrast (LevelingContrast, LevelingBrightness);
	}

	public override string ToString () {
		if (ClientControl_ == null) return base.ToString () + ".ClientControl = null";
		else return base.ToString () + ".Colors = " + ClientControl_.ColorChannels.ToString () + ".Invert = " + ClientControl_.Invert.ToString () + ".Gray = " + ClientControl_.Gray.ToString ();
	}


	/// <summary>
	/// The right button is left to the context menu. A left press while leveling starts a drag from
	/// the current screen position and shows the leveling cursor.
	/// </summary>
	void ClientControl_MouseDown (object sender, MouseEventArgs e) {
		if (Lock || Hide || e.Button == MouseButtons.Right) return;
		if (IsLeveling) {
			LevelingMousePosition = Control.MousePosition;
			LevelingActive = true;
			ClientControl.Cursor = CursorLeveling;
		}
	}
	/// <summary>
	/// Any non-right release ends the drag and restores the default cursor.
	/// </summary>
	void ClientControl_MouseUp (object sender, MouseEventArgs e) {
		if (Lock || Hide || e.Button == MouseButtons.Right) return;
		LevelingMousePosition = Point.Empty;
		LevelingActive = false;
		ClientControl.Cursor = Cursors.Default;
	}
	/// <summary>
	/// Horizontal motion changes contrast and vertical motion changes brightness, relative to the
	/// control size. On a 500x500 control a 50-pixel move right adds 0.1 contrast, and a 25-pixel
	/// move down adds 25*2/500 = 0.1 brightness. Holding Shift cuts both to a fifth.
	/// </summary>
	void ClientControl_MouseMove (object sender, MouseEventArgs e) {
		if (Lock || Hide) return;
		if (IsLeveling && LevelingActive) {
			var mposNew = Control.MousePosition;
			// Working with deltas of successive screen positions keeps the change independent of
			// where the drag began.
			var mposDlta = mposNew.Subtract (LevelingMousePosition);
			LevelingMousePosition = mposNew;
			var ClientSize = ClientControl_.Size;
			var DampFactor = ((Control.ModifierKeys == Keys.Shift) ? 0.2f : 1f) * LevelingFactor;
			AssignLevelingColorMatrixBase (
				mposDlta.X * DampFactor / ClientSize.Width, mposDlta.Y * DampFactor * 2 / ClientSize.Height); // factor 2 works better for brightness
		}
	}
	/// <summary>
	/// Leaving the control cancels any drag, so a release outside it cannot leave leveling stuck in
	/// the active state.
	/// </summary>
	void ClientControl_MouseLeave (object sender, EventArgs e) {
		if (Lock || Hide) return;
		LevelingMousePosition = Point.Empty;
		LevelingActive = false;
		ClientControl.Cursor = Cursors.Default;
	}
	/// <summary>
	/// Entering also starts from a clean state, with no drag in progress.
	/// </summary>
	void ClientControl_MouseEnter (object sender, EventArgs e) {
		if (Lock || Hide) return;
		LevelingMousePosition = Point.Empty;
		LevelingActive = false;
		ClientControl.Cursor = Cursors.Default;
	}


	/// <summary>
	/// Internal relays through which toolbar items learn of control changes without subscribing to
	/// the control themselves, so items survive a change of client control.
	/// </summary>
	event EventHandler ClientControlColorRGBChanged;
	event EventHandler ClientControlColorRangeChanged;
	void ClientControl_ColorChannelsChanged (object sender, EventArgs e) {
		ClientControlColorRGBChanged?.Invoke (sender, e);
	}
	/// <summary>
	/// A range change affects both the channel icon and the range icon and tooltip, so both relays
	/// fire.
	/// </summary>
	void ClientControl_ColorRangeChanged (object sender, EventArgs e) {
		ClientControlColorRGBChanged?.Invoke (sender, e);
		ClientControlColorRangeChanged?.Invoke (sender, e);
	}
	void ClientControl_GrayChanged (object sender, EventArgs e) {
		ClientControlColorRGBChanged?.Invoke (sender, e);
	}
	void ClientControl_InvertChanged (object sender, EventArgs e) {
		ClientControlColorRGBChanged?.Invoke (sender, e);
	}
	/// <summary>
	/// Writes a status line describing the matrix now in use. It shows leveling brightness and
	/// contrast as percentages while leveling. For each output channel fed by any of R, G or B it
	/// shows the range from mapping black and white through the matrix. Where the image has its own
	/// channel unit and range, the value in that unit is added.
	/// </summary>
	void ClientControl_ColorMatrixUsedChanged (object sender, EventArgs e) {
		string txt = string.Empty;
		if (IsLeveling) {
			txt += "B=" + LevelingBrightness.ToString ("0 %") + ", "
				+ "C=" + LevelingContrast.ToString ("0 %") + " ";
		}
		var clm = ClientControl_.ColorMatrixUsed;
		var crng = ColorRangeFromColorMatrix (clm);
		// Column c of the first three rows holds how much R, G and B feed output channel c; an
		// all-zero column means that channel is blanked, so it is left out of the text.
		bool r = (clm.Matrix00 != 0 || clm.Matrix10 != 0) || (clm.Matrix20 != 0);
		bool g = (clm.Matrix01 != 0 || clm.Matrix11 != 0) || (clm.Matrix21 != 0);
		bool b = (clm.Matrix02 != 0 || clm.Matrix12 != 0) || (clm.Matrix22 != 0);
		var Unit = ClientControl_.UnitSystem [UnitId.ColorChannel].Standard;
		// Image unit and range are null without image data, and the extra converted values are
		// then skipped.
		var imgUnit = BitmapManaged.IsNotNullOrEmpty () ? BitmapManaged.ImageContext.ImageInfo.UnitId : null;
		var imgRng = BitmapManaged.IsNotNullOrEmpty () ? BitmapManaged.ImageContext.ImageInfo.Range : null;

		IRangeScalar rng;
		IRangeScalar rngImg;
		IUnitId u;
		if (r) {
			rng = crng.RangeR; 
			u = imgUnit?[ColorChannel.R];
			rngImg = imgRng?[ColorChannel.R];
			txt += (txt.Length > 0 ? ", " : string.Empty) + "R=" + RangeScalar.ToStringConverter (rng, Unit);
			// The converted value is added only when the image's unit for this channel differs
			// from the plain color channel unit and a range is known; FromRelativeValue maps the
			// normalized bounds into that range.
			if (!u.SameAs (UnitId.ColorChannel) && rngImg != null)
				txt += " =" + RangeScalar.ToStringConverter(new RangeScalar (rngImg.FromRelativeValue (rng.Min), rngImg.FromRelativeValue (rng.Max)), ClientControl_.UnitSystem[u].Standard);
		}
		if (g) {
			rng = crng.RangeG;
			u = imgUnit?[ColorChannel.G];
			rngImg = imgRng?[ColorChannel.G];
			txt += (txt.Length > 0 ? ", " : string.Empty) + "G=" + RangeScalar.ToStringConverter (rng, Unit);
			if (!u.SameAs (UnitId.ColorChannel) && rngImg != null)
				txt += " =" + RangeScalar.ToStringConverter(new RangeScalar (rngImg.FromRelativeValue (rng.Min), rngImg.FromRelativeValue (rng.Max)), ClientControl_.UnitSystem[u].Standard);
		}
		if (b) {
			rng = crng.RangeB;
			u = imgUnit?[ColorChannel.B];
			rngImg = imgRng?[ColorChannel.B];
			txt += (txt.Length > 0 ? ", " : string.Empty) + "B=" + RangeScalar.ToStringConverter (rng, Unit);
			if (!u.SameAs (UnitId.ColorChannel) && rngImg != null)
				txt += " =" + RangeScalar.ToStringConverter(new RangeScalar (rngImg.FromRelativeValue (rng.Min), rngImg.FromRelativeValue (rng.Max)), ClientControl_.UnitSystem[u].Standard);
		}
		ProgressStatusRequest (txt);
	}

	/// <summary>
	/// Recomputing goes through the synchronizer, whose validation period governs when
	/// AssignColorRange runs.
	/// </summary>
	void Frames_SomethingChanged (object sender, EventArgs e) {
		// Subject to EventSynchronizer!
		es_AssignColorRangeSelectedFrame.Invalidate ();
	}
	/// <summary>
	/// Runs when the synchronizer validates: with auto mode on and frames present, it applies the
	/// selected frame's range. It skips frames that are missing or empty, and reports exceptions
	/// instead of letting them escape the event.
	/// </summary>
	void es_AssignColorRangeSelectedFrame_ValidationEvent (object sender, EventArgs e) {
		try {
			if (AutoSelectedFrame && Frames.Length > 0) {
				var SelectedFrame = Frames.First (brsx => brsx.IsSelected ());
				if (!SelectedFrame.IsNullOrEmpty () && !SelectedFrame.Frame.IsEmpty)
					AssignColorRange (SelectedFrame);
			}
		} catch (Exception exc) {
			ExceptionRequest ("BitmapManagedTool_ColorsRGB.es_AssignColorRangeSelectedFrame_ValidationEvent: Exception updating color range.", exc);
		}
	}





	}

}
