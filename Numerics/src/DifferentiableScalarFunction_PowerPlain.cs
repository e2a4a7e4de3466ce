using Basics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ConditionalAttribute = System.Diagnostics.ConditionalAttribute;


namespace Numerics
{
    /// <summary>
    /// Power function F( x ) = x^A with a single exponent A; negative arguments are clamped to zero
    /// before the power is taken.
    /// </summary>
    public class DifferentiableScalarFunction_PowerPlain : ObjectParameterized, IDifferentiableScalarFunction, ICloneable, IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction, IRecurSerializable
    {
        //----------------------------------------------------------------------------------------------------------------------------------------------------------------------------------
        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public DifferentiableScalarFunction_PowerPlain() : base() { A_ = 1; }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="From"></param>
        public DifferentiableScalarFunction_PowerPlain(DifferentiableScalarFunction_PowerPlain From)
            : base(From)
        {
            // The range is cloned so that the copy and the source never share one range object.
            Range = (IRangeScalar)From.Range.CloneSmart();
            A_ = From.A_;
            Active_ = (bool[])From.Active_.Clone();
        }

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="x"></param>
        /// <param name="F_x"></param>
        public DifferentiableScalarFunction_PowerPlain(double[] x, double[] F_x) : this() { AssignLeastSquareCoeff(x, F_x); }
        #endregion



        //----------------------------------------------------------------------------------------------------------------------------------------------------------------------------------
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
        public override void GetObjectData(string prefix,  ISerializationInfo info, IStreamingContext context)
        {
            // Keys are built as prefix + "_" + index, so the base data sits under "_0" and this
            // class's own values under "_1" and "_2"; reading must use the same indices.
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            info.AddValue(prefix + 1.ToString(), A_);
            info.AddValue(prefix + 2.ToString(), Range_);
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
            // A_ is set directly rather than through A, so reading does not reset the range before
            // the stored range is restored.
            A_ = info.GetDouble(prefix + 1.ToString());
            Range_ = info.GetValue(prefix + 2.ToString(), typeof(IRangeScalar)) as IRangeScalar;
        }
        #endregion
        //-------------------------------------------------------------------------------------------------------------------
        #region - LeastSquareFunction Members


        /// <summary>
        /// IDifferentiableFunction_CorrScalar Members:
        /// Finds the exponent A of the best fit least square function F( x ) = x^A to the data points and assigns A.
        /// The exponent is found by bisection. For a negative slope of the data the reciprocal values are fitted and the sign of A is reversed.
        /// </summary>
        /// <param name="x">Vector of discrete x values.</param>
        /// <param name="F">Vector of discretef(x) values.</param>
        /// <returns>residual of the result.</returns>
        public double AssignLeastSquareCoeff(double[] x, double[] F)

        {
            // On bad input A is set to NaN and NaN is returned, so the caller sees a failed fit
            // even when ExceptionRequest does not throw.
            if(x.Length != F.Length)
                            {
                ExceptionRequest("DifferentiableScalarFunction_PowerPlain.AssignLeastSquareCoeff: Array size mismatch, x.Length = " + x.Length + ", F_x.Length= " + F.Length + ".");
                A = double.NaN;
                return double.NaN;
            }

             else if(x.Length == 0)
                            {
                ExceptionRequest("DifferentiableScalarFunction_PowerPlain.AssignLeastSquareCoeff: Data array cannot be empty.");
                A = double.NaN;
                return double.NaN;
            }

            // The sign of a linear fit's slope decides whether the data or its reciprocals are
            // fitted; with a single point the ratio F/x stands in for the slope.
            int kMax = x.Length;

            double c = 1;
            double a = (kMax > 1) ? new Polynomial( x, F, 1).Coeff[1] : F[0]/x[0];
            if(a < 0){
                // For a falling trend the reciprocals 1/F are fitted so the fit sees a rising
                // curve; the sign of the exponent is flipped back afterwards.
                F = F.Convert( dx => 1/dx);
                c = -c;
            }

            // xmax and Fmax are not used in the fit below.
            double xmax = x.ToRangeAbs().Max;
            double Fmax =  F.ToRangeAbs().Max;

            //////////////
            var cd = new CorrelationData();
            // c is passed as the starting exponent; the bisector overwrites it on its first
            // evaluation.
            cd.Assign(c, x, F);
            //////////////

            var m = new BisectorScalar(
                a1 =>
                {
                    // The root sought is where sum F x^(a-1) equals sum x^(2a-1), that is where
                    // the derivative of sum (x^a - F)^2 with respect to a, taken loosely,
                    // vanishes.
                    cd.Assign(a1);
                    return cd.sum_f_a1 - cd.sum_0_2a1;
                }
                );
            m.Eps = 1e-6;
            m.StepNum_max = 6000;
            // The exponent is searched between 1e-5 and 15, so only positive exponents are found
            // before the sign flip; a negative slope gives a result in about -15 to -1e-5.
            A_ = m.solve_FromMax(1e-5, 15, 25);
            if(a < 0)
                A_ = -A;

            // The bisector's error is returned as the residual, not the sum of squared deviations.
            return m.Error;
        }


