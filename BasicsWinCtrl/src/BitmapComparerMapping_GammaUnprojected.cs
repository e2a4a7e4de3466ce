using System;
using System.ComponentModel;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Gamma searched on the pixels of the unregistered client: the client values are not
    /// interpolated onto the reference pixels, the distances are those of the client pixels
    /// registered into the reference. Needs the registration, so <see cref="Map"/> gives null and
    /// the callers use <see cref="MapFull"/>.
    /// </summary>
    [DisplayName("gamma unprojected")]
    [DisplayShortName("γ(unprojected)")]
    [Description("Gamma searched on the original client pixels, without interpolation of the client onto the reference pixels.")]
    public class BitmapComparerMapping_GammaUnprojected : BitmapComparerMapping_Gamma
    {
        public BitmapComparerMapping_GammaUnprojected() { }

        public BitmapComparerMapping_GammaUnprojected(BitmapComparerMapping_GammaUnprojected From)
            : base(From) { }

        /// <summary>
        /// Null: the mapping needs the unregistered client.
        /// </summary>
        public override BitmapComparerData Map(IBitmapF Reference, ArrayOfAnyType<ColorChannel, IRangeScalar> ReferenceRange, IBitmapF ClientRegistered, ArrayOfAnyType<ColorChannel, IRangeScalar> ClientRegisteredRange, BitmapRegionSelector Frame, ProgressEventHandler ProgressEventHandler)
        {
            return null;
        }

        public override BitmapComparerData MapFull(IBitmapF Reference, ArrayOfAnyType<ColorChannel, IRangeScalar> ReferenceRange, IBitmapF ClientUnregistered, ArrayOfAnyType<ColorChannel, IRangeScalar> ClientUnregisteredRange, BitmapRegionSelector Frame, CoordinateSystemF CoordinateSystemRegistration, ProgressEventHandler ProgressEventHandler)
        {
            try
            {
                BitmapComparerParameterGamma P = Parameter as BitmapComparerParameterGamma;
                CoordinateSystemF cs = CoordinateSystemRegistration != null ? CoordinateSystemRegistration : new CoordinateSystemF();
                // Test distance in reference pixels, and the search radius in client pixels.
                SizeF RadiusPix = new SizeF(P.Distance.ToFloat(), P.Distance.ToFloat()).ToPixelFromLength(Reference.Resolution);
                SizeF RadiusClientPix = new SizeF(P.Distance.ToFloat(), P.Distance.ToFloat()).ToPixelFromLength(ClientUnregistered.Resolution);
                Point[] Offsets = BitmapComparerMapping_DistanceToAgreement.SurroundingIndices(
                    (int)Math.Ceiling(RadiusClientPix.Width * P.RadiusRelativeMax) + 1, (int)Math.Ceiling(RadiusClientPix.Height * P.RadiusRelativeMax) + 1);
                Size S = ClientUnregistered.Size;
                float dmax = (float)P.RadiusRelativeMax;
                CandidatesHandler Candidates = (x, y, Distances, Values) =>
                {
                    // Client pixel nearest to the registered location of the reference pixel.
                    PointF c = cs.FromOrg(new PointF(x, y));
                    int cx = (int)Math.Round(c.X), cy = (int)Math.Round(c.Y);
                    int n = 0;
                    for (int k = 0; k < Offsets.Length; k++)
                    {
                        int X = cx + Offsets[k].X, Y = cy + Offsets[k].Y;
                        if (X < 0 || Y < 0 || X >= S.Width || Y >= S.Height) continue;
                        PointF q = cs.ToOrg(new PointF(X, Y));
                        float dx = (q.X - x) / RadiusPix.Width, dy = (q.Y - y) / RadiusPix.Height;
                        float d = (float)Math.Sqrt(dx * dx + dy * dy);
                        if (d > dmax) continue;
                        Distances[n] = d;
                        Values[n] = ClientUnregistered[X, Y];
                        n++;
                    }
                    Array.Sort(Distances, Values, 0, n);
                    return n;
                };
                return MapGamma(Reference, ReferenceRange, Reference.Size, ClientUnregisteredRange, Frame, Candidates, Offsets.Length, false, ProgressEventHandler);
            }
            catch (Exception e)
            {
                ExceptionRequest(GetType().Name + ".MapFull: Exception generating comparison map.", e);
                return BitmapComparerData.Empty;
            }
        }
    }
}
