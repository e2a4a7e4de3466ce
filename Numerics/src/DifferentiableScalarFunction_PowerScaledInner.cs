using Basics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using ConditionalAttribute = System.Diagnostics.ConditionalAttribute;


namespace Numerics
{
    /// <summary>
    /// Scaled and inner-linear power function class ( A + B x ) ^ C with normed first coefficent A and all parameter bounded.
    /// </summary>
    [DisplayName("power of linear function")]
    public class DifferentiableScalarFunction_PowerScaledInner : DifferentiableScalarFunction_Composite, IDifferentiableScalarFunction, ICloneable, IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction, IRecurSerializable, IParameterizedObject, IOrigin, IChangeable, IModifiable
    
    {
        //--------------------------------------------------------------------------------------------------
        #region ctors


        public DifferentiableScalarFunction_PowerScaledInner()
            : base(new DifferentiableScalarFunction_PowerPlain() { A = 1 }, new Polynomial(new double[] { 0, 1 }))
        { 
            // The typed references point to the same outer and inner objects held by the base
            // class, so setting A, B or C changes the composite itself.
            FctOuter_PowerPlain = FctOuter as DifferentiableScalarFunction_PowerPlain;
            FctInner_Polynomial = FctInner as Polynomial;
            // Defaults A = 0, B = 1, C = 1 give F( x ) = x.
            A = 0;
            B = 1;
            C = 1;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="From"></param>
        public DifferentiableScalarFunction_PowerScaledInner(DifferentiableScalarFunction_PowerScaledInner From)
            : base(From)
        {
            // The typed references are re-read from the base, which holds the copied functions, so
            // the clone never writes into the source.
            FctOuter_PowerPlain = FctOuter as DifferentiableScalarFunction_PowerPlain;
            FctInner_Polynomial = FctInner as Polynomial;
            Range = (IRangeScalar)From.Range.CloneSmart();
            Active_ = (bool[])From.Active_.Clone();
        }



        /// <summary>
        /// The exponent range is set before fitting because the fit searches within DoubleRange[2].
        /// </summary>
        public DifferentiableScalarFunction_PowerScaledInner(double[] x, double[] F_x, IRangeScalar Range_C) : this()
        { DoubleRange[2] = Range_C; AssignLeastSquareCoeff(x, F_x); }


        public DifferentiableScalarFunction_PowerScaledInner(double[] x, double[] F_x) : this()
        { AssignLeastSquareCoeff(x, F_x); }
        #endregion

        DifferentiableScalarFunction_PowerPlain FctOuter_PowerPlain;
        Polynomial FctInner_Polynomial;
        ////--------------------------------------------------------------------------------------
        #region ISerializable Members



        /// <summary>
        /// Used to mark variables that are serialized. All variables that are serialized (and not marked to be skiped during serialization) need to be INITIALIZED in the DeSerializing constructor.
        /// Variables from the super class will be initialized christial for "Origin" (it will get assigned new Origin objects if not done so by the serializer).
        /// Each class handles the serialization of its own attributes. Creating a version by using a new attribute will be added as another tag &lt;Variable Name=&apos;X&apos; Hash=&apos;Y&apos;&gt; Inner Content: Serialized Sub-Object&lt;/Variable&gt;
        /// in the serialized XML text.
        /// This guaranty downward compatability, old versions can deserrialize new (future) serilaizations (missing the new tags that are unknown in the old class version), new future deserializations can deserialize the own old serializations (where
        /// the Deserializer of that latest class ignores the not-supported tags), as well as deserialize the serializations of all versions inbetween.
        /// Note: not using the Hashes during serialzitaion, if the name attribute is unique not only for this class version, but for all versions inbetween and have any past or future (we can not control that since the class that changes it self and its future does not know about it) no effect.
        /// </summary>
        /// <param name="info">Allows access to read or write to the serialized file.</param>
        /// <param name="context">Used to store additional information used for serialization.</param>
        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            // Keys "_1" and "_2" hold the range and the parameter ranges; reading must use the
            // same indices.
            info.AddValue(prefix + 1.ToString(), Range_);
            info.AddValue(prefix + 2.ToString(), DoubleRange_);
        }



