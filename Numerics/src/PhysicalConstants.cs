namespace Numerics
{
    /// <summary>
    /// Provides some known physical constants for mathematical use.
    /// </summary>
    public static class PhysicalConstants
    {
        /// <summary>
        /// Unit for gas constant.
        /// </summary>
        public const double GasConst = 8.31451;

        /// <summary>
        /// Unit for Boltzman constant.
        /// </summary>
        public const double BoltzmanConst = 1.38065812e-23;

        /// <summary>
        /// Unit for Planck constant.
        /// </summary>
        public const double PlanckConst = 6.62607554e-34;

        /// <summary>
        /// Unit for Avogadro constant.
        /// </summary>
        public const double AvogadroConst = 6.022136736e23;

        /// <summary>
        /// Unit for the speed of light.
        /// </summary>
        public const double SpeedOfLight = 2.99792458e8;

        /// <summary>
        /// Unit for the charge of an electron.
        /// </summary>
        public const double ElectronCharge = 1.602e-19;

        // masses in [g]
        /// <summary>
        /// Unit for the mass of an electron.
        /// </summary>
        public const double ElectronMass = 9.109e-28;

        /// <summary>
        /// Unit for the mass of an proton.
        /// </summary>
        public const double ProtronMass = 1.672e-24;

        /// <summary>
        /// Epsilon of the computer system.
        /// </summary>
        public static readonly double DoubleEps;

        /// <summary>
        /// Epsilon of the computer system.
        /// </summary>
        public static readonly float FloatEps;



        /// <summary>
        /// Halves until adding it to 1 no longer changes 1, then doubles back to the last value
        /// that did. With IEEE double this is 2^-52, half the value LinearEquSystem.DoubleEps gets.
        /// </summary>
        static PhysicalConstants()
        {
            DoubleEps = 1;
            while (DoubleEps + 1 > 1) DoubleEps *= 0.5;
            DoubleEps += DoubleEps;

            // Same search in float; the result depends on the precision at which the float sum is
            // evaluated.
            FloatEps = 1;
            while (FloatEps + 1 > 1) FloatEps *= 0.5f;
            FloatEps += FloatEps;
        }

        /// <summary>
        /// Euler' Mascheroni constant.
        /// </summary>
        public const double EulerConst = 0.5772156649015329;

    } // static class PhysicalConstants
}
