#region Using directives
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Text;
using Basics;
using BasicsWinCtrl;
using System.Runtime;
using BasicsWinCtrlUnsafe;
using System.Windows.Forms.Design;
using System.Security;
#endregion

namespace BasicsWinCtrl
{
	#region Basic image control

	/// <summary>
	/// Image control applicable for main and ancillary windows.
	/// </summary>
	public class ImageAreaControl : BaseControl, ICoordinateTransitionF, IImageHitTest
	{
		#region Constants

		/// <summary>
		/// Lower stretch factor boundary.
		/// </summary>
		public const float StretchFactorMin = 0.1f;

		/// <summary>
		/// Upper stretch factor boundary.
		/// </summary>
		public const float StretchFactorMax = 30;

		#endregion

		#region Internal objects

		private ButtonWinCtrl bt_StretchFactor= null;
		
		private ButtonWinCtrl bt_Left = null;
		private ButtonWinCtrl bt_Right = null;
		private ButtonWinCtrl bt_Up = null;
		private ButtonWinCtrl bt_Down = null;
		private ButtonWinCtrl bt_RotateLeft = null;
		private ButtonWinCtrl bt_RotateRight = null;

		private ToolStripMenuItem tsmi_StretchFactor = null;

		private Image Image_ = null;
		private Image ImageOverlay_ = null;
		private PointF StretchFactorOverlay_ = new PointF(1, 1);
		private CoordinateSystemF CoordinateSystemImage_ = null;
		private CoordinateSystemF CoordinateSystemImageStretched_ = null;
		private CoordinateSystemF CoordinateSystemImageOverlayStretched = null;

		private bool AdjustForResolutionImageVsImageOverlay_ = true;
		
		private float ImageOverlayOpacity_ = 0.5F;
		
		private ColorsRGB ColorChannels_ = ColorsRGB.RGB;
		private bool Gray_ = false;
		private bool Invert_ = false;
		private bool PaintBackground_ = false;
		private ColorMatrix ColorMatrixBase_ = null;
		private ColorMatrix ColorMatrixBaseOverlay_ = null;
		private ColorRange ColorRange_ = null;
		private ImageAttributes ImageAtt = null; 
		private ImageAttributes ImageOverlayAtt = null;
		
		private bool ImageShown_ = true;
		private bool ImageOverlayShown_ = true;
		private bool UseCoordinateSystemImage_ = false;
		private bool CoordinateSystemChangeable_ = true;

		private PointF ImageOverlayTopLeft_ = PointF.Empty;

		/// <summary>
		/// Watched scaling factors of the coordinate system of the image.
		/// </summary>
		public PointF CoordinateSystemImageStretchFactorSystemWatched = new PointF(1, 1);

		/// <summary>
		/// Watched scaling factors of the coordinate system of the image.
		/// </summary>
		public PointF CoordinateSystemImageStretchFactorOriginWatched = new PointF(1, 1);

		private object AccessLock = new object();
		#endregion

		#region Constructor & image data

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ImageAreaControl()
		{
			DoubleBuffered = true;
			Load += new EventHandler(this_Load);
			this.MouseMove += new MouseEventHandler(this_MouseMove);
			// Keeps the stretch factor tool tips of the lazily created button and menu item in
			// step with the current overlay factor.
			StretchFactorOverlayChanged += new EventHandler((s, e) => xxx_StretchFactorOverlay_Update());
			// Builds ImageAtt and ImageOverlayAtt up front so OnPaint never draws with null
			// attributes, even if no appearance property is ever set.
			UpdateColorMatrix();
			ToolTip_Active = false;
			// Assigning null makes the setter substitute a fresh default system, so the control
			// never runs with a null image coordinate system; this also attaches the data-change
			// handler before any paint.
			CoordinateSystemImage = null;
		}

		/// <summary>
		/// Returns image location from location.
		/// </summary>
		/// <param name="pt">Location in pixel size unit.</param>
		public PointF ImagePointFrom(PointF pt)
		{
			return CoordinateSystemImageStretched.FromOrg(pt);
		}

		/// <summary>
		/// Returns location from image location.
		/// </summary>
		/// <param name="pt">Location in unit corresponding to image.</param>
		public PointF ImagePointTo(PointF pt)
		{
			return CoordinateSystemImageStretched.ToOrg(pt);
		}

		/// <summary>
		/// Pixelcolor information class
		/// </summary>
		public new class ImageHitTestInfo : BasicsWinCtrl.ImageHitTestInfo
		{ 
			/// <summary>
			/// Screen location converted to location on overlay image.
			/// </summary>
			public PointF OverlayLocation;
		}

		/// <summary>
		/// Returns <see cref="BasicsWinCtrl.ImageHitTestInfo"/> specific to
		/// this class.
		/// </summary>
		public new ImageHitTestInfo ImageHitTest(Point ControlLocation)
		{
			ImageHitTestInfo HTI = new ImageHitTestInfo();
			// Points outside the control, or a missing or empty image, yield an invalid result
			// with default locations and color.
			HTI.Valid = Size.ToRectangle().Contains(ControlLocation) && Image_ != null && !Image_.Size.IsEmpty;
			if (HTI.Valid)
			{
				HTI.OverlayLocation = ControlLocation.ToPointF().Divide(StretchFactorOverlay);
				HTI.ImageLocation = CoordinateSystemImageStretched.FromOrg(ControlLocation);
				// The color is read from the screen, so it reflects what is displayed after color
				// matrices and overlay blending, not the source pixel.
				HTI.Color64 = Color64.FromColor32(ScreenColor(PointToScreen(ControlLocation)));
			}
			return HTI;
		}

		BasicsWinCtrl.ImageHitTestInfo IImageHitTest.ImageHitTest(Point ControlLocation)
		{
			return ImageHitTest(ControlLocation);
		}

		#endregion

		#region Properties controlling appearance

		/// <summary>
		/// Stretch factor for overlay image.
		/// </summary>
		public PointF StretchFactorOverlay
		{
			get { return StretchFactorOverlay_; }
			set
			{
				try
				{
					// The value is clamped per axis to the range 0.1 to 30 before comparison, so
					// an out-of-range request that clamps to the current value raises no event.
					value = value.Max(StretchFactorMin).Min(StretchFactorMax);
					if (StretchFactorOverlay_ == value) return;
					StretchFactorOverlay_ = value;
					UpdateCoordinateSystemImageStretched();

					Invalidate();
					if (StretchFactorOverlayChanged != null)
						StretchFactorOverlayChanged(this, EventArgs.Empty);
				}
				catch (Exception E)
				{
					ExceptionRequest("ImageAreaControl.StretchFactorOverlay_set: Exception assigning stretch factor.", E);
				}
			}
		}

