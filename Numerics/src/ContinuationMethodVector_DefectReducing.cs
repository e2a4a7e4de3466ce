using System;

namespace Numerics
{
    /// <summary>
    /// Vector continuation method settings with a "defect reducing" character, the vector counterpart of
    /// <see cref="ContinuationMethodScalar_DefectReducing"/>.
    /// </summary>
    public class ContinuationMethodVector_DefectReducing : ObjectNumerics, IContinuationMethodVector, ICloneable {
        /// <summary>
        /// Function F.
        /// </summary>
        private Func<double[], double[]> F_;

        /// <summary>
        /// Derivative (Jacobian) of function F.
        /// </summary>
        private Func<double[], double[,]> dF_;

        /// <summary>
        /// F at x0.
        /// </summary>
        private double[] F_x0;

        /// <summary>
        /// Common solution x0.
        /// </summary>
        private double[] x0;

        /// <summary>
        /// Initializes an instance of the continuation method settings class of "defect reducing" character:
        /// H(x, z) = F(x) - (1 - z) * F(x0)
        /// <para>dHdx(x, z) = dF(x)</para>
        /// <para>dHdz(x, z) = F(x0)</para>
        /// </summary>
        public ContinuationMethodVector_DefectReducing(Func<double[], double[]> F, Func<double[], double[,]> dF) {
            F_ = F;
            dF_ = dF;
        }

        /// <summary>
        /// Continuation function;
        /// </summary>
        private double[] h(double[] x, double[] x0, double z) {
            // A changed x0 refreshes the cached F(x0).
            if (this.x0 != x0) Initialize(x0);
            double[] Fx = F_(x);
            double[] ret = new double[Fx.Length];
            for (int k = 0; k < ret.Length; k++) ret[k] = Fx[k] - (1 - z) * F_x0[k];
            return ret;
        }

        /// <summary>
        /// Derivative of the continuation function with respect to x.
        /// </summary>
        private double[,] dhdx(double[] x, double[] x0, double z) {
            return dF_(x);
        }

        /// <summary>
        /// Derivative of the continuation function with respect to z.
        /// </summary>
        private double[] dhdz(double[] x, double[] x0, double z) {
            if (this.x0 != x0) Initialize(x0);
            return F_x0.Clone() as double[];
        }

        /// <summary>
        /// Initializes method-specific data.
        /// </summary>
        public void Initialize(double[] x0) {
            this.x0 = x0;
            this.F_x0 = F_(x0).Clone() as double[];
        }

        /// <summary>
        /// Continuation function;
        /// </summary>
        public Func<double[], double[], double, double[]> H {
            get { return h; }
        }

        /// <summary>
        /// Derivative of the continuation function with respect to x.
        /// </summary>
        public Func<double[], double[], double, double[,]> dHdx {
            get { return dhdx; }
        }

        /// <summary>
        /// Derivative of the continuation function with respect to z.
        /// </summary>
        public Func<double[], double[], double, double[]> dHdz {
            get { return dhdz; }
        }

        public object Clone() {
            return new ContinuationMethodVector_DefectReducing(F_, dF_);
        }
    }
}
