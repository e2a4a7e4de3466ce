using System;
using System.Linq;
using System.Text;
using Basics;

namespace Numerics
{
    /// <summary>
    /// piecewise defined interface, allows for efficient differential equation solution.
    /// </summary>
    public class DifferentiableScalarFunction_Piecewise
        : IDifferentiableScalarFunction
    {
        #region construction

        /// <summary>
        /// standard ctor
        /// </summary>
        protected DifferentiableScalarFunction_Piecewise()
        { }

        /// <summary>
        /// constructor, initializing the piecewise functions along with the ascending interval boundaries X.
        /// </summary>
        /// <param name="Fct"></param>
        /// <param name="X"></param>
        public DifferentiableScalarFunction_Piecewise(IDifferentiableScalarFunction[] Fct,
            double[] X)
        {
            // Checks run before any field is assigned, so a rejected argument leaves no half-built
            // object.
            if (Fct == null)
                throw new Exception(GetType() + ".ctor: " + "Fct cannot be null");
            if (Fct.Length == 0)
                throw new Exception(GetType() + ".ctor: " + "Fct array length cannot be zero, Fct.Length = 0.");
            if (X == null)
                throw new Exception(GetType() + ".ctor: " + "X cannot be null.");
            // N pieces need N+1 boundaries: piece j covers [X[j], X[j+1]), e.g. 3 functions need 4
            // boundaries.
            if (X.Length != Fct.Length + 1)
                throw new Exception(GetType() + ".ctor: "
                    + "Array size mismatch, Fct.Length = " + Fct.Length + ", X.Length = " + X.Length + " (expected X.Length = " + (Fct.Length + 1) + ").");
            // Boundaries must be ascending so the interval lookup in Fct can find the piece that
            // holds x.
            if (!X.IsAscending(true))
                throw new Exception(GetType() + ".ctor: " + "X array is not ascending, X=" + X.Convert((dx, ix) => dx.ToString()).Concat("/") + ".");
            dsf = Fct;
            fct_x = X;
            // The combined derivative order is the lowest of all pieces, e.g. pieces with 2 and 5
            // give 2.
            NumDiffMax_ = int.MaxValue;
            for (int j = 0; j < dsf.Length; j++)
                NumDiffMax_ = Math.Min(NumDiffMax_, dsf[j].NumDiffMax);
            // Range_ stays null here, so Range returns null until the setter is called.
            Range_ = null;
        }

        /// <summary>
        /// copy ctor
        /// </summary>
        /// <param name="From"></param>
        public DifferentiableScalarFunction_Piecewise(DifferentiableScalarFunction_Piecewise From)
        {
            // Pieces and boundaries are deep-copied so the clone shares no arrays with the source.
            this.dsf = From.dsf.CloneArray() as IDifferentiableScalarFunction[];
            this.fct_x = From.fct_x.CloneSmart();
            this.NumDiffMax_ = From.NumDiffMax_;
            // A Range_ that was never set is null and stays null in the clone.
            this.Range_ = From.Range_.CloneSmart();
            return;
        }

        /// <summary>
        /// serialization info routine.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // Keys 1 to 4 must stay in step with SetObjectData.
            info.AddValue(prefix + 1.ToString(), dsf);
            info.AddValue(prefix + 2.ToString(), fct_x);
            info.AddValue(prefix + 3.ToString(), Range_);
            info.AddValue(prefix + 4.ToString(), NumDiffMax_);
            return;
        }