		/// <summary>
		/// Occurs when the stretch factor for overlay image has been changed.
		/// </summary>
		public event EventHandler StretchFactorOverlayChanged = null;

		/// <summary>
		/// Location in the overlay image where first pixel is to be shown in the left top corner of the control.
		/// </summary>
		public PointF ImageOverlayTopLeft
		{
			get { return ImageOverlayTopLeft_; }
			set
			{
				try
				{
					if (ImageOverlayTopLeft_ == value) return;
					ImageOverlayTopLeft_ = value;
					UpdateCoordinateSystemImageStretched();

					Invalidate();
					if (ImageOverlayTopLeftChanged != null)
						ImageOverlayTopLeftChanged(this, EventArgs.Empty);
				}
				catch (Exception E)
				{
					ExceptionRequest("ImageAreaControl.ImageOverlayTopLeft_set: Exception assigning top left location.", E);
				}
			}
		}

		/// <summary>
		/// Occurs when <see cref="ImageOverlayTopLeft"/> has changed.
		/// </summary>
		public event EventHandler ImageOverlayTopLeftChanged = null;


		/// <summary>
		/// RGB channels shown.
		/// </summary>
		public ColorsRGB ColorChannels
		{
			get { return ColorChannels_; }
			set 
			{
				if (ColorChannels_ == value) return;
				ColorChannels_ = value;
				UpdateColorMatrix();
				if (ColorChannelsChanged != null)
					ColorChannelsChanged(this, EventArgs.Empty);
			}
		}


		/// <summary>
		/// Occurs when the <see cref="ColorChannels"/> property has been changed.
		/// </summary>
		public event EventHandler ColorChannelsChanged;


		/// <summary>
		/// Show Gray Image?
		/// </summary>
		public bool Gray
		{
			get { return Gray_; }
			set
			{
				if (Gray_ == value) return;
				Gray_ = value;
				UpdateColorMatrix();
				if (GrayChanged != null)
					GrayChanged(this, EventArgs.Empty);
			}
		}


		/// <summary>
		/// Occurs when the <see cref="Gray"/> property has been changed.
		/// </summary>
		public event EventHandler GrayChanged;


		/// <summary>
		/// Invert Image?
		/// </summary>
		public bool Invert
		{
			get { return Invert_; }
			set
			{
				if (Invert_ == value) return;
				Invert_ = value;
				UpdateColorMatrix();
				if (InvertChanged != null)
					InvertChanged(this, EventArgs.Empty);
			}
		}


		/// <summary>
		/// Occurs when the <see cref="Invert"/> property has been changed.
		/// </summary>
		public event EventHandler InvertChanged;


		/// <summary>
		/// Button to select stretch factor for overlay image.
		/// </summary>
		public ButtonWinCtrl ButtonStretchFactorOverlay
		{
			get
			{
				if (bt_StretchFactor == null)
				{
					bt_StretchFactor = new ButtonWinCtrl(Resources.Icons.PreDef.MagnifierRight);
					bt_StretchFactor.ImagePadding = ButtonImagePadding;
					bt_StretchFactor.PushButtonMode = true;
					// The menu opens at the pointer plus an offset, not anchored to the button.
					bt_StretchFactor.Click += new EventHandler((ss, ee) => bt_StretchFactor.ContextMenuStrip.Show(Control.MousePosition.Add(ContextMenuStripOffset)));
					bt_StretchFactor.ContextMenuStrip = ContextMenuStripNew(new System.ComponentModel.CancelEventHandler(bt_StretchFactor_ContextMenuStrip_Opening));
					xxx_StretchFactorOverlay_Update();
				}
				return bt_StretchFactor;
			}
		}

		/// <summary>
		/// Menu item for selecting stretch factor for overlay image.
		/// </summary>
		/// <param name="IconSize">Size to use for icons.</param>
		public ToolStripMenuItem ToolStripItemStretchFactorOverlay(IconSize IconSize)
		{
			if (tsmi_StretchFactor == null)
			{
				tsmi_StretchFactor = new ToolStripMenuItem(Resources.Icons.PreDef.MagnifierRight.ToBitmap(IconSize));
				tsmi_StretchFactor.DropDownOpening += new EventHandler((ss, ee) => xxx_StretchFactor_Opening((ss as ToolStripMenuItem).DropDownItems, ee));
				xxx_StretchFactorOverlay_Update();
			}
			return tsmi_StretchFactor;
		}

		private static float StepHorizontal = 2;
		private static float StepVertical = 2;
		private static float StepRotate = 2;

		/// <summary>
		/// Button to move image to the left.
		/// </summary>
		public ButtonWinCtrl ButtonMoveLeft
		{
			get
			{
				if (bt_Left == null)
				{
					bt_Left = new ButtonWinCtrl(Resources.Icons.PreDef.MoveLeft);
					bt_Left.ImagePadding = ButtonImagePadding;
					bt_Left.PushButtonMode = true;
					// Holding the button repeats the shift, each step moving the origin by 2
					// units.
					bt_Left.PushButtonEventRepeater = true;
					bt_Left.PushButtonClick += new EventHandler((ss, ee) => RelativeShift(new PointF(-StepHorizontal, 0)));
				}
				return bt_Left;
			}
		}

		/// <summary>
		/// Button to move image to the right.
		/// </summary>
		public ButtonWinCtrl ButtonMoveRight
		{
			get
			{
				if (bt_Right == null)
				{
					bt_Right = new ButtonWinCtrl(Resources.Icons.PreDef.MoveRight);
					bt_Right.ImagePadding = ButtonImagePadding;
					bt_Right.PushButtonMode = true;
					bt_Right.PushButtonEventRepeater = true;
					bt_Right.PushButtonClick += new EventHandler((ss, ee) => RelativeShift(new PointF(+StepHorizontal, 0)));
				}
				return bt_Right;
			}
		}

		/// <summary>
		/// Button to move image up.
		/// </summary>
		public ButtonWinCtrl ButtonMoveUp
		{
			get
			{
				if (bt_Up == null)
				{
					bt_Up = new ButtonWinCtrl(Resources.Icons.PreDef.MoveUp);
					bt_Up.ImagePadding = ButtonImagePadding;
					bt_Up.PushButtonMode = true;
					bt_Up.PushButtonEventRepeater = true;
					bt_Up.PushButtonClick += new EventHandler((ss, ee) => RelativeShift(new PointF(0, -StepVertical)));
				}
				return bt_Up;
			}
		}

