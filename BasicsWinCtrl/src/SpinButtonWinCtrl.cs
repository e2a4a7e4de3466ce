using System;
using System.Windows.Forms;
using System.Drawing;

namespace BasicsWinCtrl
{
	/// <summary>
	///   A control with two buttons to increase (more) or decrease (less) something.
	/// </summary>
	public class SpinButtonWinCtrl : BaseControl
	{
		#region ----------------------------------------------------------------- CONSTRUCTORS ----

		/// <summary>
		///   Constructor that creates a horizontal spin button with buttons "<" and ">"
		/// </summary>
		public SpinButtonWinCtrl()
			: this("<", ">")
		{ }

		/// <summary>
		///   Constructor that creates the horizontal spin button with custom button titles.
		/// </summary>
		public SpinButtonWinCtrl(string TextLessButton, string TextMoreButton)
		{
			// Button initialization
			bt_More = new Button();
			bt_More.Text = TextMoreButton;
			bt_Less = new Button();
			bt_Less.Text = TextLessButton;
			bt_Less.Location = new Point(0, 0);
			// Form initialization
			Controls.Add(bt_Less);
			Controls.Add(bt_More);
			// Size is set before the handlers below are registered, so this does not trigger
			// UpdateControl. The first layout runs on Load, SizeChanged or FontChanged.
			// MinimumSize is set only by the Orientation setter.
			Size = new Size(2 * bt_WidthMin, bt_HeightMin);
			// Event handlers registration
			SizeChanged += new System.EventHandler((object sender, EventArgs e) => { UpdateControl(); });
			// All three events lead to UpdateControl, which itself changes Font and Size. The
			// UpdateControlActive flag stops the re-entry this causes.
			Load += new System.EventHandler((object sender, EventArgs e) => { UpdateControl(); });
			FontChanged += new System.EventHandler((object sender, EventArgs e) => { UpdateControl(); });
			DoubleBuffered = true;
		}

		#endregion -------------------------------------------------------------- CONSTRUCTORS ----

		#region ------------------------------------------------------------------ FIELDS/PROPS ----

		private Button bt_More;
		private Button bt_Less;
		private const float WidthToHeightRatio = 1.2f;
		private int bt_HeightMin = 14;
		private int bt_WidthMin = 15;
		private float FontSizeMin = 4.8f;
		private float FontSizeMax = 100f;
		private Orientation Orientation_ = Orientation.Horizontal;
		/// <summary>
		///   Gets or sets the button Orientation. If set to Vertical, the Less button is at the top,
		///   otherwise at the left side.
		/// </summary>
		public Orientation Orientation
		{
			get { return Orientation_; }
			set
			{
				// An unchanged value returns early, so no relayout happens and no event is raised.
				if (Orientation_ == value) return;
				Orientation_ = value;
				switch (Orientation_)
				{
					// Two buttons at minimum size: 30 x 14 side by side, 15 x 28 stacked.
					case Orientation.Horizontal: this.MinimumSize = new Size(2 * bt_WidthMin, bt_HeightMin); break;
					case Orientation.Vertical: this.MinimumSize = new Size(bt_WidthMin, 2 * bt_HeightMin); break;
				}
				UpdateControl();
				if (OrientationChanged != null) OrientationChanged(this, EventArgs.Empty);
			}
		}
		/// <summary>
		///   Event raised when <see cref="Orientation">Orientation</see> propety has changed.
		/// </summary>
		public event EventHandler OrientationChanged;

