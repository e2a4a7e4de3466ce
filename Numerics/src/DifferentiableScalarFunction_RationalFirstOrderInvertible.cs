/*
 * Extends the first-order rational function P(x) / (x + C) with an Inverse function that is only
 * stored, serialized and copied. Nothing here derives the inverse from P and C; fitting and
 * evaluation are inherited unchanged.
 */
using System;
using static Numerics.ClassExtensions;


namespace Numerics
{
    /// <summary>
    /// Rat = P( x ) / ( x + C )
    /// P( x ) : beliebiges quadratisches Polynome
    /// </summary>
    [System.ComponentModel.DisplayName("rational first order")]
    public class DifferentiableScalarFunction_RationalFirstOrderInvertible : DifferentiableScalarFunction_RationalFirstOrder, IDifferentiableScalarFunction, System.ICloneable, IInvertibleScalarFunction
    {

        public DifferentiableScalarFunction_RationalFirstOrderInvertible() : base() { }

        /// <summary>
        /// The copy refers to the same Inverse object as the source.
        /// </summary>
        public DifferentiableScalarFunction_RationalFirstOrderInvertible(DifferentiableScalarFunction_RationalFirstOrderInvertible From) : base(From) { Inverse = From.Inverse; }

        /// <summary>
        /// Converting from a plain first-order function starts without an inverse.
        /// </summary>
        public DifferentiableScalarFunction_RationalFirstOrderInvertible(DifferentiableScalarFunction_RationalFirstOrder From) : base(From) { Inverse = null; }

        /// <summary>
        /// stellt eine Funktion exakt dar
        /// </summary>
        public DifferentiableScalarFunction_RationalFirstOrderInvertible(double[] x, double[] F_x, int order) : base(x, F_x, order) { }

        /// <summary>
        /// stellt eine Funktion exakt dar
        /// </summary>
        public DifferentiableScalarFunction_RationalFirstOrderInvertible(double[] w, double[] x, double[] F_x, int order) : base(w, x, F_x, order) { }

        #region Serialization

        /// <summary>
        /// Key layout for prefix "f": Inverse at "f_1", base data nested under "f_0", so the
        /// polynomial lands at "f_0_1a" and C at "f_0_2".
        /// </summary>
        public override void GetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
        {
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);

            info.AddValue(prefix + 1.ToString(), Inverse);
        }

        public override void SetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);

            // An entry that is not an IDifferentiableScalarFunction becomes null through the as
            // cast.
            Inverse = info.GetValue(prefix + 1.ToString(), typeof(IDifferentiableScalarFunction)) as IDifferentiableScalarFunction;
        }

        #endregion


        #region DifferentiableScalarFunction


        public IDifferentiableScalarFunction Inverse { get; set; } = null;

        #endregion




        #region Clone

        /// <summary>
        /// Overrides the base Clone, so cloning through a base reference still yields this type
        /// together with its Inverse.
        /// </summary>
        public override object Clone() { return new DifferentiableScalarFunction_RationalFirstOrderInvertible(this); }

        #endregion
    }
}