		/// <summary>
		/// Button to move image down.
		/// </summary>
		public ButtonWinCtrl ButtonMoveDown
		{
			get
			{
				if (bt_Down == null)
				{
					bt_Down = new ButtonWinCtrl(Resources.Icons.PreDef.MoveDown);
					bt_Down.ImagePadding = ButtonImagePadding;
					bt_Down.PushButtonMode = true;
					bt_Down.PushButtonEventRepeater = true;
					bt_Down.PushButtonClick += new EventHandler((ss, ee) => RelativeShift(new PointF(0, +StepVertical)));
				}
				return bt_Down;
			}
		}

		/// <summary>
		/// Button to rotate image left.
		/// </summary>
		public ButtonWinCtrl ButtonRotateLeft
		{
			get
			{
				if (bt_RotateLeft == null)
				{
					bt_RotateLeft = new ButtonWinCtrl(Resources.Icons.PreDef.MoveLeftRotation);
					bt_RotateLeft.ImagePadding = ButtonImagePadding;
					bt_RotateLeft.PushButtonMode = true;
					bt_RotateLeft.PushButtonEventRepeater = true;
					// Rotation is about the image centre in steps of 2 degrees; nothing happens
					// while no image is set.
					bt_RotateLeft.PushButtonClick += new EventHandler((ss, ee) => RelativeRotationAt(-StepRotate, ContentAlignment.MiddleCenter));
				}
				return bt_RotateLeft;
			}
		}

		/// <summary>
		/// Button to rotate image right.
		/// </summary>
		public ButtonWinCtrl ButtonRotateRight
		{
			get
			{
				if (bt_RotateRight == null)
				{
					bt_RotateRight = new ButtonWinCtrl(Resources.Icons.PreDef.MoveRightRotation);
					bt_RotateRight.ImagePadding = ButtonImagePadding;
					bt_RotateRight.PushButtonMode = true;
					bt_RotateRight.PushButtonEventRepeater = true;
					bt_RotateRight.PushButtonClick += new EventHandler((ss, ee) => RelativeRotationAt(+StepRotate, ContentAlignment.MiddleCenter));
				}
				return bt_RotateRight;
			}
		}

		private void xxx_StretchFactorOverlay_Update()
		{
			string s = "Overlay image scaling" + "\n" + "Select scaling factor to view the overlay image." + "\n"
				+ "Click to select overlay scaling factor." + "\n" + "\n" + "Selected: "
				+ ImageToolBase.ToStringConverter_StretchFactor(StretchFactorOverlay);
			if (bt_StretchFactor != null) bt_StretchFactor.ToolTip_Caption = s;
			if (tsmi_StretchFactor != null) tsmi_StretchFactor.ToolTipText = s;
		}

		/// <summary
		/// >Coordinate system of the image stretched when image overlay used.</summary
		/// <remarks>Overlay image stretching applied as well.</remarks>
		public CoordinateSystemF CoordinateSystemImageStretched
		{
			get { return CoordinateSystemImageStretched_; }
			private set { CoordinateSystemImageStretched_ = value; }
		}

		/// <summary>
		/// Coordinate system of the image.
		/// </summary>
		/// <remarks>Unstratched means independent from overlay stretching</remarks>
		public CoordinateSystemF CoordinateSystemImage
		{
			set
			{
				// While the system is locked, assignments are silently dropped; no event fires and
				// the stored system stays as it was.
				if (!CoordinateSystemChangeable) return;
				if (value == null)
					value = new CoordinateSystemF();
				if (CoordinateSystemImage_ == value) return;
				// Systems that differ by less than the tolerance count as equal, so tiny rounding
				// drift from repeated shifts or rotations neither raises change events nor forces
				// a repaint.
				if (value.SameAs(CoordinateSystemImage_, 0.000051F)) return;
				// The handler is moved from the old system to the new one, so edits made directly
				// on a system that is no longer assigned do not reach this control.
				if (CoordinateSystemImage_ != null)
					CoordinateSystemImage_.DataChangedChanged -= new EventHandler(CoordinateSystemImage_DataChangedChanged);
				CoordinateSystemImage_ = value;
				CoordinateSystemImage_.DataChangedChanged += new EventHandler(CoordinateSystemImage_DataChangedChanged);
				UpdateCoordinateSystemImageStretched();
				Invalidate();
				if (CoordinateSystemImageChanged != null)
					CoordinateSystemImageChanged(this, EventArgs.Empty);
				if (CoordinateSystemImageDataChanged != null)
					CoordinateSystemImageDataChanged(CoordinateSystemImage_, EventArgs.Empty);
				// The watched deviation events are checked only on assignment, so a deviation
				// introduced later through the system's own data-change event does not raise them.
				if (CoordinateSystemImageStretchFactorSystemWatchedDeviating != null
					&& !CoordinateSystemImageStretchFactorSystemWatched.SameAs(CoordinateSystemImage_.StretchFactorSystem))
					CoordinateSystemImageStretchFactorSystemWatchedDeviating(this, EventArgs.Empty);
				if (CoordinateSystemImageStretchFactorOriginWatchedDeviating != null
					&& !CoordinateSystemImageStretchFactorOriginWatched.SameAs(CoordinateSystemImage_.StretchFactorOrigin))
					CoordinateSystemImageStretchFactorOriginWatchedDeviating(this, EventArgs.Empty);
			}
			get { return CoordinateSystemImage_; }
		}

		/// <summary>
		/// Occurs when scaling factors of the coordinate system of the image deviate from the watched
		/// scaling ratio. This event either occurs once when the coordinate system is assigned or not at all.
		/// </summary>
		public event EventHandler CoordinateSystemImageStretchFactorSystemWatchedDeviating = null;

		/// <summary>
		/// Occurs when scaling factors of the coordinate system of the image deviate from the watched
		/// scaling ratio. This event either occurs once when the coordinate system is assigned or not at all.
		/// </summary>
		public event EventHandler CoordinateSystemImageStretchFactorOriginWatchedDeviating = null;

		/// <summary>
		/// Occurs when the coordinate system of the image has been changed.
		/// </summary>
		public event EventHandler CoordinateSystemImageChanged;

		/// <summary>
		/// Occurs when the coordinate system of the image has been changed or the image location/scale has been changed.
		/// </summary>
		public event EventHandler CoordinateSystemImageDataChanged;

		/// <summary>
		/// Default coordinate system of image. That is (1,0) oriented to the right and (0,1) upwards.
		/// </summary>
		public CoordinateSystemF CoordinateSystemImageDefault
		{
			get
			{
				CoordinateSystemF CSysI = CoordinateSystemImage;
				return new CoordinateSystemF(new PointF(CSysI.VectorX.NormSqr(), 0), new PointF(0, CSysI.VectorY.NormSqr()));
			}
		}

