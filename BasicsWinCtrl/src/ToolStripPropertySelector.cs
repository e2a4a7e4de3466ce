/*
 * A generic drop-down tool-strip button whose menu lists values from a caller-supplied source and
 * whose top-level image tracks the chosen value, built on a menu item that draws a checked or
 * unchecked image and a checked frame. The selector keeps all its callbacks and flags in one
 * GeneratorData instance; most callback setters clear the drop-down so the next opening rebuilds
 * it. When a user picks an entry, Assign decides whether it becomes PropObjSelected, which then
 * refreshes the image and raises PropObjSelectedChanged. The rest of the file holds small
 * event-argument types for tooltips and slider contours.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
	public class ToolStripPropertySelector<PropType> : ToolStripSelectorItem
	{
		/// <summary>
		/// Holds the value source, display callbacks and flags a selector needs, so one
		/// configuration can be copied and handed to the GeneratorData constructor.
		/// </summary>
		public class GeneratorData : ICloneable
		{
			private PropType PropObjSelected_;
			public PropType PropObjSelected
			{
				get { return PropObjSelected_; }
				set { PropObjSelected_ = value; }
			}
			public Func<PropType[]> GetPropObj;
			public Func<PropType, Image> ToImage;
			public Func<PropType, string> ToText;
			public Func<PropType, string> ToToolTip;
			public Func<PropType, bool> Assign;
			public Func<PropType, bool> CheckItem;
			public bool UpdateBeforeOpening = false;
			public bool UpdateTopLevelImageOnSelection = true;
			public bool CheckSelected = true;

			public GeneratorData()
			{
				// The default check mark compares each listed value with this instance's own
				// PropObjSelected through Equals.
				CheckItem = (ox) => ox.Equals(PropObjSelected);
			}

			#region ICloneable Members

			public virtual object Clone()
			{
				return new GeneratorData()
				{
					UpdateTopLevelImageOnSelection = UpdateTopLevelImageOnSelection,
					UpdateBeforeOpening = UpdateBeforeOpening,
					GetPropObj = GetPropObj,
					ToImage = ToImage,
					ToText = ToText,
					ToToolTip = ToToolTip,
					Assign = Assign,
					PropObjSelected = PropObjSelected,
					CheckSelected = CheckSelected,
					CheckItem = CheckItem,
				};
			}

			#endregion
		}

		private static IconSize ToolStripBarIconSize { get { return BaseControl.ToolStripBarIconSize; } }

		private GeneratorData Data_ = new GeneratorData();

		private PropType[] PropObj = new PropType[] { };
		private bool PropObjSelectedActive = false;

		public ToolStripPropertySelector()
		{
			DropDownOpening += ToolStripPropertySelector_DropDownOpening;
		}
		/// <summary>
		/// ToImage runs once inside its setter before PropObjSelected is set, so it must accept
		/// default(PropType). The selected value is assigned last, and the image and tooltip are
		/// then set explicitly, because the PropObjSelected setter returns early when the value
		/// equals the current one, for example default.
		/// </summary>
		public ToolStripPropertySelector(
			PropType PropObjSelected,
			Func<PropType[]> GetPropObj,
			Func<PropType, Image> ToImage,
			Func<PropType, string> ToText,
			Func<PropType, string> ToToolTip,
			Func<PropType, bool> Assign)
			: this()
		{
			this.GetPropObj = GetPropObj;
			this.ToImage = ToImage;
			this.ToText = ToText;
			this.ToToolTip = ToToolTip;
			this.Assign = Assign;
			this.PropObjSelected = PropObjSelected;
			Images(Data_.ToImage(PropObjSelected));
			ToolTipText = Data_.ToText(PropObjSelected);
		}
		/// <summary>
		/// Passes the callbacks through the main constructor, then copies the three flags;
		/// CheckItem is not copied, so the selector keeps its default comparison.
		/// </summary>
		public ToolStripPropertySelector(GeneratorData GeneratorData)
			: this(GeneratorData.PropObjSelected, GeneratorData.GetPropObj, GeneratorData.ToImage, GeneratorData.ToText, GeneratorData.ToToolTip, GeneratorData.Assign)
		{
			Data_.UpdateTopLevelImageOnSelection = GeneratorData.UpdateTopLevelImageOnSelection;
			Data_.UpdateBeforeOpening = GeneratorData.UpdateBeforeOpening;
			Data_.CheckSelected = GeneratorData.CheckSelected;
		}

		public PropType PropObjSelected
		{
			get { return Data_.PropObjSelected; }
			set
			{
				lock (this)
				{
					// Setting the same value again (by Object.Equals) neither redraws nor raises
					// PropObjSelectedChanged.
					if (Object.Equals(Data_.PropObjSelected, value) || PropObjSelectedActive) return;
					try
					{
						PropObjSelectedActive = false;
						Data_.PropObjSelected = value;
						if (Data_.UpdateTopLevelImageOnSelection) Images(Data_.ToImage(value));
						if (PropObjSelectedChanged != null) PropObjSelectedChanged(this, EventArgs.Empty);
					}
					finally
					{
						PropObjSelectedActive = false;
					}
				}
			}
		}
		public event EventHandler PropObjSelectedChanged;
		public Func<PropType[]> GetPropObj
		{
			get { return Data_.GetPropObj; }
			set
			{
				// Unlike ToText and ToToolTip, a null value source is rejected rather than
				// replaced with a default.
				if (value == null) throw new Exception("ToolStripPropertySelector<" + typeof(PropType).Name + ">.set_GetPropObj: Property getter 'GetPropObj' cannot be null.");
				Data_.GetPropObj = value;
				// Emptying the items makes the next DropDownOpening call GetPropObj again and
				// rebuild the list.
				DropDownItems.Clear();
			}
		}
		public Func<PropType, Image> ToImage
		{
			get { return Data_.ToImage; }
			set
			{
				if (value == null) throw new Exception("ToolStripPropertySelector<" + typeof(PropType).Name + ">.set_ToImage: Image getter 'ToImage' cannot be null.");
				Data_.ToImage = value;
				if (Data_.UpdateTopLevelImageOnSelection) Images(Data_.ToImage(PropObjSelected));
				DropDownItems.Clear();
			}
		}
		public Func<PropType, string> ToText
		{
			get { return Data_.ToText; }
			set
			{
				// A null text callback becomes one that returns an empty string, so the later
				// calls never need a null check.
				if (value == null) value = (ox) => string.Empty;
				Data_.ToText = value;
				DropDownItems.Clear();
				// The top-level tooltip shows ToText of the selected value, not ToToolTip.
				ToolTipText = Data_.ToText(Data_.PropObjSelected);
			}
		}
		public Func<PropType, string> ToToolTip
		{
			get { return Data_.ToToolTip; }
			set
			{
				if (value == null) value = (ox) => string.Empty;
				Data_.ToToolTip = value;
				DropDownItems.Clear();
			}
		}
		public Func<PropType, bool> Assign
		{
			get { return Data_.Assign; }
			set
			{
				if (value == null) throw new Exception("ToolStripPropertySelector<" + typeof(PropType).Name + ">.set_Assign: Assign handler 'Assign' cannot be null.");
				Data_.Assign = value;
			}
		}
		public Func<PropType, bool> CheckItem
		{
			get { return Data_.CheckItem; }
			set
			{
				Data_.CheckItem = value;
				// Only a non-null callback turns CheckSelected back on; clearing it leaves the
				// flag as it was, and opening then unchecks every item.
				if (Data_.CheckItem != null) Data_.CheckSelected = true;
			}
		}
		public bool CheckSelected
		{
			get
			{
				return Data_.CheckSelected;
			}
			set
			{
				Data_.CheckSelected = value;
			}
		}
		public bool UpdateTopLevelImageOnSelection
		{
			get
			{
				return Data_.UpdateTopLevelImageOnSelection;
			}
			set
			{
				Data_.UpdateTopLevelImageOnSelection = value;
			}
		}
		public bool UpdateBeforeOpening
		{
			get
			{
				return Data_.UpdateBeforeOpening;
			}
			set
			{
				Data_.UpdateBeforeOpening = value;
			}
		}
		/// <summary>
		/// Returns a copy made by Clone, so changing its fields does not change this selector's own
		/// settings.
		/// </summary>
		public GeneratorData Data
		{
			get
			{
				return Data_.Clone() as GeneratorData;
			}
		}
		/// <summary>
		/// A non-null image pins the top-level picture and stops selections from replacing it;
		/// assigning null only turns automatic updates back on and leaves the current picture.
		/// </summary>
		public override Image Image
		{
			set
			{
				if (value != null)
				{
					UpdateTopLevelImageOnSelection = false;
					base.Images(value);
				}
				else
				{
					UpdateTopLevelImageOnSelection = true;
				}
			}
		}

		private void ToolStripPropertySelector_DropDownOpening(object sender, EventArgs e)
		{
			if (Data_.UpdateBeforeOpening) DropDownItems.Clear();
			// Items are built only here, one per value in PropObj and in the same order, which
			// keeps DropDownItems[i] matched to PropObj[i] in the check loops below.
			if (DropDownItems.Count == 0)
			{
				PropObj = Data_.GetPropObj();
				// One handler serves every item: each item's Name holds its index as text, so
				// clicking the item named "2" looks up PropObj[2] and selects it only if Assign
				// returns true.
				EventHandler Handler = (ss, ee) =>
				{
					var Selected = PropObj[int.Parse((ss as ToolStripMenuItem).Name)];
					if (Data_.Assign(Selected)) PropObjSelected = Selected;
				};
				var Items = new ToolStripMenuItem[PropObj.Length];
				PropType PropItem;
				for (int i = 0; i < PropObj.Length; i++)
				{
					PropItem = PropObj[i];
					Items[i] = BaseControl.ToolStripMenuItemNew(Data_.ToImage(PropItem), Data_.ToText(PropItem), Handler);
					Items[i].ToolTipText = Data_.ToToolTip(PropItem);
					Items[i].Name = i.ToString();
					Items[i].Tag = PropItem;
				}
				DropDownItems.AddRange(Items);
			}
			// Check marks are refreshed on every opening, even when the items are reused, so they
			// follow the current selection.
			if (Data_.CheckItem == null || !Data_.CheckSelected)
			{
				for (int i = 0; i < PropObj.Length; i++) (DropDownItems[i] as ToolStripMenuItem).Checked = false;
			}
			else
			{
				for (int i = 0; i < PropObj.Length; i++) (DropDownItems[i] as ToolStripMenuItem).Checked = Data_.CheckItem(PropObj[i]);
			}
		}
	}

	/// <summary>
	/// Menu item that draws one of two same-sized images into its own bitmap depending on Checked,
	/// and can refuse to open its drop-down while unchecked.
	/// </summary>
	public class ToolStripSelectorItem : ToolStripMenuItem
	{
		private Image ImageChecked_;
		private Image ImageUnchecked_;

		private Pen CheckedFramePen1;
		private Pen CheckedFramePen2;

		public bool CheckedEnablesDropDownItems = true;

		public ToolStripSelectorItem()
		{
			CheckedFramePen1 = new Pen(Color_Selector);
			CheckedFramePen2 = new Pen(Color.White);
			CheckedFramePen2.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
			CheckedChanged += UpdateImage;
			DropDown.Opening += DropDown_Opening;
		}
		public ToolStripSelectorItem(Image ImageChecked)
			: this()
		{
			Images(ImageChecked);
		}
		public ToolStripSelectorItem(Image ImageChecked, Image ImageUnchecked)
			: this()
		{
			Images(ImageChecked, ImageUnchecked);
		}
		/// <summary>
		/// Moves the sub-items out of From rather than sharing them, so From ends with an empty
		/// drop-down.
		/// </summary>
		public ToolStripSelectorItem(ToolStripMenuItem From)
			: this()
		{
			DropDownItems.AddRange(From.DropDownItems.ToArray());
			From.DropDownItems.Clear();
			ToolTipText = From.ToolTipText;
			Text = From.Text;
			if (From.Image != null) Images(From.Image);
		}
		public void Images(Image ImageChecked)
		{
			Images(ImageChecked, null);
		}
		public void Images(Image ImageChecked, Image ImageUnchecked)
		{
			if (ImageChecked == null) throw new Exception("ToolStripSelectorItem.Images: ImageChecked cannot be null.");
			// Without an unchecked image, one is made from the checked image with
			// TransformSaturation(0.3f); both must then match in size.
			if (ImageUnchecked == null) ImageUnchecked = ImageChecked.TransformSaturation(0.3f);
			if (ImageChecked.Size != ImageUnchecked.Size) throw new Exception("ToolStripSelectorItem.Images: Size mismatch: ImageChecked.Size = " + ImageChecked.Size.ToString() + ", ImageUnchecked.Size = " + ImageUnchecked.Size.ToString() + ".");
			ImageChecked_ = ImageChecked;
			ImageUnchecked_ = ImageUnchecked;
			// A new bitmap, copied from the unchecked image, is created only when there is none or
			// the size changed; otherwise the existing bitmap is redrawn in place.
			if (base.Image == null || base.Image.Size != ImageChecked.Size) base.Image = new Bitmap(ImageUnchecked);
			else UpdateImage();
		}
		public Image ImageChecked
		{
			get
			{
				return ImageChecked_;
			}
		}
		public Image ImageUnchecked
		{
			get
			{
				return ImageUnchecked_;
			}
		}
		/// <summary>
		/// Blocks direct assignment so the displayed bitmap always comes from Images.
		/// </summary>
		public override Image Image
		{
			set
			{
				throw new Exception("ToolStripSelectorItem.set_Image: Use Images to assign.");
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (Checked && Enabled)
			{
				CheckedFramePen2.Color = BackColor.Lighten(32);
				Rectangle R1;
				// Horizontal and vertical parents deflate the item size differently before the
				// frame is drawn.
				if (Parent.Orientation == Orientation.Horizontal) R1 = this.Size.Deflate(1, 1).ToRectangle();
				else R1 = this.Size.Deflate(1).ToRectangle();
				// Draws a translucent fill (alpha 30 over the selector blue), a solid outline, and
				// dotted lines one pixel inside the left and right edges in a lightened back
				// color.
				e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(30, CheckedFramePen1.Color)), R1);
				e.Graphics.DrawRectangle(CheckedFramePen1, R1);
				Rectangle R2 = R1.Shrink(1);
				e.Graphics.DrawLine(CheckedFramePen2, R2.TopLeft(), R2.BottomLeft());
				e.Graphics.DrawLine(CheckedFramePen2, R2.TopRight(), R2.BottomRight());
			}
		}
		private static readonly Color Color_Selector = Color.FromArgb(51, 153, 255);

		private void UpdateImage(object sender, EventArgs e)
		{
			UpdateImage();
		}
		/// <summary>
		/// Redraws the current bitmap in place: cleared to transparent, then overdrawn at the
		/// origin with the image that matches Checked.
		/// </summary>
		private void UpdateImage()
		{
			Image I = Image;
			Graphics G = Graphics.FromImage(I);
			I.Clear(Color.Transparent);
			if (Checked) G.DrawImage(ImageChecked_, Point.Empty);
			else G.DrawImage(ImageUnchecked_, Point.Empty);
			Invalidate();
		}
		private void DropDown_Opening(object sender, CancelEventArgs e)
		{
			// With the flag on, an unchecked item cancels its drop-down's opening; with it off,
			// opening is never cancelled here.
			if (CheckedEnablesDropDownItems) e.Cancel = !Checked;
		}
	}

	/// <summary>
	/// Tooltip arguments that also carry the grid cell they refer to.
	/// </summary>
	public class ToolTipDataGridViewEventArgs : ToolTipEventArgs
	{
		public DataGridViewCell Cell;

		public ToolTipDataGridViewEventArgs()
		{
			ToolTipText = string.Empty;
		}
		public ToolTipDataGridViewEventArgs(string ToolTipText, DataGridViewCell Cell) : base(ToolTipText)
		{
			this.Cell = Cell;
		}
	}

	/// <summary>
	/// Tooltip arguments whose text is an empty string unless a value is given.
	/// </summary>
	public class ToolTipEventArgs : EventArgs
	{
		public string ToolTipText;

		public ToolTipEventArgs()
		{
			ToolTipText = string.Empty;
		}
		public ToolTipEventArgs(string ToolTipText)
		{
			this.ToolTipText = ToolTipText;
		}
	}

	/// <summary>
	/// Adds a typed object that the tooltip text describes.
	/// </summary>
	public class ToolTipEventArgs<T> : ToolTipEventArgs
	{
		public T ToolTipObject;

		public ToolTipEventArgs() : base() { }
	}

	/// <summary>
	/// Carries an array of callbacks, each turning a rectangle into a graphics path.
	/// </summary>
	public class SliderContoursEventArgs : EventArgs
	{
		private Func<System.Drawing.RectangleF, System.Drawing.Drawing2D.GraphicsPath>[] SliderContours_;
		public Func<System.Drawing.RectangleF, System.Drawing.Drawing2D.GraphicsPath>[] SliderContours
		{
			get { return SliderContours_; }
		}
		public SliderContoursEventArgs(Func<System.Drawing.RectangleF, System.Drawing.Drawing2D.GraphicsPath>[] SliderContours)
		{
			SliderContours_ = SliderContours;
		}
	}
}
