using System;
using System.Linq;
using Basics;

namespace Numerics
{
    /// <summary>
    /// interface used in differential equations.
    /// </summary>
    public abstract class DifferentiableScalarFunction_Parameterized
        : ObjectParameterized, IDifferentiableScalarFunction
    {
        #region construction

        /// <summary>
        /// standard ctor
        /// </summary>
        public DifferentiableScalarFunction_Parameterized()
            : this(int.MaxValue - 1)
        {
            // The parameterless ctor sets DerivativeMax to int.MaxValue - 1, marking a function
            // that is differentiable to any order.
            return;
        }

        //  fields ==========================================================
        IRangeScalar Range_ = RangeScalar.NegInf2PosInf;
        /// <summary>
        /// Range_ starts as the whole real line, so a new instance accepts every x until a narrower
        /// range is assigned.
        /// </summary>
        int DerivativeMax;
        public DifferentiableScalarFunction_Parameterized(int DerivativeMax)
        {
            this.DerivativeMax = DerivativeMax;
            return;
        }

        public DifferentiableScalarFunction_Parameterized(DifferentiableScalarFunction_Parameterized From)
            : base(From)
        {
            this.DerivativeMax = From.DerivativeMax;
            // Range_ is cloned instead of shared, so a later change to the copy's range cannot
            // reach the source.
            this.Range_ = ((ICloneable)From.Range_).Clone() as IRangeScalar;
            return;
        }

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are built as prefix + "_" + index; the base class writes under index 0, so
            // fields 1 and 2 never clash with its keys.
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            // Key order and indices must match SetObjectData exactly, or restored objects get
            // mixed-up fields.
            info.AddValue(prefix + 1.ToString(), DerivativeMax);
            info.AddValue(prefix + 2.ToString(), Range_);
            return;
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            // Reads the same keys in the same order as GetObjectData writes them.
            DerivativeMax = info.GetInt32(prefix + 1.ToString());
            Range_ = info.GetValue(prefix + 2.ToString(), typeof(IRangeScalar)) as IRangeScalar;
            return;
        }

        #endregion construction





        #region functionality

        /// <summary>
        /// returns function value f(x)
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public virtual double Fct(double x)
        {
            // default implementation
            return this.Fcts(x, 0)[0];
        }
        /// <summary>
        /// function returning dj-th derivative of the function at x
        /// </summary>
        /// <param name="x"></param>
        /// <param name="j"></param>
        /// <returns></returns>
        public virtual double Fct(double x, int j)
        {
            // default implementation
            return this.Fcts(x, j)[j];
        }
        /// <summary>
        /// function which returns an array of function values, from 0-th to j-max derivative.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="jMax"></param>
        /// <returns></returns>
        public abstract double[] Fcts(double x, int jMax);

        /// <summary>
        /// clone function
        /// </summary>
        /// <returns></returns>
        public abstract object Clone();

        /// <summary>
        /// maximum function derivative, inf (an int.MaxValue) if general f(x)
        /// </summary>
        public virtual int NumDiffMax
        {
            // Derived classes may override this; Identity reports a fixed value regardless of the
            // field.
            get { return this.DerivativeMax; }
        }

        /// <summary>
        /// the range of the function, i.e. the values for which the function is accepted. It should return a RangeScalarDescretized or RangeScalarStep by default
        /// </summary>
        public virtual IRangeScalar Range
        {
            get { return this.Range_; }
            set
            {
                // A null range is replaced by the whole real line, so Range never returns null
                // after a set.
                if (value == null)
                    value = RangeScalar.NegInf2PosInf;
                Range_ = value;
                return;
            }
        }

        #endregion functionality

        #region derived class: Identity

        /// <summary>
        /// identity function f(x)=x.
        /// </summary>
        public class Identity
            : DifferentiableScalarFunction_Parameterized, IInvertibleScalarFunction
        {
            public Identity()
            { }

            #region IDifferentiableScalarFunction

            /// <summary>
            /// returns function value f(x)
            /// </summary>
            /// <param name="x"></param>
            /// <returns></returns>
            public override double Fct(double x)
            {
                return x;
            }

            /// <summary>
            /// function returning dj-th derivative of the function at x
            /// </summary>
            /// <param name="x"></param>
            /// <param name="j"></param>
            /// <returns></returns>
            public override double Fct(double x, int j)
            {
                // For f(x)=x the first derivative is 1 and all higher ones are 0; a negative j
                // also falls through to 0.
                switch (j)
                {
                    case 0:
                        return x;
                    case 1:
                        return 1;
                    default:
                        return 0;
                }
            }

            /// <summary>
            /// function which returns an array of function values, from 0-th to j-max derivative.
            /// </summary>
            /// <param name="x"></param>
            /// <param name="jMax"></param>
            /// <returns></returns>
            public override double[] Fcts(double x, int jMax)
            {
                // The array has jMax+1 entries; entries above index 1 stay at the default 0, which
                // is correct for f(x)=x.
                double[] ret = new double[jMax + 1];
                // without derivatives
                ret[0] = x;
                if (jMax > 0)
                    ret[1] = 1;
                return ret;
            }

            /// <summary>
            /// maximum function derivative, int.MaxValue - 1, or int.MaxValue if general f(x)
            /// </summary>
            public override int NumDiffMax => int.MaxValue - 1;

            /// <summary>
            /// the range of the function, i.e. the values for which the function is accepted. 
            /// </summary>
            public override IRangeScalar Range
            {
                get
                {
                    // The range is always the whole real line; this override has no setter, so the
                    // base setter remains reachable only through the base type.
                    return RangeScalar.NegInf2PosInf;
                }
            }

            #endregion IDifferentiableScalarFunction

            #region IInvertibleScalarFunction

            /// <summary>
            /// returns the inverse fucntion
            /// </summary>
            /// 
            public IDifferentiableScalarFunction Inverse => this;

            #endregion IInvertibleScalarFunction

            #region Cloning
            public override object Clone()
            {
                // Identity carries no state of its own, so a fresh instance serves as the clone.
                return new Identity();
            }
            #endregion Cloning
        }

        #endregion Type: Identity

    }
}
