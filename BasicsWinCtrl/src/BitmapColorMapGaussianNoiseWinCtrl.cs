/*
 * Shows the mean, standard deviation and channel synchronization of a BitmapColorMapGaussianNoise
 * in two number fields and a check box, and writes user entries straight back to the map. Values
 * reach the controls through UpdateToControl, which runs on construction and whenever ImageInfo is
 * set. They return to the map through UpdateFromControl on ValueEntered and CheckedChanged, and a
 * flag keeps the two directions from running into each other. Layout is redone on Load and on
 * every size change.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;

using Basics;

using M = System.Math;

#endregion

namespace BasicsWinCtrl
{
	/// <summary>
	/// Parameter panel of a BitmapColorMapGaussianNoise: mean and standard deviation of the noise
	/// (fractions of the colour range) and whether the channels get the same noise.
	/// </summary>
	internal class BitmapColorMapGaussianNoiseWinCtrl : BaseControl
	{

		UnitNumberWinCtrl un_Mean;
		UnitNumberWinCtrl un_StandardDeviation;
		CheckBox cb_SynchronizeChannels;

		public BitmapColorMapGaussianNoiseWinCtrl (BitmapColorMapGaussianNoise BitmapColorMap)
		{
			// The map must be assigned before any control is filled, because UpdateToControl at
			// the end of the constructor reads it.
			this.BitmapColorMap = BitmapColorMap;
			un_Mean = new();
			un_Mean.SizeAutoAdapt = true;
			un_Mean.LabelText = "mean";
			un_StandardDeviation = new();
			un_StandardDeviation.SizeAutoAdapt = true;
			un_StandardDeviation.LabelText = "standard deviation";
			cb_SynchronizeChannels = new CheckBox();
			cb_SynchronizeChannels.Text = "synchronized channels";
			cb_SynchronizeChannels.AutoSize = true;
			Controls_Add(un_Mean);
			Controls_Add(un_StandardDeviation);
			Controls_Add(cb_SynchronizeChannels);
			Load += UpdateControl;
			SizeChanged += UpdateControl;
			un_Mean.ValueEntered += UpdateFromControl;
			un_StandardDeviation.ValueEntered += UpdateFromControl;
			cb_SynchronizeChannels.CheckedChanged += UpdateFromControl;
			UpdateToControl();
		}

		/// <summary>
		/// Setting the image info refills all controls from the map.
		/// </summary>
		public ImageInfo ImageInfo
		{ get { return ImageInfo_; } set { ImageInfo_ = value; UpdateToControl(); } }
		ImageInfo ImageInfo_;

		public BitmapColorMapGaussianNoise BitmapColorMap { get; private set; }

		void UpdateControl ()
		{
			// The two number controls share the width; the check box goes below them.
			int Width = (ClientRectangle.Width - dX) / 2;
			// Example: a client width of 300 with dX 10 gives 145 for each field; the mean sits at
			// the left edge and the standard deviation is right-aligned, leaving a gap of dX plus
			// any odd pixel.
			un_Mean.Width = Width;
			un_StandardDeviation.Width = Width;
			un_Mean.Location = new Point(ClientRectangle.Left, ClientRectangle.Top);
			un_StandardDeviation.Location = new Point(ClientRectangle.Right - un_StandardDeviation.Width, ClientRectangle.Top);
			int hMaxUN = M.Max(un_Mean.Height, un_StandardDeviation.Height);
			cb_SynchronizeChannels.Location = new Point(ClientRectangle.Left, ClientRectangle.Top + hMaxUN + dY);
			// With HeightAutoAdapt the height is recomputed so that the client area ends exactly
			// at the bottom of the check box.
			if (HeightAutoAdapt)
				Height = SizeFromClientSize(new Size(ClientRectangle.Width, cb_SynchronizeChannels.Bottom - ClientRectangle.Top)).Height;
		}

		void UpdateControl (object ss, EventArgs ee)
		{ UpdateControl(); }

		/// <summary>
		/// Guards against writing half-updated values back while the controls are being filled.
		/// </summary>
		bool UpdateToControlActive = false;

		void UpdateToControl ()
		{
			if (UpdateToControlActive)
				return;
			// Setting Checked below raises CheckedChanged, which calls UpdateFromControl while the
			// controls are still being filled; the flag makes that call return at once.
			UpdateToControlActive = true;
			// The finally block resets the flag even when filling throws, so later user entries
			// are still written back; the exception itself goes to ExceptionRequest.
			try
			{
				try
				{
					un_Mean.Value = BitmapColorMap.Mean;
					un_StandardDeviation.Value = BitmapColorMap.StandardDeviation;
					cb_SynchronizeChannels.Checked = BitmapColorMap.SynchronizeChannels;
					UpdateToolTip();
				}
				catch (Exception exc)
				{ ExceptionRequest(GetType().Name + ".UpdateToControl: Exception assigning data to control.", exc); }
			}
			finally { UpdateToControlActive = false; }
		}

		void UpdateFromControl ()
		{
			if (UpdateToControlActive)
				return;
			// Every entry writes all three values from the controls to the map, not just the one
			// that changed.
			BitmapColorMap.Mean = un_Mean.Value.ToFloat();
			BitmapColorMap.StandardDeviation = un_StandardDeviation.Value.ToFloat();
			BitmapColorMap.SynchronizeChannels = cb_SynchronizeChannels.Checked;
			UpdateToolTip();
		}

		void UpdateFromControl (object sender, EventArgs args)
		{ UpdateFromControl(); }

		void UpdateToolTip ()
		{
			un_Mean.BaseControlLabelled.ToolTip_Caption = "Mean of the noise, added to all values.\nAs fraction of the color range (0..1).";
			un_StandardDeviation.BaseControlLabelled.ToolTip_Caption = "Standard deviation of the noise.\nAs fraction of the color range (0..1).";
		}
	}

}