		/// <summary>
		/// Image to display.
		/// </summary>
		public Image Image
		{
			set
			{
				Image_ = value;
				UpdateCoordinateSystemImageStretched();
				Invalidate();
				if (ImageChanged != null)
					ImageChanged(this, EventArgs.Empty);
			}
			get { return Image_; }
		}
		
		
		/// <summary>
		/// Occurs when the property <see cref="Image"/> has been changed.
		/// </summary>
		public event EventHandler ImageChanged;


		/// <summary>
		/// True, if image visible.
		/// </summary>
		public bool ImageShown
		{
			get { return ImageShown_; }
			set
			{
				if (ImageShown_ == value) return;
				ImageShown_ = value;
				Invalidate();
				if (ImageShownChanged != null)
					ImageShownChanged(this, EventArgs.Empty);
			}
		}
		
		
		/// <summary>
		/// Occurs when the value of <see cref="ImageShown"/> has been changed.
		/// </summary>
		public event EventHandler ImageShownChanged;


		/// <summary>
		/// True, if overlay image visible.
		/// </summary>
		public bool ImageOverlayShown
		{
			get { return ImageOverlayShown_; }
			set
			{
				if (ImageOverlayShown_ == value) return;
				ImageOverlayShown_ = value;
				Invalidate();
				if (ImageOverlayShownChanged != null)
					ImageOverlayShownChanged(this, EventArgs.Empty);
			}
		}


		/// <summary>
		/// Occurs when the value of <see cref="ImageOverlayShown"/> has been changed.
		/// </summary>
		public event EventHandler ImageOverlayShownChanged;


		/// <summary>
		/// True, if image or background is drawn according to coordinate system of image.
		/// </summary>
		public bool UseCoordinateSystemImage
		{
			get { return UseCoordinateSystemImage_; }
			set
			{
				if (UseCoordinateSystemImage_ == value) return;
				UseCoordinateSystemImage_ = value;
				UpdateCoordinateSystemImageStretched();
				Invalidate();
				if (UseCoordinateSystemImageChanged != null)
					UseCoordinateSystemImageChanged(this, EventArgs.Empty);
			}
		}


		/// <summary>
		/// Occurs when <see cref="UseCoordinateSystemImage"/> has changd.
		/// </summary>
		public event EventHandler UseCoordinateSystemImageChanged;


		/// <summary>
		/// Rectangle (in control coordinates) where image actially is drawn.
		/// </summary>
		public Rectangle ImageRectangleVisible
		{
			get
			{
				if (Image_ == null)
					return ClientRectangle;
				else
					return ClientRectangle.Restrict(Image_.Size.ToRectangle());
			}
		}


		/// <summary>
		/// True, if the coordinate system of the image may be changed.
		/// </summary>
		public bool CoordinateSystemChangeable
		{
			get { return CoordinateSystemChangeable_; }
			set
			{
				if (CoordinateSystemChangeable_ == value) return;
				CoordinateSystemChangeable_ = value;
				if (CoordinateSystemChangeableChanged != null)
					CoordinateSystemChangeableChanged(this, EventArgs.Empty);
			}
		}


		/// <summary>
		/// Occurs when<see cref="CoordinateSystemChangeable"/> property has been changed.
		/// </summary>
		public virtual event EventHandler CoordinateSystemChangeableChanged;

		/// <summary>
		/// Image to overlay.
		/// </summary>
		public Image ImageOverlay
		{
			set
			{
				ImageOverlay_ = value;
				UpdateCoordinateSystemImageStretched();
				Invalidate();
				if (ImageOverlayChanged != null)
					ImageOverlayChanged(this, EventArgs.Empty);
			}
			get { return ImageOverlay_; }
		}
		
		
		/// <summary>
		/// Occurs when the property <see cref="ImageOverlay"/> has been changed.
		/// </summary>
		public event EventHandler ImageOverlayChanged;


		/// <summary>
		/// Opacity of overlay image in the range between 0 and 1.
		/// </summary>
		public float ImageOverlayOpacity
		{
			set
			{
				// Opacity is clamped to the range 0 to 1; at 0, OnPaint skips the overlay
				// entirely.
				value = Math.Max(0, Math.Min(1, value));
				if (ImageOverlayOpacity_ == value) return;
				ImageOverlayOpacity_ = value;
				UpdateColorMatrix();
				if (ImageOverlayOpacityChanged != null)
					ImageOverlayOpacityChanged(this, EventArgs.Empty);
			}
			get { return ImageOverlayOpacity_; }
		}
		
		
		/// <summary>
		/// Occurs when the property <see cref="ImageOverlayOpacity"/> has been changed.
		/// </summary>
		public event EventHandler ImageOverlayOpacityChanged;

		/// <summary>
		/// Image attributes currently used to draw the image.
		/// </summary>
		public ImageAttributes ImageAttributes
		{
			get { return ImageAtt; }
		}


		/// <summary>
		/// Determines whether to paint background (true) or not (false).
		/// </summary>
		public bool PaintBackground
		{
			get { return PaintBackground_; }
			set
			{
				if (PaintBackground_ == value) return;
				PaintBackground_ = value;
				Invalidate();
				if (PaintBackgroundChanged != null)
					PaintBackgroundChanged(this, EventArgs.Empty);
			}
		}


		/// <summary>
		/// Occurs when the value of <see cref="PaintBackground"/> has changed.
		/// </summary>
		public event EventHandler PaintBackgroundChanged;

		/// <summary>
		/// Determines if resolution differences between image and overlay image are to be adjusted upon translations.
		/// For example, if true points in the images will always be shifted exactly on another.
		/// </summary>
		/// <remarks>Usefull if overlay should always exactly fit to image precision without applying translation.</remarks>
		public bool AdjustForResolutionImageVsImageOverlay
		{
			get { return AdjustForResolutionImageVsImageOverlay_; }
			set
			{
				if (AdjustForResolutionImageVsImageOverlay_ == value) return;
				AdjustForResolutionImageVsImageOverlay_ = value;
				UpdateCoordinateSystemImageStretched();
				Invalidate();
				if (AdjustForResolutionImageVsImageOverlayChanged != null)
					AdjustForResolutionImageVsImageOverlayChanged(this, EventArgs.Empty);
			}
		}


		/// <summary>
		/// Occurs when <see cref="AdjustForResolutionImageVsImageOverlay"/> has changed.
		/// </summary>
		public event EventHandler AdjustForResolutionImageVsImageOverlayChanged;


