namespace Numerics
{
    public partial class DifferentiableScalarFunction_PiecewiseInvertible
    {
        /// <summary>
        /// constructor, initializing the invertible piecewise functions along with the ascending interval boundaries X.
        /// </summary>
        /// <param name="Fct"></param>
        /// <param name="X"></param>
        public DifferentiableScalarFunction_PiecewiseInvertible(IInvertibleScalarFunction[] Fct, double[] X)
            : base(Fct, X)
        { }
    }
}
