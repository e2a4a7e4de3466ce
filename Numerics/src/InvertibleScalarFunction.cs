using System;

namespace Numerics
{
    /// <summary>
    /// Use this class for invertible continuously twice differentiable scalar functions f:R->R, incorporating a derivative and its inverse.
    /// In addition it provides the derivatives of the original and the inverse function.
    /// </summary>
    public class InvertibleScalarFunction: IDifferentiableScalarFunction, ICloneable, IInvertibleScalarFunction
    {
        /// <summary>
        /// Creates an instance of type functions.
        /// </summary>
        /// <param name="fct">Function f(x) to calculate the zero order derivative, i.e. the function itself</param>
        /// <param name="fctinv">Inverse function g(y)==x, which the function f.</param>
        public InvertibleScalarFunction(Func<double,double> fct, Func<double,double> fctinv)
            : this(new Func<double, int, double[]>(( x,ix) => new double[] { fct(x) }), new Func<double, int, double[]>((x,ix) => new double[] { fctinv(x) }), 0)
        { }

        /// <summary>
        /// Constructor for the invertible function.
        /// </summary>
        /// <param name="fct">Callable function f(x,j) representing the j-th derivative to calculate the higher order derivatives. fct must return an
        /// array length of double[fctMax+1].</param>
        /// <param name="fctinv">Inverse function g(y,j) also equipped with derivatives up to order j</param>
        /// <param name="DerivativeMax">Maximum order of derivatives fct.length needs to be at least DerivativeMax+1 </param>
        public InvertibleScalarFunction(Func<double, int, double[]> fct, Func<double, int, double[]> fctinv, int DerivativeMax)
        {
            // The delegates are stored as given and never copied, so clones made later share them.
            this.fct = fct;
            this.fctinv = fctinv;
            this.DerivativeMax = DerivativeMax;
        }

        /// <summary>
        /// Constructor for the invertible function.
        /// </summary>
        /// <param name="fct">Callable function f(x,j) representing the j-th derivative to calculate the higher order derivatives. </param>
        /// <param name="fctinv">Inverse function g(y,j) also equipped with derivatives up to order j</param>
        /// <param name="DerivativeMax">Maximum order of derivatives</param>
        public InvertibleScalarFunction(Func<double, int, double> fct, Func<double, int, double> fctinv, int DerivativeMax)
            : this(new Func<double, int, double[]>((x,jMax) => { var f = new double[jMax + 1]; for (int j = 0; j < f.Length; j++) f[j] = fct(x, j); return f; }), new Func<double, int, double[]>((x,jMax) => { var f = new double[jMax+1]; for (int j = 0; j < f.Length; j++) f[j] = fctinv(x, j); return f; }), DerivativeMax)
        { }

        /// <summary>
        /// Clone constructor
        /// </summary>
        /// <param name="From">The instance to clone from.</param>
        public InvertibleScalarFunction(InvertibleScalarFunction From)
        {
            fct = From.fct;
            fctinv = From.fctinv;
            DerivativeMax = From.DerivativeMax;
            // The range is cloned so a clone can change its own range without touching this
            // instance's range. The delegates above are shared by reference.
            Range_ = (From.Range_ as ICloneable).Clone() as Basics.IRangeScalar;
        }

        /// <summary>
        /// Created on first access to Inverse. The clone constructor does not copy it, so each
        /// clone builds its own wrapper.
        /// </summary>
        private IDifferentiableScalarFunction FctInv;

        private Func<double, int, double[]> fct;
        private Func<double, int, double[]> fctinv;

        private int DerivativeMax;

        /// <summary>
        /// Starts unbounded, and the Range setter turns null back into this value, so Range_ is
        /// never null.
        /// </summary>
        private Basics.IRangeScalar Range_ = Basics.RangeScalar.NegInf2PosInf;

        /// <summary>
        /// Collects the zero order derivative of the original function, i.e. the function itself.
        /// </summary>
        /// <param name="x">The evaluation point.</param>
        public double Fct(double x)
        {
            return fct(x, 0)[0];
        }

        /// <summary>
        /// Collects the j-th order derivative of the original function.
        /// </summary>
        /// <param name="x">The evaluation point.</param>
        /// <param name="j">The order of the derivative.</param>
        public double Fct(double x, int j)
        {
            // The delegate returns all orders from 0 to j, and only the last one is kept. With the
            // two-delegate constructor the array has length 1 whatever order is asked for, so only
            // j = 0 can be used there.
            return fct(x, j)[j];
        }

        /// <summary>
        /// Collects the derivatives of the original function up to order jMax.
        /// </summary>
        /// <param name="x">The evaluation point.</param>
        /// <param name="jMax">Maximum order of derivative to collect.</param>
        public double[] Fcts(double x, int jMax)
        {
            // The result has jMax + 1 entries, for orders 0 to jMax.
            return fct(x, jMax);
        }

        #region IDifferentiableScalarFunction Members

        /// <summary>
        /// Maximum order of derivatives available.
        /// </summary>
        public int NumDiffMax
        {
            get { return DerivativeMax; }
        }

        #endregion

        #region IScalarFunction Members

        /// <summary>
        /// Range of x and f(x) the function is defined on, i.e. the square [x_Min,x_Max]x[y_Min,y_Max].
        /// The function is evaluated on the entire plane, but only yields to valid results on the specified range.
        /// </summary>
        public Basics.IRangeScalar Range
        {
            get { return Range_; }
            set
            {
                // Null stands for "no limits" and is stored as the unbounded range, so the getter
                // never returns null.
                if (value == null) value = Basics.RangeScalar.NegInf2PosInf;
                Range_ = value;
            }
        }

        #endregion

        #region IInvertibleScalarFunction Members

        /// <summary>
        /// Function object for a the inverse function.
        /// </summary>
        public IDifferentiableScalarFunction Inverse
        {
            get
            {
                // Built once from the inverse delegate with the same derivative order, then reused
                // on every later call.
                if (FctInv == null)
                    FctInv = new DifferentiableScalarFunction(fctinv, DerivativeMax);
                return FctInv;
            }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Clones this to return an equal copy.
        /// </summary>
        public object Clone()
        {
            // Shares the delegates and clones the range, as the clone constructor does.
            return new InvertibleScalarFunction(this);
        }

        #endregion
    }
}