        /// <summary>
        /// IFunction_LeastSquare Members:
        /// Gets the set of data points required to define this function. For example a linear function (ax+b) asks for 2 data points.<br/>
        /// With a limite number of least square points as it is the case for a lenear function the least square problem is equal to an interpolation 
        /// use a appropriate least square interpolation function.</br>
        /// </summary>
        public int NumberOfLeastSquarePointsMin { get { return 1; } }
        #endregion
        ////--------------------------------------------------------------------------------------
        #region - IDifferntiableFunction_Correlation Members:


        /// <summary>
        /// Function Value scalar correlation member: Parameter C of the functiomn x^C
        /// </summary>
        public double A { get { return A_;} set { A_ = value; Range = RangeMax; } }
        /// <summary>
        /// Backing field; writing through A also resets Range to RangeMax.
        /// </summary>
        double A_;




        /// <summary>
        /// Returns the j-th derivative A ... (A-j+1) x^(A-j); j = 0 gives the value itself
        /// and a negative j gives NaN.
        /// </summary>
        public double Fct(double x, int j)
        {
            if(j < 0) return double.NaN;
            // With A = 0 the value 1 is returned for j = 0 and 0 for every derivative.
            if(A == 0) return (j == 0) ? 1 : 0;
            // At x = 0 every order returns 0, except the order equal to the exponent.
            if(x == 0 && A != j) return 0;
            double dx =  Math.Pow( Math.Max( x, 0), A - j);
            for(int j1 = 0; j1 < j; j1++)
                dx*=(A-j1);
            return dx;
        }



        /// <summary>
        /// Function Value scalar member: F(x) = x^A
        /// </summary>
        public double Fct(double x)
        {
            if(A == 0) return 1;
            return Math.Pow( Math.Max( x, 0), A);
        }



        /// <summary>
        /// Returns the value and derivatives up to order jMax; an empty array for negative jMax.
        /// </summary>
        public double[] Fcts(double x, int jMax)
        {
           if(jMax < 0) return new double[0];
           if(A == 0) { double[] D0 = new double[jMax+1]; D0[0] = 1; return D0; }
           if(x == 0) return Basics.ClassExtensions.Assign(new double[jMax+1], j1 => Fct(x, j1));
 
           double[] DX = new double[jMax+1];
           DX[0] = Math.Pow(Math.Max( x, 0), A);

            for(int j1 = 1; j1 < DX.Length; j1++)
                DX[j1] = DX[j1-1]*(A-j1+1)/x;
            return DX;
        }



        /// <summary>
        /// Derivatives of any order can be requested.
        /// </summary>
        public int NumDiffMax
        {
            get{ return int.MaxValue; }
        }

        #endregion
        ////--------------------------------------------------------------------------------------
        #region IRangeScalarProvider Members

        /// <summary>
        /// Definition of the range for usefull values of this function.
        /// </summary>
        public IRangeScalar Range
        {
            get{ return Range_; }
            // Every assigned range is cut down to RangeMax.
            set{ Range_ = value.Restrict(RangeMax); }
        }
        IRangeScalar Range_;



        public IRangeScalar RangeMax
        {
            // For A > 1 the upper bound is the x where x^A reaches 0.99 of double.MaxValue; e.g.
            // for A = 2 about 1.3e154.
            get{ return new RangeScalar( 0, (A > 1) ? Math.Exp( Math.Log(0.99 * double.MaxValue) /A ) : 0.99 * double.MaxValue); }
        }
        #endregion
        //----------------------------------------------------------------------------------------------------------------------------------------------------------------------------------
        #region IInvertibleScalarFunction Members


        /// <summary>
        /// IInvertibleScalarFunction member: Gets the inverse class function object.
        /// </summary>
        public IDifferentiableScalarFunction Inverse { get { if(A_ == 0) return null; return new DifferentiableScalarFunction_PowerPlain() { A = 1/A_ }; } }
        #endregion
        //----------------------------------------------------------------------------------------------------------------------------------------------------------------------------------
        #region IParameterizedObject
        const int DoubleLength_ = 1;