		/// <summary>
		///   The enumeration type defines the size modes that can automatically aligned.
		/// </summary>
		public enum AutoAdjustModes
		{
			/// <summary>Disable auto adjusting the controls size (default mode).</summary>
			None,
			/// <summary>Autoadjust the controls Width.</summary>
			Width,
			/// <summary>Autoadjust the controls Height.</summary>
			Height,
		};
		AutoAdjustModes AutoAdjustMode_ = AutoAdjustModes.None;
		/// <summary>
		///   Gets or sets if and how to autoadjust image size.
		/// </summary>
		public AutoAdjustModes AutoAdjustMode
		{
			get { return AutoAdjustMode_; }
			set
			{
				if (AutoAdjustMode_ == value) return;
				AutoAdjustMode_ = value;
				if (AutoAdjustModeChanged != null) AutoAdjustModeChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>Event fired when the <see cref="AutoAdjustMode">AutoAdjustMode</see> property changed.</summary>
		public event EventHandler AutoAdjustModeChanged;
		/// <summary>
		///   Gets the Less Button.
		/// </summary>
		public Button Button_Less
		{ get { return bt_Less; } }

		/// <summary>
		///   Gets the More Button.
		/// </summary>
		public Button Button_More
		{ get { return bt_More; } }
		#endregion ---------------------------------------------------------------- FIELDS/PROPS ----

		#region ---------------------------------------------------------------------- METHODS ----

		/// <summary>
		///   Calculates the Button Size, depending on the width
		///   using the 6/5 proportion between width and height. If necessary, the width is enlarged
		///   to be at least WidthMin, and the height is calculated with the same proportion.
		/// </summary>
		/// <param name="ButtonWidth"></param>
		/// <returns></returns>
		public Size ButtonSizeFromButtonWidth(int ButtonWidth)
		{ return new Size(ButtonWidth, Math.Max(bt_HeightMin, (int)(ButtonWidth / WidthToHeightRatio))); }

		/// <summary>
		///   Calculates the Button Size, depending on the height
		///   using the 6/5 proportion between width and height. If necessary, the height is enlarged
		///   to be at least HeightMin, and the width is calculated with the same proportion.
		/// </summary>
		/// <param name="ButtonHeight"></param>
		/// <returns></returns>
		public Size ButtonSizeFromButtonHeight(int ButtonHeight)
		{
			// Only the width is clamped here. Example: height 20 gives 20 * 1.2 = 24, so 24 x 20;
			// height 10 gives 15 x 10.
			return new Size(Math.Max(bt_WidthMin, (int)(ButtonHeight * WidthToHeightRatio)), ButtonHeight);
		}

		/// <summary>
		///   Guesses the control size from a suggested width using the 6/5 proportion between width and height.
		///   If necessary, the width is enlarged
		///   to be at least WidthMin, and the height is calculated with the same proportion.
		///   The result depends on <see cref="Orientation">Orientation</see> property.
		/// </summary>
		/// <param name="width">Suggested width, can also be 0.</param>
		/// <returns>New control size.</returns>
		public Size SizeFromWidth(int width)
		{
			Size s;
			switch (Orientation_)
			{
				// Example: width 60 gives buttons 30 wide and max(14, (int)(30 / 1.2) = 25) high,
				// so 60 x 25. Vertically, width 30 gives 30 x 50. ButtonSizeFromButtonWidth clamps
				// only the height, so width 0 gives 0 x 14.
				case Orientation.Horizontal: s = ButtonSizeFromButtonWidth(width / 2); return new Size(2 * s.Width, s.Height);
				default: s = ButtonSizeFromButtonWidth(width); return new Size(s.Width, 2 * s.Height);
			}
		}

		/// <summary>
		///   Guesses the control size from a suggested height using the 6/5 proportion between width and height.
		///   If necessary, the height is enlarged to be at least HeightMin, and the width is calculated with the same 
		///   proportion.
		///   The result depends on <see cref="Orientation">Orientation</see> property.
		/// </summary>
		/// <param name="height">Suggested height, can also be 0.</param>
		/// <returns>New control size.</returns>
		public Size SizeFromHeight(int height)
		{
			Size s;
			switch (Orientation_)
			{
				// Example: height 20 gives buttons 24 x 20, so 48 x 20 side by side. Vertically,
				// height 40 gives buttons 24 x 20, so 24 x 40.
				case Orientation.Horizontal: s = ButtonSizeFromButtonHeight(height); return new Size(2 * s.Width, s.Height);
				default: s = ButtonSizeFromButtonHeight(height / 2); return new Size(s.Width, 2 * s.Height);
			}
		}

		/// <summary>
		///   Gets or sets the context menu of the control and both buttons.
		/// </summary>
		public override ContextMenuStrip ContextMenuStrip
		{
			get { return base.ContextMenuStrip; }
			set
			{
				base.ContextMenuStrip = value;
				// The buttons cover the control and receive their own mouse input, so each needs
				// the menu too.
				bt_Less.ContextMenuStrip = value;
				bt_More.ContextMenuStrip = value;
			}
		}
		bool UpdateControlActive = false;
		/// <summary>
		///   Updates the control size and appearance according to <see cref="Orientation">Orientation</see>.
		/// </summary>
		private void UpdateControl()
		{
			// lock is re-entrant on the same thread, so this flag is what stops the nested calls
			// caused by the Font and Size changes below.
			if (UpdateControlActive) return;
			lock (this)
			{
				UpdateControlActive = true;
				this.SuspendLayout();
				try
				{
					// Calculate button size
					Size s = Size.Empty;
					switch (Orientation_)
					{
						case Orientation.Horizontal:
							s = new Size(Math.Max(bt_WidthMin, this.ClientSize.Width / 2),
								Math.Max(bt_HeightMin, this.ClientSize.Height));
							break;
						case Orientation.Vertical:
							s = new Size(Math.Max(bt_WidthMin, this.ClientSize.Width),
								Math.Max(bt_HeightMin, this.ClientSize.Height / 2));
							break;
					}
					// Apply auto adjust mode
					switch (AutoAdjustMode_)
					{
						// Height mode derives height from width: width 30 gives height max(14, 25)
						// = 25. Width mode derives width from height: height 20 gives width
						// max(15, 24) = 24.
						case AutoAdjustModes.Height: s = ButtonSizeFromButtonWidth(s.Width); break;
						case AutoAdjustModes.Width: s = ButtonSizeFromButtonHeight(s.Height); break;
					}
					bt_Less.Size = s;
					bt_More.Size = s;
					// Scale button Font size
					float fontZoom = Math.Min((float)s.Width / (float)bt_WidthMin, (float)s.Height / (float)bt_HeightMin);
					this.Font = new Font(this.Font.Name, Math.Min(FontSizeMin * fontZoom, FontSizeMax), FontStyle.Bold);
					// Place second button next to the first one
					switch (Orientation_)
					{
						// Starting one pixel back makes the two borders share a line, so the total
						// extent is 2 * button size - 1.
						case Orientation.Horizontal: bt_More.Location = new Point(bt_Less.Right - 1, bt_Less.Top); break;
						case Orientation.Vertical: bt_More.Location = new Point(bt_Less.Left, bt_Less.Bottom - 1); break;
					}
					// The HeightAutoAdapt and WidthAutoAdapt flags take precedence. AutoAdjustMode
					// resizes the control only when neither is set.
					if (HeightAutoAdapt && WidthAutoAdapt) this.Size = new Size(bt_More.Right, bt_More.Bottom);
					else if (HeightAutoAdapt) this.Height = bt_More.Bottom;
					else if (WidthAutoAdapt) this.Width = bt_More.Right;
					else
					{
						switch (AutoAdjustMode_)
						{
							case AutoAdjustModes.Height: this.Height = bt_More.Bottom; break;
							case AutoAdjustModes.Width: this.Width = bt_More.Right; break;
						}
					}
				}
				finally
				{
					UpdateControlActive = false;
					this.ResumeLayout();
				}
			}
		}
		#endregion ------------------------------------------------------------------- METHODS ----
	}

}