        /// <summary>
        /// The serialization constructor needs to initialize for all coderived attribues that need seralizations. The double data are initialized by the super constructor, hence be not initialized here again. 
        /// Attributes of type Origin (like Colelctions, List, array) need to be initialized to some object as well, they get re-initialized afterwards, hence the serializer assumes such objects to be initialized.
        /// </summary>
        /// <param name="info">Allows access to read or write to the serialized file.</param>
        /// <param name="context">Used to store additional information used for serialization.</param>
        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            Range_ = info.GetValue(prefix + 1.ToString(), typeof(IRangeScalar)) as IRangeScalar;
            DoubleRange_ = info.GetValue(prefix + 2.ToString(), typeof(IRangeScalar[])) as IRangeScalar[];
            // After the base restores the outer and inner functions the typed references must be
            // refreshed, or A, B and C would still point to the old objects.
            FctOuter_PowerPlain = FctOuter as DifferentiableScalarFunction_PowerPlain;
            FctInner_Polynomial = FctInner as Polynomial;
        }
        #endregion
        //-------------------------------------------------------------------------------------------------------------------
        #region - LeastSquareFunction Members


        /// <summary>
        /// Finds the least square fit of the function F( x ) = ( A + B x )^C to the data points (x_i, F_i) and assigns A, B and C.
        /// The arguments and function values are taken as absolute values, the function values are bounded from below.
        /// The reciprocal exponent is found by bisection within DoubleRange[2], A and B follow from a linear fit.
        /// </summary>
        /// <param name="x">Discrete array of arguments not equal to zero.</param>
        /// <param name="F">Discrete array of function values F( x ).</param>
        /// <returns>Cost function, error of fit.</returns>
        public double AssignLeastSquareCoeff(double[] x, double[] F)

        {
            if(x.Length != F.Length)
                            {
                ExceptionRequest("DifferentiableScalarFunction_PowerScaledInner.AssignLeastSquareCoeff: Array size mismatch, x.Length = " + x.Length + ", F_x.Length= " + F.Length + ".");
                C = double.NaN;
                return double.NaN;
            }
            // Only magnitudes are fitted: arguments take their absolute value and function values
            // are at least F_min, so the logarithm below stays finite.
            x =  x.Convert( (double dx) => Math.Abs(dx));
            F =  F.Convert( (double dx) => (Basics.ClassExtensions.Max(Math.Abs(dx), F_min)));
            double xmax = x.ToRange().Max;
            double Fmax = F.ToRange().Max;

            //////////////
            var cd = new CorrelationData();
            // x and F are scaled to a maximum of 1 so the power sums stay in range; the scaling is
            // undone after the fit.
            cd.Assign(double.NaN, x.Convert( (double dx) => (dx/xmax)), F.Convert( (double dx) => (dx/Fmax)));
            //////////////

            var m = new BisectorScalar(
                c =>
                {
                    cd.Assign(c);
                    // The bisector finds the reciprocal exponent c at which the residual of the
                    // linear fit F^c = A + B x is stationary in c; A and B are eliminated by the
                    // normal equations.
                    return
                        (cd.sum_F2C_lnF * cd.sum_x0 - cd.sum_FC * cd.sum_FC_lnF) * (cd.sum_x0 * cd.sum_x2 - cd.sum_x1 * cd.sum_x1)
                        + -(cd.sum_FC_x * cd.sum_x0 - cd.sum_FC * cd.sum_x1) * (cd.sum_FC_lnF_x * cd.sum_x0 - cd.sum_FC_lnF * cd.sum_x1);
                }
                );
            m.Eps = 1e-6;
            m.StepNum_max = 6000;
            IRangeScalar C_range = DoubleRange[2];
            // The search runs over the reciprocals of DoubleRange[2], since c = 1/C is the
            // reciprocal exponent.
            C = m.solve_FromMax( 1/C_range.Max, 1/C_range.Min, 25);

            //////////////
            cd.Assign(C);
            //////////////
            B = (cd.sum_FC_x*cd.sum_x0 - cd.sum_FC*cd.sum_x1)
                / (cd.sum_x0*cd.sum_x2-cd.sum_x1*cd.sum_x1);
            A = (cd.sum_FC-B*cd.sum_x1)/cd.sum_x0;
            // Undoes the scaling: F^c scales by Fmax^c and x by xmax; e.g. Fmax = 100, c = 0.5
            // multiplies A by 10 and B by 10/xmax.
            double Cp = Math.Pow( Fmax, C);
            A*=Cp;
            B*=Cp/xmax;
            // The fit was in c with F^c linear in x, so the exponent of ( A + B x )^C is C = 1/c.
            C = 1/C;
            // The bisector error in c is scaled by C^2 to give the error in terms of C.
            return m.Error*C*C;
         }





