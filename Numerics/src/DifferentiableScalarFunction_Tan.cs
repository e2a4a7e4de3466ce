/*
 * Evaluates F(x) = A + B tan(Cx + D) and its derivatives up to order five. Each derivative is B
 * C^j times a polynomial in t = tan(Cx + D), because d tan(u)/du = 1 + t^2; Fcts fills its array
 * by calling Fct(x, j) for each order, capped at five. The parameters are reachable as properties
 * and through IParameterizedObject as a four-element array in the order A, B, C, D, with names,
 * descriptions, units, ranges and active flags of the same length. The default constructor and
 * DataDefault both give the plain tangent A = 0, B = 1, C = 1, D = 0.
 */
using System;
using Basics;

namespace Numerics
{
    /// <summary>
    /// x |-> A + B tan(Cx + D), C != 0.
    /// 
    /// The general case of a (modified) tangent. A corresponds to a constant, 
    /// B to the amplitude, C to the argument( and frequency) and D to the phase.
    /// </summary>
    public class DifferentiableScalarFunction_Tan :
        ObjectParameterized, IParameterizedObject,
        IDifferentiableScalarFunction
    {
        /// <summary>
        /// (A0, A1, ...) = (A, B, C, D) for Fct(x) = A + B tan(Cx + D)
        /// </summary>
        public double A
        {   get
            {
                return A_;
            }
            set
            {
                A_ = value;
            }
        }
        /// <summary>
        /// (A0, A1, ...) = (A, B, C, D) for Fct(x) = A + B tan(Cx + D)
        /// </summary>
        public double B
        {   get
            {
                return B_;
            }
            set
            {
                B_ = value;
            }
        }
        /// <summary>
        /// (A0, A1, ...) = (A, B, C, D) for Fct(x) = A + B tan(Cx + D)
        /// </summary>
        public double C
        {   get
            {
                return C_;
            }
            set
            {
                C_ = value;
            }
        }
        /// <summary>
        /// (A0, A1, ...) = (A, B, C, D) for Fct(x) = A + B tan(Cx + D)
        /// </summary>
        public double D
        {   get
            {
                return D_;
            }
            set
            {
                D_ = value;
            }
        }

        public DifferentiableScalarFunction_Tan()
        {
            // Range_ is not set here and stays null until assigned.
            A_ = 0;
            B = 1;
            C = 1;
            D = 0;
        }
        /// <summary>
        /// The deep copy constructor.
        /// </summary>
        public DifferentiableScalarFunction_Tan(DifferentiableScalarFunction_Tan From)
            : base(From)
        {
            Range = From.Range.CloneSmart<IRangeScalar>();
            A_ = From.A_;
            B_ = From.B_;
            C_ = From.C_;
            D_ = From.D_;
            // The flags array is cloned so copy and original keep separate flags.
            Active_ = (bool[])From.Active_.Clone();
        }
        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are prefix_0 for the base data, prefix_1 to prefix_4 for A to D and prefix_5
            // for Range; SetObjectData reads the same layout.
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            info.AddValue(prefix + 1.ToString(), A_);
            info.AddValue(prefix + 2.ToString(), B_);
            info.AddValue(prefix + 3.ToString(), C_);
            info.AddValue(prefix + 4.ToString(), D_);
            info.AddValue(prefix + 5.ToString(), Range_);
        }
        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            A_ = info.GetDouble(prefix + 1.ToString());
            B_ = info.GetDouble(prefix + 2.ToString());
            C_ = info.GetDouble(prefix + 3.ToString());
            D_ = info.GetDouble(prefix + 4.ToString());
            Range_ = info.GetValue(prefix + 5.ToString(), typeof(IRangeScalar)) as IRangeScalar;
        }
        /// <summary>
        /// One flag per parameter in the order A, B, C, D, all false at start.
        /// </summary>
        private bool[] Active_ = new bool[DoubleLength_];
        private IRangeScalar Range_;
        private double A_;
        private double B_;
        private double C_;
        private double D_;

        private class LeastSquareData
        {
            public double C;
            public double sum_1;
            public double sum_F;
            public double sum_F_atan;
            public double sum_F_cx;
            public double sum_atan;
            public double sum_atan2;
            public double sum_atan_cx;
            public double sum_cx;

            public LeastSquareData()
            {
                C = double.NaN;
                sum_1 = 0;
                sum_F = 0;
                sum_F_atan = 0;
                sum_F_cx = 0;
                sum_atan = 0;
                sum_atan2 = 0;
                sum_atan_cx = 0;
                sum_cx = 0;
            }

            public LeastSquareData(double[] x, double[] F, double C)
            {
                Assign(x, F, C);
            }
            /// <summary>
            /// Assigne the values of the least square sum = Sum_i ( F_i - f(x_i) )^2
            /// of the Polynomial approximation function f with respect to a dat set (x1, f1), (x2, F2), ....
            /// </summary>
            public void Assign(double[] x, double[] F, double C)
            {
                this.C = C;
                sum_1 = 0;
                sum_F = 0;
                sum_F_atan = 0;
                sum_F_cx = 0;
                sum_atan = 0;
                sum_atan2 = 0;
                sum_atan_cx = 0;
                sum_cx = 0;

                var n = Math.Min(x.Length, F.Length);

                double atan;
                double icos_cx;
                double tf;
                double xi;
                for (int i = 0; i < n; i++)
                {
                    xi = x[i];
                    tf = F[i];
                    atan = Math.Atan(C * xi);
                    icos_cx = 1 / (1 + C * C * xi * xi);
                    sum_1++;
                    sum_F += tf;
                    sum_F_atan += tf * atan;
                    sum_F_cx += tf * icos_cx;
                    sum_atan += atan;
                    sum_atan2 += atan * atan;
                    sum_atan_cx += atan * icos_cx;
                    sum_cx += icos_cx;
                }
            }
        }/* LeastSquareData */

        public double Fct(double x, int j)
        {
            // Negative orders give NaN, and orders above five fall through to 0 below.
            if (j < 0)
                return double.NaN;
            double Cx_D = C * x + D;
            double tan = Math.Tan(Cx_D);
            switch (j)
            {   case 0:
                    return A + B * tan;
                case 1:
                    // Each polynomial is the previous one differentiated in t and multiplied by 1
                    // + t^2, and the chain rule adds one factor C per order; e.g. 2t + 2t^3
                    // becomes (2 + 6t^2)(1 + t^2) = 6t^4 + 8t^2 + 2 for order 3.
                    return B * (1 + tan * tan) * C;
                case 2:
                    return B * (2 * tan * (1 + tan * tan)) * C * C;
                case 3:
                    // With the defaults at x = 0, t = 0, so order 1 is 1 and order 3 is 2,
                    // matching tan x = x + x^3/3 + ….
                    return B * ((6 * tan * tan + 8) * tan * tan + 2) * C * C * C;
                case 4:
                    return B * (((24 * tan * tan + 40) * tan * tan + 16) * tan) * C * C * C * C;
                case 5:
                    // At t = 0 this gives 16 C^5 B, the fifth derivative of tan at 0 for B = C =
                    // 1.
                    return B * (((120 * tan * tan + 240) * tan * tan + 136) * tan * tan + 16) * C * C * C * C * C;
                
            }
            // Reached only for j above five, which have no formula here.
            return 0;
        }

        public double Fct(double x)
        {
            return A + B * Math.Tan( C * x + D);
        }

        /// <summary>
        /// F_j(x) = d^j F(x)/ dx^j for j = 0,1,...,jMax
        /// </summary>
        public double[] Fcts(double x, int jMax)
        {
            if (jMax < 0)
                return new double[0];
            // Clamped to NumDiffMax_, so the result has at most six entries.
            jMax = Math.Min(jMax, NumDiffMax_);
            // Entry ix is Fct(x, ix), so tan(Cx + D) is recomputed once per order.
            return new double[jMax+1].Assign((ix) => Fct(x, ix));
        }
        public int NumDiffMax
        {   get
            {
                return NumDiffMax_;
             }
        }

        public IRangeScalar Range
        {   get
            {
                return Range_;
            }
            set
            {
                // Unlike the parameter setters elsewhere, this stores the given object itself,
                // without wrapping it.
                Range_ = value;
            }
        }

        double[] IParameterizedObject.DoubleData
        {
            get
            {
                // A new array on each call, in the order that DoubleName and the other parameter
                // arrays use.
                return new double[DoubleLength_]{A_, B_, C_, D_};
            }
            set
            {
                // Parameters are assigned only for a non-null array of exactly four entries;
                // otherwise the problem goes to ExceptionRequest.
                if (value == null)
                    ExceptionRequest("DifferentiableScalarFunction_Tan.set_DoubleData: Value cannot be null.");
                else
                    if ( value.Length != DoubleLength_ )
                        ExceptionRequest("DifferentiableScalarFunction_Tan.set_DoubleData: Size mismatch, value.Length = "
                            +value.Length.ToString() + ", expected Lenth = "+ DoubleLength_.ToString() + ".");
                    else
                    {
                        A_ = value[0];
                        B_ = value[1];
                        C_ = value[2];
                        D_ = value[3];
                    }
            }
        }
        bool[] IParameterizedObject.DoubleActive
        {   get
            {
                // Returns the stored array itself, so changes made by the caller alter this
                // object's flags.
                return Active_;
            }
            set
            {
                if (value == null)
                    ExceptionRequest("DifferentiableScalarFunction_Tan.set_DoubleActive: Value cannot be null.");
                else
                    if (value.Length != DoubleLength_)
                        ExceptionRequest("DifferentiableScalarFunction_Tan.set_DoubleActive: Parameter array size mismatch, value.Length = "
                            + value.Length.ToString() + ", expected length = " + DoubleLength_.ToString() + ".");
                    else
                        Active_ = value;
            }
        }
        string[] IParameterizedObject.DoubleName
        {
            get
            {
                return new string[]{
                    "A",
                    "B",
                    "C",
                    "D"
                };
            }
        }
        string[] IParameterizedObject.DoubleDataDescription
        {
            get
            {
                return new string[]{
                    "Parameter A\nF( x ) = A + B tan (C x + D)",
                    "Parameter B\nF( x ) = A + B tan (C x + D)",
                    "Parameter C\nF( x ) = A + B tan (C x + D)",
                    "Parameter D\nF( x ) = A + B tan (C x + D)"
                };
            }
        }
        IUnitId[] IParameterizedObject.DoubleUnitId
        {
            get
            {
                return new IUnitId[]{
                    UnitId.NoneSiOnly,
                    UnitId.NoneSiOnly,
                    UnitId.NoneSiOnly,
                    UnitId.NoneSiOnly
                };
            }
        }
        IRangeScalar[] IParameterizedObject.DoubleRange
        {   get
            {
                return new IRangeScalar[]{
                    RangeScalar.NegInf2PosInf,
                    RangeScalar.NegInf2PosInf,
                    RangeScalar.NegInf2PosInf,
                    RangeScalar.NegInf2PosInf
                };
            }
        }
        int IParameterizedObject.DoubleLength
        {
            get
            {
                return DoubleLength_;
            }
        }
        void IParameterizedObject.DataDefault()
        {
            // Same values as the default constructor, giving tan(x).
            A_ = 0;
            B_ = 1;
            C_ = 1;
            D_ = 0;
        }

        public virtual object Clone()
        {
            return new DifferentiableScalarFunction_Tan(this);
        }
        public override string ToString()
        {
            // Appends the values of A, B and C to the base text.
            return base.ToString() + ".A=" + A.ToString() + ".B=" + B.ToString() + ".C=" + C.ToString();
        }

        /// <summary>
        /// Highest order with a formula in Fct(x, j); also the clamp used by Fcts.
        /// </summary>
        private const int NumDiffMax_ = 5;
        private const int DoubleLength_ = 4;
    }
}
