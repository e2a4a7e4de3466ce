using System;
using System.Data.Linq;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Drawing.Imaging;
using Basics;

namespace BasicsWinCtrl
{
	/// <summary>
	/// Delta = |Reference - Client|  Pixelwise difference of bitmaps.
	/// </summary>
	[DisplayName("differential Delta")]
	[DisplayShortName("∆")]
	[Description("Delta = |Reference - Client|\nPixelwise difference of bitmaps.")]
	public class BitmapComparerMapping_Delta : BitmapComparerMappingBase, IBitmapComparerMapping, IRecurSerializable, System.ICloneable, IBitmapComparerParameterRef, IExceptionRequester
	{
		#region Icon

		public static System.Drawing.Icon Icon { get { return Resources.Icons.PreDef.ComparerDeltaMap; } }

		#endregion

		#region Constructor

		private static float IdFct(float f)
			{ return f; }

		private static float AbsFct(float f)
			{ return f > 0 ? f : -f; }

		/// <summary>
		/// Creates comparer with user definable tolerance check.
		/// </summary>
		public BitmapComparerMapping_Delta()
			{ Parameter = new BitmapComparerParameter(); }

		public BitmapComparerMapping_Delta(BitmapComparerMapping_Delta From)
			: base(From) {}

		/// <summary>
		/// Generate the comparison map.
		/// </summary>
		/// <param name="Reference">reference bitmap</param>
		/// <param name="ReferenceRange"></param>
		/// <param name="ClientRegistered">registered client bitmap</param>
		/// <param name="ClientRegisteredRange"></param>
		/// <param name="Frame">valid in reference image</param>
		/// <param name="ProgressEventHandler"></param>
		/// <returns>compared bitmap.</returns>
		public override BitmapComparerData Map(IBitmapF Reference, ArrayOfAnyType<ColorChannel, IRangeScalar> ReferenceRange, IBitmapF ClientRegistered, ArrayOfAnyType<ColorChannel, IRangeScalar> ClientRegisteredRange, BitmapRegionSelector Frame, ProgressEventHandler ProgressEventHandler)
		{ try {
			// The Parameter setter always stores a BitmapComparerParameterAbsolute, so this cast
			// yields that type.
			BitmapComparerParameterAbsolute P= Parameter as BitmapComparerParameterAbsolute;

			// Main checks
			Size S= Reference.Size.Min(ClientRegistered.Size);
			// Pixels are compared by index, so both images must share one resolution. A mismatch
			// is reported and yields the empty result.
			if (ClientRegistered.Resolution != Reference.Resolution)
				{ ExceptionRequest("BitmapComparerMapping_Delta.Map: Resolution mismatch, Reference.Resolution = "+Reference.Resolution +", ClientRegistered.Resolution = "+ClientRegistered.Resolution +"."); return BitmapComparerData.Empty; }
			if (ReferenceRange == null)
				ReferenceRange= new ArrayOfAnyType<ColorChannel,IRangeScalar>();
			// A min of 0 and a range of 1 leave the stored value unchanged. With a range of min 10
			// and max 20, a stored 0.5 becomes 10 + 0.5 * 10 = 15.
			float ReferenceMinR= 0, ReferenceRangeR= 1;
			float ReferenceMinG= 0, ReferenceRangeG= 1;
			float ReferenceMinB= 0, ReferenceRangeB= 1;
			IRangeScalar ReferenceRangeR_= ReferenceRange[ColorChannel.R];
			if (ReferenceRangeR_ != null)
			{
				ReferenceMinR= ReferenceRangeR_.Min.ToFloat();
				ReferenceRangeR= ReferenceRangeR_.Max.ToFloat() - ReferenceMinR;
			}
			IRangeScalar ReferenceRangeG_= ReferenceRange[ColorChannel.G];
			if (ReferenceRangeG_ != null)
			{
				ReferenceMinG= ReferenceRangeG_.Min.ToFloat();
				ReferenceRangeG= ReferenceRangeG_.Max.ToFloat() - ReferenceMinG;
			}
			IRangeScalar ReferenceRangeB_= ReferenceRange[ColorChannel.B];
			if (ReferenceRangeB_ != null)
			{
				ReferenceMinB= ReferenceRangeB_.Min.ToFloat();
				ReferenceRangeB= ReferenceRangeB_.Max.ToFloat() - ReferenceMinB;
			}

			if (ClientRegisteredRange == null)
				ClientRegisteredRange= new ArrayOfAnyType<ColorChannel,IRangeScalar>();
			// Client values are rescaled from their own range, so the two images may use different
			// value ranges.
			float ClientInMinR= 0, ClientInRangeR= 1;
			float ClientInMinG= 0, ClientInRangeG= 1;
			float ClientInMinB= 0, ClientInRangeB= 1;
			IRangeScalar ClientInRangeR_= ClientRegisteredRange[ColorChannel.R];
			if (ClientInRangeR_ != null)
			{
				ClientInMinR= ClientInRangeR_.Min.ToFloat();
				ClientInRangeR= ClientInRangeR_.Max.ToFloat() - ClientInMinR;
			}
			IRangeScalar ClientInRangeG_= ClientRegisteredRange[ColorChannel.G];
			if (ClientInRangeG_ != null)
			{
				ClientInMinG= ClientInRangeG_.Min.ToFloat();
				ClientInRangeG= ClientInRangeG_.Max.ToFloat() - ClientInMinG;
			}
			IRangeScalar ClientInRangeB_= ClientRegisteredRange[ColorChannel.B];
			if (ClientInRangeB_ != null)
			{
				ClientInMinB= ClientInRangeB_.Min.ToFloat();
				ClientInRangeB= ClientInRangeB_.Max.ToFloat() - ClientInMinB;
			}

			// Main variables
			Rectangle R= (Frame.IsNullOrEmpty() ? S.ToRectangle() : Frame.Frame.ToRectangle()).Restrict(Reference.Size.ToRectangle()).Restrict(ClientRegistered.Size.ToRectangle());
			// Rectangular or absent frames skip the per-pixel shape test.
			bool IsRectangular= Frame.IsNullOrEmpty() || Frame.Shape.IsRectangular();
			Func<float,float,RectangleF,bool> InSelector= (ix,iy,rx) => true;
			if (!IsRectangular)
				InSelector= Frame.InSelector;

			// The map covers only the clipped region R, so pixel (x, y) is stored at (x - R.Left,
			// y - R.Top).
			IBitmapF Map= new BitmapFloatARGB(R.Size, ClientRegistered.Resolution);
			// Progress runs over the columns of R and is reported once per column.
			ProgressEventArgs e= (ProgressEventHandler == null) ? null : new ProgressEventArgs("Generating Delta map", R.Left, R.Right) { CancelSupported= true };

			// Computing variables.
			double SumR= 0;
			double SumG= 0;
			double SumB= 0;
			double Sum2R= 0;
			double Sum2G= 0;
			double Sum2B= 0;
			uint PassedR= 0, PassedG= 0, PassedB= 0;
			uint FailedPosR= 0, FailedPosG= 0, FailedPosB= 0;
			uint FailedNegR= 0, FailedNegG= 0, FailedNegB= 0;
			uint AlphaNulls= 0, NumberOfPixelsR= 0, NumberOfPixelsG= 0, NumberOfPixelsB= 0, N= 0;

			// Tolerance is the pass threshold on the mapped difference. ToleranceReference is the
			// divisor that scales the difference in the non-ratio modes.
			float tr= P.Tolerance.ToFloat();
			float trr_= P.ToleranceReference.ToFloat();
			float trr= trr_;
			float trg= trr_;
			float trb= trr_;

			// Cutoff range checks
			float rc= P.ReferenceMappingRangeCutoffDefaultValue.ToFloat();
			bool kpV= P.ReferenceMappingRangeCutoffValue;
			// An absolute cutoff range is scaled into 0..1 per channel using that channel's
			// reference range. A missing cutoff falls back to the full 0..1 interval.
			IRangeScalar rm= (P.ReferenceMappingRangeIsAbsolute) ? ReferenceRange[ColorChannel.R].ScaleTo01(P.ReferenceMappingRangeAbsolute) : P.ReferenceMappingRangeRelative;
			if (rm == null) rm= RangeScalar.Zero2One;
			IRangeScalar gm= (P.ReferenceMappingRangeIsAbsolute) ? ReferenceRange[ColorChannel.G].ScaleTo01(P.ReferenceMappingRangeAbsolute) : P.ReferenceMappingRangeRelative;
			if (gm == null) gm= RangeScalar.Zero2One;
			IRangeScalar bm= (P.ReferenceMappingRangeIsAbsolute) ? ReferenceRange[ColorChannel.B].ScaleTo01(P.ReferenceMappingRangeAbsolute) : P.ReferenceMappingRangeRelative;
			if (bm == null) bm= RangeScalar.Zero2One;
			float rmn= rm.Min.ToFloat(), rmx= rm.Max.ToFloat(), gmn= gm.Min.ToFloat(), gmx= gm.Max.ToFloat(), bmn= bm.Min.ToFloat(), bmx= bm.Max.ToFloat();
			// With Absolute set, signed differences are folded to magnitudes, so the mean no
			// longer shows direction.
			Func<float,float> Map_= IdFct;
			if (P.Absolute) Map_= AbsFct;

			// The lambda captures the counters rather than copies of them, so calling it after a
			// cancel reports the statistics of the columns processed so far. With no counted
			// pixels in a channel, the mean and deviation become NaN, because double division by
			// zero does not throw.
			Func<BitmapComparerData> r= () => new BitmapComparerData()
			{
				BitmapF= Map,
				Frame= Frame,
				Parameter= P.CloneSmart<BitmapComparerParameter>(),

				NumberOfPixelsFrame= N,
				NumberOfPixelsR= NumberOfPixelsR, NumberOfPixelsG= NumberOfPixelsG, NumberOfPixelsB= NumberOfPixelsB,

				PassingRateR= (NumberOfPixelsR > 0) ? (double)PassedR / NumberOfPixelsR : 0, // percentage of pixels passing the tolerance threshold
				PassingRateG= (NumberOfPixelsG > 0) ? (double)PassedG / NumberOfPixelsG : 0, // percentage of pixels passing the tolerance threshold
				PassingRateB= (NumberOfPixelsB > 0) ? (double)PassedB / NumberOfPixelsB : 0, // percentage of pixels passing the tolerance threshold

				FailingRatePosR= (NumberOfPixelsR > 0) ? (double)FailedPosR / NumberOfPixelsR : 0, // percentage of pixels failing the Reference > client
				FailingRatePosG= (NumberOfPixelsG > 0) ? (double)FailedPosG / NumberOfPixelsG : 0, // percentage of pixels failing the Reference > client
				FailingRatePosB= (NumberOfPixelsB > 0) ? (double)FailedPosB / NumberOfPixelsB : 0, // percentage of pixels failing the Reference > client

				FailingRateNegR= (NumberOfPixelsR > 0) ? (double)FailedNegR / NumberOfPixelsR : 0, // percentage of pixels failing the Reference <= client
				FailingRateNegG= (NumberOfPixelsG > 0) ? (double)FailedNegG / NumberOfPixelsG : 0, // percentage of pixels failing the Reference <= client
				FailingRateNegB= (NumberOfPixelsB > 0) ? (double)FailedNegB / NumberOfPixelsB : 0, // percentage of pixels failing the Reference <= client

				MeanR= SumR / NumberOfPixelsR, MeanG= SumG / NumberOfPixelsG, MeanB= SumB / NumberOfPixelsB,
				StdDevR= Math.Sqrt((Sum2R - SumR*SumR/NumberOfPixelsR) / NumberOfPixelsR), // not divided by N-1, we assume the entire image to be the population.
				StdDevG= Math.Sqrt((Sum2G - SumG*SumG/NumberOfPixelsG) / NumberOfPixelsG),
				StdDevB= Math.Sqrt((Sum2B - SumB*SumB/NumberOfPixelsB) / NumberOfPixelsB),

				BitmapComparerMappingType= this.GetType(),
			};

			// Only RelativeToUserDefined keeps the fixed ToleranceReference. Any mode not listed
			// in the switch falls to ratio mode.
			bool Ratio= false;
			switch (P.ToleranceMode)
			{	
				case BitmapComparerToleranceModes.RelativeToAve: // calculate the average value of the reference image
				{	float RX= 0, RY= 0, RZ= 0;
					int N_= 0;
					for (int x= R.Left; x < R.Right; x++)
					for (int y= R.Top; y < R.Bottom; y++)
					if (InSelector(x, y, R))
					{	ColorF rF= Reference[x, y];
						RX+= rF.R;
						RY+= rF.G;
						RZ+= rF.B;
						N_++;
					}
					// The tolerance reference becomes the mean of the selected reference pixels,
					// mapped into the reference range.
					trr= ReferenceMinR + RX / N_ * ReferenceRangeR;
					trg= ReferenceMinG + RY / N_ * ReferenceRangeG;
					trb= ReferenceMinB + RZ / N_ * ReferenceRangeB;
				} break;
				case BitmapComparerToleranceModes.RelativeToMax: // calculate the maximum value of the reference image
				{	float maxR= float.MinValue, maxG= float.MinValue, maxB= float.MinValue;
					for (int x= R.Left; x < R.Right; x++)
					for (int y= R.Top; y < R.Bottom; y++)
					if (InSelector(x, y, R))
					{	ColorF rF= Reference[x, y];
					    maxR= Math.Max(rF.R, maxR);
						maxG= Math.Max(rF.G, maxG);
					    maxB= Math.Max(rF.B, maxB);
					}
					trr= ReferenceMinR + maxR * ReferenceRangeR;
					trg= ReferenceMinG + maxG * ReferenceRangeG;
					trb= ReferenceMinB + maxB * ReferenceRangeB;
				} break;
				case BitmapComparerToleranceModes.RelativeToUserDefined:
					break;
				default: // ratio of client to reference
					Ratio= true;
					break;
			} // of switch on tolerance mode

			for (int x= R.Left; x < R.Right; x++)
			{	for (int y= R.Top; y < R.Bottom; y++)
				if (InSelector(x, y, R))
				{	// Read colors
					ColorF FV= Reference[x, y];
					ColorF SV= ClientRegistered[x, y];
					float CVR= ClientInMinR + SV.R * ClientInRangeR;
					float CVG= ClientInMinG + SV.G * ClientInRangeG;
					float CVB= ClientInMinB + SV.B * ClientInRangeB;
					float VR= ReferenceMinR + FV.R * ReferenceRangeR;
					float VG= ReferenceMinG + FV.G * ReferenceRangeG;
					float VB= ReferenceMinB + FV.B * ReferenceRangeB;
					// Compute maps
					float dr= (!Ratio || VR != 0) ? Map_(Ratio ? CVR / VR - 1 : (CVR - VR) / trr) : 0;
					// The G and B lines repeat this formula. In ratio mode the map value is the
					// relative deviation CV / V - 1. In the other modes it is (CV - V) divided by
					// the channel's reference tolerance. Example: V = 15, CV = 18 gives 0.2 as a
					// ratio, or 0.6 with trr = 5. In ratio mode a zero reference value gives 0
					// instead of dividing by it.
					float dg= (!Ratio || VG != 0) ? Map_(Ratio ? CVG / VG - 1 : (CVG - VG) / trg) : 0;
					float db= (!Ratio || VB != 0) ? Map_(Ratio ? CVB / VB - 1 : (CVB - VB) / trb) : 0;
					// Pixels whose client alpha is zero still get a map value, but they are left
					// out of every statistic. They are counted only in AlphaNulls.
					if (SV.A > 0)
					{ 	// Do only count pixels that are inside the cutoff range mapping region
						// The cutoff range is tested against the raw normalised reference value
						// FV, not the rescaled VR. A pixel outside it is not counted, and with kpV
						// its map value is replaced by the cutoff default rc.
						if (FV.R >= rmn && FV.R <= rmx)
						{	NumberOfPixelsR++;
							SumR+= dr;
							Sum2R+= dr*dr;
							// Passing compares the mapped difference with Tolerance. A failure
							// counts as Pos when the client is below the reference and as Neg
							// otherwise, including when they are equal.
							if (Math.Abs(dr) <= tr) PassedR++;
							else if (CVR < VR) FailedPosR++; else FailedNegR++;
						}
						else if (kpV) dr= rc;
						if (FV.G >= gmn && FV.G <= gmx)
						{	NumberOfPixelsG++;
							SumG+= dg;
							Sum2G+= dg*dg;
							if (Math.Abs(dg) <= tr) PassedG++;
							else if (CVG < VG) FailedPosG++; else FailedNegG++;
						}
						else if (kpV) dg= rc;
						if (FV.B >= bmn && FV.B <= bmx)
						{	NumberOfPixelsB++;
							SumB+= db;
							Sum2B+= db*db;
							if (Math.Abs(db) <= tr) PassedB++;
							else if (CVB < VB) FailedPosB++; else FailedNegB++;
						}
						else if (kpV) db= rc;
					}
					else AlphaNulls++;
					Map[x-R.Left, y-R.Top]= ColorF.FromArgb(dr, dg, db);
					N++;
				}
				// Progress
				if (ProgressEventHandler != null)
				{	e.Value= x;
					// Cancellation is checked only between columns.
					ProgressEventHandler(e, e);
					if (e.Cancel)
						return r();
				}
			}
			return r();
		} catch (Exception rx) { ExceptionRequest("BitmapComparerMapping_Delta.Map: Exception generating comparison map.", rx); return BitmapComparerData.Empty; } }

		#endregion

		#region Parameter

		/// <summary>
		/// Creates new user control for setting the mapping parameters.
		/// </summary>
		public override BaseControl ParameterPanel
			{ get { return new BitmapComparerParameterAbsoluteWinCtrl(Parameter as BitmapComparerParameterAbsolute); } }

		public override BitmapComparerParameter Parameter
		{	get { return base.Parameter; }
			// A null value is replaced by default parameters. Assigning the current instance again
			// is ignored, and any other parameter type is converted to the absolute variant.
			set {	if (value == null) value= new BitmapComparerParameterAbsolute(); if (value == Parameter) return; // case for serialize
					if (value is BitmapComparerParameterAbsolute) {}
					else if (value != null) value= new BitmapComparerParameterAbsolute(value);
					else value= new BitmapComparerParameterAbsolute();
					base.Parameter= value; } }

		#endregion
	}
}