        /// <summary>
        /// IFunction_LeastSquare Members:
        /// Gets the set of data points required to define this function. For example a linear function (ax+b) asks for 2 data points.<br/>
        /// With a limite number of least square points as it is the case for a lenear function the least square problem is equal to an interpolation 
        /// use a appropriate least square interpolation function.</br>
        /// </summary>
        public int NumberOfLeastSquarePointsMin
        {
            // Three points are needed for three parameters A, B and C.
            get{return 3;}
        }
        #endregion
        //-------------------------------------------------------------------------------------------------------
        #region - IDifferntiableFunction_Correlation Members:


        /// <summary>
        /// Parameter A of the function ( A+B x )^C.
        /// </summary>
        public double A{ get { return FctInner_Polynomial.Coeff[0]; } set { FctInner_Polynomial.Coeff[0] = value; Range = RangeMax; } }



        /// <summary>
        /// Parameter C of the function ( A+B x )^C.
        /// </summary>
        public double C{ get { return FctOuter_PowerPlain.A; } set { FctOuter_PowerPlain.A = value; Range = RangeMax; } }



        /// <summary>
        /// Parameter B of the function ( A+B x )^C.
        /// </summary>
        public double B{ get { return FctInner_Polynomial.Coeff[1]; } set { FctInner_Polynomial.Coeff[1] = value; Range = RangeMax; } }
        #endregion
        //----------------------------------------------------------------------------------------------------------------------------------------------------------------------------------
        #region IRangeScalarProvider Members

        /// <summary>
        /// Definition of the range for usefull values of this function.
        /// </summary>
        public override IRangeScalar Range
        {
            get{ return Range_; }
            set{ Range_ = value.Restrict(RangeMax); }
        }
        IRangeScalar Range_;



        public IRangeScalar RangeMax
        {
            // The upper bound is the x where B x, without A, reaches the overflow limit of the
            // power; B = 0 makes the bound infinite.
            get{ return new RangeScalar( 0, ((C > 1) ? Math.Exp( Math.Log(0.99 * double.MaxValue ) /C ) : 0.99 * double.MaxValue) / B); }
        }
        #endregion
        //----------------------------------------------------------------------------------------------------------------------------------------------------------------------------------
        #region IInvertibleScalarFunction Members


        /// <summary>
        /// IInvertibleScalarFunction member: Gets the inverse class function object.
        /// </summary>
        public IDifferentiableScalarFunction Inverse
        {
            get
            {
                // Constant functions, C = 0 or B = 0, have no inverse.
                if(C == 0 || B == 0) return null;
                else { var check = new DifferentiableScalarFunction_PowerScaledOuter() { A = -A/B, B = 1/B,  C = 1/C };
                // The ranges of B and C are mapped to their reciprocals to match the inverted
                // parameters.
                check.DoubleRange[1] = DoubleRange[1].Map( dx => 1/dx);
                check.DoubleRange[2] = DoubleRange[2].Map( dx => 1/dx);
                return check;}
            }
        }
        #endregion
        //----------------------------------------------------------------------------------------------------------------------------------------------------------------------------------
        #region IParameterizedObject
        const int DoubleLength_ = 3;
        /// <summary>
        /// Default exponent bound; C is searched within 1/15 to 15.
        /// </summary>
        const double C_max = 15;
        /// <summary>
        /// Lower bound for function values so that the logarithm in the fit stays finite.
        /// </summary>
        const double F_min = 1e-10;
 

        public override double [] DoubleData
        {
            get{ return new double[]{A, B, C}; }

            set{
                if(value == null)   ExceptionRequest( GetType().Name + ".set_DoubleData: Value cannot be null."); 
                else if(value.Length != DoubleLength) ExceptionRequest( GetType().Name + ".set_DoubleData: Size mismatch, value.Length = " + value.Length + ", expected Lenth = " + DoubleLength_ + ".");
                else{
                    A = value[0];
                    B = value[1];
                    // C is set last; every setter resets Range, so the final range reflects all
                    // three new values.
                    C = value[2];
            }   }
        }