        /// <summary>
        /// serialization set routine.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            dsf = info.GetValue<IDifferentiableScalarFunction[]>(prefix + 1.ToString());
            fct_x = info.GetValue<double[]>(prefix + 2.ToString());
            Range_ = info.GetValue<IRangeScalar>(prefix + 3.ToString());
            NumDiffMax_ = info.GetInt32(prefix + 4.ToString());
            return;
        }


        #endregion construction



        #region helpers

        IDifferentiableScalarFunction[] dsf;
        double[] fct_x;
        IRangeScalar Range_;
        int NumDiffMax_;

        #endregion helpers




        #region function interface

        /// <summary>
        /// returns function value f(x)
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public double Fct(double x)
        {
            // determine the index i of the interval [...) 
            int i = fct_x.IndexLowerEqual(x);
            // x below the first boundary uses the first piece and x at or beyond the last piece's
            // start uses the last, so f is extended past its ends.
            if (i < 0)
                i = 0;
            else if (i >= dsf.Length)
                i = dsf.Length - 1;
            // use function from this interval
            return dsf[i].Fct(x);
        }
        /// <summary>
        /// function returning dj-th derivative of the function at x
        /// </summary>
        /// <param name="x"></param>
        /// <param name="j"></param>
        /// <returns></returns>
        public double Fct(double x, int j)
        {
            // determine the index i of the interval [...) 
            int i = fct_x.IndexLowerEqual(x);
            // Same clamping as Fct(x), so values and derivatives always come from the same piece.
            if (i < 0)
                i = 0;
            else if (i >= dsf.Length)
                i = dsf.Length - 1;
            // use function from this interval
            return dsf[i].Fct(x, j);
        }

        /// <summary>
        /// function which returns an array of function values, from 0-th to j-max derivative.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="jMax"></param>
        /// <returns></returns>
        public double[] Fcts(double x, int jMax)
        {
            // determine the index i of the interval [...) 
            int i = fct_x.IndexLowerEqual(x);
            // Same clamping as Fct(x), so the returned array comes from one piece.
            if (i < 0)
                i = 0;
            else if (i >= dsf.Length)
                i = dsf.Length - 1;
            // use function from this interval
            return dsf[i].Fcts(x, jMax);
        }

        /// <summary>
        /// maximum function derivative, inf (an int.MaxValue) if general f(x)
        /// </summary>
        public int NumDiffMax
        {
            get { return this.NumDiffMax_; }
        }

        /// <summary>
        /// the range of the function, which should coincide with range of all base functions f(x)
        /// </summary>
        public IRangeScalar Range
        {
            get { return this.Range_; }
            set
            {
                if (value == null)
                    value = RangeScalar.NegInf2PosInf;
                // The assigned range is cut to [first boundary, last boundary]; null first widens
                // to the whole line before the cut.
                Range_ = value.Restrict(fct_x.First(), fct_x.Last());
                return;
            }
        }

        /// <summary>
        /// clone function
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            return new DifferentiableScalarFunction_Piecewise(this);
        }

        #endregion function interface



        #region properties

        /// <summary>
        /// Read-only views over the internal arrays, used by the invertible subclass to rebuild its
        /// inverse.
        /// </summary>
        public ArrayReadOnlyScalar<IDifferentiableScalarFunction> FctArray => dsf;
        public ArrayReadOnlyScalar<double> FctX => fct_x;

        #endregion properties
    }

    /// <summary>
    /// piecewise defined interface, allows for efficient differential equation solution.
    /// </summary>
    public partial class DifferentiableScalarFunction_PiecewiseInvertible
        : DifferentiableScalarFunction_Piecewise, IInvertibleScalarFunction
    {
        #region construction

        /// <summary>
        /// standard ctor
        /// </summary>
        protected DifferentiableScalarFunction_PiecewiseInvertible()
        { }

        /// <summary>
        /// copy ctor
        /// </summary>
        /// <param name="From"></param>
        public DifferentiableScalarFunction_PiecewiseInvertible(DifferentiableScalarFunction_PiecewiseInvertible From)
            : base(From)
        {
            // The inverse is deep-copied too, so the clone and the source hold separate inverse
            // objects.
            this.fct_y = From.fct_y.CloneSmart();
            this.Inverse_ = From.Inverse_.CloneSmart();
            return;
        }

        /// <summary>
        /// serialization info routine.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // The base class writes under this prefix + "_0", keeping its keys apart from fields 1
            // and 2 here.
            base.GetObjectData(prefix + 0.ToString(), info, context);
            info.AddValue(prefix + 1.ToString(), fct_y);
            info.AddValue(prefix + 2.ToString(), Inverse_);
            return;
        }

        /// <summary>
        /// serialization set routine.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            fct_y = info.GetValue<double[]>(prefix + 1.ToString());
            Inverse_ = info.GetValue<IDifferentiableScalarFunction>(prefix + 2.ToString());
            return;
        }

        #endregion construction



        #region helpers

        double[] fct_y;

        /// <summary>
        /// the inverse function f^(-1)(x).
        /// </summary>
        IDifferentiableScalarFunction Inverse_;

        #endregion helpers




        #region function interface

        /// <summary>
        /// clone function
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            return new DifferentiableScalarFunction_PiecewiseInvertible(this);
        }

        #endregion function interface


        #region properties

        /// <summary>
        /// The private setter keeps fct_y null for a null or empty array, which makes Inverse
        /// compute it on demand.
        /// </summary>
        public ArrayReadOnlyScalar<double> FctY { get { return fct_y; } private set { fct_y = value.LengthSafe() > 0 ? ~value : null; } }

        /// <summary>
        /// the inverse function f^(-1)(x).
        /// </summary>
        public IDifferentiableScalarFunction Inverse
        {
            get
            {
                // An inverse that was set explicitly is returned as is; otherwise a new one is
                // built on every call.
                if (Inverse_ != null)
                    return Inverse_;
                else
                {
                    // inverse partial functions
                    var inv = (~FctArray).Convert(dsfx => ((dsfx as IInvertibleScalarFunction).Inverse) as IInvertibleScalarFunction);
                    // y0 computing
                    double[] fct_y = ~this.FctY;
                    if (fct_y.Length == 0)
                    {
                        // y0 from x0 function 
                        double[] fct_x = ~this.FctX;
                        fct_y = new double[fct_x.Length];
                        // Boundary 0 and boundary 1 both map through the first piece; boundary n
                        // maps through the piece n-1 that ends at it.
                        fct_y[0] = (~FctArray)[0].Fct(fct_x[0]);
                        // the rest recursively
                        for (int n = 1; n < fct_y.Length; n++)
                            fct_y[n] = (~FctArray)[n - 1].Fct(fct_x[n]);
                        // store it
                        this.FctY = fct_y;
                    }

                    // inverse of this
                    var ret = new DifferentiableScalarFunction_PiecewiseInvertible(inv, fct_y);
                    // The inverse points back to this object, so inverting twice returns the
                    // original without building again.
                    ret.Inverse = this;
                    return ret;
                }
            }
            set { this.Inverse_ = value; }
        }


        #endregion properties
    }
}
