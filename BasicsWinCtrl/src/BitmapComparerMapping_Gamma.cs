/*
 * Builds a per-channel gamma map between a reference image and a client that is already sampled on
 * the reference pixels. Map checks that the resolutions match and turns the test distance into
 * pixels. It builds a candidate search with CandidatesRegistered and hands it to MapGamma, which
 * the swapped and unprojected variants also use with other candidate sources. For each selected
 * pixel and each of R, G and B, MapGamma searches the candidates by increasing distance for the
 * smallest gamma, writes the chosen value into the map and counts passes and failures. Errors are
 * passed to ExceptionRequest and give BitmapComparerData.Empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Gamma = min over client points r' of sqrt(|r' - r|²/Distance² + (Client(r') - Reference(r))²/ΔD²),
    /// ΔD = Tolerance times the tolerance reference (Low, Harms, Mutic, Purdy, Med. Phys. 25 (1998) 5, p. 656).
    /// A point passes with Gamma ≤ 1.
    /// </summary>
    [DisplayName("gamma")]
    [DisplayShortName("γ")]
    [Description("Gamma = min sqrt(|r' - r|²/Distance² + (Client(r') - Reference(r))²/(Tolerance * Reference)²)\nComposite of dose difference and distance to agreement.")]
    public class BitmapComparerMapping_Gamma : BitmapComparerMappingBase
    {
        #region Icon

        /// <summary>
        /// Static members cannot be overridden, so code that reads Icon through
        /// BitmapComparerMappingBase still gets the base icon; only code that names this type gets
        /// this one.
        /// </summary>
        public static new Icon Icon { get { return Resources.Icons.PreDef.ComparerGammaMap; } }

        #endregion

        #region Constructor

        public BitmapComparerMapping_Gamma()
        {
            // Goes through the overridden Parameter setter, so this mapping becomes the owner and
            // forwards the parameter's DataModified.
            Parameter = new BitmapComparerParameterGamma();
        }

        /// <summary>
        /// Clone uses this constructor through Activator.CreateInstance(GetType(), this). The base
        /// constructor sets the cloned parameter through the virtual setter, so the gamma override
        /// below already applies here.
        /// </summary>
        public BitmapComparerMapping_Gamma(BitmapComparerMapping_Gamma From)
            : base(From) { }

        #endregion

        #region Search candidates

        /// <summary>
        /// Fills the client candidates of a point, sorted by their distance to the point relative
        /// to the test distance, and returns their number.
        /// </summary>
        protected delegate int CandidatesHandler(int x, int y, float[] Distances, ColorF[] Values);

        /// <summary>
        /// Candidates of the client on the pixels of the reference: the pixels inside the search
        /// ellipse of the maximum search radius around the point.
        /// </summary>
        protected static CandidatesHandler CandidatesRegistered(IBitmapF Client, SizeF RadiusPix, double RadiusRelativeMax, out int CandidatesMax)
        {
            // Half extents are rounded up so the whole search ellipse fits, e.g. RadiusPix 2.5 by
            // 2.5 and RadiusRelativeMax 1.5 give Math.Ceiling(3.75) = 4 in each direction.
            Point[] Offsets = BitmapComparerMapping_DistanceToAgreement.SurroundingIndices(
                (int)Math.Ceiling(RadiusPix.Width * RadiusRelativeMax), (int)Math.Ceiling(RadiusPix.Height * RadiusRelativeMax));
            float[] OffsetDistances = new float[Offsets.Length];
            for (int k = 0; k < Offsets.Length; k++)
                OffsetDistances[k] = (float)Math.Sqrt(Offsets[k].X * Offsets[k].X / (RadiusPix.Width * RadiusPix.Width) + Offsets[k].Y * Offsets[k].Y / (RadiusPix.Height * RadiusPix.Height));
            // Sorted by the elliptic distance, so that the search meets the closest points first.
            Array.Sort(OffsetDistances, Offsets);
            // Counts every offset, including the corners beyond dmax, so caller buffers of this
            // size hold the candidates of any point.
            CandidatesMax = Offsets.Length;
            Size S = Client.Size;
            float dmax = (float)RadiusRelativeMax;
            return (x, y, Distances, Values) =>
            {
                int n = 0;
                for (int k = 0; k < Offsets.Length; k++)
                {
                    // The offsets are sorted, so the first one beyond dmax ends the search and
                    // every later offset is out of range too.
                    if (OffsetDistances[k] > dmax) break;
                    int X = x + Offsets[k].X, Y = y + Offsets[k].Y;
                    // Near the border fewer candidates are found, but the kept ones stay sorted by
                    // distance.
                    if (X < 0 || Y < 0 || X >= S.Width || Y >= S.Height) continue;
                    Distances[n] = OffsetDistances[k];
                    Values[n] = Client[X, Y];
                    n++;
                }
                return n;
            };
        }

        #endregion

        #region Mapping

        public override BitmapComparerData Map(IBitmapF Reference, ArrayOfAnyType<ColorChannel, IRangeScalar> ReferenceRange, IBitmapF ClientRegistered, ArrayOfAnyType<ColorChannel, IRangeScalar> ClientRegisteredRange, BitmapRegionSelector Frame, ProgressEventHandler ProgressEventHandler)
        {
            try
            {
                // A single pixel distance is applied to both images, so their resolutions must be
                // equal.
                if (ClientRegistered.Resolution != Reference.Resolution)
                {
                    ExceptionRequest(GetType().Name + ".Map: Resolution mismatch, Reference.Resolution = " + Reference.Resolution + ", ClientRegistered.Resolution = " + ClientRegistered.Resolution + ".");
                    return BitmapComparerData.Empty;
                }
                BitmapComparerParameterGamma P = Parameter as BitmapComparerParameterGamma;
                // The same length is used on both axes; if the resolution differs per axis the
                // search becomes an ellipse in pixels.
                SizeF RadiusPix = new SizeF(P.Distance.ToFloat(), P.Distance.ToFloat()).ToPixelFromLength(Reference.Resolution);
                int CandidatesMax;
                CandidatesHandler Candidates = CandidatesRegistered(ClientRegistered, RadiusPix, P.RadiusRelativeMax, out CandidatesMax);
                // false: the sign of failures is taken in the normal reference and client roles.
                return MapGamma(Reference, ReferenceRange, ClientRegistered.Size, ClientRegisteredRange, Frame, Candidates, CandidatesMax, false, ProgressEventHandler);
            }
            catch (Exception e)
            {
                ExceptionRequest(GetType().Name + ".Map: Exception generating comparison map.", e);
                return BitmapComparerData.Empty;
            }
        }

        /// <summary>
        /// The gamma map of the points of Reference inside Frame, searching the client values that
        /// Candidates hands over. Swapped: the reference is the client image and vice versa (only
        /// the sign of the failures follows the original roles).
        /// </summary>
        protected BitmapComparerData MapGamma(IBitmapF Reference, ArrayOfAnyType<ColorChannel, IRangeScalar> ReferenceRange, Size ClientSize, ArrayOfAnyType<ColorChannel, IRangeScalar> ClientRange, BitmapRegionSelector Frame, CandidatesHandler Candidates, int CandidatesMax, bool Swapped, ProgressEventHandler ProgressEventHandler)
        {
            BitmapComparerParameterGamma P = Parameter as BitmapComparerParameterGamma;

            // Value ranges: a channel without range is taken as [0,1].
            if (ReferenceRange == null) ReferenceRange = new ArrayOfAnyType<ColorChannel, IRangeScalar>();
            if (ClientRange == null) ClientRange = new ArrayOfAnyType<ColorChannel, IRangeScalar>();
            // Only R, G and B are compared; alpha only decides whether a point is applicable.
            ColorChannel[] Channels = new ColorChannel[] { ColorChannel.R, ColorChannel.G, ColorChannel.B };
            float[] RefMin = new float[3], RefVal = new float[3], CliMin = new float[3], CliVal = new float[3];
            for (int c = 0; c < 3; c++)
            {
                // The stored values are normalised, and the actual value is Min + value * (Max -
                // Min), e.g. range [0, 200] and value 0.25 give 50.
                RefMin[c] = 0; RefVal[c] = 1; CliMin[c] = 0; CliVal[c] = 1;
                IRangeScalar rr = ReferenceRange[Channels[c]];
                if (rr != null) { RefMin[c] = rr.Min.ToFloat(); RefVal[c] = rr.Max.ToFloat() - RefMin[c]; }
                IRangeScalar cr = ClientRange[Channels[c]];
                if (cr != null) { CliMin[c] = cr.Min.ToFloat(); CliVal[c] = cr.Max.ToFloat() - CliMin[c]; }
            }

            // Evaluated region: the frame, or else the common size, clipped to both images.
            Size S = Reference.Size.Min(ClientSize);
            // Map coordinates are relative to R, so R.Left and R.Top become map pixel (0, 0).
            Rectangle R = (Frame.IsNullOrEmpty() ? S.ToRectangle() : Frame.Frame.ToRectangle()).Restrict(Reference.Size.ToRectangle()).Restrict(ClientSize.ToRectangle());
            // For a rectangular frame or no frame, every pixel of R is evaluated; otherwise the
            // frame's InSelector picks the pixels.
            bool IsRectangular = Frame.IsNullOrEmpty() || Frame.Shape.IsRectangular();
            Func<float, float, RectangleF, bool> InSelector = (ix, iy, rx) => true;
            if (!IsRectangular) InSelector = Frame.InSelector;

            IBitmapF Map = new BitmapFloatARGB(R.Size, Reference.Resolution);
            // The progress range runs over the columns R.Left to R.Right, which matches e.Value =
            // x below.
            ProgressEventArgs e = (ProgressEventHandler == null) ? null : new ProgressEventArgs("Generating gamma map", R.Left, R.Right) { CancelSupported = true };

            // Tolerance reference per channel.
            float Tolerance = P.Tolerance.ToFloat();
            // The user-defined value, kept as it is for RelativeToUserDefined.
            float[] ToleranceReference = new float[] { P.ToleranceReference.ToFloat(), P.ToleranceReference.ToFloat(), P.ToleranceReference.ToFloat() };
            bool Local = false;
            switch (P.ToleranceMode)
            {
                case BitmapComparerToleranceModes.RelativeToAve:
                case BitmapComparerToleranceModes.RelativeToMax:
                {
                    bool Ave = P.ToleranceMode == BitmapComparerToleranceModes.RelativeToAve;
                    // The maximum starts at float.MinValue so the first pixel replaces it.
                    float[] Acc = Ave ? new float[3] : new float[] { float.MinValue, float.MinValue, float.MinValue };
                    int N_ = 0;
                    for (int x = R.Left; x < R.Right; x++)
                        for (int y = R.Top; y < R.Bottom; y++)
                            if (InSelector(x, y, R))
                            {
                                ColorF rF = Reference[x, y];
                                float[] v = new float[] { rF.R, rF.G, rF.B };
                                for (int c = 0; c < 3; c++) Acc[c] = Ave ? Acc[c] + v[c] : Math.Max(Acc[c], v[c]);
                                N_++;
                            }
                    // Converts the normalised mean or maximum to an actual value, e.g. a
                    // normalised mean of 0.5 with range [0, 200] gives 100.
                    for (int c = 0; c < 3; c++)
                        ToleranceReference[c] = RefMin[c] + (Ave ? Acc[c] / N_ : Acc[c]) * RefVal[c];
                } break;
                case BitmapComparerToleranceModes.RelativeToUserDefined:
                    break;
                default: // relative to the local reference value
                    // Here dD is worked out per point as Tolerance * |V|.
                    Local = true;
                    break;
            }

            // Cutoff range of the reference values (normalised values).
            float rc = P.ReferenceMappingRangeCutoffDefaultValue.ToFloat();
            bool kpV = P.ReferenceMappingRangeCutoffValue;
            float[] CutMin = new float[3], CutMax = new float[3];
            for (int c = 0; c < 3; c++)
            {
                // An absolute range is scaled into the reference channel range, so CutMin and
                // CutMax compare against the normalised reference value FVc, just like the
                // relative range.
                IRangeScalar rm = P.ReferenceMappingRangeIsAbsolute ? ReferenceRange[Channels[c]].ScaleTo01(P.ReferenceMappingRangeAbsolute) : P.ReferenceMappingRangeRelative;
                if (rm == null) rm = RangeScalar.Zero2One;
                CutMin[c] = rm.Min.ToFloat(); CutMax[c] = rm.Max.ToFloat();
            }

            float DefVal = P.DefaultValue.ToFloat();
            BitmapComparerParameterGamma.GammaModes Mode = P.GammaMode;
            BitmapComparerParameterGamma.GammaSearchModes SearchMode = P.GammaSearchMode;
            // Number of passes at which PassPercentage stops, e.g. 0.1 of 80 candidates gives 8,
            // and never less than 1.
            int PassCountStop = Math.Max(1, (int)Math.Ceiling(P.PassRepetitionRelativeMax * CandidatesMax));

            // The buffers are shared by all points and refilled by Candidates for each one; the
            // size is at least 1 even without candidates.
            float[] Distances = new float[Math.Max(1, CandidatesMax)];
            ColorF[] Values = new ColorF[Math.Max(1, CandidatesMax)];

            double[] Sum = new double[3], Sum2 = new double[3];
            uint[] Passed = new uint[3], FailedPos = new uint[3], FailedNeg = new uint[3], NumberOfPixels = new uint[3];
            uint N = 0, NotApplicable = 0;

            // The lambda captures the counters, so it reads their values at the time it is called,
            // on cancel or at the end. The result gets a clone of P.
            Func<BitmapComparerData> Result = () => new BitmapComparerData()
            {
                BitmapF = Map,
                Frame = Frame,
                Parameter = P.Clone() as BitmapComparerParameter,
                NumberOfPixelsFrame = N,
                NumberOfPixelsR = NumberOfPixels[0], NumberOfPixelsG = NumberOfPixels[1], NumberOfPixelsB = NumberOfPixels[2],
                PassingRateR = NumberOfPixels[0] > 0 ? (double)Passed[0] / NumberOfPixels[0] : 0,
                PassingRateG = NumberOfPixels[1] > 0 ? (double)Passed[1] / NumberOfPixels[1] : 0,
                PassingRateB = NumberOfPixels[2] > 0 ? (double)Passed[2] / NumberOfPixels[2] : 0,
                FailingRatePosR = NumberOfPixels[0] > 0 ? (double)FailedPos[0] / NumberOfPixels[0] : 0,
                FailingRatePosG = NumberOfPixels[1] > 0 ? (double)FailedPos[1] / NumberOfPixels[1] : 0,
                FailingRatePosB = NumberOfPixels[2] > 0 ? (double)FailedPos[2] / NumberOfPixels[2] : 0,
                FailingRateNegR = NumberOfPixels[0] > 0 ? (double)FailedNeg[0] / NumberOfPixels[0] : 0,
                FailingRateNegG = NumberOfPixels[1] > 0 ? (double)FailedNeg[1] / NumberOfPixels[1] : 0,
                FailingRateNegB = NumberOfPixels[2] > 0 ? (double)FailedNeg[2] / NumberOfPixels[2] : 0,
                MeanR = Sum[0] / NumberOfPixels[0], MeanG = Sum[1] / NumberOfPixels[1], MeanB = Sum[2] / NumberOfPixels[2],
                StdDevR = Math.Sqrt((Sum2[0] - Sum[0] * Sum[0] / NumberOfPixels[0]) / NumberOfPixels[0]),
                StdDevG = Math.Sqrt((Sum2[1] - Sum[1] * Sum[1] / NumberOfPixels[1]) / NumberOfPixels[1]),
                StdDevB = Math.Sqrt((Sum2[2] - Sum[2] * Sum[2] / NumberOfPixels[2]) / NumberOfPixels[2]),
                BitmapComparerMappingType = GetType(),
            };

            float[] MapValue = new float[3];
            for (int x = R.Left; x < R.Right; x++)
            {
                for (int y = R.Top; y < R.Bottom; y++)
                    if (InSelector(x, y, R))
                    {
                        ColorF FV = Reference[x, y];
                        float[] FVc = new float[] { FV.R, FV.G, FV.B };
                        int n = Candidates(x, y, Distances, Values);
                        // The nearest candidate stands for the client at the point: its alpha
                        // decides whether the point counts, its value the sign of a failure.
                        bool Applicable = n > 0 && Values[0].A > 0;
                        for (int c = 0; c < 3; c++)
                        {
                            float V = RefMin[c] + FVc[c] * RefVal[c];
                            // Tolerance in actual units, e.g. Tolerance 0.03 with a reference of
                            // 200 gives dD = 6.
                            float dD = Tolerance * (Local ? Math.Abs(V) : ToleranceReference[c]);
                            double GammaBest = double.PositiveInfinity, DoseBest = 0, DistBest = 0;
                            int PassCount = 0;
                            for (int k = 0; k < n; k++)
                            {
                                float d = Distances[k];
                                // Candidates come by increasing distance: none further away can
                                // give a smaller gamma than the distance term alone.
                                if (d >= GammaBest) break;
                                ColorF CV = Values[k];
                                float Cc = c == 0 ? CV.R : c == 1 ? CV.G : CV.B;
                                float CVc = CliMin[c] + Cc * CliVal[c];
                                // E.g. a client value of 203 against 200 with dD 6 gives 0.5; at d
                                // = 0.6, gamma = sqrt(0.36 + 0.25) ≈ 0.78, which passes.
                                double Dose = (CVc - V) / (double)dD;
                                // NaN comes from 0/0, i.e. a zero tolerance with equal values,
                                // which counts as 0; a NaN value compares unequal and becomes
                                // infinite.
                                if (double.IsNaN(Dose)) Dose = CVc == V ? 0 : double.PositiveInfinity;
                                double Gamma = Math.Sqrt(d * (double)d + Dose * Dose);
                                bool Pass = Gamma <= 1;
                                // FirstPassIncrease: once one candidate has passed, the search
                                // stops at the first later passing candidate that is worse than
                                // the best.
                                if (SearchMode == BitmapComparerParameterGamma.GammaSearchModes.FirstPassIncrease && Pass && PassCount > 0 && Gamma > GammaBest)
                                    break;
                                if (Gamma < GammaBest) { GammaBest = Gamma; DoseBest = Dose; DistBest = d; }
                                if (Pass)
                                {
                                    PassCount++;
                                    // FirstPass keeps the best gamma seen up to the first pass,
                                    // which may be above the minimum over all candidates.
                                    if (SearchMode == BitmapComparerParameterGamma.GammaSearchModes.FirstPass) break;
                                    if (SearchMode == BitmapComparerParameterGamma.GammaSearchModes.PassPercentage && PassCount >= PassCountStop) break;
                                }
                            }
                            // False when there was no candidate or every gamma was infinite; such
                            // points get DefaultValue.
                            bool Found = !double.IsInfinity(GammaBest) && !double.IsNaN(GammaBest);
                            float mv;
                            // In the angle mode 2 * atan2(distance, |dose|) in degrees gives 0 for
                            // a pure dose difference and 180 for a pure distance.
                            if (!Found) mv = DefVal;
                            else if (Mode == BitmapComparerParameterGamma.GammaModes.Normalized) mv = (float)GammaBest;
                            else if (Mode == BitmapComparerParameterGamma.GammaModes.Tolerance) mv = (float)(GammaBest * Tolerance);
                            else mv = (float)(2 * Math.Atan2(DistBest, Math.Abs(DoseBest)) * 180.0 / Math.PI); // degrees, the SI unit of angles here
                            if (Applicable)
                            {
                                // The cutoff tests the normalised reference value, so points
                                // outside it are only left out of the counts.
                                if (FVc[c] >= CutMin[c] && FVc[c] <= CutMax[c])
                                {
                                    NumberOfPixels[c]++;
                                    Sum[c] += mv; Sum2[c] += mv * (double)mv;
                                    // A point with no candidate found counts as failed.
                                    if (Found && GammaBest <= 1) Passed[c]++;
                                    else
                                    {
                                        ColorF C0 = Values[0];
                                        // The sign comes from the nearest candidate Values[0], not
                                        // the best one. When Swapped, V is the client value, so
                                        // the test is reversed to keep Pos as client below
                                        // reference.
                                        float C0c = CliMin[c] + (c == 0 ? C0.R : c == 1 ? C0.G : C0.B) * CliVal[c];
                                        // Pos: client below reference.
                                        if (Swapped ? V < C0c : C0c < V) FailedPos[c]++; else FailedNeg[c]++;
                                    }
                                }
                                else if (kpV) mv = rc;
                            }
                            MapValue[c] = mv;
                        }
                        if (!Applicable) NotApplicable++;
                        Map[x - R.Left, y - R.Top] = ColorF.FromArgb(MapValue[0], MapValue[1], MapValue[2]);
                        // N counts every selected point, applicable or not.
                        N++;
                    }
                if (ProgressEventHandler != null)
                {
                    // Reported after each column; on cancel the statistics cover only the columns
                    // done so far.
                    e.Value = x;
                    ProgressEventHandler(e, e);
                    if (e.Cancel) return Result();
                }
            }
            return Result();
        }

        #endregion

        #region Parameter

        public override IUnitId BitmapComparerDataUnitId
        {
            // The unit follows the gamma mode; without a gamma parameter it is UnitId.NoneGamma.
            get { BitmapComparerParameterGamma P = Parameter as BitmapComparerParameterGamma; return P != null ? P.GammaMode.ToUnitId() : UnitId.NoneGamma; }
        }

        public override BaseControl ParameterPanel
        {
            // A new control is created on each read.
            get { return new BitmapComparerParameterGammaWinCtrl(Parameter as BitmapComparerParameterGamma); }
        }

        /// <summary>
        /// Null becomes a new gamma parameter, any other parameter type is converted into one.
        /// </summary>
        public override BitmapComparerParameter Parameter
        {
            get { return base.Parameter; }
            set
            {
                // The setter keeps the parameter a gamma one, which the `as` casts in Map and
                // MapGamma rely on.
                if (value == null) value = new BitmapComparerParameterGamma();
                if (ReferenceEquals(value, Parameter)) return;
                // Other parameter types are converted through the BitmapComparerParameterGamma
                // constructor before they reach the base setter.
                if (!(value is BitmapComparerParameterGamma)) value = new BitmapComparerParameterGamma(value);
                base.Parameter = value;
            }
        }

        #endregion
    }
}
