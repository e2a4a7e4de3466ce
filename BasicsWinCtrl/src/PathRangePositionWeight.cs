using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace BasicsWinCtrl
{
    //==================================================================================
    #region BitmapPathRangeWeightFunction_Linear

    /// <summary>
    /// Range weighting function; Linear - W( D ) = 1 - D / Dmax. Distance D = 0 -> Weight W = 1, Distance D = Dmax -> Weight 0.
    /// </summary>
    [System.ComponentModel.DisplayName( "triangular" )]
    [Basics.DisplayIconName( "WeightLinear" )]
    [DescriptionPanel( "Weight decreases linearly with pixel distance to path - W( D ) = 1 - D / Dmax" )]
    public class BitmapPathRangeWeightFunction_Linear : BitmapPathRangeWeightFunction
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BitmapPathRangeWeightFunction_Linear() { }

        /// <summary>
        /// The weight function. Weight decreases linearly with pixel distance to path - W( D ) = 1 - D / Dmax.
        /// </summary>
        /// <param name="Distance">Distance to path position in pixel units</param>
        /// <returns>Weight [0..1]</returns>
        public override double WeightFct( double Distance )
        {
            // Negative distances are weighted like positive ones, so the weight is symmetric on
            // both sides of the path.
            Distance = Math.Abs( Distance );
            // This check comes before the Dmax test, so with Dmax = 0 a distance of 0 still gets
            // weight 1 and any larger distance gets 0.
            if ( Distance > DistanceToPathMax ) return 0;
            // This guards the division below. A zero or negative Dmax never reaches it.
            if ( DistanceToPathMax <= 0 ) return 1;
            // For example, Dmax = 10 and D = 4 give W = 1 - 0.4 = 0.6. At D = Dmax the weight is
            // exactly 0, so the falloff is continuous up to the cutoff.
            return 1 - Distance / DistanceToPathMax;
        }

        /// <summary>
        /// Clone old object to newly created object
        /// </summary>
        /// <returns>New object</returns>
        public override object Clone()
        {
            // This builds a default instance with the same maximal distance; nothing else
            // inherited is copied here.
            return new BitmapPathRangeWeightFunction_Linear() { DistanceToPathMax = DistanceToPathMax };
        }
    }

    #endregion

    //==================================================================================
    #region BitmapPathRangeWeightFunction_Gauss

    /// <summary>
    /// Range weighting function; Gauss - W( D ) = exp( - (D / σ Dmax)^2). With σ the Gauss sigma value.
    /// Distance D = 0 -> Weight W = 1, Distance D = Dmax -> Weight between 0.368 (σ = 1) and 0.779 (σ = 2).
    /// </summary>
    [DescriptionPanel( "Gauss distributed weight - W( D ) = exp( - (D / (σ Dmax))^2)." )]
    public class BitmapPathRangeWeightFunction_Gauss : BitmapPathRangeWeightFunction
    {
        //##############################################################

        /// <summary>Gauss sigma</summary>
        int Sigma;

        //##############################################################
        #region Constructors, Dispose

        /// <summary>
        /// Constructor
        /// </summary>
        public BitmapPathRangeWeightFunction_Gauss() : this( 1 ) { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Sigma">Gauss sigma</param>
        public BitmapPathRangeWeightFunction_Gauss( int Sigma )
        {
            //------------------------
            // Check parameters
            //------------------------
            this.Sigma = Math.Min( 10, Math.Max( 1, Sigma ) );

            //------------------------
            // Set Name, Icon
            //------------------------
            Name = "Gauss " + this.Sigma.ToString() + " σ";
            // Sigma has already been clamped to 1..10, so values 4 through 10 all share the last
            // icon.
            switch ( this.Sigma )
            {
                case 1:
                    Icon = Resources.Icons.PreDef.WeightGausSigma1;
                    break;
                case 2:
                    Icon = Resources.Icons.PreDef.WeightGausSigma2;
                    break;
                case 3:
                    Icon = Resources.Icons.PreDef.WeightGausSigma3;
                    break;
                default:
                    Icon = Resources.Icons.PreDef.WeightGausSigma4;
                    break;
            }
        }

        #endregion
        //##############################################################

        /// <summary>
        /// The weight function. Weight decreases according Gauss(Sigma) - W( D ) = exp( - (D / σ Dmax)^2)
        /// </summary>
        /// <param name="Distance">Distance to path position in pixel units</param>
        /// <returns>Weight [0..1]</returns>
        public override double WeightFct( double Distance )
        {
            // Beyond Dmax the weight drops straight to 0. The value at Dmax is exp(-1/σ²), which
            // is 0.368 for σ = 1, so the curve has a step at the cutoff rather than a smooth tail.
            // Unlike the linear function, there is no Abs here.
            if ( Distance > DistanceToPathMax ) return 0;
            // This avoids dividing by zero or by a negative range. Any distance not above Dmax
            // then gets full weight.
            if ( DistanceToPathMax <= 0 ) return 1;
            // The int Sigma is promoted to double by the multiplication. For example, σ = 2, Dmax
            // = 10 and D = 10 give x = 0.5 and W = exp(-0.25) ≈ 0.779.
            var x = Distance / ( Sigma * DistanceToPathMax );
            return Math.Exp( -x * x );
        }

        /// <summary>
        /// Clone old object to newly created object
        /// </summary>
        /// <returns>New object</returns>
        public override object Clone()
        {
            // The already clamped Sigma is passed on, so the clone rebuilds the same Name and Icon
            // through the constructor.
            return new BitmapPathRangeWeightFunction_Gauss( Sigma ) { DistanceToPathMax = DistanceToPathMax };
        }
    }

    #endregion
    //==================================================================================
}