		/// <summary>
		/// Adjusts all properties of coordinate system so that for a given feature in the overlay image is exactly shown
		/// on its corresponding feature in the initial background.
		/// </summary>
		/// <param name="ImagePoint">Point in the background image.</param>
		/// <param name="ImageOverlayPoint">Point of the overlay image that should exactly pass theoriginal image.</param>
		public void MatchImageLocations(PointF ImagePoint, PointF ImageOverlayPoint)
		{
			// The image point is first rescaled by the resolution ratio, so both points are
			// compared in overlay pixel units, the same units used for the stretched image system.
			if (AdjustForResolutionImageVsImageOverlay) ImagePoint = ImagePoint.Map(PointF.Empty, StretchFactorResolutionImageVsImageOverlay);
			PointF org = CoordinateSystemImage.ToOrg(ImagePoint);
			// The overlay point is converted to control units by the overlay stretch factor, and
			// the image system is shifted by the difference so the two points coincide.
			PointF DestinationShouldBeAtSourceLocation = ImageOverlayPoint.Multiply(StretchFactorOverlay);
			// Works on a clone and assigns it back so the setter's tolerance check, handler move
			// and change events all run.
			CoordinateSystemF CSysI = CoordinateSystemImage.CloneSmart();
			CSysI.ShiftOrg(DestinationShouldBeAtSourceLocation.Subtract(org));
			CoordinateSystemImage = CSysI;
		}


		/// <summary>
		/// Color matrix of ColorMatrix derived class for stretching of image rgb channels.
		/// </summary>
		public ColorMatrix ColorMatrixBase
		{
			get { return ColorMatrixBase_; }
			set
			{
				lock(AccessLock)
				{
					ColorMatrixBase_ = value;
					UpdateColorMatrix();
				}
                if (ColorMatrixBaseChanged != null)
                    ColorMatrixBaseChanged(this, EventArgs.Empty);
			}
		}


		/// <summary>
		/// Occurs when the property<see cref="ColorMatrixBase"/> has been changed.
		/// </summary>
		public event EventHandler ColorMatrixBaseChanged;


		/// <summary>
		/// Color matrix of ColorMatrix derived class for stretching of overlay image rgb channels.
		/// </summary>
		public ColorMatrix ColorMatrixBaseOverlay
		{
			get { return ColorMatrixBaseOverlay_; }
			set
			{
				lock (AccessLock)
				{
					ColorMatrixBaseOverlay_ = value;
					UpdateColorMatrix();
				}
				if (ColorMatrixBaseOverlayChanged != null) ColorMatrixBaseOverlayChanged(this, EventArgs.Empty);
			}
		}


		/// <summary>
		/// Occurs when the property <see cref="ColorMatrixBaseOverlay"/> has been changed.
		/// </summary>
		public event EventHandler ColorMatrixBaseOverlayChanged;


		/// <summary>
		/// Color stretching range.
		/// </summary>
		public ColorRange ColorRange
		{
			get { return ColorRange_; }
			set
			{
				lock (AccessLock)
				{
					ColorRange_ = value;
					UpdateColorMatrix();
				}
                if (ColorRangeChanged != null) ColorRangeChanged(this, EventArgs.Empty);
			}
		}


		/// <summary>
		/// Occurs when the property <see cref="ColorRange"/> has been changed.
		/// </summary>
		public event EventHandler ColorRangeChanged;

		#endregion

		#region Public methods supporting images: Translation and scaling coordinate system & Contents & ToolTix

		#region Shift and rotate coordinate system of image

		/// <summary>
		/// Rotates and shifts coordinate system of image keeping the given image location fix.
		/// </summary>
		/// <param name="AngleDeg">Angle by which the system is rotatated.</param>
		/// <param name="Shift">Shift by which the system is moved after rotation.</param>
		/// <param name="TranslationPoint">Fixed point.</param>
		public void RelativeTranslation(float AngleDeg, PointF Shift, PointF TranslationPoint)
		{
			if (!CoordinateSystemChangeable) return;
			// Rotation is applied about the fixed point first and the shift afterwards; reversing
			// the order would rotate the shift vector as well.
			CoordinateSystemF CSysI = CoordinateSystemImage.CloneSmart();
			CSysI.RotateSystemAt(AngleDeg, TranslationPoint);
			CSysI.ShiftOrg(Shift);
			CoordinateSystemImage = CSysI;
		}

		/// <summary>
		/// Rotates and shifts coordinate system of image keeping a given point fixed.
		/// </summary>
		/// <param name="Angle">Angle by which the system is rotatated.</param>
		/// <param name="Shift">Shift by which the system is moved after rotation.</param>
		/// <param name="TranslationPointAlignment">Fixpoint as specified by its alignment in image.</param>
		public void RelativeTranslation(float Angle, PointF Shift, ContentAlignment TranslationPointAlignment)
		{
			// Without an image there is no rectangle to align against, so the call is ignored.
			if (Image != null)
				RelativeTranslation(Angle, Shift, Image.Size.ToSizeF().ToRectangleF().PointF(TranslationPointAlignment));
		}

		/// <summary>
		/// Rotates coordinate system of image keeping the given point of image fixed.
		/// </summary>
		/// <param name="Angle">Angle by which the system is rotatated.</param>
		/// <param name="TranslationPointAlignment">Fixpoint as specified by its alignment in image.</param>
		public void RelativeRotationAt(float Angle, ContentAlignment TranslationPointAlignment)
		{
			RelativeTranslation(Angle, PointF.Empty, TranslationPointAlignment);
		}

		/// <summary>
		/// Rotates coordinate system of image keeping the given point of image fixed.
		/// </summary>
		/// <param name="Angle">Angle by which the system is rotatated.</param>
		/// <param name="TranslationPoint">Fixed point.</param>
		public void RelativeRotationAt(float Angle, PointF TranslationPoint)
		{
			RelativeTranslation(Angle, PointF.Empty, TranslationPoint);
		}

		/// <summary>
		/// Shifts coordinate system of image along its axes.
		/// </summary>
		/// <param name="Shift">Shift by which the system is moved after rotation.</param>
		public void RelativeShift(PointF Shift)
		{
			// With zero angle, the top left alignment only matters for the guard: with no Image
			// nothing happens.
			RelativeTranslation(0, Shift, ContentAlignment.TopLeft);
		}

