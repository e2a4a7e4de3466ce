/*
 * Edits the color range and denominator channel of a BitmapColorMapFromColorRatio through two
 * labelled number fields and a channel selector. The constructor builds and wires the child
 * controls, then copies the map's range into the fields. Entering a value in either field writes
 * both fields back to the map as a new range, while a channel change writes the selected channel
 * straight to the map. Layout is redone on load and on each resize. A flag blocks writes to the
 * map while values are being copied into the fields.
 */
#region Using directives

using System;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;

using Basics;


using M = System.Math;

using static System.Math;
using static Basics.ClassExtensions;
using static BasicsWinCtrl.ClassExtensions;

#endregion

namespace BasicsWinCtrl
{
	internal class BitmapColorMapFromColorRatioWinCtrl : BaseControl
	{

		ColorChannelSelectorWinCtrl ccs_ColorChannel;
		UnitNumberWinCtrl un_Min;
		UnitNumberWinCtrl un_Max;

		public BitmapColorMapFromColorRatioWinCtrl (BitmapColorMapFromColorRatio BitmapColorMap)
		{
			this.BitmapColorMap = BitmapColorMap;
			un_Min = new();
			un_Min.SizeAutoAdapt = true;
			un_Min.LabelText = "minimum";
			un_Max = new();
			un_Max.SizeAutoAdapt = true;
			un_Max.LabelText = "maximum";
			ccs_ColorChannel = new();
			ccs_ColorChannel.ColorChannelMax = 1;
			ccs_ColorChannel.ColorChannelsAvailable = ColorsRGB.RGB.ToColorChannels();
			// Empty selection is disallowed and B is preselected, so the handler below can read
			// ColorChannels[0] without an empty-array check.
			ccs_ColorChannel.ColorChannelsEmptyAllowed = false;
			ccs_ColorChannel.ColorChannels = new ColorChannel [] { ColorChannel.B };
			Controls_Add(un_Min);
			Controls_Add(un_Max);
			Controls_Add(ccs_ColorChannel);
			Load += UpdateControl;
			SizeChanged += UpdateControl;
			un_Min.ValueEntered += UpdateFromControl;
			un_Max.ValueEntered += UpdateFromControl;
			ccs_ColorChannel.ColorChannelsChanged += (ss, ee) => { if (BitmapColorMap != null) BitmapColorMap.ColorChannelDenominator = ccs_ColorChannel.ColorChannels[0]; };
			UpdateToControl();
		}

		public ImageInfo ImageInfo
		{ get { return ImageInfo_; } set { ImageInfo_ = value; UpdateToControl(); } }
		ImageInfo ImageInfo_;

		public BitmapColorMapFromColorRatio BitmapColorMap { get; private set; }

		void UpdateControl ()
		{
			Size SizeIcon = ToolStripBarIconSize.ToSize().Inflate(ButtonImagePadding);
			// Each number field gets half of the width left after the icon-sized selector and two
			// dX gaps; for example a 300 client width, 24 icon width and dX 4 give (300 - 24 - 8)
			// / 2 = 134.
			int Width = (ClientRectangle.Width - SizeIcon.Width - 2 * dX) / 2;
			un_Min.Width = Width;
			un_Max.Width = Width;
			int hMaxUN = M.Max(un_Min.Height, un_Max.Height);
			ccs_ColorChannel.Size = SizeIcon;
			// Centers the selector vertically against the taller number field, clamped to the top
			// when the selector is taller.
			ccs_ColorChannel.Location = new Point(ClientRectangle.Left, ClientRectangle.Top + M.Max(0, (hMaxUN - ccs_ColorChannel.Height) / 2));
			int Left = ccs_ColorChannel.Right + dX;
			un_Min.Location = new Point(Left, ClientRectangle.Top);
			// The maximum field is right-aligned, so any odd leftover pixel ends up in the gap
			// between the fields.
			un_Max.Location = new Point(ClientRectangle.Right - un_Max.Width, ClientRectangle.Top);
			if (HeightAutoAdapt)
				Height = SizeFromClientSize(new Size(ClientRectangle.Width, M.Max(hMaxUN, ccs_ColorChannel.Height))).Height;
		}

		void UpdateControl (object ss, EventArgs ee)
		{ UpdateControl(); }

		bool UpdateToControlActive = false;

		void UpdateToControl ()
		{
			// Guards against re-entry if assigning a field value raises events that lead back
			// here.
			if (UpdateToControlActive)
				return;
			UpdateToControlActive = true;
			try
			{
				try
				{
					RangeScalar<float> ColorRange = BitmapColorMap.ColorRange;
					un_Min.Value = ColorRange.Min;
					un_Max.Value = ColorRange.Max;
					UpdateToolTip();
				}
				catch (Exception exc)
				{ ExceptionRequest(GetType().Name + ".BitmapColorMapFromColorRatioWinCtrl: Exception assigning data to control.", exc); }
			}
			finally { UpdateToControlActive = false; }
		}

		void UpdateToControl (object sender, EventArgs args)
		{ UpdateToControl(); }

		void UpdateFromControl ()
		{
			if (UpdateToControlActive) // not updating from property edit control but property changed
				return;
			// Both fields are read together, so editing one bound rebuilds the whole range from
			// the current values of both.
			BitmapColorMap.ColorRange = new RangeScalar<float>(un_Min.Value.ToFloat(), un_Max.Value.ToFloat());
			UpdateToolTip();
		}

		void UpdateFromControl (object sender, EventArgs args)
		{ UpdateFromControl(); }

		void UpdateToolTip ()
		{
			un_Min.BaseControlLabelled.ToolTip_Caption = "Minimum of the color range.\nThis value will be scaled to 0 in mapped color.";
			un_Max.BaseControlLabelled.ToolTip_Caption = "Maximum of the color range.\nThis value will be scaled to 1 in mapped color";
		}
	}

}
