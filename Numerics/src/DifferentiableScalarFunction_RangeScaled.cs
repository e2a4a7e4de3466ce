/*
 * Rescales a function g defined on [0, 1] so that it maps the interval RangeScaled onto itself:
 * with m = Min and w = Width, F(x) = m + w g((x - m)/w). Derivatives follow from the chain rule,
 * F^(j)(x) = w^(1-j) g^(j)(u) with u = (x - m)/w. The first derivative therefore equals g', and
 * each higher order gains a further factor of 1/w. NumDiffMax and Range pass straight through to
 * g.
 */
using System;
using Basics;

namespace Numerics
{   
    /// <summary>
    /// base function on [0,1] scaled to <see cref="RangeScaled"/>
    /// </summary>
    public class DifferentiableScalarFunction_RangeScaled : IDifferentiableScalarFunction, ICloneable, IRecurSerializable
    {
        public DifferentiableScalarFunction_RangeScaled(IDifferentiableScalarFunction g, IRangeScalar RangeScaled)
        { this.g = g; this.RangeScaled = RangeScaled; }
     
        public DifferentiableScalarFunction_RangeScaled(DifferentiableScalarFunction_RangeScaled From)
        { 
            // g is cloned, while the range object is shared with From.
            g = From.g.CloneSmart();
            RangeScaled = From.RangeScaled; 
        }
        
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 1, g);
            info.AddValue(prefix + 2, RangeScaled);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            g = info.GetValue(prefix + 1, typeof(IDifferentiableScalarFunction)) as IDifferentiableScalarFunction;
            RangeScaled = info.GetValue(prefix + 2, typeof(IRangeScalar)) as IRangeScalar;
        }

        public double Fct(double x)
        {
            IRangeScalar Range_s = RangeScaled_;
            return Range_s.Min + Range_s.Width * g.Fct((x - Range_s.Min) / Range_s.Width);
        }
        
        /// <summary>
        /// <list type="bullet"> 
        /// <item>j=0</item>
        /// <item>j=1 derivative</item>
        /// <item>j&gt;1 derivative</item>
        /// </list>
        /// </summary>
        public double Fct(double x, int j)
        {
            // Negative orders yield NaN here, whereas Fcts returns null for them.
            if (j < 0)
                return double.NaN;
            IRangeScalar Range_s = RangeScaled_;
            switch (j)
            {
            case 0:
                return Range_s.Min + Range_s.Width * g.Fct((x - Range_s.Min)/Range_s.Width);
            case 1: // derivative to x
                return g.Fct((x - Range_s.Min) / Range_s.Width, 1);
            default: // derivative to x
                // Example: w = 2 and j = 3 give g'''(u) / 4.
                return g.Fct((x - Range_s.Min) / Range_s.Width, j) * Math.Pow(Range_s.Width, -(j - 1));
            }
        }

        /// <summary>
        /// index: 0=function, 1=1st derivative, 2=2nd derivative, ...
        /// </summary>
        public double[] Fcts(double x, int jMax)
        {
            if (jMax < 0)
                return null;
            IRangeScalar Range_s = RangeScaled_;
            // The array returned by g is rescaled in place and returned.
            double[] f = g.Fcts((x - Range_s.Min) / Range_s.Width, jMax);
            f[0] = Range_s.Min + Range_s.Width * f[0];
            // The factor is w^(1-j): it is 1 for j = 1 and is divided by w for each further order;
            // f[0] was handled above.
            double Width_m_j = 1;
            for (int j = 1; j < f.Length; j++)
            {
                f[j] *= Width_m_j;
                Width_m_j /= Range_s.Width;
            }
            return f;
        }

        /// <summary>
        /// maximal number of derivatives definable.
        ///</summary>
        public int NumDiffMax { get { return g.NumDiffMax; } }

        /// <summary>
        /// Reads and writes g's own Range with no scaling applied.
        /// </summary>
        public IRangeScalar Range { get { return g.Range; } set { g.Range = value; } }

        public virtual object Clone() { return new DifferentiableScalarFunction_RangeScaled(this); }

        public override string ToString() { return "BaseFct=" + g.ToString() + ".RangeScaled=" + RangeScaled?.ToString(); }

        ///<summary>Scaling in the x-coordinates.</summary>
        public IRangeScalar RangeScaled { get { return RangeScaled_; } 
             set { 
                // A null or NaN range falls back to a clone of RangeScalar.Zero2One, under which F
                // equals g.
                if (value.IsNull() || value.IsNaN())
                    value = RangeScalar.Zero2One.CloneSmart();
                // An equal range leaves the current object in place.
                if (RangeScaled.SameAs(value))
                    return;
                RangeScaled_ = value;
            } }

        /// <summary>
        /// Function with base domain [0,1]
        ///</summary>
        public IDifferentiableScalarFunction BaseFunction { get { return g; } set { g = value; } }

        /// <summary>
        /// Scaling in the x-coordinates.
        /// </summary>
        private IRangeScalar RangeScaled_ = RangeScalar.Zero2One.CloneSmart();

        /// <summary>
        /// Function with base domain [0,1]
        /// </summary>
        private IDifferentiableScalarFunction g;
    }
}
