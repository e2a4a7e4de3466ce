/*
 * Builds a distance-to-agreement map between a reference bitmap and a registered client bitmap.
 * For every selected pixel and each of the R, G and B channels, it searches an elliptical
 * neighbourhood of client pixels, nearest offset first, for one whose value lies within a
 * tolerance band around the reference value. The found offset's normalized distance, scaled by
 * Tolerance, is written into a float bitmap covering the frame; when nothing matches, a default
 * value is written instead. Per-channel pass, fail, mean and deviation statistics are accumulated
 * alongside. SurroundingIndices supplies the ordered offsets, Map does the work, and the Parameter
 * setter converts whatever is assigned into the BitmapComparerParameterDistance that Map reads its
 * tolerance, radius and cutoff settings from. Progress is reported once per column, and a cancel
 * returns the result gathered so far.
 */
using Basics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Imaging;
using Resources;

namespace BasicsWinCtrl
{
  /// <summary>
  /// Per channel, the mapping value is the distance from a reference pixel to the nearest agreeing
  /// client pixel, scaled by Tolerance over the search radius, so a match lying exactly on the
  /// radius yields Tolerance itself.
  /// </summary>
  [DisplayName("distance to agreement"), DisplayShortName("DTA"), Description("DTA = |Location(Reference) - Location((Client - Reference) < Tolerance)| * Tolerance/Distance .")]
  public class BitmapComparerMapping_DistanceToAgreement : BitmapComparerMappingBase
  {
    /// <summary>
    /// Hides the base Icon with the DTA comparer icon for this mapping type.
    /// </summary>
    public static new Icon Icon
    {
      get { return Icons.PreDef.ComparerDTA; }
    }
    /// <summary>
    /// Overload taking both radii as one Point: X is the horizontal radius and Y the vertical
    /// radius, in pixels.
    /// </summary>
    public static Point[] SurroundingIndices(Point Radius)
    {
      return SurroundingIndices(Radius.X, Radius.Y);
    }
    /// <summary>
    /// Returns the integer offsets inside or on the axis-aligned ellipse with the given radii,
    /// ordered by squared pixel length. For radii (1,1) this yields five offsets: (0,0) first, then
    /// the four direct neighbours. Radii (0,0) yield only (0,0).
    /// </summary>
    public static Point[] SurroundingIndices(int RadiusX, int RadiusY)
    {
      List<Point> rval = new List<Point>();
      int rx2 = RadiusX * RadiusX;
      int ry2 = RadiusY * RadiusY;
      for (int jOff = -RadiusY; jOff <= RadiusY; jOff++)
      {
        for (int iOff = -RadiusX; iOff <= RadiusX; iOff++)
        {
          // The ellipse test is multiplied through by rx²·ry², so it stays in integers and never
          // divides by a zero radius. With RadiusX 2 and RadiusY 1, offset (2,0) gives 4·1 + 0 = 4
          // ≤ 4 and is kept, while (2,1) gives 4 + 4 = 8 and is dropped.
          if (iOff * iOff * ry2 + jOff * jOff * rx2 <= rx2 * ry2)
            rval.Add(new Point(iOff, jOff));
        }
      }
      // Ordering by squared pixel length is what lets the search in Map treat the first agreeing
      // offset as the nearest one in pixels.
      return rval.ToArray().Sort((px1, px2) => (px1.X * px1.X + px1.Y * px1.Y).CompareTo(px2.X * px2.X + px2.Y * px2.Y));
    }
    /// <summary>
    /// Assigns a plain BitmapComparerParameter through the overridden setter, which replaces it
    /// with a BitmapComparerParameterDistance built from it, so Map finds the type it casts to.
    /// </summary>
    public BitmapComparerMapping_DistanceToAgreement()
    {
      Parameter = new BitmapComparerParameter();
    }
    /// <summary>
    /// Copy constructor; all copying is left to the base.
    /// </summary>
    public BitmapComparerMapping_DistanceToAgreement(BitmapComparerMapping_DistanceToAgreement From)
      : base(From)
    { }
    /// <summary>
    /// Returns a BitmapComparerData whose bitmap holds, per channel, the scaled distance to
    /// agreement for each selected pixel of the frame, together with pass and fail rates, mean and
    /// standard deviation over the counted pixels. A resolution mismatch or any exception is
    /// reported through ExceptionRequest and yields BitmapComparerData.Empty.
    /// </summary>
    public override BitmapComparerData Map(IBitmapF Reference, ArrayOfAnyType<ColorChannel, IRangeScalar> ReferenceRange, IBitmapF ClientRegistered, ArrayOfAnyType<ColorChannel, IRangeScalar> ClientRegisteredRange, BitmapRegionSelector Frame, ProgressEventHandler ProgressEventHandler)
    {
      try
      {
        // The Parameter setter converts every assigned parameter to this type, so this cast is
        // expected to succeed.
        BitmapComparerParameterDistance Parm = Parameter as BitmapComparerParameterDistance;
        // Neighbour lookups are bounded by this common size, so every client pixel read exists in
        // both bitmaps.
        Size sz = DrawingFormsExtensions.Min(Reference.Size, ClientRegistered.Size);
        // Distance is converted from a length to pixels with a single resolution, so both bitmaps
        // must share it.
        if (ClientRegistered.Resolution != Reference.Resolution)
        {
          ExceptionRequest("BitmapComparerMapping_DistanceToAgreement.Map: Resolution mismatch, Reference.Resolution = " + Reference.Resolution.ToString() + ", ClientRegistered.Resolution = " + ClientRegistered.Resolution.ToString() + ".");
          return BitmapComparerData.Empty;
        }
        PointF Resolution = ClientRegistered.Resolution;
        // Reference color space
        if (ReferenceRange == null)
          ReferenceRange = new ArrayOfAnyType<ColorChannel, IRangeScalar>();
        // Each channel's Min and span (Max − Min) turn a normalized 0..1 sample into the range's
        // units; without a range, the identity pair 0 and 1 is kept. For Min 10 and Max 50, a
        // sample of 0.5 becomes 10 + 0.5·40 = 30.
        float Rmin, Rval, Gmin, Gval, Bmin, Bval;
        Rmin = 0; Rval = 1;
        Gmin = 0; Gval = 1;
        Bmin = 0; Bval = 1;
        if (ReferenceRange[ColorChannel.R] != null)
        {
          Rmin = ReferenceRange[ColorChannel.R].Min.ToFloat();
          Rval = ReferenceRange[ColorChannel.R].Max.ToFloat() - Rmin;
        }
        if (ReferenceRange[ColorChannel.G] != null)
        {
          Gmin = ReferenceRange[ColorChannel.G].Min.ToFloat();
          Gval = ReferenceRange[ColorChannel.G].Max.ToFloat() - Gmin;
        }
        if (ReferenceRange[ColorChannel.B] != null)
        {
          Bmin = ReferenceRange[ColorChannel.B].Min.ToFloat();
          Bval = ReferenceRange[ColorChannel.B].Max.ToFloat() - Bmin;
        }

        // Client color space
        if (ClientRegisteredRange == null)
          ClientRegisteredRange = new ArrayOfAnyType<ColorChannel, IRangeScalar>();
        // The same conversion is applied to the client, so reference and client values are
        // compared in their own ranges' units rather than as raw samples.
        float ClientRmin, ClientRval, ClientGmin, ClientGval, ClientBmin, ClientBval;
        ClientRmin = 0; ClientRval = 1;
        ClientGmin = 0; ClientGval = 1;
        ClientBmin = 0; ClientBval = 1;
        if (ClientRegisteredRange[ColorChannel.R] != null)
        {
          ClientRmin = ClientRegisteredRange[ColorChannel.R].Min.ToFloat();
          ClientRval = ClientRegisteredRange[ColorChannel.R].Max.ToFloat() - ClientRmin;
        }
        if (ClientRegisteredRange[ColorChannel.G] != null)
        {
          ClientGmin = ClientRegisteredRange[ColorChannel.G].Min.ToFloat();
          ClientGval = ClientRegisteredRange[ColorChannel.G].Max.ToFloat() - ClientGmin;
        }
        if (ClientRegisteredRange[ColorChannel.B] != null)
        {
          ClientBmin = ClientRegisteredRange[ColorChannel.B].Min.ToFloat();
          ClientBval = ClientRegisteredRange[ColorChannel.B].Max.ToFloat() - ClientBmin;
        }
        // The pixel frame is the selected frame's bounds, or the common size when no frame is
        // given, clipped to both bitmaps.
        Rectangle rPixelFrame = (Frame.IsNullOrEmpty() ? sz.ToRectangle() : Frame.Frame.ToRectangle()).Restrict(Reference.Size.ToRectangle()).Restrict(ClientRegistered.Size.ToRectangle());
        // For a rectangular frame, the clipped rectangle already decides membership, so the
        // selector accepts every pixel; other shapes test each pixel with the frame's InSelector.
        bool bRectangularFrame = Frame.IsNullOrEmpty() || Frame.Shape.IsRectangular();
        Func<float, float, RectangleF, bool> Selector = (ix, iy, rx) => true;
        if (bRectangularFrame == false)
          Selector = Frame.InSelector;
        // Map is sized to the frame only, so every write below is shifted by the frame's Left and
        // Top.
        IBitmapF Map = new BitmapFloatARGB(rPixelFrame.Size, ClientRegistered.Resolution);
        // Progress runs over columns, from the frame's left edge to its right edge, and the
        // handler is allowed to cancel.
        ProgressEventArgs SubCancelEvent = ProgressEventHandler == null ? null : new ProgressEventArgs("Generating Δ map", rPixelFrame.Left, rPixelFrame.Right) { CancelSupported = true };
        // FailedPos counts failures where the client value at the same pixel is below the
        // reference value; FailedNeg counts the remaining failures.
        uint PassedR = 0, PassedG = 0, PassedB = 0, FailedPosR = 0, FailedPosG = 0, FailedPosB = 0, FailedNegR = 0, FailedNegG = 0, FailedNegB = 0;
        // Counts selected pixels whose client alpha is zero; they still get a map value but add
        // nothing to the statistics.
        uint NotApplicable = 0;
        double SumR = 0, SumG = 0, SumB = 0, Sum2R = 0, Sum2G = 0, Sum2B = 0;
        uint NumberOfPixelsR = 0, NumberOfPixelsG = 0, NumberOfPixelsB = 0, N = 0;
        float Tolerance = Parm.Tolerance.ToFloat();
        // The tolerance reference starts out the same for all channels; RelativeToAve and
        // RelativeToMax replace it per channel below.
        float ToleranceR = Parm.ToleranceReference.ToFloat()
            , ToleranceG = ToleranceR
            , ToleranceB = ToleranceR;
        float DefVal = Parm.DefaultValue.ToFloat();
        float Distance = Parm.Distance.ToFloat();
        // The search radius in pixels comes from the length Distance and the resolution, passed
        // through Min(90) and through Max(0.8 when Tolerance is positive, else 0). Each axis gets
        // its own radius, so differing axis resolutions give an ellipse.
        PointF Radius = ((new PointF(Distance, Distance)).ToPixelFromLength(Resolution)).Min(90).Max(Tolerance > 0 ? 0.8f : 0);
        // The offset grid reaches 1.25 times the radius, so client pixels slightly beyond it can
        // still be found; their normalized distance exceeds 1, and for a positive Tolerance they
        // fail the pass test.
        Point[] ClientGridIndices = SurroundingIndices(((Radius.Multiply(1.25f))).ToPoint());
        // Elliptical distance of each offset, normalized by the radius so that 1 lies on the
        // radius ellipse; with Radius (2,2), offset (1,1) gives √(1/4 + 1/4) ≈ 0.71. Entries line
        // up by index with ClientGridIndices.
        float[] DistancesToClientGridPoints = ClientGridIndices.Convert(px => Math.Sqrt(px.X * px.X / (Radius.X * Radius.X) + px.Y * px.Y / (Radius.Y * Radius.Y)).ToFloat());
        // Reference mapping cutoff: only pixels whose normalized reference value lies inside the
        // per-channel range are counted. In the first scan, when RefMapDVOn is set, the other
        // pixels get RefMapDV in the map.
        float RefMapDV = Parm.ReferenceMappingRangeCutoffDefaultValue.ToFloat();
        bool RefMapDVOn = Parm.ReferenceMappingRangeCutoffValue;
        // In absolute mode, the configured range is scaled to 0..1 against the channel's reference
        // range; otherwise the relative range is used as it is. A null range falls back to 0..1,
        // which admits every normalized sample.
        IRangeScalar RefMatRanR = Parm.ReferenceMappingRangeIsAbsolute ? ReferenceRange[ColorChannel.R].ScaleTo01(Parm.ReferenceMappingRangeAbsolute) : Parm.ReferenceMappingRangeRelative;
        if (RefMatRanR == null)
          RefMatRanR = RangeScalar.Zero2One;
        IRangeScalar RefMatRanG = Parm.ReferenceMappingRangeIsAbsolute ? ReferenceRange[ColorChannel.G].ScaleTo01(Parm.ReferenceMappingRangeAbsolute) : Parm.ReferenceMappingRangeRelative;
        if (RefMatRanG == null)
          RefMatRanG = RangeScalar.Zero2One;
        IRangeScalar RefMatRanB = Parm.ReferenceMappingRangeIsAbsolute ? ReferenceRange[ColorChannel.B].ScaleTo01(Parm.ReferenceMappingRangeAbsolute) : Parm.ReferenceMappingRangeRelative;
        if (RefMatRanB == null)
          RefMatRanB = RangeScalar.Zero2One;
        float RefMatRVMin = RefMatRanR.Min.ToFloat(), RefMatRVMax = RefMatRanR.Max.ToFloat(), RefMatGVMin = RefMatRanG.Min.ToFloat(), RefMatGVMax = RefMatRanG.Max.ToFloat(), RefMatBVMin = RefMatRanB.Min.ToFloat(), RefMatBVMax = RefMatRanB.Max.ToFloat();
        // Deferred in a lambda that reads the captured counters when called, so both a cancel
        // mid-scan and the normal end report the current values. Standard deviation uses the
        // population form √((Σx² − (Σx)²/n)/n): values 1 and 3 give √((10 − 8)/2) = 1. Rates fall
        // back to 0 for a channel that counted no pixels.
        Func<BitmapComparerData> Result = () =>
        {
          return new BitmapComparerData
          {
            BitmapF = Map,
            Frame = Frame,
            Parameter = Parameter.CloneSmart<BitmapComparerParameter>(),
            NumberOfPixelsFrame = N,
            NumberOfPixelsR = NumberOfPixelsR,
            NumberOfPixelsG = NumberOfPixelsG,
            NumberOfPixelsB = NumberOfPixelsB,
            PassingRateR = NumberOfPixelsR == 0 ? 0 : PassedR / (double)NumberOfPixelsR,
            PassingRateG = NumberOfPixelsG == 0 ? 0 : PassedG / (double)NumberOfPixelsG,
            PassingRateB = NumberOfPixelsB == 0 ? 0 : PassedB / (double)NumberOfPixelsB,
            FailingRatePosR = NumberOfPixelsR == 0 ? 0 : FailedPosR / (double)NumberOfPixelsR,
            FailingRatePosG = NumberOfPixelsG == 0 ? 0 : FailedPosG / (double)NumberOfPixelsG,
            FailingRatePosB = NumberOfPixelsB == 0 ? 0 : FailedPosB / (double)NumberOfPixelsB,
            FailingRateNegR = NumberOfPixelsR == 0 ? 0 : FailedNegR / (double)NumberOfPixelsR,
            FailingRateNegG = NumberOfPixelsG == 0 ? 0 : FailedNegG / (double)NumberOfPixelsG,
            FailingRateNegB = NumberOfPixelsB == 0 ? 0 : FailedNegB / (double)NumberOfPixelsB,
            MeanR = SumR / NumberOfPixelsR,
            MeanG = SumG / NumberOfPixelsG,
            MeanB = SumB / NumberOfPixelsB,
            StdDevR = Math.Sqrt((Sum2R - SumR * SumR / NumberOfPixelsR) / NumberOfPixelsR),
            StdDevG = Math.Sqrt((Sum2G - SumG * SumG / NumberOfPixelsG) / NumberOfPixelsG),
            StdDevB = Math.Sqrt((Sum2B - SumB * SumB / NumberOfPixelsB) / NumberOfPixelsB),
            BitmapComparerMappingType = GetType()
          };
        };
        // Fixes the per-channel tolerance reference before the scan begins.
        switch (Parm.ToleranceMode)
        {
          // The tolerance reference becomes the mean normalized reference value over the selected
          // pixels, mapped into the channel's range; a mean of 0.4 with range 0..100 gives 40.
          case BitmapComparerToleranceModes.RelativeToAve:
          {
            // compute average
            float AveR = 0, AveG = 0, AveB = 0;
            int N2 = 0;
            for (int i = rPixelFrame.Left; i < rPixelFrame.Right; i++)
            {
              for (int j = rPixelFrame.Top; j < rPixelFrame.Bottom; j++)
              {
                if (Selector(i, j, rPixelFrame))
                {
                  ColorF TmpCol = Reference[i, j];
                  AveR += TmpCol.R;
                  AveG += TmpCol.G;
                  AveB += TmpCol.B;
                  N2++;
                }
              }
            }
            ToleranceR = Rmin + AveR / N2 * Rval;
            ToleranceG = Gmin + AveG / N2 * Gval;
            ToleranceB = Bmin + AveB / N2 * Bval;
            break;
          }
          // The tolerance reference becomes the largest normalized reference value over the
          // selected pixels, mapped into the range; starting at float.MinValue lets any sample
          // replace the initial value.
          case BitmapComparerToleranceModes.RelativeToMax:
          {
            float TmpMaxR = float.MinValue, TmpMaxG = TmpMaxR, TmpMaxB = TmpMaxR;
            for (int i = rPixelFrame.Left; i < rPixelFrame.Right; i++)
            {
              for (int j = rPixelFrame.Top; j < rPixelFrame.Bottom; j++)
              {
                if (Selector(i, j, rPixelFrame))
                {
                  ColorF TmpCol = Reference[i, j];
                  TmpMaxR = Math.Max(TmpCol.R, TmpMaxR);
                  TmpMaxG = Math.Max(TmpCol.G, TmpMaxG);
                  TmpMaxB = Math.Max(TmpCol.B, TmpMaxB);
                }
              }
            }
            ToleranceR = Rmin + TmpMaxR * Rval;
            ToleranceG = Gmin + TmpMaxG * Gval;
            ToleranceB = Bmin + TmpMaxB * Bval;
            break;
          }
          // User-defined mode, and any mode not listed, keep the parameter's ToleranceReference.
          case BitmapComparerToleranceModes.RelativeToUserDefined:
          default:
            break;
        }
        // These three modes use an absolute band, the reference value ± Tolerance·tolerance
        // reference; every other mode takes the else branch, whose band is relative to each
        // pixel's own value.
        if (Parm.ToleranceMode == BitmapComparerToleranceModes.RelativeToAve
          || Parm.ToleranceMode == BitmapComparerToleranceModes.RelativeToMax
          || Parm.ToleranceMode == BitmapComparerToleranceModes.RelativeToUserDefined)
        {
          for (int i = rPixelFrame.Left; i < rPixelFrame.Right; i++)
          {
            for (int j = rPixelFrame.Top; j < rPixelFrame.Bottom; j++)
            {
              if (Selector(i, j, rPixelFrame))
              {
                ColorF RC = Reference[i, j];
                float RefR = Rmin + RC.R * Rval, RefG = Gmin + RC.G * Gval, RefB = Bmin + RC.B * Bval;
                // With RefR 30, Tolerance 0.03 and ToleranceR 100, client values from 27 to 33
                // agree.
                float RefRR = RefR - Tolerance * ToleranceR, RefGR = RefG - Tolerance * ToleranceG, RefBR = RefB - Tolerance * ToleranceB;
                float RefRG = RefR + Tolerance * ToleranceR, RefGG = RefG + Tolerance * ToleranceG, RefBG = RefB + Tolerance * ToleranceB;
                // NaN marks a channel that has no match yet; Delta holds red, DeltaRow green and
                // DeltaCol blue.
                float Delta = float.NaN, DeltaRow = float.NaN, DeltaCol = float.NaN;
                // The first offset is (0,0), so a client value that already agrees at the same
                // pixel gives distance 0.
                for (int Index = 0; Index < ClientGridIndices.Length; Index++)
                {
                  Point indexOff = ClientGridIndices[Index];
                  int I = i + indexOff.X, J = j + indexOff.Y;
                  // Bounds use the common size rather than the frame, so neighbours outside the
                  // frame but inside both bitmaps can still match.
                  if (I >= 0 && I < sz.Width && J >= 0 && J < sz.Height)
                  {
                    ColorF ClientRC = ClientRegistered[I, J];
                    float ClientR = ClientRmin + ClientRC.R * ClientRval, ClientG = ClientGmin + ClientRC.G * ClientGval, ClientB = ClientBmin + ClientRC.B * ClientBval;
                    if (float.IsNaN(Delta) && ClientR >= RefRR && ClientR <= RefRG)
                    {
                      Delta = DistancesToClientGridPoints[Index];
                      // The search stops only once all three channels have matched. Until then,
                      // each channel keeps the distance of its first, closest matching offset.
                      if (!float.IsNaN(DeltaRow) && !float.IsNaN(DeltaCol))
                      {
                        break;
                      }
                    }
                    if (float.IsNaN(DeltaRow) && ClientG >= RefGR && ClientG <= RefGG)
                    {
                      DeltaRow = DistancesToClientGridPoints[Index];
                      if (!float.IsNaN(Delta) && !float.IsNaN(DeltaCol))
                      {
                        break;
                      }
                    }
                    if (float.IsNaN(DeltaCol) && ClientB >= RefBR && ClientB <= RefBG)
                    {
                      DeltaCol = DistancesToClientGridPoints[Index];
                      if (!float.IsNaN(Delta) && !float.IsNaN(DeltaRow))
                      {
                        break;
                      }
                    }
                  }
                }
                // The client value at the same pixel only decides whether a failure counts as
                // FailedPos or FailedNeg.
                ColorF CRC = ClientRegistered[i, j];
                float ClientRR = ClientRmin + CRC.R * ClientRval, ClientGG = ClientGmin + CRC.G * ClientGval, ClientBB = ClientBmin + CRC.B * ClientBval;
                // Unmatched channels take DefVal; matched ones scale their normalized distance by
                // Tolerance. With Tolerance 0.03, a match at 0.5 gives 0.015 and passes, while one
                // at 1.2 gives 0.036 and fails.
                float DeltaRR = float.IsNaN(Delta) ? DefVal : Delta * Tolerance;
                float DeltaGG = float.IsNaN(DeltaRow) ? DefVal : DeltaRow * Tolerance;
                float DeltaBB = float.IsNaN(DeltaCol) ? DefVal : DeltaCol * Tolerance;
                // Only pixels where the client has nonzero alpha enter the statistics.
                if (CRC.A > 0)
                {
                  // RC.R is the raw normalized sample, checked against the 0..1 cutoff range
                  // rather than against the range-mapped RefR. Outside the cutoff, with
                  // RefMapDVOn, the map gets RefMapDV in place of the distance.
                  if (RC.R >= RefMatRVMin && RC.R <= RefMatRVMax)
                  {
                    NumberOfPixelsR++;
                    SumR += DeltaRR; Sum2R += DeltaRR * DeltaRR;
                    if (Math.Abs(DeltaRR) <= Tolerance)
                      PassedR++;
                    else if (ClientRR < RefR)
                      FailedPosR++;
                    else
                      FailedNegR++;
                  }
                  else if (RefMapDVOn)
                    DeltaRR = RefMapDV;
                  if (RC.G >= RefMatGVMin && RC.G <= RefMatGVMax)
                  {
                    NumberOfPixelsG++;
                    SumG += DeltaGG; Sum2G += DeltaGG * DeltaGG;
                    if (Math.Abs(DeltaGG) <= Tolerance)
                      PassedG++;
                    else if (ClientGG < RefG)
                      FailedPosG++;
                    else
                      FailedNegG++;
                  }
                  else if (RefMapDVOn)
                    DeltaGG = RefMapDV;
                  if (RC.B >= RefMatBVMin && RC.B <= RefMatBVMax)
                  {
                    NumberOfPixelsB++;
                    SumB += DeltaBB; Sum2B += DeltaBB * DeltaBB;
                    if (Math.Abs(DeltaBB) <= Tolerance)
                      PassedB++;
                    else if (ClientBB < RefB)
                      FailedPosB++;
                    else
                      FailedNegB++;
                  }
                  else if (RefMapDVOn)
                    DeltaBB = RefMapDV;
                }
                else
                  NotApplicable++;
                // Map is written for every selected pixel, including zero-alpha and cutoff pixels,
                // with the three channel values in R, G and B.
                Map[i - rPixelFrame.Left, j - rPixelFrame.Top] = ColorF.FromArgb(DeltaRR, DeltaGG, DeltaBB);
                // N counts every selected pixel and is reported as NumberOfPixelsFrame.
                N++;
              }
            }
            // Reported after each column; on cancel, the partial map and counts are returned.
            if (ProgressEventHandler != null)
            {
              SubCancelEvent.Value = i;
              ProgressEventHandler(SubCancelEvent, SubCancelEvent);
              if (SubCancelEvent.Cancel)
                return Result();
            }
          }
        }
        else
        {
          // Same scan as above, except for the band and for having no cutoff substitution: pixels
          // outside the reference mapping range keep their computed value in the map.
          for (int i = rPixelFrame.Left; i < rPixelFrame.Right; i++)
          {
            for (int j = rPixelFrame.Top; j < rPixelFrame.Bottom; j++)
            {
              if (Selector(i, j, rPixelFrame))
              {
                ColorF RC = Reference[i, j];
                float RefR = Rmin + RC.R * Rval, RefG = Gmin + RC.G * Gval, RefB = Bmin + RC.B * Bval;
                // The band scales the reference value by 1 ± Tolerance; with RefR 30 and Tolerance
                // 0.1, the client must lie in 27..33.
                float RefRR = RefR * (1 - Tolerance), RefGR = RefG * (1 - Tolerance), RefBR = RefB * (1 - Tolerance);
                float RefRG = RefR * (1 + Tolerance), RefGG = RefG * (1 + Tolerance), RefBG = RefB * (1 + Tolerance);
                float Delta = float.NaN, DeltaRow = float.NaN, DeltaCol = float.NaN;
                for (int Index = 0; Index < ClientGridIndices.Length; Index++)
                {
                  Point indexOff = ClientGridIndices[Index];
                  int I = i + indexOff.X, J = j + indexOff.Y;
                  if (I >= 0 && I < sz.Width && J >= 0 && J < sz.Height)
                  {
                    ColorF ClientRC = ClientRegistered[I, J];
                    float ClientR = ClientRmin + ClientRC.R * ClientRval, ClientG = ClientGmin + ClientRC.G * ClientGval, ClientB = ClientBmin + ClientRC.B * ClientBval;
                    if (float.IsNaN(Delta) && ClientR >= RefRR && ClientR <= RefRG)
                    {
                      Delta = DistancesToClientGridPoints[Index];
                      if (!float.IsNaN(DeltaRow) && !float.IsNaN(DeltaCol))
                      {
                        break;
                      }
                    }
                    if (float.IsNaN(DeltaRow) && ClientG >= RefGR && ClientG <= RefGG)
                    {
                      DeltaRow = DistancesToClientGridPoints[Index];
                      if (!float.IsNaN(Delta) && !float.IsNaN(DeltaCol))
                      {
                        break;
                      }
                    }
                    if (float.IsNaN(DeltaCol) && ClientB >= RefBR && ClientB <= RefBG)
                    {
                      DeltaCol = DistancesToClientGridPoints[Index];
                      if (!float.IsNaN(Delta) && !float.IsNaN(DeltaRow))
                      {
                        break;
                      }
                    }
                  }
                }
                ColorF CRC = ClientRegistered[i, j];
                float ClientRR = ClientRmin + CRC.R * ClientRval, ClientGG = ClientGmin + CRC.G * ClientGval, ClientBB = ClientBmin + CRC.B * ClientBval;
                float DeltaRR = float.IsNaN(Delta) ? DefVal : Delta * Tolerance;
                float DeltaGG = float.IsNaN(DeltaRow) ? DefVal : DeltaRow * Tolerance;
                float DeltaBB = float.IsNaN(DeltaCol) ? DefVal : DeltaCol * Tolerance;
                if (CRC.A > 0)
                {
                  if (RC.R >= RefMatRVMin && RC.R <= RefMatRVMax)
                  {
                    NumberOfPixelsR++;
                    SumR += DeltaRR; Sum2R += DeltaRR * DeltaRR;
                    if (Math.Abs(DeltaRR) <= Tolerance)
                      PassedR++;
                    else if (ClientRR < RefR)
                      FailedPosR++;
                    else
                      FailedNegR++;
                  }
                  if (RC.G >= RefMatGVMin && RC.G <= RefMatGVMax)
                  {
                    NumberOfPixelsG++;
                    SumG += DeltaGG; Sum2G += DeltaGG * DeltaGG;
                    if (Math.Abs(DeltaGG) <= Tolerance)
                      PassedG++;
                    else if (ClientGG < RefG)
                      FailedPosG++;
                    else
                      FailedNegG++;
                  }
                  if (RC.B >= RefMatBVMin && RC.B <= RefMatBVMax)
                  {
                    NumberOfPixelsB++;
                    SumB += DeltaBB; Sum2B += DeltaBB * DeltaBB;
                    if (Math.Abs(DeltaBB) <= Tolerance)
                      PassedB++;
                    else if (ClientBB < RefB)
                      FailedPosB++;
                    else
                      FailedNegB++;
                  }
                }
                else
                  NotApplicable++;
                Map[i - rPixelFrame.Left, j - rPixelFrame.Top] = ColorF.FromArgb(DeltaRR, DeltaGG, DeltaBB);
                N++;
              }
            }
            if (ProgressEventHandler != null)
            {
              SubCancelEvent.Value = i;
              ProgressEventHandler(SubCancelEvent, SubCancelEvent);
              if (SubCancelEvent.Cancel)
                return Result();
            }
          }
        }
        // Normal end once every column of the frame has been scanned.
        return Result();
      }
      catch (Exception e)
      {
        // Any exception during mapping is reported here and turned into an empty result instead of
        // propagating to the caller.
        ExceptionRequest("BitmapComparerMapping_DistanceToAgreement.Map: Exception generating comparison map.", e);
        return BitmapComparerData.Empty;
      }
    }
    /// <summary>
    /// Returns a new editor control on each read, bound to the current parameter as a
    /// BitmapComparerParameterDistance.
    /// </summary>
    public override BaseControl ParameterPanel
    {
      get { return new BitmapComparerParameterDistanceWinCtrl(Parameter as BitmapComparerParameterDistance); }
    }
    public override BitmapComparerParameter Parameter
    {
      // Normalizes every assignment: null becomes a default BitmapComparerParameterDistance, and
      // any other parameter type is converted through the BitmapComparerParameterDistance
      // constructor before reaching the base. The identity check comes before conversion, so
      // reassigning the held instance does nothing.
      set
      {
        if (value == null)
          value = new BitmapComparerParameterDistance();
        if (ReferenceEquals(value, Parameter))
          return;
        if (!(value is BitmapComparerParameterDistance))
          value = new BitmapComparerParameterDistance(value);
        base.Parameter = value;
      }
    }
  }
}