        bool[] Active_  =  Basics.ClassExtensions.AssignConst(new bool[DoubleLength_], true);

        /// Flag that is true if the parameter should be optimized during FitSPectral, FitLamda, and MutliFilterStudent.
        public override bool[] DoubleActive
        { 
            get{ return Active_; }

            [CallFrom("Set-Methods")]
            set{
                if(value == null)    ExceptionRequest( GetType().Name + ".set_DoubleActive: Value cannot be null.");
                else if(value.Length != DoubleLength)  ExceptionRequest( GetType().Name + ".set_DoubleActive: Parameter array size mismatch, value.Length = " + value.Length + ", expected length = " + DoubleLength_ + ".");
                else Active_ = value;
            }
        }


        /// <summary>
        /// A and B must not be negative; C is bounded within 1/C_max to C_max.
        /// </summary>
        IRangeScalar[] DoubleRange_ = new IRangeScalar[]{ RangeScalar.Zero2PosInf, RangeScalar.Zero2PosInf, new RangeScalar( 1.0/C_max, C_max ) };


        public override string[] DoubleName
        {
            get{ return new string[]{ "A", "B", "C" }; }
        }

        public override string[] DoubleDataDescription
        {get{ return new string[]{"Parameter A\nF( x ) = ( A + B x )^C", "Parameter B\nF( x ) = ( A + B x )^C"
                                , "Parameter C\nF( x ) = ( A + B x )^C" }; }}

        public override IUnitId[] DoubleUnitId
        {get{ return Basics.ClassExtensions.AssignConst(new IUnitId[DoubleLength], UnitId.NoneSiOnly); }}

        public override IRangeScalar[] DoubleRange
        {get{ return DoubleRange_; }}


        public override int DoubleLength{get{ return DoubleLength_; }}



        public override void DataDefault()
        {
            A = 0;
            B = 1;
            C = 1;
        }
        #endregion
        ////--------------------------------------------------------------------------------------
        #region ICloneable Members

        public override object Clone() { return new DifferentiableScalarFunction_PowerScaledInner(this); }
        #endregion
        ////--------------------------------------------------------------------------------------
        public override string ToString()
        {
            return base.ToString()+".A=" + A.ToString() + ".B=" + B.ToString() + ".C=" + C;
        }
        //--------------------------------------------------------------------------------------------------
        #region Class CorrelationData
        private class CorrelationData

        {
            public double C;
            public double[] x;
            public double[] F;
            public double sum_FC;
            public double sum_FC_x;
            public double sum_FC_lnF;
            public double sum_FC_lnF_x;
            public double sum_F2C_lnF;
            public double sum_x0;
            public double sum_x1;
            public double sum_x2;
            

            public void Assign( double C, double[] x, double[] F)
            {
                if(x.Length != F.Length)
                    throw new Exception("CorrelationData.Assign: Array size mismatch, x.Length = " + x.Length + ", F.Length = " + F.Length + ".");
                // The cached exponent is reset to NaN so the following Assign always recomputes,
                // since NaN equals nothing.
                this.C = double.NaN;
                // sum_x0 is the count of points, the zeroth moment of x.
                sum_x0 = x.Length;
                this.x = x;
                this.F = F;
                Assign(C);
            }
            public void Assign( double C)
            {
                // Sums are recomputed only when the exponent changes; repeated calls with the same
                // value are free.
                if(C == this.C) return;
                this.C = C;
                sum_FC = 0;
                sum_FC_x = 0;
                sum_FC_lnF = 0;
                sum_FC_lnF_x = 0;
                sum_F2C_lnF = 0;
                sum_x1 = 0;
                sum_x2 = 0;
                for(int k = 0; k < x.Length; k++)
                {
                    double X = x[k];
                    double f_x = F[k];
                    var FpC = Math.Pow( f_x, C);
                    // F is at least F_min here, so the logarithm is finite.
                    double lnF = Math.Log( f_x);
                    sum_x1 +=X;
                    sum_x2 +=X*X;
                    sum_FC +=FpC;
                    sum_FC_x += FpC * X;
                    sum_FC_lnF += FpC * lnF;
                    sum_FC_lnF_x += FpC * lnF * X;
                    sum_F2C_lnF += FpC*FpC*lnF;
                }
            }
        }
        #endregion
    }
}
