/*
 * Models F(x) = P(x) / (x + C) with a Polynomial numerator P_ and a scalar C, so the pole sits at
 * x = -C. Two least-squares fits solve for P and C together by making the error linear in them.
 * One fit can pin derivatives at a chosen point as exact constraint rows; the other takes point
 * weights and returns the mean absolute deviation. Both scale x and F by their largest absolute
 * values before solving and undo that scaling afterwards. Values and derivatives come from a
 * Leibniz recursion, and serialization writes a version marker ahead of the polynomial.
 */
using System;
using static Basics.ClassExtensions;
using static Numerics.ClassExtensions;


namespace Numerics
{
    /// <summary>
    /// Rat = P( x ) / (x + C), P( x ) = beliebige quadratische Funktion 
    /// </summary>
    [System.ComponentModel.DisplayName("rational first order")]
    public class DifferentiableScalarFunction_RationalFirstOrder : ObjectParameterized, IDifferentiableScalarFunction, System.ICloneable
    {
        /// <summary>
        /// Version 0; the one-element array new int[1] that GetObjectData writes carries this same
        /// value.
        /// </summary>
        protected const int ClassVersion = 0;

        /// <summary>
        /// Version found by the last SetObjectData, or -1 when the stream held no marker array.
        /// </summary>
        protected int SetObjectData_ClassVersion = -1;

        private Polynomial P_ = new Polynomial(0.0);
        private double C_;
        private bool Active_C;

        public DifferentiableScalarFunction_RationalFirstOrder() : base() { }

        /// <summary>
        /// The polynomial is copied, so the new instance does not share it with the source.
        /// </summary>
        public DifferentiableScalarFunction_RationalFirstOrder(DifferentiableScalarFunction_RationalFirstOrder From) : base(From) { P_ = new Polynomial(From.P_); C_ = From.C_; Active_C = From.Active_C; }

        /// <summary>
        /// stellt eine Funktion exakt dar
        /// </summary>
        public DifferentiableScalarFunction_RationalFirstOrder(double[] x, double[] F_x, int order) : this() { AssignLeastSquareCoeff(x, F_x, order, double.NaN, new double[0]); }

        /// <summary>
        /// stellt eine Funktion exakt dar
        /// </summary>
        public DifferentiableScalarFunction_RationalFirstOrder(double[] w, double[] x, double[] F_x, int order) : this() { AssignLeastSquareCoeff(w, x, F_x, order); }


        #region Serialization

        /// <summary>
        /// Key layout for prefix "f": base "f_0", marker array "f_1", polynomial "f_1a", C "f_2".
        /// Active_C is not written.
        /// </summary>
        public override void GetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
        {
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);

            info.AddValue(prefix + 1.ToString(), new int[1]);   // ClassVersion
            info.AddValue(prefix + 1.ToString() + "a", P_);
            info.AddValue(prefix + 2.ToString(), C_);
        }