		/// <summary>
		/// Rotates coordinate system of image leaving a given image point fix.
		/// </summary>
		/// <param name="Angle">Angle by which the system is rotatated.</param>
		/// <param name="TranslationPointAlignment">Fixed point to both compare and keep fix.</param>
		/// <remarks>Watch the difference to <see cref="RelativeRotationAt(float, ContentAlignment)"/>.</remarks>
		public void AbsoluteRotationAt(float Angle, ContentAlignment TranslationPointAlignment)
		{
			if (Image != null)
				AbsoluteTranslation(Angle,
					CoordinateSystemImage.ToOrg(Image.Size.ToSizeF().ToRectangleF().PointF(TranslationPointAlignment)),
					TranslationPointAlignment);
		}

		/// <summary>
		/// Rotates coordinate system of image leaving a given point fix.
		/// </summary>
		/// <param name="Angle">Angle by which the system is rotatated.</param>
		/// <param name="TranslationPoint">Fixed point .</param>
		/// <remarks>Watch the difference to <see cref="RelativeRotationAt(float, PointF)"/></remarks>
		public void AbsoluteRotationAt(float Angle, PointF TranslationPoint)
		{
			AbsoluteTranslation(Angle,
				CoordinateSystemImage.ToOrg(TranslationPoint), TranslationPoint);
		}

		/// <summary>
		/// Shifts coordinate system of image.
		/// </summary>
		/// <param name="Shift">Shift by which the system is moved after rotation.</param>
		public void AbsoluteShift(PointF Shift, ContentAlignment TranslationPointAlignment)
		{
			AbsoluteTranslation(0, Shift, TranslationPointAlignment);
		}
		
		/// <summary>
		/// Rotates and shifts coordinate system of image leaving a given image point fix.
		/// </summary>
		/// <param name="Angle">Angle by which the system is rotatated.</param>
		/// <param name="Shift">Shift by which the system is moved after rotation</param>
		/// <param name="TranslationPointAlignment">Fixed point to both compare and keep fix.</param>
		public void AbsoluteTranslation(float Angle, PointF Shift, ContentAlignment TranslationPointAlignment)
		{
			if (Image != null)
				AbsoluteTranslation(Angle, Shift, Image.Size.ToSizeF().ToRectangleF().PointF(TranslationPointAlignment));
		}

		/// <summary>
		/// Rotates and shifts coordinate system of image leaving the image location fix that cirresponds to a given position in screen.
		/// </summary>
		/// <param name="AngleDeg">Angle by which the system is rotatated.</param>
		/// <param name="Shift">Shift by which the system is moved after rotation.</param>
		/// <param name="TranslationPoint">Screenpoint located on the fixpoint before translation.</param>
		public void AbsoluteTranslation(float AngleDeg, PointF Shift, PointF TranslationPoint)
		{
			if (!CoordinateSystemChangeable) return;
			CoordinateSystemF CSysI = CoordinateSystemImage.CloneSmart();
			// The rotation is by the difference from the current x axis angle, which makes
			// AngleDeg the resulting absolute angle rather than an increment.
			CSysI.RotateSystem(AngleDeg - CSysI.AngleDegX);
			// The shift is measured from the translation point mapped to the origin frame, so
			// afterwards that point lands at Shift.
			CSysI.ShiftOrg(Shift.Subtract(CSysI.ToOrg(TranslationPoint)));
			CoordinateSystemImage = CSysI;
		}

		#endregion

		#endregion

		#region Auxiliary methods & ImageArea_Paint

		/// <summary>
		/// Stretch factors image pixelsize/image overlay pixelsize.
		/// </summary>
		public PointF StretchFactorResolutionImageVsImageOverlay
		{
			get
			{
				if (Image == null || ImageOverlay == null)
					return PointF.Empty;
				// Ratio of overlay dpi to image dpi per axis. For example, an overlay at 300 dpi
				// over an image at 150 dpi gives (2, 2). With no image or no overlay, (0, 0) is
				// returned, and callers that multiply or divide by it get zeros or infinities.
				return new PointF(ImageOverlay.HorizontalResolution / Image.HorizontalResolution, ImageOverlay.VerticalResolution / Image.VerticalResolution);
			}
		}


		/// <summary>
		/// Updates the stretched coordinate systems of image and overlay image.
		/// </summary>
		private void UpdateCoordinateSystemImageStretched()
		{
			#region Calculate coordinate systems

			try
			{
				// When the system is locked, the stretched image system is left unchanged, while
				// the overlay system below is still rebuilt.
				if (CoordinateSystemChangeable)
				{
					// A copy is taken so that stretching for resolution below never alters the
					// system the caller assigned; the default system carries only the squared axis
					// lengths, which drops rotation and shift.
					CoordinateSystemF CSysIS = UseCoordinateSystemImage ? new CoordinateSystemF(CoordinateSystemImage) : CoordinateSystemImageDefault;
					// CoordinateSystemImage describes the general shift, rotation and stretching of the image
					if (Image != null && ImageOverlay != null && AdjustForResolutionImageVsImageOverlay)
						CSysIS.StretchOrigin(StretchFactorResolutionImageVsImageOverlay);
					CoordinateSystemImageStretched = CSysIS;
				}
				
				// An identity system is kept when there is no overlay, so OnPaint can always read
				// its matrix.
				CoordinateSystemF CSysIOS = new CoordinateSystemF();
				// Result of that system: x to right, y to bottom, origin top left correspond to ImageOverlayTopLeft.
				if (ImageOverlay != null)
				{
					CSysIOS.StretchSystem(StretchFactorOverlay);
					// Shifting by the negated image of ImageOverlayTopLeft places that overlay
					// location at the control's top left corner. For example, with stretch 2 and
					// top left (10, 5), the point (10, 5) is drawn at (0, 0) and the overlay's
					// first pixel at (-20, -10).
					CSysIOS.ShiftOrg(CSysIOS.ToOrg(ImageOverlayTopLeft).Negative());
				}
				CoordinateSystemImageOverlayStretched = CSysIOS;
			}
			catch (Exception E)
			{ ExceptionRequest("ImageAreaControl.UpdateCoordinateSystemImageStretched: Exception updating coordinate system.", E); }

			#endregion
		}

