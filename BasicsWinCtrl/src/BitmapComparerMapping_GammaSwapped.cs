/*
 * Gamma map with the two images in swapped roles: each pixel of the registered client is the
 * evaluated point, and its candidates are drawn from the reference around it. Only Map changes.
 * MapGamma does the work with Swapped set to true, so a failure still counts as Pos when the
 * client is below the reference.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Gamma with the roles of the images swapped: each client point searches the reference in
    /// its neighbourhood.
    /// </summary>
    [DisplayName("gamma swapped")]
    [DisplayShortName("γ(swapped)")]
    [Description("Gamma with swapped roles: every client point is searched for agreement in the reference\nGamma = min sqrt(|r' - r|²/Distance² + (Reference(r') - Client(r))²/(Tolerance * Client)²)")]
    public class BitmapComparerMapping_GammaSwapped : BitmapComparerMapping_Gamma
    {
        public BitmapComparerMapping_GammaSwapped() { }

        public BitmapComparerMapping_GammaSwapped(BitmapComparerMapping_GammaSwapped From)
            : base(From) { }

        public override BitmapComparerData Map(IBitmapF Reference, ArrayOfAnyType<ColorChannel, IRangeScalar> ReferenceRange, IBitmapF ClientRegistered, ArrayOfAnyType<ColorChannel, IRangeScalar> ClientRegisteredRange, BitmapRegionSelector Frame, ProgressEventHandler ProgressEventHandler)
        {
            try
            {
                // The candidate distances are in reference pixels, so both images need the same
                // resolution.
                if (ClientRegistered.Resolution != Reference.Resolution)
                {
                    ExceptionRequest(GetType().Name + ".Map: Resolution mismatch, Reference.Resolution = " + Reference.Resolution + ", ClientRegistered.Resolution = " + ClientRegistered.Resolution + ".");
                    return BitmapComparerData.Empty;
                }
                BitmapComparerParameterGamma P = Parameter as BitmapComparerParameterGamma;
                SizeF RadiusPix = new SizeF(P.Distance.ToFloat(), P.Distance.ToFloat()).ToPixelFromLength(Reference.Resolution);
                int CandidatesMax;
                // The candidates come from the reference while MapGamma walks the client, so the
                // tolerance reference, the cutoff and the local tolerance refer to client values.
                CandidatesHandler Candidates = CandidatesRegistered(Reference, RadiusPix, P.RadiusRelativeMax, out CandidatesMax);
                // The ranges are swapped along with the images. Frame is applied to the client's
                // pixels, which after registration share the reference grid.
                return MapGamma(ClientRegistered, ClientRegisteredRange, Reference.Size, ReferenceRange, Frame, Candidates, CandidatesMax, true, ProgressEventHandler);
            }
            catch (Exception e)
            {
                ExceptionRequest(GetType().Name + ".Map: Exception generating comparison map.", e);
                return BitmapComparerData.Empty;
            }
        }
    }
}