        public override void SetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);

            // Reset first, so a stream without a marker leaves -1 rather than a value from an
            // earlier read.
            SetObjectData_ClassVersion = -1;
            object O = info.GetValue(prefix + 1.ToString(), typeof(object));
            // A non-array entry under prefix_1 is taken to be the polynomial itself, with no "a"
            // key read.
            if (O is int[])
            {
                SetObjectData_ClassVersion = (O as int[])[0];
                P_ = info.GetValue(prefix + 1.ToString() + "a", typeof(Polynomial)) as Polynomial;
            }
            else
                P_ = O as Polynomial;

            C_ = info.GetDouble(prefix + 2.ToString());
        }

        #endregion



        #region Summary report

        #endregion



        #region DifferentiableScalarFunction_


        #region DifferentiableScalarFunction - Member

        /// <summary>
        /// fits the siffeable function to a least-square approximation of a specified function.
        /// LinearEquSystem has to take dimensionless input
        /// </summary>
        public virtual double AssignLeastSquareCoeff(double[] x, double[] F, int order) { return AssignLeastSquareCoeff(x, F, order, 0.0, new double[] {}); }

        /// <summary>
        /// fits the siffeable function to a least-square approximation of a specified function.
        /// the difference of F( a ) and dF_a[0] is added to the error
        /// LinearEquSystem has to take dimensionless input
        /// </summary>
        public virtual double AssignLeastSquareCoeff(double[] x, double[] F, int order, double a, params double[] dF_a)
        {
            // Always 0 here, so conditions start at order 0: dF_a[0] is F(a), dF_a[1] is F'(a) and
            // so on.
            int numConditions = 0;

            if (x.Length != F.Length)
            {
                ExceptionRequest("DifferentiableScalarFunction_RationalLinear.AssignLeastSquareCoeff: Array size mismatch, x.Length = " + x.Length.ToString() + ", F_x.Length= " + F.Length.ToString() + ".");
                P_.Coeff = new double[] { double.NaN };
                C_ = double.NaN;
                return double.NaN;
            }
            // Each condition replaces one normal equation. There are order + 2 rows and one must
            // stay for C, so at most order + 1 conditions are accepted.
            if (numConditions + dF_a.Length >= order + 2)
            {
                ExceptionRequest("Polynomial.AssignLeastSquareCoeff: Polynomial order mismatch, order = " + order.ToString() + ", order of spline conditions = " + numConditions.ToString() + " .. " + (numConditions + dF_a.Length - 1).ToString() + ", expected minimum order = " + (numConditions + dF_a.Length) + ".");
                P_.Coeff = new double[] { double.NaN };
                C_ = double.NaN;
                return double.NaN;
            }

            var n1 = dF_a.Length;
            // Here order is the numerator degree (order + 1 coefficients), capped by point count
            // plus condition count minus one.
            order = Math.Min(order, n1 + x.Length - 1);
            // Dividing by the largest absolute x and F makes the system dimensionless; if every x
            // or every F is zero, the divisor is zero.
            var x_max = x.ToRangeAbs().Max;
            var F_max = F.ToRangeAbs().Max;
            var x_nd = x.Convert(dx => (dx / x_max));
            var F_nd = F.Convert(dx => (dx / F_max));


            // Potenzen
            var a_nd = a / x_max;                              // (nd)
            var d1 = new double[order + 1];                    // (nd) a ^...
            var d2 = new double[order + 1];                    // (x0 ^ ...)_skaliert
            var d3 = new double[order + 1];                    // i!
            d1[0] = 1.0;
            d2[0] = 1.0;
            d3[0] = 1.0;
            // d1[i] = a_nd^i, d2[i] = x_max^i, d3[i] = i!. A NaN point, as the three-array
            // constructor passes, only affects d1 beyond index 0, which only condition rows read,
            // so it has no effect without conditions.
            for (int i = 1; i < d1.Length; i++)
            {
                d1[i] = d1[i - 1] * a_nd;
                d2[i] = d2[i - 1] * x_max;
                d3[i] = d3[i - 1] * i;
            }

            var dF_a_nd = new double[n1];
            for (int i = 0; i < dF_a_nd.Length; i++)
                dF_a_nd[i] = dF_a[i] * d2[numConditions + i] / F_max;


            // Power sums up to x^(2 order + 2) are needed for all the rows of the normal
            // equations.
            int nAll = 2 * (order + 1) + 1;
            var g = new double[nAll];
            var h = new double[nAll];
            // d4 = Σ F², d5 = Σ F² x, in scaled values, feed the row for C.
            var d4 = 0.0;
            var d5 = 0.0;

            for (int j = 0; j < x.Length; j++)
            {
                var p = x_nd[j];
                var m = F_nd[j];

                d4 += m * m;
                d5 += m * m * p;
                var q1 = 1.0;                                       // (nd) (x_nd)^j
                for (int i = 0; i < nAll; i++)
                {
                    g[i] += q1;
                    h[i] += m * q1;

                    q1 = q1 * p;
                }
            }


            // Unknowns are a_0 .. a_order, then C. The fit minimises Σ (P(x) - C F - x F)², the
            // error times (x + C), which is linear in all of them.
            var A = new double[order + 2, order + 2];
            var b = new double[order + 2];

            // Condition rows: differentiating P = F (x + C) i times at a gives Σ_j a_j j!/(j-i)!
            // a^(j-i) - C F^(i)(a) = a F^(i)(a) + i F^(i-1)(a), imposed as an exact equation.
            for (int i = 0; i < n1; i++)
            {
                for (int j = i; j < order + 1; j++)
                    A[i, j] = d1[j - i] * (d3[j] / d3[j - i]);
                A[i, order + 1] = -dF_a_nd[i];
                b[i] = dF_a_nd[i] * a_nd + (i > 0 ? i * dF_a_nd[i - 1] : 0.0);
            }

            // Row i is the normal equation for a_(i - n1): Σ_k a_k g[m+k] - C h[m] = h[m+1] with m
            // = i - n1. This drops the normal equations of the n1 highest coefficients in favour
            // of the conditions.
            for (int i = n1; i < order + 2; i++)
            {
                for (int j = 0; j < order + 1; j++)
                    A[i, j] = g[i + j - n1];
                A[i, order + 1] = -h[i - n1];
                b[i] = h[i + 1 - n1];
            }

            // This overwrites the last row the loop above filled, replacing it with the normal
            // equation for C: Σ a_k h[k] - C Σ F² = Σ F² x.
            for (int j = 0; j < order + 1; j++) A[order + 1, j] = h[j];
            A[order + 1, order + 1] = -d4;
            b[order + 1] = d5;

            var lse = new LinearEquSystem(A);
            ExceptionInvoker_Add(lse);
            var c = lse.solve(b);
            ExceptionInvoker_Remove(lse);
            var prm = c.Section(0, order + 1);                  // Anpassung der Skalierung kommt erst nach der Lösung, A und b muessen dimensionslos sein fuer den solver !
            // Undo scaling: F = F_max x_max P_nd(x/x_max) / (x + x_max C_nd), so a_i gains F_max
            // x_max / x_max^i and C gains x_max. With x_max = 2 and F_max = 10, a_0 is multiplied
            // by 20 and a_1 by 10.
            for (int i = 0; i < prm.Length; i++)
                prm[i] *= F_max * x_max / d2[i];

            P_.Coeff = prm;
            C = c[c.Length - 1] * x_max;

            // Success returns 0.0, not an error measure.
            return 0.0;
        }

        /// <summary>
        /// fits the function to a weighted least-square approximation of a specified function.
        /// w == null: all weights are 1.
        /// returns the mean absolute deviation at the given points
        /// </summary>
        public virtual double AssignLeastSquareCoeff(double[] w, double[] x, double[] F, int order)
        {
            if (x.Length != F.Length)
            {
                ExceptionRequest(GetType().Name + ".AssignLeastSquareCoeff: Array size mismatch, x.Length = " + x.Length.ToString() + ", F_x.Length= " + F.Length.ToString() + ".");
                P_.Coeff = new double[] { double.NaN };
                C_ = double.NaN;
                return double.NaN;
            }

            // Here order is the numerator degree, capped at point count - 1; w is indexed per
            // point.
            order = Math.Min(order, x.Length - 1);
            if (w == null) w = new double[x.Length].AssignConst(1.0);

            var x_max = x.ToRangeAbs().Max;
            var F_max = F.ToRangeAbs().Max;
            var x_nd = x.Convert(dx => (dx / x_max));
            var F_nd = F.Convert(dx => (dx / F_max));

            // There are order + 1 coefficients plus one term for C; power sums run up to x^(2 nPrm
            // - 1).
            int nPrm = order + 2;
            int nAll = 2 * nPrm;
            var sumX = new double[nAll];                        // ∑ w x_nd^i
            var sumXF = new double[nAll];                       // ∑ w x_nd^i F_nd
            var scale = new double[nAll];                       // x_max^i
            var sumFF = 0.0;
            var sumFFx = 0.0;

            scale[0] = 1.0;
            for (int i = 1; i < scale.Length; i++)
                scale[i] = scale[i - 1] * x_max;

            for (int j = 0; j < x.Length; j++)
            {
                var wj = w[j];
                var p = x_nd[j];
                var m = F_nd[j];

                sumFF += wj * m * m;
                sumFFx += wj * m * m * p;
                var q1 = 1.0;
                for (int i = 0; i < nAll; i++)
                {
                    sumX[i] += wj * q1;
                    sumXF[i] += wj * q1 * m;

                    q1 = q1 * p;
                }
            }

            // Residual Σ w (P(x) + c F - x F)² with c = -C, so the C column holds +sumXF, unlike
            // the unweighted fit.
            var A = new double[nPrm, nPrm];
            var b = new double[nPrm];

            // Row i is the normal equation for a_i: Σ_k a_k sumX[i+k] + c sumXF[i] = sumXF[i+1].
            // The loop also fills row order + 1, which is overwritten just below.
            for (int i = 0; i < nPrm; i++)
            {
                for (int j = 0; j < order + 1; j++)
                    A[i, j] = sumX[i + j];
                A[i, order + 1] = sumXF[i];
                b[i] = sumXF[i + 1];
            }

            // Normal equation for c, from weighting the residual by F: Σ a_k sumXF[k] + c Σ w F² =
            // Σ w F² x.
            for (int j = 0; j < order + 1; j++) A[order + 1, j] = sumXF[j];
            A[order + 1, order + 1] = sumFF;
            b[order + 1] = sumFFx;

            var lse = new LinearEquSystem(A);
            ExceptionInvoker_Add(lse);
            var c = lse.solve(b);
            ExceptionInvoker_Remove(lse);
            var prm = c.Section(0, order + 1);
            // Same unscaling as the unweighted fit; C is negated because the solver's unknown is
            // -C.
            for (int i = 0; i < prm.Length; i++)
                prm[i] *= F_max * x_max / scale[i];

            P_.Coeff = prm;
            C = -c[c.Length - 1] * x_max;

            // The deviation is measured with the rescaled parameters in original units; errors 0.1
            // and -0.3 give 0.2.
            var deviation = x.Convert((dx, ix) => Fct(dx) - F[ix]);
            return deviation.AverageAbs();
        }

        /// <summary>
        /// Numerator coefficients in ascending powers.
        /// </summary>
        public virtual double[] P_Coeff
        {
            get { return P_.Coeff; }
            set
            {
                P_.Coeff = value;
            }
        }


        public double C
        {
            get { return C_; }
            set { C_ = value; }
        }

        #endregion



        #region IDifferentiableScalarFunction - Member

        /// <summary>
        /// Builds the whole derivative list up to order j with Fcts and keeps only entry j.
        /// </summary>
        public double Fct(double x, int j) { return Fcts(x, j)[j]; }

        public double Fct(double x)
        {
            return P_.Fct(x) / (x + C);
        }

        public double[] Fcts(double x, int jMax)
        {
            // A negative order yields an empty list.
            if (jMax < 0) return new double[0];

            // d is 1/(x + C). Since x + C has derivative 1 and none higher, Leibniz gives P^(i) =
            // F^(i)(x + C) + i F^(i-1), which the loop solves for F^(i).
            var d = 1.0 / (x + C);

            // Zaehler Polynomabl.
            double[] Komp = P_.Fcts(x, jMax);

            // Rekursion
            double[] ret = new double[jMax + 1];
            ret[0] = Komp[0] * d;
            // Example with P = 1, C = 0, x = 1: F = 1, F' = -1, F'' = 2, as for 1/x.
            for (int i = 1; i <= jMax; i++)
                ret[i] = (Komp[i] - i * ret[i - 1]) * d;

            return ret;
        }

        /// <summary>
        /// Unlimited, because the recursion extends to any derivative order.
        /// </summary>
        public int NumDiffMax { get { return int.MaxValue; } }

        /// <summary>
        /// The range is delegated to the numerator polynomial.
        /// </summary>
        public Basics.IRangeScalar Range
        {
            get
            {
                return P_.Range;
            }
            set
            {
                P_.Range = value;
            }
        }

        #endregion



        #region IParameterized - Member

        public override double[] DoubleData
        {
            get { return P_.DoubleData.Append<double>(C_); }

            set
            {
                if (value == null) ExceptionRequest("DifferentiableScalarFunction_Rational2ndOrder.set_DoubleData: Value cannot be null.");
                else if (value.Length < 2) ExceptionRequest("DifferentiableScalarFunction_Rational2ndOrder.set_DoubleData: Size mismatch, value.Length = " + value.Length.ToString() + ", expected Lenth >= 2.");
                else
                {
                    // The last entry is C and the rest goes to the polynomial, so the length sets
                    // the numerator size.
                    P_.DoubleData = value.Section(0, value.Length - 1);
                    C_ = value[value.Length - 1];
                }
            }
        }

        public override bool[] DoubleActive
        {
            get { return P_.DoubleActive.Append<bool>(Active_C); }

            set
            {
                if (value == null) ExceptionRequest("DifferentiableScalarFunction_RationalLinear.set_DoubleActive: Value cannot be null.");
                else if (value.Length != DoubleLength) ExceptionRequest("DifferentiableScalarFunction_RationalLinear.set_DoubleActive: Parameter array size mismatch, value.Length = " + value.Length.ToString() + ", expected length = " + DoubleLength.ToString() + ".");
                else
                {
                    P_.DoubleActive = value.Section(0, value.Length - 1);
                    Active_C = value[value.Length - 1];

                }
            }
        }

        public override string[] DoubleName { get { return P_.DoubleName.Append<string>("C"); } }

        public override string[] DoubleDataDescription
        {
            get
            {
                return (new string[P_.DoubleLength].Assign(ix => "Polynomial coefficient A" + ix.ToString() + "\nF( x ) = P( x ) / (x + C),  P( x ) = = ∑ Ai x^i")).
                    Append<string>("Parameter C\nF( x ) = P( x ) / (x + C),  P( x ) = = ∑ Ai x^i");
            }
        }

        /// <summary>
        /// Every parameter is dimensionless and, below, unbounded.
        /// </summary>
        public override Basics.IUnitId[] DoubleUnitId { get { return new Basics.IUnitId[DoubleLength].AssignConst(Basics.UnitId.NoneSiOnly); } }

        public override Basics.IRangeScalar[] DoubleRange { get { return new Basics.IRangeScalar[DoubleLength].AssignConst(Basics.RangeScalar.NegInf2PosInf); } }

        /// <summary>
        /// Polynomial parameters plus C.
        /// </summary>
        public override int DoubleLength { get { return P_.DoubleLength + 1; } }

        /// <summary>
        /// Resets the polynomial to its own default and C to zero.
        /// </summary>
        public override void DataDefault()
        {
            P_.DataDefault();
            C_ = 0.0;
        }

        #endregion


        #region Clone

        /// <summary>
        /// Goes through the copy constructor, so the clone's polynomial is separate from this one.
        /// </summary>
        public virtual object Clone() { return new DifferentiableScalarFunction_RationalFirstOrder(this); }

        #endregion

        #endregion

    }
}