		/// <summary>
		/// Updates color matrix data from data of color matrix base ColorMatrixBase_, color mode ColorChannels_, gray and invert option: Gray_, Invert_.
		/// Redraws image.
		/// </summary>
		private void UpdateColorMatrix()
		{
			// Serializes rebuilds with the lock-guarded matrix and range setters; OnPaint itself
			// reads the attributes without locking.
			lock(AccessLock)
			{
				try
				{
					// The order matters because color matrices do not commute: channel selection,
					// then the base matrix, then range spread, then gray, then invert last, so
					// inversion acts on the final gray or stretched values.
					ColorMatrix ClrMx = ColorChannels_.ToColorMatrix(); // RGB->RGB or RGB->YCrCb (or gray
					if (ColorMatrixBase_ != null)
						ClrMx = ColorMatrixBase_.Multiply(ClrMx); // full brightness image->modified image->ClrMx
					if (ColorRange_ != null)
						ClrMx = ClrMx.Multiply(ColorRange_.ToColorMatrixFullSpread()); // brightness yCrCbY 0->1, CrCbY: -1->1 => image->brightness -1->1, CrCbY: -1->1 => ClrMx
					if (Gray_)
						ClrMx = ClrMx.ColorsGrayed(); // to yCrCb then discard cbcr: CrCbY: -1->1 => Y 0->1
					if (Invert_)
						ClrMx = ClrMx.ColorsInverted();
					// New attribute objects are created on each update, so a reference taken
					// earlier through ImageAttributes keeps the old settings.
					ImageAtt = new ImageAttributes();
					ImageAtt.SetColorMatrix(ClrMx, ColorMatrixFlag.Default, ColorAdjustType.Default);

					ImageOverlayAtt = new ImageAttributes();
					// The overlay matrix ignores channels, gray, invert and range; only its own
					// base matrix and the opacity apply.
					ClrMx = ColorMatrixBaseOverlay_ != null ? ColorMatrixBaseOverlay_ : new ColorMatrix();
					ClrMx = ClrMx.ColorsOpacityAbsolute(ImageOverlayOpacity_); // changes alpha
					ImageOverlayAtt.SetColorMatrix(ClrMx, ColorMatrixFlag.Default, ColorAdjustType.Default);

					Invalidate();
				}
				catch(Exception E)
				{ ExceptionRequest("ImageAreaControl.UpdateColorMatrix: Exception updating color matrix data.", E); }
			}
		}

		/// <summary>
		/// Paint the graphics of the control.
		/// </summary>
		/// <param name="pea">Classical Paint method argument.</param>
		protected override void OnPaintBackground(PaintEventArgs pea)
		{
			try
			{
				if (PaintBackground)
					base.OnPaintBackground(pea);
			}
			catch (Exception E)
			{ ExceptionRequest("ImageAreaControl.OnPaintBackground: Exception drawing controls background.", E); }
		}


		/// <summary>
		/// Occurs when the image is about to be drawn, i.e. in <see cref="OnPaint"/>
		/// </summary>
		public event PaintEventHandler PaintImage = null;


		/// <summary>
		/// Occurs when the overlay image is about to be drawn, i.e. in <see cref="OnPaint"/>
		/// </summary>
		public event PaintEventHandler PaintOverlay = null;


		/// <summary>
		/// Paint the graphics of the control.
		/// </summary>
		/// <param name="pea">Classical Paint method argument.</param>
		protected override void OnPaint(PaintEventArgs pea)
		{
			try
			{
				Graphics gr = pea.Graphics;
				// Draw image:
				if (Image_ != null && ImageShown_)
				{
					// A singular system matrix, for example one with a zero-length axis, is not
					// applied, and the image is then drawn with whatever transform the graphics
					// object already has.
					if (CoordinateSystemImageStretched.IsRegular)
						gr.Transform = CoordinateSystemImageStretched.Matrix;
					Rectangle DestRect = Image_.Size.ToRectangle();
					// Unmodified settings take the plain DrawImage path and skip the color matrix,
					// which avoids per-pixel color transformation.
					if (ColorChannels_ == ColorsRGB.RGB && !Gray_ && !Invert_ && ColorMatrixBase_ == null && ColorRange_ == null)
						gr.DrawImage(Image_, DestRect);
					else
					{
						gr.DrawImage(Image_, DestRect, 0, 0, Image_.Width, Image_.Height, GraphicsUnit.Pixel, ImageAtt); // transformates rgb values
					} 
					if (PaintImage != null)
						PaintImage(this, pea);
				}
				else
					gr.Clear(BackColor);

				// Draw overlay image:
				if (ImageOverlay_ != null && ImageOverlayOpacity_ > 0 && ImageOverlayShown_)
				{
					// The overlay transform replaces the image transform instead of composing with
					// it, so rotating or shifting the image system never moves the overlay.
					gr.Transform = CoordinateSystemImageOverlayStretched.Matrix;
					Rectangle DstRct = ImageOverlay_.Size.ToRectangle();
					gr.DrawImage(ImageOverlay_, DstRct, 0, 0, ImageOverlay_.Width, ImageOverlay_.Height, GraphicsUnit.Pixel, ImageOverlayAtt);
					if (PaintOverlay != null)
						PaintOverlay(this, pea);
				}
				// The transform is reset before the base paint so anything the base class draws
				// appears in plain control coordinates.
				gr.Transform = new Matrix();
				base.OnPaint(pea);
			}
			catch (Exception E)
			{ ExceptionRequest("ImageAreaControl.OnPaint: Exception drawing image.", E); }
		}

		#endregion

		#region AddMenuItem_*

		/// <summary>
		/// Adds menu item to a menu strip to select the factor by which the overlay image is shown in control.
		/// </summary>
		/// <param name="tsic">ToolStripItemCollection to add item to.</param>
		/// <param name="pos">Position where to insert the new entry.</param>
		/// <returns>The number of items added.</returns>
		public int AddMenuItem_StretchFactor(ToolStripItemCollection tsic, int pos)
		{
			int n = tsic.Count;
			// The insert position is clamped to the valid range 0 to Count, so a negative or too
			// large position inserts at the start or end.
			pos = Math.Max(0, Math.Min(n, pos));
			// The current factor is taken as a single float from the factor point's NormSqr, and a
			// menu entry is checked only when it equals that value exactly.
			float StretchFactorCurrent = StretchFactorOverlay.NormSqr();
			Func<float, Image> StretchFactorToBitmap = sfx =>
			{
				if (sfx == 1)
					return Resources.Icons.PreDef.ImageOriginal.ToBitmap(ToolStripMenuItemIconSize);
				else if (sfx < 1)
					return Resources.Icons.PreDef.MagnifierRightMinusRed.ToBitmap(ToolStripMenuItemIconSize).MakeTransparent((1 - sfx).Max(0)).TransformSaturation((1 - sfx).Max(0));
				else if (sfx > 1)
					return Resources.Icons.PreDef.MagnifierRightPlusGreen.ToBitmap(ToolStripMenuItemIconSize).MakeTransparent(((sfx - 1) / 7).Min(1)).TransformSaturation(((sfx - 1) / 7).Min(1));
				else
					return Resources.Icons.PreDef.Empty.ToBitmap(ToolStripMenuItemIconSize);
			};

			// Only predefined factors of 1 or more are offered; smaller overlay factors can still
			// be set through the property.
			tsic.InsertRange(pos, ImageWinCtrl.StretchFactorPreDef.Filter(fx => fx >= 1).Convert(sfx => ToolStripMenuItemNew(StretchFactorToBitmap(sfx), 
				ImageToolBase.ToStringConverter_StretchFactor(sfx), new EventHandler((ss, ee) => StretchFactorOverlay = new PointF(sfx, sfx)), (sfx == StretchFactorCurrent))));
			return tsic.Count - n;
		}