        public override double[] DoubleData
        {
            get{ return new double[]{A}; }

            set{
                if(value == null)   ExceptionRequest( GetType().Name + ".set_DoubleData: Value cannot be null."); 
                else if(value.Length != DoubleLength) ExceptionRequest( GetType().Name + ".set_DoubleData: Size mismatch, value.Length = " + value.Length + ", expected Lenth = " + DoubleLength_ + ".");
                else{
                    // Assigning through A also resets Range to RangeMax.
                    A = value[0];
            }   }
        }


        bool[] Active_ =  Basics.ClassExtensions.AssignConst(new bool[DoubleLength_], true);

        /// Flag that is true if the parameter should be optimized during FitSPectral, FitLamda, and MutliFilterStudent.
        public override bool[] DoubleActive
        { 
            get{ return Active_; }

            [CallFrom("Set-Methods")]
            set{
                if(value == null)    ExceptionRequest( GetType().Name + ".set_DoubleActive: Value cannot be null.");
                else if(value.Length != DoubleLength)  ExceptionRequest( GetType().Name + ".set_DoubleActive: Parameter array size mismatch, value.Length = " + value.Length + ", expected length = " + DoubleLength + ".");
                else Active_ = value.Section(0, DoubleLength_);
            }
        }



        /// <summary>
        /// The exponent is unbounded on both sides for optimisation.
        /// </summary>
        IRangeScalar DoubleRange_A = RangeScalar.NegInf2PosInf;



        public override string[] DoubleName
        {
            get{ return new string[]{ "A"  }; }
        }

        public override string[] DoubleDataDescription
        {get{ return new string[]{"Exponent A\nF( x ) = x^C"}; }}

        public override IUnitId[] DoubleUnitId
        {get{ return Basics.ClassExtensions.AssignConst(new IUnitId[DoubleLength_], UnitId.NoneSiOnly); }}

        public override IRangeScalar[] DoubleRange
        {
            get{ return new IRangeScalar[]{ DoubleRange_A  }; }
            set{
                if(value == null)   ExceptionRequest( GetType().Name + ".set_DoubleRange: Value cannot be null.");
                else if (value.Length < DoubleLength_) ExceptionRequest( GetType().Name + ".set_DoubleRange: Parameter array size mismatch, value.Length = " + value.Length + ", expected length >= " + DoubleLength_ + ".");
                else {
                    DoubleRange_A = value[0];
        }   }   }


        /// The length or size of the DoubleData array, while AttributeLength denotes the total number of full memeber variables.
        public override int DoubleLength{get{ return DoubleLength_; }}



        /// <summary>
        /// A = 1 gives the identity F( x ) = x.
        /// </summary>
        public override void DataDefault(){A = 1;}
        #endregion
        //----------------------------------------------------------------------------------------------------------------------------------------------------------------------------------
        #region ICloneable Members

            public virtual object Clone() { return new DifferentiableScalarFunction_PowerPlain(this); }
        #endregion



        //--------------------------------------------------------------------------------------------------
        #region Class CorrelationData
        private class CorrelationData

        {
            public double a;
            public double[] x;
            public double[] F;
            public double sum_f_a1;
            public double sum_f_a1_da;
            public double sum_0_2a1;
            public double sum_0_2a1_da;

            public void Assign( double a, double[] x, double[] F)
            {
                if(x.Length != F.Length)
                    throw new Exception("CorrelationData.Assign: Array size mismatch, x.Length = " + x.Length + ", F.Length = " + F.Length + ".");
                this.x = x;
                this.F = F;
                this.a = double.NaN;
                Assign(a);
            }
            public void Assign( double a)
            {
                if(a == this.a) return;
                this.a = a;
                sum_f_a1 = 0;
                double sum_f_a1_1 = 0;
                sum_0_2a1 = 0;
                double sum_0_2a1_1 = 0;


                for(int k = 0; k < x.Length; k++)
                {
                    double X = x[k];
                    double Xa1 = Math.Pow(X, a-1);
                    double Xa2 = Xa1 * X;
                    double X2a2 = Xa2 * Xa1;
                    double f_x = F[k];
                    sum_f_a1 += f_x* Xa1;
                    sum_f_a1_1 += f_x* Xa1/X;
                    sum_0_2a1 += X2a2;
                    sum_0_2a1_1 += X2a2/X;
                }

                sum_f_a1_da =(a-1)*sum_f_a1_1;
                sum_0_2a1_da =(2*a-1)*sum_0_2a1_1;
            }
        }
        #endregion
    }



/////////////////////////////////////////////////////////////////////////////
}
