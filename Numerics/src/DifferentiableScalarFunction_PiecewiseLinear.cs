using System;
using System.Linq;
using System.Text;
using Basics;
using System.Xml.Linq;

namespace Numerics
{
    /// <summary>
    /// piecewise defined interface, allows for efficient differential equation solution.
    /// </summary>
    public class DifferentiableScalarFunction_PiecewiseLinear
        : ObjectBase, IDifferentiableScalarFunction, IInvertibleScalarFunction
    {
        #region construction

        /// <summary>
        /// standard ctor
        /// </summary>
        protected DifferentiableScalarFunction_PiecewiseLinear()
        { }

        /// <summary>
        /// constructor, initializing the strictly ascending input values X along with the monotonic function values Y.
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        public DifferentiableScalarFunction_PiecewiseLinear(double[] X, double[] Y)
        {
            // Checks run before any assignment, so invalid input throws before the object holds
            // data.
            if (Y == null)
                throw new Exception(GetType() + ".ctor: " + "Y cannot be null");
            if (Y.Length == 0)
                throw new Exception(GetType() + ".ctor: " + "Y array length cannot be zero, Fct.Length = 0.");
            if (X == null)
                throw new Exception(GetType() + ".ctor: " + "X cannot be null.");
            if (X.Length != Y.Length)
                throw new Exception(GetType() + ".ctor: "
                    + "Array size mismatch, X.Length = " + X.Length + ", Y.Length = " + Y.Length + ").");
            // X must rise strictly, which keeps every slope divisor X[n+1]-X[n] non-zero.
            if (!X.IsAscending(true))
                throw new Exception(GetType() + ".ctor: " + "X array is not strictly ascending, X=" + X.Convert((dx, ix) => dx.ToString()).Concat("/") + ".");
            // Y must be monotonic so that swapping X and Y in Inverse still gives a valid
            // function.
            if (!Y.IsAscending() && !Y.IsDescending())
                throw new Exception(GetType() + ".ctor: " + "Y array is not monotonic required to be invertible, Y=" + Y.Convert((dx, ix) => dx.ToString()).Concat("/") + ".");
            this.FctX_ = X;
            this.FctY_ = Y;
            // One slope per segment, e.g. X={0,2}, Y={1,5} gives FctD={2}.
            this.FctD_ = new double[X.Length - 1];
            for (int n = 0; n < this.FctD_.Length; n++)
                this.FctD_[n] = (Y[n + 1] - Y[n]) / (X[n + 1] - X[n]);
            // The range is the data span [X first, X last] even though Fct extrapolates outside
            // it.
            this.Range_ = new RangeScalar(X.First(), X.Last());
        }

        public DifferentiableScalarFunction_PiecewiseLinear(DifferentiableScalarFunction_PiecewiseLinear From)
            : base(From)
        {
            this.Range_ = From.Range_.CloneSmart();
            this.FctX_ = From.FctX_.CloneSmart();
            this.FctY_ = From.FctY_.CloneSmart();
            this.FctD_ = From.FctD_.CloneSmart();
            return;
        }

        /// <summary>
        /// serialization info routine.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext StreamingContext)
        {
            prefix += "_";
            // Keys 0 to 4 must stay in step with SetObjectData.
            info.AddValue(prefix + 0.ToString(), Origin);
            info.AddValue(prefix + 1.ToString(), FctX_);
            info.AddValue(prefix + 2.ToString(), FctY_);
            info.AddValue(prefix + 3.ToString(), FctD_);
            info.AddValue(prefix + 4.ToString(), Range_);
            return;
        }

        /// <summary>
        /// serialization set routine.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext StreamingContext)
        {
            prefix += "_";
            Origin = info.GetString(prefix + 0.ToString());
            FctX_ = info.GetValue<double[]>(prefix + 1.ToString());
            FctY_ = info.GetValue<double[]>(prefix + 2.ToString());
            FctD_ = info.GetValue<double[]>(prefix + 3.ToString());
            Range_ = info.GetValue<IRangeScalar>(prefix + 4.ToString());
            return;
        }


        #endregion construction



        #region helpers

        double[] FctX_;
        double[] FctY_;
        double[] FctD_;
        IRangeScalar Range_;

        #endregion helpers



        #region function interface

        public ArrayReadOnlyScalar<double> FctX { get { return FctX_; } }

        public ArrayReadOnlyScalar<double> FctY { get { return FctY_; } }

        public ArrayReadOnlyScalar<double> FctD { get { return FctD_; } }

        /// <summary>
        /// function returning dj-th derivative of the function at x.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="j"></param>
        /// <returns></returns>
        public double Fct(double x, int j)
        {
            // The true flag is expected to keep i inside a valid segment, so x outside [X first, X
            // last] extends the end segments linearly.
            int i = FctX_.IndexLowerEqual(x, true);
            switch (j)
            {
                case 0:
                    // Linear interpolation: with X={0,2}, Y={1,5}, x=1 gives 1+2*1=3.
                    return FctY_[i] + FctD_[i] * (x - FctX_[i]);
                case 1:
                    return FctD_[i];
                default:
                    // A straight segment has no second or higher derivative; a negative j also
                    // gives 0.
                    return 0.0;
            }
        }

        /// <summary>
        /// return function value f(x).
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public double Fct(double x)
        {
            int i = FctX_.IndexLowerEqual(x, true);
            return FctY_[i] + FctD_[i] * (x - FctX_[i]);
        }

        /// <summary>
        /// function which returns an array of function values, from 0-th to j-max derivative.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="jMax"></param>
        /// <returns></returns>
        public double[] Fcts(double x, int jMax)
        {
            // A negative jMax gives an empty array instead of a negative-size allocation.
            if (jMax < 0)
                return new double[0];
            int i = FctX_.IndexLowerEqual(x, true);
            double[] ret = new double[jMax + 1];
            ret[0] = FctY_[i] + FctD_[i] * (x - FctX_[i]);
            if (jMax > 0)
                ret[1] = FctD_[i];
            return ret;
        }

        /// <summary>
        /// maximum function derivative, inf (an int.MaxValue) if general f(x)
        /// </summary>
        public int NumDiffMax
        {
            get { return int.MaxValue; }
        }

        /// <summary>
        /// the range of the function, which should coincide with range of all base functions f(x)
        /// </summary>
        public IRangeScalar Range
        {
            get { return this.Range_; }
            // Wraps the value in a new RangeScalar and does not restrict it to the data span.
            set { Range_ = new RangeScalar(value); }
        }

        /// <summary>
        /// inverse function y=f^(-1)(x)
        /// </summary>
        public IDifferentiableScalarFunction Inverse
        {
            get
            {
                // Swapping X and Y yields the inverse; a descending Y is reversed first so the
                // new X rises strictly, while a flat Y still throws here.
                if (FctY_.Length > 1 && FctY_[0] > FctY_[FctY_.Length - 1])
                    return new DifferentiableScalarFunction_PiecewiseLinear(
                        Enumerable.Reverse(FctY_).ToArray(), Enumerable.Reverse(FctX_).ToArray());
                return new DifferentiableScalarFunction_PiecewiseLinear(FctY_, FctX_);
            }
        }

        /// <summary>
        /// clone function
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            return new DifferentiableScalarFunction_PiecewiseLinear(this);
        }


        #endregion function interface
    }
}