		/// <summary>
		/// Adds menu item to a menu strip provide a drop down menu to select chart specific settings.
		/// </summary>
		/// <param name="tsic">ToolStripItemCollection to add item to.</param>
		public void AddMenuItem_OptionsChart(ToolStripItemCollection tsic)
		{
			AddMenuItem_OptionsChart(tsic, null);
		}

		/// <summary>
		/// Adds menu item to a menu strip provide a drop down menu to select chart specific settings.
		/// </summary>
		/// <param name="tsic">ToolStripItemCollection to add item to.</param>
		/// <param name="Text">Menu item title. If string.Empty or null <see cref="ToolStripMenuItemText_Options"/> is used.</param>
		public void AddMenuItem_OptionsChart(ToolStripItemCollection tsic, string Text)
		{
			// A null title is treated like an empty one, and both fall back to the default options
			// text.
			if (Text == null) Text = string.Empty;
			if (Text.Length == 0) Text = ToolStripMenuItemText_Options;
			ToolStripMenuItem tsmi_Options = ToolStripMenuItemNew(Resources.Icons.PreDef.Settings1.ToBitmap(ToolStripMenuItemIconSize), Text);
			tsmi_Options.DropDownItems.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.ToolTip.ToBitmap(ToolStripMenuItemIconSize), "Tool tip", 
				new System.EventHandler((s, e) => ToolTip_Active = !ToolTip_Active), ToolTip_Active));
			tsic.Add(tsmi_Options);
		}

		#endregion

		#region Custom events (And bt_StretchFactor_ContextMenuStrip_Opening)

		private void bt_StretchFactor_ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ToolStripItemCollection ic = (sender as ContextMenuStrip).Items;
			ic.Clear();
			xxx_StretchFactor_Opening(ic, e);
			// Cancelling when no items were added prevents an empty context menu from opening.
			e.Cancel = ic.Count == 0;
		}

		private void xxx_StretchFactor_Opening(ToolStripItemCollection tsic, EventArgs e)
		{
			tsic.Clear();
			AddMenuItem_StretchFactor(tsic, 0);
		}

		/// <summary>
		/// event handler for custom event. needs marshalling.
		/// </summary>
		private void this_MouseMove(object sender, MouseEventArgs e)
		{
			if (ToolTip_Active && ToolTip_Assign)
			{
				// Without the image coordinate system, the pointer is converted by the overlay
				// stretch and the resolution ratio. When either image is missing that ratio is (0,
				// 0), so the pointer is converted by the stretched system the image is drawn with.
				Point PointInImage = (UseCoordinateSystemImage ? CoordinateSystemImage.FromOrg(e.Location) :
					Image_ == null || ImageOverlay_ == null ? CoordinateSystemImageStretched.FromOrg(e.Location) :
					e.Location.ToPointF().Divide(StretchFactorOverlay.Multiply(StretchFactorResolutionImageVsImageOverlay))).ToPoint();
				// Text is rebuilt only when the pointer moves to another whole pixel, so sub-pixel
				// motion does not rebuild the tool tip.
				if (ImageToolTipEventArgs.Location != PointInImage)
				{
					ImageToolTipEventArgs.Location = PointInImage;
					ImageToolTipEventArgs.ToolTipText = string.Empty;
					if (Image_ != null)
					{
						IUnitCast UCLength = UnitSystem[UnitId.Length].Standard;
						IUnitCast UCResolution = UnitSystem[UnitId.Resolution]["dpm"];
						ImageToolTipEventArgs.ToolTipText =
							"Position: (" + ImageToolTipEventArgs.Location.X.ToString() + ", " + ImageToolTipEventArgs.Location.Y.ToString() + ") of (" + Image_.Width.ToString() + ", " + Image_.Height.ToString() + ") pix" + "\n" +
							"Location: (" + UCLength.FromSI(ImageToolTipEventArgs.Location.X / UCResolution.FromSI(Image_.HorizontalResolution)).ToString(UCLength.Format) + ", " + UCLength.FromSI(ImageToolTipEventArgs.Location.Y / UCResolution.FromSI(Image_.VerticalResolution)).ToString(UCLength.Format) + ") of (" +
							UCLength.FromSI(Image_.Width / UCResolution.FromSI(Image_.HorizontalResolution)).ToString(UCLength.Format) + ", " + UCLength.FromSI(Image_.Height / UCResolution.FromSI(Image_.VerticalResolution)).ToString(UCLength.Format) + ") " + UCLength.ShortName;
					}
					// Subscribers may replace the text in the shared argument object before it is
					// assigned as the caption.
					if (ToolTipTextChanging != null)
						ToolTipTextChanging(this, ImageToolTipEventArgs);
					ToolTip_Caption = ImageToolTipEventArgs.ToolTipText;
				}
			}
			else ImageToolTipEventArgs.Location = Point.Empty;
		}

		/// <summary>
		/// ToolTip event argument
		/// </summary>
		private ImageToolTipEventArgs ImageToolTipEventArgs = new ImageToolTipEventArgs();

		/// <summary>
		/// Determines whether ToolTip text is assigned.
		/// </summary>
		/// <remarks><see cref="ToolTipTextChanging"/> event is triggered unless ToolTip_Active is set false.</remarks>
		public bool ToolTip_Assign = true;

		/// <summary>
		/// Occurs when ToolTip text has to be assigned due to mouse movement.
		/// </summary>
		public event EventHandler<ImageToolTipEventArgs> ToolTipTextChanging;

		/// <summary>
		/// Mutations made directly on the assigned system, which bypass the setter, still refresh
		/// the stretched systems and repaint here; the sender is the system itself.
		/// </summary>
		private void CoordinateSystemImage_DataChangedChanged(object sender, EventArgs e)
		{
			UpdateCoordinateSystemImageStretched();
			Invalidate();
			if (CoordinateSystemImageDataChanged != null)
				CoordinateSystemImageDataChanged(sender, e);
		}

		private void this_Load(object sender, EventArgs e)
		{
			// Recomputed at load because property values set before the control was loaded may
			// depend on images assigned after them.
			UpdateCoordinateSystemImageStretched();
		}

		#endregion
	}

	#endregion
}
